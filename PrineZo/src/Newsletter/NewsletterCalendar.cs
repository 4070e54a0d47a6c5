/*
 * Turns a month of calendar events into a printable month grid. Build keeps only events that are
 * public, have a title and start in the given month, then groups them by day of month. Each day
 * cell shows at most three lines in start order, and any further lines spill into a shared "also
 * this month" list that is itself capped. The grid is padded with blank cells before day 1 by
 * weekday and after the last day to fill rows of seven. WallCalendarConnection is the separate
 * check that must pass before any calendar read.
 */
using System.Globalization;

namespace PrineZo.Newsletter;

public readonly struct NewsletterCalendarEvent
{
    public DateTime Start { get; init; }
    public string? Title { get; init; }
    public string? Visibility { get; init; }
    public bool AllDay { get; init; }
}

public static class NewsletterCalendarRules
{
    /// <summary>
    /// Blank or null visibility counts as public. Only "private" and "confidential", in any letter
    /// case, hide an event, so values such as "default" or "public" pass.
    /// </summary>
    public static bool IsPublic(string? visibility)
    {
        if (string.IsNullOrWhiteSpace(visibility))
        {
            return true;
        }

        return !visibility.Equals("private", StringComparison.OrdinalIgnoreCase)
            && !visibility.Equals("confidential", StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>
/// What must be true before the newsletter may try to read the wall calendar.
/// </summary>
public static class WallCalendarConnection
{
    public const string NotReady = "The wall calendar is not connected to Google Calendar on this computer, so the calendar page cannot be made.";

    /// <summary>True when the saved key and Google calendar id are present.</summary>
    public static bool IsReady(string? apiKey, string? publicCalendarId)
    {
        return !string.IsNullOrWhiteSpace(apiKey) && !string.IsNullOrWhiteSpace(publicCalendarId);
    }
}

public sealed class NewsletterDayCell
{
    public int Day { get; init; }
    public IReadOnlyList<string> Lines { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Number of events that day beyond the shown lines, for example 5 events gives 2, and 3 or
    /// fewer gives 0. Padding cells keep Day 0 and no lines.
    /// </summary>
    public int Extra { get; init; }
}

public sealed class NewsletterMonthGrid
{
    /// <summary>
    /// Most lines a day cell shows before the rest move to the "also this month" list.
    /// </summary>
    public const int LinesPerDay = 3;
    /// <summary>
    /// Most overflow lines kept in AlsoThisMonth. MoreCount holds how many past this cap were
    /// dropped.
    /// </summary>
    public const int AlsoLines = 8;

    public IReadOnlyList<NewsletterDayCell> Cells { get; init; } = Array.Empty<NewsletterDayCell>();
    public IReadOnlyList<string> AlsoThisMonth { get; init; } = Array.Empty<string>();
    public int MoreCount { get; init; }
}

public static class NewsletterMonthLayout
{
    public static NewsletterMonthGrid Build(DateTime month, IEnumerable<NewsletterCalendarEvent> events)
    {
        // Only year and month of the argument are used; its day and time are ignored.
        var first = new DateTime(month.Year, month.Month, 1);
        var days = DateTime.DaysInMonth(first.Year, first.Month);
        var byDay = new Dictionary<int, List<NewsletterCalendarEvent>>();

        if (events != null)
        {
            foreach (var item in events)
            {
                if (!NewsletterCalendarRules.IsPublic(item.Visibility) || string.IsNullOrWhiteSpace(item.Title))
                {
                    continue;
                }

                // Compares the start's year and month as stored, with no time-zone conversion, so
                // an event is filed under the calendar date its Start already carries.
                if (item.Start.Year != first.Year || item.Start.Month != first.Month)
                {
                    continue;
                }

                if (!byDay.TryGetValue(item.Start.Day, out var list))
                {
                    list = new List<NewsletterCalendarEvent>();
                    byDay[item.Start.Day] = list;
                }

                list.Add(item);
            }
        }

        var cells = new List<NewsletterDayCell>();
        var also = new List<string>();
        // DayOfWeek counts Sunday as 0, so weeks start on Sunday; a month whose first day is a
        // Wednesday gets 3 blank cells first.
        var offset = (int)first.DayOfWeek;

        for (var pad = 0; pad < offset; pad++)
        {
            cells.Add(new NewsletterDayCell());
        }

        for (var day = 1; day <= days; day++)
        {
            byDay.TryGetValue(day, out var list);
            list ??= new List<NewsletterCalendarEvent>();
            // Orders the day's events by start time, so midnight-start events come first.
            // List.Sort is not stable, so events with equal starts have no fixed order.
            list.Sort((a, b) => a.Start.CompareTo(b.Start));

            var picked = new List<string>();
            for (var i = 0; i < list.Count; i++)
            {
                var line = Line(list[i]);
                if (i < NewsletterMonthGrid.LinesPerDay)
                {
                    picked.Add(line);
                    continue;
                }

                // Overflow lines carry the short month name and day in the current culture, giving
                // a line like "Mar 14 7:00 PM Choir". They collect in day order, then start order.
                also.Add(first.ToString("MMM", CultureInfo.CurrentCulture) + " " + day + " " + line);
            }

            cells.Add(new NewsletterDayCell
            {
                Day = day,
                Lines = picked,
                Extra = Math.Max(0, list.Count - NewsletterMonthGrid.LinesPerDay)
            });
        }

        // Example: a 31-day month starting on Saturday has 6 + 31 = 37 cells and is padded to 42,
        // six full weeks.
        while (cells.Count % 7 != 0)
        {
            cells.Add(new NewsletterDayCell());
        }

        var more = 0;
        IReadOnlyList<string> cut = also;
        // Example: 11 overflow lines keep the first 8 and set MoreCount to 3.
        if (also.Count > NewsletterMonthGrid.AlsoLines)
        {
            more = also.Count - NewsletterMonthGrid.AlsoLines;
            cut = also.Take(NewsletterMonthGrid.AlsoLines).ToList();
        }

        return new NewsletterMonthGrid
        {
            Cells = cells,
            AlsoThisMonth = cut,
            MoreCount = more
        };
    }

    private static string Line(NewsletterCalendarEvent item)
    {
        // Title cannot be blank here because Build skips untitled events before calling Line.
        var title = item.Title!.Trim();
        if (item.AllDay)
        {
            return title;
        }

        // "t" is the short time pattern of the current culture, so the format follows the
        // machine's settings.
        return item.Start.ToString("t", CultureInfo.CurrentCulture) + " " + title;
    }
}
