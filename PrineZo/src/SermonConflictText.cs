/*
 * Builds a localized message telling how two sermon notes bodies differ, one held in the app and
 * one from email. Describe parses both with SermonNotesOutline and compares title, scripture,
 * speaker and date in that fixed order. Compare appends one formatted line for each field that
 * differs, picking a template by which side is empty. Message wraps that description together with
 * the conflict time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo;

public static class SermonConflictText
{
    public static string Message(string when, string inAppBody, string emailBody)
    {
        // A null when becomes empty, so the format never receives null as its first argument.
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonConflict_Message"), when ?? string.Empty, Describe(inAppBody, emailBody));
    }

    public static string Describe(string inAppBody, string emailBody)
    {
        SermonNotesOutline app = SermonNotesOutline.Parse(inAppBody ?? string.Empty);
        SermonNotesOutline mail = SermonNotesOutline.Parse(emailBody ?? string.Empty);
        List<string> lines = new();
        Compare(lines, Strings.Get("SermonDiff_Title"), app.Title, mail.Title);
        Compare(lines, Strings.Get("SermonDiff_Scripture"), app.Scripture, mail.Scripture);
        Compare(lines, Strings.Get("SermonDiff_Speaker"), app.Speaker, mail.Speaker);
        Compare(lines, Strings.Get("SermonDiff_Date"), app.DateText, mail.DateText);
        // When no field differs, a single "same" text is returned instead of a header with nothing
        // under it.
        if (lines.Count == 0)
            return Strings.Get("SermonDiff_Same");
        return Strings.Get("SermonDiff_Header") + "\n" + string.Join("\n", lines);
    }

    private static void Compare(List<string> lines, string label, string left, string right)
    {
        string one = (left ?? string.Empty).Trim();
        string two = (right ?? string.Empty).Trim();
        // Trimmed values compare ordinally, so " Acts 2 " matches "Acts 2" but "acts 2" does not.
        if (string.Equals(one, two, StringComparison.Ordinal))
            return;
        // Two empty sides were already caught by the equality check, so exactly one side can be
        // empty here.
        if (one.Length == 0)
        {
            lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonDiff_OnlyEmail"), label, two));
            return;
        }
        if (two.Length == 0)
        {
            lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonDiff_OnlyApp"), label, one));
            return;
        }
        lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonDiff_Both"), label, one, two));
    }
}
