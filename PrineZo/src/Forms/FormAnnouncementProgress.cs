/*
 * Shows a fixed dialog with no close, minimize or maximize buttons, where a large label names the
 * current pipeline step and a 0–100 bar shows its percent. Worker code can call Report, SetStep,
 * HoldInFront or ReleaseFront from any thread. Each of these first checks IsDisposed, then reposts
 * itself to the window's thread with BeginInvoke and runs there. ReleaseFront clears the TopMost
 * flag that HoldInFront sets.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    // Progress window for the announcements pipeline. The active step's name shows
    // above the progress bar.
    public class FormAnnouncementProgress : Form
    {
        private System.ComponentModel.IContainer components;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelStep;
        private ProgressBar ProgressBarWork;

        public FormAnnouncementProgress()
        {
            InitializeComponent();

            // Tooltips first, then keyboard mnemonics.
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            LabelStep.Text = Strings.Get("AnnouncementProgress_Reading");
        }

        // Keeps the window in front of the others. Posts to the window's own thread,
        // so other threads can call it; once disposed these calls do nothing.
        public void HoldInFront()
        {
            if (IsDisposed)
                return;
            // Off the UI thread the method queues itself and returns; the queued run checks
            // IsDisposed again, since the form may close in between.
            if (InvokeRequired)
            {
                // BeginInvoke throws InvalidOperationException when no window handle exists yet or
                // anymore; the request is then dropped.
                try { BeginInvoke(new Action(HoldInFront)); }
                catch (InvalidOperationException) { }
                return;
            }
            TopMost = true;
            BringToFront();
        }

        public void ReleaseFront()
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(ReleaseFront)); }
                catch (InvalidOperationException) { }
                return;
            }
            TopMost = false;
        }

        // Message only — leaves the bar where it stands.
        public void SetStep(string text)
        {
            Report(text, null);
        }

        // Message and, when known, the completion percent for the active step; the bar
        // then switches to continuous mode.
        // Thread-safe: marshals onto the window's own thread.
        public void Report(string text, int? percent)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                // The lambda captures both arguments, so the queued call repeats with the same
                // text and percent.
                try { BeginInvoke(new Action(() => Report(text, percent))); }
                catch (InvalidOperationException) { }
                return;
            }

            // Null, empty or whitespace text falls back to the default reading message.
            LabelStep.Text = string.IsNullOrWhiteSpace(text)
                ? Strings.Get("AnnouncementProgress_Reading") : text;

            if (percent.HasValue)
            {
                int value = percent.Value;
                // Clamps to the bar's range, so 150 shows as 100 and -5 as 0; setting Value out of
                // range would throw ArgumentOutOfRangeException.
                if (value < ProgressBarWork.Minimum) value = ProgressBarWork.Minimum;
                if (value > ProgressBarWork.Maximum) value = ProgressBarWork.Maximum;
                if (ProgressBarWork.Style != ProgressBarStyle.Continuous)
                    ProgressBarWork.Style = ProgressBarStyle.Continuous;
                ProgressBarWork.Value = value;
            }

            // Repaint right away in case the caller is inside a long-running step.
            LabelStep.Refresh();
            ProgressBarWork.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adding PanelBody before the header lets the header dock to the top first, and Fill takes
        /// the remaining 196 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelStep = new Label();
            ProgressBarWork = new ProgressBar();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            SuspendLayout();

            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(640, 64);
            RockHeaderBar.TabIndex = 0;

            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(180, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.Get("AnnouncementProgress_Brand");
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(200, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(420, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.Get("AnnouncementProgress_Title");
            LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;

            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Controls.Add(LabelStep);
            PanelBody.Controls.Add(ProgressBarWork);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(640, 196);
            PanelBody.TabIndex = 1;

            LabelStep.Font = new Font("Segoe UI Semibold", 22F);
            LabelStep.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelStep.Location = new Point(32, 28);
            LabelStep.Name = "LabelStep";
            LabelStep.Size = new Size(576, 84);
            LabelStep.TabIndex = 0;
            LabelStep.Text = Strings.Get("AnnouncementProgress_Reading");
            LabelStep.TextAlign = ContentAlignment.MiddleLeft;

            ProgressBarWork.Location = new Point(32, 132);
            ProgressBarWork.Maximum = 100;
            ProgressBarWork.Minimum = 0;
            ProgressBarWork.Name = "ProgressBarWork";
            ProgressBarWork.Size = new Size(576, 28);
            ProgressBarWork.Step = 1;
            ProgressBarWork.Style = ProgressBarStyle.Continuous;
            ProgressBarWork.TabIndex = 1;
            ProgressBarWork.Value = 0;

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = PrineZo.UI.RockTheme.Page;
            ClientSize = new Size(640, 260);
            ControlBox = false;
            Controls.Add(PanelBody);
            Controls.Add(RockHeaderBar);
            Font = new Font("Segoe UI", 12F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormAnnouncementProgress";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Get("AnnouncementProgress_Title");
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
