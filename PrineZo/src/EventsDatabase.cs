/*
 * Stores church events and household RSVPs in MySQL and reads them back in different shapes: full
 * event records, calendar entries for whole-church events, editor rows with venue and booking
 * link, and RSVP totals. Apart from CreateChurchEventsTable itself, each public method calls it
 * before connecting. It returns at once when SchemaMemory already records every table, column and
 * index; otherwise it builds church_events, adds the extra columns, creates event_rsvps and adds
 * two indexes. Each method then opens the shared MelronorConnection, runs parameterized SQL, and
 * closes the connection in a finally block. The general CRUD methods show an error dialog as well
 * as logging; the list, save and link methods only log and return an empty list, -1 or false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// ConnectToMySqlDatabase, DisconnectFromMySqlDatabase, ConnectionAuthorization,
    /// MelronorConnection, TryEnsureTable, TryAddColumn and TryAddIndex are not declared here, so
    /// they come from the PrineZoDatabase base chain; each method depends on that single connection
    /// being opened and closed around its own work.
    /// </summary>
    public class EventsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Holds the single instance handed out by Instance; it stays null until the first read of
        /// Instance.
        /// </summary>
        private static EventsDatabase _instance;
        /// <summary>
        /// The first read creates the instance and stores it; later reads return the stored one.
        /// </summary>
        public static EventsDatabase Instance => _instance ?? (_instance = new EventsDatabase());

        /// <summary>
        /// Idempotent schema setup that every data method calls first, so it runs often; the
        /// SchemaMemory check keeps most calls from touching the server at all.
        /// </summary>
        public void CreateChurchEventsTable()
        {
            // Fast path: schema already known.
            SchemaMemory.NoteConnectionString(ConnectionAuthorization);
            // The two tables, twelve columns and two indexes tested here are exactly what this
            // method and EnsureEventRsvpSchema create, so a change to either list must be mirrored
            // in this check or the fast path will skip or repeat work.
            if (SchemaMemory.HasTable("church_events")
                && SchemaMemory.HasTable("event_rsvps")
                && SchemaMemory.HasColumn("church_events", "notification_id")
                && SchemaMemory.HasColumn("church_events", "location")
                && SchemaMemory.HasColumn("church_events", "rsvp_enabled")
                && SchemaMemory.HasColumn("church_events", "facility_id")
                && SchemaMemory.HasColumn("church_events", "room_id")
                && SchemaMemory.HasColumn("church_events", "off_campus")
                && SchemaMemory.HasColumn("church_events", "off_campus_place")
                && SchemaMemory.HasColumn("church_events", "off_campus_street")
                && SchemaMemory.HasColumn("church_events", "off_campus_city")
                && SchemaMemory.HasColumn("church_events", "off_campus_state")
                && SchemaMemory.HasColumn("church_events", "off_campus_zip")
                && SchemaMemory.HasColumn("church_events", "reservation_id")
                && SchemaMemory.HasIndex("church_events", "idx_church_events_start")
                && SchemaMemory.HasIndex("church_events", "idx_church_events_notification"))
                return;

            // When no connection can be opened the schema work is skipped silently; the caller's
            // own connect attempt right afterward then decides whether its operation runs.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                // notification_id is not in this definition; EnsureEventRsvpSchema adds it
                // afterward. The foreign keys need the facilities, facilities_rooms and people
                // tables to exist, and deleting a parent event cascades to rows whose
                // parent_event_id points at it.
                string query = @"
                    CREATE TABLE IF NOT EXISTS church_events (
                        event_id INT AUTO_INCREMENT PRIMARY KEY,
                        event_name VARCHAR(150) NOT NULL,
                        description TEXT,
                        start_datetime DATETIME,
                        end_datetime DATETIME,
                        facility_id INT NULL,
                        room_id INT NULL,
                        contact_person_id INT NULL,
                        notes TEXT,
                        event_image BLOB,
                        is_recurring BOOLEAN DEFAULT FALSE,
                        recurrence_type ENUM('None', 'Daily', 'Weekly', 'Monthly', 'Yearly') DEFAULT 'None',
                        recurrence_interval INT DEFAULT 1,
                        recurrence_days VARCHAR(100) NULL,              -- e.g., 'Sun,Wed' or '1st Sun'
                        recurrence_end_date DATE NULL,
                        recurrence_count INT NULL,
                        parent_event_id INT NULL,
                        location VARCHAR(255) NULL,
                        rsvp_enabled TINYINT(1) NOT NULL DEFAULT 1,
                        off_campus TINYINT(1) NOT NULL DEFAULT 0,
                        off_campus_place VARCHAR(120) NULL,
                        off_campus_street VARCHAR(120) NULL,
                        off_campus_city VARCHAR(80) NULL,
                        off_campus_state VARCHAR(40) NULL,
                        off_campus_zip VARCHAR(20) NULL,
                        reservation_id INT NULL,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP,
                        FOREIGN KEY (facility_id) REFERENCES facilities(facility_id) ON DELETE SET NULL,
                        FOREIGN KEY (room_id) REFERENCES facilities_rooms(room_id) ON DELETE SET NULL,
                        FOREIGN KEY (contact_person_id) REFERENCES people(PersonId) ON DELETE SET NULL,
                        FOREIGN KEY (parent_event_id) REFERENCES church_events(event_id) ON DELETE CASCADE
                    );";

                using var command = new MySqlCommand(query, MelronorConnection);
                // The base table must exist before the columns and the event_rsvps table that
                // references it are added.
                TryEnsureTable(command);
                // This has to run before the notification index below, because notification_id
                // only exists once this step has added it.
                EnsureEventRsvpSchema();
                TryAddIndex(MelronorConnection, "church_events", "idx_church_events_start", "ALTER TABLE church_events ADD INDEX idx_church_events_start (start_datetime)");
                TryAddIndex(MelronorConnection, "church_events", "idx_church_events_notification", "ALTER TABLE church_events ADD INDEX idx_church_events_notification (notification_id)");
            }
            catch (Exception ex)
            {
                // Failures are only logged, with no dialog, because this runs ahead of every other
                // call; the caller continues and meets any real problem in its own query.
                SimpleFileLogger.LogError("Error creating church_events table", ex);
            }
            finally
            {
                // Closing here is required: each caller opens the connection again right after
                // this method returns.
                DisconnectFromMySqlDatabase();
            }
        }

        // -------------------------
        // CRUD: Add / Update / Read / Delete
        // -------------------------

        public bool DoesEventExist(string eventName, DateTime? startDate = null)
        {
            // Schema setup connects and disconnects on its own, so the connection is opened again
            // for the lookup.
            CreateChurchEventsTable(); // ensure table exists
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            // Stays false when the query throws, so a failed check reads as "no such event".
            bool exists = false;
            try
            {
                // A null start makes @start IS NULL true for every row, so any event with the same
                // name counts; with a start value the name and the exact DATETIME both have to
                // match.
                string query = @"
                    SELECT COUNT(*) FROM church_events 
                    WHERE event_name = @name 
                      AND (start_datetime = @start OR @start IS NULL);";

                using var command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@name", eventName);
                // A missing start is sent as DBNull so the IS NULL branch of the query can match.
                command.Parameters.AddWithValue("@start", startDate.HasValue ? startDate.Value : (object)DBNull.Value);

                var result = command.ExecuteScalar();
                // COUNT(*) comes back as a 64-bit integer object, so it is converted rather than
                // cast; any count above zero means a match.
                exists = Convert.ToInt32(result) > 0;
            }
            catch (Exception ex)
            {
                // The error is both logged and shown to the user, and the method still returns
                // false after the dialog.
                SimpleFileLogger.LogError("Error checking event existence", ex);
                OwnedDialog.ShowMessage("Error checking event existence: " + ex.Message, "Database Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return exists;
        }

        /// <summary>
        /// Value type carrying a full church_events row for AddChurchEvent, UpdateChurchEvent and
        /// GetAllEvents. It has no fields for the off-campus address, off_campus flag or
        /// reservation link; those are handled by SaveChurchEventDetails and the editor rows.
        /// </summary>
        public struct ChurchEvent
        {
            /// <summary>
            /// Only runs for new ChurchEvent(), with or without an initializer;
            /// default(ChurchEvent) and array slots skip it and leave RecurrenceType null,
            /// RecurrenceInterval 0 and RsvpEnabled false.
            /// </summary>
            public ChurchEvent()
            {
                RecurrenceType = "None";
                RecurrenceInterval = 1;
                RsvpEnabled = true;
            }

            /// <summary>
            /// Database key; 0 on a value that has not been inserted, and the WHERE key for
            /// UpdateChurchEvent.
            /// </summary>
            public int EventId { get; set; }
            public string EventName { get; set; }
            public string Description { get; set; }
            public DateTime? StartDateTime { get; set; }
            public DateTime? EndDateTime { get; set; }
            public int? FacilityId { get; set; }
            public int? RoomId { get; set; }
            public int? ContactPersonId { get; set; }
            public string Notes { get; set; }
            /// <summary>
            /// Raw bytes stored in the BLOB column; null becomes SQL NULL on save.
            /// </summary>
            public byte[] EventImage { get; set; }
            public bool IsRecurring { get; set; }
            public string RecurrenceType { get; set; } // 'None', 'Daily', 'Weekly', 'Monthly', 'Yearly'
            public int RecurrenceInterval { get; set; } // default 1
            public string RecurrenceDays { get; set; }  // e.g. 'Sun,Wed' or '1st Sun'
            public DateTime? RecurrenceEndDate { get; set; }
            public int? RecurrenceCount { get; set; }
            public int? ParentEventId { get; set; }
            // People group this event is scoped to; null = whole congregation.
            public int? NotificationId { get; set; }
            /// <summary>
            /// Free-text place; GetAllEvents returns "" rather than null when the column is NULL.
            /// </summary>
            public string Location { get; set; }
            // On by default; off = publish the event but take no RSVPs.
            public bool RsvpEnabled { get; set; }
            /// <summary>
            /// Set by the database on insert and read back by GetAllEvents; the value given on
            /// insert is ignored because the SQL uses CURRENT_TIMESTAMP.
            /// </summary>
            public DateTime CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
        }

        /// <summary>
        /// Create an event. Returns inserted event_id or -1.
        /// </summary>
        public int AddChurchEvent(ChurchEvent evt)
        {
            // Also run inside DoesEventExist; the second call normally takes the SchemaMemory fast
            // path.
            CreateChurchEventsTable();

            // Uses name plus exact start; when StartDateTime is null any event with the same name
            // blocks the insert. If the lookup itself fails it returns false and the insert goes
            // ahead.
            if (DoesEventExist(evt.EventName, evt.StartDateTime))
            {
                OwnedDialog.ShowMessage($"An event named '{evt.EventName}' already exists (check date/time).",
                                "Duplicate Event", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // -1 covers a duplicate, a failed connection and a failed insert alike, so callers
                // cannot tell them apart from the return value.
                return -1;
            }

            // DoesEventExist closed its connection in its finally block, so this opens a new one
            // for the insert.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return -1;

            int insertedId = -1;
            try
            {
                // created_at is filled by the server, and updated_at is left to its column
                // definition; the off-campus columns and reservation_id are not written here, so
                // they take their table defaults.
                string insert = @"
                    INSERT INTO church_events (
                        event_name, description, start_datetime, end_datetime,
                        facility_id, room_id, contact_person_id,
                        notes, event_image,
                        is_recurring, recurrence_type, recurrence_interval,
                        recurrence_days, recurrence_end_date, recurrence_count,
                        parent_event_id, notification_id, location, rsvp_enabled, created_at
                    ) VALUES (
                        @name, @desc, @start, @end,
                        @fid, @rid, @contact,
                        @notes, @image,
                        @isRecur, @recType, @recInterval,
                        @recDays, @recEnd, @recCount,
                        @parentId, @groupId, @location, @rsvp, CURRENT_TIMESTAMP
                    );";

                using var command = new MySqlCommand(insert, MelronorConnection);
                command.Parameters.AddWithValue("@name", evt.EventName);
                // Reference-typed optional fields are cast to object so ?? can fall back to
                // DBNull; a plain null parameter value would not mean SQL NULL in the same way.
                command.Parameters.AddWithValue("@desc", (object)evt.Description ?? DBNull.Value);
                // For nullable value types the HasValue case boxes the DateTime and the empty case
                // sends DBNull.
                command.Parameters.AddWithValue("@start", evt.StartDateTime ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@end", evt.EndDateTime ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@fid", evt.FacilityId ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@rid", evt.RoomId ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@contact", evt.ContactPersonId ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@notes", (object)evt.Notes ?? DBNull.Value);
                command.Parameters.AddWithValue("@image", (object)evt.EventImage ?? DBNull.Value);
                command.Parameters.AddWithValue("@isRecur", evt.IsRecurring);
                // A null RecurrenceType, as in a default(ChurchEvent), is stored as 'None' so it
                // stays within the column's ENUM values.
                command.Parameters.AddWithValue("@recType", evt.RecurrenceType ?? "None");
                command.Parameters.AddWithValue("@recInterval", evt.RecurrenceInterval);
                command.Parameters.AddWithValue("@recDays", (object)evt.RecurrenceDays ?? DBNull.Value);
                command.Parameters.AddWithValue("@recEnd", evt.RecurrenceEndDate ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@recCount", evt.RecurrenceCount ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@parentId", evt.ParentEventId ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@groupId", evt.NotificationId ?? (object)DBNull.Value);
                // Blank or whitespace-only text is stored as NULL; anything else is trimmed, so "
                // Hall  " becomes "Hall".
                command.Parameters.AddWithValue("@location", !string.IsNullOrWhiteSpace(evt.Location) ? evt.Location.Trim() : (object)DBNull.Value);
                // Stored as 1 or 0 to suit the TINYINT(1) column; the comparison with false gives
                // the same result as the bool itself.
                command.Parameters.AddWithValue("@rsvp", evt.RsvpEnabled != false ? 1 : 0);

                command.ExecuteNonQuery();
                // LastInsertedId is the auto-increment key of this insert, narrowed to int to
                // match event_id.
                insertedId = (int)command.LastInsertedId;
                // The success prompt sits inside the try, so an exception thrown by the prompt is
                // caught and reported as an add error even though the row is already stored.
                PrineZoMain.Instance.PromptForResponse("Success", $"Event '{evt.EventName}' added.", "Continue");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error adding event", ex);
                OwnedDialog.ShowMessage("Error adding event: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // Holds the new id when the insert ran and -1 otherwise.
            return insertedId;
        }

        /// <summary>
        /// Update an existing event (uses EventId).
        /// </summary>
        public bool UpdateChurchEvent(ChurchEvent evt)
        {
            // Schema setup leaves the connection closed, so the update opens its own connection
            // next.
            CreateChurchEventsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            try
            {
                // Every column carried by ChurchEvent is overwritten, so fields left null on evt
                // become NULL in the row; off-campus columns, off_campus and reservation_id are
                // not part of this statement and keep their values.
                string update = @"
                    UPDATE church_events SET
                        event_name = @name,
                        description = @desc,
                        start_datetime = @start,
                        end_datetime = @end,
                        facility_id = @fid,
                        room_id = @rid,
                        contact_person_id = @contact,
                        notes = @notes,
                        event_image = @image,
                        is_recurring = @isRecur,
                        recurrence_type = @recType,
                        recurrence_interval = @recInterval,
                        recurrence_days = @recDays,
                        recurrence_end_date = @recEnd,
                        recurrence_count = @recCount,
                        parent_event_id = @parentId,
                        notification_id = @groupId,
                        location = @location,
                        rsvp_enabled = @rsvp,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE event_id = @id;";

                using var command = new MySqlCommand(update, MelronorConnection);
                // The event is located only by EventId; name and start are not rechecked for
                // duplicates on update.
                command.Parameters.AddWithValue("@id", evt.EventId);
                command.Parameters.AddWithValue("@name", evt.EventName);
                command.Parameters.AddWithValue("@desc", (object)evt.Description ?? DBNull.Value);
                command.Parameters.AddWithValue("@start", evt.StartDateTime ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@end", evt.EndDateTime ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@fid", evt.FacilityId ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@rid", evt.RoomId ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@contact", evt.ContactPersonId ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@notes", (object)evt.Notes ?? DBNull.Value);
                command.Parameters.AddWithValue("@image", (object)evt.EventImage ?? DBNull.Value);
                command.Parameters.AddWithValue("@isRecur", evt.IsRecurring);
                command.Parameters.AddWithValue("@recType", evt.RecurrenceType ?? "None");
                command.Parameters.AddWithValue("@recInterval", evt.RecurrenceInterval);
                command.Parameters.AddWithValue("@recDays", (object)evt.RecurrenceDays ?? DBNull.Value);
                command.Parameters.AddWithValue("@recEnd", evt.RecurrenceEndDate ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@recCount", evt.RecurrenceCount ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@parentId", evt.ParentEventId ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@groupId", evt.NotificationId ?? (object)DBNull.Value);
                command.Parameters.AddWithValue("@location", !string.IsNullOrWhiteSpace(evt.Location) ? evt.Location.Trim() : (object)DBNull.Value);
                command.Parameters.AddWithValue("@rsvp", evt.RsvpEnabled != false ? 1 : 0);

                // The affected-row count is not read, so an EventId that matches no row still
                // reaches the success prompt and returns true.
                command.ExecuteNonQuery();
                PrineZoMain.Instance.PromptForResponse("Success", $"Event '{evt.EventName}' updated.", "Continue");
                // Returning inside try still runs the finally block, so the connection is closed
                // on this path too.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating event", ex);
                OwnedDialog.ShowMessage("Error updating event: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Delete an event by ID
        /// </summary>
        public bool DeleteChurchEvent(int eventId)
        {
            // Schema setup connects and disconnects on its own, so the delete opens a fresh
            // connection afterward.
            CreateChurchEventsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            int? reservationId = null;
            bool deleted = false;
            try
            {
                // The booking link has to be read before the delete, because the row and its
                // reservation_id are gone afterward.
                using (var readCommand = new MySqlCommand("SELECT reservation_id FROM church_events WHERE event_id = @id", MelronorConnection))
                {
                    readCommand.Parameters.AddWithValue("@id", eventId);
                    object value = readCommand.ExecuteScalar();
                    if (value != null && value != DBNull.Value)
                        reservationId = Convert.ToInt32(value);
                }

                // Deleting the row also removes its event_rsvps rows and any events whose
                // parent_event_id points at it, through the ON DELETE CASCADE keys.
                using (var command = new MySqlCommand("DELETE FROM church_events WHERE event_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", eventId);
                    // Zero affected rows means no event had that id; the method then reports no
                    // success and returns false.
                    deleted = command.ExecuteNonQuery() > 0;
                }
                if (deleted)
                {
                    PrineZoMain.Instance.PromptForResponse("Success", "Event deleted.", "Continue");
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting event", ex);
                OwnedDialog.ShowMessage("Error deleting event: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // The linked booking is cancelled only after the event row is really gone and the
            // connection is closed; ids of 0 or below and NULL links are skipped.
            if (deleted && reservationId.HasValue && reservationId.Value > 0)
                ChurchEventReservationLink.Cancel(reservationId.Value);
            return deleted;
        }

        /// <summary>
        /// Read all events (optionally filter for upcoming)
        /// </summary>
        public List<ChurchEvent> GetAllEvents(bool upcomingOnly = false)
        {
            // Created before any database work so every exit path, including a failed connection,
            // returns a usable list.
            List<ChurchEvent> list = new List<ChurchEvent>();
            CreateChurchEventsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return list;

            try
            {
                // With @upcomingOnly 0 the WHERE is always true and every row is returned; with 1
                // only events starting now or later are kept, and rows with a NULL start drop out
                // because the comparison is not true.
                string query = @"
                    SELECT * FROM church_events
                    WHERE (@upcomingOnly = 0 OR start_datetime >= NOW())
                    ORDER BY start_datetime;";

                using var command = new MySqlCommand(query, MelronorConnection);
                // The flag goes in as 1 or 0 so the SQL comparison with 0 works.
                command.Parameters.AddWithValue("@upcomingOnly", upcomingOnly ? 1 : 0);

                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // SELECT * is read by column name, so extra columns in the table do not break
                    // this mapping. Location NULL maps to "" while other nullable text maps to
                    // null, and a NULL rsvp_enabled reads as enabled.
                    ChurchEvent evt = new ChurchEvent
                    {
                        EventId = reader.GetInt32("event_id"),
                        EventName = reader.GetString("event_name"),
                        Description = reader.IsDBNull(reader.GetOrdinal("description")) ? null : reader.GetString("description"),
                        StartDateTime = reader.IsDBNull(reader.GetOrdinal("start_datetime")) ? (DateTime?)null : reader.GetDateTime("start_datetime"),
                        EndDateTime = reader.IsDBNull(reader.GetOrdinal("end_datetime")) ? (DateTime?)null : reader.GetDateTime("end_datetime"),
                        FacilityId = reader.IsDBNull(reader.GetOrdinal("facility_id")) ? (int?)null : reader.GetInt32("facility_id"),
                        RoomId = reader.IsDBNull(reader.GetOrdinal("room_id")) ? (int?)null : reader.GetInt32("room_id"),
                        ContactPersonId = reader.IsDBNull(reader.GetOrdinal("contact_person_id")) ? (int?)null : reader.GetInt32("contact_person_id"),
                        Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? null : reader.GetString("notes"),
                        EventImage = reader.IsDBNull(reader.GetOrdinal("event_image")) ? null : (byte[])reader["event_image"],
                        IsRecurring = reader.GetBoolean("is_recurring"),
                        RecurrenceType = reader.IsDBNull(reader.GetOrdinal("recurrence_type")) ? "None" : reader.GetString("recurrence_type"),
                        RecurrenceInterval = reader.GetInt32("recurrence_interval"),
                        RecurrenceDays = reader.IsDBNull(reader.GetOrdinal("recurrence_days")) ? null : reader.GetString("recurrence_days"),
                        RecurrenceEndDate = reader.IsDBNull(reader.GetOrdinal("recurrence_end_date")) ? (DateTime?)null : reader.GetDateTime("recurrence_end_date"),
                        RecurrenceCount = reader.IsDBNull(reader.GetOrdinal("recurrence_count")) ? (int?)null : reader.GetInt32("recurrence_count"),
                        ParentEventId = reader.IsDBNull(reader.GetOrdinal("parent_event_id")) ? (int?)null : reader.GetInt32("parent_event_id"),
                        NotificationId = reader.IsDBNull(reader.GetOrdinal("notification_id")) ? (int?)null : reader.GetInt32("notification_id"),
                        Location = reader.IsDBNull(reader.GetOrdinal("location")) ? "" : reader.GetString("location"),
                        RsvpEnabled = reader.IsDBNull(reader.GetOrdinal("rsvp_enabled")) || Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rsvp_enabled"))) != 0,
                        CreatedAt = reader.GetDateTime("created_at"),
                        UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? (DateTime?)null : reader.GetDateTime("updated_at")
                    };

                    // If a later row throws, the rows read so far stay in the list and are
                    // returned after the error dialog.
                    list.Add(evt);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving events", ex);
                OwnedDialog.ShowMessage("Error retrieving events: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return list;
        }

        // === Event RSVPs ==========================================
        //
        // The `event_rsvps` table holds one reply per household and event:
        // whether it is attending and how many people are coming.

        public struct EventRsvpListItem
        {
            public int EventId { get; set; }
            public string EventName { get; set; }
            public DateTime? StartDateTime { get; set; }
            public int? NotificationId { get; set; }
            public string GroupName { get; set; }
            /// <summary>
            /// Number of households whose reply is attending.
            /// </summary>
            public int YesCount { get; set; }
            public int NoCount { get; set; }
            /// <summary>
            /// Sum of head_count over attending replies only, so a "no" with a nonzero head count
            /// adds nothing.
            /// </summary>
            public int HeadCount { get; set; }
            public bool RsvpEnabled { get; set; }

            /// <summary>
            /// Builds one list line, e.g. with no group, RSVP off and counts 3, 1 and 7: the start
            /// as yyyy-MM-dd HH:mm, two spaces, the name, then "  (Whole church)  RSVP off  Yes 3,
            /// No 1, People 7".
            /// </summary>
            public override string ToString()
            {
                string when = StartDateTime.HasValue
                    ? StartDateTime.Value.ToString("yyyy-MM-dd HH:mm") + "  "
                    : "";
                string scope = string.IsNullOrWhiteSpace(GroupName)
                    ? "Whole church"
                    : GroupName;
                string off = RsvpEnabled ? "" : "  RSVP off";
                return $"{when}{EventName}  ({scope}){off}  Yes {YesCount}, No {NoCount}, People {HeadCount}";
            }
        }

        /// <summary>
        /// One household's reply as read by ListEventRsvps.
        /// </summary>
        public struct EventRsvpRow
        {
            public string FamilyName { get; set; }
            public bool Attending { get; set; }
            public int HeadCount { get; set; }
            public string UpdatedBy { get; set; }

            /// <summary>
            /// An attending household with four people and an editor name renders as "FamilyName:
            /// Yes, 4 — UpdatedBy"; a declined reply shows "No" and ignores HeadCount.
            /// </summary>
            public override string ToString()
            {
                string att = Attending ? $"Yes, {HeadCount}" : "No";
                string by = string.IsNullOrWhiteSpace(UpdatedBy) ? "" : " — " + UpdatedBy;
                return FamilyName + ": " + att + by;
            }
        }

        /// <summary>
        /// Row for the event editor, filled by ReadEditorRow; text fields are "" rather than null
        /// when the column is NULL.
        /// </summary>
        public struct ChurchEventEditorRow
        {
            public int EventId { get; set; }
            public string EventName { get; set; }
            public DateTime? StartDateTime { get; set; }
            public DateTime? EndDateTime { get; set; }
            public string Location { get; set; }
            public int? NotificationId { get; set; }
            public string GroupName { get; set; }
            public bool RsvpEnabled { get; set; }
            public bool OffCampus { get; set; }
            public int? FacilityId { get; set; }
            public int? RoomId { get; set; }
            public string FacilityName { get; set; }
            public string RoomName { get; set; }
            public string PlaceName { get; set; }
            public string Street { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string Zip { get; set; }
            public int? ReservationId { get; set; }
            /// <summary>
            /// Recomputed by ChurchEventPlaceText.Line on every read from the place fields plus the
            /// free-text Location.
            /// </summary>
            public string PlaceLine { get { return ChurchEventPlaceText.Line(OffCampus, PlaceName, Street, City, State, Zip, FacilityName, RoomName, Location); } }

            /// <summary>
            /// Uses a 12-hour clock (h:mm tt), unlike the 24-hour format in EventRsvpListItem.
            /// </summary>
            public override string ToString()
            {
                string when = StartDateTime.HasValue
                    ? StartDateTime.Value.ToString("yyyy-MM-dd h:mm tt") + "  "
                    : "";
                string scope = string.IsNullOrWhiteSpace(GroupName)
                    ? "Whole church"
                    : GroupName;
                // The venue part is left out when PlaceLine is blank, so an event with no place
                // shows only time, name, scope and RSVP state.
                string where = string.IsNullOrWhiteSpace(PlaceLine)
                    ? ""
                    : "  " + PlaceLine.Trim();
                string rsvp = RsvpEnabled ? "RSVP on" : "RSVP off";
                return $"{when}{EventName}{where}  ({scope})  {rsvp}";
            }
        }

        /// <summary>Everything a church event knows about where it happens.
        /// Carried through the save path as one value so the room link and the
        /// off-campus address are recorded together.</summary>
        public sealed class ChurchEventPlace
        {
            /// <summary>
            /// Decides which half of the record BindEvent keeps: off campus stores the address
            /// fields and clears facility and room; on campus does the reverse.
            /// </summary>
            public bool OffCampus { get; init; }
            /// <summary>
            /// String parts start as empty rather than null; BindEvent still trims them and stores
            /// blanks as NULL.
            /// </summary>
            public string PlaceName { get; init; } = string.Empty;
            public string Street { get; init; } = string.Empty;
            public string City { get; init; } = string.Empty;
            public string State { get; init; } = string.Empty;
            public string Zip { get; init; } = string.Empty;
            /// <summary>facilities.facility_id for an on-campus event; null otherwise.</summary>
            public int? FacilityId { get; init; }
            /// <summary>facilities_rooms.room_id for an on-campus event; null otherwise.</summary>
            public int? RoomId { get; init; }
        }

        /// <summary>A whole-church event (notification_id NULL in
        /// `church_events`) as shown on the wall calendar.</summary>
        public struct WholeChurchEvent
        {
            /// <summary>
            /// Plain fields rather than properties; ListWholeChurchEvents fills every one of them
            /// for each row.
            /// </summary>
            public string EventName;
            public string Description; // mapped from `description`, falling back to `notes`
            public DateTime? StartDateTime;
            public DateTime? EndDateTime;
            public string Location;
            public string GroupName; // always "Whole church" here (notification_id IS NULL)
            public bool RsvpEnabled;
            public int? NotificationId; // always null here by construction (present for interface parity only)
        }

        /// <summary>Whole-church events overlapping [rangeStart, rangeEnd]
        /// (both days inclusive). Every row has notification_id IS NULL, so
        /// GroupName/NotificationId are fixed by construction.</summary>
        public List<WholeChurchEvent> ListWholeChurchEvents(DateTime rangeStart, DateTime rangeEnd)
        {
            // Created before any database work so a failed connection still returns an empty list.
            var result = new List<WholeChurchEvent>();
            // The query joins notification_groups, so that table is set up before church_events
            // and before this method connects.
            NotificationsDatabase.Instance.CreateNotificationTables();
            CreateChurchEventsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;

            try
            {
                // An event overlaps the range when it starts before the end bound and either ends
                // on or after the start bound, or has no end and starts inside the range. Rows
                // with a NULL start fail the first test and are never listed.
                string query = @"
                    SELECT e.event_name, e.description, e.notes, e.start_datetime, e.end_datetime,
                           e.location, e.rsvp_enabled, e.notification_id, e.off_campus,
                           e.off_campus_place, e.off_campus_street, e.off_campus_city, e.off_campus_state, e.off_campus_zip,
                           f.facility_name, rm.room_name, g.GroupName
                    FROM church_events e
                    LEFT JOIN notification_groups g ON g.NotificationId = e.notification_id
                    LEFT JOIN facilities f ON f.facility_id = e.facility_id
                    LEFT JOIN facilities_rooms rm ON rm.room_id = e.room_id
                    WHERE e.notification_id IS NULL
                      AND e.start_datetime < @rangeEnd
                      AND ((e.end_datetime IS NULL AND e.start_datetime >= @rangeStart) OR e.end_datetime >= @rangeStart)
                    ORDER BY e.start_datetime, e.event_name";
                using var command = new MySqlCommand(query, MelronorConnection);
                // Time of day is dropped, so the range starts at midnight of its first day.
                command.Parameters.AddWithValue("@rangeStart", rangeStart.Date);
                // The end bound becomes midnight after the last day and is used exclusively; for
                // days 1 to 7 the query covers from day 1 00:00 up to day 8 00:00. An event from
                // the evening of day 0 to the morning of day 1 is included, while one starting on
                // day 0 with no end is not.
                command.Parameters.AddWithValue("@rangeEnd", rangeEnd.Date.AddDays(1));

                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Both texts are read as "" when NULL so the fallback below can compare
                    // trimmed lengths without null checks.
                    string description = reader.IsDBNull(reader.GetOrdinal("description")) ? "" : reader.GetString("description");
                    string notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? "" : reader.GetString("notes");
                    string location = ReadText(reader, "location");
                    // Description uses the trimmed description when it has any text, otherwise the
                    // trimmed notes, which may be "". Location is composed from the off-campus,
                    // facility and room columns plus the free-text location; GroupName stays
                    // "Whole church" because the join finds no group for a NULL id.
                    result.Add(new WholeChurchEvent
                    {
                        EventName = reader.IsDBNull(reader.GetOrdinal("event_name")) ? "" : reader.GetString("event_name"),
                        Description = description.Trim().Length > 0 ? description.Trim() : notes.Trim(),
                        StartDateTime = reader.IsDBNull(reader.GetOrdinal("start_datetime")) ? (DateTime?)null : reader.GetDateTime("start_datetime"),
                        EndDateTime = reader.IsDBNull(reader.GetOrdinal("end_datetime")) ? (DateTime?)null : reader.GetDateTime("end_datetime"),
                        Location = ChurchEventPlaceText.Line(ReadFlag(reader, "off_campus"), ReadText(reader, "off_campus_place"), ReadText(reader, "off_campus_street"), ReadText(reader, "off_campus_city"), ReadText(reader, "off_campus_state"), ReadText(reader, "off_campus_zip"), ReadText(reader, "facility_name"), ReadText(reader, "room_name"), location),
                        GroupName = reader.IsDBNull(reader.GetOrdinal("GroupName")) ? "Whole church" : reader.GetString("GroupName"),
                        RsvpEnabled = reader.IsDBNull(reader.GetOrdinal("rsvp_enabled")) || Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rsvp_enabled"))) != 0,
                        NotificationId = reader.IsDBNull(reader.GetOrdinal("notification_id")) ? (int?)null : reader.GetInt32("notification_id")
                    });
                }
            }
            catch (Exception ex)
            {
                // Logged without a dialog; the rows read before the error are still returned.
                SimpleFileLogger.LogError("Error listing whole-church events for the wall calendar", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return result;
        }

        /// <summary>Inserts (eventId &lt;= 0) or updates an event and returns
        /// the row id, or -1 on failure (or -2 when a matching name+start time
        /// row already exists).</summary>
        public int SaveChurchEventDetails(int eventId, string eventName, DateTime start, DateTime end, string location, int? notificationId, bool rsvpEnabled, ChurchEventPlace place = null)
        {
            // Schema setup connects and disconnects on its own, so a fresh connection is opened
            // next.
            CreateChurchEventsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return -1;
            try
            {
                // Checks for another event with the same name and exact start; excluding the row's
                // own id lets an update keep its name and time. For an insert the id is 0 or less,
                // which matches no auto-increment key, so every row is compared.
                using (var dupCmd = new MySqlCommand(@"
                    SELECT COUNT(*) FROM church_events
                    WHERE event_name = @name AND start_datetime = @start AND event_id <> @id", MelronorConnection))
                {
                    dupCmd.Parameters.AddWithValue("@name", eventName);
                    dupCmd.Parameters.AddWithValue("@start", start);
                    dupCmd.Parameters.AddWithValue("@id", eventId);
                    // Returning -2 from inside the try still runs the finally block, so the
                    // connection is closed.
                    if (Convert.ToInt32(dupCmd.ExecuteScalar()) > 0) return -2;
                }

                // Blank location becomes null, which BindEvent stores as SQL NULL; other text is
                // trimmed.
                string loc = string.IsNullOrWhiteSpace(location) ? null : location.Trim();
                // Without a place, the shorter statements below leave the venue columns alone: an
                // insert gets the table defaults and an update keeps the stored venue.
                bool linked = place != null;
                // Any id of 0 or below is treated as a new event.
                if (eventId <= 0)
                {
                    // The two INSERT texts must use the same parameter names that BindEvent adds,
                    // including the place parameters only in the linked form.
                    using (var cmd = new MySqlCommand(linked ? @"INSERT INTO church_events (
                            event_name, start_datetime, end_datetime, location, notification_id, rsvp_enabled,
                            facility_id, room_id, off_campus, off_campus_place, off_campus_street,
                            off_campus_city, off_campus_state, off_campus_zip, created_at
                        ) VALUES (
                            @name, @start, @end, @location, @groupId, @rsvp,
                            @facilityId, @roomId, @offCampus, @placeName, @street,
                            @city, @state, @zip, CURRENT_TIMESTAMP
                        )" : @"INSERT INTO church_events (
                            event_name, start_datetime, end_datetime, location, notification_id, rsvp_enabled, created_at
                        ) VALUES (
                            @name, @start, @end, @location, @groupId, @rsvp, CURRENT_TIMESTAMP
                        )", MelronorConnection))
                    {
                        BindEvent(cmd, eventId, eventName, start, end, loc, notificationId, rsvpEnabled, place);
                        cmd.ExecuteNonQuery();
                        // Returns the new auto-increment key of this insert.
                        return (int)cmd.LastInsertedId;
                    }
                }
                // Both UPDATE forms refresh updated_at; the linked form also rewrites every venue
                // column, clearing whichever half BindEvent sends as NULL.
                using (var cmd = new MySqlCommand(linked ? @"UPDATE church_events SET
                        event_name = @name,
                        start_datetime = @start,
                        end_datetime = @end,
                        location = @location,
                        notification_id = @groupId,
                        rsvp_enabled = @rsvp,
                        facility_id = @facilityId,
                        room_id = @roomId,
                        off_campus = @offCampus,
                        off_campus_place = @placeName,
                        off_campus_street = @street,
                        off_campus_city = @city,
                        off_campus_state = @state,
                        off_campus_zip = @zip,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE event_id = @id" : @"UPDATE church_events SET
                        event_name = @name,
                        start_datetime = @start,
                        end_datetime = @end,
                        location = @location,
                        notification_id = @groupId,
                        rsvp_enabled = @rsvp,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE event_id = @id", MelronorConnection))
                {
                    BindEvent(cmd, eventId, eventName, start, end, loc, notificationId, rsvpEnabled, place);
                    // When no row matches the id the result is -1, the same value used for errors.
                    return cmd.ExecuteNonQuery() > 0 ? eventId : -1;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving church event", ex);
                // Exceptions map to -1, so callers see the same value as for a missing row.
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Records which Building Reservations booking a church
        /// event's venue time is mirrored into, so every later edit/cancel of
        /// either side can keep the other in step.</summary>
        public bool SetChurchEventReservation(int eventId, int? reservationId)
        {
            // Ids of 0 or below are refused before any schema or connection work.
            if (eventId <= 0) return false;
            CreateChurchEventsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // Only reservation_id and updated_at change; every other column is left as stored.
                using var cmd = new MySqlCommand("UPDATE church_events SET reservation_id = @reservation, updated_at = CURRENT_TIMESTAMP WHERE event_id = @id", MelronorConnection);
                cmd.Parameters.AddWithValue("@id", eventId);
                // A null or non-positive reservation id clears the link to NULL, so passing null
                // or 0 unlinks the event.
                cmd.Parameters.AddWithValue("@reservation", reservationId.HasValue && reservationId.Value > 0 ? (object)reservationId.Value : DBNull.Value);
                // True only when a row with that event id was matched.
                return cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving the church event reservation", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Adds the parameters shared by both INSERT and UPDATE forms of SaveChurchEventDetails.
        /// The place parameters are only added when a place is given, which lines up with the
        /// linked statements being chosen on the same condition.
        /// </summary>
        private static void BindEvent(MySqlCommand command, int eventId, string eventName, DateTime start, DateTime end, string location, int? notificationId, bool rsvpEnabled, ChurchEventPlace place)
        {
            // The INSERT texts have no @id, so the parameter is only added for an existing event.
            if (eventId > 0) command.Parameters.AddWithValue("@id", eventId);
            command.Parameters.AddWithValue("@name", eventName);
            command.Parameters.AddWithValue("@start", start);
            command.Parameters.AddWithValue("@end", end);
            // Kept alongside the link columns, so readers that only show the
            // location line still see where the event is.
            command.Parameters.AddWithValue("@location", (object)location ?? DBNull.Value);
            command.Parameters.AddWithValue("@groupId", notificationId ?? (object)DBNull.Value);
            // The TINYINT(1) column gets 1 or 0; the comparison with false leaves the bool's value
            // unchanged.
            command.Parameters.AddWithValue("@rsvp", rsvpEnabled != false ? 1 : 0);
            // With no place, none of the venue parameters exist, and the unlinked SQL does not
            // refer to them.
            if (place == null) return;
            bool offCampus = place.OffCampus;
            command.Parameters.AddWithValue("@offCampus", offCampus ? 1 : 0);
            // Facility and room are kept only for on-campus events with positive ids. For example,
            // on campus with FacilityId 3 and RoomId 0 stores facility 3 and a NULL room.
            command.Parameters.AddWithValue("@facilityId", !offCampus && place.FacilityId.HasValue && place.FacilityId.Value > 0 ? (object)place.FacilityId.Value : DBNull.Value);
            command.Parameters.AddWithValue("@roomId", !offCampus && place.RoomId.HasValue && place.RoomId.Value > 0 ? (object)place.RoomId.Value : DBNull.Value);
            // Off campus, each address part is trimmed and stored, with blanks as NULL; on campus
            // all five are NULL, so switching an event back to campus clears its old address.
            command.Parameters.AddWithValue("@placeName", offCampus ? DbText(place.PlaceName) : DBNull.Value);
            command.Parameters.AddWithValue("@street", offCampus ? DbText(place.Street) : DBNull.Value);
            command.Parameters.AddWithValue("@city", offCampus ? DbText(place.City) : DBNull.Value);
            command.Parameters.AddWithValue("@state", offCampus ? DbText(place.State) : DBNull.Value);
            command.Parameters.AddWithValue("@zip", offCampus ? DbText(place.Zip) : DBNull.Value);
        }

        /// <summary>
        /// Turns null, empty or whitespace-only text into DBNull and otherwise returns the trimmed
        /// string, so "  x " is stored as "x".
        /// </summary>
        private static object DbText(string value)
        {
            string text = (value ?? string.Empty).Trim();
            return text.Length == 0 ? DBNull.Value : (object)text;
        }

        // Every church event that ended or starts within the last day or later,
        // with its venue and its Building Reservations link for the editor.
        public List<ChurchEventEditorRow> ListChurchEventsForEditor()
        {
            // Created first so a failed connection still returns an empty list.
            var result = new List<ChurchEventEditorRow>();
            // The query joins notification_groups, so that table is set up before this method
            // connects.
            NotificationsDatabase.Instance.CreateNotificationTables();
            CreateChurchEventsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // The cutoff is 24 hours before the server's NOW(): an event is listed when its
                // end or its start falls at or after that point. A row with no end whose start is
                // older than the cutoff is left out, as is a row whose start and end are both
                // NULL.
                string query = @"
                    SELECT e.event_id, e.event_name, e.start_datetime, e.end_datetime, e.location,
                           e.notification_id, e.rsvp_enabled, e.facility_id, e.room_id, e.off_campus,
                           e.off_campus_place, e.off_campus_street, e.off_campus_city, e.off_campus_state, e.off_campus_zip,
                           e.reservation_id, f.facility_name, rm.room_name, g.GroupName
                    FROM church_events e
                    LEFT JOIN notification_groups g ON g.NotificationId = e.notification_id
                    LEFT JOIN facilities f ON f.facility_id = e.facility_id
                    LEFT JOIN facilities_rooms rm ON rm.room_id = e.room_id
                    WHERE e.end_datetime >= DATE_SUB(NOW(), INTERVAL 1 DAY)
                       OR e.start_datetime >= DATE_SUB(NOW(), INTERVAL 1 DAY)
                       OR (e.end_datetime IS NULL AND e.start_datetime >= DATE_SUB(NOW(), INTERVAL 1 DAY))
                    ORDER BY e.start_datetime, e.event_name";
                using var command = new MySqlCommand(query, MelronorConnection);
                using var reader = command.ExecuteReader();
                while (reader.Read()) result.Add(ReadEditorRow(reader));
            }
            catch (Exception ex)
            {
                // Logged only; any rows read before the error are still returned.
                SimpleFileLogger.LogError("Error listing church events", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// Maps one row of the editor query; it needs every column that SELECT lists, so the two
        /// must change together.
        /// </summary>
        private static ChurchEventEditorRow ReadEditorRow(MySqlDataReader reader)
        {
            // Text columns become "" when NULL and ids stay nullable. A NULL rsvp_enabled reads as
            // on, while a NULL off_campus reads as off through ReadFlag.
            return new ChurchEventEditorRow
            {
                EventId = reader.GetInt32("event_id"),
                EventName = ReadText(reader, "event_name"),
                StartDateTime = reader.IsDBNull(reader.GetOrdinal("start_datetime")) ? (DateTime?)null : reader.GetDateTime("start_datetime"),
                EndDateTime = reader.IsDBNull(reader.GetOrdinal("end_datetime")) ? (DateTime?)null : reader.GetDateTime("end_datetime"),
                Location = ReadText(reader, "location"),
                NotificationId = reader.IsDBNull(reader.GetOrdinal("notification_id")) ? (int?)null : reader.GetInt32("notification_id"),
                GroupName = ReadText(reader, "GroupName"),
                RsvpEnabled = reader.IsDBNull(reader.GetOrdinal("rsvp_enabled")) || Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rsvp_enabled"))) != 0,
                OffCampus = ReadFlag(reader, "off_campus"),
                FacilityId = ReadNullableInt(reader, "facility_id"),
                RoomId = ReadNullableInt(reader, "room_id"),
                FacilityName = ReadText(reader, "facility_name"),
                RoomName = ReadText(reader, "room_name"),
                PlaceName = ReadText(reader, "off_campus_place"),
                Street = ReadText(reader, "off_campus_street"),
                City = ReadText(reader, "off_campus_city"),
                State = ReadText(reader, "off_campus_state"),
                Zip = ReadText(reader, "off_campus_zip"),
                ReservationId = ReadNullableInt(reader, "reservation_id")
            };
        }

        /// <summary>
        /// Resolves the ordinal once and maps NULL to "", so callers never receive a null string.
        /// </summary>
        private static string ReadText(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? "" : reader.GetString(ordinal);
        }

        /// <summary>
        /// Maps NULL to null and otherwise reads the value as Int32.
        /// </summary>
        private static int? ReadNullableInt(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? (int?)null : reader.GetInt32(ordinal);
        }

        /// <summary>
        /// NULL counts as false; any nonzero stored value counts as true, read through GetValue so
        /// it works whatever type the driver returns for the column.
        /// </summary>
        private static bool ReadFlag(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return !reader.IsDBNull(ordinal) && Convert.ToInt32(reader.GetValue(ordinal)) != 0;
        }

        /// <summary>
        /// Runs on the connection that CreateChurchEventsTable has open, so it has to be called
        /// between that method's connect and disconnect.
        /// </summary>
        private void EnsureEventRsvpSchema()
        {
            // Columns added in later releases.
            TryAddColumn(MelronorConnection, "church_events", "notification_id", "INT UNSIGNED NULL");
            // These twelve columns are the same ones the SchemaMemory fast path checks; adding one
            // here without adding it there, or the reverse, makes that check miss or skip it.
            TryAddColumn(MelronorConnection, "church_events", "location", "VARCHAR(255) NULL");
            TryAddColumn(MelronorConnection, "church_events", "rsvp_enabled", "TINYINT(1) NOT NULL DEFAULT 1");
            TryAddColumn(MelronorConnection, "church_events", "facility_id", "INT NULL");
            TryAddColumn(MelronorConnection, "church_events", "room_id", "INT NULL");
            TryAddColumn(MelronorConnection, "church_events", "off_campus", "TINYINT(1) NOT NULL DEFAULT 0");
            TryAddColumn(MelronorConnection, "church_events", "off_campus_place", "VARCHAR(120) NULL");
            TryAddColumn(MelronorConnection, "church_events", "off_campus_street", "VARCHAR(120) NULL");
            TryAddColumn(MelronorConnection, "church_events", "off_campus_city", "VARCHAR(80) NULL");
            TryAddColumn(MelronorConnection, "church_events", "off_campus_state", "VARCHAR(40) NULL");
            TryAddColumn(MelronorConnection, "church_events", "off_campus_zip", "VARCHAR(20) NULL");
            TryAddColumn(MelronorConnection, "church_events", "reservation_id", "INT NULL");

            // The composite primary key allows one reply per household per event, so a household
            // can change its answer but not add a second row. Deleting an event or a family
            // removes its replies; deleting the person who edited a reply only clears
            // updated_by_person_id.
            string createEventRsvps = @"
                CREATE TABLE IF NOT EXISTS event_rsvps (
                    event_id INT NOT NULL,
                    family_id INT NOT NULL,
                    attending TINYINT(1) NOT NULL,
                    head_count INT NOT NULL,
                    updated_by_person_id INT NULL,
                    updated_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
                    PRIMARY KEY (event_id, family_id),
                    FOREIGN KEY (event_id) REFERENCES church_events(event_id) ON DELETE CASCADE,
                    FOREIGN KEY (family_id) REFERENCES families(FamilyId) ON DELETE CASCADE,
                    FOREIGN KEY (updated_by_person_id) REFERENCES people(PersonId) ON DELETE SET NULL
                )";
            using var cmdEventRsvps = new MySqlCommand(createEventRsvps, MelronorConnection);
            // The event_id foreign key needs church_events to exist, which is why this runs after
            // the base table is ensured.
            TryEnsureTable(cmdEventRsvps);
        }

        // Every upcoming event, scope label included, so the RSVP tab
        // can render a "who's coming" listing without a second round-trip.
        public List<EventRsvpListItem> ListUpcomingEventsForRsvp()
        {
            // Created first so a failed connection still returns an empty list.
            var list = new List<EventRsvpListItem>();
            // The group name comes from notification_groups, so that table is set up before this
            // method connects.
            NotificationsDatabase.Instance.CreateNotificationTables();
            CreateChurchEventsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return list;
            try
            {
                // The LEFT JOIN keeps events that have no replies; their single unmatched row
                // feeds NULL attending values into the CASE expressions, which fall to 0. Replies
                // of (yes, 3), (yes, 2) and (no, 0) give Yes 2, No 1, HeadCount 5. An event still
                // running, with its end after NOW(), stays in the list.
                string query = @"
                    SELECT e.event_id, e.event_name, e.start_datetime, e.notification_id, e.rsvp_enabled, g.GroupName,
                           SUM(CASE WHEN r.attending <> 0 THEN 1 ELSE 0 END) AS YesCount,
                           SUM(CASE WHEN r.attending = 0 THEN 1 ELSE 0 END) AS NoCount,
                           SUM(CASE WHEN r.attending <> 0 THEN r.head_count ELSE 0 END) AS HeadCount
                    FROM church_events e
                    LEFT JOIN notification_groups g ON g.NotificationId = e.notification_id
                    LEFT JOIN event_rsvps r ON r.event_id = e.event_id
                    WHERE e.end_datetime >= NOW() OR (e.end_datetime IS NULL AND e.start_datetime >= NOW())
                    GROUP BY e.event_id, e.event_name, e.start_datetime, e.notification_id, e.rsvp_enabled, g.GroupName
                    ORDER BY e.start_datetime, e.event_name";
                using var command = new MySqlCommand(query, MelronorConnection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // MySQL returns SUM as a DECIMAL, so the totals go through GetValue and
                    // Convert.ToInt32 rather than GetInt32; NULL totals read as 0.
                    list.Add(new EventRsvpListItem
                    {
                        EventId = reader.GetInt32("event_id"),
                        EventName = reader.GetString("event_name"),
                        StartDateTime = reader.IsDBNull(reader.GetOrdinal("start_datetime")) ? (DateTime?)null : reader.GetDateTime("start_datetime"),
                        NotificationId = reader.IsDBNull(reader.GetOrdinal("notification_id")) ? (int?)null : reader.GetInt32("notification_id"),
                        GroupName = reader.IsDBNull(reader.GetOrdinal("GroupName")) ? "" : reader.GetString("GroupName"),
                        RsvpEnabled = reader.IsDBNull(reader.GetOrdinal("rsvp_enabled")) || Convert.ToInt32(reader.GetValue(reader.GetOrdinal("rsvp_enabled"))) != 0,
                        YesCount = reader.IsDBNull(reader.GetOrdinal("YesCount")) ? 0 : Convert.ToInt32(reader.GetValue(reader.GetOrdinal("YesCount"))),
                        NoCount = reader.IsDBNull(reader.GetOrdinal("NoCount")) ? 0 : Convert.ToInt32(reader.GetValue(reader.GetOrdinal("NoCount"))),
                        HeadCount = reader.IsDBNull(reader.GetOrdinal("HeadCount")) ? 0 : Convert.ToInt32(reader.GetValue(reader.GetOrdinal("HeadCount")))
                    });
                }
            }
            catch (Exception ex)
            {
                // Logged only; the list holds whatever rows were read before the error.
                SimpleFileLogger.LogError("Error listing event RSVPs", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return list;
        }

        /// <summary>
        /// Replies for one event, one entry per household, sorted by family name; an unknown event
        /// id gives an empty list.
        /// </summary>
        public List<EventRsvpRow> ListEventRsvps(int eventId)
        {
            var list = new List<EventRsvpRow>();
            CreateChurchEventsTable(); // ensures event_rsvps table exists
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return list;
            try
            {
                // The inner join drops replies whose family row cannot be found. UpdatedBy is
                // built with IFNULL and TRIM, so it is "" rather than NULL when no person is
                // linked.
                string query = @"
                    SELECT f.FamilyName, r.attending, r.head_count,
                           TRIM(CONCAT(IFNULL(p.FirstName, ''), ' ', IFNULL(p.LastName, ''))) AS UpdatedBy
                    FROM event_rsvps r
                    JOIN families f ON f.FamilyId = r.family_id
                    LEFT JOIN people p ON p.PersonId = r.updated_by_person_id
                    WHERE r.event_id = @id
                    ORDER BY f.FamilyName";
                using var command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@id", eventId);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // A NULL family name shows as "Household"; a NULL attending reads as not
                    // attending and a NULL head count as 0.
                    list.Add(new EventRsvpRow
                    {
                        FamilyName = reader.IsDBNull(reader.GetOrdinal("FamilyName")) ? "Household" : reader.GetString("FamilyName"),
                        Attending = !reader.IsDBNull(reader.GetOrdinal("attending")) && reader.GetInt32("attending") != 0,
                        HeadCount = reader.IsDBNull(reader.GetOrdinal("head_count")) ? 0 : reader.GetInt32("head_count"),
                        UpdatedBy = reader.IsDBNull(reader.GetOrdinal("UpdatedBy")) ? "" : reader.GetString("UpdatedBy")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error listing RSVP households", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return list;
        }

        // Retargets an existing event at a different group (or clears the scope
        // back to whole church with null).
        public bool SetEventNotificationGroup(int eventId, int? notificationId)
        {
            // Schema setup connects and disconnects on its own, so this opens its own connection
            // afterward.
            CreateChurchEventsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using var cmd = new MySqlCommand(
                    "UPDATE church_events SET notification_id = @groupId, updated_at = CURRENT_TIMESTAMP WHERE event_id = @id", MelronorConnection);
                cmd.Parameters.AddWithValue("@id", eventId);
                // Null stores SQL NULL, which makes the event whole-church; the id is not checked
                // against notification_groups here.
                cmd.Parameters.AddWithValue("@groupId", notificationId ?? (object)DBNull.Value);
                // True only when an event with that id was matched.
                return cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving event group", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
    }
}
