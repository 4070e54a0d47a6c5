/*
 * Stores and reads two kinds of records over the shared MySQL connection: the reviewed flag on
 * contact requests, and married couples kept in the anniversaries table, with each household's
 * copy of the anniversary kept in familyanniversaries. Each public method runs in the same order:
 * it checks its arguments, makes sure the tables exist, connects through ConnectToMySqlDatabase,
 * runs its queries on MelronorConnection and disconnects in a finally block. The private helpers
 * in this file expect that connection to be open already and never open or close it. Couples are
 * tied to people by person ID, and the spouses' first names and households are read live from
 * people. Older rows that hold only names are matched by name, but only when exactly one candidate
 * fits. Saving or removing a couple also writes or clears the anniversary for both spouses'
 * households.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Returns true only when the server reports at least one affected row, so an id with no
        /// matching row gives false, just as bad input, a schema failure or a lost connection do.
        /// </summary>
        public bool MarkContactRequestReviewed(int requestId, string reviewedBy)
        {
            // Ids start at 1, so zero or a negative id is rejected before any database work is
            // done.
            if (requestId <= 0)
            {
                return false;
            }

            if (!EnsureContactRequestsSchema())
            {
                return false;
            }

            // The finally block below runs only once a connection has been made, so every path
            // that returns from inside the try still disconnects.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(@"
                    UPDATE contact_requests
                    SET reviewed = 1,
                        reviewed_at = CURRENT_TIMESTAMP,
                        reviewed_by = @reviewedBy
                    WHERE request_id = @requestId;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@requestId", requestId);
                    // The reviewer name is trimmed and cut to 255 characters. A null or
                    // whitespace-only name is stored as SQL NULL, not as an empty string.
                    command.Parameters.AddWithValue("@reviewedBy", NullIfBlank(reviewedBy, 255));
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                // Unlike the couple methods, this method both logs the failure and shows it to the
                // user in a modal error dialog, then reports false.
                SimpleFileLogger.LogError("Error marking contact request reviewed", ex);
                OwnedDialog.ShowMessage(
                    "Error marking contact request reviewed: " + ex.Message,
                    "Database Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Maps the current reader row without advancing it, so the caller must already have called
        /// Read. Text columns that are NULL come back as empty strings, but ReviewedAt stays null
        /// so that "never reviewed" can still be told apart.
        /// </summary>
        private static ContactRequest ReadContactRequest(MySqlConnector.MySqlDataReader reader)
        {
            int reviewedAtOrdinal = reader.GetOrdinal("reviewed_at");
            return new ContactRequest
            {
                RequestId = reader.GetInt32("request_id"),
                SubmittedAt = reader.GetDateTime("submitted_at"),
                GuestName = ReadString(reader, "guest_name"),
                Phone = ReadString(reader, "phone"),
                Email = ReadString(reader, "email"),
                Topic = ReadString(reader, "topic"),
                Message = ReadString(reader, "message"),
                Reviewed = Convert.ToInt32(reader["reviewed"]) != 0,
                ReviewedAt = reader.IsDBNull(reviewedAtOrdinal)
                    ? null
                    : reader.GetDateTime(reviewedAtOrdinal),
                ReviewedBy = ReadString(reader, "reviewed_by")
            };
        }

        private static string ReadString(MySqlConnector.MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            // A NULL column becomes "" so that callers never need null checks on these string
            // fields.
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }

        private static string Limit(string value, int maxLength)
        {
            // Trims first and then cuts, so the limit counts only the characters that are kept.
            // For example, "  Anna  " with a limit of 2 becomes "Anna" and then "An"; null becomes
            // "".
            string trimmed = (value ?? string.Empty).Trim();
            return trimmed.Length <= maxLength ? trimmed : trimmed.Substring(0, maxLength);
        }

        private static object NullIfBlank(string value, int maxLength)
        {
            string limited = Limit(value, maxLength);
            // The result is typed as object so it can go straight into a command parameter: either
            // DBNull.Value or the trimmed, limited string.
            return limited.Length == 0 ? DBNull.Value : (object)limited;
        }

        // Turns whatever gender value is stored into a single comparable letter. Records hold
        // words such as "Male", "female" or "Man" as well as single letters, so this reads the
        // starting letter and the word, and returns "" when it cannot tell, so an unclear
        // record can never block a valid marriage the way a sure "same gender" would.
        public static string GenderLetter(string gender)
        {
            // Upper-casing with the invariant culture lets every check below use ordinal
            // comparisons, so " female " becomes "FEMALE". The Korean forms have no case and pass
            // through unchanged.
            string g = (gender ?? string.Empty).Trim().ToUpperInvariant();
            if (g.Length == 0)
            {
                return string.Empty;
            }

            // The male forms are tested first. "FEMALE" and "WOMAN" do not start with "MALE" or
            // "MAN", so they fall through to the female test. For example, "Man" becomes "MAN" and
            // returns "M".
            if (g == "M" || g.StartsWith("MALE", StringComparison.Ordinal)
                || g.StartsWith("MAN", StringComparison.Ordinal)
                || g.StartsWith("MASC", StringComparison.Ordinal)
                || g.StartsWith("HOMBRE", StringComparison.Ordinal)
                || g.StartsWith("MASCULINO", StringComparison.Ordinal)
                || g == "남" || g == "남성" || g == "남자")
            {
                return "M";
            }

            // A lone "W" counts as female here. Anything unmatched, such as "X" or "Unknown",
            // falls through and returns "".
            if (g == "F" || g == "W" || g.StartsWith("FEMALE", StringComparison.Ordinal)
                || g.StartsWith("WOMAN", StringComparison.Ordinal)
                || g.StartsWith("FEM", StringComparison.Ordinal)
                || g.StartsWith("MUJER", StringComparison.Ordinal)
                || g.StartsWith("MULHER", StringComparison.Ordinal)
                || g == "여" || g == "여성" || g == "여자")
            {
                return "F";
            }

            return string.Empty;
        }

        /// <summary>
        /// Always returns a list and never null. When the id is bad, the connection fails or a
        /// query throws, the list comes back empty and the error is only logged.
        /// </summary>
        public List<Couple> GetCouplesForFamily(int familyId)
        {
            List<Couple> couples = new List<Couple>();
            if (familyId <= 0)
            {
                return couples;
            }

            // The anniversaries table is created before connecting, because the query below joins
            // against it.
            CreateAnniversariesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return couples;
            }

            try
            {
                // Couples are read with the husband's and wife's household direct from the people
                // records, never from the anniversaries table's own family columns, so a couple
                // follows each person after a household change.
                couples = ReadCouples(
                    "WHERE a.husband_person_id IN (SELECT PersonId FROM people WHERE FamilyId = @familyId)"
                    + " OR a.wife_person_id IN (SELECT PersonId FROM people WHERE FamilyId = @familyId)",
                    "@familyId", familyId);
                // When no person in the household belongs to a couple, any anniversary stored for
                // the household itself is returned as a single Couple. That Couple has no person
                // ids or names, only the date, the calendar flag and this household on both sides.
                if (couples.Count == 0)
                {
                    Couple householdAnniversary = ReadFamilyAnniversaryOnly(familyId);
                    if (householdAnniversary != null)
                    {
                        couples.Add(householdAnniversary);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the married couples for a household.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return couples;
        }

        /// <summary>
        /// Returns null when the id is bad, the connection fails, nothing matches or a query
        /// throws. Only the returned object is filled in, and no row is written here.
        /// </summary>
        public Couple GetCoupleForPerson(int personId)
        {
            if (personId <= 0)
            {
                return null;
            }

            CreateAnniversariesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            try
            {
                // ReadCouples orders by id, so when a person somehow appears in several rows, the
                // lowest id is the one used.
                List<Couple> couples = ReadCouples("WHERE a.husband_person_id = @personId OR a.wife_person_id = @personId", "@personId", personId);
                if (couples.Count == 0)
                {
                    // No row is linked to this person by id, so the search moves on to older rows
                    // that record the couple by names only.
                    return FindCoupleByName(personId);
                }

                Couple couple = couples[0];

                // A couple stored with only one person still counts when that person's household then
                // has a single person with that first name on file, so the spouse shows up alongside
                // them on family details, the family-group report and their own Edit dialogs. The
                // search is still limited to that household, and settles for nothing when more than
                // one person shares the name inside it.
                if (couple.HusbandPersonId > 0 && couple.WifePersonId <= 0)
                {
                    // The unlinked wife's first name comes from first_name_wife, because the
                    // people join found nobody. For example, if the husband is person 12 in
                    // household 4 and the row names the wife "Ana", the only other "Ana" in
                    // household 4 becomes WifePersonId, and WifeFamilyId is set to 4. If there is
                    // no such person, or there is more than one, both fields stay 0.
                    couple.WifePersonId = OnlyHouseholdMemberNamed(couple.HusbandFamilyId, couple.WifeFirstName, couple.HusbandPersonId);
                    couple.WifeFamilyId = couple.WifePersonId > 0 ? couple.HusbandFamilyId : 0;
                }
                else if (couple.WifePersonId > 0 && couple.HusbandPersonId <= 0)
                {
                    // This mirrors the branch above for a row where only the wife is linked. The
                    // husband is looked up in the wife's household, excluding the wife herself.
                    couple.HusbandPersonId = OnlyHouseholdMemberNamed(couple.WifeFamilyId, couple.HusbandFirstName, couple.WifePersonId);
                    couple.HusbandFamilyId = couple.HusbandPersonId > 0 ? couple.WifeFamilyId : 0;
                }

                return couple;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the married couple for a person.", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Checks run from cheapest to most costly: missing ids, the same person chosen twice,
        /// people no longer on file, a clear gender clash and a spouse already in another couple.
        /// Only after all of them pass is a row updated or inserted. The caller's Couple is then
        /// filled in with the stored values.
        /// </summary>
        public CoupleSaveResult SaveCouple(Couple couple)
        {
            if (couple == null || couple.HusbandPersonId <= 0 || couple.WifePersonId <= 0)
            {
                // A null couple is reported as NeedBoth, the same as a missing spouse, because
                // both spouse ids are required.
                return CoupleSaveResult.NeedBoth;
            }

            if (couple.HusbandPersonId == couple.WifePersonId)
            {
                return CoupleSaveResult.SamePerson;
            }

            // Both tables are prepared before this method opens its own connection, so the writes
            // to both tables below can go ahead.
            CreateAnniversariesTable();
            CreateFamilyAnniversariesTableIfMissing();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return CoupleSaveResult.Failed;
            }

            try
            {
                PersonBrief husband = ReadPersonBrief(couple.HusbandPersonId);
                PersonBrief wife = ReadPersonBrief(couple.WifePersonId);
                // ReadPersonBrief returns PersonId 0 when no people row matches, so a person
                // deleted after being picked stops the save here.
                if (husband.PersonId <= 0 || wife.PersonId <= 0)
                {
                    SimpleFileLogger.LogWarning("Married couple not saved: a picked person is no longer on file.");
                    return CoupleSaveResult.NeedBoth;
                }

                string husbandSex = GenderLetter(husband.Gender);
                string wifeSex = GenderLetter(wife.Gender);
                // Only an equal, known letter blocks the save. "M" with "M" is refused; "M" with
                // "" goes on. The letters are compared only with each other and are never checked
                // against the husband or wife role.
                if (husbandSex.Length > 0 && husbandSex == wifeSex)
                {
                    SimpleFileLogger.LogWarning(
                        $"Married couple not saved: person {husband.PersonId} and person {wife.PersonId} have the same recorded gender.");
                    return CoupleSaveResult.SameGender;
                }

                // When a record holds no readable gender the save still goes ahead, because a clear
                // duplicate-gender mistake is still caught above and refusing the whole relationship
                // for an unknown would strand everyone else. The values on file are logged, so a
                // tester can see what was actually recorded.
                if (husbandSex.Length == 0 || wifeSex.Length == 0)
                {
                    SimpleFileLogger.LogWarning(
                        $"Married couple saved with a blank gender: husband {husband.PersonId} '{husband.Gender}', wife {wife.PersonId} '{wife.Gender}'.");
                }

                // Editing an existing relationship keeps its row. Otherwise a spouse already
                // recorded against either person is reused, and only then is a new row made.
                int targetId = couple.Id;
                // FindCoupleRow returns the lowest matching row id, or 0. These two lookups decide
                // whether the spouses are already paired with each other or with someone else.
                int existingHusband = FindCoupleRow(husband.PersonId);
                int existingWife = FindCoupleRow(wife.PersonId);
                if (targetId <= 0)
                {
                    // When a new couple is being saved, the husband's existing row is preferred.
                    // For example, if the husband is in row 5 and the wife is in no row, target 5
                    // is updated to link the wife.
                    targetId = existingHusband > 0 ? existingHusband : existingWife;
                }

                // Either spouse sitting in a row other than the target means they belong to a
                // different couple. For example, when editing couple 7, if the wife is found in
                // row 9, the result is AlreadyMarried.
                if ((existingHusband > 0 && existingHusband != targetId)
                    || (existingWife > 0 && existingWife != targetId))
                {
                    SimpleFileLogger.LogWarning(
                        $"Married couple not saved: person {husband.PersonId} or {wife.PersonId} is already in another couple.");
                    return CoupleSaveResult.AlreadyMarried;
                }

                if (targetId <= 0)
                {
                    // Rows added before this, stored with only the names and no person ID, are picked
                    // up here by their names when they belong to these same two people.
                    targetId = FindUnlinkedRowByNames(husband.LastName, husband.FirstName, wife.FirstName);
                }

                // The last name comes from the people picked rather than from whatever name
                // happens to sit beside them on one card.
                string lastName = !string.IsNullOrWhiteSpace(husband.LastName) ? husband.LastName : wife.LastName;
                // One parameter set serves both statements. @id is still added for the INSERT,
                // which does not use it.
                string sql = targetId > 0
                    ? "UPDATE anniversaries SET last_name = @last, first_name_husband = @husband, first_name_wife = @wife, anniversary_date = @date, include_in_calendar = @include, husband_person_id = @husbandId, wife_person_id = @wifeId WHERE id = @id;"
                    : "INSERT INTO anniversaries (last_name, first_name_husband, first_name_wife, anniversary_date, include_in_calendar, husband_person_id, wife_person_id) VALUES (@last, @husband, @wife, @date, @include, @husbandId, @wifeId);";
                using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", targetId);
                    command.Parameters.AddWithValue("@last", lastName ?? string.Empty);
                    command.Parameters.AddWithValue("@husband", husband.FirstName ?? string.Empty);
                    command.Parameters.AddWithValue("@wife", wife.FirstName ?? string.Empty);
                    // Only the date part is stored. A missing date is written as NULL.
                    command.Parameters.AddWithValue("@date", couple.AnniversaryDate.HasValue ? couple.AnniversaryDate.Value.Date : (object)DBNull.Value);
                    command.Parameters.AddWithValue("@include", couple.IncludeInCalendar);
                    command.Parameters.AddWithValue("@husbandId", husband.PersonId);
                    command.Parameters.AddWithValue("@wifeId", wife.PersonId);
                    command.ExecuteNonQuery();
                    if (targetId <= 0)
                    {
                        // After an INSERT, the new auto-increment id is read back so that the
                        // caller's Couple and the later steps refer to the stored row.
                        targetId = (int)command.LastInsertedId;
                    }
                }

                // The caller's object is updated to match what was written, including the trimmed
                // names from people and both spouses' households.
                couple.Id = targetId;
                couple.LastName = lastName ?? string.Empty;
                couple.HusbandFirstName = husband.FirstName ?? string.Empty;
                couple.WifeFirstName = wife.FirstName ?? string.Empty;
                couple.HusbandFamilyId = husband.FamilyId;
                couple.WifeFamilyId = wife.FamilyId;

                // The anniversary belongs to the marriage, so both households show it.
                WriteFamilyAnniversary(husband.FamilyId, couple.AnniversaryDate, couple.IncludeInCalendar);
                // When both spouses share a household, its anniversary is written only once.
                if (wife.FamilyId != husband.FamilyId)
                {
                    WriteFamilyAnniversary(wife.FamilyId, couple.AnniversaryDate, couple.IncludeInCalendar);
                }

                return CoupleSaveResult.Saved;
            }
            catch (Exception ex)
            {
                // An exception in any step is logged and reported as Failed. Any write that
                // finished before the exception is left in place.
                SimpleFileLogger.LogError("Could not save a married couple.", ex);
                return CoupleSaveResult.Failed;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns false for a bad id, a failed connection, a row that is missing or not linked to
        /// anyone, or an exception. Returns true once the row is deleted and the households have
        /// been cleared.
        /// </summary>
        public bool RemoveLinkedCouple(int anniversaryId)
        {
            if (anniversaryId <= 0)
            {
                return false;
            }

            CreateAnniversariesTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Only relationships tied to people are removed from here. Rows keyed only by name
                // text are left, because removing them by name could take out the wrong couple
                // when more than one household shares a surname.
                List<Couple> couples = ReadCouples("WHERE a.id = @id", "@id", anniversaryId);
                // The households are read before the delete, because afterwards the row, and with
                // it the link to each person's FamilyId, is gone.
                if (couples.Count == 0 || (couples[0].HusbandPersonId <= 0 && couples[0].WifePersonId <= 0))
                {
                    SimpleFileLogger.LogWarning($"Married couple {anniversaryId} was not removed because it is not linked to anyone on file.");
                    return false;
                }

                // A relationship is removed for both households, so the far household is not left
                // showing a couple that no longer exists.
                using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand("DELETE FROM anniversaries WHERE id = @id AND (husband_person_id IS NOT NULL OR wife_person_id IS NOT NULL);", MelronorConnection))
                {
                    // The guard in the WHERE clause repeats the link check on the server, so a
                    // name-only row is never deleted by this statement.
                    command.Parameters.AddWithValue("@id", anniversaryId);
                    command.ExecuteNonQuery();
                }

                ClearFamilyAnniversary(couples[0].HusbandFamilyId);
                // As in SaveCouple, a shared household is cleared only once. A household id of 0,
                // from a spouse no longer on file, is still passed to ClearFamilyAnniversary.
                if (couples[0].WifeFamilyId != couples[0].HusbandFamilyId)
                {
                    ClearFamilyAnniversary(couples[0].WifeFamilyId);
                }

                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not remove a married couple.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The family-anniversary row and the married-couple row for the same two people are
        /// separate tables, but the anniversary date belongs to the marriage, so editing it from
        /// either place keeps the other in step.
        /// </summary>
        public void SyncFamilyAnniversariesFromCouple(int anniversaryId)
        {
            // Failures here are only logged, and nothing is reported back to the caller.
            if (anniversaryId <= 0)
            {
                return;
            }

            // The household table is created here when missing, so the rows below can be written.
            CreateFamilyAnniversariesTableIfMissing();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // The households come from the people join in ReadCouples, so the anniversary is
                // copied to where each spouse lives now. A NULL date in the row is copied as NULL.
                List<Couple> couples = ReadCouples("WHERE a.id = @id", "@id", anniversaryId);
                if (couples.Count == 0)
                {
                    return;
                }

                Couple couple = couples[0];
                // WriteFamilyAnniversary skips a household id of 0, so a spouse who is unlinked or
                // missing from people gets nothing written.
                WriteFamilyAnniversary(couple.HusbandFamilyId, couple.AnniversaryDate, couple.IncludeInCalendar);
                if (couple.WifeFamilyId != couple.HusbandFamilyId)
                {
                    WriteFamilyAnniversary(couple.WifeFamilyId, couple.AnniversaryDate, couple.IncludeInCalendar);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not copy an anniversary to the household.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Unlike the sync above, this method does not create the household table before
        /// connecting. A bad id is rejected before any connection is opened.
        /// </summary>
        public void ClearFamilyAnniversariesForCouple(int anniversaryId)
        {
            if (anniversaryId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // The households are taken from the current people records, as in
                // SyncFamilyAnniversariesFromCouple.
                List<Couple> couples = ReadCouples("WHERE a.id = @id", "@id", anniversaryId);
                if (couples.Count == 0)
                {
                    return;
                }

                ClearFamilyAnniversary(couples[0].HusbandFamilyId);
                if (couples[0].WifeFamilyId != couples[0].HusbandFamilyId)
                {
                    ClearFamilyAnniversary(couples[0].WifeFamilyId);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not clear an anniversary on the household.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Maps an anniversaries row, reading each partner's first name and household straight from
        /// their people record rather than from what the row recorded at the time. The row's own
        /// last_name and first_name_* columns are still what get written, so nothing else changes.
        /// </summary>
        private List<Couple> ReadCouples(string where, string parameter, int value)
        {
            // The where text is placed straight into the SQL, so callers pass only fixed clauses
            // from this file and bind their single value through parameter. The one value may
            // appear more than once in the clause.
            List<Couple> couples = new List<Couple>();
            // Column ordinals 0 to 11 are fixed by this select list. Ordinals 8 to 11 come from
            // the two people joins and are NULL when a side is unlinked or the person is gone.
            string sql = "SELECT a.id, a.husband_person_id, a.wife_person_id, a.last_name, a.first_name_husband, a.first_name_wife, a.anniversary_date, a.include_in_calendar, h.FamilyId, w.FamilyId, h.FirstName, w.FirstName "
                + "FROM anniversaries a LEFT JOIN people h ON h.PersonId = a.husband_person_id LEFT JOIN people w ON w.PersonId = a.wife_person_id " + where + " ORDER BY a.id;";
            using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(sql, MelronorConnection))
            {
                command.Parameters.AddWithValue(parameter, value);
                using (MySqlConnector.MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        couples.Add(new Couple
                        {
                            Id = reader.GetInt32(0),
                            HusbandPersonId = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader.GetValue(1)),
                            WifePersonId = reader.IsDBNull(2) ? 0 : Convert.ToInt32(reader.GetValue(2)),
                            LastName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                            HusbandFirstName = !reader.IsDBNull(10) ? reader.GetString(10) : (reader.IsDBNull(4) ? string.Empty : reader.GetString(4)),
                            WifeFirstName = !reader.IsDBNull(11) ? reader.GetString(11) : (reader.IsDBNull(5) ? string.Empty : reader.GetString(5)),
                            AnniversaryDate = reader.IsDBNull(6) ? (DateTime?)null : reader.GetDateTime(6).Date,
                            IncludeInCalendar = !reader.IsDBNull(7) && Convert.ToBoolean(reader.GetValue(7)),
                            HusbandFamilyId = reader.IsDBNull(8) ? 0 : reader.GetInt32(8),
                            WifeFamilyId = reader.IsDBNull(9) ? 0 : reader.GetInt32(9)
                        });
                    }
                }
            }

            return couples;
        }

        /// <summary>
        /// Rows recorded before the couple stored person IDs carry names only. When exactly one
        /// row names this person on an unlinked side, that is taken to be this person's half of
        /// the couple. More than one matching row stops the match rather than guessing between
        /// two couples.
        /// </summary>
        private Couple FindCoupleByName(int personId)
        {
            // A person with no first or last name on file cannot be matched by name, so null is
            // returned at once.
            PersonBrief person = ReadPersonBrief(personId);
            if (person.PersonId <= 0 || person.FirstName.Length == 0 || person.LastName.Length == 0)
            {
                return null;
            }

            List<Couple> rows = new List<Couple>();
            // The SQL keeps only rows with the person's trimmed last name where a side that is
            // unlinked (person id NULL) has the person's first name. How case is matched depends
            // on the column collation; the C# check below ignores case.
            string sql = "SELECT a.id, a.husband_person_id, a.wife_person_id, a.last_name, a.first_name_husband, a.first_name_wife, a.anniversary_date, a.include_in_calendar, h.FamilyId, w.FamilyId, h.FirstName, w.FirstName "
                + "FROM anniversaries a LEFT JOIN people h ON h.PersonId = a.husband_person_id LEFT JOIN people w ON w.PersonId = a.wife_person_id "
                + "WHERE TRIM(a.last_name) = @last AND ((a.husband_person_id IS NULL AND TRIM(a.first_name_husband) = @first) OR (a.wife_person_id IS NULL AND TRIM(a.first_name_wife) = @first)) ORDER BY a.id;";
            using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(sql, MelronorConnection))
            {
                command.Parameters.AddWithValue("@last", person.LastName);
                command.Parameters.AddWithValue("@first", person.FirstName);
                using (MySqlConnector.MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(new Couple
                        {
                            Id = reader.GetInt32(0),
                            HusbandPersonId = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader.GetValue(1)),
                            WifePersonId = reader.IsDBNull(2) ? 0 : Convert.ToInt32(reader.GetValue(2)),
                            LastName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                            HusbandFirstName = !reader.IsDBNull(10) ? reader.GetString(10) : (reader.IsDBNull(4) ? string.Empty : reader.GetString(4).Trim()),
                            WifeFirstName = !reader.IsDBNull(11) ? reader.GetString(11) : (reader.IsDBNull(5) ? string.Empty : reader.GetString(5).Trim()),
                            AnniversaryDate = reader.IsDBNull(6) ? (DateTime?)null : reader.GetDateTime(6).Date,
                            IncludeInCalendar = !reader.IsDBNull(7) && Convert.ToBoolean(reader.GetValue(7)),
                            HusbandFamilyId = reader.IsDBNull(8) ? 0 : reader.GetInt32(8),
                            WifeFamilyId = reader.IsDBNull(9) ? 0 : reader.GetInt32(9)
                        });
                    }
                }
            }

            // The name must match this person's own side, and that side must be unlinked. A row
            // whose other side is linked to someone outside this household, or to this same
            // person, is not this person's unlinked half.
            List<Couple> matches = new List<Couple>();
            foreach (Couple row in rows)
            {
                // ownHusbandSide is true when the person's name is on the unlinked wife side, so
                // the person fills the wife slot and the partner is taken from the husband slot.
                // ownWifeSide is the reverse.
                bool ownHusbandSide = row.WifePersonId == 0 && string.Equals(row.WifeFirstName, person.FirstName, StringComparison.OrdinalIgnoreCase);
                bool ownWifeSide = row.HusbandPersonId == 0 && string.Equals(row.HusbandFirstName, person.FirstName, StringComparison.OrdinalIgnoreCase);
                // Rows where both unlinked sides carry the person's name are skipped because the
                // side cannot be told. Rows where neither side matches after the case-insensitive
                // check are skipped too.
                if (ownHusbandSide == ownWifeSide)
                {
                    continue;
                }

                int partnerId = ownHusbandSide ? row.HusbandPersonId : row.WifePersonId;
                int partnerFamily = ownHusbandSide ? row.HusbandFamilyId : row.WifeFamilyId;
                // When the partner side is unlinked too, the partner must be the only other
                // household member with that first name. If there is none, or there are two or
                // more, the row is dropped.
                if (partnerId <= 0)
                {
                    string partnerName = ownHusbandSide ? row.HusbandFirstName : row.WifeFirstName;
                    partnerId = OnlyHouseholdMemberNamed(person.FamilyId, partnerName, person.PersonId);
                    if (partnerId <= 0)
                    {
                        continue;
                    }
                }
                else if (partnerFamily != person.FamilyId || partnerId == person.PersonId)
                {
                    continue;
                }

                if (ownHusbandSide)
                {
                    row.WifePersonId = person.PersonId;
                    row.WifeFamilyId = person.FamilyId;
                    row.HusbandPersonId = partnerId;
                    // When the partner was found by name, partnerFamily is 0 because the people
                    // join was empty, so the partner's household becomes this person's household.
                    row.HusbandFamilyId = person.FamilyId == partnerFamily || partnerFamily == 0 ? person.FamilyId : partnerFamily;
                }
                else
                {
                    row.HusbandPersonId = person.PersonId;
                    row.HusbandFamilyId = person.FamilyId;
                    row.WifePersonId = partnerId;
                    row.WifeFamilyId = person.FamilyId == partnerFamily || partnerFamily == 0 ? person.FamilyId : partnerFamily;
                }

                // The row now has both ids filled in memory only. The anniversaries row is left
                // unlinked until SaveCouple writes it.
                matches.Add(row);
            }

            // Connecting rows that have different partners would start connecting unrelated couples,
            // so only a single unambiguous row is treated as this person's couple.
            if (matches.Count > 1)
            {
                SimpleFileLogger.LogWarning($"Married couple for person {personId} not shown: {matches.Count} anniversary rows match by name.");
                return null;
            }

            // No match gives null, the same as an ambiguous match, but only the ambiguous case is
            // logged.
            return matches.Count == 1 ? matches[0] : null;
        }

        /// <summary>
        /// Returns the one person in the household with this trimmed first name other than
        /// notPersonId, or 0 when there are none, two or more, or no household or name.
        /// </summary>
        private int OnlyHouseholdMemberNamed(int familyId, string firstName, int notPersonId)
        {
            if (familyId <= 0 || string.IsNullOrWhiteSpace(firstName))
            {
                return 0;
            }

            using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(
                "SELECT PersonId FROM people WHERE FamilyId = @f AND TRIM(FirstName) = @first AND PersonId <> @me LIMIT 2;", MelronorConnection))
            {
                command.Parameters.AddWithValue("@f", familyId);
                command.Parameters.AddWithValue("@first", firstName.Trim());
                command.Parameters.AddWithValue("@me", notPersonId);
                using (MySqlConnector.MySqlDataReader reader = command.ExecuteReader())
                {
                    int found = 0;
                    int count = 0;
                    while (reader.Read())
                    {
                        found = reader.GetInt32(0);
                        count++;
                    }

                    return count == 1 ? found : 0;
                }
            }
        }

        /// <summary>
        /// The date and its year are two separate pieces of information, and the year is only
        /// shown when it was actually put in, so couples whose wedding year was never entered
        /// show only the month and day.
        /// </summary>
        public static string AnniversaryText(DateTime date)
        {
            // A known year gives a fixed numeric form such as "03/14/1998". An unknown year gives
            // the month and day in the user's interface culture, such as "Mar 14" in English.
            return CalendarDay.YearKnown(date)
                ? date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)
                : date.ToString("MMM d", CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Never returns null. When no person matches, PersonId stays 0 and the strings are "",
        /// which callers test through PersonId &lt;= 0 and Length == 0.
        /// </summary>
        private PersonBrief ReadPersonBrief(int personId)
        {
            PersonBrief brief = new PersonBrief { FirstName = string.Empty, LastName = string.Empty, Gender = string.Empty };
            using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(
                "SELECT PersonId, FamilyId, FirstName, LastName, Gender FROM people WHERE PersonId = @id LIMIT 1;", MelronorConnection))
            {
                command.Parameters.AddWithValue("@id", personId);
                using (MySqlConnector.MySqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        brief.PersonId = reader.GetInt32(0);
                        brief.FamilyId = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
                        // The names and gender are trimmed here, so GenderLetter, the SQL name
                        // matches and the stored first names all work on values without padding.
                        brief.FirstName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2).Trim();
                        brief.LastName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3).Trim();
                        brief.Gender = reader.IsDBNull(4) ? string.Empty : reader.GetString(4).Trim();
                    }
                }
            }

            return brief;
        }

        private int FindCoupleRow(int personId)
        {
            // Matches the person on either side and returns the lowest id, or 0 when ExecuteScalar
            // finds no row.
            using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(
                "SELECT id FROM anniversaries WHERE husband_person_id = @p OR wife_person_id = @p ORDER BY id LIMIT 1;", MelronorConnection))
            {
                command.Parameters.AddWithValue("@p", personId);
                object result = command.ExecuteScalar();
                return result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result);
            }
        }

        /// <summary>
        /// Only rows with no link on either side are considered, and all three names must equal the
        /// given values exactly in SQL. The first such row by id is returned, or 0.
        /// </summary>
        private int FindUnlinkedRowByNames(string lastName, string husbandFirst, string wifeFirst)
        {
            using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(
                "SELECT id FROM anniversaries WHERE husband_person_id IS NULL AND wife_person_id IS NULL AND last_name = @last AND first_name_husband = @husband AND first_name_wife = @wife ORDER BY id LIMIT 1;", MelronorConnection))
            {
                command.Parameters.AddWithValue("@last", lastName ?? string.Empty);
                command.Parameters.AddWithValue("@husband", husbandFirst ?? string.Empty);
                command.Parameters.AddWithValue("@wife", wifeFirst ?? string.Empty);
                object result = command.ExecuteScalar();
                return result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result);
            }
        }

        private Couple ReadFamilyAnniversaryOnly(int familyId)
        {
            // The household table may be missing, because GetCouplesForFamily creates only the
            // anniversaries table, so the query is skipped instead of letting it fail.
            if (!FamilyAnniversariesExists())
            {
                return null;
            }

            using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(
                "SELECT AnniversaryDate, IncludeInCalendar FROM familyanniversaries WHERE FamilyId = @f AND AnniversaryDate IS NOT NULL;", MelronorConnection))
            {
                command.Parameters.AddWithValue("@f", familyId);
                using (MySqlConnector.MySqlDataReader reader = command.ExecuteReader())
                {
                    // Only the first row with a date is used, and rows whose date is NULL are left
                    // out by the query.
                    if (!reader.Read())
                    {
                        return null;
                    }

                    // The result carries no id, names or person ids, so callers can tell it apart
                    // from a real couple by Id and the person ids being 0.
                    return new Couple
                    {
                        AnniversaryDate = reader.GetDateTime(0).Date,
                        IncludeInCalendar = !reader.IsDBNull(1) && Convert.ToBoolean(reader.GetValue(1)),
                        HusbandFamilyId = familyId,
                        WifeFamilyId = familyId
                    };
                }
            }
        }

        private bool FamilyAnniversariesExists()
        {
            using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(
                "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = 'familyanniversaries';", MelronorConnection))
            {
                // Checks only the current schema from DATABASE(). Any count above zero means the
                // table exists.
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        private void WriteFamilyAnniversary(int familyId, DateTime? date, bool include)
        {
            // Does nothing for household 0 or when the table is missing, so callers can pass a
            // spouse's household without checking it first.
            if (familyId <= 0 || !FamilyAnniversariesExists())
            {
                return;
            }

            using (MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(
                "INSERT INTO familyanniversaries (FamilyId, AnniversaryDate, IncludeInCalendar, CreatedAt, UpdatedAt) VALUES (@f, @d, @i, NOW(), NOW()) ON DUPLICATE KEY UPDATE AnniversaryDate = VALUES(AnniversaryDate), IncludeInCalendar = VALUES(IncludeInCalendar), UpdatedAt = NOW();", MelronorConnection))
            {
                command.Parameters.AddWithValue("@f", familyId);
                // A null date is written as NULL, so clearing the date on a couple also clears it
                // on the household.
                command.Parameters.AddWithValue("@d", date.HasValue ? date.Value.Date : (object)DBNull.Value);
                command.Parameters.AddWithValue("@i", include);
                command.ExecuteNonQuery();
            }
        }
    }
}
