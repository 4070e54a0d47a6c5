/*
 * Reads worship-roll and attendance facts from MySQL for the shared database class, and defines
 * record types passed around with it. LoadSavedWorshipRoll and MigrateUnknownYears open and close
 * the connection themselves. The private readers use MelronorConnection as they find it, so they
 * need it open before they run. Attendance facts from different tables are keyed by the same
 * person-and-day string from Key, so they can be matched by lookup. MigrateUnknownYears finds
 * birth and anniversary date columns through the schema and moves their year-1900 values to year
 * 1004, once per process.
 */
using System;
using System.Data;
using System.Linq;
using MySqlConnector;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Reads the saved roll for one service date under the service name from WorshipSeenRules,
        /// joining each attendance row to its person and, when present, family. A missing family
        /// gives an empty family name through the LEFT JOIN and Text. If reading fails partway, the
        /// error is logged and the rows read before the failure are still sorted and returned.
        /// </summary>
        private System.Collections.Generic.List<WorshipRollLine>
            LoadSavedWorshipRoll(System.DateTime serviceDate)
        {
            var lines = new System.Collections.Generic.List<WorshipRollLine>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return lines;  // empty list if the database is unavailable
            }
            try
            {
                string sql = @"
                    SELECT p.PersonId, p.FirstName, p.LastName, p.PreferredName, p.CellPhone, p.Email,
                           f.FamilyName, a.present, a.one_sunday_only
                    FROM worship_attendance a
                    INNER JOIN people p ON p.PersonId = a.person_id
                    LEFT JOIN families f ON f.FamilyId = p.FamilyId
                    WHERE a.service_date = @date AND a.service_name = @name";
                using var command = new MySqlCommand(sql, MelronorConnection);
                // Date drops any time of day so the parameter matches the stored service day.
                command.Parameters.AddWithValue("@date", serviceDate.Date);
                command.Parameters.AddWithValue("@name", WorshipSeenRules.ServiceName);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // A NULL or zero one_sunday_only counts as false. The same flag chooses How,
                    // so one-Sunday rows read as guest and every other row as member.
                    bool oneSunday = !reader.IsDBNull(reader.GetOrdinal("one_sunday_only"))
                        && reader.GetInt32("one_sunday_only") != 0;
                    lines.Add(new WorshipRollLine
                    {
                        PersonId = reader.GetInt32("PersonId"),
                        Name = PersonLabel(reader),
                        FamilyName = FamilyLabel(reader),
                        Phone = Text(reader, "CellPhone"),
                        Email = Text(reader, "Email"),
                        Present = !reader.IsDBNull(reader.GetOrdinal("present"))
                            && reader.GetInt32("present") != 0,
                        OneSundayOnly = oneSunday,
                        How = oneSunday ? "guest" : "member"
                    });
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Saved worship roll could not be loaded.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            // Sorting happens after the connection is closed, so callers get family-then-name
            // order even for the empty or partial list.
            lines.Sort(CompareLines);
            return lines;
        }

        /// <summary>
        /// Who belongs to the standing list: the active ids less the ones set
        /// aside, plus the ones kept on the list as extras.
        /// </summary>
        private System.Collections.Generic.HashSet<int>
            StandingIds(System.Collections.Generic.HashSet<int> active)
        {
            var all = new System.Collections.Generic.HashSet<int>();
            var excluded = ReadIdSet("SELECT person_id FROM worship_roll_exclude");
            var extras = ReadIdSet("SELECT person_id FROM worship_roll_extra");
            // Extras are added without checking the exclusion list, so an id in both stays on. For
            // example, active {1, 2, 3}, excluded {2} and extras {2, 9} give {1, 2, 3, 9}. A null
            // active set leaves only the extras.
            all.UnionWith(extras);
            if (active != null)
            {
                foreach (int id in active)
                {
                    if (!excluded.Contains(id)) all.Add(id);
                }
            }
            return all;
        }

        private System.Collections.Generic.HashSet<int>
            ReadIdSet(string sql, System.DateTime? serviceDate = null)
        {
            var ids = new System.Collections.Generic.HashSet<int>();
            using var command = new MySqlCommand(sql, MelronorConnection);
            if (serviceDate.HasValue)
            {
                command.Parameters.AddWithValue("@date", serviceDate.Value.Date);
            }
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                if (!reader.IsDBNull(0)) ids.Add(reader.GetInt32(0));
            }
            return ids;
        }

        private System.Collections.Generic.List<System.DateTime>
            ReadDates(string sql, bool named = false)
        {
            var dates = new System.Collections.Generic.List<System.DateTime>();
            using var command = new MySqlCommand(sql, MelronorConnection);
            if (named) command.Parameters.AddWithValue("@name", WorshipSeenRules.ServiceName);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                if (!reader.IsDBNull(0)) dates.Add(reader.GetDateTime(0).Date);
            }
            return dates;
        }

        /// <summary>
        /// Adds Key strings for Sunday school rows in the window to the caller's sets, which are
        /// not cleared first. onList gets every matching row; present gets only rows whose present
        /// flag is non-null and non-zero. An empty window returns before Min and Max, which throw
        /// on an empty list.
        /// </summary>
        private void ReadClassFacts(System.Collections.Generic.List<System.DateTime> window,
            System.Collections.Generic.HashSet<string> present,
            System.Collections.Generic.HashSet<string> onList)
        {
            if (window.Count == 0) return;
            string sql = @"
                SELECT a.person_id, s.session_date, a.present
                FROM sunday_school_attendance a
                INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                WHERE s.session_date >= @oldest AND s.session_date <= @newest";
            using var command = new MySqlCommand(sql, MelronorConnection);
            command.Parameters.AddWithValue("@oldest", window.Min());
            command.Parameters.AddWithValue("@newest", window.Max());
            // The query spans the earliest to the latest window day, so it also returns rows on
            // days between window days; this set drops them. With window days a week apart, rows
            // from the days in between are skipped.
            var wanted = new System.Collections.Generic.HashSet<System.DateTime>(window);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                System.DateTime day = reader.GetDateTime(1).Date;
                if (!wanted.Contains(day)) continue;
                string key = Key(reader.GetInt32(0), day);
                onList.Add(key);
                if (!reader.IsDBNull(2) && reader.GetInt32(2) != 0) present.Add(key);
            }
        }

        /// <summary>
        /// Maps each Key in the window to the present and one-Sunday flags of the worship row for
        /// the configured service name, with NULL flags read as false. An empty window gives an
        /// empty map without querying.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, (bool Present, bool OneSundayOnly)>
            ReadWorshipFacts(System.Collections.Generic.List<System.DateTime> window)
        {
            var facts = new System.Collections.Generic.Dictionary<string, (bool, bool)>(
                System.StringComparer.Ordinal);
            if (window.Count == 0) return facts;
            string sql = @"
                SELECT person_id, service_date, present, one_sunday_only
                FROM worship_attendance
                WHERE service_name = @name AND service_date >= @oldest AND service_date <= @newest";
            using var command = new MySqlCommand(sql, MelronorConnection);
            command.Parameters.AddWithValue("@name", WorshipSeenRules.ServiceName);
            command.Parameters.AddWithValue("@oldest", window.Min());
            command.Parameters.AddWithValue("@newest", window.Max());
            var wanted = new System.Collections.Generic.HashSet<System.DateTime>(window);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                System.DateTime day = reader.GetDateTime(1).Date;
                if (!wanted.Contains(day)) continue;
                string key = Key(reader.GetInt32(0), day);
                // If two rows share a person and day, the one read later replaces the earlier.
                facts[key] = (
                    !reader.IsDBNull(2) && reader.GetInt32(2) != 0,
                    !reader.IsDBNull(3) && reader.GetInt32(3) != 0);
            }
            return facts;
        }

        /// <summary>
        /// Visits on each day of the window. Both places are asked — the visitor
        /// record and the visit log.
        /// </summary>
        private System.Collections.Generic.HashSet<string> ReadVisits(
            System.Collections.Generic.List<System.DateTime> window,
            System.Collections.Generic.HashSet<int> standing)
        {
            var visits = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);
            // An empty window or standing set returns before either query runs.
            if (window.Count == 0 || standing.Count == 0) return visits;

            var wanted = new System.Collections.Generic.HashSet<System.DateTime>(window);
            string ids = InList(standing);

            // Only the single last_attendance_date of each visitor row is matched against the
            // window. Both queries add to one set, so a visit found in both places counts once.
            string first = "SELECT person_id, last_attendance_date FROM visitors "
                + "WHERE person_id IN (" + ids + ") AND last_attendance_date IS NOT NULL";
            using (var command = new MySqlCommand(first, MelronorConnection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    System.DateTime day = reader.GetDateTime(1).Date;
                    if (wanted.Contains(day)) visits.Add(Key(reader.GetInt32(0), day));
                }
            }

            // This query reads every visit log row in the window span whatever the person, and
            // DATE() drops the time so a visit at any hour on a window day still matches.
            string second = @"
                SELECT visitor_person_id, attendance_date FROM visitor_attendance
                WHERE DATE(attendance_date) >= @oldest AND DATE(attendance_date) <= @newest";
            using (var command = new MySqlCommand(second, MelronorConnection))
            {
                command.Parameters.AddWithValue("@oldest", window.Min());
                command.Parameters.AddWithValue("@newest", window.Max());
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    System.DateTime day = reader.GetDateTime(1).Date;
                    if (wanted.Contains(day)) visits.Add(Key(reader.GetInt32(0), day));
                }
            }
            return visits;
        }

        /// <summary>
        /// Loads name, family and contact lines for the given ids, skipping ids of zero or below
        /// and running no query when none remain. Lines come back in database order with Present,
        /// OneSundayOnly and How left at their defaults. An id with no people row gives no line,
        /// and a repeated id gives one line.
        /// </summary>
        private System.Collections.Generic.List<WorshipRollLine>
            ReadPeople(System.Collections.Generic.IEnumerable<int> personIds)
        {
            var lines = new System.Collections.Generic.List<WorshipRollLine>();
            var ids = new System.Collections.Generic.List<int>();
            foreach (int id in personIds) { if (id > 0) ids.Add(id); }
            if (ids.Count == 0) return lines;

            string sql = @"
                SELECT p.PersonId, p.FirstName, p.LastName, p.PreferredName, p.CellPhone, p.Email, f.FamilyName
                FROM people p
                LEFT JOIN families f ON f.FamilyId = p.FamilyId
                WHERE p.PersonId IN (" + InList(ids) + ")";
            using var command = new MySqlCommand(sql, MelronorConnection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                lines.Add(new WorshipRollLine
                {
                    PersonId = reader.GetInt32("PersonId"),
                    Name = PersonLabel(reader),
                    FamilyName = FamilyLabel(reader),
                    Phone = Text(reader, "CellPhone"),
                    Email = Text(reader, "Email")
                });
            }
            return lines;
        }

        /// <summary>
        /// Joins positive ids into a comma list with invariant digits; for example, {5, -1, 7}
        /// gives "5,7". When no id is left it returns "0", so an IN (...) clause still has a value.
        /// </summary>
        private static string InList(System.Collections.Generic.IEnumerable<int> ids)
        {
            var text = new System.Text.StringBuilder();
            foreach (int id in ids)
            {
                if (id <= 0) continue;
                if (text.Length > 0) text.Append(',');
                text.Append(id.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return text.Length == 0 ? "0" : text.ToString();
        }

        /// <summary>
        /// Builds the lookup key shared by all attendance facts: the invariant person id, a bar,
        /// then the day as yyyy-MM-dd. Person 42 gives "42|" followed by the four-digit year, month
        /// and day, and any time of day is dropped by the format.
        /// </summary>
        private static string Key(int personId, System.DateTime day)
        {
            return personId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                   + "|" + day.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Passes first, last and preferred names to SundaySchoolNames, with NULL columns turned
        /// into empty strings.
        /// </summary>
        private static string PersonLabel(MySqlDataReader reader)
        {
            return SundaySchoolNames.PersonLabel(
                Text(reader, "FirstName"), Text(reader, "LastName"),
                Text(reader, "PreferredName"));
        }

        private static string FamilyLabel(MySqlDataReader reader)
        {
            return Text(reader, "FamilyName");
        }

        /// <summary>
        /// Looks the column up by name, so the query must select it, or GetOrdinal throws; NULL
        /// becomes an empty string.
        /// </summary>
        private static string Text(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }

        /// <summary>
        /// Orders by family name and then by person name, both in the current culture; an empty
        /// family name sorts before every named family.
        /// </summary>
        private static int CompareLines(WorshipRollLine left, WorshipRollLine right)
        {
            int family = string.Compare(left.FamilyName, right.FamilyName, StringComparison.CurrentCulture);
            return family != 0 ? family : string.Compare(left.Name, right.Name, StringComparison.CurrentCulture);
        }

        /// <summary>Rewrites unknown-year date markers once per process.</summary>
        public void MigrateUnknownYears()
        {
            // The flag is set only after every column is rewritten, so any failure leaves it false
            // and a later call retries. Columns already rewritten no longer hold year 1900, so the
            // retry does not change them again. An unavailable database also returns with the flag
            // unset.
            if (_unknownYearsMigrated) return;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                var changed = new System.Collections.Generic.List<string>();
                foreach ((string table, string column) in UnknownYearColumns(MelronorConnection))
                {
                    int rows = RewriteUnknownYear(MelronorConnection, table, column);
                    // Each log entry reads as table.column followed by the number of rows the
                    // update changed.
                    changed.Add(table + "." + column + " " + rows.ToString(
                        System.Globalization.CultureInfo.InvariantCulture));
                }
                _unknownYearsMigrated = true;
                SimpleFileLogger.LogInfo(
                    "Unknown-year migration changed birth dates and anniversaries that used year 1900: "
                    + (changed.Count == 0 ? "no date columns found."
                       : string.Join(", ", changed) + "."));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "Could not rewrite birth dates and anniversaries that used year 1900.", ex);
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Date columns whose names show they hold birthdays or marriage
        /// anniversaries. Only real date-typed columns with date-shaped names are
        /// returned, so notes or free-text event names are never in scope.
        /// </summary>
        private static System.Collections.Generic.List<(string Table, string Column)> UnknownYearColumns(
            MySqlConnection connection)
        {
            var columns = new System.Collections.Generic.List<(string, string)>();
            // DATABASE() limits the search to the connected schema, and LOWER lets the column
            // names match in any letter case.
            const string sql = @"
SELECT TABLE_NAME, COLUMN_NAME
FROM information_schema.COLUMNS
WHERE TABLE_SCHEMA = DATABASE()
  AND DATA_TYPE IN ('date', 'datetime', 'timestamp')
  AND LOWER(COLUMN_NAME) IN ('birthdate', 'birth_date', 'childbirthdate', 'anniversarydate', 'anniversary_date')";
            using (var command = new MySqlCommand(sql, connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    string table = reader.GetString(0);
                    string column = reader.GetString(1);
                    // Names come from the schema but are still checked with IsIdentifier, because
                    // RewriteUnknownYear places them inside backquotes in the statement text. A
                    // name that fails the check is skipped without being logged.
                    if (SchemaStatements.IsIdentifier(table) && SchemaStatements.IsIdentifier(column))
                        columns.Add((table, column));
                }
            }
            return columns;
        }

        /// <summary>
        /// Keeps the month and day of each year-1900 value and rebuilds it with year 1004; month 03
        /// and day 15 stay 03 and 15 while the year becomes 1004. A row whose rebuilt text does not
        /// parse as a date is left unchanged by the final IS NOT NULL test. For datetime and
        /// timestamp columns the time of day is not carried over. Returns the affected-row count.
        /// </summary>
        private static int RewriteUnknownYear(MySqlConnection connection, string table, string column)
        {
            string sql = "UPDATE `" + table + "` SET `" + column + "` = STR_TO_DATE(CONCAT('"
                + 1004.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "-', DATE_FORMAT(`" + column + "`, '%m-%d')), '%Y-%m-%d') WHERE `"
                + column + "` IS NOT NULL AND YEAR(`" + column + "`) = 1900"
                + " AND STR_TO_DATE(CONCAT('"
                + 1004.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "-', DATE_FORMAT(`" + column + "`, '%m-%d')), '%Y-%m-%d') IS NOT NULL";
            using var command = new MySqlCommand(sql, connection);
            return command.ExecuteNonQuery();
        }

        private static readonly PrineZoDatabase _instance = new PrineZoDatabase();
        private static readonly object MissingConnectionGate = new object();
        private static readonly System.Collections.Generic.HashSet<string> MissingConnectionCallers =
            new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);

        /// <summary>
        /// Describes a check-in child or pickup record. ToString gives the kind, the trimmed full
        /// name, a dash and the reason; Trim drops the stray space when one name part is empty.
        /// </summary>
        public sealed class UnmatchedCheckInPerson
        {
            public bool IsPickup { get; init; }
            public int RecordId { get; init; }
            public string FirstName { get; init; } = string.Empty;
            public string LastName { get; init; } = string.Empty;
            public string Reason { get; init; } = string.Empty;

            public override string ToString()
            {
                string kind = IsPickup ? "Pickup" : "Child";
                return kind + ": " + (FirstName + " " + LastName).Trim() + " — " + Reason;
            }
        }

        private sealed class NameLinkRow
        {
            public int Id { get; init; }
            public System.DateTime? BirthDate { get; init; }
            public int PersonId { get; init; }
            public string FirstName { get; init; } = string.Empty;
            public string LastName { get; init; } = string.Empty;
        }

        /// <summary>
        /// Null arguments are stored as empty strings, but a default instance made without this
        /// constructor still holds nulls.
        /// </summary>
        public readonly struct NurseryPagePhone
        {
            public NurseryPagePhone(string displayName, string phone)
            {
                DisplayName = displayName ?? string.Empty;
                Phone = phone ?? string.Empty;
            }

            public string DisplayName { get; }
            public string Phone { get; }
        }

        public sealed class ContactRequest
        {
            public int RequestId { get; set; }
            public DateTime SubmittedAt { get; set; }
            public string GuestName { get; set; } = string.Empty;
            public string Phone { get; set; } = string.Empty;
            public string Email { get; set; } = string.Empty;
            public string Topic { get; set; } = string.Empty;
            public string Message { get; set; } = string.Empty;
            public bool Reviewed { get; set; }
            public DateTime? ReviewedAt { get; set; }
            public string ReviewedBy { get; set; } = string.Empty;
        }

        public sealed class Couple
        {
            public int Id { get; set; }
            public int HusbandPersonId { get; set; }
            public int WifePersonId { get; set; }
            public int HusbandFamilyId { get; set; }
            public int WifeFamilyId { get; set; }
            public string LastName { get; set; } = string.Empty;
            public string HusbandFirstName { get; set; } = string.Empty;
            public string WifeFirstName { get; set; } = string.Empty;
            public System.DateTime? AnniversaryDate { get; set; }
            /// <summary>
            /// IncludeInCalendar starts true here, whereas a default Anniversary or Birthday struct
            /// starts with it false.
            /// </summary>
            public bool IncludeInCalendar { get; set; } = true;
        }

        public struct Child
        {
            public int ID { get; set; }
            public string ChildFirstName { get; set; }
            public string ChildLastName { get; set; }
            public string ChildGender { get; set; }
            public System.DateTime ChildBirthDate { get; set; }
            public string AuthorizedPickupIds { get; set; }
            public bool CheckedIn { get; set; }
            public int CheckedInBy { get; set; }
            public bool CheckedOut { get; set; }
            public int CheckedOutBy { get; set; }
            public System.DateTime DateCheckedIn { get; set; }
            public System.DateTime DateCheckedOut { get; set; }
            public string RoomName { get; set; }
            public string RoomLocation { get; set; }
            public string TeacherFirstName { get; set; }
            public string TeacherLastName { get; set; }
            public string Allergies { get; set; }
            public string Medical { get; set; }
            public int MatchingNumber { get; set; }
            public System.DateTime CreationDate { get; set; }
            public System.Drawing.Image Photo { get; set; }
            public int SundaySchoolClassId { get; set; }
            public int PersonId { get; set; }

            /// <summary>
            /// Trim removes the joining space when either name part is empty or null.
            /// </summary>
            public override string ToString()
            {
                return (ChildFirstName + " " + ChildLastName).Trim();
            }
        }

        public struct Visitor
        {
            public int ID { get; set; }
            public int PersonId { get; set; }
            public bool PleaseContact { get; set; }
            public System.DateTime AttendanceDate { get; set; }
            public System.DateTime LastAttendanceDate { get; set; }
            public System.DateTime FirstAttendanceDate { get; set; }
            public int NumberOfVisits { get; set; }
            public string Comments { get; set; }
            public string HowHeard { get; set; }
        }

        public struct PrayerRequest
        {
            public int Id { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Email { get; set; }
            public string Phone { get; set; }
            public string SummarizedPrayerRequest { get; set; }
            public string FullPrayerRequest { get; set; }
            public System.DateTime DateSubmitted { get; set; }
            public System.DateTime DateUpdated { get; set; }
            public bool IncludeInPowerPoint { get; set; }
            public bool StaffOnly { get; set; }
            public bool Answered { get; set; }
            public bool Active { get; set; }
            public bool ClassPrivate { get; set; }
        }

        public struct AuthorizedPickup
        {
            public int ID { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string Phone { get; set; }
            public string Email { get; set; }
            public string Relationship { get; set; }
            public string ChildIDs { get; set; }
            public System.DateTime CreationDate { get; set; }
            public System.Drawing.Image Photo { get; set; }
            public int PersonId { get; set; }

            public override string ToString()
            {
                return (FirstName + " " + LastName).Trim();
            }
        }

        public struct Anniversary
        {
            public int ID { get; set; }
            public int HusbandPersonId { get; set; }
            public int WifePersonId { get; set; }
            public string LastName { get; set; }
            public string HusbandFirstName { get; set; }
            public string WifeFirstName { get; set; }
            public System.DateTime AnniversaryDate { get; set; }
            public bool IncludeInCalendar { get; set; }
        }

        public struct Birthday
        {
            public int ID { get; set; }
            public int PersonId { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public System.DateTime BirthDate { get; set; }
            public bool IncludeInCalendar { get; set; }
        }

        /// <summary>
        /// When disposed, disconnects and then puts _connectionOverride back to the value captured
        /// at construction. A second Dispose does nothing. A failure while disconnecting is logged
        /// and swallowed, so the earlier override is restored either way.
        /// </summary>
        private sealed class ConnectionOverrideScope : System.IDisposable
        {
            private readonly string _previous;
            private bool _disposed;

            public ConnectionOverrideScope(string previous)
            {
                _previous = previous;
            }

            public void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                try
                {
                    PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
                }
                catch (System.Exception ex)
                {
                    SimpleFileLogger.LogError("Failed to release the temporary MySQL connection.", ex);
                }
                PrineZoDatabase._connectionOverride = _previous;
            }
        }

        public sealed class UnlinkedPersonRow
        {
            public int RowId { get; init; }
            public string Table { get; init; } = string.Empty;
            public string Name { get; init; } = string.Empty;
            public string Reason { get; init; } = string.Empty;
        }

        public readonly struct VisitorPersonLink
        {
            public int VisitorPersonId { get; init; }
            public PeopleDatabase.Person Person { get; init; }
        }

        public enum CoupleSaveResult
        {
            Saved,
            NeedBoth,
            SamePerson,
            SameGender,
            AlreadyMarried,
            Failed
        }

        private struct PersonBrief
        {
            public int PersonId;
            public int FamilyId;
            public string FirstName;
            public string LastName;
            public string Gender;
        }

        public enum PrayerListView
        {
            Active,
            Closed,
            All
        }
    }
}
