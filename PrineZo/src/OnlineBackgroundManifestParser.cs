/*
 * Turns manifest JSON into an OnlineBackgroundManifest, returning null for blank text, a root that
 * is not an object, or malformed JSON. Assets are read from the "clips" array and then the
 * "stills" array, so clips always come first. Each field reader is lenient: missing, null or
 * wrong-typed values become empty strings, zeros or empty lists rather than errors. An entry is
 * dropped only when it lacks a usable file name or url.
 */
namespace PrineZo;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public static class OnlineBackgroundManifestParser {
    public static OnlineBackgroundManifest TryParse(string json) {
        if (string.IsNullOrWhiteSpace(json)) {
            return null;
        }
        try {
            using JsonDocument doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) {
                return null;
            }
            var assets = new List<OnlineBackgroundAsset>();
            // The video flag only decides whether preview_url is kept.
            AddAll(doc.RootElement, "clips", video: true, assets);
            AddAll(doc.RootElement, "stills", video: false, assets);
            return new OnlineBackgroundManifest {
                Version = VersionOf(doc.RootElement),
                Generated = Text(doc.RootElement, "generated").Trim(),
                Assets = assets
            };
        } catch (JsonException) {
            // Only JSON syntax errors are caught here; any other exception propagates to the
            // caller.
            return null;
        }
    }

    private static void AddAll(JsonElement root, string name, bool video, List<OnlineBackgroundAsset> assets) {
        // A missing list, or one that is not an array, adds nothing; entries inside it that are
        // not objects are skipped.
        if (!root.TryGetProperty(name, out JsonElement list) || list.ValueKind != JsonValueKind.Array) {
            return;
        }
        foreach (JsonElement item in list.EnumerateArray()) {
            if (item.ValueKind != JsonValueKind.Object) {
                continue;
            }
            OnlineBackgroundAsset asset = Read(item, video);
            if (asset is not null) {
                assets.Add(asset);
            }
        }
    }

    private static OnlineBackgroundAsset Read(JsonElement item, bool video) {
        // The file name is cleaned first, so a value such as "dir/.." reduces to empty and the
        // entry is dropped.
        string fileName = OnlineBackgroundFiles.SafeFileName(Text(item, "filename"));
        string url = Text(item, "url");
        if (fileName.Length == 0 || url.Length == 0) {
            return null;
        }
        double? length = null;
        // length_s is kept only when it is a JSON number; a quoted number leaves the length null.
        if (item.TryGetProperty("length_s", out JsonElement seconds)
            && seconds.ValueKind == JsonValueKind.Number && seconds.TryGetDouble(out double value)) {
            length = value;
        }
        // The hash is trimmed and lowercased to match the output of Sha256Hex. PreviewUrl is
        // always empty for stills.
        return new OnlineBackgroundAsset {
            FileName = fileName,
            PreviousFileName = OnlineBackgroundFiles.SafeFileName(Text(item, "previous_filename")),
            Source = Text(item, "source"),
            PixabayId = Text(item, "pixabay_id"),
            CatalogIds = CatalogIds(item),
            Bytes = Long(item, "bytes"),
            Sha256 = Text(item, "sha256").Trim().ToLowerInvariant(),
            Url = url,
            ThumbUrl = Text(item, "thumb_url"),
            PreviewUrl = video ? Text(item, "preview_url") : string.Empty,
            Width = Int(item, "width"),
            Height = Int(item, "height"),
            LengthSeconds = length,
            Seasons = Seasons(item)
        };
    }

    /// <summary>
    /// Accepts a single string, an array of strings, or an array of objects carrying key, season or
    /// name, tried in that order. Blank entries are dropped, while duplicates and letter case are
    /// kept.
    /// </summary>
    private static IReadOnlyList<string> Seasons(JsonElement item) {
        if (!item.TryGetProperty("seasons", out JsonElement element)
            || element.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null) {
            return Array.Empty<string>();
        }
        var found = new List<string>();
        if (element.ValueKind == JsonValueKind.String) {
            AddSeason(found, element.GetString());
            return found;
        }
        // Any other shape, such as a number or an object, yields no seasons.
        if (element.ValueKind != JsonValueKind.Array) {
            return Array.Empty<string>();
        }
        foreach (JsonElement entry in element.EnumerateArray()) {
            if (entry.ValueKind == JsonValueKind.String) {
                AddSeason(found, entry.GetString());
            } else if (entry.ValueKind == JsonValueKind.Object) {
                string key = Text(entry, "key");
                if (key.Length == 0) {
                    key = Text(entry, "season");
                }
                if (key.Length == 0) {
                    key = Text(entry, "name");
                }
                AddSeason(found, key);
            }
        }
        return found;
    }

    private static void AddSeason(List<string> found, string raw) {
        string key = (raw ?? string.Empty).Trim();
        if (key.Length == 0) {
            return;
        }
        found.Add(key);
    }

    /// <summary>Collects every catalog id a background entry carries, skipping ids shorter
    /// than four characters and duplicates.</summary>
    private static IReadOnlyList<string> CatalogIds(JsonElement item) {
        // Reads the three id fields in a fixed order. Values shorter than four characters, such as
        // "0" or "123", count as absent, and an id repeated in another field, ignoring case, is
        // kept once.
        var ids = new List<string>();
        foreach (string name in new[] { "pixabay_id", "pexels_id", "mixkit_id" }) {
            string value = Text(item, name).Trim();
            if (value.Length < 4) {
                continue;
            }
            bool seen = false;
            foreach (string existing in ids) {
                if (existing.Equals(value, StringComparison.OrdinalIgnoreCase)) {
                    seen = true;
                    break;
                }
            }
            if (!seen) {
                ids.Add(value);
            }
        }
        return ids;
    }

    /// <summary>
    /// Accepts an integer or a string holding one, such as "3". Anything else, including 2.5 or a
    /// number outside int range, gives 0.
    /// </summary>
    private static int VersionOf(JsonElement root) {
        if (!root.TryGetProperty("version", out JsonElement element)
            || element.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null) {
            return 0;
        }
        if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int number)) {
            return number;
        }
        return int.TryParse(element.ToString(), NumberStyles.Integer,
            CultureInfo.InvariantCulture, out int parsed) ? parsed : 0;
    }

    private static string Text(JsonElement item, string name) {
        if (!item.TryGetProperty(name, out JsonElement element)
            || element.ValueKind is JsonValueKind.Undefined or JsonValueKind.Null) {
            return string.Empty;
        }
        // A value that is not a string comes back as its raw JSON text, so a numeric id 12345
        // reads as "12345" and a boolean reads as "true".
        return element.ValueKind == JsonValueKind.String ? (element.GetString() ?? string.Empty) : element.ToString();
    }

    private static long Long(JsonElement item, string name) {
        // Only whole JSON numbers within long range count; strings, fractions and missing values
        // all give 0.
        return item.TryGetProperty(name, out JsonElement element)
            && element.ValueKind == JsonValueKind.Number
            && element.TryGetInt64(out long value)
            ? value : 0L;
    }

    private static int Int(JsonElement item, string name) {
        long value = Long(item, name);
        // Out-of-range values become 0 rather than being clamped, so a width of -5 or
        // 3,000,000,000 both read as 0.
        return value is >= 0 and <= int.MaxValue ? (int)value : 0;
    }
}
