using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PrineZo;

/// <summary>The website hosts the setup window offers, with their usual SFTP port.</summary>
public static class WebsiteHostCatalog
{
    private static readonly WebsiteHostChoice[] Hosts =
    {
        Host("lorlevel", "WebsiteSetup_HostLorleVel_Text", 0, needsSignIn: false),
        Host("bluehost", "WebsiteSetup_HostBluehost_Text", 22),
        Host("hostinger", "WebsiteSetup_HostHostinger_Text", 65002),
        Host("wpengine", "WebsiteSetup_HostWpEngine_Text", 2222),
        Host("other", "WebsiteSetup_HostOther_Text", 22, usesKeyFile: true),
        Host("godaddy-cpanel", "WebsiteSetup_HostGoDaddyCpanel_Text", 22),
        Host("hostgator", "WebsiteSetup_HostHostGator_Text", 2222),
        Host("dreamhost", "WebsiteSetup_HostDreamHost_Text", 22),
        Host("kinsta", "WebsiteSetup_HostKinsta_Text", 0),
        Host("godaddy-managed", "WebsiteSetup_HostGoDaddyManaged_Text", 22),
        Host("siteground", "WebsiteSetup_HostSiteGround_Text", 18765, usesKeyFile: true),
        Host("ionos", "WebsiteSetup_HostIonos_Text", 22),
        Host("wordpresscom", "WebsiteSetup_HostWordPressCom_Text", 22),
    };

    private static WebsiteHostChoice Host(string id, string labelKey, int port, bool needsSignIn = true, bool usesKeyFile = false)
        => new WebsiteHostChoice
        {
            Id = id,
            LabelKey = labelKey,
            StepsKey = "WebsiteSetup_Steps_" + id.Replace("-", string.Empty),
            Port = port,
            NeedsSignIn = needsSignIn,
            UsesKeyFile = usesKeyFile
        };

    public static IReadOnlyList<WebsiteHostChoice> All => Hosts;

    /// <summary>The host with this id (exact match), or null.</summary>
    public static WebsiteHostChoice? Find(string? id)
        => Hosts.FirstOrDefault(host => string.Equals(host.Id, id, StringComparison.Ordinal));
}

/// <summary>The connection test of the website setup window.</summary>
public static class WebsiteSftpWork
{
    /// <summary>Folders a host usually keeps the WordPress site in, searched in this order.</summary>
    public static readonly string[] SiteFolders = { ".", "public_html", "www", "htdocs", "html", "public", "httpdocs", "web" };

    /// <summary>
    /// Signs in and looks for the WordPress site (its wp-config.php). Ok with the folder found,
    /// or a code: need-fields, password, unreachable or no-wordpress.
    /// </summary>
    public static WebsiteSftpOutcome Test(WebsiteSftpLogin login, IWebsiteFiles files)
    {
        if (login == null || string.IsNullOrWhiteSpace(login.Host) || string.IsNullOrWhiteSpace(login.User)
            || (string.IsNullOrEmpty(login.Password) && string.IsNullOrWhiteSpace(login.KeyPath)))
        {
            return new WebsiteSftpOutcome { Code = "need-fields" };
        }

        WebsiteConnectResult connected = files.Connect(login);
        if (connected == null || !connected.Ok)
        {
            string code = connected?.Code ?? string.Empty;
            return new WebsiteSftpOutcome { Code = code == "password" ? "password" : "unreachable" };
        }

        foreach (string folder in SiteFolders)
        {
            IReadOnlyList<string> names;
            try
            {
                names = files.List(folder);
            }
            catch (Exception)
            {
                // A folder the host does not have is simply skipped.
                continue;
            }
            if (names != null && names.Any(name => string.Equals(Path.GetFileName(name.TrimEnd('/')), "wp-config.php", StringComparison.OrdinalIgnoreCase)))
            {
                return new WebsiteSftpOutcome { Ok = true, Code = "ok", Folder = folder };
            }
        }
        return new WebsiteSftpOutcome { Code = "no-wordpress" };
    }
}

/// <summary>A typed website password kept for this session only (Remember off).</summary>
public static class WebsiteSftpPasswordMemory
{
    private static readonly Dictionary<int, string> Kept = new Dictionary<int, string>();
    private static readonly object Gate = new object();

    public static void Keep(int churchId, string password)
    {
        lock (Gate) Kept[churchId] = password ?? string.Empty;
    }

    public static void Clear(int churchId)
    {
        lock (Gate) Kept.Remove(churchId);
    }

    public static string Get(int churchId)
    {
        lock (Gate) return Kept.TryGetValue(churchId, out string password) ? password : string.Empty;
    }
}

/// <summary>The website SFTP sign-in per church, in the app's data folder; the password is kept in the secret store.</summary>
public static class WebsiteSftpSettingsStore
{
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
    };

    public static string FileName(int churchId) => "website-sftp-" + churchId.ToString(CultureInfo.InvariantCulture) + ".json";

    public static WebsiteSftpSettings Read(int churchId)
    {
        try
        {
            string path = PrineZoDataFolder.NewestExisting(FileName(churchId));
            if (!File.Exists(path)) return new WebsiteSftpSettings();
            return JsonSerializer.Deserialize<WebsiteSftpSettings>(File.ReadAllText(path), JsonOptions) ?? new WebsiteSftpSettings();
        }
        catch (Exception)
        {
            return new WebsiteSftpSettings();
        }
    }

    public static bool TrySave(int churchId, WebsiteSftpSettings settings)
    {
        if (settings == null) return false;
        return PrineZoDataFolder.TryWriteText(FileName(churchId), JsonSerializer.Serialize(settings, JsonOptions));
    }

    /// <summary>The password these settings sign in with: the stored one when remembered, else this session's.</summary>
    public static string PasswordFor(int churchId, WebsiteSftpSettings settings)
    {
        if (settings != null && settings.Remember)
        {
            string stored = ChurchSecretStore.Read("website-sftp-password", churchId);
            if (!string.IsNullOrEmpty(stored)) return stored;
        }
        return WebsiteSftpPasswordMemory.Get(churchId);
    }
}
