// Stand-in for Apple's sign-in service, for local runs and tests: /auth/authorize signs in the user
// given as `email` at once and posts a one-time code back to redirect_uri; /auth/token checks the client
// secret against ClientPublicKey and trades the code for an id_token carrying that e-mail.
using System.Collections.Concurrent;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

AppleIdStub.Build(args).Run();

public static class AppleIdStub
{
    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var codes = new ConcurrentDictionary<string, (string ClientId, string RedirectUri, string Email)>();
        var tokenHandler = new JwtSecurityTokenHandler();

        app.MapGet("/auth/authorize", (string client_id, string redirect_uri, string state, string email, string? scope, string? response_mode) =>
        {
            if (scope is not null && response_mode != "form_post")
            {
                return Results.BadRequest(new { error = "invalid_request" });
            }
            string code = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            codes[code] = (client_id, redirect_uri, email);
            return Results.Content(
                $"<form method=\"post\" action=\"{WebUtility.HtmlEncode(redirect_uri)}\"><input type=\"hidden\" name=\"code\" value=\"{code}\">"
                + $"<input type=\"hidden\" name=\"state\" value=\"{WebUtility.HtmlEncode(state)}\"></form><script>document.forms[0].submit()</script>",
                "text/html"
            );
        });

        app.MapPost("/auth/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            string clientId = form["client_id"].ToString();
            string clientSecret = form["client_secret"].ToString();
            var publicKey = ECDsa.Create();
            publicKey.ImportFromPem(app.Configuration["ClientPublicKey"]);
            // Unlike Apple, which also requires the client secret's issuer to be the team ID, this
            // stub skips the issuer check.
            var validation = new TokenValidationParameters
            {
                ValidAudience = "https://appleid.apple.com",
                ValidateIssuer = false,
                IssuerSigningKey = new ECDsaSecurityKey(publicKey)
            };
            if (form["grant_type"] != "authorization_code"
                || !codes.TryRemove(form["code"].ToString(), out var issued)
                || issued.ClientId != clientId
                || issued.RedirectUri != form["redirect_uri"]
                || !(await tokenHandler.ValidateTokenAsync(clientSecret, validation)).IsValid
                || tokenHandler.ReadJwtToken(clientSecret).Subject != clientId)
            {
                return Results.BadRequest(new { error = "invalid_grant" });
            }
            // This stub writes an id_token without a signature that carries only the e-mail claim,
            // whereas Apple signs its id_token and adds issuer, audience, subject and expiry
            // claims.
            var idToken = new JwtSecurityToken(claims: [new Claim("email", issued.Email)]);
            return Results.Json(new { id_token = tokenHandler.WriteToken(idToken) });
        });

        return app;
    }
}
