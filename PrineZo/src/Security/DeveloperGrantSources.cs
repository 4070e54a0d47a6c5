using System.IO;
using System.Text.Json;

namespace PrineZo.Security;

/// <summary>
/// Developer access granted outside the user's own database flag: by the church the user signs in
/// to, or by the Grok account on the user's record. The grants are read once at startup from
/// developer-grants.json beside the Developer Tools settings; with no file nothing is granted.
/// </summary>
public static class DeveloperGrantSources
{
    public const string FileName = "developer-grants.json";

    private sealed class GrantFile
    {
        /// <summary>A user name granted while the named church is the active one.</summary>
        public List<ChurchGrant> Churches { get; set; } = new();

        /// <summary>Grok accounts whose users are developers in every church.</summary>
        public List<string> GrokAccounts { get; set; } = new();
    }

    private sealed class ChurchGrant
    {
        public string Church { get; set; } = string.Empty;
        public string User { get; set; } = string.Empty;
    }

    private static readonly object Gate = new();
    private static GrantFile _grants = new();

    public static string FilePath => Path.Combine(Path.GetDirectoryName(DeveloperSettingsStore.DefaultPath) ?? string.Empty, FileName);

    public static void Load()
    {
        GrantFile loaded = new();
        try
        {
            if (File.Exists(FilePath))
            {
                loaded = JsonSerializer.Deserialize<GrantFile>(File.ReadAllText(FilePath),
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new GrantFile();
            }
        }
        catch (Exception ex)
        {
            // An unreadable file grants nothing.
            SimpleFileLogger.LogWarning("The developer grants file could not be read; no extra developer access is given.", ex);
            loaded = new GrantFile();
        }
        lock (Gate)
        {
            _grants = loaded;
        }
    }

    /// <summary>True when either source grants the user developer access.</summary>
    public static bool Grants(string userName, out bool byChurchName, out bool byGrokAccount)
    {
        byChurchName = false;
        byGrokAccount = false;
        string name = (userName ?? string.Empty).Trim();
        if (name.Length == 0)
            return false;

        GrantFile grants;
        lock (Gate)
        {
            grants = _grants;
        }

        if (grants.Churches.Count > 0)
        {
            string church = ChurchTenantService.Instance.ChurchNameOrDefault.Trim();
            byChurchName = grants.Churches.Any(grant =>
                string.Equals((grant.Church ?? string.Empty).Trim(), church, StringComparison.OrdinalIgnoreCase)
                && string.Equals((grant.User ?? string.Empty).Trim(), name, StringComparison.OrdinalIgnoreCase));
        }

        if (grants.GrokAccounts.Count > 0)
        {
            DeveloperRosterEntry entry = new UsersDatabase().ListDeveloperRoster()
                .FirstOrDefault(row => string.Equals(row.Username, name, StringComparison.OrdinalIgnoreCase));
            string account = (entry?.GrokAccount ?? string.Empty).Trim();
            byGrokAccount = account.Length > 0
                && grants.GrokAccounts.Any(grok => string.Equals((grok ?? string.Empty).Trim(), account, StringComparison.OrdinalIgnoreCase));
        }

        return byChurchName || byGrokAccount;
    }

    public static void LogGrant(string userName, bool byDatabase, bool byChurchName, bool byGrokAccount)
    {
        var sources = new List<string>();
        if (byDatabase) sources.Add("user record");
        if (byChurchName) sources.Add("church name");
        if (byGrokAccount) sources.Add("Grok account");
        SimpleFileLogger.LogInfo("Developer access for '" + userName + "' from " + string.Join(", ", sources)
            + ", PC " + Environment.MachineName + ".");
    }
}
