using System.Globalization;

namespace PrineZo;

/// <summary>The after-hours install window: times of day on the half hour, written "HH:mm".</summary>
public static class UpdateWindow
{
    /// <summary>Every half hour of the day, for the From and To pickers.</summary>
    public static IEnumerable<TimeSpan> Choices()
    {
        for (int minutes = 0; minutes < 24 * 60; minutes += 30)
        {
            yield return TimeSpan.FromMinutes(minutes);
        }
    }

    public static string Format(TimeSpan time)
    {
        return time.Hours.ToString("00", CultureInfo.InvariantCulture) + ":" + time.Minutes.ToString("00", CultureInfo.InvariantCulture);
    }

    /// <summary>"HH:mm" as a time of day; anything else gives <paramref name="fallback"/>, read the same way (or midnight).</summary>
    public static TimeSpan ParseOr(string text, string fallback)
    {
        if (TryParse(text, out TimeSpan time) || TryParse(fallback, out time))
        {
            return time;
        }
        return TimeSpan.Zero;
    }

    /// <summary>
    /// True when <paramref name="now"/> falls in [start, end). A window whose end is earlier than
    /// its start runs over midnight; a window that starts and ends at the same time is empty.
    /// </summary>
    public static bool Contains(TimeSpan start, TimeSpan end, TimeSpan now)
    {
        if (start == end)
        {
            return false;
        }
        return start < end ? now >= start && now < end : now >= start || now < end;
    }

    private static bool TryParse(string text, out TimeSpan time)
    {
        time = TimeSpan.Zero;
        return TimeSpan.TryParseExact((text ?? string.Empty).Trim(), @"hh\:mm", CultureInfo.InvariantCulture, out time)
            && time >= TimeSpan.Zero && time < TimeSpan.FromDays(1);
    }
}
