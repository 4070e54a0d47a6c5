using System;
using System.Security.Cryptography;

namespace LorleVel.HostedDb;

/// <summary>A sealed package in hand: the ciphertext blob, its SHA-256, and the per-package key
/// wrapped with the church's master key.</summary>
public readonly record struct SealedPackage(byte[] Blob, string Sha256, byte[] WrappedKey);

/// <summary>Encrypt and decrypt the package zip with AES-GCM. A fresh per-package key encrypts the zip;
/// the church's master key encrypts that per-package key (the "wrapped key").</summary>
public static class ServicePackageCrypto
{
    /// <summary>
    /// The blob is laid out as: magic(4) + nonce(12) + tag(16) + ciphertext. The ciphertext is the
    /// same length as the zip, so a 1,000-byte zip seals to 1,032 bytes.
    /// </summary>
    public static ReadOnlySpan<byte> Magic => "SWP1"u8;

    public static byte[] NewKey()
    {
        var key = new byte[32];
        RandomNumberGenerator.Fill(key);
        return key;
    }

    /// <summary>Lower-case hex SHA-256 of the data.</summary>
    public static string Sha256Hex(byte[] data) =>
        Convert.ToHexString(SHA256.HashData(data ?? Array.Empty<byte>())).ToLowerInvariant();

    /// <summary>Hash a pairing token for storage, with the same hex encoding as Sha256Hex.</summary>
    public static string HashToken(string token) =>
        string.IsNullOrWhiteSpace(token)
            ? string.Empty
            : Sha256Hex(System.Text.Encoding.UTF8.GetBytes(token.Trim()));

    /// <summary>
    /// A new package key is made for every call. Only its wrapped form leaves this method, and the
    /// plain key is zeroed in finally.
    /// </summary>
    public static SealedPackage Seal(byte[] plainZip, byte[] churchKey)
    {
        var packageKey = NewKey();
        try
        {
            var nonce = new byte[12];
            RandomNumberGenerator.Fill(nonce);
            var cipher = new byte[plainZip.Length];
            var tag = new byte[16];
            using (var aes = new AesGcm(packageKey, tagSizeInBytes: 16))
            {
                aes.Encrypt(nonce, plainZip, cipher, tag);
            }

            var blob = new byte[Magic.Length + nonce.Length + tag.Length + cipher.Length];
            Magic.CopyTo(blob);
            nonce.CopyTo(blob.AsSpan(Magic.Length));
            tag.CopyTo(blob.AsSpan(Magic.Length + nonce.Length));
            cipher.CopyTo(blob.AsSpan(Magic.Length + nonce.Length + tag.Length));

            var wrapped = WrapKey(packageKey, churchKey);
            // Sha256 is taken over the whole sealed blob, header included, not over the plain zip.
            return new SealedPackage(blob, Sha256Hex(blob), wrapped);
        }
        finally
        {
            CryptographicOperations.ZeroMemory(packageKey);
        }
    }

    public static bool TryOpen(byte[] blob, byte[] wrappedKey, byte[] churchKey,
        out byte[] plain, out string error)
    {
        plain = Array.Empty<byte>();
        error = string.Empty;
        // 32 bytes is the shortest possible blob: 4 + 12 + 16 with an empty ciphertext.
        if (blob is null || blob.Length < Magic.Length + 12 + 16 || wrappedKey is null
            || wrappedKey.Length < 12 + 16 || churchKey is null)
        {
            error = "The package is incomplete.";
            return false;
        }

        if (!blob.AsSpan(0, Magic.Length).SequenceEqual(Magic))
        {
            error = "The package is not a LorleVel service package.";
            return false;
        }

        byte[] packageKey;
        try
        {
            // A wrong church key fails here with a GCM tag mismatch, so it is reported separately
            // from a changed blob.
            packageKey = UnwrapKey(wrappedKey, churchKey);
        }
        catch (CryptographicException)
        {
            error = "The package key does not match this church.";
            return false;
        }

        try
        {
            var offset = Magic.Length;
            var nonce = blob.AsSpan(offset, 12).ToArray(); offset += 12;
            var tag = blob.AsSpan(offset, 16).ToArray(); offset += 16;
            var cipher = blob.AsSpan(offset).ToArray();
            plain = new byte[cipher.Length];
            using var aes = new AesGcm(packageKey, tagSizeInBytes: 16);
            aes.Decrypt(nonce, cipher, tag, plain);
            return true;
        }
        catch (CryptographicException)
        {
            // Plain is cleared so that partly decrypted output is never handed back after a tag
            // failure.
            plain = Array.Empty<byte>();
            error = "The package was changed or the key is wrong.";
            return false;
        }
        finally
        {
            CryptographicOperations.ZeroMemory(packageKey);
        }
    }

    /// <summary>churchKey is the master key. Returns nonce(12) + tag(16) + wrappedKeyCipherText.</summary>
    public static byte[] WrapKey(byte[] packageKey, byte[] churchKey)
    {
        var nonce = new byte[12];
        RandomNumberGenerator.Fill(nonce);
        var ciphertext = new byte[packageKey.Length];
        var tag = new byte[16];
        using (var aes = new AesGcm(NormalizeKey(churchKey), tagSizeInBytes: 16))
        {
            aes.Encrypt(nonce, packageKey, ciphertext, tag);
        }

        var wrapped = new byte[nonce.Length + tag.Length + ciphertext.Length];
        nonce.CopyTo(wrapped, 0);
        tag.CopyTo(wrapped, nonce.Length);
        ciphertext.CopyTo(wrapped, nonce.Length + tag.Length);
        return wrapped;
    }

    /// <summary>
    /// This expects the nonce(12) + tag(16) + ciphertext layout from WrapKey. A 32-byte package key
    /// wraps to 60 bytes.
    /// </summary>
    public static byte[] UnwrapKey(byte[] wrapped, byte[] churchKey)
    {
        // A wrapped key shorter than its nonce and tag fails as a wrong key does.
        if (wrapped.Length < 12 + 16) throw new CryptographicException("The wrapped key is too short.");
        var nonce = wrapped.AsSpan(0, 12).ToArray();
        var tag = wrapped.AsSpan(12, 16).ToArray();
        var ciphertext = wrapped.AsSpan(28).ToArray();
        var plain = new byte[ciphertext.Length];
        using var aes = new AesGcm(NormalizeKey(churchKey), tagSizeInBytes: 16);
        aes.Decrypt(nonce, ciphertext, tag, plain);
        return plain;
    }

    /// <summary>Derive a 32-byte key as the SHA-256 of the master key bytes.</summary>
    public static byte[] KeyFromMaster(byte[] masterKey) =>
        SHA256.HashData(masterKey ?? Array.Empty<byte>());

    /// <summary>A 32-byte key is used as it is; anything else is hashed down to 32 bytes.</summary>
    private static byte[] NormalizeKey(byte[] churchKey) =>
        churchKey.Length == 32 ? churchKey : SHA256.HashData(churchKey);
}
