/*
 * Stores volunteer sign-ups and shift swaps in MySQL and applies their approvals to the team
 * roster and the weekly serving tables. Each public method first calls Ensure, which creates both
 * tables under a lock and caches success. Each public method then opens the shared connection and
 * closes it in a finally block, so the private helpers run on a connection that is already open.
 * Sign-ups move from Pending to Approved or Declined, and a swap is decided only once it is
 * Accepted and has a recipient. Errors are logged and returned as 0 or as an outcome with Reached
 * false, not thrown.
 */
using System;
using System.Globalization;
using MySqlConnector;

namespace PrineZo
{
    public class VolunteerDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Guards Ensure so two threads cannot run the table creation at once; _ready is set only
        /// after both statements succeed, so a failed attempt is retried on the next call.
        /// </summary>
        private readonly object _gate = new object();
        private bool _ready;

        /// <summary>
        /// Shared instance; _ready is per instance, so going through Instance lets table setup run
        /// once per process.
        /// </summary>
        private static readonly VolunteerDatabase _instance = new VolunteerDatabase();
        public static VolunteerDatabase Instance => _instance;

        /// <summary>
        /// Returns true at once when already ready, otherwise connects, creates both tables and
        /// disconnects in finally. Because it closes the connection, callers must call it before
        /// opening their own connection, never after.
        /// </summary>
        public bool Ensure()
        {
            lock (_gate)
            {
                if (_ready) return true;
                if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return false;
                try
                {
                    // Status defaults to Pending, and the (team_id, status) and (person_id,
                    // status) indexes match the Pending lookups in InsertSignup and DecideSignup.
                    EnsureOne(@"
                        CREATE TABLE IF NOT EXISTS volunteer_signups (
                            signup_id INT NOT NULL AUTO_INCREMENT,
                            team_id INT NOT NULL,
                            person_id INT NOT NULL,
                            post VARCHAR(80) NULL,
                            status VARCHAR(16) NOT NULL DEFAULT 'Pending',
                            created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                            decided_at DATETIME NULL,
                            decided_by_user_id INT NULL,
                            PRIMARY KEY (signup_id),
                            KEY idx_volunteer_signup_team (team_id, status),
                            KEY idx_volunteer_signup_person (person_id, status)
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
                    // New swaps start as Open, while DecideSwap only acts on Accepted ones;
                    // to_person_id may be null, and DecideSwap reads it as 0 and refuses to
                    // decide.
                    EnsureOne(@"
                        CREATE TABLE IF NOT EXISTS volunteer_swaps (
                            swap_id INT NOT NULL AUTO_INCREMENT,
                            team_id INT NOT NULL,
                            service_date DATE NOT NULL,
                            schedule_kind VARCHAR(16) NOT NULL,
                            post VARCHAR(80) NULL,
                            from_person_id INT NOT NULL,
                            to_person_id INT NULL,
                            status VARCHAR(16) NOT NULL DEFAULT 'Open',
                            created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                            accepted_at DATETIME NULL,
                            decided_at DATETIME NULL,
                            PRIMARY KEY (swap_id),
                            KEY idx_volunteer_swap_team (team_id, service_date, status)
                        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
                    _ready = true;
                    return true;
                }
                catch (Exception exception)
                {
                    SimpleFileLogger.LogError("Could not prepare volunteer tables.", exception);
                    return false;
                }
                finally
                {
                    DisconnectFromMySqlDatabase();
                }
            }
        }

        /// <summary>
        /// Returns the id of the newest pending sign-up for this team and person if one exists, so
        /// repeated requests do not pile up; for example, with pending sign-up 42 already present
        /// it returns 42 and ignores the new role. Returns 0 for non-positive ids, failed setup or
        /// connection, or any error.
        /// </summary>
        public int InsertSignup(int teamId, int personId, string role)
        {
            if (teamId <= 0 || personId <= 0 || !Ensure()) return 0;
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return 0;
            try
            {
                using (var check = new MySqlCommand(
                    @"SELECT signup_id FROM volunteer_signups
                      WHERE team_id = @team AND person_id = @person AND status = 'Pending'
                      ORDER BY signup_id DESC LIMIT 1", MelronorConnection))
                {
                    check.Parameters.AddWithValue("@team", teamId);
                    check.Parameters.AddWithValue("@person", personId);
                    var existing = check.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches; the DBNull check covers a null
                    // column value.
                    if (existing != null && !(existing is DBNull))
                        return Convert.ToInt32(existing, CultureInfo.InvariantCulture);
                }

                var cleanRole = CleanRole(role);
                using (var insert = new MySqlCommand(
                    @"INSERT INTO volunteer_signups (team_id, person_id, post, status)
                      VALUES (@team, @person, @post, 'Pending')", MelronorConnection))
                {
                    insert.Parameters.AddWithValue("@team", teamId);
                    insert.Parameters.AddWithValue("@person", personId);
                    // A blank role is stored as NULL; CleanRole also trims it and caps it at the
                    // column's 80 characters.
                    insert.Parameters.AddWithValue("@post", cleanRole.Length == 0 ? (object)DBNull.Value : cleanRole);
                    insert.ExecuteNonQuery();
                    // LastInsertedId is a long, and the cast relies on signup_id being an INT
                    // column.
                    return (int)insert.LastInsertedId;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not save a volunteer sign-up.", exception);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Finds the sign-up either by signupId or, when signupId is not positive, as the newest
        /// Pending row for the team and person. Reached means a row was found, and Changed means
        /// this call moved it out of Pending. An already decided row comes back with Reached true,
        /// Changed false and its team name, role and email.
        /// </summary>
        public VolunteerOutcome DecideSignup(int signupId, int teamId, int personId,
            bool approve, int decidedByUserId)
        {
            var result = new VolunteerOutcome();
            // Needs either a positive signupId or both a positive team and person id.
            if (signupId <= 0 && (teamId <= 0 || personId <= 0)) return result;
            if (!Ensure()) return result;
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return result;
            try
            {
                var id = 0;
                var teamValue = 0;
                var personValue = 0;
                var status = string.Empty;
                var role = string.Empty;
                var teamName = string.Empty;
                var email = string.Empty;
                // The LEFT JOINs keep the sign-up even when its team or person row is gone, with
                // IFNULL turning the missing name or email into an empty string.
                var sql = signupId > 0
                    ? @"SELECT s.signup_id, s.team_id, s.person_id, s.status, IFNULL(s.post, ''), IFNULL(t.name, ''), IFNULL(p.Email, '')
                        FROM volunteer_signups s
                        LEFT JOIN teams t ON t.team_id = s.team_id
                        LEFT JOIN people p ON p.PersonId = s.person_id
                        WHERE s.signup_id = @id"
                    : @"SELECT s.signup_id, s.team_id, s.person_id, s.status, IFNULL(s.post, ''), IFNULL(t.name, ''), IFNULL(p.Email, '')
                        FROM volunteer_signups s
                        LEFT JOIN teams t ON t.team_id = s.team_id
                        LEFT JOIN people p ON p.PersonId = s.person_id
                        WHERE s.team_id = @team AND s.person_id = @person AND s.status = 'Pending'
                        ORDER BY s.signup_id DESC LIMIT 1";

                using (var read = new MySqlCommand(sql, MelronorConnection))
                {
                    // All three parameters are bound whichever query was chosen; each query uses
                    // only its own.
                    read.Parameters.AddWithValue("@id", signupId);
                    read.Parameters.AddWithValue("@team", teamId);
                    read.Parameters.AddWithValue("@person", personId);
                    using (var reader = read.ExecuteReader())
                    {
                        if (!reader.Read()) return result;
                        id = reader.GetInt32(0);
                        teamValue = reader.GetInt32(1);
                        personValue = reader.GetInt32(2);
                        status = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                        role = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                        teamName = reader.IsDBNull(5) ? string.Empty : reader.GetString(5);
                        email = reader.IsDBNull(6) ? string.Empty : reader.GetString(6);
                    }
                }

                result.Reached = true;
                result.TeamName = teamName;
                result.Role = role;
                result.Email = email;
                // A sign-up that is no longer Pending is reported as found but unchanged.
                if (!string.Equals(status, "Pending", StringComparison.Ordinal)) return result;

                var next = approve ? "Approved" : "Declined";
                using (var mark = new MySqlCommand(
                    @"UPDATE volunteer_signups
                      SET status = @status, decided_at = CURRENT_TIMESTAMP, decided_by_user_id = @who
                      WHERE signup_id = @id AND status = 'Pending'", MelronorConnection))
                {
                    mark.Parameters.AddWithValue("@status", next);
                    // A non-positive decider id is stored as NULL.
                    mark.Parameters.AddWithValue("@who", decidedByUserId > 0 ? decidedByUserId : (object)DBNull.Value);
                    mark.Parameters.AddWithValue("@id", id);
                    if (mark.ExecuteNonQuery() < 1) return result;
                }
                // Only approvals add to team_members, using the sign-up's stored post; declines
                // leave the roster alone.
                if (approve) AddRosterMember(teamValue, personValue, role);
                result.Changed = true;
                return result;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not decide a volunteer sign-up.", exception);
                // Any error clears Reached, even if the read had already set it.
                result.Reached = false;
                return result;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
        /// <summary>
        /// Reads the swap with its team name and both people's emails, and decides it only when its
        /// status is Accepted and it has a recipient. On approval the schedule is rewritten first;
        /// if no schedule row moves, it returns Reached false and leaves the swap Accepted.
        /// Declining changes only the status.
        /// </summary>
        public VolunteerOutcome DecideSwap(int swapId, bool approve)
        {
            var result = new VolunteerOutcome();
            if (swapId <= 0 || !Ensure()) return result;
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization)) return result;
            try
            {
                var teamId = 0;
                var when = DateTime.MinValue;
                var kind = string.Empty;
                var fromId = 0;
                var toId = 0;
                var status = string.Empty;
                var teamName = string.Empty;
                var fromEmail = string.Empty;
                var toEmail = string.Empty;

                using (var read = new MySqlCommand(
                    @"SELECT w.team_id, w.service_date, w.schedule_kind, w.from_person_id, IFNULL(w.to_person_id, 0), w.status,
                             IFNULL(t.name, ''), IFNULL(a.Email, ''), IFNULL(b.Email, '')
                      FROM volunteer_swaps w
                      LEFT JOIN teams t ON t.team_id = w.team_id
                      LEFT JOIN people a ON a.PersonId = w.from_person_id
                      LEFT JOIN people b ON b.PersonId = w.to_person_id
                      WHERE w.swap_id = @id", MelronorConnection))
                {
                    read.Parameters.AddWithValue("@id", swapId);
                    using (var reader = read.ExecuteReader())
                    {
                        if (!reader.Read()) return result;
                        teamId = reader.GetInt32(0);
                        // The date part alone is kept, both for the schedule update and for the
                        // yyyy-MM-dd text in When.
                        when = reader.GetDateTime(1).Date;
                        kind = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                        fromId = reader.GetInt32(3);
                        toId = reader.GetInt32(4);
                        status = reader.IsDBNull(5) ? string.Empty : reader.GetString(5);
                        teamName = reader.IsDBNull(6) ? string.Empty : reader.GetString(6);
                        fromEmail = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);
                        toEmail = reader.IsDBNull(8) ? string.Empty : reader.GetString(8);
                    }
                }

                result.Reached = true;
                result.TeamName = teamName;
                result.When = when.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                result.Email = fromEmail;
                result.AcceptedEmail = toEmail;
                // Open swaps and swaps without a recipient, where null was read as 0, come back
                // found but unchanged.
                if (!string.Equals(status, "Accepted", StringComparison.Ordinal) || toId <= 0) return result;

                // The schedule moves before the status changes, so a failed move leaves the swap
                // Accepted and Reached false tells the caller it did not go through.
                if (approve && !ApplySchedule(kind, teamId, when, fromId, toId))
                {
                    result.Reached = false;
                    return result;
                }

                var next = approve ? "Approved" : "Declined";
                using (var mark = new MySqlCommand(
                    @"UPDATE volunteer_swaps
                      SET status = @status, decided_at = CURRENT_TIMESTAMP
                      WHERE swap_id = @id AND status = 'Accepted'", MelronorConnection))
                {
                    mark.Parameters.AddWithValue("@status", next);
                    mark.Parameters.AddWithValue("@id", swapId);
                    // Changed stays false if another call changed the status after it was read.
                    result.Changed = mark.ExecuteNonQuery() > 0;
                    return result;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not decide a volunteer swap.", exception);
                result.Reached = false;
                return result;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The INSERT ... SELECT FROM DUAL WHERE NOT EXISTS adds the row only when the person is
        /// not already on the team, so an existing member is neither duplicated nor given a new
        /// post. Runs on the caller's open connection.
        /// </summary>
        private void AddRosterMember(int teamId, int personId, string role)
        {
            var cleanRole = CleanRole(role);
            using (var insert = new MySqlCommand(
                @"INSERT INTO team_members (team_id, person_id, post, sort_order)
                  SELECT @team, @person, @post, 1000 FROM DUAL
                  WHERE NOT EXISTS (
                      SELECT 1 FROM team_members WHERE team_id = @team AND person_id = @person
                  )", MelronorConnection))
            {
                insert.Parameters.AddWithValue("@team", teamId);
                insert.Parameters.AddWithValue("@person", personId);
                insert.Parameters.AddWithValue("@post", cleanRole.Length == 0 ? (object)DBNull.Value : cleanRole);
                insert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns false for kinds VolunteerRules.CanSwap rejects, for non-positive ids, or when
        /// both ids are the same. Nursery and security rows are matched by date and person only,
        /// while every other kind updates team_week_servers for that team. For example, a security
        /// swap from person 5 to person 9 rewrites that day's security rows for 5 to 9. It returns
        /// true only if at least one row changed, so false also means fromId was not scheduled that
        /// day.
        /// </summary>
        private bool ApplySchedule(string kind, int teamId, DateTime when, int fromId, int toId)
        {
            if (!VolunteerRules.CanSwap(kind) || fromId <= 0 || toId <= 0 || fromId == toId) return false;
            string sql;
            switch (kind)
            {
                case "nursery":
                    sql = "UPDATE nursery_week_servers SET person_id = @to WHERE service_date = @day AND person_id = @from";
                    break;
                case "security":
                    sql = "UPDATE security_week_servers SET person_id = @to WHERE service_date = @day AND person_id = @from";
                    break;
                default:
                    sql = "UPDATE team_week_servers SET person_id = @to WHERE team_id = @team AND service_date = @day AND person_id = @from";
                    break;
            }

            using (var update = new MySqlCommand(sql, MelronorConnection))
            {
                update.Parameters.AddWithValue("@to", toId);
                update.Parameters.AddWithValue("@from", fromId);
                update.Parameters.AddWithValue("@day", when.Date);
                // Bound for every kind but referenced only by the team_week_servers statement.
                update.Parameters.AddWithValue("@team", teamId);
                return update.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// Builds a command on the current connection and passes it to TryEnsureTable, so it is
        /// only called inside Ensure after connecting.
        /// </summary>
        private void EnsureOne(string sql)
        {
            using (var command = new MySqlCommand(sql, MelronorConnection))
                TryEnsureTable(command);
        }

        /// <summary>
        /// Turns null into an empty string, trims it and cuts it to 80 characters to fit the post
        /// column; for example, "  Usher  " becomes "Usher".
        /// </summary>
        private static string CleanRole(string role)
        {
            var value = (role ?? string.Empty).Trim();
            return value.Length > 80 ? value.Substring(0, 80) : value;
        }
    }
}
