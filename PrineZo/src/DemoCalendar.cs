/*
 * Produces fixed demo calendar content for any month: three personal dates on fixed days plus a
 * generated set of timed church events. Events walks the month day by day and builds each
 * DemoCalendarEvent through At. Entries then turns both the fixed dates and those events into
 * DemoCalendarEntry lines keyed by day of month. Nothing is stored between calls, so the same year
 * and month always give the same lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo;

/// <summary>
/// One line in a calendar cell. Day is only the day of the month, so it has meaning only alongside
/// the year and month passed to Entries.
/// </summary>
public sealed class DemoCalendarEntry
{
    public int Day { get; init; }
    public string Text { get; init; } = string.Empty;
}

/// <summary>
/// Sample dates for the Office tab and Reports calendar. Names and times match data.sql so the screenshots agree.
/// </summary>
public static class DemoCalendarSamples
{
    public const int HelenBirthdayDay = 4;
    public const int MilesBirthdayDay = 12;
    public const int AnniversaryDay = 19;

    public const string SundaySchool = "Example Sunday School";
    public const string Worship = "Example Worship";
    public const string ChoirPractice = "Example Choir Practice";
    public const string FellowshipMeal = "Example Fellowship Meal";

    public const string SamplePayer = "John Sample";
    public const string SampleAccountNumber = "000123456789";
    public const string SampleCheckNumber = "1001";
    public const string SampleCheckAmount = "25.00";
    public const string SampleCheckResource = "PrineZo.Demo.DemoSampleCheck.png";

    public static readonly string[] EventNames =
    {
        SundaySchool, Worship, ChoirPractice, FellowshipMeal
    };

    /// <summary>
    /// The fixed birthday and anniversary lines come first, then each event in date order. Days 4,
    /// 12 and 19 exist in every month, so the three fixed entries always fit.
    /// </summary>
    public static IReadOnlyList<DemoCalendarEntry> Entries(int year, int month)
    {
        // Years before 2000 and months outside 1 through 12 give an empty list. The upper bound
        // reads a constant whose value is 12.
        if (year < 2000 || month < 1 || month > MilesBirthdayDay)
            return Array.Empty<DemoCalendarEntry>();

        List<DemoCalendarEntry> entries = new()
        {
            new DemoCalendarEntry { Day = HelenBirthdayDay, Text = BirthdayLine("Helen", "Marlowe") },
            new DemoCalendarEntry { Day = MilesBirthdayDay, Text = BirthdayLine("Miles", "Okonkwo") },
            new DemoCalendarEntry { Day = AnniversaryDay, Text = AnniversaryLine("Jonah", "Helen", "Marlowe") },
        };

        foreach (DemoCalendarEvent ev in Events(year, month))
            entries.Add(new DemoCalendarEntry { Day = ev.Start.Day, Text = EventLine(ev.Name, ev.Start) });

        return entries;
    }

    public static IReadOnlyList<DemoCalendarEvent> Events(int year, int month)
    {
        if (year < 2000 || month < 1 || month > MilesBirthdayDay)
            return Array.Empty<DemoCalendarEvent>();

        int days = DateTime.DaysInMonth(year, month);
        List<DemoCalendarEvent> events = new();
        bool choirDone = false;
        bool dinnerDone = false;

        // Every Sunday gets two services, while choir and the meal happen once each, on the first
        // Wednesday and the first Saturday. June 2025 starts on a Sunday: its five Sundays give
        // ten events, choir lands on the 4th and the meal on the 7th, for twelve in all.
        for (int day = 1; day <= days; day++)
        {
            DateTime date = new DateTime(year, month, day);
            if (date.DayOfWeek == DayOfWeek.Sunday)
            {
                events.Add(At(SundaySchool, date, 9, 0, 10, 0));
                events.Add(At(Worship, date, 10, 30, 11, 30));
            }
            else if (!choirDone && date.DayOfWeek == DayOfWeek.Wednesday)
            {
                choirDone = true;
                events.Add(At(ChoirPractice, date, 18, 0, 19, 30));
            }
            else if (!dinnerDone && date.DayOfWeek == DayOfWeek.Saturday)
            {
                dinnerDone = true;
                events.Add(At(FellowshipMeal, date, 17, 30, 19, 0));
            }
        }

        return events;
    }

    public static string BirthdayLine(string first, string last)
        => "B: " + first + " " + last;

    public static string AnniversaryLine(string husband, string wife, string last)
        => "A: " + husband + " & " + wife + " " + last;

    /// <summary>
    /// The time is always formatted with en-US whatever the user's culture, so 18:00 prints as
    /// "6:00 PM".
    /// </summary>
    public static string EventLine(string name, DateTime start)
        => name + " " + start.ToString("h:mm tt", English);

    private static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-US");

    private static DemoCalendarEvent At(
        string name,
        DateTime day,
        int startHour,
        int startMinute,
        int endHour,
        int endMinute)
    {
        // Start and end fall on the same date with seconds set to zero, so no event here crosses
        // midnight.
        DateTime start = new DateTime(day.Year, day.Month, day.Day, startHour, startMinute, 0);
        DateTime end = new DateTime(day.Year, day.Month, day.Day, endHour, endMinute, 0);
        return new DemoCalendarEvent(name, start, end);
    }

}

/// <summary>
/// Immutable value holding an event's name and its start and end times.
/// </summary>
public readonly struct DemoCalendarEvent
{
    public DemoCalendarEvent(string name, DateTime start, DateTime end)
    {
        Name = name;
        Start = start;
        End = end;
    }

    public string Name { get; }
    public DateTime Start { get; }
    public DateTime End { get; }
}
