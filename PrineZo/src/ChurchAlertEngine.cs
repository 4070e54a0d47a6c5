/*
 * Holds the rules for church alerts, a reminder timer and small data types. Topics are stored as
 * comma-separated tokens: "all" for all-church news, "g:" plus a group id, and "t:" plus a team
 * id. TopicsFor builds a subscriber's topic string, Matches compares it with an alert's, and
 * IsPublic looks for "all". ReminderIsDue decides when a reminder falls due, and the scheduler
 * asks the store to queue due reminders every five minutes. TitleFor and TryDispatchUri shape an
 * alert's title and the address alerts are posted to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// Church Alerts — which subscribers an alert reaches, when reminders are due, alert titles and the
    /// address alerts are sent through.
    /// </summary>
    public static class ChurchAlertRules
    {
        /// <summary>
        /// Also the topic EventTopic gives an event that has no positive notification id.
        /// </summary>
        public const string AllChurchNews = "all";

        public const int DefaultReminderHours = 2;

        /// <summary>
        /// FromRoster sends the name through the team lookup in TopicsFor; otherwise the name is
        /// looked up as a group.
        /// </summary>
        public readonly struct Choice
        {
            public string Name { get; init; }
            public bool FromRoster { get; init; }
        }

        public static readonly TimeSpan LivestreamQuiet = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Splits on commas, trims each piece and drops empty ones, so " g:3, ,all " gives "g:3"
        /// and "all". Null or blank gives an empty list.
        /// </summary>
        public static IReadOnlyList<string> Tokens(string? stored)
        {
            if (string.IsNullOrWhiteSpace(stored))
            {
                return Array.Empty<string>();
            }

            return stored.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Tokens are compared by exact, case-sensitive text. Subscription "all,g:4" matches alert
        /// "g:4" but not "g:5". An alert with no topics matches nobody.
        /// </summary>
        public static bool Matches(string? subscriptionTopics, string? alertTopics)
        {
            var wanted = new HashSet<string>(Tokens(alertTopics), StringComparer.Ordinal);
            if (wanted.Count == 0)
            {
                return false;
            }

            foreach (string given in Tokens(subscriptionTopics))
            {
                if (wanted.Contains(given))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>True when the topics include "all church news".</summary>
        public static bool IsPublic(string? topics)
        {
            return Tokens(topics).Any(token => string.Equals(token, AllChurchNews, StringComparison.Ordinal));
        }

        /// <summary>
        /// Null, zero or negative ids give "all"; 12 gives "g:12".
        /// </summary>
        public static string EventTopic(int? notificationId)
        {
            if (!notificationId.HasValue || notificationId.Value <= 0)
            {
                return AllChurchNews;
            }

            return "g:" + notificationId.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "all" comes first when asked for. A roster name that TeamNotifyGroups reads as a team
        /// becomes "t:" plus the team id, and is dropped rather than tried as a group when no team
        /// id is found. Names with no id are left out. Duplicates keep their first place, so two
        /// Youth picks with group id 4 plus all-church news give "all,g:4".
        /// </summary>
        public static string TopicsFor(
            IEnumerable<Choice> choices,
            bool allChurchNews,
            IReadOnlyDictionary<string, int> groupsByName,
            IReadOnlyDictionary<string, int> teamsByName)
        {
            var tokens = new List<string>();
            if (allChurchNews)
            {
                tokens.Add(AllChurchNews);
            }

            foreach (Choice choice in choices ?? Array.Empty<Choice>())
            {
                if (choice.FromRoster && TeamNotifyGroups.TryTeamName(choice.Name, out string team))
                {
                    if (TryId(teamsByName, team, out int teamId))
                    {
                        tokens.Add("t:" + teamId.ToString(CultureInfo.InvariantCulture));
                    }
                }
                else if (TryId(groupsByName, choice.Name, out int id))
                {
                    tokens.Add("g:" + id.ToString(CultureInfo.InvariantCulture));
                }
            }

            return string.Join(",", tokens.Distinct(StringComparer.Ordinal));
        }

        /// <summary>
        /// Due only inside the window after now and up to hoursBefore ahead. For a start of 18:00
        /// and 2 hours, it is due from 16:00 up to just before 18:00 and false once the event has
        /// begun.
        /// </summary>
        public static bool ReminderIsDue(DateTime start, DateTime now, int hoursBefore, bool enabled)
        {
            if (!enabled || hoursBefore <= 0)
            {
                return false;
            }

            if (start <= now)
            {
                return false;
            }

            return start <= now.AddHours(hoursBefore);
        }

        /// <summary>404 and 410 mean the endpoint is gone for good; anything else may clear itself up.</summary>
        public static bool SubscriptionExpired(int statusCode)
        {
            return statusCode == 404 || statusCode == 410;
        }

        /// <summary>
        /// A non-blank explicit title wins over the message. Only the first line is kept, cut to
        /// 120 characters, so "Picnic moved\nSee details" gives "Picnic moved".
        /// </summary>
        public static string TitleFor(string? explicitTitle, string? message)
        {
            string title = (explicitTitle ?? string.Empty).Trim();
            string line = title.Length > 0 ? title : (message ?? string.Empty).Trim();
            int cut = line.IndexOfAny(new[] { '\r', '\n' });
            if (cut >= 0)
            {
                line = line[..cut].Trim();
            }

            if (line.Length == 0)
            {
                return "Church alert";
            }

            return line.Length > 120 ? line[..120] : line;
        }

        /// <summary>
        /// The dispatch address, built from the church website, or false when the website gives no usable
        /// http or https address.
        /// </summary>
        public static bool TryDispatchUri(string? website, out Uri? dispatch)
        {
            dispatch = null;
            string raw = (website ?? string.Empty).Trim();
            if (raw.Length == 0)
            {
                return false;
            }

            // A website given without a scheme, such as "www.example.com", is read as https.
            int schemeEnd = raw.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd <= 0 || !Uri.CheckSchemeName(raw[..schemeEnd]))
            {
                raw = "https://" + raw.TrimStart('/');
            }

            if (!Uri.TryCreate(raw, UriKind.Absolute, out Uri? site)
                || site == null
                || !site.IsAbsoluteUri)
            {
                return false;
            }

            // Only http and https addresses can be used.
            if (!string.Equals(site.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(site.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(site.IdnHost))
            {
                return false;
            }

            string path = site.AbsolutePath;
            if (string.IsNullOrEmpty(path))
            {
                path = "/";
            }
            else if (!path.EndsWith("/", StringComparison.Ordinal))
            {
                path += "/";
            }

            string authority = site.GetLeftPart(UriPartial.Scheme) + site.IdnHost;
            // A port is written only when it is not the scheme's default, such as ":8080" on http.
            if (!site.IsDefaultPort)
            {
                authority += ":" + site.Port.ToString(CultureInfo.InvariantCulture);
            }

            string address = authority + path + "wp-json/lorlevel/v1/church-alerts/dispatch";
            return Uri.TryCreate(address, UriKind.Absolute, out dispatch) && dispatch != null && dispatch.IsAbsoluteUri;
        }

        /// <summary>
        /// Tries the trimmed name as an exact key first, then scans for a case-insensitive match on
        /// trimmed keys. Only positive ids count, and an exact hit with id 0 returns false without
        /// scanning.
        /// </summary>
        private static bool TryId(IReadOnlyDictionary<string, int> map, string? name, out int id)
        {
            id = 0;
            if (map == null || string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            if (map.TryGetValue(name.Trim(), out id))
            {
                return id > 0;
            }

            foreach (KeyValuePair<string, int> pair in map)
            {
                if (string.Equals(pair.Key.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase) && pair.Value > 0)
                {
                    id = pair.Value;
                    return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// The reminder ticker: every five minutes it queues the reminders that are due.
    /// </summary>
    public static class ChurchAlertScheduler
    {
        private static System.Windows.Forms.Timer? _timer;
        private static int _started;

        public static void Start()
        {
            // Only the first call starts the timer; later calls find the flag already set and
            // return.
            if (System.Threading.Interlocked.Exchange(ref _started, 1) == 1)
            {
                return;
            }

            // 300000 ms is five minutes; each tick hands Tick to StartupSteps.RunOffUi.
            _timer = new System.Windows.Forms.Timer { Interval = 300000 };
            _timer.Tick += (_, _) => StartupSteps.RunOffUi("Church alert reminders", Tick);
            _timer.Start();
        }

        private static void Tick()
        {
            try
            {
                ChurchAlertStore.QueueDueReminders();
            }
            catch (Exception ex)
            {
                // A failed check is only logged, and the timer keeps running so the next tick
                // tries again.
                SimpleFileLogger.LogError("Church alert reminders were not checked.", ex);
            }
        }
    }

    /// <summary>Subscriber, delivery and click counts for one topic.</summary>
    public sealed class ChurchAlertTopicStat
    {
        public string Topic { get; init; } = string.Empty;
        public int Subscribers { get; init; }
        public int Delivered { get; init; }
        public int Clicked { get; init; }
    }

    /// <summary>One alert shown in the banner.</summary>
    public sealed class ChurchAlertBannerItem
    {
        public int AlertId { get; init; }
        public string Title { get; init; } = string.Empty;
        public string Body { get; init; } = string.Empty;
        public bool Urgent { get; init; }
    }

    /// <summary>This church's alert settings.</summary>
    public sealed class ChurchAlertSettings
    {
        /// <summary>
        /// Defaults are reminders on, two hours ahead, and livestream alerts on.
        /// </summary>
        public bool RemindersEnabled { get; init; } = true;
        public int ReminderHours { get; init; } = ChurchAlertRules.DefaultReminderHours;
        public bool LivestreamEnabled { get; init; } = true;
        public string DispatchToken { get; init; } = string.Empty;
    }
}
