/*
 * Shows one email poll's results in a fixed dialog: the count and percent for each choice, who
 * answered with their choices, and who is still waiting. Loading starts when the form is first
 * shown; it reads the stored poll, drops it for a leader whose groups do not include the poll's
 * notification group, pulls votes from the website when an address and API key are set, then reads
 * the stored votes and fills the three lists. The reminder button mails the ballot again to
 * non-responders through SendReminderAsync, which is static and takes the record and votes as
 * arguments. Export writes the question, the count lines and the answered lines to a CSV file
 * exactly as they are shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Polls;

namespace PrineZo.Forms
{
    /// <summary>
    /// One poll's results: the count for each choice, who answered and who has not yet. The
    /// website's votes are pulled first when the church website is set up.
    /// </summary>
    public sealed class FormEmailPollResults : Form
    {
        private readonly int _pollId;
        private readonly IReadOnlyCollection<int> _leaderGroups;
        /// <summary>
        /// Stays null when pollId is 0 or less, when the store returns no poll, or when the leader
        /// check drops it; the reminder and export handlers return at once on null.
        /// </summary>
        private EmailPollRecord _record;
        /// <summary>
        /// Starts empty and is replaced by the stored votes once loading gets that far.
        /// </summary>
        private List<EmailPollVote> _votes = new List<EmailPollVote>();

        private readonly Label LabelQuestion = new Label();
        private readonly Label LabelCounts = new Label();
        private readonly ListBox ListCounts = new ListBox();
        private readonly Label LabelAnswered = new Label();
        private readonly ListBox ListAnswered = new ListBox();
        private readonly Label LabelWaiting = new Label();
        private readonly ListBox ListWaiting = new ListBox();
        private readonly Label LabelStatus = new Label();
        private readonly Button ButtonExport = new Button();
        private readonly Button ButtonReminder = new Button();
        private readonly Button ButtonHelp = new Button();
        private readonly Button ButtonClose = new Button();

        /// <param name="pollId">The poll to show; 0 shows an empty report.</param>
        /// <param name="leaderGroups">A leader's own groups; a poll for any other group is not shown. Null for staff.</param>
        public FormEmailPollResults(int pollId, IReadOnlyCollection<int> leaderGroups)
        {
            _pollId = pollId;
            _leaderGroups = leaderGroups;

            Name = "FormEmailPollResults";
            Text = Strings.Get("EmailPollResults_Form_Text");
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(820, 560);

            LabelQuestion.Name = "LabelQuestion";
            LabelQuestion.Location = new Point(20, 16);
            LabelQuestion.Size = new Size(780, 48);
            LabelQuestion.Font = new Font(Font.FontFamily, 12F, FontStyle.Bold);

            LabelCounts.Name = "LabelCounts";
            LabelCounts.Text = Strings.Get("EmailPollResults_LabelCounts_Text");
            LabelCounts.Location = new Point(20, 72);
            LabelCounts.Size = new Size(780, 24);
            ListCounts.Name = "ListCounts";
            ListCounts.Location = new Point(20, 98);
            ListCounts.Size = new Size(780, 130);

            LabelAnswered.Name = "LabelAnswered";
            LabelAnswered.Text = Strings.Get("EmailPollResults_LabelAnswered_Text");
            LabelAnswered.Location = new Point(20, 240);
            LabelAnswered.Size = new Size(380, 24);
            ListAnswered.Name = "ListAnswered";
            ListAnswered.Location = new Point(20, 266);
            ListAnswered.Size = new Size(380, 210);

            LabelWaiting.Name = "LabelWaiting";
            LabelWaiting.Text = Strings.Get("EmailPollResults_LabelWaiting_Text");
            LabelWaiting.Location = new Point(420, 240);
            LabelWaiting.Size = new Size(380, 24);
            ListWaiting.Name = "ListWaiting";
            ListWaiting.Location = new Point(420, 266);
            ListWaiting.Size = new Size(380, 210);

            LabelStatus.Name = "LabelStatus";
            LabelStatus.Location = new Point(20, 484);
            LabelStatus.Size = new Size(780, 24);

            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Text = Strings.Get("EmailPollResults_ButtonHelp_Text");
            ButtonHelp.Location = new Point(20, 514);
            ButtonHelp.Size = new Size(110, 34);
            ButtonHelp.Click += (_, _) => OwnedDialog.ShowMessage(this, Strings.Get("EmailPollResults_Help"), Text);

            ButtonExport.Name = "ButtonExport";
            ButtonExport.Text = Strings.Get("EmailPollResults_ButtonExport_Text");
            ButtonExport.Location = new Point(560, 514);
            ButtonExport.Size = new Size(120, 34);
            ButtonExport.Click += ButtonExport_Click;

            ButtonReminder.Name = "ButtonReminder";
            ButtonReminder.Text = Strings.Get("EmailPollResults_ButtonReminder_Text");
            ButtonReminder.Location = new Point(430, 514);
            ButtonReminder.Size = new Size(120, 34);
            ButtonReminder.Click += ButtonReminder_Click;

            ButtonClose.Name = "ButtonClose";
            ButtonClose.Text = Strings.Get("EmailPollResults_ButtonClose_Text");
            ButtonClose.Location = new Point(690, 514);
            ButtonClose.Size = new Size(110, 34);
            ButtonClose.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { LabelQuestion, LabelCounts, ListCounts, LabelAnswered, ListAnswered, LabelWaiting, ListWaiting, LabelStatus, ButtonHelp, ButtonReminder, ButtonExport, ButtonClose });
            CancelButton = ButtonClose;

            // ConfigureAwait(true) resumes on the UI thread, which the label and list updates
            // after each await need.
            Shown += async (_, _) => await LoadResultsAsync().ConfigureAwait(true);
        }

        private async Task LoadResultsAsync()
        {
            // A pollId of 0 or less never reaches the store.
            _record = _pollId > 0 ? EmailPollStore.Get(_pollId) : null;
            // A leader sees only the polls of his own groups.
            if (_record != null && _leaderGroups != null
                && (_record.AudienceKind != EmailPollAudienceKind.NotificationGroup || !_leaderGroups.Contains(_record.AudienceId)))
            {
                // Any audience that is not a notification group is hidden from a leader whatever
                // its id; with leader groups {4, 7} a poll sent to group 9 is dropped and the
                // empty report shown.
                _record = null;
            }

            // The empty report disables reminder and export, since both need a record.
            if (_record == null)
            {
                LabelQuestion.Text = Strings.Get("EmailPollResults_EmptyQuestion");
                ButtonExport.Enabled = false;
                ButtonReminder.Enabled = false;
                return;
            }

            LabelQuestion.Text = _record.Definition.Question;

            // The website holds the votes cast through its links; they replace the stored copy.
            string siteBase = ChurchTenantService.Instance.AnnouncementsApiUrl;
            string apiKey = ChurchSecretStore.ReadActive("announcements-api-key");
            // The pull is tried only when SiteRoot finds a non-empty root in the configured
            // address and an API key is stored; otherwise the stored votes are shown unchanged and
            // the status stays blank.
            if (EmailPollSync.SiteRoot(siteBase).Length > 0 && !string.IsNullOrWhiteSpace(apiKey))
            {
                List<EmailPollVote> pulled = null;
                try
                {
                    pulled = await EmailPollWebsite.PullVotesAsync(siteBase, apiKey, _pollId).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    // A failed pull is logged and leaves pulled null, so the stored votes are
                    // kept.
                    SimpleFileLogger.LogError("Poll votes were not pulled from the website.", ex);
                }
                // The form may have been closed during the await; then nothing more is touched.
                if (IsDisposed) return;
                // Only a completed pull replaces the stored votes, and an empty list from the
                // website replaces them too.
                if (pulled != null) EmailPollStore.ReplaceVotes(_pollId, pulled);
                LabelStatus.Text = Strings.Get(pulled != null ? "EmailPollResults_WebsiteOk" : "EmailPollResults_WebsiteMiss");
            }

            // Read back from the store after any replacement, so the lists show the website's copy
            // when it was pulled.
            _votes = EmailPollStore.Votes(_pollId);
            ShowResults();
        }

        private void ShowResults()
        {
            // Counts distinct people, not vote rows: three people with four rows give a base of 3
            // for every percent.
            int answered = _votes.Select(vote => vote.PersonId).Distinct().Count();
            ListCounts.Items.Clear();
            foreach ((string label, int count) in EmailPollRules.Counts(_record.Definition, _votes))
            {
                ListCounts.Items.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("EmailPollResults_CountLine"),
                    label, count, EmailPollRules.Percent(count, answered)));
            }

            // GroupBy keeps the first name for a person id listed twice, so ToDictionary cannot
            // meet a duplicate key.
            Dictionary<int, string> names = _record.Recipients.GroupBy(person => person.PersonId).ToDictionary(group => group.Key, group => group.First().Name);
            // Voters missing from the recipient list are looked up in the store in one call for
            // all of them.
            List<int> unknown = _votes.Select(vote => vote.PersonId).Where(id => !names.ContainsKey(id)).Distinct().ToList();
            if (unknown.Count > 0)
            {
                foreach (EmailPollPerson person in EmailPollStore.People(unknown)) names[person.PersonId] = person.Name;
            }

            ListAnswered.Items.Clear();
            // One line per vote row, so a person with several rows appears more than once.
            foreach (EmailPollVote vote in _votes)
            {
                // A voter with no known name is shown by id number.
                string name = names.TryGetValue(vote.PersonId, out string known) ? known : vote.PersonId.ToString(CultureInfo.CurrentCulture);
                ListAnswered.Items.Add(name + " - " + OptionLabels(vote.OptionKey));
            }

            ListWaiting.Items.Clear();
            // Filled from NonResponders, not from names missing in the answered list.
            foreach (EmailPollPerson person in EmailPollRules.NonResponders(_record.Recipients, _votes))
            {
                ListWaiting.Items.Add(person.Name);
            }
        }

        private string OptionLabels(string storedKeys)
        {
            // A key with no matching option is shown as the raw key; the labels are joined with
            // commas.
            IEnumerable<string> labels = EmailPollRules.SplitKeys(storedKeys)
                .Select(key => _record.Definition.Options.FirstOrDefault(option => option.Key == key)?.Label ?? key);
            return string.Join(", ", labels);
        }

        /// <summary>Mails the poll again to the people under Waiting, after asking.</summary>
        private async void ButtonReminder_Click(object sender, EventArgs e)
        {
            if (_record == null) return;
            // The confirmation uses the number now in the Waiting list; the send works out
            // non-responders again from the record and votes.
            int waiting = ListWaiting.Items.Count;
            if (waiting == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("EmailPollResults_NoReminder"), Text);
                return;
            }
            if (OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("EmailPollResults_ConfirmReminder"), waiting),
                    Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            // The button stays disabled during the send so it cannot be started twice, and is
            // enabled again only if the form is still open.
            ButtonReminder.Enabled = false;
            (int sent, int failed) = await SendReminderAsync(_record, _votes).ConfigureAwait(true);
            if (IsDisposed) return;
            ButtonReminder.Enabled = true;
            OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("EmailPollResults_ReminderSent"), sent, failed), Text);
        }

        /// <summary>
        /// Mails the poll's ballot again, one mail per person, to those who have not answered. The
        /// poll counts as reminded once a mail was accepted.
        /// </summary>
        internal static async Task<(int Sent, int Failed)> SendReminderAsync(EmailPollRecord record, IReadOnlyList<EmailPollVote> votes)
        {
            string siteBase = ChurchTenantService.Instance.AnnouncementsApiUrl;
            string apiKey = ChurchSecretStore.ReadActive("announcements-api-key");
            string subject = EmailPollMail.Subject(ChurchTenantService.Instance.DisplayName, record.Definition.Question);
            // One batch per reminder run, tagged with the poll id written in invariant culture.
            EmailSendBatch batch = EmailCampaignTracking.Begin(new EmailSendRequest
            {
                Kind = EmailSendKind.Poll,
                Subject = subject,
                ExternalRef = record.Definition.PollId.ToString(CultureInfo.InvariantCulture)
            });
            int sent = 0;
            int failed = 0;
            foreach (EmailPollPerson person in EmailPollRules.NonResponders(record.Recipients, votes))
            {
                // Built per person because the links carry that person's id.
                string html = EmailPollMail.Html(record.Definition.Question, EmailPollMail.Links(siteBase, apiKey, record.Definition, person.PersonId));
                // An empty body yields no message, which counts as a failure; a person id of 0 or
                // less is sent as null.
                EmailPreparedMessage message = html.Length == 0 ? null : batch.Prepare(new EmailRecipientRef
                {
                    PersonId = person.PersonId > 0 ? person.PersonId : null,
                    Email = person.Email,
                    DisplayName = person.Name
                }, html, true);
                // Failure when there is no message, when the batch marks it Skip, or when the send
                // is not Accepted; skipped messages are never sent.
                if (message == null || message.Skip || !(await EmailCampaignMail.SendAsync(batch, message, subject).ConfigureAwait(true)).Accepted) failed++;
                else sent++;
            }
            // The poll is marked reminded only when at least one mail was accepted.
            if (sent > 0) EmailPollStore.MarkReminderSent(record.Definition.PollId);
            return (sent, failed);
        }

        private void ButtonExport_Click(object sender, EventArgs e)
        {
            // Without a record there is nothing to export.
            if (_record == null) return;
            using SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = Strings.Get("EmailPollResults_CsvFilter"),
                FileName = "poll-" + _pollId.ToString(CultureInfo.InvariantCulture) + ".csv"
            };
            // Cancelling the dialog writes nothing.
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;

            try
            {
                // The question comes first, then the count lines, a blank line and the answered
                // lines, each as a single cell with the on-screen text.
                var csv = new StringBuilder();
                csv.AppendLine(Cell(_record.Definition.Question));
                foreach (string line in ListCounts.Items.Cast<object>().Select(item => item.ToString())) csv.AppendLine(Cell(line));
                csv.AppendLine();
                foreach (string line in ListAnswered.Items.Cast<object>().Select(item => item.ToString())) csv.AppendLine(Cell(line));
                // Encoding.UTF8 makes File.WriteAllText start the file with a byte order mark.
                File.WriteAllText(dialog.FileName, csv.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // Any failure while building or writing is logged and reported to the user, not
                // rethrown.
                SimpleFileLogger.LogError("Poll results could not be exported.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("EmailPollResults_ExportFailed"), Text);
            }
        }

        private static string Cell(string value)
        {
            string text = value ?? string.Empty;
            // Quotes a value only when it holds a comma, quote, CR or LF, doubling inner quotes:
            // He said "hi", 3 becomes "He said ""hi"", 3"; null becomes an empty cell.
            return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
