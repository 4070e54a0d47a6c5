/*
 * Pulls the requestor, PIN, group list and message body out of a plain-text notification email.
 * Parse walks the lines once, and each recognised label starts an inner scan of the lines that
 * follow it. Label matching ignores case, but the stop markers inside the group and message scans
 * are case-sensitive. Fields whose label is absent keep the defaults from ParsedNotificationEmail.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    public sealed class ParsedNotificationEmail
    {
        /// <summary>
        /// "Unknown" stays when no Requestor value is found.
        /// </summary>
        public string Requestor { get; set; } = "Unknown";
        public string Pin { get; set; } = "";
        public List<string> Groups { get; set; } = new();
        public string MessageText { get; set; } = "";
    }

    public static class NotificationEmailParser
    {
        public static ParsedNotificationEmail Parse(string body)
        {
            var parsed = new ParsedNotificationEmail();

            if (string.IsNullOrWhiteSpace(body))
                return parsed;

            // "\r\n" comes first so a CRLF ending splits once instead of leaving an extra empty
            // line.
            string[] lines = body.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();

                if (string.IsNullOrWhiteSpace(line))
                    continue;

                if (line.StartsWith("Requestor:", StringComparison.OrdinalIgnoreCase))
                {
                    // The inner scans do not move i, so the outer loop still visits the value
                    // lines afterwards. A value is taken from the first non-blank line unless that
                    // line already starts the next label.
                    for (int j = i + 1; j < lines.Length; j++)
                    {
                        string value = lines[j].Trim();

                        if (string.IsNullOrWhiteSpace(value))
                            continue;

                        if (value.StartsWith("Pin:", StringComparison.OrdinalIgnoreCase))
                            break;

                        parsed.Requestor = value;
                        break;
                    }

                    continue;
                }

                if (line.StartsWith("Pin:", StringComparison.OrdinalIgnoreCase))
                {
                    for (int j = i + 1; j < lines.Length; j++)
                    {
                        string value = lines[j].Trim();

                        if (string.IsNullOrWhiteSpace(value))
                            continue;

                        if (value.StartsWith("Groups", StringComparison.OrdinalIgnoreCase))
                            break;

                        parsed.Pin = value;
                        break;
                    }

                    continue;
                }

                // Every non-blank line until the message label or a "Submitted on" line adds
                // groups. For example, "  Choir, Youth ," followed by "[none]" adds Choir and
                // Youth and skips the bracketed line.
                if (line.StartsWith("Groups to send notifications to:", StringComparison.OrdinalIgnoreCase))
                {
                    for (int j = i + 1; j < lines.Length; j++)
                    {
                        string value = lines[j].Trim();

                        if (string.IsNullOrWhiteSpace(value))
                            continue;

                        if (value.StartsWith("Message Text:", StringComparison.OrdinalIgnoreCase))
                            break;

                        if (value.StartsWith("Submitted on"))
                            break;

                        // Ignore placeholder lines from the website.
                        if (value.StartsWith("[") && value.EndsWith("]"))
                            continue;

                        string[] pieces = value.Split(
                            new[] { ',' },
                            StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                        parsed.Groups.AddRange(pieces);
                    }

                    continue;
                }

                if (line.StartsWith("Message Text:", StringComparison.OrdinalIgnoreCase))
                {
                    var messageLines = new List<string>();

                    for (int j = i + 1; j < lines.Length; j++)
                    {
                        string value = lines[j].TrimEnd();

                        if (value == "--")
                            break;

                        if (value.StartsWith("This is a notification"))
                            break;

                        if (value.StartsWith("Submitted on"))
                            break;

                        // Blank lines before the first text are dropped. Later blank lines and the
                        // original untrimmed lines are kept so the message layout survives until
                        // the final Trim.
                        if (!string.IsNullOrWhiteSpace(value) || messageLines.Count > 0)
                            messageLines.Add(lines[j]);
                    }

                    parsed.MessageText = string.Join(Environment.NewLine, messageLines).Trim();
                    // Nothing after the message section is parsed.
                    break;
                }
            }

            return parsed;
        }
    }
}
