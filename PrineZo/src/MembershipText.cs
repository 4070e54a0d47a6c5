using System.Globalization;
using System.Text;

namespace PrineZo;

/// <summary>
/// Text rules shared by the CSV imports: header and name keys, names, dates and phones.
/// </summary>
public static class MembershipText
{
    static readonly string[] DateFormats =
    {
        "yyyy-MM-dd",
        "yyyy/MM/dd",
        "yyyy-M-d",
        "yyyy/M/d",
        "M/d/yyyy",
        "MM/dd/yyyy",
        "M-d-yyyy",
        "MM-dd-yyyy",
        "M.d.yyyy",
        "M/d/yy",
        "MM/dd/yy",
        "MMMM d, yyyy",
        "MMMM d yyyy",
        "MMM d, yyyy",
        "MMM d yyyy",
        "d MMMM yyyy",
        "d MMM yyyy",
        "yyyyMMdd",
    };

    static readonly string[] DayMonthFormats =
    {
        "M/d",
        "MM/dd",
        "M-d",
        "MMMM d",
        "MMM d",
        "d MMMM",
        "d MMM",
    };

    /// <summary>
    /// A header folded to lower-case letters and digits, so "E-mail", "email " and "EMAIL" give
    /// the same key. Null gives an empty key.
    /// </summary>
    public static string HeaderKey(string? value)
    {
        StringBuilder key = new StringBuilder();
        foreach (char c in Fold(value))
        {
            if (char.IsLetterOrDigit(c)) key.Append(char.ToLowerInvariant(c));
        }
        return key.ToString();
    }

    /// <summary>
    /// The key two names are compared by: accents, case, spaces and punctuation are dropped, so
    /// "St. Mark's" and "st marks" meet.
    /// </summary>
    public static string MatchKey(string? value)
    {
        return HeaderKey(value);
    }

    /// <summary>
    /// Splits one name cell into first, middle and last. "Smith, John A." and "John A. Smith"
    /// both give ("John", "A.", "Smith"). A single word is taken as the first name.
    /// </summary>
    public static (string First, string Middle, string Last) SplitFullName(string? value)
    {
        string text = Collapse(value);
        if (text.Length == 0) return (string.Empty, string.Empty, string.Empty);

        int comma = text.IndexOf(',');
        if (comma >= 0)
        {
            string last = text.Substring(0, comma).Trim();
            string[] rest = Words(text.Substring(comma + 1));
            string first = rest.Length > 0 ? rest[0] : string.Empty;
            string middle = rest.Length > 1 ? string.Join(" ", rest.Skip(1)) : string.Empty;
            return (first, middle, last);
        }

        string[] words = Words(text);
        if (words.Length == 1) return (words[0], string.Empty, string.Empty);
        string lastWord = words[words.Length - 1];
        return (words[0], string.Join(" ", words.Skip(1).Take(words.Length - 2)), lastWord);
    }

    /// <summary>
    /// Splits a cell that names several people ("Ann; Ben and Cara", "Ann, Ben &amp; Cara") into
    /// one trimmed name each.
    /// </summary>
    public static IReadOnlyList<string> SplitChildren(string? value)
    {
        string text = Collapse(value);
        List<string> names = new List<string>();
        if (text.Length == 0) return names;
        text = text.Replace(" & ", ";").Replace(" and ", ";").Replace(" AND ", ";").Replace(" And ", ";");
        foreach (string piece in text.Split(new[] { ';', ',', '/', '|', '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string name = piece.Trim();
            if (name.Length > 0) names.Add(name);
        }
        return names;
    }

    /// <summary>
    /// A full date in one of the shapes spreadsheets write. Years outside 1900 to 2100 are
    /// refused so stray numbers are not read as dates.
    /// </summary>
    public static bool TryParseDate(string? value, out DateTime date)
    {
        date = default;
        string text = Collapse(value);
        if (text.Length < 6) return false;
        // A spreadsheet date with a midnight time ("3/17/1980 0:00") is still a date.
        if (text.EndsWith(" 0:00", StringComparison.Ordinal) || text.EndsWith(" 00:00", StringComparison.Ordinal)
            || text.EndsWith(" 00:00:00", StringComparison.Ordinal) || text.EndsWith(" 0:00:00", StringComparison.Ordinal))
        {
            text = text.Substring(0, text.IndexOf(' ')).Trim();
        }
        if (!DateTime.TryParseExact(text, DateFormats, CultureInfo.GetCultureInfo("en-US"),
                DateTimeStyles.AllowWhiteSpaces, out date))
            return false;
        return date.Year >= 1900 && date.Year <= 2100;
    }

    /// <summary>
    /// A full date, or a month and day with no year ("6/12", "June 12"), which is kept with the
    /// unknown-year marker rather than a made-up year.
    /// </summary>
    public static bool TryParsePartialDate(string? value, out DateTime date)
    {
        if (TryParseDate(value, out date)) return true;
        date = default;
        string text = Collapse(value);
        if (text.Length == 0) return false;
        if (!DateTime.TryParseExact(text, DayMonthFormats, CultureInfo.GetCultureInfo("en-US"),
                DateTimeStyles.AllowWhiteSpaces, out DateTime dayMonth))
            return false;
        date = CalendarDay.Store(dayMonth.Month, dayMonth.Day, null);
        return true;
    }

    /// <summary>
    /// Two phone numbers are the same when their last ten digits agree, so a leading country
    /// code and punctuation do not matter. Fewer than seven digits never match.
    /// </summary>
    public static bool SamePhone(string? left, string? right)
    {
        string a = Digits(left);
        string b = Digits(right);
        if (a.Length < 7 || b.Length < 7) return false;
        if (a.Length > 10) a = a.Substring(a.Length - 10);
        if (b.Length > 10) b = b.Substring(b.Length - 10);
        return a == b;
    }

    static string Digits(string? value)
    {
        StringBuilder digits = new StringBuilder();
        foreach (char c in value ?? string.Empty)
        {
            if (c >= '0' && c <= '9') digits.Append(c);
        }
        return digits.ToString();
    }

    static string Fold(string? value)
    {
        string text = (value ?? string.Empty).Normalize(NormalizationForm.FormD);
        StringBuilder folded = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) folded.Append(c);
        }
        return folded.ToString();
    }

    static string Collapse(string? value)
    {
        return string.Join(" ", Words(value ?? string.Empty));
    }

    static string[] Words(string value)
    {
        return value.Replace('\u00A0', ' ').Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
    }
}
