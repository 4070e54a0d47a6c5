using MySqlConnector;

namespace LorleVel.HostedDb;

/// <summary>
/// Decides which church-database columns hold member information and must not be stored in the
/// clear. Dates, identifiers and the keyed search columns stay as they are; every other column
/// counts as information.
/// </summary>
public static class MemberColumnPolicy
{
    /// <summary>The prefix of the keyed search column written beside a sealed column.</summary>
    public const string BlindPrefix = "bidx_";

    /// <summary>The table that records the field encryption.</summary>
    public const string MetaTable = "lorlevel_field_crypto";

    public static bool IsInformation(string column, string dataType) => !IsPlaintext(column, dataType);

    /// <summary>
    /// A blank column name counts as plaintext, so nothing is sealed for a column with no name.
    /// </summary>
    public static bool IsPlaintext(string column, string dataType)
    {
        if (string.IsNullOrWhiteSpace(column))
        {
            return true;
        }

        var name = Unwrap(column);
        if (name.StartsWith(BlindPrefix, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (IsDateType(dataType) || IsDateName(name))
        {
            return true;
        }

        return IsIdentifier(name);
    }

    /// <summary>A column type that stores raw bytes.</summary>
    public static bool IsBinaryType(string dataType)
    {
        var type = (dataType ?? string.Empty).Trim().ToLowerInvariant();
        return type is "blob" or "tinyblob" or "mediumblob" or "longblob" or "binary" or "varbinary";
    }

    public static bool LikelyBinary(string column)
    {
        var name = Unwrap(column).ToLowerInvariant();
        return name.Contains("photo", StringComparison.Ordinal)
            || name.Contains("portrait", StringComparison.Ordinal)
            || name.Contains("imagedata", StringComparison.Ordinal)
            || name.Contains("picture", StringComparison.Ordinal);
    }

    public static string BlindColumn(string column)
    {
        var blind = BlindPrefix + Unwrap(column);
        // MariaDB identifiers are at most 64 characters, so long names are cut. Two long columns
        // sharing their first 59 characters would map to the same search column.
        return blind.Length <= 64 ? blind : blind[..64];
    }

    /// <summary>
    /// Whether a sealed column should also keep a keyed search id, so the client can match a
    /// whole value (an email address, a phone) without the server reading it.
    /// </summary>
    public static bool WantsLookupIndex(string column)
    {
        var name = Unwrap(column).ToLowerInvariant();
        return name.Contains("email", StringComparison.Ordinal)
            || name.Contains("phone", StringComparison.Ordinal)
            || name.Contains("cell", StringComparison.Ordinal)
            || name.Contains("fax", StringComparison.Ordinal)
            || name.Contains("username", StringComparison.Ordinal)
            || name.Contains("user_name", StringComparison.Ordinal)
            || name.Contains("token", StringComparison.Ordinal)
            || name.Contains("name", StringComparison.Ordinal);
    }

    public static string Unwrap(string column)
    {
        var name = (column ?? string.Empty).Trim().Trim('`');
        var dot = name.LastIndexOf('.');
        // Only the part after the last dot is kept, so "db.table.`Email`" gives "Email". A
        // trailing dot leaves the name unchanged.
        if (dot >= 0 && dot < name.Length - 1)
        {
            name = name[(dot + 1)..].Trim('`');
        }

        return name;
    }

    private static bool IsDateType(string dataType)
    {
        var type = (dataType ?? string.Empty).Trim().ToLowerInvariant();
        return type is "date" or "datetime" or "timestamp" or "time" or "year";
    }

    private static bool IsDateName(string name) =>
        EndsWithWord(name, "Date") || EndsWithWord(name, "At") || EndsWithWord(name, "Utc") ||
        EndsWithWord(name, "On") || EndsWithWord(name, "Time") || EndsWithWord(name, "Timestamp") ||
        EndsWithWord(name, "Until");

    private static bool EndsWithWord(string name, string suffix)
    {
        if (name.Equals(suffix, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (name.EndsWith("_" + suffix, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // The camelCase case is case-sensitive: "CreatedAt" matches because 'd' is lower-case, but
        // "FORMAT" does not.
        return name.Length > suffix.Length
               && name.EndsWith(suffix, StringComparison.Ordinal)
               && char.IsLower(name[name.Length - suffix.Length - 1]);
    }

    private static bool IsIdentifier(string name)
    {
        if (name.Equals("id", StringComparison.OrdinalIgnoreCase) ||
            name.Equals("guid", StringComparison.OrdinalIgnoreCase) ||
            name.Equals("uuid", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        if (name.EndsWith("_id", StringComparison.OrdinalIgnoreCase) ||
            name.EndsWith("_guid", StringComparison.OrdinalIgnoreCase) ||
            name.EndsWith("_uuid", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // camelCase: the letter right before is lower-case (ChurchId), so it is an id.
        if (name.Length > 2 && name.EndsWith("Id", StringComparison.Ordinal) && char.IsLower(name[name.Length - 3]))
        {
            return true;
        }

        if (name.Length > 2 &&
            (name.EndsWith("ID", StringComparison.Ordinal) ||
             name.EndsWith("Guid", StringComparison.Ordinal) ||
             name.EndsWith("UUID", StringComparison.Ordinal)))
        {
            // The character checked sits just before the suffix: 4 letters back for Guid or UUID,
            // 2 for ID. "Church_ID" and "churchID" qualify.
            var separator = name[name.Length - (name.EndsWith("UUID", StringComparison.Ordinal) ? 4 : name.EndsWith("Guid", StringComparison.Ordinal) ? 4 : 2) - 1];
            if (separator == '_' || char.IsLower(separator))
            {
                return true;
            }
        }

        return false;
    }
}
