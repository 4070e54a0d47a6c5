/*
 * Collects a settings-file password through modal dialogs owned by the caller's form. TryAsk shows
 * the save dialog when confirm is true and the load dialog otherwise, and returns the password
 * only after the dialog closes with OK. The save dialog asks twice, updates a strength hint while
 * the first box changes, and stays open until Ok_Click accepts the input.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Asks for the settings file password: confirmed before export, entered once for import.</summary>
    public static class SettingsFilePasswordPrompt
    {
        /// <summary>Returns false only when the administrator chose Cancel.</summary>
        public static bool TryAsk(Form owner, bool confirm, out string password)
        {
            // The password stays empty on every path where the dialog does not close with OK.
            password = string.Empty;
            if (confirm)
            {
                using var save = new FormSaveToFilePassword();
                if (OwnedDialog.ShowDialogInFront(owner, save) != DialogResult.OK)
                {
                    return false;
                }

                password = save.Password;
                // True requires a non-empty password; the save dialog's own checks already refuse
                // an empty one.
                return password.Length > 0;
            }
            using var load = new FormLoadFromFilePassword();
            if (OwnedDialog.ShowDialogInFront(owner, load) != DialogResult.OK)
            {
                return false;
            }

            password = load.Password;
            // The load dialog's result follows the same rule: OK alone is not enough without a
            // non-empty password.
            return password.Length > 0;
        }
    }

    /// <summary>Asks for and confirms the password used to save a settings file.</summary>
    public sealed class FormSaveToFilePassword : Form
    {
        private readonly TextBox _password = new TextBox();
        private readonly TextBox _confirm = new TextBox();
        /// <summary>
        /// Shows the strength hint text for whatever is typed in the first box.
        /// </summary>
        private readonly Label _hint = new Label();
        /// <summary>
        /// Shows validation messages in dark red; it is only set by Ok_Click.
        /// </summary>
        private readonly Label _status = new Label();

        /// <summary>Password entered when OK — empty until then.</summary>
        public string Password { get; private set; } = string.Empty;

        public FormSaveToFilePassword()
        {
            LorleVelToolTips.Set(_password, "SaveToFilePassword_TextBoxPassword_ToolTip");
            LorleVelToolTips.Set(_confirm, "SaveToFilePassword_TextBoxConfirm_ToolTip");
            Text = Strings.Get("SettingsFileSave_Title");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 340);
            Font = new Font("Segoe UI", 11f, FontStyle.Regular, GraphicsUnit.Point);

            var msg = new Label { AutoSize = false, Location = new Point(16, 12), Size = new Size(488, 72), Text = Strings.SettingsFile_SavePrompt };
            Controls.Add(msg);

            var lblPw = new Label { AutoSize = true, Location = new Point(16, 96), Text = Strings.SettingsFile_PasswordLabel };
            Controls.Add(lblPw);
            _password.Location = new Point(180, 92);
            _password.Size = new Size(320, 28);
            _password.UseSystemPasswordChar = true;
            _password.Name = "TextBoxExportPassword";
            _password.TextChanged += Password_TextChanged;
            Controls.Add(_password);

            var lblConfirm = new Label { AutoSize = true, Location = new Point(16, 136), Text = Strings.SettingsFile_ConfirmLabel };
            Controls.Add(lblConfirm);
            _confirm.Location = new Point(180, 132);
            _confirm.Size = new Size(320, 28);
            _confirm.UseSystemPasswordChar = true;
            _confirm.Name = "TextBoxExportPasswordConfirm";
            Controls.Add(_confirm);

            // A visible line explains the password strength as you type.
            _hint.AutoSize = false;
            _hint.Location = new Point(16, 172);
            _hint.Size = new Size(488, 64);
            // The hint starts at the Empty strength text, matching the empty box before any
            // TextChanged event.
            _hint.Text = Strings.Get(SettingsExportPassword.HintKey(SettingsExportPasswordStrength.Empty));
            Controls.Add(_hint);

            _status.AutoSize = false;
            _status.ForeColor = Color.DarkRed;
            _status.Location = new Point(16, 288);
            _status.Size = new Size(488, 36);
            Controls.Add(_status);

            // DialogResult.None keeps this button from closing the form by itself; as
            // AcceptButton, Enter also runs Ok_Click.
            var ok = new Button { Text = Strings.SettingsFile_ButtonOk, DialogResult = DialogResult.None, Location = new Point(300, 248), Size = new Size(96, 32), Name = "ButtonSettingsFileOk" };
            LorleVelToolTips.Set(ok, "SaveToFilePassword_Ok_ToolTip");
            ok.Click += Ok_Click;
            // Cancel, or Esc through CancelButton, closes with Cancel and leaves Password empty.
            var cancel = new Button { Text = Strings.SettingsFile_ButtonCancel, DialogResult = DialogResult.Cancel, Location = new Point(404, 248), Size = new Size(96, 32), Name = "ButtonSettingsFileCancel" };
            LorleVelToolTips.Set(cancel, "SaveToFilePassword_Cancel_ToolTip");
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Only the first box drives the hint; the confirm box is never measured.
        /// </summary>
        private void Password_TextChanged(object sender, EventArgs e)
        {
            // The hint line changes as the administrator types.
            _hint.Text = Strings.Get(SettingsExportPassword.HintKey(SettingsExportPassword.Measure(_password.Text)));
        }

        /// <summary>
        /// The checks run in order: empty, minimum strength, then match. The first failure shows
        /// its message, focuses the box to fix, and keeps the form open.
        /// </summary>
        private void Ok_Click(object sender, EventArgs e)
        {
            if (_password.Text.Length == 0)
            {
                _status.Text = Strings.SettingsFile_PasswordNeeded;
                _password.Focus();
                return;
            }

            // The password has to meet the minimum strength.
            if (!SettingsExportPassword.MeetsMinimum(_password.Text))
            {
                _status.Text = Strings.Get("SettingsFile_PasswordTooShort");
                _password.Focus();
                return;
            }

            if (!string.Equals(_password.Text, _confirm.Text, StringComparison.Ordinal))
            {
                _status.Text = Strings.SettingsFile_PasswordMismatch;
                _confirm.Focus();
                return;
            }

            // The password moves to the property and both boxes are cleared before OK closes the
            // form.
            Password = _password.Text;
            _password.Text = string.Empty;
            _confirm.Text = string.Empty;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
