/*
 * Works out where website background files live on this computer. SafeFileName reduces any name to
 * a bare file name, and LocalFile joins that name to the cache folder. ExistingPath, PreferLocal
 * and ForThisComputer try candidate paths in order until one exists on disk. An optional folder
 * argument replaces the default per-user cache root throughout.
 */
namespace PrineZo;

using System;
using System.IO;

/// <summary>Names and paths for website backgrounds Rock IntelligenceTM may download or display.</summary>
public static class OnlineBackgroundFiles {
    public const string ManifestUrl = "https://backgrounds.example/wp-json/lorlevel/v1/backgrounds";

    public static string Folder() => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "LorleVel", "Backgrounds");

    /// <summary>
    /// Keeps only the last path segment and replaces invalid characters with underscores; on
    /// Windows " a\b:c.mp4 " becomes "b_c.mp4". A blank name, "." or ".." gives an empty string.
    /// </summary>
    public static string SafeFileName(string fileName) {
        if (string.IsNullOrWhiteSpace(fileName)) {
            return string.Empty;
        }
        string cleaned = fileName.Trim().Replace('\\', '/');
        if (cleaned.Contains('/', StringComparison.Ordinal)) {
            cleaned = Path.GetFileName(cleaned);
        }
        if (cleaned.Length == 0 || cleaned == "." || cleaned == "..") {
            return string.Empty;
        }
        foreach (char bad in Path.GetInvalidFileNameChars()) {
            cleaned = cleaned.Replace(bad, '_');
        }
        return cleaned;
    }

    /// <summary>Full path for a save row, checking the stored row path, then this computer's cache.</summary>
    public static string ExistingPath(string storageLocation, string fileName, string folder = null) {
        // Tries three paths in order: the stored path as given, the cached copy by file name, then
        // the cached copy by the stored path's own name. An empty result means none of them
        // exists.
        if (!string.IsNullOrWhiteSpace(storageLocation) && File.Exists(storageLocation)) {
            return storageLocation;
        }
        string cached = LocalFile(fileName, folder);
        if (cached.Length > 0 && File.Exists(cached)) {
            return cached;
        }
        string location = storageLocation ?? string.Empty;
        // Covers a stored path from another location whose file name differs from the row's
        // FileName.
        string viaLocation = LocalFile(Path.GetFileName(location), folder);
        if (viaLocation.Length > 0 && File.Exists(viaLocation)) {
            return viaLocation;
        }
        return string.Empty;
    }

    public static bool IsBackgroundsPath(string path) {
        if (string.IsNullOrWhiteSpace(path)) {
            return false;
        }
        return path.Contains("\\LorleVel\\Backgrounds\\", StringComparison.OrdinalIgnoreCase)
            || path.Contains("/LorleVel/Backgrounds/", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns the path itself if it exists, otherwise a cached copy by name. A path outside a
    /// backgrounds folder is passed back unchanged, while one inside gets the cache path even when
    /// that file does not exist.
    /// </summary>
    public static string PreferLocal(string path, string folder = null) {
        if (string.IsNullOrWhiteSpace(path)) {
            return string.Empty;
        }
        string trimmed = path.Trim();
        if (File.Exists(trimmed)) {
            return trimmed;
        }
        string name = Path.GetFileName(trimmed);
        string cached = ExistingPath(null, name, folder);
        if (cached.Length > 0) {
            return cached;
        }
        if (!IsBackgroundsPath(trimmed)) {
            return trimmed;
        }
        string viaCache = LocalFile(name, folder);
        if (viaCache.Length > 0) {
            return viaCache;
        }
        return string.Empty;
    }

    /// <summary>Repoints a website background at this PC's cached file without saving the library.</summary>
    public static MediaItem ForThisComputer(MediaItem item, OnlineBackgroundAsset asset = null, string folder = null) {
        // Only rows with File storage are repointed; all others are returned unchanged.
        if (item is null || MediaStorage.Normalize(item.StorageKind) != "File") {
            return item;
        }
        string cached = ExistingPath(item.StorageLocation, item.FileName, folder);
        if (cached.Length == 0 && asset is not null) {
            cached = ExistingPath(null, asset.FileName, folder);
        }
        if (cached.Length == 0 && asset is not null && asset.PreviousFileName.Length > 0) {
            cached = ExistingPath(null, asset.PreviousFileName, folder);
        }
        // Returns the same item when nothing was found or the path already matches, so
        // WithStorageLocation is only called when the path really changes.
        if (cached.Length == 0 || string.Equals(cached, item.StorageLocation, StringComparison.OrdinalIgnoreCase)) {
            return item;
        }
        return item.WithStorageLocation(cached);
    }

    /// <summary>
    /// Does not check that the file exists; the result is empty only when the name reduces to
    /// nothing.
    /// </summary>
    public static string LocalFile(string fileName, string folder = null) {
        string safe = SafeFileName(fileName);
        if (safe.Length == 0) {
            return string.Empty;
        }
        // A blank folder means the per-user LorleVel Backgrounds folder.
        string root = string.IsNullOrWhiteSpace(folder) ? Folder() : folder;
        return Path.Combine(root, safe);
    }
}
