using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo;

// SongSelect lyric harvesting: the records a lyric request passes through and the queue that
// asks SongSelect for one song at a time, remembering each song's verdict.
public sealed class SongSelectLyricRequest
{
    /// <summary>
    /// Positive ids only; Enqueue and NeedsLyrics reject zero and below.
    /// </summary>
    public int SongId { get; init; }
    public string CcliNumber { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
}

// One song's verdict, kept so the queue never asks it again and so a failure can be retried
// later. `FailedUtc` is null when the song was saved or skipped.
public sealed class SongSelectLyricAttempt
{
    public int SongId { get; init; }
    public SongSelectLyricFetchResult Result { get; init; }
    public DateTime? FailedUtc { get; init; }
}

// What a read of a SongSelect song page returned: the lyric text, the download link and the
// song's details.
public sealed class SongSelectLyricRead
{
    // SongSelect is not signed in.
    [JsonPropertyName("signIn")] public bool SignIn { get; set; }
    // The page showed a `Lyrics` tab.
    [JsonPropertyName("hasTab")] public bool HasLyricsTab { get; set; }
    public bool FileArrived { get; set; }
    public bool NumberDisagrees { get; set; }
    [JsonPropertyName("text")] public string Text { get; set; } = string.Empty;
    [JsonPropertyName("href")] public string Href { get; set; } = string.Empty;
    [JsonPropertyName("authors")] public string Authors { get; set; } = string.Empty;
    [JsonPropertyName("songNumber")] public string SongNumber { get; set; } = string.Empty;
    [JsonPropertyName("key")] public string Key { get; set; } = string.Empty;
    [JsonPropertyName("copyright")] public string Copyright { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string DownloadState { get; set; } = string.Empty;
}

public sealed class SongSelectLyricQueue
{
    // True when a library song genuinely needs SongSelect lyrics: it has an id and a CCLI number,
    // no worship slide, no lyrics of its own and none saved. A song without a CCLI number has
    // nothing to match the search against, so it is never queued at all.
    public static bool NeedsLyrics(int songId, string? ccliNumber, bool hasSlide, bool hasLibraryLyrics, bool hasSavedLyrics)
        => songId > 0 && !string.IsNullOrWhiteSpace(ccliNumber) && !hasSlide && !hasLibraryLyrics && !hasSavedLyrics;

    public static bool NeedsLyrics(int songId, string? ccliNumber, bool hasSlide, string? libraryLyrics, string savedLyrics)
        => NeedsLyrics(songId, ccliNumber, hasSlide, WorshipSongContent.HasUsableLyrics(libraryLyrics), SongSelectLyrics.CountsAsSaved(savedLyrics));

    // Decides what a read page means. `scriptSaysSignIn` is the click script's own verdict and
    // wins over the page.
    public static SongSelectLyricFetchResult Decide(string lyricRegion, SongSelectPageProbe page, bool scriptSaysSignIn = false)
    {
        // Sign-in is checked before content so a login page's text is never saved as lyrics.
        if (scriptSaysSignIn || SongSelectLyrics.IsSignIn(page)) return SongSelectLyricFetchResult.SignIn;
        // Text that Accept reduces to nothing counts as Empty, which Complete records as a failure
        // with a time.
        if (SongSelectLyrics.Accept(lyricRegion).Length <= 0) return SongSelectLyricFetchResult.Empty;
        return SongSelectLyricFetchResult.Saved;
    }

    readonly List<SongSelectLyricRequest> _pending = new();
    readonly Dictionary<int, SongSelectLyricAttempt> _attempts = new();
    SongSelectLyricRequest? _current;

    // Set when SongSelect is not signed in: every later song waits rather than being attempted
    // and failing. Sign-in needs a person, never a retry.
    public bool IsPaused { get; private set; }

    public int? CurrentSongId => _current?.SongId;
    /// <summary>
    /// A fresh copy on each read, so callers cannot alter the queue through it.
    /// </summary>
    public IReadOnlyList<int> PendingSongIds { get { var result = new List<int>(_pending.Count); foreach (var item in _pending) result.Add(item.SongId); return result; } }

    // Adds songs that still need a verdict. Songs without an id or CCLI number, songs already
    // tried — whatever happened to them — and songs already waiting are skipped, so nothing is
    // ever asked twice concurrently.
    public int Enqueue(IEnumerable<SongSelectLyricRequest> songs)
    {
        if (songs == null) return 0;
        var added = 0;
        foreach (var song in songs)
        {
            if (song.SongId <= 0 || string.IsNullOrWhiteSpace(song.CcliNumber)) continue;
            // A song with any recorded verdict, failures included, stays out until AllowRetry
            // forgets it.
            if (_attempts.ContainsKey(song.SongId) || IsQueued(song.SongId)) continue;
            _pending.Add(song);
            added++;
        }
        return added;
    }

    public SongSelectLyricRequest? TryStartNext()
    {
        // One song at a time: nothing starts while one is current, while paused, or when nothing
        // waits.
        if (IsPaused || _current != null || _pending.Count == 0) return null;
        var next = _pending[0];
        _pending.RemoveAt(0);
        _current = next;
        return next;
    }

    /// <summary>
    /// A songId that is not current still gets its verdict recorded, but does not clear the current
    /// song.
    /// </summary>
    public void Complete(int songId, SongSelectLyricFetchResult result, DateTime utcNow)
    {
        var current = _current;
        if (current != null && current.SongId == songId) _current = null;
        if (result == SongSelectLyricFetchResult.SignIn || result == SongSelectLyricFetchResult.Browser)
        {
            // Not this song's fault: put it back at the front; a sign-in failure also pauses the queue.
            if (current != null && current.SongId == songId) _pending.Insert(0, current);
            if (result == SongSelectLyricFetchResult.SignIn) IsPaused = true;
            return;
        }
        // Saved and Skipped keep no failure time; every other result is timestamped with utcNow
        // for a later retry decision.
        _attempts[songId] = new SongSelectLyricAttempt
        {
            SongId = songId,
            Result = result,
            FailedUtc = result == SongSelectLyricFetchResult.Saved || result == SongSelectLyricFetchResult.Skipped ? null : utcNow
        };
    }

    /// <summary>
    /// Resume only lifts the pause; the caller still has to call TryStartNext.
    /// </summary>
    public void Resume() => IsPaused = false;

    // Forgets a song's verdict so it can be queued again.
    public void AllowRetry(int songId) => _attempts.Remove(songId);
    public bool WasTried(int songId) => _attempts.ContainsKey(songId);
    public DateTime? LastFailedUtc(int songId) => _attempts.TryGetValue(songId, out var attempt) ? attempt.FailedUtc : null;

    bool IsQueued(int songId)
    {
        if (_current != null && _current.SongId == songId) return true;
        foreach (var entry in _pending) if (entry.SongId == songId) return true;
        return false;
    }
}
