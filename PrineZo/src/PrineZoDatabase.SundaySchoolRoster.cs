/*
 * Reads and writes the Sunday School roster in MySQL: it sets up the tables the roster needs,
 * looks up rooms, people and families for pickers, and keeps teachers, enrollments and attendance.
 * Nearly every public method follows the same sequence: reject bad arguments, call
 * CreateSundaySchoolRosterTables, open the shared MelronorConnection, run one parameterized
 * command, and disconnect in a finally block. Failures are logged and, in all but one method,
 * shown in an error dialog. Callers then get an empty or partly filled list, or false, instead of
 * an exception. The _sundaySchoolRosterReady flag makes table setup run its SQL until one call
 * succeeds, and later calls skip it.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Maps the current reader row to a member pick by column name, so any query passed in must
        /// select PersonId, FirstName, LastName, PreferredName, BirthDate and CellPhone under
        /// exactly those names.
        /// </summary>
        private static SundaySchoolMemberPick ReadMemberPick(MySqlDataReader reader)
        {
            // NULL text columns become empty strings so callers never see null names or phones;
            // only BirthDate stays nullable, because there is no neutral date to substitute.
            return new SundaySchoolMemberPick
            {
                PersonId = reader.GetInt32("PersonId"),
                FirstName = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName"),
                LastName = reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName"),
                PreferredName = reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? string.Empty : reader.GetString("PreferredName"),
                BirthDate = reader.IsDBNull(reader.GetOrdinal("BirthDate")) ? null : reader.GetDateTime("BirthDate"),
                CellPhone = reader.IsDBNull(reader.GetOrdinal("CellPhone")) ? string.Empty : reader.GetString("CellPhone")
            };
        }

        /// <summary>
        /// Makes sure every table the roster queries depend on exists. Every method below calls it
        /// before connecting, because it opens and closes the connection itself.
        /// </summary>
        public void CreateSundaySchoolRosterTables()
        {
            // Once a call has created the three roster tables, later calls return here without
            // touching the database.
            if (_sundaySchoolRosterReady)
            {
                return;
            }

            // This call sits outside the try block, so an exception it throws is not turned into a
            // dialog here and goes to the caller.
            EnsureSundaySchoolClassesTable();
            try
            {
                // Families, people and teachers tables are set up through their own database
                // classes before the connection is opened for the roster tables. A failure in any
                // of them stops setup before the flag is set.
                FamilyDatabase.Instance.CreateFamiliesTableWithoutHeadFk();
                PeopleDatabase.Instance.CreatePeopleTable();
                new SundaySchoolTeachersDatabase().CreateSundaySchoolTeachersTable();
            }
            catch (Exception ex)
            {
                // The error is both written to the log file and shown to the user. The early
                // return leaves _sundaySchoolRosterReady false, so the next roster call tries the
                // whole setup again.
                SimpleFileLogger.LogError("Sunday School roster setup skipped", ex);
                OwnedDialog.ShowMessage("Sunday School roster setup skipped: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // If the connection cannot be opened, the method returns with the flag still false,
            // and setup is retried on the next call.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            // The enrollment, session and attendance tables are created in that order on the one
            // open connection. Each command is disposed before the next one is built.
            try
            {
                using (MySqlCommand command = new MySqlCommand(SundaySchoolEnrollmentCreateSql, MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                using (MySqlCommand command = new MySqlCommand(SundaySchoolSessionCreateSql, MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                using (MySqlCommand command = new MySqlCommand(SundaySchoolAttendanceCreateSql, MelronorConnection))
                {
                    TryEnsureTable(command);
                }

                // The flag is set only after all three commands have run without throwing. A
                // failure partway through leaves it false, and the whole sequence runs again next
                // time.
                _sundaySchoolRosterReady = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School roster setup skipped", ex);
                OwnedDialog.ShowMessage("Sunday School roster setup skipped: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Disconnecting in finally closes the connection on both success and failure, so
                // callers that connect right after this method starts from a closed connection.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Lists active rooms for a room picker, sorted by facility name and then room name. It
        /// relies on the facilities tables rather than the roster tables, so it does not call
        /// CreateSundaySchoolRosterTables.
        /// </summary>
        public List<SundaySchoolRoomPick> ListActiveSundaySchoolRooms()
        {
            List<SundaySchoolRoomPick> rooms = new List<SundaySchoolRoomPick>();
            try
            {
                // Both facilities tables are ensured first. If either step throws, the user sees
                // the error and gets an empty list without a query being run.
                FacilitiesDatabase facilitiesDatabase = new FacilitiesDatabase();
                facilitiesDatabase.CreateFacilitiesTable();
                facilitiesDatabase.CreateFacilityRoomsTable();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School rooms could not be loaded", ex);
                OwnedDialog.ShowMessage("Sunday School rooms could not be loaded: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return rooms;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return rooms;
            }

            try
            {
                // The inner join drops any room whose facility_id has no matching facility row,
                // and is_active = 1 filters out inactive rooms.
                const string sql = @"
                    SELECT r.room_id, r.room_name, r.room_number, f.facility_name
                    FROM facilities_rooms r
                    INNER JOIN facilities f ON f.facility_id = r.facility_id
                    WHERE r.is_active = 1
                    ORDER BY f.facility_name, r.room_name;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                // Each row becomes one pick. A NULL room name, number or facility name becomes an
                // empty string, while room_id is read directly as an int.
                while (reader.Read())
                {
                    rooms.Add(new SundaySchoolRoomPick
                    {
                        RoomId = reader.GetInt32("room_id"),
                        RoomName = reader.IsDBNull(reader.GetOrdinal("room_name")) ? string.Empty : reader.GetString("room_name"),
                        RoomNumber = reader.IsDBNull(reader.GetOrdinal("room_number")) ? string.Empty : reader.GetString("room_number"),
                        FacilityName = reader.IsDBNull(reader.GetOrdinal("facility_name")) ? string.Empty : reader.GetString("facility_name")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School rooms could not be loaded", ex);
                OwnedDialog.ShowMessage("Sunday School rooms could not be loaded: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return rooms;
        }

        /// <summary>
        /// Finds people whose first, last or preferred name contains the search term, for use in a
        /// person picker.
        /// </summary>
        public List<SundaySchoolPersonPick> SearchSundaySchoolPeople(string term)
        {
            List<SundaySchoolPersonPick> people = new List<SundaySchoolPersonPick>();
            // A null, empty or whitespace-only term returns an empty list at once, without setting
            // up tables or connecting.
            if (string.IsNullOrWhiteSpace(term))
            {
                return people;
            }

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return people;
            }

            try
            {
                // The same parameter is matched against three name columns. Results are sorted by
                // last name, then first name, and capped at 40 rows, so a broad term such as one
                // letter returns only the first 40 in that order.
                const string sql = @"
                    SELECT PersonId, FamilyId, FirstName, LastName, PreferredName, BirthDate, CellPhone
                    FROM people
                    WHERE FirstName LIKE @term OR LastName LIKE @term OR PreferredName LIKE @term
                    ORDER BY LastName, FirstName
                    LIMIT 40;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                // The term is trimmed and wrapped in % on both sides for a contains match. For
                // example, " ann " becomes "%ann%", which matches names such as Anna or Joanne.
                command.Parameters.AddWithValue("@term", "%" + term.Trim() + "%");
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // ReadSundaySchoolPerson reads the columns this query selects, including
                    // FamilyId, which the member query below does not select.
                    people.Add(ReadSundaySchoolPerson(reader));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School people search failed", ex);
                OwnedDialog.ShowMessage("Sunday School people search failed: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return people;
        }

        /// <summary>
        /// Finds families whose name contains the term. It uses the same empty-term guard,
        /// trimming, % wrapping and 40-row cap as the people search.
        /// </summary>
        public List<SundaySchoolFamilyPick> SearchSundaySchoolFamilies(string term)
        {
            List<SundaySchoolFamilyPick> families = new List<SundaySchoolFamilyPick>();
            if (string.IsNullOrWhiteSpace(term))
            {
                return families;
            }

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return families;
            }

            try
            {
                const string sql = @"
                    SELECT FamilyId, FamilyName
                    FROM families
                    WHERE FamilyName LIKE @term
                    ORDER BY FamilyName
                    LIMIT 40;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                // Example: "smi" becomes "%smi%", which matches family names such as Smith or
                // Goldsmith.
                command.Parameters.AddWithValue("@term", "%" + term.Trim() + "%");
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Each row becomes one pick. A NULL FamilyName becomes an empty string.
                    families.Add(new SundaySchoolFamilyPick
                    {
                        FamilyId = reader.GetInt32("FamilyId"),
                        FamilyName = reader.IsDBNull(reader.GetOrdinal("FamilyName")) ? string.Empty : reader.GetString("FamilyName")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School family search failed", ex);
                OwnedDialog.ShowMessage("Sunday School family search failed: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return families;
        }

        /// <summary>Everyone in a family.</summary>
        public List<SundaySchoolPersonPick> ListSundaySchoolFamilyMembers(int familyId)
        {
            // Returns every person whose FamilyId matches, sorted by last name and then first
            // name, with no row limit.
            List<SundaySchoolPersonPick> members = new List<SundaySchoolPersonPick>();
            // Ids of zero or less cannot match a stored family, so they return an empty list
            // without any database work.
            if (familyId <= 0)
            {
                return members;
            }

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return members;
            }

            try
            {
                const string sql = @"
                    SELECT PersonId, FamilyId, FirstName, LastName, PreferredName, BirthDate, CellPhone
                    FROM people
                    WHERE FamilyId = @familyId
                    ORDER BY LastName, FirstName;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                // The family id is passed as a parameter, and the rows are read through the same
                // ReadSundaySchoolPerson mapping as the people search.
                command.Parameters.AddWithValue("@familyId", familyId);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    members.Add(ReadSundaySchoolPerson(reader));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School family members could not be loaded", ex);
                OwnedDialog.ShowMessage("Sunday School family members could not be loaded: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return members;
        }

        /// <summary>People teaching a class (rows in sunday_school_teachers).</summary>
        public List<SundaySchoolTeacherPick> ListSundaySchoolTeachers(int classId)
        {
            // Returns one entry per teacher row for the class, sorted by last name and then first
            // name, with the role read from sunday_school_teachers.
            List<SundaySchoolTeacherPick> teachers = new List<SundaySchoolTeacherPick>();
            // A class id of zero or less returns an empty list without connecting.
            if (classId <= 0)
            {
                return teachers;
            }

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return teachers;
            }

            try
            {
                // The inner join with people drops any teacher row whose person_id has no matching
                // person.
                const string sql = @"
                    SELECT p.PersonId, p.FirstName, p.LastName, p.CellPhone, sst.role
                    FROM sunday_school_teachers sst
                    INNER JOIN people p ON p.PersonId = sst.person_id
                    WHERE sst.class_id = @classId
                    ORDER BY p.LastName, p.FirstName;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@classId", classId);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // NULL names, phone or role become empty strings, so the list never holds null
                    // text.
                    teachers.Add(new SundaySchoolTeacherPick
                    {
                        PersonId = reader.GetInt32("PersonId"),
                        FirstName = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName"),
                        LastName = reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName"),
                        CellPhone = reader.IsDBNull(reader.GetOrdinal("CellPhone")) ? string.Empty : reader.GetString("CellPhone"),
                        Role = reader.IsDBNull(reader.GetOrdinal("role")) ? string.Empty : reader.GetString("role")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School teachers could not be loaded", ex);
                OwnedDialog.ShowMessage("Sunday School teachers could not be loaded: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return teachers;
        }

        /// <summary>All Sunday School teachers across every class. A person teaching more than one class appears once.</summary>
        public List<SundaySchoolTeacherPick> ListAllSundaySchoolTeachers()
        {
            // Runs one query over all teacher rows and removes duplicates in memory rather than in
            // SQL.
            List<SundaySchoolTeacherPick> teachers = new List<SundaySchoolTeacherPick>();

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return teachers;
            }

            try
            {
                // Sorting by role after the names decides which row survives for a person who
                // teaches more than one class. For someone listed as both Assistant and Lead, the
                // Assistant row comes first and is the one kept.
                const string sql = @"
                    SELECT p.PersonId, p.FirstName, p.LastName, p.CellPhone, sst.role
                    FROM sunday_school_teachers sst
                    INNER JOIN people p ON p.PersonId = sst.person_id
                    ORDER BY p.LastName, p.FirstName, sst.role;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();

                // HashSet.Add returns false for an id it already holds, which is what the check
                // below relies on.
                var seenPeople = new HashSet<int>();
                while (reader.Read())
                {
                    // A person can teach more than one class, so the query can return them twice. Keep the first and show each teacher once.
                    int personId = reader.GetInt32("PersonId");
                    // Rows for the same person arrive next to each other because of the ORDER BY.
                    // Each row after the first is skipped, so its role is never seen.
                    if (!seenPeople.Add(personId))
                    {
                        continue;
                    }

                    teachers.Add(new SundaySchoolTeacherPick
                    {
                        PersonId = personId,
                        FirstName = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName"),
                        LastName = reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName"),
                        CellPhone = reader.IsDBNull(reader.GetOrdinal("CellPhone")) ? string.Empty : reader.GetString("CellPhone"),
                        Role = reader.IsDBNull(reader.GetOrdinal("role")) ? string.Empty : reader.GetString("role")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School teachers could not be loaded", ex);
                OwnedDialog.ShowMessage("Sunday School teachers could not be loaded: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return teachers;
        }

        /// <summary>Adds a person as Lead or Assistant for a class, or updates their role if already assigned.</summary>
        public bool SetSundaySchoolTeacher(int classId, int personId, string role)
        {
            // Ids of zero or less are rejected before any database work, and the method returns
            // false.
            if (classId <= 0 || personId <= 0)
            {
                return false;
            }

            // Anything that isn't explicitly an Assistant counts as the Lead.
            string normalizedRole = string.Equals(role, "Assistant", StringComparison.OrdinalIgnoreCase) ? "Assistant" : "Lead";

            // Examples of the role rule: "assistant" or "ASSISTANT" is saved as "Assistant", while
            // "Co-teacher", an empty string or null is saved as "Lead".
            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // When the insert hits an existing unique key, only role is updated, so
                // assigned_date keeps the time the person was first assigned.
                const string sql = @"
                    INSERT INTO sunday_school_teachers (class_id, person_id, role, assigned_date)
                    VALUES (@classId, @personId, @role, CURRENT_TIMESTAMP)
                    ON DUPLICATE KEY UPDATE role = @role;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@classId", classId);
                command.Parameters.AddWithValue("@personId", personId);
                command.Parameters.AddWithValue("@role", normalizedRole);
                command.ExecuteNonQuery();
                // True means the statement ran without error. It does not say whether a row was
                // inserted or updated.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School teacher could not be saved", ex);
                OwnedDialog.ShowMessage("Sunday School teacher could not be saved: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Deletes the teacher row for this class and person. The same id guard applies and returns
        /// false.
        /// </summary>
        public bool RemoveSundaySchoolTeacher(int classId, int personId)
        {
            if (classId <= 0 || personId <= 0)
            {
                return false;
            }

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Both class_id and person_id must match, so the person's rows for other classes
                // are left alone.
                const string sql = "DELETE FROM sunday_school_teachers WHERE class_id = @classId AND person_id = @personId;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@classId", classId);
                command.Parameters.AddWithValue("@personId", personId);
                command.ExecuteNonQuery();
                // True is returned even when no row matched and nothing was deleted.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School teacher could not be removed", ex);
                OwnedDialog.ShowMessage("Sunday School teacher could not be removed: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Enrolls a person in a class, or reactivates an existing enrollment.
        /// </summary>
        public bool EnrollSundaySchoolPerson(int classId, int personId)
        {
            if (classId <= 0 || personId <= 0)
            {
                return false;
            }

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // A new row starts Active with today's date. When the insert hits an existing
                // unique key, the row is set back to Active and ended_on is cleared, while
                // enrolled_on keeps its original date.
                const string sql = @"
                    INSERT INTO sunday_school_enrollment (class_id, person_id, status, enrolled_on, ended_on)
                    VALUES (@classId, @personId, 'Active', CURDATE(), NULL)
                    ON DUPLICATE KEY UPDATE status = 'Active', ended_on = NULL;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@classId", classId);
                command.Parameters.AddWithValue("@personId", personId);
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School enrollment could not be saved", ex);
                OwnedDialog.ShowMessage("Sunday School enrollment could not be saved: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Ends an enrollment by marking it Inactive and stamping today's date, without deleting
        /// the row.
        /// </summary>
        public bool EndSundaySchoolEnrollment(int classId, int personId)
        {
            if (classId <= 0 || personId <= 0)
            {
                return false;
            }

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // The status = 'Active' condition means ending an enrollment that is already
                // inactive, or missing, changes nothing. The ended_on date from the first end is
                // kept.
                const string sql = @"
                    UPDATE sunday_school_enrollment
                    SET status = 'Inactive', ended_on = CURDATE()
                    WHERE class_id = @classId AND person_id = @personId AND status = 'Active';";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@classId", classId);
                command.Parameters.AddWithValue("@personId", personId);
                command.ExecuteNonQuery();
                // True is returned whether or not any row was updated.
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School enrollment could not be ended", ex);
                OwnedDialog.ShowMessage("Sunday School enrollment could not be ended: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns people with an Active enrollment in the class, sorted by last name and then
        /// first name.
        /// </summary>
        public List<SundaySchoolMemberPick> ListActiveSundaySchoolMembers(int classId)
        {
            List<SundaySchoolMemberPick> members = new List<SundaySchoolMemberPick>();
            if (classId <= 0)
            {
                return members;
            }

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return members;
            }

            try
            {
                // Unlike the person searches, this query selects Email but not FamilyId, so it is
                // mapped inline below rather than through a shared reader method.
                const string sql = @"
                    SELECT p.PersonId, p.FirstName, p.LastName, p.PreferredName, p.BirthDate, p.CellPhone, p.Email
                    FROM sunday_school_enrollment e
                    INNER JOIN people p ON p.PersonId = e.person_id
                    WHERE e.class_id = @classId AND e.status = 'Active'
                    ORDER BY p.LastName, p.FirstName;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@classId", classId);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // NULL text columns become empty strings, and a NULL BirthDate stays null.
                    members.Add(new SundaySchoolMemberPick
                    {
                        PersonId = reader.GetInt32("PersonId"),
                        FirstName = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName"),
                        LastName = reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName"),
                        PreferredName = reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? string.Empty : reader.GetString("PreferredName"),
                        BirthDate = reader.IsDBNull(reader.GetOrdinal("BirthDate")) ? null : reader.GetDateTime("BirthDate"),
                        CellPhone = reader.IsDBNull(reader.GetOrdinal("CellPhone")) ? string.Empty : reader.GetString("CellPhone"),
                        Email = reader.IsDBNull(reader.GetOrdinal("Email")) ? string.Empty : reader.GetString("Email")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School members could not be loaded", ex);
                OwnedDialog.ShowMessage("Sunday School members could not be loaded: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return members;
        }

        /// <summary>
        /// For a batch of person ids, returns each person's active class ids, keyed by person id. A
        /// person with no active enrollment gets no key at all.
        /// </summary>
        public Dictionary<int, HashSet<int>> ListActiveSundaySchoolClassIds(IEnumerable<int> personIds)
        {
            Dictionary<int, HashSet<int>> result = new Dictionary<int, HashSet<int>>();
            // Input ids are collected in first-seen order, keeping only positive values and
            // dropping repeats. For example, [5, 0, 5, 9] becomes [5, 9].
            List<int> ids = new List<int>();
            if (personIds != null)
            {
                foreach (int id in personIds)
                {
                    if (id > 0 && !ids.Contains(id))
                    {
                        ids.Add(id);
                    }
                }
            }

            // A null input, or one with no positive ids, returns an empty dictionary without
            // connecting, so an empty IN () list is never built.
            if (ids.Count == 0)
            {
                return result;
            }

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return result;
            }

            try
            {
                // One named parameter is made per id, so the id values never appear in the SQL
                // text itself.
                string[] parameterNames = new string[ids.Count];
                for (int i = 0; i < ids.Count; i++)
                {
                    parameterNames[i] = "@person" + i;
                }

                // For [5, 9], the statement ends in "person_id IN (@person0, @person1)", and 5 and
                // 9 are bound to those names below.
                string sql = "SELECT person_id, class_id FROM sunday_school_enrollment WHERE status = 'Active' AND person_id IN ("
                    + string.Join(", ", parameterNames) + ");";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                for (int i = 0; i < ids.Count; i++)
                {
                    command.Parameters.AddWithValue(parameterNames[i], ids[i]);
                }

                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    int personId = reader.GetInt32("person_id");
                    int classId = reader.GetInt32("class_id");
                    // Rows whose person or class id is zero or less are skipped, so they never
                    // appear in the result.
                    if (personId <= 0 || classId <= 0)
                    {
                        continue;
                    }

                    // The first row for a person creates that person's set. The HashSet means a
                    // class that appears twice for the same person is stored once.
                    if (!result.TryGetValue(personId, out HashSet<int> classIds))
                    {
                        classIds = new HashSet<int>();
                        result.Add(personId, classIds);
                    }

                    classIds.Add(classId);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this one only logs the error and shows no dialog. The
                // caller gets whatever pairs were read before the failure, possibly none.
                SimpleFileLogger.LogError("Sunday School enrollment could not be read for class suggestions", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return result;
        }

        /// <summary>
        /// Returns the attendance rows for the class's session on the given calendar day.
        /// </summary>
        public List<SundaySchoolAttendancePick> ListSundaySchoolAttendance(int classId, DateTime sessionDate)
        {
            List<SundaySchoolAttendancePick> entries = new List<SundaySchoolAttendancePick>();
            // A class id of zero or less returns an empty list without connecting.
            if (classId <= 0)
            {
                return entries;
            }

            CreateSundaySchoolRosterTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return entries;
            }

            try
            {
                // Attendance is found through the session table: only sessions of this class held
                // on this date are joined, and their attendance rows are returned.
                const string sql = @"
                    SELECT a.person_id, a.present, a.is_visitor
                    FROM sunday_school_attendance a
                    INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                    WHERE s.class_id = @classId AND s.session_date = @sessionDate;";
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@classId", classId);
                // Only the date part is sent, so a sessionDate carrying a time such as 10:30 still
                // matches a session stored for that day.
                command.Parameters.AddWithValue("@sessionDate", sessionDate.Date);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Ordinals are looked up once per row and reused for both the NULL check and
                    // the read.
                    int presentOrdinal = reader.GetOrdinal("present");
                    int visitorOrdinal = reader.GetOrdinal("is_visitor");
                    // Present and IsVisitor are true only when the column is non-NULL and
                    // non-zero. A NULL value reads as false.
                    entries.Add(new SundaySchoolAttendancePick
                    {
                        PersonId = reader.GetInt32("person_id"),
                        Present = !reader.IsDBNull(presentOrdinal) && reader.GetInt32(presentOrdinal) != 0,
                        IsVisitor = !reader.IsDBNull(visitorOrdinal) && reader.GetInt32(visitorOrdinal) != 0
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sunday School attendance could not be loaded", ex);
                OwnedDialog.ShowMessage("Sunday School attendance could not be loaded: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return entries;
        }
    }
}
