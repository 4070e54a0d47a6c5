/*
 * Manages named authorization levels in a MySQL table: creating the table, adding, updating,
 * deleting, listing and fetching one level by id. Every public method other than
 * CreateAuthorizationLevelsTable first calls it, which opens, uses and closes the shared
 * connection. The method then opens the connection again for its own query and closes it in a
 * finally block. Errors in those query methods are logged and also shown in a dialog, and
 * successful add, update and delete calls show a confirmation prompt. Failures come back as -1,
 * false, an empty list or an empty struct instead of exceptions.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    public class AuthorizationLevelsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Returns without doing anything if the connection cannot be opened, and only logs errors,
        /// showing no dialog; created_at defaults to the insert time and updated_at stays NULL
        /// until a row is changed.
        /// </summary>
        public void CreateAuthorizationLevelsTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // The UNIQUE index on level_name is the final guard against duplicate names: it
                // backs up the check in AddAuthorizationLevel and rejects an update that renames a
                // level to a name already in use.
                string createTableQuery = @"
                    CREATE TABLE IF NOT EXISTS authorization_levels (
                        level_id INT AUTO_INCREMENT PRIMARY KEY,
                        level_name VARCHAR(100) NOT NULL UNIQUE,
                        level_description TEXT,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP
                    );";

                using (MySqlCommand command = new MySqlCommand(createTableQuery, MelronorConnection))
                {
                    TryEnsureTable(command);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating authorization_levels table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Counts rows whose level_name matches and reports true for any count above zero; returns
        /// false both when the name is absent and when the connection or query fails.
        /// </summary>
        public bool DoesLevelExist(string levelName)
        {
            CreateAuthorizationLevelsTable();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return false;
            }

            bool exists = false;
            try
            {
                string query = "SELECT COUNT(*) FROM authorization_levels WHERE level_name = @name;";
                using (MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@name", levelName);
                    exists = Convert.ToInt32(command.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking authorization level existence", ex);
                OwnedDialog.ShowMessage("Error checking authorization level existence: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return exists;
        }

        public int AddAuthorizationLevel(AuthorizationLevel level)
        {
            CreateAuthorizationLevelsTable(); 
            // The pre-check runs before this method connects because DoesLevelExist opens and
            // closes the connection itself. If the check fails it returns false and the insert
            // goes ahead, leaving the UNIQUE index to reject a duplicate through the error path.
            if (DoesLevelExist(level.LevelName))
            {
                OwnedDialog.ShowMessage($"Authorization level '{level.LevelName}' already exists.", "Duplicate Level", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                // Returns -1 for a duplicate name; the same value marks a failed connection or any
                // error below, as newLevelId keeps its starting value.
                return -1;
            }

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return -1;
            }

            int newLevelId = -1;
            try
            {
                string insertQuery = @"
                    INSERT INTO authorization_levels (
                        level_name, level_description, created_at
                    ) VALUES (
                        @name, @desc, CURRENT_TIMESTAMP
                    );";

                using (MySqlCommand command = new MySqlCommand(insertQuery, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@name", level.LevelName);
                    // A null description is stored as SQL NULL, which the readers below turn back
                    // into null.
                    command.Parameters.AddWithValue("@desc", level.LevelDescription ?? (object)DBNull.Value);
                    

                    command.ExecuteNonQuery();
                    // LastInsertedId is the AUTO_INCREMENT value MySQL assigned to this insert,
                    // narrowed to int to match LevelId.
                    newLevelId = (int)command.LastInsertedId;
                }
                // Reached only after the insert succeeded; a duplicate-name failure jumps to the
                // catch before this line.
                PrineZoMain.Instance.PromptForResponse("Success", $"Authorization level '{level.LevelName}' added.", "Continue", false, "", "", false, "", false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error adding authorization level", ex);
                OwnedDialog.ShowMessage("Error adding authorization level: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return newLevelId;
        }

        /// <summary>
        /// Overwrites the name and description of the row whose level_id equals level.LevelId and
        /// stamps updated_at. Returns true whenever the statement runs, even if no row had that id,
        /// and false on a failed connection or an error such as a name clash with another level.
        /// </summary>
        public bool UpdateAuthorizationLevel(AuthorizationLevel level)
        {
            CreateAuthorizationLevelsTable(); 
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                string updateQuery = @"
                    UPDATE authorization_levels SET
                        level_name = @name,
                        level_description = @desc,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE level_id = @id;";

                using (MySqlCommand command = new MySqlCommand(updateQuery, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", level.LevelId);
                    command.Parameters.AddWithValue("@name", level.LevelName);
                    command.Parameters.AddWithValue("@desc", level.LevelDescription ?? (object)DBNull.Value);
                    
                    command.ExecuteNonQuery();
                }
                PrineZoMain.Instance.PromptForResponse("Success", $"Authorization level '{level.LevelName}' updated.", "Continue", false, "", "", false, "", false);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating authorization level", ex);
                OwnedDialog.ShowMessage("Error updating authorization level: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Deletes by id and returns true whenever the statement runs, including when no row
        /// matched; only a failed connection or an error gives false.
        /// </summary>
        public bool DeleteAuthorizationLevel(int levelId)
        {
            CreateAuthorizationLevelsTable(); 
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                string deleteQuery = "DELETE FROM authorization_levels WHERE level_id = @id;";
                using (MySqlCommand command = new MySqlCommand(deleteQuery, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", levelId);
                    command.ExecuteNonQuery();
                }
                PrineZoMain.Instance.PromptForResponse("Success", "Authorization level deleted.", "Continue", false, "", "", false, "", false);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting authorization level", ex);
                OwnedDialog.ShowMessage("Error deleting authorization level: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns all levels ordered by name; after a failed connection the list is empty, and
        /// after a mid-read error it holds only the rows read before the failure.
        /// </summary>
        public List<AuthorizationLevel> GetAllAuthorizationLevels()
        {
            List<AuthorizationLevel> levels = new List<AuthorizationLevel>();
            CreateAuthorizationLevelsTable(); 
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return levels;
            }

            try
            {
                string selectQuery = "SELECT * FROM authorization_levels ORDER BY level_name;";
                using (MySqlCommand command = new MySqlCommand(selectQuery, PrineZoDatabase.MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // level_description and updated_at may be NULL, so they are checked by
                        // ordinal before reading, while level_name and created_at are NOT NULL and
                        // read directly.
                        AuthorizationLevel level = new AuthorizationLevel
                        {
                            LevelId = reader.GetInt32("level_id"),
                            LevelName = reader.GetString("level_name"),
                            LevelDescription = reader.IsDBNull(reader.GetOrdinal("level_description")) ? null : reader.GetString("level_description"),
                            CreatedAt = reader.GetDateTime("created_at"),
                            UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? (DateTime?)null : reader.GetDateTime("updated_at")
                        };
                        levels.Add(level);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving authorization levels", ex);
                OwnedDialog.ShowMessage("Error retrieving authorization levels: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return levels;
        }

        /// <summary>
        /// Starts from a default struct, so a missing id, a failed connection and an error all
        /// return LevelId 0 with a null LevelName. Since AUTO_INCREMENT ids start at 1 by default,
        /// callers can test LevelId for 0.
        /// </summary>
        public AuthorizationLevel GetAuthorizationLevelById(int levelId)
        {
            CreateAuthorizationLevelsTable(); 
            AuthorizationLevel level = new AuthorizationLevel();

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return level; 
            }

            try
            {
                // LIMIT 1 together with the primary key on level_id means at most one row is read.
                string selectQuery = "SELECT * FROM authorization_levels WHERE level_id = @id LIMIT 1;";
                using (MySqlCommand command = new MySqlCommand(selectQuery, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", levelId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            level = new AuthorizationLevel
                            {
                                LevelId = reader.GetInt32("level_id"),
                                LevelName = reader.GetString("level_name"),
                                LevelDescription = reader.IsDBNull(reader.GetOrdinal("level_description")) ? null : reader.GetString("level_description"),
                                CreatedAt = reader.GetDateTime("created_at"),
                                UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? (DateTime?)null : reader.GetDateTime("updated_at")
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving authorization level by ID", ex);
                OwnedDialog.ShowMessage("Error retrieving authorization level by ID: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
               

            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return level;
        }

        /// <summary>
        /// A value type, so each assignment or list element is a separate copy, and changing one
        /// does not change another; UpdatedAt is nullable to carry the column's NULL.
        /// </summary>
        public struct AuthorizationLevel
        {
            public int LevelId { get; set; }
            public string LevelName { get; set; }
            public string LevelDescription { get; set; }
            public DateTime CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
        }
    }
}
