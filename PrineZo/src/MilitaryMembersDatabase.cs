/*
 * Stores military member rows in a MySQL table, reads them back for an editing list and for the
 * slide, and gives static helpers for tags, names and the slide rule. Each reading or writing
 * method first calls CreateMilitaryMembersTable, then opens its own connection, runs one command,
 * and disconnects in a finally block. The table step ends by disconnecting, so it has to run
 * before the caller connects. Failures are logged and shown in a dialog, and the method returns
 * -1, false or null.
 */
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// The list of military members and which of them appear on the military slide.
    /// </summary>
    public class MilitaryMembersDatabase : PrineZoDatabase
    {
        // A row shows on the slide when it is flagged to show and its end date,
        // if any, has not yet passed. The status column is not part of the filter.
        public const string SlideFilterSql =
            "m.show_on_slide <> 0 AND (m.end_date IS NULL OR m.end_date >= CURDATE())";

        /// <summary>
        /// One row of military_members, plus SlideName, which is filled in on reads only and is not
        /// written back by Save.
        /// </summary>
        public sealed class MilitaryMember
        {
            public int Id { get; set; }
            public int? PersonId { get; set; }
            public string DisplayName { get; set; } = string.Empty;
            public string RelationshipNote { get; set; } = string.Empty;
            public string Branch { get; set; } = string.Empty;
            public string Rank { get; set; } = string.Empty;
            public string Status { get; set; } = string.Empty;
            public DateTime? StartDate { get; set; }
            public DateTime? EndDate { get; set; }
            /// <summary>
            /// New members default to showing on the slide, matching the column default of 1.
            /// </summary>
            public bool ShowOnSlide { get; set; } = true;
            public int SortOrder { get; set; }
            public string Notes { get; set; } = string.Empty;
            public DateTime CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }

            // Joined from the people table during list reads.
            public string SlideName { get; set; } = string.Empty;
        }

        /// <summary>
        /// A single shared instance. All of its methods go through the connection that the base
        /// class holds.
        /// </summary>
        private static readonly MilitaryMembersDatabase _instance = new();
        public static MilitaryMembersDatabase Instance => _instance;

        /// <summary>
        /// Save accepts a branch only when it matches one of these exactly, by ordinal comparison,
        /// so "army" is refused where "Army" passes.
        /// </summary>
        public static readonly string[] Branches =
        {
            "Army", "Navy", "Air Force", "Marines", "Coast Guard",
            "Space Force", "National Guard", "Reserve", "Other"
        };

        public static readonly string[] Statuses =
        {
            "Active", "Deployed", "Veteran-honored", "Other"
        };

        /// <summary>
        /// Deleting a person sets person_id to NULL and keeps the row, so display_name must be able
        /// to stand alone. updated_at stays NULL until the first update.
        /// </summary>
        public const string CreateTableSql = @"
            CREATE TABLE IF NOT EXISTS military_members (
                id INT AUTO_INCREMENT PRIMARY KEY,
                person_id INT NULL,
                display_name VARCHAR(200) NOT NULL,
                relationship_note VARCHAR(255) NULL,
                branch VARCHAR(50) NOT NULL,
                rank VARCHAR(100) NULL,
                status VARCHAR(50) NOT NULL,
                start_date DATE NULL,
                end_date DATE NULL,
                show_on_slide TINYINT(1) NOT NULL DEFAULT 1,
                sort_order INT NOT NULL DEFAULT 0,
                notes TEXT NULL,
                created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                updated_at DATETIME NULL ON UPDATE CURRENT_TIMESTAMP,
                FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE SET NULL
            )";

        public void CreateMilitaryMembersTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;

            try
            {
                using var command = new MySqlCommand(CreateTableSql, MelronorConnection);
                TryEnsureTable(command);
            }
            catch (Exception ex)
            {
                // Failure here is only logged, with no dialog. The caller then goes on to its own
                // connect and query, which reports any error.
                SimpleFileLogger.LogError("Error creating military_members table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns every row, including hidden and ended ones. Sort order comes first, then name,
        /// then id, so rows that tie on the first two still come back in a fixed order.
        /// </summary>
        public List<MilitaryMember>? ListMembers()
        {
            return QueryMembers(@"
                SELECT m.id, m.person_id, m.display_name, m.relationship_note, m.branch, m.rank, m.status,
                       m.start_date, m.end_date, m.show_on_slide, m.sort_order, m.notes, m.created_at, m.updated_at,
                       p.FirstName, p.LastName, p.PreferredName
                FROM military_members m
                LEFT JOIN people p ON p.PersonId = m.person_id
                ORDER BY m.sort_order, m.display_name, m.id;", "Error reading the military list");
        }

        /// <summary>
        /// This filter matches SlideFilterSql and ShowsOnMilitarySlide. CURDATE is the database
        /// server's date, while ShowsOnMilitarySlide takes today from its caller.
        /// </summary>
        public List<MilitaryMember>? GetSlideMembers()
        {
            return QueryMembers(@"
                SELECT m.id, m.person_id, m.display_name, m.relationship_note, m.branch, m.rank, m.status,
                       m.start_date, m.end_date, m.show_on_slide, m.sort_order, m.notes, m.created_at, m.updated_at,
                       p.FirstName, p.LastName, p.PreferredName
                FROM military_members m
                LEFT JOIN people p ON p.PersonId = m.person_id
                WHERE m.show_on_slide <> 0 AND (m.end_date IS NULL OR m.end_date >= CURDATE())
                ORDER BY m.sort_order, m.display_name, m.id;", "Error reading the military slide list");
        }

        /// <summary>
        /// Returns the new id after an insert, the same id after an update, and -1 for any refusal
        /// or failure. The checks run in this order: edit access, null member, name, branch,
        /// status, dates. Only the first failing check shows its message.
        /// </summary>
        public int Save(MilitaryMember member)
        {
            if (!TeamsEditAccess.CanEdit()) return -1;
            if (member == null) return -1;

            var name = (member.DisplayName ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                OwnedDialog.ShowMessage("Type a name, or choose a person.", "Military", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }
            // Cuts the name to the 200 characters that the display_name column holds.
            if (name.Length > 200) name = name[..200];

            if (!IsListed(Branches, member.Branch))
            {
                OwnedDialog.ShowMessage("Choose a branch.", "Military", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }
            if (!IsListed(Statuses, member.Status))
            {
                OwnedDialog.ShowMessage("Choose a status.", "Military", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }
            // Compares dates without their times. A start and end on the same day pass, and a
            // missing date on either side skips the check.
            if (member.StartDate.HasValue && member.EndDate.HasValue && member.EndDate.Value.Date < member.StartDate.Value.Date)
            {
                OwnedDialog.ShowMessage("The end date is before the start date.", "Military", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }

            // The trimmed name is written back to the caller's object only after every check has
            // passed.
            member.DisplayName = name;
            CreateMilitaryMembersTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return -1;

            try
            {
                // An Id of zero or less means the row has not been saved yet, so it is inserted.
                bool isNew = member.Id <= 0;
                string sql = isNew
                    ? @"
                        INSERT INTO military_members (
                            person_id, display_name, relationship_note, branch, rank, status,
                            start_date, end_date, show_on_slide, sort_order, notes, created_at
                        ) VALUES (
                            @personId, @displayName, @relationshipNote, @branch, @rank, @status,
                            @startDate, @endDate, @showOnSlide, @sortOrder, @notes, CURRENT_TIMESTAMP
                        );"
                    : @"
                        UPDATE military_members SET
                            person_id = @personId,
                            display_name = @displayName,
                            relationship_note = @relationshipNote,
                            branch = @branch,
                            rank = @rank,
                            status = @status,
                            start_date = @startDate,
                            end_date = @endDate,
                            show_on_slide = @showOnSlide,
                            sort_order = @sortOrder,
                            notes = @notes,
                            updated_at = CURRENT_TIMESTAMP
                        WHERE id = @id;";

                using var command = new MySqlCommand(sql, MelronorConnection);
                AddMemberParameters(command, member);
                // Only the UPDATE statement has an @id placeholder, so the parameter is added only
                // in that case.
                if (!isNew) command.Parameters.AddWithValue("@id", member.Id);

                int affected = command.ExecuteNonQuery();
                // LastInsertedId is a long, and here it is narrowed to the int used for ids.
                if (isNew) return (int)command.LastInsertedId;
                // Zero affected rows on an update is taken to mean that no row with this id
                // remains.
                if (affected == 0)
                {
                    OwnedDialog.ShowMessage("That row is no longer on the list.", "Military", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return -1;
                }
                return member.Id;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving a military member", ex);
                OwnedDialog.ShowMessage($"Error saving a military member: {ex.Message}", "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns true only when a row was removed. It returns false for no edit access, an id of
        /// zero or less, an id that is not found, or an error.
        /// </summary>
        public bool Delete(int id)
        {
            if (!TeamsEditAccess.CanEdit()) return false;
            if (id <= 0) return false;

            CreateMilitaryMembersTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;

            try
            {
                using var command = new MySqlCommand("DELETE FROM military_members WHERE id = @id;", MelronorConnection);
                command.Parameters.AddWithValue("@id", id);
                return command.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error removing a military member", ex);
                OwnedDialog.ShowMessage($"Error removing a military member: {ex.Message}", "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        #region Collector support

        /// <summary>
        /// Is this membership tag a military one? The branch names and the
        /// general military tags count; anything else does not.
        /// </summary>
        public static bool IsMilitaryTag(string tag)
        {
            // Works on the key that HeaderKey makes from the tag, and a null tag is treated as
            // empty. Any key not listed here, "other" among them, is not a military tag.
            return MembershipText.HeaderKey(tag ?? string.Empty) switch
            {
                "military" or "militarymember" or "militarymembers"
                    or "army" or "navy" or "airforce" or "usmc" or "marines" or "marinecorps"
                    or "uscg" or "coastguard" or "ussf" or "spaceforce"
                    or "nationalguard" or "reserve" or "reserves" => true,
                _ => false,
            };
        }

        /// <summary>
        /// The branch a tag means, written one clean way once the tag is
        /// reduced to its text key.
        /// </summary>
        public static string CanonicalBranch(string tag)
        {
            // Every result is a member of Branches, so the output always passes the branch check
            // in Save. Unknown keys, and general ones such as "military", fall back to "Other".
            return MembershipText.HeaderKey(tag ?? string.Empty) switch
            {
                "army" => "Army",
                "navy" => "Navy",
                "airforce" => "Air Force",
                "usmc" or "marines" or "marinecorps" => "Marines",
                "uscg" or "coastguard" => "Coast Guard",
                "ussf" or "spaceforce" => "Space Force",
                "nationalguard" => "National Guard",
                "reserves" or "reserve" => "Reserve",
                "other" => "Other",
                _ => "Other",
            };
        }

        /// <summary>
        /// Does a row with these values appear on the slide? It must be flagged
        /// to show, and its end date, if any, must not be before today.
        /// </summary>
        public static bool ShowsOnMilitarySlide(bool showOnSlide, DateTime? endDate, DateTime today)
        {
            if (!showOnSlide) return false;
            if (!endDate.HasValue) return true;
            // Only the dates are compared, so a row whose end date is today still shows for the
            // whole of today.
            return endDate.Value.Date >= today.Date;
        }

        /// <summary>
        /// The name a row shows under: the typed one if there is one, otherwise
        /// the name of the linked person.
        /// </summary>
        public static string SlideNameFor(string displayName, string preferredName, string firstName, string lastName)
        {
            // A typed name always wins, even when a person is linked.
            if (!string.IsNullOrWhiteSpace(displayName)) return displayName.Trim();
            // The preferred name replaces the first name when it is not blank. The last name is
            // used either way.
            var first = string.IsNullOrWhiteSpace(preferredName) ? (firstName ?? string.Empty) : preferredName;
            // The outer Trim removes the joining space when one part is empty. A first name of ""
            // and a last name of "Lee" give "Lee", and all-blank parts give "".
            return (first.Trim() + " " + (lastName ?? string.Empty).Trim()).Trim();
        }

        /// <summary>
        /// Is this value exactly one of the allowed ones?
        /// </summary>
        public static bool IsListed(IReadOnlyList<string> allowed, string value)
        {
            // A null list, or a null or whitespace value, is never listed.
            if (allowed == null || string.IsNullOrWhiteSpace(value)) return false;
            foreach (var candidate in allowed)
            {
                if (string.Equals(candidate, value, StringComparison.Ordinal)) return true;
            }
            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null when the connection or the query fails, and an empty list when there are no
        /// rows, so callers can tell the two apart.
        /// </summary>
        private List<MilitaryMember>? QueryMembers(string sql, string errorTitle)
        {
            var members = new List<MilitaryMember>();
            CreateMilitaryMembersTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return null;

            try
            {
                using var command = new MySqlCommand(sql, MelronorConnection);
                // The reader and command are disposed when the try block ends, before the finally
                // block disconnects.
                using var reader = command.ExecuteReader();
                while (reader.Read()) members.Add(ReadMember(reader));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(errorTitle, ex);
                OwnedDialog.ShowMessage($"{errorTitle}: {ex.Message}", "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return members;
        }

        private static MilitaryMember ReadMember(MySqlDataReader reader)
        {
            int personIdOrdinal = reader.GetOrdinal("person_id");

            var member = new MilitaryMember
            {
                Id = reader.GetInt32("id"),
                PersonId = reader.IsDBNull(personIdOrdinal) ? null : reader.GetInt32(personIdOrdinal),
                DisplayName = ReadString(reader, "display_name"),
                RelationshipNote = ReadString(reader, "relationship_note"),
                Branch = ReadString(reader, "branch"),
                Rank = ReadString(reader, "rank"),
                Status = ReadString(reader, "status"),
                StartDate = ReadDate(reader, "start_date"),
                EndDate = ReadDate(reader, "end_date"),
                ShowOnSlide = ReadFlag(reader, "show_on_slide"),
                SortOrder = reader.GetInt32("sort_order"),
                Notes = ReadString(reader, "notes"),
                CreatedAt = reader.GetDateTime("created_at"),
                UpdatedAt = ReadDate(reader, "updated_at"),
            };

            // With no linked person, the LEFT JOIN gives NULL name columns, and ReadString turns
            // these into empty strings, so SlideName falls back to DisplayName alone.
            member.SlideName = SlideNameFor(
                member.DisplayName,
                ReadString(reader, "PreferredName"),
                ReadString(reader, "FirstName"),
                ReadString(reader, "LastName"));

            return member;
        }

        private static void AddMemberParameters(MySqlCommand command, MilitaryMember member)
        {
            // A PersonId of zero or less is stored as NULL, the same as no linked person.
            command.Parameters.AddWithValue("@personId", member.PersonId.HasValue && member.PersonId.Value > 0 ? member.PersonId.Value : DBNull.Value);
            command.Parameters.AddWithValue("@displayName", member.DisplayName);
            command.Parameters.AddWithValue("@relationshipNote", BlankToNull(member.RelationshipNote, 255));
            command.Parameters.AddWithValue("@branch", member.Branch);
            command.Parameters.AddWithValue("@rank", BlankToNull(member.Rank, 100));
            command.Parameters.AddWithValue("@status", member.Status);
            // Only the date part is sent, to match the DATE columns.
            command.Parameters.AddWithValue("@startDate", member.StartDate.HasValue ? member.StartDate.Value.Date : DBNull.Value);
            command.Parameters.AddWithValue("@endDate", member.EndDate.HasValue ? member.EndDate.Value.Date : DBNull.Value);
            command.Parameters.AddWithValue("@showOnSlide", member.ShowOnSlide ? 1 : 0);
            command.Parameters.AddWithValue("@sortOrder", member.SortOrder);
            // A maxLength of 0 means no cut, because notes is a TEXT column.
            command.Parameters.AddWithValue("@notes", BlankToNull(member.Notes, 0));
        }

        /// <summary>
        /// Blank or whitespace-only text becomes NULL. Other text is trimmed and then cut to
        /// maxLength when that is above 0, so a 120-character rank is stored as its first 100
        /// characters.
        /// </summary>
        private static object BlankToNull(string value, int maxLength)
        {
            var trimmed = (value ?? string.Empty).Trim();
            if (trimmed.Length == 0) return DBNull.Value;
            if (maxLength > 0 && trimmed.Length > maxLength) trimmed = trimmed[..maxLength];
            return trimmed;
        }

        private static string ReadString(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }

        private static DateTime? ReadDate(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? null : reader.GetDateTime(ordinal);
        }

        private static bool ReadFlag(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            if (reader.IsDBNull(ordinal)) return false;
            // Convert.ToInt32 accepts whichever numeric or boolean type the driver returns for
            // TINYINT(1), and any nonzero value counts as true.
            return Convert.ToInt32(reader.GetValue(ordinal)) != 0;
        }

        #endregion
    }
}
