/*
 * Immutable record of one pending login: the return address, device, metadata, state and, once
 * complete, the auth data. The With methods return changed copies through `with`, so a caller must
 * store the returned record for the change to count.
 */
using Jalvavik.Api.Auth.Identity.Dto;

namespace Jalvavik.Api.Auth.Identity.OAuth2;

public record OAuthAccountMemoryStorage
{
    public ApiAuthResponse? AuthData { get; init; }

    public required string Device { get; init; }

    public required string FrontEndRedirectUrl { get; init; }

    public string? Metadata { get; init; }

    public required OAuthAccountState State { get; init; }

    public OAuthAccountMemoryStorage WithUpdatedState(OAuthAccountState state) => this with { State = state };

    public OAuthAccountMemoryStorage WithUpdatedAuthData(ApiAuthResponse authData) => this with { AuthData = authData };
}
