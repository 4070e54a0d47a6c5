/*
 * Lets a user edit the settings for clerk documents and meeting preparation, spread over tabbed
 * pages: document types, recipients, duties, meeting kinds, agenda templates and the Granola
 * options. Each tab reads from and writes to the shared ClerkDocumentsDatabase.Instance. The Load
 * handler first hooks the hosting form and then runs Reload, which refills every tab in a fixed
 * order and turns any failure into a logged error plus a status message. While lists are being
 * refilled, the _filling flag stops selection handlers from reacting. Pending Granola edits are
 * tied to the host form's hide and close events, so they are written before the window goes away.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo;
using PrineZo.CustomControls;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Settings for clerk documents and meeting preparation: document types, recipients, duties,
    /// meeting kinds, agenda templates and the Granola options. Writes through <c>ClerkDocumentsDatabase</c>.
    /// </summary>
    public partial class ClerkDocumentsSettingsControl : UserControl
    {
        /// <summary>
        /// Set while combo boxes are refilled or reselected in code, so that the selection-change
        /// handlers skip their work and ShowTemplateItems is not run once per assigned index.
        /// </summary>
        private bool _filling;
        private bool _syncingDate;
        /// <summary>
        /// Guards the due-year box: the first Reload sets it to the current year, and later reloads
        /// leave the user's value alone.
        /// </summary>
        private bool _yearReady;
        private bool _granolaLoaded;
        private bool _granolaDirty;
        /// <summary>
        /// Starts true and, together with _granolaLoaded and _granolaDirty, is passed to
        /// ClerkDocumentsAccess.SaveGranolaOnClose, which decides whether a pending Granola edit
        /// may be written.
        /// </summary>
        private bool _loadingGranola = true;

        private IContainer components;
        private ToolTip ToolTipSettings;
        private TabControl TabsClerk;
        private TabPage TabTypes;
        private Label LabelTypesIntro;
        private ListBox ListTypes;
        private Label LabelTypeName;
        private TextBox TextTypeName;
        private Label LabelTypeCode;
        private CheckBox CheckRequiresMeeting;
        private CheckBox CheckIsMeetingKind;
        private CheckBox CheckRequiresMember;
        private Label LabelTypeSort;
        private NumericUpDown NumericTypeSort;
        private CheckBox CheckTypeActive;
        private RockPillButton ButtonAddType;
        private RockPillButton ButtonSaveType;
        private RockPillButton ButtonDeactivateType;
        private Label LabelTypeStatus;
        private Label LabelAttachmentCap;
        private NumericUpDown NumericAttachmentCap;
        private TabPage TabRecipients;
        private Label LabelRecipientsIntro;
        private ComboBox ComboRecipientType;
        private Label LabelRecipientList;
        private ListBox ListRecipients;
        private Label LabelSlot;
        private TextBox TextSlot;
        private PersonNameContactControl PersonRecipient;
        private Label LabelRecipientRole;
        private ComboBox ComboRecipientRole;
        private Label LabelRecipientTeam;
        private ComboBox ComboRecipientTeam;
        private Label LabelRecipientEmail;
        private TextBox TextRecipientEmail;
        private Label LabelRecipientKind;
        private ComboBox ComboRecipientKind;
        private RockPillButton ButtonAddRecipient;
        private RockPillButton ButtonSaveRecipient;
        private RockPillButton ButtonRemoveRecipient;
        private Label LabelRecipientStatus;
        private TabPage TabDuties;
        private Label LabelDutiesIntro;
        private ListBox ListDuties;
        private Label LabelDutyName;
        private TextBox TextDutyName;
        private Label LabelDutyType;
        private ComboBox ComboDutyType;
        private Label LabelRecurrence;
        private ComboBox ComboRecurrence;
        private MonthCalendar CalendarDue;
        private Label LabelDueYear;
        private NumericUpDown NumericDueYear;
        private Label LabelDueNote;
        private Label LabelDutySort;
        private NumericUpDown NumericDutySort;
        private CheckBox CheckDutyActive;
        private RockPillButton ButtonAddDuty;
        private RockPillButton ButtonSaveDuty;
        private RockPillButton ButtonRemoveDuty;
        private Label LabelDutyStatus;
        private TabPage TabGranola;
        private Label LabelGranolaIntro;
        private Label LabelGranolaKey;
        private TextBox TextGranolaKey;
        private Label LabelGranolaKeyState;
        private RockPillButton ButtonGranolaTest;
        private RockPillButton ButtonGranolaReplace;
        private RockPillButton ButtonGranolaRemove;
        private Label LabelGranolaFolder;
        private TextBox TextGranolaFolder;
        private CheckBox CheckGranolaTranscript;
        private Label LabelGranolaStatus;
        private TabPage TabMeetingKinds;
        private Label LabelKindsIntro;
        private ListBox ListMeetingKinds;
        private Label LabelKindQuorum;
        private ComboBox ComboKindQuorum;
        private NumericUpDown NumericKindQuorum;
        private Label LabelKindPlace;
        private TextBox TextKindPlace;
        private Label LabelKindTime;
        private DateTimePicker PickerKindTime;
        private Label LabelKindCalendar;
        private TextBox TextKindCalendar;
        private RockPillButton ButtonSaveKind;
        private Label LabelKindStatus;
        private TabPage TabAgenda;
        private Label LabelAgendaIntro;
        private Label LabelTemplate;
        private ComboBox ComboTemplate;
        private Label LabelAssign;
        private ComboBox ComboKindTemplate;
        private Label LabelCopy;
        private TextBox TextTemplateName;
        private RockPillButton ButtonTemplateCopy;
        private ListBox ListTemplateItems;
        private RockPillButton ButtonTemplateUp;
        private RockPillButton ButtonTemplateDown;
        private RockPillButton ButtonTemplateAdd;
        private RockPillButton ButtonTemplateRemove;
        private Label LabelSection;
        private ComboBox ComboItemSection;
        private Label LabelStanding;
        private ComboBox ComboItemStanding;
        private CheckBox CheckItemAlways;
        private Label LabelCustom;
        private TextBox TextCustomItem;
        private RockPillButton ButtonSaveTemplateItem;
        private Label LabelSteps;
        private CheckBox CheckStepMinutes;
        private CheckBox CheckStepAgenda;
        private CheckBox CheckStepReports;
        private CheckBox CheckStepSignIn;
        private CheckBox CheckStepNotice;
        private CheckBox CheckStepQuorum;
        private Label LabelNotice;
        private NumericUpDown NumericNoticeDays;
        private Label LabelVoteDefault;
        private ComboBox ComboDefaultVote;
        private RockPillButton ButtonSaveAgenda;
        private Label LabelAgendaStatus;
        private Label LabelMotionReader;
        private ComboBox ComboMotionReader;
        private Label LabelReaderNote;

        /// <summary>
        /// Builds the designer controls, then applies tooltips, mnemonics and the shared
        /// action-button face and white text. It also fills the fixed quorum and agenda choice
        /// lists. The quorum combo gets code 0 (count) and code 1 (percent), with count selected,
        /// and the meeting time defaults to today plus 18 hours, so a control built on any day
        /// starts at 18:00.
        /// </summary>
        public ClerkDocumentsSettingsControl()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            ButtonAddType.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonSaveType.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonAddRecipient.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonSaveRecipient.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonAddDuty.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonSaveDuty.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonSaveKind.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonSaveKind.ForeColor = Color.White;
            ComboKindQuorum.Items.Clear();
            ComboKindQuorum.Items.Add(new KindQuorumChoice(0, Strings.Get("ClerkMeet_QuorumCount")));
            ComboKindQuorum.Items.Add(new KindQuorumChoice(1, Strings.Get("ClerkMeet_QuorumPercent")));
            ComboKindQuorum.SelectedIndex = 0;
            PickerKindTime.Value = DateTime.Today.AddHours(18);
            ButtonAddType.ForeColor = Color.White;
            ButtonSaveType.ForeColor = Color.White;
            ButtonAddRecipient.ForeColor = Color.White;
            ButtonSaveRecipient.ForeColor = Color.White;
            ButtonAddDuty.ForeColor = Color.White;
            ButtonSaveDuty.ForeColor = Color.White;
            ButtonGranolaReplace.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonGranolaReplace.ForeColor = Color.White;
            // Wired in code instead of in the designer file, so the folder box feeds the Granola
            // handler from construction onward.
            TextGranolaFolder.TextChanged += TextGranolaFolder_TextChanged;
            PrepareAgendaSettings();
        }

        /// <summary>
        /// Refills every tab from the database; it can be called again whenever the data must be
        /// re-read.
        /// </summary>
        public void Reload()
        {
            // In the designer there is no database, so nothing is loaded.
            if (Designing())
            {
                return;
            }
            // The steps run in order and share one catch. If any step throws, for example
            // ReloadTypes, the steps after it are skipped and the types tab shows the
            // database-unavailable message.
            try
            {
                // The recipient person control is set to names-only mode and its people lookup is
                // started before the role and team lists are filled.
                PersonRecipient.NamesOnly = true;
                PersonRecipient.ShowPreferred = false;
                PersonRecipient.StartPeopleLookup(null, true);
                EnsureRoleAndTeamLists();
                if (!_yearReady)
                {
                    NumericDueYear.Value = DateTime.Today.Year;
                    _yearReady = true;
                }
                // Recurrence and kind lists are filled before the type, duty and meeting-kind
                // lists are reloaded, and the reloads are called with null.
                FillRecurrence();
                FillKinds();
                ReloadTypes(null);
                ReloadDuties(null);
                ReloadMeetingKinds(null);
                ReloadAgendaSettings();
                LoadAttachmentCap();
                LoadGranola();
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("Clerk settings could not be loaded.", error);
                LabelTypeStatus.Text = Strings.Get("ClerkDoc_DatabaseUnavailable");
            }
        }

        /// <summary>
        /// Hooks the host form before reloading, so that a Granola edit made after this point can
        /// be saved when that form hides or closes.
        /// </summary>
        private void ClerkDocumentsSettingsControl_Load(object sender, EventArgs e)
        {
            AttachGranolaHost();
            Reload();
        }

        /// <summary>
        /// The form whose FormClosing and VisibleChanged events are subscribed, and whether that
        /// form has been seen visible since it was last hidden.
        /// </summary>
        private Form _granolaHost;
        private bool _granolaHostSeen;

        // Follows the hosting window so pending Granola edits can be saved when it hides or closes.
        private void AttachGranolaHost()
        {
            // FindForm returns null while the control has no parent form. In that case the old
            // subscriptions are dropped and nothing new is hooked.
            var host = FindForm();
            // Calling this again with the same form returns early, so the handlers are never
            // subscribed twice and a save never runs twice.
            if (ReferenceEquals(host, _granolaHost))
            {
                return;
            }
            // Handlers on a previous host are removed first, so hiding or closing that form no
            // longer triggers saves from this control.
            if (_granolaHost != null)
            {
                _granolaHost.FormClosing -= GranolaHost_FormClosing;
                _granolaHost.VisibleChanged -= GranolaHost_VisibleChanged;
            }
            _granolaHost = host;
            if (_granolaHost == null)
            {
                return;
            }
            // Starts from the form's current visibility. A form that is already shown therefore
            // counts as seen, and its first hide saves.
            _granolaHostSeen = _granolaHost.Visible;
            _granolaHost.FormClosing += GranolaHost_FormClosing;
            _granolaHost.VisibleChanged += GranolaHost_VisibleChanged;
        }

        private void GranolaHost_FormClosing(object sender, FormClosingEventArgs e)
        {
            SavePendingGranola();
        }

        // Showing the window may reload the Granola options; hiding a window that has been seen
        // saves any pending edit first.
        private void GranolaHost_VisibleChanged(object sender, EventArgs e)
        {
            // Runs only while a host is attached.
            if (_granolaHost == null)
            {
                return;
            }
            if (_granolaHost.Visible)
            {
                // On the first show after construction or after a hide, the first argument is
                // true. ClerkDocumentsAccess.ReloadGranolaOnShow combines it with _granolaLoaded
                // to decide whether LoadGranola runs again.
                var reload = ClerkDocumentsAccess.ReloadGranolaOnShow(!_granolaHostSeen, _granolaLoaded);
                _granolaHostSeen = true;
                if (reload && !Designing())
                {
                    LoadGranola();
                }
            }
            else
            {
                // A hide that comes before any show is ignored, so no save runs for a window that
                // was never visible.
                if (!_granolaHostSeen)
                {
                    return;
                }
                // Clearing the flag makes the next show count as a first show again. For example,
                // hide, then show, passes true to ReloadGranolaOnShow.
                _granolaHostSeen = false;
                SavePendingGranola();
            }
        }

        /// <summary>
        /// Writes an unsaved Granola edit when the hosting window hides or closes.
        /// </summary>
        public void SavePendingGranola()
        {
            // Nothing loaded, nothing edited, or a role that cannot save: leave the stored options in
            // place rather than write blanks over them.
            if (!ClerkDocumentsAccess.SaveGranolaOnClose(_loadingGranola, _granolaLoaded, _granolaDirty,
                    MayEditGranola()))
            {
                return;
            }
            // The false argument is passed as given to the shared Granola save routine.
            SaveGranolaOptions(false);
        }

        /// <summary>
        /// Fills the fixed agenda lists once, from the constructor. The remove button gets its own
        /// face colour; the two save buttons share the face used elsewhere.
        /// </summary>
        private void PrepareAgendaSettings()
        {
            ButtonSaveAgenda.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonSaveAgenda.ForeColor = Color.White;
            ButtonSaveTemplateItem.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonSaveTemplateItem.ForeColor = Color.White;
            ButtonTemplateRemove.SetChromeFace(Color.FromArgb(220, 38, 38));
            ButtonTemplateRemove.ForeColor = Color.White;
            ComboItemSection.Items.Clear();
            // Adds ten section entries, codes 0 through 9. SelectSection later matches stored
            // sections against these codes.
            for (var section = 0; section <= 9; section++)
            {
                ComboItemSection.Items.Add(new AgendaSectionChoice(section));
            }
            ComboItemStanding.Items.Clear();
            // Standing codes 0 to 2 map to the resource keys shown. SelectStanding and
            // ButtonSaveTemplateItem use the same codes in both directions.
            ComboItemStanding.Items.Add(new AgendaStandingChoice(0, "ClerkAgenda_StandingNone"));
            ComboItemStanding.Items.Add(new AgendaStandingChoice(1, "ClerkAgenda_StandingMinutes"));
            ComboItemStanding.Items.Add(new AgendaStandingChoice(2, "ClerkAgenda_StandingFinancial"));
            ComboDefaultVote.Items.Clear();
            // The vote-method and motion-reader combos reuse AgendaStandingChoice as a
            // code-and-key pair. Each combo starts on code 0 until the stored config is applied.
            ComboDefaultVote.Items.Add(new AgendaStandingChoice(0, "ClerkAgenda_MethodHands"));
            ComboDefaultVote.Items.Add(new AgendaStandingChoice(1, "ClerkAgenda_MethodVoice"));
            ComboDefaultVote.Items.Add(new AgendaStandingChoice(2, "ClerkAgenda_MethodStanding"));
            ComboDefaultVote.Items.Add(new AgendaStandingChoice(3, "ClerkAgenda_MethodBallot"));
            ComboDefaultVote.SelectedIndex = 0;
            ComboMotionReader.Items.Clear();
            ComboMotionReader.Items.Add(new AgendaStandingChoice(0, "ClerkClose_ReaderRules"));
            ComboMotionReader.Items.Add(new AgendaStandingChoice(1, "ClerkClose_ReaderLocal"));
            ComboMotionReader.Items.Add(new AgendaStandingChoice(2, "ClerkClose_ReaderOnline"));
            ComboMotionReader.SelectedIndex = 0;
        }

        /// <summary>
        /// Refills the template, meeting-kind and prep-step controls from the database. _filling
        /// stays set throughout, and the finally block clears it even when a read throws.
        /// </summary>
        private void ReloadAgendaSettings()
        {
            _filling = true;
            try
            {
                ComboTemplate.Items.Clear();
                foreach (var template in ClerkDocumentsDatabase.Instance.ListAgendaTemplates())
                {
                    ComboTemplate.Items.Add(new AgendaTemplateChoice(template));
                }
                if (ComboTemplate.Items.Count > 0)
                {
                    // The first template is a fallback. The loop below replaces it with the
                    // template stored for the first meeting kind when one matches.
                    ComboTemplate.SelectedIndex = 0;
                }
                ComboKindTemplate.Items.Clear();
                foreach (var type in ClerkDocumentsDatabase.Instance.ListTypes())
                {
                    // Only types that are both meeting kinds and active can have a template
                    // assigned here.
                    if (type.IsMeetingKind && type.IsActive)
                    {
                        ComboKindTemplate.Items.Add(new AgendaKindChoice(type));
                    }
                }
                if (ComboKindTemplate.Items.Count > 0)
                {
                    ComboKindTemplate.SelectedIndex = 0;
                    var firstKind = (AgendaKindChoice)ComboKindTemplate.Items[0];
                    // For example, if the first kind's stored template id equals that of the third
                    // combo entry, index 2 is selected. With no match, index 0 stays.
                    var storedTemplateId = ClerkDocumentsDatabase.Instance.ReadKindTemplate(firstKind.Type.TypeId);
                    for (var index = 0; index < ComboTemplate.Items.Count; index++)
                    {
                        var choice = ComboTemplate.Items[index] as AgendaTemplateChoice;
                        if (choice != null && choice.Row.TemplateId == storedTemplateId)
                        {
                            ComboTemplate.SelectedIndex = index;
                            break;
                        }
                    }
                }
                var config = ClerkDocumentsDatabase.Instance.ReadPrepConfig();
                CheckStepMinutes.Checked = config.Minutes;
                CheckStepAgenda.Checked = config.Agenda;
                CheckStepReports.Checked = config.Reports;
                CheckStepSignIn.Checked = config.SignIn;
                CheckStepNotice.Checked = config.Notice;
                CheckStepQuorum.Checked = config.Quorum;
                // A negative stored notice-day count is shown as 0; a stored -3, for instance,
                // appears as 0.
                NumericNoticeDays.Value = config.NoticeDays < 0 ? 0 : config.NoticeDays;
                // Stored codes that are not in the combo leave its current selection unchanged
                // (see SelectStanding).
                SelectStanding(ComboDefaultVote, config.DefaultVoteMethod);
                SelectStanding(ComboMotionReader, config.MotionReader);
                // Called directly because _filling suppressed ComboTemplate_SelectedIndexChanged
                // while the index was set above.
                ShowTemplateItems();
            }
            finally
            {
                _filling = false;
            }
        }

        private void ComboTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_filling)
            {
                return;
            }
            ShowTemplateItems();
        }

        /// <summary>
        /// Choosing a meeting kind shows the template stored for it. When no template in the combo
        /// matches the stored id, both the template combo and the item list stay as they were.
        /// </summary>
        private void ComboKindTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_filling)
            {
                return;
            }
            var kind = ComboKindTemplate.SelectedItem as AgendaKindChoice;
            if (kind == null)
            {
                return;
            }
            var templateId = ClerkDocumentsDatabase.Instance.ReadKindTemplate(kind.Type.TypeId);
            for (var index = 0; index < ComboTemplate.Items.Count; index++)
            {
                var choice = ComboTemplate.Items[index] as AgendaTemplateChoice;
                if (choice != null && choice.Row.TemplateId == templateId)
                {
                    // The flag is raised around the assignment so that the template handler does
                    // not also refresh. The list is then refreshed exactly once, on the next line.
                    _filling = true;
                    ComboTemplate.SelectedIndex = index;
                    _filling = false;
                    ShowTemplateItems();
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the selected item's stored values into the editors. A null selection, including
        /// the one caused when ShowTemplateItems clears the list, is ignored.
        /// </summary>
        private void ListTemplateItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            var choice = ListTemplateItems.SelectedItem as TemplateItemChoice;
            if (choice == null)
            {
                return;
            }
            SelectSection(choice.Item.Section);
            SelectStanding(ComboItemStanding, choice.Item.Standing);
            CheckItemAlways.Checked = choice.Item.AlwaysShow;
            TextCustomItem.Text = choice.Item.CustomLabel;
            // For items in sections 5 and 8, the always-show box is shown but disabled, so it
            // cannot be changed.
            var fixedSection = choice.Item.Section == 5 || choice.Item.Section == 8;
            CheckItemAlways.Enabled = !fixedSection;
        }

        private void ButtonTemplateUp_Click(object sender, EventArgs e)
        {
            MoveTemplate(true);
        }

        private void ButtonTemplateDown_Click(object sender, EventArgs e)
        {
            MoveTemplate(false);
        }

        /// <summary>
        /// Requires a selected template and non-blank custom text. The text is passed to the
        /// database exactly as typed.
        /// </summary>
        private void ButtonTemplateAdd_Click(object sender, EventArgs e)
        {
            var template = ComboTemplate.SelectedItem as AgendaTemplateChoice;
            if (template == null)
            {
                LabelAgendaStatus.Text = Strings.Get("ClerkMeet_SaveFailed");
                return;
            }
            if (TextCustomItem.Text.Trim().Length == 0)
            {
                LabelAgendaStatus.Text = Strings.Get("ClerkAgenda_NeedCustom");
                return;
            }
            if (ClerkDocumentsDatabase.Instance.AddCustomTemplateItem(template.Row.TemplateId, TextCustomItem.Text))
            {
                // The box is cleared only on success, so a failed add keeps the user's text for
                // another try.
                TextCustomItem.Clear();
                ShowTemplateItems();
                LabelAgendaStatus.Text = Strings.Get("ClerkAgenda_ItemSaved");
                return;
            }
            LabelAgendaStatus.Text = Strings.Get("ClerkMeet_SaveFailed");
        }

        private void ButtonTemplateRemove_Click(object sender, EventArgs e)
        {
            var choice = ListTemplateItems.SelectedItem as TemplateItemChoice;
            if (choice == null)
            {
                LabelAgendaStatus.Text = Strings.Get("ClerkAgenda_NeedItem");
                return;
            }
            // Items that ClerkAgendaRules.StaysOnAgenda reports for their section are refused
            // before the confirmation, so those items never raise a prompt.
            if (ClerkAgendaRules.StaysOnAgenda(choice.Item.Section))
            {
                LabelAgendaStatus.Text = Strings.Get("ClerkAgenda_AlwaysStays");
                return;
            }
            // The dialog caption is the host form's title, or empty while the control has no form.
            if (OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_RemoveAsk"), FindForm()?.Text ?? string.Empty,
                    MessageBoxButtons.YesNo, MessageBoxIcon.None) != DialogResult.Yes)
            {
                return;
            }
            // The list is refreshed only after a successful delete; on failure it keeps its
            // current contents and selection.
            if (!ClerkDocumentsDatabase.Instance.RemoveTemplateItem(choice.Item.ItemId))
            {
                LabelAgendaStatus.Text = Strings.Get("ClerkMeet_SaveFailed");
                return;
            }
            ShowTemplateItems();
        }

        private void ButtonTemplateCopy_Click(object sender, EventArgs e)
        {
            var template = ComboTemplate.SelectedItem as AgendaTemplateChoice;
            if (template == null)
            {
                LabelAgendaStatus.Text = Strings.Get("ClerkMeet_SaveFailed");
                return;
            }
            // The new name is trimmed, so "  Board  " is saved as "Board", and a name of only
            // spaces is refused.
            var name = TextTemplateName.Text.Trim();
            if (name.Length == 0)
            {
                LabelAgendaStatus.Text = Strings.Get("ClerkAgenda_NeedName");
                return;
            }
            // A result above zero counts as success. The full reload then lists the copy, but it
            // resets the template selection to the first kind's stored template instead of the
            // copy.
            if (ClerkDocumentsDatabase.Instance.CopyAgendaTemplate(template.Row.TemplateId, name) > 0)
            {
                ReloadAgendaSettings();
                LabelAgendaStatus.Text = Strings.Get("ClerkAgenda_Copied");
                return;
            }
            LabelAgendaStatus.Text = Strings.Get("ClerkMeet_SaveFailed");
        }

        /// <summary>
        /// Builds a row from the editors, keeping the selected item's ItemId, and saves it. An
        /// item, a section and a standing must all be selected.
        /// </summary>
        private void ButtonSaveTemplateItem_Click(object sender, EventArgs e)
        {
            var choice = ListTemplateItems.SelectedItem as TemplateItemChoice;
            var section = ComboItemSection.SelectedItem as AgendaSectionChoice;
            var standing = ComboItemStanding.SelectedItem as AgendaStandingChoice;
            if (choice == null || section == null || standing == null)
            {
                LabelAgendaStatus.Text = Strings.Get("ClerkAgenda_NeedItem");
                return;
            }
            var item = new ClerkTemplateItemRow
            {
                ItemId = choice.Item.ItemId,
                Section = section.Section,
                Standing = standing.Code,
                AlwaysShow = CheckItemAlways.Checked,
                CustomLabel = TextCustomItem.Text.Trim()
            };
            LabelAgendaStatus.Text = ClerkDocumentsDatabase.Instance.SaveTemplateItem(item)
                ? Strings.Get("ClerkAgenda_ItemSaved")
                : Strings.Get("ClerkMeet_SaveFailed");
            // Runs after success and after failure alike. Because it rebuilds the list, the item
            // selection is lost either way.
            ShowTemplateItems();
        }

        /// <summary>
        /// Saves the prep-step config first. The kind-to-template link is written only if that save
        /// succeeds, so the status reports success only when every attempted write succeeded.
        /// </summary>
        private void ButtonSaveAgenda_Click(object sender, EventArgs e)
        {
            var config = new ClerkPrepConfig
            {
                Minutes = CheckStepMinutes.Checked,
                Agenda = CheckStepAgenda.Checked,
                Reports = CheckStepReports.Checked,
                SignIn = CheckStepSignIn.Checked,
                Notice = CheckStepNotice.Checked,
                Quorum = CheckStepQuorum.Checked,
                NoticeDays = (int)NumericNoticeDays.Value
            };
            var vote = ComboDefaultVote.SelectedItem as AgendaStandingChoice;
            config.DefaultVoteMethod = vote != null ? vote.Code : 0;
            var reader = ComboMotionReader.SelectedItem as AgendaStandingChoice;
            // The selected reader code passes through ClerkAgendaRules.ReaderOrDefault; with
            // nothing selected, 0 is stored.
            config.MotionReader = reader != null ? ClerkAgendaRules.ReaderOrDefault(reader.Code) : 0;
            var saved = ClerkDocumentsDatabase.Instance.SavePrepConfig(config);
            if (saved)
            {
                var kind = ComboKindTemplate.SelectedItem as AgendaKindChoice;
                var template = ComboTemplate.SelectedItem as AgendaTemplateChoice;
                // With no meeting kind or no template selected, only the prep config is saved, and
                // its result alone decides the status.
                if (kind != null && template != null)
                {
                    saved = ClerkDocumentsDatabase.Instance.SetKindTemplate(kind.Type.TypeId, template.Row.TemplateId);
                }
            }
            LabelAgendaStatus.Text = Strings.Get(saved ? "ClerkAgenda_SettingsSaved" : "ClerkMeet_SaveFailed");
        }

        /// <summary>
        /// Always clears first, so with no template selected the item list is left empty.
        /// </summary>
        private void ShowTemplateItems()
        {
            ListTemplateItems.Items.Clear();
            var template = ComboTemplate.SelectedItem as AgendaTemplateChoice;
            if (template == null)
            {
                return;
            }
            foreach (var item in ClerkDocumentsDatabase.Instance.ListTemplateItems(template.Row.TemplateId))
            {
                ListTemplateItems.Items.Add(new TemplateItemChoice(item));
            }
        }

        /// <summary>
        /// Asks the database to move the selected item one place up (true) or down (false) within
        /// the current template. On success it refreshes the list and clears the status; otherwise
        /// it shows the cannot-move message.
        /// </summary>
        private void MoveTemplate(bool up)
        {
            var template = ComboTemplate.SelectedItem as AgendaTemplateChoice;
            var choice = ListTemplateItems.SelectedItem as TemplateItemChoice;
            if (template == null || choice == null)
            {
                LabelAgendaStatus.Text = Strings.Get("ClerkAgenda_NeedItem");
                return;
            }
            if (ClerkDocumentsDatabase.Instance.MoveTemplateItem(template.Row.TemplateId, choice.Item.ItemId, up))
            {
                ShowTemplateItems();
                LabelAgendaStatus.Text = string.Empty;
                return;
            }
            LabelAgendaStatus.Text = Strings.Get("ClerkAgenda_CannotMove");
        }

        /// <summary>
        /// Linear search by section code. A code outside 0 to 9 leaves the current selection
        /// unchanged.
        /// </summary>
        private void SelectSection(int section)
        {
            for (var index = 0; index < ComboItemSection.Items.Count; index++)
            {
                var choice = ComboItemSection.Items[index] as AgendaSectionChoice;
                if (choice != null && choice.Section == section)
                {
                    ComboItemSection.SelectedIndex = index;
                    return;
                }
            }
        }

        /// <summary>
        /// Static so it can work on any combo filled with AgendaStandingChoice entries: standing,
        /// default vote and motion reader. It selects the first entry whose code matches. A code
        /// with no entry, such as 3 in the three-entry standing combo, leaves the previous
        /// selection in place.
        /// </summary>
        private static void SelectStanding(ComboBox combo, int code)
        {
            for (var index = 0; index < combo.Items.Count; index++)
            {
                var choice = combo.Items[index] as AgendaStandingChoice;
                if (choice != null && choice.Code == code)
                {
                    combo.SelectedIndex = index;
                    return;
                }
            }
        }
    }
}
