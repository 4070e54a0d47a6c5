/*
 * Holds the planner's saved settings and its memory between runs, each stored as indented JSON in
 * the local data directory unless another path is given. Load falls back to a fresh default object
 * when the file is missing, reads as null, or fails with an IO, JSON or access error, and it
 * refills collections that the JSON set to null. Save creates the folder first and lets its errors
 * reach the caller. WorshipDecks carries the paths of the decks found for one date, and reports
 * whether all three are set and when the newest of them was last written.
 */
using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Settings for the weekly worship planner.
/// </summary>
public sealed class WorshipPlannerSettings
{
    /// <summary>
    /// NormalizeDeckOrder appends any of these kinds that the saved list lacks, in this order.
    /// </summary>
    public static IReadOnlyList<string> DefaultDeckOrder { get; } = ["announcements", "prayer", "speaker"];

    public bool SaturdayAtSix { get; set; }

    /// <summary>A services list without the given service and without blanks or repeats.
    /// <paramref name="fallbackWhenEmpty"/> is used when nothing else is left.</summary>
    public static List<string> Without(IEnumerable<string>? names, string? remove, string? fallbackWhenEmpty)
    {
        // A null remove becomes empty, which matches no kept name because only non-empty names are
        // kept.
        string removed = (remove ?? string.Empty).Trim();

        var kept = new List<string>();

        if (names != null)
        {
            foreach (string? raw in names)
            {
                string name = (raw ?? string.Empty).Trim();

                // The comparison ignores case, so the first spelling seen is kept. For example,
                // names "Main", " main ", "" and "Youth" with remove "youth" give just "Main": the
                // second trims to a repeat, the blank is dropped and the last is the removed one.
                if (name.Length > 0
                    && !string.Equals(name, removed, StringComparison.OrdinalIgnoreCase)
                    && !kept.Contains(name, StringComparer.OrdinalIgnoreCase))
                {
                    kept.Add(name);
                }
            }
        }

        string fallback = (fallbackWhenEmpty ?? string.Empty).Trim();

        // The fallback is added only when nothing survives the filter, so a list that still has a
        // service never gains it.
        if (kept.Count == 0 && fallback.Length > 0)
        {
            kept.Add(fallback);
        }

        return kept;
    }

    public string LibraryFolder { get; set; } = string.Empty;

    public string EasyWorshipLibraryFolder { get; set; } = string.Empty;

    public string OutputFolder { get; set; } = string.Empty;

    // When the playlist is made each week: Saturday at 18:00.
    public int BuildDay { get; set; } = 6;
    /// <summary>
    /// Counted in minutes from midnight, so 18:00 is stored as 18 × 60 = 1080.
    /// </summary>
    public int BuildMinute { get; set; } = (int)new TimeSpan(18, 0, 0).TotalMinutes;

    public List<string> Services { get; set; } = [];

    public string ShareKind { get; set; } = string.Empty;

    public string SermonNotify { get; set; } = string.Empty;
    public string PlanEmail { get; set; } = string.Empty;
    public List<WorshipTypeText> Types { get; set; } = [];

    public int VideoUploadCapMb { get; set; } = 500;

    public int ShareId { get; set; }
    public bool UploadVideosWithPackage { get; set; }

    public int ItemSchema { get; set; }

    public List<string> MainItemKinds { get; set; } = [];

    public List<GeneratedDeckDefinition> GeneratedDecks { get; set; } = [];

    public Dictionary<string, List<WorshipTemplateLine>> ServiceTemplates { get; set; } = [];

    // announcements, prayer, speaker — in the order the decks are wanted.
    public List<string> DeckOrder { get; set; } = [];

    /// <summary>Keeps only those three, in the requested order, and puts any the list left out at the end — a
    /// saved list from before the order was editable then builds rather than losing a deck.</summary>
    public static List<string> NormalizeDeckOrder(IEnumerable<string>? saved)
    {
        var result = new List<string>();

        if (saved != null)
        {
            foreach (string entry in saved)
            {
                // Entries are normalised before the check, so different spellings of one kind
                // count once. Entries that normalise to speaker, announcements, speaker give
                // speaker, announcements, then prayer appended from the default order.
                string kind = WorshipItemKinds.Normalize(entry);

                if ((kind == "announcements" || kind == "prayer" || kind == "speaker")
                    && !result.Contains(kind, StringComparer.Ordinal))
                {
                    result.Add(kind);
                }
            }
        }

        foreach (string kind in DefaultDeckOrder)
        {
            if (!result.Contains(kind, StringComparer.Ordinal))
            {
                result.Add(kind);
            }
        }

        return result;
    }

    // Where a new item goes: the spot the worship leader picked, or the end of the list when there is no valid pick.
    public static int InsertSlot(int requested, int count)
        => requested >= 0 && requested <= count ? requested : count;

    public static WorshipPlannerSettings Load(string? path = null)
    {
        string target = path ?? DefaultPath();

        try
        {
            // A missing file yields defaults without creating the file.
            if (!File.Exists(target))
            {
                return new WorshipPlannerSettings();
            }

            // A file holding the JSON literal null deserialises to null, which the next check
            // turns into defaults.
            WorshipPlannerSettings? settings = JsonSerializer.Deserialize<WorshipPlannerSettings>(File.ReadAllText(target));

            if (settings == null)
            {
                return new WorshipPlannerSettings();
            }

            // JSON can set a list to null explicitly and override the initialisers, so these
            // restore empty collections that callers can iterate.
            settings.Services ??= [];
            settings.Types ??= [];
            settings.DeckOrder ??= [];
            settings.MainItemKinds ??= [];
            settings.GeneratedDecks ??= [];
            settings.ServiceTemplates ??= [];

            return settings;
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            return new WorshipPlannerSettings();
        }
    }

    public void Save(string? path = null)
    {
        string target = path ?? DefaultPath();
        // For a bare file name this is empty, and the write then lands relative to the current
        // directory.
        string? folder = Path.GetDirectoryName(target);

        if (!string.IsNullOrWhiteSpace(folder))
        {
            Directory.CreateDirectory(folder);
        }

        // Unlike Load, Save catches nothing, so a write failure reaches the caller.
        File.WriteAllText(target, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
    }

    public static string DefaultPath()
        => Path.Combine(LocalDatabaseSettings.DataDirectory, "worship-planner.json");
}

/// <summary>
/// Small memory the planner keeps between runs.
/// </summary>
public sealed class WorshipPlaylistMemory
{
    public Dictionary<string, string> Playlists { get; set; } = [];
    public DateTime? LastSaturdayLocal { get; set; }
    public DateTime? LastBuildLocal { get; set; }
    public string FolderId { get; set; } = string.Empty;

    public static WorshipPlaylistMemory Load(string? path = null)
    {
        string target = path ?? DefaultPath();

        try
        {
            if (!File.Exists(target))
            {
                return new WorshipPlaylistMemory();
            }

            WorshipPlaylistMemory? memory = JsonSerializer.Deserialize<WorshipPlaylistMemory>(File.ReadAllText(target));

            if (memory == null)
            {
                return new WorshipPlaylistMemory();
            }

            // Only Playlists needs refilling, because the other members are strings or nullable
            // dates.
            memory.Playlists ??= [];

            return memory;
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            return new WorshipPlaylistMemory();
        }
    }

    public void Save(string? path = null)
    {
        string target = path ?? DefaultPath();
        string? folder = Path.GetDirectoryName(target);

        if (!string.IsNullOrWhiteSpace(folder))
        {
            Directory.CreateDirectory(folder);
        }

        File.WriteAllText(target, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
    }

    public static string DefaultPath()
        => Path.Combine(LocalDatabaseSettings.DataDirectory, "worship-playlist.json");
}

/// <summary>The three service decks found for a given date.</summary>
public sealed class WorshipDecks
{
    public string Announcements { get; set; } = string.Empty;
    public string Prayer { get; set; } = string.Empty;
    public string Sermon { get; set; } = string.Empty;
    public string SermonPdf { get; set; } = string.Empty;

    /// <summary>
    /// Only checks that the three paths are non-empty, not that the files exist, and SermonPdf
    /// plays no part.
    /// </summary>
    public bool AllReady => Announcements.Length > 0 && Prayer.Length > 0 && Sermon.Length > 0;

    public DateTime? NewestWriteLocal
    {
        get
        {
            DateTime? newest = null;

            // Empty or missing paths are skipped, so the result is null when none of the three
            // exists. File.GetLastWriteTime gives local time, which matches the property's name.
            foreach (string path in new[] { Announcements, Prayer, Sermon })
            {
                if (path.Length == 0 || !File.Exists(path))
                {
                    continue;
                }

                DateTime write = File.GetLastWriteTime(path);

                if (!newest.HasValue || write > newest.Value)
                {
                    newest = write;
                }
            }

            return newest;
        }
    }
}
