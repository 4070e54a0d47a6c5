/*
 * Loads, checks and saves this PC's display configuration as indented camelCase JSON in a fixed
 * file under the machine-wide common application data folder. Load reports Missing, Damaged or Ok,
 * and turns any read failure into Damaged. Parse checks the structure on a JsonDocument before the
 * typed deserialisation. An Ok result always has non-null monitor, touch check and schedule
 * sections. Save writes through a temporary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo;

public static class ThisPcDisplaysStore
{
    public const int SchemaVersion = 1;
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.Never
    };

    public static string DefaultDirectory() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorleVel");

    public static string DefaultPath() => Path.Combine(DefaultDirectory(), "this-pc-displays.json");

    public static ThisPcDisplaysLoad Load(string path)
    {
        // An empty or whitespace path falls back to the default location. Save and Delete use the
        // path exactly as given.
        var file = string.IsNullOrWhiteSpace(path) ? DefaultPath() : path;
        if (!File.Exists(file))
            return new ThisPcDisplaysLoad { Kind = ThisPcDisplaysLoadKind.Missing };
        try { return Parse(File.ReadAllText(file)); }
        catch (Exception) { return new ThisPcDisplaysLoad { Kind = ThisPcDisplaysLoadKind.Damaged }; }
    }

    public static ThisPcDisplaysLoad Parse(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return new ThisPcDisplaysLoad { Kind = ThisPcDisplaysLoadKind.Damaged };
        try
        {
            using var document = JsonDocument.Parse(json);
            // The schema version must be a number equal to SchemaVersion. A missing, string or
            // different version counts as Damaged and is not migrated.
            if (document.RootElement.ValueKind != JsonValueKind.Object ||
                !document.RootElement.TryGetProperty("schemaVersion", out var version) ||
                version.ValueKind != JsonValueKind.Number ||
                !version.TryGetInt32(out var schemaVersion) ||
                schemaVersion != SchemaVersion)
                return new ThisPcDisplaysLoad { Kind = ThisPcDisplaysLoadKind.Damaged };
            if (!document.RootElement.TryGetProperty("monitors", out var monitors) ||
                monitors.ValueKind != JsonValueKind.Array)
                return new ThisPcDisplaysLoad { Kind = ThisPcDisplaysLoadKind.Damaged };
            // Each monitor entry must be an object with a string role that IsStoredRole accepts.
            // One bad entry marks the whole file Damaged.
            foreach (var monitor in monitors.EnumerateArray())
            {
                if (monitor.ValueKind != JsonValueKind.Object ||
                    !monitor.TryGetProperty("role", out var role) ||
                    role.ValueKind != JsonValueKind.String ||
                    !IsStoredRole(role.GetString()))
                    return new ThisPcDisplaysLoad { Kind = ThisPcDisplaysLoadKind.Damaged };
            }
            var config = JsonSerializer.Deserialize<ThisPcDisplaysConfig>(json, Options);
            if (config == null)
                return new ThisPcDisplaysLoad { Kind = ThisPcDisplaysLoadKind.Damaged };
            // Replaces null sections, such as an explicit null in the JSON, with empty ones so
            // callers can iterate them.
            config.Monitors ??= new List<PcMonitorRecord>();
            config.TouchMappingCheck ??= new PcTouchMappingCheck();
            config.DisplaySchedule ??= new PcDisplaySchedule();
            config.DisplaySchedule.BlankRoles ??= new List<string>();
            config.DisplaySchedule.On ??= new List<PcDisplayHours>();
            return new ThisPcDisplaysLoad { Kind = ThisPcDisplaysLoadKind.Ok, Config = config };
        }
        catch (JsonException) { return new ThisPcDisplaysLoad { Kind = ThisPcDisplaysLoadKind.Damaged }; }
    }

    public static void Save(string path, ThisPcDisplaysConfig config)
    {
        if (config == null) throw new ArgumentNullException(nameof(config));
        // The version is stamped on the caller's object before serialising, so a saved file passes
        // the version check in Parse.
        config.SchemaVersion = SchemaVersion;
        var json = JsonSerializer.Serialize(config, Options);
        var directory = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
        // The JSON is fully written to path.tmp first and then moved over the target with
        // overwrite. The directory is created beforehand when the path has one.
        var temp = path + ".tmp";
        File.WriteAllText(temp, json);
        File.Move(temp, path, true);
    }

    public static void Delete(string path)
    {
        if (File.Exists(path)) File.Delete(path);
    }

    public static string ToJson(ThisPcDisplaysConfig config) => JsonSerializer.Serialize(config, Options);

    /// <summary>
    /// Only Staff, Kiosk and Calendar roles may be stored.
    /// </summary>
    private static bool IsStoredRole(string? role) =>
        ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Staff) ||
        ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Kiosk) ||
        ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Calendar);
}
