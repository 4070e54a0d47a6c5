/*
 * Stores and reads child check-in records in a MySQL child_checkins table whose person columns
 * point at the people table. Each public method first calls CreateChildCheckInsTable, which
 * connects, creates the table if needed and disconnects. The method then opens its own connection
 * and closes it in a finally block, so no connection stays open between calls. A check-in inserts
 * one row and returns its generated id. A check-out closes that row at most once, and the listing
 * joins still-open rows to the child's person record. If the connection cannot be opened, the
 * methods return -1, false or an empty list without a message; database errors are logged, and the
 * last three methods also show them in a dialog instead of throwing.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using static PrineZo.PeopleDatabase;

namespace PrineZo
{
    public class ChildCheckInsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// One child_checkins row in memory. Person-id fields use 0 for "nobody": the insert writes
        /// 0 as NULL and the reader turns NULL back into 0. Null dates and texts become SQL NULL.
        /// </summary>
        public struct ChildCheckIn
        {
            public int CheckInId { get; set; }
            public int ChildPersonId { get; set; }
            public bool CheckedIn { get; set; }
            public int CheckedInByPersonId { get; set; }
            public bool CheckedOut { get; set; }
            public int CheckedOutByPersonId { get; set; }
            public DateTime? DateCheckedIn { get; set; }
            public DateTime? DateCheckedOut { get; set; }
            public string RoomName { get; set; }
            public string RoomLocation { get; set; }
            public string TeacherPersonIds { get; set; }
            public int MatchingNumber { get; set; }
            public string AuthorizedPickupPersonIds { get; set; }
            public string Allergies { get; set; }
            public string MedicalNotes { get; set; }
            public DateTime CreatedAt { get; set; }
        }

        /// <summary>
        /// IF NOT EXISTS means repeated calls leave an existing table and its rows alone. The
        /// people table with its PersonId column must already exist for the foreign keys. Deleting
        /// a person deletes that child's check-ins. Deleting the adult who checked a child in or
        /// out only clears that id to NULL.
        /// </summary>
        public void CreateChildCheckInsTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                string createTableQuery = @"
                    CREATE TABLE IF NOT EXISTS child_checkins (
                        checkin_id INT AUTO_INCREMENT PRIMARY KEY,
                        child_person_id INT NOT NULL,
                        checked_in BOOLEAN DEFAULT FALSE,
                        checked_in_by_person_id INT,
                        checked_out BOOLEAN DEFAULT FALSE,
                        checked_out_by_person_id INT,
                        date_checked_in DATETIME,
                        date_checked_out DATETIME,
                        room_name VARCHAR(100),
                        room_location VARCHAR(100),
                        teacher_person_ids VARCHAR(255) DEFAULT '',
                        matching_number INT DEFAULT 0,
                        authorized_pickup_person_ids VARCHAR(255) DEFAULT '',
                        allergies TEXT,
                        medical_notes TEXT,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        FOREIGN KEY (child_person_id) REFERENCES people(PersonId) ON DELETE CASCADE,
                        FOREIGN KEY (checked_in_by_person_id) REFERENCES people(PersonId) ON DELETE SET NULL,
                        FOREIGN KEY (checked_out_by_person_id) REFERENCES people(PersonId) ON DELETE SET NULL
                    );";

                using (var cmd = new MySqlCommand(createTableQuery, MelronorConnection))
                    PrineZoDatabase.TryEnsureTable(cmd);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating child_checkins table", ex);
            }
            finally
            {
                // Disconnects whether or not the statement worked; callers reconnect on their own
                // right after this returns.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the new checkin_id, or -1 if the connection fails or the insert throws before
        /// the id is read. CreatedAt from the argument is ignored because the query sets created_at
        /// to the server's CURRENT_TIMESTAMP.
        /// </summary>
        public int RecordChildCheckIn(ChildCheckIn checkIn)
        {
            CreateChildCheckInsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return -1;

            int checkinId = -1;

            try
            {
                string insertQuery = @"
                    INSERT INTO child_checkins (
                        child_person_id, checked_in, checked_in_by_person_id,
                        checked_out, checked_out_by_person_id,
                        date_checked_in, date_checked_out,
                        room_name, room_location, teacher_person_ids,
                        matching_number, authorized_pickup_person_ids,
                        allergies, medical_notes, created_at
                    ) VALUES (
                        @childId, @checkedIn, @checkedInBy,
                        @checkedOut, @checkedOutBy,
                        @dateIn, @dateOut,
                        @roomName, @roomLocation, @teacherIds,
                        @matching, @pickupIds,
                        @allergies, @medical, CURRENT_TIMESTAMP
                    );";

                using (var cmd = new MySqlCommand(insertQuery, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@childId", checkIn.ChildPersonId);
                    cmd.Parameters.AddWithValue("@checkedIn", checkIn.CheckedIn);
                    // Zero is "nobody" and is stored as NULL, which the foreign key to people
                    // allows.
                    cmd.Parameters.AddWithValue("@checkedInBy", checkIn.CheckedInByPersonId == 0 ? (object)DBNull.Value : checkIn.CheckedInByPersonId);
                    cmd.Parameters.AddWithValue("@checkedOut", checkIn.CheckedOut);
                    // Same 0-to-NULL rule as above: CheckedOutByPersonId of 0 stores NULL, while
                    // 17 stores 17.
                    cmd.Parameters.AddWithValue("@checkedOutBy", checkIn.CheckedOutByPersonId == 0 ? (object)DBNull.Value : checkIn.CheckedOutByPersonId);
                    // A null DateCheckedIn or DateCheckedOut becomes SQL NULL rather than a
                    // default DateTime.
                    cmd.Parameters.AddWithValue("@dateIn", checkIn.DateCheckedIn ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@dateOut", checkIn.DateCheckedOut ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@roomName", checkIn.RoomName ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@roomLocation", checkIn.RoomLocation ?? (object)DBNull.Value);
                    // Null id lists are stored as "", the column default, so the reader never sees
                    // NULL here from this insert.
                    cmd.Parameters.AddWithValue("@teacherIds", checkIn.TeacherPersonIds ?? "");
                    cmd.Parameters.AddWithValue("@matching", checkIn.MatchingNumber);
                    cmd.Parameters.AddWithValue("@pickupIds", checkIn.AuthorizedPickupPersonIds ?? "");
                    cmd.Parameters.AddWithValue("@allergies", checkIn.Allergies ?? (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@medical", checkIn.MedicalNotes ?? (object)DBNull.Value);

                    cmd.ExecuteNonQuery();
                    // The AUTO_INCREMENT key MySQL gave this insert, narrowed from long to int.
                    checkinId = (int)cmd.LastInsertedId;
                }
                // Reached only after the insert ran without throwing.
                PrineZoMain.Instance.PromptForResponse(
                    windowText: "Check-In Success",
                    labelText: $"Child checked in (ID: {checkinId}).",
                    button1Text: "Continue",
                    displayTextBox: false
                );
            }
            catch (Exception ex)
            {
                // checkinId is still -1 here unless the failure came after the id was read.
                SimpleFileLogger.LogError("Error recording check-in", ex);
                OwnedDialog.ShowMessage("Error recording check-in: " + ex.Message, "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return checkinId;
        }

        /// <summary>
        /// Returns true only when the update changed the open row with this id. It returns false,
        /// without a message, if the connection fails. It also returns false, after showing a
        /// dialog, when the id is unknown, the row is already checked out, or the query throws.
        /// </summary>
        public bool RecordChildCheckOut(int checkInId, int checkedOutByPersonId)
        {
            CreateChildCheckInsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // The checked_out = FALSE condition makes a second check-out of the same row match
                // nothing, so the first check-out's time and adult are kept.
                string updateQuery = @"
                    UPDATE child_checkins SET
                        checked_out = TRUE,
                        checked_out_by_person_id = @outBy,
                        date_checked_out = CURRENT_TIMESTAMP
                    WHERE checkin_id = @id AND checked_out = FALSE;";

                using (var cmd = new MySqlCommand(updateQuery, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", checkInId);
                    // Zero is "nobody" and is stored as NULL, which the foreign key to people
                    // allows.
                    cmd.Parameters.AddWithValue("@outBy", checkedOutByPersonId > 0 ? checkedOutByPersonId : (object)DBNull.Value);

                    // The WHERE clause leaves out closed rows, and checkin_id is the primary key,
                    // so this count is 1 when the open row was found or 0 when it was missing or
                    // already closed.
                    int rows = cmd.ExecuteNonQuery();
                    if (rows == 0)
                    {
                        OwnedDialog.ShowMessage("Check-out failed: record not found or already checked out.", "Check-Out Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        // Returning inside the using block still runs the finally below and
                        // disconnects.
                        return false;
                    }
                }
                // The check-out screen confirms the check-out itself, so no prompt is shown here.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error recording check-out", ex);
                OwnedDialog.ShowMessage("Error recording check-out: " + ex.Message, "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Lists every row that is checked in and not yet checked out, each paired with the child's
        /// person data, newest check-in first. The list is empty if the connection fails. If
        /// reading fails partway, the rows read so far are still returned.
        /// </summary>
        public List<(ChildCheckIn CheckIn, Person Person)> GetCurrentlyCheckedInChildren()
        {
            var result = new List<(ChildCheckIn, Person)>();

            CreateChildCheckInsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return result;

            try
            {
                // The INNER JOIN drops any check-in whose child has no people row. ci.* and p.*
                // are read by column name; the check-in columns are snake_case and the four person
                // columns used are PascalCase, so the names read below don't clash. In MySQL, rows
                // with a NULL date_checked_in sort last under DESC.
                string query = @"
                    SELECT ci.*, p.*
                    FROM child_checkins ci
                    INNER JOIN people p ON ci.child_person_id = p.PersonId
                    WHERE ci.checked_in = TRUE AND ci.checked_out = FALSE
                    ORDER BY ci.date_checked_in DESC;";

                using (var cmd = new MySqlCommand(query, MelronorConnection))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var checkIn = new ChildCheckIn
                        {
                            CheckInId = reader.GetInt32("checkin_id"),
                            ChildPersonId = reader.GetInt32("child_person_id"),
                            CheckedIn = reader.GetBoolean("checked_in"),
                            CheckedInByPersonId = reader.IsDBNull(reader.GetOrdinal("checked_in_by_person_id")) ? 0 : reader.GetInt32("checked_in_by_person_id"),
                            CheckedOut = reader.GetBoolean("checked_out"),
                            CheckedOutByPersonId = reader.IsDBNull(reader.GetOrdinal("checked_out_by_person_id")) ? 0 : reader.GetInt32("checked_out_by_person_id"),
                            DateCheckedIn = !reader.IsDBNull(reader.GetOrdinal("date_checked_in")) ? reader.GetDateTime("date_checked_in") : null,
                            DateCheckedOut = !reader.IsDBNull(reader.GetOrdinal("date_checked_out")) ? reader.GetDateTime("date_checked_out") : null,
                            RoomName = reader.IsDBNull(reader.GetOrdinal("room_name")) ? null : reader.GetString("room_name"),
                            RoomLocation = reader.IsDBNull(reader.GetOrdinal("room_location")) ? null : reader.GetString("room_location"),
                            TeacherPersonIds = reader.IsDBNull(reader.GetOrdinal("teacher_person_ids")) ? "" : reader.GetString("teacher_person_ids"),
                            MatchingNumber = reader.GetInt32("matching_number"),
                            AuthorizedPickupPersonIds = reader.IsDBNull(reader.GetOrdinal("authorized_pickup_person_ids")) ? "" : reader.GetString("authorized_pickup_person_ids"),
                            Allergies = reader.IsDBNull(reader.GetOrdinal("allergies")) ? null : reader.GetString("allergies"),
                            MedicalNotes = reader.IsDBNull(reader.GetOrdinal("medical_notes")) ? null : reader.GetString("medical_notes"),
                            CreatedAt = reader.GetDateTime("created_at")
                        };

                        // Only the id, both names and the portrait are filled; every other Person
                        // member keeps its default.
                        var person = new Person
                        {
                            PersonId = reader.GetInt32("PersonId"),
                            FirstName = reader.GetString("FirstName"),
                            LastName = reader.GetString("LastName"),
                            Portrait = reader.IsDBNull(reader.GetOrdinal("Portrait")) ? null : (byte[])reader["Portrait"]
                        };

                        result.Add((checkIn, person));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving checked-in children", ex);
                OwnedDialog.ShowMessage("Error retrieving checked-in children: " + ex.Message, "Database Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                // The reader's using block has already closed the reader before this disconnect
                // runs.
                DisconnectFromMySqlDatabase();
            }

            return result;
        }
    }
}
