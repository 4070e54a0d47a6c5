/*
 * Builds the text shown after a build: Line appends a localized count of missing items to the
 * trimmed ready message, and Tip joins the trimmed, non-blank missing entries one per line for the
 * tooltip.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>The status line and tooltip shown after a build.</summary>
public static class WorshipBuildNotice
{
    public static string Line(string ready, int missingCount)
    {
        string text = (ready ?? string.Empty).Trim();
        if (missingCount <= 0) return text;
        string missing = missingCount == 1
            ? Strings.Get("Worship_MissingOne")
            : string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_MissingCount"), missingCount);
        // When the ready text is blank, only the missing line is returned, so the result never
        // starts with a stray newline.
        return text.Length != 0 ? text + Environment.NewLine + missing : missing;
    }

    public static string Tip(IEnumerable<string> missing)
    {
        if (missing is null) return string.Empty;
        var lines = new List<string>();
        foreach (string raw in missing)
        {
            string line = (raw ?? string.Empty).Trim();
            if (line.Length > 0) lines.Add(line);
        }
        return string.Join(Environment.NewLine, lines);
    }
}
