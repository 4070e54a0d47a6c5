using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace PrineZo;

/// <summary>
/// The backup presentation file the booth can open when ProPresenter is
/// unavailable. The search lives here rather than in the view so it can be
/// tested without a window.
/// </summary>
public static class BoothBackupDeck
{
    /// <summary>
    /// Returns the first candidate path that exists, in the order given.
    /// Empty entries are skipped.
    /// </summary>
    public static string Choose(IEnumerable<string?> candidates)
    {
        // Returns an empty string, not null, when nothing exists, which TryOpen then reports as no
        // backup.
        if (candidates == null) return string.Empty;
        foreach (string? claimed in candidates)
        {
            if (string.IsNullOrWhiteSpace(claimed)) continue;
            // Existence is checked at choice time; the file can still vanish before TryOpen, which
            // checks again.
            if (File.Exists(claimed)) return claimed;
        }
        return string.Empty;
    }

    /// <summary>
    /// Opens the file with its associated application. On failure the
    /// message is returned so the caller can show it.
    /// </summary>
    public static bool TryOpen(string path, out string error)
    {
        error = string.Empty;
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            error = Strings.Get("BoothAlert_NoBackup");
            return false;
        }
        try
        {
            // UseShellExecute is needed so the file opens with its associated application instead
            // of being run as a program.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            SimpleFileLogger.LogInfo("Booth backup PowerPoint opened: " + path);
            return true;
        }
        catch (Exception ex)
        {
            // The exception text is returned as is for display; details go to the log.
            error = ex.Message;
            SimpleFileLogger.LogError("The booth backup PowerPoint did not open.", ex);
            return false;
        }
    }
}
