/*
 * Turns a screen name or an item kind into one of the three screen constants, or into an empty
 * string when it names none of them.
 */
using System;

namespace PrineZo;

/// <summary>
/// Which modal a deck row should open: speaker vs prayer vs announcements.
/// </summary>
public static class WorshipDeckOpen
{
    public const string SermonNotes = "SermonNotes";
    public const string PrayerRequests = "PrayerRequests";
    public const string Announcements = "Announcements";

    public static string Screen(string kindOrScreen)
    {
        string value = (kindOrScreen ?? string.Empty).Trim();
        // Screen names are accepted in any case and returned in their canonical spelling.
        if (value.Equals(PrayerRequests, StringComparison.OrdinalIgnoreCase))
        {
            return PrayerRequests;
        }

        if (value.Equals(SermonNotes, StringComparison.OrdinalIgnoreCase))
        {
            return SermonNotes;
        }

        if (value.Equals(Announcements, StringComparison.OrdinalIgnoreCase)
            || value.Equals("announcements", StringComparison.OrdinalIgnoreCase))
        {
            return Announcements;
        }

        // Otherwise the text is read as an item kind: Prayer opens PrayerRequests, Speaker opens
        // SermonNotes, and anything else gives an empty string.
        string kind = WorshipItemKinds.Normalize(value);
        if (kind == WorshipItemKinds.Prayer)
        {
            return PrayerRequests;
        }

        if (kind == WorshipItemKinds.Speaker)
        {
            return SermonNotes;
        }

        return string.Empty;
    }
}
