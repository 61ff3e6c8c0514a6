/*
 * Outcome codes. NONE means success and maps to HTTP 200, NOT_FOUND to 404, and any other code to
 * 400.
 */
namespace Jalvavik.Api.Core.Enums;

public enum ResponseErrorCode
{
    NONE,
    NOT_FOUND,
    ALREADY_EXISTS
}
