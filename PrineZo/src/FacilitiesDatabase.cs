/*
 * Stores and reads the facility catalog, meaning facilities and their rooms, and the map data tied
 * to it in MySQL: one campus map picture, a campus pin per facility, floor plans per facility and
 * a pin per room. Every method that opens the shared connection closes it in a finally block, so
 * methods that connect for themselves, such as CreateFacilitiesTable and DoesFacilityExist, are
 * called before a caller connects, not while its connection is open. Catalog methods ensure their
 * tables, show errors in dialogs and invalidate the "facilities" or "rooms" cache entries after
 * writes; map methods only log warnings. Pin coordinates travel as text fractions through
 * FractionText and ReadFraction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.Json;
using System.Windows.Forms;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Commands run on MelronorConnection, opened by ConnectToMySqlDatabase with
    /// ConnectionAuthorization and closed by DisconnectFromMySqlDatabase; no method here keeps the
    /// connection open between calls.
    /// </summary>
    public class FacilitiesDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Key of the only campus map row these methods use; reads and saves of the campus picture
        /// both address this row, so the table holds one picture as far as this class is concerned.
        /// </summary>
        private const int CampusMapRowId = 1;
        /// <summary>
        /// Single-row table for the campus map picture; LONGBLOB lets the picture exceed the 64 KB
        /// limit of a plain BLOB.
        /// </summary>
        private const string CampusMapCreateSql = @"
            CREATE TABLE IF NOT EXISTS facility_campus_map (
                campus_map_id INT NOT NULL PRIMARY KEY,
                campus_map_picture LONGBLOB NULL,
                updated_at DATETIME NULL
            );";
        /// <summary>
        /// One pin per facility, since facility_id is the primary key. Coordinates are stored as
        /// text rather than numbers and pass through FractionText and ReadFraction; deleting a
        /// facility removes its pin through the cascade.
        /// </summary>
        private const string CampusPinsCreateSql = @"
            CREATE TABLE IF NOT EXISTS facility_campus_pins (
                facility_id INT NOT NULL PRIMARY KEY,
                pin_x MEDIUMTEXT NULL,
                pin_y MEDIUMTEXT NULL,
                updated_at DATETIME NULL,
                FOREIGN KEY (facility_id) REFERENCES facilities(facility_id) ON DELETE CASCADE
            );";
        /// <summary>
        /// Any number of floor plans per facility, with auto-increment ids that GetFloorPlans uses
        /// for ordering; deleting a facility cascades to its plans.
        /// </summary>
        private const string FloorPlansCreateSql = @"
            CREATE TABLE IF NOT EXISTS facility_floor_plans (
                floor_plan_id INT AUTO_INCREMENT PRIMARY KEY,
                facility_id INT NOT NULL,
                floor_name MEDIUMTEXT NULL,
                floor_plan_picture LONGBLOB NULL,
                created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                updated_at DATETIME NULL,
                FOREIGN KEY (facility_id) REFERENCES facilities(facility_id) ON DELETE CASCADE
            );";
        /// <summary>
        /// One pin per room. Deleting the room removes the pin, but deleting a floor plan would
        /// only null floor_plan_id, which is why DeleteFloorPlan clears the coordinates itself
        /// first.
        /// </summary>
        private const string RoomPinsCreateSql = @"
            CREATE TABLE IF NOT EXISTS facility_room_pins (
                room_id INT NOT NULL PRIMARY KEY,
                floor_plan_id INT NULL,
                pin_x MEDIUMTEXT NULL,
                pin_y MEDIUMTEXT NULL,
                updated_at DATETIME NULL,
                FOREIGN KEY (room_id) REFERENCES facilities_rooms(room_id) ON DELETE CASCADE,
                FOREIGN KEY (floor_plan_id) REFERENCES facility_floor_plans(floor_plan_id) ON DELETE SET NULL
            );";

        /// <summary>
        /// Inclusive bounds applied both when a floor count is read and when it is saved; for
        /// example 0 becomes 1 and 35 becomes 20.
        /// </summary>
        public const int MinFloorCount = 1;
        public const int MaxFloorCount = 20;

        /// <summary>
        /// Value type: passing or storing a Facility copies it, so changes made to a parameter
        /// never reach the caller's variable.
        /// </summary>
        public struct Facility
        {
            /// <summary>
            /// new Facility() runs this constructor and starts a facility as reservable and active;
            /// default(Facility) or a fresh array element skips it and leaves both flags false.
            /// </summary>
            public Facility()
            {
                IsReservable = true;
                IsActive = true;
            }

            /// <summary>
            /// 0 for a facility not yet saved; AddFacility does not send this field and the
            /// database assigns the id.
            /// </summary>
            public int FacilityId { get; set; }
            public string? FacilityName { get; set; }
            public string? Description { get; set; }
            public string? Location { get; set; }
            public int Capacity { get; set; }
            public byte[]? FacilityPhoto { get; set; }
            public byte[]? MapImage { get; set; }
            public string? MapUrl { get; set; }
            public bool IsReservable { get; set; }
            public bool IsActive { get; set; }
            /// <summary>
            /// Stored as given; no range check is applied to either buffer in this class.
            /// </summary>
            public int SetupBufferMinutes { get; set; }
            public int TeardownBufferMinutes { get; set; }
            /// <summary>
            /// Filled only when reading; inserts use the server's CURRENT_TIMESTAMP rather than
            /// this value.
            /// </summary>
            public DateTime CreatedAt { get; set; }
            /// <summary>
            /// Null until the row is first updated; besides the explicit updated_at in the UPDATE
            /// statements, the column also refreshes itself through ON UPDATE CURRENT_TIMESTAMP.
            /// </summary>
            public DateTime? UpdatedAt { get; set; }
        }

        /// <summary>
        /// Value type like Facility: AddRoomToFacility and UpdateRoom trim RoomName on their own
        /// copy, so the caller's struct keeps any surrounding spaces.
        /// </summary>
        public struct FacilityRoom
        {
            /// <summary>
            /// Same defaults as Facility; GetRoomById returns this constructed value when no room
            /// matches, so a RoomId of 0 signals that nothing was found.
            /// </summary>
            public FacilityRoom()
            {
                IsReservable = true;
                IsActive = true;
            }

            public int RoomId { get; set; }
            /// <summary>
            /// AddRoomToFacility ignores this field and takes the facility id as a separate
            /// argument, while UpdateRoom writes it, so an update can move a room to another
            /// facility.
            /// </summary>
            public int FacilityId { get; set; }
            public string? RoomName { get; set; }
            public string? RoomNumber { get; set; }
            public int Capacity { get; set; }
            public string? Description { get; set; }
            public byte[]? RoomPhoto { get; set; }
            public bool IsReservable { get; set; }
            public bool IsActive { get; set; }
            public int SetupBufferMinutes { get; set; }
            public int TeardownBufferMinutes { get; set; }
            public DateTime CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
        }

        #region Schema

        /// <summary>
        /// Ensures the facilities table and its later columns exist, on a connection of its own.
        /// The legacy check runs before CREATE TABLE IF NOT EXISTS because a same-named table with
        /// another layout would make the create a no-op. Errors are only logged, so callers
        /// continue even when a schema step failed.
        /// </summary>
        public void CreateFacilitiesTable()
        {
            // Returns without logging when no connection can be opened; the caller then makes its
            // own connection attempt.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                RetireLegacyFacilitiesTable();
                string sql = @"
                    CREATE TABLE IF NOT EXISTS facilities (
                        facility_id INT AUTO_INCREMENT PRIMARY KEY,
                        facility_name VARCHAR(150) NOT NULL UNIQUE,
                        description TEXT,
                        location VARCHAR(150),
                        capacity INT DEFAULT 0,
                        facility_photo LONGBLOB,
                        map_image LONGBLOB NULL,
                        map_url VARCHAR(500) NULL,
                        is_reservable TINYINT(1) NOT NULL DEFAULT 1,
                        is_active TINYINT(1) NOT NULL DEFAULT 1,
                        setup_buffer_minutes INT NOT NULL DEFAULT 0,
                        teardown_buffer_minutes INT NOT NULL DEFAULT 0,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP
                    );";
                // The column and widening steps below still run after this, whatever
                // TryEnsureTable did.
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                    TryEnsureTable(cmd);
                // A table created just above already has these columns; the calls matter for
                // tables made before the columns existed.
                EnsureColumn("facilities", "is_reservable", "TINYINT(1) NOT NULL DEFAULT 1");
                EnsureColumn("facilities", "is_active", "TINYINT(1) NOT NULL DEFAULT 1");
                EnsureColumn("facilities", "setup_buffer_minutes", "INT NOT NULL DEFAULT 0");
                EnsureColumn("facilities", "teardown_buffer_minutes", "INT NOT NULL DEFAULT 0");
                // Tables made with plain BLOB pictures hold only 64 KB, so they are widened.
                using (MySqlCommand widen = new MySqlCommand("ALTER TABLE facilities MODIFY facility_photo LONGBLOB", MelronorConnection))
                    TryRunSchemaStatement(widen, "Schema step failed while widening facilities.facility_photo.");
                // map_image keeps NULL allowed while being widened, matching the create statement.
                using (MySqlCommand widen = new MySqlCommand("ALTER TABLE facilities MODIFY map_image LONGBLOB NULL", MelronorConnection))
                    TryRunSchemaStatement(widen, "Schema step failed while widening facilities.map_image.");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating facilities table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Ensures facilities_rooms, its later columns and then the map tables. Its foreign key
        /// refers to facilities, which this method does not create, so the facilities table has to
        /// exist before this runs.
        /// </summary>
        public void CreateFacilityRoomsTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                string sql = @"
                    CREATE TABLE IF NOT EXISTS facilities_rooms (
                        room_id INT AUTO_INCREMENT PRIMARY KEY,
                        facility_id INT NOT NULL,
                        room_name VARCHAR(100) NOT NULL,
                        room_number VARCHAR(50),
                        capacity INT DEFAULT 0,
                        description TEXT,
                        room_photo LONGBLOB,
                        is_reservable TINYINT(1) NOT NULL DEFAULT 1,
                        is_active TINYINT(1) NOT NULL DEFAULT 1,
                        setup_buffer_minutes INT NOT NULL DEFAULT 0,
                        teardown_buffer_minutes INT NOT NULL DEFAULT 0,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP,
                        FOREIGN KEY (facility_id) REFERENCES facilities(facility_id) ON DELETE CASCADE,
                        UNIQUE KEY uk_room_in_facility (facility_id, room_name)
                    );";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                    TryEnsureTable(cmd);
                EnsureColumn("facilities_rooms", "is_reservable", "TINYINT(1) NOT NULL DEFAULT 1");
                EnsureColumn("facilities_rooms", "is_active", "TINYINT(1) NOT NULL DEFAULT 1");
                EnsureColumn("facilities_rooms", "setup_buffer_minutes", "INT NOT NULL DEFAULT 0");
                EnsureColumn("facilities_rooms", "teardown_buffer_minutes", "INT NOT NULL DEFAULT 0");
                // Room photos get the same LONGBLOB widening as facility photos.
                using (MySqlCommand widen = new MySqlCommand("ALTER TABLE facilities_rooms MODIFY room_photo LONGBLOB", MelronorConnection))
                    TryRunSchemaStatement(widen, "Schema step failed while widening facilities_rooms.room_photo.");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating facilities_rooms table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // Runs after the finally has closed this method's connection, because
            // CreateFacilityMapTables opens its own; it comes after the rooms table since
            // facility_room_pins refers to facilities_rooms.
            CreateFacilityMapTables();
        }

        #endregion

        #region Existence

        /// <summary>
        /// Counts rows with exactly this name and returns false both when none exists and when the
        /// check throws, so a failed check lets AddFacility attempt the insert, where the UNIQUE
        /// facility_name column still rejects a duplicate.
        /// </summary>
        public bool DoesFacilityExist(string facilityName)
        {
            // The table is ensured before connecting because CreateFacilitiesTable opens and
            // closes the connection itself.
            CreateFacilitiesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            bool exists = false;
            try
            {
                string sql = "SELECT COUNT(*) FROM facilities WHERE facility_name = @name;";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@name", facilityName);
                    // ExecuteScalar returns the COUNT as a boxed number; Convert turns it into an
                    // int, and any count above zero means the name is taken.
                    exists = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking facility existence", ex);
                PrineZo.OwnedDialog.ShowMessage("Error checking facility existence: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return exists;
        }

        #endregion

        #region Facilities

        /// <summary>
        /// Returns the new facility_id, or -1 for a duplicate name, no connection or a failed
        /// insert. The table is ensured, the name checked, and only then a fresh connection opened
        /// for the insert, each step on its own connection.
        /// </summary>
        public int AddFacility(Facility facility)
        {
            CreateFacilitiesTable();
            if (DoesFacilityExist(facility.FacilityName))
            {
                PrineZo.OwnedDialog.ShowMessage("Facility '" + facility.FacilityName + "' already exists.", "Duplicate", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return -1;
            int newId = -1;
            try
            {
                string sql = @"
                    INSERT INTO facilities (
                        facility_name, description, location, capacity,
                        facility_photo, map_image, map_url,
                        is_reservable, is_active, setup_buffer_minutes, teardown_buffer_minutes,
                        created_at
                    ) VALUES (
                        @name, @desc, @loc, @cap,
                        @photo, @mapImage, @mapUrl,
                        @reservable, @active, @setup, @teardown,
                        CURRENT_TIMESTAMP
                    );";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@name", facility.FacilityName);
                    // Null optional text and pictures become DBNull so the columns hold SQL NULL,
                    // which GetAllFacilities maps back to null.
                    cmd.Parameters.AddWithValue("@desc", (object?)facility.Description ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@loc", (object?)facility.Location ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@cap", facility.Capacity);
                    cmd.Parameters.AddWithValue("@photo", (object?)facility.FacilityPhoto ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@mapImage", (object?)facility.MapImage ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@mapUrl", (object?)facility.MapUrl ?? DBNull.Value);
                    // The booleans land in TINYINT(1) columns as 1 or 0.
                    cmd.Parameters.AddWithValue("@reservable", facility.IsReservable);
                    cmd.Parameters.AddWithValue("@active", facility.IsActive);
                    cmd.Parameters.AddWithValue("@setup", facility.SetupBufferMinutes);
                    cmd.Parameters.AddWithValue("@teardown", facility.TeardownBufferMinutes);
                    cmd.ExecuteNonQuery();
                    // LastInsertedId is the auto-increment id MySQL assigned to this insert,
                    // returned as a long; the cast to int matches the INT column.
                    newId = (int)cmd.LastInsertedId;
                }
                PrineZoMain.Instance.PromptForResponse("Success", "Facility '" + facility.FacilityName + "' added.", "Continue", false, "", "", false, "", false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error adding facility", ex);
                PrineZo.OwnedDialog.ShowMessage("Error adding facility: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            // The cache entry is invalidated only after a successful insert and after the
            // connection is closed, so the next GetAllFacilities reloads the list including the
            // new row.
            if (newId > 0) ReferenceDataCache.Invalidate("facilities");
            return newId;
        }

        /// <summary>
        /// Overwrites all editable columns of the row whose id is facility.FacilityId, so null text
        /// or pictures in the struct clear the stored values; floor_count and has_basement are left
        /// untouched. Returns false only when there is no connection or an exception.
        /// </summary>
        public bool UpdateFacility(Facility facility)
        {
            CreateFacilitiesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                string sql = @"
                    UPDATE facilities SET
                        facility_name = @name,
                        description = @desc,
                        location = @loc,
                        capacity = @cap,
                        facility_photo = @photo,
                        map_image = @mapImage,
                        map_url = @mapUrl,
                        is_reservable = @reservable,
                        is_active = @active,
                        setup_buffer_minutes = @setup,
                        teardown_buffer_minutes = @teardown,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE facility_id = @id;";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", facility.FacilityId);
                    cmd.Parameters.AddWithValue("@name", facility.FacilityName);
                    cmd.Parameters.AddWithValue("@desc", (object?)facility.Description ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@loc", (object?)facility.Location ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@cap", facility.Capacity);
                    cmd.Parameters.AddWithValue("@photo", (object?)facility.FacilityPhoto ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@mapImage", (object?)facility.MapImage ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@mapUrl", (object?)facility.MapUrl ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@reservable", facility.IsReservable);
                    cmd.Parameters.AddWithValue("@active", facility.IsActive);
                    cmd.Parameters.AddWithValue("@setup", facility.SetupBufferMinutes);
                    cmd.Parameters.AddWithValue("@teardown", facility.TeardownBufferMinutes);
                    cmd.ExecuteNonQuery();
                }
                PrineZoMain.Instance.PromptForResponse("Success", "Facility '" + facility.FacilityName + "' updated.", "Continue", false, "", "", false, "", false);
                ReferenceDataCache.Invalidate("facilities");
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating facility", ex);
                PrineZo.OwnedDialog.ShowMessage("Error updating facility: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Deleting the facility also removes its rooms, campus pin and floor plans through ON
        /// DELETE CASCADE, and the rooms' pins with the rooms, which is why both the facilities and
        /// rooms cache entries are invalidated.
        /// </summary>
        public bool DeleteFacility(int facilityId)
        {
            CreateFacilitiesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                string sql = "DELETE FROM facilities WHERE facility_id = @id;";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", facilityId);
                    cmd.ExecuteNonQuery();
                }
                PrineZoMain.Instance.PromptForResponse("Success", "Facility deleted.", "Continue", false, "", "", false, "", false);
                ReferenceDataCache.Invalidate("facilities");
                ReferenceDataCache.Invalidate("rooms");
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting facility", ex);
                PrineZo.OwnedDialog.ShowMessage("Error deleting facility: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Serves the cached list when present; otherwise reads all rows ordered by name and caches
        /// them only when the read completed. A failed read returns what was read so far, possibly
        /// nothing, without caching it, so the next call goes back to the database.
        /// </summary>
        public List<Facility> GetAllFacilities()
        {
            List<Facility> cached;
            // A cached null counts as a miss and falls through to the database.
            if (ReferenceDataCache.TryGet("facilities", out cached) && cached != null) return cached;
            List<Facility> results = new List<Facility>();
            // Set only after the reader loop completes, so a list cut short by an exception is
            // never cached.
            bool live = false;
            CreateFacilitiesTable();
            // With no connection the empty list is returned and nothing is cached.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return results;
            try
            {
                string sql = "SELECT * FROM facilities ORDER BY facility_name;";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Nullable columns are tested with IsDBNull before reading, while capacity
                        // and created_at are read directly. A NULL is_reservable reads as false
                        // but a NULL is_active reads as true, so a row with both NULL gives
                        // IsReservable false and IsActive true; NULL buffers read as 0.
                        Facility facility = new Facility
                        {
                            FacilityId = reader.GetInt32("facility_id"),
                            FacilityName = reader.GetString("facility_name"),
                            Description = reader.IsDBNull(reader.GetOrdinal("description")) ? null : reader.GetString("description"),
                            Location = reader.IsDBNull(reader.GetOrdinal("location")) ? null : reader.GetString("location"),
                            Capacity = reader.GetInt32("capacity"),
                            FacilityPhoto = reader.IsDBNull(reader.GetOrdinal("facility_photo")) ? null : (byte[])reader["facility_photo"],
                            MapImage = reader.IsDBNull(reader.GetOrdinal("map_image")) ? null : (byte[])reader["map_image"],
                            MapUrl = reader.IsDBNull(reader.GetOrdinal("map_url")) ? null : reader.GetString("map_url"),
                            IsReservable = !reader.IsDBNull(reader.GetOrdinal("is_reservable")) && reader.GetBoolean("is_reservable"),
                            IsActive = reader.IsDBNull(reader.GetOrdinal("is_active")) || reader.GetBoolean("is_active"),
                            SetupBufferMinutes = reader.IsDBNull(reader.GetOrdinal("setup_buffer_minutes")) ? 0 : reader.GetInt32("setup_buffer_minutes"),
                            TeardownBufferMinutes = reader.IsDBNull(reader.GetOrdinal("teardown_buffer_minutes")) ? 0 : reader.GetInt32("teardown_buffer_minutes"),
                            CreatedAt = reader.GetDateTime("created_at"),
                            UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? null : reader.GetDateTime("updated_at")
                        };
                        results.Add(facility);
                    }
                }
                live = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving facilities", ex);
                PrineZo.OwnedDialog.ShowMessage("Error retrieving facilities: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            // The loader handed to GetOrLoad wraps the list just read with Keep instead of
            // querying again, and uses the short lifetime.
            if (live) ReferenceDataCache.GetOrLoad("facilities", ReferenceDataCache.ShortTtl, () => CacheLoad<List<Facility>>.Keep(results));
            return results;
        }

        /// <summary>
        /// Renames a facilities table that lacks a facility_id column out of the way, so
        /// CreateFacilitiesTable can build the current layout under the old name. It runs on the
        /// connection the caller already opened and does nothing when no facilities table exists or
        /// the column is present.
        /// </summary>
        private void RetireLegacyFacilitiesTable()
        {
            // The information_schema lookups are limited to DATABASE(), the schema the connection
            // is using, so same-named tables in other schemas are ignored.
            int present = ReadSchemaCount(MelronorConnection, @"
                SELECT COUNT(*) FROM information_schema.TABLES
                WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'facilities';", null);
            if (present == 0) return;
            int catalogColumns = ReadSchemaCount(MelronorConnection, @"
                SELECT COUNT(*) FROM information_schema.COLUMNS
                WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'facilities' AND COLUMN_NAME = 'facility_id';", null);
            if (catalogColumns > 0) return;
            // The suffix is local time as yyyyMMddHHmmss, so a run at 15:07:09 ends in 150709;
            // renames in different seconds therefore get different names.
            string archived = "facilities_legacy_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            // A command cannot run while a reader is still open on the same connection, so any
            // leftover reader is closed before the rename.
            CloseActiveReader(MelronorConnection);
            // A table name cannot be passed as a parameter, so it is concatenated; archived holds
            // only the fixed prefix and digits.
            using (MySqlCommand cmd = new MySqlCommand("RENAME TABLE facilities TO " + archived + ";", MelronorConnection))
                cmd.ExecuteNonQuery();
            // The dialog tells the user where the old rows went; nothing in this method copies
            // them into the new table.
            PrineZo.OwnedDialog.ShowMessage(
                "An older facilities table was renamed to " + archived + ". Reservations use the current facilities catalog.",
                "Facilities",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Allows only the two catalog tables before passing the names on to TryAddColumn; any
        /// other name throws ArgumentException, which the calling methods' catch blocks log.
        /// </summary>
        private void EnsureColumn(string tableName, string columnName, string columnDefinition)
        {
            if (tableName != "facilities" && tableName != "facilities_rooms")
                throw new ArgumentException("Unexpected table.", nameof(tableName));
            TryAddColumn(MelronorConnection, tableName, columnName, columnDefinition);
        }

        /// <summary>
        /// Maps the current facilities_rooms row for LoadAllRooms and GetRoomById, which both
        /// select every column, so each name read here must exist in the table. NULL handling
        /// matches GetAllFacilities: NULL is_reservable gives false, NULL is_active gives true and
        /// NULL buffers give 0.
        /// </summary>
        private static FacilityRoom ReadRoom(MySqlDataReader reader)
        {
            return new FacilityRoom
            {
                RoomId = reader.GetInt32("room_id"),
                FacilityId = reader.GetInt32("facility_id"),
                RoomName = reader.GetString("room_name"),
                RoomNumber = reader.IsDBNull(reader.GetOrdinal("room_number")) ? null : reader.GetString("room_number"),
                Capacity = reader.GetInt32("capacity"),
                Description = reader.IsDBNull(reader.GetOrdinal("description")) ? null : reader.GetString("description"),
                RoomPhoto = reader.IsDBNull(reader.GetOrdinal("room_photo")) ? null : (byte[])reader["room_photo"],
                IsReservable = !reader.IsDBNull(reader.GetOrdinal("is_reservable")) && reader.GetBoolean("is_reservable"),
                IsActive = reader.IsDBNull(reader.GetOrdinal("is_active")) || reader.GetBoolean("is_active"),
                SetupBufferMinutes = reader.IsDBNull(reader.GetOrdinal("setup_buffer_minutes")) ? 0 : reader.GetInt32("setup_buffer_minutes"),
                TeardownBufferMinutes = reader.IsDBNull(reader.GetOrdinal("teardown_buffer_minutes")) ? 0 : reader.GetInt32("teardown_buffer_minutes"),
                CreatedAt = reader.GetDateTime("created_at"),
                UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? null : reader.GetDateTime("updated_at")
            };
        }

        #endregion

        #region Rooms

        /// <summary>
        /// Returns the new room_id, or -1 when the trimmed name is already used in the facility,
        /// the connection fails or the insert fails. The name check and insert share one
        /// connection, and the unique key uk_room_in_facility rejects a duplicate that another
        /// insert creates between the two statements.
        /// </summary>
        public int AddRoomToFacility(int facilityId, FacilityRoom room)
        {
            // Names are trimmed before both the check and the insert, so "  Lab 1 " is compared
            // and stored as "Lab 1".
            string roomName = (room.RoomName ?? string.Empty).Trim();
            room.RoomName = roomName;
            // This also creates the map tables, through CreateFacilityRoomsTable, before this
            // method connects.
            CreateFacilityRoomsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return -1;
            int newId = -1;
            try
            {
                // exceptRoomId 0 excludes no room, because auto-increment room ids start above
                // zero.
                if (RoomNameTaken(facilityId, roomName, 0))
                {
                    TellRoomNameTaken(roomName);
                    // Returning inside the try still runs the finally, so the connection is closed
                    // on this path too.
                    return -1;
                }
                string sql = @"
                    INSERT INTO facilities_rooms (
                        facility_id, room_name, room_number, capacity,
                        description, room_photo,
                        is_reservable, is_active, setup_buffer_minutes, teardown_buffer_minutes,
                        created_at
                    ) VALUES (
                        @fid, @rname, @rnum, @cap,
                        @desc, @photo,
                        @reservable, @active, @setup, @teardown,
                        CURRENT_TIMESTAMP
                    );";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@fid", facilityId);
                    cmd.Parameters.AddWithValue("@rname", roomName);
                    cmd.Parameters.AddWithValue("@rnum", (object?)room.RoomNumber ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@cap", room.Capacity);
                    cmd.Parameters.AddWithValue("@desc", (object?)room.Description ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@photo", (object?)room.RoomPhoto ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@reservable", room.IsReservable);
                    cmd.Parameters.AddWithValue("@active", room.IsActive);
                    cmd.Parameters.AddWithValue("@setup", room.SetupBufferMinutes);
                    cmd.Parameters.AddWithValue("@teardown", room.TeardownBufferMinutes);
                    cmd.ExecuteNonQuery();
                    // The id is kept even if the success prompt or cache step below throws; the
                    // catch then shows an error while the method still returns the id.
                    newId = (int)cmd.LastInsertedId;
                }
                PrineZoMain.Instance.PromptForResponse("Success", "Room '" + roomName + "' added to facility.", "Continue", false, "", "", false, "", false);
                ReferenceDataCache.Invalidate("rooms");
            }
            catch (Exception ex) when (IsDuplicateRoomKey(ex))
            {
                TellRoomNameTaken(roomName);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error adding room", ex);
                PrineZo.OwnedDialog.ShowMessage("Error adding room: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return newId;
        }

        /// <summary>
        /// Filters the cached full room list rather than querying by facility, so rooms keep the
        /// load order, which LoadAllRooms sorts by room_name within each facility. An unknown or
        /// zero id gives an empty list.
        /// </summary>
        public List<FacilityRoom> GetRoomsInFacility(int facilityId)
        {
            List<FacilityRoom> rooms = new List<FacilityRoom>();
            foreach (FacilityRoom room in AllRooms())
            {
                if (room.FacilityId == facilityId) rooms.Add(room);
            }
            return rooms;
        }

        /// <summary>
        /// GetOrLoad returns the cached list for "rooms" or calls LoadAllRooms to fill it, using
        /// the short lifetime.
        /// </summary>
        private List<FacilityRoom> AllRooms()
        {
            return ReferenceDataCache.GetOrLoad("rooms", ReferenceDataCache.ShortTtl, LoadAllRooms);
        }

        /// <summary>
        /// Returns Keep only after the reader loop has read every row, and Skip on the
        /// no-connection and exception paths, where the list is empty or partial.
        /// </summary>
        private CacheLoad<List<FacilityRoom>> LoadAllRooms()
        {
            List<FacilityRoom> rooms = new List<FacilityRoom>();
            CreateFacilityRoomsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return CacheLoad<List<FacilityRoom>>.Skip(rooms);
            try
            {
                string sql = "SELECT * FROM facilities_rooms ORDER BY facility_id, room_name;";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read()) rooms.Add(ReadRoom(reader));
                    // Returning from inside the using and try still disposes the reader and
                    // command and then disconnects in the finally.
                    return CacheLoad<List<FacilityRoom>>.Keep(rooms);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving rooms", ex);
                PrineZo.OwnedDialog.ShowMessage("Error retrieving rooms: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return CacheLoad<List<FacilityRoom>>.Skip(rooms);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Looks in the cached room list first; when there is no cached list or it lacks the id,
        /// reads the single row from the database without adding it to the cache. Not found or
        /// failure returns a constructed FacilityRoom whose RoomId is 0.
        /// </summary>
        public FacilityRoom GetRoomById(int roomId)
        {
            List<FacilityRoom> cached;
            if (ReferenceDataCache.TryGet("rooms", out cached) && cached != null)
            {
                foreach (FacilityRoom room in cached)
                {
                    if (room.RoomId == roomId) return room;
                }
            }
            FacilityRoom result = new FacilityRoom();
            // Schema creation runs only on a cache miss, before this method connects.
            CreateFacilityRoomsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("SELECT * FROM facilities_rooms WHERE room_id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", roomId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read()) result = ReadRoom(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving room", ex);
                PrineZo.OwnedDialog.ShowMessage("Error retrieving room: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// Saves all editable columns of the row room.RoomId after checking that no other room in
        /// room.FacilityId has the same trimmed, case-insensitive name. Returns false for a taken
        /// name, no matching row, no connection or an error.
        /// </summary>
        public bool UpdateRoom(FacilityRoom room)
        {
            string roomName = (room.RoomName ?? string.Empty).Trim();
            room.RoomName = roomName;
            CreateFacilityRoomsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // Passing the room's own id lets a room keep or recase its name; renaming room 7
                // from "Lab" to "lab" passes because the only match is room 7 itself.
                if (RoomNameTaken(room.FacilityId, roomName, room.RoomId))
                {
                    TellRoomNameTaken(roomName);
                    return false;
                }
                string sql = @"
                    UPDATE facilities_rooms SET
                        facility_id = @fid,
                        room_name = @rname,
                        room_number = @rnum,
                        capacity = @cap,
                        description = @desc,
                        room_photo = @photo,
                        is_reservable = @reservable,
                        is_active = @active,
                        setup_buffer_minutes = @setup,
                        teardown_buffer_minutes = @teardown,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE room_id = @id;";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", room.RoomId);
                    cmd.Parameters.AddWithValue("@fid", room.FacilityId);
                    cmd.Parameters.AddWithValue("@rname", roomName);
                    cmd.Parameters.AddWithValue("@rnum", (object?)room.RoomNumber ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@cap", room.Capacity);
                    cmd.Parameters.AddWithValue("@desc", (object?)room.Description ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@photo", (object?)room.RoomPhoto ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@reservable", room.IsReservable);
                    cmd.Parameters.AddWithValue("@active", room.IsActive);
                    cmd.Parameters.AddWithValue("@setup", room.SetupBufferMinutes);
                    cmd.Parameters.AddWithValue("@teardown", room.TeardownBufferMinutes);
                    // A row count of zero is treated as no room with that id; the cache is then
                    // left as it was.
                    int changed = cmd.ExecuteNonQuery();
                    if (changed <= 0)
                    {
                        PrineZo.OwnedDialog.ShowMessage("Room was not found.", "Facilities", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
                PrineZoMain.Instance.PromptForResponse("Success", "Room '" + roomName + "' updated.", "Continue", false, "", "", false, "", false);
                ReferenceDataCache.Invalidate("rooms");
                return true;
            }
            catch (Exception ex) when (IsDuplicateRoomKey(ex))
            {
                TellRoomNameTaken(roomName);
                return false;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating room", ex);
                PrineZo.OwnedDialog.ShowMessage("Error updating room: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Compares names as RoomNameTaken does in SQL: both sides trimmed, null treated as empty,
        /// case ignored with ordinal rules. For example " Lab 1" and "lab 1 " are equal, and null
        /// equals "".
        /// </summary>
        public static bool SameRoomName(string? left, string? right)
        {
            return string.Equals((left ?? string.Empty).Trim(), (right ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Walks the exception and each InnerException, so a wrapped MySqlException is still found.
        /// MySQL error 1062 is the duplicate-entry error and matches whichever key was violated;
        /// without that number, a message containing both "Duplicate entry" and uk_room_in_facility
        /// also matches.
        /// </summary>
        public static bool IsDuplicateRoomKey(Exception ex)
        {
            for (Exception? current = ex; current != null; current = current.InnerException)
            {
                MySqlException? sql = current as MySqlException;
                if (sql != null && sql.Number == 1062) return true;
                string message = current.Message ?? string.Empty;
                if (message.Contains("Duplicate entry", StringComparison.OrdinalIgnoreCase)
                    && message.Contains("uk_room_in_facility", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs on the caller's open connection and neither connects nor disconnects, so it must be
        /// called after ConnectToMySqlDatabase succeeds. Returns true when any room in the facility
        /// other than exceptRoomId has the same name after trimming and lowercasing on the server.
        /// </summary>
        private bool RoomNameTaken(int facilityId, string roomName, int exceptRoomId)
        {
            using (MySqlCommand cmd = new MySqlCommand(@"
                SELECT room_id
                FROM facilities_rooms
                WHERE facility_id = @fid
                  AND LOWER(TRIM(room_name)) = LOWER(TRIM(@rname))
                  AND room_id <> @except
                LIMIT 1;", MelronorConnection))
            {
                cmd.Parameters.AddWithValue("@fid", facilityId);
                // A null name is sent as "", which only matches rooms whose name trims to empty.
                cmd.Parameters.AddWithValue("@rname", roomName ?? string.Empty);
                cmd.Parameters.AddWithValue("@except", exceptRoomId);
                // ExecuteScalar gives null when LIMIT 1 finds no row, so both null and DBNull mean
                // the name is free.
                object? found = cmd.ExecuteScalar();
                return found != null && found != DBNull.Value;
            }
        }

        /// <summary>
        /// Builds the text from the FacilityEditor_RoomNameTaken string with roomName as its format
        /// argument, formatted in the current culture, and shows it as information rather than as
        /// an error.
        /// </summary>
        private static void TellRoomNameTaken(string roomName)
        {
            string message = string.Format(CultureInfo.CurrentCulture, Strings.Get("FacilityEditor_RoomNameTaken"), roomName);
            PrineZo.OwnedDialog.ShowMessage(message, Strings.Get("FacilityEditor_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Deletes one room; its room pin goes with it through the cascade on facility_room_pins.
        /// Returns false with a warning when no row had that id, and false with a database error
        /// dialog when the delete throws.
        /// </summary>
        public bool DeleteRoom(int roomId)
        {
            CreateFacilityRoomsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("DELETE FROM facilities_rooms WHERE room_id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", roomId);
                    int changed = cmd.ExecuteNonQuery();
                    if (changed == 0)
                    {
                        PrineZo.OwnedDialog.ShowMessage("Room was not found.", "Facilities", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    PrineZoMain.Instance.PromptForResponse("Success", "Room deleted.", "Continue", false, "", "", false, "", false);
                    ReferenceDataCache.Invalidate("rooms");
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting room", ex);
                // The dialog appends a note about reservations to whatever text the server
                // returned.
                PrineZo.OwnedDialog.ShowMessage(
                    "Error deleting room: " + ex.Message + "\n\nA room that is on a reservation cannot be deleted.",
                    "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        #endregion

        #region Floor plans and maps

        /// <summary>
        /// Reference type, unlike the catalog structs; FloorName is "" rather than null when the
        /// stored name is NULL.
        /// </summary>
        public sealed class FloorPlan
        {
            public int FloorPlanId { get; set; }
            public int FacilityId { get; set; }
            public string FloorName { get; set; } = string.Empty;
            public byte[]? Picture { get; set; }
        }

        /// <summary>
        /// X and Y are fractions from 0 to 1, or null when the stored text is missing or does not
        /// parse into that range.
        /// </summary>
        public sealed class CampusPin
        {
            public int FacilityId { get; set; }
            public double? X { get; set; }
            public double? Y { get; set; }
        }

        /// <summary>
        /// FloorPlanId is 0 when the pin has no floor plan, as after DeleteFloorPlan has detached
        /// it.
        /// </summary>
        public sealed class RoomPin
        {
            public int RoomId { get; set; }
            public int FloorPlanId { get; set; }
            public double? X { get; set; }
            public double? Y { get; set; }
        }

        /// <summary>
        /// Creates the four map tables in dependency order: the campus map stands alone, campus
        /// pins and floor plans refer to facilities, and room pins refer to facilities_rooms and
        /// floor plans, so they come last. Then adds floor_count and has_basement to facilities.
        /// Failures are logged as warnings and not shown to the user.
        /// </summary>
        public void CreateFacilityMapTables()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(CampusMapCreateSql, MelronorConnection)) TryEnsureTable(cmd);
                using (MySqlCommand cmd = new MySqlCommand(CampusPinsCreateSql, MelronorConnection)) TryEnsureTable(cmd);
                using (MySqlCommand cmd = new MySqlCommand(FloorPlansCreateSql, MelronorConnection)) TryEnsureTable(cmd);
                using (MySqlCommand cmd = new MySqlCommand(RoomPinsCreateSql, MelronorConnection)) TryEnsureTable(cmd);
                // Both settings are stored as text, which is why GetFacilityFloorSettings parses
                // strings and SaveFacilityFloorSettings writes them.
                EnsureColumn("facilities", "floor_count", "MEDIUMTEXT NULL");
                EnsureColumn("facilities", "has_basement", "MEDIUMTEXT NULL");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Facility map tables were not created.", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Reads one facility's floor count and basement flag, starting from 1 floor and no
        /// basement. Returns true when at least one of the two columns held a value, and false for
        /// an id of 0 or less, no connection, no row or an error, leaving the starting values in
        /// place.
        /// </summary>
        public bool GetFacilityFloorSettings(int facilityId, out int floorCount, out bool hasBasement)
        {
            floorCount = 1; hasBasement = false;
            if (facilityId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("SELECT floor_count, has_basement FROM facilities WHERE facility_id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", facilityId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (!reader.Read()) return false;
                        bool found = false;
                        int parsedFloors;
                        // The text must parse as a plain invariant integer and is then clamped, so
                        // "35" gives 20, "0" gives 1, and "two" keeps the default 1 without
                        // counting as found.
                        if (!reader.IsDBNull(0) && int.TryParse(reader.GetString(0), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedFloors))
                        {
                            floorCount = Math.Max(MinFloorCount, Math.Min(MaxFloorCount, parsedFloors));
                            found = true;
                        }
                        // Only "1" after trimming means a basement; "0", "yes" or "" give false
                        // but still count as found because the column was not NULL.
                        if (!reader.IsDBNull(1)) { hasBasement = reader.GetString(1).Trim() == "1"; found = true; }
                        return found;
                    }
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("Facility floor count could not be read.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Clamps the count into MinFloorCount to MaxFloorCount and writes both values as text, so
        /// 25 is stored as "20" and a basement as "1". Returns true once the statement has run,
        /// whether or not a facility had that id.
        /// </summary>
        public bool SaveFacilityFloorSettings(int facilityId, int floorCount, bool hasBasement)
        {
            if (facilityId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("UPDATE facilities SET floor_count = @count, has_basement = @basement WHERE facility_id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", facilityId);
                    cmd.Parameters.AddWithValue("@count", Math.Max(MinFloorCount, Math.Min(MaxFloorCount, floorCount)).ToString(CultureInfo.InvariantCulture));
                    cmd.Parameters.AddWithValue("@basement", hasBasement ? "1" : "0");
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("Facility floor count was not saved.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns the picture in row CampusMapRowId, or null when there is no connection, no row,
        /// a NULL picture or an error.
        /// </summary>
        public byte[]? GetCampusMapPicture()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return null;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("SELECT campus_map_picture FROM facility_campus_map WHERE campus_map_id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", CampusMapRowId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        // The as cast gives null rather than throwing if the driver returns a
                        // value that is not a byte array.
                        if (reader.Read() && !reader.IsDBNull(0)) return reader.GetValue(0) as byte[];
                    }
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("The campus map picture could not be read.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return null;
        }

        /// <summary>
        /// Updates row CampusMapRowId when present and inserts it otherwise; a null picture keeps
        /// the row with a NULL picture. The check and the write are two statements, so when two
        /// saves race, the primary key rejects the second insert and this method logs and returns
        /// false.
        /// </summary>
        public bool SaveCampusMapPicture(byte[]? picture)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                bool exists;
                using (MySqlCommand check = new MySqlCommand("SELECT COUNT(*) FROM facility_campus_map WHERE campus_map_id = @id;", MelronorConnection))
                {
                    check.Parameters.AddWithValue("@id", CampusMapRowId);
                    exists = Convert.ToInt32(check.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                }
                string sql = exists
                    ? "UPDATE facility_campus_map SET campus_map_picture = @picture, updated_at = CURRENT_TIMESTAMP WHERE campus_map_id = @id;"
                    : "INSERT INTO facility_campus_map (campus_map_id, campus_map_picture, updated_at) VALUES (@id, @picture, CURRENT_TIMESTAMP);";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection)) 
                {
                    cmd.Parameters.AddWithValue("@id", CampusMapRowId);
                    cmd.Parameters.AddWithValue("@picture", picture ?? (object)DBNull.Value);
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("The campus map picture was not saved.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns all campus pins keyed by facility id. The catch only logs, so after an error
        /// partway through, the dictionary holds the pins read before it.
        /// </summary>
        public Dictionary<int, CampusPin> GetCampusPins()
        {
            Dictionary<int, CampusPin> pins = new Dictionary<int, CampusPin>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return pins;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("SELECT facility_id, pin_x, pin_y FROM facility_campus_pins;", MelronorConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int id = reader.GetInt32(0);
                        // Indexing rather than Add keeps the last pin for a repeated id instead of
                        // throwing.
                        pins[id] = new CampusPin { FacilityId = id, X = ReadFraction(reader, 1), Y = ReadFraction(reader, 2) };
                    }
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("Campus map pins could not be read.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return pins;
        }

        /// <summary>
        /// Writes one facility's campus pin with the same check-then-update-or-insert steps as
        /// SaveCampusMapPicture. Coordinates are clamped to 0 to 1 and written as six-decimal text.
        /// An insert for a facility id with no facilities row fails on the foreign key and returns
        /// false.
        /// </summary>
        public bool SaveCampusPin(int facilityId, double x, double y)
        {
            if (facilityId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                bool exists;
                using (MySqlCommand check = new MySqlCommand("SELECT COUNT(*) FROM facility_campus_pins WHERE facility_id = @id;", MelronorConnection))
                {
                    check.Parameters.AddWithValue("@id", facilityId);
                    exists = Convert.ToInt32(check.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                }
                string sql = exists
                    ? "UPDATE facility_campus_pins SET pin_x = @x, pin_y = @y, updated_at = CURRENT_TIMESTAMP WHERE facility_id = @id;"
                    : "INSERT INTO facility_campus_pins (facility_id, pin_x, pin_y, updated_at) VALUES (@id, @x, @y, CURRENT_TIMESTAMP);";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", facilityId);
                    cmd.Parameters.AddWithValue("@x", FractionText(x));
                    cmd.Parameters.AddWithValue("@y", FractionText(y));
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("The campus map pin was not saved.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns a facility's floor plans in floor_plan_id order, which is the order they were
        /// added since the id auto-increments. An id of 0 or less or no connection gives an empty
        /// list; an error gives the plans read before it.
        /// </summary>
        public List<FloorPlan> GetFloorPlans(int facilityId)
        {
            List<FloorPlan> plans = new List<FloorPlan>();
            if (facilityId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return plans;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(@"
                    SELECT floor_plan_id, facility_id, floor_name, floor_plan_picture
                    FROM facility_floor_plans
                    WHERE facility_id = @fid
                    ORDER BY floor_plan_id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@fid", facilityId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            plans.Add(new FloorPlan
                            {
                                FloorPlanId = reader.GetInt32(0),
                                FacilityId = reader.GetInt32(1),
                                FloorName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                Picture = reader.IsDBNull(3) ? null : reader.GetValue(3) as byte[]
                            });
                        }
                    }
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("Floor plans could not be read.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return plans;
        }

        /// <summary>
        /// Returns the new floor_plan_id, or -1 for an id of 0 or less, no connection or a failed
        /// insert, including one the foreign key rejects. A null name is stored as "" and a null
        /// picture as NULL.
        /// </summary>
        public int AddFloorPlan(int facilityId, string floorName, byte[]? picture)
        {
            if (facilityId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return -1;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(@"
                    INSERT INTO facility_floor_plans (facility_id, floor_name, floor_plan_picture, created_at)
                    VALUES (@fid, @name, @picture, CURRENT_TIMESTAMP);", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@fid", facilityId);
                    cmd.Parameters.AddWithValue("@name", floorName ?? string.Empty);
                    cmd.Parameters.AddWithValue("@picture", picture ?? (object)DBNull.Value);
                    cmd.ExecuteNonQuery();
                    return (int)cmd.LastInsertedId;
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("The floor plan was not added.", ex); return -1; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// A null picture stores NULL and keeps the floor plan row and its room pins.
        /// </summary>
        public bool ReplaceFloorPlanPicture(int floorPlanId, byte[]? picture)
        {
            return RunFloorUpdate("UPDATE facility_floor_plans SET floor_plan_picture = @value, updated_at = CURRENT_TIMESTAMP WHERE floor_plan_id = @id;",
                floorPlanId, picture, "The floor plan picture was not replaced.");
        }

        /// <summary>
        /// A null name is stored as "", the same value GetFloorPlans returns for a NULL name.
        /// </summary>
        public bool RenameFloorPlan(int floorPlanId, string floorName)
        {
            return RunFloorUpdate("UPDATE facility_floor_plans SET floor_name = @value, updated_at = CURRENT_TIMESTAMP WHERE floor_plan_id = @id;",
                floorPlanId, floorName ?? string.Empty, "The floor name was not saved.");
        }

        /// <summary>
        /// First detaches every room pin on this plan, setting its plan and both coordinates to
        /// NULL, because the coordinates belong to this plan and the foreign key alone would null
        /// only floor_plan_id. Returns true only when a floor plan row was deleted.
        /// </summary>
        public bool DeleteFloorPlan(int floorPlanId)
        {
            if (floorPlanId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand clear = new MySqlCommand("UPDATE facility_room_pins SET floor_plan_id = NULL, pin_x = NULL, pin_y = NULL, updated_at = CURRENT_TIMESTAMP WHERE floor_plan_id = @id;", MelronorConnection))
                {
                    clear.Parameters.AddWithValue("@id", floorPlanId);
                    clear.ExecuteNonQuery();
                }
                // The two statements are not in a transaction: if this delete throws, the pins
                // stay cleared while the plan remains.
                using (MySqlCommand cmd = new MySqlCommand("DELETE FROM facility_floor_plans WHERE floor_plan_id = @id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", floorPlanId);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("The floor plan was not removed.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        private bool RunFloorUpdate(string sql, int floorPlanId, object? value, string warning)
        {
            if (floorPlanId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", floorPlanId);
                    cmd.Parameters.AddWithValue("@value", value ?? DBNull.Value);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning(warning, ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns one facility's room pins keyed by room id. facility_room_pins has no facility
        /// column, so the join through facilities_rooms does the filtering.
        /// </summary>
        public Dictionary<int, RoomPin> GetRoomPins(int facilityId)
        {
            Dictionary<int, RoomPin> pins = new Dictionary<int, RoomPin>();
            if (facilityId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return pins;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(@"
                    SELECT p.room_id, p.floor_plan_id, p.pin_x, p.pin_y
                    FROM facility_room_pins p
                    INNER JOIN facilities_rooms r ON r.room_id = p.room_id
                    WHERE r.facility_id = @fid;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@fid", facilityId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int roomId = reader.GetInt32(0);
                            // A NULL floor_plan_id reads as 0, and missing or out-of-range
                            // coordinates read as null.
                            pins[roomId] = new RoomPin
                            {
                                RoomId = roomId,
                                FloorPlanId = reader.IsDBNull(1) ? 0 : reader.GetInt32(1),
                                X = ReadFraction(reader, 2),
                                Y = ReadFraction(reader, 3)
                            };
                        }
                    }
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("Room floor plan pins could not be read.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            return pins;
        }

        /// <summary>
        /// Writes one room's pin, updating the row if present and inserting it otherwise. A
        /// floorPlanId of 0 or less stores NULL and a null x or y stores NULL, so (roomId, 0, null,
        /// null) keeps the row but clears its placement. Returns false for an id of 0 or less, no
        /// connection or a failed write, such as a plan id with no floor plan row.
        /// </summary>
        public bool SaveRoomPin(int roomId, int floorPlanId, double? x, double? y)
        {
            if (roomId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                bool exists;
                using (MySqlCommand check = new MySqlCommand("SELECT COUNT(*) FROM facility_room_pins WHERE room_id = @id;", MelronorConnection))
                {
                    check.Parameters.AddWithValue("@id", roomId);
                    exists = Convert.ToInt32(check.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                }
                string sql = exists
                    ? "UPDATE facility_room_pins SET floor_plan_id = @floor, pin_x = @x, pin_y = @y, updated_at = CURRENT_TIMESTAMP WHERE room_id = @id;"
                    : "INSERT INTO facility_room_pins (room_id, floor_plan_id, pin_x, pin_y, updated_at) VALUES (@id, @floor, @x, @y, CURRENT_TIMESTAMP);";
                using (MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", roomId);
                    cmd.Parameters.AddWithValue("@floor", floorPlanId > 0 ? (object)floorPlanId : DBNull.Value);
                    // Each present coordinate is clamped and written as six-decimal text; for
                    // example 0.4 becomes "0.400000".
                    cmd.Parameters.AddWithValue("@x", x.HasValue ? FractionText(x.Value) : DBNull.Value);
                    cmd.Parameters.AddWithValue("@y", y.HasValue ? FractionText(y.Value) : DBNull.Value);
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("The room floor plan pin was not saved.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Clamps to 0 to 1 and formats with six decimals in the invariant culture, so a culture
        /// with comma decimals still writes "0.500000". NaN becomes "0.000000", 1.25 and positive
        /// infinity become "1.000000", negative infinity becomes "0.000000", and 1.0/3 becomes
        /// "0.333333".
        /// </summary>
        private static string FractionText(double value)
        {
            // Math.Max and Math.Min return NaN when given NaN, so NaN is replaced first.
            double clamped = double.IsNaN(value) ? 0d : Math.Max(0d, Math.Min(1d, value));
            return clamped.ToString("0.000000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses the stored text with invariant rules and keeps it only inside 0 to 1, so
        /// "0.250000" gives 0.25 while "1.5", "-0.1", "0,5" and NULL all give null.
        /// </summary>
        private static double? ReadFraction(MySqlDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal)) return null;
            string raw = reader.GetString(ordinal);
            double parsed;
            return double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) && parsed >= 0d && parsed <= 1d
                ? parsed
                : (double?)null;
        }

        #endregion
    }
}
