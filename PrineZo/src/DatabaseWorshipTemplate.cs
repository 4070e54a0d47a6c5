using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MySqlConnector;

namespace PrineZo;

/// <summary>Both bulletins for one church, read back from the church database. <see cref="Reached"/>
/// is false when the server could not be asked at all, which is not the same answer as asking and
/// learning that the church has no row.</summary>
public sealed class WorshipTemplateBook
{
    public static WorshipTemplateBook Unreached()
    {
        // Reached is false, with no church row and empty collections. The services comparer
        // matches ReadBook's.
        return new WorshipTemplateBook(false, false,
            new List<BulletinTemplateItem>(), new Dictionary<string, List<WorshipTemplateLine>>(StringComparer.OrdinalIgnoreCase));
    }

    public WorshipTemplateBook(bool reached, bool churchRowExists,
        List<BulletinTemplateItem> church, Dictionary<string, List<WorshipTemplateLine>> services)
    {
        Reached = reached;
        ChurchRowExists = churchRowExists;
        // Null arguments become empty collections. A services dictionary that is passed in keeps
        // whatever comparer it was built with.
        Church = church ?? new List<BulletinTemplateItem>();
        Services = services ?? new Dictionary<string, List<WorshipTemplateLine>>(StringComparer.OrdinalIgnoreCase);
    }

    public bool Reached { get; }
    public bool ChurchRowExists { get; }
    public List<BulletinTemplateItem> Church { get; }
    public Dictionary<string, List<WorshipTemplateLine>> Services { get; }
}

/// <summary>
/// The bulletin order list and the run-of-show template live in the church database.
/// Local copies are uploaded only where the church has no row yet.
/// </summary>
public sealed class WorshipServiceTemplateDatabase : PrineZoDatabase
{
    /// <summary>
    /// service_name '' is the church bulletin order. Every other name is one service's run-of-show.
    /// The unique key allows one row per name per tenant.
    /// </summary>
    public const string CreateSql = @"CREATE TABLE IF NOT EXISTS worship_service_templates (
            template_id INT NOT NULL AUTO_INCREMENT,
            tenant_id INT NOT NULL,
            service_name VARCHAR(120) NOT NULL DEFAULT '',
            body MEDIUMTEXT NOT NULL,
            updated_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
            PRIMARY KEY (template_id),
            UNIQUE KEY worship_service_template_slot (tenant_id, service_name)
        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

    /// <summary>Copies a church's file order into a church that has none. Fills only a row that is
    /// absent, so two products starting together cannot write over each other or over a list that
    /// is already there.</summary>
    public const string InsertIfMissingSql = @"INSERT INTO worship_service_templates (tenant_id, service_name, body, updated_at)
            SELECT @tenant, @name, @body, @updated FROM DUAL
            WHERE NOT EXISTS (
                SELECT 1 FROM worship_service_templates existing
                WHERE existing.tenant_id = @tenant AND existing.service_name = @name
            )";

    /// <summary>
    /// Upsert on (tenant_id, service_name): a save replaces that slot's body and stamp, whatever it
    /// held.
    /// </summary>
    public const string SaveSlotSql = @"INSERT INTO worship_service_templates (tenant_id, service_name, body, updated_at)
            VALUES (@tenant, @name, @body, @updated)
            ON DUPLICATE KEY UPDATE body = VALUES(body), updated_at = VALUES(updated_at)";

    /// <summary>The connect and command timeout for this table, in seconds.</summary>
    public const uint ShortConnectSeconds = 5;

    private readonly object _gate = new();
    private readonly Dictionary<int, WorshipTemplateBook> _cache = new();
    // Invalidations are counted, not flagged. A read may remember only what was asked for after
    // the last invalidation, so a stale read finishing after a save cannot replace it.
    private int _generation;
    // 0 idle, 1 refreshing, 2 refreshing with another refresh requested. At most one task drains
    // the queue at a time so a second save's re-read is not lost.
    private int _refreshState;

    private static readonly WorshipServiceTemplateDatabase InstanceValue = new();
    public static WorshipServiceTemplateDatabase Instance => InstanceValue;

    /// <summary>
    /// Raised the moment fresh rows go into the cache. Raised on whatever thread read the
    /// database; a listener marshals.
    /// </summary>
    public event Action? Refreshed;

    /// <summary>Adds the service-template table to a connection the caller already holds.</summary>
    public void EnsureOn(MySqlConnection connection)
    {
        if (connection == null) return;
        using var cmd = new MySqlCommand(CreateSql, connection);
        TryEnsureTable(cmd);
    }

    public Task<WorshipTemplateBook> LoadAsync()
    {
        var tenantId = TenantId();
        // A cache hit returns an already completed task without touching the server. A miss runs a
        // forced load, which skips the cache check.
        if (TryCache(tenantId, out var cached) && cached != null) return Task.FromResult(cached);
        return Task.Run(() =>
        {
            using var _ = DatabaseUnreachable.BackgroundScope();
            return Load(true);
        });
    }

    public Task<WorshipTemplateSaveResult> SaveChurchAsync(IReadOnlyList<BulletinTemplateItem> items)
    {
        return Task.Run(() =>
        {
            using var _ = DatabaseUnreachable.BackgroundScope();
            return SaveChurch(items);
        });
    }

    public Task<WorshipTemplateSaveResult> SaveServiceAsync(string serviceName, IReadOnlyList<WorshipTemplateLine> lines)
    {
        return Task.Run(() =>
        {
            using var _ = DatabaseUnreachable.BackgroundScope();
            return SaveService(serviceName, lines);
        });
    }

    /// <summary>Blocking on purpose: callers need the answer before they go on. The cache is
    /// consulted first unless <paramref name="force"/> is set, and a hit skips the wait.</summary>
    public WorshipTemplateBook Load(bool force = false)
    {
        var tenantId = TenantId();
        if (!force && TryCache(tenantId, out var cached) && cached != null) return cached;

        int generation;
        // Taken before connecting. If a save invalidates while this read runs, Remember discards
        // the result.
        lock (_gate) generation = _generation;

        if (!ConnectShort())
        {
            SimpleFileLogger.LogWarning("The church database could not be reached, so the service template was not loaded.");
            // Unreached books are never cached, so the next call asks the server again.
            return WorshipTemplateBook.Unreached();
        }

        try
        {
            EnsureOn(MelronorConnection!);
            var book = ReadBook(tenantId);
            // Plan sees which slots the server already holds, so local copies only go into slots
            // that are missing.
            var upload = WorshipServiceTemplateRules.Plan(book.ChurchRowExists, book.Services.Keys.ToList(),
                ReadLocalChurch(tenantId), ReadLocalServices());
            InsertMissing(tenantId, upload);

            // Read again after the inserts. Another product may have filled a slot first, and its
            // row stands, so the book must show what the server holds.
            var reread = ReadBook(tenantId);
            var result = new WorshipTemplateBook(true, reread.ChurchRowExists, reread.Church, reread.Services);
            Remember(tenantId, result, generation);
            return result;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the worship service templates.", ex);
            // Any failure while reading or uploading gives Unreached, never a partial book.
            return WorshipTemplateBook.Unreached();
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    public WorshipTemplateSaveResult SaveChurch(IReadOnlyList<BulletinTemplateItem> items)
    {
        var tenantId = TenantId();
        var kept = WorshipServiceTemplateRules.KeptChurchItems(items);
        // The empty service name is the church slot.
        var saved = SaveSlot(tenantId, "", WorshipServiceTemplateRules.ChurchJson(kept));
        // Unreachable and Failed pass through unchanged. The cache and the local file are then
        // left as they were.
        if (saved != WorshipTemplateSaveResult.Saved) return saved;

        // Invalidated after the database save and before the local write. Bumping the generation
        // discards any book a load read before this save.
        Invalidate(tenantId);
        try
        {
            new BulletinTemplateStore(WorshipServiceTemplateRules.ChurchOrderPath(tenantId)).Save(
                new BulletinServiceTemplate { Items = kept });
        }
        catch (Exception ex)
        {
            // A local file failure does not change the result, because the database row is already
            // saved.
            SimpleFileLogger.LogError("The church template was saved in the database. The local order file was not updated.", ex);
        }
        // Re-reads so the cache and the Refreshed listeners get the saved rows.
        RefreshSoon();
        return WorshipTemplateSaveResult.Saved;
    }

    public WorshipTemplateSaveResult SaveService(string? serviceName, IReadOnlyList<WorshipTemplateLine> lines)
    {
        var name = WorshipServiceTemplateRules.StoredServiceName(serviceName);
        // A blank name would land in the church slot, since ReadBook treats a blank name as the
        // church row. It fails without contacting the server.
        if (name.Length == 0) return WorshipTemplateSaveResult.Failed;

        var tenantId = TenantId();
        var kept = WorshipServiceTemplateRules.KeptServiceLines(lines);
        var saved = SaveSlot(tenantId, name, WorshipServiceTemplateRules.ServiceJson(kept));
        if (saved != WorshipTemplateSaveResult.Saved) return saved;

        Invalidate(tenantId);
        try
        {
            var settings = WorshipPlannerSettings.Load();
            settings.ServiceTemplates ??= new Dictionary<string, List<WorshipTemplateLine>>();
            // Tidies under the stored key's spelling, which may differ in case from the editor's.
            var existing = name;
            foreach (var key in settings.ServiceTemplates.Keys)
            {
                if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase)) { existing = key; break; }
            }
            // Writing under the found key keeps the settings from holding both "Sunday" and
            // "sunday".
            settings.ServiceTemplates[existing] = kept;
            settings.Save();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The service template was saved in the database. worship-planner.json was not updated.", ex);
        }
        RefreshSoon();
        return WorshipTemplateSaveResult.Saved;
    }

    /// <summary>The run-of-show list the song list loads, from the church's own service
    /// templates rather than from whichever ones this product's files happen to hold.</summary>
    public List<WorshipTemplateLine> LinesForSongList()
    {
        var tenantId = TenantId();
        if (TryCache(tenantId, out var cached) && cached != null && cached.Reached)
        {
            // Every service's lines are joined into one list, service by service.
            return Flatten(cached.Services.Values);
        }

        // Nothing cached from the server: falls back to the local service templates.
        return Flatten(ReadLocalServices().Values);
    }

    /// <summary>
    /// Pulls the rows again. A request made while a pull is running is queued, and the running
    /// pull reads once more when it finishes.
    /// </summary>
    public void RefreshSoon()
    {
        lock (_gate)
        {
            // 1 becomes 2 to record a pending request, and 2 stays 2. Any number of requests made
            // during one pull collapse into one more read.
            if (_refreshState == 1) { _refreshState = 2; return; }
            if (_refreshState == 2) return;
            _refreshState = 1;
        }
        // A task starts only on the move from 0 to 1, so only one loop ever runs.
        Task.Run(RefreshLoop);
    }

    private void RefreshLoop()
    {
        try
        {
            while (true)
            {
                // Load catches its own errors and returns Unreached. The loop normally ends
                // through the state check below.
                using (DatabaseUnreachable.BackgroundScope()) Load(true);
                lock (_gate)
                {
                    // One more read covers every request queued during the previous read.
                    if (_refreshState == 2) { _refreshState = 1; continue; }
                    _refreshState = 0;
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            // A refresh that died must not leave _refreshState stuck at "draining", which would
            // make this product skip every later refresh.
            SimpleFileLogger.LogError("Could not refresh the worship service templates.", ex);
            lock (_gate) _refreshState = 0;
        }
    }

    private WorshipTemplateSaveResult SaveSlot(int tenantId, string serviceName, string body)
    {
        if (!ConnectShort())
        {
            SimpleFileLogger.LogWarning("The church database could not be reached, so the service template was not saved.");
            return WorshipTemplateSaveResult.Unreachable;
        }

        try
        {
            EnsureOn(MelronorConnection!);
            using var cmd = new MySqlCommand(SaveSlotSql, MelronorConnection!);
            cmd.Parameters.AddWithValue("@tenant", tenantId);
            cmd.Parameters.AddWithValue("@name", serviceName);
            cmd.Parameters.AddWithValue("@body", body ?? string.Empty);
            // Local time, the same clock InsertOne uses for updated_at.
            cmd.Parameters.AddWithValue("@updated", DateTime.Now);
            cmd.ExecuteNonQuery();
            return WorshipTemplateSaveResult.Saved;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not save a worship service template.", ex);
            return WorshipTemplateSaveResult.Failed;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    private WorshipTemplateBook ReadBook(int tenantId)
    {
        var churchFound = false;
        var church = new List<BulletinTemplateItem>();
        var services = new Dictionary<string, List<WorshipTemplateLine>>(StringComparer.OrdinalIgnoreCase);

        using var cmd = new MySqlCommand(
            "SELECT service_name, body FROM worship_service_templates WHERE tenant_id = @tenant", MelronorConnection!);
        cmd.Parameters.AddWithValue("@tenant", tenantId);
        using var reader = cmd.ExecuteReader();
        while (reader.Read())
        {
            var name = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
            var body = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
            // A blank or whitespace name is the church row.
            if (name.Trim().Length == 0)
            {
                churchFound = true;
                church = WorshipServiceTemplateRules.ReadChurch(body);
                continue;
            }
            // Names are trimmed, and the dictionary ignores case. Rows whose names differ only by
            // spaces or case fold into one key, and the row read last wins.
            services[name.Trim()] = WorshipServiceTemplateRules.ReadService(body);
        }
        return new WorshipTemplateBook(true, churchFound, church, services);
    }

    private void InsertMissing(int tenantId, WorshipTemplateUpload upload)
    {
        // Plan leaves Church null when the church row already exists or nothing should be copied.
        if (upload.Church != null)
        {
            InsertOne(tenantId, "", WorshipServiceTemplateRules.ChurchJson(upload.Church));
        }
        foreach (var pair in upload.Services)
        {
            // Stored under the same spelling SaveService would use, so it fills the slot a later
            // save will target.
            InsertOne(tenantId, WorshipServiceTemplateRules.StoredServiceName(pair.Key), WorshipServiceTemplateRules.ServiceJson(pair.Value));
        }
    }

    private void InsertOne(int tenantId, string serviceName, string body)
    {
        try
        {
            using var cmd = new MySqlCommand(InsertIfMissingSql, MelronorConnection!);
            cmd.Parameters.AddWithValue("@tenant", tenantId);
            cmd.Parameters.AddWithValue("@name", serviceName);
            cmd.Parameters.AddWithValue("@body", body ?? string.Empty);
            cmd.Parameters.AddWithValue("@updated", DateTime.Now);
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            // The row that is there stands, and that is what is wanted.
            SimpleFileLogger.LogError("Could not copy a local service template into the church database. The stored row was left as it was.", ex);
        }
    }

    private static List<BulletinTemplateItem> ReadLocalChurch(int tenantId)
    {
        try
        {
            return new BulletinTemplateStore(WorshipServiceTemplateRules.ChurchOrderPath(tenantId)).Load().Items;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the local church service template.", ex);
            return new List<BulletinTemplateItem>();
        }
    }

    private static Dictionary<string, List<WorshipTemplateLine>> ReadLocalServices()
    {
        try
        {
            var settings = WorshipPlannerSettings.Load();
            return settings.ServiceTemplates ?? new Dictionary<string, List<WorshipTemplateLine>>();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the local service-name templates.", ex);
            return new Dictionary<string, List<WorshipTemplateLine>>();
        }
    }

    private static int TenantId()
    {
        return ChurchTenantService.Instance.ActiveTenantId;
    }

    private bool ConnectShort()
    {
        try
        {
            var built = PrepareConnectionString(ConnectionAuthorization);
            if (string.IsNullOrWhiteSpace(built)) return ConnectToMySqlDatabase(ConnectionAuthorization);
            var builder = new MySqlConnectionStringBuilder(built);
            if (builder.ConnectionTimeout > ShortConnectSeconds) builder.ConnectionTimeout = ShortConnectSeconds;
            if (builder.DefaultCommandTimeout > ShortConnectSeconds) builder.DefaultCommandTimeout = ShortConnectSeconds;
            return ConnectToMySqlDatabase(builder.ConnectionString);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not shorten the service-template connection.", ex);
            // Shortening failed, so it connects with the unshortened authorization and its own,
            // possibly longer, timeouts.
            return ConnectToMySqlDatabase(ConnectionAuthorization);
        }
    }

    private bool TryCache(int tenantId, out WorshipTemplateBook? book)
    {
        lock (_gate)
        {
            return _cache.TryGetValue(tenantId, out book);
        }
    }

    private void Remember(int tenantId, WorshipTemplateBook book, int generation)
    {
        var wakeViewers = false;
        lock (_gate)
        {
            // Only what was asked for after this read began. A save that ran while it was in
            // flight already removed the tenant's entry, and storing here would put the book it
            // read before that save back over it.
            if (generation == _generation && book.Reached)
            {
                _cache[tenantId] = book;
                wakeViewers = true;
            }
        }
        // Raised outside the lock. A listener that calls back into this class from another thread
        // does not wait on _gate.
        if (wakeViewers) RaiseRefreshed();
    }

    private void Invalidate(int tenantId)
    {
        lock (_gate)
        {
            // Incremented under the same lock as the removal, so a load that captures the
            // generation afterwards sees the new value.
            _generation++;
            _cache.Remove(tenantId);
        }
    }

    private static List<WorshipTemplateLine> Flatten(IEnumerable<List<WorshipTemplateLine>> groups)
    {
        var result = new List<WorshipTemplateLine>();
        if (groups == null) return result;
        foreach (var group in groups)
        {
            if (group != null) result.AddRange(group);
        }
        return result;
    }

    private void RaiseRefreshed()
    {
        // The handler is copied first, so an unsubscribe between the check and the call cannot
        // leave it null.
        var handler = Refreshed;
        if (handler == null) return;
        try
        {
            // A throwing listener stops the later listeners in the list. The exception is logged,
            // so it never reaches Remember or the refresh loop.
            handler();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("A listener could not take the refreshed service templates.", ex);
        }
    }
}
