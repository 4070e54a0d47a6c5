using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Notifications to the church's notification groups and to chosen people, by e-mail (Brevo)
    /// and text (Twilio), following each person's subscriptions. Notification requests mailed to
    /// the forms mailbox go to the approval queue; an approved one is delivered from here.
    /// Voice calls are not placed from this window.
    /// </summary>
    public sealed class FormNotifications : Form
    {
        private const string AllGroups = "All";
        private static FormNotifications _instance;

        private readonly CheckedListBox CheckedListBoxGroups = new CheckedListBox();
        private readonly TextBox TextBoxMessage = new TextBox();
        private readonly CheckBox CheckBoxEmail = new CheckBox();
        private readonly CheckBox CheckBoxText = new CheckBox();
        private readonly Label LabelStatus = new Label();
        private readonly Label LabelPiperNote = new Label();
        private readonly Button ButtonSend = new Button();
        private readonly Button ButtonClose = new Button();
        private readonly Button ButtonEmailPolls = new Button();
        private readonly Button ButtonEmailResults = new Button();
        private readonly Button ButtonWriteNewsletter = new Button();
        private readonly Button ButtonShowGroups = new Button();
        private readonly Button ButtonWebsiteAlertStats = new Button();
        private readonly Button ButtonNotificationsHelp = new Button();
        private bool _sending;

        /// <summary>The one notifications window; a closed one is replaced.</summary>
        public static FormNotifications Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormNotifications();
                }
                return _instance;
            }
        }

        private FormNotifications()
        {
            Name = "FormNotifications";
            Text = Strings.Get("Notifications_Form_Text");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(870, 520);

            CheckedListBoxGroups.Name = "CheckedListBoxGroups";
            CheckedListBoxGroups.CheckOnClick = true;
            CheckedListBoxGroups.Location = new Point(20, 20);
            CheckedListBoxGroups.Size = new Size(240, 400);

            TextBoxMessage.Name = "TextBoxMessage";
            TextBoxMessage.Multiline = true;
            TextBoxMessage.ScrollBars = ScrollBars.Vertical;
            TextBoxMessage.Location = new Point(280, 20);
            TextBoxMessage.Size = new Size(420, 320);

            CheckBoxEmail.Name = "CheckBoxEmail";
            CheckBoxEmail.Text = Strings.Get("Notifications_CheckBoxEmail_Text");
            CheckBoxEmail.Checked = true;
            CheckBoxEmail.AutoSize = true;
            CheckBoxEmail.Location = new Point(280, 352);

            CheckBoxText.Name = "CheckBoxText";
            CheckBoxText.Text = Strings.Get("Notifications_CheckBoxText_Text");
            CheckBoxText.Checked = true;
            CheckBoxText.AutoSize = true;
            CheckBoxText.Location = new Point(420, 352);

            LabelPiperNote.Name = "LabelPiperNote";
            LabelPiperNote.Text = Strings.Get("Notifications_PiperNote");
            LabelPiperNote.Location = new Point(280, 384);
            LabelPiperNote.Size = new Size(420, 36);
            LabelPiperNote.Visible = false;

            LabelStatus.Name = "LabelStatus";
            LabelStatus.Location = new Point(20, 432);
            LabelStatus.Size = new Size(340, 60);

            ButtonSend.Name = "ButtonSend";
            ButtonSend.Text = Strings.Get("Notifications_ButtonSendNotificationsOut_Text");
            ButtonSend.Location = new Point(370, 460);
            ButtonSend.Size = new Size(200, 34);
            ButtonSend.Click += ButtonSend_Click;

            ButtonClose.Name = "ButtonClose";
            ButtonClose.Text = Strings.Get("Notifications_ButtonNotificationsClose_Text");
            ButtonClose.Location = new Point(580, 460);
            ButtonClose.Size = new Size(120, 34);
            ButtonClose.Click += (_, _) => Close();

            ButtonNotificationsHelp.Name = "ButtonNotificationsHelp";
            ButtonNotificationsHelp.Text = Strings.Get("Notifications_ButtonNotificationsHelp_Text");
            ButtonNotificationsHelp.AccessibleName = Strings.Get("Notifications_ButtonNotificationsHelp_AccessibleName");
            ButtonNotificationsHelp.Location = new Point(720, 460);
            ButtonNotificationsHelp.Size = new Size(130, 34);
            ButtonNotificationsHelp.Click += ButtonNotificationsHelp_Click;

            // The website alerts go to subscribers of these same groups, so their counts and
            // reminder switches open from here (for those with Notifications access).
            ButtonWebsiteAlertStats.Name = "ButtonWebsiteAlertStats";
            ButtonWebsiteAlertStats.Text = Strings.Get("WebsiteAlertStats_Form_Text");
            ButtonWebsiteAlertStats.Location = new Point(720, 196);
            ButtonWebsiteAlertStats.Size = new Size(130, 34);
            ButtonWebsiteAlertStats.Click += (_, _) => FormWebsiteAlertStats.ShowForCurrentUser(this);

            // Polls, results, the newsletter and the groups open from here.
            AddOpener(ButtonEmailPolls, "ButtonEmailPolls", "Notifications_ButtonEmailPolls_Text", 20, () => new Forms.FormEmailPolls());
            AddOpener(ButtonEmailResults, "ButtonEmailResults", "Notifications_ButtonEmailResults_Text", 64, () => new FormEmailResults());
            AddOpener(ButtonWriteNewsletter, "ButtonWriteNewsletter", "Notifications_ButtonWriteNewsletter_Text", 108, () => new FormNewsletter());
            AddOpener(ButtonShowGroups, "ButtonShowGroups", "Notifications_ButtonShowGroups_Text", 152, () => Forms.FormNotificationGroups.Instance);

            Controls.AddRange(new Control[] { CheckedListBoxGroups, TextBoxMessage, CheckBoxEmail, CheckBoxText, LabelPiperNote, LabelStatus, ButtonSend, ButtonClose,
                ButtonEmailPolls, ButtonEmailResults, ButtonWriteNewsletter, ButtonShowGroups, ButtonWebsiteAlertStats, ButtonNotificationsHelp });
            // The window is hidden, not closed, so the groups are read again each time it is shown.
            VisibleChanged += (_, _) => { if (Visible) ReloadGroupsForCapture(); };
            // Groups made or renamed in a window opened from here show when this one is back in front.
            Activated += (_, _) => ReloadGroupsForCapture();
        }

        private void AddOpener(Button button, string name, string textKey, int top, Func<Form> open)
        {
            button.Name = name;
            button.Text = Strings.Get(textKey);
            button.Location = new Point(720, top);
            button.Size = new Size(130, 34);
            button.Click += (_, _) =>
            {
                Form form = open();
                if (form.Visible) form.Activate(); else form.Show(this);
            };
        }

        /// <summary>Lists the notification groups again.</summary>
        public void ReloadGroupsForCapture()
        {
            var checkedNames = new HashSet<string>(CheckedListBoxGroups.CheckedItems.Cast<string>());
            CheckedListBoxGroups.Items.Clear();
            foreach (string name in NotificationsDatabase.Instance.ReturnAllGroups())
            {
                CheckedListBoxGroups.Items.Add(name, checkedNames.Contains(name));
            }
        }

        /// <summary>Shows or hides the note that the downloaded voices (Piper) are missing.</summary>
        public void ShowPiperNote(bool piperMissing)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowPiperNote(piperMissing)));
                return;
            }
            LabelPiperNote.Visible = piperMissing;
        }

        /// <summary>
        /// A notification request mailed to the forms mailbox: read, its PIN checked against the
        /// church's notification PIN, and put in the approval queue.
        /// </summary>
        public void ProcessIncomingNotificationRequestEmail(object sender, EmailListener.EmailReceivedEventArgs e)
        {
            try
            {
                MimeKit.MimeMessage message = e?.Message;
                if (message == null)
                {
                    return;
                }
                ParsedNotificationEmail parsed = NotificationEmailParser.Parse(message.TextBody ?? string.Empty);
                string pin = ChurchSecretStore.ReadActive(ChurchSecretStore.NotificationPin);
                bool pinOk = pin.Length > 0 && parsed.Pin.Length > 0
                    && CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(pin.Trim()), Encoding.UTF8.GetBytes(parsed.Pin.Trim()));
                WebsiteFormIntake.QueueNotification(message, parsed, pinOk);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A notification request e-mail could not be taken in.", ex);
            }
        }

        /// <summary>An approved request goes to its groups ("All" is every group), by each person's subscriptions.</summary>
        public Task DeliverApprovedNotificationAsync(string[] groups, string messageText)
        {
            return SendNotificationsAsync(false, groups, messageText, true, true, false);
        }

        /// <summary>
        /// Sends to the groups' subscribers: e-mail to those subscribed for e-mail and text to
        /// those subscribed for texts, each only when that channel is asked for.
        /// </summary>
        public async Task SendNotificationsAsync(bool call, string[] groups, string message, bool email, bool text, bool showResult)
        {
            var emailIds = new HashSet<int>();
            var textIds = new HashSet<int>();
            IEnumerable<string> names = groups == null || groups.Any(name => string.Equals(name, AllGroups, StringComparison.OrdinalIgnoreCase))
                ? NotificationsDatabase.Instance.ReturnAllGroups()
                : groups;
            foreach (NotificationsDatabase.NotificationGroup group in NotificationsDatabase.Instance.GetGroupsByName(names).Values)
            {
                if (email) emailIds.UnionWith(group.PersonIdsRegisteredForEmails ?? Array.Empty<int>());
                if (text) textIds.UnionWith(group.PersonIdsRegisteredForSmsNotifications ?? Array.Empty<int>());
            }
            if (call)
            {
                SimpleFileLogger.LogInfo("A notification asked for voice calls; calls are not placed from LorleVel here.");
            }
            string result = await DeliverAsync(emailIds, textIds, message, null).ConfigureAwait(true);
            Report(result, showResult);
        }

        /// <summary>Sends to chosen people by the channels asked for; <paramref name="links"/> adds a person's own line.</summary>
        public async Task SendToPeopleAsync(IEnumerable<int> personIds, string message, bool email, bool text, bool call,
            IReadOnlyDictionary<int, string> links, bool showResult)
        {
            var ids = new HashSet<int>(personIds ?? Array.Empty<int>());
            if (call)
            {
                SimpleFileLogger.LogInfo("A message asked for voice calls; calls are not placed from LorleVel here.");
            }
            string result = await DeliverAsync(email ? ids : new HashSet<int>(), text ? ids : new HashSet<int>(), message, links).ConfigureAwait(true);
            Report(result, showResult);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The shared window only hides when the user closes it, so it can be shown again.
            if (e.CloseReason == CloseReason.UserClosing && ReferenceEquals(this, _instance))
            {
                e.Cancel = true;
                Hide();
                return;
            }
            base.OnFormClosing(e);
        }

        private void ButtonNotificationsHelp_Click(object sender, EventArgs e)
        {
            // Speech is stopped before the help dialog opens over this one.
            FormVoiceSupport.Instance.StopSpeaking();
            using (HelpForms.FormNotificationsHelp help = new HelpForms.FormNotificationsHelp())
                OwnedDialog.Show(this, help);
        }

        private async void ButtonSend_Click(object sender, EventArgs e)
        {
            if (_sending)
            {
                return;
            }
            string[] groups = CheckedListBoxGroups.CheckedItems.Cast<string>().ToArray();
            if (groups.Length == 0 || TextBoxMessage.Text.Trim().Length == 0)
            {
                LabelStatus.Text = Strings.Get("Notifications_NeedGroupAndMessage");
                return;
            }
            _sending = true;
            ButtonSend.Enabled = false;
            try
            {
                await SendNotificationsAsync(false, groups, TextBoxMessage.Text.Trim(), CheckBoxEmail.Checked, CheckBoxText.Checked, true);
            }
            finally
            {
                _sending = false;
                if (!IsDisposed)
                {
                    ButtonSend.Enabled = true;
                }
            }
        }

        // One e-mail per person (so a person's own line stays theirs) and one text per person.
        private static async Task<string> DeliverAsync(ISet<int> emailIds, ISet<int> textIds, string message, IReadOnlyDictionary<int, string> links)
        {
            string body = (message ?? string.Empty).Trim();
            if (body.Length == 0)
            {
                return Strings.Get("Notifications_NothingSent");
            }
            Dictionary<int, NotificationsDatabase.PersonContact> contacts =
                NotificationsDatabase.Instance.GetPersonContacts(emailIds.Union(textIds));
            int mailed = 0;
            int texted = 0;
            int failed = 0;
            string problem = null;
            string subject = ChurchTenantService.Instance.ChurchNameOrDefault;
            foreach (int id in emailIds)
            {
                if (!contacts.TryGetValue(id, out NotificationsDatabase.PersonContact contact) || string.IsNullOrWhiteSpace(contact.Email))
                {
                    continue;
                }
                var sent = await BrevoEmail.Instance.SendAsync(subject, new List<string> { contact.Email.Trim() }, body + Extra(links, id)).ConfigureAwait(false);
                if (sent.Accepted) mailed++; else { failed++; problem ??= sent.Detail; }
            }
            foreach (int id in textIds)
            {
                if (!contacts.TryGetValue(id, out NotificationsDatabase.PersonContact contact) || string.IsNullOrWhiteSpace(contact.CellPhone))
                {
                    continue;
                }
                if (TwilioTextSend.Send(contact.CellPhone, body + Extra(links, id), id, "A notification text was not sent.").Sent) texted++; else failed++;
            }
            string result = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Notifications_Result"), mailed, texted, failed);
            // The first e-mail refusal says why (no Brevo key, no sender, offline), so a failed send is explained.
            return string.IsNullOrWhiteSpace(problem) ? result : result + Environment.NewLine + problem;
        }

        private static string Extra(IReadOnlyDictionary<int, string> links, int personId)
        {
            return links != null && links.TryGetValue(personId, out string line) ? line ?? string.Empty : string.Empty;
        }

        private void Report(string result, bool showResult)
        {
            SimpleFileLogger.LogInfo("Notification: " + result);
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => Report(result, showResult)));
                return;
            }
            LabelStatus.Text = result;
            if (showResult)
            {
                OwnedDialog.ShowMessage(this, result, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
