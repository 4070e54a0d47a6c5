/*
 * Builds a sheet for writing a poll question, picking yes/no or up to eight custom choices,
 * setting optional open and close dates, sharing channels and an audience, then saving it as a
 * draft or sending it. The constructor fills the combo boxes, adds the extra switches, loads the
 * groups, teams and opted-in people, and reloads a stored draft when given a poll id. Both buttons
 * go through TrySave, which checks the sheet, writes it to EmailPollStore and keeps the returned
 * id in _pollId. Sending then rereads the stored record, works out voters from its saved audience,
 * publishes to the website, mails one ballot per recipient and adds app notices. Passing leader
 * group ids locks the sheet to notification groups in that set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.Database;
using PrineZo.Polls;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    // Make a small poll and mail it to a group, a team, or every member.
    public class FormEmailPoll : Form
    {
        /// <summary>
        /// Id of the stored poll being edited; zero means a new poll. TrySave replaces it with the
        /// id the store returns, so a second save updates the same record. LoadDraft sets it back
        /// to zero when the stored poll may not be reused, so the next save creates a new one.
        /// </summary>
        private int _pollId;

        // Which groups may be asked.
        private readonly bool _leaderLocked;
        /// <summary>
        /// Empty when the sheet is not locked. An empty collection still locks it: LoadChoices then
        /// offers no group, and TrySave refuses every save because no target can be picked.
        /// </summary>
        private readonly HashSet<int> _leaderGroupIds;

        /// <summary>
        /// These switches and the start date picker are built in InstallExtras, not in
        /// InitializeComponent, so they stay null until it runs; LoadDraft and TrySave both depend
        /// on that having happened.
        /// </summary>
        private RockToggle _allowMultiple;
        private RockToggle _startDate;
        private DateTimePicker _dateStart;
        private RockToggle _shareEmail;
        private RockToggle _shareApp;
        private RockToggle _shareWebsite;
        private RockToggle _remind;
        private Label _disclosure;

        /// <summary>
        /// Filled once by LoadChoices. ShowAudience copies one of these lists into ComboTarget each
        /// time the audience changes. Teams stay empty on a leader's sheet.
        /// </summary>
        private readonly List<NamedId> _groups = new List<NamedId>();
        private readonly List<NamedId> _teams = new List<NamedId>();

        /// <summary>
        /// A null leaderGroupIds opens every audience, while any collection, even an empty one,
        /// locks the sheet to those notification groups. A pollId above zero asks for that stored
        /// poll to be loaded.
        /// </summary>
        public FormEmailPoll(int pollId, IReadOnlyCollection<int> leaderGroupIds = null)
        {
            _pollId = pollId;
            _leaderLocked = leaderGroupIds != null;
            _leaderGroupIds = leaderGroupIds == null
                                  ? new HashSet<int>()
                                  : new HashSet<int>(leaderGroupIds);
            // Set before anything else, because Candidates and ButtonSend_Click both read
            // NewsletterPolls.Subscribers for newsletter audiences and its connection state.
            NewsletterPolls.Subscribers = NewsletterPollSource.Instance;

            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // The order matters: index 1 is read as multiple choice by ShowKind, LoadDraft and
            // TrySave, and anything else as yes/no.
            ComboKind.Items.Add(Strings.EmailPoll_KindYesNo);
            ComboKind.Items.Add(Strings.EmailPoll_KindChoice);
            ComboKind.SelectedIndex = 0;

            // These five items must keep this order, because IndexOf and SelectedAudience map
            // indexes 0 to 4 to audience kinds.
            ComboAudience.Items.Add(Strings.Get("EmailPoll_AudienceMembers"));
            ComboAudience.Items.Add(Strings.EmailPoll_AudienceGroup);
            ComboAudience.Items.Add(Strings.EmailPoll_AudienceTeam);
            ComboAudience.Items.Add(Strings.EmailPoll_AudiencePeople);
            ComboAudience.Items.Add(Strings.EmailPoll_AudienceNewsletter);

            // A leader polls his own groups.
            ComboAudience.SelectedIndex = _leaderLocked ? 1 : 0;

            // Setting the audience index above already ran ShowAudience through the handler wired
            // in InitializeComponent, while the group and team lists were still empty. That is why
            // ShowAudience runs again at the end, once LoadChoices has filled them.
            InstallExtras();
            LoadChoices();

            // LoadDraft must come after InstallExtras and LoadChoices, since it sets the extra
            // switches and selects a target by id from the loaded lists.
            if (_pollId > 0)
            {
                LoadDraft();
            }

            // Runs last so visibility and the target box match either the defaults or the loaded
            // draft. ShowAudience keeps whatever target id is already chosen.
            ShowAudience();
            ShowKind();
        }

        #region Layout

        // The lower half of the sheet: switches for
        // sharing, reminding, and the disclosure.
        private void InstallExtras()
        {
            // Replaces the 960-pixel height set in InitializeComponent with 1080 so the added rows
            // fit. AutoScroll on the card keeps the lower rows reachable if the form is clipped.
            ClientSize = new Size(1184, 1080);
            CardPoll.AutoScroll = true;

            CheckCloseDate.Text = Strings.Get("EmailPoll_SetEndDate");

            // The newsletter line takes more than one line of text.
            ListPeople.Size = new Size(1120, 120);
            // Moves the newsletter note up and shortens the people list so both end above the
            // share switches at y 708. The list runs from 536 to 656, and the note from 660 to
            // 700.
            LabelNewsletter.Location = new Point(16, 660);
            LabelNewsletter.Size = new Size(1120, 40);

            ButtonHelp.Location = new Point(880, 12);

            // Each new switch sits on the row of an existing control: allow-multiple beside the
            // Maybe switch at y 124, and start date beside the close date switch at y 388.
            _allowMultiple    = MakeToggle("ToggleAllowMultiple",    Strings.Get("EmailPoll_AllowMultiple"),    new Point(620, 124),  new Size(500, 48));
            _startDate      = MakeToggle("ToggleStartDate",      Strings.Get("EmailPoll_SetStartDate"),      new Point(620, 388),  new Size(280, 48));
            _dateStart = new DateTimePicker
            {
                Enabled = false,
                Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0),
                Format = DateTimePickerFormat.Short,
                Location = new Point(920, 396),
                Name = "DateStart",
                Size = new Size(200, 36),
            };
            LorleVelToolTips.Set(_dateStart, "EmailPoll_DateStart_ToolTip");
            // Mirrors CheckCloseDate_CheckedChanged: the picker only takes input while its switch
            // is on. The handler also fires when LoadDraft ticks the switch.
            _startDate.CheckedChanged += (_, _) => _dateStart.Enabled = _startDate.Checked;

            _shareEmail   = MakeToggle("ToggleShareEmail",   Strings.Get("EmailPoll_ShareEmail"),   new Point(16, 708), new Size(340, 48));
            // A new poll starts with email sharing on. LoadDraft overwrites this from the stored
            // definition.
            _shareEmail.Checked = true;
            _shareApp     = MakeToggle("ToggleShareApp",     Strings.Get("EmailPoll_ShareApp"),     new Point(370, 708), new Size(360, 48));
            _shareWebsite = MakeToggle("ToggleShareWebsite", Strings.Get("EmailPoll_ShareWebsite"), new Point(744, 708), new Size(390, 48));
            _remind       = MakeToggle("ToggleRemind",       Strings.Get("EmailPoll_Remind"),       new Point(16, 768), new Size(700, 48));

            // A plain label below the switches. The text comes from the string table and is never
            // changed after this.
            _disclosure = new Label
            {
                Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0),
                ForeColor = RockTheme.Label,
                Location = new Point(16, 828),
                Name = "LabelDisclosure",
                Size = new Size(1120, 64),
                Text = Strings.Get("EmailPoll_Disclosure"),
            };

            // Added to the card rather than the form, so they scroll with the card's other
            // controls.
            CardPoll.Controls.Add(_allowMultiple);
            CardPoll.Controls.Add(_startDate);
            CardPoll.Controls.Add(_dateStart);
            CardPoll.Controls.Add(_shareEmail);
            CardPoll.Controls.Add(_shareApp);
            CardPoll.Controls.Add(_shareWebsite);
            CardPoll.Controls.Add(_remind);
            CardPoll.Controls.Add(_disclosure);
        }

        // A switch built here, so it lines up with the others.
        private RockToggle MakeToggle(string name, string text, Point location, Size size)
        {
            // Uses the same font, colour and fixed size as CheckIncludeMaybe in
            // InitializeComponent, so the added switches match the ones built there.
            RockToggle toggle = new RockToggle
            {
                AutoSize = false,
                Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0),
                ForeColor = RockTheme.Label,
                Location = location,
                Name = name,
                Size = size,
                Text = text,
            };
            // The control name passed in also goes into the tooltip key, so renaming a toggle
            // changes which tooltip it is given.
            LorleVelToolTips.Set(toggle, LorleVelToolTips.Key(nameof(FormEmailPoll), name));
            return toggle;
        }

        #endregion

        #region Load and save

        // Loads the notification groups, teams, and opted-in
        // members that a poll can be sent to.
        private void LoadChoices()
        {
            // Any failure is logged and swallowed. The lists keep whatever was added before it, so
            // the sheet still opens, possibly with no choices.
            try
            {
                if (_leaderLocked)
                {
                    // A leader's own email groups only.
                    int personId = UserContext.Current?.PersonId ?? 0;
                    // A group is offered only if the current person leads it and its id is also in
                    // the set passed to the constructor. With no current user, the person id is
                    // zero.
                    var led = NotificationsDatabase.Instance.GroupsLedBy(personId);

                    foreach (var (groupId, groupName) in led)
                    {
                        if (_leaderGroupIds.Contains(groupId))
                        {
                            _groups.Add(new NamedId(groupId, groupName));
                        }
                    }
                }
                else
                {
                    // Each group name is looked up again to read its id and active flag. Missing
                    // groups, those without a positive id and inactive ones are dropped.
                    foreach (string name in NotificationsDatabase.Instance.ReturnAllGroups())
                    {
                        NotificationsDatabase.NotificationGroup? group =
                            NotificationsDatabase.Instance.GetStoredNotificationGroup(name);

                        // Only active groups are offered.
                        if (group.HasValue && group.Value.Id > 0 && group.Value.IsActive)
                        {
                            _groups.Add(new NamedId(group.Value.Id, group.Value.GroupName));
                        }
                    }

                    // A null team list is treated as no teams. Only active teams with a positive
                    // id are kept.
                    List<TeamsDatabase.TeamRecord> teams = TeamsDatabase.Instance.ListTeams();

                    if (teams != null)
                    {
                        foreach (TeamsDatabase.TeamRecord team in teams)
                        {
                            if (team.Active && team.TeamId > 0)
                            {
                                _teams.Add(new NamedId(team.TeamId, team.Name));
                            }
                        }
                    }

                    // Only opted-in ids are fetched, and anyone whose address fails IsEmail is
                    // skipped below, so the hand-pick list never shows a person who cannot be
                    // mailed.
                    HashSet<int> optedIn = EmailPollStore.EmailOptInIds();

                    // Only members who opted in and have a usable address can be picked.
                    foreach (EmailPollPerson person in EmailPollStore.People(optedIn.ToList()))
                    {
                        if (!EmailPollAudience.IsEmail(person.Email))
                        {
                            continue;
                        }

                        // The row keeps a new copy with EmailOptIn set to true. Candidates later
                        // returns these copies exactly as they are for a hand-picked audience.
                        ListPeople.Items.Add(new PersonRow(new EmailPollPerson
                        {
                            PersonId = person.PersonId,
                            Name = person.Name,
                            Email = person.Email,
                            EmailOptIn = true
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged only; the user sees no message and the combo lists simply stay short.
                SimpleFileLogger.LogError(
                    "Could not load poll choices",
                    ex);
            }
        }

        // Loads a saved draft back into the sheet, so a poll
        // already on the website can be changed and put back.
        private void LoadDraft()
        {
            // The stored record, rather than the sheet, decides whether this id may still be
            // edited.
            EmailPollRecord record = EmailPollStore.Get(_pollId);

            // A poll on the website may still be changed and put back;
            // one that is ended or shut may not.
            bool draft = record != null && record.Status.Equals("Draft", StringComparison.Ordinal);
            bool open = record != null && record.Status.Equals("Open", StringComparison.Ordinal);

            // A missing record, or one whose status is neither Draft nor Open, leaves the sheet
            // blank and clears the id. The next save then creates a new poll instead of changing
            // that one.
            if (record == null || (!draft && !open))
            {
                _pollId = 0;
                return;
            }

            // The definition's fields are copied into the controls one by one. Setting the kind
            // index also runs ShowKind through its handler.
            TextQuestion.Text = record.Definition.Question;
            ComboKind.SelectedIndex =
                record.Definition.Kind == EmailPollKind.MultipleChoice ? 1 : 0;
            CheckIncludeMaybe.Checked = record.Definition.IncludeMaybe;
            _allowMultiple.Checked = record.Definition.AllowMultiple;
            _shareEmail.Checked = record.Definition.ShareByEmail;
            _shareApp.Checked = record.Definition.ShareByApp;
            _shareWebsite.Checked = record.Definition.OnMemberPage;
            _remind.Checked = record.Definition.RemindBeforeClose;

            // Stored times are UTC, so ToLocalTime converts them back to the local time the picker
            // shows. Ticking the switch also enables the picker.
            if (record.Definition.OpensAtUtc.HasValue)
            {
                _startDate.Checked = true;
                _dateStart.Value = record.Definition.OpensAtUtc.Value.ToLocalTime();
            }

            // Options are listed only for a choice poll. Yes/no options are never shown here,
            // because TrySave rebuilds them from the Maybe switch.
            ListOptions.Items.Clear();

            if (record.Definition.Kind == EmailPollKind.MultipleChoice)
            {
                foreach (EmailPollOption option in record.Definition.Options)
                {
                    ListOptions.Items.Add(option.Label);
                }
            }

            // A stored close time is the last second of the picked local day, so converting it
            // back shows that same day.
            if (record.Definition.ClosesAtUtc.HasValue)
            {
                CheckCloseDate.Checked = true;
                DateClose.Value = record.Definition.ClosesAtUtc.Value.ToLocalTime();
            }

            // A leader may only reopen a poll for one of his own groups;
            // any other is saved as a new poll.
            if (_leaderLocked
                && (record.AudienceKind != EmailPollAudienceKind.NotificationGroup
                    || !_leaderGroupIds.Contains(record.AudienceId)))
            {
                // The fields stay filled, but with the id cleared and the audience left at its
                // default, the next save makes a new poll for one of the leader's own groups.
                _pollId = 0;
                return;
            }

            // IndexOf maps the stored kind back to its combo position. When the index changes, the
            // handler refills ComboTarget before SelectTarget searches it.
            ComboAudience.SelectedIndex = IndexOf(record.AudienceKind);
            SelectTarget(record.AudienceId);
        }

        // Point the group or team box at one id.
        private void SelectTarget(int id)
        {
            // Linear search by id. If nothing matches, the current selection is left as it is.
            for (int index = 0; index < ComboTarget.Items.Count; index++)
            {
                if (ComboTarget.Items[index] is NamedId named && named.Id == id)
                {
                    ComboTarget.SelectedIndex = index;
                    return;
                }
            }
        }

        private void ComboKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowKind();
        }

        private void ComboAudience_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowAudience();
        }

        private void CheckCloseDate_CheckedChanged(object sender, EventArgs e)
        {
            DateClose.Enabled = CheckCloseDate.Checked;
        }

        // Show the choice-only controls only for a many-choice poll.
        private void ShowKind()
        {
            // Maybe only applies to yes/no, so it is disabled for choice polls. The option editor
            // is hidden for yes/no, but ListOptions keeps its items.
            bool multiple = ComboKind.SelectedIndex == 1;

            CheckIncludeMaybe.Enabled = !multiple;
            LabelOption.Visible = multiple;
            TextOption.Visible = multiple;
            ListOptions.Visible = multiple;
            ButtonAddOption.Visible = multiple;
            ButtonRemoveOption.Visible = multiple;
        }

        // Show the boxes the chosen audience needs. A leader's sheet
        // has one audience, so the audience box is disabled.
        private void ShowAudience()
        {
            // On a leader's sheet, any audience other than a notification group is forced back to
            // index 1. That assignment reruns ShowAudience through the handler with the right
            // audience, so this call just returns.
            if (_leaderLocked && SelectedAudience() != EmailPollAudienceKind.NotificationGroup)
            {
                ComboAudience.SelectedIndex = 1;
                return;
            }

            EmailPollAudienceKind kind = SelectedAudience();

            ComboAudience.Enabled = !_leaderLocked;

            // Only group and team audiences need a target, so the target box is hidden for the
            // other three.
            bool targeted = kind == EmailPollAudienceKind.NotificationGroup
                            || kind == EmailPollAudienceKind.Team;

            ComboTarget.Visible = targeted;

            // Switching group and team must not trust the
            // old one's index, or the saved id is from a
            // different list entirely.
            NamedId chosen = ComboTarget.SelectedItem as NamedId;
            // Only the chosen id carries over. For example, if group 7 was chosen and the audience
            // switches to Team, the team with id 7 is selected if one exists; otherwise the first
            // team is.
            int keep = chosen?.Id ?? 0;

            ComboTarget.Items.Clear();

            if (kind == EmailPollAudienceKind.NotificationGroup)
            {
                foreach (NamedId group in _groups)
                {
                    ComboTarget.Items.Add(group);
                }
            }
            else if (kind == EmailPollAudienceKind.Team)
            {
                foreach (NamedId team in _teams)
                {
                    ComboTarget.Items.Add(team);
                }
            }

            if (keep > 0)
            {
                SelectTarget(keep);
            }

            // Falls back to the first entry when no id matched. This way a group or team audience
            // has a target whenever its list is not empty.
            if (ComboTarget.SelectedIndex < 0 && ComboTarget.Items.Count > 0)
            {
                ComboTarget.SelectedIndex = 0;
            }

            // A leader with only one group has nothing to choose,
            // so the box is disabled.
            ComboTarget.Enabled = !_leaderLocked || ComboTarget.Items.Count > 1;
            // The people list shows only for hand-picked people, and the note only for the
            // newsletter. All members shows neither.
            ListPeople.Visible = kind == EmailPollAudienceKind.SelectedPeople;
            LabelNewsletter.Visible = kind == EmailPollAudienceKind.Newsletter;
        }

        private void ButtonAddOption_Click(object sender, EventArgs e)
        {
            // The text is trimmed first. Empty text, or text over 80 characters, is ignored
            // without a message.
            string option = TextOption.Text.Trim();

            if (option.Length == 0 || option.Length > 80)
            {
                return;
            }

            // Duplicates are checked without regard to case, so "Yes" and "yes" count as the same
            // option and the second is refused.
            foreach (object existing in ListOptions.Items)
            {
                if (string.Equals(
                        existing.ToString(),
                        option,
                        StringComparison.OrdinalIgnoreCase))
                {
                    Tell(Text, Strings.EmailPoll_NeedOptions);
                    return;
                }
            }

            // At most eight options. A ninth gets the same notice as a duplicate.
            if (ListOptions.Items.Count >= 8)
            {
                Tell(Text, Strings.EmailPoll_NeedOptions);
                return;
            }

            ListOptions.Items.Add(option);
            // The box is cleared only after a successful add, so refused text stays there to be
            // edited.
            TextOption.Clear();
        }

        private void ButtonRemoveOption_Click(object sender, EventArgs e)
        {
            // With nothing selected the index is -1 and nothing is removed.
            int index = ListOptions.SelectedIndex;

            if (index >= 0)
            {
                ListOptions.Items.RemoveAt(index);
            }
        }

        // Save only, so the draft can be changed before it is sent.
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            // TrySave shows its own message on failure, so only success is reported here.
            if (TrySave())
            {
                Tell(Text, Strings.EmailPoll_Saved);
            }
        }

        // Saves the poll, publishes it to the website, mails the
        // ballots, then adds app notices. The page goes up before the
        // first mail so a link in an invitation finds the poll waiting.
        private async void ButtonSend_Click(object sender, EventArgs e)
        {
            // Sending always saves first, so the record read back matches the current sheet and
            // _pollId holds its id.
            if (!TrySave())
            {
                return;
            }

            // Everything after this works from the stored record rather than the controls, apart
            // from hand-picked people, which Candidates reads from the live list.
            EmailPollRecord record = EmailPollStore.Get(_pollId);

            if (record == null)
            {
                Tell(Text, Strings.EmailPoll_NotSaved);
                return;
            }

            // If the close time has already passed, nothing goes out, though the save above still
            // stands.
            if (EmailPollRules.IsClosed(record.Definition.ClosesAtUtc, DateTime.UtcNow))
            {
                Tell(Text, Strings.EmailPoll_Closed);
                return;
            }

            // Candidates builds the raw list from the saved audience. Select then sorts it into
            // mailable recipients and skip counts, using the newsletter connection state.
            List<EmailPollPerson> candidates = EmailPollAudience.Everyone(Candidates(record)).ToList();
            EmailPollAudienceResult selected =
                EmailPollAudience.Select(record.AudienceKind, NewsletterPolls.Subscribers.IsConnected, candidates);

            // Channels come from the saved definition. They are copied into the definition posted
            // to the website below.
            bool email = record.Definition.ShareByEmail;
            bool app = record.Definition.ShareByApp;
            bool onMemberPage = record.Definition.OnMemberPage;

            // A newsletter audience cannot be mailed while the
            // newsletter service is unavailable.
            if (email && selected.NewsletterUnavailable)
            {
                Tell(Text, Strings.EmailPoll_NewsletterNote);
                return;
            }

            // On the app or the member page the whole audience may vote;
            // by email alone only those who can be mailed.
            IReadOnlyList<EmailPollPerson> voters = onMemberPage || app ? candidates : selected.Recipients;

            // For example, say there are 30 candidates and 12 can be mailed. With email only,
            // voters are those 12. With email and app, voters are all 30, but still only 12 get
            // mail. The send stops if there are no voters, or if email is the only channel and
            // nobody can be mailed.
            if (voters.Count == 0 || (email && !app && !onMemberPage && selected.Recipients.Count == 0))
            {
                Tell(Text, Strings.Get("EmailPoll_NoVoters"));
                return;
            }

            // The website address and its key are both required before anything is published or
            // mailed.
            string siteBase = ChurchTenantService.Instance.AnnouncementsApiUrl;
            string apiKey = ChurchSecretStore.ReadActive("announcements-api-key");

            // An empty SiteRoot means the configured address gives no usable site root.
            if (EmailPollSync.SiteRoot(siteBase).Length == 0)
            {
                Tell(Text, Strings.EmailPoll_NeedSite);
                return;
            }

            if (string.IsNullOrWhiteSpace(apiKey))
            {
                Tell(Text, Strings.EmailPoll_NeedKey);
                return;
            }

            // With email on, the prompt counts mail recipients; otherwise it counts everyone who
            // may vote.
            string confirm = email
                                 ? string.Format(Strings.EmailPoll_ConfirmSend, selected.Recipients.Count)
                                 : string.Format(Strings.Get("EmailPoll_ConfirmOpen"), voters.Count);

            // Say so when the mail is skipping people, rather than
            // quietly reporting fewer recipients at the end.
            if (email && (selected.SkippedNoOptIn > 0 || selected.SkippedNoEmail > 0))
            {
                // The skip counts go on a new line: first people without opt-in, then people
                // without an address.
                confirm += '\n' + string.Format(
                               Strings.EmailPoll_Skipped,
                               selected.SkippedNoOptIn,
                               selected.SkippedNoEmail);
            }

            // Confirm answers no when there is no main window, so nothing is sent then.
            if (!Confirm(confirm))
            {
                return;
            }

            // Tell the website which channels this poll uses, and post
            // only those people who were chosen to be asked.
            var definition = new EmailPollDefinition
            {
                PollId = record.Definition.PollId,
                Question = record.Definition.Question,
                Kind = record.Definition.Kind,
                IncludeMaybe = record.Definition.IncludeMaybe,
                OpensAtUtc = record.Definition.OpensAtUtc,
                ClosesAtUtc = record.Definition.ClosesAtUtc,
                AllowMultiple = record.Definition.AllowMultiple,
                ShareByEmail = email,
                ShareByApp = app,
                OnMemberPage = onMemberPage,
                RemindBeforeClose = record.Definition.RemindBeforeClose
            };

            // Only voter ids are posted, so the website knows who may vote. Options are passed on
            // from the stored record.
            definition.VoterIds = voters.Select(person => person.PersonId).ToList();
            definition.Options = record.Definition.Options;

            // Awaited before any mail goes out, and its result gates everything after it.
            bool published = await EmailPollWebsite.PublishAsync(siteBase, apiKey, definition);

            if (!published)
            {
                // The poll is saved as a draft and a person is not told
                // it is running until the website has it, so stop here.
                Tell(Text, Strings.EmailPoll_WebsiteRefused);
                return;
            }

            // sent counts accepted mails, failed counts refused or empty ballots, and removed
            // counts people the batch skipped despite having an address that contains '@'.
            int sent = 0;
            int failed = 0;
            int removed = 0;

            // Tracked only when the poll goes out by email, so a bulk
            // that is never made puts nothing in the history.
            if (email)
            {
                // The batch is tagged as a poll and carries the poll id as its external reference,
                // so the history can tie the mails back to this poll.
                string church = ChurchTenantService.Instance.DisplayName;
                string subject = EmailPollMail.Subject(church, record.Definition.Question);
                EmailSendBatch batch = EmailCampaignTracking.Begin(new EmailSendRequest
                {
                    Kind = EmailSendKind.Poll,
                    Subject = subject,
                    ExternalRef = _pollId.ToString()
                });

                // Each ballot is its own mailing, so every voter gets
                // links of his own and no address is shared with others.
                foreach (IReadOnlyList<EmailPollPerson> one in EmailPollRules.OneRecipientPerCall(selected.Recipients))
                {
                    // Each list from OneRecipientPerCall holds one person, so only its first entry
                    // is used.
                    EmailPollPerson person = one[0];
                    // Links are built per person id, so each ballot carries that voter's own
                    // links.
                    IReadOnlyList<EmailPollLink> links =
                        EmailPollMail.Links(siteBase, apiKey, definition, person.PersonId);

                    string html = EmailPollMail.Html(record.Definition.Question, links);

                    // A ballot that came out empty counts as failed.
                    if (html.Length == 0)
                    {
                        failed++;
                        continue;
                    }

                    // An id of zero or below is passed as null.
                    EmailPreparedMessage message = batch.Prepare(new EmailRecipientRef
                    {
                        PersonId = person.PersonId > 0 ? person.PersonId : null,
                        Email = person.Email,
                        DisplayName = person.Name
                    }, html, true);

                    // When the batch skips a person, an address containing '@' counts as removed,
                    // and anything else, including a null address, counts as failed.
                    if (message.Skip)
                    {
                        if ((person.Email ?? string.Empty).Contains('@'))
                        {
                            removed++;
                        }
                        else
                        {
                            failed++;
                        }

                        continue;
                    }

                    // Mails are sent one at a time, each awaited before the next ballot is built.
                    BrevoSendResult result = await EmailCampaignMail.SendAsync(batch, message, subject);

                    if (result.Accepted)
                    {
                        sent++;
                    }
                    else
                    {
                        failed++;
                    }
                }
            }

            // App notices go to every voter, whatever happened with the mail.
            if (app)
            {
                EmailPollStore.AddNotices(_pollId, record.Definition.Question, voters);
            }

            // With email on, the poll counts as sent only if at least one mail was accepted. For
            // example, if five ballots all fail, sent stays 0, nothing is marked, and the form
            // stays open even though the website has the poll.
            bool saved = sent > 0 || (!email && published);

            if (saved)
            {
                // Records the voters against the poll only when it counts as sent.
                EmailPollStore.MarkSent(_pollId, voters);
            }

            // The summary gives sent and failed counts for email, otherwise the number who may
            // vote.
            string done = email
                              ? string.Format(Strings.EmailPoll_Sent, sent, failed)
                              : string.Format(Strings.Get("EmailPoll_Opened"), voters.Count);

            if (removed > 0)
            {
                done += '\n' + string.Format(Strings.EmailTracking_RemovedCount, removed);
            }

            Tell(Text, done);

            // The form closes only on success, so after a failed mail run the user can try again
            // from the same sheet.
            if (saved)
            {
                Close();
            }
        }

        // Save the sheet as a draft. True when it went in.
        private bool TrySave()
        {
            // The question is cleaned before the check, so text that cleans down to nothing is
            // refused.
            string question = EmailPollRules.CleanQuestion(TextQuestion.Text);

            if (question.Length == 0)
            {
                Tell(Text, Strings.EmailPoll_NeedQuestion);
                return false;
            }

            // At least one of email, app or member page must be on.
            if (!_shareEmail.Checked && !_shareApp.Checked && !_shareWebsite.Checked)
            {
                Tell(Text, Strings.Get("EmailPoll_NeedChannel"));
                return false;
            }

            DateTime? opens = _startDate.Checked
                                  ? _dateStart.Value.Date.ToUniversalTime()
                                  : (DateTime?)null;

            // Through the end of the day picked, so voting stays
            // open until that night rather than closing at its start.
            DateTime? closes = CheckCloseDate.Checked
                                   ? DateClose.Value.Date.AddDays(1).AddSeconds(-1).ToUniversalTime()
                                   : (DateTime?)null;

            // The start is local midnight of the picked day in UTC. The close is the last second
            // of its picked local day, 23:59:59, in UTC. DatesInOrder checks the pair, either of
            // which may be null.
            if (!EmailPollRules.DatesInOrder(opens, closes))
            {
                Tell(Text, Strings.Get("EmailPoll_Dates"));
                return false;
            }

            // Index 1 means multiple choice; anything else, including no selection, means yes/no.
            EmailPollKind kind =
                ComboKind.SelectedIndex == 1 ? EmailPollKind.MultipleChoice : EmailPollKind.YesNo;

            // Choice labels come from the list as shown. Yes/no options are built from the
            // localized labels, with Maybe only when its switch is on. An empty result is refused
            // below.
            IReadOnlyList<EmailPollOption> options =
                kind == EmailPollKind.MultipleChoice
                    ? EmailPollRules.ChoiceOptions(ListOptions.Items.Cast<object>().Select(item => item.ToString() ?? string.Empty).ToList())
                    : EmailPollRules.YesNoOptions(
                          CheckIncludeMaybe.Checked,
                          Strings.EmailPoll_Yes,
                          Strings.EmailPoll_No,
                          Strings.EmailPoll_Maybe);

            if (options.Count == 0)
            {
                Tell(Text, Strings.EmailPoll_NeedOptions);
                return false;
            }

            // The audience and target are read from the controls here and stored with the poll, so
            // later sends do not depend on the sheet.
            EmailPollAudienceKind audience = SelectedAudience();
            NamedId target = ComboTarget.SelectedItem as NamedId;

            // A leader's save must name one of that leader's own groups; anything else is refused
            // before reaching the store.
            if (_leaderLocked && (audience != EmailPollAudienceKind.NotificationGroup
                                  || target == null || !_leaderGroupIds.Contains(target.Id)))
            {
                Tell(Text, Strings.EmailPoll_NoRecipients);
                return false;
            }

            // Group and team audiences need a chosen target. The other audiences store id 0 and an
            // empty label.
            if ((audience == EmailPollAudienceKind.NotificationGroup
                 || audience == EmailPollAudienceKind.Team) && target == null)
            {
                Tell(Text, Strings.EmailPoll_NoRecipients);
                return false;
            }

            // Maybe is stored only for yes/no polls. The target label is stored too, because
            // Candidates looks notification groups up by that label rather than by id.
            int id = EmailPollStore.Save(
                _pollId,
                question,
                kind,
                kind == EmailPollKind.YesNo && CheckIncludeMaybe.Checked,
                closes,
                audience,
                target?.Id ?? 0,
                target?.Label ?? string.Empty,
                options,
                opens,
                _allowMultiple.Checked,
                _shareEmail.Checked,
                _shareApp.Checked,
                _shareWebsite.Checked,
                _remind.Checked);

            // A result of zero or below means the store failed. _pollId is then left unchanged.
            if (id <= 0)
            {
                Tell(Text, Strings.EmailPoll_NotSaved);
                return false;
            }

            // From here on, saves and sends use this id.
            _pollId = id;
            return true;
        }

        // Work out who may be asked from the saved audience.
        private List<EmailPollPerson> Candidates(EmailPollRecord record)
        {
            // Any failure is logged and gives an empty list, which ButtonSend_Click then reports
            // as having no voters.
            try
            {
                if (record.AudienceKind == EmailPollAudienceKind.AllMembers)
                {
                    // Every active member, each with his own email opt-in.
                    HashSet<int> ids = ChurchMembers.Instance.ListActivePersonIds();

                    // With no active members, the result is an empty list.
                    if (ids == null || ids.Count == 0)
                    {
                        return new List<EmailPollPerson>();
                    }

                    // Every active member is kept, but EmailOptIn is set only for those in the
                    // opt-in set. Select can then skip the others for mail while app and member
                    // page still reach them.
                    HashSet<int> memberOpt = EmailPollStore.EmailOptInIds();

                    return EmailPollStore.People(ids.ToList())
                                         .Select(person => new EmailPollPerson
                                         {
                                             PersonId = person.PersonId,
                                             Name = person.Name,
                                             Email = person.Email,
                                             EmailOptIn = memberOpt.Contains(person.PersonId)
                                         })
                                         .ToList();
                }

                // Newsletter subscribers come straight from the source set in the constructor.
                if (record.AudienceKind == EmailPollAudienceKind.Newsletter)
                {
                    // The newsletter's current subscribers.
                    return NewsletterPolls.Subscribers.Subscribers().ToList();
                }

                if (record.AudienceKind == EmailPollAudienceKind.SelectedPeople)
                {
                    // People are picked by hand, so ticking someone is the
                    // opt-in: the list shows only those who want email,
                    // already by name and email.
                    var picked = new List<EmailPollPerson>();

                    // Reads the ticked rows from the live list rather than the stored record, so
                    // hand-picked people come from whatever is ticked at send time.
                    for (int row = 0; row < ListPeople.Items.Count; row++)
                    {
                        if (!ListPeople.GetItemChecked(row))
                        {
                            continue;
                        }

                        if (ListPeople.Items[row] is PersonRow personRow)
                        {
                            picked.Add(personRow.Person);
                        }
                    }

                    return picked;
                }

                if (record.AudienceKind == EmailPollAudienceKind.Team)
                {
                    // The roster is read by the stored team id, with opt-in marked per person as
                    // for all members.
                    int[] teamIds = TeamsDatabase.Instance.RosterIds(record.AudienceId);
                    HashSet<int> opted = EmailPollStore.EmailOptInIds();

                    return EmailPollStore.People(teamIds)
                                         .Select(person => new EmailPollPerson
                                         {
                                             PersonId = person.PersonId,
                                             Name = person.Name,
                                             Email = person.Email,
                                             EmailOptIn = opted.Contains(person.PersonId)
                                         })
                                         .ToList();
                }

                // Any remaining kind is treated as a notification group and looked up by its
                // stored label. A missing group, or one with no registered list, gives no one.
                NotificationsDatabase.NotificationGroup? group =
                    NotificationsDatabase.Instance.GetStoredNotificationGroup(record.AudienceLabel);

                int[] personIds =
                    group.HasValue && group.Value.PersonIdsRegisteredForEmails != null
                        ? group.Value.PersonIdsRegisteredForEmails
                        : Array.Empty<int>();

                // Everyone registered for the group's emails is marked as opted in.
                return EmailPollStore.People(personIds)
                                     .Select(person => new EmailPollPerson
                                     {
                                         PersonId = person.PersonId,
                                         Name = person.Name,
                                         Email = person.Email,
                                         EmailOptIn = true
                                     })
                                     .ToList();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "Could not build a poll recipient list",
                    ex);
                return new List<EmailPollPerson>();
            }
        }

        #endregion

        #region Values

        /// <summary>
        /// The reverse of SelectedAudience. NotificationGroup, and any kind not listed, maps to
        /// index 1.
        /// </summary>
        private int IndexOf(EmailPollAudienceKind kind)
        {
            return kind switch
            {
                EmailPollAudienceKind.AllMembers => 0,
                EmailPollAudienceKind.Team => 2,
                EmailPollAudienceKind.SelectedPeople => 3,
                EmailPollAudienceKind.Newsletter => 4,
                _ => 1
            };
        }

        /// <summary>
        /// Maps combo positions to audience kinds. Index 1, and -1 when nothing is selected, both
        /// give NotificationGroup.
        /// </summary>
        private EmailPollAudienceKind SelectedAudience()
        {
            return ComboAudience.SelectedIndex switch
            {
                0 => EmailPollAudienceKind.AllMembers,
                2 => EmailPollAudienceKind.Team,
                3 => EmailPollAudienceKind.SelectedPeople,
                4 => EmailPollAudienceKind.Newsletter,
                _ => EmailPollAudienceKind.NotificationGroup
            };
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens the shared help window with this form's title and help text.
        /// </summary>
        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormGeneralHelp.Show(
                this,
                Strings.EmailPoll_Form_Text,
                Strings.EmailPoll_Help,
                "Notifications");
        }

        // Asks yes or no through the main window's prompt;
        // without the main window the answer is no.
        private bool Confirm(string message)
        {
            // With no main window there is nobody to ask, so the answer is no.
            if (PrineZoMain.Instance == null)
            {
                return false;
            }

            string response = PrineZoMain.Instance.PromptForResponse(
                                  Text,
                                  message,
                                  Strings.EmailPoll_Yes,
                                  false,
                                  string.Empty,
                                  Strings.EmailPoll_No,
                                  false,
                                  string.Empty,
                                  false);

            // Accepts either the localized yes label or a literal "Yes", in any case.
            return string.Equals(response, Strings.EmailPoll_Yes, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(response, "Yes", StringComparison.OrdinalIgnoreCase);
        }

        // Shows a short notice through the main window's prompt,
        // or in a message box when there is no main window.
        private void Tell(string title, string message)
        {
            // Uses the main window's prompt with a single OK choice when it exists, and falls back
            // to a message box owned by this form otherwise.
            if (PrineZoMain.Instance != null)
            {
                PrineZoMain.Instance.PromptForResponse(
                    title,
                    message,
                    "OK",
                    false,
                    string.Empty,
                    string.Empty,
                    false,
                    string.Empty,
                    false);
                return;
            }

            OwnedDialog.ShowMessage(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion

        #region Designer

        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardPoll;
        private Label LabelQuestion;
        private TextBox TextQuestion;
        private Label LabelKind;
        private ComboBox ComboKind;
        private CheckBox CheckIncludeMaybe;
        private Label LabelOption;
        private TextBox TextOption;
        private ListBox ListOptions;
        private CheckBox CheckCloseDate;
        private DateTimePicker DateClose;
        private Label LabelAudience;
        private ComboBox ComboAudience;
        /// <summary>
        /// Holds NamedId items. ShowAudience refills it from _groups or _teams.
        /// </summary>
        private ComboBox ComboTarget;
        /// <summary>
        /// Holds PersonRow items. Candidates reads the ticked rows for a hand-picked audience.
        /// </summary>
        private LargeCheckListBox ListPeople;
        private Label LabelNewsletter;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonSend;
        private RockPillButton ButtonClose;
        private RockPillButton ButtonAddOption;
        private RockPillButton ButtonRemoveOption;

        /// <summary>
        /// Disposes the component container if one was created, then the form itself.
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
        /// Builds the controls and wires their handlers. Because the ComboKind and ComboAudience
        /// handlers are attached here, setting their indexes in the constructor already runs
        /// ShowKind and ShowAudience.
        /// </summary>
        private void InitializeComponent()
        {
            ButtonHelp = new RockPillButton();
            ButtonSave = new RockPillButton();
            ButtonSend = new RockPillButton();
            ButtonClose = new RockPillButton();
            ButtonAddOption = new RockPillButton();
            ButtonRemoveOption = new RockPillButton();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardPoll = new RockCardPanel();
            LabelQuestion = new Label();
            TextQuestion = new TextBox();
            LabelKind = new Label();
            ComboKind = new ComboBox();
            CheckIncludeMaybe = new RockToggle();
            LabelOption = new Label();
            TextOption = new TextBox();
            ListOptions = new ListBox();
            CheckCloseDate = new RockToggle();
            DateClose = new DateTimePicker();
            LabelAudience = new Label();
            ComboAudience = new ComboBox();
            ComboTarget = new ComboBox();
            ListPeople = new LargeCheckListBox();
            LabelNewsletter = new Label();
            RockBottomBar = new RockBottomBar();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardPoll.SuspendLayout();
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
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1184, 64);
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.EmailPoll_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(914, 40);
            LabelPageTitle.Text = Strings.EmailPoll_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardPoll);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            //
            // CardPoll
            //
            CardPoll.BackColor = RockTheme.Card;
            CardPoll.Controls.Add(LabelQuestion);
            CardPoll.Controls.Add(TextQuestion);
            CardPoll.Controls.Add(LabelKind);
            CardPoll.Controls.Add(ComboKind);
            CardPoll.Controls.Add(CheckIncludeMaybe);
            CardPoll.Controls.Add(LabelOption);
            CardPoll.Controls.Add(TextOption);
            CardPoll.Controls.Add(ButtonAddOption);
            CardPoll.Controls.Add(ButtonRemoveOption);
            CardPoll.Controls.Add(ListOptions);
            CardPoll.Controls.Add(CheckCloseDate);
            CardPoll.Controls.Add(DateClose);
            CardPoll.Controls.Add(LabelAudience);
            CardPoll.Controls.Add(ComboAudience);
            CardPoll.Controls.Add(ComboTarget);
            CardPoll.Controls.Add(ListPeople);
            CardPoll.Controls.Add(LabelNewsletter);
            CardPoll.Dock = DockStyle.Fill;
            CardPoll.Name = "CardPoll";
            //
            // LabelQuestion
            //
            LabelQuestion.Font = new Font("Segoe UI", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LabelQuestion.ForeColor = RockTheme.Label;
            LabelQuestion.Location = new Point(16, 12);
            LabelQuestion.Name = "LabelQuestion";
            LabelQuestion.Size = new Size(280, 32);
            LabelQuestion.Text = Strings.EmailPoll_LabelQuestion_Text;
            //
            // TextQuestion
            //
            TextQuestion.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextQuestion.Location = new Point(16, 48);
            TextQuestion.Name = "TextQuestion";
            TextQuestion.Size = new Size(1120, 36);
            TextQuestion.TabIndex = 0;
            //
            // LabelKind
            //
            LabelKind.Font = new Font("Segoe UI", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LabelKind.ForeColor = RockTheme.Label;
            LabelKind.Location = new Point(16, 96);
            LabelKind.Name = "LabelKind";
            LabelKind.Size = new Size(280, 32);
            LabelKind.Text = Strings.EmailPoll_LabelKind_Text;
            //
            // ComboKind
            //
            ComboKind.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboKind.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboKind.Location = new Point(16, 132);
            ComboKind.Name = "ComboKind";
            ComboKind.Size = new Size(280, 36);
            ComboKind.TabIndex = 1;
            ComboKind.SelectedIndexChanged += ComboKind_SelectedIndexChanged;
            //
            // CheckIncludeMaybe
            //
            CheckIncludeMaybe.AutoSize = false;
            CheckIncludeMaybe.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckIncludeMaybe.ForeColor = RockTheme.Label;
            CheckIncludeMaybe.Location = new Point(320, 124);
            CheckIncludeMaybe.Name = "CheckIncludeMaybe";
            CheckIncludeMaybe.Size = new Size(280, 48);
            CheckIncludeMaybe.Text = Strings.EmailPoll_IncludeMaybe;
            //
            // LabelOption
            //
            LabelOption.Font = new Font("Segoe UI", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LabelOption.ForeColor = RockTheme.Label;
            LabelOption.Location = new Point(16, 184);
            LabelOption.Name = "LabelOption";
            LabelOption.Size = new Size(280, 32);
            LabelOption.Text = Strings.EmailPoll_LabelOption_Text;
            //
            // TextOption
            //
            TextOption.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextOption.Location = new Point(16, 220);
            TextOption.Name = "TextOption";
            TextOption.Size = new Size(620, 36);
            TextOption.TabIndex = 2;
            //
            // ButtonAddOption
            //
            ButtonAddOption.BackColor = RockTheme.Card;
            ButtonAddOption.CenterText = true;
            ButtonAddOption.FlatStyle = FlatStyle.Flat;
            ButtonAddOption.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAddOption.ForeColor = RockTheme.Header;
            ButtonAddOption.IsLight = true;
            ButtonAddOption.Location = new Point(652, 214);
            ButtonAddOption.Name = "ButtonAddOption";
            ButtonAddOption.Size = new Size(160, 48);
            ButtonAddOption.TabIndex = 3;
            ButtonAddOption.Text = Strings.EmailPoll_ButtonAddOption_Text;
            ButtonAddOption.UseVisualStyleBackColor = false;
            ButtonAddOption.Click += ButtonAddOption_Click;
            //
            // ButtonRemoveOption
            //
            ButtonRemoveOption.BackColor = RockTheme.Card;
            ButtonRemoveOption.CenterText = true;
            ButtonRemoveOption.FlatStyle = FlatStyle.Flat;
            ButtonRemoveOption.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonRemoveOption.ForeColor = RockTheme.Header;
            ButtonRemoveOption.IsLight = true;
            ButtonRemoveOption.Location = new Point(828, 214);
            ButtonRemoveOption.Name = "ButtonRemoveOption";
            ButtonRemoveOption.Size = new Size(200, 48);
            ButtonRemoveOption.TabIndex = 4;
            ButtonRemoveOption.Text = Strings.EmailPoll_ButtonRemoveOption_Text;
            ButtonRemoveOption.UseVisualStyleBackColor = false;
            ButtonRemoveOption.Click += ButtonRemoveOption_Click;
            //
            // ListOptions
            //
            ListOptions.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ListOptions.IntegralHeight = false;
            ListOptions.Location = new Point(16, 276);
            ListOptions.Name = "ListOptions";
            ListOptions.Size = new Size(1120, 100);
            ListOptions.TabIndex = 5;
            //
            // CheckCloseDate
            //
            CheckCloseDate.AutoSize = false;
            CheckCloseDate.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckCloseDate.ForeColor = RockTheme.Label;
            CheckCloseDate.Location = new Point(16, 388);
            CheckCloseDate.Name = "CheckCloseDate";
            CheckCloseDate.Size = new Size(280, 48);
            CheckCloseDate.Text = Strings.EmailPoll_SetCloseDate;
            CheckCloseDate.CheckedChanged += CheckCloseDate_CheckedChanged;
            //
            // DateClose
            //
            DateClose.Enabled = false;
            DateClose.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            DateClose.Format = DateTimePickerFormat.Short;
            DateClose.Location = new Point(320, 396);
            DateClose.Name = "DateClose";
            DateClose.Size = new Size(280, 36);
            DateClose.TabIndex = 6;
            //
            // LabelAudience
            //
            LabelAudience.Font = new Font("Segoe UI", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LabelAudience.ForeColor = RockTheme.Label;
            LabelAudience.Location = new Point(16, 448);
            LabelAudience.Name = "LabelAudience";
            LabelAudience.Size = new Size(280, 32);
            LabelAudience.Text = Strings.EmailPoll_LabelAudience_Text;
            //
            // ComboAudience
            //
            ComboAudience.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboAudience.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboAudience.Location = new Point(16, 484);
            ComboAudience.Name = "ComboAudience";
            ComboAudience.Size = new Size(340, 36);
            ComboAudience.TabIndex = 7;
            ComboAudience.SelectedIndexChanged += ComboAudience_SelectedIndexChanged;
            //
            // ComboTarget
            //
            ComboTarget.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboTarget.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboTarget.Location = new Point(372, 484);
            ComboTarget.Name = "ComboTarget";
            ComboTarget.Size = new Size(400, 36);
            ComboTarget.TabIndex = 8;
            //
            // ListPeople
            //
            ListPeople.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ListPeople.IntegralHeight = false;
            ListPeople.ItemHeight = 44;
            ListPeople.Location = new Point(16, 536);
            ListPeople.Name = "ListPeople";
            ListPeople.Size = new Size(1120, 180);
            ListPeople.TabIndex = 9;
            //
            // LabelNewsletter
            //
            LabelNewsletter.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelNewsletter.ForeColor = RockTheme.Label;
            LabelNewsletter.Location = new Point(16, 724);
            LabelNewsletter.Name = "LabelNewsletter";
            LabelNewsletter.Size = new Size(1120, 64);
            LabelNewsletter.Text = Strings.EmailPoll_NewsletterNote;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Controls.Add(ButtonSend);
            RockBottomBar.Controls.Add(ButtonSave);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1184, 72);
            //
            // ButtonHelp
            //
            ButtonHelp.BackColor = RockTheme.Header;
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(876, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.TabStop = false;
            ButtonHelp.Text = Strings.EmailPoll_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // ButtonSave
            //
            ButtonSave.BackColor = RockTheme.Header;
            ButtonSave.CenterText = true;
            ButtonSave.FlatStyle = FlatStyle.Flat;
            ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSave.ForeColor = RockTheme.Header;
            ButtonSave.IsLight = true;
            ButtonSave.Location = new Point(16, 12);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.Size = new Size(200, 48);
            ButtonSave.TabIndex = 1;
            ButtonSave.Text = Strings.EmailPoll_ButtonSave_Text;
            ButtonSave.UseVisualStyleBackColor = false;
            ButtonSave.Click += ButtonSave_Click;
            //
            // ButtonSend
            //
            ButtonSend.BackColor = RockTheme.Header;
            ButtonSend.CenterText = true;
            ButtonSend.FlatStyle = FlatStyle.Flat;
            ButtonSend.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSend.ForeColor = Color.White;
            ButtonSend.IsPrimary = true;
            ButtonSend.Location = new Point(228, 12);
            ButtonSend.Name = "ButtonSend";
            ButtonSend.Size = new Size(200, 48);
            ButtonSend.TabIndex = 2;
            ButtonSend.Text = Strings.EmailPoll_ButtonSend_Text;
            ButtonSend.UseVisualStyleBackColor = false;
            ButtonSend.Click += ButtonSend_Click;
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
            ButtonClose.Location = new Point(1008, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.TabIndex = 3;
            ButtonClose.Text = Strings.EmailPoll_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            //
            // FormEmailPoll
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(1184, 960);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = TextQuestion;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormEmailPoll";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.EmailPoll_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardPoll.ResumeLayout(false);
            CardPoll.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// One group or team in ComboTarget. ToString returns the label, so the combo shows names
        /// while code reads Id.
        /// </summary>
        private sealed class NamedId
        {
            public NamedId(int id, string label)
            {
                Id = id;
                Label = label;
            }

            public int Id { get; }
            public string Label { get; }
            public override string ToString() => Label;
        }

        // One person as the list shows him: name and email.
        private sealed class PersonRow
        {
            /// <summary>
            /// Wraps the person copy built in LoadChoices, which Candidates returns as it stands.
            /// </summary>
            public PersonRow(EmailPollPerson person)
            {
                Person = person;
            }

            public EmailPollPerson Person { get; }

            /// <summary>
            /// The list shows the name, two spaces, then the address.
            /// </summary>
            public override string ToString() => Person.Name + "  " + Person.Email;
        }
    }
}
