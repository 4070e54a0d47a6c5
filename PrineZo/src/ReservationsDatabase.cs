using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Manages facility reservations. A reservation is an employee request to use one or more
    /// facilities/rooms for a block of time. A user with the <c>FacilityApprove</c> permission
    /// reviews pending requests and either approves or rejects them.
    /// </summary>
    public class ReservationsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// A single bookable/reservable space: a whole facility (RoomId is null) or one of its
        /// reservable rooms.
        /// </summary>
        public sealed class ReservableSpace
        {
            /// <summary>The parent facility. Always set.</summary>
            public int FacilityId { get; set; }

            /// <summary>The specific room, or null when the space is the whole facility.</summary>
            public int? RoomId { get; set; }

            /// <summary>Facility name (e.g. "Main Sanctuary").</summary>
            public string FacilityName { get; set; }

            /// <summary>Room name (e.g. "Room 7A"), or null for a whole-facility space.</summary>
            public string RoomName { get; set; }

            /// <summary>Seating capacity of the space; 0 when unknown.</summary>
            public int Capacity { get; set; }

            /// <summary>Minutes of setup blocked out before the event.</summary>
            public int SetupBufferMinutes { get; set; }

            /// <summary>Minutes of teardown blocked out after the event.</summary>
            public int TeardownBufferMinutes { get; set; }

            public override string ToString()
            {
                // The room name is shown only when the space is an actual room with a name.
                // Otherwise only the facility name is shown.
                return RoomId.HasValue && !string.IsNullOrWhiteSpace(RoomName)
                    ? FacilityName + " / " + RoomName
                    : FacilityName;
            }
        }

        /// <summary>
        /// One facility/room line inside a reservation.
        /// </summary>
        public struct FacilityReservationSpace
        {
            /// <summary>Primary key (0 before inserting).</summary>
            public int ReservationSpaceId { get; set; }

            /// <summary>The reservation this space belongs to.</summary>
            public int ReservationId { get; set; }

            /// <summary>The booked facility.</summary>
            public int FacilityId { get; set; }

            /// <summary>The booked room, or null when the whole facility is booked.</summary>
            public int? RoomId { get; set; }

            /// <summary>Display name of the facility (filled in by queries).</summary>
            public string FacilityName { get; set; }

            /// <summary>Display name of the room (filled in by queries), or null.</summary>
            public string RoomName { get; set; }

            public override string ToString()
            {
                // This uses the same display rule as ReservableSpace. A room line whose name is
                // missing shows only the facility.
                return RoomId.HasValue && !string.IsNullOrWhiteSpace(RoomName)
                    ? FacilityName + " / " + RoomName
                    : FacilityName;
            }
        }

        /// <summary>
        /// One row of the <c>facility_reservations</c> table plus its space lines.
        /// Status is one of 'Pending', 'Approved', 'Rejected', 'Cancelled'.
        /// </summary>
        public struct FacilityReservation
        {
            /// <summary>Creates an empty pending reservation with no spaces.</summary>
            public FacilityReservation()
            {
            }

            /// <summary>Primary key (0 before inserting).</summary>
            public int ReservationId { get; set; }

            /// <summary>Short title shown on the calendar.</summary>
            public string Title { get; set; } = "";

            /// <summary>Free-form purpose/description of the event.</summary>
            public string Purpose { get; set; }

            /// <summary>Internal notes shown to approvers.</summary>
            public string Notes { get; set; }

            /// <summary>Event start (local time).</summary>
            public DateTime StartDateTime { get; set; }

            /// <summary>Event end (local time).</summary>
            public DateTime EndDateTime { get; set; }

            /// <summary>Expected number of attendees, or null when not provided.</summary>
            public int? ExpectedAttendance { get; set; }

            /// <summary>Pending, Approved, Rejected, or Cancelled.</summary>
            public string Status { get; set; } = "Pending";

            /// <summary>People.PersonId of the employee who requested the booking.</summary>
            public int RequestedByPersonId { get; set; }

            /// <summary>Users.user_id of the requester, or null if their account is gone.</summary>
            public int? RequestedByUserId { get; set; }

            /// <summary>Field contact for the event (may differ from the requester).</summary>
            public string ContactName { get; set; }

            /// <summary>Field contact email.</summary>
            public string ContactEmail { get; set; }

            /// <summary>Field contact phone.</summary>
            public string ContactPhone { get; set; }

            /// <summary>Set when an approver rejects the request.</summary>
            public string RejectionReason { get; set; }

            /// <summary>Target Google Calendar id.</summary>
            public string GoogleCalendarId { get; set; }

            /// <summary>Google Calendar event id, set once the event has been pushed.</summary>
            public string GoogleEventId { get; set; }

            /// <summary>Human-readable link to the Google Calendar event.</summary>
            public string GoogleEventLink { get; set; }

            /// <summary>Whether this reservation should also go on the public calendar.</summary>
            public bool ShowOnPublicCalendar { get; set; }

            /// <summary>Google Calendar event id for the public-calendar copy.</summary>
            public string PublicGoogleEventId { get; set; }

            /// <summary>Human-readable link to the public Google Calendar event.</summary>
            public string PublicGoogleEventLink { get; set; }

            /// <summary>Users.user_id of the approver who acted on the request, or null.</summary>
            public int? ApprovedByUserId { get; set; }

            /// <summary>When the request was approved, or null.</summary>
            public DateTime? ApprovedAt { get; set; }

            /// <summary>When the request was cancelled, or null.</summary>
            public DateTime? CancelledAt { get; set; }

            /// <summary>When the request was submitted.</summary>
            public DateTime CreatedAt { get; set; }

            /// <summary>Last time the request row changed.</summary>
            public DateTime? UpdatedAt { get; set; }

            /// <summary>The facility/room lines belonging to this reservation.</summary>
            public List<FacilityReservationSpace> Spaces { get; set; } = new List<FacilityReservationSpace>();
        }

        /// <summary>
        /// An approved/pending reservation that would collide with a requested time.
        /// </summary>
        public struct ReservationConflict
        {
            /// <summary>The conflicting reservation.</summary>
            public int ReservationId { get; set; }

            /// <summary>Conflicting reservation title.</summary>
            public string Title { get; set; }

            /// <summary>Conflicting reservation status (Approved or Pending).</summary>
            public string Status { get; set; }

            /// <summary>Conflicting reservation start.</summary>
            public DateTime StartDateTime { get; set; }

            /// <summary>Conflicting reservation end.</summary>
            public DateTime EndDateTime { get; set; }

            /// <summary>Facility that conflicts.</summary>
            public string FacilityName { get; set; }

            /// <summary>Room that conflicts, or null when that side booked the whole facility.</summary>
            public string RoomName { get; set; }
        }

        /// <summary>
        /// Creates every table reservations depend on, plus the reservation tables themselves.
        /// Safe to call more than once.
        /// </summary>
        public void CreateReservationTables()
        {
            // The reservation tables have foreign keys into people, users, facilities and
            // facilities_rooms. Those tables must exist before the CREATE statements below can
            // succeed.
            PeopleDatabase.Instance.CreatePeopleTable();
            new UsersDatabase().CreateUsersTable();
            FacilitiesDatabase facilities = new FacilitiesDatabase();
            facilities.CreateFacilitiesTable();
            facilities.CreateFacilityRoomsTable();

            // The dependency tables above are created even when this connection then fails, in
            // which case the method returns without creating anything here.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // Header row for a booking, indexed by status and start time.
                using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS facility_reservations (
                        reservation_id INT AUTO_INCREMENT PRIMARY KEY,
                        title VARCHAR(150) NOT NULL,
                        purpose TEXT NULL,
                        notes TEXT NULL,
                        start_datetime DATETIME NOT NULL,
                        end_datetime DATETIME NOT NULL,
                        expected_attendance INT NULL,
                        status ENUM('Pending','Approved','Rejected','Cancelled') NOT NULL DEFAULT 'Pending',
                        requested_by_person_id INT NOT NULL,
                        requested_by_user_id INT NULL,
                        contact_name VARCHAR(150) NULL,
                        contact_email VARCHAR(255) NULL,
                        contact_phone VARCHAR(50) NULL,
                        rejection_reason TEXT NULL,
                        google_calendar_id VARCHAR(255) NULL,
                        google_event_id VARCHAR(255) NULL,
                        google_event_link VARCHAR(500) NULL,
                        show_on_public_calendar TINYINT(1) NOT NULL DEFAULT 0,
                        public_google_event_id VARCHAR(255) NULL,
                        public_google_event_link VARCHAR(500) NULL,
                        approved_by_user_id INT NULL,
                        approved_at DATETIME NULL,
                        cancelled_at DATETIME NULL,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME NULL ON UPDATE CURRENT_TIMESTAMP,
                        INDEX idx_res_status_start (status, start_datetime),
                        FOREIGN KEY (requested_by_person_id) REFERENCES people(PersonId),
                        FOREIGN KEY (requested_by_user_id) REFERENCES users(user_id) ON DELETE SET NULL,
                        FOREIGN KEY (approved_by_user_id) REFERENCES users(user_id) ON DELETE SET NULL
                    );", MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                // One row per facility/room booked by a reservation. room_id is null when the
                // whole facility (and not a specific room) is booked. The unique key keeps a
                // reservation from listing the same space twice.
                using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS facility_reservation_spaces (
                        reservation_space_id INT AUTO_INCREMENT PRIMARY KEY,
                        reservation_id INT NOT NULL,
                        facility_id INT NOT NULL,
                        room_id INT NULL,
                        UNIQUE KEY uk_res_space (reservation_id, facility_id, room_id),
                        FOREIGN KEY (reservation_id) REFERENCES facility_reservations(reservation_id) ON DELETE CASCADE,
                        FOREIGN KEY (facility_id) REFERENCES facilities(facility_id),
                        FOREIGN KEY (room_id) REFERENCES facilities_rooms(room_id) ON DELETE RESTRICT
                    );", MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                // History of every action taken on a reservation (who created it, approved it,
                // rejected it, or whether the calendar push succeeded).
                using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS facility_reservation_audit (
                        audit_id INT AUTO_INCREMENT PRIMARY KEY,
                        reservation_id INT NOT NULL,
                        action ENUM('Created','Updated','Approved','Rejected','Cancelled','CalendarSynced','CalendarSyncFailed','CalendarSkipped') NOT NULL,
                        actor_user_id INT NULL,
                        note TEXT NULL,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        FOREIGN KEY (reservation_id) REFERENCES facility_reservations(reservation_id) ON DELETE CASCADE,
                        FOREIGN KEY (actor_user_id) REFERENCES users(user_id) ON DELETE SET NULL
                    );", MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                // Tables created before these columns existed do not get them from CREATE TABLE IF
                // NOT EXISTS. These calls add them where they are missing.
                EnsureReservationColumn("show_on_public_calendar", "TINYINT(1) NOT NULL DEFAULT 0");
                EnsureReservationColumn("public_google_event_id", "VARCHAR(255) NULL");
                EnsureReservationColumn("public_google_event_link", "VARCHAR(500) NULL");
                // Approving with the public calendar off records 'CalendarSkipped'; a history table
                // made before that action was listed gets it added here.
                using (MySqlCommand command = new MySqlCommand("SELECT COLUMN_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'facility_reservation_audit' AND COLUMN_NAME = 'action';", MelronorConnection))
                    if (!(command.ExecuteScalar()?.ToString() ?? "CalendarSkipped").Contains("CalendarSkipped"))
                        using (MySqlCommand alter = new MySqlCommand("ALTER TABLE facility_reservation_audit MODIFY action ENUM('Created','Updated','Approved','Rejected','Cancelled','CalendarSynced','CalendarSyncFailed','CalendarSkipped') NOT NULL;", MelronorConnection))
                            alter.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating reservation tables", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns every space currently open for reservation: each active facility flagged
        /// <c>is_reservable</c>, plus each of its active/reservable rooms.
        /// </summary>
        /// <returns>One entry per bookable space; empty when none are configured.</returns>
        public List<ReservableSpace> GetReservableSpaces()
        {
            List<ReservableSpace> spaces = new List<ReservableSpace>();
            // Every public method begins by ensuring the tables exist, so each call also runs the
            // CREATE and column checks.
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return spaces;
            try
            {
                // The whole-facility rows and the room rows are returned with the same columns and
                // a NULL room id on the former, so the UI builds one uniform list from them.
                // The name columns are converted and collated identically in each arm so the
                // UNION sees one common string type.
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT facility_id, room_id, facility_name, room_name, capacity, setup_buffer_minutes, teardown_buffer_minutes
                    FROM (
                        SELECT facility_id,
                               CAST(NULL AS SIGNED) AS room_id,
                               (CONVERT(facility_name USING utf8mb4) COLLATE utf8mb4_unicode_ci) AS facility_name,
                               (CONVERT(CAST(NULL AS CHAR(100)) USING utf8mb4) COLLATE utf8mb4_unicode_ci) AS room_name,
                               capacity, setup_buffer_minutes, teardown_buffer_minutes
                        FROM facilities
                        WHERE is_active = 1 AND is_reservable = 1
                        UNION ALL
                        SELECT f.facility_id,
                               r.room_id,
                               (CONVERT(f.facility_name USING utf8mb4) COLLATE utf8mb4_unicode_ci),
                               (CONVERT(r.room_name USING utf8mb4) COLLATE utf8mb4_unicode_ci),
                               r.capacity, r.setup_buffer_minutes, r.teardown_buffer_minutes
                        FROM facilities_rooms r
                        INNER JOIN facilities f ON f.facility_id = r.facility_id
                        WHERE f.is_active = 1 AND r.is_active = 1 AND r.is_reservable = 1
                    ) spaces
                    ORDER BY facility_name, room_name;", MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A NULL capacity or buffer reads as 0, which means no buffer and
                            // unknown capacity.
                            spaces.Add(new ReservableSpace
                            {
                                FacilityId = reader.GetInt32("facility_id"),
                                RoomId = reader.IsDBNull(reader.GetOrdinal("room_id")) ? (int?)null : reader.GetInt32("room_id"),
                                FacilityName = reader.GetString("facility_name"),
                                RoomName = reader.IsDBNull(reader.GetOrdinal("room_name")) ? null : reader.GetString("room_name"),
                                Capacity = reader.IsDBNull(reader.GetOrdinal("capacity")) ? 0 : reader.GetInt32("capacity"),
                                SetupBufferMinutes = reader.IsDBNull(reader.GetOrdinal("setup_buffer_minutes")) ? 0 : reader.GetInt32("setup_buffer_minutes"),
                                TeardownBufferMinutes = reader.IsDBNull(reader.GetOrdinal("teardown_buffer_minutes")) ? 0 : reader.GetInt32("teardown_buffer_minutes")
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error loading reservable spaces", ex);
                OwnedDialog.ShowMessage("Error loading reservable spaces: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return spaces;
        }

        /// <summary>
        /// Inserts or updates a reservation together with all of its space lines, in one transaction.
        /// </summary>
        /// <param name="reservation">The reservation to save; set ReservationId to 0 to insert.</param>
        /// <returns>The reservation id on success, or -1 when the database is unavailable or the work failed.</returns>
        public int SaveReservation(FacilityReservation reservation)
        {
            // Zero-length and reversed time spans are refused before any database work.
            if (reservation.EndDateTime <= reservation.StartDateTime)
            {
                OwnedDialog.ShowMessage("The end time must be after the start time.", "Reservation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }
            // A reservation with no space lines would never show up in conflict checks, so at
            // least one space is required.
            if (reservation.Spaces == null || reservation.Spaces.Count == 0)
            {
                OwnedDialog.ShowMessage("Choose at least one facility or room.", "Reservation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return -1;

            // In MySQL a unique key does not treat NULL values as equal. uk_res_space therefore
            // does not stop two whole-facility lines (room_id NULL) for the same facility.
            // Removing duplicates here is what keeps each space to one line. Duplicate room lines
            // would otherwise make the insert fail and roll back the whole save.
            List<FacilityReservationSpace> uniqueSpaces = reservation.Spaces
                .GroupBy(s => new { s.FacilityId, s.RoomId })
                .Select(g => g.First())
                .ToList();

            try
            {
                // If the transaction is disposed without Commit, all work is rolled back. A
                // failure in any insert or delete therefore leaves both the header and its spaces
                // as they were.
                using (MySqlTransaction transaction = MelronorConnection.BeginTransaction())
                {
                    int reservationId = reservation.ReservationId;
                    // An id of 0 or below means a new row. Any positive id is treated as an
                    // update, and if no row has that id the update changes nothing.
                    if (reservationId <= 0)
                    {
                        using (MySqlCommand command = new MySqlCommand(@"
                        INSERT INTO facility_reservations (
                            title, purpose, notes, start_datetime, end_datetime, expected_attendance,
                            status, requested_by_person_id, requested_by_user_id,
                            contact_name, contact_email, contact_phone, rejection_reason,
                            google_calendar_id, google_event_id, google_event_link,
                            show_on_public_calendar, public_google_event_id, public_google_event_link,
                            approved_by_user_id, approved_at, cancelled_at, created_at
                        ) VALUES (
                            @title, @purpose, @notes, @start, @end, @attendance,
                            @status, @personId, @userId,
                            @contactName, @contactEmail, @contactPhone, @reason,
                            @calId, @eventId, @link,
                            @showPublic, @publicEventId, @publicLink,
                            @approvedBy, @approvedAt, @cancelledAt, CURRENT_TIMESTAMP
                        );", MelronorConnection, transaction))
                        {
                            BindReservation(command, reservation);
                            command.ExecuteNonQuery();
                            // LastInsertedId is a long. The column is INT, so the cast keeps the
                            // value.
                            reservationId = (int)command.LastInsertedId;
                        }
                    }
                    else
                    {
                        // requested_by_person_id, requested_by_user_id and created_at are not in
                        // this SET list. The requester and creation time stay as they were first
                        // inserted.
                        using (MySqlCommand command = new MySqlCommand(@"
                        UPDATE facility_reservations SET
                            title = @title,
                            purpose = @purpose,
                            notes = @notes,
                            start_datetime = @start,
                            end_datetime = @end,
                            expected_attendance = @attendance,
                            status = @status,
                            contact_name = @contactName,
                            contact_email = @contactEmail,
                            contact_phone = @contactPhone,
                            rejection_reason = @reason,
                            google_calendar_id = @calId,
                            google_event_id = @eventId,
                            google_event_link = @link,
                            show_on_public_calendar = @showPublic,
                            public_google_event_id = @publicEventId,
                            public_google_event_link = @publicLink,
                            approved_by_user_id = @approvedBy,
                            approved_at = @approvedAt,
                            cancelled_at = @cancelledAt,
                            updated_at = CURRENT_TIMESTAMP
                        WHERE reservation_id = @id;", MelronorConnection, transaction))
                        {
                            BindReservation(command, reservation);
                            command.Parameters.AddWithValue("@id", reservationId);
                            command.ExecuteNonQuery();

                            // Wholly replace the booked spaces; they are re-inserted below as a set.
                            using (MySqlCommand deleteCommand = new MySqlCommand(
                                "DELETE FROM facility_reservation_spaces WHERE reservation_id = @id;",
                                MelronorConnection, transaction))
                            {
                                deleteCommand.Parameters.AddWithValue("@id", reservationId);
                                deleteCommand.ExecuteNonQuery();
                            }
                        }
                    }

                    // For both the insert and the update path, the new id is used so every line
                    // points at the saved header.
                    foreach (FacilityReservationSpace space in uniqueSpaces)
                    {
                        using (MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO facility_reservation_spaces (reservation_id, facility_id, room_id)
                    VALUES (@rid, @fid, @roomId);", MelronorConnection, transaction))
                        {
                            command.Parameters.AddWithValue("@rid", reservationId);
                            command.Parameters.AddWithValue("@fid", space.FacilityId);
                            command.Parameters.AddWithValue("@roomId", space.RoomId.HasValue ? (object)space.RoomId.Value : DBNull.Value);
                            command.ExecuteNonQuery();
                        }
                    }

                    // Commit comes only after every space line is in. Returning the id before this
                    // point would report a save that could still be rolled back.
                    transaction.Commit();
                    return reservationId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving reservation", ex);
                OwnedDialog.ShowMessage("Error saving reservation: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Updates a reservation's status (e.g. approve, reject or cancel a request).
        /// </summary>
        /// <param name="reservationId">The reservation to act on.</param>
        /// <param name="status">New status, e.g. 'Approved', 'Rejected' or 'Cancelled'.</param>
        /// <param name="actorUserId">The user taking the action, or null for a system action.</param>
        /// <param name="rejectionReason">Why the request was rejected; stored only when status is 'Rejected'.</param>
        /// <returns>True on success; false on failure or when no row was affected.</returns>
        public bool ApplyStatus(int reservationId, string status, int? actorUserId, string rejectionReason)
        {
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // Each CASE keeps the column's existing value unless the new status is the one
                // that owns it. Approving therefore leaves an earlier rejection reason in place,
                // and cancelling keeps the approver and approval time. The status text is passed
                // through unchecked, and the ENUM column decides what MySQL accepts.
                using (MySqlCommand command = new MySqlCommand(@"
                    UPDATE facility_reservations SET
                        status = @status,
                        rejection_reason = CASE WHEN @status = 'Rejected' THEN @reason ELSE rejection_reason END,
                        approved_by_user_id = CASE WHEN @status = 'Approved' THEN @actor ELSE approved_by_user_id END,
                        approved_at = CASE WHEN @status = 'Approved' THEN CURRENT_TIMESTAMP ELSE approved_at END,
                        cancelled_at = CASE WHEN @status = 'Cancelled' THEN CURRENT_TIMESTAMP ELSE cancelled_at END,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE reservation_id = @id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@status", status);
                    command.Parameters.AddWithValue("@reason", rejectionReason ?? (object)DBNull.Value);
                    command.Parameters.AddWithValue("@actor", actorUserId.HasValue ? (object)actorUserId.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@id", reservationId);
                    // A missing id updates no rows and returns false. MySQL counts only rows it
                    // actually changed by default, so re-applying identical values can also return
                    // false.
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating reservation status", ex);
                OwnedDialog.ShowMessage("Error updating reservation status: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Stores Google Calendar link details on a reservation.
        /// </summary>
        /// <param name="reservationId">Reservation row id.</param>
        /// <param name="calendarId">Target Google calendar id.</param>
        /// <param name="eventId">Google event id.</param>
        /// <param name="link">Google event html link.</param>
        /// <returns>True when the row was updated.</returns>
        public bool SetCalendarLink(int reservationId, string calendarId, string eventId, string link)
        {
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    UPDATE facility_reservations SET
                        google_calendar_id = @calId,
                        google_event_id = @eventId,
                        google_event_link = @link,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE reservation_id = @id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@calId", calendarId ?? (object)DBNull.Value);
                    command.Parameters.AddWithValue("@eventId", eventId ?? (object)DBNull.Value);
                    // A blank link is stored as NULL, but the calendar and event ids are stored
                    // exactly as given, including blank text.
                    command.Parameters.AddWithValue("@link", string.IsNullOrWhiteSpace(link) ? (object)DBNull.Value : link);
                    command.Parameters.AddWithValue("@id", reservationId);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error storing calendar link", ex);
                OwnedDialog.ShowMessage("Error storing calendar link: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Clears Google Calendar link details from a reservation.</summary>
        public bool ClearCalendarLink(int reservationId)
        {
            // Passing all nulls sets the three Google columns to NULL and still updates
            // updated_at.
            return SetCalendarLink(reservationId, null, null, null);
        }

        /// <summary>Stores whether the reservation should be mirrored to the public calendar.</summary>
        public bool SetShowOnPublicCalendar(int reservationId, bool showOnPublicCalendar)
        {
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    UPDATE facility_reservations SET
                        show_on_public_calendar = @showPublic,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE reservation_id = @id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@showPublic", showOnPublicCalendar);
                    command.Parameters.AddWithValue("@id", reservationId);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating the public calendar choice", ex);
                OwnedDialog.ShowMessage("Error updating the public calendar choice: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Stores Google Calendar link details for the public calendar copy.</summary>
        public bool SetPublicCalendarLink(int reservationId, string eventId, string link)
        {
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    UPDATE facility_reservations SET
                        public_google_event_id = @eventId,
                        public_google_event_link = @link,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE reservation_id = @id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@eventId", eventId ?? (object)DBNull.Value);
                    // A blank link is stored as NULL here too. An event id is stored as given.
                    command.Parameters.AddWithValue("@link", string.IsNullOrWhiteSpace(link) ? (object)DBNull.Value : link);
                    command.Parameters.AddWithValue("@id", reservationId);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error storing the public calendar link", ex);
                OwnedDialog.ShowMessage("Error storing the public calendar link: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Clears public Google Calendar link details from a reservation.</summary>
        public bool ClearPublicCalendarLink(int reservationId)
        {
            return SetPublicCalendarLink(reservationId, null, null);
        }

        /// <summary>Records a new entry in the reservation's audit history.</summary>
        /// <param name="reservationId">Reservation this entry applies to.</param>
        /// <param name="action">One of Created, Updated, Approved, Rejected, Cancelled, CalendarSynced, CalendarSyncFailed, CalendarSkipped.</param>
        /// <param name="actorUserId">The user who took the action, or null for a system action.</param>
        /// <param name="note">Optional detail (e.g. the calendar sync error, or the reject reason).</param>
        public void AddAudit(int reservationId, string action, int? actorUserId, string note)
        {
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO facility_reservation_audit (reservation_id, action, actor_user_id, note)
                    VALUES (@id, @action, @actor, @note);", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", reservationId);
                    command.Parameters.AddWithValue("@action", action);
                    command.Parameters.AddWithValue("@actor", actorUserId.HasValue ? (object)actorUserId.Value : DBNull.Value);
                    // A blank note is stored as NULL so the history shows it as having no detail.
                    // An unknown action value is left for the ENUM column to reject.
                    command.Parameters.AddWithValue("@note", string.IsNullOrWhiteSpace(note) ? (object)DBNull.Value : note);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error writing reservation history", ex);
                OwnedDialog.ShowMessage("Error writing reservation history: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns a single reservation by id, or a default (ReservationId == 0) instance when
        /// it does not exist.
        /// </summary>
        public FacilityReservation GetReservation(int reservationId)
        {
            List<FacilityReservation> result = QueryReservations(
                "WHERE r.reservation_id = @id",
                command => command.Parameters.AddWithValue("@id", reservationId));
            // A missing row gives a fresh instance through the parameterless constructor. It has
            // ReservationId 0, Title "", Status "Pending" and an empty Spaces list, and callers
            // test ReservationId == 0.
            return result.Count > 0 ? result[0] : new FacilityReservation();
        }

        /// <summary>
        /// Deletes a reservation, but only when it belongs to the given person and has already
        /// been Rejected or Cancelled.
        /// </summary>
        /// <param name="reservationId">The reservation to remove.</param>
        /// <param name="personId">People.PersonId of the employee deleting their own request.</param>
        /// <returns>True when the row was deleted.</returns>
        public bool DeleteOwnRejectedOrCancelled(int reservationId, int personId)
        {
            // Ids of zero or below cannot match an AUTO_INCREMENT row, so they are refused without
            // a connection.
            if (reservationId <= 0 || personId <= 0) return false;
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // Ownership and status are both in the WHERE clause, so a reservation that is
                // still Pending or Approved, or one made by someone else, is never removed. Space
                // lines and audit rows go with it through ON DELETE CASCADE.
                using (MySqlCommand command = new MySqlCommand(@"
                    DELETE FROM facility_reservations
                    WHERE reservation_id = @id
                      AND requested_by_person_id = @personId
                      AND status IN ('Rejected', 'Cancelled');", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", reservationId);
                    command.Parameters.AddWithValue("@personId", personId);
                    // Exactly one row counts as success. Zero means the row was missing, not
                    // owned, or not Rejected or Cancelled.
                    return command.ExecuteNonQuery() == 1;
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, a failure here is only logged as a warning and no
                // dialog is shown.
                SimpleFileLogger.LogWarning("Could not delete reservation request " + reservationId + ".", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns all reservations submitted by a specific person (regardless of status),
        /// newest first, with their space lines filled in.
        /// </summary>
        public List<FacilityReservation> GetReservationsForPerson(int personId)
        {
            return QueryReservations(
                "WHERE r.requested_by_person_id = @personId ORDER BY r.start_datetime DESC",
                command => command.Parameters.AddWithValue("@personId", personId));
        }

        /// <summary>
        /// Returns all reservations with the given status, soonest first, with their space lines
        /// filled in.
        /// </summary>
        public List<FacilityReservation> GetByStatus(string status)
        {
            return QueryReservations(
                "WHERE r.status = @status ORDER BY r.start_datetime",
                command => command.Parameters.AddWithValue("@status", status));
        }

        /// <summary>
        /// Returns every approved reservation that overlaps the supplied date span, soonest
        /// first, with their space lines filled in.
        /// </summary>
        public List<FacilityReservation> GetApprovedOverlapping(DateTime rangeStart, DateTime rangeEnd)
        {
            // A half-open overlap test is used. A reservation that ends exactly at rangeStart, or
            // starts exactly at rangeEnd, is not included. Setup and teardown buffers are not
            // applied here.
            return QueryReservations(
                @"WHERE r.status = 'Approved'
                    AND r.start_datetime < @rangeEnd
                    AND r.end_datetime > @rangeStart
                  ORDER BY r.start_datetime",
                command =>
                {
                    command.Parameters.AddWithValue("@rangeStart", rangeStart);
                    command.Parameters.AddWithValue("@rangeEnd", rangeEnd);
                });
        }

        /// <summary>
        /// Counts reservations with the given status.
        /// </summary>
        public int CountByStatus(string status)
        {
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT COUNT(*) FROM facility_reservations WHERE status = @status;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@status", status);
                    // COUNT(*) always returns one row, so the scalar is never null. It is 0 when
                    // nothing matches.
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error counting reservations", ex);
                OwnedDialog.ShowMessage("Error counting reservations: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Finds approved or pending reservations that share a requested facility/room and whose
        /// time, widened by their setup/teardown buffers, overlaps the requested time widened by
        /// the requested space's buffers.
        /// </summary>
        /// <param name="start">Requested start (local time).</param>
        /// <param name="end">Requested end (local time).</param>
        /// <param name="spaces">Facilities/rooms being requested.</param>
        /// <param name="excludeReservationId">A reservation id to ignore (the one being edited/re-checked), or 0.</param>
        public List<ReservationConflict> FindConflicts(DateTime start, DateTime end, IReadOnlyList<FacilityReservationSpace> spaces, int excludeReservationId)
        {
            List<ReservationConflict> conflicts = new List<ReservationConflict>();
            // With no spaces nothing can clash, so this returns an empty list without touching the
            // database.
            if (spaces == null || spaces.Count == 0) return conflicts;
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return conflicts;
            try
            {
                // Each space is queried once, so repeated entries in the request would only
                // duplicate rows that are removed again below.
                List<FacilityReservationSpace> uniqueSpaces = spaces
                    .GroupBy(s => new { s.FacilityId, s.RoomId })
                    .Select(g => g.First())
                    .ToList();

                foreach (FacilityReservationSpace space in uniqueSpaces)
                {
                // Each requested space is checked against stored space lines with the same
                // facility. A room request clashes with a whole-facility booking and with the same
                // room. A whole-facility request (@roomId NULL) clashes with every line of that
                // facility. Each side's interval is widened by its own buffers. The stored side
                // uses the facility's buffers when it booked the whole facility, else its room's.
                // The requested side uses rf/rr in the same way. Two intervals overlap when each
                // widened start is before the other's widened end. For example, take a stored
                // booking from 10:00 to 11:00 with 15 minutes of teardown, and a request from
                // 11:20 to 12:00 with 10 minutes of setup. The stored booking ends at 11:15 and
                // the request starts at 11:10, so they clash. With 0 setup the request starts at
                // 11:20, which is after 11:15, so there is no clash. Touching ends do not clash
                // because the comparisons are strict.
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT r.reservation_id, r.title, r.status, r.start_datetime, r.end_datetime,
                           ef.facility_name, er.room_name
                    FROM facility_reservations r
                    INNER JOIN facility_reservation_spaces s ON s.reservation_id = r.reservation_id
                    INNER JOIN facilities ef ON ef.facility_id = s.facility_id
                    LEFT JOIN facilities_rooms er ON er.room_id = s.room_id
                    INNER JOIN facilities rf ON rf.facility_id = @facilityId
                    LEFT JOIN facilities_rooms rr ON rr.room_id = @roomId
                    WHERE r.status IN ('Approved', 'Pending')
                      AND r.reservation_id <> @excludeId
                      AND s.facility_id = @facilityId
                      AND (@roomId IS NULL OR s.room_id IS NULL OR s.room_id = @roomId)
                      AND DATE_SUB(r.start_datetime, INTERVAL (CASE WHEN s.room_id IS NULL THEN ef.setup_buffer_minutes ELSE IFNULL(er.setup_buffer_minutes, 0) END) MINUTE)
                          < DATE_ADD(@endDt, INTERVAL (CASE WHEN @roomId IS NULL THEN rf.teardown_buffer_minutes ELSE IFNULL(rr.teardown_buffer_minutes, 0) END) MINUTE)
                      AND DATE_ADD(r.end_datetime, INTERVAL (CASE WHEN s.room_id IS NULL THEN ef.teardown_buffer_minutes ELSE IFNULL(er.teardown_buffer_minutes, 0) END) MINUTE)
                          > DATE_SUB(@startDt, INTERVAL (CASE WHEN @roomId IS NULL THEN rf.setup_buffer_minutes ELSE IFNULL(rr.setup_buffer_minutes, 0) END) MINUTE);",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@facilityId", space.FacilityId);
                    command.Parameters.AddWithValue("@roomId", space.RoomId.HasValue ? (object)space.RoomId.Value : DBNull.Value);
                    // Pass 0 to check every reservation. The AUTO_INCREMENT ids start at 1, so 0
                    // excludes nothing.
                    command.Parameters.AddWithValue("@excludeId", excludeReservationId);
                    command.Parameters.AddWithValue("@startDt", start);
                    command.Parameters.AddWithValue("@endDt", end);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            conflicts.Add(new ReservationConflict
                            {
                                ReservationId = reader.GetInt32("reservation_id"),
                                Title = reader.GetString("title"),
                                Status = reader.GetString("status"),
                                StartDateTime = reader.GetDateTime("start_datetime"),
                                EndDateTime = reader.GetDateTime("end_datetime"),
                                FacilityName = reader.GetString("facility_name"),
                                RoomName = reader.IsDBNull(reader.GetOrdinal("room_name")) ? null : reader.GetString("room_name")
                            });
                        }
                    }
                }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking reservation conflicts", ex);
                OwnedDialog.ShowMessage("Error checking reservation conflicts: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            // A stored reservation can match more than one requested space, for example both a
            // room and the whole facility. It is then read once per match, so it is reduced to one
            // entry per reservation and space name. Any conflicts gathered before an error are
            // still returned.
            return conflicts
                .GroupBy(c => new { c.ReservationId, c.FacilityName, c.RoomName })
                .Select(g => g.First())
                .ToList();
        }

        /// <summary>
        /// Returns the email addresses of every user who can approve facility reservations: an
        /// active user whose role is flagged Admin, or whose role carries the
        /// <c>FacilityApprove</c> module permission. The email is read from People.Email, not
        /// users.email.
        /// </summary>
        public List<string> GetApproverEmails()
        {
            List<string> emails = new List<string>();
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return emails;
            try
            {
                // The permission join is a LEFT JOIN filtered in its ON clause. A role without a
                // matching FacilityApprove row with can_update still appears, with perm.role_id
                // NULL. It is then kept only if the role is an admin role. DISTINCT folds together
                // users who share a trimmed address.
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT DISTINCT TRIM(p.Email) AS Email
                    FROM users u
                    INNER JOIN people p ON p.PersonId = u.person_id
                    LEFT JOIN roles r ON r.role_id = u.role_id
                    LEFT JOIN role_module_permissions perm
                        ON perm.role_id = u.role_id
                       AND perm.module_key = 'FacilityApprove'
                       AND perm.can_update = 1
                    WHERE u.is_active = 1
                      AND p.Email IS NOT NULL
                      AND TRIM(p.Email) <> ''
                      AND (r.is_admin = 1 OR perm.role_id IS NOT NULL);", MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The WHERE clause already drops NULL and blank addresses. This check
                            // only guards the read.
                            if (!reader.IsDBNull(0)) emails.Add(reader.GetString(0));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error loading approver emails", ex);
                OwnedDialog.ShowMessage("Error loading approver emails: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return emails;
        }

        /// <summary>
        /// Writes every column of <paramref name="reservation"/> as a SQL parameter on
        /// <paramref name="cmd"/>. Shared by the insert and update statements in
        /// <see cref="SaveReservation"/>; the caller owns the CREATED/UPDATED column values.
        /// </summary>
        private static void BindReservation(MySqlCommand cmd, FacilityReservation reservation)
        {
            // Title is NOT NULL in the table, so a null title is stored as an empty string rather
            // than NULL.
            cmd.Parameters.AddWithValue("@title", reservation.Title ?? "");
            cmd.Parameters.AddWithValue("@purpose", reservation.Purpose ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@notes", reservation.Notes ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@start", reservation.StartDateTime);
            cmd.Parameters.AddWithValue("@end", reservation.EndDateTime);
            cmd.Parameters.AddWithValue("@attendance", reservation.ExpectedAttendance.HasValue ? (object)reservation.ExpectedAttendance.Value : DBNull.Value);
            // A blank status is saved as Pending, the same as the column default.
            cmd.Parameters.AddWithValue("@status", string.IsNullOrWhiteSpace(reservation.Status) ? "Pending" : reservation.Status);
            cmd.Parameters.AddWithValue("@personId", reservation.RequestedByPersonId);
            cmd.Parameters.AddWithValue("@userId", reservation.RequestedByUserId.HasValue ? (object)reservation.RequestedByUserId.Value : DBNull.Value);
            cmd.Parameters.AddWithValue("@contactName", reservation.ContactName ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@contactEmail", reservation.ContactEmail ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@contactPhone", reservation.ContactPhone ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@reason", reservation.RejectionReason ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@calId", reservation.GoogleCalendarId ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@eventId", reservation.GoogleEventId ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@link", reservation.GoogleEventLink ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@showPublic", reservation.ShowOnPublicCalendar);
            cmd.Parameters.AddWithValue("@publicEventId", reservation.PublicGoogleEventId ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@publicLink", reservation.PublicGoogleEventLink ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("@approvedBy", reservation.ApprovedByUserId.HasValue ? (object)reservation.ApprovedByUserId.Value : DBNull.Value);
            cmd.Parameters.AddWithValue("@approvedAt", reservation.ApprovedAt.HasValue ? (object)reservation.ApprovedAt.Value : DBNull.Value);
            cmd.Parameters.AddWithValue("@cancelledAt", reservation.CancelledAt.HasValue ? (object)reservation.CancelledAt.Value : DBNull.Value);
        }

        /// <summary>
        /// Shared list loader behind <see cref="GetByStatus"/>, <see cref="GetApprovedOverlapping"/>,
        /// <see cref="GetReservationsForPerson"/> and <see cref="GetReservation"/>. Runs
        /// <paramref name="whereClause"/> plus <paramref name="bind"/>'s parameters against a
        /// SELECT of every reservation column, then attaches all space lines in a second batched
        /// query so callers never re-query per row.
        /// </summary>
        /// <param name="whereClause">SQL filtering/ordering after the reservations table, e.g.
        /// "WHERE r.status = @status ORDER BY r.start_datetime DESC".</param>
        /// <param name="bind">Action that attaches any parameters the clause text uses to the command.</param>
        /// <returns>Every reservation the clause selects, each with its spaces attached (never null).</returns>
        private List<FacilityReservation> QueryReservations(string whereClause, Action<MySqlCommand> bind)
        {
            List<FacilityReservation> result = new List<FacilityReservation>();
            CreateReservationTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // whereClause is pasted directly into the SQL text. It must be a fixed clause from
                // this class, with every value passed through bind.
                string mainSql = @"
                    SELECT r.*
                    FROM facility_reservations r
                    " + whereClause + ";";

                using (MySqlCommand command = new MySqlCommand(mainSql, MelronorConnection))
                {
                    bind(command);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result.Add(ReadReservation(reader));
                        }
                    }
                }

                // With no reservations the IN list would be empty, and "IN ()" is a MySQL syntax
                // error, so the method returns here.
                if (result.Count == 0) return result;

                // Fetch every space line for the reservations we just read in one query, then
                // bucket them by reservation id, rather than querying per reservation.
                string idList = string.Join(",", result.Select(r => r.ReservationId));
                string spacesSql = @"
                    SELECT s.*, f.facility_name, rm.room_name
                    FROM facility_reservation_spaces s
                    INNER JOIN facilities f ON f.facility_id = s.facility_id
                    LEFT JOIN facilities_rooms rm ON rm.room_id = s.room_id
                    WHERE s.reservation_id IN (" + idList + @")
                    ORDER BY f.facility_name, rm.room_name;";

                Dictionary<int, List<FacilityReservationSpace>> spacesByReservation = new Dictionary<int, List<FacilityReservationSpace>>();
                using (MySqlCommand command = new MySqlCommand(spacesSql, MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            FacilityReservationSpace space = new FacilityReservationSpace
                            {
                                ReservationSpaceId = reader.GetInt32("reservation_space_id"),
                                ReservationId = reader.GetInt32("reservation_id"),
                                FacilityId = reader.GetInt32("facility_id"),
                                RoomId = reader.IsDBNull(reader.GetOrdinal("room_id")) ? (int?)null : reader.GetInt32("room_id"),
                                FacilityName = reader.GetString("facility_name"),
                                RoomName = reader.IsDBNull(reader.GetOrdinal("room_name")) ? null : reader.GetString("room_name")
                            };
                            if (!spacesByReservation.TryGetValue(space.ReservationId, out List<FacilityReservationSpace> list))
                            {
                                list = new List<FacilityReservationSpace>();
                                spacesByReservation[space.ReservationId] = list;
                            }
                            list.Add(space);
                        }
                    }
                }

                // FacilityReservation is a struct, so r is a copy. Writing it back into result[i]
                // is what actually attaches the spaces. A reservation with no lines gets an empty
                // list rather than null.
                for (int i = 0; i < result.Count; i++)
                {
                    FacilityReservation r = result[i];
                    // Lines were bucketed by reservation id above, each in facility name and then
                    // room name order.
                    r.Spaces = spacesByReservation.TryGetValue(r.ReservationId, out List<FacilityReservationSpace> spaces)
                        ? spaces
                        : new List<FacilityReservationSpace>();
                    result[i] = r;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error loading reservations", ex);
                OwnedDialog.ShowMessage("Error loading reservations: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        private void EnsureReservationColumn(string columnName, string columnDefinition)
        {
            // Only these three known column names reach TryAddColumn. Any other name is ignored
            // without notice.
            if (columnName != "show_on_public_calendar" && columnName != "public_google_event_id" && columnName != "public_google_event_link")
                return;
            TryAddColumn(MelronorConnection, "facility_reservations", columnName, columnDefinition);
        }

        /// <summary>
        /// Maps the row at <see cref="MySqlDataReader"/>'s current position into a
        /// <see cref="FacilityReservation"/> (Spaces starts empty; the caller fills it in).
        /// </summary>
        /// <param name="reader">A reader positioned on a row of the facility_reservations SELECT.</param>
        /// <returns>The corresponding reservation, including its date/time columns.</returns>
        private static FacilityReservation ReadReservation(MySqlDataReader reader)
        {
            return new FacilityReservation
            {
                ReservationId = reader.GetInt32("reservation_id"),
                Title = reader.GetString("title"),
                Purpose = reader.IsDBNull(reader.GetOrdinal("purpose")) ? null : reader.GetString("purpose"),
                Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? null : reader.GetString("notes"),
                StartDateTime = reader.GetDateTime("start_datetime"),
                EndDateTime = reader.GetDateTime("end_datetime"),
                ExpectedAttendance = reader.IsDBNull(reader.GetOrdinal("expected_attendance")) ? (int?)null : reader.GetInt32("expected_attendance"),
                Status = reader.GetString("status"),
                RequestedByPersonId = reader.IsDBNull(reader.GetOrdinal("requested_by_person_id")) ? 0 : reader.GetInt32("requested_by_person_id"),
                RequestedByUserId = reader.IsDBNull(reader.GetOrdinal("requested_by_user_id")) ? (int?)null : reader.GetInt32("requested_by_user_id"),
                ContactName = reader.IsDBNull(reader.GetOrdinal("contact_name")) ? null : reader.GetString("contact_name"),
                ContactEmail = reader.IsDBNull(reader.GetOrdinal("contact_email")) ? null : reader.GetString("contact_email"),
                ContactPhone = reader.IsDBNull(reader.GetOrdinal("contact_phone")) ? null : reader.GetString("contact_phone"),
                RejectionReason = reader.IsDBNull(reader.GetOrdinal("rejection_reason")) ? null : reader.GetString("rejection_reason"),
                GoogleCalendarId = reader.IsDBNull(reader.GetOrdinal("google_calendar_id")) ? null : reader.GetString("google_calendar_id"),
                GoogleEventId = reader.IsDBNull(reader.GetOrdinal("google_event_id")) ? null : reader.GetString("google_event_id"),
                GoogleEventLink = reader.IsDBNull(reader.GetOrdinal("google_event_link")) ? null : reader.GetString("google_event_link"),
                ShowOnPublicCalendar = !reader.IsDBNull(reader.GetOrdinal("show_on_public_calendar")) && reader.GetBoolean("show_on_public_calendar"),
                PublicGoogleEventId = reader.IsDBNull(reader.GetOrdinal("public_google_event_id")) ? null : reader.GetString("public_google_event_id"),
                PublicGoogleEventLink = reader.IsDBNull(reader.GetOrdinal("public_google_event_link")) ? null : reader.GetString("public_google_event_link"),
                ApprovedByUserId = reader.IsDBNull(reader.GetOrdinal("approved_by_user_id")) ? (int?)null : reader.GetInt32("approved_by_user_id"),
                ApprovedAt = reader.IsDBNull(reader.GetOrdinal("approved_at")) ? (DateTime?)null : reader.GetDateTime("approved_at"),
                CancelledAt = reader.IsDBNull(reader.GetOrdinal("cancelled_at")) ? (DateTime?)null : reader.GetDateTime("cancelled_at"),
                CreatedAt = reader.GetDateTime("created_at"),
                UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? (DateTime?)null : reader.GetDateTime("updated_at"),
                Spaces = new List<FacilityReservationSpace>()
            };
        }
    }
}
