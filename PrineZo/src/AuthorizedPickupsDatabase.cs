/*
 * Stores and queries which people may pick up which children, in a MySQL table whose rows link one
 * authorized person to a comma-separated list of child person IDs. Every public method first calls
 * CreateAuthorizedPickupsTable, which opens and closes its own connection. The method then opens a
 * fresh connection through the inherited helpers and closes it in a finally block, so no
 * connection stays open between calls. Child lookups use MySQL FIND_IN_SET against the stored
 * list, and removal rewrites that list in SQL. Failures are logged and shown in a dialog rather
 * than thrown, so callers see them only as false, -1, or an empty or partial list.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Relies on the base class for ConnectionAuthorization, MelronorConnection and the
    /// connect/disconnect pair; each method here must connect before using MelronorConnection and
    /// disconnect afterwards.
    /// </summary>
    public class AuthorizedPickupsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Ensures the authorized_pickups table exists in MySQL.
        /// </summary>
        public void CreateAuthorizedPickupsTable()
        {
            // If the connection cannot be opened, the method returns without creating anything,
            // and callers still go on to try their own connection.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                // The unique key compares the whole list string, so '3,5' and '5,3' for the same
                // person are two distinct rows, while inserting '3,5' twice fails. Deleting a
                // person from people removes every row where they are the authorized person, but
                // not their ID inside other rows' child lists.
                string query = @"
                    CREATE TABLE IF NOT EXISTS authorized_pickups (
                        assignment_id INT AUTO_INCREMENT PRIMARY KEY,
                        authorized_person_id INT NOT NULL,
                        child_person_ids VARCHAR(255) NOT NULL,   -- comma-separated Person IDs
                        relationship VARCHAR(100) DEFAULT '',
                        assigned_date DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        notes TEXT,
                        UNIQUE KEY uk_auth_child (authorized_person_id, child_person_ids),
                        FOREIGN KEY (authorized_person_id) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";

                using (var cmd = new MySqlCommand(query, MelronorConnection))
                {
                    TryEnsureTable(cmd);
                }
            }
            catch (Exception ex)
            {
                // Table-creation errors are only logged, not shown; the calling method continues
                // with its own connection and query.
                SimpleFileLogger.LogError("Error creating authorized_pickups table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Verifies if an authorized person is legally allowed to check out/pick up a specific child.
        /// </summary>
        public bool IsPersonAuthorizedForChild(int authorizedPersonId, int childPersonId)
        {
            // Runs before connecting because it closes the connection itself in its finally block;
            // calling it after ConnectToMySqlDatabase would close the connection this method is
            // about to use.
            CreateAuthorizedPickupsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            // Stays false on a connection failure or an exception, so callers cannot tell an error
            // from a missing authorization.
            bool isAuthorized = false;
            try
            {
                // FIND_IN_SET matches whole list entries: with child_person_ids '4,12,7', child 12
                // is at position 2 and counts, while child 1 gives 0 and does not match even
                // though it is part of 12.
                string query = @"
                    SELECT COUNT(*) FROM authorized_pickups
                    WHERE authorized_person_id = @authId
                      AND FIND_IN_SET(@childId, child_person_ids) > 0;";

                using (var cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@authId", authorizedPersonId);
                    cmd.Parameters.AddWithValue("@childId", childPersonId);
                    int count = Convert.ToInt32(cmd.ExecuteScalar());
                    isAuthorized = count > 0;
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
        /// Authorizes a person for pickup on behalf of a family/child. Returns assignment ID.
        /// </summary>
        public int AuthorizePickupPerson(int authorizedPersonId, string childPersonIdsCsv, string relationship = "", string notes = "")
        {
            CreateAuthorizedPickupsTable();

            // Rejected before connecting; otherwise the list is stored exactly as given, with no
            // trimming or checking of the IDs.
            if (string.IsNullOrWhiteSpace(childPersonIdsCsv))
            {
                OwnedDialog.ShowMessage("No children specified for authorization.", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return -1;

            // -1 is returned for empty input, a failed connection or a failed insert, including a
            // duplicate person and list pair rejected by the unique key.
            int assignmentId = -1;
            try
            {
                string query = @"
                    INSERT INTO authorized_pickups (
                        authorized_person_id, child_person_ids, relationship, notes, assigned_date
                    ) VALUES (
                        @authId, @childIds, @rel, @notes, CURRENT_TIMESTAMP
                    );";

                using (var cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@authId", authorizedPersonId);
                    cmd.Parameters.AddWithValue("@childIds", childPersonIdsCsv);
                    cmd.Parameters.AddWithValue("@rel", relationship ?? "");
                    // A null relationship becomes an empty string, while a null notes value is
                    // stored as SQL NULL; GetAuthorizedPickupsForChild turns both back into empty
                    // strings.
                    cmd.Parameters.AddWithValue("@notes", (object?)notes ?? DBNull.Value);
                    
                    cmd.ExecuteNonQuery();
                    // LastInsertedId is the AUTO_INCREMENT assignment_id produced by this insert
                    // on this connection, narrowed from long to int.
                    assignmentId = (int)cmd.LastInsertedId;
                }

                // The success prompt is inside the try block, so it appears only after the insert
                // completed without an exception.
                PrineZoMain.Instance.PromptForResponse(
                    "Authorization Success",
                    "Pickup authorization recorded successfully.",
                    "Continue",
                    false,
                    "",
                    "",
                    false,
                    "",
                    false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error authorizing pickup person", ex);
                OwnedDialog.ShowMessage("Error authorizing pickup person: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return assignmentId;
        }

        /// <summary>
        /// Removes pickup authorization for a specific person across children (or all).
        /// </summary>
        public bool RemoveAuthorization(int authorizedPersonId, string? childPersonIdsCsv = null)
        {
            CreateAuthorizedPickupsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            try
            {
                string query;
                // A null or blank list means every row for this person is deleted, whatever
                // children it holds.
                if (string.IsNullOrWhiteSpace(childPersonIdsCsv))
                {
                    query = "DELETE FROM authorized_pickups WHERE authorized_person_id = @authId;";
                }
                else
                {
                    // Each listed child is taken out of the stored lists one at a time, and rows
                    // left with no children (or duplicating another row) are deleted.
                    query = @"
                        UPDATE IGNORE authorized_pickups
                        SET child_person_ids = TRIM(BOTH ',' FROM REPLACE(CONCAT(',', child_person_ids, ','), CONCAT(',', @childId, ','), ','))
                        WHERE authorized_person_id = @authId
                          AND FIND_IN_SET(@childId, child_person_ids) > 0;
                        DELETE FROM authorized_pickups 
                        WHERE authorized_person_id = @authId 
                          AND (child_person_ids = '' OR FIND_IN_SET(@childId, child_person_ids) > 0);";
                }

                using (var cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@authId", authorizedPersonId);
                    if (!string.IsNullOrWhiteSpace(childPersonIdsCsv))
                    {
                        // One parameter object is reused: its Value is replaced for each child,
                        // and the same two-statement batch runs again.
                        var childParam = cmd.Parameters.AddWithValue("@childId", "");
                        // For stored '4,12,7' and child 12, the UPDATE wraps the list as
                        // ',4,12,7,', replaces ',12,' with ',' to get ',4,7,', and trims the outer
                        // commas to '4,7'. For stored '12' the result is '', and the DELETE then
                        // removes the row. Blank entries, as in '3,,5', are skipped.
                        foreach (string childId in childPersonIdsCsv.Split(','))
                        {
                            if (string.IsNullOrWhiteSpace(childId)) continue;
                            childParam.Value = childId.Trim();
                            // Each child is applied in its own execution with no surrounding
                            // transaction, so an exception partway through leaves the earlier
                            // children already removed.
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        cmd.ExecuteNonQuery();
                    }
                }

                PrineZoMain.Instance.PromptForResponse(
                    "Authorization Removed",
                    "Pickup authorization removed successfully.",
                    "Continue",
                    false,
                    "",
                    "",
                    false,
                    "",
                    false);
                // Success is reported even when no row matched the person or children; the finally
                // block still disconnects after this return.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error removing authorization", ex);
                OwnedDialog.ShowMessage("Error removing authorization: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Retrieves all people authorized to pick up a specific child.
        /// </summary>
        public List<(PeopleDatabase.Person Person, string Relationship, string Notes)> GetAuthorizedPickupsForChild(int childPersonId)
        {
            // Created before any database work, so an empty list is returned on connection
            // failure, and rows read before an exception remain in the returned list.
            var authorizedList = new List<(PeopleDatabase.Person Person, string Relationship, string Notes)>();
            CreateAuthorizedPickupsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return authorizedList;

            try
            {
                // A person with several rows that list this child, for example '3' and '3,5' for
                // child 3, appears once per row.
                string query = @"
                    SELECT ap.authorized_person_id, ap.relationship, ap.notes,
                           p.PersonId, p.FirstName, p.LastName, p.PreferredName, p.Gender, p.MaritalStatus,
                           p.BirthDate, p.Email, p.CellPhone, p.Portrait,
                           p.FamilyRole, p.CreatedAt, p.UpdatedAt
                    FROM authorized_pickups ap
                    INNER JOIN people p ON ap.authorized_person_id = p.PersonId
                    WHERE FIND_IN_SET(@childId, ap.child_person_ids) > 0
                    ORDER BY p.LastName, p.FirstName;";

                using (var cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@childId", childPersonId);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Nullable columns are checked with IsDBNull before reading, while
                            // PersonId, FirstName, LastName and CreatedAt are read directly.
                            var person = new PeopleDatabase.Person
                            {
                                PersonId = reader.GetInt32("PersonId"),
                                FirstName = reader.GetString("FirstName"),
                                LastName = reader.GetString("LastName"),
                                PreferredName = reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? null : reader.GetString("PreferredName"),
                                Gender = reader.IsDBNull(reader.GetOrdinal("Gender")) ? null : reader.GetString("Gender"),
                                MaritalStatus = reader.IsDBNull(reader.GetOrdinal("MaritalStatus")) ? null : reader.GetString("MaritalStatus"),
                                BirthDate = reader.IsDBNull(reader.GetOrdinal("BirthDate")) ? null : reader.GetDateTime("BirthDate"),
                                Email = reader.IsDBNull(reader.GetOrdinal("Email")) ? null : reader.GetString("Email"),
                                CellPhone = reader.IsDBNull(reader.GetOrdinal("CellPhone")) ? null : reader.GetString("CellPhone"),
                                Portrait = reader.IsDBNull(reader.GetOrdinal("Portrait")) ? null : (byte[])reader["Portrait"],
                                FamilyRole = reader.IsDBNull(reader.GetOrdinal("FamilyRole")) ? null : reader.GetString("FamilyRole"),
                                CreatedAt = reader.GetDateTime("CreatedAt"),
                                UpdatedAt = reader.IsDBNull(reader.GetOrdinal("UpdatedAt")) ? null : reader.GetDateTime("UpdatedAt")
                            };

                            // relationship and notes come from authorized_pickups, not from
                            // people, and a NULL in either becomes an empty string.
                            string rel = reader.IsDBNull(reader.GetOrdinal("relationship")) ? "" : reader.GetString("relationship");
                            string notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? "" : reader.GetString("notes");

                            authorizedList.Add((person, rel, notes));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving authorized pickups for child", ex);
                OwnedDialog.ShowMessage("Error retrieving authorized pickups for child: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return authorizedList;
        }

        /// <summary>
        /// Represents a single authorized pickup assignment record.
        /// </summary>
        public struct AuthorizedPickupAssignment
        {
            /// <summary>
            /// The properties mirror the authorized_pickups columns one for one, with nullable
            /// types for the columns that may be absent.
            /// </summary>
            public int AssignmentId { get; set; }
            public int AuthorizedPersonId { get; set; }
            public string? ChildPersonIds { get; set; }         // Comma-separated Person IDs
            public string? Relationship { get; set; }
            public DateTime? AssignedDate { get; set; }
            public string? Notes { get; set; }
        }
    }
}
