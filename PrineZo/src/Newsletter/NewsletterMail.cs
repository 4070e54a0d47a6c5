/*
 * Builds one recipient's newsletter email and picks who goes in the next send batch. Compose
 * chooses by format: PdfOnly gives a short plain-text note with an attachment, and the other
 * formats give HTML from Html, with an attachment unless HtmlOnly. Html writes the church, title,
 * month, sections with name placeholders filled, then the day cells, then an unsubscribe link.
 * NextBatch removes addresses already sent and duplicates and stops at 300. Calling it again with
 * the growing sent list therefore works through the whole list batch by batch.
 */
using System.Net;
using System.Text;

namespace PrineZo.Newsletter;

public readonly struct NewsletterRecipient
{
    public int PersonId { get; init; }
    public string? Email { get; init; }
    public string? FirstName { get; init; }
    public string? Token { get; init; }
}

public static class NewsletterMailBody
{
    /// <summary>
    /// Most recipients returned by one NextBatch call.
    /// </summary>
    public const int SendCap = 300;

    public static (string Body, bool Html, bool Attach) Compose(
        NewsletterMailFormat format,
        string church,
        string title,
        DateTime month,
        IEnumerable<NewsletterSection> sections,
        NewsletterMonthGrid grid,
        NewsletterRecipient recipient,
        string unsubscribeBase)
    {
        // True for Both and PdfOnly, false only for HtmlOnly.
        var attach = format != NewsletterMailFormat.HtmlOnly;

        if (format == NewsletterMailFormat.PdfOnly)
        {
            // PdfOnly never builds HTML, so the grid, sections and unsubscribe link are not in the
            // body.
            return ("The newsletter and calendar are attached.", false, true);
        }

        var body = Html(church, title, month, sections, grid, recipient, unsubscribeBase);
        return (body, true, attach);
    }

    public static IReadOnlyList<NewsletterRecipient> NextBatch(
        IEnumerable<NewsletterRecipient> people,
        IEnumerable<string> alreadySent)
    {
        // Sent addresses are trimmed and compared case-insensitively, with blanks ignored.
        var skip = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        if (alreadySent != null)
        {
            foreach (var one in alreadySent)
            {
                if (!string.IsNullOrWhiteSpace(one))
                {
                    skip.Add(one.Trim());
                }
            }
        }

        var batch = new List<NewsletterRecipient>();
        var keep = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // Null people gives an empty batch.
        if (people == null)
        {
            return batch;
        }

        foreach (var one in people)
        {
            // The cap is checked before each person, so once 300 are taken the remaining people
            // wait for the next call.
            if (batch.Count >= SendCap)
            {
                break;
            }

            var email = (one.Email ?? string.Empty).Trim();
            if (email.Length == 0 || !email.Contains('@') || skip.Contains(email) || !keep.Add(email))
            {
                continue;
            }

            batch.Add(one);
        }

        return batch;
    }

    private static string Html(
        string church,
        string title,
        DateTime month,
        IEnumerable<NewsletterSection> sections,
        NewsletterMonthGrid grid,
        NewsletterRecipient recipient,
        string unsubscribeBase)
    {
        var html = new StringBuilder();

        html.Append("<div style=\"font-family:Segoe UI,sans-serif;color:#111;max-width:640px\">");
        html.Append("<p style=\"color:#4B5563\">").Append(WebUtility.HtmlEncode(church ?? string.Empty)).Append("</p>");
        html.Append("<h1>").Append(WebUtility.HtmlEncode(string.IsNullOrWhiteSpace(title) ? "Newsletter" : title.Trim())).Append("</h1>");
        // Month name uses the current culture because no culture is passed.
        html.Append("<p>").Append(WebUtility.HtmlEncode(month.ToString("MMMM yyyy"))).Append("</p>");

        if (sections != null)
        {
            foreach (var section in sections)
            {
                if (!string.IsNullOrWhiteSpace(section.Heading))
                {
                    // Placeholders are filled before encoding, so the inserted name is
                    // HTML-encoded too.
                    html.Append("<h2>").Append(WebUtility.HtmlEncode(Fill(section.Heading, recipient))).Append("</h2>");
                }

                // Each non-blank body line becomes its own paragraph; blank lines only separate.
                foreach (var line in (section.Body ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }

                    html.Append("<p>").Append(WebUtility.HtmlEncode(Fill(line.Trim(), recipient))).Append("</p>");
                }
            }
        }

        if (grid != null)
        {
            html.Append("<h2>").Append(WebUtility.HtmlEncode(month.ToString("MMMM yyyy"))).Append("</h2>");
            html.Append("<table style=\"border-collapse:collapse;width:100%\">");
            foreach (var cell in grid.Cells)
            {
                // Skips padding cells, so the table lists real days one per row instead of a
                // seven-column week grid.
                if (cell.Day <= 0 && cell.Lines.Count == 0)
                {
                    continue;
                }

                html.Append("<tr><td style=\"border:1px solid #9CA3AF;padding:4px;vertical-align:top\">");
                if (cell.Day > 0)
                {
                    html.Append("<strong>").Append(cell.Day).Append("</strong><br>");
                }

                foreach (var line in cell.Lines)
                {
                    html.Append(WebUtility.HtmlEncode(line)).Append("<br>");
                }

                html.Append("</td></tr>");
            }

            html.Append("</table>");
        }

        if (!string.IsNullOrWhiteSpace(recipient.Token) && !string.IsNullOrWhiteSpace(unsubscribeBase))
        {
            // Trailing slashes come off the base and the trimmed token is URL-escaped, so base
            // "…/unsub/" with token "a b" gives "…/unsub?token=a%20b". The whole link is then
            // HTML-encoded for the attribute. The link is left out when either part is blank.
            var url = unsubscribeBase.TrimEnd('/') + "?token=" + Uri.EscapeDataString(recipient.Token!.Trim());
            html.Append("<p style=\"color:#4B5563;font-size:12px\"><a href=\"")
                .Append(WebUtility.HtmlEncode(url))
                .Append("\">Unsubscribe</a></p>");
        }

        html.Append("</div>");
        return html.ToString();
    }

    private static string Fill(string text, NewsletterRecipient recipient)
    {
        // A blank first name becomes "friend"; all three placeholders get the same name and match
        // in any letter case.
        var name = string.IsNullOrWhiteSpace(recipient.FirstName) ? "friend" : recipient.FirstName!.Trim();

        return text
            .Replace("{{FirstName}}", name, StringComparison.OrdinalIgnoreCase)
            .Replace("{{PreferredName}}", name, StringComparison.OrdinalIgnoreCase)
            .Replace("{{Name}}", name, StringComparison.OrdinalIgnoreCase);
    }
}
