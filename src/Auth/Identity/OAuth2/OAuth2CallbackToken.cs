/*
 * Reply from the provider's token endpoint; only the id_token field is bound.
 */
using System.Text.Json.Serialization;

namespace Jalvavik.Api.Auth.Identity.OAuth2;

public class OAuth2CallbackToken
{
    [JsonPropertyName("id_token")]
    public required string IdToken { get; init; }
}
