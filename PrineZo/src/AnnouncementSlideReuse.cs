using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PrineZo
{
    /// <summary>
    /// Decides whether an existing slide still matches new content closely enough to be
    /// carried forward instead of rebuilt: the title must be the same, the date must agree
    /// when the slide has one, and every line of the new content must appear on the slide, and each slide line in the content.
    /// </summary>
    public static class AnnouncementSlideReuse
    {
        // Every line of content must appear on the slide, and the previous date — when there
        // is one — must match the current one. A changed title, line or date turns the
        // carry-forward off.
        public static bool Unchanged(
            string? previousTitle,
            string? previousBody,
            DateTime? previousDate,
            string? currentTitle,
            string? currentBody,
            DateTime currentWhen)
        {
            if (!TitlesEqual(previousTitle, currentTitle)) { return false; }

            // Only the calendar day is compared; a slide with no stored date skips this check.
            if (previousDate.HasValue && previousDate.Value.Date != currentWhen.Date) { return false; }

            var previous = Normalize(previousBody);
            foreach (var line in Lines(currentBody))
            {
                // A substring check: a line found anywhere in the old body passes, and line order
                // is not checked.
                if (previous.IndexOf(line, StringComparison.OrdinalIgnoreCase) < 0) { return false; }
            }
            // Every line on the slide must also appear in the content, so removed or shortened lines
            // count as changes. Content with no text is skipped, since its slide shows the date
            // written in its place.
            var current = Normalize(currentBody);
            if (current.Length == 0) { return true; }
            foreach (var line in Lines(previousBody))
            {
                if (current.IndexOf(line, StringComparison.OrdinalIgnoreCase) < 0) { return false; }
            }
            return true;
        }

        public static bool TitlesEqual(string? left, string? right)
        {
            var a = Normalize(left);
            var b = Normalize(right);
            // Two blank titles are not equal, so a slide without a title is never carried forward.
            return a.Length > 0 && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<string> Lines(string? body)
        {
            if (string.IsNullOrWhiteSpace(body)) { yield break; }
            foreach (var raw in body.Split('\n'))
            {
                var line = Normalize(raw);
                if (line.Length > 0) { yield return line; }
            }
        }

        private static string Normalize(string? value)
        {
            if (string.IsNullOrWhiteSpace(value)) { return string.Empty; }
            // Curly single quotes become straight so typed and pasted text compare alike.
            var spaced = value.Replace('’', '\'').Replace('‘', '\'');
            return Regex.Replace(spaced, @"\s+", " ").Trim();
        }
    }
}
