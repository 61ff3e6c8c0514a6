/*
 * Contract for issuing an access token for a device and an account. The payload holds the token
 * string and its expiry time.
 */
using Jalvavik.Api.Auth.Identity.Abstract;
using Jalvavik.Api.Auth.Identity.Dto;
using Jalvavik.Api.Core.Response;

namespace Jalvavik.Api.Auth.Identity.Services;

public interface IApiTokenService
{
    Task<IApiResponse<ApiAccessTokenResponse>> RefreshTokenAsync(
        string device,
        Guid accountId,
        AuthApiAccountType accountType,
        AuthApiCredentialType credentialType
    );
}
