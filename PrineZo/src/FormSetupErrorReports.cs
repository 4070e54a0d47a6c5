/*
 * Shows a one-step setup dialog that asks whether app error reports go to support, then stores the
 * answer. ShowStep reads the stored setting and uses it as the toggle's starting state. It shows
 * the dialog modally in front of the owner and, after the dialog closes, passes the toggle's value
 * to Save. Save writes the user settings and, when the app settings window is open, updates that
 * window's in-memory copy so the two agree. Every way of closing counts as Continue, so this step
 * never ends in a cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Church setup: Report App Errors Automatically (text, toggle, Continue).</summary>
    public sealed class FormSetupErrorReports : Form
    {
        private readonly RockToggle _sendToSupport;
        private readonly Label _title;
        private readonly Label _body;
        private readonly RockPillButton _continue;

        /// <summary>
        /// sendToSupport only sets the toggle's starting state; SendToSupport reads the state back
        /// after the dialog closes.
        /// </summary>
        public FormSetupErrorReports(bool sendToSupport)
        {
            LorleVelToolTips.Attach(this);
            Text = Strings.SetupErrorReports_Form_Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(720, 420);
            MaximizeBox = false;
            MinimizeBox = false;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);

            var header = new Panel { Dock = DockStyle.Top, Height = 72, BackColor = RockTheme.Header };
            _title = new Label { AutoSize = false, Location = new Point(24, 16), Size = new Size(672, 40), ForeColor = RockTheme.HeaderText, Font = new Font("Segoe UI Semibold", 18F, FontStyle.Bold, GraphicsUnit.Point), TextAlign = ContentAlignment.MiddleLeft, Text = Strings.SetupErrorReports_LabelTitle_Text };
            header.Controls.Add(_title);

            _body = new Label { AutoSize = false, Location = new Point(24, 96), Size = new Size(672, 150), ForeColor = RockTheme.Label, Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point), Text = Strings.SetupErrorReports_LabelBody_Text };

            _sendToSupport = new RockToggle { Checked = sendToSupport, Location = new Point(24, 260), Size = new Size(672, 48), Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point), Text = Strings.ApplicationSettings_CheckBoxSendErrorReportsToSupport_Text, BackColor = RockTheme.Page, ForeColor = RockTheme.Label };
            LorleVelToolTips.Set(_sendToSupport, "SetupErrorReports_SendToSupport_ToolTip");

            _continue = new RockPillButton { Text = Strings.SetupLanguage_ButtonContinue_Text, IsPrimary = true, Location = new Point(536, 348), Size = new Size(160, 48), DialogResult = DialogResult.OK };
            LorleVelToolTips.Set(_continue, "SetupErrorReports_ButtonContinue_ToolTip");

            Controls.Add(header);
            Controls.Add(_body);
            Controls.Add(_sendToSupport);
            Controls.Add(_continue);
            // Enter and Esc both press Continue, so neither key can leave the step without the
            // choice being saved.
            AcceptButton = _continue;
            CancelButton = _continue;
            // Called last, once every control is in the form's control tree.
            RockMnemonic.Apply(this);
        }

        public bool SendToSupport => _sendToSupport.Checked;

        public static void ShowStep(IWin32Window owner)
        {
            // Reporting defaults to on: if reading or interpreting the stored setting throws, the
            // toggle still starts checked.
            bool send = true;
            try { send = ErrorReport.ReportingIsOn(Properties.Settings.Default.SendErrorReportsToSupport); }
            catch (Exception) { send = true; }

            using (var dialog = new FormSetupErrorReports(send))
            {
                // Placement is applied now and again once the window is shown, after its handle
                // exists.
                dialog.Shown += delegate { ChurchGuidedSetup.PlaceAboveOtherPrineZoWindows(dialog, true); };
                ChurchGuidedSetup.PlaceAboveOtherPrineZoWindows(dialog, true);
                OwnedDialog.ShowDialogInFront(owner, dialog);
                // Save runs whatever the dialog result was, so the toggle's value is stored even
                // when the window is closed with its close box.
                Save(dialog.SendToSupport);
            }
        }

        /// <summary>Wizard-size window for <c>captureScreenshots</c> only.</summary>
        public static void ShowForScreenshot(Form owner)
        {
            // The toggle starts on; this method does not dispose the dialog but hands it to
            // ScreenshotSampleWindow.Show.
            var dialog = new FormSetupErrorReports(true);
            ScreenshotSampleWindow.Show(dialog, owner);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Forcing OK on every close path (close box, Esc or Continue) makes the step always
            // read as completed.
            DialogResult = DialogResult.OK;
            base.OnFormClosing(e);
        }

        private static void Save(bool sendToSupport)
        {
            // The setting is stored as the lowercase text "true" or "false", not as a bool.
            string value = sendToSupport ? "true" : "false";
            // A failure to write or save the settings is swallowed, and the open settings window
            // below is still updated.
            try
            {
                Properties.Settings.Default.SendErrorReportsToSupport = value;
                Properties.Settings.Default.Save();
            }
            catch (Exception) { }
            FormApplicationSettings open = FormApplicationSettings.Instance;
            // Only acts when a settings window is open with its settings loaded. Its stored value
            // is updated even before its handle exists, but the visible control is refreshed only
            // once the handle is created.
            if (open != null && open.UserSettings != null)
            {
                open.UserSettings.SendErrorReportsToSupport = value;
                if (open.IsHandleCreated)
                {
                    open.ShowSendErrorReportsToSupport(sendToSupport);
                }
            }
        }
    }
}
