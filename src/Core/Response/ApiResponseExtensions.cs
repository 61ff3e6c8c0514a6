/*
 * Turns an API response into an MVC result that serializes the whole response object. The status
 * is 200 for NONE, 404 for NOT_FOUND and 400 for any other code, such as ALREADY_EXISTS.
 */
using Microsoft.AspNetCore.Mvc;
using Jalvavik.Api.Core.Enums;

namespace Jalvavik.Api.Core.Response;

public static class ApiResponseExtensions
{
    public static IActionResult AsActionResult<T>(this IApiResponse<T> response)
    {
        return new ObjectResult(response)
        {
            StatusCode = response.ErrorCode switch
            {
                ResponseErrorCode.NONE => 200,
                ResponseErrorCode.NOT_FOUND => 404,
                _ => 400
            }
        };
    }
}
