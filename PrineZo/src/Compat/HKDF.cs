/*
 * Derives HKDF key bytes using HMAC-SHA256. The extract step hashes the input keying material
 * under the salt to produce a pseudorandom key. The expand step chains blocks, each computed as
 * HMAC(prk, previous | info | counter), until outputLength bytes are filled.
 */
namespace System.Security.Cryptography;

/// <summary>net48 lacks HKDF (RFC 5869); the DeriveKey member the program calls, built on HMAC.</summary>
internal static class HKDF
{
    public static byte[] DeriveKey(HashAlgorithmName hashAlgorithmName, byte[] ikm, int outputLength, byte[] salt = null, byte[] info = null)
    {
        if (hashAlgorithmName != HashAlgorithmName.SHA256)
        {
            throw new ArgumentOutOfRangeException(nameof(hashAlgorithmName));
        }
        const int hashLength = 32;
        // The byte counter allows at most 255 blocks, so output is limited to 255 × 32 = 8160
        // bytes.
        if (outputLength <= 0 || outputLength > 255 * hashLength)
        {
            throw new ArgumentOutOfRangeException(nameof(outputLength));
        }
        byte[] prk;
        // An absent or empty salt is replaced by hashLength zero bytes.
        using (var extract = new HMACSHA256(salt == null || salt.Length == 0 ? new byte[hashLength] : salt))
        {
            prk = extract.ComputeHash(ikm ?? Array.Empty<byte>());
        }
        byte[] output = new byte[outputLength];
        byte[] previous = Array.Empty<byte>();
        byte[] context = info ?? Array.Empty<byte>();
        using (var expand = new HMACSHA256(prk))
        {
            int written = 0;
            for (byte counter = 1; written < outputLength; counter++)
            {
                // Each block's input is the previous block (empty on the first round), then info,
                // then the one-byte counter.
                byte[] input = new byte[previous.Length + context.Length + 1];
                Buffer.BlockCopy(previous, 0, input, 0, previous.Length);
                Buffer.BlockCopy(context, 0, input, previous.Length, context.Length);
                input[input.Length - 1] = counter;
                previous = expand.ComputeHash(input);
                // For outputLength 42, the first block gives 32 bytes and the second gives the
                // remaining 10.
                int take = Math.Min(hashLength, outputLength - written);
                Buffer.BlockCopy(previous, 0, output, written, take);
                written += take;
            }
        }
        return output;
    }
}
