/*
 * A modal dialog that edits one yes/no option: whether only members may receive benevolence help.
 * Open checks permission first and shows a message instead of the form when access is denied. On
 * Shown the toggle is loaded from the database, and Save writes it back, closing the form only
 * when the write succeeds. A sample mode skips both database calls so the form can be displayed
 * for screenshots.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    // ==================== Benevolence Settings ====================
    // A tiny settings window for Benevolence.
    //
    // This window holds one setting: whether only members may receive help.
    public class FormBenevolenceSettings : Form
    {
        /// <summary>
        /// When true, Shown and Save skip the database, so the toggle keeps whatever value
        /// ShowSample set.
        /// </summary>
        private bool _sample;

        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardMembers;
        private RockToggle CheckMembersOnly;
        private Label LabelExplain;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;

        public FormBenevolenceSettings()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
        }

        public static void Open(IWin32Window owner)
        {
            // The check runs before any form is created, so a denied caller sees only the message
            // box.
            if (!BenevolenceAccess.CanChangeSettings())
            {
                OwnedDialog.ShowMessage(Strings.Get("BenevolenceSettings_Denied"), Strings.Get("BenevolenceSettings_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The using block disposes the form once the modal call returns.
            using (var f = new FormBenevolenceSettings())
            {
                OwnedDialog.ShowDialogInFront(owner, f);
            }
        }

        /// <summary>
        /// Sample window for the screenshot harness. Settings are shown
        /// without loading or saving anything.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            var f = new FormBenevolenceSettings();
            // This flag must be set before the window is shown, because the Shown handler reads
            // it.
            f._sample = true;
            f.CheckMembersOnly.Checked = true;
            ScreenshotSampleWindow.Show(f, owner);
        }

        private void FormBenevolenceSettings_Shown(object sender, EventArgs e)
        {
            if (_sample) return;
            // The stored value replaces the designer default of checked, which is seen only until
            // this runs.
            CheckMembersOnly.Checked = PrineZoDatabase.Instance.ReadBenevolenceMembersOnly();
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            if (_sample) return;
            // On a failed save the form stays open with the user's choice intact, so they can
            // retry or close.
            if (!PrineZoDatabase.Instance.SaveBenevolenceMembersOnly(CheckMembersOnly.Checked))
            {
                OwnedDialog.ShowMessage(this,
                    Strings.Get("BenevolenceSettings_NotSaved"),
                    Strings.Get("BenevolenceSettings_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Close();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, Strings.Get("BenevolenceSettings_Form_Text"), Strings.Get("BenevolenceSettings_Help"), "Expenses", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enter triggers Save through AcceptButton and Escape triggers Close through CancelButton;
        /// the Shown handler that loads the setting is attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.RockHeaderBar = new RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            this.CardMembers = new RockCardPanel();
            this.CheckMembersOnly = new RockToggle();
            this.LabelExplain = new Label();
            this.RockBottomBar = new RockBottomBar();
            this.ButtonSave = new RockPillButton();
            this.ButtonHelp = new RockPillButton();
            this.ButtonClose = new RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardMembers.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(880, 64);
            //
            // LabelBrand
            //
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(220, 32);
            this.LabelBrand.Text = Strings.BenevolenceSettings_LabelBrand_Text;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(600, 36);
            this.LabelPageTitle.Text = Strings.BenevolenceSettings_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardMembers);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new Size(880, 284);
            //
            // CardMembers
            //
            this.CardMembers.BackColor = RockTheme.Card;
            this.CardMembers.Controls.Add(this.CheckMembersOnly);
            this.CardMembers.Controls.Add(this.LabelExplain);
            this.CardMembers.Location = new Point(16, 16);
            this.CardMembers.Name = "CardMembers";
            this.CardMembers.Size = new Size(848, 240);
            this.CardMembers.Title = Strings.BenevolenceSettings_CardMembers_Title;
            //
            // CheckMembersOnly
            //
            this.CheckMembersOnly.BackColor = RockTheme.Card;
            this.CheckMembersOnly.Checked = true;
            this.CheckMembersOnly.CheckState = CheckState.Checked;
            this.CheckMembersOnly.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.CheckMembersOnly.Location = new Point(24, 56);
            this.CheckMembersOnly.Name = "CheckMembersOnly";
            this.CheckMembersOnly.Size = new Size(800, 56);
            this.CheckMembersOnly.Text = Strings.BenevolenceSettings_CheckMembersOnly_Text;
            //
            // LabelExplain
            //
            this.LabelExplain.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelExplain.Location = new Point(24, 128);
            this.LabelExplain.Name = "LabelExplain";
            this.LabelExplain.Size = new Size(800, 88);
            this.LabelExplain.Text = Strings.BenevolenceSettings_LabelExplain_Text;
            //
            // ButtonSave
            //
            this.ButtonSave.CenterText = true;
            this.ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonSave.IsPrimary = true;
            this.ButtonSave.Location = new Point(16, 12);
            this.ButtonSave.Name = "ButtonSave";
            this.ButtonSave.Size = new Size(300, 48);
            this.ButtonSave.Text = Strings.BenevolenceSettings_ButtonSave_Text;
            this.ButtonSave.Click += new EventHandler(this.ButtonSave_Click);
            //
            // ButtonHelp
            //
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new Point(576, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new Size(120, 48);
            this.ButtonHelp.Text = Strings.BenevolenceSettings_ButtonHelp_Text;
            this.ButtonHelp.Click += new EventHandler(this.ButtonHelp_Click);
            //
            // ButtonClose
            //
            this.ButtonClose.CenterText = true;
            this.ButtonClose.DialogResult = DialogResult.Cancel;
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new Point(708, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(160, 48);
            this.ButtonClose.Text = Strings.BenevolenceSettings_ButtonClose_Text;
            this.ButtonClose.Click += new EventHandler(this.ButtonClose_Click);
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonSave);
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(880, 72);
            //
            // FormBenevolenceSettings
            //
            this.AcceptButton = this.ButtonSave;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.CancelButton = this.ButtonClose;
            this.ClientSize = new Size(880, 420);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBenevolenceSettings";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.BenevolenceSettings_Form_Text;
            this.Shown += new EventHandler(this.FormBenevolenceSettings_Shown);
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardMembers.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
