/*
 * Console docking positions, top or bottom, used by IDockConsoleService's Alignment.
 */
namespace SRDebugger
{
	public enum ConsoleAlignment
	{
		Top,
		Bottom,
	}
}
