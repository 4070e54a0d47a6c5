/*
 * Builds two settings cards on the kiosk panel of the application settings form and moves their
 * values between the controls and stored settings. The network camera card edits the address, user
 * name and password, and copies them into UserSettings. It also runs a connection test that can
 * replace the stored certificate pin and reports the model, encryption and pan-tilt support in a
 * status label. The CCLI card edits the song credit text style plus the song outline, shadow and
 * spacing; it loads from WorshipSlideDefaults when built and writes both records back on Save.
 * Each Add method stacks its card under the lowest existing child of PanelKiosk, so the order of
 * the calls sets the layout.
 */
using PrineZo.UI;
using System.Runtime.InteropServices;

namespace PrineZo
{
	public partial class FormApplicationSettings : Form
	{
		/// <summary>
		/// Creates the camera card and its controls, places it below every control already in
		/// PanelKiosk, sets the tool tips and wires the buttons. It puts no saved values into the
		/// boxes; ShowNetworkCamera does that.
		/// </summary>
		private void AddNetworkCameraCard()
		{
			Font font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
			// Starting at 16 gives an empty panel a top margin. Each existing child pushes the
			// card to 20 pixels below that child's bottom, so a child ending at 410 puts the card
			// at 430.
			int top = 16;
			foreach (Control control in PanelKiosk.Controls)
			{
				top = Math.Max(top, control.Bottom + 20);
			}
			// The card has a fixed size of 990 by 300, and the children below are placed inside it
			// by hand; the help label ends at 288.
			GroupBoxNetworkCamera = new RockCardPanel
			{
				Name = "GroupBoxNetworkCamera",
				BackColor = RockTheme.Card,
				Location = new Point(8, top),
				Size = new Size(990, 300),
				Title = Strings.Get("ApplicationSettings_GroupBoxNetworkCamera_Title")
			};
			// The fields form three columns at x 20, 300 and 540, with their labels at y 56 and
			// their boxes at y 80.
			LabelCameraAddress = NewCameraLabel("LabelCameraAddress", new Point(20, 56), 260, font);
			LabelCameraAddress.Text = Strings.Get("ApplicationSettings_LabelCameraAddress_Text");
			TextBoxCameraAddress = new TextBox
			{
				Name = "TextBoxCameraAddress",
				BackColor = Color.White,
				ForeColor = Color.Black,
				Font = font,
				Location = new Point(20, 80),
				Size = new Size(260, 28),
				PlaceholderText = Strings.Get("ApplicationSettings_TextBoxCameraAddress_Placeholder")
			};
			LabelCameraUserName = NewCameraLabel("LabelCameraUserName", new Point(300, 56), 220, font);
			LabelCameraUserName.Text = Strings.Get("ApplicationSettings_LabelCameraUserName_Text");
			TextBoxCameraUserName = new TextBox
			{
				Name = "TextBoxCameraUserName",
				BackColor = Color.White,
				ForeColor = Color.Black,
				Font = font,
				Location = new Point(300, 80),
				Size = new Size(220, 28)
			};
			// The password label is 430 wide so that it spans both the password box and the eye
			// button beside it.
			LabelCameraPassword = NewCameraLabel("LabelCameraPassword", new Point(540, 56), 430, font);
			LabelCameraPassword.Text = Strings.Get("ApplicationSettings_LabelCameraPassword_Text");
			TextBoxCameraPassword = new TextBox
			{
				Name = "TextBoxCameraPassword",
				BackColor = Color.White,
				ForeColor = Color.Black,
				Font = font,
				Location = new Point(540, 80),
				Size = new Size(380, 28),
				PasswordChar = '●',
				UseSystemPasswordChar = true
			};
			// The eye button sits at x 928, 8 pixels right of the 380-wide password box that ends
			// at 920. Its Tag holds that box's name, and it is kept out of the tab order.
			ButtonShowCameraPassword = new RockPillButton
			{
				Name = "ButtonShowCameraPassword",
				AccessibleName = Strings.Get("ApplicationSettings_ButtonShowCameraPassword_AccessibleName"),
				CenterText = true,
				FlatStyle = FlatStyle.Flat,
				Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, 0),
				ForeColor = RockTheme.Header,
				IsLight = true,
				Location = new Point(928, 80),
				Size = new Size(44, 28),
				TabStop = false,
				Tag = "TextBoxCameraPassword",
				Text = string.Empty,
				UseVisualStyleBackColor = false
			};
			ButtonTestCameraConnection = new RockPillButton
			{
				Name = "ButtonTestCameraConnection",
				CenterText = true,
				Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0),
				ForeColor = Color.White,
				IsPrimary = true,
				Location = new Point(20, 124),
				Size = new Size(240, 40),
				Text = Strings.Get("ApplicationSettings_ButtonTestCameraConnection_Text"),
				UseVisualStyleBackColor = false
			};
			ButtonShowCameraSetupSteps = new RockPillButton
			{
				Name = "ButtonShowCameraSetupSteps",
				CenterText = true,
				Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0),
				ForeColor = RockTheme.Header,
				IsLight = true,
				Location = new Point(276, 124),
				Size = new Size(320, 40),
				Text = Strings.Get("ApplicationSettings_ButtonShowCameraSetupSteps_Text"),
				UseVisualStyleBackColor = false
			};
			// The status label starts empty and is two lines tall so that test results and failure
			// text can wrap. The help label below it is dimmed.
			LabelCameraStatus = NewCameraLabel("LabelCameraStatus", new Point(20, 176), 950, font);
			LabelCameraStatus.Size = new Size(950, 48);
			LabelCameraStatus.Text = string.Empty;
			LabelCameraHelp = NewCameraLabel("LabelCameraHelp", new Point(20, 228), 950, font);
			LabelCameraHelp.Size = new Size(950, 60);
			LabelCameraHelp.ForeColor = Color.DimGray;
			LabelCameraHelp.Text = Strings.Get("ApplicationSettings_LabelCameraHelp_Text");
			GroupBoxNetworkCamera.Controls.Add(LabelCameraAddress);
			GroupBoxNetworkCamera.Controls.Add(TextBoxCameraAddress);
			GroupBoxNetworkCamera.Controls.Add(LabelCameraUserName);
			GroupBoxNetworkCamera.Controls.Add(TextBoxCameraUserName);
			GroupBoxNetworkCamera.Controls.Add(LabelCameraPassword);
			GroupBoxNetworkCamera.Controls.Add(TextBoxCameraPassword);
			GroupBoxNetworkCamera.Controls.Add(ButtonShowCameraPassword);
			GroupBoxNetworkCamera.Controls.Add(ButtonTestCameraConnection);
			GroupBoxNetworkCamera.Controls.Add(ButtonShowCameraSetupSteps);
			GroupBoxNetworkCamera.Controls.Add(LabelCameraStatus);
			GroupBoxNetworkCamera.Controls.Add(LabelCameraHelp);
			// The card joins PanelKiosk only after all its children are added.
			PanelKiosk.Controls.Add(GroupBoxNetworkCamera);
			LorleVelToolTips.Set(GroupBoxNetworkCamera, "ApplicationSettings_GroupBoxNetworkCamera_ToolTip");
			LorleVelToolTips.Set(LabelCameraAddress, "ApplicationSettings_LabelCameraAddress_ToolTip");
			LorleVelToolTips.Set(TextBoxCameraAddress, "ApplicationSettings_TextBoxCameraAddress_ToolTip");
			LorleVelToolTips.Set(LabelCameraUserName, "ApplicationSettings_LabelCameraUserName_ToolTip");
			LorleVelToolTips.Set(TextBoxCameraUserName, "ApplicationSettings_TextBoxCameraUserName_ToolTip");
			LorleVelToolTips.Set(LabelCameraPassword, "ApplicationSettings_LabelCameraPassword_ToolTip");
			LorleVelToolTips.Set(TextBoxCameraPassword, "ApplicationSettings_TextBoxCameraPassword_ToolTip");
			LorleVelToolTips.Set(ButtonShowCameraPassword, "ApplicationSettings_ButtonShowCameraPassword_ToolTip");
			LorleVelToolTips.Set(ButtonTestCameraConnection, "ApplicationSettings_ButtonTestCameraConnection_ToolTip");
			LorleVelToolTips.Set(ButtonShowCameraSetupSteps, "ApplicationSettings_ButtonShowCameraSetupSteps_ToolTip");
			LorleVelToolTips.Set(LabelCameraStatus, "ApplicationSettings_LabelCameraStatus_ToolTip");
			LorleVelToolTips.Set(LabelCameraHelp, "ApplicationSettings_LabelCameraHelp_ToolTip");
			// The reveal button gets both the shared ButtonShowSecret_Click handler and a
			// SecretEye binding.
			ButtonShowCameraPassword.Click += ButtonShowSecret_Click;
			SecretEye.Bind(this, new Button[] { ButtonShowCameraPassword });
			ButtonTestCameraConnection.Click += ButtonTestCameraConnection_Click;
			ButtonShowCameraSetupSteps.Click += ButtonShowCameraSetupSteps_Click;
		}

		/// <summary>
		/// Shared label factory for the camera card. Labels have a fixed height of 24 and no auto
		/// size, and text that does not fit is cut with an ellipsis instead of resizing the label.
		/// </summary>
		private static Label NewCameraLabel(string name, Point location, int width, Font font)
		{
			return new Label
			{
				Name = name,
				AutoSize = false,
				AutoEllipsis = true,
				BackColor = RockTheme.Card,
				ForeColor = RockTheme.Label,
				Font = font,
				Location = location,
				Size = new Size(width, 24)
			};
		}

		/// <summary>
		/// Fills the camera card from UserSettings and returns quietly if the card was never built.
		/// The stored password is never put into the box: the box is emptied and removed from
		/// _revealedSecrets, and only the label switches to the saved-password text when a password
		/// exists. Missing settings give empty boxes.
		/// </summary>
		private void ShowNetworkCamera()
		{
			if (this.TextBoxCameraAddress == null || this.TextBoxCameraUserName == null || this.TextBoxCameraPassword == null || this.LabelCameraPassword == null)
			{
				return;
			}
			TextBoxCameraAddress.Text = UserSettings?.CameraAddress ?? string.Empty;
			TextBoxCameraUserName.Text = UserSettings?.CameraUserName ?? string.Empty;
			_revealedSecrets.Remove(TextBoxCameraPassword);
			TextBoxCameraPassword.Text = string.Empty;
			bool savedPassword = !string.IsNullOrEmpty(UserSettings?.CameraPassword);
			LabelCameraPassword.Text = Strings.Get(savedPassword ? "ApplicationSettings_CameraPasswordSaved_Text" : "ApplicationSettings_LabelCameraPassword_Text");
			if (this.LabelCameraStatus != null)
			{
				LabelCameraStatus.Text = string.Empty;
			}
		}

		/// <summary>
		/// Copies the card into UserSettings and does nothing if either the settings or the card is
		/// absent. The kind is normalized and the address and user name are trimmed. The password
		/// passes through KeepSecretIfBlank together with the value already stored, and a null pin
		/// becomes empty.
		/// </summary>
		private void ReadNetworkCameraIntoSettings()
		{
			if (UserSettings == null || this.TextBoxCameraAddress == null || this.TextBoxCameraUserName == null || this.TextBoxCameraPassword == null)
			{
				return;
			}
			UserSettings.CameraKind = Camera.CameraKinds.Normalize(UserSettings.CameraKind);
			UserSettings.CameraAddress = TextBoxCameraAddress.Text.Trim();
			UserSettings.CameraUserName = TextBoxCameraUserName.Text.Trim();
			UserSettings.CameraPassword = KeepSecretIfBlank(TextBoxCameraPassword, UserSettings.CameraPassword);
			UserSettings.CameraCertificatePin ??= string.Empty;
		}

		/// <summary>
		/// Builds a connection from what the card shows now without writing to UserSettings, so a
		/// test can run on unsaved edits. The password is the edited text in the box if any, else
		/// the saved setting, else CameraSettingsStore.Password(). For example, a blank box with
		/// saved "x" uses "x". The kind and certificate pin come from the settings.
		/// </summary>
		private Camera.CameraConnection CameraFromCard()
		{
			string typed = this.TextBoxCameraPassword == null ? string.Empty : EditedSecretText(TextBoxCameraPassword);
			string password = typed.Length > 0 ? typed : UserSettings?.CameraPassword ?? string.Empty;
			if (password.Length == 0)
			{
				password = Camera.CameraSettingsStore.Password();
			}
			return new Camera.CameraConnection
			{
				Kind = Camera.CameraKinds.Normalize(UserSettings?.CameraKind),
				Address = this.TextBoxCameraAddress?.Text.Trim() ?? string.Empty,
				UserName = this.TextBoxCameraUserName?.Text.Trim() ?? string.Empty,
				Password = password,
				CertificatePin = UserSettings?.CameraCertificatePin ?? string.Empty
			};
		}

		/// <summary>
		/// This async void click handler uses _cameraTestRunning and the disabled button to stop a
		/// second test from starting while one is awaiting.
		/// </summary>
		private async void ButtonTestCameraConnection_Click(object sender, EventArgs e)
		{
			if (_cameraTestRunning || this.ButtonTestCameraConnection == null || this.LabelCameraStatus == null)
			{
				return;
			}
			Camera.CameraConnection connection = CameraFromCard();
			// The address is checked before the running flag is set, so an invalid address shows
			// an error and leaves the button enabled.
			if (!Camera.CameraAddress.TryParse(connection.Address, out _))
			{
				LabelCameraStatus.ForeColor = RockTheme.Danger;
				LabelCameraStatus.Text = Strings.Get("ApplicationSettings_CameraAddressInvalid_Text");
				return;
			}
			_cameraTestRunning = true;
			ButtonTestCameraConnection.Enabled = false;
			LabelCameraStatus.ForeColor = RockTheme.Label;
			LabelCameraStatus.Text = Strings.Get("ApplicationSettings_CameraTesting_Text");
			try
			{
				// Both the timeout source and the controller are disposed when the test ends,
				// whether it succeeds or throws.
				using (CancellationTokenSource timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
				{
					using (Camera.ICameraController camera = Camera.CameraControllerFactory.Create(connection))
					{
						Camera.CameraTestResult result = await camera.TestConnectionAsync(timeout.Token);
						// The old pin must be read before the assignment below overwrites it;
						// otherwise the change check would compare the new pin with itself.
						string savedPin = UserSettings?.CameraCertificatePin ?? string.Empty;
						// Only a non-empty pin replaces the stored one, and only on the in-memory
						// UserSettings. An empty pin from the test leaves the saved pin as it was.
						if (UserSettings != null && result.CertificatePin.Length > 0)
						{
							UserSettings.CameraCertificatePin = result.CertificatePin;
						}
						// The message is built in parts: the formatted success text with the model
						// or an unknown-model text, then the encryption note, then a cannot-move
						// note when there is no pan and tilt, then a certificate-changed note.
						string model = result.Model.Length > 0 ? result.Model : Strings.Get("ApplicationSettings_CameraModelUnknown_Text");
						string text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ApplicationSettings_CameraTestWorked_Text"), model);
						text = text + " " + Strings.Get(result.Encrypted ? "ApplicationSettings_CameraEncrypted_Text" : "ApplicationSettings_CameraNotEncrypted_Text");
						if (!result.CanMove)
						{
							text = text + " " + Strings.Get("ApplicationSettings_CameraCannotMove_Text");
						}
						// A warning appears only when both the old and the new pin exist and
						// differ ignoring case. Saved "ab12" and new "AB12" count as the same. A
						// first pin with nothing saved is stored without a warning.
						bool changedCertificate = result.CertificatePin.Length > 0 && savedPin.Length > 0 && !string.Equals(savedPin, result.CertificatePin, StringComparison.OrdinalIgnoreCase);
						if (changedCertificate)
						{
							text = text + " " + Strings.Get("ApplicationSettings_CameraCertificateChanged_Text");
						}
						SimpleFileLogger.LogInfo("App Settings: camera Test Connection worked for " + connection.Address + " (" + result.Model + ", firmware " + result.Firmware + ", " + (result.Encrypted ? "HTTPS" : "HTTP") + ", pan and tilt " + (result.CanMove ? "yes" : "no") + ").");
						// A test that worked but is not encrypted still shows its text in the
						// danger color.
						LabelCameraStatus.ForeColor = result.Encrypted ? RockTheme.Label : RockTheme.Danger;
						LabelCameraStatus.Text = text;
					}
				}
			}
			catch (Camera.CameraException ex)
			{
				// Camera failures are logged and shown as the friendly text for their failure
				// kind; other exception types are not caught here.
				Camera.CameraMessages.Log("Test Connection to " + connection.Address, ex);
				LabelCameraStatus.ForeColor = RockTheme.Danger;
				LabelCameraStatus.Text = Camera.CameraMessages.FriendlyText(ex.Failure);
			}
			catch (OperationCanceledException ex)
			{
				// Cancellation from the 30-second token source above is reported with the timeout
				// text.
				SimpleFileLogger.LogWarning("App Settings: camera Test Connection to " + connection.Address + " took longer than 30 seconds.", ex);
				LabelCameraStatus.ForeColor = RockTheme.Danger;
				LabelCameraStatus.Text = Camera.CameraMessages.FriendlyText(Camera.CameraFailure.Timeout);
			}
			finally
			{
				// The flag is cleared on every path. The button is re-enabled only if the form
				// still exists, because it can be closed during the await.
				_cameraTestRunning = false;
				if (!IsDisposed && this.ButtonTestCameraConnection != null)
				{
					ButtonTestCameraConnection.Enabled = true;
				}
			}
		}

		private void ButtonShowCameraSetupSteps_Click(object sender, EventArgs e)
		{
			// The setup steps text appears in a message owned by this form, with the camera card
			// title as its caption.
			OwnedDialog.ShowMessage(this, Strings.Get("NetworkCamera_SetupSteps_Text"), Strings.Get("ApplicationSettings_GroupBoxNetworkCamera_Title"), MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Builds the CCLI card as a plain Panel below the lowest child of PanelKiosk and turns on
		/// AutoScroll so that the 1040-tall panel can be reached. It calls ShowCcli last because
		/// ShowCcli needs every control to exist first.
		/// </summary>
		private void AddCcliCard()
		{
			PanelKiosk.AutoScroll = true;
			// Unlike the camera card, this starts at 0 and adds 24 once to the deepest bottom. A
			// child ending at 730 puts the panel at 754, and an empty panel puts it at 24.
			int top = 0;
			foreach (Control control in PanelKiosk.Controls)
			{
				top = Math.Max(top, control.Bottom);
			}
			Panel panel = new Panel
			{
				Name = "PanelCcli",
				Location = new Point(16, top + 24),
				Size = new Size(940, 1040),
				BackColor = RockTheme.Page
			};
			// Every position is a fixed y value inside the panel. Input controls are kept in _ccli
			// fields for ShowCcli and SaveCcli, while headings and labels are only added.
			panel.Controls.Add(Heading("LabelCcliTitle", "Ccli_CardTitle", 8, 16F));
			panel.Controls.Add(Body("LabelCcliIntro", "Ccli_Intro", 44, 12F));
			panel.Controls.Add(FieldLabel("LabelCcliLicense", "Ccli_License", 148));
			_ccliLicense = FieldBox("TextCcliLicense", 180, 900, "Ccli_License_ToolTip");
			panel.Controls.Add(_ccliLicense);
			panel.Controls.Add(FieldLabel("LabelCcliFont", "Ccli_CreditFont", 228));
			_ccliFont = new ComboBox
			{
				Name = "ComboCcliFont",
				DropDownStyle = ComboBoxStyle.DropDownList,
				Font = new Font("Segoe UI", 12F),
				ForeColor = Color.Black,
				BackColor = Color.White,
				Location = new Point(12, 260),
				Size = new Size(900, 32)
			};
			// The font list is filled from the installed families. If there are none, a single
			// "Segoe UI" entry is added so the list is never empty and SelectFamily can fall back
			// to index 0.
			foreach (string family in WorshipSlideLookBox.InstalledFamilies())
			{
				_ccliFont.Items.Add(family);
			}
			if (_ccliFont.Items.Count == 0)
			{
				_ccliFont.Items.Add("Segoe UI");
			}
			LorleVelToolTips.Set(_ccliFont, "Ccli_CreditFont_ToolTip");
			panel.Controls.Add(_ccliFont);
			panel.Controls.Add(FieldLabel("LabelCcliSize", "Ccli_CreditSize", 308));
			_ccliPoints = FieldBox("TextCcliSize", 340, 160, "Ccli_CreditSize_ToolTip");
			panel.Controls.Add(_ccliPoints);
			// The color buttons do not show the chosen color. They open a picker that updates
			// _ccliColor or _ccliOutlineColor, which SaveCcli writes.
			panel.Controls.Add(CcliPill("ButtonCcliColor", "Ccli_CreditColor", "Ccli_CreditColor_ToolTip", 190, 336, Color.FromArgb(29, 78, 216), () => PickCcliColor()));
			panel.Controls.Add(Heading("LabelCcliSongStyle", "Ccli_SongStyle", 400, 14F));
			panel.Controls.Add(Body("LabelCcliSongIntro", "Ccli_SongStyleIntro", 436, 12F));
			// Toggles sit at x 720, just right of the 700-wide labels that start at x 12, and each
			// label is placed 4 pixels lower than its toggle.
			_ccliBold = Toggle("ToggleCcliBold", "Ccli_Bold_ToolTip", 540);
			_ccliOutline = Toggle("ToggleCcliOutline", "Ccli_Outline_ToolTip", 592);
			_ccliShadow = Toggle("ToggleCcliShadow", "Ccli_Shadow_ToolTip", 644);
			panel.Controls.Add(FieldLabel("LabelCcliBold", "Ccli_Bold", 544));
			panel.Controls.Add(_ccliBold);
			panel.Controls.Add(FieldLabel("LabelCcliOutline", "Ccli_Outline", 596));
			panel.Controls.Add(_ccliOutline);
			panel.Controls.Add(FieldLabel("LabelCcliShadow", "Ccli_Shadow", 648));
			panel.Controls.Add(_ccliShadow);
			panel.Controls.Add(CcliPill("ButtonCcliOutlineColor", "Ccli_OutlineColor", "Ccli_OutlineColor_ToolTip", 12, 704, Color.FromArgb(17, 24, 39), () => PickCcliOutlineColor()));
			panel.Controls.Add(FieldLabel("LabelCcliOutlineWidth", "Ccli_OutlineWidth", 760));
			_ccliOutlineWidth = FieldBox("TextCcliOutlineWidth", 792, 160, "Ccli_OutlineWidth_ToolTip");
			panel.Controls.Add(_ccliOutlineWidth);
			panel.Controls.Add(FieldLabel("LabelCcliSpacing", "Ccli_Spacing", 840));
			_ccliSpacing = FieldBox("TextCcliSpacing", 872, 160, "Ccli_Spacing_ToolTip");
			panel.Controls.Add(_ccliSpacing);
			// Nothing is stored until Save is pressed, and the status label to the right of the
			// button reports the result.
			panel.Controls.Add(CcliPill("ButtonCcliSave", "Ccli_Save", "Ccli_Save_ToolTip", 12, 920, Color.FromArgb(22, 163, 74), () => SaveCcli()));
			_ccliStatus = new Label
			{
				Name = "LabelCcliStatus",
				Font = new Font("Segoe UI", 12F),
				ForeColor = Color.Black,
				BackColor = RockTheme.Page,
				Location = new Point(250, 920),
				Size = new Size(660, 48)
			};
			panel.Controls.Add(_ccliStatus);
			PanelKiosk.Controls.Add(panel);
			ShowCcli();
		}

		/// <summary>
		/// Loads both stored records into the card and replaces empty or non-positive values with
		/// defaults: font "Segoe UI", 18 points, credit color "#F4F4F4", outline color "#000000",
		/// width 2 and spacing 1.25. Numbers use the current culture with up to two decimals, so
		/// 1.25 shows as "1,25" in a comma-decimal culture.
		/// </summary>
		private void ShowCcli()
		{
			SongCreditStyle credit = WorshipSlideDefaults.LoadCredit();
			var stored = WorshipSlideDefaults.Load();
			WorshipSlideLook look = stored.Item1;
			if (_ccliLicense != null)
			{
				_ccliLicense.Text = credit.License;
			}
			SelectFamily(_ccliFont, credit.FontFamily.Length == 0 ? "Segoe UI" : credit.FontFamily);
			if (_ccliPoints != null)
			{
				_ccliPoints.Text = (credit.Points > 0 ? credit.Points : 18.0).ToString("0.##", System.Globalization.CultureInfo.CurrentCulture);
			}
			_ccliColor = string.IsNullOrWhiteSpace(credit.Color) ? "#F4F4F4" : credit.Color;
			if (_ccliBold != null)
			{
				// Bold and outline count as on when greater than zero, but shadow counts as on
				// when it is not zero, so a negative shadow value shows as on.
				_ccliBold.Checked = look.Bold > 0;
			}
			if (_ccliOutline != null)
			{
				_ccliOutline.Checked = look.Outline > 0;
			}
			if (_ccliShadow != null)
			{
				_ccliShadow.Checked = look.Shadow != 0;
			}
			_ccliOutlineColor = string.IsNullOrWhiteSpace(look.OutlineColor) ? "#000000" : look.OutlineColor;
			if (_ccliOutlineWidth != null)
			{
				_ccliOutlineWidth.Text = (look.OutlineWidth > 0 ? look.OutlineWidth : 2.0).ToString("0.##", System.Globalization.CultureInfo.CurrentCulture);
			}
			if (_ccliSpacing != null)
			{
				_ccliSpacing.Text = (look.LineSpacing > 0 ? look.LineSpacing : 1.25).ToString("0.##", System.Globalization.CultureInfo.CurrentCulture);
			}
		}

		/// <summary>
		/// Saves in two parts. The credit record takes the license, font, points and color, and
		/// copies Bold, Outline and Shadow from the stored credit, not from the toggles. The
		/// toggles, outline color, width and spacing go into the slide look through WithStyle, and
		/// stored.Item2 is written back unchanged.
		/// </summary>
		private void SaveCcli()
		{
			SongCreditStyle existing = WorshipSlideDefaults.LoadCredit();
			SongCreditStyle credit = new SongCreditStyle
			{
				License = (_ccliLicense?.Text ?? string.Empty).Trim(),
				FontFamily = _ccliFont?.SelectedItem?.ToString() ?? "Segoe UI",
				Points = Positive(_ccliPoints, 18.0),
				Color = _ccliColor,
				Bold = existing.Bold,
				Outline = existing.Outline,
				Shadow = existing.Shadow
			};
			var stored = WorshipSlideDefaults.Load();
			WorshipSlideLook look = stored.Item1;
			// Each toggle becomes 1 or 0, and a toggle that was never built counts as off;
			// non-positive or unreadable width and spacing fall back to 2 and 1.25.
			WorshipSlideLook updated = look.WithStyle((_ccliBold != null && _ccliBold.Checked) ? 1 : 0, (_ccliOutline != null && _ccliOutline.Checked) ? 1 : 0, (_ccliShadow != null && _ccliShadow.Checked) ? 1 : 0, _ccliOutlineColor, Positive(_ccliOutlineWidth, 2.0), Positive(_ccliSpacing, 1.25));
			WorshipSlideDefaults.Save(updated, stored.Item2);
			WorshipSlideDefaults.SaveCredit(credit);
			if (_ccliStatus != null)
			{
				// The saved message is set only after both saves return without throwing.
				_ccliStatus.Text = Strings.Get("Ccli_Saved");
			}
		}

		private void PickCcliColor()
		{
			_ccliColor = PickHex(_ccliColor);
		}

		private void PickCcliOutlineColor()
		{
			_ccliOutlineColor = PickHex(_ccliOutlineColor);
		}

		/// <summary>
		/// Opens a ColorDialog owned by this form. Cancel returns the current value unchanged. OK
		/// returns "#RRGGBB" with uppercase two-digit hex and drops alpha, so R 255, G 128, B 0
		/// gives "#FF8000".
		/// </summary>
		private string PickHex(string current)
		{
			using (ColorDialog dialog = new ColorDialog())
			{
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return current;
				}
				return "#" + dialog.Color.R.ToString("X2", System.Globalization.CultureInfo.InvariantCulture) + dialog.Color.G.ToString("X2", System.Globalization.CultureInfo.InvariantCulture) + dialog.Color.B.ToString("X2", System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Reads a positive number by trying the current culture first and the invariant culture
		/// second. Float allows no thousands separators, so in a culture with a comma decimal and
		/// dot grouping, "1.25" fails the first parse and the second gives 1.25. Empty, zero,
		/// negative or unreadable text returns the fallback.
		/// </summary>
		private static double Positive(TextBox? box, double fallback)
		{
			string text = (box?.Text ?? string.Empty).Trim();
			if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out double value) && value > 0)
			{
				return value;
			}
			if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) && value > 0)
			{
				return value;
			}
			return fallback;
		}

		/// <summary>
		/// Selects the first item matching the family ignoring case. If none matches, it selects
		/// index 0, which needs at least one item, and a null combo is ignored.
		/// </summary>
		private static void SelectFamily(ComboBox? combo, string family)
		{
			if (combo == null)
			{
				return;
			}
			for (int index = 0; index < combo.Items.Count; index++)
			{
				if (string.Equals(combo.Items[index]?.ToString(), family, StringComparison.OrdinalIgnoreCase))
				{
					combo.SelectedIndex = index;
					return;
				}
			}
			combo.SelectedIndex = 0;
		}

		/// <summary>
		/// Heading, Body and FieldLabel share x 12, black text on the page color and text looked up
		/// from Strings; they differ in font weight, width and height.
		/// </summary>
		private static Label Heading(string name, string key, int y, float size)
		{
			return new Label
			{
				Name = name,
				Text = Strings.Get(key),
				Font = new Font("Segoe UI Semibold", size),
				ForeColor = Color.Black,
				BackColor = RockTheme.Page,
				Location = new Point(12, y),
				Size = new Size(900, 32)
			};
		}

		/// <summary>
		/// Body is 88 tall so that intro text of several lines fits without auto size.
		/// </summary>
		private static Label Body(string name, string key, int y, float size)
		{
			return new Label
			{
				Name = name,
				Text = Strings.Get(key),
				Font = new Font("Segoe UI", size),
				ForeColor = Color.Black,
				BackColor = RockTheme.Page,
				Location = new Point(12, y),
				Size = new Size(900, 88)
			};
		}

		private static Label FieldLabel(string name, string key, int y)
		{
			return new Label
			{
				Name = name,
				Text = Strings.Get(key),
				Font = new Font("Segoe UI Semibold", 12F),
				ForeColor = Color.Black,
				BackColor = RockTheme.Page,
				Location = new Point(12, y),
				Size = new Size(700, 28)
			};
		}
			/// <summary>
			/// The numeric boxes made here are read back through Positive, so any text is accepted
			/// while typing.
			/// </summary>
			private static TextBox FieldBox(string name, int y, int width, string toolTipKey)
		{
			var box = new TextBox
			{
				Name = name,
				Font = new Font("Segoe UI", 12F),
				Location = new Point(12, y),
				Size = new Size(width, 32)
			};
			LorleVelToolTips.Set(box, toolTipKey);
			return box;
		}

		/// <summary>
		/// The toggle's tool tip is set here, but its label is a separate FieldLabel added by the
		/// caller.
		/// </summary>
		private static RockToggle Toggle(string name, string toolTipKey, int y)
		{
			var toggle = new RockToggle
			{
				Name = name,
				Location = new Point(720, y),
				Size = new Size(64, 32)
			};
			LorleVelToolTips.Set(toggle, toolTipKey);
			return toggle;
		}

		/// <summary>
		/// Wraps a parameterless Action as the click handler so callers can pass a method call
		/// instead of an event handler. Every pill is 240 by 44, with white text on the given back
		/// color.
		/// </summary>
		private static RockPillButton CcliPill(string name, string textKey, string toolTipKey, int x, int y, Color color, Action click)
		{
			var pill = new RockPillButton
			{
				Name = name,
				Text = Strings.Get(textKey),
				CenterText = true,
				BackColor = color,
				ForeColor = Color.White,
				Font = new Font("Segoe UI Semibold", 12F),
				Location = new Point(x, y),
				Size = new Size(240, 44)
			};
			LorleVelToolTips.Set(pill, toolTipKey);
			pill.Click += (_, _) => click();
			return pill;
		}
	}
}
