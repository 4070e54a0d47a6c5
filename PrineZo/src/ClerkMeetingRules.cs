namespace PrineZo;

/// <summary>
/// A document that names its meeting by text but is not
/// linked to a meeting record.
/// </summary>
public readonly record struct ClerkUnlinkedDocument(int DocumentId, string MeetingName, DateTime DocumentDate);

/// <summary>
/// Unlinked documents that share one meeting name and day.
/// </summary>
public sealed class ClerkLinkGroup
{
    public string Name { get; init; } = string.Empty;
    public DateTime Date { get; init; }
    public List<int> DocumentIds { get; } = [];
}

/// <summary>
/// Workflow codes and quorum arithmetic shared by the
/// clerk panels, so the rules live in one
/// place and can be exercised without a database.
/// Codes match the clerk_meetings.status and quorum_mode
/// columns.
/// </summary>
public static class ClerkMeetingRules
{
    /// <summary>
    /// Quorum modes, matching clerk_meetings.quorum_mode; Needed treats any value other than
    /// QuorumPercent as a count.
    /// </summary>
    public const int QuorumCount = 0;
    public const int QuorumPercent = 1;

    /// <summary>
    /// Workflow states, matching clerk_meetings.status.
    /// </summary>
    public const int StatusPlanned = 0;
    public const int StatusHeld = 1;
    public const int StatusClosed = 2;
    public const int StatusCancelled = 3;

    /// <summary>
    /// Turning a known number of people into the count a roll
    /// must reach.  In count mode the stored value is the count;
    /// in percent mode it is a share of the members allowed to
    /// vote, rounded to the nearest whole person (halves go up).
    /// </summary>
    public static int Needed(int mode, int value, int votingMembers)
    {
        // A negative stored value is treated as zero, so neither mode can ask for a negative
        // count.
        if (value < 0)
        {
            value = 0;
        }
        if (mode == QuorumPercent)
        {
            // A negative member count is clamped to zero, which makes percent mode need nobody.
            if (votingMembers < 0)
            {
                votingMembers = 0;
            }
            // Dividing by 100.0 keeps the share fractional; integer division would turn any value
            // under 100 into zero.
            double raw = votingMembers * (value / 100.0d);
            // AwayFromZero sends halves up: 50 percent of 9 voting members is 4.5, which needs 5,
            // where the default banker's rounding would give 4.
            return (int)Math.Round(raw, MidpointRounding.AwayFromZero);
        }
        // Count mode ignores the member total, and any mode other than percent is treated as a
        // plain count.
        return value;
    }

    /// <summary>
    /// Deciding whether Save may keep a kind.  A new meeting
    /// needs a kind meant for meetings; one being edited may
    /// keep the kind it was saved with even if that kind
    /// was switched off afterwards.
    /// </summary>
    public static bool MaySaveKind(bool isNew, bool kindIsMeeting, bool keepingStoredKind)
    {
        // A kind meant for meetings is always allowed, whether the meeting is new or being edited.
        if (kindIsMeeting)
        {
            return true;
        }
        // A kind not meant for meetings survives only on an existing meeting that keeps the kind
        // it already had.
        return !isNew && keepingStoredKind;
    }

    /// <summary>
    /// Whether reopening an existing meeting should put its
    /// own kind back in the choice box even though the
    /// offered kinds no longer list it.
    /// </summary>
    public static bool RestoreOpenKind(bool editingExisting, int selectedTypeId, IReadOnlyCollection<int>? offeredTypeIds)
    {
        // New meetings and unset kinds (zero or below) never bring a kind back into the box.
        if (!editingExisting || selectedTypeId <= 0)
        {
            return false;
        }
        // With no offered list at all, the stored kind has to be restored or the box would show
        // nothing for it.
        if (offeredTypeIds is null)
        {
            return true;
        }
        // Only an existing meeting whose kind is missing from the offered list gets its kind
        // restored.
        foreach (int typeId in offeredTypeIds)
        {
            if (typeId == selectedTypeId)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Short date line such as 8/5/2026.</summary>
    public static string Day(DateTime date) => $"{date.Month}/{date.Day}/{date.Year}";

    /// <summary>
    /// Groups unlinked documents by meeting name (ignoring case)
    /// and day, newest day first, then by name.
    /// </summary>
    public static IReadOnlyList<ClerkLinkGroup> GroupUnlinked(IEnumerable<ClerkUnlinkedDocument>? rows)
    {
        // The key is already upper-cased below, so ordinal comparison is enough to match names
        // ignoring case.
        Dictionary<string, ClerkLinkGroup> byKey = new(StringComparer.Ordinal);
        // Null input gives an empty list rather than an error.
        if (rows is null)
        {
            return Array.Empty<ClerkLinkGroup>();
        }
        foreach ((int documentId, string meetingName, DateTime documentDate) in rows)
        {
            string name = (meetingName ?? string.Empty).Trim();
            // Rows with a blank name or an id of zero or below never join a group.
            if (name.Length == 0 || documentId <= 0)
            {
                continue;
            }
            // The key joins the upper-cased name with the calendar day, so "Board" and "BOARD " on
            // the same day share a group while the time of day is dropped.
            string key = name.ToUpperInvariant() + "|" + documentDate.Date.ToString("yyyy-MM-dd");
            if (!byKey.TryGetValue(key, out ClerkLinkGroup? group))
            {
                // The group keeps the first spelling of the name it sees, trimmed, and the date
                // with its time removed.
                group = new ClerkLinkGroup
                {
                    Name = name,
                    Date = documentDate.Date
                };
                byKey[key] = group;
            }
            // A document id that repeats within a group is kept only once.
            if (!group.DocumentIds.Contains(documentId))
            {
                group.DocumentIds.Add(documentId);
            }
        }
        // Days sort newest first; groups on the same day sort by name ignoring case.
        return byKey.Values
            .OrderByDescending(group => group.Date)
            .ThenBy(group => group.Name, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }
}

public sealed class ClerkMeetingRow
{
    public int MeetingId { get; init; }
    public int KindTypeId { get; init; }
    public string KindCode { get; init; } = string.Empty;
    public string KindLabel { get; init; } = string.Empty;
    public DateTime MeetingDate { get; init; }
    public TimeSpan? StartTime { get; init; }
    public string Place { get; init; } = string.Empty;
    public int QuorumMode { get; init; }
    public int? QuorumValue { get; init; }
    public DateTime? SubmitUntil { get; init; }
    public int Status { get; init; }
    public int? PresentCount { get; init; }
    public int? VotingPresentCount { get; init; }
    public int? QuorumNeededStored { get; init; }
    public bool? QuorumMet { get; init; }
    public string CalendarEventKey { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
}

public sealed class ClerkMeetingEdit
{
    public int MeetingId { get; set; }
    public int KindTypeId { get; set; }
    public DateTime MeetingDate { get; set; }
    public TimeSpan? StartTime { get; set; }
    public string Place { get; set; }
    public int QuorumMode { get; set; }
    public int? QuorumValue { get; set; }
    public DateTime? SubmitUntil { get; set; }
    public int Status { get; set; }
    public string CalendarEventKey { get; set; }
    public string Title { get; set; }
}

/// <summary>
/// Everything the meeting panel lists need before
/// showing, read together.
/// </summary>
public sealed class ClerkMeetingCache
{
    public List<ClerkMeetingRow> Meetings { get; init; } = new();
    public List<ClerkDocumentTypeRow> Types { get; init; } = new();
    public Dictionary<int, string> CalendarWords { get; init; } = new();
    public List<string> DismissedEventKeys { get; init; } = new();
    public List<string> CalendarEventKeys { get; init; } = new();
}

/// <summary>
/// One meeting kind's saved defaults.
/// </summary>
public sealed class ClerkMeetingKindSettings
{
    public int TypeId { get; init; }
    public int QuorumMode { get; init; }
    public int? QuorumValue { get; init; }
    public TimeSpan? Start { get; init; }
    public string Place { get; init; } = string.Empty;
    public string CalendarWords { get; init; } = string.Empty;
}

/// <summary>
/// The defaults Meeting Records may copy into a brand
/// new meeting, read from the saved kind settings.
/// </summary>
public sealed class ClerkMeetingPrefill
{
    public TimeSpan? Start { get; init; }
    public string Place { get; init; } = string.Empty;
    public int QuorumMode { get; init; }
    public int? QuorumValue { get; init; }
}

/// <summary>
/// One person checked off on a roll.
/// </summary>
public sealed class ClerkRollEntry
{
    public int EntryId { get; set; }
    public int PersonId { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool Visitor { get; set; }
    public bool Voting { get; set; }
    public bool Present { get; set; }
    public bool NeedsLook { get; set; }
    public bool Reviewed { get; set; }
}

/// <summary>
/// One stored roll scan image.
/// </summary>
public sealed class ClerkRollScan
{
    public int ScanId { get; set; }
    public int Status { get; set; }
    public byte[] Data { get; set; } = [];
    public string Checksum { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
}

/// <summary>
/// One person on the sign-in roll, as the slot chooser
/// lists them and the paper shows them.
/// </summary>
public sealed class SignInPerson
{
    public int PersonId { get; init; }
    public string First { get; init; } = string.Empty;
    public string Last { get; init; } = string.Empty;
    public string Preferred { get; init; } = string.Empty;
    /// <summary>
    /// Whether the person may vote.
    /// </summary>
    public bool Voting { get; set; }
}

/// <summary>
/// A slot's rectangle on a printed sheet.
/// </summary>
public readonly record struct SlotBox(int X, int Y, int Width, int Height);

/// <summary>
/// One space on a printed sheet and who it holds.
/// </summary>
public sealed class SignInSlot
{
    public int SideIndex { get; init; }
    public int Column { get; init; }
    public int Row { get; init; }
    public int PersonId { get; init; }
    public string DisplayName { get; init; } = string.Empty;
    public bool Voting { get; init; }
    public bool WriteIn { get; init; }
}

/// <summary>
/// One printed side of a sign-in sheet: its mark, its
/// layout id and its slots.
/// </summary>
public sealed class SignInSide
{
    public int SideIndex { get; init; }
    public int PageNumber { get; init; }
    public int PageCount { get; init; }
    public bool Front { get; init; }
    public string Mark { get; set; } = string.Empty;
    public int LayoutId { get; set; }
    public List<SignInSlot> Slots { get; } = [];
}

/// <summary>
/// What was read from one returned sign-in sheet side.
/// </summary>
public sealed class PageRead
{
    /// <summary>Printed layout number.</summary>
    public int LayoutId { get; set; }
    public bool Blank { get; set; }
    public string Header { get; set; } = string.Empty;
    public bool Reliable { get; set; } = true;
    public Dictionary<int, int> Marks { get; } = [];

    /// <summary>What was written in on each row.</summary>
    public Dictionary<int, string> WriteInText { get; } = [];
    /// <summary>Each row's own line image.</summary>
    public Dictionary<int, byte[]> LineImages { get; } = [];
}

/// <summary>
/// What the roll reader read for one person.
/// </summary>
public sealed class RollHit
{
    public int PersonId { get; init; }
    public string Name { get; init; } = string.Empty;
    public bool Present { get; init; }
    public bool Voting { get; init; }
    public bool WriteIn { get; init; }
    public bool NeedsLook { get; init; }
    public bool DifferentMeeting { get; init; }
    /// <summary>This person's own name line image.</summary>
    public byte[] LineImage { get; init; }
}

/// <summary>
/// One person on the roll as the panel shows it.
/// </summary>
public sealed class RollPerson
{
    public int PersonId { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool Present { get; set; }
    public bool Voting { get; set; }
    public bool WriteIn { get; set; }
    public bool NeedsLook { get; set; }
    public bool PossibleDuplicate { get; set; }
    public bool DifferentMeeting { get; set; }
    public bool ClerkChosen { get; set; }
    /// <summary>A write-in person's own name line image.</summary>
    public byte[] LineImage { get; set; }
}

/// <summary>
/// Roll counts and whether quorum was met.
/// </summary>
public sealed class RollTotals
{
    public int Present { get; init; }
    public int VotingPresent { get; init; }
    public int Visitors { get; init; }
    public int Needed { get; init; }
    public bool Met { get; init; }
}

/// <summary>
/// Where a printed sheet was found in a picture, and its
/// pixels corrected to square.
/// </summary>
public sealed class SheetAlign
{
    public bool Found { get; init; }
    public byte[] Pixels { get; init; } = [];
    public int Turns { get; init; }
    public int Width { get; init; }
    public int Height { get; init; }
    public double ScaleX { get; init; } = 1.0d;
    public double ScaleY { get; init; } = 1.0d;
    public double OriginX { get; init; }
    public double OriginY { get; init; }
    public double CosTop { get; init; } = 1.0d;
    public double SinTop { get; init; }
    public double LeftX { get; init; }
    public double LeftY { get; init; }
    public double CosLeft { get; init; }
    public double SinLeft { get; init; } = 1.0d;
}

/// <summary>
/// One text line to draw on a printed roll, named by its role.
/// </summary>
public sealed class RollPdfLine
{
    public string Role { get; init; } = string.Empty;
    public string Text { get; init; } = string.Empty;
}
