/*
 * Stores people's passkey credentials and pending challenges in two MySQL tables. Count and
 * RemoveAll reject non-positive ids, connect and create the tables when absent, then run their
 * statements; exceptions are logged and turned into 0 or false instead of being thrown.
 */
using System;

namespace PrineZo
{
    /// <summary>Passkeys and their one-use challenges for Rock people.</summary>
    public sealed class MemberPasskeyDatabase : PrineZoDatabase
    {
        /// <summary>
        /// A single shared instance.
        /// </summary>
        public static MemberPasskeyDatabase Instance { get; } = new MemberPasskeyDatabase();

        /// <summary>
        /// Uses IF NOT EXISTS, so it is safe to repeat; errors from Execute reach the caller, and
        /// Count and RemoveAll catch them.
        /// </summary>
        public void EnsureOn(MySqlConnector.MySqlConnection connection)
        {
            // credential_id is unique across all people, not per person.
            Execute(connection, @"CREATE TABLE IF NOT EXISTS member_passkeys (
                passkey_id INT NOT NULL AUTO_INCREMENT,
                person_id INT NOT NULL,
                credential_id VARCHAR(512) NOT NULL,
                public_key TEXT NOT NULL,
                sign_count INT UNSIGNED NOT NULL DEFAULT 0,
                user_handle VARCHAR(128) NOT NULL,
                device_name VARCHAR(700) NOT NULL DEFAULT '',
                created_at DATETIME NOT NULL,
                last_used_at DATETIME NULL,
                PRIMARY KEY (passkey_id),
                UNIQUE KEY uq_member_passkey_credential (credential_id),
                KEY idx_member_passkey_person (person_id)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4");
            Execute(connection, @"CREATE TABLE IF NOT EXISTS member_passkey_challenges (
                challenge_hash CHAR(64) NOT NULL,
                purpose VARCHAR(20) NOT NULL,
                person_id INT NOT NULL DEFAULT 0,
                expires_at DATETIME NOT NULL,
                PRIMARY KEY (challenge_hash),
                KEY idx_member_passkey_challenge_expires (expires_at)
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4");
        }

        public int Count(int personId)
        {
            // A non-positive id, an unreachable database or an error all yield 0, the same as a
            // person with no passkeys.
            if (personId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                EnsureOn(MelronorConnection);
                using MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(
                    "SELECT COUNT(*) FROM member_passkeys WHERE person_id = @id;", MelronorConnection);
                command.Parameters.AddWithValue("@id", personId);
                object value = command.ExecuteScalar();
                // COUNT(*) comes back as a 64-bit number, so it is converted rather than cast.
                return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not count passkeys.", exception);
                return 0;
            }
        }

        public bool RemoveAll(int personId)
        {
            // false covers a bad id, an unreachable database and an error alike.
            if (personId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                EnsureOn(MelronorConnection);
                using MySqlConnector.MySqlCommand credential = new MySqlConnector.MySqlCommand(
                    "DELETE FROM member_passkeys WHERE person_id = @id;", MelronorConnection);
                // The credential and challenge deletes run separately; if the second throws, the
                // first has already taken effect and the method returns false.
                credential.Parameters.AddWithValue("@id", personId); credential.ExecuteNonQuery();
                using MySqlConnector.MySqlCommand challenge = new MySqlConnector.MySqlCommand(
                    "DELETE FROM member_passkey_challenges WHERE person_id = @id;", MelronorConnection);
                challenge.Parameters.AddWithValue("@id", personId); challenge.ExecuteNonQuery();
                return true;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not remove passkeys.", exception);
                return false;
            }
        }

        /// <summary>
        /// Has no error handling of its own; exceptions pass to the caller.
        /// </summary>
        private static void Execute(MySqlConnector.MySqlConnection connection, string sql)
        {
            using MySqlConnector.MySqlCommand command = new MySqlConnector.MySqlCommand(sql, connection);
            command.ExecuteNonQuery();
        }
    }
}
