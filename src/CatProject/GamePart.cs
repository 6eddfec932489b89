/*
 * The game's parts: login, lobby, and PvE or PvP battle.
 */
namespace CatProject
{
    public enum GamePart
    {
        Login,
        Lobby,
        PveBattle,
        PvpBattle
    }
}
