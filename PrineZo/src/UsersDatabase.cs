/*
 * Stores and checks the sign-in accounts of a church database in the MySQL users table: password
 * hashes, lockout counters, temporary passwords, developer flags and website-only access. Most
 * public methods follow one pattern. They call CreateUsersTable, which connects, builds or patches
 * the table and disconnects; then they open MelronorConnection again, run parameterised SQL inside
 * try and disconnect in finally. Private helpers such as WriteFailure, PromoteSharedPassword,
 * ClearLegacyWebsiteHash and ReadStampOnOpenConnection open no connection and must run while a
 * caller holds one open. Application sign-in goes through ValidateLogin, kiosk sign-in through
 * MatchPassword plus a second step, and both feed wrong tries into LoginLockout and write the
 * counters back through WriteFailure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MySqlConnector;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// ConnectToMySqlDatabase, DisconnectFromMySqlDatabase, ConnectionAuthorization and
    /// MelronorConnection are not declared here and are called unqualified, so they come from
    /// PrineZoDatabase. Methods here reuse that one connection member. A method that calls another
    /// public method of this class must therefore finish its own use of the connection before the
    /// callee connects and disconnects. TrySetDeveloper does this: it reads the roster and the
    /// count before it opens its own connection.
    /// </summary>
    public class UsersDatabase : PrineZoDatabase
    {
        // ============================================================
        // 1) Validate Dependencies and Ensure Users Table Exists
        // ============================================================
        public void CreateUsersTable()
        {
            // Ensure the "people" and "roles" tables exist first,
            // because "users.person_id" references "people.PersonId".
            PeopleDatabase.Instance.CreatePeopleTable();

            // Building the roles tables here means the role lookups later in this class find their
            // table: FindMemberRoleId, ReadAdminRoleId and the administrator join. The role_id
            // column itself has no foreign key in the CREATE statement below.
            RolesDatabase rolesDb = new RolesDatabase();
            rolesDb.CreateRolesTables();

            // A failed connection returns with nothing done or reported. The caller then makes its
            // own connection attempt, so if the table was never created the trouble shows up as
            // that caller's SQL error.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // Create the users table.  
                // - role_id is INT NULL because roles may not exist yet or never be assigned.
                string createTableQuery = @"
                    CREATE TABLE IF NOT EXISTS users (
                        user_id INT AUTO_INCREMENT PRIMARY KEY,
                        person_id INT NOT NULL UNIQUE,
                        username VARCHAR(100) NOT NULL UNIQUE,
                        password_salted_hash VARCHAR(255) NOT NULL,
                        is_active BOOLEAN NOT NULL DEFAULT TRUE,
                        must_change_password BOOLEAN NOT NULL DEFAULT FALSE,
                        sign_in_password_expires_at DATETIME NULL,
                        app_access BOOLEAN NOT NULL DEFAULT TRUE,
                        website_sign_in BOOLEAN NOT NULL DEFAULT TRUE,
                        role_id INT NULL,
                        password_reset_token VARCHAR(255) NULL,
                        password_reset_token_expiry DATETIME NULL,
                        email_verification_token VARCHAR(255) NULL,
                        email_verification_token_expiry DATETIME NULL,
                        email_verified BOOLEAN DEFAULT FALSE,
                        phone_verified BOOLEAN DEFAULT FALSE,
                        last_login_date DATETIME NULL,
                        last_login_ip VARCHAR(45) NULL,
                        failed_login_attempts INT DEFAULT 0,
                        lockout_until DATETIME NULL,
                        lockout_reason VARCHAR(255) NULL,
                        is_developer BOOLEAN NOT NULL DEFAULT FALSE,
                        grok_account VARCHAR(254) NULL,
                        created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                        updated_at DATETIME ON UPDATE CURRENT_TIMESTAMP,
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";

                // IF NOT EXISTS leaves an existing table and its rows untouched. That is why this
                // method can run at the start of nearly every operation in the class without
                // losing data.
                using (MySqlCommand cmd = new MySqlCommand(createTableQuery, MelronorConnection))
                {
                    TryEnsureTable(cmd);
                }

                // 3) Legacy safety checks: add columns if missing (safe to run multiple times)
                TryAddColumn(MelronorConnection, "users", "is_active", "BOOLEAN NOT NULL DEFAULT TRUE");
                // Each definition passed to TryAddColumn repeats the one in the CREATE statement,
                // so a table made before those columns existed gets the same types and defaults as
                // a fresh one. A column added to the CREATE statement needs a matching call here,
                // or tables created earlier will lack it.
                TryAddColumn(MelronorConnection, "users", "role_id", "INT NULL");
                TryAddColumn(MelronorConnection, "users", "must_change_password", "BOOLEAN NOT NULL DEFAULT FALSE");
                TryAddColumn(MelronorConnection, "users", "sign_in_password_expires_at", "DATETIME NULL");
                TryAddColumn(MelronorConnection, "users", "app_access", "BOOLEAN NOT NULL DEFAULT TRUE");
                TryAddColumn(MelronorConnection, "users", "website_sign_in", "BOOLEAN NOT NULL DEFAULT TRUE");
                TryAddColumn(MelronorConnection, "users", "is_developer", "BOOLEAN NOT NULL DEFAULT FALSE");
                TryAddColumn(MelronorConnection, "users", "grok_account", "VARCHAR(254) NULL");
                // Runs while this method's connection is still open. SeedMelronorDeveloper issues
                // its UPDATE on MelronorConnection and does not connect itself.
                SeedMelronorDeveloper();
            }
            catch (Exception ex)
            {
                // Errors are only logged, never shown, so callers cannot learn from this method
                // whether the table is usable.
                SimpleFileLogger.LogError("Error creating users table", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        // ============================================================
        // 2) Create a User
        // ============================================================
        public int CreateUser(
            int personId,
            string username,
            string plainPassword,
            bool isActive = true,
            int? roleId = null,
            bool showSuccessMessage = true,
            bool mustChangePassword = false)
        {
            // Make sure the table exists
            CreateUsersTable();

            // Open connection, hash the password and insert
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                // -1 is the failure value on every path: here for no connection, and below for any
                // exception, since newUserId is replaced only after the insert has run.
                return -1;
            }

            int newUserId = -1;

            try
            {
                // SharedSignIn.Hash is the same function that PromoteSharedPassword and
                // SaveSharedPasswordForPerson use. Every plain password typed into this class is
                // hashed one way. InsertAdministratorFromHash is the exception: it stores a hash
                // it is handed.
                string passwordHash = HashPassword(plainPassword);

                // Columns left out take their table defaults: app_access and website_sign_in TRUE,
                // failed_login_attempts 0, is_developer FALSE. A person_id or username already in
                // use breaks a UNIQUE constraint, so the insert throws and the catch below reports
                // it and leaves -1.
                string insertQuery = @"
                    INSERT INTO users (
                        person_id,
                        username,
                        password_salted_hash,
                        is_active,
                        must_change_password,
                        role_id,
                        created_at
                    ) VALUES (
                        @personId,
                        @username,
                        @hash,
                        @isActive,
                        @mustChangePassword,
                        @roleId,
                        CURRENT_TIMESTAMP
                    );";

                using (MySqlCommand cmd = new MySqlCommand(insertQuery, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@personId", personId);
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@hash", passwordHash);
                    cmd.Parameters.AddWithValue("@isActive", isActive);
                    cmd.Parameters.AddWithValue("@mustChangePassword", mustChangePassword);
                    // A null role is sent as DBNull.Value so that role_id is written as NULL,
                    // which the nullable column allows.
                    cmd.Parameters.AddWithValue("@roleId", (object?)roleId ?? DBNull.Value);

                    cmd.ExecuteNonQuery();
                    // LastInsertedId is a long and is cast to int. user_id is an INT
                    // AUTO_INCREMENT column, so the value fits.
                    newUserId = (int)cmd.LastInsertedId;
                }

                // With showSuccessMessage false the method stays silent on success. A failure
                // still shows its dialog from the catch.
                if (showSuccessMessage)
                {
                    PrineZoMain.Instance.PromptForResponse("Success","User account created successfully.", "Continue", false);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error creating user", ex);
                OwnedDialog.ShowMessage("Error creating user: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return newUserId;
        }

        /// <summary>
        /// Updates the password (salted hash) for an existing user.
        /// </summary>
        /// <param name="userId">User ID as a string.</param>
        /// <param name="newPassword">The new password in plain text.</param>
        /// <returns>True if at least one row was updated; otherwise false.</returns>
        public bool UpdateUserPassword(string userId, string newPassword)
        {
            // The id arrives as a string and is bound as one. MySQL converts it when comparing
            // with the INT user_id column.
            CreateUsersTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }

            try
            {
                string newHash = HashPassword(newPassword);
                // Clearing must_change_password and sign_in_password_expires_at ends any temporary
                // password, so neither field is left for SignInPassword.IsExpired to check at the
                // next sign-in.
                string query = @"
                    UPDATE users
                    SET password_salted_hash = @hash,
                        must_change_password = FALSE,
                        sign_in_password_expires_at = NULL
                    WHERE user_id = @userId;";
                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@hash", newHash);
                    cmd.Parameters.AddWithValue("@userId", userId);
                    int rows = cmd.ExecuteNonQuery();
                    // The legacy people.WebsitePasswordHash is cleared only when a row changed and
                    // the id parses as an int: "42" qualifies, "42a" does not. The return value
                    // depends on the row count alone either way.
                    if (rows > 0 && int.TryParse(userId, out int idInt))
                    {
                        ClearLegacyWebsiteHashForUser(idInt);
                    }
                    return rows > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating password", ex);
                OwnedDialog.ShowMessage("Error updating password: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Why the most recent sign-in was refused, in words the church worker can read,
        /// or null when there is no particular message to show.
        /// </summary>
        public string LoginFailureMessage { get; private set; }

        /// <summary>
        /// Validates a login attempt.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="plainPassword">The plain text password.</param>
        /// <param name="ipAddress">The IP address sending the login request.</param>
        /// <param name="finishSession">Whether to clear lockouts and record the sign-in in this call.
        /// Passing false leaves that to FinishSuccessfulLogin.</param>
        /// <returns>The matching User if valid; otherwise null.</returns>
        public User? ValidateLogin(string username, string plainPassword, string ipAddress, bool finishSession = true)
        {
            // The message is reset so that a refusal from an earlier call cannot be shown for this
            // one. Every path below that sets it then returns null.
            LoginFailureMessage = null;
            CreateUsersTable();

            LoginFailureMessage = null;
            // Surrounding spaces are removed before the lookup, matching UpdateUser, which stores
            // names trimmed. A null name becomes empty and simply finds no row.
            username = (username ?? string.Empty).Trim();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return null; }

            User? userToReturn = null;

            try
            {
                // The match is on username alone. MatchPassword, by contrast, also accepts the
                // person's email.
                string loginQuery = @"
                    SELECT * FROM users 
                    WHERE username = @username LIMIT 1;";

                using (MySqlCommand cmd = new MySqlCommand(loginQuery, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@username", username);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Optional columns go through the Read helpers so that a table missing
                            // them still loads. A NULL is_active counts as active. The reader is
                            // disposed when this using block ends, before any later command on the
                            // same connection.
                            userToReturn = new User
                            {
                                UserId = reader.GetInt32("user_id"),
                                PersonId = reader.GetInt32("person_id"),
                                Username = reader.GetString("username"),
                                PasswordSaltedHash = reader.GetString("password_salted_hash"),
                                IsActive = reader.IsDBNull(reader.GetOrdinal("is_active")) || reader.GetBoolean("is_active"),
                                MustChangePassword = ReadMustChangePassword(reader),
                                SignInPasswordExpiresAt = ReadSignInPasswordExpiry(reader),
                                AppAccess = ReadOptionalBool(reader, "app_access", true),
                                WebsiteSignIn = ReadOptionalBool(reader, "website_sign_in", true),
                                IsDeveloper = ReadIsDeveloper(reader),
                                GrokAccount = ReadGrokAccount(reader),
                                RoleId = reader.IsDBNull(reader.GetOrdinal("role_id"))
                                    ? null
                                    : reader.GetInt32("role_id"),
                                FailedLoginAttempts = reader.GetInt32("failed_login_attempts"),
                                LockoutUntil = ReadLockoutUntil(reader)
                            };
                        }
                    }
                }

                // An unknown name leaves LoginFailureMessage null and only logs a warning with the
                // host, so the caller receives null with no message attached.
                if (userToReturn == null)
                {
                    SimpleFileLogger.LogWarning(
                        "Sign-in refused: no user named '" + username +
                        "' in this church's users table (host " + ipAddress + ").");
                    return null;
                }

                // A deactivated account is the one refusal here that shows a dialog itself instead
                // of setting LoginFailureMessage.
                if (!userToReturn.Value.IsActive)
                {
                    SimpleFileLogger.LogWarning(
                        "Sign-in refused: user '" + userToReturn.Value.Username +
                        "' (user_id " + userToReturn.Value.UserId + ") is not active.");
                    OwnedDialog.ShowMessage("This account has been deactivated. Please contact an administrator.", "Account Inactive", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }

                // One UTC instant is taken for both the lockout check and RecordFailure, so both
                // see the same time.
                DateTime utcNow = DateTime.UtcNow;

                // The lockout is checked before the password. While a lock runs, a correct
                // password is refused too, and a wrong one is neither verified nor counted.
                if (LoginLockout.IsActive(userToReturn.Value.LockoutUntil, utcNow))
                {
                    LoginFailureMessage = LoginLockout.Message(
                        userToReturn.Value.LockoutUntil.Value);
                    SimpleFileLogger.LogWarning(
                        "Sign-in refused: user '" + userToReturn.Value.Username +
                        "' (user_id " + userToReturn.Value.UserId +
                        ") is locked until " + userToReturn.Value.LockoutUntil.Value.ToString("u") + ".");
                    return null;
                }

                if (!VerifyPassword(plainPassword, userToReturn.Value.PasswordSaltedHash))
                {
                    // The allowed number of wrong tries and the lock length are read from
                    // SignInSecurityDatabase at the moment of failure, so a changed policy takes
                    // effect at the next wrong password.
                    SignInSecuritySettings settings = SignInSecurityDatabase.Load();
                    LoginLockout.Failure failure = LoginLockout.RecordFailure(
                        userToReturn.Value.FailedLoginAttempts,
                        userToReturn.Value.LockoutUntil,
                        utcNow,
                        settings.WrongTries,
                        settings.LockMinutes);
                    // WriteFailure stores the new count and any new lockout on this still-open
                    // connection. Its WHERE clause keeps a lockout whose end has not yet passed.
                    WriteFailure(MelronorConnection, userToReturn.Value.UserId, failure);

                    // The log gets DescribeHash's summary of the stored hash (prefix, cost and
                    // length), not the hash itself.
                    SimpleFileLogger.LogWarning(
                        "Sign-in refused: wrong password for user '" + userToReturn.Value.Username +
                        "' (user_id " + userToReturn.Value.UserId + "). Stored hash: " +
                        DescribeHash(userToReturn.Value.PasswordSaltedHash) + ". Failed tries now " +
                        failure.Attempts + (failure.Locked ? ", account locked." : "."));

                    if (failure.Locked && failure.LockoutUntilUtc.HasValue)
                    {
                        LoginFailureMessage = LoginLockout.Message(failure.LockoutUntilUtc.Value);
                    }

                    return null;
                }

                // Accounts with app access skip this block. A website-only account that already
                // has a role passes through unchanged. One without a role is given the church's
                // Member role here, or refused when no such role exists.
                if (!userToReturn.Value.AppAccess)
                {
                    // A website account without a role is given the Member role, when the church has one.
                    int? roleId = userToReturn.Value.RoleId;

                    if (roleId == null)
                    {
                        roleId = FindMemberRoleId(MelronorConnection);

                        if (roleId == null)
                        {
                            LoginFailureMessage = Strings.Get("Login_WebsiteOnly");
                            SimpleFileLogger.LogWarning(
                                "Sign-in refused: user '" + userToReturn.Value.Username +
                                "' (user_id " + userToReturn.Value.UserId +
                                ") is a website account with no role, and this church has no " +
                                "'Member' role to give it.");
                            return null;
                        }
                    }

                    // This test uses the original RoleId, so the write and the log happen only
                    // when the role was just looked up, not when the account already had one.
                    if (userToReturn.Value.RoleId == null)
                    {
                        // The role_id IS NULL condition keeps any role assigned between the read
                        // above and this write.
                        using (MySqlCommand fixRole = new MySqlCommand(
                            "UPDATE users SET role_id = @role WHERE user_id = @id AND role_id IS NULL;",
                            MelronorConnection))
                        {
                            fixRole.Parameters.AddWithValue("@role", roleId.Value);
                            fixRole.Parameters.AddWithValue("@id", userToReturn.Value.UserId);
                            fixRole.ExecuteNonQuery();
                        }

                        // User is a struct held inside a nullable, and Nullable.Value returns a
                        // copy. The copy is changed and stored back so the returned user carries
                        // the new RoleId.
                        User given = userToReturn.Value;
                        given.RoleId = roleId;
                        userToReturn = given;

                        SimpleFileLogger.LogInfo(
                            "Website account '" + given.Username + "' (user_id " +
                            given.UserId + ") was given the Member role at sign-in.");
                    }
                }

                // The expiry check comes after the password check, so the expired message appears
                // only to someone who typed the right temporary password. It is given local time
                // from DateTime.Now, whereas the lockout checks above use UTC.
                if (SignInPassword.IsExpired(
                    userToReturn.Value.MustChangePassword,
                    userToReturn.Value.SignInPasswordExpiresAt,
                    DateTime.Now))
                {
                    LoginFailureMessage = Strings.SignInMail_Expired;
                    SimpleFileLogger.LogWarning(
                        "Sign-in refused: temporary password for user '" + userToReturn.Value.Username +
                        "' (user_id " + userToReturn.Value.UserId + ") has expired.");
                    return null;
                }

                // Reaching here means the password verified, so the plain password is still at
                // hand to re-hash an older stored form and to clear the person's legacy website
                // hash. Errors inside are logged and do not refuse the sign-in.
                PromoteSharedPassword(
                    userToReturn.Value.UserId,
                    userToReturn.Value.PersonId,
                    plainPassword,
                    userToReturn.Value.PasswordSaltedHash);

                // With finishSession false, the counters, last_login_date and last_login_ip stay
                // as they were. They are written only when the public FinishSuccessfulLogin is
                // called, and that method opens its own connection.
                if (finishSession)
                {
                    FinishSuccessfulLogin(userToReturn.Value.UserId, ipAddress, MelronorConnection);
                }

                return userToReturn.Value;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Login error", ex);
                OwnedDialog.ShowMessage("Login error: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Records a wrong password typed outside the sign-in screen, such as a confirmation
        /// prompt, and leaves the account locked if that was one wrong try too many.
        /// </summary>
        /// <param name="userId">The sign-in account the worker is confirming into.</param>
        /// <returns>The reason the account is locked, or null when it is not locked yet.</returns>
        public string NoteFailedAttempt(int userId)
        {
            // Ids of zero or less are ignored without touching the database. Every failure below
            // also yields null, so null means both "not locked" and "could not record".
            if (userId <= 0) { return null; }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return null; }

            try
            {
                int attempts = 0;
                DateTime? lockoutUntil = null;

                // Reads the same two counters ValidateLogin uses, without loading the whole user
                // row.
                using (MySqlCommand read = new MySqlCommand(
                    "SELECT failed_login_attempts, lockout_until FROM users WHERE user_id = @id LIMIT 1;",
                    MelronorConnection))
                {
                    read.Parameters.AddWithValue("@id", userId);

                    using (MySqlDataReader reader = read.ExecuteReader())
                    {
                        if (!reader.Read()) { return null; }

                        // A NULL count is treated as 0 and a NULL lockout as none, so the first
                        // wrong try on a fresh row starts from zero.
                        attempts = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                        lockoutUntil = reader.IsDBNull(1)
                            ? (DateTime?)null
                            : LoginLockout.FromDatabase(reader.GetDateTime(1));
                    }
                }

                SignInSecuritySettings settings = SignInSecurityDatabase.Load();
                LoginLockout.Failure failure = LoginLockout.RecordFailure(
                    attempts,
                    lockoutUntil,
                    DateTime.UtcNow,
                    settings.WrongTries,
                    settings.LockMinutes);

                if (!failure.Write) { return LoginLockout.Message(failure.LockoutUntilUtc.Value); }

                // The write runs on this method's open connection, and WriteFailure's guard keeps
                // a running lockout as it is.
                WriteFailure(MelronorConnection, userId, failure);

                // A lock message is built only when this failure locked the account. A try that is
                // counted but does not lock returns null.
                return failure.Locked && failure.LockoutUntilUtc.HasValue
                    ? LoginLockout.Message(failure.LockoutUntilUtc.Value)
                    : null;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not record a failed sign-in.", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Null when the column is not there. A church database made before the lockout feature
        /// existed should keep working, not throw at sign-in.
        /// </summary>
        private static DateTime? ReadLockoutUntil(MySqlDataReader reader)
        {
            int ordinal;

            try
            {
                // GetOrdinal throws IndexOutOfRangeException for a column the result set does not
                // contain, and that exception is how a missing column is detected.
                ordinal = reader.GetOrdinal("lockout_until");
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }

            if (reader.IsDBNull(ordinal)) { return null; }

            // The raw DATETIME passes through LoginLockout.FromDatabase, the same conversion that
            // NoteFailedAttempt, MatchPassword and LockState apply, so every lockout read in this
            // class is compared in one form.
            return LoginLockout.FromDatabase(reader.GetDateTime(ordinal));
        }

        /// <summary>
        /// Writes a LoginLockout.RecordFailure outcome using the caller's open connection. It does
        /// nothing when Write is false or the id is not positive. A failure that locks stores the
        /// count, the new end time and a fixed reason. Any other failure stores the count and
        /// clears both lockout columns.
        /// </summary>
        private static void WriteFailure(
            MySqlConnection connection,
            int userId,
            LoginLockout.Failure failure)
        {
            if (!failure.Write || userId <= 0) { return; }

            // A lockout that is still running is left as it is.
            if (failure.Locked && failure.LockoutUntilUtc.HasValue)
            {
                using (MySqlCommand cmd = new MySqlCommand(@"
                    UPDATE users SET
                        failed_login_attempts = @attempts,
                        lockout_until = @until,
                        lockout_reason = 'Too many failed login attempts'
                    WHERE user_id = @id
                      AND (lockout_until IS NULL OR lockout_until <= UTC_TIMESTAMP());", connection))
                {
                    cmd.Parameters.AddWithValue("@attempts", failure.Attempts);
                    // The end time is passed through LoginLockout.AsUtc. The guard compares stored
                    // values with UTC_TIMESTAMP(), so lockout_until is treated as a UTC time on
                    // both sides.
                    cmd.Parameters.AddWithValue(
                        "@until",
                        LoginLockout.AsUtc(failure.LockoutUntilUtc.Value));
                    cmd.Parameters.AddWithValue("@id", userId);
                    cmd.ExecuteNonQuery();
                }
                return;
            }

            // A non-locking failure also sets lockout_until to NULL. The guard allows this only
            // once the old lock has passed, so an expired lock is tidied away on the next counted
            // try.
            using (MySqlCommand cmd = new MySqlCommand(@"
                UPDATE users SET
                    failed_login_attempts = @attempts,
                    lockout_until = NULL,
                    lockout_reason = NULL
                WHERE user_id = @id
                  AND (lockout_until IS NULL OR lockout_until <= UTC_TIMESTAMP());", connection))
            {
                cmd.Parameters.AddWithValue("@attempts", failure.Attempts);
                cmd.Parameters.AddWithValue("@id", userId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Clears a sign-in that wrong passwords have locked, without changing the password.
        /// </summary>
        public bool UnlockSignIn(int userId)
        {
            if (userId <= 0) { return false; }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return false; }

            try
            {
                // Unlike FinishSuccessfulLogin, this leaves last_login_date and last_login_ip
                // alone. Unlike WriteFailure, it has no guard, so it also ends a lockout that is
                // still running.
                string query = @"
                    UPDATE users SET
                        failed_login_attempts = 0,
                        lockout_until = NULL,
                        lockout_reason = NULL
                    WHERE user_id = @id;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", userId);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not unlock a sign-in.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Records a sign-in as completed once the worker has confirmed it, for a
        /// ValidateLogin call that was told not to finish the session itself.
        /// </summary>
        public void FinishSuccessfulLogin(int userId, string ipAddress)
        {
            // Ids of zero or less are ignored. Errors are only logged, so the caller is not told
            // whether the sign-in was recorded.
            if (userId <= 0) { return; }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) { return; }

            try
            {
                FinishSuccessfulLogin(userId, ipAddress, MelronorConnection);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not finish a sign-in.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Shared by ValidateLogin, which calls it on its own open connection, and by the public
        /// overload above, which connects first. It stamps the sign-in with the server's NOW() and
        /// resets the failure counters and lockout without any guard.
        /// </summary>
        private static void FinishSuccessfulLogin(
            int userId,
            string ipAddress,
            MySqlConnection connection)
        {
            string query = @"
                UPDATE users SET
                    last_login_date = NOW(),
                    last_login_ip = @ip,
                    failed_login_attempts = 0,
                    lockout_until = NULL,
                    lockout_reason = NULL
                WHERE user_id = @id;";

            using (MySqlCommand cmd = new MySqlCommand(query, connection))
            {
                // A null address is stored as an empty string. last_login_ip holds up to 45
                // characters, the length of the longest textual IPv6 address.
                cmd.Parameters.AddWithValue("@ip", ipAddress ?? string.Empty);
                cmd.Parameters.AddWithValue("@id", userId);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A missing or NULL column reads as false, so a table without the column never forces a
        /// password change.
        /// </summary>
        private static bool ReadMustChangePassword(MySqlDataReader reader)
        {
            int ordinal;
            try
            {
                ordinal = reader.GetOrdinal("must_change_password");
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }

            if (reader.IsDBNull(ordinal)) { return false; }

            return reader.GetBoolean(ordinal);
        }

        /// <summary>
        /// Applies the missing-or-NULL rule with a fallback chosen by the caller. app_access and
        /// website_sign_in pass true, matching their column defaults, so a row from a table without
        /// those columns behaves like a full account.
        /// </summary>
        private static bool ReadOptionalBool(
            MySqlDataReader reader,
            string column,
            bool fallback)
        {
            int ordinal;

            try
            {
                ordinal = reader.GetOrdinal(column);
            }
            catch (IndexOutOfRangeException)
            {
                return fallback;
            }

            if (reader.IsDBNull(ordinal)) { return fallback; }

            return reader.GetBoolean(ordinal);
        }

        /// <summary>
        /// Returns the DATETIME as read, without the LoginLockout conversion. GetAllUsers and
        /// GetUserById use it for the temporary-password expiry.
        /// </summary>
        private static DateTime? ReadOptionalDate(MySqlDataReader reader, string column)
        {
            int ordinal;

            try
            {
                ordinal = reader.GetOrdinal(column);
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }

            if (reader.IsDBNull(ordinal)) { return null; }

            return reader.GetDateTime(ordinal);
        }

        /// <summary>
        /// Missing or NULL means not a developer, so the roster shows the flag only for users whose
        /// column is actually set.
        /// </summary>
        private static bool ReadIsDeveloper(MySqlDataReader reader)
        {
            int ordinal;

            try
            {
                ordinal = reader.GetOrdinal("is_developer");
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }

            if (reader.IsDBNull(ordinal)) { return false; }

            return reader.GetBoolean(ordinal);
        }

        /// <summary>
        /// Returns an empty string instead of null for a missing or NULL column, and trims a stored
        /// value. Callers can therefore test Length without a null check.
        /// </summary>
        private static string ReadGrokAccount(MySqlDataReader reader)
        {
            int ordinal;

            try
            {
                ordinal = reader.GetOrdinal("grok_account");
            }
            catch (IndexOutOfRangeException)
            {
                return string.Empty;
            }

            if (reader.IsDBNull(ordinal)) { return string.Empty; }

            return reader.GetString(ordinal).Trim();
        }

        // ------------------------------------------------------------
        // Developers
        // ------------------------------------------------------------

        /// <summary>
        /// Marks the default developer account as a developer in the selected church's database,
        /// when DeveloperRoleRules says that church should be seeded.
        /// </summary>
        private void SeedMelronorDeveloper()
        {
            int id;
            string databaseName;

            try
            {
                // The id and database name are copied out inside the try, so the rule check below
                // runs only when the current tenant could be read.
                ChurchTenant tenant = ChurchTenantService.Instance.Current;
                id = tenant.Id;
                databaseName = tenant.DatabaseName;
            }
            catch (Exception)
            {
                // No selected church. There is nothing to mark.
                return;
            }

            // DeveloperRoleRules.ShouldSeed receives the church id, its database name and the
            // fixed account name, and it alone decides whether the flag is set.
            if (!DeveloperRoleRules.ShouldSeed(id, databaseName, "Jordan"))
            {
                return;
            }

            // The stored name is lowered in SQL and the fixed name in C#, so the match holds
            // whatever capitals the account was saved with. Every matching row is flagged, and
            // nothing is created if no such account exists. CreateUsersTable calls this on every
            // run, so clearing that account's flag lasts only until the next call whenever
            // ShouldSeed allows seeding.
            using (MySqlCommand cmd = new MySqlCommand(
                "UPDATE users SET is_developer = 1 WHERE LOWER(username) = @name",
                MelronorConnection))
            {
                cmd.Parameters.AddWithValue("@name", "Jordan".ToLowerInvariant());
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns 0 both when no user is flagged and when the database cannot be read.
        /// TrySetDeveloper passes this number straight to DeveloperRoleRules.EvaluateChange.
        /// </summary>
        public int CountDevelopers()
        {
            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    "SELECT COUNT(*) FROM users WHERE is_developer = 1",
                    MelronorConnection))
                {
                    object result = cmd.ExecuteScalar();

                    // The null and DBNull check guards the conversion; Convert.ToInt32 handles the
                    // 64-bit number the driver returns for COUNT(*).
                    return result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error counting developers", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Every user, with whether they are a developer, in name order.
        /// </summary>
        public List<DeveloperRosterEntry> ListDeveloperRoster()
        {
            // The list is created first so every exit returns a list. It is empty when the
            // connection or query fails, which callers cannot tell apart from a table with no
            // users.
            List<DeveloperRosterEntry> entries = new List<DeveloperRosterEntry>();

            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return entries;
            }

            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    "SELECT user_id, username, is_developer, grok_account FROM users ORDER BY username",
                    MelronorConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each entry carries only the id, name, developer flag and trimmed
                        // grok_account, read through the same helpers the full user readers use.
                        entries.Add(new DeveloperRosterEntry
                        {
                            UserId = reader.GetInt32("user_id"),
                            Username = reader.GetString("username"),
                            IsDeveloper = ReadIsDeveloper(reader),
                            GrokAccount = ReadGrokAccount(reader)
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error listing developers", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return entries;
        }

        /// <summary>
        /// Sets or clears one user's developer role, after DeveloperRoleRules.EvaluateChange
        /// has allowed the change.
        /// </summary>
        public bool TrySetDeveloper(
            bool actorIsDeveloper,
            int targetUserId,
            bool makeDeveloper,
            out DeveloperRoleRules.ChangeResult result)
        {
            // result starts as ActorIsNotDeveloper so the out value is set on every path. That is
            // also what the caller sees when targetUserId is not in the roster, since
            // EvaluateChange never runs then.
            result = DeveloperRoleRules.ChangeResult.ActorIsNotDeveloper;

            // The target is found by loading the whole roster, which opens and closes its own
            // connection. CountDevelopers does the same next, and the update below opens a third.
            DeveloperRosterEntry target = ListDeveloperRoster()
                .FirstOrDefault(entry => entry.UserId == targetUserId);

            if (target == null)
            {
                return false;
            }

            int developerCount = CountDevelopers();

            // EvaluateChange gets the target's current flag and the count from before the change.
            // Any result other than Ok leaves the table unchanged.
            result = DeveloperRoleRules.EvaluateChange(
                actorIsDeveloper,
                makeDeveloper,
                developerCount,
                target.IsDeveloper);

            if (result != DeveloperRoleRules.ChangeResult.Ok)
            {
                return false;
            }

            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                const string SetQuery = "UPDATE users SET is_developer = @flag WHERE user_id = @id";

                using (MySqlCommand cmd = new MySqlCommand(SetQuery, MelronorConnection))
                {
                    // The flag is written as given, so the same statement both grants and removes
                    // the developer role; true means a row reported a change.
                    cmd.Parameters.AddWithValue("@flag", makeDeveloper);
                    cmd.Parameters.AddWithValue("@id", targetUserId);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating developer role", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Saves the Grok account for a user. The value is normalised before it is stored, and
        /// whether the change is permitted is decided by GrokLaunchRules, not by the caller.
        /// </summary>
        public bool TrySaveGrokAccount(
            bool actorIsDeveloper,
            int actorUserId,
            int targetUserId,
            bool fromManageDevelopers,
            string account,
            out string stored)
        {
            // stored is cleared first. Once TryNormalizeAccount succeeds, it holds the normalised
            // value even if the database write then fails.
            stored = string.Empty;

            // GrokLaunchRules.CanEditAccount decides from the actor's flag, the two user ids and
            // the screen flag. A refusal returns false before any database work.
            if (!GrokLaunchRules.CanEditAccount(actorIsDeveloper, actorUserId, targetUserId, fromManageDevelopers))
            {
                return false;
            }

            if (!GrokLaunchRules.TryNormalizeAccount(account, out stored))
            {
                return false;
            }

            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                const string SaveQuery = "UPDATE users SET grok_account = @account WHERE user_id = @id";

                using (MySqlCommand cmd = new MySqlCommand(SaveQuery, MelronorConnection))
                {
                    // An account that normalises to empty is stored as NULL, which ReadGrokAccount
                    // reads back as an empty string, so clearing the field survives a save and
                    // reload.
                    cmd.Parameters.AddWithValue("@account", stored.Length == 0 ? (object)DBNull.Value : stored);
                    cmd.Parameters.AddWithValue("@id", targetUserId);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error saving Grok account", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Same missing-or-NULL rule as ReadOptionalDate, fixed to the temporary-password expiry
        /// column. ValidateLogin, MatchPassword and both stamp readers use it.
        /// </summary>
        private static DateTime? ReadSignInPasswordExpiry(MySqlDataReader reader)
        {
            int ordinal;

            try
            {
                ordinal = reader.GetOrdinal("sign_in_password_expires_at");
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }

            if (reader.IsDBNull(ordinal)) { return null; }

            return reader.GetDateTime(ordinal);
        }

        /// <summary>
        /// The single point through which typed plain passwords in this class are hashed.
        /// InsertAdministratorFromHash bypasses it because its hash arrives ready-made.
        /// </summary>
        private string HashPassword(string plainPassword)
        {
            return Security.SharedSignIn.Hash(plainPassword);
        }

        /// <summary>
        /// Looks up the role named Member on the caller's open connection and returns null when
        /// there is none. ValidateLogin turns that null into the website-only refusal.
        /// </summary>
        private static int? FindMemberRoleId(MySqlConnection connection)
        {
            using (MySqlCommand cmd = new MySqlCommand(
                "SELECT role_id FROM roles WHERE name = @name LIMIT 1;",
                connection))
            {
                cmd.Parameters.AddWithValue("@name", "Member");

                object id = cmd.ExecuteScalar();

                return id == null || id == DBNull.Value ? (int?)null : Convert.ToInt32(id);
            }
        }

        /// <summary>
        /// What is in a stored hash, for the log, without the hash itself.
        /// </summary>
        internal static string DescribeHash(string hash)
        {
            // Null, empty and whitespace-only hashes are reported as "empty" before any indexing.
            if (string.IsNullOrWhiteSpace(hash)) { return "empty"; }

            // Seven characters are required so that both the four-character prefix and the
            // two-digit cost after it are in range. Examples: a 60-character hash beginning
            // $2b$12$ gives "$2b$ cost 12, 60 chars"; a 40-character value not starting with $
            // gives "not BCrypt, 40 chars".
            string shape = hash.Length >= 7 && hash[0] == '$'
                ? hash.Substring(0, 4) + " cost " + hash.Substring(4, 2)
                : "not BCrypt";

            return shape + ", " + hash.Length + " chars";
        }

        /// <summary>
        /// Checks the plain password against the stored hash in two BCrypt.Net forms, plain first
        /// and then enhanced. It answers false for empty input or when neither form matches. An
        /// error in either check is logged with DescribeHash's summary and does not stop the other
        /// check.
        /// </summary>
        private bool VerifyPassword(string plainPassword, string storedHash)
        {
            if (string.IsNullOrEmpty(plainPassword) || string.IsNullOrEmpty(storedHash))
            {
                return false;
            }

            // Plain BCrypt first.
            try
            {
                // A false result here falls through to the enhanced check, so a hash stored in
                // either form is accepted.
                if (BCrypt.Net.BCrypt.Verify(plainPassword, storedHash))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Password verification could not read the stored hash (" + DescribeHash(storedHash) + ").", ex);
            }

            // Then the enhanced form.
            try
            {
                // The enhanced check's answer is final. An exception is logged and counts as a
                // mismatch.
                return BCrypt.Net.BCrypt.EnhancedVerify(plainPassword, storedHash);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Enhanced password verification could not read the stored hash (" + DescribeHash(storedHash) + ").", ex);
                return false;
            }
        }

        /// <summary>
        /// Creates the primary administrator from the setup screen, from a password that
        /// arrives already hashed. If the user name already exists, its password hash is
        /// replaced rather than inserted twice.
        /// </summary>
        public bool InsertAdministratorFromHash(string userName, string passwordHash, string churchName)
        {
            string name = (userName ?? string.Empty).Trim();

            // A blank name or hash is refused before any table work. The hash is stored exactly as
            // given, so it must already be in a form VerifyPassword accepts.
            if (name.Length == 0 || string.IsNullOrWhiteSpace(passwordHash))
            {
                return false;
            }

            CreateUsersTable();

            // Without a role named Admin the method refuses. CreateUsersTable above builds the
            // roles tables, but the role itself must already be there.
            int adminRoleId = ReadAdminRoleId();

            if (adminRoleId <= 0)
            {
                return false;
            }

            // Each of these steps connects and disconnects on its own. If a later step returns
            // false, rows written earlier, such as a new family, remain in the database.
            int existingUserId = FindUserIdByName(name);

            if (existingUserId > 0)
            {
                // An existing name is updated rather than inserted twice. It gets the new hash and
                // the Admin role, is reactivated, and has its temporary-password flags and lockout
                // cleared.
                return UpdateUserPasswordHash(existingUserId, passwordHash, adminRoleId);
            }

            // Example: churchName " Grace " becomes "Grace Administrators", and null or blank
            // gives "Church Administrators". Duplicate family names are allowed, so running setup
            // again adds another family.
            string familyName = string.IsNullOrWhiteSpace(churchName)
                ? "Church Administrators"
                : churchName.Trim() + " Administrators";

            int familyId = FamilyDatabase.Instance.AddFamily(
                new FamilyDatabase.Family { FamilyName = familyName },
                out _,
                allowDuplicateName: true);

            if (familyId <= 0)
            {
                return false;
            }

            // The administrator is first made a person, because users.person_id is NOT NULL and
            // must point at an existing people row.
            PeopleDatabase.Person person = new PeopleDatabase.Person
            {
                FamilyId = familyId,
                FirstName = name,
                MiddleName = string.Empty,
                LastName = "Church Admin",
                PreferredName = name,
                Gender = string.Empty,
                MaritalStatus = string.Empty,
                Email = string.Empty,
                CellPhone = string.Empty,
                Comments = "Administrator created from New Church."
            };

            int personId = PeopleDatabase.Instance.AddPerson(
                person,
                out List<PeopleDatabase.Person> _);

            if (personId <= 0)
            {
                return false;
            }

            // The person and family already exist at this point, so a false from the insert leaves
            // them without an account.
            return InsertUserWithHash(personId, name, passwordHash, adminRoleId);
        }

        /// <summary>
        /// Returns the id of the role named Admin, or 0 when there is none, the connection fails or
        /// the query throws. The caller treats any value not above 0 as missing.
        /// </summary>
        private int ReadAdminRoleId()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                // The role is matched by name, not by the is_admin flag that
                // ReadSystemAdministrators uses.
                const string query = "SELECT role_id FROM roles WHERE name = 'Admin' LIMIT 1;";
                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    object result = cmd.ExecuteScalar();

                    if (result == null || result == DBNull.Value)
                    {
                        return 0;
                    }

                    return Convert.ToInt32(result);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the Admin role.", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Exact-name lookup that returns 0 both when the name is free and when the read failed.
        /// The two cannot be told apart, so after a failed read the caller goes on to try an
        /// insert.
        /// </summary>
        private int FindUserIdByName(string userName)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                const string query = "SELECT user_id FROM users WHERE username = @username LIMIT 1;";
                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@username", userName);

                    object result = cmd.ExecuteScalar();

                    if (result == null || result == DBNull.Value)
                    {
                        return 0;
                    }

                    return Convert.ToInt32(result);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not look up administrator " + userName + ".", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns true once the UPDATE has run, whatever number of rows it changed, and clears the
        /// person's legacy website hash on the same connection.
        /// </summary>
        private bool UpdateUserPasswordHash(int userId, string passwordHash, int adminRoleId)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                const string query = @"
                    UPDATE users
                    SET password_salted_hash = @hash,
                        is_active = 1,
                        role_id = @roleId,
                        must_change_password = FALSE,
                        sign_in_password_expires_at = NULL,
                        failed_login_attempts = 0,
                        lockout_until = NULL,
                        lockout_reason = NULL,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE user_id = @userId;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@hash", passwordHash);
                    cmd.Parameters.AddWithValue("@roleId", adminRoleId);
                    cmd.Parameters.AddWithValue("@userId", userId);
                    cmd.ExecuteNonQuery();
                    ClearLegacyWebsiteHashForUser(userId);
                }

                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not update the administrator password hash.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Inserts an active user with the given hash and role. Success is judged by LastInsertedId
        /// being positive.
        /// </summary>
        private bool InsertUserWithHash(int personId, string userName, string passwordHash, int adminRoleId)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                const string insertQuery = @"
                    INSERT INTO users (
                        person_id,
                        username,
                        password_salted_hash,
                        is_active,
                        role_id,
                        created_at
                    ) VALUES (
                        @personId,
                        @username,
                        @hash,
                        1,
                        @roleId,
                        CURRENT_TIMESTAMP
                    );";

                using (MySqlCommand cmd = new MySqlCommand(insertQuery, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@personId", personId);
                    cmd.Parameters.AddWithValue("@username", userName);
                    cmd.Parameters.AddWithValue("@hash", passwordHash);
                    cmd.Parameters.AddWithValue("@roleId", adminRoleId);
                    cmd.ExecuteNonQuery();

                    return cmd.LastInsertedId > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not insert administrator " + userName + ".", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Creates a 32-digit hexadecimal token from a new GUID and an expiry 24 hours ahead on the
        /// local clock, and stores both on the user. The out values are set before connecting, so
        /// they are filled even when false is returned. True means the UPDATE ran, whether or not
        /// any user has that id.
        /// </summary>
        public bool GeneratePasswordResetToken(int userId, out string token, out DateTime expiry)
        {
            token = Guid.NewGuid().ToString("N");
            expiry = DateTime.Now.AddHours(24);

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                string query = @"
                    UPDATE users SET
                        password_reset_token = @token,
                        password_reset_token_expiry = @expiry
                    WHERE user_id = @id;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", userId);
                    cmd.Parameters.AddWithValue("@token", token);
                    cmd.Parameters.AddWithValue("@expiry", expiry);

                    cmd.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error generating reset token", ex);
                OwnedDialog.ShowMessage("Error generating reset token: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool ResetPasswordWithToken(string token, string newPlainPassword)
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
                return false;

            try
            {
                // Retrieve user by valid token
                string lookupQuery = @"
                    SELECT user_id FROM users
                    WHERE password_reset_token = @token
                      AND password_reset_token_expiry > NOW();";

                // -1 means no match: the token is unknown, its expiry has passed, or it was
                // already used and cleared. The expiry was written from the application's
                // DateTime.Now and is compared with the server's NOW().
                int userId = -1;
                using (MySqlCommand cmd = new MySqlCommand(lookupQuery, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@token", token);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            userId = reader.GetInt32("user_id");
                        }
                    }
                }

                // A bad token shows its own warning dialog and returns false.
                if (userId == -1)
                {
                    OwnedDialog.ShowMessage("Invalid or expired reset token.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                string newHash = HashPassword(newPlainPassword);

                // The token and its expiry are set to NULL together with the new hash, so a token
                // works only once. The temporary-password flags are cleared as in
                // UpdateUserPassword.
                string updateQuery = @"
                    UPDATE users SET
                        password_salted_hash = @hash,
                        password_reset_token = NULL,
                        password_reset_token_expiry = NULL,
                        must_change_password = FALSE,
                        sign_in_password_expires_at = NULL,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE user_id = @id;";

                using (MySqlCommand cmd = new MySqlCommand(updateQuery, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", userId);
                    cmd.Parameters.AddWithValue("@hash", newHash);

                    cmd.ExecuteNonQuery();
                }

                // Runs on the still-open connection, after the new hash is saved and before the
                // success prompt.
                ClearLegacyWebsiteHashForUser(userId);

                PrineZoMain.Instance.PromptForResponse("Success", "Password reset successfully.", "Continue", false);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error resetting password", ex);
                OwnedDialog.ShowMessage("Error resetting password: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Reads the names of users whose role is an administrator role.
        /// Null means the church database could not be read; an empty list means it was read
        /// but holds no such administrator.
        /// </summary>
        public List<SystemAdministratorName> ReadSystemAdministrators()
        {
            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            List<SystemAdministratorName> administrators = new List<SystemAdministratorName>();

            try
            {
                // The INNER JOIN leaves out users with no role or with a role whose is_admin is
                // not set. The LEFT JOIN keeps an administrator whose people row is missing; that
                // row's name fields come back empty through ReadOptionalString.
                const string query = @"
                    SELECT u.username AS username,
                           p.FirstName AS first_name,
                           p.LastName AS last_name,
                           p.PreferredName AS preferred_name
                    FROM users u
                    INNER JOIN roles r ON r.role_id = u.role_id
                    LEFT JOIN people p ON p.PersonId = u.person_id
                    WHERE r.is_admin = TRUE
                    ORDER BY u.user_id;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        administrators.Add(new SystemAdministratorName(
                            ReadOptionalString(reader, "first_name"),
                            ReadOptionalString(reader, "last_name"),
                            ReadOptionalString(reader, "preferred_name"),
                            ReadOptionalString(reader, "username")));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Login help could not read system administrator names.", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return administrators;
        }

        /// <summary>
        /// Unlike the other Read helpers, this one expects the column to exist, which the aliased
        /// query above guarantees. It turns only NULL into an empty string.
        /// </summary>
        private static string ReadOptionalString(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);

            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }

        public List<User> GetAllUsers()
        {
            // The list is returned on every path. If an error occurs mid-read, the rows loaded
            // before it stay in the list and a dialog is shown.
            List<User> users = new List<User>();

            // Make sure the users table exists
            CreateUsersTable();

            // If no DB connection => empty list
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return users;
            }

            try
            {
                string query = @"
                    SELECT u.* 
                    FROM users u 
                    ORDER BY u.username;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Unlike ValidateLogin, this also fills LastLoginDate, CreatedAt and
                        // UpdatedAt, which are read directly and must exist in the table. Token,
                        // verification, last-IP and lockout-reason fields stay at their defaults.
                        User user = new User
                        {
                            UserId = reader.GetInt32("user_id"),
                            PersonId = reader.GetInt32("person_id"),
                            Username = reader.GetString("username"),
                            PasswordSaltedHash = reader.GetString("password_salted_hash"),
                            IsActive = reader.IsDBNull(reader.GetOrdinal("is_active")) || reader.GetBoolean("is_active"),
                            MustChangePassword = ReadMustChangePassword(reader),
                            SignInPasswordExpiresAt = ReadOptionalDate(reader, "sign_in_password_expires_at"),
                            AppAccess = ReadOptionalBool(reader, "app_access", true),
                            WebsiteSignIn = ReadOptionalBool(reader, "website_sign_in", true),
                            IsDeveloper = ReadIsDeveloper(reader),
                            GrokAccount = ReadGrokAccount(reader),
                            RoleId = reader.IsDBNull(reader.GetOrdinal("role_id"))
                                ? null
                                : reader.GetInt32("role_id"),
                            FailedLoginAttempts = reader.GetInt32("failed_login_attempts"),
                            LockoutUntil = ReadLockoutUntil(reader),
                            LastLoginDate = reader.IsDBNull(reader.GetOrdinal("last_login_date"))
                                ? null
                                : reader.GetDateTime("last_login_date"),
                            CreatedAt = reader.GetDateTime("created_at"),
                            UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at"))
                                ? null
                                : reader.GetDateTime("updated_at")
                        };

                        users.Add(user);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving users", ex);
                OwnedDialog.ShowMessage("Error retrieving users: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return users;
        }

        public bool UpdateUser(int userId, string username, string newPassword, bool isActive, int? roleId)
        {
            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                SimpleFileLogger.LogWarning(
                    "Update user " + userId + ": could not connect to the church database.");
                return false;
            }

            // The name is saved without leading or trailing spaces, so it can be typed
            // into the login form.
            username = (username ?? string.Empty).Trim();

            // A blank or whitespace-only password leaves the stored hash as it is. Only a
            // non-blank password is hashed and written.
            bool changePassword = !string.IsNullOrWhiteSpace(newPassword);

            try
            {
                string query;

                // Setting a new password also clears the temporary-password flags and the failure
                // counters, so a password set here ends a lockout.
                if (changePassword)
                {
                    query = @"
                        UPDATE users SET
                            username = @username,
                            password_salted_hash = @hash,
                            is_active = @isActive,
                            role_id = @roleId,
                            must_change_password = FALSE,
                            sign_in_password_expires_at = NULL,
                            failed_login_attempts = 0,
                            lockout_until = NULL,
                            updated_at = CURRENT_TIMESTAMP
                        WHERE user_id = @userId;";
                }
                else
                {
                    query = @"
                        UPDATE users SET
                            username = @username,
                            is_active = @isActive,
                            role_id = @roleId,
                            updated_at = CURRENT_TIMESTAMP
                        WHERE user_id = @userId;";
                }

                // @hash is added only when the query text contains it. The query without a
                // password change has no such placeholder.
                string newHash = changePassword ? HashPassword(newPassword) : null;
                int rows;

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@userId", userId);
                    cmd.Parameters.AddWithValue("@username", username);
                    cmd.Parameters.AddWithValue("@isActive", isActive);
                    // A null role is written as NULL, so saving with no role removes any role the
                    // user had.
                    cmd.Parameters.AddWithValue("@roleId", roleId ?? (object)DBNull.Value);

                    if (newHash != null)
                    {
                        cmd.Parameters.AddWithValue("@hash", newHash);
                    }

                    rows = cmd.ExecuteNonQuery();
                }

                if (rows <= 0)
                {
                    // A write that changes no row may mean the user belongs to another church's
                    // database, so it is logged rather than answered with true.
                    SimpleFileLogger.LogWarning(
                        "Update user " + userId + " ('" + username + "'): no row was " +
                        "changed in database '" + MelronorConnection.Database + "'. The " +
                        "user may be in another church's database.");
                    return false;
                }

                if (changePassword)
                {
                    // Read the saved hash back and make sure the new password verifies against it.
                    string storedHash;
                    using (MySqlCommand read = new MySqlCommand(
                        "SELECT password_salted_hash FROM users WHERE user_id = @id LIMIT 1;",
                        MelronorConnection))
                    {
                        read.Parameters.AddWithValue("@id", userId);
                        // A null from MemberFieldRead.Text is treated the same as a hash that does
                        // not verify.
                        storedHash = MemberFieldRead.Text(read);
                    }

                    if (storedHash == null || !VerifyPassword(newPassword, storedHash))
                    {
                        SimpleFileLogger.LogWarning(
                            "Update user " + userId + " ('" + username + "'): the saved password " +
                            "does not verify. Stored hash: " + DescribeHash(storedHash) +
                            ", database '" + MelronorConnection.Database + "'.");
                        // The new hash is already saved when this returns false. The false reports
                        // only that it could not be confirmed, and the legacy website hash is left
                        // in place.
                        return false;
                    }

                    SimpleFileLogger.LogInfo(
                        "User " + userId + " ('" + username + "') password set in User Management; lock cleared.");

                    // Cleared only after the read-back verified, so the person's old website
                    // password stays usable until the new one is confirmed.
                    ClearLegacyWebsiteHashForUser(userId);
                }

                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error updating user", ex);
                OwnedDialog.ShowMessage("Error updating user: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public User? GetUserById(int userId)
        {
            // Same mapping as GetAllUsers for a single id. Null means no such user, no connection
            // or a read error; only the read error shows a dialog.
            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            try
            {
                string query = @"
                    SELECT * FROM users 
                    WHERE user_id = @userId LIMIT 1;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@userId", userId);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new User
                            {
                                UserId = reader.GetInt32("user_id"),
                                PersonId = reader.GetInt32("person_id"),
                                Username = reader.GetString("username"),
                                PasswordSaltedHash = reader.GetString("password_salted_hash"),
                                IsActive = reader.IsDBNull(reader.GetOrdinal("is_active")) || reader.GetBoolean("is_active"),
                                MustChangePassword = ReadMustChangePassword(reader),
                                SignInPasswordExpiresAt = ReadOptionalDate(reader, "sign_in_password_expires_at"),
                                AppAccess = ReadOptionalBool(reader, "app_access", true),
                                WebsiteSignIn = ReadOptionalBool(reader, "website_sign_in", true),
                                IsDeveloper = ReadIsDeveloper(reader),
                                GrokAccount = ReadGrokAccount(reader),
                                RoleId = reader.IsDBNull(reader.GetOrdinal("role_id"))
                                         ? null
                                         : reader.GetInt32("role_id"),
                                FailedLoginAttempts = reader.GetInt32("failed_login_attempts"),
                                LockoutUntil = ReadLockoutUntil(reader),
                                LastLoginDate = reader.IsDBNull(reader.GetOrdinal("last_login_date"))
                                                ? null
                                                : reader.GetDateTime("last_login_date"),
                                CreatedAt = reader.GetDateTime("created_at"),
                                UpdatedAt = reader.IsDBNull(reader.GetOrdinal("updated_at"))
                                            ? null
                                            : reader.GetDateTime("updated_at")
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error retrieving user", ex);
                OwnedDialog.ShowMessage("Error retrieving user: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return null;
        }

        // ============================================================
        // Deleting a sign-in account without deleting the person
        // ============================================================

        public bool DeleteUser(int userId)
        {
            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Only the users row is removed and the person stays. The foreign key cascades
                // from people to users, not the other way.
                string query = "DELETE FROM users WHERE user_id = @userId;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@userId", userId);
                    int rows = cmd.ExecuteNonQuery();
                    return rows > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error deleting user", ex);
                OwnedDialog.ShowMessage("Error deleting user: " + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// A sign-in password as stored: the hash, the compulsory-change flag and the expiry.
        /// </summary>
        public readonly struct SignInPasswordStamp
        {
            /// <summary>
            /// False when the user was not found or could not be read. RestoreSignInPasswordStamp
            /// refuses a stamp whose Found is false.
            /// </summary>
            public bool Found { get; init; }
            public string Hash { get; init; }
            public bool MustChangePassword { get; init; }
            public DateTime? ExpiresAt { get; init; }
        }

        /// <summary>
        /// Every failure returns a stamp with Found false and an empty Hash, so callers should test
        /// Found rather than the hash.
        /// </summary>
        public SignInPasswordStamp ReadSignInPasswordStamp(int userId)
        {
            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return new SignInPasswordStamp { Hash = string.Empty };
            }

            try
            {
                const string query = @"
                    SELECT password_salted_hash, must_change_password, sign_in_password_expires_at
                    FROM users
                    WHERE user_id = @userId
                    LIMIT 1;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@userId", userId);

                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            return new SignInPasswordStamp { Hash = string.Empty };
                        }

                        return new SignInPasswordStamp
                        {
                            Found = true,
                            Hash = reader.GetString("password_salted_hash"),
                            MustChangePassword = ReadMustChangePassword(reader),
                            ExpiresAt = ReadSignInPasswordExpiry(reader)
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the sign-in password stamp.", ex);
                return new SignInPasswordStamp { Hash = string.Empty };
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Result of IssueTemporaryWebsiteSignIn. default means nothing was saved. Created
        /// separates a new website-only account from a replaced password, and Previous is filled
        /// only in the replace case.
        /// </summary>
        public readonly struct TemporaryWebsiteSignIn
        {
            public bool Saved { get; init; }
            public bool Created { get; init; }
            public int UserId { get; init; }
            public SignInPasswordStamp Previous { get; init; }
        }

        /// <summary>
        /// Gives a person a temporary website password that must be changed at first sign-in
        /// and expires at the given time. An existing account has its password replaced and the
        /// previous stamp returned so it can be restored; otherwise a website-only account is
        /// created with the email as its user name.
        /// </summary>
        public TemporaryWebsiteSignIn IssueTemporaryWebsiteSignIn(
            int personId,
            string email,
            string plainPassword,
            DateTime expiresAt)
        {
            // The email becomes the user name, so after trimming it must be 1 to 100 characters,
            // the size of the username column.
            string name = (email ?? string.Empty).Trim();

            if (personId <= 0
                || name.Length == 0
                || name.Length > 100
                || string.IsNullOrEmpty(plainPassword))
            {
                return default;
            }

            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return default;
            }

            try
            {
                // The person's account is looked up by person_id, which is UNIQUE, so there is at
                // most one.
                int existingUserId = 0;
                const string findQuery = "SELECT user_id FROM users WHERE person_id = @id LIMIT 1;";

                using (MySqlCommand find = new MySqlCommand(findQuery, MelronorConnection))
                {
                    find.Parameters.AddWithValue("@id", personId);
                    object found = find.ExecuteScalar();

                    if (found != null && found != DBNull.Value)
                    {
                        existingUserId = Convert.ToInt32(found);
                    }
                }

                // Hashed once before branching, so the update and the insert store the same hash.
                string newHash = HashPassword(plainPassword);

                if (existingUserId > 0)
                {
                    // is_active is forced on and website_sign_in set, while app_access and role_id
                    // keep their values.
                    const string updateQuery = @"
                        UPDATE users
                        SET password_salted_hash = @hash,
                            must_change_password = 1,
                            sign_in_password_expires_at = @expiresAt,
                            website_sign_in = 1,
                            is_active = 1,
                            updated_at = CURRENT_TIMESTAMP
                        WHERE user_id = @userId;";

                    // The previous hash and flags are read on the same open connection before the
                    // UPDATE overwrites them. The caller can later pass them to
                    // RestoreSignInPasswordStamp.
                    SignInPasswordStamp previous =
                        ReadStampOnOpenConnection(existingUserId);

                    using (MySqlCommand update = new MySqlCommand(updateQuery, MelronorConnection))
                    {
                        update.Parameters.AddWithValue("@hash", newHash);
                        update.Parameters.AddWithValue("@expiresAt", expiresAt);
                        update.Parameters.AddWithValue("@userId", existingUserId);

                        // No changed row means nothing was saved, so the result is default rather
                        // than a Saved result.
                        if (update.ExecuteNonQuery() < 1)
                        {
                            return default;
                        }

                        // ClearLegacyWebsiteHash logs its own errors, so a failure there does not
                        // undo the update.
                        ClearLegacyWebsiteHash(personId);
                        return new TemporaryWebsiteSignIn
                        {
                            Saved = true,
                            Created = false,
                            UserId = existingUserId,
                            Previous = previous
                        };
                    }
                }

                // The email is checked against existing user names before inserting. username is
                // UNIQUE, and a clash would otherwise throw into the catch below.
                const string findName = "SELECT user_id FROM users WHERE username = @name LIMIT 1;";

                using (MySqlCommand findName2 = new MySqlCommand(findName, MelronorConnection))
                {
                    findName2.Parameters.AddWithValue("@name", name);
                    object taken = findName2.ExecuteScalar();

                    if (taken != null && taken != DBNull.Value)
                    {
                        SimpleFileLogger.LogWarning(
                            "A temporary website sign-in was not created because that email is already a user name.");
                        return default;
                    }
                }

                // A new account is website-only: app_access 0 and no role. If it signs in through
                // ValidateLogin, it is given the Member role when the church has one.
                const string insertQuery = @"
                    INSERT INTO users (
                        person_id, username, password_salted_hash, is_active,
                        must_change_password, sign_in_password_expires_at, app_access, website_sign_in, role_id, created_at
                    ) VALUES (
                        @personId, @username, @hash, 1,
                        1, @expiresAt, 0, 1, NULL, CURRENT_TIMESTAMP
                    );";

                using (MySqlCommand insert = new MySqlCommand(insertQuery, MelronorConnection))
                {
                    insert.Parameters.AddWithValue("@personId", personId);
                    insert.Parameters.AddWithValue("@username", name);
                    insert.Parameters.AddWithValue("@hash", newHash);
                    insert.Parameters.AddWithValue("@expiresAt", expiresAt);
                    insert.ExecuteNonQuery();

                    ClearLegacyWebsiteHash(personId);
                    return new TemporaryWebsiteSignIn
                    {
                        Saved = true,
                        Created = true,
                        UserId = (int)insert.LastInsertedId,
                        Previous = default
                    };
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save the temporary website sign-in.", ex);
                return default;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Same query and mapping as ReadSignInPasswordStamp, but with no connecting, no
        /// CreateUsersTable and no catch. It must run inside a caller's open connection, and its
        /// errors reach that caller's catch.
        /// </summary>
        private SignInPasswordStamp ReadStampOnOpenConnection(int userId)
        {
            const string query = @"
                SELECT password_salted_hash, must_change_password, sign_in_password_expires_at
                FROM users
                WHERE user_id = @userId
                LIMIT 1;";

            using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
            {
                cmd.Parameters.AddWithValue("@userId", userId);

                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return new SignInPasswordStamp { Hash = string.Empty };
                    }

                    return new SignInPasswordStamp
                    {
                        Found = true,
                        Hash = reader.GetString("password_salted_hash"),
                        MustChangePassword = ReadMustChangePassword(reader),
                        ExpiresAt = ReadSignInPasswordExpiry(reader)
                    };
                }
            }
        }

        /// <summary>
        /// Sets a sign-in password and marks it for compulsory change with an expiry.
        /// </summary>
        public bool SetSignInPassword(int userId, string plainPassword, DateTime expiresAt)
        {
            // Unlike IssueTemporaryWebsiteSignIn, this neither creates an account nor changes
            // website_sign_in or is_active, and it returns no previous stamp.
            if (userId <= 0 || string.IsNullOrEmpty(plainPassword))
            {
                return false;
            }

            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                string newHash = HashPassword(plainPassword);

                const string query = @"
                    UPDATE users
                    SET password_salted_hash = @hash,
                        must_change_password = TRUE,
                        sign_in_password_expires_at = @expiresAt,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE user_id = @userId;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@hash", newHash);
                    // expiresAt is stored as given. ValidateLogin and MatchPassword later pass it
                    // to SignInPassword.IsExpired alongside DateTime.Now, so it is used as a local
                    // time.
                    cmd.Parameters.AddWithValue("@expiresAt", expiresAt);
                    cmd.Parameters.AddWithValue("@userId", userId);

                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save the temporary sign-in password.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Restores the password, compulsory-change flag, and expiry captured before a
        /// temporary website sign-in was issued.
        /// </summary>
        public bool RestoreSignInPasswordStamp(int userId, SignInPasswordStamp stamp)
        {
            // A stamp from a failed or empty read is refused, so a default stamp cannot blank a
            // user's password.
            if (userId <= 0 || !stamp.Found || string.IsNullOrEmpty(stamp.Hash))
            {
                return false;
            }

            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                const string query = @"
                    UPDATE users
                    SET password_salted_hash = @hash,
                        must_change_password = @mustChange,
                        sign_in_password_expires_at = @expiresAt,
                        updated_at = CURRENT_TIMESTAMP
                    WHERE user_id = @userId;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@hash", stamp.Hash);
                    cmd.Parameters.AddWithValue("@mustChange", stamp.MustChangePassword);
                    // A missing expiry is written as NULL, so a stamp that had no expiry is
                    // restored without one.
                    cmd.Parameters.AddWithValue(
                        "@expiresAt",
                        stamp.ExpiresAt.HasValue ? (object)stamp.ExpiresAt.Value : DBNull.Value);
                    cmd.Parameters.AddWithValue("@userId", userId);

                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not restore the previous sign-in password.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Runs inside ValidateLogin after a password has verified, on that method's open
        /// connection. When SharedSignIn.IsCurrent rejects the stored hash, the same plain password
        /// is hashed again with SharedSignIn.Hash and saved. The legacy people hash is cleared in
        /// either case, and any error is logged without failing the sign-in.
        /// </summary>
        private void PromoteSharedPassword(
            int userId,
            int personId,
            string plainPassword,
            string storedHash)
        {
            try
            {
                if (!Security.SharedSignIn.IsCurrent(storedHash))
                {
                    using (MySqlCommand cmd = new MySqlCommand(
                        "UPDATE users SET password_salted_hash = @hash WHERE user_id = @id;",
                        MelronorConnection))
                    {
                        cmd.Parameters.AddWithValue(
                            "@hash",
                            Security.SharedSignIn.Hash(plainPassword));
                        cmd.Parameters.AddWithValue("@id", userId);
                        cmd.ExecuteNonQuery();
                    }
                }

                ClearLegacyWebsiteHash(personId);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not rewrite the shared password hash.", ex);
            }
        }

        /// <summary>
        /// Reaches the person through users.person_id, for callers that hold only a user id. The IS
        /// NOT NULL filter skips people with nothing to clear. Needs an open connection and
        /// swallows errors after logging them.
        /// </summary>
        private void ClearLegacyWebsiteHashForUser(int userId)
        {
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(@"
                    UPDATE people p
                    INNER JOIN users u ON u.person_id = p.PersonId
                    SET p.WebsitePasswordHash = NULL
                    WHERE u.user_id = @id AND p.WebsitePasswordHash IS NOT NULL;",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", userId);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not clear the old website password hash.", ex);
            }
        }

        /// <summary>
        /// Person-id form of the same clearing, used where the person id is already at hand. Same
        /// open-connection requirement and error handling.
        /// </summary>
        private void ClearLegacyWebsiteHash(int personId)
        {
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(
                    "UPDATE people SET WebsitePasswordHash = NULL " +
                    "WHERE PersonId = @id AND WebsitePasswordHash IS NOT NULL;",
                    MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", personId);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not clear the old website password hash.", ex);
            }
        }

        /// <summary>
        /// Sets the website password for a person. An existing account gets the new password
        /// and website access; a person without an account gets a website-only account whose
        /// user name is their email address.
        /// </summary>
        public bool SaveSharedPasswordForPerson(int personId, string plainPassword)
        {
            // MemberWebsitePassword.IsAcceptable decides whether the password may be used before
            // anything is read or written.
            if (personId <= 0
                || !MemberWebsitePassword.IsAcceptable(plainPassword, 0))
            {
                return false;
            }

            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Hashed before the account lookup, so both branches write the same value.
                string hash = Security.SharedSignIn.Hash(plainPassword);
                int existingUserId = 0;
                const string findQuery = "SELECT user_id FROM users WHERE person_id = @id LIMIT 1;";

                using (MySqlCommand find = new MySqlCommand(findQuery, MelronorConnection))
                {
                    find.Parameters.AddWithValue("@id", personId);

                    object found = find.ExecuteScalar();

                    if (found != null && found != DBNull.Value)
                    {
                        existingUserId = Convert.ToInt32(found);
                    }
                }

                if (existingUserId > 0)
                {
                    // An app account keeps its is_active, so a deactivated application user stays
                    // deactivated, while a website-only account (app_access 0) is switched on. The
                    // temporary-password flags are cleared, so the new password is not treated as
                    // temporary.
                    const string updateQuery = @"
                        UPDATE users
                        SET password_salted_hash = @hash,
                            website_sign_in = 1,
                            is_active = IF(app_access = 0, 1, is_active),
                            must_change_password = FALSE,
                            sign_in_password_expires_at = NULL,
                            updated_at = CURRENT_TIMESTAMP
                        WHERE user_id = @id;";

                    using (MySqlCommand update = new MySqlCommand(updateQuery, MelronorConnection))
                    {
                        update.Parameters.AddWithValue("@hash", hash);
                        update.Parameters.AddWithValue("@id", existingUserId);
                        update.ExecuteNonQuery();
                    }
                }
                else
                {
                    string email = string.Empty;

                    // The email is read from the person record because it becomes the new
                    // account's user name.
                    using (MySqlCommand email2 = new MySqlCommand(
                        "SELECT Email FROM people WHERE PersonId = @id LIMIT 1;",
                        MelronorConnection))
                    {
                        email2.Parameters.AddWithValue("@id", personId);

                        string value = MemberFieldRead.Text(email2);

                        if (value != null) { email = value.Trim(); }
                    }

                    // The user name is the email address itself, which must fit the user name column.
                    if (email.Length == 0 || email.Length > 100)
                    {
                        return false;
                    }

                    // A website-only account: no app access, website sign-in on, no role.
                    const string insertQuery = @"
                        INSERT INTO users (
                            person_id, username, password_salted_hash, is_active,
                            must_change_password, app_access, website_sign_in, role_id, created_at
                        ) VALUES (
                            @personId, @username, @hash, 1,
                            0, 0, 1, NULL, CURRENT_TIMESTAMP
                        );";

                    // Unlike IssueTemporaryWebsiteSignIn, this does not check first for a clashing
                    // user name. A duplicate makes the insert throw, and the method returns false
                    // from the catch.
                    using (MySqlCommand insert = new MySqlCommand(insertQuery, MelronorConnection))
                    {
                        insert.Parameters.AddWithValue("@personId", personId);
                        insert.Parameters.AddWithValue("@username", email);
                        insert.Parameters.AddWithValue("@hash", hash);
                        insert.ExecuteNonQuery();
                    }
                }

                // Reached by both branches, so any old people.WebsitePasswordHash stops counting
                // once the account password is set.
                ClearLegacyWebsiteHash(personId);
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save the shared sign-in password.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// True if this person can sign in on the website: an active account with website
        /// sign-in and a password, or an old website password on the person.
        /// </summary>
        public bool PersonHasWebsiteSignIn(int personId)
        {
            if (personId <= 0)
            {
                return false;
            }

            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // The first test needs an active account with website sign-in on and a non-empty
                // hash. The second accepts a legacy hash on the person that is not blank after
                // trimming. Either gives 1; a missing person or account gives 0.
                const string query = @"
                    SELECT CASE
                        WHEN EXISTS (
                            SELECT 1 FROM users u
                            WHERE u.person_id = @id AND u.is_active = 1 AND u.website_sign_in = 1
                              AND u.password_salted_hash IS NOT NULL AND CHAR_LENGTH(u.password_salted_hash) > 0
                        ) THEN 1
                        WHEN EXISTS (
                            SELECT 1 FROM people p
                            WHERE p.PersonId = @id AND p.WebsitePasswordHash IS NOT NULL
                              AND CHAR_LENGTH(TRIM(p.WebsitePasswordHash)) > 0
                        ) THEN 1
                        ELSE 0
                    END;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", personId);

                    object result = cmd.ExecuteScalar();

                    // Any failure, including a null scalar, reads as no sign-in.
                    return result != null && result != DBNull.Value && Convert.ToInt32(result) == 1;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the shared website sign-in.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public HashSet<int> ListWebsiteSignInPersonIds()
        {
            // Returns null when the database cannot be read and a set, possibly empty, when it
            // can, the same null-versus-empty rule as ReadSystemAdministrators.
            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }

            HashSet<int> ids = new HashSet<int>();

            try
            {
                // Uses the same two conditions as PersonHasWebsiteSignIn, so a person is in this
                // set exactly when that method would answer true for them. UNION drops ids found
                // by both parts.
                const string query = @"
                    SELECT person_id FROM users
                    WHERE is_active = 1 AND website_sign_in = 1
                      AND password_salted_hash IS NOT NULL AND CHAR_LENGTH(password_salted_hash) > 0
                    UNION
                    SELECT PersonId FROM people
                    WHERE WebsitePasswordHash IS NOT NULL AND CHAR_LENGTH(TRIM(WebsitePasswordHash)) > 0;";

                using (MySqlCommand cmd = new MySqlCommand(query, MelronorConnection))
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // NULL and non-positive ids are skipped.
                        int id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);

                        if (id > 0)
                        {
                            ids.Add(id);
                        }
                    }

                    return ids;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list website sign-ins.", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Turns off website sign-in for a person while leaving any app account intact.
        /// Returns whether the person still exists.
        /// </summary>
        public bool DisableWebsiteSignIn(int personId)
        {
            if (personId <= 0)
            {
                return false;
            }

            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                // Turns off website_sign_in on the person's account. A website-only account
                // (app_access 0) is also deactivated, while an app account keeps its is_active.
                const string usersQuery = @"
                    UPDATE users
                    SET website_sign_in = 0,
                        is_active = IF(app_access = 0, 0, is_active)
                    WHERE person_id = @id;";

                using (MySqlCommand cmd = new MySqlCommand(usersQuery, MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", personId);
                    cmd.ExecuteNonQuery();
                }

                // The legacy hash is cleared as well; otherwise PersonHasWebsiteSignIn would still
                // report a sign-in through it.
                ClearLegacyWebsiteHash(personId);

                // The return value is whether the person row exists, read after the updates. It
                // says nothing about whether an account was changed.
                using (MySqlCommand read = new MySqlCommand(
                    "SELECT PersonId FROM people WHERE PersonId = @id LIMIT 1;",
                    MelronorConnection))
                {
                    read.Parameters.AddWithValue("@id", personId);
                    object value = read.ExecuteScalar();
                    return value != null && value != DBNull.Value;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not turn off website sign-in.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Signs in at the My Info kiosk: checks the password, then the second step.
        /// </summary>
        public WebsiteKioskSignIn SignInForKiosk(string login, string password, string code)
        {
            // The password step connects and disconnects on its own through WithAccount. The
            // second-step state is then read through SecondSignInDatabase before this method opens
            // its own connection.
            WebsiteKioskSignIn account = CheckPasswordForKiosk(login, password);

            if (!account.Ok)
            {
                return account;
            }

            SecondSignInDatabase store = new SecondSignInDatabase();
            Security.SecondSignInState second = store.Load(account.UserId);

            // A null state means the second-step data could not be read; KeyMissing means its
            // secret is absent. Both refuse without counting a failure.
            if (second == null)
            {
                return Fail(Strings.Get("Login_SecondStepUnavailable"));
            }

            if (second.KeyMissing)
            {
                return Fail(Strings.Get("Login_SecondStepSecretMissing"));
            }

            // The grace length comes from the sign-in security settings. Evaluate receives the
            // state and the code together with both local and UTC time.
            int graceDays = SignInSecurityDatabase.Load().GraceDays;

            Security.KioskSecondSignInResult verdict = Security.KioskSecondSignIn.Evaluate(
                second,
                code,
                DateTime.Now,
                DateTime.UtcNow,
                graceDays);

            // No second step set up yet: start the grace period if it has not begun.
            if (verdict.MustSetUp)
            {
                if (second.Required && !second.TotpConfirmed)
                {
                    if (!second.GraceStarted.HasValue)
                    {
                        // StartGrace uses a separate SecondSignInDatabase instance and runs before
                        // this method connects. The kiosk refuses either way until the second step
                        // is set up.
                        new SecondSignInDatabase().StartGrace(account.UserId);
                    }
                }

                return Fail(Strings.Get("Login_KioskMustSetUp"));
            }

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return Fail(Strings.Get("Login_SecondStepUnavailable"));
            }

            try
            {
                // A refused code counts against the same failed_login_attempts as wrong passwords.
                // MatchPassword does not reset the counters after a correct password, so wrong
                // passwords and wrong codes add up toward one lockout.
                if (!verdict.Allowed)
                {
                    // An empty code is not counted as a wrong guess.
                    if (!Security.LoginLockout.CountsAsFailedCode(code))
                    {
                        return Fail(Strings.Get("Login_CodeRequired"));
                    }

                    (int attempts, DateTime? lockout) = LockState(account.UserId);
                    // The counters are read again on this connection rather than carried over from
                    // the password step, which ran on an earlier connection.
                    SignInSecuritySettings policy = SignInSecurityDatabase.Load();

                    Security.LoginLockout.Failure failure = Security.LoginLockout.RecordFailure(
                        attempts, lockout, DateTime.UtcNow, policy.WrongTries, policy.LockMinutes);

                    WriteFailure(MelronorConnection, account.UserId, failure);

                    // The lockout message replaces the wrong-code text only on the try that locks
                    // the account.
                    return Fail(failure.Locked && failure.LockoutUntilUtc.HasValue
                        ? Security.LoginLockout.Message(failure.LockoutUntilUtc.Value)
                        : Strings.Get("Login_CodeWrong"));
                }

                // Let through without a confirmed second step: remember when the grace period began.
                if (second.Required && !second.TotpConfirmed)
                {
                    if (!second.GraceStarted.HasValue)
                    {
                        // When the row already exists, IFNULL keeps any start time it holds, so a
                        // second sign-in does not restart the grace period.
                        using (MySqlCommand grace = new MySqlCommand(@"
                        INSERT INTO user_second_step (user_id, grace_started_at)
                        VALUES (@id, NOW())
                        ON DUPLICATE KEY UPDATE grace_started_at = IFNULL(grace_started_at, NOW());",
                            MelronorConnection))
                        {
                            grace.Parameters.AddWithValue("@id", account.UserId);
                            grace.ExecuteNonQuery();
                        }
                    }
                }

                // A recovery code works once.
                if (verdict.Used == Security.SecondSignInCodeKind.Recovery)
                {
                    // The typed code goes through RecoveryCodes.Hash and is matched against
                    // code_hash, and an empty result skips the update. used_at IS NULL leaves a
                    // code that is already marked used unchanged.
                    string hash = Security.RecoveryCodes.Hash(code);

                    if (hash.Length > 0)
                    {
                        using (MySqlCommand burn = new MySqlCommand(@"
                        UPDATE user_recovery_codes
                        SET used_at = UTC_TIMESTAMP()
                        WHERE user_id = @id AND code_hash = @hash AND used_at IS NULL;",
                            MelronorConnection))
                        {
                            burn.Parameters.AddWithValue("@id", account.UserId);
                            burn.Parameters.AddWithValue("@hash", hash);
                            burn.ExecuteNonQuery();
                        }
                    }
                }
                else if (verdict.Used == Security.SecondSignInCodeKind.Text)
                {
                    // All text codes for this user are cleared once one has been used.
                    using (MySqlCommand clear = new MySqlCommand(@"
                        DELETE FROM user_sign_in_codes WHERE user_id = @id AND method = 'text';",
                        MelronorConnection))
                    {
                        // Deletes every text code of this user, not only the one typed, so no
                        // other text code for the user is left to match later.
                        clear.Parameters.AddWithValue("@id", account.UserId);
                        clear.ExecuteNonQuery();
                    }
                }

                // Past the second step, so the failure count clears here.
                using (MySqlCommand cmd = new MySqlCommand(@"
                    UPDATE users
                    SET failed_login_attempts = 0, lockout_until = NULL, lockout_reason = NULL, last_login_date = CURRENT_TIMESTAMP
                    WHERE user_id = @id", MelronorConnection))
                {
                    // last_login_date uses the server's CURRENT_TIMESTAMP, like the NOW() in
                    // FinishSuccessfulLogin. last_login_ip is not written for kiosk sign-ins.
                    cmd.Parameters.AddWithValue("@id", account.UserId);
                    cmd.ExecuteNonQuery();
                }

                // The account from the password step is returned unchanged, still marked Ok.
                return account;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("My Info second step failed", ex);
                return Fail(Strings.Get("Login_SecondStepUnavailable"));
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Checks the password alone. The identity delegate makes WithAccount return
        /// MatchPassword's result unchanged.
        /// </summary>
        public WebsiteKioskSignIn CheckPasswordForKiosk(string login, string password)
        {
            return WithAccount(login, password, account => account);
        }

        /// <summary>
        /// Wraps MatchPassword with the empty-input check, table setup and connection, and hands a
        /// successful account to finish while the connection is still open. Any exception becomes a
        /// generic failure after logging.
        /// </summary>
        private WebsiteKioskSignIn WithAccount(
            string login,
            string password,
            Func<WebsiteKioskSignIn, WebsiteKioskSignIn> finish)
        {
            string name = (login ?? string.Empty).Trim();

            if (name.Length == 0 || string.IsNullOrEmpty(password))
            {
                return Fail("Type the user name and password.");
            }

            CreateUsersTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return Fail("LorleVel could not reach the church database.");
            }

            try
            {
                WebsiteKioskSignIn account = MatchPassword(name, password);

                if (!account.Ok)
                {
                    return account;
                }

                return finish(account);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("My Info sign-in failed", ex);
                return Fail("LorleVel could not check that sign-in.");
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Runs on the connection WithAccount opened. A login matches a user name exactly, or a
        /// person's email ignoring case and surrounding spaces, so an email held by two accounts'
        /// people is ambiguous.
        /// </summary>
        private WebsiteKioskSignIn MatchPassword(string name, string password)
        {
            // A login that matches more than one account is refused.
            int attempts = CountLogins(name);

            // Zero matches fall through to the query below, which finds no row and gives the same
            // wrong-name-or-password message.
            if (attempts > 1)
            {
                return Fail("That email matches more than one person. Use the user name.");
            }

            // The LEFT JOINs keep accounts without a role or a person row. For those, role_name is
            // NULL and IFNULL turns is_admin into 0.
            using (MySqlCommand cmd = new MySqlCommand(@"
                SELECT u.user_id, u.person_id, u.username, u.password_salted_hash, u.is_active,
                       u.failed_login_attempts, u.lockout_until, u.role_id, u.website_sign_in,
                       u.must_change_password, u.sign_in_password_expires_at,
                       r.name AS role_name, IFNULL(r.is_admin, 0) AS is_admin
                FROM users u
                LEFT JOIN roles r ON r.role_id = u.role_id
                LEFT JOIN people p ON p.PersonId = u.person_id
                WHERE u.username = @login
                   OR (p.Email IS NOT NULL AND TRIM(p.Email) <> '' AND LOWER(TRIM(p.Email)) = LOWER(@login))
                LIMIT 1", MelronorConnection))
            {
                cmd.Parameters.AddWithValue("@login", name);

                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return Fail("That user name or password is not right.");
                    }

                    int userId = reader.GetInt32("user_id");
                    int personId = reader.IsDBNull(reader.GetOrdinal("person_id"))
                        ? 0
                        : reader.GetInt32("person_id");
                    string storedHash = reader.IsDBNull(reader.GetOrdinal("password_salted_hash"))
                        ? string.Empty
                        : reader.GetString("password_salted_hash");
                    bool active = reader.IsDBNull(reader.GetOrdinal("is_active")) || reader.GetBoolean("is_active");
                    int wrongHere = reader.IsDBNull(reader.GetOrdinal("failed_login_attempts"))
                        ? 0
                        : reader.GetInt32("failed_login_attempts");
                    DateTime? lockedHere = reader.IsDBNull(reader.GetOrdinal("lockout_until"))
                        ? null
                        : Security.LoginLockout.FromDatabase(reader.GetDateTime("lockout_until"));
                    bool websiteSignIn = ReadOptionalBool(reader, "website_sign_in", true);
                    bool mustChange = ReadMustChangePassword(reader);
                    DateTime? passwordExpiresAt = ReadSignInPasswordExpiry(reader);
                    string roleName = reader.IsDBNull(reader.GetOrdinal("role_name"))
                        ? string.Empty
                        : reader.GetString("role_name");
                    bool isAdmin = false;

                    if (!reader.IsDBNull(reader.GetOrdinal("is_admin")))
                    {
                        object flag = reader.GetValue(reader.GetOrdinal("is_admin"));
                        // is_admin may arrive as a boolean or as a number depending on the column
                        // type, so both are handled; any non-zero number means true.
                        isAdmin = flag is bool b ? b : Convert.ToInt32(flag) != 0;
                    }

                    // The reader is closed before WriteFailure runs another command on the same
                    // connection. A MySQL connection accepts a new command only when no reader is
                    // open on it.
                    reader.Close();

                    // The checks run in this order: inactive, website sign-in off, running
                    // lockout, wrong password, expired temporary password. Only the wrong-password
                    // step writes to the database.
                    if (!active)
                    {
                        return Fail("This account is turned off. Ask the church office.");
                    }

                    if (!websiteSignIn)
                    {
                        return Fail("This account cannot sign in on the website.");
                    }

                    DateTime utcNow = DateTime.UtcNow;

                    if (Security.LoginLockout.IsActive(lockedHere, utcNow))
                    {
                        return Fail(Security.LoginLockout.Message(lockedHere.Value));
                    }

                    if (!VerifyPassword(password, storedHash))
                    {
                        SignInSecuritySettings policy = SignInSecurityDatabase.Load();
                        Security.LoginLockout.Failure failure = Security.LoginLockout.RecordFailure(
                            wrongHere, lockedHere, utcNow, policy.WrongTries, policy.LockMinutes);

                        WriteFailure(MelronorConnection, userId, failure);

                        // A wrong password gets the same text as an unknown name, unless this try
                        // locked the account.
                        return Fail(failure.Locked && failure.LockoutUntilUtc.HasValue
                            ? Security.LoginLockout.Message(failure.LockoutUntilUtc.Value)
                            : "That user name or password is not right.");
                    }

                    // A temporary password past its expiry is refused, as in ValidateLogin.
                    if (SignInPassword.IsExpired(mustChange, passwordExpiresAt, DateTime.Now))
                    {
                        return Fail(Strings.SignInMail_Expired);
                    }

                    // A success carries the ids, the role name and the admin flag. The failure
                    // counters are left for SignInForKiosk to reset after the second step.
                    return new WebsiteKioskSignIn
                    {
                        Ok = true,
                        UserId = userId,
                        PersonId = personId,
                        RoleName = roleName,
                        IsAdmin = isAdmin
                    };
                }
            }
        }

        /// <summary>
        /// Reads the failed-attempt count and lockout time for a user on the open connection.
        /// </summary>
        private (int Attempts, DateTime? Locked) LockState(int userId)
        {
            // Returns (0, null) for a missing user, so RecordFailure then starts as it would for a
            // clean account.
            using (MySqlCommand cmd = new MySqlCommand(
                "SELECT failed_login_attempts, lockout_until FROM users WHERE user_id = @id LIMIT 1;",
                MelronorConnection))
            {
                cmd.Parameters.AddWithValue("@id", userId);

                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return (0, null);
                    }

                    int attempts = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                    DateTime? locked = reader.IsDBNull(1)
                        ? (DateTime?)null
                        : Security.LoginLockout.FromDatabase(reader.GetDateTime(1));

                    return (attempts, locked);
                }
            }
        }

        private int CountLogins(string login)
        {
            // Same WHERE clause as MatchPassword's query but without its LIMIT, so the count shows
            // whether that LIMIT 1 would hide a second match.
            using (MySqlCommand cmd = new MySqlCommand(@"
                SELECT COUNT(*)
                FROM users u
                LEFT JOIN people p ON p.PersonId = u.person_id
                WHERE u.username = @login
                   OR (p.Email IS NOT NULL AND TRIM(p.Email) <> '' AND LOWER(TRIM(p.Email)) = LOWER(@login))", MelronorConnection))
            {
                cmd.Parameters.AddWithValue("@login", login);

                object result = cmd.ExecuteScalar();

                // COUNT(*) always yields a row; Convert.ToInt32 narrows the driver's 64-bit
                // result.
                return result == null ? 0 : Convert.ToInt32(result);
            }
        }

        /// <summary>
        /// Every kiosk refusal is built here, with Ok false and the text in Message.
        /// </summary>
        private static WebsiteKioskSignIn Fail(string message)
        {
            return new WebsiteKioskSignIn { Ok = false, Message = message };
        }

        // ============================================================
        // 8) User Model
        // ============================================================
        public struct User
        {
            /// <summary>
            /// The parameterless constructor runs for new User { ... } and gives GrokAccount,
            /// AppAccess and WebsiteSignIn the same values as the column defaults and the
            /// ReadOptionalBool fallbacks. default(User) skips it and leaves them null and false.
            /// </summary>
            public User()
            {
                GrokAccount = string.Empty;
                AppAccess = true;
                WebsiteSignIn = true;
            }

            public int UserId { get; set; }
            public int PersonId { get; set; }
            public string Username { get; set; }
            public string PasswordSaltedHash { get; set; }
            public bool IsActive { get; set; }
            public bool IsDeveloper { get; set; }
            public string GrokAccount { get; set; }
            public bool MustChangePassword { get; set; }
            public DateTime? SignInPasswordExpiresAt { get; set; }
            public bool AppAccess { get; set; }
            public bool WebsiteSignIn { get; set; }
            public int? RoleId { get; set; }
            /// <summary>
            /// The reset-token, email and phone verification fields, LastLoginIp and LockoutReason
            /// are not filled by any reader in this class.
            /// </summary>
            public string PasswordResetToken { get; set; }
            public DateTime? PasswordResetTokenExpiry { get; set; }
            public string EmailVerificationToken { get; set; }
            public DateTime? EmailVerificationTokenExpiry { get; set; }
            public bool EmailVerified { get; set; }
            public bool PhoneVerified { get; set; }
            public DateTime? LastLoginDate { get; set; }
            public string LastLoginIp { get; set; }
            public int FailedLoginAttempts { get; set; }

            /// <summary>
            /// When this sign-in becomes usable again, for a sign-in someone has locked themselves
            /// out of with wrong passwords. Null is an ordinary account.
            /// </summary>
            public DateTime? LockoutUntil { get; set; }
            public string LockoutReason { get; set; }

            /// <summary>
            /// Filled only by GetAllUsers and GetUserById. ValidateLogin leaves CreatedAt at its
            /// default value.
            /// </summary>
            public DateTime CreatedAt { get; set; }
            public DateTime? UpdatedAt { get; set; }
        }

        /// <summary>
        /// Public name fields of a sign-in with a system administrator role. Holds no password
        /// or email.
        /// </summary>
        public readonly struct SystemAdministratorName
        {
            public string FirstName { get; }
            public string LastName { get; }
            public string PreferredName { get; }
            public string UserName { get; }

            /// <summary>
            /// Null arguments become empty strings, so each name property is non-null for display.
            /// </summary>
            public SystemAdministratorName(string firstName, string lastName, string preferredName, string userName)
            {
                FirstName = firstName ?? string.Empty;
                LastName = lastName ?? string.Empty;
                PreferredName = preferredName ?? string.Empty;
                UserName = userName ?? string.Empty;
            }
        }
    }
}
