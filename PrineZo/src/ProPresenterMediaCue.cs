/*
 * Holds media playlist and item records, a one-line text format for media cues stored in worship
 * plan item notes, path builders for the media endpoints, and two gate checks. Format writes a cue
 * line, Parse reads cue lines back out of a note, and FromItems gathers the unique cues across
 * many items' notes.
 */
namespace PrineZo
{
    // One {id, name} record from /v1/media/playlists.
    public sealed class ProPresenterMediaPlaylist
    {
        public string Id { get; init; } = string.Empty;
        public string Name { get; init; } = string.Empty;
    }

    public sealed class ProPresenterMediaItem
    {
        public string Id { get; init; } = string.Empty;
        public string Name { get; init; } = string.Empty;
        public string Kind { get; init; } = string.Empty;
        public string Artist { get; init; } = string.Empty;
        public int DurationSeconds { get; init; }
    }

    // A media cue is one line of an item's note: Prefix, then the name, the playlist
    // name, the playlist id and the item id, separated by " | ".
    public sealed class ProPresenterMediaCue
    {
        public const string Prefix = "ProPresenter media | ";

        /// <summary>
        /// Clean turns "|" into "/" in each field, so Format("A|B", "Songs", "p1", "i1") gives
        /// "ProPresenter media | A/B | Songs | p1 | i1".
        /// </summary>
        public static string Format(string name, string playlistName, string playlistId, string itemId)
            => Prefix + Clean(name) + " | " + Clean(playlistName) + " | " + Clean(playlistId) + " | " + Clean(itemId);

        private static string Clean(string value)
            => (value ?? string.Empty).Replace("|", "/").Trim();

        public string Name { get; init; } = string.Empty;
        public string PlaylistName { get; init; } = string.Empty;
        public string PlaylistId { get; init; } = string.Empty;
        public string ItemId { get; init; } = string.Empty;

        // Deduped by item id, ignoring case.
        public static System.Collections.Generic.IReadOnlyList<ProPresenterMediaCue> FromItems(
            System.Collections.Generic.IEnumerable<WorshipPlanItem> items)
        {
            var result = new System.Collections.Generic.List<ProPresenterMediaCue>();
            var seen = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            // A null collection, a null item or a null note all add nothing; the first cue seen
            // for an item id wins.
            if (items == null) return result;
            foreach (var item in items)
                foreach (var cue in Parse(item?.Note))
                    if (cue.ItemId.Length > 0 && seen.Add(cue.ItemId)) result.Add(cue);
            return result;
        }

        public static System.Collections.Generic.IReadOnlyList<ProPresenterMediaCue> Parse(string note)
        {
            var result = new System.Collections.Generic.List<ProPresenterMediaCue>();
            if (string.IsNullOrWhiteSpace(note)) return result;
            // Lines split on '\n' only; Trim then removes a trailing '\r' from CRLF text and any
            // leading indentation.
            foreach (string line in note.Split('\n'))
            {
                string trimmed = line.Trim();
                // The prefix match is ordinal and therefore case-sensitive.
                if (!trimmed.StartsWith(Prefix, System.StringComparison.Ordinal)) continue;
                string[] parts = trimmed.Substring(Prefix.Length).Split(" | ");
                // Lines with fewer than four fields are skipped.
                if (parts.Length < 4) continue;
                // If the name itself holds " | ", the playlist name and the two ids are still the last three fields.
                string itemId = parts[parts.Length - 1].Trim();
                string playlistId = parts[parts.Length - 2].Trim();
                string playlistName = parts[parts.Length - 3].Trim();
                // Example: "ProPresenter media | A | B | Songs | p1 | i1" splits into A, B, Songs,
                // p1, i1, and the name rejoins the first two as "A | B".
                string name = string.Join(" | ", System.Linq.Enumerable.Take(parts, parts.Length - 3)).Trim();
                // A blank item id or playlist id drops the line, while a blank name or playlist
                // name is kept.
                if (itemId.Length == 0 || playlistId.Length == 0) continue;
                result.Add(new ProPresenterMediaCue
                {
                    Name = name,
                    PlaylistName = playlistName,
                    PlaylistId = playlistId,
                    ItemId = itemId,
                });
            }
            return result;
        }
    }

    public static class ProPresenterMediaPaths
    {
        public const string Playlists = "/v1/media/playlists";

        public static string Updates(string playlistId)
            => "/v1/media/playlist/" + System.Uri.EscapeDataString(playlistId ?? string.Empty) + "/updates";

        public const int PageSize = 50;

        /// <summary>
        /// A negative start is clamped to 0: ("p 1", 50) gives "/v1/media/playlist/p%201?start=50".
        /// </summary>
        public static string Playlist(string playlistId, int start)
            => "/v1/media/playlist/" + System.Uri.EscapeDataString(playlistId ?? string.Empty)
                + "?start=" + System.Math.Max(0, start).ToString(System.Globalization.CultureInfo.InvariantCulture);

        public const int ThumbnailQuality = 200;
        /// <summary>
        /// Every thumbnail request uses the fixed ThumbnailQuality of 200.
        /// </summary>
        public static string Thumbnail(string itemId)
            => "/v1/media/" + System.Uri.EscapeDataString(itemId ?? string.Empty)
                + "/thumbnail?quality=" + ThumbnailQuality.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public static string Trigger(string playlistId, string itemId)
            => "/v1/media/playlist/" + System.Uri.EscapeDataString(playlistId ?? string.Empty)
                + "/" + System.Uri.EscapeDataString(itemId ?? string.Empty) + "/trigger";
    }

    public static class ProPresenterMediaGate
    {
        // True only when proPresenter is on and the /version probe returned a body.
        // `versionBody` is the raw /version response; null or blank means
        // "did not answer".
        public static bool ShouldShow(bool proPresenter, string? versionBody)
            => proPresenter && !string.IsNullOrWhiteSpace(versionBody);

        // True when at least one of the three feed kinds is on.
        public static bool FeedsAreOn(ProPresenterServiceFeatureSettings? settings)
        {
            // A null settings object counts as every feed being off.
            if (settings is null) return false;
            return settings.ScriptureFeedEnabled || settings.ServiceTimersEnabled || settings.PrayerWallEnabled;
        }
    }

}
