/*
 * Syncs a planned service into a ProPresenter playlist over its HTTP API. WriteAsync first calls
 * ResolveAsync, which builds candidates from typed slots or plain names plus media cues, loads
 * only the library or media catalogues those candidates need, and maps each name to an id. It then
 * finds or creates the LorleVel folder and the playlist, and replaces the playlist's items with
 * one PUT. Every request goes through api.ExchangeAsync by way of Call or ReadCatalog, which log
 * failures. Errors, statuses and unresolved names all accumulate on the one
 * ProPresenterPlaylistResult passed down the calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    // Playlists are listed and folders created through /v1/playlists; a playlist's items
    // are replaced through PUT /v1/playlist/{id}.
    public static class ProPresenterPlaylistWriter
    {
        public const string PlaylistsPath = "/v1/playlists";

        /// <summary>
        /// Escapes the id so characters such as '/' or spaces stay inside one path segment; a null
        /// id yields the bare "/v1/playlist/" prefix.
        /// </summary>
        public static string PlaylistPath(string id)
        {
            return "/v1/playlist/" + Uri.EscapeDataString(id ?? string.Empty);
        }

        // Log line for a failed call: operation, path, HTTP status, the body we sent and
        // any response body.
        public static string FailureText(string method, string path, int status, string requestJson, string responseBody)
        {
            // Example: method "PUT", path "/v1/playlist/abc", status 404, a two-line request and
            // an empty response give "ProPresenter playlist PUT /v1/playlist/abc returned 404.
            // Request …." with the request flattened to one line and no response part, since empty
            // parts are skipped.
            var t = new System.Text.StringBuilder();
            t.Append("ProPresenter playlist ");
            t.Append(method ?? string.Empty);
            t.Append(' ');
            t.Append(path ?? string.Empty);
            t.Append(" returned ");
            t.Append(status.ToString(System.Globalization.CultureInfo.InvariantCulture));
            t.Append('.');
            string request = OneLine(requestJson);
            if (request.Length > 0)
            {
                t.Append(" Request ");
                t.Append(request);
                t.Append('.');
            }
            string body = OneLine(responseBody);
            if (body.Length > 0)
            {
                t.Append(' ');
                t.Append(body);
            }
            return t.ToString();
        }

        /// <summary>
        /// Replaces each CR and LF with a space instead of removing it, so words on either side of
        /// a line break stay apart and the log entry stays on one line; null becomes empty.
        /// </summary>
        private static string OneLine(string value)
        {
            return (value ?? string.Empty).Replace("\r", " ").Replace("\n", " ").Trim();
        }

        // Finds the named LorleVel folder, or creates one, then makes the named playlist inside
        // it and sets its contents.
        // itemNames is in running order. Presentation ids are resolved by name from the
        // library catalogue; a step whose presentation can't be found anywhere is
        // skipped and listed in result.Unresolved, so the rest of the service still syncs.
        public static async Task<ProPresenterPlaylistResult> WriteAsync(
            IWorshipProPresenter api,
            string playlistName,
            IReadOnlyList<string> itemNames,
            string existingFolderId,
            string existingPlaylistId,
            CancellationToken cancellationToken,
            IReadOnlyList<ProPresenterMediaCue> media = null,
            IReadOnlyList<PlaylistSlot> slots = null)
        {
            // One result object collects everything: ResolveAsync, Call and the steps below write
            // errors, statuses and names into it, and each early return hands it back as it
            // stands.
            var result = new ProPresenterPlaylistResult();
            if (api == null)
            {
                result.Error = Strings.Get("Worship_ProNotReached");
                return result;
            }
            // Resolution runs before any playlist request, so when no step resolves, nothing is
            // created or changed in ProPresenter and the result returns with the error
            // ResolveAsync recorded.
            IReadOnlyList<ProPresenterResolvedItem> resolved = await ResolveAsync(api, itemNames, slots, media, cancellationToken, result).ConfigureAwait(false);
            if (resolved.Count == 0)
            {
                return result;
            }
            // failing: false means a failed listing returns null without setting result.Status.
            string catalogue = await Call(api, HttpMethod.Get, PlaylistsPath, null, cancellationToken, result, failing: false).ConfigureAwait(false);
            var known = ProPresenterPlaylistJson.ParseNamedIds(catalogue);

            // A folder id supplied by the caller wins over any name lookup; otherwise the first
            // catalogue entry named LorleVel, ignoring case, is used, and only when neither gives
            // an id is a new folder created.
            string folderId = (existingFolderId ?? string.Empty).Trim();
            if (folderId.Length == 0)
            {
                folderId = Find(known, "LorleVel");
            }
            if (folderId.Length == 0)
            {
                string created = await Call(api, HttpMethod.Post, PlaylistsPath,
                    ProPresenterPlaylistJson.CreateGroup("LorleVel"), cancellationToken, result, failing: true).ConfigureAwait(false);
                // The create reply may carry the new id directly; when it doesn't, the reply is
                // searched by name as a listing, and an empty id after both means no folder id is
                // known.
                folderId = ProPresenterPlaylistJson.ParseCreatedId(created) ?? string.Empty;
                if (folderId.Length == 0)
                {
                    folderId = Find(ProPresenterPlaylistJson.ParseNamedIds(created), "LorleVel");
                }
            }
            result.FolderId = folderId;

            // Same order as for the folder: the caller's id, then a name match in the catalogue
            // read above, then creation inside the folder.
            string playlistId = (existingPlaylistId ?? string.Empty).Trim();
            if (playlistId.Length == 0)
            {
                playlistId = Find(known, playlistName);
            }
            if (playlistId.Length == 0)
            {
                // A new playlist needs a parent folder, so without one the write stops here; the
                // message names the HTTP status when the folder create failed with one.
                if (folderId.Length == 0)
                {
                    result.Error = result.Status > 0
                        ? string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ProReturned"), result.Status)
                        : Strings.Get("Worship_ProNoPlaylist");
                    return result;
                }
                string created = await Call(api, HttpMethod.Post, PlaylistPath(folderId),
                    ProPresenterPlaylistJson.CreatePlaylist(playlistName), cancellationToken, result, failing: true).ConfigureAwait(false);
                playlistId = ProPresenterPlaylistJson.ParseCreatedId(created) ?? string.Empty;
                // An id equal to the folder id is not taken as the new playlist's id, and the
                // playlist is then looked up by name in the reply instead.
                if (playlistId.Length == 0 || string.Equals(playlistId, folderId, StringComparison.OrdinalIgnoreCase))
                {
                    playlistId = Find(ProPresenterPlaylistJson.ParseNamedIds(created), playlistName);
                }
            }
            if (playlistId.Length == 0)
            {
                result.Error = result.Status > 0
                    ? string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ProReturned"), result.Status)
                    : Strings.Get("Worship_ProNoPlaylist");
                return result;
            }
            result.PlaylistId = playlistId;

            // ReplaceItems sends all resolved items in running order in one PUT, replacing
            // whatever the playlist held before; a failed PUT returns null here and leaves its
            // status on the result.
            string replaced = await Call(api, HttpMethod.Put, PlaylistPath(playlistId),
                ProPresenterPlaylistJson.ReplaceItems(resolved), cancellationToken, result, failing: true).ConfigureAwait(false);
            if (replaced == null)
            {
                result.Error = result.Status > 0
                    ? string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ProReturned"), result.Status)
                    : Strings.Get("Worship_ProNoReplace");
                return result;
            }
            // Status and Response are cleared because an earlier failed call, such as a folder
            // create, may have set them even though the playlist was then found by name and the
            // write succeeded.
            result.Ok = true;
            result.Status = 0;
            result.Response = string.Empty;
            // SentNames follow the resolved order and hold the catalogue's spelling for looked-up
            // items, which can differ in case from the planned name, and the cue's own name for
            // media with a known id.
            foreach (ProPresenterResolvedItem item in resolved)
            {
                result.SentNames.Add(item.Name);
            }
            return result;
        }

        // Turns the planned steps into ProPresenter references: presentations are looked up
        // by name in the libraries, videos by name in the media playlists, and media cues
        // that already carry an id are used as they are.
        private static async Task<IReadOnlyList<ProPresenterResolvedItem>> ResolveAsync(
            IWorshipProPresenter api,
            IReadOnlyList<string> itemNames,
            IReadOnlyList<PlaylistSlot> slots,
            IReadOnlyList<ProPresenterMediaCue> media,
            CancellationToken cancellationToken,
            ProPresenterPlaylistResult result)
        {
            // Each unresolvable step is reported and left out, so whatever did resolve still syncs.
            var candidates = Candidates(itemNames, slots, media);
            // The list is empty when every name, slot and cue is blank or null; this is reported
            // before any catalogue request is sent.
            if (candidates.Count == 0)
            {
                result.NothingResolved = true;
                result.Error = Strings.Get("Worship_ProNoneResolved");
                return Array.Empty<ProPresenterResolvedItem>();
            }
            // The flags decide which catalogues are fetched: a media cue with a known id needs no
            // lookup, so a plan made only of such cues reads neither catalogue.
            bool needKeynote = false;
            bool needMedia = false;
            foreach (PlaylistCandidate candidate in candidates)
            {
                if (candidate.Media && candidate.KnownUuid.Length == 0) needMedia = true;
                else if (!candidate.Media) needKeynote = true;
            }
            // Both maps are keyed by name ignoring case, so a step "Amazing Grace" matches a
            // library entry "amazing grace".
            var presentations = new Dictionary<string, (string Id, string Name)>(StringComparer.OrdinalIgnoreCase);
            var mediaItems = new Dictionary<string, (string Id, string Name)>(StringComparer.OrdinalIgnoreCase);
            // One failure record is shared by every catalogue read in this call, so the status
            // reported later is the first one that failed in either catalogue.
            var catalogueFailure = new CatalogueFailure();
            bool libraryUnread = false;
            bool mediaUnread = false;
            if (needKeynote)
            {
                bool libraryRead = await LoadPresentationsAsync(api, presentations, cancellationToken, catalogueFailure).ConfigureAwait(false);
                libraryUnread = !libraryRead;
            }
            if (needMedia)
            {
                bool catalogueRead = await LoadMediaAsync(api, mediaItems, cancellationToken, catalogueFailure).ConfigureAwait(false);
                mediaUnread = !catalogueRead;
            }
            var resolved = new List<ProPresenterResolvedItem>();
            // seenIds spans both known-id cues and looked-up items, so two steps that land on the
            // same id produce one playlist item, at the position of the first.
            var seenIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (PlaylistCandidate candidate in candidates)
            {
                // Media cues that already carry an id are sent as they are.
                if (candidate.KnownUuid.Length > 0)
                {
                    if (seenIds.Add(candidate.KnownUuid))
                    {
                        resolved.Add(new ProPresenterResolvedItem
                        {
                            Uuid = candidate.KnownUuid,
                            Name = candidate.Name,
                            Type = "media"
                        });
                    }
                    continue;
                }
                // When the matching catalogue could not be read at all, the unresolved message
                // says so instead of claiming the item is missing.
                bool unread = candidate.Media ? mediaUnread : libraryUnread;
                Dictionary<string, (string Id, string Name)> source = candidate.Media ? mediaItems : presentations;
                (string id, string name) = FindNamed(source, candidate);
                if (id.Length == 0)
                {
                    string label = unread ? "Worship_UnresolvedUnread" : candidate.Media ? "Worship_UnresolvedMedia" : "Worship_UnresolvedPresentation";
                    result.Unresolved.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get(label), candidate.Name));
                    result.UnresolvedNames.Add(candidate.Name);
                    continue;
                }
                if (seenIds.Add(id))
                {
                    resolved.Add(new ProPresenterResolvedItem { Uuid = id, Name = name, Type = candidate.Media ? "media" : "presentation" });
                }
            }
            // Reached when every candidate was unresolved or dropped as a duplicate; an error
            // already on the result is kept, otherwise the most specific cause is chosen: a
            // catalogue status, then an unreadable catalogue, then plain not found.
            if (resolved.Count == 0)
            {
                result.NothingResolved = true;
                if (result.Error.Length == 0)
                {
                    bool unread = libraryUnread || mediaUnread;
                    if (catalogueFailure.Status > 0)
                    {
                        // ProPresenter answered with a status, so report that status.
                        result.Status = catalogueFailure.Status;
                        result.Response = catalogueFailure.Body;
                        result.Error = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ProReturned"), catalogueFailure.Status);
                    }
                    else if (unread)
                    {
                        // ProPresenter was never reached, so say the library couldn't be read.
                        result.Error = Strings.Get("Worship_ProNotReached");
                    }
                    else
                    {
                        result.Error = Strings.Get("Worship_ProNoneResolved");
                    }
                }
            }
            return resolved;
        }

        private static async Task<bool> LoadPresentationsAsync(
            IWorshipProPresenter api,
            Dictionary<string, (string Id, string Name)> map,
            CancellationToken cancellationToken,
            CatalogueFailure failure)
        {
            // Every library is read, not only the first one.
            string libraries = await ReadCatalog(api, "/v1/libraries", cancellationToken, failure).ConfigureAwait(false);
            // A failed library list means no presentation can be looked up, so it counts as unread
            // at once.
            if (libraries == null)
            {
                return false;
            }
            // The counters decide the return value: with three libraries asked, two failing and
            // one read, the result is true; with all three failing it is false.
            int read = 0;
            int failed = 0;
            int asked = 0;
            // Libraries with an empty id are skipped without counting as asked.
            foreach ((string id, _) in ProPresenterPlaylistJson.ParseNamedIds(libraries))
            {
                if (id.Length == 0)
                {
                    continue;
                }
                asked++;
                string path = "/v1/library/" + Uri.EscapeDataString(id);
                string presentations = await ReadCatalog(api, path, cancellationToken, failure).ConfigureAwait(false);
                if (presentations == null)
                {
                    failed++;
                    continue;
                }
                read++;
                // Later libraries never replace a name already mapped, so with duplicate titles
                // the first library read supplies the id.
                RememberNames(map, ProPresenterPlaylistJson.ParseNamedIds(presentations));
            }
            // Counts as unread only when every library that was asked for failed.
            return failed == 0 || read > 0 || asked == 0;
        }

        // Reads every media playlist page by page and maps item names to their ids.
        private static async Task<bool> LoadMediaAsync(
            IWorshipProPresenter api,
            Dictionary<string, (string Id, string Name)> map,
            CancellationToken cancellationToken,
            CatalogueFailure failure)
        {
            // The root list names the media playlists; failing to read it means no video can be
            // looked up.
            string roots = await ReadCatalog(api, "/v1/media/playlists", cancellationToken, failure).ConfigureAwait(false);
            if (roots == null)
            {
                return false;
            }
            int read = 0;
            int failed = 0;
            int asked = 0;
            // seen spans all playlists, so an item listed in several playlists is counted once,
            // and a page whose items were all seen before adds nothing.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (ProPresenterMediaPlaylist playlist in ProPresenterMediaJson.Playlists(roots))
            {
                if (playlist.Id.Length == 0)
                {
                    continue;
                }
                asked++;
                // start is the offset of the next page, passed to ProPresenterMediaPaths.Playlist;
                // at most 40 pages are read per playlist.
                int start = 0;
                bool playlistOk = false;
                for (int page = 0; page < 40; page++)
                {
                    string items = await ReadCatalog(api, ProPresenterMediaPaths.Playlist(playlist.Id, start), cancellationToken, failure).ConfigureAwait(false);
                    if (items == null)
                    {
                        break;
                    }
                    // A playlist counts as read once any page has come back, even if a later page
                    // fails.
                    playlistOk = true;
                    IReadOnlyList<ProPresenterMediaItem> page_items = ProPresenterMediaJson.Items(items);
                    if (page_items.Count == 0)
                    {
                        break;
                    }
                    int added = 0;
                    foreach (ProPresenterMediaItem row in page_items)
                    {
                        string id = (row.Id ?? string.Empty).Trim();
                        string name = (row.Name ?? string.Empty).Trim();
                        if (id.Length == 0 || !seen.Add(id))
                        {
                            continue;
                        }
                        added++;
                        // The first id seen for a name is kept; an item without a name still
                        // counts as added but can never be matched.
                        if (name.Length > 0 && !map.ContainsKey(name))
                        {
                            map[name] = (id, name);
                        }
                    }
                    // Paging stops on a page that adds nothing new or holds fewer than 50 rows;
                    // example: pages of 50, 50 and 12 rows are read at offsets 0, 50 and 100, then
                    // the loop ends.
                    if (added == 0 || page_items.Count < 50)
                    {
                        break;
                    }
                    start += page_items.Count;
                }
                if (playlistOk) read++; else failed++;
            }
            return failed == 0 || read > 0 || asked == 0;
        }

        /// <summary>
        /// Copies rows into the map under trimmed keys, skipping rows missing an id or name and any
        /// name already present, so earlier rows win.
        /// </summary>
        private static void RememberNames(Dictionary<string, (string Id, string Name)> map, IReadOnlyList<(string Id, string Name)> rows)
        {
            foreach ((string id, string name) in rows)
            {
                string cleanId = (id ?? string.Empty).Trim();
                string cleanName = (name ?? string.Empty).Trim();
                if (cleanId.Length > 0 && cleanName.Length > 0 && !map.ContainsKey(cleanName))
                {
                    map[cleanName] = (cleanId, cleanName);
                }
            }
        }

        /// <summary>
        /// Tries the candidate's names in order, so the displayed name beats the fallbacks; for
        /// "Intro (2)" with source "intro.mp4" the keys are "Intro (2)", "Intro", then "intro.mp4",
        /// since the stem "intro" was dropped as equal to "Intro" ignoring case.
        /// </summary>
        private static (string Id, string Name) FindNamed(
            Dictionary<string, (string Id, string Name)> map,
            PlaylistCandidate candidate)
        {
            foreach (string name in candidate.Names)
            {
                string trimmed = (name ?? string.Empty).Trim();
                if (trimmed.Length != 0 && map.TryGetValue(trimmed, out (string Id, string Name) found) && found.Id.Length > 0)
                {
                    return found;
                }
            }
            return (string.Empty, string.Empty);
        }

        /// <summary>
        /// One planned step: Names[0] is the name shown in reports and the rest are lookup
        /// fallbacks; a non-empty KnownUuid means the step is sent without any lookup.
        /// </summary>
        private sealed class PlaylistCandidate
        {
            public string Name => Names.Count == 0 ? string.Empty : Names[0];
            public List<string> Names { get; } = new List<string>();
            public bool Media { get; init; }
            public string KnownUuid { get; init; } = string.Empty;
        }

        /// <summary>
        /// Builds steps in running order: typed slots when slots is non-null, even an empty list,
        /// otherwise plain names, then media cues appended after them.
        /// </summary>
        private static List<PlaylistCandidate> Candidates(
            IReadOnlyList<string> itemNames,
            IReadOnlyList<PlaylistSlot> slots,
            IReadOnlyList<ProPresenterMediaCue> media)
        {
            var list = new List<PlaylistCandidate>();
            // Slot and plain names share one case-insensitive set, so a repeated name keeps only
            // its first position; cues are deduplicated separately and may repeat a slot's name.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var seenMedia = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (slots != null)
            {
                foreach (PlaylistSlot slot in slots)
                {
                    if (slot == null)
                    {
                        continue;
                    }
                    string name = (slot.Name ?? string.Empty).Trim();
                    if (name.Length == 0 || !seen.Add(name))
                    {
                        continue;
                    }
                    // Only the Kind "video", in any case, makes a media step; every other kind is
                    // looked up among presentations.
                    bool video = string.Equals(slot.Kind, "video", StringComparison.OrdinalIgnoreCase);
                    var candidate = new PlaylistCandidate { Media = video };
                    candidate.Names.Add(name);
                    if (video)
                    {
                        foreach (string lookup in VideoLookupNames(slot, name))
                        {
                            if (!candidate.Names.Contains(lookup, StringComparer.OrdinalIgnoreCase))
                            {
                                candidate.Names.Add(lookup);
                            }
                        }
                    }
                    list.Add(candidate);
                }
            }
            else if (itemNames != null)
            {
                // No typed slots at all: every name is a presentation.
                foreach (string raw in itemNames)
                {
                    string name = (raw ?? string.Empty).Trim();
                    if (name.Length == 0 || !seen.Add(name))
                    {
                        continue;
                    }
                    var candidate = new PlaylistCandidate();
                    candidate.Names.Add(name);
                    list.Add(candidate);
                }
            }
            if (media != null)
            {
                foreach (ProPresenterMediaCue cue in media)
                {
                    if (cue == null)
                    {
                        continue;
                    }
                    string id = (cue.ItemId ?? string.Empty).Trim();
                    string name = (cue.Name ?? string.Empty).Trim();
                    // A cue is keyed by its id when it has one and by its name otherwise, and
                    // shows its id as its name when the name is blank.
                    string key = id.Length > 0 ? id : name;
                    if (key.Length == 0 || !seenMedia.Add(key))
                    {
                        continue;
                    }
                    var candidate = new PlaylistCandidate { Media = true, KnownUuid = id };
                    candidate.Names.Add(name.Length > 0 ? name : id);
                    list.Add(candidate);
                }
            }
            return list;
        }

        private static IEnumerable<string> VideoLookupNames(PlaylistSlot slot, string name)
        {
            // ProPresenter library names may be the filename while the operator sees a
            // title, so also try the title without its " (n)" suffix, the file stem and
            // the file name.
            int marker = name.LastIndexOf(" (", StringComparison.Ordinal);
            // Example: "Intro (2)" gives order "2" and title "Intro"; "Intro (b)" or "Intro ()"
            // gives no title, because NumberStyles.None accepts digits only.
            if (marker > 0 && name.EndsWith(")", StringComparison.Ordinal))
            {
                string order = name.Substring(marker + 2, name.Length - marker - 3);
                if (int.TryParse(order, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out _))
                {
                    string title = name.Substring(0, marker).Trim();
                    if (title.Length > 0)
                    {
                        yield return title;
                    }
                }
            }
            // Without a source path only the title can be offered.
            string path = (slot.SourcePath ?? string.Empty).Trim();
            if (path.Length == 0)
            {
                yield break;
            }
            string stem = Path.GetFileNameWithoutExtension(path).Trim();
            if (stem.Length > 0)
            {
                yield return stem;
            }
            string file = Path.GetFileName(path).Trim();
            // The file name is offered only when it differs from the stem, that is when the path
            // has an extension.
            if (file.Length > 0 && !string.Equals(file, stem, StringComparison.OrdinalIgnoreCase))
            {
                yield return file;
            }
        }

        // Reads one catalogue route. Returns null when there was no good answer, so callers
        // can tell "got an empty answer" from "no answer at all"; every miss is logged.
        private static async Task<string> ReadCatalog(
            IWorshipProPresenter api,
            string path,
            CancellationToken cancellationToken,
            CatalogueFailure failure)
        {
            // Catalogue reads never touch the result directly; failures go into the shared
            // CatalogueFailure so ResolveAsync can decide later whether they matter.
            ProPresenterHttpExchange reply = await api.ExchangeAsync(HttpMethod.Get, path, null, cancellationToken).ConfigureAwait(false);
            if (reply.Ok)
            {
                return reply.Body ?? string.Empty;
            }
            SimpleFileLogger.LogWarning(FailureText(HttpMethod.Get.Method, path, reply.Status, null, reply.Body));
            // First failing status wins.
            if (failure.Status == 0)
            {
                failure.Status = reply.Status;
                failure.Body = reply.Body ?? string.Empty;
            }
            return null;
        }

        // Sends one request; on failure logs it and, when asked, keeps the status and body on the result.
        private static async Task<string> Call(
            IWorshipProPresenter api,
            HttpMethod method,
            string path,
            string json,
            CancellationToken cancellationToken,
            ProPresenterPlaylistResult result,
            bool failing)
        {
            ProPresenterHttpExchange reply = await api.ExchangeAsync(method, path, json, cancellationToken).ConfigureAwait(false);
            if (reply.Ok)
            {
                return reply.Body ?? string.Empty;
            }
            SimpleFileLogger.LogWarning(FailureText(method.Method, path, reply.Status, json, reply.Body));
            // Unlike ReadCatalog, a later failing call overwrites the status an earlier one left
            // on the result.
            if (failing)
            {
                result.Status = reply.Status;
                result.Response = reply.Body ?? string.Empty;
            }
            return null;
        }

        /// <summary>
        /// Returns the id of the first entry whose name matches ignoring case and whose id is
        /// non-empty; callers treat the empty string as not found.
        /// </summary>
        private static string Find(IReadOnlyList<(string Id, string Name)> known, string name)
        {
            foreach ((string id, string title) in known)
            {
                if (string.Equals(title, name, StringComparison.OrdinalIgnoreCase) && id.Length > 0)
                {
                    return id;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Status 0 means no failure recorded yet; ReadCatalog fills it only while it is still 0.
        /// </summary>
        private sealed class CatalogueFailure
        {
            public int Status { get; set; }
            public string Body { get; set; } = string.Empty;
        }
    }
}
