using System;
using BCrypt.Net;

namespace PrineZo.Security;

/// <summary>One password rule for every sign-in.</summary>
public static class PasswordHasher
{
    public static string Hash(string password) => SharedSignIn.Hash(password);

    /// <summary>
    /// Tries the shared check first; only a failure there falls back to the older SHA384 BCrypt
    /// check.
    /// </summary>
    public static bool Verify(string? password, string? hash)
    {
        if (SharedSignIn.Verify(password, hash))
        {
            return true;
        }

        // Hashes saved before the shared route still open with the old check.
        try
        {
            return BCrypt.Net.BCrypt.EnhancedVerify(password, hash, HashType.SHA384);
        }
        catch (Exception)
        {
            return false;
        }
    }
}
