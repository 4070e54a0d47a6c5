namespace PrineZo;

/// <summary>
/// License public keys.
///
/// A license is proof of a PURCHASE: the signed file names its customer and features and
/// carries a signature that only the matching private key can make. This type only holds
/// the public halves; it never signs and never sees a private key.
///
/// Two keys are trusted, and a license signed by EITHER of them counts. The public keys are
/// not secrets: anyone running the program can read them, which is what lets the check work
/// offline.
/// </summary>
public static class PrineZoLicenseKeys
{
    /// <summary>Base64 P-256 public key.</summary>
    public const string PublicKey =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAE73c/dFDqibiY6LzOSOV7c9yT/ntp9lzYc0pn7BvZsEgs0xff0j67LKv0jT2Svt/rIeuiPOcHAaXQvFTnAitLqQ==";

    /// <summary>Base64 P-256 public key of the seller's server signing key.</summary>
    public const string ServerPublicKey =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEgxZ/LsjWgQ7bdk7nzDGjgDheSKalPXY8PKgClHSWmaBAwJiOBnsYdIa4fWoq7sotqcNsMfXZq8E4sdm3Cjrzjg==";

    /// <summary>Every seller key this program accepts as proof of a purchase.</summary>
    public static IReadOnlyList<string> TrustedPublicKeys =>
        new[] { PublicKey, ServerPublicKey }
            .Where(IsRealKey)
            .ToArray();

    /// <summary>True once any trusted public key is built in. False on a build with no key at
    /// all, which turns the license gate off.</summary>
    public static bool IsArmed => TrustedPublicKeys.Count > 0;

    /// <summary>
    /// Blank values, the paste placeholder, and anything of 40 characters or fewer are not counted
    /// as keys. When no key remains, IsArmed turns the gate off.
    /// </summary>
    private static bool IsRealKey(string key)
    {
        if (string.IsNullOrWhiteSpace(key)) return false;
        if (key.Contains("PASTE_PRINEZO_LICENSE_PUBLIC_KEY", StringComparison.Ordinal)) return false;
        return key.Length > 40;
    }
}
