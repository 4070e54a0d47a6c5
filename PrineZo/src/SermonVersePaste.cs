/*
 * Keeps pasted scripture wording in one JSON file per church, keyed by service date, upper-cased
 * reference and translation id. Save tidies the words, reads the whole file, adds, replaces or
 * removes one entry and writes the whole dictionary back. TryGet reads the file again and returns
 * the trimmed text. Both run under one lock, so within this process a read never overlaps a
 * rewrite. The folder and church overrides are read on every call, so set them before saving.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PrineZo;

public static class SermonVersePaste
{
    /// <summary>
    /// Shared by Save and TryGet so that the read-modify-write in Save is not interleaved.
    /// </summary>
    private static readonly object Gate = new();
    private static string? _folder;
    private static int? _tenant;

    public static void UseFolder(string folder) => _folder = string.IsNullOrWhiteSpace(folder) ? null : folder;

    /// <summary>
    /// Zero, negative or null clears the override, and TenantId then asks the active church.
    /// </summary>
    public static void UseTenant(int? tenantId) => _tenant = tenantId is > 0 ? tenantId : null;

    /// <summary>
    /// Strips footnote markers and verse numbers pasted from a Bible site, for example "16For God
    /// [a] so loved" becomes "For God so loved". Line breaks are kept; only spaces and tabs are
    /// collapsed.
    /// </summary>
    public static string Clean(string? words)
    {
        var text = words ?? string.Empty;
        text = Regex.Replace(text, @"\[[A-Za-z0-9]{1,3}\]", " ");
        text = Regex.Replace(text, @"\([A-Za-z]\)", " ");
        // Removes digits only when a letter follows at once, so "3:16" in plain text is left
        // alone.
        text = Regex.Replace(text, @"\d+(?=[A-Za-z])", string.Empty);
        return Regex.Replace(text, @"[ \t]+", " ").Trim();
    }

    public static bool Save(DateTime serviceDate, string? reference, string? translation, string? words)
    {
        var key = Key(serviceDate, reference, translation);
        // A blank reference gives an empty key, so nothing is stored.
        if (key.Length == 0) return false;
        var tidied = Clean(words);
        lock (Gate)
        {
            try
            {
                var all = Read();
                // Pasting nothing, or only markers, deletes the entry rather than storing an empty
                // string.
                if (tidied.Length == 0) all.Remove(key);
                else all[key] = tidied;
                var path = FilePath();
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrWhiteSpace(folder)) Directory.CreateDirectory(folder);
                File.WriteAllText(path, JsonSerializer.Serialize(all));
                return true;
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or JsonException)
            {
                SimpleFileLogger.LogError("Could not save the pasted sermon verse.", exception);
                return false;
            }
        }
    }

    public static bool TryGet(DateTime serviceDate, string? reference, string? translation, out string words)
    {
        words = string.Empty;
        var key = Key(serviceDate, reference, translation);
        if (key.Length == 0) return false;
        lock (Gate)
        {
            // True only for a stored value that is not blank; words is the trimmed text, otherwise
            // it stays empty.
            try { return Read().TryGetValue(key, out var text) && !string.IsNullOrWhiteSpace(text) && (words = text.Trim()).Length > 0; }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or JsonException)
            {
                SimpleFileLogger.LogError("Could not read the pasted sermon verse.", exception);
                return false;
            }
        }
    }

    /// <summary>
    /// Builds "yyyy-MM-dd|REFERENCE|translation id", ignoring the time of day, so any time on the
    /// same date finds the same entry.
    /// </summary>
    private static string Key(DateTime serviceDate, string? reference, string? translation)
    {
        var text = (reference ?? string.Empty).Trim();
        if (text.Length == 0) return string.Empty;
        var id = ScriptureQuotation.Find(translation).Id;
        return serviceDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            + "|" + text.ToUpperInvariant() + "|" + id;
    }

    private static Dictionary<string, string> Read()
    {
        var path = FilePath();
        // The returned dictionary ignores case in both branches, so keys written with other casing
        // still match.
        if (!File.Exists(path)) return new(StringComparer.OrdinalIgnoreCase);
        return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
            is { } values ? new(values, StringComparer.OrdinalIgnoreCase) : new(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The path is {data folder}/sermons/{church id}-verse-paste.json, so each church has its own
    /// file.
    /// </summary>
    private static string FilePath()
        => Path.Combine(string.IsNullOrWhiteSpace(_folder) ? LocalDatabaseSettings.DataDirectory : _folder!,
            "sermons", TenantId().ToString(CultureInfo.InvariantCulture) + "-verse-paste.json");

    private static int TenantId()
    {
        if (_tenant is { } id) return id;
        // Any failure is logged and treated as church 0, so the words go to "0-verse-paste.json".
        try { return ChurchTenantService.Instance.ActiveTenantId; }
        catch (Exception exception) { SimpleFileLogger.LogError("Could not read the active church for sermon verse words.", exception); return 0; }
    }
}
