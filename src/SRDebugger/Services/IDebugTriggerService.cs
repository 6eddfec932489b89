/*
 * Contract for enabling the debug trigger and setting its corner position.
 */
namespace SRDebugger.Services
{
    public interface IDebugTriggerService
    {
        bool IsEnabled { get; set; }
		PinAlignment Position { get; set; }
    }
}
