using System.Globalization;
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// How long a worship piece runs.  A time of day belongs in the plan's
/// Clock column, not here.  This class reads a typed length and gives back
/// the one figure the plan adds up: total seconds.
/// </summary>
public static class WorshipLength
{
    /// <summary>
    /// The regex needs at least one unit word, so bare digits never match here; those are handled
    /// earlier as seconds. Both groups are optional, so an empty match is possible and is rejected
    /// after matching.
    /// </summary>
    private static readonly Regex Words = new(
        @"^(?:(\d+)\s*(?:minutes?|mins?|m))?(?:\s*(\d+)\s*(?:seconds?|secs?|s))?$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>True for a time of day, so a clock is never read as a length.</summary>
    public static bool IsClock(string? text)
    {
        string work = (text ?? string.Empty).Trim();
        if (work.Length == 0)
        {
            return false;
        }

        // Both an am/pm marker and a clock parse are required, so "3m" or "5 min" is never taken
        // as a time of day.
        return (work.Contains("am", StringComparison.OrdinalIgnoreCase)
                || work.Contains("pm", StringComparison.OrdinalIgnoreCase))
               && ServiceOrderClock.TryParse(work, out _);
    }

    /// <summary>
    /// Read a typed length.  Returns false when the field holds nothing,
    /// so an empty cell is "unknown" rather than a wrong zero.
    /// </summary>
    public static bool TrySeconds(string? text, out int seconds)
    {
        seconds = 0;
        string work = (text ?? string.Empty).Trim();
        if (work.Length == 0 || IsClock(work))
        {
            return false;
        }

        // M:SS
        int colon = work.IndexOf(':');
        // colon > 0 rejects a leading colon. NumberStyles.None refuses signs and spaces, so "2:75"
        // and "-1:30" fall through. "4:05" gives 245.
        if (colon > 0
            && int.TryParse(work[..colon], NumberStyles.None, CultureInfo.InvariantCulture, out int minutes)
            && int.TryParse(work[(colon + 1)..], NumberStyles.None, CultureInfo.InvariantCulture, out int secs)
            && minutes >= 0 && secs >= 0 && secs < 60)
        {
            // minutes * 60 is unchecked, so a very large minute count wraps instead of failing.
            seconds = minutes * 60 + secs;
            return true;
        }

        // A bare number is read as seconds.
        if (int.TryParse(work, NumberStyles.None, CultureInfo.InvariantCulture, out int whole)
            && whole >= 0)
        {
            seconds = whole;
            return true;
        }

        // Whitespace runs are collapsed to single spaces so "3  min   20 s" matches the same way
        // "3 min 20 s" does.
        Match match = Words.Match(work.Replace(" ", string.Empty, StringComparison.Ordinal).Length == work.Length
            ? work
            : Regex.Replace(work, @"\s+", " "));
        if (!match.Success || (match.Groups[1].Length == 0 && match.Groups[2].Length == 0))
        {
            return false;
        }

        // The groups hold digits only, so int.Parse throws on overflow rather than going negative;
        // "3m 20s" gives 200.
        int m = match.Groups[1].Success && match.Groups[1].Length > 0
            ? int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
        int s = match.Groups[2].Success && match.Groups[2].Length > 0
            ? int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
        if (m < 0 || s < 0)
        {
            return false;
        }

        seconds = m * 60 + s;
        return true;
    }

    /// <summary>Split a second count into the two boxes the editor shows.</summary>
    public static WorshipMinutesSeconds Split(int totalSeconds)
    {
        // A negative total is shown as 0:00 instead of as negative minutes and seconds.
        int total = totalSeconds < 0 ? 0 : totalSeconds;
        return new WorshipMinutesSeconds { Minutes = total / 60, Seconds = total % 60 };
    }

    /// <summary>How the length reads as M:SS.</summary>
    public static string Format(int totalSeconds)
    {
        WorshipMinutesSeconds parts = Split(totalSeconds);
        return parts.Minutes.ToString(CultureInfo.InvariantCulture) + ":"
            + parts.Seconds.ToString("00", CultureInfo.InvariantCulture);
    }
}
