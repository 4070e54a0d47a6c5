/*
 * Runs the agenda, motion and prepare tabs of the clerk's meeting editor, with most reads and
 * writes going through ClerkDocumentsDatabase.Instance and keyed on _editingMeetingId. Loading a
 * meeting makes sure its agenda exists and fills the agenda list. Picking an agenda item lists
 * that item's motions, and picking a motion fills the motion editor, whose save collects the
 * editor values, quorum figures and vote counts into one ClerkMotionEdit. Printing or emailing the
 * agenda or minutes marks a prep step only after the send reports success, then refreshes the prep
 * checks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO.Compression;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text.Json;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormClerkDocuments : Form
    {
        #region SEED AGENDA AND NOTICE

        private byte[] _pendingReport;
        private bool _noticeMissing;
        private int _noticeTicket;
        private int _closeHeldMeeting;
        private FormClerkDocumentsHelp _help;
        /// <summary>
        /// Readonly, so it can only be assigned in a constructor or field initializer.
        /// </summary>
        private readonly System.Windows.Forms.Timer _keywordTimer;
        private byte[] _mainBytes;
        private bool _minutesBuilt;
        private bool _fillingAttachment;
        private bool _titleTouched;
        private bool _carryover;
        private bool _filling;
        private bool _syncingDate;
        private bool _syncingStart;
        private bool _syncingEnd;
        private bool _yearReady;
        private bool _filterReady;
        private bool _fillingChecklist;
        private bool _savingChecklist;

        #endregion

        #region CONTROLS

        private IContainer components;
        private ToolTip ToolTipClerk;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardIntro;
        private RockTabControl TabsClerk;
        private TabPage TabPageFile;
        private TabPage TabPageFind;
        private TabPage TabPageChecklist;
        private TabPage TabPageMeetings;
        private RockPillButton ButtonMeetingsUpcoming;
        private RockPillButton ButtonMeetingsPast;
        private ListBox ListMeetings;
        private Label LabelMeetingsCalendar;
        private RockPillButton ButtonCalendarAdd;
        private RockPillButton ButtonCalendarDismiss;
        private RockPillButton ButtonCalendarUpdate;
        private RockPillButton ButtonNewMeeting;
        private RockPillButton ButtonLinkEarlier;
        private Label LabelMeetingKind;
        private ComboBox ComboMeetingKind;
        private Label LabelMeetingTitle;
        private TextBox TextMeetingTitle;
        private Label LabelMeetingDate;
        private MonthCalendar CalendarMeetingDate;
        private Label LabelMeetingYear;
        private NumericUpDown NumericMeetingYear;
        private CheckBox CheckMeetingUntil;
        private MonthCalendar CalendarMeetingUntil;
        private Label LabelMeetingUntilYear;
        private NumericUpDown NumericMeetingUntilYear;
        private Label LabelMeetingTime;
        private DateTimePicker PickerMeetingTime;
        private Label LabelMeetingPlace;
        private TextBox TextMeetingPlace;
        private Label LabelMeetingQuorum;
        private ComboBox ComboMeetingQuorum;
        private NumericUpDown NumericMeetingQuorum;
        private Label LabelMeetingQuorumResult;
        private Label LabelMeetingStatus;
        private ComboBox ComboMeetingStatus;
        private Label LabelMeetingRecord;
        private RockPillButton ButtonSaveMeeting;
        private RockTabControl TabsMeeting;
        private TabPage TabPageMeetingDetails;
        private TabPage TabPageMeetingAgenda;
        private TabPage TabPageMeetingMotion;
        private TabPage TabPageMeetingPrep;
        private TabPage TabPageMeetingRoll;
        private TabPage TabPageMeetingClose;
        private RockPillButton ButtonCloseImport;
        private RockPillButton ButtonCloseChoose;
        private RockPillButton ButtonCloseCopy;
        private Label LabelCloseAttendance;
        private ListBox ListCloseSuggestions;
        private ComboBox ComboCloseItem;
        private Label LabelCloseMatch;
        private RockPillButton ButtonCloseConfirm;
        private RockPillButton ButtonCloseRemove;
        private RockPillButton ButtonCloseCorrect;
        private RockPillButton ButtonCloseInformation;
        private RockPillButton ButtonCloseNoAction;
        private RockPillButton ButtonCloseDraft;
        private RockPillButton ButtonCloseMeeting;
        private RockPillButton ButtonCloseFiled;
        private Label LabelCloseStatus;
        private RockPillButton ButtonRollPrint;
        private RockPillButton ButtonRollScan;
        private RockPillButton ButtonRollPhone;
        private RockPillButton ButtonRollAdd;
        private RockPillButton ButtonRollApprove;
        private RockPillButton ButtonRollReopen;
        private RockPillButton ButtonRollPresent;
        private RockPillButton ButtonRollAbsent;
        private RockPillButton ButtonRollUseName;
        private RockPillButton ButtonRollSide;
        private RockPillButton ButtonRollSkip;
        private Label LabelRollSummary;
        private Label LabelRollOcr;
        private ListBox ListRoll;
        private PictureBox PictureRollLine;
        private ComboBox ComboRollPage;
        private ComboBox ComboRollSide;
        private PersonNameContactControl PersonRoll;
        private ListBox ListAgenda;
        private TextBox TextAgendaLine;
        private RockPillButton ButtonAgendaAdd;
        private RockPillButton ButtonAgendaUp;
        private RockPillButton ButtonAgendaDown;
        private RockPillButton ButtonAgendaRemove;
        private RockPillButton ButtonAgendaRefresh;
        private RockPillButton ButtonAgendaPrint;
        private RockPillButton ButtonAgendaEmail;
        private Label LabelMotion;
        private TextBox TextMotion;
        private ListBox ListMotions;
        private Label LabelMadeBy;
        private PersonNameContactControl PersonMotionMade;
        private Label LabelSecondedBy;
        private PersonNameContactControl PersonMotionSecond;
        private CheckBox CheckNoSecond;
        private Label LabelDiscussion;
        private TextBox TextDiscussion;
        private Label LabelVoteMethod;
        private ComboBox ComboVoteMethod;
        private Label LabelVoteResult;
        private ComboBox ComboVoteResult;
        private Label LabelCounts;
        private TextBox TextVotesYes;
        private TextBox TextVotesNo;
        private TextBox TextVotesAbstain;
        private Label LabelReferred;
        private TextBox TextReferred;
        private RockPillButton ButtonSaveMotion;
        private RockPillButton ButtonAddAmendment;
        private Label LabelMotionQuorum;
        private CheckBox CheckPrepMinutes;
        private CheckBox CheckPrepAgenda;
        private CheckBox CheckPrepReports;
        private CheckBox CheckPrepSignIn;
        private CheckBox CheckPrepNotice;
        private CheckBox CheckPrepQuorum;
        private RockPillButton ButtonPrepPrintMinutes;
        private RockPillButton ButtonPrepEmailMinutes;
        private RockPillButton ButtonPrepPrintAgenda;
        private RockPillButton ButtonPrepEmailAgenda;
        private RockPillButton ButtonPrepCheckMail;
        private RockPillButton ButtonPrepAddFile;
        private RockPillButton ButtonPrepUseFile;
        private RockPillButton ButtonPrepSignIn;
        private RockPillButton ButtonPrepCalendar;
        private RockPillButton ButtonPrepConfirmQuorum;
        private RockPillButton ButtonPacketPrint;
        private RockPillButton ButtonPacketEmail;
        private Label LabelPrepNotice;
        private Label LabelPrepReport;
        private Label LabelFindMeeting;
        private ComboBox ComboFindMeeting;
        private FlowLayoutPanel FlowFindActions;
        private Label LabelChecklist;
        private ListView ListChecklist;
        private ColumnHeader ColumnDuty;
        private ColumnHeader ColumnDue;
        private ColumnHeader ColumnStatus;
        private Label LabelMark;
        private ComboBox ComboStatus;
        private Label LabelChecklistStatus;
        private Label LabelIntro;
        private Label LabelType;
        private ComboBox ComboType;
        private Label LabelMeeting;
        private ComboBox TextMeeting;
        private PersonNameContactControl PersonMember;
        private Label LabelTitle;
        private TextBox TextTitle;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonImportGranola;
        private Label LabelStatus;
        private RockPillButton ButtonChooseFile;
        private RockPillButton ButtonAddAttachments;
        private Label LabelFileName;
        private Label LabelDate;
        private MonthCalendar CalendarDate;
        private Label LabelYear;
        private NumericUpDown NumericYear;
        private Label LabelAttachments;
        private ListBox ListAttachments;
        private Label LabelRole;
        private ComboBox ComboRole;
        private Label LabelAttachmentNote;
        private TextBox TextAttachmentLabel;
        private RockPillButton ButtonRemoveAttachment;
        private Label LabelFiled;
        private ListBox ListFiled;
        private RockPillButton ButtonRemove;
        private RockPillButton ButtonDeletePermanent;
        private Label LabelFind;
        private Label LabelKind;
        private ComboBox ComboKind;
        private Label LabelKeyword;
        private TextBox TextKeyword;
        private Label LabelMemberFilter;
        private PersonNameContactControl PersonFilter;
        private Label LabelStart;
        private MonthCalendar CalendarStart;
        private Label LabelYearStart;
        private NumericUpDown NumericYearStart;
        private Label LabelEnd;
        private MonthCalendar CalendarEnd;
        private Label LabelYearEnd;
        private NumericUpDown NumericYearEnd;
        private RockPillButton ButtonOpenPreview;
        private RockPillButton ButtonEmail;
        private RockPillButton ButtonSaveCopy;
        private Label LabelFiles;
        private ListBox ListFiles;
        private Label LabelFindRole;
        private ComboBox ComboFindRole;
        private RockPillButton ButtonAddFiled;
        private RockPillButton ButtonRemoveFiled;
        private RockPillButton ButtonSaveAll;
        private Label LabelFindStatus;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonSettings;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonPrint;
        private RockPillButton ButtonClose;

        #endregion

        #region MEETING STATE

        /// <summary>
        /// Id of the meeting the editor holds; zero or less means no saved meeting, and
        /// LoadMeetingAgenda then clears the agenda side instead of reading the database.
        /// </summary>
        private int _editingMeetingId;
        private int _calendarTicket;
        private CalendarReadKind _calendarRead;
        private ClerkMeetingCache _meetingCache;
        private bool _syncingMeeting;
        private bool _syncingUntil;
        private int? _votingMembers;
        private int _pickedMeetingId;
        private int _phoneCount;
        private int _phoneProbe;
        private bool _rollApproved;
        /// <summary>
        /// When set, the add-agenda-item and save-motion handlers return at once, so nothing is
        /// written to the database.
        /// </summary>
        private bool _screenshotSample;

        #endregion

        #region PREPARE EDITORS

        /// <summary>
        /// Sets up the motion editor: both person pickers show names only, and the vote method and
        /// result combos are rebuilt with fixed integer codes that SelectedVote later reads back
        /// and SaveMotion stores.
        /// </summary>
        private void PrepareAgendaEditors()
        {
            // Mover and seconder use the same settings, so both pickers behave alike.
            PersonMotionMade.NamesOnly = true;
            PersonMotionMade.ShowPreferred = false;
            PersonMotionMade.StartPeopleLookup(null, true);
            PersonMotionSecond.NamesOnly = true;
            PersonMotionSecond.ShowPreferred = false;
            PersonMotionSecond.StartPeopleLookup(null, true);
            // Clearing before adding keeps a repeated call from stacking duplicate choices.
            ComboVoteMethod.Items.Clear();
            ComboVoteMethod.Items.Add(new VoteChoice(0, "ClerkAgenda_MethodHands"));
            ComboVoteMethod.Items.Add(new VoteChoice(1, "ClerkAgenda_MethodVoice"));
            ComboVoteMethod.Items.Add(new VoteChoice(2, "ClerkAgenda_MethodStanding"));
            ComboVoteMethod.Items.Add(new VoteChoice(3, "ClerkAgenda_MethodBallot"));
            // Preselects the method stored as the default in the prep config; SelectVote matches
            // it against the codes 0 to 3 added above.
            SelectVote(ComboVoteMethod, ClerkDocumentsDatabase.Instance.ReadPrepConfig().DefaultVoteMethod);
            // If the stored default matches no choice, nothing is selected, so the first choice
            // (code 0) is used instead of leaving the combo blank.
            if (ComboVoteMethod.SelectedIndex < 0)
            {
                ComboVoteMethod.SelectedIndex = 0;
            }
            // Result codes run 0 to 7, and code 0 is selected below as the starting result for a
            // new motion.
            ComboVoteResult.Items.Clear();
            ComboVoteResult.Items.Add(new VoteChoice(0, "ClerkAgenda_ResultPending"));
            ComboVoteResult.Items.Add(new VoteChoice(1, "ClerkAgenda_ResultCarried"));
            ComboVoteResult.Items.Add(new VoteChoice(2, "ClerkAgenda_ResultFailed"));
            ComboVoteResult.Items.Add(new VoteChoice(3, "ClerkAgenda_ResultTabled"));
            ComboVoteResult.Items.Add(new VoteChoice(4, "ClerkAgenda_ResultPostponed"));
            ComboVoteResult.Items.Add(new VoteChoice(5, "ClerkAgenda_ResultReferred"));
            ComboVoteResult.Items.Add(new VoteChoice(6, "ClerkAgenda_ResultWithdrawn"));
            ComboVoteResult.Items.Add(new VoteChoice(7, "ClerkAgenda_ResultNoSecond"));
            ComboVoteResult.SelectedIndex = 0;
            // Fixed face colors with white text give these buttons their own colors among the pill
            // buttons.
            ButtonSaveMotion.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonSaveMotion.ForeColor = Color.White;
            ButtonPrepUseFile.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonPrepUseFile.ForeColor = Color.White;
            ButtonPrepConfirmQuorum.SetChromeFace(Color.FromArgb(22, 163, 74));
            ButtonPrepConfirmQuorum.ForeColor = Color.White;
            ButtonPrepAddFile.SetChromeFace(Color.FromArgb(124, 58, 237));
            ButtonPrepAddFile.ForeColor = Color.White;
            ButtonAgendaRemove.SetChromeFace(Color.FromArgb(220, 38, 38));
            ButtonAgendaRemove.ForeColor = Color.White;
        }

        #endregion

        #region SEED AGENDA TAB

        /// <summary>
        /// Refreshes the agenda tab for the current meeting, and runs ReloadClose on both paths so
        /// the close tab follows the same meeting.
        /// </summary>
        private void LoadMeetingAgenda()
        {
            // With no saved meeting, the agenda, motion list, notice result and prep report are
            // emptied instead of being read.
            if (_editingMeetingId <= 0)
            {
                ListAgenda.Items.Clear();
                ListMotions.Items.Clear();
                ClearNoticeResult();
                LabelPrepReport.Text = string.Empty;
                ReloadClose();
                return;
            }
            // The meeting's agenda is ensured before listing, so a saved meeting with no agenda
            // rows still gets a list to show.
            ClerkDocumentsDatabase.Instance.EnsureMeetingAgenda(_editingMeetingId);
            ReloadAgendaList();
            // Calendar status is checked only for a saved meeting; the empty branch above skips
            // it.
            CheckMeetingCalendar();
            ReloadClose();
        }

        /// <summary>
        /// Rebuilds the agenda list from the database and keeps the same item selected, matched by
        /// ItemId rather than by position.
        /// </summary>
        private void ReloadAgendaList()
        {
            int selectedId;
            // The selection is read before the list is cleared, since clearing loses it; with
            // nothing selected the id is 0.
            AgendaChoice keep = ListAgenda.SelectedItem as AgendaChoice;
            selectedId = keep != null ? keep.Item.ItemId : 0;
            ListAgenda.Items.Clear();
            foreach (ClerkAgendaItemRow item in ClerkDocumentsDatabase.Instance.ListMeetingAgenda(_editingMeetingId))
            {
                // Add returns the new row's index, which is selected if the row carries the kept
                // id; if that item no longer exists, nothing ends up selected.
                int entry = ListAgenda.Items.Add(new AgendaChoice(item, AgendaLine(item)));
                if (item.ItemId == selectedId)
                {
                    ListAgenda.SelectedIndex = entry;
                }
            }
        }

        /// <summary>
        /// Each change of agenda item starts the motion editor afresh: the editing and parent ids
        /// go to 0, and the motion list is refilled with only the current item's motions.
        /// </summary>
        private void ListAgenda_SelectedIndexChanged(object sender, EventArgs e)
        {
            _editingMotionId = 0;
            _amendmentParentId = 0;
            ListMotions.Items.Clear();
            // The editor is cleared even when no item is selected, so a stale motion never stays
            // on screen under no agenda item.
            ClearMotionEditor();
            AgendaChoice choice = ListAgenda.SelectedItem as AgendaChoice;
            if (choice == null)
            {
                return;
            }
            // All of the meeting's motions are read, and only those whose AgendaItemId matches the
            // chosen item are listed.
            foreach (ClerkMotionRow motion in ClerkDocumentsDatabase.Instance.ListMeetingMotions(_editingMeetingId))
            {
                if (motion.AgendaItemId == choice.Item.ItemId)
                {
                    ListMotions.Items.Add(new MotionChoice(motion));
                }
            }
        }

        /// <summary>
        /// Loads the chosen motion into the editor and records its id and parent id, so a later
        /// save writes back to that motion and keeps its amendment link.
        /// </summary>
        private void ListMotions_SelectedIndexChanged(object sender, EventArgs e)
        {
            MotionChoice choice = ListMotions.SelectedItem as MotionChoice;
            // An empty selection leaves the editor as it is rather than clearing it.
            if (choice == null)
            {
                return;
            }
            ClerkMotionRow motion = choice.Motion;
            _editingMotionId = motion.MotionId;
            // A top-level motion carries whatever ParentMotionId the row holds; an amendment keeps
            // the id of the motion it amends.
            _amendmentParentId = motion.ParentMotionId;
            TextMotion.Text = motion.OriginalText;
            TextDiscussion.Text = motion.Discussion;
            TextReferred.Text = motion.ReferredTo;
            CheckNoSecond.Checked = motion.NoSecond;
            // Counts are shown in invariant format, and a missing count shows as an empty box
            // rather than 0.
            TextVotesYes.Text = motion.VotesYes.HasValue ? motion.VotesYes.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            TextVotesNo.Text = motion.VotesNo.HasValue ? motion.VotesNo.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            TextVotesAbstain.Text = motion.VotesAbstain.HasValue ? motion.VotesAbstain.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            SelectVote(ComboVoteMethod, motion.VoteMethod);
            SelectVote(ComboVoteResult, motion.Result);
            // Each person picker gets both the stored person id and the stored free text, so a
            // name typed without a linked person can still be shown.
            ShowNamedPerson(PersonMotionMade, motion.MadeByPersonId, motion.MadeByText);
            ShowNamedPerson(PersonMotionSecond, motion.SecondedByPersonId, motion.SecondedByText);
        }

        /// <summary>
        /// Adds a manual agenda line to the saved meeting and reloads the list; on failure the
        /// typed text stays in the box and a message is shown.
        /// </summary>
        private void ButtonAgendaAdd_Click(object sender, EventArgs e)
        {
            if (_screenshotSample)
            {
                return;
            }
            if (!RequireSavedMeeting())
            {
                return;
            }
            string line = TextAgendaLine.Text.Trim();
            // A blank or whitespace-only line is stored under the localized new-business label
            // instead of being refused.
            if (line.Length == 0)
            {
                line = Strings.Get("ClerkAgenda_ItemNewBusiness");
            }
            // The input box is cleared only after the database reports success.
            if (ClerkDocumentsDatabase.Instance.AddManualAgendaItem(_editingMeetingId, line))
            {
                TextAgendaLine.Clear();
                ReloadAgendaList();
                return;
            }
            OwnedDialog.ShowMessage(this, Strings.Get("ClerkMeet_SaveFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        private void ButtonAgendaUp_Click(object sender, EventArgs e)
        {
            MoveSelectedAgenda(true);
        }

        private void ButtonAgendaDown_Click(object sender, EventArgs e)
        {
            MoveSelectedAgenda(false);
        }

        /// <summary>
        /// Removes the selected agenda item after three checks in order: something is selected, its
        /// section may leave the agenda, and the user answers Yes.
        /// </summary>
        private void ButtonAgendaRemove_Click(object sender, EventArgs e)
        {
            AgendaChoice choice = ListAgenda.SelectedItem as AgendaChoice;
            if (choice == null)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_NeedItem"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            // Items in sections that ClerkAgendaRules says stay on the agenda are refused before
            // the confirm prompt is shown.
            if (ClerkAgendaRules.StaysOnAgenda(choice.Item.Section))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_AlwaysStays"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            if (OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_RemoveAsk"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.None) != DialogResult.Yes)
            {
                return;
            }
            // The meeting id is passed with the item id, and the list reloads only on success.
            if (ClerkDocumentsDatabase.Instance.RemoveAgendaItem(_editingMeetingId, choice.Item.ItemId))
            {
                ReloadAgendaList();
                return;
            }
            OwnedDialog.ShowMessage(this, Strings.Get("ClerkMeet_SaveFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Reloads the whole tab through LoadMeetingAgenda, which also ensures the agenda rows and
        /// rechecks the calendar and close tab.
        /// </summary>
        private void ButtonAgendaRefresh_Click(object sender, EventArgs e)
        {
            if (!RequireSavedMeeting())
            {
                return;
            }
            LoadMeetingAgenda();
        }

        /// <summary>
        /// Builds the agenda PDF afresh on each click and sends it to the printer.
        /// </summary>
        private void ButtonAgendaPrint_Click(object sender, EventArgs e)
        {
            if (!RequireSavedMeeting())
            {
                return;
            }
            // Prep step 1 is marked done only when printing reports success and a meeting id is
            // set; a cancelled or failed print leaves the step unchanged.
            if (PrintBytes(BuildAgendaPdf(), "agenda.pdf", false) && _editingMeetingId > 0)
            {
                ClerkDocumentsDatabase.Instance.MarkPrepStep(_editingMeetingId, 1, true);
                ReloadPrepChecks();
            }
        }

        /// <summary>
        /// Emails a fresh agenda PDF and, on success, marks the same prep step 1 as the print
        /// button does.
        /// </summary>
        private void ButtonAgendaEmail_Click(object sender, EventArgs e)
        {
            if (!RequireSavedMeeting())
            {
                return;
            }
            if (EmailBytes(BuildAgendaPdf(), "agenda.pdf", Strings.Get("ClerkAgenda_TabAgenda_Text"), "agenda") && _editingMeetingId > 0)
            {
                ClerkDocumentsDatabase.Instance.MarkPrepStep(_editingMeetingId, 1, true);
                ReloadPrepChecks();
            }
        }

        #endregion

        #region SEED MOTION TAB

        /// <summary>
        /// Id of the motion loaded in the editor, 0 when none; sent as MotionId on save, then
        /// replaced by the id SaveMotion returns.
        /// </summary>
        private int _editingMotionId;
        /// <summary>
        /// Parent motion sent as ParentMotionId; set from a loaded motion or by the amendment
        /// button, and zeroed on each agenda item change.
        /// </summary>
        private int _amendmentParentId;

        /// <summary>
        /// Saves the motion editor under the selected agenda item, with the meeting's current
        /// quorum figures and the vote counts attached.
        /// </summary>
        private void ButtonSaveMotion_Click(object sender, EventArgs e)
        {
            if (_screenshotSample)
            {
                return;
            }
            AgendaChoice agendaChoice = ListAgenda.SelectedItem as AgendaChoice;
            if (agendaChoice == null)
            {
                LabelMotionQuorum.Text = Strings.Get("ClerkAgenda_NeedItem");
                return;
            }
            // The wording is trimmed before the empty check and before saving, and the trimmed
            // form is what the held-suggestion match below compares against.
            string wording = TextMotion.Text.Trim();
            if (wording.Length == 0)
            {
                LabelMotionQuorum.Text = Strings.Get("ClerkAgenda_NeedMotion");
                return;
            }
            bool started;
            int? present;
            int? required;
            // Quorum values are read fresh on each save, so a change in attendance after the
            // motion was first entered is picked up.
            ClerkDocumentsDatabase.Instance.TryMeetingQuorum(_editingMeetingId, out started, out present, out required);
            int state = ClerkAgendaRules.QuorumState(started, present, required);
            int? yes = ParseCount(TextVotesYes.Text);
            int? no = ParseCount(TextVotesNo.Text);
            int? abstain = ParseCount(TextVotesAbstain.Text);
            // State 2 brings up the quorum-not-met message, but the save still goes ahead; this is
            // a warning, not a block.
            if (state == 2)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_QuorumNotMet"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            // Counts that CountsExceed rejects against the present figure also give only a
            // warning, and the counts are saved as entered.
            if (ClerkAgendaRules.CountsExceed(yes, no, abstain, present))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_CountsHigh"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            // The vote method and result fall back to code 0 when their combos have no selection.
            ClerkMotionEdit entry = new ClerkMotionEdit
            {
                MotionId = _editingMotionId,
                MeetingId = _editingMeetingId,
                AgendaItemId = agendaChoice.Item.ItemId,
                ParentMotionId = _amendmentParentId,
                OriginalText = wording,
                MadeByPersonId = PersonMotionMade.PersonId,
                MadeByText = PersonMotionMade.DisplayName,
                SecondedByPersonId = PersonMotionSecond.PersonId,
                SecondedByText = PersonMotionSecond.DisplayName,
                NoSecond = CheckNoSecond.Checked,
                Discussion = TextDiscussion.Text,
                VoteMethod = SelectedVote(ComboVoteMethod, 0),
                Result = SelectedVote(ComboVoteResult, 0),
                ReferredTo = TextReferred.Text,
                VotesYes = yes,
                VotesNo = no,
                VotesAbstain = abstain,
                QuorumState = state,
                QuorumVotingPresent = present,
                QuorumNeeded = required
            };
            // On failure the message goes to the quorum label, and the editing id and held
            // suggestions stay as they were.
            int savedId;
            if (!ClerkDocumentsDatabase.Instance.SaveMotion(entry, out savedId))
            {
                LabelMotionQuorum.Text = Strings.Get("ClerkMeet_SaveFailed");
                return;
            }
            _editingMotionId = savedId;
            // After a save, the quorum label shows the quorum sentence for the figures just
            // stored.
            LabelMotionQuorum.Text = QuorumSentence(state, present, required);
            // Held close-tab suggestions whose trimmed wording equals the saved wording, ignoring
            // case, are dropped before ReloadClose runs.
            _closeHeld.RemoveAll(delegate (ClerkMotionSuggestion suggestion)
            {
                return string.Equals(suggestion.Wording.Trim(), wording, StringComparison.OrdinalIgnoreCase);
            });
            // Rerunning the agenda selection handler refreshes the motion list, and as that
            // handler does, it clears the editor and zeroes the motion and parent ids.
            ListAgenda_SelectedIndexChanged(this, EventArgs.Empty);
            ReloadClose();
        }

        /// <summary>
        /// Starts an amendment to the motion in the editor: that motion becomes the parent, and the
        /// editing id goes to 0, so the next save is sent with no motion id of its own.
        /// </summary>
        private void ButtonAddAmendment_Click(object sender, EventArgs e)
        {
            // Needs a motion loaded or just saved; otherwise only the label is set.
            if (_editingMotionId <= 0)
            {
                LabelMotionQuorum.Text = Strings.Get("ClerkAgenda_NeedItem");
                return;
            }
            _amendmentParentId = _editingMotionId;
            _editingMotionId = 0;
            // Only wording, discussion and the three counts are cleared; the people, no-second
            // box, method, result and referral keep their values.
            TextMotion.Clear();
            TextDiscussion.Clear();
            TextVotesYes.Clear();
            TextVotesNo.Clear();
            TextVotesAbstain.Clear();
        }

        #endregion

        #region SEED PREPARE TAB

        /// <summary>
        /// Prints the meeting's minutes file and marks prep step 0 when printing succeeds; with no
        /// minutes file, the prep report label says so.
        /// </summary>
        private void ButtonPrepPrintMinutes_Click(object sender, EventArgs e)
        {
            ClerkDocumentFile file;
            if (!TryMinutesFile(out file))
            {
                LabelPrepReport.Text = Strings.Get("ClerkAgenda_NoMinutes");
                return;
            }
            // A failed or cancelled print returns before the step is marked.
            if (!PrintFile(file, false))
            {
                return;
            }
            ClerkDocumentsDatabase.Instance.MarkPrepStep(_editingMeetingId, 0, true);
            ReloadPrepChecks();
        }

        /// <summary>
        /// Emails the minutes file and, on success, marks the same prep step 0 as printing does.
        /// </summary>
        private void ButtonPrepEmailMinutes_Click(object sender, EventArgs e)
        {
            ClerkDocumentFile file;
            if (!TryMinutesFile(out file))
            {
                LabelPrepReport.Text = Strings.Get("ClerkAgenda_NoMinutes");
                return;
            }
            if (!EmailFile(file, "minutes"))
            {
                return;
            }
            ClerkDocumentsDatabase.Instance.MarkPrepStep(_editingMeetingId, 0, true);
            ReloadPrepChecks();
        }

        /// <summary>
        /// Hands off to the agenda tab's print handler, so it has the same saved-meeting check and
        /// the same mark on prep step 1.
        /// </summary>
        private void ButtonPrepPrintAgenda_Click(object sender, EventArgs e)
        {
            ButtonAgendaPrint_Click(sender, e);
        }

        #endregion
    }
}
