/*
 * Keeps a plain-text log of Developer Tools actions in a shared folder: Record appends one
 * timestamped line per action, FullText returns the whole file, and PanelText reduces it to the
 * newest line for each known button. Every reader and writer swallows file errors, so a missing or
 * unreadable log yields empty text rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrineZo;

/// <summary>One short line per Developer Tools action.</summary>
public static class DeveloperActivityLog
{
    public const string FileName = "developer-activity.log";

    /// <summary>The <c>LorleVel</c> folder under <c>CommonApplicationData</c>.</summary>
    public static string DefaultFolder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorleVel");

    /// <summary>Buttons recorded on Developer Tools, in fixed order.</summary>
    public static readonly string[] Actions =
    [
        "Capture",
        "Check In",
        "Rebuild Manual",
        "Open VS",
        "Rebuild Solution",
        "Open Grok Bot"
    ];

    public static void Record(string action, string message, string? folder = null)
    {
        // Carriage returns and newlines in the message become spaces so that one record is always
        // one line, which PanelText relies on when it splits the file.
        var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " " + action.Trim() + " — " + (message ?? string.Empty).Trim().Replace('\r', ' ').Replace('\n', ' ');
        try
        {
            var path = Path.Combine(folder ?? DefaultFolder, FileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.AppendAllText(path, line + Environment.NewLine);
        }
        catch (Exception ex)
        {
            // The failure is logged at info level and not rethrown, so the action that called
            // Record never fails because of the log.
            SimpleFileLogger.LogInfo("Developer activity log was not written. " + ex.Message);
        }
    }

    /// <summary>Most recent line for each button, in fixed order.</summary>
    public static string PanelText(string? folder = null)
    {
        var raw = FullText(folder);
        if (raw.Length == 0) return string.Empty;

        var latest = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var row in raw.Split('\n'))
        {
            var trimmed = row.TrimEnd('\r');
            if (trimmed.Length == 0) continue;
            foreach (var action in Actions)
            {
                var marker = " " + action + " — ";
                // Requiring the marker past position zero means it must follow the timestamp; a
                // later matching line replaces an earlier one, so the last line in the file wins.
                if (trimmed.IndexOf(marker, StringComparison.Ordinal) > 0) latest[action] = trimmed;
            }
        }

        var lines = new List<string>();
        foreach (var action in Actions)
        {
            if (latest.TryGetValue(action, out var line)) lines.Add(line);
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>Whole file for the Logs window. Empty when absent.</summary>
    public static string FullText(string? folder = null)
    {
        try
        {
            var path = Path.Combine(folder ?? DefaultFolder, FileName);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
