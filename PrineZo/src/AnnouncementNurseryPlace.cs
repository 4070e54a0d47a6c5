using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Recognises the nursery slide's schedule title, so a slide holding only
/// that title is given a new box for the schedule itself.
/// </summary>
public static class AnnouncementNurseryPlace
{
    /// <summary>Whether a text is the schedule's title, in any supported language.</summary>
    public static bool IsScheduleTitle(string text)
    {
        // Null counts as empty, and the comparison is made on trimmed lower-case text, so "Nursery
        // Schedule " matches.
        string title = (text ?? string.Empty).Trim().ToLowerInvariant();
        if (title.Length == 0)
        {
            return false;
        }
        if (title == "nursery schedule" ||
            (title.StartsWith("nursery schedule", StringComparison.Ordinal) && title.Length < 40))
        {
            return true;
        }
        // Other languages only need to contain their phrase, at any length, while English must
        // start with it and stay under 40 characters.
        return title.Contains("horario de la guarder", StringComparison.Ordinal) ||
            title.Contains("escala do ber", StringComparison.Ordinal) ||
            title.Contains("유아실", StringComparison.Ordinal);
    }

    /// <summary>True when the slide has no text, or holds nothing but schedule titles.</summary>
    public static bool NeedsNewBox(IReadOnlyList<string> texts)
    {
        // An empty or missing list means the slide has no text at all, so the schedule needs its
        // own box.
        if (texts == null || texts.Count == 0)
        {
            return true;
        }
        foreach (string text in texts)
        {
            // A blank entry or any text that is not a title means the slide already carries other
            // content.
            if (string.IsNullOrWhiteSpace(text) || !IsScheduleTitle(text))
            {
                return false;
            }
        }
        return true;
    }
}
