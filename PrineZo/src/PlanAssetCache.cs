/*
 * Maps a SHA-256 digest and a file name to a path in the per-user cache, and checks whether a file
 * on disk has a given digest. File builds root, digest folder and bare name only for a 64-digit
 * hex digest. Matches hashes through ShaOf, which remembers each path's digest against its size
 * and last-write time, so an unchanged file is not read again. That memo is shared across threads
 * behind one lock.
 */
using System.IO;
using System.Security.Cryptography;

namespace PrineZo;

public static class PlanAssetCache
{
    /// <summary>Per-user folder that holds downloaded plan files.</summary>
    public static string Root()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "LorleVel", "PlanAssets");
    }

    public static string File(string sha, string fileName, string? root = null)
    {
        // The digest is lowercased before the hex check, so an upper-case digest is accepted and
        // stored under its lower-case folder.
        string normalized = (sha ?? string.Empty).Trim().ToLowerInvariant();
        string name = PlanAssetIdentity.FileNameOf(fileName);
        if (normalized.Length != 64 || name.Length == 0) return string.Empty;
        foreach (char c in normalized)
        {
            if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f'))) return string.Empty;
        }
        // A blank root falls back to Root(). Any other root is only trimmed.
        string baseRoot = string.IsNullOrWhiteSpace(root) ? Root() : root.Trim();
        return Path.Combine(baseRoot, normalized, name);
    }

    public static bool Matches(string path, string sha)
    {
        string expected = (sha ?? string.Empty).Trim().ToLowerInvariant();
        // The cheap checks run first, so a bad digest or a missing file never opens the file.
        if (expected.Length != 64 || string.IsNullOrWhiteSpace(path) || !System.IO.File.Exists(path))
        {
            return false;
        }

        try
        {
            string actual = ShaOf(path);
            return actual.Length == 64 && string.Equals(actual, expected, StringComparison.Ordinal);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>
    /// A digest remembered for one path, held against the file's size and last-write time,
    /// so an unchanged file is not hashed again on every check.
    /// </summary>
    private sealed class HashStamp
    {
        public long Length { get; set; }
        public long Ticks { get; set; }
        public string Sha { get; set; } = string.Empty;
    }

    private static readonly object HashGate = new();
    /// <summary>
    /// Keys ignore case, so two paths that differ only in letter case share one entry.
    /// </summary>
    private static readonly Dictionary<string, HashStamp> Hashes =
        new(StringComparer.OrdinalIgnoreCase);

    private static string ShaOf(string path)
    {
        FileInfo info = new(path);
        long length = info.Length;
        long ticks = info.LastWriteTimeUtc.Ticks;

        // The lock is released before hashing so a slow read does not block other checks. Two
        // threads may hash the same file, and the later write wins.
        lock (HashGate)
        {
            if (Hashes.TryGetValue(path, out HashStamp? known) &&
                known.Length == length && known.Ticks == ticks && known.Sha.Length == 64)
            {
                return known.Sha;
            }
        }

        string sha;
        using (FileStream stream = System.IO.File.OpenRead(path))
        {
            sha = Convert.ToHexString(SHA256.HashData(stream)).ToLowerInvariant();
        }

        lock (HashGate)
        {
            // The whole memo is cleared once it holds more than 64 entries, so at most 65 are ever
            // kept.
            if (Hashes.Count > 64) Hashes.Clear();
            Hashes[path] = new HashStamp { Length = length, Ticks = ticks, Sha = sha };
        }

        return sha;
    }
}
