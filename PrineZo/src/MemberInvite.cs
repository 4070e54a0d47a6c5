using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo
{
    /// <summary>One family member that was selected to be invited.</summary>
    public sealed class MemberInvitePerson
    {
        public int PersonId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
    }

    /// <summary>What inviting a family actually did — how many were emailed, and one line to put
    /// in front of the person (who they were, or why nobody was sent).</summary>
    public sealed class MemberInviteResult
    {
        public int Sent { get; set; }
        public List<string> Lines { get; } = new();
    }

    /// <summary>The invitation rules that do not need a database, kept out of the form so they
    /// can be pinned down without one.</summary>
    public static class MemberInviteRules
    {
        /// <summary>How long a one-time invitation link works for, measured from the moment it
        /// is handed out.</summary>
        public const int LifetimeDays = 7;

        /// <summary>A fresh secret for the link: thirty-two random bytes written as lowercase
        /// hex.</summary>
        public static string NewToken()
        {
            // 32 bytes from the OS secure generator give a 64-character hex token.
            var bytes = RandomNumberGenerator.GetBytes(32);
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        /// <summary>The SHA-256 of the token as lowercase hex — what is compared to find the
        /// invitation.</summary>
        public static string Hash(string token)
        {
            // Only the hash is meant to be stored. Null hashes the same as "".
            var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(token ?? string.Empty));
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        /// <summary>
        /// The caller must pass UTC. AddDays keeps the Kind it is given.
        /// </summary>
        public static DateTime Expires(DateTime utcNow) => utcNow.AddDays(LifetimeDays);

        /// <summary>Opening the link on the member site calls its ?lorlevel_invite= hook, which
        /// is what claims the invitation. The leading scheme is supplied when the address was
        /// typed bare; a blank address or token yields "". Other parameters and a #fragment
        /// survive, in their order.</summary>
        public static string Link(string websiteUrl, string token)
        {
            var site = (websiteUrl ?? string.Empty).Trim();
            if (site.Length == 0 || string.IsNullOrWhiteSpace(token))
                return string.Empty;
            if (site.StartsWith("//", StringComparison.Ordinal))
                site = "https:" + site;
            else if (!site.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                && !site.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                site = "https://" + site;

            var fragment = string.Empty;
            // The fragment is cut before the query, since a '?' after '#' belongs to the fragment.
            var cut = site.IndexOf('#');
            if (cut >= 0)
            {
                fragment = site.Substring(cut);
                site = site.Substring(0, cut);
            }

            var query = string.Empty;
            cut = site.IndexOf('?');
            if (cut >= 0)
            {
                query = site.Substring(cut + 1);
                site = site.Substring(0, cut);
            }

            site = site.TrimEnd('/') + "/";
            var param = "lorlevel_invite=" + Uri.EscapeDataString(token.Trim());
            // Stray '&' at the ends of the query are trimmed so no empty parameter is left beside
            // the token.
            query = query.Trim('&');
            return site + "?" + (query.Length == 0 ? param : query + "&" + param) + fragment;
        }

        /// <summary>The subject line, from the designer.</summary>
        public static string Subject() => Strings.MemberInvite_Subject;

        /// <summary>The plain-text body, from the designer, with the user-name note and the link
        /// where its {0} marker sits — the note first, a blank line, then the link — so the
        /// paragraph breaks the designer wrote are the ones that reach the member. Formatted in
        /// CurrentCulture.</summary>
        public static string Body(string link)
        {
            var note = Strings.MemberInvite_UserNameNote ?? string.Empty;
            // Without a note the link takes {0} alone, with no blank line before it.
            var text = note.Length == 0 ? link : note + "\r\n\r\n" + link;
            return string.Format(CultureInfo.CurrentCulture, Strings.MemberInvite_Body, text);
        }

        /// <summary>The invitation laid out for a mail client — the text before the designer's
        /// <c>{0}</c> marker, the user-name note, one button with the link printed beneath it,
        /// then the text after the marker. Everything is inline so nothing is fetched from
        /// anywhere, and every piece of text is encoded, the link included.</summary>
        public static string HtmlBody(string link)
        {
            var template = Strings.MemberInvite_Body ?? string.Empty;
            // Only the first {0} is split on. A template with no marker puts every paragraph
            // before the button and leaves nothing after it.
            var cut = template.IndexOf("{0}", StringComparison.Ordinal);
            var first = cut >= 0 ? template.Substring(0, cut) : template;
            var rest = cut >= 0 ? template.Substring(cut + 3) : string.Empty;
            // Encoded once, then reused for the href, the visible text, and the button, so a '&'
            // in the query becomes "&amp;" in all three.
            var href = WebUtility.HtmlEncode(link ?? string.Empty);

            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"></head>");
            html.Append("<body style=\"margin:0;padding:0;background:#ffffff;\">");
            html.Append("<div style=\"max-width:600px;margin:0 auto;padding:24px 16px;font-family:Segoe UI,Helvetica,Arial,sans-serif;font-size:16px;line-height:1.5;color:#1f2933;\">");
            AppendParagraphs(html, first);
            AppendParagraphs(html, Strings.MemberInvite_UserNameNote ?? string.Empty);
            html.Append("<table role=\"presentation\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" style=\"margin:24px 0;\"><tr><td style=\"border-radius:8px;background:#1d4ed8;\">");
            html.Append("<a href=\"").Append(href).Append("\" style=\"display:inline-block;padding:16px 32px;font-size:18px;font-weight:bold;color:#ffffff;text-decoration:none;border-radius:8px;background:#1d4ed8;\">");
            html.Append(WebUtility.HtmlEncode(Strings.MemberInvite_Button)).Append("</a></td></tr></table>");
            html.Append("<p style=\"margin:0 0 4px 0;\">").Append(WebUtility.HtmlEncode(Strings.MemberInvite_LinkFallback)).Append("</p>");
            html.Append("<p style=\"margin:0 0 16px 0;word-break:break-all;overflow-wrap:anywhere;\"><a href=\"").Append(href).Append("\" style=\"color:#1d4ed8;word-break:break-all;\">").Append(href).Append("</a></p>");
            AppendParagraphs(html, rest);
            html.Append("</div></body></html>");
            return html.ToString();
        }

        /// <summary>One <p> per blank-line-separated block — the \n\n the designer puts between
        /// its paragraphs, so what arrives breaks where the text did.</summary>
        private static void AppendParagraphs(StringBuilder html, string text)
        {
            var normalized = (text ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal);
            // Blocks are split on blank lines. A single newline inside a block becomes <br> after
            // encoding, so no markup in the text is ever sent as HTML.
            foreach (var block in normalized.Split("\n\n", StringSplitOptions.RemoveEmptyEntries))
            {
                var paragraph = block.Trim();
                if (paragraph.Length == 0)
                    continue;
                html.Append("<p style=\"margin:0 0 16px 0;\">");
                html.Append(WebUtility.HtmlEncode(paragraph).Replace("\n", "<br>", StringComparison.Ordinal));
                html.Append("</p>");
            }
        }

        /// <summary>A rough shape check for a recipient, without running a full address
        /// validator: 3 to 254 characters, no spaces, and exactly one @ with text on both
        /// sides.</summary>
        public static bool EmailOk(string email)
        {
            var address = (email ?? string.Empty).Trim();
            // 254 is the longest address allowed. Trimming comes first, so spaces at the edges do
            // not count.
            if (address.Length < 3 || address.Length > 254)
                return false;
            if (address.Contains(' '))
                return false;
            var at = address.IndexOf('@');
            // The '@' may be neither first nor last, and a second '@' anywhere fails the check.
            return at > 0 && at < address.Length - 1 && address.IndexOf('@', at + 1) < 0;
        }
    }
}
