/*
 * Replaces each match of oldValue under the given comparison. It scans left to right with IndexOf
 * and copies the text between matches into a StringBuilder. Ordinal comparison is passed straight
 * to the framework's Replace.
 */
using System.Text;

namespace System;

internal static class StringReplaceComparison
{
    /// <summary>
    /// net48 lacks string.Replace(oldValue, newValue, comparisonType).
    /// </summary>
    public static string Replace(this string text, string oldValue, string? newValue, StringComparison comparisonType)
    {
        if (oldValue is null) throw new ArgumentNullException(nameof(oldValue));
        if (oldValue.Length == 0) throw new ArgumentException("String cannot be of zero length.", nameof(oldValue));
        if (comparisonType == StringComparison.Ordinal) return text.Replace(oldValue, newValue ?? string.Empty);

        int at = text.IndexOf(oldValue, comparisonType);
        // When there is no match, the original string instance is returned.
        if (at < 0) return text;
        var result = new StringBuilder(text.Length);
        int from = 0;
        while (at >= 0)
        {
            // Appending a null newValue adds nothing, so a null newValue deletes the matches.
            result.Append(text, from, at - from).Append(newValue);
            from = at + oldValue.Length;
            // The search resumes after each match, so matches never overlap; for example,
            // replacing "aa" in "aaa" changes only the first two characters.
            at = from < text.Length ? text.IndexOf(oldValue, from, comparisonType) : -1;
        }
        return result.Append(text, from, text.Length - from).ToString();
    }
}
