/*
 * Holds six on/off switches and reads and writes them as indented JSON, either in a file under the
 * local application data folder or at a path the caller gives. Load turns a missing file, a JSON
 * null, or an unreadable or malformed file into all switches off, so callers always get an object.
 * Save creates the folder, overwrites the file and lets any write error reach the caller.
 */
using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>The during-service switches on ProPresenter Setup's Service tab.</summary>
public sealed class ProPresenterServiceFeatureSettings
{
    public bool ClosingSlideEnabled { get; set; }
    public bool BoothWatchEnabled { get; set; }
    public bool BoothFallbackEnabled { get; set; }
    public bool ScriptureFeedEnabled { get; set; }
    public bool ServiceTimersEnabled { get; set; }
    public bool PrayerWallEnabled { get; set; }
}

/// <summary>
/// Keeps the service switches in a local file, read every tick by the services, so a change
/// applies without a restart. A missing or unreadable file reads as everything off.
/// </summary>
public static class ProPresenterServiceFeatureStore
{
    /// <summary>
    /// Case-insensitive reading lets a hand-edited file with any property casing still load.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        WriteIndented = true
    };

    public static string DefaultPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "LorleVel",
        "propresenter-service-features.json");

    public static ProPresenterServiceFeatureSettings Load(string? path = null)
    {
        // A null, empty or whitespace path means the default file.
        var file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path!;
        try
        {
            if (!File.Exists(file))
            {
                return new ProPresenterServiceFeatureSettings();
            }

            // Properties absent from the file keep their default of false.
            return JsonSerializer.Deserialize<ProPresenterServiceFeatureSettings>(File.ReadAllText(file), Json)
                ?? new ProPresenterServiceFeatureSettings();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            SimpleFileLogger.LogWarning("The ProPresenter service switches could not be read. " + ex.Message);
            return new ProPresenterServiceFeatureSettings();
        }
    }

    public static void Save(ProPresenterServiceFeatureSettings settings, string? path = null)
    {
        var file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path!;
        // The folder is created first so the first save on a new machine does not fail.
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        // A null settings object is saved as all switches off.
        File.WriteAllText(file, JsonSerializer.Serialize(settings ?? new ProPresenterServiceFeatureSettings(), Json));
    }
}
