/*
 * Stores volunteer teams in MySQL: it creates and upgrades the team tables, seeds one row per
 * built-in key, and reads and writes team settings, job posts, members, dated schedules and
 * availability asks with their per-person tokens. A row whose built_in_key is NULL is a custom
 * team. Only custom teams get their members and dates replaced here, while built-in rows take
 * their rosters from other tables chosen in RosterSql. Ensure runs the schema and seeding steps
 * under a lock until they succeed once, and again after a missing-column error clears its flag;
 * almost every public method calls it before opening the shared connection, then disconnects in a
 * finally block. Team rows are read through ReadTeams, which retries once after a dropped
 * connection or a missing column, selecting only base columns on the retry. Most writes check
 * TeamsEditAccess.CanEdit and run multi-step changes in one transaction, and failures are logged
 * and returned as an empty list, null, zero or false rather than thrown.
 */
using System.Globalization;
using System.Security.Cryptography;
using MySqlConnector;

namespace PrineZo;

/// <summary>Creates the teams tables and reads and saves teams, their schedules and availability asks.</summary>
public class TeamsDatabase : PrineZoDatabase
{
    /// <summary>
    /// A public constructor allows extra instances, each with its own gate, ready flag and column
    /// flags; Instance hands out the single copy made by the static field below.
    /// </summary>
    public TeamsDatabase() { }

    /// <summary>
    /// Created by the static field initializer and returned by Instance.
    /// </summary>
    private static readonly TeamsDatabase _instance = new();
    /// <summary>
    /// Lock object for Ensure, so two threads that both find _ready false do not run table creation
    /// and seeding at the same time.
    /// </summary>
    private readonly Object _ensureGate = new();
    /// <summary>
    /// Set only after Ensure finishes every schema and seeding step; the missing-column branches in
    /// Roster and ReadTeams clear it so the next Ensure runs those steps again.
    /// </summary>
    private bool _ready;

    /// <summary>True when the team row exists and has no built-in key.</summary>
    public static bool IsCustomBuiltInKey(bool rowFound, string? builtInKey)
    {
        // A missing row gives false even though its key is also absent, so ReplaceDate and
        // RemoveCustom refuse unknown ids the same way they refuse built-in teams. Save checks
        // rowFound on its own first and then uses this only to decide whether members and dates
        // are replaced.
        return rowFound && builtInKey is null;
    }

    public static TeamsDatabase Instance => _instance;

    /// <summary>
    /// In-memory copy of one teams row, filled by ReadTeam and written back by Save; built-in and
    /// custom teams share this shape and differ only in BuiltInKey.
    /// </summary>
    public sealed class TeamRecord
    {
        /// <summary>
        /// Zero for a record never read from the database; Save refuses any id of zero or below.
        /// </summary>
        public int TeamId { get; set; }
        /// <summary>
        /// For a built-in team the slug equals its key, as SeedBuiltIns inserts it; custom slugs
        /// come from UniqueSlug and are unique across the table.
        /// </summary>
        public string Slug { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        /// <summary>Short label for the team's tab.</summary>
        public string TabName { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to true to match the column default, and ReadTeam also uses true when the
        /// active column is absent from the result.
        /// </summary>
        public bool Active { get; set; } = true;
        public int SortOrder { get; set; }
        public bool IncludeOnSlide { get; set; }
        /// <summary>
        /// Matches the column default; ReadTeam and Save both pass this value through
        /// TeamCatalog.NormalizeVisibility.
        /// </summary>
        public string WebsiteVisibility { get; set; } = "hidden";
        /// <summary>
        /// Empty for a custom team, because ReadText turns the NULL built_in_key into an empty
        /// string; AssignYes and RosterSql branch on this text.
        /// </summary>
        public string BuiltInKey { get; set; } = string.Empty;
        /// <summary>One plain line describing the team.</summary>
        public string Description { get; set; } = string.Empty;
        /// <summary>Opens the sign-up button for the team.</summary>
        public bool OpenForSignup { get; set; }
        /// <summary>A reminder goes out this many days before a serving date.</summary>
        public int ReminderDays { get; set; } = 2;
        /// <summary>
        /// Stored in skip_swap_approval as 1 or 0, and read as false when that optional column is
        /// left out of the select.
        /// </summary>
        public bool SkipSwapApproval { get; set; }
        /// <summary>Alerts the leader about unfilled spots.</summary>
        public bool AlertLeader { get; set; }
        /// <summary>Zero when nobody is set.</summary>
        public int LeaderPersonId { get; set; }
    }

    /// <summary>
    /// One person on one service date of a team's schedule, as read from team_week_servers joined
    /// to people.
    /// </summary>
    public sealed class WeekServer
    {
        /// <summary>
        /// Holds the date part only; every reader in this class strips the time with .Date.
        /// </summary>
        public DateTime ServiceDate { get; set; }
        /// <summary>
        /// Rows with an id of zero or below are skipped by ReplaceDate and ReplaceWeeks.
        /// </summary>
        public int PersonId { get; set; }
        /// <summary>
        /// Empty when the stored post is NULL; writers blank any post longer than 80 characters or
        /// flagged by IsContactDetail instead of rejecting the row.
        /// </summary>
        public string Post { get; set; } = string.Empty;
        /// <summary>
        /// Built by PersonName from the joined people row, not stored with the schedule.
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// ReplaceDate and ReplaceWeeks number rows from 0 by list position, while AssignYes writes
        /// 1000 so added people sort after rows numbered that way.
        /// </summary>
        public int SortOrder { get; set; }
    }

    /// <summary>One person on a team, without a serving date.</summary>
    public sealed class TeamMember
    {
        public int PersonId { get; set; }
        public string Post { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// ReplaceMembers ignores this value on save and numbers members 0, 1, 2 by list position.
        /// </summary>
        public int SortOrder { get; set; }
    }

    /// <summary>A person in the picker, with the name filled in.</summary>
    public sealed class PersonChoice
    {
        /// <summary>
        /// The people table key; Roster and People never add ids of zero or below.
        /// </summary>
        public int PersonId { get; init; }
        public string Name { get; init; } = string.Empty;
        /// <summary>
        /// Returns Name so anything that shows the object through ToString shows the person's name.
        /// </summary>
        public override string ToString() => Name;
    }

    /// <summary>
    /// Outcome of AssignYes; callers tell a total block from a partial one by Blocked versus
    /// Partial.
    /// </summary>
    public enum AssignYesResult
    {
        /// <summary>
        /// No edit right, a bad request id, a failed connection, an unknown request, or an
        /// exception in either phase.
        /// </summary>
        Failed,
        /// <summary>
        /// The ask had no parseable dates or no yes answers, or no pair was written while none was
        /// blocked.
        /// </summary>
        None,
        /// <summary>
        /// At least one date and person pair passed the block check and was sent as an insert, and
        /// SkippedPairs reported no blocked pair.
        /// </summary>
        Added,
        /// <summary>The team keeps its schedule on its own page.</summary>
        UseTab,
        /// <summary>Every yes answer was stopped by a block.</summary>
        Blocked,
        /// <summary>Some people were added, others were skipped because of a block.</summary>
        Partial
    }

    /// <summary>One ask to a team about dates they may be free to serve.</summary>
    public sealed class AvailabilityRequest
    {
        /// <summary>
        /// The auto-increment key; AvailabilityRequests orders by it descending to list the newest
        /// asks first.
        /// </summary>
        public int RequestId { get; init; }
        /// <summary>Every service date in the ask.</summary>
        public List<DateTime> Dates { get; init; } = new();
        /// <summary>
        /// Empty when the stored message is NULL, which CreateAvailability stores for a blank
        /// message.
        /// </summary>
        public string Message { get; init; } = string.Empty;
    }

    /// <summary>What one person said about an ask.</summary>
    public sealed class AvailabilityAnswer
    {
        /// <summary>
        /// Taken from the response row, so it stays set even when the display name is replaced.
        /// </summary>
        public int PersonId { get; init; }
        /// <summary>
        /// Falls back to the label from Strings.TeamMessage_Member_Text when PersonName is blank or
        /// IsContactDetail flags it.
        /// </summary>
        public string Name { get; init; } = string.Empty;
        /// <summary>blank, yes, no, or maybe.</summary>
        public string Answer { get; init; } = string.Empty;
        /// <summary>
        /// Empty when no note was stored.
        /// </summary>
        public string Note { get; init; } = string.Empty;
    }

    /// <summary>An active custom team on the slides, with its dates for one month.</summary>
    public sealed class CustomSlide
    {
        /// <summary>
        /// Id of a custom team, since IncludedCustom only returns rows with a NULL built-in key.
        /// </summary>
        public int TeamId { get; init; }
        /// <summary>
        /// The team name as stored, not its tab name.
        /// </summary>
        public string Name { get; init; } = string.Empty;
        /// <summary>Who is on the team that month, one line per person.</summary>
        public string Body { get; init; } = string.Empty;
    }

    /// <summary>
    /// Brings the schema up to date and seeds built-in rows, then returns true; after the first
    /// success it returns true at once without touching the database. Because its finally block
    /// calls DisconnectFromMySqlDatabase, callers run Ensure before their own
    /// ConnectToMySqlDatabase, never while they hold an open connection. A failed connect returns
    /// false before the try, so nothing is disconnected on that path.
    /// </summary>
    public bool Ensure()
    {
        lock (_ensureGate)
        {
            // Checking _ready inside the lock lets a thread that waited here see the work finished
            // by the thread ahead of it and skip it.
            if (_ready)
            {
                return true;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // CreateTables builds new tables with every column; the TryAddColumn calls that
                // follow add later columns to a teams table made before they existed. All of them
                // run before SeedBuiltIns, whose description fill writes the description column.
                CreateTables();
                TryAddColumn(MelronorConnection, "teams", "description", "VARCHAR(1000) NULL");
                TryAddColumn(MelronorConnection, "teams", "tab_name", "VARCHAR(40) NULL");
                TryAddColumn(MelronorConnection, "teams", "open_for_signup", "TINYINT(1) NOT NULL DEFAULT 0");
                TryAddColumn(MelronorConnection, "teams", "reminder_days", "INT NOT NULL DEFAULT 2");
                TryAddColumn(MelronorConnection, "teams", "skip_swap_approval", "TINYINT(1) NOT NULL DEFAULT 0");
                TryAddColumn(MelronorConnection, "teams", "leader_person_id", "INT NULL");
                TryAddColumn(MelronorConnection, "teams", "unfilled_alert", "TINYINT(1) NOT NULL DEFAULT 0");
                // Seeding can be repeated: rows are inserted only when absent, security posts only
                // when that team has none, and descriptions only where blank.
                SeedBuiltIns();
                // If any step above throws, _ready stays false and the next call repeats every
                // step.
                _ready = true;
                return true;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not prepare teams.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
    }

    /// <summary>What the announcement slide will include for each built-in team right now.</summary>
    public Dictionary<string, bool>? TrySlideChoices()
    {
        // Returns null when the schema cannot be prepared, the connection fails, the query throws,
        // or no stored built-in row matched a known key, so a caller can tell nothing stored apart
        // from a real set of choices.
        if (!Ensure())
        {
            return null;
        }

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return null;
        }

        try
        {
            // Every key from TeamSlideChoices starts at its default, so a key with no stored row
            // still appears in the result. For example, with two keys where only one has a stored
            // row whose flag is 0, that key becomes false, the other keeps its default, seeded
            // ends at 1 and the dictionary is returned.
            var result = new Dictionary<string, bool>(StringComparer.Ordinal);
            foreach (var key in TeamSlideChoices.Keys)
            {
                result[key] = TeamSlideChoices.DefaultOn(key);
            }

            var seeded = 0;

            using var command = new MySqlCommand(
                "SELECT built_in_key, include_on_slide FROM teams WHERE built_in_key IS NOT NULL;",
                MelronorConnection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                // Rows whose key is NULL or not among TeamSlideChoices.Keys are ignored and do not
                // count toward seeded.
                var key = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                if (result.ContainsKey(key))
                {
                    // A NULL flag reads as false and any nonzero value as true.
                    result[key] = !reader.IsDBNull(1) && reader.GetInt32(1) != 0;
                    seeded++;
                }
            }

            return seeded == 0 ? null : result;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read team slide choices.", exception);
            return null;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>Switches one built-in team on or off for the slide.</summary>
    public bool SaveBuiltInSlide(string builtInKey, bool included)
    {
        // The edit right and the key whitelist are checked before any database work, so an unknown
        // key never reaches the UPDATE.
        if (!TeamsEditAccess.CanEdit())
        {
            return false;
        }

        if (Array.IndexOf(TeamSlideChoices.Keys, builtInKey) < 0)
        {
            return false;
        }

        if (!Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }

        try
        {
            using var command = new MySqlCommand(
                "UPDATE teams SET include_on_slide = @on WHERE built_in_key = @key;",
                MelronorConnection);
            command.Parameters.AddWithValue("@on", included ? 1 : 0);
            command.Parameters.AddWithValue("@key", builtInKey);
            // Returns true only when the UPDATE reports at least one row, so a key without a
            // seeded row gives false.
            return command.ExecuteNonQuery() > 0;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not save a team slide choice.", exception);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Returns null only when ReadTeams fails, and an empty list when the table has no rows; Team,
    /// NameTaken and FindActiveByName treat null as an empty list. Rows are sorted by sort_order,
    /// then name, then team_id.
    /// </summary>
    public List<TeamRecord>? ListTeams()
    {
        return ReadTeams<List<TeamRecord>?>("Could not list teams.", null, () =>
        {
            var result = new List<TeamRecord>();
            using var command = new MySqlCommand(
                "SELECT " + TeamColumnSql(string.Empty)
                + " FROM teams ORDER BY sort_order, name, team_id;",
                MelronorConnection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                result.Add(ReadTeam(reader));
            }

            return result;
        });
    }

    /// <summary>Job names for a team, in their saved order.</summary>
    public List<string> PostsFor(int teamId)
    {
        // Returns an empty list for an id of zero or below, a failed Ensure or connect, a query
        // error, or a team with no posts, so callers cannot tell these apart. Names are trimmed
        // and blank ones dropped, in sort_order then post_id order.
        var result = new List<string>();
        if (teamId <= 0 || !Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return result;
        }

        try
        {
            using var command = new MySqlCommand(
                "SELECT name FROM team_posts WHERE team_id = @id ORDER BY sort_order, post_id;",
                MelronorConnection);
            command.Parameters.AddWithValue("@id", teamId);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var name = reader.IsDBNull(0) ? string.Empty : reader.GetString(0).Trim();
                if (name.Length > 0)
                {
                    result.Add(name);
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read team posts.", exception);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        return result;
    }

    /// <summary>
    /// Lists a team's scheduled servers from the first day of the current month onward, in date,
    /// slot and surname order, leaving out people PersonStatus.IsActive rejects. Every failure
    /// yields an empty list.
    /// </summary>
    public List<WeekServer> WeeksFor(int teamId)
    {
        var result = new List<WeekServer>();
        if (teamId <= 0 || !Ensure())
        {
            return result;
        }

        // Read before this method opens its own connection, then passed to IsActive for each row.
        var retired = PeopleDatabase.Instance.ListDeceasedPersonIds();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return result;
        }

        try
        {
            // The cutoff is the first of the current month, so dates already past earlier this
            // month are still listed.
            var monthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            using var command = new MySqlCommand(@"
                    SELECT w.service_date, w.person_id, w.post, w.sort_order,
                           p.FirstName, p.LastName, p.PreferredName
                    FROM team_week_servers w
                    INNER JOIN people p ON p.PersonId = w.person_id
                    WHERE w.team_id = @id AND w.service_date >= @start
                    ORDER BY w.service_date, w.sort_order, p.LastName, p.FirstName;",
                MelronorConnection);
            command.Parameters.AddWithValue("@id", teamId);
            command.Parameters.AddWithValue("@start", monthStart);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var personId = reader.GetInt32("person_id");
                // Inactive people are dropped after reading, not filtered in SQL.
                if (!PersonStatus.IsActive(personId, retired))
                {
                    continue;
                }

                result.Add(new WeekServer
                {
                    ServiceDate = reader.GetDateTime("service_date").Date,
                    PersonId = personId,
                    Post = reader.IsDBNull(reader.GetOrdinal("post")) ? string.Empty : reader.GetString("post"),
                    SortOrder = reader.GetInt32("sort_order"),
                    Name = PersonName(reader)
                });
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read a team schedule.", exception);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        return result;
    }

    /// <summary>
    /// Lists a team's undated members in sort_order then surname order; the INNER JOIN drops member
    /// rows whose person is not in people. Failures give an empty list.
    /// </summary>
    public List<TeamMember> MembersFor(int teamId)
    {
        var result = new List<TeamMember>();
        if (teamId <= 0 || !Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return result;
        }

        try
        {
            using var command = new MySqlCommand(@"
                    SELECT m.person_id, m.post, m.sort_order,
                           p.FirstName, p.LastName, p.PreferredName
                    FROM team_members m
                    INNER JOIN people p ON p.PersonId = m.person_id
                    WHERE m.team_id = @id
                    ORDER BY m.sort_order, p.LastName, p.FirstName;",
                MelronorConnection);
            command.Parameters.AddWithValue("@id", teamId);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                result.Add(new TeamMember
                {
                    PersonId = reader.GetInt32("person_id"),
                    Post = reader.IsDBNull(reader.GetOrdinal("post")) ? string.Empty : reader.GetString("post"),
                    SortOrder = reader.GetInt32("sort_order"),
                    Name = PersonName(reader)
                });
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read team members.", exception);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        return result;
    }

    /// <summary>
    /// Collects every team with its posts from one joined query, then this month's schedule and all
    /// members, all read on the same open connection and grouped by team id. Returns null when
    /// ReadTeams fails.
    /// </summary>
    public TeamSetupSnapshot? LoadSetupSnapshot()
    {
        return ReadTeams<TeamSetupSnapshot?>("Could not load teams.", null, () =>
        {
            var teams = new List<TeamRecord>();
            var posts = new Dictionary<int, List<string>>();
            // The LEFT JOIN gives one row per post, or one row with a NULL post for a team with
            // none; ordering by team first keeps each team's rows together and its posts in saved
            // order.
            using (var command = new MySqlCommand(
                "SELECT " + TeamColumnSql("t") + @", p.name AS position_name
                    FROM teams t
                    LEFT JOIN team_posts p ON p.team_id = t.team_id
                    ORDER BY t.sort_order, t.name, t.team_id, p.sort_order, p.post_id;",
                MelronorConnection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var teamId = reader.GetInt32("team_id");
                    // The posts map doubles as the seen set: the first row of a team creates its
                    // record, so a team with three posts is read once and yields three names.
                    if (!posts.ContainsKey(teamId))
                    {
                        teams.Add(ReadTeam(reader));
                        posts[teamId] = new List<string>();
                    }

                    // position_name is NULL for a team with no posts, so that team keeps an empty
                    // list.
                    if (!reader.IsDBNull(reader.GetOrdinal("position_name")))
                    {
                        var name = reader.GetString("position_name").Trim();
                        if (name.Length > 0)
                        {
                            posts[teamId].Add(name);
                        }
                    }
                }
            }

            // Both helpers use the shared connection as it stands, so they must run inside this
            // delegate while ReadTeams holds it open.
            var weeks = ReadWeeksFromThisMonth();
            var members = ReadAllMembers();

            var bundles = new List<TeamBundle>();
            // Bundles follow the order of teams, and a team absent from a map gets an empty list
            // rather than null.
            foreach (var team in teams)
            {
                bundles.Add(new TeamBundle
                {
                    Team = team,
                    Positions = posts.TryGetValue(team.TeamId, out var p) ? p : new List<string>(),
                    Weeks = weeks.TryGetValue(team.TeamId, out var w) ? w : new List<WeekServer>(),
                    Members = members.TryGetValue(team.TeamId, out var m) ? m : new List<TeamMember>()
                });
            }

            return new TeamSetupSnapshot(bundles);
        });
    }

    /// <summary>Who is on the team for one month.</summary>
    public List<WeekServer>? WeeksInMonth(int teamId, int year, int month)
    {
        // Unlike WeeksFor, returns null for a bad id, a month outside 1 to 12, or any failure, and
        // an empty list only for a month with nobody scheduled.
        if (teamId <= 0 || month < 1 || month > 12 || !Ensure())
        {
            return null;
        }

        var retired = PeopleDatabase.Instance.ListDeceasedPersonIds();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return null;
        }

        try
        {
            var result = new List<WeekServer>();
            // The range is half-open, from the first of the month up to but not including the
            // first of the next; for month 12, AddMonths rolls into January of the next year. A
            // year out of range throws here inside the try, which is logged and gives null.
            var monthStart = new DateTime(year, month, 1);
            var monthEnd = monthStart.AddMonths(1);
            using var command = new MySqlCommand(@"
                    SELECT w.service_date, w.person_id, w.post, w.sort_order,
                           p.FirstName, p.LastName, p.PreferredName
                    FROM team_week_servers w
                    INNER JOIN people p ON p.PersonId = w.person_id
                    WHERE w.team_id = @id AND w.service_date >= @start AND w.service_date < @next
                    ORDER BY w.service_date, w.sort_order, p.LastName, p.FirstName;",
                MelronorConnection);
            command.Parameters.AddWithValue("@id", teamId);
            command.Parameters.AddWithValue("@start", monthStart);
            command.Parameters.AddWithValue("@next", monthEnd);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var row = ReadWeek(reader);
                if (PersonStatus.IsActive(row.PersonId, retired))
                {
                    result.Add(row);
                }
            }

            return result;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read a team month.", exception);
            return null;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>Replaces who is on a custom team on one service date.</summary>
    public bool ReplaceDate(int teamId, DateTime date, IReadOnlyList<WeekServer>? rows)
    {
        // Replaces one date of a custom team inside a transaction: check the team, delete that
        // date's rows, insert the new list. Returns false without rights, for a bad id, a failed
        // connection, a built-in or unknown team, or any error.
        if (!TeamsEditAccess.CanEdit())
        {
            return false;
        }

        if (teamId <= 0 || !Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }

        try
        {
            // If anything below throws, the transaction is disposed without a commit and rolls
            // back, so the date is never left cleared but not refilled.
            using var transaction = MelronorConnection.BeginTransaction();
            using (var check = new MySqlCommand(
                "SELECT built_in_key FROM teams WHERE team_id = @id;",
                MelronorConnection, transaction))
            {
                check.Parameters.AddWithValue("@id", teamId);
                var rowFound = MemberFieldRead.TryText(check, out var builtInKey);
                if (!IsCustomBuiltInKey(rowFound, builtInKey))
                {
                    transaction.Rollback();
                    return false;
                }
            }

            using (var clear = new MySqlCommand(
                "DELETE FROM team_week_servers WHERE team_id = @id AND service_date = @date;",
                MelronorConnection, transaction))
            {
                clear.Parameters.AddWithValue("@id", teamId);
                clear.Parameters.AddWithValue("@date", date.Date);
                clear.ExecuteNonQuery();
            }

            // A null list leaves the date empty after the delete.
            if (rows is not null)
            {
                var added = new HashSet<int>();
                var sort = 0;
                foreach (var row in rows)
                {
                    // Repeated person ids are dropped, first occurrence kept, because
                    // team_week_servers has a unique key on team, date and person.
                    if (row is null || row.PersonId <= 0 || !added.Add(row.PersonId))
                    {
                        continue;
                    }

                    var post = (row.Post ?? string.Empty).Trim();
                    // A post over the 80-character column limit or flagged by IsContactDetail is
                    // saved as NULL instead of failing the save.
                    if (post.Length > 80 || RecurringSlideRegistry.IsContactDetail(post))
                    {
                        post = string.Empty;
                    }

                    using var insert = new MySqlCommand(@"
                            INSERT INTO team_week_servers (team_id, service_date, person_id, post, sort_order)
                            VALUES (@id, @date, @person, @post, @sort);",
                        MelronorConnection, transaction);
                    insert.Parameters.AddWithValue("@id", teamId);
                    insert.Parameters.AddWithValue("@date", date.Date);
                    insert.Parameters.AddWithValue("@person", row.PersonId);
                    insert.Parameters.AddWithValue("@post", post.Length == 0 ? DBNull.Value : post);
                    insert.Parameters.AddWithValue("@sort", sort);
                    insert.ExecuteNonQuery();
                    // sort counts only inserted rows, so skipped rows leave no gaps: three valid
                    // rows get 0, 1 and 2.
                    sort++;
                }
            }

            transaction.Commit();
            return true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not save a team date.", exception);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Reads every team's servers from the first of the current month, grouped by team id; it
    /// expects the shared connection already open and lets exceptions reach the caller. Each list
    /// keeps the query's date, slot and surname order.
    /// </summary>
    private Dictionary<int, List<WeekServer>> ReadWeeksFromThisMonth()
    {
        var map = new Dictionary<int, List<WeekServer>>();
        var monthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        using var command = new MySqlCommand(@"
                SELECT w.team_id, w.service_date, w.person_id, w.post, w.sort_order,
                       p.FirstName, p.LastName, p.PreferredName
                FROM team_week_servers w
                INNER JOIN people p ON p.PersonId = w.person_id
                WHERE w.service_date >= @start
                ORDER BY w.service_date, w.sort_order, p.LastName, p.FirstName;",
            MelronorConnection);
        command.Parameters.AddWithValue("@start", monthStart);
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            var teamId = reader.GetInt32("team_id");
            if (!map.TryGetValue(teamId, out var list))
            {
                list = new List<WeekServer>();
                map[teamId] = list;
            }

            list.Add(ReadWeek(reader));
        }

        return map;
    }

    /// <summary>
    /// Reads all members of all teams, grouped by team id, on an already open connection. Grouping
    /// keeps the global order, so each team's list is in its own sort_order then surname order.
    /// </summary>
    private Dictionary<int, List<TeamMember>> ReadAllMembers()
    {
        var map = new Dictionary<int, List<TeamMember>>();
        using var command = new MySqlCommand(@"
                SELECT m.team_id, m.person_id, m.post, m.sort_order,
                       p.FirstName, p.LastName, p.PreferredName
                FROM team_members m
                INNER JOIN people p ON p.PersonId = m.person_id
                ORDER BY m.sort_order, p.LastName, p.FirstName;",
            MelronorConnection);
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            var teamId = reader.GetInt32("team_id");
            if (!map.TryGetValue(teamId, out var list))
            {
                list = new List<TeamMember>();
                map[teamId] = list;
            }

            list.Add(new TeamMember
            {
                PersonId = reader.GetInt32("person_id"),
                Post = reader.IsDBNull(reader.GetOrdinal("post")) ? string.Empty : reader.GetString("post"),
                SortOrder = reader.GetInt32("sort_order"),
                Name = PersonName(reader)
            });
        }

        return map;
    }

    /// <summary>
    /// Maps one schedule row; the select must include service_date, person_id, post, sort_order and
    /// the three name columns PersonName reads.
    /// </summary>
    private static WeekServer ReadWeek(MySqlDataReader reader)
    {
        return new WeekServer
        {
            ServiceDate = reader.GetDateTime("service_date").Date,
            PersonId = reader.GetInt32("person_id"),
            Post = reader.IsDBNull(reader.GetOrdinal("post")) ? string.Empty : reader.GetString("post"),
            SortOrder = reader.GetInt32("sort_order"),
            Name = PersonName(reader)
        };
    }

    /// <summary>
    /// Lists everyone in people by surname for picking, skipping blank names and names
    /// IsContactDetail flags. It reads only the people table and does not call Ensure. Failure
    /// yields an empty list.
    /// </summary>
    public List<PersonChoice> People()
    {
        var result = new List<PersonChoice>();
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return result;
        }

        try
        {
            using var command = new MySqlCommand(@"
                    SELECT PersonId, FirstName, LastName, PreferredName
                    FROM people
                    ORDER BY LastName, FirstName, PersonId;",
                MelronorConnection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var name = PersonName(reader);
                if (name.Length == 0 || RecurringSlideRegistry.IsContactDetail(name))
                {
                    continue;
                }

                result.Add(new PersonChoice
                {
                    PersonId = reader.GetInt32("PersonId"),
                    Name = name
                });
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not list people for a team.", exception);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        return result;
    }

    /// <summary>Adds a team and puts the marked people on it.</summary>
    public int AddFromGroup(string? name, IReadOnlyCollection<int>? personIds)
    {
        // Returns the new team id, -1 when the name is already used, or 0 for no rights, a blank
        // name, or any failed step. The name is cut to 120 characters before the check so it is
        // compared in the form it will be stored.
        if (!TeamsEditAccess.CanEdit())
        {
            return 0;
        }

        var cleaned = (name ?? string.Empty).Trim();
        if (cleaned.Length == 0)
        {
            return 0;
        }

        if (cleaned.Length > 120)
        {
            cleaned = cleaned[..120];
        }

        if (NameTaken(cleaned))
        {
            return -1;
        }

        // AddCustom inserts the row on its own connection; Team then rereads it so Save gets a
        // full record.
        var teamId = AddCustom(cleaned);
        if (teamId <= 0)
        {
            return 0;
        }

        var team = Team(teamId);
        if (team is null)
        {
            // Removing the row just added keeps a failed create from leaving an empty team behind.
            RemoveCustom(teamId);
            return 0;
        }

        // Save refuses an empty description, so a new team borrows its name as its description.
        if (string.IsNullOrWhiteSpace(team.Description))
        {
            team.Description = cleaned;
        }

        // Ids of zero or below and repeats are dropped, first occurrence kept; ReplaceMembers
        // numbers members by list position, so only the order of this list matters.
        var seen = new HashSet<int>();
        var members = new List<TeamMember>();
        if (personIds is not null)
        {
            foreach (var personId in personIds)
            {
                if (personId > 0 && seen.Add(personId))
                {
                    members.Add(new TeamMember { PersonId = personId, SortOrder = members.Count * 10 });
                }
            }
        }

        // Passing null posts and weeks makes Save clear both, which for a new team means none; on
        // failure the team row is removed again.
        if (!Save(team, null, null, members))
        {
            RemoveCustom(teamId);
            return 0;
        }

        return teamId;
    }

    /// <summary>
    /// Compares trimmed stored names without case using the current culture. If the team list
    /// cannot be read, every name counts as free.
    /// </summary>
    private bool NameTaken(string name)
    {
        foreach (var existing in ListTeams() ?? new List<TeamRecord>())
        {
            if (string.Equals(existing.Name.Trim(), name, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Inserts a custom team with a NULL built-in key and returns its id, or 0 for no rights, a
    /// failed connection or an error; it does not check for a repeated name. A blank name becomes
    /// the text of Strings.TeamSetup_NewName_Text, and longer names are cut to the 120-character
    /// column.
    /// </summary>
    public int AddCustom(string name)
    {
        if (!TeamsEditAccess.CanEdit())
        {
            return 0;
        }

        var cleaned = (name ?? string.Empty).Trim();
        if (cleaned.Length == 0)
        {
            cleaned = Strings.TeamSetup_NewName_Text;
        }

        if (cleaned.Length > 120)
        {
            cleaned = cleaned[..120];
        }

        if (!Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return 0;
        }

        try
        {
            // New teams sort after all others: if the largest sort_order is 60, this team gets 70.
            var sort = NextSort();
            // The slug is made from the name and then made unique, since the slug column has a
            // unique key.
            var slug = UniqueSlug(TeamCatalog.SlugFromName(cleaned));
            using var command = new MySqlCommand(@"
                    INSERT INTO teams (slug, name, active, sort_order, include_on_slide, website_visibility, built_in_key)
                    VALUES (@slug, @name, 1, @sort, 0, 'hidden', NULL);",
                MelronorConnection);
            command.Parameters.AddWithValue("@slug", slug);
            command.Parameters.AddWithValue("@name", cleaned);
            command.Parameters.AddWithValue("@sort", sort);
            command.ExecuteNonQuery();
            // LastInsertedId is the auto-increment team_id of the row just inserted.
            return (int)command.LastInsertedId;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not add a team.", exception);
            return 0;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Deletes a custom team's posts, members, schedule and row in one transaction; returns false
    /// for a built-in or unknown team, no rights, or an error.
    /// </summary>
    public bool RemoveCustom(int teamId)
    {
        if (!TeamsEditAccess.CanEdit())
        {
            return false;
        }

        if (teamId <= 0 || !Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }

        try
        {
            using var transaction = MelronorConnection.BeginTransaction();
            using (var check = new MySqlCommand(
                "SELECT built_in_key FROM teams WHERE team_id = @id;",
                MelronorConnection, transaction))
            {
                check.Parameters.AddWithValue("@id", teamId);
                var rowFound = MemberFieldRead.TryText(check, out var builtInKey);
                if (!IsCustomBuiltInKey(rowFound, builtInKey))
                {
                    transaction.Rollback();
                    return false;
                }
            }

            // Child rows go first, then the team row. Table names come from this fixed array, so
            // only these three are ever joined into the SQL text.
            foreach (var table in new[] { "team_posts", "team_members", "team_week_servers" })
            {
                using var posts = new MySqlCommand(
                    "DELETE FROM " + table + " WHERE team_id = @id;",
                    MelronorConnection, transaction);
                posts.Parameters.AddWithValue("@id", teamId);
                posts.ExecuteNonQuery();
            }

            // The built_in_key IS NULL condition repeats the earlier check inside the DELETE
            // itself.
            using var command = new MySqlCommand(
                "DELETE FROM teams WHERE team_id = @id AND built_in_key IS NULL;",
                MelronorConnection, transaction);
            command.Parameters.AddWithValue("@id", teamId);
            command.ExecuteNonQuery();
            transaction.Commit();
            return true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not remove a team.", exception);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Writes a team's settings and replaces its posts, and for custom teams also its schedule from
    /// this month on and its members, all in one transaction. Returns false without edit rights,
    /// for an id of zero or below, a name blank or over 120 characters, a description that
    /// normalizes to empty, an unknown row, or an error.
    /// </summary>
    public bool Save(TeamRecord team, IReadOnlyList<string>? posts, IReadOnlyList<WeekServer>? weeks,
        IReadOnlyList<TeamMember>? members)
    {
        if (!TeamsEditAccess.CanEdit())
        {
            return false;
        }

        if (team is null || team.TeamId <= 0)
        {
            return false;
        }

        var cleanName = (team.Name ?? string.Empty).Trim();
        if (cleanName.Length == 0 || cleanName.Length > 120)
        {
            return false;
        }

        // The normalized description is written back to the caller's record before any database
        // work, so the record changes even if the save later fails.
        var cleanDescription = TeamCatalog.NormalizeDescription(team.Description);
        if (cleanDescription.Length == 0)
        {
            return false;
        }

        team.Description = cleanDescription;

        if (!Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return false;
        }

        try
        {
            using var transaction = MelronorConnection.BeginTransaction();
            // custom decides below whether weeks and members are replaced; built-in teams take
            // their rosters from other tables, as RosterSql shows.
            bool custom;
            using (var check = new MySqlCommand(
                "SELECT built_in_key FROM teams WHERE team_id = @id;",
                MelronorConnection, transaction))
            {
                check.Parameters.AddWithValue("@id", team.TeamId);
                var rowFound = MemberFieldRead.TryText(check, out var builtInKey);
                // An unknown row is rejected here, before IsCustomBuiltInKey, so that a false from
                // it can only mean a built-in team, which may still be saved.
                if (!rowFound)
                {
                    transaction.Rollback();
                    return false;
                }

                custom = IsCustomBuiltInKey(rowFound, builtInKey);
            }

            using (var command = new MySqlCommand(@"
                    UPDATE teams
                    SET name = @name,
                        active = @active,
                        sort_order = @sort,
                        include_on_slide = @slide,
                        website_visibility = @visibility,
                        description = @description,
                        tab_name = @tab,
                        open_for_signup = @signup,
                        reminder_days = @remind,
                        skip_swap_approval = @skip,
                        leader_person_id = @leader,
                        unfilled_alert = @unfilled
                    WHERE team_id = @id;",
                MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@name", cleanName);
                command.Parameters.AddWithValue("@active", team.Active ? 1 : 0);
                command.Parameters.AddWithValue("@sort", team.SortOrder);
                command.Parameters.AddWithValue("@slide", team.IncludeOnSlide ? 1 : 0);
                command.Parameters.AddWithValue("@visibility", TeamCatalog.NormalizeVisibility(team.WebsiteVisibility));
                command.Parameters.AddWithValue("@description", cleanDescription);
                // The tab name is normalized and written back to the record, and an empty result
                // is stored as NULL.
                var cleanTab = TeamCatalog.NormalizeTabName(team.TabName);
                team.TabName = cleanTab;
                command.Parameters.AddWithValue("@tab", cleanTab.Length == 0 ? DBNull.Value : cleanTab);
                command.Parameters.AddWithValue("@signup", team.OpenForSignup ? 1 : 0);
                // ClampDays keeps the stored reminder days within the range VolunteerRules sets,
                // the same step ReadTeam applies on reading.
                command.Parameters.AddWithValue("@remind", VolunteerRules.ClampDays(team.ReminderDays));
                command.Parameters.AddWithValue("@skip", team.SkipSwapApproval ? 1 : 0);
                // A leader id of zero or below is stored as NULL; ReadInt turns NULL back into 0.
                command.Parameters.AddWithValue("@leader", team.LeaderPersonId > 0 ? team.LeaderPersonId : DBNull.Value);
                command.Parameters.AddWithValue("@unfilled", team.AlertLeader ? 1 : 0);
                command.Parameters.AddWithValue("@id", team.TeamId);
                command.ExecuteNonQuery();
            }

            // Posts are replaced for every team, built-in or custom; passing null deletes them
            // all.
            ReplacePosts(transaction, team.TeamId, posts);

            if (custom)
            {
                ReplaceWeeks(transaction, team.TeamId, weeks);
                ReplaceMembers(transaction, team.TeamId, members);
            }

            transaction.Commit();
            return true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not save a team.", exception);
            return false;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// One preview entry per active custom team marked for slides, keyed by TeamCatalog.PreviewKey;
    /// teams whose key comes back empty are left out, and every entry starts as included.
    /// </summary>
    public List<AnnouncementPreviewSlide> CustomPreviewSlides()
    {
        var result = new List<AnnouncementPreviewSlide>();
        foreach (var team in IncludedCustom())
        {
            var key = TeamCatalog.PreviewKey(team.TeamId);
            if (key.Length == 0)
            {
                continue;
            }

            result.Add(new AnnouncementPreviewSlide
            {
                Key = key,
                Title = team.Name,
                Included = true
            });
        }

        return result;
    }

    /// <summary>Active custom teams marked for the slides, each with their dates for the month.</summary>
    public List<CustomSlide> CustomSlidesForMonth(int year, int month)
    {
        // Only the month is checked here; a bad year makes MonthBody's date throw inside its own
        // try and give an empty body.
        var result = new List<CustomSlide>();
        if (month < 1 || month > 12)
        {
            return result;
        }

        // IncludedCustom has closed its connection before this loop, and MonthBody opens and
        // closes one per team.
        foreach (var team in IncludedCustom())
        {
            result.Add(new CustomSlide
            {
                TeamId = team.TeamId,
                Name = team.Name,
                Body = MonthBody(team.TeamId, year, month)
            });
        }

        return result;
    }

    /// <summary>
    /// Active custom teams marked for slides, in sort order; a failed read gives an empty list
    /// rather than null, so the slide methods need no null check.
    /// </summary>
    private List<TeamRecord> IncludedCustom()
    {
        return ReadTeams("Could not read custom team slides.", new List<TeamRecord>(), () =>
        {
            var result = new List<TeamRecord>();
            using var command = new MySqlCommand(
                "SELECT " + TeamColumnSql(string.Empty) + @"
                    FROM teams
                    WHERE active = 1 AND include_on_slide = 1 AND built_in_key IS NULL
                    ORDER BY sort_order, name, team_id;",
                MelronorConnection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                result.Add(ReadTeam(reader));
            }

            return result;
        });
    }

    /// <summary>
    /// Builds a slide body for one team and month: one dated line per scheduled server, or, when
    /// the month has none, one undated line per member. It relies on the caller having run Ensure
    /// and returns an empty string on any failure.
    /// </summary>
    private string MonthBody(int teamId, int year, int month)
    {
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return string.Empty;
        }

        try
        {
            var lines = new List<string>();
            var start = new DateTime(year, month, 1);
            var end = start.AddMonths(1);

            using (var command = new MySqlCommand(@"
                    SELECT w.service_date, w.post, p.FirstName, p.LastName, p.PreferredName
                    FROM team_week_servers w
                    INNER JOIN people p ON p.PersonId = w.person_id
                    WHERE w.team_id = @id AND w.service_date >= @start AND w.service_date < @next
                    ORDER BY w.service_date, w.sort_order, p.LastName, p.FirstName;",
                MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", teamId);
                command.Parameters.AddWithValue("@start", start);
                command.Parameters.AddWithValue("@next", end);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var line = TeamCatalog.ScheduleLine(
                        reader.GetDateTime("service_date").Date,
                        PersonName(reader),
                        reader.IsDBNull(reader.GetOrdinal("post")) ? string.Empty : reader.GetString("post"));
                    // ScheduleLine can return an empty string, and such lines are dropped.
                    if (line.Length > 0)
                    {
                        lines.Add(line);
                    }
                }
            }

            // The member fallback runs only when no dated line was produced, so a month with any
            // schedule never mixes in members.
            if (lines.Count == 0)
            {
                using var membersCommand = new MySqlCommand(@"
                        SELECT m.post, p.FirstName, p.LastName, p.PreferredName
                        FROM team_members m
                        INNER JOIN people p ON p.PersonId = m.person_id
                        WHERE m.team_id = @id
                        ORDER BY m.sort_order, p.LastName, p.FirstName;",
                    MelronorConnection);
                membersCommand.Parameters.AddWithValue("@id", teamId);
                using var reader = membersCommand.ExecuteReader();
                while (reader.Read())
                {
                    var line = TeamCatalog.ScheduleLine(
                        null,
                        PersonName(reader),
                        reader.IsDBNull(reader.GetOrdinal("post")) ? string.Empty : reader.GetString("post"));
                    if (line.Length > 0)
                    {
                        lines.Add(line);
                    }
                }
            }

            // Lines are joined with the platform newline; no lines gives an empty string.
            return string.Join(Environment.NewLine, lines);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not build a custom team slide.", exception);
            return string.Empty;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>Returns the team row id for a known built-in team key, or 0.</summary>
    public int TeamIdForBuiltIn(string key)
    {
        // Looks up the row id for a trimmed built-in key; returns 0 for a blank key, no row, a
        // failed connection or an error. The unique key on built_in_key allows at most one match.
        if (string.IsNullOrWhiteSpace(key) || !Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return 0;
        }

        try
        {
            using var command = new MySqlCommand(
                "SELECT team_id FROM teams WHERE built_in_key = @key LIMIT 1;",
                MelronorConnection);
            command.Parameters.AddWithValue("@key", key.Trim());
            var value = command.ExecuteScalar();
            if (value is null || value is DBNull)
            {
                return 0;
            }

            // The scalar is converted with the invariant culture in case the driver hands back a
            // type other than int.
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read a built-in team.", exception);
            return 0;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>True only when the list could be read and holds the team.</summary>
    public bool TeamExists(int teamId)
    {
        // Reads the whole team list; a failed read gives false, the same answer as an absent team.
        if (teamId <= 0)
        {
            return false;
        }

        var teams = ListTeams();
        if (teams is null)
        {
            return false;
        }

        foreach (var team in teams)
        {
            if (team.TeamId == teamId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>The person ids on the team's roster.</summary>
    public int[] RosterIds(int teamId)
    {
        // Copies ids from Roster, which already drops zero and repeats, so the array keeps
        // Roster's surname order.
        var result = new List<int>();
        foreach (var person in Roster(teamId))
        {
            if (person.PersonId > 0)
            {
                result.Add(person.PersonId);
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Scans the full team list for the id; null for an unknown id or a failed read. Each call runs
    /// a complete ReadTeams.
    /// </summary>
    public TeamRecord? Team(int teamId)
    {
        foreach (var team in ListTeams() ?? new List<TeamRecord>())
        {
            if (team.TeamId == teamId)
            {
                return team;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first active team whose trimmed name matches without case, in list order of
    /// sort_order, name and id; inactive teams never match, and a blank name gives null.
    /// </summary>
    public TeamRecord? FindActiveByName(string? name)
    {
        var cleaned = (name ?? string.Empty).Trim();
        if (cleaned.Length == 0)
        {
            return null;
        }

        foreach (var team in ListTeams() ?? new List<TeamRecord>())
        {
            if (team.Active
                && string.Equals(team.Name.Trim(), cleaned, StringComparison.CurrentCultureIgnoreCase))
            {
                return team;
            }
        }

        return null;
    }

    /// <summary>
    /// Lists the people on a team: the team row decides which RosterSql query runs, and each person
    /// appears once with a display name. The two attempts mirror ReadTeams: a dropped connection or
    /// a missing column on the first attempt retries, while a second failure or any other error
    /// returns early. Unlike ReadTeams, this does not reset _omitOptionalTeamColumns when it
    /// starts.
    /// </summary>
    public List<PersonChoice> Roster(int teamId)
    {
        var result = new List<PersonChoice>();
        if (teamId <= 0)
        {
            return result;
        }

        for (var attempt = 1; attempt <= 2; attempt++)
        {
            // Cleared at each attempt so rows from a failed first read are not repeated.
            result.Clear();
            // Only an attempt that opened the connection disconnects; Ensure closes its own.
            var connected = false;
            try
            {
                if (!Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
                {
                    return result;
                }

                connected = true;
                // An unknown team id gives an empty roster.
                var team = ReadTeamById(teamId);
                if (team is null)
                {
                    return result;
                }

                // Built-in queries take no parameters and only the custom branch uses @id, which
                // is why the parameter is added only when the text contains it.
                var sql = RosterSql(team.BuiltInKey);
                using var command = new MySqlCommand(sql, MelronorConnection);
                if (sql.Contains("@id", StringComparison.Ordinal))
                {
                    command.Parameters.AddWithValue("@id", teamId);
                }

                using var reader = command.ExecuteReader();
                var seen = new HashSet<int>();
                while (reader.Read())
                {
                    var id = reader.IsDBNull(reader.GetOrdinal("PersonId")) ? 0 : reader.GetInt32("PersonId");
                    // A NULL id reads as 0 and is skipped, and seen drops repeats even though
                    // every query uses DISTINCT.
                    if (id <= 0 || !seen.Add(id))
                    {
                        continue;
                    }

                    var name = PersonName(reader);
                    if (name.Length == 0 || RecurringSlideRegistry.IsContactDetail(name))
                    {
                        // Blank names and names flagged by IsContactDetail are replaced by the
                        // label from Strings.TeamMessage_Member_Text, so the person stays on the
                        // roster without that text.
                        name = Strings.TeamMessage_Member_Text;
                    }

                    result.Add(new PersonChoice { PersonId = id, Name = name });
                }

                return result;
            }
            catch (Exception exception) when (attempt == 1 && MysqlResultRead.ShouldRetry(exception))
            {
                SimpleFileLogger.WriteWarning(
                    "Could not read a team roster. The connection dropped while the result was being read. LorleVel will try once more.",
                    exception);
            }
            catch (Exception exception) when (attempt == 1 && MysqlResultRead.IsMissingResultColumn(exception))
            {
                // With the flag set and _ready cleared, the second attempt's Ensure reruns the
                // schema steps and ReadTeamById selects only the base columns.
                _omitOptionalTeamColumns = true;
                _ready = false;
                SimpleFileLogger.WriteWarning(
                    "Could not read a team roster. A team column was missing from the result. LorleVel will add it when it can and read again without that column.",
                    exception);
            }
            catch (Exception exception) when (MysqlResultRead.ShouldRetry(exception)
                || MysqlResultRead.IsMissingResultColumn(exception))
            {
                SimpleFileLogger.WriteWarning(
                    "Could not read a team roster. LorleVel did not email this.",
                    exception);
                // A second failure of either known kind is logged as a warning only, and the list
                // is returned as it stands.
                return result;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read a team roster.", exception);
                return result;
            }
            finally
            {
                if (connected)
                {
                    DisconnectFromMySqlDatabase();
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Saves an availability ask with one token per person.
    /// Returns the request id and fills tokens for the people it was saved for.
    /// </summary>
    public int CreateAvailability(int teamId, IReadOnlyList<DateTime> dates, string? message,
        IReadOnlyList<int>? personIds, out Dictionary<int, string> tokens)
    {
        // tokens is assigned first so the out value is valid on every return path.
        tokens = new Dictionary<int, string>();
        var stored = TeamNotifyGroups.FormatStoredDates(dates);
        // Nothing is saved when the dates format to an empty string, the team id is zero or below,
        // or no people are given.
        if (teamId <= 0 || stored.Length == 0 || personIds is null || personIds.Count == 0)
        {
            return 0;
        }

        if (!Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return 0;
        }

        // The message is cut to the 1000-character column, and a blank one is stored as NULL.
        var cleanMessage = (message ?? string.Empty).Trim();
        if (cleanMessage.Length > 1000)
        {
            cleanMessage = cleanMessage[..1000];
        }

        try
        {
            // The ask row and every response row commit together, so no ask is stored without its
            // tokens.
            using var transaction = MelronorConnection.BeginTransaction();
            long requestId;
            using (var command = new MySqlCommand(@"
                    INSERT INTO team_availability_requests (team_id, service_dates, message)
                    VALUES (@team, @dates, @message);",
                MelronorConnection, transaction))
            {
                command.Parameters.AddWithValue("@team", teamId);
                command.Parameters.AddWithValue("@dates", stored);
                command.Parameters.AddWithValue("@message",
                    cleanMessage.Length == 0 ? DBNull.Value : cleanMessage);
                command.ExecuteNonQuery();
                requestId = command.LastInsertedId;
            }

            var seen = new HashSet<int>();
            foreach (var personId in personIds)
            {
                if (personId <= 0 || !seen.Add(personId))
                {
                    continue;
                }

                // 32 random bytes become 64 lowercase hex characters, filling the CHAR(64) token
                // column, whose unique key rejects a repeat.
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
                using var insert = new MySqlCommand(@"
                        INSERT INTO team_availability_responses (request_id, person_id, token)
                        VALUES (@request, @person, @token);",
                    MelronorConnection, transaction);
                insert.Parameters.AddWithValue("@request", requestId);
                insert.Parameters.AddWithValue("@person", personId);
                insert.Parameters.AddWithValue("@token", token);
                insert.ExecuteNonQuery();
                tokens[personId] = token;
            }

            // If every id was zero, negative or repeated, the ask itself is rolled back and 0
            // returned.
            if (tokens.Count == 0)
            {
                transaction.Rollback();
                return 0;
            }

            transaction.Commit();
            return (int)requestId;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not save an availability ask.", exception);
            // Clearing tokens on failure means the caller gets no tokens for rows that were never
            // committed.
            tokens.Clear();
            return 0;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>Newest asks for one team.</summary>
    public List<AvailabilityRequest> AvailabilityRequests(int teamId)
    {
        // Returns at most the 30 newest asks for a team, newest first; the stored date text is
        // parsed back into dates and a NULL message becomes empty. Failures give an empty list.
        var result = new List<AvailabilityRequest>();
        if (teamId <= 0 || !Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return result;
        }

        try
        {
            using var command = new MySqlCommand(@"
                    SELECT request_id, service_dates, message
                    FROM team_availability_requests
                    WHERE team_id = @id
                    ORDER BY request_id DESC
                    LIMIT 30;",
                MelronorConnection);
            command.Parameters.AddWithValue("@id", teamId);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                result.Add(new AvailabilityRequest
                {
                    RequestId = reader.GetInt32("request_id"),
                    Dates = TeamNotifyGroups.ParseStoredDates(reader.IsDBNull(reader.GetOrdinal("service_dates"))
                        ? string.Empty
                        : reader.GetString("service_dates")),
                    Message = reader.IsDBNull(reader.GetOrdinal("message"))
                        ? string.Empty
                        : reader.GetString("message")
                });
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read availability asks.", exception);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        return result;
    }

    /// <summary>Everyone the ask went to, with their answer if they have one. Sorted by last name.</summary>
    public List<AvailabilityAnswer> AvailabilityAnswers(int requestId)
    {
        // Returns each response row joined to its person, sorted by surname; the answer passes
        // through NormalizeAnswer, with a NULL answer handed over as empty text. Failures give an
        // empty list.
        var result = new List<AvailabilityAnswer>();
        if (requestId <= 0 || !Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return result;
        }

        try
        {
            using var command = new MySqlCommand(@"
                    SELECT a.person_id, a.answer, a.note, p.FirstName, p.LastName, p.PreferredName
                    FROM team_availability_responses a
                    INNER JOIN people p ON p.PersonId = a.person_id
                    WHERE a.request_id = @id
                    ORDER BY p.LastName, p.FirstName, a.person_id;",
                MelronorConnection);
            command.Parameters.AddWithValue("@id", requestId);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var name = PersonName(reader);
                // Same name fallback as Roster: a blank or contact-like name becomes the generic
                // member label.
                if (name.Length == 0 || RecurringSlideRegistry.IsContactDetail(name))
                {
                    name = Strings.TeamMessage_Member_Text;
                }

                result.Add(new AvailabilityAnswer
                {
                    PersonId = reader.GetInt32("person_id"),
                    Name = name,
                    Answer = TeamNotifyGroups.NormalizeAnswer(reader.IsDBNull(reader.GetOrdinal("answer"))
                        ? string.Empty
                        : reader.GetString("answer")),
                    Note = reader.IsDBNull(reader.GetOrdinal("note"))
                        ? string.Empty
                        : reader.GetString("note")
                });
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read availability answers.", exception);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        return result;
    }

    /// <summary>
    /// Puts every person who answered yes onto each date of the ask, skipping dates a blockout
    /// covers for that person. The first connection reads the ask, its team and the yes answers;
    /// blocks are then looked up and, for nursery or security, their schedule table is created; a
    /// second connection does the inserts. Built-in teams other than nursery and security get
    /// UseTab and nothing is written.
    /// </summary>
    public AssignYesResult AssignYes(int requestId)
    {
        if (!TeamsEditAccess.CanEdit())
        {
            return AssignYesResult.Failed;
        }

        if (requestId <= 0 || !Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return AssignYesResult.Failed;
        }

        int teamId;
        string builtInKey;
        List<DateTime> dates = new();
        var candidates = new List<int>();

        try
        {
            using (var command = new MySqlCommand(@"
                    SELECT r.team_id, r.service_dates, t.built_in_key
                    FROM team_availability_requests r
                    INNER JOIN teams t ON t.team_id = r.team_id
                    WHERE r.request_id = @id;",
                MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", requestId);
                using var reader = command.ExecuteReader();
                // An unknown request id, or one whose team row is gone, reads no row and fails.
                if (!reader.Read())
                {
                    return AssignYesResult.Failed;
                }

                teamId = reader.GetInt32("team_id");
                builtInKey = reader.IsDBNull(reader.GetOrdinal("built_in_key"))
                    ? string.Empty
                    : reader.GetString("built_in_key");
                dates = TeamNotifyGroups.ParseStoredDates(reader.IsDBNull(reader.GetOrdinal("service_dates"))
                    ? string.Empty
                    : reader.GetString("service_dates"));
            }

            // Custom teams have an empty key and fall through to team_week_servers; nursery and
            // security go to their own tables.
            if (builtInKey != "nursery" && builtInKey != "security" && builtInKey.Length != 0)
            {
                return AssignYesResult.UseTab;
            }

            // An ask whose stored dates parse to nothing has nothing to assign.
            if (dates.Count == 0)
            {
                return AssignYesResult.None;
            }

            // Only answers stored exactly as yes count; the unique key on request and person means
            // each person appears once.
            using (var command = new MySqlCommand(@"
                    SELECT person_id FROM team_availability_responses
                    WHERE request_id = @id AND answer = 'yes';",
                MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", requestId);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    candidates.Add(reader.GetInt32("person_id"));
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read yes answers.", exception);
            return AssignYesResult.Failed;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        // The first connection is closed by now, so the blockout lookups and table creation below
        // run without it held.
        if (candidates.Count == 0)
        {
            return AssignYesResult.None;
        }

        // blockedCount only chooses between Added and Partial, or Blocked and None. For example,
        // two yes answers over three dates with one person blocked on one date: if SkippedPairs
        // reports that one pair and PersonBlocked skips the same pair, wrote ends at 5 and the
        // result is Partial.
        var blocks = BlockoutDatabase.Instance.Covering(candidates, dates);
        var blockedCount = BlockoutRules.SkippedPairs(candidates, dates, blocks).Count;

        // Nursery and Security keep their servers in their own tables.
        if (builtInKey == "nursery")
        {
            NurseryScheduleDatabase.Instance.CreateNurseryScheduleTable();
        }
        else if (builtInKey == "security")
        {
            SecurityScheduleDatabase.Instance.CreateSecurityScheduleTable();
        }

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            return AssignYesResult.Failed;
        }

        try
        {
            // Counts the pairs that were not blocked.
            var wrote = 0;

            foreach (var date in dates)
            {
                foreach (var personId in candidates)
                {
                    // Ids of zero or below and pairs PersonBlocked reports are skipped and not
                    // counted in wrote.
                    if (personId <= 0 || BlockoutRules.PersonBlocked(personId, date, blocks))
                    {
                        continue;
                    }

                    // wrote counts pairs sent to the database; INSERT IGNORE may skip a pair
                    // already scheduled, and that pair still counts.
                    wrote++;

                    // INSERT IGNORE leaves existing rows as they are, and sort_order 1000 places
                    // the added people after rows numbered from 0.
                    var insert = builtInKey switch
                    {
                        "nursery" => @"INSERT IGNORE INTO nursery_week_servers (service_date, person_id, sort_order)
                                VALUES (@date, @person, 1000);",
                        "security" => @"INSERT IGNORE INTO security_week_servers (service_date, person_id, sort_order, post)
                                    VALUES (@date, @person, 1000, NULL);",
                        _ => @"INSERT IGNORE INTO team_week_servers (team_id, service_date, person_id, post, sort_order)
                                    VALUES (@team, @date, @person, NULL, 1000);"
                    };

                    using var command = new MySqlCommand(insert, MelronorConnection);
                    command.Parameters.AddWithValue("@date", date.Date);
                    command.Parameters.AddWithValue("@person", personId);
                    command.Parameters.AddWithValue("@team", teamId);
                    command.ExecuteNonQuery();
                }
            }

            // No pair written: Blocked when any pair was blocked, otherwise None, for example when
            // every candidate id was zero or below.
            if (wrote == 0)
            {
                return blockedCount > 0 ? AssignYesResult.Blocked : AssignYesResult.None;
            }

            return blockedCount > 0 ? AssignYesResult.Partial : AssignYesResult.Added;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not assign yes answers.", exception);
            return AssignYesResult.Failed;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>
    /// Reads one team row on the already open connection; null when the id has no row. Exceptions
    /// go to the caller, Roster.
    /// </summary>
    private TeamRecord? ReadTeamById(int teamId)
    {
        using var command = new MySqlCommand(
            "SELECT " + TeamColumnSql(string.Empty) + " FROM teams WHERE team_id = @id;",
            MelronorConnection);
        command.Parameters.AddWithValue("@id", teamId);
        using var reader = command.ExecuteReader();
        return reader.Read() ? ReadTeam(reader) : null;
    }

    /// <summary>
    /// Chooses the roster query by built-in key. Nursery and security list everyone ever scheduled
    /// in their tables; deacons, trustees and military list people whose assignment has no end date
    /// or ends today or later, and staff uses the termination date the same way. Any other key,
    /// including a custom team's empty key, unions this team's members and its servers from any
    /// date. Every branch returns PersonId and the name columns PersonName reads.
    /// </summary>
    private static string RosterSql(string builtIn)
    {
        return builtIn switch
        {
            "nursery" => @"
                    SELECT DISTINCT p.PersonId, p.FirstName, p.LastName, p.PreferredName
                    FROM nursery_week_servers n
                    INNER JOIN people p ON p.PersonId = n.person_id
                    ORDER BY p.LastName, p.FirstName, p.PersonId",
            "security" => @"
                    SELECT DISTINCT p.PersonId, p.FirstName, p.LastName, p.PreferredName
                    FROM security_week_servers n
                    INNER JOIN people p ON p.PersonId = n.person_id
                    ORDER BY p.LastName, p.FirstName, p.PersonId",
            "deacons" => @"
                    SELECT DISTINCT p.PersonId, p.FirstName, p.LastName, p.PreferredName
                    FROM deacon_assignments a
                    INNER JOIN people p ON p.PersonId = a.person_id
                    WHERE a.end_date IS NULL OR a.end_date >= CURDATE()
                    ORDER BY p.LastName, p.FirstName, p.PersonId",
            "trustees" => @"
                    SELECT DISTINCT p.PersonId, p.FirstName, p.LastName, p.PreferredName
                    FROM trustee_assignments a
                    INNER JOIN people p ON p.PersonId = a.person_id
                    WHERE a.end_date IS NULL OR a.end_date >= CURDATE()
                    ORDER BY p.LastName, p.FirstName, p.PersonId",
            "staff" => @"
                    SELECT DISTINCT p.PersonId, p.FirstName, p.LastName, p.PreferredName
                    FROM staff_assignments a
                    INNER JOIN people p ON p.PersonId = a.person_id
                    WHERE a.date_terminated IS NULL OR a.date_terminated >= CURDATE()
                    ORDER BY p.LastName, p.FirstName, p.PersonId",
            "military" => @"
                    SELECT DISTINCT p.PersonId, p.FirstName, p.LastName, p.PreferredName
                    FROM military_members m
                    INNER JOIN people p ON p.PersonId = m.person_id
                    WHERE m.person_id IS NOT NULL
                      AND (m.end_date IS NULL OR m.end_date >= CURDATE())
                    ORDER BY p.LastName, p.FirstName, p.PersonId",
            _ => @"
                    SELECT DISTINCT p.PersonId, p.FirstName, p.LastName, p.PreferredName
                    FROM (
                        SELECT person_id FROM team_members WHERE team_id = @id
                        UNION
                        SELECT person_id FROM team_week_servers WHERE team_id = @id
                    ) r
                    INNER JOIN people p ON p.PersonId = r.person_id
                    ORDER BY p.LastName, p.FirstName, p.PersonId"
        };
    }

    /// <summary>
    /// Creates the six team tables when absent; CREATE TABLE IF NOT EXISTS leaves an existing table
    /// unchanged, which is why Ensure follows with TryAddColumn.
    /// </summary>
    private void CreateTables()
    {
        // MySQL unique keys allow several NULLs, so uq_teams_builtin permits any number of custom
        // teams while keeping one row per built-in key. The slug key is why AddCustom runs
        // UniqueSlug.
        EnsureOne(@"
                CREATE TABLE IF NOT EXISTS teams (
                    team_id INT NOT NULL AUTO_INCREMENT,
                    slug VARCHAR(64) NOT NULL,
                    name VARCHAR(120) NOT NULL,
                    tab_name VARCHAR(40) NULL,
                    active TINYINT(1) NOT NULL DEFAULT 1,
                    sort_order INT NOT NULL DEFAULT 0,
                    include_on_slide TINYINT(1) NOT NULL DEFAULT 0,
                    website_visibility VARCHAR(16) NOT NULL DEFAULT 'hidden',
                    built_in_key VARCHAR(32) NULL,
                    description VARCHAR(1000) NULL,
                    open_for_signup TINYINT(1) NOT NULL DEFAULT 0,
                    reminder_days INT NOT NULL DEFAULT 2,
                    skip_swap_approval TINYINT(1) NOT NULL DEFAULT 0,
                    leader_person_id INT NULL,
                    unfilled_alert TINYINT(1) NOT NULL DEFAULT 0,
                    PRIMARY KEY (team_id),
                    UNIQUE KEY uq_teams_slug (slug),
                    UNIQUE KEY uq_teams_builtin (built_in_key)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

        EnsureOne(@"
                CREATE TABLE IF NOT EXISTS team_posts (
                    post_id INT NOT NULL AUTO_INCREMENT,
                    team_id INT NOT NULL,
                    name VARCHAR(80) NOT NULL,
                    sort_order INT NOT NULL DEFAULT 0,
                    PRIMARY KEY (post_id),
                    KEY idx_team_posts_team (team_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

        EnsureOne(@"
                CREATE TABLE IF NOT EXISTS team_members (
                    member_id INT NOT NULL AUTO_INCREMENT,
                    team_id INT NOT NULL,
                    person_id INT NOT NULL,
                    post VARCHAR(80) NULL,
                    sort_order INT NOT NULL DEFAULT 0,
                    PRIMARY KEY (member_id),
                    UNIQUE KEY uq_team_member (team_id, person_id),
                    KEY idx_team_members_person (person_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

        // The unique key on team, date and person is why ReplaceDate and ReplaceWeeks drop repeats
        // and AssignYes uses INSERT IGNORE.
        EnsureOne(@"
                CREATE TABLE IF NOT EXISTS team_week_servers (
                    assignment_id INT NOT NULL AUTO_INCREMENT,
                    team_id INT NOT NULL,
                    service_date DATE NOT NULL,
                    person_id INT NOT NULL,
                    post VARCHAR(80) NULL,
                    sort_order INT NOT NULL DEFAULT 0,
                    PRIMARY KEY (assignment_id),
                    UNIQUE KEY uq_team_week (team_id, service_date, person_id),
                    KEY idx_team_week_date (service_date)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

        EnsureOne(@"
                CREATE TABLE IF NOT EXISTS team_availability_requests (
                    request_id INT NOT NULL AUTO_INCREMENT,
                    team_id INT NOT NULL,
                    service_dates VARCHAR(500) NOT NULL,
                    message VARCHAR(1000) NULL,
                    created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    PRIMARY KEY (request_id),
                    KEY idx_team_avail_team (team_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

        // One response row per person per ask, and tokens unique across all asks.
        EnsureOne(@"
                CREATE TABLE IF NOT EXISTS team_availability_responses (
                    response_id INT NOT NULL AUTO_INCREMENT,
                    request_id INT NOT NULL,
                    person_id INT NOT NULL,
                    token CHAR(64) NOT NULL,
                    answer VARCHAR(8) NULL,
                    note VARCHAR(500) NULL,
                    answered_at DATETIME NULL,
                    PRIMARY KEY (response_id),
                    UNIQUE KEY uq_avail_person (request_id, person_id),
                    UNIQUE KEY uq_avail_token (token),
                    KEY idx_avail_person (person_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");
    }

    /// <summary>
    /// Runs one CREATE statement through TryEnsureTable on the connection Ensure opened.
    /// </summary>
    private void EnsureOne(string sql)
    {
        using var command = new MySqlCommand(sql, MelronorConnection);
        TryEnsureTable(command);
    }

    /// <summary>
    /// Inserts one row per key in TeamSlideChoices.Keys, with the slug equal to the key and the
    /// slide flag taken from the older slide notes when one exists for that key, otherwise from the
    /// default. It then adds the default security posts and fills blank built-in descriptions.
    /// </summary>
    private void SeedBuiltIns()
    {
        var notes = ReadSlideNotes();

        foreach (var key in TeamSlideChoices.Keys)
        {
            var name = BuiltInName(key);
            var onSlide = notes.TryGetValue(key, out var seeded) ? seeded : TeamSlideChoices.DefaultOn(key);

            // The NOT EXISTS guard skips a key whose row exists or whose slug a custom team
            // already took, so reruns insert nothing and raise no unique-key error.
            using var command = new MySqlCommand(@"
                    INSERT INTO teams (slug, name, active, sort_order, include_on_slide, website_visibility, built_in_key)
                    SELECT @slug, @name, 1, @sort, @slide, 'hidden', @key
                    FROM DUAL
                    WHERE NOT EXISTS (
                        SELECT 1 FROM teams WHERE built_in_key = @key OR slug = @slug
                    );",
                MelronorConnection);
            command.Parameters.AddWithValue("@slug", key);
            command.Parameters.AddWithValue("@name", name);
            command.Parameters.AddWithValue("@sort", BuiltInSort(key));
            command.Parameters.AddWithValue("@slide", onSlide ? 1 : 0);
            command.Parameters.AddWithValue("@key", key);
            command.ExecuteNonQuery();
        }

        SeedSecurityPosts();
        FillBlankBuiltInDescriptions();
    }

    /// <summary>
    /// Fills a default description only where a built-in row's description is NULL or blank, so
    /// edited descriptions stay; keys with no default are skipped.
    /// </summary>
    private void FillBlankBuiltInDescriptions()
    {
        foreach (var key in TeamSlideChoices.Keys)
        {
            var description = TeamCatalog.DefaultDescription(key);
            if (description.Length == 0)
            {
                continue;
            }

            using var command = new MySqlCommand(@"
                    UPDATE teams
                    SET description = @description
                    WHERE built_in_key = @key
                      AND (description IS NULL OR TRIM(description) = '');",
                MelronorConnection);
            command.Parameters.AddWithValue("@description", description);
            command.Parameters.AddWithValue("@key", key);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Adds default posts to the security team only while it has none. The check runs each time
    /// Ensure does its work, so a security team saved with no posts gets them back the next time
    /// those steps run.
    /// </summary>
    private void SeedSecurityPosts()
    {
        int teamId;
        using (var find = new MySqlCommand(
            "SELECT team_id FROM teams WHERE built_in_key = 'security' LIMIT 1;",
            MelronorConnection))
        {
            var value = find.ExecuteScalar();
            if (value is null || value is DBNull)
            {
                return;
            }

            teamId = Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        using (var count = new MySqlCommand(
            "SELECT COUNT(*) FROM team_posts WHERE team_id = @id;",
            MelronorConnection))
        {
            count.Parameters.AddWithValue("@id", teamId);
            var value = count.ExecuteScalar();
            if (value is not null && value is not DBNull && Convert.ToInt32(value, CultureInfo.InvariantCulture) > 0)
            {
                return;
            }
        }

        var posts = new[]
        {
            SecurityPosts.Label("lead"),
            SecurityPosts.Label("parking"),
            SecurityPosts.Label("door"),
            SecurityPosts.Label("roaming")
        };

        // sort is the array position plus one, times 10, giving 10, 20, 30 and 40; a blank label
        // is skipped but its number is not reused.
        for (var i = 0; i < posts.Length; i++)
        {
            if (posts[i].Length == 0)
            {
                continue;
            }

            using var insert = new MySqlCommand(@"
                    INSERT INTO team_posts (team_id, name, sort_order)
                    VALUES (@team, @name, @sort);",
                MelronorConnection);
            insert.Parameters.AddWithValue("@team", teamId);
            insert.Parameters.AddWithValue("@name", posts[i]);
            insert.Parameters.AddWithValue("@sort", (i + 1) * 10);
            insert.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Reads older slide flags from announcement_slide_notes rows under the team-slides key. Any
    /// error, such as that table being absent, is logged and gives an empty map, so seeding falls
    /// back to defaults rather than failing Ensure.
    /// </summary>
    private Dictionary<string, bool> ReadSlideNotes()
    {
        var notes = new Dictionary<string, bool>(StringComparer.Ordinal);
        try
        {
            using var command = new MySqlCommand(@"
                    SELECT line_key, note_text
                    FROM announcement_slide_notes
                    WHERE slide_key = @key;",
                MelronorConnection);
            command.Parameters.AddWithValue("@key", "team-slides");
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var key = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                var raw = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                // Only "1" and "0" are slide flags. Any other note is left alone.
                if (raw == "1")
                {
                    notes[key] = true;
                }
                else if (raw == "0")
                {
                    notes[key] = false;
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Team setup left the slide notes unread.", exception);
        }

        return notes;
    }

    /// <summary>
    /// An empty table gives 0 from COALESCE, so the first team gets 10.
    /// </summary>
    private int NextSort()
    {
        using var command = new MySqlCommand("SELECT COALESCE(MAX(sort_order), 0) FROM teams;",
            MelronorConnection);
        var value = command.ExecuteScalar();
        var max = value is null || value is DBNull ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        return max + 10;
    }

    /// <summary>
    /// Appends -2, -3 and so on to the original slug until SlugTaken is false. If the slug plus tag
    /// would pass the 64-character column, the slug is cut to fit and hyphens at either end
    /// trimmed; a 63-character slug with -2 is cut to 62 characters first.
    /// </summary>
    private string UniqueSlug(string slug)
    {
        var candidate = slug;
        var suffix = 2;
        while (SlugTaken(candidate))
        {
            var tag = "-" + suffix.ToString(CultureInfo.InvariantCulture);
            var trimmed = slug;
            if (trimmed.Length + tag.Length > 64)
            {
                trimmed = trimmed[..(64 - tag.Length)].Trim('-');
            }

            candidate = trimmed + tag;
            suffix++;
        }

        return candidate;
    }

    /// <summary>
    /// True when any team already has this exact slug.
    /// </summary>
    private bool SlugTaken(string slug)
    {
        using var command = new MySqlCommand("SELECT 1 FROM teams WHERE slug = @slug LIMIT 1;",
            MelronorConnection);
        command.Parameters.AddWithValue("@slug", slug);
        var value = command.ExecuteScalar();
        return value is not null && value is not DBNull;
    }

    /// <summary>
    /// Deletes all of the team's posts and reinserts the cleaned list in the caller's transaction,
    /// through that transaction's connection. Blank, over-80-character, contact-like and repeated
    /// names are dropped, repeats compared without case, and sort_order runs 10, 20, 30. For
    /// example, Door, a padded lowercase door, and Lead store Door at 10 and Lead at 20.
    /// </summary>
    private static void ReplacePosts(MySqlTransaction transaction, int teamId, IReadOnlyList<string>? posts)
    {
        using (var clear = new MySqlCommand("DELETE FROM team_posts WHERE team_id = @id;",
                   transaction.Connection!, transaction))
        {
            clear.Parameters.AddWithValue("@id", teamId);
            clear.ExecuteNonQuery();
        }

        if (posts is null)
        {
            return;
        }

        var sort = 10;
        var added = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var raw in posts)
        {
            var cleaned = (raw ?? string.Empty).Trim();
            if (cleaned.Length == 0 || cleaned.Length > 80 || RecurringSlideRegistry.IsContactDetail(cleaned)
                || !added.Add(cleaned))
            {
                continue;
            }

            using var insert = new MySqlCommand(@"
                    INSERT INTO team_posts (team_id, name, sort_order)
                    VALUES (@id, @name, @sort);",
                transaction.Connection!, transaction);
            insert.Parameters.AddWithValue("@id", teamId);
            insert.Parameters.AddWithValue("@name", cleaned);
            insert.Parameters.AddWithValue("@sort", sort);
            insert.ExecuteNonQuery();
            sort += 10;
        }
    }

    /// <summary>
    /// Deletes the team's schedule from the first of the current month on and inserts the given
    /// rows; earlier months are kept. Rows are unique by date and person, first one kept, and
    /// sort_order counts across the whole list rather than per date.
    /// </summary>
    private static void ReplaceWeeks(MySqlTransaction transaction, int teamId, IReadOnlyList<WeekServer>? weeks)
    {
        var monthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        using (var clear = new MySqlCommand(
                   "DELETE FROM team_week_servers WHERE team_id = @id AND service_date >= @start;",
                   transaction.Connection!, transaction))
        {
            clear.Parameters.AddWithValue("@id", teamId);
            clear.Parameters.AddWithValue("@start", monthStart);
            clear.ExecuteNonQuery();
        }

        if (weeks is null)
        {
            return;
        }

        var seen = new HashSet<string>(StringComparer.Ordinal);
        var sort = 0;
        foreach (var row in weeks)
        {
            if (row is null || row.PersonId <= 0)
            {
                continue;
            }

            var post = (row.Post ?? string.Empty).Trim();
            if (post.Length > 80 || RecurringSlideRegistry.IsContactDetail(post))
            {
                post = string.Empty;
            }

            // The key joins the invariant date text, a colon and the person id, so the same person
            // twice on one date is dropped.
            var key = row.ServiceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ":"
                + row.PersonId.ToString(CultureInfo.InvariantCulture);
            if (!seen.Add(key))
            {
                continue;
            }

            using var insert = new MySqlCommand(@"
                    INSERT INTO team_week_servers (team_id, service_date, person_id, post, sort_order)
                    VALUES (@id, @date, @person, @post, @sort);",
                transaction.Connection!, transaction);
            insert.Parameters.AddWithValue("@id", teamId);
            insert.Parameters.AddWithValue("@date", row.ServiceDate.Date);
            insert.Parameters.AddWithValue("@person", row.PersonId);
            insert.Parameters.AddWithValue("@post", post.Length == 0 ? DBNull.Value : post);
            insert.Parameters.AddWithValue("@sort", sort);
            insert.ExecuteNonQuery();
            sort++;
        }
    }

    /// <summary>
    /// Replaces all members of the team; repeated or non-positive person ids are dropped, posts are
    /// cleaned like schedule posts, and sort_order is 0, 1, 2 by list position.
    /// </summary>
    private static void ReplaceMembers(MySqlTransaction transaction, int teamId, IReadOnlyList<TeamMember>? members)
    {
        using (var clear = new MySqlCommand(
                   "DELETE FROM team_members WHERE team_id = @id;",
                   transaction.Connection!, transaction))
        {
            clear.Parameters.AddWithValue("@id", teamId);
            clear.ExecuteNonQuery();
        }

        if (members is null)
        {
            return;
        }

        var seen = new HashSet<int>();
        var sort = 0;
        foreach (var row in members)
        {
            if (row is null || row.PersonId <= 0 || !seen.Add(row.PersonId))
            {
                continue;
            }

            var post = (row.Post ?? string.Empty).Trim();
            if (post.Length > 80 || RecurringSlideRegistry.IsContactDetail(post))
            {
                post = string.Empty;
            }

            using var insert = new MySqlCommand(@"
                    INSERT INTO team_members (team_id, person_id, post, sort_order)
                    VALUES (@id, @person, @post, @sort);",
                transaction.Connection!, transaction);
            insert.Parameters.AddWithValue("@id", teamId);
            insert.Parameters.AddWithValue("@person", row.PersonId);
            insert.Parameters.AddWithValue("@post", post.Length == 0 ? DBNull.Value : post);
            insert.Parameters.AddWithValue("@sort", sort);
            insert.ExecuteNonQuery();
            sort++;
        }
    }

    /// <summary>
    /// Maps one teams row by column name, so it works with or without the optional columns and with
    /// or without a table alias. An absent column falls back: Active to true, other flags to false,
    /// numbers to 0, text to empty; visibility, tab name and reminder days then pass through the
    /// same normalizers Save uses.
    /// </summary>
    private static TeamRecord ReadTeam(MySqlDataReader reader)
    {
        return new TeamRecord
        {
            TeamId = ReadInt(reader, "team_id"),
            Slug = ReadText(reader, "slug"),
            Name = ReadText(reader, "name"),
            Active = ReadFlag(reader, "active", true),
            SortOrder = ReadInt(reader, "sort_order"),
            IncludeOnSlide = ReadFlag(reader, "include_on_slide"),
            WebsiteVisibility = TeamCatalog.NormalizeVisibility(ReadText(reader, "website_visibility")),
            BuiltInKey = ReadText(reader, "built_in_key"),
            Description = ReadText(reader, "description"),
            TabName = TeamCatalog.NormalizeTabName(ReadText(reader, "tab_name")),
            OpenForSignup = ReadFlag(reader, "open_for_signup"),
            ReminderDays = VolunteerRules.ClampDays(ReadInt(reader, "reminder_days")),
            SkipSwapApproval = ReadFlag(reader, "skip_swap_approval"),
            LeaderPersonId = ReadInt(reader, "leader_person_id"),
            AlertLeader = ReadFlag(reader, "unfilled_alert")
        };
    }

    /// <summary>
    /// Runs read on an open connection at most twice and returns its value, or failed. read should
    /// let database errors escape, since the retry choices here depend on seeing them. The first
    /// attempt always asks for the optional columns again.
    /// </summary>
    private T ReadTeams<T>(string action, T failed, Func<T> read)
    {
        for (var attempt = 1; attempt <= 2; attempt++)
        {
            if (attempt == 1)
            {
                // Each read first asks for the optional columns again, so columns added since are read.
                _omitOptionalTeamColumns = false;
            }

            // Ensure closes its own connection, so only a successful connect here needs a
            // disconnect.
            var connected = false;
            try
            {
                if (!Ensure() || !ConnectToMySqlDatabase(ConnectionAuthorization))
                {
                    return failed;
                }

                connected = true;
                return read();
            }
            catch (Exception exception) when (attempt == 1 && MysqlResultRead.ShouldRetry(exception))
            {
                SimpleFileLogger.WriteWarning(
                    action + " The connection dropped while the result was being read. LorleVel will try once more.",
                    exception);
            }
            catch (Exception exception) when (attempt == 1 && MysqlResultRead.IsMissingResultColumn(exception))
            {
                // This matches the missing-column branch in Roster. The retry's column list leaves
                // out every optional column, and clearing _ready makes the next Ensure try adding the
                // columns again before the retry.
                _omitOptionalTeamColumns = true;
                _ready = false;
                SimpleFileLogger.WriteWarning(
                    action + " A team column was missing from the result. LorleVel will add it when it can and read again without that column.",
                    exception);
            }
            catch (Exception exception) when (MysqlResultRead.ShouldRetry(exception)
                || MysqlResultRead.IsMissingResultColumn(exception))
            {
                // A second failure of either known kind is logged as a warning rather than an
                // error and gives failed.
                SimpleFileLogger.WriteWarning(
                    action + " The team list could not be read, including the retry. LorleVel did not email this.",
                    exception);
                return failed;
            }
            catch (Exception exception)
            {
                // Any other error is logged as an error on the first attempt and ends the loop
                // without a retry.
                SimpleFileLogger.LogError(action, exception);
                return failed;
            }
            finally
            {
                if (connected)
                {
                    DisconnectFromMySqlDatabase();
                }
            }
        }

        return failed;
    }

    /// <summary>
    /// Set after a missing-column error so TeamColumnSql lists base columns only; ReadTeams clears
    /// it when it starts, Roster does not.
    /// </summary>
    private bool _omitOptionalTeamColumns;
    /// <summary>
    /// Lets NoteMissingTeamColumn warn only once per instance.
    /// </summary>
    private bool _notedMissingSignupColumn;

    /// <summary>
    /// Always selected, in this order, before any optional columns.
    /// </summary>
    private static readonly string[] TeamBaseColumns =
    {
        "team_id", "slug", "name", "active", "sort_order",
        "include_on_slide", "website_visibility", "built_in_key", "description"
    };

    /// <summary>Columns that are read only when the schema is known to have them.</summary>
    private static readonly string[] TeamOptionalColumns =
    {
        "open_for_signup", "reminder_days", "skip_swap_approval",
        "leader_person_id", "unfilled_alert", "tab_name"
    };

    /// <summary>
    /// Builds the select list, prefixing each column with the alias when one is given: with t the
    /// list starts t.team_id, t.slug. Optional columns appear only when SchemaMemory confirms them
    /// and the omit flag is clear.
    /// </summary>
    private string TeamColumnSql(string alias)
    {
        var parts = new List<string>();
        foreach (var column in TeamBaseColumns)
        {
            parts.Add(Qualify(alias, column));
        }

        // Optional columns are listed only when SchemaMemory confirms each one. After a
        // missing-column error, none of them are listed until the next ReadTeams call starts, and
        // ReadTeam falls back to defaults for them.
        if (!_omitOptionalTeamColumns)
        {
            foreach (var column in TeamOptionalColumns)
            {
                if (SchemaMemory.HasColumn("teams", column))
                {
                    parts.Add(Qualify(alias, column));
                }
                else
                {
                    NoteMissingTeamColumn(column);
                }
            }
        }

        return string.Join(", ", parts);
    }

    /// <summary>
    /// Warns once per instance, and only for open_for_signup; other unconfirmed columns are left
    /// out without a warning.
    /// </summary>
    private void NoteMissingTeamColumn(string name)
    {
        if (_notedMissingSignupColumn || !string.Equals(name, "open_for_signup", StringComparison.Ordinal))
        {
            return;
        }

        _notedMissingSignupColumn = true;
        SimpleFileLogger.WriteWarning(
            "Column teams.open_for_signup is not confirmed on this church database, so this list leaves sign-up closed. " +
            "Startup runs ALTER TABLE teams ADD COLUMN open_for_signup when the column is missing. LorleVel did not email this.",
            null);
    }

    private static string Qualify(string alias, string column)
    {
        // An empty alias gives the bare column name, as the single-table queries need.
        return alias.Length == 0 ? column : alias + "." + column;
    }

    /// <summary>
    /// Finds a column by name in the current result through MysqlResultRead.IndexOf; the readers
    /// below treat a negative index as absent.
    /// </summary>
    private static int ColumnIndex(MySqlDataReader reader, string column)
    {
        return MysqlResultRead.IndexOf(reader.FieldCount, reader.GetName, column);
    }

    private static string ReadText(MySqlDataReader reader, string column)
    {
        // An absent column and a NULL value both give empty text.
        var ordinal = ColumnIndex(reader, column);
        if (ordinal < 0 || reader.IsDBNull(ordinal))
        {
            return string.Empty;
        }

        return reader.GetString(ordinal);
    }

    private static int ReadInt(MySqlDataReader reader, string column, int fallback = 0)
    {
        // An absent column and a NULL value both give fallback, which is 0 unless given.
        var ordinal = ColumnIndex(reader, column);
        if (ordinal < 0 || reader.IsDBNull(ordinal))
        {
            return fallback;
        }

        return reader.GetInt32(ordinal);
    }

    private static bool ReadFlag(MySqlDataReader reader, string column, bool fallback = false)
    {
        // Unlike the other readers, only an absent column gives fallback, while a NULL value reads
        // as false; so Active is true when its column was not selected but false when it is NULL.
        var ordinal = ColumnIndex(reader, column);
        if (ordinal < 0)
        {
            return fallback;
        }

        return !reader.IsDBNull(ordinal) && reader.GetInt32(ordinal) != 0;
    }

    /// <summary>
    /// Display name from a row with PreferredName, FirstName and LastName: a non-blank preferred
    /// name replaces the first name, then both parts are trimmed and joined by one space. With no
    /// preferred name, a first name of X padded with spaces and a NULL last name give X; all blank
    /// gives an empty string, which callers skip or replace.
    /// </summary>
    private static string PersonName(MySqlDataReader reader)
    {
        var first = reader.IsDBNull(reader.GetOrdinal("PreferredName"))
            ? string.Empty
            : reader.GetString("PreferredName");
        if (string.IsNullOrWhiteSpace(first))
        {
            first = reader.IsDBNull(reader.GetOrdinal("FirstName"))
                ? string.Empty
                : reader.GetString("FirstName");
        }

        var last = reader.IsDBNull(reader.GetOrdinal("LastName"))
            ? string.Empty
            : reader.GetString("LastName");

        return (first.Trim() + " " + last.Trim()).Trim();
    }

    /// <summary>
    /// Names from Strings for the known built-in keys; any other key is used as its own name.
    /// </summary>
    private static string BuiltInName(string key)
    {
        return key switch
        {
            "nursery" => Strings.Nursery_Form_Text,
            "security" => Strings.Security_Form_Text,
            "deacons" => Strings.Deacon_Form_Text,
            "trustees" => Strings.Trustee_Form_Text,
            "staff" => Strings.Staff_Form_Text,
            "military" => Strings.Military_Form_Text,
            _ => key
        };
    }

    /// <summary>
    /// Built-in teams sort from 10 to 60 in steps of 10, and other keys get 100; new custom teams
    /// take the largest stored value plus 10 from NextSort.
    /// </summary>
    private static int BuiltInSort(string key)
    {
        return key switch
        {
            "nursery" => 10,
            "security" => 20,
            "deacons" => 30,
            "trustees" => 40,
            "staff" => 50,
            "military" => 60,
            _ => 100
        };
    }
}
