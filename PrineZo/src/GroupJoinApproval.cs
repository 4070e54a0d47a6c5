    using System;
    using System.Collections.Generic;
    using System.Globalization;

    namespace PrineZo
    {
        // Sends a group join email; a failure is logged, never thrown.
        internal static class GroupJoinMail
        {
            public static void TrySend(string to, string subject, string body)
            {
                string address = (to ?? string.Empty).Trim();
                // A blank address or subject returns quietly, with no send and no log entry.
                if (address.Length == 0 || string.IsNullOrWhiteSpace(subject))
                {
                    return;
                }

                try
                {
                    BrevoEmail.Instance.SendChurchNotificationAsync(
                        subject.Trim(),
                        new List<string> { address },
                        body ?? string.Empty,
                        false).GetAwaiter().GetResult();
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogError("A group join email could not be sent.", exception);
                }
            }
        }


        public sealed class GroupJoinDraft
        {
            public int GroupId { get; set; }
            public int PersonId { get; set; }
            public int RequestId { get; set; }
            public string GroupName { get; set; } = string.Empty;
            public string Name { get; set; } = string.Empty;
            public string Email { get; set; } = string.Empty;
        }

        public sealed class GroupJoinOutcome
        {
            public bool Reached { get; set; }
            public bool Changed { get; set; }
            public string GroupName { get; set; } = string.Empty;
            public string Email { get; set; } = string.Empty;
        }

        // Keeps the spots arithmetic, the statuses and the mail round trip testable without a database.
        public static class GroupJoinRules
        {
            public const string Pending = "Pending";
            public const string Approved = "Approved";
            public const string Declined = "Declined";
            public const string Open = "Open";
            public const string Closed = "Closed";
            public const string NoLimit = "No limit";

            // Blank asks for no limit; otherwise a whole number from 0 through 10000.
            public static bool TrySpots(string text, out int spots)
            {
                spots = 0;
                string trimmed = (text ?? string.Empty).Trim();
                // Blank gives true with spots at zero; zero capacity means no limit in SpotsLeft,
                // so an explicit "0" also means no limit.
                if (trimmed.Length == 0)
                {
                    return true;
                }

                if (trimmed.Length > 5
                    || !int.TryParse(
                        trimmed,
                        NumberStyles.None,
                        CultureInfo.InvariantCulture,
                        out int value)
                    || value < 0
                    || value > 10000)
                {
                    return false;
                }

                spots = value;
                return true;
            }

            // Capacity zero or less is no limit; a negative member count counts as none seated, and the
            // figure never drops below zero.
            public static int? SpotsLeft(int capacity, int memberCount)
            {
                if (capacity <= 0)
                {
                    return null;
                }

                int seated = Math.Max(0, memberCount);
                // For example, capacity 10 with 12 members gives 0 rather than -2, which makes
                // IsOpen report the group closed.
                return Math.Max(0, capacity - seated);
            }

            public static bool IsOpen(bool openForJoin, int capacity, int memberCount)
            {
                if (!openForJoin)
                {
                    return false;
                }

                int? left = SpotsLeft(capacity, memberCount);
                return left == null || left.Value > 0;
            }

            public static string Status(bool openForJoin, int capacity, int memberCount)
            {
                return IsOpen(openForJoin, capacity, memberCount) ? Open : Closed;
            }

            /// <summary>
            /// The request id alone forms the key, so two drafts with the same RequestId share one
            /// queue entry.
            /// </summary>
            public static string QueueIdentity(int requestId)
            {
                return "groupjoin:" + requestId.ToString(CultureInfo.InvariantCulture);
            }

            public static string QueueTitle(GroupJoinDraft draft)
            {
                string name = string.IsNullOrWhiteSpace(draft.Name) ? "Member" : draft.Name.Trim();
                string group = string.IsNullOrWhiteSpace(draft.GroupName) ? "Group" : draft.GroupName.Trim();
                return name + " — " + group;
            }

            /// <summary>
            /// MailBody and TryParseMail form a round trip: each field sits on its own "Label:
            /// value" line, and OneLine keeps a value with a line break from adding a fake line.
            /// </summary>
            public static string MailBody(GroupJoinDraft draft)
            {
                return "GroupId: "
                    + draft.GroupId.ToString(CultureInfo.InvariantCulture)
                    + "\nPersonId: "
                    + draft.PersonId.ToString(CultureInfo.InvariantCulture)
                    + "\nRequestId: "
                    + draft.RequestId.ToString(CultureInfo.InvariantCulture)
                    + "\nGroup: " + OneLine(draft.GroupName)
                    + "\nName: " + OneLine(draft.Name)
                    + "\nEmail: " + OneLine(draft.Email);
            }

            // GroupId and PersonId must be positive; a missing or unreadable RequestId reads as zero.
            public static bool TryParseMail(string body, out GroupJoinDraft draft)
            {
                draft = new GroupJoinDraft();
                string text = body ?? string.Empty;
                if (!int.TryParse(
                        Field(text, "GroupId"),
                        NumberStyles.None,
                        CultureInfo.InvariantCulture,
                        out int groupId)
                    || groupId <= 0)
                {
                    return false;
                }

                if (!int.TryParse(
                        Field(text, "PersonId"),
                        NumberStyles.None,
                        CultureInfo.InvariantCulture,
                        out int personId)
                    || personId <= 0)
                {
                    return false;
                }

                // The result is ignored on purpose: a missing RequestId reads as zero, and
                // NumberStyles.None already rejects a sign.
                int.TryParse(
                    Field(text, "RequestId"),
                    NumberStyles.None,
                    CultureInfo.InvariantCulture,
                    out int requestId);
                draft.GroupId = groupId;
                draft.PersonId = personId;
                draft.RequestId = requestId < 0 ? 0 : requestId;
                draft.GroupName = Field(text, "Group");
                draft.Name = Field(text, "Name");
                draft.Email = Field(text, "Email");
                return true;
            }

            public static string ResultSubject(bool approved)
            {
                return approved ? Strings.GroupJoin_ApprovedSubject : Strings.GroupJoin_DeclinedSubject;
            }

            public static string ResultBody(bool approved, string groupName)
            {
                string group = string.IsNullOrWhiteSpace(groupName) ? "the group" : groupName.Trim();
                string pattern = approved ? Strings.GroupJoin_ApprovedBody : Strings.GroupJoin_DeclinedBody;
                // The text is formatted in the current culture with the group name as argument
                // {0}; a blank name becomes "the group".
                return string.Format(CultureInfo.CurrentCulture, pattern, group);
            }

            private static string Field(string body, string label)
            {
                // Matching is ordinal and case-sensitive, and needs the colon followed by a space;
                // the longer "GroupId: " label never matches a search for "Group: ".
                string wanted = label + ": ";
                foreach (string line in body.Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n'))
                {
                    string trimmed = line.Trim();
                    if (trimmed.StartsWith(wanted, StringComparison.Ordinal))
                    {
                        return trimmed.Substring(wanted.Length).Trim();
                    }
                }

                return string.Empty;
            }

            private static string OneLine(string value)
            {
                return (value ?? string.Empty)
                    .Replace("\r", " ", StringComparison.Ordinal)
                    .Replace("\n", " ", StringComparison.Ordinal)
                    .Trim();
            }
        }
    }
