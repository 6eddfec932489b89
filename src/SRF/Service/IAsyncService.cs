/*
 * Contract for services reporting through IsLoaded whether loading has finished.
 */
namespace SRF.Service
{
    public interface IAsyncService
    {
        bool IsLoaded { get; }
    }
}
