/*
 * Runs one pass of overdue work-item alerts. It reads settings, overdue items and already-sent
 * levels from PrineZoDatabase, then asks OverdueAlertRules which levels are due and how to group
 * them into messages. Before sending, it claims each daily digest and each alert line in the
 * database and drops lines whose claim fails. After sending, delivered lines are marked sent,
 * while claimed but undelivered lines and digests are released for a later pass. The pause in
 * OverdueAlertLanguage is checked at the start and again before each send.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace PrineZo
{
    public static class OverdueAlertCycle
    {
        public static async Task RunAsync(DateTime now, string adminEmail, string churchName)
        {
            // A pause at the start skips even the schema check and all database reads.
            if (OverdueAlertLanguage.IsPaused)
            {
                OverdueAlertLanguage.LogSuppressed("A pass did not read overdue items or send alerts.");
                return;
            }
            PrineZoDatabase database = PrineZoDatabase.Instance;
            database.EnsureOverdueAlertSchema();
            OverdueAlertSettings settings = database.ReadOverdueAlertSettings();
            if (!settings.Enabled)
                return;
            List<OverdueWorkItem> items = database.ListOverdueWorkItems(now);
            HashSet<OverdueSentKey> sent = database.ReadOverdueSentKeys();
            IReadOnlyList<OverdueDueLevel> due = OverdueAlertRules.DueLevels(items, settings, sent, now);
            // Returns before any recipient lookup when nothing is due.
            if (due.Count == 0)
                return;
            Dictionary<string, IReadOnlyList<OverdueAlertRecipient>> recipients =
                database.ResolveOverdueRecipientMap(due, adminEmail);
            List<int> personIds = new List<int>();
            foreach (IReadOnlyList<OverdueAlertRecipient> set in recipients.Values)
            {
                foreach (OverdueAlertRecipient recipient in set)
                {
                    // Recipients without a positive PersonId are left out of the preference
                    // lookup.
                    if (recipient.PersonId > 0)
                        personIds.Add(recipient.PersonId);
                }
            }
            Dictionary<int, OverdueAlertPreference> preferences =
                database.ReadOverdueAlertPreferences(personIds);
            HashSet<string> digestsSent = database.ReadOverdueDigestsSent(now.Date);
            // Days overdue are keyed by queue key and item id joined with a bar, so queue X item
            // 42 gives X|42. Line builds the same key and uses 0 when it is absent.
            Dictionary<string, int> days = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (OverdueWorkItem item in items)
                days[item.QueueKey + "|" + item.ItemId.ToString(CultureInfo.InvariantCulture)] =
                    OverdueAlertRules.DaysOverdue(item.OverdueSince, now);
            // Runs before planning, so a signed-in person's blank language is already filled from
            // the app setting when cultures are chosen.
            ApplySavedLanguages(recipients);
            string churchDefault = OverdueAlertLanguage.ReadChurchDefault();
            IReadOnlyList<OverdueAlertMessage> plan = OverdueAlertRules.PlanMessages(due, recipients,
                preferences, digestsSent, (item, culture) => Line(item, days, culture), churchDefault);
            if (plan.Count == 0)
                return;
            List<OverdueAlertMessage> messages = new List<OverdueAlertMessage>();
            foreach (OverdueAlertMessage message in plan)
            {
                // A summary is kept only if this pass claims the recipient's digest for today.
                // Other messages pass through without a digest claim.
                if (!message.IsSummary ||
                    database.TryClaimOverdueDigest(message.Recipient.RecipientKey, now.Date,
                        DateTime.UtcNow))
                    messages.Add(message);
            }
            HashSet<OverdueSentKey> owned = new HashSet<OverdueSentKey>();
            foreach (OverdueAlertMessage message in messages)
            {
                List<OverdueAlertLine> fresh = new List<OverdueAlertLine>();
                foreach (OverdueAlertLine line in message.Lines)
                {
                    OverdueSentKey key = new OverdueSentKey(line.QueueKey, line.ItemId, line.LevelId);
                    // The same item level can appear in several messages. The first successful
                    // claim in this pass owns it, and later messages reuse that ownership instead
                    // of claiming again. A line whose claim fails is dropped.
                    if (!owned.Contains(key) && !database.TryClaimOverdueAlert(line.QueueKey, line.ItemId,
                            line.LevelId, DateTime.UtcNow))
                    {
                        continue;
                    }
                    owned.Add(key);
                    fresh.Add(line);
                }
                message.Lines = fresh;
            }
            HashSet<OverdueSentKey> delivered = new HashSet<OverdueSentKey>();
            Dictionary<OverdueSentKey, string> deliveredChannel =
                new Dictionary<OverdueSentKey, string>();
            Dictionary<OverdueSentKey, string> deliveredDetail =
                new Dictionary<OverdueSentKey, string>();
            foreach (OverdueAlertMessage message in messages)
            {
                // A message left with no lines sends nothing and gives back its digest claim.
                if (message.Lines.Count == 0)
                {
                    if (message.IsSummary)
                        database.ReleaseOverdueDigest(message.Recipient.RecipientKey, now.Date);
                    continue;
                }
                // The pause is checked again before every send, because capture or a language
                // refresh may start during the pass. The line claims are released by the loop at
                // the end.
                if (OverdueAlertLanguage.IsPaused)
                {
                    if (message.IsSummary)
                        database.ReleaseOverdueDigest(message.Recipient.RecipientKey, now.Date);
                    OverdueAlertLanguage.LogSuppressed(
                        "A claimed overdue alert was left unsent.");
                    continue;
                }
                OverdueSendResult result = await OverdueAlertSender
                    .SendAsync(message, churchName, now).ConfigureAwait(true);
                // A rejected send releases the digest claim, and its lines stay undelivered. A
                // rejection caused by the pause is logged as suppressed rather than as an error.
                if (!result.Accepted)
                {
                    if (message.IsSummary)
                        database.ReleaseOverdueDigest(message.Recipient.RecipientKey, now.Date);
                    if (OverdueAlertLanguage.IsPausedResult(result) ||
                        OverdueAlertLanguage.IsPaused)
                    {
                        OverdueAlertLanguage.LogSuppressed("An overdue alert was not sent. " +
                            result.Detail);
                    }
                    else
                    {
                        SimpleFileLogger.LogError("An overdue alert was not sent. " + result.Detail);
                    }
                    continue;
                }
                if (message.IsSummary)
                    database.MarkOverdueDigestSent(message.Recipient.RecipientKey, now.Date);
                foreach (OverdueAlertLine line in message.Lines)
                {
                    OverdueSentKey key = new OverdueSentKey(line.QueueKey, line.ItemId, line.LevelId);
                    delivered.Add(key);
                    // When several delivered messages carry the same key, the last one's channel
                    // and detail are recorded.
                    deliveredChannel[key] = result.Channel;
                    deliveredDetail[key] = result.Detail;
                    SimpleFileLogger.LogInfo("Overdue alert sent: " + line.QueueKey + " " +
                        line.ItemId.ToString(CultureInfo.InvariantCulture) + " level " +
                        line.LevelId.ToString(CultureInfo.InvariantCulture) + " via " + result.Channel + ".");
                }
            }
            // Each delivered key is marked once, after all sends are done.
            foreach (OverdueSentKey key in delivered)
                database.MarkOverdueAlertSent(key.QueueKey, key.ItemId, key.LevelId,
                    deliveredChannel[key], deliveredDetail[key], DateTime.UtcNow);
            // Owned keys that no message delivered are released so a later pass can claim them
            // again.
            foreach (OverdueSentKey key in owned)
            {
                if (!delivered.Contains(key))
                    database.ReleaseOverdueAlert(key.QueueKey, key.ItemId, key.LevelId);
            }
        }

        private static void ApplySavedLanguages(Dictionary<string,
            IReadOnlyList<OverdueAlertRecipient>> recipients)
        {
            // If the signed-in person cannot be read, the id stays 0 and ApplySignedInAppSetting
            // changes nothing.
            int signedInPersonId = 0;
            try
            {
                signedInPersonId = Security.UserContext.Current?.PersonId ?? 0;
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning(
                    "The signed-in person could not be read while choosing overdue alert languages. " +
                    "People keep the language stored on their record.", error);
            }
            string appLanguage = OverdueAlertLanguage.ReadAppUserSetting();
            foreach (IReadOnlyList<OverdueAlertRecipient> set in recipients.Values)
            {
                OverdueAlertLanguage.ApplySignedInAppSetting(set, signedInPersonId, appLanguage);
            }
        }

        /// <summary>
        /// Builds a line as label, colon, title, then the days text in parentheses. The queue label
        /// stands in for a blank title, and English stands in for a null culture.
        /// </summary>
        private static string Line(OverdueWorkItem item, Dictionary<string, int> days,
            CultureInfo culture)
        {
            CultureInfo locale = culture ?? AppLanguage.English;
            string label = OverdueAlertRules.QueueLabel(item.QueueKey, locale);
            string title = string.IsNullOrWhiteSpace(item.Title) ? label : item.Title;
            int value = days.TryGetValue(item.QueueKey + "|" +
                item.ItemId.ToString(CultureInfo.InvariantCulture), out int stored) ? stored : 0;
            return label + ": " + title + " (" +
                string.Format(locale, Strings.Get("Overdue_DaysOverdue", locale), value) + ")";
        }
    }
}
