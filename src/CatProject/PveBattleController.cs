namespace CatProject
{
    /// <summary>
    /// The controller of the PveBattle stage, created when GameController enters it and disposed
    /// when it leaves.
    /// </summary>
    public class PveBattleController : BaseController
    {
    }
}
