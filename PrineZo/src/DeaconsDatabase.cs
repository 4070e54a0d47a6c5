using MySqlConnector;
using System.Data;

namespace PrineZo
{
    /// <summary>
    /// Database access for church deacons: the <c>deacon_assignments</c> table, which records
    /// who holds each deacon post and over which dates, and the <c>deacon_month_rotation</c>
    /// table, which holds the ordered roster of monthly deacons.
    /// </summary>
    public class DeaconsDatabase : PrineZoDatabase
    {
        /// <summary>
        /// A single shared instance. Every method opens and closes the inherited connection itself,
        /// so calls should not overlap.
        /// </summary>
        public static DeaconsDatabase Instance { get { return _instance; } }
        private static readonly DeaconsDatabase _instance = new DeaconsDatabase();

        /// <summary>
        /// One row of the deacon_assignments table: who holds which post, and the date
        /// range over which they held it.
        /// </summary>
        public struct DeaconAssignment
        {
            public int AssignmentId { get; set; }
            public int PersonId { get; set; }
            public string Position { get; set; }
            public string PositionDescription { get; set; }
            public DateTime? StartDate { get; set; }
            public DateTime? EndDate { get; set; }
            public string Notes { get; set; }
            public DateTime CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
        }

        /// <summary>
        /// Creates the deacon_assignments table if it does not already exist.
        /// </summary>
        public void CreateDeaconAssignmentsTable()
        {
            // On a failed connection this returns without logging. Later calls in the class then
            // hit their own connection check.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // ON DELETE CASCADE so a removed person does not strand phantom deacons.
                string createTableQuery = @"
                    CREATE TABLE IF NOT EXISTS deacon_assignments (
                        assignment_id INT AUTO_INCREMENT PRIMARY KEY,
                        person_id INT NOT NULL,
                        position VARCHAR(100) NOT NULL,
                        position_description TEXT,
                        start_date DATE,
                        end_date DATE NULL,
                        notes TEXT,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP,
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE,
                        UNIQUE KEY uk_person_position_term (person_id, position, start_date)
                    );";
                using (MySqlCommand command = new(createTableQuery, MelronorConnection))
                {
                    TryEnsureTable(command);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating deacon_assignments table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// True when the person has at least one assignment that is still current (an open
        /// end date, or one that has not yet passed).
        /// </summary>
        public bool IsPersonActiveDeacon(int personId)
        {
            // Each public call first ensures the table exists. That opens and closes its own
            // connection before this method opens another one.
            CreateDeaconAssignmentsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            bool result = false;
            try
            {
                // A term whose end_date is today still counts as current. Only a date before
                // CURDATE() ends it, and the date is taken from the database server's clock.
                string query = @"
                    SELECT COUNT(*) FROM deacon_assignments
                    WHERE person_id = @personId
                      AND (end_date IS NULL OR end_date >= CURDATE());";

                using (MySqlCommand command = new(query, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@personId", personId);
                    // COUNT(*) always returns exactly one row, so ExecuteScalar is never null
                    // here.
                    result = Convert.ToInt32(command.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error checking active deacon status", ex);
                OwnedDialog.ShowMessage("Error checking active deacon status: " + ex.Message, "Database Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// Records a new deacon assignment and returns its id, or -1 on failure.
        /// </summary>
        /// <param name="position">The post being assigned; stored as given in the position column.</param>
        /// <param name="personId">The person. Must already exist in the people table.</param>
        /// <param name="positionDescription">An optional longer description of the post.</param>
        /// <param name="startDate">When the term began. Null means no explicit date.</param>
        /// <param name="endDate">When the term ended. Leave null for a current posting.</param>
        /// <param name="notes">An optional note attached to the assignment.</param>
        public int AssignDeacon(int personId, string position, string positionDescription = "",
                                DateTime? startDate = null, DateTime? endDate = null, string notes = "")
        {
            CreateDeaconAssignmentsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return -1;
            }

            int assignmentId = -1;
            try
            {
                string query = @"
                    INSERT INTO deacon_assignments (
                        person_id, position, position_description,
                        start_date, end_date, notes, created_at
                    ) VALUES (
                        @personId, @position, @desc,
                        @start, @end, @notes, CURRENT_TIMESTAMP
                    );";

                using (MySqlCommand command = new(query, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@personId", personId);
                    command.Parameters.AddWithValue("@position", position);
                    // The default for optional text is "", which is stored as an empty string.
                    // Only an explicit null becomes SQL NULL.
                    command.Parameters.AddWithValue("@desc", (object)positionDescription ?? DBNull.Value);
                    // A null startDate is stored as NULL. In MySQL, NULLs never clash under
                    // uk_person_position_term, so undated terms for the same person and post can
                    // repeat.
                    command.Parameters.AddWithValue("@start", (object?)startDate ?? DBNull.Value);
                    command.Parameters.AddWithValue("@end", (object?)endDate ?? DBNull.Value);
                    command.Parameters.AddWithValue("@notes", (object)notes ?? DBNull.Value);
                    // A duplicate (person, position, start_date) or an unknown person makes this
                    // throw. The catch then returns -1.
                    command.ExecuteNonQuery();
                    // LastInsertedId is a long and is narrowed to int here. This matches the INT
                    // AUTO_INCREMENT key.
                    assignmentId = (int)command.LastInsertedId;
                }
                PrineZoMain.Instance.PromptForResponse("Success", $"Person assigned as deacon ({position}).",
                    "Continue", false, "", "", false, "", false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error assigning deacon", ex);
                OwnedDialog.ShowMessage("Error assigning deacon: " + ex.Message, "Database Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return assignmentId;
        }

        /// <summary>
        /// Ends a current deacon assignment by setting its end_date.
        /// </summary>
        /// <param name="endDate">Defaults to today when null.</param>
        public bool EndDeaconTerm(int assignmentId, DateTime? endDate = null)
        {
            CreateDeaconAssignmentsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                string query = @"
                    UPDATE deacon_assignments SET
                        end_date = COALESCE(@endDate, CURDATE()),
                        updated_at = CURRENT_TIMESTAMP
                    WHERE assignment_id = @id
                      AND (end_date IS NULL OR end_date >= CURDATE());";

                using (MySqlCommand command = new(query, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", assignmentId);
                    command.Parameters.AddWithValue("@endDate", (object?)endDate ?? DBNull.Value);

                    // The return inside try still runs the finally block, so the connection is
                    // closed on this path too.
                    int affectedRows = command.ExecuteNonQuery();
                    if (affectedRows == 0)
                    {
                        OwnedDialog.ShowMessage("Term not found or already ended.", "Warning",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
                PrineZoMain.Instance.PromptForResponse("Success", "Deacon term ended.",
                    "Continue", false, "", "", false, "", false);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error ending deacon term", ex);
                OwnedDialog.ShowMessage("Error ending deacon term: " + ex.Message, "Database Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns every current deacon assignment joined to its person, so the directory can
        /// show a name, the post they hold, and how long they have held it.
        /// </summary>
        public List<(PeopleDatabase.Person Person, DeaconAssignment Assignment)> GetActiveDeacons()
        {
            List<(PeopleDatabase.Person Person, DeaconAssignment Assignment)> results = new();
            CreateDeaconAssignmentsTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return results;
            }

            try
            {
                string query = @"
                    SELECT da.*, p.*
                    FROM deacon_assignments da
                    INNER JOIN people p ON da.person_id = p.PersonId
                    WHERE da.end_date IS NULL OR da.end_date >= CURDATE()
                    ORDER BY p.LastName, p.FirstName;";
                using (MySqlCommand command = new(query, MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DeaconAssignment assignment = new()
                            {
                                AssignmentId = reader.GetInt32("assignment_id"),
                                PersonId = reader.GetInt32("person_id"),
                                Position = reader.GetString("position"),
                                PositionDescription = reader.IsDBNull(reader.GetOrdinal("position_description")) ? null : reader.GetString("position_description"),
                                StartDate = reader.IsDBNull(reader.GetOrdinal("start_date")) ? null : reader.GetDateTime("start_date"),
                                EndDate = reader.IsDBNull(reader.GetOrdinal("end_date")) ? null : reader.GetDateTime("end_date"),
                                Notes = reader.IsDBNull(reader.GetOrdinal("notes")) ? null : reader.GetString("notes"),
                                CreatedAt = reader.GetDateTime("created_at"),
                                UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at")) ? null : reader.GetDateTime("updated_at"),
                            };

                            PeopleDatabase.Person person = new()
                            {
                                PersonId = reader.GetInt32("PersonId"),
                                FirstName = reader.GetString("FirstName"),
                                LastName = reader.GetString("LastName"),
                                PreferredName = reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? null : reader.GetString("PreferredName"),
                                Portrait = reader.IsDBNull(reader.GetOrdinal("Portrait")) ? null : (byte[])reader["Portrait"],
                            };

                            results.Add((person, assignment));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving active deacons", ex);
                OwnedDialog.ShowMessage("Error retrieving active deacons: " + ex.Message, "Database Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return results;
        }

        /// <summary>One monthly-deacon slot: whose turn it is to be deacon of the month.</summary>
        public sealed class DeaconRotationEntry
        {
            /// <summary>
            /// Starts at 1, while RotationIndex returns a 0-based position into the ordered list.
            /// </summary>
            public int SortOrder { get; set; }
            public int PersonId { get; set; }
            /// <summary>
            /// Built by FormatDeaconName. It is empty when the person has no first, preferred or
            /// last name.
            /// </summary>
            public string Name { get; set; } = string.Empty;

            /// <summary>Year and month the rotation starts on.</summary>
            public int AnchorYear { get; set; }
            public int AnchorMonth { get; set; }
        }

        /// <summary>
        /// Creates the deacon_month_rotation table if it does not already exist. It holds the
        /// ordered roster of monthly deacons; the anchor month lets the rotation be mapped onto
        /// calendar months by simple arithmetic.
        /// </summary>
        public void CreateDeaconMonthRotationTable()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                string createTableQuery = @"
                    CREATE TABLE IF NOT EXISTS deacon_month_rotation (
                        sort_order INT NOT NULL PRIMARY KEY,
                        person_id INT NOT NULL,
                        anchor_year INT NOT NULL,
                        anchor_month INT NOT NULL,
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";
                using (MySqlCommand command = new(createTableQuery, MelronorConnection))
                {
                    TryEnsureTable(command);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating deacon_month_rotation table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the monthly-deacon rotation in order, or null on failure. Empty list when
        /// none has been saved yet.
        /// </summary>
        public List<DeaconRotationEntry>? GetMonthRotation()
        {
            List<DeaconRotationEntry> results = new();
            CreateDeaconMonthRotationTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            try
            {
                string query = @"
                    SELECT r.sort_order, r.person_id, r.anchor_year, r.anchor_month,
                           p.FirstName, p.LastName, p.PreferredName
                    FROM deacon_month_rotation r
                    INNER JOIN people p ON p.PersonId = r.person_id
                    ORDER BY r.sort_order;";
                using (MySqlCommand command = new(query, MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            results.Add(new DeaconRotationEntry
                            {
                                SortOrder = reader.GetInt32("sort_order"),
                                PersonId = reader.GetInt32("person_id"),
                                AnchorYear = reader.GetInt32("anchor_year"),
                                AnchorMonth = reader.GetInt32("anchor_month"),
                                Name = FormatDeaconName(reader)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error reading the deacon rotation", ex);
                OwnedDialog.ShowMessage("Error reading the deacon rotation: " + ex.Message, "Database Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Null is kept apart from an empty list, so callers can tell a read failure from
                // no saved rotation.
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return results;
        }

        /// <summary>
        /// Replaces the whole monthly-deacon rotation with the given ordered roster, anchored at
        /// anchorYear/anchorMonth (the month that comes up for the deacon in <paramref name="personIds"/>[0]).
        /// </summary>
        public void ReplaceMonthRotation(IReadOnlyList<int> personIds, int anchorYear, int anchorMonth)
        {
            // Without edit access the call returns silently, and the existing rotation is left
            // untouched.
            if (!TeamsEditAccess.CanEdit())
            {
                return;
            }
            CreateDeaconMonthRotationTable();
            // The month is checked before connecting, so an invalid anchor changes nothing.
            // anchorYear is not range-checked.
            if (anchorMonth < 1 || anchorMonth > 12)
            {
                return;
            }
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // The delete and all the inserts share one transaction. A failed insert never
                // commits, so the old roster is not left half-replaced.
                using (MySqlTransaction transaction = MelronorConnection.BeginTransaction())
                {
                    // Every old row is removed first because sort_order is the primary key. New
                    // rows numbered from 1 would collide with old ones otherwise.
                    using (MySqlCommand delete = new("DELETE FROM deacon_month_rotation;", MelronorConnection, transaction))
                    {
                        delete.ExecuteNonQuery();
                    }

                    // A null roster still commits the delete, which leaves the rotation empty.
                    if (personIds != null)
                    {
                        // sortOrder only goes up when a row is actually inserted, so skipped ids
                        // leave no gaps. The numbers stay 1..n, which matches the 0-based index
                        // that RotationIndex returns.
                        int sortOrder = 1;
                        foreach (int personId in personIds)
                        {
                            // Ids of zero or below are skipped, not rejected. The rest of the
                            // roster is still saved.
                            if (personId <= 0)
                            {
                                continue;
                            }
                            using (MySqlCommand insert = new(@"
                                INSERT INTO deacon_month_rotation (sort_order, person_id, anchor_year, anchor_month)
                                VALUES (@sortOrder, @personId, @anchorYear, @anchorMonth);",
                                MelronorConnection, transaction))
                            {
                                insert.Parameters.AddWithValue("@sortOrder", sortOrder);
                                insert.Parameters.AddWithValue("@personId", personId);
                                insert.Parameters.AddWithValue("@anchorYear", anchorYear);
                                insert.Parameters.AddWithValue("@anchorMonth", anchorMonth);
                                insert.ExecuteNonQuery();
                            }
                            sortOrder++;
                        }
                    }

                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving the deacon rotation", ex);
                OwnedDialog.ShowMessage("Error saving the deacon rotation: " + ex.Message, "Database Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The name of the deacon whose turn it is for the given calendar month, following the
        /// rotation forward from its anchor month. Empty string when no rotation has been saved.
        /// </summary>
        public string GetDeaconNameForMonth(int year, int month)
        {
            List<DeaconRotationEntry>? rotation = GetMonthRotation();
            // A null rotation from a read error is treated like an empty one. GetMonthRotation has
            // already shown the error dialog by this point.
            if (rotation == null || rotation.Count == 0 || month < 1 || month > 12)
            {
                return string.Empty;
            }

            // The anchor is read from the first row only. ReplaceMonthRotation writes the same
            // anchor to every row, so any row would give the same answer.
            int index = RotationIndex(year, month, rotation[0].AnchorYear, rotation[0].AnchorMonth, rotation.Count);
            // A -1 from RotationIndex means the month is before the anchor. That case is shown as
            // an empty name, not as an error.
            return index < 0 ? string.Empty : rotation[index].Name ?? string.Empty;
        }

        /// <summary>
        /// Maps a calendar month to a position (0..count-1) in a rotation that is 1:1 with months:
        /// the first entry comes up for the anchor month, then one entry per consecutive month.
        /// Returns -1 when asked for a month before the rotation began.
        /// </summary>
        public static int RotationIndex(int year, int month, int anchorYear, int anchorMonth, int count)
        {
            if (count <= 0 || month < 1 || month > 12 || anchorMonth < 1 || anchorMonth > 12)
            {
                return -1;
            }
            // Counts whole months from the anchor to the asked month, so a year boundary needs no
            // special case. Example: anchor 2024/11 and asked 2025/02 give 12 + (2 - 11) = 3.
            int monthsSinceAnchor = ((year - anchorYear) * 12) + (month - anchorMonth);
            // A month earlier than the anchor gives a negative count. In C#, % would then return a
            // negative remainder, so this returns -1 before the modulo is reached.
            if (monthsSinceAnchor < 0)
            {
                return -1;
            }
            // Each entry covers one month, and after the last entry the rotation wraps to the
            // first. Example: anchor 2024/11 with 3 entries, asking for 2025/03 gives 4 months
            // since the anchor, so 4 % 3 = 1, the second entry.
            return monthsSinceAnchor % count;
        }

        private static string FormatDeaconName(MySqlDataReader reader)
        {
            string preferred = reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? string.Empty : reader.GetString("PreferredName");
            string first = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName");
            string last = reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName");
            // The preferred name replaces the first name only when it has non-whitespace text. The
            // last name is always appended, and Trim removes the stray space when one part is
            // empty.
            string given = string.IsNullOrWhiteSpace(preferred) ? first : preferred;
            return (given + " " + last).Trim();
        }
    }
}
