/*
 * Stores, checks and reads prayer requests in a MySQL table through the inherited
 * MelronorConnection. Each operation opens the connection with ConnectToMySqlDatabase, runs one
 * parameterized command, and closes it in a finally block. All operations except deletion first
 * call CreatePrayerRequestsTable, which opens and closes its own connection, so connections are
 * opened one after another rather than nested. Failures are logged and, except during table
 * creation, shown in a dialog; the method then returns a fallback value: false, -1, or the rows
 * read so far. The four list queries and the summary list share one private reader that takes a
 * WHERE fragment and sorts newest first.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    public class PrayerRequestsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Value type mirroring one prayer_requests row; it is copied when passed, so changes a
        /// method makes to its parameter don't reach the caller. Id is only filled when reading;
        /// the insert statements never send it.
        /// </summary>
        public struct PrayerRequest
        {
            public int Id { get; set; }
            public int? PersonId { get; set; }
            public string? SummarizedPrayerRequest { get; set; }
            public string? FullPrayerRequest { get; set; }
            /// <summary>
            /// Always sent on insert, so the column's CURRENT_TIMESTAMP default isn't used; a
            /// struct left unset carries default(DateTime).
            /// </summary>
            public DateTime DateSubmitted { get; set; }
            public DateTime DateUpdated { get; set; }
            public bool IncludeInPowerPoint { get; set; }
            public bool StaffOnly { get; set; }
            public bool Answered { get; set; }
            public bool Active { get; set; }
        }

        // ------------------- Table Creation -------------------
        public void CreatePrayerRequestsTable()
        {
            // A failed connection ends the method silently here, and callers still go on to
            // connect for their own work.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                    // person_id is nullable and is set to NULL when the referenced people row is
                    // deleted, so requests outlive the person; the foreign key requires a people
                    // table keyed by PersonId.
                    string query = @"
                    CREATE TABLE IF NOT EXISTS prayer_requests (
                        id INT AUTO_INCREMENT PRIMARY KEY,
                        person_id INT NULL,
                        summarized_prayer_request VARCHAR(255) NOT NULL,
                        prayer_request TEXT NOT NULL,
                        date_submitted DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        date_updated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
                        include_in_powerpoint BOOLEAN DEFAULT FALSE,
                        staff_only BOOLEAN DEFAULT FALSE,
                        answered BOOLEAN DEFAULT FALSE,
                        active BOOLEAN DEFAULT TRUE,
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE SET NULL
                    );";

                using (var command = new MySqlCommand(query, MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                // Runs on the same open connection, after the CREATE statement.
                EnsurePrayerRequestsSchema();
            }
            catch (Exception ex)
            {
                // Only logged, not shown: callers carry on and report their own errors if the
                // table turns out to be unusable.
                SimpleFileLogger.LogError("Error creating prayer_requests table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // ------------------- Check If Prayer Request Exists -------------------
        public bool DoesPrayerRequestExist(PrayerRequest prayerRequest)
        {
            // Ensures the table before connecting; that call closes its own connection, so this
            // one is opened fresh.
            CreatePrayerRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            bool exists = false;

            try
            {
                // Matches on summary plus person, and the IS NULL pair makes two NULL person ids
                // count as equal, which plain = does not. Example: summary "Healing" with PersonId
                // null matches a stored row with that summary and person_id NULL, but not one with
                // person_id 7.
                string query = @"
                    SELECT COUNT(*) FROM prayer_requests 
                    WHERE summarized_prayer_request = @summarized 
                      AND (person_id = @personId OR (person_id IS NULL AND @personId IS NULL));";

                using (var command = new MySqlCommand(query, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@summarized", (object?)prayerRequest.SummarizedPrayerRequest ?? DBNull.Value);
                    command.Parameters.AddWithValue("@personId", prayerRequest.PersonId.HasValue ? (object)prayerRequest.PersonId.Value : DBNull.Value);

                    // Convert.ToInt32 accepts whatever boxed numeric type COUNT(*) returns, and
                    // any count above zero means a duplicate.
                    exists = Convert.ToInt32(command.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking if prayer request exists", ex);
                // On error exists stays false, so a failed check lets CreateNewPrayerRequest go
                // ahead with the insert.
                OwnedDialog.ShowMessage($"Error checking if prayer request exists: {ex.Message}", "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return exists;
        }

        // ------------------- Create New Prayer Request -------------------
        public int CreateNewPrayerRequest(PrayerRequest prayerRequest)
        {
            // DoesPrayerRequestExist calls this again, and both calls finish before this method
            // opens its own connection.
            CreatePrayerRequestsTable();

            if (DoesPrayerRequestExist(prayerRequest))
            {
                OwnedDialog.ShowMessage("A prayer request with this summary already exists for this person.", "Duplicate Prayer Request", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // -1 is also returned on connection failure or an insert error, so callers can't
                // tell these cases apart by the value alone.
                return -1;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return -1;

            int newId = -1;

            try
            {
                string insertQuery = @"
                    INSERT INTO prayer_requests (
                        person_id, summarized_prayer_request, prayer_request,
                        date_submitted, date_updated,
                        include_in_powerpoint, staff_only, answered, active
                    ) VALUES (
                        @personId, @summarized, @full,
                        @submitted, @updated,
                        @powerpoint, @staffOnly, @answered, @active
                    );";

                using (var command = new MySqlCommand(insertQuery, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@personId", prayerRequest.PersonId.HasValue ? (object)prayerRequest.PersonId.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@summarized", (object?)prayerRequest.SummarizedPrayerRequest ?? DBNull.Value);
                    command.Parameters.AddWithValue("@full", (object?)prayerRequest.FullPrayerRequest ?? DBNull.Value);
                    command.Parameters.AddWithValue("@submitted", prayerRequest.DateSubmitted);
                    command.Parameters.AddWithValue("@updated", prayerRequest.DateUpdated);
                    command.Parameters.AddWithValue("@powerpoint", prayerRequest.IncludeInPowerPoint);
                    command.Parameters.AddWithValue("@staffOnly", prayerRequest.StaffOnly);
                    command.Parameters.AddWithValue("@answered", prayerRequest.Answered);
                    command.Parameters.AddWithValue("@active", prayerRequest.Active);

                    command.ExecuteNonQuery();
                    // LastInsertedId is the AUTO_INCREMENT id of this insert as a long, narrowed
                    // to int; if ExecuteNonQuery throws, newId stays -1.
                    newId = (int)command.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating new prayer request", ex);
                OwnedDialog.ShowMessage($"Error creating new prayer request: {ex.Message}", "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return newId;
        }

        // ------------------- Save (Insert or Update) Prayer Request -------------------
        public void SavePrayerRequest(PrayerRequest prayerRequest)
        {
            // Unlike CreateNewPrayerRequest, no duplicate check runs here and no id is returned.
            CreatePrayerRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                // The id column isn't supplied, so the UPDATE branch fires only when the new row
                // collides with a unique key on the table. On a collision, person_id,
                // summarized_prayer_request and date_submitted keep their stored values while the
                // listed columns take the new ones. Without a collision, this inserts a new row.
                string query = @"
                    INSERT INTO prayer_requests (
                        person_id, summarized_prayer_request, prayer_request,
                        date_submitted, date_updated,
                        include_in_powerpoint, staff_only, answered, active
                    ) VALUES (
                        @personId, @summarized, @full,
                        @submitted, @updated,
                        @powerpoint, @staffOnly, @answered, @active
                    )
                    ON DUPLICATE KEY UPDATE
                        prayer_request = VALUES(prayer_request),
                        date_updated = VALUES(date_updated),
                        include_in_powerpoint = VALUES(include_in_powerpoint),
                        staff_only = VALUES(staff_only),
                        answered = VALUES(answered),
                        active = VALUES(active);";

                using (var command = new MySqlCommand(query, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@personId", prayerRequest.PersonId.HasValue ? (object)prayerRequest.PersonId.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@summarized", (object?)prayerRequest.SummarizedPrayerRequest ?? DBNull.Value);
                    command.Parameters.AddWithValue("@full", (object?)prayerRequest.FullPrayerRequest ?? DBNull.Value);
                    command.Parameters.AddWithValue("@submitted", prayerRequest.DateSubmitted);
                    command.Parameters.AddWithValue("@updated", prayerRequest.DateUpdated);
                    command.Parameters.AddWithValue("@powerpoint", prayerRequest.IncludeInPowerPoint);
                    command.Parameters.AddWithValue("@staffOnly", prayerRequest.StaffOnly);
                    command.Parameters.AddWithValue("@answered", prayerRequest.Answered);
                    command.Parameters.AddWithValue("@active", prayerRequest.Active);

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving prayer request", ex);
                OwnedDialog.ShowMessage($"Error saving prayer request: {ex.Message}", "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // ------------------- Delete Prayer Request -------------------
        public void DeletePrayerRequest(int prayerRequestID)
        {
            // No CreatePrayerRequestsTable call here, unlike the other operations.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                string query = @"DELETE FROM prayer_requests WHERE id = @id;";

                using (var command = new MySqlCommand(query, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", prayerRequestID);
                    command.ExecuteNonQuery();
                }

                // Shown once ExecuteNonQuery returns without throwing; the affected-row count
                // isn't read.
                PrineZoMain.Instance.PromptForResponse("Database Response", "Prayer request deleted successfully.", "Continue", false, "", "", false, "", false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting prayer request", ex);
                OwnedDialog.ShowMessage($"Error deleting prayer request: {ex.Message}", "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // ------------------- Retrieval Methods -------------------
        public List<PrayerRequest> GetAllPrayerRequests()
        {
            // Only requests that aren't anchored to a class or a notification,
            // and that haven't been moved.
            return GetPrayerRequestsByCondition(
                "(class_id IS NULL OR class_id = 0)" +
                " AND (notification_id IS NULL OR notification_id = 0)" +
                " AND (approval_status IS NULL OR approval_status <> 'Moved')");
        }

        /// <summary>
        /// Unlike GetAllPrayerRequests, this filter keeps Moved requests and any approval status,
        /// but drops inactive ones.
        /// </summary>
        public List<PrayerRequest> GetActivePrayerRequests()
        {
            return GetPrayerRequestsByCondition(
                "active = 1 AND (class_id IS NULL OR class_id = 0)" +
                " AND (notification_id IS NULL OR notification_id = 0)");
        }

        /// <summary>
        /// staff_only NULL counts as not staff-only, matching how the reader maps NULL booleans to
        /// false.
        /// </summary>
        public List<PrayerRequest> GetActivePrayerRequestsToIncludeInPowerPoint()
        {
            // class_private keeps private class posts out of the PowerPoint
            // regardless of the StaffOnly setting.
            return GetPrayerRequestsByCondition(
                "active = 1 AND include_in_powerpoint = 1 AND (staff_only = 0 OR staff_only IS NULL)" +
                " AND (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0)" +
                " AND (class_private = 0 OR class_private IS NULL)");
        }

        /// <summary>Trimmed summaries of prayer requests that are active, PowerPoint-approved, and approved (or not moderated).</summary>
        public List<string> ListSummariesApprovedForSharing()
        {
            // Uses the PowerPoint filter plus approval_status NULL or 'Approved', so Pending,
            // Rejected and Moved rows are left out.
            var list = new List<string>();
            // Rows arrive newest first from the shared reader, and the list keeps that order.
            foreach (var request in GetPrayerRequestsByCondition(
                "active = 1 AND include_in_powerpoint = 1 AND (staff_only = 0 OR staff_only IS NULL)" +
                " AND (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0)" +
                " AND (class_private = 0 OR class_private IS NULL)" +
                " AND (approval_status IS NULL OR approval_status = 'Approved')"))
            {
                // A null summary becomes empty; "  Healing " yields "Healing", and a summary of
                // only spaces is skipped, so the list holds no blank entries.
                string trimmed = (request.SummarizedPrayerRequest ?? string.Empty).Trim();
                if (trimmed.Length > 0)
                    list.Add(trimmed);
            }
            return list;
        }

        /// <summary>
        /// Answered requests count as closed even while still active, so such a row can appear both
        /// here and in GetActivePrayerRequests.
        /// </summary>
        public List<PrayerRequest> GetClosedPrayerRequests()
        {
            // Closed = inactive or answered.  Pending, rejected and moved
            // requests are hidden, as are class and notification requests.
            return GetPrayerRequestsByCondition(
                "(active = 0 OR answered = 1)" +
                " AND (approval_status IS NULL OR approval_status NOT IN ('Pending', 'Rejected', 'Moved'))" +
                " AND (class_id IS NULL OR class_id = 0)" +
                " AND (notification_id IS NULL OR notification_id = 0)");
        }

        /// <summary>
        /// whereClause is spliced into the SQL text as written, not bound as a parameter, so each
        /// caller passes a fixed fragment. The fragment decides which rows are returned, while the
        /// columns and sort order are the same for every caller.
        /// </summary>
        private List<PrayerRequest> GetPrayerRequestsByCondition(string whereClause)
        {
            var requests = new List<PrayerRequest>();
            CreatePrayerRequestsTable();

            // A connection failure returns the empty list, which looks the same as a query with no
            // matches.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return requests;

            try
            {
                string query = @"
                    SELECT id, person_id, summarized_prayer_request, prayer_request,
                           date_submitted, date_updated,
                           include_in_powerpoint, staff_only, answered, active
                    FROM prayer_requests
                    WHERE " + whereClause + @"
                    ORDER BY date_submitted DESC;";

                // Both using blocks end before the finally block runs, so the reader is disposed
                // before the connection is closed.
                using (var command = new MySqlCommand(query, MelronorConnection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // NULL columns map to defaults instead of throwing: NULL dates become
                        // DateTime.MinValue and NULL booleans become false, so a row with active
                        // NULL reads as Active = false.
                        var request = new PrayerRequest
                        {
                            Id = reader.GetInt32("id"),
                            PersonId = reader.IsDBNull(reader.GetOrdinal("person_id")) ? null : reader.GetInt32("person_id"),
                            SummarizedPrayerRequest = reader.IsDBNull(reader.GetOrdinal("summarized_prayer_request")) ? null : reader.GetString("summarized_prayer_request"),
                            FullPrayerRequest = reader.IsDBNull(reader.GetOrdinal("prayer_request")) ? null : reader.GetString("prayer_request"),
                            DateSubmitted = reader.IsDBNull(reader.GetOrdinal("date_submitted")) ? DateTime.MinValue : reader.GetDateTime("date_submitted"),
                            DateUpdated = reader.IsDBNull(reader.GetOrdinal("date_updated")) ? DateTime.MinValue : reader.GetDateTime("date_updated"),
                            IncludeInPowerPoint = !reader.IsDBNull(reader.GetOrdinal("include_in_powerpoint")) && reader.GetBoolean("include_in_powerpoint"),
                            StaffOnly = !reader.IsDBNull(reader.GetOrdinal("staff_only")) && reader.GetBoolean("staff_only"),
                            Answered = !reader.IsDBNull(reader.GetOrdinal("answered")) && reader.GetBoolean("answered"),
                            Active = !reader.IsDBNull(reader.GetOrdinal("active")) && reader.GetBoolean("active")
                        };

                        requests.Add(request);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving prayer requests", ex);
                // Rows read before the error stay in the list and are returned after the dialog
                // closes.
                OwnedDialog.ShowMessage($"Error retrieving prayer requests: {ex.Message}", "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return requests;
        }
    }

    /// <summary>
    /// Plain holder for a person's id, names and email, with the strings starting empty rather than
    /// null.
    /// </summary>
    public sealed class PrayerRequestsPerson
    {
        public int PersonId { get; set; }

        /// <summary>
        /// Trimming drops the joining space when a name is empty: FirstName "" and LastName "Lee"
        /// yields "Lee", not " Lee", and two empty names yield an empty string.
        /// </summary>
        public override string ToString()
        {
            return (FirstName + " " + LastName).Trim();
        }

        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
    }
}
