using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using PrineZo.Media;

namespace PrineZo;

/// <summary>Picks the month a received Nursery Schedule is about and its Body out.</summary>
public static class NurseryEmailSchedule
    {
    private const int ReplyHeaderCharacterLimit = 240;
    private const int HeaderFieldCharacterLimit = 200;
    private const int BannerDashMinimum = 5;
    private const int BannerDashMaximum = 40;
    private const int DeviceSignatureLimit = 80;
    private const int MonthDayDigitsMinimum = 1;
    private const int MonthDayDigitsMaximum = 2;
    private const string MonthWords =
        "Jan(?:uary)?|Feb(?:ruary)?|Mar(?:ch)?|Apr(?:il)?|May|Jun(?:e)?|Jul(?:y)?|Aug(?:ust)?|" +
        "Sep(?:t|tember)?|Oct(?:ober)?|Nov(?:ember)?|Dec(?:ember)?";

    /// <summary>Without a received time only a subject that names the year can match.</summary>
    public static bool MatchesMonth(string? subject, DateTime deckDate) =>
        MatchesMonth(subject, deckDate, null);

    /// <summary>
    /// The subject must name the deck's month. A year in the subject must be the deck's year;
    /// without one, the message must have arrived between 45 days before the month starts
    /// and the month's end.
    /// </summary>
    public static bool MatchesMonth(string? subject, DateTime deckDate, DateTimeOffset? received)
    {
        // A subject that names the month is still rejected when it names a different year.
        if (!NamesMonth(subject, deckDate))
        {
            return false;
        }
        int? subjectYear = SubjectYear(subject);
        if (subjectYear != null)
        {
            return subjectYear.Value == deckDate.Year;
        }
        if (received is null)
        {
            return false;
        }
        DateTime start = new DateTime(deckDate.Year, deckDate.Month, 1);
        DateTime floor = start.AddDays(-45);
        DateTime end = start.AddMonths(1);
        // The received offset is dropped and only its local-clock date compared, so a message
        // counts for the whole day it was stamped; for a June deck the window is 17 April through
        // 30 June.
        DateTime when = received.Value.DateTime.Date;
        return when >= floor && when < end;
    }

    private static bool NamesMonth(string? subject, DateTime deckDate)
    {
        if (string.IsNullOrWhiteSpace(subject)
            || subject.IndexOf("Nursery Schedule", StringComparison.OrdinalIgnoreCase) < 0)
        {
            return false;
        }
        // An abbreviated month counts when a '.' or a space follows it.
        var month = deckDate.ToString("MMMM", CultureInfo.InvariantCulture);
        var abbrev = deckDate.ToString("MMM", CultureInfo.InvariantCulture);
        // The month must start a word with its capital, and the full name must also end one, so
        // "may" inside a longer word, or as the word "may" in another month's subject, does not count.
        string start = @"(?<![a-z])(?-i:" + month[0] + ")";
        return Regex.IsMatch(subject, start + month.Substring(1) + "(?![a-z])", RegexOptions.IgnoreCase)
            || Regex.IsMatch(subject, start + abbrev.Substring(1) + @"\.", RegexOptions.IgnoreCase)
            || Regex.IsMatch(subject, start + abbrev.Substring(1) + " ", RegexOptions.IgnoreCase);
    }

    private static int? SubjectYear(string? subject)
    {
        if (string.IsNullOrWhiteSpace(subject))
        {
            return null;
        }
        // Only the first 19xx or 20xx year in the subject counts.
        Match m = Regex.Match(subject, @"\b(?:19|20)\d{2}\b");
        return m.Success && int.TryParse(m.Value, NumberStyles.Integer,
            CultureInfo.InvariantCulture, out int y) ? y : null;
    }

    /// <summary>
    /// Schedule text of the newest message about the deck's month, or null when no message
    /// matches.
    /// </summary>
    public static string? BodyForMonth(IEnumerable<NurseryMailPiece>? messages, DateTime deckDate)
    {
        NurseryMailPiece? best = null;
        if (messages is null)
        {
            return null;
        }
        foreach (NurseryMailPiece message in messages)
        {
            // Messages with no usable body are skipped even when their subject matches, so an
            // empty newer reply cannot hide an older schedule.
            if (message is null || !MatchesMonth(message.Subject, deckDate, message.Received)
                || string.IsNullOrWhiteSpace(message.Body) || ScheduleText(message.Body).Length == 0)
            {
                continue;
            }
            // On equal received times the first message seen wins.
            if (best is null || message.Received > best.Received)
            {
                best = message;
            }
        }
        return best is null ? null : ScheduleText(best.Body);
    }

    /// <summary>What a nursery mail body is when only the schedule itself should be in it.</summary>
    public static string ScheduleText(string body)
    {
        if (string.IsNullOrWhiteSpace(body))
        {
            return string.Empty;
        }
        string text = body.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
        // Keep only what follows the last reply or forward header.
        int last = LastHeaderEnd(text);
        // Zero means no header matched, because every match ends past index zero.
        bool headerFound = last > 0;
        if (headerFound && last < text.Length)
        {
            text = text.Substring(last);
        }
        else if (last >= text.Length)
        {
            return string.Empty;
        }
        // Put each date of a run-on line on its own line.
        text = RunOnDate.Replace(text, "\n");
        // Drop empty, quoted, header and sign-off lines.
        var kept = new List<string>();
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.Trim();
            if (DropScheduleLine(line))
            {
                continue;
            }
            kept.Add(line);
        }
        // With no header, a body whose every line was dropped is returned whole rather than as
        // nothing; after a header, nothing is left.
        return kept.Count == 0 ? (headerFound ? string.Empty : body.Trim())
            : string.Join("\r\n", kept);
    }

    /// <summary>Line breaks turned into PowerPoint's paragraph separator.</summary>
    public static string PowerPointParagraphs(string? text) =>
        string.IsNullOrEmpty(text) ? string.Empty
            : text.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\n', '\r');

    /// <summary>End of the last reply or forward header in the body.</summary>
    private static int LastHeaderEnd(string text)
    {
        int end = 0;
        // Each pattern can only push the end later, so the order of these calls does not change
        // the result.
        end = Later(end, ReplyHeader, text);
        end = Later(end, ForwardBanner, text);
        end = Later(end, HeaderField, text);
        return end;
    }

    private static int Later(int end, Regex pattern, string text)
    {
        foreach (Match m in pattern.Matches(text))
        {
            // Ties keep the earlier end, so only a match ending further on moves the cut.
            int past = m.Index + m.Length;
            if (past > end)
            {
                end = past;
            }
        }
        return end;
    }

    /// <summary>Whether a schedule line is empty, quoted, header or sign-off residue to drop.</summary>
    private static bool DropScheduleLine(string line)
    {
        if (line.Length == 0 || line.StartsWith('>'))
        {
            return true;
        }
        if (line.StartsWith("From:", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        if (DeviceSignature.IsMatch(line))
        {
            return true;
        }
        // Banners and header fields are dropped only when they fill the whole line.
        Match banner = ForwardBanner.Match(line);
        // A banner inside schedule text stays; only a line that is nothing but the banner goes.
        if (banner.Success && banner.Index == 0 && banner.Length == line.Length)
        {
            return true;
        }
        Match field = HeaderField.Match(line);
        return field.Success && field.Index == 0 && field.Length == line.Length;
    }

    /// <summary>A reply's 'On {date}, {who} wrote:' attribution, which may span lines.</summary>
    private static readonly Regex ReplyHeader = new Regex(
        $@"On .{{1,{ReplyHeaderCharacterLimit}}}? wrote:",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);

    /// <summary>A '-----Original Message-----' or '----- Forwarded message -----' banner.</summary>
    private static readonly Regex ForwardBanner = new Regex(
        $@"-{{{BannerDashMinimum},{BannerDashMaximum}}}\s*(?:Original Message|Forwarded message)\s*-{{{BannerDashMinimum},{BannerDashMaximum}}}",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>A header field line such as 'From:', 'Sent:', 'To:' or 'Subject:'.</summary>
    private static readonly Regex HeaderField = new Regex(
        $@"(?m)^[ \t]*(?:From|Sent|To|Cc|Bcc|Subject|Date)[ \t]*:[^\n]{{0,{HeaderFieldCharacterLimit}}}",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>A whole line that starts 'Sent from my ' or 'Get Outlook for '.</summary>
    private static readonly Regex DeviceSignature = new Regex(
        $@"^(?:Sent from my |Get Outlook for ).{{0,{DeviceSignatureLimit}}}$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// The gap before a month word and day followed by a colon, so dates run together on one
    /// line can be split onto their own lines.
    /// </summary>
    private static readonly Regex RunOnDate = new Regex(
        $@"(?<=[a-z]|\s)\s*(?=(?:{MonthWords})\.?\s+\d{{{MonthDayDigitsMinimum},{MonthDayDigitsMaximum}}}\s*:)",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);
}
