/*
 * Default response record. Success means ErrorCode is NONE, whatever the payload holds.
 */
using Jalvavik.Api.Core.Enums;

namespace Jalvavik.Api.Core.Response;

internal record ApiResponse<T>(ResponseErrorCode ErrorCode, T Response) : IApiResponse<T>
{
    public bool IsApiSuccess => ErrorCode == ResponseErrorCode.NONE;
}
