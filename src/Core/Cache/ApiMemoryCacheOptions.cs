/*
 * Cache settings: the service key the cache is registered under and the entry lifetime in seconds.
 */
namespace Jalvavik.Api.Core.Cache;

public class ApiMemoryCacheOptions
{
    public string CacheName { get; set; } = string.Empty;

    public int DataExpirationSeconds { get; set; }
}
