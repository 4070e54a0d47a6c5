/*
 * Shows auto-update download progress in a fixed, topmost dialog that a background worker can
 * drive from any thread. Report and CloseWith re-post themselves onto the UI thread with
 * BeginInvoke. The _closeRequested flag separates a programmatic close from a user close, so
 * closing the window any other way raises CancelRequested.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Small progress window for the auto-update path.
    /// </summary>
    public class FormUpdateProgress : Form
    {
        /// <summary>
        /// Set only by CloseWith, just before Close, so OnFormClosing can tell the close was
        /// programmatic and skip CancelRequested.
        /// </summary>
        private bool _closeRequested;
        private IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardDownload;
        private Label LabelStatus;
        private ProgressBar ProgressDownload;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonCancelDownload;


        /// <summary>Raised when the user clicks cancel or otherwise closes the window.</summary>
        public event EventHandler CancelRequested;

        public FormUpdateProgress()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            ProgressDownload.Minimum = 0;
            ProgressDownload.Maximum = 100;
            ProgressDownload.Value = 0;
        }

        /// <summary>
        /// Update the visible status + progress. <paramref name="percent"/> = -1
        /// flips the bar to indeterminate marquee.
        /// </summary>
        public void Report(int percent, string message)
        {
            // Calls made before the handle exists or after disposal are dropped silently, because
            // BeginInvoke needs a live window handle.
            if (IsDisposed || !IsHandleCreated) return;
            if (InvokeRequired)
            {
                // The call is posted asynchronously, so the worker thread never waits on the UI.
                BeginInvoke(new Action(() => Report(percent, message)));
                return;
            }

            LabelStatus.Text = message ?? "";
            if (percent < 0)
            {
                ProgressDownload.Style = ProgressBarStyle.Marquee;
            }
            else
            {
                ProgressDownload.Style = ProgressBarStyle.Continuous;
                // Values above 100 are clamped, so 130 shows as a full bar. Negative values never
                // reach this line.
                ProgressDownload.Value = Math.Clamp(percent, 0, 100);
            }
        }

        /// <summary>Close cleanly without raising CancelRequested.</summary>
        public void CloseWith(DialogResult result)
        {
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => CloseWith(result)));
                return;
            }
            // This must come before Close, because Close runs OnFormClosing synchronously and
            // reads this flag.
            _closeRequested = true;
            DialogResult = result;
            Close();
        }

        private void ButtonCancelDownload_Click(object sender, EventArgs e)
        {
            CancelRequested?.Invoke(this, EventArgs.Empty);
            DialogResult = DialogResult.Cancel;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Any close not started by CloseWith, such as the title-bar close button, is treated
            // as a cancel.
            if (!_closeRequested)
                CancelRequested?.Invoke(this, EventArgs.Empty);
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.RockHeaderBar = new RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.CardDownload = new RockCardPanel();
            this.LabelStatus = new System.Windows.Forms.Label();
            this.ProgressDownload = new System.Windows.Forms.ProgressBar();
            this.RockBottomBar = new RockBottomBar();
            this.ButtonCancelDownload = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardDownload.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
			this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(720, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.UpdateProgress_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(450, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.UpdateProgress_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
			this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardDownload);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new System.Windows.Forms.Padding(16);
            this.PanelBody.Size = new System.Drawing.Size(720, 204);
            this.PanelBody.TabIndex = 1;
            //
            // CardDownload
            //
			this.CardDownload.BackColor = PrineZo.UI.RockTheme.Card;
            this.CardDownload.Controls.Add(this.LabelStatus);
            this.CardDownload.Controls.Add(this.ProgressDownload);
            this.CardDownload.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CardDownload.Location = new System.Drawing.Point(16, 16);
            this.CardDownload.Name = "CardDownload";
            this.CardDownload.Size = new System.Drawing.Size(688, 172);
            this.CardDownload.TabIndex = 0;
            //
            // LabelStatus
            //
            this.LabelStatus.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelStatus.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelStatus.Location = new System.Drawing.Point(24, 28);
            this.LabelStatus.Name = "LabelStatus";
            this.LabelStatus.Size = new System.Drawing.Size(640, 64);
            this.LabelStatus.TabIndex = 0;
            this.LabelStatus.Text = Strings.Update_Downloading_Text;
            //
            // ProgressDownload
            //
            this.ProgressDownload.Location = new System.Drawing.Point(24, 108);
            this.ProgressDownload.MarqueeAnimationSpeed = 30;
            this.ProgressDownload.Name = "ProgressDownload";
            this.ProgressDownload.Size = new System.Drawing.Size(640, 28);
            this.ProgressDownload.TabIndex = 1;
            //
            // RockBottomBar
            //
			this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonCancelDownload);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 268);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(720, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // ButtonCancelDownload
            //
			this.ButtonCancelDownload.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonCancelDownload.CenterText = true;
            this.ButtonCancelDownload.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancelDownload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancelDownload.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonCancelDownload.ForeColor = System.Drawing.Color.White;
            this.ButtonCancelDownload.IsPrimary = true;
            this.ButtonCancelDownload.Location = new System.Drawing.Point(536, 12);
            this.ButtonCancelDownload.Name = "ButtonCancelDownload";
            this.ButtonCancelDownload.Size = new System.Drawing.Size(160, 48);
            this.ButtonCancelDownload.TabIndex = 0;
            this.ButtonCancelDownload.Text = Strings.UpdateProgress_ButtonCancel_Text;
            this.ButtonCancelDownload.UseVisualStyleBackColor = false;
            this.ButtonCancelDownload.Click += new System.EventHandler(this.ButtonCancelDownload_Click);
            //
            // FormUpdateProgress
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.CancelButton = this.ButtonCancelDownload;
            this.ClientSize = new System.Drawing.Size(720, 340);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.ButtonCancelDownload;
            this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUpdateProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Strings.UpdateProgress_Form_Text;
            this.TopMost = true;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardDownload.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
