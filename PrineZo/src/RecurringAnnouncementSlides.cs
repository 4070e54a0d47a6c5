/*
 * Builds the title and body text for recurring announcement slides (church contact, deacon of the
 * month, nursery, security, military, trustees and staff) from roster rows, and works out where
 * title slides sit in a generated deck once the calendar and dynamic slides are inserted. The
 * builders run names through NormalizeName. Optional display-name overrides are looked up by a
 * prefixed person key. Rows are filtered by month, contact-detail checks or the military show
 * rule. The surviving lines are joined and substituted into a localized heading template; when no
 * lines survive, the body falls back to the heading's first line. SecurityPosts supplies
 * normalized, translated post labels for security lines.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>
/// Input row for RoleList. A PersonId of zero or less skips the row, and a Role that looks like an
/// email or phone number is dropped from the public line.
/// </summary>
public sealed class RosterSlideSource
{
    public int PersonId { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Role { get; init; } = string.Empty;
}

public static class RecurringSlideRegistry
{
    /// <summary>
    /// The seven slide kinds. Each has a builder below, and RoleList serves both Trustees and
    /// Staff.
    /// </summary>
    public static readonly RecurringSlideKind[] Kinds =
    {
        RecurringSlideKind.ChurchContact,
        RecurringSlideKind.DeaconOfTheMonth,
        RecurringSlideKind.Nursery,
        RecurringSlideKind.Security,
        RecurringSlideKind.Military,
        RecurringSlideKind.Trustees,
        RecurringSlideKind.Staff
    };

    /// <summary>0-based insert position of the live calendar slide.</summary>
    public const int CalendarInsertAt = 8;

    /// <summary>0-based position of the Deacon of the Month title slide (1-based 6).</summary>
    public const int TemplateDeaconSlide = 5;

    /// <summary>0-based position of the Nursery title slide (1-based 10).</summary>
    public const int TemplateNurserySlide = 9;

    /// <summary>0-based position of the church-contact / stay-in-touch title slide.</summary>
    public const int TemplateChurchSlide = 10;

    /// <summary>
    /// Keys are a one-letter kind prefix plus the id in invariant culture, e.g. person 42 on
    /// Nursery is "n:42". The same person therefore gets a separate override key per slide kind,
    /// and the digits stay ASCII whatever the current culture is.
    /// </summary>
    public static string MilitaryKey(int id) => "m:" + id.ToString(CultureInfo.InvariantCulture);
    public static string NurseryKey(int personId) => "n:" + personId.ToString(CultureInfo.InvariantCulture);
    public static string SecurityKey(int personId) => "s:" + personId.ToString(CultureInfo.InvariantCulture);
    public static string DeaconKey(int personId) => "d:" + personId.ToString(CultureInfo.InvariantCulture);
    public static string TrusteeKey(int personId) => "t:" + personId.ToString(CultureInfo.InvariantCulture);
    public static string StaffKey(int personId) => "f:" + personId.ToString(CultureInfo.InvariantCulture);

    /// <summary>True when the text contains an email address or looks like a phone number.</summary>
    public static bool IsContactDetail(string? value)
    {
        // Null counts as empty. Any '@' counts as an email; otherwise seven or more digits
        // anywhere in the text count as a phone number, so "555-1234" (seven digits) qualifies
        // while "12 Main" does not.
        var trimmed = (value ?? string.Empty).Trim();
        if (trimmed.Length == 0) return false;
        if (trimmed.Contains('@', StringComparison.Ordinal)) return true;

        int digits = 0;
        foreach (char ch in trimmed)
            if (char.IsDigit(ch)) digits++;
        return digits >= 7;
    }

    /// <summary>
    /// Builds the public slide line. Email/phone values are not titles: use
    /// the person's name when available, otherwise omit the row entirely.
    /// </summary>
    public static string PublicRosterLine(string? name, string? role)
    {
        // A name that is itself a contact detail drops the whole row, but a contact-detail role is
        // only blanked. For example, name "Ann" with a role containing '@' yields just "Ann".
        if (IsContactDetail(name)) return string.Empty;
        var normalizedName = NormalizeName(name);
        if (normalizedName.Length == 0) return string.Empty;

        var normalizedRole = (role ?? string.Empty).Trim();
        if (IsContactDetail(normalizedRole)) normalizedRole = string.Empty;
        return normalizedRole.Length == 0 ? normalizedName : normalizedName + " — " + normalizedRole;
    }

    /// <summary>
    /// An empty result is the shared "skip this row" signal for every builder. Whitespace-only or
    /// null input gives empty; otherwise the trimmed text is cut to at most 200 characters.
    /// </summary>
    public static string NormalizeName(string? typed)
    {
        if (string.IsNullOrWhiteSpace(typed)) return string.Empty;
        var trimmed = typed.Trim();
        const int MaxLength = 200;
        return trimmed.Length <= MaxLength ? trimmed : trimmed[..MaxLength];
    }

    /// <summary>
    /// Blank markers are skipped because an empty substring would match any slide text. The
    /// comparison is an ordinal, case-insensitive substring test.
    /// </summary>
    public static bool MatchesMarker(string? slideText, IReadOnlyList<string> markers)
    {
        if (string.IsNullOrWhiteSpace(slideText) || markers is null) return false;
        foreach (var m in markers)
        {
            if (!string.IsNullOrWhiteSpace(m)
                && slideText.Contains(m, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Marker phrase sets in several languages, used with MatchesMarker to recognize a template
    /// slide by its text.
    /// </summary>
    public static readonly string[] ChurchContactMarkers =
        { "stay in touch", "keep informed", "manténgase en contacto",
          "mantengase en contacto", "연락을 유지" };
    public static readonly string[] MilitaryMarkers =
        { "military", "militar", "군인" };
    public static readonly string[] SecurityMarkers =
        { "security", "seguridad", "segurança", "seguranca", "보안" };
    public static readonly string[] TrusteeMarkers =
        { "trustees", "fideicomisarios", "fideicomissários", "fideicomissarios", "재직" };
    public static readonly string[] StaffMarkers =
        { "staff", "personal", "equipe", "교역자" };

    /// <summary>
    /// After the live calendar slide is appended at <see cref="CalendarInsertAt"/>,
    /// everything from that offset onward shifts by the number of inserted slides
    /// (one calendar plus any recurring slides).
    /// </summary>
    public static int AfterCalendarInsert(int templateIndex, int insertedCount)
    {
        // Negative counts are clamped to zero. Only template positions at or after
        // CalendarInsertAt move: with 2 inserted slides, Nursery at 9 becomes 11, while Deacon at
        // 5 stays at 5.
        if (insertedCount < 0) insertedCount = 0;
        return templateIndex >= CalendarInsertAt ? templateIndex + insertedCount : templateIndex;
    }

    /// <summary>
    /// 0-based index of the church-contact / stay-in-touch title slide in a
    /// generated deck, shifted for inserted calendar slides and for the dynamic
    /// Military / Security slides inserted immediately after Nursery.
    /// </summary>
    public static int ChurchContactIndex(
        int insertedCalendarSlides,
        bool militarySlideInserted,
        bool securitySlideInserted = false)
        => ChurchContactIndex(
            insertedCalendarSlides,
            (militarySlideInserted ? 1 : 0) + (securitySlideInserted ? 1 : 0));

    /// <summary>
    /// General form of <see cref="ChurchContactIndex(int, bool, bool)"/> for any
    /// count of dynamic slides inserted after Nursery.
    /// </summary>
    public static int ChurchContactIndex(
        int insertedCalendarSlides,
        int slidesInsertedAfterNursery)
    {
        // Church contact is at template index 10, which is past the calendar position. Example: 1
        // calendar slide plus Military and Security gives AfterCalendarInsert(10, 1) = 11, plus 2
        // = 13.
        if (slidesInsertedAfterNursery < 0) slidesInsertedAfterNursery = 0;
        return AfterCalendarInsert(TemplateChurchSlide, insertedCalendarSlides)
            + slidesInsertedAfterNursery;
    }

    public static RecurringSlideContent ChurchContact(
        string? website,
        string? phone,
        RecurringSlideLabels? labels = null)
    {
        // Blank website or phone values are left out of both the text lines and the callouts, so
        // the callouts always match the lines actually shown.
        labels ??= new RecurringSlideLabels();
        var site = (website ?? string.Empty).Trim();
        var church = (phone ?? string.Empty).Trim();

        var lines = new List<string>();
        var callouts = new List<SlideCallout>();
        if (site.Length > 0)
        {
            lines.Add(string.Format(CultureInfo.CurrentCulture, labels.Website, site));
            callouts.Add(new SlideCallout { Label = labels.CalloutWebsite, Value = site });
        }
        if (church.Length > 0)
        {
            lines.Add(string.Format(CultureInfo.CurrentCulture, labels.Phone, church));
            callouts.Add(new SlideCallout { Label = labels.CalloutPhone, Value = church });
        }

        // The body always starts with the StayInTouch label, and any lines follow with CRLF
        // separators. With neither value present, the body equals the title.
        string body = labels.StayInTouch;
        if (lines.Count > 0) body += "\r\n" + string.Join("\r\n", lines);

        return new RecurringSlideContent
        {
            Kind = RecurringSlideKind.ChurchContact,
            Title = labels.StayInTouch,
            Body = body,
            Callouts = callouts
        };
    }

    public static RecurringSlideContent Military(
        IEnumerable<MilitarySlideSource>? rows,
        DateTime asOf,
        RecurringSlideLabels? labels = null)
    {
        // A row is kept only if ShowsOnMilitarySlide accepts its flag and end date against the
        // date part of asOf, and its name normalizes to something non-empty.
        labels ??= new RecurringSlideLabels();
        var sources = new List<MilitarySlideSource>();
        if (rows is not null)
        {
            foreach (var row in rows)
            {
                if (row is null) continue;
                if (!MilitaryMembersDatabase.ShowsOnMilitarySlide(
                    row.ShowOnSlide, row.EndDate, asOf.Date)) continue;

                var name = NormalizeName(row.Name);
                if (name.Length == 0) continue;
                sources.Add(row);
            }
        }

        // Ascending SortOrder comes first; equal SortOrder values fall back to a case-insensitive
        // name comparison in the current culture.
        sources.Sort((left, right) =>
        {
            var byOrder = left.SortOrder.CompareTo(right.SortOrder);
            return byOrder != 0
                ? byOrder
                : string.Compare(left.Name, right.Name, StringComparison.CurrentCultureIgnoreCase);
        });

        var items = new List<RecurringSlideLine>();
        foreach (var row in sources)
        {
            // The stored rows are raw, so the name is normalized again for the key, name and
            // caption.
            var name = NormalizeName(row.Name);
            items.Add(new RecurringSlideLine
            {
                Key = MilitaryKey(row.Id),
                Name = name,
                Caption = MilitaryCaption(name, row.Rank, row.Branch, row.Relationship)
            });
        }

        var captions = string.Join("\n", items.Select(line => line.Caption));
        // With no one listed, "\n{0}" is removed before "{0}" so the newline before the
        // placeholder goes as well. For example, "Heading\n{0}" becomes "Heading" rather than
        // "Heading\n".
        var body = items.Count == 0
            // Keep the template's own intro phrasing, strip the placeholder grammar.
            ? labels.MilitaryHeading.Replace("\n{0}", string.Empty, StringComparison.Ordinal)
                .Replace("{0}", string.Empty, StringComparison.Ordinal).Trim()
            : string.Format(CultureInfo.CurrentCulture, labels.MilitaryHeading, captions);
        return new RecurringSlideContent
        {
            Kind = RecurringSlideKind.Military,
            Title = FirstLine(labels.MilitaryHeading),
            Body = body,
            Lines = items
        };
    }

    public static RecurringSlideContent Nursery(
        IEnumerable<NurserySlideSource>? rows,
        int year,
        int month,
        IReadOnlyDictionary<string, string>? nameOverrides = null,
        RecurringSlideLabels? labels = null)
    {
        labels ??= new RecurringSlideLabels();
        // MonthLabel returns empty for an invalid month or year, so Period can be blank.
        var monthLabel = MonthLabel(year, month);
        // Group by service date so multiple helpers on one Sunday stay together
        // while each date still gets an explicit "Month day: nursery".
        var grouped = new SortedDictionary<DateTime, List<NurserySlideSource>>();
        // An out-of-range month leaves the grouping empty, which leads to the heading-only body
        // below.
        if (rows is not null && month >= 1 && month <= 12)
        {
            foreach (var row in rows)
            {
                if (row is null || row.PersonId <= 0) continue;
                // Only rows dated within the requested year and month are kept.
                if (row.ServiceDate.Year != year || row.ServiceDate.Month != month) continue;
                // Grouping by date alone keeps two entries for the same Sunday with different
                // times in one group. The SortedDictionary yields the dates in ascending order.
                var day = row.ServiceDate.Date;
                if (!grouped.TryGetValue(day, out var list))
                {
                    list = new List<NurserySlideSource>();
                    grouped[day] = list;
                }
                list.Add(row);
            }
        }

        var dates = new List<RecurringSlideLine>();
        var parts = new List<string>();
        foreach (var pair in grouped)
        {
            // Helpers on one date are ordered by SortOrder before they are named.
            pair.Value.Sort((left, right) => left.SortOrder.CompareTo(right.SortOrder));
            var names = new List<string>();
            foreach (var row in pair.Value)
            {
                // A non-blank override for this person's nursery key replaces the roster name;
                // names that are empty either way are skipped.
                var name = OverrideOr(nameOverrides, NurseryKey(row.PersonId), row.Name);
                if (name.Length == 0) continue;
                names.Add(name);
                // Each person gets their own dated line, while the body below combines everyone on
                // that date into one entry.
                dates.Add(new RecurringSlideLine
                {
                    Key = NurseryKey(row.PersonId),
                    Name = name,
                    Caption = pair.Key.ToString("MMMM d", CultureInfo.CurrentCulture) + ": " + name
                });
            }
            if (names.Count > 0)
            {
                // Produces one body entry per date in the current culture, e.g. "June 4: Ann, Bo"
                // under en-US.
                parts.Add(pair.Key.ToString("MMMM d", CultureInfo.CurrentCulture) + ": " + string.Join(", ", names));
            }
        }

        var body = parts.Count == 0
            // Render the template's own intro line instead of a trailing ": ".
            ? FirstLine(labels.NurseryHeading)
            : string.Format(CultureInfo.CurrentCulture, labels.NurseryHeading, string.Join("\n", parts));
        return new RecurringSlideContent
        {
            Kind = RecurringSlideKind.Nursery,
            Title = FirstLine(labels.NurseryHeading),
            Body = body,
            Lines = dates,
            Period = monthLabel
        };
    }

    public static RecurringSlideContent Security(
        IEnumerable<SecuritySlideSource>? rows,
        int year,
        int month,
        IReadOnlyDictionary<string, string>? nameOverrides = null,
        RecurringSlideLabels? labels = null)
    {
        // Mirrors Nursery, except that each line also carries the person's post label.
        labels ??= new RecurringSlideLabels();
        var monthLabel = MonthLabel(year, month);
        // Same date-scoped grouping as Nursery for the shown month only.
        var grouped = new SortedDictionary<DateTime, List<SecuritySlideSource>>();
        if (rows is not null && month >= 1 && month <= 12)
        {
            foreach (var row in rows)
            {
                if (row is null || row.PersonId <= 0) continue;
                if (row.ServiceDate.Year != year || row.ServiceDate.Month != month) continue;
                var day = row.ServiceDate.Date;
                if (!grouped.TryGetValue(day, out var list))
                {
                    list = new List<SecuritySlideSource>();
                    grouped[day] = list;
                }
                list.Add(row);
            }
        }

        var dates = new List<RecurringSlideLine>();
        var parts = new List<string>();
        foreach (var pair in grouped)
        {
            pair.Value.Sort((left, right) => left.SortOrder.CompareTo(right.SortOrder));
            var names = new List<string>();
            foreach (var row in pair.Value)
            {
                // Overrides are a display name only.
                var name = OverrideOr(nameOverrides, SecurityKey(row.PersonId), row.Name);
                // PublicLine returns empty only when the name is empty. Otherwise it appends " — "
                // plus the post label when the post is recognized.
                var line = SecurityPosts.PublicLine(name, row.Post);
                if (line.Length == 0) continue;
                names.Add(line);
                // The line's Name stays the bare display name, while its Caption carries the date
                // and the post.
                dates.Add(new RecurringSlideLine
                {
                    Key = SecurityKey(row.PersonId),
                    Name = name,
                    Caption = pair.Key.ToString("MMMM d", CultureInfo.CurrentCulture) + ": " + line
                });
            }
            if (names.Count > 0)
            {
                parts.Add(pair.Key.ToString("MMMM d", CultureInfo.CurrentCulture) + ": " + string.Join(", ", names));
            }
        }

        var body = parts.Count == 0
            // Render the template's own intro line instead of a trailing ": ".
            ? FirstLine(labels.SecurityHeading)
            : string.Format(CultureInfo.CurrentCulture, labels.SecurityHeading, string.Join("\n", parts));
        return new RecurringSlideContent
        {
            Kind = RecurringSlideKind.Security,
            Title = FirstLine(labels.SecurityHeading),
            Body = body,
            Lines = dates,
            Period = monthLabel
        };
    }

    public static RecurringSlideContent RoleList(
        RecurringSlideKind kind,
        IEnumerable<RosterSlideSource>? rows,
        IReadOnlyDictionary<string, string>? nameOverrides = null,
        RecurringSlideLabels? labels = null)
    {
        // Any kind other than Staff is treated as Trustees for the heading, the key prefix and the
        // returned Kind.
        labels ??= new RecurringSlideLabels();
        var isStaff = kind == RecurringSlideKind.Staff;
        var heading = isStaff ? labels.StaffHeading : labels.TrusteesHeading;

        var items = new List<RecurringSlideLine>();
        var lines = new List<string>();
        if (rows is not null)
        {
            foreach (var row in rows)
            {
                // Rows keep their input order; unlike the other builders, nothing is sorted here.
                if (row is null || row.PersonId <= 0) continue;
                var key = isStaff ? StaffKey(row.PersonId) : TrusteeKey(row.PersonId);
                var name = OverrideOr(nameOverrides, key, row.Name);
                // PublicRosterLine drops the row when the overridden name is empty or looks like a
                // contact detail.
                var line = PublicRosterLine(name, row.Role);
                if (line.Length == 0) continue;
                lines.Add(line);
                items.Add(new RecurringSlideLine { Key = key, Name = name, Caption = line });
            }
        }

        var body = lines.Count == 0
            // Render the template's own intro line instead of a trailing ": ".
            ? FirstLine(heading)
            : string.Format(CultureInfo.CurrentCulture, heading, string.Join("\n", lines));
        return new RecurringSlideContent
        {
            Kind = isStaff ? RecurringSlideKind.Staff : RecurringSlideKind.Trustees,
            Title = FirstLine(heading),
            Body = body,
            Lines = items
        };
    }

    public static RecurringSlideContent Deacon(
        IReadOnlyList<DeaconSlideSource>? rotation,
        int year,
        int month,
        IReadOnlyDictionary<string, string>? nameOverrides = null,
        RecurringSlideLabels? labels = null)
    {
        labels ??= new RecurringSlideLabels();
        var monthLabel = MonthLabel(year, month);
        var body = monthLabel;
        // The roster covers the whole rotation and is ordered by SortOrder; only one entry is
        // picked from it below.
        var roster = Roster(rotation, nameOverrides);
        int index = -1;
        // The anchor comes from rotation[0] in input order, the same anchor Roster uses. The index
        // is accepted only if it is zero or more and inside the roster.
        if (rotation is { Count: > 0 } && month >= 1 && month <= 12)
        {
            var first = rotation[0];
            index = DeaconsDatabase.RotationIndex(
                year, month, first.AnchorYear, first.AnchorMonth, rotation.Count);
        }

        // Keep the current Deacon for this calendar month visible so the
        // screen shows who the slide names, not only counts.
        var currentLines = new List<RecurringSlideLine>();
        // Without a resolvable deacon, the body is the DeaconMonth template filled with just the
        // month label.
        var currentBody = string.Format(CultureInfo.CurrentCulture, labels.DeaconMonth, body);
        if (index >= 0 && roster.Count > index)
        {
            var current = roster[index];
            currentLines.Add(current);
            // DeaconNamed takes the name as {0} and the month label as {1}.
            currentBody = string.Format(
                CultureInfo.CurrentCulture, labels.DeaconNamed, current.Name, body);
        }

        // The title always comes from DeaconNamed, whether or not a deacon was found.
        return new RecurringSlideContent
        {
            Kind = RecurringSlideKind.DeaconOfTheMonth,
            Title = FirstLine(labels.DeaconNamed),
            Body = currentBody,
            Lines = currentLines,
            Period = monthLabel
        };
    }

    public static IReadOnlyList<RecurringSlideLine> DeaconRoster(
        IReadOnlyList<DeaconSlideSource>? rotation,
        IReadOnlyDictionary<string, string>? nameOverrides = null)
        => Roster(rotation, nameOverrides);

    private static List<RecurringSlideLine> Roster(
        IReadOnlyList<DeaconSlideSource>? rotation,
        IReadOnlyDictionary<string, string>? nameOverrides)
    {
        var roster = new List<RecurringSlideLine>();
        // An empty or null rotation gives an empty roster, which leaves Deacon with its unnamed
        // body.
        if (rotation is null || rotation.Count == 0) return roster;

        // The first person in sort order serves in the anchor month, the
        // second the month after. A zero/invalid anchor leaves no month label.
        int anchorYear = rotation[0].AnchorYear;
        int anchorMonth = rotation[0].AnchorMonth;
        int slot = 0;
        // OrderBy is a stable sort, so entries with equal SortOrder keep their input order. The
        // slot counts positions in this sorted order.
        foreach (var item in rotation.OrderBy(item => item.SortOrder))
        {
            var name = OverrideOr(
                nameOverrides, DeaconKey(item.PersonId), item.Name);
            string monthLabel = string.Empty;
            if (anchorMonth >= 1 && anchorMonth <= 12 && anchorYear > 0)
            {
                // Slot n is the anchor month plus n months, rolling over the year. For example,
                // anchor month 11 and slot 3 give month 2 of the following year.
                var month = new DateTime(anchorYear, anchorMonth, 1).AddMonths(slot);
                monthLabel = month.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
            }
            var caption = name;
            // Produces "Name — Month Year"; the name alone when there is no valid anchor; or the
            // month label alone when the name is empty.
            caption = name.Length == 0
                ? monthLabel
                : (monthLabel.Length == 0 ? name : name + " — " + monthLabel);
            roster.Add(new RecurringSlideLine
            {
                Key = DeaconKey(item.PersonId),
                Name = name,
                Caption = caption
            });
            slot++;
        }
        return roster;
    }

    private static string OverrideOr(
        IReadOnlyDictionary<string, string>? overrides, string key, string? source)
    {
        // An override wins only when it normalizes to a non-empty name; otherwise the normalized
        // source name is used.
        if (overrides is not null && overrides.TryGetValue(key, out var typed)
            && NormalizeName(typed).Length > 0)
            return NormalizeName(typed);
        return NormalizeName(source);
    }

    private static string MilitaryCaption(string name, string? rank, string? branch, string? relationship)
    {
        // Rank is normalized (trimmed and capped) while branch is only trimmed. Name "Lee", rank
        // "Sgt", branch "Army" and relationship "son" give "Lee, Sgt, Army (son)"; with no rank
        // this becomes "Lee, Army (son)".
        var extra = NormalizeName(rank);
        var branchName = (branch ?? string.Empty).Trim();
        if (extra.Length > 0 && branchName.Length > 0) extra += ", " + branchName;
        else if (branchName.Length > 0) extra = branchName;

        var caption = extra.Length == 0 ? name : name + ", " + extra;
        var rel = (relationship ?? string.Empty).Trim();
        if (rel.Length > 0) caption += " (" + rel + ")";
        return caption;
    }

    private static string MonthLabel(int year, int month)
    {
        // Guards the DateTime constructor, which throws for an out-of-range month or a year below
        // 1.
        if (month < 1 || month > 12 || year < 1) return string.Empty;
        return new DateTime(year, month, 1).ToString("MMMM yyyy", CultureInfo.CurrentCulture);
    }

    private static string FirstLine(string? heading)
    {
        if (string.IsNullOrWhiteSpace(heading)) return string.Empty;
        // Takes the text of the first '\n'-separated line up to any '{' placeholder, then trims
        // spaces, hyphens and colons. For example, "Nursery: {0}" becomes "Nursery".
        var lines = heading.Split('\n');
        var first = lines[0];
        var brace = first.IndexOf('{');
        if (brace >= 0) first = first[..brace];
        return first.Trim(' ', '-', ':');
    }
}

public static class SecurityPosts
{
    /// <summary>
    /// None is the empty string, so an unknown post normalizes to the same value as no post and
    /// gets no label.
    /// </summary>
    public const string None = "";
    public const string Lead = "lead";
    public const string Parking = "parking";
    public const string Door = "door";
    public const string Roaming = "roaming";

    public static string Normalize(string? post)
    {
        // Matching is done on trimmed, lower-cased invariant text. "Parking Lot", "parkinglot" and
        // "roam" map to their canonical posts, and anything else maps to None.
        var key = (post ?? string.Empty).Trim().ToLowerInvariant();
        return key switch
        {
            Lead => Lead,
            Parking or "parking lot" or "parkinglot" => Parking,
            Door => Door,
            "roam" or Roaming => Roaming,
            _ => None
        };
    }

    public static string Label(string? post) => Normalize(post) switch
    {
        Lead => Text("Security_PostLead", "Lead"),
        Parking => Text("Security_PostParking", "Parking lot"),
        Door => Text("Security_PostDoor", "Door"),
        Roaming => Text("Security_PostRoaming", "Roaming"),
        _ => string.Empty
    };

    /// <summary>
    /// Gives "Name — Door" for a recognized post, the name alone for an unknown post, and empty
    /// when the name is blank.
    /// </summary>
    public static string PublicLine(string? name, string? post)
    {
        var normalizedName = RecurringSlideRegistry.NormalizeName(name);
        if (normalizedName.Length == 0) return string.Empty;
        var label = Label(post);
        return label.Length == 0 ? normalizedName : normalizedName + " — " + label;
    }

    private static string Text(string key, string english)
    {
        // Falls back to the English text when the lookup returns blank or returns the key itself.
        var translated = Strings.Get(key);
        return !string.IsNullOrWhiteSpace(translated) && translated != key ? translated : english;
    }
}
