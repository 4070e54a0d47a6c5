/*
 * Places the settings form on a usable screen when it opens, and runs the database-login section,
 * where an admin can see, edit, test and apply the connection the program uses. ShowOpenedDatabase
 * reads the current connection, and ShowDatabaseBoxes fills the boxes and records them in the
 * _shown* fields. TryReadDatabaseLogin compares later edits against that record and settles the
 * password, and ApplyLogin probes the login before switching to it. Two shared flags guide this:
 * _databaseConnectionBusy blocks re-entry and disables the three buttons, and _fillingDatabase
 * marks changes made by code rather than by the user.
 */
using PrineZo.Security;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

public partial class FormApplicationSettings : Form
{
    /// <summary>
    /// If the monitors can't be read, the failure is logged and the bounds stay as they are.
    /// Otherwise the size is clamped to the work area and the form is centred. For example, a saved
    /// 900x700 form on a 1280x680 work area becomes 900x680, with left at area.Left+190 and top at
    /// area.Top.
    /// </summary>
    private void KeepInsideWorkArea()
    {
        IReadOnlyList<DialogMonitor> monitors;
        try
        {
            monitors = DialogScreenHost.Monitors();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning($"App Settings could not read the work area. {ex.Message}");
            return;
        }
        if (monitors.Count == 0)
            return;

        if (!DialogPlacement.KeepSaved(Bounds, monitors, false))
        {
            // The saved top-left sits on a screen that has been unplugged: place
            // the form in front of this one instead of stranding it off-screen.
            var fitted = DialogScreenHost.Choose(this, Owner);
            Bounds = DialogPlacement.Center(fitted, Size);
            SimpleFileLogger.LogInfo(DialogPlacement.LogLine(DialogScreenHost.DialogName(this), fitted.Name));
            return;
        }

        // Falls back to the first monitor when Containing returns no monitor.
        var monitor = DialogPlacement.Containing(monitors, Bounds) ?? monitors[0];
        // A work area with no width or height is replaced by the monitor's full bounds.
        var area = monitor.WorkingArea.Width > 0 && monitor.WorkingArea.Height > 0
            ? monitor.WorkingArea
            : monitor.Bounds;

        // This form is short enough to fit a monitor whole; centre it when the
        // saved size no longer fits, otherwise keep the saved top-left.
        var width = Math.Min(Width, Math.Max(1, area.Width));
        var height = Math.Min(Height, Math.Max(1, area.Height));
        // Returns early only when nothing was clamped and the form lies wholly inside the area. A
        // form of the right size that hangs partly off-screen is still re-centred.
        if (width == Width && height == Height && area.Contains(Bounds))
            return;

        var left = area.Left + Math.Max(0, (area.Width - width) / 2);
        var top = area.Top + Math.Max(0, (area.Height - height) / 2);
        Bounds = new Rectangle(left, top, width, height);
    }

	/// <summary>
	/// Placement runs before the settings load. Because PrefillBrevoTestEmail runs after
	/// LoadSettings and fills only an empty box, any text already in the box is kept.
	/// </summary>
	private void MainForm_Load(object sender, EventArgs e)
	{
        KeepInsideWorkArea();
		LoadSettings();
		PrefillBrevoTestEmail();
		_firstGiftSettings?.LoadFromChurch();
		Utilities.HideTouchKeyboard();
	}

	/// <summary>
	/// Tries the signed-in person's email first. If that throws, the exception is logged; if it
	/// gives an empty string, the ministry address is used instead.
	/// </summary>
	private void PrefillBrevoTestEmail()
	{
		if (TextBoxBrevoTestEmail == null) return;
		if (!string.IsNullOrWhiteSpace(TextBoxBrevoTestEmail.Text)) return;

		var who = string.Empty;
		try { who = EmailPrefill.SignedInPersonEmail(); }
		catch (Exception ex)
		{
			SimpleFileLogger.LogInfo($"The signed-in email could not be used for the mail test. {ex.Message}");
		}
		if (who.Length == 0) who = EmailPrefill.MinistryEmailAddress();
		TextBoxBrevoTestEmail.Text = who;
	}

	private static string ShowIntegrationBox(string saved, string builtInValue)
	{
		return MelronorIntegrationDefaults.Resolve(saved, builtInValue,
			MelronorIntegrationDefaults.IsBuiltInChurch);
	}

	// What Save writes - the mirror of ShowIntegrationBox.
	private static string StoreIntegrationBox(string previouslySaved, string displayed, string builtInValue)
	{
		return MelronorIntegrationDefaults.ValueToStore(previouslySaved, displayed, builtInValue,
			MelronorIntegrationDefaults.IsBuiltInChurch);
	}

	/// <summary>
	/// With no current user the check fails, so the section is read-only.
	/// </summary>
	private static bool DatabaseAdmin() => UserContext.Current?.IsAdmin ?? false;

	/// <summary>
	/// The stored password is never put back into its box. Instead, label5 says whether a password
	/// is already saved. Clearing _sslChosenByAdmin lets SuggestSslForServer adjust SSL again.
	/// </summary>
	private void ShowOpenedDatabase()
	{
		var facts = ChurchTenantService.Instance.DescribeConnection(ChurchTenantService.Instance.Current);
		ShowDatabaseBoxes(new DatabaseLogin
		{
			Server = facts.Server ?? string.Empty,
			Database = facts.Database ?? string.Empty,
			User = facts.User ?? string.Empty,
			Password = string.Empty,
			SslMode = DatabaseConnectionChoice.SslNameFromConnectionString(
				ChurchTenantService.Instance.ActiveConnectionString, facts.Server)
		});
		_shownDatabasePasswordSaved = facts.PasswordIsSet;
		label5.Text = _shownDatabasePasswordSaved
			? Strings.ApplicationSettings_DatabasePasswordKeep
			: Strings.ApplicationSettings_label5_Text;
		_sslChosenByAdmin = false;
	}

	/// <summary>
	/// The values read back after filling become the record that TryReadDatabaseLogin and
	/// ApplyLogin compare edits against. Users who are not admins get read-only boxes and disabled
	/// buttons.
	/// </summary>
	private void ShowDatabaseBoxes(DatabaseLogin login)
	{
		_fillingDatabase = true;
		try
		{
			TextBoxDatabaseURL.Text = login.Server ?? string.Empty;
			TextBoxDatabaseName.Text = login.Database ?? string.Empty;
			TextBoxDatabaseUser.Text = login.User ?? string.Empty;
			// The password box leaves _revealedSecrets before it is cleared, so a reloaded form
			// starts with no revealed password.
			_revealedSecrets.Remove(TextBoxDatabasePassword);
			TextBoxDatabasePassword.Text = string.Empty;
			FillSslChoices(login.SslMode);
		}
		finally { _fillingDatabase = false; }
		_shownDatabaseServer = TextBoxDatabaseURL.Text ?? string.Empty;
		_shownDatabaseName = TextBoxDatabaseName.Text ?? string.Empty;
		_shownDatabaseUser = TextBoxDatabaseUser.Text ?? string.Empty;
		_shownDatabaseSsl = SslFromCombo();
		var admin = DatabaseAdmin();
		TextBoxDatabaseURL.ReadOnly = !admin;
		TextBoxDatabaseName.ReadOnly = !admin;
		TextBoxDatabaseUser.ReadOnly = !admin;
		TextBoxDatabasePassword.ReadOnly = !admin;
		ComboBoxDatabaseSsl.Enabled = admin;
		ButtonTestDatabase.Enabled = admin && !_databaseConnectionBusy;
		ButtonUseConnection.Enabled = admin && !_databaseConnectionBusy;
		ButtonChooseDatabase.Enabled = admin && !_databaseConnectionBusy;
		ApplyDatabaseCopiesButton();
	}

	/// <summary>
	/// The finally sets _fillingDatabase to false instead of restoring its old value. So when this
	/// runs inside ShowDatabaseBoxes, it also ends that method's filling window; it is the last
	/// step there.
	/// </summary>
	private void FillSslChoices(string mode)
	{
		_fillingDatabase = true;
		try
		{
			if (ComboBoxDatabaseSsl.Items.Count == 0)
			{
				ComboBoxDatabaseSsl.Items.Add(Strings.ApplicationSettings_DatabaseSsl_Required);
				ComboBoxDatabaseSsl.Items.Add(Strings.ApplicationSettings_DatabaseSsl_Preferred);
				ComboBoxDatabaseSsl.Items.Add(Strings.ApplicationSettings_DatabaseSsl_Disabled);
			}
			var canonical = DatabaseConnectionChoice.CanonicalSsl(mode, TextBoxDatabaseURL.Text);
			// Preferred maps to 1 and Disabled to 2, and anything else, including Required, maps
			// to 0. SslFromCombo reverses this, and also reads index -1 (nothing selected) as
			// Required.
			ComboBoxDatabaseSsl.SelectedIndex = canonical == "Preferred" ? 1 : canonical == "Disabled" ? 2 : 0;
		}
		finally { _fillingDatabase = false; }
	}

	private string SslFromCombo()
	{
		return ComboBoxDatabaseSsl.SelectedIndex switch
		{
			1 => "Preferred",
			2 => "Disabled",
			_ => "Required"
		};
	}

	/// <summary>
	/// Only ever raises the choice to Required, never lowers it. It does nothing while boxes are
	/// being filled, after the admin has picked SSL, or for users who are not admins.
	/// </summary>
	private void SuggestSslForServer()
	{
		if (_fillingDatabase || _sslChosenByAdmin || !DatabaseAdmin()) return;
		var canonical = DatabaseConnectionChoice.CanonicalSsl(null, TextBoxDatabaseURL.Text);
		if (canonical == "Required" && SslFromCombo() != "Required")
			FillSslChoices("Required");
	}

	/// <summary>
	/// force makes an unchanged login still get tested. TryOpen returns null on success; otherwise
	/// its text is kept in _databaseProbeDetail and shown with the failure notice.
	/// </summary>
	private void ButtonTestDatabase_Click(object sender, EventArgs e)
	{
		if (!DatabaseAdmin() || _databaseConnectionBusy) return;
		if (!TryReadDatabaseLogin(force: true, out var login, out var notice))
		{
			ShowDatabaseNotice(notice);
			return;
		}
		_databaseConnectionBusy = true;
		ButtonTestDatabase.Enabled = false;
		ButtonUseConnection.Enabled = false;
		ButtonChooseDatabase.Enabled = false;
		try
		{
			var proof = DatabaseConnectionProbe.TryOpen(
				DatabaseConnectionChoice.ToSecret(login, SafeTenantId()).ToConnectionString());
			_databaseProbeDetail = proof ?? string.Empty;
			ShowDatabaseNotice(proof == null ? DatabaseApplyNotice.Tested : DatabaseApplyNotice.ConnectionFailed);
		}
		finally
		{
			_databaseConnectionBusy = false;
			var admin = DatabaseAdmin();
			ButtonTestDatabase.Enabled = admin;
			ButtonUseConnection.Enabled = admin;
			ButtonChooseDatabase.Enabled = admin;
		}
	}

	/// <summary>
	/// On success the applied login goes into UserSettings and the properties, then the display is
	/// reloaded. That also resets the _shown* record for the next edit.
	/// </summary>
	private void ButtonUseConnection_Click(object sender, EventArgs e)
	{
		if (!DatabaseAdmin()) return;
		var notice = ApplyDatabaseFromBoxes(force: true);
		if (notice == DatabaseApplyNotice.Applied)
		{
			CopyAppliedDatabaseToUserSettings();
			WriteUserSettingsToProperties();
			ShowOpenedDatabase();
		}
		ShowDatabaseNotice(notice);
	}

	private DatabaseApplyNotice ApplyDatabaseFromBoxes(bool force)
	{
		if (!DatabaseAdmin() || _databaseConnectionBusy) return DatabaseApplyNotice.Unchanged;
		if (!TryReadDatabaseLogin(force, out var login, out var notice)) return notice;
		return ApplyLogin(login);
	}

	/// <summary>
	/// A blank password box means "keep the stored password". With unchanged server, database, user
	/// and SSL, force=false gives Unchanged. If the login matches the shown one, a blank password
	/// is filled in from storage; if it doesn't, the result is PasswordRequired. SSL is put in
	/// canonical form against the server last.
	/// </summary>
	private bool TryReadDatabaseLogin(bool force, out DatabaseLogin login, out DatabaseApplyNotice notice)
	{
		login = new DatabaseLogin
		{
			Server = TextBoxDatabaseURL.Text ?? string.Empty,
			Database = TextBoxDatabaseName.Text ?? string.Empty,
			User = TextBoxDatabaseUser.Text ?? string.Empty,
			Password = EditedSecretText(TextBoxDatabasePassword),
			SslMode = SslFromCombo()
		};
		// A usable typed password counts as a change even when every other field matches.
		var nothingChanged = DatabaseConnectionChoice.SameLogin(
			login.Server, login.Database, login.User,
			_shownDatabaseServer, _shownDatabaseName, _shownDatabaseUser)
			&& string.Equals(login.SslMode, _shownDatabaseSsl, StringComparison.Ordinal)
			&& !DatabaseConnectionChoice.PasswordIsUsable(login.Password);
		if (!force && nothingChanged)
		{
			notice = DatabaseApplyNotice.Unchanged;
			return false;
		}
		if (!login.HasConnection || string.IsNullOrWhiteSpace(login.User))
		{
			notice = DatabaseApplyNotice.Incomplete;
			return false;
		}
		var password = login.Password ?? string.Empty;
		if (!DatabaseConnectionChoice.PasswordIsUsable(password))
		{
			var sameAsBefore = DatabaseConnectionChoice.SameLogin(
				login.Server, login.Database, login.User,
				_shownDatabaseServer, _shownDatabaseName, _shownDatabaseUser);
			password = sameAsBefore ? ReusedDatabasePassword(login) : string.Empty;
		}
		if (!DatabaseConnectionChoice.PasswordIsUsable(password))
		{
			notice = DatabaseApplyNotice.PasswordRequired;
			return false;
		}
		login = login with
		{
			Password = password,
			SslMode = DatabaseConnectionChoice.CanonicalSsl(login.SslMode, login.Server)
		};
		notice = DatabaseApplyNotice.Applied;
		return true;
	}

	/// <summary>
	/// Looks first in OwnServerSettings, where any exception is swallowed, then in
	/// Properties.Settings.Default. Each password is taken only if its server, database and user
	/// match the login. Otherwise the result is empty.
	/// </summary>
	private static string ReusedDatabasePassword(DatabaseLogin login)
	{
		try
		{
			var working = OwnServerSettings.Read();
			if (working != null
				&& DatabaseConnectionChoice.SameLogin(login.Server, login.Database, login.User,
					working.Server, working.Database, working.User)
				&& DatabaseConnectionChoice.PasswordIsUsable(working.Password))
				return working.Password;
		}
		catch (Exception) { }
		if (DatabaseConnectionChoice.SameLogin(login.Server, login.Database, login.User,
				Properties.Settings.Default.DatabaseURL,
				Properties.Settings.Default.DatabaseName,
				Properties.Settings.Default.DatabaseUser)
			&& DatabaseConnectionChoice.PasswordIsUsable(Properties.Settings.Default.DatabasePassword))
			return Properties.Settings.Default.DatabasePassword;
		return string.Empty;
	}

	/// <summary>
	/// Confirmation is asked only when server, database or user differ from the shown record. The
	/// probe runs before TrySwitch, so a login that can't open is never switched to.
	/// _lastAppliedDatabase changes only on Applied. The finally re-enables the buttons for admins
	/// on every return path, including Declined.
	/// </summary>
	private DatabaseApplyNotice ApplyLogin(DatabaseLogin login)
	{
		_databaseConnectionBusy = true;
		ButtonTestDatabase.Enabled = false;
		ButtonUseConnection.Enabled = false;
		ButtonChooseDatabase.Enabled = false;
		try
		{
			var sameAsBefore = DatabaseConnectionChoice.SameLogin(
				login.Server, login.Database, login.User,
				_shownDatabaseServer, _shownDatabaseName, _shownDatabaseUser);
			if (!sameAsBefore)
			{
				var destination = (login.Server ?? string.Empty).Trim() + " / "
					+ (login.Database ?? string.Empty).Trim();
				if (!DatabaseSwitchConfirm.Allow(this, destination))
					return DatabaseApplyNotice.Declined;
			}
			var proof = DatabaseConnectionProbe.TryOpen(
				DatabaseConnectionChoice.ToSecret(login, SafeTenantId()).ToConnectionString());
			if (proof != null)
			{
				_databaseProbeDetail = proof;
				return DatabaseApplyNotice.ConnectionFailed;
			}
			_databaseProbeDetail = string.Empty;
			var result = DatabaseConnectionChoice.TrySwitch(login);
			if (result == DatabaseConnectionApplyResult.Applied)
			{
				_lastAppliedDatabase = login;
				return DatabaseApplyNotice.Applied;
			}
			if (result == DatabaseConnectionApplyResult.PasswordRequired)
				return DatabaseApplyNotice.PasswordRequired;
			if (result == DatabaseConnectionApplyResult.Incomplete)
				return DatabaseApplyNotice.Incomplete;
			// Any switch result not matched above is reported as CouldNotStore.
			return DatabaseApplyNotice.CouldNotStore;
		}
		finally
		{
			_databaseConnectionBusy = false;
			var admin = DatabaseAdmin();
			ButtonTestDatabase.Enabled = admin;
			ButtonUseConnection.Enabled = admin;
			ButtonChooseDatabase.Enabled = admin;
		}
	}

	/// <summary>
	/// The boxes are reloaded only when the dialog returns OK.
	/// </summary>
	private void ButtonChooseDatabase_Click(object sender, EventArgs e)
	{
		if (!DatabaseAdmin() || _databaseConnectionBusy) return;
		using var dlg = new FormChooseDatabase();
		dlg.ConfirmBeforeSwitch = true;
		dlg.OfferHostedMove = true;
		if (OwnedDialog.ShowDialogInFront(this, dlg) == DialogResult.OK)
			ShowOpenedDatabase();
	}

	/// <summary>
	/// Server, name and user are read back from Properties.Settings.Default. The password and SSL
	/// come from _lastAppliedDatabase, and SSL falls back to the combo when that login has none.
	/// </summary>
	private void CopyAppliedDatabaseToUserSettings()
	{
		UserSettings ??= new SettingsData();
		UserSettings.DatabaseURL = Properties.Settings.Default.DatabaseURL ?? string.Empty;
		UserSettings.DatabaseName = Properties.Settings.Default.DatabaseName ?? string.Empty;
		UserSettings.DatabaseUser = Properties.Settings.Default.DatabaseUser ?? string.Empty;
		UserSettings.DatabasePassword = _lastAppliedDatabase.Password ?? string.Empty;
		UserSettings.DatabaseSslMode = _lastAppliedDatabase.SslMode ?? SslFromCombo();
	}

	/// <summary>
	/// Unchanged, and any notice not listed, maps to null, so no message is shown. ConnectionFailed
	/// shows the probe's own text when there is one. Only Applied and Tested use the information
	/// icon.
	/// </summary>
	private void ShowDatabaseNotice(DatabaseApplyNotice notice)
	{
		var message = notice switch
		{
			DatabaseApplyNotice.Applied => Strings.ApplicationSettings_DatabaseUsing,
			DatabaseApplyNotice.Tested => Strings.ApplicationSettings_DatabaseTestOk,
			DatabaseApplyNotice.Incomplete => Strings.ApplicationSettings_DatabaseFieldsNeeded,
			DatabaseApplyNotice.PasswordRequired => Strings.ApplicationSettings_DatabasePasswordNeeded,
			DatabaseApplyNotice.CouldNotStore => Strings.ApplicationSettings_DatabaseSaveFailed,
			DatabaseApplyNotice.Declined => Strings.DatabaseSwitch_Declined,
			DatabaseApplyNotice.ConnectionFailed => string.IsNullOrWhiteSpace(_databaseProbeDetail)
				? Strings.ApplicationSettings_DatabaseSaveFailed
				: _databaseProbeDetail,
			_ => null
		};
		if (message == null) return;
		OwnedDialog.ShowMessage(this, message, Strings.ApplicationSettings_DatabaseTitle,
			MessageBoxButtons.OK,
			notice == DatabaseApplyNotice.Applied || notice == DatabaseApplyNotice.Tested
				? MessageBoxIcon.Information
				: MessageBoxIcon.Warning);
	}

	/// <summary>
	/// Returns 0 whenever the active tenant id can't be read, so building a test connection string
	/// doesn't throw.
	/// </summary>
	private static int SafeTenantId()
	{
		try { return ChurchTenantService.Instance.ActiveTenantId; }
		catch (Exception) { return 0; }
	}
}
