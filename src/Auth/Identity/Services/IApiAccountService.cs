/*
 * Contract for the account store: look up an account by project and pseudo, or create one in a
 * project. The result's ErrorCode tells success from failure; in the in-memory implementation a
 * failure carries a null payload.
 */
using Jalvavik.Api.Auth.Identity.Abstract;
using Jalvavik.Api.Auth.Identity.Dto;
using Jalvavik.Api.Core.Response;

namespace Jalvavik.Api.Auth.Identity.Services;

public interface IApiAccountService
{
    Task<IApiResponse<ApiCompleteAccountResponse>> GetAccountByPseudoAsync(string project, string pseudo);

    Task<IApiResponse<ApiCompleteAccountResponse>> CreateAccountAsync(
        string project,
        AuthApiAccountType accountType,
        AuthApiCredentialType credentialType,
        ApiCreateAccountWithLinkRequest request,
        string? password
    );
}
