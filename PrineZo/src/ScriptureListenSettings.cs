namespace PrineZo;

/// <summary>
/// Where the listening service finds and identifies the sound it monitors: the saved
/// device id and device name.
/// </summary>
public static class ScriptureListenSettings
{
    private static string _folder;

    /// <summary>
    /// Points the settings at another folder; a null or blank folder returns to the default.
    /// </summary>
    public static void UseFolder(string folder) => _folder = string.IsNullOrWhiteSpace(folder) ? null : folder;

    /// <summary>Fires after a save.</summary>
    public static event Action Changed;

    /// <summary>The saved device id and name; both empty when nothing has been chosen.</summary>
    public static (string DeviceId, string DeviceName) Read()
    {
        try
        {
            var file = FilePath();
            if (!File.Exists(file)) return (string.Empty, string.Empty);
            using var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file));
            // A missing or null property reads as empty instead of failing the whole read.
            var id = doc.RootElement.TryGetProperty("deviceId", out var idElement) ? idElement.GetString() ?? string.Empty : string.Empty;
            var name = doc.RootElement.TryGetProperty("deviceName", out var nameElement) ? nameElement.GetString() ?? string.Empty : string.Empty;
            return (id.Trim(), name.Trim());
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the scripture listening input.", ex);
            return (string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Saves the chosen id and name, trimmed, and raises <see cref="Changed"/>.
    /// </summary>
    public static void Save(string id, string name)
    {
        var folder = Folder();
        // Creates the folder on first save; reads skip this and report empty when the file is
        // absent.
        Directory.CreateDirectory(folder);
        var json = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string>
        {
            ["deviceId"] = (id ?? string.Empty).Trim(),
            ["deviceName"] = (name ?? string.Empty).Trim()
        });
        // Same file name as FilePath; both must change together or saves and reads part ways.
        File.WriteAllText(Path.Combine(folder, "scripture-listen-input.json"), json);
        // Raised only after the file is written, so handlers that Read see the new values.
        Changed?.Invoke();
    }

    private static string FilePath() => Path.Combine(Folder(), "scripture-listen-input.json");

    /// <summary>
    /// Falls back to a LorleVel folder under local application data when no folder override is set.
    /// </summary>
    private static string Folder() => !string.IsNullOrWhiteSpace(_folder)
        ? _folder
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorleVel");
}
