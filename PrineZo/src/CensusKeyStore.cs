/*
 * Keeps the Census data API key as a DPAPI-protected file in the app's data folder, and opens the
 * key sign-up page in the browser. Save cleans the key and encrypts it with machine scope and the
 * class entropy; Read finds the newest stored copy and decrypts it with the same entropy and
 * scope. Saving an empty key supersedes the stored file instead of writing an empty blob. Failures
 * are logged and turned into an empty string or false, never thrown.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo;

/// <summary>
/// Protects the US Census Bureau data API key on THIS PC with DPAPI, under its own file
/// name and entropy.
/// </summary>
[SupportedOSPlatform("windows")]
public static class CensusKeyStore
{
    private const string FileName = "census-api-key.bin";
    /// <summary>
    /// Read must use the same entropy that Save used; changing these bytes leaves saved keys
    /// unreadable, and Read then logs and returns empty.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("LorleVel-census-api-key-v1");

    public const string SignupUrl = "https://api.census.gov/data/key_signup.html";

    /// <summary>Opens the key sign-up page in the machine's own browser.</summary>
    public static void OpenSignupPage()
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(SignupUrl) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The Census key sign-up page could not be opened in the browser.", ex);
        }
    }

    public static string Read()
    {
        try
        {
            var path = PrineZoDataFolder.NewestExisting(FileName);
            if (!File.Exists(path)) return string.Empty;
            // LocalMachine scope lets any account on this PC decrypt the file, while a copy moved
            // to another machine cannot be decrypted.
            var plain = ProtectedData.Unprotect(File.ReadAllBytes(path), Entropy, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(plain).Trim();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The Census API key could not be read on this PC.", ex);
            return string.Empty;
        }
    }

    public static bool Save(string key)
    {
        var clean = CensusNeighborhoods.CleanKey(key);
        try
        {
            // An empty cleaned key means clear the stored key; this counts as success.
            if (clean.Length == 0)
            {
                PrineZoDataFolder.TrySupersede(FileName);
                return true;
            }
            var protectedBlob = ProtectedData.Protect(Encoding.UTF8.GetBytes(clean), Entropy, DataProtectionScope.LocalMachine);
            // The write's own result is returned, so a failed write reports false without
            // throwing.
            return PrineZoDataFolder.TryWriteBytes(FileName, protectedBlob);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The Census API key could not be saved on this PC.", ex);
            return false;
        }
    }
}
