using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// The application settings that are secrets (passwords, keys, tokens; see
/// ErrorReportMailer.IsSecretName) and the church profiles' database passwords, kept out of the
/// plain user.config and church-profiles file in app-secrets.bin, sealed for this PC.
/// </summary>
public static class AppSettingsSecretStore
{
    private const string FileName = "app-secrets.bin";
    private const string ChurchPasswordPrefix = "church-password:";
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("PrineZo-app-secrets-v1");
    private static readonly object Gate = new();

    /// <summary>The secret settings by setting name; empty when nothing is stored or the file cannot be read.</summary>
    public static Dictionary<string, string> ReadSettings()
    {
        var settings = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (KeyValuePair<string, string> pair in ReadAll())
        {
            if (!pair.Key.StartsWith(ChurchPasswordPrefix, StringComparison.Ordinal))
            {
                settings[pair.Key] = pair.Value;
            }
        }
        return settings;
    }

    /// <summary>Every value kept here, for scrubbing secrets out of error reports.</summary>
    public static IEnumerable<string> ReadAllValues()
    {
        return ReadAll().Values.Where(value => !string.IsNullOrEmpty(value)).ToList();
    }

    /// <summary>Keeps one secret setting; an empty value removes it.</summary>
    public static bool TryPut(string name, string value)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return false;
        }
        return Update(all =>
        {
            if (string.IsNullOrEmpty(value))
            {
                all.Remove(name);
            }
            else
            {
                all[name] = value;
            }
        });
    }

    /// <summary>Keeps every secret setting of the App Settings data.</summary>
    public static bool TryStore(FormApplicationSettings.SettingsData data)
    {
        if (data == null)
        {
            return false;
        }
        return Update(all =>
        {
            foreach (PropertyInfo property in SecretProperties(data.GetType()))
            {
                string value = property.GetValue(data) as string;
                if (string.IsNullOrEmpty(value))
                {
                    all.Remove(property.Name);
                }
                else
                {
                    all[property.Name] = value;
                }
            }
        });
    }

    /// <summary>Puts the kept secrets into the App Settings data, in place of what the plain settings held.</summary>
    public static void Overlay(FormApplicationSettings.SettingsData data)
    {
        if (data == null)
        {
            return;
        }
        Dictionary<string, string> settings = ReadSettings();
        foreach (PropertyInfo property in SecretProperties(data.GetType()))
        {
            if (settings.TryGetValue(property.Name, out string value) && !string.IsNullOrEmpty(value))
            {
                property.SetValue(data, value);
            }
        }
    }

    /// <summary>
    /// Moves secret values still sitting in the plain user.config into this store, then blanks
    /// them there. A value is blanked only once the store holds it.
    /// </summary>
    public static void MigratePlainUserSettings()
    {
        if (!UserSettingsWriteGate.AllowsWrite)
        {
            return;
        }
        var plain = new Dictionary<string, string>(StringComparer.Ordinal);
        Properties.Settings settings = Properties.Settings.Default;
        foreach (SettingsProperty property in settings.Properties)
        {
            if (property.PropertyType == typeof(string) && ErrorReportMailer.IsSecretName(property.Name)
                && settings[property.Name] is string value && value.Length > 0)
            {
                plain[property.Name] = value;
            }
        }
        if (plain.Count == 0)
        {
            return;
        }
        if (!Update(all =>
            {
                foreach (KeyValuePair<string, string> pair in plain)
                {
                    all[pair.Key] = pair.Value;
                }
            }))
        {
            return;
        }
        foreach (string name in plain.Keys)
        {
            settings[name] = string.Empty;
        }
        settings.Save();
    }

    /// <summary>A church profile's database password kept here, or empty.</summary>
    public static string ReadChurchPassword(int tenantId)
    {
        return ReadAll().TryGetValue(ChurchPasswordPrefix + tenantId.ToString(CultureInfo.InvariantCulture), out string value)
            ? value ?? string.Empty
            : string.Empty;
    }

    /// <summary>
    /// Keeps the church profiles' database passwords: each church in <paramref name="everyTenant"/>
    /// gets its password (or none), and a church no longer listed loses its entry.
    /// </summary>
    public static bool TrySaveChurchPasswords(IReadOnlyDictionary<int, string> passwords, IReadOnlyCollection<int> everyTenant)
    {
        var tenants = new HashSet<int>(everyTenant ?? Array.Empty<int>());
        return Update(all =>
        {
            foreach (string key in all.Keys.Where(key => key.StartsWith(ChurchPasswordPrefix, StringComparison.Ordinal)).ToList())
            {
                if (!int.TryParse(key.Substring(ChurchPasswordPrefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out int id)
                    || !tenants.Contains(id))
                {
                    all.Remove(key);
                }
            }
            foreach (int id in tenants)
            {
                string key = ChurchPasswordPrefix + id.ToString(CultureInfo.InvariantCulture);
                if (passwords != null && passwords.TryGetValue(id, out string password) && !string.IsNullOrEmpty(password))
                {
                    all[key] = password;
                }
                else
                {
                    all.Remove(key);
                }
            }
        });
    }

    private static IEnumerable<PropertyInfo> SecretProperties(Type type)
    {
        return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(property => property.PropertyType == typeof(string) && property.CanRead && property.CanWrite
                && ErrorReportMailer.IsSecretName(property.Name));
    }

    private static Dictionary<string, string> ReadAll()
    {
        lock (Gate)
        {
            try
            {
                string path = PrineZoDataFolder.NewestExisting(FileName);
                if (!File.Exists(path))
                {
                    return new Dictionary<string, string>(StringComparer.Ordinal);
                }
                byte[] plain = ProtectedData.Unprotect(File.ReadAllBytes(path), Entropy, DataProtectionScope.LocalMachine);
                return JsonSerializer.Deserialize<Dictionary<string, string>>(Encoding.UTF8.GetString(plain))
                    ?? new Dictionary<string, string>(StringComparer.Ordinal);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The protected app settings could not be read.", ex);
                return new Dictionary<string, string>(StringComparer.Ordinal);
            }
        }
    }

    private static bool Update(Action<Dictionary<string, string>> change)
    {
        lock (Gate)
        {
            try
            {
                Dictionary<string, string> all = new Dictionary<string, string>(ReadAll(), StringComparer.Ordinal);
                change(all);
                byte[] sealedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(all)), Entropy, DataProtectionScope.LocalMachine);
                return PrineZoDataFolder.TryWriteBytes(FileName, sealedBytes);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The protected app settings could not be saved.", ex);
                return false;
            }
        }
    }
}
