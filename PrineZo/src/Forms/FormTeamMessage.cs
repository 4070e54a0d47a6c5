/*
 * Shows a team's roster as a checked list with everyone ticked, three channel toggles (all on at
 * first) and a message box, then passes the checked people's ids, the trimmed message and the
 * toggle states to FormNotifications.Instance.SendToPeopleAsync. The send handler checks people,
 * then message, then channel, in that order, and stops with an information dialog at the first
 * that is missing. A busy flag and the disabled Send button block a second send until the awaited
 * one finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;
using PrineZo.HelpForms;

namespace PrineZo.Forms
{
    /// <summary>
    /// Sends one message to the chosen people of a team by email, text and/or call.
    /// </summary>
    public class FormTeamMessage : Form
    {
        /// <summary>
        /// True only while SendToPeopleAsync is awaited; the finally block clears it even when the
        /// send throws.
        /// </summary>
        private bool _sending;

        public FormTeamMessage(int teamId)
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // LimitToSms is a lambda, so it reads the Text toggle each time it is called and
            // follows later changes by the user.
            AiWritingBar.Attach(PanelBody, TextMessage, new AiWritingTarget
            {
                SurfaceId = "team-message",
                LimitToSms = () => ToggleText.Checked,
                Placement = AiWritingPlacement.SideBySide
            });

            ToggleEmail.Checked = true;
            ToggleText.Checked = true;
            ToggleCall.Checked = true;

            TeamsDatabase.TeamRecord team = TeamsDatabase.Instance.Team(teamId);
            // When the team lookup returns null, the title is the plain form text with no dash and
            // team name after it.
            string title = (team == null)
                ? Strings.TeamMessage_Form_Text
                : Strings.TeamMessage_Form_Text + " — " + team.Name;
            this.Text = title;
            LabelPageTitle.Text = title;

            foreach (TeamsDatabase.PersonChoice person in TeamsDatabase.Instance.Roster(teamId))
            {
                // Add returns the new item's index, and checking each row makes every roster
                // member a recipient by default.
                int index = ListPeople.Items.Add(person);
                ListPeople.SetItemChecked(index, true);
            }
        }

        private async void ButtonSend_Click(object sender, EventArgs e)
        {
            if (_sending)
                return;

            var recipients = new List<int>();
            for (int i = 0; i < ListPeople.Items.Count; i++)
            {
                if (!ListPeople.GetItemChecked(i))
                    continue;
                TeamsDatabase.PersonChoice person = ListPeople.Items[i] as TeamsDatabase.PersonChoice;
                // Rows that are not a PersonChoice, or whose id is zero or less, are skipped, so
                // if every checked row is like that the need-people dialog is shown.
                if (person != null && person.PersonId > 0)
                    recipients.Add(person.PersonId);
            }

            if (recipients.Count == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.TeamMessage_NeedPeople_Text,
                    Strings.TeamMessage_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Trimming makes a message of only spaces or line breaks count as empty.
            string message = TextMessage.Text.Trim();
            if (message.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.TeamMessage_NeedMessage_Text,
                    Strings.TeamMessage_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!ToggleEmail.Checked && !ToggleText.Checked && !ToggleCall.Checked)
            {
                OwnedDialog.ShowMessage(this, Strings.TeamMessage_NeedChannel_Text,
                    Strings.TeamMessage_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The flag and the disabled button are set before the await because this async void
            // handler can run again from a new click while the send is pending.
            _sending = true;
            ButtonSend.Enabled = false;
            try
            {
                await FormNotifications.Instance.SendToPeopleAsync(
                    recipients, message, ToggleEmail.Checked, ToggleText.Checked, ToggleCall.Checked,
                    null, true);
            }
            finally
            {
                _sending = false;
                // The form may have been closed while the send was awaited, so the button is only
                // touched if the form is not disposed.
                if (!this.IsDisposed)
                    ButtonSend.Enabled = true;
            }
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, Strings.Teams_HelpTopic, Strings.Teams_HelpBody, "Announcements");
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private CheckedListBox ListPeople;
        private PrineZo.UI.RockToggle ToggleEmail;
        private PrineZo.UI.RockToggle ToggleText;
        private PrineZo.UI.RockToggle ToggleCall;
        private System.Windows.Forms.Label LabelMessage;
        private System.Windows.Forms.TextBox TextMessage;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonSend;
        private PrineZo.UI.RockPillButton ButtonClose;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Escape acts as ButtonClose through CancelButton, a single click toggles a person's
        /// check, and the message is capped at 1000 characters.
        /// </summary>
        private void InitializeComponent()
        {
            RockBottomBar = new RockBottomBar();
            ButtonHelp = new RockPillButton();
            ButtonSend = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            ListPeople = new CheckedListBox();
            ToggleEmail = new RockToggle();
            ToggleText = new RockToggle();
            ToggleCall = new RockToggle();
            LabelMessage = new Label();
            TextMessage = new TextBox();

            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();

            // RockHeaderBar
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(760, 64);
            RockHeaderBar.TabIndex = 0;

            // LabelBrand
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.Teams_LabelBrand_Text;

            // LabelPageTitle
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(490, 36);
            LabelPageTitle.Text = Strings.TeamMessage_Form_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            // PanelBody
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(ListPeople);
            PanelBody.Controls.Add(ToggleEmail);
            PanelBody.Controls.Add(ToggleText);
            PanelBody.Controls.Add(ToggleCall);
            PanelBody.Controls.Add(LabelMessage);
            PanelBody.Controls.Add(TextMessage);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(760, 484);
            PanelBody.TabIndex = 1;

            // ListPeople
            ListPeople.CheckOnClick = true;
            ListPeople.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ListPeople.FormattingEnabled = true;
            ListPeople.Location = new Point(16, 16);
            ListPeople.Name = "ListPeople";
            ListPeople.Size = new Size(728, 220);
            ListPeople.TabIndex = 0;

            // ToggleEmail
            ToggleEmail.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ToggleEmail.Location = new Point(16, 248);
            ToggleEmail.Name = "ToggleEmail";
            ToggleEmail.Size = new Size(220, 40);
            ToggleEmail.TabIndex = 1;
            ToggleEmail.Text = Strings.TeamMessage_Email_Text;

            // ToggleText
            ToggleText.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ToggleText.Location = new Point(250, 248);
            ToggleText.Name = "ToggleText";
            ToggleText.Size = new Size(220, 40);
            ToggleText.TabIndex = 2;
            ToggleText.Text = Strings.TeamMessage_Text_Text;

            // ToggleCall
            ToggleCall.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ToggleCall.Location = new Point(484, 248);
            ToggleCall.Name = "ToggleCall";
            ToggleCall.Size = new Size(220, 40);
            ToggleCall.TabIndex = 3;
            ToggleCall.Text = Strings.TeamMessage_Call_Text;

            // LabelMessage
            LabelMessage.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelMessage.Location = new Point(16, 300);
            LabelMessage.Name = "LabelMessage";
            LabelMessage.Size = new Size(728, 28);
            LabelMessage.Text = Strings.TeamMessage_Message_Text;

            // TextMessage
            TextMessage.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextMessage.Location = new Point(16, 332);
            TextMessage.MaxLength = 1000;
            TextMessage.Multiline = true;
            TextMessage.Name = "TextMessage";
            TextMessage.ScrollBars = ScrollBars.Vertical;
            TextMessage.Size = new Size(728, 136);
            TextMessage.TabIndex = 4;

            // RockBottomBar
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonSend);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 548);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(760, 72);
            RockBottomBar.TabIndex = 2;

            // ButtonHelp
            ButtonHelp.CenterText = true;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(452, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.TabStop = false;
            ButtonHelp.Text = Strings.Teams_ButtonHelp_Text;
            ButtonHelp.Click += new EventHandler(ButtonHelp_Click);

            // ButtonSend
            ButtonSend.CenterText = true;
            ButtonSend.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSend.Location = new Point(12, 12);
            ButtonSend.Name = "ButtonSend";
            ButtonSend.Size = new Size(160, 48);
            ButtonSend.TabIndex = 1;
            ButtonSend.Text = Strings.TeamMessage_Send_Text;
            ButtonSend.Click += new EventHandler(ButtonSend_Click);

            // ButtonClose
            ButtonClose.CenterText = true;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(588, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.TabIndex = 2;
            ButtonClose.Text = Strings.Teams_ButtonClose_Text;
            ButtonClose.Click += new EventHandler(ButtonClose_Click);

            // FormTeamMessage
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(760, 620);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormTeamMessage";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.TeamMessage_Form_Text;

            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
