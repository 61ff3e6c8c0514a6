/*
 * Answer to starting a login: a verification token for reading its state, and the provider address
 * to send the user to.
 */
namespace Jalvavik.Api.Auth.Identity.OAuth2;

public class OAuth2InitLoginResponse
{
    public required string LoginVerificationToken { get; init; }

    public required string RedirectUrl { get; init; }
}
