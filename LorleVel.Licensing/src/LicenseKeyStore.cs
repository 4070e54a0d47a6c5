/*
 * Creates the license-signing key pair and stores it encrypted at rest in one of two binary
 * layouts. Key material is serialized as a versioned JSON envelope, then sealed with AES-GCM under
 * either a 32-byte store secret, loaded from a systemd credential, a file or an environment value,
 * or a key derived by PBKDF2-SHA256 from a backup password. Both layouts share one writer and one
 * reader: magic bytes, a big-endian iteration count, an optional 16-byte salt, a 12-byte nonce, a
 * 16-byte tag and the ciphertext. Writes refuse paths inside git checkouts and restrict the file
 * to its owner where the platform allows.
 */
using System.Security.Cryptography;
using System.Text.Json;
using Standard.Licensing.Security.Cryptography;

namespace LorleVel.Licensing;

/// <summary>
/// The private key is held encrypted under PassPhrase, so both are needed to sign. PublicKey is the
/// text TryVerify takes.
/// </summary>
public sealed class LicenseKeyMaterial
{
    public string PrivateKey { get; init; } = "";
    public string PassPhrase { get; init; } = "";
    public string PublicKey { get; init; } = "";
}

/// <summary>
/// Creates, encrypts, and restores the license-signing key.
/// </summary>
public static class LicenseKeyStore
{
    /// <summary>
    /// Default PBKDF2 count for backups; WriteBackup and ReadBackup both reject counts below
    /// 100000.
    /// </summary>
    public const int BackupIterations = 600_000;

    /// <summary>
    /// Eight-byte prefixes that tell a store file from a backup; Decrypt rejects a body whose
    /// prefix differs from the one expected.
    /// </summary>
    private static readonly byte[] FileMagic = "SWLKEY01"u8.ToArray();
    private static readonly byte[] BackupMagic = "SWLKBK01"u8.ToArray();
    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// The pass phrase is 32 random bytes in Base64, 44 characters, so no person has to choose one.
    /// </summary>
    public static LicenseKeyMaterial Generate() =>
        GenerateWithPassphrase(Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)));

    public static LicenseKeyMaterial GenerateWithPassphrase(string passPhrase)
    {
        if (string.IsNullOrEmpty(passPhrase))
        {
            throw new InvalidOperationException("A pass phrase is required.");
        }

        // The private half leaves this method only in pass-phrase-encrypted form.
        var pair = KeyGenerator.Create().GenerateKeyPair();
        return new LicenseKeyMaterial
        {
            PrivateKey = pair.ToEncryptedPrivateKeyString(passPhrase),
            PassPhrase = passPhrase,
            PublicKey = pair.ToPublicKeyString(),
        };
    }

    /// <summary>The store key, Base64 text that decodes to exactly 32 bytes.</summary>
    public static byte[] KeyFromSecret(string? secret)
    {
        if (string.IsNullOrWhiteSpace(secret))
        {
            throw new InvalidOperationException("The license key secret is not configured.");
        }

        byte[] bytes;
        try
        {
            // Surrounding whitespace, such as a trailing newline in a secret file, is trimmed
            // before decoding.
            bytes = Convert.FromBase64String(secret.Trim());
        }
        catch (FormatException)
        {
            throw new InvalidOperationException("The license key secret is not valid base64.");
        }

        // AES-256-GCM needs exactly 32 bytes; 44 Base64 characters with one pad character decode
        // to that length.
        if (bytes.Length != 32)
        {
            throw new InvalidOperationException("The license key secret must decode to 32 bytes.");
        }

        return bytes;
    }

    /// <summary>
    /// Where a key lives: the systemd credential first, then the file, then the variable.
    /// </summary>
    public static byte[] LoadSecret(string? environmentValue, string? secretFile, string? credentialsDirectory)
    {
        // Sources are tried in order and the first present one is used even if invalid: a
        // malformed credential file throws rather than falling back to the file or variable. A
        // missing secret file is skipped silently.
        var credential = CredentialFile(credentialsDirectory);
        if (credential is not null)
        {
            return KeyFromSecret(File.ReadAllText(credential));
        }

        if (!string.IsNullOrWhiteSpace(secretFile) && File.Exists(secretFile))
        {
            return KeyFromSecret(File.ReadAllText(secretFile));
        }

        return KeyFromSecret(environmentValue);
    }

    public static void WriteEncrypted(string path, LicenseKeyMaterial material, byte[] key)
    {
        RefuseRepoPath(path);
        // Store files carry no salt and a zero iteration count; the 32-byte secret is the AES key
        // itself.
        var body = Encrypt(FileMagic, Encode(material), key, null, 0);
        WriteOwnerOnly(path, body);
    }

    /// <summary>
    /// Format, tag and envelope errors surface as CryptographicException here, unlike ReadBackup,
    /// which rewraps them.
    /// </summary>
    public static LicenseKeyMaterial ReadEncrypted(string path, byte[] key) =>
        Decode(Decrypt(File.ReadAllBytes(path), FileMagic, key, out _));

    public static void WriteBackup(string path, LicenseKeyMaterial material, string password, int iterations = BackupIterations)
    {
        RefuseRepoPath(path);
        if (string.IsNullOrEmpty(password))
        {
            throw new InvalidOperationException("A backup password is required.");
        }

        if (iterations < 100_000)
        {
            throw new InvalidOperationException("The backup needs at least 100000 PBKDF2 iterations.");
        }

        // A fresh 16-byte salt per backup, kept in the file, so the same password gives a
        // different key each time.
        var salt = RandomNumberGenerator.GetBytes(16);
        var derived = Derive(password, salt, iterations);
        var body = Encrypt(BackupMagic, Encode(material), derived, salt, iterations);
        WriteOwnerOnly(path, body);
    }

    public static LicenseKeyMaterial ReadBackup(string path, string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            throw new InvalidOperationException("A backup password is required.");
        }

        try
        {
            // The stored count and salt drive key derivation; the minimum count is checked only
            // after decryption succeeds.
            var plain = Decrypt(File.ReadAllBytes(path), BackupMagic, null, out var header, password);
            if (header.Iterations < 100_000)
            {
                throw new InvalidOperationException("This backup does not use a strong password hash.");
            }

            return Decode(plain);
        }
        catch (CryptographicException)
        {
            // Any CryptographicException, from a wrong password, wrong magic, short file or
            // incomplete envelope, becomes this same message.
            throw new InvalidOperationException("The password did not open this backup.");
        }
    }

    /// <summary>
    /// Walks from the target folder up to the filesystem root and throws if any ancestor holds a
    /// .git directory or a .git file, the latter as git uses for worktrees and submodules. An
    /// existing directory is checked from itself, otherwise from the parent, which need not exist
    /// yet.
    /// </summary>
    public static void RefuseRepoPath(string path)
    {
        var full = Path.GetFullPath(path);
        var folder = Directory.Exists(full) ? full : Path.GetDirectoryName(full);
        for (var dir = folder is null ? null : new DirectoryInfo(folder); dir is not null; dir = dir.Parent)
        {
            if (Directory.Exists(Path.Combine(dir.FullName, ".git")) || File.Exists(Path.Combine(dir.FullName, ".git")))
            {
                throw new InvalidOperationException("Refusing to write a license key inside a git checkout.");
            }
        }
    }

    /// <summary>
    /// Windows is left unchanged; elsewhere the mode becomes owner read and write only, 0600.
    /// </summary>
    public static void RestrictToOwner(string path)
    {
        if (OperatingSystem.IsWindows())
        {
            return;
        }

        File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
    }

    /// <summary>
    /// Looks for a file named license-key-secret; a blank directory or absent file yields null so
    /// LoadSecret moves on.
    /// </summary>
    private static string? CredentialFile(string? credentialsDirectory)
    {
        if (string.IsNullOrWhiteSpace(credentialsDirectory))
        {
            return null;
        }

        var candidate = Path.Combine(credentialsDirectory, "license-key-secret");
        return File.Exists(candidate) ? candidate : null;
    }

    /// <summary>
    /// Version 1 is written here and is the only version Decode accepts.
    /// </summary>
    private static byte[] Encode(LicenseKeyMaterial material) =>
        JsonSerializer.SerializeToUtf8Bytes(
            new Envelope { V = 1, PrivateKey = material.PrivateKey, PassPhrase = material.PassPhrase, PublicKey = material.PublicKey },
            JsonOptions);

    private static LicenseKeyMaterial Decode(byte[] plain)
    {
        var envelope = JsonSerializer.Deserialize<Envelope>(plain, JsonOptions);
        // A blank field is treated as a damaged file, not as an empty value.
        if (envelope is null
            || envelope.V != 1
            || string.IsNullOrWhiteSpace(envelope.PrivateKey)
            || string.IsNullOrWhiteSpace(envelope.PassPhrase)
            || string.IsNullOrWhiteSpace(envelope.PublicKey))
        {
            throw new CryptographicException("The license key file is not complete.");
        }

        return new LicenseKeyMaterial
        {
            PrivateKey = envelope.PrivateKey,
            PassPhrase = envelope.PassPhrase,
            PublicKey = envelope.PublicKey,
        };
    }

    /// <summary>
    /// Backup at 600000 iterations: 8 magic bytes, then 00 09 27 C0, then 16 salt, 12 nonce and 16
    /// tag bytes, then ciphertext as long as the JSON, 56 bytes plus the JSON. A store file omits
    /// the salt and writes 00 00 00 00, 40 bytes plus the JSON.
    /// </summary>
    private static byte[] Encrypt(byte[] magic, byte[] plain, byte[] key, byte[]? salt, int iterations)
    {
        RequireKey(key);
        // A new random nonce for every write, since GCM must not reuse one under the same key.
        var nonce = RandomNumberGenerator.GetBytes(12);
        var cipher = new byte[plain.Length];
        var tag = new byte[16];
        using var gcm = new AesGcm(key, 16);
        gcm.Encrypt(nonce, plain, cipher, tag);

        var saltLength = salt is null ? 0 : salt.Length;
        var body = new byte[magic.Length + 4 + saltLength + nonce.Length + tag.Length + cipher.Length];
        var at = 0;
        Buffer.BlockCopy(magic, 0, body, at, magic.Length); at += magic.Length;
        body[at++] = (byte)(iterations >> 24);
        body[at++] = (byte)(iterations >> 16);
        body[at++] = (byte)(iterations >> 8);
        body[at++] = (byte)iterations;
        if (salt is not null)
        {
            Buffer.BlockCopy(salt, 0, body, at, salt.Length); at += salt.Length;
        }

        Buffer.BlockCopy(nonce, 0, body, at, nonce.Length); at += nonce.Length;
        Buffer.BlockCopy(tag, 0, body, at, tag.Length); at += tag.Length;
        Buffer.BlockCopy(cipher, 0, body, at, cipher.Length);
        return body;
    }

    /// <summary>
    /// Values read from a backup header, handed back so ReadBackup can check the count.
    /// </summary>
    private readonly struct BackupHeader
    {
        public BackupHeader(int iterations, byte[] salt)
        {
            Iterations = iterations;
            Salt = salt;
        }

        public int Iterations { get; }

        public byte[] Salt { get; }
    }

    /// <summary>
    /// Reverses Encrypt. With a password it reads the 16-byte salt after the count and derives the
    /// key; without one it uses the caller's key and expects no salt. A wrong key or altered bytes
    /// makes GCM throw CryptographicException.
    /// </summary>
    private static byte[] Decrypt(byte[] body, byte[] magic, byte[]? key, out BackupHeader header, string? password = null)
    {
        header = default;
        // 40 bytes is the smallest valid store body: 8 magic, 4 count, 12 nonce, 16 tag and empty
        // ciphertext.
        if (body.Length < magic.Length + 4 + 12 + 16 || !body.AsSpan(0, magic.Length).SequenceEqual(magic))
        {
            throw new CryptographicException("The license key file is not in the expected format.");
        }

        var at = magic.Length;
        // Big-endian as in Encrypt; 00 09 27 C0 reads back as 600000.
        var iterations = (body[at] << 24) | (body[at + 1] << 16) | (body[at + 2] << 8) | body[at + 3];
        at += 4;

        var salt = Array.Empty<byte>();
        if (password is not null)
        {
            // Backups need 16 more bytes for the salt, 56 in all.
            if (body.Length < at + 16 + 12 + 16)
            {
                throw new CryptographicException("The license key file is not in the expected format.");
            }

            salt = body[at..(at + 16)];
            at += 16;
            key = Derive(password, salt, iterations);
        }

        header = new BackupHeader(iterations, salt);

        // Reached only when the caller passes neither key nor password.
        if (key is null)
        {
            throw new CryptographicException("The license key file is not in the expected format.");
        }

        RequireKey(key);
        var nonce = body[at..(at + 12)]; at += 12;
        var tag = body[at..(at + 16)]; at += 16;
        var cipher = body[at..];
        var plain = new byte[cipher.Length];
        using var gcm = new AesGcm(key, 16);
        gcm.Decrypt(nonce, cipher, tag, plain);
        return plain;
    }

    private static byte[] Derive(string password, byte[] salt, int iterations) =>
        Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA256, 32);

    private static void RequireKey(byte[] key)
    {
        if (key.Length != 32)
        {
            throw new InvalidOperationException("The license key secret must be 32 bytes.");
        }
    }

    /// <summary>
    /// Creates the folder, writes the bytes, then narrows the permissions.
    /// </summary>
    private static void WriteOwnerOnly(string path, byte[] body)
    {
        var folder = Path.GetDirectoryName(Path.GetFullPath(path));
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }

        File.WriteAllBytes(path, body);
        RestrictToOwner(path);
    }

    /// <summary>
    /// JSON shape of the stored material; property names match case-insensitively on read.
    /// </summary>
    private sealed class Envelope
    {
        public int V { get; set; }
        public string PrivateKey { get; set; } = "";
        public string PassPhrase { get; set; } = "";
        public string PublicKey { get; set; } = "";
    }
}
