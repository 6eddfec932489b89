/*
 * Game-level message identifiers, with one member, msg_change_game_part, at zero.
 */
namespace CatProject
{
    public enum GameMsgEnum
    {
        msg_change_game_part
    }
}
