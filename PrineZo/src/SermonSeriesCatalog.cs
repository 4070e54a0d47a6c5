/*
 * Keeps one church's sermon series presets (a name, a look and a title graphic) in a JSON file,
 * and rereads that file on every call instead of caching it. List, Find and Save each take the
 * instance lock before reading, so a Save's read, match and write are not interleaved with another
 * call on the same instance. Save matches names trimmed and case-insensitively, then either
 * updates the existing entry in place or appends a new one, and writes the whole file back.
 * Callers get copies, so changing a returned record does not change the catalog.
 */
using System.Globalization;
using System.IO;
using System.Runtime.Versioning;
using System.Text.Json;

namespace PrineZo;

/// <summary>Per-church sermon series catalog: the identity and artwork presets.</summary>
public sealed class SermonSeriesCatalog
{
    private readonly string _path;
    private readonly object _gate = new();
    /// <summary>
    /// Set by each Read; Save checks it straight after its own Read under the same lock, so the
    /// flag always describes that read.
    /// </summary>
    private bool _readFailed;

    public SermonSeriesCatalog(string path) => _path = path ?? string.Empty;

    [SupportedOSPlatform("windows")]
    public static SermonSeriesCatalog ForActiveChurch()
    {
        var folder = Path.Combine(LocalDatabaseSettings.DataDirectory, "sermons");
        // Invariant culture keeps the tenant digits plain whatever the machine's locale; tenant 7
        // gives "7-series.json" in the data directory's sermons folder.
        var tenant = ChurchTenantService.Instance.ActiveTenantId
            .ToString(CultureInfo.InvariantCulture);
        return new SermonSeriesCatalog(Path.Combine(folder, tenant + "-series.json"));
    }

    public IReadOnlyList<SermonSeriesRecord> List()
    {
        // Entries with blank names are left out, but two names that differ only by case are both
        // returned.
        lock (_gate)
            return Read().Series.Where(item => !string.IsNullOrWhiteSpace(item.Name))
                .Select(Copy).ToList();
    }

    public SermonSeriesRecord? Find(string? name)
    {
        var key = (name ?? string.Empty).Trim();
        if (key.Length == 0) return null;
        lock (_gate)
        {
            // If the file holds names differing only by case or whitespace, the first one wins.
            var match = Read().Series.FirstOrDefault(item =>
                key.Equals(item.Name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return match is null ? null : Copy(match);
        }
    }

    public bool Save(SermonSeriesRecord record)
    {
        var name = (record?.Name ?? string.Empty).Trim();
        if (name.Length == 0) return false;
        lock (_gate)
        {
            var file = Read();
            // A failed read returned an empty model, so writing now would replace the stored
            // series with just this one.
            if (_readFailed) return false;
            var match = file.Series.FirstOrDefault(item =>
                name.Equals(item.Name?.Trim(), StringComparison.OrdinalIgnoreCase));
            // A new series goes to the end of the list; an existing one keeps its position.
            if (match is null) file.Series.Add(match = new SermonSeriesRecord());
            // The stored name takes the caller's spelling, so saving "advent" over "Advent"
            // rewrites it as "advent".
            match.Name = name;
            // The null-forgiving use of record holds because an empty name, including a null
            // record, already returned false.
            match.Look = (record!.Look ?? string.Empty).Trim();
            match.TitleGraphic = (record.TitleGraphic ?? string.Empty).Trim();
            return PrineZoDataFolder.TryWriteExact(
                _path, JsonSerializer.Serialize(file, JsonOptions()));
        }
    }

    /// <summary>
    /// A missing, unreadable or malformed file reads as an empty catalog; after an unreadable or
    /// malformed one, Save refuses to write so the file is not replaced.
    /// </summary>
    private FileModel Read()
    {
        _readFailed = false;
        try
        {
            var readPath = PrineZoDataFolder.ResolveReadPath(_path);
            if (string.IsNullOrWhiteSpace(readPath) || !File.Exists(readPath)) return new FileModel();
            return JsonSerializer.Deserialize<FileModel>(File.ReadAllText(readPath), JsonOptions())
                   ?? new FileModel();
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            _readFailed = true;
            return new FileModel();
        }
    }

    /// <summary>
    /// Null fields become empty strings in the copy.
    /// </summary>
    private static SermonSeriesRecord Copy(SermonSeriesRecord record) => new()
    {
        Name = record.Name ?? string.Empty,
        Look = record.Look ?? string.Empty,
        TitleGraphic = record.TitleGraphic ?? string.Empty,
    };

    private static JsonSerializerOptions JsonOptions() => new() { WriteIndented = true };

    private sealed class FileModel
    {
        public List<SermonSeriesRecord> Series { get; set; } = new();
    }
}
