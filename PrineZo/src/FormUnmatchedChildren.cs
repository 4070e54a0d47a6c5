/*
 * Lists check-in children and pickups that the database reports as not linked to a person, and
 * lets staff link one at a time. The constructor builds the controls, then LoadUnmatched fills the
 * list from PrineZoDatabase and sets the count label. The link button takes the selected record
 * and opens FormPerson prefilled with its first and last name. The chosen person id is saved
 * through the pickup or child setter, depending on IsPickup. After a successful save the list
 * reloads from the database.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Shows check-in children and pickups that are not yet linked to a person record.</summary>
    public class FormUnmatchedChildren : Form
    {
        private IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardList;
        private Label LabelExplanation;
        private ListBox ListUnmatched;
        private Label LabelCount;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonLink;
        private RockPillButton ButtonClose;

        public FormUnmatchedChildren()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this); RockMnemonic.Apply(this);
            // LoadUnmatched must run after InitializeComponent, because it writes to ListUnmatched
            // and LabelCount, which are created there.
            LoadUnmatched();
        }

        private void LoadUnmatched()
        {
            // Clearing first lets this run again after each link without duplicating rows.
            ListUnmatched.Items.Clear();
            foreach (PrineZoDatabase.UnmatchedCheckInPerson record
                in PrineZoDatabase.Instance.ListUnmatchedCheckInPeople())
            {
                ListUnmatched.Items.Add(record);
            }
            // Replaces the designer's placeholder text; for example, 3 rows gives "3 record(s)
            // need a person chosen by staff.", and 0 rows gives the all-linked message.
            LabelCount.Text = ListUnmatched.Items.Count == 0
                ? "Every child and pickup with a full name is linked to one person."
                : ListUnmatched.Items.Count + " record(s) need a person chosen by staff.";
        }

        private void ButtonLink_Click(object sender, EventArgs e)
        {
            PrineZoDatabase.UnmatchedCheckInPerson record
                = ListUnmatched.SelectedItem as PrineZoDatabase.UnmatchedCheckInPerson;
            // Covers both no selection and a record without a positive id, which could not be
            // written back.
            if (record == null || record.RecordId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Unmatched children",
                    "Select a child or pickup first.",
                    "Continue", false);
                return;
            }

            // Only the names are copied, so the person dialog opens prefilled with them.
            PeopleDatabase.Person candidate = new PeopleDatabase.Person
            {
                FirstName = record.FirstName,
                LastName = record.LastName
            };

            using (PrineZo.Forms.FormPerson dialog = new PrineZo.Forms.FormPerson(candidate, false))
            {
                // Cancelling, or an OK that leaves no positive PersonId, leaves the record
                // unlinked.
                if (OwnedDialog.Show(this, dialog) != DialogResult.OK || dialog.PersonId <= 0)
                {
                    return;
                }

                // IsPickup picks which setter is called; both take the check-in record id and the
                // chosen person id.
                bool ok = record.IsPickup
                    ? PrineZoDatabase.Instance.SetAuthorizedPickupPersonId(
                        record.RecordId, dialog.PersonId)
                    : PrineZoDatabase.Instance.SetChildPersonId(
                        record.RecordId, dialog.PersonId);

                if (!ok)
                {
                    PrineZoMain.Instance.PromptForResponse(
                        "Unmatched children",
                        "That link could not be saved.",
                        "Continue", false);
                    return;
                }

                // The list reloads only after a successful save, so the rows and count match what
                // the database now holds.
                LoadUnmatched();
            }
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

        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardList = new RockCardPanel();
            LabelExplanation = new Label();
            ListUnmatched = new ListBox();
            LabelCount = new Label();
            RockBottomBar = new RockBottomBar();
            ButtonLink = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardList.SuspendLayout();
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
            LabelBrand.Text = Strings.UnmatchedChildren_LabelBrand_Text;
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
            LabelPageTitle.Text = Strings.UnmatchedChildren_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardList);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(760, 384);
            PanelBody.TabIndex = 1;
            //
            // CardList
            //
            CardList.BackColor = RockTheme.Card;
            CardList.Controls.Add(LabelExplanation);
            CardList.Controls.Add(ListUnmatched);
            CardList.Controls.Add(LabelCount);
            CardList.Dock = DockStyle.Fill;
            CardList.Location = new Point(12, 12);
            CardList.Name = "CardList";
            CardList.Size = new Size(736, 360);
            CardList.TabIndex = 0;
            //
            // LabelExplanation
            //
            LabelExplanation.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelExplanation.ForeColor = RockTheme.Label;
            LabelExplanation.Location = new Point(16, 16);
            LabelExplanation.Name = "LabelExplanation";
            LabelExplanation.Size = new Size(704, 72);
            LabelExplanation.Text = Strings.UnmatchedChildren_LabelExplanation_Text;
            //
            // ListUnmatched
            //
            ListUnmatched.BackColor = Color.White;
            ListUnmatched.BorderStyle = BorderStyle.FixedSingle;
            ListUnmatched.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ListUnmatched.ForeColor = RockTheme.Label;
            ListUnmatched.IntegralHeight = false;
            ListUnmatched.Location = new Point(16, 96);
            ListUnmatched.Name = "ListUnmatched";
            ListUnmatched.Size = new Size(704, 200);
            ListUnmatched.TabIndex = 0;
            //
            // LabelCount
            //
            LabelCount.Font = new Font("Segoe UI", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LabelCount.ForeColor = RockTheme.Label;
            LabelCount.Location = new Point(16, 308);
            LabelCount.Name = "LabelCount";
            LabelCount.Size = new Size(704, 36);
            LabelCount.Text = Strings.UnmatchedChildren_LabelCount_Text;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonLink);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 448);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(760, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonLink
            //
            ButtonLink.BackColor = RockTheme.Header;
            ButtonLink.CenterText = true;
            ButtonLink.FlatStyle = FlatStyle.Flat;
            ButtonLink.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonLink.ForeColor = Color.White;
            ButtonLink.IsPrimary = true;
            ButtonLink.Location = new Point(356, 12);
            ButtonLink.Name = "ButtonLink";
            ButtonLink.Size = new Size(220, 48);
            ButtonLink.TabIndex = 1;
            ButtonLink.Text = Strings.UnmatchedChildren_ButtonLink_Text;
            ButtonLink.UseVisualStyleBackColor = false;
            ButtonLink.Click += new EventHandler(ButtonLink_Click);
            //
            // ButtonClose
            //
            ButtonClose.BackColor = RockTheme.Header;
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(588, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.TabIndex = 2;
            ButtonClose.Text = Strings.UnmatchedChildren_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += new EventHandler(ButtonClose_Click);
            //
            // FormUnmatchedChildren
            //
            AcceptButton = ButtonLink;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(760, 520);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ListUnmatched;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormUnmatchedChildren";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.UnmatchedChildren_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardList.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
