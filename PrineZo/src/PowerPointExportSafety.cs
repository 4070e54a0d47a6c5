using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace PrineZo;

/// <summary>Tells us whether a person has a presentation open for editing, before automation asks Office to use it.</summary>
public static class PowerPointExportSafety
{
    /// <summary>Export and preview steps are recorded, so an Office dialog appearing outside our loop is visible afterwards.</summary>
    public static void Log(string step)
    {
        SimpleFileLogger.LogInfo("PowerPoint export " + DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + step);
    }

    public static string OwnerPath(string path)
    {
        string text = (path ?? string.Empty).Trim();
        string file = Path.GetFileName(text);
        string? folder = Path.GetDirectoryName(text);
        if (file.Length < 3 || string.IsNullOrEmpty(folder)) return string.Empty;
        // The owner name swaps the first two characters for "~$": "Sunday.pptx" gives
        // "~$nday.pptx". Names under three characters get no owner path.
        return Path.Combine(folder, "~$" + file.Substring(2));
    }

    /// <summary>True only when we positively see what Office leaves behind for a file open in PowerPoint:
    /// its owner file, or a file that cannot be opened for reading.</summary>
    public static bool IsOpenForEdit(string path)
    {
        string text = (path ?? string.Empty).Trim();
        if (text.Length == 0 || !File.Exists(text)) return false;

        string owner = OwnerPath(text);
        if (owner.Length > 0 && File.Exists(owner)) return true;

        // Also checks the owner form that keeps the full name after "~$".
        string legacyOwner = Path.Combine(Path.GetDirectoryName(text) ?? string.Empty, "~$" + Path.GetFileName(text));
        if (legacyOwner.Length > 2 && File.Exists(legacyOwner)) return true;

        // FileShare.ReadWrite lets the open succeed while another program writes; only a lock that
        // denies reading throws, and that counts as open.
        try
        {
            using FileStream _ = new(text, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return false;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return true;
        }
    }

    /// <summary>True when a PowerPoint process is running.</summary>
    public static bool UserIsRunning()
    {
        foreach (Process process in Process.GetProcessesByName("POWERPNT"))
        {
            try
            {
                // A process can exit between listing and checking; those errors are skipped and
                // the next process is tried.
                if (!process.HasExited) return true;
            }
            catch (Exception ex) when (ex is InvalidOperationException or System.ComponentModel.Win32Exception)
            {
            }
            finally
            {
                // Every Process from the list is disposed, including the one that answered.
                process.Dispose();
            }
        }

        return false;
    }

    /// <summary>Give Office its own copy of the render input.
    /// It can never belong to a person seeing a dialog, and the copy is always thrown away afterwards.</summary>
    public static string CopyForExport(string path)
    {
        string folder = Path.Combine(Path.GetTempPath(), "LorleVelPreview");
        Directory.CreateDirectory(folder);
        // A fresh GUID name means the copy never meets an existing file; the original extension is
        // kept.
        string target = Path.Combine(folder, "export-" + Guid.NewGuid().ToString("N") + Path.GetExtension(path));
        File.Copy(path, target, overwrite: false);
        Log("copied " + path + " to " + target);
        return target;
    }

    public static void DeleteCopy(string? copy)
    {
        // A missing copy needs nothing done; a failed delete is logged, not thrown.
        if (string.IsNullOrWhiteSpace(copy) || !File.Exists(copy)) return;
        try
        {
            File.Delete(copy);
            Log("removed export copy " + copy);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Log("could not remove export copy " + ex.Message);
        }
    }
}
