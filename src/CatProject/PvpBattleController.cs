namespace CatProject
{
    /// <summary>
    /// The controller of the PvpBattle stage, created when GameController enters it and disposed
    /// when it leaves.
    /// </summary>
    public class PvpBattleController : BaseController
    {
    }
}
