/*
 * Builds GRANT statements for one website account from a JSON catalog embedded in the assembly,
 * and reads existing GRANT lines to find what that account still lacks. Statements and Text load
 * the catalog. StatementsFromCatalog then checks the database, user and host against fixed
 * patterns before writing one GRANT per valid table, one database-level GRANT and a closing FLUSH
 * PRIVILEGES. Gaps loads the same catalog, sorts the GRANT lines into global, database and table
 * privileges with ParseGrants, and tests each needed privilege with Covers. The catalog is re-read
 * on every call, and a missing or unreadable one gives no statements and no gaps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PrineZo
{
    // Grants for one website login: only on its own database, and only on
    // the tables the embedded catalog lists.
    public static class WebsiteGrantSql
    {
        /// <summary>
        /// Manifest name the catalog is read from; Load returns null when the assembly has no such
        /// resource.
        /// </summary>
        public const string ResourceName = "PrineZo.website-grants.json";

        /// <summary>
        /// Also applied to the database name, so a database with hyphens, dots or spaces gets no
        /// statements.
        /// </summary>
        private static readonly Regex TableName = new Regex(
            "^[A-Za-z0-9_]+$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // MariaDB and MySQL user names are plain identifiers; this keeps the
        // command from going anywhere odd if an answer arrives garbled.
        private static readonly Regex UserName = new Regex(
            "^[A-Za-z0-9_]+$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Allows the % wildcard, dots and hyphens but not colons or spaces, so IPv6 literals fail.
        /// </summary>
        private static readonly Regex HostName = new Regex(
            "^[A-Za-z0-9_.%-]+$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Accepts words separated by single spaces and lists joined by ", ", such as "SELECT,
        /// INSERT" or "ALL PRIVILEGES". "SELECT,INSERT" and anything with brackets or backticks
        /// fail, and that catalog entry is skipped.
        /// </summary>
        private static readonly Regex PrivilegeList = new Regex(
            "^[A-Za-z]+(?: [A-Za-z]+)*(?:, [A-Za-z]+(?: [A-Za-z]+)*)*$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Lets catalog keys such as "Website" or "tables" match regardless of case.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        /// <summary>
        /// Statements joined by "\n", or empty when none could be built.
        /// </summary>
        public static string Text(string database, string user, string host)
        {
            IReadOnlyList<string> statements = Statements(database, user, host);
            return statements.Count == 0 ? string.Empty : string.Join("\n", statements);
        }

        // Builds the statements from the given catalog text rather than the embedded one.
        public static string TextFromJson(string json, string database, string user, string host)
        {
            // Same rules as Text; blank or invalid json yields an empty string.
            IReadOnlyList<string> statements = StatementsFromCatalog(Parse(json), database, user, host);
            return statements.Count == 0 ? string.Empty : string.Join("\n", statements);
        }

        public static IReadOnlyList<string> Statements(string database, string user, string host)
        {
            return StatementsFromCatalog(Load(), database, user, host);
        }

        /// <summary>
        /// Each half must be 1 to 64 characters after trimming and match its pattern. The values
        /// are not returned trimmed, so callers trim them before use.
        /// </summary>
        public static bool IsSafeAccount(string user, string host)
        {
            return IsSafe(user, UserName) && IsSafe(host, HostName);
        }

        // Shortfalls read from GRANT lines, e.g. ["websites UPDATE"].
        public static IReadOnlyList<string> Gaps(
            IEnumerable<string> grantLines,
            string database,
            IEnumerable<string> existingTables)
        {
            // Only tables named in existingTables, with case ignored, are checked, so a null list
            // checks database privileges only. A catalog row "members" needing SELECT has no gap
            // when a line grants SELECT on `db`.*, since database-wide grants cover every table.
            CatalogFile catalog = Load();
            // No catalog gives an empty gap list, the same result as a fully granted account.
            if (catalog?.Website?.Tables == null)
            {
                return Array.Empty<string>();
            }

            ParsedGrants parsed = ParseGrants(grantLines, database);
            HashSet<string> existing = new HashSet<string>(
                existingTables ?? Array.Empty<string>(),
                StringComparer.OrdinalIgnoreCase);
            List<string> gaps = new List<string>();

            foreach (TableRow row in catalog.Website.Tables)
            {
                string table = (row.Table ?? string.Empty).Trim();
                if (!TableName.IsMatch(table) || !existing.Contains(table))
                {
                    continue;
                }
                // Needed privileges arrive uppercased and without GRANT OPTION; a catalog "ALL" is
                // met only by an ALL grant.
                foreach (string need in SplitPrivileges(row.Privileges))
                {
                    if (!Covers(PrivilegesFor(parsed, table), need))
                    {
                        gaps.Add(table + " " + need);
                    }
                }
            }

            // Database-level needs are covered only by global or database-wide grants, never by
            // table grants; each missing one is listed as "database" plus the privilege.
            foreach (string need in SplitPrivileges(catalog.Website.Database))
            {
                if (!Covers(parsed.Global.Concat(parsed.Database), need))
                {
                    gaps.Add("database " + need);
                }
            }

            return gaps;
        }

        /// <summary>
        /// True if any line carries WITH GRANT OPTION or lists GRANT OPTION as a privilege, on any
        /// database or table; a null list is false.
        /// </summary>
        public static bool HasGrantOption(IEnumerable<string> lines)
        {
            if (lines == null)
            {
                return false;
            }
            foreach (string line in lines)
            {
                string text = line ?? string.Empty;
                if (text.Contains("WITH GRANT OPTION", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (PrivilegeTokens(text).Any(token =>
                    token.Equals("GRANT OPTION", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        private static IReadOnlyList<string> StatementsFromCatalog(
            CatalogFile catalog,
            string database,
            string user,
            string host)
        {
            // The database name goes through the table pattern, and any failed check gives no
            // statements at all.
            if (!IsSafe(database, TableName) || !IsSafe(user, UserName) || !IsSafe(host, HostName))
            {
                return Array.Empty<string>();
            }
            database = database.Trim();
            user = user.Trim();
            host = host.Trim();
            if (catalog?.Website?.Tables == null)
            {
                return Array.Empty<string>();
            }

            // The patterns keep quotes and backticks out of every part, so the quoted account and
            // identifiers stay intact.
            string account = "'" + user + "'@'" + host + "'";
            List<string> statements = new List<string>();
            foreach (TableRow row in catalog.Website.Tables)
            {
                string table = (row.Table ?? string.Empty).Trim();
                string privileges = (row.Privileges ?? string.Empty).Trim();
                // Rows with a bad name or privilege list are skipped without notice.
                if (!TableName.IsMatch(table) || !PrivilegeList.IsMatch(privileges))
                {
                    continue;
                }
                statements.Add(
                    "GRANT " + privileges
                    + " ON `" + database + "`.`" + table + "` TO " + account + ";");
            }

            string sitePrivileges = (catalog.Website.Database ?? string.Empty).Trim();
            if (PrivilegeList.IsMatch(sitePrivileges))
            {
                // In database-level grants "_" is a wildcard in MySQL and MariaDB, so it is
                // escaped: church_site becomes `church\_site`.*; ParseGrants undoes this when
                // reading grants back. Table-level names are not escaped.
                statements.Add(
                    "GRANT " + sitePrivileges
                    + " ON `" + database.Replace("_", "\\_") + "`.* TO " + account + ";");
            }

            // FLUSH PRIVILEGES is added only when at least one GRANT was written.
            if (statements.Count == 0)
            {
                return Array.Empty<string>();
            }
            statements.Add("FLUSH PRIVILEGES;");
            return statements;
        }

        private static CatalogFile Load()
        {
            // The resource is opened and parsed on every call.
            using (Stream stream = typeof(WebsiteGrantSql).Assembly.GetManifestResourceStream(ResourceName))
            {
                if (stream == null)
                {
                    return null;
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    return Parse(reader.ReadToEnd());
                }
            }
        }

        private static CatalogFile Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                // Blank text or invalid JSON gives null, which every caller treats as an empty
                // catalog.
                return JsonSerializer.Deserialize<CatalogFile>(json, JsonOptions);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static bool IsSafe(string value, Regex pattern)
        {
            string text = (value ?? string.Empty).Trim();
            return text.Length > 0 && text.Length <= 64 && pattern.IsMatch(text);
        }

        // The privilege tokens a GRANT line lists; none for ALL PRIVILEGES.
        private static IEnumerable<string> PrivilegeTokens(string grantLine)
        {
            // The lazy capture stops at the first " ON ", so "GRANT SELECT, GRANT OPTION ON `db`.*
            // TO x" yields SELECT and GRANT OPTION as written.
            Match match = Regex.Match(
                grantLine,
                @"^GRANT\s+(.+?)\s+ON\s+",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (!match.Success)
            {
                yield break;
            }
            string list = match.Groups[1].Value;
            // ALL lines yield nothing, so a grant option on them is found only through the WITH
            // GRANT OPTION test.
            if (list.Contains("ALL PRIVILEGES", StringComparison.OrdinalIgnoreCase)
                || list.Trim().Equals("ALL", StringComparison.OrdinalIgnoreCase))
            {
                yield break;
            }
            foreach (string part in list.Split(','))
            {
                string token = part.Trim();
                if (token.Length > 0)
                {
                    yield return token;
                }
            }
        }

        // Privileges read from GRANT lines, by what they apply to: the whole
        // server, the database, or a single table.
        private sealed class ParsedGrants
        {
            public List<string> Global { get; } = new List<string>();
            public List<string> Database { get; } = new List<string>();
            /// <summary>
            /// Keys ignore case, and tokens from several lines for the same table add up.
            /// </summary>
            public Dictionary<string, List<string>> Tables { get; } =
                new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        }

        // Column-level grants are skipped.
        private static ParsedGrants ParseGrants(IEnumerable<string> lines, string database)
        {
            // A null list gives three empty groups, so every catalog need shows as a gap.
            ParsedGrants parsed = new ParsedGrants();
            if (lines == null)
            {
                return parsed;
            }

            string wanted = (database ?? string.Empty).Trim();
            foreach (string raw in lines)
            {
                string line = raw ?? string.Empty;
                // The target after ON must contain no spaces; lines in another form, such as a
                // role granted with no ON, are ignored.
                Match m = Regex.Match(
                    line,
                    @"^GRANT\s+(.+?)\s+ON\s+(\S+)\s+TO\s+",
                    RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                if (!m.Success)
                {
                    continue;
                }
                // A bracket means a column list, and the whole line is skipped, including any
                // table-level privileges on it.
                if (m.Groups[1].Value.Contains('('))
                {
                    continue;
                }

                // Backticks are dropped, so `db`.`websites` becomes db.websites.
                string on = m.Groups[2].Value.Replace("`", string.Empty);
                List<string> tokens = SplitPrivileges(m.Groups[1].Value).ToList();
                if (on.Equals("*.*", StringComparison.OrdinalIgnoreCase))
                {
                    parsed.Global.AddRange(tokens);
                    continue;
                }
                // The split is at the first dot; a target with no dot, or a dot at either end, is
                // ignored.
                int dot = on.IndexOf('.');
                if (dot <= 0 || dot >= on.Length - 1)
                {
                    continue;
                }
                // Undoes the underscore escaping of database-level grants, so `church\_site`.*
                // matches church_site.
                string target = on.Substring(0, dot).Replace("\\_", "_");
                string name = on.Substring(dot + 1);
                // A blank database keeps grants on every database; a "*" database is always kept.
                if (wanted.Length > 0
                    && !target.Equals("*", StringComparison.OrdinalIgnoreCase)
                    && !target.Equals(wanted, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // A "*" table name means the grant covers the whole database.
                if (name.Equals("*", StringComparison.OrdinalIgnoreCase))
                {
                    parsed.Database.AddRange(tokens);
                }
                else
                {
                    if (!parsed.Tables.TryGetValue(name, out List<string> list))
                    {
                        list = new List<string>();
                        parsed.Tables[name] = list;
                    }
                    list.AddRange(tokens);
                }
            }

            return parsed;
        }

        private static IEnumerable<string> PrivilegesFor(ParsedGrants parsed, string table)
        {
            // Yields everything that can cover a table: global grants, then database-wide grants,
            // then that table's own.
            foreach (string token in parsed.Global)
            {
                yield return token;
            }
            foreach (string token in parsed.Database)
            {
                yield return token;
            }
            if (parsed.Tables.TryGetValue(table, out List<string> local))
            {
                foreach (string token in local)
                {
                    yield return token;
                }
            }
        }

        private static IEnumerable<string> SplitPrivileges(string privileges)
        {
            // "ALL", or any text containing ALL PRIVILEGES, becomes one token; otherwise "select,
            // Update , GRANT OPTION" gives SELECT and UPDATE.
            string text = (privileges ?? string.Empty).Trim();
            if (text.Equals("ALL", StringComparison.OrdinalIgnoreCase)
                || text.Contains("ALL PRIVILEGES", StringComparison.OrdinalIgnoreCase))
            {
                yield return "ALL PRIVILEGES";
                yield break;
            }
            foreach (string part in text.Split(','))
            {
                string token = part.Trim().ToUpperInvariant();
                if (token.Length > 0 && !token.Equals("GRANT OPTION", StringComparison.Ordinal))
                {
                    yield return token;
                }
            }
        }

        private static bool Covers(IEnumerable<string> have, string need)
        {
            foreach (string token in have)
            {
                // ALL covers any need; otherwise only an exact name match counts, so UPDATE does
                // not imply SELECT.
                if (token.Equals("ALL PRIVILEGES", StringComparison.OrdinalIgnoreCase)
                    || token.Equals("ALL", StringComparison.OrdinalIgnoreCase)
                    || token.Equals(need, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Expected shape: a "website" object holding a "database" privilege list and a "tables"
        /// array of objects with "table" and "privileges".
        /// </summary>
        private sealed class CatalogFile
        {
            public WebsiteSide Website { get; set; }
        }

        private sealed class WebsiteSide
        {
            public string Database { get; set; }
            public List<TableRow> Tables { get; set; }
        }

        private sealed class TableRow
        {
            public string Table { get; set; }
            public string Privileges { get; set; }
        }
    }
}
