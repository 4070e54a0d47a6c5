/*
 * Stores and reads church members in the MySQL people table, plus the extra people columns its
 * schema steps add (deceased status, school grade, directory and outreach choices), a one-row
 * directory settings table and a website marker table. Most public methods open the shared
 * MelronorConnection, run their statements and close it in finally, so methods that call one
 * another open and close in turn. ReadDeceasedFlags alone reuses a connection that is already
 * open. Most failures are logged and become an empty list, false, zero or a default value.
 * MapPerson turns rows into Person structs, reading extra columns only where a query selected
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Inherits its connection plumbing (ConnectToMySqlDatabase, DisconnectFromMySqlDatabase,
    /// MelronorConnection, ConnectionAuthorization) and schema helpers such as TryAddColumn from
    /// PrineZoDatabase; every statement here runs on that one MelronorConnection object.
    /// </summary>
    public class PeopleDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Creates the settings table when absent. The read and the save use only the row with
        /// setting_id 1. A missing value defaults to including the phone list and to not placing it
        /// after the cover. Both ReadChurchDirectorySettings and SaveChurchDirectorySettings run
        /// this first, so a database without the table gets it on first use.
        /// </summary>
        private const string ChurchDirectorySettingsSql = @"
            CREATE TABLE IF NOT EXISTS church_directory_settings (
                setting_id INT NOT NULL,
                include_phone_list TINYINT(1) NOT NULL DEFAULT 1,
                phone_list_after_cover TINYINT(1) NOT NULL DEFAULT 0,
                updated_at DATETIME NULL,
                PRIMARY KEY (setting_id)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;";
        /// <summary>
        /// Per-instance flag, set only after information_schema confirms the WebsitePasswordHash
        /// column, so later calls of EnsureWebsitePasswordColumn skip the schema work;
        /// CreatePeopleTable clears it.
        /// </summary>
        private bool _websitePasswordColumnReady;

        /// <summary>
        /// With a positive familyId this lists everyone in that household and ignores the prefix;
        /// otherwise it matches people whose trimmed last name or household name starts with the
        /// prefix. Each match carries the household name and city from the families join, which are
        /// empty text when the person has no families row.
        /// </summary>
        public List<PersonMatchRow> SearchPeopleByLastOrHousehold(
                    string prefix, int familyId, int limit)
        {
            var found = new List<PersonMatchRow>();
            // A null prefix becomes empty and surrounding spaces are dropped before the length
            // test, so "  L " counts as one character.
            string lastPrefix = (prefix ?? string.Empty).Trim();
            // A search runs unless both tests hold: familyId 0 with "Le" searches, familyId 0 with
            // "L" returns the empty list without touching the database, and familyId 12 with an
            // empty prefix still lists household 12.
            if (familyId <= 0 && lastPrefix.Length < 2)
            {
                return found;
            }

            // A failed connect gives the same empty list as a too-short prefix, so callers cannot
            // tell the two apart.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return found;
            }

            try
            {
                string sql = @"SELECT p.PersonId, p.FamilyId, p.Prefix, p.FirstName, p.MiddleName, p.LastName, p.Suffix, p.PreferredName,
                    p.Gender, p.MaritalStatus, p.BirthDate, p.BirthDateIncludeInCalendar, p.Email, p.CellPhone, p.FamilyRole, p.Comments, p.CreatedAt, p.UpdatedAt,
                    f.FamilyName AS HouseholdName, f.City AS HouseholdCity
                    FROM people p
                    LEFT JOIN families f ON f.FamilyId = p.FamilyId
                    WHERE (@FamilyId > 0 AND p.FamilyId = @FamilyId)
                       OR (@FamilyId <= 0 AND (TRIM(p.LastName) LIKE @Prefix OR TRIM(f.FamilyName) LIKE @Prefix))
                    ORDER BY p.LastName, p.FirstName
                    LIMIT @Limit";

                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    // The prefix is bound even for a household search, but the WHERE clause reads
                    // it only when @FamilyId is zero or less, so a household search matches on
                    // FamilyId alone.
                    cmd.Parameters.AddWithValue("@FamilyId", familyId);
                    // Escaping keeps a typed % or _ literal, and the trailing % turns the value
                    // into a starts-with test: O_Ne becomes O\_Ne%.
                    cmd.Parameters.AddWithValue(
                        "@Prefix", EscapePersonPickLike(lastPrefix) + "%");
                    // A limit of zero or less is raised to 1, so the statement never gets a zero
                    // or negative LIMIT.
                    cmd.Parameters.AddWithValue("@Limit", Math.Max(1, limit));
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // MapPerson gets false because the select list has no Portrait column
                            // and GetOrdinal would throw for it. SchoolGrade, the donor columns
                            // and the Show flags are not selected either, so they come back empty,
                            // 0 or on.
                            found.Add(new PersonMatchRow(
                                MapPerson(reader, false),
                                OptionalString(reader, "HouseholdName"),
                                OptionalString(reader, "HouseholdCity")));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged as a warning, not an error, and rows read before it stay in
                // the returned list.
                SimpleFileLogger.LogWarning(
                    $"People pick list search failed for '{lastPrefix}' household {familyId}.",
                    ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return found;
        }

        /// <summary>
        /// Backslash is doubled first; done after the other two, it would also double the
        /// backslashes they add. Example: 50%_off becomes 50\%\_off, which LIKE, with backslash as
        /// its default escape character, reads as literal text.
        /// </summary>
        private static string EscapePersonPickLike(string value)
        {
            return value.Replace(@"\", @"\\").Replace("%", @"\%").Replace("_", @"\_");
        }

        /// <summary>
        /// Returns null only when no connection opens. A missing row or a read error gives a new
        /// ChurchDirectorySettings with its own defaults, and Stored is set true only when the row
        /// with setting_id 1 was read.
        /// </summary>
        public ChurchDirectorySettings ReadChurchDirectorySettings()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            try
            {
                using (MySqlCommand create = new MySqlCommand(
                    ChurchDirectorySettingsSql, MelronorConnection))
                {
                    // A failed create is only logged here, so the read still runs; if the table is
                    // really absent the read throws and the outer catch returns the defaults.
                    try { create.ExecuteNonQuery(); }
                    catch (Exception createEx)
                    {
                        SimpleFileLogger.LogWarning(
                            "Could not create church_directory_settings. Directory choices use the defaults.",
                            createEx);
                    }
                }

                using (MySqlCommand read = new MySqlCommand(
                    "SELECT include_phone_list, phone_list_after_cover FROM church_directory_settings WHERE setting_id = 1",
                    MelronorConnection))
                using (MySqlDataReader reader = read.ExecuteReader())
                {
                    // No row means nothing was saved yet; the returned object keeps its defaults
                    // and Stored is not set.
                    if (!reader.Read())
                    {
                        return new ChurchDirectorySettings();
                    }
                    // Convert.ToInt32 on the raw value works whether the driver returns the
                    // TINYINT as a boolean or as a number, so any nonzero stored value reads as
                    // true.
                    return new ChurchDirectorySettings
                    {
                        IncludePhoneList = Convert.ToInt32(reader.GetValue(0)) != 0,
                        PhoneListAfterCover = Convert.ToInt32(reader.GetValue(1)) != 0,
                        Stored = true
                    };
                }
            }
            catch (Exception ex)
            {
                // Every failure after connecting falls back to defaults, so the failed connect
                // above is the only path that yields null.
                SimpleFileLogger.LogWarning(
                    "Could not read the church directory settings. The defaults are used.",
                    ex);
                return new ChurchDirectorySettings();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Writes the row with setting_id 1. With onlyIfMissing the insert is ignored when that row
        /// exists, so stored choices are kept; otherwise the row is inserted or overwritten.
        /// Returns true once the statements run, also when the ignore kept the old row, and false
        /// for null settings, no connection or any error.
        /// </summary>
        public bool SaveChurchDirectorySettings(
            ChurchDirectorySettings settings, bool onlyIfMissing = false)
        {
            if (settings == null || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (MySqlCommand create = new MySqlCommand(
                    ChurchDirectorySettingsSql, MelronorConnection))
                {
                    // Unlike the read, a failed create is not caught on its own here; it sends the
                    // save to the catch, which returns false.
                    create.ExecuteNonQuery();
                }

                // On a duplicate key each column takes VALUES(), the value this insert tried to
                // write, so updated_at also becomes the new UTC_TIMESTAMP.
                string sql = onlyIfMissing
                    ? @"INSERT IGNORE INTO church_directory_settings (setting_id, include_phone_list, phone_list_after_cover, updated_at)
                        VALUES (1, @include, @afterCover, UTC_TIMESTAMP())"
                    : @"INSERT INTO church_directory_settings (setting_id, include_phone_list, phone_list_after_cover, updated_at)
                        VALUES (1, @include, @afterCover, UTC_TIMESTAMP())
                        ON DUPLICATE KEY UPDATE include_phone_list = VALUES(include_phone_list),
                            phone_list_after_cover = VALUES(phone_list_after_cover), updated_at = VALUES(updated_at)";
                using (MySqlCommand write = new MySqlCommand(sql, MelronorConnection))
                {
                    // Anything other than false writes 1; the second flag uses the same test.
                    write.Parameters.AddWithValue(
                        "@include", settings.IncludePhoneList != false ? 1 : 0);
                    write.Parameters.AddWithValue(
                        "@afterCover", settings.PhoneListAfterCover != false ? 1 : 0);
                    write.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Could not save the church directory settings.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// A failed connect returns quietly and leaves the flag clear. The flag is set only when
        /// the follow-up count finds the column, so a column that could not be added is tried again
        /// on the next call.
        /// </summary>
        public void EnsureWebsitePasswordColumn()
        {
            if (_websitePasswordColumnReady)
            {
                return;
            }
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                TryAddColumn(MelronorConnection, "people", "WebsitePasswordHash", "VARCHAR(255) NULL");
                // DATABASE() limits the count to the connected schema, so the same table in
                // another database on the server does not count.
                if (ReadSchemaCount(
                        MelronorConnection,
                        @"
                    SELECT COUNT(*) FROM information_schema.COLUMNS
                    WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'people' AND COLUMN_NAME = 'WebsitePasswordHash';") > 0)
                {
                    _websitePasswordColumnReady = true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to add the website password column on people", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Answers through a new UsersDatabase rather than by reading people.WebsitePasswordHash;
        /// an id of zero or less answers false with no database call.
        /// </summary>
        public bool HasWebsitePassword(int personId)
        {
            if (personId <= 0)
            {
                return false;
            }
            return new UsersDatabase().PersonHasWebsiteSignIn(personId);
        }

        public bool SetWebsitePassword(int personId, string password)
        {
            // The password must pass MemberWebsitePassword.IsAcceptable before anything is
            // written; otherwise the result is whatever UsersDatabase.SaveSharedPasswordForPerson
            // reports.
            if (personId <= 0 || !PrineZo.Security.MemberWebsitePassword.IsAcceptable(password))
            {
                return false;
            }
            return new UsersDatabase().SaveSharedPasswordForPerson(personId, password);
        }

        /// <summary>
        /// A non-positive id returns false; otherwise the answer comes from
        /// UsersDatabase.DisableWebsiteSignIn.
        /// </summary>
        public bool ClearWebsitePassword(int personId)
        {
            if (personId <= 0)
            {
                return false;
            }
            return new UsersDatabase().DisableWebsiteSignIn(personId);
        }

        /// <summary>
        /// Holds the object built on the first read of Instance. A separate new PeopleDatabase()
        /// still gets its own website-password flag, while the other ready flags are static and
        /// shared by all objects.
        /// </summary>
        private static PeopleDatabase _instance;
        public static PeopleDatabase Instance => _instance ?? (_instance = new PeopleDatabase());

        /// <summary>
        /// Creates people with the full current column set, then runs each schema step so an
        /// existing table reaches the same shape. The create and every step open and close their
        /// own connection, and a failed create is only logged, so the steps still run.
        /// </summary>
        public void CreatePeopleTable()
        {
            // The foreign key needs the families table to exist already, and ON DELETE RESTRICT
            // blocks deleting a family that still has people rows.
            string sql = @"
        CREATE TABLE IF NOT EXISTS people (
            PersonId        INT NOT NULL AUTO_INCREMENT,
            FamilyId        INT NOT NULL,
            Prefix          TEXT,
            FirstName       TEXT NOT NULL,
            MiddleName      TEXT,
            LastName        TEXT NOT NULL,
            Suffix          TEXT,
            PreferredName   TEXT,
            Gender          TEXT,
            MaritalStatus   TEXT,
            BirthDate       DATETIME,
            BirthDateIncludeInCalendar TINYINT(1) NOT NULL DEFAULT 1,
            Email           TEXT,
            CellPhone       TEXT,
            Portrait        MEDIUMBLOB,
            FamilyRole      TEXT,
            Comments        TEXT,
            WebsitePasswordHash VARCHAR(255) NULL,
            CreatedAt       DATETIME DEFAULT CURRENT_TIMESTAMP,
            UpdatedAt       DATETIME,
            PRIMARY KEY (PersonId),
            FOREIGN KEY (FamilyId) REFERENCES families(FamilyId) ON DELETE RESTRICT
        ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
    ";

            // Without a connection the method returns before the schema steps, so the ready flags
            // keep their old values.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return;

            try
            {
                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    TryEnsureTable(cmd);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to create people table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // The schema steps run after the create, each on its own connection. They also upgrade
            // an older people table that CREATE TABLE IF NOT EXISTS leaves as it is. The ready
            // flags are cleared first, since after a church switch this table is another church's.
            _websitePasswordColumnReady = _middleNameColumnReady = _deceasedColumnsReady = _directoryChoiceColumnsReady = false;
            // Of these steps only the website password, middle name, deceased and directory choice
            // steps keep ready flags; the donor, school grade, index and portrait steps query or
            // alter the schema every time they run.
            EnsureWebsitePasswordColumn();
            EnsureTithelyDonorColumns();
            EnsureSchoolGradeColumns();
            EnsureDirectoryChoiceColumns();
            EnsureDeceasedColumns();
            EnsureMiddleNameColumn();
            EnsurePeopleNameIndexes();
            EnsurePortraitColumnSize();
        }

        /// <summary>
        /// Static, unlike the website-password flag, so one successful run covers every
        /// PeopleDatabase object in the process until CreatePeopleTable clears it.
        /// </summary>
        private static bool _middleNameColumnReady;

        /// <summary>
        /// A failed connect returns and leaves the flag clear. The flag is set once the two column
        /// calls and the cache call return without throwing; a throw is logged as an error and the
        /// next call tries again.
        /// </summary>
        public void EnsureMiddleNameColumn()
        {
            if (_middleNameColumnReady)
            {
                return;
            }
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                TryAddColumn(MelronorConnection, "people", "MiddleName", "TEXT NULL");
                TryAddColumn(MelronorConnection, "people", "bidx_MiddleName", "CHAR(44) NULL");
                // Called only after both columns are handled, with the connected database's name,
                // so MemberFieldSchemaCache is told that the people columns of this database
                // changed.
                MemberFieldSchemaCache.Forget(MelronorConnection.Database);
                _middleNameColumnReady = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "Could not add people.MiddleName. A middle name on an older database cannot be saved until the column exists.",
                    ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Static like the middle-name flag; SaveDeceased and ReadDeceasedFlags call
        /// EnsureDeceasedColumns every time, and after the first success it returns at once.
        /// </summary>
        private static bool _deceasedColumnsReady;

        /// <summary>
        /// Until this succeeds, reading the flags fails, the failure is logged, the map stays empty
        /// and everyone is treated as living.
        /// </summary>
        public void EnsureDeceasedColumns()
        {
            if (_deceasedColumnsReady)
            {
                return;
            }
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // Three columns are added in turn; a throw from any of them skips the rest and the
                // cache call, and leaves the flag clear.
                TryAddColumn(MelronorConnection, "people", "Deceased", "MEDIUMTEXT NULL");
                TryAddColumn(MelronorConnection, "people", "bidx_Deceased", "CHAR(44) NULL");
                TryAddColumn(MelronorConnection, "people", "DeathDate", "DATETIME NULL");
                MemberFieldSchemaCache.Forget(MelronorConnection.Database);
                _deceasedColumnsReady = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "Could not add the deceased columns on people. Everyone stays listed as living.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Collects the ids whose stored flag reads true. A read failure leaves the map empty, so
        /// the result is an empty set and nobody counts as deceased.
        /// </summary>
        public HashSet<int> ListDeceasedPersonIds()
        {
            HashSet<int> deceased = new HashSet<int>();
            foreach (var row in ReadDeceasedFlags())
            {
                if (row.Value.Deceased)
                {
                    deceased.Add(row.Key);
                }
            }
            return deceased;
        }

        /// <summary>
        /// Returns false for a non-positive id, a failed connect or a failed update, and true only
        /// when the update reports a row. UpdatedAt is refreshed together with the status.
        /// </summary>
        public bool SaveDeceased(int personId, bool deceased, DateTime? deathDate)
        {
            if (personId <= 0)
            {
                return false;
            }
            // Runs before this method connects, because EnsureDeceasedColumns opens and closes the
            // shared connection itself.
            EnsureDeceasedColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    "UPDATE people SET Deceased = @Deceased, DeathDate = @DeathDate, UpdatedAt = CURRENT_TIMESTAMP WHERE PersonId = @PersonId;",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@PersonId", personId);
                    cmd.Parameters.AddWithValue("@Deceased", deceased ? 1 : 0);
                    // The date is stored only for someone marked deceased, with the time of day
                    // dropped, so a value at 14:30 is saved as midnight of that day. Marking a
                    // person living writes NULL whatever date is passed.
                    cmd.Parameters.AddWithValue("@DeathDate",
                        deceased && deathDate.HasValue ? (object)deathDate.Value.Date : DBNull.Value);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "The deceased status could not be saved for person " + personId + ".", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The stored deceased flags, keyed by person. Tolerant of a server
        /// whose columns predate them and of an unreadable value, in which case
        /// everyone stays listed as living.
        /// </summary>
        private Dictionary<int, (bool Deceased, DateTime? DeathDate)> ReadDeceasedFlags()
        {
            // Maps PersonId to the deceased flag and death date for the whole people table; on any
            // failure the map holds whatever was read before it.
            Dictionary<int, (bool, DateTime?)> flags = new Dictionary<int, (bool, DateTime?)>();
            EnsureDeceasedColumns();
            // When a caller already has the connection open, as GetPersonById and GetAllPeople do,
            // this method reads on it and leaves it open; otherwise it opens its own and closes it
            // in finally.
            bool ownsConnection = MelronorConnection == null
                || MelronorConnection.State != ConnectionState.Open;
            if (ownsConnection && !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return flags;
            }
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    "SELECT PersonId, Deceased, DeathDate FROM people;", MelronorConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Rows with a null or non-positive id are skipped.
                        int id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                        if (id > 0)
                        {
                            // Each column goes through a tolerant reader, so an odd stored value
                            // gives false or null for that one person instead of failing the whole
                            // map.
                            flags[id] = (ReadDeceasedFlag(reader, 1), ReadDeathDate(reader, 2));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "Deceased flags could not be read. Everyone stays listed as living.", ex);
            }
            finally
            {
                // Closes only a connection this method opened, leaving a caller's connection as it
                // found it.
                if (ownsConnection)
                {
                    DisconnectFromMySqlDatabase();
                }
            }
            return flags;
        }

        /// <summary>
        /// Fills Deceased and DeathDate on every listed person found in the map. A null or empty
        /// list returns before any query, and an empty map leaves the list as it is.
        /// </summary>
        private void ApplyDeceased(List<Person> people)
        {
            if (people == null || people.Count == 0)
            {
                return;
            }
            Dictionary<int, (bool Deceased, DateTime? DeathDate)> flags = ReadDeceasedFlags();
            if (flags.Count == 0)
            {
                return;
            }
            for (int index = 0; index < people.Count; index++)
            {
                Person row = people[index];
                if (row.PersonId > 0
                    && flags.TryGetValue(row.PersonId, out var flag))
                {
                    row.Deceased = flag.Deceased;
                    row.DeathDate = flag.DeathDate;
                    // Person is a struct, so people[index] handed out a copy; writing the copy
                    // back is what stores the change in the list.
                    people[index] = row;
                }
            }
        }

        /// <summary>
        /// Returns the changed copy, so callers must use the return value, as GetPersonById does.
        /// An id of zero or less, as in the empty Person returned when no row was found, skips the
        /// query. Otherwise the flags of every person are read to find this one.
        /// </summary>
        private Person ApplyDeceased(Person person)
        {
            if (person.PersonId <= 0)
            {
                return person;
            }
            Dictionary<int, (bool Deceased, DateTime? DeathDate)> flags = ReadDeceasedFlags();
            if (flags.TryGetValue(person.PersonId, out var flag))
            {
                person.Deceased = flag.Deceased;
                person.DeathDate = flag.DeathDate;
            }
            return person;
        }

        /// <summary>
        /// Turns whatever the driver returns for Deceased into a bool; a database null is false and
        /// a boolean is taken as it is.
        /// </summary>
        private static bool ReadDeceasedFlag(MySqlDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
            {
                return false;
            }
            object value = reader.GetValue(ordinal);
            if (value is bool flag)
            {
                return flag;
            }
            // Text counts only when, trimmed, it is 1 or true in any case: " TRUE " is true, while
            // "2" and "yes" are false.
            if (value is string text)
            {
                text = text.Trim();
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            try
            {
                // Any other type goes through an invariant Convert.ToInt32, where a numeric 2 is
                // true; a value that cannot convert is false.
                return Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) != 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Null stays null, a DateTime loses its time of day, a string is parsed with the invariant
        /// culture and also cut to the day, and any other type or an unparsable string gives null.
        /// </summary>
        private static DateTime? ReadDeathDate(MySqlDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
            {
                return null;
            }
            object value = reader.GetValue(ordinal);
            if (value is DateTime date)
            {
                return date.Date;
            }
            if (value is string text
                && DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime parsed))
            {
                return parsed.Date;
            }
            return null;
        }

        /// <summary>Widens an older, smaller Portrait column to MEDIUMBLOB, keeping the stored pictures.</summary>
        public void EnsurePortraitColumnSize()
        {
            // Without a connection the widening is skipped with nothing logged.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                string storageType;
                using (MySqlCommand check = new MySqlCommand(
                    @"SELECT DATA_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'people' AND COLUMN_NAME = 'Portrait';",
                    MelronorConnection))
                {
                    // ExecuteScalar gives null when no Portrait column is found, and
                    // Convert.ToString turns that, or a database null, into empty text; the type
                    // name is lower-cased so the tests below ignore case.
                    storageType = Convert.ToString(check.ExecuteScalar())?.Trim().ToLowerInvariant()
                        ?? string.Empty;
                }
                // Nothing to do when there is no Portrait column or it is already mediumblob or
                // the larger longblob. Any other type is widened; for example a BLOB column reads
                // as blob and is altered.
                if (storageType.Length == 0 || storageType == "mediumblob" || storageType == "longblob")
                {
                    return;
                }
                using (MySqlCommand alter = new MySqlCommand(
                    "ALTER TABLE people MODIFY Portrait MEDIUMBLOB NULL;", MelronorConnection))
                {
                    // Changing a column type makes MySQL rewrite the table with every stored
                    // picture, which can run long on a large table, so this one statement gets a
                    // 300-second timeout.
                    alter.CommandTimeout = 300;
                    alter.ExecuteNonQuery();
                }
                SimpleFileLogger.LogInfo(
                    "People: Portrait column widened from " + storageType
                    + " to MEDIUMBLOB. Stored pictures were kept.");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "Failed to widen people.Portrait to MEDIUMBLOB. Pictures over 64 KB cannot be saved until it is widened.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// No ready flag, so both index checks run on every call; if the first TryAddIndex throws,
        /// the second index is not attempted.
        /// </summary>
        public void EnsurePeopleNameIndexes()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // LastName and FirstName are TEXT columns, which MySQL can index only with a
                // prefix length, so each key uses the first 64 characters; the key order matches
                // the LastName, FirstName ordering used by many queries here.
                TryAddIndex(
                    MelronorConnection,
                    "people",
                    "idx_people_last_first",
                    "ALTER TABLE people ADD INDEX idx_people_last_first (LastName(64), FirstName(64))");
                TryAddIndex(
                    MelronorConnection,
                    "people",
                    "idx_people_first_name",
                    "ALTER TABLE people ADD INDEX idx_people_first_name (FirstName(64))");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to add people name indexes", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Adds the donor id and donor email columns, 80 and 200 characters wide, which are the
        /// lengths RememberTithelyDonor cuts its values to, and a unique index on the id.
        /// </summary>
        public void EnsureTithelyDonorColumns()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                TryAddColumn(MelronorConnection, "people", "TithelyDonorId", "VARCHAR(80) NULL");
                TryAddColumn(MelronorConnection, "people", "TithelyDonorEmail", "VARCHAR(200) NULL");
                // The unique index lets a donor id belong to one person only; MySQL allows many
                // NULLs under a unique index, so people without an id do not clash.
                TryAddIndex(
                    MelronorConnection,
                    "people",
                    "uq_people_tithely_donor",
                    "ALTER TABLE people ADD UNIQUE INDEX uq_people_tithely_donor (TithelyDonorId)");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to add Tithe.ly donor columns on people", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// There is no ready flag, so ReadSchoolGrade and SaveSchoolGrade run these schema calls,
        /// on a connection of their own, every time.
        /// </summary>
        public void EnsureSchoolGradeColumns()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                TryAddColumn(MelronorConnection, "people", "SchoolGrade", "VARCHAR(16) NULL");
                TryAddColumn(MelronorConnection, "people", "SchoolGradeYear", "INT NULL");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to add school grade columns on people", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public void ReadSchoolGrade(int personId, out string grade, out int year)
        {
            // The out values are set before any early return, so a bad id, no connection, no such
            // person and a read error all give empty text and year 0.
            grade = string.Empty;
            year = 0;
            if (personId <= 0)
            {
                return;
            }
            EnsureSchoolGradeColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    "SELECT SchoolGrade, SchoolGradeYear FROM people WHERE PersonId = @PersonId;",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@PersonId", personId);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Grade text is trimmed on the way out; a null year stays 0.
                            grade = reader.IsDBNull(0) ? string.Empty : reader.GetString(0).Trim();
                            year = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The school grade could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns true when the update reports a row, and false for a bad id, no connection or an
        /// error.
        /// </summary>
        public bool SaveSchoolGrade(int personId, string grade, int year)
        {
            if (personId <= 0)
            {
                return false;
            }
            EnsureSchoolGradeColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                string clean = (grade ?? string.Empty).Trim();
                using (MySqlCommand cmd = new MySqlCommand(
                    "UPDATE people SET SchoolGrade = @Grade, SchoolGradeYear = @Year WHERE PersonId = @PersonId;",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@PersonId", personId);
                    // Grade and year are stored together or not at all: a blank grade or a year of
                    // zero or less writes NULL to both. Example: " 3 " with a positive year stores
                    // 3 and that year, while 3 with year 0 clears both.
                    cmd.Parameters.AddWithValue(
                        "@Grade", clean.Length == 0 || year <= 0 ? DBNull.Value : (object)clean);
                    cmd.Parameters.AddWithValue(
                        "@Year", clean.Length == 0 || year <= 0 ? DBNull.Value : (object)year);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The school grade could not be saved.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Both values are trimmed and cut to their column widths, and a blank one leaves the
        /// stored value untouched. The id is written only when no other person holds it; the email
        /// is written either way. Returns false when the id belongs to someone else, the person id
        /// is not positive, no connection opens or a statement fails.
        /// </summary>
        public bool RememberTithelyDonor(int personId, string donorId, string email)
        {
            if (personId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                string donor = string.IsNullOrWhiteSpace(donorId) ? string.Empty : donorId.Trim();
                string mail = string.IsNullOrWhiteSpace(email) ? string.Empty : email.Trim();
                bool stored = true;

                // Cut to 80 and 200 characters, the VARCHAR widths from EnsureTithelyDonorColumns,
                // so each value fits its column.
                if (donor.Length > 80)
                {
                    donor = donor.Substring(0, 80);
                }
                if (mail.Length > 200)
                {
                    mail = mail.Substring(0, 200);
                }

                if (donor.Length > 0)
                {
                    using (MySqlCommand find = new MySqlCommand(
                        "SELECT PersonId FROM people WHERE TithelyDonorId = @id LIMIT 1;",
                        MelronorConnection))
                    {
                        find.Parameters.AddWithValue("@id", donor);
                        object existing = find.ExecuteScalar();
                        int owner = existing == null || existing == DBNull.Value
                            ? 0 : Convert.ToInt32(existing);
                        // Owner 0 means no row holds the id, and the same person already holding
                        // it just rewrites the value. Example: an id held by person 9, sent for
                        // person 4, skips the write and sets stored false, yet the email below is
                        // still saved for person 4.
                        if (owner > 0 && owner != personId)
                        {
                            stored = false;
                        }
                        else
                        {
                            using (MySqlCommand save = new MySqlCommand(
                                "UPDATE people SET TithelyDonorId = @id WHERE PersonId = @personId;",
                                MelronorConnection))
                            {
                                save.Parameters.AddWithValue("@id", donor);
                                save.Parameters.AddWithValue("@personId", personId);
                                save.ExecuteNonQuery();
                            }
                        }
                    }
                }

                if (mail.Length > 0)
                {
                    using (MySqlCommand save = new MySqlCommand(
                        "UPDATE people SET TithelyDonorEmail = @email WHERE PersonId = @personId;",
                        MelronorConnection))
                    {
                        save.Parameters.AddWithValue("@email", mail);
                        save.Parameters.AddWithValue("@personId", personId);
                        save.ExecuteNonQuery();
                    }
                }
                // stored is false only when the donor id belonged to someone else; an email-only
                // call returns true.
                return stored;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to remember a Tithe.ly donor", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Answers false both when the person is absent and when the check fails, so a database
        /// error looks like a missing person.
        /// </summary>
        public bool DoesPersonExist(int personId)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                string sql = "SELECT COUNT(*) FROM people WHERE PersonId = @PersonId";
                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@PersonId", personId);
                    int count = Convert.ToInt32(cmd.ExecuteScalar());
                    return count > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Error checking existence of PersonId {personId}", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// GetOrdinal throws when the result has no such column, so MapPerson uses this only for
        /// columns every one of its queries selects; a database null comes back as null, not empty
        /// text.
        /// </summary>
        private static string GetStringOrNull(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
        }

        /// <summary>
        /// Scans the result's column names ignoring case and returns empty text when the column is
        /// absent or null; queries that list their columns leave out SchoolGrade and the donor
        /// columns, which then read as empty.
        /// </summary>
        private static string OptionalString(MySqlDataReader reader, string column)
        {
            for (int field = 0; field < reader.FieldCount; field++)
            {
                if (string.Equals(reader.GetName(field), column, StringComparison.OrdinalIgnoreCase))
                {
                    return reader.IsDBNull(field) ? string.Empty : reader.GetString(field);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same scan as OptionalString for an int, giving 0 when the column is missing or null;
        /// SchoolGradeYear reads 0 in the listed-column queries.
        /// </summary>
        private static int OptionalInt(MySqlDataReader reader, string column)
        {
            for (int field = 0; field < reader.FieldCount; field++)
            {
                if (string.Equals(reader.GetName(field), column, StringComparison.OrdinalIgnoreCase))
                {
                    return reader.IsDBNull(field) ? 0 : reader.GetInt32(field);
                }
            }
            return 0;
        }

        /// <summary>
        /// Required int column; GetOrdinal throws when it is missing, and a null becomes 0.
        /// </summary>
        private static int GetIntOrZero(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? 0 : reader.GetInt32(ordinal);
        }
        /// <summary>
        /// Required bool column with a caller-chosen value for null; MapPerson passes true for
        /// BirthDateIncludeInCalendar, matching its column default of 1.
        /// </summary>
        private static bool GetBoolOrDefault(MySqlDataReader reader, string column, bool fallback)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? fallback : reader.GetBoolean(ordinal);
        }

        /// <summary>
        /// Required date column; GetOrdinal throws when it is missing, and a null stays null.
        /// </summary>
        private static DateTime? GetDateTimeOrNull(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? (DateTime?)null : reader.GetDateTime(ordinal);
        }

        /// <summary>
        /// Maps the PERSON table’s own columns. Head of household /
        /// <see cref="Person.HouseholdName"/> lives on <c>families</c>; join when you
        /// also need <see cref="Person.AddressLine"/>.
        /// </summary>
        private static Person MapPerson(MySqlDataReader reader, bool includePortrait)
        {
            // The portrait is read only on request, and then the query must select it, because
            // GetOrdinal throws otherwise; the SELECT * queries pass true and the listed-column
            // queries pass false.
            byte[] portrait = null;
            if (includePortrait)
            {
                int portraitOrdinal = reader.GetOrdinal("Portrait");
                portrait = reader.IsDBNull(portraitOrdinal)
                    ? null
                    : (byte[])reader["Portrait"];
            }

            // A null CreatedAt becomes DateTime.MinValue because the Person field is not nullable.
            // Deceased and DeathDate are not read here; GetPersonById and GetAllPeople set them
            // afterwards through ApplyDeceased.
            DateTime? createdAt = GetDateTimeOrNull(reader, "CreatedAt");

            // The four Show flags read as on whenever the query did not select them, as in every
            // listed-column query here.
            return new Person
            {
                PersonId = GetIntOrZero(reader, "PersonId"),
                FamilyId = GetIntOrZero(reader, "FamilyId"),
                Prefix = GetStringOrNull(reader, "Prefix"),
                FirstName = GetStringOrNull(reader, "FirstName"),
                MiddleName = GetStringOrNull(reader, "MiddleName"),
                LastName = GetStringOrNull(reader, "LastName"),
                Suffix = GetStringOrNull(reader, "Suffix"),
                PreferredName = GetStringOrNull(reader, "PreferredName"),
                Gender = GetStringOrNull(reader, "Gender"),
                MaritalStatus = GetStringOrNull(reader, "MaritalStatus"),
                BirthDate = GetDateTimeOrNull(reader, "BirthDate"),
                SchoolGrade = OptionalString(reader, "SchoolGrade"),
                SchoolGradeYear = OptionalInt(reader, "SchoolGradeYear"),
                BirthDateIncludeInCalendar = GetBoolOrDefault(
                    reader, "BirthDateIncludeInCalendar", true),
                Email = GetStringOrNull(reader, "Email"),
                CellPhone = GetStringOrNull(reader, "CellPhone"),
                TithelyDonorId = OptionalString(reader, "TithelyDonorId"),
                TithelyDonorEmail = OptionalString(reader, "TithelyDonorEmail"),
                Portrait = portrait,
                FamilyRole = GetStringOrNull(reader, "FamilyRole"),
                Comments = GetStringOrNull(reader, "Comments"),
                ShowPictureInDirectory = OptionalOn(reader, "ShowPictureInDirectory"),
                ShowEmailInDirectory = OptionalOn(reader, "ShowEmailInDirectory"),
                ShowPhoneInDirectory = OptionalOn(reader, "ShowPhoneInDirectory"),
                ShowAddressInDirectory = OptionalOn(reader, "ShowAddressInDirectory"),
                CreatedAt = createdAt ?? DateTime.MinValue,
                UpdatedAt = GetDateTimeOrNull(reader, "UpdatedAt")
            };
        }

        /// <summary>
        /// People whose first name starts with the given text.
        /// </summary>
        public List<Person> GetAllPeopleWithFirstNameStartingWith(string firstNameStartsWith)
        {
            var people = new List<Person>();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return people;

            try
            {
                string sql = @"SELECT PersonId, FamilyId, Prefix, FirstName, MiddleName, LastName, Suffix, PreferredName,
                    Gender, MaritalStatus, BirthDate, BirthDateIncludeInCalendar, Email, CellPhone, FamilyRole, Comments, CreatedAt, UpdatedAt
                    FROM people WHERE FirstName LIKE @FirstNamePattern ORDER BY FirstName, LastName";
                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    // A null argument makes the pattern % alone, which matches every non-null
                    // first name.
                    cmd.Parameters.AddWithValue("@FirstNamePattern", firstNameStartsWith + "%");

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            people.Add(MapPerson(reader, false));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Error retrieving people with first name starting with '{firstNameStartsWith}'", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return people;
        }

        /// <summary>
        /// People matching the first (or preferred), last and nickname prefixes
        /// that are at least two characters long, with their household name, city
        /// and <see cref="Person.AddressLine"/>. At most 40 rows.
        /// </summary>
        public List<Person> SearchPeopleByNamePrefix(string firstPrefix, string lastPrefix, string nickPrefix = "")
        {
            var people = new List<Person>();
            string first = (firstPrefix ?? string.Empty).Trim();
            string last = (lastPrefix ?? string.Empty).Trim();
            string nick = (nickPrefix ?? string.Empty).Trim();
            // A prefix counts only when it has at least two characters after trimming; when none
            // does, the empty list returns without a query.
            if (first.Length < 2 && last.Length < 2 && nick.Length < 2)
            {
                return people;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return people;

            try
            {
                // The first prefix is tried against both the first and the preferred name, while
                // the nickname prefix is tried against the preferred name alone.
                string sql = @"SELECT p.PersonId, p.FamilyId, p.Prefix, p.FirstName, p.MiddleName, p.LastName, p.Suffix, p.PreferredName,
                    p.Gender, p.MaritalStatus, p.BirthDate, p.BirthDateIncludeInCalendar, p.Email, p.CellPhone, p.FamilyRole, p.Comments, p.CreatedAt, p.UpdatedAt,
                    f.FamilyName AS HouseholdName, f.Address AS HouseholdAddress, f.City AS HouseholdCity
                    FROM people p
                    LEFT JOIN families f ON f.FamilyId = p.FamilyId
                    WHERE (@First = '' OR TRIM(p.FirstName) LIKE @First OR TRIM(p.PreferredName) LIKE @First)
                      AND (@Last = '' OR TRIM(p.LastName) LIKE @Last)
                      AND (@Nick = '' OR TRIM(p.PreferredName) LIKE @Nick)
                    ORDER BY p.LastName, p.FirstName
                    LIMIT 40";
                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    // A prefix too short to count is sent as empty text, so its SQL test passes
                    // for every row. Example: first Jo, last S and no nickname filter only on a
                    // first or preferred name starting with Jo.
                    cmd.Parameters.AddWithValue("@First", first.Length >= 2 ? first + "%" : string.Empty);
                    cmd.Parameters.AddWithValue("@Last", last.Length >= 2 ? last + "%" : string.Empty);
                    cmd.Parameters.AddWithValue("@Nick", nick.Length >= 2 ? nick + "%" : string.Empty);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Person person = MapPerson(reader, false);
                            ApplyHousehold(reader, ref person);
                            people.Add(person);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Error searching people by name prefix '{first}' '{last}'", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return people;
        }

        /// <summary>
        /// Exact match on the trimmed first and last names, ignoring case, with household name,
        /// city and address line; SELECT * brings the portrait and every extra column. Ordering is
        /// left to the database.
        /// </summary>
        public List<Person> GetPeopleByName(
            string firstName, string lastName, string middleName = "")
        {
            var people = new List<Person>();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return people;

            try
            {
                // LOWER and TRIM on both sides make " ann " match a stored Ann.
                string sql = @"SELECT p.*, f.FamilyName AS HouseholdName, f.Address AS HouseholdAddress, f.City AS HouseholdCity
                    FROM people p
                    LEFT JOIN families f ON f.FamilyId = p.FamilyId
                    WHERE LOWER(TRIM(p.FirstName)) = LOWER(TRIM(@FirstName))
                      AND LOWER(TRIM(p.LastName)) = LOWER(TRIM(@LastName))";
                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    // Null names become empty text, which matches only names stored empty after
                    // trimming.
                    cmd.Parameters.AddWithValue("@FirstName", firstName ?? string.Empty);
                    cmd.Parameters.AddWithValue("@LastName", lastName ?? string.Empty);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Person person = MapPerson(reader, true);
                            ApplyHousehold(reader, ref person);
                            people.Add(person);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Error retrieving people by name '{firstName} {lastName}'", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return people;
        }

        /// <summary>
        /// A null or empty list returns before connecting. Ids with no row are simply absent from
        /// the result, and rows come back in database order, not list order.
        /// </summary>
        public List<Person> GetPeopleByIds(List<int> personIds)
        {
            var people = new List<Person>();

            if (personIds == null || personIds.Count == 0)
                return people;

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return people;

            try
            {
                // One named parameter per id keeps the values out of the SQL text. Example: ids 7,
                // 3, 7 give IN (@p0,@p1,@p2) bound to 7, 3 and 7, and person 7 still comes back
                // once.
                var paramNames = new List<string>(personIds.Count);
                for (int i = 0; i < personIds.Count; i++)
                {
                    paramNames.Add("@p" + i);
                }

                string sql = "SELECT * FROM people WHERE PersonId IN (" + string.Join(",", paramNames) + ")";

                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    for (int i = 0; i < personIds.Count; i++)
                    {
                        cmd.Parameters.AddWithValue(paramNames[i], personIds[i]);
                    }

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            people.Add(MapPerson(reader, true));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Error retrieving people by IDs: {string.Join(", ", personIds)}", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return people;
        }

        /// <summary>
        /// Takes the Person by ref because it is a struct; without ref the assignments would change
        /// only a copy. Household columns the query did not select read as empty text.
        /// </summary>
        private static void ApplyHousehold(MySqlDataReader reader, ref Person person)
        {
            person.HouseholdName = OptionalString(reader, "HouseholdName");
            person.HouseholdCity = OptionalString(reader, "HouseholdCity");
            string street = OptionalString(reader, "HouseholdAddress");
            string city = person.HouseholdCity;
            // Example: street S and city C give "S, C"; with only one of them the line is that
            // one, and with neither it is empty.
            if (street.Length > 0 && city.Length > 0)
            {
                person.AddressLine = street + ", " + city;
            }
            else
            {
                person.AddressLine = street.Length > 0 ? street : city;
            }
        }

        /// <summary>
        /// Add a new person to the database. Enforces soft duplicate check on first+last name.
        /// </summary>
        public int AddPerson(
            Person person,
            out List<Person> existingPersons,
            bool forceNew = false,
            bool allowBlankLast = false,
            bool announceToTeam = false,
            bool touchFamilyAudit = true)
        {
            // Set first, so every return path, including the rejected ones, hands back a list.
            existingPersons = new List<Person>();

            // Names are normalized before the rule check and the duplicate lookup, so the check,
            // the lookup and the insert all see the same text.
            person.FirstName = PersonIdentity.Normalize(person.FirstName);
            person.LastName = PersonIdentity.Normalize(person.LastName);
            person.MiddleName = PersonIdentity.Normalize(person.MiddleName);

            // Names the rules reject return -1, the same value as a failed connect or a failed
            // insert.
            if (!PersonNameRules.AllowSave(
                    person.FirstName, person.LastName, "AddPerson", 0, allowBlankLast))
            {
                return -1;
            }

            // Without forceNew, any person with the same first and last name, ignoring case and
            // surrounding spaces, stops the insert: the matches go out through existingPersons and
            // the result is 0. That lookup opens and closes its own connection.
            if (!forceNew)
            {
                existingPersons = GetPeopleByName(person.FirstName, person.LastName);
                if (existingPersons.Count > 0)
                {
                    return 0;
                }
            }

            // This connection serves the insert alone; the duplicate lookup above has already
            // closed its own.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return -1;
            }

            int newPersonId = -1;

            // Directory choices start off.
            const string sql = @"
                INSERT INTO people (
                    FamilyId, Prefix, FirstName, MiddleName, LastName, Suffix, PreferredName, Gender, MaritalStatus,
                    BirthDate, BirthDateIncludeInCalendar, Email, CellPhone, Portrait,
                    FamilyRole, Comments,
                    ShowPictureInDirectory, ShowEmailInDirectory, ShowPhoneInDirectory, ShowAddressInDirectory,
                    CreatedAt
                ) VALUES (
                    @FamilyId, @Prefix, @FirstName, @MiddleName, @LastName, @Suffix, @PreferredName, @Gender, @MaritalStatus,
                    @BirthDate, @BirthDateIncludeInCalendar, @Email, @CellPhone, @Portrait,
                    @FamilyRole, @Comments,
                    0, 0, 0, 0,
                    CURRENT_TIMESTAMP
                );";

            try
            {
                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@FamilyId", person.FamilyId);
                    cmd.Parameters.AddWithValue("@Prefix", (object)person.Prefix ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@FirstName", person.FirstName);
                    cmd.Parameters.AddWithValue("@MiddleName", (object)person.MiddleName ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@LastName", person.LastName);
                    cmd.Parameters.AddWithValue("@Suffix", (object)person.Suffix ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@PreferredName", (object)person.PreferredName ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@Gender", (object)person.Gender ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@MaritalStatus", (object)person.MaritalStatus ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@BirthDate", person.BirthDate.HasValue ? (object)person.BirthDate.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@BirthDateIncludeInCalendar", person.BirthDateIncludeInCalendar);
                    cmd.Parameters.AddWithValue("@Email", (object)person.Email ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@CellPhone", (object)person.CellPhone ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@Portrait", (object)person.Portrait ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@FamilyRole", (object)person.FamilyRole ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@Comments", (object)person.Comments ?? DBNull.Value);

                    cmd.ExecuteNonQuery();
                    // LastInsertedId is the AUTO_INCREMENT PersonId of this row, cast to int;
                    // storing it in newPersonId before returning is how the finally block knows
                    // the insert worked.
                    newPersonId = (int)cmd.LastInsertedId;
                    return newPersonId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to add new person", ex);
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
                // The directory is told of the new household member only after a successful insert
                // and after the connection is closed (unless the caller asks it not to be).
                if (newPersonId > 0 && touchFamilyAudit)
                {
                    FamilyDatabase.Instance.NoteDirectoryChange(person.FamilyId);
                }
                if (newPersonId > 0 && announceToTeam)
                {
                    AnnounceNewPerson(person);
                }
            }
        }

        /// <summary>
        /// Mails the church's notice address that a person was added without staff at the desk (a
        /// website form, say), so the team can welcome them. With no notice address nothing is sent;
        /// a send that fails is logged. The send blocks the calling thread until it ends.
        /// </summary>
        private static void AnnounceNewPerson(Person person)
        {
            // An empty notice address ends the method before any message is built.
            string address = FormNoticeAddress.Current();
            if (address.Length == 0) return;
            // A null half counts as empty and the joined name is trimmed, so a person with only a
            // first name gets no trailing space.
            string name = ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
            // Lines end in CRLF; email, phone and comments are added only when not blank, and the
            // comments follow a blank line.
            var body = new System.Text.StringBuilder("A new person was added to the church directory: " + name + ".\r\n");
            if (!string.IsNullOrWhiteSpace(person.Email)) body.Append("\r\nEmail: " + person.Email.Trim());
            if (!string.IsNullOrWhiteSpace(person.CellPhone)) body.Append("\r\nCell phone: " + person.CellPhone.Trim());
            if (!string.IsNullOrWhiteSpace(person.Comments)) body.Append("\r\n\r\n" + person.Comments.Trim());
            try
            {
                // A false result and a thrown exception are both only logged as warnings, so the
                // insert that called this is never undone by a failed notice.
                bool sent = BrevoEmail.Instance.SendChurchNotificationAsync(
                    "LorleVel™ new person: " + name, new List<string> { address }, body.ToString(), showErrors: false)
                    .GetAwaiter().GetResult();
                if (!sent)
                    SimpleFileLogger.LogWarning("The new person notice could not be sent.", null);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The new person notice could not be sent.", ex);
            }
        }

        /// <summary>
        /// Update existing person details
        /// </summary>
        public bool UpdatePerson(Person person)
        {
            // A rejection by PersonNameRules.AllowSave returns false before connecting; unlike
            // AddPerson there is no duplicate check.
            if (!PersonNameRules.AllowSave(
                    person.FirstName, person.LastName, "UpdatePerson", person.PersonId, false))
            {
                return false;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            // The old FamilyId is read first so a move between households can be noted for both; a
            // missing person leaves it 0.
            int previousFamilyId = 0;
            bool saved = false;
            try
            {
                const string lookupSql = "SELECT FamilyId FROM people WHERE PersonId = @PersonId";
                using (var lookup = new MySqlCommand(lookupSql, MelronorConnection))
                {
                    lookup.Parameters.AddWithValue("@PersonId", person.PersonId);
                    object found = lookup.ExecuteScalar();
                    if (found != null && found != DBNull.Value)
                    {
                        previousFamilyId = Convert.ToInt32(found);
                    }
                }

                const string sql = @"
                UPDATE people SET
                    FamilyId = @FamilyId,
                    Prefix = @Prefix,
                    FirstName = @FirstName,
                    MiddleName = @MiddleName,
                    LastName = @LastName,
                    Suffix = @Suffix,
                    PreferredName = @PreferredName,
                    Gender = @Gender,
                    MaritalStatus = @MaritalStatus,
                    BirthDate = @BirthDate,
                    BirthDateIncludeInCalendar = @BirthDateIncludeInCalendar,
                    Email = @Email,
                    CellPhone = @CellPhone,
                    Portrait = @Portrait,
                    FamilyRole = @FamilyRole,
                    Comments = @Comments,
                    UpdatedAt = CURRENT_TIMESTAMP
                WHERE PersonId = @PersonId;";

                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@PersonId", person.PersonId);
                    cmd.Parameters.AddWithValue("@FamilyId", person.FamilyId);
                    cmd.Parameters.AddWithValue("@Prefix", (object)person.Prefix ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@FirstName", person.FirstName);
                    cmd.Parameters.AddWithValue("@MiddleName", (object)person.MiddleName ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@LastName", person.LastName);
                    cmd.Parameters.AddWithValue("@Suffix", (object)person.Suffix ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@PreferredName", (object)person.PreferredName ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@Gender", (object)person.Gender ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@MaritalStatus", (object)person.MaritalStatus ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@BirthDate", person.BirthDate.HasValue ? (object)person.BirthDate.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@BirthDateIncludeInCalendar", person.BirthDateIncludeInCalendar);
                    cmd.Parameters.AddWithValue("@Email", (object)person.Email ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@CellPhone", (object)person.CellPhone ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@Portrait", (object)person.Portrait ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@FamilyRole", (object)person.FamilyRole ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@Comments", (object)person.Comments ?? DBNull.Value);

                    // Every listed column is written from the struct, so null fields become NULL
                    // and a Person loaded without its portrait clears the stored photo. The method
                    // returns true once the statement runs, whether or not a row matched.
                    cmd.ExecuteNonQuery();
                    EmailPrefill.Forget();
                    saved = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Failed to update person ID {person.PersonId}", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
                if (saved)
                {
                    AppDataChanged.Raise(AppDataArea.People);
                    FamilyDatabase.Instance.NoteDirectoryChange(person.FamilyId);
                    // The notices run after the connection closes and only after a successful
                    // update: the People change event, the new household, then the old household
                    // when the person moved. Example: a move from family 3 to family 8 notes 8,
                    // then 3.
                    if (previousFamilyId > 0 && previousFamilyId != person.FamilyId)
                    {
                        FamilyDatabase.Instance.NoteDirectoryChange(previousFamilyId);
                    }
                }
            }
        }

        /// <summary>
        /// Saves only the Portrait column. Used when a user picks a new photo so
        /// the save no longer depends on the list row still being in sync.
        /// Pass null to clear the stored photo.
        /// </summary>
        public bool UpdatePersonPortrait(int personId, byte[] portrait)
        {
            // Non-positive ids return false before connecting.
            if (personId <= 0)
            {
                return false;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            int familyId = 0;
            bool saved = false;
            try
            {
                // The household is read only to note the change afterward; a missing person leaves
                // it 0, so no note is made, though the update still runs and the method returns
                // true.
                const string lookupSql = "SELECT FamilyId FROM people WHERE PersonId = @PersonId";
                using (var lookup = new MySqlCommand(lookupSql, MelronorConnection))
                {
                    lookup.Parameters.AddWithValue("@PersonId", personId);
                    object found = lookup.ExecuteScalar();
                    if (found != null && found != DBNull.Value)
                    {
                        familyId = Convert.ToInt32(found);
                    }
                }

                const string sql =
                    "UPDATE people SET Portrait = @Portrait, UpdatedAt = CURRENT_TIMESTAMP WHERE PersonId = @PersonId;";
                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@PersonId", personId);
                    // The parameter is explicitly typed MediumBlob, and a null portrait is sent as
                    // DBNull, which clears the stored photo.
                    cmd.Parameters.Add("@Portrait", MySqlDbType.MediumBlob).Value =
                        portrait ?? (object)DBNull.Value;
                    cmd.ExecuteNonQuery();
                    saved = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    $"Failed to update portrait for person ID {personId} ({(portrait != null ? portrait.Length : 0)} bytes)",
                    ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
                if (saved && familyId > 0)
                {
                    FamilyDatabase.Instance.NoteDirectoryChange(familyId);
                }
            }
        }

        // Clears the rows in other tables that point at the person, so a
        // reused key never shows them against somebody else.
        private void DeleteRowsForPerson(int personId, MySqlTransaction transaction)
        {
            // Unsent alerts queued for the person's open work go first.
            if (PersonTableExists(transaction, "overdue_alert_log")
                && PersonTableExists(transaction, "visitor_followup"))
            {
                // A visitor follow-up counts as open when its status is null or anything but
                // call_done; alerts that were already sent stay. These alerts are found through
                // the follow-up rows, so they must go before those rows are deleted below.
                using (var cmd = new MySqlCommand(
                    @"DELETE FROM overdue_alert_log WHERE status <> 'sent' AND queue_key = 'visitor_followup' AND item_id IN (SELECT followup_id FROM (SELECT followup_id FROM visitor_followup WHERE person_id = @PersonId AND (status IS NULL OR status <> 'call_done')) open_followups)",
                    MelronorConnection, transaction))
                { cmd.Parameters.AddWithValue("@PersonId", personId); cmd.ExecuteNonQuery(); }
            }
            // For tasks, open means status exactly open. Every statement here runs in the caller's
            // transaction, so the caller's rollback undoes them all.
            if (PersonTableExists(transaction, "overdue_alert_log")
                && PersonTableExists(transaction, "follow_up_tasks"))
            {
                using (var cmd = new MySqlCommand(
                    @"DELETE FROM overdue_alert_log WHERE status <> 'sent' AND queue_key = 'follow_up_tasks' AND item_id IN (SELECT task_id FROM (SELECT task_id FROM follow_up_tasks WHERE subject_person_id = @PersonId AND status = 'open') open_tasks)",
                    MelronorConnection, transaction))
                { cmd.Parameters.AddWithValue("@PersonId", personId); cmd.ExecuteNonQuery(); }
            }

            // Unread in-app notices for the person go too.
            if (PersonTableExists(transaction, "overdue_alert_inbox"))
            {
                using (var cmd = new MySqlCommand(
                    @"DELETE FROM overdue_alert_inbox WHERE person_id = @PersonId AND read_at IS NULL",
                    MelronorConnection, transaction))
                { cmd.Parameters.AddWithValue("@PersonId", personId); cmd.ExecuteNonQuery(); }
            }
            // History is matched both by person_id and through the person's follow-up ids, so it
            // has to run before visitor_followup is cleared below.
            if (PersonTableExists(transaction, "visitor_followup_history")
                && PersonTableExists(transaction, "visitor_followup"))
            {
                using (var cmd = new MySqlCommand(
                    @"DELETE FROM visitor_followup_history WHERE person_id = @PersonId OR followup_id IN (SELECT followup_id FROM (SELECT followup_id FROM visitor_followup WHERE person_id = @PersonId) still_open)",
                    MelronorConnection, transaction))
                { cmd.Parameters.AddWithValue("@PersonId", personId); cmd.ExecuteNonQuery(); }
            }
            // Each PersonDeleteWhere call first checks that the table exists, so a database
            // without a feature's tables skips it instead of failing the transaction.
            PersonDeleteWhere(transaction, "visitor_followup", "person_id = @PersonId", personId);
            PersonDeleteWhere(transaction, "visitor_consent", "person_id = @PersonId", personId);
            PersonDeleteWhere(transaction, "visitor_welcome_sends", "person_id = @PersonId", personId);
            PersonDeleteWhere(transaction, "visitor_welcome_enrollments", "person_id = @PersonId", personId);
            // Task history is reached only through the person's tasks, whatever their status, so
            // it must run before follow_up_tasks is cleared.
            if (PersonTableExists(transaction, "follow_up_task_history")
                && PersonTableExists(transaction, "follow_up_tasks"))
            {
                using (var cmd = new MySqlCommand(
                    @"DELETE FROM follow_up_task_history WHERE task_id IN (SELECT task_id FROM (SELECT task_id FROM follow_up_tasks WHERE subject_person_id = @PersonId) still_open)",
                    MelronorConnection, transaction))
                { cmd.Parameters.AddWithValue("@PersonId", personId); cmd.ExecuteNonQuery(); }
            }
            PersonDeleteWhere(transaction, "follow_up_tasks", "subject_person_id = @PersonId", personId);
            PersonDeleteWhere(transaction, "website_new_people", "person_id = @PersonId", personId);
        }

        private void PersonDeleteWhere(
            MySqlTransaction transaction, string table, string where, int personId)
        {
            if (!PersonTableExists(transaction, table))
            {
                return;
            }
            using (var cmd = new MySqlCommand(
                "DELETE FROM " + table + " WHERE " + where,
                MelronorConnection, transaction))
            {
                cmd.Parameters.AddWithValue("@PersonId", personId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Asks information_schema whether the table is in the connected database, inside the
        /// caller's transaction; a null count reads as 0.
        /// </summary>
        private bool PersonTableExists(MySqlTransaction transaction, string table)
        {
            using (var cmd = new MySqlCommand(
                @"SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = @table",
                MelronorConnection, transaction))
            {
                cmd.Parameters.AddWithValue("@table", table);
                return Convert.ToInt32(cmd.ExecuteScalar() ?? 0) > 0;
            }
        }

        /// <summary>
        /// Delete a person by PersonId
        /// </summary>
        public bool DeletePersonById(int personId)
        {
            // Returns false without a connection, and false after a rollback when any delete
            // throws.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            const string sql = "DELETE FROM people WHERE PersonId = @PersonId;";
            int familyId = 0;
            bool deleted = false;
            try
            {
                // FamilyId has to be read before the delete, because the row is gone afterward.
                const string lookupSql = "SELECT FamilyId FROM people WHERE PersonId = @PersonId";
                using (var lookup = new MySqlCommand(lookupSql, MelronorConnection))
                {
                    lookup.Parameters.AddWithValue("@PersonId", personId);
                    object found = lookup.ExecuteScalar();
                    if (found != null && found != DBNull.Value)
                    {
                        familyId = Convert.ToInt32(found);
                    }
                }

                // Everything that names the person goes in one transaction, so a
                // failure part-way leaves them whole rather than half-deleted.
                using (MySqlTransaction transaction = MelronorConnection.BeginTransaction())
                {
                    try
                    {
                        // Related rows go first, so nothing still names the person when the people
                        // row is removed.
                        DeleteRowsForPerson(personId, transaction);
                        using (MySqlCommand cmd = new MySqlCommand(
                            sql, MelronorConnection, transaction))
                        {
                            cmd.Parameters.AddWithValue("@PersonId", personId);
                            cmd.ExecuteNonQuery();
                            transaction.Commit();
                            deleted = true;
                            return true;
                        }
                    }
                    catch
                    {
                        // Rollback undoes every delete made in the transaction; the rethrow
                        // reaches the outer catch, which logs and returns false, and deleted stays
                        // false so no household note is made.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Failed to delete person ID {personId}", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
                if (deleted && familyId > 0)
                {
                    FamilyDatabase.Instance.NoteDirectoryChange(familyId);
                }
            }
        }

        /// <summary>
        /// FamilyRole is TEXT, so roles sort alphabetically before last and first name. Portraits
        /// are included. An empty list means no members, no connection or a failed read.
        /// </summary>
        public List<Person> GetPeopleByFamilyId(int familyId)
        {
            var people = new List<Person>();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return people;

            string sql = "SELECT * FROM people WHERE FamilyId = @FamilyId ORDER BY FamilyRole, LastName, FirstName;";

            try
            {
                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@FamilyId", familyId);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            people.Add(MapPerson(reader, true));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Failed to retrieve people for FamilyId {familyId}", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return people;
        }

        public List<Person> SearchPeople(string searchTerm = "")
        {
            var people = new List<Person>();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return people;

            try
            {
                string sql;
                // A blank term lists the first 1000 people by name; otherwise the untrimmed term
                // is matched anywhere in first name, last name or email, capped at 500 rows.
                if (string.IsNullOrWhiteSpace(searchTerm))
                {
                    sql = "SELECT * FROM people ORDER BY LastName, FirstName LIMIT 1000;";
                }
                else
                {
                    sql = @"
                        SELECT * FROM people 
                        WHERE FirstName LIKE @Search OR LastName LIKE @Search OR Email LIKE @Search
                        ORDER BY LastName, FirstName
                        LIMIT 500;";
                }

                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    if (!string.IsNullOrWhiteSpace(searchTerm))
                    {
                        // Example: ann becomes %ann%, which matches Joanne, Hannah or any email
                        // containing ann.
                        string search = $"%{searchTerm}%";
                        cmd.Parameters.AddWithValue("@Search", search);
                    }

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            people.Add(MapPerson(reader, true));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Error searching people: '{searchTerm}'", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return people;
        }

        public Person GetPersonById(int personId, bool includePortrait = true)
        {
            // Starts from an empty Person with PersonId 0, returned as it is when there is no
            // connection, no such row or an error, so callers test PersonId to see whether
            // anything was found.
            Person person = new Person();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return person;

            try
            {
                // Without the portrait the columns are listed, so SchoolGrade, the donor columns
                // and the Show flags come back as defaults; with it, SELECT * brings every column.
                string sql = includePortrait
                    ? "SELECT * FROM people WHERE PersonId = @PersonId;"
                    : @"SELECT PersonId, FamilyId, Prefix, FirstName, MiddleName, LastName, Suffix, PreferredName,
                        Gender, MaritalStatus, BirthDate, BirthDateIncludeInCalendar, Email, CellPhone, FamilyRole, Comments, CreatedAt, UpdatedAt
                        FROM people WHERE PersonId = @PersonId;";

                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@PersonId", personId);

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            person = MapPerson(reader, includePortrait);
                        }
                    }
                }
                // The deceased flags are applied while the connection is still open, so
                // ReadDeceasedFlags reuses it and the finally below closes it; the result is
                // assigned back because Person is a struct.
                person = ApplyDeceased(person);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Error retrieving person by ID: '{personId}'", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return person;
        }

        /// <summary>
        /// Get just the portrait blob for a specific person.
        /// Returns null if not found or no portrait exists.
        /// </summary>
        public byte[] GetPersonPortrait(int personId)
        {
            // Returns null for a non-positive id, no connection, no portrait or an error.
            if (personId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
                return null;

            try
            {
                string sql = "SELECT Portrait FROM people WHERE PersonId = @PersonId";
                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@PersonId", personId);
                    object result = MemberFieldRead.Value(cmd);
                    // A null from MemberFieldRead.Value means no portrait; anything else is cast
                    // to byte[].
                    return result == null ? null : (byte[])result;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Error retrieving portrait for person ID: '{personId}'", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Everyone ordered by last then first name, with deceased flags applied; portraits are
        /// read only when asked for.
        /// </summary>
        public List<Person> GetAllPeople(bool includePortrait = false)
        {
            var people = new List<Person>();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return people;

            try
            {
                string sql = includePortrait
                    ? "SELECT * FROM people ORDER BY LastName, FirstName;"
                    : @"SELECT PersonId, FamilyId, Prefix, FirstName, MiddleName, LastName, Suffix, PreferredName,
                        Gender, MaritalStatus, BirthDate, BirthDateIncludeInCalendar, Email, CellPhone, FamilyRole, Comments, CreatedAt, UpdatedAt
                        FROM people ORDER BY LastName, FirstName;";

                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        people.Add(MapPerson(reader, includePortrait));
                    }
                }
                // Reads the deceased map on this open connection and rewrites each list entry in
                // place.
                ApplyDeceased(people);

                // This return hands back the list after finally closes the connection. The return
                // below covers an exception, where rows read before it are kept but get no
                // deceased flags.
                return people;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error getting all people", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return people;
        }

        /// <summary>
        /// One row of ListLastNamesThatMatchHouseholdLabels: the person and the household label
        /// their last name equals.
        /// </summary>
        public readonly struct HouseholdLastNameMatch
        {
            /// <summary>
            /// The explicit empty constructor makes the string initializers run for new
            /// HouseholdLastNameMatch(); default(HouseholdLastNameMatch) still holds nulls.
            /// </summary>
            public HouseholdLastNameMatch()
            {
            }

            public int PersonId { get; init; }
            public string FirstName { get; init; } = string.Empty;
            public string LastName { get; init; } = string.Empty;
            public string FamilyName { get; init; } = string.Empty;
            /// <summary>
            /// Example: person 5 with first name F, last name L and household H prints as L, F,
            /// then household "H" and person 5, each part four spaces apart.
            /// </summary>
            public override string ToString()
                => $"{LastName}, {FirstName}    household \"{FamilyName}\"    person {PersonId}";
        }

        /// <summary>
        /// Lists people whose surname is exactly the same as their household label,
        /// after trimming and case-insensitive comparison, where that surname reads
        /// like a household label itself (family, household, &amp; or and).
        /// </summary>
        public List<HouseholdLastNameMatch> ListLastNamesThatMatchHouseholdLabels()
        {
            var rows = new List<HouseholdLastNameMatch>();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return rows;
            }

            try
            {
                // The inner join leaves out people without a matching families row. The and test
                // needs spaces around the word, so a last name such as Anderson is not picked up,
                // while any & counts.
                const string sql =
                    @"
                    SELECT p.PersonId, p.FirstName, p.LastName, f.FamilyName
                    FROM people p
                    INNER JOIN families f ON f.FamilyId = p.FamilyId
                    WHERE LOWER(TRIM(p.LastName)) = LOWER(TRIM(f.FamilyName))
                      AND (
                        LOWER(p.LastName) LIKE '%family%'
                        OR LOWER(p.LastName) LIKE '%household%'
                        OR p.LastName LIKE '%&%'
                        OR LOWER(p.LastName) LIKE '% and %'
                      )
                    ORDER BY f.FamilyName, p.FirstName;";
                using (var cmd = new MySqlCommand(sql, MelronorConnection))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(new HouseholdLastNameMatch
                        {
                            PersonId = reader.IsDBNull(0) ? 0 : reader.GetInt32(0),
                            FirstName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                            LastName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                            FamilyName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3)
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error listing last names that match household labels", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return rows;
        }

        /// <summary>
        /// Pick-list result holding the person with its household name and city; null text is
        /// stored as empty.
        /// </summary>
        public sealed class PersonMatchRow
        {
            public PersonMatchRow(Person person, string householdName, string city)
            {
                Person = person;
                HouseholdName = householdName ?? string.Empty;
                City = city ?? string.Empty;
            }
            public Person Person { get; }
            public string HouseholdName { get; }
            public string City { get; }
        }

        /// <summary>
        /// Static, set once the column adds and the default change have run without throwing.
        /// </summary>
        private static bool _directoryChoiceColumnsReady;

        /// <summary>
        /// Each directory column is added with default 1, so rows already in the table come out
        /// shown. The defaults are then switched to 0, which changes only rows inserted later.
        /// </summary>
        public void EnsureDirectoryChoiceColumns()
        {
            if (_directoryChoiceColumnsReady)
            {
                return;
            }
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // PersonDirectoryColumns.All supplies the column names to add; the ALTER below
                // names the four Show columns itself.
                foreach (string column in PersonDirectoryColumns.All)
                {
                    TryAddColumn(
                        MelronorConnection,
                        "people",
                        column,
                        "TINYINT(1) NOT NULL DEFAULT 1");
                }

                using (MySqlCommand defaults = new MySqlCommand(
                    "ALTER TABLE people ALTER COLUMN ShowPictureInDirectory SET DEFAULT 0, ALTER COLUMN ShowEmailInDirectory SET DEFAULT 0, ALTER COLUMN ShowPhoneInDirectory SET DEFAULT 0, ALTER COLUMN ShowAddressInDirectory SET DEFAULT 0",
                    MelronorConnection))
                {
                    TryRunSchemaStatement(
                        defaults,
                        "Could not set new people directory choices to off.");
                    // Set once TryRunSchemaStatement returns; a throw from it or from the column
                    // adds skips this and leaves the flag clear for a retry.
                    _directoryChoiceColumnsReady = true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Could not add the people directory choice columns. Everyone stays listed as before.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public PersonDirectoryChoice ReadDirectoryChoice(int personId)
        {
            if (personId <= 0)
            {
                // A non-positive id gets PersonDirectoryChoice.OptedOut() without a query.
                return PersonDirectoryChoice.OptedOut();
            }

            // An unknown person, no connection or a read error returns this new
            // PersonDirectoryChoice with its own defaults.
            var choice = new PersonDirectoryChoice();
            EnsureDirectoryChoiceColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return choice;
            }

            try
            {
                using (var cmd = new MySqlCommand(
                    "SELECT ShowPictureInDirectory, ShowEmailInDirectory, ShowPhoneInDirectory, ShowAddressInDirectory FROM people WHERE PersonId = @id",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", personId);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // ChoiceFrom reads the four flags from column 0, with a null counting
                            // as on.
                            choice = ChoiceFrom(reader);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Could not read the person's directory choices. They show as on.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return choice;
        }

        /// <summary>
        /// Maps every PersonId to its choices; on a failure it returns whatever was read before it.
        /// </summary>
        public Dictionary<int, PersonDirectoryChoice> ReadAllDirectoryChoices()
        {
            var choices = new Dictionary<int, PersonDirectoryChoice>();
            EnsureDirectoryChoiceColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return choices;
            }

            try
            {
                using (var cmd = new MySqlCommand(
                    "SELECT PersonId, ShowPictureInDirectory, ShowEmailInDirectory, ShowPhoneInDirectory, ShowAddressInDirectory FROM people",
                    MelronorConnection))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                        if (id > 0)
                        {
                            // PersonId is column 0, so the four flags start at column 1.
                            choices[id] = ChoiceFrom(reader, 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Could not read directory choices for people. Everyone shows as before.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return choices;
        }

        /// <summary>
        /// Returns false for a non-positive id, a null choice, no connection or an error. UpdatedAt
        /// is refreshed with the flags.
        /// </summary>
        public bool SaveDirectoryChoice(int personId, PersonDirectoryChoice choice)
        {
            if (personId <= 0 || choice == null)
            {
                return false;
            }

            EnsureDirectoryChoiceColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            int familyId = 0;
            bool saved = false;
            try
            {
                // The household is read first so its directory change can be noted after a
                // successful write, outside the connection; a missing person leaves it 0 and no
                // note is made.
                using (var lookup = new MySqlCommand(
                    "SELECT FamilyId FROM people WHERE PersonId = @id LIMIT 1",
                    MelronorConnection))
                {
                    lookup.Parameters.AddWithValue("@id", personId);
                    object found = lookup.ExecuteScalar();
                    if (found != null && found != DBNull.Value)
                    {
                        familyId = Convert.ToInt32(found);
                    }
                }

                using (var cmd = new MySqlCommand(@"
                    UPDATE people
                    SET ShowPictureInDirectory = @picture,
                        ShowEmailInDirectory = @email,
                        ShowPhoneInDirectory = @phone,
                        ShowAddressInDirectory = @address,
                        UpdatedAt = CURRENT_TIMESTAMP
                    WHERE PersonId = @id",
                    MelronorConnection))
                {
                    // Anything but false stores 1, so a flag is stored as on unless it is
                    // explicitly false.
                    cmd.Parameters.AddWithValue("@picture", choice.ShowPicture != false ? 1 : 0);
                    cmd.Parameters.AddWithValue("@email", choice.ShowEmail != false ? 1 : 0);
                    cmd.Parameters.AddWithValue("@phone", choice.ShowPhone != false ? 1 : 0);
                    cmd.Parameters.AddWithValue("@address", choice.ShowAddress != false ? 1 : 0);
                    cmd.Parameters.AddWithValue("@id", personId);
                    cmd.ExecuteNonQuery();
                    saved = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Could not save the person's directory choices.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
                if (saved && familyId > 0)
                {
                    FamilyDatabase.Instance.NoteDirectoryChange(familyId);
                }
            }
        }

        /// <summary>
        /// Reads four consecutive flag columns starting at first. Example: first 1 reads columns 1
        /// to 4, as ReadAllDirectoryChoices needs with PersonId in column 0.
        /// </summary>
        private static PersonDirectoryChoice ChoiceFrom(
            MySqlDataReader reader, int first = 0)
        {
            // A database null counts as on, just as OptionalOn treats an unselected column.
            bool On(int ordinal) => reader.IsDBNull(ordinal)
                || Convert.ToInt32(reader.GetValue(ordinal)) != 0;
            return new PersonDirectoryChoice
            {
                ShowPicture = On(first),
                ShowEmail = On(first + 1),
                ShowPhone = On(first + 2),
                ShowAddress = On(first + 3)
            };
        }

        /// <summary>
        /// Used by MapPerson, so a Show column the query did not select reads as on.
        /// </summary>
        private static bool OptionalOn(MySqlDataReader reader, string column)
        {
            for (int field = 0; field < reader.FieldCount; field++)
            {
                if (string.Equals(reader.GetName(field), column, StringComparison.OrdinalIgnoreCase))
                {
                    // A null reads as on: the column default, which is what a
                    // row filed in before the choices existed should show as.
                    return reader.IsDBNull(field)
                        || Convert.ToInt32(reader.GetValue(field)) != 0;
                }
            }
            return true;
        }

        /// <summary>
        /// There is no ready flag, so every outreach method runs this, on a connection of its own,
        /// before its own work. The newsletter switch and the three contact permissions default to
        /// off for existing rows.
        /// </summary>
        public void EnsureOutreachColumns()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                TryAddColumn(
                    MelronorConnection,
                    "people",
                    "NewsletterByEmail",
                    "TINYINT(1) NOT NULL DEFAULT 0");
                TryAddColumn(
                    MelronorConnection, "people", "NewsletterByEmailChangedAt", "DATETIME NULL");
                TryAddColumn(
                    MelronorConnection, "people", "NewsletterUnsubscribeToken", "VARCHAR(64) NULL");
                TryAddColumn(
                    MelronorConnection,
                    "people",
                    "AllowContactEmail",
                    "TINYINT(1) NOT NULL DEFAULT 0");
                TryAddColumn(
                    MelronorConnection,
                    "people",
                    "AllowContactText",
                    "TINYINT(1) NOT NULL DEFAULT 0");
                TryAddColumn(
                    MelronorConnection,
                    "people",
                    "AllowContactCall",
                    "TINYINT(1) NOT NULL DEFAULT 0");
        TryAddColumn(
                    MelronorConnection, "people", "ContactPrefsChangedAt", "DATETIME NULL");
        // Existing rows get 1, so every phone counts as textable until SetCellPhoneTextable stores
        // 0.
        TryAddColumn(
                    MelronorConnection,
                    "people",
                    "CellPhoneTextable",
                    "TINYINT(1) NOT NULL DEFAULT 1");
        // The log keeps one row per changed field with old and new text, source and optional
        // acting user; applied defaults to 1 and needs_approval to 0. WriteLog fills it.
        using (MySqlCommand log = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS person_self_service_log (
                        log_id INT AUTO_INCREMENT PRIMARY KEY,
                        person_id INT NOT NULL,
                        changed_at DATETIME NOT NULL,
                        source VARCHAR(20) NOT NULL,
                        field_name VARCHAR(64) NOT NULL,
                        old_value TEXT NULL,
                        new_value TEXT NULL,
                        actor_user_id INT NULL,
                        applied TINYINT(1) NOT NULL DEFAULT 1,
                        needs_approval TINYINT(1) NOT NULL DEFAULT 0
                    )", MelronorConnection))
                {
                    TryEnsureTable(log);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not add newsletter columns", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public PrineZo.People.PersonOutreach ReadOutreach(int personId)
        {
            // Starts with PersonOutreach's own defaults; a bad id, no connection, no row or a read
            // error returns it, keeping any fields already read.
            var result = new PrineZo.People.PersonOutreach();
            if (personId <= 0)
            {
                return result;
            }
            // Runs before this method connects, because EnsureOutreachColumns opens and closes the
            // shared connection itself.
            EnsureOutreachColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return result;
            }
            try
            {
                using (var cmd = new MySqlCommand(@"
                    SELECT NewsletterByEmail, NewsletterByEmailChangedAt, NewsletterUnsubscribeToken,
                           AllowContactEmail, AllowContactText, AllowContactCall, ContactPrefsChangedAt
                    FROM people WHERE PersonId = @id", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", personId);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            return result;
                        }
                        // A null switch or permission reads as off, the reverse of the directory
                        // flags, where a null reads as on.
                        result.NewsletterByEmail = !reader.IsDBNull(0)
                            && reader.GetInt32(0) != 0;
                        result.NewsletterChangedAt = reader.IsDBNull(1)
                            ? (DateTime?)null : reader.GetDateTime(1);
                        result.UnsubscribeToken = reader.IsDBNull(2)
                            ? string.Empty : reader.GetString(2);
                        result.AllowEmail = !reader.IsDBNull(3) && reader.GetInt32(3) != 0;
                        result.AllowText = !reader.IsDBNull(4) && reader.GetInt32(4) != 0;
                        result.AllowCall = !reader.IsDBNull(5) && reader.GetInt32(5) != 0;
                        result.ContactChangedAt = reader.IsDBNull(6)
                            ? (DateTime?)null : reader.GetDateTime(6);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read newsletter choices", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// Write the outreach choices. The newsletter switch stays off without a usable address, and a change of it is logged with where it came from and who made it.
        /// </summary>
        /// <returns>True when the choices were written.</returns>
        public bool SaveOutreach(
            int personId,
            string email,
            PrineZo.People.PersonOutreach next,
            string source,
            int? actorUserId)
        {
            if (personId <= 0 || next == null)
            {
                return false;
            }
            // The stored state is read first, on its own connection, so changes can be detected
            // and the timestamps and token carried over.
            PrineZo.People.PersonOutreach before = ReadOutreach(personId);
            // PersonOutreachRules.StoredOptIn decides, from the request and the given email,
            // whether the switch is stored on, so a requested opt-in can still be stored as off.
            bool newsletter = PrineZo.People.PersonOutreachRules.StoredOptIn(
                next.NewsletterByEmail, email);
            DateTime now = DateTime.Now;
            DateTime? newsletterChangedAt = before.NewsletterChangedAt;
            // NewsletterChangedAt moves to now only when the stored switch flips; otherwise the
            // old time, or null, is written back.
            if (PrineZo.People.PersonOutreachRules.NewsletterChanged(
                    before.NewsletterByEmail, newsletter))
            {
                newsletterChangedAt = now;
            }
            string token = before.UnsubscribeToken ?? string.Empty;
            // A token is made once, the first time the switch is on without one, as 32 hex digits
            // from a new GUID. It is kept when the switch later goes off, so the same token still
            // finds the person.
            if (newsletter && string.IsNullOrWhiteSpace(token))
            {
                token = Guid.NewGuid().ToString("N");
            }

            // ContactPrefsChangedAt moves to now when any of the three permissions differs from
            // the stored one; otherwise the old time is written back.
            bool travelChanged = before.AllowEmail != next.AllowEmail
                || before.AllowText != next.AllowText
                || before.AllowCall != next.AllowCall;
            DateTime? contactChangedAt = travelChanged
                ? (DateTime?)now
                : before.ContactChangedAt;

            // The column step runs after ReadOutreach has closed its connection and before this
            // method opens its own.
            EnsureOutreachColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                using (var cmd = new MySqlCommand(@"
                    UPDATE people
                    SET NewsletterByEmail = @news,
                        NewsletterByEmailChangedAt = @newsAt,
                        NewsletterUnsubscribeToken = @token,
                        AllowContactEmail = @emailOk,
                        AllowContactText = @textOk,
                        AllowContactCall = @callOk,
                        ContactPrefsChangedAt = @contactAt
                    WHERE PersonId = @id", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@news", newsletter ? 1 : 0);
                    cmd.Parameters.AddWithValue(
                        "@newsAt", newsletterChangedAt.HasValue
                            ? (object)newsletterChangedAt.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue(
                        "@token", string.IsNullOrWhiteSpace(token)
                            ? (object)DBNull.Value : token);
                    cmd.Parameters.AddWithValue("@emailOk", next.AllowEmail ? 1 : 0);
                    cmd.Parameters.AddWithValue("@textOk", next.AllowText ? 1 : 0);
                    cmd.Parameters.AddWithValue("@callOk", next.AllowCall ? 1 : 0);
                    cmd.Parameters.AddWithValue(
                        "@contactAt", contactChangedAt.HasValue
                            ? (object)contactChangedAt.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@id", personId);
                    cmd.ExecuteNonQuery();
                }
                // The log line is written only when the stored switch actually changed, marked
                // applied and not waiting for approval, on the same connection as the update.
                if (PrineZo.People.PersonOutreachRules.NewsletterChanged(
                        before.NewsletterByEmail, newsletter))
                {
                    WriteLog(
                        personId, source, "NewsletterByEmail",
                        before.NewsletterByEmail ? "1" : "0",
                        newsletter ? "1" : "0",
                        actorUserId, true, false);
                }
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save newsletter choices", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Clear the newsletter switch for whoever holds the unsubscribe token. Returns true when a subscribed person held it.
        /// </summary>
        public bool UnsubscribeNewsletter(string token)
        {
            // A null or blank token returns false without a query.
            if (string.IsNullOrWhiteSpace(token))
            {
                return false;
            }
            EnsureOutreachColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                // Only a row that holds the token and is still subscribed is changed, so a second
                // use of the same token returns false; the token itself stays stored.
                using (var cmd = new MySqlCommand(@"
                    UPDATE people
                    SET NewsletterByEmail = 0,
                        NewsletterByEmailChangedAt = CURRENT_TIMESTAMP
                    WHERE NewsletterUnsubscribeToken = @token AND NewsletterByEmail <> 0",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@token", token.Trim());
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "Could not clear the newsletter choice", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Everyone to send the newsletter to: a usable address, the switch on, and not deceased. Person id, address, first name and unsubscribe token.
        /// </summary>
        public List<(int PersonId, string Email, string FirstName, string Token)> ListNewsletterRecipients()
        {
            var recipients = new List<(int, string, string, string)>();
            EnsureOutreachColumns();
            // Deceased ids are read first, through the shared Instance and on a connection of
            // their own, before this method connects.
            HashSet<int> deceased = Instance.ListDeceasedPersonIds();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return recipients;
            }
            try
            {
                using (var cmd = new MySqlCommand(@"
                    SELECT PersonId, Email, FirstName, NewsletterUnsubscribeToken
                    FROM people
                    WHERE NewsletterByEmail <> 0
                      AND Email IS NOT NULL
                      AND TRIM(Email) <> ''", MelronorConnection))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int id = reader.GetInt32(0);
                        // PersonStatus.IsActive decides with the deceased set; a person it rejects
                        // is left out even with the switch on.
                        if (!PersonStatus.IsActive(id, deceased))
                        {
                            continue;
                        }
                        string address = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                        // The SQL already drops blank addresses; PersonOutreachRules.CanOptIn
                        // checks each remaining address in code, and the kept address is trimmed.
                        if (!PrineZo.People.PersonOutreachRules.CanOptIn(address))
                        {
                            continue;
                        }
                        recipients.Add((
                            id,
                            address.Trim(),
                            reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                            reader.IsDBNull(3) ? string.Empty : reader.GetString(3)));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list newsletter recipients", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return recipients;
        }

        /// <summary>
        /// Writes one line to the self-service log.
        /// </summary>
        public void WriteSelfServiceLog(
            int personId,
            string source,
            string field,
            string oldValue,
            string newValue,
            int? actorUserId,
            bool applied,
            bool needsApproval)
        {
            // There is no catch here: a failure closes the connection in finally and the exception
            // reaches the caller. A failed connect returns without writing anything.
            EnsureOutreachColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                WriteLog(
                    personId, source, field, oldValue, newValue,
                    actorUserId, applied, needsApproval);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Whether the person's cell phone can take a text. Defaults to true when nothing is stored or the value cannot be read.
        /// </summary>
        public bool CellPhoneIsTextable(int personId)
        {
            // Every fallback, whether a bad id, no connection, no row, a null value or a read
            // error, answers true; only a stored 0 answers false.
            if (personId <= 0)
            {
                return true;
            }
            EnsureOutreachColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return true;
            }
            try
            {
                using (var cmd = new MySqlCommand(
                    "SELECT CellPhoneTextable FROM people WHERE PersonId = @id LIMIT 1",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", personId);
                    object value = cmd.ExecuteScalar();
                    if (value == null || value == DBNull.Value)
                    {
                        return true;
                    }
                    return Convert.ToInt32(value) != 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Could not read whether a phone can be texted.", ex);
                return true;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Remembers whether the person's cell phone can take a text.
        /// </summary>
        public void SetCellPhoneTextable(int personId, bool textable)
        {
            // Non-positive ids are ignored, and failures are only logged as warnings, so the
            // caller gets no result either way.
            if (personId <= 0)
            {
                return;
            }
            EnsureOutreachColumns();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                using (var cmd = new MySqlCommand(
                    "UPDATE people SET CellPhoneTextable = @flag WHERE PersonId = @id",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@flag", textable ? 1 : 0);
                    cmd.Parameters.AddWithValue("@id", personId);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Could not remember whether a phone can be texted.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Inserts one row on an already open MelronorConnection and throws on failure, leaving the
        /// connection and the error handling to the caller; the time is the server's
        /// CURRENT_TIMESTAMP.
        /// </summary>
        private void WriteLog(
            int personId,
            string source,
            string field,
            string oldValue,
            string newValue,
            int? actorUserId,
            bool applied,
            bool needsApproval)
        {
            using (var cmd = new MySqlCommand(@"
                INSERT INTO person_self_service_log
                    (person_id, changed_at, source, field_name, old_value, new_value, actor_user_id, applied, needs_approval)
                VALUES (@person, CURRENT_TIMESTAMP, @source, @field, @old, @new, @actor, @applied, @wait)",
                MelronorConnection))
            {
                cmd.Parameters.AddWithValue("@person", personId);
                // A null source is stored as app and a null field as empty text, while null old
                // and new values stay NULL.
                cmd.Parameters.AddWithValue("@source", source ?? "app");
                cmd.Parameters.AddWithValue("@field", field ?? string.Empty);
                cmd.Parameters.AddWithValue("@old", (object)oldValue ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@new", (object)newValue ?? DBNull.Value);
                cmd.Parameters.AddWithValue(
                    "@actor", actorUserId.HasValue
                        ? (object)actorUserId.Value : DBNull.Value);
                cmd.Parameters.AddWithValue("@applied", applied ? 1 : 0);
                cmd.Parameters.AddWithValue("@wait", needsApproval ? 1 : 0);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// People already on file with the given address, so a sign-up can be matched before anything is written twice. Exact match only, ignoring case and surrounding spaces.
        /// </summary>
        public List<int> ListPersonIdsByEmail(string email)
        {
            var ids = new List<int>();
            string address = (email ?? string.Empty).Trim();
            // A null or blank address, or one without @, returns no ids without a query.
            if (address.Length == 0 || !address.Contains('@'))
            {
                return ids;
            }
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return ids;
            }
            try
            {
                // Both sides are trimmed and lower-cased, so a stored address that differs only in
                // case or surrounding spaces matches; rows with a blank email are excluded.
                using (var cmd = new MySqlCommand(@"
                    SELECT PersonId FROM people
                    WHERE TRIM(Email) <> '' AND LOWER(TRIM(Email)) = LOWER(TRIM(@email))",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@email", address);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ids.Add(reader.GetInt32(0));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not match a sign-up email", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return ids;
        }

        /// <summary>
        /// Start a file for a sign-up visitor who has given a name and an address.
        /// They get a new household of their own named after their last name and
        /// are filed in it with the Visitor role.
        /// Returns 0 when nothing valid was given or the insert could not happen.
        /// </summary>
        public int CreateSignupVisitor(string first, string last, string email)
        {
            // All three inputs are trimmed with null becoming empty; the names must pass
            // PersonNameRules.AllowSave and the email must contain @, or 0 comes back before
            // anything is written.
            first = (first ?? string.Empty).Trim();
            last = (last ?? string.Empty).Trim();
            email = (email ?? string.Empty).Trim();
            if (!PersonNameRules.AllowSave(
                    first, last, "Sign-up visitor", 0, false) || !email.Contains('@'))
            {
                return 0;
            }
            // The household is added first because the people row needs its FamilyId; a last name
            // X gives a household named X Household. A failed household or failed connect returns
            // 0.
            int familyId = FamilyDatabase.Instance.AddFamily(
                new FamilyDatabase.Family { FamilyName = last + " Household" },
                out _,
                true);
            if (familyId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }
            try
            {
                using (var cmd = new MySqlCommand(@"
                    INSERT INTO people (FamilyId, FirstName, LastName, Email, FamilyRole, CreatedAt)
                    VALUES (@familyId, @first, @last, @email, 'Visitor', CURRENT_TIMESTAMP)",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@familyId", familyId);
                    cmd.Parameters.AddWithValue("@first", first);
                    cmd.Parameters.AddWithValue("@last", last);
                    cmd.Parameters.AddWithValue("@email", email);
                    cmd.ExecuteNonQuery();
                    // LastInsertedId is the new PersonId; the visitor gets the Visitor role, and
                    // every column not listed takes its table default.
                    return (int)cmd.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not add a sign-up visitor", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Whether this person was filed from the website and has not been
        /// looked at by staff yet. False when the flag cannot be read.
        /// </summary>
        public bool PersonIsNewFromWebsite(int personId)
        {
            // A bad id or a failed connect answers false without a query.
            if (personId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                // The marker table is created on the open connection first, so the count works on
                // a database that never had it; a row for the person means they are still new.
                EnsureWebsiteNewPeople();
                using (var cmd = new MySqlCommand(
                    "SELECT COUNT(*) FROM website_new_people WHERE person_id = @id",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", personId);
                    return Convert.ToInt32(cmd.ExecuteScalar() ?? 0) > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "The new-from-website flag could not be read.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Removes the "New from website" marker once staff have looked.</summary>
        public void ClearNewFromWebsite(int personId)
        {
            // With no marker row the delete changes nothing and raises no error; a bad id or
            // failed connect returns at once.
            if (personId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                EnsureWebsiteNewPeople();
                using (var cmd = new MySqlCommand(
                    "DELETE FROM website_new_people WHERE person_id = @id",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", personId);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "The new-from-website flag could not be cleared.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Creates the table that holds the people filed from the website
        /// until staff have seen them.
        /// </summary>
        private void EnsureWebsiteNewPeople()
        {
            // person_id is the primary key, so each person has at most one marker. Runs on the
            // caller's open connection and throws on failure.
            using (var cmd = new MySqlCommand(
                "CREATE TABLE IF NOT EXISTS website_new_people (person_id INT NOT NULL PRIMARY KEY, created_at DATETIME NOT NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4",
                MelronorConnection))
            {
                cmd.ExecuteNonQuery();
            }
        }

        #region Person Struct
        /// <summary>
        /// A struct, so every list read or assignment copies it, and changes made to a copy must be
        /// written back, as ApplyDeceased and ApplyHousehold do.
        /// </summary>
        public struct Person
        {
            /// <summary>
            /// The explicit empty constructor makes the property initializers run for new Person():
            /// empty text for Prefix, MiddleName, Suffix and the household fields, and true for the
            /// calendar and directory flags. default(Person) skips them, leaving nulls and false.
            /// </summary>
            public Person()
            {
            }

            public int PersonId { get; set; }
            public int FamilyId { get; set; }
            public string Prefix { get; set; } = string.Empty;
            public string FirstName { get; set; }
            public string MiddleName { get; set; } = string.Empty;
            public string LastName { get; set; }
            public string Suffix { get; set; } = string.Empty;
            public string PreferredName { get; set; }
            public string Gender { get; set; }
            public string MaritalStatus { get; set; }
            public DateTime? BirthDate { get; set; }
            /// <summary>
            /// MapPerson never sets this; only ApplyDeceased does, so it stays false on people
            /// loaded by most methods here.
            /// </summary>
            public bool Deceased { get; set; }
            public DateTime? DeathDate { get; set; }
            /// <summary>
            /// The grade a child is in, as typed in the family register.
            /// Empty for an adult.
            /// </summary>
            public string SchoolGrade { get; set; } = string.Empty;
            /// <summary>
            /// The year the school grade was entered. Zero when the grade has no year.
            /// </summary>
            public int SchoolGradeYear { get; set; }
            /// <summary>
            /// Whether this person's birthday appears on the church
            /// calendar. Defaults on.
            /// </summary>
            public bool BirthDateIncludeInCalendar { get; set; } = true;
            public string Email { get; set; }
            public string CellPhone { get; set; }
            public string TithelyDonorId { get; set; } = string.Empty;
            public string TithelyDonorEmail { get; set; } = string.Empty;
            /// <summary>
            /// Null unless the loading query asked for the portrait.
            /// </summary>
            public byte[] Portrait { get; set; }
            public string FamilyRole { get; set; }
            public string Comments { get; set; }
            public string HouseholdName { get; set; } = string.Empty;
            public string HouseholdCity { get; set; } = string.Empty;
            /// <summary>
            /// Street, plus city when known.
            /// </summary>
            public string AddressLine { get; set; } = string.Empty;
            /// <summary>
            /// Extra text for ListLabel; when it is blank, ListLabel passes false to
            /// PersonIdentity.WithTie.
            /// </summary>
            public string ListTieBreaker { get; set; } = string.Empty;
            /// <summary>
            /// First and last name are joined and trimmed, so a null half leaves no stray space,
            /// then passed to PersonIdentity.WithTie with the tie breaker.
            /// </summary>
            public string ListLabel
            {
                get
                {
                    string name = (FirstName + " " + LastName).Trim();
                    return PersonIdentity.WithTie(
                        name,
                        ListTieBreaker,
                        !string.IsNullOrWhiteSpace(ListTieBreaker));
                }
            }
            /// <summary>
            /// Adds household and city after the name when present, each after an em dash. Example:
            /// name N with household H and no city gives N — H; with neither, the name alone.
            /// </summary>
            public string SearchLabel
            {
                get
                {
                    string name = (FirstName + " " + LastName).Trim();
                    string household = (HouseholdName ?? string.Empty).Trim();
                    string city = (HouseholdCity ?? string.Empty).Trim();
                    if (household.Length == 0 && city.Length == 0)
                    {
                        return name;
                    }
                    if (city.Length == 0)
                    {
                        return name + " — " + household;
                    }
                    if (household.Length == 0)
                    {
                        return name + " — " + city;
                    }
                    return name + " — " + household + " — " + city;
                }
            }
            /// <summary>
            /// Default true matches what OptionalOn returns for an unselected column; AddPerson
            /// still stores new people with all four off.
            /// </summary>
            public bool ShowPictureInDirectory { get; set; } = true;
            public bool ShowEmailInDirectory { get; set; } = true;
            public bool ShowPhoneInDirectory { get; set; } = true;
            public bool ShowAddressInDirectory { get; set; } = true;
            /// <summary>
            /// DateTime.MinValue when the stored value was null, as set by MapPerson.
            /// </summary>
            public DateTime CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
        }
        #endregion
    }
}
