/*
 * Runs a fixed dialog that makes a user pick a new password: ButtonSave_Click checks the two
 * masked boxes with ValidationMessage, saves through UsersDatabase, clears the signed-in user's
 * must-change flag and closes with OK. The parameterless constructor builds a sample with user id
 * 0, which ShowSample strips of its save handler and dialog keys before passing it to a screenshot
 * window. PrepareForCapture sets a hold under which OnFormClosing cancels every close until
 * ReleaseCaptureHold clears it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormRequireNewPassword : Form
    {
        private readonly UsersDatabase _usersDb = new();
        /// <summary>
        /// Zero in the sample form; ButtonSave_Click refuses to save for any id of zero or below.
        /// </summary>
        private readonly int _userId;
        /// <summary>
        /// Compared ordinally against the new password so the user cannot keep the same one.
        /// </summary>
        private readonly string _currentPassword;
        private bool _holdForCapture;

        /// <summary>
        /// Sample form: with id 0, a save here can only end in the not-saved warning.
        /// </summary>
        public FormRequireNewPassword()
        {
            InitializeComponent();
LorleVelToolTips.Attach(this);
RockMnemonic.Apply(this);
            _userId = 0;
            _currentPassword = string.Empty;
            TextBoxNewPassword.Clear();
            TextBoxNewPasswordConfirm.Clear();
            Shown += FormRequireNewPassword_Shown;
        }

        public FormRequireNewPassword(int userId, string currentPassword)
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            _userId = userId;
            // A null password is stored as empty, so ValidationMessage compares against an empty
            // string.
            _currentPassword = currentPassword ?? string.Empty;
            TextBoxNewPassword.Clear();
            TextBoxNewPasswordConfirm.Clear();
            Shown += FormRequireNewPassword_Shown;
        }

        /// <summary>
        /// Removes the save handler, the Enter and Escape bindings and Cancel's dialog result, so
        /// neither button nor either key closes the sample. With an owner 1000 wide at left 100,
        /// the form goes to 100 + (1000 - 760) / 2 = 220; a narrower owner gives offset 0.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            var form = new FormRequireNewPassword();
            form.ButtonSave.Click -= form.ButtonSave_Click;
            form.AcceptButton = null;
            form.CancelButton = null;
            form.ButtonCancel.DialogResult = DialogResult.None;
            form.ShowInTaskbar = true;
            form.TopMost = true;
            form.StartPosition = FormStartPosition.CenterScreen;
            if (owner is { IsDisposed: false, Visible: true })
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(owner.Left + Math.Max(0, (owner.Width - 760) / 2), owner.Top + Math.Max(0, (owner.Height - 500) / 2));
            }
            form.PrepareForCapture();
            ScreenshotSampleWindow.Show(form, null);
        }

        public void PrepareForCapture()
        {
            _holdForCapture = true;
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }

            // Either side too small resets both, so 800 by 400 becomes 760 by 500.
            if (ClientSize.Width < 760 || ClientSize.Height < 500)
            {
                ClientSize = new Size(760, 500);
            }

            ShowInTaskbar = true;
            TopMost = true;
            if (!Visible)
            {
                Show();
            }

            BringToFront();
        }

        public void ReleaseCaptureHold()
        {
            _holdForCapture = false;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_holdForCapture)
            {
                e.Cancel = true;
                return;
            }

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Checks run in order and the first failure's message is returned; null means valid.
        /// Whitespace-only input counts as empty. A minimum of zero or below skips the length
        /// check; otherwise the clamped value is both the limit and the number shown in the
        /// message.
        /// </summary>
        public static string? ValidationMessage(string currentPassword, string newPassword, string confirmPassword, int minimumLength = 0)
        {
            string newer = newPassword ?? string.Empty;
            string confirm = confirmPassword ?? string.Empty;
            if (string.IsNullOrWhiteSpace(newer) || string.IsNullOrWhiteSpace(confirm))
            {
                return Strings.RequirePassword_BothBoxes;
            }
            if (!string.Equals(newer, confirm, StringComparison.Ordinal))
            {
                return Strings.Password_Mismatch;
            }
            if (string.Equals(newer, currentPassword ?? string.Empty, StringComparison.Ordinal))
            {
                return Strings.RequirePassword_Different;
            }
            if (minimumLength > 0 && newer.Length < PrineZo.Security.SignInSecuritySettings.ClampPasswordLength(minimumLength))
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.UserManager_PasswordTooShort, PrineZo.Security.SignInSecuritySettings.ClampPasswordLength(minimumLength));
            }
            return null;
        }

        private void ButtonModuleHelp_Click(object? sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, Strings.RequirePassword_HelpTitle, Strings.RequirePassword_HelpBody, "Sign in", null, null);
        }

        private void FormRequireNewPassword_Shown(object? sender, EventArgs e)
        {
            TextBoxNewPassword.Focus();
        }

        private void ButtonSave_Click(object? sender, EventArgs e)
        {
            // The minimum length is reloaded from the security settings on every save.
            string? validation = ValidationMessage(_currentPassword, TextBoxNewPassword.Text, TextBoxNewPasswordConfirm.Text, SignInSecurityDatabase.Load().MinPasswordLength);
            if (validation != null)
            {
                OwnedDialog.ShowMessage(this, validation, Strings.Login_NewPasswordTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Refocuses and selects the new password so the user can retype it at once.
                TextBoxNewPassword.Focus();
                TextBoxNewPassword.SelectAll();
                return;
            }
            // Short-circuit evaluation means an id of zero or below never reaches the database.
            if (_userId <= 0 || !_usersDb.UpdateUserPassword(_userId.ToString(System.Globalization.CultureInfo.InvariantCulture), TextBoxNewPassword.Text))
            {
                OwnedDialog.ShowMessage(this, Strings.RequirePassword_NotSaved, Strings.Login_NewPasswordTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The conditional access skips clearing when no user context is set.
            PrineZo.Security.UserContext.Current?.ClearMustChangePassword();
            TextBoxNewPassword.Clear();
            TextBoxNewPasswordConfirm.Clear();
            // Setting OK before Close makes a caller's ShowDialog return OK; Cancel returns Cancel
            // through the button's dialog result.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
