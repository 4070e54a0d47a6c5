/*
 * Stores and reads worship attendance in MySQL. The data covers a standing roll built from the
 * active church members, one-Sunday guests for each date, the saved attendance for each date, a
 * marker that a date's roll was taken, and the settings for a not-seen follow-up list. Each public
 * instance method first calls EnsureWorshipAttendanceTables, which opens and closes the connection
 * itself, then opens MelronorConnection again for its own work and closes it in a finally block.
 * Failures are logged and turned into false, zero or an empty list instead of being thrown. Until
 * a date is saved, LoadWorshipRoll composes the roll live from the standing set and guests;
 * SaveWorshipRoll then replaces that date's rows, marks it taken and clears its guests in one
 * transaction. Every roll query pins service_name to the empty string, so each date holds a single
 * roll.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        // ─── Tables ─────────────────────────────────────────────────────

        public void EnsureWorshipAttendanceTables()
        {
            // This method opens the shared connection itself and closes it in its finally block,
            // so every caller runs it before opening its own connection. Calling it afterwards
            // would run this disconnect under the caller's open work.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                // The extra and exclude tables are keyed on person_id alone, so each person has at
                // most one row in each. AddWorshipRollPerson and RemoveFromStandingWorshipRoll
                // decide which of the two tables a person lands in.
                using (var command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS worship_roll_extra (
                        person_id INT NOT NULL PRIMARY KEY,
                        added_at DATETIME NOT NULL
                    )", MelronorConnection))
                    TryEnsureTable(command);

                using (var command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS worship_roll_exclude (
                        person_id INT NOT NULL PRIMARY KEY,
                        excluded_at DATETIME NOT NULL
                    )", MelronorConnection))
                    TryEnsureTable(command);

                // The key (service_date, person_id) allows a person to be a guest at most once per
                // date. SaveWorshipRoll deletes a date's rows here once that date's roll is saved.
                using (var command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS worship_sunday_guest (
                        service_date DATE NOT NULL,
                        person_id INT NOT NULL,
                        PRIMARY KEY (service_date, person_id)
                    )", MelronorConnection))
                    TryEnsureTable(command);

                // The unique key on (service_date, service_name, person_id) gives one row per
                // person per roll. The ON DUPLICATE KEY upserts below rely on it, and it makes a
                // saved list that names the same person twice fail its insert.
                using (var command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS worship_attendance (
                        attendance_id INT AUTO_INCREMENT PRIMARY KEY,
                        service_date DATE NOT NULL,
                        service_name VARCHAR(100) NOT NULL DEFAULT '',
                        person_id INT NOT NULL,
                        present TINYINT(1) NOT NULL,
                        one_sunday_only TINYINT(1) NOT NULL DEFAULT 0,
                        source VARCHAR(20) NOT NULL DEFAULT 'roll',
                        recorded_by_user_id INT NULL,
                        recorded_at DATETIME NOT NULL,
                        UNIQUE KEY uk_worship_attend (service_date, service_name, person_id)
                    )", MelronorConnection))
                    TryEnsureTable(command);

                // A row here marks a date's roll as taken even when no attendance rows exist for
                // that date, so an empty service still reads as taken.
                using (var command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS worship_roll_taken (
                        service_date DATE NOT NULL,
                        service_name VARCHAR(100) NOT NULL DEFAULT '',
                        saved_at DATETIME NOT NULL,
                        PRIMARY KEY (service_date, service_name)
                    )", MelronorConnection))
                    TryEnsureTable(command);

                // Only the row with id 1 is ever read or written. It holds the not-seen switch and
                // how many taken rolls to look back over.
                using (var command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS worship_followup_settings (
                        id INT NOT NULL PRIMARY KEY,
                        enabled TINYINT(1) NOT NULL DEFAULT 0,
                        sunday_count INT NOT NULL DEFAULT 3
                    )", MelronorConnection))
                    TryEnsureTable(command);

                // Guaranteed to have one row at the failsafe values.
                using (var command = new MySqlCommand(@"
                    INSERT INTO worship_followup_settings (id, enabled, sunday_count)
                    SELECT 1, 0, 3 FROM DUAL
                    WHERE NOT EXISTS (SELECT 1 FROM worship_followup_settings WHERE id = 1)",
                    MelronorConnection))
                    command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                // The error is logged and swallowed, so callers still go on to open their own
                // connection and run their queries.
                SimpleFileLogger.LogError("Worship attendance tables were not created.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // ─── Roll ───────────────────────────────────────────────────────

        /// <summary>True once the roll has been taken on this date. A service with
        /// no attendees must still count as taken, so taking the roll is its own record.</summary>
        public bool WorshipRollWasTaken(System.DateTime serviceDate)
        {
            EnsureWorshipAttendanceTables();
            // If this connection fails, the method answers false, the same as "not taken".
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                using (var command = new MySqlCommand(@"
                    SELECT 1 FROM worship_roll_taken
                    WHERE service_date = @date AND service_name = @name LIMIT 1", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@date", serviceDate.Date);
                    // The empty service name matches the way every writer in this class stores the
                    // roll.
                    command.Parameters.AddWithValue("@name", string.Empty);
                    object? result = command.ExecuteScalar();
                    // Any returned row means taken. A failed query also yields false, so
                    // LoadWorshipRoll then composes the open roll instead of reading the saved
                    // one.
                    return result != null && result != System.DBNull.Value;
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Worship roll date could not be read.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>The roll for a date. Up until it is taken it is composed live, so people
        /// added to the church roster come on; once saved, the attendance record is the roll.</summary>
        public List<WorshipRollLine> LoadWorshipRoll(System.DateTime serviceDate)
        {
            EnsureWorshipAttendanceTables();
            // WorshipRollWasTaken repeats the table check. LoadOpenWorshipRoll makes no check of
            // its own and depends on the one here. Example: once SaveWorshipRoll has written the
            // worship_roll_taken row for the date, this returns the saved rows; before that, it
            // returns rows built from the roster and the date's guests.
            return WorshipRollWasTaken(serviceDate) ? LoadSavedWorshipRoll(serviceDate) : LoadOpenWorshipRoll(serviceDate);
        }

        /// <summary>How many people are marked present on a worship date. Counted, not stored.</summary>
        public int CountWorshipPresent(System.DateTime serviceDate)
        {
            EnsureWorshipAttendanceTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return 0;

            try
            {
                // DISTINCT counts each person once, and only rows with a nonzero present flag are
                // counted.
                using (var command = new MySqlCommand(@"
                    SELECT COUNT(DISTINCT person_id) FROM worship_attendance
                    WHERE present <> 0 AND service_date = @date AND service_name = @name", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@date", serviceDate.Date);
                    command.Parameters.AddWithValue("@name", string.Empty);
                    object? result = command.ExecuteScalar();
                    // Zero is also returned when the connection or query fails, so a result of 0
                    // does not separate "nobody present" from "could not read".
                    if (result == null || result == System.DBNull.Value)
                        return 0;
                    return System.Convert.ToInt32(result, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Worship present count could not be read.", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Replaces the attendance record for the date with the roll as saved, and
        /// clears the one-Sunday guests, who live for a single date.</summary>
        public bool SaveWorshipRoll(System.DateTime serviceDate,
            System.Collections.Generic.IReadOnlyList<WorshipRollLine> lines, int userId)
        {
            EnsureWorshipAttendanceTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            // The transaction is declared outside the try so the catch can roll it back and the
            // finally can dispose it. If BeginTransaction itself throws, it stays null, which is
            // why both calls use ?.
            MySqlTransaction? transaction = null;
            var success = false;
            try
            {
                transaction = MelronorConnection.BeginTransaction();

                // Deleting first makes the save a full replace. Anyone missing from lines loses
                // their row for this date, including a late guest written by
                // InsertSavedWorshipGuest.
                using (var command = new MySqlCommand(@"
                    DELETE FROM worship_attendance
                    WHERE service_date = @date AND service_name = @name", MelronorConnection, transaction))
                {
                    command.Parameters.AddWithValue("@date", serviceDate.Date);
                    command.Parameters.AddWithValue("@name", string.Empty);
                    command.ExecuteNonQuery();
                }

                foreach (WorshipRollLine line in lines)
                {
                    // Lines without a positive person id are skipped rather than failing the whole
                    // save.
                    if (line.PersonId <= 0) continue;

                    using (var command = new MySqlCommand(@"
                    INSERT INTO worship_attendance
                        (service_date, service_name, person_id, present, one_sunday_only, source, recorded_by_user_id, recorded_at)
                    VALUES (@date, @name, @person, @present, @guest, 'roll', @user, @at)", MelronorConnection, transaction))
                    {
                        command.Parameters.AddWithValue("@date", serviceDate.Date);
                        command.Parameters.AddWithValue("@name", string.Empty);
                        command.Parameters.AddWithValue("@person", line.PersonId);
                        command.Parameters.AddWithValue("@present", line.Present ? 1 : 0);
                        command.Parameters.AddWithValue("@guest", line.OneSundayOnly ? 1 : 0);
                        // A user id of zero or less is stored as NULL.
                        command.Parameters.AddWithValue("@user", userId > 0 ? userId : System.DBNull.Value);
                        // Each row is stamped separately from the clock, so the rows of one save
                        // can carry slightly different times.
                        command.Parameters.AddWithValue("@at", System.DateTime.Now);
                        command.ExecuteNonQuery();
                    }
                }

                // The upsert means re-saving a date only moves saved_at forward. An empty lines
                // list still reaches this insert, which is how a service with no attendees still
                // counts as taken.
                using (var command = new MySqlCommand(@"
                    INSERT INTO worship_roll_taken (service_date, service_name, saved_at)
                    VALUES (@date, @name, @at)
                    ON DUPLICATE KEY UPDATE saved_at = @at", MelronorConnection, transaction))
                {
                    command.Parameters.AddWithValue("@date", serviceDate.Date);
                    command.Parameters.AddWithValue("@name", string.Empty);
                    command.Parameters.AddWithValue("@at", System.DateTime.Now);
                    command.ExecuteNonQuery();
                }

                // Guests are cleared inside the same transaction, so they vanish only if the
                // attendance rows commit. From then on, the date's guests survive only as
                // worship_attendance rows flagged one_sunday_only.
                using (var command = new MySqlCommand(
                    "DELETE FROM worship_sunday_guest WHERE service_date = @date", MelronorConnection, transaction))
                {
                    command.Parameters.AddWithValue("@date", serviceDate.Date);
                    command.ExecuteNonQuery();
                }

                transaction.Commit();
                success = true;
            }
            catch (System.Exception ex)
            {
                // Rollback errors are swallowed so that the original exception is the one logged.
                try { transaction?.Rollback(); } catch (System.Exception) { }
                SimpleFileLogger.LogError("Worship roll could not be saved.", ex);
            }
            finally
            {
                transaction?.Dispose();
                DisconnectFromMySqlDatabase();
            }

            // StageHeadcount.RequestUpdate is called only after a committed save, once the
            // transaction is disposed and the connection closed.
            if (success)
                StageHeadcount.RequestUpdate();
            return success;
        }

        /// <summary>Puts one person on a saved roll as a one-Sunday guest, so a late arrival
        /// can be added without redoing the whole roll. No-op if they already have a row.</summary>
        public bool InsertSavedWorshipGuest(System.DateTime serviceDate, int personId)
        {
            if (personId <= 0)
                return false;

            EnsureWorshipAttendanceTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // For a new person, this inserts a present, one-Sunday row. If the person already
                // has a row for this date, even a regular one, that row is switched to present and
                // one-Sunday and restamped, while recorded_by_user_id keeps its earlier value.
                // Neither worship_sunday_guest nor worship_roll_taken is touched. A row written
                // before the date is saved is therefore wiped by SaveWorshipRoll's replace.
                using (var command = new MySqlCommand(@"
                    INSERT INTO worship_attendance
                        (service_date, service_name, person_id, present, one_sunday_only, source, recorded_by_user_id, recorded_at)
                    VALUES (@date, @name, @person, 1, 1, 'roll', @user, @at)
                    ON DUPLICATE KEY UPDATE present = 1, one_sunday_only = 1, recorded_at = @at", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@date", serviceDate.Date);
                    command.Parameters.AddWithValue("@name", string.Empty);
                    command.Parameters.AddWithValue("@person", personId);
                    // The recorder comes from the current user context. No context, or an id of
                    // zero or less, stores NULL.
                    int userId = PrineZo.Security.UserContext.Current?.UserId ?? 0;
                    command.Parameters.AddWithValue("@user", userId > 0 ? userId : System.DBNull.Value);
                    command.Parameters.AddWithValue("@at", System.DateTime.Now);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("One-Sunday guest could not be stored.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>True when this person is one of the standing people on the worship roll.</summary>
        public bool IsOnStandingWorshipRoll(int personId)
        {
            if (personId <= 0)
                return false;

            // The active member ids are fetched before this method opens its connection.
            // StandingIds is handed that set and runs while the connection is open.
            System.Collections.Generic.HashSet<int> teamIds = PrineZo.Database.ChurchMembers.Instance.ListActivePersonIds();
            EnsureWorshipAttendanceTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                System.Collections.Generic.HashSet<int> standing = StandingIds(teamIds);
                // Connection failures and read errors both answer false, the same as "not on the
                // roll".
                return standing.Contains(personId);
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Worship roll membership could not be read.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // Anyone can be added to or removed from the roll. Whether someone is on the
        // active list only decides if that is kept as an extra or as an exclusion.

        public bool AddWorshipRollPerson(int personId)
        {
            if (personId <= 0)
                return false;

            EnsureWorshipAttendanceTables();
            System.Collections.Generic.HashSet<int> teamIds = PrineZo.Database.ChurchMembers.Instance.ListActivePersonIds();
            // A null active set counts as "not on the team", so the person is stored as an extra.
            bool onTeam = teamIds != null && teamIds.Contains(personId);

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // Any exclusion is always deleted first, so a removed member comes back. For a
                // person with no exclusion row, the delete simply affects nothing.
                using (var command = new MySqlCommand("DELETE FROM worship_roll_exclude WHERE person_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", personId);
                    command.ExecuteNonQuery();
                }

                // Example: member 12 removed and then added again has the exclusion deleted and
                // gets no extra row. Non-member 40 added gets an extra row; removing 40 later
                // deletes that row and writes no exclusion.
                if (!onTeam)
                {
                    // "added_at = added_at" keeps the first add time, so adding the same person
                    // again changes nothing.
                    using (var command = new MySqlCommand(@"
                        INSERT INTO worship_roll_extra (person_id, added_at)
                        VALUES (@id, @at)
                        ON DUPLICATE KEY UPDATE added_at = added_at", MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@id", personId);
                        command.Parameters.AddWithValue("@at", System.DateTime.Now);
                        command.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Person could not be added to the worship roll.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool RemoveFromStandingWorshipRoll(int personId)
        {
            if (personId <= 0)
                return false;

            EnsureWorshipAttendanceTables();
            System.Collections.Generic.HashSet<int> teamIds = PrineZo.Database.ChurchMembers.Instance.ListActivePersonIds();
            bool onTeam = teamIds != null && teamIds.Contains(personId);

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // The extra row is deleted whether or not one exists.
                using (var command = new MySqlCommand("DELETE FROM worship_roll_extra WHERE person_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", personId);
                    command.ExecuteNonQuery();
                }

                if (onTeam)
                {
                    // Removing again refreshes excluded_at, unlike the extra insert, which keeps
                    // its first time stamp.
                    using (var command = new MySqlCommand(@"
                        INSERT INTO worship_roll_exclude (person_id, excluded_at)
                        VALUES (@id, @at)
                        ON DUPLICATE KEY UPDATE excluded_at = @at", MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@id", personId);
                        command.Parameters.AddWithValue("@at", System.DateTime.Now);
                        command.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Person could not be removed from the worship roll.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool AddWorshipSundayGuest(System.DateTime serviceDate, int personId)
        {
            if (personId <= 0)
                return false;

            EnsureWorshipAttendanceTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // Repeating the same guest for the same date changes nothing. LoadOpenWorshipRoll
                // reads these rows for the date's open roll.
                using (var command = new MySqlCommand(@"
                    INSERT INTO worship_sunday_guest (service_date, person_id)
                    VALUES (@date, @id)
                    ON DUPLICATE KEY UPDATE person_id = person_id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@date", serviceDate.Date);
                    command.Parameters.AddWithValue("@id", personId);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("One-Sunday guest could not be added.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool RemoveWorshipSundayGuest(System.DateTime serviceDate, int personId)
        {
            if (personId <= 0)
                return false;

            EnsureWorshipAttendanceTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // The two deletes run as separate statements without a transaction. If the second
                // one throws, the guest row is already gone and false is returned.
                using (var command = new MySqlCommand(@"
                    DELETE FROM worship_sunday_guest
                    WHERE service_date = @date AND person_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@date", serviceDate.Date);
                    command.Parameters.AddWithValue("@id", personId);
                    command.ExecuteNonQuery();
                }

                // Only rows flagged one_sunday_only are deleted, so a person saved as a regular
                // line keeps their attendance. This undoes both AddWorshipSundayGuest and
                // InsertSavedWorshipGuest for the date.
                using var attendance = new MySqlCommand(@"
                    DELETE FROM worship_attendance
                    WHERE service_date = @date AND service_name = @name AND person_id = @id AND one_sunday_only <> 0", MelronorConnection);
                attendance.Parameters.AddWithValue("@date", serviceDate.Date);
                attendance.Parameters.AddWithValue("@name", string.Empty);
                attendance.Parameters.AddWithValue("@id", personId);
                attendance.ExecuteNonQuery();
                return true;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("One-Sunday guest could not be removed.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // ─── Reports ────────────────────────────────────────────────────

        /// <summary>How many times each person was marked present, over a range.</summary>
        public List<WorshipPresentTotal> LoadWorshipPresentTotals(System.DateTime start, System.DateTime end)
        {
            var totals = new List<WorshipPresentTotal>();
            // A reversed range returns an empty list without touching the database. Both ends are
            // compared as dates only and are inclusive.
            if (end.Date < start.Date)
                return totals;

            EnsureWorshipAttendanceTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return totals;

            try
            {
                // Each attendance row is one date for one person on the single unnamed roll, so
                // COUNT(*) is the number of dates present. Example: present on three dates and
                // absent on one in the range gives 3. The INNER JOIN drops attendance for ids with
                // no people row, and the LEFT JOIN keeps people without a family, whose NULL
                // FamilyName sorts first in MySQL's ascending order.
                using (var command = new MySqlCommand(@"
                    SELECT p.PersonId, p.FirstName, p.LastName, p.PreferredName, f.FamilyName,
                           COUNT(*) AS present_count
                    FROM worship_attendance a
                    INNER JOIN people p ON p.PersonId = a.person_id
                    LEFT JOIN families f ON f.FamilyId = p.FamilyId
                    WHERE a.present <> 0 AND a.service_name = @name
                      AND a.service_date >= @start AND a.service_date <= @end
                    GROUP BY p.PersonId, p.FirstName, p.LastName, p.PreferredName, f.FamilyName
                    ORDER BY f.FamilyName, p.LastName, p.FirstName", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@name", string.Empty);
                    command.Parameters.AddWithValue("@start", start.Date);
                    command.Parameters.AddWithValue("@end", end.Date);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            totals.Add(new WorshipPresentTotal
                            {
                                PersonId = reader.GetInt32("PersonId"),
                                Name = PersonLabel(reader),
                                FamilyName = reader.IsDBNull(reader.GetOrdinal("FamilyName")) ? string.Empty : reader.GetString("FamilyName"),
                                PresentCount = reader.GetInt32("present_count")
                            });
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Worship present counts could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return totals;
        }

        // ─── Not seen ───────────────────────────────────────────────────

        public WorshipFollowUpSettings ReadWorshipFollowUpSettings()
        {
            // The object is returned with its own initial values when the connection fails, the
            // row is missing, or the read throws.
            var settings = new WorshipFollowUpSettings();
            EnsureWorshipAttendanceTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return settings;

            try
            {
                using (var command = new MySqlCommand(
                    "SELECT enabled, sunday_count FROM worship_followup_settings WHERE id = 1", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // A NULL or zero stored value reads as disabled.
                        settings.Enabled = !reader.IsDBNull(0) && reader.GetInt32(0) != 0;
                        int count = reader.IsDBNull(1) ? 3 : reader.GetInt32(1);
                        // Example: a stored 0 or -2 becomes 3, NULL becomes 3, and 5 stays 5. This
                        // is the same fallback that SaveWorshipFollowUpSettings applies, so the
                        // count is always at least 1.
                        settings.SundayCount = count < 1 ? 3 : count;
                    }
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Not-seen settings could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return settings;
        }

        public bool SaveWorshipFollowUpSettings(bool enabled, int sundayCount)
        {
            // Example: 0 is stored as 3 and 4 is stored as 4. The upsert works even if the seed
            // row is missing.
            int count = sundayCount < 1 ? 3 : sundayCount;
            EnsureWorshipAttendanceTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                using (var command = new MySqlCommand(@"
                    INSERT INTO worship_followup_settings (id, enabled, sunday_count)
                    VALUES (1, @enabled, @count)
                    ON DUPLICATE KEY UPDATE enabled = @enabled, sunday_count = @count", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@enabled", enabled ? 1 : 0);
                    command.Parameters.AddWithValue("@count", count);
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Not-seen settings could not be saved.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>People who were due and have not been seen, for the Not Seen page.</summary>
        public List<WorshipRollLine> ListWorshipNotSeen()
        {
            var people = new List<WorshipRollLine>();
            // The settings are read through their own connect and disconnect before this method
            // opens its connection. When the check is turned off, the answer is an empty list.
            WorshipFollowUpSettings settings = ReadWorshipFollowUpSettings();
            if (!settings.Enabled)
                return people;

            EnsureWorshipAttendanceTables();
            System.Collections.Generic.HashSet<int> teamIds = PrineZo.Database.ChurchMembers.Instance.ListActivePersonIds();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return people;

            try
            {
                // Candidate dates are the distinct Sunday school session dates, and the taken
                // dates are the unnamed roll's worship_roll_taken rows.
                // WorshipSeenRules.LastRollTaken chooses the days to judge from both lists, the
                // configured count and today's date.
                List<System.DateTime> services = ReadDates("SELECT DISTINCT session_date FROM sunday_school_sessions", false);
                List<System.DateTime> taken = ReadDates(
                    "SELECT service_date FROM worship_roll_taken WHERE service_name = @name", true);
                List<System.DateTime> days = WorshipSeenRules.LastRollTaken(services, taken, settings.SundayCount, System.DateTime.Today);
                // Example: with SundayCount 3 and only two days chosen, nobody is listed.
                if (days.Count < settings.SundayCount)
                    return people; // not enough rolls taken yet to judge

                System.Collections.Generic.HashSet<int> standing = StandingIds(teamIds);
                if (standing.Count == 0)
                    return people; // a standing list of nobody means stop checking

                // Both sets use ordinal comparison and are filled by ReadClassFacts for the chosen
                // days. They are looked up with the same person|date keys built below.
                System.Collections.Generic.HashSet<string> classFacts = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
                System.Collections.Generic.HashSet<string> selfFacts = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
                ReadClassFacts(days, classFacts, selfFacts);
                var roll = ReadWorshipFacts(days);
                System.Collections.Generic.HashSet<string> visits = ReadVisits(days, standing);

                var due = new List<int>();
                foreach (int personId in standing)
                {
                    var facts = new List<WorshipDayFact>();
                    foreach (System.DateTime day in days)
                    {
                        // Example: person 42 on a given day becomes "42|" followed by the date as
                        // four-digit year, month and day joined by dashes, formatted in the
                        // invariant culture. Any set looked up with this key only matches entries
                        // built in exactly this form.
                        string key = personId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + day.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                        bool onClasses = selfFacts.Contains(key);
                        bool onWorshipRollRaw = roll.TryGetValue(key, out var entry);
                        // A one-Sunday row does not put the person on the list for that day. Seen
                        // below still uses the raw entry, though, so a guest row marked present
                        // counts as being seen.
                        bool onWorshipRoll = onWorshipRollRaw && !entry.OneSundayOnly;
                        bool seen = WorshipSeenRules.Seen(
                            classFacts.Contains(key),
                            visits.Contains(key),
                            onWorshipRollRaw && entry.Present);
                        // A person is on the list for a day when they appear in the class facts
                        // for themselves or have a regular worship roll row.
                        facts.Add(new WorshipDayFact { Date = day, OnList = onClasses || onWorshipRoll, Seen = seen });
                    }

                    // IsDue judges each standing person from the per-day facts and the configured
                    // count, with the first three arguments fixed.
                    if (WorshipSeenRules.IsDue(true, true, false, settings.SundayCount, facts))
                        due.Add(personId);
                }

                if (due.Count == 0)
                    return people;

                foreach (WorshipRollLine line in ReadPeople(due))
                    people.Add(line);
                // Names are ordered by the current culture.
                people.Sort((left, right) => string.Compare(left.Name, right.Name, StringComparison.CurrentCulture));
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("People not seen could not be listed.", ex);
                // On any error the partial list is dropped, so the caller gets an empty list.
                people.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return people;
        }

        // ─── Imports ────────────────────────────────────────────────────

        /// <summary>Writes imported worship attendance on the connection and transaction the
        /// import is already using, and marks the roll for that date as taken.</summary>
        public static bool WriteImportedWorshipAttendance(MySqlConnection connection, MySqlTransaction transaction,
            System.DateTime serviceDate, int personId, bool present)
        {
            // This method makes no table check, opens no connection and does not commit.
            // Exceptions go to the caller, which owns the connection and transaction, and false is
            // returned only for a non-positive person id.
            if (personId <= 0)
                return false;

            // On a duplicate, present and source are overwritten and the row is restamped, while
            // one_sunday_only and recorded_by_user_id keep their earlier values. New rows get a
            // NULL recorder because that column is left out.
            using (var command = new MySqlCommand(@"
                INSERT INTO worship_attendance
                    (service_date, service_name, person_id, present, one_sunday_only, source, recorded_at)
                VALUES (@date, '', @person, @present, 0, 'import', @at)
                ON DUPLICATE KEY UPDATE present = @present, source = 'import', recorded_at = @at", connection, transaction))
            {
                command.Parameters.AddWithValue("@date", serviceDate.Date);
                command.Parameters.AddWithValue("@person", personId);
                command.Parameters.AddWithValue("@present", present ? 1 : 0);
                command.Parameters.AddWithValue("@at", System.DateTime.Now);
                command.ExecuteNonQuery();
            }

            // "saved_at = saved_at" keeps an existing taken time. Once the caller commits,
            // LoadWorshipRoll treats the date as saved and reads its attendance rows.
            using var taken = new MySqlCommand(@"
                INSERT INTO worship_roll_taken (service_date, service_name, saved_at)
                VALUES (@date, '', @at)
                ON DUPLICATE KEY UPDATE saved_at = saved_at", connection, transaction);
            taken.Parameters.AddWithValue("@date", serviceDate.Date);
            taken.Parameters.AddWithValue("@at", System.DateTime.Now);
            taken.ExecuteNonQuery();
            return true;
        }

        /// <summary>Writes an imported headcount for the Sunday morning service, with an
        /// edit entry recorded as made by the import.</summary>
        public static bool WriteImportedHeadcount(MySqlConnection connection, MySqlTransaction transaction,
            System.DateTime serviceDate, int count)
        {
            // This upserts the row for the 'sunday-morning' service with an empty campus key, so
            // importing the same date again overwrites the count.
            using (var command = new MySqlCommand(@"
                INSERT INTO worship_headcount (service_date, service_key, campus_key, headcount, updated_at)
                VALUES (@date, 'sunday-morning', '', @count, @at)
                ON DUPLICATE KEY UPDATE headcount = @count, updated_at = @at", connection, transaction))
            {
                command.Parameters.AddWithValue("@date", serviceDate.Date);
                command.Parameters.AddWithValue("@count", count);
                command.Parameters.AddWithValue("@at", System.DateTime.Now);
                command.ExecuteNonQuery();
            }

            // Every call appends an edit row, even when the count did not change. The editor is
            // 'import', and the old headcount and both online values are NULL.
            using (var command = new MySqlCommand(@"
                INSERT INTO worship_headcount_edits
                    (service_date, service_key, campus_key, edited_at, editor, old_headcount, new_headcount, old_online, new_online, old_note, new_note)
                VALUES (@date, 'sunday-morning', '', @at, 'import', NULL, @count, NULL, NULL, '', '')", connection, transaction))
            {
                command.Parameters.AddWithValue("@date", serviceDate.Date);
                command.Parameters.AddWithValue("@count", count);
                command.Parameters.AddWithValue("@at", System.DateTime.Now);
                command.ExecuteNonQuery();
            }
            // The result is always true; failures surface only as exceptions.
            return true;
        }

        // ─── Roll composition ───────────────────────────────────────────

        private List<WorshipRollLine> LoadOpenWorshipRoll(System.DateTime serviceDate)
        {
            var lines = new List<WorshipRollLine>();
            // The active member ids are fetched before the connection opens. This method makes no
            // table check of its own and depends on LoadWorshipRoll having made one.
            System.Collections.Generic.HashSet<int> teamIds = PrineZo.Database.ChurchMembers.Instance.ListActivePersonIds();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return lines;

            try
            {
                System.Collections.Generic.HashSet<int> standing = StandingIds(teamIds);
                // The date's guests are read with the date as the parameter, while the extras are
                // read without one.
                System.Collections.Generic.HashSet<int> guests = ReadIdSet(
                    "SELECT person_id FROM worship_sunday_guest WHERE service_date = @date", serviceDate);

                // A guest who is also standing appears once in the union.
                var ids = new System.Collections.Generic.HashSet<int>(standing);
                foreach (int guest in guests)
                    ids.Add(guest);

                System.Collections.Generic.HashSet<int> extras = ReadIdSet(
                    "SELECT person_id FROM worship_roll_extra", null);

                var people = ReadPeople(ids);
                foreach (WorshipRollLine line in people)
                {
                    // Example: person 7, a guest but not standing, becomes a present one-Sunday
                    // line marked "guest". Person 9, both standing and a guest, is treated as
                    // standing and starts absent, marked "extra" if listed in worship_roll_extra
                    // and "member" otherwise.
                    bool isGuest = guests.Contains(line.PersonId) && !standing.Contains(line.PersonId);
                    line.OneSundayOnly = isGuest;
                    line.Present = isGuest;
                    line.How = isGuest ? "guest" : (extras.Contains(line.PersonId) ? "extra" : "member");
                    lines.Add(line);
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("Worship roll could not be loaded.", ex);
                // On error the lines read so far are dropped, so the caller gets an empty roll.
                lines.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // Sorting runs after the connection is closed and also on an empty list.
            lines.Sort(CompareLines);
            return lines;
        }
    }
}
