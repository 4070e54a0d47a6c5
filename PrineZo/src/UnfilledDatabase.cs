/*
 * Builds the list of open team positions for the coming Sundays. UnfilledRules.Sundays picks the
 * dates. One connection then reads the active teams, their named posts and who is already
 * scheduled in that date range, and UnfilledRules.Gaps compares them. Report opens and closes the
 * connection, and AddFills and ReadFills run their queries on it, so they work only while Report
 * holds it open. A failure to connect or to read teams and posts gives null, while a failing
 * schedule query is only logged and leaves fewer fills.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    public sealed class UnfilledDatabase : PrineZoDatabase
    {
        private static readonly UnfilledDatabase InstanceValue = new UnfilledDatabase();
        public static UnfilledDatabase Instance { get { return InstanceValue; } }

        public List<UnfilledGap> Report(DateTime today, int weeks)
        {
            List<DateTime> sundays = UnfilledRules.Sundays(today, weeks);
            // Returning here skips the database entirely and also keeps sundays[0] below from
            // failing on an empty list.
            if (sundays.Count == 0) return new List<UnfilledGap>();
            // Null means the data could not be read, as opposed to an empty list, which means
            // there is nothing to check.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return null;
            try
            {
                // The team query below selects unfilled_alert, so the column has to exist before
                // it runs.
                TryAddColumn(MelronorConnection, "teams", "unfilled_alert",
                    "TINYINT(1) NOT NULL DEFAULT 0");
                List<UnfilledTeam> teams = new List<UnfilledTeam>();
                // Rows whose active is 0 or NULL are left out, since NULL <> 0 is not true.
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT team_id, name, built_in_key, reminder_days, leader_person_id, unfilled_alert
                    FROM teams
                    WHERE active <> 0
                    ORDER BY sort_order, name, team_id;", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // NULL values fall back to defaults: reminder_days becomes 2,
                        // leader_person_id becomes 0, and unfilled_alert counts as off.
                        teams.Add(new UnfilledTeam
                        {
                            TeamId = reader.GetInt32("team_id"),
                            Name = reader.IsDBNull(reader.GetOrdinal("name")) ? string.Empty : reader.GetString("name"),
                            BuiltInKey = reader.IsDBNull(reader.GetOrdinal("built_in_key")) ? string.Empty : reader.GetString("built_in_key"),
                            ReminderDays = reader.IsDBNull(reader.GetOrdinal("reminder_days")) ? 2 : reader.GetInt32("reminder_days"),
                            LeaderPersonId = reader.IsDBNull(reader.GetOrdinal("leader_person_id")) ? 0 : reader.GetInt32("leader_person_id"),
                            AlertLeader = !reader.IsDBNull(reader.GetOrdinal("unfilled_alert")) && reader.GetInt32("unfilled_alert") != 0
                        });
                    }
                }
                // All posts are read in one query and grouped by team. Posts of inactive teams are
                // grouped too but are never attached, because only the teams read above are
                // walked.
                Dictionary<int, List<string>> postsByTeam = new Dictionary<int, List<string>>();
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT team_id, name FROM team_posts ORDER BY sort_order, name;", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int teamId = reader.GetInt32("team_id");
                        List<string> rows;
                        if (!postsByTeam.TryGetValue(teamId, out rows))
                        {
                            rows = new List<string>();
                            postsByTeam[teamId] = rows;
                        }
                        // A NULL post name is kept as an empty string, so it still counts as a
                        // position.
                        rows.Add(reader.IsDBNull(reader.GetOrdinal("name")) ? string.Empty : reader.GetString("name"));
                    }
                }
                foreach (UnfilledTeam team in teams)
                {
                    List<string> posts;
                    // A team with no rows in team_posts gets no positions from here.
                    if (postsByTeam.TryGetValue(team.TeamId, out posts)) team.Positions.AddRange(posts);
                }
                List<UnfilledFill> fills = new List<UnfilledFill>();
                // Fills are read between the first and last entries of the date list, inclusive,
                // so the order of that list sets the range.
                DateTime first = sundays[0], last = sundays[sundays.Count - 1];
                AddFills(fills, teams, first, last);
                return UnfilledRules.Gaps(teams, fills, sundays);
            }
            catch (Exception exception)
            {
                // Any error while reading teams or posts ends the whole report with null; the
                // finally block still disconnects.
                SimpleFileLogger.LogError("Could not read unfilled positions.", exception);
                return null;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        private void AddFills(List<UnfilledFill> fills, List<UnfilledTeam> teams, DateTime first, DateTime last)
        {
            // Each team is found by its exact built_in_key, and Find takes the first match. When
            // no team has that key, the id is 0 and that table is not read.
            int nursery = teams.Find(team => string.Equals(team.BuiltInKey, "nursery", StringComparison.Ordinal))?.TeamId ?? 0;
            int security = teams.Find(team => string.Equals(team.BuiltInKey, "security", StringComparison.Ordinal))?.TeamId ?? 0;
            // The nursery table has no team or post column here, so the nursery team's id is
            // passed in and every row gets an empty post.
            if (nursery > 0)
                ReadFills(fills, nursery, @"
                    SELECT service_date, '' AS post
                    FROM nursery_week_servers
                    WHERE service_date >= @first AND service_date <= @last;", first, last);
            if (security > 0)
                ReadFills(fills, security, @"
                    SELECT service_date, IFNULL(post, '') AS post
                    FROM security_week_servers
                    WHERE service_date >= @first AND service_date <= @last;", first, last);
            // A fixed team of 0 makes ReadFills take team_id from each row of this table.
            ReadFills(fills, 0, @"
                SELECT team_id, service_date, IFNULL(post, '') AS post
                FROM team_week_servers
                WHERE service_date >= @first AND service_date <= @last;", first, last);
        }

        /// <summary>
        /// A fixedTeam above 0 overrides the team of every row; otherwise the query must return a
        /// team_id column. Errors are caught here, so one failing table does not stop the others,
        /// and rows added before the error stay in fills.
        /// </summary>
        private void ReadFills(List<UnfilledFill> fills, int fixedTeam, string sql, DateTime first, DateTime last)
        {
            try
            {
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    // Both ends of the range are inclusive, matching the >= and <= in each query.
                    command.Parameters.AddWithValue("@first", first);
                    command.Parameters.AddWithValue("@last", last);
                    using (MySqlDataReader reader = command.ExecuteReader())
                        while (reader.Read())
                            fills.Add(new UnfilledFill
                            {
                                TeamId = fixedTeam > 0 ? fixedTeam : reader.GetInt32("team_id"),
                                Date = reader.GetDateTime("service_date"),
                                Position = reader.IsDBNull(reader.GetOrdinal("post")) ? string.Empty : reader.GetString("post")
                            });
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read one Sunday list for open positions.", exception);
            }
        }
    }
}
