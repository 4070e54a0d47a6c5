using System.Net;
using System.Net.Http;
using System.Text;

namespace PrineZo;

/// <summary>What one Granola note says: enough to file it and to seed a spoken recap.</summary>
public sealed class GranolaFiledNote
{
    public string Id { get; init; } = string.Empty;
    public string WebUrl { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    public string MeetingName { get; init; } = string.Empty;
    public DateTime DocumentDate { get; init; }
    public string Summary { get; init; } = string.Empty;
    public string Attendees { get; init; } = string.Empty;
    public string Author { get; init; } = string.Empty;
    public string Transcript { get; init; } = string.Empty;
}

/// <summary>The Granola API client. Granola is a note taker whose finished notes can be read over a
/// public API; the API key is sent as a Bearer token.</summary>
public static class GranolaClient
{
    private const string BaseUrl = "https://public-api.granola.ai/v1";

    // One connection for every call, with a timeout. Usage-limit hits retry after the asked-for wait and give
    // up quietly with [Unavailable] rather than leaving the caller waiting on the wire.
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(20) };

    /// <summary>Can the key reach Granola at all.</summary>
    public static async Task<GranolaCallKind> TestAsync(string apiKey)
    {
        // Asking for a single note is the cheapest call that still proves the key is accepted.
        var (kind, _) = await GetAsync(apiKey, "/notes?page_size=1").ConfigureAwait(false);
        return kind;
    }

    /// <summary>The notes made in the last thirty days, optionally only those inside the folder named in
    /// the settings; that folder is looked up by name first.</summary>
    public static async Task<(GranolaCallKind Kind, List<GranolaNoteListItem> Notes, bool FolderNotFound)>
        ListRecentAsync(string apiKey, string folderName)
    {
        var notes = new List<GranolaNoteListItem>();
        // A null or blank folder name means no folder filter at all.
        var wanted = (folderName ?? string.Empty).Trim();
        var folderId = string.Empty;
        if (wanted.Length > 0)
        {
            var (kind, id) = await FindFolderAsync(apiKey, wanted).ConfigureAwait(false);
            if (kind != GranolaCallKind.Ok)
            {
                // The folder lookup failed or did not finish, so no list is returned; returning
                // every note would wrongly ignore the folder filter.
                return (kind, notes, false);
            }

            if (id.Length == 0)
            {
                // The call itself succeeded but there is no such folder. The FolderNotFound flag
                // lets the caller tell this apart from a folder that simply has no notes.
                return (GranolaCallKind.Ok, notes, true);
            }

            folderId = id;
        }

        // The date is formatted with the invariant culture so the query reads, for example,
        // 2024-05-01 on any machine.
        var createdAfter = DateTime.UtcNow.AddDays(-30).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        var cursor = string.Empty;
        for (var page = 0; page < 50; page++)
        {
            var call = new StringBuilder("/notes?page_size=30&created_after=");
            call.Append(Uri.EscapeDataString(createdAfter));
            if (folderId.Length > 0)
            {
                call.Append("&folder_id=").Append(Uri.EscapeDataString(folderId));
            }

            if (cursor.Length > 0)
            {
                call.Append("&cursor=").Append(Uri.EscapeDataString(cursor));
            }

            var (kind, json) = await GetAsync(apiKey, call.ToString()).ConfigureAwait(false);
            if (kind != GranolaCallKind.Ok)
            {
                // When any page fails, all notes gathered so far are dropped, so a partial list is
                // never returned as Ok.
                return (kind, new List<GranolaNoteListItem>(), false);
            }

            var current = GranolaNotes.ReadList(json, out var next, out var more);
            notes.AddRange(current);
            // Paging stops when there are no more pages, when there is no next cursor, or when the
            // same cursor comes back again. The last case protects against a server that would
            // otherwise loop forever.
            if (!more || next.Length == 0 || next == cursor)
            {
                return (GranolaCallKind.Ok, notes, false);
            }

            cursor = next;
        }

        // Fifty pages of notes is more than any real week holds, so more waiting behind the cursor means
        // the call above is not reaching the end of the shortlist. Returning what it saw would file a
        // partial set while the screen says the week had been read.
        return (GranolaCallKind.Incomplete, new List<GranolaNoteListItem>(), false);
    }

    /// <summary>The full note, its summary first; the transcript too when asked and there is one.</summary>
    public static async Task<(GranolaCallKind Kind, GranolaFiledNote? Note)>
        ReadNoteAsync(string apiKey, string noteId, bool includeTranscript)
    {
        var id = noteId ?? string.Empty;
        var path = "/notes/" + Uri.EscapeDataString(id);
        if (includeTranscript)
        {
            // The transcript is asked for inline first; if it comes back empty, it is paged
            // separately below.
            path += "?include=transcript";
        }

        var (kind, json) = await GetAsync(apiKey, path).ConfigureAwait(false);

        // When the call with the transcript included fails, the note is asked for again without it:
        // without the transcript the note still says what was decided.
        if (kind != GranolaCallKind.Ok && includeTranscript)
        {
            (kind, json) = await GetAsync(apiKey, "/notes/" + Uri.EscapeDataString(id)).ConfigureAwait(false);
        }

        if (kind != GranolaCallKind.Ok)
        {
            return (kind, null);
        }

        var note = GranolaNotes.ReadNote(json);
        if (note is null)
        {
            // A successful response that cannot be parsed is reported as Unavailable rather than
            // Ok.
            return (GranolaCallKind.Unavailable, null);
        }

        // Granola can hold the recap before it has written the transcript down. If we had to ask for
        // the transcript separately, a failed or still-empty read must not look like a finished
        // filing: the caller has to retry when the transcript is ready.
        if (includeTranscript && note.Transcript.Length == 0)
        {
            var (transcriptReady, transcript) = await ReadTranscriptAsync(apiKey, note.Id).ConfigureAwait(false);
            if (!transcriptReady)
            {
                return (GranolaCallKind.Incomplete, null);
            }

            // An empty transcript that was read in full is still treated as finished. The note is
            // rebuilt because its properties are init-only.
            if (transcript.Length > 0)
            {
                note = new GranolaFiledNote
                {
                    Id = note.Id,
                    WebUrl = note.WebUrl,
                    Title = note.Title,
                    MeetingName = note.MeetingName,
                    DocumentDate = note.DocumentDate,
                    Summary = note.Summary,
                    Attendees = note.Attendees,
                    Author = note.Author,
                    Transcript = transcript,
                };
            }
        }

        return (GranolaCallKind.Ok, note);
    }

    /// <summary>The folder whose name matches; an empty id means no folder of that name exists.</summary>
    private static async Task<(GranolaCallKind Kind, string Id)> FindFolderAsync(string apiKey, string folderName)
    {
        var cursor = string.Empty;
        // 20 pages of 30 folders each means at most 600 folders are searched; the first match by
        // name wins.
        for (var page = 0; page < 20; page++)
        {
            var call = "/folders?page_size=30";
            if (cursor.Length > 0)
            {
                call += "&cursor=" + Uri.EscapeDataString(cursor);
            }

            var (kind, json) = await GetAsync(apiKey, call).ConfigureAwait(false);
            if (kind != GranolaCallKind.Ok)
            {
                return (kind, string.Empty);
            }

            var matches = GranolaNotes.MatchingFolders(json, folderName, out var next, out var more);
            if (matches.Count > 0)
            {
                return (GranolaCallKind.Ok, matches[0]);
            }

            if (!more || next.Length == 0 || next == cursor)
            {
                return (GranolaCallKind.Ok, string.Empty);
            }

            cursor = next;
        }

        // The shortlist did not run out inside the page budget, so its absence of the folder is
        // only "not in the first N-hundred", never "there is no such folder".
        return (GranolaCallKind.Incomplete, string.Empty);
    }

    /// <summary>Every page of a note's transcript, joined in the order the pages came back.</summary>
    private static async Task<(bool Ready, string Text)> ReadTranscriptAsync(string apiKey, string noteId)
    {
        var text = new StringBuilder();
        var cursor = string.Empty;
        // At most 200 pages of 100 entries each are read. Any failed page loses all the text read
        // so far.
        for (var page = 0; page < 200; page++)
        {
            var call = "/notes/" + Uri.EscapeDataString(noteId) + "/transcript?page_size=100";
            if (cursor.Length > 0)
            {
                call += "&cursor=" + Uri.EscapeDataString(cursor);
            }

            var (kind, json) = await GetAsync(apiKey, call).ConfigureAwait(false);
            if (kind != GranolaCallKind.Ok)
            {
                return (false, string.Empty);
            }

            var current = GranolaNotes.ReadTranscriptPage(json, out var next, out var more);
            if (current.Length > 0)
            {
                if (text.Length > 0)
                {
                    // Pages are joined with a line break only between non-empty pages, so there is
                    // never a leading break.
                    text.AppendLine();
                }

                text.Append(current);
            }

            if (!more || next.Length == 0 || next == cursor)
            {
                return (true, text.ToString());
            }

            cursor = next;
        }

        // Two hundred pages is a far longer recording than this shop makes; anything beyond gets asked for again.
        return (false, string.Empty);
    }

    private static async Task<(GranolaCallKind Kind, string Json)> GetAsync(string apiKey, string path)
    {
        // A blank key is rejected before any request goes out.
        if (string.IsNullOrWhiteSpace(apiKey))
        {
            return (GranolaCallKind.BadKey, string.Empty);
        }

        const int limitRetries = 3;
        // Up to 4 attempts in total, but only 429 responses are retried. Every other outcome
        // returns right away.
        for (var attempt = 0; attempt <= limitRetries; attempt++)
        {
            try
            {
                // The request is rebuilt on each attempt because an HttpRequestMessage cannot be
                // sent twice.
                using var request = new HttpRequestMessage(HttpMethod.Get, BaseUrl + path);
                // The key is trimmed here, so stray spaces from the settings do not break
                // authorization.
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + apiKey.Trim());
                request.Headers.TryAddWithoutValidation("Accept", "application/json");
                using var response = await Http.SendAsync(request).ConfigureAwait(false);
                if (response.StatusCode == (HttpStatusCode)429)
                {
                    if (attempt >= limitRetries)
                    {
                        return (GranolaCallKind.Unavailable, string.Empty);
                    }

                    await Task.Delay(RetryDelay(response, attempt)).ConfigureAwait(false);
                    continue;
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return (GranolaCallKind.BadKey, string.Empty);
                }

                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // The body is read before the status is checked but is discarded on failure.
                if (!response.IsSuccessStatusCode)
                {
                    return (GranolaCallKind.Unavailable, string.Empty);
                }

                return (GranolaCallKind.Ok, json);
            }
            catch (Exception ex)
            {
                // Network errors and timeouts are logged and then reported as Unavailable; they
                // are never retried.
                SimpleFileLogger.LogError("Granola could not be reached.", ex);
                return (GranolaCallKind.Unavailable, string.Empty);
            }
        }

        return (GranolaCallKind.Unavailable, string.Empty);
    }

    /// <summary>How long to wait before trying again: the usage-limit response may say when to retry
    /// (a Retry-After delay or date, capped at twenty seconds); without one, back off a little longer each try.</summary>
    public static TimeSpan RetryDelay(HttpResponseMessage? response, int attempt)
    {
        var asked = TimeSpan.Zero;
        // A zero or negative Retry-After delta is ignored, and the date form is tried instead.
        if (response?.Headers.RetryAfter?.Delta is { } delta && delta > TimeSpan.Zero)
        {
            asked = delta;
        }
        else if (response?.Headers.RetryAfter?.Date is { } at)
        {
            var until = at - DateTimeOffset.UtcNow;
            if (until > TimeSpan.Zero)
            {
                asked = until;
            }
        }

        if (asked > TimeSpan.Zero)
        {
            return asked > TimeSpan.FromSeconds(20) ? TimeSpan.FromSeconds(20) : asked;
        }

        // With no usable Retry-After header, the wait doubles each attempt: 1, 2, 4 and then 8
        // seconds. Attempts above 3 stay at 8.
        return TimeSpan.FromSeconds(1 << Math.Clamp(attempt, 0, 3));
    }
}

/// <summary>One meeting that was written down - what the list shows for it.</summary>
public sealed class GranolaNoteListItem
{
    public string Id { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    public string Owner { get; init; } = string.Empty;
    public DateTime CreatedLocal { get; init; }
}
