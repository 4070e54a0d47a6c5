using System.Globalization;
using System.Text;

namespace PrineZo;

/// <summary>One Sunday's worship headcount; Count is null when nobody entered it.</summary>
public sealed record WorshipSundayCount(DateTime Date, int? Count);

/// <summary>The announcements' attendance slide lines for the last few Sundays.</summary>
public static class WorshipCountSlide
{
    /// <summary>The <paramref name="count"/> Sundays ending with the one on or before <paramref name="last"/>, newest first.</summary>
    public static IReadOnlyList<DateTime> SundaysEnding(DateTime last, int count)
    {
        var day = last.Date;
        var sunday = day.AddDays(-(int)day.DayOfWeek);
        var dates = new List<DateTime>();
        for (int i = 0; i < Math.Max(0, count); i++)
        {
            dates.Add(sunday.AddDays(-7 * i));
        }
        return dates;
    }

    /// <summary>One line per Sunday, "Oct 12: 134", with a dash for a Sunday with no count.</summary>
    public static string DateBlock(IReadOnlyList<WorshipSundayCount> sundays)
    {
        var block = new StringBuilder();
        foreach (var sunday in sundays ?? Array.Empty<WorshipSundayCount>())
        {
            if (sunday is null) continue;
            if (block.Length > 0) block.Append('\n');
            block.Append(sunday.Date.ToString("MMM d", CultureInfo.CurrentCulture));
            block.Append(": ");
            block.Append(sunday.Count.HasValue ? sunday.Count.Value.ToString("N0", CultureInfo.CurrentCulture) : "\u2014");
        }
        return block.ToString();
    }

    /// <summary>What the staff member did with the headcount prompt.</summary>
    public enum Choice
    {
        Saved,
        Skipped,
        Invalid,
    }

    /// <summary>Reads the prompt's answer: the skip text (or nothing) skips, a headcount saves, anything else asks again.</summary>
    public static Choice Interpret(string value, string skip, out int count)
    {
        count = 0;
        string text = (value ?? string.Empty).Trim();
        if (text.Length == 0 || string.Equals(text, (skip ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase))
        {
            return Choice.Skipped;
        }
        if (int.TryParse(text, NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out count) && count >= 0)
        {
            return Choice.Saved;
        }
        count = 0;
        return Choice.Invalid;
    }

    /// <summary>True when <paramref name="lines"/> lines at <paramref name="fontSize"/> points fit a box <paramref name="height"/> points tall.</summary>
    public static bool LinesFit(float height, float fontSize, int lines)
    {
        if (fontSize <= 0 || height <= 0 || lines <= 0) return false;
        // PowerPoint sets single-spaced lines at about 1.2 times the font size.
        return lines * fontSize * 1.2f <= height;
    }
}
