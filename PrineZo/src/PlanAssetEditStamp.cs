using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// A PowerPoint's edit stamp, kept in a hidden file beside it.
/// Only a stamp for these exact bytes belongs to the file.
/// </summary>
public sealed class PlanAssetEditStamp
{
    public string Sha { get; init; } = string.Empty;
    public long SourceTicks { get; init; }
    public int Revision { get; init; }

    /// <summary>
    /// A missing stamp is normal for a plan that has never been edited through here.
    /// A stamp that does not match the file on screen is not reused.
    /// </summary>
    public static PlanAssetEditStamp Read(string powerPoint)
    {
        string path = (powerPoint ?? string.Empty).Trim();
        string sidecar = Beside(path);
        // Missing file or stamp gives an empty stamp with zero ticks and revision.
        if (path.Length == 0 || sidecar.Length == 0 || !File.Exists(path) || !File.Exists(sidecar))
        {
            return new PlanAssetEditStamp();
        }

        try
        {
            Dictionary<string, string>? map =
                JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(sidecar));
            if (map is null) return new PlanAssetEditStamp();

            // The stamp is only meaningful against these exact bytes; a changed hash with
            // an old timestamp would back-date the plan's edit.
            string actual = PlanAssetIdentity.HashFile(path);
            string expected = map.TryGetValue("sha", out string? shaValue)
                ? (shaValue ?? string.Empty).Trim().ToLowerInvariant()
                : string.Empty;
            if (actual.Length != 64 ||
                !string.Equals(actual, expected, StringComparison.Ordinal))
            {
                return new PlanAssetEditStamp();
            }

            // The parse results are ignored, so a missing or malformed field reads as zero instead
            // of failing the stamp.
            long.TryParse(map.TryGetValue("sourceUtc", out string? sourceText) ? sourceText : "0",
                System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out long ticks);
            int.TryParse(map.TryGetValue("revision", out string? revisionText) ? revisionText : "0",
                System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out int revision);
            return new PlanAssetEditStamp { Sha = actual, SourceTicks = ticks, Revision = revision };
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            return new PlanAssetEditStamp();
        }
    }

    /// <summary>
    /// Write the hash and the file's own last-edit instant side by side.
    /// </summary>
    public static void Write(string powerPoint, int revision)
    {
        string path = (powerPoint ?? string.Empty).Trim();
        string sidecar = Beside(path);
        if (path.Length == 0 || sidecar.Length == 0 || !File.Exists(path)) return;

        // The file is hashed before its time is read; an unreadable file leaves any existing stamp
        // untouched.
        string sha = PlanAssetIdentity.HashFile(path);
        if (sha.Length != 64) return;

        var map = new Dictionary<string, string>
        {
            ["sha"] = sha,
            ["sourceUtc"] = File.GetLastWriteTimeUtc(path).Ticks.ToString(
                System.Globalization.CultureInfo.InvariantCulture),
            ["revision"] = Math.Max(0, revision).ToString(
                System.Globalization.CultureInfo.InvariantCulture)
        };
        try
        {
            File.WriteAllText(sidecar, JsonSerializer.Serialize(map));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning(
                "The PowerPoint edit stamp could not be written. " + ex.Message, null);
        }
    }

    private static string Beside(string powerPoint)
    {
        if (powerPoint.Length == 0) return string.Empty;
        string? directory = Path.GetDirectoryName(powerPoint);
        string name = Path.GetFileName(powerPoint);
        if (string.IsNullOrEmpty(directory) || name.Length == 0) return string.Empty;
        // The sidecar name begins with a dot and sits in the same folder, so "Sunday.pptx" gets
        // ".Sunday.pptx.lorlevel-source".
        return Path.Combine(directory, "." + name + ".lorlevel-source");
    }
}
