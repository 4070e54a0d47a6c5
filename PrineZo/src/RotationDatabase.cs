/*
 * Ranks rotation suggestions for one team and service date. It reads roster, serving history,
 * blockouts and availability answers from MySQL and passes them to RotationRules.Rank. Suggest
 * opens the connection, makes sure the blockout table exists and resolves the team. It then builds
 * one dictionary of members keyed by person id, which ReadRoster, the history loop and FillNames
 * each add to or replace; its keys drive the id list for ReadBlocks. Each query helper uses the
 * connection Suggest opened, so it must run between that connect and the disconnect in the finally
 * block. SchemaAbsence reads MySQL error numbers from an exception chain and logs missing-table or
 * privilege errors as warnings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using MySqlConnector;

namespace PrineZo
{
    public sealed class RotationDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Single shared instance, created with the class and exposed through Instance.
        /// </summary>
        private static readonly RotationDatabase InstanceValue = new RotationDatabase();

        public static RotationDatabase Instance
        {
            get { return InstanceValue; }
        }

        /// <summary>
        /// Returns null when the teams check or the connection fails, or when any query throws;
        /// returns an empty list when no team id can be resolved.
        /// </summary>
        public List<RotationChoice> Suggest(int teamId, string builtInKey,
                                            DateTime date, string position)
        {
            // The deceased ids are read before this method connects and are only applied after
            // names are filled, so those people never reach the ranking.
            HashSet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
            if (!TeamsDatabase.Instance.Ensure() ||
                !ConnectToMySqlDatabase(ConnectionAuthorization))
                return null;
            try
            {
                // Runs before ReadBlocks so the blockout query has a table to read on first use.
                EnsureBlockouts();
                string builtIn = (builtInKey ?? string.Empty).Trim();
                // A positive teamId wins; otherwise the trimmed key is looked up. For example
                // teamId 0 and key " nursery " becomes "nursery" and goes to TeamIdFor.
                int resolvedTeam = teamId > 0 ? teamId : TeamIdFor(builtIn);
                if (resolvedTeam <= 0) return new List<RotationChoice>();

                Dictionary<int, RotationMember> roster =
                    new Dictionary<int, RotationMember>();
                ReadRoster(roster, resolvedTeam);
                List<RotationServe> history = new List<RotationServe>();
                ReadHistory(history, resolvedTeam, builtIn);
                // People who served but are not on the roster are added with OnRoster false, so
                // history-only servers can still be ranked.
                foreach (RotationServe row in history)
                {
                    if (!roster.ContainsKey(row.PersonId))
                        roster[row.PersonId] = new RotationMember
                        {
                            PersonId = row.PersonId,
                            OnRoster = false
                        };
                }
                // FillNames replaces every entry, so it must come after all members, including
                // history-only ones, are in the dictionary.
                FillNames(roster);
                // Removing after FillNames means ReadBlocks below queries only people still in the
                // dictionary.
                foreach (int id in deceased)
                    roster.Remove(id);

                List<int> selected = new List<int>();
                // Anyone with a history row on the same calendar day counts as already selected;
                // comparing .Date ignores the time part of both values.
                foreach (RotationServe row in history)
                {
                    if (row.Date.Date == date.Date) selected.Add(row.PersonId);
                }
                return RotationRules.Rank(roster.Values, history, selected,
                                          ReadBlocks(roster.Keys),
                                          ReadAnswers(resolvedTeam, date),
                                          date, position);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read rotation suggestions.", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        private void EnsureBlockouts()
        {
            using (MySqlCommand command = new MySqlCommand(@"
                CREATE TABLE IF NOT EXISTS team_blockouts (
                    blockout_id INT NOT NULL AUTO_INCREMENT,
                    person_id INT NOT NULL,
                    start_date DATE NOT NULL,
                    end_date DATE NOT NULL,
                    note VARCHAR(500) NULL,
                    created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    PRIMARY KEY (blockout_id),
                    KEY idx_team_blockouts_person (person_id, start_date, end_date)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;", MelronorConnection))
                TryEnsureTable(command);
        }

        /// <summary>
        /// Returns 0 for an empty key, no matching active team, or a NULL result; when several
        /// active teams share a key, the lowest team_id is used.
        /// </summary>
        private int TeamIdFor(string builtIn)
        {
            if (builtIn.Length == 0) return 0;
            using (MySqlCommand command = new MySqlCommand(
                "SELECT team_id FROM teams WHERE built_in_key = @key AND active <> 0 ORDER BY team_id LIMIT 1;",
                MelronorConnection))
            {
                command.Parameters.AddWithValue("@key", builtIn);
                object value = command.ExecuteScalar();
                return value == null || value is DBNull
                    ? 0
                    : Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Adds one member per person with OnRoster true; ids of zero or less are skipped, and if a
        /// person has several rows only the first one read is kept.
        /// </summary>
        private void ReadRoster(Dictionary<int, RotationMember> members,
                                int teamId)
        {
            using (MySqlCommand command = new MySqlCommand(
                @"SELECT person_id, IFNULL(post, '') AS post FROM team_members WHERE team_id = @id;",
                MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", teamId);
                using (MySqlDataReader reader = command.ExecuteReader())
                while (reader.Read())
                {
                    int personId = reader.GetInt32("person_id");
                    if (personId <= 0 || members.ContainsKey(personId)) continue;
                    members[personId] = new RotationMember
                    {
                        PersonId = personId,
                        Position = reader.IsDBNull(reader.GetOrdinal("post"))
                            ? string.Empty
                            : reader.GetString("post"),
                        OnRoster = true
                    };
                }
            }
        }

        /// <summary>
        /// The key picks the source table: "nursery" and "security" read their own tables for all
        /// teams, and nursery rows always get an empty position; any other key reads
        /// team_week_servers for this team only.
        /// </summary>
        private void ReadHistory(List<RotationServe> history, int teamId,
                                 string builtIn)
        {
            string sql;
            switch (builtIn)
            {
                case "nursery":
                    sql = "SELECT person_id, service_date, '' AS post FROM nursery_week_servers;";
                    break;
                case "security":
                    sql = "SELECT person_id, service_date, IFNULL(post, '') AS post FROM security_week_servers;";
                    break;
                default:
                    sql = "SELECT person_id, service_date, IFNULL(post, '') AS post FROM team_week_servers WHERE team_id = @id;";
                    break;
            }

            using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
            {
                // Only the default query contains @id, so the parameter is added only in that
                // case; the key comparison is exact and case-sensitive.
                if (builtIn != "nursery" && builtIn != "security")
                    command.Parameters.AddWithValue("@id", teamId);
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                while (reader.Read())
                {
                    int personId = reader.GetInt32("person_id");
                    // Rows with ids of zero or less are dropped; repeated serves for one person
                    // are all kept because history is a list.
                    if (personId <= 0) continue;
                    history.Add(new RotationServe
                    {
                        PersonId = personId,
                        Date = reader.GetDateTime("service_date"),
                        Position = reader.IsDBNull(reader.GetOrdinal("post"))
                            ? string.Empty
                            : reader.GetString("post")
                    });
                }
                }
            }
        }

        /// <summary>
        /// Fetches all names in one query with a parameter per id. The given name is the preferred
        /// name unless it is blank, then the first name, followed by the last name. For example
        /// preferred "", first " Ann ", last "Lee" gives "Ann Lee".
        /// </summary>
        private void FillNames(Dictionary<int, RotationMember> members)
        {
            if (members.Count == 0) return;
            using (MySqlCommand command = new MySqlCommand { Connection = MelronorConnection })
            {
                string inClause = IdList(command, "p", members.Keys);
                command.CommandText = "SELECT PersonId, FirstName, LastName, PreferredName FROM people WHERE PersonId IN (" + inClause + ");";
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    Dictionary<int, string> names = new Dictionary<int, string>();
                    while (reader.Read())
                    {
                        int personId = reader.GetInt32("PersonId");
                        string preferred = reader.IsDBNull(reader.GetOrdinal("PreferredName"))
                            ? string.Empty : reader.GetString("PreferredName");
                        string first = reader.IsDBNull(reader.GetOrdinal("FirstName"))
                            ? string.Empty : reader.GetString("FirstName");
                        string last = reader.IsDBNull(reader.GetOrdinal("LastName"))
                            ? string.Empty : reader.GetString("LastName");
                        string given = string.IsNullOrWhiteSpace(preferred) ? first : preferred;
                        names[personId] = (given.Trim() + " " + last.Trim()).Trim();
                    }

                    // Iterates a copy of the keys because each entry is replaced with a new member
                    // while looping; a person with no row or a blank name becomes, for example,
                    // "Person 42".
                    foreach (int personId in new List<int>(members.Keys))
                    {
                        RotationMember member = members[personId];
                        string name;
                        names.TryGetValue(personId, out name);
                        members[personId] = new RotationMember
                        {
                            PersonId = personId,
                            Name = string.IsNullOrWhiteSpace(name)
                                ? "Person " + personId.ToString(CultureInfo.InvariantCulture)
                                : name.Trim(),
                            Position = member.Position,
                            OnRoster = member.OnRoster
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list without querying when there are no ids; otherwise every blockout
        /// range for those people, with no date filter, so the ranking decides which ranges matter.
        /// </summary>
        private List<RotationBlock> ReadBlocks(ICollection<int> personIds)
        {
            List<RotationBlock> blocks = new List<RotationBlock>();
            if (personIds.Count == 0) return blocks;
            using (MySqlCommand command = new MySqlCommand { Connection = MelronorConnection })
            {
                string inClause = IdList(command, "b", personIds);
                command.CommandText = @"
                SELECT person_id, start_date, end_date
                FROM team_blockouts
                WHERE person_id IN (" + inClause + ");";
                using (MySqlDataReader reader = command.ExecuteReader())
                while (reader.Read())
                {
                    blocks.Add(new RotationBlock
                    {
                        PersonId = reader.GetInt32("person_id"),
                        Start = reader.GetDateTime("start_date"),
                        End = reader.GetDateTime("end_date")
                    });
                }
            }
            return blocks;
        }

        /// <summary>
        /// Reads every answer for the team's availability requests and keeps only those whose
        /// stored service_dates list, parsed by TeamNotifyGroups.ParseStoredDates, contains the
        /// calendar day of date; each kept answer is stamped with date.Date.
        /// </summary>
        private List<RotationAnswer> ReadAnswers(int teamId, DateTime date)
        {
            List<RotationAnswer> answers = new List<RotationAnswer>();
            using (MySqlCommand command = new MySqlCommand(@"
                SELECT a.person_id, a.answer, r.service_dates
                FROM team_availability_responses a
                INNER JOIN team_availability_requests r ON r.request_id = a.request_id
                WHERE r.team_id = @id;", MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", teamId);
                using (MySqlDataReader reader = command.ExecuteReader())
                while (reader.Read())
                {
                    string stored = reader.IsDBNull(reader.GetOrdinal("service_dates"))
                        ? string.Empty
                        : reader.GetString("service_dates");
                    if (!TeamNotifyGroups.ParseStoredDates(stored).Contains(date.Date)) continue;
                    answers.Add(new RotationAnswer
                    {
                        PersonId = reader.GetInt32("person_id"),
                        Date = date.Date,
                        Answer = reader.IsDBNull(reader.GetOrdinal("answer"))
                            ? string.Empty
                            : reader.GetString("answer")
                    });
                }
            }
            return answers;
        }

        private static string IdList(MySqlCommand cmd, string prefix, ICollection<int> ids)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (int id in ids)
            {
                if (i > 0) sb.Append(',');
                string name = "@" + prefix + i.ToString(CultureInfo.InvariantCulture);
                sb.Append(name);
                cmd.Parameters.AddWithValue(name, id);
                i++;
            }
            return sb.ToString();
        }
    }

    public static class SchemaAbsence
    {
        private const int ErrNoSuchTable = 1146;
        private const int ErrAccessDenied = 1044;
        private const int ErrTableAccessDenied = 1142;
        private const int ErrSpecificAccessDenied = 1227;

        /// <summary>
        /// True only when the first MySQL error number in the chain equals ErrNoSuchTable.
        /// </summary>
        public static bool IsMissingTable(Exception ex)
        {
            return MysqlNumber(ex) == ErrNoSuchTable;
        }

        /// <summary>
        /// True when that number matches any of the three access-denied constants.
        /// </summary>
        public static bool IsPrivilegeDenied(Exception ex)
        {
            int number = MysqlNumber(ex);
            return number == ErrAccessDenied || number == ErrTableAccessDenied ||
                   number == ErrSpecificAccessDenied;
        }

        // Logs and says no more, so one missing table does not become an
        // exception email LorleVel cannot do anything about.
        public static bool NoteMissing(Exception ex, string message = null)
        {
            // Returning false tells the caller the error is not a missing table and is still
            // theirs to handle; true means it has been logged as a warning.
            if (!IsMissingTable(ex)) return false;
            string table = TableName(ex);
            SimpleFileLogger.WriteWarning(string.IsNullOrWhiteSpace(message)
                ? "Table " + table + " is not on this church database, so that feature " +
                  "is not set up. LorleVel did not email this."
                : message, ex);
            return true;
        }

        public static bool NoteCreateDenied(Exception ex, string message = null)
        {
            // Same contract as NoteMissing, for privilege errors; the default text includes the
            // MySQL number found in the chain.
            if (!IsPrivilegeDenied(ex)) return false;
            SimpleFileLogger.WriteWarning(string.IsNullOrWhiteSpace(message)
                ? "This database user cannot create tables (MySQL error " +
                  MysqlNumber(ex).ToString(CultureInfo.InvariantCulture) +
                  "). Grant CREATE, ALTER, and INDEX on the church database to the app " +
                  "user, then sign in again. Until then, a feature that needs a new " +
                  "table stays off. LorleVel left the missing tables alone and did not " +
                  "email this."
                : message, ex);
            return true;
        }

        /// <summary>
        /// Looks for "Table '" in each message along the inner-exception chain and takes the text
        /// up to the next quote, dropping a schema prefix. For example "Table
        /// 'church.team_blockouts' doesn't exist" gives "team_blockouts". Returns "unknown" when no
        /// message has a usable name.
        /// </summary>
        public static string TableName(Exception ex)
        {
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                string text = current.Message ?? string.Empty;
                int start = text.IndexOf("Table '", StringComparison.OrdinalIgnoreCase);
                if (start < 0) continue;
                int name = start + "Table '".Length;
                int end = text.IndexOf('\'', name);
                // Skips messages with an empty quoted name or no closing quote and tries the next
                // inner exception.
                if (end <= name) continue;
                string table = text.Substring(name, end - name);
                int dot = table.LastIndexOf('.');
                if (dot >= 0 && dot < table.Length - 1) table = table.Substring(dot + 1);
                return table.Length == 0 ? "unknown" : table;
            }
            return "unknown";
        }

        /// <summary>
        /// Returns the number of the first MySqlException in the chain, or 0 when there is none,
        /// which matches none of the constants above.
        /// </summary>
        private static int MysqlNumber(Exception ex)
        {
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                MySqlConnector.MySqlException mysql = current as MySqlConnector.MySqlException;
                if (mysql != null) return mysql.Number;
            }
            return 0;
        }
    }
}
