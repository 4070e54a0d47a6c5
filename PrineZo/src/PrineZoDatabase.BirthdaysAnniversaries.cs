/*
 * Stores, updates, deletes and reads birthday and anniversary records in two MySQL tables. Nearly
 * every method follows the same cycle: most first ensure the table exists, then open the shared
 * MelronorConnection, run one parameterized command, log and show any error, and disconnect before
 * returning. The connection is opened and closed inside each call, so these methods must not be
 * nested while a connection is open. Read methods pass their rows through PersonStatus before
 * returning them. Write methods report success through PrineZoMain.Instance.PromptForResponse, and
 * they can match an existing row either by name or, when present, by a linked person id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using MySqlConnector;
using System.Data;
using System.Runtime.CompilerServices;
using PiperSharp;
using PiperSharp.Models;
using System.Runtime.Versioning;
using PdfiumViewer;
using static PdfiumViewer.PdfDocument;
using DocumentFormat.OpenXml;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Creates the birthdays table and its birth_date index on first use. Later calls return
        /// without touching the database once SchemaMemory reports both the table and the index and
        /// _birthdayPersonLinkReady is set. If the connection cannot be opened, the method returns
        /// before the person-link step, so the next call tries the whole sequence again.
        /// </summary>
        public void CreateBirthdaysTable()
        {
            // Records the current connection string before the cache lookups below, so the answers
            // come from the database in use.
            SchemaMemory.NoteConnectionString(ConnectionAuthorization);
            // All three conditions must hold to skip the work. A missing index or an unset link
            // flag is enough to run the create steps again.
            if (SchemaMemory.HasTable("birthdays") && SchemaMemory.HasIndex("birthdays", "idx_birthdays_date") && _birthdayPersonLinkReady)
                return;

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return;

            try
            {
                // IF NOT EXISTS keeps a repeated call from failing on an existing table. The
                // person-id column that later statements read and write is not declared here.
                string query = "CREATE TABLE IF NOT EXISTS birthdays (id INT AUTO_INCREMENT PRIMARY KEY, first_name VARCHAR(255), last_name VARCHAR(255), birth_date DATETIME, include_in_calendar BOOLEAN);";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                TryEnsureTable(command);
                // The index on birth_date supports the BETWEEN range query in GetBirthdays.
                TryAddIndex(MelronorConnection, "birthdays", "idx_birthdays_date", "ALTER TABLE birthdays ADD INDEX idx_birthdays_date (birth_date)");
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Create Birthdays table Error", Err);
            }

            // Disconnects before EnsureBirthdayPersonLink, so that step runs after this method has
            // released the connection. An error caught above still reaches this line, so the link
            // step runs even when table creation failed.
            DisconnectFromMySqlDatabase();
            EnsureBirthdayPersonLink();
        }

        /// <summary>
        /// Does the same job as CreateBirthdaysTable for the anniversaries table, its
        /// anniversary_date index and the _anniversaryPersonLinkReady flag. It takes the same early
        /// exits.
        /// </summary>
        public void CreateAnniversariesTable()
        {
            SchemaMemory.NoteConnectionString(ConnectionAuthorization);
            if (SchemaMemory.HasTable("anniversaries") && SchemaMemory.HasIndex("anniversaries", "idx_anniversaries_date") && _anniversaryPersonLinkReady)
                return;

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return;

            try
            {
                // Stores the couple as one row, with a shared last name and two first names. The
                // husband and wife person-id columns used by later statements are not declared in
                // this CREATE statement.
                string query = "CREATE TABLE IF NOT EXISTS anniversaries (id INT AUTO_INCREMENT PRIMARY KEY, last_name VARCHAR(255), first_name_husband VARCHAR(255), first_name_wife VARCHAR(255), anniversary_date DATETIME, include_in_calendar BOOLEAN);";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                TryEnsureTable(command);
                TryAddIndex(MelronorConnection, "anniversaries", "idx_anniversaries_date", "ALTER TABLE anniversaries ADD INDEX idx_anniversaries_date (anniversary_date)");
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Create Anniversaries Table Error", Err);
            }

            // As in the birthday version, the link step runs after the disconnect and also after a
            // caught error.
            DisconnectFromMySqlDatabase();
            EnsureAnniversaryPersonLink();
        }

        /// <summary>
        /// Returns true when at least one birthdays row has exactly this first and last name. It
        /// returns false on a failed connection or a caught error.
        /// </summary>
        public bool DoesPersonExistInBirthdays(string firstName, string lastName, DateTime birthDate)
        {
            bool result = false;

            CreateBirthdaysTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return result;

            try
            {
                // The WHERE clause compares names only, so the birthDate argument does not change
                // the result. For example, a stored "Ann Lee" born 1990-05-02 makes this return
                // true for "Ann Lee" with any date.
                string query = "SELECT COUNT(*) FROM birthdays WHERE first_name = @firstName AND last_name = @lastName";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@firstName", firstName);
                command.Parameters.AddWithValue("@lastName", lastName);
                command.Parameters.AddWithValue("@birthDate", birthDate);

                // COUNT(*) always yields one row, so ExecuteScalar returns a number even when
                // nothing matches. Zero maps to false.
                int count = Convert.ToInt32(command.ExecuteScalar());
                if (count > 0)
                    result = true;
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Does person exist in database Error", Err);
                OwnedDialog.ShowMessage("Does person exist in database Error: " + Err.Message);
                return result;
            }

            DisconnectFromMySqlDatabase();

            return result;
        }

        /// <summary>
        /// Returns true only when all four values match one row exactly. The date is compared as a
        /// full DATETIME, so a time part that differs from the stored value gives false.
        /// </summary>
        public bool DoesAnniversaryExist(string lastName, string firstNameHusband, string firstNameWife, DateTime anniversaryDate)
        {
            bool result = false;

            CreateAnniversariesTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return result;

            try
            {
                // The date is compared exactly. Callers that store midnight-normalized dates, as
                // AddAnniversary does, must pass midnight here too, or an existing row will not be
                // found.
                string query = "SELECT COUNT(*) FROM anniversaries WHERE last_name = @lastName AND first_name_husband = @firstNameHusband AND first_name_wife = @firstNameWife AND anniversary_date = @anniversaryDate;";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@lastName", lastName);
                command.Parameters.AddWithValue("@firstNameHusband", firstNameHusband);
                command.Parameters.AddWithValue("@firstNameWife", firstNameWife);
                command.Parameters.AddWithValue("@anniversaryDate", anniversaryDate);

                int count = Convert.ToInt32(command.ExecuteScalar());
                if (count > 0)
                    result = true;
            }
            catch (Exception Err)
            {
                // On error the method falls through to the disconnect and returns the initial
                // false.
                SimpleFileLogger.LogError("Does anniversay exist in database Error", Err);
                OwnedDialog.ShowMessage("Does anniversay exist in database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();

            return result;
        }

        /// <summary>
        /// Inserts a new birthday or updates an existing one, deciding which by birthday.ID after
        /// an optional lookup by person id. It mutates the passed object by normalizing its names
        /// and possibly setting its ID. It returns true if the statement ran without throwing.
        /// </summary>
        public bool AddBirthday(Birthday birthday)
        {
            bool wasAdded = false, wasUpdated = false;
            // Runs before connecting, because CreateBirthdaysTable opens and closes the shared
            // connection itself.
            CreateBirthdaysTable();
            // Normalizing before saving makes the stored names, and the names in the confirmation
            // message, the normalized forms rather than the raw input.
            birthday.FirstName = PersonIdentity.Normalize(birthday.FirstName);
            birthday.LastName = PersonIdentity.Normalize(birthday.LastName);
            // When the caller has no row id but the birthday is linked to a person, the existing
            // row for that person is reused. Repeated saves for one person then update that row
            // instead of inserting duplicates. This lookup happens before connecting, because it
            // may open the connection itself.
            if (birthday.ID <= 0 && birthday.PersonId > 0)
                birthday.ID = FindBirthdayIdByPersonId(birthday.PersonId);
            // A positive ID selects UPDATE. Zero or a negative ID selects INSERT.
            bool isUpdate = birthday.ID > 0;

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return false;

            if (isUpdate)
            {
                try
                {
                    // Rewrites every column of the row with this id, including person_id.
                    string query = "UPDATE birthdays SET first_name = @firstName, last_name = @lastName, birth_date = @birthDate, include_in_calendar = @includeInCalendar, person_id = @personId WHERE id = @id";
                    MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                    command.Parameters.AddWithValue("@id", birthday.ID);
                    command.Parameters.AddWithValue("@firstName", birthday.FirstName);
                    command.Parameters.AddWithValue("@lastName", birthday.LastName);
                    command.Parameters.AddWithValue("@birthDate", birthday.BirthDate);
                    command.Parameters.AddWithValue("@includeInCalendar", birthday.IncludeInCalendar);
                    // A person id of zero or less is stored as NULL rather than 0, so an unlinked
                    // birthday has no person reference.
                    command.Parameters.AddWithValue("@personId", birthday.PersonId > 0 ? birthday.PersonId : DBNull.Value);
                    command.ExecuteNonQuery();
                    // Set as soon as the statement runs, whether or not a row with that id
                    // existed.
                    wasUpdated = true;
                }
                catch (Exception Err)
                {
                    SimpleFileLogger.LogError("Update birthday in database Error", Err);
                    OwnedDialog.ShowMessage("Update birthday in database Error: " + Err.Message);
                }
            }
            else
            {
                try
                {
                    // The id is assigned by AUTO_INCREMENT and is not read back into birthday.ID.
                    string query = "INSERT INTO birthdays (first_name, last_name, birth_date, include_in_calendar, person_id) VALUES (@firstName, @lastName, @birthDate, @includeInCalendar, @personId);";
                    MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                    command.Parameters.AddWithValue("@firstName", birthday.FirstName);
                    command.Parameters.AddWithValue("@lastName", birthday.LastName);
                    command.Parameters.AddWithValue("@birthDate", birthday.BirthDate);
                    command.Parameters.AddWithValue("@includeInCalendar", birthday.IncludeInCalendar);
                    command.Parameters.AddWithValue("@personId", birthday.PersonId > 0 ? birthday.PersonId : DBNull.Value);
                    command.ExecuteNonQuery();
                    wasAdded = true;
                }
                catch (Exception Err)
                {
                    SimpleFileLogger.LogError("Add birthday to database Error", Err);
                    OwnedDialog.ShowMessage("Add birthday to database Error: " + Err.Message);
                }
            }

            // Disconnects before showing the prompt, so the dialog does not hold the connection
            // open.
            DisconnectFromMySqlDatabase();

            // Built from the normalized names set at the start of the method.
            string name1 = birthday.FirstName + " " + birthday.LastName;

            if (wasAdded == true)
                PrineZoMain.Instance.PromptForResponse("Database Response", "Birthday for " + name1 + " added successfully.", "Continue", false, "", "", false);

            if (wasUpdated == true)
                PrineZoMain.Instance.PromptForResponse("Database Response", "Birthday for " + name1 + " updated successfully.", "Continue", false, "", "", false);

            return wasAdded || wasUpdated;
        }

        /// <summary>
        /// Upserts a birthday keyed on first and last name, using one two-statement command. The
        /// date's time part is dropped: 1990-05-02 14:30 becomes 1990-05-02 00:00. Unlike
        /// AddBirthday, this method neither normalizes names nor sets person_id, and it does not
        /// call CreateBirthdaysTable first.
        /// </summary>
        public void AddOrUpdateBirthday(string firstName, string lastName, DateTime birthDate, bool includeInCalendar)
        {
            birthDate = new DateTime(birthDate.Year, birthDate.Month, birthDate.Day, 0, 0, 0);

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return;

            try
            {
                // The UPDATE changes every row with these names. The INSERT ... SELECT FROM DUAL
                // adds a row only when no such name exists. For example, if "Ann Lee" is stored,
                // the UPDATE changes her date and the SELECT yields no row; if she is absent, the
                // UPDATE affects nothing and one row is inserted. The order matters: with the
                // INSERT first, the UPDATE would always find a row.
                string query = "UPDATE birthdays SET birth_date = @birthDate, include_in_calendar = @includeInCalendar WHERE first_name = @firstName AND last_name = @lastName; INSERT INTO birthdays (first_name, last_name, birth_date, include_in_calendar) SELECT @firstName, @lastName, @birthDate, @includeInCalendar FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM birthdays WHERE first_name = @firstName AND last_name = @lastName);";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@firstName", firstName);
                command.Parameters.AddWithValue("@lastName", lastName);
                command.Parameters.AddWithValue("@birthDate", birthDate);
                command.Parameters.AddWithValue("@includeInCalendar", includeInCalendar);
                command.ExecuteNonQuery();

                // Shown whenever the command runs without error, whether it updated or inserted.
                PrineZoMain.Instance.PromptForResponse("Database Response", "Birthday updated successfully.", "Continue", false, "", "", false);
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Add or update birthday in database Error", Err);
                OwnedDialog.ShowMessage("Add or update birthday in database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Upserts an anniversary keyed on last name plus both first names, in the same
        /// update-then-conditional-insert way as AddOrUpdateBirthday. The date is cut to midnight,
        /// and the person-id columns are left untouched.
        /// </summary>
        public void AddOrUpdateAnniversary(string lastName, string husbandFirstName, string wifeFirstName, DateTime anniversaryDate, bool includeInCalendar)
        {
            anniversaryDate = new DateTime(anniversaryDate.Year, anniversaryDate.Month, anniversaryDate.Day, 0, 0, 0);

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return;

            try
            {
                // The NOT EXISTS test uses the same three name columns as the UPDATE's WHERE
                // clause, so exactly one of the two statements changes data for a given couple.
                string query = "UPDATE anniversaries SET anniversary_date = @anniversaryDate, include_in_calendar = @includeInCalendar WHERE last_name = @lastName AND first_name_husband = @husbandFirstName AND first_name_wife = @wifeFirstName; INSERT INTO anniversaries (last_name, first_name_husband, first_name_wife, anniversary_date, include_in_calendar) SELECT @lastName, @husbandFirstName, @wifeFirstName, @anniversaryDate, @includeInCalendar FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM anniversaries WHERE last_name = @lastName AND first_name_husband = @husbandFirstName AND first_name_wife = @wifeFirstName);";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@lastName", lastName);
                command.Parameters.AddWithValue("@husbandFirstName", husbandFirstName);
                command.Parameters.AddWithValue("@wifeFirstName", wifeFirstName);
                command.Parameters.AddWithValue("@anniversaryDate", anniversaryDate);
                command.Parameters.AddWithValue("@includeInCalendar", includeInCalendar);
                command.ExecuteNonQuery();

                PrineZoMain.Instance.PromptForResponse("Database Response", "Anniversary updated successfully.", "Continue", false, "", "", false);
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Add or update anniversay in database Error", Err);
                OwnedDialog.ShowMessage("Add or update anniversay in database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Inserts or updates an anniversary, deciding which by anniversaryId after a lookup by
        /// either spouse's person id. It returns true when the statement ran without error. When a
        /// spouse is linked, it finishes by calling SyncFamilyAnniversariesFromCouple with the row
        /// id.
        /// </summary>
        public bool AddAnniversary(string lastName, string husbandFirstName, string wifeFirstName, DateTime anniversaryDate, bool includeInCalendar, int anniversaryId = 0, int husbandPersonId = 0, int wifePersonId = 0)
        {
            bool result = false;

            // Drops the time part so stored anniversaries are always at midnight, matching the
            // exact date comparison in DoesAnniversaryExist.
            anniversaryDate = new DateTime(anniversaryDate.Year, anniversaryDate.Month, anniversaryDate.Day, 0, 0, 0);

            // Both the table check and the id lookups below open and close the connection
            // themselves, so they run before this method connects.
            CreateAnniversariesTable();
            // The husband's link is tried first. The wife's id is used only if that lookup
            // returned no row, so when both are linked, the husband's existing row takes
            // precedence.
            if (anniversaryId <= 0 && husbandPersonId > 0)
                anniversaryId = FindAnniversaryIdByPersonId(husbandPersonId);
            if (anniversaryId <= 0 && wifePersonId > 0)
                anniversaryId = FindAnniversaryIdByPersonId(wifePersonId);
            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return false;

            try
            {
                // The same parameter set serves both statements. @id is added for the INSERT too,
                // where the statement does not reference it.
                string query = anniversaryId > 0
                    ? "UPDATE anniversaries SET last_name = @lastName, first_name_husband = @husbandFirstName, first_name_wife = @wifeFirstName, anniversary_date = @anniversaryDate, include_in_calendar = @includeInCalendar, husband_person_id = @husbandPersonId, wife_person_id = @wifePersonId WHERE id = @id;"
                    : "INSERT INTO anniversaries (last_name, first_name_husband, first_name_wife, anniversary_date, include_in_calendar, husband_person_id, wife_person_id) VALUES (@lastName, @husbandFirstName, @wifeFirstName, @anniversaryDate, @includeInCalendar, @husbandPersonId, @wifePersonId);";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@id", anniversaryId);
                // Null names are stored as empty strings, unlike in the other anniversary methods,
                // which pass their arguments through unchanged.
                command.Parameters.AddWithValue("@lastName", lastName ?? string.Empty);
                command.Parameters.AddWithValue("@husbandFirstName", husbandFirstName ?? string.Empty);
                command.Parameters.AddWithValue("@wifeFirstName", wifeFirstName ?? string.Empty);
                command.Parameters.AddWithValue("@anniversaryDate", anniversaryDate);
                command.Parameters.AddWithValue("@includeInCalendar", includeInCalendar);
                // A person id of zero or less becomes NULL. An update therefore clears a
                // previously stored link when no id is passed.
                command.Parameters.AddWithValue("@husbandPersonId", husbandPersonId > 0 ? husbandPersonId : DBNull.Value);
                command.Parameters.AddWithValue("@wifePersonId", wifePersonId > 0 ? wifePersonId : DBNull.Value);
                command.ExecuteNonQuery();
                // Captured before anniversaryId is overwritten, so it still reflects whether an
                // UPDATE ran.
                bool isUpdate = anniversaryId > 0;
                // After an INSERT, the new auto-increment id is read back so the sync below works
                // on the row just created. The value is cast from long to int.
                if (!isUpdate)
                    anniversaryId = (int)command.LastInsertedId;

                PrineZoMain.Instance.PromptForResponse("Database Response", isUpdate ? "Anniversary updated successfully."
                    : "Anniversary added successfully.", "Continue", false, "", "");
                result = true;
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Add anniversay to database Error", Err);
                OwnedDialog.ShowMessage("Add anniversay to database Error: " + Err.Message);
            }

            // The sync runs after this disconnect and opens its own connection. It is skipped on
            // failure or when neither spouse is linked.
            DisconnectFromMySqlDatabase();

            if (result && (husbandPersonId > 0 || wifePersonId > 0))
                SyncFamilyAnniversariesFromCouple(anniversaryId);

            return result;
        }

        /// <summary>
        /// Returns birthdays whose full stored date, year included, lies between startDate and
        /// endDate inclusive. It is a range over actual dates, not over yearly recurrences. The
        /// rows are passed through PersonStatus.BirthdaysForCalendar, but a failed connection
        /// returns the empty list without that step.
        /// </summary>
        public List<Birthday> GetBirthdays(DateTime startDate, DateTime endDate)
        {
            List<Birthday> birthdaysList = new List<Birthday>();

            CreateBirthdaysTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return birthdaysList;

            try
            {
                // BETWEEN includes both ends. Because birth_date is a DATETIME, an endDate at
                // midnight excludes a birthday stored later on that same day.
                string query = "SELECT first_name, last_name, birth_date, include_in_calendar, person_id FROM birthdays WHERE birth_date BETWEEN @startDate AND @endDate;";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@startDate", startDate);
                command.Parameters.AddWithValue("@endDate", endDate);

                MySqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Birthday birthday = new Birthday();

                    // Each column is read only when it is not NULL, so a NULL field keeps the
                    // Birthday object's default value.
                    if (reader.IsDBNull(0) == false)
                        birthday.FirstName = reader.GetString(0);
                    if (reader.IsDBNull(1) == false)
                        birthday.LastName = reader.GetString(1);
                    if (reader.IsDBNull(2) == false)
                        birthday.BirthDate = reader.GetDateTime(2);
                    if (reader.IsDBNull(3) == false)
                        birthday.IncludeInCalendar = reader.GetBoolean(3);
                    // The column-count check guards the optional person_id read. A NULL person_id
                    // leaves PersonId at its default.
                    if (reader.FieldCount > 4 && reader.IsDBNull(4) == false)
                        birthday.PersonId = reader.GetInt32(4);

                    birthdaysList.Add(birthday);
                }
                // The reader is closed explicitly before disconnecting. An exception skips this
                // close and goes straight to the catch.
                reader.Close();
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Return all birthdays in date range from database Error", Err);
                OwnedDialog.ShowMessage("Return all birthdays in date range from database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();

            return PersonStatus.BirthdaysForCalendar(birthdaysList);
        }

        /// <summary>
        /// Looks up one birthday by exact first and last name. If no row matches or the connection
        /// fails, it returns a new Birthday with default values. If several rows match, each read
        /// overwrites the same object, so the last row's values are returned.
        /// </summary>
        public Birthday GetBirthday(string firstName, string lastName)
        {
            Birthday birthday = new Birthday();

            CreateBirthdaysTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return birthday;

            try
            {
                // This query does not select id or person_id, so those properties stay at their
                // defaults on the returned object.
                string query = "SELECT first_name, last_name, birth_date, include_in_calendar FROM birthdays WHERE first_name = @firstName AND last_name = @lastName;";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@firstName", firstName);
                command.Parameters.AddWithValue("@lastName", lastName);

                MySqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    if (reader.IsDBNull(0) == false)
                        birthday.FirstName = reader.GetString(0);
                    if (reader.IsDBNull(1) == false)
                        birthday.LastName = reader.GetString(1);
                    if (reader.IsDBNull(2) == false)
                        birthday.BirthDate = reader.GetDateTime(2);
                    if (reader.IsDBNull(3) == false)
                        birthday.IncludeInCalendar = reader.GetBoolean(3);
                }
                reader.Close();
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Get birthday for given name from database Error", Err);
                OwnedDialog.ShowMessage("Get birthday for given name from database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();

            return birthday;
        }

        /// <summary>
        /// Groups every birthday in the given month (1 to 12) by day of month, across all years.
        /// For example, birth dates 1990-03-14 and 1985-03-14 with month 3 both land in result[14].
        /// Days with no birthdays have no key, and the grouped result is passed through
        /// PersonStatus.BirthdaysForCalendar.
        /// </summary>
        public Dictionary<int, List<Birthday>> GetBirthdaysForMonth(int month)
        {
            var result = new Dictionary<int, List<Birthday>>();

            CreateBirthdaysTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return result;

            try
            {
                // The column order here must match what ReadBirthdayRow expects, since it reads
                // from this reader by position or name.
                using (var command = new MySqlCommand("SELECT id, person_id, first_name, last_name, birth_date, include_in_calendar FROM birthdays WHERE MONTH(birth_date) = @month;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@month", month);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Birthday birthday = new Birthday();
                            ReadBirthdayRow(reader, ref birthday);

                            // Only the day is used as the key, because the query has already fixed
                            // the month.
                            int dayOfMonth = birthday.BirthDate.Day;

                            // A day's list is created on its first birthday. Later birthdays on
                            // that day are appended to the same list.
                            if (result.TryGetValue(dayOfMonth, out var list) == false)
                            {
                                list = new List<Birthday>();
                                result[dayOfMonth] = list;
                            }

                            list.Add(birthday);
                        }
                    }
                }
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Get birthdays for a month from database Error", Err);
                OwnedDialog.ShowMessage("Get birthdays for a month from database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();
            return PersonStatus.BirthdaysForCalendar(result);
        }

        /// <summary>
        /// Groups the month's anniversaries by day of month in the same way as
        /// GetBirthdaysForMonth, using ReadAnniversary for each row and
        /// PersonStatus.AnniversariesForCalendar at the end.
        /// </summary>
        public Dictionary<int, List<Anniversary>> GetAnniversariesForMonth(int month)
        {
            var result = new Dictionary<int, List<Anniversary>>();

            CreateAnniversariesTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return result;

            try
            {
                // The selected columns, including both person ids, are what ReadAnniversary fills
                // from this reader.
                using (var command = new MySqlCommand("SELECT id, husband_person_id, wife_person_id, last_name, first_name_husband, first_name_wife, anniversary_date, include_in_calendar FROM anniversaries WHERE MONTH(anniversary_date) = @month;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@month", month);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Anniversary annivesary = new Anniversary();
                            ReadAnniversary(reader, ref annivesary);

                            int dayOfMonth = annivesary.AnniversaryDate.Day;

                            if (result.TryGetValue(dayOfMonth, out var list) == false)
                            {
                                list = new List<Anniversary>();
                                result[dayOfMonth] = list;
                            }

                            list.Add(annivesary);
                        }
                    }
                }
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Get anniversaries for a month from database Error", Err);
                OwnedDialog.ShowMessage("Get anniversaries for a month from database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();
            return PersonStatus.AnniversariesForCalendar(result);
        }

        /// <summary>
        /// Returns birthdays falling on a given month and day in any year, such as everyone born on
        /// 14 March. The list is filtered by PersonStatus.BirthdaysForCalendar, except when the
        /// connection fails, in which case the empty list is returned.
        /// </summary>
        public List<Birthday> GetBirthdaysByDate(int month, int day)
        {
            List<Birthday> birthdaysList = new List<Birthday>();

            CreateBirthdaysTable();

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return birthdaysList;

            try
            {
                // MONTH and DAY ignore the year and time. A day value that never occurs in the
                // month, such as 31 for month 4, simply returns no rows.
                string query = "SELECT first_name, last_name, birth_date, include_in_calendar, person_id FROM birthdays WHERE MONTH(birth_date) = @month AND DAY(birth_date) = @day;";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@month", month);
                command.Parameters.AddWithValue("@day", day);

                MySqlDataReader reader = command.ExecuteReader();
                
                while (reader.Read())
                {
                    Birthday birthday = new Birthday();

                    if (reader.IsDBNull(0) == false)
                        birthday.FirstName = reader.GetString(0);
                    if (reader.IsDBNull(1) == false)
                        birthday.LastName = reader.GetString(1);
                    if (reader.IsDBNull(2) == false)
                        birthday.BirthDate = reader.GetDateTime(2);
                    if (reader.IsDBNull(3) == false)
                        birthday.IncludeInCalendar = reader.GetBoolean(3);
                    if (reader.FieldCount > 4 && reader.IsDBNull(4) == false)
                        birthday.PersonId = reader.GetInt32(4);

                    birthdaysList.Add(birthday);
                }
                reader.Close();
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Get birthdays by date from database Error", Err);
                OwnedDialog.ShowMessage("Get birthdays by date from database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();
            return PersonStatus.BirthdaysForCalendar(birthdaysList);
        }

        /// <summary>
        /// Returns anniversaries on a given month and day in any year, including both spouses'
        /// person ids when present. The result is filtered by
        /// PersonStatus.AnniversariesForCalendar.
        /// </summary>
        public List<Anniversary> GetAnniversariesByDate(int month, int day)
        {
            List<Anniversary> annivesaryList = new List<Anniversary>();

            CreateAnniversariesTable();            

            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return annivesaryList;

            try
            {
                string query = "SELECT last_name, first_name_husband, first_name_wife, anniversary_date, include_in_calendar, husband_person_id, wife_person_id FROM anniversaries WHERE MONTH(anniversary_date) = @month AND DAY(anniversary_date) = @day;";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@month", month);
                command.Parameters.AddWithValue("@day", day);

                MySqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    Anniversary annivesaryItem = new Anniversary();

                    if (reader.IsDBNull(0) == false)
                        annivesaryItem.LastName = reader.GetString(0);
                    if (reader.IsDBNull(1) == false)
                        annivesaryItem.HusbandFirstName = reader.GetString(1);
                    if (reader.IsDBNull(2) == false)
                        annivesaryItem.WifeFirstName = reader.GetString(2);
                    if (reader.IsDBNull(3) == false)
                        annivesaryItem.AnniversaryDate = reader.GetDateTime(3);
                    if (reader.IsDBNull(4) == false)
                        annivesaryItem.IncludeInCalendar = reader.GetBoolean(4);
                    // The count checks cover the two person-id columns at positions 5 and 6. NULL
                    // ids leave the properties at their defaults.
                    if (reader.FieldCount > 5 && reader.IsDBNull(5) == false)
                        annivesaryItem.HusbandPersonId = reader.GetInt32(5);
                    if (reader.FieldCount > 6 && reader.IsDBNull(6) == false)
                        annivesaryItem.WifePersonId = reader.GetInt32(6);

                    annivesaryList.Add(annivesaryItem);
                }
                reader.Close();
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Get anniversies by date from database Error", Err);
                OwnedDialog.ShowMessage("Get anniversies by date from database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();
            return PersonStatus.AnniversariesForCalendar(annivesaryList);
        }

        /// <summary>
        /// Deletes every birthday row whose names and full stored date all match. The date is
        /// compared at full DATETIME precision, so a date with a different time part deletes
        /// nothing.
        /// </summary>
        public void DeleteBirthday(string lastName, string firstName, DateTime date)
        {
            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return;

            try
            {
                string query = "DELETE FROM birthdays WHERE first_name = @firstName AND last_name = @lastName AND birth_date = @date;";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@firstName", firstName);
                command.Parameters.AddWithValue("@lastName", lastName);
                command.Parameters.AddWithValue("@date", date);
                command.ExecuteNonQuery();

                // The success message appears whenever the statement runs without error, including
                // when it matched no rows.
                PrineZoMain.Instance.PromptForResponse("Database Response", "Birthday deleted successfully.", "Continue", false, "", "" );
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Delete birthday from database Error", Err);
                OwnedDialog.ShowMessage("Delete birthday from database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Deletes every anniversary row for this last name and pair of first names, whatever its
        /// date. The same success message is shown even when no row matched.
        /// </summary>
        public void DeleteAnniversary(string lastName, string husbandFirstName, string wifeFirstName)
        {
            if (ConnectToMySqlDatabase(ConnectionAuthorization) == false)
                return;

            try
            {
                string query = "DELETE FROM anniversaries WHERE last_name = @lastName AND first_name_husband = @husbandFirstName AND first_name_wife = @wifeFirstName;";
                MySqlCommand command = new MySqlCommand(query, MelronorConnection);
                command.Parameters.AddWithValue("@lastName", lastName);
                command.Parameters.AddWithValue("@husbandFirstName", husbandFirstName);
                command.Parameters.AddWithValue("@wifeFirstName", wifeFirstName);
                command.ExecuteNonQuery();

                PrineZoMain.Instance.PromptForResponse("Database Response", "Anniversary deleted successfully.", "Continue", false, "", "" );
            }
            catch (Exception Err)
            {
                SimpleFileLogger.LogError("Delete anniversay from database Error", Err);
                OwnedDialog.ShowMessage("Delete anniversay from database Error: " + Err.Message);
            }

            DisconnectFromMySqlDatabase();
        }

    }
}
