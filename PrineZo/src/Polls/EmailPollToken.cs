using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo.Polls;

/// <summary>
/// A signed link for voting on the church website. The link has to prove it was made for the
/// person: an unsigned person id would let anyone who read an email vote as somebody else.
///
/// The token names the poll and the person and says nothing about the answer, so one link can
/// show the person a page with every option still open. This is an HMAC with the key kept off
/// the page.
/// </summary>
public static class EmailPollToken
{
    public static string Sign(int pollId, int personId, string? announcementsKey)
    {
        string key = (announcementsKey ?? string.Empty).Trim();
        // An empty string means no token could be made; callers check its length.
        if (pollId <= 0 || personId <= 0 || key.Length == 0) return string.Empty;

        string payload = Payload(pollId, personId);
        // Token shape is pollId.personId.mac, which TryRead splits into exactly three parts.
        return payload + "." + Mac(payload, key);
    }

    /// <summary>False means the token is absent, invalid, or was not signed for this site.</summary>
    public static bool TryRead(string? token, string? announcementsKey, out int pollId, out int personId)
    {
        pollId = 0;
        personId = 0;

        string key = (announcementsKey ?? string.Empty).Trim();
        string signed = (token ?? string.Empty).Trim();
        if (key.Length == 0 || signed.Length == 0) return false;

        string[] parts = signed.Split('.');
        if (parts.Length != 3) return false;

        // NumberStyles.None refuses signs, spaces and separators, so only plain digits are read.
        if (!int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out pollId) || pollId <= 0)
        {
            pollId = 0;
            return false;
        }
        if (!int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out personId) || personId <= 0)
        {
            pollId = 0;
            personId = 0;
            return false;
        }

        // Recomputed from the parsed numbers, so a token with leading zeros gets a different mac
        // and fails.
        string expected = Mac(Payload(pollId, personId), key);

        // The mac is 64 hex characters, so a length mismatch is a straightforward reject, and the
        // comparison must not stop early on a difference somewhere in the middle of the string.
        string actual = parts[2].Trim().ToLowerInvariant();
        if (actual.Length != expected.Length)
        {
            pollId = 0;
            personId = 0;
            return false;
        }

        // Every failing path resets both outputs to zero before returning false.
        byte[] a = Encoding.UTF8.GetBytes(actual);
        byte[] b = Encoding.UTF8.GetBytes(expected);
        if (!CryptographicOperations.FixedTimeEquals(a, b))
        {
            pollId = 0;
            personId = 0;
            return false;
        }
        return true;
    }

    private static string Payload(int pollId, int personId)
        => pollId.ToString(CultureInfo.InvariantCulture) + "." + personId.ToString(CultureInfo.InvariantCulture);

    private static string Mac(string payload, string key)
    {
        // For example, payload "12.34" is hashed with the trimmed key; the 32-byte result becomes
        // 64 lower-case hex characters.
        byte[] hash = HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(payload));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }
}
