/*
 * Request carrying only an e-mail; it converts into a create-with-link request.
 */
namespace Jalvavik.Api.Auth.Identity.Dto;

public class ApiAccountRequest
{
    public required string Email { get; init; }
}
