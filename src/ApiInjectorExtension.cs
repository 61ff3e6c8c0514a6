/*
 * Registers Apple sign-in: the configurator and service as transient, a keyed memory cache with
 * one-hour expiry, shared account, token and monitoring services, request metadata, and the
 * controller. The shared services use TryAdd, so registrations made earlier by the host are kept.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Jalvavik.Api.Auth.Identity.Abstract;
using Jalvavik.Api.Auth.Identity.Dto;
using Jalvavik.Api.Auth.Identity.OAuth2;
using Jalvavik.Api.Auth.Identity.Services;
using Jalvavik.Api.Core.Dependency;
using Jalvavik.Api.Core.Cache;
using Jalvavik.Api.Core.Controllers;
using Jalvavik.Monitoring;
using Jalvavik.Monitoring.Abstract;

namespace Jalvavik.Api.Auth.Identity.AppleOAuth2;

public static class ApiInjectorExtension
{
    /// <summary>
    /// The configurator type must both derive from BaseApiAuthConfigurator and implement
    /// ISupportAppleOauth2Configurator, since it is registered for the Apple interface.
    /// </summary>
    public static IServiceCollection AddApiAppleOauthAuth<TApiAuthConfigurator, TPermissions>(this IServiceCollection services)
         where TApiAuthConfigurator : BaseApiAuthConfigurator<TPermissions>, ISupportAppleOauth2Configurator
         where TPermissions : BaseApiPermissions
    {
        services.AddTransient<ISupportAppleOauth2Configurator, TApiAuthConfigurator>();
        services.AddTransient<IApiAppleOAuth2Service, ApiAppleOAuth2Service>();
        services.AddApiMemoryCacheSupport<string, OAuthAccountMemoryStorage>(options =>
        {
            // Equals the key the service requests with FromKeyedServices; entries last 3600
            // seconds, so a login must finish and be polled within an hour.
            options.CacheName = nameof(ApiAppleOAuth2Service);
            options.DataExpirationSeconds = 3600;
        });
        services.TryAddSingleton<IApiAccountService, ApiAccountService>();
        services.TryAddSingleton<IApiTokenService, ApiTokenService>();
        services.TryAddSingleton(typeof(IMonitoringService<>), typeof(MonitoringService<>));
        services.AddHttpContextAccessor();
        services.TryAddScoped<IAuthContextMetaData, AuthContextMetaData>();
        services.RegisterController<ApiAuthController>();
        return services;
    }
}
