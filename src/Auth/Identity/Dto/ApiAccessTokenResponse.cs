/*
 * An issued access token with its expiry, which the token service sets in UTC.
 */
namespace Jalvavik.Api.Auth.Identity.Dto;

public class ApiAccessTokenResponse
{
    public required string AccessToken { get; init; }

    public required DateTime ExpiresAt { get; init; }
}
