/*
 * Builds and checks the zip that carries one service. TryZipFolder walks a work folder and keeps
 * files whose extension is allowed; video files are kept only when the manifest permits them and
 * they fit its size cap. It records each kept file's SHA-256 in the manifest's Files map and
 * writes manifest.json as the last entry. TryUnzip reverses this: it extracts entries after path,
 * type and running-size checks, then reads manifest.json back and recomputes every listed hash.
 * Both sides hash through ServicePackageCrypto.Sha256Hex, so fingerprints are lower-case hex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LorleVel.HostedDb;

/// <summary>One service item as it travels in the package.</summary>
public sealed class ServicePackageItem
{
    [JsonPropertyName("order")] public int Order { get; set; }
    [JsonPropertyName("kind")] public string Kind { get; set; } = string.Empty;
    [JsonPropertyName("title")] public string Title { get; set; } = string.Empty;
    [JsonPropertyName("file")] public string File { get; set; } = string.Empty;
    [JsonPropertyName("route")] public string Route { get; set; } = string.Empty;
    [JsonPropertyName("durationSeconds")] public int DurationSeconds { get; set; }
    [JsonPropertyName("generatedDeckId")] public int GeneratedDeckId { get; set; }
    /// <summary>
    /// The JSON key is "video" while the property is VideoJson, so the serialized name differs from
    /// the C# name.
    /// </summary>
    [JsonPropertyName("video")] public string VideoJson { get; set; } = string.Empty;
    [JsonPropertyName("itemJson")] public string ItemJson { get; set; } = string.Empty;
}

public sealed class ServicePackageManifest
{
    /// <summary>
    /// A manifest read without a "schema" key keeps the initializer value 1.
    /// </summary>
    [JsonPropertyName("schema")] public int Schema { get; set; } = 1;
    [JsonPropertyName("planId")] public int PlanId { get; set; }
    [JsonPropertyName("serviceDate")] public string ServiceDate { get; set; } = string.Empty;
    [JsonPropertyName("serviceName")] public string ServiceName { get; set; } = string.Empty;
    [JsonPropertyName("serviceStartLocal")] public string ServiceStartLocal { get; set; } = string.Empty;
    [JsonPropertyName("items")] public List<ServicePackageItem> Items { get; set; } = new();

    [JsonPropertyName("builtBy")] public string BuiltBy { get; set; } = string.Empty;
    [JsonPropertyName("builtUtc")] public string BuiltUtc { get; set; } = string.Empty;
    [JsonPropertyName("appVersion")] public string AppVersion { get; set; } = string.Empty;
    [JsonPropertyName("proMethod")] public string ProMethod { get; set; } = "LocalApi";
    /// <summary>Whether video files may be carried in the package at all.</summary>
    [JsonPropertyName("uploadVideos")] public bool UploadVideos { get; set; }
    /// <summary>Largest single video the package may carry; 0 means the built-in 500 MB.</summary>
    [JsonPropertyName("videoCapBytes")] public long VideoCapBytes { get; set; }
    /// <summary>
    /// Maps a forward-slash relative path such as "media/intro.mp4" to its hex SHA-256;
    /// TryZipFolder replaces this map before filling it.
    /// </summary>
    [JsonPropertyName("files")] public Dictionary<string, string> Files { get; set; }
        = new(StringComparer.OrdinalIgnoreCase);
}

/// <summary>Pack and unpack the package zip. The manifest sits beside the files inside the zip.</summary>
public static class ServicePackageArchive
{
    /// <summary>The file types a package may carry.</summary>
    public static readonly string[] AllowedExtensions =
    [
        ".pptx", ".pdf", ".pro", ".mp4", ".jpg", ".jpeg", ".png", ".txt", ".json"
    ];

    /// <summary>
    /// Counts content files only; TryUnzip allows one more entry so manifest.json fits.
    /// </summary>
    public const int MaxFiles = 2000;
    /// <summary>
    /// The L suffix keeps the product in long: 4 × 1024³ = 4,294,967,296 bytes, which is beyond
    /// int's range.
    /// </summary>
    public const long MaxUncompressedBytes = 4L * 1024 * 1024 * 1024;
    /// <summary>
    /// Shared by the manifest write in TryZipFolder and the read in TryUnzip; indentation only
    /// affects writing.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    public static bool ExtensionAllowed(string path)
    {
        // A null path becomes empty and yields an empty extension, which matches nothing. "a.PPTX"
        // yields ".PPTX", which matches ".pptx" because the comparison ignores case.
        var extension = Path.GetExtension(path ?? string.Empty);
        foreach (var allowed in AllowedExtensions)
        {
            if (string.Equals(extension, allowed, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>Whether the path has one of the known video extensions.</summary>
    private static bool IsVideoExtension(string path)
    {
        // Of these extensions only .mp4 is also in AllowedExtensions, so in TryZipFolder only .mp4
        // files reach the size check.
        var extension = Path.GetExtension(path ?? string.Empty);
        return extension.Equals(".mp4", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".mov", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".m4v", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".wmv", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".avi", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".mkv", StringComparison.OrdinalIgnoreCase)
            || extension.Equals(".webm", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Whether a video of this size may ride in the package. Judged before the bytes are read,
    /// so an oversized file never reaches the zip. Always false when UploadVideos is off.</summary>
    private static bool VideoFileMayBePacked(ServicePackageManifest manifest, string fullPath)
    {
        if (manifest is null || !manifest.UploadVideos)
        {
            return false;
        }

        // A cap of zero or less falls back to 500 × 1024² = 524,288,000 bytes. With that default,
        // a 600 MB file is left out.
        var cap = manifest.VideoCapBytes > 0 ? manifest.VideoCapBytes : 500L * 1024 * 1024;
        try
        {
            // A file that vanished throws FileNotFoundException, an IOException, so it is left out
            // rather than failing the build.
            return new FileInfo(fullPath).Length <= cap;
        }
        catch (IOException)
        {
            return false;
        }
    }

    /// <summary>Zip a work folder and stamp a SHA-256 into the manifest for every file in it. A folder over
    /// 2,000 files or 4 GB of content is refused.</summary>
    public static bool TryZipFolder(string folder, ServicePackageManifest manifest,
        out byte[] zip, out string error)
    {
        zip = Array.Empty<byte>();
        error = string.Empty;
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
        {
            error = "The service folder was not found.";
            return false;
        }

        // Starting from an empty map drops hashes from any earlier build; TryUnzip would reject a
        // listed file that is no longer packed.
        manifest.Files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var entries = new List<(string Name, string FullPath)>();
        var root = Path.GetFullPath(folder);
        foreach (var fullPath in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
        {
            // "media\intro.mp4" becomes "media/intro.mp4"; the same string is the zip entry name
            // and the Files key.
            var name = Path.GetRelativePath(root, fullPath).Replace('\\', '/');
            if (!StaysInside(root, fullPath) || !ExtensionAllowed(name))
            {
                continue;
            }

            // A manifest.json already in the folder is skipped, so the archive holds only the one
            // written after the loop.
            if (string.Equals(name, "manifest.json", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // A refused video is silently left out; the build does not fail, and the file gets no
            // Files entry.
            if (IsVideoExtension(name) && !VideoFileMayBePacked(manifest, fullPath))
            {
                continue;
            }

            entries.Add((name, fullPath));
        }

        // Checked before any file is read, so an oversized folder costs no I/O.
        if (entries.Count > MaxFiles)
        {
            error = "The service folder has too many files.";
            return false;
        }

        try
        {
            using var output = new MemoryStream();
            // leaveOpen keeps output usable after the archive is disposed. Disposal writes the
            // zip's central directory, so ToArray must run after this block closes.
            using (var archive = new ZipArchive(output, ZipArchiveMode.Create, leaveOpen: true))
            {
                // Running uncompressed total. The file that pushes it past 4 GiB fails the whole
                // call, and zip stays empty.
                long total = 0;
                foreach (var (name, fullPath) in entries)
                {
                    var bytes = File.ReadAllBytes(fullPath);
                    total += bytes.Length;
                    if (total > MaxUncompressedBytes)
                    {
                        error = "The service folder is too large.";
                        return false;
                    }

                    manifest.Files[name] = ServicePackageCrypto.Sha256Hex(bytes);
                    // Disposed at the end of each pass, because a ZipArchive in Create mode cannot
                    // open a new entry while another entry's stream is still open.
                    using var stream = archive.CreateEntry(name, CompressionLevel.Optimal).Open();
                    stream.Write(bytes);
                }

                // Written last because Files is only complete once every entry has been hashed.
                using var manifestStream = archive.CreateEntry("manifest.json", CompressionLevel.Optimal).Open();
                var manifestBytes = JsonSerializer.SerializeToUtf8Bytes(manifest, JsonOptions);
                manifestStream.Write(manifestBytes);
            }

            zip = output.ToArray();
            return true;
        }
        catch (IOException)
        {
            error = "The service folder is too large.";
            return false;
        }
    }

    /// <summary>Unzip one package into its folder and check it against its own manifest. Refuses the
    /// package outright on any path that tries to leave the folder, on a banned file type, on a size
    /// that does not add up, or on a single file that does not match its fingerprint.</summary>
    public static bool TryUnzip(byte[] zip, string destination,
        out ServicePackageManifest? manifest, out string error)
    {
        manifest = null;
        error = string.Empty;
        if (zip is null || zip.Length == 0 || string.IsNullOrWhiteSpace(destination))
        {
            error = "The package zip is empty.";
            return false;
        }

        Directory.CreateDirectory(destination);
        var root = Path.GetFullPath(destination);
        var sawManifest = false;
        try
        {
            using var input = new MemoryStream(zip, writable: false);
            using var archive = new ZipArchive(input, ZipArchiveMode.Read);
            // The count includes directory entries, plus one slot for manifest.json.
            if (archive.Entries.Count > MaxFiles + 1)
            {
                error = "The package has too many files.";
                return false;
            }

            long total = 0;
            foreach (var entry in archive.Entries)
            {
                // An empty Name marks a directory entry such as "media/"; folders are created per
                // file at the extraction step instead.
                if (string.IsNullOrEmpty(entry.Name))
                {
                    continue;
                }

                var entryName = entry.FullName.Replace('\\', '/');
                // Any ".." anywhere in the name is refused, even in a name like "a..b.txt".
                if (entryName.Contains("..", StringComparison.Ordinal)
                    || Path.IsPathRooted(entry.FullName))
                {
                    error = "The package tried to write outside the service folder.";
                    return false;
                }

                if (!ExtensionAllowed(entryName))
                {
                    error = "The package contains a file type that is not allowed.";
                    return false;
                }

                // The resolved path is checked again, so names that slip past the text test still
                // cannot leave root.
                var destinationPath = Path.GetFullPath(
                    Path.Combine(root, entryName.Replace('/', Path.DirectorySeparatorChar)));
                if (!StaysInside(root, destinationPath))
                {
                    error = "The package tried to write outside the service folder.";
                    return false;
                }

                // Length is the uncompressed size declared in the zip, summed before that entry is
                // extracted.
                total += entry.Length;
                if (total > MaxUncompressedBytes)
                {
                    error = "The package is too large.";
                    return false;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(destinationPath)!);
                // Files already in the folder are overwritten. An error on a later entry leaves
                // the earlier extracted files in place.
                entry.ExtractToFile(destinationPath, overwrite: true);
                // This flag ensures the manifest came from this zip, not from a manifest.json
                // already sitting in destination.
                sawManifest |= string.Equals(entryName, "manifest.json", StringComparison.OrdinalIgnoreCase);
            }
        }
        catch (InvalidDataException)
        {
            error = "The package zip could not be read.";
            return false;
        }

        var manifestPath = Path.Combine(root, "manifest.json");
        if (!sawManifest || !File.Exists(manifestPath))
        {
            error = "The package has no manifest.";
            return false;
        }

        try
        {
            manifest = JsonSerializer.Deserialize<ServicePackageManifest>(File.ReadAllBytes(manifestPath), JsonOptions);
        }
        catch (JsonException)
        {
            error = "The package manifest could not be read.";
            return false;
        }

        if (manifest is null)
        {
            error = "The package manifest could not be read.";
            return false;
        }

        // Only paths listed in Files are hashed. manifest.json is never listed, because
        // TryZipFolder writes it after the hashing loop.
        foreach (var pair in manifest.Files)
        {
            // "/media/a.mp4" becomes "media/a.mp4", so Path.Combine does not treat it as rooted
            // and discard root.
            var relative = pair.Key.Replace('\\', '/').TrimStart('/');
            var fullPath = Path.GetFullPath(Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar)));
            if (!StaysInside(root, fullPath) || !File.Exists(fullPath))
            {
                error = "A file named in the manifest is missing.";
                return false;
            }

            var hash = ServicePackageCrypto.Sha256Hex(File.ReadAllBytes(fullPath));
            // The value is trimmed and compared ignoring case, so upper-case or padded hex still
            // matches. A null value never matches.
            if (!string.Equals(hash, pair.Value?.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                error = "A file in the package does not match its fingerprint.";
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The appended separator stops root "C:\svc" from matching "C:\svc2\x.pdf". The root path
    /// itself is also accepted.
    /// </summary>
    private static bool StaysInside(string root, string fullPath)
    {
        var normalized = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar)
            + Path.DirectorySeparatorChar;
        var target = Path.GetFullPath(fullPath);
        return target.StartsWith(normalized, StringComparison.OrdinalIgnoreCase)
            || string.Equals(target, Path.GetFullPath(root), StringComparison.OrdinalIgnoreCase);
    }
}
