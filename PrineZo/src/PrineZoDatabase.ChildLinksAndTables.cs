/*
 * Keeps the children and authorized_pickup tables; it reads, adds and lists their rows, matches
 * child and pickup names to people records, and builds the phone list for a nursery page. Every
 * database method connects through ConnectToMySqlDatabase, works on the shared MelronorConnection,
 * and disconnects before returning, so table setup is called before a method opens its own
 * connection. Name matching runs from TryUniquePerson and DescribeUnmatched through NameMatches,
 * PeopleNamed and BirthAgrees, using a caller-supplied people list and a set of person IDs already
 * taken. Nursery phones come from the adult who checked the child in, or else from household
 * guardians and then pickups, with numbers deduplicated after normalization.
 */
using System;
using System.Linq;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Returns one NameLinkRow per children row for name matching, with NULL columns read as 0,
        /// empty text or a null birth date. If connecting fails the list is empty; if a read fails
        /// partway, the error is logged and the rows read so far are still returned.
        /// </summary>
        private System.Collections.Generic.List<NameLinkRow> ReadChildNameLinks()
        {
            System.Collections.Generic.List<NameLinkRow> Result = new System.Collections.Generic.List<NameLinkRow>();
            // Runs before connecting because CreateChildrenTable does its own connect and
            // disconnect on the same shared connection; after its first successful setup it
            // returns at once.
            CreateChildrenTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return Result;
            }
            try
            {
                using (MySqlConnector.MySqlCommand Cmd = new MySqlConnector.MySqlCommand(
                    "SELECT id, child_first_name, child_last_name, child_birth_date, person_id FROM children", MelronorConnection))
                {
                    using (MySqlConnector.MySqlDataReader Reader = Cmd.ExecuteReader())
                    {
                        while (Reader.Read())
                        {
                            Result.Add(new NameLinkRow
                            {
                                Id = Reader.IsDBNull(0) ? 0 : Reader.GetInt32(0),
                                FirstName = Reader.IsDBNull(1) ? string.Empty : Reader.GetString(1),
                                LastName = Reader.IsDBNull(2) ? string.Empty : Reader.GetString(2),
                                BirthDate = Reader.IsDBNull(3) ? (System.DateTime?)null : Reader.GetDateTime(3),
                                PersonId = Reader.IsDBNull(4) ? 0 : Reader.GetInt32(4)
                            });
                        }
                    }
                }
            }
            catch (System.Exception Oops)
            {
                SimpleFileLogger.LogError("Could not read child names for People matching", Oops);
            }
            finally
            {
                // The early return above happens before the try, so this disconnect runs only when
                // a connection was made, on success and on failure alike.
                DisconnectFromMySqlDatabase();
            }

            return Result;
        }

        /// <summary>
        /// Follows the same pattern as ReadChildNameLinks, but for authorized_pickup rows. That
        /// table has no birth date column, so BirthDate is not set here; while it stays null,
        /// BirthAgrees accepts any candidate's date and the names alone decide.
        /// </summary>
        private System.Collections.Generic.List<NameLinkRow> ReadPickupNameLinks()
        {
            System.Collections.Generic.List<NameLinkRow> Result = new System.Collections.Generic.List<NameLinkRow>();
            CreateAuthorizedPickupTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return Result;
            }
            try
            {
                using (MySqlConnector.MySqlCommand Cmd = new MySqlConnector.MySqlCommand(
                    "SELECT id, first_name, last_name, person_id FROM authorized_pickup", MelronorConnection))
                {
                    using (MySqlConnector.MySqlDataReader Reader = Cmd.ExecuteReader())
                    {
                        while (Reader.Read())
                        {
                            Result.Add(new NameLinkRow
                            {
                                Id = Reader.IsDBNull(0) ? 0 : Reader.GetInt32(0),
                                FirstName = Reader.IsDBNull(1) ? string.Empty : Reader.GetString(1),
                                LastName = Reader.IsDBNull(2) ? string.Empty : Reader.GetString(2),
                                PersonId = Reader.IsDBNull(3) ? 0 : Reader.GetInt32(3)
                            });
                        }
                    }
                }
            }
            catch (System.Exception Oops)
            {
                SimpleFileLogger.LogError("Could not read pickup names for People matching", Oops);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return Result;
        }

        /// <summary>
        /// Succeeds only when exactly one unused person with a positive ID matches the row's name
        /// and birth date; no match and an ambiguous match both return false with personId 0.
        /// Example: two people named "Ana Ruiz" with no stored birth dates give two matches, so no
        /// link is made.
        /// </summary>
        private static bool TryUniquePerson(System.Collections.Generic.List<PeopleDatabase.Person> people, System.Collections.Generic.HashSet<int> used, NameLinkRow row, out int personId)
        {
            personId = 0;
            System.Collections.Generic.List<PeopleDatabase.Person> Matches = NameMatches(people, used, row);
            if (Matches.Count != 1)
            {
                return false;
            }

            personId = Matches[0].PersonId;
            return personId > 0;
        }

        /// <summary>
        /// Explains why a row was left unlinked by repeating the checks of NameMatches one at a
        /// time. PeopleNamed ignores used IDs and birth dates, while NameMatches applies both, so
        /// comparing the two results tells the cases apart.
        /// </summary>
        private static UnmatchedCheckInPerson DescribeUnmatched(System.Collections.Generic.List<PeopleDatabase.Person> people, System.Collections.Generic.HashSet<int> used, NameLinkRow row, bool isPickup)
        {
            string First = (row.FirstName ?? string.Empty).Trim();
            string Last = (row.LastName ?? string.Empty).Trim();
            string Reason;
            // Uses the same trimmed-empty test as NameMatches, so a missing first or last name is
            // reported before any lookup is done.
            if (First.Length == 0 || Last.Length == 0)
            {
                Reason = "the name is incomplete";
            }
            else
            {
                System.Collections.Generic.List<PeopleDatabase.Person> SameName = PeopleNamed(people, First, Last);
                System.Collections.Generic.List<PeopleDatabase.Person> FreeMatches = NameMatches(people, used, row);
                if (SameName.Count == 0)
                {
                    Reason = "no person has this first and last name";
                }
                else if (FreeMatches.Count == 1)
                {
                    // Exactly one free match means the name and birth date fit and the person is
                    // unused, which is the outcome that lets TryUniquePerson link the row when
                    // given the same used set.
                    Reason = "the matching person could not be saved on this record";
                }
                else if (FreeMatches.Count > 1)
                {
                    Reason = "more than one person has this name";
                }
                else if (FreeMatches.Count == 0 && SameName.Exists(person => used.Contains(person.PersonId)))
                {
                    // Reached only when there is no free match; this branch is chosen when at
                    // least one same-named person's ID is already in used.
                    Reason = "the person with this name is already linked to another child or pickup";
                }
                else
                {
                    // Remaining case: same-named people exist and none is in used, yet none passed
                    // NameMatches, which drops people with a PersonId of zero or less as well as
                    // those whose birth date disagrees.
                    Reason = "the birth date does not match the person with this name";
                }
            }

            return new UnmatchedCheckInPerson
            {
                IsPickup = isPickup,
                RecordId = row.Id,
                FirstName = First,
                LastName = Last,
                Reason = Reason
            };
        }

        /// <summary>
        /// Returns people whose trimmed name matches case-insensitively, who are not yet used, who
        /// have a positive PersonId, and whose birth date agrees with the row's. The list is empty
        /// when either trimmed name on the row is blank.
        /// </summary>
        private static System.Collections.Generic.List<PeopleDatabase.Person> NameMatches(System.Collections.Generic.List<PeopleDatabase.Person> people, System.Collections.Generic.HashSet<int> used, NameLinkRow row)
        {
            System.Collections.Generic.List<PeopleDatabase.Person> Matches = new System.Collections.Generic.List<PeopleDatabase.Person>();
            string First = (row.FirstName ?? string.Empty).Trim();
            string Last = (row.LastName ?? string.Empty).Trim();
            if (First.Length == 0 || Last.Length == 0)
            {
                return Matches;
            }

            foreach (PeopleDatabase.Person Candidate in PeopleNamed(people, First, Last))
            {
                // Skipping used IDs keeps one person from being linked to two rows in the same
                // pass, provided the caller adds each linked ID to used.
                if (Candidate.PersonId <= 0 || used.Contains(Candidate.PersonId))
                {
                    continue;
                }

                if (BirthAgrees(row.BirthDate, Candidate.BirthDate))
                {
                    Matches.Add(Candidate);
                }
            }

            return Matches;
        }

        /// <summary>
        /// Compares trimmed names with OrdinalIgnoreCase, so " ana " and "ANA" match but accented
        /// and unaccented spellings do not. The caller must pass first and last already trimmed.
        /// </summary>
        private static System.Collections.Generic.List<PeopleDatabase.Person> PeopleNamed(System.Collections.Generic.List<PeopleDatabase.Person> people, string first, string last)
        {
            System.Collections.Generic.List<PeopleDatabase.Person> Matches = new System.Collections.Generic.List<PeopleDatabase.Person>();
            foreach (PeopleDatabase.Person Candidate in people)
            {
                if (!string.Equals((Candidate.FirstName ?? string.Empty).Trim(), first, System.StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (!string.Equals((Candidate.LastName ?? string.Empty).Trim(), last, System.StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                Matches.Add(Candidate);
            }

            return Matches;
        }

        /// <summary>
        /// A missing or placeholder date on either side counts as agreement, so only two real dates
        /// can rule a candidate out. Dates are compared by calendar day: 2019-03-04 10:00 agrees
        /// with 2019-03-04 00:00 but not with 2019-03-05.
        /// </summary>
        private static bool BirthAgrees(System.DateTime? childBirth, System.DateTime? personBirth)
        {
            if (!IsStoredDate(childBirth) || !IsStoredDate(personBirth))
            {
                return true;
            }

            return childBirth.Value.Date == personBirth.Value.Date;
        }

        /// <summary>
        /// Dates before 1900, such as DateTime.MinValue, count as not stored.
        /// </summary>
        private static bool IsStoredDate(System.DateTime? value)
        {
            return value.HasValue && value.Value.Year >= 1900;
        }

        /// <summary>
        /// Lowercases with the invariant culture and looks for each keyword as a substring, so
        /// "Grandmother" matches through "mother" and "Head of Household" through "head". A blank
        /// or null role is never a guardian.
        /// </summary>
        private static bool IsGuardianRole(string role)
        {
            string Normalized = (role ?? string.Empty).Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (Normalized.Length == 0)
            {
                return false;
            }

            foreach (string Keyword in new[] { "parent", "guardian", "mother", "father", "mom", "dad", "head", "spouse", "husband", "wife" })
            {
                if (Normalized.Contains(Keyword, System.StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gives the trimmed full name, then a space and the trimmed cell phone when the phone is
        /// not blank.
        /// </summary>
        private static string PersonLine(PeopleDatabase.Person person)
        {
            string Name = ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
            if (string.IsNullOrWhiteSpace(person.CellPhone))
            {
                return Name;
            }

            return Name + " " + person.CellPhone.Trim();
        }

        /// <summary>
        /// Returns the numbers a nursery page may call for this child. The adult who checked the
        /// child in comes first, and if that person has a usable cell phone, they are the only
        /// entry returned. Otherwise the list is rebuilt from household guardians and then
        /// authorized pickups, with each number appearing once after normalization.
        /// </summary>
        public System.Collections.Generic.List<NurseryPagePhone> PhonesForNurseryPage(Child child)
        {
            System.Collections.Generic.List<NurseryPagePhone> Result = new System.Collections.Generic.List<NurseryPagePhone>();
            System.Collections.Generic.HashSet<string> Seen = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);
            int CheckedInBy = PersonWhoCheckedChildIn(child);
            // 0 means no adult could be confirmed; PersonWhoCheckedChildIn returns only someone
            // who is a household guardian or an authorized pickup.
            if (CheckedInBy > 0)
            {
                PeopleDatabase.Person Checker = PeopleDatabase.Instance.GetPersonById(CheckedInBy, false);
                // GetPersonById's result is used only when it carries a positive PersonId.
                if (Checker.PersonId > 0)
                {
                    TryAddNurseryPhone(Result, Seen, PersonDisplayName(Checker), Checker.CellPhone);
                }
            }

            // A checker without a usable phone leaves Result empty, so the method falls through to
            // the broader list.
            if (Result.Count > 0)
            {
                return Result;
            }

            // Guardians are added before pickups, so when a guardian and a pickup share a number,
            // the guardian's name is the one shown.
            Result = new System.Collections.Generic.List<NurseryPagePhone>();
            Seen = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);
            AddGuardianPhones(child, Result, Seen);
            AddPickupPhones(child, Result, Seen);
            return Result;
        }

        /// <summary>
        /// Finds the person ID of the adult who checked this child in, or 0 if there is none. It
        /// first maps children.checked_in_by, a user ID, to that user's person record. If that does
        /// not yield a household guardian or pickup, it falls back to the newest open row in
        /// child_checkins; either candidate must differ from the child's own person ID.
        /// </summary>
        private int PersonWhoCheckedChildIn(Child child)
        {
            int Candidate = 0;
            int UserId = ReadCheckedInByUserId(child.ID);
            if (UserId > 0)
            {
                UsersDatabase.User? User = new UsersDatabase().GetUserById(UserId);
                // A user whose person record is the child's own is not taken as the checker.
                if (User.HasValue && User.Value.PersonId > 0 && User.Value.PersonId != child.PersonId)
                {
                    Candidate = User.Value.PersonId;
                }
            }

            if (Candidate > 0 && IsHouseholdOrPickupAdult(child, Candidate))
            {
                return Candidate;
            }

            // The fallback query is keyed by the child's person ID, so a child without one has
            // nothing more to try.
            if (child.PersonId <= 0)
            {
                return 0;
            }

            int QueuedPersonId = ReadOpenCheckInByPersonId(child.PersonId);
            if (QueuedPersonId > 0 && QueuedPersonId != child.PersonId && IsHouseholdOrPickupAdult(child, QueuedPersonId))
            {
                return QueuedPersonId;
            }

            return 0;
        }

        /// <summary>
        /// Reads children.checked_in_by for one row as a user ID. A non-positive ID, a failed
        /// connection, a null or DBNull result, or a query error all give 0; the query error is
        /// also logged.
        /// </summary>
        private int ReadCheckedInByUserId(int childId)
        {
            if (childId <= 0)
            {
                return 0;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                using (MySqlConnector.MySqlCommand Cmd = new MySqlConnector.MySqlCommand(
                    "SELECT checked_in_by FROM children WHERE id = @id LIMIT 1;", MelronorConnection))
                {
                    Cmd.Parameters.AddWithValue("@id", childId);
                    object Stored = MemberFieldRead.Value(Cmd);
                    if (Stored == null || Stored == System.DBNull.Value)
                    {
                        return 0;
                    }

                    // Convert.ToInt32 accepts whatever numeric type the driver returns for the INT
                    // column.
                    return System.Convert.ToInt32(Stored);
                }
            }
            catch (System.Exception Oops)
            {
                SimpleFileLogger.LogError("Nursery page could not read who checked the child in", Oops);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns checked_in_by_person_id from this child's newest open check-in, or 0 if there is
        /// none. Open means checked_in is 1 and checked_out is 0 or NULL; rows without a checker
        /// are filtered out before ORDER BY picks the latest date_checked_in.
        /// </summary>
        private int ReadOpenCheckInByPersonId(int childPersonId)
        {
            if (childPersonId <= 0)
            {
                return 0;
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                // child_checkins may not exist in this schema, so its presence is checked in
                // information_schema first; without this check, the query below would throw and
                // the error would be logged.
                using (MySqlConnector.MySqlCommand ExistsCmd = new MySqlConnector.MySqlCommand(
                    "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'child_checkins';", MelronorConnection))
                {
                    object? Exists = ExistsCmd.ExecuteScalar();
                    if (Exists == null || Exists == System.DBNull.Value || System.Convert.ToInt32(Exists) == 0)
                    {
                        return 0;
                    }
                }

                using (MySqlConnector.MySqlCommand Cmd = new MySqlConnector.MySqlCommand(
                    @"SELECT checked_in_by_person_id FROM child_checkins
                      WHERE child_person_id = @id AND checked_in = 1 AND (checked_out = 0 OR checked_out IS NULL)
                        AND checked_in_by_person_id IS NOT NULL
                      ORDER BY date_checked_in DESC LIMIT 1;", MelronorConnection))
                {
                    Cmd.Parameters.AddWithValue("@id", childPersonId);
                    object? Stored = Cmd.ExecuteScalar();
                    if (Stored == null || Stored == System.DBNull.Value)
                    {
                        return 0;
                    }

                    return System.Convert.ToInt32(Stored);
                }
            }
            catch (System.Exception Oops)
            {
                SimpleFileLogger.LogError("Nursery page could not read the check-in record", Oops);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// True when personId is a guardian-role member of the child's family, or matches one of
        /// the child's authorized pickups by PersonId or, failing that, by full name compared
        /// case-insensitively. The name check lets a pickup entered without a person link still
        /// count. A non-positive personId always gives false.
        /// </summary>
        private bool IsHouseholdOrPickupAdult(Child child, int personId)
        {
            if (personId <= 0)
            {
                return false;
            }

            if (child.PersonId > 0)
            {
                PeopleDatabase.Person ChildPerson = PeopleDatabase.Instance.GetPersonById(child.PersonId, false);
                if (ChildPerson.FamilyId > 0)
                {
                    foreach (PeopleDatabase.Person Member in PeopleDatabase.Instance.GetPeopleByFamilyId(ChildPerson.FamilyId))
                    {
                        if (Member.PersonId == personId && IsGuardianRole(Member.FamilyRole))
                        {
                            return true;
                        }
                    }
                }
            }

            PeopleDatabase.Person Candidate = PeopleDatabase.Instance.GetPersonById(personId, false);
            // PersonDisplayName falls back to PreferredName when first and last names are blank,
            // so such a candidate is compared to each pickup's full name using the preferred name.
            string CandidateName = PersonDisplayName(Candidate);
            foreach (AuthorizedPickup Pickup in ReturnAuthorizedPickupsFromIDs(child.AuthorizedPickupIds, false))
            {
                if (Pickup.PersonId == personId)
                {
                    return true;
                }

                string PickupName = ((Pickup.FirstName ?? string.Empty) + " " + (Pickup.LastName ?? string.Empty)).Trim();
                // An empty candidate name would equal a pickup with no name, so that case is
                // excluded.
                if (CandidateName.Length > 0 && string.Equals(PickupName, CandidateName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the cell phone of each family member whose role reads as a guardian, skipping the
        /// child and any record without a positive ID. Nothing is added when the child has no
        /// person record or that record has no family.
        /// </summary>
        private void AddGuardianPhones(Child child, System.Collections.Generic.List<NurseryPagePhone> phones, System.Collections.Generic.HashSet<string> seen)
        {
            if (child.PersonId <= 0)
            {
                return;
            }

            PeopleDatabase.Person ChildPerson = PeopleDatabase.Instance.GetPersonById(child.PersonId, false);
            if (ChildPerson.PersonId <= 0 || ChildPerson.FamilyId <= 0)
            {
                return;
            }

            foreach (PeopleDatabase.Person Member in PeopleDatabase.Instance.GetPeopleByFamilyId(ChildPerson.FamilyId))
            {
                if (Member.PersonId <= 0 || Member.PersonId == child.PersonId || !IsGuardianRole(Member.FamilyRole))
                {
                    continue;
                }

                TryAddNurseryPhone(phones, seen, PersonDisplayName(Member), Member.CellPhone);
            }
        }

        /// <summary>
        /// Tries one phone per authorized pickup of the child. A pickup linked to a person other
        /// than the child offers that person's cell phone and display name; if that adds no number,
        /// the pickup's own phone and name are tried instead.
        /// </summary>
        private void AddPickupPhones(Child child, System.Collections.Generic.List<NurseryPagePhone> phones, System.Collections.Generic.HashSet<string> seen)
        {
            foreach (AuthorizedPickup Pickup in ReturnAuthorizedPickupsFromIDs(child.AuthorizedPickupIds, false))
            {
                // Skips only entries that have both a non-positive ID and a blank first name;
                // either a positive ID or a first name is enough to keep the entry.
                if (Pickup.ID <= 0 && string.IsNullOrWhiteSpace(Pickup.FirstName))
                {
                    continue;
                }

                if (Pickup.PersonId > 0 && Pickup.PersonId != child.PersonId)
                {
                    PeopleDatabase.Person PickupPerson = PeopleDatabase.Instance.GetPersonById(Pickup.PersonId, false);
                    // TryAddNurseryPhone returns false for a blank or already-listed number, and
                    // that is what sends control on to the pickup's own phone below.
                    if (PickupPerson.PersonId > 0 && TryAddNurseryPhone(phones, seen, PersonDisplayName(PickupPerson), PickupPerson.CellPhone))
                    {
                        continue;
                    }
                }

                string PickupDisplay = ((Pickup.FirstName ?? string.Empty) + " " + (Pickup.LastName ?? string.Empty)).Trim();
                TryAddNurseryPhone(phones, seen, PickupDisplay, Pickup.Phone);
            }
        }

        /// <summary>
        /// Adds an entry only when the normalized number is non-empty and not already in seen;
        /// seen.Add both tests and records the number. A blank display name is replaced by the
        /// normalized number. Returns whether an entry was added.
        /// </summary>
        private static bool TryAddNurseryPhone(System.Collections.Generic.List<NurseryPagePhone> phones, System.Collections.Generic.HashSet<string> seen, string displayName, string rawPhone)
        {
            string Normalized = NotificationsDatabase.Instance.NormalizePhone(rawPhone ?? string.Empty);
            if (string.IsNullOrEmpty(Normalized) || !seen.Add(Normalized))
            {
                return false;
            }

            string Display = string.IsNullOrWhiteSpace(displayName) ? Normalized : displayName.Trim();
            phones.Add(new NurseryPagePhone(Display, Normalized));
            return true;
        }

        /// <summary>
        /// Joins and trims first and last name; PreferredName is used only when both are blank.
        /// Example: first null, last null and preferred "Sam" give "Sam".
        /// </summary>
        private static string PersonDisplayName(PeopleDatabase.Person person)
        {
            string Result = ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
            if (Result.Length == 0)
            {
                Result = (person.PreferredName ?? string.Empty).Trim();
            }

            return Result;
        }


        #region Public Methods

        /// <summary>
        /// Creates the children table once. _childrenTableReady is set only after the table, the
        /// extra column, the person_id link and both indexes succeed, so any failure or failed
        /// connection leaves it false and the next call tries again.
        /// </summary>
        public void CreateChildrenTable()
        {
            if (_childrenTableReady)
            {
                return;
            }

            // The people table is set up first, before this table's person_id column is ensured
            // below.
            PeopleDatabase.Instance.CreatePeopleTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                string CreateTable = "CREATE TABLE IF NOT EXISTS children (" +
                    "id INT AUTO_INCREMENT PRIMARY KEY, " +
                    "child_first_name VARCHAR(255), " +
                    "child_last_name VARCHAR(255), " +
                    "child_birth_date DATETIME, " +
                    "child_gender VARCHAR(255), " +
                    "authorized_pickup_ids VARCHAR(255), " +
                    "checked_in BOOLEAN, " +
                    "checked_in_by INT, " +
                    "checked_out BOOLEAN, " +
                    "checked_out_by INT, " +
                    "date_checked_in DATETIME, " +
                    "date_checked_out DATETIME, " +
                    "room_name VARCHAR(255), " +
                    "room_location VARCHAR(255), " +
                    "teacher_first_name VARCHAR(255), " +
                    "teacher_last_name VARCHAR(255), " +
                    "allergies VARCHAR(255), " +
                    "medical VARCHAR(255), " +
                    "matching_number INT, " +
                    "creation_date DATETIME, " +
                    "photo BLOB);";
                using (MySqlConnector.MySqlCommand Cmd = new MySqlConnector.MySqlCommand(CreateTable, MelronorConnection))
                {
                    TryEnsureTable(Cmd);
                }

                // CREATE TABLE IF NOT EXISTS leaves an existing table as it is, so columns and
                // indexes not in the statement above are handled by these separate calls.
                TryAddColumn(MelronorConnection, "children", "sunday_school_class_id", "INT NULL");
                EnsureNullablePersonIdColumn(MelronorConnection, "children", "fk_children_person");
                // Both indexes cover only the first 64 characters of the VARCHAR(255) name
                // columns.
                TryAddIndex(MelronorConnection, "children", "idx_children_last_first", "ALTER TABLE children ADD INDEX idx_children_last_first (child_last_name(64), child_first_name(64))");
                TryAddIndex(MelronorConnection, "children", "idx_children_first_name", "ALTER TABLE children ADD INDEX idx_children_first_name (child_first_name(64))");
                _childrenTableReady = true;
            }
            catch (Exception Oops)
            {
                SimpleFileLogger.LogError("Create children table in database Error", Oops);
            }

            // The catch swallows errors, so this disconnect runs after both success and failure.
            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Uses the same once-only pattern as CreateChildrenTable, for authorized_pickup: the ready
        /// flag is set only after the table and its person_id column are ensured.
        /// </summary>
        public void CreateAuthorizedPickupTable()
        {
            if (_authorizedPickupTableReady)
            {
                return;
            }

            PeopleDatabase.Instance.CreatePeopleTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                string CreateTable = "CREATE TABLE IF NOT EXISTS authorized_pickup (" +
                    "id INT AUTO_INCREMENT PRIMARY KEY, " +
                    "first_name VARCHAR(255), " +
                    "last_name VARCHAR(255), " +
                    "phone VARCHAR(255), " +
                    "email VARCHAR(255), " +
                    "relationship VARCHAR(255), " +
                    "child_ids VARCHAR(255), " +
                    "creation_date DATETIME, " +
                    "photo BLOB);";
                MySqlConnector.MySqlCommand Cmd = new MySqlConnector.MySqlCommand(CreateTable, MelronorConnection);
                TryEnsureTable(Cmd);
                EnsureNullablePersonIdColumn(MelronorConnection, "authorized_pickup", "fk_authorized_pickup_person");
                _authorizedPickupTableReady = true;
            }
            catch (Exception Oops)
            {
                SimpleFileLogger.LogError("Create authorized pickup table in database Error", Oops);
            }

            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Dates before the year 1000 (such as DateTime.MinValue) are stored as NULL;
        /// the readers check IsDBNull.
        /// </summary>
        private static object SqlDate(System.DateTime value)
        {
            // Example: default(DateTime), year 1, becomes DBNull, while 1999-05-02 is stored as
            // given.
            return value.Year >= 1000 ? (object)value : System.DBNull.Value;
        }

        /// <summary>
        /// Inserts the child and returns the new auto-increment id, or 0 when the connection or the
        /// insert fails; insert errors are logged and shown in a dialog. checked_in_by and
        /// checked_out_by are not part of this insert.
        /// </summary>
        public int AddChild(Child child)
        {
            CreateChildrenTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            int NewChildId = 0;
            try
            {
                string InsertData = "INSERT INTO children (child_first_name, child_last_name, child_birth_date, child_gender, authorized_pickup_ids, checked_in, checked_out, date_checked_in, date_checked_out, room_name, room_location, teacher_first_name, teacher_last_name, allergies, medical, matching_number, creation_date, photo, person_id, sunday_school_class_id) " +
                    "VALUES (@childFirstName, @childLastName, @childBirthDate, @childGender,@authorizedPickupIds, @checkedIn, @checkedOut, @dateCheckedIn, @dateCheckedOut, @roomName, @roomLocation, @teacherFirstName, @teacherLastName, @allergies, @medical, @matchingNumber, @creationDate, @photo, @personId, @classId);";
                MySqlConnector.MySqlCommand Cmd = new MySqlConnector.MySqlCommand(InsertData, MelronorConnection);

                Cmd.Parameters.AddWithValue("@childFirstName", child.ChildFirstName);
                Cmd.Parameters.AddWithValue("@childLastName", child.ChildLastName);
                // Dates before year 1000, such as an unset DateTime, go in as NULL through
                // SqlDate; CreationDate below is passed as it is.
                Cmd.Parameters.AddWithValue("@childBirthDate", SqlDate(child.ChildBirthDate));
                Cmd.Parameters.AddWithValue("@childGender", child.ChildGender);
                Cmd.Parameters.AddWithValue("@authorizedPickupIds", child.AuthorizedPickupIds);
                Cmd.Parameters.AddWithValue("@checkedIn", child.CheckedIn);
                Cmd.Parameters.AddWithValue("@checkedOut", child.CheckedOut);
                Cmd.Parameters.AddWithValue("@dateCheckedIn", SqlDate(child.DateCheckedIn));
                Cmd.Parameters.AddWithValue("@dateCheckedOut", SqlDate(child.DateCheckedOut));
                Cmd.Parameters.AddWithValue("@roomName", child.RoomName);
                Cmd.Parameters.AddWithValue("@roomLocation", child.RoomLocation);
                Cmd.Parameters.AddWithValue("@teacherFirstName", child.TeacherFirstName);
                Cmd.Parameters.AddWithValue("@teacherLastName", child.TeacherLastName);
                Cmd.Parameters.AddWithValue("@allergies", child.Allergies);
                Cmd.Parameters.AddWithValue("@medical", child.Medical);
                Cmd.Parameters.AddWithValue("@matchingNumber", child.MatchingNumber);
                Cmd.Parameters.AddWithValue("@creationDate", child.CreationDate);
                Cmd.Parameters.AddWithValue("@photo", ImageToByteArray(child.Photo, 90L));
                // A person or class ID of 0 or less is stored as NULL rather than 0.
                Cmd.Parameters.AddWithValue("@personId", child.PersonId > 0 ? child.PersonId : System.DBNull.Value);
                Cmd.Parameters.AddWithValue("@classId", child.SundaySchoolClassId > 0 ? child.SundaySchoolClassId : System.DBNull.Value);
                Cmd.ExecuteNonQuery();

                // LastInsertedId comes back as a long and is narrowed to int here.
                NewChildId = (int)Cmd.LastInsertedId;
            }
            catch (Exception Oops)
            {
                SimpleFileLogger.LogError("Add child to database Error", Oops);
                OwnedDialog.ShowMessage("Add child to database Error: " + Oops.Message);
            }

            DisconnectFromMySqlDatabase();
            return NewChildId;
        }

        /// <summary>
        /// Either queues the pickup for staff approval or inserts it directly. When
        /// SignedInPickupMustWait is true, the pickup goes through QueuePickupForStaff and the
        /// method returns 0 whether or not queuing worked. Otherwise it inserts the row and returns
        /// the new id, or 0 on failure.
        /// </summary>
        public int AddAuthorizedPickup(AuthorizedPickup authorizedPickup)
        {
            if (SignedInPickupMustWait())
            {
                // The family change table is ensured before this method opens its connection.
                EnsureFamilyChangeTable();
                if (ConnectToMySqlDatabase(ConnectionAuthorization))
                {
                    try
                    {
                        QueuePickupForStaff(authorizedPickup);
                        OwnedDialog.ShowMessage(Strings.Get("Pickup_SentForApproval"));
                    }
                    catch (System.Exception Oops)
                    {
                        SimpleFileLogger.LogError("A pickup person could not be sent for approval.", Oops);
                    }
                    finally
                    {
                        DisconnectFromMySqlDatabase();
                    }
                }

                return 0;
            }

            CreateAuthorizedPickupTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            int NewAuthorizedPickupId = 0;
            try
            {
                string InsertData = "INSERT INTO authorized_pickup (first_name, last_name, phone, email, relationship, child_ids, creation_date, photo, person_id) " +
                    "VALUES (@firstName, @lastName, @phone, @email, @relationship, @childIds, @creationDate, @photo, @personId);";
                MySqlConnector.MySqlCommand Cmd =
                    new MySqlConnector.MySqlCommand(InsertData, MelronorConnection);

                Cmd.Parameters.AddWithValue("@firstName", authorizedPickup.FirstName);
                Cmd.Parameters.AddWithValue("@lastName", authorizedPickup.LastName);
                Cmd.Parameters.AddWithValue("@phone", authorizedPickup.Phone);
                Cmd.Parameters.AddWithValue("@email", authorizedPickup.Email);
                Cmd.Parameters.AddWithValue("@relationship", authorizedPickup.Relationship);
                Cmd.Parameters.AddWithValue("@childIds", authorizedPickup.ChildIDs);
                Cmd.Parameters.AddWithValue("@creationDate", authorizedPickup.CreationDate);
                Cmd.Parameters.AddWithValue("@photo", ImageToByteArray(authorizedPickup.Photo, 90L));
                Cmd.Parameters.AddWithValue("@personId", authorizedPickup.PersonId > 0 ? authorizedPickup.PersonId : System.DBNull.Value);
                Cmd.ExecuteNonQuery();

                // The id is taken before the confirmation prompt, so it is already set if a later
                // step throws.
                NewAuthorizedPickupId = (int)Cmd.LastInsertedId;

                PrineZoMain.Instance.PromptForResponse("Authorized Pickup Added", authorizedPickup.FirstName + " " + authorizedPickup.LastName + " was added as an authorized pickup.", "Continue", false, "", "", false, "", false);
            }
            catch (Exception Oops)
            {
                SimpleFileLogger.LogError("Add authorized pickup to database Error", Oops);
                OwnedDialog.ShowMessage("Add authorized pickup to database Error: " + Oops.Message);
            }

            DisconnectFromMySqlDatabase();
            return NewAuthorizedPickupId;
        }



        /// <summary>
        /// Reads every child row into Child values and returns them sorted by last name, then first
        /// name. A failed connection gives an empty list; a read error is logged and shown, and the
        /// rows read before it are still sorted and returned.
        /// </summary>
        public System.Collections.Generic.List<Child> ReturnAllChildren()
        {
            System.Collections.Generic.List<Child> ReturnChildren = new System.Collections.Generic.List<Child>();
            CreateChildrenTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return ReturnChildren;
            }

            try
            {
                string SelectData = "SELECT child_first_name, child_last_name, child_birth_date, child_gender, authorized_pickup_ids, checked_in, checked_out, date_checked_in, date_checked_out, room_name, room_location, teacher_first_name, teacher_last_name, allergies, medical, matching_number, creation_date, photo, id, person_id, sunday_school_class_id FROM children;";
                MySqlConnector.MySqlCommand Cmd = new MySqlConnector.MySqlCommand(SelectData, MelronorConnection);
                MySqlConnector.MySqlDataReader Reader = Cmd.ExecuteReader();
                while (Reader.Read())
                {
                    // Explicit each pass: a previous row's photo/class values must never
                    // carry over into a child that has none.
                    Child Row;
                    Row = default;
                    if (!Reader.IsDBNull(0)) { Row.ChildFirstName = Reader.GetString(0); }
                    if (!Reader.IsDBNull(1)) { Row.ChildLastName = Reader.GetString(1); }
                    if (!Reader.IsDBNull(2)) { Row.ChildBirthDate = Reader.GetDateTime(2); }
                    if (!Reader.IsDBNull(3)) { Row.ChildGender = Reader.GetString(3); }
                    if (!Reader.IsDBNull(4)) { Row.AuthorizedPickupIds = Reader.GetString(4); }
                    if (!Reader.IsDBNull(5)) { Row.CheckedIn = Reader.GetBoolean(5); }
                    if (!Reader.IsDBNull(6)) { Row.CheckedOut = Reader.GetBoolean(6); }
                    if (!Reader.IsDBNull(7)) { Row.DateCheckedIn = Reader.GetDateTime(7); }
                    if (!Reader.IsDBNull(8)) { Row.DateCheckedOut = Reader.GetDateTime(8); }
                    if (!Reader.IsDBNull(9)) { Row.RoomName = Reader.GetString(9); }
                    if (!Reader.IsDBNull(10)) { Row.RoomLocation = Reader.GetString(10); }
                    if (!Reader.IsDBNull(11)) { Row.TeacherFirstName = Reader.GetString(11); }
                    if (!Reader.IsDBNull(12)) { Row.TeacherLastName = Reader.GetString(12); }
                    if (!Reader.IsDBNull(13)) { Row.Allergies = Reader.GetString(13); }
                    if (!Reader.IsDBNull(14)) { Row.Medical = Reader.GetString(14); }
                    if (!Reader.IsDBNull(15)) { Row.MatchingNumber = Reader.GetInt32(15); }
                    if (!Reader.IsDBNull(16)) { Row.CreationDate = Reader.GetDateTime(16); }
                    // Photo bytes from the BLOB column are turned back into an image; a NULL photo
                    // leaves Row.Photo at its default.
                    if (!Reader.IsDBNull(17)) { Row.Photo = ByteArrayToJpegImage((byte[])Reader.GetValue(17)); }
                    // Columns 18 to 20 (id, person_id, sunday_school_class_id) are not read in the
                    // lines above; the reader and the row, passed by reference, go to
                    // ApplyChildLinkColumns.
                    ApplyChildLinkColumns(Reader, ref Row);
                    ReturnChildren.Add(Row);
                }
                Reader.Close();
            }
            catch (Exception Oops)
            {
                SimpleFileLogger.LogError("Return all children from database Error", Oops);
                OwnedDialog.ShowMessage("Return all children from database Error: " + Oops.Message);
            }

            DisconnectFromMySqlDatabase();
            // Sorting happens after disconnecting and uses the default string comparer, so names
            // are ordered by the current culture rather than by ordinal value.
            ReturnChildren = ReturnChildren.OrderBy(c => c.ChildLastName).ThenBy(c => c.ChildFirstName).ToList();
            return ReturnChildren;
        }
        #endregion
    }
}
