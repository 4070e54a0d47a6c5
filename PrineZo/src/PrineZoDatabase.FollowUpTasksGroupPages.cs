/*
 * Stores and reads three kinds of data in MySQL through the shared MelronorConnection: a per-user
 * flag for the feedback privacy warning, follow-up tasks with their history rows, and public group
 * pages with photos and an edit log. Most public methods follow one shape: check the input, make
 * sure the tables exist, open the connection, run parameterized commands, log and return a neutral
 * value (false, 0, null or an empty list) on any exception, and disconnect in finally. Tasks go
 * through BindTask on the way in and ReadTask on the way out, so both must stay aligned with the
 * column list. Saving a group page first reads the stored page so each field's old and new value
 * can be passed to Note, and undo sends an old text value back through that same save.
 */
using MySqlConnector;
using LorleVel.HostedDb;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Reads whether one user has dismissed the feedback privacy warning.
        /// </summary>
        public bool IsFeedbackPrivacyDismissed(int userId)
        {
            // A user id of zero or below reads as not dismissed without touching the database, so
            // the warning stays shown for such ids.
            if (userId <= 0) return false;
            // Table setup runs before this method connects and outside its try block, so an
            // exception thrown there is not caught by the logging catch below.
            EnsureFeedbackSchema();
            // A failed connect returns false, the same answer as a missing row, so callers cannot
            // tell the two cases apart.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using MySqlCommand cmd = new MySqlCommand("SELECT hide_warning FROM feedback_privacy WHERE user_id = @id", MelronorConnection);
                cmd.Parameters.AddWithValue("@id", userId);
                object v = MemberFieldRead.Value(cmd);
                // Both null and DBNull are checked, so a user with no row and a row whose
                // hide_warning is NULL both read as not dismissed.
                if (v == null || v == DBNull.Value) return false;
                // Any non-zero stored number counts as dismissed: 1 gives true, 0 gives false.
                // Invariant culture keeps the conversion of a string value independent of the
                // machine's locale.
                return Convert.ToInt32(v, CultureInfo.InvariantCulture) != 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The feedback privacy choice could not be read.", ex);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Saves the privacy choice for one user.
        /// </summary>
        public bool SetFeedbackPrivacyDismissed(int userId, bool dismissed)
        {
            // Same guard as the reader: ids of zero or below are refused without a database call.
            if (userId <= 0) return false;
            EnsureFeedbackSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    "INSERT INTO feedback_privacy (user_id, hide_warning) VALUES (@id, @flag) "
                    + "ON DUPLICATE KEY UPDATE hide_warning = @flag", MelronorConnection);
                cmd.Parameters.AddWithValue("@id", userId);
                // The flag is written as 1 or 0, which the reader's non-zero test turns back into
                // the same bool.
                cmd.Parameters.AddWithValue("@flag", dismissed ? 1 : 0);
                // Any positive affected-row count counts as success; the exact count reported
                // differs between a fresh insert and an update of an existing user_id row.
                return cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The feedback privacy choice could not be saved.", ex);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        //////////////////////////////////////////
        // Follow-up tasks.

        /// <summary>Ensures follow-up task tables exist, with its own connection.</summary>
        public void EnsureFollowUpTaskSchema()
        {
            // Unlike the other task methods, this wrapper opens and closes the connection itself;
            // code that already holds the connection calls EnsureFollowUpTaskSchemaCore directly.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try { EnsureFollowUpTaskSchemaCore(); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Saves a new follow-up task. Returns its id, 0 on failure.</summary>
        public int InsertFollowUpTask(FollowUpTaskRecord task)
        {
            // A failed connect returns 0, the same value as a failed insert in the catch below, so
            // 0 never names a real task.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                // Table creation runs inside the same connection and try block, so a schema error
                // is logged and returns 0 like any insert error.
                EnsureFollowUpTaskSchemaCore();
                using MySqlCommand cmd = new(
                    "INSERT INTO follow_up_tasks (subject_kind, subject_person_id, subject_household_id, subject_label, "
                    + "assignee_person_id, assignee_name, task_type, due_on, snooze_until, status, note, outcome_note, "
                    + "created_by_person_id, created_by_name, created_at, completed_at, completed_by_person_id, completed_by_name) "
                    + "VALUES (@kind, @person, @household, @label, @assignee, @assigneeName, @type, @due, @snooze, @status, "
                    + "@note, @outcome, @createdBy, @createdByName, @createdAt, @completedAt, @completedBy, @completedByName)",
                    MelronorConnection);
                // BindTask supplies every parameter this statement names; the column list here and
                // the parameter names bound there must stay in step.
                BindTask(cmd, task);
                cmd.ExecuteNonQuery();
                // LastInsertedId holds the AUTO_INCREMENT task_id produced by this insert,
                // narrowed to int to match the INT column.
                return (int)cmd.LastInsertedId;
            }
            catch (Exception ex) { SimpleFileLogger.LogError("A follow-up task could not be saved.", ex); return 0; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Updates an existing follow-up task by id.</summary>
        public bool UpdateFollowUpTask(FollowUpTaskRecord task)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                EnsureFollowUpTaskSchemaCore();
                using MySqlCommand cmd = new(
                    "UPDATE follow_up_tasks SET subject_kind=@kind, subject_person_id=@person, subject_household_id=@household, "
                    + "subject_label=@label, assignee_person_id=@assignee, assignee_name=@assigneeName, task_type=@type, "
                    + "due_on=@due, snooze_until=@snooze, status=@status, note=@note, outcome_note=@outcome, "
                    + "completed_at=@completedAt, completed_by_person_id=@completedBy, completed_by_name=@completedByName "
                    + "WHERE task_id=@id",
                    MelronorConnection);
                // BindTask also binds @createdBy, @createdByName and @createdAt, which the SET
                // list does not use, so the creator fields never change after insert.
                BindTask(cmd, task);
                cmd.Parameters.AddWithValue("@id", task.TaskId);
                // Zero affected rows, for example an unknown task_id, gives false, as does any
                // exception.
                return cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex) { SimpleFileLogger.LogError("A follow-up task could not be updated.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Loads one follow-up task by id. Null when not found.</summary>
        public FollowUpTaskRecord ReadFollowUpTask(int taskId)
        {
            // Scans the full result of ListFollowUpTasks, so the same filters apply: a task whose
            // subject person is gone or not active is reported as not found, and a failed list
            // read also gives null.
            foreach (FollowUpTaskRecord task in ListFollowUpTasks())
                if (task.TaskId == taskId) return task;
            return null;
        }

        /// <summary>Lists every follow-up task, oldest due first.</summary>
        public List<FollowUpTaskRecord> ListFollowUpTasks()
        {
            List<FollowUpTaskRecord> rows = new();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return rows;
            try
            {
                // The query keeps tasks with no subject person (id NULL or 0) and tasks whose
                // subject still has a row in people, sorted by due date and then task_id, so tasks
                // due the same day come out in insert order.
                EnsureFollowUpTaskSchemaCore();
                using MySqlCommand cmd = new(
                    "SELECT task_id, subject_kind, subject_person_id, subject_household_id, subject_label, "
                    + "assignee_person_id, assignee_name, task_type, due_on, snooze_until, status, note, outcome_note, "
                    + "created_by_person_id, created_by_name, created_at, completed_at, completed_by_person_id, completed_by_name "
                    + "FROM follow_up_tasks WHERE subject_person_id IS NULL OR subject_person_id = 0 OR EXISTS "
                    + "(SELECT 1 FROM people person_still_here WHERE person_still_here.PersonId = follow_up_tasks.subject_person_id) "
                    + "ORDER BY due_on, task_id",
                    MelronorConnection);
                using MySqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read()) rows.Add(ReadTask(reader));
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Follow-up tasks could not be listed.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            // This runs after the connection is closed and even when the query failed, in which
            // case rows is empty and nothing is removed. The deceased ids are fetched from
            // PeopleDatabase.
            var deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
            // PersonStatus.IsActive decides per task from its SubjectPersonId and the deceased
            // ids; every task for which it returns false is dropped from the result.
            rows.RemoveAll(task => !PersonStatus.IsActive(task.SubjectPersonId, deceased));
            return rows;
        }

        /// <summary>Saves one history row for a follow-up task.</summary>
        public void InsertFollowUpTaskHistory(FollowUpTaskEvent row)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                EnsureFollowUpTaskSchemaCore();
                using MySqlCommand cmd = new(
                    "INSERT INTO follow_up_task_history (task_id, kind, actor_person_id, actor_name, detail, happened_at) "
                    + "VALUES (@task, @kind, @actor, @name, @detail, @when)",
                    MelronorConnection);
                cmd.Parameters.AddWithValue("@task", row.TaskId);
                // Text is cut to the VARCHAR widths of follow_up_task_history (kind 32, actor_name
                // 120, detail 500); a null becomes an empty string through TrimTaskText.
                cmd.Parameters.AddWithValue("@kind", TrimTaskText(row.Kind, 32));
                cmd.Parameters.AddWithValue("@actor", row.ActorPersonId);
                cmd.Parameters.AddWithValue("@name", TrimTaskText(row.ActorName, 120));
                cmd.Parameters.AddWithValue("@detail", TrimTaskText(row.Detail, 500));
                // HappenedAt is stored with its time of day, unlike task due and snooze dates,
                // which BindTask cuts to the date.
                cmd.Parameters.AddWithValue("@when", row.HappenedAt);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Follow-up task history could not be saved.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Lists the history rows for one task, oldest first.</summary>
        public List<FollowUpTaskEvent> ListFollowUpTaskHistory(int taskId)
        {
            List<FollowUpTaskEvent> rows = new();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return rows;
            try
            {
                EnsureFollowUpTaskSchemaCore();
                using MySqlCommand cmd = new(
                    "SELECT task_id, kind, actor_person_id, actor_name, detail, happened_at "
                    + "FROM follow_up_task_history WHERE task_id=@task ORDER BY happened_at, history_id",
                    MelronorConnection);
                // Only history rows whose task_id equals the given id are read; an id with no rows
                // gives an empty list.
                cmd.Parameters.AddWithValue("@task", taskId);
                using MySqlDataReader reader = cmd.ExecuteReader();
                // Rows arrive by happened_at, with history_id ordering events stamped at the same
                // moment. A NULL happened_at would map to DateTime.MinValue.
                while (reader.Read()) rows.Add(new FollowUpTaskEvent
                {
                    TaskId = ReadInt(reader, "task_id"),
                    Kind = ReadString(reader, "kind"),
                    ActorPersonId = ReadInt(reader, "actor_person_id"),
                    ActorName = ReadString(reader, "actor_name"),
                    Detail = ReadString(reader, "detail"),
                    HappenedAt = ReadDate(reader, "happened_at") ?? DateTime.MinValue
                });
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Follow-up task history could not be listed.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            // On a failed connect or query the caller gets an empty list, the same as for a task
            // with no history.
            return rows;
        }

        /// <summary>Body of follow-up task schema setup. Caller holds the connection.</summary>
        private void EnsureFollowUpTaskSchemaCore()
        {
            // CREATE TABLE IF NOT EXISTS leaves existing tables and their data as they are, so
            // this can run on every call. The column widths here are the limits BindTask trims to:
            // 16 for kind, type and status, 120 for names, 200 for the label, 500 for notes. The
            // three extra indexes lead with assignee, subject person and subject household, each
            // followed by status.
            TryEnsureTable(new MySqlCommand(
                "CREATE TABLE IF NOT EXISTS follow_up_tasks (" +
                "task_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                "subject_kind VARCHAR(16) NOT NULL," +
                "subject_person_id INT NOT NULL," +
                "subject_household_id INT NOT NULL," +
                "subject_label VARCHAR(200) NOT NULL," +
                "assignee_person_id INT NOT NULL," +
                "assignee_name VARCHAR(120) NOT NULL," +
                "task_type VARCHAR(16) NOT NULL," +
                "due_on DATE NOT NULL," +
                "snooze_until DATE NULL," +
                "status VARCHAR(16) NOT NULL," +
                "note VARCHAR(500) NULL," +
                "outcome_note VARCHAR(500) NULL," +
                "created_by_person_id INT NOT NULL," +
                "created_by_name VARCHAR(120) NULL," +
                "created_at DATETIME NOT NULL," +
                "completed_at DATETIME NULL," +
                "completed_by_person_id INT NOT NULL," +
                "completed_by_name VARCHAR(120) NULL," +
                "KEY idx_follow_task_assignee (assignee_person_id, status, due_on)," +
                "KEY idx_follow_task_person (subject_person_id, status)," +
                "KEY idx_follow_task_household (subject_household_id, status)" +
                ") ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

            // The index on (task_id, happened_at) matches the WHERE and ORDER BY of
            // ListFollowUpTaskHistory.
            TryEnsureTable(new MySqlCommand(
                "CREATE TABLE IF NOT EXISTS follow_up_task_history (" +
                "history_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                "task_id INT NOT NULL," +
                "kind VARCHAR(32) NOT NULL," +
                "actor_person_id INT NOT NULL," +
                "actor_name VARCHAR(120) NULL," +
                "detail VARCHAR(500) NULL," +
                "happened_at DATETIME NOT NULL," +
                "KEY idx_follow_task_history (task_id, happened_at)" +
                ") ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));
        }

        /// <summary>Folds open follow-up tasks into the overdue wall list.</summary>
        private void ReadFollowUpTasks(List<OverdueWorkItem> items, DateTime now)
        {
            try
            {
                // No connect or disconnect happens here. The caller must already hold an open
                // MelronorConnection, and a failure only logs and adds nothing to items.
                EnsureFollowUpTaskSchemaCore();
                using MySqlCommand cmd = new(
                    "SELECT task_id, subject_kind, subject_person_id, subject_household_id, subject_label, "
                    + "assignee_person_id, assignee_name, task_type, due_on, snooze_until, status, note, outcome_note, "
                    + "created_by_person_id, created_by_name, created_at, completed_at, completed_by_person_id, completed_by_name "
                    + "FROM follow_up_tasks WHERE status='open' AND (subject_person_id IS NULL OR subject_person_id = 0 OR EXISTS "
                    + "(SELECT 1 FROM people person_still_here WHERE person_still_here.PersonId = follow_up_tasks.subject_person_id))",
                    MelronorConnection);
                using MySqlDataReader reader = cmd.ExecuteReader();
                // Only rows with status 'open' reach this list. FollowUpTaskRules.OverdueItems
                // then picks items from them against now, and those are appended to the caller's
                // list rather than replacing it.
                List<FollowUpTaskRecord> tasks = new();
                while (reader.Read()) tasks.Add(ReadTask(reader));
                items.AddRange(FollowUpTaskRules.OverdueItems(tasks, now));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Follow-up tasks could not be read for overdue alerts.", ex);
            }
        }

        /// <summary>
        /// Maps one row of the task column list to a record by column name, so column order in the
        /// SELECT does not matter. created_at and due_on fall back to DateTime.MinValue when null,
        /// while snooze_until and completed_at stay null.
        /// </summary>
        private static FollowUpTaskRecord ReadTask(MySqlDataReader reader)
        {
            return new FollowUpTaskRecord
            {
                TaskId = ReadInt(reader, "task_id"),
                SubjectKind = ReadString(reader, "subject_kind"),
                SubjectPersonId = ReadInt(reader, "subject_person_id"),
                SubjectHouseholdId = ReadInt(reader, "subject_household_id"),
                SubjectLabel = ReadString(reader, "subject_label"),
                AssigneePersonId = ReadInt(reader, "assignee_person_id"),
                AssigneeName = ReadString(reader, "assignee_name"),
                TaskType = ReadString(reader, "task_type"),
                DueOn = ReadDate(reader, "due_on") ?? DateTime.MinValue,
                SnoozeUntil = ReadDate(reader, "snooze_until"),
                Status = ReadString(reader, "status"),
                Note = ReadString(reader, "note"),
                OutcomeNote = ReadString(reader, "outcome_note"),
                CreatedByPersonId = ReadInt(reader, "created_by_person_id"),
                CreatedByName = ReadString(reader, "created_by_name"),
                CreatedAt = ReadDate(reader, "created_at") ?? DateTime.MinValue,
                CompletedAt = ReadDate(reader, "completed_at"),
                CompletedByPersonId = ReadInt(reader, "completed_by_person_id"),
                CompletedByName = ReadString(reader, "completed_by_name")
            };
        }

        private static void BindTask(MySqlCommand command, FollowUpTaskRecord task)
        {
            command.Parameters.AddWithValue("@kind", TrimTaskText(task.SubjectKind, 16));
            command.Parameters.AddWithValue("@person", task.SubjectPersonId);
            command.Parameters.AddWithValue("@household", task.SubjectHouseholdId);
            command.Parameters.AddWithValue("@label", TrimTaskText(task.SubjectLabel, 200));
            command.Parameters.AddWithValue("@assignee", task.AssigneePersonId);
            command.Parameters.AddWithValue("@assigneeName", TrimTaskText(task.AssigneeName, 120));
            command.Parameters.AddWithValue("@type", TrimTaskText(task.TaskType, 16));
            // A DueOn at 14:30 is sent as the same day at 00:00, matching the DATE column.
            command.Parameters.AddWithValue("@due", task.DueOn.Date);
            command.Parameters.AddWithValue("@snooze", task.SnoozeUntil.HasValue ? task.SnoozeUntil.Value.Date : DBNull.Value);
            command.Parameters.AddWithValue("@status", TrimTaskText(task.Status, 16));
            command.Parameters.AddWithValue("@note", TrimTaskText(task.Note, 500));
            command.Parameters.AddWithValue("@outcome", TrimTaskText(task.OutcomeNote, 500));
            command.Parameters.AddWithValue("@createdBy", task.CreatedByPersonId);
            command.Parameters.AddWithValue("@createdByName", TrimTaskText(task.CreatedByName, 120));
            // An unset CreatedAt (DateTime.MinValue) is replaced with the local time now; on
            // updates this value is bound but not written.
            command.Parameters.AddWithValue("@createdAt", task.CreatedAt == DateTime.MinValue ? DateTime.Now : task.CreatedAt);
            command.Parameters.AddWithValue("@completedAt", task.CompletedAt.HasValue ? task.CompletedAt.Value : DBNull.Value);
            command.Parameters.AddWithValue("@completedBy", task.CompletedByPersonId);
            command.Parameters.AddWithValue("@completedByName", TrimTaskText(task.CompletedByName, 120));
        }

        /// <summary>
        /// Null becomes an empty string, so text parameters bound through this helper are never
        /// null. Cutting counts chars: with limit 16, a 20-char status keeps its first 16.
        /// </summary>
        private static string TrimTaskText(string value, int limit)
        {
            value ??= string.Empty;
            return value.Length <= limit ? value : value.Substring(0, limit);
        }

        /// <summary>
        /// Create the group page tables.
        /// </summary>
        public void EnsureGroupPageTables()
        {
            // Opens and closes its own connection; the group page methods below call it before
            // they connect, outside their own try block.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // Each statement in GroupPageSchema.Tables goes through TryEnsureTable in turn; an
                // exception escaping that call ends the loop, is logged, and leaves the later
                // statements unrun.
                foreach (string q in GroupPageSchema.Tables)
                {
                    using MySqlCommand cmd = new MySqlCommand(q, MelronorConnection);
                    TryEnsureTable(cmd);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Create group page tables failed", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Read the page toggles and the two text blocks for one group.
        /// </summary>
        public GroupPageRecord LoadGroupPage(string groupType, int groupId)
        {
            // The record starts with only the group keys set, so an unknown group, a bad id, a
            // failed connect, no stored row or an error all return it with nothing loaded.
            GroupPageRecord r = new GroupPageRecord { GroupType = groupType, GroupId = groupId };
            // Only group types that KnownGroup accepts and positive ids reach the database.
            if (!KnownGroup(groupType) || groupId <= 0) return r;
            EnsureGroupPageTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return r;
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    "SELECT show_map, show_time, show_ages, show_teacher, show_study, show_activities, " +
                    "show_photos, show_prayer, study_text, activities_text " +
                    "FROM group_pages WHERE group_type = @type AND group_id = @id LIMIT 1", MelronorConnection);
                cmd.Parameters.AddWithValue("@type", groupType);
                cmd.Parameters.AddWithValue("@id", groupId);
                using MySqlDataReader rd = cmd.ExecuteReader();
                // No row means no page has been saved for this group yet, and the bare record is
                // returned.
                if (!rd.Read()) return r;
                // Columns are read by position, so indexes 0 to 9 must follow the SELECT order.
                // GroupFlag turns a NULL toggle into true.
                r.ShowMap = GroupFlag(rd, 0);
                r.ShowTime = GroupFlag(rd, 1);
                r.ShowAges = GroupFlag(rd, 2);
                r.ShowTeacher = GroupFlag(rd, 3);
                r.ShowStudy = GroupFlag(rd, 4);
                r.ShowActivities = GroupFlag(rd, 5);
                r.ShowPhotos = GroupFlag(rd, 6);
                r.ShowPrayer = GroupFlag(rd, 7);
                // The two text blocks sit at positions 8 and 9 and are read through Text.
                r.StudyText = Text(rd, 8);
                r.ActivitiesText = Text(rd, 9);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Read group page failed", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
            // The record is returned after disconnecting, whether or not the read succeeded.
            return r;
        }

        /// <summary>
        /// Save a group's page. Every change also lands in group_page_edits,
        /// which is what the undo list is built from.
        /// </summary>
        public void SaveGroupPage(GroupPageRecord record, int personId, string personName)
        {
            // Invalid input returns without saving or logging anything.
            if (record == null || !KnownGroup(record.GroupType) || record.GroupId <= 0) return;
            // The stored page is read before anything is written so each field's earlier value can
            // be logged after the save; LoadGroupPage opens and closes its own connection, which
            // is why this comes before the connect below.
            GroupPageRecord previous = LoadGroupPage(record.GroupType, record.GroupId);
            // Both text blocks pass through GroupClip before the write, so the stored text and the
            // new value given to Note are the clipped form.
            record.StudyText = GroupClip(record.StudyText);
            record.ActivitiesText = GroupClip(record.ActivitiesText);
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // When the insert hits a duplicate key, VALUES(col) copies each new value into the
                // existing row, so all eight toggles and both texts are overwritten together.
                using (MySqlCommand cmd = new MySqlCommand(
                    "INSERT INTO group_pages (group_type, group_id, show_map, show_time, show_ages, show_teacher, show_study, " +
                    "show_activities, show_photos, show_prayer, study_text, activities_text) VALUES (@type, @id, @map, @time, " +
                    "@ages, @teacher, @study, @activities, @photos, @prayer, @studyText, @activitiesText) " +
                    "ON DUPLICATE KEY UPDATE show_map = VALUES(show_map), show_time = VALUES(show_time), show_ages = VALUES(show_ages), " +
                    "show_teacher = VALUES(show_teacher), show_study = VALUES(show_study), show_activities = VALUES(show_activities), " +
                    "show_photos = VALUES(show_photos), show_prayer = VALUES(show_prayer), study_text = VALUES(study_text), " +
                    "activities_text = VALUES(activities_text)", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@type", record.GroupType);
                    cmd.Parameters.AddWithValue("@id", record.GroupId);
                    cmd.Parameters.AddWithValue("@map", record.ShowMap ? 1 : 0);
                    cmd.Parameters.AddWithValue("@time", record.ShowTime ? 1 : 0);
                    cmd.Parameters.AddWithValue("@ages", record.ShowAges ? 1 : 0);
                    cmd.Parameters.AddWithValue("@teacher", record.ShowTeacher ? 1 : 0);
                    cmd.Parameters.AddWithValue("@study", record.ShowStudy ? 1 : 0);
                    cmd.Parameters.AddWithValue("@activities", record.ShowActivities ? 1 : 0);
                    cmd.Parameters.AddWithValue("@photos", record.ShowPhotos ? 1 : 0);
                    cmd.Parameters.AddWithValue("@prayer", record.ShowPrayer ? 1 : 0);
                    cmd.Parameters.AddWithValue("@studyText", record.StudyText);
                    cmd.Parameters.AddWithValue("@activitiesText", record.ActivitiesText);
                    cmd.ExecuteNonQuery();
                }
                // Note is called for each of the ten fields with its old and new value, toggles as
                // "0" or "1". These calls run only after the page write succeeds, since an
                // exception there jumps to the catch.
                Note(record.GroupType, record.GroupId, "show_map", previous.ShowMap ? "1" : "0", record.ShowMap ? "1" : "0", personId, personName);
                Note(record.GroupType, record.GroupId, "show_time", previous.ShowTime ? "1" : "0", record.ShowTime ? "1" : "0", personId, personName);
                Note(record.GroupType, record.GroupId, "show_ages", previous.ShowAges ? "1" : "0", record.ShowAges ? "1" : "0", personId, personName);
                Note(record.GroupType, record.GroupId, "show_teacher", previous.ShowTeacher ? "1" : "0", record.ShowTeacher ? "1" : "0", personId, personName);
                Note(record.GroupType, record.GroupId, "show_study", previous.ShowStudy ? "1" : "0", record.ShowStudy ? "1" : "0", personId, personName);
                Note(record.GroupType, record.GroupId, "show_activities", previous.ShowActivities ? "1" : "0", record.ShowActivities ? "1" : "0", personId, personName);
                Note(record.GroupType, record.GroupId, "show_photos", previous.ShowPhotos ? "1" : "0", record.ShowPhotos ? "1" : "0", personId, personName);
                Note(record.GroupType, record.GroupId, "show_prayer", previous.ShowPrayer ? "1" : "0", record.ShowPrayer ? "1" : "0", personId, personName);
                Note(record.GroupType, record.GroupId, "study_text", previous.StudyText, record.StudyText, personId, personName);
                Note(record.GroupType, record.GroupId, "activities_text", previous.ActivitiesText, record.ActivitiesText, personId, personName);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Save group page failed", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>List the photos shown on a group's page, in order.</summary>
        public List<GroupPagePhotoRow> ListGroupPagePhotos(string groupType, int groupId)
        {
            List<GroupPagePhotoRow> rows = new List<GroupPagePhotoRow>();
            if (!KnownGroup(groupType) || groupId <= 0) return rows;
            EnsureGroupPageTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return rows;
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    "SELECT photo_id, caption, approved FROM group_page_photos " +
                    "WHERE group_type = @type AND group_id = @id ORDER BY sort_order, photo_id", MelronorConnection);
                cmd.Parameters.AddWithValue("@type", groupType);
                cmd.Parameters.AddWithValue("@id", groupId);
                using MySqlDataReader rd = cmd.ExecuteReader();
                // Photos come back by sort_order with photo_id ordering ties; only id, caption and
                // approved are read, not the image bytes.
                while (rd.Read())
                    rows.Add(new GroupPagePhotoRow { PhotoId = rd.GetInt32(0), Caption = Text(rd, 1), Approved = GroupFlag(rd, 2) });
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Read group page photos failed", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
            return rows;
        }

        /// <summary>Add a JPEG photo to a group's page.</summary>
        public int AddGroupPagePhoto(string groupType, int groupId, byte[] jpeg, string caption, int personId, string personName)
        {
            // Refuses a null or empty image and any larger than 8 * 1024 * 1024 = 8,388,608 bytes,
            // returning 0 as for a failed save.
            if (!KnownGroup(groupType) || groupId <= 0 || jpeg == null || jpeg.Length == 0 || jpeg.Length > 8 * 1024 * 1024) return 0;
            EnsureGroupPageTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                // The caption is trimmed and cut to 255 chars; a 300-char caption keeps its first
                // 255.
                caption = (caption ?? string.Empty).Trim();
                if (caption.Length > 255) caption = caption.Substring(0, 255);
                using MySqlCommand cmd = new MySqlCommand(
                    "INSERT INTO group_page_photos (group_type, group_id, image_blob, mime, caption, uploaded_by, uploaded_name, approved, approved_by, approved_name, approved_at) " +
                    "VALUES (@type, @id, @image, 'image/jpeg', @caption, @person, @name, 1, @person, @name, CURRENT_TIMESTAMP)", MelronorConnection);
                // The row is stored already approved, with the uploader recorded as approver and
                // the server's CURRENT_TIMESTAMP as the approval time.
                cmd.Parameters.AddWithValue("@type", groupType);
                cmd.Parameters.AddWithValue("@id", groupId);
                // The image parameter is typed explicitly as MediumBlob rather than inferred by
                // AddWithValue.
                cmd.Parameters.Add("@image", MySqlDbType.MediumBlob).Value = jpeg;
                cmd.Parameters.AddWithValue("@caption", caption);
                cmd.Parameters.AddWithValue("@person", personId);
                cmd.Parameters.AddWithValue("@name", personName ?? string.Empty);
                cmd.ExecuteNonQuery();
                // The new photo id is taken from this insert before the edit-log call.
                int photoId = (int)cmd.LastInsertedId;
                // The edit log gets an empty old value and the caption as the new value, or the
                // word photo when the caption is empty.
                Note(groupType, groupId, "photo", string.Empty, caption.Length == 0 ? "photo" : caption, personId, personName);
                return photoId;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Save group page photo failed", ex);
                return 0;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Remove a photo from a group's page.</summary>
        public void RemoveGroupPagePhoto(int photoId, string groupType, int groupId, int personId, string personName)
        {
            if (photoId <= 0 || !KnownGroup(groupType) || groupId <= 0) return;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    "DELETE FROM group_page_photos WHERE photo_id = @photo AND group_type = @type AND group_id = @id", MelronorConnection);
                // The delete also matches group type and id, so a photo id from another group
                // removes nothing.
                cmd.Parameters.AddWithValue("@photo", photoId);
                cmd.Parameters.AddWithValue("@type", groupType);
                cmd.Parameters.AddWithValue("@id", groupId);
                cmd.ExecuteNonQuery();
                // The log entry is written after the delete runs, with the photo id as old value
                // and an empty new value.
                Note(groupType, groupId, "photo_remove", photoId.ToString(CultureInfo.InvariantCulture), string.Empty, personId, personName);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Remove group page photo failed", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>List a group's saving history, newest first, for the undo sheet.</summary>
        public List<GroupPageEditRow> ListGroupPageEdits(string groupType, int groupId)
        {
            List<GroupPageEditRow> rows = new List<GroupPageEditRow>();
            if (!KnownGroup(groupType) || groupId <= 0) return rows;
            EnsureGroupPageTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return rows;
            try
            {
                using MySqlCommand cmd = new MySqlCommand(
                    "SELECT edit_id, field_name, old_text, new_text, person_name, changed_at FROM group_page_edits " +
                    "WHERE group_type = @type AND group_id = @id ORDER BY edit_id DESC LIMIT 40", MelronorConnection);
                // Returns at most the 40 newest entries, highest edit_id first.
                cmd.Parameters.AddWithValue("@type", groupType);
                cmd.Parameters.AddWithValue("@id", groupId);
                using MySqlDataReader rd = cmd.ExecuteReader();
                // A NULL changed_at becomes DateTime.MinValue; the other text columns go through
                // Text.
                while (rd.Read())
                    rows.Add(new GroupPageEditRow
                    {
                        EditId = rd.GetInt32(0),
                        FieldName = Text(rd, 1),
                        OldText = Text(rd, 2),
                        NewText = Text(rd, 3),
                        PersonName = Text(rd, 4),
                        ChangedAt = rd.IsDBNull(5) ? DateTime.MinValue : rd.GetDateTime(5)
                    });
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Read group page history failed", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
            return rows;
        }

        /// <summary>Put back the text a group had before one saved change.</summary>
        public bool UndoGroupPageEdit(int editId, string groupType, int groupId, int personId, string personName)
        {
            // Bad input returns false before the tables are checked or a connection opens.
            if (editId <= 0 || !KnownGroup(groupType) || groupId <= 0) return false;
            GroupPageEditRow row = null;
            EnsureGroupPageTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    "SELECT field_name, old_text FROM group_page_edits WHERE edit_id = @edit AND group_type = @type AND group_id = @id LIMIT 1",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@edit", editId);
                    cmd.Parameters.AddWithValue("@type", groupType);
                    cmd.Parameters.AddWithValue("@id", groupId);
                    using MySqlDataReader rd = cmd.ExecuteReader();
                    // Only field_name and old_text are read, and the edit must belong to the given
                    // group, so an edit id from another group leaves row null.
                    if (rd.Read()) row = new GroupPageEditRow { FieldName = Text(rd, 0), OldText = Text(rd, 1) };
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Read group page history row failed", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
            // Only the two text fields can be undone; a toggle or photo entry, an unknown edit, or
            // a failed read returns false.
            if (row == null || (row.FieldName != "study_text" && row.FieldName != "activities_text")) return false;
            // The current page is reloaded so every toggle and the other text keep their present
            // values; only the one text field is replaced.
            GroupPageRecord current = LoadGroupPage(groupType, groupId);
            if (row.FieldName == "study_text") current.StudyText = row.OldText;
            else current.ActivitiesText = row.OldText;
            // Going through SaveGroupPage clips the text again and writes new edit-log entries, so
            // the undo itself appears as a newer edit that can in turn be undone.
            SaveGroupPage(current, personId, personName);
            return true;
        }

        /// <summary>The three groups that get a public page.</summary>
        private static bool KnownGroup(string groupType)
        {
            // Exact, case-sensitive match on three group names; "Choir", for example, is rejected.
            return groupType == "sunday-school" || groupType == "choir" || groupType == "youth";
        }

        /// <summary>A null flag counts as shown.</summary>
        private static bool GroupFlag(MySqlDataReader reader, int index)
        {
            // NULL counts as true; otherwise any non-zero number is true, so 0 gives false and 1
            // gives true.
            if (reader.IsDBNull(index)) return true;
            return Convert.ToInt32(reader.GetValue(index), CultureInfo.InvariantCulture) != 0;
        }
    }
}
