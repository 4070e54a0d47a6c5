/*
 * Commits a prepared import plan to a MySQL database inside one transaction. Each planned
 * spreadsheet row becomes inserts or updates for gifts, children and their pickup guardians, class
 * enrollments and teachers, serving assignments, attendance or calendar events. Commit checks the
 * plan and the connection string, creates the tables the plan's kind needs, and runs an optional
 * replace deletion. It then sends every row not planned as a skip to the one writer chosen by the
 * plan's kind, and tallies added, updated and skipped rows. Each writer looks for an existing
 * record and follows the row's duplicate choice: add new, fill only blank columns, or overwrite.
 * Shared lookups return 0 for not found, and an exception during the row loop rolls the whole
 * import back.
 */
using System;
using System.Globalization;
using MySqlConnector;

namespace PrineZo
{
    // Writes a committed import to the church's database. All rows go through one transaction,
    // and each kind of row is matched and written by its own method below.
    public static class GeneralImportWriter
    {
        /// <summary>
        /// Returns a result object rather than throwing for the cases handled here. A failed result
        /// comes back for a null, kindless or sermons plan, a missing connection string, a table
        /// preparation error, or any error while writing rows. Otherwise it carries the counts. The
        /// replace request is optional, and only its Replace mode deletes anything; that deletion
        /// runs on the same transaction as the row writes, so a later failure undoes it as well.
        /// </summary>
        public static GeneralImportResult Commit(ImportPlan plan, ImportReplaceRequest replace = null)
        {
            // Sermons plans are turned away here along with empty ones, before any table or
            // connection is touched.
            if (plan == null || plan.Kind == ImportKind.None || plan.Kind == ImportKind.Sermons)
            {
                return GeneralImportResult.Failed("There is nothing to import.");
            }

            // The stored connection string is read once. It is reused for preparing the tag tables
            // and for opening the import connection.
            var authorization = PrineZoDatabase.ConnectionAuthorization;
            if (string.IsNullOrWhiteSpace(authorization))
            {
                return GeneralImportResult.Failed("LorleVel™ is not connected to a church database.");
            }

            // Every table this needs is created before the first write starts, through each
            // kind's own schema method.
            try
            {
                Prepare(plan.Kind);
                // The tag tables are prepared only when the plan carries at least one tag choice.
                if (plan.TagChoices.Count > 0)
                {
                    ImportTagWriter.EnsureTables(authorization);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Import could not prepare tables", ex);
                return GeneralImportResult.Failed("Import did not finish. Nothing was saved.");
            }

            // The connection object is created here but opened inside the inner try, so a failure
            // to open is caught and reported like any row failure. The outer finally disposes the
            // connection whether the import succeeded or not.
            var connection = TestRun.OpenConnection(authorization);
            try
            {
            // Declared outside the inner try so that the catch can roll it back. It stays null if
            // Open or BeginTransaction throws, which the null-conditional rollback below allows
            // for.
            MySqlTransaction transaction = null;
            try
            {
                connection.Open();
                transaction = connection.BeginTransaction();
                // Stays empty unless a replace deletion ran. A non-empty note is logged only after
                // the commit succeeds, and it is returned in the result.
                string replaceNote = string.Empty;
                if (replace != null && replace.Mode == ImportReplaceMode.Replace)
                {
                    // The deletion uses the same connection and transaction as the row writes and
                    // runs before the first row, so rows written next are not removed by it.
                    replaceNote = ImportReplaceWriter.Delete(connection, transaction, replace);
                }

                // added and updated are split by Count from the row's planned action. skipped
                // covers both rows planned as Skip and rows a writer declined. fundsAdded and
                // classesAdded are passed by reference to the writers that can create funds or
                // classes.
                int added = 0;
                int updated = 0;
                int skipped = 0;
                int fundsAdded = 0;
                int classesAdded = 0;
                foreach (var row in plan.Rows)
                {
                    // The action is compared as an exact, case-sensitive string. Rows planned as
                    // Skip never reach a writer and are not tagged.
                    if (row.Action == "Skip")
                    {
                        // A skipped serving row that names a team still makes sure that team
                        // exists as a role.
                        if (plan.Kind == ImportKind.Serving && Text(row, "Team").Length > 0 &&
                            !row.MissingRequired)
                        {
                            // A row flagged as missing a required value adds no role. EnsureRole
                            // itself returns 0 and inserts nothing when the team name trims to
                            // empty.
                            EnsureRole(connection, transaction, Text(row, "Team"));
                        }
                        skipped++;
                        continue;
                    }

                    // Set only when the chosen writer reports success. It gates tag application
                    // below.
                    var written = false;
                    // Each writer returns true when the row counts as written and false when it
                    // declined the row, for example for an unparseable gift date or amount, or for
                    // a duplicate the row did not choose to merge. A false adds to skipped instead
                    // of added or updated.
                    switch (plan.Kind)
                    {
                        case ImportKind.Giving:
                            if (WriteGift(connection, transaction, plan, row, ref fundsAdded)) { Count(row, ref added, ref updated); written = true; }
                            else { skipped++; }
                            break;
                        case ImportKind.Children:
                            if (WriteChild(connection, transaction, plan, row)) { Count(row, ref added, ref updated); written = true; }
                            else { skipped++; }
                            break;
                        case ImportKind.Groups:
                            if (WriteGroup(connection, transaction, plan, row, ref classesAdded)) { Count(row, ref added, ref updated); written = true; }
                            else { skipped++; }
                            break;
                        case ImportKind.Serving:
                            if (WriteServing(connection, transaction, plan, row)) { Count(row, ref added, ref updated); written = true; }
                            else { skipped++; }
                            break;
                        case ImportKind.Attendance:
                            if (WriteAttendance(connection, transaction, plan, row, ref classesAdded)) { Count(row, ref added, ref updated); written = true; }
                            else { skipped++; }
                            break;
                        case ImportKind.Calendar:
                            if (WriteEvent(connection, transaction, plan, row)) { Count(row, ref added, ref updated); written = true; }
                            else { skipped++; }
                            break;
                    }

                    // Tags are applied only to rows that were written and have a matched person.
                    // The resolver combines the row's tags, the plan's tag choices and the
                    // create-tags flag into one effect, and the writer applies it to that person
                    // inside the same transaction.
                    if (written && row.MatchPersonId is int tagPersonId)
                    {
                        var tagEffect = ImportTagResolver.Apply(row.Tags, plan.TagChoices, plan.CreateTags);
                        ImportTagWriter.Apply(connection, transaction, tagPersonId, 0, tagEffect);
                    }
                }

                // The commit runs only after every row has been processed. The replace note is
                // logged after it, so a deletion that was rolled back is never logged.
                transaction.Commit();
                if (replaceNote.Length > 0)
                {
                    SimpleFileLogger.LogInfo(replaceNote);
                }

                return new GeneralImportResult
                {
                    Ok = true,
                    Added = added,
                    Updated = updated,
                    Skipped = skipped,
                    FundsAdded = fundsAdded,
                    ClassesAdded = classesAdded,
                    ReplacedNote = replaceNote
                };
            }
            catch (Exception ex)
            {
                // Rollback is attempted only when a transaction was started. If the rollback
                // itself fails, that failure is logged separately, and the original error is still
                // logged and reported.
                try { transaction?.Rollback(); }
                catch (Exception rollbackEx) { SimpleFileLogger.LogError("Import rollback failed", rollbackEx); }
                SimpleFileLogger.LogError("Import failed", ex);
                return GeneralImportResult.Failed("Import did not finish. Nothing was saved.");
            }
            }
            finally
            {
                connection?.Dispose();
            }
        }

        /// <summary>
        /// Creates the tables each kind writes to, through the owning database classes rather than
        /// the import connection. These calls run before the import transaction begins and are not
        /// part of it. Kinds without a case here prepare nothing.
        /// </summary>
        private static void Prepare(ImportKind kind)
        {
            switch (kind)
            {
                case ImportKind.Giving:
                    OfferingDatabase.Instance.EnsureSchema();
                    break;
                case ImportKind.Children:
                    PeopleDatabase.Instance.CreatePeopleTable();
                    PrineZoDatabase.Instance.CreateChildrenTable();
                    PrineZoDatabase.Instance.CreateAuthorizedPickupTable();
                    PrineZoDatabase.Instance.CreateSundaySchoolClassesTable();
                    break;
                case ImportKind.Groups:
                    PeopleDatabase.Instance.CreatePeopleTable();
                    PrineZoDatabase.Instance.CreateSundaySchoolClassesTable();
                    new SundaySchoolTeachersDatabase().CreateSundaySchoolTeachersTable();
                    break;
                case ImportKind.Serving:
                    ServingDatabase.Instance.CreateServingTables();
                    break;
                case ImportKind.Attendance:
                    PeopleDatabase.Instance.CreatePeopleTable();
                    PrineZoDatabase.Instance.CreateSundaySchoolClassesTable();
                    new VisitorAttendanceDatabase().CreateVisitorAttendanceTable();
                    PrineZoDatabase.Instance.EnsureWorshipAttendanceTables();
                    WorshipHeadcountDatabase.Instance.CreateTable();
                    break;
                case ImportKind.Calendar:
                    EventsDatabase.Instance.CreateChurchEventsTable();
                    break;
            }
        }

        /// <summary>
        /// FillBlanks, Overwrite and Update count as updates, and any other action on an accepted
        /// row counts as added. The split follows the planned action string, not whether the writer
        /// actually inserted or updated a record.
        /// </summary>
        private static void Count(ImportRowPlan row, ref int added, ref int updated)
        {
            if (row.Action == "FillBlanks" || row.Action == "Overwrite" || row.Action == "Update")
            {
                updated++;
            }
            else
            {
                added++;
            }
        }

        /// <summary>
        /// Records a declined duplicate in two places. The note goes on the row's own warnings,
        /// guarded so a repeated call adds the text once, and it goes as a problem on the plan with
        /// the spreadsheet row number and name. Plan problems are not deduplicated, so each call
        /// adds one entry.
        /// </summary>
        private static void NoteSecondRow(ImportPlan plan, ImportRowPlan row)
        {
            const string note = "A second row was not added. This person is already on that record.";
            if (!row.Warnings.Contains(note)) { row.Warnings.Add(note); }
            plan.Problems.Add(new MembershipProblem
            {
                SpreadsheetRow = row.SpreadsheetRow,
                Name = row.Name,
                Issue = note,
                Result = "Skipped duplicate"
            });
        }

        // A duplicate key on an insert skips only that row; any other failure propagates.
        private static bool ExecuteInsert(MySqlCommand command, ImportPlan plan, ImportRowPlan row)
        {
            // 1062 is MySQL's duplicate-entry error. That one statement fails, the row is noted
            // and false is returned, so Commit counts the row as skipped and carries on with the
            // same transaction. Any other error reaches Commit's catch and rolls everything back.
            try
            {
                command.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex) when (ex.Number == 1062)
            {
                NoteSecondRow(plan, row);
                return false;
            }
        }

        // ---- Giving ----------------------------------------------------------------------

        private static bool WriteGift(MySqlConnection connection, MySqlTransaction transaction,
            ImportPlan plan, ImportRowPlan row, ref int fundsAdded)
        {
            var fundName = Text(row, "Fund");
            // A row whose gift date or amount does not parse is declined before any fund, batch or
            // gift is looked up or written.
            if (!ImportDates.TryParse(Text(row, "GiftDate"), out var gift))
            {
                return false;
            }

            if (!ImportPlan.TryParseAmount(Text(row, "Amount"), out var amount))
            {
                return false;
            }

            // FindFund matches the name exactly after trimming and cutting it to 100 characters.
            // When no fund matches, the gift is declined unless the plan allows creating funds. A
            // fund that is created is counted once, and later rows naming it find it.
            var fundId = FindFund(connection, transaction, fundName);
            if (fundId <= 0)
            {
                if (!plan.CreateMissingFunds)
                {
                    return false;
                }

                fundId = InsertFund(connection, transaction, fundName);
                if (fundId <= 0)
                {
                    return false;
                }

                fundsAdded++;
            }

            // A giving batch is one day: the sheet does not carry batches, so its gifts are
            // grouped by date.
            var batchId = FindBatch(connection, transaction, gift.Date);
            // The batch lookup compares OfferingDate with the gift's midnight date and takes the
            // first match. A missing batch is created with the note Imported, and later gifts on
            // that day then join it.
            if (batchId <= 0)
            {
                batchId = InsertBatch(connection, transaction, gift.Date);
            }

            // Method is kept exactly as written on the sheet. Only the exact value LooseCash
            // clears the person, giver name and check number.
            var method = Text(row, "Method");
            var loose = method == "LooseCash";
            // A loose-cash gift is written with no person, giver name or check number.
            int? personId = loose ? null : row.MatchPersonId;
            var giver = loose ? string.Empty : (Text(row, "FirstName") + " " + Text(row, "LastName")).Trim();
            var check = loose ? string.Empty : Text(row, "CheckNumber");

            // The giver part of the fingerprint is the matched person id when there is one,
            // otherwise the match key of the giver's name. For example, a gift matched to person
            // 42 uses "42" however the sheet spells the name.
            var who = personId?.ToString(CultureInfo.InvariantCulture) ?? MembershipText.MatchKey(giver);
            // FindGift looks for an existing gift carrying exactly this value. That lookup is how
            // a gift imported earlier with the same date, amount, giver, fund, check number and
            // method is recognized on a later import.
            var fingerprint = ImportPlan.GivingFingerprint(gift.Date, amount, who, fundName, check, method);
            // A row added as new gets a fingerprint of its own, so it is not folded into a gift
            // already there.
            if (row.Choice == DuplicateChoice.AddNew)
            {
                fingerprint = ImportPlan.NewGivingFingerprint(fingerprint, row.SpreadsheetRow);
            }

            var giftId = FindGift(connection, transaction, fingerprint);
            // fillOnly and alreadyThere are kept for the allocation step. That step leaves an
            // existing allocation alone only when both are true.
            var fillOnly = row.Choice == DuplicateChoice.FillBlanks;
            var alreadyThere = giftId > 0;
            // A gift that is already there is merged only under FillBlanks or Overwrite. Under any
            // other choice it is reported as a second row, and the row is skipped.
            if (giftId > 0 && row.Choice != DuplicateChoice.FillBlanks && row.Choice != DuplicateChoice.Overwrite)
            {
                NoteSecondRow(plan, row);
                return false;
            }

            // FillBlanks writes only into columns that are null, zero or empty, and it never
            // changes amount or method. Overwrite always replaces amount and method. It takes
            // person, giver, check and notes only where the sheet supplies a value, so a blank
            // cell never erases stored data.
            if (giftId > 0)
            {
                // The chosen behavior decides what the existing gift takes.
                using var update = new MySqlCommand(fillOnly
                        ? """
                            UPDATE offering_gifts
                            SET PersonId = CASE WHEN PersonId IS NULL OR PersonId = 0 THEN @personId ELSE PersonId END,
                                GiverName = CASE WHEN (GiverName IS NULL OR GiverName = '') AND @giver <> '' THEN @giver ELSE GiverName END,
                                CheckNumber = CASE WHEN (CheckNumber IS NULL OR CheckNumber = '') AND @check <> '' THEN @check ELSE CheckNumber END,
                                Notes = CASE WHEN (Notes IS NULL OR Notes = '') AND @notes <> '' THEN @notes ELSE Notes END
                            WHERE GiftId = @id
                            """
                        : """
                            UPDATE offering_gifts
                            SET PersonId = COALESCE(@personId, PersonId),
                                GiverName = CASE WHEN @giver <> '' THEN @giver ELSE GiverName END,
                                Amount = @amount,
                                GiftType = @method,
                                CheckNumber = CASE WHEN @check <> '' THEN @check ELSE CheckNumber END,
                                Notes = CASE WHEN @notes <> '' THEN @notes ELSE Notes END
                            WHERE GiftId = @id
                            """,
                    connection, transaction);
                // An unmatched or loose-cash giver is sent as SQL NULL. In the Overwrite
                // statement, COALESCE then keeps the stored person.
                update.Parameters.AddWithValue("@personId", (object?)personId ?? DBNull.Value);
                update.Parameters.AddWithValue("@giver", (object?)giver ?? string.Empty);
                update.Parameters.Add("@amount", MySqlDbType.Decimal).Value = amount;
                update.Parameters.AddWithValue("@method", method);
                update.Parameters.AddWithValue("@check", (object?)check ?? string.Empty);
                // Notes are trimmed and cut to 500 characters, the same limit the insert uses.
                update.Parameters.AddWithValue("@notes", Trim(Text(row, "Notes"), 500));
                update.Parameters.AddWithValue("@id", giftId);
                update.ExecuteNonQuery();
            }
            else
            {
                // A new gift joins the day's batch and stores its fingerprint, so a later import
                // can find it. Empty giver, check and notes are stored as NULL rather than as
                // empty strings.
                using var insert = new MySqlCommand("""
                    INSERT INTO offering_gifts
                        (BatchId, GiftType, PersonId, GiverName, Amount, CheckNumber, Notes, ImportFingerprint)
                    VALUES
                        (@batchId, @method, @personId, @giver, @amount, @check, @notes, @fingerprint)
                    """, connection, transaction);
                insert.Parameters.AddWithValue("@batchId", batchId);
                insert.Parameters.AddWithValue("@method", method);
                insert.Parameters.AddWithValue("@personId", (object?)personId ?? DBNull.Value);
                insert.Parameters.AddWithValue("@giver", giver.Length == 0 ? (object)DBNull.Value : giver);
                insert.Parameters.Add("@amount", MySqlDbType.Decimal).Value = amount;
                insert.Parameters.AddWithValue("@check", check.Length == 0 ? (object)DBNull.Value : check);
                insert.Parameters.AddWithValue("@notes", Trim(Text(row, "Notes"), 500).Length == 0
                    ? (object)DBNull.Value : Trim(Text(row, "Notes"), 500));
                insert.Parameters.AddWithValue("@fingerprint", fingerprint);
                insert.ExecuteNonQuery();
                // The new gift id is needed for the allocation written right after.
                giftId = (int)insert.LastInsertedId;
            }

            // The existing allocation is kept only when FillBlanks found an existing gift. A new
            // gift, or an Overwrite of an existing one, writes the full amount to the row's fund.
            WriteAllocation(connection, transaction, giftId, fundId, amount, fillOnly && alreadyThere);
            return true;
        }

        private static void WriteAllocation(MySqlConnection connection, MySqlTransaction transaction, int giftId,
            int fundId, decimal amount, bool fillOnly)
        {
            // Each gift is written with exactly one allocation, so the one that exists is the one
            // the sheet's fund belongs to.
            var existing = ScalarInt(connection, transaction,
                "SELECT AllocationId FROM offering_gift_allocations WHERE GiftId = @id ORDER BY AllocationId LIMIT 1",
                command => command.Parameters.AddWithValue("@id", giftId));
            // Under Overwrite, the allocation that exists is repointed to the sheet's fund and
            // amount. For example, a 50.00 gift moved to another fund ends with one allocation of
            // 50.00 on the new fund.
            if (existing > 0)
            {
                if (fillOnly)
                {
                    return;
                }

                using var update = new MySqlCommand(
                    "UPDATE offering_gift_allocations SET FundId = @fundId, Amount = @amount WHERE AllocationId = @id",
                    connection, transaction);
                update.Parameters.AddWithValue("@fundId", fundId);
                update.Parameters.Add("@amount", MySqlDbType.Decimal).Value = amount;
                update.Parameters.AddWithValue("@id", existing);
                update.ExecuteNonQuery();
            }
            else
            {
                // A gift with no allocation yet gets one line carrying its whole amount, at sort
                // position 1.
                using var insert = new MySqlCommand("""
                    INSERT INTO offering_gift_allocations (GiftId, FundId, Amount, SortOrder)
                    VALUES (@giftId, @fundId, @amount, 1)
                    """, connection, transaction);
                insert.Parameters.AddWithValue("@giftId", giftId);
                insert.Parameters.AddWithValue("@fundId", fundId);
                insert.Parameters.Add("@amount", MySqlDbType.Decimal).Value = amount;
                insert.ExecuteNonQuery();
            }
        }

        // ---- Children --------------------------------------------------------------------

        private static bool WriteChild(MySqlConnection connection, MySqlTransaction transaction,
            ImportPlan plan, ImportRowPlan row)
        {
            if (!row.MatchPersonId.HasValue)
            {
                // A child record is written only for a matched person.
                return false;
            }

            var personId = row.MatchPersonId.Value;

            int? classId = null;
            // A class is linked only when ClassLinked is exactly "1" and the named class already
            // exists. An unknown class name leaves the child without a class; this writer never
            // creates a class.
            if (Text(row, "ClassLinked") == "1" && Text(row, "ClassName").Length > 0)
            {
                var existing = FindClass(connection, transaction, Text(row, "ClassName"));
                if (existing > 0)
                {
                    classId = existing;
                }
            }

            // Children are matched by person id alone, and the first record for that person is
            // taken.
            var existingChild = ScalarInt(connection, transaction,
                "SELECT id FROM children WHERE person_id = @personId LIMIT 1",
                command => command.Parameters.AddWithValue("@personId", personId));

            // A birth date that does not parse, even as a partial date, leaves birth null. Both
            // updates treat null as no value to write.
            DateTime? birth = null; if (MembershipText.TryParsePartialDate(Text(row, "BirthDate"), out var born)) { birth = born; }
            var fillOnly = row.Choice == DuplicateChoice.FillBlanks;
            // Add as new writes a second child record for the same person rather than
            // refreshing the one already there.
            if (existingChild > 0 && row.Choice == DuplicateChoice.AddNew)
            {
                existingChild = 0;
            }
            // Once AddNew has cleared the match, an existing child is kept only for FillBlanks and
            // Overwrite. Any other choice declines the row as a duplicate.
            if (existingChild > 0 && row.Choice != DuplicateChoice.FillBlanks && row.Choice != DuplicateChoice.Overwrite)
            {
                NoteSecondRow(plan, row);
                return false;
            }
            if (existingChild > 0)
            {
                // FillBlanks fills allergies and medical only where they are blank, and class and
                // birth date only where they are null. Overwrite replaces each of them where the
                // sheet has a value. Names, gender, pickups and check-in state of an existing
                // child are left as they are.
                using var update = new MySqlCommand(fillOnly
                        ? """
                            UPDATE children
                            SET allergies = CASE WHEN (allergies IS NULL OR allergies = '') AND @allergies <> '' THEN @allergies ELSE allergies END,
                                medical = CASE WHEN (medical IS NULL OR medical = '') AND @medical <> '' THEN @medical ELSE medical END,
                                sunday_school_class_id = CASE WHEN sunday_school_class_id IS NULL THEN @classId ELSE sunday_school_class_id END,
                                child_birth_date = CASE WHEN child_birth_date IS NULL THEN @birth ELSE child_birth_date END
                            WHERE id = @id
                            """
                        : """
                            UPDATE children
                            SET allergies = CASE WHEN @allergies <> '' THEN @allergies ELSE allergies END,
                                medical = CASE WHEN @medical <> '' THEN @medical ELSE medical END,
                                sunday_school_class_id = COALESCE(@classId, sunday_school_class_id),
                                child_birth_date = COALESCE(@birth, child_birth_date)
                            WHERE id = @id
                            """,
                    connection, transaction);
                // Both fields are cut to 255 characters. An empty cell compares equal to '' and so
                // keeps the stored value in either statement.
                update.Parameters.AddWithValue("@allergies", Trim(Text(row, "Allergies"), 255));
                update.Parameters.AddWithValue("@medical", Trim(Text(row, "Medical"), 255));
                update.Parameters.AddWithValue("@classId", (object?)classId ?? DBNull.Value);
                update.Parameters.AddWithValue("@birth", (object?)birth ?? DBNull.Value);
                update.Parameters.AddWithValue("@id", existingChild);
                update.ExecuteNonQuery();
            }
            else
            {
                // A new child starts with blank gender, an empty pickup list and check-in flags of
                // 0. The pickup list is filled by WriteGuardian right after.
                using var insert = new MySqlCommand("""
                    INSERT INTO children
                        (child_first_name, child_last_name, child_birth_date, child_gender, authorized_pickup_ids,
                         checked_in, checked_out, allergies, medical, creation_date, person_id, sunday_school_class_id)
                    VALUES
                        (@first, @last, @birth, '', '', 0, 0, @allergies, @medical, CURRENT_TIMESTAMP, @personId, @classId)
                    """, connection, transaction);
                insert.Parameters.AddWithValue("@first", Trim(Text(row, "FirstName"), 255));
                insert.Parameters.AddWithValue("@last", Trim(Text(row, "LastName"), 255));
                insert.Parameters.AddWithValue("@birth", (object?)birth ?? DBNull.Value);
                insert.Parameters.AddWithValue("@allergies", Trim(Text(row, "Allergies"), 255));
                insert.Parameters.AddWithValue("@medical", Trim(Text(row, "Medical"), 255));
                insert.Parameters.AddWithValue("@personId", personId);
                insert.Parameters.AddWithValue("@classId", (object?)classId ?? DBNull.Value);
                insert.ExecuteNonQuery();
                // WriteGuardian links pickups to this id, so the child must exist before the
                // guardians are written.
                existingChild = (int)insert.LastInsertedId;
            }

            // Guardians are written for updated and newly added children alike.
            WriteGuardian(connection, transaction, row, existingChild);
            return true;
        }

        /// <summary>
        /// Each name in the Guardian cell becomes an authorized pickup. The pickup is found by
        /// exact first and last name, then updated or created, and then added once to the child's
        /// comma-separated pickup list. Every guardian from one row gets the same phone, email and
        /// relationship values.
        /// </summary>
        private static void WriteGuardian(MySqlConnection connection, MySqlTransaction transaction,
            ImportRowPlan row, int childId)
        {
            var first = true;
            foreach (var guardian in MembershipText.SplitChildren(Text(row, "Guardian")))
            {
                // person_id is a single column, so with two named guardians only the first can
                // carry it: the second is stored without it rather than replacing the first.
                var (guardianFirst, _, guardianLast) = MembershipText.SplitFullName(guardian);
                // A name with neither a first nor a last part is skipped before the first-guardian
                // flag is cleared, so a blank entry does not use up the person id meant for the
                // next name.
                if (guardianFirst.Length == 0 && guardianLast.Length == 0)
                {
                    continue;
                }

                int? guardianPersonId = null;
                // Only the first real guardian can take GuardianPersonId, and only when it parses
                // as a positive integer. With two guardians and an id of 17, the first gets 17 and
                // the second gets NULL.
                if (first && int.TryParse(Text(row, "GuardianPersonId"), out var provided) && provided > 0)
                {
                    guardianPersonId = provided;
                }
                first = false;

                // Pickups are matched by name only, not by child, so one pickup record can appear
                // on several children's lists.
                var pickupId = ScalarInt(connection, transaction, """
                    SELECT id FROM authorized_pickup
                    WHERE first_name = @first AND last_name = @last
                    LIMIT 1
                    """, command =>
                {
                    command.Parameters.AddWithValue("@first", guardianFirst);
                    command.Parameters.AddWithValue("@last", guardianLast);
                });

                // AddNew always creates a fresh pickup, even when one with this name exists.
                // Otherwise a found pickup is updated: FillBlanks fills empty fields, and any
                // other choice overwrites them from non-empty cells.
                if (pickupId > 0 && row.Choice != DuplicateChoice.AddNew)
                {
                    var fillOnly = row.Choice == DuplicateChoice.FillBlanks;
                    using var update = new MySqlCommand(fillOnly
                            ? """
                                UPDATE authorized_pickup
                                SET phone = CASE WHEN (phone IS NULL OR phone = '') AND @phone <> '' THEN @phone ELSE phone END,
                                    email = CASE WHEN (email IS NULL OR email = '') AND @email <> '' THEN @email ELSE email END,
                                    relationship = CASE WHEN (relationship IS NULL OR relationship = '') AND @relationship <> '' THEN @relationship ELSE relationship END,
                                    person_id = CASE WHEN person_id IS NULL OR person_id = 0 THEN @personId ELSE person_id END
                                WHERE id = @id
                                """
                            : """
                                UPDATE authorized_pickup
                                SET phone = CASE WHEN @phone <> '' THEN @phone ELSE phone END,
                                    email = CASE WHEN @email <> '' THEN @email ELSE email END,
                                    relationship = CASE WHEN @relationship <> '' THEN @relationship ELSE relationship END,
                                    person_id = COALESCE(@personId, person_id)
                                WHERE id = @id
                                """,
                        connection, transaction);
                    update.Parameters.AddWithValue("@phone", Text(row, "GuardianPhone"));
                    update.Parameters.AddWithValue("@email", Text(row, "GuardianEmail"));
                    update.Parameters.AddWithValue("@relationship", Trim(Text(row, "Relationship"), 255));
                    update.Parameters.AddWithValue("@personId", (object?)guardianPersonId ?? DBNull.Value);
                    update.Parameters.AddWithValue("@id", pickupId);
                    update.ExecuteNonQuery();
                }
                else
                {
                    using var insert = new MySqlCommand("""
                        INSERT INTO authorized_pickup
                            (first_name, last_name, phone, email, relationship, child_ids, creation_date, person_id)
                        VALUES
                            (@first, @last, @phone, @email, @relationship, @childId, CURRENT_TIMESTAMP, @personId)
                        """, connection, transaction);
                    insert.Parameters.AddWithValue("@first", guardianFirst);
                    insert.Parameters.AddWithValue("@last", guardianLast);
                    insert.Parameters.AddWithValue("@phone", Text(row, "GuardianPhone"));
                    insert.Parameters.AddWithValue("@email", Text(row, "GuardianEmail"));
                    insert.Parameters.AddWithValue("@relationship", Trim(Text(row, "Relationship"), 255));
                    // child_ids is written as this one child's id in text form.
                    insert.Parameters.AddWithValue("@childId", childId.ToString(CultureInfo.InvariantCulture));
                    insert.Parameters.AddWithValue("@personId", (object?)guardianPersonId ?? DBNull.Value);
                    insert.ExecuteNonQuery();
                    pickupId = (int)insert.LastInsertedId;
                }

                // FIND_IN_SET keeps the list free of repeats. With the list "3,8", pickup 8 leaves
                // it "3,8" and pickup 9 makes it "3,8,9"; an empty or NULL list becomes just "9".
                using var link = new MySqlCommand("""
                    UPDATE children
                    SET authorized_pickup_ids = CASE
                        WHEN authorized_pickup_ids IS NULL OR authorized_pickup_ids = '' THEN @pickup
                        WHEN FIND_IN_SET(@pickup, authorized_pickup_ids) = 0 THEN CONCAT(authorized_pickup_ids, ',', @pickup)
                        ELSE authorized_pickup_ids
                    END
                    WHERE id = @childId
                    """, connection, transaction);
                link.Parameters.AddWithValue("@pickup", pickupId.ToString(CultureInfo.InvariantCulture));
                link.Parameters.AddWithValue("@childId", childId);
                link.ExecuteNonQuery();
            }
        }

        // ---- Groups ----------------------------------------------------------------------

        private static bool WriteGroup(MySqlConnection connection, MySqlTransaction transaction,
            ImportPlan plan, ImportRowPlan row, ref int classesAdded)
        {
            if (!row.MatchPersonId.HasValue)
            {
                return true;
            }

            // A class with the group's name is found, or created and counted in classesAdded.
            var classId = EnsureClass(connection, transaction, Text(row, "GroupName"), ref classesAdded);
            var fillOnly = row.Choice == DuplicateChoice.FillBlanks;
            // addNew is true for every choice other than FillBlanks and Overwrite, not only for
            // AddNew itself.
            var addNew = row.Choice != DuplicateChoice.FillBlanks && row.Choice != DuplicateChoice.Overwrite;
            // Only the exact role Leader makes the person a teacher. Any other role value enrolls
            // the person as an active member.
            if (Text(row, "Role") == "Leader")
            {
                const string sql = """
                    INSERT INTO sunday_school_teachers (class_id, person_id, role, assigned_date)
                    VALUES (@classId, @personId, @role, CURRENT_TIMESTAMP)
                    """;
                const string upsert = """
                    INSERT INTO sunday_school_teachers (class_id, person_id, role, assigned_date)
                    VALUES (@classId, @personId, @role, CURRENT_TIMESTAMP)
                    ON DUPLICATE KEY UPDATE role = role
                    """;
                const string refresh = """
                    INSERT INTO sunday_school_teachers (class_id, person_id, role, assigned_date)
                    VALUES (@classId, @personId, @role, CURRENT_TIMESTAMP)
                    ON DUPLICATE KEY UPDATE role = CASE WHEN @role <> '' THEN @role ELSE role END
                    """;
                // The plain insert depends on a unique key to reject a repeat of the same class
                // and person. The FillBlanks upsert leaves an existing row as it is. The Overwrite
                // refresh sets the role from @role when it is non-empty, and here that value is
                // always Leader.
                using var command = new MySqlCommand(addNew ? sql : fillOnly ? upsert : refresh, connection, transaction);
                command.Parameters.AddWithValue("@classId", classId);
                command.Parameters.AddWithValue("@personId", row.MatchPersonId!.Value);
                command.Parameters.AddWithValue("@role", "Leader");
                // Only the plain insert goes through ExecuteInsert, so only it can turn a
                // duplicate key into a skipped row. Each upsert result is counted as written.
                return addNew ? ExecuteInsert(command, plan, row) : command.ExecuteNonQuery() >= 0;
            }
            const string sqlMember = """
                INSERT INTO sunday_school_enrollment (class_id, person_id, status, enrolled_on)
                VALUES (@classId, @personId, 'Active', CURRENT_DATE)
                """;
            const string upsertMember = """
                INSERT INTO sunday_school_enrollment (class_id, person_id, status, enrolled_on)
                VALUES (@classId, @personId, 'Active', CURRENT_DATE)
                ON DUPLICATE KEY UPDATE status = status
                """;
            const string refreshMember = """
                INSERT INTO sunday_school_enrollment (class_id, person_id, status, enrolled_on)
                VALUES (@classId, @personId, 'Active', CURRENT_DATE)
                ON DUPLICATE KEY UPDATE status = 'Active'
                """;
            // A new enrollment is Active from today's date. FillBlanks leaves an existing
            // enrollment untouched, while Overwrite sets its status back to Active.
            using var enroll = new MySqlCommand(addNew ? sqlMember : fillOnly ? upsertMember : refreshMember,
                connection, transaction);
            enroll.Parameters.AddWithValue("@classId", classId);
            enroll.Parameters.AddWithValue("@personId", row.MatchPersonId!.Value);
            return addNew ? ExecuteInsert(enroll, plan, row) : enroll.ExecuteNonQuery() >= 0;
        }

        // ---- Serving ---------------------------------------------------------------------

        private static bool WriteServing(MySqlConnection connection, MySqlTransaction transaction,
            ImportPlan plan, ImportRowPlan row)
        {
            // The team is made a role before anything else is checked, so even a row that goes no
            // further leaves its team in serving_roles.
            var roleId = EnsureRole(connection, transaction, Text(row, "Team"));
            if (roleId <= 0 || !row.MatchPersonId.HasValue || !ImportDates.TryParse(Text(row, "ServeDate"), out var date))
            {
                return true;
            }

            // One slot per team per day: a second volunteer for the same team that day is added
            // to that slot.
            var slotId = ScalarInt(connection, transaction, """
                SELECT slot_id FROM serving_slots
                WHERE role_id = @roleId AND serve_date = @date
                LIMIT 1
                """, command =>
            {
                command.Parameters.AddWithValue("@roleId", roleId);
                command.Parameters.AddWithValue("@date", date.Date);
            });
            // A new slot takes the notes of the first row that creates it, cut to 255 characters.
            // Later rows for the same team and day do not change those notes.
            if (slotId <= 0)
            {
                using var insert = new MySqlCommand("""
                    INSERT INTO serving_slots (role_id, serve_date, notes)
                    VALUES (@roleId, @date, @notes)
                    """, connection, transaction);
                insert.Parameters.AddWithValue("@roleId", roleId);
                insert.Parameters.AddWithValue("@date", date.Date);
                insert.Parameters.AddWithValue("@notes", Trim(Text(row, "Notes"), 255));
                insert.ExecuteNonQuery();
                slotId = (int)insert.LastInsertedId;
            }

            // A new assignment starts with the response Pending. Under FillBlanks an existing
            // assignment gains the note only if it had none; under Overwrite a non-empty note
            // replaces it. The response of an existing assignment is never changed.
            var fillOnly = row.Choice == DuplicateChoice.FillBlanks;
            var addNew = row.Choice != DuplicateChoice.FillBlanks && row.Choice != DuplicateChoice.Overwrite;
            const string sql = """
                INSERT INTO serving_assignments (slot_id, person_id, response, note)
                VALUES (@slotId, @personId, 'Pending', @note)
                """;
            const string upsert = """
                INSERT INTO serving_assignments (slot_id, person_id, response, note)
                VALUES (@slotId, @personId, 'Pending', @note)
                ON DUPLICATE KEY UPDATE note = CASE WHEN (note IS NULL OR note = '') AND @note <> '' THEN @note ELSE note END
                """;
            const string refresh = """
                INSERT INTO serving_assignments (slot_id, person_id, response, note)
                VALUES (@slotId, @personId, 'Pending', @note)
                ON DUPLICATE KEY UPDATE note = CASE WHEN @note <> '' THEN @note ELSE note END
                """;
            using var assign = new MySqlCommand(addNew ? sql : fillOnly ? upsert : refresh, connection, transaction);
            assign.Parameters.AddWithValue("@slotId", slotId);
            assign.Parameters.AddWithValue("@personId", row.MatchPersonId.Value);
            // The assignment note allows 500 characters, while the slot note allows 255.
            assign.Parameters.AddWithValue("@note", Trim(Text(row, "Notes"), 500));
            return addNew ? ExecuteInsert(assign, plan, row) : assign.ExecuteNonQuery() >= 0;
        }

        // ---- Attendance ------------------------------------------------------------------

        private static bool WriteAttendance(MySqlConnection connection, MySqlTransaction transaction,
            ImportPlan plan, ImportRowPlan row, ref int classesAdded)
        {
            if (!ImportDates.TryParse(Text(row, "AttendDate"), out var date))
            {
                return true;
            }

            // Headcount rows carry no person. They go straight to the worship headcount writer,
            // and a count that fails its rules declines the row.
            if (row.KeyKind == "headcount")
            {
                if (!WorshipHeadcountRules.TryParse(Text(row, "Headcount"), out var count))
                {
                    return false;
                }

                return PrineZoDatabase.WriteImportedHeadcount(connection, transaction, date, count);
            }

            if (!row.MatchPersonId.HasValue)
            {
                return true;
            }

            // Routing: a class name takes priority; a service name with no class records worship
            // attendance; a row with neither becomes a visitor attendance record for that date.
            var serviceName = Text(row, "ClassName");
            if (serviceName.Length == 0 && Text(row, "ServiceName").Length > 0)
            {
                // A worship service with no class behind it is a person's presence at that time.
                return PrineZoDatabase.WriteImportedWorshipAttendance(connection, transaction, date,
                    row.MatchPersonId!.Value, Text(row, "Present") != "0");
            }

            if (serviceName.Length > 0)
            {
                // The class is found or created and counted. Then that class's session for the
                // date is found or created, and the service name, cut to 500 characters, becomes
                // the notes of a new session.
                var classId = EnsureClass(connection, transaction, serviceName, ref classesAdded);
                var session = ScalarInt(connection, transaction, """
                    SELECT session_id FROM sunday_school_sessions
                    WHERE class_id = @classId AND session_date = @date
                    LIMIT 1
                    """, command =>
                {
                    command.Parameters.AddWithValue("@classId", classId);
                    command.Parameters.AddWithValue("@date", date.Date);
                });
                if (session <= 0)
                {
                    using var insertSession = new MySqlCommand("""
                        INSERT INTO sunday_school_sessions (class_id, session_date, notes)
                        VALUES (@classId, @date, @notes)
                        """, connection, transaction);
                    insertSession.Parameters.AddWithValue("@classId", classId);
                    insertSession.Parameters.AddWithValue("@date", date.Date);
                    insertSession.Parameters.AddWithValue("@notes", Trim(Text(row, "ServiceName"), 500));
                    insertSession.ExecuteNonQuery();
                    session = (int)insertSession.LastInsertedId;
                }

                // As with groups, any choice other than FillBlanks and Overwrite uses the plain
                // insert. An existing mark rejected by a unique key then declines the row through
                // ExecuteInsert. FillBlanks keeps an existing mark, and Overwrite sets its present
                // flag.
                var fillOnly = row.Choice == DuplicateChoice.FillBlanks;
                var addNew = row.Choice != DuplicateChoice.FillBlanks && row.Choice != DuplicateChoice.Overwrite;
                const string sqlMark = """
                    INSERT INTO sunday_school_attendance (session_id, person_id, present, is_visitor, notes)
                    VALUES (@sessionId, @personId, @present, 0, @notes)
                    """;
                const string upsertMark = """
                    INSERT INTO sunday_school_attendance (session_id, person_id, present, is_visitor, notes)
                    VALUES (@sessionId, @personId, @present, 0, @notes)
                    ON DUPLICATE KEY UPDATE present = present
                    """;
                const string refreshMark = """
                    INSERT INTO sunday_school_attendance (session_id, person_id, present, is_visitor, notes)
                    VALUES (@sessionId, @personId, @present, 0, @notes)
                    ON DUPLICATE KEY UPDATE present = @present
                    """;
                using var mark = new MySqlCommand(addNew ? sqlMark : fillOnly ? upsertMark : refreshMark,
                    connection, transaction);
                mark.Parameters.AddWithValue("@sessionId", session);
                mark.Parameters.AddWithValue("@personId", row.MatchPersonId!.Value);
                // Present is 0 only for the exact text "0". A blank or any other value marks the
                // person present, and the worship branch above reads it the same way.
                mark.Parameters.AddWithValue("@present", Text(row, "Present") == "0" ? 0 : 1);
                mark.Parameters.AddWithValue("@notes", Trim(Text(row, "ServiceName"), 255));
                return addNew ? ExecuteInsert(mark, plan, row) : mark.ExecuteNonQuery() >= 0;
            }

            // Visitor attendance matches the person and the calendar day of attendance_date,
            // ignoring its time, and takes the first match.
            var existing = ScalarInt(connection, transaction, """
                SELECT attendance_id FROM visitor_attendance
                WHERE visitor_person_id = @personId AND DATE(attendance_date) = @date
                LIMIT 1
                """, command =>
            {
                command.Parameters.AddWithValue("@personId", row.MatchPersonId.Value);
                command.Parameters.AddWithValue("@date", date.Date);
            });

            var comments = Text(row, "ServiceName");
            if (existing > 0 && row.Choice == DuplicateChoice.AddNew)
            {
                NoteSecondRow(plan, row);
                return false;
            }
            if (existing > 0 && row.Choice != DuplicateChoice.FillBlanks && row.Choice != DuplicateChoice.Overwrite)
            {
                NoteSecondRow(plan, row);
                return false;
            }
            // Only FillBlanks and Overwrite reach this point with an existing visit. They change
            // nothing but comments, and FillBlanks changes them only when the stored comment is
            // blank.
            if (existing > 0)
            {
                var fillOnly = row.Choice == DuplicateChoice.FillBlanks;
                using var update = new MySqlCommand(fillOnly
                        ? """
                            UPDATE visitor_attendance
                            SET comments = CASE WHEN (comments IS NULL OR comments = '') AND @comments <> '' THEN @comments ELSE comments END
                            WHERE attendance_id = @id
                            """
                        : """
                            UPDATE visitor_attendance
                            SET comments = CASE WHEN @comments <> '' THEN @comments ELSE comments END
                            WHERE attendance_id = @id
                            """,
                    connection, transaction);
                update.Parameters.AddWithValue("@comments", comments);
                update.Parameters.AddWithValue("@id", existing);
                update.ExecuteNonQuery();
                return true;
            }

            // A new visit is stored with please_contact set to 0 and the service name as its
            // comments, NULL when blank. The comments are not cut to a length here.
            using var insertVisit = new MySqlCommand("""
                INSERT INTO visitor_attendance (visitor_person_id, attendance_date, please_contact, comments, created_at)
                VALUES (@personId, @date, 0, @comments, CURRENT_TIMESTAMP)
                """, connection, transaction);
            insertVisit.Parameters.AddWithValue("@personId", row.MatchPersonId.Value);
            insertVisit.Parameters.AddWithValue("@date", date.Date);
            insertVisit.Parameters.AddWithValue("@comments", comments.Length == 0 ? (object)DBNull.Value : comments);
            insertVisit.ExecuteNonQuery();
            return true;
        }

        // ---- Calendar --------------------------------------------------------------------

        private static bool WriteEvent(MySqlConnection connection, MySqlTransaction transaction,
            ImportPlan plan, ImportRowPlan row)
        {
            // The start must parse. The end is optional and stays null when it is missing or
            // unparseable.
            if (!ImportDates.TryParse(Text(row, "Start"), out var start))
            {
                return true;
            }

            DateTime? end = null; if (ImportDates.TryParse(Text(row, "End"), out var stop)) { end = stop; }
            // Events match on their exact name and start date-time. The name is cut to 150
            // characters both here and on insert, so a long name still finds the event it created.
            var existing = ScalarInt(connection, transaction, """
                SELECT event_id FROM church_events
                WHERE event_name = @name AND start_datetime = @start
                LIMIT 1
                """, command =>
            {
                command.Parameters.AddWithValue("@name", Trim(Text(row, "EventName"), 150));
                command.Parameters.AddWithValue("@start", start);
            });

            // Clearing the match makes AddNew insert a second event with the same name and start.
            if (existing > 0 && row.Choice == DuplicateChoice.AddNew)
            {
                existing = 0;
            }
            if (existing > 0 && row.Choice != DuplicateChoice.FillBlanks && row.Choice != DuplicateChoice.Overwrite)
            {
                NoteSecondRow(plan, row);
                return false;
            }

            if (existing > 0)
            {
                var fillOnly = row.Choice == DuplicateChoice.FillBlanks;
                // FillBlanks never touches notes. Overwrite sets notes only when @notes is
                // non-empty; because BindEvent always passes NULL and NULL <> '' is not true,
                // stored notes stay as they are. A null contact keeps the stored one through
                // COALESCE.
                using var update = new MySqlCommand(fillOnly
                        ? """
                            UPDATE church_events
                            SET description = CASE WHEN (description IS NULL OR description = '') AND @description <> '' THEN @description ELSE description END,
                                end_datetime = CASE WHEN end_datetime IS NULL THEN @end ELSE end_datetime END,
                                location = CASE WHEN (location IS NULL OR location = '') AND @location <> '' THEN @location ELSE location END,
                                contact_person_id = CASE WHEN contact_person_id IS NULL OR contact_person_id = 0 THEN @contact ELSE contact_person_id END
                            WHERE event_id = @id
                            """
                        : """
                            UPDATE church_events
                            SET description = CASE WHEN @description <> '' THEN @description ELSE description END,
                                end_datetime = COALESCE(@end, end_datetime),
                                location = CASE WHEN @location <> '' THEN @location ELSE location END,
                                notes = CASE WHEN @notes <> '' THEN @notes ELSE notes END,
                                contact_person_id = COALESCE(@contact, contact_person_id)
                            WHERE event_id = @id
                            """,
                    connection, transaction);
                // BindEvent supplies the parameters shared with the insert. The update adds only
                // the id, since it never changes the name or the start.
                BindEvent(update, row, end);
                update.Parameters.AddWithValue("@id", existing);
                update.ExecuteNonQuery();
                return true;
            }

            using var insert = new MySqlCommand("""
                INSERT INTO church_events
                    (event_name, description, start_datetime, end_datetime, location, notes, contact_person_id, is_recurring, recurrence_type)
                VALUES
                    (@name, @description, @start, @end, @location, @notes, @contact, 0, 'None')
                """, connection, transaction);
            insert.Parameters.AddWithValue("@name", Trim(Text(row, "EventName"), 150));
            insert.Parameters.AddWithValue("@start", start);
            BindEvent(insert, row, end);
            insert.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// An empty description or location is sent as NULL. The update's CASE tests then treat it
        /// as no value, because NULL &lt;&gt; '' is not true.
        /// </summary>
        private static void BindEvent(MySqlCommand command, ImportRowPlan row, DateTime? end)
        {
            command.Parameters.AddWithValue("@description", Text(row, "Description").Length == 0
                ? (object)DBNull.Value : Text(row, "Description"));
            command.Parameters.AddWithValue("@end", (object?)end ?? DBNull.Value);
            command.Parameters.AddWithValue("@location", Trim(Text(row, "Location"), 255).Length == 0
                ? (object)DBNull.Value : Trim(Text(row, "Location"), 255));
            // Notes are left empty; the contact is the matched person, if any.
            command.Parameters.AddWithValue("@notes", DBNull.Value);
            command.Parameters.AddWithValue("@contact", (object?)row.MatchPersonId ?? DBNull.Value);
        }

        // ---- Shared lookups --------------------------------------------------------------

        private static int EnsureClass(MySqlConnection connection, MySqlTransaction transaction, string name,
            ref int classesAdded)
        {
            // A new class is created active, with empty building, room, teacher, children and
            // description fields and its name cut to 100 characters. Each class created adds one
            // to classesAdded.
            var existing = FindClass(connection, transaction, name);
            if (existing > 0)
            {
                return existing;
            }

            using var insert = new MySqlCommand("""
                INSERT INTO sunday_school_classes
                    (class_name, building_name, room_number, teacher_ids, children_ids, description, is_active)
                VALUES
                    (@name, '', '', '', '', '', 1)
                """, connection, transaction);
            insert.Parameters.AddWithValue("@name", Trim(name, 100));
            insert.ExecuteNonQuery();
            classesAdded++;
            return (int)insert.LastInsertedId;
        }

        private static int FindClass(MySqlConnection connection, MySqlTransaction transaction, string name)
        {
            // class_name has no uniqueness, so the first match is taken.
            return ScalarInt(connection, transaction,
                "SELECT id FROM sunday_school_classes WHERE class_name = @name LIMIT 1",
                command => command.Parameters.AddWithValue("@name", name));
        }

        /// <summary>
        /// The no-op ON DUPLICATE KEY UPDATE adds the role only when it is absent, using a unique
        /// key on role_name. The follow-up select returns the id for a new role and an existing one
        /// alike. A name that is blank after trimming returns 0 without touching the table.
        /// </summary>
        private static int EnsureRole(MySqlConnection connection, MySqlTransaction transaction, string name)
        {
            name = Trim(name, 100);
            if (name.Length == 0)
            {
                return 0;
            }

            using var insert = new MySqlCommand("""
                INSERT INTO serving_roles (role_name) VALUES (@name)
                ON DUPLICATE KEY UPDATE role_name = role_name
                """, connection, transaction);
            insert.Parameters.AddWithValue("@name", name);
            insert.ExecuteNonQuery();

            return ScalarInt(connection, transaction,
                "SELECT role_id FROM serving_roles WHERE role_name = @name LIMIT 1",
                command => command.Parameters.AddWithValue("@name", name));
        }

        private static int FindFund(MySqlConnection connection, MySqlTransaction transaction, string name)
        {
            return ScalarInt(connection, transaction,
                "SELECT FundId FROM offering_funds WHERE Name = @name LIMIT 1",
                command => command.Parameters.AddWithValue("@name", Trim(name, 100)));
        }

        private static int InsertFund(MySqlConnection connection, MySqlTransaction transaction, string name)
        {
            // A named fund the database does not have yet is added rather than lost: the sheet's
            // spelling becomes the name.
            var sort = ScalarInt(connection, transaction,
                "SELECT COALESCE(MAX(SortOrder), 0) + 1 FROM offering_funds", null);
            using var insert = new MySqlCommand("""
                INSERT INTO offering_funds (Name, SortOrder, IsActive)
                VALUES (@name, @sort, 1)
                """, connection, transaction);
            insert.Parameters.AddWithValue("@name", Trim(name, 100));
            insert.Parameters.AddWithValue("@sort", sort <= 0 ? 1 : sort);
            insert.ExecuteNonQuery();
            return (int)insert.LastInsertedId;
        }

        /// <summary>
        /// Matches OfferingDate exactly against the date passed, which WriteGift supplies as the
        /// gift's midnight date.
        /// </summary>
        private static int FindBatch(MySqlConnection connection, MySqlTransaction transaction, DateTime date)
        {
            return ScalarInt(connection, transaction,
                "SELECT BatchId FROM offering_batches WHERE OfferingDate = @date LIMIT 1",
                command => command.Parameters.AddWithValue("@date", date));
        }

        private static int InsertBatch(MySqlConnection connection, MySqlTransaction transaction, DateTime date)
        {
            using var insert = new MySqlCommand("""
                INSERT INTO offering_batches (OfferingDate, Notes)
                VALUES (@date, 'Imported')
                """, connection, transaction);
            insert.Parameters.AddWithValue("@date", date);
            insert.ExecuteNonQuery();
            return (int)insert.LastInsertedId;
        }

        /// <summary>
        /// Returns 0 when no gift carries this fingerprint, which WriteGift reads as a gift to
        /// insert.
        /// </summary>
        private static int FindGift(MySqlConnection connection, MySqlTransaction transaction, string fingerprint)
        {
            return ScalarInt(connection, transaction,
                "SELECT GiftId FROM offering_gifts WHERE ImportFingerprint = @fingerprint LIMIT 1",
                command => command.Parameters.AddWithValue("@fingerprint", fingerprint));
        }

        /// <summary>
        /// Runs a one-value query inside the import transaction and returns the first column of the
        /// first row as an int. It returns 0 when there is no row or the value is NULL, and every
        /// caller reads 0 as not found. bind may be null for a query without parameters.
        /// </summary>
        private static int ScalarInt(MySqlConnection connection, MySqlTransaction transaction, string sql,
            Action<MySqlCommand>? bind)
        {
            using var command = new MySqlCommand(sql, connection, transaction);
            bind?.Invoke(command);
            var value = command.ExecuteScalar();
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A missing key and a null value both come back as an empty string, so callers test for
        /// emptiness with Length and never receive null. The value is returned untrimmed.
        /// </summary>
        private static string Text(ImportRowPlan row, string key)
        {
            return row.Values.TryGetValue(key, out var value) ? value ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// Null becomes empty, surrounding whitespace is removed, and the result is cut to max
        /// characters. For example, "  Youth Ministry  " with max 5 becomes "Youth".
        /// </summary>
        private static string Trim(string value, int max)
        {
            value = (value ?? string.Empty).Trim();
            return value.Length > max ? value.Substring(0, max) : value;
        }
    }
}
