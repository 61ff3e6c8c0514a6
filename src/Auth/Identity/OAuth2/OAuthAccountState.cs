/*
 * Progress of one login. The tests read it as an integer, so the member order matters.
 */
namespace Jalvavik.Api.Auth.Identity.OAuth2;

public enum OAuthAccountState
{
    Initial,
    UnknownToken,
    LinkCodeInvalid,
    DeactivatedAccount,
    InternalError,
    Completed
}
