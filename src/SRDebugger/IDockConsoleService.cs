/*
 * Declares a visibility-change delegate and a docked console contract with visibility, expansion
 * and alignment.
 */
namespace SRDebugger
{
	public delegate void VisibilityChangedDelegate( bool isVisible );
}

namespace SRDebugger.Services
{
    public interface IDockConsoleService
    {
		bool IsVisible { get; set; }
		bool IsExpanded { get; set; }
		ConsoleAlignment Alignment { get; set; }
    }
}
