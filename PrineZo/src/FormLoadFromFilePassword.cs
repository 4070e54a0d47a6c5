/*
 * Modal password prompt built entirely in code. The OK handler refuses an empty entry with a red
 * status message; otherwise it copies the text into Password, clears the box and closes with
 * DialogResult.OK. Cancel or Esc closes with DialogResult.Cancel and leaves Password empty, so a
 * caller should check the dialog result before reading it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Asks for the password of a settings file.</summary>
    public sealed class FormLoadFromFilePassword : Form
    {
        private readonly TextBox _password = new TextBox();
        private readonly Label _status = new Label();

        /// <summary>
        /// Set only by Ok_Click, so it stays empty unless the dialog closed with OK.
        /// </summary>
        public string Password { get; private set; } = string.Empty;

        public FormLoadFromFilePassword()
        {
            LorleVelToolTips.Set(_password, "LoadFromFilePassword_TextBoxPassword_ToolTip");
            Text = Strings.Get("SettingsFileLoad_Title");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 210);
            Font = new Font("Segoe UI", 11f, FontStyle.Regular, GraphicsUnit.Point);

            var explanation = new Label
            {
                AutoSize = false,
                Location = new Point(16, 12),
                Size = new Size(488, 52),
                Text = Strings.SettingsFile_LoadPrompt
            };
            Controls.Add(explanation);

            var passwordLabel = new Label
            {
                AutoSize = true,
                Location = new Point(16, 76),
                Text = Strings.SettingsFile_PasswordLabel
            };
            Controls.Add(passwordLabel);

            _password.Location = new Point(180, 72);
            _password.Size = new Size(320, 28);
            // Masks typed characters with the system password character.
            _password.UseSystemPasswordChar = true;
            _password.Name = "TextBoxExportPassword";
            Controls.Add(_password);

            _status.AutoSize = false;
            _status.ForeColor = Color.DarkRed;
            _status.Location = new Point(16, 160);
            _status.Size = new Size(488, 36);
            Controls.Add(_status);

            // DialogResult.None keeps the button from closing the form on its own, so Ok_Click can
            // reject an empty password and keep the dialog open.
            var ok = new Button
            {
                Text = Strings.SettingsFile_ButtonOk,
                DialogResult = DialogResult.None,
                Location = new Point(300, 120),
                Size = new Size(96, 32),
                Name = "ButtonSettingsFileOk"
            };
            LorleVelToolTips.Set(ok, "LoadFromFilePassword_Ok_ToolTip");
            ok.Click += Ok_Click;

            var cancel = new Button
            {
                Text = Strings.SettingsFile_ButtonCancel,
                DialogResult = DialogResult.Cancel,
                Location = new Point(404, 120),
                Size = new Size(96, 32),
                Name = "ButtonSettingsFileCancel"
            };
            LorleVelToolTips.Set(cancel, "LoadFromFilePassword_Cancel_ToolTip");
            Controls.Add(ok);
            Controls.Add(cancel);
            // Enter fires the OK button's click and Esc the Cancel button, which closes the dialog
            // with DialogResult.Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // Only emptiness is checked; any non-empty text, spaces included, is accepted.
            if (_password.Text.Length == 0)
            {
                _status.Text = Strings.SettingsFile_PasswordNeeded;
                _password.Focus();
                return;
            }
            Password = _password.Text;
            // The box is cleared after copying so the entered text no longer sits in the control
            // once the dialog closes.
            _password.Text = string.Empty;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
