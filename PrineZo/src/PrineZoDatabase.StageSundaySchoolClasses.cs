/*
 * Provides three database services over the shared MelronorConnection: a stage headcount, a queue
 * of urgent alerts for the Stage screen, and storage for Sunday School classes with their schema
 * upkeep. Each public method opens the connection through ConnectToMySqlDatabase, runs
 * parameterised commands, logs errors through SimpleFileLogger and disconnects before returning.
 * Alerts move through the queue in a fixed order: AddStageUrgentAlert inserts a row,
 * ClaimNextStageUrgentAlert takes the oldest pending row by stamping it with a random token, and
 * FinishStageUrgentAlert writes the final status. Every class method first calls
 * CreateSundaySchoolClassesTable, so the table, its added columns, the room link and the grade
 * settings exist before any read or write.
 */
using LorleVel.HostedDb;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using MySqlConnector;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        #region Stage headcount

        /// <summary>
        /// Counts children checked in today (children table plus today's VBS check-in)
        /// and today's Sunday School attendees. Returns false when the count is unknown.
        /// </summary>
        public bool TryCountStageHeadcount(out int children, out int attendees)
        {
            // Separate values: checked-in children and Sunday School attendees
            // are counted independently.
            children = 0;
            // Both outputs start at zero, so a false result or a failed sub-count always leaves 0
            // in the affected output.
            attendees = 0;

            // These schema calls run before this method opens its own connection, so the tables
            // queried below exist on a fresh database.
            CreateChildrenTable();
            EnsureWorshipAttendanceTables();

            // A failed connect returns false before the try block, so the finally disconnect runs
            // only after a successful connect.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // The half-open range covers today from midnight up to, but not including,
                // tomorrow's midnight; a check-in at 23:59 today counts, one at 00:00 tomorrow
                // does not.
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT COUNT(*) FROM children WHERE checked_in = 1 " +
                    "AND date_checked_in >= CURDATE() " +
                    "AND date_checked_in < DATE_ADD(CURDATE(), INTERVAL 1 DAY);",
                    MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    // COUNT(*) returns one row, but the null check keeps children at 0 if the
                    // value is missing rather than throwing in Convert.
                    if (reader.Read() && !reader.IsDBNull(0))
                    {
                        children = Convert.ToInt32(reader.GetValue(0));
                    }
                }
                // Each count runs on the same shared connection, so this call sits between
                // commands before the next one starts.
                CloseActiveReader(MelronorConnection);

                // VBS check-in: children still checked in to today's VBS session.
                try
                {
                    // A VBS child counts while their attendance row has no checked_out_at and the
                    // joined session is dated today; checked-out children drop out of the total.
                    using (MySqlCommand command = new MySqlCommand(
                        @"SELECT COUNT(*) FROM vbs_attendance a
                          INNER JOIN vbs_sessions s ON s.session_id = a.session_id
                          WHERE a.checked_out_at IS NULL AND s.session_date = CURDATE();",
                        MelronorConnection))
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read() && !reader.IsDBNull(0))
                        {
                            // The VBS count is added onto the children-table count; 12 checked-in
                            // children plus 3 VBS children gives 15.
                            children += Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A VBS failure is only logged; the method still returns true, with children
                    // holding just the children-table count.
                    SimpleFileLogger.LogError("Stage headcount could not count VBS check-in.", ex);
                }
                CloseActiveReader(MelronorConnection);

                // Sunday School attendance. This is deliberately separate
                // from VBS so a VBS day never becomes a Sunday School roster.
                try
                {
                    // UNION, not UNION ALL, removes duplicate person_id values, so someone present
                    // in both sources counts once; Sunday School people {4, 7} and worship people
                    // {7, 9} give 3. Only worship rows with an empty service_name are included.
                    using (MySqlCommand command = new MySqlCommand(
                        @"SELECT COUNT(*) FROM (
                            SELECT a.person_id AS person_id
                            FROM sunday_school_attendance a
                            INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                            WHERE a.present <> 0 AND s.session_date = CURDATE()
                            UNION
                            SELECT w.person_id
                            FROM worship_attendance w
                            WHERE w.present <> 0 AND w.service_date = CURDATE() AND w.service_name = ''
                          ) present_people;",
                        MelronorConnection))
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read() && !reader.IsDBNull(0))
                        {
                            attendees = Convert.ToInt32(reader.GetValue(0));
                        }
                    }
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogError("Stage headcount could not count Sunday School attendance.", exception);
                    // On failure the count is forced back to 0 so a partial value is never
                    // reported.
                    attendees = 0;
                }
                CloseActiveReader(MelronorConnection);

                // True means the children-table query succeeded; the VBS and Sunday School parts
                // may still have fallen back as described above.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception outside the two inner try blocks lands here, including one from
                // the first query or from a CloseActiveReader call, and turns the whole result
                // into false.
                SimpleFileLogger.LogError("Stage headcount could not count checked-in children.", ex);
                return false;
            }
            finally
            {
                // Runs on both the true and false paths, so the connection is released however the
                // counts end.
                DisconnectFromMySqlDatabase();
            }
        }

        #endregion Stage headcount

        #region Stage urgent alerts

        // Queue of commands for the Stage app. The Stage screen claims each row
        // and writes back its result.

        /// <summary>Queue one command for the Stage app to alert. Never throws.</summary>
        public bool AddStageUrgentAlert(StageUrgentAlertDraft? draft)
        {
            // A null draft short-circuits before OpenStageUrgentAlerts, so no connection is
            // opened; when that helper fails it has already disconnected.
            if (draft == null || !OpenStageUrgentAlerts())
            {
                return false;
            }
            try
            {
                // Statuses that are already final get their handled time now.
                const string insertSql = @"
                    INSERT INTO stage_urgent_alerts
                        (action, message, actor, person_id, source, status, detail, handled_at)
                    VALUES
                        (@action, @message, @actor, @person, @source, @status, @detail, @handled)";
                using (MySqlCommand command = new MySqlCommand(insertSql, MelronorConnection))
                {
                    // Every text value passes through StageUrgentAlertLog.Clip with a per-column
                    // limit: 16 for action, source and status, 120 for message, 200 for actor and
                    // 500 for detail.
                    command.Parameters.AddWithValue("@action", StageUrgentAlertLog.Clip(draft.Action, 16));
                    command.Parameters.AddWithValue("@message", StageUrgentAlertLog.Clip(draft.Message, 120));
                    command.Parameters.AddWithValue("@actor", StageUrgentAlertLog.Clip(draft.Actor, 200));
                    // A PersonId of zero or less is stored as NULL; 0 becomes NULL while 42 is
                    // stored as 42.
                    command.Parameters.AddWithValue("@person", draft.PersonId > 0 ? draft.PersonId : System.DBNull.Value);
                    command.Parameters.AddWithValue("@source", StageUrgentAlertLog.Clip(draft.Source, 16));
                    command.Parameters.AddWithValue("@status", StageUrgentAlertLog.Clip(draft.Status, 16));
                    command.Parameters.AddWithValue("@detail", StageUrgentAlertLog.Clip(draft.Detail, 500));
                    // The comparison is exact and case-sensitive on the unclipped status; "shown",
                    // "cleared" or "failed" get the current local time, while anything else, such
                    // as "pending", leaves handled_at NULL.
                    var handled = draft.Status == "shown" || draft.Status == "cleared" || draft.Status == "failed";
                    command.Parameters.AddWithValue("@handled", handled ? System.DateTime.Now : (object)System.DBNull.Value);
                    // True only when the insert affected a row.
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("Urgent stage alert was not saved.", exception);
                return false;
            }
            finally
            {
                // OpenStageUrgentAlerts leaves the connection open on success, so this finally is
                // what closes it.
                DisconnectFromMySqlDatabase();
            }
        }

        // A row handed to one screen message. The Stage app claims the oldest
        // waiting command, renders it, then reports handled, skipped, or failed.
        public StageUrgentAlertRow? ClaimNextStageUrgentAlert(System.DateTime staleBefore)
        {
            // When the open fails, the result is null, the same value the caller gets when nothing
            // is waiting.
            if (!OpenStageUrgentAlerts())
            {
                return null;
            }
            // The "N" format gives 32 hex digits without hyphens; the token goes into the detail
            // column to mark which row this call claimed.
            var token = System.Guid.NewGuid().ToString("N");
            try
            {
                // A command that stayed "sending" past staleBefore belongs to a
                // screen that never answered. Put it back in the pool.
                const string recoverSql = @"
                    UPDATE stage_urgent_alerts
                    SET status = @pending, detail = ''
                    WHERE status = @sending AND handled_at IS NOT NULL AND handled_at < @cutoff";
                // Recovery runs before every claim. Claiming sets handled_at to now, so
                // staleBefore acts as the timeout: with staleBefore at now minus two minutes, a
                // row claimed five minutes ago returns to pending and one claimed thirty seconds
                // ago stays. Clearing detail removes the old token so the earlier claimer can no
                // longer read the row back.
                using (MySqlCommand command = new MySqlCommand(recoverSql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@pending", "pending");
                    command.Parameters.AddWithValue("@sending", "sending");
                    command.Parameters.AddWithValue("@cutoff", staleBefore);
                    command.ExecuteNonQuery();
                }

                // The claim is a single UPDATE that matches only rows still pending, taking the
                // lowest alert_id first; a row already switched to sending is not matched again.
                const string claimSql = @"
                    UPDATE stage_urgent_alerts
                    SET status = @sending, detail = @token, handled_at = @handled
                    WHERE status = @pending
                    ORDER BY alert_id
                    LIMIT 1";
                using (MySqlCommand command = new MySqlCommand(claimSql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@sending", "sending");
                    command.Parameters.AddWithValue("@token", token);
                    command.Parameters.AddWithValue("@handled", System.DateTime.Now);
                    command.Parameters.AddWithValue("@pending", "pending");
                    // Zero affected rows means no pending command exists, so the method returns
                    // null without running the read-back.
                    if (command.ExecuteNonQuery() < 1)
                    {
                        return null;
                    }
                }

                // The UPDATE does not return the claimed id, so the row is found again by its
                // token; if it has been recovered in between, no row matches and the result is
                // null.
                const string selectSql = @"
                    SELECT alert_id, action, message, actor, source
                    FROM stage_urgent_alerts
                    WHERE status = @sending AND detail = @token
                    LIMIT 1";
                using (MySqlCommand command = new MySqlCommand(selectSql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@sending", "sending");
                    command.Parameters.AddWithValue("@token", token);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            return null;
                        }
                        // NULL text columns become empty strings, so callers never see null in
                        // Action, Message, Actor or Source.
                        return new StageUrgentAlertRow
                        {
                            AlertId = reader.GetInt32(0),
                            Action = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                            Message = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                            Actor = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                            Source = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                        };
                    }
                }
            }
            catch (System.Exception exception)
            {
                // Errors are logged and return null, which the caller cannot tell apart from an
                // empty queue.
                SimpleFileLogger.LogError("Urgent stage alert was not read.", exception);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The screen reports back the result of a claimed command.
        /// </summary>
        public bool FinishStageUrgentAlert(int alertId, string status, string? detail)
        {
            // Ids of zero or less are rejected before any connection is opened.
            if (alertId <= 0 || !OpenStageUrgentAlerts())
            {
                return false;
            }
            try
            {
                // Rows are matched by id alone, whatever their current status, and the new detail
                // replaces the claim token written during the claim.
                const string sql = @"
                    UPDATE stage_urgent_alerts
                    SET status = @status, detail = @detail, handled_at = @handled
                    WHERE alert_id = @id";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@status", StageUrgentAlertLog.Clip(status, 16));
                    command.Parameters.AddWithValue("@detail", StageUrgentAlertLog.Clip(detail, 500));
                    command.Parameters.AddWithValue("@handled", System.DateTime.Now);
                    command.Parameters.AddWithValue("@id", alertId);
                    // True when the update reported an affected row; false also covers an unknown
                    // id.
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("Urgent stage alert " + alertId.ToString(CultureInfo.InvariantCulture) + " could not be marked.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Opens the connection and makes sure the table exists (old databases created
        /// before it was added gain the table here).
        /// </summary>
        private bool OpenStageUrgentAlerts()
        {
            // On success the connection stays open for the caller, who must disconnect. On failure
            // of the table step this helper disconnects itself, so callers only return false.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                // CreateStageUrgentAlertsSql is run on every open, so databases without the queue
                // table gain it on first use.
                using (MySqlCommand command = new MySqlCommand(CreateStageUrgentAlertsSql, MelronorConnection))
                {
                    TryEnsureTable(command);
                }
                return true;
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("Urgent stage alert table was not ready.", exception);
                DisconnectFromMySqlDatabase();
                return false;
            }
        }

        #endregion Stage urgent alerts

        #region Methods - Sunday School Classes

        /// <summary>
        /// Order matters: the first step creates the table and the facility_room_id column that the
        /// foreign key needs, and the second ensures the facilities tables that key points to.
        /// Every class method calls this first, so these checks repeat on each read and write.
        /// </summary>
        public void CreateSundaySchoolClassesTable()
        {
            EnsureSundaySchoolClassesTable();
            EnsureSundaySchoolClassRoomForeignKey();
            CreateSundaySchoolRosterTables();
            EnsureGroupPageTables();
        }

        private void EnsureSundaySchoolClassesTable()
        {
            // If the connection fails, the table, its columns and the grade settings are all
            // skipped for this call.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                string sql =
                    "CREATE TABLE IF NOT EXISTS sunday_school_classes (" +
                    "id INT AUTO_INCREMENT PRIMARY KEY," +
                    "class_name VARCHAR(100) NOT NULL," +
                    "building_name VARCHAR(100) NOT NULL," +
                    "room_number VARCHAR(50) NOT NULL," +
                    "teacher_ids VARCHAR(255) NOT NULL," +
                    "children_ids VARCHAR(255) NOT NULL," +
                    "creation_date DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);";
                // Runs before the create statement so it can start on the shared connection.
                CloseActiveReader(MelronorConnection);
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    TryEnsureTable(command);
                }
                // Column upkeep runs inside this method's open connection, since
                // EnsureSundaySchoolClassColumns and the helpers it calls use MelronorConnection
                // without connecting themselves.
                EnsureSundaySchoolClassColumns();
            }
            catch (System.Exception exception)
            {
                // Schema errors are only logged here, with no dialog, and the disconnect below
                // still runs.
                SimpleFileLogger.LogError("Create sunday_school_classes table in database Error", exception);
            }
            DisconnectFromMySqlDatabase();
        }

        private void EnsureSundaySchoolClassColumns()
        {
            // Each column is added through TryAddColumn only after passing the allow-list in
            // EnsureSundaySchoolColumn. Existing rows take the defaults, so old classes become
            // active and follow the church schedule.
            EnsureSundaySchoolColumn("facility_room_id", "INT NULL");
            EnsureSundaySchoolColumn("description", "VARCHAR(255) NULL");
            EnsureSundaySchoolColumn("age_min", "INT NULL");
            EnsureSundaySchoolColumn("age_max", "INT NULL");
            EnsureSundaySchoolColumn("grade_min", "VARCHAR(16) NULL");
            EnsureSundaySchoolColumn("grade_max", "VARCHAR(16) NULL");
            EnsureSundaySchoolColumn("is_active", "TINYINT(1) NOT NULL DEFAULT 1");
            EnsureSundaySchoolColumn("use_church_schedule", "TINYINT(1) NOT NULL DEFAULT 1");
            // The schedule and grade-setting tables are created here so they come into being on
            // the same connection as the class table.
            EnsureClassScheduleTables();
            EnsureGradeCutoffTable();
            // AddSundaySchoolClass leaves teacher_ids and children_ids out of its INSERT, so these
            // empty-string defaults let new rows satisfy the NOT NULL columns.
            using (MySqlCommand command = new MySqlCommand(
                "ALTER TABLE sunday_school_classes " +
                "MODIFY teacher_ids VARCHAR(255) NOT NULL DEFAULT '', " +
                "MODIFY children_ids VARCHAR(255) NOT NULL DEFAULT ''", MelronorConnection))
            {
                TryRunSchemaStatement(command, "Schema step failed while setting Sunday School class list defaults.");
            }
        }

        // Only the known columns may be added; the name goes into the statement.
        private void EnsureSundaySchoolColumn(string columnName, string columnDefinition)
        {
            // Any name outside this list returns without touching the table, so a new column must
            // be added both here and to the calls in EnsureSundaySchoolClassColumns.
            switch (columnName)
            {
                case "facility_room_id":
                case "description":
                case "age_min":
                case "age_max":
                case "grade_min":
                case "grade_max":
                case "is_active":
                case "use_church_schedule":
                    break;
                default:
                    return;
            }
            TryAddColumn(MelronorConnection, "sunday_school_classes", columnName, columnDefinition);
        }

        private void EnsureSundaySchoolClassRoomForeignKey()
        {
            try
            {
                // The facilities tables are created through a separate FacilitiesDatabase object
                // first; if that throws, the key is skipped and the user sees a dialog.
                FacilitiesDatabase facilities = new FacilitiesDatabase();
                facilities.CreateFacilitiesTable();
                facilities.CreateFacilityRoomsTable();
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("Sunday School room link skipped", exception);
                OwnedDialog.ShowMessage("Sunday School room link skipped: " + exception.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                // The constraint is looked up by name in the current schema, so the key is added
                // at most once across repeated calls.
                int existing = ReadSchemaCount(MelronorConnection, @"
                    SELECT COUNT(*) FROM information_schema.TABLE_CONSTRAINTS
                    WHERE TABLE_SCHEMA = DATABASE()
                      AND TABLE_NAME = 'sunday_school_classes'
                      AND CONSTRAINT_NAME = 'fk_ss_class_facility_room';", null);
                // ON DELETE SET NULL means deleting a room leaves its classes in place with
                // facility_room_id set to NULL.
                if (existing == 0)
                {
                    using (MySqlCommand command = new MySqlCommand(
                        "ALTER TABLE sunday_school_classes ADD CONSTRAINT fk_ss_class_facility_room " +
                        "FOREIGN KEY (facility_room_id) REFERENCES facilities_rooms(room_id) ON DELETE SET NULL",
                        MelronorConnection))
                    {
                        TryRunSchemaStatement(command, "Schema step failed while linking a Sunday School class to a room.");
                    }
                }
            }
            catch (System.Exception exception)
            {
                // A failure while linking is logged and shown, but the class table itself stays
                // usable without the key.
                SimpleFileLogger.LogError("Sunday School room link skipped", exception);
                OwnedDialog.ShowMessage("Sunday School room link skipped: " + exception.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the new row id, or -1 when the connect fails or the insert throws.
        /// </summary>
        public int AddSundaySchoolClass(SundaySchoolClassesDatabase.SundaySchoolClass sundaySchoolClass)
        {
            CreateSundaySchoolClassesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return -1;
            }
            int newId = -1;
            try
            {
                string sql =
                    "INSERT INTO sunday_school_classes (class_name, building_name, room_number, description, " +
                    "facility_room_id, age_min, age_max, grade_min, grade_max, is_active, use_church_schedule, creation_date) " +
                    "VALUES (@className, @buildingName, @roomNumber, @description, @facilityRoomId, @ageMin, @ageMax, " +
                    "@gradeMin, @gradeMax, @isActive, @useChurchSchedule, @creationDate);";
                MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                AddSundaySchoolClassParameters(command, sundaySchoolClass);
                // creation_date is set from the local clock of this process rather than from the
                // column's database default.
                command.Parameters.AddWithValue("@creationDate", DateTime.Now);
                command.ExecuteNonQuery();
                // LastInsertedId is a long and is cast to int for the return value.
                newId = (int)command.LastInsertedId;
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("Add Sunday School class to database Error", exception);
                OwnedDialog.ShowMessage("Add Sunday School class to database Error: " + exception.Message);
            }
            DisconnectFromMySqlDatabase();
            return newId;
        }

        /// <summary>
        /// Only the listed columns change; teacher_ids, children_ids and creation_date keep their
        /// stored values. An id that matches no row updates nothing and gives no signal.
        /// </summary>
        public void UpdateSundaySchoolClass(SundaySchoolClassesDatabase.SundaySchoolClass sundaySchoolClass)
        {
            CreateSundaySchoolClassesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                string sql =
                    "UPDATE sunday_school_classes SET class_name = @className, building_name = @buildingName, " +
                    "room_number = @roomNumber, description = @description, facility_room_id = @facilityRoomId, " +
                    "age_min = @ageMin, age_max = @ageMax, grade_min = @gradeMin, grade_max = @gradeMax, " +
                    "is_active = @isActive, use_church_schedule = @useChurchSchedule WHERE id = @id;";
                MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@id", sundaySchoolClass.ID);
                AddSundaySchoolClassParameters(command, sundaySchoolClass);
                command.ExecuteNonQuery();
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("Update Sunday School class in database Error", exception);
                OwnedDialog.ShowMessage("Update Sunday School class in database Error: " + exception.Message);
            }
            DisconnectFromMySqlDatabase();
        }

        public void DeleteSundaySchoolClass(int classID)
        {
            // The class's count records are removed through SundaySchoolClassCountDatabase before
            // the schema check and the connect, so they are deleted even if the connect below
            // fails.
            SundaySchoolClassCountDatabase.Instance.DeleteForClass(classID);
            CreateSundaySchoolClassesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                // Meeting rows keyed by class_id are removed before the class row itself.
                using (MySqlCommand meetings = new MySqlCommand(
                    "DELETE FROM sunday_school_class_meetings WHERE class_id = @id;", MelronorConnection))
                {
                    meetings.Parameters.AddWithValue("@id", classID);
                    meetings.ExecuteNonQuery();
                }
                string sql = "DELETE FROM sunday_school_classes WHERE id = @id;";
                MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@id", classID);
                command.ExecuteNonQuery();
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("Delete Sunday School class from database Error", exception);
                OwnedDialog.ShowMessage("Delete Sunday School class from database Error: " + exception.Message);
            }
            DisconnectFromMySqlDatabase();
        }

        public List<SundaySchoolClassesDatabase.SundaySchoolClass> ReturnAllSundaySchoolClasses()
        {
            // The list is created first so that a failed connect or a failed query returns an
            // empty list rather than null.
            List<SundaySchoolClassesDatabase.SundaySchoolClass> classes = new List<SundaySchoolClassesDatabase.SundaySchoolClass>();
            CreateSundaySchoolClassesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return classes;
            }
            try
            {
                // No ORDER BY is given, so callers get rows in whatever order MySQL returns them.
                string sql =
                    "SELECT id, class_name, building_name, room_number, teacher_ids, children_ids, creation_date, " +
                    "description, facility_room_id, age_min, age_max, grade_min, grade_max, is_active, use_church_schedule " +
                    "FROM sunday_school_classes;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        classes.Add(ReadSundaySchoolClass(reader));
                    }
                }
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("Return all Sunday School classes from database Error", exception);
                OwnedDialog.ShowMessage("Return all Sunday School classes from database Error: " + exception.Message);
            }
            finally
            {
                // The finally closes the connection directly whenever it is still open, instead of
                // calling DisconnectFromMySqlDatabase.
                if (MelronorConnection != null && MelronorConnection.State == ConnectionState.Open)
                {
                    MelronorConnection.Close();
                }
            }
            return classes;
        }

        public SundaySchoolClassesDatabase.SundaySchoolClass FindSundaySchoolClassByName(string className)
        {
            // When no row matches or the query fails, the caller gets this blank, newly
            // constructed class.
            SundaySchoolClassesDatabase.SundaySchoolClass found = new SundaySchoolClassesDatabase.SundaySchoolClass();
            CreateSundaySchoolClassesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return found;
            }
            try
            {
                string sql =
                    "SELECT id, class_name, building_name, room_number, teacher_ids, children_ids, creation_date, " +
                    "description, facility_room_id, age_min, age_max, grade_min, grade_max, is_active, use_church_schedule " +
                    "FROM sunday_school_classes WHERE class_name = @className;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@className", className);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        // class_name is not unique in the schema, so when several rows share a
                        // name the loop keeps the last one read.
                        while (reader.Read())
                        {
                            found = ReadSundaySchoolClass(reader);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("Return Sunday School class by name from database Error", exception);
                OwnedDialog.ShowMessage("Return Sunday School class by name from database Error: " + exception.Message);
            }
            DisconnectFromMySqlDatabase();
            return found;
        }

        public bool CheckIfSundaySchoolClassExists(string className)
        {
            CreateSundaySchoolClassesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            bool exists = false;
            try
            {
                string sql = "SELECT COUNT(*) FROM sunday_school_classes WHERE class_name = @className;";
                MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                command.Parameters.AddWithValue("@className", className);
                // False covers three cases: no matching row, a failed connect, and a query error
                // after its dialog.
                int count = Convert.ToInt32(command.ExecuteScalar());
                exists = count > 0;
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("Check if Sunday School class exists in database Error", exception);
                OwnedDialog.ShowMessage("Check if Sunday School class exists in database Error: " + exception.Message);
            }
            DisconnectFromMySqlDatabase();
            return exists;
        }

        private static void AddSundaySchoolClassParameters(MySqlCommand command, SundaySchoolClassesDatabase.SundaySchoolClass sundaySchoolClass)
        {
            command.Parameters.AddWithValue("@className", sundaySchoolClass.ClassName);
            // A null building or room becomes an empty string, because both columns are NOT NULL;
            // ClassName is passed as is, so a null name makes the insert fail and lands in the
            // caller's catch.
            command.Parameters.AddWithValue("@buildingName", sundaySchoolClass.BuildingName ?? string.Empty);
            command.Parameters.AddWithValue("@roomNumber", sundaySchoolClass.RoomNumber ?? string.Empty);
            // Null, empty or whitespace-only text becomes NULL; a GradeMin of "  " is stored as
            // NULL, while "3" is stored as "3".
            command.Parameters.AddWithValue("@description",
                !string.IsNullOrWhiteSpace(sundaySchoolClass.Description) ? sundaySchoolClass.Description : (object)DBNull.Value);
            command.Parameters.AddWithValue("@facilityRoomId",
                sundaySchoolClass.FacilityRoomId.HasValue ? sundaySchoolClass.FacilityRoomId.Value : (object)DBNull.Value);
            command.Parameters.AddWithValue("@ageMin",
                sundaySchoolClass.AgeMin.HasValue ? sundaySchoolClass.AgeMin.Value : (object)DBNull.Value);
            command.Parameters.AddWithValue("@ageMax",
                sundaySchoolClass.AgeMax.HasValue ? sundaySchoolClass.AgeMax.Value : (object)DBNull.Value);
            command.Parameters.AddWithValue("@gradeMin",
                !string.IsNullOrWhiteSpace(sundaySchoolClass.GradeMin) ? sundaySchoolClass.GradeMin : (object)DBNull.Value);
            command.Parameters.AddWithValue("@gradeMax",
                !string.IsNullOrWhiteSpace(sundaySchoolClass.GradeMax) ? sundaySchoolClass.GradeMax : (object)DBNull.Value);
            command.Parameters.AddWithValue("@isActive", sundaySchoolClass.IsActive);
            command.Parameters.AddWithValue("@useChurchSchedule", sundaySchoolClass.UseChurchSchedule);
        }

        /// <summary>
        /// The query must select every column read by name here, because GetOrdinal and the named
        /// getters throw when a column is absent.
        /// </summary>
        private static SundaySchoolClassesDatabase.SundaySchoolClass ReadSundaySchoolClass(MySqlDataReader reader)
        {
            int activeOrdinal = reader.GetOrdinal("is_active");
            SundaySchoolClassesDatabase.SundaySchoolClass sundaySchoolClass = new SundaySchoolClassesDatabase.SundaySchoolClass();
            sundaySchoolClass.ID = reader.GetInt32("id");
            sundaySchoolClass.ClassName = reader.GetString("class_name");
            sundaySchoolClass.BuildingName = reader.IsDBNull(reader.GetOrdinal("building_name")) ? string.Empty : reader.GetString("building_name");
            sundaySchoolClass.RoomNumber = reader.IsDBNull(reader.GetOrdinal("room_number")) ? string.Empty : reader.GetString("room_number");
            sundaySchoolClass.TeacherPersonIds = reader.IsDBNull(reader.GetOrdinal("teacher_ids")) ? string.Empty : reader.GetString("teacher_ids");
            sundaySchoolClass.ChildrenIds = reader.IsDBNull(reader.GetOrdinal("children_ids")) ? string.Empty : reader.GetString("children_ids");
            sundaySchoolClass.CreationDate = reader.GetDateTime("creation_date");
            sundaySchoolClass.Description = reader.IsDBNull(reader.GetOrdinal("description")) ? null : reader.GetString("description");
            sundaySchoolClass.FacilityRoomId = reader.IsDBNull(reader.GetOrdinal("facility_room_id")) ? (int?)null : reader.GetInt32("facility_room_id");
            sundaySchoolClass.AgeMin = reader.IsDBNull(reader.GetOrdinal("age_min")) ? (int?)null : reader.GetInt32("age_min");
            sundaySchoolClass.AgeMax = reader.IsDBNull(reader.GetOrdinal("age_max")) ? (int?)null : reader.GetInt32("age_max");
            sundaySchoolClass.GradeMin = ReadOptionalGrade(reader, "grade_min");
            sundaySchoolClass.GradeMax = ReadOptionalGrade(reader, "grade_max");
            // A NULL is_active reads as inactive, and any non-zero value reads as active.
            sundaySchoolClass.IsActive = !reader.IsDBNull(activeOrdinal) && reader.GetInt32(activeOrdinal) != 0;
            // The flag is looked up by scanning column names, so a result set without the column
            // still reads successfully.
            sundaySchoolClass.UseChurchSchedule = ReadUseChurchSchedule(reader);
            return sundaySchoolClass;
        }

        // A missing or empty column means the class follows the church schedule.
        private static bool ReadUseChurchSchedule(MySqlDataReader reader)
        {
            // The name is matched case-insensitively; an absent column or a NULL gives true, 0
            // gives false, and any other value gives true.
            for (int index = 0; index < reader.FieldCount; index++)
            {
                if (string.Equals(reader.GetName(index), "use_church_schedule", StringComparison.OrdinalIgnoreCase))
                {
                    if (reader.IsDBNull(index))
                    {
                        return true;
                    }
                    return reader.GetInt32(index) != 0;
                }
            }
            return true;
        }

        private static string? ReadOptionalGrade(MySqlDataReader reader, string column)
        {
            // An absent column, a NULL or a blank value all give null; " 3 " becomes "3".
            for (int index = 0; index < reader.FieldCount; index++)
            {
                if (string.Equals(reader.GetName(index), column, StringComparison.OrdinalIgnoreCase))
                {
                    if (reader.IsDBNull(index))
                    {
                        return null;
                    }
                    string grade = reader.GetString(index).Trim();
                    return grade.Length != 0 ? grade : null;
                }
            }
            return null;
        }

        // One-row setting that holds the school-year start date.
        private void EnsureGradeCutoffTable()
        {
            // The table is meant to hold one row with settings_id 1, and the column defaults of
            // month 9, day 1 match the fallback in ReadSchoolYearCutoff.
            const string sql =
                "CREATE TABLE IF NOT EXISTS sunday_school_grade_settings (" +
                "settings_id INT NOT NULL PRIMARY KEY, " +
                "cutoff_month TINYINT NOT NULL DEFAULT 9, " +
                "cutoff_day TINYINT NOT NULL DEFAULT 1)";
            using (MySqlCommand create = new MySqlCommand(sql, MelronorConnection))
            {
                TryEnsureTable(create);
            }
            // INSERT IGNORE adds row 1 only when it is missing, so a cutoff already edited in the
            // database is kept.
            using (MySqlCommand seed = new MySqlCommand(
                "INSERT IGNORE INTO sunday_school_grade_settings " +
                "(settings_id, cutoff_month, cutoff_day) VALUES (1, 9, 1);", MelronorConnection))
            {
                // Runs on the connection opened by EnsureSundaySchoolClassesTable; a failure goes
                // through TryRunSchemaStatement with this message.
                TryRunSchemaStatement(seed, "Schema step failed while seeding the school-year start date.");
            }
        }

        /// <summary>The setting's cutoff, normalised; September 1 when none was set.</summary>
        public void ReadSchoolYearCutoff(out int month, out int day)
        {
            // Defaults are set first, so a failed connect, a missing row or a read error all
            // return September 1.
            month = 9;
            day = 1;
            // This call also creates and seeds the settings table, so row 1 normally exists before
            // the read.
            CreateSundaySchoolClassesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT cutoff_month, cutoff_day FROM sunday_school_grade_settings " +
                    "WHERE settings_id = 1;", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        int readMonth = reader.GetInt32("cutoff_month");
                        int readDay = reader.GetInt32("cutoff_day");
                        // Stored values replace the defaults only when SchoolYear.IsValid accepts
                        // the pair; a pair it rejects leaves 9 and 1 in place.
                        if (SchoolYear.IsValid(readMonth, readDay))
                        {
                            month = readMonth;
                            day = readDay;
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                SimpleFileLogger.LogError("The school-year start date could not be read.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        #endregion
    }
}
