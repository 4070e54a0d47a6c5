using System.Globalization;
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// Start and End are times of day within Day; a span never crosses midnight, since Later caps End
/// at 23:59:59.
/// </summary>
public readonly record struct ServiceSpan(DayOfWeek Day, TimeSpan Start, TimeSpan End);

/// <summary>One stated service clock. Unlike a ServiceSpan this is a single instant.</summary>
public readonly record struct StatedServiceTime(DayOfWeek Day, TimeSpan Time);

/// <summary>The church's stated service times, turned into the moments the booth fallback has to cover.</summary>
public static class ServiceTimeWindows
{
    /// <summary>Reads text such as "Sunday 9:30 & 11:00 AM, Wednesday 6:30 PM".</summary>
    static readonly Regex Token = new(
        @"(?<day>sundays?|mondays?|tuesdays?|wednesdays?|thursdays?|fridays?|saturdays?|domingos?|lunes|martes|mi[eé]rcoles|jueves|viernes|s[aá]bados?|segunda(?:-feira)?|ter[cç]a(?:-feira)?|quarta(?:-feira)?|quinta(?:-feira)?|sexta(?:-feira)?|일요일|월요일|화요일|수요일|목요일|금요일|토요일)" +
        @"|(?<time>\b\d{1,2}(?::\d{2})?\s*(?:a\.?\s*m\.?|p\.?\s*m\.?)|\b\d{1,2}:\d{2}\b)",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>Walks open a quarter hour before service, which is when people actually arrive.</summary>
    public static readonly TimeSpan Lead = TimeSpan.FromMinutes(15);

    /// <summary>Long enough to cover a service and the walk-in tail after it, and to keep the two parts of a 9:30 and 11:00 Sunday in one window.</summary>
    public static readonly TimeSpan Tail = TimeSpan.FromMinutes(90);

    /// <summary>Times further apart than this on the same day are treated as two services rather than one long one.</summary>
    public static readonly TimeSpan SplitGap = TimeSpan.FromHours(3);

    /// <summary>Every clock the church states, with the day it sits under, in the order it was written, each day and time once.</summary>
    public static IReadOnlyList<StatedServiceTime> StatedClocks(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return Array.Empty<StatedServiceTime>();

        DayOfWeek? day = null;
        var stated = new List<StatedServiceTime>();
        var seen = new HashSet<(DayOfWeek, TimeSpan)>();
        // A time only counts after a day word, and a day stays in force for every time after it
        // until the next day word, so "Sunday 9:30 & 11:00" gives two Sunday clocks.
        foreach (Match match in Token.Matches(text))
        {
            if (match.Groups["day"].Success) { day = DayOf(match.Groups["day"].Value); continue; }
            if (!day.HasValue || !TryTime(match.Groups["time"].Value, out var time)) continue;
            // The pair set drops a repeated day and time while the list keeps the first written
            // order.
            if (seen.Add((day.Value, time))) stated.Add(new StatedServiceTime(day.Value, time));
        }
        return stated;
    }

    public static IReadOnlyList<ServiceSpan> Parse(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return Array.Empty<ServiceSpan>();

        DayOfWeek? day = null;
        var on = new Dictionary<DayOfWeek, List<TimeSpan>>();
        foreach (Match match in Token.Matches(text))
        {
            if (match.Groups["day"].Success) { day = DayOf(match.Groups["day"].Value); continue; }
            if (!day.HasValue || !TryTime(match.Groups["time"].Value, out var time)) continue;
            if (!on.TryGetValue(day.Value, out var times)) { times = new(); on[day.Value] = times; }
            // Duplicates on one day are dropped so they cannot split or stretch a window.
            if (!times.Contains(time)) times.Add(time);
        }

        var spans = new List<ServiceSpan>();
        foreach (var pair in on)
        {
            pair.Value.Sort();
            // Times further apart than SplitGap are different services, each with its own window.
            var start = pair.Value[0];
            var latest = pair.Value[0];
            // Running one past the end lets the last group close through the same path as a gap.
            for (var i = 1; i <= pair.Value.Count; i++)
            {
                // The gap is measured from the latest time in the group, not its start. Sunday
                // 9:30 and 11:00 are 1.5 hours apart and join into 9:15 to 12:30; 9:30 and 18:00
                // are 8.5 hours apart and form two spans.
                var closes = i == pair.Value.Count || pair.Value[i] - latest > SplitGap;
                if (!closes) { latest = pair.Value[i]; continue; }

                spans.Add(new ServiceSpan(pair.Key, Earlier(start, Lead), Later(latest, Tail)));
                if (i < pair.Value.Count) { start = pair.Value[i]; latest = pair.Value[i]; }
            }
        }
        return spans;
    }

    /// <summary>A key that changes once per service occurrence and not at all during one. Outside every span the answer is null, there is nothing to watch then.</summary>
    public static string? KeyAt(IReadOnlyList<ServiceSpan> spans, DateTime local)
    {
        if (spans == null) return null;
        var time = local.TimeOfDay;
        foreach (var span in spans)
            if (span.Day == local.DayOfWeek && time >= span.Start && time < span.End)
                return $"{span.Day}-{((int)span.Start.TotalMinutes).ToString(CultureInfo.InvariantCulture)}";
        return null;
    }

    /// <summary>
    /// Clamped at midnight so a very early time cannot produce a negative start.
    /// </summary>
    static TimeSpan Earlier(TimeSpan time, TimeSpan lead) { var start = time - lead; return start < TimeSpan.Zero ? TimeSpan.Zero : start; }

    /// <summary>
    /// Clamped to the last second of the day so a late service does not roll into the next day.
    /// </summary>
    static TimeSpan Later(TimeSpan time, TimeSpan tail) { var end = time + tail; var floor = new TimeSpan(23, 59, 59); return end > floor ? floor : end; }

    static bool TryTime(string raw, out TimeSpan time)
    {
        time = default;
        var text = (raw ?? string.Empty).Trim().ToLowerInvariant().Replace(" ", "");
        var pm = text.Contains("pm", StringComparison.Ordinal) || text.Contains("p.m", StringComparison.Ordinal);
        var am = text.Contains("am", StringComparison.Ordinal) || text.Contains("a.m", StringComparison.Ordinal);
        // The meridiem is detected first and then stripped, so the rest splits as plain hour and
        // minute.
        text = text.Replace("a.m.", "").Replace("p.m.", "").Replace("am", "").Replace("pm", "").Replace(".", "");

        var parts = text.Split(':');
        if (parts.Length == 0 || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var hour)) return false;
        var minute = 0;
        if (parts.Length > 1 && !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out minute)) return false;
        // This range check runs before the meridiem handling, so "13 PM" passes here and is
        // rejected just below.
        if (hour < 0 || hour > 23 || minute < 0 || minute > 59) return false;

        if (am || pm)
        {
            // With a meridiem the hour must be 1 to 12: 12 AM becomes 0, 12 PM stays 12, and 7 PM
            // becomes 19.
            if (hour < 1 || hour > 12) return false;
            if (hour == 12) hour = am ? 0 : 12;
            else if (pm) hour += 12;
        }
        else if (hour <= 7)
        {
            // Church notation often drops the meridiem entirely, and a worship service is never in the small hours, so a bare small hour is an afternoon or evening time written without the PM.
            hour += 12;
        }

        time = new TimeSpan(hour, minute, 0);
        return true;
    }

    static DayOfWeek? DayOf(string word)
    {
        var w = (word ?? string.Empty).Trim().ToLowerInvariant();
        if (w.StartsWith("sun", StringComparison.Ordinal) || w.StartsWith("domingo", StringComparison.Ordinal) || w == "일요일") return DayOfWeek.Sunday;
        if (w.StartsWith("mon", StringComparison.Ordinal) || w == "lunes" || w.StartsWith("segunda", StringComparison.Ordinal) || w == "월요일") return DayOfWeek.Monday;
        // "ter" matches "terça" and "terca" in either spelling; the English days above cannot
        // start that way.
        if (w.StartsWith("tue", StringComparison.Ordinal) || w == "martes" || w.StartsWith("ter", StringComparison.Ordinal) || w == "화요일") return DayOfWeek.Tuesday;
        // "mi" must be tested here, before Thursday and Saturday, since it catches "miércoles"; no
        // other day word the pattern accepts begins with "mi".
        if (w.StartsWith("wed", StringComparison.Ordinal) || w.StartsWith("mi", StringComparison.Ordinal) || w.StartsWith("quarta", StringComparison.Ordinal) || w == "수요일") return DayOfWeek.Wednesday;
        if (w.StartsWith("thu", StringComparison.Ordinal) || w == "jueves" || w.StartsWith("quinta", StringComparison.Ordinal) || w == "목요일") return DayOfWeek.Thursday;
        if (w.StartsWith("fri", StringComparison.Ordinal) || w == "viernes" || w.StartsWith("sexta", StringComparison.Ordinal) || w == "금요일") return DayOfWeek.Friday;
        if (w.StartsWith("sat", StringComparison.Ordinal) || w.StartsWith("sáb", StringComparison.Ordinal) || w.StartsWith("sab", StringComparison.Ordinal) || w == "토요일") return DayOfWeek.Saturday;
        return null;
    }
}
