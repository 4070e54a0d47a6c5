/*
 * Recognises monthly calendar PDFs by file name and stores them in the family database.
 * TryDescribe looks for an English, Spanish or Portuguese marker followed by "Month Year". It
 * reads the month name in that language and the year as plain digits. Publish saves the whole file
 * under that year, month and title, and logs any exception instead of throwing it.
 */
using System;
using System.Globalization;
using System.IO;

namespace PrineZo
{
    public static class ChurchMonthCalendar
    {
        public static bool TryDescribe(string path, out int year, out int month, out string title)
        {
            year = 0;
            month = 0;
            title = string.Empty;
            string name = Path.GetFileNameWithoutExtension(path ?? string.Empty);
            // Markers are tried in order and the first match wins.
            if (!TrySplitCalendarName(name, " Calendar for ", CultureInfo.InvariantCulture,
                    out year, out month)
                && !TrySplitCalendarName(name, " Calendario de ", CultureInfo.GetCultureInfo("es-US"),
                    out year, out month)
                && !TrySplitCalendarName(name, " Calendário de ", AppLanguage.Portuguese,
                    out year, out month)) return false;
            // The title is set even when the year is outside 2000 to 9999, but the method then
            // returns false.
            title = name;
            return year >= 2000 && year <= 9999;
        }

        private static bool TrySplitCalendarName(string name, string marker, CultureInfo culture,
            out int year, out int month)
        {
            year = 0;
            month = 0;
            // Example: "Parish Calendar for March 2024" gives "March 2024"; the last space splits
            // off year 2024, and "March" parses to month 3.
            int markerAt = name.LastIndexOf(marker, StringComparison.Ordinal);
            if (markerAt < 0) return false;
            string afterMarker = name.Substring(markerAt + marker.Length).Trim();
            int space = afterMarker.LastIndexOf(' ');
            // A space at position 0 or none at all means no month text. NumberStyles.None rejects
            // signs and any non-digit year.
            if (space <= 0
                || !int.TryParse(afterMarker.Substring(space + 1), NumberStyles.None,
                    CultureInfo.InvariantCulture, out year)) return false;
            string monthName = afterMarker.Substring(0, space).Trim();
            if (!DateTime.TryParseExact(monthName, "MMMM", culture,
                    DateTimeStyles.None, out DateTime monthDate)) return false;
            month = monthDate.Month;
            return true;
        }

        public static void Publish(string pdfPath)
        {
            try
            {
                // Names that do not match and files that do not exist are skipped silently.
                if (!TryDescribe(pdfPath, out int year, out int month, out string title)
                    || !File.Exists(pdfPath)) return;
                byte[] data = File.ReadAllBytes(pdfPath);
                FamilyDatabase.Instance.SavePublishedMonthCalendar(year, month, title, data);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to publish the monthly calendar", ex);
            }
        }
    }
}
