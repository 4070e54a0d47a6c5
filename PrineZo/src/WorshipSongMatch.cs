using System;
using System.Collections.Generic;
using System.Text;

namespace PrineZo
{
    /// <summary>
    /// Matching a plan title to a library song. Titles are compared after
    /// normalisation: case and punctuation are ignored and runs of whitespace
    /// count as one space.
    /// </summary>
    public static class WorshipSongMatch
    {
        /// <summary>
        /// Keeps only letters, digits and single spaces. Example: "  Amazing   Grace!! " becomes
        /// "amazing grace", and "It's" becomes "its".
        /// </summary>
        public static string Normalize(string title)
        {
            if (string.IsNullOrWhiteSpace(title)) return string.Empty;

            var normalized = new StringBuilder(title.Length);
            bool space = false;

            // Lower-casing happens before the character tests, so the output is invariant lower
            // case.
            foreach (char raw in title.Trim().ToLowerInvariant())
            {
                if (char.IsLetterOrDigit(raw))
                {
                    normalized.Append(raw);
                    space = false;
                }
                else if (char.IsWhiteSpace(raw) && normalized.Length > 0 && !space)
                {
                    normalized.Append(' ');
                    space = true;
                }
            }

            return normalized.ToString().Trim();
        }

        /// <summary>
        /// Two titles that normalize to empty are never the same, so two punctuation-only titles do
        /// not match.
        /// </summary>
        public static bool Same(string left, string right)
        {
            string a = Normalize(left);
            string b = Normalize(right);
            return a.Length > 0 && string.Equals(a, b, StringComparison.Ordinal);
        }

        /// <summary>
        /// The library name a plan title matches, or null when it matches none.
        /// </summary>
        public static string Match(string title, IEnumerable<string> libraryNames)
        {
            if (libraryNames == null) return null;
            string wanted = Normalize(title);
            if (wanted.Length == 0) return null;

            // The first library name that matches wins, in enumeration order. It is returned
            // trimmed but with its original casing.
            foreach (string name in libraryNames)
            {
                if (string.Equals(Normalize(name), wanted, StringComparison.Ordinal))
                    return (name ?? string.Empty).Trim();
            }
            return null;
        }
    }
}
