/*
 * Supplies Apple settings, the API base URL for the callback, and front-end redirect URLs chosen
 * by origin.
 */
namespace Jalvavik.Api.Auth.Identity.AppleOAuth2;

public interface ISupportAppleOauth2Configurator
{
    AppleOauth2Configs GetAppleOAuth2Configs();
    string GetAppleOauth2AuthApiBaseUrl();
    string GetAppleOauth2FrontEndRedirectUrl(string? origin);
}
