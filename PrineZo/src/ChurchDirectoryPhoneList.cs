/*
 * Builds the phone-list section of a printed directory. EntryFor turns one person of a family into
 * an entry, or null when the family or person is left out. Sort drops null and nameless entries
 * and orders the rest. Paginate fills columns by estimated line count, with two columns to a page.
 * LinesFor uses Width to guess whether a name wraps, allowing less room when a phone number sits
 * beside it. Paginate calls Name on every entry, so a null entry would throw; Sort's output has
 * none.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo
{
    public sealed class PhoneListEntry
    {
        public string Last { get; set; } = string.Empty;
        public string First { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        /// <summary>
        /// Gives "Last, First" when both parts are present, only the non-empty part when one is
        /// blank, and an empty string when both are.
        /// </summary>
        public string Name => Last.Length > 0 ? (First.Length > 0 ? Last + ", " + First : Last) : First;
    }

    public static class ChurchDirectoryPhoneList
    {
        public const float FontPoints = 8.5f;
        public const float LinePoints = 11;
        public const int LinesPerColumn = 58;
        public const int Columns = 2;
        public const float ColumnGapPoints = 18;
        public const float PhoneWidthPoints = 72;
        public const int CharactersBesidePhone = 34;
        public const int CharactersWithoutPhone = 48;

        public static PhoneListEntry EntryFor(FamilyDatabase.Family family, PeopleDatabase.Person person)
        {
            // Both family flags must allow listing before the person's own name rules are even
            // checked.
            if (!family.IsIncludedInDirectory || !family.IncludeNameInDirectory) return null;
            if (!PersonNameRules.IsListable(person.FirstName, person.PreferredName, person.LastName))
                return null;

            string phone = string.Empty;
            // Phone stays empty unless the directory rules allow it; the person's cell phone is
            // preferred, falling back to the family home phone when the cell is blank.
            if (PersonDirectoryRules.ShowsPhone(family, person))
            {
                phone = (person.CellPhone ?? string.Empty).Trim();
                if (phone.Length == 0) phone = (family.HomePhone ?? string.Empty).Trim();
            }

            // A non-blank preferred name replaces the first name.
            string first = string.IsNullOrWhiteSpace(person.PreferredName) ? person.FirstName : person.PreferredName;
            return new PhoneListEntry
            {
                Last = (person.LastName ?? string.Empty).Trim(),
                First = (first ?? string.Empty).Trim(),
                Phone = phone
            };
        }

        /// <summary>
        /// A null sequence gives an empty list; ties on last and first name are broken by phone, so
        /// equal names always come out in the same order.
        /// </summary>
        public static List<PhoneListEntry> Sort(IEnumerable<PhoneListEntry> entries)
            => (entries ?? Enumerable.Empty<PhoneListEntry>())
                .Where(entry => entry != null && entry.Name.Length > 0)
                .OrderBy(entry => entry.Last, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(entry => entry.First, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(entry => entry.Phone, StringComparer.Ordinal)
                .ToList();

        /// <summary>
        /// Always one or two lines: with a phone beside it, a name of width 40 exceeds 34 and takes
        /// 2 lines, while without a phone it fits in 48 and takes 1.
        /// </summary>
        public static int LinesFor(PhoneListEntry entry)
        {
            int capacity = string.IsNullOrEmpty(entry.Phone)
                ? CharactersWithoutPhone : CharactersBesidePhone;
            return Width(entry.Name) <= capacity ? 1 : 2;
        }

        public static List<List<List<PhoneListEntry>>> Paginate(IReadOnlyList<PhoneListEntry> sorted)
        {
            var pages = new List<List<List<PhoneListEntry>>>();
            if (sorted == null || sorted.Count == 0) return pages;

            List<List<PhoneListEntry>> columns = null;
            List<PhoneListEntry> column = null;
            int lines = 0;
            foreach (PhoneListEntry entry in sorted)
            {
                int entryLines = LinesFor(entry);
                // An entry is never split across columns: with 57 lines used, a 2-line entry (57 +
                // 2 > 58) starts a new column.
                if (column == null || lines + entryLines > LinesPerColumn)
                {
                    // A new page starts on the first entry and whenever the current page already
                    // holds both columns.
                    if (columns == null || columns.Count >= Columns)
                    {
                        columns = new List<List<PhoneListEntry>>();
                        pages.Add(columns);
                    }
                    column = new List<PhoneListEntry>();
                    columns.Add(column);
                    lines = 0;
                }
                column.Add(entry);
                lines += entryLines;
            }
            return pages;
        }

        /// <summary>
        /// Runs the full pagination just to count pages; an excluded list counts as zero pages.
        /// </summary>
        public static int PageCount(IReadOnlyList<PhoneListEntry> sorted, bool include)
            => include ? Paginate(sorted).Count : 0;

        private static int Width(string text)
        {
            int width = 0;
            string value = text ?? string.Empty;
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // Characters at or above 0x1100 count as two units of width, and all others as
                // one.
                width += c >= 0x1100 ? 2 : 1;
            }
            return width;
        }
    }
}
