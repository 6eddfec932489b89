namespace CatProject
{
    /// <summary>
    /// The game's model: GameController starts, ticks and ends it with the game. It holds no data of
    /// its own yet; each stage's controller keeps its own.
    /// </summary>
    public class GameModel : IModel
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
