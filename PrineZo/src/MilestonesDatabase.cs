/*
 * Stores milestone records in MySQL, each with child rows for the people taking part and for
 * photos, and keeps links to church calendar events. Most public methods first ensure the tables
 * exist, then open the connection shared through the base class, run their commands and disconnect
 * in a finally block. On an error they log it, show a message box and return null, -1 or false
 * instead of throwing. List reads the milestone rows and then loads each one's people and photos
 * on the same open connection. Save writes a milestone and replaces all its child rows inside one
 * transaction, and the private helpers bind parameters and map reader columns, turning NULL into
 * empty strings, nulls or false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Shared access point for the milestone tables; every public method opens and closes its own
    /// connection, so calls are independent of each other.
    /// </summary>
    public class MilestonesDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Main milestone row. Deleting a referenced facility, room or person sets the matching
        /// column to NULL rather than removing the milestone. The flag columns are TINYINT(1) and
        /// are read back through Flag.
        /// </summary>
        public const string CreateMilestonesSql = @"
            CREATE TABLE IF NOT EXISTS milestones (
                id INT AUTO_INCREMENT PRIMARY KEY,
                type_key VARCHAR(50) NOT NULL,
                starts_at DATETIME NOT NULL,
                ends_at DATETIME NOT NULL,
                off_campus TINYINT(1) NOT NULL DEFAULT 0,
                facility_id INT NULL,
                room_id INT NULL,
                off_campus_place VARCHAR(255) NULL,
                officiant_person_id INT NULL,
                officiant_name VARCHAR(200) NULL,
                notes TEXT NULL,
                include_in_bulletin TINYINT(1) NOT NULL DEFAULT 0,
                publish_to_public_calendar TINYINT(1) NOT NULL DEFAULT 0,
                announce_on_sunday TINYINT(1) NOT NULL DEFAULT 0,
                announcement_sunday DATE NULL,
                slide_requested TINYINT(1) NOT NULL DEFAULT 0,
                slide_deck VARCHAR(20) NULL,
                calendar_event_id INT NULL,
                reservation_id INT NULL,
                public_google_event_id VARCHAR(255) NULL,
                created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                updated_at DATETIME NULL ON UPDATE CURRENT_TIMESTAMP,
                FOREIGN KEY (facility_id) REFERENCES facilities(facility_id) ON DELETE SET NULL,
                FOREIGN KEY (room_id) REFERENCES facilities_rooms(room_id) ON DELETE SET NULL,
                FOREIGN KEY (officiant_person_id) REFERENCES people(PersonId) ON DELETE SET NULL
            )";

        /// <summary>
        /// One row per participant. person_id may be NULL, so display_name alone can name someone.
        /// Rows are removed with their milestone by the cascade, and sort_order holds the
        /// participant's position in MilestoneRecord.People.
        /// </summary>
        public const string CreatePeopleSql = @"
            CREATE TABLE IF NOT EXISTS milestone_people (
                id INT AUTO_INCREMENT PRIMARY KEY,
                milestone_id INT NOT NULL,
                person_id INT NULL,
                display_name VARCHAR(200) NOT NULL,
                role_name VARCHAR(100) NOT NULL,
                sort_order INT NOT NULL DEFAULT 0,
                FOREIGN KEY (milestone_id) REFERENCES milestones(id) ON DELETE CASCADE,
                FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE SET NULL
            )";

        /// <summary>
        /// One row per attached photo, removed with its milestone by the cascade. media_id has no
        /// foreign key here, so no database check ties it to an existing media row.
        /// </summary>
        public const string CreatePhotosSql = @"
            CREATE TABLE IF NOT EXISTS milestone_photos (
                id INT AUTO_INCREMENT PRIMARY KEY,
                milestone_id INT NOT NULL,
                media_id INT NOT NULL,
                title VARCHAR(255) NOT NULL,
                sort_order INT NOT NULL DEFAULT 0,
                FOREIGN KEY (milestone_id) REFERENCES milestones(id) ON DELETE CASCADE
            )";

        /// <summary>
        /// Single shared instance, created when the type is first initialized.
        /// </summary>
        private static readonly MilestonesDatabase _instance = new MilestonesDatabase();
        public static MilestonesDatabase Instance => _instance;

        /// <summary>
        /// Creates the people, facilities and room tables before the milestone tables, because the
        /// foreign keys in CreateMilestonesSql need those tables to exist. The milestones table
        /// must come before the two child tables for the same reason.
        /// </summary>
        public void CreateMilestonesTables()
        {
            PeopleDatabase.Instance.CreatePeopleTable();
            FacilitiesDatabase facilities = new FacilitiesDatabase();
            facilities.CreateFacilitiesTable();
            facilities.CreateFacilityRoomsTable();

            // If the connection fails, the method returns quietly with no message, and the
            // caller's own connect attempt then reports the result.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                // This order is required: milestone_people and milestone_photos both reference
                // milestones(id).
                using (MySqlCommand command = new MySqlCommand(CreateMilestonesSql, MelronorConnection))
                    TryEnsureTable(command);
                using (MySqlCommand command = new MySqlCommand(CreatePeopleSql, MelronorConnection))
                    TryEnsureTable(command);
                using (MySqlCommand command = new MySqlCommand(CreatePhotosSql, MelronorConnection))
                    TryEnsureTable(command);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating milestones tables", ex);
            }
            finally
            {
                // Disconnects even after an error, so the caller can open the shared connection
                // again.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns every milestone ordered by start time, with ties ordered by id, and fills in its
        /// people and photos. An empty table gives an empty list, while a failed connection or a
        /// query error gives null.
        /// </summary>
        public List<MilestoneRecord> List()
        {
            // CreateMilestonesTables connects and disconnects on its own, so the connection is
            // opened again here.
            CreateMilestonesTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return null;

            try
            {
                List<MilestoneRecord> milestones = new List<MilestoneRecord>();
                // LEFT JOINs keep milestones that have no facility or room, such as off-campus
                // ones. For those rows facility_name and room_name come back NULL and are turned
                // into empty strings by Text.
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT m.id, m.type_key, m.starts_at, m.ends_at, m.off_campus, m.facility_id, m.room_id,
                           m.off_campus_place, m.officiant_person_id, m.officiant_name, m.notes,
                           m.include_in_bulletin, m.publish_to_public_calendar, m.announce_on_sunday,
                           m.announcement_sunday, m.slide_requested, m.slide_deck, m.calendar_event_id,
                           m.reservation_id, m.public_google_event_id,
                           f.facility_name, r.room_name
                    FROM milestones m
                    LEFT JOIN facilities f ON f.facility_id = m.facility_id
                    LEFT JOIN facilities_rooms r ON r.room_id = m.room_id
                    ORDER BY m.starts_at, m.id;", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    // Only the milestone columns are mapped here. Child rows are read later
                    // because this reader must be closed first.
                    while (reader.Read())
                        milestones.Add(ReadMilestone(reader));
                }

                // Runs after the reader above is disposed, since a MySQL connection allows only
                // one open data reader at a time. Each milestone costs two more queries: 10
                // milestones means 20 child queries.
                foreach (MilestoneRecord milestone in milestones)
                {
                    milestone.People.AddRange(ReadPeople(milestone.Id));
                    milestone.Photos.AddRange(ReadPhotos(milestone.Id));
                }

                return milestones;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error reading milestones", ex);
                OwnedDialog.ShowMessage("Error reading milestones: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Inserts the record when Id is 0 or less and updates it otherwise, then replaces its
        /// people and photos. Returns the milestone's id, or -1 for a null record, a failed
        /// connection or any error.
        /// </summary>
        public int Save(MilestoneRecord milestone)
        {
            if (milestone == null)
                return -1;

            CreateMilestonesTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return -1;

            try
            {
                // Puts the milestone row and all child rows in one transaction. If any command
                // throws, the transaction is disposed without Commit and rolled back, so no
                // half-saved child lists remain.
                using (MySqlTransaction transaction = MelronorConnection.BeginTransaction())
                {
                    int id = milestone.Id;
                    // Zero or a negative Id marks a record that has not been stored yet.
                    if (id <= 0)
                    {
                        using (MySqlCommand command = new MySqlCommand(@"
                        INSERT INTO milestones (
                            type_key, starts_at, ends_at, off_campus, facility_id, room_id, off_campus_place,
                            officiant_person_id, officiant_name, notes, include_in_bulletin, publish_to_public_calendar,
                            announce_on_sunday, announcement_sunday, slide_requested, slide_deck,
                            calendar_event_id, reservation_id, public_google_event_id
                        ) VALUES (
                            @type, @start, @end, @off, @facility, @room, @place,
                            @officiantId, @officiantName, @notes, @bulletin, @public,
                            @announce, @sunday, @slide, @deck,
                            @eventId, @reservationId, @publicEvent
                        );", MelronorConnection, transaction))
                        {
                            BindMilestone(command, milestone);
                            command.ExecuteNonQuery();
                            // LastInsertedId is a long and is narrowed to int to match the INT
                            // AUTO_INCREMENT key.
                            id = (int)command.LastInsertedId;
                        }
                    }
                    else
                    {
                        using (MySqlCommand command = new MySqlCommand(@"
                        UPDATE milestones SET
                            type_key = @type,
                            starts_at = @start,
                            ends_at = @end,
                            off_campus = @off,
                            facility_id = @facility,
                            room_id = @room,
                            off_campus_place = @place,
                            officiant_person_id = @officiantId,
                            officiant_name = @officiantName,
                            notes = @notes,
                            include_in_bulletin = @bulletin,
                            publish_to_public_calendar = @public,
                            announce_on_sunday = @announce,
                            announcement_sunday = @sunday,
                            slide_requested = @slide,
                            slide_deck = @deck,
                            calendar_event_id = @eventId,
                            reservation_id = @reservationId,
                            public_google_event_id = @publicEvent,
                            updated_at = CURRENT_TIMESTAMP
                        WHERE id = @id;", MelronorConnection, transaction))
                        {
                            BindMilestone(command, milestone);
                            // Only the UPDATE uses @id, so it is added here rather than in
                            // BindMilestone.
                            command.Parameters.AddWithValue("@id", id);
                            command.ExecuteNonQuery();
                        }
                    }

                    // People and photos are deleted and written again from the in-memory lists
                    // instead of being compared row by row. An empty list therefore clears them,
                    // and child row ids change on every save.
                    using (MySqlCommand command = new MySqlCommand("DELETE FROM milestone_people WHERE milestone_id = @id;", MelronorConnection, transaction))
                    {
                        command.Parameters.AddWithValue("@id", id);
                        command.ExecuteNonQuery();
                    }
                    using (MySqlCommand command = new MySqlCommand("DELETE FROM milestone_photos WHERE milestone_id = @id;", MelronorConnection, transaction))
                    {
                        command.Parameters.AddWithValue("@id", id);
                        command.ExecuteNonQuery();
                    }
                    // sort_order is the list index, so people [A, B, C] are stored as 0, 1, 2, and
                    // ReadPeople's ORDER BY sort_order brings them back in that order.
                    for (int index = 0; index < milestone.People.Count; index++)
                    {
                        MilestonePerson person = milestone.People[index];
                        using (MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO milestone_people (milestone_id, person_id, display_name, role_name, sort_order)
                    VALUES (@milestoneId, @personId, @name, @role, @sort);", MelronorConnection, transaction))
                        {
                            command.Parameters.AddWithValue("@milestoneId", id);
                            // An unlinked participant is stored with a NULL person_id and only a
                            // display name.
                            command.Parameters.AddWithValue("@personId", person.PersonId.HasValue ? (object)person.PersonId.Value : DBNull.Value);
                            // Null names become empty strings because display_name and role_name
                            // are NOT NULL. Values are trimmed before storing.
                            command.Parameters.AddWithValue("@name", (person.DisplayName ?? string.Empty).Trim());
                            command.Parameters.AddWithValue("@role", (person.Role ?? string.Empty).Trim());
                            command.Parameters.AddWithValue("@sort", index);
                            command.ExecuteNonQuery();
                        }
                    }
                    for (int index = 0; index < milestone.Photos.Count; index++)
                    {
                        MilestonePhoto photo = milestone.Photos[index];
                        // Photos without a media id are skipped, but index still counts them.
                        // Photos with MediaId [5, 0, 9] are stored with sort_order 0 and 2, and
                        // the gap does not change their order when read.
                        if (photo.MediaId <= 0)
                            continue;
                        using (MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO milestone_photos (milestone_id, media_id, title, sort_order)
                    VALUES (@milestoneId, @mediaId, @title, @sort);", MelronorConnection, transaction))
                        {
                            command.Parameters.AddWithValue("@milestoneId", id);
                            command.Parameters.AddWithValue("@mediaId", photo.MediaId);
                            command.Parameters.AddWithValue("@title", (photo.Title ?? string.Empty).Trim());
                            command.Parameters.AddWithValue("@sort", index);
                            command.ExecuteNonQuery();
                        }
                    }

                    // The record's Id is set only after Commit succeeds, so a failed insert leaves
                    // the caller's record still marked as new.
                    transaction.Commit();
                    milestone.Id = id;
                    return id;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving a milestone", ex);
                OwnedDialog.ShowMessage("Error saving a milestone: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Removes one milestone, and the cascade removes its people and photo rows. Returns true
        /// only if a row was deleted: a missing id gives false, and an id of 0 or less returns
        /// false before any connection is opened.
        /// </summary>
        public bool Delete(int id)
        {
            if (id <= 0)
                return false;
            CreateMilestonesTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                using (MySqlCommand command = new MySqlCommand("DELETE FROM milestones WHERE id = @id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error removing a milestone", ex);
                OwnedDialog.ShowMessage("Error removing a milestone: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Sets the announce flag and the announcement date. MarkFlag cuts the time off, so only
        /// the day is stored.
        /// </summary>
        public bool MarkAnnouncement(int id, DateTime sunday)
        {
            return MarkFlag(id, @"
                UPDATE milestones
                SET announce_on_sunday = 1, announcement_sunday = @sunday, updated_at = CURRENT_TIMESTAMP
                WHERE id = @id;", sunday, null);
        }

        /// <summary>
        /// Sets the slide-request flag and stores deck exactly as given, without trimming it.
        /// </summary>
        public bool MarkSlideRequest(int id, string deck)
        {
            return MarkFlag(id, @"
                UPDATE milestones
                SET slide_requested = 1, slide_deck = @deck, updated_at = CURRENT_TIMESTAMP
                WHERE id = @id;", null, deck);
        }

        /// <summary>
        /// Overwrites all three calendar link columns at once, so passing null for one clears it. A
        /// blank Google event id is stored as NULL, and the result is whether the update reported a
        /// changed row.
        /// </summary>
        public bool SetCalendarLinks(int id, int? calendarEventId, int? reservationId, string publicGoogleEventId)
        {
            if (id <= 0)
                return false;
            CreateMilestonesTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    UPDATE milestones SET
                        calendar_event_id = @eventId,
                        reservation_id = @reservationId,
                        public_google_event_id = @publicEvent,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE id = @id;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    // A null id is sent as DBNull so the column is cleared rather than left
                    // unchanged.
                    command.Parameters.AddWithValue("@eventId", calendarEventId.HasValue ? (object)calendarEventId.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@reservationId", reservationId.HasValue ? (object)reservationId.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@publicEvent", string.IsNullOrWhiteSpace(publicGoogleEventId) ? (object)DBNull.Value : publicGoogleEventId.Trim());
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error storing milestone calendar links", ex);
                OwnedDialog.ShowMessage("Error storing milestone calendar links: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Writes the church_events row for a milestone. It updates existingEventId when that event
        /// still exists; otherwise it inserts a new event and returns the new id. A stale id whose
        /// event was deleted therefore produces a different id, which the caller must store.
        /// Returns -1 on a failed connection or any error.
        /// </summary>
        public int SaveChurchEvent(int existingEventId, string name, string description, DateTime start, DateTime end,
            int? facilityId, int? roomId, int? contactPersonId, string notes, string location)
        {
            // Needs only the church_events table, so CreateMilestonesTables is not called here.
            EventsDatabase.Instance.CreateChurchEventsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return -1;

            try
            {
                // EventExists runs on the connection opened above, so it must come after the
                // connect call.
                if (existingEventId > 0 && EventExists(existingEventId))
                {
                    // An update also resets notification_id to NULL and turns RSVP off, whatever
                    // the event had before.
                    using (MySqlCommand command = new MySqlCommand(@"
                        UPDATE church_events SET
                            event_name = @name,
                            description = @description,
                            start_datetime = @start,
                            end_datetime = @end,
                            facility_id = @facility,
                            room_id = @room,
                            contact_person_id = @contact,
                            notes = @notes,
                            location = @location,
                            notification_id = NULL,
                            rsvp_enabled = 0,
                            updated_at = CURRENT_TIMESTAMP
                        WHERE event_id = @id;", MelronorConnection))
                    {
                        BindEvent(command, name, description, start, end, facilityId, roomId, contactPersonId, notes, location);
                        command.Parameters.AddWithValue("@id", existingEventId);
                        command.ExecuteNonQuery();
                        return existingEventId;
                    }
                }

                // New events are always created as non-recurring, with RSVP off.
                using (MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO church_events (
                        event_name, description, start_datetime, end_datetime,
                        facility_id, room_id, contact_person_id, notes, location,
                        is_recurring, recurrence_type, recurrence_interval, rsvp_enabled, created_at
                    ) VALUES (
                        @name, @description, @start, @end,
                        @facility, @room, @contact, @notes, @location,
                        0, 'None', 1, 0, CURRENT_TIMESTAMP
                    );", MelronorConnection))
                {
                    BindEvent(command, name, description, start, end, facilityId, roomId, contactPersonId, notes, location);
                    command.ExecuteNonQuery();
                    return (int)command.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving a milestone calendar entry", ex);
                OwnedDialog.ShowMessage("Error saving a milestone calendar entry: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Counts matching rows on the connection that is already open; it does not connect or
        /// disconnect itself.
        /// </summary>
        private bool EventExists(int eventId)
        {
            using (MySqlCommand command = new MySqlCommand("SELECT COUNT(*) FROM church_events WHERE event_id = @id;", MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", eventId);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Shared by the church event insert and update so both bind the same parameters. A null
        /// name, description or notes becomes an empty string and is not trimmed, while a blank
        /// location becomes NULL and a non-blank one is trimmed.
        /// </summary>
        private static void BindEvent(MySqlCommand cmd, string name, string description, DateTime start, DateTime end,
            int? facilityId, int? roomId, int? contactPersonId, string notes, string location)
        {
            cmd.Parameters.AddWithValue("@name", name ?? string.Empty);
            cmd.Parameters.AddWithValue("@description", description ?? string.Empty);
            cmd.Parameters.AddWithValue("@start", start);
            cmd.Parameters.AddWithValue("@end", end);
            cmd.Parameters.AddWithValue("@facility", facilityId.HasValue ? (object)facilityId.Value : DBNull.Value);
            cmd.Parameters.AddWithValue("@room", roomId.HasValue ? (object)roomId.Value : DBNull.Value);
            cmd.Parameters.AddWithValue("@contact", contactPersonId.HasValue ? (object)contactPersonId.Value : DBNull.Value);
            cmd.Parameters.AddWithValue("@notes", notes ?? string.Empty);
            cmd.Parameters.AddWithValue("@location", string.IsNullOrWhiteSpace(location) ? (object)DBNull.Value : location.Trim());
        }

        private bool MarkFlag(int id, string sql, DateTime? sunday, string deck)
        {
            if (id <= 0)
                return false;
            CreateMilestonesTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    if (sunday.HasValue)
                        command.Parameters.AddWithValue("@sunday", sunday.Value.Date);
                    if (deck != null)
                        command.Parameters.AddWithValue("@deck", deck);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating a milestone", ex);
                OwnedDialog.ShowMessage("Error updating a milestone: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Reads one milestone's participants in saved order, using the connection List already
        /// holds open; it opens nothing itself.
        /// </summary>
        private List<MilestonePerson> ReadPeople(int milestoneId)
        {
            List<MilestonePerson> people = new List<MilestonePerson>();
            using (MySqlCommand command = new MySqlCommand(@"
                SELECT id, person_id, display_name, role_name
                FROM milestone_people
                WHERE milestone_id = @id
                ORDER BY sort_order, id;", MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", milestoneId);
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        people.Add(new MilestonePerson
                        {
                            Id = reader.GetInt32("id"),
                            PersonId = reader.IsDBNull(reader.GetOrdinal("person_id")) ? (int?)null : reader.GetInt32("person_id"),
                            DisplayName = reader.GetString("display_name"),
                            Role = reader.GetString("role_name")
                        });
                    return people;
                }
            }
        }

        /// <summary>
        /// Reads one milestone's photos in saved order on the already open connection. The NULL
        /// check on title gives an empty string for a NULL value.
        /// </summary>
        private List<MilestonePhoto> ReadPhotos(int milestoneId)
        {
            List<MilestonePhoto> photos = new List<MilestonePhoto>();
            using (MySqlCommand command = new MySqlCommand(@"
                SELECT media_id, title
                FROM milestone_photos
                WHERE milestone_id = @id
                ORDER BY sort_order, id;", MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", milestoneId);
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        photos.Add(new MilestonePhoto
                        {
                            MediaId = reader.GetInt32("media_id"),
                            Title = reader.IsDBNull(reader.GetOrdinal("title")) ? string.Empty : reader.GetString("title")
                        });
                    return photos;
                }
            }
        }

        /// <summary>
        /// Maps the current reader row to a record. It expects the column names from List's SELECT,
        /// including the joined facility_name and room_name. Nullable ids and the announcement date
        /// stay null, text columns become empty strings, and flags become false when NULL.
        /// </summary>
        private static MilestoneRecord ReadMilestone(MySqlDataReader reader)
        {
            MilestoneRecord milestone = new MilestoneRecord
            {
                Id = reader.GetInt32("id"),
                TypeKey = reader.GetString("type_key"),
                StartsAt = reader.GetDateTime("starts_at"),
                EndsAt = reader.GetDateTime("ends_at"),
                OffCampus = Flag(reader, "off_campus"),
                FacilityId = reader.IsDBNull(reader.GetOrdinal("facility_id")) ? (int?)null : reader.GetInt32("facility_id"),
                RoomId = reader.IsDBNull(reader.GetOrdinal("room_id")) ? (int?)null : reader.GetInt32("room_id"),
                OffCampusPlace = Text(reader, "off_campus_place"),
                OfficiantPersonId = reader.IsDBNull(reader.GetOrdinal("officiant_person_id")) ? (int?)null : reader.GetInt32("officiant_person_id"),
                OfficiantName = Text(reader, "officiant_name"),
                Notes = Text(reader, "notes"),
                IncludeInBulletin = Flag(reader, "include_in_bulletin"),
                PublishToPublicCalendar = Flag(reader, "publish_to_public_calendar"),
                AnnounceOnSunday = Flag(reader, "announce_on_sunday"),
                AnnouncementSunday = reader.IsDBNull(reader.GetOrdinal("announcement_sunday")) ? (DateTime?)null : reader.GetDateTime("announcement_sunday"),
                SlideRequested = Flag(reader, "slide_requested"),
                SlideDeck = Text(reader, "slide_deck"),
                CalendarEventId = reader.IsDBNull(reader.GetOrdinal("calendar_event_id")) ? (int?)null : reader.GetInt32("calendar_event_id"),
                ReservationId = reader.IsDBNull(reader.GetOrdinal("reservation_id")) ? (int?)null : reader.GetInt32("reservation_id"),
                PublicGoogleEventId = Text(reader, "public_google_event_id"),
                FacilityName = Text(reader, "facility_name"),
                RoomName = Text(reader, "room_name")
            };
            return milestone;
        }

        private static void BindMilestone(MySqlCommand cmd, MilestoneRecord milestone)
        {
            cmd.Parameters.AddWithValue("@type", milestone.TypeKey ?? string.Empty);
            cmd.Parameters.AddWithValue("@start", milestone.StartsAt);
            cmd.Parameters.AddWithValue("@end", milestone.EndsAt);
            cmd.Parameters.AddWithValue("@off", milestone.OffCampus ? 1 : 0);
            // When OffCampus is set, facility and room are stored as NULL even if ids are present
            // on the record. off_campus_place, however, is kept when the milestone is on campus.
            cmd.Parameters.AddWithValue("@facility", milestone.OffCampus ? DBNull.Value : (milestone.FacilityId.HasValue ? (object)milestone.FacilityId.Value : DBNull.Value));
            cmd.Parameters.AddWithValue("@room", milestone.OffCampus ? DBNull.Value : (milestone.RoomId.HasValue ? (object)milestone.RoomId.Value : DBNull.Value));
            cmd.Parameters.AddWithValue("@place", string.IsNullOrWhiteSpace(milestone.OffCampusPlace) ? (object)DBNull.Value : milestone.OffCampusPlace.Trim());
            cmd.Parameters.AddWithValue("@officiantId", milestone.OfficiantPersonId.HasValue ? (object)milestone.OfficiantPersonId.Value : DBNull.Value);
            cmd.Parameters.AddWithValue("@officiantName", string.IsNullOrWhiteSpace(milestone.OfficiantName) ? (object)DBNull.Value : milestone.OfficiantName.Trim());
            // A null Notes is stored as an empty string, not NULL, so it reads back the same as an
            // empty note.
            cmd.Parameters.AddWithValue("@notes", milestone.Notes ?? string.Empty);
            cmd.Parameters.AddWithValue("@bulletin", milestone.IncludeInBulletin ? 1 : 0);
            cmd.Parameters.AddWithValue("@public", milestone.PublishToPublicCalendar ? 1 : 0);
            cmd.Parameters.AddWithValue("@announce", milestone.AnnounceOnSunday ? 1 : 0);
            // Only the day of AnnouncementSunday is stored, to match the DATE column.
            cmd.Parameters.AddWithValue("@sunday", milestone.AnnouncementSunday.HasValue ? (object)milestone.AnnouncementSunday.Value.Date : DBNull.Value);
            cmd.Parameters.AddWithValue("@slide", milestone.SlideRequested ? 1 : 0);
            // Unlike the other optional text values here, a non-blank SlideDeck is stored without
            // trimming.
            cmd.Parameters.AddWithValue("@deck", string.IsNullOrWhiteSpace(milestone.SlideDeck) ? (object)DBNull.Value : milestone.SlideDeck);
            cmd.Parameters.AddWithValue("@eventId", milestone.CalendarEventId.HasValue ? (object)milestone.CalendarEventId.Value : DBNull.Value);
            cmd.Parameters.AddWithValue("@reservationId", milestone.ReservationId.HasValue ? (object)milestone.ReservationId.Value : DBNull.Value);
            cmd.Parameters.AddWithValue("@publicEvent", string.IsNullOrWhiteSpace(milestone.PublicGoogleEventId) ? (object)DBNull.Value : milestone.PublicGoogleEventId.Trim());
        }

        /// <summary>
        /// Reads a TINYINT flag column: NULL gives false and any nonzero value gives true.
        /// Converting through GetValue works whether the provider returns the column as a bool or a
        /// number.
        /// </summary>
        private static bool Flag(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return !reader.IsDBNull(ordinal) && Convert.ToInt32(reader.GetValue(ordinal)) != 0;
        }

        /// <summary>
        /// Reads a nullable text column, turning NULL into an empty string, so callers cannot tell
        /// a NULL from a stored empty value.
        /// </summary>
        private static string Text(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }
    }
}
