using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// Gives the church website's database login the permissions the website needs, on a
    /// database the church runs itself (this PC's or its own server). A hosted database is the
    /// Service's job (<see cref="HostedWebsiteGrantSync"/>); FixNow asks the Service there.
    ///
    /// The website login is chosen by <see cref="WebsiteGrantPlan.TryChoose"/>: the website
    /// plugin's answer, then a matching database row, then the saved settings. The statements
    /// come from <see cref="WebsiteGrantSql"/>. When the app's own login may not pass grants on,
    /// nothing is run and the statements are shown for an administrator to run.
    /// </summary>
    public static class SelfHostedWebsiteGrantSync
    {
        /// <summary>What one pass found and did.</summary>
        public sealed class Pass
        {
            public bool Applied { get; set; }
            public bool NothingMissing { get; set; }
            public bool NeedsAdministrator { get; set; }
            public bool NoWebsiteLogin { get; set; }
            public string Sql { get; set; } = string.Empty;
            public string Failure { get; set; } = string.Empty;
        }

        /// <summary>
        /// After the schema is prepared: applies the grants quietly when they are missing or this
        /// copy of the app has not applied them yet, and only when the app login may grant.
        /// </summary>
        public static void TryAfterSchema()
        {
            try
            {
                string placement = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath) ?? string.Empty;
                if (!WebsiteGrantPlan.IsChurchRun(placement) || !HasWebsite())
                    return;
                StartupSteps.RunInBackground("Website database permissions", () => Task.Run(() => Run()));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not start the website database permissions.", ex);
            }
        }

        /// <summary>The Fix button: runs a pass now and says what happened.</summary>
        public static async void FixNow(IWin32Window owner)
        {
            try
            {
                string placement = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath) ?? string.Empty;
                if (!WebsiteGrantPlan.IsChurchRun(placement))
                {
                    HostedDatabaseSecret? secret = HostedDatabaseSettings.Read();
                    bool ok = secret != null && await HostedServiceClient
                        .SyncWebsiteGrantsAsync(secret.ApiKey, default).ConfigureAwait(true);
                    OwnedDialog.ShowMessage(owner,
                        Strings.Get(ok ? "WebsiteGrant_HostedDone" : "WebsiteGrant_HostedFailed"),
                        Strings.Get("WebsiteGrant_Title"), MessageBoxButtons.OK,
                        ok ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                    return;
                }

                Pass pass = await Task.Run(() => Run()).ConfigureAwait(true);
                if (pass.NeedsAdministrator)
                {
                    using var notice = new FormWebsiteGrantNotice(Strings.Get("WebsiteGrant_NeedAdministrator"), pass.Sql);
                    OwnedDialog.ShowDialogInFront(owner, notice);
                    return;
                }

                string key = pass.Applied ? "WebsiteGrant_Applied"
                    : pass.NothingMissing ? "WebsiteGrant_NothingMissing"
                    : pass.NoWebsiteLogin ? "WebsiteGrant_NoWebsiteLogin"
                    : "WebsiteGrant_Failed";
                OwnedDialog.ShowMessage(owner, Strings.Get(key), Strings.Get("WebsiteGrant_Title"), MessageBoxButtons.OK,
                    pass.Applied || pass.NothingMissing ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Website database permissions: the fix stopped.", ex);
                OwnedDialog.ShowMessage(owner, Strings.Get("WebsiteGrant_Failed"), Strings.Get("WebsiteGrant_Title"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// One pass over the active church database: applies when something is missing or this
        /// copy of the app has not applied the grants yet, and the app login may grant. Never
        /// throws; what it found goes to the log.
        /// </summary>
        public static Pass Run()
        {
            var pass = new Pass();
            string placement = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath) ?? string.Empty;
            string database = string.Empty, account = string.Empty, user = string.Empty, host = string.Empty;
            string source = string.Empty, savedVersion = ReadSavedVersion(), appVersion = AppVersion();
            bool grantOption = false;
            IReadOnlyList<string> gaps = Array.Empty<string>();
            WebsiteGrantPlan.PluginReport plugin = WebsiteGrantPlan.ParsePlugin(null);
            try
            {
                plugin = WebsiteGrantReportClient.FetchActive();
                // A plain connection: this pass may run off the UI thread, where the shared
                // connection's reconnect prompt must not appear.
                string authority = PrineZoDatabase.ConnectionAuthorization;
                if (string.IsNullOrWhiteSpace(authority))
                {
                    pass.Failure = "No church database is chosen.";
                    return pass;
                }
                using var connection = new MySqlConnection(PrineZoDatabase.PrepareConnectionString(authority));
                connection.Open();
                database = connection.Database ?? string.Empty;
                account = Scalar(connection, "SELECT CURRENT_USER()");
                List<string> appGrants = Lines(connection, "SHOW GRANTS FOR CURRENT_USER()");
                grantOption = WebsiteGrantSql.HasGrantOption(appGrants);

                string settingsUser = (Properties.Settings.Default.WebsiteDatabaseUser ?? string.Empty).Trim();
                string settingsHost = (Properties.Settings.Default.WebsiteDatabaseHost ?? string.Empty).Trim();
                if (settingsUser.Length == 0)
                    settingsUser = WebsiteGrantPlan.UsualWebsiteUser;
                if (settingsHost.Length == 0)
                    settingsHost = ProbeHost(connection, settingsUser, new MySqlConnectionStringBuilder(connection.ConnectionString).Server);

                if (!WebsiteGrantPlan.TryChoose(plugin.User, plugin.Host, settingsUser, settingsHost,
                        AccountRows(connection), account, out user, out host, out source))
                {
                    pass.NoWebsiteLogin = true;
                    return pass;
                }

                List<string> websiteGrants = Lines(connection, $"SHOW GRANTS FOR '{user}'@'{host}'");
                gaps = WebsiteGrantSql.Gaps(websiteGrants, database, Lines(connection, "SHOW TABLES"));
                bool missing = gaps.Count > 0 || plugin.ReportsMissing;
                bool versionChanged = WebsiteGrantPlan.VersionChanged(savedVersion, appVersion);
                if (!missing && !versionChanged)
                {
                    pass.NothingMissing = true;
                    return pass;
                }

                pass.Sql = WebsiteGrantSql.Text(database, user, host);
                if (!WebsiteGrantPlan.ShouldApply(grantOption, missing, versionChanged))
                {
                    // Only a missing grant needs an administrator; a bare version change without
                    // the grant option is left alone.
                    pass.NeedsAdministrator = missing;
                    pass.NothingMissing = !missing;
                    return pass;
                }

                foreach (string statement in WebsiteGrantSql.Statements(database, user, host))
                {
                    using var command = new MySqlCommand(statement, connection);
                    command.ExecuteNonQuery();
                }
                PrineZoDataFolder.TryWriteText(WebsiteGrantPlan.VersionFileName, appVersion);
                pass.Applied = true;
                return pass;
            }
            catch (Exception ex)
            {
                pass.Failure = ex.Message;
                SimpleFileLogger.WriteWarning("Website database permissions were not applied.", ex);
                return pass;
            }
            finally
            {
                SimpleFileLogger.LogInfo(WebsiteGrantPlan.Detail(placement, database, account, grantOption, user, host,
                    source, plugin.Code, gaps, appVersion, savedVersion, pass.Failure));
            }
        }

        /// <summary>Whether the church has a website to grant for.</summary>
        private static bool HasWebsite() =>
            !string.IsNullOrWhiteSpace(ChurchTenantService.Instance.WordPressSiteUrl)
            || !string.IsNullOrWhiteSpace(Properties.Settings.Default.WebsiteDatabaseUser);

        private static string ReadSavedVersion()
        {
            try
            {
                string path = PrineZoDataFolder.NewestExisting(WebsiteGrantPlan.VersionFileName);
                return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path).Trim() : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string AppVersion() =>
            Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;

        /// <summary>The first probed host the website login exists on; "%" when none answers.</summary>
        private static string ProbeHost(MySqlConnection connection, string user, string serverHost)
        {
            foreach (string probe in WebsiteGrantPlan.ProbeHosts(serverHost))
            {
                if (!WebsiteGrantSql.IsSafeAccount(user, probe))
                    continue;
                if (Lines(connection, $"SHOW GRANTS FOR '{user}'@'{probe}'").Count > 0)
                    return probe;
            }
            return "%";
        }

        /// <summary>The server's logins; empty when the app login may not read them.</summary>
        private static IEnumerable<(string User, string Host)> AccountRows(MySqlConnection connection)
        {
            var rows = new List<(string User, string Host)>();
            try
            {
                using var command = new MySqlCommand("SELECT User, Host FROM mysql.user", connection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                    rows.Add((Convert.ToString(reader.GetValue(0)) ?? string.Empty, Convert.ToString(reader.GetValue(1)) ?? string.Empty));
            }
            catch (MySqlException)
            {
            }
            return rows;
        }

        private static string Scalar(MySqlConnection connection, string sql)
        {
            using var command = new MySqlCommand(sql, connection);
            return Convert.ToString(command.ExecuteScalar()) ?? string.Empty;
        }

        /// <summary>The first column of every row; empty when the server refuses the statement.</summary>
        private static List<string> Lines(MySqlConnection connection, string sql)
        {
            var lines = new List<string>();
            try
            {
                using var command = new MySqlCommand(sql, connection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                    lines.Add(Convert.ToString(reader.GetValue(0)) ?? string.Empty);
            }
            catch (MySqlException)
            {
            }
            return lines;
        }
    }
}
