/*
 * Stores worship attendance in MySQL: one row per service date, service key and campus, holding a
 * counted in-person figure and an online viewer figure, kept apart. Every write first reads the
 * current row, then upserts it, then appends an old/new pair to an edits table when a figure or
 * the note changed. Counted saves (SaveRecord) keep an existing online figure unless a new one is
 * given, and online saves (SaveOnline) leave the counted figure and note alone. Each public method
 * opens and closes its own connection through the base class, so reads of the current row happen
 * before the write connects. A separate keyed table lets one Monday pull claim a date exactly
 * once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using MySqlConnector;
using PrineZo.Security;


namespace PrineZo
{
    public class WorshipHeadcountDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Built once when the type is first used; every caller going through Instance shares this
        /// one object and so the base class's single connection field.
        /// </summary>
        private static readonly WorshipHeadcountDatabase TheInstance = new WorshipHeadcountDatabase();
        public static WorshipHeadcountDatabase Instance { get { return TheInstance; }}

        /// <summary>The counted figure and the MUX.com figure are kept apart.</summary>
        public const string CreateTableSql = @"
            CREATE TABLE IF NOT EXISTS worship_headcount (
                service_date DATE NOT NULL,
                service_key VARCHAR(32) NOT NULL DEFAULT 'sunday-morning',
                campus_key VARCHAR(80) NOT NULL DEFAULT '',
                headcount INT NULL,
                online_viewers INT NULL,
                mux_asset_ids VARCHAR(500) NOT NULL DEFAULT '',
                online_pulled_at DATETIME NULL,
                online_reason VARCHAR(40) NOT NULL DEFAULT '',
                online_typed TINYINT NOT NULL DEFAULT 0,
                entered_by VARCHAR(120) NOT NULL DEFAULT '',
                updated_at DATETIME NOT NULL,
                note VARCHAR(500) NOT NULL DEFAULT '',
                PRIMARY KEY (service_date, service_key, campus_key)
            )";

        /// <summary>Every figure saved and every figure it replaced. The current row is what changes; this keeps how it was.</summary>
        public const string CreateEditsSql = @"
            CREATE TABLE IF NOT EXISTS worship_headcount_edits (
                edit_id BIGINT NOT NULL AUTO_INCREMENT,
                service_date DATE NOT NULL,
                service_key VARCHAR(32) NOT NULL,
                campus_key VARCHAR(80) NOT NULL,
                edited_at DATETIME NOT NULL,
                editor VARCHAR(120) NOT NULL,
                old_headcount INT NULL,
                new_headcount INT NULL,
                old_online INT NULL,
                new_online INT NULL,
                old_note VARCHAR(500) NOT NULL,
                new_note VARCHAR(500) NOT NULL,
                PRIMARY KEY (edit_id),
                KEY idx_headcount_edit_date (service_date)
            )";

        /// <summary>One row per Monday. The first insert for a date decides whether the pull happens.</summary>
        public const string CreatePullSql = @"
            CREATE TABLE IF NOT EXISTS worship_headcount_mux_pull (
                pulled_on DATE NOT NULL,
                pulled_at DATETIME NOT NULL,
                PRIMARY KEY (pulled_on)
            )";

        /// <summary>
        /// Runs at the start of nearly every public method, so the schema steps repeat on each
        /// call. The main table is created and widened before the edits and pull tables; an
        /// exception in any step is logged and skips the steps after it.
        /// </summary>
        public void CreateTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                using (MySqlCommand createCommand = new MySqlCommand(CreateTableSql, MelronorConnection)) { TryEnsureTable(createCommand); }
                // Brings a worship_headcount table created under an older shape up to the columns
                // and key named in CreateTableSql before anything reads or writes it.
                Widen(MelronorConnection);
                using (MySqlCommand editsCommand = new MySqlCommand(CreateEditsSql, MelronorConnection)) { TryEnsureTable(editsCommand); }
                using (MySqlCommand pullCommand = new MySqlCommand(CreatePullSql, MelronorConnection)) { TryEnsureTable(pullCommand); }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating worship_headcount", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>The Sunday morning counted figure, or nothing when it was never typed.</summary>
        public int? Read(DateTime serviceDate)
        {
            // The Sunday morning row for the main campus is the one with an empty campus key.
            WorshipServiceRecord record = ReadRecord(serviceDate, "sunday-morning", string.Empty);
            // Null means no row, a row whose counted figure is NULL (for example one made only by
            // SaveOnline), or a read that failed and was logged.
            return record?.InPerson;
        }

        /// <summary>
        /// Saves the Sunday morning main-campus count. The current note is read back and passed on
        /// so a count-only save keeps it, and SaveRecord is asked to keep the online figure.
        /// </summary>
        public bool Save(DateTime serviceDate, int count)
        {
            return SaveRecord(new WorshipServiceRecord
            {
                Date = serviceDate.Date,
                ServiceKey = "sunday-morning",
                CampusKey = string.Empty,
                InPerson = count,
                EnteredBy = Editor(),
                Note = ReadRecord(serviceDate, "sunday-morning", string.Empty)?.Note ?? string.Empty
            }, true);
        }

        /// <summary>
        /// Calls CreateTable first, which connects and disconnects on its own, then opens a fresh
        /// connection for the select. A null key becomes "sunday-morning" and a null campus becomes
        /// empty, matching the column defaults.
        /// </summary>
        public WorshipServiceRecord ReadRecord(DateTime serviceDate, string serviceKey, string campusKey)
        {
            CreateTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return null; }

            try
            {
                const string sql = @"
                    SELECT service_date, service_key, campus_key, headcount, online_viewers, mux_asset_ids,
                           online_pulled_at, online_reason, online_typed, entered_by, updated_at, note
                    FROM worship_headcount
                    WHERE service_date = @serviceDate AND service_key = @serviceKey AND campus_key = @campusKey;";

                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@serviceDate", serviceDate.Date);
                    command.Parameters.AddWithValue("@serviceKey", serviceKey ?? "sunday-morning");
                    command.Parameters.AddWithValue("@campusKey", campusKey ?? string.Empty);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        // No matching row yields null; the primary key allows at most one row to
                        // match.
                        if (!reader.Read()) { return null; }
                        return ReadRow(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error reading worship headcount", ex);
                // Errors are logged and reported as null, so callers cannot tell a failed read
                // from a missing row.
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Writes a record only when the counted figure and note are valid.</summary>
        public bool SaveRecord(WorshipServiceRecord record, bool keepOnline)
        {
            // A record with no counted figure is refused here; online-only figures go through
            // SaveOnline.
            if (record == null || !record.InPerson.HasValue) { return false; }

            // The number is turned back into invariant text so it passes the same
            // WorshipHeadcountRules.TryParse check as a typed count; the parsed value, not
            // record.InPerson, is what gets stored.
            if (!WorshipHeadcountRules.TryParse(record.InPerson.Value.ToString(CultureInfo.InvariantCulture), out int counted)) { return false; }
            // The note is checked and normalised by WorshipServiceHeadcountRules.TryNote; only the
            // returned note is written.
            if (!WorshipServiceHeadcountRules.TryNote(record.Note, out string note)) { return false; }

            // An unrecognised service key is saved as "sunday-morning" rather than refused.
            string serviceKey = WorshipServiceKeys.IsKnown(record.ServiceKey) ? record.ServiceKey : "sunday-morning";
            string campusKey = (record.CampusKey ?? string.Empty).Trim();
            // The current row is read before this method connects, because ReadRecord opens and
            // closes a connection of its own. It supplies both the kept online fields and the old
            // values for the edit log.
            WorshipServiceRecord before = ReadRecord(record.Date, serviceKey, campusKey);
            int? online = record.OnlineViewers;
            bool onlineTyped = record.OnlineTyped;
            string assets = record.AssetIds ?? string.Empty;
            string reason = record.OnlineReason ?? string.Empty;
            DateTime? pulled = record.PulledAt;

            // Saving a counted figure must not wipe the MUX.com figure for the same day.
            if (keepOnline && before != null && !record.OnlineTyped && !online.HasValue)
            {
                // Example: the stored row has 140 pulled viewers; Save(date, 95) sends no online
                // figure and OnlineTyped false, so 140, its asset ids, reason and pull time are
                // written back unchanged. If the caller supplies a figure or marks it typed, that
                // figure replaces the stored one.
                online = before.OnlineViewers;
                onlineTyped = before.OnlineTyped;
                assets = before.AssetIds;
                reason = before.OnlineReason;
                pulled = before.PulledAt;
            }

            // CreateTable already ran inside ReadRecord above; it runs again here before the write
            // connection is opened.
            CreateTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }

            try
            {
                // Insert for a new key, otherwise overwrite every figure column on the existing
                // row; the three key columns themselves never change.
                const string sql = @"
                    INSERT INTO worship_headcount
                        (service_date, service_key, campus_key, headcount, online_viewers, mux_asset_ids,
                         online_pulled_at, online_reason, online_typed, entered_by, updated_at, note)
                    VALUES
                        (@serviceDate, @serviceKey, @campusKey, @headcount, @online, @assets,
                         @pulled, @reason, @typed, @editor, @updatedAt, @note)
                    ON DUPLICATE KEY UPDATE
                        headcount = @headcount,
                        online_viewers = @online,
                        mux_asset_ids = @assets,
                        online_pulled_at = @pulled,
                        online_reason = @reason,
                        online_typed = @typed,
                        entered_by = @editor,
                        updated_at = @updatedAt,
                        note = @note;";

                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    DateTime now = DateTime.Now;
                    command.Parameters.AddWithValue("@serviceDate", record.Date.Date);
                    command.Parameters.AddWithValue("@serviceKey", serviceKey);
                    command.Parameters.AddWithValue("@campusKey", campusKey);
                    command.Parameters.AddWithValue("@headcount", counted);
                    // A missing online figure is stored as NULL, not zero, so SumOnline can leave
                    // it out.
                    command.Parameters.AddWithValue("@online", online.HasValue ? online.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@assets", assets);
                    command.Parameters.AddWithValue("@pulled", pulled.HasValue ? pulled.Value : DBNull.Value);
                    // The reason for a missing online figure is stored only while there is no
                    // figure; once a number exists the reason is cleared.
                    command.Parameters.AddWithValue("@reason", online.HasValue ? string.Empty : reason);
                    command.Parameters.AddWithValue("@typed", onlineTyped ? 1 : 0);
                    // The record's own EnteredBy wins when it has text; otherwise the current
                    // username is stored, which is empty when nobody is signed in.
                    command.Parameters.AddWithValue("@editor", string.IsNullOrWhiteSpace(record.EnteredBy) ? Editor() : record.EnteredBy.Trim());
                    command.Parameters.AddWithValue("@updatedAt", now);
                    command.Parameters.AddWithValue("@note", note);
                    command.ExecuteNonQuery();
                    // The edit row uses the same open connection with no transaction, after the
                    // upsert has run. The counted figure, online figure and note are compared old
                    // against new; the editor here is always the current user, not
                    // record.EnteredBy.
                    WriteEdit(MelronorConnection, null, record.Date, serviceKey, campusKey,
                              before?.InPerson, counted, before?.OnlineViewers, online, before?.Note ?? string.Empty, note, Editor());
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving worship headcount", ex);
                // Any failure, including one in the edit log after the upsert succeeded, returns
                // false; an upsert that already ran is not undone.
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Records a MUX.com count.</summary>
        public bool SaveOnline(DateTime serviceDate, string serviceKey, string campusKey,
                               int? viewers, string assetIds, DateTime pulledAt, string reason, bool overwriteTyped)
        {
            // Key and campus are normalised the same way as in SaveRecord so both write paths
            // address the same row.
            string key = WorshipServiceKeys.IsKnown(serviceKey) ? serviceKey : "sunday-morning";
            string campus = (campusKey ?? string.Empty).Trim();
            // The row as it stands decides below whether this pull may write at all, and supplies
            // the old values for the edit log.
            WorshipServiceRecord before = ReadRecord(serviceDate, key, campus);

            // A count that was typed by hand is replaced by a pull only when asked, and a pull that found nothing
            // does not clear a count that is already there.
            if (before != null && !WorshipServiceHeadcountRules.ShouldReplaceOnline(before.OnlineTyped, overwriteTyped)) { return false; }
            // Example: Monday's pull finds no viewers (null) but the row already holds 210, so the
            // method returns false and 210 stays. With no row yet, a null pull is still written
            // together with its reason.
            if (!viewers.HasValue && before?.OnlineViewers != null) { return false; }

            CreateTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }

            try
            {
                // A new row gets a NULL counted figure, an empty note and online_typed 0. On an
                // existing row only the online columns change, so the counted figure, note,
                // entered_by and updated_at stay as they were.
                const string sql = @"
                    INSERT INTO worship_headcount
                        (service_date, service_key, campus_key, headcount, online_viewers, mux_asset_ids,
                         online_pulled_at, online_reason, online_typed, entered_by, updated_at, note)
                    VALUES
                        (@serviceDate, @serviceKey, @campusKey, NULL, @online, @assets,
                         @pulled, @reason, 0, @editor, @updatedAt, '')
                    ON DUPLICATE KEY UPDATE
                        online_viewers = @online,
                        mux_asset_ids = @assets,
                        online_pulled_at = @pulled,
                        online_reason = @reason,
                        online_typed = 0;";

                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@serviceDate", serviceDate.Date);
                    command.Parameters.AddWithValue("@serviceKey", key);
                    command.Parameters.AddWithValue("@campusKey", campus);
                    command.Parameters.AddWithValue("@online", viewers.HasValue ? viewers.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@assets", assetIds ?? string.Empty);
                    command.Parameters.AddWithValue("@pulled", pulledAt);
                    // Same rule as SaveRecord: a reason is kept only when no viewer count is
                    // stored.
                    command.Parameters.AddWithValue("@reason", viewers.HasValue ? string.Empty : (reason ?? string.Empty));
                    command.Parameters.AddWithValue("@editor", Editor());
                    command.Parameters.AddWithValue("@updatedAt", DateTime.Now);
                    command.ExecuteNonQuery();
                    // The counted figure and note are passed as unchanged on both sides, so an
                    // edit row is written only when the online figure moves; a repeat pull with
                    // the same number logs nothing.
                    WriteEdit(MelronorConnection, null, serviceDate, key, campus, before?.InPerson, before?.InPerson, before?.OnlineViewers,
                              viewers, before?.Note ?? string.Empty, before?.Note ?? string.Empty, Editor());
                    // True covers both a new row and an update. A refusal earlier returns the same
                    // false as a database error.
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Online viewers were not saved.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>The Sunday morning counted total, missing values left out of the arithmetic.</summary>
        public int? SumInPerson(DateTime serviceDate)
        {
            // Adds the counted figure over every campus row of the Sunday morning service for the
            // date.
            return SumColumn(serviceDate, "headcount", "sunday-morning", true);
        }

        /// <summary>The online total for the day across every service, missing values left out of the arithmetic.</summary>
        public int? SumOnline(DateTime serviceDate)
        {
            // An empty key is passed only to fill the parameter; with morningOnly false the query
            // has no service filter and adds every service and campus for the date.
            return SumColumn(serviceDate, "online_viewers", string.Empty, false);
        }

        /// <summary>The reason stored where a date has no MUX.com count.</summary>
        public string OnlineReason(DateTime serviceDate)
        {
            // Only the Sunday morning main-campus row is consulted, even though online figures can
            // be stored on other services.
            WorshipServiceRecord record = ReadRecord(serviceDate, "sunday-morning", string.Empty);
            // Empty text comes back both when there is no row and when a figure exists, since a
            // reason only explains a missing figure.
            if (record == null || record.OnlineViewers.HasValue) { return string.Empty; }
            return record.OnlineReason ?? string.Empty;
        }

        /// <summary>Every service record from a date through another, in date and service order.</summary>
        public List<WorshipServiceRecord> ListRange(DateTime from, DateTime to, string serviceKey)
        {
            // Both bounds are whole dates and both are included, so from and to on the same day
            // returns that day's rows.
            CreateTable();
            List<WorshipServiceRecord> records = new List<WorshipServiceRecord>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return records; }

            try
            {
                // An empty service key turns off the service filter, so null or "" lists every
                // service.
                const string sql = @"
                    SELECT service_date, service_key, campus_key, headcount, online_viewers, mux_asset_ids,
                           online_pulled_at, online_reason, online_typed, entered_by, updated_at, note
                    FROM worship_headcount
                    WHERE service_date >= @fromDate AND service_date <= @toDate
                      AND (@serviceKey = '' OR service_key = @serviceKey)
                    ORDER BY service_date, service_key, campus_key;";

                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@fromDate", from.Date);
                    command.Parameters.AddWithValue("@toDate", to.Date);
                    command.Parameters.AddWithValue("@serviceKey", serviceKey ?? string.Empty);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read()) { records.Add(ReadRow(reader)); }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Worship headcount report could not be read.", ex);
                // A failure part way through leaves no partial list; the caller gets an empty one,
                // the same as a range with no rows.
                records.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return records;
        }

        /// <summary>
        /// Returns edit rows whose service date falls in the inclusive range, oldest edit first;
        /// notes are stored but not read here. Empty on connect or read failure.
        /// </summary>
        public List<WorshipHeadcountEdit> ListEdits(DateTime from, DateTime to)
        {
            CreateTable();
            List<WorshipHeadcountEdit> edits = new List<WorshipHeadcountEdit>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return edits; }
            try
            {
                const string sql = @"
                    SELECT edited_at, service_key, campus_key, service_date, old_headcount, new_headcount, old_online, new_online, editor
                    FROM worship_headcount_edits
                    WHERE service_date >= @fromDate AND service_date <= @toDate
                    ORDER BY edited_at;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@fromDate", from.Date);
                    command.Parameters.AddWithValue("@toDate", to.Date);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Old and new figures stay null where the edit had none, so a first
                            // save shows a NULL old value rather than zero.
                            edits.Add(new WorshipHeadcountEdit(
                                reader.GetDateTime("edited_at"),
                                reader.GetString("service_key"), reader.GetString("campus_key"), reader.GetDateTime("service_date"),
                                NullableInt(reader, "old_headcount"), NullableInt(reader, "new_headcount"),
                                NullableInt(reader, "old_online"), NullableInt(reader, "new_online"),
                                reader.IsDBNull(reader.GetOrdinal("editor")) ? string.Empty : reader.GetString("editor")));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Worship headcount edits could not be read.", ex);
                edits.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return edits;
        }

        /// <summary>
        /// How many children were checked in for a day. Null when it cannot be read.
        /// </summary>
        public int? CountChildrenCheckedIn(DateTime serviceDate)
        {
            // Reads the children table, which this class does not create, so CreateTable is not
            // called here.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return null; }

            try
            {
                // The half-open range from midnight to the next midnight takes every check-in time
                // on the service date and nothing from the next day.
                const string sql = "SELECT COUNT(*) FROM children WHERE checked_in = 1 AND date_checked_in >= @day AND date_checked_in < @next;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@day", serviceDate.Date);
                    command.Parameters.AddWithValue("@next", serviceDate.Date.AddDays(1));
                    object value = command.ExecuteScalar();
                    // COUNT(*) always returns a row, so null here comes from the catch below
                    // rather than from an empty day, which gives 0.
                    return value == null || value == DBNull.Value ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Child check-in count could not be read for the headcount prompt.", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Records that the Monday pull has run. The table has the date as its key, so a second claim for the same
        /// day writes nothing and the caller stops.
        /// </summary>
        public bool TryClaimMondayPull(DateTime day)
        {
            // Relies on pulled_on being the primary key of the pull table, which CreateTable makes
            // sure of first.
            CreateTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }

            try
            {
                // A plain insert with no duplicate clause: the first caller for a date gets true,
                // and a second insert for the same date raises a MySQL error.
                const string sql = "INSERT INTO worship_headcount_mux_pull (pulled_on, pulled_at) VALUES (@day, @at);";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@day", day.Date);
                    command.Parameters.AddWithValue("@at", DateTime.Now);
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (MySqlException)
            {
                // The row is already there, which is how the pull says it has run.
                return false;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Monday MUX.com pull was not claimed.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>The Monday a pull last ran, or nothing when it never has.</summary>
        public DateTime? LastMondayPull()
        {
            // Reads the latest claimed date, so a caller can compare it with the current Monday
            // before trying to claim.
            CreateTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return null; }

            try
            {
                // MAX over an empty table is NULL, which becomes null below.
                const string sql = "SELECT MAX(pulled_on) FROM worship_headcount_mux_pull;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    object value = command.ExecuteScalar();
                    // The time part is dropped so the result compares directly with dates passed
                    // to TryClaimMondayPull.
                    return value == null || value == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(value, CultureInfo.InvariantCulture).Date;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Monday MUX.com pull date could not be read.", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The column name is joined into the SQL text, so callers pass fixed column names; only
        /// the date and key are parameters. With morningOnly false the key parameter is added but
        /// the query does not use it.
        /// </summary>
        private int? SumColumn(DateTime serviceDate, string column, string serviceKey, bool morningOnly)
        {
            CreateTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return null; }

            try
            {
                // COUNT(column) counts only non-NULL values and COALESCE turns an all-NULL SUM
                // into 0. Example: rows 120, NULL and 80 give n = 2 and total 200.
                string sql = morningOnly
                    ? "SELECT COUNT(" + column + ") AS n, COALESCE(SUM(" + column + "), 0) AS total FROM worship_headcount WHERE service_date = @serviceDate AND service_key = @serviceKey;"
                    : "SELECT COUNT(" + column + ") AS n, COALESCE(SUM(" + column + "), 0) AS total FROM worship_headcount WHERE service_date = @serviceDate;";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@serviceDate", serviceDate.Date);
                    command.Parameters.AddWithValue("@serviceKey", serviceKey);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (!reader.Read()) { return null; }
                        int present = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("n")), CultureInfo.InvariantCulture);
                        // When every matching row has NULL, or there are no rows, n is 0 and the
                        // result is null rather than 0, so "not recorded" stays apart from a real
                        // zero.
                        if (present == 0) { return null; }
                        // A total past the range of int throws in Convert and is logged, giving
                        // null.
                        return Convert.ToInt32(reader.GetValue(reader.GetOrdinal("total")), CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Worship headcount total could not be read.", ex);
                return null;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Each column is added only through TryAddColumn, so running this on a table that already
        /// has the full shape is expected on every call. The order matters: the key columns must
        /// exist before the key is rebuilt at the end.
        /// </summary>
        private static void Widen(MySqlConnection connection)
        {
            TryAddColumn(connection, "worship_headcount", "service_key", "VARCHAR(32) NOT NULL DEFAULT 'sunday-morning'");
            TryAddColumn(connection, "worship_headcount", "campus_key", "VARCHAR(80) NOT NULL DEFAULT ''");
            TryAddColumn(connection, "worship_headcount", "online_viewers", "INT NULL");
            TryAddColumn(connection, "worship_headcount", "mux_asset_ids", "VARCHAR(500) NOT NULL DEFAULT ''");
            TryAddColumn(connection, "worship_headcount", "online_pulled_at", "DATETIME NULL");
            TryAddColumn(connection, "worship_headcount", "online_reason", "VARCHAR(40) NOT NULL DEFAULT ''");
            TryAddColumn(connection, "worship_headcount", "online_typed", "TINYINT NOT NULL DEFAULT 0");
            TryAddColumn(connection, "worship_headcount", "entered_by", "VARCHAR(120) NOT NULL DEFAULT ''");
            TryAddColumn(connection, "worship_headcount", "note", "VARCHAR(500) NOT NULL DEFAULT ''");

            try
            {
                // The counted figure must accept NULL because SaveOnline inserts rows that have
                // only an online figure.
                const string sql = "ALTER TABLE worship_headcount MODIFY headcount INT NULL;";
                using (MySqlCommand command = new MySqlCommand(sql, connection)) { command.ExecuteNonQuery(); }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("worship_headcount headcount was not widened.", ex); }

            // The key is rebuilt only when it is not already exactly service_date, service_key,
            // campus_key; a failed check returns false and leads to a rebuild attempt.
            if (PrimaryKeyReady(connection)) { return; }
            try
            {
                // A campus and a service have to fit into the same key.
                const string sql = "ALTER TABLE worship_headcount DROP PRIMARY KEY, ADD PRIMARY KEY (service_date, service_key, campus_key);";
                using (MySqlCommand command = new MySqlCommand(sql, connection)) { command.ExecuteNonQuery(); }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("worship_headcount key was not widened.", ex);
            }
        }

        /// <summary>
        /// Lists the primary key columns of worship_headcount in the current schema in key order
        /// and accepts only those three columns in that order, so a key with an extra column or
        /// another order is treated as not ready.
        /// </summary>
        private static bool PrimaryKeyReady(MySqlConnection connection)
        {
            try
            {
                const string sql = @"
                    SELECT COLUMN_NAME FROM information_schema.KEY_COLUMN_USAGE
                    WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'worship_headcount' AND CONSTRAINT_NAME = 'PRIMARY'
                    ORDER BY ORDINAL_POSITION;";
                using (MySqlCommand command = new MySqlCommand(sql, connection))
                {
                    List<string> columns = new List<string>();
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read()) { columns.Add(reader.GetString(0)); }
                        return columns.Count == 3 && columns[0] == "service_date" && columns[1] == "service_key" && columns[2] == "campus_key";
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("worship_headcount key could not be checked.", ex);
                return false;
            }
        }

        /// <summary>
        /// Takes an open connection, and a transaction or null, from the caller and never opens or
        /// closes the connection itself. Exceptions are not caught here, so they reach the caller's
        /// catch.
        /// </summary>
        private static void WriteEdit(MySqlConnection connection, MySqlTransaction transaction,
                                       DateTime serviceDate, string serviceKey, string campusKey,
                                       int? oldInPerson, int? newInPerson, int? oldOnline, int? newOnline, string oldNote, string newNote, string editor)
        {
            // Example: old 95 and new 95, both online figures null and the same note compare
            // equal, so no row is written; any one difference writes the whole old/new set.
            if (oldInPerson == newInPerson && oldOnline == newOnline && string.Equals(oldNote, newNote, StringComparison.Ordinal)) { return; }

            const string sql = @"
                INSERT INTO worship_headcount_edits
                    (service_date, service_key, campus_key, edited_at, editor, old_headcount, new_headcount, old_online, new_online, old_note, new_note)
                VALUES
                    (@serviceDate, @serviceKey, @campusKey, @editedAt, @editor, @oldHead, @newHead, @oldOnline, @newOnline, @oldNote, @newNote);";

            // The command is disposed in finally so it is released even when the insert throws.
            MySqlCommand command = new MySqlCommand(sql, connection, transaction);
            try
            {
                command.Parameters.AddWithValue("@serviceDate", serviceDate.Date);
                command.Parameters.AddWithValue("@serviceKey", serviceKey);
                command.Parameters.AddWithValue("@campusKey", campusKey);
                command.Parameters.AddWithValue("@editedAt", DateTime.Now);
                command.Parameters.AddWithValue("@editor", editor ?? string.Empty);
                command.Parameters.AddWithValue("@oldHead", oldInPerson.HasValue ? oldInPerson.Value : DBNull.Value);
                command.Parameters.AddWithValue("@newHead", newInPerson.HasValue ? newInPerson.Value : DBNull.Value);
                command.Parameters.AddWithValue("@oldOnline", oldOnline.HasValue ? oldOnline.Value : DBNull.Value);
                command.Parameters.AddWithValue("@newOnline", newOnline.HasValue ? newOnline.Value : DBNull.Value);
                command.Parameters.AddWithValue("@oldNote", oldNote ?? string.Empty);
                command.Parameters.AddWithValue("@newNote", newNote ?? string.Empty);
                command.ExecuteNonQuery();
            }
            finally
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// The reader must have all twelve columns that ReadRecord and ListRange select. Text
        /// columns read as NULL become empty strings, and online_typed counts as true for any
        /// non-zero value.
        /// </summary>
        private static WorshipServiceRecord ReadRow(MySqlDataReader reader)
        {
            return new WorshipServiceRecord
            {
                Date = reader.GetDateTime("service_date"),
                ServiceKey = reader.GetString("service_key"),
                CampusKey = reader.IsDBNull(reader.GetOrdinal("campus_key")) ? string.Empty : reader.GetString("campus_key"),
                InPerson = NullableInt(reader, "headcount"),
                OnlineViewers = NullableInt(reader, "online_viewers"),
                AssetIds = reader.IsDBNull(reader.GetOrdinal("mux_asset_ids")) ? string.Empty : reader.GetString("mux_asset_ids"),
                PulledAt = reader.IsDBNull(reader.GetOrdinal("online_pulled_at")) ? (DateTime?)null : reader.GetDateTime("online_pulled_at"),
                OnlineReason = reader.IsDBNull(reader.GetOrdinal("online_reason")) ? string.Empty : reader.GetString("online_reason"),
                OnlineTyped = !reader.IsDBNull(reader.GetOrdinal("online_typed")) && reader.GetInt32("online_typed") != 0,
                EnteredBy = reader.IsDBNull(reader.GetOrdinal("entered_by")) ? string.Empty : reader.GetString("entered_by"),
                UpdatedAt = reader.GetDateTime("updated_at"),
                Note = reader.IsDBNull(reader.GetOrdinal("note")) ? string.Empty : reader.GetString("note")
            };
        }

        /// <summary>
        /// Going through GetValue and Convert accepts whatever numeric type the driver hands back
        /// for the column, not just Int32.
        /// </summary>
        private static int? NullableInt(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? (int?)null : Convert.ToInt32(reader.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The username of the current user, or empty text when there is none, so editor columns
        /// never receive null.
        /// </summary>
        private static string Editor()
        {
            return UserContext.Current?.Username ?? string.Empty;
        }
    }
}
