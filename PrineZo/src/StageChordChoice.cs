/*
 * Keeps one stage-wide chord mode in memory, mirrored to a small JSON file under local application
 * data and to a per-church database record. Save updates memory and the local file at once, marks
 * the choice as pending for the active tenant, and hands it to one background writer that retries
 * a failing store. Load reads the local file once, then starts a single background read, at most
 * every 15 seconds, that adopts the church's stored mode unless a local choice for that tenant is
 * still pending. Changed fires after a Save that alters the mode, or on a pool thread after a
 * database read alters it for the still-active tenant.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>Stage-wide chord choice shared by classic and split stages.</summary>
    public static class StageChordChoice
    {
        /// <summary>
        /// Normalize maps any input to one of these two values; anything other than Chords,
        /// ignoring case and surrounding spaces, becomes WithLyrics.
        /// </summary>
        public const string WithLyrics = "with-lyrics";
        public const string Chords = "chords";

        /// <summary>
        /// Guards _mode, _loaded, _dirtyTenant, _dirtyMode and _nextReadUtc; the flag fields below
        /// are switched with Interlocked instead.
        /// </summary>
        private static readonly object Gate = new();
        private static string _mode = WithLyrics;
        private static bool _loaded;
        /// <summary>
        /// Tenant id whose local choice still waits for the database, with _dirtyMode holding that
        /// choice; 0 means nothing is pending, and while it matches the tenant being read, database
        /// reads do not overwrite the local choice.
        /// </summary>
        private static int _dirtyTenant;
        private static string? _dirtyMode;
        /// <summary>
        /// Set to 1 while a background refresh runs; _refreshAgain asks the running refresh to read
        /// once more instead of starting a second one.
        /// </summary>
        private static int _refreshRunning;
        private static int _refreshAgain;
        /// <summary>
        /// _saving allows one SaveChurch run at a time; _saveWanted records a request that arrived
        /// during that run so it can be restarted on exit.
        /// </summary>
        private static int _saveWanted;
        private static int _saving;
        /// <summary>
        /// Earliest UtcNow tick count at which StartRefresh may read the database again.
        /// </summary>
        private static long _nextReadUtc;

        /// <summary>
        /// Raised outside the lock; handlers may run on a thread-pool thread when the change comes
        /// from a database read.
        /// </summary>
        public static event Action? Changed;

        public static string DefaultPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "LorleVel", "stage-chords.json");

        /// <summary>
        /// With a non-blank path, returns that file's normalized mode without touching shared state
        /// or the database; otherwise reads the default file on the first call only and returns the
        /// in-memory mode.
        /// </summary>
        public static string Load(string? path = null)
        {
            lock (Gate)
            {
                if (!string.IsNullOrWhiteSpace(path))
                    return ReadFile(path.Trim());
                if (!_loaded)
                {
                    _mode = ReadFile(DefaultPath);
                    _loaded = true;
                }
            }
            // The returned value may be older than the database; the refresh started here updates
            // _mode later and raises Changed.
            StartRefresh();
            return Current();
        }

        public static void Save(string mode, string? path = null)
        {
            string normalized = Normalize(mode);
            // An explicit path only writes that file; memory, Changed and the church record are
            // left alone.
            if (!string.IsNullOrWhiteSpace(path))
            {
                WriteFile(path.Trim(), normalized);
                return;
            }

            bool changed;
            lock (Gate)
            {
                changed = !string.Equals(_mode, normalized, StringComparison.Ordinal);
                _mode = normalized;
                _loaded = true;
                // The choice is tied to the tenant active at click time, so a later tenant switch
                // makes SaveChurch drop it rather than store it for another church.
                _dirtyTenant = ChurchTenantService.Instance.ActiveTenantId;
                _dirtyMode = normalized;
            }
            // Written before the background save, so the local file holds the choice even if the
            // database store fails.
            WriteFile(DefaultPath, normalized);
            KickSave();
            if (changed) RaiseChanged();
        }

        public static bool IsChordsOnly(string? mode)
            => string.Equals(Normalize(mode), Chords, StringComparison.Ordinal);

        /// <summary>
        /// Example: " CHORDS " becomes Chords; null, empty or "lyrics" become WithLyrics.
        /// </summary>
        public static string Normalize(string? mode)
            => string.Equals((mode ?? string.Empty).Trim(), Chords, StringComparison.OrdinalIgnoreCase)
                ? Chords
                : WithLyrics;

        private static string Current() { lock (Gate) return _mode; }

        private static void StartRefresh()
        {
            long now = DateTime.UtcNow.Ticks;
            lock (Gate)
            {
                // A call within 15 seconds of the last accepted one does nothing, so frequent Load
                // calls read the database at most that often.
                if (now < _nextReadUtc)
                    return;
                _nextReadUtc = now + TimeSpan.FromSeconds(15).Ticks;
            }
            // A refresh already running is asked to loop once more instead of a parallel read
            // being started.
            if (Interlocked.CompareExchange(ref _refreshRunning, 1, 0) != 0)
            {
                Interlocked.Exchange(ref _refreshAgain, 1);
                return;
            }
            Task.Run(Refresh);
        }

        private static void Refresh()
        {
            try
            {
                using (DatabaseUnreachable.BackgroundScope())
                {
                    do
                    {
                        // Clearing the flag before reading lets a request that arrives during
                        // ReadChurch be caught by the while test for one more pass.
                        Interlocked.Exchange(ref _refreshAgain, 0);
                        ReadChurch();
                    }
                    while (Interlocked.CompareExchange(ref _refreshAgain, 0, 1) == 1);
                }
            }
            finally
            {
                Interlocked.Exchange(ref _refreshRunning, 0);
                // Catches a request set after the loop's last check but before the running flag
                // was cleared; StartRefresh still applies its 15-second throttle.
                if (Volatile.Read(ref _refreshAgain) == 1) StartRefresh();
            }
        }

        /// <summary>
        /// When the read fails, yields no mode, or a local choice for the same tenant is pending,
        /// the background save is nudged instead.
        /// </summary>
        private static void ReadChurch()
        {
            if (!WorshipStageChordDatabase.Instance.TryReadActive(out int tenantId, out string? mode)) { KickSave(); return; }
            if (mode == null) { KickSave(); return; }
            bool changed; lock (Gate)
            {
                // A pending local choice for this tenant wins over the database value until
                // SaveChurch clears it.
                if (_dirtyTenant != 0 && _dirtyTenant == tenantId) { KickSave(); return; }
                changed = !string.Equals(_mode, mode, StringComparison.Ordinal);
                _mode = mode; _loaded = true;
            }
            // The local file and open screens follow only if the mode changed and the read tenant
            // is still the active one.
            if (!changed || ChurchTenantService.Instance.ActiveTenantId != tenantId) return;
            WriteFile(DefaultPath, mode); RaiseChanged();
        }

        /// <summary>
        /// If a save is already running, the wanted flag makes that run call KickSave again from
        /// its finally block while a choice is still pending.
        /// </summary>
        private static void KickSave()
        {
            Interlocked.Exchange(ref _saveWanted, 1);
            if (Interlocked.CompareExchange(ref _saving, 1, 0) != 0) return;
            Interlocked.Exchange(ref _saveWanted, 0);
            Task.Run(SaveChurch);
        }

        /// <summary>
        /// The pending snapshot is re-read on every attempt, so a newer click replaces an older one
        /// before it is stored.
        /// </summary>
        private static async Task SaveChurch()
        {
            bool logged = false;
            try
            {
                using (DatabaseUnreachable.BackgroundScope())
                {
                    for (int attempt = 1; attempt <= 4; attempt++)
                    {
                        int tenantId; string? mode;
                        lock (Gate) { tenantId = _dirtyTenant; mode = _dirtyMode; }
                        // Nothing pending: a database read or an earlier save already settled it.
                        if (tenantId == 0 || mode == null) return;
                        // The tenant changed since the click, so the pending choice is dropped
                        // rather than written to another church.
                        if (ChurchTenantService.Instance.ActiveTenantId != tenantId)
                        {
                            lock (Gate)
                            {
                                if (_dirtyTenant == tenantId) { _dirtyTenant = 0; _dirtyMode = null; }
                                return;
                            }
                        }
                        if (WorshipStageChordDatabase.Instance.TrySave(tenantId, mode))
                        {
                            lock (Gate)
                            {
                                // Cleared only if no newer click replaced the snapshot; otherwise
                                // the newer value is stored on the next attempt, which still
                                // counts toward the four.
                                if (_dirtyTenant == tenantId && string.Equals(_dirtyMode, mode, StringComparison.Ordinal))
                                { _dirtyTenant = 0; _dirtyMode = null; }
                            }
                            if (_dirtyTenant == 0) return;
                            continue; // a newer click arrived while this tenant was saving.
                        }
                        // After the fourth failure the pending choice is dropped so database reads
                        // can adopt the church's value again; the local file keeps the choice.
                        if (attempt == 4)
                        {
                            SimpleFileLogger.LogWarning("The stage chord choice could not be stored for the church.");
                            logged = true;
                            lock (Gate)
                            {
                                if (_dirtyTenant == tenantId && string.Equals(_dirtyMode, mode, StringComparison.Ordinal))
                                { _dirtyTenant = 0; _dirtyMode = null; }
                            }
                            return;
                        }
                        // Pauses grow with the attempt: 400 ms, then 800 ms, then 1200 ms.
                        await Task.Delay(400 * attempt).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!logged)
                    SimpleFileLogger.LogWarning(
                        $"The stage chord choice could not be stored for the church. {ex.Message}");
            }
            finally
            {
                Interlocked.Exchange(ref _saving, 0);
                // Restarts for a request that came in while this run held the _saving flag.
                if (Volatile.Read(ref _saveWanted) == 1 && _dirtyTenant != 0) KickSave();
            }
        }

        /// <summary>
        /// Handler exceptions are logged and swallowed so a failing screen cannot break Save or the
        /// background refresh.
        /// </summary>
        private static void RaiseChanged()
        {
            try { Changed?.Invoke(); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    $"The stage chord choice could not refresh an open screen. {ex.Message}");
            }
        }

        /// <summary>
        /// A missing file, a JSON null or a missing Mode property all yield WithLyrics; any read or
        /// parse error is logged and yields WithLyrics too.
        /// </summary>
        private static string ReadFile(string path)
        {
            try
            {
                if (!File.Exists(path)) return WithLyrics;
                var body = JsonSerializer.Deserialize<FileBody>(File.ReadAllText(path));
                return Normalize(body?.Mode);
            }
            catch (Exception ex)
            {
                // Unreadable local content never switches a stage screen into an exception.
                SimpleFileLogger.LogWarning($"Could not read the stage chord choice. {ex.Message}");
                return WithLyrics;
            }
        }

        private static void WriteFile(string path, string mode)
        {
            try
            {
                string? directory = Path.GetDirectoryName(path);
                // A bare file name has no directory part, so no folder is created and the file is
                // written relative to the current directory.
                if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                File.WriteAllText(path, JsonSerializer.Serialize(new FileBody { Mode = mode }));
            }
            catch (Exception ex)
            {
                // Keep the screen usable when local content is not writable.
                SimpleFileLogger.LogWarning(
                    $"Could not store the stage chord choice. {ex.Message}");
            }
        }

        /// <summary>
        /// Serialized as {"Mode":"..."}; the initializer keeps a missing property at WithLyrics.
        /// </summary>
        private sealed class FileBody { public string Mode { get; set; } = WithLyrics; }
    }
}
