/*
 * Caches, per database target, which tables, columns, indexes and media library setup are already
 * known to exist, and splits SQL text into statements. NoteConnectionString turns a connection
 * string into a server:port/database target and clears the cache whenever that target changes.
 * Until a target is set, Remember calls are ignored and Has checks return false. All cache state
 * is static and guarded by one lock. SchemaStatements splits on semicolons outside quotes and
 * pulls the table name from a lone CREATE TABLE IF NOT EXISTS statement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MySqlConnector;

namespace PrineZo
{
    public static class SchemaMemory
    {
        private static readonly object Gate = new object();
        /// <summary>
        /// An empty target means no database is known yet, and every cached fact counts as absent.
        /// </summary>
        private static string _target = string.Empty;
        private static readonly HashSet<string> _tables =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Column and index entries are stored as "table.name" keys and, like tables, compared
        /// case-insensitively.
        /// </summary>
        private static readonly HashSet<string> _columns =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _indexes =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static bool _mediaLibraryReady;

        /// <summary>
        /// A connection string that cannot be parsed leaves the cache and target unchanged.
        /// </summary>
        public static void NoteConnectionString(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString)) return;
            string target;
            try
            {
                MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(
                    PrineZoDatabase.PrepareConnectionString(connectionString));
                // For example server "db1", port 3306 and database "church" give the target
                // "db1:3306/church".
                target = builder.Server + ":" +
                         builder.Port.ToString(CultureInfo.InvariantCulture) + "/" +
                         builder.Database;
            }
            catch (Exception)
            {
                return;
            }

            lock (Gate)
            {
                // The same target, compared case-insensitively, keeps what is cached, so
                // reconnecting to one database does not clear it.
                if (string.Equals(_target, target, StringComparison.OrdinalIgnoreCase)) return;
                ClearUnlocked();
                _target = target;
            }
        }

        public static bool HasTable(string tableName)
        {
            if (string.IsNullOrEmpty(tableName)) return false;
            lock (Gate)
            {
                return _target.Length > 0 && _tables.Contains(tableName);
            }
        }

        public static void RememberTable(string tableName)
        {
            if (string.IsNullOrEmpty(tableName)) return;
            lock (Gate)
            {
                if (_target.Length == 0) return;
                _tables.Add(tableName);
            }
        }

        public static bool HasColumn(string tableName, string columnName)
        {
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(columnName)) return false;
            lock (Gate)
            {
                return _target.Length > 0 && _columns.Contains(Key(tableName, columnName));
            }
        }

        public static void RememberColumn(string tableName, string columnName)
        {
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(columnName)) return;
            lock (Gate)
            {
                if (_target.Length == 0) return;
                _columns.Add(Key(tableName, columnName));
            }
        }

        public static bool HasIndex(string tableName, string indexName)
        {
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(indexName)) return false;
            lock (Gate)
            {
                return _target.Length > 0 && _indexes.Contains(Key(tableName, indexName));
            }
        }

        public static void RememberIndex(string tableName, string indexName)
        {
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(indexName)) return;
            lock (Gate)
            {
                if (_target.Length == 0) return;
                _indexes.Add(Key(tableName, indexName));
            }
        }

        public static bool MediaLibraryReady
        {
            get
            {
                lock (Gate) { return _target.Length > 0 && _mediaLibraryReady; }
            }
        }

        public static void RememberMediaLibrary()
        {
            lock (Gate)
            {
                if (_target.Length == 0) return;
                _mediaLibraryReady = true;
            }
        }

        /// <summary>
        /// Clears everything and unsets the target, so nothing is remembered until
        /// NoteConnectionString runs again.
        /// </summary>
        public static void Forget()
        {
            lock (Gate)
            {
                ClearUnlocked();
                _target = string.Empty;
            }
        }

        /// <summary>
        /// Callers must already hold Gate; it touches the sets and flag without locking.
        /// </summary>
        private static void ClearUnlocked()
        {
            _tables.Clear();
            _columns.Clear();
            _indexes.Clear();
            _mediaLibraryReady = false;
        }

        /// <summary>
        /// For example "people" and "PersonId" give "people.PersonId".
        /// </summary>
        private static string Key(string tableName, string name)
        {
            return tableName + "." + name;
        }
    }

    public static class SchemaStatements
    {
        /// <summary>
        /// Captures the table name after CREATE TABLE IF NOT EXISTS, with or without backticks; a
        /// plain CREATE TABLE without IF NOT EXISTS does not match.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex
            CreateTableNameExpression = new System.Text.RegularExpressions.Regex(
                @"\bCREATE\s+TABLE\s+IF\s+NOT\s+EXISTS\s+`?(?<name>[A-Za-z_][A-Za-z0-9_]*)`?",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                System.Text.RegularExpressions.RegexOptions.Compiled |
                System.Text.RegularExpressions.RegexOptions.CultureInvariant);

        /// <summary>
        /// Requires an ASCII letter or underscore first, then only letters, digits or underscores:
        /// "team_blockouts" passes, "2fa" and "team-x" fail.
        /// </summary>
        public static bool IsIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool letter = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_';
                bool digit = c >= '0' && c <= '9';
                if (i == 0 && !letter) return false;
                if (!letter && !digit) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null unless the text holds exactly one statement that matches the pattern with a
        /// valid identifier as the name.
        /// </summary>
        public static string CreateTableName(string sql)
        {
            string statement = OneStatement(sql);
            if (statement == null) return null;
            System.Text.RegularExpressions.Match match =
                CreateTableNameExpression.Match(statement);
            if (!match.Success) return null;
            string name = match.Groups["name"].Value;
            return IsIdentifier(name) ? name : null;
        }

        /// <summary>
        /// A trailing semicolon is fine, because Split drops empty pieces: "SELECT 1;" yields one
        /// statement, while "SELECT 1; SELECT 2" yields null.
        /// </summary>
        public static string OneStatement(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql)) return null;
            List<string> parts = Split(sql);
            if (parts.Count != 1) return null;
            string statement = parts[0].Trim();
            return statement.Length == 0 ? null : statement;
        }

        /// <summary>
        /// Splits on semicolons only outside single, double or backtick quotes and drops pieces
        /// that are only whitespace; the statements it keeps are not trimmed. For example "INSERT
        /// INTO t VALUES ('a;b'); SELECT 1" gives two statements.
        /// </summary>
        public static List<string> Split(string sql)
        {
            List<string> statements = new List<string>();
            if (sql == null) return statements;
            System.Text.StringBuilder current = new System.Text.StringBuilder();
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    current.Append(c);
                    if (c == quote)
                    {
                        // A doubled quote character inside a quoted run is kept as part of it, so
                        // 'it''s' stays one string instead of closing early.
                        if (i + 1 < sql.Length && sql[i + 1] == quote)
                        {
                            current.Append(sql[i + 1]);
                            i++;
                        }
                        else quote = '\0';
                    }
                    continue;
                }
                if (c == '\'' || c == '"' || c == '`')
                {
                    quote = c;
                    current.Append(c);
                    continue;
                }
                if (c == ';')
                {
                    if (current.ToString().Trim().Length > 0)
                        statements.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            // Text after the last semicolon is still a statement when it is not blank.
            if (current.ToString().Trim().Length > 0)
                statements.Add(current.ToString());
            return statements;
        }
    }
}
