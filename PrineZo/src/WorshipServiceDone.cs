/*
 * Decides whether a worship plan's service has finished and what follows: nothing, remembering an
 * already finished plan, or marking it done with suggested use counts and the songs that lack a
 * CCLI number. Decide drives the path: it checks validity and the 14-day lookback, computes a
 * start time with ServiceStart and tests it with WindowHasEnded. The start time falls back from
 * item start times to stated ministry times to a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleVel.HostedDb;

namespace PrineZo
{
    public readonly record struct WorshipUseCounts(bool Copies, bool Streaming, bool Other);

    public readonly record struct WorshipServiceDoneAction(
        WorshipServiceDoneKind Kind,
        int PlanId,
        WorshipUseCounts Counts,
        IReadOnlyList<string> MissingCcliTitles);

    public static class WorshipServiceDone
    {
        public const int LookbackDays = 14;

        /// <summary>
        /// The comparison is strict, so at exactly start plus WindowAfter the window is still open.
        /// </summary>
        public static bool WindowHasEnded(DateTime startLocal, DateTime nowLocal)
        {
            return nowLocal > startLocal + PresentationServiceSelection.WindowAfter;
        }

        /// <summary>
        /// The earliest item start wins, so items at 10:30 and 9:15 give 9:15 on the service date.
        /// With no item times it uses the latest ministry clock stated for that weekday, and only
        /// then the default start.
        /// </summary>
        public static DateTime ServiceStart(DateTime serviceDate, IEnumerable<TimeSpan?> itemStarts, string ministryTimes)
        {
            TimeSpan? earliest = null;
            if (itemStarts != null)
            {
                foreach (var value in itemStarts)
                {
                    if (value == null)
                        continue;
                    var time = value.Value;
                    if (!earliest.HasValue || time < earliest.Value)
                        earliest = time;
                }
            }
            if (earliest.HasValue)
                return serviceDate.Date + earliest.Value;

            TimeSpan? latest = LatestMinistryTime(serviceDate.DayOfWeek, ministryTimes);
            return serviceDate.Date + (latest ?? PresentationManifestBuilder.DefaultStart);
        }

        /// <summary>
        /// Reuses the previous finished plan's choices; with no such plan, copies and streaming are
        /// on and other is off.
        /// </summary>
        public static WorshipUseCounts CountsFrom(WorshipPlan lastDone)
        {
            if (lastDone == null || !lastDone.Done)
                return new WorshipUseCounts(true, true, false);
            return new WorshipUseCounts(lastDone.CountCopies, lastDone.CountStreaming, lastDone.CountOther);
        }

        public static WorshipServiceDoneAction Decide(WorshipPlan plan, DateTime nowLocal, string ministryTimes,
            bool alreadyRemembered, WorshipPlan lastDone)
        {
            var none = Array.Empty<string>();
            // The checks run in a fixed order, and only a plan that passes all of them can reach
            // Remember or Mark.
            if (plan == null || plan.PlanId <= 0 || alreadyRemembered || plan.Items == null || plan.Items.Count == 0)
                return new WorshipServiceDoneAction(WorshipServiceDoneKind.None, plan?.PlanId ?? 0, default(WorshipUseCounts), none);

            DateTime serviceDay = plan.ServiceDate.Date;
            // Accepts today and back to exactly 14 days ago, so with today as day D, a plan dated
            // D-15 or D+1 yields None.
            if (serviceDay > nowLocal.Date || serviceDay < nowLocal.Date.AddDays(-LookbackDays))
                return new WorshipServiceDoneAction(WorshipServiceDoneKind.None, plan.PlanId, default(WorshipUseCounts), none);

            DateTime start = ServiceStart(plan.ServiceDate, plan.Items.Select(item => item.StartTime), ministryTimes);
            if (!WindowHasEnded(start, nowLocal))
                return new WorshipServiceDoneAction(WorshipServiceDoneKind.None, plan.PlanId, default(WorshipUseCounts), none);

            // An already done plan only needs to be remembered, so no counts or titles are
            // computed for it.
            if (plan.Done)
                return new WorshipServiceDoneAction(WorshipServiceDoneKind.Remember, plan.PlanId, default(WorshipUseCounts), none);

            return new WorshipServiceDoneAction(
                WorshipServiceDoneKind.Mark,
                plan.PlanId,
                CountsFrom(lastDone),
                MissingCcliTitles(plan));
        }

        /// <summary>
        /// Collects the trimmed titles of song items with a blank CCLI number, in plan order. Null
        /// items and empty titles are skipped, and among titles that match ignoring case under the
        /// current culture, only the first is kept.
        /// </summary>
        public static IReadOnlyList<string> MissingCcliTitles(WorshipPlan plan)
        {
            var missing = new List<string>();
            if (plan?.Items == null)
                return missing;
            var seen = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var item in plan.Items)
            {
                if (item == null)
                    continue;
                if (!string.Equals(WorshipItemKinds.Normalize(item.Kind), "song", StringComparison.Ordinal))
                    continue;
                if (!string.IsNullOrWhiteSpace(item.CcliNumber))
                    continue;
                string title = (item.Title ?? string.Empty).Trim();
                if (title.Length == 0 || !seen.Add(title))
                    continue;
                missing.Add(title);
            }
            return missing;
        }

        /// <summary>
        /// Returns null when no stated clock falls on that weekday.
        /// </summary>
        private static TimeSpan? LatestMinistryTime(DayOfWeek day, string ministryTimes)
        {
            TimeSpan? latest = null;
            var clocks = ServiceTimeWindows.StatedClocks(ministryTimes);
            foreach (var clock in clocks)
            {
                if (clock.Day != day)
                    continue;
                if (!latest.HasValue || clock.Time > latest.Value)
                    latest = clock.Time;
            }
            return latest;
        }
    }
}
