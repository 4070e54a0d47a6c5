using System.Net;
using System.Text;

namespace PrineZo.Newsletter;

/// <summary>The newsletter as posted on the church website: no reader is known, so merge fields read "friend".</summary>
public static class NewsletterWebCopy
{
    /// <summary>The text with every name placeholder filled with "friend", as a mail with no first name gets.</summary>
    public static string PublicText(string? text)
    {
        return (text ?? string.Empty)
            .Replace("{{FirstName}}", "friend", StringComparison.OrdinalIgnoreCase)
            .Replace("{{PreferredName}}", "friend", StringComparison.OrdinalIgnoreCase)
            .Replace("{{Name}}", "friend", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The title, each section's heading and body lines and, when given, the month's days.</summary>
    public static string Html(string title, IEnumerable<NewsletterSection> sections, NewsletterMonthGrid? grid)
    {
        var html = new StringBuilder();
        html.Append("<h1>").Append(WebUtility.HtmlEncode(string.IsNullOrWhiteSpace(title) ? "Newsletter" : PublicText(title.Trim()))).Append("</h1>");
        foreach (var section in sections ?? Array.Empty<NewsletterSection>())
        {
            if (!string.IsNullOrWhiteSpace(section.Heading))
                html.Append("<h2>").Append(WebUtility.HtmlEncode(PublicText(section.Heading))).Append("</h2>");
            foreach (var line in (section.Body ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                if (line.Trim().Length > 0)
                    html.Append("<p>").Append(WebUtility.HtmlEncode(PublicText(line.Trim()))).Append("</p>");
            }
        }
        if (grid != null)
        {
            html.Append("<table style=\"border-collapse:collapse;width:100%\">");
            foreach (var cell in grid.Cells)
            {
                if (cell.Day <= 0 && cell.Lines.Count == 0) continue;
                html.Append("<tr><td style=\"border:1px solid #9CA3AF;padding:4px;vertical-align:top\">");
                if (cell.Day > 0) html.Append("<strong>").Append(cell.Day).Append("</strong><br>");
                foreach (var line in cell.Lines) html.Append(WebUtility.HtmlEncode(line)).Append("<br>");
                html.Append("</td></tr>");
            }
            html.Append("</table>");
        }
        return html.ToString();
    }
}
