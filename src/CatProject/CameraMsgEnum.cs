/*
 * Camera message identifiers for entering and leaving a delay.
 */
namespace CatProject
{
    public enum CameraMsgEnum
    {
        msg_enter_delay,
        msg_exit_delay
    }
}
