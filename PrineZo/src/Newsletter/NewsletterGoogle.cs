/*
 * Reads one month from the wall calendar's public Google calendar and turns the items into
 * NewsletterCalendarEvent rows. It first checks that a key and calendar id exist, then asks for
 * the span from the first of the month to the first of the next. After the call it reads the
 * shared failure flag on PrineZoMain. Every failure, including a thrown exception, comes back as a
 * result with Ready false and a message rather than as an error.
 */
using System.Globalization;

namespace PrineZo.Newsletter;

public sealed class NewsletterGoogleRead
{
    /// <summary>
    /// True only on the success path; failure results carry Message and an empty Events list.
    /// </summary>
    public bool Ready { get; init; }
    public string Message { get; init; } = string.Empty;
    public IReadOnlyList<NewsletterCalendarEvent> Events { get; init; } = Array.Empty<NewsletterCalendarEvent>();
    public string CalendarName { get; init; } = string.Empty;
}

public static class NewsletterGoogleMonth
{
    public static NewsletterGoogleRead Load(DateTime month)
    {
        var key = MelronorIntegrationDefaults.EffectiveGoogleCalendarApiKey;
        var id = FormApplicationSettings.Instance.GetPublicCalendarId();

        // Without both settings no request is made at all.
        if (!WallCalendarConnection.IsReady(key, id))
        {
            return new NewsletterGoogleRead
            {
                Message = WallCalendarConnection.NotReady
            };
        }

        var first = new DateTime(month.Year, month.Month, 1);

        try
        {
            var (items, name) = PrineZoMain.Instance.ListGooglePublicCalendar(first, first.AddMonths(1), false);

            // The flag is read straight after the call so it reflects this request, and it wins
            // over any items that came back.
            if (PrineZoMain.Instance.LastPublicCalendarRequestFailed)
            {
                return new NewsletterGoogleRead
                {
                    Message = "Google Calendar did not return this month. Open Wall Calendar settings and check the connection."
                };
            }

            var rows = new List<NewsletterCalendarEvent>();

            foreach (var item in items ?? new List<Google.Apis.Calendar.v3.Data.Event>())
            {
                // Items with no usable start time or date are dropped.
                if (!TrySpan(item, out var when, out var allDay))
                {
                    continue;
                }

                // Same public and title filter that Build applies later; titles are trimmed here.
                if (!NewsletterCalendarRules.IsPublic(item.Visibility) || string.IsNullOrWhiteSpace(item.Summary))
                {
                    continue;
                }

                rows.Add(new NewsletterCalendarEvent
                {
                    Start = when,
                    Title = item.Summary.Trim(),
                    Visibility = item.Visibility ?? string.Empty,
                    AllDay = allDay
                });
            }

            return new NewsletterGoogleRead
            {
                Ready = true,
                Events = rows,
                CalendarName = name ?? string.Empty
            };
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Newsletter could not read the wall calendar", ex);
            return new NewsletterGoogleRead
            {
                Message = "Google Calendar did not return this month. Open Wall Calendar settings and check the connection."
            };
        }
    }

    private static bool TrySpan(Google.Apis.Calendar.v3.Data.Event item, out DateTime when, out bool allDay)
    {
        allDay = false;
        when = default;

        if (item.Start?.DateTimeDateTimeOffset != null)
        {
            // Takes the offset's clock time without converting to local time, so a 19:00 start
            // keeps 19:00 whatever its offset.
            when = item.Start.DateTimeDateTimeOffset.Value.DateTime;
            return true;
        }

        // All-day items carry only a date string; DateTime.TryParse reads it in the current
        // culture and gives midnight, which puts all-day items first when Build sorts a day.
        if (string.IsNullOrEmpty(item.Start?.Date)
            || !DateTime.TryParse(item.Start.Date, out when))
        {
            return false;
        }

        allDay = true;
        return true;
    }
}
