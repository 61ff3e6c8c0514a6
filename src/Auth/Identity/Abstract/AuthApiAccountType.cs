/*
 * Names an account type by string. OAuth2 is the only predefined value, and FromString accepts any
 * name.
 */
namespace Jalvavik.Api.Auth.Identity.Abstract;

public record AuthApiAccountType(string Name)
{
    public static readonly AuthApiAccountType OAuth2 = new(nameof(OAuth2));

    public static AuthApiAccountType FromString(string name) => new(name);

    public override string ToString() => Name;
}
