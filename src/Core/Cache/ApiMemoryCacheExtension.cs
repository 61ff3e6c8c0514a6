/*
 * Registers one cache instance as a keyed singleton under CacheName. Caches with the same key and
 * value types can therefore coexist when they have different names. The options are applied once,
 * at registration.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Api.Core.Cache;

public static class ApiMemoryCacheExtension
{
    public static IServiceCollection AddApiMemoryCacheSupport<TKey, TValue>(this IServiceCollection services, Action<ApiMemoryCacheOptions> configure)
        where TKey : notnull
    {
        var options = new ApiMemoryCacheOptions();
        configure(options);
        services.AddKeyedSingleton<IApiMemoryCache<TKey, TValue>>(options.CacheName, new ApiMemoryCache<TKey, TValue>(options));
        return services;
    }
}
