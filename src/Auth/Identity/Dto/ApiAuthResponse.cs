/*
 * Pairs an account with its access token, as stored once a sign-in completes. FromCompleteAccount
 * only builds it from those two parts.
 */
namespace Jalvavik.Api.Auth.Identity.Dto;

public class ApiAuthResponse
{
    public required ApiCompleteAccountResponse Account { get; init; }

    public required ApiAccessTokenResponse Token { get; init; }

    public static ApiAuthResponse FromCompleteAccount(ApiCompleteAccountResponse account, ApiAccessTokenResponse token) =>
        new() { Account = account, Token = token };
}
