/*
 * Holds the SRDebugger version as a const string, copied into referencing code at compile time.
 */
namespace SRDebugger
{
	public static class VersionInfo
	{
		public const string Version = "1.4.4";
	}
}
