using System.Globalization;
using System.Net;
using System.Text;

namespace PrineZo;

// One message from the forms mailbox, already read off the wire into plain strings,
// so the selection rule can be tested without a connection.
public sealed class SermonMailPiece
{
    public string Subject { get; init; } = string.Empty;
    public string From { get; init; } = string.Empty;
    public string TextBody { get; init; } = string.Empty;
    public string HtmlBody { get; init; } = string.Empty;
    // The moment the message was taken in; a year before 2000 means no usable date.
    public DateTimeOffset Received { get; init; } = DateTimeOffset.MinValue;
    // Tiebreak among messages with the same Received date: the higher rank is newer.
    public int NewerRank { get; init; }
    public bool Rejected { get; init; }
}

// One mailbox run. Found decides whether an outline was taken; when it is false
// the log says what was looked at and why each message could not be used.
public sealed class SermonEmailPick
{
    public bool Found { get; init; }
    public int Index { get; init; } = -1;
    public string Body { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    // The service date the message's outline carried, when it had one.
    public DateTime? ServiceDate { get; init; } = null;
    // The day the message was taken in, when its headers carried a date.
    public DateTime? Received { get; init; } = null;
    // What the inbox held for this run.
    public SermonReadKind Kind { get; init; }
    // Lines for the run log when nothing was taken: the mailbox, the messages looked at
    // (newest first) and what was read from each. Empty when a message was used.
    public string Log { get; init; } = string.Empty;
    // Lines for the run log when a message is used: the unreadable messages that came
    // before it, one per line. Empty when there were none.
    public string SkippedLog { get; init; } = string.Empty;
    // The status line for the mailbox when nothing was taken.
    public string Status { get; init; } = string.Empty;
}

// Picks the sermon outline for a service date out of the messages in the forms mailbox.
public static class SermonEmailSelection
{
    // Leading sentences of the run log when a message was not used or could not be parsed.
    public const string MissLead = "Sermon email was not used.";
    public const string SkipLead = "Sermon email parse was skipped.";

    // How many messages one run looks back through.
    public const int ScanCount = 25;

    // True when the message starts with, or contains, one of the two expected log leads.
    public static bool IsExpectedMiss(string message)
    {
        var value = message ?? string.Empty;
        return value.Contains(MissLead, StringComparison.Ordinal) || value.Contains(SkipLead, StringComparison.Ordinal);
    }

    // Pieces are the mailbox's messages with the subject, sender, both body forms and the
    // moment of ingestion already read. Without a service date, the nearest upcoming one among
    // the readable orders is used. Messages are then tried newest first, and the first readable
    // one for that date is taken.
    public static SermonEmailPick Choose(IReadOnlyList<SermonMailPiece>? pieces, string mailbox, int inboxCount, DateTime? serviceDate)
    {
        // With no date given, the earliest readable sermon date from today onward is found first,
        // then Choose runs again with that date. When no such date exists, the run goes on with no
        // date filter.
        if (serviceDate is null && pieces is not null)
        {
            var minDate = DateTime.Today;
            DateTime? nextServiceDate = null;
            foreach (var piece in pieces)
            {
                if (piece.Rejected || !SermonNotesOutline.SubjectIsSermon(piece.Subject))
                {
                    continue;
                }

                var outline = SafeParse(SermonText(piece.TextBody, piece.HtmlBody), out var failure);
                if (failure.Length > 0 ||
                    outline.ServiceDate is not { } date ||
                    date.Date < minDate ||
                    (nextServiceDate is { } next && date.Date >= next))
                {
                    continue;
                }

                nextServiceDate = date.Date;
            }

            if (nextServiceDate.HasValue)
            {
                return Choose(pieces, mailbox, inboxCount, nextServiceDate);
            }
        }

        var box = (mailbox ?? string.Empty).Trim();
        IReadOnlyList<SermonMailPiece> all = pieces ?? Array.Empty<SermonMailPiece>();
        var notes = new StringBuilder();
        notes.AppendLine(MissLead);
        notes.AppendLine("Mailbox: " + (box.Length == 0 ? "(not set)" : box));
        notes.AppendLine("Inbox count: " + inboxCount.ToString(CultureInfo.InvariantCulture));
        if (serviceDate is not null)
        {
            notes.AppendLine("Looking for service date: " + serviceDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        var indexes = new List<int>();
        for (var i = 0; i < all.Count; i++)
        {
            if (SermonNotesOutline.SubjectIsSermon(all[i].Subject))
            {
                indexes.Add(i);
            }
        }
        // Index order is the mailbox order; sorting by CompareNewer means the newest readable
        // message for the date wins.
        indexes.Sort((left, right) => CompareNewer(all[left], all[right]));

        notes.AppendLine("Sermon subjects: " + indexes.Count.ToString(CultureInfo.InvariantCulture));
        if (indexes.Count == 0)
        {
            notes.AppendLine("No message subject contained Sermon, Sermon Notes message from, [LorleVel Sermon], or [PrineZo Sermon].");
            return Miss(SermonReadKind.None, NoneStatus(box, serviceDate), notes);
        }

        var rejected = false;
        var unreadable = false;
        var wrongDate = false;
        var skipped = new StringBuilder();
        foreach (var index in indexes)
        {
            var piece = all[index];
            var body = SermonText(piece.TextBody, piece.HtmlBody);
            var outline = SafeParse(body, out var failure);
            var description = DescribePiece(piece, outline, failure);
            notes.AppendLine(description);

            // A rejected message is never used, whatever its body holds.
            if (piece.Rejected)
            {
                rejected = true;
                continue;
            }

            // A parse failure is checked along with usability, because SafeParse then returns an
            // empty outline.
            if (!Usable(outline) || failure.Length > 0)
            {
                unreadable = true;
                // The lead and mailbox lines are written once, before the first skipped message
                // only.
                if (skipped.Length == 0)
                {
                    skipped.AppendLine(SkipLead);
                    skipped.AppendLine("Mailbox: " + (box.Length == 0 ? "(not set)" : box));
                }
                skipped.AppendLine(description);
                continue;
            }

            // A message sent for another service date is not the one that was asked for.
            if (serviceDate is not null && outline.ServiceDate?.Date != serviceDate.Value.Date)
            {
                wrongDate = true;
                continue;
            }

            return new SermonEmailPick
            {
                Found = true,
                Index = index,
                Body = body,
                Title = (outline.Title ?? string.Empty).Trim(),
                ServiceDate = outline.ServiceDate?.Date,
                Received = ReceivedDay(piece.Received),
                Log = string.Empty,
                SkippedLog = skipped.ToString().TrimEnd(),
                Kind = SermonReadKind.Found,
                Status = string.Empty,
            };
        }

        // An unreadable message ranks first; a rejected one counts only when no message
        // for another date was seen.
        var kind = unreadable ? SermonReadKind.Unreadable : rejected && !wrongDate ? SermonReadKind.Rejected : SermonReadKind.None;
        return Miss(kind, NoneStatus(box, serviceDate, kind), notes);
    }

    // The sermon part of a message: the plain-text body when it parses into a usable outline,
    // otherwise the HTML body when that does, otherwise whichever of the two is not empty.
    public static string SermonText(string textBody, string htmlBody)
    {
        var text = CutNextPart(textBody);
        var html = CutNextPart(htmlBody);
        // The plain text is tried first, so it is preferred whenever both bodies parse.
        if (Usable(SafeParse(text, out _)))
        {
            return text;
        }
        if (Usable(SafeParse(html, out _)))
        {
            return html;
        }
        return text.Length > 0 ? text : html;
    }

    // The day the message was taken in, read in its own offset; null when there was no usable date.
    public static DateTime? ReceivedDay(DateTimeOffset received)
    {
        // The date is taken in the message's own offset rather than UTC, so a late evening message
        // keeps its local day.
        return received.Year < 2000 ? null : received.DateTime.Date;
    }

    // Log line for a mailbox that is not ready to be read.
    public static string NotReadyLog(string address, string host, int port)
    {
        return MissLead + " " +
               "The forms mailbox is not ready. " +
               "Address: " + Blank(address) + ". " +
               "Host: " + Blank(host) + ". " +
               "Port: " + port.ToString(CultureInfo.InvariantCulture) + ".";
    }

    // Log line for a connect, sign-in or read failure, with the exception's type and message.
    public static string FailureLog(string address, string host, int port, Exception ex)
    {
        var type = ex is null ? "(none)" : ex.GetType().FullName + ": " + ex.Message;
        return MissLead + " " +
               "The forms mailbox could not be read. " +
               "Address: " + Blank(address) + ". " +
               "Host: " + Blank(host) + ". " +
               "Port: " + port.ToString(CultureInfo.InvariantCulture) + ". " +
               type;
    }

    private static SermonEmailPick Miss(SermonReadKind kind, string status, StringBuilder notes)
    {
        return new SermonEmailPick { Found = false, Kind = kind, Status = status, Log = notes.ToString().TrimEnd() };
    }

    // The status line for a run that took nothing, by what the inbox held.
    private static string NoneStatus(string mailbox, DateTime? serviceDate, SermonReadKind kind = SermonReadKind.None)
    {
        // With no mailbox set, the status names the resource string in place of an address.
        var target = mailbox.Length == 0 ? Strings.Get("SermonSource_NoDate") : mailbox;
        if (kind == SermonReadKind.Unreadable)
        {
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonMail_Unreadable"), target);
        }
        if (kind == SermonReadKind.Rejected)
        {
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonMail_Rejected"), target);
        }
        if (serviceDate.HasValue)
        {
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonMail_NoneForDate"), serviceDate.Value.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture), target);
        }
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("SermonMail_None"), target);
    }

    // Newest first. A message with no usable Received date counts as the oldest; equal
    // dates fall back to the higher NewerRank.
    private static int CompareNewer(SermonMailPiece left, SermonMailPiece right)
    {
        // Comparing in UTC orders messages sent from different offsets correctly; years before
        // 2000 sort as the oldest.
        var l = left.Received.Year < 2000 ? DateTime.MinValue : left.Received.UtcDateTime;
        var r = right.Received.Year < 2000 ? DateTime.MinValue : right.Received.UtcDateTime;
        var delivered = r.CompareTo(l);
        return delivered != 0 ? delivered : right.NewerRank.CompareTo(left.NewerRank);
    }

    // One line per piece the run looked at: the subject, the sender, the received date,
    // whether it was rejected, what was read or why not, then up to 2000 characters of the body.
    private static string DescribePiece(SermonMailPiece piece, SermonNotesOutline outline, string parseError)
    {
        var received = piece.Received.Year < 2000 ? "(no date header)" : piece.Received.ToString("yyyy-MM-dd HH:mm zzz", CultureInfo.InvariantCulture);
        var date = outline.ServiceDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "(no service date)";
        var title = string.IsNullOrWhiteSpace(outline.Title) ? "(no title)" : outline.Title.Trim();
        var part = SermonText(piece.TextBody, piece.HtmlBody);
        // The body is cut to 2000 characters and put onto one line, so each message stays on a
        // single log line.
        var shown = part.Length <= 2000 ? part : part[..2000];
        shown = shown.Replace("\r", " ", StringComparison.Ordinal).Replace("\n", " / ", StringComparison.Ordinal);
        var report = new StringBuilder();
        report.Append("Subject: ").Append(piece.Subject);
        report.Append(" | From: ").Append(piece.From);
        report.Append(" | Received: ").Append(received);
        report.Append(" | Rejected: ").Append(piece.Rejected ? "yes" : "no");
        report.Append(" | Title: ").Append(title);
        report.Append(" | Service: ").Append(date);
        if (parseError.Length > 0)
        {
            report.Append(" | Parse: ").Append(parseError);
        }
        else if (!Usable(outline))
        {
            report.Append(" | Parse: the body has no title, date, point, or ending.");
        }
        else
        {
            report.Append(" | Parse: ok");
        }
        report.Append(" | Body: ").Append(shown);
        return report.ToString();
    }

    // A body that fails to parse is reported as unreadable instead of ending the run.
    private static SermonNotesOutline SafeParse(string body, out string parseError)
    {
        parseError = string.Empty;
        try
        {
            return SermonNotesOutline.Parse(body);
        }
        catch (Exception ex)
        {
            parseError = ex.GetType().FullName + ": " + ex.Message;
            return new SermonNotesOutline();
        }
    }

    private static bool Usable(SermonNotesOutline outline)
    {
        // Any one of title, date, a point or a conclusion is enough; an outline with only scenes
        // or passages does not count.
        return !string.IsNullOrWhiteSpace(outline.Title) || outline.ServiceDate is not null || outline.Points.Count > 0 || !string.IsNullOrWhiteSpace(outline.Conclusion);
    }

    // HTML-decodes the body and cuts it at the first "_NextPart" boundary marker.
    private static string CutNextPart(string body)
    {
        var value = WebUtility.HtmlDecode(body ?? string.Empty);
        var next = value.IndexOf("_NextPart", StringComparison.OrdinalIgnoreCase);
        // A marker at position zero is not cut, since cutting there would empty the body.
        if (next > 0)
        {
            value = value[..next];
        }
        return value.Trim();
    }

    private static string Blank(string value)
    {
        var trimmed = (value ?? string.Empty).Trim();
        return trimmed.Length == 0 ? "(not set)" : trimmed;
    }
}
