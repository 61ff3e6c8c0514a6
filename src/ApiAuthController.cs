/*
 * Exposes the three anonymous HTTP endpoints of Apple sign-in on top of IApiAppleOAuth2Service.
 * The init endpoint returns Apple's authorize URL and a verification token. The callback endpoint
 * takes Apple's code and state, runs the account step, and redirects the browser to the front end.
 * The state endpoint returns the cached progress for a token, which the front end polls.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Jalvavik.Api.Auth.Identity.Abstract;
using Jalvavik.Api.Auth.Identity.OAuth2;
using Jalvavik.Api.Core.Controllers;
using Jalvavik.Api.Core.Exceptions;
using Jalvavik.Api.Core.Response;
using Jalvavik.Core.Extensions;
using System.Text.Json;

namespace Jalvavik.Api.Auth.Identity.AppleOAuth2;

[ProducesResponseType(404, Type = typeof(IApiResponseMessage))]
[ProducesResponseType(401, Type = typeof(IApiResponseMessage))]
[ProducesResponseType(403, Type = typeof(IApiResponseMessage))]
[ProducesResponseType(400)]
public class ApiAuthController : BaseTokenProtectedController<IAuthContextMetaData>
{
    private readonly IApiAppleOAuth2Service _apiAppleOAuth2Service;

    public ApiAuthController(IApiAppleOAuth2Service apiAppleOAuth2Service)
    {
        _apiAppleOAuth2Service = apiAppleOAuth2Service;
    }

    /// <summary>
    /// Initializes the login process for Apple OAuth2.
    /// </summary>
    /// <returns>The redirect URL.</returns>
    [HttpGet("account/{project}/oauth2/apple/{device}")]
    [ProducesResponseType(200, Type = typeof(IApiResponse<OAuth2InitLoginResponse>))]
    [AllowAnonymous]
    public IActionResult AppleInitLogin(string project, string device, [FromQuery(Name = "metadata")] string? metadata = null)
    {
        // The request origin from the base controller's metadata decides which front-end URL the
        // callback will later redirect to.
        return _apiAppleOAuth2Service.InitLogin(project, device, RequestMetaData.RequestOrigin, metadata).AsActionResult();
    }

    /// <summary>
    /// Handles the callback from the OAuth2 provider after user authentication.
    /// </summary>
    /// <returns>Redirects to the given endpoint.</returns>
    [HttpGet("account/oauth2/apple/callback")]
    [HttpPost("account/oauth2/apple/callback")]
    [ProducesResponseType(302)]
    [AllowAnonymous]
    public async Task<IActionResult> AppleCallback(
        string state,
        string code
    )
    {
        string? project = null, verificationToken = null;
        // Parse failures are swallowed: a null state gives ArgumentNullException, bad JSON gives
        // JsonException, a missing property gives KeyNotFoundException, a non-string value gives
        // InvalidOperationException. The values stay null or partly set and the check below turns
        // that into a bad request.
        try
        {
            var stateJson = JsonDocument.Parse(Uri.UnescapeDataString(state)).RootElement;
            project = stateJson.GetProperty("project").GetString();
            verificationToken = stateJson.GetProperty("verificationToken").GetString();
        }
        catch (Exception ex) when (ex is ArgumentNullException or JsonException or KeyNotFoundException or InvalidOperationException)
        {
        }

        if (!project.IsValidStr() || !verificationToken.IsValidStr())
        {
            throw new ApiBadRequestException("Invalid params when receiving apple callback");
        }
        // The redirect target comes entirely from the service; the login outcome is read later
        // through the state endpoint.
        var redirectUrl = await _apiAppleOAuth2Service.VerifyAndSetAccountAsync(project, verificationToken, code);
        return Redirect(redirectUrl);
    }

    [HttpGet("account/{project}/oauth2/apple/state/{verificationToken}")]
    [ProducesResponseType(200, Type = typeof(IApiResponse<OAuthAccountMemoryStorage>))]
    [AllowAnonymous]
    public IActionResult GetState(string project, string verificationToken)
    {
        // The lookup uses only the token.
        return _apiAppleOAuth2Service.GetAccountWithState(verificationToken).AsActionResult();
    }
}
