/*
 * Account as returned by the account service. AccountType holds the account type's name, such as
 * OAuth2.
 */
namespace Jalvavik.Api.Auth.Identity.Dto;

public class ApiCompleteAccountResponse
{
    public required Guid AccountId { get; init; }

    public required string AccountType { get; init; }

    public required string Email { get; init; }

    public required bool IsActive { get; init; }
}
