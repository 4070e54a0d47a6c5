/*
 * Reads and writes which people serve in the nursery on each Sunday, kept as rows of date, person
 * and position in nursery_week_servers. GetServersForMonth and SetServersForDate both run
 * CreateNurseryScheduleTable before their own work. That method opens and closes its own
 * connection, and each caller then opens a fresh connection and closes it in finally. The read
 * joins the people table for names and drops anyone PersonStatus.IsActive rejects. The write
 * replaces one date's whole list inside a transaction, and SundaysInMonth supplies the dates a
 * month offers.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Nursery Sunday assignments, kept in their own table.
    /// </summary>
    public class NurseryScheduleDatabase : PrineZoDatabase
    {
        private static readonly NurseryScheduleDatabase _instance = new NurseryScheduleDatabase();
        public static NurseryScheduleDatabase Instance => _instance;

        /// <summary>
        /// One person's slot on one Sunday as read back by GetServersForMonth. SortOrder is the
        /// 1-based position SetServersForDate gave them, and Name is already formatted for display.
        /// </summary>
        public sealed class NurseryWeekServer
        {
            public DateTime ServiceDate { get; set; }
            public int PersonId { get; set; }
            public string Name { get; set; } = string.Empty;
            public int SortOrder { get; set; }
        }

        public void CreateNurseryScheduleTable()
        {
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // The composite key lets a person appear at most once per date, and the cascade
                // removes a person's assignments when their people row is deleted.
                string query = @"
                    CREATE TABLE IF NOT EXISTS nursery_week_servers (
                        service_date DATE NOT NULL,
                        person_id INT NOT NULL,
                        sort_order INT NOT NULL,
                        PRIMARY KEY (service_date, person_id),
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";

                using (MySqlCommand command = new MySqlCommand(query, MelronorConnection))
                {
                    TryEnsureTable(command);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating nursery_week_servers table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public List<NurseryWeekServer> GetServersForMonth(int year, int month)
        {
            var servers = new List<NurseryWeekServer>();
            // An out-of-range month yields an empty list, while a connection or query failure
            // yields null, so callers must handle both results.
            if (month < 1 || month > 12)
            {
                return servers;
            }

            // CreateNurseryScheduleTable connects and disconnects on its own, so it and the
            // deceased lookup run before this method opens its connection.
            CreateNurseryScheduleTable();
            HashSet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return null;
            }

            try
            {
                // The range is half-open, from the 1st up to but not including the 1st of the next
                // month. For month 12, AddMonths rolls next into January of year + 1, and the last
                // day's rows are still included.
                var start = new DateTime(year, month, 1);
                var next = start.AddMonths(1);
                // Rows come grouped by date and then in saved position order; names only break
                // ties between equal positions.
                string query = @"
                    SELECT n.service_date, n.person_id, n.sort_order,
                           p.FirstName, p.LastName, p.PreferredName
                    FROM nursery_week_servers n
                    INNER JOIN people p ON p.PersonId = n.person_id
                    WHERE n.service_date >= @start AND n.service_date < @next
                    ORDER BY n.service_date, n.sort_order, p.LastName, p.FirstName;";

                using (MySqlCommand command = new MySqlCommand(query, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@start", start);
                    command.Parameters.AddWithValue("@next", next);

                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int personId = reader.GetInt32("person_id");
                            // Inactive people are filtered here, after the query, using the
                            // deceased set fetched earlier; their rows remain in the table.
                            if (!PersonStatus.IsActive(personId, deceased)) continue;

                            // Taking .Date drops any time part, so read dates compare equal to the
                            // midnight dates SundaysInMonth produces.
                            servers.Add(new NurseryWeekServer
                            {
                                ServiceDate = reader.GetDateTime("service_date").Date,
                                PersonId = personId,
                                SortOrder = reader.GetInt32("sort_order"),
                                Name = FormatServerName(reader),
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error reading the nursery schedule", ex);
                OwnedDialog.ShowMessage("Error reading the nursery schedule: " + ex.Message, "Database Error",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return servers;
        }

        public void SetServersForDate(DateTime serviceDate, System.Collections.Generic.IReadOnlyList<int> personIds)
        {
            // Without edit access the call returns silently and shows no message.
            if (!TeamsEditAccess.CanEdit()) return;
            CreateNurseryScheduleTable();

            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // The delete and the inserts share one transaction, so if any step throws, Commit
                // is never reached. The uncommitted transaction is then disposed, and the date's
                // previous list stays in place.
                using (MySqlTransaction transaction = MelronorConnection.BeginTransaction())
                {
                    using (MySqlCommand delete = new MySqlCommand(
                        "DELETE FROM nursery_week_servers WHERE service_date = @serviceDate;",
                        MelronorConnection, transaction))
                    {
                        delete.Parameters.AddWithValue("@serviceDate", serviceDate.Date);
                        delete.ExecuteNonQuery();
                    }

                    // A null list leaves the date cleared after the delete.
                    if (personIds != null)
                    {
                        // order counts only accepted ids. For ids 7, 0, 9, the 0 is skipped, so 7
                        // gets position 1 and 9 gets position 2 rather than 3.
                        int order = 1;
                        foreach (int personId in personIds)
                        {
                            if (personId <= 0) continue;

                            // Listing the same id twice for one date collides with the
                            // (service_date, person_id) primary key. The exception goes to the
                            // catch below before Commit.
                            using (MySqlCommand insert = new MySqlCommand(@"
                                INSERT INTO nursery_week_servers (service_date, person_id, sort_order)
                                VALUES (@serviceDate, @personId, @sortOrder);", MelronorConnection, transaction))
                            {
                                insert.Parameters.AddWithValue("@serviceDate", serviceDate.Date);
                                insert.Parameters.AddWithValue("@personId", personId);
                                insert.Parameters.AddWithValue("@sortOrder", order);
                                insert.ExecuteNonQuery();
                            }

                            order++;
                        }
                    }

                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving the nursery schedule", ex);
                OwnedDialog.ShowMessage("Error saving the nursery schedule: " + ex.Message, "Database Error",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public static List<DateTime> SundaysInMonth(int year, int month)
        {
            var result = new List<DateTime>();
            if (month < 1 || month > 12)
            {
                return result;
            }

            // Steps forward from the 1st to the first Sunday, which takes at most six steps.
            DateTime day = new DateTime(year, month, 1);
            while (day.DayOfWeek != DayOfWeek.Sunday)
            {
                day = day.AddDays(1);
            }

            // Then adds a week at a time until the month changes. If the 1st is a Friday, a 31-day
            // month gives the 3rd, 10th, 17th, 24th and 31st.
            while (day.Month == month)
            {
                result.Add(day);
                day = day.AddDays(7);
            }

            return result;
        }

        /// <summary>
        /// Uses the preferred name in place of the first name when it has non-whitespace text, and
        /// NULL columns count as empty. Trim removes the stray space when a part is missing, so a
        /// person with only a last name shows just that.
        /// </summary>
        private static string FormatServerName(MySqlDataReader reader)
        {
            string preferred = reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? string.Empty : reader.GetString("PreferredName");
            string first = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName");
            string last = reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName");
            string display = string.IsNullOrWhiteSpace(preferred) ? first : preferred;
            return (display + " " + last).Trim();
        }
    }
}
