/*
 * Reads a prayer notification email line by line and fills a ParsedPrayerEmail with name, contact,
 * summary, full text and option flags. The HTML body is used unless it is blank, in which case the
 * text body is used. Either body is split into rows on line breaks and the listed <br> spellings,
 * and each trimmed row is matched case-insensitively by its leading label. Each field takes the
 * text after the first colon on its own row, and a later row with the same label overwrites an
 * earlier one. After the last row, the option flags go to PrayerPresentationRules to decide slide
 * inclusion.
 */
namespace PrineZo
{
    // Pulls the labelled fields out of the prayer notification email.
    // Lines look like "Full Prayer Request: ..." and "Short Version: ...". The body may
    // arrive as HTML (<br>) or with real newlines, so we split on both.
    public static class PrayerEmailParser
    {
        public static ParsedPrayerEmail Parse(string htmlBody, string textBody)
        {
            // A blank HTML body with a null text body gives an empty string, so parsing still runs
            // and simply matches no labels.
            string raw = string.IsNullOrWhiteSpace(htmlBody) ? textBody ?? string.Empty : htmlBody;
            ParsedPrayerEmail empty = new ParsedPrayerEmail();
            bool duringOption = false;
            bool staffFlag = false;

            string[] rows = raw.Split(
                new[] { "\r\n", "\n", "<br>", "<br/>", "<br />" },
                System.StringSplitOptions.None);

            foreach (string row in rows)
            {
                string line = row.Trim();
                // The "Your ..." prefix and the bare label both count, so "First Name: Ann" and
                // "Your First Name: Ann" fill the same field.
                if (line.StartsWith("Your First Name", System.StringComparison.OrdinalIgnoreCase) ||
                    line.StartsWith("First Name", System.StringComparison.OrdinalIgnoreCase))
                {
                    empty.FirstName = AfterColon(line);
                }
                else if (line.StartsWith("Your Last Name", System.StringComparison.OrdinalIgnoreCase) ||
                         line.StartsWith("Last Name", System.StringComparison.OrdinalIgnoreCase))
                {
                    empty.LastName = AfterColon(line);
                }
                else if (line.StartsWith("Your Email", System.StringComparison.OrdinalIgnoreCase) ||
                         line.StartsWith("Email", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Any row that starts with "Email" lands here, including a label such as
                    // "Email Address:".
                    empty.Email = AfterColon(line);
                }
                else if (line.StartsWith("Phone", System.StringComparison.OrdinalIgnoreCase))
                {
                    empty.Phone = AfterColon(line);
                }
                else if (line.StartsWith("Short Version", System.StringComparison.OrdinalIgnoreCase))
                {
                    empty.Summary = AfterColon(line);
                }
                else if (line.StartsWith("Full Prayer Request", System.StringComparison.OrdinalIgnoreCase))
                {
                    empty.Full = AfterColon(line);
                }
                else if (line.StartsWith("Options", System.StringComparison.OrdinalIgnoreCase))
                {
                    string optxt = AfterColon(line);
                    // Both flags come from the same Options row. "overhead, staff" sets both,
                    // which later makes IncludeInPowerPoint false.
                    duringOption = optxt.Contains("overhead", System.StringComparison.OrdinalIgnoreCase);
                    staffFlag = optxt.Contains("staff", System.StringComparison.OrdinalIgnoreCase);
                }
            }

            // The gate runs off the options text alone — see PrayerPresentationRules.
            empty.StaffOnly = staffFlag;
            empty.IncludeInPowerPoint =
                PrayerPresentationRules.IncludeInPresentation(duringOption, staffFlag);
            return empty;
        }

        private static string AfterColon(string line)
        {
            // Only the first colon splits, so "Phone: 555: ext 2" gives "555: ext 2". A row with
            // no colon gives an empty string.
            int at = line.IndexOf(':');
            return at >= 0 ? line.Substring(at + 1).Trim() : string.Empty;
        }
    }
}
