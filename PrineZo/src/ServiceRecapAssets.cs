/*
 * Turns a Mux asset-list JSON response into chooser rows, then matches those rows against saved
 * archive and recap data. FromMuxList reads the top-level data array and keeps only assets that
 * have an id, a public playback id and a readable created_at, sorted newest first. Each row's
 * ServiceDate is the creation day in the machine's local time zone. MatchArchive and SavedMarks
 * compare that date string and the playback id against stored rows. Playback comparison goes
 * through PlaybackMatches, a case-insensitive substring test, so a stored value that embeds the id
 * still matches.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace PrineZo;

/// <summary>One Mux VOD row used when relinking a prior upload.</summary>
public sealed class ServiceRecapAsset
{
    public string AssetId { get; init; } = string.Empty;
    public string PlaybackId { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    /// <summary>
    /// Set by ReadAsset from created_at Unix seconds, so its Kind is Utc; Display converts it to
    /// local time only when Kind is Utc.
    /// </summary>
    public DateTime CreatedUtc { get; init; }
    /// <summary>
    /// Local calendar day of CreatedUtc as yyyy-MM-dd with invariant digits, so the same asset can
    /// get a different date on machines in different time zones.
    /// </summary>
    public string ServiceDate { get; init; } = string.Empty;

    /// <summary>
    /// Builds the chooser label as the title, an em dash and the short local date. A blank or
    /// whitespace title is replaced by the caller's untitled text, and a null culture falls back to
    /// the current culture.
    /// </summary>
    public string Display(string untitled, CultureInfo culture)
    {
        string title = string.IsNullOrWhiteSpace(Title) ? untitled : Title.Trim();
        DateTime local = CreatedUtc.Kind == DateTimeKind.Utc ? CreatedUtc.ToLocalTime() : CreatedUtc;
        string date = local.ToString("MMM d, yyyy", culture ?? CultureInfo.CurrentCulture);
        return title + " — " + date;
    }
}

/// <summary>Pure parsing and matching for the relink and post-upload chooser dialogs.</summary>
public static class ServiceRecapAssets
{
    /// <summary>Public-playback assets, newest first, at most limit items.</summary>
    public static IReadOnlyList<ServiceRecapAsset> FromMuxList(string json, int limit)
    {
        List<ServiceRecapAsset> items = new List<ServiceRecapAsset>();
        // Blank input or a limit below 1 returns an empty list without parsing.
        if (string.IsNullOrWhiteSpace(json) || limit < 1)
        {
            return items;
        }
        try
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            // Only a root object holding a data array is read; any other shape yields an empty
            // list.
            if (!doc.RootElement.TryGetProperty("data", out JsonElement data)
                || data.ValueKind != JsonValueKind.Array)
            {
                return items;
            }
            foreach (JsonElement raw in data.EnumerateArray())
            {
                ServiceRecapAsset? asset = ReadAsset(raw);
                if (asset != null)
                {
                    items.Add(asset);
                }
            }
        }
        catch (JsonException)
        {
            // Malformed JSON discards any rows already read and returns a fresh empty list.
            return new List<ServiceRecapAsset>();
        }
        // Newest creation time comes first, and equal times fall back to descending ordinal asset
        // id so the order is stable; the list is then cut to limit entries.
        return items
            .OrderByDescending(item => item.CreatedUtc)
            .ThenByDescending(item => item.AssetId, StringComparer.Ordinal)
            .Take(limit)
            .ToList();
    }

    public static bool PlaybackMatches(string? stored, string? playbackId)
    {
        string s = (stored ?? string.Empty).Trim();
        string p = (playbackId ?? string.Empty).Trim();
        if (s.Length == 0 || p.Length == 0)
        {
            return false;
        }
        return s.Contains(p, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Archive service id whose date matches and whose saved playback matches, else 0.</summary>
    public static int MatchArchive(IEnumerable<(int ServiceId, string? Date, string? Playback)>? rows,
        string serviceDate, string? playbackId)
    {
        string date = (serviceDate ?? string.Empty).Trim();
        if (rows == null || date.Length == 0)
        {
            return 0;
        }
        // Returns the first row, in enumeration order, whose id is positive, whose trimmed date
        // equals the trimmed service date exactly, and whose stored playback contains the id.
        // Non-positive ids are skipped because 0 is the no-match result.
        foreach ((int id, string? rowDate, string? stored) in rows)
        {
            if (id <= 0)
            {
                continue;
            }
            if (string.Equals(rowDate?.Trim(), date, StringComparison.Ordinal)
                && PlaybackMatches(stored, playbackId))
            {
                return id;
            }
        }
        return 0;
    }

    /// <summary>Sermon bounds already saved for this playback or date; both -1 when none.</summary>
    public static (int Start, int Stop) SavedMarks(IEnumerable<ServiceRecapRecord>? records,
        string? playbackId, string? serviceDate)
    {
        // Prefer the same Mux playback; fall back to the same service date.
        if (records == null)
        {
            return (-1, -1);
        }
        ServiceRecapRecord? byPlayback = null;
        ServiceRecapRecord? byDate = null;
        foreach (ServiceRecapRecord record in records)
        {
            // Skips null records and bounds that are negative or not increasing (for example start
            // 600 with stop 600), so a chosen record always has usable marks.
            if (record == null || record.SermonStartSeconds < 0 || record.SermonStopSeconds <= record.SermonStartSeconds)
            {
                continue;
            }
            // Each slot keeps the first qualifying record; later matches never replace it.
            if (byPlayback == null && PlaybackMatches(record.PlaybackId, playbackId))
            {
                byPlayback = record;
            }
            // Date matching is exact and ordinal, with no trimming of either side.
            if (byDate == null && string.Equals(record.ServiceDate, serviceDate, StringComparison.Ordinal))
            {
                byDate = record;
            }
        }
        ServiceRecapRecord? chosen = byPlayback ?? byDate;
        if (chosen != null)
        {
            return (chosen.SermonStartSeconds, chosen.SermonStopSeconds);
        }
        return (-1, -1);
    }

    private static ServiceRecapAsset? ReadAsset(JsonElement item)
    {
        // An asset is dropped when its id, public playback id or created_at is missing or
        // unusable; the title is optional and stays empty without meta.title.
        string id = Text(item, "id");
        string playback = PublicPlayback(item);
        if (id.Length == 0 || playback.Length == 0)
        {
            return null;
        }
        if (!TryCreatedAt(item, out long unix))
        {
            return null;
        }
        DateTime utc = DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime;
        string title = string.Empty;
        if (item.TryGetProperty("meta", out JsonElement meta) && meta.ValueKind == JsonValueKind.Object)
        {
            title = Text(meta, "title");
        }
        DateTime local = utc.ToLocalTime();
        string date = local.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        return new ServiceRecapAsset
        {
            AssetId = id,
            PlaybackId = playback,
            Title = title,
            CreatedUtc = utc,
            ServiceDate = date
        };
    }

    private static string PublicPlayback(JsonElement item)
    {
        if (!item.TryGetProperty("playback_ids", out JsonElement ids) || ids.ValueKind != JsonValueKind.Array)
        {
            return string.Empty;
        }
        // Returns the first entry whose policy is public, ignoring case, and whose id is
        // non-empty; entries with any other policy are skipped.
        foreach (JsonElement one in ids.EnumerateArray())
        {
            string policy = Text(one, "policy");
            string id = Text(one, "id");
            if (id.Length > 0 && policy.Equals("public", StringComparison.OrdinalIgnoreCase))
            {
                return id;
            }
        }
        return string.Empty;
    }

    private static bool TryCreatedAt(JsonElement item, out long unix)
    {
        unix = 0;
        if (!item.TryGetProperty("created_at", out JsonElement element))
        {
            return false;
        }
        // created_at may arrive as a JSON integer or as a numeric string; a fractional number or
        // non-numeric text makes the asset unreadable.
        if (element.ValueKind == JsonValueKind.Number)
        {
            return element.TryGetInt64(out unix);
        }
        if (element.ValueKind == JsonValueKind.String)
        {
            return long.TryParse(element.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out unix);
        }
        return false;
    }

    private static string Text(JsonElement item, string name)
    {
        if (!item.TryGetProperty(name, out JsonElement el))
        {
            return string.Empty;
        }
        // Non-string values such as numbers or null read as empty, and strings are trimmed.
        return el.ValueKind == JsonValueKind.String ? (el.GetString() ?? string.Empty).Trim() : string.Empty;
    }
}
