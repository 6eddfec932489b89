/*
 * Contract for pinning option definitions and the profiler; Pin's order defaults to -1.
 */
using SRDebugger.Internal;

namespace SRDebugger.Services
{
    public interface IPinnedUIService
    {
        bool IsProfilerPinned { get; set; }

		void Pin(OptionDefinition option, int order = -1);
		void Unpin(OptionDefinition option);
		bool HasPinned(OptionDefinition option);
    }
}
