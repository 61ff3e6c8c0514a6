/*
 * Settings for Apple sign-in: client id, team id and PEM private key are required, and the base
 * URL defaults to Apple's ID host.
 */
using Jalvavik.Api.Core.Exceptions;
using Jalvavik.Core.Extensions;

namespace Jalvavik.Api.Auth.Identity.AppleOAuth2;

public sealed class AppleOauth2Configs
{
    public required string AppleClientId { get; set; }
    public required string AppleTeamId { get; set; }
    public required string ApplePrivateKey { get; set; }
    public string AppleBaseUrl { get; set; } = "https://appleid.apple.com";
}
