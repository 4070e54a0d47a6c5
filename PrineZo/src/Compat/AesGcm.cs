/*
 * Implements AES-GCM authenticated encryption on top of BouncyCastle's GcmBlockCipher. The key
 * copy and the tag size are fixed when the object is constructed. Encrypt and Decrypt each
 * validate sizes through Check, then build a new cipher through Cipher with that call's nonce and
 * associated data, so no cipher state carries over between calls. BouncyCastle works on one buffer
 * holding the ciphertext followed by the tag: Encrypt splits its output into the two parts, and
 * Decrypt joins its two inputs before processing.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace System.Security.Cryptography;

/// <summary>net48 lacks AesGcm: AES-GCM with the members the code uses, through BouncyCastle's GCM.</summary>
internal sealed class AesGcm : IDisposable
{
    /// <summary>
    /// The key is held as a private copy, so the caller's span may change after construction;
    /// Dispose zeroes this copy.
    /// </summary>
    private readonly byte[] _key;
    private readonly int _tagSize;

    public AesGcm(ReadOnlySpan<byte> key, int tagSizeInBytes)
    {
        // These are the AES-128, AES-192 and AES-256 key lengths in bytes.
        if (key.Length is not (16 or 24 or 32))
        {
            throw new CryptographicException("Specified key is not a valid size for this algorithm.");
        }

        // The tag must lie within the 12 to 16 byte range that TagByteSizes declares.
        if (tagSizeInBytes < TagByteSizes.MinSize || tagSizeInBytes > TagByteSizes.MaxSize)
        {
            throw new ArgumentException("The specified tag is not a valid size for this algorithm.", nameof(tagSizeInBytes));
        }

        _key = key.ToArray();
        _tagSize = tagSizeInBytes;
    }

    /// <summary>
    /// Only 12-byte nonces are accepted, because Check compares the nonce length with MaxSize.
    /// </summary>
    public static KeySizes NonceByteSizes { get; } = new(12, 12, 1);

    public static KeySizes TagByteSizes { get; } = new(12, 16, 1);

    public void Encrypt(ReadOnlySpan<byte> nonce, ReadOnlySpan<byte> plaintext, Span<byte> ciphertext, Span<byte> tag, ReadOnlySpan<byte> associatedData = default)
    {
        Check(nonce, plaintext.Length, ciphertext.Length, tag.Length);
        var gcm = Cipher(true, nonce, associatedData);
        // When encrypting, the output size is the plaintext length plus the tag length; for
        // example, 20 bytes with a 16-byte tag gives 36.
        var output = new byte[gcm.GetOutputSize(plaintext.Length)];
        var written = gcm.ProcessBytes(plaintext.ToArray(), 0, plaintext.Length, output, 0);
        // DoFinal writes any remaining ciphertext and then appends the tag after it.
        gcm.DoFinal(output, written);
        output.AsSpan(0, plaintext.Length).CopyTo(ciphertext);
        output.AsSpan(plaintext.Length, _tagSize).CopyTo(tag);
    }

    public void Decrypt(ReadOnlySpan<byte> nonce, ReadOnlySpan<byte> ciphertext, ReadOnlySpan<byte> tag, Span<byte> plaintext, ReadOnlySpan<byte> associatedData = default)
    {
        Check(nonce, plaintext.Length, ciphertext.Length, tag.Length);
        var gcm = Cipher(false, nonce, associatedData);
        // BouncyCastle's decrypting GCM expects the tag appended to the ciphertext, so the two are
        // joined into one buffer.
        var input = new byte[ciphertext.Length + tag.Length];
        ciphertext.CopyTo(input);
        tag.CopyTo(input.AsSpan(ciphertext.Length));
        var output = new byte[gcm.GetOutputSize(input.Length)];
        try
        {
            var written = gcm.ProcessBytes(input, 0, input.Length, output, 0);
            // DoFinal verifies the tag and throws InvalidCipherTextException when it does not
            // match.
            gcm.DoFinal(output, written);
        }
        catch (InvalidCipherTextException)
        {
            // The caller's plaintext buffer is zeroed, and the failure is reported as the
            // framework's CryptographicException.
            plaintext.Clear();
            throw new CryptographicException("The computed authentication tag did not match the input authentication tag.");
        }

        // Plaintext reaches the caller only after the tag has been verified.
        output.AsSpan(0, ciphertext.Length).CopyTo(plaintext);
    }

    public void Dispose() => Array.Clear(_key, 0, _key.Length);

    private void Check(ReadOnlySpan<byte> nonce, int plainLength, int cipherLength, int tagLength)
    {
        if (nonce.Length != NonceByteSizes.MaxSize)
        {
            throw new ArgumentException("The specified nonce is not a valid size for this algorithm.", nameof(nonce));
        }

        if (tagLength != _tagSize)
        {
            throw new ArgumentException("The specified tag is not a valid size for this algorithm.", "tag");
        }

        if (plainLength != cipherLength)
        {
            throw new ArgumentException("Plaintext and ciphertext must have the same length.");
        }
    }

    private GcmBlockCipher Cipher(bool encrypt, ReadOnlySpan<byte> nonce, ReadOnlySpan<byte> associatedData)
    {
        var gcm = new GcmBlockCipher(new AesEngine());
        // AeadParameters takes the tag size in bits, so a 16-byte tag becomes 128; empty
        // associated data is passed as null.
        gcm.Init(encrypt, new AeadParameters(new KeyParameter(_key), _tagSize * 8, nonce.ToArray(), associatedData.IsEmpty ? null : associatedData.ToArray()));
        return gcm;
    }
}
