/*
 * Turns the text of an iCalendar file into a MembershipCsvFile with the six columns in Headers, so
 * calendar events can go through the same column mapping as a CSV export. ReadFile loads the file
 * and hands the text to ReadText. ReadText unfolds continued lines, collects the properties
 * between each BEGIN:VEVENT and END:VEVENT pair into a dictionary, and turns each finished block
 * into one row through ToRow. Values are unescaped as they are read, and ToRow reshapes dates and
 * the organizer through FormatWhen and Contact. An unreadable file, empty text or a file with no
 * events comes back as MembershipCsvFile.Failed with a message.
 */
using System.Globalization;
using System.Text;

namespace PrineZo;

/// <summary>
/// Reads the VEVENT blocks of an iCalendar file.
/// The result is the same rows a church CSV export would give, so the import screen
/// can use its one import path. One event becomes a row with Event name, Starts,
/// Ends, Location, Description, and Contact columns.
/// </summary>
public static class IcsCalendarReader
{
    /// <summary>
    /// The order here matches the order of the values ToRow returns, so the n-th header names the
    /// n-th cell of every row.
    /// </summary>
    static readonly string[] Headers =
    {
        "Event name", "Starts", "Ends", "Location", "Description", "Contact"
    };

    /// <summary>
    /// Any exception from reading the file, such as a missing path, is caught and reported as a
    /// failed result that carries the exception message.
    /// </summary>
    public static MembershipCsvFile ReadFile(string path)
    {
        try
        {
            return ReadText(File.ReadAllText(path));
        }
        catch (Exception exception)
        {
            return MembershipCsvFile.Failed(
                "The calendar file could not be opened. " + exception.Message);
        }
    }

    public static MembershipCsvFile ReadText(string text)
    {
        // Null, empty and whitespace-only text all fail here before any parsing.
        if (string.IsNullOrWhiteSpace(text))
            return MembershipCsvFile.Failed("The calendar file is empty.");

        List<string> lines = Unfold(text);
        List<IReadOnlyList<string>> rows = new List<IReadOnlyList<string>>();
        Dictionary<string, string>? current = null;
        foreach (string line in lines)
        {
            // A BEGIN:VEVENT always starts a fresh dictionary, so the properties of an earlier
            // block that never reached END:VEVENT are dropped. An END:VEVENT with no open block
            // adds nothing.
            if (line.Equals("BEGIN:VEVENT", StringComparison.OrdinalIgnoreCase))
            {
                current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                continue;
            }
            if (line.Equals("END:VEVENT", StringComparison.OrdinalIgnoreCase))
            {
                if (current != null)
                    rows.Add(ToRow(current));
                current = null;
                continue;
            }
            // Lines outside an event block, such as calendar-level properties, are skipped.
            if (current == null)
                continue;

            int colon = line.IndexOf(':');
            // A line with no colon, or one that starts with a colon, has no property name and is
            // ignored.
            if (colon <= 0)
                continue;
            string name = line.Substring(0, colon);
            // Parameters after the first semicolon are cut off, so DTSTART;TZID=X:20240512T093000
            // is stored under DTSTART. Keys compare without regard to case, and a repeated
            // property keeps only its last value.
            int parameter = name.IndexOf(';');
            if (parameter >= 0)
                name = name.Substring(0, parameter);
            current[name.Trim()] = Unescape(line.Substring(colon + 1));
        }

        // Text that parses but holds no complete event still counts as a failure.
        if (rows.Count == 0)
            return MembershipCsvFile.Failed("The calendar file has no events.");

        return new MembershipCsvFile
        {
            EncodingName = "iCal",
            Delimiter = ',',
            Headers = Headers,
            Rows = rows,
        };
    }

    /// <summary>A long iCal line continues on the next line that starts with a space or tab.</summary>
    static List<string> Unfold(string text)
    {
        List<string> lines = new List<string>();
        // Line endings are made uniform first, so CRLF, LF and lone CR files all split the same
        // way.
        string normal = text.Replace("\r\n", "\n").Replace('\r', '\n');
        foreach (string raw in normal.Split('\n'))
        {
            // A line that starts with a space or tab is joined to the line before it, minus that
            // one leading character. A first line that starts this way has nothing to join, so it
            // is kept as its own line. All other lines lose their trailing white space.
            if (raw.Length > 0 && (raw[0] == ' ' || raw[0] == '\t') && lines.Count > 0)
                lines[lines.Count - 1] = lines[lines.Count - 1] + raw.Substring(1);
            else
                lines.Add(raw.TrimEnd());
        }
        return lines;
    }

    /// <summary>
    /// A backslash makes the next character literal, except \n or \N, which become a newline, so
    /// a\,b becomes a,b. A backslash that is the last character is kept. The result is trimmed.
    /// </summary>
    static string Unescape(string value)
    {
        if (string.IsNullOrEmpty(value))
            return string.Empty;
        StringBuilder result = new StringBuilder(value.Length);
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            if (c == '\\' && i + 1 < value.Length)
            {
                char next = value[i + 1];
                if (next == 'n' || next == 'N')
                    result.Append('\n');
                else
                    result.Append(next);
                i++;
            }
            else
            {
                result.Append(c);
            }
        }
        return result.ToString().Trim();
    }

    /// <summary>
    /// Missing properties become empty cells, so every row has exactly six values in Headers order.
    /// </summary>
    static IReadOnlyList<string> ToRow(Dictionary<string, string> eventFields)
    {
        eventFields.TryGetValue("SUMMARY", out string? summary);
        eventFields.TryGetValue("DTSTART", out string? start);
        eventFields.TryGetValue("DTEND", out string? end);
        eventFields.TryGetValue("LOCATION", out string? location);
        eventFields.TryGetValue("DESCRIPTION", out string? description);
        eventFields.TryGetValue("ORGANIZER", out string? organizer);
        return new[]
        {
            summary ?? string.Empty,
            FormatWhen(start),
            FormatWhen(end),
            location ?? string.Empty,
            description ?? string.Empty,
            Contact(organizer),
        };
    }

    /// <summary>An organizer is usually a mailto: address.</summary>
    static string Contact(string? organizer)
    {
        // The mailto: prefix is matched without regard to case and removed. Any other value is
        // returned trimmed.
        if (string.IsNullOrWhiteSpace(organizer))
            return string.Empty;
        string value = organizer.Trim();
        if (value.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
            return value.Substring("mailto:".Length);
        return value;
    }

    /// <summary>
    /// A trailing Z is dropped without any time-zone conversion, so 20240512T093000Z becomes
    /// 2024-05-12 09:30. An eight-character value such as 20240512 becomes 2024-05-12. A value that
    /// fits neither shape is returned trimmed.
    /// </summary>
    static string FormatWhen(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
            return string.Empty;
        string value = raw.Trim();
        if (value.EndsWith("Z", StringComparison.OrdinalIgnoreCase))
            value = value.Substring(0, value.Length - 1);

        if (value.Length == 8 && DateTime.TryParseExact(value, "yyyyMMdd",
            CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            return date.ToString("yyyy-MM-dd");

        // Seconds are accepted in the input but left out of the output format.
        string[] stamps = { "yyyyMMddTHHmmss", "yyyyMMddTHHmm" };
        if (DateTime.TryParseExact(value, stamps, CultureInfo.InvariantCulture,
            DateTimeStyles.None, out DateTime when))
            return when.ToString("yyyy-MM-dd HH:mm");

        return raw.Trim();
    }
}
