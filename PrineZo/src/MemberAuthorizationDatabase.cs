/*
 * Stores and queries grants of an authorization level to a person in the member_authorization
 * table over the shared Melronor connection. Each query method first calls
 * CreateMemberAuthorizationTable, which connects and disconnects on its own. The method then opens
 * its own connection with ConnectToMySqlDatabase and closes it in a finally block.
 * AssignAuthorizationLevel also runs IsPersonAuthorizedForLevel before inserting, so one
 * assignment opens and closes the connection several times. Exceptions are logged (and, outside
 * the table check, shown in a dialog), then turned into a fallback return value instead of
 * propagating.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MySqlConnector;

namespace PrineZo
{
    // Read/write the member_authorization table — grants a person a specific role
    // (authorization level) and tracks when. Extends PrineZoDatabase so it rides
    // on the shared Melronor MySQL connection; table ensured via the
    // CREATE TABLE IF NOT EXISTS guard in CreateMemberAuthorizationTable.
    public class MemberAuthorizationDatabase : PrineZoDatabase
    {
        /// <summary>
        /// One member_authorization row; Notes and UpdatedAt hold null when the column is NULL.
        /// </summary>
        public struct MemberAuthorization
        {
            public int AuthorizationId { get; set; }
            public int PersonId { get; set; }
            public int LevelId { get; set; }
            public DateTime AssignedDate { get; set; }
            public string Notes { get; set; }
            public DateTime CreatedAt { get; set; }
            /// <summary>
            /// Null for a row never updated, since updated_at has no default and is only set by ON
            /// UPDATE CURRENT_TIMESTAMP.
            /// </summary>
            public DateTime? UpdatedAt { get; set; }
        }

        /// <summary>
        /// If the connection cannot be opened it returns without logging, and errors here are only
        /// logged, never shown to the user.
        /// </summary>
        public void CreateMemberAuthorizationTable()
        {
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return;

            try
            {
                // The unique key allows one row per person and level. Both foreign keys cascade
                // deletes, so removing a person or a level drops their grants. The people and
                // authorization_levels tables must exist for the foreign keys to be created.
                string query = @"
                    CREATE TABLE IF NOT EXISTS member_authorization (
                        authorization_id INT AUTO_INCREMENT PRIMARY KEY,
                        person_id INT NOT NULL,
                        level_id INT NOT NULL,
                        assigned_date DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        notes TEXT,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP,
                        UNIQUE KEY uk_person_level (person_id, level_id),
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE,
                        FOREIGN KEY (level_id) REFERENCES authorization_levels(level_id) ON DELETE CASCADE
                    );";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    PrineZoDatabase.TryEnsureTable(cmd);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating member_authorization table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns true when a row exists for the pair; a failed connection or a query error also
        /// yields false, so false does not prove the person lacks the level.
        /// </summary>
        public bool IsPersonAuthorizedForLevel(int personId, int levelId)
        {
            // Ensure table exists via guard function
            CreateMemberAuthorizationTable();

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return false;

            // Starts false so the error path and the catch both report not authorized.
            bool isAuthorized = false;
            try
            {
                string query = @"
                    SELECT COUNT(*) FROM member_authorization
                    WHERE person_id = @personId AND level_id = @levelId;";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@personId", personId);
                    cmd.Parameters.AddWithValue("@levelId", levelId);
                    // COUNT(*) comes back as a 64-bit value, hence Convert.ToInt32; the unique key
                    // keeps it at 0 or 1.
                    isAuthorized = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking authorization", ex);
                OwnedDialog.ShowMessage("Error checking authorization: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return isAuthorized;
        }

        /// <summary>
        /// Returns the new authorization_id, or -1 when the pair is already assigned, the
        /// connection fails or the insert throws.
        /// </summary>
        public int AssignAuthorizationLevel(int personId, int levelId, string notes = "")
        {
            CreateMemberAuthorizationTable();

            // This check opens and closes its own connection before the insert connects. If the
            // check itself errors it returns false and the insert goes ahead; the unique key then
            // rejects a real duplicate, which lands in the catch and leaves -1.
            if (IsPersonAuthorizedForLevel(personId, levelId))
            {
                OwnedDialog.ShowMessage("This person already has this authorization level.", "Duplicate Assignment", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return -1;

            // Stays -1 unless both the insert and the read of LastInsertedId complete.
            int newId = -1;
            try
            {
                string query = @"
                    INSERT INTO member_authorization (
                        person_id, level_id, notes, assigned_date, created_at
                    ) VALUES (
                        @personId, @levelId, @notes, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP
                    );";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@personId", personId);
                    cmd.Parameters.AddWithValue("@levelId", levelId);
                    // A null notes argument is stored as SQL NULL; the default empty string is
                    // stored as an empty string, not NULL.
                    cmd.Parameters.AddWithValue("@notes", (object?)notes ?? DBNull.Value);

                    cmd.ExecuteNonQuery();
                    // LastInsertedId is the long AUTO_INCREMENT value MySQL assigned to
                    // authorization_id for this insert.
                    newId = (int)cmd.LastInsertedId;
                }

                // Reached only when the insert did not throw, so newId is already set by then.
                PrineZoMain.Instance.PromptForResponse("Success", "Authorization level assigned successfully.", "Continue");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error assigning authorization level", ex);
                OwnedDialog.ShowMessage("Error assigning authorization level: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return newId;
        }

        /// <summary>
        /// Returns true whenever the DELETE runs without error, even if no row matched, and false
        /// on connection failure or error.
        /// </summary>
        public bool RemoveAuthorizationLevel(int personId, int levelId)
        {
            CreateMemberAuthorizationTable();

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return false;

            try
            {
                string query = @"
                    DELETE FROM member_authorization 
                    WHERE person_id = @personId AND level_id = @levelId;";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@personId", personId);
                    cmd.Parameters.AddWithValue("@levelId", levelId);
                    
                    cmd.ExecuteNonQuery();
                }

                PrineZoMain.Instance.PromptForResponse("Success", "Authorization level removed successfully.", "Continue");
                // Returning inside try still runs the finally disconnect first.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error removing authorization level", ex);
                OwnedDialog.ShowMessage("Error removing authorization level: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns each level assigned to the person paired with its grant row, sorted by level
        /// name; an empty list means no grants, no connection or an error.
        /// </summary>
        public List<(AuthorizationLevelsDatabase.AuthorizationLevel level, MemberAuthorization auth)> GetAuthorizationsForPerson(int personId)
        {
            // Created before connecting so every exit path, including a failed connection, returns
            // a list rather than null; rows read before an exception stay in it.
            var authorizations = new List<(AuthorizationLevelsDatabase.AuthorizationLevel level, MemberAuthorization auth)>();
            
            CreateMemberAuthorizationTable();

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return authorizations;

            try
            {
                // Both tables have level_id, created_at and updated_at columns, and ma.* and al.*
                // keep both copies. Reading by name gives the same column to the auth and the
                // level, so the level's timestamps are also selected under their own aliases.
                string query = @"
                    SELECT ma.*, al.*, al.created_at AS level_created_at, al.updated_at AS level_updated_at
                    FROM member_authorization ma
                    INNER JOIN authorization_levels al ON ma.level_id = al.level_id
                    WHERE ma.person_id = @personId
                    ORDER BY al.level_name;";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@personId", personId);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Notes and updated_at are checked with IsDBNull first because
                            // GetString and GetDateTime throw on a NULL column.
                            var auth = new MemberAuthorization
                            {
                                AuthorizationId = reader.GetInt32("authorization_id"),
                                PersonId = reader.GetInt32("person_id"),
                                LevelId = reader.GetInt32("level_id"),
                                AssignedDate = reader.GetDateTime("assigned_date"),
                                Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? null : reader.GetString("notes"),
                                CreatedAt = reader.GetDateTime("created_at"),
                                UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? null : reader.GetDateTime("updated_at")
                            };

                            var level = new AuthorizationLevelsDatabase.AuthorizationLevel
                            {
                                LevelId = reader.GetInt32("level_id"),
                                LevelName = reader.GetString("level_name"),
                                LevelDescription = reader.IsDBNull(reader.GetOrdinal("level_description")) ? null : reader.GetString("level_description"),
                                CreatedAt = reader.GetDateTime("level_created_at"),
                                UpdatedAt = reader.IsDBNull(reader.GetOrdinal("level_updated_at")) ? null : reader.GetDateTime("level_updated_at")
                            };

                            authorizations.Add((level, auth));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving authorizations for person", ex);
                OwnedDialog.ShowMessage("Error retrieving authorizations for person: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return authorizations;
        }
    }
}
