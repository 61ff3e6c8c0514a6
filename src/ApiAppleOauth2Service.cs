/*
 * Runs the server side of Apple sign-in. InitLogin makes a random verification token, caches an
 * entry for it in Initial state, and returns Apple's authorize URL, whose state parameter carries
 * the project and the token as escaped JSON. When Apple calls back, VerifyAndSetAccountAsync
 * exchanges the code for tokens using a freshly signed client secret, reads the email from the id
 * token, finds or creates the account, issues API tokens, and writes the outcome into the same
 * cache entry. GetAccountWithState lets the front end poll that entry by token. InitLogin must run
 * first, because a callback whose token has no cache entry only gets the default redirect and
 * changes nothing.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Jalvavik.Api.Auth.Identity.Dto;
using Jalvavik.Api.Auth.Identity.OAuth2;
using Jalvavik.Api.Auth.Identity.Services;
using Jalvavik.Api.Auth.Tokens;
using Jalvavik.Api.Core.Cache;
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Response;
using Jalvavik.Api.Core.Response.Factory;
using Jalvavik.Core.Extensions;
using Jalvavik.Monitoring.Abstract;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json;

namespace Jalvavik.Api.Auth.Identity.AppleOAuth2;

internal class ApiAppleOAuth2Service : IApiAppleOAuth2Service
{
    private readonly ISupportAppleOauth2Configurator _configurator;
    private readonly IApiAccountService _apiAccountService;
    private readonly IApiTokenService _apiTokenService;
    private readonly IMonitoringService<ApiAppleOAuth2Service> _monitoring;
    /// <summary>
    /// Keyed by verification token, so one entry follows one login attempt from InitLogin through
    /// the callback to polling.
    /// </summary>
    private readonly IApiMemoryCache<string, OAuthAccountMemoryStorage> _apiMemoryCache;

    public ApiAppleOAuth2Service(
        ISupportAppleOauth2Configurator configurator,
        [FromKeyedServices(nameof(ApiAppleOAuth2Service))]
        IApiMemoryCache<string, OAuthAccountMemoryStorage> apiMemoryCache,
        IMonitoringService<ApiAppleOAuth2Service> monitoring,
        IApiAccountService apiAccountService,
        IApiTokenService apiTokenService
    )
    {
        _configurator = configurator;
        _apiAccountService = apiAccountService;
        _apiTokenService = apiTokenService;
        _apiMemoryCache = apiMemoryCache;
        _monitoring = monitoring;
    }

    /// <summary>
    /// The same URL is sent in the authorize request and again in the token exchange, because the
    /// OAuth2 token endpoint rejects a redirect_uri that differs from the one used to obtain the
    /// code.
    /// </summary>
    private string GetRedirectUrl()
    {
        return $"{_configurator.GetAppleOauth2AuthApiBaseUrl()}/account/oauth2/apple/callback";
    }

    private string GenerateRequestUrl(string project, string verificationToken)
    {
        AppleOauth2Configs configs = _configurator.GetAppleOAuth2Configs();
        // Serializes to, for example, {"project":"p","verificationToken":"t"} before escaping; the
        // controller's callback unescapes it and reads these exact property names, so renaming the
        // anonymous members breaks the callback.
        string state = Uri.EscapeDataString(JsonSerializer.Serialize(new { project, verificationToken }));
        // With response_mode=form_post, Apple posts code and state as form fields, which is why
        // the callback action also accepts POST.
        return $"{configs.AppleBaseUrl}/auth/authorize?response_type=code&client_id={configs.AppleClientId}&redirect_uri={GetRedirectUrl()}&scope=name%20email&response_mode=form_post&state={state}";
    }

    /// <summary>
    /// Builds Apple's client secret as an ES256 JWT signed with the team's private key: issuer is
    /// the team id, subject is the client id, audience is Apple's ID host, valid for 30 minutes. A
    /// new one is made for each token exchange, so no expiry tracking is needed.
    /// </summary>
    private string GenerateAppleClientSecret()
    {
        AppleOauth2Configs appleOAuth2Configs = _configurator.GetAppleOAuth2Configs();

        var ecdsa = ECDsa.Create();
        // Expects PEM text; malformed key text throws here, and because this runs inside
        // GetAppleTokensAsync's try block the error is logged and the exchange yields null.
        ecdsa.ImportFromPem(appleOAuth2Configs.ApplePrivateKey);
        var key = new ECDsaSecurityKey(ecdsa);
        var signingCredentials = new SigningCredentials(key, SecurityAlgorithms.EcdsaSha256);

        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Issuer = appleOAuth2Configs.AppleTeamId,
            Audience = "https://appleid.apple.com",
            Claims = new Dictionary<string, object>
            {
                { "sub", appleOAuth2Configs.AppleClientId }
            },
            Expires = DateTime.UtcNow.AddMinutes(30),
            SigningCredentials = signingCredentials,
            NotBefore = DateTime.UtcNow
        };

        var tokenHandler = new JwtSecurityTokenHandler();
        var token = tokenHandler.CreateToken(tokenDescriptor);
        return tokenHandler.WriteToken(token);
    }

    /// <summary>
    /// Returns the deserialized token response on a success status, and null on any other status or
    /// on any exception, which is logged; the caller treats null as an invalid code.
    /// </summary>
    private async Task<OAuth2CallbackToken?> GetAppleTokensAsync(string code, string redirectUrl)
    {
        AppleOauth2Configs appleOAuth2Configs = _configurator.GetAppleOAuth2Configs();

        try
        {
            using HttpClient client = new HttpClient();
            string generatedClientSecret = GenerateAppleClientSecret();

            FormUrlEncodedContent content = new FormUrlEncodedContent(
            [
                new KeyValuePair<string, string>("code", code),
                new KeyValuePair<string, string>("client_id", appleOAuth2Configs.AppleClientId),
                new KeyValuePair<string, string>("client_secret", generatedClientSecret),
                new KeyValuePair<string, string>("redirect_uri", redirectUrl),
                new KeyValuePair<string, string>("grant_type", "authorization_code")
            ]);

            HttpResponseMessage response = await client.PostAsync($"{appleOAuth2Configs.AppleBaseUrl}/auth/token", content);
            string responseContentString = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonSerializer.Deserialize<OAuth2CallbackToken>(responseContentString);
            }
            return null;
        }
        catch (Exception ex)
        {
            _monitoring.LogException(ex);
            return null;
        }
    }

    public IApiResponse<OAuth2InitLoginResponse> InitLogin(string project, string device, string origin, string metadata)
    {
        // The 64-character token is the cache key, travels to Apple inside state, and is returned
        // to the client so it can poll for the result.
        string verificationToken = TokensUtil.GenerateRandomString(64);
        string authorizationUrl = GenerateRequestUrl(project, verificationToken);

        // Stored before the URL is returned so the callback can find it. The front-end redirect is
        // resolved now from the caller's origin, so the callback, which arrives from Apple, can
        // send the browser back to the same front end.
        _apiMemoryCache.AddOrRemove(verificationToken, new OAuthAccountMemoryStorage
        {
            AuthData = null,
            Device = device,
            FrontEndRedirectUrl = _configurator.GetAppleOauth2FrontEndRedirectUrl(origin),
            Metadata = metadata,
            State = OAuthAccountState.Initial
        });

        return ApiResponseFactory.Create(
            ResponseErrorCode.NONE,
            new OAuth2InitLoginResponse
            {
                LoginVerificationToken = verificationToken,
                RedirectUrl = authorizationUrl
            }
        );
    }

    /// <summary>
    /// A missing or expired token is still reported with ResponseErrorCode.NONE, carrying State
    /// UnknownToken, so pollers check the State field rather than the error code.
    /// </summary>
    public IApiResponse<OAuthAccountMemoryStorage> GetAccountWithState(string verificationToken)
    {
        if (_apiMemoryCache.TryGetValue(verificationToken, out var cacheEntry))
        {
            return ApiResponseFactory.Create(
               ResponseErrorCode.NONE,
               cacheEntry.Content
            );
        }
        return ApiResponseFactory.Create(
               ResponseErrorCode.NONE,
               new OAuthAccountMemoryStorage
               {
                   AuthData = null,
                   Device = string.Empty,
                   FrontEndRedirectUrl = string.Empty,
                   Metadata = null,
                   State = OAuthAccountState.UnknownToken
               }
            );
    }

    /// <summary>
    /// Always returns a URL to redirect the browser to; success or failure is reported only through
    /// the cache entry's state.
    /// </summary>
    public async Task<string> VerifyAndSetAccountAsync(
        string project,
        string verificationToken,
        string code
    )
    {
        // Fallback redirect, resolved with a null origin, used when the token has no cache entry;
        // in that case the cache is left untouched.
        string redirectUrl = _configurator.GetAppleOauth2FrontEndRedirectUrl(null);
        redirectUrl = $"{redirectUrl}?verificationToken={verificationToken}";

        if (!_apiMemoryCache.TryGetValue(verificationToken, out var cacheEntry))
        {
            return redirectUrl;
        }

        OAuthAccountMemoryStorage accountStorage = cacheEntry.Content;
        // Once the entry exists, the front end captured at InitLogin is used for every outcome
        // below.
        redirectUrl = $"{accountStorage.FrontEndRedirectUrl}?verificationToken={verificationToken}";

        OAuth2CallbackToken? response = await GetAppleTokensAsync(code, GetRedirectUrl());
        if (response is null)
        {
            _monitoring.LogError("Error getting tokens apple oauth token for code.");

            _apiMemoryCache.AddOrUpdate(
                verificationToken,
                accountStorage.WithUpdatedState(OAuthAccountState.LinkCodeInvalid)
            );
            return redirectUrl;
        }

        var jwtHandler = new JwtSecurityTokenHandler();
        var jwtToken = jwtHandler.ReadJwtToken(response.IdToken);
        // Accepts either the short "email" claim name or the ClaimTypes.Email URI, whichever form
        // the parsed token carries.
        string? email = jwtToken.Claims.FirstOrDefault(c => c.Type == ClaimTypes.Email || c.Type == JwtRegisteredClaimNames.Email)?.Value;

        // The account lookup and creation below key on the email, so without one the attempt ends
        // as InternalError.
        if (!email.IsValidStr())
        {
            _monitoring.LogError("Error getting tokens apple oauth token for code.");
            _apiMemoryCache.AddOrUpdate(
                verificationToken,
                accountStorage.WithUpdatedState(OAuthAccountState.InternalError)
            );
            return redirectUrl;
        }

        // Any non-success result, not only a missing account, leads to a creation attempt with the
        // email.
        IApiResponse<ApiCompleteAccountResponse> accountResult = await _apiAccountService.GetAccountByPseudoAsync(project, email);

        if (!accountResult.IsApiSuccess)
        {
            ApiAccountRequest request = new ApiAccountRequest
            {
                Email = email
            };

            // Creates an OAuth2 account holding only the email; if this also fails, the attempt
            // ends as InternalError.
            accountResult = await _apiAccountService.CreateAccountAsync(
                project,
                Abstract.AuthApiAccountType.OAuth2,
                Abstract.AuthApiCredentialType.OAuth2,
                ApiCreateAccountWithLinkRequest.FromAccount(request),
                null
            );

            if (!accountResult.IsApiSuccess)
            {
                _apiMemoryCache.AddOrUpdate(
                    verificationToken,
                    accountStorage.WithUpdatedState(OAuthAccountState.InternalError)
                );
                return redirectUrl;
            }
        }
        else if (!accountResult.Response.IsActive)
        {
            _apiMemoryCache.AddOrUpdate(
                verificationToken,
                accountStorage.WithUpdatedState(OAuthAccountState.DeactivatedAccount)
            );
            return redirectUrl;
        }

        // Uses the device recorded at InitLogin and the account type parsed from the account's
        // stored string.
        IApiResponse<ApiAccessTokenResponse> tokenResult = await _apiTokenService.RefreshTokenAsync(
            accountStorage.Device,
            accountResult.Response.AccountId,
            Abstract.AuthApiAccountType.FromString(accountResult.Response.AccountType),
            Abstract.AuthApiCredentialType.OAuth2
        );

        if (!tokenResult.IsApiSuccess)
        {
            _apiMemoryCache.AddOrUpdate(
                verificationToken,
                accountStorage.WithUpdatedState(OAuthAccountState.InternalError)
            );
            return redirectUrl;
        }

        ApiAuthResponse authData = ApiAuthResponse.FromCompleteAccount(
            accountResult.Response,
            tokenResult.Response
        );

        // Completed state and auth data are written together, so a poller that sees Completed also
        // receives the tokens.
        _apiMemoryCache.AddOrUpdate(
            verificationToken,
            accountStorage.WithUpdatedState(OAuthAccountState.Completed).WithUpdatedAuthData(authData)
        );
        return redirectUrl;
    }
}
