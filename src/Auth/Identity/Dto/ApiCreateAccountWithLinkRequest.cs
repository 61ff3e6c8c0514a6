/*
 * Input for creating an account. Its Email becomes both the account's e-mail and its lookup key in
 * the account service.
 */
namespace Jalvavik.Api.Auth.Identity.Dto;

public class ApiCreateAccountWithLinkRequest
{
    public required string Email { get; init; }

    public static ApiCreateAccountWithLinkRequest FromAccount(ApiAccountRequest request) => new() { Email = request.Email };
}
