/*
 * Stores leaders' unavailable date ranges in a MySQL table and answers availability checks. Each
 * operation that reaches the database first calls EnsureSchema, either directly or through Query,
 * so the team_blockouts table exists. It then opens the connection, runs one parameterized command
 * and disconnects in a finally block. All reads go through the private Query helper, which maps
 * rows to BlockoutSpan objects and returns whatever it read even when the read fails. IsBlocked
 * reuses Covering with a single person and day and leaves the per-day decision to
 * BlockoutRules.PersonBlocked. Failures are logged and reach callers as false or as an empty list.
 */
using MySqlConnector;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// Persists each leader's unavailable dates. A blockout is one period during which
    /// that leader is unavailable; <see cref="IsBlocked"/> reports whether a date falls
    /// inside one of them.
    /// </summary>
    public sealed class BlockoutDatabase : PrineZoDatabase
    {
        /// <summary>
        /// The shared instance for this process.
        /// </summary>
        public static BlockoutDatabase Instance
        {
            get
            {
                // The single instance is created by the static field initializer at the end of the
                // class, so every caller shares one object.
                return InstanceValue;
            }
        }

        /// <summary>
        /// Ensures the blockout table exists. Safe to call repeatedly.
        /// </summary>
        public void EnsureSchema()
        {
            // If no connection opens, nothing is created and the method returns quietly; the
            // calling method then makes its own connect attempt.
            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return;
            }

            try
            {
                // CREATE TABLE IF NOT EXISTS makes repeated calls harmless. The composite key on
                // person, start and end matches the person_id and date filters used by
                // ListForPerson and Covering.
                using (MySqlCommand sqlCommand = new MySqlCommand(@"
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
                {
                    TryEnsureTable(sqlCommand);
                }
            }
            catch (System.Exception sqlException)
            {
                SimpleFileLogger.LogError("Could not create team_blockouts.", sqlException);
            }
            finally
            {
                // The disconnect runs even when creation throws, so callers such as Save can open
                // their own connection right after this returns.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Lists one leader's blockouts.
        /// </summary>
        public List<BlockoutSpan> ListForPerson(int personId)
        {
            // Non-positive ids never reach the database; the caller gets the same empty list as
            // for a person with no blockouts.
            if (personId <= 0)
            {
                return new List<BlockoutSpan>();
            }

            // Ordering by start, then end, then id keeps the output chronological and stable when
            // two spans share the same dates.
            return Query("SELECT blockout_id, person_id, start_date, end_date, note FROM team_blockouts WHERE person_id = @person ORDER BY start_date, end_date, blockout_id",
                cmd => cmd.Parameters.AddWithValue("@person", personId));
        }

        /// <summary>
        /// Every blockout touching any of the given people and any of the given dates,
        /// read in a single query.
        /// </summary>
        public List<BlockoutSpan> Covering(IEnumerable<int> people, IEnumerable<System.DateTime> dates)
        {
            // Nulls become empty sequences, non-positive ids are dropped and duplicates removed,
            // so each person gets exactly one placeholder below.
            List<int> ids = (people ?? Enumerable.Empty<int>()).Where(id => id > 0).Distinct().ToList();
            // Times are stripped, so two values with different times on the same day count as one
            // day when compared against the DATE columns.
            List<System.DateTime> days = (dates ?? Enumerable.Empty<System.DateTime>()).Select(day => day.Date).Distinct().ToList();

            // An empty id or day list returns before any SQL is built, which also keeps the IN
            // list from ever being empty.
            if (ids.Count == 0 || days.Count == 0)
            {
                return new List<BlockoutSpan>();
            }

            // One numbered placeholder per id keeps the list parameterized; three ids give "IN
            // (@p0, @p1, @p2)".
            List<string> names = new List<string>();
            for (int index = 0; index < ids.Count; index++)
            {
                names.Add("@p" + index.ToString(CultureInfo.InvariantCulture));
            }

            // A span matches when it overlaps the whole range from the earliest to the latest
            // requested day. With days 3 and 10, a span from 5 to 6 passes (5 <= 10 and 6 >= 3),
            // so spans in gaps between requested days come back as well.
            string sql = "SELECT blockout_id, person_id, start_date, end_date, note FROM team_blockouts WHERE person_id IN (" +
                string.Join(", ", names) + ") AND start_date <= @maxDay AND end_date >= @minDay";

            return Query(sql, cmd =>
            {
                for (int index = 0; index < ids.Count; index++)
                {
                    // names and ids share the same index, which pairs each placeholder with its
                    // id.
                    cmd.Parameters.AddWithValue(names[index], ids[index]);
                }

                cmd.Parameters.AddWithValue("@minDay", days.Min());
                cmd.Parameters.AddWithValue("@maxDay", days.Max());
            });
        }

        /// <summary>
        /// Whether a leader is unavailable on a date.
        /// </summary>
        public bool IsBlocked(int personId, System.DateTime day)
        {
            // Covering supplies the spans that overlap this one day, and
            // BlockoutRules.PersonBlocked makes the decision from them.
            return BlockoutRules.PersonBlocked(personId, day, Covering(new[] { personId }, new[] { day }));
        }

        /// <summary>
        /// Adds a blockout.
        /// </summary>
        public bool Save(int personId, System.DateTime start, System.DateTime end, string note)
        {
            // TryRange must accept the pair; the values it outputs, not the raw arguments, are
            // what get stored.
            if (personId <= 0 || BlockoutRules.TryRange(start, end, out System.DateTime safeStart, out System.DateTime safeEnd) == false)
            {
                return false;
            }

            // EnsureSchema runs its own connect and disconnect cycle, so it is called before this
            // method opens its connection rather than inside it.
            EnsureSchema();

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return false;
            }

            try
            {
                using (MySqlCommand sqlCommand = new MySqlCommand(@"
                    INSERT INTO team_blockouts (person_id, start_date, end_date, note)
                    VALUES (@person, @start, @end, @note);", MelronorConnection))
                {
                    sqlCommand.Parameters.AddWithValue("@person", personId);
                    sqlCommand.Parameters.AddWithValue("@start", safeStart);
                    sqlCommand.Parameters.AddWithValue("@end", safeEnd);
                    // The note passes through BlockoutRules.ClipNote before it is written to the
                    // VARCHAR(500) column.
                    sqlCommand.Parameters.AddWithValue("@note", BlockoutRules.ClipNote(note));
                    // True only when the insert reports a written row; any exception is logged
                    // below and yields false.
                    return sqlCommand.ExecuteNonQuery() > 0;
                }
            }
            catch (System.Exception sqlException)
            {
                SimpleFileLogger.LogError("Could not save an unavailable date.", sqlException);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Removes one leader's blockout.
        /// </summary>
        public bool Remove(int blockoutId)
        {
            // Removal is by blockout id alone and does not check which person owns the span.
            if (blockoutId <= 0)
            {
                return false;
            }

            EnsureSchema();

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return false;
            }

            try
            {
                using (MySqlCommand sqlCommand = new MySqlCommand("DELETE FROM team_blockouts WHERE blockout_id = @id;", MelronorConnection))
                {
                    sqlCommand.Parameters.AddWithValue("@id", blockoutId);
                    // False when no row had that id, so a second removal of the same id reports
                    // false.
                    return sqlCommand.ExecuteNonQuery() > 0;
                }
            }
            catch (System.Exception sqlException)
            {
                SimpleFileLogger.LogError("Could not remove an unavailable date.", sqlException);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Shared reader for the list methods: it ensures the schema, connects, lets bind add
        /// parameters matching the names in sql, and maps each row to a BlockoutSpan.
        /// </summary>
        private List<BlockoutSpan> Query(string sql, System.Action<MySqlCommand> bind)
        {
            List<BlockoutSpan> rows = new List<BlockoutSpan>();
            EnsureSchema();

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
            {
                return rows;
            }

            try
            {
                using (MySqlCommand sqlCommand = new MySqlCommand(sql, MelronorConnection))
                {
                    // bind must add every parameter the SQL text names before the command
                    // executes.
                    bind(sqlCommand);

                    using (MySqlDataReader reader = sqlCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A NULL note becomes an empty string, so callers never see a null
                            // Note from this path.
                            rows.Add(new BlockoutSpan
                            {
                                BlockoutId = reader.GetInt32("blockout_id"),
                                PersonId = reader.GetInt32("person_id"),
                                Start = reader.GetDateTime("start_date"),
                                End = reader.GetDateTime("end_date"),
                                Note = reader.IsDBNull(reader.GetOrdinal("note")) ? string.Empty : reader.GetString("note")
                            });
                        }
                    }
                }
            }
            catch (System.Exception sqlException)
            {
                // The catch does not clear rows, so a failure partway through returns the spans
                // already read.
                SimpleFileLogger.LogError("Could not read unavailable dates.", sqlException);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return rows;
        }

        private static readonly BlockoutDatabase InstanceValue = new BlockoutDatabase();
    }
}
