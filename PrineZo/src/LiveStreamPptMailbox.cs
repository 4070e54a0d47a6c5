namespace PrineZo;

using System;

/// <summary>
/// Which mailbox the PowerPoint and sermon-notes find logs into, and with what, decided on
/// its own so the choice can be exercised without a live mailbox.
///
/// A church's visuals drafts can sit in an account that is different from the church
/// mailbox on the Mail tab. The Live Stream find moves to that dedicated account when
/// both its address and its password are configured, and otherwise logs into the church
/// mailbox.
/// </summary>
public static class LiveStreamPptMailbox
{
	/// <summary>
	/// The login built from a dedicated address and password. Each field that is empty
	/// falls back to the given sermon-notes address or password, and the result records
	/// which of the dedicated fields were filled.
	/// </summary>
	public static Login Resolve(string dedicatedAddress, string dedicatedPassword, string sermonNotesAddress, string sermonNotesPassword)
	{
		// The address is trimmed but the password is not, since spaces can be part of a password.
		string address = (dedicatedAddress ?? string.Empty).Trim();
		string password = dedicatedPassword ?? string.Empty;
		bool ownAddress = address.Length > 0;
		bool ownPassword = password.Length > 0;

		// Each field falls back on its own, so a login can mix a dedicated address with the
		// fallback password; the flags record which.
		return new Login
		{
			Address = ownAddress ? address : (sermonNotesAddress ?? string.Empty).Trim(),
			Password = ownPassword ? password : (sermonNotesPassword ?? string.Empty),
			DedicatedAddress = ownAddress,
			DedicatedPassword = ownPassword
		};
	}

	/// <summary>
	/// Which mailbox a Live Stream find should log into, read from saved settings. The
	/// dedicated login wins only when both of its fields are filled; otherwise the
	/// church mailbox on the Mail tab is used.
	/// </summary>
	public static Login Current()
	{
		FormApplicationSettings.SettingsData data = null;

		// A settings read failure is logged and treated as no dedicated login, so the find still
		// falls back to the church mailbox.
		try
		{
			data = FormApplicationSettings.Instance.UserSettings;
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogWarning(
				"Open PowerPoints: App Settings could not be read for the mailbox. " + ex.Message);
		}

		// Null fallbacks mean a half-filled dedicated login resolves with empty fields and fails
		// HasExplicitLogin, rather than borrowing the other half.
		Login preferred = Resolve(
			data?.LiveStreamPptMailbox,
			data?.LiveStreamPptMailboxPassword,
			null,
			null);

		if (preferred.HasExplicitLogin)
		{
			return preferred;
		}

		// The church login is used whole; none of the dedicated fields are mixed into it.
		ChurchMailboxLogin church = ChurchMailboxLogin.ForActiveChurch();

		return new Login
		{
			Address = church.Address,
			Password = church.Password,
			DedicatedAddress = false,
			DedicatedPassword = false
		};
	}

	/// <summary>
	/// A mailbox address and its password, kept together because one is meaningless
	/// without the other.
	/// </summary>
	public sealed class Login
	{
		/// <summary>The dedicated address field had text (trimmed) - a setting, not a fallback.</summary>
		public bool DedicatedAddress { get; init; }

		/// <summary>The dedicated password field had text - a setting like the address.</summary>
		public bool DedicatedPassword { get; init; }

		/// <summary>True when BOTH dedicated fields are filled.</summary>
		public bool HasExplicitLogin => DedicatedAddress && DedicatedPassword;

		/// <summary>A sentence for the application log naming where the mailbox came from.</summary>
		public string Describe()
		{
			string address = Address.Length == 0 ? "(none)" : Address;
			string from = DedicatedAddress
				? "Live Stream PowerPoints mailbox setting"
				: "Church mailbox on the Mail tab";
			// An empty password is reported as missing whichever source it came from; the password
			// text itself never enters the log line.
			string secret = Password.Length == 0
				? "no password saved"
				: DedicatedPassword
					? "password from the Live Stream PowerPoints setting"
					: "password from the Church mailbox";

			return "Open PowerPoints mailbox: " + address + " from the " + from + "; " + secret + ".";
		}

		/// <summary>The mailbox address the finds log into.</summary>
		public string Address { get; init; } = string.Empty;

		/// <summary>The mailbox password the finds log into.</summary>
		public string Password { get; init; } = string.Empty;
	}
}
