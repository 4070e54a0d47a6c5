/*
 * Runs one shared window for writing a message and sending it to the people in chosen notification
 * groups, optionally with a website alert. ButtonSend_Click checks the input, queues the website
 * alert with ChurchAlertStore, then calls SendNotificationsAsync. That method turns group names
 * into per-channel sets of person ids. DeliverAsync looks up contacts and sends one Brevo e-mail
 * and one Twilio text per person, and Report logs the returned summary and shows it. Other code
 * reuses the same delivery path through SendToPeopleAsync and DeliverApprovedNotificationAsync.
 * PlaceControls lays out the cards with NotificationsScreenLayout on every resize, and the group
 * list is reread whenever the window is shown or regains focus, keeping ticks by name.
 */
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
        /// <summary>
        /// Matched case-insensitively in SendNotificationsAsync: one such entry anywhere means
        /// every group, e.g. {"Youth", "all"} sends to all groups.
        /// </summary>
        private const string AllGroups = "All";
        /// <summary>
        /// Backing field for Instance; a disposed window is replaced on the next access.
        /// </summary>
        private static FormNotifications _instance;

        private readonly CheckedListBox CheckedListBoxGroups = new CheckedListBox();
        private readonly TextBox TextBoxMessage = new TextBox();
        private readonly CheckBox CheckBoxEmail = new CheckBox();
        private readonly CheckBox CheckBoxText = new CheckBox();
        private readonly CheckBox CheckBoxVoice = new CheckBox();
        /// <summary>
        /// Ticking All sets the three channel boxes through CheckMessageTypes; ticking the channels
        /// one by one does not change All.
        /// </summary>
        private readonly CheckBox CheckBoxAll = new CheckBox();
        private readonly CheckBox CheckBoxEveryone = new CheckBox();
        private readonly Label LabelStatus = new Label();
        private readonly Label LabelPiperNote = new Label();
        private readonly Label LabelMessage = new Label();
        private readonly Label LabelCharacters = new Label();
        private readonly Button ButtonSend = new Button();
        private readonly Button ButtonClose = new Button();
        private readonly Button ButtonEmailPolls = new Button();
        private readonly Button ButtonEmailResults = new Button();
        private readonly Button ButtonWriteNewsletter = new Button();
        private readonly Button ButtonShowGroups = new Button();
        private readonly Button ButtonConfigureRecipients = new Button();
        private readonly Button ButtonClearMessage = new Button();
        private readonly Button ButtonLoadMessage = new Button();
        private readonly Button ButtonSpeakMessage = new Button();
        private readonly Button ButtonRecordMessage = new Button();
        private readonly Button ButtonGroupSelectionAllOff = new Button();
        private readonly Button ButtonMessageTypeAllOff = new Button();
        private readonly Button ButtonWebsiteAlertStats = new Button();
        private readonly Button ButtonNotificationsHelp = new Button();
        private readonly Label LabelWebsiteTitle = new Label();
        private readonly TextBox TextBoxWebsiteTitle = new TextBox();
        private readonly Label LabelWebsiteLink = new Label();
        private readonly TextBox TextBoxWebsiteLink = new TextBox();
        private readonly CheckBox CheckBoxSendLater = new CheckBox();
        private readonly Label LabelSendLater = new Label();
        private readonly DateTimePicker PickerSendAt = new DateTimePicker();
        private readonly CheckBox CheckBoxUrgent = new CheckBox();
        private readonly Label LabelUrgent = new Label();
        private readonly CheckBox CheckBoxAllNews = new CheckBox();
        private readonly Label LabelAllNews = new Label();
        private readonly UI.RockCardPanel CardMessage = new UI.RockCardPanel();
        private readonly UI.RockCardPanel CardGroups = new UI.RockCardPanel();
        private readonly UI.RockCardPanel CardTypes = new UI.RockCardPanel();
        private readonly UI.RockCardPanel CardWebsite = new UI.RockCardPanel();
        /// <summary>
        /// The order here is the pill order. BottomBar measures the buttons in this order and
        /// PlaceControls assigns bar.Bounds[i] to _bottomBar[i], so the two must stay aligned.
        /// </summary>
        private readonly Button[] _bottomBar;
        /// <summary>
        /// Set while a send is awaited, so a second click on Send returns at once instead of
        /// sending twice.
        /// </summary>
        private bool _sending;

        /// <summary>The one notifications window; a closed one is replaced.</summary>
        public static FormNotifications Instance
        {
            get
            {
                // OnFormClosing normally hides the window, so a new one is built only after the
                // old one was actually disposed.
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
            BackColor = UI.RockTheme.Page;

            // Message card: the caption, the message and its character count.
            CardMessage.Name = "CardMessage";
            CardMessage.CompactTitle = true;
            LabelMessage.Name = "LabelMessage";
            LabelMessage.Text = Strings.Get("Notifications_LabelNotifications_Text");
            TextBoxMessage.Name = "TextBoxMessage";
            TextBoxMessage.Multiline = true;
            TextBoxMessage.ScrollBars = ScrollBars.Vertical;
            // The count label is refreshed on every edit, including text loaded from a file or
            // cleared by a button.
            TextBoxMessage.TextChanged += (_, _) => ShowCharacterCount();
            LabelCharacters.Name = "LabelCharacters";
            CardMessage.Controls.AddRange(new Control[] { LabelMessage, TextBoxMessage, LabelCharacters });

            // Group Selection card: the groups, Everyone and All Off.
            CardGroups.Name = "CardGroups";
            CardGroups.CompactTitle = true;
            CardGroups.Title = Strings.Get("Notifications_ButtonGroups_Title");
            CheckedListBoxGroups.Name = "CheckedListBoxGroups";
            // A single click toggles a group rather than needing a select-then-check pair.
            CheckedListBoxGroups.CheckOnClick = true;
            CheckBoxEveryone.Name = "CheckBoxEveryone";
            CheckBoxEveryone.Text = Strings.Get("Notifications_SG71CheckBoxEveryone_Text");
            // Uses Click, not CheckedChanged, because setting Checked in code inside
            // CheckAllGroups does not raise Click, so there is no loop back into this handler.
            CheckBoxEveryone.Click += (_, _) => CheckAllGroups(CheckBoxEveryone.Checked);
            ButtonGroupSelectionAllOff.Name = "ButtonGroupSelectionAllOff";
            ButtonGroupSelectionAllOff.Text = Strings.Get("Notifications_ButtonGroupSelectionAllOff_Text");
            ButtonGroupSelectionAllOff.Click += (_, _) => CheckAllGroups(false);
            CardGroups.Controls.AddRange(new Control[] { CheckedListBoxGroups, CheckBoxEveryone, ButtonGroupSelectionAllOff });

            // Message Type card: All, Voice, Email and SMS, and All Off.
            CardTypes.Name = "CardTypes";
            CardTypes.CompactTitle = true;
            CardTypes.Title = Strings.Get("Notifications_GroupBoxControls_Title");
            CheckBoxAll.Name = "CheckBoxAll";
            CheckBoxAll.Text = Strings.Get("EmailResults_Kind_All");
            // Like Everyone, uses Click so CheckMessageTypes can set CheckBoxAll.Checked without
            // firing itself again.
            CheckBoxAll.Click += (_, _) => CheckMessageTypes(CheckBoxAll.Checked);
            CheckBoxVoice.Name = "CheckBoxVoice";
            CheckBoxVoice.Text = Strings.Get("GroupSubscriptions_ColumnVoice");
            CheckBoxEmail.Name = "CheckBoxEmail";
            CheckBoxEmail.Text = Strings.Get("Notifications_CheckBoxEmail_Text");
            // E-mail and text start ticked and voice does not, so a plain send goes out on the two
            // channels that are actually delivered.
            CheckBoxEmail.Checked = true;
            CheckBoxText.Name = "CheckBoxText";
            CheckBoxText.Text = Strings.Get("Notifications_CheckBoxText_Text");
            CheckBoxText.Checked = true;
            LabelPiperNote.Name = "LabelPiperNote";
            LabelPiperNote.Text = Strings.Get("Notifications_PiperNote");
            // Stays hidden until ShowPiperNote(true) is called.
            LabelPiperNote.Visible = false;
            ButtonMessageTypeAllOff.Name = "ButtonMessageTypeAllOff";
            ButtonMessageTypeAllOff.Text = Strings.Get("Notifications_ButtonMessageTypeAllOff_Text");
            ButtonMessageTypeAllOff.Click += (_, _) => CheckMessageTypes(false);
            CardTypes.Controls.AddRange(new Control[] { CheckBoxAll, CheckBoxVoice, CheckBoxEmail, CheckBoxText, LabelPiperNote, ButtonMessageTypeAllOff });

            // Website card: an alert for the church website's subscribers, sent with the message.
            CardWebsite.Name = "CardWebsite";
            CardWebsite.CompactTitle = true;
            CardWebsite.Title = Strings.Get("Notifications_groupBox2_Title");
            LabelWebsiteTitle.Name = "LabelWebsiteTitle";
            LabelWebsiteTitle.Text = Strings.Get("Notifications_label10_Text");
            TextBoxWebsiteTitle.Name = "TextBoxWebsiteTitle";
            LabelWebsiteLink.Name = "LabelWebsiteLink";
            LabelWebsiteLink.Text = Strings.Get("Notifications_label11_Text");
            TextBoxWebsiteLink.Name = "TextBoxWebsiteLink";
            CheckBoxSendLater.Name = "CheckBoxSendLater";
            // The picker is only usable while Send later is ticked, and ButtonSend_Click reads its
            // value only in that case.
            CheckBoxSendLater.CheckedChanged += (_, _) => PickerSendAt.Enabled = CheckBoxSendLater.Checked;
            LabelSendLater.Name = "LabelSendLater";
            LabelSendLater.Text = Strings.Get("Notifications_label12_Text");
            PickerSendAt.Name = "PickerSendAt";
            PickerSendAt.Format = DateTimePickerFormat.Custom;
            // Shows both date and time in the user's culture, e.g. M/d/yyyy h:mm tt under en-US.
            PickerSendAt.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            PickerSendAt.Enabled = false;
            CheckBoxUrgent.Name = "CheckBoxUrgent";
            LabelUrgent.Name = "LabelUrgent";
            LabelUrgent.Text = Strings.Get("Notifications_label13_Text");
            CheckBoxAllNews.Name = "CheckBoxAllNews";
            LabelAllNews.Name = "LabelAllNews";
            LabelAllNews.Text = Strings.Get("WebsiteAlertStats_AllChurchNews");
            // The website alerts go to subscribers of these same groups, so their counts and
            // reminder switches open from here (for those with Notifications access).
            ButtonWebsiteAlertStats.Name = "ButtonWebsiteAlertStats";
            ButtonWebsiteAlertStats.Text = Strings.Get("WebsiteAlertStats_Form_Text");
            // This window is passed as the owner of the stats window.
            ButtonWebsiteAlertStats.Click += (_, _) => FormWebsiteAlertStats.ShowForCurrentUser(this);
            CardWebsite.Controls.AddRange(new Control[] { LabelWebsiteTitle, TextBoxWebsiteTitle, LabelWebsiteLink, TextBoxWebsiteLink, CheckBoxSendLater, LabelSendLater,
                PickerSendAt, CheckBoxUrgent, LabelUrgent, CheckBoxAllNews, LabelAllNews, ButtonWebsiteAlertStats });

            LabelStatus.Name = "LabelStatus";

            ButtonSend.Name = "ButtonSend";
            ButtonSend.Text = Strings.Get("Notifications_ButtonSendNotificationsOut_Text");
            ButtonSend.Click += ButtonSend_Click;

            ButtonClose.Name = "ButtonClose";
            ButtonClose.Text = Strings.Get("Notifications_ButtonNotificationsClose_Text");
            // Close goes through OnFormClosing, which for the shared instance hides the window
            // instead of disposing it.
            ButtonClose.Click += (_, _) => Close();

            ButtonNotificationsHelp.Name = "ButtonNotificationsHelp";
            ButtonNotificationsHelp.Text = Strings.Get("Notifications_ButtonNotificationsHelp_Text");
            ButtonNotificationsHelp.AccessibleName = Strings.Get("Notifications_ButtonNotificationsHelp_AccessibleName");
            ButtonNotificationsHelp.Click += ButtonNotificationsHelp_Click;

            // The message's own commands.
            AddCommand(ButtonRecordMessage, "ButtonRecordMessage", "Notifications_ButtonRecordMessage_Text", ButtonRecordMessage_Click);
            AddCommand(ButtonLoadMessage, "ButtonLoadMessage", "Notifications_ButtonLoadMessage_Text", ButtonLoadMessage_Click);
            AddCommand(ButtonSpeakMessage, "ButtonSpeakMessage", "Notifications_ButtonSpeakMessage_Text",
                (_, _) => FormVoiceSupport.Instance.Say(TextBoxMessage.Text, true, true));
            AddCommand(ButtonClearMessage, "ButtonClearMessage", "Notifications_ButtonClearMessage_Text", (_, _) => TextBoxMessage.Clear());

            // Subscriptions, groups, polls, results and the newsletter open from here.
            AddOpener(ButtonConfigureRecipients, "ButtonConfigureRecipients", "Notifications_ButtonConfigureReceipients_Text", () => Forms.FormGroupSubscriptions.Instance);
            AddOpener(ButtonShowGroups, "ButtonShowGroups", "Notifications_ButtonShowGroups_Text", () => Forms.FormNotificationGroups.Instance);
            AddOpener(ButtonEmailPolls, "ButtonEmailPolls", "Notifications_ButtonEmailPolls_Text", () => new Forms.FormEmailPolls());
            AddOpener(ButtonEmailResults, "ButtonEmailResults", "Notifications_ButtonEmailResults_Text", () => new FormEmailResults());
            AddOpener(ButtonWriteNewsletter, "ButtonWriteNewsletter", "Notifications_ButtonWriteNewsletter_Text", () => new FormNewsletter());

            _bottomBar = new[] { ButtonRecordMessage, ButtonLoadMessage, ButtonSpeakMessage, ButtonClearMessage, ButtonConfigureRecipients, ButtonShowGroups,
                ButtonEmailPolls, ButtonEmailResults, ButtonWriteNewsletter, ButtonNotificationsHelp, ButtonClose };
            // The cards, status label and Send are added here; the bottom pills are added next
            // from _bottomBar so their order matches the layout plan.
            Controls.AddRange(new Control[] { CardMessage, CardGroups, CardTypes, CardWebsite, LabelStatus, ButtonSend });
            Controls.AddRange(_bottomBar);
            foreach (CheckBox box in new[] { CheckBoxEveryone, CheckBoxAll, CheckBoxVoice, CheckBoxEmail, CheckBoxText, CheckBoxSendLater, CheckBoxUrgent, CheckBoxAllNews })
                box.BackColor = UI.RockTheme.Card;

            // The window opens at the layout's design size, the pill rows under the cards.
            ClientSize = new Size(UI.NotificationsScreenLayout.DesignWidth + 16,
                UI.NotificationsScreenLayout.DesignHeight + BottomBar(UI.NotificationsScreenLayout.DesignWidth + 16).Height);
            // Size includes the frame, so the window cannot be shrunk below the size it opens at.
            MinimumSize = Size;
            // Every resize reruns the whole layout: the bar is planned first, then the cards in
            // the space above it.
            Resize += (_, _) => PlaceControls();
            PlaceControls();
            ShowCharacterCount();

            // The window is hidden, not closed, so the groups are read again each time it is shown.
            VisibleChanged += (_, _) => { if (Visible) ReloadGroupsForCapture(); };
            // Groups made or renamed in a window opened from here show when this one is back in front,
            // and when that window closes, as Mono may not raise Activated then.
            Activated += (_, _) => ReloadGroupsForCapture();
        }

        /// <summary>
        /// Gives a button its name, its localized text from the key, and its click handler.
        /// </summary>
        private void AddCommand(Button button, string name, string textKey, EventHandler click)
        {
            button.Name = name;
            button.Text = Strings.Get(textKey);
            button.Click += click;
        }

        private void AddOpener(Button button, string name, string textKey, Func<Form> open)
        {
            // Calls the factory on each click. A form that is already visible is brought forward;
            // otherwise it is shown owned by this window.
            AddCommand(button, name, textKey, (_, _) =>
            {
                Form form = open();
                if (form.Visible) { form.Activate(); return; }
                // When the opened form closes, the group list is reread, unless this window has
                // already been disposed.
                form.FormClosed += (_, _) => { if (!IsDisposed) ReloadGroupsForCapture(); };
                form.Show(this);
            });
        }

        private UI.NotificationsScreenLayout.BottomBar BottomBar(int width)
        {
            // Each pill is its text width plus 32 pixels, e.g. text 90 pixels wide gives a
            // 122-pixel pill. Help and Close are flagged so the planner can treat them apart.
            var pills = _bottomBar.Select(button => new UI.NotificationsScreenLayout.BottomPill(
                TextRenderer.MeasureText(button.Text, button.Font).Width + 32, button == ButtonNotificationsHelp, button == ButtonClose)).ToList();
            return UI.NotificationsScreenLayout.PlanBottomBar(width, pills);
        }

        /// <summary>Places the cards, their fields and the bottom pills for the window's size.</summary>
        private void PlaceControls()
        {
            // m is the card margin. top is the y where the group list and the type boxes start,
            // below the room kept for the message label.
            const int m = UI.NotificationsScreenLayout.Margin;
            const int top = UI.NotificationsScreenLayout.MessageLabelMinHeight + m;
            const int row = 36;
            UI.NotificationsScreenLayout.BottomBar bar = BottomBar(ClientSize.Width);
            // The bar is anchored to the window's bottom edge; its planned rectangles start at
            // zero and are shifted down by barTop.
            int barTop = ClientSize.Height - bar.Height;
            for (int i = 0; i < _bottomBar.Length; i++)
            {
                Rectangle pill = bar.Bounds[i];
                pill.Offset(0, barTop);
                _bottomBar[i].Bounds = pill;
            }

            // Cards are planned only in the height above the bar.
            UI.NotificationsScreenLayout.Cards cards = UI.NotificationsScreenLayout.Plan(ClientSize.Width, barTop);
            ButtonSend.Bounds = cards.Send;
            CardMessage.Bounds = cards.Message;
            CardGroups.Bounds = cards.Groups;
            CardTypes.Bounds = cards.Types;
            CardWebsite.Bounds = cards.Website;
            // When cards.DesignPlaces is true, the status label fills the gap left of Send, from
            // Send's top down to a margin above the message card. Otherwise it takes one 36-pixel
            // row just above the bar, as wide as the message card.
            LabelStatus.Bounds = cards.DesignPlaces
                ? new Rectangle(cards.Message.Left, cards.Send.Top, cards.Send.Left - cards.Message.Left - m, cards.Message.Top - cards.Send.Top - m)
                : new Rectangle(cards.Message.Left, barTop - row, cards.Message.Width, row);

            int width = CardMessage.Width - m * 2;
            LabelMessage.SetBounds(m, m, width, UI.NotificationsScreenLayout.MessageLabelMinHeight);
            // The count label's height is measured so it can wrap on a narrow card; the text box
            // then takes what is left between the caption and the count.
            int countHeight = CharacterLabelHeight(width);
            LabelCharacters.SetBounds(m, CardMessage.Height - m - countHeight, width, countHeight);
            // Math.Max keeps the message box at least one 36-pixel row tall even on a very short
            // card.
            TextBoxMessage.SetBounds(m, LabelMessage.Bottom + 4, width, Math.Max(row, LabelCharacters.Top - LabelMessage.Bottom - 8));

            width = CardGroups.Width - m * 2;
            // Laid out from the bottom up: All Off at the card's foot, Everyone above it, and the
            // list fills the rest down from top.
            ButtonGroupSelectionAllOff.SetBounds(m, CardGroups.Height - m - row, width, row);
            CheckBoxEveryone.SetBounds(m, ButtonGroupSelectionAllOff.Top - 4 - row, width, row);
            CheckedListBoxGroups.SetBounds(m, top, width, Math.Max(row, CheckBoxEveryone.Top - 4 - top));

            width = CardTypes.Width - m * 2;
            int y = top;
            // Stacks the four boxes 40 pixels apart (36 high plus 4), so they start at top, top +
            // 40, top + 80 and top + 120.
            foreach (CheckBox box in new[] { CheckBoxAll, CheckBoxVoice, CheckBoxEmail, CheckBoxText })
            {
                box.SetBounds(m, y, width, row);
                y += row + 4;
            }
            ButtonMessageTypeAllOff.Bounds = UI.NotificationsScreenLayout.MessageTypeAllOff(CardTypes.Width, CardTypes.Height, row);
            // The Piper note fills the space between the last box and All Off; Math.Max gives it
            // zero height rather than a negative one when there is no room.
            LabelPiperNote.SetBounds(m, y, width, Math.Max(0, ButtonMessageTypeAllOff.Top - y - 4));

            UI.NotificationsScreenLayout.WebsiteRows rows = UI.NotificationsScreenLayout.PlaceWebsite(CardWebsite.Width, CardWebsite.Height);
            LabelWebsiteTitle.Bounds = rows.TitleLabel;
            TextBoxWebsiteTitle.Bounds = rows.TitleBox;
            LabelWebsiteLink.Bounds = rows.LinkLabel;
            TextBoxWebsiteLink.Bounds = rows.LinkBox;
            CheckBoxSendLater.Bounds = rows.SendLater;
            LabelSendLater.Bounds = rows.SendLaterLabel;
            PickerSendAt.Bounds = rows.Schedule;
            CheckBoxUrgent.Bounds = rows.Urgent;
            LabelUrgent.Bounds = rows.UrgentLabel;
            CheckBoxAllNews.Bounds = rows.AllNews;
            LabelAllNews.Bounds = rows.AllNewsLabel;
            ButtonWebsiteAlertStats.Bounds = rows.Stats;
        }

        private int CharacterLabelHeight(int width)
        {
            Size line = TextRenderer.MeasureText(LabelCharacters.Text, LabelCharacters.Font);
            // Measures with word wrap at the card width, using at least 1 pixel so a collapsed
            // card still measures.
            Size wrapped = TextRenderer.MeasureText(LabelCharacters.Text, LabelCharacters.Font, new Size(Math.Max(1, width), int.MaxValue), TextFormatFlags.WordBreak);
            // Both the single-line and wrapped sizes go to MessageLabelHeight, which picks the
            // label's height from them.
            return UI.NotificationsScreenLayout.MessageLabelHeight(line.Width, line.Height, width, wrapped.Height);
        }

        private void ShowCharacterCount()
        {
            // TextLength counts every character, spaces and line breaks included.
            LabelCharacters.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Notifications_label1_Text"), TextBoxMessage.TextLength);
        }

        /// <summary>Everyone ticks every group; All Off clears them and Everyone.</summary>
        private void CheckAllGroups(bool on)
        {
            for (int i = 0; i < CheckedListBoxGroups.Items.Count; i++)
                CheckedListBoxGroups.SetItemChecked(i, on);
            // Everyone is set to match, so All Off also clears it.
            CheckBoxEveryone.Checked = on;
        }

        /// <summary>All ticks Voice, Email and SMS; All Off clears the four.</summary>
        private void CheckMessageTypes(bool on)
        {
            // All is set along with the three channels, so All Off clears all four.
            CheckBoxAll.Checked = on;
            CheckBoxVoice.Checked = on;
            CheckBoxEmail.Checked = on;
            CheckBoxText.Checked = on;
        }

        /// <summary>Saves the message as a spoken MP3: the church's name, then the message, said twice.</summary>
        private async void ButtonRecordMessage_Click(object sender, EventArgs e)
        {
            using SaveFileDialog dialog = new SaveFileDialog { Filter = "MP3 (*.mp3)|*.mp3", FileName = "notification.mp3" };
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
            // The temporary files have fixed names and are deleted first, so the Exists checks
            // below only see files made by this run.
            string prefixPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lorlevel-notification-prefix.mp3");
            string messagePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lorlevel-notification-message.mp3");
            try
            {
                System.IO.File.Delete(prefixPath);
                System.IO.File.Delete(messagePath);
                // CreateMp3FromText tells the person itself when a file could not be made.
                await FormVoiceSupport.Instance.CreateMp3FromText(TextBoxMessage.Text, messagePath);
                // A missing message file means it could not be made; nothing is saved.
                if (!System.IO.File.Exists(messagePath)) return;
                await FormVoiceSupport.Instance.CreateMp3FromText(ChurchTenantService.Instance.ChurchNameOrDefault, prefixPath);
                if (!System.IO.File.Exists(prefixPath)) return;
                // The church-name file is opened first and so comes first in the joined MP3, even
                // though it was made second.
                using (var prefix = System.IO.File.OpenRead(prefixPath))
                using (var message = System.IO.File.OpenRead(messagePath))
                using (System.IO.Stream joined = NotificationAudioHelper.ConcatenateMp3Streams(prefix, message))
                using (var output = System.IO.File.Create(dialog.FileName))
                    joined.CopyTo(output);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The spoken notification could not be saved.", ex);
            }
        }

        /// <summary>Opens a message saved as a text file into the message box.</summary>
        private void ButtonLoadMessage_Click(object sender, EventArgs e)
        {
            using OpenFileDialog dialog = new OpenFileDialog { Filter = "Text (*.txt)|*.txt" };
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
            try
            {
                // Replaces the whole message; TextChanged then updates the character count.
                TextBoxMessage.Text = System.IO.File.ReadAllText(dialog.FileName);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A saved notification message could not be opened.", ex);
            }
        }

        /// <summary>Lists the notification groups again.</summary>
        public void ReloadGroupsForCapture()
        {
            // Ticked names are kept before clearing and reapplied by name: a renamed group comes
            // back unticked, and a deleted one drops out.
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
            // Can be called from another thread; the call is reposted to the UI thread before the
            // label is touched.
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
                // A null event or message returns without queuing anything.
                MimeKit.MimeMessage message = e?.Message;
                if (message == null)
                {
                    return;
                }
                // A mail with no plain-text body is parsed as empty text.
                ParsedNotificationEmail parsed = NotificationEmailParser.Parse(message.TextBody ?? string.Empty);
                string pin = ChurchSecretStore.ReadActive(ChurchSecretStore.NotificationPin);
                // Both PINs are trimmed, and a blank PIN on either side fails. FixedTimeEquals
                // compares the UTF-8 bytes without stopping at the first difference and gives
                // false when the lengths differ.
                bool pinOk = pin.Length > 0 && parsed.Pin.Length > 0
                    && CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(pin.Trim()), Encoding.UTF8.GetBytes(parsed.Pin.Trim()));
                // The request is queued whether or not the PIN matched; the result travels with it
                // as pinOk.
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
            // An approved request asks for e-mail and text, no calls, and no result dialog. Report
            // still logs the result and puts it in the status label.
            return SendNotificationsAsync(false, groups, messageText, true, true, false);
        }

        /// <summary>
        /// Sends to the groups' subscribers: e-mail to those subscribed for e-mail and text to
        /// those subscribed for texts, each only when that channel is asked for.
        /// </summary>
        public async Task SendNotificationsAsync(bool call, string[] groups, string message, bool email, bool text, bool showResult)
        {
            // Sets, so a person in several chosen groups gets one e-mail and one text, not one per
            // group.
            var emailIds = new HashSet<int>();
            var textIds = new HashSet<int>();
            // A null group array also means every group.
            IEnumerable<string> names = groups == null || groups.Any(name => string.Equals(name, AllGroups, StringComparison.OrdinalIgnoreCase))
                ? NotificationsDatabase.Instance.ReturnAllGroups()
                : groups;
            foreach (NotificationsDatabase.NotificationGroup group in NotificationsDatabase.Instance.GetGroupsByName(names).Values)
            {
                // A group with no id array for a channel adds nobody to that channel.
                if (email) emailIds.UnionWith(group.PersonIdsRegisteredForEmails ?? Array.Empty<int>());
                if (text) textIds.UnionWith(group.PersonIdsRegisteredForSmsNotifications ?? Array.Empty<int>());
            }
            if (call)
            {
                SimpleFileLogger.LogInfo("A notification asked for voice calls; calls are not placed from LorleVel here.");
            }
            // Resumes on the caller's context after delivery; Report still checks InvokeRequired
            // in case that is not the UI thread.
            string result = await DeliverAsync(emailIds, textIds, message, null).ConfigureAwait(true);
            Report(result, showResult);
        }

        /// <summary>Sends to chosen people by the channels asked for; <paramref name="links"/> adds a person's own line.</summary>
        public async Task SendToPeopleAsync(IEnumerable<int> personIds, string message, bool email, bool text, bool call,
            IReadOnlyDictionary<int, string> links, bool showResult)
        {
            // A null id list becomes empty, so nobody is contacted and the summary shows zero
            // counts.
            var ids = new HashSet<int>(personIds ?? Array.Empty<int>());
            if (call)
            {
                SimpleFileLogger.LogInfo("A message asked for voice calls; calls are not placed from LorleVel here.");
            }
            // A channel that was not asked for gets an empty set; otherwise both channels share
            // the same ids.
            string result = await DeliverAsync(email ? ids : new HashSet<int>(), text ? ids : new HashSet<int>(), message, links).ConfigureAwait(true);
            Report(result, showResult);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The shared window only hides when the user closes it, so it can be shown again.
            if (!OwnedDialog.HideOnUserClose(this, _instance, e)) base.OnFormClosing(e);
        }

        private void ButtonNotificationsHelp_Click(object sender, EventArgs e)
        {
            // Stops any message being read aloud before the help window opens.
            FormVoiceSupport.Instance.StopSpeaking();
            using (HelpForms.FormNotificationsHelp help = new HelpForms.FormNotificationsHelp())
                OwnedDialog.Show(this, help);
        }

        private async void ButtonSend_Click(object sender, EventArgs e)
        {
            // Ignores clicks while an earlier send is still running.
            if (_sending)
            {
                return;
            }
            string[] groups = CheckedListBoxGroups.CheckedItems.Cast<string>().ToArray();
            bool website = TextBoxWebsiteTitle.Text.Trim().Length > 0;
            // Needs a non-blank message, and either a ticked group or a website alert with all
            // church news ticked. For example, no groups, title "Picnic" and all news ticked
            // queues only the website alert.
            if ((groups.Length == 0 && !(website && CheckBoxAllNews.Checked)) || TextBoxMessage.Text.Trim().Length == 0)
            {
                LabelStatus.Text = Strings.Get("Notifications_NeedGroupAndMessage");
                return;
            }
            _sending = true;
            // Send stays disabled until the finally block, even if sending throws.
            ButtonSend.Enabled = false;
            try
            {
                // The website alert goes to the site's subscribers of the chosen groups (and all
                // church news); a queued alert clears the card.
                if (website && ChurchAlertStore.QueueManual(TextBoxWebsiteTitle.Text.Trim(), TextBoxMessage.Text.Trim(), TextBoxWebsiteLink.Text.Trim(),
                        ChurchAlertStore.TopicsForChoices(groups.Select(name => new ChurchAlertRules.Choice { Name = name, FromRoster = TeamNotifyGroups.TryTeamName(name, out _) }), CheckBoxAllNews.Checked),
                        CheckBoxUrgent.Checked, CheckBoxSendLater.Checked ? PickerSendAt.Value : (DateTime?)null, Security.UserContext.Current?.Username))
                {
                    // Title and link are cleared only when QueueManual accepts the alert; the
                    // message and check boxes stay for the e-mail and text send.
                    TextBoxWebsiteTitle.Clear();
                    TextBoxWebsiteLink.Clear();
                }
                // E-mail and text go out only when groups are ticked; a website-only send stops
                // after queuing the alert.
                if (groups.Length > 0)
                    await SendNotificationsAsync(CheckBoxVoice.Checked, groups, TextBoxMessage.Text.Trim(), CheckBoxEmail.Checked, CheckBoxText.Checked, true);
            }
            finally
            {
                // Runs even when sending throws. The button is re-enabled only if the window still
                // exists.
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
            // A null message counts as empty, and the body is trimmed before sending.
            string body = (message ?? string.Empty).Trim();
            if (body.Length == 0)
            {
                // Nothing is sent to anyone when the trimmed body is empty.
                return Strings.Get("Notifications_NothingSent");
            }
            // One contact lookup covers both channels, using the union of the two id sets.
            Dictionary<int, NotificationsDatabase.PersonContact> contacts =
                NotificationsDatabase.Instance.GetPersonContacts(emailIds.Union(textIds));
            int mailed = 0;
            int texted = 0;
            int failed = 0;
            string problem = null;
            // Every e-mail uses the church's name as its subject.
            string subject = ChurchTenantService.Instance.ChurchNameOrDefault;
            foreach (int id in emailIds)
            {
                // People with no contact record or a blank address are skipped and not counted as
                // failed.
                if (!contacts.TryGetValue(id, out NotificationsDatabase.PersonContact contact) || string.IsNullOrWhiteSpace(contact.Email))
                {
                    continue;
                }
                // ConfigureAwait(false) lets the loop continue off the UI thread, which is why
                // this method touches no controls and only returns text.
                var sent = await BrevoEmail.Instance.SendAsync(subject, new List<string> { contact.Email.Trim() }, body + Extra(links, id)).ConfigureAwait(false);
                // Only the first refusal's detail is kept, through ??=; later failures only raise
                // the count.
                if (sent.Accepted) mailed++; else { failed++; problem ??= sent.Detail; }
            }
            foreach (int id in textIds)
            {
                if (!contacts.TryGetValue(id, out NotificationsDatabase.PersonContact contact) || string.IsNullOrWhiteSpace(contact.CellPhone))
                {
                    continue;
                }
                // Texts are sent one at a time, and no refusal detail is kept for them, only the
                // failure count.
                if (TwilioTextSend.Send(contact.CellPhone, body + Extra(links, id), id, "A notification text was not sent.").Sent) texted++; else failed++;
            }
            // The three counts fill the format string, e.g. 12 mailed, 5 texted and 1 failed.
            string result = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Notifications_Result"), mailed, texted, failed);
            // The first e-mail refusal says why (no Brevo key, no sender, offline), so a failed send is explained.
            return string.IsNullOrWhiteSpace(problem) ? result : result + Environment.NewLine + problem;
        }

        private static string Extra(IReadOnlyDictionary<int, string> links, int personId)
        {
            // Gives an empty string for no dictionary, no entry or a null entry. Otherwise the
            // line is appended straight after the body, with no separator added.
            return links != null && links.TryGetValue(personId, out string line) ? line ?? string.Empty : string.Empty;
        }

        private void Report(string result, bool showResult)
        {
            // The result is logged before the disposal check, so it is recorded even when the
            // window is gone.
            SimpleFileLogger.LogInfo("Notification: " + result);
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                // Reposts itself to the UI thread, where the same checks run again.
                BeginInvoke(new Action(() => Report(result, showResult)));
                return;
            }
            LabelStatus.Text = result;
            if (showResult)
            {
                // The message box appears only for sends started from this window; approved
                // deliveries pass false.
                OwnedDialog.ShowMessage(this, result, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
