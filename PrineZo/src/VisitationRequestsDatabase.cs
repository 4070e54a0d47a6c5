/*
 * Stores visit requests in a MySQL table and lets callers add, edit, delete and list the ones not
 * yet completed. The add, update, delete and list methods each first call
 * CreateVisitationRequestsTable. That method opens its own connection, runs CREATE TABLE IF NOT
 * EXISTS and disconnects in its finally block. Only after that does the calling method connect
 * again, so the two steps must stay in that order. Once connected, each write method shows a
 * success prompt or logs the failure and shows an error dialog, then disconnects in finally.
 * VisitationRequest carries one row between the C# code and the table's columns.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;

namespace PrineZo
{
    public class VisitationRequestsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// A failed connection makes this return silently, and any exception is logged rather than
        /// thrown, so callers carry on and meet any real error in their own query.
        /// </summary>
        public void CreateVisitationRequestsTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                // The foreign keys need a people table with a PersonId column to exist first.
                // Deleting a requestor or visited person cascades and removes their requests.
                // Deleting the person in visited_by_person_id only sets that column to NULL.
                // updated_at has no default, so it stays NULL until the row is first updated.
                string createTableQuery = @"
                    CREATE TABLE IF NOT EXISTS visitation_requests (
                        request_id INT AUTO_INCREMENT PRIMARY KEY,
                        requestor_person_id INT NOT NULL,
                        visited_person_id INT NOT NULL,
                        requested_date DATE NOT NULL,
                        visited_date DATE NULL,
                        reason VARCHAR(255) NOT NULL,
                        comments TEXT,
                        completed BOOLEAN DEFAULT FALSE,
                        visited_by_person_id INT NULL,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP,
                        FOREIGN KEY (requestor_person_id) REFERENCES people(PersonId) ON DELETE CASCADE,
                        FOREIGN KEY (visited_person_id) REFERENCES people(PersonId) ON DELETE CASCADE,
                        FOREIGN KEY (visited_by_person_id) REFERENCES people(PersonId) ON DELETE SET NULL
                    );";

                using (MySqlCommand cmd = new MySqlCommand(createTableQuery, MelronorConnection))
                {
                    TryEnsureTable(cmd);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating visitation_requests table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Mirrors one visitation_requests row; the nullable members match the columns declared
        /// NULL, are written as SQL NULL when null, and are read back as null.
        /// </summary>
        public struct VisitationRequest
        {
            /// <summary>
            /// Filled from the AUTO_INCREMENT key when reading; AddVisitationRequest ignores it and
            /// UpdateVisitationRequest uses it to choose the row.
            /// </summary>
            public int RequestId { get; set; }
            public int RequestorPersonId { get; set; }
            public int VisitedPersonId { get; set; }
            public DateTime RequestedDate { get; set; }
            public DateTime? VisitedDate { get; set; }
            public string Reason { get; set; }
            public string Comments { get; set; }
            public bool Completed { get; set; }
            public int? VisitedByPersonId { get; set; }
            /// <summary>
            /// Set by the database; neither the insert nor the update writes it from this struct.
            /// </summary>
            public DateTime CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
        }

        /// <summary>
        /// Inserts req as a new row and returns the generated request_id. The result is -1 when the
        /// connection cannot be opened or when the insert throws before the id is read; the
        /// RequestId and CreatedAt members of req are ignored.
        /// </summary>
        public int AddVisitationRequest(VisitationRequest req)
        {
            CreateVisitationRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return -1;

            int newId = -1;
            try
            {
                string query = @"
                    INSERT INTO visitation_requests (
                        requestor_person_id, visited_person_id,
                        requested_date, visited_date, reason, comments,
                        completed, visited_by_person_id, created_at
                    ) VALUES (
                        @requestor, @visited,
                        @reqDate, @visDate, @reason, @comments,
                        @completed, @visitedBy, CURRENT_TIMESTAMP
                    );";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@requestor", req.RequestorPersonId);
                    cmd.Parameters.AddWithValue("@visited", req.VisitedPersonId);
                    cmd.Parameters.AddWithValue("@reqDate", req.RequestedDate);
                    // The conditional sends a missing visit date as DBNull, which is stored as
                    // NULL; a request not yet visited has VisitedDate null and gets visited_date
                    // NULL.
                    cmd.Parameters.AddWithValue("@visDate", req.VisitedDate.HasValue ? req.VisitedDate.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@reason", req.Reason);
                    cmd.Parameters.AddWithValue("@comments", req.Comments ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@completed", req.Completed);
                    cmd.Parameters.AddWithValue("@visitedBy", req.VisitedByPersonId.HasValue ? req.VisitedByPersonId.Value : DBNull.Value);

                    cmd.ExecuteNonQuery();
                    // LastInsertedId is the AUTO_INCREMENT value created by this INSERT, read as a
                    // long and narrowed to int to match the INT key.
                    newId = (int)cmd.LastInsertedId;
                }

                // Reached only after the insert succeeded; an exception from the insert skips
                // straight to the catch block.
                PrineZoMain.Instance.PromptForResponse("Success", "Visitation request recorded successfully.", "Continue");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error adding visitation request", ex);
                OwnedDialog.ShowMessage("Error adding visitation request: " + ex.Message, "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return newId;
        }

        /// <summary>
        /// Overwrites every editable column of the row whose request_id equals req.RequestId and
        /// stamps updated_at. The affected-row count is not checked, so a RequestId matching no row
        /// still returns true; false comes only from a failed connection or an exception.
        /// </summary>
        public bool UpdateVisitationRequest(VisitationRequest req)
        {
            CreateVisitationRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // Every column is replaced, so callers must pass a fully populated request or
                // unset members overwrite stored values with their default values.
                string query = @"
                    UPDATE visitation_requests SET
                        requestor_person_id = @requestor,
                        visited_person_id = @visited,
                        requested_date = @reqDate,
                        visited_date = @visDate,
                        reason = @reason,
                        comments = @comments,
                        completed = @completed,
                        visited_by_person_id = @visitedBy,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE request_id = @id;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", req.RequestId);
                    cmd.Parameters.AddWithValue("@requestor", req.RequestorPersonId);
                    cmd.Parameters.AddWithValue("@visited", req.VisitedPersonId);
                    cmd.Parameters.AddWithValue("@reqDate", req.RequestedDate);
                    cmd.Parameters.AddWithValue("@visDate", req.VisitedDate.HasValue ? req.VisitedDate.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@reason", req.Reason);
                    cmd.Parameters.AddWithValue("@comments", req.Comments ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@completed", req.Completed);
                    cmd.Parameters.AddWithValue("@visitedBy", req.VisitedByPersonId.HasValue ? req.VisitedByPersonId.Value : DBNull.Value);

                    cmd.ExecuteNonQuery();
                }

                PrineZoMain.Instance.PromptForResponse("Success", "Visitation request updated successfully.", "Continue");
                // Returning inside try still runs the finally block, so the connection is closed
                // on both the success and failure paths.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating visitation request", ex);
                OwnedDialog.ShowMessage("Error updating visitation request: " + ex.Message, "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Removes the row with the given request_id; as with the update, true is returned even
        /// when no row had that id.
        /// </summary>
        public bool DeleteVisitationRequest(int requestId)
        {
            CreateVisitationRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                string query = @"DELETE FROM visitation_requests WHERE request_id = @id;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", requestId);
                    cmd.ExecuteNonQuery();
                }

                PrineZoMain.Instance.PromptForResponse("Success", "Visitation request deleted.", "Continue");
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting visitation request", ex);
                OwnedDialog.ShowMessage("Error deleting visitation request: " + ex.Message, "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns requests whose completed flag is false, oldest requested_date first. A failed
        /// connection yields an empty list. An exception while reading is logged and shown, and the
        /// rows collected before it are still returned.
        /// </summary>
        public List<VisitationRequest> GetPendingVisitationRequests()
        {
            var results = new List<VisitationRequest>();

            CreateVisitationRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return results;

            try
            {
                string query = @"
                    SELECT * FROM visitation_requests
                    WHERE completed = FALSE
                    ORDER BY requested_date ASC;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Columns declared NULL are checked with IsDBNull first, because the typed
                        // getters throw on NULL; NOT NULL columns are read directly. A row with no
                        // comments gives null, not an empty string.
                        var r = new VisitationRequest
                        {
                            RequestId = reader.GetInt32("request_id"),
                            RequestorPersonId = reader.GetInt32("requestor_person_id"),
                            VisitedPersonId = reader.GetInt32("visited_person_id"),
                            RequestedDate = reader.GetDateTime("requested_date"),
                            VisitedDate = reader.IsDBNull(reader.GetOrdinal("visited_date")) ? (DateTime?)null : reader.GetDateTime("visited_date"),
                            Reason = reader.GetString("reason"),
                            Comments = reader.IsDBNull(reader.GetOrdinal("comments")) ? null : reader.GetString("comments"),
                            Completed = reader.GetBoolean("completed"),
                            VisitedByPersonId = reader.IsDBNull(reader.GetOrdinal("visited_by_person_id")) ? (int?)null : reader.GetInt32("visited_by_person_id"),
                            CreatedAt = reader.GetDateTime("created_at"),
                            UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? (DateTime?)null : reader.GetDateTime("updated_at")
                        };
                        results.Add(r);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving pending visitation requests", ex);
                OwnedDialog.ShowMessage("Error retrieving pending visitation requests: " + ex.Message, "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return results;
        }
    }
}
