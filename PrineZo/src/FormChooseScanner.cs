/*
 * Shows a fixed-size modal dialog that lists scanners and records which one the user picks. The
 * list constructor fills the ListBox with ScannerChoice objects and preselects the first. Use,
 * Enter (through AcceptButton) and a double-click all go through one handler, which sets
 * SelectedScanner and closes with OK. Cancel or Escape closes with Cancel and leaves
 * SelectedScanner null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    // Pairs a display name with a device id.
    public sealed class ScannerChoice
    {
        public string Name { get; }
        public string DeviceId { get; }

        public ScannerChoice(string name, string deviceId)
        {
            // Null arguments become empty strings, so ToString never gives the list a null row
            // text.
            Name = name ?? string.Empty;
            DeviceId = deviceId ?? string.Empty;
        }

        public override string ToString()
        {
            // The ListBox shows each item through ToString, so this is the visible row text.
            return Name;
        }
    }

    // Modal prompt that lists scanners so one can be chosen.
    public sealed class FormChooseScanner : Form
    {
        private System.ComponentModel.IContainer? components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardScanners;
        private Label LabelPrompt;
        private ListBox ListScanners;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonCancel;
        private RockPillButton ButtonUse;

        // The chosen scanner after Use; null when cancelled.
        public ScannerChoice? SelectedScanner { get; private set; }

        public FormChooseScanner()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        // Sample window for screenshots.
        public static void ShowSample(Form owner)
        {
            var sample = new FormChooseScanner(new[]
            {
                new ScannerChoice("Canon CanoScan LiDE 400", "sample-lide-400"),
                new ScannerChoice("Second scanner", "sample-second"),
            });
            ScreenshotSampleWindow.Show(sample, owner);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so ListScanners exists before any items
        /// are added.
        /// </summary>
        public FormChooseScanner(IEnumerable<ScannerChoice> scanners) : this()
        {
            // A null sequence leaves the list empty, so Use then shows the prompt message instead
            // of closing.
            if (scanners == null) return;

            foreach (var scanner in scanners)
                ListScanners.Items.Add(scanner);

            // Selecting index 0 lets Enter work at once. With no items the index stays -1.
            if (ListScanners.Items.Count > 0)
                ListScanners.SelectedIndex = 0;
        }

        private void ButtonUse_Click(object? sender, EventArgs e)
        {
            // With no selection SelectedItem is null, the pattern fails and the dialog stays open.
            if (ListScanners.SelectedItem is not ScannerChoice selected)
            {
                OwnedDialog.ShowMessage(this, "Select a scanner.", "Choose Scanner",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            SelectedScanner = selected;
            // On a modal form, setting DialogResult closes the dialog.
            DialogResult = DialogResult.OK;
        }

        // Double-clicking a row is the same as choosing it and pressing Use.
        private void ListScanners_DoubleClick(object? sender, EventArgs e)
        {
            ButtonUse_Click(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardScanners = new RockCardPanel();
            LabelPrompt = new Label();
            ListScanners = new ListBox();
            RockBottomBar = new RockBottomBar();
            ButtonCancel = new RockPillButton();
            ButtonUse = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardScanners.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(760, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.ChooseScanner_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(490, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.ChooseScanner_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardScanners);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(760, 364);
            PanelBody.TabIndex = 1;
            //
            // CardScanners
            //
            CardScanners.BackColor = RockTheme.Card;
            CardScanners.Controls.Add(LabelPrompt);
            CardScanners.Controls.Add(ListScanners);
            CardScanners.Dock = DockStyle.Fill;
            CardScanners.Location = new Point(12, 12);
            CardScanners.Name = "CardScanners";
            CardScanners.Size = new Size(736, 340);
            CardScanners.TabIndex = 0;
            //
            // LabelPrompt
            //
            LabelPrompt.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPrompt.ForeColor = RockTheme.Label;
            LabelPrompt.Location = new Point(16, 16);
            LabelPrompt.Name = "LabelPrompt";
            LabelPrompt.Size = new Size(704, 64);
            LabelPrompt.TabIndex = 0;
            LabelPrompt.Text = Strings.ChooseScanner_LabelPrompt_Text;
            //
            // ListScanners
            //
            ListScanners.BackColor = Color.White;
            ListScanners.BorderStyle = BorderStyle.FixedSingle;
            ListScanners.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ListScanners.ForeColor = RockTheme.Label;
            ListScanners.IntegralHeight = false;
            ListScanners.Location = new Point(16, 92);
            ListScanners.Name = "ListScanners";
            ListScanners.Size = new Size(704, 228);
            ListScanners.TabIndex = 1;
            ListScanners.DoubleClick += ListScanners_DoubleClick;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonCancel);
            RockBottomBar.Controls.Add(ButtonUse);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 428);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(760, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonCancel
            //
            ButtonCancel.BackColor = RockTheme.Header;
            ButtonCancel.CenterText = true;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.FlatStyle = FlatStyle.Flat;
            ButtonCancel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonCancel.ForeColor = RockTheme.Header;
            ButtonCancel.IsLight = true;
            ButtonCancel.Location = new Point(592, 12);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(160, 48);
            ButtonCancel.TabIndex = 3;
            ButtonCancel.Text = Strings.ChooseScanner_ButtonCancel_Text;
            ButtonCancel.UseVisualStyleBackColor = false;
            //
            // ButtonUse
            //
            ButtonUse.BackColor = RockTheme.Header;
            ButtonUse.CenterText = true;
            ButtonUse.FlatStyle = FlatStyle.Flat;
            ButtonUse.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonUse.ForeColor = Color.White;
            ButtonUse.IsPrimary = true;
            ButtonUse.Location = new Point(380, 12);
            ButtonUse.Name = "ButtonUse";
            ButtonUse.Size = new Size(200, 48);
            ButtonUse.TabIndex = 2;
            ButtonUse.Text = Strings.ChooseScanner_ButtonUse_Text;
            ButtonUse.UseVisualStyleBackColor = false;
            ButtonUse.Click += ButtonUse_Click;
            //
            // FormChooseScanner
            //
            AcceptButton = ButtonUse;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonCancel;
            ClientSize = new Size(760, 500);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ListScanners;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormChooseScanner";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.ChooseScanner_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardScanners.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
