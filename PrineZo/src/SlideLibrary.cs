/*
 * Finds the bundled seed library by walking up from the application folder, and copies any seed
 * file the user's slides root lacks. Existing user files are never overwritten. Decks are loaded
 * as the .slide files of a purpose folder or of its starter set, with the seed's starter set used
 * when the user has none. SlideDeckManifestFile stores one JSON manifest per purpose and target
 * Sunday, in a dated folder, and treats the folder with the greatest name as the latest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Where slides live on disk.
/// </summary>
public static class SlideLibrary
{
    public static string? FindSeedRoot(string? start = null)
    {
        // Each ancestor is checked for Installer/assets/MediaLibrary/slides before
        // MediaLibrary/slides, and the first hit wins. Null is returned once the walk passes the
        // filesystem root.
        DirectoryInfo? at = new DirectoryInfo(start ?? AppContext.BaseDirectory);
        while (at != null)
        {
            string installer = Path.Combine(at.FullName, "Installer", "assets", "MediaLibrary", "slides");
            if (Directory.Exists(installer)) { return installer; }
            string sibling = Path.Combine(at.FullName, "MediaLibrary", "slides");
            if (Directory.Exists(sibling)) { return sibling; }
            at = at.Parent;
        }
        return null;
    }

    /// <summary>Copy any files missing from the user library out of the app seed.</summary>
    public static void EnsureSeeded(string? mediaRoot = null)
    {
        string? seed = FindSeedRoot();
        // With no seed found, seeding does nothing.
        if (seed == null) { return; }
        string dest = SlideLibraryLayout.SlidesRoot(mediaRoot);
        CopyMissing(seed, dest);
    }

    public static IReadOnlyList<SlideDocument> LoadPurpose(string purpose, string? mediaRoot = null)
    {
        return LoadFolder(SlideLibraryLayout.PurposeFolder(purpose, mediaRoot));
    }

    public static IReadOnlyList<SlideDocument> LoadStarter(string purpose, string? mediaRoot = null)
    {
        string folder = SlideLibraryLayout.StarterFolder(purpose, mediaRoot);
        if (!Directory.Exists(folder))
        {
            string? seed = FindSeedRoot();
            // Used only when the user library has no starter folder for this purpose.
            if (seed != null) { folder = Path.Combine(seed, SlideLibraryLayout.Starter, purpose); }
        }
        return LoadFolder(folder);
    }

    /// <summary>Copy a starter deck into another purpose (explicit user action only).</summary>
    public static string CopyIntoPurpose(string sourcePath, string purpose, string baseName, string? mediaRoot = null)
    {
        // A blank base name falls back to the source file's own name, which must then pass the
        // same base-name rules.
        string name = string.IsNullOrWhiteSpace(baseName) ? Path.GetFileNameWithoutExtension(sourcePath) : baseName.Trim();
        if (!SlideFileName.IsBaseName(name) || !SlideLibraryLayout.IsPurpose(purpose))
        {
            return string.Empty;
        }
        string folder = SlideLibraryLayout.PurposeFolder(purpose, mediaRoot);
        Directory.CreateDirectory(folder);
        string dest = Path.Combine(folder, name + ".slide");
        // An existing deck of that name is kept, and its path is still returned. An empty string
        // means the name or purpose was rejected.
        if (!File.Exists(dest)) { File.Copy(sourcePath, dest); }
        return dest;
    }

    private static IReadOnlyList<SlideDocument> LoadFolder(string folder)
    {
        var result = new List<SlideDocument>();
        if (!Directory.Exists(folder)) { return result; }
        // Only the folder's own .slide files are read, not subfolders, in whatever order the file
        // system lists them.
        foreach (string path in Directory.GetFiles(folder, "*.slide"))
        {
            result.Add(SlideDescriptorReader.ReadFile(path));
        }
        return result;
    }

    private static void CopyMissing(string source, string destination)
    {
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string relative = Path.GetRelativePath(source, file);
            // Seed files inside a decks folder are left out, so the user's session folders are not
            // filled from the seed.
            if (relative.Contains("decks" + Path.DirectorySeparatorChar, StringComparison.Ordinal)) { continue; }
            string target = Path.Combine(destination, relative);
            if (File.Exists(target)) { continue; }
            string? dir = Path.GetDirectoryName(target);
            if (!string.IsNullOrEmpty(dir)) { Directory.CreateDirectory(dir); }
            File.Copy(file, target);
        }
    }
}

/// <summary>
/// Session manifest (<c>deck.manifest</c>), saved in a purpose's deck folder for a target Sunday.
/// </summary>
public static class SlideDeckManifestFile
{
    public const string Name = "deck.manifest";

    /// <summary>Stable short hash — not a security guarantee.</summary>
    public static string Hash(string text)
    {
        byte[] bytes = SHA256.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
        // The first 16 hex characters are the first 8 bytes of the SHA-256 digest, lowercased. A
        // null input hashes the same as an empty string.
        return Convert.ToHexString(bytes)[..16].ToLowerInvariant();
    }

    public static string Save(SlideDeckManifest manifest, DateTime targetSunday, string? mediaRoot = null)
    {
        // The manifest is written to slides/{purpose}/decks/{yyyy-MM-dd}/deck.manifest, replacing
        // any earlier manifest for that Sunday.
        string folder = SlideLibraryLayout.DeckFolder(manifest.Purpose, targetSunday, mediaRoot);
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, Name);
        File.WriteAllText(path, JsonSerializer.Serialize(manifest, JsonOptions));
        return path;
    }

    public static SlideDeckManifest? Load(string path)
    {
        if (!File.Exists(path)) { return null; }
        try
        {
            return JsonSerializer.Deserialize<SlideDeckManifest>(File.ReadAllText(path), JsonOptions);
        }
        catch (JsonException)
        {
            // A missing file and malformed JSON both give null. Other read errors propagate to the
            // caller.
            return null;
        }
    }

    public static SlideDeckManifest? Latest(string purpose, string? mediaRoot = null)
    {
        string decks = Path.Combine(SlideLibraryLayout.PurposeFolder(purpose, mediaRoot), SlideLibraryLayout.Decks);
        if (!Directory.Exists(decks)) { return null; }
        // Dated folder names are zero-padded year-month-day strings, so ordinal order matches date
        // order. If the newest folder has no manifest, Load returns null rather than trying an
        // older folder.
        string? manifestPath = Directory.GetDirectories(decks)
            .OrderByDescending(path => path, StringComparer.Ordinal)
            .FirstOrDefault();
        if (manifestPath is null) { return null; }
        return Load(Path.Combine(manifestPath, Name));
    }

    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };
}
