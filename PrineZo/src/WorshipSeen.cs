/*
 * Holds the attendance rules and the sermon-note arrival mail. WorshipSeenRules is pure logic:
 * LastRollTaken builds a newest-first list of recent roll days, IsDue reads a window of day facts
 * in that order, and DistinctPresent counts people across class and worship rolls.
 * WorshipSermonArrival takes the newest mailbox notes, stores them, and emails the configured
 * recipients once per service date and body, keeping the sent keys in a JSON file in the local
 * data directory. WorshipSermonFields pulls the speaker and scripture out of a notes body for that
 * email.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using LorleVel.HostedDb;

namespace PrineZo
{
    /// <summary>
    /// One past roll day for one person: whether they were expected on the list that day and
    /// whether they were seen in any way.
    /// </summary>
    public sealed class WorshipDayFact
    {
        public DateTime Date { get; init; }
        public bool OnList { get; init; }
        public bool Seen { get; init; }
    }

    public static class WorshipSeenRules
    {
        public const int DefaultSundays = 3;
        public const string ServiceName = "";

        /// <summary>
        /// Any one form of presence is enough, so a guest visit alone marks a person as seen.
        /// </summary>
        public static bool Seen(bool classPresent, bool guestVisit, bool worshipPresent)
        {
            return classPresent || guestVisit || worshipPresent;
        }

        /// <summary>
        /// Merges both date sources, drops the time of day and any day after today, removes
        /// duplicates, and returns the newest days first. A count below 1 is raised to 1, and if
        /// there are fewer days than requested, only those days are returned.
        /// </summary>
        public static System.Collections.Generic.List<DateTime> LastRollTaken(
            System.Collections.Generic.IEnumerable<DateTime> classSessionDates,
            System.Collections.Generic.IEnumerable<DateTime> worshipRollDates,
            int count, DateTime today)
        {
            int take = count < 1 ? 1 : count;
            DateTime end = today.Date;
            return (classSessionDates ?? Array.Empty<DateTime>())
                .Concat(worshipRollDates ?? Array.Empty<DateTime>())
                .Select(day => day.Date)
                .Where(day => day <= end)
                .Distinct()
                .OrderByDescending(day => day)
                .Take(take)
                .ToList();
        }

        /// <summary>
        /// Due only when each of the first requiredSundays entries shows the person on the list and
        /// not seen; in LastRollTaken's order these are the most recent days. With requiredSundays
        /// 3, a window whose third entry is seen returns false, and so does a window with only two
        /// entries.
        /// </summary>
        public static bool IsDue(bool ruleOn, bool onStandingRoll, bool oneSundayOnly, int requiredSundays,
            System.Collections.Generic.IReadOnlyList<WorshipDayFact> window)
        {
            if (!ruleOn || !onStandingRoll || oneSundayOnly)
                return false;
            int take = requiredSundays < 1 ? 1 : requiredSundays;
            if (window == null || window.Count < take)
                return false;
            for (int i = 0; i < take; i++)
            {
                var day = window[i];
                if (day.Seen || !day.OnList)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Someone present at both counts once: class ids 1 and 2 with worship ids 2, 3 and 0 give
        /// 3, because ids of 0 or below are skipped.
        /// </summary>
        public static int DistinctPresent(System.Collections.Generic.IEnumerable<int> classPresentIds,
            System.Collections.Generic.IEnumerable<int> worshipPresentIds)
        {
            var ids = new System.Collections.Generic.HashSet<int>();
            Add(ids, classPresentIds);
            Add(ids, worshipPresentIds);
            return ids.Count;
        }

        private static void Add(System.Collections.Generic.HashSet<int> ids,
            System.Collections.Generic.IEnumerable<int> source)
        {
            if (source == null)
                return;
            foreach (int id in source)
            {
                if (id > 0)
                    ids.Add(id);
            }
        }
    }

    public static class WorshipSermonArrival
    {
        /// <summary>
        /// Ties one service date to one exact body using a rolling hash with multiplier 31 that
        /// wraps on overflow. The body "ab" hashes to 19442, so the key is the date as yyyy-MM-dd,
        /// a colon, then 19442. An edited body usually gives a new key.
        /// </summary>
        public static string Key(DateTime serviceDate, string body)
        {
            string text = body ?? string.Empty;
            int hash = 17;
            foreach (char character in text)
                hash = unchecked((hash * 31) + character);
            return serviceDate.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ":"
                + hash.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits on commas, semicolons and line breaks, trims each part, and keeps only parts that
        /// have an @ after the first character. Repeats are dropped ignoring case, which keeps the
        /// first spelling and the input order.
        /// </summary>
        public static List<string> Addresses(string raw)
        {
            var result = new List<string>();
            foreach (string part in (raw ?? string.Empty).Split(
                         new[] { ',', ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var address = part.Trim();
                if (address.Length == 0 || address.IndexOf('@') <= 0)
                    continue;
                if (!result.Contains(address, StringComparer.OrdinalIgnoreCase))
                    result.Add(address);
            }
            return result;
        }

        public static void PullNewest()
        {
            try
            {
                if (!SermonMailboxReader.TryLatest(out var serviceDate, out var body))
                    return;
                var store = SermonNotesStore.ForActiveChurch();
                // New or changed notes are saved and the method returns without notifying; only
                // notes already stored with identical text reach NotifySaved from here.
                if (!store.TryGet(serviceDate, out var existing) || !string.Equals(existing, body, StringComparison.Ordinal))
                {
                    store.Save(serviceDate, body);
                    return;
                }
                NotifySaved(serviceDate, body);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller carries on.
                SimpleFileLogger.LogError("Could not check the sermon mailbox for new notes.", ex);
            }
        }

        /// <summary>
        /// Does nothing for a blank body, for a key already in the sent list, or when no recipient
        /// survives Addresses; exceptions are logged rather than thrown.
        /// </summary>
        public static void NotifySaved(DateTime serviceDate, string body)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(body))
                    return;
                string key = Key(serviceDate, body);
                var sent = LoadSent();
                if (sent.Contains(key, StringComparer.Ordinal))
                    return;

                var settings = WorshipPlannerSettings.Load(null);
                var recipients = Addresses(settings.SermonNotify);
                if (recipients.Count == 0)
                    return;

                var fields = WorshipSermonFields.Read(body);
                string date = serviceDate.ToString("dddd, MMMM d, yyyy", System.Globalization.CultureInfo.CurrentCulture);
                string subject = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Worship_SermonArrivedSubject"), date);
                string text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Worship_SermonArrivedBody"), date, fields.Speaker, fields.Scripture);
                bool queued = MailOutbox.TryEnqueue(new QueuedMail
                {
                    Subject = subject,
                    Recipients = recipients,
                    Body = text
                });
                // The key is recorded only after the mail is queued, so a failed enqueue is tried
                // again on the next call.
                if (!queued)
                {
                    SimpleFileLogger.LogWarning("Sermon notes arrived for " + date + " and the email was not queued.", null);
                    return;
                }

                sent.Add(key);
                // Only the 40 newest keys are kept, dropping the oldest from the front; once a key
                // is dropped, it no longer blocks a repeat email.
                if (sent.Count > 40)
                    sent.RemoveRange(0, sent.Count - 40);
                SaveSent(sent);
                SimpleFileLogger.LogInfo("Sermon notes arrival was emailed for " + date + ".");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not email that sermon notes arrived.", ex);
            }
        }

        private static string SentPath()
        {
            return Path.Combine(LocalDatabaseSettings.DataDirectory, "worship-sermon-notified.json");
        }

        private static List<string> LoadSent()
        {
            try
            {
                string path = SentPath();
                // A missing, unreadable or malformed file counts as an empty list, so earlier keys
                // stop suppressing repeats; other exception types still propagate.
                if (!File.Exists(path))
                    return new List<string>();
                var loaded = JsonSerializer.Deserialize<List<string>>(File.ReadAllText(path));
                return loaded ?? new List<string>();
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
            {
                return new List<string>();
            }
        }

        private static void SaveSent(List<string> sent)
        {
            string path = SentPath();
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrWhiteSpace(directory))
                Directory.CreateDirectory(directory);
            File.WriteAllText(path, JsonSerializer.Serialize(sent));
        }
    }

    public readonly struct WorshipSermonFields
    {
        public bool Found { get; init; }
        public string Speaker { get; init; }
        public string Scripture { get; init; }

        /// <summary>
        /// A blank body gives Found false with empty strings; any other body is parsed and gives
        /// Found true, even if both fields come back empty.
        /// </summary>
        public static WorshipSermonFields Read(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
                return new WorshipSermonFields { Found = false, Speaker = string.Empty, Scripture = string.Empty };
            var outline = SermonNotesOutline.Parse(body);
            return new WorshipSermonFields
            {
                Found = true,
                Speaker = (outline.Speaker ?? string.Empty).Trim(),
                Scripture = (outline.Scripture ?? string.Empty).Trim()
            };
        }
    }
}
