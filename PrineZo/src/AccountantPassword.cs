using System.Globalization;
using System.Security.Cryptography;

namespace PrineZo;

/// <summary>
/// Hashes and checks the accountant password, stored as a salted PBKDF2-SHA256 hash on one line.
/// </summary>
public static class AccountantPassword
{
	/// <summary>
	/// New hashes use this count, but Verify reads the count stored in the hash, so changing this
	/// value does not break older hashes.
	/// </summary>
	public const int Iterations = 100000;

	private const string Scheme = "pbkdf2";
	private const int SaltBytes = 16;
	private const int KeyBytes = 32;

	/// <summary>Hashes a password to one line for Settings, or returns "" for no password.</summary>
	public static string Hash(string password)
	{
		// A null or empty password is stored as "", which Verify never matches, so the account is
		// left without a password.
		password ??= string.Empty;
		if (password.Length == 0) return string.Empty;

		byte[] salt = RandomNumberGenerator.GetBytes(SaltBytes);
		byte[] key = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, KeyBytes);
		// The line reads scheme$iterations$salt$key. Base64 never contains '$', so Verify can
		// split the line on it.
		return Scheme + "$" + Iterations.ToString(CultureInfo.InvariantCulture)
			+ "$" + Convert.ToBase64String(salt)
			+ "$" + Convert.ToBase64String(key);
	}

	/// <summary>
	/// Returns true when the password matches a stored hash. An empty stored hash or password
	/// never matches.
	/// </summary>
	public static bool Verify(string password, string stored)
	{
		password ??= string.Empty;
		if (password.Length == 0 || string.IsNullOrWhiteSpace(stored)) return false;

		string[] parts = stored.Split('$');
		if (parts.Length != 4 || !string.Equals(parts[0], Scheme, StringComparison.Ordinal)) return false;
		if (!int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int iterations)) return false;
		// Bounds the work a stored line can ask for, and rejects counts too low to protect
		// anything.
		if (iterations < 10000 || iterations > 1000000) return false;

		try
		{
			byte[] salt = Convert.FromBase64String(parts[2]);
			byte[] expected = Convert.FromBase64String(parts[3]);
			// The key is derived to the stored length, so a hash with a different key size still
			// compares correctly.
			byte[] actual = Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA256, expected.Length);
			// Compares in constant time, so how long the check takes does not show how much of the
			// key matched.
			return CryptographicOperations.FixedTimeEquals(actual, expected);
		}
		catch (FormatException)
		{
			return false;
		}
	}
}
