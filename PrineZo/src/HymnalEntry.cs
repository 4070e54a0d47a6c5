using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// One line of a hymnal index and the hymn number it leads to.
    /// </summary>
    public sealed class HymnalEntry
    {
        public HymnalEntry(string entry, string kind, int number, string? numberText = null)
        {
            Entry = entry;
            Kind = kind;
            Number = number;
            // Blank printed text falls back to the number itself, e.g. 333 gives "333".
            NumberText = string.IsNullOrWhiteSpace(numberText)
                ? number.ToString(CultureInfo.InvariantCulture)
                : numberText.Trim();
        }

        public string Entry { get; }

        public string Kind { get; }

        public int Number { get; }

        /// <summary>The number as printed, so "333A" is not read back as 333.</summary>
        public string NumberText { get; }

        /// <summary>True when the entry is a hymn's title line.</summary>
        public bool IsTitle =>
            Kind.Equals("title", StringComparison.OrdinalIgnoreCase);
    }

}
