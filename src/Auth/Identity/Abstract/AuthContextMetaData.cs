/*
 * Reads the current request's Origin header once, when constructed. It gives an empty string when
 * there is no HTTP context or no header.
 */
using Microsoft.AspNetCore.Http;

namespace Jalvavik.Api.Auth.Identity.Abstract;

internal class AuthContextMetaData : IAuthContextMetaData
{
    public AuthContextMetaData(IHttpContextAccessor httpContextAccessor)
    {
        RequestOrigin = httpContextAccessor.HttpContext?.Request.Headers.Origin.ToString() ?? string.Empty;
    }

    public string RequestOrigin { get; }
}
