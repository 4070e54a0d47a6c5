/*
 * Adds tracking and unsubscribe content to an outgoing email body. Apply chooses the path. In Own
 * mode with a click-URL builder, it routes each link through Map, which leaves already-tracked or
 * rejected destinations alone, and then adds an open pixel and an unsubscribe block. Otherwise it
 * only adds the unsubscribe or reply line. HTML bodies are edited by scanning href attributes and
 * inserting before the last closing body tag, while plain text is rewritten URL by URL and then
 * wrapped as HTML. The class keeps no state.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo;

public static class EmailBodyInstrumenter
{
    public static string Apply(
        string? body,
        bool isHtml,
        EmailTrackingMode mode,
        string? pixelUrl,
        Func<string, string>? clickUrl,
        string? unsubscribeUrl,
        string? unsubscribeLead,
        string? unsubscribeLink,
        string? replyLine,
        out bool htmlOut)
    {
        var current = body ?? string.Empty;
        htmlOut = isHtml;
        // Tracking needs both the mode and a click builder, so Own mode with a null clickUrl falls
        // through to the untracked path below and gets no pixel either.
        if (mode == EmailTrackingMode.Own && clickUrl != null)
        {
            if (isHtml)
            {
                current = RewriteHrefs(current, clickUrl);
                current = Insert(current,
                    Pixel(pixelUrl) + UnsubscribeHtml(unsubscribeUrl, unsubscribeLead, unsubscribeLink, replyLine));
                return current;
            }
            // URLs are swapped before encoding, so the tracked addresses end up HTML-encoded as
            // text inside the paragraph, with newlines turned into <br>, rather than as anchors.
            current = RewritePlain(current, clickUrl);
            htmlOut = true;
            return "<html><body><p>" + PlainToHtml(current) + "</p>"
                + Pixel(pixelUrl)
                + UnsubscribeHtml(unsubscribeUrl, unsubscribeLead, unsubscribeLink, replyLine)
                + "</body></html>";
        }
        var unsub = string.IsNullOrEmpty(unsubscribeUrl)
            ? replyLine
            : unsubscribeLead + " " + unsubscribeUrl;
        if (string.IsNullOrEmpty(unsub)) return current;
        if (isHtml)
            return Insert(current, UnsubscribeHtml(unsubscribeUrl, unsubscribeLead, unsubscribeLink, replyLine));
        return current + "\n\n" + unsub;
    }

    public static string NewPublicId()
    {
        return LorleVel.HostedDb.EmailTrackToken.Base64Url(RandomNumberGenerator.GetBytes(9));
    }

    /// <summary>
    /// Replaces each quoted href value that Map accepts and copies rejected values back verbatim.
    /// For an unquoted value it copies one character past the match and searches again, so the loop
    /// always advances. Only the replacement is attribute-escaped.
    /// </summary>
    static string RewriteHrefs(string html, Func<string, string> clickUrl)
    {
        var sb = new StringBuilder(html.Length + 64);
        var at = 0;
        while (at < html.Length)
        {
            var start = IndexOfWord(html, "href", at);
            if (start < 0)
            {
                sb.Append(html, at, html.Length - at);
                break;
            }
            var equals = html.IndexOf('=', start + 4);
            if (equals < 0)
            {
                sb.Append(html, at, html.Length - at);
                break;
            }
            var quote = equals + 1;
            while (quote < html.Length && char.IsWhiteSpace(html[quote])) quote++;
            if (quote >= html.Length || (html[quote] != '"' && html[quote] != '\''))
            {
                sb.Append(html, at, start - at + 1);
                at = start + 1;
                continue;
            }
            var q = html[quote];
            var end = html.IndexOf(q, quote + 1);
            if (end < 0)
            {
                sb.Append(html, at, html.Length - at);
                break;
            }
            var raw = html.Substring(quote + 1, end - quote - 1);
            var mapped = Map(raw, clickUrl);
            sb.Append(html, at, quote - at + 1);
            sb.Append(mapped == null ? raw : Attribute(mapped));
            sb.Append(q);
            at = end + 1;
        }
        return sb.ToString();
    }

    static string RewritePlain(string text, Func<string, string> clickUrl)
    {
        var sb = new StringBuilder(text.Length + 32);
        var at = 0;
        while (at < text.Length)
        {
            var start = text.IndexOf("http", at, StringComparison.OrdinalIgnoreCase);
            if (start < 0)
            {
                sb.Append(text, at, text.Length - at);
                break;
            }
            var https = start + 8 <= text.Length
                        && string.Equals(text.Substring(start, 8), "https://", StringComparison.OrdinalIgnoreCase);
            var http = start + 7 <= text.Length
                       && string.Equals(text.Substring(start, 7), "http://", StringComparison.OrdinalIgnoreCase);
            if (!https && !http)
            {
                sb.Append(text[start]);
                at = start + 1;
                continue;
            }
            var end = start;
            while (end < text.Length && !char.IsWhiteSpace(text[end]) && text[end] != '<' && text[end] != '>'
                                     && text[end] != '"' && text[end] != '\'')
                end++;
            while (end > start && ".,);]".IndexOf(text[end - 1]) >= 0) end--;
            var raw = text.Substring(start, end - start);
            sb.Append(text, at, start - at);
            sb.Append(Map(raw, clickUrl) ?? raw);
            at = end;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Null means leave the link as written. That happens when the decoded, trimmed URL contains
    /// /email-track/ in any case, when EmailTrackToken.IsSafeDestination rejects it, or when
    /// clickUrl returns null or empty.
    /// </summary>
    static string? Map(string url, Func<string, string> clickUrl)
    {
        var decoded = WebUtility.HtmlDecode(url).Trim();
        if (decoded.Contains("/email-track/", StringComparison.OrdinalIgnoreCase)) return null;
        if (!LorleVel.HostedDb.EmailTrackToken.IsSafeDestination(decoded)) return null;
        var mapped = clickUrl(decoded);
        return string.IsNullOrEmpty(mapped) ? null : mapped;
    }

    static string Pixel(string? url)
    {
        if (string.IsNullOrEmpty(url)) return string.Empty;
        return "<img src=\"" + Attribute(url) + "\" width=\"1\" height=\"1\" alt=\"\" "
               + "style=\"border:0;height:1px;width:1px\">";
    }

    static string UnsubscribeHtml(string? url, string? lead, string? link, string? replyLine)
    {
        if (!string.IsNullOrEmpty(url))
        {
            return "<p>" + Encode(lead) + " <a href=\"" + Attribute(url) + "\">"
                   + Encode(link) + "</a></p>";
        }
        if (!string.IsNullOrEmpty(replyLine)) return "<p>" + Encode(replyLine) + "</p>";
        return string.Empty;
    }

    /// <summary>
    /// Puts extra just before the last &lt;/body&gt;, matched case-insensitively, or appends it
    /// when there is none. An empty extra leaves the HTML untouched.
    /// </summary>
    static string Insert(string html, string extra)
    {
        if (extra.Length == 0) return html;
        var idx = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
        if (idx < 0) return html + extra;
        return html.Substring(0, idx) + extra + html.Substring(idx);
    }

    static string PlainToHtml(string text)
    {
        return Encode(text).Replace("\r\n", "\n").Replace("\n", "<br>");
    }

    static string Encode(string? text)
    {
        return System.Net.WebUtility.HtmlEncode(text);
    }

    static string Attribute(string url)
    {
        return url.Replace("&", "&amp;").Replace("\"", "%22");
    }

    /// <summary>
    /// Accepts a case-insensitive hit only when no letter sits directly before or after it, so
    /// "hreflang" is skipped while "href=" matches. After a rejected hit the search resumes past
    /// it.
    /// </summary>
    static int IndexOfWord(string text, string word, int start)
    {
        var i = start;
        while (i < text.Length)
        {
            var hit = text.IndexOf(word, i, StringComparison.OrdinalIgnoreCase);
            if (hit < 0) return -1;
            var before = hit == 0 || !char.IsLetter(text[hit - 1]);
            var after = hit + word.Length;
            var tail = after >= text.Length || !char.IsLetter(text[after]);
            if (before && tail) return hit;
            i = hit + word.Length;
        }
        return -1;
    }
}
