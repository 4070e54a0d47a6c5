using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// Which waiting items the Approval Queue lists, and how a snoozed item is named. The queue
    /// reads website prayers, benevolence requests, website forms and facility reservations from
    /// their own sources; everything else overdue (visitor follow-ups, tasks, visitation and the
    /// like) is "direct work" it adds from the overdue list.
    /// </summary>
    public static class ApprovalQueueRoster
    {
        private static readonly HashSet<string> OwnSources = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "approval_queue", "prayer_request", "benevolence", "facility_request",
        };

        /// <summary>
        /// The snooze key of one item, e.g. "prayer_request:12". The queue key is trimmed and
        /// lower-cased, so a row saved with other casing still matches.
        /// </summary>
        public static string Key(string queueKey, int itemId) =>
            (queueKey ?? string.Empty).Trim().ToLowerInvariant() + ":" + itemId.ToString(CultureInfo.InvariantCulture);

        /// <summary>True for an overdue item the queue adds itself; false for blank keys and the queue's own sources.</summary>
        public static bool IsDirectWork(string queueKey)
        {
            string key = (queueKey ?? string.Empty).Trim();
            return key.Length > 0 && !OwnSources.Contains(key);
        }
    }
}
