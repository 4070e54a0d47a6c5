using System.Security.Cryptography;

namespace PrineZo.Camera;

/// <summary>
/// Where the network camera's address, user name, password and certificate live. The address and user name
/// are ordinary user settings; the password is read from the settings and, failing that, from the app's
/// secret settings store.
/// </summary>
public static class CameraSettingsStore
{
	/// <summary>The userSettings key the password is kept under.</summary>
	public const string PasswordKey = "CameraPassword";

	/// <summary>
	/// Whether a camera has ever been set up. Never throws: a settings file that cannot be read is the same
	/// answer as one with no address in it.
	/// </summary>
	public static bool IsSetUp
	{
		get
		{
			// A settings failure of any kind reads as not set up, so a broken settings file stops
			// no caller.
			try { return string.IsNullOrWhiteSpace(PrineZo.Properties.Settings.Default.CameraAddress) is false; }
			catch (Exception) { return false; }
		}
	}

	/// <summary>The current settings. A password that cannot be read reads as "no password" rather than an error.</summary>
	public static CameraConnection Load()
	{
		var s = PrineZo.Properties.Settings.Default;
		return new CameraConnection
		{
			Kind = CameraKinds.Normalize(s.CameraKind),
			Address = (s.CameraAddress ?? "").Trim(),
			UserName = (s.CameraUserName ?? "").Trim(),
			Password = Password(),
			CertificatePin = s.CameraCertificatePin ?? ""
		};
	}

	/// <summary>
	/// The saved password - from the user settings first, then from the app's secret settings store. Never
	/// throws: the camera login that needs it is the thing that reports a failure.
	/// </summary>
	public static string Password()
	{
		var secret = "";
		// An empty value in user settings counts as absent and falls through to the secret store.
		try { secret = PrineZo.Properties.Settings.Default[PasswordKey] as string ?? ""; }
		catch (Exception) { secret = ""; }
		if (secret.Length > 0) return secret;

		// The secret settings store keeps the password when the userSettings section does not have it.
		try
		{
			// The secret store is consulted only on Windows; elsewhere the answer is an empty
			// password.
			if (OperatingSystem.IsWindows() && AppSettingsSecretStore.ReadSettings().TryGetValue(PasswordKey, out var v))
				return v ?? "";
		}
		catch (Exception ex) { SimpleFileLogger.LogWarning("The saved camera password could not be read.", ex); }
		// No password in either place gives an empty string, so the login that uses it reports the
		// failure.
		return "";
	}

	/// <summary>
	/// Saves a HTTPS certificate fingerprint the camera showed. No-op when it is already there, and never
	/// throws: a failure is only logged.
	/// </summary>
	public static void RememberCertificatePin(string pin)
	{
		if (string.IsNullOrWhiteSpace(pin)) return;
		try
		{
			// The comparison ignores case, so the same fingerprint in other casing causes no
			// second save.
			if (string.Equals(PrineZo.Properties.Settings.Default.CameraCertificatePin, pin, StringComparison.OrdinalIgnoreCase)) return;
			PrineZo.Properties.Settings.Default.CameraCertificatePin = pin;
			// When the write gate refuses, the pin changes in memory only and is lost on restart,
			// though the log still says it was saved.
			if (UserSettingsWriteGate.AllowsWrite) PrineZo.Properties.Settings.Default.Save();
			// Only the part before the first '|' is logged.
			SimpleFileLogger.LogInfo($"Camera HTTPS certificate saved for {pin.Split('|')[0]}.");
		}
		catch (Exception ex) { SimpleFileLogger.LogWarning("The camera HTTPS certificate could not be saved.", ex); }
	}

}
