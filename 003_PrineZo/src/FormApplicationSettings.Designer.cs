using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormApplicationSettings : Form
    {
        /// <summary>
        /// Adds the Live Stream Mailbox card under the company information card.
        /// </summary>
        private void AddLiveStreamMailboxCard()
        {
            System.Drawing.Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            GroupBoxLiveStreamMailbox = new RockCardPanel
            {
                Name = "GroupBoxLiveStreamMailbox", BackColor = RockTheme.Card,
                Location = new Point(8, groupBox3.Bottom + 12), Size = new Size(1016, 200),
                Title = Strings.Get("ApplicationSettings_GroupBoxLiveStreamMailbox_Title")
            };
            LabelLiveStreamPptMailbox = NewLiveStreamMailboxLabel("LabelLiveStreamPptMailbox", new Point(20, 56), 470, inputFont);
            LabelLiveStreamPptMailbox.Text = Strings.Get("ApplicationSettings_LabelLiveStreamPptMailbox_Text");
            TextBoxLiveStreamPptMailbox = new TextBox
            {
                Name = "TextBoxLiveStreamPptMailbox", BackColor = Color.White, ForeColor = Color.Black,
                Font = inputFont, Location = new Point(20, 80), Size = new Size(470, 28)
            };
            LabelLiveStreamPptMailboxPassword = NewLiveStreamMailboxLabel("LabelLiveStreamPptMailboxPassword", new Point(510, 56), 490, inputFont);
            LabelLiveStreamPptMailboxPassword.Text = Strings.Get("ApplicationSettings_LabelLiveStreamPptMailboxPassword_Text");
            TextBoxLiveStreamPptMailboxPassword = new TextBox
            {
                Name = "TextBoxLiveStreamPptMailboxPassword", BackColor = Color.White, ForeColor = Color.Black,
                Font = inputFont, Location = new Point(510, 80), Size = new Size(430, 28),
                PasswordChar = '●', UseSystemPasswordChar = true
            };
            ButtonShowLiveStreamPptMailboxPassword = new RockPillButton
            {
                Name = "ButtonShowLiveStreamPptMailboxPassword",
                AccessibleName = Strings.Get("ApplicationSettings_ButtonShowLiveStreamPptMailboxPassword_AccessibleName"),
                CenterText = true, FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI Emoji", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                ForeColor = RockTheme.Header, IsLight = true, Location = new Point(950, 80), Size = new Size(44, 28),
                TabStop = false, Tag = "TextBoxLiveStreamPptMailboxPassword", Text = string.Empty, UseVisualStyleBackColor = false
            };
            LabelLiveStreamPptMailboxHelp = NewLiveStreamMailboxLabel("LabelLiveStreamPptMailboxHelp", new Point(20, 120), 976, inputFont);
            LabelLiveStreamPptMailboxHelp.Size = new Size(976, 64);
            LabelLiveStreamPptMailboxHelp.Text = Strings.Get("ApplicationSettings_LabelLiveStreamPptMailboxHelp_Text");
            GroupBoxLiveStreamMailbox.Controls.Add(LabelLiveStreamPptMailbox);
            GroupBoxLiveStreamMailbox.Controls.Add(TextBoxLiveStreamPptMailbox);
            GroupBoxLiveStreamMailbox.Controls.Add(LabelLiveStreamPptMailboxPassword);
            GroupBoxLiveStreamMailbox.Controls.Add(TextBoxLiveStreamPptMailboxPassword);
            GroupBoxLiveStreamMailbox.Controls.Add(ButtonShowLiveStreamPptMailboxPassword);
            GroupBoxLiveStreamMailbox.Controls.Add(LabelLiveStreamPptMailboxHelp);
            PanelFiles.Controls.Add(GroupBoxLiveStreamMailbox);
            LorleVelToolTips.Set(GroupBoxLiveStreamMailbox, "ApplicationSettings_GroupBoxLiveStreamMailbox_ToolTip");
            LorleVelToolTips.Set(LabelLiveStreamPptMailbox, "ApplicationSettings_LabelLiveStreamPptMailbox_ToolTip");
            LorleVelToolTips.Set(TextBoxLiveStreamPptMailbox, "ApplicationSettings_TextBoxLiveStreamPptMailbox_ToolTip");
            LorleVelToolTips.Set(LabelLiveStreamPptMailboxPassword, "ApplicationSettings_LabelLiveStreamPptMailboxPassword_ToolTip");
            LorleVelToolTips.Set(TextBoxLiveStreamPptMailboxPassword, "ApplicationSettings_TextBoxLiveStreamPptMailboxPassword_ToolTip");
            LorleVelToolTips.Set(LabelLiveStreamPptMailboxHelp, "ApplicationSettings_LabelLiveStreamPptMailboxHelp_ToolTip");
            ButtonShowLiveStreamPptMailboxPassword.Click += ButtonShowSecret_Click;
            SecretEye.Bind(this, new Button[] { ButtonShowLiveStreamPptMailboxPassword });
        }

        /// <summary>
        /// Builds one of the Live Stream Mailbox labels, which all share the same plain look.
        /// </summary>
        static Label NewLiveStreamMailboxLabel(string name, Point location, int width, Font font)
        {
            return new Label
            {
                Name = name, AutoSize = false, AutoEllipsis = true, BackColor = RockTheme.Card,
                ForeColor = RockTheme.Label, Font = font, Location = location, Size = new Size(width, 24)
            };
        }

        /// <summary>
        /// Shows the saved Live Stream Mailbox address and its saved E-mail Service app password.
        /// </summary>
        void ShowLiveStreamMailbox()
        {
            if (TextBoxLiveStreamPptMailbox == null || TextBoxLiveStreamPptMailboxPassword == null
                || LabelLiveStreamPptMailboxPassword == null) { return; }
            TextBoxLiveStreamPptMailbox.Text = UserSettings?.LiveStreamPptMailbox ?? string.Empty;
            string churchMailbox = ChurchTenantService.Instance.MinistrySmtpUser;
            // Blank settings quietly mean the church mailbox, so the box can tell who is in effect.
            TextBoxLiveStreamPptMailbox.PlaceholderText = string.IsNullOrWhiteSpace(churchMailbox)
                ? Strings.Get("ApplicationSettings_LiveStreamPptMailboxNoFallback_Placeholder")
                : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("ApplicationSettings_LiveStreamPptMailboxFallback_Placeholder"), churchMailbox);
            _revealedSecrets.Remove(TextBoxLiveStreamPptMailboxPassword);
            TextBoxLiveStreamPptMailboxPassword.Text = string.Empty;
            bool hasPassword = !string.IsNullOrEmpty(UserSettings?.LiveStreamPptMailboxPassword);
            LabelLiveStreamPptMailboxPassword.Text = Strings.Get(hasPassword
                ? "ApplicationSettings_LiveStreamPptMailboxPasswordSaved_Text"
                : "ApplicationSettings_LabelLiveStreamPptMailboxPassword_Text");
        }

        /// <summary>
        /// Reads the Live Stream Mailbox fields back into the settings. A blank mailbox means
        /// the church mailbox and a blank password means that the password is kept as is.
        /// </summary>
        void ReadLiveStreamMailboxIntoSettings()
        {
            if (UserSettings == null || TextBoxLiveStreamPptMailbox == null
                || TextBoxLiveStreamPptMailboxPassword == null) { return; }
            UserSettings.LiveStreamPptMailbox = TextBoxLiveStreamPptMailbox.Text.Trim();
            string password = EditedSecretText(TextBoxLiveStreamPptMailboxPassword);
            if (!string.IsNullOrEmpty(password))
            {
                UserSettings.LiveStreamPptMailboxPassword = password;
                SimpleFileLogger.LogInfo("App Settings: a new Live Stream PowerPoints mailbox password was typed for "
                    + MailboxForLog(UserSettings.LiveStreamPptMailbox) + ".");
            }
        }

        /// <summary>
        /// Names the saved Live Stream PowerPoints mailbox for the log, leaving the password out.
        /// </summary>
        static string MailboxForLog(string address)
        {
            return string.IsNullOrWhiteSpace(address) ? "(blank address: church mailbox)" : address.Trim();
        }

        /// <summary>
        /// Adds the Outreach network accounts screen: the share toggle, the network code box
        /// with its Test and Send now buttons, the Apply button, and a status line.
        /// </summary>
        private void AddOutreachNetworkCard()
        {
            if (!OperatingSystem.IsWindows()) { return; }
            System.Drawing.Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            TabPageOutreachNetwork = new TabPage
            {
                Name = "TabPageOutreachNetwork", AutoScroll = true, BackColor = RockTheme.Page,
                Text = NetworkText.Get("TabTitle")
            };
            int panelTop = 24;

            CardOutreachNetwork = new RockCardPanel
            {
                Name = "CardOutreachNetwork", BackColor = RockTheme.Card,
                Location = new Point(24, panelTop), Size = new Size(980, 336),
                Title = NetworkText.Get("CardTitle")
            };
            ToggleShareCoverage = new RockToggle
            {
                Name = "ToggleShareCoverage", AutoSize = false, BackColor = RockTheme.Card,
                ForeColor = RockTheme.Label, Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(24, 56), Size = new Size(920, 48),
                Text = NetworkText.Get("Toggle")
            };
            LabelNetworkJoinCode = new Label
            {
                Name = "LabelNetworkJoinCode", AutoSize = false, Location = new Point(24, 120), Size = new Size(220, 32),
                Font = inputFont, ForeColor = RockTheme.Label, BackColor = RockTheme.Card,
                TextAlign = ContentAlignment.MiddleLeft, Text = NetworkText.Get("JoinLabel")
            };
            TextBoxNetworkJoinCode = new TextBox
            {
                Name = "TextBoxNetworkJoinCode", Location = new Point(250, 120), Size = new Size(260, 32),
                Font = inputFont, MaxLength = 32, CharacterCasing = CharacterCasing.Upper,
                PlaceholderText = "SWN-XXXX-XXXX-XXXX"
            };
            ButtonTestNetwork = new RockPillButton
            {
                Name = "ButtonTestNetwork", Text = NetworkText.Get("Test"),
                CenterText = true, IsLight = true, Font = new Font("Segoe UI Semibold", 12F),
                Bounds = new Rectangle(524, 112, 260, 48)
            };
            ButtonSendCoverageNow = new RockPillButton
            {
                Name = "ButtonSendCoverageNow", Text = NetworkText.Get("SendNow"),
                CenterText = true, IsLight = true, Font = new Font("Segoe UI Semibold", 12F),
                Bounds = new Rectangle(24, 172, 260, 48)
            };
            ButtonApplyJoinCode = new RockPillButton
            {
                Name = "ButtonApplyJoinCode", Text = NetworkText.Get("Apply"),
                CenterText = true, IsLight = true, Font = new Font("Segoe UI Semibold", 12F),
                Bounds = new Rectangle(24, 268, 260, 48)
            };
            LabelNetworkStatus = new Label
            {
                Name = "LabelNetworkStatus", AutoSize = false, Location = new Point(300, 172), Size = new Size(650, 80),
                Font = inputFont, ForeColor = RockTheme.Label, BackColor = RockTheme.Card
            };
            CardOutreachNetwork.Controls.Add(ToggleShareCoverage);
            CardOutreachNetwork.Controls.Add(LabelNetworkJoinCode);
            CardOutreachNetwork.Controls.Add(TextBoxNetworkJoinCode);
            CardOutreachNetwork.Controls.Add(ButtonTestNetwork);
            CardOutreachNetwork.Controls.Add(ButtonSendCoverageNow);
            CardOutreachNetwork.Controls.Add(ButtonApplyJoinCode);
            CardOutreachNetwork.Controls.Add(LabelNetworkStatus);
            TabPageOutreachNetwork.Controls.Add(CardOutreachNetwork);
            TabsAccounts.Controls.Add(TabPageOutreachNetwork);
            LorleVelToolTips.SetWords(CardOutreachNetwork, NetworkText.Get("CardTip"));
            LorleVelToolTips.SetWords(ToggleShareCoverage, NetworkText.Get("ToggleTip"));
            LorleVelToolTips.SetWords(LabelNetworkJoinCode, NetworkText.Get("JoinTip"));
            LorleVelToolTips.SetWords(TextBoxNetworkJoinCode, NetworkText.Get("JoinTip"));
            LorleVelToolTips.SetWords(ButtonTestNetwork, NetworkText.Get("TestTip"));
            LorleVelToolTips.SetWords(ButtonSendCoverageNow, NetworkText.Get("SendNowTip"));
            LorleVelToolTips.SetWords(ButtonApplyJoinCode, NetworkText.Get("ApplyTip"));
            LorleVelToolTips.SetWords(LabelNetworkStatus, NetworkText.Get("StatusTip"));
            _networkLoading = true;
            ToggleShareCoverage.Checked = CanvassNetwork.Enabled;
            _networkLoading = false;
            ShowNetworkStatus(string.Empty);
            ToggleShareCoverage.CheckedChanged += (_, _) =>
            {
                if (_networkLoading) { return; }
                if (!CanvassNetwork.SetEnabled(ToggleShareCoverage.Checked))
                {
                    ShowNetworkStatus(NetworkText.Get("CouldNotSave"));
                    return;
                }
                ShowNetworkStatus(string.Empty);
            };
            ButtonTestNetwork.Click += async (_, _) =>
                await RunNetworkAsync(() => CanvassNetwork.TestAsync(TextBoxNetworkJoinCode.Text), clearCode: true);
            ButtonSendCoverageNow.Click += async (_, _) =>
                await RunNetworkAsync(CanvassNetwork.SendAllNowAsync);
            ButtonApplyJoinCode.Click += (_, _) => OpenJoinCodeApplication();
        }

        /// <summary>
        /// Shows the form used to apply for a join code, filled with the church details
        /// taken from the form.
        /// </summary>
        private void OpenJoinCodeApplication()
        {
            try
            {
                CanvassNetwork.JoinRequest details = new()
                {
                    Church = TextBoxMinistryName.Text, City = TextBoxMinistryCity.Text,
                    State = ComboBoxMinistryStateProvince.Text, Phone = TextBoxMinistryPhone.Text,
                    Email = TextBoxMinistryEmail.Text, Website = TextBoxMinistryWebsite.Text
                };
                using FormNetworkJoinRequest form = new(details);
                if (OwnedDialog.ShowDialogInFront(this, form) == DialogResult.OK)
                {
                    ShowNetworkStatus(NetworkText.Get("ApplySent"));
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning("Outreach network join code application form did not open.", error);
                ShowNetworkStatus(NetworkText.Get("CouldNotReach"));
            }
        }

        /// <summary>
        /// Runs a network action with the buttons turned off, then shows its outcome.
        /// </summary>
        private async Task RunNetworkAsync(Func<Task<CanvassNetwork.Outcome>> work, bool clearCode = false)
        {
            if (ButtonTestNetwork == null || ButtonSendCoverageNow == null) { return; }
            ButtonTestNetwork.Enabled = false;
            ButtonSendCoverageNow.Enabled = false;
            ShowNetworkStatus(NetworkText.Get("Working"));
            try
            {
                CanvassNetwork.Outcome outcome = await work();
                if (clearCode && outcome.Ok && TextBoxNetworkJoinCode != null) { TextBoxNetworkJoinCode.Text = string.Empty; }
                ShowNetworkStatus(outcome.Message);
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning("Outreach network button did not finish.", error);
                ShowNetworkStatus(NetworkText.Get("CouldNotReach"));
            }
            finally
            {
                if (!IsDisposed)
                {
                    ButtonTestNetwork.Enabled = true;
                    ButtonSendCoverageNow.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Shows the join state and the result of the last network action.
        /// </summary>
        private void ShowNetworkStatus(string lastResult)
        {
            if (LabelNetworkStatus == null || IsDisposed) { return; }
            string standing = CanvassNetwork.Joined
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture, NetworkText.Get("StatusJoined"), CanvassNetwork.ChurchName, CanvassNetwork.QueuedCount)
                : NetworkText.Get("StatusNotJoined");
            LabelNetworkStatus.Text = lastResult.Length > 0 ? lastResult + Environment.NewLine + standing : standing;
        }

        /// <summary>
        /// Adds the Phone photos & tiles card under the Kiosk card, with the port spinner, the firewall
        /// button, and a live status line underneath.
        /// </summary>
        private void AddPhonePhotosCard()
        {
            System.Drawing.Font inputFont = new("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            int cardTop = 16;
            foreach (Control existing in PanelKiosk.Controls) { cardTop = Math.Max(cardTop, existing.Bottom + 20); }
            RockCardPanel card = new()
            {
                Name = "GroupBoxPhonePhotos", BackColor = RockTheme.Card, Location = new Point(8, cardTop),
                Size = new Size(990, 260), Title = Strings.Get("ApplicationSettings_GroupBoxPhonePhotos_Title")
            };

            Label portLabel = NewCameraLabel("LabelPhonePagePort", new Point(20, 66), 300, inputFont);
            portLabel.Text = Strings.Get("ApplicationSettings_LabelPhonePagePort_Text");
            NumericPhonePagePort = new NumericUpDown
            {
                Name = "NumericPhonePagePort", Font = inputFont, Minimum = 1024, Maximum = 65530, Value = 48231,
                Location = new Point(330, 62), Size = new Size(140, 30)
            };
            RockPillButton firewallButton = new()
            {
                Name = "ButtonAllowPhonesFirewall", CenterText = true, Font = new Font("Segoe UI Semibold", 12F),
                ForeColor = RockTheme.Header,
                IsLight = true, Location = new Point(490, 58), Size = new Size(380, 40),
                Text = Strings.Get("ApplicationSettings_ButtonAllowPhonesFirewall_Text"), UseVisualStyleBackColor = false
            };
            firewallButton.Click += ButtonAllowPhonesFirewall_Click;

            LabelPhonePhotosStatus = NewCameraLabel("LabelPhonePhotosStatus", new Point(20, 112), 950, inputFont);
            LabelPhonePhotosStatus.Size = new Size(950, 52);
            Label helpLabel = NewCameraLabel("LabelPhonePhotosHelp", new Point(20, 168), 950, inputFont);
            helpLabel.Size = new Size(950, 76);
            helpLabel.ForeColor = System.Drawing.Color.DimGray;
            helpLabel.Text = Strings.Get("ApplicationSettings_LabelPhonePhotosHelp_Text");

            card.Controls.Add(portLabel);
            card.Controls.Add(NumericPhonePagePort);
            card.Controls.Add(firewallButton);
            card.Controls.Add(LabelPhonePhotosStatus);
            card.Controls.Add(helpLabel);
            PanelKiosk.Controls.Add(card);
            LorleVelToolTips.Set(card, "ApplicationSettings_GroupBoxPhonePhotos_ToolTip");
            LorleVelToolTips.Set(portLabel, "ApplicationSettings_LabelPhonePagePort_ToolTip");
            LorleVelToolTips.Set(NumericPhonePagePort, "ApplicationSettings_NumericPhonePagePort_ToolTip");
            LorleVelToolTips.Set(firewallButton, "ApplicationSettings_ButtonAllowPhonesFirewall_ToolTip");
            LorleVelToolTips.Set(LabelPhonePhotosStatus, "ApplicationSettings_LabelPhonePhotosStatus_ToolTip");
            LorleVelToolTips.Set(helpLabel, "ApplicationSettings_LabelPhonePhotosHelp_ToolTip");
        }

        /// <summary>
        /// Shows the saved port, made whole by MediaPhoneRules, beside the address already known.
        /// </summary>
        private void ShowPhonePhotos()
        {
            if (NumericPhonePagePort == null || LabelPhonePhotosStatus == null) { return; }
            int port = MediaPhoneRules.FirstPort(UserSettings?.PhonePagePort ?? 48231);
            NumericPhonePagePort.Value = Math.Clamp(port, (int)NumericPhonePagePort.Minimum, (int)NumericPhonePagePort.Maximum);
            LabelPhonePhotosStatus.ForeColor = RockTheme.Label;
            LabelPhonePhotosStatus.Text = NetworkLine();
        }

        /// <summary>
        /// Keeps the spinner's number in the saved field; the form's Save carries it to disk.
        /// </summary>
        private void ReadPhonePhotosIntoSettings()
        {
            if (UserSettings != null && NumericPhonePagePort != null)
                UserSettings.PhonePagePort = MediaPhoneRules.FirstPort((int)NumericPhonePagePort.Value);
        }

        /// <summary>
        /// Says which Wi-Fi or Ethernet address the link will reach, or that there is none at all.
        /// </summary>
        private static string NetworkLine()
        {
            System.Net.IPAddress address = MediaPhoneRules.ChooseLanAddress();
            return address == null
                ? Strings.Get("PhonePhoto_NoNetwork")
                : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("PhonePhoto_ThisComputerNetwork"), MediaPhoneRules.NetworkHint(address));
        }

        /// <summary>
        /// Adds the firewall rule for the phone page port, then repeats the network line.
        /// </summary>
        private void ButtonAllowPhonesFirewall_Click(object sender, EventArgs e)
        {
            if (NumericPhonePagePort == null || LabelPhonePhotosStatus == null) { return; }
            int port = MediaPhoneRules.FirstPort((int)NumericPhonePagePort.Value);
            bool ok = PhonePageFirewall.EnsureRule(port, true);
            LabelPhonePhotosStatus.ForeColor = ok ? RockTheme.Label : RockTheme.Danger;
            LabelPhonePhotosStatus.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get(ok ? "ApplicationSettings_PhoneFirewallAdded_Text" : "ApplicationSettings_PhoneFirewallNotAdded_Text"),
                MediaPhoneRules.FirewallPorts(port)) + " " + NetworkLine();
        }
    }
}
