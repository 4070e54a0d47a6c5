namespace PrineZo;

/// <summary>One column that holds tags rather than a value.</summary>
public sealed class ImportTagColumn
{
    public int Index { get; init; }
    public string Header { get; init; } = string.Empty;

    /// <summary>True when one cell holds several tags, split on comma or semicolon.</summary>
    public bool List { get; init; }
}

/// <summary>Reading tag values out of an import file, with the matching logic kept testable.</summary>
public static class ImportTagText
{
    /// <summary>A header that means the cell is a list of tags.</summary>
    public static bool IsListHeader(string header)
        => MembershipText.HeaderKey(header ?? string.Empty) is
            "tags" or "tag" or "labels" or "label" or "roles" or "personroles" or "membertags";

    /// <summary>Yes, y, x, true, 1, or checked. For a tag that names itself: the header is
    /// the tag and the cell is Yes or No.</summary>
    public static bool IsYes(string value)
    {
        string v = MembershipText.HeaderKey(value ?? string.Empty);
        return v is "yes" or "y" or "x" or "true" or "1" or "checked";
    }

    /// <summary>The off side of a yes/no tag cell.</summary>
    public static bool IsNo(string value)
    {
        // A blank cell counts as No, so an unfilled yes/no column still passes LooksLikeYesColumn.
        if (string.IsNullOrWhiteSpace(value)) return true;
        string v = MembershipText.HeaderKey(value);
        return v is "no" or "n" or "false" or "0" or "unchecked";
    }

    /// <summary>True when every value in a column is Yes or No.</summary>
    public static bool LooksLikeYesColumn(IReadOnlyList<string> samples)
    {
        // An empty sample list is not treated as a yes/no column, so a column with no data is
        // never guessed as one.
        if (samples is null || samples.Count == 0) return false;
        foreach (string sample in samples)
            if (!IsYes(sample) && !IsNo(sample)) return false;
        return true;
    }

    /// <summary>Splits a cell on commas or semicolons. Empty pieces are dropped.</summary>
    public static IReadOnlyList<string> Split(string cell)
    {
        if (string.IsNullOrWhiteSpace(cell)) return Array.Empty<string>();
        List<string> parts = new();
        foreach (string raw in cell.Split(new[] { ',', ';' }))
        {
            string part = raw.Trim();
            if (part.Length > 0) parts.Add(part);
        }
        return parts;
    }

    /// <summary>The tag columns, chosen through the mapping. A list header, or a cell
    /// with two tags in it, makes the column a list.</summary>
    public static IReadOnlyList<ImportTagColumn> Columns(
        IReadOnlyList<string> headers,
        IReadOnlyList<string> fieldIds,
        IReadOnlyList<IReadOnlyList<string>> rows,
        Func<string, bool> isTag)
    {
        List<ImportTagColumn> columns = new();
        headers ??= Array.Empty<string>();
        fieldIds ??= Array.Empty<string>();
        int count = Math.Min(headers.Count, fieldIds.Count);
        for (int c = 0; c < count; c++)
        {
            // Only columns the mapping marks as tag fields are kept; with no predicate, none are.
            if (isTag is null || !isTag(fieldIds[c])) continue;
            bool list = IsListHeader(headers[c]);
            // One cell holding a comma or semicolon is enough to make the whole column a list,
            // e.g. "Deacon; Usher" in one row splits every row of that column.
            if (!list && rows is not null)
            {
                foreach (IReadOnlyList<string> row in rows)
                {
                    // Rows shorter than the header list read as empty here rather than failing.
                    string cell = c < row.Count ? row[c] : string.Empty;
                    if (cell.Contains(',', StringComparison.Ordinal) || cell.Contains(';', StringComparison.Ordinal))
                    {
                        list = true;
                        break;
                    }
                }
            }
            // Index keeps the column's position in the file, so Read can find the cell in each
            // row.
            columns.Add(new ImportTagColumn { Index = c, Header = headers[c] ?? string.Empty, List = list });
        }
        return columns;
    }

    /// <summary>The tags one row holds, across every tag column. A list column splits into
    /// several tags; any other column that a row marks yes contributes the column's own name,
    /// which is itself a tag.</summary>
    public static IReadOnlyList<string> Read(IReadOnlyList<string> cells, IReadOnlyList<ImportTagColumn> columns)
    {
        List<string> tags = new();
        cells ??= Array.Empty<string>();
        foreach (ImportTagColumn column in columns ?? Array.Empty<ImportTagColumn>())
        {
            string cell = column.Index < cells.Count ? cells[column.Index] : string.Empty;
            // A list column adds each piece of the cell; a yes/no column adds its header as the
            // tag when the cell is yes, and nothing when it is no.
            if (column.List) tags.AddRange(Split(cell));
            else if (IsYes(cell) && column.Header.Trim().Length > 0) tags.Add(column.Header.Trim());
        }
        // A tag seen in two columns, e.g. a "Deacon" yes column and "deacon" in a tags list, is
        // returned once, in the spelling seen first.
        return Distinct(tags);
    }

    /// <summary>One tag per name, in the order first seen, ignoring case and empty names.</summary>
    public static IReadOnlyList<string> Distinct(IEnumerable<string> tags)
    {
        List<string> values = new();
        HashSet<string> seen = new(StringComparer.OrdinalIgnoreCase);
        foreach (string raw in tags ?? Array.Empty<string>())
        {
            string t = (raw ?? string.Empty).Trim();
            // HashSet.Add returns false for a repeat, so the first spelling wins and later case
            // variants are dropped.
            if (t.Length > 0 && seen.Add(t)) values.Add(t);
        }
        return values;
    }
}
