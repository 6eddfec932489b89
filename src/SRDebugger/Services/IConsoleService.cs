/*
 * Console service contract: counts by severity, two entry lists and an Updated event whose handler
 * receives the service itself.
 */
using System.Collections.Generic;

namespace SRDebugger.Services
{
    public delegate void ConsoleUpdatedEventHandler(IConsoleService console);

    public interface IConsoleService
    {
        int ErrorCount { get; }
        int WarningCount { get; }
        int InfoCount { get;  }

        IList<ConsoleEntry> Entries { get; }
        IList<ConsoleEntry> AllEntries { get;  }

        event ConsoleUpdatedEventHandler Updated;

        void Clear();
    }
}
