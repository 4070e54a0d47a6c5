/*
 * Stores Bible references added by hand, per service date, in one JSON file per church that maps a
 * "yyyy-MM-dd" key to an ordered list of references. All state is static: UseFolder and UseTenant
 * override the data root and church id, and without them FilePath falls back to the local data
 * directory and the active tenant. Read, Add and Remove each take the one Gate lock and reload the
 * whole file, and Add and Remove write the whole file back. The overrides are read on every call,
 * so changing them switches which file later calls use.
 */
using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Bible verses a pastor adds to a service by hand.
///
/// Kept per church in a file of their own, keyed by service date.
/// </summary>
public static class SermonVerseAdded
{
    /// <summary>
    /// A single lock for every church's file, so all calls in the process run one at a time.
    /// </summary>
    private static readonly object Gate = new();
    private static string? _folder;
    private static int? _tenant;
    /// <summary>
    /// Reset and set by Load; Add and Remove check it right after their own Load inside Gate.
    /// </summary>
    private static bool _loadFailed;

    public static void UseFolder(string? folder) =>
        _folder = string.IsNullOrWhiteSpace(folder) ? null : folder;

    /// <summary>
    /// Null, zero or a negative id clears the override, so TenantId goes back to the active church.
    /// </summary>
    public static void UseTenant(int? tenantId) =>
        _tenant = tenantId is > 0 ? tenantId : null;

    /// <summary>All references a pastor added for the service date, in order.</summary>
    public static IReadOnlyList<string> Read(DateTime serviceDate)
    {
        lock (Gate)
        {
            var rows = Load();
            // Key keeps only the date, so two services at different times on the same day share
            // one list.
            if (!rows.TryGetValue(Key(serviceDate), out var list) || list is null)
                return Array.Empty<string>();
            return list.Where(item => !string.IsNullOrWhiteSpace(item)).ToArray();
        }
    }

    public static bool Add(DateTime serviceDate, string? reference)
    {
        var clean = (reference ?? string.Empty).Trim();
        if (clean.Length == 0) return false;
        lock (Gate)
        {
            try
            {
                var rows = Load();
                if (_loadFailed) return false;
                var key = Key(serviceDate);
                // The first reference for a date creates its list.
                if (!rows.TryGetValue(key, out var list) || list is null)
                {
                    list = new List<string>();
                    rows[key] = list;
                }
                // The same reference named again for the same Sunday stays one verse.
                if (!list.Any(item => string.Equals(item, clean, StringComparison.OrdinalIgnoreCase)))
                    list.Add(clean);
                // The file is written, and true returned, even when the reference was already
                // present.
                Write(rows);
                return true;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
            {
                SimpleFileLogger.LogError("Could not save an added sermon verse.", ex);
                return false;
            }
        }
    }

    public static bool Remove(DateTime serviceDate, string? reference)
    {
        var clean = (reference ?? string.Empty).Trim();
        if (clean.Length == 0) return false;
        lock (Gate)
        {
            try
            {
                var rows = Load();
                if (_loadFailed) return false;
                var key = Key(serviceDate);
                if (rows.TryGetValue(key, out var list) && list is not null)
                {
                    list.RemoveAll(item =>
                        string.Equals(item, clean, StringComparison.OrdinalIgnoreCase));
                    // A date whose last reference is removed is dropped from the file; removing a
                    // reference that was not there still writes and returns true.
                    if (list.Count == 0) rows.Remove(key);
                }
                Write(rows);
                return true;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
            {
                SimpleFileLogger.LogError("Could not remove an added sermon verse.", ex);
                return false;
            }
        }
    }

    private static void Write(Dictionary<string, List<string>> rows)
    {
        var path = FilePath();
        var folder = Path.GetDirectoryName(path);
        // Creating the folder lets the first write for a new church or data root succeed.
        if (!string.IsNullOrWhiteSpace(folder))
            Directory.CreateDirectory(folder);
        // Exceptions from here reach the catch in Add or Remove, which logs them and returns
        // false.
        File.WriteAllText(path, JsonSerializer.Serialize(rows));
    }

    private static Dictionary<string, List<string>> Load()
    {
        _loadFailed = false;
        try
        {
            var path = FilePath();
            if (!File.Exists(path))
                return new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            // A file holding JSON null deserializes to null and reads as empty.
            return JsonSerializer.Deserialize<Dictionary<string, List<string>>>(File.ReadAllText(path))
                   ?? new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            // A failed read returns empty and is flagged, so Add and Remove do not write it back.
            _loadFailed = true;
            return new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The invariant culture keeps the key in Gregorian digits with hyphens whatever the system
    /// locale.
    /// </summary>
    private static string Key(DateTime serviceDate) =>
        serviceDate.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

    private static string FilePath()
    {
        var root = string.IsNullOrWhiteSpace(_folder) ? LocalDatabaseSettings.DataDirectory : _folder;
        var tenant = TenantId();
        // Tenant 3 gives "3-verse-added.json" in the root's sermons folder.
        return Path.Combine(root, "sermons", tenant.ToString(System.Globalization.CultureInfo.InvariantCulture) + "-verse-added.json");
    }

    private static int TenantId()
    {
        if (_tenant is { } tenant) return tenant;
        try { return ChurchTenantService.Instance.ActiveTenantId; }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the active church for added sermon verses.", ex);
            // Falling back to 0 sends reads and writes to "0-verse-added.json" rather than failing
            // the call.
            return 0;
        }
    }
}
