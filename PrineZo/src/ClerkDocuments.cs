using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo;

/// <summary> Catalog rules and seed data for the church clerk's documents. </summary>
public static class ClerkDocumentCatalog
{
    public const string Yearly = "yearly";
    public const string Monthly = "monthly";
    public const string PerMeeting = "per_meeting";
    public const string To = "to";
    public const string Cc = "cc";
    public const string NotStarted = "not_started";
    public const string InProgress = "in_progress";
    public const string Done = "done";
    public const string Other = "other";
    public const string TypeLabelPrefix = "ClerkDoc_Type_";
    public const string DutyLabelPrefix = "ClerkDoc_Duty_";
    public const string PreviewImage = "image";
    public const string PreviewPdf = "pdf";
    public const string PreviewExternal = "external";

    // Attachment roles. Supporting is the default.
    public const string RoleTranscript = "transcript";
    public const string RoleSupporting = "supporting";
    public const string RoleOther = "other";
    public const string RoleScan = "scan";

    // Default total per filing; ClampTotalCapBytes keeps any cap between a megabyte and this.
    public const long DefaultTotalCapBytes = 100L * 1024 * 1024;
    public static bool ShowsMeeting(string code, bool requiresMeeting)
        => requiresMeeting || string.Equals(code, Other, StringComparison.OrdinalIgnoreCase);
    public static bool ShowsMember(string code, bool requiresMember)
        => requiresMember || string.Equals(code, Other, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The kind a note becomes when it is filed from Granola: an existing choice is kept,
    /// and a blank falls back to minutes.
    /// </summary>
    public static string TypeAfterGranolaImport(string currentCode)
    {
        string code = (currentCode ?? string.Empty).Trim();
        // Only a blank code falls back to minutes, even when the kept code is an unknown or
        // inactive kind.
        return code.Length > 0 ? code : "minutes";
    }
    public static string DefaultTitle(string typeLabel, DateTime date, string meeting, string member)
    {
        List<string> parts = new List<string>();
        string label = (typeLabel ?? string.Empty).Trim();
        if (label.Length > 0) parts.Add(label);
        // The date is always month/day/year without padding, so 5 March 2024 gives "3/5/2024"
        // whatever the culture.
        parts.Add(date.Month.ToString() + "/" + date.Day.ToString() + "/" + date.Year.ToString());
        string who = (member ?? string.Empty).Trim();
        string where = (meeting ?? string.Empty).Trim();
        if (who.Length > 0) parts.Add(who);
        // The meeting is left out when it reads exactly as the member name, so the same text never
        // appears twice.
        if (where.Length > 0 && !string.Equals(where, who, StringComparison.Ordinal)) parts.Add(where);
        string text = string.Join(" ", parts);
        // The title is cut to 255 characters.
        return text.Length > 255 ? text.Substring(0, 255) : text;
    }
    public static ClerkFileDraft AfterSuccessfulSave(ClerkFileDraft saved)
        => new ClerkFileDraft(saved.TypeCode, saved.DocumentDate, string.Empty, string.Empty,
            false, true, true, true);
    public static ClerkFileDraft AfterKindChange(ClerkFileDraft draft, string typeCode, string typeLabel, bool meetingApplies, bool memberApplies, string memberName)
    {
        // A carried-over draft hides meeting and member regardless of whether the new kind uses
        // them.
        bool meetingHidden = !meetingApplies || draft.Carryover;
        bool memberHidden = !memberApplies || draft.Carryover;
        string meeting = meetingHidden ? string.Empty : (draft.Meeting ?? string.Empty).Trim();
        // An untouched or carried-over title follows the chosen kind; a title the clerk typed is kept.
        bool titleFollowsKind = !draft.TitleTouched || draft.Carryover;
        string title = draft.Title ?? string.Empty;
        if (titleFollowsKind)
        {
            title = DefaultTitle(typeLabel, draft.DocumentDate, meetingApplies ? meeting : string.Empty,
                memberHidden ? string.Empty : memberName);
        }

        // The flags are rebuilt: TitleTouched survives only when the typed title is kept, and
        // carryover is cleared by any kind change.
        return new ClerkFileDraft((typeCode ?? string.Empty).Trim(), draft.DocumentDate, meeting, title,
            !titleFollowsKind && draft.TitleTouched, false, memberHidden, false);
    }
    public static string PreviewKind(string mime, string fileName)
    {
        string type = (mime ?? string.Empty).Trim();
        string name = fileName ?? string.Empty;
        // A PDF MIME type or name wins over the image checks, so a .pdf labelled image/png
        // previews as PDF.
        if (type.Equals("application/pdf", StringComparison.OrdinalIgnoreCase)
            || name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) return PreviewPdf;
        if (type.StartsWith("image/", StringComparison.OrdinalIgnoreCase)
            || name.EndsWith(".png", StringComparison.OrdinalIgnoreCase)
            || name.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
            || name.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)
            || name.EndsWith(".tif", StringComparison.OrdinalIgnoreCase)
            || name.EndsWith(".tiff", StringComparison.OrdinalIgnoreCase)) return PreviewImage;
        return PreviewExternal;
    }
    public static void OrderRange(DateTime first, DateTime second, out DateTime start, out DateTime end)
    {
        DateTime left = first.Date;
        DateTime right = second.Date;
        if (left <= right)
        {
            start = left;
            end = right;
        }
        else
        {
            start = right;
            end = left;
        }
    }
    public static bool InRetrieval(DateTime documentDate, string typeCode, string typeLabel, string title,
        string meetingName, string fileName, int memberId, string filterTypeCode,
        DateTime rangeStart, DateTime rangeEnd, int filterMemberId, string keyword)
    {
        string wantedType = (filterTypeCode ?? string.Empty).Trim();
        if (wantedType.Length > 0
            && !wantedType.Equals(typeCode ?? string.Empty, StringComparison.OrdinalIgnoreCase)) return false;
        // A member filter of zero or less means no member filter.
        if (filterMemberId > 0 && memberId != filterMemberId) return false;
        DateTime low;
        DateTime high;
        // The range is put in order first, so a filter given end before start still matches the
        // days between.
        OrderRange(rangeStart, rangeEnd, out low, out high);
        // Only the calendar day is compared, so any time on the end date is still inside the
        // range.
        DateTime date = documentDate.Date;
        if (date < low || date > high) return false;
        string word = (keyword ?? string.Empty).Trim();
        if (word.Length == 0) return true;
        // The keyword is searched in title, meeting, file name and type label only; the member
        // name is not searched.
        return Contains(title, word) || Contains(meetingName, word)
            || Contains(fileName, word) || Contains(typeLabel, word);
    }
    /// <summary>
    /// A null array hashes as empty bytes rather than throwing.
    /// </summary>
    public static string Checksum(byte[] data) => Convert.ToHexString(SHA256.HashData(data ?? Array.Empty<byte>())).ToLowerInvariant();
    public static bool TryFileType(string fileName, out string mime) => RestrictedDocumentRules.TryFileType(fileName, out mime);

    /// <summary> Unknown values fall back to supporting, the safe default. </summary>
    public static string NormalizeRole(string role)
    {
        if (string.Equals(role, RoleTranscript, StringComparison.OrdinalIgnoreCase)) return RoleTranscript;
        if (string.Equals(role, RoleOther, StringComparison.OrdinalIgnoreCase)) return RoleOther;
        if (string.Equals(role, RoleScan, StringComparison.OrdinalIgnoreCase)) return RoleScan;
        // Any value not listed, null included, becomes supporting.
        return RoleSupporting;
    }

    /// <summary> Shown beside the type on a record card; empty when there is nothing to count. </summary>
    public static string CountSuffix(int count)
        => count <= 0 ? string.Empty : " +" + count.ToString(System.Globalization.CultureInfo.InvariantCulture);

    /// <summary> Keeps a total cap between one megabyte and the default. </summary>
    public static long ClampTotalCapBytes(long bytes)
    {
        if (bytes < 1024L * 1024) return 1024L * 1024;
        if (bytes > DefaultTotalCapBytes) return DefaultTotalCapBytes;
        return bytes;
    }

    public static long ClampTotalCapMegabytes(int megabytes)
    {
        // Megabytes are clamped to 1..100 before multiplying, so the result always lies within the
        // byte clamp; 250 gives 104,857,600.
        if (megabytes < 1) megabytes = 1;
        if (megabytes > 100) megabytes = 100;
        return megabytes * 1024L * 1024;
    }

    public readonly record struct ClerkPendingFile(string FileName, long Length);

    /// <summary>
    /// Validates a whole filing before anything is written: each extra file passes the type
    /// and size rules, and the running total, primary file included, stays inside the cap.
    /// A failure reports a message key and the offending file name.
    /// </summary>
    public static bool TryAcceptBundle(long mainLength, string mainName, IReadOnlyList<ClerkPendingFile> extras,
        long capBytes, out string messageKey, out string fileName)
    {
        messageKey = string.Empty;
        fileName = string.Empty;
        // A zero or negative cap means the default; any other cap is clamped, so 512 KB becomes 1
        // MB and 500 MB becomes the 100 MB default.
        long cap = capBytes <= 0 ? DefaultTotalCapBytes : ClampTotalCapBytes(capBytes);
        // A negative primary length counts as nothing, so only the extras can push the total over.
        long total = mainLength < 0 ? 0 : mainLength;
        if (total > cap)
        {
            messageKey = "ClerkAttach_OverTotal";
            fileName = mainName ?? string.Empty;
            return false;
        }

        if (extras != null)
        {
            foreach (ClerkPendingFile file in extras)
            {
                string name = file.FileName ?? string.Empty;
                // The name is recorded before any check, so every failure below reports the file
                // that caused it.
                fileName = name;
                string mime;
                if (!TryFileType(name, out mime))
                {
                    messageKey = "ClerkAttach_BadType";
                    return false;
                }

                if (file.Length <= 0)
                {
                    messageKey = "ClerkAttach_NeedFile";
                    return false;
                }

                // Each extra is held to 32 MB on its own, even when the total cap would still
                // allow more.
                if (file.Length > 32L * 1024 * 1024)
                {
                    messageKey = "ClerkAttach_TooBig";
                    return false;
                }

                // The running total includes the primary file, so with a 100 MB cap, a 60 MB
                // primary and two 25 MB extras fail on the second extra.
                total += file.Length;
                if (total > cap)
                {
                    messageKey = "ClerkAttach_OverTotal";
                    return false;
                }
            }
        }

        // On success the reported name is cleared, so a caller never sees the last checked file as
        // an offender.
        fileName = string.Empty;
        return true;
    }

    /// <summary> A second attachment carrying the same name gets ' (2)'. </summary>
    public static string UniqueCopyName(string fileName, ISet<string> used)
    {
        string name = RestrictedDocumentRules.SafeFileName(fileName);
        if (name.Length == 0) name = "document";
        // ISet.Add returns false for a taken name, so the first copy keeps its name and is
        // reserved in the same step.
        if (used.Add(name)) return name;
        // A dot at position 0 is not treated as an extension, so ".profile" becomes ".profile (2)"
        // rather than " (2).profile".
        int dot = name.LastIndexOf('.');
        string root = dot > 0 ? name.Substring(0, dot) : name;
        string extension = dot > 0 ? name.Substring(dot) : string.Empty;
        for (int number = 2; number < 1000; number++)
        {
            string candidate = root + " (" + number.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")" + extension;
            if (used.Add(candidate)) return candidate;
        }

        // After 998 numbered tries the plain name comes back unreserved and may repeat an existing
        // one.
        return name;
    }

    /// <summary> Only a type with nothing filed may be taken out of use. </summary>
    public static bool DeactivateAllowed(int documentCount) => documentCount <= 0;

    /// <summary>
    /// A loose address needs a single '@' with text before it and a dot inside the domain.
    /// </summary>
    public static bool IsEmailAddress(string value)
    {
        string text = (value ?? string.Empty).Trim();
        // 254 characters is the longest address accepted.
        if (text.Length == 0 || text.Length > 254) return false;
        if (text.Contains(' ')) return false;
        int at = text.IndexOf('@');
        // Exactly one '@', with text on both sides of it.
        if (at <= 0 || at != text.LastIndexOf('@') || at >= text.Length - 1) return false;
        return text.IndexOf('.', at + 1) > at + 1;
    }

    /// <summary>
    /// A recipient row has a target when a person, role, team, email or slot label is set.
    /// </summary>
    public static bool HasRecipientTarget(int personId, int roleId, int teamId, string email, string slotLabel)
        => personId > 0 || roleId > 0 || teamId > 0
            || (email ?? string.Empty).Trim().Length > 0
            || (slotLabel ?? string.Empty).Trim().Length > 0;

    /// <summary>
    /// A chosen person wins; otherwise a single exact directory match on first and last name is
    /// taken, and anything else asks for a directory pick. Blank names need no pick.
    /// </summary>
    public static void ResolveTypedPerson(int chosenPersonId, string first, string last,
        IEnumerable<(int PersonId, string First, string Last)>? matches,
        out int personId, out bool needsDirectoryPick)
    {
        if (chosenPersonId > 0)
        {
            personId = chosenPersonId;
            needsDirectoryPick = false;
            return;
        }

        string wanted = (first ?? string.Empty).Trim();
        string wantedLast = (last ?? string.Empty).Trim();
        if (wanted.Length == 0 && wantedLast.Length == 0)
        {
            personId = 0;
            needsDirectoryPick = false;
            return;
        }

        int exact = 0;
        int chosen = 0;
        if (matches != null)
        {
            foreach ((int PersonId, string First, string Last) row in matches)
            {
                // Rows without a positive id are skipped and never count as a match.
                if (row.PersonId <= 0) continue;
                // Names compare trimmed and ignoring case; a match needs both first and last
                // equal, so one blank part matches only directory rows blank there too.
                if (!string.Equals((row.First ?? string.Empty).Trim(), wanted, StringComparison.OrdinalIgnoreCase)) continue;
                if (!string.Equals((row.Last ?? string.Empty).Trim(), wantedLast, StringComparison.OrdinalIgnoreCase)) continue;
                exact++;
                chosen = row.PersonId;
            }
        }

        // Two or more exact matches are as ambiguous as none, and both ask for a directory pick.
        if (exact == 1)
        {
            personId = chosen;
            needsDirectoryPick = false;
            return;
        }

        personId = 0;
        needsDirectoryPick = true;
    }

    /// <summary>
    /// The non-blank parts joined by commas, ending with the To or Cc word.
    /// </summary>
    public static string RecipientDisplay(string person, string role, string team, string email,
        string title, string kind, string toWord, string ccWord)
    {
        List<string> parts = new List<string>();
        foreach (string piece in new[] { person, role, team, email, title })
        {
            string text = (piece ?? string.Empty).Trim();
            if (text.Length > 0) parts.Add(text);
        }

        string word = string.Equals(kind, Cc, StringComparison.OrdinalIgnoreCase) ? ccWord : toWord;
        // With no parts the result is the To or Cc word alone; any kind other than Cc reads as To.
        return parts.Count > 0 ? string.Join(", ", parts) + ", " + word : word;
    }
    public static string CodeFromLabel(string label)
    {
        StringBuilder result = new StringBuilder();
        bool pendingSeparator = false;
        foreach (char raw in (label ?? string.Empty).Trim().ToLowerInvariant())
        {
            if ((raw >= 'a' && raw <= 'z') || (raw >= '0' && raw <= '9'))
            {
                // Runs of other characters become one underscore, and leading or trailing ones add
                // nothing, so "  Board -- Report! " gives "board_report".
                if (pendingSeparator && result.Length > 0) result.Append('_');
                pendingSeparator = false;
                result.Append(raw);
                // Codes stop at 40 letters or digits, plus the underscores between them.
                if (result.Length >= 40) break;
            }
            else if (result.Length > 0)
            {
                pendingSeparator = true;
            }
        }

        // A label with no ASCII letters or digits gives "custom", so many such labels share one
        // code.
        return result.Length == 0 ? "custom" : result.ToString();
    }
    private static bool Contains(string value, string word) => (value ?? string.Empty).Contains(word, StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// A typed custom label wins everywhere it is shown, otherwise a shipped built-in
    /// speaks in the clerk's language and an unknown code falls back to the code.
    /// </summary>
    public static string DisplayLabel(string prefix, string code, string customLabel)
    {
        if (!string.IsNullOrWhiteSpace(customLabel)) return customLabel.Trim();
        string key = prefix + (code ?? string.Empty);
        string shown = Strings.Get(key);
        // Strings.Get is taken to return the key itself when no translation exists, which is what
        // sends an unknown code back as the code.
        return string.Equals(shown, key, StringComparison.Ordinal) ? (code ?? string.Empty) : shown;
    }
    /// <summary>
    /// Storing null means follow the translation; a typed label that merely repeats the
    /// current translation is not stored either.
    /// </summary>
    public static string? CustomLabelToStore(string prefix, string code, string typedLabel)
    {
        string label = (typedLabel ?? string.Empty).Trim();
        // With no code there is nothing to compare against, so any non-blank label is stored.
        if (label.Length == 0 || string.IsNullOrWhiteSpace(code)) return label.Length == 0 ? null : label;
        string fallback = Strings.Get(prefix + code);
        // A fallback still starting with the prefix is an untranslated key, so the typed label is
        // stored even when it equals it.
        if (!fallback.StartsWith(prefix, StringComparison.Ordinal)
            && string.Equals(label, fallback, StringComparison.Ordinal)) return null;
        return label;
    }

    /// <summary>
    /// Splits a pasted field into normalized addresses; the first piece that is not an address
    /// is reported so the caller can say what to fix.
    /// </summary>
    public static bool TryParseMailList(string? text, out List<string> addresses, out string invalid)
    {
        List<string> found = new List<string>();
        string bad = string.Empty;
        HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // Carriage returns become line breaks, so CRLF and bare CR split pieces like newlines,
        // commas and semicolons.
        string source = (text ?? string.Empty).Replace('\r', '\n');
        StringBuilder piece = new StringBuilder();
        void Take()
        {
            string one = piece.ToString().Trim();
            piece.Clear();
            if (one.Length == 0) return;
            string normalized, display;
            if (!CalendarMailDelivery.TryMailbox(one, out normalized, out display))
            {
                // Only the first bad piece is reported, but parsing goes on and the good addresses
                // are still returned.
                if (bad.Length == 0) bad = one;
                return;
            }

            // Duplicates are dropped ignoring case, keeping the first spelling seen.
            if (seen.Add(normalized)) found.Add(normalized);
        }
        foreach (char c in source)
        {
            if (c == '\n' || c == ',' || c == ';') Take();
            else piece.Append(c);
        }

        Take();
        addresses = found;
        invalid = bad;
        return bad.Length == 0;
    }

    /// <summary> A copy row that repeats a To address, or itself, is dropped as twice-sent. </summary>
    public static void DropCopiesAlreadyOnTo(IReadOnlyList<string>? to, List<string>? copy)
    {
        HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (to != null) foreach (string address in to) seen.Add(address);
        if (copy == null) return;
        // The same set holds To and Cc, so a Cc repeating a To or an earlier Cc is removed,
        // ignoring case.
        copy.RemoveAll(address => !seen.Add(address));
    }
    /// <summary>
    /// Monthly duties key their marks by the current month; every other recurrence uses period 0,
    /// one mark for the whole year.
    /// </summary>
    public static int PeriodMonth(string recurrence, DateTime today) => string.Equals(recurrence, Monthly, StringComparison.OrdinalIgnoreCase) ? today.Month : 0;

    /// <summary> A duty matches a filed record when its related type code equals the filed type, ignoring case. </summary>
    public static bool MatchesFiledType(string relatedTypeCode, string filedTypeCode)
    {
        string wanted = (relatedTypeCode ?? string.Empty).Trim();
        // A blank related type never matches, so duties without one are never satisfied by a
        // filing.
        return wanted.Length > 0 && string.Equals(wanted, (filedTypeCode ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
    }
    public static bool IsStatusCode(string code)
        => string.Equals(code, NotStarted, StringComparison.Ordinal)
            || string.Equals(code, InProgress, StringComparison.Ordinal)
            || string.Equals(code, Done, StringComparison.Ordinal);

    /// <summary>
    /// Compact dated text for the checklist: a yearly or monthly due date, the per-meeting
    /// marker, or a short 'no date'. An invalid saved month or day gives the no-date word.
    /// </summary>
    public static string DueText(string recurrence, int dueMonth, int dueDay, DateTime today,
        string eachMeeting, string noDate)
    {
        if (string.Equals(recurrence, PerMeeting, StringComparison.OrdinalIgnoreCase)) return eachMeeting;
        // Monthly duties ignore the saved month and use today's.
        int month = string.Equals(recurrence, Monthly, StringComparison.OrdinalIgnoreCase) ? today.Month : dueMonth;
        if (month < 1 || month > 12 || dueDay < 1) return noDate;
        // The day is clamped to the month's length, so a monthly duty due on day 31 shows
        // "2/29/2024" in a leap February.
        int day = Math.Min(dueDay, DateTime.DaysInMonth(today.Year, month));
        return month.ToString() + "/" + day.ToString() + "/" + today.Year.ToString();
    }
    public static readonly ClerkSeedType[] Types = new[]
    {
        new ClerkSeedType { Code = "minutes", SortOrder = 10, RequiresMeeting = true },
        new ClerkSeedType { Code = "transfer_out", SortOrder = 20, RequiresMember = true },
        new ClerkSeedType { Code = "transfer_in", SortOrder = 30, RequiresMember = true },
        new ClerkSeedType { Code = "baptism_certificate", SortOrder = 40, RequiresMember = true },
        new ClerkSeedType { Code = "new_member_application", SortOrder = 50, RequiresMember = true },
        new ClerkSeedType { Code = "annual_church_profile", SortOrder = 60 },
        new ClerkSeedType { Code = "committee_roster", SortOrder = 70 },
        new ClerkSeedType { Code = "officer_list", SortOrder = 80 },
        new ClerkSeedType { Code = Other, SortOrder = 90 },
        new ClerkSeedType { Code = "business_conference", SortOrder = 100, RequiresMeeting = true, IsMeetingKind = true },
        new ClerkSeedType { Code = "board_meeting", SortOrder = 110, RequiresMeeting = true, IsMeetingKind = true },
        new ClerkSeedType { Code = "committee_meeting", SortOrder = 120, RequiresMeeting = true, IsMeetingKind = true },
        new ClerkSeedType { Code = "agenda", SortOrder = 130 },
        new ClerkSeedType { Code = "attendance_roll", SortOrder = 140 },
        new ClerkSeedType { Code = "meeting_report", SortOrder = 150 }
    };
    public static readonly ClerkSeedDuty[] Duties = new[]
    {
        new ClerkSeedDuty { Code = "minutes", RelatedTypeCode = "minutes", RecurrenceCode = PerMeeting, SortOrder = 10 },
        new ClerkSeedDuty { Code = "transfers", RecurrenceCode = Monthly, DueDay = 1, SortOrder = 20 },
        new ClerkSeedDuty { Code = "baptism_records", RelatedTypeCode = "baptism_certificate", RecurrenceCode = Yearly, DueMonth = 12, DueDay = 31, SortOrder = 30 },
        new ClerkSeedDuty { Code = "new_member_applications", RelatedTypeCode = "new_member_application", RecurrenceCode = Yearly, DueMonth = 12, DueDay = 31, SortOrder = 40 },
        new ClerkSeedDuty { Code = "annual_church_profile", RelatedTypeCode = "annual_church_profile", RecurrenceCode = Yearly, DueMonth = 3, DueDay = 1, SortOrder = 50 },
        new ClerkSeedDuty { Code = "committee_roster", RelatedTypeCode = "committee_roster", RecurrenceCode = Yearly, DueMonth = 1, DueDay = 15, SortOrder = 60 },
        new ClerkSeedDuty { Code = "officer_list", RelatedTypeCode = "officer_list", RecurrenceCode = Yearly, DueMonth = 1, DueDay = 15, SortOrder = 70 },
        new ClerkSeedDuty { Code = "directory", RecurrenceCode = Yearly, DueMonth = 1, DueDay = 31, SortOrder = 80 }
    };
}

/// <summary> Localizable type choice, with its kind flags and usage. </summary>
public sealed class ClerkDocumentTypeRow
{
    public string Code { get; init; } = string.Empty;
    public string Label { get; init; } = string.Empty;
    public string? CustomLabel { get; init; }
    public int SortOrder { get; init; }
    public bool RequiresMeeting { get; init; }
    public bool RequiresMember { get; init; }
    public int TypeId { get; init; }
    public bool IsMeetingKind { get; init; }
    public bool IsSeeded { get; init; }
    public bool IsActive { get; init; }
    public int DocumentCount { get; init; }
}

/// <summary> One row of the kind editor. </summary>
public sealed class ClerkTypeEdit
{
    public string Label { get; init; } = string.Empty;
    public string? ExistingCode { get; init; }
    public string? CustomLabel { get; init; }
    public bool RequiresMeeting { get; init; }
    public bool RequiresMember { get; init; }
    public bool IsMeetingKind { get; init; }
    public int SortOrder { get; init; }
    public bool Active { get; init; }
}

/// <summary> One standing recipient of a document kind, with resolved names. </summary>
public sealed class ClerkRecipientRow
{
    public int RecipientId { get; init; }
    public string TypeCode { get; init; } = string.Empty;
    public string Kind { get; init; } = "to";
    public string? SlotLabel { get; init; }
    public int PersonId { get; init; }
    public int RoleId { get; init; }
    public int TeamId { get; init; }
    public string PersonName { get; init; } = string.Empty;
    public string RoleName { get; init; } = string.Empty;
    public string TeamName { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public int SortOrder { get; init; }
}

/// <summary> One recipient row as edited. </summary>
public sealed class ClerkRecipientEdit
{
    public int RecipientId { get; init; }
    public string TypeCode { get; init; } = string.Empty;
    public string Kind { get; init; } = "to";
    public string? SlotLabel { get; init; }
    public int PersonId { get; init; }
    public int RoleId { get; init; }
    public int TeamId { get; init; }
    public string? Email { get; init; }
    public int SortOrder { get; init; }
}

/// <summary> One tracked yearly, monthly or per-meeting duty and its schedule. </summary>
public sealed class ClerkDutyRow
{
    public string Code { get; init; } = string.Empty;
    public string Label { get; init; } = string.Empty;
    public string? CustomLabel { get; init; }
    public string RelatedTypeCode { get; init; } = string.Empty;
    public string RecurrenceCode { get; init; } = ClerkDocumentCatalog.Yearly;
    public int DueMonth { get; init; }
    public int DueDay { get; init; }
    public int SortOrder { get; init; }
    public bool IsSeeded { get; init; }
    public bool IsActive { get; init; }
}

/// <summary> One saved checklist mark, keyed by the duty and its period month. </summary>
public sealed class ClerkChecklistMark
{
    public string DutyCode { get; init; } = string.Empty;
    public string StatusCode { get; init; } = ClerkDocumentCatalog.NotStarted;
    public int PeriodMonth { get; init; }
}

/// <summary> One duty row as edited. </summary>
public sealed class ClerkDutyEdit
{
    public string? ExistingCode { get; init; }
    public string Label { get; init; } = string.Empty;
    public string? CustomLabel { get; init; }
    public string RecurrenceCode { get; init; } = ClerkDocumentCatalog.Yearly;
    public string? RelatedTypeCode { get; init; }
    public int DueMonth { get; init; }
    public int DueDay { get; init; }
    public int SortOrder { get; init; }
    public bool Active { get; init; }
}

public sealed class ClerkDocumentRow
{
    public int DocumentId { get; init; }
    public string TypeCode { get; init; } = string.Empty;
    public string TypeLabel { get; init; } = string.Empty;
    public DateTime DocumentDate { get; init; }
    public string Title { get; init; } = string.Empty;
    public string MeetingName { get; init; } = string.Empty;
    public string MemberName { get; init; } = string.Empty;
    public int MemberId { get; init; }
    public string OriginalFileName { get; init; } = string.Empty;
    public int AttachmentCount { get; init; }
    public int MeetingId { get; init; }
    public DateTime? ApprovedAt { get; init; }
    public int ApprovedInMeetingId { get; init; }
}
public sealed class ClerkDocumentQuery
{
    public string TypeCode { get; init; } = string.Empty;
    public DateTime StartDate { get; init; }
    public DateTime EndDate { get; init; }
    public string Keyword { get; init; } = string.Empty;
    public int MemberId { get; init; }
    public int MeetingId { get; init; }
}

public sealed class ClerkDocumentFile
{
    public int DocumentId { get; init; }
    public string Title { get; init; } = string.Empty;
    public string FileName { get; init; } = string.Empty;
    public string MimeType { get; init; } = string.Empty;
    public byte[] Data { get; init; } = Array.Empty<byte>();
}

/// <summary> One save's worth of input. </summary>
public sealed class ClerkDocumentSave
{
    public string TypeCode { get; init; } = string.Empty;
    public DateTime DocumentDate { get; init; }
    public string? MeetingName { get; init; }
    public int MeetingId { get; set; }
    public int MemberId { get; init; }
    public string Title { get; init; } = string.Empty;
    public string OriginalFileName { get; init; } = string.Empty;
    public byte[] FileData { get; init; } = Array.Empty<byte>();
    public IReadOnlyList<ClerkAttachmentSave>? Attachments { get; init; }

    /// <summary>
    /// Set by a Granola import: the note's id and its web link.
    /// </summary>
    public string? GranolaNoteId { get; init; }
    public string? GranolaWebUrl { get; init; }
    public string? MeetingTypeCode { get; set; }
}

/// <summary> The clerk's Granola settings. The key never comes back, only whether one is set. </summary>
public sealed class ClerkGranolaSettings
{
    public bool HasKey { get; init; }
    public string Last4 { get; init; } = string.Empty;
    public string FolderName { get; init; } = string.Empty;
    public bool IncludeTranscript { get; init; } = true;
}

/// <summary> A file laid beside the document's primary one. </summary>
public sealed class ClerkAttachmentSave
{
    public string OriginalFileName { get; init; } = string.Empty;
    public byte[] FileData { get; init; } = Array.Empty<byte>();
    public string Role { get; init; } = "supporting";
    public string? Label { get; init; }
    public int SortOrder { get; init; }
}

/// <summary>
/// One file of a filing, the primary record or one beside it, described without its bytes.
/// </summary>
public sealed class ClerkDocumentPart
{
    public int DocumentId { get; init; }
    public int AttachmentId { get; init; }
    public string FileName { get; init; } = string.Empty;
    public string Role { get; init; } = string.Empty;
    public string Label { get; init; } = string.Empty;
    public string MimeType { get; init; } = string.Empty;
    public long Size { get; init; }
}
