using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Drawing;

namespace PrineZo;

/// <summary>
/// One church calendar event as Rock's synchronized database spells it.
/// Kept as a plain value so the planning policy can be tested without
/// database readers.
/// </summary>
public sealed class UpcomingEventSource
{
    public DateTime When { get; init; }
    public string Title { get; init; } = string.Empty;
    public string Location { get; init; } = string.Empty;
    public string Details { get; init; } = string.Empty;
    public string WhenLine { get; init; } = string.Empty;
    public string EventId { get; init; } = string.Empty;
    public bool Recurring { get; init; }
}

/// <summary>
/// One planned event slide. The key is the title's normalized identity, so a
/// second row with the same title is one slide, not two; the soonest
/// occurrence wins and the other copies fill blank fields.
/// </summary>
public sealed class UpcomingEventSlide
{
    public string Key { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    public string Body { get; init; } = string.Empty;
    public DateTime When { get; init; }
    public string EventId { get; init; } = string.Empty;
    public bool Recurring { get; init; }
    /// <summary>
    /// Stable image category.
    /// </summary>
    public string CategoryId { get; init; } = "other";
    public bool CategoryWasChosen { get; init; }
    public Color Accent { get; init; }
    public Color Text { get; init; }
}

/// <summary>
/// Turns the church's synchronized calendar rows into the set of fallback
/// announcement slides.
///
/// Policy:
///   - the next 30 days from the announcement date, inclusive;
///   - one slide per normalized title, the soonest occurrence;
///   - never a weekly service, and no standing deacons' meeting or prayer
///     encounter unless asked for.
/// </summary>
public static class UpcomingEventPlanner
{
    public const int WindowDays = 30;
    public const string NotesKey = "upcoming-events";

    // Church-recognizable slide families, used for colors and image prompts.
    public const string Worship = "worship";
    public const string Fellowship = "fellowship";
    public const string Children = "children";
    public const string Youth = "youth";
    public const string Outreach = "outreach";
    public const string Meeting = "meeting";
        public const string Other = "other";
    public static IReadOnlyList<string> CategoryIds { get; } = new[] {
        Worship, Fellowship, Children, Youth, Outreach, Meeting, Other };

    // The church's weekly services; a calendar slide repeating them does not
    // help the live room.
    static readonly string[] WeeklyServiceNames = {
        "Morning Worship Service", "Prayer - United Servants Classroom",
        "Sunday School", "Bible Study, Youth and God's Kids",
    };

    /// <summary>
    /// The last day of the planning window, inclusive.
    /// </summary>
    public static DateTime WindowEnd(DateTime announcementDate) => announcementDate.Date.AddDays(WindowDays - 1);

    /// <summary>
    /// Both sides are normalized, so extra spaces, curly apostrophes and letter case do not stop a
    /// match.
    /// </summary>
    public static bool IsWeeklyService(string? title)
    {
        var normalized = NormalizeTitle(title);
        foreach (var name in WeeklyServiceNames)
            if (string.Equals(normalized, NormalizeTitle(name), StringComparison.OrdinalIgnoreCase))
                return true;
        return false;
    }

    /// <summary>
    /// Deacons' meetings are a standing routine and get no slide of their own.
    /// "Deacon of the Month" is not a meeting.
    /// </summary>
    public static bool IsDeaconsMeeting(string? title)
    {
        // The "of the month" titles are ruled out first, because "Deacon of the Month meeting"
        // would otherwise match the pattern below.
        var normalized = NormalizeTitle(title).ToLowerInvariant();
        if (normalized.Length == 0
            || normalized.Contains("deacon of the month")
            || normalized.Contains("diácono del mes") || normalized.Contains("diacono del mes")
            || normalized.Contains("diácono do mês") || normalized.Contains("diacono do mes")) return false;
        // Matches "deacon(s)" and "meeting(s)" in either order, with only board, monthly, of or
        // the in between: "Monthly Deacons Board Meeting" and "Meeting of the Deacons" both match;
        // "Deacons' Picnic" does not.
        return Regex.IsMatch(normalized,
                @"\bdeacon['’]?s?\b(?:\W+(?:board|monthly|of|the))*\W+\bmeetings?\b|" +
                @"\bmeetings?\b(?:\W+(?:board|monthly|of|the))*\W+\bdeacon['’]?s?\b",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }

    public static bool IsPrayerEncounter(string? title)
    {
        var normalized = NormalizeTitle(title).ToLowerInvariant();
        return Regex.IsMatch(normalized, @"\bprayer\s+encounter\b", RegexOptions.CultureInvariant);
    }

    /// <summary>
    /// A first guess at the fallback's theme from words already on the calendar.
    /// This is deliberately small: exact whole words in church vocabulary, checked
    /// in a fixed priority order. Unknown or mixed events stay Other until the
    /// operator chooses differently.
    /// </summary>
    public static string Classify(string? title, string? details)
    {
        // The checks run in priority order and the first family hit wins: "Youth Choir Rehearsal"
        // becomes Youth, not Meeting.
        var text = NormalizeTitle((title ?? "") + " " + (details ?? "")).ToLowerInvariant();
        if (text.Length == 0) return Other;
        if (Hits(text, "nursery", "children", "child", "kids", "vbs", "niños", "ninos", "어린이", "유아")) return Children;
        if (Hits(text, "youth", "teen", "teens", "jóvenes", "jovenes", "청소년")) return Youth;
        if (Hits(text, "outreach", "mission", "missions", "missionary", "community", "misión", "mision", "선교", "지역")) return Outreach;
        if (Hits(text, "meeting", "committee", "rehearsal", "choir", "business", "junta", "reunión", "reunion", "회의", "연습")) return Meeting;
        if (Hits(text, "fellowship", "dinner", "picnic", "potluck", "lunch", "banquet", "supper", "comida", "cena", "친교", "식사")) return Fellowship;
        if (Hits(text, "worship", "sermon", "service", "misa", "culto", "예배", "설교")) return Worship;
        return Other;
    }

    /// <summary>
    /// The theme colors per category:
    ///   Worship navy/white, Fellowship gold/navy, Children teal/white,
    ///   Youth green/white, Outreach blue/white, Meeting umber/white,
    ///   Other slate/white (the default).
    /// </summary>
    public static (Color Accent, Color Text) Colors(string categoryId) => categoryId switch
    {
        Worship => (AnnouncementTheme.Navy, Color.White),
        Fellowship => (AnnouncementTheme.Gold, AnnouncementTheme.Navy),
        Children => (Color.FromArgb(31, 111, 106), Color.White),
        Youth => (Color.FromArgb(46, 90, 60), Color.White),
        Outreach => (Color.FromArgb(31, 78, 121), Color.White),
        Meeting => (Color.FromArgb(92, 74, 50), Color.White),
        _ => (Color.FromArgb(62, 76, 99), Color.White),
    };

    public static bool IsCategory(string? categoryId) =>
        CategoryIds.Any(item => string.Equals(item, categoryId, StringComparison.Ordinal));

    public static string BackgroundPrompt(UpcomingEventSlide? slide)
    {
        if (slide is null) return string.Empty;
        var mood = slide.CategoryId switch
        {
            Worship => "navy sanctuary, gold light, darker in the center",
            Fellowship => "warm gold room, darker toward the edges, a lighter center",
            Children => "soft teal classroom, darker in the center",
            Youth => "deep green hall, darker in the center",
            Outreach => "open blue sky over a quiet town, darker in the center",
            Meeting => "warm wood meeting room, darker in the center",
            _ => "slate and navy, darker in the center",
        };
        return AiImageChoices.BuildPrompt(
            "A respectful church background photograph. Leave the center open and darker so a title can be added later.",
            "slide", "photo", null, true, mood,
            "words, letters, logos, watermarks, and identifiable faces");
    }

    public static IReadOnlyList<UpcomingEventSlide> Plan(
        IEnumerable<UpcomingEventSource> sources, DateTime announcementDate,
        IReadOnlyDictionary<string, string>? categoryOverrides = null,
        bool includeStandingMeetings = false)
    {
        var start = announcementDate.Date;
        var end = WindowEnd(announcementDate);
        // One title is one fact for a fallback slide, and the soonest is the
        // one a viewer could come to.
        var bestByTitle = new Dictionary<string, UpcomingEventSource>(StringComparer.OrdinalIgnoreCase);
        foreach (var source in sources ?? Array.Empty<UpcomingEventSource>())
        {
            if (source is null) continue;
            var title = NormalizeTitle(source.Title);
            if (title.Length == 0) continue;
            // Only the date is compared, so any time on the last day of the window still counts.
            if (source.When.Date < start || source.When.Date > end) continue;
            if (IsWeeklyService(title)) continue;
            if (!includeStandingMeetings && (IsDeaconsMeeting(title) || IsPrayerEncounter(title))) continue;
            // A strictly earlier date takes over and inherits blank fields from the row it
            // replaces. A row on the same date or later only fills blanks, so among same-day rows
            // the first one seen is kept.
            if (!bestByTitle.TryGetValue(title, out var existing) || source.When.Date < existing.When.Date)
                bestByTitle[title] = Copy(source, title, existing);
            else
                bestByTitle[title] = FillBlanks(existing, source);
        }
        var output = new List<UpcomingEventSlide>();
        // Slides come out soonest first; rows at the same time are ordered by title.
        foreach (var source in bestByTitle.Values
            .OrderBy(item => item.When)
            .ThenBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase))
        {
            var key = KeyFor(source.Title);
            // Location takes part in the guess as well, so "Fellowship Hall" pulls an event toward
            // Fellowship.
            var category = Classify(source.Title, source.Location + " " + source.Details);
            var wasChosen = false;
            // An override naming an unknown category is ignored and the guess stands, so
            // CategoryId is always one of CategoryIds.
            if (categoryOverrides != null
                && categoryOverrides.TryGetValue(key, out var chosen)
                && IsCategory(chosen))
            {
                category = chosen!;
                wasChosen = true;
            }
            var (accent, text) = Colors(category);
            output.Add(new UpcomingEventSlide
            {
                Key = key,
                Title = source.Title,
                Body = BodyFor(source),
                When = source.When,
                EventId = source.EventId,
                Recurring = source.Recurring,
                CategoryId = category,
                CategoryWasChosen = wasChosen,
                Accent = accent,
                Text = text,
            });
        }
        return output;
    }

    /// <summary>
    /// The event's identity as preview and broadcast see it. A title longer
    /// than 80 characters is cut to 60 and given a short hash suffix.
    /// </summary>
    public static string KeyFor(string? title)
    {
        // Example: a 100-character title keeps its first 60 characters, then "-" and 4 hex digits
        // taken from the low 16 bits of a wrapping 31-multiplier hash, 65 characters in all.
        // Titles of 80 characters or fewer are their own key.
        var normalized = NormalizeTitle(title).ToLowerInvariant();
        if (normalized.Length <= 80) return normalized;
        var hash = 0;
        foreach (var character in normalized) unchecked { hash = hash * 31 + character; }
        return normalized[..60] + "-" + (hash & 0xffff).ToString("x4", CultureInfo.InvariantCulture);
    }

    public static string NormalizeTitle(string? title)
    {
        if (string.IsNullOrWhiteSpace(title)) return string.Empty;
        // Curly single quotes become straight ones, so "God’s" and "God's" are the same title.
        var normalized = title.Replace('’', '\'').Replace('‘', '\'');
        return Regex.Replace(normalized, @"\s+", " ").Trim();
    }

    static UpcomingEventSource Copy(UpcomingEventSource source, string title, UpcomingEventSource? previous) =>
        new()
        {
            Title = title,
            Location = FirstText(source.Location, previous?.Location),
            Details = FirstText(source.Details, previous?.Details),
            WhenLine = previous != null && previous.When.Date == source.When.Date
                ? FirstText(source.WhenLine, previous.WhenLine)
                : (source.WhenLine ?? string.Empty).Trim(),
            When = source.When,
            Recurring = source.Recurring || (previous?.Recurring ?? false),
            EventId = FirstText(source.EventId, previous?.EventId),
        };

    static UpcomingEventSource FillBlanks(UpcomingEventSource kept, UpcomingEventSource extra) =>
        new()
        {
            Title = kept.Title,
            Location = FirstText(kept.Location, extra.Location),
            Details = FirstText(kept.Details, extra.Details),
            WhenLine = FirstText(kept.WhenLine, extra.WhenLine),
            When = kept.When,
            Recurring = kept.Recurring || extra.Recurring,
            EventId = FirstText(kept.EventId, extra.EventId),
        };

    static string FirstText(string? preferred, string? fallback)
    {
        var text = (preferred ?? string.Empty).Trim();
        return text.Length > 0 ? text : (fallback ?? string.Empty).Trim();
    }

    static string BodyFor(UpcomingEventSource source)
    {
        var lines = new List<string>();
        var when = source.WhenLine.Trim();
        // With no WhenLine, the date is written in the current culture, e.g. "Wednesday, October
        // 14".
        if (when.Length == 0) when = source.When.ToString("dddd, MMMM d", CultureInfo.CurrentCulture);
        lines.Add(when);
        if (source.Location.Trim().Length > 0) lines.Add(source.Location.Trim());
        var details = source.Details.Trim();
        // Detail stays short.
        if (details.Length > 280) details = details[..277].TrimEnd() + "...";
        if (details.Length > 0) lines.Add(details);
        return string.Join("\r\n", lines);
    }

    static bool Hits(string text, params string[] words) =>
        words.Any(word => word.Length > 0 && (word.Any(character => character > 127)
            ? text.Contains(word, StringComparison.Ordinal)
            : Regex.IsMatch(text, @"\b" + Regex.Escape(word) + @"\b", RegexOptions.CultureInvariant)));
}
