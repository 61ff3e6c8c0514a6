/*
 * Supplies the settings the Apple OAuth2 auth setup asks for, all read from IConfiguration: the
 * AppleOAuth2 section, the auth API base URL, and the front-end address to send the user back to
 * after login.
 */
using Jalvavik.Api.Auth.Identity.Abstract;
using Jalvavik.Api.Auth.Identity.AppleOAuth2;

namespace Example;

public class ExampleAuthConfigurator : BaseApiAuthConfigurator<ExamplePermissions>, ISupportAppleOauth2Configurator
{
    private readonly IConfiguration _configuration;

    public ExampleAuthConfigurator(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public AppleOauth2Configs GetAppleOAuth2Configs() => _configuration.GetSection("AppleOAuth2").Get<AppleOauth2Configs>()!;

    public string GetAppleOauth2AuthApiBaseUrl() => _configuration["AuthApiBaseUrl"]!;

    public string GetAppleOauth2FrontEndRedirectUrl(string? origin)
    {
        string[] origins = _configuration.GetSection("FrontEndOrigins").Get<string[]>() ?? [];
        return origin is not null && origins.Contains(origin) ? $"{origin}/login" : _configuration["FrontEndRedirectUrl"]!;
    }
}
