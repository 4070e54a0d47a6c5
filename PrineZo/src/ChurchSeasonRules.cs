using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace PrineZo
{
    /// <summary>
    /// A season the filter can offer; Key and BuiltIn never change after creation, while Name and
    /// Hidden may be edited.
    /// </summary>
    public sealed class MediaSeasonRow
    {
        public MediaSeasonRow(
            string key, string name, bool hidden, bool builtIn, int sort)
        {
            Key = key ?? string.Empty;
            Name = name ?? string.Empty;
            Hidden = hidden;
            BuiltIn = builtIn;
            Sort = sort;
        }

        public string Key { get; }
        public string Name { get; set; }
        public bool Hidden { get; set; }
        public bool BuiltIn { get; }
        public int Sort { get; }
    }

    public sealed class MediaSeasonBook
    {
        /// <summary>
        /// The book used when the database cannot be reached: built-in seasons only and no item
        /// tags.
        /// </summary>
        public static MediaSeasonBook Unreached()
        {
            return new MediaSeasonBook(false, ChurchSeasonRules.BuiltInRows(),
                new Dictionary<int, string[]>());
        }

        public MediaSeasonBook(bool reached,
            IReadOnlyList<MediaSeasonRow> seasons,
            IReadOnlyDictionary<int, string[]> tags)
        {
            Reached = reached;
            Seasons = seasons ?? Array.Empty<MediaSeasonRow>();
            Tags = tags ?? new Dictionary<int, string[]>();
        }

        public bool Reached { get; }
        public IReadOnlyList<MediaSeasonRow> Seasons { get; }
        public IReadOnlyDictionary<int, string[]> Tags { get; }
    }

    /// <summary>
    /// The season of the church year for a date. Christmas runs from
    /// 25 December to 5 January and Epiphany from 6 January until Lent.
    /// Lent, Easter and Pentecost count from Easter Sunday, so Maundy
    /// Thursday belongs to Lent and not to Easter.
    /// </summary>
    public static class ChurchSeasonRules
    {
        public const string AllKey = "all";
        public const string AnyTimeKey = "anytime";

        /// <summary>
        /// Order here sets each built-in row's Sort value, so reordering changes how the filter
        /// lists them.
        /// </summary>
        public static readonly string[] BuiltInKeys =
        {
            "advent", "christmas", "epiphany", "lent", "easter",
            "pentecost", "thanksgiving", "mothers-day", "fathers-day",
            "independence-day", "communion", "baptism", AnyTimeKey
        };

        public static string EnglishName(string key)
        {
            // Keys are matched after trimming and lower-casing, so "Advent " and "ADVENT" both
            // name Advent.
            switch ((key ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "advent": return "Advent";
                case "christmas": return "Christmas";
                case "epiphany": return "Epiphany";
                case "lent": return "Lent";
                case "easter": return "Easter";
                case "pentecost": return "Pentecost";
                case "thanksgiving": return "Thanksgiving";
                case "mothers-day": return "Mother's Day";
                case "fathers-day": return "Father's Day";
                case "independence-day": return "Independence Day";
                case "communion": return "Communion";
                case "baptism": return "Baptism";
                case AnyTimeKey: return "Any time";
                default: return string.Empty;
            }
        }

        public static string TextKey(string key)
        {
            // An unknown key has no translation to ask for, so it gets
            // the empty string and every caller names what it has
            // instead.
            if (EnglishName(key).Length == 0)
                return string.Empty;
            // For example " Lent" becomes "Media_Season_lent".
            return "Media_Season_" + (key ?? string.Empty).Trim().ToLowerInvariant();
        }

        public static List<MediaSeasonRow> BuiltInRows()
        {
            var rows = new List<MediaSeasonRow>(BuiltInKeys.Length);
            for (var i = 0; i < BuiltInKeys.Length; i++)
            {
                var key = BuiltInKeys[i];
                rows.Add(new MediaSeasonRow(
                    key, EnglishName(key), false, true, i));
            }
            return rows;
        }

        /// <summary>
        /// What the filter control shows. A built-in row that still has
        /// its English name shows the translated text; any other row
        /// shows its own name, or its key when it has none.
        /// </summary>
        public static string Caption(MediaSeasonRow row)
        {
            if (row == null)
                return string.Empty;
            var canonical = EnglishName(row.Key);
            // A renamed built-in row keeps its church's own name instead of the translation.
            if (row.BuiltIn
                && (row.Name.Length == 0
                    || string.Equals(row.Name, canonical, StringComparison.Ordinal)))
            {
                var key = TextKey(row.Key);
                return key.Length == 0 ? canonical : Strings.Get(key);
            }
            return row.Name.Length > 0 ? row.Name : row.Key;
        }

        /// <summary>
        /// Easter Sunday of a year: 2024 gives 31 March, 2025 gives
        /// 20 April, 2027 gives 28 March. Reached by a remainder method
        /// that needs no tables.
        /// </summary>
        public static DateTime Easter(int year)
        {
            // Gregorian computus with integer division throughout; it is only meant for Gregorian
            // years.
            var a = year % 19;
            var b = year / 100;
            var c = year % 100;
            var d = b / 4;
            var e = b % 4;
            var f = (b + 8) / 25;
            var g = (b - f + 1) / 3;
            var h = (19 * a + b - d - g + 15) % 30;
            var i = c / 4;
            var k = c % 4;
            var l = (32 + 2 * e + 2 * i - h - k) % 7;
            var m = (a + 11 * h + 22 * l) / 451;
            var month = (h + l - 7 * m + 114) / 31;
            var day = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Four Sundays before 25 December, with Advent always starting
        /// on a Sunday; that Sunday is 27 November to 3 December.
        /// </summary>
        public static DateTime AdventStart(int year)
        {
            var christmas = new DateTime(year, 12, 25);
            var weekday = (int)christmas.DayOfWeek;
            // Christmas on a Sunday gives 28 days back; on a Wednesday (3) it gives 24 back,
            // landing on Sunday 1 December.
            return christmas.AddDays(weekday == 0 ? -28 : -(21 + weekday));
        }

        /// <summary>The n'th given weekday of a month; n counts from 1.</summary>
        public static DateTime NthWeekday(int year, int month, DayOfWeek day, int n)
        {
            var first = new DateTime(year, month, 1);
            // Days from the month's first day to the first wanted weekday, 0 to 6.
            var offset = ((int)day - (int)first.DayOfWeek + 7) % 7;
            // An n below 1 is treated as 1; an n too large runs into the next month without any
            // error.
            return first.AddDays(offset + (Math.Max(1, n) - 1) * 7);
        }

        /// <summary>
        /// The seasons in precedence order: Thanksgiving first, then
        /// Mother's Day, Father's Day and Independence Day, then the
        /// church year.
        /// </summary>
        public static string ForDate(DateTime date)
        {
            // The time of day is dropped so an evening timestamp still compares equal to its
            // Sunday.
            var day = date.Date;
            // Thanksgiving: Thursday and the four days before it.
            if (InThanksgiving(day))
                return "thanksgiving";
            if (day == NthWeekday(day.Year, 5, DayOfWeek.Sunday, 2))
                return "mothers-day";
            if (day == NthWeekday(day.Year, 6, DayOfWeek.Sunday, 3))
                return "fathers-day";
            // The first week of July always wins over Pentecost.
            if (day.Month == 7 && day.Day >= 1 && day.Day <= 7)
                return "independence-day";
            if (InAdvent(day))
                return "advent";
            if (InChristmas(day))
                return "christmas";
            var easter = Easter(day.Year);
            // Forty-six days before Easter is Ash Wednesday, so Lent covers it through Holy
            // Saturday.
            var lentStart = easter.AddDays(-46);
            // Easter plus 49 days is Pentecost Sunday, which begins the Pentecost season rather
            // than ending Easter.
            var pentecost = easter.AddDays(49);
            if (day >= lentStart && day < easter)
                return "lent";
            if (day >= easter && day < pentecost)
                return "easter";
            // Days between 1 and 5 January were already taken by Christmas above, so Epiphany
            // starts on the 6th.
            if (day >= new DateTime(day.Year, 1, 6) && day < lentStart)
                return "epiphany";
            if (day >= pentecost && day < AdventStart(day.Year))
                return "pentecost";
            // Every date falls in one of the ranges above, so the empty result should only come up
            // for a day none of them covers.
            return string.Empty;
        }

        /// <summary>
        /// All shows everything; Any time shows only items with no
        /// season of their own or from the catalog; a season shows its
        /// own explicit or catalog tags.
        /// </summary>
        public static bool Shows(string filterKey, int itemId,
            IReadOnlyDictionary<int, string[]> tags)
        {
            return Shows(filterKey, itemId, tags, null);
        }

        public static bool Shows(string filterKey, int itemId,
            IReadOnlyDictionary<int, string[]> tags,
            IEnumerable<string> catalogSeasons)
        {
            // An empty or "all" filter lets every item through without looking at tags.
            var filter = (filterKey ?? string.Empty).Trim().ToLowerInvariant();
            if (filter.Length == 0 || string.Equals(filter, AllKey,
                    StringComparison.Ordinal))
                return true;
            var hasCatalogOrLocal = tags != null
                && tags.TryGetValue(itemId, out var explicitKeys)
                && explicitKeys != null && explicitKeys.Length > 0;
            var catalog = CatalogSeasonTags.Resolve(catalogSeasons);
            if (string.Equals(filter, AnyTimeKey,
                    StringComparison.Ordinal))
                return !hasCatalogOrLocal && catalog.Keys.Count == 0;
            if (hasCatalogOrLocal && tags.TryGetValue(itemId, out var keys)
                && keys != null)
                foreach (var key in keys)
                    if (string.Equals(key, filter,
                            StringComparison.OrdinalIgnoreCase))
                        return true;
            foreach (var key in catalog.Keys)
                if (string.Equals(key, filter,
                        StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        // One generator for every place a church mints its own season,
        // so no two can ever disagree on the shape of the name.
        public static string CustomKey()
        {
            // The "N" format gives 32 hex digits with no dashes, so every custom key shares one
            // fixed length and prefix.
            return "custom-" + Guid.NewGuid().ToString("N");
        }

        private static bool InAdvent(DateTime day)
        {
            return day >= AdventStart(day.Year)
                && day < new DateTime(day.Year, 12, 25);
        }

        private static bool InChristmas(DateTime day)
        {
            if (day.Month == 12 && day.Day >= 25)
                return true;
            return day.Month == 1 && day.Day <= 5;
        }

        /// <summary>
        /// The fourth Thursday and the four days before it, Sunday through Thursday.
        /// </summary>
        private static bool InThanksgiving(DateTime day)
        {
            if (day.Month != 11)
                return false;
            var fourth = NthWeekday(day.Year, 11, DayOfWeek.Thursday, 4);
            var first = fourth.AddDays(-4);
            return day >= first && day <= fourth;
        }
    }
}
