/*
 * Decides whether a Kiosk or Calendar screen should be blank under a weekly schedule of On
 * windows, and when the next window opens. IsBlank filters out Staff, disabled schedules and
 * unlisted roles, then asks IsOpen. IsOpen tests each window through Covers, which parses times
 * with TryTime and checks days with Listed.
 */
using System;
using System.Globalization;

namespace PrineZo;

public static class DisplayScheduleClock
{
    /// <summary>True while this PC should show the blank screen.</summary>
    public static bool IsBlank(PcDisplaySchedule schedule, PcDisplayRole role, DateTimeOffset localNow)
    {
        if (role == PcDisplayRole.Staff || schedule == null || !schedule.Enabled) return false;
        if (!schedule.BlankRoles.Exists(blank => ThisPcDisplaysConfig.IsRole(blank, role))) return false;
        return !IsOpen(schedule, localNow);
    }

    /// <summary>True inside any On window.</summary>
    public static bool IsOpen(PcDisplaySchedule schedule, DateTimeOffset localNow)
    {
        foreach (var window in schedule.On)
            if (Covers(window, localNow)) return true;
        return false;
    }

    /// <summary>
    /// The first local minute the schedule opens a window again, searching eight days ahead. Null when none is found.
    /// </summary>
    public static DateTimeOffset? NextOpen(PcDisplaySchedule schedule, DateTimeOffset localNow)
    {
        if (schedule == null) return null;
        // Seconds are dropped and one minute is added, so the result is strictly after the current
        // minute. At most 8 × 1440 = 11,520 minutes are tested.
        var next = new DateTimeOffset(localNow.Year, localNow.Month, localNow.Day,
                                      localNow.Hour, localNow.Minute, 0, localNow.Offset).AddMinutes(1);
        var end = next.AddDays(8);
        while (next < end)
        {
            if (IsOpen(schedule, next)) return next;
            next = next.AddMinutes(1);
        }
        return null;
    }

    /// <summary>
    /// The closed screen's wording. Takes a pattern rather than hard-coding one, so the caller's active language wins.
    /// </summary>
    public static string ClosedMessage(PcDisplaySchedule schedule, DateTimeOffset localNow, string sentence)
    {
        var next = NextOpen(schedule, localNow);
        var time = next.HasValue ? next.Value.ToString("h:mm tt", CultureInfo.CurrentCulture) : string.Empty;
        return string.Format(CultureInfo.CurrentCulture, sentence, time);
    }

    private static bool Covers(PcDisplayHours window, DateTimeOffset local)
    {
        // A window with an unparsable time, or with From equal to To, never covers anything.
        if (!TryTime(window.From, out var from) || !TryTime(window.To, out var to) || from == to) return false;
        var now = new TimeSpan(local.Hour, local.Minute, 0);
        // A same-day window is half-open: From 09:00 To 17:00 covers 09:00 through 16:59 on listed
        // days.
        if (from < to) return now >= from && now < to && Listed(window, local.DayOfWeek);
        // For an overnight window From 22:00 To 06:00 listed for Fri only: Friday 23:00 passes
        // here. Saturday 03:00 reaches the last line and is covered because Friday is listed.
        // Saturday 07:00 is rejected by the To check.
        if (now >= from && Listed(window, local.DayOfWeek)) return true;
        if (now >= to) return false;
        return Listed(window, local.AddDays(-1).DayOfWeek);
    }

    private static bool Listed(PcDisplayHours window, DayOfWeek day)
    {
        // Days are matched as three-letter English DayOfWeek names, case-insensitively after
        // trimming. Null entries never match.
        var name = day == DayOfWeek.Sunday ? "Sun" : day.ToString().Substring(0, 3);
        return window.Days.Exists(item => string.Equals(item?.Trim(), name, StringComparison.OrdinalIgnoreCase));
    }

    private static bool TryTime(string text, out TimeSpan time)
    {
        time = default;
        if (string.IsNullOrWhiteSpace(text)) return false;
        var parts = text.Trim().Split(':');
        // Accepts H:MM with digits only, hours 0–23 and minutes 0–59. Parts after the second are
        // ignored, so 08:30:00 reads as 08:30, while 24:00 is rejected.
        if (parts.Length < 2 ||
            !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var hours) ||
            !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var minutes) ||
            hours < 0 || hours > 23 || minutes < 0 || minutes > 59)
            return false;
        time = new TimeSpan(hours, minutes, 0);
        return true;
    }
}
