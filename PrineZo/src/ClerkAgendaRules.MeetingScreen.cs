using System.Text.RegularExpressions;

namespace PrineZo;

// Pure decisions for the clerk's meeting screen: the agenda template, which items carry
// forward, calendar matching, quorum and printed headings. No database, no window.
public static partial class ClerkAgendaRules
{
    public sealed class TemplateSeed
    {
        public string LabelKey { get; init; } = string.Empty;
        public int Section { get; init; }
        public int Sort { get; init; }
        public int ItemType { get; init; }
        public int Standing { get; init; }
        public bool AlwaysShow { get; init; }
    }

    public sealed class OpenMotion
    {
        public int MotionId { get; init; }
        public int Result { get; init; }
        public string Wording { get; init; } = string.Empty;
        public string ReferredTo { get; init; } = string.Empty;
    }

    public sealed class ChecklistDocument
    {
        public int DocumentId { get; init; }
        public string TypeCode { get; init; } = string.Empty;
        public string Name { get; init; } = string.Empty;
    }

    public sealed class NoticeEvent
    {
        public DateTime When { get; init; }
        public bool AllDay { get; init; }
        public string Title { get; init; } = string.Empty;
    }

    // A calendar entry that could become a meeting. EventId rides along so a calendar
    // move can be followed.
    public sealed class CalendarHit
    {
        public string EventId { get; init; } = string.Empty;
        public DateTime When { get; init; }
        public bool AllDay { get; init; }
        public string Title { get; init; } = string.Empty;
        public string Location { get; init; } = string.Empty;
    }

    // A kind of meeting and the calendar entries that mean it. Kinds with no positive
    // TypeId are never suggested.
    public sealed class CalendarKind
    {
        public int TypeId { get; init; }
        public string Code { get; init; } = string.Empty;
        public string Label { get; init; } = string.Empty;
        public IReadOnlyList<string> Entries { get; init; } = Array.Empty<string>();
    }

    public sealed class CalendarSuggestion
    {
        public CalendarHit Event { get; init; } = new();
        public CalendarKind Kind { get; init; } = new();
    }

    public const int SectionCall = 0;
    public const int SectionOpening = 1;
    public const int SectionMinutes = 2;
    public const int SectionOfficers = 3;
    public const int SectionSpecialCommittees = 4;
    public const int SectionSpecialOrders = 5;
    public const int SectionUnfinished = 6;
    public const int SectionNewBusiness = 7;
    public const int SectionAnnouncements = 8;
    public const int SectionAdjourn = 9;

    public const int TypeProcedural = 0;
    public const int TypeReport = 1;
    public const int TypeMotion = 2;
    public const int TypeAnnouncement = 3;
    public const int TypeInfo = 4;

    public const int StandingNone = 0;
    public const int StandingLastMinutes = 1;   // the immediately preceding meeting's record
    public const int StandingFinancial = 2;

    public const int SourceTemplate = 0;
    public const int SourceCarried = 1;
    public const int SourceChecklist = 2;
    public const int SourceManual = 4;

    public const int VoteShowOfHands = 0;
    public const int VoteVoice = 1;
    public const int VoteStanding = 2;
    public const int VoteBallot = 3;

    public const int ResultPending = 0;
    public const int ResultCarried = 1;
    public const int ResultFailed = 2;
    public const int ResultTabled = 3;
    public const int ResultPostponed = 4;
    public const int ResultReferred = 5;
    public const int ResultWithdrawn = 6;
    public const int ResultNoSecond = 7;

    public const int QuorumNotChecked = 0;
    public const int QuorumMet = 1;
    public const int QuorumNotMet = 2;
    public const int QuorumUnconfirmed = 3;

    public const int StepMinutes = 0;
    public const int StepAgenda = 1;
    public const int StepReports = 2;
    public const int StepSignIn = 3;
    public const int StepNotice = 4;
    public const int StepQuorum = 5;

    public const int CalendarUnknown = 0;
    public const int CalendarFound = 1;
    public const int CalendarMissing = 2;
    public const int CalendarMismatch = 3;

    public const int ReaderRules = 0;
    public const int ReaderLocal = 1;
    public const int ReaderOnline = 2;

    public const int MotionSourceManual = 0;
    public const int MotionSourceGranola = 5;

    public const string ChecklistNewMember = "new_member_application";
    public const string ChecklistTransferIn = "transfer_in";
    public const string ChecklistTransferOut = "transfer_out";

    public const int MinutesApprovalNone = 0;
    public const int MinutesApprovalMark = 1;
    public const int MinutesApprovalClear = 2;

    public const int CalendarHorizonDays = 90;

    /// <summary>
    /// The sort values are spaced by ten so lines can be inserted between them.
    /// </summary>
    public static IReadOnlyList<TemplateSeed> RobertsTemplate() => new[]
    {
        Line(SectionCall, 10, "ClerkAgenda_ItemCall", TypeProcedural, StandingNone, false),
        Line(SectionOpening, 20, "ClerkAgenda_ItemPrayer", TypeProcedural, StandingNone, false),
        Line(SectionMinutes, 30, "ClerkAgenda_ItemMinutes", TypeReport, StandingLastMinutes, false),
        Line(SectionOfficers, 40, "ClerkAgenda_ItemOfficers", TypeReport, StandingNone, false),
        Line(SectionSpecialCommittees, 50, "ClerkAgenda_ItemSpecialReports", TypeReport, StandingNone, false),
        Line(SectionSpecialOrders, 60, "ClerkAgenda_ItemSpecialOrders", TypeInfo, StandingNone, true),
        Line(SectionUnfinished, 70, "ClerkAgenda_ItemUnfinished", TypeMotion, StandingNone, false),
        Line(SectionNewBusiness, 80, "ClerkAgenda_ItemNewBusiness", TypeMotion, StandingNone, false),
        Line(SectionAnnouncements, 90, "ClerkAgenda_ItemAnnouncements", TypeAnnouncement, StandingNone, true),
        Line(SectionAdjourn, 100, "ClerkAgenda_ItemAdjourn", TypeProcedural, StandingNone, false),
    };

    // A tabled, postponed or referred motion must not die with the meeting; those still
    // need a disposition.
    public static bool CarriesForward(int result)
    {
        return result == ResultTabled || result == ResultPostponed || result == ResultReferred;
    }

    /// <summary>
    /// Motions already on the agenda, and repeated ids in the list, are suggested only once; ids of
    /// zero or less are skipped.
    /// </summary>
    public static List<OpenMotion> CarrySuggestions(IReadOnlyCollection<int> alreadyMotionIds,
        IReadOnlyList<OpenMotion> motions)
    {
        var held = new HashSet<int>(alreadyMotionIds);
        var result = new List<OpenMotion>();
        foreach (var motion in motions)
        {
            if (motion.MotionId > 0 && CarriesForward(motion.Result) && held.Add(motion.MotionId))
            {
                result.Add(motion);
            }
        }

        return result;
    }

    /// <summary>
    /// Same rule as CarrySuggestions, for member and transfer documents.
    /// </summary>
    public static List<ChecklistDocument> ChecklistSuggestions(
        IReadOnlyCollection<int> alreadyDocumentIds, IReadOnlyList<ChecklistDocument> documents)
    {
        var held = new HashSet<int>(alreadyDocumentIds);
        var result = new List<ChecklistDocument>();
        foreach (var document in documents)
        {
            if (document.DocumentId > 0 && IsChecklistType(document.TypeCode) && held.Add(document.DocumentId))
            {
                result.Add(document);
            }
        }

        return result;
    }

    public static bool IsChecklistType(string? typeCode)
    {
        return string.Equals(typeCode, ChecklistNewMember, StringComparison.OrdinalIgnoreCase)
               || string.Equals(typeCode, ChecklistTransferIn, StringComparison.OrdinalIgnoreCase)
               || string.Equals(typeCode, ChecklistTransferOut, StringComparison.OrdinalIgnoreCase);
    }

    // The report we "have" is the one for the month before the meeting.
    public static DateTime FinancialMonth(DateTime meetingDate)
    {
        // A meeting on 15 March 2025 gives 1 February 2025; the day is dropped first so the month
        // arithmetic cannot overflow the day.
        return new DateTime(meetingDate.Year, meetingDate.Month, 1).AddMonths(-1);
    }

    // The last day notice can be given: noticeDays before the meeting.
    public static DateTime NoticeDeadline(DateTime meetingDate, int noticeDays)
    {
        // A negative notice period is treated as zero, which makes the deadline the meeting day
        // itself.
        var days = noticeDays < 0 ? 0 : noticeDays;
        return meetingDate.Date.AddDays(-days);
    }

    public static int QuorumState(bool rollApproved, int? votingPresent, int? needed)
    {
        // A needed count of zero or less cannot prove a quorum, so the state stays unconfirmed.
        if (!rollApproved || votingPresent is null || needed is null || needed <= 0)
        {
            return QuorumUnconfirmed;
        }

        return votingPresent.Value >= needed.Value ? QuorumMet : QuorumNotMet;
    }

    // True when more votes were counted than voting members were present.
    public static bool CountsExceed(int? yes, int? no, int? abstain, int? votingPresent)
    {
        if (votingPresent is null || votingPresent.Value < 0)
        {
            return false;
        }

        // With no count at all nothing is compared; a missing single count counts as zero.
        if (yes is null && no is null && abstain is null)
        {
            return false;
        }

        var cast = (yes ?? 0) + (no ?? 0) + (abstain ?? 0);
        return cast > votingPresent.Value;
    }

    public static int VoteMethodOrDefault(int method)
    {
        // An out-of-range method, including the -1 the reader returns, becomes show of hands.
        return method is >= VoteShowOfHands and <= VoteBallot ? method : VoteShowOfHands;
    }

    public static bool CanJoinPacket(string? fileName)
    {
        return string.Equals(Path.GetExtension(fileName ?? string.Empty), ".pdf",
            StringComparison.OrdinalIgnoreCase);
    }

    // Special orders and announcements stay on the agenda.
    public static bool StaysOnAgenda(int section)
    {
        return section == SectionSpecialOrders || section == SectionAnnouncements;
    }

    public static int CompareMeetingLines(int leftSort, int leftId, int rightSort, int rightId)
    {
        var bySort = leftSort.CompareTo(rightSort);
        return bySort == 0 ? leftId.CompareTo(rightId) : bySort;
    }

    // A new line goes after the last line of its section; with none, before the first
    // line of a later section, or at the end.
    public static int InsertionIndex(IReadOnlyList<(int Sort, int Section)> lines, int section)
    {
        var lastOfSection = -1;
        var firstLater = -1;
        for (var i = 0; i < lines.Count; i++)
        {
            if (lines[i].Section == section)
            {
                lastOfSection = i;
            }
            else if (lastOfSection < 0 && firstLater < 0 && lines[i].Section > section)
            {
                firstLater = i;
            }
        }

        if (lastOfSection >= 0)
        {
            return lastOfSection + 1;
        }

        return firstLater < 0 ? lines.Count : firstLater;
    }

    public static bool NeedsGap(IReadOnlyList<int> sorts, int index)
    {
        // True when the line before the index sorts at or above the line at it, so a new sort
        // value cannot fit between them.
        return index > 0 && index < sorts.Count && sorts[index - 1] >= sorts[index];
    }

    public static int SortAtInsertion(IReadOnlyList<int> sorts, int index)
    {
        if (sorts.Count == 0)
        {
            return 10;
        }

        if (index <= 0)
        {
            return sorts[0] - 1;
        }

        if (index >= sorts.Count)
        {
            return sorts[^1] + 1;
        }

        var before = sorts[index - 1];
        var after = sorts[index];
        // Sorts 30 and 40 give 31. Sorts 30 and 31 leave no room, so 30 is returned and
        // CompareMeetingLines falls back to the id.
        return before + 1 < after ? before + 1 : before;
    }

    // True when an item's title is the same as its section heading.
    public static bool SameHeading(string? section, string? title)
    {
        var left = NormalizeTitle(section);
        var right = NormalizeTitle(title);
        return left.Length > 0 && string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
    }

    // Printed wording carries its own number before the section name, "2. Officer
    // Reports". A cleared number still prints as 1.
    public static string NumberedHeading(int number, string? section)
    {
        return (number < 1 ? 1 : number).ToString(System.Globalization.CultureInfo.InvariantCulture)
               + ". " + (section ?? string.Empty).Trim();
    }

    // A section heading prints once per run of same-section items, with the running
    // number for how many sections have printed so far. Null when this item continues
    // a heading already printed.
    public static string? NextPrintedHeading(ref string currentSection, ref int number,
        string? section)
    {
        var printed = section ?? string.Empty;
        // On the first call the number is still zero, so a heading always prints, even when the
        // section is blank.
        if (number > 0 && string.Equals(currentSection, printed, StringComparison.Ordinal))
        {
            return null;
        }

        currentSection = printed;
        number++;
        return NumberedHeading(number, currentSection);
    }

    // Unknown when the calendar was not read, or when a failed Google read left the
    // meeting looking missing.
    public static int NoticeState(bool calendarRead, bool googleFailed, int match)
    {
        // A missing event after a failed Google read may just be unread data, so it is not
        // reported as missing.
        if (!calendarRead || (googleFailed && match == CalendarMissing))
        {
            return CalendarUnknown;
        }

        return match switch
        {
            CalendarFound => CalendarFound,
            CalendarMismatch => CalendarMismatch,
            CalendarMissing => CalendarMissing,
            _ => CalendarUnknown,
        };
    }

    // An event on the meeting's day whose title matches (or any event, when no words are
    // given) is found when its time matches too, and a mismatch when only the time differs.
    public static int MatchNotice(IReadOnlyList<NoticeEvent> events, DateTime meetingDate,
        TimeSpan? start, string? titleWords)
    {
        var words = SplitCalendarEntries(titleWords);
        var sameDay = false;
        var timeMatched = false;
        foreach (var meeting in events)
        {
            if (meeting.When.Date != meetingDate.Date)
            {
                continue;
            }

            // With no words given, any event that day counts.
            if (words.Count > 0 && !TitleMatchesAny(meeting.Title, words))
            {
                continue;
            }

            sameDay = true;
            // An all-day event, or a meeting with no start time, matches on the day alone.
            if (start is not null && !meeting.AllDay && !SameMinute(meeting.When.TimeOfDay, start.Value))
            {
                continue;
            }

            timeMatched = true;
            break;
        }

        if (!sameDay)
        {
            return CalendarMissing;
        }

        // An event with the right title on the right day but at another minute is a mismatch.
        return timeMatched ? CalendarFound : CalendarMismatch;
    }

    // A lower-case key for a title; long titles are cut short and given a hash suffix.
    public static string KeyFor(string? title)
    {
        var key = NormalizeTitle(title).ToLowerInvariant();
        if (key.Length <= 80)
        {
            return key;
        }

        var hash = 0;
        foreach (var ch in key)
        {
            // The hash can overflow and wrap; only its low sixteen bits are used.
            hash = hash * 31 + ch;
        }

        // An 81-character key becomes its first 60 characters, a hyphen and four hex digits, 65
        // characters in all.
        return key[..60] + "-" + (hash & 0xFFFF).ToString("x4",
            System.Globalization.CultureInfo.InvariantCulture);
    }

    // A calendar entry can carry a smart quote or doubled spaces and still be the same
    // entry, so everything in here is lifted to one form before it is compared or keyed.
    public static string NormalizeTitle(string? title)
    {
        if (string.IsNullOrWhiteSpace(title))
        {
            return string.Empty;
        }

        var text = title.Replace('’', '\'').Replace('‘', '\'');
        return Regex.Replace(text, @"\s+", " ").Trim();
    }

    // Month names and the day on the printed form follow the church, not the machine
    // the clerk prints from; an unreadable code falls back to English.
    public static System.Globalization.CultureInfo PrintCulture(string? churchLanguageCode)
    {
        var code = (churchLanguageCode ?? string.Empty).Trim();
        if (code.Length == 0)
        {
            return System.Globalization.CultureInfo.GetCultureInfo("en-US");
        }

        try
        {
            return System.Globalization.CultureInfo.GetCultureInfo(code);
        }
        catch (System.Globalization.CultureNotFoundException)
        {
            return System.Globalization.CultureInfo.GetCultureInfo("en-US");
        }
    }

    // One setting holds every title worded for a meeting kind, split on commas and on
    // lines; anything not blank that is left over is that entry.
    public static List<string> SplitCalendarEntries(string? stored)
    {
        var entries = new List<string>();
        if (string.IsNullOrWhiteSpace(stored))
        {
            return entries;
        }

        foreach (var line in stored.Replace('\r', '\n').Split('\n'))
        {
            foreach (var piece in line.Split(','))
            {
                var title = NormalizeTitle(piece);
                if (title.Length > 0)
                {
                    entries.Add(title);
                }
            }
        }

        return entries;
    }

    // The spelling before a congregation saves anything: conferences and board meetings
    // have fixed defaults, any other kind uses its label.
    public static IReadOnlyList<string> CalendarEntries(string? stored, string? kindCode,
        string? kindLabel)
    {
        var entries = SplitCalendarEntries(stored);
        if (entries.Count > 0)
        {
            return entries;
        }

        if (string.Equals(kindCode, "business_conference", StringComparison.OrdinalIgnoreCase))
        {
            return new[] { "Church Conference", "Business Conference" };
        }

        if (string.Equals(kindCode, "board_meeting", StringComparison.OrdinalIgnoreCase))
        {
            return new[] { "Deacons Meeting" };
        }

        var label = NormalizeTitle(kindLabel);
        return label.Length == 0 ? Array.Empty<string>() : new[] { label };
    }

    public static bool TitleMatchesAny(string? title, IReadOnlyList<string>? entries)
    {
        if (entries is null)
        {
            return false;
        }

        foreach (var entry in entries)
        {
            if (TitleHasWords(title, entry))
            {
                return true;
            }
        }

        return false;
    }

    // Whole words and in order, so "Deacons Meeting" never matches "Deaconess Meetings".
    public static bool TitleHasWords(string? title, string? words)
    {
        var titleWords = Words(title);
        var wanted = Words(words);
        if (titleWords.Length == 0 || wanted.Length == 0 || wanted.Length > titleWords.Length)
        {
            return false;
        }

        for (var start = 0; start <= titleWords.Length - wanted.Length; start++)
        {
            var same = true;
            for (var i = 0; i < wanted.Length; i++)
            {
                if (!string.Equals(titleWords[start + i], wanted[i], StringComparison.Ordinal))
                {
                    same = false;
                    break;
                }
            }

            if (same)
            {
                return true;
            }
        }

        return false;
    }

    public static List<CalendarSuggestion> SuggestMeetings(IReadOnlyList<CalendarHit>? events,
        IReadOnlyList<CalendarKind>? kinds, IEnumerable<string>? usedEventIds, DateTime today)
    {
        var used = new HashSet<string>(StringComparer.Ordinal);
        if (usedEventIds is not null)
        {
            foreach (var id in usedEventIds)
            {
                if (!string.IsNullOrWhiteSpace(id))
                {
                    used.Add(id.Trim());
                }
            }
        }

        var suggestions = new List<CalendarSuggestion>();
        if (events is null || kinds is null)
        {
            return suggestions;
        }

        var first = today.Date;
        // The window holds today and the next 89 days; the ninetieth day after today is excluded.
        var last = first.AddDays(CalendarHorizonDays);
        foreach (var hit in events)
        {
            if (hit is null || string.IsNullOrWhiteSpace(hit.EventId)
                || string.IsNullOrWhiteSpace(hit.Title)
                || hit.When.Date < first || hit.When.Date >= last
                || used.Contains(hit.EventId.Trim()))
            {
                continue;
            }

            // The longest matching entry wins.
            CalendarKind? best = null;
            var bestLength = -1;
            foreach (var kind in kinds)
            {
                if (kind is null || kind.TypeId <= 0)
                {
                    continue;
                }

                foreach (var entry in kind.Entries)
                {
                    // Ties in length keep the kind found first.
                    if (!TitleHasWords(hit.Title, entry) || entry.Length <= bestLength)
                    {
                        continue;
                    }

                    best = kind;
                    bestLength = entry.Length;
                }
            }

            if (best is null)
            {
                continue;
            }

            suggestions.Add(new CalendarSuggestion { Event = hit, Kind = best });
            // Recording the id stops the same event being suggested twice when the list repeats
            // it.
            used.Add(hit.EventId.Trim());
        }

        suggestions.Sort((left, right) =>
        {
            var byWhen = left.Event.When.CompareTo(right.Event.When);
            return byWhen == 0
                ? string.Compare(left.Event.Title, right.Event.Title, StringComparison.OrdinalIgnoreCase)
                : byWhen;
        });
        return suggestions;
    }

    public static bool CalendarTimeChanged(DateTime meetingDate, TimeSpan? start,
        DateTime eventWhen, bool allDay)
    {
        // A move to another day counts as a change even when the event is all day.
        if (meetingDate.Date != eventWhen.Date)
        {
            return true;
        }

        if (allDay)
        {
            return false;
        }

        if (start is null)
        {
            // A timed event against a meeting with no start time counts as changed.
            return true;
        }

        return !SameMinute(start.Value, eventWhen.TimeOfDay);
    }

    public static CalendarHit? ChangedCalendarEvent(string? eventKey, DateTime meetingDate,
        TimeSpan? start, IReadOnlyList<CalendarHit>? events)
    {
        if (string.IsNullOrWhiteSpace(eventKey) || events is null)
        {
            return null;
        }

        foreach (var hit in events)
        {
            if (hit is null || !string.Equals(hit.EventId, eventKey.Trim(), StringComparison.Ordinal))
            {
                continue;
            }

            // Only the first event with that id is looked at.
            return CalendarTimeChanged(meetingDate, start, hit.When, hit.AllDay) ? hit : null;
        }

        return null;
    }

    public static string CalendarPlace(string? eventLocation, string? kindPlace)
    {
        var place = (eventLocation ?? string.Empty).Trim();
        return place.Length > 0 ? place : (kindPlace ?? string.Empty).Trim();
    }

    public static string SuggestionWhen(DateTime when, bool allDay,
        System.Globalization.CultureInfo culture)
    {
        // The date is always month/day/year; only the weekday and the time follow the culture.
        var text = when.ToString("ddd", culture) + " " + when.Month + "/" + when.Day + "/" + when.Year;
        if (!allDay)
        {
            text += ", " + when.ToString("h:mm tt", culture);
        }

        return text;
    }

    // Anything outside the known reader modes falls back to the rules reader.
    public static int ReaderOrDefault(int mode)
    {
        return mode is >= ReaderRules and <= ReaderOnline ? mode : ReaderRules;
    }

    // No draft is made once Granola minutes are on file.
    public static bool MayMakeDraft(bool granolaMinutesOnFile)
    {
        return !granolaMinutesOnFile;
    }

    public static int NextQuorum(int current, bool rollApproved, int? votingPresent, int? needed)
    {
        // Recomputing QuorumState would let a later save of the attendance screen
        // walk the recorded decision back down to Unconfirmed.
        return current != QuorumUnconfirmed && current != QuorumNotChecked
            ? current
            : QuorumState(rollApproved, votingPresent, needed);
    }

    private static string[] Words(string? text)
    {
        // Apostrophes are dropped, so "Deacon's" and "Deacons" are the same word.
        var normalised = NormalizeTitle(text).ToLowerInvariant().Replace("'", string.Empty);
        if (normalised.Length == 0)
        {
            return Array.Empty<string>();
        }

        return Regex.Split(normalised, @"[^\p{L}\p{N}]+").Where(part => part.Length > 0).ToArray();
    }

    private static bool SameMinute(TimeSpan left, TimeSpan right)
    {
        // Seconds are ignored, and so are whole days carried in a TimeSpan.
        return left.Hours == right.Hours && left.Minutes == right.Minutes;
    }

    private static TemplateSeed Line(int section, int sort, string key, int itemType, int standing,
        bool alwaysShow)
    {
        return new TemplateSeed
        {
            Section = section,
            Sort = sort,
            LabelKey = key,
            ItemType = itemType,
            Standing = standing,
            AlwaysShow = alwaysShow,
        };
    }
}
