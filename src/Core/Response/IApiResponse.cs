/*
 * Error code plus a typed payload; the shown services pass null as the payload when a call fails.
 */
namespace Jalvavik.Api.Core.Response;

public interface IApiResponse<T> : IApiResponseMessage
{
    bool IsApiSuccess { get; }

    T Response { get; }
}
