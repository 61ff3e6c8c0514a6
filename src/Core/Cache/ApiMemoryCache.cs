/*
 * In-memory cache in which each entry expires a fixed number of seconds after it was last set.
 * Values are wrapped in ApiMemoryCacheEntry, and passing null to AddOrRemove deletes the key
 * instead of storing null.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Caching.Memory;

namespace Jalvavik.Api.Core.Cache;

internal class ApiMemoryCache<TKey, TValue> : IApiMemoryCache<TKey, TValue> where TKey : notnull
{
    private readonly MemoryCache _cache = new(new MemoryCacheOptions());
    private readonly TimeSpan _expiration;

    public ApiMemoryCache(ApiMemoryCacheOptions options)
    {
        // For example, with DataExpirationSeconds 300, each Set expires the entry five minutes
        // later, and setting a key again restarts its lifetime. A value of zero or less makes Set
        // throw.
        _expiration = TimeSpan.FromSeconds(options.DataExpirationSeconds);
    }

    public void AddOrRemove(TKey key, TValue? value)
    {
        if (value is null)
        {
            _cache.Remove(key);
            return;
        }
        AddOrUpdate(key, value);
    }

    public void AddOrUpdate(TKey key, TValue value) => _cache.Set(key, new ApiMemoryCacheEntry<TValue>(value), _expiration);

    public bool TryGetValue(TKey key, [NotNullWhen(true)] out ApiMemoryCacheEntry<TValue>? entry) => _cache.TryGetValue(key, out entry);
}
