using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// Names for the PDF exported next to a deck.
/// </summary>
public static class AnnouncementPdfNames
{
    /// <summary>The deck's own path with a .pdf extension.</summary>
    public static string Intended(string powerPointPath)
    {
        // Blank input gives an empty path rather than an exception from Path.
        if (string.IsNullOrWhiteSpace(powerPointPath))
        {
            return string.Empty;
        }
        return Path.ChangeExtension(powerPointPath, ".pdf");
    }

    /// <summary>Whether a file name ends in a copy number such as "(2)".</summary>
    public static bool IsNumberedDuplicate(string path)
    {
        string name = Path.GetFileNameWithoutExtension(path ?? string.Empty);
        // The number must be in parentheses at the very end of the name, with trailing spaces
        // allowed: "Deck (2)" matches, "Deck 2" does not.
        return Regex.IsMatch(name, "\\(\\d+\\)\\s*$");
    }

    /// <summary>The first free "name - n.pdf" beside the intended path.</summary>
    public static string NextVersion(string intendedPath, Func<string, bool> exists)
    {
        // Callers may pass a test for existence; without one the real file system is checked.
        exists ??= File.Exists;
        string folder = Path.GetDirectoryName(intendedPath) ?? string.Empty;
        string name = Path.GetFileNameWithoutExtension(intendedPath);
        if (string.IsNullOrWhiteSpace(name))
        {
            name = "Announcements";
        }
        // Numbering starts at 2, so the first alternative beside "Week.pdf" is "Week - 2.pdf".
        for (int version = 2; version < 1000; version++)
        {
            string candidate = Path.Combine(folder,
                name + " - " + version.ToString(CultureInfo.InvariantCulture) + ".pdf");
            if (!exists(candidate))
            {
                return candidate;
            }
        }
        // Once versions 2 to 999 are all taken, a random name is used, so this method always
        // returns a path.
        return Path.Combine(folder, name + " - " + Guid.NewGuid().ToString("N") + ".pdf");
    }

    /// <summary>
    /// The requested file, else the newest copy of it that differs only by
    /// a copy number; null when none is found.
    /// </summary>
    public static string FindWritten(string requestedPath)
    {
        if (string.IsNullOrWhiteSpace(requestedPath))
        {
            return null;
        }
        if (File.Exists(requestedPath))
        {
            return requestedPath;
        }
        string folder = Path.GetDirectoryName(requestedPath);
        string name = Path.GetFileNameWithoutExtension(requestedPath);
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder) || name.Length == 0)
        {
            return null;
        }
        string newest = null;
        DateTime newestTime = DateTime.MinValue;
        // The pattern also matches longer names such as "Week2.pdf"; the check on the remainder
        // below rejects them.
        foreach (string file in Directory.GetFiles(folder, name + "*.pdf"))
        {
            string fileName = Path.GetFileNameWithoutExtension(file);
            if (!fileName.StartsWith(name, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            string rest = fileName.Substring(name.Length).Trim();
            // Only the bare name or the name followed by "(n)" is accepted, which is the form a
            // duplicate copy gets.
            if (rest.Length > 0 && !Regex.IsMatch(rest, "^\\(\\d+\\)$"))
            {
                continue;
            }
            DateTime written = File.GetLastWriteTimeUtc(file);
            // With ">=", a later file in the listing wins a tie on write time.
            if (newest == null || written >= newestTime)
            {
                newest = file;
                newestTime = written;
            }
        }
        return newest;
    }
}
