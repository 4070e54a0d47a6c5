using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace LorleVel.HostedDb;

/// <summary>One purchase in the license customer register.</summary>
public sealed class LicenseCustomerRecord
{
    public string Church { get; set; } = string.Empty;
    public string ContactName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string PurchaseDate { get; set; } = string.Empty;
    public string OrderNumber { get; set; } = string.Empty;
    public string LicenseId { get; set; } = string.Empty;
    public string SupportThrough { get; set; } = string.Empty;
    public string SupportNumber { get; set; } = string.Empty;
    public string LicenseFile { get; set; } = string.Empty;
    public string Language { get; set; } = string.Empty;
    public bool Emailed { get; set; }
    public string CreatedUtc { get; set; } = string.Empty;
}

/// <summary>
/// Field sealing for the license register: each field through SecretBox under the master key, and
/// a keyed hash as the lookup index.
/// </summary>
public static class LicenseFieldCipher
{
    /// <summary>The index key, derived from the master key.</summary>
    public static byte[] LookupKey(byte[] masterKey)
        => HMACSHA256.HashData(masterKey, Encoding.UTF8.GetBytes("lorlevel-license-lookup-v1"));

    /// <summary>64 lower-case hex characters, or empty for a blank value.</summary>
    public static string Index(byte[] lookupKey, string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        return Convert.ToHexString(HMACSHA256.HashData(lookupKey, Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
    }

    public static string Protect(string? plain, byte[] masterKey) => SecretBox.Encrypt(plain ?? string.Empty, masterKey);

    public static string Open(string? stored, byte[] masterKey) => SecretBox.Decrypt(stored ?? string.Empty, masterKey);
}

/// <summary>Which database endpoints are reached over the network, where TLS checks the certificate name.</summary>
public static class HostedEndpointTls
{
    /// <summary>False for this machine (loopback), true for any other host.</summary>
    public static bool ChecksCertificateName(string host)
    {
        var name = (host ?? string.Empty).Trim();
        if (name.Length == 0 || string.Equals(name, "localhost", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return !(IPAddress.TryParse(name, out var address) && IPAddress.IsLoopback(address));
    }
}
