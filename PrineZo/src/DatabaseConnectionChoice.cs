/*
 * Turns a saved or pasted database login into a normalized form and makes it the active
 * connection. FromJson reads a login from JSON, accepting several alternative key names, and
 * CanonicalSsl and ConnectorSslMode turn loose SSL wording into MySqlConnector modes. When SSL is
 * blank or unrecognised, loopback servers get Preferred and other servers get Required. TrySwitch
 * validates the login, then builds the per-tenant secret with ToSecret, stores it, mirrors it into
 * App Settings, and finally releases the shared connection. The helpers SameLogin and
 * SslNameFromConnectionString compare logins and read the SSL mode back out of a connection
 * string.
 */
using System;
using System.Globalization;
using MySqlConnector;
using Newtonsoft.Json.Linq;

namespace PrineZo
{
    public static class DatabaseConnectionChoice
    {
        /// <summary>
        /// Text that stands for a hidden password; PasswordIsUsable treats it as no password at
        /// all.
        /// </summary>
        public const string PasswordMask = "********";

        public static DatabaseLogin FromJson(string json)
        {
            JObject document;
            // Blank or malformed JSON, or JSON that is not an object, becomes an empty object, so
            // every field below comes out as an empty string.
            try
            {
                document = JObject.Parse(string.IsNullOrWhiteSpace(json) ? "{}" : json);
            }
            catch (Exception)
            {
                document = new JObject();
            }

            // Keys are tried left to right and the first non-blank value wins, so "DatabaseURL"
            // beats "Server" when both are set.
            string server = FirstText(document, "DatabaseURL", "DatabaseServer", "Server");
            string database = FirstText(document, "DatabaseName", "Database");
            string user = FirstText(document, "DatabaseUser", "User");
            string password = FirstText(document, "DatabasePassword", "Password");
            // A JSON boolean here arrives as "true" or "false", which ConnectorSslMode maps to
            // Required or None.
            string ssl = FirstText(document, "DatabaseSslMode", "SslMode", "SSL", "DatabaseSSL", "RequireSSL");

            return new DatabaseLogin
            {
                Server = server,
                Database = database,
                User = user,
                Password = password,
                SslMode = CanonicalSsl(ssl, server)
            };
        }

        /// <summary>
        /// Returns false for blank text, the mask, or text made only of mask characters; for
        /// example "****" and "••" are rejected while "**a*" is accepted.
        /// </summary>
        public static bool PasswordIsUsable(string password)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                return false;
            }

            string trimmed = password.Trim();
            if (trimmed.Length == 0 || string.Equals(trimmed, PasswordMask, StringComparison.Ordinal))
            {
                return false;
            }

            // Stops at the first character that is not a masking symbol and accepts the password.
            foreach (char ch in trimmed)
            {
                switch (ch)
                {
                    case '*':
                    case '•':
                    case '●':
                    case '·':
                        continue;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// None is written as "Disabled" rather than the enum name, and IsOneOf maps "disabled"
        /// back to None, so the text round-trips through ConnectorSslMode.
        /// </summary>
        public static string CanonicalSsl(string requested, string server)
        {
            MySqlSslMode mode = ConnectorSslMode(requested, server, false);
            if (mode == MySqlSslMode.None)
            {
                return "Disabled";
            }
            return mode.ToString();
        }

        /// <summary>
        /// Matching is case-insensitive on trimmed text; "YES" gives Required, "off" gives None,
        /// and " verifyca " falls through to Enum.TryParse.
        /// </summary>
        public static MySqlSslMode ConnectorSslMode(string requested, string server, bool blankMeansPreferred)
        {
            string text = (requested ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                // Callers can pass true to skip the server check and get Preferred for a blank
                // request.
                if (blankMeansPreferred)
                {
                    return MySqlSslMode.Preferred;
                }
                return Loopback(server) ? MySqlSslMode.Preferred : MySqlSslMode.Required;
            }

            if (IsOneOf(text, "required", "require", "tls", "ssl", "true", "yes", "on"))
            {
                return MySqlSslMode.Required;
            }
            if (IsOneOf(text, "preferred"))
            {
                return MySqlSslMode.Preferred;
            }
            if (IsOneOf(text, "disabled", "none", "false", "off", "no"))
            {
                return MySqlSslMode.None;
            }
            // Enum names other than None are accepted as written; the explicit synonyms above are
            // checked first.
            if (Enum.TryParse(text, true, out MySqlSslMode parsed) && parsed != MySqlSslMode.None)
            {
                return parsed;
            }
            // Text nothing recognises, such as "maybe", is treated like a blank request that
            // ignores blankMeansPreferred.
            return Loopback(server) ? MySqlSslMode.Preferred : MySqlSslMode.Required;
        }

        /// <summary>
        /// Hosts match case-insensitively and ports must be equal; database and user names are
        /// trimmed but compared case-sensitively, and passwords are not compared.
        /// </summary>
        public static bool SameLogin(string server, string database, string user, string otherServer, string otherDatabase, string otherUser)
        {
            ExistingDatabaseConfiguration.SplitHostAndPort(server, out string host, out int port);
            ExistingDatabaseConfiguration.SplitHostAndPort(otherServer, out string otherHost, out int otherPort);

            if (host.Equals(otherHost, StringComparison.OrdinalIgnoreCase) && port == otherPort
                && string.Equals((database ?? string.Empty).Trim(), (otherDatabase ?? string.Empty).Trim(), StringComparison.Ordinal))
            {
                return string.Equals((user ?? string.Empty).Trim(), (otherUser ?? string.Empty).Trim(), StringComparison.Ordinal);
            }
            return false;
        }

        /// <summary>
        /// Database and user are trimmed but the password is kept exactly as given, so leading or
        /// trailing spaces in it survive.
        /// </summary>
        public static OwnServerSecret ToSecret(DatabaseLogin login, int tenantId)
        {
            ExistingDatabaseConfiguration.SplitHostAndPort(login.Server, out string host, out int port);
            return new OwnServerSecret
            {
                TenantId = tenantId,
                Server = host,
                Port = port,
                Database = (login.Database ?? string.Empty).Trim(),
                User = (login.User ?? string.Empty).Trim(),
                Password = login.Password ?? string.Empty,
                SslMode = CanonicalSsl(login.SslMode, login.Server)
            };
        }

        /// <summary>
        /// Steps run in order, and each failure returns before anything is written: required
        /// fields, then password, then building the secret, then storing it.
        /// </summary>
        public static DatabaseConnectionApplyResult TrySwitch(DatabaseLogin login)
        {
            if (string.IsNullOrWhiteSpace(login.Server) || string.IsNullOrWhiteSpace(login.Database) || string.IsNullOrWhiteSpace(login.User))
            {
                return DatabaseConnectionApplyResult.Incomplete;
            }
            if (!PasswordIsUsable(login.Password))
            {
                return DatabaseConnectionApplyResult.PasswordRequired;
            }

            int tenantId;
            try
            {
                // If the active tenant cannot be read, the secret is stored under tenant 0.
                tenantId = ChurchTenantService.Instance.ActiveTenantId;
            }
            catch (Exception)
            {
                tenantId = 0;
            }

            OwnServerSecret secret = ToSecret(login, tenantId);
            if (string.IsNullOrWhiteSpace(secret.ToConnectionString()))
            {
                return DatabaseConnectionApplyResult.Incomplete;
            }
            if (!OwnServerSettings.TrySaveChoice(secret))
            {
                return DatabaseConnectionApplyResult.CouldNotStore;
            }

            // Runs only after the choice has been stored successfully.
            LocalDatabaseSettings.ClearBuiltInChurchUsesLocal();

            // Errors in this block are logged and swallowed, so the result is still Applied even
            // if App Settings could not be updated.
            try
            {
                ExistingDatabaseConfiguration.SplitHostAndPort(login.Server, out string host, out int port);
                // The default port 3306 is left off; any other port is appended, for example port
                // 3307 becomes "host:3307".
                string address = port == 3306 ? host : host + ":" + port.ToString(CultureInfo.InvariantCulture);
                PrineZo.Properties.Settings.Default.DatabaseURL = address;
                PrineZo.Properties.Settings.Default.DatabaseName = (login.Database ?? string.Empty).Trim();
                PrineZo.Properties.Settings.Default.DatabaseUser = (login.User ?? string.Empty).Trim();
                // The password goes to plain App Settings only when the secret store rejects it.
                if (!AppSettingsSecretStore.TryPut("DatabasePassword", login.Password))
                {
                    PrineZo.Properties.Settings.Default.DatabasePassword = login.Password ?? string.Empty;
                }
                PrineZo.Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not copy the database login into App Settings.", ex);
            }

            // Runs last, after the new choice and settings have been stored.
            PrineZoDatabase.ReleaseSharedConnection();
            return DatabaseConnectionApplyResult.Applied;
        }

        /// <summary>
        /// A blank connection string, or one the builder cannot parse, falls back to the
        /// loopback-based default for the server.
        /// </summary>
        public static string SslNameFromConnectionString(string connectionString, string server)
        {
            if (!string.IsNullOrWhiteSpace(connectionString))
            {
                try
                {
                    var builder = new MySqlConnectionStringBuilder(connectionString);
                    if (builder.SslMode == MySqlSslMode.None)
                    {
                        return "Disabled";
                    }
                    return builder.SslMode.ToString();
                }
                catch (Exception)
                {
                }
            }
            return CanonicalSsl(null, server);
        }

        private static bool Loopback(string server)
        {
            // The port is dropped so that only the host name is checked.
            ExistingDatabaseConfiguration.SplitHostAndPort(server, out string host, out _);
            return ChurchTenantService.IsLoopbackServer(host);
        }

        private static bool IsOneOf(string text, params string[] names)
        {
            foreach (string name in names)
            {
                if (text.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Skips missing, null and whitespace-only values; numbers and other token types use their
        /// JSON text form.
        /// </summary>
        private static string FirstText(JObject document, params string[] names)
        {
            foreach (string name in names)
            {
                JToken token = document[name];
                if (token == null || token.Type == JTokenType.Null)
                {
                    continue;
                }

                string text;
                if (token.Type == JTokenType.Boolean)
                {
                    text = token.Value<bool>() ? "true" : "false";
                }
                else if (token.Type == JTokenType.String)
                {
                    text = token.Value<string>() ?? string.Empty;
                }
                else
                {
                    text = token.ToString();
                }

                if (!string.IsNullOrWhiteSpace(text))
                {
                    return text.Trim();
                }
            }
            return string.Empty;
        }
    }
}
