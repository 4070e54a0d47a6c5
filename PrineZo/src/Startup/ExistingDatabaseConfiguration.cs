using System.Collections.Generic;
using System.Globalization;

namespace PrineZo;

/// <summary>
/// Finds a database sign-in that was already set up on this PC before its setup files were
/// lost: the sign-in kept in the application settings, and each church profile's own fields.
/// </summary>
public static class ExistingDatabaseConfiguration
{
    /// <summary>One church profile's database fields.</summary>
    public sealed class ChurchLoginFields
    {
        public int Id { get; set; }
        public string Server { get; set; } = string.Empty;
        public string Database { get; set; } = string.Empty;
        public string User { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
    }

    /// <summary>A sign-in worth trying, where it came from ("UserSettings" or "ChurchProfile") and the church it opens.</summary>
    public sealed class SavedLoginCandidate
    {
        public string Source { get; set; } = string.Empty;
        public int ChurchId { get; set; }
        public string Server { get; set; } = string.Empty;
        public string Database { get; set; } = string.Empty;
        public string User { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
    }

    /// <summary>
    /// The sign-ins to try, in order. The application settings' sign-in goes to the church
    /// listed for its server and database; when no church is listed for it, it is kept as this
    /// PC's own server for the active church. Then the active church's profile, then the others.
    /// A built-in church with no server or database of its own takes the given defaults.
    /// Incomplete sign-ins are left out, and no sign-in is listed twice.
    /// </summary>
    public static IReadOnlyList<SavedLoginCandidate> Candidates(
        int activeChurchId,
        int builtInChurchId,
        string builtInServer,
        string builtInDatabase,
        IEnumerable<ChurchLoginFields> churches,
        string settingsServer,
        string settingsDatabase,
        string settingsUser,
        string settingsPassword)
    {
        var list = new List<SavedLoginCandidate>();
        var profiles = new List<ChurchLoginFields>();
        foreach (ChurchLoginFields church in churches ?? Array.Empty<ChurchLoginFields>())
        {
            if (church == null)
            {
                continue;
            }
            bool builtIn = church.Id == builtInChurchId;
            profiles.Add(new ChurchLoginFields
            {
                Id = church.Id,
                Server = Blank(church.Server) && builtIn ? builtInServer ?? string.Empty : church.Server ?? string.Empty,
                Database = Blank(church.Database) && builtIn ? builtInDatabase ?? string.Empty : church.Database ?? string.Empty,
                User = church.User ?? string.Empty,
                Password = church.Password ?? string.Empty,
            });
        }

        if (Complete(settingsServer, settingsDatabase, settingsUser, settingsPassword))
        {
            bool listed = false;
            foreach (ChurchLoginFields church in profiles)
            {
                if (SameDatabase(church.Server, church.Database, settingsServer, settingsDatabase))
                {
                    listed = true;
                    Add(list, "ChurchProfile", church.Id, settingsServer, settingsDatabase, settingsUser, settingsPassword);
                }
            }
            if (!listed)
            {
                Add(list, "UserSettings", activeChurchId, settingsServer, settingsDatabase, settingsUser, settingsPassword);
            }
        }

        foreach (ChurchLoginFields church in profiles.OrderBy(church => church.Id == activeChurchId ? 0 : 1))
        {
            if (Complete(church.Server, church.Database, church.User, church.Password))
            {
                Add(list, "ChurchProfile", church.Id, church.Server, church.Database, church.User, church.Password);
            }
        }
        return list;
    }

    /// <summary>"host:port" into its parts; the port is 3306 when missing or not a valid number.</summary>
    public static void SplitHostAndPort(string server, out string host, out int port)
    {
        string text = (server ?? string.Empty).Trim();
        port = 3306;
        int colon = text.LastIndexOf(':');
        // An IPv6 address has colons of its own; only a bracketed one, or one colon, carries a port.
        if (colon > 0 && (text.IndexOf(':') == colon || text.StartsWith("[", StringComparison.Ordinal) && text[colon - 1] == ']'))
        {
            string portText = text.Substring(colon + 1);
            host = text.Substring(0, colon);
            if (int.TryParse(portText, NumberStyles.None, CultureInfo.InvariantCulture, out int parsed) && parsed > 0 && parsed <= 65535)
            {
                port = parsed;
            }
        }
        else
        {
            host = text;
        }
        if (host.StartsWith("[", StringComparison.Ordinal) && host.EndsWith("]", StringComparison.Ordinal))
        {
            host = host.Substring(1, host.Length - 2);
        }
    }

    private static void Add(List<SavedLoginCandidate> list, string source, int churchId, string server, string database, string user, string password)
    {
        foreach (SavedLoginCandidate existing in list)
        {
            if (existing.ChurchId == churchId
                && SameDatabase(existing.Server, existing.Database, server, database)
                && string.Equals(existing.User, (user ?? string.Empty).Trim(), StringComparison.Ordinal)
                && string.Equals(existing.Password, password ?? string.Empty, StringComparison.Ordinal))
            {
                return;
            }
        }
        list.Add(new SavedLoginCandidate
        {
            Source = source,
            ChurchId = churchId,
            Server = (server ?? string.Empty).Trim(),
            Database = (database ?? string.Empty).Trim(),
            User = (user ?? string.Empty).Trim(),
            Password = password ?? string.Empty,
        });
    }

    private static bool SameDatabase(string server, string database, string otherServer, string otherDatabase)
    {
        SplitHostAndPort(server, out string host, out int port);
        SplitHostAndPort(otherServer, out string otherHost, out int otherPort);
        return host.Equals(otherHost, StringComparison.OrdinalIgnoreCase) && port == otherPort
            && string.Equals((database ?? string.Empty).Trim(), (otherDatabase ?? string.Empty).Trim(), StringComparison.Ordinal);
    }

    private static bool Complete(string server, string database, string user, string password)
    {
        return !Blank(server) && !Blank(database) && !Blank(user) && !string.IsNullOrEmpty(password);
    }

    private static bool Blank(string text) => string.IsNullOrWhiteSpace(text);
}
