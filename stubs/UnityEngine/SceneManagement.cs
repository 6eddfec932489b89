// Stand-in for Unity's UnityEngine.SceneManagement: the game names the namespace in its using lines
// and calls none of its members; the player's one scene is the whole world.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
