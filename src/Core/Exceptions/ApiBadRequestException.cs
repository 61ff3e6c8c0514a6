/*
 * Bad request error carrying a message; BadHttpRequestException defaults to status 400.
 */
using Microsoft.AspNetCore.Http;

namespace Jalvavik.Api.Core.Exceptions;

public class ApiBadRequestException : BadHttpRequestException
{
    public ApiBadRequestException(string message) : base(message)
    {
    }
}
