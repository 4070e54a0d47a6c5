/*
 * Creates and reads the tables behind the missed-weeks report, and also builds the member prayer
 * lists and creates the monthly newsletter tables, all over the shared MelronorConnection. Each
 * public method connects for itself, does its work inside try, and disconnects in finally, so no
 * caller has to hold a connection open. A failed connection or a caught exception ends in null, an
 * empty list, false or normalized default settings. For the void methods the failure is only
 * logged, or the method simply returns. The missed-weeks load and save methods first call
 * EnsureMissedWeeksTables, which opens and closes its own connection before they open theirs.
 * LoadMissedWeeksVisits merges rows from several attendance tables through ReadVisits into one
 * list, and LoadMissedWeeksPeople then turns the person ids into names and contact details.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// Schema, storage, and data access for PrineZoDatabase.
    /// Split from the main class for readability; one class, nothing else changes.
    /// </summary>
    public partial class PrineZoDatabase
    {
        #region Schema

        /// <summary>The two tables the missed-weeks page keeps for itself, created the first time the
        /// page asks.
        ///
        /// <c>missed_weeks_settings</c> has exactly one row (<c>id = 1</c>). The page reads and writes
        /// that row and nothing else.
        ///
        /// <c>missed_weeks_hold</c> keeps the snoozes. A snooze has a person id and a date to wake up,
        /// so it gets a table of its own.
        /// </summary>
        public const string MissedWeeksSettingsSql = @"
            CREATE TABLE IF NOT EXISTS missed_weeks_settings (
                id INT NOT NULL PRIMARY KEY,
                missed_weeks INT NOT NULL DEFAULT 3,
                regular_at_least INT NOT NULL DEFAULT 4,
                regular_window INT NOT NULL DEFAULT 8,
                include_child TINYINT(1) NOT NULL DEFAULT 1,
                include_adult TINYINT(1) NOT NULL DEFAULT 1,
                include_sunday_school TINYINT(1) NOT NULL DEFAULT 1,
                include_worship TINYINT(1) NOT NULL DEFAULT 1,
                include_group TINYINT(1) NOT NULL DEFAULT 1
            )";

        /// <summary>
        /// person_id is the primary key, so each person has at most one snooze row.
        /// SaveMissedWeeksHold depends on that key for its ON DUPLICATE KEY UPDATE upsert.
        /// until_date may be NULL, which stores a snooze or dismissal with no wake-up date.
        /// </summary>
        public const string MissedWeeksHoldSql = @"
            CREATE TABLE IF NOT EXISTS missed_weeks_hold (
                person_id INT NOT NULL PRIMARY KEY,
                dismissed TINYINT(1) NOT NULL DEFAULT 0,
                until_date DATE NULL,
                updated_at DATETIME NOT NULL
            )";

        /// <summary>
        /// LoadMissedWeeksVisits reads person_id, attended_on and group_name from this table as
        /// "Group" visits. group_name defaults to an empty string, so a visit with no group gets an
        /// empty place rather than NULL. The key indexes rows by person and then by date.
        /// </summary>
        public const string GroupAttendanceSql = @"
            CREATE TABLE IF NOT EXISTS group_attendance (
                attendance_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                person_id INT NOT NULL,
                attended_on DATETIME NOT NULL,
                group_name VARCHAR(200) NOT NULL DEFAULT '',
                KEY idx_group_attendance_person (person_id, attended_on)
            )";

        /// <summary>
        /// Reads a text column and never returns null: SQL NULL becomes an empty string, and the ??
        /// also turns a null from GetString into an empty string.
        /// </summary>
        private static string Text(MySqlDataReader reader, int index)
        {
            if (reader.IsDBNull(index)) return string.Empty;
            return reader.GetString(index) ?? string.Empty;
        }

        /// <summary>
        /// Caps text at 20000 characters, and a null input becomes an empty string. For example, a
        /// 25000-character value comes back as its first 20000 characters, and a 300-character
        /// value comes back unchanged.
        /// </summary>
        private static string GroupClip(string text)
        {
            string value = text ?? string.Empty;
            if (value.Length <= 20000) return value;
            return value.Substring(0, 20000);
        }

        /// <summary>
        /// Writes one row to group_page_edits that records a field change on a group page, holding
        /// the old text, the new text and who made the change. It opens no connection of its own
        /// and uses MelronorConnection as it finds it, so the caller must already be connected.
        /// </summary>
        private void Note(string groupType, int groupId, string field, string oldText, string newText, int personId, string personName)
        {
            // String == compares ordinally, so only an exact match skips the insert. A null old
            // value and an empty new value are not equal, so that pair still writes a row, and
            // both sides are stored as empty strings.
            if (oldText == newText) return;
            using MySqlCommand command = new MySqlCommand(
                "INSERT INTO group_page_edits (group_type, group_id, field_name, old_text, new_text, person_id, person_name) VALUES (@type, @id, @field, @old, @new, @person, @name)",
                MelronorConnection);
            command.Parameters.AddWithValue("@type", groupType);
            command.Parameters.AddWithValue("@id", groupId);
            command.Parameters.AddWithValue("@field", field);
            command.Parameters.AddWithValue("@old", oldText ?? string.Empty);
            command.Parameters.AddWithValue("@new", newText ?? string.Empty);
            command.Parameters.AddWithValue("@person", personId);
            command.Parameters.AddWithValue("@name", personName ?? string.Empty);
            command.ExecuteNonQuery();
        }

        /// <summary>The prayer requests members may see, as one church-wide list followed by one list
        /// per active class and per active group. Returns null when the database cannot be read.</summary>
        public List<MemberPrayerList> ListMemberPrayerLists()
        {
            // Keeps only active, non-staff-only, non-class-private rows that are approved or have
            // no approval status. A row must then match one of three targets: neither class nor
            // group set (church-wide), a class only whose class is active, or a group only whose
            // group is active. A row with both a class and a group set matches none of the three
            // and is left out. A missing class or group row gives is_active NULL, so `<> 0` fails
            // and the request is also left out. Rows come newest first, and that order carries
            // into every list.
            const string sql = "SELECT p.summarized_prayer_request, p.class_id, p.notification_id, c.class_name, g.GroupName FROM prayer_requests p LEFT JOIN sunday_school_classes c ON c.id = p.class_id LEFT JOIN notification_groups g ON g.NotificationId = p.notification_id WHERE p.active = 1 AND (p.staff_only = 0 OR p.staff_only IS NULL) AND (p.class_private = 0 OR p.class_private IS NULL) AND (p.approval_status IS NULL OR p.approval_status = 'Approved') AND (((p.class_id IS NULL OR p.class_id = 0) AND (p.notification_id IS NULL OR p.notification_id = 0)) OR (p.class_id > 0 AND (p.notification_id IS NULL OR p.notification_id = 0) AND c.is_active <> 0) OR (p.notification_id > 0 AND (p.class_id IS NULL OR p.class_id = 0) AND g.IsActive <> 0)) ORDER BY p.date_submitted DESC, p.id DESC";

            // Returning null here, rather than an empty list, lets a caller tell a database that
            // cannot be read apart from one with no requests. A successful read always returns at
            // least the church list.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                SimpleFileLogger.LogWarning("Member prayer lists: could not connect to the database.", null);
                return null;
            }
            try
            {
                // Called inside try, so a failure while preparing the schema is logged and ends in
                // null, the same as a failed read.
                EnsurePrayerRequestsSchema();
                // The church-wide list is created up front and stays first in the result, even
                // when it holds no requests.
                var church = new MemberPrayerList { Kind = MemberPrayerListKind.Church };
                // Keys carry a "class:" or "group:" prefix, so class 5 and group 5 land in
                // separate lists instead of sharing one.
                var grouped = new Dictionary<string, MemberPrayerList>(StringComparer.Ordinal);
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                // Column positions are looked up once by name, so the loop does not depend on the
                // SELECT column order.
                int requestOrdinal = reader.GetOrdinal("summarized_prayer_request");
                int classIdOrdinal = reader.GetOrdinal("class_id");
                int groupIdOrdinal = reader.GetOrdinal("notification_id");
                int classNameOrdinal = reader.GetOrdinal("class_name");
                int groupNameOrdinal = reader.GetOrdinal("GroupName");
                while (reader.Read())
                {
                    // Requests are trimmed, and blank or whitespace-only requests are dropped, so
                    // no list holds an empty entry.
                    string request = reader.IsDBNull(requestOrdinal) ? string.Empty : reader.GetString(requestOrdinal).Trim();
                    if (request.Length == 0) continue;
                    // Converting through GetValue accepts whatever integer type the column
                    // returns, and NULL counts as 0, matching the SQL's treatment of NULL as "no
                    // class or group".
                    int classId = reader.IsDBNull(classIdOrdinal) ? 0 : Convert.ToInt32(reader.GetValue(classIdOrdinal));
                    int groupId = reader.IsDBNull(groupIdOrdinal) ? 0 : Convert.ToInt32(reader.GetValue(groupIdOrdinal));
                    // With neither a class nor a group, the request belongs to the church-wide
                    // list.
                    if (classId <= 0 && groupId <= 0)
                    {
                        church.Requests.Add(request);
                        continue;
                    }
                    // The SQL has already excluded rows with both ids set, so a positive class id
                    // is enough to decide between a class and a group.
                    bool isClass = classId > 0;
                    int id = isClass ? classId : groupId;
                    string key = (isClass ? "class:" : "group:") + id.ToString(CultureInfo.InvariantCulture);
                    if (!grouped.TryGetValue(key, out MemberPrayerList list))
                    {
                        // The list name comes from the first row seen for its key, and the join
                        // gives the same name for every row of that id. A blank name falls back to
                        // the id, so group 12 with no name is shown as "#12".
                        int nameOrdinal = isClass ? classNameOrdinal : groupNameOrdinal;
                        string name = reader.IsDBNull(nameOrdinal) ? string.Empty : reader.GetString(nameOrdinal).Trim();
                        list = new MemberPrayerList
                        {
                            Kind = isClass ? MemberPrayerListKind.Class : MemberPrayerListKind.Group,
                            Id = id,
                            Name = name.Length > 0 ? name : "#" + id.ToString(CultureInfo.InvariantCulture)
                        };
                        grouped[key] = list;
                    }
                    list.Requests.Add(request);
                }
                // The church list comes first, then all classes before all groups. Within each
                // kind, lists are sorted by name ignoring case, and then by id when names tie. For
                // example, the order is church, class "adults", class "Youth", then group "Choir".
                var lists = new List<MemberPrayerList> { church };
                lists.AddRange(grouped.Values
                    .OrderBy(list => list.Kind == MemberPrayerListKind.Class ? 0 : 1)
                    .ThenBy(list => list.Name, StringComparer.OrdinalIgnoreCase)
                    .ThenBy(list => list.Id));
                return lists;
            }
            catch (Exception ex)
            {
                // The full SQL is logged with the exception, so a failed column or join can be
                // found from the log alone.
                SimpleFileLogger.LogWarning("Member prayer lists: reading prayer_requests failed. SQL: " + sql, ex);
                return null;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Creates the missed-weeks settings, snooze and group attendance tables, then seeds
        /// settings row id = 1 with 3, 4, 8 and every source switched on. Because of INSERT ...
        /// SELECT ... WHERE NOT EXISTS, the seed is added only when row 1 is absent, so later calls
        /// never overwrite saved settings. The seed values match the column defaults and the
        /// fallbacks in LoadMissedWeeksSettings, so all three should stay in step. It connects and
        /// disconnects on its own, so callers run it before opening their own connection.
        /// </summary>
        public void EnsureMissedWeeksTables()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                using (MySqlCommand createSettings = new MySqlCommand(MissedWeeksSettingsSql, MelronorConnection))
                    TryEnsureTable(createSettings);
                using (MySqlCommand createHolds = new MySqlCommand(MissedWeeksHoldSql, MelronorConnection))
                    TryEnsureTable(createHolds);
                using (MySqlCommand createGroups = new MySqlCommand(GroupAttendanceSql, MelronorConnection))
                    TryEnsureTable(createGroups);
                using (MySqlCommand seed = new MySqlCommand(@"
                    INSERT INTO missed_weeks_settings
                        (id, missed_weeks, regular_at_least, regular_window, include_child, include_adult, include_sunday_school, include_worship, include_group)
                    SELECT 1, 3, 4, 8, 1, 1, 1, 1, 1 FROM DUAL
                    WHERE NOT EXISTS (SELECT 1 FROM missed_weeks_settings WHERE id = 1)",
                    MelronorConnection))
                    seed.ExecuteNonQuery();
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Missed-weeks tables were not created.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Every return passes through MissedWeeksRules.Normalize. A failed connection, a missing
        /// row and an exception all pass null, so the caller gets the same default settings in each
        /// case.
        /// </summary>
        public MissedWeeksSettings LoadMissedWeeksSettings()
        {
            EnsureMissedWeeksTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return MissedWeeksRules.Normalize(null);
            try
            {
                using MySqlCommand command = new MySqlCommand(@"
                    SELECT missed_weeks, regular_at_least, regular_window,
                           include_child, include_adult, include_sunday_school, include_worship, include_group
                    FROM missed_weeks_settings WHERE id = 1 LIMIT 1", MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                // Columns below are read by position, so their order must match the SELECT list. A
                // NULL number falls back to 3, 4 or 8, matching the table defaults.
                if (!reader.Read()) return MissedWeeksRules.Normalize(null);
                return MissedWeeksRules.Normalize(new MissedWeeksSettings
                {
                    MissedWeeks = reader.IsDBNull(0) ? 3 : reader.GetInt32(0),
                    RegularAtLeast = reader.IsDBNull(1) ? 4 : reader.GetInt32(1),
                    RegularWindow = reader.IsDBNull(2) ? 8 : reader.GetInt32(2),
                    IncludeChildCheckIn = Flag(reader, 3),
                    IncludeAdultKiosk = Flag(reader, 4),
                    IncludeSundaySchool = Flag(reader, 5),
                    IncludeWorship = Flag(reader, 6),
                    IncludeGroups = Flag(reader, 7)
                });
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Missed-weeks settings could not be read.", ex); return MissedWeeksRules.Normalize(null); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// The settings are normalized before they are written, so the stored row holds exactly
        /// what Normalize returns. The UPDATE touches only row id = 1, which
        /// EnsureMissedWeeksTables seeds just before. True means the statement ran without an
        /// exception. It does not report how many rows changed.
        /// </summary>
        public bool SaveMissedWeeksSettings(MissedWeeksSettings settings)
        {
            MissedWeeksSettings s = MissedWeeksRules.Normalize(settings);
            EnsureMissedWeeksTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using MySqlCommand command = new MySqlCommand(@"
                    UPDATE missed_weeks_settings
                    SET missed_weeks = @missed, regular_at_least = @least, regular_window = @window,
                        include_child = @child, include_adult = @adult, include_sunday_school = @sunday,
                        include_worship = @worship, include_group = @group
                    WHERE id = 1", MelronorConnection);
                command.Parameters.AddWithValue("@missed", s.MissedWeeks);
                command.Parameters.AddWithValue("@least", s.RegularAtLeast);
                command.Parameters.AddWithValue("@window", s.RegularWindow);
                // The bools are written as 1 or 0 to match the TINYINT(1) columns, which Flag
                // reads back as non-zero meaning true.
                command.Parameters.AddWithValue("@child", s.IncludeChildCheckIn ? 1 : 0);
                command.Parameters.AddWithValue("@adult", s.IncludeAdultKiosk ? 1 : 0);
                command.Parameters.AddWithValue("@sunday", s.IncludeSundaySchool ? 1 : 0);
                command.Parameters.AddWithValue("@worship", s.IncludeWorship ? 1 : 0);
                command.Parameters.AddWithValue("@group", s.IncludeGroups ? 1 : 0);
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Missed-weeks settings could not be saved.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Returns every snooze row as stored, including dismissals and snoozes whose wake-up date
        /// has passed, with no filtering by date. If reading fails partway, the rows read so far
        /// are cleared, so the caller gets either all rows or none.
        /// </summary>
        public List<MissedWeeksHold> LoadMissedWeeksHolds()
        {
            var holds = new List<MissedWeeksHold>();
            EnsureMissedWeeksTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return holds;
            try
            {
                using MySqlCommand command = new MySqlCommand("SELECT person_id, dismissed, until_date FROM missed_weeks_hold", MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                // The wake-up date keeps only its date part, so later comparisons work with whole
                // days.
                while (reader.Read())
                    holds.Add(new MissedWeeksHold
                    {
                        PersonId = reader.IsDBNull(0) ? 0 : reader.GetInt32(0),
                        Dismissed = Flag(reader, 1),
                        Until = reader.IsDBNull(2) ? (DateTime?)null : reader.GetDateTime(2).Date
                    });
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Missed-weeks snoozes could not be read.", ex); holds.Clear(); }
            finally { DisconnectFromMySqlDatabase(); }
            return holds;
        }

        /// <summary>
        /// An upsert keyed on person_id: the first save for a person inserts a row, and later saves
        /// replace dismissed, until_date and updated_at. A person id of 0 or less returns false
        /// without touching the database.
        /// </summary>
        public bool SaveMissedWeeksHold(int personId, bool dismissed, DateTime? until)
        {
            if (personId <= 0) return false;
            EnsureMissedWeeksTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO missed_weeks_hold (person_id, dismissed, until_date, updated_at)
                    VALUES (@person, @dismissed, @until, @at)
                    ON DUPLICATE KEY UPDATE dismissed = @dismissed, until_date = @until, updated_at = @at", MelronorConnection);
                command.Parameters.AddWithValue("@person", personId);
                command.Parameters.AddWithValue("@dismissed", dismissed ? 1 : 0);
                // The (object) cast gives the two branches of the conditional a common type, since
                // DateTime and DBNull share no other. .Date drops the time, matching the DATE
                // column. A null until stores NULL.
                command.Parameters.AddWithValue("@until", until.HasValue ? (object)until.Value.Date : DBNull.Value);
                // updated_at uses the local clock, not UTC.
                command.Parameters.AddWithValue("@at", DateTime.Now);
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Missed-weeks snooze could not be saved.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Removes the person's snooze or dismissal row. It returns true even when the person had
        /// no row, because the DELETE still runs without error.
        /// </summary>
        public bool ClearMissedWeeksHold(int personId)
        {
            if (personId <= 0) return false;
            EnsureMissedWeeksTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using MySqlCommand command = new MySqlCommand("DELETE FROM missed_weeks_hold WHERE person_id = @person", MelronorConnection);
                command.Parameters.AddWithValue("@person", personId);
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Missed-weeks snooze could not be cleared.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Every check-in the settings allow counting, as the minimal visit record.
        /// One list, offered to both the regular and the lapsed rule, so the numbers can never
        /// come from two different readings of the attendance tables.
        ///
        /// Child check-ins are read from both <c>children</c> and <c>child_checkins</c>; adult
        /// kiosk visits from <c>visitor_attendance</c>, the adult who checked a child in, and
        /// kiosk rows of <c>worship_attendance</c>. A source that cannot be read is skipped
        /// rather than failing the whole screen.</summary>
        public List<AttendanceVisit> LoadMissedWeeksVisits(MissedWeeksSettings settings)
        {
            // The normalized settings decide which sources are read. Each ReadVisits call handles
            // its own failures, so one unreadable source still leaves the visits from the others
            // in the list. The list is not deduplicated, so a check-in stored in both children and
            // child_checkins appears twice.
            MissedWeeksSettings s = MissedWeeksRules.Normalize(settings);
            var visits = new List<AttendanceVisit>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return visits;
            try
            {
                // Both child tables feed the same "ChildCheckIn" label: the children table by
                // person_id, and child_checkins by child_person_id.
                if (s.IncludeChildCheckIn)
                {
                    ReadVisits(visits, "ChildCheckIn", @"
                        SELECT person_id, date_checked_in, IFNULL(room_name, '')
                        FROM children
                        WHERE person_id > 0 AND date_checked_in IS NOT NULL");
                    ReadVisits(visits, "ChildCheckIn", @"
                        SELECT child_person_id, date_checked_in, IFNULL(room_name, '')
                        FROM child_checkins
                        WHERE child_person_id > 0 AND date_checked_in IS NOT NULL");
                }
                // Adult kiosk visits come from three places, all under the "AdultKiosk" label.
                if (s.IncludeAdultKiosk)
                {
                    ReadVisits(visits, "AdultKiosk", @"
                        SELECT visitor_person_id, attendance_date, ''
                        FROM visitor_attendance
                        WHERE visitor_person_id > 0 AND attendance_date IS NOT NULL");
                    // This reads child_checkins a second time, but takes the adult in
                    // checked_in_by_person_id, so bringing a child in counts as a visit for that
                    // adult. A row with no adult recorded fails the > 0 test and adds nothing
                    // here.
                    ReadVisits(visits, "AdultKiosk", @"
                        SELECT checked_in_by_person_id, date_checked_in, IFNULL(room_name, '')
                        FROM child_checkins
                        WHERE checked_in_by_person_id > 0 AND date_checked_in IS NOT NULL");
                    // worship_attendance is split by source: 'kiosk' rows count here as
                    // AdultKiosk, and the rest count as Worship below. In SQL a NULL source makes
                    // `source <> 'kiosk'` unknown, so rows with a NULL source are counted under
                    // neither label. Rows with a NULL service_date are dropped by ReadVisits.
                    ReadVisits(visits, "AdultKiosk", @"
                        SELECT person_id, service_date, ''
                        FROM worship_attendance
                        WHERE present <> 0 AND person_id > 0 AND source = 'kiosk'");
                }
                if (s.IncludeSundaySchool)
                {
                    // Only rows marked present count. The inner joins drop any attendance whose
                    // session or class row is missing. The place is the class name.
                    ReadVisits(visits, "SundaySchool", @"
                        SELECT a.person_id, s.session_date, IFNULL(c.class_name, '')
                        FROM sunday_school_attendance a
                        INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                        INNER JOIN sunday_school_classes c ON c.id = s.class_id
                        WHERE a.present <> 0 AND a.person_id > 0");
                }
                if (s.IncludeWorship)
                {
                    // Everything present in worship_attendance except kiosk rows counts as a
                    // Worship visit.
                    ReadVisits(visits, "Worship", @"
                        SELECT person_id, service_date, ''
                        FROM worship_attendance
                        WHERE present <> 0 AND person_id > 0 AND source <> 'kiosk'");
                }
                if (s.IncludeGroups)
                {
                    // group_attendance is the group roster table.
                    ReadVisits(visits, "Group", @"
                        SELECT person_id, attended_on, IFNULL(group_name, '')
                        FROM group_attendance
                        WHERE person_id > 0 AND attended_on IS NOT NULL");
                    // Group visits are also read from VBS attendance, so groups kept there
                    // are not made to look absent.
                    ReadVisits(visits, "Group", @"
                        SELECT c.person_id, s.session_date,
                               CASE WHEN IFNULL(g.group_name, '') = '' THEN IFNULL(e.event_name, '') ELSE g.group_name END
                        FROM vbs_attendance a
                        INNER JOIN vbs_sessions s ON s.session_id = a.session_id
                        INNER JOIN vbs_children c ON c.child_id = a.child_id
                        LEFT JOIN vbs_groups g ON g.group_id = a.group_id
                        LEFT JOIN vbs_events e ON e.event_id = s.event_id
                        WHERE c.person_id > 0");
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Missed-weeks attendance could not be read.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
            // The list holds whatever was gathered, and it is empty when the connection could not
            // be opened.
            return visits;
        }

        /// <summary>Looks up names and contact details for the people the report names,
        /// 200 at a time.</summary>
        public List<MissedWeeksPerson> LoadMissedWeeksPeople(IReadOnlyList<int> personIds)
        {
            // Ids are sent in batches of 200, each in a fresh command with parameters @p0 upward.
            // For example, 450 ids run as batches of 200, 200 and 50. Ids with no people row are
            // simply absent from the result, and there is no ORDER BY, so rows need not follow the
            // input order. An id repeated across two batches comes back twice. On failure the list
            // is cleared, so the caller gets all people or none.
            var people = new List<MissedWeeksPerson>();
            if (personIds == null || personIds.Count == 0) return people;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return people;
            try
            {
                const int chunk = 200;
                for (int offset = 0; offset < personIds.Count; offset += chunk)
                {
                    int count = Math.Min(chunk, personIds.Count - offset);
                    var parameters = new List<string>();
                    using MySqlCommand command = new MySqlCommand();
                    command.Connection = MelronorConnection;
                    for (int i = 0; i < count; i++)
                    {
                        string name = "@p" + i.ToString(CultureInfo.InvariantCulture);
                        parameters.Add(name);
                        command.Parameters.AddWithValue(name, personIds[offset + i]);
                    }
                    // Only the generated parameter names are joined into the SQL, and the ids
                    // themselves go in as bound parameters. IFNULL turns every text column into a
                    // string, so the GetString calls below never meet NULL.
                    command.CommandText = @"
                        SELECT p.PersonId, IFNULL(p.PreferredName, ''), IFNULL(p.FirstName, ''), IFNULL(p.LastName, ''),
                               IFNULL(f.FamilyName, ''), IFNULL(p.CellPhone, ''), IFNULL(p.Email, '')
                        FROM people p
                        LEFT JOIN families f ON f.FamilyId = p.FamilyId
                        WHERE p.PersonId IN (" + string.Join(", ", parameters) + ")";
                    using MySqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                        people.Add(new MissedWeeksPerson
                        {
                            PersonId = reader.GetInt32(0),
                            PreferredName = reader.GetString(1),
                            FirstName = reader.GetString(2),
                            LastName = reader.GetString(3),
                            Household = reader.GetString(4),
                            Phone = reader.GetString(5),
                            Email = reader.GetString(6)
                        });
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Missed-weeks names could not be read.", ex); people.Clear(); }
            finally { DisconnectFromMySqlDatabase(); }
            return people;
        }

        /// <summary>Saves a check-in that this app itself just made for a child, so
        /// the missed-weeks report can see it straight away.
        ///
        /// It writes to the <c>child_checkins</c> table the missed-weeks report reads from,
        /// creating the table first if it does not exist yet. A failure is logged and never
        /// fails the check-in itself.
        /// </summary>
        public void RememberChildCheckIn(Child child)
        {
            // A child with an id of 0 or less is ignored. A person id comes from the child if one
            // is set, or else from the children row with the same id. With no usable person id,
            // nothing is written.
            if (child.ID <= 0) return;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // The check-in time is used for both the check-in and the created timestamp.
                using (MySqlCommand create = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS child_checkins (
                        checkin_id INT AUTO_INCREMENT PRIMARY KEY,
                        child_person_id INT NOT NULL,
                        checked_in BOOLEAN DEFAULT FALSE,
                        checked_in_by_person_id INT,
                        checked_out BOOLEAN DEFAULT FALSE,
                        checked_out_by_person_id INT,
                        date_checked_in DATETIME,
                        date_checked_out DATETIME,
                        room_name VARCHAR(100),
                        room_location VARCHAR(100),
                        teacher_person_ids VARCHAR(255) DEFAULT '',
                        matching_number INT DEFAULT 0,
                        authorized_pickup_person_ids VARCHAR(255) DEFAULT '',
                        allergies TEXT,
                        medical_notes TEXT,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                    )", MelronorConnection))
                    TryEnsureTable(create);

                // Resolve person id from children.id when caller did not supply one.
                int personId = child.PersonId;
                if (personId <= 0)
                {
                    using MySqlCommand personQuery = new MySqlCommand(
                        "SELECT IFNULL(person_id, 0) FROM children WHERE id = @id LIMIT 1", MelronorConnection);
                    personQuery.Parameters.AddWithValue("@id", child.ID);
                    object v = personQuery.ExecuteScalar();
                    // ExecuteScalar returns null when no children row matches, and IFNULL turns a
                    // NULL person_id into 0, so either case leaves personId at 0 and ends the
                    // method at the next check.
                    if (v != null && v != DBNull.Value) personId = Convert.ToInt32(v);
                }
                // This return and the empty-id returns all sit inside try, so the finally block
                // still disconnects.
                if (personId <= 0) return;

                // An unset DateCheckedIn (year 1, the DateTime default) fails the year > 1900 test
                // and falls back to the current local time.
                DateTime when = child.DateCheckedIn.Year > 1900 ? child.DateCheckedIn : DateTime.Now;
                using MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO child_checkins (
                        child_person_id, checked_in, date_checked_in, room_name, room_location, matching_number, created_at)
                    VALUES (@person, 1, @when, @room, @location, @matching, @when)", MelronorConnection);
                // checked_in_by_person_id is not written, so this row counts as a ChildCheckIn
                // visit for the child, but adds no AdultKiosk visit for an adult.
                command.Parameters.AddWithValue("@person", personId);
                command.Parameters.AddWithValue("@when", when);
                command.Parameters.AddWithValue("@room", child.RoomName ?? string.Empty);
                command.Parameters.AddWithValue("@location", child.RoomLocation ?? string.Empty);
                command.Parameters.AddWithValue("@matching", child.MatchingNumber);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Child check-in history was not saved.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>One attendance table, read for the lapsed report. A missing table is skipped
        /// quietly; any other failure is logged and skipped rather than failing the whole screen.</summary>
        private void ReadVisits(List<AttendanceVisit> visits, string source, string sql)
        {
            // Uses the connection the caller has already opened. Each query must select the person
            // id, the date and the place in that order, since columns are read by position. Rows
            // with a NULL person or date are skipped. If reading fails partway, the visits already
            // added stay in the list.
            try
            {
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                    if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                        visits.Add(new AttendanceVisit {
                            PersonId = reader.GetInt32(0),
                            When = reader.GetDateTime(1),
                            Source = source,
                            Place = reader.IsDBNull(2) ? string.Empty : reader.GetString(2)
                        });
            }
            catch (MySqlException mex) when (mex.Number == 1146) { /* table does not exist on this church's database */ }
            catch (Exception ex) { SimpleFileLogger.LogError("One attendance source was skipped.", ex); }
        }

        /// <summary>TINYINT(1) settings may arrive as bool, sbyte, or another numeric type depending on
        /// the MySQL connector version, so they are read as a number rather than as bool alone.</summary>
        private static bool Flag(MySqlDataReader reader, int ordinal)
        {
            // NULL counts as false and any non-zero number counts as true, so a stored 2 reads as
            // true.
            return !reader.IsDBNull(ordinal) && Convert.ToInt32(reader.GetValue(ordinal)) != 0;
        }

        /// <summary>Makes the table the monthly church letter is filed in, if it does not
        /// exist yet, along with the log of addresses each month's letter was sent to.
        ///
        /// One row per month, and the month is what makes it unique. The year and the month
        /// are two columns and not one month column, so a row for June of one year can never
        /// be mistaken for June of another.
        ///
        /// Safe to call before every load.
        /// </summary>
        public void EnsureMonthlyNewsletterTable()
        {
            // Connects and disconnects on its own. If the connection cannot be opened, it returns
            // without creating anything or logging.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                using (MySqlCommand create = new MySqlCommand(
                    @"
                    CREATE TABLE IF NOT EXISTS monthly_newsletters (
                        newsletter_id INT AUTO_INCREMENT PRIMARY KEY,
                        newsletter_year INT NOT NULL,
                        newsletter_month INT NOT NULL,
                        title VARCHAR(200) NOT NULL,
                        sections_json MEDIUMTEXT NOT NULL,
                        post_to_blog TINYINT(1) NOT NULL DEFAULT 1,
                        post_to_url TINYINT(1) NOT NULL DEFAULT 0,
                        page_url VARCHAR(500) NULL,
                        blog_post_id INT NULL,
                        page_post_id INT NULL,
                        updated_at DATETIME NULL,
                        UNIQUE KEY uq_newsletter_month (newsletter_year, newsletter_month)
                    )", MelronorConnection))
                    TryEnsureTable(create);

                // One row per email address a month's letter has gone to, so pressing Send twice
                // cannot send twice.
                using (MySqlCommand create = new MySqlCommand(
                    @"
                    CREATE TABLE IF NOT EXISTS newsletter_send_log (
                        send_id INT AUTO_INCREMENT PRIMARY KEY,
                        newsletter_year INT NOT NULL,
                        newsletter_month INT NOT NULL,
                        email VARCHAR(254) NOT NULL,
                        sent_at DATETIME NOT NULL,
                        UNIQUE KEY uq_newsletter_sent (newsletter_year, newsletter_month, email)
                    )", MelronorConnection))
                    TryEnsureTable(create);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not create the newsletter table", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
        }
        #endregion
    }
}
