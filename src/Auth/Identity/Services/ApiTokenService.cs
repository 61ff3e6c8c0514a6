/*
 * Issues access tokens as JWTs signed with ES256, using an ECDSA P-256 key that is generated when
 * the service instance is created. The key lives only in memory, so each new instance signs with a
 * different key. Every call succeeds with ErrorCode NONE.
 */
using Microsoft.IdentityModel.Tokens;
using Jalvavik.Api.Auth.Identity.Abstract;
using Jalvavik.Api.Auth.Identity.Dto;
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Response;
using Jalvavik.Api.Core.Response.Factory;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;

namespace Jalvavik.Api.Auth.Identity.Services;

internal class ApiTokenService : IApiTokenService
{
    private readonly ECDsaSecurityKey _key = new(ECDsa.Create(ECCurve.NamedCurves.nistP256));

    public Task<IApiResponse<ApiAccessTokenResponse>> RefreshTokenAsync(
        string device,
        Guid accountId,
        AuthApiAccountType accountType,
        AuthApiCredentialType credentialType
    )
    {
        // Lifetime is one hour from now, in UTC. For example, a token issued at 10:00 UTC has
        // ExpiresAt and the JWT exp both at 11:00.
        DateTime expiresAt = DateTime.UtcNow.AddHours(1);
        // The claims carry the account id as sub, plus the account type name, the credential
        // type's enum name and the device string.
        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Claims = new Dictionary<string, object>
            {
                { "sub", accountId.ToString() },
                { "account_type", accountType.ToString() },
                { "credential_type", credentialType.ToString() },
                { "device", device }
            },
            Expires = expiresAt,
            SigningCredentials = new SigningCredentials(_key, SecurityAlgorithms.EcdsaSha256)
        };

        var tokenHandler = new JwtSecurityTokenHandler();
        // CreateToken builds and signs the JWT; WriteToken serializes it to the compact
        // header.payload.signature form.
        string accessToken = tokenHandler.WriteToken(tokenHandler.CreateToken(tokenDescriptor));
        return Task.FromResult(ApiResponseFactory.Create(
            ResponseErrorCode.NONE,
            new ApiAccessTokenResponse { AccessToken = accessToken, ExpiresAt = expiresAt }
        ));
    }
}
