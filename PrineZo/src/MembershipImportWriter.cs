/*
 * Writes a prepared membership import plan into MySQL tables for families, people, church members,
 * children and anniversaries, and returns counts of what changed. Commit first makes sure the
 * tables exist, then opens one connection and one transaction, runs the optional replace deletion,
 * and walks each household in turn. For each household it adds or updates the family row, then
 * each person, their membership, tags and child record, then the head of household and the
 * anniversary. Every write in that walk shares the one connection and transaction, so an exception
 * anywhere rolls all of it back and yields a Failed result. The private helpers each run one or
 * two parameterized commands and usually report whether a row was written, which feeds the
 * counters.
 */
using MySqlConnector;
using System.Globalization;

namespace PrineZo;

/// <summary>
/// Outcome returned by Commit; a result built by Failed has Ok false, a message in Error, and every
/// count left at zero.
/// </summary>
public sealed class MembershipImportResult
{
    public bool Ok { get; init; }
    public int HouseholdsAdded { get; init; }
    public int HouseholdsUpdated { get; init; }
    public int PeopleAdded { get; init; }
    public int PeopleUpdated { get; init; }
    /// <summary>
    /// Counts both rows marked Skip in the plan and rows dropped because their name could not be
    /// saved.
    /// </summary>
    public int PeopleSkipped { get; init; }
    public int ChildrenAdded { get; init; }
    /// <summary>
    /// Counts ChurchMembers rows written by WriteMembership plus tag writes that carry the
    /// membership flag for a person not already imported as a member.
    /// </summary>
    public int MembershipsWritten { get; init; }
    public int AnniversariesWritten { get; init; }
    /// <summary>
    /// One formatted message per row whose name failed the name rules or was flagged missing; those
    /// rows are also counted in PeopleSkipped.
    /// </summary>
    public IReadOnlyList<string> NameSkips { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Text returned by the replace deletion; Commit treats a non-empty value as the sign that
    /// replace mode ran.
    /// </summary>
    public string ReplacedNote { get; init; } = string.Empty;
    public string Error { get; init; } = string.Empty;

    /// <summary>One friendly result for any stop — no stack trace, no table talk.</summary>
    public static MembershipImportResult Failed(string error) => new()
    {
        Ok = false,
        Error = string.IsNullOrWhiteSpace(error) ? "Import did not finish. Nothing was saved." : error,
    };
}

public static class MembershipImportWriter
{
    /// <summary>
    /// Returns a Failed result, never throws, when the plan is null, no connection string is set,
    /// table setup fails, or any write fails. Table setup runs before the transaction is opened, so
    /// it is not part of the rollback.
    /// </summary>
    public static MembershipImportResult Commit(MembershipImportPlan plan, ImportReplaceRequest? replace = null)
    {
        if (plan is null)
        {
            return MembershipImportResult.Failed("There is nothing to import.");
        }

        string authorization = PrineZoDatabase.ConnectionAuthorization;
        if (string.IsNullOrWhiteSpace(authorization))
        {
            return MembershipImportResult.Failed("LorleVel™ is not connected to a church database.");
        }

        try
        {
            PeopleDatabase.Instance.CreatePeopleTable();
            FamilyDatabase.Instance.CreateFamiliesTable();
            PrineZoDatabase.Instance.CreateAnniversariesTable();
            PrineZoDatabase.Instance.CreateChildrenTable();
            EnsureChurchMembersTable(authorization);
            // Tag tables are only prepared when the plan carries tag choices.
            if (plan.TagChoices.Count > 0)
            {
                ImportTagWriter.EnsureTables(authorization);
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Membership CSV import could not prepare tables", exception);
            return MembershipImportResult.Failed("Import did not finish. Nothing was saved.");
        }

        using MySqlConnection connection = TestRun.OpenConnection(authorization);
        // Declared outside the try so the catch can roll back; it stays null if opening the
        // connection or beginning the transaction throws, and the rollback is then skipped.
        MySqlTransaction? transaction = null;
        try
        {
            connection.Open();
            transaction = connection.BeginTransaction();
            string priorStateNote = string.Empty;
            // The deletion is given the same connection and transaction as the inserts that
            // follow.
            if (replace is not null && replace.Mode == ImportReplaceMode.Replace)
            {
                priorStateNote = ImportReplaceWriter.Delete(connection, transaction, replace);
            }
            int householdsAdded = 0;
            int householdsUpdated = 0;
            int peopleAdded = 0;
            int peopleUpdated = 0;
            int peopleSkipped = 0;
            List<string> nameSkips = new();
            int childrenAdded = 0;
            int membershipRows = 0;
            int anniversaryRows = 0;

            foreach (MembershipHouseholdPlan household in plan.Households)
            {
                // True when at least one person is not marked Skip; the name check further down is
                // not part of this test.
                bool hasNewPeople = household.People.Any(person => person.Skip is false);
                DuplicateChoice householdChoice = HouseholdChoice(household);
                // Zero means no existing family; it stays zero when no family row is created, and
                // that zero is then passed to the person and membership writes.
                int familyId = household.ExistingFamilyId ?? 0;

                // Three outcomes: no existing family and someone to save inserts a family; an
                // existing family with an Overwrite or FillBlanks decision and at least one
                // address or phone value is updated; anything else leaves the family row alone.
                // Example: matched FamilyId 42, one person FillBlanks, City given, so UpdateFamily
                // runs with fillOnly true.
                if (hasNewPeople && familyId <= 0)
                {
                    familyId = InsertFamily(connection, transaction, household);
                    householdsAdded++;
                }
                else if (hasNewPeople && familyId > 0 &&
                    householdChoice is DuplicateChoice.Overwrite or DuplicateChoice.FillBlanks &&
                    HasHouseholdDetail(household))
                {
                    UpdateFamily(connection, transaction, familyId, household,
                        fillOnly: householdChoice == DuplicateChoice.FillBlanks);
                    householdsUpdated++;
                }

                // Id of the first saved person whose Role is Head, used after the loop to fill an
                // empty head of household.
                int? firstSaved = null;
                foreach (MembershipPersonPlan person in household.People)
                {
                    // A row is unusable when the name rules reject it or the plan flags the name
                    // as missing; the row label is passed along with the names.
                    bool nameUnusable = PersonNameRules.AllowSave(
                            person.FirstName, person.LastName,
                            $"Membership CSV import row {person.SpreadsheetRow}") is false
                        || person.MissingName;
                    if (nameUnusable)
                    {
                        nameSkips.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("PersonName_ImportRow"),
                            person.SpreadsheetRow,
                            PersonNameRules.Message(person.FirstName, person.LastName) ?? Strings.Get("PersonName_MissingBoth")));
                    }
                    // In replace mode a skipped row that matched an existing person marked as a
                    // member still has its ChurchMembers row written with Overwrite, using this
                    // household's familyId, which may be 0.
                    if (person.Skip || nameUnusable)
                    {
                        if (priorStateNote.Length > 0 && person.MatchPersonId is int erasedPersonId &&
                            person.IsMember == true)
                        {
                            if (WriteMembership(connection, transaction, erasedPersonId, familyId,
                                    person, DuplicateChoice.Overwrite))
                            {
                                membershipRows++;
                            }
                        }
                        peopleSkipped++;
                        continue;
                    }

                    int savedPersonId;
                    // Any choice other than AddNew on a matched person updates that person; only
                    // FillBlanks keeps existing values.
                    if (person.MatchPersonId is int matchedPersonId && person.Choice != DuplicateChoice.AddNew)
                    {
                        savedPersonId = matchedPersonId;
                        UpdatePerson(connection, transaction, matchedPersonId, person,
                            fillOnly: person.Choice == DuplicateChoice.FillBlanks);
                        peopleUpdated++;
                    }
                    else
                    {
                        // The new person is linked to familyId, which is 0 when no family row
                        // exists.
                        savedPersonId = InsertPerson(connection, transaction, familyId, person);
                        peopleAdded++;
                    }

                    if (person.Role == "Head" && firstSaved is null)
                    {
                        firstSaved = savedPersonId;
                    }
                    // A null IsMember means the sheet gave no membership value, so ChurchMembers
                    // is not touched for this person.
                    if (person.IsMember is not null && WriteMembership(connection, transaction, savedPersonId, familyId, person, person.Choice))
                    {
                        membershipRows++;
                    }
                    // Tags are resolved against the plan's choices; a tag write that carries the
                    // membership flag adds to the membership count only when the person was not
                    // imported as a member.
                    var importTags = ImportTagResolver.Apply(person.Tags, plan.TagChoices, plan.CreateTags);
                    if (ImportTagWriter.Apply(connection, transaction, savedPersonId, familyId, importTags) > 0
                        && importTags.Membership && person.IsMember != true)
                    {
                        membershipRows++;
                    }
                    // Only Role Child rows get a children record, and EnsureChild returns false
                    // when one already exists for the person.
                    if (person.Role == "Child" && EnsureChild(connection, transaction, savedPersonId, person))
                    {
                        childrenAdded++;
                    }
                }

                // Runs only if a Head was saved and a family id exists; SetHeadIfEmpty never
                // replaces a head already set.
                if (firstSaved is int head && familyId > 0)
                {
                    SetHeadIfEmpty(connection, transaction, familyId, head);
                }

                // Written when a date is present, a family exists, and someone was saved or
                // replace mode ran. In replace mode the existing row is always overwritten and
                // skipped people still count when picking the couple.
                if (household.Anniversary is DateTime anniversary && familyId > 0
                    && (hasNewPeople || priorStateNote.Length > 0))
                {
                    DuplicateChoice anniversaryChoice = priorStateNote.Length > 0 ? DuplicateChoice.Overwrite : householdChoice;
                    if (WriteAnniversary(connection, transaction, household, anniversaryChoice,
                            includeSkipped: priorStateNote.Length > 0))
                    {
                        anniversaryRows++;
                    }
                }
            }

            // Committed once, after every household, so the counts returned match what was stored;
            // the replace note is logged only after the commit succeeds.
            transaction.Commit();
            if (priorStateNote.Length > 0)
            {
                SimpleFileLogger.LogInfo(priorStateNote);
            }
            return new MembershipImportResult
            {
                Ok = true,
                HouseholdsAdded = householdsAdded,
                HouseholdsUpdated = householdsUpdated,
                PeopleAdded = peopleAdded,
                PeopleUpdated = peopleUpdated,
                PeopleSkipped = peopleSkipped,
                NameSkips = nameSkips,
                ChildrenAdded = childrenAdded,
                MembershipsWritten = membershipRows,
                AnniversariesWritten = anniversaryRows,
                ReplacedNote = priorStateNote,
            };
        }
        catch (Exception exception)
        {
            // A failing rollback is logged and swallowed so the original error is still logged and
            // a Failed result is returned.
            try
            {
                transaction?.Rollback();
            }
            catch (Exception rollbackException)
            {
                SimpleFileLogger.LogError("Membership CSV import rollback failed", rollbackException);
            }
            SimpleFileLogger.LogError("Membership CSV import failed", exception);
            return MembershipImportResult.Failed("Import did not finish. Nothing was saved.");
        }
    }

    /// <summary>
    /// Uses its own connection, outside the import transaction; IF NOT EXISTS leaves an existing
    /// table unchanged, and error handling is left to TryEnsureTable. PersonId is indexed for the
    /// lookups in WriteMembership.
    /// </summary>
    private static void EnsureChurchMembersTable(string connectionString)
    {
        using MySqlConnection connection = TestRun.OpenConnection(connectionString);
        connection.Open();
        const string sql = """
            CREATE TABLE IF NOT EXISTS `ChurchMembers` (
                `Id` INT AUTO_INCREMENT PRIMARY KEY,
                `PersonId` INT NOT NULL,
                `FamilyId` INT NULL,
                `DateAdded` DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                `DateBecameMember` DATETIME NULL,
                `IsActive` TINYINT(1) NOT NULL DEFAULT 1,
                `Comments` TEXT NULL,
                INDEX `idx_personid` (`PersonId`),
                INDEX `idx_datebecamemember` (`DateBecameMember`)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;
            """;
        using MySqlCommand command = new(sql, connection);
        PrineZoDatabase.TryEnsureTable(command);
    }

    /// <summary>
    /// Only people matched to an existing record count. Example: matched FillBlanks plus matched
    /// Overwrite gives Overwrite; an unmatched person marked Overwrite alone gives Skip.
    /// </summary>
    private static DuplicateChoice HouseholdChoice(MembershipHouseholdPlan household)
    {
        // A household update is one decision: if anyone in it is overwriting,
        // the shared family details follow suit; otherwise fill blanks.
        if (household.People.Any(
                person => person.MatchPersonId.HasValue && person.Choice == DuplicateChoice.Overwrite))
        {
            return DuplicateChoice.Overwrite;
        }
        return household.People.Any(
            person => person.MatchPersonId.HasValue && person.Choice == DuplicateChoice.FillBlanks)
            ? DuplicateChoice.FillBlanks
            : DuplicateChoice.Skip;
    }

    /// <summary>
    /// True when any of the six address or phone fields has non-whitespace text; FamilyName is not
    /// checked. Commit calls UpdateFamily for an existing family only when this is true.
    /// </summary>
    private static bool HasHouseholdDetail(MembershipHouseholdPlan household) =>
        string.IsNullOrWhiteSpace(household.Address) is false
        || string.IsNullOrWhiteSpace(household.ApartmentNumber) is false
        || string.IsNullOrWhiteSpace(household.City) is false
        || string.IsNullOrWhiteSpace(household.State) is false
        || string.IsNullOrWhiteSpace(household.Zip) is false
        || string.IsNullOrWhiteSpace(household.HomePhone) is false;

    /// <summary>
    /// Adds a family with every directory flag 0; blank text fields become NULL through AddText,
    /// and the new AUTO_INCREMENT id is returned as an int.
    /// </summary>
    private static int InsertFamily(MySqlConnection connection, MySqlTransaction transaction, MembershipHouseholdPlan household)
    {
        const string sql = """
            INSERT INTO families (
                FamilyName, Address, ApartmentNumber, City, State, Zip, HomePhone,
                IsIncludedInDirectory, IncludeNameInDirectory, IncludeAddressInDirectory,
                IncludePhoneInDirectory, IncludeEmailInDirectory, IncludePictureInDirectory,
                CreatedAt
            ) VALUES (
                @FamilyName, @Address, @ApartmentNumber, @City, @State, @Zip, @HomePhone,
                0, 0, 0, 0, 0, 0,
                CURRENT_TIMESTAMP
            );
            """;
        using MySqlCommand command = new(sql, connection, transaction);
        command.Parameters.AddWithValue("@FamilyName", household.FamilyName);
        AddText(command, "@Address", household.Address);
        AddText(command, "@ApartmentNumber", household.ApartmentNumber);
        AddText(command, "@City", household.City);
        AddText(command, "@State", household.State);
        AddText(command, "@Zip", household.Zip);
        AddText(command, "@HomePhone", household.HomePhone);
        command.ExecuteNonQuery();
        return (int)command.LastInsertedId;
    }

    private static void UpdateFamily(MySqlConnection connection, MySqlTransaction transaction,
        int familyId, MembershipHouseholdPlan household, bool fillOnly)
    {
        // An empty incoming value never changes a column. With FillOnly 1 a value goes only into
        // NULL or empty columns; with FillOnly 0 it replaces what is stored. Example: stored City
        // Dayton, incoming Akron gives Dayton when filling and Akron when overwriting.
        const string sql = """
            UPDATE families SET
                Address = CASE
                    WHEN @FillOnly = 1 AND @Address <> '' AND (Address IS NULL OR Address = '') THEN @Address
                    WHEN @FillOnly = 0 AND @Address <> '' THEN @Address
                    ELSE Address END,
                ApartmentNumber = CASE
                    WHEN @FillOnly = 1 AND @ApartmentNumber <> '' AND (ApartmentNumber IS NULL OR ApartmentNumber = '') THEN @ApartmentNumber
                    WHEN @FillOnly = 0 AND @ApartmentNumber <> '' THEN @ApartmentNumber
                    ELSE ApartmentNumber END,
                City = CASE
                    WHEN @FillOnly = 1 AND @City <> '' AND (City IS NULL OR City = '') THEN @City
                    WHEN @FillOnly = 0 AND @City <> '' THEN @City
                    ELSE City END,
                State = CASE
                    WHEN @FillOnly = 1 AND @State <> '' AND (State IS NULL OR State = '') THEN @State
                    WHEN @FillOnly = 0 AND @State <> '' THEN @State
                    ELSE State END,
                Zip = CASE
                    WHEN @FillOnly = 1 AND @Zip <> '' AND (Zip IS NULL OR Zip = '') THEN @Zip
                    WHEN @FillOnly = 0 AND @Zip <> '' THEN @Zip
                    ELSE Zip END,
                HomePhone = CASE
                    WHEN @FillOnly = 1 AND @HomePhone <> '' AND (HomePhone IS NULL OR HomePhone = '') THEN @HomePhone
                    WHEN @FillOnly = 0 AND @HomePhone <> '' THEN @HomePhone
                    ELSE HomePhone END,
                UpdatedAt = CURRENT_TIMESTAMP
            WHERE FamilyId = @FamilyId;
            """;
        using MySqlCommand command = new(sql, connection, transaction);
        command.Parameters.AddWithValue("@FamilyId", familyId);
        command.Parameters.AddWithValue("@FillOnly", fillOnly ? 1 : 0);
        // Null plan fields are sent as empty strings so the SQL's <> '' test treats them as
        // absent.
        command.Parameters.AddWithValue("@Address", household.Address ?? string.Empty);
        command.Parameters.AddWithValue("@ApartmentNumber", household.ApartmentNumber ?? string.Empty);
        command.Parameters.AddWithValue("@City", household.City ?? string.Empty);
        command.Parameters.AddWithValue("@State", household.State ?? string.Empty);
        command.Parameters.AddWithValue("@Zip", household.Zip ?? string.Empty);
        command.Parameters.AddWithValue("@HomePhone", household.HomePhone ?? string.Empty);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Adds a person with PreferredName copied from FirstName, birthday shown in the calendar, and
    /// every directory flag 0. FirstName, LastName and Role are sent as given, while optional
    /// fields pass through AddText and are trimmed or become NULL.
    /// </summary>
    private static int InsertPerson(MySqlConnection connection, MySqlTransaction transaction,
        int familyId, MembershipPersonPlan person)
    {
        const string sql = """
            INSERT INTO people (
                FamilyId, FirstName, MiddleName, LastName, PreferredName, Gender, MaritalStatus,
                BirthDate, BirthDateIncludeInCalendar, Email, CellPhone, FamilyRole, Comments,
                ShowPictureInDirectory, ShowEmailInDirectory, ShowPhoneInDirectory, ShowAddressInDirectory,
                CreatedAt
            ) VALUES (
                @FamilyId, @FirstName, @MiddleName, @LastName, @PreferredName, @Gender, @MaritalStatus,
                @BirthDate, 1, @Email, @CellPhone, @FamilyRole, @Comments,
                0, 0, 0, 0,
                CURRENT_TIMESTAMP
            );
            """;
        using MySqlCommand command = new(sql, connection, transaction);
        command.Parameters.AddWithValue("@FamilyId", familyId);
        command.Parameters.AddWithValue("@FirstName", person.FirstName);
        AddText(command, "@MiddleName", person.MiddleName);
        command.Parameters.AddWithValue("@LastName", person.LastName);
        command.Parameters.AddWithValue("@PreferredName", person.FirstName);
        AddText(command, "@Gender", person.Gender);
        AddText(command, "@MaritalStatus", person.MaritalStatus);
        AddDate(command, "@BirthDate", person.BirthDate);
        AddText(command, "@Email", person.Email);
        AddText(command, "@CellPhone", person.CellPhone);
        command.Parameters.AddWithValue("@FamilyRole", person.Role);
        AddText(command, "@Comments", person.Notes);
        command.ExecuteNonQuery();
        return (int)command.LastInsertedId;
    }

    private static void UpdatePerson(MySqlConnection connection, MySqlTransaction transaction,
        int personId, MembershipPersonPlan person, bool fillOnly)
    {
        // Notes are merged here instead of in SQL. Filling keeps existing notes unless they are
        // blank; overwriting takes incoming notes unless they are empty. Example: existing Usher,
        // incoming Choir gives Usher when filling and Choir when overwriting; incoming empty keeps
        // Usher either way.
        string existingNotes = ReadComments(connection, transaction, personId);
        string incomingNotes = (person.Notes ?? string.Empty).Trim();
        string mergedNotes;
        if (fillOnly)
        {
            mergedNotes = string.IsNullOrWhiteSpace(existingNotes) ? incomingNotes : existingNotes;
        }
        else
        {
            mergedNotes = incomingNotes.Length == 0 ? existingNotes : incomingNotes;
        }

        // Text columns use the same rule as UpdateFamily in one WHEN. BirthDate keeps its value
        // when none comes in, or when filling and one is already stored. First and last names are
        // never changed here, and Comments is always set to the merged notes.
        const string sql = """
            UPDATE people SET
                MiddleName = CASE
                    WHEN @MiddleName <> '' AND (MiddleName IS NULL OR MiddleName = '' OR @FillOnly = 0) THEN @MiddleName
                    ELSE MiddleName END,
                Gender = CASE
                    WHEN @Gender <> '' AND (Gender IS NULL OR Gender = '' OR @FillOnly = 0) THEN @Gender
                    ELSE Gender END,
                MaritalStatus = CASE
                    WHEN @MaritalStatus <> '' AND (MaritalStatus IS NULL OR MaritalStatus = '' OR @FillOnly = 0) THEN @MaritalStatus
                    ELSE MaritalStatus END,
                BirthDate = CASE
                    WHEN @BirthDate IS NULL THEN BirthDate
                    WHEN @FillOnly = 1 AND BirthDate IS NOT NULL THEN BirthDate
                    ELSE @BirthDate END,
                Email = CASE
                    WHEN @Email <> '' AND (Email IS NULL OR Email = '' OR @FillOnly = 0) THEN @Email
                    ELSE Email END,
                CellPhone = CASE
                    WHEN @CellPhone <> '' AND (CellPhone IS NULL OR CellPhone = '' OR @FillOnly = 0) THEN @CellPhone
                    ELSE CellPhone END,
                Comments = @Comments,
                UpdatedAt = CURRENT_TIMESTAMP
            WHERE PersonId = @PersonId;
            """;
        using MySqlCommand command = new(sql, connection, transaction);
        command.Parameters.AddWithValue("@PersonId", personId);
        command.Parameters.AddWithValue("@FillOnly", fillOnly ? 1 : 0);
        command.Parameters.AddWithValue("@MiddleName", person.MiddleName ?? string.Empty);
        command.Parameters.AddWithValue("@Gender", person.Gender ?? string.Empty);
        command.Parameters.AddWithValue("@MaritalStatus", person.MaritalStatus ?? string.Empty);
        AddDate(command, "@BirthDate", person.BirthDate);
        command.Parameters.AddWithValue("@Email", person.Email ?? string.Empty);
        command.Parameters.AddWithValue("@CellPhone", person.CellPhone ?? string.Empty);
        command.Parameters.AddWithValue("@Comments", mergedNotes);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Reads inside the import transaction so it sees earlier writes in the same batch; a null
    /// result becomes an empty string.
    /// </summary>
    private static string ReadComments(MySqlConnection connection, MySqlTransaction transaction, int personId)
    {
        const string sql = "SELECT Comments FROM people WHERE PersonId = @PersonId;";
        using MySqlCommand command = new(sql, connection, transaction);
        command.Parameters.AddWithValue("@PersonId", personId);
        return MemberFieldRead.Text(command) ?? string.Empty;
    }

    /// <summary>
    /// Works on the row with the lowest Id for the person. With no row, it inserts only when
    /// IsMember is true. With a row, FillBlanks may only fill a missing DateBecameMember; any other
    /// choice sets IsActive and replaces the date when one is given.
    /// </summary>
    private static bool WriteMembership(MySqlConnection connection, MySqlTransaction transaction,
        int personId, int familyId, MembershipPersonPlan person, DuplicateChoice choice)
    {
        const string selectSql = "SELECT Id FROM ChurchMembers WHERE PersonId = @PersonId ORDER BY Id LIMIT 1;";
        using MySqlCommand select = new(selectSql, connection, transaction);
        select.Parameters.AddWithValue("@PersonId", personId);
        object? existing = select.ExecuteScalar();
        // With no ChurchMembers row and IsMember false or null, nothing is written and false is
        // returned.
        if (existing is null || existing == DBNull.Value)
        {
            if (person.IsMember is not true)
            {
                return false;
            }
            const string insert = """
                INSERT INTO ChurchMembers (PersonId, FamilyId, DateBecameMember, IsActive)
                VALUES (@PersonId, @FamilyId, @DateBecameMember, 1);
                """;
            using MySqlCommand command = new(insert, connection, transaction);
            command.Parameters.AddWithValue("@PersonId", personId);
            // A familyId of 0 means no family row, so FamilyId is stored as NULL.
            command.Parameters.AddWithValue("@FamilyId", familyId > 0 ? familyId : DBNull.Value);
            AddDate(command, "@DateBecameMember", person.MemberSince);
            command.ExecuteNonQuery();
            return true;
        }

        if (choice == DuplicateChoice.FillBlanks)
        {
            // The WHERE repeats the CASE test so the affected-row count is 0 when nothing changes;
            // the method returns false in that case.
            const string fillSql = """
                UPDATE ChurchMembers SET
                    DateBecameMember = CASE WHEN DateBecameMember IS NULL THEN @DateBecameMember ELSE DateBecameMember END
                WHERE Id = @Id AND @DateBecameMember IS NOT NULL AND DateBecameMember IS NULL;
                """;
            using MySqlCommand third = new(fillSql, connection, transaction);
            third.Parameters.AddWithValue("@Id", Convert.ToInt32(existing));
            AddDate(third, "@DateBecameMember", person.MemberSince);
            return third.ExecuteNonQuery() > 0;
        }

        // Example: an existing row, IsMember false, MemberSince null gives IsActive 0 and keeps
        // the stored date; true is returned even if no value changed.
        const string update = """
            UPDATE ChurchMembers SET
                IsActive = @IsActive,
                DateBecameMember = CASE WHEN @DateBecameMember IS NULL THEN DateBecameMember ELSE @DateBecameMember END
            WHERE Id = @Id;
            """;
        using MySqlCommand command2 = new(update, connection, transaction);
        command2.Parameters.AddWithValue("@Id", Convert.ToInt32(existing));
        command2.Parameters.AddWithValue("@IsActive", person.IsMember == true);
        AddDate(command2, "@DateBecameMember", person.MemberSince);
        command2.ExecuteNonQuery();
        return true;
    }

    /// <summary>
    /// Keeps at most one children row per person_id from this import; an existing row is left
    /// unchanged and false is returned. New rows start not checked in or out, and a null gender is
    /// stored as an empty string.
    /// </summary>
    private static bool EnsureChild(MySqlConnection connection, MySqlTransaction transaction,
        int personId, MembershipPersonPlan person)
    {
        const string selectSql = "SELECT id FROM children WHERE person_id = @PersonId LIMIT 1;";
        using MySqlCommand select = new(selectSql, connection, transaction);
        select.Parameters.AddWithValue("@PersonId", personId);
        object? existing = select.ExecuteScalar();
        if (existing is not null && existing != DBNull.Value)
        {
            return false;
        }

        const string insertSql = """
            INSERT INTO children (
                child_first_name, child_last_name, child_birth_date, child_gender,
                checked_in, checked_out, creation_date, person_id
            ) VALUES (
                @First, @Last, @Birth, @Gender, 0, 0, CURRENT_TIMESTAMP, @PersonId
            );
            """;
        using MySqlCommand command = new(insertSql, connection, transaction);
        command.Parameters.AddWithValue("@First", person.FirstName);
        command.Parameters.AddWithValue("@Last", person.LastName);
        AddDate(command, "@Birth", person.BirthDate);
        command.Parameters.AddWithValue("@Gender", person.Gender ?? string.Empty);
        command.Parameters.AddWithValue("@PersonId", personId);
        command.ExecuteNonQuery();
        return true;
    }

    /// <summary>
    /// A head stored as NULL or 0 counts as empty; any other existing head is left in place.
    /// </summary>
    private static void SetHeadIfEmpty(MySqlConnection connection, MySqlTransaction transaction,
        int familyId, int personId)
    {
        const string sql = """
            UPDATE families
            SET HeadOfHouseholdPersonId = @PersonId
            WHERE FamilyId = @FamilyId
              AND (HeadOfHouseholdPersonId IS NULL OR HeadOfHouseholdPersonId = 0);
            """;
        using MySqlCommand command = new(sql, connection, transaction);
        command.Parameters.AddWithValue("@PersonId", personId);
        command.Parameters.AddWithValue("@FamilyId", familyId);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// The head is the first Head, or else the first person who is not a Child; the spouse is the
    /// first Spouse. includeSkipped lets people marked Skip be chosen. Returns false when no head
    /// is found or no date is set.
    /// </summary>
    private static bool WriteAnniversary(MySqlConnection connection, MySqlTransaction transaction,
        MembershipHouseholdPlan household, DuplicateChoice familyChoice, bool includeSkipped = false)
    {
        MembershipPersonPlan? head = household.People.FirstOrDefault(person => person.Role == "Head" && (includeSkipped || person.Skip is false))
            ?? household.People.FirstOrDefault(person => person.Role != "Child" && (includeSkipped || person.Skip is false));
        MembershipPersonPlan? spouse = household.People.FirstOrDefault(person => person.Role == "Spouse" && (includeSkipped || person.Skip is false));
        if (head is null || household.Anniversary is null)
        {
            return false;
        }

        AssignCouple(head, spouse, out string husband, out string wife);
        // Falls back to the household's family name when the head has no last name.
        string last = head.LastName.Length > 0 ? head.LastName : household.FamilyName;

        // An existing anniversary is matched on last name plus both first names, so a change in
        // either name produces a new row.
        const string selectSql = """
            SELECT id FROM anniversaries
            WHERE last_name = @Last AND first_name_husband = @Husband AND first_name_wife = @Wife
            LIMIT 1;
            """;
        using MySqlCommand select = new(selectSql, connection, transaction);
        select.Parameters.AddWithValue("@Last", last);
        select.Parameters.AddWithValue("@Husband", husband);
        select.Parameters.AddWithValue("@Wife", wife);
        object? existing = select.ExecuteScalar();
        // An existing row is updated only for Overwrite; other choices leave it and return false.
        if (existing is not null && existing != DBNull.Value && familyChoice != DuplicateChoice.Overwrite)
        {
            return false;
        }

        if (existing is null || existing == DBNull.Value)
        {
            const string insert = """
                INSERT INTO anniversaries (last_name, first_name_husband, first_name_wife, anniversary_date, include_in_calendar)
                VALUES (@Last, @Husband, @Wife, @Date, 1);
                """;
            using MySqlCommand command = new(insert, connection, transaction);
            command.Parameters.AddWithValue("@Last", last);
            command.Parameters.AddWithValue("@Husband", husband);
            command.Parameters.AddWithValue("@Wife", wife);
            command.Parameters.AddWithValue("@Date", household.Anniversary.Value);
            command.ExecuteNonQuery();
            return true;
        }

        // The update rewrites the date and turns calendar display back on.
        const string update = """
            UPDATE anniversaries
            SET anniversary_date = @Date, include_in_calendar = 1
            WHERE id = @Id;
            """;
        using MySqlCommand command2 = new(update, connection, transaction);
        command2.Parameters.AddWithValue("@Id", Convert.ToInt32(existing));
        command2.Parameters.AddWithValue("@Date", household.Anniversary.Value);
        command2.ExecuteNonQuery();
        return true;
    }

    /// <summary>
    /// Gender is compared with the exact text Female. A lone head goes in the wife slot if Female,
    /// otherwise the husband slot. Example: head Pat Female, spouse Lee Male gives husband Lee,
    /// wife Pat; a non-female head takes the husband slot; two Female partners put the head first.
    /// </summary>
    private static void AssignCouple(MembershipPersonPlan head, MembershipPersonPlan? spouse,
        out string husband, out string wife)
    {
        if (spouse is null)
        {
            if (head.Gender == "Female")
            {
                husband = string.Empty;
                wife = head.FirstName;
            }
            else
            {
                husband = head.FirstName;
                wife = string.Empty;
            }
            return;
        }

        if (head.Gender == "Female" && spouse.Gender != "Female")
        {
            husband = spouse.FirstName;
            wife = head.FirstName;
            return;
        }
        if (head.Gender != "Female")
        {
            husband = head.FirstName;
            wife = spouse.Gender == "Female" ? spouse.FirstName : spouse.FirstName;
            return;
        }
        husband = head.FirstName;
        wife = spouse.FirstName;
    }

    /// <summary>
    /// Null or whitespace becomes NULL; other text is trimmed before it is stored.
    /// </summary>
    private static void AddText(MySqlCommand command, string name, string? value)
    {
        command.Parameters.AddWithValue(name,
            string.IsNullOrWhiteSpace(value) ? DBNull.Value : value.Trim());
    }

    /// <summary>
    /// A missing date is sent as NULL, which the update statements treat as keeping the stored
    /// value.
    /// </summary>
    private static void AddDate(MySqlCommand command, string name, DateTime? value)
    {
        command.Parameters.AddWithValue(name, value.HasValue ? value.Value : DBNull.Value);
    }
}
