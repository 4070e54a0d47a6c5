/*
 * Stores slide look defaults, song credit styling and the per-church credit display choice in one
 * per-user JSON file, and keeps that display choice in step with a church's SQL copy. Every file
 * access is done under FileGate, and each save reads, changes and rewrites the whole file, so keys
 * set by other save methods survive. The display choice is also cached per tenant under
 * DisplayGate. SaveDisplay marks it pending and starts a background SQL writer, while LoadDisplay
 * starts a background reader that pulls the church's copy into the cache and the file. Interlocked
 * flags let only one of each worker run at a time, and a request that arrives during a run makes
 * that worker run again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo;

public static class WorshipSlideDefaults
{
    static readonly JsonSerializerOptions Json = new()
    {
        WriteIndented = true
    };
    /// <summary>
    /// Display choice per tenant id; it is only read or written while DisplayGate is held.
    /// </summary>
    static readonly Dictionary<int, SongCreditDisplay> DisplayByTenant = [];
    static readonly object DisplayGate = new();
    /// <summary>
    /// Serializes every read and write of the JSON file in this process, so two updates cannot
    /// interleave and drop each other's keys.
    /// </summary>
    static readonly object FileGate = new();
    /// <summary>
    /// Tenant whose display choice still has to reach SQL; 0 means nothing is pending, so tenant 0
    /// can never be queued.
    /// </summary>
    static int _dirtyTenant;
    static SongCreditDisplay? _dirtyDisplay;
    /// <summary>
    /// These four ints are 0/1 flags, changed only through Interlocked or Volatile; "wanted" and
    /// "again" record requests that arrive while a worker runs.
    /// </summary>
    static int _displaySaving;
    static int _saveWanted;
    static int _refreshRunning;
    static int _refreshAgain;

    sealed class FileDto
    {
        public string Song { get; set; } = string.Empty;
        public string Scripture { get; set; } = string.Empty;
        public string License { get; set; } = string.Empty;
        public string CreditFont { get; set; } = string.Empty;
        public double CreditPoints { get; set; }
        public string CreditColor { get; set; } = string.Empty;
        public int? CreditBold { get; set; }
        public int? CreditOutline { get; set; }
        public int? CreditShadow { get; set; }
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public bool? CreditSongNumber { get; set; }
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public bool? CreditDetail { get; set; }
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public bool? CreditEveryCard { get; set; }
        /// <summary>
        /// Church that last wrote the three display keys above; a file owned by another church
        /// yields the default display for the active one.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? CreditTenant { get; set; }
    }

    /// <summary>
    /// Per-user path under local application data; every method falls back to it when given a blank
    /// path.
    /// </summary>
    public static string DefaultPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "LorleVel", "worship-slide-defaults.json");

    public static (WorshipSlideLook Song, WorshipSlideLook Scripture) Load(string? path = null)
    {
        string file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();
        // The lock covers the whole try, so a concurrent UpdateFile cannot rewrite the file midway
        // through this read.
        lock (FileGate)
        try
        {
            if (!File.Exists(file))
                return (new WorshipSlideLook(), new WorshipSlideLook());
            var data = JsonSerializer.Deserialize<FileDto>(File.ReadAllText(file));
            return (WorshipSlideLook.Parse(data?.Song), WorshipSlideLook.Parse(data?.Scripture));
        }
        catch (Exception ex) when (ex is IOException
            or UnauthorizedAccessException or JsonException)
        {
            SimpleFileLogger.LogWarning("The slide defaults could not be read. " + ex.Message);
            return (new WorshipSlideLook(), new WorshipSlideLook());
        }
    }

    public static bool Save(WorshipSlideLook song, WorshipSlideLook scripture, string? path = null)
    {
        string file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();
        // Only the two look keys change; the credit and display keys already in the file are
        // written back as they were.
        return UpdateFile(file, saved =>
        {
            saved.Song = (song ?? new WorshipSlideLook()).ToJson();
            saved.Scripture = (scripture ?? new WorshipSlideLook()).ToJson();
        });
    }

    public static SongCreditStyle LoadCredit(string? path = null)
    {
        string file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();
        var data = ReadFileLocked(file);
        // Any style flag other than 0 or 1, missing ones included, comes back as -1: a stored
        // CreditBold of null or 2 gives Bold = -1, while 1 stays 1.
        var style = new SongCreditStyle
        {
            License = data.License ?? string.Empty,
            FontFamily = data.CreditFont ?? string.Empty,
            Points = data.CreditPoints,
            Color = data.CreditColor ?? string.Empty,
            Bold = data.CreditBold is 0 or 1 ? data.CreditBold.Value : -1,
            Outline = data.CreditOutline is 0 or 1 ? data.CreditOutline.Value : -1,
            Shadow = data.CreditShadow is 0 or 1 ? data.CreditShadow.Value : -1
        };
        return style;
    }

    public static bool SaveCredit(SongCreditStyle style, string? path = null)
    {
        string file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();
        var credit = style ?? new SongCreditStyle();
        return UpdateFile(file, saved =>
        {
            saved.License = credit.License ?? string.Empty;
            saved.CreditFont = credit.FontFamily ?? string.Empty;
            saved.CreditPoints = credit.Points;
            saved.CreditColor = credit.Color ?? string.Empty;
            // The reverse mapping: -1 or any other value outside 0 and 1 is stored as null, which
            // LoadCredit reads back as -1.
            saved.CreditBold = credit.Bold is 0 or 1 ? credit.Bold : null;
            saved.CreditOutline = credit.Outline is 0 or 1 ? credit.Outline : null;
            saved.CreditShadow = credit.Shadow is 0 or 1 ? credit.Shadow : null;
        });
    }

    /// <summary>The credit line choice (scripture number, source detail, and whether it shows on every
    /// card). Tenant-scoped like every other worship setting; stored in the same per-user file, under
    /// its own keys so older copies of it keep working.</summary>
    public static event Action? DisplayChanged;

    public static SongCreditDisplay LoadDisplay(string? path = null)
    {
        // An explicit path reads that file directly, with no tenant check, no cache and no SQL
        // refresh.
        if (!string.IsNullOrWhiteSpace(path))
            return DisplayFrom(ReadFileLocked(path.Trim()));

        int tenant = ChurchTenantService.Instance.ActiveTenantId;
        lock (DisplayGate)
        {
            // A cache hit returns without starting a refresh, so SQL is only consulted on a
            // tenant's first load.
            if (DisplayByTenant.TryGetValue(tenant, out var cached) && cached != null)
                return cached;
        }

        var local = DisplayForTenant(ReadFileLocked(DefaultPath), tenant);
        lock (DisplayGate)
        {
            // Only an empty slot is filled, because a SaveDisplay or refresh that ran during the
            // file read holds the newer value.
            if (!DisplayByTenant.ContainsKey(tenant))
                DisplayByTenant[tenant] = local;
        }
        StartChurchRefresh();
        // Reads back from the cache, so a value stored by another thread in the meantime is what
        // the caller gets.
        return CachedDisplay(tenant);
    }

    /// <summary>Reads one church's saved credit display.</summary>
    public static SongCreditDisplay LoadDisplay(string path, int tenantId) =>
        DisplayForTenant(ReadFileLocked(path), tenantId);

    public static SongCreditDisplay CachedDisplay(int tenantId)
    {
        lock (DisplayGate)
            return DisplayByTenant.TryGetValue(tenantId, out var display) && display != null
                ? display
                : SongCreditDisplay.Today;
    }

    public static void RememberDisplay(int tenantId, SongCreditDisplay display)
    {
        lock (DisplayGate)
            DisplayByTenant[tenantId] = display ?? SongCreditDisplay.Today;
    }

    /// <summary>A pending local choice has not reached SQL yet, so an old refresh cannot replace it.</summary>
    public static bool KeepLocalDisplay(int activeTenant, int pendingTenant, bool pending) =>
        pending && pendingTenant == activeTenant;

    /// <summary>Saves the credit line choice. The local file and cache change at once;
    /// the church's SQL copy follows quietly in the background.</summary>
    public static bool SaveDisplay(
        SongCreditDisplay display, string? path = null, int? tenantId = null)
    {
        var chosen = display ?? SongCreditDisplay.Today;
        string file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();
        // Only a save to the default file joins the cache and SQL sync; with an explicit path the
        // tenant is 0 unless one is passed.
        bool database = string.IsNullOrWhiteSpace(path);
        int tenant = tenantId ?? (database
            ? ChurchTenantService.Instance.ActiveTenantId
            : 0);
        bool saved = UpdateFile(file, saved =>
        {
            saved.CreditSongNumber = chosen.IncludeSongNumber;
            saved.CreditDetail = chosen.IncludeDetail;
            saved.CreditEveryCard = chosen.EveryCard;
            // With tenant 0, any CreditTenant already in the file is left as it was.
            if (tenant > 0) saved.CreditTenant = tenant;
        });
        if (!database) return saved;

        // The cache and the pending marker change together under the lock, so the writer always
        // sees a matching pair; a newer save replaces an older pending one.
        lock (DisplayGate)
        {
            DisplayByTenant[tenant] = chosen;
            _dirtyTenant = tenant;
            _dirtyDisplay = chosen;
        }
        KickChurchSave();
        return saved;
    }

    static SongCreditDisplay DisplayFrom(FileDto saved) =>
        SongCreditDisplay.FromFlags(
            saved.CreditSongNumber, saved.CreditDetail, saved.CreditEveryCard);

    /// <summary>
    /// For example, if the file holds CreditTenant 3 and tenant 5 is active, tenant 5 gets
    /// SongCreditDisplay.Today; a file with no CreditTenant counts as any tenant's.
    /// </summary>
    static SongCreditDisplay DisplayForTenant(FileDto saved, int tenantId) =>
        saved.CreditTenant is int owner && owner != tenantId
            ? SongCreditDisplay.Today
            : DisplayFrom(saved);

    static void StartChurchRefresh()
    {
        // Only the caller that flips the flag from 0 to 1 starts a worker; any other caller sets
        // _refreshAgain so the running worker makes one more pass.
        if (Interlocked.CompareExchange(ref _refreshRunning, 1, 0) != 0)
        {
            Interlocked.Exchange(ref _refreshAgain, 1);
            return;
        }
        Task.Run(RefreshChurchDisplay);
    }

    static void RefreshChurchDisplay()
    {
        try
        {
            using var _ = DatabaseUnreachable.BackgroundScope();
            do
            {
                // The flag is cleared before each pass, so a request made during the pass sets it
                // again and the while condition runs another pass.
                Interlocked.Exchange(ref _refreshAgain, 0);
                RefreshActiveChurch();
            } while (Interlocked.CompareExchange(ref _refreshAgain, 0, 1) == 1);
        }
        finally
        {
            Interlocked.Exchange(ref _refreshRunning, 0);
            // A request can land after the loop's last check but before _refreshRunning is
            // cleared; this check restarts the worker so that request is not lost.
            if (Volatile.Read(ref _refreshAgain) == 1)
                StartChurchRefresh();
        }
    }

    static void RefreshActiveChurch()
    {
        // When SQL cannot be read, or holds no choice, a save is kicked so that any pending local
        // choice gets pushed.
        if (!WorshipCreditDisplayDatabase.Instance.TryReadActive(out int tenant, out var latest))
        {
            KickChurchSave();
            return;
        }
        if (latest == null)
        {
            KickChurchSave();
            return;
        }
        bool pending;
        int pendingTenant;
        bool changed;
        lock (DisplayGate)
        {
            pending = _dirtyTenant != 0;
            pendingTenant = _dirtyTenant;
            // A local choice for this tenant that has not yet reached SQL outranks the value just
            // read, which may be older.
            if (KeepLocalDisplay(tenant, pendingTenant, pending))
            {
                KickChurchSave();
                return;
            }
            // The comparison is made before the cache is overwritten, so the file write and the
            // event below happen only on a real change.
            changed = !CachedDisplayUnlocked(tenant).Same(latest);
            DisplayByTenant[tenant] = latest;
        }
        // The cache keeps the value for its tenant, but the shared file and open screens only
        // follow the church that is still active.
        if (ChurchTenantService.Instance.ActiveTenantId != tenant) return;
        if (!changed) return;

        // Only the credit display keys follow; saved colors and title-card look stay untouched.
        var applied = latest;
        UpdateFile(DefaultPath, saved =>
        {
            saved.CreditSongNumber = applied.IncludeSongNumber;
            saved.CreditDetail = applied.IncludeDetail;
            saved.CreditEveryCard = applied.EveryCard;
            saved.CreditTenant = tenant;
        });
        // Handlers run on the background refresh thread; an exception is logged so it cannot end
        // the refresh loop.
        try { DisplayChanged?.Invoke(); }
        catch (Exception ex) { SimpleFileLogger.LogWarning("The credit display could not refresh an open screen. " + ex.Message); }
    }

    static SongCreditDisplay CachedDisplayUnlocked(int tenantId) =>
        DisplayByTenant.TryGetValue(tenantId, out var display) && display != null
            ? display
            : SongCreditDisplay.Today;

    static void KickChurchSave()
    {
        // Set before the check, so a worker that is already running sees the request in its
        // finally block.
        Interlocked.Exchange(ref _saveWanted, 1);
        if (Interlocked.CompareExchange(ref _displaySaving, 1, 0) != 0)
            return;
        Interlocked.Exchange(ref _saveWanted, 0);
        Task.Run(SaveChurchDisplay);
    }

    static void SaveChurchDisplay()
    {
        bool failed = false;
        try
        {
            using var _ = DatabaseUnreachable.BackgroundScope();
            for (;;)
            {
                int tenant;
                SongCreditDisplay? display;
                lock (DisplayGate)
                {
                    tenant = _dirtyTenant;
                    display = _dirtyDisplay;
                }
                if (tenant == 0) break;
                if (display == null)
                    return;
                // The database call runs outside DisplayGate, so SaveDisplay can queue a newer
                // choice in the meantime.
                bool written = WorshipCreditDisplayDatabase.Instance.TrySave(tenant, display);
                lock (DisplayGate)
                {
                    // Pending state is cleared only if the value just written is still the pending
                    // one; a newer choice stays queued, and the loop writes it next.
                    if (written && _dirtyTenant == tenant
                        && display.Same(_dirtyDisplay))
                    {
                        _dirtyTenant = 0;
                        _dirtyDisplay = null;
                    }
                }
                if (_dirtyTenant == 0)
                    return;
                if (!written)
                {
                    failed = true;
                    break;
                }
            }
        }
        finally
        {
            Interlocked.Exchange(ref _displaySaving, 0);
            bool pending = Volatile.Read(ref _dirtyTenant) != 0;
            bool wanted = Volatile.Read(ref _saveWanted) == 1;
            // After a success, leftover work restarts the worker. After a failure, it restarts
            // only if a new request came in, so an unreachable database does not cause an endless
            // retry loop.
            if (pending && (!failed || wanted))
                KickChurchSave();
        }
    }

    static FileDto ReadFileLocked(string file)
    {
        lock (FileGate)
            return ReadFile(file);
    }

    static bool UpdateFile(string file, Action<FileDto> change)
    {
        lock (FileGate)
        {
            // A missing or unreadable file comes back as an empty FileDto, so the written file
            // then holds only the keys this change sets.
            var saved = ReadFile(file);
            change(saved);
            return WriteFile(file, saved);
        }
    }

    static FileDto ReadFile(string file)
    {
        try
        {
            return File.Exists(file)
                ? JsonSerializer.Deserialize<FileDto>(File.ReadAllText(file)) ?? new FileDto()
                : new FileDto();
        }
        catch (Exception ex) when (ex is IOException
            or UnauthorizedAccessException or JsonException)
        {
            SimpleFileLogger.LogWarning("The slide defaults could not be read. " + ex.Message);
            return new FileDto();
        }
    }

    static bool WriteFile(string file, FileDto saved)
    {
        try
        {
            string dir = Path.GetDirectoryName(file)!;
            // The folder is created first, in case it does not exist yet; a failed write is logged
            // and reported as false.
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(file, JsonSerializer.Serialize(saved, Json));
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("The slide defaults could not be saved. " + ex.Message);
            return false;
        }
    }
}
