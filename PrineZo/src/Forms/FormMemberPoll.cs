/*
 * Shows one poll as a dialog built in code and records the member's vote. The constructor lays out
 * the question, one choice control per option, a status line and two buttons, and disables voting
 * when the poll has already closed. ButtonVote_Click turns the ticked choices into option keys and
 * lets EmailPollRules record them. It then saves the vote on this PC and, when a website address
 * and key are set, sends it there too. ShowUnread opens each unread poll for the signed-in person
 * in turn, and ShowSample opens one filled with sample text where voting does nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.Polls;

namespace PrineZo.Forms
{
    /// <summary>
    /// One poll as a member answers it inside the program: the question and its choices (tick
    /// boxes when more than one may be chosen). The vote is kept here and sent to the website's
    /// copy when the website is set up.
    /// </summary>
    public sealed class FormMemberPoll : Form
    {
        private readonly EmailPollDefinition _poll;
        private readonly int _personId;
        /// <summary>
        /// When true, Vote does nothing; ShowSample sets it.
        /// </summary>
        private readonly bool _sample;
        private readonly Label LabelQuestion = new Label();
        private readonly FlowLayoutPanel PanelChoices = new FlowLayoutPanel();
        private readonly Label LabelStatus = new Label();
        private readonly Button ButtonVote = new Button();
        private readonly Button ButtonClose = new Button();

        public FormMemberPoll(EmailPollDefinition poll, int personId, bool sample = false)
        {
            // A null poll is replaced by an empty definition, so the form still builds.
            _poll = poll ?? new EmailPollDefinition();
            _personId = personId;
            _sample = sample;

            Name = "FormMemberPoll";
            Text = Strings.EmailPoll_Form_Text;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(560, 400);

            LabelQuestion.Name = "LabelQuestion";
            LabelQuestion.Text = _poll.Question;
            LabelQuestion.Location = new Point(20, 16);
            LabelQuestion.Size = new Size(520, 56);
            LabelQuestion.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);

            PanelChoices.Name = "PanelChoices";
            PanelChoices.FlowDirection = FlowDirection.TopDown;
            PanelChoices.WrapContents = false;
            PanelChoices.AutoScroll = true;
            PanelChoices.Location = new Point(20, 80);
            PanelChoices.Size = new Size(520, 230);
            // Choices follow SortOrder. Tick boxes let several be chosen, while radio buttons in
            // the one panel allow only one. Each control's Tag holds its option key, which Chosen
            // reads back.
            foreach (EmailPollOption option in _poll.Options.OrderBy(option => option.SortOrder))
            {
                ButtonBase choice = _poll.AllowMultiple ? new CheckBox() : new RadioButton();
                choice.Text = option.Label;
                choice.Tag = option.Key;
                choice.AutoSize = true;
                PanelChoices.Controls.Add(choice);
            }

            LabelStatus.Name = "LabelStatus";
            LabelStatus.Location = new Point(20, 316);
            LabelStatus.Size = new Size(520, 28);

            ButtonVote.Name = "ButtonVote";
            ButtonVote.Text = Strings.EmailPoll_ButtonSend_Text;
            ButtonVote.Location = new Point(300, 350);
            ButtonVote.Size = new Size(120, 36);
            ButtonVote.Click += ButtonVote_Click;

            ButtonClose.Name = "ButtonClose";
            ButtonClose.Text = Strings.EmailPoll_ButtonClose_Text;
            ButtonClose.Location = new Point(430, 350);
            ButtonClose.Size = new Size(110, 36);
            ButtonClose.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { LabelQuestion, PanelChoices, LabelStatus, ButtonVote, ButtonClose });
            CancelButton = ButtonClose;

            // Checked once, when the form opens. A refusal from EmailPollRules at vote time shows
            // the same closed message.
            if (EmailPollRules.IsClosed(_poll.ClosesAtUtc, DateTime.UtcNow))
            {
                LabelStatus.Text = Strings.EmailPoll_Closed;
                ButtonVote.Enabled = false;
            }
        }

        private IReadOnlyList<string> Chosen()
        {
            // Returns the keys of the ticked choices in panel order; with nothing ticked the list
            // is empty.
            return PanelChoices.Controls.OfType<ButtonBase>()
                .Where(choice => choice is CheckBox box ? box.Checked : ((RadioButton)choice).Checked)
                .Select(choice => (string)choice.Tag)
                .ToList();
        }

        private async void ButtonVote_Click(object sender, EventArgs e)
        {
            // A sample form never records or sends a vote.
            if (_sample) return;
            IReadOnlyList<string> keys = Chosen();
            // A fresh, empty map: the rules write this person's vote into it, and only that entry
            // is read back.
            var votes = new Dictionary<int, EmailPollVote>();
            DateTime now = DateTime.UtcNow;
            // Several choices replace this person's whole selection. A single choice records the
            // first key, or an empty key when nothing was picked.
            EmailPollVoteOutcome outcome = _poll.AllowMultiple
                ? EmailPollRules.ReplaceSelection(_poll, votes, _personId, keys, now)
                : EmailPollRules.Record(_poll, votes, _personId, keys.FirstOrDefault() ?? string.Empty, now);
            // Any outcome other than Recorded shows the closed message and keeps the form open.
            if (outcome != EmailPollVoteOutcome.Recorded)
            {
                LabelStatus.Text = Strings.EmailPoll_Closed;
                return;
            }

            // The option key the rules stored for this person is what gets saved and sent; it is
            // blank when no entry was written.
            string joined = votes.TryGetValue(_personId, out EmailPollVote vote) ? vote.OptionKey : string.Empty;
            // Saved on this PC first; when that fails, nothing is sent to the website and the form
            // stays open.
            if (!EmailPollStore.SaveLocalVote(_poll.PollId, _personId, joined, now))
            {
                LabelStatus.Text = Strings.EmailPoll_NotSaved;
                return;
            }

            string siteBase = ChurchTenantService.Instance.AnnouncementsApiUrl;
            string apiKey = ChurchSecretStore.ReadActive("announcements-api-key");
            // Sent only when the site address yields a root and an API key is stored; otherwise
            // the local vote stands alone.
            if (EmailPollSync.SiteRoot(siteBase).Length > 0 && !string.IsNullOrWhiteSpace(apiKey))
            {
                try
                {
                    // ConfigureAwait(true) resumes on the UI thread, so the form can be touched
                    // afterwards. A failed send is logged and the dialog still closes as OK,
                    // keeping the local vote.
                    await EmailPollWebsite.CastAsync(siteBase, apiKey, _poll, _personId, joined).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("A poll vote was not sent to the website.", ex);
                }
            }

            // The form may have been closed while the send was awaited.
            if (IsDisposed) return;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Shows the signed-in person each poll sent to them in the app, newest first; their
        /// notices then count as read.
        /// </summary>
        public static void ShowUnread(Form owner)
        {
            // With no signed-in user, the person id is 0.
            int personId = Security.UserContext.Current?.PersonId ?? 0;
            List<int> pollIds = EmailPollStore.UnreadNoticePolls(personId);
            foreach (int pollId in pollIds)
            {
                EmailPollRecord record = EmailPollStore.Get(pollId);
                // A poll whose record is missing is skipped. The others open one after another,
                // and each is disposed when it closes.
                if (record == null) continue;
                using (var form = new FormMemberPoll(record.Definition, personId))
                    OwnedDialog.Show(owner, form);
            }
            // Notices are marked read only after every poll was shown, and only when there were
            // any.
            if (pollIds.Count > 0) EmailPollStore.MarkNoticesRead(personId);
        }

        public static void ShowSample(Form owner)
        {
            var poll = new EmailPollDefinition
            {
                PollId = 0,
                Question = Strings.EmailPoll_LabelQuestion_Text,
                Kind = EmailPollKind.YesNo,
                IncludeMaybe = true,
                Options = EmailPollRules.YesNoOptions(true, Strings.EmailPoll_Yes, Strings.EmailPoll_No, Strings.EmailPoll_Maybe)
            };
            // sample: true keeps the Vote button from recording anything.
            ScreenshotSampleWindow.Show(new FormMemberPoll(poll, 0, sample: true), owner);
        }
    }
}
