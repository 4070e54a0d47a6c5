using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// The optional outreach network: one church's coverage shared with the other churches on the network
/// over HTTPS, through a LorleVel-built WordPress plugin on the network server.
///
/// The join code is typed once and the returned API key is kept under the Windows account with
/// <see cref="ProtectedData"/>; afterwards nothing has to be retyped.
///
/// It does nothing until sharing is switched on. It never blocks sending — sends queue and go when the
/// network answers.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public static class CanvassNetwork
{
    public const string DefaultServer = "https://lorlevel.org/wp-json/lorlevel/v1/network/";

    /// <summary>How many rows go in one batch.</summary>
    private const int BatchSize = 200;

    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("LorleVel-outreach-network-v1");
    private static readonly object Gate = new();
    /// <summary>
    /// One shared client is reused for every call. A 30-second timeout surfaces as an exception,
    /// which the senders treat as an outage and keep rows queued.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(30) };
    /// <summary>
    /// Stop ids are held here between a save and the posted queue step. The set drops duplicate
    /// saves of the same stop.
    /// </summary>
    private static readonly HashSet<int> PendingStops = new();
    private static readonly JsonSerializerOptions Json = new() { WriteIndented = false };

    private static Settings? _cached;
    /// <summary>
    /// 1 while a send runs, 0 otherwise. It is only changed through Interlocked.
    /// </summary>
    private static int _sending;
    private static System.Threading.Timer? _retry;

    public sealed class Settings
    {
        public bool Enabled { get; set; }
        public int ChurchId { get; set; }
        public string ChurchName { get; set; } = string.Empty;

        /// <summary>The API key, Windows-protected and base64-wrapped. Never displayed.</summary>
        public string ProtectedKey { get; set; } = string.Empty;

        /// <summary>Where the plugin is found. Blank means the LorleVel address.</summary>
        public string Server { get; set; } = string.Empty;

        public string LastSentUtc { get; set; } = string.Empty;
    }

    private static string Folder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorleVel", "network");

    private static string SettingsPath => Path.Combine(Folder, "network.json");
    private static string QueuePath => Path.Combine(Folder, "queue.json");

    /// <summary>True only when someone has switched sharing on.</summary>
    public static bool Enabled => Load().Enabled;

    /// <summary>True once this church has joined and holds a key.</summary>
    public static bool Joined => Load().ProtectedKey.Length > 0;

    /// <summary>The church name the network returned, for showing who the person belongs to.</summary>
    public static string ChurchName => Load().ChurchName;

    /// <summary>Rows waiting to go.</summary>
    public static int QueuedCount => ReadQueue().Count;

    public static string Server
    {
        get
        {
            var configured = Load().Server;
            // A blank, relative or non-HTTPS address falls back to the default, so a mistyped
            // setting never sends the key over plain HTTP.
            if (!Uri.TryCreate(configured, UriKind.Absolute, out var found) || found.Scheme != Uri.UriSchemeHttps)
                return DefaultServer;
            // The trailing slash matters because a relative path resolves against the last
            // segment. Without it, ".../network" plus "join" would give ".../join" instead of
            // ".../network/join".
            return configured.EndsWith('/') ? configured : configured + '/';
        }
    }

    public static Settings Load()
    {
        lock (Gate)
        {
            // After the first read the cached instance is returned. Changes made to the file by
            // hand are not seen until restart, and callers mutate this shared object before saving
            // it.
            if (_cached is not null) return _cached;
            try
            {
                if (File.Exists(SettingsPath))
                    return _cached = JsonSerializer.Deserialize<Settings>(File.ReadAllText(SettingsPath), Json) ?? new Settings();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Outreach network settings could not be read.", ex);
            }
            // An unreadable or missing file gives default settings, with sharing off and no key.
            return _cached = new Settings();
        }
    }

    private static bool Save(Settings settings)
    {
        lock (Gate)
        {
            try
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllText(SettingsPath, JsonSerializer.Serialize(settings, Json));
                // The cache is updated only after the write succeeds, so a failed save leaves the
                // old cached object. That object may already carry the caller's edits.
                _cached = settings;
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Outreach network settings could not be saved.", ex);
                return false;
            }
        }
    }

    /// <summary>Switches sharing on or off. Does nothing about joining or sending.</summary>
    public static bool SetEnabled(bool on)
    {
        var settings = Load();
        settings.Enabled = on;
        return Save(settings);
    }

    // ---------------------------------------------------------------- key handling

    /// <summary>Read the protected key. Empty when there is none or Windows will not give it back.</summary>
    private static string ReadKey()
    {
        var protectedKey = Load().ProtectedKey;
        if (protectedKey.Length == 0) return string.Empty;
        try
        {
            // CurrentUser scope means the key only unprotects under the Windows account that
            // joined. Elsewhere this returns empty, while Joined still reports true.
            var raw = ProtectedData.Unprotect(Convert.FromBase64String(protectedKey), Entropy, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(raw);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Outreach network key could not be read on this Windows account.", ex);
            return string.Empty;
        }
    }

    private static HttpRequestMessage Request(HttpMethod method, string path, string key)
    {
        var target = new Uri(new Uri(Server), path);
        // The server is already forced to HTTPS, but this check also covers a path that could
        // resolve to another scheme.
        if (target.Scheme != Uri.UriSchemeHttps)
            throw new InvalidOperationException("The outreach network only uses HTTPS.");
        var message = new HttpRequestMessage(method, target);
        // Join and join-code requests pass an empty key and send no Authorization header.
        if (key.Length > 0)
            message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", key);
        message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        return message;
    }

    /// <summary>The plugin's own error code, or empty when the answer is not one of ours.</summary>
    private static string ErrorCode(string body)
    {
        try
        {
            using var document = JsonDocument.Parse(body);
            return document.RootElement.TryGetProperty("code", out var code) ? code.GetString() ?? string.Empty : string.Empty;
        }
        catch (JsonException)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Any code not listed, including empty, shows the generic cannot-reach text.
    /// </summary>
    private static string Explain(string code) => code switch
    {
        "join_code_refused" => NetworkText.Get("JoinRefused"),
        "key_refused" or "key_required" => NetworkText.Get("KeyRefused"),
        "church_not_found" => NetworkText.Get("ChurchNotFound"),
        "church_paused" => NetworkText.Get("ChurchPaused"),
        "https_required" => NetworkText.Get("HttpsRequired"),
        "too_many_tries" => NetworkText.Get("TooManyTries"),
        // WordPress's own 404 — the plugin is not there (or not switched on) at this address.
        "rest_no_route" => NetworkText.Get("NetworkOff"),
        _ => NetworkText.Get("CouldNotReach"),
    };

    /// <summary>Join with a LorleVel-issued code. Only the code is sent; the returned key is kept
    /// protected on this machine. The request is not re-sent if the answer is lost.</summary>
    public static async Task<Outcome> JoinAsync(string joinCode)
    {
        var code = (joinCode ?? string.Empty).Trim();
        if (code.Length == 0)
            return new Outcome { Ok = false, Message = NetworkText.Get("JoinCodeNeeded") };

        try
        {
            var body = JsonSerializer.Serialize(new { join_code = code });
            using var request = Request(HttpMethod.Post, "join", string.Empty);
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            using var response = await Http.SendAsync(request).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                SimpleFileLogger.LogWarning($"Outreach network join was refused: HTTP {(int)response.StatusCode} {ErrorCode(text)}");
                return new Outcome { Ok = false, Message = Explain(ErrorCode(text)) };
            }

            using var doc = JsonDocument.Parse(text);
            // A missing api_key or church_id throws before any setting changes, and the catch
            // below reports it as unreachable.
            var key = doc.RootElement.GetProperty("api_key").GetString() ?? string.Empty;
            var settings = Load();
            settings.ChurchId = doc.RootElement.GetProperty("church_id").GetInt32();
            // church_name is optional; without it the joined message shows an empty name.
            settings.ChurchName = doc.RootElement.TryGetProperty("church_name", out var name)
                ? name.GetString() ?? string.Empty : string.Empty;
            // Only the protected, base64 form is stored. The plain key is never written to disk.
            settings.ProtectedKey = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(key), Entropy, DataProtectionScope.CurrentUser));
            Save(settings);
            return new Outcome { Ok = true, Message = string.Format(CultureInfo.CurrentCulture, NetworkText.Get("Joined"), settings.ChurchName) };
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Outreach network join did not finish.", ex);
            return new Outcome { Ok = false, Message = NetworkText.Get("CouldNotReach") };
        }
    }

    /// <summary>The church's details sent to LorleVel so someone can be granted a join code. No key is
    /// involved — there is none yet.</summary>
    public sealed class JoinRequest
    {
        public string Church { get; init; } = string.Empty;
        public string City { get; init; } = string.Empty;
        public string State { get; init; } = string.Empty;
        public string Contact { get; init; } = string.Empty;
        public string Role { get; init; } = string.Empty;
        public string Email { get; init; } = string.Empty;
        public string Phone { get; init; } = string.Empty;
        public string Website { get; init; } = string.Empty;
        public string Note { get; init; } = string.Empty;
        public bool Agree { get; init; }
    }

    public static async Task<Outcome> RequestJoinCodeAsync(JoinRequest form)
    {
        try
        {
            var body = JsonSerializer.Serialize(new
            {
                church = form.Church.Trim(),
                city = form.City.Trim(),
                state = form.State.Trim(),
                contact = form.Contact.Trim(),
                role = form.Role.Trim(),
                email = form.Email.Trim(),
                phone = form.Phone.Trim(),
                website = form.Website.Trim(),
                note = form.Note.Trim(),
                agree = form.Agree,
                // The language the form was filled in.
                language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
            });
            using var request = Request(HttpMethod.Post, "request", string.Empty);
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            using var response = await Http.SendAsync(request).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                var code = ErrorCode(text);
                SimpleFileLogger.LogWarning($"Outreach network join code application was refused: HTTP {(int)response.StatusCode} {code}");
                // "missing_fields" is only meaningful for this form, so it is mapped here before
                // the shared table.
                return new Outcome { Ok = false, Message = code == "missing_fields" ? NetworkText.Get("ApplyMissing") : Explain(code) };
            }
            return new Outcome { Ok = true, Message = NetworkText.Get("ApplySent") };
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Outreach network join code application did not finish.", ex);
            return new Outcome { Ok = false, Message = NetworkText.Get("CouldNotReach") };
        }
    }

    /// <summary>The result of a network call. Returned as a value, never thrown at the UI thread.</summary>
    public sealed class Outcome
    {
        public bool Ok { get; init; }
        public string Message { get; init; } = string.Empty;
    }

    /// <summary>
    /// Test the connection: join with the code if one is given, then check the key against the network.
    /// </summary>
    public static async Task<Outcome> TestAsync(string joinCode)
    {
        // A given code is joined first, and a refused join stops here. A blank code tests the key
        // already held.
        if (!string.IsNullOrWhiteSpace(joinCode))
        {
            var joined = await JoinAsync(joinCode).ConfigureAwait(false);
            if (!joined.Ok) return joined;
        }

        // The key is read after joining, so a fresh join is tested at once.
        var key = ReadKey();
        if (key.Length == 0)
            return new Outcome { Ok = false, Message = NetworkText.Get("JoinCodeNeeded") };

        try
        {
            using var request = Request(HttpMethod.Get, "ping", key);
            using var response = await Http.SendAsync(request).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                SimpleFileLogger.LogWarning($"Outreach network test was refused: HTTP {(int)response.StatusCode} {ErrorCode(text)}");
                return new Outcome { Ok = false, Message = Explain(ErrorCode(text)) };
            }

            using var doc = JsonDocument.Parse(text);
            var name = doc.RootElement.TryGetProperty("church_name", out var churchName) ? churchName.GetString() ?? string.Empty : string.Empty;
            return new Outcome { Ok = true, Message = string.Format(CultureInfo.CurrentCulture, NetworkText.Get("TestOk"), name) };
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Outreach network test did not finish.", ex);
            return new Outcome { Ok = false, Message = NetworkText.Get("CouldNotReach") };
        }
    }

    // ---------------------------------------------------------------- queueing and sending

    /// <summary>Queues the stop's coverage and sends when it can. Never blocks and never throws at the
    /// caller.</summary>
    public static void AfterSave(int stopId)
    {
        // Ids of zero or below, and saves while sharing is off, are ignored and never queued.
        if (stopId <= 0 || !Enabled) return;
        lock (Gate) { PendingStops.Add(stopId); }

        // Hop onto the UI thread only to read the database; the send itself is background.
        var ui = System.Threading.SynchronizationContext.Current;
        // With no SynchronizationContext the post is skipped. The stop then waits in PendingStops
        // until a later save posts or SendAllNowAsync collects it.
        ui?.Post(
            _ =>
            {
                QueuePendingAndSend();
            }, null);
    }

    private static void QueuePendingAndSend()
    {
        int[] stops;
        // The set is snapshotted and cleared under the lock. A stop saved while the database is
        // being read waits for the next pass instead of being lost.
        lock (Gate) { stops = PendingStops.ToArray(); PendingStops.Clear(); }

        var rows = new List<CanvassNetworkRow>();
        foreach (var stopId in stops)
            rows.AddRange(CanvassDatabase.Instance.ListNetworkCoverage(stopId));

        Enqueue(rows);
        _ = SendQueuedAsync();
    }

    /// <summary>"Send all": queues every finished stop so far, sends, and says how it went. Used for the
    /// first backfill and for "send everything I have never sent".</summary>
    public static async Task<Outcome> SendAllNowAsync()
    {
        if (!Enabled)
            return new Outcome { Ok = false, Message = NetworkText.Get("SharingOff") };

        // Pending stops are folded in first. The full list below then replaces them by StopId, so
        // nothing is queued twice.
        QueuePendingAndSendNoSend();   // anything still waiting from a save

        // Then every finished stop's coverage, not just the ones touched this run.
        Enqueue(CanvassDatabase.Instance.ListNetworkCoverage());
        return await SendQueuedAsync().ConfigureAwait(false);
    }

    private static void QueuePendingAndSendNoSend()
    {
        int[] stops;
        lock (Gate) { stops = PendingStops.ToArray(); PendingStops.Clear(); }
        var rows = new List<CanvassNetworkRow>();
        foreach (var stopId in stops)
            rows.AddRange(CanvassDatabase.Instance.ListNetworkCoverage(stopId));
        Enqueue(rows);
    }

    private static List<CanvassNetworkRow> ReadQueue()
    {
        lock (Gate)
        {
            try
            {
                if (File.Exists(QueuePath))
                    return JsonSerializer.Deserialize<List<CanvassNetworkRow>>(File.ReadAllText(QueuePath), Json) ?? new List<CanvassNetworkRow>();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Outreach network queue could not be read.", ex);
            }
            return new List<CanvassNetworkRow>();
        }
    }

    private static void WriteQueue(List<CanvassNetworkRow> rows)
    {
        lock (Gate)
        {
            try
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllText(QueuePath, JsonSerializer.Serialize(rows, Json));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Outreach network queue could not be saved.", ex);
            }
        }
    }

    /// <summary>Merge rows into the queue. A stop's newer row replaces its earlier row.</summary>
    private static void Enqueue(IEnumerable<CanvassNetworkRow> rows)
    {
        // ReadQueue and WriteQueue take the same lock. Monitor locks are reentrant, so holding
        // Gate here keeps read, merge and write as one step.
        lock (Gate)
        {
            var queue = ReadQueue();
            foreach (var row in rows)
            {
                // Rows are merged by StopId, so a stop appears at most once. Within one call, the
                // last row for a stop wins.
                queue.RemoveAll(r => r.StopId == row.StopId);
                queue.Add(row);
            }
            WriteQueue(queue);
        }
    }

    /// <summary>Send everything queued. Serialised: only one send runs at a time, so two triggers never
    /// double-send. An outage leaves the queue untouched and retries later.</summary>
    public static async Task<Outcome> SendQueuedAsync()
    {
        if (!Enabled)
            return new Outcome { Ok = false, Message = NetworkText.Get("SharingOff") };

        var key = ReadKey();
        if (key.Length == 0)
            return new Outcome { Ok = false, Message = NetworkText.Get("JoinCodeNeeded") };

        // Only the caller that flips the flag from 0 to 1 sends. Others return Ok, because the
        // running loop re-reads the file and picks up their rows.
        if (Interlocked.Exchange(ref _sending, 1) == 1)
            // Another send is already running. Not an error — it will pick this queue up.
            return new Outcome { Ok = true, Message = NetworkText.Get("AlreadySending") };

        var sent = 0;
        try
        {
            while (true)
            {
                // The queue is re-read on every pass, so rows enqueued during a send go out in the
                // same run. For example, 450 rows go as batches of 200, 200 and 50.
                var queue = ReadQueue();
                if (queue.Count == 0) break;

                var batch = queue.Take(BatchSize).ToList();
                using (var request = Request(HttpMethod.Post, "coverage", key))
                {
                    var body = JsonSerializer.Serialize(new { coverage = batch }, Json);
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    using var response = await Http.SendAsync(request).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        var failed = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        SimpleFileLogger.LogWarning($"Outreach network coverage was not accepted: HTTP {(int)response.StatusCode} {ErrorCode(failed)}. It stays queued.");
                        // A refused batch keeps the whole queue, including the rows after it, and
                        // schedules one retry.
                        RetryLater();
                        return new Outcome { Ok = false, Message = Explain(ErrorCode(failed)) };
                    }
                }

                // Remove what was sent, matching rows by their whole content so a row replaced
                // in the meantime stays queued.
                lock (Gate)
                {
                    var current = ReadQueue();
                    // A row is only removed when its serialized content still matches what was
                    // sent. If a stop was re-queued with newer coverage while the batch was in
                    // flight, its replacement stays queued for the next pass.
                    current.RemoveAll(r => batch.Any(b => b.StopId == r.StopId && ReferenceEqualsRow(b, r)));
                    WriteQueue(current);
                    // If the shortened queue did not reach the file, stop this run instead of
                    // posting the same batch again straight away.
                    if (ReadQueue().Count != current.Count)
                        throw new IOException("Outreach network queue could not be saved after a send.");
                }
                sent += batch.Count;
            }

            var settings = Load();
            // The round-trip "o" format is culture-independent, so it reads back the same on any
            // machine.
            settings.LastSentUtc = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            Save(settings);
            return new Outcome { Ok = true, Message = string.Format(CultureInfo.CurrentCulture, NetworkText.Get("Sent"), sent) };
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Outreach network send did not finish. Homes stay queued.", ex);
            RetryLater();
            return new Outcome { Ok = false, Message = NetworkText.Get("Queued") };
        }
        finally
        {
            // The flag is cleared in finally, so a failed or thrown send never leaves sending
            // blocked for good.
            Interlocked.Exchange(ref _sending, 0);
        }
    }

    /// <summary>Try again in 15 minutes without a timer firing while nothing is wrong: each failure
    /// replaces the previous attempt rather than stacking.</summary>
    private static void RetryLater()
    {
        lock (Gate)
        {
            _retry?.Dispose();
            // The infinite period makes the timer fire once. Another failure schedules again
            // through RetryLater, and disposing the old timer keeps at most one pending.
            _retry = new System.Threading.Timer(_ => _ = SendQueuedAsync(), null, TimeSpan.FromMinutes(15), System.Threading.Timeout.InfiniteTimeSpan);
        }
    }

    private static bool ReferenceEqualsRow(CanvassNetworkRow a, CanvassNetworkRow b)
        => JsonSerializer.Serialize(a, Json) == JsonSerializer.Serialize(b, Json);

    // ---------------------------------------------------------------- community map

    public sealed class Place
    {
        public double Latitude { get; init; }
        public double Longitude { get; init; }
        public double[]? Box { get; init; }
        public string Label { get; init; } = string.Empty;
    }

    /// <summary>Find a place by name through the plugin. Never throws at the UI thread.</summary>
    public static async Task<(Place? place, string error)> GeocodeAsync(string query)
    {
        var q = (query ?? string.Empty).Trim();
        if (q.Length == 0) return (null, NetworkText.Get("SearchEmpty"));
        // The query is capped at 200 characters before escaping.
        if (q.Length > 200) q = q[..200];

        var key = ReadKey();
        if (key.Length == 0) return (null, NetworkText.Get("JoinCodeNeeded"));

        try
        {
            using var request = Request(HttpMethod.Get, "geocode?q=" + Uri.EscapeDataString(q), key);
            using var response = await Http.SendAsync(request).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                var code = ErrorCode(text);
                SimpleFileLogger.LogWarning($"Network map place search was refused: HTTP {(int)response.StatusCode} {code}");
                // A 429 with "busy" means try again shortly. "busy" or "unavailable" without 429
                // is shown as the search being unavailable.
                if (response.StatusCode == (HttpStatusCode)429 && code == "busy")
                    return (null, NetworkText.Get("SearchBusy"));
                if (code == "busy" || code == "unavailable")
                    return (null, NetworkText.Get("SearchUnavailable"));
                // For "rest_forbidden" or an unknown answer, say only that place names are not available.
                return (null, code.Length > 0 && code != "rest_forbidden" ? Explain(code) : NetworkText.Get("SearchUnavailable"));
            }

            using var doc = JsonDocument.Parse(text);
            var root = doc.RootElement;
            // A missing "found", or any value other than true, counts as no match.
            if (!root.TryGetProperty("found", out var found) || found.ValueKind != JsonValueKind.True)
                return (null, NetworkText.Get("SearchNotFound"));

            var lat = root.GetProperty("lat").GetDouble();
            var lng = root.GetProperty("lng").GetDouble();
            double[]? box = null;
            // The box is kept only when it has exactly four numbers; otherwise the place has no
            // box.
            if (root.TryGetProperty("bbox", out var b) && b.ValueKind == JsonValueKind.Array && b.GetArrayLength() == 4)
                box = b.EnumerateArray().Select(e => e.GetDouble()).ToArray();
            // The label falls back to the typed query when the answer gives none.
            var label = root.TryGetProperty("label", out var l) ? (l.GetString() ?? q) : q;
            return (new Place { Latitude = lat, Longitude = lng, Label = label, Box = box }, string.Empty);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Network map place search did not finish.", ex);
            return (null, NetworkText.Get("SearchUnavailable"));
        }
    }

    /// <summary>The community map read through the plugin. Returns the map plus an empty error, or a null
    /// map and the text to show.</summary>
    public static async Task<(CanvassNetworkMap? map, string error)> ReadMapAsync()
    {
        var key = ReadKey();
        if (key.Length == 0)
            return (null, NetworkText.Get("JoinCodeNeeded"));

        try
        {
            using var request = Request(HttpMethod.Get, "map", key);
            using var response = await Http.SendAsync(request).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                SimpleFileLogger.LogWarning($"Outreach network map was refused: HTTP {(int)response.StatusCode} {ErrorCode(text)}");
                return (null, Explain(ErrorCode(text)));
            }
            // A JSON null body gives an empty map rather than an error.
            return (JsonSerializer.Deserialize<CanvassNetworkMap>(text, Json) ?? new CanvassNetworkMap(), string.Empty);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Outreach network map could not be read.", ex);
            return (null, NetworkText.Get("CouldNotReach"));
        }
    }
}
