namespace CatProject
{
    /// <summary>
    /// The game's view: GameController starts, ticks and ends it with the game. The panels
    /// themselves are opened by UIRouter.
    /// </summary>
    public class GameView : IView
    {
        public void Start()
        {
        }

        public void Update()
        {
        }

        public void End()
        {
        }
    }
}
