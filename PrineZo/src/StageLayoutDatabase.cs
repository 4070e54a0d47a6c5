/*
 * Keeps each tenant's named stage layout presets in one MySQL table, with every row holding a
 * StageLayoutProfile serialized as JSON. Load reads the active tenant's rows and gives each
 * profile its row id and its updated_at in Unix seconds. Save takes the edited list back and
 * refuses duplicate names, or rows changed since they were read unless overwrite is set. It then
 * deletes, renames and writes inside one transaction. When a save fails, the profiles get their
 * earlier row ids and stamps back so they still describe what is stored.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Stage layouts live in the church database so the same arrangements of people and
    /// stands follow the church to every volunteer's own machine.
    /// </summary>
    public sealed class StageLayoutDatabase : PrineZoDatabase
    {
        /// <summary>
        /// The shared instance returned by Instance, built once when the class is initialized.
        /// </summary>
        private static readonly StageLayoutDatabase InstanceValue = new StageLayoutDatabase();

        public static StageLayoutDatabase Instance
        {
            get
            {
                return InstanceValue;
            }
        }

        /// <summary>
        /// The UNIQUE key on (tenant_id, name) lets two tenants reuse a name. A repeat within one
        /// tenant fails with MySQL error 1062, which Save turns into NameTaken.
        /// </summary>
        public const string CreateSql = @"CREATE TABLE IF NOT EXISTS stage_layout_presets (
            preset_id INT NOT NULL AUTO_INCREMENT,
            tenant_id INT NOT NULL,
            name VARCHAR(80) NOT NULL,
            service_name VARCHAR(120) NOT NULL DEFAULT '',
            body MEDIUMTEXT NOT NULL,
            updated_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
            PRIMARY KEY (preset_id),
            UNIQUE KEY stage_layout_name (tenant_id, name)
        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        /// <summary>
        /// Opens its own connection just to create the table, and returns quietly when the database
        /// cannot be reached; all of this runs inside DatabaseUnreachable.BackgroundScope.
        /// </summary>
        public void EnsureSchema()
        {
            using (DatabaseUnreachable.BackgroundScope())
            {
                if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                {
                    return;
                }
                try
                {
                    EnsureOn(MelronorConnection);
                }
                finally
                {
                    DisconnectFromMySqlDatabase();
                }
            }
        }

        public void EnsureOn(MySqlConnection connection)
        {
            if (connection == null)
            {
                return;
            }
            using (MySqlCommand cmd = new MySqlCommand(CreateSql, connection))
            {
                TryEnsureTable(cmd);
            }
        }

        /// <summary>
        /// Same as Load, but run inside DatabaseUnreachable.BackgroundScope.
        /// </summary>
        public StageLayoutBook LoadQuiet()
        {
            using (DatabaseUnreachable.BackgroundScope())
            {
                return Load();
            }
        }

        /// <summary>
        /// Returns StageLayoutBook.Unreached() when the connection fails or any error occurs;
        /// otherwise it returns a book of the tenant's profiles sorted by name. A row whose body
        /// cannot be read is left out instead of failing the whole load.
        /// </summary>
        public StageLayoutBook Load()
        {
            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                SimpleFileLogger.LogWarning("The church database could not be reached, so the stage layouts were not loaded.", null);
                return StageLayoutBook.Unreached();
            }

            try
            {
                EnsureOn(MelronorConnection);
                int tenant = ChurchTenantService.Instance.ActiveTenantId;
                using (MySqlCommand cmd = new MySqlCommand(
                    "SELECT preset_id, UNIX_TIMESTAMP(updated_at), body FROM stage_layout_presets WHERE tenant_id = @tenant ORDER BY name",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@tenant", tenant);
                    List<StageLayoutProfile> profiles = new List<StageLayoutProfile>();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            StageLayoutProfile profile = ReadProfile(reader.GetString(2));
                            if (profile != null)
                            {
                                // Row id and stamp come from the columns and overwrite what the
                                // JSON body held, so Save compares against database values. For
                                // example, preset_id 7 with updated_at at 500 seconds gives RowId
                                // 7 and UpdatedUnix 500.
                                profile.RowId = reader.GetInt32(0);
                                // The UNIX_TIMESTAMP value is converted with invariant culture
                                // instead of being read as one fixed type; a NULL stamp becomes 0.
                                profile.UpdatedUnix = reader.IsDBNull(1) ? 0L : Convert.ToInt64(reader.GetValue(1), System.Globalization.CultureInfo.InvariantCulture);
                                profiles.Add(profile);
                            }
                        }
                        return new StageLayoutBook(true, profiles);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the stage layouts.", ex);
                return StageLayoutBook.Unreached();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Writes the whole edited list for the active tenant. It returns Unreachable with no
        /// connection and NameTaken for repeated names. It returns Conflict when
        /// StageLayoutSavePlan.Conflicts reports one for the stored stamps and overwrite. Saved
        /// comes only after the commit; any other error gives Failed.
        /// </summary>
        public StageLayoutSaveResult Save(IReadOnlyList<StageLayoutProfile> presets, IReadOnlyList<int> deletedRowIds, bool overwrite)
        {
            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                SimpleFileLogger.LogWarning("The church database could not be reached, so the stage layouts were not saved.", null);
                return StageLayoutSaveResult.Unreachable;
            }

            // Stays null until BeginTransaction, so a failure before that point reaches Rollback
            // with nothing to undo.
            MySqlTransaction transaction = null;
            // edited and stamps grow together, one entry per profile taken before it is changed,
            // so Restore can pair them by index.
            List<StageLayoutProfile> edited = new List<StageLayoutProfile>();
            List<(int RowId, long UpdatedUnix)> stamps = new List<(int RowId, long UpdatedUnix)>();
            try
            {
                EnsureOn(MelronorConnection);
                int tenant = ChurchTenantService.Instance.ActiveTenantId;
                List<StageLayoutProfile> profiles = new List<StageLayoutProfile>();
                // A null list counts as empty and null entries are skipped; each remaining profile
                // is clamped before any check.
                foreach (StageLayoutProfile profile in presets ?? Array.Empty<StageLayoutProfile>())
                {
                    if (profile == null)
                    {
                        continue;
                    }
                    profile.Clamp();
                    profiles.Add(profile);
                }
                if (StageLayoutSavePlan.DuplicateNames(profiles))
                {
                    return StageLayoutSaveResult.NameTaken;
                }
                // Read before the transaction starts. These stamps decide both the conflict check
                // and whether each profile is updated or inserted.
                Dictionary<int, long> stored = ReadStamps(tenant);
                if (StageLayoutSavePlan.Conflicts(profiles, stored, overwrite))
                {
                    return StageLayoutSaveResult.Conflict;
                }

                // Begun only after the checks, so the early NameTaken and Conflict returns have
                // nothing to roll back.
                transaction = MelronorConnection.BeginTransaction();
                foreach (int rowId in StageLayoutSavePlan.DeleteIds(deletedRowIds, profiles))
                {
                    using (MySqlCommand cmd = new MySqlCommand(
                        "DELETE FROM stage_layout_presets WHERE tenant_id = @tenant AND preset_id = @id",
                        MelronorConnection, transaction))
                    {
                        cmd.Parameters.AddWithValue("@tenant", tenant);
                        cmd.Parameters.AddWithValue("@id", rowId);
                        cmd.ExecuteNonQuery();
                    }
                }
                // One timestamp for every row in this save, written both to updated_at and into
                // each JSON body.
                long now = DateTimeOffset.Now.ToUnixTimeSeconds();
                // Every existing row first gets a unique temporary name so that names can move
                // between rows. If row 1 "Sunday" and row 2 "Youth" swap names, setting row 1 to
                // "Youth" directly would clash with row 2 on the unique key.
                foreach (StageLayoutProfile profile in profiles)
                {
                    if (profile.RowId <= 0 || stored.ContainsKey(profile.RowId) == false)
                    {
                        continue;
                    }
                    using (MySqlCommand cmd = new MySqlCommand(
                        "UPDATE stage_layout_presets SET name = @temp WHERE preset_id = @id AND tenant_id = @tenant",
                        MelronorConnection, transaction))
                    {
                        cmd.Parameters.AddWithValue("@temp", StageLayoutSavePlan.TemporaryName(profile.RowId, Guid.NewGuid().ToString("N")));
                        cmd.Parameters.AddWithValue("@id", profile.RowId);
                        cmd.Parameters.AddWithValue("@tenant", tenant);
                        cmd.ExecuteNonQuery();
                    }
                }
                foreach (StageLayoutProfile profile in profiles)
                {
                    // The old id and stamp are recorded before UpdatedUnix changes. UpdatedUnix is
                    // set before serializing so the body carries the same stamp as the column.
                    edited.Add(profile);
                    stamps.Add((profile.RowId, profile.UpdatedUnix));
                    profile.UpdatedUnix = now;
                    string body = JsonSerializer.Serialize(profile);
                    // A row id missing from the stored stamps, such as one deleted elsewhere since
                    // it was loaded, goes to the insert branch and gets a new row.
                    if (profile.RowId > 0 && stored.ContainsKey(profile.RowId))
                    {
                        using (MySqlCommand cmd = new MySqlCommand(
                            @"UPDATE stage_layout_presets
                              SET name = @name, service_name = @service, body = @body, updated_at = FROM_UNIXTIME(@updated)
                              WHERE preset_id = @id AND tenant_id = @tenant",
                            MelronorConnection, transaction))
                        {
                            cmd.Parameters.AddWithValue("@name", profile.Name);
                            cmd.Parameters.AddWithValue("@service", profile.ServiceName ?? string.Empty);
                            cmd.Parameters.AddWithValue("@body", body);
                            cmd.Parameters.AddWithValue("@updated", now);
                            cmd.Parameters.AddWithValue("@id", profile.RowId);
                            cmd.Parameters.AddWithValue("@tenant", tenant);
                            cmd.ExecuteNonQuery();
                        }
                        continue;
                    }
                    using (MySqlCommand cmd = new MySqlCommand(
                        @"INSERT INTO stage_layout_presets (tenant_id, name, service_name, body, updated_at)
                              VALUES (@tenant, @name, @service, @body, FROM_UNIXTIME(@updated))",
                        MelronorConnection, transaction))
                    {
                        cmd.Parameters.AddWithValue("@tenant", tenant);
                        cmd.Parameters.AddWithValue("@name", profile.Name);
                        cmd.Parameters.AddWithValue("@service", profile.ServiceName ?? string.Empty);
                        cmd.Parameters.AddWithValue("@body", body);
                        cmd.Parameters.AddWithValue("@updated", now);
                        cmd.ExecuteNonQuery();
                        // The new id goes back onto the profile so the next save updates this row;
                        // if the transaction fails later, Restore resets it.
                        profile.RowId = (int)cmd.LastInsertedId;
                    }
                }
                // Saved is returned only once the commit succeeds; a failed commit goes to the
                // catch blocks.
                transaction.Commit();
                return StageLayoutSaveResult.Saved;
            }
            catch (MySqlException ex) when (ex.Number == 1062)
            {
                // 1062 is MySQL's duplicate-key error, raised here by the unique name key. The
                // profiles get their earlier ids and stamps back, and the rollback undoes the
                // rows.
                Restore(edited, stamps);
                Rollback(transaction);
                SimpleFileLogger.LogWarning("A stage layout name is already used, so the save was not written.", null);
                return StageLayoutSaveResult.NameTaken;
            }
            catch (Exception ex)
            {
                // Any other failure restores the profiles and rolls back the same way, but reports
                // Failed.
                Restore(edited, stamps);
                Rollback(transaction);
                SimpleFileLogger.LogError("Could not save the stage layouts.", ex);
                return StageLayoutSaveResult.Failed;
            }
            finally
            {
                // Runs on every exit, including the early NameTaken and Conflict returns.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Sets each edited profile back to the row id and stamp recorded for it; the loop stops at
        /// the shorter of the two lists.
        /// </summary>
        private static void Restore(List<StageLayoutProfile> profiles, List<(int RowId, long UpdatedUnix)> stamps)
        {
            for (int i = 0; i < profiles.Count && i < stamps.Count; i++)
            {
                profiles[i].RowId = stamps[i].RowId;
                profiles[i].UpdatedUnix = stamps[i].UpdatedUnix;
            }
        }

        /// <summary>
        /// Errors from rolling back are logged and swallowed, so Save still returns the result
        /// chosen by its catch block.
        /// </summary>
        private static void Rollback(MySqlTransaction transaction)
        {
            try
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not roll back the stage layouts.", ex);
            }
        }

        /// <summary>
        /// Maps each of the tenant's preset ids to its updated_at in Unix seconds, with NULL
        /// counting as 0. It uses the connection Save has already opened and runs outside the
        /// transaction.
        /// </summary>
        private Dictionary<int, long> ReadStamps(int tenant)
        {
            Dictionary<int, long> stamps = new Dictionary<int, long>();
            using (MySqlCommand cmd = new MySqlCommand(
                "SELECT preset_id, UNIX_TIMESTAMP(updated_at) FROM stage_layout_presets WHERE tenant_id = @tenant",
                MelronorConnection))
            {
                cmd.Parameters.AddWithValue("@tenant", tenant);
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        long stamp = reader.IsDBNull(1) ? 0L : Convert.ToInt64(reader.GetValue(1), System.Globalization.CultureInfo.InvariantCulture);
                        stamps[reader.GetInt32(0)] = stamp;
                    }
                    return stamps;
                }
            }
        }

        /// <summary>
        /// A JsonException becomes null, which Load treats as a row to skip. Any other exception
        /// reaches Load's catch, and the whole load returns Unreached.
        /// </summary>
        private static StageLayoutProfile ReadProfile(string body)
        {
            try
            {
                return StageLayoutProfile.TryReadStored(body);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
