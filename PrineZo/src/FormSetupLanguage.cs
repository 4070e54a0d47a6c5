/*
 * Shows the setup step for picking the interface language, and applies each pick at once so the
 * dialog's own text redraws in the new language. The drop-down holds each AppLanguage choice's
 * endonym in list order, so a selected index maps back to a code through AppLanguage.CodeAt. On a
 * change, the handler either applies the language app-wide or, while a manual screenshot capture
 * session is open, calls PinCaptureLanguage instead. Both paths then re-read every caption from
 * Strings. Closing by any route leaves the result as OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Church setup: Language (switches immediately, then Continue).</summary>
    public sealed class FormSetupLanguage : Form
    {
        private readonly ComboBox _language;
        private readonly Label _title;
        private readonly Label _body;
        private readonly RockPillButton _continue;

        /// <summary>
        /// selectedCode picks the starting item through AppLanguage.IndexOf.
        /// </summary>
        public FormSetupLanguage(string selectedCode)
        {
            LorleVelToolTips.Attach(this);
            Text = Strings.SetupLanguage_Form_Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(640, 420);
            MaximizeBox = false;
            MinimizeBox = false;
            BackColor = RockTheme.Page;
            AutoScaleMode = AutoScaleMode.Dpi;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);

            var header = new Panel { Dock = DockStyle.Top, Height = 72, BackColor = RockTheme.Header };
            _title = new Label { AutoSize = false, Location = new Point(24, 16), Size = new Size(592, 40), ForeColor = RockTheme.HeaderText, Font = new Font("Segoe UI Semibold", 18F, FontStyle.Bold, GraphicsUnit.Point), TextAlign = ContentAlignment.MiddleLeft, Text = Strings.SetupLanguage_LabelTitle_Text };
            header.Controls.Add(_title);

            _body = new Label { AutoSize = false, Location = new Point(24, 96), Size = new Size(592, 72), ForeColor = RockTheme.Label, Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point), Text = Strings.SetupLanguage_LabelBody_Text };

            _language = new ComboBox { Name = "ComboLanguage", DropDownStyle = ComboBoxStyle.DropDownList, FlatStyle = FlatStyle.Flat, BackColor = Color.White, ForeColor = RockTheme.Label, Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point), Location = new Point(24, 180), Size = new Size(280, 36) };
            LorleVelToolTips.Set(_language, "SetupLanguage_Language_ToolTip");
            foreach (AppLanguage.LanguageChoice choice in AppLanguage.Choices)
            {
                _language.Items.Add(choice.Endonym);
            }
            // The selection is set before the handler is attached, so building the form does not
            // apply a language.
            _language.SelectedIndex = AppLanguage.IndexOf(selectedCode);
            _language.SelectedIndexChanged += Language_SelectedIndexChanged;

            _continue = new RockPillButton { Name = "ButtonContinue", Text = Strings.SetupLanguage_ButtonContinue_Text, IsPrimary = true, Location = new Point(456, 348), Size = new Size(160, 48), DialogResult = DialogResult.OK };
            LorleVelToolTips.Set(_continue, "SetupLanguage_ButtonContinue_ToolTip");

            Controls.Add(header);
            Controls.Add(_body);
            Controls.Add(_language);
            Controls.Add(_continue);
            AcceptButton = _continue;
            CancelButton = _continue;
            RockMnemonic.Apply(this);
            // Applied once here and again after each language change.
            KoreanUiFont.Apply(this);
        }

        /// <summary>Wizard-size window for <c>captureScreenshots</c> only.</summary>
        public static void ShowForScreenshot(Form owner)
        {
            // The language is fixed to "en", and Update processes pending paints before the window
            // goes to ScreenshotSampleWindow.Show.
            var dialog = new FormSetupLanguage("en");
            dialog.Update();
            ScreenshotSampleWindow.Show(dialog, owner);
        }

        /// <summary>
        /// Relies on the combo items staying in the same order as AppLanguage.Choices, since the
        /// index is the only link back to a code.
        /// </summary>
        public string SelectedCode { get { return AppLanguage.CodeAt(_language.SelectedIndex); } }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Every close counts as Continue, which matches AcceptButton and CancelButton both
            // being Continue.
            DialogResult = DialogResult.OK;
            base.OnFormClosing(e);
        }

        private void Language_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While a capture session is open, AppLanguage.Apply is not called and
            // PinCaptureLanguage runs instead; the captions are still refreshed from Strings.
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                FormManualScreenshotCapture.PinCaptureLanguage();
                KoreanUiFont.Apply(this);
                Text = Strings.SetupLanguage_Form_Text;
                _title.Text = Strings.SetupLanguage_LabelTitle_Text;
                _body.Text = Strings.SetupLanguage_LabelBody_Text;
                _continue.Text = Strings.SetupLanguage_ButtonContinue_Text;
                return;
            }
            // Captions are reassigned after Apply because Strings returns text for the current
            // language, while the labels keep whatever text they were last given.
            AppLanguage.Apply(SelectedCode);
            KoreanUiFont.Apply(this);
            Text = Strings.SetupLanguage_Form_Text;
            _title.Text = Strings.SetupLanguage_LabelTitle_Text;
            _body.Text = Strings.SetupLanguage_LabelBody_Text;
            _continue.Text = Strings.SetupLanguage_ButtonContinue_Text;
        }
    }
}
