/*
 * Reads the church's public Google calendar for a date range and reduces each event to a
 * CalendarHit carrying only its id, title, start, all-day flag and location. Load asks the main
 * instance for the feed pages, passes each event through Map, and reports the result as a
 * ClerkCalendarLoad. Events that Map rejects are dropped without any error.
 */
using Google.Apis.Calendar.v3.Data;

namespace PrineZo
{
    /// <summary>Read-only calendar bridge. It does not copy public descriptions.</summary>
    public static class ClerkCalendarRead
    {
        /// <summary>
        /// With no main instance or an unconfigured feed, the result is (false, false, empty,
        /// true). A failed read or any thrown exception gives (true, false, rows, false). Success
        /// gives (true, true, rows, false).
        /// </summary>
        public static ClerkCalendarLoad Load(DateTime start, DateTime end)
        {
            List<ClerkAgendaRules.CalendarHit> rows = new();
            try
            {
                if (PrineZoMain.Instance == null)
                    return new ClerkCalendarLoad(false, false, rows, true);
                GooglePublicCalendarRead feed = PrineZoMain.Instance.ReadPublicCalendarPages(start, end);
                if (!feed.Configured)
                    return new ClerkCalendarLoad(false, false, rows, true);
                if (!feed.Ok)
                    return new ClerkCalendarLoad(true, false, rows, false);
                // Skipping null hits means rows can be shorter than feed.Events.
                foreach (Event item in feed.Events)
                {
                    ClerkAgendaRules.CalendarHit hit = Map(item);
                    if (hit != null)
                        rows.Add(hit);
                }
                return new ClerkCalendarLoad(true, true, rows, false);
            }
            catch (Exception ex)
            {
                // Rows mapped before the exception are still returned, but with the failure flags.
                SimpleFileLogger.LogError("The church Google calendar could not be read.", ex);
                return new ClerkCalendarLoad(true, false, rows, false);
            }
        }

        private static ClerkAgendaRules.CalendarHit Map(Event item)
        {
            // Extended properties are intentionally ignored; only title, time and place cross the privacy line.
            if (item == null || string.IsNullOrWhiteSpace(item.Id) || string.IsNullOrWhiteSpace(item.Summary))
                return null;

            bool all = false;
            // Today is only a starting value; it never reaches the result, because the last branch
            // returns null.
            DateTime when = DateTime.Today;
            // DateTime drops the offset, so When keeps the clock time as the feed gave it, with no
            // conversion to local time.
            if (item.Start?.DateTimeDateTimeOffset != null)
                when = item.Start.DateTimeDateTimeOffset.Value.DateTime;
            else if (!string.IsNullOrWhiteSpace(item.Start?.Date) &&
                     DateTime.TryParse(item.Start.Date, out DateTime date))
            {
                // A date-only start becomes midnight of that day and marks the event all-day.
                // TryParse uses the current culture.
                when = date.Date;
                all = true;
            }
            else
                return null;

            return new ClerkAgendaRules.CalendarHit
            {
                EventId = item.Id.Trim(),
                Title = item.Summary.Trim(),
                When = when,
                AllDay = all,
                Location = (item.Location ?? string.Empty).Trim()
            };
        }
    }
}
