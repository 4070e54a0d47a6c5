/*
 * Keeps one set of three on/off song-credit display flags per tenant in a worship_credit_display
 * table, creating the table when needed. Reading and saving each take the instance lock and
 * connect through ConnectShort, which caps the connect and command timeouts. Each then ensures the
 * table, runs one statement and disconnects in a finally block. TrySave writes only for the tenant
 * that is active at that moment.
 */
using System;
using System.Data.Common;
using System.Globalization;
using MySqlConnector;

namespace PrineZo
{
    public sealed class WorshipCreditDisplayDatabase : PrineZoDatabase
    {
        private static readonly WorshipCreditDisplayDatabase TheInstance = new WorshipCreditDisplayDatabase();
        /// <summary>
        /// This is a ceiling and is only ever lowered to: a configured timeout of 30 becomes 5,
        /// while 3 stays 3.
        /// </summary>
        public const uint ShortConnectSeconds = 5;
        /// <summary>
        /// Every flag defaults to 1, so a row inserted without values has all three options on.
        /// </summary>
        public const string CreateSql = @"
            CREATE TABLE IF NOT EXISTS worship_credit_display (
                tenant_id INT NOT NULL PRIMARY KEY,
                song_number TINYINT NOT NULL DEFAULT 1,
                detail TINYINT NOT NULL DEFAULT 1,
                every_card TINYINT NOT NULL DEFAULT 1
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";
        public const string ReadSql = "SELECT song_number, detail, every_card FROM worship_credit_display WHERE tenant_id = @tenant LIMIT 1;";
        /// <summary>
        /// tenant_id is the primary key, so a second save for the same tenant overwrites the three
        /// flags instead of adding a row.
        /// </summary>
        public const string SaveSql = @"
            INSERT INTO worship_credit_display (tenant_id, song_number, detail, every_card)
            VALUES (@tenant, @song, @detail, @every)
            ON DUPLICATE KEY UPDATE song_number = VALUES(song_number), detail = VALUES(detail), every_card = VALUES(every_card);";
        /// <summary>
        /// Serializes reads and saves on this instance, which share the one connection held by the
        /// base class.
        /// </summary>
        private readonly object _gate = new object();

        public static WorshipCreditDisplayDatabase Instance { get { return TheInstance; } }

        /// <summary>
        /// Returns true with a null display when the query worked but the tenant has no row, and
        /// false on any connection or query failure. tenantId stays 0 if the failure comes before
        /// the active tenant is read.
        /// </summary>
        public bool TryReadActive(out int tenantId, out SongCreditDisplay display)
        {
            lock (_gate)
            {
                tenantId = 0; display = null;
                // Both a failed connect and a missing connection object end the call before the
                // tenant is looked up.
                if (!ConnectShort() || MelronorConnection == null) return false;
                try
                {
                    tenantId = ChurchTenantService.Instance.ActiveTenantId;
                    EnsureOn(MelronorConnection);
                    using (MySqlCommand command = new MySqlCommand(ReadSql, MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@tenant", tenantId);
                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            // Having no row is not an error here; the caller decides which display
                            // to use.
                            if (!reader.Read()) return true;
                            // The ordinals follow the column order in ReadSql: 0 is song_number, 1
                            // is detail, 2 is every_card.
                            display = SongCreditDisplay.FromFlags(Flag(reader, 0), Flag(reader, 1), Flag(reader, 2));
                            return true;
                        }
                    }
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogWarning("The CCLI credit display could not be read. " + exception.Message);
                    return false;
                }
                finally { DisconnectFromMySqlDatabase(); }
            }
        }

        public bool TrySave(int tenantId, SongCreditDisplay display)
        {
            // A null display is saved as SongCreditDisplay.Today.
            SongCreditDisplay value = display ?? SongCreditDisplay.Today;
            lock (_gate)
            {
                if (!ConnectShort() || MelronorConnection == null) return false;
                try
                {
                    // The check runs inside the try, so an error while reading the active tenant
                    // is logged and returns false. A mismatch also returns false and writes
                    // nothing.
                    if (ChurchTenantService.Instance.ActiveTenantId != tenantId) return false;
                    EnsureOn(MelronorConnection);
                    using (MySqlCommand command = new MySqlCommand(SaveSql, MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@tenant", tenantId);
                        command.Parameters.AddWithValue("@song", value.IncludeSongNumber ? 1 : 0);
                        command.Parameters.AddWithValue("@detail", value.IncludeDetail ? 1 : 0);
                        command.Parameters.AddWithValue("@every", value.EveryCard ? 1 : 0);
                        command.ExecuteNonQuery();
                        return true;
                    }
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogWarning("The CCLI credit display could not be saved. " + exception.Message);
                    return false;
                }
                finally { DisconnectFromMySqlDatabase(); }
            }
        }

        private void EnsureOn(MySqlConnection connection)
        {
            using (MySqlCommand command = new MySqlCommand(CreateSql, connection)) TryEnsureTable(command);
        }
        /// <summary>
        /// When the prepared connection string is blank, the connection opens with
        /// ConnectionAuthorization unchanged and no timeout cap. An error while parsing the string
        /// is logged and returns false.
        /// </summary>
        private bool ConnectShort()
        {
            try
            {
                string source = PrepareConnectionString(ConnectionAuthorization);
                if (string.IsNullOrWhiteSpace(source)) return ConnectToMySqlDatabase(ConnectionAuthorization);
                MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(source);
                if (builder.ConnectionTimeout > ShortConnectSeconds) builder.ConnectionTimeout = ShortConnectSeconds;
                if (builder.DefaultCommandTimeout > ShortConnectSeconds) builder.DefaultCommandTimeout = ShortConnectSeconds;
                return ConnectToMySqlDatabase(builder.ConnectionString);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("The CCLI credit display database could not be opened. " + exception.Message);
                return false;
            }
        }
        /// <summary>
        /// NULL counts as on, the same as the column default, and any nonzero value is on, so 2
        /// gives true and 0 gives false.
        /// </summary>
        private static bool Flag(MySqlDataReader reader, int ordinal)
        {
            object value = reader.GetValue(ordinal);
            if (value == null || value == DBNull.Value) return true;
            return Convert.ToInt32(value, CultureInfo.InvariantCulture) != 0;
        }
    }
}
