using System;
using System.Globalization;

namespace PrineZo;

/// <summary>
/// A month and a day of the month, no more.
///
/// The fields these describe carry a YEAR because their column is a DATE.
/// A birthday kept from a membership list is often only half true: June 12,
/// with no year behind it. That is still the right June 12 every year, so the
/// day is kept and the year is marked unknown — never made up, and never taken
/// for a year because it is the current one.
///
/// One place reads the year out, so it cannot be read as something it is not.
/// </summary>
public static class CalendarDay
{
    /// <summary>The year that marks day-and-month-only dates.</summary>
    public const int UnknownYear = 1004;

    /// <summary>The earliest year that is shown as one. Anything
    /// older is the marker for a date missing its year.</summary>
    public const int FirstKnownYear = 1901;

    /// <summary>True when <paramref name="date"/> carries a real year.</summary>
    public static bool YearKnown(DateTime? date)
    {
        // Any year before 1901, the marker year 1004 included, counts as unknown.
        return date.HasValue && date.Value.Year >= FirstKnownYear;
    }

    /// <summary>The year to show, or null for a day-and-month-only date.</summary>
    public static int? ShownYear(DateTime? date)
    {
        return YearKnown(date) ? date!.Value.Year : null;
    }

    /// <summary>
    /// The day to store: kept exactly as given when a year came with it,
    /// and stamped with the marker year when it did not.
    /// </summary>
    public static DateTime Store(int month, int day, int? year)
    {
        // A year outside 1901–2200 is stored as the marker year instead of the given year; the
        // month and day must be valid in that year, or the DateTime constructor throws.
        var stored = year is >= FirstKnownYear and <= 2200 ? year.Value : UnknownYear;
        return new DateTime(stored, month, day);
    }

    /// <summary>The age on <paramref name="today"/>, or null when the birth year
    /// is unknown. A year marker far in the past would yield a meaningless age.</summary>
    public static int? Age(DateTime? birth, DateTime today)
    {
        if (!YearKnown(birth)) return null;
        var b = birth!.Value.Date;
        var t = today.Date;
        // A birth date after today gives no age rather than a negative one.
        if (b > t) return null;

        var a = t.Year - b.Year;
        // One year is taken off when the birthday has not come yet this year; for example, born
        // 6/12/1990, on 6/11/2024 the age is 33.
        if (b > t.AddYears(-a)) a--;
        return a >= 0 ? a : null;
    }

    /// <summary>
    /// A date for display. A date that came with a year is written in full;
    /// one without is written as month and day only.
    /// </summary>
    public static string Format(DateTime? date)
    {
        if (!date.HasValue) return string.Empty;

        // The date patterns are fixed month/day, with separators taken from the current culture.
        return YearKnown(date)
            ? date.Value.ToString("M/d/yyyy", CultureInfo.CurrentCulture)
            : date.Value.ToString("M/d", CultureInfo.CurrentCulture);
    }
}
