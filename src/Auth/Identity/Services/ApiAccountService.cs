/*
 * Keeps accounts in a thread-safe in-memory dictionary keyed by project and e-mail, so they last
 * only as long as the instance does. Lookups and creations both finish synchronously and are
 * wrapped in completed tasks. A missing account gives NOT_FOUND and a duplicate gives
 * ALREADY_EXISTS, each with a null payload.
 */
using System.Collections.Concurrent;
using Jalvavik.Api.Auth.Identity.Abstract;
using Jalvavik.Api.Auth.Identity.Dto;
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Response;
using Jalvavik.Api.Core.Response.Factory;

namespace Jalvavik.Api.Auth.Identity.Services;

internal class ApiAccountService : IApiAccountService
{
    private readonly ConcurrentDictionary<(string Project, string Pseudo), ApiCompleteAccountResponse> _accounts = new();

    public Task<IApiResponse<ApiCompleteAccountResponse>> GetAccountByPseudoAsync(string project, string pseudo)
    {
        // The pseudo argument is matched against the e-mail part of the key, so a lookup by e-mail
        // finds accounts made by CreateAccountAsync.
        return Task.FromResult(_accounts.TryGetValue((project, pseudo), out var account)
            ? ApiResponseFactory.Create(ResponseErrorCode.NONE, account)
            : ApiResponseFactory.Create<ApiCompleteAccountResponse>(ResponseErrorCode.NOT_FOUND, null!));
    }

    public Task<IApiResponse<ApiCompleteAccountResponse>> CreateAccountAsync(
        string project,
        AuthApiAccountType accountType,
        AuthApiCredentialType credentialType,
        ApiCreateAccountWithLinkRequest request,
        string? password
    )
    {
        // A new Guid is made before the add; on a duplicate it is discarded along with this
        // object.
        var account = new ApiCompleteAccountResponse
        {
            AccountId = Guid.NewGuid(),
            AccountType = accountType.ToString(),
            Email = request.Email,
            IsActive = true
        };
        return Task.FromResult(_accounts.TryAdd((project, request.Email), account)
            ? ApiResponseFactory.Create(ResponseErrorCode.NONE, account)
            : ApiResponseFactory.Create<ApiCompleteAccountResponse>(ResponseErrorCode.ALREADY_EXISTS, null!));
    }
}
