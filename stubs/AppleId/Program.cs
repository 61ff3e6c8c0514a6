// Stand-in for Apple's sign-in service, for local runs and tests: /auth/authorize signs in the user
// given as `email` at once, /auth/token trades the one-time code for an id_token carrying that e-mail.
using System.Collections.Concurrent;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;

AppleIdStub.Build(args).Run();

public static class AppleIdStub
{
    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var codes = new ConcurrentDictionary<string, (string ClientId, string RedirectUri, string Email)>();
        var tokenHandler = new JwtSecurityTokenHandler();

        app.MapGet("/auth/authorize", (string client_id, string redirect_uri, string state, string email) =>
        {
            string code = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            codes[code] = (client_id, redirect_uri, email);
            return Results.Redirect($"{redirect_uri}?code={code}&state={Uri.EscapeDataString(state)}");
        });

        app.MapPost("/auth/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            string clientId = form["client_id"].ToString();
            string clientSecret = form["client_secret"].ToString();
            if (form["grant_type"] != "authorization_code"
                || !codes.TryRemove(form["code"].ToString(), out var issued)
                || issued.ClientId != clientId
                || issued.RedirectUri != form["redirect_uri"]
                || !tokenHandler.CanReadToken(clientSecret)
                || tokenHandler.ReadJwtToken(clientSecret).Subject != clientId)
            {
                return Results.BadRequest(new { error = "invalid_grant" });
            }
            var idToken = new JwtSecurityToken(claims: [new Claim("email", issued.Email)]);
            return Results.Json(new { id_token = tokenHandler.WriteToken(idToken) });
        });

        return app;
    }
}
