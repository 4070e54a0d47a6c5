/*
 * Builds the ordered slide list the preview shows and round-trips the user's choices through
 * per-key text notes. Arrange starts from a default order of built-in, calendar and team slides
 * and appends user slides recreated from their notes. It then applies each note's included flag
 * and picture and sorts by saved position. NotesFor writes the notes back from the edited list, in
 * the format TryReadNote reads. DeckOrder then maps the finished plan onto the keys of an existing
 * deck. Every key comparison is ordinal, so keys are case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PrineZo;

/// <summary>
/// One slide as the preview lists it.
/// </summary>
public sealed class AnnouncementPreviewSlide
{
    /// <summary>
    /// A picture id. Zero or negative values count as no picture in NotesFor, MediaFor and
    /// UserNote.
    /// </summary>
    public int? MediaId { get; set; }

    public string Key { get; init; } = string.Empty;

    public string Title { get; init; } = string.Empty;

    public string Body { get; init; } = string.Empty;

    public bool Included { get; set; } = true;

    public string PictureTitle { get; set; } = string.Empty;
}

/// <summary>
/// Display names of the built-in slides.
/// </summary>
public sealed class AnnouncementPreviewLabels
{
    /// <summary>The labels in the current UI language.</summary>
    public static AnnouncementPreviewLabels Current => new()
    {
        Welcome = Strings.Preview_SlideWelcome,
        Slogan = Strings.Preview_SlideSlogan,
        Sermon = Strings.Preview_SlideSermon,
        Attendance = Strings.Preview_SlideAttendance,
        Deacon = Strings.Preview_SlideDeacon,
        DeaconsMeeting = Strings.Preview_SlideDeaconsMeeting,
        Prayer = Strings.Preview_SlidePrayer,
        Voices = Strings.Preview_SlideVoices,
        Nursery = Strings.Preview_SlideNursery,
        Security = Strings.Preview_SlideSecurity,
        ChurchContact = Strings.Preview_SlideChurch,
        Military = Strings.Preview_SlideMilitary,
        Trustees = Strings.Trustee_Form_Text,
        Staff = Strings.Staff_Form_Text,
        News = Strings.Preview_SlideNews,
    };

    /// <summary>
    /// These English defaults apply when the labels are created with new(), as Arrange does when it
    /// is given none.
    /// </summary>
    public string Welcome { get; init; } = "Welcome";

    public string Slogan { get; init; } = "Slogan";

    public string Sermon { get; init; } = "Sermon";

    public string Attendance { get; init; } = "Attendance";

    public string Deacon { get; init; } = "Deacon of the month";

    public string DeaconsMeeting { get; init; } = "Deacons meeting";

    public string Prayer { get; init; } = "Prayer encounter";

    public string Voices { get; init; } = "Voices";

    public string Nursery { get; init; } = "Nursery";

    public string Security { get; init; } = "Security";

    public string ChurchContact { get; init; } = "Church contact";

    public string Military { get; init; } = "Military";

    public string Trustees { get; init; } = "Trustees";

    public string Staff { get; init; } = "Staff";

    public string News { get; init; } = "News";
}

/// <summary>
/// The preview's slide list: which slides there are, their order, and
/// the choices saved for them as tab-separated notes.
/// </summary>
public static class AnnouncementPreviewPlan
{
    public const string NotesKey = "preview";
    public const string SlideTag = "LorleVelSlide";
    public const string Welcome = "welcome";
    public const string Slogan = "slogan";
    public const string Sermon = "sermon";
    public const string Attendance = "attendance";
    public const string Deacon = "deacon";
    public const string DeaconsMeeting = "deacons-meeting";
    public const string Prayer = "prayer";
    public const string Voices = "voices";
    public const string Nursery = "nursery";
    public const string Security = "security";
    public const string ChurchContact = "church-contact";
    public const string Military = "military";
    public const string Trustees = "trustees";
    public const string Staff = "staff";
    public const string News = "news";
    public const string CustomPrefix = "swc-";
    public const string RecurringPrefix = "swr-";
    public const int TitleLimit = 80;
    public const int BodyLimit = 400;

    /// <summary>
    /// Holds the keys of all 15 built-in slides, and Arrange creates one slide for each of them.
    /// </summary>
    private static readonly HashSet<string> Fixed = new(StringComparer.Ordinal)
    {
        Welcome, Slogan, Sermon, Attendance, Deacon, DeaconsMeeting, Prayer, Voices,
        Nursery, Security, Military, Trustees, Staff, ChurchContact, News,
    };

    public static bool IsFixed(string key) => key != null && Fixed.Contains(key);

    /// <summary>
    /// A calendar event's key, clipped, and marked with "~" when it would
    /// clash with a built-in or user slide's key.
    /// </summary>
    public static string EventKey(string eventKey)
    {
        // Blank keys become "event". The key is clipped to 80 characters before the clash check,
        // so the check sees the key that will actually be used.
        string key = (eventKey ?? string.Empty).Trim();
        if (key.Length == 0)
        {
            key = "event";
        }
        if (key.Length > TitleLimit)
        {
            key = key.Substring(0, TitleLimit);
        }
        if (Fixed.Contains(key) ||
            key.StartsWith(CustomPrefix, StringComparison.Ordinal) ||
            key.StartsWith(RecurringPrefix, StringComparison.Ordinal))
        {
            // For example, an event keyed "welcome" becomes "welcome~". An 80-character key
            // starting with "swc-" keeps its first 79 characters plus "~", so the result still
            // fits the limit.
            return key.Length < TitleLimit
                ? key + "~"
                : key.Substring(0, TitleLimit - 1) + "~";
        }
        return key;
    }

    public static bool IsCustom(string key) => IsAddedKey(key, CustomPrefix);

    public static bool IsUserRecurring(string key) => IsAddedKey(key, RecurringPrefix);

    /// <summary>The prefix followed by exactly twelve lowercase hex digits.</summary>
    private static bool IsAddedKey(string key, string prefix)
    {
        // This is exactly the shape NewCustomKey and NewRecurringKey produce, because Guid's "N"
        // format is lowercase hex. Uppercase digits or any other length fail, so such keys are
        // never treated as user slides.
        if (string.IsNullOrEmpty(key) || key.Length != prefix.Length + 12 ||
            !key.StartsWith(prefix, StringComparison.Ordinal))
        {
            return false;
        }
        for (int index = prefix.Length; index < key.Length; index++)
        {
            char digit = key[index];
            bool hex = (digit >= '0' && digit <= '9') || (digit >= 'a' && digit <= 'f');
            if (!hex)
            {
                return false;
            }
        }
        return true;
    }

    public static bool CanRemove(string key) => IsCustom(key) || IsUserRecurring(key);

    public static bool IsUserSlide(string key) => CanRemove(key);

    /// <summary>
    /// Takes the first 12 of the GUID's 32 hex digits, which satisfies IsCustom.
    /// </summary>
    public static string NewCustomKey() =>
        CustomPrefix + Guid.NewGuid().ToString("N").Substring(0, 12);

    public static string NewRecurringKey() =>
        RecurringPrefix + Guid.NewGuid().ToString("N").Substring(0, 12);

    public static string ClipTitle(string title)
    {
        string clipped = (title ?? string.Empty).Trim();
        if (clipped.Length > TitleLimit)
        {
            // Trims again after cutting, so a title cut just after a space can end up shorter than
            // 80 characters.
            clipped = clipped.Substring(0, TitleLimit).Trim();
        }
        return clipped;
    }

    public static string ClipBody(string body)
    {
        // Line breaks are normalised to "\n" first, so CRLF counts as one character against the
        // 400 limit and Escape only has to handle "\n".
        string clipped = (body ?? string.Empty)
            .Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace('\r', '\n')
            .Trim();
        if (clipped.Length > BodyLimit)
        {
            clipped = clipped.Substring(0, BodyLimit).Trim();
        }
        return clipped;
    }

    public static AnnouncementSlideSource SourceOf(string key)
    {
        // The order of checks matters. Keys are tested as user slides first, then as team or
        // recurring slides, then as built-ins. Anything else counts as Calendar, including event
        // keys that EventKey marked with "~".
        if (IsCustom(key))
        {
            return AnnouncementSlideSource.Custom;
        }
        if (IsUserRecurring(key) ||
            TeamSlideChoices.TryPreviewTeam(key, out _) ||
            TeamCatalog.TryParsePreviewKey(key, out _))
        {
            return AnnouncementSlideSource.Recurring;
        }
        if (IsFixed(key))
        {
            return AnnouncementSlideSource.BuiltIn;
        }
        return AnnouncementSlideSource.Calendar;
    }

    /// <summary>Resource key of the tag shown beside a slide.</summary>
    public static string SourceTagKey(string key)
    {
        switch (SourceOf(key))
        {
            case AnnouncementSlideSource.Calendar:
                return "Preview_SourceCalendar";
            case AnnouncementSlideSource.Recurring:
                return "Preview_SourceRecurring";
            case AnnouncementSlideSource.Custom:
                return "Preview_SourceCustom";
            default:
                return "Preview_SourceBuiltIn";
        }
    }

    /// <summary>Resource key of the reason a slide cannot be removed.</summary>
    public static string BlockedReasonKey(string key)
    {
        // These three built-ins have their own reasons. The team checks run before the Calendar
        // fallback, because team keys would otherwise be classed as calendar slides.
        if (string.Equals(key, DeaconsMeeting, StringComparison.Ordinal))
        {
            return "Preview_KeepDeacons";
        }
        if (string.Equals(key, Prayer, StringComparison.Ordinal))
        {
            return "Preview_KeepPrayer";
        }
        if (string.Equals(key, ChurchContact, StringComparison.Ordinal))
        {
            return "Preview_KeepChurch";
        }
        if (TeamCatalog.TryParsePreviewKey(key, out _))
        {
            return "Preview_KeepTeam";
        }
        if (TeamSlideChoices.TryPreviewTeam(key, out _))
        {
            return "Preview_KeepRecurring";
        }
        if (SourceOf(key) == AnnouncementSlideSource.Calendar)
        {
            return "Preview_KeepCalendar";
        }
        return "Preview_KeepBuiltIn";
    }

    public static bool HasTitle(IEnumerable<AnnouncementPreviewSlide> slides, string title)
    {
        // Both sides are trimmed and clipped before an ordinal case-insensitive compare, so "News
        // " matches an existing "NEWS". A blank title never matches anything.
        string clipped = ClipTitle(title);
        if (clipped.Length == 0 || slides == null)
        {
            return false;
        }
        foreach (AnnouncementPreviewSlide slide in slides)
        {
            if (slide != null &&
                string.Equals(ClipTitle(slide.Title), clipped, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// All slides in their default order, then each moved to the position
    /// and choice its saved note gives; a slide without a note follows the
    /// nearest earlier slide that has one.
    /// </summary>
    public static List<AnnouncementPreviewSlide> Arrange(
        IEnumerable<UpcomingEventSlide> events,
        IReadOnlyDictionary<string, string> notes,
        AnnouncementPreviewLabels labels = null,
        IReadOnlyDictionary<string, bool> teamSlides = null,
        IReadOnlyList<AnnouncementPreviewSlide> customTeams = null)
    {
        labels ??= new AnnouncementPreviewLabels();
        // Default order: the first seven built-ins, then calendar events, then six more built-ins,
        // then custom team slides, then church contact and news, then user slides restored from
        // notes.
        List<AnnouncementPreviewSlide> slides = new()
        {
            Slide(Welcome, labels.Welcome),
            Slide(Slogan, labels.Slogan),
            Slide(Sermon, labels.Sermon),
            Slide(Attendance, labels.Attendance),
            Slide(Deacon, labels.Deacon),
            Slide(DeaconsMeeting, labels.DeaconsMeeting),
            Slide(Prayer, labels.Prayer),
        };
        // Only this set is used to skip duplicate keys. It starts with the first seven built-ins,
        // and events, custom teams and saved user slides each add to it, so the first slide with a
        // given key wins and later ones are dropped.
        HashSet<string> keys = new(slides.Select(item => item.Key), StringComparer.Ordinal);

        if (events != null)
        {
            foreach (UpcomingEventSlide item in events)
            {
                if (item == null || string.IsNullOrWhiteSpace(item.Title))
                {
                    continue;
                }
                string key = EventKey(item.Key);
                // EventKey has already marked clashes with built-ins with "~", so an event cannot
                // replace a built-in slide. Two events that map to the same clipped key keep only
                // the first.
                if (keys.Add(key))
                {
                    slides.Add(new AnnouncementPreviewSlide
                    {
                        Key = key,
                        Title = item.Title.Trim(),
                        Body = ClipBody(item.Body),
                    });
                }
            }
        }

        slides.Add(Slide(Voices, labels.Voices));
        slides.Add(Slide(Nursery, labels.Nursery));
        slides.Add(Slide(Security, labels.Security));
        slides.Add(Slide(Military, labels.Military));
        slides.Add(Slide(Trustees, labels.Trustees));
        slides.Add(Slide(Staff, labels.Staff));

        if (customTeams != null)
        {
            foreach (AnnouncementPreviewSlide team in customTeams)
            {
                if (team != null && !string.IsNullOrWhiteSpace(team.Key) && keys.Add(team.Key))
                {
                    slides.Add(new AnnouncementPreviewSlide
                    {
                        Key = team.Key,
                        Title = string.IsNullOrWhiteSpace(team.Title) ? team.Key : team.Title.Trim(),
                        Included = team.Included,
                    });
                }
            }
        }

        slides.Add(Slide(ChurchContact, labels.ChurchContact));
        slides.Add(Slide(News, labels.News));

        Dictionary<string, SavedPreview> saved = ReadNotes(notes);
        foreach (KeyValuePair<string, SavedPreview> entry in saved)
        {
            // User slides exist only in the notes. A note is restored only if its key has the
            // valid swc-/swr- shape and it carries a non-blank title; a note read without the user
            // fields has an empty title and is ignored.
            if (IsUserSlide(entry.Key) && !string.IsNullOrWhiteSpace(entry.Value.Title) &&
                keys.Add(entry.Key))
            {
                slides.Add(new AnnouncementPreviewSlide
                {
                    Key = entry.Key,
                    Title = ClipTitle(entry.Value.Title),
                    Body = ClipBody(entry.Value.Body),
                    Included = entry.Value.Included,
                    MediaId = entry.Value.MediaId,
                });
            }
        }

        List<(AnnouncementPreviewSlide Slide, double Rank, int Index)> ranked = new();
        for (int index = 0; index < slides.Count; index++)
        {
            AnnouncementPreviewSlide slide = slides[index];
            // A saved note replaces the defaults outright. A note with no picture field sets
            // MediaId to null, even for a custom team slide.
            if (saved.TryGetValue(slide.Key, out SavedPreview note))
            {
                slide.Included = note.Included;
                slide.MediaId = note.MediaId;
            }
            // This runs after the note is applied, so when ChurchIncludes rejects a key the slide
            // stays excluded whatever its note says.
            if (!TeamSlideChoices.ChurchIncludes(teamSlides, slide.Key))
            {
                slide.Included = false;
            }
            ranked.Add((slide, Rank(slide.Key, index, slides, saved), index));
        }

        // List.Sort is not stable, so the original index breaks ties. This keeps equal ranks, such
        // as two notes with the same position, in default order.
        ranked.Sort((left, right) =>
        {
            int order = left.Rank.CompareTo(right.Rank);
            return order == 0 ? left.Index.CompareTo(right.Index) : order;
        });
        return ranked.Select(item => item.Slide).ToList();
    }

    /// <summary>
    /// The note saved for each slide: position, included flag, and the
    /// picture; user slides also carry their kind, title and body.
    /// </summary>
    public static Dictionary<string, string> NotesFor(IReadOnlyList<AnnouncementPreviewSlide> slides)
    {
        // Each position is the slide's index in the given list, so saving and then calling Arrange
        // reproduces the order. If a key repeats, only its first slide gets a note.
        Dictionary<string, string> notes = new(StringComparer.Ordinal);
        if (slides == null)
        {
            return notes;
        }
        for (int index = 0; index < slides.Count; index++)
        {
            AnnouncementPreviewSlide slide = slides[index];
            if (slide == null || string.IsNullOrWhiteSpace(slide.Key) || notes.ContainsKey(slide.Key))
            {
                continue;
            }
            // Built-in and calendar slides produce "position\tincluded" plus a picture id only
            // when one is set. For example, an included slide at index 2 with picture 15 gives
            // "2\t1\t15".
            string note = index.ToString(CultureInfo.InvariantCulture) + "\t" + (slide.Included ? "1" : "0");
            if (IsUserSlide(slide.Key))
            {
                // User notes always include the picture field, written as 0 when there is none.
                // This keeps the kind at field 3, where TryReadNote looks for it.
                note = UserNote(note, slide);
            }
            else if (slide.MediaId is int media && media > 0)
            {
                note = note + "\t" + media.ToString(CultureInfo.InvariantCulture);
            }
            notes[slide.Key] = note;
        }
        return notes;
    }

    /// <summary>Whether the slide is included; a slide not in the list counts as included.</summary>
    public static bool Includes(IReadOnlyList<AnnouncementPreviewSlide> slides, string key)
    {
        if (slides == null || string.IsNullOrEmpty(key))
        {
            return true;
        }
        foreach (AnnouncementPreviewSlide slide in slides)
        {
            if (slide != null && string.Equals(slide.Key, key, StringComparison.Ordinal))
            {
                return slide.Included;
            }
        }
        return true;
    }

    public static int? MediaFor(IReadOnlyList<AnnouncementPreviewSlide> slides, string key)
    {
        if (slides == null || string.IsNullOrEmpty(key))
        {
            return null;
        }
        foreach (AnnouncementPreviewSlide slide in slides)
        {
            if (slide != null && string.Equals(slide.Key, key, StringComparison.Ordinal))
            {
                // An id of zero or less is reported as no picture.
                return slide.MediaId is int media && media > 0 ? media : null;
            }
        }
        return null;
    }

    /// <summary>
    /// The deck's slide keys in the planned order. Excluded slides drop out;
    /// a slide the plan does not know stays just before the planned slide
    /// that followed it, or at the end when none did.
    /// </summary>
    public static IReadOnlyList<string> DeckOrder(IReadOnlyList<string> currentKeys,
        IReadOnlyList<AnnouncementPreviewSlide> plan)
    {
        // Included keys are kept in plan order without repeats. If a key appears both included and
        // excluded, the exclusion wins, because it is filtered out of present and again when
        // building the order.
        List<string> included = new();
        HashSet<string> excluded = new(StringComparer.Ordinal);
        if (plan != null)
        {
            foreach (AnnouncementPreviewSlide slide in plan)
            {
                if (slide == null || string.IsNullOrWhiteSpace(slide.Key))
                {
                    continue;
                }
                if (slide.Included)
                {
                    if (!included.Contains(slide.Key, StringComparer.Ordinal))
                    {
                        included.Add(slide.Key);
                    }
                }
                else
                {
                    excluded.Add(slide.Key);
                }
            }
        }

        List<string> present = new();
        HashSet<string> seen = new(StringComparer.Ordinal);
        if (currentKeys != null)
        {
            foreach (string key in currentKeys)
            {
                // Repeated deck keys are kept once, at their first position. Seen still records
                // excluded keys, which is why the final loop checks excluded again.
                if (!string.IsNullOrWhiteSpace(key) && seen.Add(key) && !excluded.Contains(key))
                {
                    present.Add(key);
                }
            }
        }

        HashSet<string> planned = new(included, StringComparer.Ordinal);
        Dictionary<string, List<string>> before = included.ToDictionary(
            key => key, _ => new List<string>(), StringComparer.Ordinal);
        List<string> trailing = new();

        // A backward pass that stores, for each deck position, the nearest planned key after it.
        // For a deck [a, x, b, y] planned as [b, a], x gets b and y gets null.
        string[] nextPlanned = new string[present.Count];
        string next = null;
        for (int index = present.Count - 1; index >= 0; index--)
        {
            nextPlanned[index] = next;
            if (planned.Contains(present[index]))
            {
                next = present[index];
            }
        }

        for (int index = 0; index < present.Count; index++)
        {
            string key = present[index];
            if (planned.Contains(key))
            {
                continue;
            }
            string anchor = nextPlanned[index];
            if (anchor == null)
            {
                trailing.Add(key);
            }
            else
            {
                // Unplanned slides are grouped in front of their anchor, keeping their deck order
                // within each group.
                before[anchor].Add(key);
            }
        }

        List<string> order = new();
        foreach (string key in included)
        {
            // Planned keys that are not in the current deck are left out. In the example, the
            // result is [x, b, a, y]: x before b, then a, then y trailing.
            if (seen.Contains(key) && !excluded.Contains(key))
            {
                order.AddRange(before[key]);
                order.Add(key);
            }
        }
        order.AddRange(trailing);
        return order;
    }

    /// <summary>
    /// A blank label falls back to the key itself as the title.
    /// </summary>
    private static AnnouncementPreviewSlide Slide(string key, string title) => new()
    {
        Key = key,
        Title = string.IsNullOrWhiteSpace(title) ? key : title.Trim(),
    };

    /// <summary>A user slide's note, its body shortened until the note fits 1000 characters.</summary>
    private static string UserNote(string prefix, AnnouncementPreviewSlide slide)
    {
        // The kind is "c" for custom slides and "r" for recurring ones, and TryReadNote only
        // accepts these two. The title is never shortened, only the body.
        int media = slide.MediaId is int id && id > 0 ? id : 0;
        string kind = IsCustom(slide.Key) ? "c" : "r";
        string title = ClipTitle(slide.Title);
        string body = ClipBody(slide.Body);
        string note = JoinUser(prefix, media, kind, title, body);
        // Removes one character at a time, trimming trailing spaces, until the note is at most
        // 1000 characters or the body is empty. An escaped character can take two characters, so
        // each removal shortens the note by one or two.
        while (note.Length > 1000 && body.Length > 0)
        {
            body = body.Substring(0, body.Length - 1).TrimEnd();
            note = JoinUser(prefix, media, kind, title, body);
        }
        return note;
    }

    private static string JoinUser(string prefix, int media, string kind, string title, string body) =>
        prefix + "\t" + media.ToString(CultureInfo.InvariantCulture) + "\t" + kind + "\t" +
        Escape(title) + "\t" + Escape(body);

    private static string Escape(string text)
    {
        // Backslashes are doubled first, so a literal backslash followed by "n" in the text cannot
        // be read back as a newline. Escaping tabs keeps the title and body from splitting into
        // extra note fields.
        StringBuilder escaped = new(text.Length);
        foreach (char letter in text)
        {
            if (letter == '\\')
            {
                escaped.Append("\\\\");
            }
            else if (letter == '\n')
            {
                escaped.Append("\\n");
            }
            else if (letter == '\t')
            {
                escaped.Append("\\t");
            }
            else
            {
                escaped.Append(letter);
            }
        }
        return escaped.ToString();
    }

    private static string Unescape(string text)
    {
        StringBuilder plain = new(text.Length);
        for (int index = 0; index < text.Length; index++)
        {
            // Only "\\n", "\\t" and "\\\\" are decoded. Any other backslash, including one at the
            // very end, is kept as written.
            if (text[index] == '\\' && index + 1 < text.Length)
            {
                char following = text[index + 1];
                if (following == 'n')
                {
                    plain.Append('\n');
                    index++;
                    continue;
                }
                if (following == 't')
                {
                    plain.Append('\t');
                    index++;
                    continue;
                }
                if (following == '\\')
                {
                    plain.Append('\\');
                    index++;
                    continue;
                }
            }
            plain.Append(text[index]);
        }
        return plain.ToString();
    }

    private static Dictionary<string, SavedPreview> ReadNotes(IReadOnlyDictionary<string, string> notes)
    {
        Dictionary<string, SavedPreview> saved = new(StringComparer.Ordinal);
        if (notes == null)
        {
            return saved;
        }
        foreach (KeyValuePair<string, string> entry in notes)
        {
            // Notes that fail to parse are dropped, so their slides keep their defaults and Rank
            // treats them as unsaved.
            if (!string.IsNullOrWhiteSpace(entry.Key) &&
                TryReadNote(entry.Value, out int position, out bool included, out int? mediaId,
                    out string title, out string body))
            {
                saved[entry.Key] = new SavedPreview(position, included, mediaId, title, body);
            }
        }
        return saved;
    }

    private static bool TryReadNote(string text, out int position, out bool included,
        out int? mediaId, out string title, out string body)
    {
        position = 0;
        included = true;
        mediaId = null;
        title = string.Empty;
        body = string.Empty;
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }
        string[] parts = text.Split('\t', StringSplitOptions.None);
        // NumberStyles.None accepts only plain digits: no sign, spaces or separators. A negative
        // or padded position rejects the whole note, and the included flag must be exactly "0" or
        // "1".
        if (parts.Length < 2 ||
            !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out position) ||
            (parts[1] != "0" && parts[1] != "1"))
        {
            return false;
        }
        included = parts[1] == "1";
        // A third field that is not a positive number leaves the picture unset, but the note is
        // still accepted. This is how the 0 written in user notes is read.
        if (parts.Length >= 3 &&
            int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out int media) &&
            media > 0)
        {
            mediaId = media;
        }
        // Five parts are needed for a user note (an empty body's tab is trimmed off when the note
        // is saved); the body is rejoined over any extra tabs so it is not lost.
        if (parts.Length >= 5 && (parts[3] == "c" || parts[3] == "r"))
        {
            title = Unescape(parts[4]);
            body = Unescape(string.Join("\t", parts.Skip(5)));
        }
        return true;
    }

    private static double Rank(string key, int index, IReadOnlyList<AnnouncementPreviewSlide> slides,
        Dictionary<string, SavedPreview> saved)
    {
        // A slide without its own note is placed 0.001 per step after the nearest earlier slide
        // that has one. For example, with A saved at 3, the next two unsaved slides rank 3.001 and
        // 3.002, ahead of a slide saved at 4.
        if (saved.TryGetValue(key, out SavedPreview own))
        {
            return own.Position;
        }
        for (int earlier = index - 1; earlier >= 0; earlier--)
        {
            if (saved.TryGetValue(slides[earlier].Key, out SavedPreview anchor))
            {
                return anchor.Position + (index - earlier) * 0.001;
            }
        }
        // With no saved slide before it, the rank starts at -1, so leading unsaved slides stay
        // ahead of every saved position, since those are never negative.
        return -1d + index * 0.001;
    }

    /// <summary>
    /// Holds one parsed note. Title and Body are empty unless the note carried the user fields.
    /// </summary>
    private readonly struct SavedPreview
    {
        public SavedPreview(int position, bool included, int? mediaId, string title, string body)
        {
            Position = position;
            Included = included;
            MediaId = mediaId;
            Title = title;
            Body = body;
        }

        public int Position { get; }

        public bool Included { get; }

        public int? MediaId { get; }

        public string Title { get; }

        public string Body { get; }
    }
}
