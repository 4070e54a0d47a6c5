/*
 * Turns ProPresenter media JSON into playlist and item lists without throwing: empty or malformed
 * text yields an empty list. Playlists walks a nested tree recursively, skipping group nodes but
 * descending into their children, and keeps each playlist id once. Items accepts either a bare
 * array or an object that wraps one under "items". ReadId and ReadString handle the id shapes and
 * the missing or non-string fields for both.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Reads ProPresenter&apos;s `/v1/media/playlists` and
/// `/v1/media/playlist/{id}` responses.
/// Pure JSON handling with no network or UI.
/// </summary>
public static class ProPresenterMediaJson
{
    public static IReadOnlyList<ProPresenterMediaPlaylist> Playlists(string json)
    {
        var list = new List<ProPresenterMediaPlaylist>();
        if (!TryRoot(json, out var root)) return list;
        WalkPlaylists(root, list);
        return list;
    }

    public static IReadOnlyList<ProPresenterMediaItem> Items(string json)
    {
        var list = new List<ProPresenterMediaItem>();
        if (!TryRoot(json, out var root)) return list;
        // A folder may come back as a bare array or wrapped in { items: [...] }.
        if (root.ValueKind == JsonValueKind.Array)
        {
            AddItems(root, list);
        }
        else if (root.ValueKind == JsonValueKind.Object
            && root.TryGetProperty("items", out var wrapped))
        {
            AddItems(wrapped, list);
        }
        return list;
    }

    private static void WalkPlaylists(JsonElement node, List<ProPresenterMediaPlaylist> list)
    {
        if (node.ValueKind == JsonValueKind.Array)
        {
            // Arrays are walked in order and each node is added before its children, so playlists
            // come out in document order, depth first.
            foreach (var child in node.EnumerateArray()) WalkPlaylists(child, list);
            return;
        }
        if (node.ValueKind != JsonValueKind.Object) return;

        string type = ReadString(node, "type");
        bool isGroup = string.Equals(type, "group", System.StringComparison.OrdinalIgnoreCase);
        if (!isGroup)
        {
            var (id, fallbackName) = ReadId(node);
            // Ids are compared ignoring case, so "ABC" after "abc" is dropped, and the first
            // entry's name wins.
            if (id.Length > 0 && list.TrueForAll(row =>
                    !string.Equals(row.Id, id, System.StringComparison.OrdinalIgnoreCase)))
            {
                list.Add(new ProPresenterMediaPlaylist
                {
                    Id = id,
                    Name = fallbackName.Length > 0 ? fallbackName : id,
                });
            }
        }
        // Children are walked for non-group nodes too, so a playlist nested under another playlist
        // is still listed.
        if (node.TryGetProperty("children", out var children)) WalkPlaylists(children, list);
    }

    private static void AddItems(JsonElement node, List<ProPresenterMediaItem> list)
    {
        if (node.ValueKind != JsonValueKind.Array) return;
        foreach (var row in node.EnumerateArray())
        {
            if (row.ValueKind != JsonValueKind.Object) continue;
            var (id, name) = ReadId(row);
            if (id.Length == 0) continue;
            int duration = 0;
            // Only whole numbers that fit an int count, so 12.5 or the string "12" leaves the
            // duration at 0.
            if (row.TryGetProperty("duration", out var d) && d.ValueKind == JsonValueKind.Number
                && d.TryGetInt32(out int seconds))
            {
                duration = seconds;
            }
            list.Add(new ProPresenterMediaItem
            {
                Id = id,
                Name = name.Length > 0 ? name : id,
                Kind = ReadString(row, "type"),
                Artist = ReadString(row, "artist"),
                DurationSeconds = duration,
            });
        }
    }

    /// <summary>
    /// An id may be a plain string with the name beside it, or an object. For
    /// {"id":{"uuid":"","name":"Walk-in"}} both id and name become "Walk-in". When id is missing or
    /// is neither a string nor an object, the top-level uuid and name are read instead. An empty id
    /// makes both callers skip the row.
    /// </summary>
    private static (string Id, string Name) ReadId(JsonElement element)
    {
        if (element.TryGetProperty("id", out var id))
        {
            if (id.ValueKind == JsonValueKind.String)
            {
                return (id.GetString() ?? string.Empty, ReadString(element, "name"));
            }
            if (id.ValueKind == JsonValueKind.Object)
            {
                string uuid = ReadString(id, "uuid");
                if (uuid.Length == 0) uuid = ReadString(id, "name");
                return (uuid, ReadString(id, "name"));
            }
        }
        return (ReadString(element, "uuid"), ReadString(element, "name"));
    }

    private static string ReadString(JsonElement element, string name)
    {
        // Returns "" for a non-object element, a missing field or a non-string value, and trims
        // any text it returns.
        if (element.ValueKind != JsonValueKind.Object
            || !element.TryGetProperty(name, out var value)
            || value.ValueKind != JsonValueKind.String)
        {
            return string.Empty;
        }
        return (value.GetString() ?? string.Empty).Trim();
    }

    private static bool TryRoot(string json, out JsonElement root)
    {
        root = default;
        if (string.IsNullOrWhiteSpace(json)) return false;
        try
        {
            using var doc = JsonDocument.Parse(json);
            // Clone copies the root out of the document, which the using statement disposes when
            // this method returns; without the copy, root could not be read afterwards.
            root = doc.RootElement.Clone();
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }
}
