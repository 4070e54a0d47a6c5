/*
 * Stores and queries trustee assignments in a MySQL table that links rows of the people table to
 * named positions with optional start and end dates. Each public method other than
 * CreateTrusteeAssignmentsTable first calls it to create the table if it is missing. That call
 * opens and closes its own connection, and the caller then opens a new one, which it closes in a
 * finally block. A term counts as active when its end date is null or not earlier than the
 * server's current date, and the check, end and list methods all use that same test. Errors are
 * logged and shown in a dialog rather than thrown, so callers receive -1, false, or whatever list
 * was built so far.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using static PrineZo.PeopleDatabase;

namespace PrineZo
{
    public class TrusteesDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Mirrors one row of trustee_assignments; each nullable member matches a nullable column
        /// and is set to null when the reader finds DBNull.
        /// </summary>
        public struct TrusteeAssignment
        {
            public int AssignmentId { get; set; }
            public int PersonId { get; set; }
            /// <summary>
            /// The initializer leaves Position null at runtime and only silences the nullable
            /// warning; readers fill it from the NOT NULL position column.
            /// </summary>
            public string Position { get; set; } = null!;
            public string? PositionDescription { get; set; }
            public DateTime? StartDate { get; set; }
            public DateTime? EndDate { get; set; }
            public string? Notes { get; set; }
            public DateTime CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }

            /// <summary>
            /// Declaring this constructor makes the Position initializer run for new
            /// TrusteeAssignment { ... }; default(TrusteeAssignment) still skips it.
            /// </summary>
            public TrusteeAssignment()
            {
            }
        }

        public void CreateTrusteeAssignmentsTable()
        {
            // If no connection can be opened the table step is skipped silently, and the calling
            // method then fails or returns its own fallback when it tries to connect.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                // The unique key allows the same person to hold the same position again only under
                // a different start_date; MySQL unique keys accept repeated NULLs, so rows with no
                // start_date do not collide. Deleting a person removes their assignments through
                // the cascade.
                string query = @"
                    CREATE TABLE IF NOT EXISTS trustee_assignments (
                        assignment_id INT AUTO_INCREMENT PRIMARY KEY,
                        person_id INT NOT NULL,
                        position VARCHAR(100) NOT NULL,
                        position_description TEXT,
                        start_date DATE,
                        end_date DATE NULL,
                        notes TEXT,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP,
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE,
                        UNIQUE KEY uk_person_position_term (person_id, position, start_date)
                    );";

                using var cmd = new MySqlConnector.MySqlCommand(query, MelronorConnection);
                PrineZoDatabase.TryEnsureTable(cmd);
            }
            catch (Exception ex)
            {
                // A failed create is only logged, so the calling method still goes on to run its
                // own query.
                SimpleFileLogger.LogError("Error creating trustee_assignments table", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        public bool IsPersonActiveTrustee(int personId)
        {
            // Ensures the SELECT below does not fail on a database where the table was never
            // created.
            CreateTrusteeAssignmentsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            bool exists = false;

            try
            {
                // CURDATE is the server's date, so a term whose end_date is today still counts as
                // active, while one that ended yesterday does not.
                string query = @"
                    SELECT COUNT(*) FROM trustee_assignments
                    WHERE person_id = @personId
                      AND (end_date IS NULL OR end_date >= CURDATE());";

                using var cmd = new MySqlConnector.MySqlCommand(query, MelronorConnection);
                cmd.Parameters.AddWithValue("@personId", personId);

                // COUNT(*) may exceed 1 when the person holds several active positions; any count
                // above zero gives true.
                exists = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking active trustee status", ex);
                // On error the method returns false, which the caller cannot tell apart from "not
                // a trustee" except by the dialog.
                OwnedDialog.ShowMessage($"Error checking active trustee status: {ex.Message}", "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally { DisconnectFromMySqlDatabase(); }

            return exists;
        }

        /// <summary>
        /// The defaults for description and notes are empty strings, so those columns are stored as
        /// empty text. NULL is stored only when a caller passes null explicitly.
        /// </summary>
        public int AssignTrustee(
            int personId,
            string position,
            string positionDescription = "",
            DateTime? startDate = null,
            DateTime? endDate = null,
            string notes = "")
        {
            CreateTrusteeAssignmentsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return -1;

            int assignmentId = -1;

            try
            {
                string query = @"
                    INSERT INTO trustee_assignments (
                        person_id, position, position_description,
                        start_date, end_date, notes, created_at
                    ) VALUES (
                        @personId, @position, @desc,
                        @start, @end, @notes, CURRENT_TIMESTAMP
                    );";

                using var cmd = new MySqlConnector.MySqlCommand(query, MelronorConnection);
                cmd.Parameters.AddWithValue("@personId", personId);
                cmd.Parameters.AddWithValue("@position", position);
                cmd.Parameters.AddWithValue("@desc", positionDescription ?? (object)DBNull.Value);
                // A null start date is stored as NULL, which, per the unique key, never clashes
                // with another term for the same person and position.
                cmd.Parameters.AddWithValue("@start", startDate ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@end", endDate ?? (object)DBNull.Value);
                cmd.Parameters.AddWithValue("@notes", notes ?? (object)DBNull.Value);

                // A duplicate (person, position, start_date) or an unknown personId violates a key
                // and throws, so the catch returns -1.
                cmd.ExecuteNonQuery();
                // Read from the same command right after the insert, so it is the id of this row;
                // it stays -1 if anything above threw.
                assignmentId = (int)cmd.LastInsertedId;
                // Reached only after the insert succeeded, so the success prompt never follows a
                // failed insert.
                PrineZoMain.Instance.PromptForResponse("Success", $"Person assigned as trustee ({position}).", "OK");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error assigning trustee", ex);
                OwnedDialog.ShowMessage($"Error assigning trustee: {ex.Message}", "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally { DisconnectFromMySqlDatabase(); }

            return assignmentId;
        }

        /// <summary>
        /// Leaving endDate null ends the term today through COALESCE in the query; any explicit
        /// date, past or future, is written as given.
        /// </summary>
        public bool EndTrusteeTerm(int assignmentId, DateTime? endDate = null)
        {
            CreateTrusteeAssignmentsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // The WHERE clause accepts only terms still active by the shared test. A term with
                // a future end date can therefore be ended again, for example moved earlier, while
                // one already past cannot.
                string query = @"
                    UPDATE trustee_assignments SET
                        end_date = COALESCE(@endDate, CURDATE()),
                        updated_at = CURRENT_TIMESTAMP
                    WHERE assignment_id = @id
                      AND (end_date IS NULL OR end_date >= CURDATE());";

                using var cmd = new MySqlConnector.MySqlCommand(query, MelronorConnection);
                cmd.Parameters.AddWithValue("@id", assignmentId);
                cmd.Parameters.AddWithValue("@endDate", endDate ?? (object)DBNull.Value);

                int rows = cmd.ExecuteNonQuery();
                // Zero rows means no assignment has this id, or its term has already ended.
                if (rows == 0)
                {
                    OwnedDialog.ShowMessage("Term not found or already ended.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    // Returning inside try still runs the finally block, so the connection is
                    // closed on every path.
                    return false;
                }

                PrineZoMain.Instance.PromptForResponse("Success", "Trustee term ended.", "OK");
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error ending trustee term", ex);
                OwnedDialog.ShowMessage($"Error ending trustee term: {ex.Message}", "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Yields one tuple per active assignment, so a person holding two active positions appears
        /// twice.
        /// </summary>
        public List<(Person person, TrusteeAssignment assignment)> GetActiveTrustees()
        {
            var results = new List<(Person, TrusteeAssignment)>();

            CreateTrusteeAssignmentsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return results;

            try
            {
                // The assignment and person columns have distinct names (created_at versus
                // CreatedAt, person_id versus PersonId), so reading each by name below picks up
                // the intended table's value. Results are sorted by last name, then first name.
                string query = @"
                    SELECT ta.*, p.*
                    FROM trustee_assignments ta
                    INNER JOIN people p ON ta.person_id = p.PersonId
                    WHERE ta.end_date IS NULL OR ta.end_date >= CURDATE()
                    ORDER BY p.LastName, p.FirstName;";

                using var cmd = new MySqlConnector.MySqlCommand(query, MelronorConnection);
                using var reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // Nullable columns are checked with IsDBNull before reading, because the typed
                    // getters throw on NULL.
                    var assignment = new TrusteeAssignment
                    {
                        AssignmentId = reader.GetInt32("assignment_id"),
                        PersonId = reader.GetInt32("person_id"),
                        Position = reader.GetString("position"),
                        PositionDescription = reader.IsDBNull(reader.GetOrdinal("position_description")) ? null : reader.GetString("position_description"),
                        StartDate = reader.IsDBNull(reader.GetOrdinal("start_date")) ? null : reader.GetDateTime("start_date"),
                        EndDate = reader.IsDBNull(reader.GetOrdinal("end_date")) ? null : reader.GetDateTime("end_date"),
                        Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? null : reader.GetString("notes"),
                        CreatedAt = reader.GetDateTime("created_at"),
                        UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? null : reader.GetDateTime("updated_at")
                    };

                    var person = new Person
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

                    results.Add((person, assignment));
                }
            }
            catch (Exception ex)
            {
                // Rows read before the failure stay in results, so the caller may receive a
                // partial list alongside the error dialog.
                SimpleFileLogger.LogError("Error retrieving active trustees", ex);
                OwnedDialog.ShowMessage($"Error retrieving active trustees: {ex.Message}", "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally { DisconnectFromMySqlDatabase(); }

            return results;
        }
    }
}
