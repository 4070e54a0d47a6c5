using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    /// <summary>The tag box text: names split on commas or semicolons, trimmed, without repeats.</summary>
    public static class MediaTagText
    {
        static readonly char[] Separators = { ',', ';' };

        /// <summary>The tag names in <paramref name="text"/>, in order, repeats (case-insensitive) dropped.</summary>
        public static IReadOnlyList<string> Parse(string text)
        {
            var names = new List<string>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in (text ?? string.Empty).Split(Separators))
            {
                string name = part.Trim();
                if (name.Length > 0 && seen.Add(name)) names.Add(name);
            }
            return names;
        }

        /// <summary>The names as one tag box line, comma separated.</summary>
        public static string Join(IEnumerable<string> tags)
            => string.Join(", ", (tags ?? Enumerable.Empty<string>())
                .Select(t => (t ?? string.Empty).Trim())
                .Where(t => t.Length > 0));

        /// <summary>True when the tag box holds at least one name.</summary>
        public static bool HasAny(string text) => Parse(text).Count > 0;

        /// <summary>True when the list holds at least one non-blank name.</summary>
        public static bool HasAny(IEnumerable<string> tags) => Parse(Join(tags)).Count > 0;
    }
}
