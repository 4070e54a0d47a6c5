using System;
using System.Collections.Generic;
using System.IO;

namespace PrineZo
{
    /// <summary>
    /// Matches the projection-notes PDF by the Sunday date in its filename
    /// (e.g. &quot;July 5, 2026.pdf&quot;). A file with no date in the name is
    /// never used.
    /// </summary>
    public static class SermonNotesPdfMatch
    {
        /// <summary>
        /// Each date is tried as abbreviated- and full-month tokens with and without a zero-padded day and
        /// comma, in both the current and invariant cultures. For 5 July 2026 the invariant tokens
        /// include "Jul 05, 2026" and "Jul 5 2026". The name only has to contain a token,
        /// case-insensitively.
        /// </summary>
        public static bool FileNameMatches(string fileName, DateTime date)
        {
            // Only the file name is compared, so a date in a folder name never counts. A null path
            // reads as empty and never matches.
            string name = Path.GetFileName(fileName ?? string.Empty);
            if (name.Length == 0) return false;
            string[] formats = { "MMM dd, yyyy", "MMM d, yyyy", "MMM dd yyyy", "MMM d yyyy",
                "MMMM dd, yyyy", "MMMM d, yyyy", "MMMM dd yyyy", "MMMM d yyyy" };
            var cultures = new[] { System.Globalization.CultureInfo.CurrentCulture, System.Globalization.CultureInfo.InvariantCulture };
            foreach (var culture in cultures)
                foreach (string format in formats)
                {
                    string token = date.ToString(format, culture);
                    if (name.Contains(token, StringComparison.OrdinalIgnoreCase)) return true;
                }
            return false;
        }

        public static string FirstMatch(IEnumerable<string> folders, DateTime date,
            Func<string, IEnumerable<string>> filesIn)
        {
            // Folders are searched in the order given, and the first matching file wins. A blank
            // folder is skipped, and a null listing counts as empty.
            if (folders == null) return null;
            foreach (var folder in folders)
            {
                if (string.IsNullOrWhiteSpace(folder)) continue;
                foreach (string file in filesIn(folder) ?? Array.Empty<string>())
                    if (FileNameMatches(file, date)) return file;
            }
            return null;
        }
    }
}
