/*
 * Keeps staff position assignments for people in a MySQL table. It extends PrineZoDatabase for
 * connecting, disconnecting and the shared MelronorConnection. Each of the four query methods
 * first calls CreateStaffAssignmentsTable, which connects and disconnects on its own. The method
 * then connects again, runs one parameterized command on the shared connection, and disconnects in
 * a finally block. Ending an assignment sets date_terminated rather than deleting the row. A row
 * counts as current while date_terminated is NULL or falls on or after today. Failures are
 * reported through return values: -1, false or an empty list.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Staff position assignments per person. Every public method first ensures the table exists,
    /// then opens and closes its own connection. Errors are logged and shown in a dialog, not
    /// thrown.
    /// </summary>
    public class StaffDatabase : PrineZoDatabase
    {
        #region Staff Assignment Structs

        /// <summary>
        /// Mirrors one staff_assignments row, and only GetActiveStaff fills it. Because it is a
        /// struct, the copy stored in a returned tuple is independent, so changing it never writes
        /// back to the list or the database.
        /// </summary>
        public struct StaffAssignment
        {
            /// <summary>
            /// The AUTO_INCREMENT key, and the value EndStaffAssignment expects as its
            /// assignmentId.
            /// </summary>
            public int AssignmentId { get; set; }
            public int PersonId { get; set; }
            public string? Position { get; set; }
            public string? PositionDescription { get; set; }
            /// <summary>
            /// Read from a DATE column, so the time part is always midnight. It is also part of the
            /// unique key with person and position.
            /// </summary>
            public DateTime? DateHired { get; set; }
            /// <summary>
            /// NULL means the assignment has not ended. A date of today or later still counts as
            /// current in both queries.
            /// </summary>
            public DateTime? DateTerminated { get; set; }
            public string? Notes { get; set; }
            public DateTime CreatedAt { get; set; }
            /// <summary>
            /// Stays NULL after insert until the row is updated, for example by EndStaffAssignment,
            /// which also sets it explicitly.
            /// </summary>
            public DateTime? UpdatedAt { get; set; }
        }

        #endregion

        #region Staff Tables Creation

        /// <summary>
        /// The unique key (person_id, position, date_hired) rejects adding the same position twice
        /// with the same hire date. Deleting a person cascades to their assignments.
        /// </summary>
        public void CreateStaffAssignmentsTable()
        {
            // If the connection cannot be opened, the method does nothing and writes no log entry
            // here.
            if (this.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                try
                {
                    string query = @"
                    CREATE TABLE IF NOT EXISTS staff_assignments (
                        assignment_id INT AUTO_INCREMENT PRIMARY KEY,
                        person_id INT NOT NULL,
                        position VARCHAR(100) NOT NULL,
                        position_description TEXT,
                        date_hired DATE,
                        date_terminated DATE NULL,
                        notes TEXT,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP,
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE,
                        UNIQUE KEY uk_person_position_term (person_id, position, date_hired)
                    );";

                    using (MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                    {
                        // CREATE TABLE IF NOT EXISTS makes repeat calls no-ops, which lets every
                        // method call this first. An existing table is not altered to match this
                        // definition.
                        TryEnsureTable(command);
                    }
                }
                catch (Exception ex)
                {
                    // Only logged, with no dialog. The calling method still goes on to its own
                    // connect attempt.
                    SimpleFileLogger.LogError("Error creating staff_assignments table", ex);
                }
                finally
                {
                    // Releases the shared connection even when creation failed, before the caller
                    // reconnects.
                    this.DisconnectFromMySqlDatabase();
                }
            }
        }

        #endregion

        #region Staff Assignment Management

        /// <summary>
        /// Check if a person is an active staff member (not terminated)
        /// </summary>
        public bool IsPersonActiveStaff(int personId)
        {
            // Runs table creation on every call. It opens and closes its own connection before
            // this method opens a fresh one.
            CreateStaffAssignmentsTable();

            if (!this.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                // A failed connection returns false, the same answer as "not staff".
                return false;
            }

            bool isActive = false;
            try
            {
                // A person stays active through the termination date itself: date_terminated >=
                // CURDATE() still counts, so ending with today's date keeps them active until
                // tomorrow.
                string query = @"
                    SELECT COUNT(*) FROM staff_assignments
                    WHERE person_id = @personId
                      AND (date_terminated IS NULL OR date_terminated >= CURDATE());";

                using (MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@personId", personId);
                    // COUNT returns a single row. For example, one assignment ended yesterday plus
                    // one with NULL gives a count of 1, so the result is true.
                    isActive = Convert.ToInt32(command.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking active staff status", ex);
                // After a query error the dialog is shown and isActive stays false.
                OwnedDialog.ShowMessage($"Error checking active staff status: {ex.Message}", "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                this.DisconnectFromMySqlDatabase();
            }

            return isActive;
        }

        /// <summary>
        /// Assign a staff position to a person
        /// </summary>
        public int AssignStaff(int personId, string position, string positionDescription = "",
            DateTime? dateHired = null, string notes = "")
        {
            CreateStaffAssignmentsTable();

            if (!this.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                // -1 tells the caller no row was inserted.
                return -1;
            }

            int assignmentId = -1;
            try
            {
                string query = @"
                    INSERT INTO staff_assignments (
                        person_id, position, position_description,
                        date_hired, notes, created_at
                    ) VALUES (
                        @personId, @position, @desc,
                        @hired, @notes, CURRENT_TIMESTAMP
                    );";

                using (MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@personId", personId);
                    // position is NOT NULL. A null position, or a second insert with the same
                    // person, position and hire date, fails and ends in the catch with -1.
                    command.Parameters.AddWithValue("@position", position);
                    // The defaults are empty strings, so NULL is stored only when a caller passes
                    // null explicitly.
                    command.Parameters.AddWithValue("@desc", positionDescription ?? (object)DBNull.Value);
                    // A null hire date is stored as NULL. The unique key treats NULLs as distinct,
                    // so repeated assignments without a hire date are never rejected.
                    command.Parameters.AddWithValue("@hired", dateHired.HasValue ? (object)dateHired.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@notes", notes ?? (object)DBNull.Value);

                    command.ExecuteNonQuery();
                    // LastInsertedId is the AUTO_INCREMENT value of this insert, narrowed from
                    // long to int.
                    assignmentId = (int)command.LastInsertedId;
                }

                // On success a dialog is shown before returning, so this method is for interactive
                // use only.
                PrineZoMain.Instance.PromptForResponse("Success", $"Person assigned to staff position ({position}).",
                    "Continue", false, "", "", false, "", false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error assigning staff", ex);
                // assignmentId is set before the success prompt. If the prompt itself throws, this
                // error dialog appears but the inserted id is still returned.
                OwnedDialog.ShowMessage($"Error assigning staff: {ex.Message}", "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                this.DisconnectFromMySqlDatabase();
            }

            return assignmentId;
        }

        /// <summary>
        /// End a staff assignment
        /// </summary>
        public bool EndStaffAssignment(int assignmentId, DateTime? terminationDate = null)
        {
            CreateStaffAssignmentsTable();

            if (!this.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                // Connection failure returns false without any dialog, unlike a missing row.
                return false;
            }

            try
            {
                // COALESCE uses the given date, or today when the parameter is NULL. The
                // date_terminated IS NULL condition lets an assignment be ended only once, so a
                // second call updates nothing.
                string query = @"
                    UPDATE staff_assignments SET
                        date_terminated = COALESCE(@termDate, CURDATE()),
                        updated_at = CURRENT_TIMESTAMP
                    WHERE assignment_id = @id
                      AND date_terminated IS NULL;";

                using (MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", assignmentId);
                    // The value goes into a DATE column, so any time-of-day part of
                    // terminationDate is dropped.
                    command.Parameters.AddWithValue("@termDate",
                        terminationDate.HasValue ? (object)terminationDate.Value : DBNull.Value);

                    int rows = command.ExecuteNonQuery();
                    // Zero rows covers both an unknown id and an assignment already ended. The
                    // early return still passes through the finally and disconnects.
                    if (rows == 0)
                    {
                        OwnedDialog.ShowMessage("Assignment not found or already terminated.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return false;
                    }
                }

                // Reached only when the update changed a row.
                PrineZoMain.Instance.PromptForResponse("Success", "Staff assignment ended.",
                    "Continue", false, "", "", false, "", false);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error ending staff assignment", ex);
                OwnedDialog.ShowMessage($"Error ending staff assignment: {ex.Message}", "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                // Returns false after showing the error, and the finally still disconnects.
                return false;
            }
            finally
            {
                this.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Get all current (non-terminated) staff with their assignment info
        /// </summary>
        public List<(PeopleDatabase.Person Person, StaffAssignment Assignment)> GetActiveStaff()
        {
            var staff = new List<(PeopleDatabase.Person, StaffAssignment)>();

            CreateStaffAssignmentsTable();

            if (!this.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                // A failed connection gives an empty list, the same result as having no current
                // staff.
                return staff;
            }

            try
            {
                // Lists one row per current assignment, so a person holding two positions appears
                // twice. Same-day terminations are still included, as in IsPersonActiveStaff.
                string query = @"
                    SELECT sa.*, p.*
                    FROM staff_assignments sa
                    INNER JOIN people p ON sa.person_id = p.PersonId
                    WHERE sa.date_terminated IS NULL OR sa.date_terminated >= CURDATE()
                    ORDER BY p.LastName, p.FirstName;";

                // Both tables are selected with *, so columns are looked up by name below instead
                // of by position.
                using (MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Nullable columns are checked with IsDBNull before reading. position and
                        // created_at are NOT NULL in the table and are read directly.
                        var assignment = new StaffAssignment
                        {
                            AssignmentId = reader.GetInt32("assignment_id"),
                            PersonId = reader.GetInt32("person_id"),
                            Position = reader.GetString("position"),
                            PositionDescription = reader.IsDBNull(reader.GetOrdinal("position_description")) ? null : reader.GetString("position_description"),
                            DateHired = reader.IsDBNull(reader.GetOrdinal("date_hired")) ? null : reader.GetDateTime("date_hired"),
                            DateTerminated = reader.IsDBNull(reader.GetOrdinal("date_terminated")) ? null : reader.GetDateTime("date_terminated"),
                            Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? null : reader.GetString("notes"),
                            CreatedAt = reader.GetDateTime("created_at"),
                            UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? null : reader.GetDateTime("updated_at")
                        };

                        // FirstName and LastName are read without a NULL check and must be
                        // non-NULL in people. Portrait is cast directly to a byte array.
                        var person = new PeopleDatabase.Person
                        {
                            PersonId = reader.GetInt32("PersonId"),
                            FirstName = reader.GetString("FirstName"),
                            LastName = reader.GetString("LastName"),
                            PreferredName = reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? null : reader.GetString("PreferredName"),
                            Portrait = reader.IsDBNull(reader.GetOrdinal("Portrait")) ? null : (byte[])reader["Portrait"]
                        };

                        // The tuple stores copies of both values, and the list keeps the SQL order
                        // by last name, then first name.
                        staff.Add((person, assignment));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving active staff", ex);
                // Rows read before the error stay in staff, so the returned list may be partial
                // rather than empty.
                OwnedDialog.ShowMessage($"Error retrieving active staff: {ex.Message}", "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                this.DisconnectFromMySqlDatabase();
            }

            // Empty when nothing matched, when the connection failed or when the first read
            // failed.
            return staff;
        }

        #endregion
    }
}
