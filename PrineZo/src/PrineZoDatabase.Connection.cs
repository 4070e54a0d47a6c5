using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using MySqlConnector;
using System.Collections.Generic;
using System.Reflection;
using PrineZo.Security;

namespace PrineZo {
    public partial class PrineZoDatabase {
        // Connection strings are issued by ChurchTenantService.

        public static PrineZoDatabase Instance { get { return _instance; } }

        public static string ConnectionAuthorization
        {
            get
            {
                // A test run's authority is the sample database and only the
                // sample database, so no caller can be redirected by a saved
                // church, a new tenant, or anything the outside world sends.
                if (TestRun.IsActive)
                {
                    return TestRun.SampleConnection;
                }

                // A scope opened by UseConnection wins over the active church, so code inside that
                // scope reaches the database it named rather than the tenant service's current
                // one.
                return _connectionOverride ?? ChurchTenantService.Instance.ActiveConnectionString;
            }
        }

        // Closes this thread's shared connection and drops every pooled
        // session, so a church switch starts on fresh connections.
        public static void ReleaseSharedConnection() {
            // Each step has its own try so a failure to close the shared connection still lets the
            // pools be cleared. A church switch must never reuse a session from the old church.
            try {
                Instance.DisconnectFromMySqlDatabase();
            } catch (System.Exception error) {
                SimpleFileLogger.LogError(
                    "Failed to close the shared MySQL connection after a church change.",
                    error);
            }
            try {
                // ClearAllPools drops pooled sessions for every connection string, not only the
                // current church's.
                MySqlConnector.MySqlConnection.ClearAllPools();
            } catch (System.Exception error) {
                SimpleFileLogger.LogError(
                    "Failed to clear pooled MySQL connections after a church change.",
                    error);
            }
        }

        /// <summary>
        /// Returns a scope whose disposal puts back the previous override. Scopes must be disposed
        /// in reverse order of opening, or an outer scope's value can be left in place.
        /// </summary>
        public static System.IDisposable UseConnection(string connectionString) {
            // The button that leaves the sample database is greyed out for a
            // test run, and this is the backstop under it: nothing redirects
            // this thread while the flag is on.
            if (TestRun.IsActive && !TestRun.NamesSampleDatabase(connectionString)) {
                SimpleFileLogger.LogWarning("Test run kept the sample database and did not switch connections.", null);
                connectionString = TestRun.SampleConnection;
            }

            // The previous value is captured before the new one is written, so nested scopes
            // unwind one level at a time. A null previous value hands control back to the tenant
            // service.
            string previous = _connectionOverride;
            _connectionOverride = connectionString;
            return new ConnectionOverrideScope(previous);
        }

        public static MySqlConnection MelronorConnection {
            get { return _threadConnection; }
            set { _threadConnection = value; }
        }

        public void Dispose() {
            DisconnectFromMySqlDatabase();
        }

        public static bool HasConnection {
            // Whitespace counts as no connection, the same test ConnectToMySqlDatabase and
            // OpenDedicatedConnection use before giving up.
            get { return !string.IsNullOrWhiteSpace(ConnectionAuthorization); }
        }

        // Logs once per caller that a database call came before any church
        // database was chosen on this PC.
        internal static void NoteMissingConnection(string where) {
            // The caller is worked out before taking the lock, so the stack walk never runs while
            // other threads wait on the gate.
            string caller = DescribeCaller();
            lock (MissingConnectionGate) {
                // The key pairs the entry point with the call chain. The same chain reaching
                // ConnectToMySqlDatabase and OpenDedicatedConnection logs twice, while a repeat
                // from one chain logs nothing. HashSet.Add answers false for a key already
                // present.
                if (!MissingConnectionCallers.Add(where + "|" + caller)) {
                    return;
                }
            }
            SimpleFileLogger.LogWarning(
                "Database: " + where + " was called before a church database was chosen on this PC (no connection string yet). Skipped quietly; the database chooser or first-run setup saves one. Called from: " + caller + ".",
                null);
        }

        private static string DescribeCaller() {
            try {
                // Skips two frames, this method and NoteMissingConnection, so the first name
                // recorded is the code that called into the database.
                StackTrace trace = new StackTrace(2, false);
                List<string> frames = new List<string>();
                foreach (StackFrame frame in trace.GetFrames()) {
                    MethodBase method = frame != null ? frame.GetMethod() : null;
                    if (method != null) {
                        frames.Add((method.DeclaringType?.Name ?? "?") + "." + method.Name);
                        // At most four frames are kept, for example "Form.Load < Loader.Run <
                        // ...", which keeps the warning to one line.
                        if (frames.Count >= 4) {
                            break;
                        }
                    }
                }
                return frames.Count == 0 ? "unknown" : string.Join(" < ", frames);
            } catch (System.Exception) {
                return "unknown";
            }
        }

        public bool ConnectToMySqlDatabase(string connectionString) {
            if (string.IsNullOrWhiteSpace(connectionString)) {
                // No connection string means no church is chosen yet. This logs once per caller
                // and returns false without a dialog.
                NoteMissingConnection("ConnectToMySqlDatabase");
                return false;
            }

            // Remember which schema this is so an unreachable answer can name it.
            SchemaMemory.NoteConnectionString(connectionString);
            // The prepared form is what gets compared and pooled, so two spellings of the same
            // recipe still match after preparation.
            string prepared = PrepareConnectionString(connectionString);
            bool switched = false;

            // A thread that already holds an open connection for the same
            // recipe gets it back instead of opening a second one. An idle
            // handle is first asked whether it still answers; one that does
            // not is released and the church database is opened afresh.
            if (_threadConnectionDepth > 0
                && _threadConnection != null
                && _threadConnection.State == ConnectionState.Open
                && string.Equals(_threadConnectionString, prepared, StringComparison.Ordinal)) {
                // An open reader means the connection is in use right now, so it is reused without
                // a ping. A ping on a connection with an active reader would fail. Each reuse adds
                // one to the depth, and DisconnectFromMySqlDatabase must be called once for each.
                if (HasOpenReader(_threadConnection) || IdleSessionAnswers(_threadConnection, prepared)) {
                    _threadConnectionDepth++;
                    return true;
                }
                // The idle handle did not answer. Marking the switch makes its pooled siblings get
                // cleared below, and makes a later success log as a recovery.
                switched = true;
                ReleaseThreadConnection();
            }

            // This closes whatever this thread still holds, including a connection made for a
            // different string or one left at depth zero. Any outer caller still using that handle
            // loses it here.
            ReleaseThreadConnection();
            if (switched) {
                ClearPreparedPool(prepared);
            }
            // While the database is marked unreachable, background attempts return false quietly
            // instead of prompting again.
            if (DatabaseUnreachable.SkipBackgroundTry()) {
                return false;
            }

            ChurchOpen result;
            // Again means the user fixed the server name in the prompt, so the whole open is tried
            // once more. Stop or Ready ends the loop.
            do {
                MySqlConnection connection;
                result = TryOpenChurchConnection(prepared, "opening the church database", out connection);
                if (result == ChurchOpen.Ready) {
                    _threadConnection = connection;
                    _threadConnectionString = prepared;
                    _threadConnectionDepth = 1;
                    _threadConnectionUsedUtc = System.DateTime.UtcNow;
                    if (switched) {
                        // The attempt number 1 is logged because the recovery came from reopening
                        // after a stale idle handle, not from the in-open retry.
                        DatabaseUnreachable.LogRecovered("reusing an idle church database connection", prepared, 1);
                    }
                    return true;
                }
            } while (result == ChurchOpen.Again);

            return false;
        }

        // One church-specific connection and its connectability probe. A stale
        // pooled connection from before the tailnet came back can fail on the
        // very first use; a single immediate retry then opens a fresh session
        // to the now-reachable server instead of blaming the user. Only the
        // first attempt gets this, because a silent retry repeated forever
        // would hold the screen on a blank page. If the retry also fails the
        // user still gets the prompt.
        private enum ChurchOpen {
            Ready,
            // Reconnected behind the user's back; open the freshly pooled
            // connection once more.
            Silent,
            // The name prompt is open; open again once the user corrects it.
            Again,
            // Gave up; the caller returns false as it always has.
            Stop
        }

        /// <summary>
        /// The test run gate comes first, so a test run never opens anything but the sample
        /// database, whichever path asked.
        /// </summary>
        private static ChurchOpen TryOpenChurchConnection(string prepared, string context, out MySqlConnection connection) {
            connection = null;
            if (!TestRun.AllowsOpen(prepared)) {
                SimpleFileLogger.LogError("Test run refused a connection that is not the sample database.", null);
                return ChurchOpen.Stop;
            }

            // There are at most two passes. The second is reached only when the first returned
            // Silent, which HandleDroppedConnection allows only on attempt 1.
            for (int attempt = 1; attempt <= 2; attempt++) {
                MySqlConnection opened = null;
                try {
                    opened = TestRun.OpenConnection(prepared);
                    opened.Open();
                    // Open can hand back a pooled session that no longer answers. The SELECT 1
                    // proves the session is live before any caller relies on it.
                    using (MySqlCommand probe = new MySqlCommand("SELECT 1", opened)) {
                        probe.ExecuteScalar();
                    }
                    if (attempt > 1) {
                        DatabaseUnreachable.LogRecovered(context, prepared, attempt);
                    }
                    // A working session clears the unreachable state.
                    DatabaseUnreachable.NoteReachable();
                    connection = opened;
                    return ChurchOpen.Ready;
                } catch (MySqlException ex) when (DatabaseUnreachable.Is(ex)) {
                    ChurchOpen recovery = HandleDroppedConnection(opened, ex, prepared, context, attempt);
                    if (recovery == ChurchOpen.Silent) {
                        continue;
                    }
                    return recovery;
                } catch (System.Exception ex) when (ex is System.IO.IOException
                                                    || ex is System.Net.Sockets.SocketException
                                                    || ex is System.TimeoutException) {
                    // Belt and braces for the odd shape a broken pooled session
                    // takes that names no MySQL error number at all.
                    ChurchOpen recovery = HandleDroppedConnection(opened, ex, prepared, context, attempt);
                    if (recovery == ChurchOpen.Silent) {
                        continue;
                    }
                    return recovery;
                } catch (MySqlException ex) {
                    // Any other MySQL error, such as bad credentials or an unknown database, is
                    // shown to the user once. It is not retried.
                    DisposeQuiet(opened);
                    SimpleFileLogger.LogError("MySQL Error", ex);
                    OwnedDialog.ShowMessage($"MySQL Error {ex.Number}: {ex.Message}");
                    return ChurchOpen.Stop;
                } catch (System.Exception ex) {
                    DisposeQuiet(opened);
                    SimpleFileLogger.LogError("Connection error", ex);
                    OwnedDialog.ShowMessage("Connection error: " + ex.Message);
                    return ChurchOpen.Stop;
                }
            }
            // Not reached in practice, because attempt 2 never gets Silent back. It satisfies the
            // compiler after the loop.
            return ChurchOpen.Stop;
        }

        private static ChurchOpen HandleDroppedConnection(
            MySqlConnection opened, System.Exception ex, string prepared, string context, int attempt) {
            DisposeQuiet(opened);
            // The silent retry is granted only on the first attempt and only for errors
            // DatabaseUnreachable judges transient. A second failure always reaches the prompt.
            if (attempt == 1 && DatabaseUnreachable.ShouldReconnectSilently(ex)) {
                DatabaseUnreachable.LogSilentRetry(context, ex, prepared);
                // The pool is cleared on both paths, so the next open builds a new session instead
                // of drawing another stale one.
                ClearPreparedPool(prepared);
                return ChurchOpen.Silent;
            }

            DatabaseUnreachable.LogWarning(context, ex, prepared);
            ClearPreparedPool(prepared);
            // The prompt lets the user try again; Cancel is a deliberate stop.
            return DatabaseUnreachable.ShowFriendly(true, prepared) ? ChurchOpen.Again : ChurchOpen.Stop;
        }

        // One church database connection opened the way the shared one is, for
        // a caller that must hold its own session after ConnectToMySqlDatabase's
        // thread connection is handed off, closed, or replaced by a switch.
        // Returns null when the church database cannot be reached; the caller
        // owns, and must dispose, whatever it returns.
        public static MySqlConnection OpenDedicatedConnection(string connectionString) {
            // Same empty-string rule as ConnectToMySqlDatabase. Null here means no connection, and
            // the caller must handle it.
            if (string.IsNullOrWhiteSpace(connectionString)) {
                NoteMissingConnection("OpenDedicatedConnection");
                return null;
            }

            SchemaMemory.NoteConnectionString(connectionString);
            string prepared = PrepareConnectionString(connectionString);
            if (DatabaseUnreachable.SkipBackgroundTry()) {
                return null;
            }

            ChurchOpen result;
            do {
                MySqlConnection connection;
                result = TryOpenChurchConnection(
                    prepared,
                    "opening a church database connection",
                    out connection);
                if (result == ChurchOpen.Ready) {
                    // The dedicated connection is not stored in the thread fields, so
                    // DisconnectFromMySqlDatabase never closes it. The caller disposes it.
                    return connection;
                }
            } while (result == ChurchOpen.Again);

            return null;
        }

        // Every connection names its SSL behavior, resets pooled sessions,
        // sends keepalives and drops sessions that sat idle too long.
        public static string PrepareConnectionString(string connectionString) {
            // Null becomes an empty string. Whitespace is returned unchanged, so callers still see
            // it as missing.
            if (string.IsNullOrWhiteSpace(connectionString)) {
                return connectionString ?? string.Empty;
            }

            // The raw text is searched because the builder always reports some SslMode. Only the
            // text shows whether the caller chose one, and a caller's explicit choice is kept.
            bool hasSslMode = connectionString.Contains("Ssl Mode", StringComparison.OrdinalIgnoreCase)
                           || connectionString.Contains("SslMode", StringComparison.OrdinalIgnoreCase);
            bool hasIdleTimeout = connectionString.Contains("ConnectionIdleTimeout", StringComparison.OrdinalIgnoreCase)
                               || connectionString.Contains("Connection Idle Timeout", StringComparison.OrdinalIgnoreCase);

            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString);
            if (!hasSslMode)
            {
                // A loopback server may fall back to plain text. Any other host must use SSL.
                builder.SslMode = ChurchTenantService.IsLoopbackServer(builder.Server)
                    ? MySqlSslMode.Preferred
                    : MySqlSslMode.Required;
            }
            // A pooled session made before the tailnet came back is broken for
            // good. With reset, every checkout of a pooled connection is reset
            // first, so a session that no longer answers fails HERE, is marked
            // broken, and is exchanged for a new one instead of becoming the
            // user's database error.
            builder.ConnectionReset = true;

            // Send a keepalive well inside a typical NAT idle timeout, so a
            // connection that goes quiet during a long load is not dropped.
            if (builder.Keepalive == 0 || builder.Keepalive > 60) {
                builder.Keepalive = 30;
            }

            // Unless the caller chose one, idle pooled sessions are dropped
            // after forty five seconds rather than handed out as live.
            if (!hasIdleTimeout) {
                // As with SSL mode, only the raw text shows whether the caller set an idle
                // timeout, so an explicit value survives.
                builder.ConnectionIdleTimeout = 45;
            }

            return builder.ConnectionString;
        }

        // Decrements the per thread depth count. Only at depth one is the
        // connection closed, so a transaction that held it open keeps it for
        // its own lifetime. Any reader still open is closed before the
        // connection is, and the connection is released no matter what
        // closing it throws.
        public void DisconnectFromMySqlDatabase() {
            // A depth above one means an outer caller still holds this connection. Only the
            // counter drops, and the connection stays open.
            if (_threadConnectionDepth > 1) {
                _threadConnectionDepth--;
                return;
            }

            ReleaseThreadConnection();
        }

        private static void ReleaseThreadConnection() {
            // The thread fields are cleared before closing, so a throw in any close step leaves no
            // half-closed handle for the next ConnectToMySqlDatabase to reuse.
            _threadConnectionDepth = 0;
            _threadConnectionString = null;
            _threadConnectionUsedUtc = System.DateTime.MinValue;

            MySqlConnection connection = _threadConnection;
            _threadConnection = null;
            if (connection == null) {
                return;
            }

            try {
                // Each close step has its own try, so a failure to close the reader still lets the
                // connection close and dispose.
                CloseActiveReader(connection);
            } catch (System.Exception error) {
                SimpleFileLogger.LogError("Failed to close the reader on the MySQL connection", error);
            }
            try {
                if (connection.State != ConnectionState.Closed) {
                    connection.Close();
                }
            } catch (System.Exception error) {
                SimpleFileLogger.LogError("Failed to close the MySQL connection", error);
            }
            try {
                connection.Dispose();
            } catch (System.Exception error) {
                SimpleFileLogger.LogError("Failed to dispose the MySQL connection", error);
            }
        }

        // Asks a connection that may have sat through a tailnet drop whether it
        // still answers, BEFORE a command runs on it. A false answer is not an
        // error to display: it is the signal to reopen silently. Recently used
        // connections skip the ping outright, so the common path costs nothing.
        private static bool IdleSessionAnswers(MySqlConnection connection, string prepared) {
            // A connection used within IdleBeforeValidation is trusted without a round trip. Only
            // a longer gap pays for a ping.
            if (System.DateTime.UtcNow - _threadConnectionUsedUtc < DatabaseUnreachable.IdleBeforeValidation) {
                return true;
            }
            try {
                if (connection.Ping()) {
                    // A good ping restarts the idle clock, so back-to-back reuses after it skip
                    // the ping.
                    _threadConnectionUsedUtc = System.DateTime.UtcNow;
                    return true;
                }
                DatabaseUnreachable.LogSilentRetry(
                    "reusing an idle church database connection", null, prepared);
            } catch (System.Exception error) {
                DatabaseUnreachable.LogSilentRetry(
                    "reusing an idle church database connection", error, prepared);
            }
            return false;
        }

        // True when the connection's internals show a reader still open on it.
        // Reflection on a built package, so any failure answers false.
        private static bool HasOpenReader(MySqlConnection connection) {
            if (connection == null) {
                return false;
            }
            try {
                // Reads a private field of MySqlConnector by name. If the field is absent, the
                // answer is false and the caller falls back to the ping.
                FieldInfo field = connection.GetType().GetField(
                    "m_activeReader",
                    BindingFlags.NonPublic | BindingFlags.Instance);
                MySqlDataReader reader = field != null
                    ? field.GetValue(connection) as MySqlDataReader
                    : null;
                return reader != null && !reader.IsClosed;
            } catch (System.Exception) {
                return false;
            }
        }

        // Drops the pooled sessions for one prepared connection string.
        internal static void ClearPreparedPool(string prepared) {
            if (string.IsNullOrWhiteSpace(prepared)) {
                return;
            }
            try {
                // ClearPool needs a connection object carrying the prepared string to find its
                // pool. The object is created for that only and never opened.
                using (MySqlConnection connection = TestRun.OpenConnection(prepared)) {
                    MySqlConnection.ClearPool(connection);
                }
            } catch (System.Exception error) {
                SimpleFileLogger.WriteWarning("The idle church database connections could not be dropped from the pool.", error);
            }
        }

        private static void DisposeQuiet(MySqlConnection connection) {
            if (connection == null) {
                return;
            }
            try {
                connection.Dispose();
            } catch (System.Exception) {
            }
        }

        // Creates a table only when neither this process nor the schema
        // already knows it.
        public static void TryEnsureTable(MySqlCommand command) {
            if (command == null) {
                SimpleFileLogger.LogError("Schema step skipped because the create command was missing.", null);
                return;
            }
            string table = null;
            try {
                table = SchemaStatements.CreateTableName(command.CommandText);
                if (table == null) {
                    SimpleFileLogger.LogError("Schema step skipped because the CREATE TABLE statement was empty, had more than one statement, or named no table.", null);
                    return;
                }
                if (command.Connection == null) {
                    SimpleFileLogger.LogError("Schema step skipped because " + table + " had no open connection.", null);
                    return;
                }
                // The process memory answers before the schema does, so the
                // count below runs for a genuinely new table only.
                if (SchemaMemory.HasTable(table) || SchemaTableExists(command.Connection, table)) {
                    SchemaMemory.RememberTable(table);
                    return;
                }
            } catch (System.Exception error) {
                SimpleFileLogger.LogError("Schema step failed while checking whether " + (table ?? "a table") + " exists.", error);
                // When the existence check fails, nothing is created, so a table is never created
                // blindly.
                return;
            }
            if (TryRunSchemaStatement(command, "Schema step failed while creating " + table + ".")) {
                SchemaMemory.RememberTable(table);
            }
        }

        public static void TryAddColumn(MySqlConnection connection, string tableName, string columnName, string columnDefinition) {
            // Table and column names are pasted into ALTER TABLE below, so both must pass the
            // identifier check before anything runs.
            if (connection == null || !SchemaStatements.IsIdentifier(tableName) || !SchemaStatements.IsIdentifier(columnName)) {
                SimpleFileLogger.LogError("Schema step skipped because the table or column name was not a plain identifier.", null);
                return;
            }
            // The type clause is pasted into the statement as well, so it must be a single
            // statement.
            string columnSql = SchemaStatements.OneStatement(columnDefinition);
            if (columnSql == null) {
                SimpleFileLogger.LogError("Schema step skipped because " + tableName + "." + columnName + " had an empty or multi-statement type clause.", null);
                return;
            }
            if (SchemaMemory.HasColumn(tableName, columnName)) {
                return;
            }
            try {
                int present = ReadSchemaCount(connection,
                    "\r\n                    SELECT COUNT(*) FROM information_schema.COLUMNS\r\n                    WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table AND COLUMN_NAME = @column",
                    delegate(MySqlCommand schemaCommand) {
                        schemaCommand.Parameters.AddWithValue("@table", tableName);
                        schemaCommand.Parameters.AddWithValue("@column", columnName);
                    });
                if (present > 0) {
                    SchemaMemory.RememberColumn(tableName, columnName);
                    return;
                }
            } catch (System.Exception error) {
                SimpleFileLogger.LogError("Schema step failed while checking " + tableName + "." + columnName + ".", error);
                return;
            }
            // tableName, columnName and columnSql are identifier checked above.
            using (MySqlCommand create = new MySqlCommand(
                "ALTER TABLE " + tableName + " ADD COLUMN " + columnName + " " + columnSql,
                connection)) {
                if (TryRunSchemaStatement(create, "Schema step failed while adding " + tableName + "." + columnName + ".")) {
                    SchemaMemory.RememberColumn(tableName, columnName);
                }
            }
        }

        public static void TryAddIndex(MySqlConnection connection, string tableName, string indexName, string alterSql) {
            if (connection == null || !SchemaStatements.IsIdentifier(tableName) || !SchemaStatements.IsIdentifier(indexName)) {
                SimpleFileLogger.LogError("Schema step skipped because the table or index name was not a plain identifier.", null);
                return;
            }
            if (SchemaMemory.HasIndex(tableName, indexName)) {
                return;
            }
            try {
                int present = ReadSchemaCount(connection,
                    "\r\n                    SELECT COUNT(*) FROM information_schema.STATISTICS\r\n                    WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table AND INDEX_NAME = @index",
                    delegate(MySqlCommand schemaCommand) {
                        schemaCommand.Parameters.AddWithValue("@table", tableName);
                        schemaCommand.Parameters.AddWithValue("@index", indexName);
                    });
                if (present > 0) {
                    SchemaMemory.RememberIndex(tableName, indexName);
                    return;
                }
            } catch (System.Exception error) {
                SimpleFileLogger.LogError("Schema step failed while checking index " + tableName + "." + indexName + ".", error);
                return;
            }
            // The index name was checked above. The statement itself is run as given and goes
            // through the one-statement check in TryRunSchemaStatement.
            using (MySqlCommand create = new MySqlCommand(alterSql, connection)) {
                if (TryRunSchemaStatement(create, "Schema step failed while adding index " + tableName + "." + indexName + ".")) {
                    SchemaMemory.RememberIndex(tableName, indexName);
                }
            }
        }

        // Runs one schema statement, trailing semicolon stripped, after closing
        // any reader still open on its connection. A failure costs a log line
        // and a false answer, never an exception.
        public static bool TryRunSchemaStatement(MySqlCommand command, string description) {
            if (command == null) {
                SimpleFileLogger.LogError(description, null);
                return false;
            }
            try {
                string sql = SchemaStatements.OneStatement(command.CommandText);
                if (sql == null) {
                    SimpleFileLogger.LogError(description + " The SQL was empty or more than one statement.", null);
                    return false;
                }
                // The stripped text replaces CommandText, so the command object the caller passed
                // in now holds the single statement.
                command.CommandText = sql;
                if (command.Connection != null) {
                    // Closed first because a connection allows one active reader at a time, and
                    // ExecuteNonQuery would fail beside an open one.
                    CloseActiveReader(command.Connection);
                }
                command.ExecuteNonQuery();
                return true;
            } catch (System.Exception error) {
                // A create the server denied is noted there and not logged again.
                if (SchemaAbsence.NoteCreateDenied(error, description)) {
                    return false;
                }
                SimpleFileLogger.LogError(description, error);
                return false;
            }
        }

        private static bool SchemaTableExists(MySqlConnection connection, string tableName) {
            int present = ReadSchemaCount(connection,
                "\r\n                SELECT COUNT(*) FROM information_schema.TABLES\r\n                WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table",
                delegate(MySqlCommand schemaCommand) {
                    schemaCommand.Parameters.AddWithValue("@table", tableName);
                });
            return present > 0;
        }

        // MySqlConnector allows only one active reader per connection, so a
        // reader still open on it is closed here before the next command runs
        // or the connection closes.
        protected static void CloseActiveReader(MySqlConnection connection) {
            if (connection == null) {
                return;
            }
            // This uses the same private field as HasOpenReader, but without a try, so a Close
            // failure goes to the caller. ReleaseThreadConnection and TryRunSchemaStatement each
            // wrap this call.
            FieldInfo field = connection.GetType().GetField(
                "m_activeReader",
                BindingFlags.NonPublic | BindingFlags.Instance);
            MySqlDataReader reader = field != null
                ? field.GetValue(connection) as MySqlDataReader
                : null;
            if (reader == null || reader.IsClosed) {
                return;
            }
            reader.Close();
        }

        // The scalar count shape the schema checks above all repeat: run
        // COUNT(*) on the given connection, dispose everything, return 0 when a
        // NULL or empty result arrives.
        protected static int ReadSchemaCount(MySqlConnection connection, string sql, System.Action<MySqlCommand> bind = null) {
            if (connection == null) {
                return 0;
            }
            // A reader left open on a shared connection would make ExecuteReader below throw.
            CloseActiveReader(connection);
            using (MySqlCommand command = new MySqlCommand(sql, connection)) {
                if (bind != null) {
                    bind(command);
                }
                using (MySqlDataReader reader = command.ExecuteReader()) {
                    // No row or a NULL count both read as zero, so the caller treats the object as
                    // absent.
                    if (!reader.Read() || reader.IsDBNull(0)) {
                        return 0;
                    }
                    return reader.GetInt32(0);
                }
            }
        }

        private void ButtonDisconnectFromDatabase_Click(object sender, EventArgs e) {
            DisconnectFromMySqlDatabase();
            OwnedDialog.ShowMessage(
                "Disconnected from the database.",
                "Disconnection Successful",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        private void CreateFamilyAnniversariesTableIfMissing() {
            try {
                FamilyDatabase.Instance.CreateFamilyAnniversariesTable();
            } catch (System.Exception error) {
                SimpleFileLogger.LogWarning("The familyanniversaries table could not be checked.", error);
            }
        }

        private void ClearFamilyAnniversary(int familyId) {
            // Ids of zero or below and a missing table both return without error. The command uses
            // the thread connection, which the caller must already have open.
            if (familyId <= 0 || !FamilyAnniversariesExists()) {
                return;
            }
            using (MySqlCommand command = new MySqlCommand(
                "UPDATE familyanniversaries SET AnniversaryDate = NULL, IncludeInCalendar = 0, UpdatedAt = NOW() WHERE FamilyId = @f;",
                MelronorConnection)) {
                command.Parameters.AddWithValue("@f", familyId);
                command.ExecuteNonQuery();
            }
        }


        public bool FinishFamilyChange(FamilyInfoDraft draft, bool approve) {
            // With no plan given, an approval inserts.
            return FinishFamilyChange(draft, approve, FamilyAddPlan.Insert());
        }

        public bool FinishFamilyChange(FamilyInfoDraft draft, bool approve, FamilyAddPlan plan) {
            // A request id below one is no request at all. Never invent one.
            if (draft.RequestId <= 0 || draft.FamilyId <= 0) {
                return false;
            }

            // The table is ensured before a decline as well, because declining also writes a
            // status row. It opens and closes its own connection first.
            EnsureFamilyChangeTable();
            if (!approve) {
                return SetFamilyChangeStatus(draft.RequestId, "Declined");
            }
            // A null plan means insert, the same as the short overload. Cancel ends without
            // writing and without changing the status.
            if (plan == null) {
                plan = FamilyAddPlan.Insert();
            }
            if (plan.Decision == FamilyAddDecision.Cancel) {
                return false;
            }

            // Schema steps run before the transaction opens, because DDL in MySQL commits
            // implicitly and would break the transaction.
            CreateChildrenTable();
            CreateAuthorizedPickupTable();
            EnsureChildCheckInSchema();
            // This connect is balanced by the finally block below. Everything in the transaction
            // runs on the thread connection it opens.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) {
                return false;
            }

            MySqlTransaction transaction = null;
            try {
                transaction = MelronorConnection.BeginTransaction();
                // The status is read inside the transaction. A request already approved answers
                // true without applying it twice. Declined or anything else answers false.
                string status = FamilyChangeStatus(draft.RequestId, transaction);
                if (status == "Approved") {
                    transaction.Commit();
                    return true;
                }
                if (status != "Pending") {
                    transaction.Rollback();
                    return false;
                }
                // The change and the status flip commit together, so a request is never marked
                // Approved without its change, and never changed while still Pending.
                if (!ApplyFamilyChange(draft, transaction, plan)) {
                    transaction.Rollback();
                    return false;
                }
                if (!SetFamilyChangeStatus(draft.RequestId, "Approved", transaction)) {
                    transaction.Rollback();
                    return false;
                }
                transaction.Commit();
                return true;
            } catch (System.Exception error) {
                // A failed rollback is logged separately, so the original error is still logged
                // and false is still returned.
                try {
                    if (transaction != null) {
                        transaction.Rollback();
                    }
                } catch (System.Exception rollbackError) {
                    SimpleFileLogger.LogError("A family change could not be rolled back.", rollbackError);
                }
                SimpleFileLogger.LogError("A family change was not saved.", error);
                return false;
            } finally {
                // Runs on every return path after a successful connect, so the depth taken above
                // is always given back.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Stores a Member Area invitation for a person, keyed by the hash of
        /// its token, with the time it expires.
        /// </summary>
        public bool InsertMemberInvite(int personId, string tokenHash, DateTime expiresUtc) {
            // A row needs a person and the token hash that keys it.
            if (personId <= 0 || string.IsNullOrWhiteSpace(tokenHash)) {
                return false;
            }
            EnsureMemberInviteTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) {
                return false;
            }
            try {
                using (MySqlCommand command = new MySqlCommand(
                    "INSERT INTO member_area_invites (PersonId, TokenHash, ExpiresAt) VALUES (@person, @hash, @expires)",
                    MelronorConnection)) {
                    command.Parameters.AddWithValue("@person", personId);
                    // The hash is stored trimmed and lower case, so the same token in upper case
                    // matches the same row later.
                    command.Parameters.AddWithValue("@hash", tokenHash.Trim().ToLowerInvariant());
                    command.Parameters.AddWithValue("@expires", expiresUtc);
                    command.ExecuteNonQuery();
                    return true;
                }
            } catch (System.Exception error) {
                SimpleFileLogger.LogError("A Member Area invite was not saved.", error);
                return false;
            } finally {
                // Balances the connect above, including after a failed insert.
                DisconnectFromMySqlDatabase();
            }
        }


        private static bool SignedInPickupMustWait()
        {
            CurrentUser user = UserContext.Current;
            if (user == null)
            {
                // With no signed-in user, this answers false, so the pickup is not held for staff
                // approval.
                return false;
            }
            return !FamilyInfoRules.MayAddPickupNow(user.RoleName, user.IsAdmin);
        }

        /// <summary>Stores a family member's add request for a teacher or
        /// administrator to approve. A regular user's pickup is never written
        /// directly; the existing change queue is the one place a person less
        /// trusted than staff changes what a teacher sees.</summary>
        private bool QueuePickupForStaff(AuthorizedPickup pickup)
        {
            int childId = 0;
            string ids = pickup.ChildIDs ?? string.Empty;
            // Only the first positive id in the comma list is used. For example, "x, 0, 5, 7"
            // gives 5. An empty or unparsable list leaves 0, and the request is stored with no
            // child or family.
            foreach (string piece in ids.Split(','))
            {
                // The invariant culture keeps digit parsing the same on every Windows locale.
                if (int.TryParse(piece.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed)
                    && parsed > 0)
                {
                    childId = parsed;
                    break;
                }
            }
            int personId = 0, familyId = 0;
            if (childId > 0)
            {
                // These lookups use the thread connection, so the caller must have connected
                // already.
                using (MySqlCommand person = new MySqlCommand(
                    "SELECT person_id FROM children WHERE id = @id LIMIT 1", MelronorConnection))
                {
                    person.Parameters.AddWithValue("@id", childId);
                    object value = person.ExecuteScalar();
                    if (value != null && value != DBNull.Value)
                    {
                        personId = System.Convert.ToInt32(value);
                    }
                }
            }
            // The family is taken from the child's person row. No child person means FamilyId 0.
            if (personId > 0)
            {
                using (MySqlCommand family = new MySqlCommand(
                    "SELECT FamilyId FROM people WHERE PersonId = @id LIMIT 1", MelronorConnection))
                {
                    family.Parameters.AddWithValue("@id", personId);
                    object value = family.ExecuteScalar();
                    if (value != null && value != DBNull.Value)
                    {
                        familyId = System.Convert.ToInt32(value);
                    }
                }
            }

            CurrentUser user = UserContext.Current;
            using (MySqlCommand command = new MySqlCommand(@"
                INSERT INTO family_change_requests
                    (FamilyId, PersonId, ChildPersonId, PickupId, ChangeKind, Status, FirstName, LastName, Phone, Relationship, SubmitterName, SubmitterEmail)
                VALUES (@family, @person, @child, 0, 'AddPickup', 'Pending', @first, @last, @phone, @relationship, @name, '')",
                MelronorConnection))
            {
                command.Parameters.AddWithValue("@family", familyId);
                // PersonId is the signed-in submitter, or 0 when no one is signed in. The child
                // goes in ChildPersonId.
                command.Parameters.AddWithValue("@person", user?.PersonId ?? 0);
                command.Parameters.AddWithValue("@child", personId);
                command.Parameters.AddWithValue("@first", pickup.FirstName ?? string.Empty);
                command.Parameters.AddWithValue("@last", pickup.LastName ?? string.Empty);
                command.Parameters.AddWithValue("@phone", pickup.Phone ?? string.Empty);
                command.Parameters.AddWithValue("@relationship", pickup.Relationship ?? string.Empty);
                command.Parameters.AddWithValue("@name", user?.Username ?? string.Empty);
                command.ExecuteNonQuery();
                // Zero means the insert did not happen; a save followed by a
                // success message over nothing was the false confirmation.
                return command.LastInsertedId > 0;
            }
        }

        private void EnsureFamilyChangeTable() {
            // With no connection there is nothing to create. This returns quietly, and the later
            // connect in the caller reports the problem.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) {
                return;
            }

            try {
                using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS family_change_requests (
                        RequestId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                        FamilyId INT NOT NULL,
                        PersonId INT NOT NULL,
                        ChildPersonId INT NOT NULL DEFAULT 0,
                        PickupId INT NOT NULL DEFAULT 0,
                        ChangeKind VARCHAR(20) NOT NULL,
                        Status VARCHAR(20) NOT NULL DEFAULT 'Pending',
                        FirstName VARCHAR(80) NOT NULL DEFAULT '',
                        LastName VARCHAR(80) NOT NULL DEFAULT '',
                        BirthDate VARCHAR(10) NOT NULL DEFAULT '',
                        NotesText VARCHAR(255) NOT NULL DEFAULT '',
                        CareText VARCHAR(255) NOT NULL DEFAULT '',
                        Phone VARCHAR(40) NOT NULL DEFAULT '',
                        Relationship VARCHAR(80) NOT NULL DEFAULT '',
                        SubmitterName VARCHAR(200) NOT NULL DEFAULT '',
                        SubmitterEmail VARCHAR(254) NOT NULL DEFAULT '',
                        LinkedPersonId INT NOT NULL DEFAULT 0,
                        CreatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        KEY idx_family_change_family (FamilyId, Status)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection)) {
                    // TryEnsureTable checks memory and information_schema first, so the CREATE
                    // runs only for a new table.
                    TryEnsureTable(command);
                    using (MySqlCommand photoColumn = new MySqlCommand(
                        "ALTER TABLE family_change_requests ADD COLUMN PickupPhoto MEDIUMBLOB NULL",
                        MelronorConnection)) {
                        try {
                            // Each ALTER runs on every call and fails once the column exists. That
                            // failure is the expected case, so it is swallowed and the next column
                            // is still tried.
                            photoColumn.ExecuteNonQuery();
                        } catch (System.Exception) {
                        }
                        using (MySqlCommand preferredColumn = new MySqlCommand(
                            "ALTER TABLE family_change_requests ADD COLUMN PreferredName VARCHAR(80) NOT NULL DEFAULT ''",
                            MelronorConnection)) {
                            try {
                                preferredColumn.ExecuteNonQuery();
                            } catch (System.Exception) {
                            }
                            // The CREATE already includes LinkedPersonId. This ALTER matters only
                            // for a table made before that column existed.
                            using (MySqlCommand linkedColumn = new MySqlCommand(
                                "ALTER TABLE family_change_requests ADD COLUMN LinkedPersonId INT NOT NULL DEFAULT 0",
                                MelronorConnection)) {
                                try {
                                    linkedColumn.ExecuteNonQuery();
                                } catch (System.Exception) {
                                }
                            }
                        }
                    }                }
            } catch (System.Exception error) {
                SimpleFileLogger.LogError("Family change table was not created.", error);
            } finally {
                // Balances the connect at the top, whether the steps worked or threw.
                DisconnectFromMySqlDatabase();
            }
        }
    }
}
