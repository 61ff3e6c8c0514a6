/*
 * Hosts the example API: it registers Apple OAuth2 auth with the example configurator and
 * permissions, then maps the controllers.
 */
using Example;
using Jalvavik.Api.Auth.Identity.AppleOAuth2;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddApiAppleOauthAuth<ExampleAuthConfigurator, ExamplePermissions>();

var app = builder.Build();
app.MapControllers();
app.Run();
