/*
 * Reads Mux's asset JSON, bare or wrapped in a data object, into one track state and id, looking
 * only at tracks of type text. A ready or completed text track with an id wins at once. Otherwise
 * any other non-failed text track makes the state Pending with the first such id, failed tracks
 * alone give Failed, and no text track, no tracks array, blank input or invalid JSON give Missing.
 * For example, a preparing track a followed by an errored track b reads as Pending with id a.
 */
using System;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// The reading of one asset on Mux, pure so it can be checked without the network.
    /// </summary>
    public readonly record struct ServiceRecapTrack(ServiceRecapTrackState State, string TrackId);

    public static class ServiceRecapTracks
    {
        /// <summary>
        /// The asset JSON from Mux, checked for a transcription track. Anything unreadable reads
        /// as missing, so the path asks Mux to transcribe rather than treating the asset as done.
        /// </summary>
        public static ServiceRecapTrack Read(string assetJson)
        {
            if (string.IsNullOrWhiteSpace(assetJson))
                return new ServiceRecapTrack(ServiceRecapTrackState.Missing, string.Empty);

            try
            {
                using JsonDocument doc = JsonDocument.Parse(assetJson);
                JsonElement root = doc.RootElement;
                // Both the wrapped reply and a bare asset object are accepted.
                if (root.TryGetProperty("data", out JsonElement data) && data.ValueKind == JsonValueKind.Object)
                    root = data;

                if (!root.TryGetProperty("tracks", out JsonElement tracks) || tracks.ValueKind != JsonValueKind.Array)
                    return new ServiceRecapTrack(ServiceRecapTrackState.Missing, string.Empty);

                string trackId = string.Empty;
                bool pending = false;
                bool failed = false;
                bool sawText = false;
                foreach (JsonElement item in tracks.EnumerateArray())
                {
                    if (!string.Equals(TrackText(item, "type"), "text", StringComparison.OrdinalIgnoreCase))
                        continue;

                    sawText = true;
                    string status = TrackText(item, "status");
                    string id = TrackText(item, "id");
                    if (status.Equals("ready", StringComparison.OrdinalIgnoreCase)
                        || status.Equals("completed", StringComparison.OrdinalIgnoreCase))
                    {
                        // A ready track without an id is not returned here and falls through to
                        // the pending branch below.
                        if (id.Length > 0)
                            return new ServiceRecapTrack(ServiceRecapTrackState.Ready, id);
                    }

                    // Statuses are compared without case, and any status other than errored or
                    // failed, blank included, counts as pending.
                    if (status.Equals("errored", StringComparison.OrdinalIgnoreCase)
                        || status.Equals("failed", StringComparison.OrdinalIgnoreCase))
                    {
                        failed = true;
                    }
                    else
                    {
                        pending = true;
                        // The first pending track's id is kept, and later ones are skipped.
                        if (trackId.Length == 0)
                            trackId = id;
                    }
                }

                if (!sawText)
                    return new ServiceRecapTrack(ServiceRecapTrackState.Missing, string.Empty);
                if (pending)
                    return new ServiceRecapTrack(ServiceRecapTrackState.Pending, trackId);
                return failed
                    ? new ServiceRecapTrack(ServiceRecapTrackState.Failed, string.Empty)
                    : new ServiceRecapTrack(ServiceRecapTrackState.Pending, trackId);
            }
            catch (JsonException)
            {
                // Only JSON parsing errors are caught; they read as Missing, like an empty reply.
                return new ServiceRecapTrack(ServiceRecapTrackState.Missing, string.Empty);
            }
        }

        /// <summary>
        /// Returns the trimmed string value of a property, or an empty string when the property is
        /// absent or not a string.
        /// </summary>
        private static string TrackText(JsonElement item, string name) =>
            item.TryGetProperty(name, out JsonElement element)
            && element.ValueKind == JsonValueKind.String
                ? (element.GetString() ?? string.Empty).Trim() : string.Empty;
    }
}
