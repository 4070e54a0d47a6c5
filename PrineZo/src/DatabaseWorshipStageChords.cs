using System;
using System.Data.Common;
using MySqlConnector;

namespace PrineZo;

/// <summary>
/// The stage's chord choice, shared across the church's computers so the laptop driving
/// projection and the machine running the stage always agree. Church-wide by design: exactly one
/// row per tenant, written last-write-wins by whichever operator last chose. There is no per-show
/// row and no history — this is a setting, not a record; the mode keeps applying until changed.
/// </summary>
public sealed class WorshipStageChordDatabase : PrineZoDatabase
{
    /// <summary>
    /// Short, so an offline church's read gives up quickly instead of waiting out the full
    /// connection timeout.
    /// </summary>
    public const uint ShortConnectSeconds = 5;

    private static readonly WorshipStageChordDatabase TheInstance = new();
    public static WorshipStageChordDatabase Instance => TheInstance;

    private readonly object _gate = new();
    private bool _schemaReady;

    public const string CreateSql = @"
            CREATE TABLE IF NOT EXISTS worship_stage_chords (
                tenant_id INT NOT NULL PRIMARY KEY,
                mode VARCHAR(32) NOT NULL DEFAULT 'with-lyrics'
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

    public const string ReadSql = "SELECT mode FROM worship_stage_chords WHERE tenant_id = @tenant LIMIT 1;";

    /// <summary>
    /// tenant_id is the primary key, so this upsert keeps exactly one row per tenant, and the last
    /// save wins.
    /// </summary>
    public const string SaveSql = @"
            INSERT INTO worship_stage_chords (tenant_id, mode)
            VALUES (@tenant, @mode)
            ON DUPLICATE KEY UPDATE mode = VALUES(mode);";

    /// <summary>
    /// Reads the church-wide mode for the tenant the settings record says is active. Returns false
    /// when the server cannot be asked at all, which the caller treats as "not known" and falls
    /// back to what it already has — an offline stage must keep its last known mode.
    /// </summary>
    public bool TryReadActive(out int tenantId, out string? mode)
    {
        // Read and save share one connection member that each call opens and closes, so calls must
        // not overlap.
        lock (_gate)
        {
            // The outs are set before any return, so a false result always leaves tenant 0 and
            // mode null.
            tenantId = 0;
            mode = null;
            if (!ConnectShort() || MelronorConnection == null) return false;
            try
            {
                // The tenant is read inside the try. A failure here is logged and reported as
                // false, like an unreachable server.
                tenantId = ChurchTenantService.Instance.ActiveTenantId;
                EnsureOn(MelronorConnection);
                using var cmd = new MySqlCommand(ReadSql, MelronorConnection);
                cmd.Parameters.AddWithValue("@tenant", tenantId);
                var raw = cmd.ExecuteScalar();
                // A missing row or NULL still counts as reached. The result is true with mode
                // null, meaning the church has not chosen yet, which is not the same as false.
                if (raw == null || raw == DBNull.Value) return true;
                mode = StageChordChoice.Normalize(Convert.ToString(raw, System.Globalization.CultureInfo.InvariantCulture));
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The stage chord choice could not be read. " + ex.Message);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
    }

    /// <summary>
    /// Writes the chosen mode as the single memory row for the church. Returns whether the save
    /// reached the server; it returns false too when the active church is no longer the one the
    /// mode was chosen for.
    /// </summary>
    public bool TrySave(int tenantId, string? mode)
    {
        // Normalized before taking the lock, so the row only ever gets what Normalize returns.
        var normalized = StageChordChoice.Normalize(mode);
        lock (_gate)
        {
            if (!ConnectShort() || MelronorConnection == null) return false;
            try
            {
                // Checked after connecting. If the active church changed while the choice was
                // pending, nothing is written, rather than writing the mode into another church's
                // row.
                if (ChurchTenantService.Instance.ActiveTenantId != tenantId) return false;
                EnsureOn(MelronorConnection);
                using var cmd = new MySqlCommand(SaveSql, MelronorConnection);
                cmd.Parameters.AddWithValue("@tenant", tenantId);
                cmd.Parameters.AddWithValue("@mode", normalized);
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The stage chord choice could not be saved. " + ex.Message);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
    }

    private void EnsureOn(MySqlConnection connection)
    {
        if (_schemaReady) return;
        using var cmd = new MySqlCommand(CreateSql, connection);
        TryEnsureTable(cmd);
        // The flag is set only when the table is known to exist, so a failed create is tried again
        // on the next call.
        if (SchemaMemory.HasTable("worship_stage_chords")) _schemaReady = true;
    }

    /// <summary>
    /// Opens on the short timeout, so a dead network costs a few seconds, not the full wait.
    /// </summary>
    private bool ConnectShort()
    {
        try
        {
            var built = PrepareConnectionString(ConnectionAuthorization);
            // An empty prepared string falls back to the raw authorization with its own timeouts,
            // not the short ones.
            if (string.IsNullOrWhiteSpace(built)) return ConnectToMySqlDatabase(ConnectionAuthorization);
            var builder = new MySqlConnectionStringBuilder(built);
            // Only ever lowers the timeout: 30 becomes 5, and 3 stays 3. The command timeout is
            // capped too, so a hung query also gives up.
            if (builder.ConnectionTimeout > ShortConnectSeconds) builder.ConnectionTimeout = ShortConnectSeconds;
            if (builder.DefaultCommandTimeout > ShortConnectSeconds) builder.DefaultCommandTimeout = ShortConnectSeconds;
            return ConnectToMySqlDatabase(builder.ConnectionString);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The stage chord database could not be opened. " + ex.Message);
            return false;
        }
    }
}
