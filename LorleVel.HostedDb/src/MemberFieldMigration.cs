/*
 * Plans and scripts the schema changes that member field encryption needs. Changes decides what to
 * do for each column, and SchemaStatements turns those decisions into MySQL-style ALTER TABLE
 * statements with backquoted names. Text columns are widened and get a blind index column beside
 * them, while binary columns are kept as they are.
 */
namespace LorleVel.HostedDb;

/// <summary>Schema change planned for one member field column.</summary>
public sealed class MemberFieldColumnChange
{
    public string Table { get; init; } = string.Empty;
    public string Column { get; init; } = string.Empty;
    public string DataType { get; init; } = string.Empty;
    public bool WidenToMediumText { get; init; }
    public bool AddBlindIndex { get; init; }
    public bool KeepBlob { get; init; }
}

public static class MemberFieldMigrationPlan
{
    public static IReadOnlyList<MemberFieldColumnChange> Changes(IEnumerable<MemberColumnInfo> columns)
    {
        var all = columns?.ToList() ?? new List<MemberColumnInfo>();
        // Case-insensitive set of table.column keys, used to see whether a column's blind index
        // partner already exists.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var column in all)
        {
            names.Add(column.Table + "." + column.Name);
        }
        var changes = new List<MemberFieldColumnChange>();
        foreach (var column in all)
        {
            // The key storage table and any column the policy treats as plaintext get no change.
            if (column.Table.Equals("lorlevel_field_crypto", StringComparison.OrdinalIgnoreCase)
                || MemberColumnPolicy.IsPlaintext(column.Name, column.DataType))
            {
                continue;
            }
            var binary = MemberColumnPolicy.IsBinaryType(column.DataType)
                || MemberColumnPolicy.LikelyBinary(column.Name);
            var blind = MemberColumnPolicy.BlindColumn(column.Name);
            var hasBlind = names.Contains(column.Table + "." + blind);
            // Envelopes outgrow narrow columns: a 255-byte value becomes 28 + 255 = 283 bytes,
            // which is 380 Base64 characters plus the 7-character prefix, so non-wide text is
            // widened. Binary columns only keep their blob.
            changes.Add(new MemberFieldColumnChange
            {
                Table = column.Table,
                Column = column.Name,
                DataType = column.DataType,
                WidenToMediumText = !binary && !IsWideText(column.DataType),
                AddBlindIndex = !binary && !hasBlind,
                KeepBlob = binary
            });
        }
        return changes;
    }

    public static IReadOnlyList<string> SchemaStatements(IEnumerable<MemberFieldColumnChange> changes)
    {
        var result = new List<string>();
        foreach (var change in changes ?? Array.Empty<MemberFieldColumnChange>())
        {
            var table = Quote(change.Table);
            if (change.WidenToMediumText)
            {
                result.Add("ALTER TABLE " + table + " MODIFY " + Quote(change.Column) + " MEDIUMTEXT NULL");
            }
            if (change.AddBlindIndex)
            {
                var blind = MemberColumnPolicy.BlindColumn(change.Column);
                // CHAR(44) fits the Base64 of a 32-byte HMAC exactly; the column is added before
                // the index that names it.
                result.Add("ALTER TABLE " + table + " ADD COLUMN " + Quote(blind) + " CHAR(44) NULL");
                if (MemberColumnPolicy.WantsLookupIndex(change.Column))
                {
                    var index = "idx_" + blind;
                    // Index names are cut to 64 characters, the MySQL identifier limit.
                    if (index.Length > 64) index = index[..64];
                    result.Add("ALTER TABLE " + table + " ADD INDEX " + Quote(index) + " (" + Quote(blind) + ")");
                }
            }
        }
        return result;
    }

    private static bool IsWideText(string? dataType)
    {
        var value = (dataType ?? string.Empty).Trim().ToLowerInvariant();
        // This is an exact match after trim and lowercase, so varchar(255) or tinytext count as
        // narrow.
        return value is "text" or "mediumtext" or "longtext" or "json";
    }

    /// <summary>
    /// Backquotes are removed from the name before it is wrapped in backquotes.
    /// </summary>
    private static string Quote(string name) => "`" + (name ?? string.Empty).Replace("`", string.Empty, StringComparison.Ordinal) + "`";
}
