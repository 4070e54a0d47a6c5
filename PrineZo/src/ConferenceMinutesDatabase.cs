/*
 * Stores meeting minutes records in a MySQL table through the shared connection inherited from
 * PrineZoDatabase. The add, update, delete and read methods first run the schema step, and then
 * open the connection again for their own statement. The schema step opens the connection and
 * creates the table from a full definition, then from a fallback without foreign keys. It then
 * adds any absent columns, copies values from older id/date/time columns, and closes the
 * connection in its finally block. Writes report success through a prompt on PrineZoMain.Instance
 * and failures through a logged error and a message box, while reads return a list of
 * ConferenceMinute values.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Reuses MelronorConnection, ConnectionAuthorization and the connect/disconnect helpers from
    /// PrineZoDatabase; each method here closes the connection in a finally block before returning.
    /// </summary>
    public class ConferenceMinutesDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Creates the conference_minutes table if it doesn't exist
        /// </summary>
        public void CreateConferenceMinutesTable()
        {
            // If the connection cannot be opened the schema is left as it is and the method
            // returns silently; callers then make their own connect attempt.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                // Full definition: meeting_date is required and the two person columns are foreign
                // keys into people, so deleting a person sets the reference to NULL instead of
                // removing the minutes row. This statement depends on a people table with a
                // PersonId column.
                string query = @"
                    CREATE TABLE IF NOT EXISTS conference_minutes (
                        minute_id INT AUTO_INCREMENT PRIMARY KEY,
                        meeting_date DATE NOT NULL,
                        meeting_time TIME NULL,
                        location VARCHAR(150),
                        chairman_person_id INT NULL,
                        secretary_person_id INT NULL,
                        agenda TEXT,
                        minutes TEXT,
                        number_of_attendees INT DEFAULT 0,
                        attendee_person_ids VARCHAR(1000) DEFAULT '',  -- comma-separated Person IDs
                        audio_file LONGBLOB,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP,
                        FOREIGN KEY (chairman_person_id) REFERENCES people(PersonId) ON DELETE SET NULL,
                        FOREIGN KEY (secretary_person_id) REFERENCES people(PersonId) ON DELETE SET NULL
                    );";

                using (var cmd = new MySqlCommand(query, MelronorConnection))
                {
                    TryEnsureTable(cmd);
                }

                // Because of IF NOT EXISTS this does nothing when the table already exists; if
                // execution reaches it and the full definition did not create the table, it
                // creates the looser version without foreign keys.
                using (var legacyCmd = new MySqlCommand(ConferenceMinutesFallbackSql(), MelronorConnection))
                    TryEnsureTable(legacyCmd);

                // Must run before the finally block disconnects, because it and its helpers use
                // MelronorConnection directly.
                EnsureConferenceMinuteColumns();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating conference_minutes table", ex);
            }
            finally
            {
                // The connection is closed on every path, so callers that need the database
                // afterwards must reconnect.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Minimal fallback table without foreign keys, used when the full definition cannot be created.
        /// </summary>
        private static string ConferenceMinutesFallbackSql()
        {
            // Every column except the key is nullable, including meeting_date, and updated_at has
            // no ON UPDATE clause, so writers set updated_at themselves.
            return @"CREATE TABLE IF NOT EXISTS conference_minutes (
                minute_id INT AUTO_INCREMENT PRIMARY KEY,
                meeting_date DATE NULL,
                meeting_time TIME NULL,
                location VARCHAR(150) NULL,
                chairman_person_id INT NULL,
                secretary_person_id INT NULL,
                agenda TEXT NULL,
                minutes TEXT NULL,
                number_of_attendees INT NULL DEFAULT 0,
                attendee_person_ids VARCHAR(1000) NULL DEFAULT '',
                audio_file LONGBLOB NULL,
                created_at DATETIME NULL DEFAULT CURRENT_TIMESTAMP,
                updated_at DATETIME NULL)";
        }

        /// <summary>
        /// Brings an existing conference_minutes table, possibly from an older layout, up to the
        /// columns the read and write methods use. The target columns are added before the copy
        /// steps at the end, because each copy checks that both columns exist and is skipped
        /// otherwise.
        /// </summary>
        private void EnsureConferenceMinuteColumns()
        {
            // Without a connection object none of the steps run.
            if (MelronorConnection == null)
                return;

            TryAddColumn(MelronorConnection, "conference_minutes", "minute_id", "INT NULL");
            TryAddColumn(MelronorConnection, "conference_minutes", "meeting_date", "DATE NULL");
            TryAddColumn(MelronorConnection, "conference_minutes", "meeting_time", "TIME NULL");
            TryAddColumn(MelronorConnection, "conference_minutes", "location", "VARCHAR(255) NULL");
            TryAddColumn(MelronorConnection, "conference_minutes", "chairman_person_id", "INT NULL");
            TryAddColumn(MelronorConnection, "conference_minutes", "secretary_person_id", "INT NULL");
            TryAddColumn(MelronorConnection, "conference_minutes", "agenda", "TEXT NULL");
            TryAddColumn(MelronorConnection, "conference_minutes", "minutes", "TEXT NULL");
            TryAddColumn(MelronorConnection, "conference_minutes", "number_of_attendees", "INT NULL DEFAULT 0");
            TryAddColumn(MelronorConnection, "conference_minutes", "attendee_person_ids", "VARCHAR(1000) NULL DEFAULT ''");
            TryAddColumn(MelronorConnection, "conference_minutes", "audio_file", "LONGBLOB NULL");
            // Runs on every call, not only when the column was just added, so an audio_file column
            // of a smaller blob type is widened to LONGBLOB; on a table already at LONGBLOB it
            // restates the same definition.
            using (var widenCmd = new MySqlCommand("ALTER TABLE conference_minutes MODIFY audio_file LONGBLOB NULL", MelronorConnection))
                TryRunSchemaStatement(widenCmd, "Schema step failed while widening conference_minutes.audio_file.");
            TryAddColumn(MelronorConnection, "conference_minutes", "created_at", "DATETIME NULL DEFAULT CURRENT_TIMESTAMP");
            TryAddColumn(MelronorConnection, "conference_minutes", "updated_at", "DATETIME NULL");

            // Copies older column values into the current names. Example: a row with id 7 and
            // minute_id NULL gets minute_id 7, while a row whose minute_id is already set is left
            // alone, so repeating this on each call changes nothing further.
            CopyConferenceColumn("id", "minute_id", "minute_id = id");
            CopyConferenceColumn("date", "meeting_date", "meeting_date = DATE(`date`)");
            CopyConferenceColumn("time", "meeting_time", "meeting_time = TIME(`time`)");
        }

        /// <summary>
        /// Builds an UPDATE that applies assignment only where the target is NULL and the source is
        /// not NULL. Both names and the assignment are concatenated into the SQL text, so they must
        /// be column names and an expression, as the fixed literals passed from
        /// EnsureConferenceMinuteColumns are.
        /// </summary>
        private void CopyConferenceColumn(string sourceColumn, string targetColumn, string assignment)
        {
            // If either column is absent, for example in a freshly created table with no id, date
            // or time column, the UPDATE is never issued, which also avoids an unknown-column
            // error.
            if (!ConferenceColumnExists(sourceColumn) || !ConferenceColumnExists(targetColumn))
                return;

            // date and time are wrapped in backticks, matching the assignment strings, because
            // those names are also SQL keywords; other names are used unquoted.
            string sourceSql = sourceColumn is "date" or "time"
                ? "`" + sourceColumn + "`"
                : sourceColumn;

            using (var cmd = new MySqlCommand(
                "UPDATE conference_minutes SET " + assignment +
                " WHERE " + targetColumn + " IS NULL AND " + sourceSql + " IS NOT NULL",
                MelronorConnection))
            {
                TryRunSchemaStatement(cmd, "Schema step failed while copying conference_minutes." + sourceColumn + ".");
            }
        }

        /// <summary>
        /// Looks the column up in information_schema for the connection's current database, passing
        /// the name as a parameter; a null or DBNull result counts as absent. MelronorConnection
        /// must already be open.
        /// </summary>
        private bool ConferenceColumnExists(string columnName)
        {
            using (var cmd = new MySqlCommand(@"
                SELECT COUNT(*) FROM information_schema.COLUMNS
                WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'conference_minutes' AND COLUMN_NAME = @column",
                MelronorConnection))
            {
                cmd.Parameters.AddWithValue("@column", columnName);
                object result = cmd.ExecuteScalar();
                return result != null && result != DBNull.Value && Convert.ToInt32(result) > 0;
            }
        }

        /// <summary>
        /// Adds a new conference minute record and returns the new minute_id (or -1 on failure)
        /// </summary>
        public int AddConferenceMinutes(ConferenceMinute minutes)
        {
            // The schema step connects and disconnects on its own, so the connection has to be
            // opened again here before inserting.
            CreateConferenceMinutesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return -1;

            // Stays -1 if the connection fails or the insert throws; this is the failure value
            // callers receive.
            int newMinuteId = -1;
            try
            {
                string query = @"
                    INSERT INTO conference_minutes (
                        meeting_date, meeting_time, location,
                        chairman_person_id, secretary_person_id,
                        agenda, minutes, number_of_attendees,
                        attendee_person_ids, audio_file, created_at
                    ) VALUES (
                        @date, @time, @loc,
                        @chair, @sec,
                        @agenda, @minutes, @attendees,
                        @attendeeIds, @audio, CURRENT_TIMESTAMP
                    );";

                using (var cmd = new MySqlCommand(query, MelronorConnection))
                {
                    // Missing optional values are stored as NULL, except number_of_attendees,
                    // which becomes 0, and attendee_person_ids, which becomes an empty string,
                    // matching those columns' defaults. minute_id is not sent, so the server
                    // assigns it.
                    cmd.Parameters.AddWithValue("@date", minutes.MeetingDate);
                    cmd.Parameters.AddWithValue("@time", minutes.MeetingTime.HasValue ? (object)minutes.MeetingTime.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@loc", (object)minutes.Location ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@chair", minutes.ChairmanPersonId.HasValue ? (object)minutes.ChairmanPersonId.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@sec", minutes.SecretaryPersonId.HasValue ? (object)minutes.SecretaryPersonId.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@agenda", (object)minutes.Agenda ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@minutes", (object)minutes.Minutes ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@attendees", minutes.NumberOfAttendees ?? 0);
                    cmd.Parameters.AddWithValue("@attendeeIds", minutes.AttendeePersonIds ?? "");
                    cmd.Parameters.AddWithValue("@audio", (object)minutes.AudioFile ?? DBNull.Value);

                    cmd.ExecuteNonQuery();
                    // LastInsertedId holds the AUTO_INCREMENT value of this insert as a long and
                    // is cast to int. Because ConferenceMinute is a struct, the caller's copy
                    // keeps its old MinuteId, so the returned value is the only way to learn the
                    // new id.
                    newMinuteId = (int)cmd.LastInsertedId;
                }

                // The success prompt appears only after the insert has returned; its arguments are
                // positional.
                PrineZoMain.Instance.PromptForResponse(
                    "Success",
                    "Conference minutes saved successfully.",
                    "Continue",
                    false,
                    "",
                    "",
                    false,
                    "",
                    false
                );
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving conference minutes", ex);
                OwnedDialog.ShowMessage(
                    "Error saving conference minutes: " + ex.Message,
                    "Database Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error
                );
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return newMinuteId;
        }

        /// <summary>
        /// Updates existing conference minutes by minute_id
        /// </summary>
        public bool UpdateConferenceMinutes(ConferenceMinute minutes)
        {
            // Same order as AddConferenceMinutes: schema step first, then a fresh connection.
            CreateConferenceMinutesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // Every column is overwritten from the passed record, so AudioFile null clears
                // stored audio and Location null clears the location; callers must pass the whole
                // row, not only the changed fields. updated_at is set here because the fallback
                // and added-column definitions have no ON UPDATE clause.
                string query = @"
                    UPDATE conference_minutes SET
                        meeting_date = @date,
                        meeting_time = @time,
                        location = @loc,
                        chairman_person_id = @chair,
                        secretary_person_id = @sec,
                        agenda = @agenda,
                        minutes = @minutes,
                        number_of_attendees = @attendees,
                        attendee_person_ids = @attendeeIds,
                        audio_file = @audio,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE minute_id = @id;";

                using (var cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", minutes.MinuteId);
                    cmd.Parameters.AddWithValue("@date", minutes.MeetingDate);
                    cmd.Parameters.AddWithValue("@time", minutes.MeetingTime.HasValue ? (object)minutes.MeetingTime.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@loc", (object)minutes.Location ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@chair", minutes.ChairmanPersonId.HasValue ? (object)minutes.ChairmanPersonId.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@sec", minutes.SecretaryPersonId.HasValue ? (object)minutes.SecretaryPersonId.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@agenda", (object)minutes.Agenda ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@minutes", (object)minutes.Minutes ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@attendees", minutes.NumberOfAttendees ?? 0);
                    cmd.Parameters.AddWithValue("@attendeeIds", minutes.AttendeePersonIds ?? "");
                    cmd.Parameters.AddWithValue("@audio", (object)minutes.AudioFile ?? DBNull.Value);

                    // The affected-row count is not checked: a MinuteId that matches no row still
                    // shows the success prompt and returns true.
                    cmd.ExecuteNonQuery();
                }

                PrineZoMain.Instance.PromptForResponse(
                    "Success",
                    "Conference minutes updated successfully.",
                    "Continue",
                    false,
                    "",
                    "",
                    false,
                    "",
                    false
                );
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating conference minutes", ex);
                OwnedDialog.ShowMessage(
                    "Error updating conference minutes: " + ex.Message,
                    "Database Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error
                );
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Deletes a conference minute by ID
        /// </summary>
        public bool DeleteConferenceMinutes(int minuteId)
        {
            // The schema step runs here too, so on a database that never had the table it creates
            // the table and then deletes nothing.
            CreateConferenceMinutesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                string query = "DELETE FROM conference_minutes WHERE minute_id = @id;";
                using (var cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", minuteId);
                    // As with update, deleting zero rows still counts as success.
                    cmd.ExecuteNonQuery();
                }

                PrineZoMain.Instance.PromptForResponse(
                    "Success",
                    "Conference minutes deleted.",
                    "Continue",
                    false,
                    "",
                    "",
                    false,
                    "",
                    false
                );
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting conference minutes", ex);
                OwnedDialog.ShowMessage(
                    "Error deleting conference minutes: " + ex.Message,
                    "Database Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error
                );
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Retrieves all conference minutes with optional date range filter
        /// </summary>
        public List<ConferenceMinute> GetAllConferenceMinutes(DateTime? fromDate = null, DateTime? toDate = null)
        {
            var list = new List<ConferenceMinute>();
            CreateConferenceMinutesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return list;

            try
            {
                // Each bound applies only when its parameter is non-NULL, so one statement serves
                // every combination. For example, fromDate given and toDate null returns meetings
                // on or after fromDate with no upper limit. Rows with a NULL meeting_date, which
                // the fallback definition allows, fail any given bound and appear only when both
                // bounds are null.
                string query = @"
                    SELECT * FROM conference_minutes
                    WHERE (@fromDate IS NULL OR meeting_date >= @fromDate)
                      AND (@toDate IS NULL OR meeting_date <= @toDate)
                    ORDER BY meeting_date DESC;";

                using (var cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@fromDate", fromDate.HasValue ? (object)fromDate.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@toDate", toDate.HasValue ? (object)toDate.Value : DBNull.Value);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each column is checked for NULL before it is read. On NULL, MinuteId
                            // becomes 0, MeetingDate and CreatedAt become DateTime.MinValue, and
                            // AttendeePersonIds becomes an empty string, while other optional
                            // fields stay null. Extra columns from older layouts come back through
                            // SELECT * but are not read.
                            var c = new ConferenceMinute
                            {
                                MinuteId = reader.IsDBNull(reader.GetOrdinal("minute_id")) ? 0 : reader.GetInt32("minute_id"),
                                MeetingDate = reader.IsDBNull(reader.GetOrdinal("meeting_date")) ? DateTime.MinValue : reader.GetDateTime("meeting_date"),
                                MeetingTime = reader.IsDBNull(reader.GetOrdinal("meeting_time")) ? (TimeSpan?)null : reader.GetTimeSpan("meeting_time"),
                                Location = reader.IsDBNull(reader.GetOrdinal("location")) ? null : reader.GetString("location"),
                                ChairmanPersonId = reader.IsDBNull(reader.GetOrdinal("chairman_person_id")) ? (int?)null : reader.GetInt32("chairman_person_id"),
                                SecretaryPersonId = reader.IsDBNull(reader.GetOrdinal("secretary_person_id")) ? (int?)null : reader.GetInt32("secretary_person_id"),
                                Agenda = reader.IsDBNull(reader.GetOrdinal("agenda")) ? null : reader.GetString("agenda"),
                                Minutes = reader.IsDBNull(reader.GetOrdinal("minutes")) ? null : reader.GetString("minutes"),
                                NumberOfAttendees = reader.IsDBNull(reader.GetOrdinal("number_of_attendees")) ? (int?)null : reader.GetInt32("number_of_attendees"),
                                AttendeePersonIds = reader.IsDBNull(reader.GetOrdinal("attendee_person_ids")) ? "" : reader.GetString("attendee_person_ids"),
                                AudioFile = reader.IsDBNull(reader.GetOrdinal("audio_file")) ? null : (byte[])reader["audio_file"],
                                CreatedAt = reader.IsDBNull(reader.GetOrdinal("created_at")) ? DateTime.MinValue : reader.GetDateTime("created_at"),
                                UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? (DateTime?)null : reader.GetDateTime("updated_at")
                            };
                            // Rows are added as they are read, so if reading fails partway the
                            // catch shows the error and the rows read so far are still returned.
                            list.Add(c);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving conference minutes", ex);
                OwnedDialog.ShowMessage(
                    "Error retrieving conference minutes: " + ex.Message,
                    "Database Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error
                );
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return list;
        }

        /// <summary>
        /// Model class representing a conference minute record
        /// </summary>
        public struct ConferenceMinute
        {
            /// <summary>
            /// Stays 0 for a record not yet saved; AddConferenceMinutes does not send it, and
            /// UpdateConferenceMinutes uses it to choose the row.
            /// </summary>
            public int MinuteId { get; set; }
            public DateTime MeetingDate { get; set; }
            public TimeSpan? MeetingTime { get; set; }
            public string? Location { get; set; }
            public int? ChairmanPersonId { get; set; }
            public int? SecretaryPersonId { get; set; }
            public string? Agenda { get; set; }
            public string? Minutes { get; set; }
            public int? NumberOfAttendees { get; set; }
            public string? AttendeePersonIds { get; set; }  // comma-separated
            /// <summary>
            /// The whole recording is held in memory and is written or read in one piece.
            /// </summary>
            public byte[]? AudioFile { get; set; }
            public DateTime CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
        }
    }
}
