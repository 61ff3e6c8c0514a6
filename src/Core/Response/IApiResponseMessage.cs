/*
 * Base response contract that exposes only the error code.
 */
using Jalvavik.Api.Core.Enums;

namespace Jalvavik.Api.Core.Response;

public interface IApiResponseMessage
{
    ResponseErrorCode ErrorCode { get; }
}
