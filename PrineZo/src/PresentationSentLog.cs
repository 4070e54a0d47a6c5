/*
 * Keeps a per-machine JSON file that maps each service key to the local time it last sent.
 * Remember reads the whole map through Load, sets one entry and rewrites the file, so every call
 * is a full read-modify-write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>Last successful pull time per service on one presentation machine.</summary>
/// <remarks>
/// Keys are the service date plus service name.
/// Absent means that service has never sent on this machine.
/// </remarks>
public static class PresentationSentLog
{
    public static Dictionary<string, string> Load()
    {
        try
        {
            var path = FilePath();
            // A missing file, or JSON that deserializes to null, gives an empty map that ignores
            // key case.
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path), JsonOptions)
                  ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            // Any read or parse failure is treated as an empty log instead of throwing.
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }
    }

    public static void Remember(DateTime serviceDate, string serviceName, DateTime sentLocal)
    {
        var log = Load();
        // The key is the year-month-day date, a pipe, then the trimmed name. A null name becomes
        // empty, so the key still ends with the pipe.
        var key = serviceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "|" + (serviceName ?? string.Empty).Trim();
        // The round-trip "o" format keeps the stored time readable whatever the current culture
        // is.
        log[key] = sentLocal.ToString("o", CultureInfo.InvariantCulture);
        // Creates the machine folder first so the first write on a new machine does not fail.
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath())!);
        File.WriteAllText(FilePath(), JsonSerializer.Serialize(log, JsonOptions));
    }

    private static string FilePath() => Path.Combine(PrineZoDataFolder.MachineDirectory, "presentation-sent.json");

    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };
}
