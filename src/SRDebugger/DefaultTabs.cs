/*
 * Built-in debug panel tabs, used by IDebugPanelService to open tabs.
 */
namespace SRDebugger
{
	using System;

	public enum DefaultTabs
	{
		SystemInformation,
		Options,
		Console,
		Profiler,
		BugReporter,
	}
}
