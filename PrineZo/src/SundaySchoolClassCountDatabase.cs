/*
 * Stores Sunday School headcounts per class and day in MySQL, together with an edit trail and a
 * single-row settings record for teacher reminders. Each public method first calls EnsureTables,
 * which creates the three tables and seeds the settings row. It then opens a connection, runs its
 * queries inside a try block and disconnects in a finally block. Save reads the previous count,
 * upserts the new one and appends an edit row. The read methods turn the stored rows into
 * entry-form rows, day totals, range reports, edit listings and reminder targets. Exceptions
 * raised inside the query blocks are logged and turned into an empty list, null or false instead
 * of being rethrown.
 */
using System.Data;
using System.Globalization;
using MySqlConnector;

namespace PrineZo;

/// <summary>
/// Storage for the per-class Sunday School count of a day, its edit trail and the reminder settings.
/// Keyed by class and date: each class has at most one count per day.
/// </summary>
public class SundaySchoolClassCountDatabase : PrineZoDatabase
{
    /// <summary>
    /// Callers that go through Instance share this one object, and with it one _ready flag, so the
    /// tables are set up once for all of them.
    /// </summary>
    private static readonly SundaySchoolClassCountDatabase TheInstance = new();
    public static SundaySchoolClassCountDatabase Instance => TheInstance;

    /// <summary>
    /// Set only after all three CREATE statements and the settings seed ran without an exception.
    /// Until then every EnsureTables call tries again; once set, EnsureTables returns without
    /// touching the database.
    /// </summary>
    private bool _ready;

    /// <summary>
    /// The primary key on (class_id, count_date) limits a class to one count per day. The ON
    /// DUPLICATE KEY UPDATE in Save relies on this key to overwrite the existing row instead of
    /// adding a second one.
    /// </summary>
    public const string CreateCountsSql =
        """
            CREATE TABLE IF NOT EXISTS sunday_school_class_counts (
                class_id INT NOT NULL,
                count_date DATE NOT NULL,
                class_count INT NOT NULL,
                visitors INT NOT NULL DEFAULT 0,
                note VARCHAR(500) NOT NULL DEFAULT '',
                entered_by_person_id INT NULL,
                entered_by_name VARCHAR(120) NOT NULL,
                entered_at DATETIME NOT NULL,
                updated_at DATETIME NOT NULL,
                PRIMARY KEY (class_id, count_date)
            )
            """;

    /// <summary>
    /// Every change to a saved count. The count is overwritten in place, so the trail keeps what it
    /// was before. Null <c>old_*</c> columns mark the first recording of that count.
    /// </summary>
    public const string CreateEditsSql =
        """
            CREATE TABLE IF NOT EXISTS sunday_school_class_count_edits (
                edit_id INT AUTO_INCREMENT PRIMARY KEY,
                class_id INT NOT NULL,
                count_date DATE NOT NULL,
                old_count INT NULL,
                old_visitors INT NULL,
                old_note VARCHAR(500) NULL,
                new_count INT NOT NULL,
                new_visitors INT NOT NULL,
                new_note VARCHAR(500) NOT NULL,
                edited_by_person_id INT NULL,
                edited_by_name VARCHAR(120) NOT NULL,
                edited_at DATETIME NOT NULL
            )
            """;

    /// <summary>
    /// One row (<c>settings_id</c> = 1): whether teachers are reminded and when, whether the running
    /// day total is shown beside the headcount, and the last day a reminder was claimed.
    /// </summary>
    public const string CreateSettingsSql =
        """
            CREATE TABLE IF NOT EXISTS sunday_school_count_settings (
                settings_id INT NOT NULL PRIMARY KEY,
                remind_teachers TINYINT(1) NOT NULL DEFAULT 0,
                remind_day TINYINT NOT NULL DEFAULT 0,
                remind_minutes INT NOT NULL DEFAULT 660,
                show_beside_headcount TINYINT(1) NOT NULL DEFAULT 1,
                last_reminded_on DATE NULL
            )
            """;

    /// <summary>
    /// EnsureTables opens and closes a connection of its own. That is why every other method calls
    /// it before opening its own connection rather than after, since its disconnect would otherwise
    /// end the caller's connection.
    /// </summary>
    public void EnsureTables()
    {
        if (_ready)
        {
            return;
        }

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return;
        }

        try
        {
            using (var command = new MySqlCommand(CreateCountsSql, MelronorConnection))
            {
                TryEnsureTable(command);
            }

            using (var command = new MySqlCommand(CreateEditsSql, MelronorConnection))
            {
                TryEnsureTable(command);
            }

            using (var command = new MySqlCommand(CreateSettingsSql, MelronorConnection))
            {
                TryEnsureTable(command);
            }

            // INSERT IGNORE seeds settings row 1 with reminders off and 660 minutes, which is
            // 11:00. Once that row exists the duplicate key is ignored, so settings saved earlier
            // are not reset here.
            using (var command = new MySqlCommand(
                "INSERT IGNORE INTO sunday_school_count_settings (settings_id, remind_teachers, remind_day, remind_minutes, show_beside_headcount) VALUES (1, 0, 0, 660, 1);",
                MelronorConnection))
            {
                command.ExecuteNonQuery();
            }

            // Reached only when no statement threw. A failure leaves _ready false, so the next
            // public call retries the whole setup.
            _ready = true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School class-count tables were not created.", ex);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Every active class the person may count, each carrying any count already saved for
    /// <paramref name="date"/>. Staff see every class; a teacher sees only the classes they teach,
    /// via <c>sunday_school_teachers</c>.
    /// </summary>
    public List<ClassCountFormRow> ListForEntry(DateTime date, int personId, bool staffSeesAll)
    {
        EnsureTables();
        var rows = new List<ClassCountFormRow>();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            // With no connection the caller gets an empty list, the same result as a day with no
            // classes to show.
            return rows;
        }

        try
        {
            // The LEFT JOIN keeps classes that have no count for the day and leaves their k
            // columns NULL. Each subquery gives one number per class. teaches is above 0 when this
            // person is linked to the class. roll_saved counts the sessions recorded for the date.
            // present_count counts attendance rows marked present in those sessions. Classes the
            // person teaches sort first, then the rest by name.
            const string sql =
                """
                    SELECT c.id, c.class_name,
                           k.class_count, k.visitors, k.note,
                           (SELECT COUNT(*) FROM sunday_school_teachers t
                             WHERE t.class_id = c.id AND t.person_id = @personId) AS teaches,
                           (SELECT COUNT(*) FROM sunday_school_sessions s
                             WHERE s.class_id = c.id AND s.session_date = @countDate) AS roll_saved,
                           (SELECT COUNT(*) FROM sunday_school_attendance a
                             INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                             WHERE s.class_id = c.id AND s.session_date = @countDate AND a.present <> 0) AS present_count
                    FROM sunday_school_classes c
                    LEFT JOIN sunday_school_class_counts k ON k.class_id = c.id AND k.count_date = @countDate
                    WHERE c.is_active <> 0
                    ORDER BY teaches DESC, c.class_name;
                    """;

            using var command = new MySqlCommand(sql, MelronorConnection);
            command.Parameters.AddWithValue("@personId", personId);
            // date.Date drops the time of day, so a DateTime carrying a time still matches the
            // DATE column.
            command.Parameters.AddWithValue("@countDate", date.Date);

            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var teaches = ReadInt(reader, "teaches") > 0;
                // Filtering happens here and not in SQL. With staffSeesAll every active class is
                // kept; otherwise a class is kept only when teaches came back above 0.
                if (!staffSeesAll && !teaches)
                {
                    continue;
                }

                // class_count is NOT NULL in the table, so NULL here can only mean the LEFT JOIN
                // found no count row. In that case the saved count and visitors fall back to 0 and
                // the note to an empty string.
                var saved = !reader.IsDBNull(reader.GetOrdinal("class_count"));
                rows.Add(new ClassCountFormRow
                {
                    ClassId = ReadInt(reader, "id"),
                    ClassName = reader.IsDBNull(reader.GetOrdinal("class_name")) ? "" : reader.GetString("class_name"),
                    Teaches = teaches,
                    HasSavedCount = saved,
                    SavedCount = saved ? ReadInt(reader, "class_count") : 0,
                    SavedVisitors = saved ? ReadInt(reader, "visitors") : 0,
                    SavedNote = saved && !reader.IsDBNull(reader.GetOrdinal("note")) ? reader.GetString("note") : "",
                    RollSaved = ReadInt(reader, "roll_saved") > 0,
                    RollPresent = ReadInt(reader, "present_count")
                });
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School class counts could not be listed.", ex);
            // Clearing drops any rows read before the failure, so a caller gets either the full
            // list or an empty one, never part of it.
            rows.Clear();
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        return rows;
    }

    /// <summary>
    /// Validates the input, then checks that a non-staff caller teaches the class, then writes the
    /// count and one edit-trail row on a single connection. Returns true when the values were
    /// written and also when they equal what is already stored. Returns false on invalid input, a
    /// refused teacher, a failed connection or a database error.
    /// </summary>
    public bool Save(int classId, DateTime date, int count, int visitors, string note, int? personId, string editorName, bool staff)
    {
        // count and visitors are turned back into invariant-culture text so they pass the same
        // rules as typed input. Only the normalized note that TryNote produces is compared and
        // stored.
        if (!SundaySchoolClassCountRules.TryParse(count.ToString(CultureInfo.InvariantCulture), out _) ||
            !SundaySchoolClassCountRules.TryVisitors(visitors.ToString(CultureInfo.InvariantCulture), out _) ||
            !SundaySchoolClassCountRules.TryNote(note, out var normalizedNote) ||
            String.IsNullOrWhiteSpace(editorName))
        {
            return false;
        }

        EnsureTables();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }

        try
        {
            // A teacher may count only a class they teach.
            if (!staff && !Teaches(classId, personId ?? 0))
            {
                return false;
            }

            // What was saved before, for the edit trail.
            int? oldCount = null, oldVisitors = null;
            string? oldNote = null;
            var existed = false;
            // The reader is scoped to this using block so it is closed before the upsert runs. A
            // MySQL connection allows only one open reader at a time, and a command issued while
            // it is still open fails.
            using (var previous = new MySqlCommand(
                "SELECT class_count, visitors, note FROM sunday_school_class_counts WHERE class_id = @classId AND count_date = @countDate;",
                MelronorConnection))
            {
                previous.Parameters.AddWithValue("@classId", classId);
                previous.Parameters.AddWithValue("@countDate", date.Date);

                using var rows = previous.ExecuteReader();
                if (rows.Read())
                {
                    existed = true;
                    oldCount = ReadInt(rows, "class_count");
                    oldVisitors = ReadInt(rows, "visitors");
                    oldNote = rows.IsDBNull(rows.GetOrdinal("note")) ? "" : rows.GetString("note");
                }
            }

            // Saving what is already saved is not an edit, so it earns no trail entry.
            if (existed && oldCount == count && oldVisitors == visitors && String.Equals(oldNote, normalizedNote, StringComparison.Ordinal))
            {
                return true;
            }

            // For a new class and day pair this inserts the row with entered_at and updated_at
            // both set to now. For an existing pair the update keeps entered_at as first written
            // and replaces the counts, the note, the enterer and updated_at.
            const string sql =
                """
                    INSERT INTO sunday_school_class_counts
                        (class_id, count_date, class_count, visitors, note, entered_by_person_id, entered_by_name, entered_at, updated_at)
                    VALUES
                        (@classId, @countDate, @count, @visitors, @note, @personId, @editor, @now, @now)
                    ON DUPLICATE KEY UPDATE
                        class_count = @count,
                        visitors = @visitors,
                        note = @note,
                        entered_by_person_id = @personId,
                        entered_by_name = @editor,
                        updated_at = @now;
                    """;

            using (var upsert = new MySqlCommand(sql, MelronorConnection))
            {
                upsert.Parameters.AddWithValue("@classId", classId);
                upsert.Parameters.AddWithValue("@countDate", date.Date);
                upsert.Parameters.AddWithValue("@count", count);
                upsert.Parameters.AddWithValue("@visitors", visitors);
                upsert.Parameters.AddWithValue("@note", normalizedNote);
                // A null, zero or negative person id is stored as NULL. The name column is always
                // filled, because editorName was checked to be non-blank and is trimmed.
                upsert.Parameters.AddWithValue("@personId", personId is > 0 ? personId.Value : DBNull.Value);
                upsert.Parameters.AddWithValue("@editor", editorName.Trim());
                upsert.Parameters.AddWithValue("@now", DateTime.Now);
                upsert.ExecuteNonQuery();
            }

            // Runs after the upsert and only for a real change, so each edit row records one
            // change. When no count existed before, the old_* parameters go in as NULL, which is
            // how the trail marks a first recording.
            const string recordEditSql =
                """
                    INSERT INTO sunday_school_class_count_edits
                        (class_id, count_date, old_count, old_visitors, old_note, new_count, new_visitors, new_note, edited_by_person_id, edited_by_name, edited_at)
                    VALUES
                        (@classId, @countDate, @oldCount, @oldVisitors, @oldNote, @count, @visitors, @note, @personId, @editor, @now);
                    """;

            using var record = new MySqlCommand(recordEditSql, MelronorConnection);
            record.Parameters.AddWithValue("@classId", classId);
            record.Parameters.AddWithValue("@countDate", date.Date);
            // The `is { } x` pattern unwraps the nullable, so the parameter gets the int itself,
            // or DBNull when there was no earlier row.
            record.Parameters.AddWithValue("@oldCount", oldCount is { } previousCount ? previousCount : DBNull.Value);
            record.Parameters.AddWithValue("@oldVisitors", oldVisitors is { } previousVisitors ? previousVisitors : DBNull.Value);
            // The cast to object? lets ?? choose between a string and DBNull, which have no common
            // type otherwise.
            record.Parameters.AddWithValue("@oldNote", (object?)oldNote ?? DBNull.Value);
            record.Parameters.AddWithValue("@count", count);
            record.Parameters.AddWithValue("@visitors", visitors);
            record.Parameters.AddWithValue("@note", normalizedNote);
            record.Parameters.AddWithValue("@personId", personId is > 0 ? personId.Value : DBNull.Value);
            record.Parameters.AddWithValue("@editor", editorName.Trim());
            record.Parameters.AddWithValue("@now", DateTime.Now);
            record.ExecuteNonQuery();

            return true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School class count was not saved.", ex);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// The whole building's count for a day, or <c>null</c> when no class was counted that day —
    /// a sum over no rows would read as a real total of zero.
    /// </summary>
    public int? DayTotal(DateTime date)
    {
        EnsureTables();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return null;
        }

        try
        {
            // COUNT(*) is what separates an empty day from a real total. SUM over no rows is NULL,
            // and COALESCE turns it into 0, so n decides the result. Example: counts of 12 and 8
            // give n = 2 and total 20, so the method returns 20. No rows give n = 0, so it returns
            // null.
            using var command = new MySqlCommand(
                "SELECT COUNT(*) AS n, COALESCE(SUM(class_count), 0) AS total FROM sunday_school_class_counts WHERE count_date = @countDate;",
                MelronorConnection);
            command.Parameters.AddWithValue("@countDate", date.Date);

            using var reader = command.ExecuteReader();
            return reader.Read() && ReadInt(reader, "n") > 0 ? ReadInt(reader, "total") : null;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School day total could not be read.", ex);
            return null;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// How many classes brought a count on <paramref name="date"/> against how many were active,
    /// returning the day's total, or <c>null</c> when no class was counted.
    /// </summary>
    public int? Coverage(DateTime date, out int savedClasses, out int activeClasses)
    {
        // The out values start at 0, so the early returns for a failed connection or an empty day
        // report nothing saved.
        savedClasses = 0;
        activeClasses = 0;

        EnsureTables();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return null;
        }

        try
        {
            // Active classes are counted before the day's rows. So activeClasses is filled even
            // when the method then returns null for a day with no counts.
            using (var activeCommand = new MySqlCommand("SELECT COUNT(*) FROM sunday_school_classes WHERE is_active <> 0;", MelronorConnection))
            {
                var value = activeCommand.ExecuteScalar();
                if (value is not null and not DBNull)
                {
                    activeClasses = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
            }

            // This query does not filter on is_active. savedClasses therefore counts every class
            // with a row that day, inactive ones included, and can exceed activeClasses. Example:
            // five active classes with three counts of 10, 12 and 18 give savedClasses 3,
            // activeClasses 5 and a return value of 40.
            const string sql =
                """
                    SELECT COUNT(*) AS n, COALESCE(SUM(class_count), 0) AS total
                    FROM sunday_school_class_counts
                    WHERE count_date = @countDate;
                    """;

            using var command = new MySqlCommand(sql, MelronorConnection);
            command.Parameters.AddWithValue("@countDate", date.Date);

            using var reader = command.ExecuteReader();
            if (!reader.Read() || ReadInt(reader, "n") == 0)
            {
                return null;
            }

            savedClasses = ReadInt(reader, "n");
            return ReadInt(reader, "total");
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School class coverage could not be read.", ex);
            // Both outs are reset so a failure after activeClasses was read does not report a
            // half-filled result.
            savedClasses = 0;
            activeClasses = 0;
            return null;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Every saved count in a range, each with the name and age band of the class it belongs to.
    /// </summary>
    public List<ClassCountEntry> ListRange(DateTime from, DateTime to)
    {
        EnsureTables();

        var entries = new List<ClassCountEntry>();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return entries;
        }

        try
        {
            // Both ends of the range are inclusive and compared as dates. The LEFT JOIN keeps
            // counts whose class row no longer exists; those come back with an empty name and null
            // age bounds. Rows sort by counted day, then by class name.
            const string sql =
                """
                    SELECT k.class_id, c.class_name, c.age_min, c.age_max, k.count_date, k.class_count, k.visitors
                    FROM sunday_school_class_counts k
                    LEFT JOIN sunday_school_classes c ON c.id = k.class_id
                    WHERE k.count_date >= @fromDate AND k.count_date <= @toDate
                    ORDER BY k.count_date, c.class_name;
                    """;

            using var command = new MySqlCommand(sql, MelronorConnection);
            command.Parameters.AddWithValue("@fromDate", from.Date);
            command.Parameters.AddWithValue("@toDate", to.Date);

            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                entries.Add(new ClassCountEntry(
                    ReadInt(reader, "class_id"),
                    reader.IsDBNull(reader.GetOrdinal("class_name")) ? "" : reader.GetString("class_name"),
                    reader.IsDBNull(reader.GetOrdinal("age_min")) ? null : ReadInt(reader, "age_min"),
                    reader.IsDBNull(reader.GetOrdinal("age_max")) ? null : ReadInt(reader, "age_max"),
                    reader.GetDateTime("count_date"),
                    ReadInt(reader, "class_count"),
                    ReadInt(reader, "visitors")));
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School class-count report could not be read.", ex);
            entries.Clear();
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        return entries;
    }

    /// <summary>
    /// Every edit kept for counts dated in <paramref name="from"/>..<paramref name="to"/>, newest
    /// last.
    /// </summary>
    public List<ClassCountEdit> ListEdits(DateTime from, DateTime to)
    {
        EnsureTables();

        var edits = new List<ClassCountEdit>();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return edits;
        }

        try
        {
            // The range filters on the counted day, not on when the edit was made. A later
            // correction to an old day therefore appears under that day's range. A NULL old count
            // or old visitors value marks a first recording and is passed on as null.
            const string sql =
                """
                    SELECT e.edited_at, c.class_name, e.count_date, e.old_count, e.new_count, e.old_visitors, e.new_visitors, e.edited_by_name
                    FROM sunday_school_class_count_edits e
                    LEFT JOIN sunday_school_classes c ON c.id = e.class_id
                    WHERE e.count_date >= @fromDate AND e.count_date <= @toDate
                    ORDER BY e.edited_at;
                    """;

            using var command = new MySqlCommand(sql, MelronorConnection);
            command.Parameters.AddWithValue("@fromDate", from.Date);
            command.Parameters.AddWithValue("@toDate", to.Date);

            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                edits.Add(new ClassCountEdit(
                    reader.GetDateTime("edited_at"),
                    reader.IsDBNull(reader.GetOrdinal("class_name")) ? "" : reader.GetString("class_name"),
                    reader.GetDateTime("count_date"),
                    reader.IsDBNull(reader.GetOrdinal("old_count")) ? null : ReadInt(reader, "old_count"),
                    ReadInt(reader, "new_count"),
                    reader.IsDBNull(reader.GetOrdinal("old_visitors")) ? null : ReadInt(reader, "old_visitors"),
                    ReadInt(reader, "new_visitors"),
                    reader.IsDBNull(reader.GetOrdinal("edited_by_name")) ? "" : reader.GetString("edited_by_name")));
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School class-count edits could not be read.", ex);
            edits.Clear();
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        return edits;
    }

    /// <summary>
    /// Returns a new ClassCountSettings with that type's own defaults when the connection fails,
    /// the row is missing or the read throws. Otherwise it fills the object from row 1.
    /// </summary>
    public ClassCountSettings ReadSettings()
    {
        EnsureTables();
        var settings = new ClassCountSettings();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return settings;
        }

        try
        {
            const string sql = "SELECT remind_teachers, remind_day, remind_minutes, show_beside_headcount, last_reminded_on FROM sunday_school_count_settings WHERE settings_id = 1;";

            using var command = new MySqlCommand(sql, MelronorConnection);
            using var reader = command.ExecuteReader();
            if (!reader.Read())
            {
                return settings;
            }

            var day = ReadInt(reader, "remind_day");
            var minutes = ReadInt(reader, "remind_minutes");

            settings.RemindTeachers = ReadInt(reader, "remind_teachers") != 0;
            // Stored values outside the allowed range are replaced rather than passed on. A
            // remind_day of 9 reads as 0, and a remind_minutes of 1500 reads as 660. Callers can
            // therefore rely on a day of 0 to 6 and a minute of 0 to 1439, which is 00:00 to
            // 23:59.
            settings.RemindDay = day is >= 0 and <= 6 ? day : 0;
            settings.RemindMinutes = minutes is >= 0 and <= 1439 ? minutes : 660;
            settings.ShowBesideHeadcount = ReadInt(reader, "show_beside_headcount") != 0;
            settings.LastRemindedOn = reader.IsDBNull(reader.GetOrdinal("last_reminded_on")) ? null : reader.GetDateTime("last_reminded_on");

            return settings;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School class-count settings could not be read.", ex);
            return settings;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Input outside 0 to 1439 is rejected before the database is touched. remind_day is always
    /// written as 0 here. Returns true when the UPDATE reports a row and false when settings row 1
    /// is absent or the update throws.
    /// </summary>
    public bool SaveReminder(bool enabled, int minutesFromMidnight)
    {
        if (minutesFromMidnight is < 0 or > 1439)
        {
            return false;
        }

        EnsureTables();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }

        try
        {
            const string sql =
                """
                    UPDATE sunday_school_count_settings
                    SET remind_teachers = @enabled, remind_day = 0, remind_minutes = @minutes
                    WHERE settings_id = 1;
                    """;

            using var command = new MySqlCommand(sql, MelronorConnection);
            command.Parameters.AddWithValue("@enabled", enabled ? 1 : 0);
            command.Parameters.AddWithValue("@minutes", minutesFromMidnight);
            return command.ExecuteNonQuery() > 0;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School class-count reminder was not saved.", ex);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Whether the running day total is shown beside the headcount.
    /// </summary>
    public bool SaveShowBeside(bool show)
    {
        EnsureTables();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }

        try
        {
            const string sql = "UPDATE sunday_school_count_settings SET show_beside_headcount = @show WHERE settings_id = 1;";

            using var command = new MySqlCommand(sql, MelronorConnection);
            command.Parameters.AddWithValue("@show", show ? 1 : 0);
            // Stores the flag as 1 or 0 in settings row 1. The result is true only when the UPDATE
            // reports a row.
            return command.ExecuteNonQuery() > 0;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School total view was not saved.", ex);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Atomically claims today for reminding, only while reminders are on. Several machines can
    /// share one database, so simply reading <c>last_reminded_on</c> would let more than one of them
    /// send; the single-row update makes exactly one of them the winner.
    /// </summary>
    public bool TryClaimReminder(DateTime today)
    {
        EnsureTables();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }

        try
        {
            // The check and the write share one statement. The first caller on a given day changes
            // last_reminded_on and gets 1; any later caller that day matches no row and gets 0.
            // While remind_teachers is 0 no row matches either, so the claim also fails whenever
            // reminders are off.
            const string sql =
                """
                    UPDATE sunday_school_count_settings
                    SET last_reminded_on = @today
                    WHERE settings_id = 1
                      AND remind_teachers <> 0
                      AND (last_reminded_on IS NULL OR last_reminded_on <> @today);
                    """;

            using var command = new MySqlCommand(sql, MelronorConnection);
            // Only the date part is stored, so calls made at different times of the same day
            // compete for the same claim.
            command.Parameters.AddWithValue("@today", today.Date);
            return command.ExecuteNonQuery() == 1;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School class-count reminder was not claimed.", ex);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Every teacher still owed a count for <paramref name="date"/>, with the classes they teach
    /// that have none for the day. Returns <c>null</c> when the database could not be read; an empty
    /// list is a real answer (nothing to do).
    ///
    /// A class with more than one teacher appears under each of its teachers.
    /// </summary>
    public List<ClassCountReminderTarget>? TeachersMissingCount(DateTime date)
    {
        EnsureTables();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return null;
        }

        try
        {
            // The inner joins drop classes with no teacher and teacher links with no matching
            // people row. The LEFT JOIN combined with k.class_id IS NULL keeps only active classes
            // that have no count for the date. One row comes back per teacher and class pair.
            const string sql =
                """
                    SELECT c.class_name, p.Email, p.FirstName, p.LastName, p.PersonId
                    FROM sunday_school_classes c
                    INNER JOIN sunday_school_teachers t ON t.class_id = c.id
                    INNER JOIN people p ON p.PersonId = t.person_id
                    LEFT JOIN sunday_school_class_counts k ON k.class_id = c.id AND k.count_date = @countDate
                    WHERE c.is_active <> 0 AND k.class_id IS NULL
                    ORDER BY p.LastName, p.FirstName, c.class_name;
                    """;

            using var command = new MySqlCommand(sql, MelronorConnection);
            command.Parameters.AddWithValue("@countDate", date.Date);

            using var reader = command.ExecuteReader();
            // Rows are folded by PersonId into one target per teacher. The name and email are
            // taken from that teacher's first row.
            var byTeacher = new Dictionary<int, ClassCountReminderTarget>();

            while (reader.Read())
            {
                var personId = ReadInt(reader, "PersonId");

                if (!byTeacher.TryGetValue(personId, out var target))
                {
                    var firstName = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? "" : reader.GetString("FirstName");
                    var lastName = reader.IsDBNull(reader.GetOrdinal("LastName")) ? "" : reader.GetString("LastName");

                    // Name joins first and last name and trims the result, so a missing last name
                    // gives just the first name without a trailing space. Email is trimmed and
                    // becomes empty when NULL.
                    target = new ClassCountReminderTarget
                    {
                        Email = reader.IsDBNull(reader.GetOrdinal("Email")) ? "" : reader.GetString("Email").Trim(),
                        Name = (firstName + " " + lastName).Trim()
                    };
                    byTeacher.Add(personId, target);
                }

                var className = reader.IsDBNull(reader.GetOrdinal("class_name")) ? "" : reader.GetString("class_name");
                // Empty class names are skipped. A name is added only once per teacher, even when
                // two of their classes share it.
                if (className.Length > 0 && !target.Classes.Contains(className))
                {
                    target.Classes.Add(className);
                }
            }

            return byTeacher.Values.ToList();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Missing Sunday School class counts could not be listed.", ex);
            return null;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Removes every count and every edit-trail row for the class. Failures are only logged and the
    /// method returns nothing, so a caller cannot tell whether the rows were removed.
    /// </summary>
    public void DeleteForClass(int classId)
    {
        EnsureTables();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return;
        }

        try
        {
            using (var countsCommand = new MySqlCommand("DELETE FROM sunday_school_class_counts WHERE class_id = @classId;", MelronorConnection))
            {
                countsCommand.Parameters.AddWithValue("@classId", classId);
                countsCommand.ExecuteNonQuery();
            }

            // The edit rows are deleted after the counts. If this second delete fails, the counts
            // are already gone and the trail rows remain.
            using var editsCommand = new MySqlCommand("DELETE FROM sunday_school_class_count_edits WHERE class_id = @classId;", MelronorConnection);
            editsCommand.Parameters.AddWithValue("@classId", classId);
            editsCommand.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Sunday School class counts were not removed with the class.", ex);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    // Whether sunday_school_teachers lists this person as a teacher of the class. Runs on the
    // already open connection.
    private bool Teaches(int classId, int personId)
    {
        // An id of 0 or below is never treated as a teacher, which covers the 0 that Save passes
        // for a null person. The query is skipped in that case.
        if (personId <= 0)
        {
            return false;
        }

        using var command = new MySqlCommand(
            "SELECT COUNT(*) FROM sunday_school_teachers WHERE class_id = @classId AND person_id = @personId;",
            MelronorConnection);
        command.Parameters.AddWithValue("@classId", classId);
        command.Parameters.AddWithValue("@personId", personId);

        var value = command.ExecuteScalar();
        // A COUNT(*) above 0 means at least one link row exists. Duplicate links still give true.
        return value is not null and not DBNull && Convert.ToInt32(value, CultureInfo.InvariantCulture) > 0;
    }

    /// <summary>
    /// Converts whatever numeric type the driver returns, such as the long from COUNT(*), to int. A
    /// NULL column makes Convert.ToInt32 throw, which is why callers test IsDBNull first on
    /// nullable columns.
    /// </summary>
    private static int ReadInt(MySqlDataReader reader, string column) => Convert.ToInt32(reader.GetValue(reader.GetOrdinal(column)), CultureInfo.InvariantCulture);
}
