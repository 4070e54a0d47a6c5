/*
 * Stores and reads Sunday School attendance, creates several MySQL tables, runs the startup schema
 * steps for other areas, manages rows in the teachers table, and converts images to and from JPEG
 * bytes. Each database method ensures its tables first, then opens the shared MelronorConnection
 * through ConnectToMySqlDatabase, runs its commands, and disconnects in every path it can reach
 * after connecting. The table-ensuring calls always come before that connect step, because a
 * create method such as CreateEventsTable opens and closes the connection itself. Failures are
 * logged through SimpleFileLogger and, in most methods, also shown in a dialog; callers then get
 * false, 0, an empty list or an empty object. The portrait helpers reuse the JPEG converters and
 * pass the bytes to PeopleDatabase for reading and writing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using MySqlConnector;
using LorleVel.HostedDb;

namespace PrineZo;

public partial class PrineZoDatabase
{
    #region Sunday School Attendance

    /// <summary>Replaces the session attendance with these picks.</summary>
    public bool SaveSundaySchoolAttendance(int classId, DateTime sessionDate, IReadOnlyList<SundaySchoolAttendancePick> marks)
    {
        // A non-positive class id or a null list returns false before any database work. An empty
        // list still creates or finds the session row and commits it.
        if (classId <= 0 || marks == null) return false;
        // Ensured before this method connects, so the session and attendance tables exist when the
        // first insert runs.
        CreateSundaySchoolRosterTables();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
        // Declared outside the try so that the catch can roll back and the finally can dispose
        // whatever was started.
        MySqlTransaction transaction = null;
        // Set only after the commit, so the headcount refresh below runs only for saves that
        // reached the database.
        var ok = false;
        try
        {
            // The session row and every attendance row share one transaction, so a failure on any
            // mark also undoes a session row created by this call.
            transaction = MelronorConnection.BeginTransaction();
            int sessionId;
            // When the insert hits a duplicate key, LAST_INSERT_ID(session_id) makes MySQL report
            // the existing row's id as the last insert id. LastInsertedId therefore yields the
            // session id whether the row was created or already there.
            using (var command = new MySqlCommand("INSERT INTO sunday_school_sessions (class_id, session_date)\r\n                      VALUES (@classId, @sessionDate)\r\n                      ON DUPLICATE KEY UPDATE session_id = LAST_INSERT_ID(session_id);", MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@classId", classId);
                // Only the date part is sent, so calls on the same day with different times of day
                // pass the same value.
                command.Parameters.AddWithValue("@sessionDate", sessionDate.Date);
                command.ExecuteNonQuery();
                sessionId = (int)command.LastInsertedId;
            }
            // Fallback for a last insert id of zero: the session is looked up by class and date
            // inside the same transaction. If no row is found, sessionId keeps its earlier value.
            if (sessionId <= 0)
            {
                using var find = new MySqlCommand("SELECT session_id FROM sunday_school_sessions WHERE class_id = @classId AND session_date = @sessionDate;", MelronorConnection, transaction);
                find.Parameters.AddWithValue("@classId", classId);
                find.Parameters.AddWithValue("@sessionDate", sessionDate.Date);
                // Scoped to this if block, so the reader is closed before the attendance inserts
                // use the connection.
                using var reader = find.ExecuteReader();
                if (reader.Read() && !reader.IsDBNull(0)) sessionId = reader.GetInt32(0);
            }
            // Each pick becomes one upsert. The duplicate-key clause turns a resave of the same
            // session and person into an update of present and is_visitor instead of an error.
            foreach (SundaySchoolAttendancePick mark in marks)
            {
                // Picks with a non-positive person id are skipped without notice, and the save can
                // still succeed.
                if (mark.PersonId <= 0) continue;
                CloseActiveReader(MelronorConnection);
                using var save = new MySqlCommand(@"
                    INSERT INTO sunday_school_attendance (session_id, person_id, present, is_visitor)
                    VALUES (@sessionId, @personId, @present, @visitor)
                    ON DUPLICATE KEY UPDATE present = @present, is_visitor = @visitor;", MelronorConnection, transaction);
                save.Parameters.AddWithValue("@sessionId", sessionId);
                save.Parameters.AddWithValue("@personId", mark.PersonId);
                // Flags are stored as 1 or 0. The readers below treat any non-zero present value
                // as attended.
                save.Parameters.AddWithValue("@present", mark.Present ? 1 : 0);
                save.Parameters.AddWithValue("@visitor", mark.IsVisitor ? 1 : 0);
                save.ExecuteNonQuery();
            }
            transaction.Commit();
            ok = true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School attendance could not be saved", ex);
            // The rollback has its own try, so a second failure here cannot replace the original
            // error shown in the dialog below.
            try { transaction?.Rollback(); } catch (Exception) { }
            OwnedDialog.ShowMessage("Sunday School attendance could not be saved: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            // Runs on both the success and failure paths, after the commit or rollback.
            transaction?.Dispose();
            DisconnectFromMySqlDatabase();
        }
        // Requested only after a commit and after the disconnect has run.
        if (ok)
            StageHeadcount.RequestUpdate();
        return ok;
    }

    /// <summary>Picks a roster person from an open reader.</summary>
    private static SundaySchoolPersonPick ReadSundaySchoolPerson(MySqlDataReader reader)
    {
        // Columns are read by name, so a query feeding this must return exactly these column
        // names. PersonId has no null check, while null family ids become 0, null text becomes
        // empty, and a null birth date stays null.
        return new SundaySchoolPersonPick
        {
            PersonId = reader.GetInt32("PersonId"),
            FamilyId = reader.IsDBNull(reader.GetOrdinal("FamilyId")) ? 0 : reader.GetInt32("FamilyId"),
            FirstName = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName"),
            LastName = reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName"),
            PreferredName = reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? string.Empty : reader.GetString("PreferredName"),
            BirthDate = reader.IsDBNull(reader.GetOrdinal("BirthDate")) ? null : reader.GetDateTime("BirthDate"),
            CellPhone = reader.IsDBNull(reader.GetOrdinal("CellPhone")) ? string.Empty : reader.GetString("CellPhone")
        };
    }

    /// <summary>Counts sessions where the person was marked present, within the class.</summary>
    public int CountPresentSundaySchoolAttendance(int personId, int classId)
    {
        // Invalid ids return 0, the same value a failed query returns. The dialog is what tells a
        // failure apart from a person with no attendance.
        if (personId <= 0 || classId <= 0) return 0;
        CreateSundaySchoolRosterTables();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
        try
        {
            // Joins each attendance row to its session so that the class filter applies. Example:
            // present in 3 of the class's sessions and absent in 2 gives 3.
            const string commandText = @"
                    SELECT COUNT(*)
                    FROM sunday_school_attendance a
                    INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                    WHERE s.class_id = @classId AND a.person_id = @personId AND a.present <> 0;";
            using var command = new MySqlCommand(commandText, MelronorConnection);
            command.Parameters.AddWithValue("@classId", classId);
            command.Parameters.AddWithValue("@personId", personId);
            var count = 0;
            using (var reader = command.ExecuteReader())
            {
                // COUNT(*) comes back as a 64-bit integer, so the value is converted instead of
                // being read with GetInt32.
                if (reader.Read() && !reader.IsDBNull(0)) count = Convert.ToInt32(reader.GetValue(0));
            }
            CloseActiveReader(MelronorConnection);
            return count;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School attendance could not be counted", ex);
            OwnedDialog.ShowMessage("Sunday School attendance could not be counted: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 0;
        }
        finally
        {
            // Also runs on the error path, where the reader's using block may have been left by an
            // exception.
            CloseActiveReader(MelronorConnection);
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>All person rows marked present, grouped by class, most attended first.</summary>
    public List<SundaySchoolClassAttendance> ListPresentSundaySchoolAttendance(int personId)
    {
        // Returned empty for an invalid id, a failed connection or a query error.
        var results = new List<SundaySchoolClassAttendance>();
        if (personId <= 0) return results;
        CreateSundaySchoolRosterTables();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return results;
        try
        {
            // Present rows are grouped by class and sorted by count, with class id breaking ties.
            // Example: class 4 with 5, class 2 with 5 and class 7 with 1 come back in the order 2,
            // 4, 7.
            const string commandText = @"
                    SELECT s.class_id, COUNT(*) AS present_count
                    FROM sunday_school_attendance a
                    INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                    WHERE a.person_id = @personId AND a.present <> 0
                    GROUP BY s.class_id
                    ORDER BY present_count DESC, s.class_id;";
            using (var command = new MySqlCommand(commandText, MelronorConnection))
            {
                command.Parameters.AddWithValue("@personId", personId);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    results.Add(new SundaySchoolClassAttendance
                    {
                        ClassId = reader.GetInt32("class_id"),
                        PresentCount = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("present_count")))
                    });
                }
            }
            CloseActiveReader(MelronorConnection);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School attendance could not be loaded", ex);
            OwnedDialog.ShowMessage("Sunday School attendance could not be loaded: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            CloseActiveReader(MelronorConnection);
            DisconnectFromMySqlDatabase();
        }
        return results;
    }

    /// <summary>People who have met the present-count threshold for one class.</summary>
    public List<SundaySchoolRegular> ListSundaySchoolRegulars(int classId, int minimumPresent)
    {
        var results = new List<SundaySchoolRegular>();
        // A threshold below 1 or a non-positive class returns an empty list before any table is
        // touched.
        if (classId <= 0 || minimumPresent < 1) return results;
        CreateSundaySchoolRosterTables();
        // The query's subquery reads the children table, so that table must exist before the query
        // runs.
        CreateChildrenTable();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return results;
        try
        {
            // Attendance is joined to people, so attendance rows with no matching person are left
            // out. The correlated subquery takes the lowest children.id linked to the person, or
            // NULL when there is none. HAVING keeps only people at or above the threshold; with a
            // minimum of 3, a person with 4 present rows stays and one with 2 is dropped.
            const string commandText = @"
                    SELECT p.PersonId, p.FirstName, p.LastName, p.CellPhone, p.FamilyId,
                           COUNT(*) AS present_count,
                           (
                               SELECT c.id FROM children c
                               WHERE c.person_id = p.PersonId
                               ORDER BY c.id
                               LIMIT 1
                           ) AS child_id
                    FROM sunday_school_attendance a
                    INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                    INNER JOIN people p ON p.PersonId = a.person_id
                    WHERE s.class_id = @classId AND a.present <> 0
                    GROUP BY p.PersonId, p.FirstName, p.LastName, p.CellPhone, p.FamilyId
                    HAVING COUNT(*) >= @minimum
                    ORDER BY p.LastName, p.FirstName;";
            using (var command = new MySqlCommand(commandText, MelronorConnection))
            {
                command.Parameters.AddWithValue("@classId", classId);
                command.Parameters.AddWithValue("@minimum", minimumPresent);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // A person with no linked child row gets ChildId 0.
                    var childOrdinal = reader.GetOrdinal("child_id");
                    results.Add(new SundaySchoolRegular
                    {
                        PersonId = reader.GetInt32("PersonId"),
                        ChildId = reader.IsDBNull(childOrdinal) ? 0 : reader.GetInt32(childOrdinal),
                        FirstName = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName"),
                        LastName = reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName"),
                        CellPhone = reader.IsDBNull(reader.GetOrdinal("CellPhone")) ? string.Empty : reader.GetString("CellPhone"),
                        FamilyId = reader.IsDBNull(reader.GetOrdinal("FamilyId")) ? 0 : reader.GetInt32("FamilyId"),
                        PresentCount = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("present_count")))
                    });
                }
            }
            CloseActiveReader(MelronorConnection);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School regulars could not be loaded", ex);
            OwnedDialog.ShowMessage("Sunday School regulars could not be loaded: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            CloseActiveReader(MelronorConnection);
            DisconnectFromMySqlDatabase();
        }
        return results;
    }

    #endregion

    // =====================================================================
    // EVENTS TABLE METHODS
    // =====================================================================
    #region Event Table Methods

    // Create the events table if it does not already exist
    public void CreateEventsTable()
    {
        // If the connection fails, the method returns without logging anything.
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
        try
        {
            // IF NOT EXISTS leaves an existing events table and its rows as they are. Columns
            // missing from an older table are not added by this statement.
            var createTableStatement =
                "CREATE TABLE IF NOT EXISTS events (id INT AUTO_INCREMENT PRIMARY KEY, event_name VARCHAR(255), event_description VARCHAR(255), " +
                "event_start_date DATETIME, event_start_time DATETIME, event_end_date DATETIME, event_end_time DATETIME, event_location VARCHAR(255), " +
                "contact_first_name VARCHAR(255), contact_last_name VARCHAR(255), contact_phone VARCHAR(255), contact_email VARCHAR(255), " +
                "event_image BLOB);";
            var createEventsTable = new MySqlCommand(createTableStatement, MelronorConnection);
            // The statement runs through TryEnsureTable rather than by executing the command
            // directly.
            TryEnsureTable(createEventsTable);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Create events table in database Error", exception);
        }

        // Reached after both success and a caught exception, because the catch only logs and does
        // not rethrow.
        DisconnectFromMySqlDatabase();
    }

    #endregion

    // =====================================================================
    // DEACONS TABLE METHODS
    // =====================================================================
    #region Deacon Table Methods

    // Create the deacons table if it does not already exist
    public void CreateDeaconsTable()
    {
        // If the connection fails, the method returns without logging anything.
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
        try
        {
            // The family_id and member_id columns are plain INT columns; this statement declares
            // no foreign keys for them.
            var createTableStatement =
                "CREATE TABLE IF NOT EXISTS deacons (id INT AUTO_INCREMENT PRIMARY KEY, first_name VARCHAR(255), " +
                "last_name VARCHAR(255), date_active_starts DATETIME, date_active_ends DATETIME, position VARCHAR(255), position_description VARCHAR(255), " +
                "family_id INT, member_id INT);";
            var createDeaconsTable = new MySqlCommand(createTableStatement, MelronorConnection);
            // The statement runs through TryEnsureTable rather than by executing the command
            // directly.
            TryEnsureTable(createDeaconsTable);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Create deacons table in database Error", exception);
        }

        // Reached on both paths, because the catch does not rethrow.
        DisconnectFromMySqlDatabase();
    }
    #endregion

    // =====================================================================
    // CONFERENCE MINUTES TABLE METHODS
    // =====================================================================
    #region Conference Minutes Table Methods

    // Create the conference_minutes and conference_documents tables if they do not exist
    public void CreateConferenceMinutesTable() => new ConferenceMinutesDatabase().CreateConferenceMinutesTable();
    #endregion

    // =====================================================================
    // STAFF MEMBERS TABLE METHODS
    // =====================================================================
    #region Staff Member Table Methods

    // Create the staff members table if it does not already exist
    public void CreateStaffMembersTable()
    {
        // If the connection fails, the method returns without logging anything.
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
        try
        {
            // The portrait column is a BLOB. IF NOT EXISTS means an existing staff_members table
            // keeps its current columns.
            var createTableStatement =
                "CREATE TABLE IF NOT EXISTS staff_members (id INT AUTO_INCREMENT PRIMARY KEY, first_name VARCHAR(255), " +
                "last_name VARCHAR(255), position VARCHAR(255), position_description VARCHAR(255), date_hired DATETIME, " +
                "date_terminated DATETIME, family_id INT, member_id INT, portrait BLOB);";
            var createStaffMembersTable = new MySqlCommand(createTableStatement, MelronorConnection);
            // The statement runs through TryEnsureTable rather than by executing the command
            // directly.
            TryEnsureTable(createStaffMembersTable);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Create staff members table in database Error", exception);
        }

        // Reached on both paths, because the catch does not rethrow.
        DisconnectFromMySqlDatabase();
    }
    #endregion

    // =====================================================================
    // VISITATION REQUESTS TABLE METHODS
    // =====================================================================
    #region Visitation Requests Table Methods

    // Create the visitation_requests table if it does not already exist
    public void CreateVisitationRequestsTable()
    {
        // If the connection fails, the method returns without logging anything.
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
        try
        {
            // Address and comment fields are all VARCHAR(255). The two DATETIME columns are
            // separate, one for the request date and one for the visit date.
            var createTableStatement =
                "CREATE TABLE IF NOT EXISTS visitation_requests (id INT AUTO_INCREMENT PRIMARY KEY, first_name VARCHAR(255), " +
                "last_name VARCHAR(255), email VARCHAR(255), phone VARCHAR(255), address VARCHAR(255), city VARCHAR(255), " +
                "state VARCHAR(255), zip VARCHAR(255), country VARCHAR(255), date_requested DATETIME, date_visited DATETIME, " +
                "comments VARCHAR(255), family_id INT, member_id INT);";
            var createVisitationRequestsTable = new MySqlCommand(createTableStatement, MelronorConnection);
            // The statement runs through TryEnsureTable rather than by executing the command
            // directly.
            TryEnsureTable(createVisitationRequestsTable);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Create visitation requests table in database Error", exception);
        }

        // Reached on both paths, because the catch does not rethrow.
        DisconnectFromMySqlDatabase();
    }
    #endregion

    // =====================================================================
    // AUTHORIZATION LEVELS TABLE METHODS
    // =====================================================================
    #region Authorization Levels Table Methods
    // Create the authorization_levels table if it does not already exist
    public void CreateAuthorizationLevelsTable()
    {
        // If the connection fails, the method returns without logging anything.
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
        try
        {
            // Defines only a name and a description per level; the statement adds no rows.
            var createTableStatement =
                "CREATE TABLE IF NOT EXISTS authorization_levels (id INT AUTO_INCREMENT PRIMARY KEY, " +
                "level_name VARCHAR(255), level_description VARCHAR(255));";
            var createAuthorizationLevelsTable = new MySqlCommand(createTableStatement, MelronorConnection);
            // The statement runs through TryEnsureTable rather than by executing the command
            // directly.
            TryEnsureTable(createAuthorizationLevelsTable);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Create authorization levels table in database Error", exception);
        }

        // Reached on both paths, because the catch does not rethrow.
        DisconnectFromMySqlDatabase();
    }
    #endregion

    // =====================================================================
    // MEMBER AUTHORIZATION TABLE METHODS
    // =====================================================================
    #region Member Authorization Table Methods
    // Create the member_authorization table if it does not already exist
    public void CreateMemberAuthorizationTable()
    {
        // If the connection fails, the method returns without logging anything.
        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
        try
        {
            // Holds pairs of a member id and a level id, as plain INT columns with no foreign keys
            // declared.
            var createTableStatement =
                "CREATE TABLE IF NOT EXISTS member_authorization (id INT AUTO_INCREMENT PRIMARY KEY, " +
                "member_id INT, authorization_level_id INT);";
            var createMemberAuthorizationTable = new MySqlCommand(createTableStatement, MelronorConnection);
            // The statement runs through TryEnsureTable rather than by executing the command
            // directly.
            TryEnsureTable(createMemberAuthorizationTable);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Create member authorization table in database Error", exception);
        }

        // Reached on both paths, because the catch does not rethrow.
        DisconnectFromMySqlDatabase();
    }
    #endregion

    // =====================================================================
    // FACILITIES TABLE METHODS
    // =====================================================================
    #region Facilities Table Methods
    // Create the facilities table if it does not already exist
    public void CreateFacilitiesTable() => new FacilitiesDatabase().CreateFacilitiesTable();

    #endregion

    // =====================================================================
    // PEOPLE TABLE METHODS
    // =====================================================================
    #region People And Family Schema

    /// <summary>Core people/family tables and columns. Safe to call on every launch.</summary>
    public void EnsurePeopleAndFamilySchema()
    {
        // The families table is created without its head-of-household key, and that key is added
        // only after the people table exists, so the key has a table to point at.
        FamilyDatabase.Instance.CreateFamiliesTableWithoutHeadFk();
        FamilyDatabase.Instance.EnsureDirectoryPrivacyColumns();
        PeopleDatabase.Instance.CreatePeopleTable();
        FamilyDatabase.Instance.AddHeadOfHouseholdForeignKeyToFamilies();
        FamilyDatabase.Instance.CreateFamilyAnniversariesTable();
        FamilyDatabase.Instance.CreateFamilyPortraitsTable();
        // Runs after all the family and people tables above have been created.
        MigrateMelronorDirectoryDisplayDefaults();
        try
        {
            // Only this step is wrapped. A failure here logs a warning and lets the method finish,
            // while an exception from any earlier step reaches the caller.
            FamilyDatabase.Instance.SplitSharedHouseholdPhotos();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Photo split did not finish. Household pictures are unchanged and it runs again next start.", ex);
        }
    }

    #endregion

    #region Offering Schema

    /// <summary>Offering and pledge tables. Safe to call on every launch.</summary>
    public void EnsureOfferingSchema()
    {
        // Offering schema first, then the pledge tables, each through its own singleton.
        OfferingDatabase.Instance.EnsureSchema();
        PledgeDatabase.Instance.CreatePledgeTables();
    }

    #endregion

    #region Expenses Schema

    /// <summary>Expense and budget tables. Safe to call on every launch.</summary>
    public void EnsureExpensesSchema()
    {
        // Expense schema first, then the budget tables, each through its own singleton.
        ExpensesDatabase.Instance.EnsureSchema();
        BudgetDatabase.Instance.CreateBudgetTables();
    }
    #endregion

    #region Media Library Schema

    /// <summary>Media library tables. Safe to call on every launch.</summary>
    public void EnsureMediaLibrarySchema() => MediaLibraryDatabase.Instance.EnsureSchema();
    #endregion

    #region Worship Planner Schema

    /// <summary>Worship planner tables. Safe to call on every launch.</summary>
    public void EnsureWorshipPlannerSchema()
    {
        // The worship planner schema is ensured before the stage layout schema.
        WorshipPlannerDatabase.Instance.EnsureSchema();
        StageLayoutDatabase.Instance.EnsureSchema();
    }

    #endregion

    #region Clerk Documents Schema
    /// <summary>Clerk document tables. Safe to call on every launch.</summary>
    public void EnsureClerkDocumentsSchema() => ClerkDocumentsDatabase.Instance.EnsureSchema();

    #endregion

    // =====================================================================
    // TEACHERS TABLE METHODS
    // =====================================================================
    #region Teacher Table Methods
    /// <summary>Makes sure teachers.person_id exists on already created databases.</summary>
    public void CreateTeachersTable() => EnsureTeacherPersonLink();

    // Add a new teacher to the database
    public int AddTeacher(string firstName, string lastName, string phone, string email, int personId = 0)
    {
        // Ensured before connecting, so the person_id column used in the insert exists.
        CreateTeachersTable();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
        try
        {
            var insertStatement = "INSERT INTO teachers (first_name, last_name, phone, email, person_id) VALUES " +
                                  "(@firstName, @lastName, @phone, @email, @personId);";
            var insertCommand = new MySqlCommand(insertStatement, MelronorConnection);
            insertCommand.Parameters.AddWithValue("@firstName", firstName);
            insertCommand.Parameters.AddWithValue("@lastName", lastName);
            insertCommand.Parameters.AddWithValue("@phone", phone);
            insertCommand.Parameters.AddWithValue("@email", email);
            // A non-positive personId is stored as NULL, which leaves the teacher unlinked from
            // any person.
            insertCommand.Parameters.AddWithValue("@personId", personId > 0 ? personId : DBNull.Value);
            insertCommand.ExecuteNonQuery();
            // LastInsertedId is cast to int to give the new row's id to the caller.
            var teacherId = (int)insertCommand.LastInsertedId;
            // Disconnects before the confirmation prompt, so the connection is already closed
            // while the message is up. The return then skips the disconnect below.
            DisconnectFromMySqlDatabase();
            PrineZoMain.Instance.PromptForResponse("Teacher Added", "Teacher added to database.", "Continue");
            return teacherId;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Add a teacher to database Error", exception);
            OwnedDialog.ShowMessage("Add a teacher to database Error: " + exception.Message);
        }
        DisconnectFromMySqlDatabase();
        // Reached only after a caught failure; 0 means no teacher was added.
        return 0;
    }

    // Return a list of teachers
    public List<FormChildCheckIn.Teacher> ReturnAllTeachers()
    {
        var teachers = new List<FormChildCheckIn.Teacher>();

        CreateTeachersTable();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return teachers;
        try
        {
            // Fields are read by position below, so the column order in this SELECT must stay in
            // step with ordinals 0 to 5.
            var retrieveStatement = "SELECT id, person_id, first_name, last_name, phone, email FROM teachers;";
            var retrieveCommand = new MySqlCommand(retrieveStatement, MelronorConnection);
            var teachersData = retrieveCommand.ExecuteReader();
            while (teachersData.Read())
            {
                var teacher = new FormChildCheckIn.Teacher();
                // A NULL column leaves that property at its default instead of throwing.
                if (!teachersData.IsDBNull(0)) teacher.Id = teachersData.GetInt32(0);
                if (!teachersData.IsDBNull(1)) teacher.PersonId = teachersData.GetInt32(1);
                if (!teachersData.IsDBNull(2)) teacher.FirstName = teachersData.GetString(2);
                if (!teachersData.IsDBNull(3)) teacher.LastName = teachersData.GetString(3);
                if (!teachersData.IsDBNull(4)) teacher.Phone = teachersData.GetString(4);
                if (!teachersData.IsDBNull(5)) teacher.Email = teachersData.GetString(5);
                teachers.Add(teacher);
            }
            teachersData.Close();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Return all teachers in database Error", exception);
            OwnedDialog.ShowMessage("Return all teachers in database Error: " + exception.Message);
        }
        // Runs whether the read succeeded or failed, so the caller gets whatever teachers were
        // read before any error.
        DisconnectFromMySqlDatabase();

        return teachers;
    }

    // Check if the teacher given exists in the database
    public bool DoesTeacherAlreadyExist(string firstName, string lastName)
    {
        CreateTeachersTable();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
        try
        {
            // Needs an exact match on both first and last name, and only the presence of a row is
            // checked.
            var retrieveStatement = "SELECT * FROM teachers WHERE first_name = @firstName AND last_name = @lastName;";
            var retrieveCommand = new MySqlCommand(retrieveStatement, MelronorConnection);
            retrieveCommand.Parameters.AddWithValue("@firstName", firstName);
            retrieveCommand.Parameters.AddWithValue("@lastName", lastName);
            var data = retrieveCommand.ExecuteReader();
            // The early return closes the reader and disconnects itself because it skips the
            // shared disconnect below.
            if (data.HasRows)
            {
                // Teacher exists
                data.Close();
                DisconnectFromMySqlDatabase();
                return true;
            }

            data.Close();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Does teacher already exist in database Error", exception);
            OwnedDialog.ShowMessage("Does teacher already exist in database Error: " + exception.Message);
        }

        DisconnectFromMySqlDatabase();

        // Also the result after an error, so a failed check reads the same as "no such teacher".
        return false;
    }

    // Update a teacher in the database
    public void UpdateTeacher(int teacherId, string firstName, string lastName, string phone, string email, int personId)
    {
        // A non-positive id returns before the table check or any connection.
        if (teacherId <= 0) return;
        CreateTeachersTable();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
        try
        {
            var updateStatement =
                "UPDATE teachers SET first_name = @firstName, last_name = @lastName, phone = @phone, email = @email, person_id = @personId WHERE id = @id;";
            var updateCommand = new MySqlCommand(updateStatement, MelronorConnection);
            updateCommand.Parameters.AddWithValue("@id", teacherId);
            updateCommand.Parameters.AddWithValue("@firstName", firstName);
            updateCommand.Parameters.AddWithValue("@lastName", lastName);
            updateCommand.Parameters.AddWithValue("@phone", phone);
            updateCommand.Parameters.AddWithValue("@email", email);
            // A personId of 0 or less writes NULL, so this call also clears an existing person
            // link.
            updateCommand.Parameters.AddWithValue("@personId", personId > 0 ? personId : DBNull.Value);
            updateCommand.ExecuteNonQuery();
            PrineZoMain.Instance.PromptForResponse("Teacher Upodated", "Teacher updated in database.", "Continue");
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Update teacher in database Error", exception);
            OwnedDialog.ShowMessage("Update teacher in database Error: " + exception.Message);
        }
        DisconnectFromMySqlDatabase();
    }

    // Delete a teacher from the database
    public void DeleteTeacher(int teacherId)
    {
        if (teacherId <= 0) return;

        // Set only when the delete command finished without throwing, so the confirmation below
        // appears only then.
        var teacherRemoved = false;

        CreateTeachersTable();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
        try
        {
            var deleteStatement = "DELETE FROM teachers WHERE id = @id;";
            var deleteCommand = new MySqlCommand(deleteStatement, MelronorConnection);
            deleteCommand.Parameters.AddWithValue("@id", teacherId);
            deleteCommand.ExecuteNonQuery();
            teacherRemoved = true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Delete a teacher from the database Error", exception);
            OwnedDialog.ShowMessage("Delete a teacher from the database Error: " + exception.Message);
        }
        DisconnectFromMySqlDatabase();
        // Shown after the disconnect, so the connection is closed while the message is up.
        if (teacherRemoved) PrineZoMain.Instance.PromptForResponse("Teacher Removed.", "Teacher removed from database.", "Continue");
    }

    // Return the specified teacher from the database
    public FormChildCheckIn.Teacher ReturnTeacher(int teacherId)
    {
        // Callers get this object back for an invalid id, a missing row or an error, with Id left
        // unset in each case.
        var teacher = new FormChildCheckIn.Teacher();

        if (teacherId <= 0) return teacher;

        CreateTeachersTable();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return teacher;
        try
        {
            // Same column order as ReturnAllTeachers, and the ordinals below depend on it.
            var retrieveStatement = "SELECT id, person_id, first_name, last_name, phone, email FROM teachers WHERE id = @id;";
            var retrieveCommand = new MySqlCommand(retrieveStatement, MelronorConnection);
            retrieveCommand.Parameters.AddWithValue("@id", teacherId);
            var teachersData = retrieveCommand.ExecuteReader();
            // Each matching row overwrites the same object, so the last row read decides the
            // result.
            while (teachersData.Read())
            {
                if (!teachersData.IsDBNull(0)) teacher.Id = teachersData.GetInt32(0);
                if (!teachersData.IsDBNull(1)) teacher.PersonId = teachersData.GetInt32(1);
                if (!teachersData.IsDBNull(2)) teacher.FirstName = teachersData.GetString(2);
                if (!teachersData.IsDBNull(3)) teacher.LastName = teachersData.GetString(3);
                if (!teachersData.IsDBNull(4)) teacher.Phone = teachersData.GetString(4);
                if (!teachersData.IsDBNull(5)) teacher.Email = teachersData.GetString(5);
            }
            teachersData.Close();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Return a teacher from database Error", exception);
            OwnedDialog.ShowMessage("Return a teacher from database Error: " + exception.Message);
        }
        DisconnectFromMySqlDatabase();

        return teacher;
    }
    #endregion

    // ----------------------------------------------------------------------
    // Shared photo helpers. Photos are stored as JPEG.
    // ----------------------------------------------------------------------
    #region Portrait Helpers

    /// <summary>Encodes any image as a JPEG at the given quality (1-100).</summary>
    public byte[] ImageToByteArray(Image image, long quality = 90)
    {
        // A null image returns null with no prompt, unlike the failure paths below.
        if (image == null) return null;
        try
        {
            // The JPEG codec is found by matching its format GUID among the installed GDI+
            // encoders.
            var jpegEncoder = ImageCodecInfo.GetImageEncoders().FirstOrDefault(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
            if (jpegEncoder == null)
            {
                PrineZoMain.Instance.PromptForResponse("Photo Error", "The JPEG image encoder was not found.", "Continue");
                return null;
            }
            // Holds one parameter, the quality setting, at index 0. Quality is a long because that
            // is the type this EncoderParameter constructor takes.
            using var encoderParameters = new EncoderParameters(1);
            using var qualityParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            encoderParameters.Param[0] = qualityParameter;
            using var stream = new MemoryStream();
            image.Save(stream, jpegEncoder, encoderParameters);
            // Copies the encoded bytes out of the stream before it is disposed.
            return stream.ToArray();
        }
        catch (Exception)
        {
            // The caller gets null both here and for a null input; only this path shows a prompt.
            PrineZoMain.Instance.PromptForResponse("Photo Error", "The photo could not be saved as a JPEG.", "Continue");
            return null;
        }
    }

    /// <summary>Decodes a JPEG (or any saved image bytes) into a detached Image.</summary>
    public Image ByteArrayToJpegImage(byte[] byteArrayIn)
    {
        // Null or empty input returns null without trying to decode or prompting.
        if (byteArrayIn == null || byteArrayIn.Length == 0) return null;
        try
        {
            // Image.FromStream accepts any format GDI+ can decode, not only JPEG.
            using var stream = new MemoryStream(byteArrayIn);
            using var stored = Image.FromStream(stream);
            // A copy keeps the caller's image usable after the stream is disposed.
            return new Bitmap(stored);
        }
        catch (Exception)
        {
            // A decode failure shows a prompt and returns null.
            PrineZoMain.Instance.PromptForResponse("Photo Error", "The photo could not be loaded.", "Continue");
            return null;
        }
    }

    /// <summary>Returns the person-specific portrait stored on the person record.</summary>
    public Image PersonPortraitImage(int personId)
    {
        // A non-positive id returns null without a lookup.
        if (personId <= 0) return null;
        // A missing or empty Portrait becomes null through ByteArrayToJpegImage, with no prompt.
        var bytes = PeopleDatabase.Instance.GetPersonById(personId, true).Portrait;
        return ByteArrayToJpegImage(bytes);
    }

    /// <summary>Saves a person-specific photo as a JPEG on that person's record only.</summary>
    public void SavePersonPortrait(int personId, Image image)
    {
        if (personId <= 0 || image == null) return;
        // Encoded at the default quality of 90.
        var bytes = ImageToByteArray(image);
        // When encoding fails, ImageToByteArray has already shown its prompt, and nothing is
        // written.
        if (bytes == null || bytes.Length == 0) return;
        PeopleDatabase.Instance.UpdatePersonPortrait(personId, bytes);
    }

    #endregion
}
