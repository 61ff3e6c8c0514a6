/*
 * True when the string is non-null and holds at least one non-whitespace character.
 */
using System.Diagnostics.CodeAnalysis;

namespace Jalvavik.Core.Extensions;

public static class StringExtensions
{
    public static bool IsValidStr([NotNullWhen(true)] this string? value) => !string.IsNullOrWhiteSpace(value);
}
