using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Rules for the visitor-follow-up module, kept off the form so they can be
    /// exercised without a database connection.
    /// </summary>
    public static class VisitorFollowUpPlan
    {
        public readonly struct Result
        {
            public ResultKind Kind { get; init; }

            /// <summary>Only set when <see cref="Kind"/> is <see cref="ResultKind.Staff"/>.</summary>
            public int? UserId { get; init; }

            public string Name { get; init; }
        }

        public enum ResultKind
        {
            /// <summary>A named staff member - store the id and the name.</summary>
            Staff,

            /// <summary>No staff configured, but the church's pastor - store the name only.</summary>
            Pastor,

            /// <summary>
            /// No visitor was chosen. This is checked before any staff or pastor rule.
            /// </summary>
            NeedVisitor,

            /// <summary>Staff are configured but none was chosen.</summary>
            NeedStaff,

            /// <summary>No staff configured and no pastor name - cannot assign at all.</summary>
            NoPastor
        }

        public const string OneDay = "1day";
        public const string ThreeDay = "3day";
        public const string OnDate = "date";
        public const string ChannelFollowUp = "follow-up";
        public const string HistoryAttempt = "attempt";
        public const string HistoryDone = "done";
        public const string StatusDone = "call_done";

        /// <summary>
        /// A row that is not yet done. The due filter also hides a row until its
        /// <c>snooze_until</c> has passed.
        /// </summary>
        public const string OpenSql = "(status IS NULL OR status <> 'call_done')";
        public const string DueSql = "(status IS NULL OR status <> 'call_done') AND (snooze_until IS NULL OR snooze_until <= @now)";

        /// <summary>
        /// The same, for a query that aliases its table as f.
        /// </summary>
        public const string AliasedDueSql = "(f.status IS NULL OR f.status <> 'call_done') AND (f.snooze_until IS NULL OR f.snooze_until <= @now)";

        /// <summary>
        /// A card only shows while its visitor is still on the roll; a card without a
        /// person id always shows.
        /// </summary>
        public const string PersonStillHereSql = "(f.person_id IS NULL OR f.person_id = 0 OR p.PersonId IS NOT NULL)";

        /// <summary>
        /// The same rule against a bare visitor_followup query, which does not alias its table.
        /// </summary>
        public const string PersonStillHereCountSql = "(person_id IS NULL OR person_id = 0 OR EXISTS (SELECT 1 FROM people person_still_here WHERE person_still_here.PersonId = visitor_followup.person_id))";

        /// <summary>
        /// First name plus last name; failing that the display name, then the place line.
        /// </summary>
        public static string DisplayTitle(string firstName, string lastName, string displayName, string placeLine)
        {
            // Trimming each part and then the joined string means a lone first or last name
            // carries no stray space.
            string composed = ((firstName ?? string.Empty).Trim() + " " + (lastName ?? string.Empty).Trim()).Trim();
            if (composed.Length > 0)
            {
                return composed;
            }

            string chatName = (displayName ?? string.Empty).Trim();
            if (chatName.Length > 0)
            {
                return chatName;
            }

            return (placeLine ?? string.Empty).Trim();
        }

        public static bool IsOpen(string status)
        {
            // Only the exact "call_done" status counts as done. Null and any other value are open.
            return !string.Equals(status, StatusDone, StringComparison.Ordinal);
        }

        /// <summary>
        /// A card is only worked when it is open and any snooze has passed.
        /// </summary>
        public static bool IsDue(string status, DateTime? snoozeUntil, DateTime now)
        {
            // A snooze ending exactly at now counts as due.
            return IsOpen(status) && (snoozeUntil is null || snoozeUntil.Value <= now);
        }

        /// <summary>
        /// Chooses the assignee and says why not. A church that records staff needs a
        /// chosen staff member; a church with none falls back to the pastor name.
        /// </summary>
        public static Result Plan(
            bool hasVisitor,
            int databaseStaffCount,
            string selectedName,
            int? selectedUserId,
            string pastorName)
        {
            if (!hasVisitor)
            {
                return new Result { Kind = ResultKind.NeedVisitor, Name = string.Empty };
            }

            // Zero or a negative count means no staff are recorded, so the pastor name is used
            // without a user id.
            if (databaseStaffCount <= 0)
            {
                string pastor = (pastorName ?? string.Empty).Trim();
                return pastor.Length == 0
                    ? new Result { Kind = ResultKind.NoPastor, Name = string.Empty }
                    : new Result { Kind = ResultKind.Pastor, Name = pastor, UserId = null };
            }

            string name = (selectedName ?? string.Empty).Trim();
            return name.Length == 0
                ? new Result { Kind = ResultKind.NeedStaff, Name = string.Empty }
                : new Result { Kind = ResultKind.Staff, Name = name, UserId = selectedUserId };
        }

        /// <summary>
        /// Chooses the snooze kind a row stores. The one-day and three-day snoozes keep
        /// their kind, any other snooze counts as a chosen date, and no snooze stores nothing.
        /// </summary>
        public static string Highlight(string kind, DateTime? until)
        {
            // Without an until date nothing is stored, whatever kind was passed.
            if (until is null)
            {
                return string.Empty;
            }

            if (string.Equals(kind, OneDay, StringComparison.Ordinal))
            {
                return OneDay;
            }

            if (string.Equals(kind, ThreeDay, StringComparison.Ordinal))
            {
                return ThreeDay;
            }

            // Any unrecognised kind, including null, is stored as a chosen date.
            return OnDate;
        }

        /// <summary>
        /// Formats the date into a caption, in the reader's culture unless one is given.
        /// </summary>
        public static string SnoozeCaption(DateTime until, string pattern, CultureInfo culture = null)
        {
            CultureInfo c = culture ?? CultureInfo.CurrentCulture;
            string day = until.ToString("ddd, MMM d", c);
            // The pattern receives the day as {0}. Example: "Snoozed until {0}" gives "Snoozed
            // until Tue, Mar 4" in an English culture.
            return string.Format(c, pattern ?? string.Empty, day);
        }

        /// <summary>
        /// E.164 so Twilio accepts whatever was typed in. Ten digits are taken as North
        /// American; other numbers need a leading plus. Returns empty rather than guessing.
        /// </summary>
        public static string ToE164(string phone)
        {
            string raw = (phone ?? string.Empty).Trim();
            // Punctuation, spaces and the plus sign are dropped, so "(555) 123-4567" gives ten
            // digits.
            string digits = new string(raw.Where(char.IsDigit).ToArray());

            if (digits.Length == 10)
            {
                // Ten digits are taken as North American even when a different country code was
                // typed with a plus.
                return "+1" + digits;
            }

            if (digits.Length == 11 && digits.StartsWith('1'))
            {
                return "+" + digits;
            }

            // Numbers that are not North American need an explicit leading plus and 8 to 15
            // digits. The 15-digit limit is the E.164 maximum.
            if (raw.StartsWith('+') && digits.Length >= 8 && digits.Length <= 15)
            {
                return "+" + digits;
            }

            return string.Empty;
        }

        /// <summary>
        /// Whether the Twilio account, token and sending number are all configured.
        /// </summary>
        public static bool TwilioReady()
        {
            return !string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioAccountSid)
                && !string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioAuthToken)
                && !string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioFromPhoneNumber);
        }

        /// <summary>
        /// The widest number in a worklist, measured and padded, kept between the
        /// minimum and maximum.
        /// </summary>
        public static int ColumnWidth(System.Collections.Generic.IEnumerable<string> phones, Font font, int minimum, int maximum)
        {
            int width = minimum;
            if (phones is not null && font is not null)
            {
                foreach (string phone in phones)
                {
                    if (string.IsNullOrEmpty(phone))
                    {
                        continue;
                    }

                    // 28 pixels of padding sit beside the measured text in the cell.
                    int measured = TextRenderer.MeasureText(phone, font).Width + 28;
                    if (measured > width)
                    {
                        width = measured;
                    }
                }
            }

            // The maximum is applied first and the minimum last, so if the maximum is below the
            // minimum, the minimum wins.
            if (width > maximum)
            {
                width = maximum;
            }

            return Math.Max(minimum, width);
        }
    }
}
