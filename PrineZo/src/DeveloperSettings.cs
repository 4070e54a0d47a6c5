/*
 * Persists Developer Tools settings as one indented JSON file under CommonApplicationData, and
 * defines the roster row shown for operators. Every getter and every save reads the file afresh;
 * each save then changes one or two fields and rewrites the whole file, so the other fields carry
 * over. A missing or unparsable file reads as all-empty, and the next save then writes only what
 * was set since.
 */
using System;
using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>Operator row for Developer Tools.</summary>
public sealed class DeveloperRosterEntry
{
    public int UserId { get; init; }
    public string Username { get; init; } = string.Empty;
    public string GrokAccount { get; init; } = string.Empty;
    public bool IsDeveloper { get; init; }
    /// <summary>
    /// The entry displays as its username wherever it is turned into text.
    /// </summary>
    public override string ToString() => Username;
}

/// <summary>
/// Developer Tools button settings — solution path, Grok Bot launch mode, last check-in, batch and build.
/// </summary>
public static class DeveloperSettingsStore
{
    public const string FileName = "developer-tools.json";

    public static string DefaultPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorleVel", FileName);

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        PropertyNameCaseInsensitive = true,
        WriteIndented = true
    };

    private sealed class ToolFile
    {
        public string? SolutionBrowse { get; set; }
        public string? GrokLaunch { get; set; }
        public string? LastCheckInSha { get; set; }
        public string? LastBatchId { get; set; }
        public string? LastBuildResult { get; set; }
    }

    /// <summary>
    /// Each of these properties reads the file from disk on every access and maps a missing value
    /// to an empty string.
    /// </summary>
    public static string SolutionBrowse => Read().SolutionBrowse ?? string.Empty;
    public static string GrokLaunch => Read().GrokLaunch ?? string.Empty;
    public static string LastCheckInSha => Read().LastCheckInSha ?? string.Empty;
    public static string LastBatchId => Read().LastBatchId ?? string.Empty;
    public static string LastBuildResult => Read().LastBuildResult ?? string.Empty;

    public static bool TrySaveGrokLaunch(string? value, string? path = null)
    {
        if (!GrokLaunchRules.IsAllowedSetting(value)) return false;
        var file = Read(path);
        file.GrokLaunch = (value ?? string.Empty).Trim();
        return Write(file, path);
    }

    public static bool TrySaveSolutionBrowse(string? value, string? path = null)
    {
        var trimmed = (value ?? string.Empty).Trim();
        // An empty value is accepted and clears the stored path; anything else must end in .sln,
        // compared without case, or nothing is written and false is returned.
        if (trimmed.Length > 0 && !trimmed.EndsWith(".sln", StringComparison.OrdinalIgnoreCase)) return false;
        var file = Read(path);
        file.SolutionBrowse = trimmed;
        return Write(file, path);
    }

    public static void RememberCheckIn(string? sha, string? batchId, string? path = null)
    {
        var file = Read(path);
        file.LastCheckInSha = (sha ?? string.Empty).Trim();
        // The check-in SHA is always replaced, even by a blank value, but a blank batch id leaves
        // the previously stored one in place.
        if (!string.IsNullOrWhiteSpace(batchId)) file.LastBatchId = batchId!.Trim();
        Write(file, path);
    }

    public static void RememberBuild(string? result, string? path = null)
    {
        var file = Read(path);
        file.LastBuildResult = (result ?? string.Empty).Trim();
        Write(file, path);
    }

    public static void RememberBatch(string? batchId, string? path = null)
    {
        var file = Read(path);
        // Unlike RememberCheckIn, a blank batch id here is stored and clears the previous one.
        file.LastBatchId = (batchId ?? string.Empty).Trim();
        Write(file, path);
    }

    private static ToolFile Read(string? path = null)
    {
        var target = path ?? DefaultPath;
        try
        {
            if (!File.Exists(target)) return new ToolFile();
            // Deserialization errors and a literal null in the file both fall back to an empty
            // record.
            return JsonSerializer.Deserialize<ToolFile>(File.ReadAllText(target), JsonOptions) ?? new ToolFile();
        }
        catch (Exception)
        {
            return new ToolFile();
        }
    }

    private static bool Write(ToolFile file, string? path)
    {
        try
        {
            var target = path ?? DefaultPath;
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.WriteAllText(target, JsonSerializer.Serialize(file, JsonOptions));
            return true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogInfo("Developer tool settings were not saved. " + ex.Message);
            return false;
        }
    }
}
