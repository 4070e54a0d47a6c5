using System.Globalization;

namespace PrineZo;

/// <summary>The deacon named on the week's Deacon of the Month slide, and whether staff must confirm it.</summary>
public readonly record struct AnnouncementDeaconChoiceResult(string First, string Last, bool Prompt);

/// <summary>Chooses the Deacon of the Month for the announcements.</summary>
public static class AnnouncementDeaconChoice
{
    private const string Title = "Deacon of the Month";

    /// <summary>
    /// The roster's deacon for the month when there is one; otherwise the name already on last
    /// week's slide, which staff are asked to confirm unless that slide is already dated this
    /// month; with neither, empty names and a prompt.
    /// </summary>
    public static AnnouncementDeaconChoiceResult Choose(string slideText, string first, string last, DateTime sunday)
    {
        string rosterFirst = (first ?? string.Empty).Trim();
        string rosterLast = (last ?? string.Empty).Trim();
        if (rosterFirst.Length > 0 || rosterLast.Length > 0)
        {
            return new AnnouncementDeaconChoiceResult(rosterFirst, rosterLast, false);
        }

        string month = sunday.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
        string name = string.Empty;
        bool thisMonth = false;
        foreach (string raw in (slideText ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.Equals(Title, StringComparison.OrdinalIgnoreCase)) continue;
            if (line.IndexOf(month, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                thisMonth = true;
                continue;
            }
            if (name.Length == 0 && !LooksLikeMonth(line)) name = line;
        }
        if (name.Length == 0)
        {
            return new AnnouncementDeaconChoiceResult(string.Empty, string.Empty, true);
        }
        var (nameFirst, nameLast) = AnnouncementSlideIdentity.SplitName(name);
        return new AnnouncementDeaconChoiceResult(nameFirst, nameLast, !thisMonth);
    }

    // A "October 2026" line from an older slide is a date, not a name.
    private static bool LooksLikeMonth(string line)
        => DateTime.TryParseExact(line, "MMMM yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out _);
}
