using System.IO;
using System.Security.Cryptography;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Stable identity for a worship plan's linked files and its shared PowerPoint sources.
/// </summary>
/// <remarks>
/// <para>
/// Items point at files on disk through [file] and [background] in item_json, and a path
/// only means something on the machine that wrote it. A SHA-256 digest identifies the file
/// the user actually picked, so every device computes the same value for the same bytes.
/// </para>
/// <para>
/// "assetPublishSeq" parses to zero on old data, which the publish guard treats as unstamped
/// and lets through untouched.
/// </para>
/// </remarks>
public static class PlanAssetIdentity
{
    public const string LineKeyName = "assetLine";
    public const string IdKey = "assetId";
    public const string ShaKey = "assetSha";
    public const string NameKey = "assetName";
    public const string SourceTicksKey = "assetSourceUtc";
    public const string SourceRevisionKey = "assetRevision";
    public const string BackgroundIdKey = "backgroundAssetId";
    public const string BackgroundShaKey = "backgroundSha";
    public const string BackgroundNameKey = "backgroundName";
    public const string PublishSequenceKey = "assetPublishSeq";
    public const string PublishSessionKey = "assetPublishSession";
    public const string BackgroundPublishSequenceKey = "backgroundPublishSeq";
    public const string BackgroundPublishSessionKey = "backgroundPublishSession";

    /// <summary>
    /// True when a path is this device's downloaded copy rather than a place a person chose.
    /// Shared by <see cref="Scrub"/> and <see cref="KeepShared"/> so they always agree.
    /// </summary>
    public static bool IsCachePath(string path)
    {
        // Forward slashes are folded to backslashes first, so a cache path written either way is
        // recognised.
        string normalized = (path ?? string.Empty).Replace('/', '\\');
        return normalized.Contains("\\LorleVel\\PlanAssets\\", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reduce a path to a bare file name: no directory, no drive letter, no dot entries. The
    /// directory is never shared, since it could be a C:\Users\... path naming a real person,
    /// so only the name alone is ever stored or sent.
    /// </summary>
    /// <remarks>
    /// Both separators are split on explicitly. Path.GetFileName only understands this
    /// machine's own separator, so on Linux it would hand back C:\Plans\Sunday.pptx whole.
    /// </remarks>
    public static string FileNameOf(string path)
    {
        // Trimming comes before the split, so stray spaces around a pasted path never end up
        // inside the name.
        string normalized = (path ?? string.Empty).Trim().Replace('/', '\\');
        int cut = normalized.LastIndexOf('\\');
        string name = cut >= 0 ? normalized.Substring(cut + 1) : normalized;

        // A name with any character this platform forbids in file names becomes empty rather than
        // being repaired, so callers treat it as no name at all.
        if (name.Length == 0 || name == "." || name == ".." ||
            name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            return string.Empty;
        }

        return name;
    }

    /// <summary>The shared File reference stored in an item's JSON, if any.</summary>
    public static PlanAssetRef ReadFile(string itemJson)
    {
        return Read(itemJson, IdKey, ShaKey, NameKey);
    }

    /// <summary>
    /// When the file on screen had last changed on disk, in UTC ticks. Zero when there was
    /// no recorded source.
    /// </summary>
    public static long ReadSourceTicks(string itemJson)
    {
        Dictionary<string, string> map = ReadMap(itemJson);
        // NumberStyles.None refuses signs, spaces and separators, so "-5" or " 12" read as zero,
        // the same as a missing value.
        return map.TryGetValue(SourceTicksKey, out string? raw)
            && long.TryParse(raw, System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out long value)
            ? value
            : 0;
    }

    /// <summary>
    /// The revision recorded with the source, read the same way as the ticks: zero when absent or
    /// not a plain unsigned number.
    /// </summary>
    public static int ReadSourceRevision(string itemJson)
    {
        Dictionary<string, string> map = ReadMap(itemJson);
        return map.TryGetValue(SourceRevisionKey, out string? raw)
            && int.TryParse(raw, System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out int value)
            ? value
            : 0;
    }

    /// <summary>
    /// Zero or negative values leave any stored source fields untouched instead of clearing them.
    /// </summary>
    public static string WithSource(string itemJson, long sourceTicks, int revision)
    {
        Dictionary<string, string> map = ReadMap(itemJson);
        if (sourceTicks > 0) map[SourceTicksKey] = sourceTicks.ToString(System.Globalization.CultureInfo.InvariantCulture);
        if (revision > 0) map[SourceRevisionKey] = revision.ToString(System.Globalization.CultureInfo.InvariantCulture);

        // Every writer that builds new JSON passes it through Scrub, so a cache path already in
        // [file] or [background] is dropped on the way out.
        return Scrub(JsonSerializer.Serialize(map));
    }

    /// <summary>
    /// The sequence number this landed with, which is how a device tells one that is newer
    /// from one it overtook while its own save was still in flight.
    /// </summary>
    /// <remarks>
    /// A plain counter rather than a timestamp: only the order matters, not the wall time.
    /// Zero is the answer for anything stamped before this existed.
    /// </remarks>
    public static int ReadPublishSequence(string itemJson, bool background)
    {
        Dictionary<string, string> map = ReadMap(itemJson);
        string key = background ? BackgroundPublishSequenceKey : PublishSequenceKey;
        return map.TryGetValue(key, out string? raw)
            && int.TryParse(raw, System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out int value)
            ? value
            : 0;
    }

    /// <summary>
    /// Empty when no session was stamped; the value is trimmed so stray whitespace does not split
    /// one session into two in the ordinal comparison.
    /// </summary>
    public static string ReadPublishSession(string itemJson, bool background)
    {
        Dictionary<string, string> map = ReadMap(itemJson);
        string key = background ? BackgroundPublishSessionKey : PublishSessionKey;
        return map.TryGetValue(key, out string? raw) ? (raw ?? string.Empty).Trim() : string.Empty;
    }

    /// <summary>
    /// Tags an item with the logical handheld publish sequence and, when given, its session.
    /// </summary>
    public static string WithPublishSequence(
        string itemJson,
        int sequence,
        bool background,
        string? session = null)
    {
        // A zero sequence comes from a failed capture; returning the JSON unchanged keeps the item
        // unstamped rather than stamping it with zero.
        if (sequence <= 0)
        {
            return itemJson ?? string.Empty;
        }

        Dictionary<string, string> map = ReadMap(itemJson);
        string key = background ? BackgroundPublishSequenceKey : PublishSequenceKey;
        map[key] = sequence.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string publishSession = (session ?? string.Empty).Trim();
        // A blank session leaves any earlier session on the item as it was, while the sequence is
        // still overwritten.
        if (publishSession.Length > 0)
        {
            map[background ? BackgroundPublishSessionKey : PublishSessionKey] = publishSession;
        }

        return Scrub(JsonSerializer.Serialize(map));
    }

    /// <summary>
    /// The shared background reference. Empty means the settings item has none at all.
    /// </summary>
    public static PlanAssetRef ReadBackground(string itemJson)
    {
        return Read(itemJson, BackgroundIdKey, BackgroundShaKey, BackgroundNameKey);
    }

    /// <summary>
    /// Writes one reference's id, sha and name into the item.
    /// </summary>
    /// <remarks>
    /// A null asset leaves the item as it was. Each field is written only when it is usable:
    /// a positive id, a full 64-character digest, and a bare name that is not a cache path.
    /// </remarks>
    public static string Write(string itemJson, PlanAssetRef? asset, bool background)
    {
        Dictionary<string, string> map = ReadMap(itemJson);
        if (asset is null)
        {
            // This path re-serializes without Scrub, so cache paths survive here; malformed JSON
            // still comes back as "{}".
            return JsonSerializer.Serialize(map);
        }

        string idKey = background ? BackgroundIdKey : IdKey;
        string shaKey = background ? BackgroundShaKey : ShaKey;
        string nameKey = background ? BackgroundNameKey : NameKey;

        // An id of zero is not written, so it can never replace a good id.
        if (asset.AssetId > 0)
        {
            map[idKey] = asset.AssetId.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        // Only a full 64-character digest is written; a short or empty one leaves the stored
        // digest as it was.
        string sha = (asset.Sha256 ?? string.Empty).Trim().ToLowerInvariant();
        if (sha.Length == 64)
        {
            map[shaKey] = sha;
        }

        string name = FileNameOf(asset.FileName);
        // The name test is on the raw path, because FileNameOf has already stripped the folders
        // that show it to be a cache path.
        if (name.Length > 0 && !IsCachePath(asset.FileName))
        {
            map[nameKey] = name;
        }

        return Scrub(JsonSerializer.Serialize(map));
    }

    /// <summary>
    /// Drop this device's cache paths from [file] and [background] before anything is saved
    /// or sent.
    /// </summary>
    public static string Scrub(string itemJson)
    {
        Dictionary<string, string> map = ReadMap(itemJson);

        // Only the cache form is removed; a path the user chose is left for this device.
        if (map.TryGetValue("file", out string? file) && IsCachePath(file))
            map.Remove("file");
        if (map.TryGetValue("background", out string? background) && IsCachePath(background))
            map.Remove("background");

        return JsonSerializer.Serialize(map);
    }

    /// <summary>
    /// Returns the stored line key lower-cased, or empty when it is missing or not 32 hex digits.
    /// </summary>
    public static string LineKey(string itemJson)
    {
        Dictionary<string, string> map = ReadMap(itemJson);
        if (!map.TryGetValue(LineKeyName, out string? raw)) return string.Empty;
        return IsLineKey(raw) ? raw.Trim().ToLowerInvariant() : string.Empty;
    }

    public static string WithLineKey(string itemJson, string lineKey)
    {
        // An invalid key returns the input unchanged, so a bad key never erases a good one already
        // stored.
        if (!IsLineKey(lineKey)) return itemJson ?? string.Empty;

        Dictionary<string, string> map = ReadMap(itemJson);
        map[LineKeyName] = lineKey.Trim().ToLowerInvariant();
        return Scrub(JsonSerializer.Serialize(map));
    }

    /// <summary>
    /// Removes the key without Scrub, so the rest of the item is left as it was.
    /// </summary>
    public static string WithoutLineKey(string itemJson)
    {
        Dictionary<string, string> map = ReadMap(itemJson);
        map.Remove(LineKeyName);
        return JsonSerializer.Serialize(map);
    }

    /// <summary>
    /// A line key is 32 hex digits, in either case.
    /// </summary>
    public static bool IsLineKey(string key)
    {
        string normalized = (key ?? string.Empty).Trim().ToLowerInvariant();
        if (normalized.Length != 32) return false;
        foreach (char c in normalized)
            if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f'))) return false;
        return true;
    }

    /// <summary>
    /// Decide which referenced file to publish: the stored one when the file on screen is
    /// still just this device's cache of it, and the incoming one when somebody has picked
    /// a fresh file.
    /// </summary>
    /// <remarks>
    /// The cache check has to come first, so that a downloaded cache path never replaces the
    /// shared reference.
    /// </remarks>
    public static PlanAssetRef KeepShared(PlanAssetRef? stored, string incomingPath, PlanAssetRef? incoming)
    {
        // With no stored reference the caller still gets an object whose Sha256 is empty, so its
        // Length can be checked.
        stored ??= new PlanAssetRef();

        if (IsCachePath(incomingPath))
        {
            // The incoming reference is used only when nothing usable is stored, so an item still
            // gets an identity the first time it is linked.
            return stored.Sha256.Length == 64 ? stored : (incoming ?? stored);
        }

        // A fresh pick wins only when its digest is complete; otherwise the stored reference
        // stays.
        return incoming != null && incoming.Sha256.Length == 64 ? incoming : stored;
    }

    /// <summary>
    /// Lower-case SHA-256 hex of a file on disk; empty when it cannot be read, so the caller
    /// can simply not link rather than link against a digest it never computed.
    /// </summary>
    public static string HashFile(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return string.Empty;

        try
        {
            using FileStream stream = File.OpenRead(path);
            // The hex is lower-cased so digests compare ordinally with the stored values, which
            // are always lower-cased too.
            return Convert.ToHexString(SHA256.HashData(stream)).ToLowerInvariant();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return string.Empty;
        }
    }

    private static PlanAssetRef Read(string itemJson, string idKey, string shaKey, string nameKey)
    {
        Dictionary<string, string> map = ReadMap(itemJson);

        int id = 0;
        if (map.TryGetValue(idKey, out string? rawId))
        {
            // A failed parse leaves id at zero, which Write later refuses to store.
            int.TryParse(rawId, System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out id);
        }

        string sha = map.TryGetValue(shaKey, out string? rawSha) ? (rawSha ?? string.Empty).Trim().ToLowerInvariant() : string.Empty;
        if (sha.Length != 64) sha = string.Empty;

        return new PlanAssetRef
        {
            AssetId = id,
            Sha256 = sha,
            FileName = FileNameOf(map.TryGetValue(nameKey, out string? name) ? name : string.Empty)
        };
    }

    /// <summary>
    /// Empty, null, malformed or non-string-valued JSON all give an empty map, so every reader
    /// falls back to its zero or empty default.
    /// </summary>
    private static Dictionary<string, string> ReadMap(string itemJson)
    {
        if (string.IsNullOrWhiteSpace(itemJson))
        {
            return new Dictionary<string, string>(StringComparer.Ordinal);
        }

        try
        {
            // A JSON literal null deserializes to null, which is also replaced with an empty map.
            return JsonSerializer.Deserialize<Dictionary<string, string>>(itemJson) ??
                   new Dictionary<string, string>(StringComparer.Ordinal);
        }
        catch (JsonException)
        {
            return new Dictionary<string, string>(StringComparer.Ordinal);
        }
    }
}
