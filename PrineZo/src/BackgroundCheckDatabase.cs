/*
 * Stores, per person, a background-check status and an optional training status, each with
 * completed and expiry days, plus one row of warning settings, all in MySQL tables that Ensure
 * creates on first use. Every public method first calls Ensure, which opens and closes its own
 * connection, then opens a fresh connection for its own query and closes it in a finally block.
 * Failures are logged and turned into an empty result, null, false or the default settings rather
 * than thrown. Save and SaveSettings call BackgroundCheckLookup.Forget only after their write
 * succeeds.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Who is cleared to work with the kids, and whether their training is up.
    ///
    /// The tables are ours to keep, so this class makes them at first use.
    /// </summary>
    public class BackgroundCheckDatabase : PrineZoDatabase
    {
        /// <summary>
        /// One shared instance, created when the class is first used; the lock and the ready flag
        /// below belong to it.
        /// </summary>
        private static readonly BackgroundCheckDatabase InstanceValue = new BackgroundCheckDatabase();
        public static BackgroundCheckDatabase Instance => InstanceValue;

        private readonly object _gate = new object();
        /// <summary>
        /// Set only after both tables exist and the settings row is seeded; a failed attempt leaves
        /// it false, so the next call tries again.
        /// </summary>
        private bool _ready;

        /// <summary>Builds and upgrades the two tables once.</summary>
        public bool Ensure()
        {
            // The lock keeps two threads from running the create and seed statements at the same
            // time and from seeing _ready set too early.
            lock (_gate)
            {
                if (_ready) return true;
                // Ensure needs its own connection because its finally block disconnects; callers
                // must therefore call Ensure before they connect, never after.
                if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
                try
                {
                    using (var check = new MySqlCommand(@"CREATE TABLE IF NOT EXISTS background_checks (
                            person_id INT NOT NULL,
                            check_status VARCHAR(20) NOT NULL,
                            check_completed DATE NULL,
                            check_expires DATE NULL,
                            training_on TINYINT(1) NOT NULL DEFAULT 0,
                            training_status VARCHAR(20) NOT NULL,
                            training_completed DATE NULL,
                            training_expires DATE NULL,
                            notes VARCHAR(800) NULL,
                            updated_at DATETIME NOT NULL,
                            updated_by INT NULL,
                            PRIMARY KEY (person_id)
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;", MelronorConnection))
                        TryEnsureTable(check);

                    using (var settings = new MySqlCommand(@"CREATE TABLE IF NOT EXISTS background_check_settings (
                            setting_id INT NOT NULL,
                            warn_before TINYINT(1) NOT NULL DEFAULT 1,
                            warn_days INT NOT NULL DEFAULT 30,
                            PRIMARY KEY (setting_id)
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;", MelronorConnection))
                        TryEnsureTable(settings);

                    // Inserts settings row 1 only when it is missing, so running this on every
                    // first use never adds a second row and never overwrites saved values.
                    using (var seed = new MySqlCommand(@"INSERT INTO background_check_settings (setting_id, warn_before, warn_days)
                          SELECT 1, 1, 30 FROM DUAL
                          WHERE NOT EXISTS (SELECT 1 FROM background_check_settings WHERE setting_id = 1)", MelronorConnection))
                        seed.ExecuteNonQuery();

                    _ready = true;
                    return true;
                }
                catch (System.Exception ex)
                {
                    SimpleFileLogger.LogError("Could not prepare background-check tables.", ex);
                    return false;
                }
                finally
                {
                    DisconnectFromMySqlDatabase();
                }
            }
        }

        /// <summary>Everyone with a record, alphabetical, for the list.</summary>
        public List<BackgroundCheckRecord> List()
        {
            var rows = new List<BackgroundCheckRecord>();
            // Ensure is checked first because it disconnects when it finishes; connecting first
            // would leave this query without a connection.
            if (!Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization)) return rows;
            try
            {
                // The LEFT JOIN keeps records whose person has no row in people; their names come
                // back NULL, which MySQL sorts ahead of other names in ascending order, and
                // person_id breaks ties.
                using (var cmd = new MySqlCommand(@"SELECT b.person_id, b.check_status, b.check_completed, b.check_expires,
                             b.training_on, b.training_status, b.training_completed, b.training_expires, b.notes,
                             p.FirstName, p.LastName, p.PreferredName
                      FROM background_checks b
                      LEFT JOIN people p ON p.PersonId = b.person_id
                      ORDER BY p.LastName, p.FirstName, b.person_id", MelronorConnection))
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read()) rows.Add(ReadRow(reader, true));
            }
            catch (System.Exception ex) { SimpleFileLogger.LogError("Could not read background checks.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return rows;
        }

        /// <summary>One person's record, or null when there is none yet.</summary>
        public BackgroundCheckRecord Get(int personId)
        {
            // Ids of zero or below return null without touching the database, the same answer as a
            // person with no record.
            if (personId <= 0 || !Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization)) return null;
            try
            {
                using (var cmd = new MySqlCommand(@"SELECT b.person_id, b.check_status, b.check_completed, b.check_expires,
                             b.training_on, b.training_status, b.training_completed, b.training_expires, b.notes,
                             p.FirstName, p.LastName, p.PreferredName
                      FROM background_checks b
                      LEFT JOIN people p ON p.PersonId = b.person_id
                      WHERE b.person_id = @person
                      LIMIT 1", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@person", personId);
                    using (var reader = cmd.ExecuteReader())
                        return reader.Read() ? ReadRow(reader, true) : null;
                }
            }
            catch (System.Exception ex) { SimpleFileLogger.LogError("Could not read a background check.", ex); return null; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Everyone who has a record, keyed by PersonId, for the table's
        /// status column.
        /// </summary>
        public Dictionary<int, BackgroundCheckRecord> LoadMap()
        {
            var map = new Dictionary<int, BackgroundCheckRecord>();
            if (!Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization)) return map;
            try
            {
                // Selects only the nine record columns, so ReadRow must be called with includeName
                // false here; columns 9 to 11 do not exist in this result.
                using (var cmd = new MySqlCommand(@"SELECT person_id, check_status, check_completed, check_expires,
                             training_on, training_status, training_completed, training_expires, notes
                      FROM background_checks", MelronorConnection))
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = ReadRow(reader, false);
                        // Assigning by key rather than Add means a repeated person_id would
                        // replace the earlier row instead of throwing; person_id is the primary
                        // key, so each appears once.
                        map[row.PersonId] = row;
                    }
            }
            catch (System.Exception ex) { SimpleFileLogger.LogError("Could not read background-check status.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return map;
        }

        /// <summary>Inserts or updates one person's record.</summary>
        public bool Save(BackgroundCheckRecord row)
        {
            // Validate returns a message when the record breaks a rule; any non-empty message
            // rejects the save before any connection is made.
            if (!string.IsNullOrEmpty(BackgroundCheckRules.Validate(row))) return false;
            if (!Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // person_id is the primary key, so saving a person who already has a record
                // updates that row instead of adding a second one.
                using (var cmd = new MySqlCommand(@"INSERT INTO background_checks
                        (person_id, check_status, check_completed, check_expires,
                         training_on, training_status, training_completed, training_expires,
                         notes, updated_at, updated_by)
                      VALUES
                        (@person, @checkStatus, @checkCompleted, @checkExpires,
                         @trainingOn, @trainingStatus, @trainingCompleted, @trainingExpires,
                         @notes, @updated, @user)
                      ON DUPLICATE KEY UPDATE
                        check_status = VALUES(check_status),
                        check_completed = VALUES(check_completed),
                        check_expires = VALUES(check_expires),
                        training_on = VALUES(training_on),
                        training_status = VALUES(training_status),
                        training_completed = VALUES(training_completed),
                        training_expires = VALUES(training_expires),
                        notes = VALUES(notes),
                        updated_at = VALUES(updated_at),
                        updated_by = VALUES(updated_by)", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@person", row.PersonId);
                    cmd.Parameters.AddWithValue("@checkStatus", BackgroundCheckRules.Normalize(row.CheckStatus));
                    cmd.Parameters.AddWithValue("@checkCompleted", DateOrNull(row.CheckCompleted));
                    cmd.Parameters.AddWithValue("@checkExpires", DateOrNull(row.CheckExpires));
                    // Stored as 1 or 0 because training_on is a TINYINT(1) column.
                    cmd.Parameters.AddWithValue("@trainingOn", row.TrainingTracked != false ? 1 : 0);
                    cmd.Parameters.AddWithValue("@trainingStatus", BackgroundCheckRules.Normalize(row.TrainingStatus));
                    // When training is not tracked, the training days are written as NULL whatever
                    // the record holds, so stale dates are not kept; the training status is still
                    // written.
                    cmd.Parameters.AddWithValue("@trainingCompleted", row.TrainingTracked ? DateOrNull(row.TrainingCompleted) : System.DBNull.Value);
                    cmd.Parameters.AddWithValue("@trainingExpires", row.TrainingTracked ? DateOrNull(row.TrainingExpires) : System.DBNull.Value);
                    string notes = (row.Notes ?? string.Empty).Trim();
                    // Cut to 800 characters to fit the notes column; for example, 900 trimmed
                    // characters keep only the first 800.
                    if (notes.Length > 800) notes = notes.Substring(0, 800);
                    cmd.Parameters.AddWithValue("@notes", notes.Length == 0 ? (object)System.DBNull.Value : notes);
                    cmd.Parameters.AddWithValue("@updated", System.DateTime.Now);
                    // A missing user context or a user id of zero or below stores NULL in
                    // updated_by instead of an id.
                    int user = PrineZo.Security.UserContext.Current?.UserId ?? 0;
                    cmd.Parameters.AddWithValue("@user", user > 0 ? (object)user : System.DBNull.Value);
                    cmd.ExecuteNonQuery();
                    // Reached only after ExecuteNonQuery succeeds; a failed write jumps to the
                    // catch and skips it.
                    BackgroundCheckLookup.Forget();
                    return true;
                }
            }
            catch (System.Exception ex) { SimpleFileLogger.LogError("Could not save a background check.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>The warning settings, or the defaults if nothing is stored yet.</summary>
        public BackgroundCheckSettings ReadSettings()
        {
            // Starts from the defaults, so a missing row, a failed connection or a read error all
            // return them unchanged.
            var settings = BackgroundCheckSettings.CreateDefault();
            if (!Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization)) return settings;
            try
            {
                using (var cmd = new MySqlCommand(
                    "SELECT warn_before, warn_days FROM background_check_settings WHERE setting_id = 1 LIMIT 1", MelronorConnection))
                using (var reader = cmd.ExecuteReader())
                    if (reader.Read())
                    {
                        // A NULL warn_before reads as false; a NULL warn_days falls back to 30,
                        // and any stored number is passed through ClampDays first.
                        settings.WarnBefore = !reader.IsDBNull(0) && reader.GetBoolean(0);
                        settings.WarnDays = reader.IsDBNull(1) ? 30 : BackgroundCheckRules.ClampDays(reader.GetInt32(1));
                    }
            }
            catch (System.Exception ex) { SimpleFileLogger.LogError("Could not read the background-check warning.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return settings;
        }

        public bool SaveSettings(BackgroundCheckSettings settings)
        {
            if (settings == null || !Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (var cmd = new MySqlCommand(@"INSERT INTO background_check_settings (setting_id, warn_before, warn_days)
                      VALUES (1, @warn, @days)
                      ON DUPLICATE KEY UPDATE warn_before = VALUES(warn_before), warn_days = VALUES(warn_days)", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@warn", settings.WarnBefore != false ? 1 : 0);
                    // The day count is clamped before it is stored as well as when it is read
                    // back.
                    cmd.Parameters.AddWithValue("@days", BackgroundCheckRules.ClampDays(settings.WarnDays));
                    cmd.ExecuteNonQuery();
                    BackgroundCheckLookup.Forget();
                    return true;
                }
            }
            catch (System.Exception ex) { SimpleFileLogger.LogError("Could not save the background-check warning.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Reads by column position, so the SELECT lists in List, Get and LoadMap must keep this
        /// order: person, check status and days, training flag, status and days, notes, then the
        /// three name columns.
        /// </summary>
        private static BackgroundCheckRecord ReadRow(MySqlDataReader reader, bool includeName)
        {
            var row = new BackgroundCheckRecord
            {
                PersonId = reader.GetInt32(0),
                CheckStatus = BackgroundCheckRules.Normalize(reader.IsDBNull(1) ? null : reader.GetString(1)),
                CheckCompleted = reader.IsDBNull(2) ? (System.DateTime?)null : reader.GetDateTime(2),
                CheckExpires = reader.IsDBNull(3) ? (System.DateTime?)null : reader.GetDateTime(3),
                TrainingTracked = !reader.IsDBNull(4) && reader.GetBoolean(4),
                TrainingStatus = BackgroundCheckRules.Normalize(reader.IsDBNull(5) ? null : reader.GetString(5)),
                TrainingCompleted = reader.IsDBNull(6) ? (System.DateTime?)null : reader.GetDateTime(6),
                TrainingExpires = reader.IsDBNull(7) ? (System.DateTime?)null : reader.GetDateTime(7),
                Notes = reader.IsDBNull(8) ? string.Empty : reader.GetString(8),
            };
            // The display name uses the preferred name when it is not blank, otherwise the first
            // name, then the last name, trimmed; PreferredName "Bo", FirstName "Robert", LastName
            // "Lee" gives "Bo Lee", and a record with no people row gives an empty name.
            if (includeName)
            {
                string first = reader.IsDBNull(9) ? string.Empty : reader.GetString(9);
                string last = reader.IsDBNull(10) ? string.Empty : reader.GetString(10);
                string pref = reader.IsDBNull(11) ? string.Empty : reader.GetString(11);
                string preferred = string.IsNullOrWhiteSpace(pref) ? first : pref;
                row.Name = (preferred.Trim() + " " + last.Trim()).Trim();
            }
            return row;
        }

        /// <summary>
        /// Drops the time of day so a DATE column receives only the day; 3:45 PM becomes midnight
        /// of the same day, and a missing value becomes DBNull.
        /// </summary>
        private static object DateOrNull(System.DateTime? day)
        {
            return day.HasValue ? (object)day.Value.Date : System.DBNull.Value;
        }
    }
}
