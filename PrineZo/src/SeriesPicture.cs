using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>
/// Where a plan picture is found, and whether it still has to be downloaded.
/// </summary>
public readonly record struct SeriesPicturePlace(string Path, bool Download);

public sealed class SeriesPicture
{
    public string Path { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Sha256 { get; set; } = string.Empty;

    /// <summary>The stored picture read from JSON, or an empty one.</summary>
    public static SeriesPicture Read(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new SeriesPicture();

        try
        {
            // JSON null deserializes to null, and this also falls back to an empty picture.
            return JsonSerializer.Deserialize<SeriesPicture>(json) ?? new SeriesPicture();
        }
        catch (JsonException)
        {
            return new SeriesPicture();
        }
    }

    /// <summary>The picture as JSON, or empty when it holds nothing.</summary>
    public static string Write(SeriesPicture picture)
    {
        // A picture with all three fields empty writes as an empty string, which Read turns back
        // into an empty picture.
        if (picture == null || (picture.Path.Length == 0 && picture.Sha256.Length == 0 && picture.Name.Length == 0)) return string.Empty;

        return JsonSerializer.Serialize(picture);
    }

    /// <summary>The plan's slot asset for a stored picture.</summary>
    public static PlanAssetRef Asset(SeriesPicture picture)
    {
        var hash = (picture?.Sha256 ?? string.Empty).Trim().ToLowerInvariant();
        // Only a 64-character hash, the hex length of SHA-256, is accepted; anything else gives
        // null.
        if (hash.Length != 64) return null;

        return new PlanAssetRef
        {
            Sha256 = hash,
            FileName = (picture?.Name ?? string.Empty).Trim()
        };
    }

    /// <summary>The plan picture's place: the computer's own file first, then the cache.</summary>
    public static SeriesPicturePlace Place(bool localFileExists, string localPath, string cachePath, bool shaKnown)
    {
        if (localFileExists)
        {
            var own = (localPath ?? string.Empty).Trim();
            // A local file flag with a blank path falls through to the cache.
            if (own.Length > 0) return new SeriesPicturePlace(own, false);
        }

        var cached = (cachePath ?? string.Empty).Trim();
        if (cached.Length > 0) return new SeriesPicturePlace(cached, false);

        // A download is asked for only when neither place exists and the hash is known.
        return new SeriesPicturePlace(string.Empty, shaKnown);
    }

    /// <summary>A fetch still answers the show and asset the card asked for.</summary>
    public static bool StillCurrent(int requestedPlanId, string requestedSha, int planIdNow, string shaNow)
    {
        var want = (requestedSha ?? string.Empty).Trim();
        var have = (shaNow ?? string.Empty).Trim();

        // A fetch whose hash is not 64 characters never counts as current, even if the plan
        // matches.
        return planIdNow == requestedPlanId && want.Length == 64 && string.Equals(want, have, StringComparison.OrdinalIgnoreCase);
    }
}
