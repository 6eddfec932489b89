/*
 * Message identifiers for battle input and events: move and fire stick touches, channel leaving,
 * cooldowns, unit HUD changes and rebirth.
 */
namespace CatProject
{
    public enum BattleMsgEnum
    {
        /// <summary>
        /// Values are implicit from zero, so inserting a member renumbers every member after it.
        /// </summary>
        msg_movestick_down,
        msg_movestick_move,
        msg_movestick_up,

        msg_firestick_down,
        msg_firestick_move,
        msg_firestick_start_long,
		msg_firestick_long,
        msg_firestick_up,

		msg_leave_channel,

		msg_cooldown_count,
		msg_cooldown_over,

        //Join Leave hud
        msg_add_unit_hud,
        msg_remove_unit_hud,

        //Reborn
        msg_show_reborn_dialogue,
        msg_reborn
    }
}
