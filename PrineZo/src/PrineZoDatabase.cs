/*
 * Database access code for a church database, built around a one-time cleanup of directory display
 * settings and a set of benevolence tables. The cleanup first checks that the open database has
 * the name configured for tenant 1 and that the needed columns exist. It then reads people and
 * households, passes them to DirectoryDisplayOptIn.Plan, and in one transaction clears the chosen
 * flags in batches and records the job in schema_once. The benevolence members create and extend
 * their tables, then read or write a single members-only settings row. Each public method connects
 * through ConnectToMySqlDatabase and disconnects in finally, while the private helpers expect
 * MelronorConnection to be open already.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Database access for the Melronor church data.
    /// </summary>
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Static, so it is shared by every instance and thread in the process. It is set only
        /// after the cleanup commits or after schema_once shows the job is already recorded, so a
        /// failed or skipped run is tried again on the next call.
        /// </summary>
        private static bool _melronorDirectoryOptInCleanupDone;

        /// <summary>
        /// Instance flag, so it starts false again on each new PrineZoDatabase, unlike the static
        /// flags in this class.
        /// </summary>
        private bool _childrenTableReady;

        // Authorized pickup schema, added once and remembered so the guest screen is not
        // re-checking it on every read.
        private bool _authorizedPickupTableReady;

        /// <summary>
        /// Static and not thread-static, so every thread sees the same value, unlike the per-thread
        /// connection fields below.
        /// </summary>
        private static string _connectionOverride;

        // Each thread gets its own connection: MySqlConnection is not safe for concurrent use.
        [ThreadStatic] private static MySqlConnection _threadConnection;

        // Nested connections share the thread.
        [ThreadStatic] private static int _threadConnectionDepth;
        /// <summary>
        /// Thread-static with no initializer, so each new thread starts with null here and
        /// default(DateTime) in the field below.
        /// </summary>
        [ThreadStatic] private static string _threadConnectionString;
        [ThreadStatic] private static DateTime _threadConnectionUsedUtc;

        /// <summary>
        /// Selects five columns in a fixed order, so readers of this query depend on PersonId being
        /// ordinal 0 through PreferredName at ordinal 4.
        /// </summary>
        public const string PeopleNameSql = "SELECT PersonId, FamilyId, FirstName, LastName, PreferredName FROM people";

        /// <summary>
        /// Filter fragment that expects the prayer table under the alias p. A row passes when
        /// active is 1, staff_only and class_private are 0 or NULL, and approval_status is NULL or
        /// exactly 'Approved'. For example, a row with approval_status 'Pending' is left out.
        /// </summary>
        public const string MemberPrayerVisibleSql = "p.active = 1 AND (p.staff_only = 0 OR p.staff_only IS NULL) AND (p.class_private = 0 OR p.class_private IS NULL) AND (p.approval_status IS NULL OR p.approval_status = 'Approved')";

        /// <summary>
        /// Filter fragment that expects aliases p, c and g and allows three cases: neither class_id
        /// nor notification_id is set; only class_id is set and the class c is active; or only
        /// notification_id is set and g is active. A row with class_id 5 and notification_id 3
        /// matches no case and is left out.
        /// </summary>
        public const string MemberPrayerOwnerSql = "(((p.class_id IS NULL OR p.class_id = 0) AND (p.notification_id IS NULL OR p.notification_id = 0)) OR (p.class_id > 0 AND (p.notification_id IS NULL OR p.notification_id = 0) AND c.is_active <> 0) OR (p.notification_id > 0 AND (p.class_id IS NULL OR p.class_id = 0) AND g.IsActive <> 0))";


        /// <summary>
        /// Private constants whose callers are in other members of this partial class; the values
        /// here are their only definition.
        /// </summary>
        private const int NotificationPrimarySlotId = 1;
        private const int OverdueClaimMinutes = 15;

        /// <summary>
        /// Per-instance schema flags, so each new PrineZoDatabase checks its schema again once.
        /// </summary>
        private bool _teacherPersonLinkReady;
        private bool _birthdayPersonLinkReady;
        private bool _anniversaryPersonLinkReady;
        private bool _prayerPeopleTableReady;

        /// <summary>
        /// CREATE TABLE IF NOT EXISTS makes this safe to run every time; an existing table keeps
        /// its columns even if this text changes.
        /// </summary>
        public const string CreateProPresenterRequestsSql = @"
            CREATE TABLE IF NOT EXISTS propresenter_requests (
                id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                kind VARCHAR(40) NOT NULL,
                pickup_code VARCHAR(32) NOT NULL,
                message_text VARCHAR(500) NOT NULL,
                requested_by VARCHAR(120) NOT NULL,
                requested_at DATETIME NOT NULL,
                status VARCHAR(20) NOT NULL,
                resolved_by VARCHAR(120) NULL,
                resolved_at DATETIME NULL
            )";

        /// <summary>
        /// The (service_date, id) key lets one day's slides be read back in insert order without a
        /// full scan.
        /// </summary>
        public const string CreateProPresenterSlideLogSql = @"
            CREATE TABLE IF NOT EXISTS propresenter_slide_log (
                id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                shown_at DATETIME NOT NULL,
                service_date DATE NOT NULL,
                presentation VARCHAR(240) NOT NULL,
                slide_index INT NULL,
                slide_label VARCHAR(240) NOT NULL,
                KEY idx_propresenter_slide_log_day (service_date, id)
            )";

        /// <summary>
        /// The (status, alert_id) key serves lookups by status in id order; created_at fills itself
        /// from the server clock when an insert leaves it out.
        /// </summary>
        public const string CreateStageUrgentAlertsSql = @"
            CREATE TABLE IF NOT EXISTS stage_urgent_alerts (
                alert_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                action VARCHAR(16) NOT NULL,
                message VARCHAR(120) NOT NULL,
                actor VARCHAR(200) NOT NULL,
                person_id INT NULL,
                source VARCHAR(16) NOT NULL,
                status VARCHAR(16) NOT NULL,
                detail VARCHAR(500) NOT NULL,
                created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                handled_at DATETIME NULL,
                KEY idx_stage_urgent_alerts_status (status, alert_id)
            )";

        public const int SundaySchoolRegularAttendanceCount = 2;

        /// <summary>
        /// Per-instance flag, like the other readiness flags, so it does not carry over to a new
        /// instance.
        /// </summary>
        private bool _sundaySchoolRosterReady;

        /// <summary>
        /// Its foreign keys point at sunday_school_classes and people, so those tables must exist
        /// before this runs. The unique (class_id, person_id) key allows one enrollment row per
        /// person per class, and deleting a class or person removes their enrollments.
        /// </summary>
        private const string SundaySchoolEnrollmentCreateSql = @"
            CREATE TABLE IF NOT EXISTS sunday_school_enrollment (
                enrollment_id INT AUTO_INCREMENT PRIMARY KEY,
                class_id INT NOT NULL,
                person_id INT NOT NULL,
                status VARCHAR(20) NOT NULL DEFAULT 'Active',
                enrolled_on DATE NOT NULL,
                ended_on DATE NULL,
                UNIQUE KEY uk_ss_enroll_class_person (class_id, person_id),
                CONSTRAINT fk_ss_enroll_class FOREIGN KEY (class_id) REFERENCES sunday_school_classes(id) ON DELETE CASCADE,
                CONSTRAINT fk_ss_enroll_person FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE
            );";

        /// <summary>
        /// The unique (class_id, session_date) key allows one session per class per day. A deleted
        /// taker leaves the session with taken_by_person_id set to NULL instead of deleting it.
        /// </summary>
        private const string SundaySchoolSessionCreateSql = @"
            CREATE TABLE IF NOT EXISTS sunday_school_sessions (
                session_id INT AUTO_INCREMENT PRIMARY KEY,
                class_id INT NOT NULL,
                session_date DATE NOT NULL,
                taken_by_person_id INT NULL,
                notes VARCHAR(500) NULL,
                UNIQUE KEY uk_ss_session_class_date (class_id, session_date),
                CONSTRAINT fk_ss_session_class FOREIGN KEY (class_id) REFERENCES sunday_school_classes(id) ON DELETE CASCADE,
                CONSTRAINT fk_ss_session_taken_by FOREIGN KEY (taken_by_person_id) REFERENCES people(PersonId) ON DELETE SET NULL
            );";

        /// <summary>
        /// References sunday_school_sessions, so it must be created after
        /// SundaySchoolSessionCreateSql. The unique (session_id, person_id) key allows one
        /// attendance row per person per session, and deleting a session or person deletes their
        /// attendance rows.
        /// </summary>
        private const string SundaySchoolAttendanceCreateSql = @"
            CREATE TABLE IF NOT EXISTS sunday_school_attendance (
                attendance_id INT AUTO_INCREMENT PRIMARY KEY,
                session_id INT NOT NULL,
                person_id INT NOT NULL,
                present TINYINT(1) NOT NULL DEFAULT 0,
                is_visitor TINYINT(1) NOT NULL DEFAULT 0,
                notes VARCHAR(255) NULL,
                UNIQUE KEY uk_ss_attend_session_person (session_id, person_id),
                CONSTRAINT fk_ss_attend_session FOREIGN KEY (session_id) REFERENCES sunday_school_sessions(session_id) ON DELETE CASCADE,
                CONSTRAINT fk_ss_attend_person FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE
            );";

        private static bool _unknownYearsMigrated;

        /// <summary>
        /// Turns Photo, Email, Phone, and Address off on every Melronor person and household the cleanup plan
        /// does not keep. It runs only when the open database is the one the Melronor tenant names, and only
        /// once: the finished job is recorded in schema_once.
        /// </summary>
        public void MigrateMelronorDirectoryDisplayDefaults()
        {
            // Cheap in-process guard, so later calls skip the database entirely once the job is
            // known to be done.
            if (_melronorDirectoryOptInCleanupDone)
            {
                return;
            }

            // On a failed connection nothing is marked done, so the cleanup is tried again on the
            // next call.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            // Declared outside the try so the catch can roll back whatever the try had started.
            MySqlTransaction transaction = null;
            try
            {
                if (!OpenDatabaseIsMelronor())
                {
                    return; // Never let another church's database be opted out.
                }

                // Must come before DirectoryJobFinished, which queries schema_once and would fail
                // on a database that never had the table.
                EnsureDirectorySchemaOnce();

                // A recorded job means a previous run committed, so only the in-memory flag is set
                // and nothing is written.
                if (DirectoryJobFinished("melronor-directory-display-off"))
                {
                    _melronorDirectoryOptInCleanupDone = true;
                    return;
                }

                // Both column sets must be present because the reads and updates below name every
                // flag column directly.
                if (!PeopleDirectoryColumnsExist() || !HouseholdDirectoryColumnsExist())
                {
                    SimpleFileLogger.LogWarning("Directory display cleanup waited because the directory columns are not on file yet.");
                    return; // Try again on the next pass, once the schema migrations have run.
                }

                // These reads run before the transaction begins, so the plan is computed from the
                // rows as they stood at read time.
                List<DirectoryDisplayPersonRow> people = ReadDirectoryPeople();
                List<DirectoryDisplayHouseholdRow> households = ReadDirectoryHouseholds();
                DirectoryDisplayCleanupPlan plan = DirectoryDisplayOptIn.Plan(people, households);

                // One transaction covers both flag updates and the schema_once insert, so the
                // clears and the job record commit together or not at all. Because job_name is the
                // primary key, a second insert of the same job fails and rolls back its clears.
                transaction = MelronorConnection.BeginTransaction();
                ClearPersonDirectoryFlags(transaction, plan.PeopleToClear);
                ClearHouseholdDirectoryFlags(transaction, plan.HouseholdsToClear);

                using (MySqlCommand command = new MySqlCommand(
                    "INSERT INTO schema_once (job_name, finished_at) VALUES (@job, CURRENT_TIMESTAMP)",
                    MelronorConnection,
                    transaction))
                {
                    command.Parameters.AddWithValue("@job", "melronor-directory-display-off");
                    command.ExecuteNonQuery();
                }

                // The in-memory flag is set only after Commit succeeds, so a failed commit lands
                // in the catch with the flag still false.
                transaction.Commit();
                // Cleared after Commit so that if the log call below throws, the catch does not
                // try to roll back a transaction that has already committed.
                transaction = null;
                _melronorDirectoryOptInCleanupDone = true;

                SimpleFileLogger.LogInfo($"Melronor directory display cleanup turned picture, email, phone, and address off for {plan.PeopleToClear.Count.ToString(CultureInfo.InvariantCulture)} people and the household directory switches off for {plan.HouseholdsToClear.Count.ToString(CultureInfo.InvariantCulture)} households. Hartwell, Ashby, and Ashbys were left unchanged ({plan.PeopleKept.ToString(CultureInfo.InvariantCulture)} people, {plan.HouseholdsKept.ToString(CultureInfo.InvariantCulture)} households).");
            }
            catch (Exception ex)
            {
                // Rollback has its own try so a failed rollback is logged without hiding the
                // original exception, which is logged next.
                try
                {
                    transaction?.Rollback();
                }
                catch (Exception rollbackEx)
                {
                    SimpleFileLogger.LogError("Melronor directory display cleanup could not roll back.", rollbackEx);
                }

                SimpleFileLogger.LogError("Could not turn off Melronor directory display for households other than Hartwell and Ashby.", ex);
            }
            finally
            {
                // Runs on every exit, including the early returns for another database, a finished
                // job or missing columns.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Compares the current default database with the database name configured for tenant 1.
        /// </summary>
        private bool OpenDatabaseIsMelronor()
        {
            ChurchTenant tenant = ChurchTenantService.Instance.FindTenant(1);
            // A missing tenant or blank name becomes an empty string and returns false just below.
            string expected = (tenant?.DatabaseName ?? string.Empty).Trim();
            if (expected.Length == 0)
            {
                return false; // Without both names there is nothing to compare, so the rewrite does not run.
            }

            using (MySqlCommand command = new MySqlCommand("SELECT DATABASE()", MelronorConnection))
            {
                // SELECT DATABASE() yields NULL when no default database is selected, and
                // Convert.ToString turns DBNull into an empty string, which cannot equal the
                // non-empty expected name.
                string actual = Convert.ToString(command.ExecuteScalar()) ?? string.Empty;
                // Both names are trimmed and compared ordinally without case, so a name that
                // differs from the configured one only in letter case still matches.
                return string.Equals(actual.Trim(), expected, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// job_name is the primary key, so each job name can be recorded only once.
        /// </summary>
        private void EnsureDirectorySchemaOnce()
        {
            using (MySqlCommand command = new MySqlCommand(
                "CREATE TABLE IF NOT EXISTS schema_once (" +
                "job_name VARCHAR(80) NOT NULL PRIMARY KEY, finished_at DATETIME NOT NULL)",
                MelronorConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        private bool DirectoryJobFinished(string jobName)
        {
            using (MySqlCommand command = new MySqlCommand(
                "SELECT COUNT(*) FROM schema_once WHERE job_name = @job",
                MelronorConnection))
            {
                command.Parameters.AddWithValue("@job", jobName);
                // A count of 1 or more means the job was recorded. The ?? 0 covers a null scalar,
                // which would read as not finished.
                return Convert.ToInt32(command.ExecuteScalar() ?? 0, CultureInfo.InvariantCulture) > 0;
            }
        }

        /// <summary>
        /// True only when the information_schema count equals the list length, so a single missing
        /// column makes it false. The list must not repeat a name, or the count could never reach
        /// its length.
        /// </summary>
        private bool PeopleDirectoryColumnsExist()
        {
            return CountColumns("people", PersonDirectoryColumns.All) == PersonDirectoryColumns.All.Length;
        }

        private bool HouseholdDirectoryColumnsExist()
        {
            // These six names are the same household flags that ReadDirectoryHouseholds reads and
            // ClearHouseholdDirectoryFlags clears.
            string[] columns =
            {
                "IsIncludedInDirectory", "IncludeNameInDirectory", "IncludeAddressInDirectory",
                "IncludePhoneInDirectory", "IncludeEmailInDirectory", "IncludePictureInDirectory"
            };
            return CountColumns("families", columns) == columns.Length;
        }

        /// <summary>
        /// Counts how many of the named columns exist on the table in the current database, binding
        /// each name as its own parameter.
        /// </summary>
        private int CountColumns(string tableName, IReadOnlyList<string> columns)
        {
            List<string> placeholders = new List<string>();
            // Names go in as @column0, @column1 and so on. For two columns the filter becomes IN
            // (@column0, @column1), so no column name is pasted into the SQL text.
            using (MySqlCommand command = new MySqlCommand { Connection = MelronorConnection })
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    string name = "@column" + i.ToString(CultureInfo.InvariantCulture);
                    placeholders.Add(name);
                    command.Parameters.AddWithValue(name, columns[i]);
                }

                // TABLE_SCHEMA = DATABASE() keeps a table with the same name in another schema on
                // the same server from being counted.
                command.CommandText = "SELECT COUNT(*) FROM information_schema.COLUMNS " +
                                      "WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table AND COLUMN_NAME IN (" +
                                      string.Join(", ", placeholders) + ")";
                command.Parameters.AddWithValue("@table", tableName);
                return Convert.ToInt32(command.ExecuteScalar() ?? 0, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// LEFT JOIN keeps people without a household. For them FamilyId comes back as 0 and
        /// HouseholdName as an empty string, because NULL is read as a default.
        /// </summary>
        private List<DirectoryDisplayPersonRow> ReadDirectoryPeople()
        {
            var people = new List<DirectoryDisplayPersonRow>();
            using (MySqlCommand command = new MySqlCommand(
                "SELECT p.PersonId, p.FamilyId, p.LastName, f.FamilyName, " +
                "       p.ShowPictureInDirectory, p.ShowEmailInDirectory, p.ShowPhoneInDirectory, p.ShowAddressInDirectory " +
                "FROM people p " +
                "LEFT JOIN families f ON f.FamilyId = p.FamilyId",
                MelronorConnection))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // AnyDirectoryFlagOn is true when any of the four Show columns is on. || stops
                    // at the first true flag, so later ordinals are not read for that row.
                    people.Add(new DirectoryDisplayPersonRow
                    {
                        PersonId = reader.IsDBNull(0) ? 0 : reader.GetInt32(0),
                        FamilyId = reader.IsDBNull(1) ? 0 : reader.GetInt32(1),
                        LastName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                        HouseholdName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                        AnyDirectoryFlagOn = FlagOn(reader, 4) || FlagOn(reader, 5) || FlagOn(reader, 6) || FlagOn(reader, 7)
                    });
                }
            }
            return people;
        }

        private List<DirectoryDisplayHouseholdRow> ReadDirectoryHouseholds()
        {
            var households = new List<DirectoryDisplayHouseholdRow>();
            // The ordinals 2 to 7 used below follow the order of the six flag columns in this
            // SELECT, so reordering the list changes which flags are read.
            using (MySqlCommand command = new MySqlCommand(
                "SELECT FamilyId, FamilyName, " +
                "       IsIncludedInDirectory, IncludeNameInDirectory, IncludeAddressInDirectory, " +
                "       IncludePhoneInDirectory, IncludeEmailInDirectory, IncludePictureInDirectory " +
                "FROM families",
                MelronorConnection))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    households.Add(new DirectoryDisplayHouseholdRow
                    {
                        FamilyId = reader.IsDBNull(0) ? 0 : reader.GetInt32(0),
                        Name = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                        AnyDirectoryFlagOn = FlagOn(reader, 2) || FlagOn(reader, 3) || FlagOn(reader, 4) ||
                                             FlagOn(reader, 5) || FlagOn(reader, 6) || FlagOn(reader, 7)
                    });
                }
            }
            return households;
        }

        /// <summary>
        /// Turns a flag column into a bool whether the provider returns it as bool or as a number.
        /// NULL is false, and for a TINYINT, 1 is true and 0 is false.
        /// </summary>
        private static bool FlagOn(MySqlDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal)) return false;
            object value = reader.GetValue(ordinal);
            // Any non-zero number counts as on, so a stored 2 also reads as true.
            return value is bool flag ? flag : Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
        }

        /// <summary>
        /// The second condition skips people whose four flags are already all 0, so their UpdatedAt
        /// is left alone and only rows that really change get a new timestamp.
        /// </summary>
        private void ClearPersonDirectoryFlags(MySqlTransaction transaction, IReadOnlyList<int> personIds)
        {
            RunIdUpdate(transaction,
                "UPDATE people " +
                "SET ShowPictureInDirectory = 0, " +
                "    ShowEmailInDirectory = 0, " +
                "    ShowPhoneInDirectory = 0, " +
                "    ShowAddressInDirectory = 0, " +
                "    UpdatedAt = CURRENT_TIMESTAMP " +
                "WHERE PersonId IN ({ids}) " +
                "  AND (ShowPictureInDirectory <> 0 OR ShowEmailInDirectory <> 0 OR ShowPhoneInDirectory <> 0 OR ShowAddressInDirectory <> 0)",
                personIds);
        }

        /// <summary>
        /// As with people, households whose six flags are already 0 are skipped, so UpdatedAt
        /// changes only on rows whose flags change. {ids} is filled in by RunIdUpdate.
        /// </summary>
        private void ClearHouseholdDirectoryFlags(MySqlTransaction transaction, IReadOnlyList<int> familyIds)
        {
            RunIdUpdate(transaction,
                "UPDATE families " +
                "SET IsIncludedInDirectory = 0, " +
                "    IncludeNameInDirectory = 0, " +
                "    IncludeAddressInDirectory = 0, " +
                "    IncludePhoneInDirectory = 0, " +
                "    IncludeEmailInDirectory = 0, " +
                "    IncludePictureInDirectory = 0, " +
                "    UpdatedAt = CURRENT_TIMESTAMP " +
                "WHERE FamilyId IN ({ids}) " +
                "  AND (IsIncludedInDirectory <> 0 OR IncludeNameInDirectory <> 0 OR IncludeAddressInDirectory <> 0 " +
                "    OR IncludePhoneInDirectory <> 0 OR IncludeEmailInDirectory <> 0 OR IncludePictureInDirectory <> 0)",
                familyIds);
        }

        /// <summary>
        /// Runs the SQL once per batch of ids, putting a parameter list in place of the {ids}
        /// token, with every batch in the same transaction.
        /// </summary>
        private void RunIdUpdate(MySqlTransaction transaction, string sql, IReadOnlyList<int> ids)
        {
            // Each batch binds at most 200 parameters. For example, 450 ids run at offsets 0, 200
            // and 400 with 200, 200 and 50 ids. An empty list runs no statement at all.
            const int batchSize = 200;
            for (int offset = 0; offset < ids.Count; offset += batchSize)
            {
                int count = Math.Min(batchSize, ids.Count - offset);
                string[] placeholders = new string[count];
                using (MySqlCommand command = new MySqlCommand { Connection = MelronorConnection, Transaction = transaction })
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Each batch uses a new command, so names start again at @id0. They map to
                        // ids[offset + i], for example @id0 is ids[200] in the second batch.
                        string name = "@id" + i.ToString(CultureInfo.InvariantCulture);
                        placeholders[i] = name;
                        command.Parameters.AddWithValue(name, ids[offset + i]);
                    }

                    // An ordinal Replace of the literal {ids} token. The SQL given must contain it
                    // exactly once inside its IN clause.
                    command.CommandText = sql.Replace("{ids}", string.Join(", ", placeholders), StringComparison.Ordinal);
                    command.ExecuteNonQuery();
                }
            }
        }

        // ------------------------------------------------------------------
        // Benevolence (Help) — benevolence requests.
        // ------------------------------------------------------------------

        /// <summary>
        /// Creates the benevolence tables on the Melronor database, adds the columns each one needs, and makes sure
        /// the settings row exists. A failure is logged and the schema is tried again on the next call.
        /// </summary>
        public void EnsureBenevolenceSchema()
        {
            // There is no ready flag, so every call reruns all the statements below. Read and Save
            // call this first, so they each pay that cost.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // CREATE TABLE IF NOT EXISTS leaves an existing table as it is, so on an older
                // table the columns not in this statement come only from the
                // EnsureBenevolenceColumn calls below.
                TryEnsureTable(new MySqlCommand(
                "CREATE TABLE IF NOT EXISTS benevolence_requests (" +
                "request_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, " +
                "summary VARCHAR(200) NOT NULL, " +
                "assigned_person_id INT NULL, " +
                "status VARCHAR(20) NOT NULL DEFAULT 'Pending', " +
                "created_at DATETIME NOT NULL, " +
                "KEY ix_benevolence_status (status, created_at)" +
                ") ENGINE=InnoDB DEFAULT CHARSET=utf8mb4",
                MelronorConnection));

                // The column calls run after the CREATE because they name benevolence_requests,
                // which has to exist first.
                EnsureBenevolenceColumn("benevolence_requests", "recipient_person_id", "INT NULL");
                EnsureBenevolenceColumn("benevolence_requests", "requester_name", "VARCHAR(200) NOT NULL DEFAULT ''");
                EnsureBenevolenceColumn("benevolence_requests", "phone", "VARCHAR(50) NOT NULL DEFAULT ''");
                EnsureBenevolenceColumn("benevolence_requests", "email", "VARCHAR(254) NOT NULL DEFAULT ''");
                EnsureBenevolenceColumn("benevolence_requests", "help_kind", "VARCHAR(32) NOT NULL DEFAULT ''");
                EnsureBenevolenceColumn("benevolence_requests", "needed_on", "DATE NULL");
                EnsureBenevolenceColumn("benevolence_requests", "amount_requested", "DECIMAL(12,2) NOT NULL DEFAULT 0");
                EnsureBenevolenceColumn("benevolence_requests", "amount_approved", "DECIMAL(12,2) NULL");
                EnsureBenevolenceColumn("benevolence_requests", "notes", "TEXT NULL");

                // Approval fields, plus the source of the request.
                EnsureBenevolenceColumn("benevolence_requests", "fund_name", "VARCHAR(120) NOT NULL DEFAULT ''");
                EnsureBenevolenceColumn("benevolence_requests", "decision_note", "TEXT NULL");
                EnsureBenevolenceColumn("benevolence_requests", "source", "VARCHAR(20) NOT NULL DEFAULT 'staff'");
                EnsureBenevolenceColumn("benevolence_requests", "decided_by_user_id", "INT NULL");
                EnsureBenevolenceColumn("benevolence_requests", "decided_at", "DATETIME NULL");
                EnsureBenevolenceColumn("benevolence_requests", "approver_name", "VARCHAR(200) NOT NULL DEFAULT ''");

                EnsureBenevolenceColumn("benevolence_requests", "mail_identity", "VARCHAR(255) NULL");

                // What the church gave: one row per request.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS benevolence_aid (" +
                    "aid_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, " +
                    "request_id INT NOT NULL, " +
                    "recipient_person_id INT NULL, " +
                    "recipient_name VARCHAR(200) NOT NULL, " +
                    "help_kind VARCHAR(32) NOT NULL, " +
                    "aid_date DATE NOT NULL, " +
                    "amount DECIMAL(12,2) NOT NULL, " +
                    "approved_by_user_id INT NULL, " +
                    "approver_name VARCHAR(200) NOT NULL DEFAULT '', " +
                    "fund_name VARCHAR(120) NOT NULL DEFAULT '', " +
                    "pay_method VARCHAR(32) NOT NULL DEFAULT '', " +
                    "pay_detail VARCHAR(200) NOT NULL DEFAULT '', " +
                    "paid_at DATETIME NULL, " +
                    "paid_by_user_id INT NULL, " +
                    "paid_by_name VARCHAR(200) NOT NULL DEFAULT '', " +
                    "UNIQUE KEY uq_benevolence_aid_request (request_id)" +
                    ") ENGINE=InnoDB DEFAULT CHARSET=utf8mb4",
                    MelronorConnection));

                // When the aid was paid, and by whom.
                EnsureBenevolenceColumn("benevolence_aid", "paid_at", "DATETIME NULL");
                // paid_at and the two columns after it are also in the CREATE above. These calls
                // matter only when benevolence_aid already existed, because then that CREATE is
                // skipped.
                EnsureBenevolenceColumn("benevolence_aid", "paid_by_user_id", "INT NULL");
                EnsureBenevolenceColumn("benevolence_aid", "paid_by_name", "VARCHAR(200) NOT NULL DEFAULT ''");

                // What happened to each request, in order, and who did it.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS benevolence_history (" +
                    "event_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, " +
                    "request_id INT NOT NULL, " +
                    "occurred_at DATETIME NOT NULL, " +
                    "event_type VARCHAR(32) NOT NULL, " +
                    "actor_name VARCHAR(200) NOT NULL DEFAULT '', " +
                    "actor_user_id INT NULL, " +
                    "amount DECIMAL(12,2) NULL, " +
                    "note TEXT NULL, " +
                    "source VARCHAR(20) NOT NULL DEFAULT '', " +
                    "pay_method VARCHAR(32) NOT NULL DEFAULT '', " +
                    "pay_detail VARCHAR(200) NOT NULL DEFAULT '', " +
                    "KEY ix_benevolence_history (request_id, occurred_at, event_id)" +
                    ") ENGINE=InnoDB DEFAULT CHARSET=utf8mb4",
                    MelronorConnection));

                // Placed after the benevolence_history CREATE, so that table exists by the time
                // this runs.
                BackfillBenevolenceHistory();

                // Rows are tied to a request only by request_id, with an index on it and no
                // foreign key.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS benevolence_attachments (" +
                    "attachment_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, " +
                    "request_id INT NOT NULL, " +
                    "file_name VARCHAR(255) NOT NULL, " +
                    "stored_path VARCHAR(500) NOT NULL, " +
                    "KEY ix_benevolence_files (request_id)" +
                    ") ENGINE=InnoDB DEFAULT CHARSET=utf8mb4",
                    MelronorConnection));

                // id is the primary key and only row 1 is used, so this table holds a single
                // settings row.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS benevolence_settings (" +
                    "id INT NOT NULL PRIMARY KEY, " +
                    "members_only TINYINT(1) NOT NULL DEFAULT 1" +
                    ") ENGINE=InnoDB DEFAULT CHARSET=utf8mb4",
                    MelronorConnection));

                // INSERT IGNORE adds the default row with members_only 1 only when row 1 is
                // missing, so a saved setting is never reset.
                using (MySqlCommand command = new MySqlCommand(
                    "INSERT IGNORE INTO benevolence_settings (id, members_only) VALUES (1, 1)",
                    MelronorConnection))
                {
                    command.ExecuteNonQuery();
                }
                return;
            }
            catch (Exception ex)
            {
                // An exception stops the remaining statements. The next call starts again from the
                // top, and the IF NOT EXISTS creates make that repeat harmless.
                SimpleFileLogger.LogError("Benevolence tables were not created.", ex);
                return;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Whether benevolence help is limited to members. Defaults to true when the setting cannot be read.
        /// </summary>
        public bool ReadBenevolenceMembersOnly()
        {
            // EnsureBenevolenceSchema connects and disconnects on its own, so this method then
            // opens its own connection for the read.
            EnsureBenevolenceSchema();
            // Every failure path returns true, so when the setting is unknown help is treated as
            // members only.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return true;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT members_only FROM benevolence_settings WHERE id = 1",
                    MelronorConnection))
                {
                    object value = MemberFieldRead.Value(command);
                    if (value == null || value == DBNull.Value)
                    {
                        return true;
                    }
                    // Any non-zero value means members only, and 0 means open to everyone.
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture) != 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Benevolence settings could not be read.", ex);
                return true;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Writes the members-only setting to row 1. Returns false when the connection cannot be
        /// opened or the statement throws, and true once it has run.
        /// </summary>
        public bool SaveBenevolenceMembersOnly(bool membersOnly)
        {
            EnsureBenevolenceSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // An upsert on id 1 creates the row if it is missing and otherwise only changes
                // members_only. The same @on parameter is used in both places.
                using (MySqlCommand command = new MySqlCommand(
                    "INSERT INTO benevolence_settings (id, members_only) VALUES (1, @on) ON DUPLICATE KEY UPDATE members_only = @on",
                    MelronorConnection))
                {
                    // The bool is stored as 1 or 0 to match the TINYINT column that
                    // ReadBenevolenceMembersOnly converts back.
                    command.Parameters.AddWithValue("@on", membersOnly ? 1 : 0);
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Benevolence settings could not be saved.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
    }
}
