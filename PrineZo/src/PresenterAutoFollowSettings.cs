/*
 * Loads and saves the auto-follow settings as indented JSON, by default in a file under the user's
 * local application data folder. Load hands back fresh defaults when the file is absent, when it
 * holds a JSON null, or when reading fails with an IO, access or JSON error. Otherwise Load
 * normalises each kept string and the advance delay, so a hand-edited file cannot leave nulls or
 * unknown names behind. Save creates the folder first and logs, rather than throws, IO and access
 * failures. KeyForService picks the one key that matches the normalised service.
 */
using System.IO;
using System.Text.Json;

namespace PrineZo;

// The stored override choice, normalised. "Pause" means an operator's hand
// holds a song that is already following the music rather than turning
// following off with it.
public static class PresenterAutoFollowOverride
{
    public const string Off = "off";
    public const string Pause = "pause";

    /// <summary>
    /// Only "pause", after trimming and ignoring case, is kept; anything else gives Off, including
    /// null or empty. For example, " PAUSE " becomes Pause and "hold" becomes Off.
    /// </summary>
    public static string Normalize(string? saved)
    {
        return string.Equals((saved ?? string.Empty).Trim(), Pause, StringComparison.OrdinalIgnoreCase) ? Pause : Off;
    }
}

// What is kept between runs.
public sealed class PresenterAutoFollowSettings
{
    /// <summary>
    /// Names are matched ignoring case, so a hand-edited "master" or "MASTER" still binds to
    /// Master.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        WriteIndented = true
    };

    public bool Master { get; set; }

    // The file can be edited by hand, so kept values are normalised on load.
    public string Service { get; set; } = PresenterCloudSpeech.Deepgram;
    public string XaiKey { get; set; } = string.Empty;
    public string OpenAiKey { get; set; } = string.Empty;
    public string DeepgramKey { get; set; } = string.Empty;
    public string AssemblyKey { get; set; } = string.Empty;

    public string DeviceName { get; set; } = string.Empty;
    /// <summary>
    /// Load passes this and Master through unchanged, exactly as they were saved.
    /// </summary>
    public int DeviceIndex { get; set; } = -1;
    public string Override { get; set; } = PresenterAutoFollowOverride.Off;

    // The presenter's advance delay, in seconds.
    public int AdvanceSeconds { get; set; }

    public static string DefaultFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorleVel", "presenter-auto-follow.json");

    public static PresenterAutoFollowSettings Load(string? path = null)
    {
        string file = path ?? DefaultFile;
        try
        {
            if (!File.Exists(file))
            {
                return new PresenterAutoFollowSettings();
            }
            // A missing property keeps its initializer, but an explicit JSON null still overwrites
            // it, which is why the strings are coalesced below.
            var settings = JsonSerializer.Deserialize<PresenterAutoFollowSettings>(File.ReadAllText(file), Json);
            if (settings is null)
            {
                return new PresenterAutoFollowSettings();
            }
            // An unknown or misspelt service falls back to Deepgram here.
            settings.Service = PresenterCloudSpeech.Normalize(settings.Service);
            settings.XaiKey = settings.XaiKey ?? string.Empty;
            settings.OpenAiKey = settings.OpenAiKey ?? string.Empty;
            settings.DeepgramKey = settings.DeepgramKey ?? string.Empty;
            settings.AssemblyKey = settings.AssemblyKey ?? string.Empty;
            settings.DeviceName = settings.DeviceName ?? string.Empty;
            settings.Override = PresenterAutoFollowOverride.Normalize(settings.Override);   // else every check comparing against Pause is quietly false
            settings.AdvanceSeconds = FollowAdvanceDelay.Clamp(settings.AdvanceSeconds);
            return settings;
        }
        catch (Exception error) when (error is IOException || error is UnauthorizedAccessException || error is JsonException)
        {
            // Only these three exception kinds are caught; any other error reaches the caller.
            SimpleFileLogger.LogWarning("Auto-follow settings could not be read. " + error.Message);
            return new PresenterAutoFollowSettings();
        }
    }

    public static void Save(PresenterAutoFollowSettings settings, string? path = null)
    {
        string file = path ?? DefaultFile;
        try
        {
            // A bare file name has no folder part, so no directory is created and the write goes
            // to the current directory.
            string? folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // A null settings object is written as a default one.
            File.WriteAllText(file, JsonSerializer.Serialize(settings ?? new PresenterAutoFollowSettings(), Json));
        }
        catch (Exception error) when (error is IOException || error is UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("Auto-follow settings could not be saved. " + error.Message);
        }
    }

    // The key for the chosen service, rather than a mix of one service and
    // another's key.
    public string KeyForService()
    {
        // The service is normalised first, so any unrecognised name uses the Deepgram key, which
        // is the same choice TranscribeAsync makes.
        return PresenterCloudSpeech.Normalize(Service) switch
        {
            PresenterCloudSpeech.Xai => (XaiKey ?? string.Empty).Trim(),
            PresenterCloudSpeech.OpenAi => (OpenAiKey ?? string.Empty).Trim(),
            PresenterCloudSpeech.Assembly => (AssemblyKey ?? string.Empty).Trim(),
            _ => (DeepgramKey ?? string.Empty).Trim()
        };
    }
}
