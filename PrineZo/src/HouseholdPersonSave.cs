/*
 * Saves one person together with their household in a single MySQL transaction. TrySave first
 * checks the name. For a new person it looks for an existing person with the same name; for a
 * known person it reloads the stored row and copies several fields onto the incoming object. It
 * then opens a dedicated connection, creates or updates the household row, and inserts or updates
 * the person with the resulting household id. Every write goes through the same connection and
 * transaction, and the outcome is returned as a HouseholdPersonSaveResult, either success or a
 * problem message, rather than thrown.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;

namespace PrineZo
{
    public static class HouseholdPersonSave
    {
        /// <summary>
        /// Returns early without touching the database when the name is rejected or a same-name
        /// match is found; a connection is opened only after both checks pass. A PersonId of zero
        /// or less means a new person, and anything above means an update. forceNew bypasses only
        /// the duplicate-name lookup; the name rules still apply.
        /// </summary>
        public static HouseholdPersonSaveResult TrySave(PeopleDatabase.Person person, FamilyDatabase.Family household, bool createHousehold, bool forceNew = false)
        {
            // When the name rules refuse the save, the problem text comes from
            // PersonNameRules.Message, with an empty string if that returns null.
            if (!PersonNameRules.AllowSave(person.FirstName, person.LastName, "HouseholdPersonSave", person.PersonId))
                return new HouseholdPersonSaveResult { Problem = PersonNameRules.Message(person.FirstName, person.LastName) ?? string.Empty };

            if (person.PersonId <= 0)
            {
                if (!forceNew)
                {
                    // Null names are searched as empty strings. Any match at all stops the save
                    // with Duplicate set, which lets a caller tell a name clash apart from other
                    // problems and retry with forceNew.
                    List<PeopleDatabase.Person> matches = PeopleDatabase.Instance.GetPeopleByName(person.FirstName ?? string.Empty, person.LastName ?? string.Empty, "");
                    if (matches.Count > 0)
                        return new HouseholdPersonSaveResult { Duplicate = true, Problem = Strings.Get("PersonMatch_Intro") };
                }
            }
            else
            {
                // The stored row is loaded with its portrait so the portrait can be carried over
                // below.
                PeopleDatabase.Person existing = PeopleDatabase.Instance.GetPersonById(person.PersonId, includePortrait: true);
                // A returned PersonId of zero or less is taken to mean no stored row was found.
                if (existing.PersonId <= 0)
                    return new HouseholdPersonSaveResult { Problem = "The person could not be loaded." };

                // UpdatePerson writes every one of these columns, so copying the stored values
                // here keeps them unchanged whatever the incoming object holds for them.
                person.Portrait = existing.Portrait;
                person.FamilyRole = existing.FamilyRole;
                person.MaritalStatus = existing.MaritalStatus;
                person.BirthDateIncludeInCalendar = existing.BirthDateIncludeInCalendar;
                // Prefix works differently: an incoming prefix wins, and the stored one is used
                // only when the caller left it null.
                if (person.Prefix == null)
                    person.Prefix = existing.Prefix;
            }

            using MySqlConnection? connection = PrineZoDatabase.OpenDedicatedConnection(PrineZoDatabase.ConnectionAuthorization);
            // A null connection ends the save before any transaction starts.
            if (connection == null)
                return new HouseholdPersonSaveResult { Problem = "The household could not be saved." };

            using MySqlTransaction? transaction = connection.BeginTransaction();
            try
            {
                // familyId starts as the caller's household id and is replaced by the new id
                // whenever a household row is inserted.
                int familyId = household.FamilyId;
                // The existence check runs inside the transaction, on the same connection as the
                // writes that follow.
                bool householdRowExists = HouseholdRowExists(connection, transaction, familyId);
                // Three conditions lead to inserting a household: the caller asks for it, the id
                // is zero or less, or no row with that id exists. For example, FamilyId 42 with no
                // families row gives HouseholdMustBeCreated(42, false) = true, so a new row is
                // inserted and familyId takes its generated id.
                if (createHousehold || HouseholdMustBeCreated(familyId, householdRowExists))
                {
                    // TryCreateHousehold has already rolled back on failure, so this return does
                    // not roll back again.
                    if (!TryCreateHousehold(connection, transaction, household, out familyId, out string problem))
                        return new HouseholdPersonSaveResult { Problem = problem };
                }
                else if (!UpdateHouseholdAddress(connection, transaction, household)
                    && !TryCreateHousehold(connection, transaction, household, out familyId, out string updateProblem))
                {
                    // Reached only when the address update reports zero affected rows and the
                    // fallback household insert then fails too. If that insert succeeds instead,
                    // familyId holds the new household's id and the person is attached to it.
                    return new HouseholdPersonSaveResult { Problem = updateProblem };
                }

                // BindPerson reads FamilyId, so it must be set before the person insert or update;
                // this is also how an existing person moves to a newly created household.
                person.FamilyId = familyId;
                int personId = person.PersonId;
                if (personId <= 0)
                {
                    // InsertPerson returns the generated id; zero or less is treated as a failed
                    // insert.
                    personId = InsertPerson(connection, transaction, person);
                    if (personId <= 0)
                    {
                        // Rolling back here also discards the household insert or address update
                        // done earlier in the same transaction.
                        transaction.Rollback();
                        return new HouseholdPersonSaveResult { Problem = "The person could not be saved." };
                    }
                }
                else
                {
                    // A false result means the UPDATE reported no affected rows.
                    if (!UpdatePerson(connection, transaction, person))
                    {
                        transaction.Rollback();
                        return new HouseholdPersonSaveResult { Problem = "The person could not be updated." };
                    }
                }

                // Nothing is written until this commit; every earlier return either rolls back or
                // leaves the transaction to be disposed uncommitted.
                transaction.Commit();
                // EmailPrefill.Forget is called only after a successful commit.
                EmailPrefill.Forget();
                return new HouseholdPersonSaveResult { Saved = true, PersonId = personId, FamilyId = familyId };
            }
            catch (Exception exception)
            {
                // The rollback has its own try so that a rollback failure is logged separately and
                // the caller still gets the generic problem message instead of a second exception.
                try { transaction.Rollback(); } catch (Exception rollbackException) { SimpleFileLogger.LogError("Household and person save could not roll back.", rollbackException); }
                SimpleFileLogger.LogError("Household and person save failed.", exception);
                return new HouseholdPersonSaveResult { Problem = "The changes could not be saved." };
            }
        }

        /// <summary>
        /// Public so the creation rule can be checked on its own. For example, (0, true) and (7,
        /// false) give true, while (7, true) gives false.
        /// </summary>
        public static bool HouseholdMustBeCreated(int familyId, bool rowExists)
        {
            return familyId <= 0 || !rowExists;
        }

        /// <summary>
        /// Ids of zero or less are reported as missing without sending a query.
        /// </summary>
        private static bool HouseholdRowExists(MySqlConnection connection, MySqlTransaction transaction, int familyId)
        {
            if (familyId <= 0)
                return false;

            using MySqlCommand command = new MySqlCommand("SELECT FamilyId FROM families WHERE FamilyId = @FamilyId LIMIT 1;", connection, transaction);
            command.Parameters.AddWithValue("@FamilyId", familyId);
            object? result = command.ExecuteScalar();
            // ExecuteScalar gives null when no row matches; DBNull is checked as well, so either
            // form counts as missing.
            return result != null && result != DBNull.Value;
        }

        /// <summary>
        /// On failure this rolls back the shared transaction itself and returns the localized
        /// problem text, so the caller must not use the transaction afterwards. familyId is the
        /// generated id on success and zero or less otherwise.
        /// </summary>
        private static bool TryCreateHousehold(MySqlConnection connection, MySqlTransaction transaction, FamilyDatabase.Family household, out int familyId, out string problem)
        {
            familyId = InsertHousehold(connection, transaction, household);
            if (familyId > 0)
            {
                problem = string.Empty;
                return true;
            }

            transaction.Rollback();
            problem = Strings.Get("Household_SaveCreateFailed");
            return false;
        }

        private static int InsertHousehold(MySqlConnection connection, MySqlTransaction transaction, FamilyDatabase.Family household)
        {
            // New households start with every directory flag at 0 and no head of household; only
            // the name and the address fields come from the caller.
            using (MySqlCommand command = new MySqlCommand(@"
                INSERT INTO families (
                    FamilyName, Address, ApartmentNumber, City, State, Zip, Country, HomePhone,
                    IsIncludedInDirectory, IncludeNameInDirectory, IncludeAddressInDirectory,
                    IncludePhoneInDirectory, IncludeEmailInDirectory, IncludePictureInDirectory,
                    HeadOfHouseholdPersonId, CreatedAt
                ) VALUES (
                    @FamilyName, @Address, @ApartmentNumber, @City, @State, @Zip, @Country, @HomePhone,
                    0, 0, 0, 0, 0, 0, NULL, CURRENT_TIMESTAMP
                );", connection, transaction))
            {
                command.Parameters.AddWithValue("@FamilyName", household.FamilyName ?? string.Empty);
                BindAddress(command, household);
                command.ExecuteNonQuery();
                // LastInsertedId is the auto-increment id MySQL generated for this insert,
                // narrowed to int.
                return (int)command.LastInsertedId;
            }
        }

        /// <summary>
        /// Only the address and home phone columns are updated; the family name and directory flags
        /// keep their stored values.
        /// </summary>
        private static bool UpdateHouseholdAddress(MySqlConnection connection, MySqlTransaction transaction, FamilyDatabase.Family household)
        {
            // Without a positive id there is no row to update, so false is returned and TrySave
            // falls back to inserting a household.
            if (household.FamilyId <= 0)
                return false;

            using MySqlCommand command = new MySqlCommand(@"
                UPDATE families SET
                    Address = @Address,
                    ApartmentNumber = @ApartmentNumber,
                    City = @City,
                    State = @State,
                    Zip = @Zip,
                    Country = @Country,
                    HomePhone = @HomePhone,
                    UpdatedAt = CURRENT_TIMESTAMP
                WHERE FamilyId = @FamilyId;", connection, transaction);
            command.Parameters.AddWithValue("@FamilyId", household.FamilyId);
            BindAddress(command, household);
            // The result is true only when at least one row was reported as affected.
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Null address fields are written as empty strings, not NULL; the household insert and the
        /// address update share these parameter names.
        /// </summary>
        private static void BindAddress(MySqlCommand command, FamilyDatabase.Family household)
        {
            command.Parameters.AddWithValue("@Address", household.Address ?? string.Empty);
            command.Parameters.AddWithValue("@ApartmentNumber", household.ApartmentNumber ?? string.Empty);
            command.Parameters.AddWithValue("@City", household.City ?? string.Empty);
            command.Parameters.AddWithValue("@State", household.State ?? string.Empty);
            command.Parameters.AddWithValue("@Zip", household.Zip ?? string.Empty);
            command.Parameters.AddWithValue("@Country", household.Country ?? string.Empty);
            command.Parameters.AddWithValue("@HomePhone", household.HomePhone ?? string.Empty);
        }

        /// <summary>
        /// New people get all four directory visibility flags set to 0.
        /// </summary>
        private static int InsertPerson(MySqlConnection connection, MySqlTransaction transaction, PeopleDatabase.Person person)
        {
            using (MySqlCommand command = new MySqlCommand(@"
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
                );", connection, transaction))
            {
                BindPerson(command, person);
                command.ExecuteNonQuery();
                return (int)command.LastInsertedId;
            }
        }

        /// <summary>
        /// The directory visibility flags and CreatedAt are not in this SET list, so an update
        /// leaves them as stored.
        /// </summary>
        private static bool UpdatePerson(MySqlConnection connection, MySqlTransaction transaction, PeopleDatabase.Person person)
        {
            using (MySqlCommand command = new MySqlCommand(@"
                UPDATE people SET
                    FamilyId = @FamilyId,
                    Prefix = @Prefix,
                    FirstName = @FirstName,
                    MiddleName = @MiddleName,
                    LastName = @LastName,
                    Suffix = @Suffix,
                    PreferredName = @PreferredName,
                    Gender = @Gender,
                    BirthDate = @BirthDate,
                    Email = @Email,
                    CellPhone = @CellPhone,
                    Portrait = @Portrait,
                    FamilyRole = @FamilyRole,
                    MaritalStatus = @MaritalStatus,
                    BirthDateIncludeInCalendar = @BirthDateIncludeInCalendar,
                    Comments = @Comments,
                    UpdatedAt = CURRENT_TIMESTAMP
                WHERE PersonId = @PersonId;", connection, transaction))
            {
                // @PersonId appears only in the WHERE clause; BindPerson supplies every other
                // parameter.
                command.Parameters.AddWithValue("@PersonId", person.PersonId);
                BindPerson(command, person);
                return command.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// FirstName and LastName fall back to empty strings, while the other nullable fields,
        /// BirthDate included, are written as NULL when missing. The (object) casts let the ??
        /// operator mix each field's own type with DBNull.
        /// </summary>
        private static void BindPerson(MySqlCommand command, PeopleDatabase.Person person)
        {
            command.Parameters.AddWithValue("@FamilyId", person.FamilyId);
            command.Parameters.AddWithValue("@Prefix", person.Prefix ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@FirstName", person.FirstName ?? string.Empty);
            command.Parameters.AddWithValue("@MiddleName", person.MiddleName ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@LastName", person.LastName ?? string.Empty);
            command.Parameters.AddWithValue("@Suffix", person.Suffix ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@PreferredName", person.PreferredName ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@Gender", person.Gender ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@MaritalStatus", person.MaritalStatus ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@BirthDate", person.BirthDate.HasValue ? person.BirthDate.Value : DBNull.Value);
            command.Parameters.AddWithValue("@BirthDateIncludeInCalendar", person.BirthDateIncludeInCalendar);
            command.Parameters.AddWithValue("@Email", person.Email ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@CellPhone", person.CellPhone ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@Portrait", person.Portrait ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@FamilyRole", person.FamilyRole ?? (object)DBNull.Value);
            command.Parameters.AddWithValue("@Comments", person.Comments ?? (object)DBNull.Value);
        }
    }
}
