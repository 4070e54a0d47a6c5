/*
 * A dialog for storing a host name and port, which also shows a notice panel when
 * DesktopProgramLocator.DetectFreeShow reports the program as not installed. One instance at a
 * time is kept in a static slot, which Open and RefreshOpenInstallNotice share. The constructor
 * loads the stored values and then runs ApplyInstallNotice. That method picks the missing state,
 * enables or disables the inputs, and grows the window to fit the notice or returns it to the size
 * recorded before the first growth. A recheck clears the forced state, applies the notice again
 * and asks the live stream form to do the same, with a flag to stop the two forms from looping.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    public class FormFreeShowSetup : Form
    {
        /// <summary>
        /// The one shown dialog, or null; it is set in Open and cleared by its FormClosed handler.
        /// </summary>
        private static FormFreeShowSetup _open;
        /// <summary>
        /// Set only by the screenshot handler and cleared by RefreshInstallNotice, so a forced
        /// notice lasts until a recheck.
        /// </summary>
        private bool _forceMissing;
        private bool _refreshingInstall;
        private Size _designedClientSize;
        /// <summary>
        /// Marks whether _designedClientSize holds a recorded value, since a default Size cannot
        /// tell "unset" apart from a real size.
        /// </summary>
        private bool _designedClientSizeReady;
        private System.ComponentModel.IContainer components = null;

        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelComing;
        private Label LabelHost;
        private TextBox TextBoxHost;
        private Label LabelPort;
        private NumericUpDown NumericPort;
        private Label LabelHostHint;
        private PrineZo.UI.RockPillButton ButtonTestConnection;
        private Label LabelTestNote;
        private Label LabelStatus;
        private Panel PanelFreeShowMissing;
        private Label LabelFreeShowMissing;
        private PrineZo.UI.RockPillButton ButtonDownloadFreeShow;
        private PrineZo.UI.RockPillButton ButtonCheckFreeShowAgain;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonSaveHost;
        private PrineZo.UI.RockPillButton ButtonClose;

        public FormFreeShowSetup()
        {
            InitializeComponent();
            UI.LorleVelToolTips.Attach(this);
            UI.RockMnemonic.Apply(this);
            // NumericUpDown throws ArgumentOutOfRangeException for a Value outside its 1 to 65535
            // range, so the stored port has to stay inside it.
            TextBoxHost.Text = FreeShowConnectionSettings.Host();
            NumericPort.Value = FreeShowConnectionSettings.Port();
            ButtonTestConnection.Enabled = false;
            LabelTestNote.Text = Strings.FreeShowSetup_LabelTestNote_Text;
            // Runs the install check before the form is shown, so the window may already be taller
            // when it first appears.
            ApplyInstallNotice();
        }

        public static void Open()
        {
            // Reuse the open dialog only when the capture-pass check allows it; otherwise a new
            // instance replaces it.
            if (_open != null && CapturePassLanguage.Keep(_open))
            {
                // Brings the existing dialog to the front instead of opening a second one.
                OwnedDialog.ShowOwnedInFront(PrineZoMain.Instance, _open);
                return;
            }
            _open = new FormFreeShowSetup();
            CapturePassLanguage.Note(_open);
            // Clears the single-instance slot so the next Open builds a fresh dialog after this
            // one closes.
            _open.FormClosed += (_, _) => _open = null;
            OwnedDialog.ShowOwnedInFront(PrineZoMain.Instance, _open);
        }

        private void ButtonSaveHost_Click(object sender, EventArgs e)
        {
            // A null text counts as empty, and a host of only spaces trims to "" and gets the
            // no-host message.
            var host = (TextBoxHost.Text ?? string.Empty).Trim();
            if (host.Length == 0)
            {
                LabelStatus.Text = Strings.FreeShowSetup_NoHost;
                return;
            }

            // The cast is exact because the spinner has no decimal places set and holds only whole
            // numbers.
            var port = (int)NumericPort.Value;
            // The spinner already limits 1 to 65535; this check keeps the rule if the value is set
            // another way.
            if (port < 1 || port > 65535)
            {
                LabelStatus.Text = Strings.FreeShowSetup_BadPort;
                return;
            }

            FreeShowConnectionSettings.Save(host, port);
            // Reloads from settings after saving so the fields show the values as stored, not as
            // typed.
            TextBoxHost.Text = FreeShowConnectionSettings.Host();
            NumericPort.Value = FreeShowConnectionSettings.Port();
            LabelStatus.Text = Strings.FreeShowSetup_Saved;
        }

        private void ButtonTestConnection_Click(object sender, EventArgs e)
        {
            LabelTestNote.Text = Strings.FreeShowSetup_LabelTestNote_Text;
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Entry point for other forms; it does nothing when no dialog is open.
        /// </summary>
        public static void RefreshOpenInstallNotice()
        {
            // A disposed form can still be referenced briefly before FormClosed clears the slot.
            if (_open == null || _open.IsDisposed)
            {
                return;
            }

            _open.RefreshInstallNotice();
        }

        public void RefreshInstallNotice()
        {
            // Guards against re-entry, since the live stream form's refresh can call back into
            // this one.
            if (_refreshingInstall)
            {
                return;
            }

            _refreshingInstall = true;
            try
            {
                // A recheck always drops the forced state so the real install status is shown
                // again.
                _forceMissing = false;
                ApplyInstallNotice();
                // Passes the recheck on to the live stream form; if that form calls back, the flag
                // above ends the loop.
                FormLiveStream.RefreshOpenInstallNotice();
            }
            finally
            {
                _refreshingInstall = false;
            }
        }

        private void ShowFreeShowMissingForScreenshot_Click(object sender, EventArgs e)
        {
            // Shows the notice whatever the detection result, including during a manual screenshot
            // session.
            _forceMissing = true;
            ApplyInstallNotice();
        }

        private void ButtonDownloadFreeShow_Click(object sender, EventArgs e)
        {
            OpenDownloadPage("https://freeshow.app");
        }

        private void ButtonCheckFreeShowAgain_Click(object sender, EventArgs e)
        {
            RefreshInstallNotice();
        }

        private void ApplyInstallNotice()
        {
            // Missing is forced by the screenshot flag; otherwise detection is skipped while a
            // manual screenshot session is open, so the notice only appears when forced during
            // such a session.
            bool missing = _forceMissing || (!FormManualScreenshotCapture.IsSessionOpen && !DesktopProgramLocator.DetectFreeShow().IsInstalled);
            // While the notice shows, the host, port and save controls are disabled, so no
            // settings can be saved in that state.
            TextBoxHost.Enabled = !missing;
            NumericPort.Enabled = !missing;
            ButtonSaveHost.Enabled = !missing;
            // The test button stays disabled in both states; its click handler only resets the
            // note text.
            ButtonTestConnection.Enabled = false;
            PanelFreeShowMissing.Visible = missing;
            ButtonDownloadFreeShow.Visible = missing;
            ButtonCheckFreeShowAgain.Visible = missing;
            if (!missing)
            {
                // Returns to the size recorded before the first growth, which takes back any
                // height added for the notice.
                RestoreClientSize();
                return;
            }

            LabelFreeShowMissing.Text = Strings.FreeShow_NotInstalled;
            ButtonDownloadFreeShow.Text = Strings.FreeShow_ButtonDownload_Text;
            ButtonCheckFreeShowAgain.Text = Strings.FreeShow_ButtonCheckAgain_Text;
            UI.LorleVelToolTips.Set(ButtonDownloadFreeShow, "FreeShowSetup_ButtonDownloadFreeShow_ToolTip", replace: true);
            UI.LorleVelToolTips.Set(ButtonCheckFreeShowAgain, "FreeShowSetup_ButtonCheckFreeShowAgain_ToolTip", replace: true);
            GrowForMissingPanel();
        }

        private void GrowForMissingPanel()
        {
            // Captures the designed size before the first growth; later calls keep that first
            // value so repeated growth never becomes the size to restore.
            RememberClientSize();
            // Until the form has laid out, the body may still report a height smaller than the
            // panel's top, which would make the growth figure wrong, so layout is forced first.
            if (PanelBody.ClientSize.Height < PanelFreeShowMissing.Top)
            {
                PerformLayout();
            }

            // Extra height needed so the notice panel ends 12 logical pixels above the body's
            // bottom edge; e.g. panel bottom 620, body height 504, margin 12 at 96 DPI gives 128
            // more pixels of client height.
            int extra = PanelFreeShowMissing.Bottom - PanelBody.ClientSize.Height + LogicalToDeviceUnits(12);
            // A value of zero or less means the panel already fits. If the notice is applied twice
            // without a restore, the body has already grown, so no more height is added and the
            // form is never shrunk here.
            if (extra > 0)
            {
                // Only the height changes; the width stays as designed.
                ClientSize = new Size(ClientSize.Width, ClientSize.Height + extra);
            }
        }

        private void RestoreClientSize()
        {
            // Nothing to restore until the form has grown once; the designed size is only recorded
            // on growth.
            if (_designedClientSizeReady)
            {
                // The flag stays set after a restore, so any later growth starts again from this
                // same base size.
                ClientSize = _designedClientSize;
            }
        }

        private void RememberClientSize()
        {
            if (_designedClientSizeReady)
            {
                return;
            }

            _designedClientSize = ClientSize;
            _designedClientSizeReady = true;
        }

        private void OpenDownloadPage(string url)
        {
            // On failure the helper returns error text, which the warning shows after the URL,
            // joined by a space.
            if (!DesktopProgramLocator.TryOpenWebPage(url, out string error))
            {
                OwnedDialog.ShowMessage(this, url + " " + error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; child controls are disposed by the
            // base Form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls in 96-DPI units, scaled by AutoScaleMode.Dpi, and
        /// GrowForMissingPanel uses LogicalToDeviceUnits to match that scaling. With a 640-high
        /// client, a 64-high header and a 72-high bottom bar, the body is 504 high, while the
        /// hidden notice panel ends at 620. The panel therefore does not fit until the form grows.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            RockHeaderBar = new UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelComing = new Label();
            LabelHost = new Label();
            TextBoxHost = new TextBox();
            LabelPort = new Label();
            NumericPort = new NumericUpDown();
            LabelHostHint = new Label();
            ButtonTestConnection = new UI.RockPillButton();
            LabelTestNote = new Label();
            LabelStatus = new Label();
            PanelFreeShowMissing = new Panel();
            LabelFreeShowMissing = new Label();
            ButtonDownloadFreeShow = new UI.RockPillButton();
            ButtonCheckFreeShowAgain = new UI.RockPillButton();
            RockBottomBar = new UI.RockBottomBar();
            ButtonSaveHost = new UI.RockPillButton();
            ButtonClose = new UI.RockPillButton();
            ((System.ComponentModel.ISupportInitialize)(NumericPort)).BeginInit();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            PanelFreeShowMissing.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(760, 64);
            //
            // LabelBrand
            //
            LabelBrand.BackColor = UI.RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = UI.RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.FreeShowSetup_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = UI.RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
            LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(490, 36);
            LabelPageTitle.Text = Strings.FreeShowSetup_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = UI.RockTheme.Page;
            PanelBody.Controls.Add(LabelComing);
            PanelBody.Controls.Add(LabelHost);
            PanelBody.Controls.Add(TextBoxHost);
            PanelBody.Controls.Add(LabelPort);
            PanelBody.Controls.Add(NumericPort);
            PanelBody.Controls.Add(LabelHostHint);
            PanelBody.Controls.Add(ButtonTestConnection);
            PanelBody.Controls.Add(LabelTestNote);
            PanelBody.Controls.Add(LabelStatus);
            PanelBody.Controls.Add(PanelFreeShowMissing);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Name = "PanelBody";
            //
            // LabelComing
            //
            LabelComing.Font = new Font("Segoe UI", 12F);
            LabelComing.ForeColor = UI.RockTheme.Label;
            LabelComing.Location = new Point(24, 24);
            LabelComing.Name = "LabelComing";
            LabelComing.Size = new Size(712, 88);
            LabelComing.Text = Strings.FreeShowSetup_LabelComing_Text;
            //
            // LabelHost
            //
            LabelHost.Font = new Font("Segoe UI", 12F);
            LabelHost.ForeColor = UI.RockTheme.Label;
            LabelHost.Location = new Point(24, 124);
            LabelHost.Name = "LabelHost";
            LabelHost.Size = new Size(420, 24);
            LabelHost.Text = Strings.FreeShowSetup_LabelHost_Text;
            //
            // TextBoxHost
            //
            TextBoxHost.Font = new Font("Segoe UI", 12F);
            TextBoxHost.Location = new Point(24, 152);
            TextBoxHost.Name = "TextBoxHost";
            TextBoxHost.Size = new Size(420, 29);
            //
            // LabelPort
            //
            LabelPort.Font = new Font("Segoe UI", 12F);
            LabelPort.ForeColor = UI.RockTheme.Label;
            LabelPort.Location = new Point(468, 124);
            LabelPort.Name = "LabelPort";
            LabelPort.Size = new Size(160, 24);
            LabelPort.Text = Strings.FreeShowSetup_LabelPort_Text;
            //
            // NumericPort
            //
            NumericPort.Font = new Font("Segoe UI", 12F);
            NumericPort.Location = new Point(468, 152);
            NumericPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            NumericPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            NumericPort.Name = "NumericPort";
            NumericPort.Size = new Size(160, 29);
            NumericPort.Value = new decimal(new int[] { 5505, 0, 0, 0 });
            //
            // LabelHostHint
            //
            LabelHostHint.Font = new Font("Segoe UI", 11F);
            LabelHostHint.ForeColor = UI.RockTheme.Label;
            LabelHostHint.Location = new Point(24, 196);
            LabelHostHint.Name = "LabelHostHint";
            LabelHostHint.Size = new Size(712, 48);
            LabelHostHint.Text = Strings.FreeShowSetup_LabelHostHint_Text;
            //
            // ButtonTestConnection
            //
            ButtonTestConnection.CenterText = true;
            ButtonTestConnection.Enabled = false;
            ButtonTestConnection.FlatStyle = FlatStyle.Flat;
            ButtonTestConnection.Font = new Font("Segoe UI Semibold", 15F);
            ButtonTestConnection.ForeColor = UI.RockTheme.Header;
            ButtonTestConnection.IsLight = true;
            ButtonTestConnection.Location = new Point(24, 260);
            ButtonTestConnection.Name = "ButtonTestConnection";
            ButtonTestConnection.Size = new Size(340, 48);
            ButtonTestConnection.Text = Strings.FreeShowSetup_ButtonTestConnection_Text;
            ButtonTestConnection.UseVisualStyleBackColor = false;
            ButtonTestConnection.Click += ButtonTestConnection_Click;
            //
            // LabelTestNote
            //
            LabelTestNote.Font = new Font("Segoe UI", 11F);
            LabelTestNote.ForeColor = UI.RockTheme.Label;
            LabelTestNote.Location = new Point(24, 316);
            LabelTestNote.Name = "LabelTestNote";
            LabelTestNote.Size = new Size(712, 48);
            LabelTestNote.Text = Strings.FreeShowSetup_LabelTestNote_Text;
            //
            // LabelStatus
            //
            LabelStatus.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            LabelStatus.ForeColor = UI.RockTheme.Label;
            LabelStatus.Location = new Point(24, 372);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new Size(712, 40);
            //
            // PanelFreeShowMissing — hidden when FreeShow is installed
            //
            PanelFreeShowMissing.BackColor = UI.RockTheme.Card;
            PanelFreeShowMissing.Controls.Add(LabelFreeShowMissing);
            PanelFreeShowMissing.Controls.Add(ButtonDownloadFreeShow);
            PanelFreeShowMissing.Controls.Add(ButtonCheckFreeShowAgain);
            PanelFreeShowMissing.Location = new Point(24, 420);
            PanelFreeShowMissing.Name = "PanelFreeShowMissing";
            PanelFreeShowMissing.Size = new Size(712, 200);
            PanelFreeShowMissing.Visible = false;
            LabelFreeShowMissing.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Bold);
            LabelFreeShowMissing.ForeColor = UI.RockTheme.Danger;
            LabelFreeShowMissing.Location = new Point(12, 8);
            LabelFreeShowMissing.Name = "LabelFreeShowMissing";
            LabelFreeShowMissing.Size = new Size(688, 40);
            LabelFreeShowMissing.Text = Strings.FreeShow_NotInstalled;
            //
            // ButtonDownloadFreeShow
            //
            ButtonDownloadFreeShow.CenterText = true;
            ButtonDownloadFreeShow.FlatStyle = FlatStyle.Flat;
            ButtonDownloadFreeShow.Font = new Font("Segoe UI Semibold", 12F);
            ButtonDownloadFreeShow.ForeColor = Color.White;
            ButtonDownloadFreeShow.IsPrimary = true;
            ButtonDownloadFreeShow.Location = new Point(12, 56);
            ButtonDownloadFreeShow.Name = "ButtonDownloadFreeShow";
            ButtonDownloadFreeShow.Size = new Size(688, 48);
            ButtonDownloadFreeShow.Text = Strings.FreeShow_ButtonDownload_Text;
            ButtonDownloadFreeShow.UseVisualStyleBackColor = false;
            ButtonDownloadFreeShow.Visible = false;
            ButtonDownloadFreeShow.Click += ButtonDownloadFreeShow_Click;
            //
            // ButtonCheckFreeShowAgain
            //
            ButtonCheckFreeShowAgain.CenterText = true;
            ButtonCheckFreeShowAgain.FlatStyle = FlatStyle.Flat;
            ButtonCheckFreeShowAgain.Font = new Font("Segoe UI Semibold", 12F);
            ButtonCheckFreeShowAgain.ForeColor = UI.RockTheme.Header;
            ButtonCheckFreeShowAgain.IsLight = true;
            ButtonCheckFreeShowAgain.Location = new Point(12, 112);
            ButtonCheckFreeShowAgain.Name = "ButtonCheckFreeShowAgain";
            ButtonCheckFreeShowAgain.Size = new Size(240, 48);
            ButtonCheckFreeShowAgain.Text = Strings.FreeShow_ButtonCheckAgain_Text;
            ButtonCheckFreeShowAgain.UseVisualStyleBackColor = false;
            ButtonCheckFreeShowAgain.Visible = false;
            ButtonCheckFreeShowAgain.Click += ButtonCheckFreeShowAgain_Click;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonSaveHost);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(760, 72);
            //
            // ButtonSaveHost
            //
            ButtonSaveHost.CenterText = true;
            ButtonSaveHost.FlatStyle = FlatStyle.Flat;
            ButtonSaveHost.Font = new Font("Segoe UI Semibold", 15F);
            ButtonSaveHost.ForeColor = Color.White;
            ButtonSaveHost.IsPrimary = true;
            ButtonSaveHost.Location = new Point(296, 12);
            ButtonSaveHost.Name = "ButtonSaveHost";
            ButtonSaveHost.Size = new Size(280, 48);
            ButtonSaveHost.Text = Strings.FreeShowSetup_ButtonSaveHost_Text;
            ButtonSaveHost.UseVisualStyleBackColor = false;
            ButtonSaveHost.Click += ButtonSaveHost_Click;
            //
            // ButtonClose
            //
            ButtonClose.CenterText = true;
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
            ButtonClose.ForeColor = UI.RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(588, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.Text = Strings.FreeShowSetup_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            //
            // FormFreeShowSetup
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = UI.RockTheme.Page;
            ClientSize = new Size(760, 640);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormFreeShowSetup";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.FreeShowSetup_Form_Text;
            ((System.ComponentModel.ISupportInitialize)(NumericPort)).EndInit();
            RockHeaderBar.ResumeLayout(false);
            PanelFreeShowMissing.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
