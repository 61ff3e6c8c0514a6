/*
 * Kinds of credential an account can sign in with; OAuth2 is the only one.
 */
namespace Jalvavik.Api.Auth.Identity.Abstract;

public enum AuthApiCredentialType
{
    OAuth2
}
