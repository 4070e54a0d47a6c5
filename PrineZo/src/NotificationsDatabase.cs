/*
 * Reads and writes notification groups in MySQL: each group's email, SMS and voice subscriber
 * lists, leader and member rows, self-service join requests, posts, and the people contact details
 * used to reach subscribers. Most public methods open PrineZoDatabase's shared connection, do
 * their queries, log any exception through SimpleFileLogger and disconnect in a finally block.
 * Because of that, a public method that calls another connecting method (CreateNotificationTables,
 * GetStoredNotificationGroup) does so before or after its own connection, never inside it. The
 * private helpers run on a connection that is already open, and EnsureGroupWebsiteSchema is called
 * after connecting to add later columns and tables. Multi-table audience writes share one
 * transaction, and failures show up as empty results, null, false or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;

namespace PrineZo
{
    // Online notification subscriptions (email / SMS / voice). Three subscription tables —
    // NotificationEmailRegistrations, NotificationSmsRegistrations, NotificationVoiceRegistrations —
    // plus a notification_groups definition table. Schema is permanent and additive; operations
    // are idempotent so a previously-built database is left untouched.
    public class NotificationsDatabase
    {
        /// <summary>
        /// The one shared instance, built by Instance. The class has no other fields, so all
        /// per-call state lives in the shared connection and in local variables.
        /// </summary>
        private static NotificationsDatabase _instance;

        /// <summary>
        /// Builds the instance on the first read and returns that same object on every later read.
        /// </summary>
        public static NotificationsDatabase Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NotificationsDatabase();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Creates notification_groups and the three registration tables, then runs
        /// EnsureGroupWebsiteSchema for the later columns and tables. Every CREATE uses IF NOT
        /// EXISTS through TryEnsureTable, so a second run leaves existing tables as they are. A
        /// failed connection returns silently, and a thrown error is logged. The connection is
        /// closed in finally on both the success path and the error path.
        /// </summary>
        public void CreateNotificationTables()
        {
            // Require every table and column before skipping the schema work.
            SchemaMemory.NoteConnectionString(PrineZoDatabase.ConnectionAuthorization);
            // The fast path only checks MeetingWhen, MeetingWhere and LinkedTeamId. ShowInBrowse,
            // OpenForJoin, Capacity and the member, request and post tables are not checked here,
            // so methods that need them call EnsureGroupWebsiteSchema themselves.
            if (SchemaMemory.HasTable("notification_groups")
                && SchemaMemory.HasTable("NotificationEmailRegistrations")
                && SchemaMemory.HasTable("NotificationSmsRegistrations")
                && SchemaMemory.HasTable("NotificationVoiceRegistrations")
                && SchemaMemory.HasColumn("notification_groups", "MeetingWhen")
                && SchemaMemory.HasColumn("notification_groups", "MeetingWhere")
                && SchemaMemory.HasColumn("notification_groups", "LinkedTeamId"))
            {
                return;
            }

            // People must exist before the registrations (their PersonId foreign key references it).
            FamilyDatabase.Instance.CreateFamiliesTableWithoutHeadFk();
            PeopleDatabase.Instance.CreatePeopleTable();

            // The connection is opened only after the family and people setup calls have returned.
            // If the connection cannot be opened, nothing is created and the caller gets no
            // signal.
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return;
            }
            try
            {
                // This table is created first because the registration tables' foreign keys
                // reference its INT UNSIGNED NotificationId. The unique key on GroupName is what
                // lets the name-based lookup, update and delete below treat a name as identifying
                // one row.
                string createNotificationGroupsQuery = @"
                    CREATE TABLE IF NOT EXISTS notification_groups (
                        NotificationId INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
                        GroupName VARCHAR(100) NOT NULL,
                        CreatedAt DATETIME DEFAULT CURRENT_TIMESTAMP,
                        Description VARCHAR(255),
                        IsActive TINYINT(1) DEFAULT 1,
                        UNIQUE KEY uk_groupname (GroupName)
                    );";

                // The composite primary key allows one row per person per group on this channel.
                // ON DELETE CASCADE removes the subscription when either the group row or the
                // person row is deleted.
                string createEmailRegQuery = @"
                    CREATE TABLE IF NOT EXISTS NotificationEmailRegistrations (
                        NotificationId INT UNSIGNED NOT NULL,
                        PersonId INT NOT NULL,
                        PRIMARY KEY (NotificationId, PersonId),
                        FOREIGN KEY (NotificationId) REFERENCES notification_groups(NotificationId) ON DELETE CASCADE,
                        FOREIGN KEY (PersonId) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";

                // Same shape as the email table, for the SMS channel.
                string createSmsRegQuery = @"
                    CREATE TABLE IF NOT EXISTS NotificationSmsRegistrations (
                        NotificationId INT UNSIGNED NOT NULL,
                        PersonId INT NOT NULL,
                        PRIMARY KEY (NotificationId, PersonId),
                        FOREIGN KEY (NotificationId) REFERENCES notification_groups(NotificationId) ON DELETE CASCADE,
                        FOREIGN KEY (PersonId) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";

                // Same shape again, for the voice channel.
                string createVoiceRegQuery = @"
                    CREATE TABLE IF NOT EXISTS NotificationVoiceRegistrations (
                        NotificationId INT UNSIGNED NOT NULL,
                        PersonId INT NOT NULL,
                        PRIMARY KEY (NotificationId, PersonId),
                        FOREIGN KEY (NotificationId) REFERENCES notification_groups(NotificationId) ON DELETE CASCADE,
                        FOREIGN KEY (PersonId) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";

                // The commands run in dependency order: the groups table first, then the three
                // tables whose foreign keys point at it.
                using (MySqlCommand command = new MySqlCommand(createNotificationGroupsQuery, PrineZoDatabase.MelronorConnection))
                {
                    PrineZoDatabase.TryEnsureTable(command);
                }

                using (MySqlCommand command = new MySqlCommand(createEmailRegQuery, PrineZoDatabase.MelronorConnection))
                {
                    PrineZoDatabase.TryEnsureTable(command);
                }

                using (MySqlCommand command = new MySqlCommand(createSmsRegQuery, PrineZoDatabase.MelronorConnection))
                {
                    PrineZoDatabase.TryEnsureTable(command);
                }

                using (MySqlCommand command = new MySqlCommand(createVoiceRegQuery, PrineZoDatabase.MelronorConnection))
                {
                    PrineZoDatabase.TryEnsureTable(command);
                }
                // Runs while this method's connection is still open. EnsureGroupWebsiteSchema
                // never connects on its own and works on the shared connection it is given.
                EnsureGroupWebsiteSchema();

                // The finally block still runs after this return, so the connection is closed on
                // the success path as well.
                return;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to create notification tables", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Alias for GetStoredNotificationGroup. Both return null when the name matches nothing,
        /// the connection fails or any query throws.
        /// </summary>
        public NotificationGroup? GetNotificationGroup(string groupName)
        {
            return GetStoredNotificationGroup(groupName);
        }

        /// <summary>
        /// Reads one group row by GroupName, then fills its three channel lists and its leader list
        /// with four more queries on the same open connection. NotificationGroup is a struct, so
        /// the nullable return is what separates "not found" from a found group that has empty
        /// lists.
        /// </summary>
        public NotificationGroup? GetStoredNotificationGroup(string groupName)
        {
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return null;
            }
            try
            {
                // Must run before the SELECT, because the SELECT names ShowInBrowse, OpenForJoin
                // and Capacity. On a database without those columns the query would otherwise fail
                // and the method would return null.
                EnsureGroupWebsiteSchema();

                using (MySqlCommand command = new MySqlCommand(
                    @"SELECT NotificationId, CreatedAt, Description, IsActive, MeetingWhen, MeetingWhere, LinkedTeamId,
                             ShowInBrowse, OpenForJoin, Capacity
              FROM notification_groups 
              WHERE GroupName = @name", PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@name", groupName);
                    NotificationGroup group;
                    // The reader is closed at the end of this block, before the follow-up queries
                    // run, because one MySQL connection can only have one open data reader at a
                    // time.
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            return null;
                        }

                        int id = reader.GetInt32(0);
                        DateTime createdAt = reader.GetDateTime(1);
                        // Nullable text columns come back as null rather than an empty string.
                        string description = reader.IsDBNull(2) ? null : reader.GetString(2);
                        bool isActive = reader.GetBoolean(3);
                        string meetingWhen = reader.IsDBNull(4) ? null : reader.GetString(4);
                        string meetingWhere = reader.IsDBNull(5) ? null : reader.GetString(5);
                        // A NULL LinkedTeamId reads as 0, the same value UnlinkGroup stores as
                        // NULL, so 0 means no team is linked.
                        int linkedTeamId = reader.IsDBNull(6) ? 0 : reader.GetInt32(6);
                        // A NULL ShowInBrowse reads as false and a NULL OpenForJoin as true. These
                        // match the column defaults in EnsureGroupWebsiteSchema and the struct's
                        // own defaults.
                        bool showInBrowse = !reader.IsDBNull(7) && reader.GetBoolean(7);
                        bool openForJoin = reader.IsDBNull(8) || reader.GetBoolean(8);
                        // A NULL Capacity reads as 0, and a negative stored value is clamped to 0
                        // when the struct is built (for example, -5 becomes 0). This matches the
                        // writers, which store NULL for any capacity of 0 or less.
                        int capacity = reader.IsDBNull(9) ? 0 : reader.GetInt32(9);

                        // GroupName is taken from the argument, not read back from the row, so the
                        // returned struct carries the caller's string exactly as it was passed.
                        group = new NotificationGroup
                        {
                            Id = id,
                            GroupName = groupName,
                            Description = description,
                            CreatedAt = createdAt,
                            IsActive = isActive,
                            MeetingWhen = meetingWhen,
                            MeetingWhere = meetingWhere,
                            LinkedTeamId = linkedTeamId,
                            ShowInBrowse = showInBrowse,
                            OpenForJoin = openForJoin,
                            Capacity = capacity < 0 ? 0 : capacity
                        };
                    }

                    // These run after the reader's using block has closed it. Each call opens and
                    // closes its own reader on the shared connection.
                    group.PersonIdsRegisteredForEmails = LoadPersonIds("NotificationEmailRegistrations", group.Id);
                    group.PersonIdsRegisteredForSmsNotifications = LoadPersonIds("NotificationSmsRegistrations", group.Id);
                    group.PersonIdsRegisteredForVoiceCalls = LoadPersonIds("NotificationVoiceRegistrations", group.Id);
                    group.LeaderPersonIds = LoadLeaderIds(group.Id);
                    return group;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to load notification group", exception);
                return null;
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns every PersonId in the named registration table for one notification id, or an
        /// empty array when there are none. The table name is concatenated into the SQL, and every
        /// caller here passes one of the three registration table literals. The connection must
        /// already be open.
        /// </summary>
        private int[] LoadPersonIds(string tableName, int notificationId)
        {
            List<int> ids = new List<int>();
            using (MySqlCommand query = new MySqlCommand(
                "SELECT PersonId FROM " + tableName + " WHERE NotificationId = @nid",
                PrineZoDatabase.MelronorConnection))
            {
                query.Parameters.AddWithValue("@nid", notificationId);
                using (MySqlDataReader reader = query.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ids.Add(reader.GetInt32(0));
                    }
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Leaders are the notification_group_members rows with a non-zero IsLeader, so plain
        /// members with IsLeader 0 are left out. The member table is guaranteed by the
        /// EnsureGroupWebsiteSchema call made earlier in the calling method.
        /// </summary>
        private int[] LoadLeaderIds(int notificationId)
        {
            List<int> ids = new List<int>();
            using (MySqlCommand query = new MySqlCommand(
                "SELECT PersonId FROM notification_group_members WHERE NotificationId = @nid AND IsLeader <> 0",
                PrineZoDatabase.MelronorConnection))
            {
                query.Parameters.AddWithValue("@nid", notificationId);
                using (MySqlDataReader reader = query.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ids.Add(reader.GetInt32(0));
                    }
                }
            }
            return ids.ToArray();
        }

        // Contact details (email + cell) for the given active people, keyed by PersonId.
        // Read in batches so a large person set stays a few queries.
        public Dictionary<int, PersonContact> GetPersonContacts(IEnumerable<int> personIds)
        {
            Dictionary<int, PersonContact> contacts = new Dictionary<int, PersonContact>();
            // Duplicates and ids of 0 or less are dropped first. For example, {5, 0, 5, -2, 7}
            // becomes [5, 7], so no id takes a slot in a batch twice and an empty result skips the
            // database entirely.
            List<int> ids = DistinctPositive(personIds);
            if (ids.Count == 0)
            {
                return contacts;
            }

            // The deceased list is fetched before this method connects, and the filter is skipped
            // when that list is empty. If every id is removed, an empty dictionary is returned
            // without running a query.
            var deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
            if (deceased.Count > 0)
            {
                ids.RemoveAll(id => !PersonStatus.IsActive(id, deceased));
                if (ids.Count == 0)
                {
                    return contacts;
                }
            }

            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return contacts;
            }
            try
            {
                // Each batch holds at most 400 ids, one parameter per id. With 950 ids, the loop
                // runs at offsets 0, 400 and 800 and takes 400, 400 and 150 ids, which makes three
                // queries in total.
                const int Batch = 400;
                for (int offset = 0; offset < ids.Count; offset += Batch)
                {
                    int n = Math.Min(Batch, ids.Count - offset);
                    using MySqlCommand c = new MySqlCommand
                    {
                        Connection = PrineZoDatabase.MelronorConnection
                    };
                    // Parameter names restart at @p0 for every batch. This works because each
                    // batch builds a fresh command, so names never collide.
                    string inClause = AddInParameters(c, "p", ids, offset, n);
                    c.CommandText = "SELECT PersonId, Email, CellPhone FROM people WHERE PersonId IN (" + inClause + ")";
                    using (MySqlDataReader reader = c.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int personId = reader.GetInt32(0);
                            // The indexer is used instead of Add, so a repeated PersonId in the
                            // results overwrites the earlier entry instead of throwing. A NULL
                            // email or phone becomes an empty string, never null.
                            contacts[personId] = new PersonContact
                            {
                                Email = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                CellPhone = reader.IsDBNull(2) ? string.Empty : reader.GetString(2)
                            };
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // If a later batch fails, the entries from earlier batches stay in the dictionary,
                // so the result can be partial. The error is only logged.
                SimpleFileLogger.LogError("Failed to read notification contacts", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }

            return contacts;
        }

        /// <summary>
        /// Read-only contact pair. GetPersonContacts fills both fields with an empty string rather
        /// than null when the column is NULL.
        /// </summary>
        public readonly struct PersonContact
        {
            public string Email { get; init; }
            public string CellPhone { get; init; }
        }

        // Bulk-reads several notification groups in a single connection: one query for the group rows
        // and four for the subscriptions and leaders, instead of several queries per group. Results are
        // keyed by GroupName case-insensitively.
        public Dictionary<string, NotificationGroup> GetGroupsByName(IEnumerable<string> groupNames)
        {
            // The dictionary ignores case, so looking up "youth" finds a group whose stored name
            // is "Youth".
            Dictionary<string, NotificationGroup> groups = new Dictionary<string, NotificationGroup>(StringComparer.OrdinalIgnoreCase);
            List<string> wanted = new List<string>();
            if (groupNames != null)
            {
                foreach (string name in groupNames)
                {
                    // Blank and whitespace-only names are skipped, a case-insensitive check
                    // filters repeats, and each accepted name is trimmed before it becomes a
                    // parameter.
                    if (!string.IsNullOrWhiteSpace(name) && !wanted.Contains(name, StringComparer.OrdinalIgnoreCase))
                    {
                        wanted.Add(name.Trim());
                    }
                }
            }

            if (wanted.Count == 0)
            {
                return groups;
            }

            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return groups;
            }
            try
            {
                EnsureGroupWebsiteSchema();

                List<NotificationGroup> found = new List<NotificationGroup>();
                using (MySqlCommand query = new MySqlCommand())
                {
                    query.Connection = PrineZoDatabase.MelronorConnection;
                    // The list is known to be non-empty at this point, so the string overload
                    // returns real @g0, @g1 and so on, not its NULL placeholder.
                    string nameList = AddInParameters(query, "g", wanted);
                    // Only eight columns are read here. ShowInBrowse, OpenForJoin and Capacity are
                    // not selected, so groups from this method keep the struct defaults of false,
                    // true and 0 for them.
                    query.CommandText = @"SELECT NotificationId, GroupName, CreatedAt, Description, IsActive, MeetingWhen, MeetingWhere, LinkedTeamId
                        FROM notification_groups
                        WHERE GroupName IN (" + nameList + ")";
                    using (MySqlDataReader reader = query.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The channel and leader arrays start empty and are filled after this
                            // reader closes, because the bulk lookups need the connection free.
                            found.Add(new NotificationGroup
                            {
                                Id = reader.GetInt32(0),
                                GroupName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                CreatedAt = reader.GetDateTime(2),
                                Description = reader.IsDBNull(3) ? null : reader.GetString(3),
                                IsActive = reader.GetBoolean(4),
                                MeetingWhen = reader.IsDBNull(5) ? null : reader.GetString(5),
                                MeetingWhere = reader.IsDBNull(6) ? null : reader.GetString(6),
                                LinkedTeamId = reader.IsDBNull(7) ? 0 : reader.GetInt32(7),
                                PersonIdsRegisteredForEmails = Array.Empty<int>(),
                                PersonIdsRegisteredForSmsNotifications = Array.Empty<int>(),
                                PersonIdsRegisteredForVoiceCalls = Array.Empty<int>(),
                                LeaderPersonIds = Array.Empty<int>()
                            });
                        }
                    }
                }

                // No group matched any name, so none of the four follow-up queries is issued.
                if (found.Count == 0)
                {
                    return groups;
                }

                List<int> ids = new List<int>(found.Count);
                foreach (NotificationGroup group in found)
                {
                    ids.Add(group.Id);
                }
                // This is four queries in total, whatever the number of groups: one IN list over
                // all found ids for each registration table, plus one for the leader rows.
                Dictionary<int, int[]> emailIds = LoadIdsForGroups("NotificationEmailRegistrations", ids, false);
                Dictionary<int, int[]> smsIds = LoadIdsForGroups("NotificationSmsRegistrations", ids, false);
                Dictionary<int, int[]> voiceIds = LoadIdsForGroups("NotificationVoiceRegistrations", ids, false);
                Dictionary<int, int[]> leaderIds = LoadIdsForGroups("notification_group_members", ids, true);

                for (int i = 0; i < found.Count; i++)
                {
                    NotificationGroup group = found[i];
                    // A group with no rows in a table gets an empty array from IdsOrEmpty, never
                    // null.
                    group.PersonIdsRegisteredForEmails = IdsOrEmpty(emailIds, group.Id);
                    group.PersonIdsRegisteredForSmsNotifications = IdsOrEmpty(smsIds, group.Id);
                    group.PersonIdsRegisteredForVoiceCalls = IdsOrEmpty(voiceIds, group.Id);
                    group.LeaderPersonIds = IdsOrEmpty(leaderIds, group.Id);
                    // A group whose name read as NULL (stored as an empty string above) is not
                    // added to the result.
                    if (!string.IsNullOrEmpty(group.GroupName))
                    {
                        groups[group.GroupName] = group;
                    }
                }
            }
            catch (Exception exception)
            {
                // Groups are added to the dictionary only in the final loop, after every read has
                // succeeded, so a failing query leaves the result empty rather than partly filled.
                SimpleFileLogger.LogError("Failed to load notification groups", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }

            return groups;
        }

        // Fetches the PersonIds of one of the subscription tables (or the leader table) for a set of
        // notification ids with a single IN (...) query and buckets them by notification id.
        private Dictionary<int, int[]> LoadIdsForGroups(string tableName, IReadOnlyList<int> notificationIds, bool leadersOnly)
        {
            // Lists grow per notification id while rows are read, and are turned into arrays once
            // reading is done.
            Dictionary<int, List<int>> buckets = new Dictionary<int, List<int>>();

            // Table names cannot be parameterized, so only this fixed set is accepted.
            bool tableIsWhitelisted = tableName == "NotificationEmailRegistrations"
                || tableName == "NotificationSmsRegistrations"
                || tableName == "NotificationVoiceRegistrations"
                || tableName == "notification_group_members";
            // Any other table name returns an empty dictionary. Callers then see no ids for any
            // group.
            if (!tableIsWhitelisted)
            {
                return new Dictionary<int, int[]>();
            }

            MySqlCommand query = new MySqlCommand { Connection = PrineZoDatabase.MelronorConnection };
            try
            {
                // Uses the integer overload over the whole list. That overload has no placeholder
                // for zero values, so notificationIds must be non-empty; GetGroupsByName returns
                // early when it found no group, which keeps this true.
                string idList = AddInParameters(query, "n", notificationIds, 0, notificationIds.Count);
                // The IsLeader filter is only meaningful for notification_group_members. The
                // registration tables have no IsLeader column, and their callers pass false.
                string leaderFilter = leadersOnly ? " AND IsLeader <> 0" : string.Empty;
                query.CommandText = "SELECT NotificationId, PersonId FROM " + tableName + " WHERE NotificationId IN (" + idList + ")" + leaderFilter;
                MySqlDataReader reader = query.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        int notificationId = reader.GetInt32(0);
                        List<int> bucket;
                        // Rows (3,10), (5,11), (3,12) produce 3 → [10, 12] and 5 → [11]. The order
                        // inside a bucket follows the order the server returns the rows.
                        if (!buckets.TryGetValue(notificationId, out bucket))
                        {
                            bucket = new List<int>();
                            buckets[notificationId] = bucket;
                        }
                        bucket.Add(reader.GetInt32(1));
                    }

                    Dictionary<int, int[]> result = new Dictionary<int, int[]>();
                    foreach (KeyValuePair<int, List<int>> entry in buckets)
                    {
                        result[entry.Key] = entry.Value.ToArray();
                    }
                    return result;
                }
                finally
                {
                    // The reader is disposed before the command in the outer finally, which
                    // mirrors what nested using blocks would do.
                    if (reader != null) reader.Dispose();
                }
            }
            finally
            {
                if (query != null) query.Dispose();
            }
        }

        /// <summary>
        /// Returns the bucket for the notification id, or Array.Empty when that id had no rows.
        /// </summary>
        private static int[] IdsOrEmpty(Dictionary<int, int[]> lists, int notificationId)
        {
            int[] ids;
            return lists.TryGetValue(notificationId, out ids) ? ids : Array.Empty<int>();
        }

        /// <summary>
        /// Keeps the first occurrence of each positive id, in input order. A null input gives an
        /// empty list, and zeros and negatives are dropped.
        /// </summary>
        private static List<int> DistinctPositive(IEnumerable<int> personIds)
        {
            List<int> ids = new List<int>();
            if (personIds == null)
            {
                return ids;
            }
            HashSet<int> seen = new HashSet<int>();
            foreach (int personId in personIds)
            {
                if (personId > 0 && seen.Add(personId))
                {
                    ids.Add(personId);
                }
            }
            return ids;
        }

        private static string AddInParameters(MySqlCommand command, string prefix, IReadOnlyList<int> values, int start, int count)
        {
            List<string> names = new List<string>(count);
            for (int index = 0; index < count; index++)
            {
                // The index is formatted with the invariant culture, so the parameter name does
                // not depend on the thread's culture settings.
                string name = "@" + prefix + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
                names.Add(name);
                command.Parameters.AddWithValue(name, values[start + index]);
            }
            return string.Join(", ", names);
        }

        // String variant for a list that may be empty — used to scope name lookups to a small,
        // known set instead of pulling the whole notification_groups table. An empty list returns a
        // NULL placeholder, which matches nothing (and keeps the SQL valid), rather than emitting
        // the syntax-invalid "in ()" that would blow up the query.
        private static string AddInParameters(MySqlCommand command, string prefix, IReadOnlyList<string> values)
        {
            List<string> names = new List<string>(values.Count);
            for (int index = 0; index < values.Count; index++)
            {
                string name = "@" + prefix + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
                names.Add(name);
                // Values are bound exactly as given; GetGroupsByName has already trimmed them.
                command.Parameters.AddWithValue(name, values[index]);
            }
            return names.Count == 0 ? "NULL" : string.Join(", ", names);
        }

        /// <summary>
        /// Adds the six later notification_groups columns and creates the member, join request and
        /// post tables on the shared connection. It never connects or disconnects; every call site
        /// runs it inside a try block that has already connected. It is called on almost every read
        /// and write path, so TryAddColumn and the IF NOT EXISTS statements must accept a column or
        /// table that already exists.
        /// </summary>
        private void EnsureGroupWebsiteSchema()
        {
            PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "notification_groups", "MeetingWhen", "VARCHAR(255) NULL");
            PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "notification_groups", "MeetingWhere", "VARCHAR(255) NULL");
            PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "notification_groups", "LinkedTeamId", "INT NULL");
            // When MySQL adds a NOT NULL column with a default, existing rows take that default.
            // Groups stored before this column existed therefore read as not shown in browse and,
            // on the next line, as open for joining.
            PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "notification_groups", "ShowInBrowse", "TINYINT(1) NOT NULL DEFAULT 0");
            PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "notification_groups", "OpenForJoin", "TINYINT(1) NOT NULL DEFAULT 1");
            // Capacity is nullable. The writers store NULL for 0 or less, and
            // GetStoredNotificationGroup reads NULL back as 0.
            PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "notification_groups", "Capacity", "INT NULL");

            // One row per person per group, with IsLeader as a flag. The composite key allows a
            // pair only once, which is why AddGroupMember uses INSERT IGNORE.
            using (MySqlCommand command = new MySqlCommand(@"
                CREATE TABLE IF NOT EXISTS notification_group_members (
                    NotificationId INT UNSIGNED NOT NULL,
                    PersonId INT NOT NULL,
                    IsLeader TINYINT(1) NOT NULL DEFAULT 0,
                    PRIMARY KEY (NotificationId, PersonId),
                    FOREIGN KEY (NotificationId) REFERENCES notification_groups(NotificationId) ON DELETE CASCADE,
                    FOREIGN KEY (PersonId) REFERENCES people(PersonId) ON DELETE CASCADE
                )", PrineZoDatabase.MelronorConnection))
            {
                PrineZoDatabase.TryEnsureTable(command);
            }

            // Status is free text; this class writes "Pending", "Approved" and "Declined". The
            // schema has no unique key on the group-person pair, so InsertGroupJoinRequest's
            // lookup is what keeps a pair to one pending request.
            using (MySqlCommand command = new MySqlCommand(@"
                CREATE TABLE IF NOT EXISTS group_join_requests (
                    RequestId INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
                    NotificationId INT UNSIGNED NOT NULL,
                    PersonId INT NOT NULL,
                    Status VARCHAR(20) NOT NULL DEFAULT 'Pending',
                    CreatedAt DATETIME DEFAULT CURRENT_TIMESTAMP,
                    DecidedAt DATETIME NULL,
                    DecidedByPersonId INT NULL,
                    KEY idx_group_join_group (NotificationId, Status),
                    KEY idx_group_join_person (PersonId, Status),
                    FOREIGN KEY (NotificationId) REFERENCES notification_groups(NotificationId) ON DELETE CASCADE,
                    FOREIGN KEY (PersonId) REFERENCES people(PersonId) ON DELETE CASCADE
                )", PrineZoDatabase.MelronorConnection))
            {
                PrineZoDatabase.TryEnsureTable(command);
            }

            // Attachments are stored inline as LONGBLOB. ListGroupPosts only reports whether one
            // is present and does not transfer the bytes.
            using (MySqlCommand command = new MySqlCommand(@"
                CREATE TABLE IF NOT EXISTS group_posts (
                    PostId INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
                    NotificationId INT UNSIGNED NOT NULL,
                    AuthorPersonId INT NOT NULL,
                    Message VARCHAR(2000) NOT NULL,
                    AttachmentName VARCHAR(255) NULL,
                    AttachmentMime VARCHAR(120) NULL,
                    AttachmentData LONGBLOB NULL,
                    CreatedAt DATETIME DEFAULT CURRENT_TIMESTAMP,
                    UpdatedAt DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
                    KEY idx_group_posts_group (NotificationId, CreatedAt),
                    FOREIGN KEY (NotificationId) REFERENCES notification_groups(NotificationId) ON DELETE CASCADE,
                    FOREIGN KEY (AuthorPersonId) REFERENCES people(PersonId) ON DELETE CASCADE
                )", PrineZoDatabase.MelronorConnection))
            {
                PrineZoDatabase.TryEnsureTable(command);
            }
        }

        // Number of columns with the given name on the given table in the current schema.
        private static int SchemaCount(string tableName, string columnName)
        {
            // Queries information_schema for the database the connection currently uses, via
            // DATABASE(), so the connection must be open. A NULL or missing scalar counts as 0.
            using (MySqlCommand probe = new MySqlCommand(
                @"SELECT COUNT(*) FROM information_schema.COLUMNS
                  WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table AND COLUMN_NAME = @column",
                PrineZoDatabase.MelronorConnection))
            {
                probe.Parameters.AddWithValue("@table", tableName);
                probe.Parameters.AddWithValue("@column", columnName);
                object value = probe.ExecuteScalar();
                return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Lists a group's posts newest first, with PostId breaking ties between posts that share a
        /// CreatedAt. It returns an empty list when the connection fails, and whatever was read so
        /// far if a later error is logged.
        /// </summary>
        public List<GroupPostSummary> ListGroupPosts(int notificationId)
        {
            List<GroupPostSummary> posts = new List<GroupPostSummary>();
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return posts;
            }
            try
            {
                EnsureGroupWebsiteSchema();
                using (MySqlCommand command = new MySqlCommand(@"
                    SELECT p.PostId, p.AuthorPersonId, p.Message, p.CreatedAt, p.AttachmentName,
                           CASE WHEN p.AttachmentData IS NULL THEN 0 ELSE 1 END,
                           TRIM(CONCAT(IFNULL(a.FirstName, ''), ' ', IFNULL(a.LastName, '')))
                    FROM group_posts p
                    LEFT JOIN people a ON a.PersonId = p.AuthorPersonId
                    WHERE p.NotificationId = @nid
                    ORDER BY p.CreatedAt DESC, p.PostId DESC", PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@nid", notificationId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            posts.Add(new GroupPostSummary
                            {
                                PostId = reader.GetInt32(0),
                                AuthorPersonId = reader.GetInt32(1),
                                Message = reader.IsDBNull(2) ? "" : reader.GetString(2),
                                CreatedAt = reader.IsDBNull(3) ? DateTime.MinValue : reader.GetDateTime(3),
                                AttachmentName = reader.IsDBNull(4) ? "" : reader.GetString(4),
                                HasAttachment = !reader.IsDBNull(5) && reader.GetInt32(5) != 0,
                                AuthorName = reader.IsDBNull(6) ? "" : reader.GetString(6)
                            });
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to list group posts", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
            return posts;
        }

        /// <summary>
        /// Returns true only when a row was actually removed. A post id of 0 or less is rejected
        /// before connecting, and an unknown id returns false.
        /// </summary>
        public bool DeleteGroupPost(int postId)
        {
            if (postId <= 0)
            {
                return false;
            }
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                EnsureGroupWebsiteSchema();
                using (MySqlCommand command = new MySqlCommand(@"DELETE FROM group_posts WHERE PostId = @id", PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", postId);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to delete group post", exception);
                return false;
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Inserts a new group; NotificationId and CreatedAt come from the auto-increment and the
        /// column default. LinkedTeamId is not written, so a new group starts unlinked. A name
        /// already in use breaks uk_groupname; that error is logged, not thrown, and the caller is
        /// not told.
        /// </summary>
        public void CreateNotificationGroup(NotificationGroup group)
        {
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return;
            }
            try
            {
                EnsureGroupWebsiteSchema();

                string createNotificationGroupQuery = @"INSERT INTO notification_groups (GroupName, Description, IsActive, MeetingWhen, MeetingWhere, ShowInBrowse, OpenForJoin, Capacity)
                      VALUES (@name, @desc, @active, @when, @where, @show, @open, @spots)";

                using (MySqlCommand command = new MySqlCommand(createNotificationGroupQuery, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@name", group.GroupName);
                    command.Parameters.AddWithValue("@desc", (object)group.Description ?? DBNull.Value);
                    command.Parameters.AddWithValue("@active", group.IsActive ? 1 : 0);
                    // Blank meeting text is stored as NULL and other text is trimmed. For example,
                    // "  Sundays 9am " is stored as "Sundays 9am" and "   " as NULL.
                    command.Parameters.AddWithValue("@when", string.IsNullOrWhiteSpace(group.MeetingWhen) ? DBNull.Value : group.MeetingWhen.Trim());
                    command.Parameters.AddWithValue("@where", string.IsNullOrWhiteSpace(group.MeetingWhere) ? DBNull.Value : group.MeetingWhere.Trim());
                    command.Parameters.AddWithValue("@show", group.ShowInBrowse ? 1 : 0);
                    command.Parameters.AddWithValue("@open", group.OpenForJoin ? 1 : 0);
                    // A capacity of 0 or less is stored as NULL, which GetStoredNotificationGroup
                    // reads back as 0.
                    command.Parameters.AddWithValue("@spots", group.Capacity > 0 ? (object)group.Capacity : DBNull.Value);
                    command.ExecuteNonQuery();
                    // Reached only when the insert did not throw, so a failed insert leaves the
                    // cached group choices as they were. A successful insert makes the next
                    // ListGroupChoices read from the database.
                    ReferenceDataCache.Invalidate("group-choices");
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to create notification group", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Deletes a group by exact name. The cascading foreign keys remove its registrations,
        /// member rows, join requests and posts along with it. A name that matches no row deletes
        /// nothing, but the cache is still invalidated.
        /// </summary>
        public void DeleteGroup(string groupName)
        {
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "DELETE FROM notification_groups WHERE GroupName = @name",
                    PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@name", groupName);
                    command.ExecuteNonQuery();
                    ReferenceDataCache.Invalidate("group-choices");
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to delete notification group", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Makes sure the schema exists, then lists every group name, active or not.
        /// CreateNotificationTables connects and disconnects on its own, so it must finish before
        /// this method opens its connection. There is no ORDER BY, so names come back in whatever
        /// order the server returns them.
        /// </summary>
        public List<string> ReturnAllGroups()
        {
            NotificationsDatabase.Instance.CreateNotificationTables();
            List<string> groups = new List<string>();

            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return groups;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT GroupName FROM notification_groups",
                    PrineZoDatabase.MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // GroupName is NOT NULL in the schema, so the value is read without a
                            // DBNull check.
                            groups.Add(reader.GetString(0));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to retrieve notification groups", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }

            return groups;
        }

        // Id + name of every active notification group the given person leads, in name order.
        // Empty when the person leads none.
        public List<(int Id, string Name)> GroupsLedBy(int personId)
        {
            List<(int Id, string Name)> groups = new List<(int Id, string Name)>();
            if (personId <= 0)
            {
                return groups;
            }

            // Guarantee the tables rather than depending on call order.
            CreateNotificationTables();
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return groups;
            }
            try
            {
                // Still needed after CreateNotificationTables, because that method can return
                // early from its SchemaMemory check without creating notification_group_members.
                EnsureGroupWebsiteSchema();
                // A row needs both a non-zero IsLeader and an active group, so a person who leads
                // an inactive group gets nothing for it.
                using (MySqlCommand command = new MySqlCommand(@"SELECT g.NotificationId, g.GroupName
                      FROM notification_groups g
                      INNER JOIN notification_group_members m ON m.NotificationId = g.NotificationId
                      WHERE m.PersonId = @person AND m.IsLeader <> 0 AND g.IsActive <> 0
                      ORDER BY g.GroupName", PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@person", personId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                            string name = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                            // Rows with a zero id or an empty name are skipped.
                            if (id > 0 && name.Length > 0)
                            {
                                groups.Add((id, name));
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not list groups led by a person", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
            return groups;
        }

        // Send choices built from the stored group names and the team group names.
        public List<TeamNotifyGroups.SendChoice> ReturnSendChoices()
        {
            // Each call rereads all stored group names through ReturnAllGroups; no cache is used
            // on this path.
            return TeamNotifyGroups.SendChoices(ReturnAllGroups(), TeamNotifyGroups.GroupNames());
        }

        // Id + trimmed name of every notification group, cached briefly after a successful read.
        public List<(int GroupId, string GroupName)> ListGroupChoices()
        {
            // A cache hit returns at once, without the schema check or any query.
            if (ReferenceDataCache.TryGet("group-choices", out List<(int, string)> cached) && cached != null)
            {
                return cached;
            }
            // Same ordering as ReturnAllGroups: the schema setup runs and disconnects before this
            // method connects.
            NotificationsDatabase.Instance.CreateNotificationTables();
            List<(int GroupId, string GroupName)> groups = new List<(int, string)>();
            // Set to true only after the reader has gone through every row, so a failed or partly
            // read list is never stored in the cache.
            bool listed = false;

            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return groups;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT NotificationId, GroupName FROM notification_groups ORDER BY GroupName",
                    PrineZoDatabase.MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                            string name = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                            // Rows without a positive id are skipped. Names are trimmed, but an
                            // empty name is kept, unlike in GroupsLedBy.
                            if (id > 0)
                            {
                                groups.Add((id, name.Trim()));
                            }
                        }
                        listed = true;
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to retrieve notification groups", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }

            if (listed)
            {
                // The loader handed to GetOrLoad just returns the list already read, so storing it
                // costs no second query. It is kept under "group-choices", the key the create,
                // save and delete methods invalidate.
                ReferenceDataCache.GetOrLoad("group-choices", ReferenceDataCache.ShortTtl,
                    () => CacheLoad<List<(int GroupId, string GroupName)>>.Keep(groups));
            }
            return groups;
        }

        /// <summary>
        /// Saves by GroupName: if no stored group has that name, the work goes to
        /// CreateNotificationGroup; otherwise the existing row is updated. The existence check is a
        /// full GetStoredNotificationGroup load, which connects and disconnects before this method
        /// connects. A lookup that fails returns null, so it also leads to the insert path.
        /// </summary>
        public void SaveNotificationGroup(NotificationGroup group)
        {
            string groupName = group.GroupName;
            bool exists = NotificationsDatabase.Instance.GetStoredNotificationGroup(groupName).HasValue;
            if (!exists)
            {
                CreateNotificationGroup(group);
                return;
            }
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return;
            }
            try
            {
                EnsureGroupWebsiteSchema();

                // Only descriptive and website settings change. GroupName picks the row, and
                // LinkedTeamId and the audience lists are left as stored;
                // SaveGroupSubscriptionsInTransaction writes those.
                string saveNotificationGroupQuery = @"UPDATE notification_groups
                      SET Description = @desc, IsActive = @active, MeetingWhen = @when, MeetingWhere = @where,
                          ShowInBrowse = @show, OpenForJoin = @open, Capacity = @spots
                      WHERE GroupName = @name";

                using (MySqlCommand command = new MySqlCommand(saveNotificationGroupQuery, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@name", group.GroupName);
                    command.Parameters.AddWithValue("@desc", (object)group.Description ?? DBNull.Value);
                    command.Parameters.AddWithValue("@active", group.IsActive ? 1 : 0);
                    command.Parameters.AddWithValue("@when", string.IsNullOrWhiteSpace(group.MeetingWhen) ? DBNull.Value : group.MeetingWhen.Trim());
                    command.Parameters.AddWithValue("@where", string.IsNullOrWhiteSpace(group.MeetingWhere) ? DBNull.Value : group.MeetingWhere.Trim());
                    command.Parameters.AddWithValue("@show", group.ShowInBrowse ? 1 : 0);
                    command.Parameters.AddWithValue("@open", group.OpenForJoin ? 1 : 0);
                    command.Parameters.AddWithValue("@spots", group.Capacity > 0 ? (object)group.Capacity : DBNull.Value);
                    command.ExecuteNonQuery();
                    // Runs only after the update succeeded, so cached choices are dropped only
                    // when the row may have changed.
                    ReferenceDataCache.Invalidate("group-choices");
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to save notification group", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The six Subscribe and Unsubscribe wrappers only pick the table. Each call opens and
        /// closes its own connection.
        /// </summary>
        public void SubscribeEmail(int notificationId, int personId)
        {
            Subscribe("NotificationEmailRegistrations", notificationId, personId);
        }

        public void UnsubscribeEmail(int notificationId, int personId)
        {
            Unsubscribe("NotificationEmailRegistrations", notificationId, personId);
        }

        public void SubscribeSms(int notificationId, int personId)
        {
            Subscribe("NotificationSmsRegistrations", notificationId, personId);
        }

        public void UnsubscribeSms(int notificationId, int personId)
        {
            Unsubscribe("NotificationSmsRegistrations", notificationId, personId);
        }

        public void SubscribeVoice(int notificationId, int personId)
        {
            Subscribe("NotificationVoiceRegistrations", notificationId, personId);
        }

        public void UnsubscribeVoice(int notificationId, int personId)
        {
            Unsubscribe("NotificationVoiceRegistrations", notificationId, personId);
        }

        /// <summary>
        /// Adds one person to one channel of a group. INSERT IGNORE with the (NotificationId,
        /// PersonId) primary key makes a repeated subscription leave the single existing row. The
        /// table name is concatenated into the SQL, and the only callers pass the three
        /// registration table literals.
        /// </summary>
        private void Subscribe(string tableName, int notificationId, int personId)
        {
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return;
            }
            try
            {
                string query = "INSERT IGNORE INTO " + tableName + " (NotificationId, PersonId) VALUES (@nid, @pid)";
                using (MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@nid", notificationId);
                    command.Parameters.AddWithValue("@pid", personId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError($"Failed to subscribe person {personId} to notification {notificationId} in {tableName}", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Removing a pair that is not subscribed affects no rows and is not reported. Any error is
        /// only logged.
        /// </summary>
        private void Unsubscribe(string tableName, int notificationId, int personId)
        {
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return;
            }
            try
            {
                string query = "DELETE FROM " + tableName + " WHERE NotificationId = @nid AND PersonId = @pid";
                using (MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@nid", notificationId);
                    command.Parameters.AddWithValue("@pid", personId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError($"Failed to unsubscribe person {personId} from notification {notificationId} in {tableName}", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        // Attaches an existing team to a notification group. No copy is made.
        public bool LinkGroup(int groupId, int teamId)
        {
            if (groupId <= 0 || teamId <= 0)
            {
                return false;
            }
            // Linking passes keepMembers false and no roster, so the group's own registration rows
            // are not touched and stay stored while the team is linked.
            return WriteLinkedTeam(groupId, teamId, keepMembers: false, personIds: null);
        }

        // Detaches the team. When keepMembers is true the given roster becomes the group's own
        // audience (choices made in the picker survive the toggle); when false the own audience
        // is left as it is.
        public bool UnlinkGroup(int groupId, bool keepMembers, IReadOnlyCollection<int> personIds)
        {
            if (groupId <= 0)
            {
                return false;
            }
            // Team id 0 tells WriteLinkedTeam to store NULL, which readers report back as
            // LinkedTeamId 0.
            return WriteLinkedTeam(groupId, 0, keepMembers, personIds);
        }

        /// <summary>
        /// Sets or clears LinkedTeamId in one transaction, first replacing the own audience when
        /// unlinking with keepMembers. Returns false when TeamsEditAccess.CanEdit refuses, the
        /// connection fails or any statement throws. On a throw the transaction is rolled back
        /// before the outer catch logs the error. The update's row count is not checked, so a group
        /// id with no row still returns true.
        /// </summary>
        private bool WriteLinkedTeam(int groupId, int teamId, bool keepMembers, IReadOnlyCollection<int> personIds)
        {
            if (!TeamsEditAccess.CanEdit())
            {
                return false;
            }
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                EnsureGroupWebsiteSchema();
                using (MySqlTransaction transaction = PrineZoDatabase.MelronorConnection.BeginTransaction())
                {
                    try
                    {
                        // The roster is written only when unlinking with keepMembers. It runs
                        // inside the same transaction, so a failure there also undoes the link
                        // change.
                        if (teamId <= 0 && keepMembers)
                        {
                            ReplaceOwnMembers(transaction, groupId, personIds);
                        }
                        using (MySqlCommand update = new MySqlCommand(@"UPDATE notification_groups
                          SET LinkedTeamId = @team
                          WHERE NotificationId = @id", PrineZoDatabase.MelronorConnection, transaction))
                        {
                            update.Parameters.AddWithValue("@team", teamId > 0 ? (object)teamId : DBNull.Value);
                            update.Parameters.AddWithValue("@id", groupId);
                            update.ExecuteNonQuery();
                            // Commit happens inside the using block. Disposing a committed
                            // transaction keeps the committed work, while disposing an uncommitted
                            // one rolls it back.
                            transaction.Commit();
                            return true;
                        }
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to save a group team link", exception);
                return false;
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        // Writes the group's own audience: every distinct valid person on all three subscription
        // tables; existing leaders are kept only where they remain on the roster.
        private void ReplaceOwnMembers(MySqlTransaction transaction, int groupId, IReadOnlyCollection<int> personIds)
        {
            // Roster ids are reduced to distinct positive values in input order. For example, {4,
            // 4, 9, -1} becomes [4, 9]; seen also serves the leader check below.
            List<int> roster = new List<int>();
            HashSet<int> seen = new HashSet<int>();
            if (personIds != null)
            {
                foreach (int personId in personIds)
                {
                    if (personId > 0 && seen.Add(personId))
                    {
                        roster.Add(personId);
                    }
                }
            }

            // Leaders are read before anything is deleted, and only those still on the roster are
            // kept. With prior leaders 9 and 12 and roster [4, 9], only 9 stays a leader.
            List<int> priorLeaders = new List<int>();
            using (MySqlCommand leaders = new MySqlCommand(
                "SELECT PersonId FROM notification_group_members WHERE NotificationId = @nid AND IsLeader <> 0",
                PrineZoDatabase.MelronorConnection, transaction))
            {
                leaders.Parameters.AddWithValue("@nid", groupId);
                using (MySqlDataReader reader = leaders.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int leaderId = reader.GetInt32(0);
                        if (seen.Contains(leaderId))
                        {
                            priorLeaders.Add(leaderId);
                        }
                    }
                }
            }

            // Every roster person is written to all three channels. After an unlink with
            // keepMembers, each member has email, SMS and voice subscriptions whatever their
            // earlier per-channel choices were.
            string[] tables = { "NotificationEmailRegistrations", "NotificationSmsRegistrations", "NotificationVoiceRegistrations" };
            foreach (string table in tables)
            {
                using (MySqlCommand clear = new MySqlCommand("DELETE FROM " + table + " WHERE NotificationId = @nid",
                    PrineZoDatabase.MelronorConnection, transaction))
                {
                    clear.Parameters.AddWithValue("@nid", groupId);
                    clear.ExecuteNonQuery();
                }
                foreach (int personId in roster)
                {
                    // Plain INSERT is enough here, because this group's rows in the table were
                    // just cleared and the roster holds no duplicates.
                    using (MySqlCommand insert = new MySqlCommand("INSERT INTO " + table + " (NotificationId, PersonId) VALUES (@nid, @pid)",
                        PrineZoDatabase.MelronorConnection, transaction))
                    {
                        insert.Parameters.AddWithValue("@nid", groupId);
                        insert.Parameters.AddWithValue("@pid", personId);
                        insert.ExecuteNonQuery();
                    }
                }
            }

            // Every member row of the group is removed, and only the kept leaders are reinserted
            // with IsLeader 1. Non-leader member rows are not recreated.
            using (MySqlCommand clearLeaders = new MySqlCommand("DELETE FROM notification_group_members WHERE NotificationId = @nid",
                PrineZoDatabase.MelronorConnection, transaction))
            {
                clearLeaders.Parameters.AddWithValue("@nid", groupId);
                clearLeaders.ExecuteNonQuery();
            }
            foreach (int leaderId in priorLeaders)
            {
                using (MySqlCommand insert = new MySqlCommand(
                    "INSERT INTO notification_group_members (NotificationId, PersonId, IsLeader) VALUES (@nid, @pid, 1)",
                    PrineZoDatabase.MelronorConnection, transaction))
                {
                    insert.Parameters.AddWithValue("@nid", groupId);
                    insert.Parameters.AddWithValue("@pid", leaderId);
                    insert.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns 0 when the group row is missing or LinkedTeamId is NULL. It needs the shared
        /// connection to be open already.
        /// </summary>
        private int ReadLinkedTeamId(int groupId)
        {
            using (MySqlCommand query = new MySqlCommand(
                "SELECT LinkedTeamId FROM notification_groups WHERE NotificationId = @id",
                PrineZoDatabase.MelronorConnection))
            {
                query.Parameters.AddWithValue("@id", groupId);
                object value = query.ExecuteScalar();
                return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Delete + insert the three registration tables and (optionally) the leader flags atomically.
        /// </summary>
        public bool SaveGroupSubscriptionsInTransaction(
            int groupId,
            IList<int> emailPersonIds,
            IList<int> smsPersonIds,
            IList<int> voicePersonIds,
            IList<int> leaderPersonIds = null)
        {
            // A group id of 0 or less returns false before any connection is made.
            if (groupId <= 0)
            {
                return false;
            }
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                EnsureGroupWebsiteSchema();

                // A linked group's rosters live on the team, so audience writes are refused.
                if (ReadLinkedTeamId(groupId) > 0)
                {
                    return false;
                }

                // All deletes and inserts share tx. An exception rolls everything back, so the
                // group never ends up with some lists replaced and others not.
                using (MySqlTransaction tx = PrineZoDatabase.MelronorConnection.BeginTransaction())
                {
                    try
                    {
                        foreach (string table in new[]
                                 {
                                     "NotificationEmailRegistrations",
                                     "NotificationSmsRegistrations",
                                     "NotificationVoiceRegistrations"
                                 })
                        {
                            using (MySqlCommand delete = new MySqlCommand(
                                       "DELETE FROM " + table + " WHERE NotificationId = @nid",
                                       PrineZoDatabase.MelronorConnection,
                                       tx))
                            {
                                delete.Parameters.AddWithValue("@nid", groupId);
                                delete.ExecuteNonQuery();
                            }
                        }

                        // Channel lists are inserted as given with plain INSERT. Each list must
                        // hold distinct ids: a repeated PersonId breaks the primary key, rolls
                        // back the whole save and makes the method return false.
                        foreach (int pid in emailPersonIds)
                        {
                            using (MySqlCommand insert = new MySqlCommand(
                                       "INSERT INTO NotificationEmailRegistrations (NotificationId, PersonId) VALUES (@nid, @pid)",
                                       PrineZoDatabase.MelronorConnection,
                                       tx))
                            {
                                insert.Parameters.AddWithValue("@nid", groupId);
                                insert.Parameters.AddWithValue("@pid", pid);
                                insert.ExecuteNonQuery();
                            }
                        }

                        foreach (int pid in smsPersonIds)
                        {
                            using (MySqlCommand insert = new MySqlCommand(
                                       "INSERT INTO NotificationSmsRegistrations (NotificationId, PersonId) VALUES (@nid, @pid)",
                                       PrineZoDatabase.MelronorConnection,
                                       tx))
                            {
                                insert.Parameters.AddWithValue("@nid", groupId);
                                insert.Parameters.AddWithValue("@pid", pid);
                                insert.ExecuteNonQuery();
                            }
                        }

                        foreach (int pid in voicePersonIds)
                        {
                            using (MySqlCommand insert = new MySqlCommand(
                                       "INSERT INTO NotificationVoiceRegistrations (NotificationId, PersonId) VALUES (@nid, @pid)",
                                       PrineZoDatabase.MelronorConnection,
                                       tx))
                            {
                                insert.Parameters.AddWithValue("@nid", groupId);
                                insert.Parameters.AddWithValue("@pid", pid);
                                insert.ExecuteNonQuery();
                            }
                        }

                        // A null leader list leaves every member row as it is. A non-null list,
                        // even an empty one, first deletes all member rows of the group, so
                        // non-leader members are removed as well.
                        if (leaderPersonIds != null)
                        {
                            using (MySqlCommand delete = new MySqlCommand(
                                       "DELETE FROM notification_group_members WHERE NotificationId = @nid",
                                       PrineZoDatabase.MelronorConnection,
                                       tx))
                            {
                                delete.Parameters.AddWithValue("@nid", groupId);
                                delete.ExecuteNonQuery();
                            }

                            // Unlike the channel lists, leaders are filtered here: ids of 0 or
                            // less and repeats are skipped. For example, [3, 0, 3, 8] inserts
                            // leader rows for 3 and 8.
                            HashSet<int> leaders = new HashSet<int>();
                            foreach (int pid in leaderPersonIds)
                            {
                                if (pid <= 0 || !leaders.Add(pid))
                                {
                                    continue;
                                }
                                using (MySqlCommand insert = new MySqlCommand(
                                           "INSERT INTO notification_group_members (NotificationId, PersonId, IsLeader) VALUES (@nid, @pid, 1)",
                                           PrineZoDatabase.MelronorConnection,
                                           tx))
                                {
                                    insert.Parameters.AddWithValue("@nid", groupId);
                                    insert.Parameters.AddWithValue("@pid", pid);
                                    insert.ExecuteNonQuery();
                                }
                            }
                        }

                        tx.Commit();
                        return true;
                    }
                    catch
                    {
                        tx.Rollback();
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError($"Failed to save group subscriptions for group {groupId}", exception);
                return false;
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns people sorted by last name, then first name, skipping anyone
        /// PersonStatus.IsActive rejects using the deceased list fetched before connecting. A NULL
        /// email or phone stays null here, unlike GetPersonContacts, which uses empty strings.
        /// </summary>
        public List<Person> GetAllPersons()
        {
            List<Person> persons = new List<Person>();
            var deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return persons;
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT PersonId, CONCAT(FirstName, ' ', LastName) AS Name, Email, CellPhone FROM people ORDER BY LastName, FirstName",
                    PrineZoDatabase.MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int personId = reader.GetInt32(0);
                            if (!PersonStatus.IsActive(personId, deceased))
                            {
                                continue;
                            }
                            persons.Add(new Person
                            {
                                Id = personId,
                                Name = reader.GetString(1),
                                Email = reader.IsDBNull(2) ? null : reader.GetString(2),
                                CellPhone = reader.IsDBNull(3) ? null : reader.GetString(3)
                            });
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to retrieve persons", exception);
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }

            return persons;
        }

        /// <summary>
        /// Returns the email, or "" when the connection fails, the read throws or
        /// MemberFieldRead.Text gives null. An empty string therefore cannot tell a missing person
        /// apart from a failure.
        /// </summary>
        public string GetPersonEmail(int id)
        {
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return "";
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand("SELECT Email FROM people WHERE PersonId = @id", PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    return MemberFieldRead.Text(command) ?? "";
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError($"Failed to get email for person {id}", exception);
                return "";
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Same contract as GetPersonEmail, for the CellPhone column.
        /// </summary>
        public string GetPersonCellPhone(int id)
        {
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return "";
            }
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT CellPhone FROM people WHERE PersonId = @id",
                    PrineZoDatabase.MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    return MemberFieldRead.Text(command) ?? "";
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError($"Failed to get cell phone for person {id}", exception);
                return "";
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        // ======================================================================
        // Self-service group joining: each approval subscribes the person by
        // email and records the membership.
        // ======================================================================

        // Records a self-service request to join a group (one open request per person per group).
        public int InsertGroupJoinRequest(int groupId, int personId)
        {
            // Returns 0 for a non-positive group or person id, for a failed connection and for any
            // logged error. Otherwise it returns a positive RequestId.
            if (groupId <= 0 || personId <= 0)
            {
                return 0;
            }
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return 0;
            }
            try
            {
                EnsureGroupWebsiteSchema();
                // An existing pending request for the same pair is returned instead of inserting
                // another, so a repeated submission gives back the same RequestId. Approved or
                // declined requests do not block a new one.
                using (MySqlCommand existing = new MySqlCommand(
                           @"SELECT RequestId FROM group_join_requests
                      WHERE NotificationId = @group AND PersonId = @person AND Status = 'Pending'
                      ORDER BY RequestId DESC LIMIT 1",
                           PrineZoDatabase.MelronorConnection))
                {
                    existing.Parameters.AddWithValue("@group", groupId);
                    existing.Parameters.AddWithValue("@person", personId);
                    object value = existing.ExecuteScalar();
                    if (value != null && value != DBNull.Value)
                    {
                        return Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }

                using (MySqlCommand insert = new MySqlCommand(
                           @"INSERT INTO group_join_requests (NotificationId, PersonId, Status)
                      VALUES (@group, @person, 'Pending')",
                           PrineZoDatabase.MelronorConnection))
                {
                    insert.Parameters.AddWithValue("@group", groupId);
                    insert.Parameters.AddWithValue("@person", personId);
                    insert.ExecuteNonQuery();
                    // LastInsertedId is the auto-increment RequestId of the row just inserted.
                    return (int)insert.LastInsertedId;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to store a group join request", exception);
                return 0;
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Finds a join request by requestId or, when requestId is 0 or less, by the newest pending
        /// request for groupId and personId, then marks it approved or declined. Reached means a
        /// request was found, and Changed means this call moved it out of Pending. Approval also
        /// adds an email subscription and a member row through AddGroupMember on the same
        /// connection. On any exception both flags are reset to false.
        /// </summary>
        public GroupJoinOutcome DecideGroupJoin(int requestId, int groupId, int personId, bool approve, int decidedByPersonId)
        {
            GroupJoinOutcome outcome = new GroupJoinOutcome();
            // Needs either a positive requestId or both a positive group id and a positive person
            // id. For example, (0, 5, 0) returns an empty outcome without connecting.
            if (requestId <= 0 && (groupId <= 0 || personId <= 0))
            {
                return outcome;
            }
            if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
            {
                return outcome;
            }
            try
            {
                EnsureGroupWebsiteSchema();

                int requestKey = 0;
                int requestGroupId = 0;
                int requestPersonId = 0;
                string requestStatus = string.Empty;
                string groupName = string.Empty;
                string email = string.Empty;
                string findSql = requestId > 0
                    ? @"SELECT r.RequestId, r.NotificationId, r.PersonId, r.Status, g.GroupName, IFNULL(p.Email, '')
                        FROM group_join_requests r
                        INNER JOIN notification_groups g ON g.NotificationId = r.NotificationId
                        LEFT JOIN people p ON p.PersonId = r.PersonId
                        WHERE r.RequestId = @id"
                    : @"SELECT r.RequestId, r.NotificationId, r.PersonId, r.Status, g.GroupName, IFNULL(p.Email, '')
                        FROM group_join_requests r
                        INNER JOIN notification_groups g ON g.NotificationId = r.NotificationId
                        LEFT JOIN people p ON p.PersonId = r.PersonId
                        WHERE r.NotificationId = @group AND r.PersonId = @person AND r.Status = 'Pending'
                        ORDER BY r.RequestId DESC LIMIT 1";
                using (MySqlCommand find = new MySqlCommand(findSql, PrineZoDatabase.MelronorConnection))
                {
                    // All three parameters are bound whichever SQL text was chosen, so one command
                    // serves both lookups. The text decides which parameters it uses.
                    find.Parameters.AddWithValue("@id", requestId);
                    find.Parameters.AddWithValue("@group", groupId);
                    find.Parameters.AddWithValue("@person", personId);
                    using (MySqlDataReader reader = find.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            // No match, including a request whose group row is gone (because of
                            // the inner join), returns with Reached still false.
                            return outcome;
                        }
                        requestKey = reader.GetInt32(0);
                        requestGroupId = reader.GetInt32(1);
                        requestPersonId = reader.GetInt32(2);
                        requestStatus = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                        groupName = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                        email = reader.IsDBNull(5) ? string.Empty : reader.GetString(5);
                    }
                }

                outcome.Reached = true;
                outcome.GroupName = groupName;
                outcome.Email = email;
                // The comparison is an exact, case-sensitive match against "Pending".
                if (!string.Equals(requestStatus, "Pending", StringComparison.Ordinal))
                {
                    // Already decided: nothing to do, so Changed stays false.
                    return outcome;
                }

                string newStatus = approve ? "Approved" : "Declined";
                using (MySqlCommand update = new MySqlCommand(
                           @"UPDATE group_join_requests
                      SET Status = @status, DecidedAt = CURRENT_TIMESTAMP, DecidedByPersonId = @who
                      WHERE RequestId = @id AND Status = 'Pending'",
                           PrineZoDatabase.MelronorConnection))
                {
                    update.Parameters.AddWithValue("@status", newStatus);
                    update.Parameters.AddWithValue("@who", decidedByPersonId > 0 ? (object)decidedByPersonId : DBNull.Value);
                    update.Parameters.AddWithValue("@id", requestKey);
                    // The WHERE clause repeats Status = 'Pending'. If another caller decided the
                    // request between the read and this update, no row changes and the outcome
                    // keeps Reached true and Changed false.
                    if (update.ExecuteNonQuery() < 1)
                    {
                        return outcome;
                    }
                }

                if (approve)
                {
                    // Uses the group and person stored on the request, not the arguments, so a
                    // lookup by requestId alone still adds the right pair.
                    AddGroupMember(requestGroupId, requestPersonId);
                }
                outcome.Changed = true;
                return outcome;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Failed to decide a group join request", exception);
                outcome.Reached = false;
                outcome.Changed = false;
                return outcome;
            }
            finally
            {
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Both inserts use INSERT IGNORE. Approving someone who is already subscribed or already a
        /// member leaves the existing row, including any leader flag, unchanged. The shared
        /// connection must already be open.
        /// </summary>
        private void AddGroupMember(int groupId, int personId)
        {
            // Subscribe by email and record the membership.
            using (MySqlCommand subscribe = new MySqlCommand(
                       "INSERT IGNORE INTO NotificationEmailRegistrations (NotificationId, PersonId) VALUES (@group, @person)",
                       PrineZoDatabase.MelronorConnection))
            {
                subscribe.Parameters.AddWithValue("@group", groupId);
                subscribe.Parameters.AddWithValue("@person", personId);
                subscribe.ExecuteNonQuery();
            }

            using (MySqlCommand member = new MySqlCommand(
                       "INSERT IGNORE INTO notification_group_members (NotificationId, PersonId, IsLeader) VALUES (@group, @person, 0)",
                       PrineZoDatabase.MelronorConnection))
            {
                member.Parameters.AddWithValue("@group", groupId);
                member.Parameters.AddWithValue("@person", personId);
                member.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Keeps only the digits, then accepts two shapes: ten digits get "+1" in front, and eleven
        /// digits starting with "1" get "+". For example, "(555) 123-4567" and "1-555-123-4567"
        /// both become "+15551234567". Null, empty or any other digit count returns null.
        /// </summary>
        public string NormalizePhone(string phone)
        {
            if (string.IsNullOrEmpty(phone))
            {
                return null;
            }
            string digits = new string(phone.Where(char.IsDigit).ToArray());
            if (digits.Length == 10)
            {
                return "+1" + digits;
            }
            if (digits.Length == 11 && digits.StartsWith("1"))
            {
                return "+" + digits;
            }
            return null;
        }

        /// <summary>
        /// A mutable value type, so every assignment or return hands over an independent copy. The
        /// explicit parameterless constructor makes the property initializers run for new
        /// NotificationGroup(), so the arrays start empty and OpenForJoin starts true.
        /// default(NotificationGroup) still has null arrays and OpenForJoin false.
        /// </summary>
        public struct NotificationGroup
        {
            public NotificationGroup()
            {
            }

            public int Id { get; set; } = 0;
            public string GroupName { get; set; } = null;
            public string Description { get; set; } = null;
            /// <summary>
            /// Nullable here, although both readers in this class always assign a value from the
            /// row.
            /// </summary>
            public DateTime? CreatedAt { get; set; } = null;
            public int[] PersonIdsRegisteredForEmails { get; set; } = Array.Empty<int>();
            public int[] PersonIdsRegisteredForSmsNotifications { get; set; } = Array.Empty<int>();
            public int[] PersonIdsRegisteredForVoiceCalls { get; set; } = Array.Empty<int>();
            public bool IsActive { get; set; } = false;
            public string MeetingWhen { get; set; } = null;
            public string MeetingWhere { get; set; } = null;
            public int[] LeaderPersonIds { get; set; } = Array.Empty<int>();
            public int LinkedTeamId { get; set; } = 0;
            public bool ShowInBrowse { get; set; } = false;
            /// <summary>
            /// Starts true, matching the OpenForJoin column default and the NULL reading in
            /// GetStoredNotificationGroup.
            /// </summary>
            public bool OpenForJoin { get; set; } = true;
            public int Capacity { get; set; } = 0;
        }

        /// <summary>
        /// Row shape returned by GetAllPersons. Name is built in SQL as the first name, a space and
        /// the last name.
        /// </summary>
        public struct Person
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
            public string CellPhone { get; set; }
        }

        /// <summary>
        /// One post as listed by ListGroupPosts, without the attachment bytes. HasAttachment
        /// reflects whether AttachmentData is non-NULL, and AttachmentName is "" when none is
        /// stored.
        /// </summary>
        public struct GroupPostSummary
        {
            public int PostId { get; set; }
            public int AuthorPersonId { get; set; }
            public string AuthorName { get; set; }
            public string Message { get; set; }
            public DateTime CreatedAt { get; set; }
            public bool HasAttachment { get; set; }
            public string AttachmentName { get; set; }
        }
    }
}
