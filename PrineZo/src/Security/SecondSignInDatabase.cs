/*
 * Stores and reads each person's second sign-in step in two MySQL tables: one row of state per
 * user and any number of hashed recovery codes. Every public method opens the shared connection
 * itself and closes it in a finally block. Most first call EnsureTables, which opens and closes
 * that same connection, so the methods run one after another and never nested; TrySendText, for
 * example, calls Load and then Execute in turn. The authenticator secret is sealed with a key
 * derived by ChurchKey from the church's second-step secret, and SaveEnrollment creates that
 * secret when there is none. Most single-column writes go through Execute, which binds @user and
 * upserts or updates the row keyed by user_id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using MySqlConnector;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// Each person's second sign-in step: the authenticator secret (sealed with the church's
    /// second-step secret, see <see cref="SecondSignInKey"/>), the recovery codes (hashed), the
    /// one-time text and e-mail codes (hashed, with their expiry), the remembered PC, the grace
    /// period and its reminders. Whether the step is required comes from the person's role
    /// (the SecondSignIn permission).
    /// </summary>
    public class SecondSignInDatabase : PrineZoDatabase
    {
        /// <summary>
        /// user_id is the primary key, so the INSERT ... ON DUPLICATE KEY UPDATE statements below
        /// keep at most one state row per person.
        /// </summary>
        private const string StateTable = "user_second_step";
        /// <summary>
        /// Holds many rows per person, one per recovery code hash; a code is used up by deleting
        /// its rows.
        /// </summary>
        private const string RecoveryTable = "second_sign_in_recovery";

        /// <summary>The church second-step secret made by the last <see cref="SaveEnrollment"/>, to be shown once; else empty.</summary>
        public string CreatedChurchSecret { get; private set; } = string.Empty;

        /// <summary>The last <see cref="SaveEnrollment"/> failed because the church's second-step secret could not be read or kept.</summary>
        public bool SecretMissing { get; private set; }

        /// <summary>Texting works once the Twilio account, token and sending number are set.</summary>
        public static bool TwilioReady => VisitorFollowUpPlan.TwilioReady();

        /// <summary>
        /// When the connection cannot be opened this returns quietly, and callers learn of the
        /// trouble only when their own connect fails.
        /// </summary>
        public void EnsureTables()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }
            try
            {
                // The 64-character hash columns fit the lowercase hex form of a SHA-256 digest: 32
                // bytes make 64 hex characters, as TokenHash produces.
                TryEnsureTable(new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS user_second_step (
                        user_id INT NOT NULL PRIMARY KEY,
                        totp_secret TEXT NULL,
                        totp_confirmed TINYINT(1) NOT NULL DEFAULT 0,
                        sms_enabled TINYINT(1) NOT NULL DEFAULT 0,
                        email_enabled TINYINT(1) NOT NULL DEFAULT 0,
                        grace_started_at DATETIME NULL,
                        day7_sent TINYINT(1) NOT NULL DEFAULT 0,
                        day12_sent TINYINT(1) NOT NULL DEFAULT 0,
                        text_hash VARCHAR(64) NOT NULL DEFAULT '',
                        text_expires_utc DATETIME NULL,
                        email_hash VARCHAR(64) NOT NULL DEFAULT '',
                        email_expires_utc DATETIME NULL,
                        trusted_hash VARCHAR(64) NOT NULL DEFAULT '',
                        trusted_until_utc DATETIME NULL
                    )", MelronorConnection));
                TryEnsureTable(new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS second_sign_in_recovery (
                        id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                        user_id INT NOT NULL,
                        code_hash VARCHAR(64) NOT NULL,
                        KEY idx_second_sign_in_recovery_user (user_id)
                    )", MelronorConnection));
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Everything stored about the person's second step. A person with no row yet gets the
        /// role's requirement and nothing set up. Null when the database cannot be read.
        /// </summary>
        public SecondSignInState Load(int userId)
        {
            // The tables are ensured before this method connects, because EnsureTables opens and
            // closes the same connection.
            EnsureTables();
            // A userId of zero or below is treated as no user and gives null, the same answer as
            // an unreadable database.
            if (userId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return null;
            }
            try
            {
                string roleName = string.Empty;
                bool isAdmin = false;
                bool required = false;
                string email = string.Empty;
                string phone = string.Empty;
                // The LEFT JOINs still give one row for a user with no role, no permission row or
                // no linked person, and IFNULL fills the gaps. Required is the role's can_update
                // flag for the second-step permission key, so a role with no such row is not
                // required.
                using (var person = new MySqlCommand(@"
                    SELECT IFNULL(r.name, '') AS role_name, IFNULL(r.is_admin, 0) AS is_admin,
                           IFNULL(sp.can_update, 0) AS required, IFNULL(p.Email, '') AS email, IFNULL(p.CellPhone, '') AS phone
                    FROM users u
                    LEFT JOIN roles r ON r.role_id = u.role_id
                    LEFT JOIN role_module_permissions sp ON sp.role_id = u.role_id AND sp.module_key = @key
                    LEFT JOIN people p ON p.PersonId = u.person_id
                    WHERE u.user_id = @user LIMIT 1;", MelronorConnection))
                {
                    person.Parameters.AddWithValue("@key", SecondSignInPolicy.PermissionKey);
                    person.Parameters.AddWithValue("@user", userId);
                    using (MySqlDataReader reader = person.ExecuteReader())
                    {
                        // No users row for this id gives null, just as a read failure does.
                        if (!reader.Read())
                        {
                            return null;
                        }
                        roleName = reader.GetString("role_name");
                        isAdmin = Convert.ToBoolean(reader["is_admin"], CultureInfo.InvariantCulture);
                        required = Convert.ToBoolean(reader["required"], CultureInfo.InvariantCulture);
                        email = reader.GetString("email");
                        phone = reader.GetString("phone");
                    }
                }

                // Recovery hashes are read before the state row, so they come back even for a
                // person with no state row.
                var recovery = new List<string>();
                using (var codes = new MySqlCommand("SELECT code_hash FROM second_sign_in_recovery WHERE user_id = @user;", MelronorConnection))
                {
                    codes.Parameters.AddWithValue("@user", userId);
                    using (MySqlDataReader reader = codes.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            recovery.Add(reader.GetString(0));
                        }
                    }
                }

                // The columns are then read by name through the Text, Flag and Date helpers, which
                // turn NULL into empty, false or null.
                using (var row = new MySqlCommand("SELECT * FROM user_second_step WHERE user_id = @user LIMIT 1;", MelronorConnection))
                {
                    row.Parameters.AddWithValue("@user", userId);
                    using (MySqlDataReader reader = row.ExecuteReader())
                    {
                        // With no state row the person has nothing set up: no secret, nothing
                        // confirmed, no grace start, no pending codes.
                        if (!reader.Read())
                        {
                            return new SecondSignInState
                            {
                                UserId = userId, RoleName = roleName, IsAdmin = isAdmin, Required = required,
                                Email = email, Phone = phone, RecoveryHashes = recovery,
                            };
                        }

                        // The secret is stored sealed, and an empty column means no authenticator
                        // was saved.
                        string sealedSecret = Text(reader, "totp_secret");
                        string secret = string.Empty;
                        bool keyMissing = false;
                        if (sealedSecret.Length > 0)
                        {
                            byte[] key = ChurchKey();
                            // An empty result counts as a missing key, whether there was no church
                            // key or Open returned nothing, for example after the church's
                            // second-step secret is gone.
                            secret = key.Length == 0 ? string.Empty : SecondSignInCipher.Open(sealedSecret, key);
                            keyMissing = secret.Length == 0;
                        }
                        // A confirmed authenticator is reported as unconfirmed when its secret
                        // cannot be opened, and KeyMissing tells the caller why.
                        return new SecondSignInState
                        {
                            UserId = userId,
                            RoleName = roleName,
                            IsAdmin = isAdmin,
                            Required = required,
                            TotpConfirmed = Flag(reader, "totp_confirmed") && !keyMissing,
                            Secret = secret,
                            SmsEnabled = Flag(reader, "sms_enabled"),
                            EmailEnabled = Flag(reader, "email_enabled"),
                            GraceStarted = Date(reader, "grace_started_at"),
                            Day7Sent = Flag(reader, "day7_sent"),
                            Day12Sent = Flag(reader, "day12_sent"),
                            Email = email,
                            Phone = phone,
                            TextHash = Text(reader, "text_hash"),
                            TextExpiresUtc = Date(reader, "text_expires_utc"),
                            EmailHash = Text(reader, "email_hash"),
                            EmailExpiresUtc = Date(reader, "email_expires_utc"),
                            RecoveryHashes = recovery,
                            KeyMissing = keyMissing,
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any database error gives null, just like an unknown user.
                SimpleFileLogger.LogError("The second sign-in step could not be read.", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Keeps a confirmed authenticator secret and new recovery codes. The secret is sealed
        /// with the church's second-step secret, which is made (and shown once through
        /// <see cref="CreatedChurchSecret"/>) when the church has none yet.
        /// </summary>
        public bool SaveEnrollment(int userId, string secret, IReadOnlyList<string> recoveryCodes, bool smsEnabled, bool emailEnabled)
        {
            // The outputs are cleared first so that values from an earlier call do not carry over
            // to this one.
            CreatedChurchSecret = string.Empty;
            SecretMissing = false;
            byte[] key = ChurchKey();
            // With no church secret yet, a new one is made and stored, and the key is derived from
            // it. If it cannot be stored, nothing is written and SecretMissing is set.
            if (key.Length == 0)
            {
                string created = SecondSignInKey.CreateSecret();
                if (!ChurchSecretStore.TrySaveActive(ChurchSecretStore.SecondStepSecret, created))
                {
                    SecretMissing = true;
                    return false;
                }
                // This is set only on this path, so callers show the secret only when it was just
                // created.
                CreatedChurchSecret = created;
                key = SecondSignInKey.Derive(created);
            }
            // A derived key can still come back empty, and then nothing is saved.
            if (key.Length == 0)
            {
                SecretMissing = true;
                return false;
            }

            // The church secret is already stored at this point, so it stays even when the
            // database write below fails.
            EnsureTables();
            if (userId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            MySqlTransaction transaction = null;
            try
            {
                // A single transaction holds the upsert and the full replacement of recovery
                // codes, so they commit together or not at all.
                transaction = MelronorConnection.BeginTransaction();
                // On an existing row only the secret, the confirmation and the two channel flags
                // change. The grace, reminder, one-time code and remembered-PC columns stay as
                // they were.
                using (var save = new MySqlCommand(@"
                    INSERT INTO user_second_step (user_id, totp_secret, totp_confirmed, sms_enabled, email_enabled)
                    VALUES (@user, @secret, 1, @sms, @mail)
                    ON DUPLICATE KEY UPDATE totp_secret = @secret, totp_confirmed = 1, sms_enabled = @sms, email_enabled = @mail;",
                    MelronorConnection, transaction))
                {
                    save.Parameters.AddWithValue("@user", userId);
                    save.Parameters.AddWithValue("@secret", SecondSignInCipher.Seal(secret ?? string.Empty, key));
                    save.Parameters.AddWithValue("@sms", smsEnabled);
                    save.Parameters.AddWithValue("@mail", emailEnabled);
                    save.ExecuteNonQuery();
                }
                // Old recovery codes are deleted so that only the new set works.
                using (var clear = new MySqlCommand("DELETE FROM second_sign_in_recovery WHERE user_id = @user;", MelronorConnection, transaction))
                {
                    clear.Parameters.AddWithValue("@user", userId);
                    clear.ExecuteNonQuery();
                }
                foreach (string code in recoveryCodes ?? Array.Empty<string>())
                {
                    string hash = RecoveryCodes.Hash(code);
                    // A code whose hash is empty is skipped, and a null list saves no codes at
                    // all, which leaves the person with none.
                    if (hash.Length == 0)
                    {
                        continue;
                    }
                    using (var add = new MySqlCommand("INSERT INTO second_sign_in_recovery (user_id, code_hash) VALUES (@user, @hash);", MelronorConnection, transaction))
                    {
                        add.Parameters.AddWithValue("@user", userId);
                        add.Parameters.AddWithValue("@hash", hash);
                        add.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // A failed rollback is ignored so that the original error is the one logged.
                try { transaction?.Rollback(); } catch (Exception) { }
                SimpleFileLogger.LogError("The second sign-in step could not be saved.", ex);
                return false;
            }
            finally
            {
                transaction?.Dispose();
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>The grace period for setting up the step starts now, once.</summary>
        public void StartGrace(int userId)
        {
            // IFNULL keeps the first start time, so repeated calls never restart the grace period.
            Execute(@"INSERT INTO user_second_step (user_id, grace_started_at) VALUES (@user, @now)
                      ON DUPLICATE KEY UPDATE grace_started_at = IFNULL(grace_started_at, @now);",
                userId, command => command.Parameters.AddWithValue("@now", DateTime.Now));
        }

        /// <summary>A recovery code works once.</summary>
        public void ConsumeRecovery(int userId, string code)
        {
            // An empty hash deletes nothing. Otherwise every row with this hash for the person is
            // removed.
            string hash = RecoveryCodes.Hash(code);
            if (hash.Length == 0)
            {
                return;
            }
            Execute("DELETE FROM second_sign_in_recovery WHERE user_id = @user AND code_hash = @hash;",
                userId, command => command.Parameters.AddWithValue("@hash", hash));
        }

        /// <summary>A text ("text") or e-mail ("email") code works once.</summary>
        public void ConsumeOneTime(int userId, string kind)
        {
            // Only the exact text "email" (ordinal, case-sensitive) clears the e-mail code; any
            // other kind, "Email" included, clears the text code.
            string sql = string.Equals(kind, "email", StringComparison.Ordinal)
                ? "UPDATE user_second_step SET email_hash = '', email_expires_utc = NULL WHERE user_id = @user;"
                : "UPDATE user_second_step SET text_hash = '', text_expires_utc = NULL WHERE user_id = @user;";
            Execute(sql, userId, null);
        }

        /// <summary>
        /// Texts a one-time code to the person's cell phone and keeps its hash for
        /// <see cref="SecondSignInPolicy.CodeMinutes"/> minutes. <paramref name="message"/> says what happened.
        /// </summary>
        public bool TrySendText(int userId, out string message)
        {
            // Load also confirms that the user exists; null means unknown or unreadable.
            SecondSignInState state = Load(userId);
            if (state == null)
            {
                message = Strings.Get("Login_SecondStepUnavailable");
                return false;
            }
            // Texting needs a configured account and a cell phone on the person's record.
            if (!TwilioReady || string.IsNullOrWhiteSpace(state.Phone))
            {
                message = "A code cannot be texted to this account. Use the authenticator app or a recovery code.";
                return false;
            }
            // The new code's hash replaces any earlier text code. It is stored before the text
            // goes out, so it stays valid until expiry even when the send fails.
            string code = OneTimeSignInCode.Create();
            // The expiry is CodeMinutes after now, in UTC, to match the text_expires_utc column.
            DateTime expires = DateTime.UtcNow.AddMinutes(SecondSignInPolicy.CodeMinutes);
            if (!Execute(@"INSERT INTO user_second_step (user_id, text_hash, text_expires_utc) VALUES (@user, @hash, @expires)
                           ON DUPLICATE KEY UPDATE text_hash = @hash, text_expires_utc = @expires;",
                    userId, command =>
                    {
                        command.Parameters.AddWithValue("@hash", OneTimeSignInCode.Hash(code));
                        command.Parameters.AddWithValue("@expires", expires);
                    }))
            {
                message = Strings.Get("Login_SecondStepUnavailable");
                return false;
            }
            // The return value is whatever Send reports in Sent.
            TwilioTextSend.Result sent = TwilioTextSend.Send(state.Phone, "Your LorleVel sign-in code is " + code + ".", 0, "A sign-in code text was not sent.");
            message = sent.Sent
                ? "A sign-in code was texted to the cell phone on this account."
                : "The sign-in code could not be texted.";
            return sent.Sent;
        }

        /// <summary>This PC's sealed token matches the one remembered for the person, and the 30 days have not run out.</summary>
        public bool TrustedDeviceMatches(int userId, string token)
        {
            // This method does not ensure the tables; a missing row simply gives false.
            if (userId <= 0 || string.IsNullOrWhiteSpace(token) || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                using (var read = new MySqlCommand("SELECT trusted_hash, trusted_until_utc FROM user_second_step WHERE user_id = @user LIMIT 1;", MelronorConnection))
                {
                    read.Parameters.AddWithValue("@user", userId);
                    using (MySqlDataReader reader = read.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            return false;
                        }
                        string stored = Text(reader, "trusted_hash");
                        DateTime? until = Date(reader, "trusted_until_utc");
                        // An empty stored hash (a forgotten PC), a missing expiry or an expiry
                        // already passed gives false before any comparison.
                        if (stored.Length == 0 || !until.HasValue || DateTime.UtcNow > until.Value)
                        {
                            return false;
                        }
                        // Both sides are 64-character hex digests, compared in fixed time over
                        // their UTF-8 bytes.
                        return CryptographicOperations.FixedTimeEquals(
                            Encoding.UTF8.GetBytes(stored), Encoding.UTF8.GetBytes(TokenHash(token)));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The remembered PC could not be checked.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Remembers this PC for the person for <see cref="SecondSignInPolicy.TrustedDeviceDays"/> days.</summary>
        public void RememberThisPc(int userId)
        {
            // 32 random bytes make a 44-character Base64 token. The local file keeps the token,
            // and the database keeps only its hash.
            string token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            // When the file cannot be written, the database is left unchanged, so no hash is
            // stored without a token on this PC.
            if (!TrustedDeviceFile.TrySave(userId, token))
            {
                return;
            }
            Execute(@"INSERT INTO user_second_step (user_id, trusted_hash, trusted_until_utc) VALUES (@user, @hash, @until)
                      ON DUPLICATE KEY UPDATE trusted_hash = @hash, trusted_until_utc = @until;",
                userId, command =>
                {
                    command.Parameters.AddWithValue("@hash", TokenHash(token));
                    command.Parameters.AddWithValue("@until", DateTime.UtcNow.AddDays(SecondSignInPolicy.TrustedDeviceDays));
                });
        }

        public void ForgetThisPc(int userId)
        {
            // The local token is cleared first, and then the stored hash and its expiry are
            // blanked for the person.
            TrustedDeviceFile.Clear();
            Execute("UPDATE user_second_step SET trusted_hash = '', trusted_until_utc = NULL WHERE user_id = @user;", userId, null);
        }

        /// <summary>A manager turns off another person's second step (Manage Users): the step and its
        /// recovery codes are removed, so the person starts again as one with nothing set up.</summary>
        public bool Clear(int userId)
        {
            // The && stops at the first failure: recovery codes go first, and if deleting them
            // fails the state row is kept.
            return Execute("DELETE FROM second_sign_in_recovery WHERE user_id = @user;", userId, null)
                && Execute("DELETE FROM user_second_step WHERE user_id = @user;", userId, null);
        }

        /// <summary>Active users who may manage users: an admin role, or a role with UserManagement on.</summary>
        public int CountUserManagementPeople()
        {
            // A connection failure and a query error both give 0, the same as having nobody.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }
            try
            {
                // DISTINCT counts a person once even when both the admin role and the permission
                // match. The permission join only matches can_update rows, so a non-null role_id
                // means the permission is on.
                using (var count = new MySqlCommand(@"
                    SELECT COUNT(DISTINCT u.user_id)
                    FROM users u
                    LEFT JOIN roles ur ON ur.role_id = u.role_id
                    LEFT JOIN role_module_permissions up
                        ON up.role_id = u.role_id AND up.module_key = 'UserManagement' AND up.can_update = TRUE
                    WHERE u.is_active = TRUE AND (ur.is_admin = TRUE OR up.role_id IS NOT NULL);", MelronorConnection))
                {
                    object result = count.ExecuteScalar();
                    return result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The people who can manage users could not be counted.", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>The day-7 and day-12 reminders due now for people still in their grace period.</summary>
        public List<SecondSignInReminder> DueReminders(DateTime now)
        {
            // On any failure the list stays empty or holds only the reminders read before the
            // error.
            var due = new List<SecondSignInReminder>();
            EnsureTables();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return due;
            }
            try
            {
                // The grace length comes from the sign-in security settings and goes to
                // DueReminderDay together with the start time and both sent flags.
                int graceDays = SignInSecurityDatabase.Load().GraceDays;
                // Only active people whose grace has started and whose authenticator is still
                // unconfirmed are considered.
                using (var read = new MySqlCommand(@"
                    SELECT s.user_id, s.grace_started_at, s.day7_sent, s.day12_sent, IFNULL(p.Email, '') AS email
                    FROM user_second_step s
                    JOIN users u ON u.user_id = s.user_id
                    LEFT JOIN people p ON p.PersonId = u.person_id
                    WHERE s.grace_started_at IS NOT NULL AND s.totp_confirmed = 0 AND u.is_active = TRUE;", MelronorConnection))
                using (MySqlDataReader reader = read.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A day above zero means a reminder is due now; zero means none.
                        int day = SecondSignInPolicy.DueReminderDay(reader.GetDateTime("grace_started_at"), now,
                            Flag(reader, "day7_sent"), Flag(reader, "day12_sent"), graceDays);
                        if (day > 0)
                        {
                            due.Add(new SecondSignInReminder { UserId = reader.GetInt32("user_id"), Email = reader.GetString("email"), Day = day });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The second sign-in reminders could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return due;
        }

        /// <summary>
        /// Any day other than SecondReminderDay marks the day-7 flag.
        /// </summary>
        public void MarkReminderSent(int userId, int day)
        {
            string column = day == SecondSignInPolicy.SecondReminderDay ? "day12_sent" : "day7_sent";
            // The column is one of two fixed names.
            Execute("UPDATE user_second_step SET " + column + " = 1 WHERE user_id = @user;", userId, null);
        }

        /// <summary>
        /// The key is derived from the active church's second-step secret; an empty array means
        /// there is none to use.
        /// </summary>
        private byte[] ChurchKey()
        {
            string churchSecret = ChurchSecretStore.ReadActive(ChurchSecretStore.SecondStepSecret);
            return SecondSignInKey.Derive(churchSecret);
        }

        private bool Execute(string sql, int userId, Action<MySqlCommand> bind)
        {
            EnsureTables();
            if (userId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }
            try
            {
                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@user", userId);
                    bind?.Invoke(command);
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The second sign-in step could not be updated.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// SHA-256 of the trimmed token, written as 64 lowercase hex characters. RememberThisPc and
        /// TrustedDeviceMatches both use it, so the stored and presented hashes compare alike.
        /// </summary>
        private static string TokenHash(string token)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(token.Trim()))).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// A NULL column reads as an empty string.
        /// </summary>
        private static string Text(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
        }

        /// <summary>
        /// A NULL column reads as false.
        /// </summary>
        private static bool Flag(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return !reader.IsDBNull(ordinal) && Convert.ToBoolean(reader.GetValue(ordinal), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A NULL column reads as null.
        /// </summary>
        private static DateTime? Date(MySqlDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? (DateTime?)null : reader.GetDateTime(ordinal);
        }
    }
}
