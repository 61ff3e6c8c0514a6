/*
 * Exposes request metadata; here that is only the Origin header value.
 */
namespace Jalvavik.Api.Auth.Identity.Abstract;

public interface IAuthContextMetaData
{
    string RequestOrigin { get; }
}
