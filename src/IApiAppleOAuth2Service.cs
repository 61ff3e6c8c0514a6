/*
 * Contract of the Apple sign-in flow: start a login, finish it from Apple's callback, and read a
 * login's cached state by token.
 */
using Jalvavik.Api.Auth.Identity.Dto;
using Jalvavik.Api.Auth.Identity.OAuth2;
using Jalvavik.Api.Core.Response;

namespace Jalvavik.Api.Auth.Identity.AppleOAuth2;

public interface IApiAppleOAuth2Service
{
    IApiResponse<OAuthAccountMemoryStorage> GetAccountWithState(string verificationToken);

    Task<string> VerifyAndSetAccountAsync(string project, string verificationToken, string code);

    IApiResponse<OAuth2InitLoginResponse> InitLogin(string project, string device, string origin, string? metadata);
}
