namespace CatProject
{
    /// <summary>
    /// The controller of the Login stage, created when GameController enters it and disposed when it
    /// leaves.
    /// </summary>
    public class LoginController : BaseController
    {
    }
}
