/*
 * Lists email polls and lets the user create, open or view results for them, with what is shown
 * and allowed depending on the access mode. The constructor picks the mode once through
 * EmailPollAccess.Choose, using update rights, the stored leaders-can-send setting and how many
 * groups the user leads. LoadPolls then fills the list. In Leader mode only polls aimed at one of
 * those groups are listed, and that group list goes to every dialog as its scope. Staff mode
 * instead shows a toggle that writes the setting back to the store. Each dialog button rebuilds
 * the list once its dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.Polls;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public class FormEmailPolls : Form
    {
        /// <summary>
        /// Starts as Staff, but ApplyAccess overwrites it in the constructor before anything reads
        /// it.
        /// </summary>
        private EmailPollScreenMode _mode = EmailPollScreenMode.Staff;
        /// <summary>
        /// Group ids the user leads, filled only for users without staff rights. LeaderScope hands
        /// out this same list object, so whatever it holds at that moment is what the dialogs get.
        /// </summary>
        private readonly System.Collections.Generic.List<int> _leaderGroups = new System.Collections.Generic.List<int>();
        /// <summary>
        /// True only while ApplyAccess assigns the toggle's Checked value from the store.
        /// </summary>
        private bool _bindingSetting;

        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardPolls;
        private Label LabelExplanation;
        private RockToggle CheckLeadersCanSend;
        private ListBox ListPolls;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonNew;
        private RockPillButton ButtonOpen;
        private RockPillButton ButtonResults;
        private RockPillButton ButtonClose;

        public FormEmailPolls()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            ApplyAccess();
            // ApplyAccess must run first, because LoadPolls filters rows using _mode and
            // _leaderGroups, which it sets.
            LoadPolls();
        }

        private void ApplyAccess()
        {
            // Update rights on either "Notifications" or "Polls" are enough to count as staff
            // here.
            bool canStaff = UserContext.CanUpdate("Notifications") || UserContext.CanUpdate("Polls");
            // Read once and used twice: as an input to Choose and as the toggle's starting state.
            bool setting = EmailPollStore.LeadersCanSend();
            bool canLeader = UserContext.CanUpdate("GroupPolls");

            // A leader acts only in groups they personally lead.
            _leaderGroups.Clear();
            // Staff skip the group lookup, so their list stays empty. Choose then gets a count of
            // 0 from it.
            if (!canStaff)
            {
                // With no current user, 0 is used as the person id.
                int me = UserContext.Current?.PersonId ?? 0;
                // Item1 of each tuple is taken as the group id, which LoadPolls compares with a
                // poll's AudienceId.
                foreach (var g in NotificationsDatabase.Instance.GroupsLedBy(me))
                {
                    _leaderGroups.Add(g.Item1);
                }
            }

            // The group count feeds Choose, so the groups have to be gathered before this call.
            _mode = EmailPollAccess.Choose(canStaff, setting, canLeader, _leaderGroups.Count);

            // Only Staff mode shows the toggle. Every other mode hides it and gives its height to
            // the list.
            bool staff = _mode == EmailPollScreenMode.Staff;
            CheckLeadersCanSend.Visible = staff;
            if (staff)
            {
                // Setting Checked in code raises CheckedChanged. The flag stops that handler from
                // writing the stored value straight back.
                _bindingSetting = true;
                CheckLeadersCanSend.Checked = setting;
                _bindingSetting = false;
                // The toggle sits at y 88 with height 56. The list starts below it at 152, and 152
                // + 312 ends at 464.
                ListPolls.Location = new Point(16, 152);
                ListPolls.Size = new Size(924, 312);
            }
            else
            {
                // With the toggle hidden, the list moves up 56 and grows by 56, from 96 to 96 +
                // 368 = 464, so its bottom edge stays the same.
                ListPolls.Location = new Point(16, 96);
                ListPolls.Size = new Size(924, 368);
            }
        }

        /// <summary>
        /// Saves the new toggle value at once, with no confirmation step.
        /// </summary>
        private void CheckLeadersCanSend_CheckedChanged(object sender, EventArgs e)
        {
            // Ignore changes made while binding, and changes in any mode other than Staff, so only
            // a staff user's click reaches the store.
            if (_bindingSetting || _mode != EmailPollScreenMode.Staff)
            {
                return;
            }
            EmailPollStore.SetLeadersCanSend(CheckLeadersCanSend.Checked);
        }

        private System.Collections.Generic.IReadOnlyCollection<int> LeaderScope()
        {
            // Only Leader mode passes a group scope to the dialogs. Every other mode passes null.
            return _mode == EmailPollScreenMode.Leader ? _leaderGroups : null;
        }

        /// <summary>
        /// Clears and rebuilds every row on each call, so any earlier selection in the list is
        /// lost.
        /// </summary>
        private void LoadPolls()
        {
            ListPolls.Items.Clear();
            foreach (var poll in EmailPollStore.List())
            {
                // In Leader mode, a row is kept only if it targets a group roster and that group
                // is one this user leads. Every other audience kind is hidden.
                if (_mode == EmailPollScreenMode.Leader
                    && (poll.AudienceKind != EmailPollAudienceKind.NotificationGroup
                    || !_leaderGroups.Contains(poll.AudienceId)))
                {
                    continue;
                }
                // The state is worked out from the current UTC time, so a row's state text is only
                // as fresh as the last reload.
                string state = EmailPollRules.Lifecycle(
                    poll.Status,
                    poll.OpensAtUtc,
                    poll.ClosesAtUtc,
                    DateTime.UtcNow);
                // The closing time is stored in UTC and shown as a local date in year-month-day
                // order, with no time of day.
                string close = poll.ClosesAtUtc == null ? string.Empty
                    : poll.ClosesAtUtc.Value.ToLocalTime().ToString(
                        "yyyy-MM-dd",
                        System.Globalization.CultureInfo.CurrentCulture);
                // With no closing date, the trailing separator is left off, giving "Question —
                // state".
                string label = close.Length == 0
                    ? poll.Question + " — " + state
                    : poll.Question + " — " + state + " — " + close;
                // The row keeps the id and status alongside the text, so the buttons can act
                // without parsing the label.
                ListPolls.Items.Add(new PollRow(poll.PollId, poll.Status, label));
            }
        }

        private void ButtonNew_Click(object sender, EventArgs e)
        {
            // Id 0 is passed for a poll that does not exist yet.
            using (FormEmailPoll form = new FormEmailPoll(0, LeaderScope()))
            {
                OwnedDialog.ShowDialogInFront(this, form);
                LoadPolls();
            }
        }

        private void ButtonOpen_Click(object sender, EventArgs e)
        {
            // The as-cast yields null when nothing is selected.
            PollRow chosen = ListPolls.SelectedItem as PollRow;
            if (chosen == null)
            {
                Tell(Text, Strings.EmailPolls_Choose);
                return;
            }
            // Drafts open with no further checks. Any other status is re-read from the store
            // before the editor opens.
            if (!string.Equals(chosen.Status, "Draft", StringComparison.Ordinal))
            {
                // Reads the record again instead of trusting the row, so the check uses the
                // current status and dates rather than those from the last reload.
                EmailPollRecord record = EmailPollStore.Get(chosen.Id);
                // A poll that can no longer be found is treated as Closed, so it cannot be opened.
                string state = record == null
                    ? "Closed"
                    : EmailPollRules.Lifecycle(
                        record.Status,
                        record.Definition.OpensAtUtc,
                        record.Definition.ClosesAtUtc,
                        DateTime.UtcNow);
                // Opening is refused when the poll is Closed or when ChoicesLocked says its
                // current vote count locks the choices.
                if (string.Equals(state, "Closed", StringComparison.Ordinal)
                    || EmailPollRules.ChoicesLocked(EmailPollStore.VoteCount(chosen.Id)))
                {
                    // When the choices are locked by votes, that message is shown even if the poll
                    // is also closed.
                    Tell(
                        Text,
                        EmailPollRules.ChoicesLocked(EmailPollStore.VoteCount(chosen.Id))
                            ? Strings.Get("EmailPoll_ChoicesLocked")
                            : Strings.EmailPolls_AlreadySent);
                    return;
                }
            }
            // Reached by drafts, and by other polls that are not closed and have no locking votes.
            using (FormEmailPoll form = new FormEmailPoll(chosen.Id, LeaderScope()))
            {
                OwnedDialog.ShowDialogInFront(this, form);
                LoadPolls();
            }
        }

        private void ButtonResults_Click(object sender, EventArgs e)
        {
            PollRow chosen = ListPolls.SelectedItem as PollRow;
            // With nothing selected, 0 is passed as the poll id.
            int pollId = chosen == null ? 0 : chosen.Id;
            // The results dialog opens even when nothing is selected, with poll id 0.
            using (FormEmailPollResults form = new FormEmailPollResults(pollId, LeaderScope()))
            {
                OwnedDialog.ShowDialogInFront(this, form);
                // Returning from the report reloads the list too.
                LoadPolls();
            }
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // ButtonClose is also the form's CancelButton, so pressing Escape ends up here too.
            Close();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // Shows the help text under the form's own title, with "Notifications" as the topic.
            HelpForms.FormGeneralHelp.Show(
                this,
                Strings.EmailPolls_Form_Text,
                Strings.EmailPolls_Help,
                "Notifications",
                null,
                null);
        }

        /// <summary>Show the message with an OK response.</summary>
        private void Tell(string title, string message)
        {
            // Uses the main window's prompt when one exists. Otherwise it falls back to a message
            // box owned by this form.
            if (PrineZoMain.Instance != null)
            {
                PrineZoMain.Instance.PromptForResponse(title, message, "OK", false, "", "", false, "", false);
            }
            else
            {
                OwnedDialog.ShowMessage(
                    this,
                    message,
                    title,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Disposes the designer container before the base form cleans up its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed layout: header 64 + body 504 + bottom bar 72 = 640, the ClientSize.
        /// ListPolls starts in its staff position, and ApplyAccess moves it if the toggle is
        /// hidden. Button TabIndex runs New, Open, Results, Close, while Help has TabStop off.
        /// </summary>
        private void InitializeComponent()
        {
            ButtonHelp = new RockPillButton();
            ButtonNew = new RockPillButton();
            ButtonOpen = new RockPillButton();
            ButtonResults = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardPolls = new RockCardPanel();
            LabelExplanation = new Label();
            CheckLeadersCanSend = new RockToggle();
            ListPolls = new ListBox();
            RockBottomBar = new RockBottomBar();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardPolls.SuspendLayout();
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
            RockHeaderBar.Size = new Size(980, 64);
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
            LabelBrand.Text = Strings.EmailPolls_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(710, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.EmailPolls_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardPolls);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(980, 504);
            PanelBody.TabIndex = 1;
            //
            // CardPolls
            //
            CardPolls.BackColor = RockTheme.Card;
            CardPolls.Controls.Add(LabelExplanation);
            CardPolls.Controls.Add(CheckLeadersCanSend);
            CardPolls.Controls.Add(ListPolls);
            CardPolls.Dock = DockStyle.Fill;
            CardPolls.Location = new Point(12, 12);
            CardPolls.Name = "CardPolls";
            CardPolls.Size = new Size(956, 480);
            CardPolls.TabIndex = 0;
            //
            // LabelExplanation
            //
            LabelExplanation.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelExplanation.ForeColor = RockTheme.Label;
            LabelExplanation.Location = new Point(16, 12);
            LabelExplanation.Name = "LabelExplanation";
            LabelExplanation.Size = new Size(924, 72);
            LabelExplanation.Text = Strings.EmailPolls_LabelExplanation_Text;
            //
            // CheckLeadersCanSend
            //
            CheckLeadersCanSend.AutoSize = false;
            CheckLeadersCanSend.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckLeadersCanSend.Location = new Point(16, 88);
            CheckLeadersCanSend.Name = "CheckLeadersCanSend";
            CheckLeadersCanSend.Size = new Size(924, 56);
            CheckLeadersCanSend.TabIndex = 1;
            CheckLeadersCanSend.Text = Strings.EmailPolls_CheckLeadersCanSend_Text;
            CheckLeadersCanSend.CheckedChanged += new EventHandler(CheckLeadersCanSend_CheckedChanged);
            //
            // ListPolls
            //
            ListPolls.BackColor = Color.White;
            ListPolls.BorderStyle = BorderStyle.FixedSingle;
            ListPolls.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ListPolls.ForeColor = RockTheme.Label;
            ListPolls.IntegralHeight = false;
            ListPolls.Location = new Point(16, 152);
            ListPolls.Name = "ListPolls";
            ListPolls.Size = new Size(924, 312);
            ListPolls.TabIndex = 0;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Controls.Add(ButtonResults);
            RockBottomBar.Controls.Add(ButtonOpen);
            RockBottomBar.Controls.Add(ButtonNew);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 568);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(980, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonHelp
            //
            ButtonHelp.BackColor = RockTheme.Header;
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(676, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.TabStop = false;
            ButtonHelp.Text = Strings.EmailPolls_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += new EventHandler(ButtonHelp_Click);
            //
            // ButtonNew
            //
            ButtonNew.BackColor = RockTheme.Header;
            ButtonNew.CenterText = true;
            ButtonNew.FlatStyle = FlatStyle.Flat;
            ButtonNew.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonNew.ForeColor = RockTheme.Header;
            ButtonNew.IsLight = true;
            ButtonNew.Location = new Point(16, 12);
            ButtonNew.Name = "ButtonNew";
            ButtonNew.Size = new Size(200, 48);
            ButtonNew.TabIndex = 1;
            ButtonNew.Text = Strings.EmailPolls_ButtonNew_Text;
            ButtonNew.UseVisualStyleBackColor = false;
            ButtonNew.Click += new EventHandler(ButtonNew_Click);
            //
            // ButtonOpen
            //
            ButtonOpen.BackColor = RockTheme.Header;
            ButtonOpen.CenterText = true;
            ButtonOpen.FlatStyle = FlatStyle.Flat;
            ButtonOpen.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonOpen.ForeColor = RockTheme.Header;
            ButtonOpen.IsLight = true;
            ButtonOpen.Location = new Point(232, 12);
            ButtonOpen.Name = "ButtonOpen";
            ButtonOpen.Size = new Size(160, 48);
            ButtonOpen.TabIndex = 2;
            ButtonOpen.Text = Strings.EmailPolls_ButtonOpen_Text;
            ButtonOpen.UseVisualStyleBackColor = false;
            ButtonOpen.Click += new EventHandler(ButtonOpen_Click);
            //
            // ButtonResults
            //
            ButtonResults.BackColor = RockTheme.Header;
            ButtonResults.CenterText = true;
            ButtonResults.FlatStyle = FlatStyle.Flat;
            ButtonResults.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonResults.ForeColor = RockTheme.Header;
            ButtonResults.IsLight = true;
            ButtonResults.Location = new Point(500, 12);
            ButtonResults.Name = "ButtonResults";
            ButtonResults.Size = new Size(160, 48);
            ButtonResults.TabIndex = 3;
            ButtonResults.Text = Strings.EmailPolls_ButtonResults_Text;
            ButtonResults.UseVisualStyleBackColor = false;
            ButtonResults.Click += new EventHandler(ButtonResults_Click);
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
            ButtonClose.Location = new Point(804, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.TabIndex = 4;
            ButtonClose.Text = Strings.EmailPolls_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += new EventHandler(ButtonClose_Click);
            //
            // FormEmailPolls
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(980, 640);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ListPolls;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormEmailPolls";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.EmailPolls_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardPolls.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// One list row. It carries the poll id and status that the Open and Results buttons read
        /// from the selected item.
        /// </summary>
        private sealed class PollRow
        {
            public PollRow(int id, string status, string label)
            {
                Id = id;
                Status = status;
                Label = label;
            }

            public int Id { get; }

            /// <summary>
            /// Compared with "Draft" using ordinal matching, so the case has to match exactly.
            /// </summary>
            public string Status { get; }

            public string Label { get; }

            /// <summary>
            /// The ListBox shows each item through ToString, so the label text is what appears in
            /// the list.
            /// </summary>
            public override string ToString()
            {
                return Label;
            }
        }
    }
}
