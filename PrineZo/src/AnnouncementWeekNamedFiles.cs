/*
 * Reads and builds deck file names of the form "Announcements PowerPoint for Mar 09 2025 (2)".
 * TryParse turns a path into a date and version, or rejects it. PriorDeck and ForSunday scan
 * listed paths through TryParse and keep the best match. SaveAsPath picks a name that neither
 * exists nor equals the source. Prepare ties these together for a new week: it copies from the
 * latest earlier deck in the folder, or from the template when there is none.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// Result of TryParse; Version is 0 when the name has no "(n)" suffix.
/// </summary>
public readonly struct AnnouncementNamedDeck
{
    public string Path { get; init; }
    public DateTime Sunday { get; init; }
    public int Version { get; init; }
}

public readonly struct AnnouncementWeekCopy
{
    public string SourcePath { get; init; }
    public string DestinationPath { get; init; }
    public bool FromTemplate { get; init; }
    /// <summary>
    /// False for a default copy, whose paths are null, and whenever source and destination resolve
    /// to the same file.
    /// </summary>
    public bool Ready => !string.IsNullOrWhiteSpace(SourcePath)
        && !string.IsNullOrWhiteSpace(DestinationPath)
        && !AnnouncementWeekFiles.SameFile(SourcePath, DestinationPath);
}

public static class AnnouncementWeekFiles
{
    /// <summary>
    /// The lazy date group leaves a trailing " (n)" to the version group. For example,
    /// "Announcements PowerPoint for Mar 02 2025 (3)" gives date "Mar 02 2025" and version 3.
    /// </summary>
    private static readonly Regex NamePattern = new(
        @"^Announcements PowerPoint for (?<date>.+?)(?: \((?<version>\d+)\))?$",
        RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

    /// <summary>
    /// Must match the literal text in NamePattern, since SaveAsPath builds names from this prefix.
    /// </summary>
    public const string NamePrefix = "Announcements PowerPoint for ";

    /// <summary>
    /// Rejects Office lock files starting with "~$" and any name the installed-templates check
    /// claims. Only the date portion of the parsed value is kept.
    /// </summary>
    public static bool TryParse(string path, out AnnouncementNamedDeck deck)
    {
        deck = default;
        string stem = Path.GetFileNameWithoutExtension(path ?? string.Empty);
        if (stem.StartsWith("~$", StringComparison.Ordinal)
            || InstalledTemplates.IsAnnouncementsTemplate(Path.GetFileName(path ?? string.Empty)))
        {
            return false;
        }
        Match match = NamePattern.Match(stem.Trim());
        if (!match.Success || !TrySunday(match.Groups["date"].Value, out DateTime sunday))
        {
            return false;
        }
        // NumberStyles.None allows digits only; a suffix too large for int falls back to version
        // 0.
        int version = match.Groups["version"].Success
            && int.TryParse(match.Groups["version"].Value, NumberStyles.None,
                CultureInfo.InvariantCulture, out int value) ? value : 0;
        deck = new AnnouncementNamedDeck { Path = path ?? string.Empty, Sunday = sunday.Date, Version = version };
        return true;
    }

    /// <summary>
    /// Only decks dated strictly before target count. A later date wins; on the same date, a higher
    /// version wins, and equal versions keep the first one seen. With target Mar 09, the decks Mar
    /// 02, Mar 02 (2) and Mar 09 yield Mar 02 (2).
    /// </summary>
    public static string? PriorDeck(IEnumerable<string>? paths, DateTime target)
    {
        AnnouncementNamedDeck? best = null;
        if (paths is null)
        {
            return null;
        }
        foreach (string path in paths)
        {
            if (!TryParse(path, out AnnouncementNamedDeck deck)
                || deck.Sunday.Date >= target.Date
                || (best is { } kept && (deck.Sunday < kept.Sunday
                    || (deck.Sunday == kept.Sunday && deck.Version <= kept.Version))))
            {
                continue;
            }
            best = deck;
        }
        return best?.Path;
    }

    /// <summary>
    /// Exact date match, highest version; equal versions keep the first one seen. Null paths, or no
    /// match, give null.
    /// </summary>
    public static string? ForSunday(IEnumerable<string>? paths, DateTime sunday)
    {
        AnnouncementNamedDeck? best = null;
        if (paths is null)
        {
            return null;
        }
        foreach (string path in paths)
        {
            if (!TryParse(path, out AnnouncementNamedDeck deck)
                || deck.Sunday.Date != sunday.Date
                || (best is { } kept && deck.Version <= kept.Version))
            {
                continue;
            }
            best = deck;
        }
        return best?.Path;
    }

    public static string? ForSunday(string folder, DateTime sunday, string extension)
        => ForSunday(List(folder, extension), sunday);

    /// <summary>
    /// Tries the plain name, then " (1)", " (2)" and so on, skipping names that exist or equal
    /// sourcePath. The search stops once suffix (50) has been formed. exists defaults to
    /// File.Exists.
    /// </summary>
    public static string SaveAsPath(string folder, DateTime target, string? sourcePath,
        Func<string, bool>? exists = null)
    {
        exists ??= File.Exists;
        string directory = folder ?? string.Empty;
        // Invariant culture keeps the month abbreviation English on any locale, matching the exact
        // format TrySunday tries first.
        string baseName = NamePrefix + target.ToString("MMM dd yyyy", CultureInfo.InvariantCulture);
        string path = Path.Combine(directory, baseName + ".pptx");
        int version = 1;
        while (exists(path) || SameFile(path, sourcePath))
        {
            path = Path.Combine(directory, $"{baseName} ({version.ToString(CultureInfo.InvariantCulture)}).pptx");
            version++;
            if (version > 50)
            {
                break;
            }
        }
        return path;
    }

    /// <summary>
    /// When the chosen source is blank or fails exists, returns default, whose Ready is false.
    /// </summary>
    public static AnnouncementWeekCopy Prepare(string folder, DateTime target, string? templatePath,
        Func<string, bool>? exists = null)
    {
        exists ??= File.Exists;
        string? prior = PriorDeck(List(folder, ".pptx"), target);
        bool template = string.IsNullOrWhiteSpace(prior);
        string source = template ? templatePath ?? string.Empty : prior!;
        if (source.Length == 0 || !exists(source))
        {
            return default;
        }
        string destination = SaveAsPath(folder, target, source, exists);
        return new AnnouncementWeekCopy { SourcePath = source, DestinationPath = destination, FromTemplate = template };
    }

    /// <summary>
    /// Compares full paths case-insensitively; a blank side always gives false.
    /// </summary>
    public static bool SameFile(string? left, string? right)
    {
        if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right))
        {
            return false;
        }
        return string.Equals(Path.GetFullPath(left), Path.GetFullPath(right),
            StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Tries the exact invariant "MMM dd yyyy" format first, then an invariant free-form parse,
    /// then the current culture.
    /// </summary>
    private static bool TrySunday(string text, out DateTime sunday)
    {
        string trimmed = text.Trim();
        return DateTime.TryParseExact(trimmed, "MMM dd yyyy", CultureInfo.InvariantCulture,
                DateTimeStyles.None, out sunday)
            || DateTime.TryParse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.None, out sunday)
            || DateTime.TryParse(trimmed, out sunday);
    }

    /// <summary>
    /// Gives an empty list for a blank or missing folder and on IO or access errors. The extension
    /// works with or without its leading dot.
    /// </summary>
    private static IEnumerable<string> List(string folder, string extension)
    {
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
        {
            return Array.Empty<string>();
        }
        try
        {
            string pattern = "*" + (extension.StartsWith('.') ? extension : "." + extension);
            return Directory.GetFiles(folder, pattern);
        }
        catch (IOException)
        {
            return Array.Empty<string>();
        }
        catch (UnauthorizedAccessException)
        {
            return Array.Empty<string>();
        }
    }
}
