/*
 * Stores and reads household records in MySQL, together with their portraits, anniversaries, the
 * monthly calendar PDFs and a history of how each household looks in the public directory. Nearly
 * every public method opens MelronorConnection with ConnectToMySqlDatabase and closes it again in
 * a finally block, so each call stands alone. Helpers named "Connected" or "Open", and a few
 * private helpers, run on a connection the caller has already opened. The household writes (add,
 * update, delete, merge, picture save and picture hide) end with NoteDirectoryChange or
 * NoteDirectoryDeleted, and only after their own connection is closed. Those notes create the
 * history tables on first use, write a one-time baseline for every household, and then add a
 * snapshot only when the visible page or its listed state differs from the last stored one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using MySqlConnector;


namespace PrineZo
{
    /// <summary>
    /// Exposed through Instance. Its methods share MelronorConnection, so a method that calls
    /// another connecting method closes its own connection first. The calls to the directory notes
    /// are placed after DisconnectFromMySqlDatabase for this reason.
    /// </summary>
    public class FamilyDatabase : PrineZoDatabase
    {
        // Keeps a directory note from starting another one while it runs.
        private static int _directoryNoteDepth;

        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static FamilyDatabase _instance;

        /// Column that tracks which household photos have been split out to people.
        public const string PeopleSplitColumn = "PeopleSplit";

        /// <summary>
        /// Public form of the calendar table setup. It opens and closes its own connection around
        /// EnsureChurchMonthCalendarOpen. A failure is only logged, so callers get no signal that
        /// the table is missing.
        /// </summary>
        public void EnsureChurchMonthCalendarTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                EnsureChurchMonthCalendarOpen();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The monthly calendar table was not created.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Needs a connection that is already open. SavePublishedMonthCalendar calls it inside its
        /// own connection, so the table exists before the upsert runs.
        /// </summary>
        private void EnsureChurchMonthCalendarOpen()
        {
            // The primary key on (CalendarYear, CalendarMonth) limits the table to one row per
            // month. The upsert in SavePublishedMonthCalendar relies on that key to replace the
            // row instead of adding a second one.
            using var command = new MySqlCommand(@"
                CREATE TABLE IF NOT EXISTS church_month_calendars (
                    CalendarYear SMALLINT NOT NULL,
                    CalendarMonth TINYINT NOT NULL,
                    Title VARCHAR(200) NOT NULL,
                    Pdf MEDIUMBLOB NOT NULL,
                    UpdatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    PRIMARY KEY (CalendarYear, CalendarMonth)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection);
            TryEnsureTable(command);
        }

        /// <summary>
        /// Returns false without touching the database when the input is rejected, when no
        /// connection can be made, or when the insert throws. Returns true only after
        /// ExecuteNonQuery completes.
        /// </summary>
        public bool SavePublishedMonthCalendar(int year, int month, string title, byte[] pdf)
        {
            // Only a real month with a PDF can be published; one copy is kept per month.
            if (year < 2000 || year > 9999 || month is < 1 or > 12 || pdf == null || pdf.Length == 0) return false;
            // The Title column is VARCHAR(200), so longer titles are cut to their first 200
            // characters and are not rejected. For example, a 250-character title is saved as
            // characters 0 to 199.
            if (title.Length > 200) title = title[..200];
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                EnsureChurchMonthCalendarOpen();
                // ON DUPLICATE KEY UPDATE makes publishing the same year and month again replace
                // the title and PDF and refresh UpdatedAt. Publishing month 3 twice leaves one row
                // holding the second PDF.
                using var command = new MySqlCommand(@"
                    INSERT INTO church_month_calendars (CalendarYear, CalendarMonth, Title, Pdf, UpdatedAt)
                    VALUES (@year, @month, @title, @pdf, CURRENT_TIMESTAMP)
                    ON DUPLICATE KEY UPDATE Title = VALUES(Title), Pdf = VALUES(Pdf), UpdatedAt = CURRENT_TIMESTAMP", MelronorConnection);
                command.Parameters.AddWithValue("@year", year);
                command.Parameters.AddWithValue("@month", month);
                command.Parameters.AddWithValue("@title", title);
                // The PDF is bound with an explicit MediumBlob type rather than AddWithValue, so
                // the byte array goes in as binary data that matches the column type.
                command.Parameters.Add("@pdf", MySqlDbType.MediumBlob).Value = pdf;
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to save the published monthly calendar", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // Records the public directory the way the household appears right now.
        public void NoteDirectoryChange(int familyId)
        {
            // Ignores ids of zero or below and any call made while a note is already running. Only
            // the outermost note writes anything.
            if (familyId <= 0 || _directoryNoteDepth > 0) return;
            _directoryNoteDepth++;
            try
            {
                EnsureDirectoryHistory();
                // LoadDirectoryPage returns null when no families row has this id. In that case
                // nothing is recorded here, and NoteDirectoryDeleted is the path for removed
                // households.
                var visible = LoadDirectoryPage(familyId);
                // The event name follows the household's listed flag. A household still in the
                // table but taken off the directory is stored as "deleted", so readers see it
                // disappear. Passing null for the time makes InsertConnected stamp the current
                // local time.
                if (visible != null) InsertDirectorySnapshot(visible, visible.Listed ? "changed" : "deleted", null);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Directory history was not recorded.", ex);
            }
            finally
            {
                _directoryNoteDepth--;
            }
        }

        // Records the final appearance of a household that has already been removed.
        public void NoteDirectoryDeleted(int familyId, string name)
        {
            // Uses the same guards as NoteDirectoryChange: the id must be positive and no note may
            // already be running.
            if (familyId <= 0 || _directoryNoteDepth > 0) return;
            _directoryNoteDepth++;
            try
            {
                EnsureDirectoryHistory();
                // The families row is already gone, so a minimal page is built from the id and the
                // name the caller saved before deleting. A null name is stored as an empty string.
                InsertDirectorySnapshot(new DirectoryVisiblePage
                {
                    FamilyId = familyId,
                    Listed = false,
                    Name = name ?? string.Empty
                }, "deleted", null);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Directory history was not recorded for a removed household.", ex);
            }
            finally
            {
                _directoryNoteDepth--;
            }
        }

        /// <summary>
        /// Runs before every history read and note. After the first successful run, the mark row
        /// makes it return after only the table check and one read of InstalledAt.
        /// </summary>
        public void EnsureDirectoryHistory()
        {
            EnsureDirectoryTables();
            // A non-empty InstalledAt means the baseline was already written. ReadInstalledAt also
            // returns empty when the read fails, and then the baseline is attempted again.
            if (ReadInstalledAt().Length > 0) return;

            // If history rows exist from before the mark was written, the baseline is dated at the
            // earliest of them rather than now. Baseline rows then never sort after real changes.
            // On an empty history table the current local time is used instead.
            var earlier = EarliestHistoryStamp();
            var startedAt = earlier.Length > 0
                ? earlier
                : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // The hidden people, the families and each household's page are loaded before this
            // method opens its connection, because each of those helpers opens and closes the
            // connection on its own.
            var hidden = HiddenDirectoryPeople();
            var pages = new List<DirectoryVisiblePage>();
            // Unlike CurrentDirectoryPages, the baseline takes every household with a positive id,
            // listed or not. The listed flag travels inside each page. A failed family read yields
            // an empty list and an empty baseline.
            foreach (var family in TryGetAllFamilies() ?? new List<Family>())
            {
                if (family.FamilyId <= 0) continue;
                pages.Add(LoadFromFamily(family, hidden));
            }

            // The inserts and the mark share one connection. A failure before the mark is written
            // leaves InstalledAt empty, so the next call tries the baseline again.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // InsertConnected skips a household whose latest stored snapshot already matches,
                // so a retried baseline does not duplicate rows for households already written.
                foreach (var page in pages) InsertConnected(page, "baseline", startedAt);

                // MarkId 1 is the only mark row the code reads. A second insert with the same key
                // fails on the primary key, and that failure ends in the catch below.
                using var mark = new MySqlCommand(@"INSERT INTO directory_history_mark (MarkId, InstalledAt) VALUES (1, @InstalledAt)", MelronorConnection);
                mark.Parameters.AddWithValue("@InstalledAt", startedAt);
                mark.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // If the mark is readable after the error (for example, the insert failed on a
                // duplicate key because the mark already existed), nothing is logged. Only a
                // baseline that is still unmarked produces a warning.
                if (ReadInstalledAtConnected().Length == 0) SimpleFileLogger.LogWarning("Directory history could not be started.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Makes sure the baseline exists first, so the value returned is empty only when the mark
        /// could not be written or read.
        /// </summary>
        public string DirectoryInstalledAt()
        {
            EnsureDirectoryHistory();
            return ReadInstalledAt();
        }

        /// <summary>
        /// Returns an empty list when no connection can be made. A query error is not caught here
        /// and reaches the caller after the connection is closed.
        /// </summary>
        public List<DirectoryHistoryRow> ReadDirectoryHistory()
        {
            EnsureDirectoryHistory();
            var result = new List<DirectoryHistoryRow>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // Rows are grouped by household and in time order within each group. HistoryId
                // breaks ties between rows written in the same second, which can happen because
                // ChangedAt is stored to whole seconds.
                using var command = new MySqlCommand(@"SELECT FamilyId, ChangedAt, Snapshot FROM directory_page_history ORDER BY FamilyId, ChangedAt, HistoryId", MelronorConnection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // ChangedAt is written as invariant "yyyy-MM-dd HH:mm:ss" text, the same form
                    // ReadInstalledAt returns, so the two can be compared as strings. Null values
                    // become empty strings.
                    result.Add(new DirectoryHistoryRow
                    {
                        FamilyId = reader.GetInt32("FamilyId"),
                        ChangedAt = reader.IsDBNull(reader.GetOrdinal("ChangedAt"))
                            ? string.Empty
                            : Convert.ToDateTime(reader["ChangedAt"], CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                        Snapshot = reader.IsDBNull(reader.GetOrdinal("Snapshot")) ? string.Empty : reader.GetString("Snapshot")
                    });
                }
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// Builds what the directory would show now for listed households only. It uses the same
        /// hidden-people rule and page builder as the history, so its pages can be compared with
        /// stored snapshots.
        /// </summary>
        public List<DirectoryVisiblePage> CurrentDirectoryPages()
        {
            EnsureDirectoryHistory();
            var hidden = HiddenDirectoryPeople();
            var result = new List<DirectoryVisiblePage>();
            // A failed family read yields an empty list here, not an error.
            foreach (var family in TryGetAllFamilies() ?? new List<Family>())
            {
                // Never listed stays out fully.
                if (family.FamilyId <= 0 || !family.IsIncludedInDirectory) continue;
                result.Add(LoadFromFamily(family, hidden));
            }
            return result;
        }

        /// <summary>
        /// Returns null when GetFamilyById gives back the default Family. Its FamilyId is 0 when no
        /// row matched, the read failed or no connection was made.
        /// </summary>
        private DirectoryVisiblePage LoadDirectoryPage(int familyId)
        {
            var family = GetFamilyById(familyId);
            // GetFamilyById signals "not found" with a FamilyId of 0 and not with null, which is
            // why the id is tested.
            if (family.FamilyId <= 0) return null;
            return LoadFromFamily(family, HiddenDirectoryPeople());
        }

        /// <summary>
        /// Gathers the raw household fields, each member's fields and show-flags, and the household
        /// picture. DirectoryDelta.FromHousehold then turns them into a page. The hidden set is
        /// passed through so unconfirmed people can be left out there.
        /// </summary>
        private DirectoryVisiblePage LoadFromFamily(Family family, HashSet<int> hidden)
        {
            var members = new List<DirectoryPersonInput>();
            // Null name, email and phone values become empty strings, so the page built from them
            // has no nulls in these fields.
            foreach (var person in PeopleDatabase.Instance.GetPeopleByFamilyId(family.FamilyId))
            {
                members.Add(new DirectoryPersonInput
                {
                    Id = person.PersonId,
                    First = person.FirstName ?? string.Empty,
                    Preferred = person.PreferredName ?? string.Empty,
                    Last = person.LastName ?? string.Empty,
                    Email = person.Email ?? string.Empty,
                    Cell = person.CellPhone ?? string.Empty,
                    ShowEmail = person.ShowEmailInDirectory,
                    ShowPhone = person.ShowPhoneInDirectory,
                    ShowPicture = person.ShowPictureInDirectory,
                    ShowAddress = person.ShowAddressInDirectory,
                    Portrait = person.Portrait
                });
            }
            // GetHouseholdPicture returns null when there is no picture or its read fails, and
            // then a null image is passed on. Its IncludeInDirectory result is not used here,
            // because the household's own picture flag is passed separately.
            var picture = GetHouseholdPicture(family.FamilyId);
            // The argument order must match DirectoryDelta.FromHousehold exactly. Several
            // neighbouring arguments are bools or strings, so a swap would still compile.
            return DirectoryDelta.FromHousehold(family.FamilyId, family.IsIncludedInDirectory,
                family.FamilyName, family.IncludeNameInDirectory, family.IncludeAddressInDirectory,
                family.IncludePhoneInDirectory, family.IncludeEmailInDirectory, family.IncludePictureInDirectory,
                family.Address, family.ApartmentNumber, family.City, family.State, family.Zip, family.Country,
                family.HomePhone, members, picture?.Image, hidden);
        }

        /// <summary>
        /// Returns the set of person ids to leave out of directory pages. On any error it returns
        /// an empty set and logs a warning, so nobody is left out in that case.
        /// </summary>
        private static HashSet<int> HiddenDirectoryPeople()
        {
            try
            {
                // Unconfirmed people stay hidden unless they are active church members.
                var hidden = CanvassDatabase.Instance.ListUnconfirmedPersonIds() ?? new HashSet<int>();
                // Active church members are taken out of the unconfirmed set. For example,
                // unconfirmed {4, 7, 9} minus active {7} leaves {4, 9} hidden.
                var confirmed = Database.ChurchMembers.Instance.ListActivePersonIds();
                // A null list of active members leaves the unconfirmed set as it is.
                if (confirmed != null) hidden.ExceptWith(confirmed);
                return hidden;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Unconfirmed people could not be left out of directory history.", ex);
                // A fresh empty set is returned, not a partly filled one, so an error midway does
                // not hide only some people.
                return new HashSet<int>();
            }
        }

        /// <summary>
        /// Opens its own connection around InsertConnected. It does nothing when no connection can
        /// be made, and insert errors reach the calling note, which logs them.
        /// </summary>
        private void InsertDirectorySnapshot(DirectoryVisiblePage page, string eventName, string changedAt)
        {
            // Failing to connect is silent here. The snapshot is simply not written.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                InsertConnected(page, eventName, changedAt);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Needs an open connection. It appends a history row only when the page's hash or listed
        /// state differs from the latest stored snapshot for the household. This keeps repeated
        /// notes and retried baselines from piling up identical rows.
        /// </summary>
        private void InsertConnected(DirectoryVisiblePage page, string eventName, string changedAt)
        {
            // The snapshot text carries the event name as well as the page. The hash is computed
            // from the page alone, so a "baseline" and a "changed" row for the same page count as
            // equal.
            var snapshot = DirectoryDelta.Snapshot(eventName, page);
            var hash = DirectoryDelta.Hash(page);

            // The latest row is picked by ChangedAt and then by HistoryId. This ordering matches
            // ReadDirectoryHistory, so "latest" means the same row in both places.
            string known;
            using (var check = new MySqlCommand(@"SELECT Snapshot FROM directory_page_history WHERE FamilyId = @FamilyId ORDER BY ChangedAt DESC, HistoryId DESC LIMIT 1", MelronorConnection))
            {
                check.Parameters.AddWithValue("@FamilyId", page.FamilyId);
                // A null result means the household has no history yet, and the new row is always
                // written.
                var latest = MemberFieldRead.Text(check);
                if (latest != null)
                {
                    // Only the listed flag and the hash are compared. For example, a stored hash H
                    // with listed true, against a page with hash H and listed false, still writes
                    // a new row.
                    var (_, listedBefore, _, hashBefore) = DirectoryDelta.ReadSnapshot(latest);
                    // Returning here skips the insert entirely. No timestamp is taken and the
                    // history is left unchanged.
                    if (hashBefore == hash && listedBefore == page.Listed) return;
                }
            }

            // The caller's time is used when it is given, as the baseline does with startedAt.
            // Otherwise the current local time is used in the same invariant format.
            known = string.IsNullOrWhiteSpace(changedAt)
                ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                : changedAt;
            // PersonId and FromFamilyId are always written as NULL by this code. Only
            // household-level rows are recorded here.
            using var insert = new MySqlCommand(@"INSERT INTO directory_page_history (FamilyId, PersonId, FromFamilyId, ChangedAt, Snapshot) VALUES (@FamilyId, NULL, NULL, @ChangedAt, @Snapshot)", MelronorConnection);
            insert.Parameters.AddWithValue("@FamilyId", page.FamilyId);
            insert.Parameters.AddWithValue("@ChangedAt", known);
            insert.Parameters.AddWithValue("@Snapshot", snapshot);
            insert.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs on every EnsureDirectoryHistory call. Once both tables exist, it costs only the two
        /// existence checks.
        /// </summary>
        private void EnsureDirectoryTables()
        {
            // Each DirectoryTableExists call opens and closes the connection, so both checks
            // finish before this method opens its own.
            if (DirectoryTableExists("directory_page_history") && DirectoryTableExists("directory_history_mark")) return;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                using (var pages = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS directory_page_history (
                        HistoryId INT NOT NULL AUTO_INCREMENT,
                        FamilyId INT NOT NULL,
                        PersonId INT NULL,
                        FromFamilyId INT NULL,
                        ChangedAt DATETIME NOT NULL,
                        Snapshot TEXT NOT NULL,
                        PRIMARY KEY (HistoryId),
                        KEY idx_directory_history_family (FamilyId, ChangedAt)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection))
                {
                    pages.ExecuteNonQuery();
                }
                using (var marks = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS directory_history_mark (
                        MarkId INT NOT NULL,
                        InstalledAt DATETIME NOT NULL,
                        PRIMARY KEY (MarkId)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4", MelronorConnection))
                {
                    marks.ExecuteNonQuery();
                }
                // Runs after the CREATE statements, so MemberFieldSchemaCache forgets this
                // database's entry once the two tables are present.
                MemberFieldSchemaCache.Forget(MelronorConnection.Database);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns false when no connection can be made. The caller then tries to create the
        /// tables, and the IF NOT EXISTS clauses make that harmless if they already exist.
        /// </summary>
        private bool DirectoryTableExists(string table)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // DATABASE() limits the lookup to the schema of the current connection, so a table
                // with the same name in another schema does not count.
                using var command = new MySqlCommand(@"SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = @table", MelronorConnection);
                command.Parameters.AddWithValue("@table", table);
                return Convert.ToInt32(command.ExecuteScalar() ?? 0) > 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Opens its own connection and returns an empty string if that fails. The same empty value
        /// stands for "not yet installed" in EnsureDirectoryHistory.
        /// </summary>
        private string ReadInstalledAt()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return string.Empty;
            try
            {
                return ReadInstalledAtConnected();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        private string ReadInstalledAtConnected()
        {
            try
            {
                using var command = new MySqlCommand(@"SELECT InstalledAt FROM directory_history_mark WHERE MarkId = 1 LIMIT 1", MelronorConnection);
                var value = command.ExecuteScalar();
                // A missing row gives null from ExecuteScalar. Both null and DBNull mean the
                // baseline has not been marked.
                if (value == null || value == DBNull.Value) return string.Empty;
                return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds the oldest ChangedAt already stored. The baseline in EnsureDirectoryHistory uses
        /// it as its own time.
        /// </summary>
        private string EarliestHistoryStamp()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return string.Empty;
            try
            {
                // MIN over an empty table returns one NULL row. That case comes back as an empty
                // string, and the caller then uses the current time.
                using var command = new MySqlCommand(@"SELECT MIN(ChangedAt) FROM directory_page_history", MelronorConnection);
                var value = command.ExecuteScalar();
                if (value == null || value == DBNull.Value) return string.Empty;
                return Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }




        /// Lists households that have had all of their people removed, as a list of family IDs
        public List<int> ListEmptyFamilyIds()
        {
            // Returns an empty list when no connection can be made or the query fails. A failure
            // is logged but not shown to the user.
            var ids = new List<int>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return ids;
            try
            {
                // The LEFT JOIN keeps households that match no people, and COUNT(p.PersonId) skips
                // the NULL that such a household gets. For example, a family with no people rows
                // gives one joined row with a NULL PersonId, a count of 0, and so is listed.
                using var command = new MySqlCommand(@"
                SELECT f.FamilyId
                FROM families f
                LEFT JOIN people p ON p.FamilyId = f.FamilyId
                GROUP BY f.FamilyId
                HAVING COUNT(p.PersonId) = 0", MelronorConnection);
                using var reader = command.ExecuteReader();
                while (reader.Read()) ids.Add(reader.GetInt32("FamilyId"));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list empty households.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return ids;
        }

        /// <summary>
        /// Moves everything from the source household into the target inside one transaction, then
        /// deletes the source. It returns true only after the commit. The directory notes run after
        /// the connection is closed.
        /// </summary>
        public bool MergeFamily(int sourceId, int targetId)
        {
            // Refuse impossible/self merge up front, no DB needed to know the answer
            if (!HouseholdAdmin.CanMerge(sourceId, targetId)) return false;

            // The merge needs a connection. Without one it reports failure before any transaction
            // starts.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            // The source name is read before the families row is deleted, so the note for the
            // removed household can still show it.
            string sourceName = string.Empty;
            bool committed = false;
            MySqlTransaction transaction = null;
            try
            {
                // Every statement below runs on this transaction. If a required step throws, the
                // moves already made are rolled back together with it.
                transaction = MelronorConnection.BeginTransaction();
                using (var nameCommand = new MySqlCommand("SELECT FamilyName FROM families WHERE FamilyId = @from",
                           MelronorConnection, transaction))
                {
                    nameCommand.Parameters.AddWithValue("@from", sourceId);
                    var name = MemberFieldRead.Text(nameCommand);
                    if (name != null) sourceName = name;
                }

                // Run and not TryRun: if people cannot be moved, the whole merge fails and rolls
                // back. Otherwise the source would be deleted while people still pointed at it.
                Run(transaction, "UPDATE people SET FamilyId = @to WHERE FamilyId = @from", sourceId, targetId);

                // The portrait table may not exist, so a failure here is logged and the merge
                // continues with the other steps.
                TryRun(transaction, "UPDATE familyportraits SET FamilyId = @to WHERE FamilyId = @from", sourceId, targetId);

                // familyanniversaries allows one row per FamilyId. The source row moves only when
                // the target has none. The inner derived table "kept" is there because MySQL does
                // not let a subquery read the same table an UPDATE is changing. For example,
                // source 3 with a row and target 8 without one: the row moves to 8.
                TryRun(transaction, @"UPDATE familyanniversaries
                      SET FamilyId = @to
                      WHERE FamilyId = @from
                        AND NOT EXISTS (SELECT 1 FROM (SELECT FamilyId FROM familyanniversaries WHERE FamilyId = @to) kept)", sourceId, targetId);
                // Removes any source anniversary that was not moved because the target already had
                // one. When the move succeeded, this finds nothing to delete.
                TryRun(transaction, "DELETE FROM familyanniversaries WHERE FamilyId = @from", sourceId, targetId);

                // Run and not TryRun: if the source household cannot be removed, the merge is
                // rolled back. Run also binds @to here, which this statement does not use.
                Run(transaction, "DELETE FROM families WHERE FamilyId = @from", sourceId, targetId);

                // committed is set only after Commit returns. The finally block uses it to decide
                // whether the directory notes run.
                transaction.Commit();
                committed = true;
                return true;
            }
            catch (Exception ex)
            {
                // A rollback failure is logged on its own, and the original error is still logged
                // and reported as false.
                try { transaction?.Rollback(); }
                catch (Exception rollbackEx) { SimpleFileLogger.LogError("Could not undo a household merge.", rollbackEx); }
                SimpleFileLogger.LogError("Could not merge households.", ex);
                return false;
            }
            finally
            {
                // The transaction is disposed and the connection closed before the notes run,
                // because each note opens the connection again itself.
                transaction?.Dispose();
                DisconnectFromMySqlDatabase();
                // The notes run only after a successful commit. The removed household is noted
                // with its saved name, and the target is re-read so its note reflects the people
                // who just joined it.
                if (committed)
                {
                    // The removed household and the one it joined both get a directory note.
                    NoteDirectoryDeleted(sourceId, sourceName);
                    NoteDirectoryChange(targetId);
                }
            }
        }

        private static void Run(MySqlTransaction transaction, string sql, int sourceId, int targetId)
        {
            // Taking the connection from the transaction keeps the command bound to the same
            // connection that began it.
            using var command = new MySqlCommand(sql, transaction.Connection, transaction);
            command.Parameters.AddWithValue("@from", sourceId);
            command.Parameters.AddWithValue("@to", targetId);
            command.ExecuteNonQuery();
        }

        /// Optional tables: a missing one is skipped, never the whole merge
        private static void TryRun(MySqlTransaction transaction, string sql, int sourceId, int targetId)
        {
            // A failure is logged and swallowed, so the caller cannot tell this step apart from
            // one that succeeded.
            try { Run(transaction, sql, sourceId, targetId); }
            catch (Exception ex) { SimpleFileLogger.LogError("A household table was left as it was during merge.", ex); }
        }

        /// Gets the singleton instance of FamilyDatabase
        public static FamilyDatabase Instance
        {
            get
            {
                // The instance is created on the first read, and every later read returns that
                // same object.
                return _instance ??= new FamilyDatabase();
            }
        }

        /// <summary>
        /// Represents a family with all its details.
        /// </summary>
        public struct Family
        {
            /// Family unique ID
            public int FamilyId { get; set; }
            /// Family name
            public string FamilyName { get; set; }
            /// Family address
            public string Address { get; set; }
            /// Apartment number (optional)
            public string ApartmentNumber { get; set; }
            /// City
            public string City { get; set; }
            /// State
            public string State { get; set; }
            /// Zip code
            public string Zip { get; set; }
            /// Country
            public string Country { get; set; }
            /// Home phone number of family
            public string HomePhone { get; set; }
            /// Family is listed in the directory.
            public bool IsIncludedInDirectory { get; set; }
            /// Shared directory option: show the family name.
            public bool IncludeNameInDirectory { get; set; }
            /// Shared directory option: show the family address.
            public bool IncludeAddressInDirectory { get; set; }
            /// Shared directory option: show the family phone number.
            public bool IncludePhoneInDirectory { get; set; }
            /// Shared directory option: show the family email address.
            public bool IncludeEmailInDirectory { get; set; }
            /// Shared directory option: show the household picture.
            public bool IncludePictureInDirectory { get; set; }
            /// ID of the Head of Household person
            public int? HeadOfHouseholdPersonId { get; set; }
            /// Timestamp when family record was created
            public DateTime CreatedAt { get; set; }
            /// Timestamp of last update to family record
            public DateTime? UpdatedAt { get; set; }
        }

        /// <summary>
        /// Creates families with a nullable head-of-household column and no foreign key. The table
        /// can then exist before people does, and AddHeadOfHouseholdForeignKeyToFamilies adds the
        /// link afterwards.
        /// </summary>
        public void CreateFamiliesTableWithoutHeadFk()
        {
            // Each directory flag defaults to 0, so a household added without setting them is
            // unlisted and shows nothing.
            const string sql = @"
        CREATE TABLE IF NOT EXISTS families (
            FamilyId INT NOT NULL AUTO_INCREMENT,
            FamilyName TEXT NOT NULL,
            Address TEXT,
            ApartmentNumber TEXT,
            City TEXT,
            State TEXT,
            Zip TEXT,
            Country TEXT,
            HomePhone TEXT,
            IsIncludedInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            IncludeNameInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            IncludeAddressInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            IncludePhoneInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            IncludeEmailInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            IncludePictureInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            HeadOfHouseholdPersonId INT NULL,  -- No FK here yet
            CreatedAt DATETIME DEFAULT CURRENT_TIMESTAMP,
            UpdatedAt DATETIME,
            PRIMARY KEY (FamilyId)
        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
    ";

            // Failing to connect returns quietly. A statement error is logged in the catch below
            // and not rethrown.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                TryEnsureTable(command);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to create families table (no FK)", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // Optional step: adds the household-head link after people exist.
        public void AddHeadOfHouseholdForeignKeyToFamilies()
        {
            // Checks for the constraint by name first, so running this again after the key exists
            // does nothing.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                // Check if already exists
                using MySqlCommand checkCmd = new MySqlCommand(@"
                    SELECT COUNT(*) FROM information_schema.TABLE_CONSTRAINTS
                    WHERE CONSTRAINT_SCHEMA = DATABASE()
                      AND TABLE_NAME = 'families'
                      AND CONSTRAINT_NAME = 'fk_families_head_of_household'",
                    MelronorConnection);

                // A count above zero means the constraint is already present, and the return still
                // closes the connection through the finally block.
                int exists = Convert.ToInt32(checkCmd.ExecuteScalar() ?? 0);
                if (exists > 0) return; // Already added

                // Now safe to add FK (people exists)
                string sql = @"
                    ALTER TABLE families
                    ADD CONSTRAINT fk_families_head_of_household
                    FOREIGN KEY (HeadOfHouseholdPersonId)
                    REFERENCES people(PersonId)
                    ON DELETE SET NULL";

                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                // With ON DELETE SET NULL, deleting the head person clears HeadOfHouseholdPersonId
                // instead of blocking the delete or removing the household.
                TryRunSchemaStatement(command, "Schema step failed while adding fk_families_head_of_household.");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to add HeadOfHousehold FK to Families", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// DEPRECATED: Use CreateFamiliesTableWithoutHeadFk + AddHeadOfHouseholdForeignKeyToFamilies
        /// Creates the 'families' table in the MySQL database if it does not exist.
        /// </summary>
        public void CreateFamiliesTable()
        {
            // Same columns as the no-FK version, plus an inline foreign key to people. This form
            // only works once the people table exists.
            const string sql = @"
        CREATE TABLE IF NOT EXISTS families (
            FamilyId INT NOT NULL AUTO_INCREMENT,
            FamilyName TEXT NOT NULL,
            Address TEXT,
            ApartmentNumber TEXT,
            City TEXT,
            State TEXT,
            Zip TEXT,
            Country TEXT,
            HomePhone TEXT,
            IsIncludedInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            IncludeNameInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            IncludeAddressInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            IncludePhoneInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            IncludeEmailInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            IncludePictureInDirectory TINYINT(1) NOT NULL DEFAULT 0,
            HeadOfHouseholdPersonId INT NULL,   -- ← Changed to NULLable
            CreatedAt DATETIME DEFAULT CURRENT_TIMESTAMP,
            UpdatedAt DATETIME,
            PRIMARY KEY (FamilyId),
            FOREIGN KEY (HeadOfHouseholdPersonId) REFERENCES people(PersonId) ON DELETE SET NULL   -- or RESTRICT if you prefer
        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
    ";

            // There is no catch block here, so an exception that leaves TryEnsureTable reaches the
            // caller after the connection is closed.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                // CREATE TABLE IF NOT EXISTS leaves an existing families table untouched,
                // including one made by the no-FK method.
                TryEnsureTable(command);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Creates the anniversary table that MergeFamily adjusts.
        /// </summary>
        public void CreateFamilyAnniversariesTable()
        {
            // FamilyId is the primary key, so each household has at most one anniversary row. ON
            // DELETE CASCADE removes it when the household row is deleted.
            const string sql = @"
                CREATE TABLE IF NOT EXISTS familyanniversaries (
                    FamilyId INT NOT NULL,
                    AnniversaryDate DATE NULL,
                    IncludeInCalendar TINYINT(1) NOT NULL DEFAULT 0,
                    CreatedAt DATETIME DEFAULT CURRENT_TIMESTAMP,
                    UpdatedAt DATETIME NULL,
                    PRIMARY KEY (FamilyId),
                    FOREIGN KEY (FamilyId) REFERENCES families(FamilyId) ON DELETE CASCADE
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                TryEnsureTable(command);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to create familyanniversaries table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Called at the start of each picture method, so reading pictures works on a database
        /// where the table has not been made yet. Each of those calls costs one extra connection.
        /// </summary>
        public void CreateFamilyPortraitsTable()
        {
            // Several portraits can exist for one household. The readers all take the row with the
            // highest PortraitId as the current one. The PeopleSplit column is not created here;
            // SplitSharedHouseholdPhotos adds it.
            const string sql = @"
                CREATE TABLE IF NOT EXISTS familyportraits (
                    PortraitId INT NOT NULL AUTO_INCREMENT,
                    FamilyId INT NOT NULL,
                    ImageData MEDIUMBLOB NOT NULL,
                    MimeType VARCHAR(50) NOT NULL,
                    IncludeInDirectory TINYINT(1) NOT NULL DEFAULT 0,
                    Caption TEXT NULL,
                    UploadedAt DATETIME DEFAULT CURRENT_TIMESTAMP,
                    UpdatedAt DATETIME NULL,
                    PRIMARY KEY (PortraitId),
                    FOREIGN KEY (FamilyId) REFERENCES families(FamilyId) ON DELETE CASCADE
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                using MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                TryEnsureTable(command);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to create familyportraits table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // ------------------ HOUSEHOLD PICTURE ------------------

        /// The household picture plus whether the household wants it on the public page.
        public sealed class HouseholdPicture
        {
            /// <summary>
            /// An empty array by default, so a picture object never carries a null image.
            /// </summary>
            public byte[] Image { get; init; } = [];
            public bool IncludeInDirectory { get; init; }
        }

        /// One query instead of one per household on a long page.
        public Dictionary<int, HouseholdPicture> GetHouseholdPictures()
        {
            // An empty dictionary means no pictures were found, no connection was made or the read
            // failed. Households without a picture, or with an empty image, have no entry.
            var result = new Dictionary<int, HouseholdPicture>();
            // Creating the portrait table first lets the query below run on a new database instead
            // of failing on a missing table.
            CreateFamilyPortraitsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // The inner query finds each household's highest PortraitId, and joining on it
                // keeps exactly one row per household. For example, portraits 5 and 9 for
                // household 2 give only row 9.
                using var command = new MySqlCommand(@"
                SELECT p.FamilyId, p.ImageData, p.IncludeInDirectory
                FROM familyportraits p
                INNER JOIN (
                    SELECT FamilyId, MAX(PortraitId) AS PortraitId
                    FROM familyportraits
                    GROUP BY FamilyId
                ) latest ON p.PortraitId = latest.PortraitId", MelronorConnection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var familyId = reader.GetInt32("FamilyId");
                    var image = reader.IsDBNull(reader.GetOrdinal("ImageData"))
                        ? Array.Empty<byte>() : (byte[])reader["ImageData"];
                    // An empty or NULL image is skipped, so callers can treat any entry as a real
                    // picture.
                    if (image.Length == 0) continue;
                    // A NULL flag counts as not included. Only the stored value 1 counts as
                    // included.
                    var include = !reader.IsDBNull(reader.GetOrdinal("IncludeInDirectory"))
                        && Convert.ToInt32(reader["IncludeInDirectory"]) == 1;
                    result[familyId] = new HouseholdPicture { Image = image, IncludeInDirectory = include };
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to read household pictures", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // The picture choice on the family row counts as well.
            ApplyFamilyPictureFlags(result);
            // After ApplyFamilyPictureFlags, a picture is marked included if either its own
            // portrait row or the families row asks for it.
            return result;
        }

        /// <summary>
        /// Returns null for an id of zero or below, for no picture, for an empty image, when no
        /// connection can be made or when the read fails.
        /// </summary>
        public HouseholdPicture GetHouseholdPicture(int familyId)
        {
            if (familyId <= 0) return null;
            // Creates the portrait table first, as GetHouseholdPictures does, so a new database
            // does not raise an error here.
            CreateFamilyPortraitsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return null;
            HouseholdPicture result = null;
            try
            {
                // Uses the same "highest PortraitId" rule as GetHouseholdPictures, so both return
                // the same picture for a household.
                using var command = new MySqlCommand(@"
                    SELECT ImageData, IncludeInDirectory
                    FROM familyportraits
                    WHERE FamilyId = @FamilyId
                    ORDER BY PortraitId DESC
                    LIMIT 1", MelronorConnection);
                command.Parameters.AddWithValue("@FamilyId", familyId);
                using var reader = command.ExecuteReader();
                if (reader.Read())
                {
                    var image = reader.IsDBNull(reader.GetOrdinal("ImageData"))
                        ? Array.Empty<byte>() : (byte[])reader["ImageData"];
                    if (image.Length != 0)
                    {
                        var include = !reader.IsDBNull(reader.GetOrdinal("IncludeInDirectory"))
                                      && Convert.ToInt32(reader["IncludeInDirectory"]) == 1;
                        result = new HouseholdPicture { Image = image, IncludeInDirectory = include };
                    }
                }
                // The families flag can switch the picture on but never off. For example, a
                // portrait flag of 0 with IncludePictureInDirectory 1 on the families row gives
                // true. A new object is built because Image and IncludeInDirectory are init-only.
                if (result is { IncludeInDirectory: false } && FamilyIncludesPicture(familyId))
                    result = new HouseholdPicture { Image = result.Image, IncludeInDirectory = true };
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to read one household picture", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// Needs an open connection. Any error is logged and returns false, so the portrait's own
        /// flag decides on its own.
        /// </summary>
        private bool FamilyIncludesPicture(int familyId)
        {
            try
            {
                using var command = new MySqlCommand(
                    @"SELECT IncludePictureInDirectory FROM families WHERE FamilyId = @FamilyId", MelronorConnection);
                command.Parameters.AddWithValue("@FamilyId", familyId);
                // NULL or missing values count as false, and only the stored value 1 counts as
                // true.
                var value = MemberFieldRead.Value(command);
                return value != null && value != DBNull.Value && Convert.ToInt32(value) == 1;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Household picture choice was read from familyportraits only", ex);
                return false;
            }
        }

        /// <summary>
        /// Rejects ids of zero or below and null or empty images before connecting. Returns true
        /// once the portrait row is written, even if the two follow-up updates only log a warning.
        /// </summary>
        public bool SaveHouseholdPicture(int familyId, byte[] image, string mimeType, bool includeInDirectory)
        {
            if (familyId <= 0 || image == null || image.Length == 0) return false;
            // A blank mime type is stored as image/jpeg, because the MimeType column is NOT NULL.
            if (string.IsNullOrWhiteSpace(mimeType)) mimeType = "image/jpeg";

            CreateFamilyPortraitsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            var changed = false;
            try
            {
                var latestId = 0;
                // Only the newest portrait row is replaced, so the readers that pick the highest
                // PortraitId see the new image. Any older rows are left as they are.
                using (var find = new MySqlCommand(@"SELECT PortraitId FROM familyportraits WHERE FamilyId = @FamilyId ORDER BY PortraitId DESC LIMIT 1", MelronorConnection))
                {
                    find.Parameters.AddWithValue("@FamilyId", familyId);
                    var value = find.ExecuteScalar();
                    if (value != null && value != DBNull.Value) latestId = Convert.ToInt32(value);
                }

                var include = includeInDirectory ? 1 : 0;
                // With an existing row it is updated in place and keeps its PortraitId. Otherwise
                // a new row is inserted, and the column defaults fill UploadedAt.
                if (latestId > 0)
                {
                    using var update = new MySqlCommand(@"
                        UPDATE familyportraits
                        SET ImageData = @Image, MimeType = @Mime, IncludeInDirectory = @Include, UpdatedAt = CURRENT_TIMESTAMP
                        WHERE PortraitId = @PortraitId AND FamilyId = @FamilyId", MelronorConnection);
                    update.Parameters.Add("@Image", MySqlDbType.MediumBlob).Value = image;
                    update.Parameters.AddWithValue("@Mime", mimeType);
                    update.Parameters.AddWithValue("@Include", include);
                    update.Parameters.AddWithValue("@PortraitId", latestId);
                    update.Parameters.AddWithValue("@FamilyId", familyId);
                    update.ExecuteNonQuery();
                }
                else
                {
                    using var insert = new MySqlCommand(@"
                        INSERT INTO familyportraits (FamilyId, ImageData, MimeType, IncludeInDirectory)
                        VALUES (@FamilyId, @Image, @Mime, @Include)", MelronorConnection);
                    insert.Parameters.AddWithValue("@FamilyId", familyId);
                    insert.Parameters.Add("@Image", MySqlDbType.MediumBlob).Value = image;
                    insert.Parameters.AddWithValue("@Mime", mimeType);
                    insert.Parameters.AddWithValue("@Include", include);
                    insert.ExecuteNonQuery();
                }

                // Both flags are set to the same choice. The readers treat the picture as included
                // when either flag is 1, so leaving the families flag at 1 would override a "no"
                // stored here.
                TrySetFamilyPictureFlag(familyId, include);
                // A saved household photo is not split out to people later.
                TryMarkSavedPictureSplit(familyId);
                // changed marks that the portrait itself was written, so the directory note in the
                // finally block runs even though the return already happened.
                changed = true;
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to save household picture", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
                // The note runs after disconnecting, because it opens the connection itself. It
                // does not run when the save failed.
                if (changed) NoteDirectoryChange(familyId);
            }
        }

        /// <summary>
        /// Needs no open connection; it opens and closes its own. It only ever switches flags from
        /// false to true, and only for households already in the dictionary.
        /// </summary>
        private void ApplyFamilyPictureFlags(Dictionary<int, HouseholdPicture> pictures)
        {
            // An empty dictionary skips the database read, since there is nothing to update.
            if (pictures.Count == 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                using var command = new MySqlCommand(@"SELECT FamilyId FROM families WHERE IncludePictureInDirectory = 1", MelronorConnection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var familyId = reader.GetInt32("FamilyId");
                    // A household that has the flag set but no picture entry is not added. The
                    // flag alone does not create a picture.
                    if (pictures.TryGetValue(familyId, out var picture) && !picture.IncludeInDirectory)
                        pictures[familyId] = new HouseholdPicture { Image = picture.Image, IncludeInDirectory = true };
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Household picture choice was read from familyportraits only", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Sets PeopleSplit on every portrait row of the household, so SplitSharedHouseholdPhotos
        /// never copies a picture that was saved here. The column is created only by
        /// SplitSharedHouseholdPhotos, so before that has run this update fails and a warning is
        /// logged.
        /// </summary>
        private void TryMarkSavedPictureSplit(int familyId)
        {
            try
            {
                // The column name is written out in the SQL and not taken from PeopleSplitColumn,
                // so renaming that constant needs this text changed as well.
                using var command = new MySqlCommand(@"UPDATE familyportraits SET PeopleSplit = 1 WHERE FamilyId = @FamilyId", MelronorConnection);
                command.Parameters.AddWithValue("@FamilyId", familyId);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Household picture saved; the photo split mark could not be set for family " + familyId + ".", ex);
            }
        }

        /// <summary>
        /// Needs an open connection. A failure is logged, and then only the portrait row's flag
        /// holds the choice.
        /// </summary>
        private void TrySetFamilyPictureFlag(int familyId, int include)
        {
            try
            {
                using var command = new MySqlCommand(@"UPDATE families SET IncludePictureInDirectory = @Include, UpdatedAt = CURRENT_TIMESTAMP WHERE FamilyId = @FamilyId", MelronorConnection);
                command.Parameters.AddWithValue("@Include", include);
                command.Parameters.AddWithValue("@FamilyId", familyId);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Household picture choice stayed on familyportraits", ex);
            }
        }

        /// <summary>
        /// Clears the directory choice on every portrait row of the household and on the families
        /// row. Both must be 0 because the readers show the picture if either is 1. The image data
        /// is not deleted.
        /// </summary>
        public bool HideHouseholdPicture(int familyId)
        {
            if (familyId <= 0) return false;
            CreateFamilyPortraitsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            var changed = false;
            try
            {
                // No portrait rows is not an error: the update changes nothing, the method still
                // returns true and the note still runs.
                using (var command = new MySqlCommand(@"UPDATE familyportraits SET IncludeInDirectory = 0, UpdatedAt = CURRENT_TIMESTAMP WHERE FamilyId = @FamilyId", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@FamilyId", familyId);
                    command.ExecuteNonQuery();
                }
                // The picture itself stays safely stored; only the public choice is cleared.
                TrySetFamilyPictureFlag(familyId, 0);
                changed = true;
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to take the household picture out of the directory", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
                // The note runs only after a successful update, and after this method's own
                // connection is closed.
                if (changed) NoteDirectoryChange(familyId);
            }
        }

        /// <summary>
        /// Copies a household's latest photo to its only person when that person has no portrait
        /// yet. It marks each household it has dealt with and returns how many copies were made. A
        /// household whose copy failed stays unmarked so a later call tries it again.
        /// </summary>
        public int SplitSharedHouseholdPhotos()
        {
            CreateFamilyPortraitsTable();
            // The candidates are collected first and the connection is closed before any
            // PeopleDatabase calls, which run through their own connections.
            var households = new List<(int FamilyId, byte[] Image)>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                // Adds the split column to tables made before it existed.
                PrineZoDatabase.TryAddColumn(MelronorConnection, "familyportraits", PeopleSplitColumn, "TINYINT(1) NOT NULL DEFAULT 0");
                // Only the latest portrait of each household is read, and the PeopleSplit filter
                // is applied to that row. A household whose newest portrait is already marked is
                // skipped even if older rows are not.
                using var command = new MySqlCommand(@"
                    SELECT p.FamilyId, p.ImageData
                    FROM familyportraits p
                    INNER JOIN (
                        SELECT FamilyId, MAX(PortraitId) AS PortraitId
                        FROM familyportraits
                        GROUP BY FamilyId
                    ) latest ON p.PortraitId = latest.PortraitId
                    WHERE p.PeopleSplit = 0", MelronorConnection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var image = reader.IsDBNull(reader.GetOrdinal("ImageData"))
                        ? Array.Empty<byte>()
                        : (byte[])reader["ImageData"];
                    households.Add((reader.GetInt32("FamilyId"), image));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Photo split: shared household photos could not be read. They stay as household pictures.", ex);
                return 0;
            }
            finally
            {
                // A read failure returns 0 from the catch, and this finally still closes the
                // connection before that return.
                DisconnectFromMySqlDatabase();
            }

            // Counts successful copies only. Households that are marked without a copy do not add
            // to it.
            var copied = 0;
            foreach (var (familyId, image) in households)
            {
                var resolved = true;
                // An empty image is marked without a copy, since there is nothing to give the
                // person.
                if (image.Length > 0)
                {
                    var members = PeopleDatabase.Instance.GetPeopleByFamilyId(familyId);
                    // Only a one-person household gets the photo copied to that person.
                    if (members.Count == 1 && members[0].PersonId > 0)
                    {
                        var person = members[0].PersonId;
                        var existing = PeopleDatabase.Instance.GetPersonPortrait(person);
                        // A person who already has a portrait keeps it. The household is still
                        // marked as split, so it is not checked again.
                        if (existing == null || existing.Length == 0)
                        {
                            if (PeopleDatabase.Instance.UpdatePersonPortrait(person, image)) copied++;
                            else
                            {
                                resolved = false; // The write did not take; look again next start.
                                SimpleFileLogger.LogWarning(
                                    "Photo split: the household photo of family " + familyId + " could not be copied to person " + person + ". It will be tried again next start.");
                            }
                        }
                    }
                }

                // Households with several people, with no people, or whose person already has a
                // portrait are marked here as well. Only a failed copy leaves the mark off.
                if (resolved) MarkPeopleSplit(familyId);
            }
            // For example, one household with a single person who has no portrait and one
            // household of three gives 1 copy. Both households end up marked.
            return copied;
        }

        /// <summary>
        /// Opens its own connection for each household and marks every portrait row of it. A
        /// failure is logged, and the household is then read again on the next run.
        /// </summary>
        private void MarkPeopleSplit(int familyId)
        {
            if (familyId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // Uses the same literal column name as TryMarkSavedPictureSplit.
                using var command = new MySqlCommand(@"UPDATE familyportraits SET PeopleSplit = 1 WHERE FamilyId = @FamilyId", MelronorConnection);
                command.Parameters.AddWithValue("@FamilyId", familyId);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Photo split: family " + familyId + " could not be marked as split.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }


/// <summary>
/// Returns false when no connection can be made. A query error is not caught here, but the
/// connection is still closed in the finally block.
/// </summary>
public bool DoesFamilyExist(int familyId)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            try
            {
                string sql = "SELECT COUNT(*) FROM families WHERE FamilyId = @FamilyId";
                using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
                cmd.Parameters.AddWithValue("@FamilyId", familyId);
                // COUNT(*) always returns one row, so the scalar is a number even when no
                // household has the id.
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Checks if a family with the specified name exists in the database.
        /// </summary>
        public bool DoesFamilyExist(string familyName)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            // Matches the whole name as the database compares it; this is not a prefix search. On
            // an error the message is shown to the user and false is returned.
            string sql = "SELECT COUNT(*) FROM families WHERE FamilyName = @FamilyName";
            try
            {
                using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
                cmd.Parameters.AddWithValue("@FamilyName", familyName);
                // The connection is closed in each branch here instead of a finally block, and the
                // catch does the same.
                bool exists = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                DisconnectFromMySqlDatabase();
                return exists;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking family existence", ex);
                OwnedDialog.ShowMessage("Error checking family existence: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DisconnectFromMySqlDatabase();
                return false;
            }
        }

        /// <summary>
        /// Retrieves a family record from the database by family name starting with.
        /// </summary>
        public List<Family> GetFamiliesByNameStartsWith(string familyName)
        {
            // Returns an empty list when no connection can be made or the query fails. A failure
            // also shows a message box.
            var families = new List<Family>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return families;

            string sql = "SELECT * FROM families WHERE FamilyName LIKE @FamilyName";
            try
            {
                using MySqlCommand cmd = new MySqlCommand(sql, MelronorConnection);
                // The text is used as a LIKE prefix. A % or _ inside familyName acts as a
                // wildcard. For example, "Sm" becomes "Sm%".
                cmd.Parameters.AddWithValue("@FamilyName", $"{familyName}%");
                using MySqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Only the id, name and address fields are filled. Directory flags, head of
                    // household and timestamps keep their default values, so callers should not
                    // use them from this list.
                    families.Add(new Family
                    {
                        FamilyId = reader.GetInt32("FamilyId"),
                        FamilyName = reader.IsDBNull(reader.GetOrdinal("FamilyName")) ? string.Empty : reader.GetString("FamilyName"),
                        Address = reader.IsDBNull(reader.GetOrdinal("Address")) ? null : reader.GetString("Address"),
                        ApartmentNumber = reader.IsDBNull(reader.GetOrdinal("ApartmentNumber")) ? null : reader.GetString("ApartmentNumber"),
                        City = reader.IsDBNull(reader.GetOrdinal("City")) ? null : reader.GetString("City"),
                        State = reader.IsDBNull(reader.GetOrdinal("State")) ? null : reader.GetString("State"),
                        Zip = reader.IsDBNull(reader.GetOrdinal("Zip")) ? null : reader.GetString("Zip"),
                        Country = reader.IsDBNull(reader.GetOrdinal("Country")) ? null : reader.GetString("Country"),
                        HomePhone = reader.IsDBNull(reader.GetOrdinal("HomePhone")) ? null : reader.GetString("HomePhone")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving families", ex);
                OwnedDialog.ShowMessage("Error retrieving families: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return families;
        }

        // Adds a household, or returns the existing one with the same name.

        public int AddFamily(Family family, out bool isNewlyCreated, bool allowDuplicateName = false, bool keepFamilyName = true)
        {
            // isNewlyCreated is false on every path except a successful insert, including when an
            // existing id is returned.
            isNewlyCreated = false;
            // Without keepFamilyName the name is normalized the way AddPerson normalizes names.
            if (!keepFamilyName) family.FamilyName = PersonIdentity.Normalize(family.FamilyName);

            // Family is a struct passed by value, so normalizing the name changes only this copy.
            // The duplicate check uses the normalized name. Passing allowDuplicateName skips the
            // check and always inserts.
            if (!allowDuplicateName && DoesFamilyExist(family.FamilyName))
            {
                if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                    return -1;

                // When several households share the name, ExecuteScalar returns the first row the
                // query gives, with no ORDER BY. For example, "Smith" existing as id 14 returns 14
                // and inserts nothing.
                string existingFamilySql = "SELECT FamilyId FROM families WHERE FamilyName = @FamilyName";
                try
                {
                    using MySqlCommand checkCmd = new MySqlCommand(existingFamilySql, MelronorConnection);
                    checkCmd.Parameters.AddWithValue("@FamilyName", family.FamilyName);
                    // A null result becomes -1, the same value used for every failure in this
                    // method.
                    var result = checkCmd.ExecuteScalar();
                    int existingId = result != null ? Convert.ToInt32(result) : -1;
                    DisconnectFromMySqlDatabase();
                    return existingId;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Error retrieving existing FamilyId", ex);
                    OwnedDialog.ShowMessage("Error retrieving existing FamilyId: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DisconnectFromMySqlDatabase();
                    return -1;
                }
            }

            // CreatedAt is set by the database and UpdatedAt is left empty. The flags take their
            // values from the struct, so an unset Family is stored unlisted.
            const string insertSql = @"
                INSERT INTO families (
                    FamilyName, Address, ApartmentNumber, City, State, Zip, Country, HomePhone,
                    IsIncludedInDirectory,
                    IncludeNameInDirectory, IncludeAddressInDirectory, IncludePhoneInDirectory,
                    IncludeEmailInDirectory, IncludePictureInDirectory,
                    HeadOfHouseholdPersonId, CreatedAt
                ) VALUES (
                    @FamilyName, @Address, @ApartmentNumber, @City, @State, @Zip, @Country, @HomePhone,
                    @IsIncludedInDirectory,
                    @IncludeNameInDirectory, @IncludeAddressInDirectory, @IncludePhoneInDirectory,
                    @IncludeEmailInDirectory, @IncludePictureInDirectory,
                    @HeadOfHouseholdPersonId, CURRENT_TIMESTAMP
                );";

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return -1;

            try
            {
                using MySqlCommand insertCmd = new MySqlCommand(insertSql, MelronorConnection);
                insertCmd.Parameters.AddWithValue("@FamilyName", (object)family.FamilyName ?? DBNull.Value);
                insertCmd.Parameters.AddWithValue("@Address", (object)family.Address ?? DBNull.Value);
                insertCmd.Parameters.AddWithValue("@ApartmentNumber", (object)family.ApartmentNumber ?? DBNull.Value);
                insertCmd.Parameters.AddWithValue("@City", (object)family.City ?? DBNull.Value);
                insertCmd.Parameters.AddWithValue("@State", (object)family.State ?? DBNull.Value);
                insertCmd.Parameters.AddWithValue("@Zip", (object)family.Zip ?? DBNull.Value);
                insertCmd.Parameters.AddWithValue("@Country", (object)family.Country ?? DBNull.Value);
                insertCmd.Parameters.AddWithValue("@HomePhone", (object)family.HomePhone ?? DBNull.Value);
                insertCmd.Parameters.AddWithValue("@IsIncludedInDirectory", family.IsIncludedInDirectory);
                insertCmd.Parameters.AddWithValue("@IncludeNameInDirectory", family.IncludeNameInDirectory);
                insertCmd.Parameters.AddWithValue("@IncludeAddressInDirectory", family.IncludeAddressInDirectory);
                insertCmd.Parameters.AddWithValue("@IncludePhoneInDirectory", family.IncludePhoneInDirectory);
                insertCmd.Parameters.AddWithValue("@IncludeEmailInDirectory", family.IncludeEmailInDirectory);
                insertCmd.Parameters.AddWithValue("@IncludePictureInDirectory", family.IncludePictureInDirectory);
                insertCmd.Parameters.AddWithValue("@HeadOfHouseholdPersonId", family.HeadOfHouseholdPersonId ?? (object)DBNull.Value);

                insertCmd.ExecuteNonQuery();
                // LastInsertedId is the auto-increment value of this insert. It is cast to int to
                // match the FamilyId column.
                int newFamilyId = (int)insertCmd.LastInsertedId;
                isNewlyCreated = true;
                DisconnectFromMySqlDatabase();
                // Only a newly inserted household gets a directory note, and only after
                // disconnecting. Returning an existing id writes no note.
                NoteDirectoryChange(newFamilyId);
                return newFamilyId;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error adding new family", ex);
                OwnedDialog.ShowMessage("Error adding new family: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DisconnectFromMySqlDatabase();
                return -1;
            }
        }

        /// <summary>
        /// Updates an existing family record in the database.
        /// </summary>
        public bool UpdateFamily(Family family)
        {
            // Writes every column from the struct, so fields left null or false in it are stored
            // that way.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            // There is no check of rows affected, so an id that matches no row still returns true.
            // The note that follows then finds no household and records nothing.
            const string updateSql = @"
                UPDATE families SET
                    FamilyName = @FamilyName,
                    Address = @Address,
                    ApartmentNumber = @ApartmentNumber,
                    City = @City,
                    State = @State,
                    Zip = @Zip,
                    Country = @Country,
                    HomePhone = @HomePhone,
                    IsIncludedInDirectory = @IsIncludedInDirectory,
                    IncludeNameInDirectory = @IncludeNameInDirectory,
                    IncludeAddressInDirectory = @IncludeAddressInDirectory,
                    IncludePhoneInDirectory = @IncludePhoneInDirectory,
                    IncludeEmailInDirectory = @IncludeEmailInDirectory,
                    IncludePictureInDirectory = @IncludePictureInDirectory,
                    HeadOfHouseholdPersonId = @HeadOfHouseholdPersonId,
                    UpdatedAt = CURRENT_TIMESTAMP
                WHERE FamilyId = @FamilyId;";

            try
            {
                using MySqlCommand updateCmd = new MySqlCommand(updateSql, MelronorConnection);
                updateCmd.Parameters.AddWithValue("@FamilyId", family.FamilyId);
                updateCmd.Parameters.AddWithValue("@FamilyName", (object)family.FamilyName ?? DBNull.Value);
                updateCmd.Parameters.AddWithValue("@Address", (object)family.Address ?? DBNull.Value);
                updateCmd.Parameters.AddWithValue("@ApartmentNumber", (object)family.ApartmentNumber ?? DBNull.Value);
                updateCmd.Parameters.AddWithValue("@City", (object)family.City ?? DBNull.Value);
                updateCmd.Parameters.AddWithValue("@State", (object)family.State ?? DBNull.Value);
                updateCmd.Parameters.AddWithValue("@Zip", (object)family.Zip ?? DBNull.Value);
                updateCmd.Parameters.AddWithValue("@Country", (object)family.Country ?? DBNull.Value);
                updateCmd.Parameters.AddWithValue("@HomePhone", (object)family.HomePhone ?? DBNull.Value);
                updateCmd.Parameters.AddWithValue("@IsIncludedInDirectory", family.IsIncludedInDirectory);
                updateCmd.Parameters.AddWithValue("@IncludeNameInDirectory", family.IncludeNameInDirectory);
                updateCmd.Parameters.AddWithValue("@IncludeAddressInDirectory", family.IncludeAddressInDirectory);
                updateCmd.Parameters.AddWithValue("@IncludePhoneInDirectory", family.IncludePhoneInDirectory);
                updateCmd.Parameters.AddWithValue("@IncludeEmailInDirectory", family.IncludeEmailInDirectory);
                updateCmd.Parameters.AddWithValue("@IncludePictureInDirectory", family.IncludePictureInDirectory);
                updateCmd.Parameters.AddWithValue("@HeadOfHouseholdPersonId", family.HeadOfHouseholdPersonId ?? (object)DBNull.Value);

                // The connection is closed before the note, because NoteDirectoryChange reconnects
                // through its own helpers.
                updateCmd.ExecuteNonQuery();
                DisconnectFromMySqlDatabase();
                NoteDirectoryChange(family.FamilyId);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating family", ex);
                OwnedDialog.ShowMessage("Error updating family: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DisconnectFromMySqlDatabase();
                return false;
            }
        }

        /// <summary>
        /// Deletes a family record from the database by its ID.
        /// </summary>
        public bool DeleteFamily(int familyId)
        {
            // Returns true once the delete runs, whether or not a row matched. The anniversary and
            // portrait rows follow through their ON DELETE CASCADE keys.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            try
            {
                // Save who this household is under so its change note can name it.
                string familyName = string.Empty;
                // The name is read first because the row is gone after the delete. A missing row
                // leaves it empty.
                using (var nameCommand = new MySqlCommand("SELECT FamilyName FROM families WHERE FamilyId = @FamilyId", MelronorConnection))
                {
                    nameCommand.Parameters.AddWithValue("@FamilyId", familyId);
                    var name = MemberFieldRead.Text(nameCommand);
                    if (name != null) familyName = name;
                }

                // Deleting the household row also clears familyanniversaries and familyportraits
                // rows through their cascade keys, as defined in the create methods above.
                const string deleteSql = "DELETE FROM families WHERE FamilyId = @FamilyId;";
                using (MySqlCommand deleteCmd = new MySqlCommand(deleteSql, MelronorConnection))
                {
                    deleteCmd.Parameters.AddWithValue("@FamilyId", familyId);
                    deleteCmd.ExecuteNonQuery();
                }
                // The connection is closed before NoteDirectoryDeleted runs. That note records a
                // final unlisted snapshot under the saved name.
                DisconnectFromMySqlDatabase();
                NoteDirectoryDeleted(familyId, familyName);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting family", ex);
                OwnedDialog.ShowMessage("Error deleting family: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DisconnectFromMySqlDatabase();
                return false;
            }
        }

        /// <summary>
        /// Retrieves family records from the database by exact family name.
        /// </summary>
        public List<Family> GetFamiliesByName(string familyName)
        {
            // Returns an empty list when no connection can be made. On a query error it returns
            // whatever rows were read before the error, after showing a message.
            var families = new List<Family>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return families;

            // Matches the whole name, unlike GetFamiliesByNameStartsWith.
            const string selectSql = "SELECT * FROM families WHERE FamilyName = @FamilyName;";
            try
            {
                using MySqlCommand selectCmd = new MySqlCommand(selectSql, MelronorConnection);
                selectCmd.Parameters.AddWithValue("@FamilyName", familyName);
                using MySqlDataReader reader = selectCmd.ExecuteReader();
                while (reader.Read())
                {
                    // Fills every field, unlike the prefix search. FamilyName is read without a
                    // null check because the column is NOT NULL.
                    families.Add(new Family
                    {
                        FamilyId = reader.GetInt32("FamilyId"),
                        FamilyName = reader.GetString("FamilyName"),
                        Address = reader.IsDBNull("Address") ? null : reader.GetString("Address"),
                        ApartmentNumber = reader.IsDBNull("ApartmentNumber") ? null : reader.GetString("ApartmentNumber"),
                        City = reader.IsDBNull("City") ? null : reader.GetString("City"),
                        State = reader.IsDBNull("State") ? null : reader.GetString("State"),
                        Zip = reader.IsDBNull("Zip") ? null : reader.GetString("Zip"),
                        Country = reader.IsDBNull("Country") ? null : reader.GetString("Country"),
                        HomePhone = reader.IsDBNull("HomePhone") ? null : reader.GetString("HomePhone"),
                        IsIncludedInDirectory = reader.GetBoolean("IsIncludedInDirectory"),
                        IncludeNameInDirectory = reader.GetBoolean("IncludeNameInDirectory"),
                        IncludeAddressInDirectory = reader.GetBoolean("IncludeAddressInDirectory"),
                        IncludePhoneInDirectory = reader.GetBoolean("IncludePhoneInDirectory"),
                        IncludeEmailInDirectory = reader.GetBoolean("IncludeEmailInDirectory"),
                        IncludePictureInDirectory = ReadOptionalBool(reader, "IncludePictureInDirectory"),
                        HeadOfHouseholdPersonId = reader.IsDBNull("HeadOfHouseholdPersonId") ? (int?)null : reader.GetInt32("HeadOfHouseholdPersonId"),
                        CreatedAt = reader.GetDateTime("CreatedAt"),
                        UpdatedAt = reader.IsDBNull("UpdatedAt") ? (DateTime?)null : reader.GetDateTime("UpdatedAt")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving families", ex);
                OwnedDialog.ShowMessage("Error retrieving families: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return families;
        }

        /// <summary>
        /// Retrieves a family record from the database by its ID.
        /// </summary>
        public Family GetFamilyById(int familyId)
        {
            // The default struct has FamilyId 0. Callers such as LoadDirectoryPage use that value
            // as "not found".
            var family = new Family();
            // Without a connection, the default struct comes back the same way as for a missing
            // household.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return family;

            const string selectSql = "SELECT * FROM families WHERE FamilyId = @FamilyId;";
            try
            {
                using MySqlCommand selectCmd = new MySqlCommand(selectSql, MelronorConnection);
                selectCmd.Parameters.AddWithValue("@FamilyId", familyId);
                using MySqlDataReader reader = selectCmd.ExecuteReader();
                // Only the first matching row is read. FamilyId is the primary key, so there is at
                // most one.
                if (reader.Read())
                {
                    family.FamilyId = reader.GetInt32("FamilyId");
                    family.FamilyName = reader.GetString("FamilyName");
                    family.Address = reader.IsDBNull("Address") ? null : reader.GetString("Address");
                    family.ApartmentNumber = reader.IsDBNull("ApartmentNumber") ? null : reader.GetString("ApartmentNumber");
                    family.City = reader.IsDBNull("City") ? null : reader.GetString("City");
                    family.State = reader.IsDBNull("State") ? null : reader.GetString("State");
                    family.Zip = reader.IsDBNull("Zip") ? null : reader.GetString("Zip");
                    family.Country = reader.IsDBNull("Country") ? null : reader.GetString("Country");
                    family.HomePhone = reader.IsDBNull("HomePhone") ? null : reader.GetString("HomePhone");
                    family.IsIncludedInDirectory = reader.GetBoolean("IsIncludedInDirectory");
                    family.IncludeNameInDirectory = reader.GetBoolean("IncludeNameInDirectory");
                    family.IncludeAddressInDirectory = reader.GetBoolean("IncludeAddressInDirectory");
                    family.IncludePhoneInDirectory = reader.GetBoolean("IncludePhoneInDirectory");
                    family.IncludeEmailInDirectory = reader.GetBoolean("IncludeEmailInDirectory");
                    // The picture flag is read by column name with ReadOptionalBool. On a table
                    // that lacks the column it comes back false instead of throwing, while the
                    // other flags use GetBoolean.
                    family.IncludePictureInDirectory = ReadOptionalBool(reader, "IncludePictureInDirectory");
                    family.HeadOfHouseholdPersonId = reader.IsDBNull("HeadOfHouseholdPersonId") ? (int?)null : reader.GetInt32("HeadOfHouseholdPersonId");
                    family.CreatedAt = reader.GetDateTime("CreatedAt");
                    family.UpdatedAt = reader.IsDBNull("UpdatedAt") ? (DateTime?)null : reader.GetDateTime("UpdatedAt");
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving family", ex);
                OwnedDialog.ShowMessage("Error retrieving family: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return family;
        }

        /// <summary>
        /// Brings older families tables up to the current set of directory flag columns. It creates
        /// the table first, so it also works on an empty database.
        /// </summary>
        public void EnsureDirectoryPrivacyColumns()
        {
            // This call opens and closes its own connection before this method opens one.
            CreateFamiliesTableWithoutHeadFk();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // Each new column is added as NOT NULL DEFAULT 0, so existing households start
                // unlisted with nothing shown.
                PrineZoDatabase.TryAddColumn(MelronorConnection, "families", "IsIncludedInDirectory", "TINYINT(1) NOT NULL DEFAULT 0");
                PrineZoDatabase.TryAddColumn(MelronorConnection, "families", "IncludeNameInDirectory", "TINYINT(1) NOT NULL DEFAULT 0");
                PrineZoDatabase.TryAddColumn(MelronorConnection, "families", "IncludeAddressInDirectory", "TINYINT(1) NOT NULL DEFAULT 0");
                PrineZoDatabase.TryAddColumn(MelronorConnection, "families", "IncludePhoneInDirectory", "TINYINT(1) NOT NULL DEFAULT 0");
                PrineZoDatabase.TryAddColumn(MelronorConnection, "families", "IncludeEmailInDirectory", "TINYINT(1) NOT NULL DEFAULT 0");
                PrineZoDatabase.TryAddColumn(MelronorConnection, "families", "IncludePictureInDirectory", "TINYINT(1) NOT NULL DEFAULT 0");
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Turns a failed read into an empty list and shows a message box. The Try version returns
        /// null so the caller can tell a failure from "no households".
        /// </summary>
        public List<Family> GetAllFamilies()
        {
            return TryGetAllFamilies(reportErrors: true) ?? new List<Family>();
        }

        /// <summary>
        /// The silent form: nothing is shown to the user, and null means the read failed or no
        /// connection was made.
        /// </summary>
        public List<Family> TryGetAllFamilies()
        {
            return TryGetAllFamilies(reportErrors: false);
        }

        /// <summary>
        /// Returns null on failure and a list, possibly empty, on success. reportErrors only
        /// decides whether the user sees a message box.
        /// </summary>
        private List<Family> TryGetAllFamilies(bool reportErrors)
        {
            var families = new List<Family>();
            // A failed connection returns null here, not the empty list built above, so it counts
            // as a failure.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return null;

            // Sorted by name and then by id, so households with the same name keep a fixed order
            // between calls.
            const string selectSql = "SELECT * FROM families ORDER BY FamilyName, FamilyId;";
            try
            {
                using MySqlCommand cmd = new MySqlCommand(selectSql, MelronorConnection);
                using MySqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // CreatedAt is checked for NULL here and becomes DateTime.MinValue. The
                    // single-row readers read it directly instead.
                    families.Add(new Family
                    {
                        FamilyId = reader.GetInt32("FamilyId"),
                        FamilyName = reader.GetString("FamilyName"),
                        Address = reader.IsDBNull("Address") ? null : reader.GetString("Address"),
                        ApartmentNumber = reader.IsDBNull("ApartmentNumber") ? null : reader.GetString("ApartmentNumber"),
                        City = reader.IsDBNull("City") ? null : reader.GetString("City"),
                        State = reader.IsDBNull("State") ? null : reader.GetString("State"),
                        Zip = reader.IsDBNull("Zip") ? null : reader.GetString("Zip"),
                        Country = reader.IsDBNull("Country") ? null : reader.GetString("Country"),
                        HomePhone = reader.IsDBNull("HomePhone") ? null : reader.GetString("HomePhone"),
                        IsIncludedInDirectory = reader.GetBoolean("IsIncludedInDirectory"),
                        IncludeNameInDirectory = reader.GetBoolean("IncludeNameInDirectory"),
                        IncludeAddressInDirectory = reader.GetBoolean("IncludeAddressInDirectory"),
                        IncludePhoneInDirectory = reader.GetBoolean("IncludePhoneInDirectory"),
                        IncludeEmailInDirectory = reader.GetBoolean("IncludeEmailInDirectory"),
                        IncludePictureInDirectory = ReadOptionalBool(reader, "IncludePictureInDirectory"),
                        HeadOfHouseholdPersonId = reader.IsDBNull("HeadOfHouseholdPersonId") ? (int?)null : reader.GetInt32("HeadOfHouseholdPersonId"),
                        CreatedAt = reader.IsDBNull("CreatedAt") ? DateTime.MinValue : reader.GetDateTime("CreatedAt"),
                        UpdatedAt = reader.IsDBNull("UpdatedAt") ? (DateTime?)null : reader.GetDateTime("UpdatedAt")
                    });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving families", ex);
                if (reportErrors)
                    OwnedDialog.ShowMessage("Error retrieving families: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return families;
        }

        /// <summary>
        /// Finds the column by name, ignoring case. A missing column or a NULL value gives false.
        /// </summary>
        private static bool ReadOptionalBool(MySqlDataReader reader, string column)
        {
            // Looping over the field names avoids GetOrdinal, which would throw when the column is
            // absent.
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (!string.Equals(reader.GetName(i), column, StringComparison.OrdinalIgnoreCase))
                    continue;
                // NULL is read as false, the same as a missing column.
                if (reader.IsDBNull(i)) return false;
                object value = reader.GetValue(i);
                if (value is bool b) return b;
                // Any non-zero number counts as true. For example, TINYINT 1 or 2 gives true and 0
                // gives false.
                return Convert.ToInt32(value) != 0;
            }
            return false;
        }

        /// <summary>
        /// Per-household counts filled in by GetHouseholdFacts. A count that was never read stays
        /// 0.
        /// </summary>
        public sealed class HouseholdFacts
        {
            public int People { get; set; }
            public int ChurchMembers { get; set; }
            public int Visitors { get; set; }
            public int Prospects { get; set; }
        }

        // One pass over the recorded rows; the filter buttons then answer without a query each.
        public Dictionary<int, HouseholdFacts> GetHouseholdFacts()
        {
            // Households with no people and no matches in any query get no entry. Callers have to
            // treat a missing id as all zeros.
            var facts = new Dictionary<int, HouseholdFacts>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                SimpleFileLogger.LogWarning("Household filter counts: the database could not be reached.");
                return facts;
            }
            try
            {
                // All four queries share one connection. Each one logs and skips its own failure,
                // so one bad table does not block the other counts.
                ReadHouseholdCounts(facts, "people", @"SELECT FamilyId, COUNT(*) FROM people WHERE FamilyId IS NOT NULL GROUP BY FamilyId;",
                    (f, n) => f.People = n);
                // COUNT(DISTINCT) stops a person with several matching member, visitor or prospect
                // rows from being counted twice. For example, a person with two active member rows
                // counts once.
                ReadHouseholdCounts(facts, "church members", @"SELECT p.FamilyId, COUNT(DISTINCT p.PersonId) FROM people p JOIN `ChurchMembers` m ON m.`PersonId` = p.PersonId AND m.`IsActive` <> 0 WHERE p.FamilyId IS NOT NULL GROUP BY p.FamilyId;",
                    (f, n) => f.ChurchMembers = n);
                ReadHouseholdCounts(facts, "visitors", @"SELECT p.FamilyId, COUNT(DISTINCT p.PersonId) FROM people p JOIN visitors v ON v.person_id = p.PersonId WHERE p.FamilyId IS NOT NULL GROUP BY p.FamilyId;",
                    (f, n) => f.Visitors = n);
                ReadHouseholdCounts(facts, "prospects", @"SELECT p.FamilyId, COUNT(DISTINCT p.PersonId) FROM people p JOIN prospects r ON r.person_id = p.PersonId WHERE p.FamilyId IS NOT NULL GROUP BY p.FamilyId;",
                    (f, n) => f.Prospects = n);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return facts;
        }

        /// <summary>
        /// Needs an open connection. Rows whose first column is NULL are skipped. The first column
        /// is the household id and the second is the count.
        /// </summary>
        private void ReadHouseholdCounts(Dictionary<int, HouseholdFacts> facts, string what, string query, Action<HouseholdFacts, int> store)
        {
            try
            {
                using var command = new MySqlCommand(query, MelronorConnection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The people queries already filter out NULL FamilyId, so this check only
                    // matters for queries that do not.
                    if (reader.IsDBNull(0)) continue;
                    var familyId = Convert.ToInt32(reader.GetValue(0));
                    // The entry for a household is created on first sight and shared by the later
                    // queries, so each query only sets its own field.
                    if (!facts.TryGetValue(familyId, out var entry))
                    {
                        entry = new HouseholdFacts();
                        facts[familyId] = entry;
                    }
                    store(entry, Convert.ToInt32(reader.GetValue(1)));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Household filter counts: " + what + " could not be counted.", ex);
            }
        }

        /// <summary>
        /// Returns a count only for households that have people. Requested households with no
        /// people have no key in the result.
        /// </summary>
        public Dictionary<int, int> GetMemberCounts(IEnumerable<int> familyIds)
        {
            var counts = new Dictionary<int, int>();
            // Null input, ids of zero or below and duplicates are dropped. For example, [3, 3, 0,
            // 7] becomes [3, 7]. An empty result returns before connecting.
            var ids = (familyIds ?? Enumerable.Empty<int>()).Where(id => id > 0).Distinct().ToList();
            if (ids.Count == 0) return counts;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                SimpleFileLogger.LogWarning("Household member counts: the database could not be reached.");
                return counts;
            }
            try
            {
                var parameters = new List<string>();
                using var command = new MySqlCommand();
                command.Connection = MelronorConnection;
                // Each id gets its own named parameter, @id0, @id1 and so on, so the values are
                // never pasted into the SQL text.
                for (var i = 0; i < ids.Count; i++)
                {
                    var name = "@id" + i;
                    parameters.Add(name);
                    command.Parameters.AddWithValue(name, ids[i]);
                }
                // For [3, 7] the text becomes "... WHERE FamilyId IN (@id0,@id1) GROUP BY
                // FamilyId;". A read error returns a fresh empty dictionary, not partial counts.
                command.CommandText = "SELECT FamilyId, COUNT(*) AS Members FROM people WHERE FamilyId IN (" +
                    string.Join(",", parameters) + ") GROUP BY FamilyId;";
                using var reader = command.ExecuteReader();
                while (reader.Read())
                    counts[reader.GetInt32("FamilyId")] = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("Members")));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Household member counts could not be read.", ex);
                return new Dictionary<int, int>();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return counts;
        }
    }


}
