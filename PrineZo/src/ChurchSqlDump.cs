using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// The church database as plain SQL: writes every table with its rows, then the routines, views, triggers
    /// and events, and runs such a script back into a database. The script rebuilds what it names and leaves
    /// anything else in the database alone.
    /// </summary>
    public static class ChurchSqlDump
    {
        /// <summary>Rows are grouped into one INSERT until it holds about this many characters.</summary>
        private const int InsertChunk = 512 * 1024;

        /// <summary>The server errors that mean the account lacks a grant rather than that the SQL is wrong.</summary>
        private static readonly HashSet<int> PrivilegeErrors = new HashSet<int> { 1044, 1142, 1143, 1227, 1370, 1419 };

        /// <summary>Writes the database the connection is on to <paramref name="sql"/> and says what it wrote.</summary>
        public static async Task<BackupManifest> WriteAsync(MySqlConnection connection, TextWriter sql, IProgress<BackupProgress>? progress, CancellationToken cancellationToken)
        {
            var manifest = new BackupManifest();
            string database = connection.Database;

            var tables = new List<string>();
            var views = new List<string>();
            using (var command = new MySqlCommand(
                "SELECT TABLE_NAME, TABLE_TYPE FROM information_schema.TABLES WHERE TABLE_SCHEMA = @db ORDER BY TABLE_NAME", connection))
            {
                command.Parameters.AddWithValue("@db", database);
                using MySqlDataReader reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);
                while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    string type = reader.GetString(1);
                    if (string.Equals(type, "VIEW", StringComparison.OrdinalIgnoreCase)) views.Add(reader.GetString(0));
                    else if (type.IndexOf("TABLE", StringComparison.OrdinalIgnoreCase) >= 0) tables.Add(reader.GetString(0));
                }
            }

            // No strict mode and no zero-date check while the rows go back, so every stored value is accepted as it was.
            await sql.WriteAsync("SET NAMES utf8mb4;\nSET FOREIGN_KEY_CHECKS=0;\nSET UNIQUE_CHECKS=0;\nSET SQL_MODE='NO_AUTO_VALUE_ON_ZERO';\n\n").ConfigureAwait(false);

            for (int i = 0; i < tables.Count; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                string table = tables[i];
                progress?.Report(new BackupProgress { Phase = "rows", Completed = i, Total = tables.Count, Detail = table });
                string create = await ShowCreateAsync(connection, "SHOW CREATE TABLE " + SqlScript.QuoteName(table), 1, cancellationToken).ConfigureAwait(false)
                    ?? throw new InvalidOperationException("The definition of a table could not be read.");
                await sql.WriteAsync("DROP TABLE IF EXISTS " + SqlScript.QuoteName(table) + ";\n" + create + ";\n").ConfigureAwait(false);
                long rows = await WriteRowsAsync(connection, sql, database, table, cancellationToken).ConfigureAwait(false);
                manifest.Tables.Add(new BackupTableCount { Name = table, Rows = rows });
                await sql.WriteAsync("\n").ConfigureAwait(false);
            }

            // Routines come before the views, which may call them; triggers come after the rows, so they do not fire
            // while the rows go back.
            foreach (string type in new[] { "PROCEDURE", "FUNCTION" })
            {
                foreach (string name in await NamesAsync(connection,
                    "SELECT ROUTINE_NAME FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = @db AND ROUTINE_TYPE = @type ORDER BY ROUTINE_NAME",
                    database, type, cancellationToken).ConfigureAwait(false))
                {
                    string? create = await ShowCreateOrNullAsync(connection, "SHOW CREATE " + type + " " + SqlScript.QuoteName(name), 2, manifest, cancellationToken).ConfigureAwait(false);
                    if (create == null) continue;
                    await sql.WriteAsync("DROP " + type + " IF EXISTS " + SqlScript.QuoteName(name) + ";\n"
                        + "DELIMITER ;;\n" + SqlScript.StripDefiner(create) + " ;;\nDELIMITER ;\n\n").ConfigureAwait(false);
                    manifest.RoutineCount++;
                }
            }

            var viewText = new List<(string name, string create)>();
            foreach (string view in views)
            {
                string? create = await ShowCreateOrNullAsync(connection, "SHOW CREATE VIEW " + SqlScript.QuoteName(view), 1, manifest, cancellationToken).ConfigureAwait(false);
                if (create != null) viewText.Add((view, SqlScript.StripDefiner(create)));
            }
            foreach ((string name, string create) in OrderViews(viewText))
            {
                await sql.WriteAsync("DROP VIEW IF EXISTS " + SqlScript.QuoteName(name) + ";\n" + create + ";\n\n").ConfigureAwait(false);
                manifest.ViewCount++;
            }

            foreach (string name in await NamesAsync(connection,
                "SELECT TRIGGER_NAME FROM information_schema.TRIGGERS WHERE TRIGGER_SCHEMA = @db ORDER BY TRIGGER_NAME",
                database, null, cancellationToken).ConfigureAwait(false))
            {
                string? create = await ShowCreateOrNullAsync(connection, "SHOW CREATE TRIGGER " + SqlScript.QuoteName(name), 2, manifest, cancellationToken).ConfigureAwait(false);
                if (create == null) continue;
                await sql.WriteAsync("DROP TRIGGER IF EXISTS " + SqlScript.QuoteName(name) + ";\n"
                    + "DELIMITER ;;\n" + SqlScript.StripDefiner(create) + " ;;\nDELIMITER ;\n\n").ConfigureAwait(false);
                manifest.TriggerCount++;
            }

            foreach (string name in await NamesAsync(connection,
                "SELECT EVENT_NAME FROM information_schema.EVENTS WHERE EVENT_SCHEMA = @db ORDER BY EVENT_NAME",
                database, null, cancellationToken).ConfigureAwait(false))
            {
                string? create = await ShowCreateOrNullAsync(connection, "SHOW CREATE EVENT " + SqlScript.QuoteName(name), 3, manifest, cancellationToken).ConfigureAwait(false);
                if (create == null) continue;
                await sql.WriteAsync("DROP EVENT IF EXISTS " + SqlScript.QuoteName(name) + ";\n"
                    + "DELIMITER ;;\n" + SqlScript.StripDefiner(create) + " ;;\nDELIMITER ;\n\n").ConfigureAwait(false);
                manifest.EventCount++;
            }

            await sql.WriteAsync("SET FOREIGN_KEY_CHECKS=1;\nSET UNIQUE_CHECKS=1;\n").ConfigureAwait(false);
            await sql.FlushAsync().ConfigureAwait(false);
            progress?.Report(new BackupProgress { Phase = "rows", Completed = tables.Count, Total = tables.Count, Detail = string.Empty });
            return manifest;
        }

        /// <summary>Makes an empty database of a checked name on the server the connection reaches.</summary>
        public static async Task CreateDatabaseAsync(MySqlConnection server, string name, CancellationToken cancellationToken)
        {
            // A name cannot travel as a parameter, so only a name that passes the check is ever put in the text.
            if (!SqlScript.IsSafeDatabaseName(name))
            {
                throw new ArgumentException("The database name is not one that can be used.", nameof(name));
            }
            using var command = new MySqlCommand("CREATE DATABASE " + SqlScript.QuoteName(name) + " CHARACTER SET utf8mb4", server);
            try
            {
                await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (MySqlException ex) when (IsPrivilegeError(ex))
            {
                throw new DatabasePrivilegeException("This account may not create a database.", ex);
            }
        }

        /// <summary>
        /// Runs a script statement by statement on the connection. A refused grant comes back as a
        /// <see cref="DatabasePrivilegeException"/>, so the caller can take another route.
        /// </summary>
        public static async Task ExecuteAsync(MySqlConnection connection, string script, IProgress<BackupProgress>? progress, CancellationToken cancellationToken)
        {
            List<string> statements = SqlScript.Split(script);
            // A routine body may set its own @variables, which the driver would otherwise take for missing parameters,
            // so the script runs on a copy of the connection that lets them through.
            var options = new MySqlConnectionStringBuilder(connection.ConnectionString) { AllowUserVariables = true };
            using MySqlConnection runner = connection.CloneWith(options.ConnectionString);
            await runner.OpenAsync(cancellationToken).ConfigureAwait(false);
            for (int i = 0; i < statements.Count; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (i % 50 == 0)
                {
                    progress?.Report(new BackupProgress { Phase = "restore", Completed = i, Total = statements.Count, Detail = string.Empty });
                }
                using var command = new MySqlCommand(statements[i], runner) { CommandTimeout = 0 };
                try
                {
                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (MySqlException ex) when (IsPrivilegeError(ex))
                {
                    throw new DatabasePrivilegeException("This account may not run part of the restore.", ex);
                }
            }
            progress?.Report(new BackupProgress { Phase = "restore", Completed = statements.Count, Total = statements.Count, Detail = string.Empty });
        }

        /// <summary>
        /// Whether anyone else has a session on the session's database. Where this account cannot see other
        /// accounts' sessions and sees none of its own, the answer is Unknown rather than None.
        /// </summary>
        public static OtherSessionFinding FindOtherSessions(MySqlConnection session)
        {
            try
            {
                long others;
                using (var command = new MySqlCommand(
                    "SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE DB = @db AND ID <> CONNECTION_ID() AND COMMAND <> 'Daemon'", session))
                {
                    command.Parameters.AddWithValue("@db", session.Database);
                    others = Convert.ToInt64(command.ExecuteScalar(), CultureInfo.InvariantCulture);
                }
                if (others > 0) return OtherSessionFinding.OthersConnected;

                using (var command = new MySqlCommand(
                    "SELECT COUNT(*) FROM information_schema.USER_PRIVILEGES WHERE PRIVILEGE_TYPE = @privilege", session))
                {
                    command.Parameters.AddWithValue("@privilege", "PROCESS");
                    bool seesAll = Convert.ToInt64(command.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                    return seesAll ? OtherSessionFinding.None : OtherSessionFinding.Unknown;
                }
            }
            catch (MySqlException)
            {
                return OtherSessionFinding.Unknown;
            }
        }

        private static bool IsPrivilegeError(MySqlException ex)
        {
            return PrivilegeErrors.Contains(ex.Number);
        }

        /// <summary>Writes a table's rows as grouped INSERTs and returns how many there were.</summary>
        private static async Task<long> WriteRowsAsync(MySqlConnection connection, TextWriter sql, string database, string table, CancellationToken cancellationToken)
        {
            // Generated columns are rebuilt by the server and refuse a value, so only the stored ones are written.
            var columns = new List<string>();
            using (var command = new MySqlCommand(
                "SELECT COLUMN_NAME, EXTRA FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = @db AND TABLE_NAME = @table ORDER BY ORDINAL_POSITION", connection))
            {
                command.Parameters.AddWithValue("@db", database);
                command.Parameters.AddWithValue("@table", table);
                using MySqlDataReader reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);
                while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    string extra = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                    if (extra.IndexOf("GENERATED", StringComparison.OrdinalIgnoreCase) < 0) columns.Add(SqlScript.QuoteName(reader.GetString(0)));
                }
            }
            if (columns.Count == 0) return 0;

            string list = string.Join(",", columns);
            string head = "INSERT INTO " + SqlScript.QuoteName(table) + " (" + list + ") VALUES\n";
            long rows = 0;
            var chunk = new StringBuilder();
            using (var command = new MySqlCommand("SELECT " + list + " FROM " + SqlScript.QuoteName(table), connection) { CommandTimeout = 0 })
            using (MySqlDataReader reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
            {
                while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    chunk.Append(chunk.Length == 0 ? head : ",\n").Append('(');
                    for (int c = 0; c < reader.FieldCount; c++)
                    {
                        if (c > 0) chunk.Append(',');
                        object value = reader.GetValue(c);
                        // An empty binary value has no hex digits to write, so it goes as an empty string.
                        chunk.Append(value is byte[] { Length: 0 } ? "''" : SqlScript.Literal(value));
                    }
                    chunk.Append(')');
                    rows++;
                    if (chunk.Length >= InsertChunk)
                    {
                        await sql.WriteAsync(chunk.Append(";\n").ToString()).ConfigureAwait(false);
                        chunk.Clear();
                    }
                }
            }
            if (chunk.Length > 0) await sql.WriteAsync(chunk.Append(";\n").ToString()).ConfigureAwait(false);
            return rows;
        }

        private static async Task<List<string>> NamesAsync(MySqlConnection connection, string query, string database, string? type, CancellationToken cancellationToken)
        {
            var names = new List<string>();
            using var command = new MySqlCommand(query, connection);
            command.Parameters.AddWithValue("@db", database);
            if (type != null) command.Parameters.AddWithValue("@type", type);
            using MySqlDataReader reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);
            while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
                names.Add(reader.GetString(0));
            }
            return names;
        }

        private static async Task<string?> ShowCreateAsync(MySqlConnection connection, string query, int column, CancellationToken cancellationToken)
        {
            using var command = new MySqlCommand(query, connection);
            using MySqlDataReader reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);
            if (!await reader.ReadAsync(cancellationToken).ConfigureAwait(false) || reader.FieldCount <= column || reader.IsDBNull(column)) return null;
            return reader.GetString(column);
        }

        /// <summary>A definition, or null where this account may not read it; the manifest then says the schema is incomplete.</summary>
        private static async Task<string?> ShowCreateOrNullAsync(MySqlConnection connection, string query, int column, BackupManifest manifest, CancellationToken cancellationToken)
        {
            string? create;
            try
            {
                create = await ShowCreateAsync(connection, query, column, cancellationToken).ConfigureAwait(false);
            }
            catch (MySqlException ex) when (IsPrivilegeError(ex))
            {
                create = null;
            }
            if (string.IsNullOrWhiteSpace(create))
            {
                manifest.SchemaIncomplete = true;
                return null;
            }
            return create;
        }

        /// <summary>Puts each view after the views its definition names, so every view is made after what it reads.</summary>
        private static List<(string name, string create)> OrderViews(List<(string name, string create)> views)
        {
            var ordered = new List<(string name, string create)>();
            var left = new List<(string name, string create)>(views);
            while (left.Count > 0)
            {
                int pick = left.FindIndex(view => !left.Exists(other => !string.Equals(other.name, view.name, StringComparison.Ordinal)
                    && view.create.IndexOf(SqlScript.QuoteName(other.name), StringComparison.OrdinalIgnoreCase) >= 0));
                // A loop of names (which the server would not allow) is written as listed rather than dropped.
                if (pick < 0) pick = 0;
                ordered.Add(left[pick]);
                left.RemoveAt(pick);
            }
            return ordered;
        }
    }
}
