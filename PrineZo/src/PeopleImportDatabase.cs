/*
 * Reads existing people, households, the legacy birthdays and anniversaries tables and earlier
 * import links into a PeopleImportSource, then writes a chosen plan back inside one MySQL
 * transaction. EnsureTables prepares the link and tag tables, and asks the canvass and family
 * databases to prepare theirs, before ReadSource and Apply use their own connection. ReadSource
 * gathers people and families through other database singletons first, then opens a connection and
 * reads the four tables; a missing table reads as empty. Apply filters the plan's rows, builds
 * lookups shared across rows and hands them to a Writer. For each row the Writer skips the row,
 * creates a household with its people, or links to existing people, and it records every resolved
 * cell in people_import_links. On any exception the transaction is rolled back and every counter
 * in the result is reset to zero.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace PrineZo;

/// <summary>
/// Birthday and anniversary import.
/// Apply writes one database transaction, so a failure puts it all back.
/// </summary>
public sealed class PeopleImportDatabase : PrineZoDatabase
{
    /// <summary>
    /// Created lazily on first use of Instance and then reused for the life of the process.
    /// </summary>
    private static PeopleImportDatabase? _instance;

    /// <summary>Remembers how each cell was resolved.</summary>
    public const string CreateLinksSql = @"
            CREATE TABLE IF NOT EXISTS people_import_links (
                link_id INT AUTO_INCREMENT PRIMARY KEY,
                source_table VARCHAR(20) NOT NULL,
                source_id INT NOT NULL,
                source_role VARCHAR(10) NOT NULL,
                person_id INT NULL,
                outcome VARCHAR(20) NOT NULL,
                linked_at DATETIME NOT NULL,
                UNIQUE KEY uq_people_import_source (source_table, source_id, source_role),
                KEY idx_people_import_person (person_id)
            )";

    /// <summary>
    /// The upsert relies on uq_people_import_source. Writing the same table, id and role again
    /// replaces the person, outcome and time rather than adding a row, so each cell keeps only its
    /// latest outcome.
    /// </summary>
    private const string InsertLinkSql = @"
            INSERT INTO people_import_links (source_table, source_id, source_role, person_id, outcome, linked_at)
            VALUES (@table, @id, @role, @person, @outcome, @now)
            ON DUPLICATE KEY UPDATE person_id = VALUES(person_id), outcome = VALUES(outcome), linked_at = VALUES(linked_at)";

    public static PeopleImportDatabase Instance => _instance ??= new PeopleImportDatabase();

    /// <summary>
    /// Other databases prepare their tables first through their own calls. If this class's
    /// connection cannot be opened, the method returns without creating anything and without
    /// reporting it.
    /// </summary>
    public void EnsureTables()
    {
        CanvassDatabase.Instance.EnsureUnconfirmedTable();
        FamilyDatabase.Instance.CreateFamilyAnniversariesTable();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

        try
        {
            // Order matters: person_tag_links has foreign keys into person_tags and people, so
            // person_tags must exist before it.
            string[] defs =
            {
                CreateLinksSql,
                @"
            CREATE TABLE IF NOT EXISTS person_tags (
                tag_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                name VARCHAR(100) NOT NULL,
                UNIQUE KEY uk_person_tag_name (name)
            )",
                @"
            CREATE TABLE IF NOT EXISTS person_tag_links (
                person_id INT NOT NULL,
                tag_id INT NOT NULL,
                PRIMARY KEY (person_id, tag_id),
                FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE,
                FOREIGN KEY (tag_id) REFERENCES person_tags(tag_id) ON DELETE CASCADE
            )"
            };

            foreach (string sql in defs)
            {
                using var command = new MySqlCommand(sql, MelronorConnection);
                // If a statement throws, the remaining definitions are not attempted.
                TryEnsureTable(command);
            }
        }
        catch (Exception ex)
        {
            // The failure is only logged, so ReadSource and Apply carry on regardless.
            SimpleFileLogger.LogWarning("The birthday import tables could not be created.", ex);
        }
        finally
        {
            // Runs on every path, so the caller can open its own connection right after.
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>Reads everything a plan needs in one connection. Null if the database is not reachable.</summary>
    public PeopleImportSource? ReadSource(out string problem)
    {
        // Stays empty on success; it is set only on the two paths that return null.
        problem = string.Empty;
        // EnsureTables connects and disconnects by itself, so it must finish before this method
        // opens its own connection.
        EnsureTables();

        var source = new PeopleImportSource();

        // A null list from either database is read as empty rather than as a failure.
        var families = FamilyDatabase.Instance.TryGetAllFamilies() ?? new List<FamilyDatabase.Family>();
        var names = new Dictionary<int, string>();
        // A repeated FamilyId keeps the last name seen, and a null family name becomes empty.
        foreach (var family in families) names[family.FamilyId] = family.FamilyName ?? string.Empty;

        foreach (var person in PeopleDatabase.Instance.GetAllPeople() ?? new List<PeopleDatabase.Person>())
        {
            // A person whose FamilyId matches no family gets an empty household name.
            string household = names.TryGetValue(person.FamilyId, out var name) ? name : string.Empty;
            source.People.Add(new PeopleImportPerson
            {
                PersonId = person.PersonId,
                FamilyId = person.FamilyId,
                FirstName = person.FirstName ?? string.Empty,
                PreferredName = person.PreferredName ?? string.Empty,
                LastName = person.LastName ?? string.Empty,
                BirthDate = person.BirthDate,
                HouseholdName = household
            });
        }

        // When this fails, the people already gathered are discarded and null is returned with a
        // problem message.
        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            problem = "The database could not be opened.";
            SimpleFileLogger.LogWarning("Birthday import: the database could not be opened to read birthdays and anniversaries.");
            return null;
        }

        try
        {
            // Text yields trimmed text or an empty string, and Date yields null for anything that
            // is not a usable date, so the source rows never hold DBNull.
            ReadRows(
                "SELECT id, first_name, last_name, birth_date FROM birthdays",
                "birthdays",
                reader => source.Birthdays.Add(new BirthdaySourceRow
                {
                    Id = reader.GetInt32(0),
                    FirstName = Text(reader, 1),
                    LastName = Text(reader, 2),
                    BirthDate = Date(reader, 3)
                }));

            ReadRows(
                "SELECT id, last_name, first_name_husband, first_name_wife, anniversary_date FROM anniversaries",
                "anniversaries",
                reader => source.Anniversaries.Add(new AnniversarySourceRow
                {
                    Id = reader.GetInt32(0),
                    LastName = Text(reader, 1),
                    HusbandFirstName = Text(reader, 2),
                    WifeFirstName = Text(reader, 3),
                    AnniversaryDate = Date(reader, 4)
                }));

            ReadRows(
                "SELECT source_table, source_id, source_role, person_id, outcome FROM people_import_links",
                "people_import_links",
                reader => source.Links.Add(new PeopleImportLink
                {
                    SourceTable = Text(reader, 0),
                    SourceId = reader.GetInt32(1),
                    Role = Text(reader, 2),
                    PersonId = reader.IsDBNull(3) ? 0 : reader.GetInt32(3),
                    Outcome = Text(reader, 4)
                }));

            ReadRows(
                "SELECT FamilyId, AnniversaryDate FROM familyanniversaries",
                "familyanniversaries",
                reader => source.FamilyAnniversaries[reader.GetInt32(0)] = Date(reader, 1));

            return source;
        }
        catch (Exception ex)
        {
            // ReadRows swallows only the missing-table error, so any other failure ends the whole
            // read here. Rows already added are discarded along with the source.
            problem = ex.Message;
            SimpleFileLogger.LogWarning("Birthday import: birthdays, anniversaries, or earlier import links could not be read.", ex);
            return null;
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>Writes the plan in one transaction.</summary>
    public PeopleImportApplyResult Apply(PeopleImportPlan plan, PeopleImportSource source)
    {
        var result = new PeopleImportApplyResult();
        // A null plan or source is reported as a problem, and Saved stays false.
        if (plan == null || source == null)
        {
            result.Problem = "Nothing to apply.";
            return result;
        }

        // Done and Later cells are not touched.
        var rows = plan.Rows.Where(row => row.Kind != PeopleImportKind.Done && row.Choice != PeopleImportChoice.Later).ToList();
        // Nothing left to write counts as a successful save. It returns before EnsureTables runs
        // or a connection is opened.
        if (rows.Count == 0)
        {
            result.Saved = true;
            return result;
        }

        // Runs before this method connects, because EnsureTables opens and closes a connection of
        // its own.
        EnsureTables();

        if (!ConnectToMySqlDatabase(ConnectionAuthorization))
        {
            result.Problem = "The database could not be opened.";
            SimpleFileLogger.LogWarning("Birthday import: the database could not be opened for Apply.");
            return result;
        }

        // Existing people, for linking.
        var people = source.People
            .Where(person => person.PersonId > 0)
            .GroupBy(person => person.PersonId)
            .ToDictionary(group => group.Key, group => group.First());
        // Starts as what the database held when this was opened, then gains each anniversary filled
        // as rows go in, so two rows for one family do not both try to create it.
        var anniversaries = new Dictionary<int, DateTime?>(source.FamilyAnniversaries);
        // New people created this run, keyed with PendingKeyFor.
        var pending = new Dictionary<string, int>(StringComparer.Ordinal);
        // The family every written person went in, keyed by the new PersonId.
        var pendingFamilies = new Dictionary<int, int>();
        // People whose birth date has been saved this run, so two rows for one family do not both
        // try to fill the same empty date and count it twice.
        var filledBirthDates = new HashSet<int>();

        // Every command the Writer issues is enlisted in this transaction, so a single Commit or
        // Rollback covers the whole plan.
        using var transaction = MelronorConnection.BeginTransaction();
        try
        {
            // The lookups are passed as shared references, so each person, birth date and
            // anniversary a row adds is seen by every later row in the same run.
            var writer = new Writer(transaction, result, people, anniversaries, pending, pendingFamilies, filledBirthDates);
            // Rows are written in plan order. A later row can link to a person an earlier row
            // created, through that person's pending key.
            foreach (var row in rows) writer.Write(row);

            // Commit is reached only if every row was written without throwing; the counters were
            // raised as each write went in.
            transaction.Commit();
            result.Saved = true;
            SimpleFileLogger.LogInfo(
                $"Birthday import applied: {result.Linked} linked, {result.Created} created, {result.Skipped} skipped, " +
                $"{result.BirthDatesFilled} birth dates and {result.AnniversariesFilled} anniversaries filled, " +
                $"{result.NameSkips.Count} names left out for a blank first or last name.");
        }
        catch (Exception ex)
        {
            try { transaction.Rollback(); }
            catch (Exception rollbackEx) { SimpleFileLogger.LogWarning("Birthday import: the rollback after a failed Apply also failed.", rollbackEx); }

            result.Saved = false;
            result.Problem = ex.Message;
            // Counters are zeroed because nothing they counted survived the rollback. For example,
            // if rows one and two created four people and row three throws, Created goes from 4 to
            // 0.
            result.Created = result.Linked = result.HouseholdsCreated = result.Skipped =
                result.BirthDatesFilled = result.AnniversariesFilled = 0;
            result.NameSkips.Clear();
            SimpleFileLogger.LogWarning("Birthday import: Apply was rolled back. Nothing was saved.", ex);
        }
        finally
        {
            DisconnectFromMySqlDatabase();
        }

        return result;
    }

    // -- reading -------------------------------------------------------------------------------

    private void ReadRows(string sql, string table, Action<MySqlDataReader> add)
    {
        // Only error 1146, a missing table, is caught here; any other exception reaches
        // ReadSource's handler. Rows added before a failure mid-read stay in the source.
        try
        {
            using var command = new MySqlCommand(sql, MelronorConnection);
            using var reader = command.ExecuteReader();
            while (reader.Read()) add(reader);
        }
        catch (MySqlException ex) when (ex.Number == 1146)
        {
            // The table does not exist, so there is nothing to match against.
            SimpleFileLogger.LogWarning($"Birthday import: the {table} table does not exist on this database, so it was read as empty.", ex);
        }
    }

    private static string Text(MySqlDataReader reader, int ordinal)
    {
        // NULL becomes an empty string. Any other value is converted with the invariant culture
        // and trimmed, so a numeric column reads as its digits.
        return reader.IsDBNull(ordinal) ? string.Empty : Convert.ToString(reader.GetValue(ordinal), CultureInfo.InvariantCulture)?.Trim() ?? string.Empty;
    }

    /// <summary>
    /// Returns only the date part, or null for NULL, for a year-1 value, for text that does not
    /// parse, and for any error while reading.
    /// </summary>
    private static DateTime? Date(MySqlDataReader reader, int ordinal)
    {
        try
        {
            if (reader.IsDBNull(ordinal)) return null;
            object value = reader.GetValue(ordinal);
            // A DateTime in year 1, such as DateTime.MinValue, is treated as no date.
            if (value is DateTime dateTime) return dateTime.Year > 1 ? dateTime.Date : null;
            // A DateOnly becomes a DateTime at midnight.
            if (value is DateOnly dateOnly) return dateOnly.ToDateTime(TimeOnly.MinValue);

            string raw = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            // Any other value is parsed as invariant-culture text. For example, "2001-05-17 10:30"
            // yields 2001-05-17 at midnight.
            return DateTime.TryParse(raw, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed) && parsed.Year > 1
                ? parsed.Date
                : null;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Birthday import: a date could not be read and was treated as empty.", ex);
            return null;
        }
    }

    // -- writing -------------------------------------------------------------------------------

    /// <summary>Writes the rows of one Apply inside its transaction.</summary>
    private sealed class Writer
    {
        private readonly MySqlTransaction _transaction;
        private readonly PeopleImportApplyResult _result;
        private readonly Dictionary<int, PeopleImportPerson> _people;
        private readonly Dictionary<int, DateTime?> _anniversaries;
        /// <summary>
        /// Maps PendingKeyFor keys to PersonIds created in this run; Resolve reads it and
        /// InsertPerson fills it.
        /// </summary>
        private readonly Dictionary<string, int> _pending;
        /// <summary>
        /// Maps each PersonId created in this run to its household, for FamilyOf and FillBirthDate.
        /// </summary>
        private readonly Dictionary<int, int> _pendingFamilies;
        private readonly HashSet<int> _filledBirthDates;
        /// <summary>
        /// Taken once when the Writer is built, so every CreatedAt, UpdatedAt, marked_on and
        /// linked_at in one Apply carries the same timestamp.
        /// </summary>
        private readonly DateTime _now = DateTime.Now;

        public Writer(
            MySqlTransaction transaction,
            PeopleImportApplyResult result,
            Dictionary<int, PeopleImportPerson> people,
            Dictionary<int, DateTime?> anniversaries,
            Dictionary<string, int> pending,
            Dictionary<int, int> pendingFamilies,
            HashSet<int> filledBirthDates)
        {
            _transaction = transaction;
            _result = result;
            _people = people;
            _anniversaries = anniversaries;
            _pending = pending;
            _pendingFamilies = pendingFamilies;
            _filledBirthDates = filledBirthDates;
        }

        public void Write(PeopleImportRow row)
        {
            // Leaves out slots already linked, including those Link marked earlier in this run. A
            // row with no open slots writes nothing and is not counted as skipped.
            var open = row.Slots.Where(slot => !slot.AlreadyDone).ToList();
            if (open.Count == 0) return;
            // Set before any branch runs, because InsertPerson reads it to check names and to link
            // each new person to this source row.
            CurrentRow = row;

            switch (row.Choice)
            {
                case PeopleImportChoice.Skip:
                    // Each open slot gets a "skipped" link with no person, but the row as a whole
                    // adds only one to Skipped.
                    foreach (var slot in open) Link(row, slot, 0, "skipped");
                    _result.Skipped++;
                    break;
                case PeopleImportChoice.CreateNew:
                    CreateAll(row, open);
                    break;
                case PeopleImportChoice.Link:
                    LinkAll(row, open);
                    break;
            }
        }

        /// <summary>
        /// Assigned in Write before CreateAll or LinkAll can run, and those two are the only paths
        /// into InsertPerson.
        /// </summary>
        private PeopleImportRow CurrentRow { get; set; } = null!;

        private void CreateAll(PeopleImportRow row, List<PeopleImportSlot> open)
        {
            // Only the exact text "birthdays" counts as a birthday row; any other source table is
            // handled as an anniversary row.
            bool fromBirthdays = row.SourceTable == "birthdays";
            // Filtered before anything is inserted, so no household is created for names that would be refused.
            open = open.Where(slot => NameOk(row, slot)).ToList();
            // Every name was refused, so neither a household nor a person is inserted.
            if (open.Count == 0) return;

            // The household takes the last name of the first slot that passed the name check.
            int family = InsertFamily(open[0].LastName);
            int head = 0;
            foreach (var slot in open)
            {
                // Only birthday rows carry their date onto the new person. These names already
                // passed NameOk, so InsertPerson's second check lets them through.
                int id = InsertPerson(family, slot, fromBirthdays ? row.Date : null, fromBirthdays);
                // The first person inserted, in slot order, becomes head of the household.
                head = head == 0 ? id : head;
            }
            // Skipped when head is 0.
            SetHead(family, head);

            // A birthday row does not say whether a couple is married, so it fills nothing here.
            if (!fromBirthdays) FillAnniversary(family, row.Date);
        }

        private void LinkAll(PeopleImportRow row, List<PeopleImportSlot> open)
        {
            bool fromBirthdays = row.SourceTable == "birthdays";
            int family = 0;
            var extras = new List<PeopleImportSlot>();

            foreach (var slot in open)
            {
                // Gives a planned match or a person created earlier this run, and 0 otherwise.
                int personId = Resolve(slot);
                if (personId <= 0)
                {
                    // Unmatched slots are held back until the household is known.
                    extras.Add(slot);
                    continue;
                }

                Link(row, slot, personId, "linked");
                _result.Linked++;
                // The household comes from the first resolved person; the families of later
                // matches are ignored.
                family = family > 0 ? family : FamilyOf(personId);
                // For a birthday row, each linked person's birth date is filled only if it is
                // still empty.
                if (fromBirthdays) FillBirthDate(personId, row.Date);
            }

            // An anniversary can name the wife before the husband exists. The extras go in as part
            // of the couple's household rather than starting a second household.
            if (extras.Count > 0)
            {
                // With no known household, the extras start a new one through CreateAll, which
                // also fills the anniversary for an anniversary row, so returning here avoids a
                // second fill.
                if (family <= 0)
                {
                    CreateAll(row, extras);
                    return;
                }
                foreach (var slot in extras)
                {
                    // Extras join the existing household without becoming its head. A refused name
                    // inserts nothing, leaves the slot open and adds a name skip.
                    InsertPerson(family, slot, fromBirthdays ? row.Date : null, fromBirthdays);
                }
            }

            if (!fromBirthdays) FillAnniversary(family, row.Date);
        }

        /// <summary>Looks a cell up. Returns 0 when it matches no one.</summary>
        private int Resolve(PeopleImportSlot slot)
        {
            // A match chosen in the plan wins over anything created this run.
            if (slot.PersonId > 0) return slot.PersonId;
            // An empty key is never looked up, so a slot without one counts as unmatched.
            if (slot.PendingKey.Length > 0 && _pending.TryGetValue(slot.PendingKey, out int added)) return added;
            return 0;
        }

        private int FamilyOf(int personId)
        {
            // A new person belongs to the household it was inserted into this run, so its family
            // can be found without a database round trip.
            if (_people.TryGetValue(personId, out var person) && person.FamilyId > 0) return person.FamilyId;
            // Also reached for a known person whose FamilyId is 0; returns 0 when the person is in
            // neither lookup.
            return _pendingFamilies.TryGetValue(personId, out int family) ? family : 0;
        }

        private int InsertFamily(string lastName)
        {
            const string sql = @"
                    INSERT INTO families (
                        FamilyName, IsIncludedInDirectory,
                        IncludeNameInDirectory, IncludeAddressInDirectory, IncludePhoneInDirectory,
                        IncludeEmailInDirectory, IncludePictureInDirectory, CreatedAt
                    ) VALUES (
                        @FamilyName, 0, 0, 0, 0, 0, 0, @CreatedAt
                    )";

            using var command = Command(sql);
            // The household name goes through the same normalisation that InsertPerson applies to
            // people's names.
            command.Parameters.AddWithValue("@FamilyName", PersonIdentity.Normalize(lastName));
            command.Parameters.AddWithValue("@CreatedAt", _now);
            command.ExecuteNonQuery();
            // Raised once the insert has run; a rollback later resets it to zero.
            _result.HouseholdsCreated++;
            // LastInsertedId is the AUTO_INCREMENT key this insert produced on the transaction's
            // connection.
            return (int)command.LastInsertedId;
        }

        /// <summary>
        /// Refuses blank first and last names before the insert, and records each refusal in the result.
        /// </summary>
        private bool NameOk(PeopleImportRow row, PeopleImportSlot slot)
        {
            // Names are normalised before the check, so the rules judge exactly what would be
            // saved.
            string normalizedFirstName = PersonIdentity.Normalize(slot.FirstName);
            string normalizedLastName = PersonIdentity.Normalize(slot.LastName);
            if (PersonNameRules.AllowSave(
                normalizedFirstName,
                normalizedLastName,
                $"Birthday import {row.SourceTable} row {row.SourceId}"))
            {
                return true;
            }

            // Each refusal adds one entry of the form "table id: message", and Apply logs how many
            // there were.
            _result.NameSkips.Add($"{row.SourceTable} {row.SourceId}: {PersonNameRules.Message(normalizedFirstName, normalizedLastName)}");
            return false;
        }

        private int InsertPerson(int familyId, PeopleImportSlot slot, DateTime? birthDate, bool fromBirthdays)
        {
            // A refused name returns 0 with no insert and no link, so the slot stays open.
            if (!NameOk(CurrentRow, slot)) return 0;

            string first = PersonIdentity.Normalize(slot.FirstName);
            string last = PersonIdentity.Normalize(slot.LastName);

            const string sql = @"
                    INSERT INTO people (
                        FamilyId, FirstName, LastName, PreferredName, BirthDate, BirthDateIncludeInCalendar, CreatedAt
                    ) VALUES (
                        @FamilyId, @FirstName, @LastName, @PreferredName, @BirthDate, @BirthDateIncludeInCalendar, @CreatedAt
                    )";

            using (var command = Command(sql))
            {
                command.Parameters.AddWithValue("@FamilyId", familyId);
                command.Parameters.AddWithValue("@FirstName", first);
                command.Parameters.AddWithValue("@LastName", last);
                // The preferred name starts out as the normalised first name.
                command.Parameters.AddWithValue("@PreferredName", first);
                command.Parameters.AddWithValue("@BirthDate", birthDate.HasValue ? birthDate.Value : DBNull.Value);
                command.Parameters.AddWithValue("@BirthDateIncludeInCalendar", true);
                command.Parameters.AddWithValue("@CreatedAt", _now);
                command.ExecuteNonQuery();

                int personId = (int)command.LastInsertedId;
                _result.Created++;

                // Recorded for FamilyOf and FillBirthDate, which would otherwise not know about a
                // person this new.
                _pendingFamilies[personId] = familyId;
                // The key is built from the slot's raw names, not from the normalised ones saved
                // above.
                string pendingKey = PeopleImportPlanner.PendingKeyFor(slot.FirstName, slot.LastName);
                // The first person created under a key keeps it; a later duplicate does not
                // replace the entry.
                if (!_pending.ContainsKey(pendingKey)) _pending[pendingKey] = personId;
                // A person given a birth date at insert is never filled again by FillBirthDate.
                if (birthDate.HasValue) _filledBirthDates.Add(personId);

                Tag(personId, fromBirthdays ? "Imported from birthdays" : "Imported from anniversaries");
                Tag(personId, "Needs contact info");
                MarkUnconfirmed(personId);
                // Linked within the transaction, so a row written then rolled back does not count.
                Link(CurrentRow, slot, personId, "created");

                return personId;
            }
        }

        private void SetHead(int familyId, int personId)
        {
            // Does nothing when either id is 0.
            if (familyId <= 0 || personId <= 0) return;
            using var command = Command("UPDATE families SET HeadOfHouseholdPersonId = @PersonId WHERE FamilyId = @FamilyId");
            command.Parameters.AddWithValue("@PersonId", personId);
            command.Parameters.AddWithValue("@FamilyId", familyId);
            command.ExecuteNonQuery();
        }

        private void FillBirthDate(int personId, DateTime? date)
        {
            // For example, a person in the source with no birth date and a row dated 1990-03-04 is
            // updated once, and BirthDatesFilled becomes 1. A second row for that person stops
            // here.
            if (!date.HasValue || _filledBirthDates.Contains(personId)) return;

            // A person read from the database who already has a birth date keeps it.
            if (_people.TryGetValue(personId, out var person) && person.BirthDate.HasValue) return;
            // A person known neither from the source nor from this run's inserts is not updated.
            if (!_people.ContainsKey(personId) && !_pendingFamilies.ContainsKey(personId)) return;

            using var command = Command("UPDATE people SET BirthDate = @BirthDate, UpdatedAt = @UpdatedAt WHERE PersonId = @PersonId");
            command.Parameters.AddWithValue("@BirthDate", date.Value);
            command.Parameters.AddWithValue("@UpdatedAt", _now);
            command.Parameters.AddWithValue("@PersonId", personId);
            command.ExecuteNonQuery();

            _filledBirthDates.Add(personId);
            _result.BirthDatesFilled++;
        }

        private void FillAnniversary(int familyId, DateTime? date)
        {
            if (familyId <= 0 || !date.HasValue) return;

            // Whether the family has an entry decides between update and insert. An entry holding
            // null means a row exists with an empty date.
            if (_anniversaries.TryGetValue(familyId, out var existing))
            {
                // Only an empty date is filled. One that is there is kept.
                if (existing.HasValue) return;

                const string sql = "UPDATE familyanniversaries SET AnniversaryDate = @AnniversaryDate, IncludeInCalendar = 1, UpdatedAt = @UpdatedAt WHERE FamilyId = @FamilyId";
                using var command = Command(sql);
                command.Parameters.AddWithValue("@AnniversaryDate", date.Value.Date);
                command.Parameters.AddWithValue("@UpdatedAt", _now);
                command.Parameters.AddWithValue("@FamilyId", familyId);
                command.ExecuteNonQuery();
            }
            else
            {
                const string sql = "INSERT INTO familyanniversaries (FamilyId, AnniversaryDate, IncludeInCalendar, CreatedAt) VALUES (@FamilyId, @AnniversaryDate, 1, @CreatedAt)";
                using var command = Command(sql);
                command.Parameters.AddWithValue("@FamilyId", familyId);
                command.Parameters.AddWithValue("@AnniversaryDate", date.Value.Date);
                command.Parameters.AddWithValue("@CreatedAt", _now);
                command.ExecuteNonQuery();
            }

            // Recorded so a later row for the same family finds a date and leaves it alone.
            _anniversaries[familyId] = date.Value.Date;
            _result.AnniversariesFilled++;
        }

        private void Tag(int personId, string name)
        {
            // The unique name key makes a repeat a no-op update, so each tag name exists exactly
            // once and the following SELECT finds one id.
            using (var create = Command("INSERT INTO person_tags (name) VALUES (@name) ON DUPLICATE KEY UPDATE name = name"))
            {
                create.Parameters.AddWithValue("@name", name);
                create.ExecuteNonQuery();
            }

            // INSERT IGNORE makes tagging the same person twice with one tag harmless under the
            // composite primary key.
            using var link = Command("INSERT IGNORE INTO person_tag_links (person_id, tag_id) SELECT @personId, tag_id FROM person_tags WHERE name = @name");
            link.Parameters.AddWithValue("@personId", personId);
            link.Parameters.AddWithValue("@name", name);
            link.ExecuteNonQuery();
        }

        private void MarkUnconfirmed(int personId)
        {
            // INSERT IGNORE leaves an existing mark in place.
            using var command = Command(@"
                    INSERT IGNORE INTO unconfirmed_people (person_id, marked_on, source)
                    VALUES (@id, @now, 'birthday import')");
            command.Parameters.AddWithValue("@id", personId);
            command.Parameters.AddWithValue("@now", _now);
            command.ExecuteNonQuery();
        }

        private void Link(PeopleImportRow row, PeopleImportSlot slot, int personId, string outcome)
        {
            using var command = Command(InsertLinkSql);
            command.Parameters.AddWithValue("@table", row.SourceTable);
            command.Parameters.AddWithValue("@id", row.SourceId);
            command.Parameters.AddWithValue("@role", slot.Role);
            // A person id of 0, as written for a skipped cell, is stored as NULL.
            command.Parameters.AddWithValue("@person", personId > 0 ? personId : DBNull.Value);
            command.Parameters.AddWithValue("@outcome", outcome);
            command.Parameters.AddWithValue("@now", _now);
            command.ExecuteNonQuery();
            // Set only after the insert succeeds, so a failing write leaves the slot open. Write
            // then leaves out marked slots if the row is seen again.
            slot.AlreadyDone = true;
        }

        /// <summary>
        /// Every command runs on the transaction's own connection and is enlisted in it, so Apply's
        /// rollback undoes all of them.
        /// </summary>
        private MySqlCommand Command(string sql) => new MySqlCommand(sql, _transaction.Connection, _transaction);
    }
}
