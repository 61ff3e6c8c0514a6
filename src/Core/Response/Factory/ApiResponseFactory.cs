/*
 * Builds the internal ApiResponse record, which is how code outside this assembly obtains an
 * IApiResponse.
 */
using Jalvavik.Api.Core.Enums;

namespace Jalvavik.Api.Core.Response.Factory;

public static class ApiResponseFactory
{
    public static IApiResponse<T> Create<T>(ResponseErrorCode errorCode, T response) => new ApiResponse<T>(errorCode, response);
}
