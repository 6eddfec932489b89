/*
 * Cache policies for URL requests, with explicit, non-contiguous numeric codes.
 */
namespace URLClient
{
    public enum CachePolicy
    {
        UseProtocolCachePolicy = 0,
        ReloadIgnoringLocalAndRemoteCacheData = 4,
        ReloadRevalidatingCacheData = 5
    }
}
