/*
 * Maps the slide library's folder layout to paths under a media root, which defaults to a
 * PrineZo/MediaLibrary folder in local application data. All paths hang off the slides root,
 * including purpose folders, starter sets, one-off decks, templates, montages and dated deck
 * folders. Purpose names are checked against the base-name rules and the reserved folder names.
 * TryPurpose recovers the purpose from a file path.
 */
using System;
using System.Globalization;
using System.IO;

namespace PrineZo;

/// <summary>
/// Disk layout under <c>{MediaRoot}/slides/</c>.
/// </summary>
public static class SlideLibraryLayout
{
    public const string SlidesFolder = "slides";
    public const string Announcements = "announcements";
    public const string Sermons = "sermons";
    public const string Starter = "starter";
    public const string Decks = "decks";
    public const string OneOff = "one-off";
    public const string Templates = "templates";
    public const string Montage = "montage";

    public static string DefaultMediaRoot()
    {
        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "PrineZo",
            "MediaLibrary");
    }

    public static string SlidesRoot(string? mediaRoot = null) =>
        Path.Combine(mediaRoot ?? DefaultMediaRoot(), SlidesFolder);

    /// <summary>
    /// Reserved folder names cannot be purposes, so "starter" is rejected while "sermons" is
    /// accepted. "announcements", "sermons" and "montage" are not reserved.
    /// </summary>
    public static bool IsPurpose(string? purpose)
    {
        if (!SlideFileName.IsBaseName(purpose)) { return false; }
        return !string.Equals(purpose, Starter, StringComparison.Ordinal)
               && !string.Equals(purpose, Decks, StringComparison.Ordinal)
               && !string.Equals(purpose, SlidesFolder, StringComparison.Ordinal)
               && !string.Equals(purpose, OneOff, StringComparison.Ordinal)
               && !string.Equals(purpose, Templates, StringComparison.Ordinal);
    }

    /// <summary>A deck in the library: a teaching folder, or one-off.</summary>
    public static bool IsDeckFolder(string? folder)
    {
        // one-off is accepted as a save location even though it is not a purpose.
        if (string.Equals(folder, OneOff, StringComparison.Ordinal)) { return true; }
        return IsPurpose(folder);
    }

    /// <summary>
    /// A null purpose resolves to the slides root itself.
    /// </summary>
    public static string PurposeFolder(string purpose, string? mediaRoot = null) =>
        Path.Combine(SlidesRoot(mediaRoot), purpose ?? string.Empty);

    public static string StarterFolder(string purpose, string? mediaRoot = null) =>
        Path.Combine(SlidesRoot(mediaRoot), Starter, purpose ?? string.Empty);

    public static string OneOffRoot(string? mediaRoot = null) =>
        Path.Combine(SlidesRoot(mediaRoot), OneOff);

    /// <summary>slides/one-off/{slug}/</summary>
    public static string OneOffFolder(string slug, string? mediaRoot = null) =>
        Path.Combine(OneOffRoot(mediaRoot), slug ?? string.Empty);

    /// <summary>slides/templates/</summary>
    public static string TemplatesRoot(string? mediaRoot = null) =>
        Path.Combine(SlidesRoot(mediaRoot), Templates);

    public static string TemplateFolder(string slug, string? mediaRoot = null) =>
        Path.Combine(TemplatesRoot(mediaRoot), slug ?? string.Empty);

    /// <summary>slides/montage/ — the default save location for a new show.</summary>
    public static string MontageRoot(string? mediaRoot = null) =>
        Path.Combine(SlidesRoot(mediaRoot), Montage);

    public static string MontageFolder(string slug, string? mediaRoot = null) =>
        Path.Combine(MontageRoot(mediaRoot), slug ?? string.Empty);

    public static string DeckFolder(string purpose, DateTime targetSunday, string? mediaRoot = null)
    {
        // Only the date part is used, formatted invariantly, so any time of day on the same date
        // maps to the same folder.
        string sunday = targetSunday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        return Path.Combine(PurposeFolder(purpose, mediaRoot), Decks, sunday);
    }

    /// <summary>
    /// Purpose token from any path under <c>slides/announcements/*</c> or <c>slides/starter/*</c>.
    /// </summary>
    public static bool TryPurpose(string? path, out string purpose, out bool starter)
    {
        purpose = string.Empty;
        starter = false;
        if (string.IsNullOrWhiteSpace(path)) { return false; }
        // Both separator characters are normalised first, so forward and back slashes both split
        // the path.
        string[] segments = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar)
            .Split(Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < segments.Length; i++)
        {
            // Only the first "slides" segment is considered, matched ignoring case. Every branch
            // below returns, so a later "slides" segment is never reached.
            if (!string.Equals(segments[i], SlidesFolder, StringComparison.OrdinalIgnoreCase)) { continue; }
            if (i + 1 >= segments.Length) { return false; }
            if (string.Equals(segments[i + 1], Starter, StringComparison.OrdinalIgnoreCase))
            {
                // Example: .../slides/starter/sermons/a.slide gives purpose "sermons" with starter
                // set to true.
                if (i + 2 >= segments.Length || !IsPurpose(segments[i + 2])) { return false; }
                starter = true;
                purpose = segments[i + 2].ToLowerInvariant();
                return true;
            }
            // A reserved segment such as decks fails here, so .../slides/decks/... returns false.
            if (!IsPurpose(segments[i + 1])) { return false; }
            purpose = segments[i + 1].ToLowerInvariant();
            return true;
        }
        return false;
    }
}
