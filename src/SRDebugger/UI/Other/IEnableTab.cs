/*
 * Contract for tabs reporting through IsEnabled whether they are enabled.
 */
namespace SRDebugger.UI.Other
{
    public interface IEnableTab
    {
        bool IsEnabled { get; }
    }
}
