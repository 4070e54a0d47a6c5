/*
 * Stores teacher-to-class assignments in the MySQL table sunday_school_teachers. Each query method
 * first ensures a schema (teachers table, or the classes table for GetClassesTaughtByPerson). Each
 * ensure step opens and closes its own connection. The method then reconnects, runs one
 * parameterized statement on the shared PrineZoDatabase.MelronorConnection, and disconnects in
 * finally. Failures are logged, shown in a dialog, and turned into fallback results: -1, false, or
 * an empty or partial list. Assignment checks for an existing pair before inserting.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    public class SundaySchoolTeachersDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Mirrors the table columns. Role starts as null rather than the column's '' default, and
        /// AssignedDate starts at DateTime.MinValue.
        /// </summary>
        public struct SundaySchoolTeacherAssignment
        {
            public int AssignmentId { get; set; }
            public int ClassId { get; set; }
            public int PersonId { get; set; }
            public string Role { get; set; }
            public DateTime AssignedDate { get; set; }

            public SundaySchoolTeacherAssignment()
            {
                AssignmentId = 0;
                ClassId = 0;
                PersonId = 0;
                Role = null;
                AssignedDate = default(DateTime);
            }
        }

        // Create the Sunday School Teachers table if it doesn't exist
        public void CreateSundaySchoolTeachersTable()
        {
            // If the connection fails, the method returns without creating anything, and the
            // caller then tries its own connection anyway.
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return;
            try
            {
                // The unique key lets a person hold only one row per class. The cascading foreign
                // keys delete assignments when their class or person row is deleted. With foreign
                // key checks on, sunday_school_classes and people must already exist for this
                // CREATE to succeed.
                string query = @"
                    CREATE TABLE IF NOT EXISTS sunday_school_teachers (
                        assignment_id INT AUTO_INCREMENT PRIMARY KEY,
                        class_id INT NOT NULL,
                        person_id INT NOT NULL,
                        role VARCHAR(100) DEFAULT '',
                        assigned_date DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        UNIQUE KEY uk_class_person (class_id, person_id),
                        FOREIGN KEY (class_id) REFERENCES sunday_school_classes(id) ON DELETE CASCADE,
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    PrineZoDatabase.TryEnsureTable(cmd);
                }
                // Runs on the still-open connection so that an existing table lacking the role
                // column or the uk_class_person key has them added.
                EnsureSundaySchoolTeachersShape();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating sunday_school_teachers table", ex);
            }
            finally
            {
                // The connection is closed here, so every caller must reconnect before running its
                // own query.
                DisconnectFromMySqlDatabase();
            }
        }

        private void EnsureSundaySchoolTeachersShape()
        {
            EnsureSundaySchoolTeachersColumn("role", "VARCHAR(100) DEFAULT ''");
            // Passes the index name alongside the ALTER statement that creates the unique key on
            // (class_id, person_id).
            PrineZoDatabase.TryAddIndex(
                PrineZoDatabase.MelronorConnection,
                "sunday_school_teachers",
                "uk_class_person",
                "ALTER TABLE sunday_school_teachers ADD UNIQUE KEY uk_class_person (class_id, person_id)");
        }

        private void EnsureSundaySchoolTeachersColumn(string columnName, string columnDefinition)
        {
            // Only "role" is accepted; any other column name returns without touching the table.
            if (columnName != "role") return;

            PrineZoDatabase.TryAddColumn(
                PrineZoDatabase.MelronorConnection,
                "sunday_school_teachers",
                columnName,
                columnDefinition);
        }

        // Check if a person is a teacher for a class
        public bool IsPersonTeacherForClass(int classId, int personId)
        {
            // Called again here even when AssignTeacherToClass has just run it, so an assignment
            // opens several connections in turn.
            CreateSundaySchoolTeachersTable();

            // A failed connection returns false, which looks the same as "not assigned".
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return false;

            bool isTeacher = false;
            try
            {
                string query = @"
                    SELECT COUNT(*) FROM sunday_school_teachers 
                    WHERE class_id = @classId AND person_id = @personId;";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@classId", classId);
                    cmd.Parameters.AddWithValue("@personId", personId);

                    object result = cmd.ExecuteScalar();
                    // Thanks to the unique key the count is 0 or 1. Convert.ToInt32 handles the
                    // 64-bit COUNT result.
                    isTeacher = Convert.ToInt32(result) > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking teacher assignment", ex);
                // After an error the method shows this dialog and still returns false.
                OwnedDialog.ShowMessage($"Error checking teacher assignment: {ex.Message}",
                    "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return isTeacher;
        }

        // Assign a teacher to a class
        public int AssignTeacherToClass(int classId, int personId, string role = "")
        {
            CreateSundaySchoolTeachersTable();
            // The duplicate check uses its own connection. If a duplicate still reaches the
            // INSERT, uk_class_person rejects it and the catch returns -1.
            if (IsPersonTeacherForClass(classId, personId))
            {
                OwnedDialog.ShowMessage("This person is already assigned as a teacher for this class.",
                    "Duplicate Assignment", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }

            // -1 means both "duplicate" and "no connection"; only the duplicate case shows a
            // warning.
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return -1;

            int assignmentId = -1;
            try
            {
                string query = @"
                    INSERT INTO sunday_school_teachers (
                        class_id, person_id, role, assigned_date
                    ) VALUES (
                        @classId, @personId, @role, CURRENT_TIMESTAMP
                    );";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@classId", classId);
                    cmd.Parameters.AddWithValue("@personId", personId);
                    // A null role is stored as an empty string, matching the column default.
                    cmd.Parameters.AddWithValue("@role", role ?? "");

                    cmd.ExecuteNonQuery();
                    // LastInsertedId is the 64-bit AUTO_INCREMENT value of the new row, narrowed
                    // to int here.
                    assignmentId = (int)cmd.LastInsertedId;
                }

                PrineZoMain.Instance.PromptForResponse("Database Response",
                    "Teacher assigned to class successfully.",
                    "Continue");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error assigning teacher to class", ex);
                OwnedDialog.ShowMessage($"Error assigning teacher to class: {ex.Message}",
                    "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return assignmentId;
        }

        // Remove teacher from class
        public bool RemoveTeacherFromClass(int classId, int personId)
        {
            CreateSundaySchoolTeachersTable();

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return false;

            try
            {
                string query = @"
                    DELETE FROM sunday_school_teachers 
                    WHERE class_id = @classId AND person_id = @personId;";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@classId", classId);
                    cmd.Parameters.AddWithValue("@personId", personId);
                    // The affected-row count is ignored, so removing a pair that was never
                    // assigned still reports success and returns true.
                    cmd.ExecuteNonQuery();
                }

                PrineZoMain.Instance.PromptForResponse("Database Response",
                    "Teacher removed from class successfully.",
                    "Continue");
                // Returning inside try still runs the finally block, which disconnects.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error removing teacher from class", ex);
                OwnedDialog.ShowMessage($"Error removing teacher from class: {ex.Message}",
                    "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // Get teachers for a specific class
        public List<(PeopleDatabase.Person person, string role)> GetTeachersForClass(int classId)
        {
            // The list is returned empty on a connection failure and holds rows read so far on an
            // error.
            var teachers = new List<(PeopleDatabase.Person, string)>();
            CreateSundaySchoolTeachersTable();

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return teachers;

            try
            {
                // The INNER JOIN leaves out assignments without a matching people row. Rows are
                // sorted by last name, then first name, and the Person fields are read from the p
                // columns rather than sst.person_id.
                string query = @"
                    SELECT sst.person_id, sst.role,
                           p.PersonId, p.FirstName, p.LastName, p.PreferredName, p.Gender, p.MaritalStatus,
                           p.BirthDate, p.BirthDateIncludeInCalendar, p.Email, p.CellPhone, p.Portrait,
                           p.FamilyRole, p.CreatedAt, p.UpdatedAt
                    FROM sunday_school_teachers sst
                    INNER JOIN people p ON sst.person_id = p.PersonId
                    WHERE sst.class_id = @classId
                    ORDER BY p.LastName, p.FirstName;";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@classId", classId);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // FirstName, LastName, BirthDateIncludeInCalendar and CreatedAt are
                            // read without null checks. A NULL in any of them throws, lands in the
                            // catch, and the method returns only the teachers read before that
                            // row.
                            PeopleDatabase.Person person = new PeopleDatabase.Person
                            {
                                PersonId = reader.GetInt32("PersonId"),
                                FirstName = reader.GetString("FirstName"),
                                LastName = reader.GetString("LastName"),
                                PreferredName = reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? null : reader.GetString("PreferredName"),
                                Gender = reader.IsDBNull(reader.GetOrdinal("Gender")) ? null : reader.GetString("Gender"),
                                MaritalStatus = reader.IsDBNull(reader.GetOrdinal("MaritalStatus")) ? null : reader.GetString("MaritalStatus"),
                                BirthDate = reader.IsDBNull(reader.GetOrdinal("BirthDate")) ? null : reader.GetDateTime("BirthDate"),
                                BirthDateIncludeInCalendar = reader.GetBoolean("BirthDateIncludeInCalendar"),
                                Email = reader.IsDBNull(reader.GetOrdinal("Email")) ? null : reader.GetString("Email"),
                                CellPhone = reader.IsDBNull(reader.GetOrdinal("CellPhone")) ? null : reader.GetString("CellPhone"),
                                Portrait = reader.IsDBNull(reader.GetOrdinal("Portrait")) ? null : (byte[])reader["Portrait"],
                                FamilyRole = reader.IsDBNull(reader.GetOrdinal("FamilyRole")) ? null : reader.GetString("FamilyRole"),
                                CreatedAt = reader.GetDateTime("CreatedAt"),
                                UpdatedAt = reader.IsDBNull(reader.GetOrdinal("UpdatedAt")) ? null : reader.GetDateTime("UpdatedAt")
                            };

                            // A NULL role becomes an empty string, so callers always get a
                            // non-null role.
                            string role = reader.IsDBNull(reader.GetOrdinal("role")) ? "" : reader.GetString("role");
                            teachers.Add((person, role));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving teachers for class", ex);
                OwnedDialog.ShowMessage($"Error retrieving teachers for class: {ex.Message}",
                    "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return teachers;
        }

        // Get classes taught by a person
        public List<SundaySchoolClassesDatabase.SundaySchoolClass> GetClassesTaughtByPerson(int personId)
        {
            var classes = new List<SundaySchoolClassesDatabase.SundaySchoolClass>();
            // Only the classes table is ensured here; if sunday_school_teachers is missing, the
            // JOIN fails into the catch and an empty list comes back.
            CreateSundaySchoolClassesTable();

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return classes;

            try
            {
                // Classes are found through assignment rows, not the class's own teacher_ids text,
                // which is copied through unchanged. The unique key keeps each class to one row
                // per person.
                string query = @"
                    SELECT ssc.id, ssc.class_name, ssc.building_name, ssc.room_number,
                           ssc.teacher_ids, ssc.children_ids, ssc.creation_date
                    FROM sunday_school_classes ssc
                    INNER JOIN sunday_school_teachers sst ON ssc.id = sst.class_id
                    WHERE sst.person_id = @personId
                    ORDER BY ssc.class_name;";

                using (MySqlCommand cmd = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@personId", personId);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // NULL teacher_ids and children_ids become empty strings, while a NULL
                            // building or room stays null.
                            SundaySchoolClassesDatabase.SundaySchoolClass cls = new SundaySchoolClassesDatabase.SundaySchoolClass
                            {
                                ID = reader.GetInt32("id"),
                                ClassName = reader.GetString("class_name"),
                                BuildingName = reader.IsDBNull(reader.GetOrdinal("building_name")) ? null : reader.GetString("building_name"),
                                RoomNumber = reader.IsDBNull(reader.GetOrdinal("room_number")) ? null : reader.GetString("room_number"),
                                TeacherPersonIds = reader.IsDBNull(reader.GetOrdinal("teacher_ids")) ? "" : reader.GetString("teacher_ids"),
                                ChildrenIds = reader.IsDBNull(reader.GetOrdinal("children_ids")) ? "" : reader.GetString("children_ids"),
                                CreationDate = reader.GetDateTime("creation_date")
                            };
                            classes.Add(cls);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving classes taught by person", ex);
                OwnedDialog.ShowMessage($"Error retrieving classes taught by person: {ex.Message}",
                    "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            // Returns an empty list on a connection failure, or the classes read before an error.
            return classes;
        }
    }
}
