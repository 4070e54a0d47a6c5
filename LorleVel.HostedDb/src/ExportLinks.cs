using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace LorleVel.HostedDb;

/// <summary>
/// The download link after a trial ends: a random token handed to the person
/// by email, with only its SHA-256 kept. The token stops working on its
/// expiry or once the database is deleted.
/// </summary>
public static class ExportLinks
{
    /// <summary>A new token to mail. It is never stored.</summary>
    public static string CreateToken()
    {
        // 32 random bytes come out as 43 URL-safe characters: the padding is trimmed and + and /
        // become - and _, so the token can go into a link without escaping.
        return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');
    }

    /// <summary>The hash that is kept in place of the token.</summary>
    public static string Hash(string token)
    {
        // A null token hashes as the empty string, so the call never throws on null.
        var bytes = Encoding.UTF8.GetBytes(token ?? string.Empty);
        // Lowercase hex, 64 characters, matching what Find compares against.
        return Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
    }

    /// <summary>Finds the church a token opens, or null when it opens nothing.</summary>
    public static ChurchRecord? Find(IEnumerable<ChurchRecord> churches, string token, DateTime utcNow)
    {
        // A blank token opens nothing, so it can never match a record whose stored hash is itself
        // empty.
        if (string.IsNullOrWhiteSpace(token))
        {
            return null;
        }

        // The token is trimmed before hashing, so whitespace copied around a pasted link still
        // matches.
        var wanted = Encoding.ASCII.GetBytes(Hash(token.Trim()));
        ChurchRecord? match = null;
        foreach (var church in churches)
        {
            var known = Encoding.ASCII.GetBytes(church.ExportTokenHash ?? string.Empty);
            // Different lengths can never match, and FixedTimeEquals needs spans of equal length
            // to compare.
            if (known.Length != wanted.Length)
            {
                continue;
            }

            // The comparison takes the same time however many leading characters match.
            if (!CryptographicOperations.FixedTimeEquals(known, wanted))
            {
                continue;
            }

            // A token with no expiry opens nothing.
            if (church.ExportTokenExpiresAtUtc is null)
            {
                continue;
            }

            // The expiry moment is already past; a deleted database refuses the token even while
            // it is still inside its time.
            if (utcNow >= church.ExportTokenExpiresAtUtc.Value || church.DatabaseDeleted)
            {
                continue;
            }

            // The loop does not stop at a match, so each call walks every record; with duplicate
            // hashes the last live match wins.
            match = church;
        }

        return match;
    }
}
