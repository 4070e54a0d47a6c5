/*
 * Stores and reads Sunday School class rows in the sunday_school_classes MySQL table through the
 * connection members inherited from PrineZoDatabase. Each public method calls
 * CreateSundaySchoolClassesTable and then ConnectToMySqlDatabase, runs one parameterized command
 * on MelronorConnection, and calls DisconnectFromMySqlDatabase in a finally block, so each call
 * opens and closes its own connection. Exceptions are logged and shown in an error dialog rather
 * than thrown, so callers see failure only through a fallback return value: false, -1, an empty or
 * partial list, or a default-constructed SundaySchoolClass. Successful inserts, updates and
 * deletes also show a confirmation prompt through PrineZoMain.Instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Every method here works through the one inherited MelronorConnection, so each closes it
    /// before returning; AddSundaySchoolClass depends on this because it calls DoesClassExist
    /// before opening its own connection.
    /// </summary>
    public class SundaySchoolClassesDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Check if a class with the given name exists.
        /// </summary>
        public bool DoesClassExist(string className)
        {
            CreateSundaySchoolClassesTable();

            // A failed connection returns false with no dialog from this method, so false means
            // either "no such name" or "could not check".
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            bool exists = false;
            try
            {
                string query = "SELECT COUNT(*) FROM sunday_school_classes WHERE class_name = @className;";
                using (MySqlConnector.MySqlCommand cmd = new(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@className", className);
                    // ExecuteScalar returns the boxed COUNT(*) value, which Convert.ToInt32 turns
                    // into an int whatever integer type the driver boxed; any count above zero,
                    // including several rows with the same name, means the name is taken.
                    exists = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking if class exists", ex);
                OwnedDialog.ShowMessage($"Error checking if class exists: {ex.Message}", "Database Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            // Still false after an exception, because exists is only set once the query has
            // completed.
            return exists;
        }

        /// <summary>
        /// Add a new Sunday School class to the database (if it doesn't already exist).
        /// Returns the newly created ID if successful, or -1 if error/duplicate.
        /// </summary>
        public int AddSundaySchoolClass(SundaySchoolClass ssc)
        {
            CreateSundaySchoolClassesTable();

            // DoesClassExist connects and disconnects on its own, so it has to finish before this
            // method connects. If that check fails to connect or throws, it returns false and the
            // insert below still goes ahead.
            if (DoesClassExist(ssc.ClassName))
            {
                OwnedDialog.ShowMessage($"A class named '{ssc.ClassName}' already exists.", "Duplicate Class",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }

            // A connection failure also returns -1, the same value as a duplicate, so -1 doesn't
            // tell the caller which one happened.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return -1;

            int newId = -1;
            try
            {
                // Only these six columns are written, so FacilityRoomId, AgeMin, AgeMax, GradeMin,
                // GradeMax, IsActive, Description and UseChurchSchedule on the struct are not
                // saved by an insert; those columns get whatever the table assigns.
                string query = @"
                    INSERT INTO sunday_school_classes (
                        class_name, building_name, room_number,
                        teacher_ids, children_ids, creation_date
                    ) VALUES (
                        @className, @buildingName, @roomNumber,
                        @teacherPersonIds, @childrenIds, CURRENT_TIMESTAMP
                    );";

                using (MySqlConnector.MySqlCommand cmd = new(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@className", ssc.ClassName);
                    // Building and room are NOT NULL columns, so null goes in as an empty string, as
                    // do null id lists, so readers can treat "" as "no members".
                    cmd.Parameters.AddWithValue("@buildingName", ssc.BuildingName ?? "");
                    cmd.Parameters.AddWithValue("@roomNumber", ssc.RoomNumber ?? "");
                    cmd.Parameters.AddWithValue("@teacherPersonIds", ssc.TeacherPersonIds ?? "");
                    cmd.Parameters.AddWithValue("@childrenIds", ssc.ChildrenIds ?? "");

                    cmd.ExecuteNonQuery();
                    // LastInsertedId is a long holding the id generated by this INSERT on this
                    // connection, so it has to be read here before the finally block disconnects.
                    newId = (int)cmd.LastInsertedId;
                }

                // The prompt runs inside the try: if it throws, the error dialog appears, but
                // newId is already set and is still returned.
                PrineZoMain.Instance.PromptForResponse("Database Response",
                    $"Class '{ssc.ClassName}' added successfully.", "Continue", false, "", "", false, "", false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error adding Sunday School class", ex);
                OwnedDialog.ShowMessage($"Error adding Sunday School class: {ex.Message}", "Database Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return newId;
        }

        /// <summary>
        /// Update an existing Sunday School class.
        /// Returns true if successful; false on error.
        /// </summary>
        public bool UpdateSundaySchoolClass(SundaySchoolClass ssc)
        {
            CreateSundaySchoolClassesTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // Writes the same five editable columns as the insert; creation_date and every
                // other column keep their stored values, so the struct's age, grade, room link,
                // description and flag fields are not saved by an update.
                string query = @"
                    UPDATE sunday_school_classes SET
                        class_name          = @className,
                        building_name       = @buildingName,
                        room_number         = @roomNumber,
                        teacher_ids         = @teacherPersonIds,
                        children_ids        = @childrenIds
                    WHERE id = @id;";

                using (MySqlConnector.MySqlCommand cmd = new(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", ssc.ID);
                    cmd.Parameters.AddWithValue("@className", ssc.ClassName);
                    cmd.Parameters.AddWithValue("@buildingName", ssc.BuildingName ?? "");
                    cmd.Parameters.AddWithValue("@roomNumber", ssc.RoomNumber ?? "");
                    cmd.Parameters.AddWithValue("@teacherPersonIds", ssc.TeacherPersonIds ?? "");
                    cmd.Parameters.AddWithValue("@childrenIds", ssc.ChildrenIds ?? "");

                    // The affected-row count is ignored, so true is returned even when no row has
                    // this ID. No duplicate-name check runs here, unlike AddSundaySchoolClass, so
                    // renaming to a name already in use is not blocked by this method.
                    cmd.ExecuteNonQuery();
                }

                PrineZoMain.Instance.PromptForResponse("Database Response",
                    $"Class '{ssc.ClassName}' updated successfully.", "Continue", false, "", "", false, "", false);
                // Returning from inside the try still runs the finally block, so the connection is
                // closed on the success path and the error path alike.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating Sunday School class", ex);
                OwnedDialog.ShowMessage($"Error updating Sunday School class: {ex.Message}", "Database Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Delete a Sunday School class by primary key.
        /// Returns true if successful; false otherwise.
        /// </summary>
        public bool DeleteSundaySchoolClass(int classId)
        {
            CreateSundaySchoolClassesTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                string query = "DELETE FROM sunday_school_classes WHERE id = @id;";
                using (MySqlConnector.MySqlCommand cmd = new(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", classId);
                    // The affected-row count is not checked, so an id that matches no row still
                    // reaches the success prompt and returns true.
                    cmd.ExecuteNonQuery();
                }

                PrineZoMain.Instance.PromptForResponse("Database Response",
                    "Sunday School class deleted successfully.", "Continue", false, "", "", false, "", false);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting Sunday School class", ex);
                OwnedDialog.ShowMessage($"Error deleting Sunday School class: {ex.Message}", "Database Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Retrieve all Sunday School classes.
        /// </summary>
        public List<SundaySchoolClass> GetAllSundaySchoolClasses()
        {
            // Created before the connection attempt so that every failure path returns an empty
            // list, never null.
            var list = new List<SundaySchoolClass>();

            CreateSundaySchoolClassesTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return list;

            try
            {
                string query = @"
                    SELECT id, class_name, building_name, room_number, facility_room_id,
                           teacher_ids, children_ids, creation_date,
                           age_min, age_max, grade_min, grade_max, is_active, description,
                           use_church_schedule
                    FROM sunday_school_classes
                    ORDER BY class_name;";

                // Rows come back ordered by class_name, so callers get them alphabetically without
                // sorting.
                using (MySqlConnector.MySqlCommand cmd = new(query, MelronorConnection))
                using (MySqlConnector.MySqlDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        // Each nullable column is tested with IsDBNull before its typed getter:
                        // text columns become null, the id lists become "", and nullable ints
                        // become null. For is_active and use_church_schedule the || stops at a
                        // NULL and yields true, so NULL gives true, 0 gives false and 1 gives
                        // true. class_name and creation_date are read without a NULL check.
                        var ssc = new SundaySchoolClass
                        {
                            ID = rdr.GetInt32("id"),
                            ClassName = rdr.GetString("class_name"),
                            BuildingName = rdr.IsDBNull(rdr.GetOrdinal("building_name")) ? null : rdr.GetString("building_name"),
                            RoomNumber = rdr.IsDBNull(rdr.GetOrdinal("room_number")) ? null : rdr.GetString("room_number"),
                            FacilityRoomId = rdr.IsDBNull(rdr.GetOrdinal("facility_room_id")) ? null : (int?)rdr.GetInt32("facility_room_id"),
                            TeacherPersonIds = rdr.IsDBNull(rdr.GetOrdinal("teacher_ids")) ? "" : rdr.GetString("teacher_ids"),
                            ChildrenIds = rdr.IsDBNull(rdr.GetOrdinal("children_ids")) ? "" : rdr.GetString("children_ids"),
                            AgeMin = rdr.IsDBNull(rdr.GetOrdinal("age_min")) ? null : (int?)rdr.GetInt32("age_min"),
                            AgeMax = rdr.IsDBNull(rdr.GetOrdinal("age_max")) ? null : (int?)rdr.GetInt32("age_max"),
                            GradeMin = rdr.IsDBNull(rdr.GetOrdinal("grade_min")) ? null : rdr.GetString("grade_min"),
                            GradeMax = rdr.IsDBNull(rdr.GetOrdinal("grade_max")) ? null : rdr.GetString("grade_max"),
                            IsActive = rdr.IsDBNull(rdr.GetOrdinal("is_active")) || rdr.GetInt32("is_active") != 0,
                            Description = rdr.IsDBNull(rdr.GetOrdinal("description")) ? null : rdr.GetString("description"),
                            UseChurchSchedule = rdr.IsDBNull(rdr.GetOrdinal("use_church_schedule")) || rdr.GetInt32("use_church_schedule") != 0,
                            CreationDate = rdr.GetDateTime("creation_date")
                        };
                        list.Add(ssc);
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows read before the failure stay in the list, so a partial list is returned
                // after the dialog.
                SimpleFileLogger.LogError("Error retrieving Sunday School classes", ex);
                OwnedDialog.ShowMessage($"Error retrieving Sunday School classes: {ex.Message}", "Database Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return list;
        }

        /// <summary>
        /// Retrieve one class by name.
        /// </summary>
        public SundaySchoolClass GetClassByName(string className)
        {
            CreateSundaySchoolClassesTable();
            // new() runs the struct's parameterless constructor, so when nothing matches or the
            // query fails the result has ID 0, ClassName null and IsActive and UseChurchSchedule
            // true; ID 0 is the only sign that no row was found.
            SundaySchoolClass ssc = new();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return ssc;

            try
            {
                // Only seven columns are selected, so FacilityRoomId, ages, grades, Description,
                // IsActive and UseChurchSchedule keep the constructor defaults whatever the row
                // stores, unlike GetAllSundaySchoolClasses. If several rows share the name, LIMIT
                // 1 with no ORDER BY leaves it undefined which one is returned.
                string query = @"
                    SELECT id, class_name, building_name, room_number,
                           teacher_ids, children_ids, creation_date
                    FROM sunday_school_classes
                    WHERE class_name = @className
                    LIMIT 1;";
                using (MySqlConnector.MySqlCommand cmd = new(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@className", className);
                    using (MySqlConnector.MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        if (rdr.Read())
                        {
                            ssc.ID = rdr.GetInt32("id");
                            ssc.ClassName = rdr.GetString("class_name");
                            ssc.BuildingName = rdr.IsDBNull(rdr.GetOrdinal("building_name")) ? null : rdr.GetString("building_name");
                            ssc.RoomNumber = rdr.IsDBNull(rdr.GetOrdinal("room_number")) ? null : rdr.GetString("room_number");
                            ssc.TeacherPersonIds = rdr.IsDBNull(rdr.GetOrdinal("teacher_ids")) ? "" : rdr.GetString("teacher_ids");
                            ssc.ChildrenIds = rdr.IsDBNull(rdr.GetOrdinal("children_ids")) ? "" : rdr.GetString("children_ids");
                            ssc.CreationDate = rdr.GetDateTime("creation_date");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error finding Sunday School class by name", ex);
                OwnedDialog.ShowMessage($"Error finding Sunday School class by name: {ex.Message}", "Database Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return ssc;
        }

        /// <summary>
        /// Retrieve one class by its PK ID.
        /// </summary>
        public SundaySchoolClass GetClassById(int id)
        {
            CreateSundaySchoolClassesTable();
            // Uses the same defaults as GetClassByName: a missing id or a failed query returns ID
            // 0.
            SundaySchoolClass ssc = new();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return ssc;

            try
            {
                // Same column subset as GetClassByName, so fields outside these seven columns keep
                // their constructor defaults here too.
                string query = @"
                    SELECT id, class_name, building_name, room_number,
                           teacher_ids, children_ids, creation_date
                    FROM sunday_school_classes
                    WHERE id = @id
                    LIMIT 1;";
                using (MySqlConnector.MySqlCommand cmd = new(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", id);
                    using (MySqlConnector.MySqlDataReader rdr = cmd.ExecuteReader())
                    {
                        if (rdr.Read())
                        {
                            ssc.ID = rdr.GetInt32("id");
                            ssc.ClassName = rdr.GetString("class_name");
                            ssc.BuildingName = rdr.IsDBNull(rdr.GetOrdinal("building_name")) ? null : rdr.GetString("building_name");
                            ssc.RoomNumber = rdr.IsDBNull(rdr.GetOrdinal("room_number")) ? null : rdr.GetString("room_number");
                            ssc.TeacherPersonIds = rdr.IsDBNull(rdr.GetOrdinal("teacher_ids")) ? "" : rdr.GetString("teacher_ids");
                            ssc.ChildrenIds = rdr.IsDBNull(rdr.GetOrdinal("children_ids")) ? "" : rdr.GetString("children_ids");
                            ssc.CreationDate = rdr.GetDateTime("creation_date");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error finding Sunday School class by ID", ex);
                OwnedDialog.ShowMessage($"Error finding Sunday School class by ID: {ex.Message}", "Database Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return ssc;
        }

        /// <summary>
        /// Representation of a single SSC row in memory.
        /// </summary>
        public struct SundaySchoolClass
        {
            /// <summary>
            /// Being a struct, a SundaySchoolClass is copied on assignment and when passed to a
            /// method, so changing a copy's property leaves the caller's value unchanged.
            /// </summary>
            public int ID { readonly get; set; }
            public string ClassName { readonly get; set; }
            public string BuildingName { readonly get; set; }
            public string RoomNumber { readonly get; set; }
            /// <summary>
            /// TeacherPersonIds and ChildrenIds each hold a whole id list as one string; this class
            /// passes them to and from teacher_ids and children_ids without parsing them.
            /// </summary>
            public string TeacherPersonIds { readonly get; set; }
            public string ChildrenIds { readonly get; set; }
            public DateTime CreationDate { readonly get; set; }

            public int? FacilityRoomId { readonly get; set; }
            public int? AgeMin { readonly get; set; }
            public int? AgeMax { readonly get; set; }
            public string? GradeMin { readonly get; set; }
            public string? GradeMax { readonly get; set; }
            public bool IsActive { readonly get; set; }
            public string? Description { readonly get; set; }

            public bool UseChurchSchedule { readonly get; set; }
            /// <summary>
            /// Returns "" when ClassName is null, as it is in the not-found result from
            /// GetClassByName or GetClassById.
            /// </summary>
            public override readonly string ToString() => ClassName ?? string.Empty;

            /// <summary>
            /// default(SundaySchoolClass) and new array elements skip this constructor, which
            /// leaves IsActive and UseChurchSchedule false; only new() applies the true defaults
            /// set here.
            /// </summary>
            public SundaySchoolClass()
            {
                ID = 0;
                ClassName = null;
                BuildingName = null;
                RoomNumber = null;
                TeacherPersonIds = null;
                ChildrenIds = null;
                CreationDate = default;
                FacilityRoomId = null;
                Description = null;
                AgeMin = null;
                AgeMax = null;
                GradeMin = null;
                GradeMax = null;
                IsActive = true;
                UseChurchSchedule = true;   // new classes run on the church schedule by default
            }

        }
    }
}
