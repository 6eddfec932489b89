namespace CatProject
{
    /// <summary>
    /// The controller of the Lobby stage, created when GameController enters it and disposed when it
    /// leaves.
    /// </summary>
    public class LobbyController : BaseController
    {
    }
}
