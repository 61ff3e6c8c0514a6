/*
 * Cache contract. TryGetValue gives a non-null entry when it returns true, and AddOrRemove with
 * null deletes the key.
 */
using System.Diagnostics.CodeAnalysis;

namespace Jalvavik.Api.Core.Cache;

public interface IApiMemoryCache<TKey, TValue>
{
    void AddOrRemove(TKey key, TValue? value);

    void AddOrUpdate(TKey key, TValue value);

    bool TryGetValue(TKey key, [NotNullWhen(true)] out ApiMemoryCacheEntry<TValue>? entry);
}
