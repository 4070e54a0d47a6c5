using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Rules for song arrangements: the Default arrangement, the upload limit,
/// tempo, and the file types an upload accepts.
/// </summary>
public static class SongArrangementRules
{
    public const string DefaultName = "Default";

    /// <summary>The largest arrangement file, 12 MB.</summary>
    public const int MaxFileBytes = 12582912;

    /// <summary>Beats per minute to a stored tempo of at most 300, or null when it is not positive.</summary>
    public static int? TempoOrNull(decimal beats)
    {
        if (beats <= 0) return null;

        // The cast truncates toward zero, so 120.9 is stored as 120, and a value between 0 and 1
        // becomes 0.
        var truncated = (int)beats;
        return truncated > 300 ? 300 : truncated;
    }

    /// <summary>
    /// One Default arrangement for every song that has a key and no arrangement
    /// yet, carrying the song's key.
    /// </summary>
    public static List<SongArrangement> MissingDefaults(IEnumerable<WorshipSong> songs, IEnumerable<SongArrangement> existing)
    {
        var missing = new List<SongArrangement>();
        if (songs == null) return missing;

        var covered = new HashSet<int>();
        if (existing != null)
        {
            foreach (var arrangement in existing)
            {
                // Any arrangement counts as covering its song, not only one named Default.
                if (arrangement.SongId > 0) covered.Add(arrangement.SongId);
            }
        }

        foreach (var song in songs)
        {
            var key = (song.SongKey ?? string.Empty).Trim();
            // Songs with no key or no valid id get no default.
            if (song.SongId <= 0 || key.Length == 0 || covered.Contains(song.SongId)) continue;

            missing.Add(new SongArrangement
            {
                SongId = song.SongId,
                Name = DefaultName,
                SongKey = key
            });
        }

        return missing;
    }

    /// <summary>The file types an arrangement upload accepts.</summary>
    public static bool AllowedFile(string fileName)
    {
        // Case and spaces are normalised first, so " Chart.PDF " is accepted.
        var name = (fileName ?? string.Empty).Trim().ToLowerInvariant();

        return name.EndsWith(".pdf", StringComparison.Ordinal) ||
               name.EndsWith(".png", StringComparison.Ordinal) ||
               name.EndsWith(".jpg", StringComparison.Ordinal) ||
               name.EndsWith(".jpeg", StringComparison.Ordinal) ||
               name.EndsWith(".gif", StringComparison.Ordinal) ||
               name.EndsWith(".webp", StringComparison.Ordinal) ||
               name.EndsWith(".mp3", StringComparison.Ordinal);
    }
}

/// <summary>The dialog's answer: <see cref="Existing"/> is the song the church already has.</summary>
public sealed class SongCcliEditorResult
{
    private SongCcliEditorResult(SongCcliEditorOutcome outcome, WorshipSong existing)
    {
        Outcome = outcome;
        Existing = existing;
    }

    public SongCcliEditorOutcome Outcome { get; }

    public WorshipSong Existing { get; }

    /// <summary>
    /// Existing may be null for a plain save.
    /// </summary>
    public static SongCcliEditorResult Save(WorshipSong existing = null)
    {
        return new SongCcliEditorResult(SongCcliEditorOutcome.Save, existing);
    }

    public static SongCcliEditorResult WithoutNumber()
    {
        return new SongCcliEditorResult(SongCcliEditorOutcome.SaveWithoutNumber, null);
    }

    public static SongCcliEditorResult Show(WorshipSong existing)
    {
        return new SongCcliEditorResult(SongCcliEditorOutcome.ShowExisting, existing);
    }

    public static SongCcliEditorResult Failed()
    {
        return new SongCcliEditorResult(SongCcliEditorOutcome.RestoreFailed, null);
    }

    public static SongCcliEditorResult Stopped()
    {
        return new SongCcliEditorResult(SongCcliEditorOutcome.Stop, null);
    }
}
