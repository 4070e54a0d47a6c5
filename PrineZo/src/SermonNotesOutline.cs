/*
 * Turns a sermon-notes email body into a structured outline, and writes that outline back out as
 * labeled email text. Parse first flattens the HTML and puts every recognized label on its own
 * line through NormalizeBody. It then walks the lines: TryReadLabel sorts a labeled line into a
 * kind code plus numbers, ApplyField stores its value, and an unlabeled line is added to the field
 * of the last label seen. After the walk, numbered items are sorted, empty ones dropped and the
 * rest renumbered from 1; then format, service type and date are settled. ToEmailBody reverses
 * this, writing one label per line with the same label wording.
 */
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// Converts a prepared-sermon email into a single-date slide outline.
///
/// The email form already communicates the leader's hierarchy; this parser only
/// deserializes visible labels. It never repairs, rewrites, shortens, or fills
/// the message content.
/// </summary>
public sealed class SermonNotesOutline
{
    public const string UnreadableServiceDateMessage = "Date of Service is not a valid date. Nothing was created.";

    public string Title { get; set; } = string.Empty;
    public string Scripture { get; set; } = string.Empty;
    /// <summary>
    /// Raw text of the date label. Parse cuts it down to just the recognized date when more text
    /// followed it. ServiceDate holds the parsed day, or stays null when the text is not a readable
    /// date.
    /// </summary>
    public string DateText { get; set; } = string.Empty;
    public DateTime? ServiceDate { get; set; }
    public string Speaker { get; set; } = string.Empty;
    /// <summary>
    /// Starts as the first entry of ServiceTypes; Parse always overwrites it with an explicit,
    /// inferred or normalized value.
    /// </summary>
    public string ServiceType { get; set; } = ServiceTypes[0];
    public SermonFormat Format { get; set; } = SermonFormat.Points;
    public string Conclusion { get; set; } = string.Empty;
    /// <summary>
    /// Set from a Format Name label or from a 'custom:' prefix on Sermon Format. ApplyCustomFormat
    /// empties it again unless the Sermon Format value itself asks for a custom format.
    /// </summary>
    public string CustomFormatKey { get; set; } = string.Empty;
    public bool UsesCustomFormat => CustomFormatKey.Length > 0;
    /// <summary>
    /// Answers for custom-format sections, found by case-insensitive key and number; cleared
    /// whenever the outline ends up on a built-in format.
    /// </summary>
    public List<SermonSectionAnswer> CustomSections { get; } = new();
    public string Invitation { get; set; } = string.Empty;
    public List<SermonPassage> Passages { get; } = new();
    public List<SermonScene> Scenes { get; } = new();
    public string Lesson { get; set; } = string.Empty;
    public string Theme { get; set; } = string.Empty;
    public List<SermonTopicalPassage> TopicalPassages { get; } = new();
    public string Summary { get; set; } = string.Empty;
    public string SeriesName { get; set; } = string.Empty;
    public string SeriesLook { get; set; } = string.Empty;
    public string SeriesTitleGraphic { get; set; } = string.Empty;
    public string LastWeekRecap { get; set; } = string.Empty;
    public string ThisMessage { get; set; } = string.Empty;
    public List<SermonDevotionalSlide> DevotionalSlides { get; } = new();
    /// <summary>
    /// After Parse, the points, passages, scenes, topical passages and slides lists hold only
    /// entries with content, numbered from 1 in the order their labels were numbered.
    /// </summary>
    public List<SermonPoint> Points { get; } = new();

    /// <summary>
    /// Anchored at line start, so labels are recognized only once NormalizeBody has put each one on
    /// its own line; group 1 is the point number, group 2 the text, and the colon is optional.
    /// </summary>
    private static readonly Regex MajorPointLine = new(
        @"^Major Bullet Point\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    private static readonly Regex VerseLine = new(
        @"^Verse number\(s\) for Major Bullet Point\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    /// <summary>
    /// Group 1 is the minor number and group 2 the major point it belongs to.
    /// </summary>
    private static readonly Regex MinorPointLine = new(
        @"^Minor Point\s+(\d+)\s+for Major Point\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    /// <summary>
    /// 'Major Ending Point' and 'Conclusion' both feed the same ending field; the colon is
    /// optional, so a line that merely starts with 'Conclusion' also matches.
    /// </summary>
    private static readonly Regex EndingLine = new(
        @"^(?:Major Ending Point|Conclusion)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    private static readonly Regex PassageLine = new(
        @"^Passage\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    private static readonly Regex ExplanationLine = new(
        @"^Explanation\s+for\s+Passage\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    private static readonly Regex CrossReferenceLine = new(
        @"^Cross-reference\s+for\s+Passage\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    private static readonly Regex SceneLine = new(
        @"^Scene\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    private static readonly Regex PictureLine = new(
        @"^Picture\s+for\s+Scene\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    private static readonly Regex TopicalPassageLine = new(
        @"^Topical\s+Passage\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    private static readonly Regex TopicalNoteLine = new(
        @"^Note\s+for\s+Topical\s+Passage\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    private static readonly Regex DevotionalSlideLine = new(
        @"^Devotional\s+Slide\s+(\d+)\s*:?\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    /// <summary>
    /// Unlike the other numbered labels, the colon is required here; group 1 is the section key
    /// (letters, digits and hyphens) and group 2 its number.
    /// </summary>
    private static readonly Regex FormatSectionLine = new(
        @"^Format Section\s+([A-Za-z0-9-]+)\s+(\d+)\s*:\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    private static readonly Regex FormatPictureLine = new(
        @"^Picture for Format Section\s+([A-Za-z0-9-]+)\s+(\d+)\s*:\s*(.*)$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    /// <summary>
    /// Finds a label anywhere in a line so SeparateFieldLabels can move it onto a new line. The
    /// lookbehind stops a match inside a longer word, and numbered labels end at a lookahead.
    /// Regex.Replace never rescans inside a match it already made. So 'Passage 1' inside
    /// 'Explanation for Passage 1' stays part of the longer label and is not split off.
    /// </summary>
    private static readonly Regex FieldLabel = new(
        @"(?<![A-Za-z0-9])(?:Picture\s+for\s+Format\s+Section\s+[A-Za-z0-9-]+\s+\d+\s*:|Format\s+Section\s+[A-Za-z0-9-]+\s+\d+\s*:|Format\s+Name\s*:|Verse\s+number\(s\)\s+for\s+Major\s+Bullet\s+Point\s+\d+(?![A-Za-z0-9])|Minor\s+Point\s+\d+\s+for\s+Major\s+Point\s+\d+(?![A-Za-z0-9])|Major\s+Bullet\s+Point\s+\d+(?![A-Za-z0-9])|Major\s+Ending\s+Point(?![A-Za-z0-9])|Cross-reference\s+for\s+Passage\s+\d+(?![A-Za-z0-9])|Explanation\s+for\s+Passage\s+\d+(?![A-Za-z0-9])|Picture\s+for\s+Scene\s+\d+(?![A-Za-z0-9])|Note\s+for\s+Topical\s+Passage\s+\d+(?![A-Za-z0-9])|Topical\s+Passage\s+\d+(?![A-Za-z0-9])|Devotional\s+Slide\s+\d+(?![A-Za-z0-9])|Passage\s+\d+(?![A-Za-z0-9])|Scene\s+\d+(?![A-Za-z0-9])|Sermon\s+Format\s*:|Series\s+Title\s+Graphic\s*:|Series\s+Look\s*:|Series\s+Name\s*:|Last\s+Week\s+Recap\s*:|This\s+Message\s*:|Scripture\s+Reference\(s\)(?![A-Za-z0-9])|Date\s+of\s+Service(?![A-Za-z0-9])|Service\s+Date(?![A-Za-z0-9])|Sermon\s+Title(?![A-Za-z0-9])|Speakers\s+Full\s+Name(?![A-Za-z0-9])|Speaker(?:'|’)s\s+Full\s+Name(?![A-Za-z0-9])|Speaker\s+Name(?![A-Za-z0-9])|Service\s+Type(?![A-Za-z0-9])|Title\s*:|Scripture\s*:|Speaker\s*:|Conclusion\s*:|Invitation\s*:|Lesson\s*:|Theme\s*:|Summary\s*:)",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    /// <summary>
    /// Finds a date at the start of text that goes on past it. It takes an optional weekday and
    /// comma, then a year-first or month-first numeric form using - or /, or a word followed by a
    /// day and a four-digit year. The word branch accepts any letters, so TryParseDateToken still
    /// decides whether the word is a month.
    /// </summary>
    private static readonly Regex LeadingDate = new(
        @"^(?:(?:Sunday|Monday|Tuesday|Wednesday|Thursday|Friday|Saturday),?\s+)?(?:\d{4}[-/]\d{1,2}[-/]\d{1,2}|\d{1,2}[-/]\d{1,2}[-/]\d{2,4}|[A-Za-z]+\.?\s+\d{1,2},?\s+\d{4})",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
    /// <summary>
    /// Tried with exact parsing before any culture-dependent fallback. Every numeric form here is
    /// year-first or month-first, so a slashed date whose first two parts are both 12 or less is
    /// read month-first.
    /// </summary>
    private static readonly string[] DateFormats =
    {
        "yyyy-MM-dd", "yyyy-M-d", "yyyy/MM/dd", "yyyy/M/d",
        "M/d/yyyy", "MM/dd/yyyy", "M/d/yy", "MM/dd/yy",
        "M-d-yyyy", "MM-dd-yyyy", "M-d-yy", "MM-dd-yy",
        "MMMM d, yyyy", "MMMM dd, yyyy", "MMM d, yyyy", "MMM dd, yyyy",
        "MMMM d yyyy", "MMMM dd yyyy", "MMM d yyyy", "MMM dd yyyy",
        "dddd, MMMM d, yyyy", "dddd, MMMM dd, yyyy"
    };

    /// <summary>
    /// Other code in this class relies on this order by index: 0 is the default, and 1 and 2 are
    /// what NormalizeServiceType and InferServiceType return for the two named phrases.
    /// </summary>
    public static readonly string[] ServiceTypes =
    {
        "Morning Worship Service",
        "Evening Revival",
        "Special Service"
    };

    /// <summary>Defaults to the next Sunday while preserving today for Sunday.</summary>
    public static DateTime DefaultServiceDate(DateTime today)
    {
        // Adding 7 keeps the difference non-negative before the modulo. A Wednesday gives (0 - 3 +
        // 7) % 7 = 4 days ahead; a Sunday gives (0 - 0 + 7) % 7 = 0, so the same day is returned.
        var daysUntilSunday = ((int)DayOfWeek.Sunday - (int)today.DayOfWeek + 7) % 7;
        // Date drops the time of day, so the result is midnight of that Sunday.
        return today.Date.AddDays(daysUntilSunday);
    }

    public static bool SubjectIsSermon(string? subject)
    {
        if (string.IsNullOrWhiteSpace(subject))
            return false;

        // Every phrase here contains 'Sermon', so the result is true exactly when the subject
        // contains that word in any letter case.
        return subject.Contains("Sermon Notes message from", StringComparison.OrdinalIgnoreCase)
            || subject.Contains("[PrineZo Sermon]", StringComparison.OrdinalIgnoreCase)
            || subject.Contains("[LorleVel Sermon]", StringComparison.OrdinalIgnoreCase)
            || subject.Contains("Sermon", StringComparison.OrdinalIgnoreCase);
    }

    public static string NormalizeServiceType(string? value)
    {
        // Null becomes empty, which falls through to the default.
        var trimmed = (value ?? string.Empty).Trim();
        foreach (var type in ServiceTypes)
        {
            // An exact case-insensitive match returns the canonical spelling from the list.
            if (trimmed.Equals(type, StringComparison.OrdinalIgnoreCase))
                return type;
        }
        // Otherwise a contained phrase is enough, with Evening Revival checked before Special
        // Service. Anything else, including empty text, maps to the first service type.
        if (trimmed.Contains("Evening Revival", StringComparison.OrdinalIgnoreCase))
            return ServiceTypes[1];
        if (trimmed.Contains("Special Service", StringComparison.OrdinalIgnoreCase))
            return ServiceTypes[2];
        return ServiceTypes[0];
    }

    /// <summary>Removes email HTML while preserving the literal form labels and one label per line.</summary>
    public static string NormalizeBody(string? body)
    {
        var text = body ?? string.Empty;
        // Line-breaking tags become newlines before the remaining tags are removed, so form fields
        // that sat in separate rows or paragraphs stay on separate lines.
        text = Regex.Replace(text, @"<\s*br\b[^>]*>", "\n", RegexOptions.IgnoreCase);
        text = Regex.Replace(text, @"</\s*(p|div|tr|li|td|th|h[1-6])\s*>", "\n", RegexOptions.IgnoreCase);
        // Other tags become a space rather than nothing, so words on either side of inline markup
        // don't run together.
        text = Regex.Replace(text, "<[^>]+>", " ");
        // Decoding runs after tag removal, so an encoded angle bracket in the content becomes a
        // literal character instead of being stripped as a tag.
        text = WebUtility.HtmlDecode(text);
        // A non-breaking space from the decoded &nbsp; is turned into an ordinary space so the \s
        // label patterns and Trim behave the same way on it.
        text = text.Replace('\u00A0', ' ');
        // CRLF is replaced before a lone CR, so a Windows line ending becomes one newline, not
        // two.
        text = text.Replace("\r\n", "\n").Replace('\r', '\n');
        // Labels that still share a line once the HTML is gone are split apart here.
        return SeparateFieldLabels(text);
    }

    /// <summary>Accepts an exact date or a date beginning the notes body, even when text follows it.</summary>
    public static bool TryReadServiceDate(string? text, out DateTime serviceDate)
    {
        // Uses the same token reader as Parse but ignores which part of the text was recognized.
        if (!TryReadServiceDateToken(text, out var parsed, out _))
        {
            serviceDate = default;
            return false;
        }
        // The time of day is dropped, so callers get only the calendar day.
        serviceDate = parsed.Date;
        return true;
    }

    public static SermonNotesOutline Parse(string? body)
    {
        var outline = new SermonNotesOutline();
        // Null or whitespace-only input yields an empty outline with the default service type and
        // a null ServiceDate.
        if (string.IsNullOrWhiteSpace(body))
        {
            outline.ServiceType = ServiceTypes[0];
            return outline;
        }

        var plain = NormalizeBody(body);
        // Service type and format are gathered as raw text during the walk and interpreted only
        // after all lines are read, so their continuation lines are included.
        string? explicitType = null;
        string? explicitFormat = null;
        // The last label seen, with its numbers, tells where an unlabeled continuation line
        // belongs. It stays null until the first label, so text before any label is dropped.
        string? currentLabel = null;
        var currentMajor = 0;
        var currentMinor = 0;
        // Numbered items go into these working lists first, keyed by the number written in the
        // label, and are copied to the outline only after filtering and renumbering.
        var points = new List<SermonPoint>();
        var passages = new List<SermonPassage>();
        var scenes = new List<SermonScene>();
        var topicalPassages = new List<SermonTopicalPassage>();
        var slides = new List<SermonDevotionalSlide>();

        foreach (var rawLine in plain.Split('\n'))
        {
            // Labels are matched against the line after PrintedListText.StripLeadingMarker. A line
            // left empty is skipped without ending the current field.
            var line = PrintedListText.StripLeadingMarker(rawLine);
            if (line.Length == 0)
                continue;

            // A labeled line replaces its field's value (append: false), so a label repeated later
            // wins over the earlier one; it then becomes the target for the continuation lines
            // that follow.
            if (TryReadLabel(line, out var kind, out var major, out var minor, out var value))
            {
                ApplyField(outline, points, passages, scenes, topicalPassages, slides,
                    kind, major, minor, value, append: false, ref explicitType, ref explicitFormat);
                currentLabel = kind;
                currentMajor = major;
                currentMinor = minor;
                continue;
            }

            // A non-label line containing 'Sermon Note' is dropped rather than added to the
            // current field.
            if (line.Contains("Sermon Note", StringComparison.OrdinalIgnoreCase))
                continue;

            if (currentLabel != null)
            {
                // Any other line is joined to the last label's field with a single space.
                ApplyField(outline, points, passages, scenes, topicalPassages, slides,
                    currentLabel, currentMajor, currentMinor, line, append: true,
                    ref explicitType, ref explicitFormat);
            }
        }

        // Sorting by label number puts points in written order even when their labels arrived out
        // of order, for example 3, 1, 2.
        points.Sort((left, right) => left.Number.CompareTo(right.Number));
        foreach (var point in points)
        {
            // Blank sub-points are removed first, so they neither count as content nor take a
            // number.
            point.SubPoints.RemoveAll(sub => string.IsNullOrWhiteSpace(sub.Text));
            if (PointHasContent(point))
            {
                // Points are renumbered by position among the kept points. If labels 1, 2 and 4
                // exist and point 2 is empty, point 4 becomes 2.
                point.Number = outline.Points.Count + 1;
                // Sub-points are sorted by their written number, then renumbered 1 to n the same
                // way.
                point.SubPoints.Sort((left, right) => left.Number.CompareTo(right.Number));
                for (var i = 0; i < point.SubPoints.Count; i++)
                    point.SubPoints[i].Number = i + 1;
                outline.Points.Add(point);
            }
        }

        // Each Keep method sorts, drops empty entries and renumbers its list the same way points
        // were handled.
        KeepPassages(outline, passages);
        KeepScenes(outline, scenes);
        KeepTopical(outline, topicalPassages);
        KeepSlides(outline, slides);
        // Runs after all lines are read, so the Sermon Format and Format Name values are both
        // complete.
        ApplyCustomFormat(outline, explicitFormat);

        // An explicit Service Type label wins; without one, the whole normalized body is searched
        // for a service-type phrase.
        outline.ServiceType = string.IsNullOrWhiteSpace(explicitType)
            ? InferServiceType(plain)
            : NormalizeServiceType(explicitType);
        // A DateText that is not a readable date is kept as written, and ServiceDate stays null.
        if (TryReadServiceDateToken(outline.DateText, out var serviceDate, out var serviceDateToken))
        {
            outline.ServiceDate = serviceDate.Date;
            var cleanOriginal = outline.DateText.Trim();
            // When the date was found only at the start of longer text, DateText is cut down to
            // the date itself. For example, '<month> <day>, <year> at 10am' keeps just '<month>
            // <day>, <year>'.
            if (serviceDateToken.Length > 0 && serviceDateToken.Length < cleanOriginal.Length)
                outline.DateText = serviceDateToken;
        }
        return outline;
    }

    private static void ApplyCustomFormat(SermonNotesOutline outline, string? explicitFormat)
    {
        // Null format text is treated as empty.
        var token = (explicitFormat ?? string.Empty).Trim();
        // A 'custom:' prefix carries its key inline and overrides any Format Name. An empty key
        // after the prefix leaves the Format Name value in place.
        if (token.StartsWith("custom:", StringComparison.OrdinalIgnoreCase))
        {
            var key = token["custom:".Length..].Trim();
            if (key.Length > 0)
                outline.CustomFormatKey = key;
        }
        // The outline stays custom only when a key exists and the Sermon Format value itself is
        // 'Custom' or starts with 'custom:'. A Format Name label alone, with Sermon Format
        // 'Points' for instance, does not make it custom.
        var unqualifiedCustom = outline.CustomFormatKey.Length > 0
            && (token.Equals("Custom", StringComparison.OrdinalIgnoreCase)
                || token.StartsWith("custom:", StringComparison.OrdinalIgnoreCase));
        if (!unqualifiedCustom)
        {
            // Leaving custom clears both the key and any section answers gathered during the walk,
            // so UsesCustomFormat is false for built-in formats.
            outline.CustomFormatKey = string.Empty;
            outline.CustomSections.Clear();
            outline.Format = SermonFormatInfo.Parse(explicitFormat);
            return;
        }
        // A custom outline still gets a defined built-in Format, Points.
        outline.Format = SermonFormat.Points;
    }

    private static void StoreSectionText(SermonNotesOutline outline, string key, int number, string value, bool append)
    {
        // A section number of 0 or below, or an empty key, is ignored.
        if (number <= 0 || key.Length == 0)
            return;
        var answer = FindSection(outline, key, number);
        // A new label replaces the text; a continuation line is added after a space.
        answer.Text = append ? JoinField(answer.Text, value, append: true) : value;
    }

    private static void StoreSectionPicture(SermonNotesOutline outline, string key, int number, string value, bool append)
    {
        if (number <= 0 || key.Length == 0)
            return;
        var answer = FindSection(outline, key, number);
        // Continuation text only extends the picture title; the media id read from the first line
        // is kept.
        if (append)
        {
            answer.PictureTitle = JoinField(answer.PictureTitle, value, append: true);
            return;
        }
        // The first line of a picture value is split by SermonScenePicture.Read into a media id
        // and a title.
        SermonScenePicture.Read(value, out var mediaId, out var title);
        answer.MediaId = mediaId;
        answer.PictureTitle = title;
    }

    private static SermonSectionAnswer FindSection(SermonNotesOutline outline, string key, int number)
    {
        // Finds an answer by number and case-insensitive key, or creates and adds one, so text and
        // picture labels for the same section share one answer.
        foreach (var existing in outline.CustomSections)
        {
            if (existing.Number == number && existing.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                return existing;
        }
        var answer = new SermonSectionAnswer { Key = key, Number = number };
        outline.CustomSections.Add(answer);
        return answer;
    }

    private static bool TryReadLabel(string line, out string kind, out int major, out int minor, out string value)
    {
        kind = string.Empty;
        major = 0;
        minor = 0;
        value = string.Empty;

        // Checks run from the most specific label to the least. TryValue accepts a label with or
        // without a colon, so 'Scripture Reference(s)' must be tried before 'Scripture'. Otherwise
        // 'Scripture' would match that line and keep 'Reference(s): ...' as the value.
        if (TryValue(line, "Sermon Title", out value) || TryValue(line, "Title", out value))
        {
            kind = "title";
            return true;
        }
        if (TryValue(line, "Scripture Reference(s)", out value) || TryValue(line, "Scripture", out value))
        {
            kind = "scripture";
            return true;
        }
        if (TryValue(line, "Date of Service", out value) || TryValue(line, "Service Date", out value))
        {
            kind = "date";
            return true;
        }
        if (TrySpeaker(line, out value))
        {
            kind = "speaker";
            return true;
        }
        if (TryValue(line, "Service Type", out value))
        {
            kind = "type";
            return true;
        }

        // Numbered labels use anchored regexes. For passages, scenes, topical passages, slides and
        // sections, the number goes into major and carries that item's own number rather than a
        // point number.
        var match = VerseLine.Match(line);
        if (match.Success)
        {
            kind = "verse";
            major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            value = match.Groups[2].Value.Trim();
            return true;
        }

        match = MajorPointLine.Match(line);
        if (match.Success)
        {
            kind = "point";
            major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            value = match.Groups[2].Value.Trim();
            return true;
        }

        match = MinorPointLine.Match(line);
        if (match.Success)
        {
            kind = "minor";
            // The minor number comes from group 1 and its owning major point from group 2.
            minor = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            major = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            value = match.Groups[3].Value.Trim();
            return true;
        }

        match = EndingLine.Match(line);
        if (match.Success)
        {
            kind = "ending";
            value = match.Groups[1].Value.Trim();
            return true;
        }

        // From here on, plain labels go through TryLabeled, which requires a colon. So words such
        // as 'Theme' or 'Summary' at the start of ordinary text are not taken as labels.
        if (TryLabeled(line, "Sermon Format", out value))
        {
            kind = "format";
            return true;
        }

        if (TryLabeled(line, "Format Name", out value))
        {
            kind = "formatname";
            return true;
        }

        match = FormatPictureLine.Match(line);
        if (match.Success)
        {
            // The section key is lowercased and packed into the kind after a '|' separator;
            // ApplyField splits it back off by prefix.
            kind = "sectionpic|" + match.Groups[1].Value.ToLowerInvariant();
            major = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            value = match.Groups[3].Value.Trim();
            return true;
        }

        match = FormatSectionLine.Match(line);
        if (match.Success)
        {
            kind = "section|" + match.Groups[1].Value.ToLowerInvariant();
            major = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            value = match.Groups[3].Value.Trim();
            return true;
        }

        match = ExplanationLine.Match(line);
        if (match.Success)
        {
            kind = "explanation";
            major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            value = match.Groups[2].Value.Trim();
            return true;
        }

        match = CrossReferenceLine.Match(line);
        if (match.Success)
        {
            kind = "cross";
            major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            value = match.Groups[2].Value.Trim();
            return true;
        }

        match = PassageLine.Match(line);
        if (match.Success)
        {
            kind = "passage";
            major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            value = match.Groups[2].Value.Trim();
            return true;
        }

        match = PictureLine.Match(line);
        if (match.Success)
        {
            kind = "picture";
            major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            value = match.Groups[2].Value.Trim();
            return true;
        }

        match = SceneLine.Match(line);
        if (match.Success)
        {
            kind = "scene";
            major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            value = match.Groups[2].Value.Trim();
            return true;
        }

        match = TopicalNoteLine.Match(line);
        if (match.Success)
        {
            kind = "topicalnote";
            major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            value = match.Groups[2].Value.Trim();
            return true;
        }
        match = TopicalPassageLine.Match(line);
        if (match.Success)
        {
            kind = "topical";
            major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            value = match.Groups[2].Value.Trim();
            return true;
        }
        match = DevotionalSlideLine.Match(line);
        if (match.Success)
        {
            kind = "slide";
            major = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            value = match.Groups[2].Value.Trim();
            return true;
        }
        if (TryLabeled(line, "Series Title Graphic", out value))
        {
            kind = "graphic";
            return true;
        }
        if (TryLabeled(line, "Series Look", out value))
        {
            kind = "look";
            return true;
        }
        if (TryLabeled(line, "Series Name", out value))
        {
            kind = "series";
            return true;
        }
        if (TryLabeled(line, "Last Week Recap", out value))
        {
            kind = "recap";
            return true;
        }
        if (TryLabeled(line, "This Message", out value))
        {
            kind = "message";
            return true;
        }

        if (TryLabeled(line, "Invitation", out value))
        {
            kind = "invitation";
            return true;
        }
        if (TryLabeled(line, "Lesson", out value))
        {
            kind = "lesson";
            return true;
        }
        if (TryLabeled(line, "Theme", out value))
        {
            kind = "theme";
            return true;
        }
        if (TryLabeled(line, "Summary", out value))
        {
            kind = "summary";
            return true;
        }

        // With no recognized label, Parse treats the line as a continuation.
        return false;
    }

    private static void ApplyField(
        SermonNotesOutline outline,
        List<SermonPoint> points,
        List<SermonPassage> passages,
        List<SermonScene> scenes,
        List<SermonTopicalPassage> topicalPassages,
        List<SermonDevotionalSlide> slides,
        string kind,
        int major,
        int minor,
        string value,
        bool append,
        ref string? explicitType,
        ref string? explicitFormat)
    {
        // Section kinds carry their key after the '|' and are routed before the switch, because
        // the switch only handles fixed kind strings.
        if (kind.StartsWith("sectionpic|", StringComparison.Ordinal))
        {
            StoreSectionPicture(outline, kind["sectionpic|".Length..], major, value, append);
            return;
        }
        if (kind.StartsWith("section|", StringComparison.Ordinal))
        {
            StoreSectionText(outline, kind["section|".Length..], major, value, append);
            return;
        }
        // Each case finds or creates its target and calls JoinField with the append flag, so one
        // code path serves both a label line and its continuation lines. An unknown kind matches
        // no case and changes nothing.
        switch (kind)
        {
            case "title":
                outline.Title = JoinField(outline.Title, value, append);
                break;
            case "scripture":
                outline.Scripture = JoinField(outline.Scripture, value, append);
                break;
            case "date":
                outline.DateText = JoinField(outline.DateText, value, append);
                break;
            case "speaker":
                outline.Speaker = JoinField(outline.Speaker, value, append);
                break;
            case "type":
                // Service type and format are kept in the caller's locals through ref parameters
                // instead of on the outline, because both are interpreted only after parsing ends.
                explicitType = JoinField(explicitType, value, append);
                break;
            case "format":
                explicitFormat = JoinField(explicitFormat, value, append);
                break;
            case "formatname":
                // Format Name writes straight to CustomFormatKey; ApplyCustomFormat decides later
                // whether it is kept.
                outline.CustomFormatKey = JoinField(outline.CustomFormatKey, value, append).Trim();
                break;
            case "invitation":
                outline.Invitation = JoinField(outline.Invitation, value, append);
                break;
            case "lesson":
                outline.Lesson = JoinField(outline.Lesson, value, append);
                break;
            case "theme":
                outline.Theme = JoinField(outline.Theme, value, append);
                break;
            case "summary":
                outline.Summary = JoinField(outline.Summary, value, append);
                break;
            case "series":
                outline.SeriesName = JoinField(outline.SeriesName, value, append);
                break;
            case "look":
                outline.SeriesLook = JoinField(outline.SeriesLook, value, append);
                break;
            case "graphic":
                outline.SeriesTitleGraphic = JoinField(outline.SeriesTitleGraphic, value, append);
                break;
            case "recap":
                outline.LastWeekRecap = JoinField(outline.LastWeekRecap, value, append);
                break;
            case "message":
                outline.ThisMessage = JoinField(outline.ThisMessage, value, append);
                break;
            case "passage":
                var passage = FindPassage(passages, major);
                passage.Reference = JoinField(passage.Reference, value, append);
                break;
            case "explanation":
                var explanation = FindPassage(passages, major);
                explanation.Explanation = JoinField(explanation.Explanation, value, append);
                break;
            case "cross":
                var cross = FindPassage(passages, major);
                cross.CrossReference = JoinField(cross.CrossReference, value, append);
                break;
            case "scene":
                var scene = FindScene(scenes, major);
                scene.Text = JoinField(scene.Text, value, append);
                break;
            case "picture":
                var picture = FindScene(scenes, major);
                // Picture text is merged through its stored form. The current media id and title
                // are serialized with SermonScenePicture.Store, the new line is joined on, and
                // Read splits the result again. For a new label, the join returns only the new
                // value.
                var stored = JoinField(SermonScenePicture.Store(picture.MediaId, picture.PictureTitle), value, append);
                SermonScenePicture.Read(stored, out var pictureId, out var pictureTitle);
                picture.MediaId = pictureId;
                picture.PictureTitle = pictureTitle;
                break;
            case "topical":
                var passagePoint = FindTopical(topicalPassages, major);
                passagePoint.Reference = JoinField(passagePoint.Reference, value, append);
                break;
            case "topicalnote":
                var notePoint = FindTopical(topicalPassages, major);
                notePoint.Note = JoinField(notePoint.Note, value, append);
                break;
            case "slide":
                var slide = FindSlide(slides, major);
                slide.Text = JoinField(slide.Text, value, append);
                break;
            case "point":
                // A point, verse or minor label for a number not yet seen creates that point. So a
                // verse or minor point written before its major bullet still lands on it.
                var point = FindPoint(points, major);
                // Point text also passes through StripLeadingMarker, as do minor-point and ending
                // text.
                point.Text = JoinField(point.Text, PrintedListText.StripLeadingMarker(value), append);
                break;
            case "verse":
                var pointWithVerse = FindPoint(points, major);
                pointWithVerse.Verse = JoinField(pointWithVerse.Verse, value, append);
                break;
            case "minor":
                var parent = FindPoint(points, major);
                SermonSubPoint? sub = null;
                // Sub-points are matched by their written minor number within the parent.
                foreach (var candidate in parent.SubPoints)
                {
                    if (candidate.Number == minor)
                    {
                        sub = candidate;
                        break;
                    }
                }
                if (sub == null)
                {
                    sub = new SermonSubPoint { Number = minor };
                    parent.SubPoints.Add(sub);
                }
                sub.Text = JoinField(sub.Text, PrintedListText.StripLeadingMarker(value), append);
                break;
            case "ending":
                outline.Conclusion = JoinField(outline.Conclusion,
                    PrintedListText.StripLeadingMarker(value), append);
                break;
        }
    }

    /// <summary>
    /// With append false, the trimmed addition replaces the field. With append true, the two
    /// trimmed parts are joined by one space and an empty side is skipped: 'Grace' plus 'abounds'
    /// gives 'Grace abounds', and 'Grace' plus '' stays 'Grace'.
    /// </summary>
    private static string JoinField(string? current, string? addition, bool append)
    {
        var cleanAddition = (addition ?? string.Empty).Trim();
        if (!append)
            return cleanAddition;
        var cleanCurrent = (current ?? string.Empty).Trim();
        if (cleanCurrent.Length == 0)
            return cleanAddition;
        if (cleanAddition.Length == 0)
            return cleanCurrent;
        return cleanCurrent + " " + cleanAddition;
    }

    private static bool TrySpeaker(string line, out string speaker)
    {
        // TryValue accepts 'Speaker' followed by a space or apostrophe, so the longer labels are
        // tried first; otherwise 'Speaker Name: x' would yield 'Name: x'. Its letter check already
        // keeps 'Speaker' from matching 'Speakers Full Name'.
        string[] labels = { "Speaker Name", "Speakers Full Name", "Speaker's Full Name", "Speaker" };
        foreach (var label in labels)
        {
            if (TryValue(line, label, out speaker))
                return true;
        }
        speaker = string.Empty;
        return false;
    }

    /// <summary>
    /// Like TryValue, but the colon is required: the name must be followed, after optional spaces,
    /// by ':'. Surrounding quotes are trimmed from the value, so 'Theme: "Hope"' gives Hope.
    /// </summary>
    private static bool TryLabeled(string line, string name, out string value)
    {
        value = string.Empty;
        if (line.Length < name.Length || !line.StartsWith(name, StringComparison.OrdinalIgnoreCase))
            return false;
        // A letter or digit right after the name means a longer word, as in 'Themes:', which is
        // rejected.
        if (line.Length > name.Length && char.IsLetterOrDigit(line[name.Length]))
            return false;
        var rest = line[name.Length..].TrimStart();
        if (!rest.StartsWith(":", StringComparison.Ordinal))
            return false;
        value = rest[1..].Trim().Trim('"', '\'');
        return true;
    }

    private static bool TryValue(string line, string name, out string value)
    {
        value = string.Empty;
        if (line.Length < name.Length ||
            !line.StartsWith(name, StringComparison.OrdinalIgnoreCase))
            return false;

        // Do not treat “Title” as the beginning of a different label.
        if (line.Length > name.Length && char.IsLetterOrDigit(line[name.Length]))
            return false;

        // The colon is optional here, so 'Sermon Title Hope' yields 'Hope' just as 'Sermon Title:
        // Hope' does.
        var rest = line[name.Length..].TrimStart();
        if (rest.StartsWith(":", StringComparison.Ordinal))
            rest = rest[1..].TrimStart();
        // Double and single quotes at either end are removed from the value.
        value = rest.Trim().Trim('"', '\'');
        return true;
    }

    private static string SeparateFieldLabels(string text)
    {
        // Inserts a newline before each label match unless it already starts the text or follows a
        // newline. The evaluator reads the original text, so a label that had a space before it
        // leaves that space at the end of the previous line.
        return FieldLabel.Replace(text, match =>
        {
            if (match.Index == 0)
                return match.Value;
            var prior = text[match.Index - 1];
            return prior == '\n' ? match.Value : "\n" + match.Value;
        });
    }

    /// <summary>
    /// Looks up an entry by its written number and creates and adds a new one if none matches. The
    /// four methods below follow the same pattern for their item types.
    /// </summary>
    private static SermonPoint FindPoint(List<SermonPoint> points, int number)
    {
        foreach (var point in points)
        {
            if (point.Number == number)
                return point;
        }
        var created = new SermonPoint { Number = number };
        points.Add(created);
        return created;
    }

    private static SermonPassage FindPassage(List<SermonPassage> passages, int number)
    {
        foreach (var passage in passages)
        {
            if (passage.Number == number)
                return passage;
        }
        var created = new SermonPassage { Number = number };
        passages.Add(created);
        return created;
    }

    private static SermonScene FindScene(List<SermonScene> scenes, int number)
    {
        foreach (var scene in scenes)
        {
            if (scene.Number == number)
                return scene;
        }
        var created = new SermonScene { Number = number };
        scenes.Add(created);
        return created;
    }

    private static SermonTopicalPassage FindTopical(List<SermonTopicalPassage> passages, int number)
    {
        foreach (var passage in passages)
        {
            if (passage.Number == number)
                return passage;
        }
        var created = new SermonTopicalPassage { Number = number };
        passages.Add(created);
        return created;
    }

    private static SermonDevotionalSlide FindSlide(List<SermonDevotionalSlide> slides, int number)
    {
        foreach (var slide in slides)
        {
            if (slide.Number == number)
                return slide;
        }
        var created = new SermonDevotionalSlide { Number = number };
        slides.Add(created);
        return created;
    }

    private static void KeepPassages(SermonNotesOutline outline, List<SermonPassage> passages)
    {
        passages.Sort((left, right) => left.Number.CompareTo(right.Number));
        foreach (var passage in passages)
        {
            // A passage is kept if any of its three parts has text; its Number becomes its
            // position among the kept passages.
            if (string.IsNullOrWhiteSpace(passage.Reference)
                && string.IsNullOrWhiteSpace(passage.Explanation)
                && string.IsNullOrWhiteSpace(passage.CrossReference))
                continue;
            passage.Number = outline.Passages.Count + 1;
            outline.Passages.Add(passage);
        }
    }

    private static void KeepScenes(SermonNotesOutline outline, List<SermonScene> scenes)
    {
        scenes.Sort((left, right) => left.Number.CompareTo(right.Number));
        foreach (var scene in scenes)
        {
            // A scene with only a picture still counts; a MediaId of zero or below is treated as
            // no media.
            if (string.IsNullOrWhiteSpace(scene.Text) && string.IsNullOrWhiteSpace(scene.PictureTitle)
                && scene.MediaId <= 0)
                continue;
            scene.Number = outline.Scenes.Count + 1;
            outline.Scenes.Add(scene);
        }
    }

    private static void KeepTopical(SermonNotesOutline outline, List<SermonTopicalPassage> passages)
    {
        passages.Sort((left, right) => left.Number.CompareTo(right.Number));
        foreach (var passage in passages)
        {
            if (string.IsNullOrWhiteSpace(passage.Reference) && string.IsNullOrWhiteSpace(passage.Note))
                continue;
            passage.Number = outline.TopicalPassages.Count + 1;
            outline.TopicalPassages.Add(passage);
        }
    }

    private static void KeepSlides(SermonNotesOutline outline, List<SermonDevotionalSlide> slides)
    {
        slides.Sort((left, right) => left.Number.CompareTo(right.Number));
        foreach (var slide in slides)
        {
            // Only the first five non-empty slides in written order are kept; later ones are
            // dropped.
            if (string.IsNullOrWhiteSpace(slide.Text) || outline.DevotionalSlides.Count >= 5)
                continue;
            slide.Number = outline.DevotionalSlides.Count + 1;
            outline.DevotionalSlides.Add(slide);
        }
    }

    private static string InferServiceType(string plain)
    {
        // Searches the whole normalized body, not just a label, so the phrase anywhere in the
        // notes sets the type; Evening Revival is checked first.
        if (plain.Contains("Evening Revival", StringComparison.OrdinalIgnoreCase))
            return ServiceTypes[1];
        if (plain.Contains("Special Service", StringComparison.OrdinalIgnoreCase))
            return ServiceTypes[2];
        return ServiceTypes[0];
    }

    private static bool TryReadServiceDateToken(string? text, out DateTime parsed, out string recognized)
    {
        parsed = default;
        recognized = string.Empty;
        var clean = (text ?? string.Empty).Trim();
        if (clean.Length == 0)
            return false;
        // The whole trimmed text is tried first. Only if that fails is a leading date looked for,
        // and then recognized holds just that prefix.
        if (TryParseDateToken(clean, out parsed))
        {
            recognized = clean;
            return true;
        }
        var match = LeadingDate.Match(clean);
        // A prefix that looks like a date but doesn't parse, such as a word that isn't a month,
        // fails the whole read.
        if (!match.Success || !TryParseDateToken(match.Value.Trim(), out parsed))
        {
            parsed = default;
            return false;
        }
        recognized = match.Value.Trim();
        return true;
    }

    private static bool TryParseDateToken(string token, out DateTime parsed)
    {
        // Every culture is tried with the exact formats before any culture gets the general
        // parser, so a listed format always takes precedence over culture-specific guessing.
        foreach (var culture in DateCultures())
        {
            if (DateTime.TryParseExact(token, DateFormats, culture, DateTimeStyles.AllowWhiteSpaces, out parsed))
                return true;
        }
        foreach (var culture in DateCultures())
        {
            // The general parser catches shapes not in DateFormats, using each culture in turn.
            if (DateTime.TryParse(token, culture, DateTimeStyles.AllowWhiteSpaces, out parsed))
                return true;
        }
        parsed = default;
        return false;
    }

    private static CultureInfo[] DateCultures()
    {
        // Invariant culture comes first, then the machine's current culture, then en-US when it is
        // available. The exception is swallowed, so a missing culture just shortens the list; the
        // current culture may repeat one of the others.
        var cultures = new List<CultureInfo> { CultureInfo.InvariantCulture, CultureInfo.CurrentCulture };
        try { cultures.Add(CultureInfo.GetCultureInfo("en-US")); }
        catch (CultureNotFoundException) { }
        return cultures.ToArray();
    }

    /// <summary>
    /// A point counts as having content if its text, its verse or any of its sub-points is
    /// non-blank, so a point with only a verse is kept.
    /// </summary>
    private static bool PointHasContent(SermonPoint point)
    {
        if (!string.IsNullOrWhiteSpace(point.Text) || !string.IsNullOrWhiteSpace(point.Verse))
            return true;
        foreach (var sub in point.SubPoints)
        {
            if (!string.IsNullOrWhiteSpace(sub.Text))
                return true;
        }
        return false;
    }

    /// <summary>Converts the parsed structure to the editable email shape.</summary>
    public string ToEmailBody()
    {
        var lines = new List<string>();
        // Lines are written in a fixed order, using the same label wording TryReadLabel
        // recognizes. The format line comes first; a custom outline writes 'custom:' plus its key
        // and repeats the key as Format Name.
        lines.Add("Sermon Format: " + (UsesCustomFormat
            ? "custom:" + CustomFormatKey
            : SermonFormatInfo.Token(Format)));
        if (UsesCustomFormat)
            lines.Add("Format Name: " + CustomFormatKey);
        AddLine(lines, "Sermon Title: ", Title);
        AddLine(lines, "Scripture Reference(s): ", Scripture);
        // With no DateText, a ServiceDate is written as month name, day and year in the current
        // culture. That matches the 'MMMM d, yyyy' entry of DateFormats, which Parse tries with
        // the current culture.
        var dateText = string.IsNullOrWhiteSpace(DateText)
            ? ServiceDate?.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture) ?? string.Empty
            : DateText;
        AddLine(lines, "Date of Service: ", dateText);
        AddLine(lines, "Speaker: ", Speaker);
        // The service type is written in its canonical spelling.
        if (!string.IsNullOrWhiteSpace(ServiceType))
            lines.Add("Service Type: " + NormalizeServiceType(ServiceType));

        // A custom outline writes only its section answers and returns, so points, passages and
        // the other built-in fields are not written for it.
        if (UsesCustomFormat)
        {
            foreach (var answer in CustomSections)
            {
                if (answer == null || answer.Key.Length == 0 || answer.Number <= 0)
                    continue;
                if (!string.IsNullOrWhiteSpace(answer.Text))
                    lines.Add("Format Section " + answer.Key + " "
                        + answer.Number.ToString(CultureInfo.InvariantCulture) + ": " + OneLine(answer.Text));
                // A section's picture line is written only when Store yields text.
                var custom = SermonScenePicture.Store(answer.MediaId, answer.PictureTitle);
                if (custom.Length > 0)
                    lines.Add("Picture for Format Section " + answer.Key + " "
                        + answer.Number.ToString(CultureInfo.InvariantCulture) + ": " + custom);
            }
            return string.Join("\r\n", lines);
        }

        // Indexes count only the items written, so skipped empty points leave no gaps in the
        // numbers.
        var index = 1;
        foreach (var point in Points)
        {
            if (!PointHasContent(point))
                continue;
            // Point text goes through OneLine so a multi-line value stays on its label's line. A
            // point kept only for its verse or sub-points is written with empty text.
            lines.Add("Major Bullet Point " + index + ": " + OneLine(point.Text));
            if (!string.IsNullOrWhiteSpace(point.Verse))
                lines.Add("Verse number(s) for Major Bullet Point " + index + ": " + OneLine(point.Verse));
            var minor = 1;
            foreach (var sub in point.SubPoints)
            {
                if (string.IsNullOrWhiteSpace(sub.Text))
                    continue;
                lines.Add("Minor Point " + minor + " for Major Point " + index + ": " + OneLine(sub.Text));
                minor++;
            }
            index++;
        }
        if (!string.IsNullOrWhiteSpace(Conclusion))
            lines.Add("Major Ending Point: " + OneLine(Conclusion));

        var passageIndex = 1;
        foreach (var passage in Passages)
        {
            if (string.IsNullOrWhiteSpace(passage.Reference) && string.IsNullOrWhiteSpace(passage.Explanation)
                && string.IsNullOrWhiteSpace(passage.CrossReference))
                continue;
            AddLine(lines, "Passage " + passageIndex + ": ", passage.Reference);
            AddLine(lines, "Explanation for Passage " + passageIndex + ": ", passage.Explanation);
            AddLine(lines, "Cross-reference for Passage " + passageIndex + ": ", passage.CrossReference);
            passageIndex++;
        }
        var sceneIndex = 1;
        foreach (var scene in Scenes)
        {
            if (string.IsNullOrWhiteSpace(scene.Text) && string.IsNullOrWhiteSpace(scene.PictureTitle)
                && scene.MediaId <= 0)
                continue;
            AddLine(lines, "Scene " + sceneIndex + ": ", scene.Text);
            var picture = SermonScenePicture.Store(scene.MediaId, scene.PictureTitle);
            if (picture.Length > 0)
                lines.Add("Picture for Scene " + sceneIndex + ": " + picture);
            sceneIndex++;
        }
        AddLine(lines, "Lesson: ", Lesson);
        AddLine(lines, "Theme: ", Theme);
        var passagePointIndex = 1;
        foreach (var passage in TopicalPassages)
        {
            if (string.IsNullOrWhiteSpace(passage.Reference) && string.IsNullOrWhiteSpace(passage.Note))
                continue;
            AddLine(lines, "Topical Passage " + passagePointIndex + ": ", passage.Reference);
            AddLine(lines, "Note for Topical Passage " + passagePointIndex + ": ", passage.Note);
            passagePointIndex++;
        }
        AddLine(lines, "Summary: ", Summary);
        AddLine(lines, "Series Name: ", SeriesName);
        AddLine(lines, "Series Look: ", SeriesLook);
        AddLine(lines, "Series Title Graphic: ", SeriesTitleGraphic);
        AddLine(lines, "Last Week Recap: ", LastWeekRecap);
        AddLine(lines, "This Message: ", ThisMessage);
        var slideIndex = 1;
        foreach (var slide in DevotionalSlides)
        {
            // Slides are capped at five, matching KeepSlides.
            if (string.IsNullOrWhiteSpace(slide.Text) || slideIndex > 5)
                continue;
            lines.Add("Devotional Slide " + slideIndex + ": " + OneLine(slide.Text));
            slideIndex++;
        }
        AddLine(lines, "Invitation: ", Invitation);
        // The email body uses CRLF line endings.
        return string.Join("\r\n", lines);
    }

    /// <summary>Copies the point texts, verses and sub-points into plain lists for slides.</summary>
    public void CopySlideLists(out List<string> points, out List<string> verses,
        out List<List<string>> subPoints)
    {
        points = new List<string>();
        verses = new List<string>();
        subPoints = new List<List<string>>();
        foreach (var point in Points)
        {
            // The three lists are parallel: entry i of each belongs to Points[i], and null text
            // becomes empty so every index is filled.
            points.Add(point.Text ?? string.Empty);
            verses.Add(point.Verse ?? string.Empty);
            subPoints.Add(point.SubPoints.Select(sub => sub.Text ?? string.Empty).ToList());
        }
    }

    private static void AddLine(List<string> lines, string label, string? value)
    {
        // A blank value produces no line, so absent fields are left out rather than written empty.
        if (string.IsNullOrWhiteSpace(value))
            return;
        lines.Add(label + OneLine(value));
    }

    private static string OneLine(string value)
    {
        // Every kind of line break becomes a space and the result is trimmed.
        var one = (value ?? string.Empty)
            .Replace("\r\n", " ")
            .Replace('\r', ' ')
            .Replace('\n', ' ')
            .Trim();
        return one;
    }
}
