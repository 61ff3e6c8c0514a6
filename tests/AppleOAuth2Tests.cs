/*
 * Runs the Apple sign-in flow end to end. The Apple stub runs on a free local port, and the
 * example API is hosted in memory with AppleOAuth2:AppleBaseUrl pointed at the stub. The stub is
 * given the public half of the API's configured Apple private key, so it accepts the client
 * secrets the API signs. Tests start a login, read its state by verification token, and in SignIn
 * follow the stub's auto-posting form back to the callback as a browser would.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using Example;
using Jalvavik.Api.Auth.Identity.OAuth2;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Api.Auth.Identity.AppleOAuth2.Tests;

public class AppleOAuth2Tests : IAsyncLifetime
{
    /// <summary>
    /// Port 0 lets the system pick a free port; Urls.First() gives the real address once StartAsync
    /// has run.
    /// </summary>
    private readonly WebApplication _appleId = AppleIdStub.Build(["--urls", "http://127.0.0.1:0"]);
    /// <summary>
    /// Acts as the browser. It calls the stub over the real network, while _client talks to the
    /// in-memory API.
    /// </summary>
    private readonly HttpClient _browser = new(new HttpClientHandler { AllowAutoRedirect = false });
    private WebApplicationFactory<ExampleAuthConfigurator> _factory = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        await _appleId.StartAsync();
        // The stub must already be started, because its bound address is read here.
        _factory = new WebApplicationFactory<ExampleAuthConfigurator>()
            .WithWebHostBuilder(builder => builder.UseSetting("AppleOAuth2:AppleBaseUrl", _appleId.Urls.First()));
        // Redirects are not followed, so SignIn can check the callback's 302 status and Location
        // header itself.
        _client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        using ECDsa clientKey = ECDsa.Create();
        // The private key is read from the API's own configuration, so the two halves always
        // match.
        clientKey.ImportFromPem(_factory.Services.GetRequiredService<IConfiguration>()["AppleOAuth2:ApplePrivateKey"]);
        // The stub reads ClientPublicKey on every token request, so setting it after the stub has
        // started still takes effect.
        _appleId.Configuration["ClientPublicKey"] = clientKey.ExportSubjectPublicKeyInfoPem();
    }

    public async Task DisposeAsync()
    {
        await _factory.DisposeAsync();
        await _appleId.DisposeAsync();
    }

    private async Task<JsonElement> GetResponse(string url)
    {
        return JsonDocument.Parse(await _client.GetStringAsync(url)).RootElement.GetProperty("response");
    }

    private async Task<(string Token, string RedirectUrl)> StartLogin(string query = "")
    {
        JsonElement login = await GetResponse($"/account/demo/oauth2/apple/web{query}");
        return (login.GetProperty("loginVerificationToken").GetString()!, login.GetProperty("redirectUrl").GetString()!);
    }

    private Task<JsonElement> GetState(string token) => GetResponse($"/account/demo/oauth2/apple/state/{token}");

    /// <summary>
    /// The state arrives as a number; the cast depends on the member order of OAuthAccountState.
    /// </summary>
    private static OAuthAccountState StateOf(JsonElement state) => (OAuthAccountState)state.GetProperty("state").GetInt32();

    private Task<HttpResponseMessage> Callback(string code, string project, string token)
    {
        // The callback's state parameter is JSON naming the project and the verification token,
        // escaped for use in the URL.
        string state = Uri.EscapeDataString(JsonSerializer.Serialize(new { project, verificationToken = token }));
        return _client.GetAsync($"/account/oauth2/apple/callback?code={code}&state={state}");
    }

    private async Task<JsonElement> SignIn(string email)
    {
        var (token, redirectUrl) = await StartLogin();
        // The email parameter tells the stub which user to sign in. The redirect URL already has a
        // query string, hence the & separator.
        string applePage = await _browser.GetStringAsync($"{redirectUrl}&email={email}");
        // Collects the hidden code and state fields from the stub's page and undoes the stub's
        // HTML encoding of state.
        var form = Regex.Matches(applePage, "name=\"(\\w+)\" value=\"([^\"]*)\"")
            .ToDictionary(field => field.Groups[1].Value, field => WebUtility.HtmlDecode(field.Groups[2].Value));
        HttpResponseMessage callback = await _client.PostAsync("/account/oauth2/apple/callback", new FormUrlEncodedContent(form));

        Assert.Equal(HttpStatusCode.Redirect, callback.StatusCode);
        // The callback must send the user to the front-end login page with the same verification
        // token attached.
        Assert.Equal($"http://127.0.0.1:3000/login?verificationToken={token}", callback.Headers.Location!.ToString());
        return await GetState(token);
    }

    [Fact]
    public async Task StartLogin_AnswersAppleAuthorizeUrl_AndStateReadsInitial()
    {
        var (token, redirectUrl) = await StartLogin("?metadata=basket-7");

        Assert.Equal(64, token.Length);
        Assert.StartsWith($"{_appleId.Urls.First()}/auth/authorize?response_type=code&client_id=com.example.web", redirectUrl);
        JsonElement state = await GetState(token);
        Assert.Equal(OAuthAccountState.Initial, StateOf(state));
        Assert.Equal("basket-7", state.GetProperty("metadata").GetString());
    }

    [Fact]
    public async Task State_OfUnknownToken_ReadsUnknownToken()
    {
        Assert.Equal(OAuthAccountState.UnknownToken, StateOf(await GetState("unknown")));
    }

    [Fact]
    public async Task SignIn_Completes_AndSameEmailFindsSameAccount()
    {
        JsonElement first = await SignIn("someone@example.com");

        Assert.Equal(OAuthAccountState.Completed, StateOf(first));
        JsonElement authData = first.GetProperty("authData");
        Assert.Equal("someone@example.com", authData.GetProperty("account").GetProperty("email").GetString());
        Assert.NotEmpty(authData.GetProperty("token").GetProperty("accessToken").GetString()!);

        // A second sign-in with the same e-mail must reuse the existing account, so the two
        // account ids must match.
        JsonElement second = await SignIn("someone@example.com");
        Assert.Equal(
            authData.GetProperty("account").GetProperty("accountId").GetString(),
            second.GetProperty("authData").GetProperty("account").GetProperty("accountId").GetString()
        );
    }

    [Fact]
    public async Task Callback_WithForgedCode_LeavesLinkCodeInvalid()
    {
        var (token, _) = await StartLogin();

        // The stub knows no code "forged" and rejects it with invalid_grant, so the login is
        // expected to record LinkCodeInvalid.
        await Callback("forged", "demo", token);

        Assert.Equal(OAuthAccountState.LinkCodeInvalid, StateOf(await GetState(token)));
    }

    [Fact]
    public async Task Callback_WithEmptyStateValues_AnswersBadRequest()
    {
        HttpResponseMessage response = await Callback("code", "", "");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }
}
