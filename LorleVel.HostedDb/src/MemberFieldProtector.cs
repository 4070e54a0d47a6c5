using System.Security.Cryptography;
using System.Text;
using MySqlConnector;

namespace LorleVel.HostedDb;

public sealed class MemberFieldException : Exception
{
    public MemberFieldException(string message) : base(message)
    {
    }

    public MemberFieldException(string message, Exception inner) : base(message, inner)
    {
    }
}

/// <summary>
/// The church's member data key: an encryption key and a search key.
/// </summary>
public sealed class MemberFieldKeys
{
    public byte[] Aes { get; }

    public byte[] Hmac { get; }

    private MemberFieldKeys(byte[] aes, byte[] hmac)
    {
        Aes = aes;
        Hmac = hmac;
    }

    /// <summary>
    /// 64 random bytes give two independent 32-byte keys: the first half for encryption, the second
    /// for search.
    /// </summary>
    public static MemberFieldKeys Generate() => FromMaterial(RandomNumberGenerator.GetBytes(64));

    /// <summary>The saved 64-byte material: encryption key, then search key.</summary>
    public static MemberFieldKeys FromMaterial(byte[] material)
    {
        if (material == null || material.Length != 64)
        {
            throw new MemberFieldException("The member data key is not a 64-byte church key.");
        }

        // The range operator copies each half, so later changes to the caller's array do not reach
        // these keys.
        return new MemberFieldKeys(material[..32], material[32..]);
    }

    public byte[] Material()
    {
        var material = new byte[64];
        Buffer.BlockCopy(Aes, 0, material, 0, 32);
        Buffer.BlockCopy(Hmac, 0, material, 32, 32);
        return material;
    }

    /// <summary>The one file that lets the whole church be opened again, kept only by the church.</summary>
    public string ToRecoveryText() =>
        "LorleVel member data recovery key\n" +
        "Version: 1\n" +
        "Do not email this file to LorleVel or to support.\n" +
        "Key: " + Convert.ToBase64String(Material()) + "\n";

    public static bool TryParseRecovery(string? text, out MemberFieldKeys keys)
    {
        keys = null!;
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }

        string? encoded = null;
        // Carriage returns are removed first so Windows line endings parse. If several Key lines
        // appear, the last one wins.
        foreach (var line in text.Replace("\r", string.Empty, StringComparison.Ordinal).Split('\n'))
        {
            var trimmed = line.Trim();
            if (trimmed.StartsWith("Key:", StringComparison.OrdinalIgnoreCase))
            {
                encoded = trimmed[4..].Trim();
            }
        }

        // A file that is only the key, without the labelled line, still opens.
        if (string.IsNullOrWhiteSpace(encoded))
        {
            // A labelled line with an empty value also falls back to the whole text, which then
            // fails to decode and returns false.
            encoded = text.Trim();
        }

        try
        {
            keys = FromMaterial(Convert.FromBase64String(encoded));
            return true;
        }
        catch (Exception ex) when (ex is FormatException or MemberFieldException)
        {
            keys = null!;
            return false;
        }
    }
}
