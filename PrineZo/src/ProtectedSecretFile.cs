using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// A small settings object kept as JSON sealed to this machine (DPAPI, local machine scope) in
/// the LorleVel data folder, so another PC cannot read the copy.
/// </summary>
public static class ProtectedSecretFile
{
    /// <summary>The object saved at <paramref name="path"/>; null when there is none or it cannot be opened here.</summary>
    public static T? Read<T>(string path, byte[] entropy) where T : class
    {
        string file = PrineZoDataFolder.ResolveReadPath(path);
        try
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return null;
            byte[] sealedBytes = File.ReadAllBytes(file);
            if (sealedBytes.Length == 0) return null;
            byte[] plain = ProtectedData.Unprotect(sealedBytes, entropy, DataProtectionScope.LocalMachine);
            return JsonSerializer.Deserialize<T>(Encoding.UTF8.GetString(plain));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or CryptographicException or JsonException)
        {
            SimpleFileLogger.LogWarning("A protected settings file could not be read. " + Path.GetFileName(file) + " " + ex.Message);
            return null;
        }
    }

    /// <summary>Seals and saves <paramref name="value"/> under <paramref name="relativeName"/> in the data folder.</summary>
    public static bool TryWrite<T>(string relativeName, T value, byte[] entropy)
    {
        try
        {
            byte[] plain = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value));
            byte[] sealedBytes = ProtectedData.Protect(plain, entropy, DataProtectionScope.LocalMachine);
            return PrineZoDataFolder.TryWriteBytes(relativeName, sealedBytes);
        }
        catch (CryptographicException ex)
        {
            SimpleFileLogger.LogWarning("A protected settings file could not be sealed. " + relativeName + " " + ex.Message);
            return false;
        }
    }
}
