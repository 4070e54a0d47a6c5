using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo
{
    /// <summary>
    /// One library entry a playlist slot resolved to.
    /// </summary>
    public sealed class ProPresenterResolvedItem
    {
        /// <summary>
        /// The ProPresenter library uuid this slot drives.
        /// </summary>
        public string Uuid { get; init; } = string.Empty;

        /// <summary>The library entry's name, as it appears in the library.</summary>
        public string Name { get; init; } = string.Empty;

        /// <summary>
        /// "presentation" for a song or deck slot, "media" for a video slot —
        /// the two item types the API distinguishes.
        /// </summary>
        public string Type { get; init; } = "presentation";
    }

    /// <summary>
    /// Request bodies and response reading for the playlist endpoints:
    /// creating a playlist or folder (a name and a type, "playlist" or
    /// "group"), replacing a playlist's items with an ordered list of
    /// references, and reading named ids out of responses.
    /// </summary>
    public static class ProPresenterPlaylistJson
    {
        /// <summary>
        /// Body for creating a playlist: its name and type.
        /// </summary>
        public static string CreatePlaylist(string name)
        {
            return Create("playlist", name);
        }

        /// <summary>
        /// Body for creating a folder: the same shape with type "group".
        /// </summary>
        public static string CreateGroup(string name)
        {
            return Create("group", name);
        }

        /// <summary>
        /// Body that replaces all of a playlist's items with the ordered list
        /// built from resolved library entries, each carrying its own item type
        /// ("presentation" for songs and decks, "media" for video).
        /// </summary>
        public static string ReplaceItems(IReadOnlyList<ProPresenterResolvedItem> items)
        {
            var entries = new List<Dictionary<string, object?>>();
            var taken = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int index = 0;
            // A null list serializes as an empty array "[]", which replaces the playlist's items
            // with none.
            if (items != null)
            {
                foreach (ProPresenterResolvedItem item in items)
                {
                    string uuid = (item?.Uuid ?? string.Empty).Trim();
                    // A slot with no uuid, or a repeated one, contributes
                    // nothing.
                    if (uuid.Length == 0 || !taken.Add(uuid)) continue;
                    // Any type other than "media", including null, is sent as "presentation".
                    string type = string.Equals(item!.Type, "media", StringComparison.OrdinalIgnoreCase)
                        ? "media" : "presentation";
                    entries.Add(Item(uuid, (item.Name ?? string.Empty).Trim(), index, type));
                    // Index counts only the entries kept, so the indexes stay contiguous from 0
                    // after skips.
                    index += 1;
                }
            }
            return JsonSerializer.Serialize(entries);
        }

        private static string Create(string type, string name)
        {
            var body = new Dictionary<string, object?>
            {
                ["name"] = name ?? string.Empty,
                ["type"] = type
            };
            return JsonSerializer.Serialize(body);
        }

        private static Dictionary<string, object?> Item(string uuid, string name, int index, string type)
        {
            // One playlist item: id (uuid, name, index), type, is_hidden, is_pco.
            return new Dictionary<string, object?>
            {
                ["id"] = new Dictionary<string, object?>
                {
                    ["uuid"] = uuid,
                    ["name"] = name,
                    ["index"] = index
                },
                ["type"] = type,
                ["is_hidden"] = false,
                ["is_pco"] = false
            };
        }

        /// <summary>
        /// Every named id a ProPresenter response carries, in document order.
        ///
        /// Items are either {id:{uuid,name}} or {uuid,name}, nested under
        /// "items", "playlists" or "children"; walking the tree covers both
        /// without hard-coding the nesting.
        /// </summary>
        public static IReadOnlyList<(string Uuid, string Name)> ParseNamedIds(string json)
        {
            var found = new List<(string, string)>();
            if (string.IsNullOrWhiteSpace(json)) return found;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json);
                // Malformed JSON returns whatever was collected before the parser failed. Because
                // JsonDocument.Parse either succeeds whole or throws, in practice that is an empty
                // list.
                Collect(doc.RootElement, found);
            }
            catch (JsonException)
            {
                return found;
            }
            return found;
        }

        /// <summary>
        /// The distinct, non-empty names of every item in a library response,
        /// in document order.
        /// </summary>
        public static IReadOnlyList<string> ParseLibraryItemNames(string json)
        {
            var names = new List<string>();
            foreach ((string _, string name) in ParseNamedIds(json))
            {
                // Names are deduplicated ignoring case, and the first spelling is kept. Contains
                // makes this quadratic in the number of names.
                if (name.Length > 0 && !names.Contains(name, StringComparer.OrdinalIgnoreCase)) names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// The first non-empty uuid a create response carries, or null.
        /// </summary>
        public static string? ParseCreatedId(string json)
        {
            foreach ((string uuid, string _) in ParseNamedIds(json))
            {
                // In document order, an enclosing object's uuid comes before its children's. A
                // response that wraps the new item may therefore return the outer id.
                if (uuid.Length > 0) return uuid;
            }
            return null;
        }

        private static void Collect(JsonElement element, List<(string, string)> list)
        {
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement child in element.EnumerateArray()) Collect(child, list);
                return;
            }
            if (element.ValueKind != JsonValueKind.Object) return;

            // Reading the nested id takes priority. The flat uuid and name are read only when the
            // id object carries neither.
            bool matched = false;
            if (element.TryGetProperty("id", out JsonElement id) && id.ValueKind == JsonValueKind.Object)
            {
                // A null or missing field reads as empty.
                string uuid = ReadString(id, "uuid");
                string name = ReadString(id, "name");
                if (uuid.Length > 0 || name.Length > 0) { list.Add((uuid, name)); matched = true; }
            }
            if (!matched)
            {
                string uuid = ReadString(element, "uuid");
                string name = ReadString(element, "name");
                if (uuid.Length > 0 || name.Length > 0) list.Add((uuid, name));
            }

            // Recursion continues into nested lists even after a match, so parents and children
            // both appear, the parent first.
            foreach (string key in new[] { "items", "playlists", "children" })
            {
                if (element.TryGetProperty(key, out JsonElement child)) Collect(child, list);
            }
        }

        private static string ReadString(JsonElement element, string name)
        {
            return element.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.String
                ? (value.GetString() ?? string.Empty).Trim()
                : string.Empty;
        }
    }
}
