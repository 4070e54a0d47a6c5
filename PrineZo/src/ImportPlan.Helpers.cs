/*
 * Small shared helpers the row builders use to read cells and clean values. Cells are read through
 * Cell, which maps a field id to a column index from the dictionary Build creates and returns
 * blank text for anything unmapped or out of range. CleanEmail and CleanPhone return either a
 * usable value, or an empty string plus a warning added to the caller's list, so builders never
 * store contact text that failed validation. SetScratch and TakeScratch pass one note through a
 * warnings list using a marker prefix.
 */
namespace PrineZo;

public sealed partial class ImportPlan
{
    /// <summary>
    /// Reads the common person fields. FullName is split only when both FirstName and LastName are
    /// blank, so one filled name column takes precedence over a full-name column. A birth date that
    /// does not parse leaves birth null with a warning, and a blank one adds nothing.
    /// </summary>
    private static void ReadPerson(IReadOnlyList<string> cells, Dictionary<string, int> column, out string first, out string last, out string email, out string phone, out DateTime? birth, List<string> warnings)
    {
        first = Cell(cells, column, "FirstName");
        last = Cell(cells, column, "LastName");
        if (first.Length == 0 && last.Length == 0)
        {
            (string fullFirst, _, string fullLast) = MembershipText.SplitFullName(Cell(cells, column, "FullName"));
            first = fullFirst;
            last = fullLast;
        }
        email = CleanEmail(Cell(cells, column, "Email"), warnings);
        phone = CleanPhone(Cell(cells, column, "CellPhone"), "Phone", warnings);
        birth = null;
        string birthText = Cell(cells, column, "BirthDate");
        if (birthText.Length == 0) return;
        if (MembershipText.TryParsePartialDate(birthText, out DateTime parsed))
        {
            // The time of day is dropped, so only the date is kept.
            birth = parsed.Date;
            return;
        }
        warnings.Add("Birth date \"" + birthText + "\" is not a date, so it was left blank.");
    }

    /// <summary>
    /// Compares the HeaderKey form of the role against a fixed list; any other key means member.
    /// </summary>
    private static bool IsLeader(string? role)
    {
        string key = MembershipText.HeaderKey(role);
        return key == "leader" || key == "teacher" || key == "assistant" || key == "lead" || key == "leadteacher";
    }

    /// <summary>
    /// Compares the HeaderKey form against a fixed list of absent words; anything else counts as
    /// present.
    /// </summary>
    private static bool IsAbsent(string? value)
    {
        string key = MembershipText.HeaderKey(value);
        return key == "no" || key == "n" || key == "0" || key == "false" || key == "absent";
    }

    private static string CleanEmail(string? value, List<string> warnings)
    {
        if (string.IsNullOrWhiteSpace(value)) return string.Empty;
        // Only the address is checked, with an empty name, and the trimmed text is what gets
        // stored.
        if (!PersonValidator.TryValidateContact(string.Empty, value.Trim(), out _))
        {
            warnings.Add("Email \"" + value.Trim() + "\" is not valid, so it was left blank.");
            return string.Empty;
        }
        return value.Trim();
    }

    private static string CleanPhone(string? value, string label, List<string> warnings)
    {
        if (string.IsNullOrWhiteSpace(value)) return string.Empty;
        // The validator's formatted phone is stored, not the cell text.
        if (!PersonValidator.TryFormatPhone(value, out string formatted, out _))
        {
            warnings.Add(label + " \"" + value.Trim() + "\" is not valid, so it was left blank.");
            return string.Empty;
        }
        return formatted;
    }

    private static string Cell(IReadOnlyList<string> row, Dictionary<string, int> column, string field)
    {
        // A field missing from the map, or a row shorter than the mapped index, reads as blank, so
        // a ragged row does not throw.
        if (!column.TryGetValue(field, out int index) || index >= row.Count) return string.Empty;
        return (row[index] ?? string.Empty).Trim();
    }

    private static string Value(ImportRowPlan row, string key)
    {
        return row.Values.TryGetValue(key, out string? value) ? value : string.Empty;
    }

    private static string Display(string first, string last)
    {
        string text = (first + " " + last).Trim();
        return text.Length == 0 ? "(no name)" : text;
    }

    private static string Caption(ImportKind kind, string fieldId)
    {
        foreach (ImportFieldDefinition definition in ImportCatalog.Find(kind).Fields)
        {
            if (definition.Id == fieldId) return definition.Caption;
        }
        return fieldId;
    }

    private static void SetScratch(List<string> warnings, string notes)
    {
        // The prefix marks this entry as a note to carry, not a message; TakeScratch must run
        // before the warnings are copied into a row.
        warnings.Add("\u0001" + notes);
    }

    private static string TakeScratch(List<string> warnings)
    {
        string notes = string.Empty;
        // The loop walks backward so RemoveAt keeps the remaining indexes valid; if there are
        // several marked entries, all are removed and the lowest-index one is returned.
        for (int i = warnings.Count - 1; i >= 0; i--)
        {
            if (warnings[i].StartsWith("\u0001", StringComparison.Ordinal))
            {
                notes = warnings[i][1..];
                warnings.RemoveAt(i);
            }
        }
        return notes;
    }
}
