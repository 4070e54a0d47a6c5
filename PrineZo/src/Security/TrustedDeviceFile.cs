using System;
using System.Globalization;
using System.IO;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo.Security;

/// <summary>The signed-in device's memory of its two-step trust, sealed to the Windows account.</summary>
/// <remarks>
/// Stands beside Remember me and keeps the same rules: ProtectedData seals it to the Windows account so another
/// user of this machine cannot open it, and any failure here simply leaves the two-step prompt in place.
/// </remarks>
[SupportedOSPlatform("windows")]
public static class TrustedDeviceFile
{
    private const string FileName = "second-step-device.bin";

    public static string ReadToken(int userId)
    {
        try
        {
            var path = Path.Combine(PrineZoDataFolder.UserDirectory, FileName);
            if (!File.Exists(path)) return string.Empty;
            var sealed_ = File.ReadAllBytes(path);
            // The same entropy must be given here as when sealing, or the unseal fails and no
            // token is returned.
            var bytes = ProtectedData.Unprotect(sealed_, Entropy(), DataProtectionScope.CurrentUser);
            var text = Encoding.UTF8.GetString(bytes);
            CryptographicOperations.ZeroMemory(bytes);
            var held = text.Split('\n');
            // The file names the person it was sealed for, so one family member never inherits another's trust.
            if (held.Length < 2 || !int.TryParse(held[0], out var sealedFor) || sealedFor != userId) return string.Empty;
            // Only the second line is the token; the first is the user id it was sealed for.
            return held[1].Trim();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public static bool TrySave(int userId, string token)
    {
        // Nothing is written for a missing user or a blank token, and the caller learns so from
        // false.
        if (userId <= 0 || string.IsNullOrWhiteSpace(token)) return false;
        try
        {
            Directory.CreateDirectory(PrineZoDataFolder.UserDirectory);
            // Stored as "userId\ntoken", the layout ReadToken splits on.
            var bytes = Encoding.UTF8.GetBytes(userId.ToString(CultureInfo.InvariantCulture) + "\n" + token.Trim());
            var sealed_ = ProtectedData.Protect(bytes, Entropy(), DataProtectionScope.CurrentUser);
            CryptographicOperations.ZeroMemory(bytes);
            // Overwrites any earlier file, so only the latest account's trust is kept on this
            // machine.
            File.WriteAllBytes(Path.Combine(PrineZoDataFolder.UserDirectory, FileName), sealed_);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void Clear()
    {
        try
        {
            var path = Path.Combine(PrineZoDataFolder.UserDirectory, FileName);
            if (File.Exists(path)) File.Delete(path);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Changing this text makes every file already sealed unreadable, which sends everyone back to
    /// the two-step prompt.
    /// </summary>
    private static byte[] Entropy() => Encoding.UTF8.GetBytes("LorleVel-second-step-device-v1");
}
