/*
 * Makes random strings from the 62 ASCII letters and digits. A cryptographic generator picks each
 * character uniformly.
 */
using System.Security.Cryptography;

namespace Jalvavik.Api.Auth.Tokens;

public static class TokensUtil
{
    private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    public static string GenerateRandomString(int length) => RandomNumberGenerator.GetString(Characters, length);
}
