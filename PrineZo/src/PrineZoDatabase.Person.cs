/*
 * Gathers overdue work items from several pending queues, works out who should be alerted about
 * each one, reads and stores a person's alert language, and links teacher, birthday and
 * anniversary rows to people records by name. Each queue reader appends to a list the caller
 * passes in, and it logs and swallows its own errors so one failing table does not stop the
 * others. The queue and recipient readers run on MelronorConnection without opening it themselves,
 * while the public methods connect and then disconnect in finally. The person-link methods add
 * nullable person columns, run a one-time backfill recorded in schema_once, set an in-memory ready
 * flag, and show the rows left unlinked.
 */
using MySqlConnector;
using PrineZo.Security;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Reads pending website forms except the Prayer kind, which ReadPendingPrayers reads from
        /// its own table instead. Rows whose kind the catalog hides from the approval queue are
        /// skipped before any item is built.
        /// </summary>
        private void ReadApprovalQueue(List<OverdueWorkItem> items)
        {
            try
            {
                using MySqlCommand command = new("SELECT id, form_kind, title, subject, submitted_at FROM website_form_queue WHERE status = 'Pending' AND form_kind <> 'Prayer'", MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string kind = ReadString(reader, "form_kind");
                    if (!WebsiteFormCatalog.IsVisibleInApprovalQueue(kind)) continue;
                    string title = ReadString(reader, "title");
                    // An empty title falls back to the subject. For example, kind "Contact" with
                    // no title and subject "Hello" gives "Contact: Hello", and if both are blank
                    // the title is just "Contact".
                    if (title.Length == 0) title = ReadString(reader, "subject");
                    items.Add(new OverdueWorkItem
                    {
                        QueueKey = "approval_queue",
                        ItemId = ReadInt(reader, "id"),
                        Title = string.IsNullOrWhiteSpace(title) ? kind : kind + ": " + title,
                        OverdueSince = ReadDate(reader, "submitted_at") ?? DateTime.MinValue,
                        PermissionKey = WebsiteFormCatalog.PermissionKey(kind)
                    });
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Approval Queue items could not be read for overdue alerts.", ex); }
        }

        /// <summary>
        /// Each pending prayer request becomes one item titled with the submitter's trimmed full
        /// name, gated by the PrayerRequests permission.
        /// </summary>
        private void ReadPendingPrayers(List<OverdueWorkItem> items)
        {
            try
            {
                using MySqlCommand command = new("SELECT id, submitter_firstname, submitter_lastname, date_submitted FROM prayer_requests WHERE approval_status = 'Pending'", MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read()) items.Add(new OverdueWorkItem
                {
                    QueueKey = "prayer_request", ItemId = ReadInt(reader, "id"),
                    Title = PersonName(ReadString(reader, "submitter_firstname"), ReadString(reader, "submitter_lastname")),
                    OverdueSince = ReadDate(reader, "date_submitted") ?? DateTime.MinValue, PermissionKey = "PrayerRequests"
                });
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Prayer requests could not be read for overdue alerts.", ex); }
        }

        /// <summary>
        /// Both Pending and NeedsInfo requests count as open. An assigned person, when present, is
        /// carried so AssignedRecipients can alert that person directly.
        /// </summary>
        private void ReadBenevolence(List<OverdueWorkItem> items)
        {
            try
            {
                using MySqlCommand command = new("SELECT request_id, summary, assigned_person_id, created_at FROM benevolence_requests WHERE status IN ('Pending', 'NeedsInfo')", MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read()) items.Add(new OverdueWorkItem
                {
                    QueueKey = "benevolence", ItemId = ReadInt(reader, "request_id"), Title = ReadString(reader, "summary"),
                    OverdueSince = ReadDate(reader, "created_at") ?? DateTime.MinValue,
                    AssignedPersonId = ReadNullableInt(reader, "assigned_person_id"), PermissionKey = "BenevolenceApprove"
                });
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Benevolence requests could not be read for overdue alerts.", ex); }
        }

        /// <summary>
        /// Picks requested expenses that mention benevolence either in their purpose or in any
        /// line's account name. The columns are lowered and the pattern is lowercase, so the match
        /// ignores case.
        /// </summary>
        private void ReadBenevolenceExpenses(List<OverdueWorkItem> items)
        {
            try
            {
                using MySqlCommand command = new("SELECT r.RequestId, r.PayeeName, r.Purpose, r.SubmittedAt FROM expense_requests r WHERE r.Status = 'Requested' AND (LOWER(r.Purpose) LIKE @needle OR EXISTS (SELECT 1 FROM expense_request_lines l WHERE l.RequestId = r.RequestId AND LOWER(l.AccountName) LIKE @needle))", MelronorConnection);
                command.Parameters.AddWithValue("@needle", "%benevolence%");
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The payee is preferred as the title, and the purpose is used only when the
                    // payee is empty.
                    string payee = ReadString(reader, "PayeeName");
                    items.Add(new OverdueWorkItem
                    {
                        QueueKey = "benevolence_expense", ItemId = ReadInt(reader, "RequestId"),
                        Title = payee.Length == 0 ? ReadString(reader, "Purpose") : payee,
                        OverdueSince = ReadDate(reader, "SubmittedAt") ?? DateTime.MinValue, PermissionKey = "Finance"
                    });
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Benevolence expenses could not be read for overdue alerts.", ex); }
        }

        /// <summary>
        /// Each pending facility reservation becomes one item with its own title, gated by
        /// FacilityApprove.
        /// </summary>
        private void ReadFacilityRequests(List<OverdueWorkItem> items)
        {
            try
            {
                using MySqlCommand command = new("SELECT reservation_id, title, created_at FROM facility_reservations WHERE status = 'Pending'", MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read()) items.Add(new OverdueWorkItem
                {
                    QueueKey = "facility_request", ItemId = ReadInt(reader, "reservation_id"), Title = ReadString(reader, "title"),
                    OverdueSince = ReadDate(reader, "created_at") ?? DateTime.MinValue, PermissionKey = "FacilityApprove"
                });
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Facility requests could not be read for overdue alerts.", ex); }
        }

        /// <summary>
        /// Only incomplete visitations that already have a visitor are read. The LEFT JOIN keeps a
        /// visitation even when its person row is gone, in which case the name comes back empty.
        /// </summary>
        private void ReadAssignedVisitations(List<OverdueWorkItem> items)
        {
            try
            {
                using MySqlCommand command = new("SELECT v.request_id, v.visited_by_person_id, v.reason, v.created_at, p.FirstName, p.LastName FROM visitation_requests v LEFT JOIN people p ON p.PersonId = v.visited_by_person_id WHERE v.completed = 0 AND v.visited_by_person_id IS NOT NULL", MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string reason = ReadString(reader, "reason");
                    string person = PersonName(ReadString(reader, "FirstName"), ReadString(reader, "LastName"));
                    items.Add(new OverdueWorkItem
                    {
                        QueueKey = "visitation", ItemId = ReadInt(reader, "request_id"),
                        Title = reason.Length > 0 ? (person.Length > 0 ? person + ": " + reason : reason) : person,
                        OverdueSince = ReadDate(reader, "created_at") ?? DateTime.MinValue,
                        AssignedPersonId = ReadNullableInt(reader, "visited_by_person_id"), PermissionKey = "Visitors"
                    });
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Visitations could not be read for overdue alerts.", ex); }
        }

        /// <summary>
        /// Each unanswered response to a team availability request becomes an item keyed by the
        /// response id. The request's created_at, not the response's, is the overdue date.
        /// </summary>
        private void ReadUnansweredAvailability(List<OverdueWorkItem> items)
        {
            try
            {
                using MySqlCommand command = new("SELECT r.response_id, r.person_id, q.created_at, p.FirstName, p.LastName FROM team_availability_responses r INNER JOIN team_availability_requests q ON q.request_id = r.request_id LEFT JOIN people p ON p.PersonId = r.person_id WHERE r.answer IS NULL AND r.person_id IS NOT NULL", MelronorConnection);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    int personId = ReadInt(reader, "person_id");
                    // The responding person is stored both as the record person and as the
                    // assigned person, so the alert goes to that person rather than to a
                    // permission group.
                    items.Add(new OverdueWorkItem
                    {
                        QueueKey = "team_availability", ItemId = ReadInt(reader, "response_id"),
                        Title = PersonName(ReadString(reader, "FirstName"), ReadString(reader, "LastName")),
                        RecordPersonId = personId, OverdueSince = ReadDate(reader, "created_at") ?? DateTime.MinValue,
                        AssignedPersonId = ReadNullableInt(reader, "person_id"), PermissionKey = "Announcements"
                    });
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Team availability could not be read for overdue alerts.", ex); }
        }

        /// <summary>
        /// A positive assigned person wins and is looked up fresh each time. Otherwise the
        /// permission's recipient list is read once per key and cached in byPermission, so many
        /// items sharing a key cost one query. The cached list instance is shared by every item
        /// with that key.
        /// </summary>
        private List<OverdueAlertRecipient> AssignedRecipients(OverdueWorkItem item, Dictionary<string, List<OverdueAlertRecipient>> byPermission)
        {
            // A null AssignedPersonId compares as not greater than zero, so it falls through to
            // the permission path.
            if (item.AssignedPersonId > 0) return ReadPersonRecipients([item.AssignedPersonId.Value]);
            string key = item.PermissionKey ?? string.Empty;
            // With neither an assigned person nor a permission key there is nobody to alert, and
            // an empty list is returned.
            if (key.Length == 0) return [];
            if (!byPermission.TryGetValue(key, out List<OverdueAlertRecipient>? recipients))
            {
                recipients = ReadPermissionRecipients(key);
                byPermission[key] = recipients;
            }
            return recipients;
        }

        /// <summary>
        /// Drops non-positive and duplicate ids first. An empty set returns before querying,
        /// because an empty IN list would not be valid SQL.
        /// </summary>
        private List<OverdueAlertRecipient> ReadPersonRecipients(IEnumerable<int> personIds)
        {
            List<int> ids = personIds.Where(id => id > 0).Distinct().ToList();
            if (ids.Count == 0) return [];
            // The ids are formatted with the invariant culture, so the IN list holds only digits
            // and commas, such as "3,17".
            string inList = string.Join(",", ids.Select(id => id.ToString(CultureInfo.InvariantCulture)));
            using MySqlCommand command = new("SELECT p.PersonId, p.FirstName, p.LastName, p.Email, p.CellPhone, p.PreferredLanguage AS PersonLanguage, u.preferred_language AS UserLanguage FROM people p LEFT JOIN users u ON u.person_id = p.PersonId WHERE p.PersonId IN (" + inList + ")", MelronorConnection);
            return ReadRecipients(command);
        }

        // No password, username, email address, or phone number is read from the person record.
        public string ReadSavedAlertLanguage(int personId)
        {
            // Returns an empty string for a non-positive id, a failed connection, a missing row,
            // or any error, which leaves the language choice to the caller.
            if (personId <= 0) return string.Empty;
            try
            {
                // The alert schema is ensured before connecting, and the connection is closed in
                // finally on every path.
                EnsureOverdueAlertSchema();
                if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return string.Empty;
                using MySqlCommand command = new("SELECT p.PreferredLanguage AS PersonLanguage, u.preferred_language AS UserLanguage FROM people p LEFT JOIN users u ON u.person_id = p.PersonId WHERE p.PersonId = @id LIMIT 1", MelronorConnection);
                command.Parameters.AddWithValue("@id", personId);
                using MySqlDataReader reader = command.ExecuteReader();
                if (!reader.Read()) return string.Empty;
                // Passes the person-record language ahead of the user-account language to
                // FirstSaved.
                return OverdueAlertLanguage.FirstSaved(OptionalString(reader, "PersonLanguage"), OptionalString(reader, "UserLanguage"));
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("A person's saved language could not be read for an overdue alert. The church default or English will be used. Person " + personId.ToString(CultureInfo.InvariantCulture) + ".", exception);
                return string.Empty;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        public void RememberSignedInAlertLanguage(string code)
        {
            // An unsupported code comes back null and becomes empty, which later stops the method
            // without writing anything.
            string supported = OverdueAlertLanguage.SupportedCode(code) ?? string.Empty;
            int personId = 0;
            // Reading the signed-in user has its own try, so a failure there logs a warning and
            // returns before any database work.
            try { personId = UserContext.Current?.PersonId ?? 0; }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("The signed-in person could not be read while saving their alert language.", exception);
                return;
            }
            if (personId <= 0 || supported.Length == 0) return;
            try
            {
                EnsureOverdueAlertSchema();
                if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
                using MySqlCommand command = new("UPDATE users SET preferred_language = @language WHERE person_id = @id", MelronorConnection);
                command.Parameters.AddWithValue("@language", supported);
                command.Parameters.AddWithValue("@id", personId);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("The signed-in person's alert language was not stored. Alerts will use the app setting, the church default, or English. Language " + supported + ". Person " + personId.ToString(CultureInfo.InvariantCulture) + ".", exception);
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Selects active users whose role is admin, or who have can_update on the given module.
        /// The LEFT JOIN lets admins match even when their role has no row for that module.
        /// </summary>
        private List<OverdueAlertRecipient> ReadPermissionRecipients(string permissionKey)
        {
            using MySqlCommand command = new("SELECT DISTINCT p.PersonId, p.FirstName, p.LastName, p.Email, p.CellPhone, p.PreferredLanguage AS PersonLanguage, u.preferred_language AS UserLanguage FROM users u INNER JOIN people p ON p.PersonId = u.person_id INNER JOIN roles r ON r.role_id = u.role_id LEFT JOIN role_module_permissions perm ON perm.role_id = r.role_id AND perm.module_key = @key WHERE u.is_active = 1 AND (r.is_admin = 1 OR perm.can_update = 1)", MelronorConnection);
            command.Parameters.AddWithValue("@key", permissionKey);
            return ReadRecipients(command);
        }

        /// <summary>
        /// Combines active admin or pastor-role users, pastor follow-up contacts, and the admin
        /// email, then removes duplicates. The first role query is outside the try, so its errors
        /// reach the caller.
        /// </summary>
        private List<OverdueAlertRecipient> ReadPastorRecipients(string adminEmail)
        {
            List<OverdueAlertRecipient> people = [];
            using (MySqlCommand command = new("SELECT DISTINCT p.PersonId, p.FirstName, p.LastName, p.Email, p.CellPhone, p.PreferredLanguage AS PersonLanguage, u.preferred_language AS UserLanguage FROM users u INNER JOIN people p ON p.PersonId = u.person_id INNER JOIN roles r ON r.role_id = u.role_id WHERE u.is_active = 1 AND (r.is_admin = 1 OR LOWER(r.name) LIKE '%pastor%')", MelronorConnection))
                people.AddRange(ReadRecipients(command));
            try
            {
                using MySqlCommand followup = new("SELECT display_name, email FROM visitor_followup_recipients WHERE is_pastor = 1", MelronorConnection);
                using MySqlDataReader reader = followup.ExecuteReader();
                // Contacts are buffered and the reader is closed before AddEmailRecipient runs,
                // because each of those calls executes its own command on the same connection, and
                // MySqlConnector allows only one open reader per connection.
                List<(string Name, string Email)> contacts = [];
                while (reader.Read()) contacts.Add((ReadString(reader, "display_name"), ReadString(reader, "email")));
                reader.Close();
                foreach ((string name, string email) in contacts) AddEmailRecipient(people, name, email);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Pastor follow-up addresses could not be read for overdue alerts.", ex); }
            if (!string.IsNullOrWhiteSpace(adminEmail)) AddEmailRecipient(people, string.Empty, adminEmail);
            // Groups by RecipientKey with ordinal comparison and keeps the first of each group.
            // Since role users are added first, they win over follow-up and admin entries with the
            // same key.
            return people.GroupBy(person => person.RecipientKey, StringComparer.Ordinal).Select(group => group.First()).ToList();
        }

        /// <summary>
        /// Skips blank or malformed addresses. A matching people row, found by lowercased email,
        /// supplies the name, phone and language. Otherwise a bare recipient with only the given
        /// name and trimmed email is added.
        /// </summary>
        private void AddEmailRecipient(List<OverdueAlertRecipient> people, string name, string email)
        {
            string trimmed = (email ?? string.Empty).Trim();
            if (!GivingStatementBuilder.LooksLikeEmail(trimmed)) return;
            using MySqlCommand command = new("SELECT p.PersonId, p.FirstName, p.LastName, p.Email, p.CellPhone, p.PreferredLanguage AS PersonLanguage, u.preferred_language AS UserLanguage FROM people p LEFT JOIN users u ON u.person_id = p.PersonId WHERE LOWER(p.Email) = @email LIMIT 1", MelronorConnection);
            command.Parameters.AddWithValue("@email", trimmed.ToLowerInvariant());
            List<OverdueAlertRecipient> existing = ReadRecipients(command);
            if (existing.Count > 0) people.Add(existing[0]);
            else people.Add(new OverdueAlertRecipient { Name = name ?? string.Empty, Email = trimmed });
        }

        /// <summary>
        /// Maps every row of a recipient query with the shared column set used above, and disposes
        /// the reader before returning.
        /// </summary>
        private static List<OverdueAlertRecipient> ReadRecipients(MySqlCommand command)
        {
            List<OverdueAlertRecipient> recipients = [];
            using MySqlDataReader reader = command.ExecuteReader();
            while (reader.Read()) recipients.Add(new OverdueAlertRecipient
            {
                PersonId = ReadInt(reader, "PersonId"),
                Name = PersonName(ReadString(reader, "FirstName"), ReadString(reader, "LastName")),
                Email = ReadString(reader, "Email"),
                Phone = ReadString(reader, "CellPhone"),
                LanguageCode = OverdueAlertLanguage.FirstSaved(OptionalString(reader, "PersonLanguage"), OptionalString(reader, "UserLanguage"))
            });
            return recipients;
        }

        /// <summary>
        /// For example, "Ann" and "" give "Ann", and two empty parts give an empty string.
        /// </summary>
        private static string PersonName(string first, string last) => (first + " " + last).Trim();

        /// <summary>
        /// Looks up the column by scanning names case-insensitively, so an absent column yields an
        /// empty string instead of the exception that an ordinal lookup by name would throw. A
        /// DBNull value also gives an empty string.
        /// </summary>
        private static string OptionalString(MySqlDataReader reader, string column)
        {
            for (int index = 0; index < reader.FieldCount; index++)
            {
                if (!string.Equals(reader.GetName(index), column, StringComparison.OrdinalIgnoreCase)) continue;
                return reader.IsDBNull(index) ? string.Empty : reader.GetString(index);
            }
            return string.Empty;
        }

        /// <summary>
        /// True only when the message says "Unknown column" and names either spelling of the
        /// language column. A null exception gives false.
        /// </summary>
        private static bool IsMissingLanguageColumn(Exception ex)
        {
            string message = ex?.Message ?? string.Empty;
            return message.Contains("Unknown column", StringComparison.OrdinalIgnoreCase) &&
                   (message.Contains("PreferredLanguage", StringComparison.OrdinalIgnoreCase) ||
                    message.Contains("preferred_language", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The teachers table is created first, because CreateTeachersTableCore opens and closes
        /// its own connection, so calling it after connecting would close this method's connection.
        /// </summary>
        public void EnsureTeacherPersonLink()
        {
            if (_teacherPersonLinkReady) return;
            CreateTeachersTableCore();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                TryAddColumn(MelronorConnection, "teachers", "person_id", "INT NULL");
                List<UnlinkedPersonRow> unlinked = BackfillPersonColumn("teachers_person_id", "teachers", "id", "person_id", "first_name", "last_name");
                // The ready flag is set only after the backfill succeeds, so an exception leaves
                // it false and the next call tries again.
                _teacherPersonLinkReady = true;
                ReportUnlinked(unlinked);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Could not link teachers to people.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        public void EnsureBirthdayPersonLink()
        {
            if (_birthdayPersonLinkReady) return;
            // Birthdays are not created here, so the column add and backfill assume the table
            // already exists.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                TryAddColumn(MelronorConnection, "birthdays", "person_id", "INT NULL");
                List<UnlinkedPersonRow> unlinked = BackfillPersonColumn("birthdays_person_id", "birthdays", "id", "person_id", "first_name", "last_name");
                _birthdayPersonLinkReady = true;
                ReportUnlinked(unlinked);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Could not link birthdays to people.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        public void EnsureAnniversaryPersonLink()
        {
            if (_anniversaryPersonLinkReady) return;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // Husband and wife get separate columns and separate job names, so each backfill
                // is recorded and skipped on its own. Both match against the shared last_name
                // column.
                TryAddColumn(MelronorConnection, "anniversaries", "husband_person_id", "INT NULL");
                TryAddColumn(MelronorConnection, "anniversaries", "wife_person_id", "INT NULL");
                List<UnlinkedPersonRow> unlinked = new();
                unlinked.AddRange(BackfillPersonColumn("anniversaries_husband_person_id", "anniversaries", "id", "husband_person_id", "first_name_husband", "last_name"));
                unlinked.AddRange(BackfillPersonColumn("anniversaries_wife_person_id", "anniversaries", "id", "wife_person_id", "first_name_wife", "last_name"));
                _anniversaryPersonLinkReady = true;
                ReportUnlinked(unlinked);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Could not link anniversaries to people.", ex); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        private void CreateTeachersTableCore()
        {
            // Opens and closes its own connection, so callers must not be holding one open.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                using MySqlCommand command = new(
                    "CREATE TABLE IF NOT EXISTS teachers (id INT AUTO_INCREMENT PRIMARY KEY, first_name VARCHAR(255), last_name VARCHAR(255), phone VARCHAR(255), email VARCHAR(255));",
                    MelronorConnection);
                TryEnsureTable(command);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Create a teachers table in database Error", ex); }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Expects an open connection. Runs at most once per job name: a finished job returns an
        /// empty list, so unlinked rows are reported only on the run that does the backfill. If the
        /// people table is missing, it returns without recording the job, so the job runs again
        /// later.
        /// </summary>
        private List<UnlinkedPersonRow> BackfillPersonColumn(string jobName, string tableName, string idColumn, string personColumn, string firstColumn, string lastColumn)
        {
            List<UnlinkedPersonRow> unlinked = new();
            EnsureSchemaOnceTable();
            if (JobFinished(jobName)) return unlinked;
            if (!TableExists("people")) return unlinked;
            // The people table (DEFAULT CHARSET only) and this table (the database default) can differ
            // in collation, so each name comparison names one collation, as ReservationsDatabase does.
            // Links a row only when exactly one person has that trimmed, case-insensitive first
            // and last name, so MIN(PersonId) is that single person. Names shared by two or more
            // people stay unlinked instead of being guessed.
            string backfillSql =
                "UPDATE " + tableName + " t INNER JOIN (SELECT MIN(PersonId) AS PersonId, LOWER(TRIM(FirstName)) AS fn, LOWER(TRIM(LastName)) AS ln FROM people GROUP BY LOWER(TRIM(FirstName)), LOWER(TRIM(LastName)) HAVING COUNT(*) = 1) u " +
                "ON LOWER(TRIM(t." + firstColumn + ")) = u.fn COLLATE utf8mb4_unicode_ci AND LOWER(TRIM(t." + lastColumn + ")) = u.ln COLLATE utf8mb4_unicode_ci " +
                "SET t." + personColumn + " = u.PersonId WHERE t." + personColumn + " IS NULL OR t." + personColumn + " = 0";
            // Only rows whose person column is NULL or 0 are filled, so existing links are never
            // overwritten.
            using (MySqlCommand command = new(backfillSql, MelronorConnection)) command.ExecuteNonQuery();
            // Lists the rows that are still unlinked, along with how many people share each one's
            // name. After the backfill, the count is 0 for no match or above 1 for a shared name.
            string unlinkedSql =
                "SELECT t." + idColumn + ", t." + firstColumn + ", t." + lastColumn + ", " +
                "(SELECT COUNT(*) FROM people p WHERE LOWER(TRIM(p.FirstName)) = LOWER(TRIM(t." + firstColumn + ")) COLLATE utf8mb4_unicode_ci AND LOWER(TRIM(p.LastName)) = LOWER(TRIM(t." + lastColumn + ")) COLLATE utf8mb4_unicode_ci) AS name_count " +
                "FROM " + tableName + " t WHERE t." + personColumn + " IS NULL OR t." + personColumn + " = 0";
            using (MySqlCommand command = new(unlinkedSql, MelronorConnection))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Columns are read by position, matching the SELECT order of id, first name,
                    // last name and name count.
                    int nameCount = reader.IsDBNull(3) ? 0 : reader.GetInt32(3);
                    string first = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                    string last = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                    unlinked.Add(new UnlinkedPersonRow
                    {
                        Table = tableName,
                        RowId = reader.IsDBNull(0) ? 0 : reader.GetInt32(0),
                        Name = (first + " " + last).Trim(),
                        Reason = nameCount > 1 ? Strings.Get("PersonLink_Ambiguous") : Strings.Get("PersonLink_NoPerson")
                    });
                }
            }
            using MySqlCommand recordCommand = new("INSERT INTO schema_once (job_name, finished_at) VALUES (@job, CURRENT_TIMESTAMP);", MelronorConnection);
            recordCommand.Parameters.AddWithValue("@job", jobName);
            recordCommand.ExecuteNonQuery();
            return unlinked;
        }

        /// <summary>
        /// job_name is the primary key, so each job can be recorded at most once.
        /// </summary>
        private void EnsureSchemaOnceTable()
        {
            using MySqlCommand command = new("CREATE TABLE IF NOT EXISTS schema_once (job_name VARCHAR(80) NOT NULL PRIMARY KEY, finished_at DATETIME NOT NULL);", MelronorConnection);
            command.ExecuteNonQuery();
        }

        private bool JobFinished(string jobName)
        {
            using MySqlCommand command = new("SELECT COUNT(*) FROM schema_once WHERE job_name = @job;", MelronorConnection);
            command.Parameters.AddWithValue("@job", jobName);
            // A null scalar counts as zero, meaning the job is not finished.
            return Convert.ToInt32(command.ExecuteScalar() ?? 0) > 0;
        }

        private bool TableExists(string tableName)
        {
            using MySqlCommand command = new("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = @table;", MelronorConnection);
            command.Parameters.AddWithValue("@table", tableName);
            return Convert.ToInt32(command.ExecuteScalar() ?? 0) > 0;
        }

        /// <summary>
        /// Logs and shows at most 20 rows and adds a "+N" line for the rest. For example, 25 rows
        /// give 20 lines plus "+5". The five extra rows are not logged individually.
        /// </summary>
        private static void ReportUnlinked(List<UnlinkedPersonRow> unlinked)
        {
            if (unlinked == null || unlinked.Count == 0) return;
            List<string> lines = new();
            int shown = Math.Min(unlinked.Count, 20);
            for (int index = 0; index < shown; index++)
            {
                UnlinkedPersonRow row = unlinked[index];
                string line = row.Table + " #" + row.RowId + " " + row.Name + " (" + row.Reason + ")";
                lines.Add(line);
                SimpleFileLogger.LogInfo("Person link left unlinked: " + line);
            }
            if (unlinked.Count > shown) lines.Add("+" + (unlinked.Count - shown));
            try
            {
                PrineZoMain main = PrineZoMain.Instance;
                // The prompt is shown only when the main window instance exists, and any failure
                // while showing it is logged instead of thrown.
                if (main != null) main.PromptForResponse(Strings.Get("PersonLink_UnlinkedTitle"), Strings.Get("PersonLink_UnlinkedIntro") + Environment.NewLine + string.Join(Environment.NewLine, lines), "OK", false, "", "", false, "", false);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Could not list unlinked names.", ex); }
        }

        /// <summary>
        /// Ensures the link exists before connecting, because EnsureBirthdayPersonLink disconnects
        /// in its finally. Returns the lowest matching birthday id, or 0 when there is no person,
        /// no match, or an error.
        /// </summary>
        public int FindBirthdayIdByPersonId(int personId)
        {
            if (personId <= 0) return 0;
            EnsureBirthdayPersonLink();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                using MySqlCommand command = new("SELECT id FROM birthdays WHERE person_id = @personId ORDER BY id LIMIT 1;", MelronorConnection);
                command.Parameters.AddWithValue("@personId", personId);
                object? result = command.ExecuteScalar();
                if (result == null || result == DBNull.Value) return 0;
                return Convert.ToInt32(result);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("Could not read a birthday by person id.", ex); return 0; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Delegates to ReadBirthday with the given id as the query parameter.
        /// </summary>
        public Birthday GetBirthdayById(int birthdayId)
        {
            return ReadBirthday("SELECT id, person_id, first_name, last_name, birth_date, include_in_calendar FROM birthdays WHERE id = @id;", birthdayId);
        }

        /// <summary>
        /// Returns default(Birthday) when the person has no linked birthday. Otherwise it loads the
        /// record by the id that was found.
        /// </summary>
        public Birthday GetBirthdayByPersonId(int personId)
        {
            Birthday empty = default;
            int birthdayId = FindBirthdayIdByPersonId(personId);
            if (birthdayId <= 0) return empty;
            return GetBirthdayById(birthdayId);
        }
    }
}
