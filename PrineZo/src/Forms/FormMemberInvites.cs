/*
 * Shows a dialog where the user ticks people to receive Member Area invites and sends them in one
 * batch. The constructor copies the people list, lays out the form, and then has BuildList add one
 * toggle per person, keyed by PersonId in _toggles. On Send, the checked ids, the church website
 * address and the current UTC time go to MemberInviteDispatch.SendSelected, and its result lines
 * are shown in a message box. The form stays open after sending, and only Close shuts it.
 */
using PrineZo.UI;
using PrineZo.HelpForms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    public class FormMemberInvites : Form
    {
        private readonly List<MemberInvitePerson> _people;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Maps PersonId to its toggle, and ButtonSend_Click reads only this map. A later person
        /// with the same PersonId replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<int, RockToggle> _toggles = new Dictionary<int, RockToggle>();

        private RockHeaderBar RockHeaderBar;

        private Label LabelBrand;

        private Label LabelPageTitle;

        private Panel PanelBody;

        private RockCardPanel CardInvites;

        private Label LabelExplain;

        private Panel ListPeople;

        private RockBottomBar RockBottomBar;

        private RockPillButton ButtonSend;

        private RockPillButton ButtonHelp;

        private RockPillButton ButtonClose;

        public FormMemberInvites(IReadOnlyList<MemberInvitePerson> people, int selectedPersonId)
        {
            // A null list becomes empty, and copying it keeps later additions or removals in the
            // caller's list out of the form.
            _people = new List<MemberInvitePerson>(people ?? Array.Empty<MemberInvitePerson>());
            // This must run first, because the next lines use LabelExplain and ListPeople.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            LabelExplain.Text = Strings.MemberInvite_Explain;
            BuildList(selectedPersonId);
            AcceptButton = ButtonSend;
        }

        private void BuildList(int selectedPersonId)
        {
            ListPeople.Controls.Clear();
            _toggles.Clear();
            // With no people, one message label is shown instead of toggles, and _toggles stays
            // empty.
            if (_people.Count == 0)
            {
                Label none = new Label();
                none.AutoSize = false;
                none.Font = new Font("Segoe UI", 16F);
                none.Location = new Point(0, 0);
                none.Name = "LabelNoPeople";
                none.Size = new Size(960, 80);
                none.Text = Strings.MemberInvite_Empty;
                ListPeople.Controls.Add(none);
                return;
            }
            int y = 0;
            // Rows are sorted by name, ignoring case, under the current culture, whatever the
            // input order.
            foreach (MemberInvitePerson person in _people.OrderBy(item => item.Name, StringComparer.CurrentCultureIgnoreCase))
            {
                // A person whose email fails EmailOk gets a disabled toggle with the no-email
                // wording, so they can't be selected.
                bool hasEmail = MemberInviteRules.EmailOk(person.Email);
                string cleanName = string.IsNullOrWhiteSpace(person.Name) ? Strings.MemberInvite_ThisPerson : person.Name.Trim();
                string text = hasEmail ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MemberInvite_Toggle, cleanName) : string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MemberInvite_NoEmail, cleanName);
                RockToggle toggle = new RockToggle();
                toggle.AutoSize = false;
                toggle.Enabled = hasEmail;
                toggle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
                toggle.Location = new Point(0, y);
                toggle.Name = "ToggleInvite" + person.PersonId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                toggle.Size = new Size(960, 56);
                toggle.Text = text;
                LorleVelToolTips.Set(toggle, "MemberInvites_ToggleInvite_ToolTip", false);
                // Only the preselected person starts ticked, and only if their email is usable.
                toggle.Checked = hasEmail && (person.PersonId == selectedPersonId);
                ListPeople.Controls.Add(toggle);
                _toggles[person.PersonId] = toggle;
                // Each 56-pixel row is followed by an 8-pixel gap. For example, the seventh row
                // starts at y=384 and ends at 440, past the panel's 408-pixel height, so
                // AutoScroll adds a scrollbar.
                y += 64;
            }
        }

        private void ButtonSend_Click(object sender, EventArgs e)
        {
            List<int> selectedIds = new List<int>();
            foreach (KeyValuePair<int, RockToggle> row in _toggles)
            {
                if (row.Value.Checked)
                {
                    selectedIds.Add(row.Key);
                }
            }
            string websiteUrl = string.Empty;
            // If the website address can't be read, the failure is logged and the send goes ahead
            // with an empty address.
            try { websiteUrl = ChurchTenantService.Instance.PreferredWebsiteUrl ?? string.Empty; }
            catch (Exception websiteProblem) { SimpleFileLogger.LogError("The church website address could not be read for a Member Area invite.", websiteProblem); }
            MemberInviteResult result = MemberInviteDispatch.SendSelected(_people, selectedIds, websiteUrl, DateTime.UtcNow);
            // Each result line gets its own line in the message. When there are no lines, the
            // none-selected text is shown instead.
            string message = result.Lines.Count == 0 ? Strings.MemberInvite_NoneSelected : string.Join("\r\n", result.Lines);
            OwnedDialog.ShowMessage(this, message, Strings.MemberInvite_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(this, Strings.MemberInvite_Title, Strings.MemberInvite_Help, "People and households", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && ((components != null)))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the header, the body card and the bottom bar on a fixed 1080 by 720 dialog.
        /// Layout is suspended while properties are set and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardInvites = new PrineZo.UI.RockCardPanel();
            LabelExplain = new Label();
            ListPeople = new Panel();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonSend = new PrineZo.UI.RockPillButton();
            ButtonHelp = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardInvites.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1080, 64);
            RockHeaderBar.TabIndex = 0;
            LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.MemberInvite_Brand;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(260, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(800, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.MemberInvite_Title;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Controls.Add(CardInvites);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(1080, 584);
            PanelBody.TabIndex = 1;
            CardInvites.Controls.Add(LabelExplain);
            CardInvites.Controls.Add(ListPeople);
            CardInvites.Location = new Point(16, 16);
            CardInvites.Name = "CardInvites";
            CardInvites.Size = new Size(1048, 552);
            CardInvites.TabIndex = 0;
            LabelExplain.Font = new Font("Segoe UI", 16F);
            LabelExplain.Location = new Point(16, 16);
            LabelExplain.Name = "LabelExplain";
            LabelExplain.Size = new Size(1010, 96);
            LabelExplain.TabIndex = 0;
            LabelExplain.Text = Strings.MemberInvite_Explain;
            ListPeople.AutoScroll = true;
            ListPeople.Location = new Point(16, 124);
            ListPeople.Name = "ListPeople";
            ListPeople.Size = new Size(1010, 408);
            ListPeople.TabIndex = 1;
            RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Controls.Add(ButtonSend);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 648);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1080, 72);
            RockBottomBar.TabIndex = 2;
            ButtonSend.CenterText = true;
            ButtonSend.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSend.IsPrimary = true;
            ButtonSend.Location = new Point(152, 12);
            ButtonSend.Name = "ButtonSend";
            ButtonSend.Size = new Size(320, 48);
            ButtonSend.TabIndex = 1;
            ButtonSend.Text = Strings.MemberInvite_Send;
            ButtonSend.Click += new EventHandler(ButtonSend_Click);
            ButtonHelp.CenterText = true;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(772, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.TabIndex = 0;
            ButtonHelp.Text = Strings.MemberInvite_HelpButton;
            ButtonHelp.Click += new EventHandler(ButtonHelp_Click);
            ButtonClose.CenterText = true;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(904, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.TabIndex = 2;
            ButtonClose.Text = Strings.MemberInvite_Close;
            ButtonClose.Click += new EventHandler(ButtonClose_Click);
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = PrineZo.UI.RockTheme.Page;
            ClientSize = new Size(1080, 720);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormMemberInvites";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.MemberInvite_Form_Text;
            ActiveControl = ButtonSend;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardInvites.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
