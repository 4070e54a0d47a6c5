/*
 * Reads and writes the single row of sign-in security settings, lists active users who are locked
 * out or still owe a second sign-in step, and clears a lockout while writing an audit row. Each
 * public method opens its own connection through TryOpen and then calls Ensure, which creates both
 * tables and seeds row 1, so callers need no setup order. Failures to connect or to query are
 * logged to the file logger and turned into defaults, false or an empty list rather than thrown.
 */
using System.Data.Common;
using System.Globalization;
using MySqlConnector;
using PrineZo.Security;

namespace PrineZo;

public sealed class SignInSecurityDatabase
{
    /// <summary>
    /// Settings live in one row keyed by setting_id 1. A freshly seeded row holds these column
    /// defaults (5 wrong tries, 30-minute lock, 14 grace days and so on) because the seed in Ensure
    /// inserts only the key.
    /// </summary>
    public const string CreateSettingsSql = """
CREATE TABLE IF NOT EXISTS sign_in_security (
    setting_id TINYINT NOT NULL PRIMARY KEY,
    wrong_tries INT NOT NULL DEFAULT 5,
    lock_minutes INT NOT NULL DEFAULT 30,
    grace_days INT NOT NULL DEFAULT 14,
    min_password_length INT NOT NULL DEFAULT 8,
    temp_password_hours INT NOT NULL DEFAULT 72,
    remember_days INT NOT NULL DEFAULT 30
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4
""";

    /// <summary>
    /// One row is added for each successful unlock, and user_id is indexed. unlocked_by_user_id is
    /// nullable because an unlock can run with no signed-in user.
    /// </summary>
    public const string CreateUnlockLogSql = """
CREATE TABLE IF NOT EXISTS sign_in_unlock_log (
    unlock_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    user_id INT NOT NULL,
    unlocked_by_user_id INT NULL,
    unlocked_by_name VARCHAR(200) NOT NULL,
    unlocked_at DATETIME NOT NULL,
    KEY idx_sign_in_unlock_user (user_id)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4
""";

    public static SignInSecuritySettings Load()
    {
        // The connection is disposed when Load returns. A null connection gives defaults, and
        // TryOpen has already logged any open failure.
        using var connection = TryOpen();
        if (connection is null)
        {
            return SignInSecuritySettings.Defaults;
        }

        try
        {
            Ensure(connection);
            using var command = new MySqlCommand("""
                    SELECT wrong_tries, lock_minutes, grace_days, min_password_length, temp_password_hours, remember_days
                    FROM sign_in_security
                    WHERE setting_id = 1
                    LIMIT 1;
                    """, connection);
            using var reader = command.ExecuteReader();
            // With no row 1, for example when the seed in Ensure was tolerated rather than run,
            // the built-in defaults stand in.
            if (!reader.Read())
            {
                return SignInSecuritySettings.Defaults;
            }

            // The SELECT order fixes the ordinals, from 0 for wrong_tries through 5 for
            // remember_days, and they are passed to Normalize in that order.
            return SignInSecuritySettings.Normalize(
                reader.GetInt32(0),
                reader.GetInt32(1),
                reader.GetInt32(2),
                reader.GetInt32(3),
                reader.GetInt32(4),
                reader.GetInt32(5));
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not read sign-in security.", exception);
            return SignInSecuritySettings.Defaults;
        }
    }

    public static bool Save(SignInSecuritySettings settings)
    {
        // The row is written from this normalized copy, not from the caller's object, which stays
        // as it was passed.
        var valid = SignInSecuritySettings.Normalize(
            settings.WrongTries,
            settings.LockMinutes,
            settings.GraceDays,
            settings.MinPasswordLength,
            settings.TempPasswordHours,
            settings.RememberDays);
        using var connection = TryOpen();
        if (connection is null)
        {
            return false;
        }

        try
        {
            Ensure(connection);
            // An upsert on the fixed key 1: the first save inserts the row, and later saves
            // overwrite every setting column in that same row.
            using var command = new MySqlCommand("""
                    INSERT INTO sign_in_security
                        (setting_id, wrong_tries, lock_minutes, grace_days, min_password_length, temp_password_hours, remember_days)
                    VALUES (1, @tries, @minutes, @grace, @length, @hours, @remember)
                    ON DUPLICATE KEY UPDATE
                        wrong_tries = VALUES(wrong_tries),
                        lock_minutes = VALUES(lock_minutes),
                        grace_days = VALUES(grace_days),
                        min_password_length = VALUES(min_password_length),
                        temp_password_hours = VALUES(temp_password_hours),
                        remember_days = VALUES(remember_days);
                    """, connection);
            command.Parameters.AddWithValue("@tries", valid.WrongTries);
            command.Parameters.AddWithValue("@minutes", valid.LockMinutes);
            command.Parameters.AddWithValue("@grace", valid.GraceDays);
            command.Parameters.AddWithValue("@length", valid.MinPasswordLength);
            command.Parameters.AddWithValue("@hours", valid.TempPasswordHours);
            command.Parameters.AddWithValue("@remember", valid.RememberDays);
            // True is returned whether the statement inserted the row, updated it, or matched
            // values that were already equal.
            command.ExecuteNonQuery();
            return true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not save sign-in security.", exception);
            return false;
        }
    }

    public static IReadOnlyList<SignInSecurityPerson> List()
    {
        var result = new List<SignInSecurityPerson>();
        using var connection = TryOpen();
        if (connection is null)
        {
            return result;
        }

        try
        {
            Ensure(connection);
            // Settings are read first on this connection because ReadRow's reader has to be closed
            // before the user query opens another one. Only GraceDays is used below.
            var settings = ReadRow(connection);
            // The SQL prefilters to active users who are locked now by UTC, or whose role has
            // update rights on the SecondSignIn module and who have no confirmed TOTP. The loop
            // below checks both conditions again for each row.
            using var command = new MySqlCommand("""
                    SELECT u.user_id, u.username, u.lockout_until,
                           pe.FirstName, pe.LastName,
                           s.grace_started_at, s.totp_confirmed,
                           CASE WHEN p.role_id IS NULL THEN 0 ELSE 1 END AS second_required
                    FROM users u
                    LEFT JOIN people pe ON pe.PersonId = u.person_id
                    LEFT JOIN user_second_step s ON s.user_id = u.user_id
                    LEFT JOIN role_module_permissions p
                        ON p.role_id = u.role_id AND p.module_key = 'SecondSignIn' AND p.can_update = TRUE
                    WHERE u.is_active = 1
                      AND (
                            (u.lockout_until IS NOT NULL AND u.lockout_until > UTC_TIMESTAMP())
                            OR (p.role_id IS NOT NULL AND (s.totp_confirmed IS NULL OR s.totp_confirmed = 0))
                          )
                    ORDER BY pe.LastName, pe.FirstName, u.username;
                    """, connection);
            using var reader = command.ExecuteReader();
            // Grace days are counted in local time to match grace_started_at, which is tagged
            // Local below, while the lock check uses UTC.
            var now = DateTime.Now;
            while (reader.Read())
            {
                var lockedUntil = reader.IsDBNull(2) ? (DateTime?)null : LoginLockout.FromDatabase(reader.GetDateTime(2));
                var locked = LoginLockout.IsActive(lockedUntil, DateTime.UtcNow);
                var needed = Flag(reader, 6);
                // A confirmed second step cancels the requirement. For example, second_required 1
                // with totp_confirmed 1 gives required false, so the row is kept only if the user
                // is also locked.
                var required = Flag(reader, 7) && !needed;
                if (!locked && !required)
                {
                    continue;
                }

                // A NULL value means no grace period has started, and it reaches DaysLeft as null.
                DateTime? started = reader.IsDBNull(5)
                    ? null
                    : DateTime.SpecifyKind(reader.GetDateTime(5), DateTimeKind.Local);

                var first = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                var last = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                var login = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                // Trim removes the stray space when only one of the two names is present. If both
                // are empty, the login name is used, and that can itself be empty.
                var name = (first + " " + last).Trim();
                if (name.Length == 0)
                {
                    name = login;
                }

                result.Add(new SignInSecurityPerson
                {
                    UserId = reader.GetInt32(0),
                    Name = name,
                    Locked = locked,
                    LockoutUntilUtc = locked ? lockedUntil : null,
                    NeedsSecondStep = required,
                    DaysLeft = required ? SignInSecuritySettings.DaysLeft(started, now, settings.GraceDays) : 0
                });
            }
        }
        catch (Exception exception)
        {
            // Rows added before a failure stay in the result, so a partial list can be returned.
            SimpleFileLogger.LogError("Could not list sign-in security.", exception);
        }

        return result;
    }

    public static bool Unlock(int userId)
    {
        // Ids of zero or below are rejected without touching the database.
        if (userId <= 0)
        {
            return false;
        }

        using var connection = TryOpen();
        if (connection is null)
        {
            return false;
        }

        try
        {
            Ensure(connection);
            // The failed-attempt counter is reset together with the lock, so the count starts
            // again from zero.
            using (var command = new MySqlCommand("""
                    UPDATE users SET
                        failed_login_attempts = 0,
                        lockout_until = NULL,
                        lockout_reason = NULL
                    WHERE user_id = @id;
                    """, connection))
            {
                command.Parameters.AddWithValue("@id", userId);
                // Zero rows means no user matched the id, so no audit row is written and false is
                // returned.
                if (command.ExecuteNonQuery() <= 0)
                {
                    return false;
                }
            }

            // When no user is signed in, the unlock is recorded under the name Administrator with
            // a NULL user id.
            var acting = UserContext.Current;
            using (var log = new MySqlCommand("""
                    INSERT INTO sign_in_unlock_log (user_id, unlocked_by_user_id, unlocked_by_name, unlocked_at)
                    VALUES (@id, @byId, @byName, UTC_TIMESTAMP());
                    """, connection))
            {
                log.Parameters.AddWithValue("@id", userId);
                log.Parameters.AddWithValue("@byId", acting is null ? (object)DBNull.Value : acting.UserId);
                // A signed-in user whose Username is null is stored with an empty name, because
                // the column is NOT NULL.
                log.Parameters.AddWithValue("@byName", acting is null ? "Administrator" : acting.Username ?? string.Empty);
                log.ExecuteNonQuery();
            }

            var byName = acting is null ? "Administrator" : acting.UserId + " " + acting.Username;
            SimpleFileLogger.LogInfo("Unlocked sign-in for user " + userId + ". Unlocked by " + byName + ".");
            return true;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Could not unlock a sign-in from Sign-in security.", exception);
            return false;
        }
    }

    /// <summary>
    /// Runs the same query as Load but without Ensure or a catch, so errors propagate to List's
    /// handler. The reader is disposed on return, which frees the connection for the next command.
    /// </summary>
    private static SignInSecuritySettings ReadRow(MySqlConnection connection)
    {
        using var command = new MySqlCommand("""
                SELECT wrong_tries, lock_minutes, grace_days, min_password_length, temp_password_hours, remember_days
                FROM sign_in_security WHERE setting_id = 1 LIMIT 1;
                """, connection);
        using var reader = command.ExecuteReader();
        if (!reader.Read())
        {
            return SignInSecuritySettings.Defaults;
        }

        return SignInSecuritySettings.Normalize(
            reader.GetInt32(0),
            reader.GetInt32(1),
            reader.GetInt32(2),
            reader.GetInt32(3),
            reader.GetInt32(4),
            reader.GetInt32(5));
    }

    /// <summary>
    /// The column may come back as a bool or as a number. NULL gives false, a bool is returned as
    /// it is, and any other value is converted to an integer where nonzero means true. The CASE
    /// column, for example, yields 0 or 1.
    /// </summary>
    private static bool Flag(MySqlDataReader reader, int ordinal)
    {
        if (reader.IsDBNull(ordinal))
        {
            return false;
        }

        var value = reader.GetValue(ordinal);
        if (value is bool boolean)
        {
            return boolean;
        }

        return Convert.ToInt32(value, CultureInfo.InvariantCulture) != 0;
    }

    /// <summary>
    /// Creates the tables without reading or writing any data. Failures are logged and swallowed,
    /// and every other public method runs Ensure again in any case.
    /// </summary>
    public static void EnsureTables()
    {
        using var connection = TryOpen();
        if (connection is null)
        {
            return;
        }

        try
        {
            Ensure(connection);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Sign-in security tables were not created.", exception);
        }
    }

    private static void Ensure(MySqlConnection connection)
    {
        using (var command = new MySqlCommand(CreateSettingsSql, connection))
        {
            PrineZoDatabase.TryEnsureTable(command);
        }

        using (var command = new MySqlCommand(CreateUnlockLogSql, connection))
        {
            PrineZoDatabase.TryEnsureTable(command);
        }

        try
        {
            // INSERT IGNORE makes the seed repeatable. The first call creates row 1 with every
            // column at its default, and later calls hit the duplicate key and change nothing.
            using var command = new MySqlCommand("INSERT IGNORE INTO sign_in_security (setting_id) VALUES (1);", connection);
            command.ExecuteNonQuery();
        }
        catch (Exception exception)
        {
            // When either SchemaAbsence check returns true, the seed failure is tolerated and the
            // callers fall back to defaults. Any other error is rethrown to the caller's catch.
            if (SchemaAbsence.NoteMissing(exception, "Sign-in security seed did not run.")
                || SchemaAbsence.NoteCreateDenied(exception, "Sign-in security seed did not run."))
            {
                return;
            }

            throw;
        }
    }

    private static MySqlConnection? TryOpen()
    {
        try
        {
            // A blank authorization string gives null without logging.
            var authorized = PrineZoDatabase.ConnectionAuthorization;
            if (string.IsNullOrWhiteSpace(authorized))
            {
                return null;
            }

            // The returned connection is already open, and the caller owns it and disposes it.
            var connection = TestRun.OpenConnection(PrineZoDatabase.PrepareConnectionString(authorized));
            connection.Open();
            return connection;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Sign-in security could not open the church database.", exception);
            return null;
        }
    }
}
