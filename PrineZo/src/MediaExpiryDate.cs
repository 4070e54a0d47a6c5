using System.Globalization;

namespace PrineZo;

/// <summary>Turns a media expiry date into month/day text and back.</summary>
public static class MediaExpiryDate
{
    /// <summary>Formats the month/day pair of a date.</summary>
    public static string MonthDay(DateTime date) => date.ToString("M/d", CultureInfo.CurrentCulture);

    /// <summary>Resolves a clear/no-expiry value or one concrete calendar date for the requested year.</summary>
    public static bool TryParse(string monthDay, int year, out DateTime date)
    {
        date = DateTime.MinValue;
        string text = (monthDay ?? string.Empty).Trim();
        // Empty text is a successful parse meaning no expiry, and leaves the date at
        // DateTime.MinValue.
        if (text.Length == 0)
            return true;
        // Years outside 1980 to 2200 are rejected before any parsing.
        if (year < 1980 || year > 2200)
            return false;

        string[] formats = { "M/d", "MM/dd", "M/d/yyyy", "MM/dd/yyyy" };
        // Current culture is tried first and invariant second, so 3/14 still parses under a
        // day-first culture. Any year typed in the text is dropped in favour of the requested
        // year.
        if (!DateTime.TryParseExact(text, formats, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime candidate)
            && !DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out candidate))
            return false;
        try
        {
            // For example 2/29 with year 2025 throws here and returns false.
            date = new DateTime(year, candidate.Month, candidate.Day);
            return true;
        }
        catch (ArgumentOutOfRangeException)
        {
            // February 29 is unavailable in non-leap years.
            return false;
        }
    }
}
