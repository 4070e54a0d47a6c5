/*
 * Collects a user name, full name, email and a password typed twice, checks them locally with
 * FirstAdministrator.RejectionKey, then asks RolesDatabase to create the first administrator for
 * the device identifier passed to the constructor. BuildLayout creates every control in code, and
 * the constructor attaches tooltips, the eye-button binding and mnemonics only after that. A
 * rejection or failure shows localized text in LabelStatus and keeps the dialog open. Success
 * stores CreatedUserName, clears both password boxes and closes with DialogResult.OK, while Exit
 * or Esc closes with Cancel.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// Lets an operator create the first administrator account for this device.
    /// </summary>
    public sealed class FormCreateAdminAccount : Form
    {
        /// <summary>
        /// A null pcId becomes an empty string in the constructor, so the database call never
        /// receives null.
        /// </summary>
        private readonly string _pcId;

        /// <summary>
        /// Stays empty until creation succeeds, so callers should read it only after an OK result.
        /// </summary>
        public string CreatedUserName { get; private set; } = string.Empty;

        private readonly TextBox TextBoxUserName = new();
        private readonly TextBox TextBoxFullName = new();
        private readonly TextBox TextBoxEmail = new();
        private readonly TextBox TextBoxPassword = new();
        private readonly TextBox TextBoxConfirm = new();
        private readonly RockPillButton ButtonShowPassword = new();
        private readonly RockPillButton ButtonShowConfirm = new();
        private readonly Label LabelStatus = new();
        private readonly RockPillButton ButtonCreate = new();
        private readonly RockPillButton ButtonExit = new();

        public FormCreateAdminAccount(string pcId)
        {
            _pcId = pcId ?? string.Empty;
            BuildLayout();
            LorleVelToolTips.Attach(this);
            // Runs after BuildLayout, by which point both eye buttons have their Name and Tag set.
            SecretEye.Bind(this, new Button[] { ButtonShowPassword, ButtonShowConfirm });
            RockMnemonic.Apply(this);
        }

        private void BuildLayout()
        {
            SuspendLayout();
            // The 96 DPI baseline means the hard-coded pixel positions below are in 96-DPI units
            // and get scaled at runtime.
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.FromArgb(233, 239, 248);
            ClientSize = new Size(1000, 760);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "FormCreateAdminAccount";
            Text = Strings.Get("CreateAdminAccount_Form_Text");

            RockHeaderBar header = new RockHeaderBar
            {
                Name = "HeaderBar", Location = new Point(0, 0), Size = new Size(1000, 88),
                BackColor = Color.FromArgb(15, 37, 71), ForeColor = Color.White
            };
            header.Controls.Add(new Label
            {
                Name = "LabelHeader", AutoSize = false,
                Font = new Font("Segoe UI Semibold", 22F, FontStyle.Bold),
                ForeColor = Color.White, Location = new Point(24, 22), Size = new Size(952, 44),
                Text = Strings.Get("CreateAdminAccount_LabelHeader_Text")
            });

            RockCardPanel card = new RockCardPanel
            {
                Name = "CardAccount", BackColor = Color.FromArgb(243, 247, 254), Location = new Point(16, 100), Size = new Size(968, 564),
                Title = Strings.Get("CreateAdminAccount_CardAccount_Title")
            };
            card.Controls.Add(new Label
            {
                Name = "LabelIntro", AutoSize = false, Font = new Font("Segoe UI", 12F),
                ForeColor = Color.FromArgb(15, 23, 42), Location = new Point(24, 52), Size = new Size(920, 72),
                Text = Strings.Get("CreateAdminAccount_LabelIntro_Text")
            });

            // Rows are 56 pixels apart, at 132, 188, 244, 300 and 356. The rule label sits at 412
            // and the status label at 472, below the last 40-pixel box.
            const int firstRow = 132;
            AddRow(card, "LabelUserName", "CreateAdminAccount_LabelUserName_Text", TextBoxUserName, "TextBoxUserName", firstRow, null);
            AddRow(card, "LabelFullName", "CreateAdminAccount_LabelFullName_Text", TextBoxFullName, "TextBoxFullName", firstRow + 56, null);
            AddRow(card, "LabelEmail", "CreateAdminAccount_LabelEmail_Text", TextBoxEmail, "TextBoxEmail", firstRow + 112, null);
            AddRow(card, "LabelPassword", "CreateAdminAccount_LabelPassword_Text", TextBoxPassword, "TextBoxPassword", firstRow + 168, ButtonShowPassword);
            AddRow(card, "LabelConfirm", "CreateAdminAccount_LabelConfirm_Text", TextBoxConfirm, "TextBoxConfirm", firstRow + 224, ButtonShowConfirm);

            ButtonShowPassword.Name = "ButtonShowPassword";
            // Tag stores the name of the text box each eye belongs to. AddRow assigns those names,
            // so these lines must come after the AddRow calls or Tag would hold an empty name.
            ButtonShowPassword.Tag = TextBoxPassword.Name;
            ButtonShowConfirm.Name = "ButtonShowConfirm";
            ButtonShowConfirm.Tag = TextBoxConfirm.Name;
            TextBoxPassword.UseSystemPasswordChar = true;
            TextBoxConfirm.UseSystemPasswordChar = true;
            TextBoxEmail.MaxLength = 254;
            TextBoxFullName.MaxLength = 120;
            TextBoxUserName.MaxLength = 32;
            TextBoxPassword.MaxLength = 128;
            TextBoxConfirm.MaxLength = 128;

            // The rule text is formatted with 12, the same argument ButtonCreate_Click uses when
            // formatting a rejection message.
            Label LabelRule = new Label
            {
                Name = "LabelRule", AutoSize = false, Font = new Font("Segoe UI", 11F),
                ForeColor = Color.FromArgb(51, 65, 85), Location = new Point(24, firstRow + 280),
                Size = new Size(920, 56),
                Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("CreateAdminAccount_LabelRule_Text"), 12)
            };
            card.Controls.Add(LabelRule);

            LabelStatus.Name = "LabelStatus";
            LabelStatus.AutoSize = false;
            LabelStatus.Font = new Font("Segoe UI Semibold", 12F);
            // The danger colour is fixed because LabelStatus is set only on rejection, database
            // failure or exception.
            LabelStatus.ForeColor = RockTheme.Danger;
            LabelStatus.Location = new Point(24, firstRow + 340);
            LabelStatus.Size = new Size(920, 56);
            card.Controls.Add(LabelStatus);

            RockBottomBar bottom = new RockBottomBar
            {
                Name = "BottomBar", BackColor = Color.FromArgb(15, 37, 71), Location = new Point(0, 680), Size = new Size(1000, 80)
            };
            StyleButton(ButtonCreate, "ButtonCreate", "CreateAdminAccount_ButtonCreate_Text", new Point(12, 16), new Size(300, 48));
            ButtonCreate.IsPrimary = true;
            ButtonCreate.Click += ButtonCreate_Click;
            StyleButton(ButtonExit, "ButtonExit", "CreateAdminAccount_ButtonExit_Text", new Point(788, 16), new Size(200, 48));
            ButtonExit.IsLight = true;
            // Together with CancelButton, this lets Exit or Esc close a modal dialog with Cancel
            // without any click handler.
            ButtonExit.DialogResult = DialogResult.Cancel;
            bottom.Controls.Add(ButtonCreate);
            bottom.Controls.Add(ButtonExit);

            Controls.Add(header);
            Controls.Add(card);
            Controls.Add(bottom);
            // Pressing Enter in any box runs ButtonCreate_Click.
            AcceptButton = ButtonCreate;
            CancelButton = ButtonExit;
            ResumeLayout(false);
        }

        private static void StyleButton(RockPillButton button, string name, string textKey, Point location, Size size)
        {
            button.Name = name;
            button.AutoSize = false;
            button.CenterText = true;
            button.Font = new Font("Segoe UI Semibold", 15F);
            button.Location = location;
            button.Size = size;
            button.Text = Strings.Get(textKey);
        }

        /// <summary>
        /// Adds a labelled text box row, with an optional show/hide eye for password fields.
        /// </summary>
        private void AddRow(Control card, string labelName, string labelKey, TextBox box, string boxName, int top, RockPillButton? eye)
        {
            Label label = new Label
            {
                Name = labelName, AutoSize = false, Font = new Font("Segoe UI", 13F),
                ForeColor = Color.FromArgb(15, 23, 42), Location = new Point(24, top + 6),
                Size = new Size(260, 32), Text = Strings.Get(labelKey)
            };
            box.Name = boxName;
            box.Font = new Font("Segoe UI", 14F);
            box.Location = new Point(296, top);
            // A row without an eye gets a 640-pixel box ending at 936. A row with an eye gets 572
            // pixels ending at 868, which leaves a 12-pixel gap before the 56-pixel eye at 880,
            // and the eye also ends at 936.
            box.Size = new Size(eye == null ? 640 : 572, 40);
            card.Controls.Add(label);
            card.Controls.Add(box);

            if (eye != null)
            {
                eye.AutoSize = false;
                eye.IsLight = true;
                // Starting 2 pixels higher with a height of 44 centres the eye vertically against
                // the 40-pixel box.
                eye.Location = new Point(880, top - 2);
                eye.Size = new Size(56, 44);
                // The lambda captures this row's box and eye, so each eye toggles only its own
                // field and passes the new masked state to SecretEye.Show.
                eye.Click += (_, _) =>
                {
                    box.UseSystemPasswordChar = !box.UseSystemPasswordChar;
                    SecretEye.Show(eye, box.UseSystemPasswordChar);
                };
                card.Controls.Add(eye);
            }
        }

        /// <summary>
        /// The database is reached only when RejectionKey returns null. Every outcome other than
        /// success leaves the form open with a message in LabelStatus.
        /// </summary>
        private void ButtonCreate_Click(object? sender, EventArgs e)
        {
            // Both passwords are validated locally so the operator sees a specific key before a
            // database round-trip.
            string? rejection = FirstAdministrator.RejectionKey(
                TextBoxUserName.Text, TextBoxFullName.Text, TextBoxEmail.Text,
                TextBoxPassword.Text, TextBoxConfirm.Text);
            if (rejection != null)
            {
                // The rejection is a resource key formatted with 12, which keeps messages that
                // mention that number in line with the rule label.
                LabelStatus.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get(rejection), 12);
                return;
            }

            // Disabling Create blocks a second click during the database call. The finally block
            // restores the cursor and the button on every path, including the early return and any
            // exception.
            UseWaitCursor = true;
            ButtonCreate.Enabled = false;
            try
            {
                // The user name, full name and email are trimmed, but the password is passed
                // exactly as typed, so leading and trailing spaces are part of it.
                int userId = new RolesDatabase().CreateFirstAdministrator(
                    _pcId, TextBoxUserName.Text.Trim(), TextBoxFullName.Text.Trim(),
                    TextBoxEmail.Text.Trim(), TextBoxPassword.Text, out string failureKey);
                // A user id of zero or below means failure. An empty failureKey falls back to the
                // generic database error key.
                if (userId <= 0)
                {
                    LabelStatus.Text = Strings.Get(failureKey.Length > 0 ? failureKey : "FirstAdmin_ErrorDatabase");
                    return;
                }

                // This is the same trimmed name that was sent to the database.
                CreatedUserName = TextBoxUserName.Text.Trim();
                // Both password boxes are emptied before the confirmation message appears and the
                // form closes.
                TextBoxPassword.Text = string.Empty;
                TextBoxConfirm.Text = string.Empty;
                OwnedDialog.ShowMessage(this, Strings.Get("CreateAdminAccount_DoneBody"), Strings.Get("CreateAdminAccount_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // The log entry contains the trimmed user name and the exception, not the
                // password.
                SimpleFileLogger.LogWarning($"First administrator: creating user '{TextBoxUserName.Text.Trim()}' failed.", ex);
                LabelStatus.Text = Strings.Get("FirstAdmin_ErrorDatabase");
            }
            finally
            {
                UseWaitCursor = false;
                ButtonCreate.Enabled = true;
            }
        }
    }
}
