// PrineZo · ANNOUNCEMENT SLIDE PHRASE HELPERS
//
// Predicates and date/time renderings for upcoming-event slides and the
// auxiliary Deacons meeting and Prayer Encounter slides.
namespace PrineZo;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

public static class AnnouncementSlidePhrases
{

    // Canonical date for a dated event: US numeric with no zero padding
    // ("6/7/2026"). Unparseable text (a season placeholder) rides through
    // unchanged.
    public static string MonthDayYear(string? text)
    {
        var clean = (text ?? string.Empty).Trim();
        if (clean.Length == 0) { return string.Empty; }

        // "2026-06-07" becomes "6/7/2026".
        if (DateTime.TryParseExact(clean, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var iso))
        {
            return iso.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
        }

        // The pattern gates the parse to a four-digit year, so "06/07/2026" is re-rendered as
        // "6/7/2026".
        if (Regex.IsMatch(clean, @"^\d{1,2}/\d{1,2}/\d{4}$")
            && DateTime.TryParseExact(clean, new[] { "M/d/yyyy", "MM/dd/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dated))
        {
            return dated.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
        }

        return clean;
    }

    // The Deacons meeting headline: "JUN. 7", with " @1:00PM" when a clock is known.
    public static string DeaconsMeeting(DateTime when, string? body)
    {
        var stamp = WithClock(when, body);
        // "MMM" in invariant culture gives "Jun"; the trim guards against a trailing dot before
        // one is added.
        var like = stamp.ToString("MMM", CultureInfo.InvariantCulture).TrimEnd('.').ToUpperInvariant();
        var headline = like + ". " + stamp.Day.ToString(CultureInfo.InvariantCulture);
        return HasClock(when, body) ? headline + " @" + Clock(stamp, upper: true) : headline;
    }

    // The Prayer Encounter headline: "Sunday, May 24th", with " @ 1:00pm"
    // when a clock is known.
    public static string PrayerEncounter(DateTime when, string? body)
    {
        var stamp = WithClock(when, body);
        var weekDay = stamp.ToString("dddd", CultureInfo.InvariantCulture);
        var month = stamp.ToString("MMM", CultureInfo.InvariantCulture);
        // 24 May gives "Sunday, May 24th".
        var headline = weekDay + ", " + month + " " + Ordinal(stamp.Day);
        return HasClock(when, body) ? headline + " @ " + Clock(stamp, upper: false) : headline;
    }

    // Which of a hand deck's text boxes carries the date headline, or -1 when
    // none reads like one. Bare "Sunday", the slide titles and the church name
    // are skipped; a box with "@" wins at once, otherwise the first short box
    // that holds a date.
    public static int ChooseBox(IReadOnlyList<string?>? texts)
    {
        if (texts is null || texts.Count == 0) { return -1; }

        var season = -1;
        for (var index = 0; index < texts.Count; index++)
        {
            var clean = (texts[index] ?? string.Empty).Trim();
            if (clean.Length == 0 || clean.Equals("Sunday", StringComparison.OrdinalIgnoreCase)) { continue; }

            var lower = clean.ToLowerInvariant();
            if (lower.Contains("deacons meeting", StringComparison.Ordinal)) { continue; }
            if (lower.Contains("prayer encounter", StringComparison.Ordinal)) { continue; }
            // A box naming the church is never chosen, even with "@" or a date.
            var church = lower.Contains("melronor", StringComparison.Ordinal) || lower.Contains("baptist", StringComparison.Ordinal);

            if (clean.Contains('@', StringComparison.Ordinal) && !church) { return index; }
            // Only the first qualifying box is kept; a later "@" box still wins.
            if (!church && season < 0 && clean.Length <= 40 && AnnouncementEventDate.Find(clean, DateTime.Today).HasValue) { season = index; }
        }
        return season;
    }

    // A full timestamp is a real time; a midnight stamp is date-only, so
    // date-only events fall back to the time their body spells out.
    public static bool HasClock(DateTime when, string? body)
    {
        // Any time other than midnight counts, so an event truly at midnight is seen as date-only.
        if (when.TimeOfDay != TimeSpan.Zero) { return true; }
        return ClockFrom(body).HasValue;
    }

    // The first clock phrase in the text ("1pm", "2:30 PM"), if any.
    public static DateTime? ClockFrom(string? text)
    {
        var clocks = AllClocks(text);
        return clocks.Count > 0 ? clocks[0] : (DateTime?)null;
    }

    // Every am/pm clock phrase in reading order, each on a fixed date.
    public static IReadOnlyList<DateTime> AllClocks(string? text)
    {
        var found = new List<DateTime>();
        if (string.IsNullOrWhiteSpace(text)) { return found; }

        foreach (Match match in Regex.Matches(text, @"\b(\d{1,2})(?::(\d{2}))?\s*([AaPp][Mm])\b"))
        {
            var hour = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            var minute = match.Groups[2].Success ? int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
            var pm = match.Groups[3].Value.StartsWith("P", StringComparison.OrdinalIgnoreCase);
            // Out-of-range values like "13pm" or "1:75am" are skipped, not clamped.
            if (hour < 1 || hour > 12 || minute > 59) { continue; }
            // 12am is hour 0 and 12pm is hour 12; 1pm becomes 13.
            if (hour == 12) { hour = pm ? 12 : 0; }
            else if (pm) { hour += 12; }
            // The fixed date only carries the time of day; callers use TimeOfDay.
            found.Add(new DateTime(2000, 1, 1, hour, minute, 0));
        }
        return found;
    }

    private static DateTime WithClock(DateTime when, string? body)
    {
        if (when.TimeOfDay != TimeSpan.Zero) { return when; }
        var clock = ClockFrom(body);
        // Falls back to the unchanged midnight stamp when the body holds no clock.
        return clock.HasValue ? when.Date.Add(clock.Value.TimeOfDay) : when;
    }

    private static string Clock(DateTime stamp, bool upper)
    {
        // 13:00 renders as "1:00PM", then cased per slide style.
        var text = stamp.ToString("h:mmtt", CultureInfo.InvariantCulture);
        return upper ? text.ToUpperInvariant() : text.ToLowerInvariant();
    }

    // Position and length of the first day-ordinal suffix ("th" in "6th"),
    // or (-1, 0) when there is none.
    public static (int Start, int Length) OrdinalSuffix(string? text)
    {
        // The digit is required, so a word ending in "th" does not count.
        var match = Regex.Match(text ?? string.Empty, @"\d(st|nd|rd|th)\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        return match.Success ? (match.Groups[1].Index, match.Groups[1].Length) : (-1, 0);
    }

    private static string Ordinal(int day)
    {
        var tens = day % 100;
        string suffix;
        // 11, 12 and 13 take "th" (11th, 12th, 13th) despite their last digit.
        if (tens >= 11 && tens <= 13) { suffix = "th"; }
        else
        {
            suffix = (day % 10) switch { 1 => "st", 2 => "nd", 3 => "rd", _ => "th" };
        }
        return day.ToString(CultureInfo.InvariantCulture) + suffix;
    }
}
