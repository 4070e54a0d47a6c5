/*
 * Keeps phone check-in state in MySQL: a one-row kiosk on/off setting, sessions keyed by a
 * 64-character token hash with creation, expiry and use times, and log and rate-hit tables.
 * EnsureTables runs the four CREATE TABLE IF NOT EXISTS statements and seeds the setting row.
 * IsEnabled, SaveEnabled and CreateSession call it before opening their own connection;
 * ReadUsedResult reads without it. Every method connects, runs its statements and disconnects in
 * finally. Exceptions are logged, not rethrown, and methods that return a value report failure as
 * false, 0 or null.
 */
using System;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Time-limited, single-use phone check-in sessions, with their
    /// kiosk-level on/off setting, log and rate-limit tables.
    /// </summary>
    public sealed class PhoneCheckInDatabase : PrineZoDatabase
    {
        private static readonly PhoneCheckInDatabase TheInstance = new PhoneCheckInDatabase();

        // Kiosk-level settings in a single-row table.
        public const string CreateSettingsSql = @"
            CREATE TABLE IF NOT EXISTS phone_checkin_settings (
                settings_id INT NOT NULL PRIMARY KEY,
                enabled TINYINT NOT NULL DEFAULT 0
            )";

        // Only a hash of each session token is stored.
        public const string CreateSessionsSql = @"
            CREATE TABLE IF NOT EXISTS phone_checkin_sessions (
                id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                token_hash CHAR(64) NOT NULL,
                kiosk_id VARCHAR(80) NOT NULL,
                kind VARCHAR(16) NOT NULL,
                event_id INT NOT NULL DEFAULT 0,
                session_date CHAR(10) NOT NULL DEFAULT '',
                created_at INT NOT NULL,
                expires_at INT NOT NULL,
                used_at INT NOT NULL DEFAULT 0,
                parent_person_id INT NOT NULL DEFAULT 0,
                user_agent VARCHAR(400) NOT NULL DEFAULT '',
                result_json MEDIUMTEXT NULL,
                UNIQUE KEY uq_phone_checkin_token (token_hash),
                KEY idx_phone_checkin_kiosk (kiosk_id, created_at)
            )";

        /// <summary>
        /// Log rows record one action per kiosk with an optional person and user agent; the index
        /// on kiosk_id then created_at fits lookups of one kiosk over a time range.
        /// </summary>
        public const string CreateLogSql = @"
            CREATE TABLE IF NOT EXISTS phone_checkin_log (
                id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                kiosk_id VARCHAR(80) NOT NULL,
                person_id INT NOT NULL DEFAULT 0,
                user_agent VARCHAR(400) NOT NULL DEFAULT '',
                action VARCHAR(32) NOT NULL,
                created_at INT NOT NULL,
                KEY idx_phone_checkin_log (kiosk_id, created_at)
            )";

        /// <summary>
        /// Rate rows hold one timestamp per hit under a text key, indexed by key then time, which
        /// fits range lookups of a single key's hits.
        /// </summary>
        public const string CreateRateSql = @"
            CREATE TABLE IF NOT EXISTS phone_checkin_rate (
                id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                rate_key VARCHAR(120) NOT NULL,
                hit_at INT NOT NULL,
                KEY idx_phone_checkin_rate (rate_key, hit_at)
            )";

        /// <summary>
        /// Set only after every statement in EnsureTables succeeds. A failed attempt is therefore
        /// retried on the next call, and once set, later calls skip the database check for this
        /// instance's lifetime.
        /// </summary>
        private bool _ready;

        public static PhoneCheckInDatabase Instance => TheInstance;

        public void EnsureTables()
        {
            if (_ready) return;
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return;
            try
            {
                using (MySqlCommand c = new MySqlCommand(CreateSettingsSql, MelronorConnection))
                    TryEnsureTable(c);
                using (MySqlCommand c = new MySqlCommand(CreateSessionsSql, MelronorConnection))
                    TryEnsureTable(c);
                using (MySqlCommand c = new MySqlCommand(CreateLogSql, MelronorConnection))
                    TryEnsureTable(c);
                using (MySqlCommand c = new MySqlCommand(CreateRateSql, MelronorConnection))
                    TryEnsureTable(c);
                // INSERT IGNORE seeds settings row 1 as disabled only when it is absent, so an
                // already saved value is not reset.
                using (MySqlCommand c = new MySqlCommand(
                    "INSERT IGNORE INTO phone_checkin_settings (settings_id, enabled) VALUES (1, 0);",
                    MelronorConnection))
                    c.ExecuteNonQuery();
                _ready = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Phone check-in tables were not created.", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        public bool IsEnabled()
        {
            EnsureTables();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand c = new MySqlCommand(
                    "SELECT enabled FROM phone_checkin_settings WHERE settings_id = 1 LIMIT 1;",
                    MelronorConnection))
                {
                    object value = MemberFieldRead.Value(c);
                    // A missing row, a NULL value or any value other than 1 reads as disabled, and
                    // so does any error in the catch below.
                    return value != null && value != DBNull.Value && Convert.ToInt32(value) == 1;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Phone check-in setting was not read.", ex);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        public void SaveEnabled(bool enabled)
        {
            EnsureTables();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return;
            try
            {
                // Upserts settings row 1, so saving works whether or not the seed row exists.
                using (MySqlCommand c = new MySqlCommand(
                    "INSERT INTO phone_checkin_settings (settings_id, enabled) VALUES (1, @enabled) " +
                    "ON DUPLICATE KEY UPDATE enabled = VALUES(enabled);",
                    MelronorConnection))
                {
                    c.Parameters.AddWithValue("@enabled", enabled ? 1 : 0);
                    c.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Phone check-in setting was not saved.", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Opens one session for this kiosk and returns its id, or 0 when it could not be stored.
        /// Only the token's hash is kept.
        /// </summary>
        public int CreateSession(string tokenHash, string kioskId, string kind, int eventId, string day, long createdAt, long expiresAt)
        {
            EnsureTables();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return 0;
            try
            {
                // used_at and result_json keep their defaults of 0 and NULL, which marks the
                // session unused. The UNIQUE key on token_hash makes a repeated hash fail this
                // insert, and the catch turns that into 0.
                using (MySqlCommand c = new MySqlCommand(
                    "INSERT INTO phone_checkin_sessions (token_hash, kiosk_id, kind, event_id, session_date, created_at, expires_at) " +
                    "VALUES (@hash, @kiosk, @kind, @event, @day, @created, @expires);",
                    MelronorConnection))
                {
                    c.Parameters.AddWithValue("@hash", tokenHash);
                    c.Parameters.AddWithValue("@kiosk", kioskId);
                    c.Parameters.AddWithValue("@kind", kind);
                    c.Parameters.AddWithValue("@event", eventId);
                    // A null day is stored as empty text because session_date is NOT NULL.
                    c.Parameters.AddWithValue("@day", day ?? string.Empty);
                    c.Parameters.AddWithValue("@created", createdAt);
                    c.Parameters.AddWithValue("@expires", expiresAt);
                    c.ExecuteNonQuery();
                    // LastInsertedId holds the new AUTO_INCREMENT id as a long and is cast to int
                    // to match the id column.
                    return (int)c.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Phone check-in session was not opened.", ex);
                return 0;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// The result the website wrote on a used session, or null while it is unused, unknown
        /// or unreadable.
        /// </summary>
        public string? ReadUsedResult(int sessionId)
        {
            // Ids of 0 or less, including the 0 that CreateSession returns on failure, are
            // answered with null without a query.
            if (sessionId <= 0) return null;
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return null;
            try
            {
                // The used_at > 0 filter makes an unused session read the same as an unknown one.
                // A used session whose result_json is NULL also reads as null.
                using (MySqlCommand c = new MySqlCommand(
                    "SELECT result_json FROM phone_checkin_sessions WHERE id = @id AND used_at > 0 LIMIT 1;",
                    MelronorConnection))
                {
                    c.Parameters.AddWithValue("@id", sessionId);
                    object value = MemberFieldRead.Value(c);
                    return value == null || value == DBNull.Value ? null : Convert.ToString(value);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Phone check-in session was not read.", ex);
                return null;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }
    }
}
