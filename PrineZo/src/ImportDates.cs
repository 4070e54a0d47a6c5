using System.Globalization;

namespace PrineZo;

/// <summary>
/// Giving dates and calendar event times need more than MembershipText's
/// date shapes. This also accepts a date written with a time.
/// </summary>
public static class ImportDates
{
    static readonly string[] TimeFormats =
    {
        "yyyy-MM-dd HH:mm",
        "yyyy-MM-dd H:mm",
        "yyyy-MM-ddTHH:mm",
        "yyyy-MM-ddTHH:mm:ss",
        "yyyy-MM-dd h:mm tt",
        "M/d/yyyy h:mm tt",
        "M/d/yyyy HH:mm",
        "M/d/yyyy H:mm",
        "MM/dd/yyyy HH:mm",
        "MM/dd/yyyy h:mm tt",
    };

    public static bool TryParse(string? value, out DateTime date)
    {
        // MembershipText's date shapes are tried first. The time formats here only add dates
        // written with a time.
        if (MembershipText.TryParseDate(value, out date))
            return true;

        string text = (value ?? string.Empty).Trim();
        // Text under 6 characters cannot fit any of the time formats.
        if (text.Length < 6)
            return false;

        // The formats use en-US, so the month comes first in slash dates and AM or PM are read in
        // English.
        if (!DateTime.TryParseExact(text, TimeFormats, CultureInfo.GetCultureInfo("en-US"),
            DateTimeStyles.AllowWhiteSpaces, out date))
            return false;

        // Years outside 1900 to 2100 are refused so stray numbers are not read as dates. The out
        // value still holds the parsed date.
        return date.Year >= 1900 && date.Year <= 2100;
    }
}
