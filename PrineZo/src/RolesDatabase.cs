/*
 * Stores roles, each role's Yes/No module permissions and its per-screen access levels in MySQL,
 * and runs the first-run claim that lets one computer create the first administrator. Each public
 * method that reads or writes the database opens its own connection and closes it in a finally
 * block. Private helpers, including those ending in OnOpenConnection and the Ensure, Grant,
 * Migrate and Tighten steps, run on the MelronorConnection their caller already opened.
 * EnsureAdminRoleAndBootstrapUser drives startup: it creates tables, ensures the Admin, Guest and
 * Church Clerk roles, fills missing permission rows through a fixed series of insert-if-absent
 * queries, builds screen levels for roles that have none, and claims the first-administrator
 * window while no users exist. ReadFirstAdminState and CreateFirstAdministrator use that single
 * claim row so that only the claiming computer creates the first account, and CreateRole,
 * UpdateRole and DeleteRole drop the cached "roles" list that GetAllRoles fills.
 */
using MySqlConnector;
using PrineZo.Security;
using PrineZo.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Connection handling comes from inherited members: ConnectToMySqlDatabase,
    /// DisconnectFromMySqlDatabase, ConnectionAuthorization, TryEnsureTable and MelronorConnection.
    /// Each private helper below that opens no connection of its own needs MelronorConnection to be
    /// open already.
    /// </summary>
    public class RolesDatabase : PrineZoDatabase
    {
        // Every module the app knows about. The roles editor shows a Yes/No
        // permission for each one. A new module is added here, given a screen,
        // and it appears in the editor for every role.
        public static readonly string[] AllModuleKeys =
        {
            "Visitors",
            "Members",
            "ClerkDocuments",
            "Milestones",
            "Calendar",
            "YearPlan",
            "YearPlanApprove",
            "Announcements",
            "PrayerRequests",
            "ChildCheckIn",
            "Facilities",
            "Offering",
            "Finance",
            "BudgetView",
            "BudgetEdit",
            "BudgetComment",
            "BudgetApprove",
            "BudgetAdopt",
            "Benevolence",
            "BenevolenceApprove",
            "Vbs",
            "VbsManage",
            "BackgroundChecks",
            "FacilityManage",
            "FacilityApprove",
            "FacilityView",
            "SermonNotes",
            "MediaLibrary",
            "WorshipPlanner",
            "LiveStream",
            "SundaySchool",
            "WorshipAttendance",
            "Bulletin",
            "Notifications",
            "GroupPolls",
            "Polls",
            "TeamsEdit",
            "UserSettings",
            "UserManagement",
            "VisitorFollowUpView",
            "VisitorFollowUpAct",
            "VisitorFollowUpCareNotes",
            "VisitorFollowUpGreeters",
            "VisitorFollowUpAdmins",
            "FollowUpTasks",
        };

        /// <summary>Table recording which computer claimed the first-administrator
        /// window.</summary>
        private const string FirstAdminClaimTable = "first_admin_claim";

        /// <summary>A role as stored in the roles table.</summary>
        public struct Role
        {
            public int RoleId { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// Admin roles get Yes for every module key they have no row for when
            /// GrantNewModuleKeysToAdminRoles runs. They also count as user managers in
            /// GrantSecondSignInDefault and take the first branch in the follow-up defaults.
            /// </summary>
            public bool IsAdmin { get; set; }
            /// <summary>
            /// DeleteRole refuses a role with this flag set. UpdateRole changes a system role only
            /// while its stored name is the Guest or Church Clerk name.
            /// </summary>
            public bool IsSystem { get; set; }
        }

        /// <summary>
        /// Creates the roles and role_module_permissions tables if they do not exist.
        /// </summary>
        public void CreateRolesTables()
        {
            // A failed connection returns without creating any table. Callers such as GetAllRoles
            // and CreateRole then make their own connection attempt.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            // Every statement uses IF NOT EXISTS, so the repeated calls from GetAllRoles,
            // CreateRole, UpdateRolePermissions, SaveScreenAccess and startup leave existing
            // tables and rows as they are.
            try
            {
                // Create roles table
                using (var createRolesCommand = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS roles (
                        role_id INT AUTO_INCREMENT PRIMARY KEY,
                        name VARCHAR(100) NOT NULL UNIQUE,
                        description TEXT NULL,
                        is_admin BOOLEAN NOT NULL DEFAULT FALSE,
                        is_system BOOLEAN NOT NULL DEFAULT FALSE,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP
                    );", MelronorConnection))
                {
                    // roles.name is UNIQUE, so the lookups by fixed name ('Admin', the Guest name,
                    // 'Church Clerk') find at most one row. A CreateRole with a name already in
                    // use fails the insert and returns -1.
                    TryEnsureTable(createRolesCommand);
                }

                // Create role_module_permissions table
                using (var createPermissionsCommand = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS role_module_permissions (
                        role_id INT NOT NULL,
                        module_key VARCHAR(100) NOT NULL,
                        can_update BOOLEAN NOT NULL DEFAULT FALSE,
                        PRIMARY KEY (role_id, module_key),
                        FOREIGN KEY (role_id) REFERENCES roles(role_id) ON DELETE CASCADE
                    );", MelronorConnection))
                {
                    // The composite primary key (role_id, module_key) gives each role at most one
                    // Yes/No per module. ON DUPLICATE KEY and the LEFT JOIN ... IS NULL inserts
                    // below depend on this key. Deleting a role removes its rows through the
                    // cascade.
                    TryEnsureTable(createPermissionsCommand);
                }

                // One access level per screen per role.
                using (var createScreensCommand = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS role_screen_access (
                        role_id INT NOT NULL,
                        screen_key VARCHAR(100) NOT NULL,
                        access_level INT NOT NULL,
                        PRIMARY KEY (role_id, screen_key),
                        FOREIGN KEY (role_id) REFERENCES roles(role_id) ON DELETE CASCADE
                    );", MelronorConnection))
                {
                    // access_level holds the integer value of ScreenAccessLevel, and
                    // GetScreenAccess casts it straight back. Renumbering that enum therefore
                    // changes what the stored rows mean.
                    TryEnsureTable(createScreensCommand);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged here; no dialog is shown and the method returns
                // normally either way.
                SimpleFileLogger.LogError("Error creating roles tables", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Ensures the Admin role exists and grants it every module, sets up the
        /// other fixed roles and permissions, and claims the first-administrator
        /// window for this computer while no users exist.
        /// </summary>
        public void EnsureAdminRoleAndBootstrapUser()
        {
            // The users and roles tables are created first, each on its own connection, because
            // the user count and the SecondSignIn query below read from users.
            var usersDb = new UsersDatabase();
            usersDb.CreateUsersTable();
            CreateRolesTables();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            // All the steps below share one connection, and their order matters. TeamsEdit is
            // granted before background checks read it. The name- and Finance-based grants run
            // before GrantNewModuleKeysToAdminRoles, which would otherwise fill the same missing
            // rows with a blanket Yes or No first. Screen levels are built only once permissions
            // are complete, and the Guest cleanup then tightens levels that already exist.
            try
            {
                int adminRoleId;

                // Admin is found by its exact name, not by is_admin, so other roles flagged as
                // admin are not taken for it.
                using (var findCommand = new MySqlCommand(
                    "SELECT role_id FROM roles WHERE name = 'Admin' LIMIT 1;",
                    MelronorConnection))
                {
                    object? existingId = findCommand.ExecuteScalar();

                    if (existingId != null && existingId != DBNull.Value)
                    {
                        // An Admin role that already exists keeps its current rows; the
                        // grant-every-module loop runs only when the role is created here. Keys
                        // added later reach it through GrantNewModuleKeysToAdminRoles.
                        adminRoleId = Convert.ToInt32(existingId);
                    }
                    else
                    {
                        using (var insertCommand = new MySqlCommand(@"
                            INSERT INTO roles (name, description, is_admin, is_system)
                            VALUES ('Admin', 'Full system administrator', TRUE, TRUE);", MelronorConnection))
                        {
                            insertCommand.ExecuteNonQuery();
                            // LastInsertedId comes back as a long from the AUTO_INCREMENT column.
                            // The cast to int matches the INT role_id column.
                            adminRoleId = (int)insertCommand.LastInsertedId;
                        }

                        // Grant every module to the Admin role.
                        foreach (string moduleKey in AllModuleKeys)
                        {
                            // ON DUPLICATE KEY UPDATE turns any row already present for this role
                            // and key into Yes instead of failing on the primary key.
                            using (var permCommand = new MySqlCommand(@"
                                INSERT INTO role_module_permissions (role_id, module_key, can_update)
                                VALUES (@roleId, @moduleKey, TRUE)
                                ON DUPLICATE KEY UPDATE can_update = TRUE;", MelronorConnection))
                            {
                                permCommand.Parameters.AddWithValue("@roleId", adminRoleId);
                                permCommand.Parameters.AddWithValue("@moduleKey", moduleKey);
                                permCommand.ExecuteNonQuery();
                            }
                        }
                    }
                }

                // Guest is what a computer shows before anyone signs in.
                EnsureGuestRole();

                // Church Clerk files the church documents and keeps the checklist.
                EnsureChurchClerkRole();

                // Roles with Finance get the budget permissions.
                GrantBudgetDefaultsToFinance();

                // Roles that update announcements can also edit teams.
                GrantTeamsEditToAnnouncementRoles();

                // Roles that manage teams or VBS get background checks.
                GrantBackgroundChecksToTeamManagers();

                // New module keys: Yes for admin roles, No for the others.
                GrantNewModuleKeysToAdminRoles();

                // Roles without screen levels get a list built from their modules.
                MigrateMissingScreenAccess();

                // One-time cleanup of the Guest role.
                TightenGuestLockdown();

                // While no users exist, this computer claims the first-run window
                // for creating the first administrator.
                int userCount;
                using (var countCommand = new MySqlCommand("SELECT COUNT(*) FROM users;", MelronorConnection))
                {
                    // The ?? 0 treats a null scalar as an empty users table.
                    userCount = Convert.ToInt32(countCommand.ExecuteScalar() ?? 0);
                }

                // The claim is made only while the users table is empty, and never on a computer
                // where PcDisplayHost.IsPublicRole is true. Because the claim uses INSERT IGNORE,
                // a row left by an earlier computer stays in place.
                if (userCount == 0 && !PcDisplayHost.IsPublicRole)
                {
                    ClaimFirstAdministratorOnOpenConnection(FirstAdministrator.ThisPcId());
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error ensuring the Admin role", ex);
                // Unlike CreateRolesTables, a failure here is both logged and shown in a dialog.
                // The connection is still closed in finally.
                OwnedDialog.ShowMessage("Error ensuring the Admin role: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Creates the claim table on the caller's open connection. id is the primary key and only
        /// the value 1 is ever written, so the table holds at most one claim.
        /// </summary>
        private void EnsureFirstAdminClaimTableOnOpenConnection()
        {
            using (var command = new MySqlCommand(@"
                CREATE TABLE IF NOT EXISTS first_admin_claim (
                    id TINYINT NOT NULL PRIMARY KEY,
                    pc_id VARCHAR(64) NOT NULL,
                    pc_name VARCHAR(128) NOT NULL,
                    claimed_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                );", MelronorConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes row 1 for the given computer. Because id is the primary key, INSERT IGNORE turns
        /// any later call, from any computer, into a no-op while the row exists. claimed_at is
        /// written with UTC_TIMESTAMP, which is why ReadFirstAdminState marks the value it reads
        /// back as UTC.
        /// </summary>
        private void ClaimFirstAdministratorOnOpenConnection(string pcId)
        {
            EnsureFirstAdminClaimTableOnOpenConnection();

            // Ignored when a row already exists, so the first computer keeps the claim.
            using (var command = new MySqlCommand(
                "INSERT IGNORE INTO first_admin_claim (id, pc_id, pc_name, claimed_at) VALUES (1, @pcId, @pcName, UTC_TIMESTAMP());",
                MelronorConnection))
            {
                command.Parameters.AddWithValue("@pcId", pcId);
                // pc_id is the value compared later. pc_name is the readable machine name that
                // callers get back as claimedBy.
                command.Parameters.AddWithValue("@pcName", Environment.MachineName);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads whether this computer may create the first administrator. While
        /// no users exist, the first-run window is claimed for this computer
        /// unless another computer claimed it already.
        /// </summary>
        /// <returns>What this computer may do.</returns>
        public FirstAdminState ReadFirstAdminState(string pcId, out string claimedBy, out DateTime? claimedAt)
        {
            // The out values are set first so that every return path, including the failures,
            // gives back an empty name and a null time unless the claim row is read.
            claimedBy = string.Empty;
            claimedAt = null;

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                SimpleFileLogger.LogWarning("First administrator: the database did not open, so the user count was not checked. Sign-in opens as usual.", null);
                // Unknown is returned whenever the count or the claim cannot be read.
                // CreateFirstAdministrator maps it to FirstAdmin_ErrorDatabase.
                return FirstAdminState.Unknown;
            }

            try
            {
                using (var userCount = new MySqlCommand("SELECT COUNT(*) FROM users;", MelronorConnection))
                {
                    // Once any user exists, the claim is neither written nor read, and the state
                    // is HasUsers.
                    if (Convert.ToInt32(userCount.ExecuteScalar() ?? 0) > 0)
                    {
                        return FirstAdminState.HasUsers;
                    }
                }

                // Claiming on the spot means the first computer to ask while users is empty wins.
                // For example, computer A asks first and its row is inserted; computer B's insert
                // is then ignored, and B reads A's pc_id back and gets OtherPc.
                ClaimFirstAdministratorOnOpenConnection(pcId);

                using (var read = new MySqlCommand(
                    "SELECT pc_id, pc_name, claimed_at FROM first_admin_claim WHERE id = 1;",
                    MelronorConnection))
                using (MySqlDataReader reader = read.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        SimpleFileLogger.LogWarning("First administrator: the claim row could not be read after it was written.", null);
                        return FirstAdminState.Unknown;
                    }

                    // Column 0 (pc_id) is used only for the comparison below. Column 1 (pc_name)
                    // is handed out as claimedBy.
                    string machine = reader.GetString(0);
                    claimedBy = reader.GetString(1);
                    // SpecifyKind marks the DATETIME read back as UTC without shifting its clock
                    // value, to match the UTC_TIMESTAMP write. The ordinal comparison below needs
                    // pc_id to match exactly, case included.
                    claimedAt = DateTime.SpecifyKind(reader.GetDateTime(2), DateTimeKind.Utc);

                    // Claimed on the spot above, so normally this machine's own.
                    return string.Equals(machine, pcId, StringComparison.Ordinal)
                        ? FirstAdminState.ThisPc
                        : FirstAdminState.OtherPc;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a logged warning and Unknown, with no dialog.
                SimpleFileLogger.LogWarning("First administrator: the user count or claim could not be read. Sign-in opens as usual.", ex);
                return FirstAdminState.Unknown;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Creates the first administrator's household, person and account
        /// together. Re-checks the first-run window first, so only the computer
        /// holding the claim can create it.
        /// </summary>
        /// <returns>The new user's id, or -1 with a problemKey.</returns>
        public int CreateFirstAdministrator(string pcId, string userName, string fullName,
            string email, string password, out string problemKey)
        {
            problemKey = string.Empty;

            // Reading the state also runs the claim insert again, so the window is re-checked
            // right before anything is written. Any state other than ThisPc stops here without
            // creating anything.
            FirstAdminState state = ReadFirstAdminState(pcId, out string claimedBy, out DateTime? claimedAt);
            if (state != FirstAdminState.ThisPc)
            {
                // For example, a computer whose read finds another pc_id gets OtherPc and the key
                // FirstAdmin_ErrorOtherPc. Unknown, and any other state not listed, falls to
                // FirstAdmin_ErrorDatabase.
                problemKey = state switch
                {
                    FirstAdminState.OtherPc => "FirstAdmin_ErrorOtherPc",
                    FirstAdminState.HasUsers => "FirstAdmin_ErrorAlreadyDone",
                    _ => "FirstAdmin_ErrorDatabase",
                };
                SimpleFileLogger.LogWarning("First administrator: not created. State " + state.ToString()
                    + (claimedBy.Length > 0 ? ", claimed by " + claimedBy : string.Empty) + ".", null);
                return -1;
            }

            // Zero stands for "not found": a failed connection, an exception or a missing Admin
            // row all leave it at 0, and the check below catches that.
            int adminRoleId = 0;
            // This connection is closed before the family, people and user steps, which run
            // through their own database objects.
            if (ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                try
                {
                    using (var roleCommand = new MySqlCommand(
                        "SELECT role_id FROM roles WHERE name = 'Admin' LIMIT 1;", MelronorConnection))
                    {
                        object? found = roleCommand.ExecuteScalar();
                        adminRoleId = (found == null || found == DBNull.Value) ? 0 : Convert.ToInt32(found);
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("First administrator: the Admin role could not be read.", ex);
                }
                finally
                {
                    DisconnectFromMySqlDatabase();
                }
            }

            if (adminRoleId <= 0)
            {
                problemKey = "FirstAdmin_ErrorDatabase";
                SimpleFileLogger.LogWarning("First administrator: the Admin role is missing, so the account was not created.", null);
                return -1;
            }

            // SplitName gives the first and last name. The household name below falls back to the
            // first name when the last name comes back empty.
            FirstAdministrator.SplitName(fullName, out string firstName, out string lastName);

            FamilyDatabase familyDatabase = FamilyDatabase.Instance;
            // The families and people tables are created before adding, so a fresh database can
            // take the first administrator.
            familyDatabase.CreateFamiliesTable();
            PeopleDatabase peopleDatabase = PeopleDatabase.Instance;
            peopleDatabase.CreatePeopleTable();

            // Last name doubles as household name; the first name is used when
            // there is no last name.
            int familyId = familyDatabase.AddFamily(
                new FamilyDatabase.Family
                {
                    FamilyName = lastName.Length > 0 ? lastName : firstName
                },
                out _);
            // The household, person and account are written in separate steps. A failure at the
            // person or account step returns -1 and leaves the rows already written in place.
            if (familyId <= 0)
            {
                problemKey = "FirstAdmin_ErrorDatabase";
                SimpleFileLogger.LogWarning("First administrator: the household for user '" + userName + "' could not be created.", null);
                return -1;
            }

            // The email is trimmed before it is stored. PreferredName is set to the first name.
            var person = new PeopleDatabase.Person
            {
                FamilyId = familyId,
                FirstName = firstName,
                MiddleName = string.Empty,
                LastName = lastName,
                PreferredName = firstName,
                Gender = string.Empty,
                MaritalStatus = string.Empty,
                Email = email.Trim(),
                CellPhone = string.Empty,
                Comments = "First administrator, created on " + Environment.MachineName + "."
            };
            // The administrator is always a new person: a namesake already in the directory
            // would otherwise stop the account with no way to choose.
            int personId = peopleDatabase.AddPerson(person, out _, forceNew: true);
            // AddPerson's out value is discarded; only the returned id decides success, and any id
            // of 0 or less counts as failure.
            if (personId <= 0)
            {
                problemKey = "FirstAdmin_ErrorDatabase";
                SimpleFileLogger.LogWarning("First administrator: the person for user '" + userName + "' could not be created.", null);
                return -1;
            }

            // The account gets the Admin role id found above. showSuccessMessage is false, so no
            // confirmation dialog appears. The user name is trimmed here, while the log lines
            // below use it as given.
            int userId = new UsersDatabase().CreateUser(personId, userName.Trim(), password, roleId: adminRoleId, showSuccessMessage: false);
            if (userId <= 0)
            {
                problemKey = "FirstAdmin_ErrorDatabase";
                SimpleFileLogger.LogWarning("First administrator: the user '" + userName + "' could not be created.", null);
                return -1;
            }

            // Once a user exists the claim row is no longer needed.
            if (ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                // Removing the claim does not decide the result: if the delete fails,
                // ReadFirstAdminState still returns HasUsers before it reaches the row, because a
                // user now exists.
                try
                {
                    using (var deleteClaim = new MySqlCommand(
                        "DELETE FROM first_admin_claim WHERE id = 1;",
                        MelronorConnection))
                    {
                        deleteClaim.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("First administrator: the claim row could not be removed. It is ignored once users exist.", ex);
                }
                finally
                {
                    DisconnectFromMySqlDatabase();
                }
            }

            // A positive id is returned only after the household, person and account have all been
            // created.
            return userId;
        }

        /// <summary>
        /// For each key in BudgetRules.PermissionKeys, inserts Yes for every role whose Finance row
        /// is Yes and which has no row for that key yet. The LEFT JOIN on the alias existing with
        /// IS NULL is the insert-if-absent pattern used throughout: a role that already has a row
        /// keeps its Yes or No. For example, role 5 with Finance Yes and no row for a budget key
        /// gains Yes for it, while a role with Finance No gains nothing here.
        /// </summary>
        private void GrantBudgetDefaultsToFinance()
        {
            foreach (string key in BudgetRules.PermissionKeys)
            {
                using (var grant = new MySqlCommand(@"
                    INSERT INTO role_module_permissions (role_id, module_key, can_update)
                    SELECT finance.role_id, @moduleKey, TRUE
                    FROM role_module_permissions finance
                    LEFT JOIN role_module_permissions existing
                      ON existing.role_id = finance.role_id AND existing.module_key = @moduleKey
                    WHERE finance.module_key = 'Finance' AND finance.can_update = TRUE
                      AND existing.role_id IS NULL;", MelronorConnection))
                {
                    grant.Parameters.AddWithValue("@moduleKey", key);
                    grant.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Uses the same insert-if-absent pattern for TeamsEdit, based on Announcements being Yes.
        /// Because this runs before GrantNewModuleKeysToAdminRoles, a non-admin role with
        /// Announcements Yes gets a Yes row for TeamsEdit before the blanket No can be written.
        /// </summary>
        private void GrantTeamsEditToAnnouncementRoles()
        {
            using (var grant = new MySqlCommand(@"
                INSERT INTO role_module_permissions (role_id, module_key, can_update)
                SELECT announcements.role_id, @moduleKey, TRUE
                FROM role_module_permissions announcements
                LEFT JOIN role_module_permissions existing
                  ON existing.role_id = announcements.role_id AND existing.module_key = @moduleKey
                WHERE announcements.module_key = 'Announcements' AND announcements.can_update = TRUE
                  AND existing.role_id IS NULL;", MelronorConnection))
            {
                grant.Parameters.AddWithValue("@moduleKey", "TeamsEdit");
                grant.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Gives any role that may edit teams or manage VBS the background check
        /// module when it has no row for it yet. A role that manages neither
        /// stays without it.
        /// </summary>
        private void GrantBackgroundChecksToTeamManagers()
        {
            // DISTINCT matters because a role holding both TeamsEdit and VbsManage with Yes
            // appears twice in holders. Without it, the second copy of the insert would hit the
            // primary key.
            using (var grant = new MySqlCommand(@"
                INSERT INTO role_module_permissions (role_id, module_key, can_update)
                SELECT DISTINCT holders.role_id, @moduleKey, TRUE
                FROM role_module_permissions holders
                LEFT JOIN role_module_permissions existing
                  ON existing.role_id = holders.role_id AND existing.module_key = @moduleKey
                WHERE holders.can_update = TRUE
                  AND holders.module_key IN ('TeamsEdit', 'VbsManage')
                  AND existing.role_id IS NULL;", MelronorConnection))
            {
                grant.Parameters.AddWithValue("@moduleKey", "BackgroundChecks");
                grant.ExecuteNonQuery();
            }
        }

        /// <summary>For every module key a role has no row for yet, admin roles
        /// get Yes and all other roles get No. Rows that exist are kept. The
        /// visitor follow-up keys have their own defaults.</summary>
        private void GrantNewModuleKeysToAdminRoles()
        {
            foreach (string key in AllModuleKeys)
            {
                // Keys accepted by VisitorFollowUpGrants.IsKey or FollowUpTaskAccess.IsKey are
                // skipped. Their missing rows are left for the name-based defaults written after
                // the loop.
                if (VisitorFollowUpGrants.IsKey(key) || FollowUpTaskAccess.IsKey(key))
                {
                    continue;
                }
                // is_admin is either TRUE or FALSE, so between this insert and the one below,
                // every role ends with exactly one row for the key. A key missing for role 3
                // (admin) and role 4 (not admin) becomes Yes for 3 and No for 4.
                using (var grant = new MySqlCommand(@"
                    INSERT INTO role_module_permissions (role_id, module_key, can_update)
                    SELECT r.role_id, @moduleKey, TRUE
                    FROM roles r
                    LEFT JOIN role_module_permissions p
                        ON p.role_id = r.role_id AND p.module_key = @moduleKey
                    WHERE r.is_admin = TRUE AND p.role_id IS NULL;", MelronorConnection))
                {
                    grant.Parameters.AddWithValue("@moduleKey", key);
                    grant.ExecuteNonQuery();
                }

                // An explicit No row keeps a missing key from reading as access
                // for non-admin roles.
                using (var deny = new MySqlCommand(@"
                    INSERT INTO role_module_permissions (role_id, module_key, can_update)
                    SELECT r.role_id, @moduleKey, FALSE
                    FROM roles r
                    LEFT JOIN role_module_permissions p
                        ON p.role_id = r.role_id AND p.module_key = @moduleKey
                    WHERE r.is_admin = FALSE AND p.role_id IS NULL;", MelronorConnection))
                {
                    deny.Parameters.AddWithValue("@moduleKey", key);
                    deny.ExecuteNonQuery();
                }
            }

            // These run after the loop and, through insert-if-absent, touch only rows still
            // missing. SecondSignIn is not in AllModuleKeys, so its rows come only from
            // GrantSecondSignInDefault.
            GrantVisitorFollowUpDefaults();
            GrantFollowUpTaskDefault();
            GrantSecondSignInDefault();
        }

        /// <summary>
        /// Gives admin, staff and pastor roles the second sign-in only when at
        /// least two active users can manage users (admin role or the
        /// UserManagement module). Every other role gets No. Existing choices
        /// are kept.
        /// </summary>
        private void GrantSecondSignInDefault()
        {
            // The managers subquery counts distinct active users whose role is admin or holds
            // UserManagement with Yes, and CROSS JOIN attaches that one total to every role. With
            // one such user, the total is 1 and every role, Admin included, gets No. With two,
            // admin roles and roles whose lowercased name contains admin, staff or pastor get Yes.
            // A role's row is written only once, so a No written while there was one manager stays
            // after a second manager appears.
            using (var grant = new MySqlCommand(@"
                INSERT INTO role_module_permissions (role_id, module_key, can_update)
                SELECT r.role_id, 'SecondSignIn',
                    CASE
                        WHEN managers.total >= 2 AND (
                            r.is_admin = TRUE
                            OR LOWER(r.name) LIKE '%admin%'
                            OR LOWER(r.name) LIKE '%staff%'
                            OR LOWER(r.name) LIKE '%pastor%')
                        THEN TRUE
                        ELSE FALSE
                    END
                FROM roles r
                CROSS JOIN (
                    SELECT COUNT(DISTINCT u.user_id) AS total
                    FROM users u
                    LEFT JOIN roles ur ON ur.role_id = u.role_id
                    LEFT JOIN role_module_permissions up
                        ON up.role_id = u.role_id AND up.module_key = 'UserManagement' AND up.can_update = TRUE
                    WHERE u.is_active = TRUE AND (ur.is_admin = TRUE OR up.role_id IS NOT NULL)
                ) managers
                LEFT JOIN role_module_permissions p
                    ON p.role_id = r.role_id AND p.module_key = 'SecondSignIn'
                WHERE p.role_id IS NULL;", MelronorConnection))
            {
                // No parameters are bound; the module key and the name patterns are written into
                // the SQL text itself.
                grant.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Default visitor follow-up permissions by role name. FollowUpTasks is
        /// handled by GrantFollowUpTaskDefault. Existing choices are kept.
        /// </summary>
        private void GrantVisitorFollowUpDefaults()
        {
            // staff applies to names containing staff or pastor, and greeter to names containing
            // greeter. Admin roles, and names containing admin, always get Yes, even for
            // VisitorFollowUpAdmins, where both flags are false.
            GrantFollowUpKey("VisitorFollowUpView", staff: true, greeter: true);
            GrantFollowUpKey("VisitorFollowUpAct", staff: true, greeter: false);
            GrantFollowUpKey("VisitorFollowUpCareNotes", staff: true, greeter: false);
            GrantFollowUpKey("VisitorFollowUpGreeters", staff: true, greeter: true);
            GrantFollowUpKey("VisitorFollowUpAdmins", staff: false, greeter: false);
        }

        /// <summary>
        /// Same admin/staff names as GrantVisitorFollowUpDefaults, plus secretary
        /// and office roles.
        /// </summary>
        private void GrantFollowUpTaskDefault()
        {
            // Unlike GrantFollowUpKey there is no greeter branch, so a role named "Greeters" gets
            // No. Matching looks for substrings of the lowercased name, so "Office Volunteers"
            // gets Yes.
            using (var grant = new MySqlCommand(@"
                INSERT INTO role_module_permissions (role_id, module_key, can_update)
                SELECT r.role_id, @moduleKey,
                    CASE
                        WHEN r.is_admin = TRUE OR LOWER(r.name) LIKE '%admin%' THEN TRUE
                        WHEN LOWER(r.name) LIKE '%staff%' OR LOWER(r.name) LIKE '%pastor%'
                            OR LOWER(r.name) LIKE '%secretary%' OR LOWER(r.name) LIKE '%office%' THEN TRUE
                        ELSE FALSE
                    END
                FROM roles r
                LEFT JOIN role_module_permissions p
                    ON p.role_id = r.role_id AND p.module_key = @moduleKey
                WHERE p.role_id IS NULL;", MelronorConnection))
            {
                grant.Parameters.AddWithValue("@moduleKey", "FollowUpTasks");
                grant.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// CASE checks its branches in order and the first match wins, so a role named "Staff
        /// Greeter" takes the staff value, not the greeter value. LOWER with LIKE matches
        /// case-insensitively. For example, VisitorFollowUpAct (staff true, greeter false) gives
        /// "Pastor" Yes, "Greeter" No and "Nursery" No.
        /// </summary>
        private void GrantFollowUpKey(string moduleKey, bool staff, bool greeter)
        {
            using (var grant = new MySqlCommand(@"
                INSERT INTO role_module_permissions (role_id, module_key, can_update)
                SELECT r.role_id, @moduleKey,
                    CASE
                        WHEN r.is_admin = TRUE OR LOWER(r.name) LIKE '%admin%' THEN TRUE
                        WHEN LOWER(r.name) LIKE '%staff%' OR LOWER(r.name) LIKE '%pastor%' THEN @staff
                        WHEN LOWER(r.name) LIKE '%greeter%' THEN @greeter
                        ELSE FALSE
                    END
                FROM roles r
                LEFT JOIN role_module_permissions p
                    ON p.role_id = r.role_id AND p.module_key = @moduleKey
                WHERE p.role_id IS NULL;", MelronorConnection))
            {
                grant.Parameters.AddWithValue("@moduleKey", moduleKey);
                // The two flags are bound as booleans and fill the BOOLEAN can_update column
                // directly through the THEN branches.
                grant.Parameters.AddWithValue("@staff", staff);
                grant.Parameters.AddWithValue("@greeter", greeter);
                grant.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Gets the list of module permissions for a specific role.
        /// </summary>
        public List<ViewModels.UserManagerViewModel.ModulePermissionItem> GetModulePermissionsForRole(int roleId)
        {
            // An empty list can mean either no rows or a failed connection; the return value does
            // not tell them apart.
            var permissions = new List<ViewModels.UserManagerViewModel.ModulePermissionItem>();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return permissions;
            }

            try
            {
                using (var command = new MySqlCommand(@"
            SELECT module_key, can_update
            FROM role_module_permissions
            WHERE role_id = @roleId;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@roleId", roleId);
                    // Every row for the role is returned, including rows for keys that are no
                    // longer in AllModuleKeys.
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            permissions.Add(new ViewModels.UserManagerViewModel.ModulePermissionItem
                            {
                                ModuleKey = reader.GetString("module_key"),
                                CanUpdate = reader.GetBoolean("can_update")
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error loading permissions", ex);
                // A read error is both logged and shown in a dialog, and the rows read before it
                // are still returned.
                OwnedDialog.ShowMessage("Error loading permissions: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return permissions;
        }

        /// <summary>
        /// Gets a role by its unique ID.
        /// </summary>
        public Role? GetRoleById(int roleId)
        {
            // null covers three cases: a failed connection, no row with this id, and a read error.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            try
            {
                using (var command = new MySqlCommand(@"
                    SELECT role_id, name, description, is_admin, is_system
                    FROM roles
                    WHERE role_id = @roleId;", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@roleId", roleId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // description is nullable in the table and comes back as an empty
                            // string when it is NULL.
                            return new Role
                            {
                                RoleId = reader.GetInt32("role_id"),
                                Name = reader.GetString("name"),
                                Description = reader.IsDBNull(reader.GetOrdinal("description")) ? string.Empty : reader.GetString("description"),
                                IsAdmin = reader.GetBoolean("is_admin"),
                                IsSystem = reader.GetBoolean("is_system")
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error loading role", ex);
                OwnedDialog.ShowMessage("Error loading role: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            // Reached when no row matched, or after the error dialog.
            return null;
        }

        /// <summary>
        /// Gets all roles.
        /// </summary>
        public List<Role> GetAllRoles()
        {
            // A cached list is returned while it is still fresh.
            if (ReferenceDataCache.TryGet("roles", out List<Role>? cached) && cached != null)
            {
                // A cache hit skips both the table check and the database.
                return cached;
            }

            // loaded becomes true only after every row has been read, so a list cut short by an
            // exception is never cached.
            var roles = new List<Role>();
            bool loaded = false;

            // Make sure the tables exist before reading from them, otherwise
            // a missing roles table (e.g. on a database that has never had roles
            // created) makes every role-loading screen fail.
            CreateRolesTables();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return roles;
            }

            try
            {
                // Rows come back sorted by name, so callers receive the roles in alphabetical
                // order.
                using (var command = new MySqlCommand(@"
                    SELECT role_id, name, description, is_admin, is_system
                    FROM roles
                    ORDER BY name;", MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            roles.Add(new Role
                            {
                                RoleId = reader.GetInt32("role_id"),
                                Name = reader.GetString("name"),
                                Description = reader.IsDBNull(reader.GetOrdinal("description")) ? string.Empty : reader.GetString("description"),
                                IsAdmin = reader.GetBoolean("is_admin"),
                                IsSystem = reader.GetBoolean("is_system")
                            });
                        }
                    }
                }
                loaded = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error loading roles", ex);
                OwnedDialog.ShowMessage("Error loading roles: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            if (loaded)
            {
                // The freshly read list is placed in the cache under "roles" with ShortTtl.
                // CreateRole, UpdateRole and DeleteRole invalidate that entry, while permission
                // and screen changes leave it alone.
                ReferenceDataCache.GetOrLoad("roles", ReferenceDataCache.ShortTtl,
                    () => CacheLoad<List<Role>>.Keep(roles));
            }
            return roles;
        }

        /// <summary>
        /// Creates a new role and returns the new role's id (-1 on failure).
        /// </summary>
        public int CreateRole(string name, string description, bool isAdmin = false)
        {
            // Make sure the tables exist before inserting, otherwise the insert
            // (and its role_id) can never work on a database without the roles table.
            CreateRolesTables();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return -1;
            }

            try
            {
                // is_system is always FALSE here, so a role made through this method can later be
                // renamed and deleted.
                using (var command = new MySqlCommand(@"
                    INSERT INTO roles (name, description, is_admin, is_system)
                    VALUES (@name, @description, @isAdmin, FALSE);", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@name", name);
                    command.Parameters.AddWithValue("@description", description ?? string.Empty);
                    command.Parameters.AddWithValue("@isAdmin", isAdmin);
                    command.ExecuteNonQuery();
                    // The cache is invalidated only after the insert succeeds and before the id is
                    // returned.
                    ReferenceDataCache.Invalidate("roles");
                    return (int)command.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating role", ex);
                OwnedDialog.ShowMessage("Error creating role: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A name already in use breaks the UNIQUE constraint and lands here: a dialog is
                // shown and -1 is returned.
                return -1;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Updates a role's detail permissions.
        /// Replaces every module permission for the role with the supplied values.
        /// </summary>
        public bool UpdateRolePermissions(int roleId, Dictionary<string, bool> modulePermissions)
        {
            // Make sure the tables exist before writing to them.
            CreateRolesTables();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Every row for the role is removed first, so a module key left out of the
                // dictionary has no row afterwards. At the next start,
                // GrantNewModuleKeysToAdminRoles refills such a key, with Yes for admin roles and
                // No for others, when it is in AllModuleKeys and is not a follow-up key.
                using (var deleteCommand = new MySqlCommand(
                    "DELETE FROM role_module_permissions WHERE role_id = @roleId;",
                    MelronorConnection))
                {
                    deleteCommand.Parameters.AddWithValue("@roleId", roleId);
                    deleteCommand.ExecuteNonQuery();
                }

                // Dictionary keys are unique, so the inserts cannot collide on the primary key
                // after the delete. An empty dictionary leaves the role with no module rows at
                // all.
                foreach (var kvp in modulePermissions)
                {
                    using (var insertCommand = new MySqlCommand(@"
                    INSERT INTO role_module_permissions (role_id, module_key, can_update)
                    VALUES (@roleId, @moduleKey, @canUpdate);", MelronorConnection))
                    {
                        insertCommand.Parameters.AddWithValue("@roleId", roleId);
                        insertCommand.Parameters.AddWithValue("@moduleKey", kvp.Key);
                        insertCommand.Parameters.AddWithValue("@canUpdate", kvp.Value);
                        insertCommand.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating role permissions", ex);
                OwnedDialog.ShowMessage("Error updating role permissions: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Updates a role's name, description, and admin flag.
        /// </summary>
        public bool UpdateRole(int roleId, string name, string description, bool isAdmin)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // The Guest and Church Clerk roles keep their name and never
                // become administrators, whatever the screen sends.
                string savedName = string.Empty;
                // The check uses the stored name, not the incoming one, so a Guest or Church Clerk
                // renamed on screen is still recognised.
                using (var nameCheck = new MySqlCommand("SELECT name FROM roles WHERE role_id = @roleId;", MelronorConnection))
                {
                    nameCheck.Parameters.AddWithValue("@roleId", roleId);
                    savedName = MemberFieldRead.Text(nameCheck) ?? string.Empty;
                }
                if (ScreenAccessMap.IsGuestName(savedName))
                {
                    name = "Guest (not signed in)";
                    isAdmin = false;
                }
                if (ScreenAccessMap.IsChurchClerkName(savedName))
                {
                    name = "Church Clerk";
                    isAdmin = false;
                }

                // System rows are updated only while their stored name is the Guest or Church
                // Clerk name. Admin, which is a system role, therefore matches no row, and the
                // method returns false.
                using var command = new MySqlCommand(@"
            UPDATE roles 
            SET name = @name, 
                description = @description, 
                is_admin = @isAdmin,
                updated_at = CURRENT_TIMESTAMP
            WHERE role_id = @roleId
            AND (is_system = FALSE OR name = @guestName OR name = @clerkName);", MelronorConnection);
                command.Parameters.AddWithValue("@roleId", roleId);
                // The name is trimmed before it is saved. A null description is stored as NULL
                // rather than as an empty string.
                command.Parameters.AddWithValue("@name", name.Trim());
                command.Parameters.AddWithValue("@description", description ?? (object)System.DBNull.Value);
                command.Parameters.AddWithValue("@isAdmin", isAdmin);
                // These literals must match the names written by EnsureGuestRole and
                // EnsureChurchClerkRole and the names forced above, or both roles lose their
                // exception in the WHERE clause.
                command.Parameters.AddWithValue("@guestName", "Guest (not signed in)");
                command.Parameters.AddWithValue("@clerkName", "Church Clerk");

                int affected = command.ExecuteNonQuery();
                // The cache entry is dropped only when exactly one row changed.
                if (affected == 1)
                {
                    ReferenceDataCache.Invalidate("roles");
                }
                return affected == 1;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating role", ex);
                OwnedDialog.ShowMessage("Error updating role: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Deletes a non-system role that no user is assigned to.
        /// </summary>
        public bool DeleteRole(int roleId)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (var isSystemCommand = new MySqlCommand(
                    "SELECT is_system FROM roles WHERE role_id = @roleId;",
                    MelronorConnection))
                {
                    isSystemCommand.Parameters.AddWithValue("@roleId", roleId);
                    object? result = MemberFieldRead.Value(isSystemCommand);
                    bool isSystem = MemberFieldRead.Flag(result);

                    // The system roles created in this class are Admin, Guest and Church Clerk.
                    if (isSystem)
                    {
                        OwnedDialog.ShowMessage("Cannot delete system roles.", "Protected Role", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }

                // Check if any users are assigned to this role
                using (var usersCheckCommand = new MySqlCommand(
                    "SELECT COUNT(*) FROM users WHERE role_id = @roleId;",
                    MelronorConnection))
                {
                    usersCheckCommand.Parameters.AddWithValue("@roleId", roleId);
                    int userCount = Convert.ToInt32(usersCheckCommand.ExecuteScalar() ?? 0);

                    // Any user assigned to the role blocks the delete; those users must be moved
                    // to another role first.
                    if (userCount > 0)
                    {
                        OwnedDialog.ShowMessage("Cannot delete role — it is assigned to one or more users.", "Role In Use", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }

                // The role's module permission and screen access rows go with it through the ON
                // DELETE CASCADE foreign keys.
                using var command = new MySqlCommand(
                    "DELETE FROM roles WHERE role_id = @roleId;",
                    MelronorConnection);
                command.Parameters.AddWithValue("@roleId", roleId);

                int affected = command.ExecuteNonQuery();
                if (affected == 1)
                {
                    ReferenceDataCache.Invalidate("roles");
                }
                // true only when exactly one row was deleted; an id with no row gives false
                // without a dialog.
                return affected == 1;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting role", ex);
                OwnedDialog.ShowMessage("Error deleting role: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>The screen levels a role holds. Empty when there are none.</summary>
        public Dictionary<string, ScreenAccessLevel> GetScreenAccess(int roleId)
        {
            // Screen keys are looked up case-insensitively in the returned dictionary.
            var result = new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
            // An id of 0 or less returns an empty result without connecting.
            if (roleId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return result;
            }
            try
            {
                using var command = new MySqlCommand(@"
                    SELECT screen_key, access_level
                    FROM role_screen_access
                    WHERE role_id = @roleId;", MelronorConnection);
                command.Parameters.AddWithValue("@roleId", roleId);
                using MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Each access_level integer is cast back to ScreenAccessLevel. The primary key
                    // keeps one row per screen, so no key is read twice.
                    result[reader.GetString("screen_key")] = (ScreenAccessLevel)reader.GetInt32("access_level");
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged here, and the method returns the levels read before
                // it.
                SimpleFileLogger.LogError("Screen access could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// The Guest screen levels every computer uses before sign-in. Empty
        /// when Guest is missing.
        /// </summary>
        public Dictionary<string, ScreenAccessLevel> GetGuestScreenAccess()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
            }
            try
            {
                using var lookup = new MySqlCommand("SELECT role_id FROM roles WHERE name = @name LIMIT 1;", MelronorConnection);
                lookup.Parameters.AddWithValue("@name", "Guest (not signed in)");
                object? found = lookup.ExecuteScalar();
                // A missing Guest role gives an empty dictionary, the same result as a failed
                // connection.
                if (found == null || found == DBNull.Value)
                {
                    return new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
                }
                int guestId = Convert.ToInt32(found);
                // GetScreenAccess opens its own connection, so this one is closed before the call.
                DisconnectFromMySqlDatabase();
                return GetScreenAccess(guestId);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Guest screen access could not be read.", ex);
                return new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Saves the screen levels for one role.</summary>
        public bool SaveScreenAccess(int roleId, IReadOnlyDictionary<string, ScreenAccessLevel> levels)
        {
            // An id of 0 or less, or null levels, returns false without touching the database.
            if (roleId <= 0 || levels == null)
            {
                return false;
            }
            CreateRolesTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                string roleName = string.Empty;
                using (var nameCheck = new MySqlCommand("SELECT name FROM roles WHERE role_id = @roleId;", MelronorConnection))
                {
                    nameCheck.Parameters.AddWithValue("@roleId", roleId);
                    // The role is identified by its stored name, so a Guest renamed in the same
                    // edit is still capped.
                    roleName = MemberFieldRead.Text(nameCheck) ?? string.Empty;
                }
                // The Guest role is capped, whatever the screen sends.
                IReadOnlyDictionary<string, ScreenAccessLevel> safe = levels;
                if (ScreenAccessMap.IsGuestName(roleName))
                {
                    // Only the Guest role passes through CapGuest; the levels for other roles are
                    // saved as given.
                    safe = ScreenAccessMap.CapGuest(levels);
                }

                // Every existing screen row for the role is replaced. A screen missing from the
                // levels is saved as None, not left at its old value.
                WriteScreenLevels(roleId, safe);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Screen access could not be saved.", ex);
                OwnedDialog.ShowMessage("Error saving screen access: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// INSERT ... SELECT ... WHERE NOT EXISTS adds the Guest row only when no row already has
        /// this name.
        /// </summary>
        private void EnsureGuestRole()
        {
            // Idempotent: a second start finds the row and leaves it.
            using (var command = new MySqlCommand(@"
                INSERT INTO roles (name, description, is_admin, is_system)
                SELECT @name, @description, FALSE, TRUE
                WHERE NOT EXISTS (SELECT 1 FROM roles WHERE name = @name);", MelronorConnection))
            {
                // This exact name is how UpdateRole, GetGuestScreenAccess, TightenGuestLockdown
                // and the screen access checks find the Guest role.
                command.Parameters.AddWithValue("@name", "Guest (not signed in)");
                command.Parameters.AddWithValue("@description",
                    "What someone sees on this computer before they sign in. This role cannot be deleted.");
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Finds the Church Clerk role by name or creates it as a system role, marks an existing
        /// row as system, and gives it default permissions and screens only if it holds no access
        /// rows of either kind.
        /// </summary>
        private void EnsureChurchClerkRole()
        {
            int clerkId;
            using (var lookup = new MySqlCommand("SELECT role_id FROM roles WHERE name = @name LIMIT 1;", MelronorConnection))
            {
                lookup.Parameters.AddWithValue("@name", "Church Clerk");
                object? found = lookup.ExecuteScalar();
                if (found == null || found == DBNull.Value)
                {
                    using var insert = new MySqlCommand(@"
                        INSERT INTO roles (name, description, is_admin, is_system)
                        VALUES (@name, @description, FALSE, TRUE);", MelronorConnection);
                    insert.Parameters.AddWithValue("@name", "Church Clerk");
                    insert.Parameters.AddWithValue("@description",
                        "Files official church documents and keeps the checklist. This role cannot be deleted.");
                    insert.ExecuteNonQuery();
                    // A newly inserted row already has is_system TRUE, so the update below changes
                    // nothing for it.
                    clerkId = (int)insert.LastInsertedId;
                }
                else
                {
                    clerkId = Convert.ToInt32(found);
                }
            }

            // An older row that is not yet a system role becomes one.
            using (var lockDown = new MySqlCommand(@"UPDATE roles
                  SET is_system = TRUE
                  WHERE role_id = @roleId AND name = @name AND is_system = FALSE;", MelronorConnection))
            {
                lockDown.Parameters.AddWithValue("@roleId", clerkId);
                lockDown.Parameters.AddWithValue("@name", "Church Clerk");
                lockDown.ExecuteNonQuery();
            }

            // The two counts are added together. If the role has any screen row or any module row,
            // the method stops here, so changes made to the clerk's access survive each restart.
            using var hasAccess = new MySqlCommand(@"SELECT
                    (SELECT COUNT(*) FROM role_screen_access WHERE role_id = @roleId) +
                    (SELECT COUNT(*) FROM role_module_permissions WHERE role_id = @roleId);", MelronorConnection);
            hasAccess.Parameters.AddWithValue("@roleId", clerkId);
            if (Convert.ToInt32(hasAccess.ExecuteScalar() ?? 0) > 0)
            {
                return;
            }

            // Only ClerkDocuments and Members are Yes; every other key in AllModuleKeys gets an
            // explicit No. Since this runs before GrantNewModuleKeysToAdminRoles, those No rows
            // are already in place when the blanket step runs.
            foreach (string key in AllModuleKeys)
            {
                bool allow = string.Equals(key, "ClerkDocuments", StringComparison.Ordinal)
                    || string.Equals(key, "Members", StringComparison.Ordinal);
                using var grantModule = new MySqlCommand(@"
                    INSERT INTO role_module_permissions (role_id, module_key, can_update)
                    VALUES (@roleId, @moduleKey, @canUpdate)
                    ON DUPLICATE KEY UPDATE can_update = @canUpdate;", MelronorConnection);
                grantModule.Parameters.AddWithValue("@roleId", clerkId);
                grantModule.Parameters.AddWithValue("@moduleKey", key);
                grantModule.Parameters.AddWithValue("@canUpdate", allow);
                grantModule.ExecuteNonQuery();
            }

            // The clerk's screens come from ScreenAccessMap.ChurchClerkDefaults rather than from
            // MigrateMissingScreenAccess, because the clerk has screen rows before that step runs.
            WriteScreenLevels(clerkId, ScreenAccessMap.ChurchClerkDefaults());
        }

        /// <summary>
        /// Gives every role without screen levels a list: Guest gets its
        /// defaults, every other role a list built from its module permissions.
        /// </summary>
        private void MigrateMissingScreenAccess()
        {
            // All three reads finish, and their readers close, before any write. A connection
            // carries only one open reader at a time, and WriteScreenLevels runs commands of its
            // own.
            var roles = new List<(int id, bool isAdmin, string name)>();
            using (var roleQuery = new MySqlCommand("SELECT role_id, is_admin, name FROM roles;", MelronorConnection))
            using (MySqlDataReader reader = roleQuery.ExecuteReader())
            {
                while (reader.Read())
                {
                    roles.Add((reader.GetInt32("role_id"), reader.GetBoolean("is_admin"), reader.GetString("name")));
                }
            }

            var hasScreens = new HashSet<int>();
            using (var existingQuery = new MySqlCommand("SELECT DISTINCT role_id FROM role_screen_access;", MelronorConnection))
            using (MySqlDataReader reader = existingQuery.ExecuteReader())
            {
                while (reader.Read())
                {
                    hasScreens.Add(reader.GetInt32("role_id"));
                }
            }

            // Module keys are grouped per role id and compared case-insensitively. A role with no
            // module rows has no entry.
            var permissions = new Dictionary<int, Dictionary<string, bool>>();
            using (var permissionQuery = new MySqlCommand(
                "SELECT role_id, module_key, can_update FROM role_module_permissions;", MelronorConnection))
            using (MySqlDataReader reader = permissionQuery.ExecuteReader())
            {
                while (reader.Read())
                {
                    int id = reader.GetInt32("role_id");
                    if (!permissions.TryGetValue(id, out Dictionary<string, bool>? byKey))
                    {
                        byKey = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                        permissions[id] = byKey;
                    }
                    byKey[reader.GetString("module_key")] = reader.GetBoolean("can_update");
                }
            }

            foreach ((int id, bool isAdmin, string name) in roles)
            {
                if (hasScreens.Contains(id))
                {
                    continue; // already has its list
                }

                // held stays null for a role with no module rows, and that null is passed to
                // Migrate as it is.
                permissions.TryGetValue(id, out Dictionary<string, bool>? held);
                // A role with the Guest name gets the Guest defaults whatever module permissions
                // it holds; every other role gets levels derived from its held permissions and its
                // admin flag.
                Dictionary<string, ScreenAccessLevel> migrated = ScreenAccessMap.IsGuestName(name)
                    ? ScreenAccessMap.GuestDefaults()
                    : ScreenAccessMap.Migrate(held, isAdmin);
                WriteScreenLevels(id, migrated);
            }
        }

        /// <summary>
        /// One-time cleanup of the Guest role: its screen levels are tightened
        /// and its module permissions set to No. A guard row makes it run once,
        /// so a looser Guest chosen later on purpose is never overwritten.
        /// </summary>
        private void TightenGuestLockdown()
        {
            // The guard table is created on demand. One row per upgrade_key records that the step
            // has run.
            using (var createGuard = new MySqlCommand(@"
                CREATE TABLE IF NOT EXISTS lorlevel_upgrade (
                    upgrade_key VARCHAR(80) NOT NULL PRIMARY KEY,
                    applied_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
                );", MelronorConnection))
            {
                createGuard.ExecuteNonQuery();
            }

            using (var alreadyRan = new MySqlCommand(
                "SELECT COUNT(*) FROM lorlevel_upgrade WHERE upgrade_key = @key;", MelronorConnection))
            {
                // The guard key is looked up before any change, so every start after the first
                // returns here.
                alreadyRan.Parameters.AddWithValue("@key", "guest-public-lockdown");
                if (Convert.ToInt32(alreadyRan.ExecuteScalar() ?? 0) > 0)
                {
                    return;
                }
            }

            int guestId = 0;
            using (var findGuest = new MySqlCommand("SELECT role_id FROM roles WHERE name = @name LIMIT 1;", MelronorConnection))
            {
                findGuest.Parameters.AddWithValue("@name", "Guest (not signed in)");
                object? found = findGuest.ExecuteScalar();
                if (found != null && found != DBNull.Value)
                {
                    guestId = Convert.ToInt32(found);
                }
            }

            // If no Guest role is found, nothing is changed, but the guard row below is still
            // written, so the cleanup is not tried again.
            if (guestId > 0)
            {
                // This runs after MigrateMissingScreenAccess, so even on a fresh database the
                // Guest role already has screen rows to read and tighten.
                var tightened = new Dictionary<string, ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
                using (var read = new MySqlCommand(
                    "SELECT screen_key, access_level FROM role_screen_access WHERE role_id = @roleId;", MelronorConnection))
                {
                    read.Parameters.AddWithValue("@roleId", guestId);
                    using MySqlDataReader reader = read.ExecuteReader();
                    while (reader.Read())
                    {
                        tightened[reader.GetString("screen_key")] = (ScreenAccessLevel)reader.GetInt32("access_level");
                    }
                }
                // The current Guest levels pass through TightenGuestUpgrade, and the result
                // replaces every Guest screen row.
                WriteScreenLevels(guestId, ScreenAccessMap.TightenGuestUpgrade(tightened));

                using var greetOnly = new MySqlCommand(
                    "UPDATE role_module_permissions SET can_update = FALSE WHERE role_id = @roleId;", MelronorConnection);
                greetOnly.Parameters.AddWithValue("@roleId", guestId);
                greetOnly.ExecuteNonQuery();
            }

            using (var markRan = new MySqlCommand(
                "INSERT INTO lorlevel_upgrade (upgrade_key) VALUES (@key);", MelronorConnection))
            {
                markRan.Parameters.AddWithValue("@key", "guest-public-lockdown");
                // Marking the step done comes last, so an exception earlier in this step leaves
                // the guard unwritten and the step runs again at the next start.
                markRan.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Replaces a role's screens with the levels given. Screens missing from
        /// the levels are written as None.
        /// </summary>
        private void WriteScreenLevels(int roleId, IReadOnlyDictionary<string, ScreenAccessLevel> levels)
        {
            // The role's rows are deleted first, so the inserts below cannot clash with the
            // primary key.
            using (var clear = new MySqlCommand(
                "DELETE FROM role_screen_access WHERE role_id = @roleId;", MelronorConnection))
            {
                clear.Parameters.AddWithValue("@roleId", roleId);
                clear.ExecuteNonQuery();
            }

            // Every screen gets a row, including None.
            foreach (AppScreen screen in ScreenAccessMap.Screens)
            {
                // Every screen in ScreenAccessMap.Screens gets a row, defaulting to None. Keys in
                // levels that are not among those screens are dropped. With screens A and B and
                // levels holding only A, the rows are A at its given level and B at None.
                ScreenAccessLevel level = ScreenAccessLevel.None;
                if (levels.TryGetValue(screen.Key, out ScreenAccessLevel given))
                {
                    level = given;
                }
                using var add = new MySqlCommand(@"
                INSERT INTO role_screen_access (role_id, screen_key, access_level)
                VALUES (@roleId, @screenKey, @level);", MelronorConnection);
                add.Parameters.AddWithValue("@roleId", roleId);
                add.Parameters.AddWithValue("@screenKey", screen.Key);
                // The level is stored as its integer value, which GetScreenAccess casts back.
                add.Parameters.AddWithValue("@level", (int)level);
                add.ExecuteNonQuery();
            }
        }
    }
}
