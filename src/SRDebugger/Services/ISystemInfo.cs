/*
 * One system information entry: title, value and whether it is private.
 */
namespace SRDebugger.Services
{
    public interface ISystemInfo
    {
        string Title { get; }
        object Value { get; }
        bool IsPrivate { get; }
    }
}
