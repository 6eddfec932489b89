/*
 * Declares a callback that reports whether an action succeeded.
 */
namespace SRDebugger
{
	public delegate void ActionCompleteCallback(bool success);
}
