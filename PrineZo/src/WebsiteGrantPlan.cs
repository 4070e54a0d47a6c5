/*
 * Decides whether the website database login should get grants and which login that is, and writes
 * the log text for it. The gates are IsChurchRun, VersionChanged and ShouldApply. ParsePlugin
 * turns the website plugin's JSON reply into a PluginReport whose user and host feed TryChoose.
 * TryChoose tries the plugin's account, then rows read from the database, then the saved settings,
 * and every candidate must pass WebsiteGrantSql.IsSafeAccount. No state is kept between calls
 * beyond the fixed pattern and name set, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PrineZo
{
    // Decisions about website database permissions: whether to apply them,
    // which login gets them, and what goes into the log.
    public static class WebsiteGrantPlan
    {
        public const string VersionFileName = "website-grants-applied.txt";
        /// <summary>
        /// Name preferred among database rows in TryChooseRow; AddHost passes it as the user half
        /// so that IsSafeAccount judges just the host.
        /// </summary>
        public const string UsualWebsiteUser = "lorlevel_web";

        /// <summary>
        /// Matches only the whole quoted form, e.g. 'web'@'%' gives groups "web" and "%". Empty
        /// quotes still match, and TryParseAccount then rejects them.
        /// </summary>
        private static readonly Regex QuotedAccount = new Regex(
            "^'([^']*)'@'([^']*)'$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Accounts never offered as the website login when picking from database rows; compared
        /// case-insensitively.
        /// </summary>
        private static readonly HashSet<string> SystemUsers =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "root", "mysql.sys", "mysql.session", "mysql.infoschema",
                "mariadb.sys", "debian-sys-maint", "public"
            };

        // Only a database the church runs itself gets grants; a hosted one does not.
        public static bool IsChurchRun(string placement)
        {
            return !LocalDatabaseChoice.IsHostedChoice(placement);
        }

        // Reinstalling exactly the copy that already ran needs no re-apply.
        public static bool VersionChanged(string savedVersion, string currentVersion)
        {
            // Both sides are trimmed and compared ordinally, so case matters. Saved "1.4" with
            // current " 1.4 " is unchanged, while saved null with current "1.4" is changed.
            string current = (currentVersion ?? string.Empty).Trim();
            // A blank current version never counts as a change, so an unknown build alone cannot
            // trigger a re-apply.
            if (current.Length == 0)
            {
                return false;
            }
            return !string.Equals(
                (savedVersion ?? string.Empty).Trim(),
                current,
                StringComparison.Ordinal);
        }

        // Apply when the database is actually missing grants, or when this
        // copy of the app has not been dealt with yet.
        public static bool ShouldApply(bool hasGrantOption, bool grantsMissing, bool versionChanged)
        {
            // Without the grant option the app login cannot hand out grants, so neither missing
            // grants nor a new version matter.
            if (!hasGrantOption)
            {
                return false;
            }
            return grantsMissing || versionChanged;
        }

        /// <summary>
        /// Parsed plugin answer; the constructor turns null strings into empty ones, so callers can
        /// test Length without null checks.
        /// </summary>
        public readonly struct PluginReport
        {
            public PluginReport(
                bool reached,
                bool missing,
                string code,
                string user,
                string host,
                string database)
            {
                Reached = reached;
                Missing = missing;
                Code = code ?? string.Empty;
                User = user ?? string.Empty;
                Host = host ?? string.Empty;
                Database = database ?? string.Empty;
            }

            public bool Reached { get; }
            public bool Missing { get; }
            public string Code { get; }
            public string User { get; }
            public string Host { get; }
            public string Database { get; }

            public bool ReportsMissing
            {
                // Either the JSON flag or a code of SS-GRANT, in any letter case, counts as a
                // report of missing grants.
                get { return Missing || Code.Equals("SS-GRANT", StringComparison.OrdinalIgnoreCase); }
            }
        }

        /// <summary>
        /// Blank input, a non-object root and invalid JSON all give the same empty report with
        /// Reached false. The client code relies on ParsePlugin(null) for that value.
        /// </summary>
        public static PluginReport ParsePlugin(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new PluginReport(false, false, string.Empty, string.Empty, string.Empty, string.Empty);
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    JsonElement root = document.RootElement;
                    if (root.ValueKind != JsonValueKind.Object)
                    {
                        return new PluginReport(false, false, string.Empty, string.Empty, string.Empty, string.Empty);
                    }

                    // Only a JSON true literal counts; the string "true" or the number 1 reads as
                    // false.
                    bool missing = root.TryGetProperty("missing", out JsonElement missingElement)
                        && missingElement.ValueKind == JsonValueKind.True;
                    string code = Text(root, "code");
                    string user = Text(root, "user");
                    string host = Text(root, "host");
                    string database = Text(root, "database");

                    // The combined "account" field only fills the halves still empty: user "web"
                    // with account 'x'@'db1' keeps "web" and takes host "db1".
                    if (user.Length == 0 || host.Length == 0)
                    {
                        if (TryParseAccount(Text(root, "account"), out string parsedUser, out string parsedHost))
                        {
                            if (user.Length == 0)
                            {
                                user = parsedUser;
                            }
                            if (host.Length == 0)
                            {
                                host = parsedHost;
                            }
                        }
                    }

                    // Property names are matched exactly as written. A "missing" or "code"
                    // property of any type, or a user from either source, marks the website as
                    // reached; a host alone does not.
                    bool reached = root.TryGetProperty("missing", out _)
                        || root.TryGetProperty("code", out _)
                        || user.Length > 0;
                    return new PluginReport(reached, missing, code, user, host, database);
                }
            }
            catch (JsonException)
            {
                return new PluginReport(false, false, string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Picks the website login in a fixed order and reports the winner through source as
        /// "plugin", "database" or "settings". On failure all three outs are empty; on success user
        /// and host come back trimmed.
        /// </summary>
        public static bool TryChoose(
            string pluginUser,
            string pluginHost,
            string settingsUser,
            string settingsHost,
            IEnumerable<(string User, string Host)> rows,
            string currentAccount,
            out string user,
            out string host,
            out string source)
        {
            // The plugin account is used only when both halves pass the identifier checks; a
            // garbled answer falls through to the database rows.
            if (WebsiteGrantSql.IsSafeAccount(pluginUser, pluginHost))
            {
                user = pluginUser.Trim();
                host = pluginHost.Trim();
                source = "plugin";
                return true;
            }

            // The plugin host still steers the row choice even when the plugin user was rejected.
            if (TryChooseRow(rows, currentAccount, settingsHost, pluginHost, out user, out host))
            {
                source = "database";
                return true;
            }

            if (WebsiteGrantSql.IsSafeAccount(settingsUser, settingsHost))
            {
                user = settingsUser.Trim();
                host = settingsHost.Trim();
                source = "settings";
                return true;
            }

            user = string.Empty;
            host = string.Empty;
            source = string.Empty;
            return false;
        }

        // Where to probe for the website's login: the database server's host
        // first, then the usual any-host account, then this server's own.
        public static IReadOnlyList<string> ProbeHosts(string serverHost)
        {
            // Blank, unsafe and repeated hosts are dropped, with case ignored, so serverHost
            // "localhost" gives ["localhost", "%"]. A host with a colon fails the host pattern and
            // is left out.
            List<string> hosts = new List<string>();
            AddHost(hosts, serverHost);
            AddHost(hosts, "%");
            AddHost(hosts, "localhost");
            return hosts;
        }

        /// <summary>
        /// Accepts 'user'@'host' or user@host and returns false unless both halves are non-empty;
        /// the characters themselves are not checked here.
        /// </summary>
        public static bool TryParseAccount(string text, out string user, out string host)
        {
            user = string.Empty;
            host = string.Empty;
            string value = (text ?? string.Empty).Trim();
            if (value.Length == 0)
            {
                return false;
            }
            Match quoted = QuotedAccount.Match(value);
            if (quoted.Success)
            {
                user = quoted.Groups[1].Value;
                host = quoted.Groups[2].Value;
                return user.Length > 0 && host.Length > 0;
            }
            // The last '@' splits, so "a@b@db1" gives user "a@b" and host "db1". An '@' in first
            // or last place, or none at all, fails.
            int at = value.LastIndexOf('@');
            if (at <= 0 || at >= value.Length - 1)
            {
                return false;
            }
            // Quotes are stripped from each end, which also covers a half-quoted form such as
            // 'web@%.
            user = value.Substring(0, at).Trim().Trim('\'');
            host = value.Substring(at + 1).Trim().Trim('\'');
            return user.Length > 0 && host.Length > 0;
        }

        // Plain words for the log.
        public static string Detail(
            string placement,
            string database,
            string currentAccount,
            bool hasGrantOption,
            string websiteUser,
            string websiteHost,
            string source,
            string pluginCode,
            IReadOnlyList<string> gaps,
            string appVersion,
            string savedVersion,
            string failure)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.AppendLine("LorleVel website database permissions.");
            builder.AppendLine("Placement: " + Blank(placement));
            builder.AppendLine("Database: " + Blank(database));
            builder.AppendLine("App login: " + Blank(currentAccount));
            builder.AppendLine("Grant option: " + (hasGrantOption ? "yes" : "no"));
            // Trimming '@' keeps one-sided values readable: user "web" with a blank host shows
            // "web", and both blank shows "(not found)".
            string combined = ((websiteUser ?? string.Empty).Trim() + "@" + (websiteHost ?? string.Empty).Trim()).Trim('@');
            builder.AppendLine("Website login: " + (combined.Length == 0 ? "(not found)" : combined));
            builder.AppendLine("Website login source: " + Blank(source));
            builder.AppendLine("Plugin: " + Blank(pluginCode));
            builder.AppendLine("App version: " + Blank(appVersion));
            builder.AppendLine("Last applied version: " + Blank(savedVersion));
            // A null list and an empty list print the same line.
            if (gaps == null || gaps.Count == 0)
            {
                builder.AppendLine("Missing: (none read)");
            }
            else
            {
                builder.AppendLine("Missing: " + string.Join("; ", gaps));
            }
            // The failure line appears only when there is failure text.
            if (!string.IsNullOrWhiteSpace(failure))
            {
                builder.AppendLine("Failure: " + failure.Trim());
            }
            // The closing sentence has no line break after it.
            builder.Append("This line is not emailed.");
            return builder.ToString();
        }

        /// <summary>
        /// Filters the rows, then prefers the usual website user, then any name containing "web",
        /// then a lone remaining row. If several unrelated rows remain, nothing is chosen and the
        /// caller falls back to settings.
        /// </summary>
        private static bool TryChooseRow(
            IEnumerable<(string User, string Host)> rows,
            string currentAccount,
            string settingsHost,
            string pluginHost,
            out string user,
            out string host)
        {
            user = string.Empty;
            host = string.Empty;
            if (rows == null)
            {
                return false;
            }

            // When the app login can't be parsed, currentUser stays empty and no row is excluded
            // as the app's own, since accepted names are never empty.
            TryParseAccount(currentAccount, out string currentUser, out _);
            List<(string User, string Host)> candidates = new List<(string User, string Host)>();
            foreach ((string rowUser, string rowHost) in rows)
            {
                string name = (rowUser ?? string.Empty).Trim();
                string hostPart = (rowHost ?? string.Empty).Trim();
                if (!WebsiteGrantSql.IsSafeAccount(name, hostPart))
                {
                    continue;
                }
                if (SystemUsers.Contains(name))
                {
                    continue;
                }
                // The app's own login is never offered, whatever its host.
                if (name.Equals(currentUser, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                candidates.Add((name, hostPart));
            }

            if (candidates.Count == 0)
            {
                return false;
            }

            (string, string)? chosen = Best(candidates, UsualWebsiteUser, settingsHost, pluginHost);
            // No row carries the usual name, so the search narrows to names with "web" in them.
            if (chosen == null)
            {
                List<(string User, string Host)> web = new List<(string User, string Host)>();
                foreach ((string rowUser, string rowHost) in candidates)
                {
                    // Any name containing "web" in any letter case qualifies, e.g. "site_web" or
                    // "WebUser".
                    if (rowUser.EndsWith("_web", StringComparison.OrdinalIgnoreCase)
                        || rowUser.Contains("web", StringComparison.OrdinalIgnoreCase))
                    {
                        web.Add((rowUser, rowHost));
                    }
                }
                // An empty preferred user lets Best consider every web row; an empty web list
                // gives null.
                chosen = Best(web, string.Empty, settingsHost, pluginHost);
            }
            // With exactly one candidate left, it is taken even without "web" in its name.
            if (chosen == null && candidates.Count == 1)
            {
                chosen = candidates[0];
            }
            if (chosen == null)
            {
                return false;
            }
            user = chosen.Value.Item1;
            host = chosen.Value.Item2;
            return true;
        }

        private static (string, string)? Best(
            List<(string User, string Host)> rows,
            string preferredUser,
            string settingsHost,
            string pluginHost)
        {
            List<(string User, string Host)> session = new List<(string User, string Host)>();
            foreach ((string user, string host) in rows)
            {
                if (preferredUser.Length == 0
                    || user.Equals(preferredUser, StringComparison.OrdinalIgnoreCase))
                {
                    session.Add((user, host));
                }
            }
            if (session.Count == 0)
            {
                return null;
            }
            (string, string)? match = MatchHost(session, pluginHost);
            if (match != null)
            {
                return match;
            }
            match = MatchHost(session, settingsHost);
            if (match != null)
            {
                return match;
            }
            foreach ((string user, string host) in session)
            {
                if (!host.Equals("%", StringComparison.Ordinal))
                {
                    return (user, host);
                }
            }
            return session[0];
        }

        /// <summary>
        /// A blank wanted host matches nothing; "%" is compared as plain text, not as a wildcard.
        /// </summary>
        private static (string, string)? MatchHost(List<(string User, string Host)> rows, string host)
        {
            string wanted = (host ?? string.Empty).Trim();
            if (wanted.Length == 0)
            {
                return null;
            }
            foreach ((string user, string rowHost) in rows)
            {
                if (rowHost.Equals(wanted, StringComparison.OrdinalIgnoreCase))
                {
                    return (user, rowHost);
                }
            }
            return null;
        }

        private static void AddHost(List<string> hosts, string host)
        {
            // The host is checked through IsSafeAccount with the usual user name, so only the host
            // pattern and its length can fail.
            string value = (host ?? string.Empty).Trim();
            if (!WebsiteGrantSql.IsSafeAccount(UsualWebsiteUser, value))
            {
                return;
            }
            foreach (string existing in hosts)
            {
                if (existing.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }
            hosts.Add(value);
        }

        /// <summary>
        /// A missing property or any non-string value, including JSON null or a number, reads as
        /// empty; strings are trimmed.
        /// </summary>
        private static string Text(JsonElement root, string name)
        {
            if (!root.TryGetProperty(name, out JsonElement element)
                || element.ValueKind != JsonValueKind.String)
            {
                return string.Empty;
            }
            return (element.GetString() ?? string.Empty).Trim();
        }

        private static string Blank(string value)
        {
            // Null or blank shows as "(blank)" so no log line ends empty.
            string text = (value ?? string.Empty).Trim();
            return text.Length == 0 ? "(blank)" : text;
        }
    }
}
