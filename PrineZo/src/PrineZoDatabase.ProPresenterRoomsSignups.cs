/*
 * Covers five groups of MySQL work on the shared MelronorConnection: reading prayer-wall candidate
 * rows, a queue of ProPresenter requests, a log of shown slides per service date, a rooms table,
 * and sign-up pages along with applying submitted sign-ups. Most public methods follow the same
 * pattern: connect with ConnectionAuthorization, make sure the table exists, run parameterized
 * commands, log any exception through SimpleFileLogger and disconnect. CreateRoomsTable and
 * EnsureSignupPages open and close the connection themselves, so callers run them before opening
 * their own connection. OpenProPresenter and OpenSlideLog instead leave the connection open for
 * the caller's try/finally to close. Failure is reported through return values such as 0, -1,
 * false, null or an empty list, and the room methods also show a dialog.
 */
using MySqlConnector;
using static PrineZo.FormChildCheckIn;
using System.Security.Policy;
using System.Windows.Forms;
using PrineZo.Properties;
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using PrineZo.People;
using PrineZo.Signup;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Reads the active-request rows that could possibly go on the prayer
        /// wall. Rows tied to a class or a notification, or private to a class,
        /// are left out so ProPresenter and the in-app Prayer Wall share one set
        /// of rows.
        /// </summary>
        public List<PrayerWallRequest> ListPrayerWallCandidates()
        {
            // The list exists before connecting, so an unreachable database gives callers an empty
            // list, never null.
            List<PrayerWallRequest> requests = new List<PrayerWallRequest>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return requests; }

            try
            {
                // This call sits inside the try after connecting, so any exception it throws is
                // logged and produces an empty result, like a failed query.
                EnsurePrayerRequestsSchema();
                using MySqlCommand command = new MySqlCommand(@"SELECT id, submitter_firstname, submitter_lastname,
                    summarized_prayer_request, prayer_request, include_in_powerpoint, staff_only,
                    answered, active, approval_status
                    FROM prayer_requests WHERE active = 1 AND (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0) AND (class_private = 0 OR class_private IS NULL)", MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                // Columns are read by name here, so reordering the SELECT list does not affect
                // these reads.
                while (reader.Read())
                {
                    // A NULL flag counts as false. The include and staff flags are kept in locals
                    // because they feed both the row and the NameIsPublic decision below.
                    bool includeInPresentation = !reader.IsDBNull(reader.GetOrdinal("include_in_powerpoint")) && reader.GetBoolean("include_in_powerpoint");
                    bool staffOnly = !reader.IsDBNull(reader.GetOrdinal("staff_only")) && reader.GetBoolean("staff_only");
                    // A NULL approval status becomes an empty string before it reaches
                    // NameIsPublic.
                    string approvalStatus = reader.IsDBNull(reader.GetOrdinal("approval_status")) ? string.Empty : reader.GetString("approval_status");
                    // Summary and full text are both read so Text can fall back from one to the
                    // other.
                    string summary = reader.IsDBNull(reader.GetOrdinal("summarized_prayer_request")) ? string.Empty : reader.GetString("summarized_prayer_request");
                    string fullText = reader.IsDBNull(reader.GetOrdinal("prayer_request")) ? string.Empty : reader.GetString("prayer_request");

                    // Text prefers the summary and uses the full request only when the summary is
                    // null, empty or whitespace. For example, a summary of "   " and a request of
                    // "Healing for my mother" gives Text "Healing for my mother". Active treats
                    // NULL as true, the opposite default from the other flags, although the WHERE
                    // clause already requires active = 1.
                    requests.Add(new PrayerWallRequest
                    {
                        Id = reader.IsDBNull(reader.GetOrdinal("id")) ? 0 : reader.GetInt32("id"),
                        FirstName = reader.IsDBNull(reader.GetOrdinal("submitter_firstname")) ? string.Empty : reader.GetString("submitter_firstname"),
                        LastName = reader.IsDBNull(reader.GetOrdinal("submitter_lastname")) ? string.Empty : reader.GetString("submitter_lastname"),
                        Text = string.IsNullOrWhiteSpace(summary) ? fullText : summary,
                        IncludeInPresentation = includeInPresentation,
                        StaffOnly = staffOnly,
                        Answered = !reader.IsDBNull(reader.GetOrdinal("answered")) && reader.GetBoolean("answered"),
                        Active = reader.IsDBNull(reader.GetOrdinal("active")) || reader.GetBoolean("active"),
                        ApprovalStatus = approvalStatus,
                        NameApprovedForPublic = PrayerWallFeed.NameIsPublic(includeInPresentation, staffOnly, approvalStatus)
                    });
                }
            }
            catch (Exception ex)
            {
                // A failure partway through reading would otherwise return some rows.
                SimpleFileLogger.LogError("Prayer wall could not read prayer requests.", ex);
                // Clearing makes the result all-or-nothing, so the presentation and the in-app
                // wall never work from a partial set.
                requests.Clear();
            }
            finally
            {
                // Disconnect runs on success, on failure and after an empty read alike.
                DisconnectFromMySqlDatabase();
            }

            return requests;
        }

        // ------------------------------------------------ ProPresenter requests

        /// <summary>Files a ProPresenter request. Returns its id, or 0 if the database is unreachable.</summary>
        public int AddProPresenterRequest(string kind, string pickupCode, string messageText, string requestedBy)
        {
            // OpenProPresenter both connects and creates the table. When it returns false, no
            // connection is left open, so returning here without disconnecting is correct.
            if (!OpenProPresenter()) { return 0; }

            try
            {
                using MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO propresenter_requests
                        (kind, pickup_code, message_text, requested_by, requested_at, status)
                    VALUES
                        (@kind, @code, @text, @who, @at, @status)", MelronorConnection);
                // Null arguments are stored as empty strings, so readers never meet NULL in these
                // columns for rows written here.
                command.Parameters.AddWithValue("@kind", kind ?? string.Empty);
                command.Parameters.AddWithValue("@code", pickupCode ?? string.Empty);
                command.Parameters.AddWithValue("@text", messageText ?? string.Empty);
                command.Parameters.AddWithValue("@who", requestedBy ?? string.Empty);
                // The request time uses local time, not UTC.
                command.Parameters.AddWithValue("@at", DateTime.Now);
                // Every new request starts as "Pending". ListPendingProPresenterRequests and
                // ResolveProPresenterRequest match on this exact string.
                command.Parameters.AddWithValue("@status", "Pending");
                command.ExecuteNonQuery();
                // LastInsertedId is a long. An id above int.MaxValue is reported as 0, the same
                // value callers get for a failed insert.
                return command.LastInsertedId <= int.MaxValue ? (int)command.LastInsertedId : 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("ProPresenter request was not saved.", ex);
                return 0;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Pending requests of one kind, oldest first.</summary>
        public List<ProPresenterRequestRow> ListPendingProPresenterRequests(string kind)
        {
            // The list is returned empty when the connection or the table cannot be prepared.
            List<ProPresenterRequestRow> requests = new List<ProPresenterRequestRow>();
            if (!OpenProPresenter()) { return requests; }

            try
            {
                using MySqlCommand command = new MySqlCommand(@"
                    SELECT id, kind, pickup_code, message_text, requested_by, requested_at, status, resolved_by, resolved_at
                    FROM propresenter_requests
                    WHERE kind = @kind AND status = @status
                    ORDER BY id", MelronorConnection);
                // A null kind becomes an empty string, so it matches only rows stored with an
                // empty kind.
                command.Parameters.AddWithValue("@kind", kind ?? string.Empty);
                command.Parameters.AddWithValue("@status", "Pending");
                using MySqlDataReader reader = command.ExecuteReader();
                // ReadRequest reads by ordinal, so this SELECT must keep its column order in step
                // with ReadRequest.
                while (reader.Read()) { requests.Add(ReadRequest(reader)); }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("ProPresenter requests were not read.", ex); }
            finally { DisconnectFromMySqlDatabase(); }

            // If an exception occurs partway through reading, the rows read before it are kept in
            // the returned list.
            return requests;
        }

        /// <summary>One request by id, any status.</summary>
        public ProPresenterRequestRow FindProPresenterRequest(int id)
        {
            // The id check comes first, so a non-positive id returns null without opening a
            // connection.
            if (id <= 0 || !OpenProPresenter()) { return null; }

            try
            {
                using MySqlCommand command = new MySqlCommand(@"
                    SELECT id, kind, pickup_code, message_text, requested_by, requested_at, status, resolved_by, resolved_at
                    FROM propresenter_requests
                    WHERE id = @id", MelronorConnection);
                command.Parameters.AddWithValue("@id", id);
                using MySqlDataReader reader = command.ExecuteReader();
                // Only the first row is read. With no match the result is null, the same as on
                // failure.
                return reader.Read() ? ReadRequest(reader) : null;
            }
            catch (Exception ex)
            {
                // The id is formatted with the invariant culture, so the log text is the same on
                // every machine.
                SimpleFileLogger.LogError("ProPresenter request " + id.ToString(CultureInfo.InvariantCulture) + " was not read.", ex);
                return null;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Marks a pending request done or cancelled. Returns false if nothing was pending.</summary>
        public bool ResolveProPresenterRequest(int id, string status, string resolvedBy)
        {
            // Because of short-circuiting, a non-positive id returns false before any connection
            // is made.
            if (id <= 0 || !OpenProPresenter()) { return false; }

            try
            {
                using MySqlCommand command = new MySqlCommand(@"
                    UPDATE propresenter_requests
                    SET status = @status, resolved_by = @who, resolved_at = @at
                    WHERE id = @id AND status = @pending", MelronorConnection);
                // The new status is stored as given, so any string is accepted here.
                command.Parameters.AddWithValue("@status", status ?? string.Empty);
                command.Parameters.AddWithValue("@who", resolvedBy ?? string.Empty);
                command.Parameters.AddWithValue("@at", DateTime.Now);
                command.Parameters.AddWithValue("@id", id);
                // Requiring status = "Pending" in the WHERE clause makes resolution one-time. A
                // second call, or a competing resolver, matches no row and returns false.
                command.Parameters.AddWithValue("@pending", "Pending");
                // A count above zero means the pending row was found and changed.
                return command.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("ProPresenter request " + id.ToString(CultureInfo.InvariantCulture) + " was not updated.", ex);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Opens the connection and makes sure the request table exists.</summary>
        private bool OpenProPresenter()
        {
            // A failed connect returns false with nothing left open for the caller to close.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }

            try
            {
                using MySqlCommand command = new MySqlCommand(CreateProPresenterRequestsSql, MelronorConnection);
                // The table check runs on the connection that stays open. On success the caller's
                // own finally closes it.
                TryEnsureTable(command);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("ProPresenter request table was not ready.", ex);
                // The caller returns without entering its try/finally when this fails, so the
                // connection has to be closed here.
                DisconnectFromMySqlDatabase();
                return false;
            }
        }

        /// <summary>
        /// Fields are read by ordinal 0 to 8, matching the SELECT lists in
        /// ListPendingProPresenterRequests and FindProPresenterRequest. The id is read without a
        /// NULL check.
        /// </summary>
        private static ProPresenterRequestRow ReadRequest(MySqlDataReader reader)
        {
            // A NULL RequestedAt becomes DateTime.MinValue. A NULL ResolvedAt stays null, so
            // unresolved requests can be told apart.
            return new ProPresenterRequestRow
            {
                Id = reader.GetInt32(0),
                Kind = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                PickupCode = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                MessageText = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                RequestedBy = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                RequestedAt = reader.IsDBNull(5) ? DateTime.MinValue : reader.GetDateTime(5),
                Status = reader.IsDBNull(6) ? string.Empty : reader.GetString(6),
                ResolvedBy = reader.IsDBNull(7) ? string.Empty : reader.GetString(7),
                ResolvedAt = reader.IsDBNull(8) ? (DateTime?)null : reader.GetDateTime(8)
            };
        }

        // -------------------------------------------------------- slide service log

        /// <summary>
        /// Writes one shown slide into the native database so it survives
        /// ProPresenter updates and Windows reinstalls. Best effort: a database
        /// that cannot take the row must never interrupt presenting in the middle
        /// of a service.
        /// </summary>
        public bool AddProPresenterSlideLog(ProPresenterSlideLogDraft draft)
        {
            // A null draft returns false before any connection is attempted.
            if (draft == null || !OpenSlideLog()) { return false; }

            try
            {
                using MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO propresenter_slide_log
                        (shown_at, service_date, presentation, slide_index, slide_label)
                    VALUES
                        (@at, @day, @presentation, @index, @label)", MelronorConnection);
                // ShownAt keeps its full time of day. ServiceDate is cut to the date on the next
                // line.
                command.Parameters.AddWithValue("@at", draft.ShownAt);
                // Only the date part is stored, so ListProPresenterSlideLog can find a service by
                // plain equality on the day.
                command.Parameters.AddWithValue("@day", draft.ServiceDate.Date);
                // Clip turns null into an empty string and caps the text at 240 characters.
                command.Parameters.AddWithValue("@presentation", Clip(draft.Presentation));
                // A slide without an index is stored as SQL NULL, and ReadSlideLog maps that back
                // to a null SlideIndex.
                command.Parameters.AddWithValue("@index", draft.SlideIndex.HasValue ? draft.SlideIndex.Value : DBNull.Value);
                command.Parameters.AddWithValue("@label", Clip(draft.SlideLabel));
                // The result is true when the insert reports at least one row.
                return command.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("ProPresenter slide was not saved.", ex);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Everything shown on one Sunday, oldest first.</summary>
        public List<ProPresenterSlideLogRow> ListProPresenterSlideLog(DateTime serviceDate)
        {
            // The list is returned empty when the connection or the table cannot be prepared.
            List<ProPresenterSlideLogRow> rows = new List<ProPresenterSlideLogRow>();
            if (!OpenSlideLog()) { return rows; }

            try
            {
                using MySqlCommand command = new MySqlCommand(@"
                    SELECT id, shown_at, service_date, presentation, slide_index, slide_label
                    FROM propresenter_slide_log
                    WHERE service_date = @day
                    ORDER BY shown_at, id", MelronorConnection);
                // The time part is dropped, so any time passed for that day selects the same
                // service.
                command.Parameters.AddWithValue("@day", serviceDate.Date);
                using MySqlDataReader reader = command.ExecuteReader();
                // Rows come back ordered by shown_at, with id breaking ties between slides shown
                // at the same timestamp.
                while (reader.Read()) { rows.Add(ReadSlideLog(reader)); }
            }
            catch (Exception ex)
            {
                // Rows read before an exception stay in the list and are returned.
                SimpleFileLogger.LogError("ProPresenter slide log for " + serviceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " was not read.", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }

            return rows;
        }

        /// <summary>
        /// This follows the same pattern as OpenProPresenter. On true the connection is left open
        /// for the caller, and on failure it is closed here.
        /// </summary>
        private bool OpenSlideLog()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }

            try
            {
                using MySqlCommand command = new MySqlCommand(CreateProPresenterSlideLogSql, MelronorConnection);
                // The create statement runs on the open connection, before the caller's insert or
                // select.
                TryEnsureTable(command);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("ProPresenter slide log table was not ready.", ex);
                // The caller skips its finally when this returns false, so the connection is
                // closed here.
                DisconnectFromMySqlDatabase();
                return false;
            }
        }

        /// <summary>
        /// Ordinals 0 to 5 follow the SELECT in ListProPresenterSlideLog. A NULL time or date
        /// becomes DateTime.MinValue, and a NULL index becomes null.
        /// </summary>
        private static ProPresenterSlideLogRow ReadSlideLog(MySqlDataReader reader)
        {
            return new ProPresenterSlideLogRow
            {
                Id = reader.GetInt32(0),
                ShownAt = reader.IsDBNull(1) ? DateTime.MinValue : reader.GetDateTime(1),
                ServiceDate = reader.IsDBNull(2) ? DateTime.MinValue : reader.GetDateTime(2).Date,
                Presentation = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                SlideIndex = reader.IsDBNull(4) ? (int?)null : reader.GetInt32(4),
                SlideLabel = reader.IsDBNull(5) ? string.Empty : reader.GetString(5)
            };
        }

        /// <summary>
        /// Null becomes an empty string. Text longer than 240 characters keeps only its first 240,
        /// so a 300-character label is stored as characters 0 to 239.
        /// </summary>
        private static string Clip(string text)
        {
            string value = text ?? string.Empty;
            return value.Length > 240 ? value.Substring(0, 240) : value;
        }
        /// <summary>
        /// This opens and closes its own connection. Room methods therefore call it before they
        /// connect, not while connected.
        /// </summary>
        public void CreateRoomsTable()
        {
            // A failed connect returns without creating the table.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }
            try
            {
                string createTableQuery = "CREATE TABLE IF NOT EXISTS rooms (id INT AUTO_INCREMENT PRIMARY KEY, room_name VARCHAR(255), room_location VARCHAR(255));";

                MySqlCommand createTableCommand = new MySqlCommand(createTableQuery, MelronorConnection);
                // Any exception is logged and swallowed. The disconnect after the catch then runs
                // on both paths, because the catch takes every exception.
                TryEnsureTable(createTableCommand);

            }
            catch (Exception ex) { SimpleFileLogger.LogError("Create rooms table in database Error", ex); }
            DisconnectFromMySqlDatabase();
        }
        /// <returns>The new room's id, or -1 when the database could not be
        /// reached or the insert failed.</returns>
        public int AddRoom(string roomName, string roomLocation)
        {
            // These locals stay false and -1 unless the insert completes.
            bool success = false;
            int newId = -1;

            // This must run before connecting, because CreateRoomsTable ends by disconnecting the
            // shared connection.
            CreateRoomsTable();

            // A failed connect returns -1, the same value as a failed insert.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return -1 ; }

            try
            {
                string insertQuery = "INSERT INTO rooms (room_name, room_location) VALUES (@roomName, @roomLocation);";

                MySqlCommand insertCommand = new MySqlCommand(insertQuery, MelronorConnection);
                insertCommand.Parameters.AddWithValue("@roomName", roomName);
                insertCommand.Parameters.AddWithValue("@roomLocation", roomLocation);
                insertCommand.ExecuteNonQuery();
                // The new id is only set after ExecuteNonQuery succeeds. An exception leaves it at
                // -1.
                newId = (int)insertCommand.LastInsertedId;
                success = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Add room to database Error", ex);
                // The exception message is shown to the user as well as logged.
                OwnedDialog.ShowMessage("Add room to database Error: " + ex.Message);
            }

            // The connection is closed before the confirmation prompt appears.
            DisconnectFromMySqlDatabase();

            // The prompt appears only after an insert that did not throw.
            if (success)
            {
                string shortString = roomName + " - " + roomLocation;
                // The prompt's return value is discarded.
                _ = PrineZoMain.Instance.PromptForResponse("Room Added", shortString + " added to database.", "Continue", false, "", "", false);
            }

            return newId;
        }
        /// <summary>
        /// This returns false both when no room matches and when the check could not run, so false
        /// does not prove the name is free.
        /// </summary>
        public bool DoesRoomAlreadyExist(string roomName)
        {
            CreateRoomsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }

            try
            {
                // The name is compared with SQL equality on room_name, so case and trailing-space
                // handling follow the column's collation.
                string selectQuery = "SELECT * FROM rooms WHERE room_name = @roomName;";
                using (MySqlCommand selectCommand = new MySqlCommand(selectQuery, MelronorConnection))
                {
                    selectCommand.Parameters.AddWithValue("@roomName", roomName);

                    using (MySqlDataReader reader = selectCommand.ExecuteReader())
                    {
                        // HasRows is enough and no row is read. The finally below still
                        // disconnects when returning from inside the using blocks.
                        if (reader.HasRows) { return true; }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Does room already exist in database Error", ex);
                OwnedDialog.ShowMessage("Does room already exist in database Error: " + ex.Message);
            }
            finally { DisconnectFromMySqlDatabase(); }
            // This is reached when no row matched or after an error.
            return false;
        }
        /// <summary>
        /// The list is empty when the connection fails, and holds the rows read so far if an
        /// exception occurs partway.
        /// </summary>
        public List<Room> ReturnAllRooms()
        {
            List<Room> roomsList = new List<Room>();

            CreateRoomsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return roomsList; }

            try
            {
                // Without ORDER BY, the row order is whatever MySQL returns.
                string selectQuery = "SELECT id, room_name, room_location FROM rooms;";

                using (MySqlCommand selectCommand = new MySqlCommand(selectQuery, MelronorConnection))
                {
                    using (MySqlDataReader reader = selectCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Room room;
                            room = new Room();
                            // A NULL column leaves the Room property at its default instead of
                            // throwing.
                            if (!reader.IsDBNull(0)) { room.ID = reader.GetInt32(0); }
                            if (!reader.IsDBNull(1)) { room.RoomName = reader.GetString(1); }
                            if (!reader.IsDBNull(2)) { room.RoomLocation = reader.GetString(2); }
                            roomsList.Add(room);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Return all rooms in database Error", ex);
                OwnedDialog.ShowMessage("Return all rooms in database Error: " + ex.Message);
            }
            finally { DisconnectFromMySqlDatabase(); }
            return roomsList;
        }

        /// <summary>
        /// The table is ensured, then the room's name and location are overwritten by id.
        /// </summary>
        public void UpdateRoom(int roomId, string roomName, string roomLocation)
        {
            bool success = false;

            // This runs before connecting, for the same reason as in AddRoom.
            CreateRoomsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                string updateQuery = "UPDATE rooms SET room_name = @roomName, room_location = @roomLocation WHERE id = @roomId;";

                MySqlCommand updateCommand = new MySqlCommand(updateQuery, MelronorConnection);
                updateCommand.Parameters.AddWithValue("@roomId", roomId);
                updateCommand.Parameters.AddWithValue("@roomName", roomName);
                updateCommand.Parameters.AddWithValue("@roomLocation", roomLocation);
                updateCommand.ExecuteNonQuery();
                // Success only means the statement ran without error. An id that matches no row
                // still leads to the "updated" prompt.
                success = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Update room in database Error", ex);
                OwnedDialog.ShowMessage("Update room in database Error: " + ex.Message);
            }

            // The connection is closed before the prompt appears.
            DisconnectFromMySqlDatabase();

            if (success)
            {
                string shortString = roomName + " - " + roomLocation;
                _ = PrineZoMain.Instance.PromptForResponse("Room Updated", shortString + " updated in database.", "Continue", false, "", "", false);
            }
        }

        /// <summary>
        /// roomName is used only for the confirmation text. The delete itself matches on roomId
        /// alone.
        /// </summary>
        public void DeleteRoom(int roomId, string roomName)
        {
            bool success = false;

            CreateRoomsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                string deleteQuery = "DELETE FROM rooms WHERE id = @roomId;";
                MySqlCommand deleteCommand = new MySqlCommand(deleteQuery, MelronorConnection);
                deleteCommand.Parameters.AddWithValue("@roomId", roomId);
                deleteCommand.ExecuteNonQuery();
                // As in UpdateRoom, success is set whether or not a row was deleted.
                success = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Delete room from database Error", ex);
                OwnedDialog.ShowMessage("Delete room from database Error: " + ex.Message);
            }

            // The connection is closed before the prompt appears.
            DisconnectFromMySqlDatabase();

            if (success)
            {
                _ = PrineZoMain.Instance.PromptForResponse("Room Removed.", roomName + " removed from database.", "Continue", false, "", "", false);
            }
        }

        // ---------------------------------------------------- Sign-up pages

        /// <summary>Creates the sign-up pages table on native PrineZo databases.</summary>
        public void EnsureSignupPages()
        {
            // A failed connect returns without creating the table.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }
            try
            {
                using MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS signup_pages (
                        signup_id INT AUTO_INCREMENT PRIMARY KEY,
                        title VARCHAR(200) NOT NULL,
                        description TEXT NULL,
                        image_path VARCHAR(500) NULL,
                        list_kind VARCHAR(20) NOT NULL,
                        group_id INT NOT NULL DEFAULT 0,
                        name_required TINYINT(1) NOT NULL DEFAULT 0,
                        thank_you VARCHAR(500) NULL,
                        double_opt_in TINYINT(1) NOT NULL DEFAULT 0,
                        slug VARCHAR(200) NOT NULL,
                        updated_at DATETIME NOT NULL
                    )", MelronorConnection);
                // The create statement is sent through TryEnsureTable. An exception is logged, and
                // the finally disconnects.
                TryEnsureTable(command);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Could not add sign-up pages", ex); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Every page, newest first.</summary>
        public List<SignupPageDraft> ListSignupPages()
        {
            // The list is returned empty if the connection fails or the query throws before any
            // row is read.
            List<SignupPageDraft> pages = new List<SignupPageDraft>();
            // This must run before connecting, because EnsureSignupPages disconnects the shared
            // connection when it finishes.
            EnsureSignupPages();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return pages; }
            try
            {
                const string sql = @"
                    SELECT signup_id, title, description, image_path, list_kind, group_id, name_required, thank_you, double_opt_in, slug
                    FROM signup_pages ORDER BY signup_id DESC";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                // ReadSignup reads by ordinal, so this SELECT list must keep its order in step
                // with it.
                while (reader.Read()) { pages.Add(ReadSignup(reader)); }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Could not list sign-up pages", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return pages;
        }

        /// <summary>Inserts or updates a page. Returns its id, or 0 on failure.</summary>
        public int SaveSignupPage(SignupPageDraft page)
        {
            // A null page returns the failure value without touching the database.
            if (page == null) { return 0; }
            // This runs before connecting, for the same reason as in ListSignupPages.
            EnsureSignupPages();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return 0; }
            try
            {
                // An id of zero or less marks a new page. It is inserted first only to get the
                // auto-increment id that the slug needs.
                if (page.Id <= 0)
                {
                    const string insert = @"
                        INSERT INTO signup_pages
                            (title, description, image_path, list_kind, group_id, name_required, thank_you, double_opt_in, slug, updated_at)
                        VALUES (@title, @description, @image, @kind, @groupId, @nameRequired, @thanks, @confirm, @slug, CURRENT_TIMESTAMP)";
                    using MySqlCommand first = new MySqlCommand(insert, MelronorConnection);
                    BindSignup(first, page);
                    // At this point the slug column gets whatever Slug the draft already had, or
                    // an empty string. The update below replaces it.
                    first.ExecuteNonQuery();
                    // The caller's draft is changed in place. After a save, Id, and then Slug,
                    // hold the stored values.
                    page.Id = (int)first.LastInsertedId;
                }
                // The slug is rebuilt from the title and id on every save, so renaming a page
                // changes its slug.
                page.Slug = SignupPageRules.Slug(page.Title, page.Id);
                // The update runs for new pages too, rewriting the row just inserted so it carries
                // the computed slug and a fresh updated_at.
                const string update = @"
                    UPDATE signup_pages
                    SET title = @title, description = @description, image_path = @image, list_kind = @kind,
                        group_id = @groupId, name_required = @nameRequired, thank_you = @thanks,
                        double_opt_in = @confirm, slug = @slug, updated_at = CURRENT_TIMESTAMP
                    WHERE signup_id = @id";
                using MySqlCommand command = new MySqlCommand(update, MelronorConnection);
                BindSignup(command, page);
                // @id is added after BindSignup because the insert statement has no @id parameter.
                command.Parameters.AddWithValue("@id", page.Id);
                command.ExecuteNonQuery();
                // A failure in the update after a successful insert goes to the catch and returns
                // 0, even though the row exists.
                return page.Id;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save a sign-up page", ex);
                return 0;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        public bool DeleteSignupPage(int id)
        {
            // The signup_pages table is not ensured here. If it is missing, the DELETE throws, the
            // error is logged and false is returned.
            if (id <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }
            try
            {
                using MySqlCommand command = new MySqlCommand("DELETE FROM signup_pages WHERE signup_id = @id", MelronorConnection);
                command.Parameters.AddWithValue("@id", id);
                // The result is true only when a row with that id was removed.
                return command.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not delete a sign-up page", ex);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Applies one submitted sign-up to the people table and responds with
        /// the visitor-safe result planned by <see cref="SignupPageRules"/>.
        /// </summary>
        public string ApplySignup(SignupSubmission submission)
        {
            // A null submission returns "invalid" without any database call.
            if (submission == null) { return "invalid"; }
            // The number of people already using this email is what SignupPageRules.Plan uses to
            // choose the action.
            List<int> ids = PeopleDatabase.Instance.ListPersonIdsByEmail(submission.Email);
            SignupApplyPlan plan = SignupPageRules.Plan(submission, ids.Count);
            // A new visitor is created from the plan's names. An id of zero or less from
            // CreateSignupVisitor is reported as "invalid".
            if (plan.Action == "create")
            {
                int id = PeopleDatabase.Instance.CreateSignupVisitor(plan.First, plan.Last, submission.Email);
                if (id <= 0) { return "invalid"; }
                FinishSignup(id, submission.Email, plan);
                return "create";
            }
            // An update is applied only when exactly one person has the email, so the target
            // person is unambiguous.
            if (plan.Action == "update" && ids.Count == 1)
            {
                FinishSignup(ids[0], submission.Email, plan);
                return "update";
            }
            // Any other plan action string is returned unchanged and no data is written.
            return plan.Action;
        }

        /// <summary>
        /// Turning on the newsletter reads the person's outreach record, sets one flag and saves it
        /// back, so the other outreach fields keep their values. The save is marked with "website".
        /// A group subscription is added only when the plan's GroupId is positive.
        /// </summary>
        private static void FinishSignup(int personId, string email, SignupApplyPlan plan)
        {
            if (plan.SetNewsletter)
            {
                PersonOutreach outreach = PeopleDatabase.Instance.ReadOutreach(personId);
                outreach.NewsletterByEmail = true;
                PeopleDatabase.Instance.SaveOutreach(personId, email, outreach, "website", null);
            }
            if (plan.GroupId > 0) { NotificationsDatabase.Instance.SubscribeEmail(plan.GroupId, personId); }
        }

        /// <summary>
        /// Ordinals 0 to 9 follow the SELECT in ListSignupPages. A NULL list_kind becomes
        /// "newsletter", and the TINYINT flags are true for any nonzero value.
        /// </summary>
        private static SignupPageDraft ReadSignup(MySqlDataReader reader)
        {
            return new SignupPageDraft
            {
                Id = reader.GetInt32(0),
                Title = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                Description = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                ImagePath = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                ListKind = reader.IsDBNull(4) ? "newsletter" : reader.GetString(4),
                GroupId = reader.IsDBNull(5) ? 0 : reader.GetInt32(5),
                NameRequired = !reader.IsDBNull(6) && reader.GetInt32(6) != 0,
                ThankYou = reader.IsDBNull(7) ? string.Empty : reader.GetString(7),
                DoubleOptIn = !reader.IsDBNull(8) && reader.GetInt32(8) != 0,
                Slug = reader.IsDBNull(9) ? string.Empty : reader.GetString(9)
            };
        }

        private static void BindSignup(MySqlCommand command, SignupPageDraft page)
        {
            command.Parameters.AddWithValue("@title", page.Title ?? string.Empty);
            command.Parameters.AddWithValue("@description", page.Description ?? string.Empty);
            // A blank or whitespace image path is stored as SQL NULL, not as text.
            command.Parameters.AddWithValue("@image", string.IsNullOrWhiteSpace(page.ImagePath) ? DBNull.Value : page.ImagePath);
            // list_kind is limited to two values. "Group" in any case is stored as "group", and
            // anything else, such as "events" or null, is stored as "newsletter".
            command.Parameters.AddWithValue("@kind", string.Equals(page.ListKind, "group", StringComparison.OrdinalIgnoreCase)
                ? "group" : "newsletter");
            command.Parameters.AddWithValue("@groupId", page.GroupId);
            // Booleans are bound as 1 or 0 for the TINYINT(1) columns.
            command.Parameters.AddWithValue("@nameRequired", page.NameRequired ? 1 : 0);
            command.Parameters.AddWithValue("@thanks", page.ThankYou ?? string.Empty);
            command.Parameters.AddWithValue("@confirm", page.DoubleOptIn ? 1 : 0);
            // The insert stores the draft's existing slug, while the update stores the slug
            // computed just before it is bound.
            command.Parameters.AddWithValue("@slug", page.Slug ?? string.Empty);
        }
    }
}
