using MySqlConnector;

namespace PrineZo;

// Small reads over MySqlCommand.ExecuteReader for member columns that may be
// protected.
public static class MemberFieldRead
{
    // First column as text, null for no row or SQL null.
    public static string Text(MySqlCommand command)
    {
        using MySqlDataReader reader = command.ExecuteReader();
        // A row whose first column is SQL null returns the same null as no row; use TryText to
        // tell them apart.
        if (!reader.Read() || reader.IsDBNull(0)) return null;
        return reader.GetString(0);
    }

    // First row status. The bool is true when a row was read; text is null for
    // SQL null.
    public static bool TryText(MySqlCommand command, out string text)
    {
        using MySqlDataReader reader = command.ExecuteReader();
        if (!reader.Read())
        {
            text = null;
            return false;
        }
        text = reader.IsDBNull(0) ? null : reader.GetString(0);
        return true;
    }

    // First column as an object, or null.
    public static object Value(MySqlCommand command)
    {
        using MySqlDataReader reader = command.ExecuteReader();
        if (!reader.Read() || reader.IsDBNull(0)) return null;
        return reader.GetValue(0);
    }

    // A stored flag may come back as a bool, a number or TRUE/FALSE text.
    public static bool Flag(object stored)
    {
        if (stored is bool flag) return flag;
        if (stored == null || stored is DBNull) return false;
        if (stored is string text)
        {
            string trimmed = text.Trim();
            if (trimmed.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (trimmed.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return false;
        }
        // Anything else goes through Convert.ToInt32, which throws on text other than TRUE, FALSE
        // or a number.
        return Convert.ToInt32(stored) != 0;
    }

    // People-list display name: preferred first name when set, otherwise the
    // full name.
    public static string PreferredOrFullName(string preferred, string first, string last)
    {
        string pref = (preferred ?? string.Empty).Trim();
        if (pref.Length > 0) return pref;
        // A preferred name of only spaces counts as unset.
        return FullName(first, last);
    }

    // First + last as one display string.
    public static string FullName(string first, string last) =>
        ((first ?? string.Empty) + " " + (last ?? string.Empty)).Trim();
}
