/*
 * Stores and reads MySQL data for three features: monthly newsletters, a single-slot claim that
 * picks one PC as the notification primary, and the overdue-alert and approval-queue tables and
 * their settings. Newsletters are kept as one row per year and month, with sections as JSON and a
 * separate log of addresses already mailed. Most public methods connect through the shared
 * MelronorConnection and run parameterized commands. They disconnect in a finally block and log
 * any error, returning null, 0, false, a default or the list gathered so far. The
 * notification-primary path instead opens a connection of its own and reads slot 1 under FOR
 * UPDATE inside a transaction. It lets NotificationPrimaryRules.Decide choose the outcome, then
 * applies a write whose WHERE clause re-checks that choice, and re-reads before committing.
 */
using MySqlConnector;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;


namespace PrineZo

{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Looks up the newsletter for a year and month and maps it into a record. Null comes back
        /// for no row, a failed connection or any read or JSON error, and callers cannot tell these
        /// apart. Month is not range-checked here, so month 13 simply finds nothing.
        /// </summary>
        public MonthlyNewsletterRecord? ReadMonthlyNewsletter(int year, int month)
        {
            EnsureMonthlyNewsletterTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT newsletter_id, title, sections_json, post_to_blog, post_to_url, page_url, blog_post_id, page_post_id
                    FROM monthly_newsletters
                    WHERE newsletter_year = @year AND newsletter_month = @month", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@year", year);
                    command.Parameters.AddWithValue("@month", month);
                    // Columns are read by position, so the SELECT list order must match the
                    // indexes below: 0 id, 1 title, 2 sections_json, 3 and 4 the two flags, 5
                    // page_url, 6 and 7 the post ids.
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        // Only the first row is used, because year and month are treated as naming
                        // a single newsletter.
                        if (!reader.Read())
                        {
                            return null;
                        }
                        // NULL columns fall back to an empty string, false or 0. The flags are
                        // stored as integers, and any non-zero value counts as true, so 1 and 2
                        // both read as true. A NULL post id becomes 0, the inverse of
                        // SaveMonthlyNewsletter writing 0 as NULL.
                        MonthlyNewsletterRecord record = new MonthlyNewsletterRecord
                        {
                            Id = reader.GetInt32(0),
                            Year = year,
                            Month = month,
                            Title = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                            PostToBlog = !reader.IsDBNull(3) && reader.GetInt32(3) != 0,
                            PostToUrl = !reader.IsDBNull(4) && reader.GetInt32(4) != 0,
                            PageUrl = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
                            BlogPostId = reader.IsDBNull(6) ? 0 : reader.GetInt32(6),
                            PagePostId = reader.IsDBNull(7) ? 0 : reader.GetInt32(7)
                        };
                        // A NULL sections column becomes an empty JSON array. A stored literal
                        // null deserializes to null and is replaced below, so Sections is never
                        // null on a returned record.
                        string json = reader.IsDBNull(2) ? "[]" : reader.GetString(2);
                        // Newtonsoft.Json is the serializer SaveMonthlyNewsletter writes with, so
                        // the section shape round-trips between the two.
                        record.Sections = Newtonsoft.Json.JsonConvert
                            .DeserializeObject<List<PrineZo.NewsletterSection>>(json)
                            ?? new List<PrineZo.NewsletterSection>();
                        return record;
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the monthly newsletter", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Inserts or updates the newsletter for record.Year and record.Month and returns its
        /// newsletter_id. It returns 0 when the record is null, the month is outside 1 to 12, the
        /// connection fails or any statement throws. Year is not checked.
        /// </summary>
        public int SaveMonthlyNewsletter(MonthlyNewsletterRecord record)
        {
            if (record == null || record.Month < 1 || record.Month > 12)
            {
                return 0;
            }
            EnsureMonthlyNewsletterTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }
            try
            {
                // Null Sections is saved as an empty JSON array, so reading it back gives an empty
                // list.
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(
                    record.Sections ?? new List<PrineZo.NewsletterSection>());
                // ON DUPLICATE KEY UPDATE takes the update path when the new row collides with a
                // unique or primary key of monthly_newsletters. It then overwrites every stored
                // column except year and month and refreshes updated_at, so the last save wins for
                // the whole newsletter.
                using (MySqlCommand command = new MySqlCommand(@"
                    INSERT INTO monthly_newsletters
                        (newsletter_year, newsletter_month, title, sections_json, post_to_blog, post_to_url, page_url, blog_post_id, page_post_id, updated_at)
                    VALUES (@year, @month, @title, @json, @blog, @urlOn, @url, @blogId, @pageId, CURRENT_TIMESTAMP)
                    ON DUPLICATE KEY UPDATE
                        title = VALUES(title),
                        sections_json = VALUES(sections_json),
                        post_to_blog = VALUES(post_to_blog),
                        post_to_url = VALUES(post_to_url),
                        page_url = VALUES(page_url),
                        blog_post_id = VALUES(blog_post_id),
                        page_post_id = VALUES(page_post_id),
                        updated_at = CURRENT_TIMESTAMP", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@year", record.Year);
                    command.Parameters.AddWithValue("@month", record.Month);
                    command.Parameters.AddWithValue("@title", record.Title ?? string.Empty);
                    command.Parameters.AddWithValue("@json", json);
                    command.Parameters.AddWithValue("@blog", record.PostToBlog ? 1 : 0);
                    command.Parameters.AddWithValue("@urlOn", record.PostToUrl ? 1 : 0);
                    // Blank or whitespace-only URLs are stored as NULL and others are trimmed, so
                    // a URL of two spaces reads back as an empty string.
                    command.Parameters.AddWithValue("@url",
                        string.IsNullOrWhiteSpace(record.PageUrl) ? (object)DBNull.Value
                            : record.PageUrl.Trim());
                    // A post id of 0 means no post and is stored as NULL, and
                    // ReadMonthlyNewsletter turns NULL back into 0.
                    command.Parameters.AddWithValue("@blogId", record.BlogPostId == 0 ? (object)DBNull.Value : record.BlogPostId);
                    command.Parameters.AddWithValue("@pageId", record.PagePostId == 0 ? (object)DBNull.Value : record.PagePostId);
                    command.ExecuteNonQuery();

                    // The id is fetched by year and month rather than from LastInsertedId. On the
                    // update path MySQL does not report the existing row's id as the insert id.
                    using (MySqlCommand lookup = new MySqlCommand(@"
                    SELECT newsletter_id FROM monthly_newsletters
                    WHERE newsletter_year = @year AND newsletter_month = @month", MelronorConnection))
                    {
                        lookup.Parameters.AddWithValue("@year", record.Year);
                        lookup.Parameters.AddWithValue("@month", record.Month);
                        object? id = lookup.ExecuteScalar();
                        // A missing row yields 0, the same value used for every failure above.
                        return id == null ? 0 : Convert.ToInt32(id);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save the monthly newsletter", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns every address logged as sent for the given year and month, skipping NULL
        /// entries. A failed connection or read error is logged, and the method returns whatever
        /// was collected before it, possibly an empty list. Callers therefore see a failure as
        /// fewer sends.
        /// </summary>
        public List<string> NewsletterAlreadySent(int year, int month)
        {
            List<string> emails = new List<string>();
            EnsureMonthlyNewsletterTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return emails;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT email FROM newsletter_send_log
                    WHERE newsletter_year = @year AND newsletter_month = @month", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@year", year);
                    command.Parameters.AddWithValue("@month", month);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                emails.Add(reader.GetString(0));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read newsletter sends", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return emails;
        }

        /// <summary>
        /// Records one send in newsletter_send_log. Blank addresses are ignored and the address is
        /// trimmed before storing. Errors are only logged, so the caller never learns whether the
        /// row was written.
        /// </summary>
        public void MarkNewsletterSent(int year, int month, string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return;
            }
            EnsureMonthlyNewsletterTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                // INSERT IGNORE turns a key collision into a warning instead of an error, so
                // marking the same address twice for a month does not throw. Whether a second row
                // is kept depends on the table's keys.
                using (MySqlCommand command = new MySqlCommand(@"
                    INSERT IGNORE INTO newsletter_send_log (newsletter_year, newsletter_month, email, sent_at)
                    VALUES (@year, @month, @email, CURRENT_TIMESTAMP)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@year", year);
                    command.Parameters.AddWithValue("@month", month);
                    command.Parameters.AddWithValue("@email", email.Trim());
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not record a newsletter send", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Creates the notification_primary table if absent, then adds any of its four data columns
        /// missing from an older table, on a connection it opens and closes itself. It returns
        /// false if the connection cannot open or the CREATE step throws. A failure while adding
        /// columns is logged and still returns true.
        /// </summary>
        public bool EnsureNotificationPrimarySchema()
        {
            if (!TryOpenNotificationConnection(out MySqlConnection? connection) || connection == null)
            {
                return false;
            }

            try
            {
                // slot_id is the primary key, and every statement in this file uses slot 1, so the
                // claim logic reads and writes only that one row.
                using (MySqlCommand createCommand = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS notification_primary (
                        slot_id TINYINT NOT NULL PRIMARY KEY,
                        machine_id VARCHAR(64) NOT NULL,
                        machine_name VARCHAR(128) NOT NULL,
                        claimed_at_utc DATETIME NOT NULL,
                        last_seen_utc DATETIME NOT NULL
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;",
                    connection))
                {
                    TryEnsureTable(createCommand);
                }

                // Add any column an earlier build did not write.
                try
                {
                    // Each call goes through EnsureNotificationPrimaryColumn, which passes only
                    // these four names on to TryAddColumn.
                    EnsureNotificationPrimaryColumn(connection, "machine_id", "VARCHAR(64) NOT NULL");
                    EnsureNotificationPrimaryColumn(connection, "machine_name", "VARCHAR(128) NOT NULL");
                    EnsureNotificationPrimaryColumn(connection, "claimed_at_utc", "DATETIME NOT NULL");
                    EnsureNotificationPrimaryColumn(connection, "last_seen_utc", "DATETIME NOT NULL");
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not add a notification PC column. The table from this build already has them.", ex);
                }
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not create the notification PC table.", ex);
                return false;
            }
            finally
            {
                CloseNotificationConnection(connection);
            }
        }

        /// <summary>
        /// Reports the current primary without changing it by running the full claim path with the
        /// Observe intent. It still ensures the schema, opens a transaction and locks the row while
        /// reading.
        /// </summary>
        public NotificationPrimaryDecision ReadNotificationPrimary(string machineId, string machineName)
        {
            return ChangeNotificationPrimary(machineId, machineName, NotificationPrimaryIntent.Observe);
        }

        /// <summary>
        /// Decides, and when needed persists, a change to who holds the notification slot. It
        /// normalizes the inputs, ensures the schema and opens a private connection. Inside a
        /// transaction it reads the slot row under a lock, asks Decide what the intent means
        /// against that row and the server clock, applies a guarded write, re-reads and commits.
        /// Any exception rolls back and returns an Unreadable decision.
        /// </summary>
        public NotificationPrimaryDecision ChangeNotificationPrimary(
            string machineId,
            string machineName,
            NotificationPrimaryIntent intent)
        {
            string normalizedMachineId = NotificationPrimaryRules.NormalizeMachineId(machineId);
            string normalizedMachineName = NotificationPrimaryRules.NormalizeMachineName(machineName);
            // A machine id that normalizes to empty cannot be matched against machine_id, so it is
            // reported as Unreadable before any database work.
            if (normalizedMachineId.Length == 0)
            {
                return UnreadableDecision();
            }

            // The schema check opens and closes a connection of its own before the transaction's
            // connection is opened. A false result, including one caused by a failed connection,
            // ends here as Unreadable.
            if (!EnsureNotificationPrimarySchema())
            {
                return UnreadableDecision();
            }

            if (!TryOpenNotificationConnection(out MySqlConnection? connection) || connection == null)
            {
                return UnreadableDecision();
            }

            MySqlTransaction? transaction = null;
            try
            {
                transaction = connection.BeginTransaction();
                // ReadLocked already runs Decide with Observe. Only its Row and AsOfUtc are reused
                // here: the locked row and normally the server's UTC time.
                NotificationPrimaryDecision current = ReadLocked(connection, transaction, normalizedMachineId);
                // Decide runs again with the caller's intent and the same AsOfUtc, so staleness is
                // judged by the time read from the database whenever that read succeeded.
                NotificationPrimaryDecision wanted = NotificationPrimaryRules.Decide(
                    current.Row, normalizedMachineId, normalizedMachineName, current.AsOfUtc, intent);

                // Persist false means the intent needs no write. The transaction is committed only
                // to end it and release the row lock, and the decision is returned unchanged.
                if (!wanted.Persist)
                {
                    transaction.Commit();
                    return wanted;
                }

                // Each write's WHERE clause re-checks ownership or staleness in SQL. Applied is
                // false if the row no longer matches what Decide saw, or if an insert hits a
                // duplicate key.
                bool applied = ApplyNotificationWrite(connection, transaction, wanted, normalizedMachineId, normalizedMachineName);
                // The re-read runs inside the same transaction, so the row and timestamps it
                // returns include this transaction's own write before the commit releases the
                // lock.
                NotificationPrimaryDecision finalizedCurrent = ReadLocked(connection, transaction, normalizedMachineId);
                transaction.Commit();

                if (!applied)
                {
                    // Another PC reached the row first. Report the winner.
                    return NotificationPrimaryRules.Decide(
                        finalizedCurrent.Row, normalizedMachineId, normalizedMachineName,
                        finalizedCurrent.AsOfUtc, NotificationPrimaryIntent.Observe);
                }

                // We applied the write, so the timestamps for heartbeat or takeover
                // come from the row this transaction just wrote. A release has no
                // row left to read, so report the release itself.
                if (wanted.Effect == NotificationPrimaryEffect.Released)
                {
                    return wanted;
                }

                // Row falls back to wanted.Row if the re-read finds nothing. Persist is true
                // because a write was applied.
                return new NotificationPrimaryDecision
                {
                    Row = finalizedCurrent.Row ?? wanted.Row,
                    Effect = wanted.Effect,
                    Persist = true,
                    AsOfUtc = finalizedCurrent.AsOfUtc
                };
            }
            catch (Exception ex)
            {
                // Rollback is tried only if BeginTransaction returned. Its own failure is logged
                // separately so that the original exception is still logged below.
                try
                {
                    if (transaction != null)
                    {
                        transaction.Rollback();
                    }
                }
                catch (Exception rollbackEx)
                {
                    SimpleFileLogger.LogError("Could not roll back the notification PC claim.", rollbackEx);
                }

                SimpleFileLogger.LogError("Notification PC claim failed.", ex);
                return UnreadableDecision();
            }
            finally
            {
                // The private connection is disposed on every path after it opened, including the
                // Persist-false return and failures.
                CloseNotificationConnection(connection);
            }
        }

        /// <summary>
        /// Lets only the four known column names through to TryAddColumn. Any other name returns
        /// without touching the table, so a mistyped name adds nothing.
        /// </summary>
        private static void EnsureNotificationPrimaryColumn(MySqlConnection connection, string columnName, string columnDefinition)
        {
            bool isColumn = columnName == "machine_id"
                || columnName == "machine_name"
                || columnName == "claimed_at_utc"
                || columnName == "last_seen_utc";
            if (!isColumn)
            {
                return;
            }
            TryAddColumn(connection, "notification_primary", columnName, columnDefinition);
        }

        /// <summary>
        /// Reads slot 1 with FOR UPDATE inside the caller's transaction, which holds the row lock
        /// until commit or rollback, and turns the result into an Observe decision. The server time
        /// is read in the same SELECT as the row. When no row exists, the time comes from a
        /// separate query and the name passed to Decide is the fixed "This PC".
        /// </summary>
        private static NotificationPrimaryDecision ReadLocked(
            MySqlConnection connection,
            MySqlTransaction transaction,
            string machineId)
        {
            using (MySqlCommand command = new MySqlCommand(@"
                SELECT machine_id, machine_name, claimed_at_utc, last_seen_utc, UTC_TIMESTAMP() AS server_now
                FROM notification_primary
                WHERE slot_id = @slot
                FOR UPDATE;", connection, transaction))
            {
                command.Parameters.Add("@slot", MySqlDbType.Int32).Value = 1;
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        // The reader is closed before ReadServerNow issues another command,
                        // because a MySQL connection allows only one open data reader at a time.
                        reader.Close();
                        DateTime noRowNow = ReadServerNow(connection, transaction);
                        return NotificationPrimaryRules.Decide(
                            null, machineId, "This PC", noRowNow, NotificationPrimaryIntent.Observe);
                    }

                    NotificationPrimaryRecord current = new NotificationPrimaryRecord
                    {
                        MachineId = reader.GetString("machine_id"),
                        MachineName = reader.GetString("machine_name"),
                        ClaimedAtUtc = reader.GetDateTime("claimed_at_utc"),
                        LastSeenUtc = reader.GetDateTime("last_seen_utc")
                    };
                    DateTime serverNow = reader.GetDateTime("server_now");
                    reader.Close();
                    // The stored machine name, not the caller's, goes to Decide here.
                    // ChangeNotificationPrimary passes the caller's name in its own call.
                    return NotificationPrimaryRules.Decide(
                        current, machineId, current.MachineName, serverNow, NotificationPrimaryIntent.Observe);
                }
            }
        }

        /// <summary>
        /// Maps a decision's effect to one guarded SQL write and returns true only if exactly one
        /// row changed. Claimed inserts and Released deletes the caller's own row. TookOverStale
        /// replaces another machine's row only while it is stale, and AlreadyHeld or Heartbeated
        /// refresh the caller's row. Any other effect writes nothing and returns false.
        /// </summary>
        private static bool ApplyNotificationWrite(
            MySqlConnection connection,
            MySqlTransaction transaction,
            NotificationPrimaryDecision decision,
            string machineId,
            string machineName)
        {
            if (decision.Effect == NotificationPrimaryEffect.Claimed)
            {
                return TryInsertNotificationPrimary(connection, transaction, machineId, machineName);
            }

            if (decision.Effect == NotificationPrimaryEffect.Released)
            {
                // The machine_id condition means a PC can delete only its own claim. If another PC
                // took over in the meantime, no rows change and the release reports not applied.
                int releasedRows = ExecuteNotification(connection, transaction, @"
                    DELETE FROM notification_primary
                    WHERE slot_id = @slot AND machine_id = @machineId;", machineId, machineName);
                return releasedRows == 1;
            }

            if (decision.Effect == NotificationPrimaryEffect.TookOverStale)
            {
                // The stale test is rebuilt in SQL against UTC_TIMESTAMP, so the update happens
                // only if the row is still stale when the write runs.
                string predicate = StalePredicate();
                // claimed_at_utc is reset on takeover because the slot has a new owner. The
                // heartbeat branch below leaves it unchanged.
                int takeoverRows = ExecuteNotification(connection, transaction, @"
                    UPDATE notification_primary
                    SET machine_id = @machineId,
                        machine_name = @machineName,
                        claimed_at_utc = UTC_TIMESTAMP(),
                        last_seen_utc = UTC_TIMESTAMP()
                    WHERE slot_id = @slot
                      AND machine_id <> @machineId
                      AND " + predicate + ";", machineId, machineName);
                return takeoverRows == 1;
            }

            // AlreadyHeld is treated as a heartbeat: last_seen_utc moves forward and the stored
            // name is replaced by the caller's current name.
            if (decision.Effect == NotificationPrimaryEffect.AlreadyHeld
                || decision.Effect == NotificationPrimaryEffect.Heartbeated)
            {
                int heartbeatRows = ExecuteNotification(connection, transaction, @"
                    UPDATE notification_primary
                    SET machine_name = @machineName,
                        last_seen_utc = UTC_TIMESTAMP()
                    WHERE slot_id = @slot AND machine_id = @machineId;", machineId, machineName);
                return heartbeatRows == 1;
            }

            return false;
        }

        /// <summary>
        /// Claims the empty slot. MySQL error 1062 is a duplicate-key entry, meaning a slot 1 row
        /// already exists, for example because another PC inserted first. It is reported as false
        /// so the caller reports the existing holder.
        /// </summary>
        private static bool TryInsertNotificationPrimary(
            MySqlConnection connection,
            MySqlTransaction transaction,
            string machineId,
            string machineName)
        {
            try
            {
                int insertedRows = ExecuteNotification(connection, transaction, @"
                    INSERT INTO notification_primary (slot_id, machine_id, machine_name, claimed_at_utc, last_seen_utc)
                    VALUES (@slot, @machineId, @machineName, UTC_TIMESTAMP(), UTC_TIMESTAMP());", machineId, machineName);
                return insertedRows == 1;
            }
            catch (MySqlException ex) when (ex.Number == 1062)
            {
                return false;
            }
        }

        private static int ExecuteNotification(
            MySqlConnection connection,
            MySqlTransaction transaction,
            string sql,
            string machineId,
            string machineName)
        {
            using (MySqlCommand command = new MySqlCommand(sql, connection, transaction))
            {
                command.Parameters.Add("@slot", MySqlDbType.Int32).Value = 1;
                command.Parameters.Add("@machineId", MySqlDbType.VarChar).Value = machineId;
                command.Parameters.Add("@machineName", MySqlDbType.VarChar).Value = machineName;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds the SQL staleness test from NotificationPrimaryRules.StaleAfterMinutes, formatted
        /// with the invariant culture so the number is plain digits. If that value were 5, the
        /// result would be last_seen_utc &lt; DATE_SUB(UTC_TIMESTAMP(), INTERVAL 5 MINUTE), so a
        /// heartbeat older than five minutes counts as stale.
        /// </summary>
        private static string StalePredicate()
        {
            return "last_seen_utc < DATE_SUB(UTC_TIMESTAMP(), INTERVAL "
                + NotificationPrimaryRules.StaleAfterMinutes.ToString(CultureInfo.InvariantCulture)
                + " MINUTE)";
        }

        /// <summary>
        /// Gets the database's UTC time inside the caller's transaction. If the result is not a
        /// DateTime, such as null, it falls back to this machine's UtcNow, so the clock source can
        /// differ between calls.
        /// </summary>
        private static DateTime ReadServerNow(MySqlConnection connection, MySqlTransaction transaction)
        {
            using (MySqlCommand command = new MySqlCommand("SELECT UTC_TIMESTAMP();", connection, transaction))
            {
                object? value = command.ExecuteScalar();
                if (value is DateTime serverNow)
                {
                    return serverNow;
                }
                return DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Gets a connection from TestRun.OpenConnection and calls Open on it. It returns false
        /// with connection set to null when the authorization string is blank or Open throws, and
        /// disposes the unopened connection in that case. The caller owns a returned connection and
        /// closes it with CloseNotificationConnection.
        /// </summary>
        private static bool TryOpenNotificationConnection(out MySqlConnection? connection)
        {
            connection = null;
            string authorization = ConnectionAuthorization;
            if (string.IsNullOrWhiteSpace(authorization))
            {
                return false;
            }

            MySqlConnection candidate = TestRun.OpenConnection(authorization);
            try
            {
                candidate.Open();
                connection = candidate;
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Notification PC database did not open.", ex);
                candidate.Dispose();
                connection = null;
                return false;
            }
        }

        /// <summary>
        /// Disposing also closes the connection. Errors are only logged, so cleanup in a finally
        /// block does not replace the result already chosen.
        /// </summary>
        private static void CloseNotificationConnection(MySqlConnection? connection)
        {
            if (connection == null)
            {
                return;
            }
            try
            {
                connection.Dispose();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not close the notification PC database connection.", ex);
            }
        }

        /// <summary>
        /// The fallback decision for any failure: no row and nothing persisted. AsOfUtc comes from
        /// this machine's clock because no server time was read.
        /// </summary>
        private static NotificationPrimaryDecision UnreadableDecision()
        {
            return new NotificationPrimaryDecision
            {
                Row = null,
                Effect = NotificationPrimaryEffect.Unreadable,
                Persist = false,
                AsOfUtc = DateTime.UtcNow
            };
        }

        // ---- overdue alerts and the approval queue ----

        /// <summary>
        /// Creates the settings, log, digest and snooze tables the moment the
        /// feature first opens.
        /// </summary>
        public void EnsureOverdueAlertSchema()
        {
            // Opens the shared connection and disconnects it in finally, so
            // ReadOverdueAlertSettings and SaveOverdueAlertSettings call this before their own
            // connect rather than while connected.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                // Each CREATE uses IF NOT EXISTS, so running this every time the feature opens
                // leaves existing tables and their rows alone.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS overdue_alert_settings (" +
                    "id INT NOT NULL PRIMARY KEY, enabled TINYINT(1) NOT NULL DEFAULT 1" +
                    ") ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS overdue_alert_levels (" +
                    "level_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, sort_order INT NOT NULL, " +
                    "who_kind VARCHAR(16) NOT NULL, days_after_previous INT NOT NULL, " +
                    "person_id INT NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS person_overdue_prefs (" +
                    "person_id INT NOT NULL PRIMARY KEY, channel VARCHAR(16) NOT NULL, " +
                    "cadence VARCHAR(16) NOT NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                // The key of queue_key, item_id and level_id allows one log entry per queued item
                // per escalation level.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS overdue_alert_log (" +
                    "queue_key VARCHAR(40) NOT NULL, item_id INT NOT NULL, level_id INT NOT NULL, " +
                    "status VARCHAR(16) NOT NULL, claimed_at DATETIME NOT NULL, sent_at DATETIME NULL, " +
                    "channel VARCHAR(16) NULL, detail VARCHAR(500) NULL, " +
                    "PRIMARY KEY (queue_key, item_id, level_id)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                // The key of recipient_key and sent_on allows one digest entry per recipient per
                // day.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS overdue_alert_digest (" +
                    "recipient_key VARCHAR(255) NOT NULL, sent_on DATE NOT NULL, " +
                    "status VARCHAR(16) NOT NULL, claimed_at DATETIME NOT NULL, " +
                    "PRIMARY KEY (recipient_key, sent_on)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS overdue_alert_inbox (" +
                    "inbox_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, person_id INT NOT NULL, " +
                    "body TEXT NOT NULL, created_at DATETIME NOT NULL, read_at DATETIME NULL, " +
                    "KEY ix_overdue_inbox_person (person_id, read_at)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                // The key of queue_key and item_id allows one snooze per queued item, holding a
                // single snooze_until time.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS approval_queue_snooze (" +
                    "queue_key VARCHAR(40) NOT NULL, item_id INT NOT NULL, snooze_until DATETIME NOT NULL, " +
                    "PRIMARY KEY (queue_key, item_id)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS benevolence_requests (" +
                    "request_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, summary VARCHAR(200) NOT NULL, " +
                    "assigned_person_id INT NULL, status VARCHAR(20) NOT NULL DEFAULT 'Pending', " +
                    "created_at DATETIME NOT NULL, KEY ix_benevolence_status (status, created_at)) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection));

                // The language columns are added only when the people and users tables exist, so
                // this step does not fail on a database that lacks them.
                if (SchemaTableExists(MelronorConnection, "people"))
                {
                    TryAddColumn(MelronorConnection, "people", "PreferredLanguage", "VARCHAR(16) NULL");
                }
                if (SchemaTableExists(MelronorConnection, "users"))
                {
                    TryAddColumn(MelronorConnection, "users", "preferred_language", "VARCHAR(16) NULL");
                }

                // Runs after all the tables above have been created.
                SeedOverdueAlertDefaults();
                EnsureBenevolenceSchema();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Overdue alert tables were not created.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the saved settings, or fresh defaults when the connection fails, no settings row
        /// with id 1 exists, or a read throws. When the settings row exists, Levels holds exactly
        /// the stored levels in sort_order then level_id order, and it may be empty.
        /// </summary>
        public OverdueAlertSettings ReadOverdueAlertSettings()
        {
            EnsureOverdueAlertSchema();
            // The default Levels are cleared so that only database rows fill this object. The
            // early returns below build a new default instead, so they keep the default levels.
            OverdueAlertSettings settings = OverdueAlertSettings.CreateDefault();
            settings.Levels.Clear();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return OverdueAlertSettings.CreateDefault();
            }

            try
            {
                bool continueOption = false;
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT enabled FROM overdue_alert_settings WHERE id = 1", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        continueOption = true;
                        settings.Enabled = ReadBool(reader, "enabled", true);
                    }
                }

                // Without a settings row, the levels table is not read even if it has rows.
                if (!continueOption)
                {
                    return OverdueAlertSettings.CreateDefault();
                }

                using (MySqlCommand command = new MySqlCommand(
                    "SELECT level_id, sort_order, who_kind, days_after_previous, person_id " +
                    "FROM overdue_alert_levels ORDER BY sort_order, level_id", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        settings.Levels.Add(new OverdueAlertLevel
                        {
                            LevelId = ReadInt(reader, "level_id"),
                            SortOrder = ReadInt(reader, "sort_order"),
                            Who = OverdueAlertRules.NormalizeWho(ReadString(reader, "who_kind")),
                            DaysAfterPrevious = OverdueAlertRules.ClampDays(ReadInt(reader, "days_after_previous")),
                            PersonId = ReadInt(reader, "person_id")
                        });
                    }
                }
                return settings;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Overdue alert settings could not be read.", ex);
                return OverdueAlertSettings.CreateDefault();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Writes the enabled flag and makes the levels table match settings.Levels in list order.
        /// It returns false for null settings, a failed connection or any error. The statements are
        /// not wrapped in a transaction, so an error partway through keeps the writes already done.
        /// </summary>
        public bool SaveOverdueAlertSettings(OverdueAlertSettings settings)
        {
            if (settings == null)
            {
                return false;
            }
            EnsureOverdueAlertSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Row id 1 is the only settings row, matching the id that ReadOverdueAlertSettings
                // reads.
                using (MySqlCommand command = new MySqlCommand(
                    "INSERT INTO overdue_alert_settings (id, enabled) VALUES (1, @enabled) " +
                    "ON DUPLICATE KEY UPDATE enabled = @enabled", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@enabled", settings.Enabled ? 1 : 0);
                    command.ExecuteNonQuery();
                }

                List<int> keptIds = new List<int>();
                // sort_order is rewritten from list position starting at 1, so any incoming
                // SortOrder values, gaps or duplicates included, are ignored.
                int order = 1;
                foreach (OverdueAlertLevel level in settings.Levels ?? new List<OverdueAlertLevel>())
                {
                    string who = OverdueAlertRules.NormalizeWho(level.Who);
                    int days = OverdueAlertRules.ClampDays(level.DaysAfterPrevious);
                    // A person id is kept only for the person kind. Other kinds, and ids of 0 or
                    // less, are stored as NULL.
                    int personId = who == "person" ? level.PersonId : 0;

                    // A positive LevelId updates that row in place. Zero or a negative id inserts
                    // a new level and records the generated id.
                    if (level.LevelId > 0)
                    {
                        using (MySqlCommand command = new MySqlCommand(
                            "UPDATE overdue_alert_levels SET sort_order=@order, who_kind=@who, " +
                            "days_after_previous=@days, person_id=@person WHERE level_id=@id", MelronorConnection))
                        {
                            command.Parameters.AddWithValue("@order", order);
                            command.Parameters.AddWithValue("@who", who);
                            command.Parameters.AddWithValue("@days", days);
                            command.Parameters.AddWithValue("@person", personId > 0 ? (object)personId : DBNull.Value);
                            command.Parameters.AddWithValue("@id", level.LevelId);
                            command.ExecuteNonQuery();
                            keptIds.Add(level.LevelId);
                        }
                    }
                    else
                    {
                        using (MySqlCommand command = new MySqlCommand(
                            "INSERT INTO overdue_alert_levels (sort_order, who_kind, days_after_previous, person_id) " +
                            "VALUES (@order, @who, @days, @person)", MelronorConnection))
                        {
                            command.Parameters.AddWithValue("@order", order);
                            command.Parameters.AddWithValue("@who", who);
                            command.Parameters.AddWithValue("@days", days);
                            command.Parameters.AddWithValue("@person", personId > 0 ? (object)personId : DBNull.Value);
                            command.ExecuteNonQuery();
                            // The generated id is recorded so that the new level counts as kept
                            // and survives the delete below.
                            keptIds.Add((int)command.LastInsertedId);
                        }
                    }
                    order++;
                }

                // Levels the manager dropped go, so the escalation is exactly what
                // the screen showed.
                if (keptIds.Count == 0)
                {
                    // An empty list clears every level.
                    using (MySqlCommand command = new MySqlCommand(
                        "DELETE FROM overdue_alert_levels", MelronorConnection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                else
                {
                    // Only integers from keptIds go into the IN list. For example, levels with ids
                    // 4, 0 and 9 update id 4 as order 1, insert a new row (say id 12) as order 2
                    // and update id 9 as order 3. The command then deletes every level whose id is
                    // not 4, 12 or 9.
                    string idList = string.Join(",", keptIds.Select(id => id.ToString(CultureInfo.InvariantCulture)));
                    using (MySqlCommand command = new MySqlCommand(
                        "DELETE FROM overdue_alert_levels WHERE level_id NOT IN (" + idList + ")", MelronorConnection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Overdue alert settings could not be saved.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Lists people linked to an active user account, sorted by last and then first name, as
        /// choices for a person level. Errors are logged and whatever was read before them is
        /// returned.
        /// </summary>
        public List<OverdueAlertPersonChoice> ListOverdueAlertPeople()
        {
            List<OverdueAlertPersonChoice> people = new List<OverdueAlertPersonChoice>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return people;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT p.PersonId, p.FirstName, p.LastName FROM users u " +
                    "INNER JOIN people p ON p.PersonId = u.person_id WHERE u.is_active = 1 " +
                    "ORDER BY p.LastName, p.FirstName", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        people.Add(new OverdueAlertPersonChoice(
                            ReadInt(reader, "PersonId"),
                            PersonName(ReadString(reader, "FirstName"), ReadString(reader, "LastName"))));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Overdue alert people could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return people;
        }
    }
}
