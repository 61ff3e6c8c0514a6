/*
 * Wrapper that the cache stores around one value.
 */
namespace Jalvavik.Api.Core.Cache;

public record ApiMemoryCacheEntry<TValue>(TValue Content);
