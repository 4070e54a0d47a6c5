/*
 * Supports the clerk form's meeting-close checks and checklist, and applies user rights to its
 * buttons. The close helpers query ClerkDocumentsDatabase for the meeting in _editingMeetingId and
 * turn numeric method and result codes into string keys for Strings.Get. The constructor styles
 * buttons, applies the access rules, wires events and defers list loading to the Load handler.
 * ReloadChecklist fills ListChecklist, and a row selection copies its status into ComboStatus.
 * CommitChecklistMark is called from the dropdown, from focus loss, from tab changes and from
 * closing; it saves through SaveChecklistStatus. The _fillingChecklist and _savingChecklist flags
 * keep these triggers from firing during a rebuild or re-entering during a save.
 */
namespace PrineZo
{
        public partial class FormClerkDocuments : Form
        {
            /// <summary>
            /// Returns true at the first meeting file whose type code is exactly "minutes"
            /// (case-sensitive) and whose note id is non-empty, and false for a meeting with no
            /// such file or no files at all.
            /// </summary>
            bool MeetingHasGranolaMinutes()
            {
                var files = ClerkDocumentsDatabase.Instance.ListMeetingFiles(_editingMeetingId);
                foreach (var file in files)
                    if (string.Equals(file.TypeCode, "minutes", StringComparison.Ordinal)
                        && file.GranolaNoteId.Length > 0)
                        return true;
                return false;
            }
            /// <summary>
            /// Held suggestions in _closeHeld count as unconfirmed, and the database is not read
            /// while any are held; otherwise any stored motion with Confirmed false makes the
            /// result true.
            /// </summary>
            bool HasUnconfirmed()
            {
                if (_closeHeld.Count > 0)
                    return true;
                var motions = ClerkDocumentsDatabase.Instance.ListMeetingMotions(_editingMeetingId);
                foreach (var motion in motions)
                    if (!motion.Confirmed)
                        return true;
                return false;
            }
            /// <summary>
            /// Acts only on a suggestion flagged NoMotion that is tied to a positive agenda item
            /// id. It writes itemType for that item, then reloads the agenda and close lists so the
            /// suggestion list reflects the new type.
            /// </summary>
            void MarkSelectedItem(int itemType)
            {
                var choice = ListCloseSuggestions.SelectedItem as CloseChoice;
                if (choice == null || !choice.NoMotion || choice.AgendaItemId <= 0)
                {
                    LabelCloseStatus.Text = Strings.Get("ClerkClose_NoSuggestion");
                    return;
                }
                // On a failed write, the method returns before either reload, so the lists keep
                // showing the old state next to the failure message.
                if (!ClerkDocumentsDatabase.Instance.SetAgendaItemType(
                        _editingMeetingId, choice.AgendaItemId, itemType))
                {
                    LabelCloseStatus.Text = Strings.Get("ClerkMeet_SaveFailed");
                    return;
                }
                LabelCloseStatus.Text = Strings.Get("ClerkClose_Marked");
                ReloadAgendaList();
                ReloadClose();
            }
            /// <summary>
            /// Returns 0 when nothing is selected, so callers can treat 0 as "no item".
            /// </summary>
            int SelectedCloseItem()
            {
                var choice = ComboCloseItem.SelectedItem as CloseItemChoice;
                return choice == null ? 0 : choice.Item.ItemId;
            }
            /// <summary>
            /// Selects the first AgendaChoice with a matching id; when none matches, the current
            /// selection is left unchanged.
            /// </summary>
            void SelectAgendaItem(int itemId)
            {
                for (var i = 0; i < ListAgenda.Items.Count; i++)
                    if (ListAgenda.Items[i] is AgendaChoice c && c.Item.ItemId == itemId)
                    {
                        ListAgenda.SelectedIndex = i;
                        return;
                    }
            }
            /// <summary>
            /// Reads the meeting's motions from the database on every call, and returns null when
            /// the id is not one of this meeting's motions.
            /// </summary>
            ClerkMotionRow? FindMotion(int motionId)
            {
                foreach (var motion in
                    ClerkDocumentsDatabase.Instance.ListMeetingMotions(_editingMeetingId))
                    if (motion.MotionId == motionId)
                        return motion;
                return null;
            }

            /// <summary>
            /// An out-of-range index yields 0 rather than throwing: -1 from an empty selection
            /// gives 0, and so does index 5 in a five-item list.
            /// </summary>
            static int ItemIdAt(List<ClerkAgendaItemRow> agenda, int index)
            {
                return index < 0 || index >= agenda.Count ? 0 : agenda[index].ItemId;
            }

            /// <summary>
            /// Only the codes 4, 3 and 0 are exempt; every other value, including 1, 2, 5 and
            /// negatives, counts as needing a motion.
            /// </summary>
            static bool NeedsMotion(int itemType)
            {
                return itemType != 4
                    && itemType != 3
                    && itemType != 0;
            }

            /// <summary>
            /// The comparison trims both sides and ignores case, so " Motion to adopt " matches a
            /// stored "motion to adopt" and is reported as already stored.
            /// </summary>
            static bool AlreadyStored(List<ClerkMotionRow> motions, string wording)
            {
                foreach (var motion in motions)
                    if (string.Equals(
                            motion.OriginalText.Trim(), wording.Trim(),
                            StringComparison.OrdinalIgnoreCase))
                        return true;
                return false;
            }

            /// <summary>
            /// Returns a string key, not display text. Codes 1 to 3 map to their own keys, and any
            /// other value, such as 0 or -1, falls to the hands key.
            /// </summary>
            static string MethodKey(int method)
            {
                switch (method)
                {
                    case 1: return "ClerkAgenda_MethodVoice";
                    case 2: return "ClerkAgenda_MethodStanding";
                    case 3: return "ClerkAgenda_MethodBallot";
                    default: return "ClerkAgenda_MethodHands";
                }
            }

            /// <summary>
            /// Codes 1 to 7 map to their own keys; 0, 8 and any other value all give the pending
            /// key.
            /// </summary>
            static string ResultKey(int result)
            {
                switch (result)
                {
                    case 1: return "ClerkAgenda_ResultCarried";
                    case 2: return "ClerkAgenda_ResultFailed";
                    case 3: return "ClerkAgenda_ResultTabled";
                    case 4: return "ClerkAgenda_ResultPostponed";
                    case 5: return "ClerkAgenda_ResultReferred";
                    case 6: return "ClerkAgenda_ResultWithdrawn";
                    case 7: return "ClerkAgenda_ResultNoSecond";
                    default: return "ClerkAgenda_ResultPending";
                }
            }
    private string _pendingReportName = string.Empty;
    /// <summary>
    /// Suggestions held back from the close list; while this list is non-empty, HasUnconfirmed
    /// reports true without querying motions.
    /// </summary>
    private readonly List<ClerkMotionSuggestion> _closeHeld = new List<ClerkMotionSuggestion>();
    private readonly List<string> _tempFolders = new List<string>();
    private string _filePath = string.Empty;
    private string _mainFileName = string.Empty;
    private string _granolaNoteId = string.Empty;
    private string _granolaUrl = string.Empty;
    private string _minutesChurch = string.Empty;
    private string _minutesMeeting = string.Empty;
    private string _minutesDate = string.Empty;
    private string _minutesAttendees = string.Empty;
    private string _minutesAuthor = string.Empty;
    private string _minutesSummary = string.Empty;
    private string _minutesAttendance = string.Empty;
    private readonly List<PendingAttachment> _pending = new List<PendingAttachment>();
    /// <summary>
    /// Starts at the catalog's default total cap.
    /// </summary>
    private long _capBytes = ClerkDocumentCatalog.DefaultTotalCapBytes;
    private bool _meetingsUpcoming = true;
    private string _calendarEventKey = string.Empty;
    private List<ClerkAgendaRules.CalendarHit> _calendarHits = new List<ClerkAgendaRules.CalendarHit>();
        private string _pickedKindCode = string.Empty;

        private readonly List<RollPerson> _rollPeople = new List<RollPerson>();
        private readonly List<byte[]> _rollScans = new List<byte[]>();
    private readonly List<WaitingPage> _waiting = new List<WaitingPage>();
    private readonly List<string> _checksums = new List<string>();
    private readonly List<string> _unreadNames = new List<string>();
    private string _notice = string.Empty;
    private int _pageSource = 1;
    private bool _phoneOnline = true;
    private readonly List<SignInSide> _signInSides = new List<SignInSide>();

        public FormClerkDocuments()
        {
            InitializeComponent();
            // Adding the timer to the designer's components container ties its disposal to the
            // form. Each tick fires 250 ms after the timer is started.
            _keywordTimer = new System.Windows.Forms.Timer(components) { Interval = 250 };
            _keywordTimer.Tick += KeywordTimer_Tick;
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            // Buttons get their face colour and text colour set in pairs. Those marked IsPrimary
            // are given a null face instead of an explicit colour, and the delete button is also
            // flagged IsDanger.
            ButtonHelp.SetChromeFace(System.Drawing.Color.FromArgb(245, 197, 24));
            ButtonHelp.ForeColor = System.Drawing.Color.Black;
            ButtonSave.SetChromeFace(System.Drawing.Color.FromArgb(22, 163, 74)); ButtonSave.ForeColor = System.Drawing.Color.White;
            ButtonSaveMeeting.SetChromeFace(System.Drawing.Color.FromArgb(22, 163, 74)); ButtonSaveMeeting.ForeColor = System.Drawing.Color.White;
            ButtonCalendarAdd.SetChromeFace(System.Drawing.Color.FromArgb(22, 163, 74)); ButtonCalendarAdd.ForeColor = System.Drawing.Color.White;
            ButtonCalendarDismiss.IsPrimary = true;
            ButtonCalendarDismiss.SetChromeFace(null);
            ButtonCalendarDismiss.ForeColor = System.Drawing.Color.White;
            ButtonCalendarUpdate.ForeColor = System.Drawing.Color.White;
            ButtonChooseFile.SetChromeFace(System.Drawing.Color.FromArgb(124, 58, 237)); ButtonChooseFile.ForeColor = System.Drawing.Color.White;
            ButtonAddAttachments.SetChromeFace(System.Drawing.Color.FromArgb(124, 58, 237)); ButtonAddAttachments.ForeColor = System.Drawing.Color.White;
            ButtonAddFiled.SetChromeFace(System.Drawing.Color.FromArgb(124, 58, 237)); ButtonAddFiled.ForeColor = System.Drawing.Color.White;
            ButtonImportGranola.SetChromeFace(System.Drawing.Color.FromArgb(124, 58, 237)); ButtonImportGranola.ForeColor = System.Drawing.Color.White;
            ButtonCloseImport.SetChromeFace(System.Drawing.Color.FromArgb(124, 58, 237)); ButtonCloseImport.ForeColor = System.Drawing.Color.White;
            ButtonCloseChoose.SetChromeFace(System.Drawing.Color.FromArgb(124, 58, 237)); ButtonCloseChoose.ForeColor = System.Drawing.Color.White;
            ButtonCloseCopy.IsPrimary = true;
            ButtonCloseCopy.SetChromeFace(null);
            ButtonCloseCopy.ForeColor = System.Drawing.Color.White;
            ButtonCloseConfirm.SetChromeFace(System.Drawing.Color.FromArgb(22, 163, 74)); ButtonCloseConfirm.ForeColor = System.Drawing.Color.White;
            ButtonCloseRemove.IsDanger = true;
            ButtonCloseRemove.SetChromeFace(System.Drawing.Color.FromArgb(220, 38, 38));
            ButtonCloseRemove.ForeColor = System.Drawing.Color.White;
            ButtonCloseCorrect.IsPrimary = true;
            ButtonCloseCorrect.SetChromeFace(null);
            ButtonCloseCorrect.ForeColor = System.Drawing.Color.White;
            ButtonCloseInformation.SetChromeFace(System.Drawing.Color.FromArgb(250, 204, 21)); ButtonCloseInformation.ForeColor = System.Drawing.Color.Black;
            ButtonCloseNoAction.SetChromeFace(System.Drawing.Color.FromArgb(250, 204, 21)); ButtonCloseNoAction.ForeColor = System.Drawing.Color.Black;
            ButtonCloseDraft.IsPrimary = true;
            ButtonCloseDraft.SetChromeFace(null);
            ButtonCloseDraft.ForeColor = System.Drawing.Color.White;
            ButtonCloseMeeting.SetChromeFace(System.Drawing.Color.FromArgb(22, 163, 74)); ButtonCloseMeeting.ForeColor = System.Drawing.Color.White;
            ButtonCloseFiled.IsPrimary = true;
            ButtonCloseFiled.SetChromeFace(null);
            ButtonCloseFiled.ForeColor = System.Drawing.Color.White;
            ButtonDeletePermanent.SetChromeFace(System.Drawing.Color.FromArgb(220, 38, 38)); ButtonDeletePermanent.ForeColor = System.Drawing.Color.White;
            // Both role combos are filled before the access methods run, because ApplyFileAccess
            // sets their Enabled state.
            FillRoleBox(ComboRole);
            FillRoleBox(ComboFindRole);
            LoadCap();
            // The access checks run once here. ListChecklist is still empty at this point, so
            // ApplyChecklistAccess leaves ComboStatus disabled until a row is selected.
            ApplySettingsAccess();
            ApplyFileAccess();
            ApplyPurgeAccess();
            ApplyFindAccess();
            FillStatusChoices();
            ApplyChecklistAccess();
            // FormClosing and tab changes both route into CommitChecklistMark, so a status picked
            // but not yet committed is saved before the tab moves or the form goes away.
            FormClosing += ClerkDocuments_FormClosing;
            TabsClerk.SelectedIndexChanged += TabsClerk_SelectedIndexChanged;
            ListFiles.SelectedIndexChanged += ListFiles_SelectedIndexChanged;
            // The database lists are filled in the Load handler rather than here, which lets the
            // screenshot path skip them.
            Load += FormClerkDocuments_Load;
            PrepareMeetingEditors();
            PrepareAgendaEditors();
            PrepareRollEditor();
            RefreshPrint();
        }

        /// <summary>
        /// With no current user the button stays shown. Visible and Enabled are always set
        /// together, so a hidden button can't be triggered either.
        /// </summary>
        void ApplySettingsAccess()
        {
            var user = PrineZo.Security.UserContext.Current;
            var visible = user == null || MayEditSettings();
            ButtonSettings.Visible = visible;
            ButtonSettings.Enabled = visible;
        }

        /// <summary>
        /// MayFileDocuments governs every filing, meeting and calendar button. The role combos and
        /// the attachment label are only disabled, never hidden.
        /// </summary>
        void ApplyFileAccess()
        {
            var user = PrineZo.Security.UserContext.Current;
            var visible = user == null || MayFileDocuments();
            ButtonChooseFile.Visible = visible;
            ButtonChooseFile.Enabled = visible;
            ButtonSave.Visible = visible;
            ButtonSave.Enabled = visible;
            ButtonRemove.Visible = visible;
            ButtonRemove.Enabled = visible;
            ButtonAddAttachments.Visible = visible;
            ButtonAddAttachments.Enabled = visible;
            ButtonImportGranola.Visible = visible;
            ButtonImportGranola.Enabled = visible;
            ButtonNewMeeting.Visible = visible;
            ButtonNewMeeting.Enabled = visible;
            ButtonCalendarAdd.Visible = visible;
            ButtonCalendarAdd.Enabled = visible;
            ButtonCalendarDismiss.Visible = visible;
            ButtonCalendarDismiss.Enabled = visible;
            ButtonCalendarUpdate.Visible = visible;
            ButtonCalendarUpdate.Enabled = visible;
            ButtonSaveMeeting.Visible = visible;
            ButtonSaveMeeting.Enabled = visible;
            ButtonLinkEarlier.Visible = visible;
            ButtonLinkEarlier.Enabled = visible;
            ButtonRemoveAttachment.Visible = visible;
            ButtonRemoveAttachment.Enabled = visible;
            ButtonAddFiled.Visible = visible;
            ButtonAddFiled.Enabled = visible;
            ButtonRemoveFiled.Visible = visible;
            ButtonRemoveFiled.Enabled = visible;
            ComboRole.Enabled = visible;
            TextAttachmentLabel.Enabled = visible;
            ComboFindRole.Enabled = visible;
        }

        /// <summary>
        /// The permanent-delete button is shown only to users who pass MayPurgeDocuments, or when
        /// no user is set.
        /// </summary>
        void ApplyPurgeAccess()
        {
            var user = PrineZo.Security.UserContext.Current;
            var visible = user == null || MayPurgeDocuments();
            ButtonDeletePermanent.Visible = visible;
            ButtonDeletePermanent.Enabled = visible;
        }

        /// <summary>
        /// A null user passes false for both flags. Unlike the other checks, no screen access level
        /// is consulted here.
        /// </summary>
        static bool MayPurgeDocuments()
        {
            var user = PrineZo.Security.UserContext.Current;
            return PrineZo.Security.ClerkDocumentsAccess.MayPurge(
                user?.IsAdmin ?? false,
                PrineZo.Security.DeveloperRoleRules.CanSeeDeveloperScreen(user?.IsDeveloper ?? false));
        }

        /// <summary>
        /// Gates the preview and save-copy buttons on view rights, then refreshes the email button,
        /// which has its own rule.
        /// </summary>
        void ApplyFindAccess()
        {
            var user = PrineZo.Security.UserContext.Current;
            var visible = user == null || MayViewDocuments();
            ButtonOpenPreview.Visible = visible;
            ButtonOpenPreview.Enabled = visible;
            ButtonSaveCopy.Visible = visible;
            ButtonSaveCopy.Enabled = visible;
            ButtonSaveAll.Visible = visible;
            ButtonSaveAll.Enabled = visible;
            ApplyEmailAccess();
        }

        /// <summary>
        /// The email button can be visible yet disabled. With a user set, it is enabled only while
        /// a FiledChoice is selected in ListFiled, which is why ListFiled_SelectedIndexChanged
        /// calls this again.
        /// </summary>
        void ApplyEmailAccess()
        {
            var user = PrineZo.Security.UserContext.Current;
            var visible = user == null || MaySendDocuments();
            ButtonEmail.Visible = visible;
            ButtonEmail.Enabled = visible && (user == null || ListFiled.SelectedItem is FiledChoice);
        }


        /// <summary>
        /// ComboStatus is usable only with edit rights and a selected row, so a status can never be
        /// committed with no target.
        /// </summary>
        void ApplyChecklistAccess()
        {
            var user = PrineZo.Security.UserContext.Current;
            var editable = user == null || MayEditSettings();
            ComboStatus.Enabled = editable && ListChecklist.SelectedItems.Count > 0;
        }

        /// <summary>
        /// The codes "not_started", "in_progress" and "done" are what CommitChecklistMark saves and
        /// what row selection matches ordinally. The list is cleared first, so calling this again
        /// does not duplicate entries.
        /// </summary>
        void FillStatusChoices()
        {
            ComboStatus.Items.Clear();
            ComboStatus.Items.Add(new StatusChoice("not_started",
                Strings.Get("ClerkChecklist_NotStarted")));
            ComboStatus.Items.Add(new StatusChoice("in_progress",
                Strings.Get("ClerkChecklist_InProgress")));
            ComboStatus.Items.Add(new StatusChoice("done",
                Strings.Get("ClerkChecklist_Done")));
        }

        /// <summary>
        /// Rebuilds the rows with _fillingChecklist set, so changes made during the rebuild are not
        /// taken as user edits. For example, Clear drops the selection, which must not commit a
        /// status.
        /// </summary>
        void ReloadChecklist()
        {
            _fillingChecklist = true;
            try
            {
                ListChecklist.Items.Clear();
                var today = DateTime.Today;
                var each = Strings.Get("ClerkChecklist_EachMeeting");
                var none = Strings.Get("ClerkChecklist_NoDueDate");
                // Only marks from the current year are loaded, and each duty's period month is
                // then worked out from its recurrence code and today's date.
                var marks = ClerkDocumentsDatabase.Instance.ListChecklistMarks(today.Year);
                foreach (var duty in ClerkDocumentsDatabase.Instance.ListDuties())
                {
                    if (!duty.IsActive)
                        continue;
                    var period = ClerkDocumentCatalog.PeriodMonth(duty.RecurrenceCode, today);
                    var status = "not_started";
                    // The first mark with the same period, the same duty code (ignoring case) and
                    // a recognised status code wins; a duty with no such mark shows as not
                    // started.
                    foreach (var mark in marks)
                        if (mark.PeriodMonth == period
                            && string.Equals(mark.DutyCode, duty.Code,
                                StringComparison.OrdinalIgnoreCase)
                            && ClerkDocumentCatalog.IsStatusCode(mark.StatusCode))
                        {
                            status = mark.StatusCode;
                            break;
                        }
                    var item = new ListViewItem(duty.Label);
                    item.SubItems.Add(ClerkDocumentCatalog.DueText(
                        duty.RecurrenceCode, duty.DueMonth, duty.DueDay, today, each, none));
                    item.SubItems.Add(StatusWords(status));
                    // The Tag carries the duty code, year, period and status that
                    // SelectedChecklist and CommitChecklistMarkCore read back.
                    item.Tag = new ChecklistChoice(duty.Code, today.Year, period, status);
                    ListChecklist.Items.Add(item);
                }
                AppendMeetingChecklist();
            }
            catch (Exception ex)
            {
                // A failure is logged and the list may be left part-filled; the finally block
                // still clears the guard.
                SimpleFileLogger.LogError("The clerk checklist could not be filled.", ex);
            }
            finally
            {
                _fillingChecklist = false;
            }
            // Runs after the rebuild because Clear removed any selection, which must now disable
            // ComboStatus.
            ApplyChecklistAccess();
        }

        /// <summary>
        /// Copies the selected row's status into ComboStatus under the fill guard, so this
        /// programmatic change is not saved. SelectedIndex is reset to -1 first, so no selection,
        /// or a code that matches nothing, leaves the combo blank.
        /// </summary>
        void ListChecklist_SelectedIndexChanged(object? sender, EventArgs e)
        {
            _fillingChecklist = true;
            try
            {
                var status = SelectedChecklist()?.StatusCode ?? string.Empty;
                ComboStatus.SelectedIndex = -1;
                for (var i = 0; i < ComboStatus.Items.Count; i++)
                    if (ComboStatus.Items[i] is StatusChoice choice
                        && string.Equals(choice.Code, status, StringComparison.Ordinal))
                    {
                        ComboStatus.SelectedIndex = i;
                        break;
                    }
            }
            finally
            {
                _fillingChecklist = false;
            }
            ApplyChecklistAccess();
        }

        /// <summary>
        /// Commits can fire several times for one edit, for example on dropdown close and then on
        /// leave. The repeat is harmless, because CommitChecklistMarkCore returns when the status
        /// has not changed.
        /// </summary>
        void ComboStatus_DropDownClosed(object? sender, EventArgs e)
        {
            CommitChecklistMark();
        }

        void ComboStatus_Leave(object? sender, EventArgs e)
        {
            CommitChecklistMark();
        }

        void ClerkDocuments_FormClosing(object? sender, FormClosingEventArgs e)
        {
            CommitChecklistMark();
        }

        /// <summary>
        /// The commit runs before RefreshPrint, so a status change is saved before the tab's print
        /// state is refreshed.
        /// </summary>
        void TabsClerk_SelectedIndexChanged(object? sender, EventArgs e)
        {
            CommitChecklistMark();
            RefreshPrint();
        }

        void ListFiles_SelectedIndexChanged(object? sender, EventArgs e)
        {
            RefreshPrint();
        }

        /// <summary>
        /// _savingChecklist blocks re-entry: a failure calls ShowChecklistStatus, whose tab switch
        /// raises TabsClerk_SelectedIndexChanged and would otherwise call this again mid-save.
        /// _fillingChecklist blocks commits during a list rebuild.
        /// </summary>
        void CommitChecklistMark()
        {
            if (_savingChecklist || _fillingChecklist || !(ComboStatus.SelectedItem is StatusChoice))
                return;
            _savingChecklist = true;
            try
            {
                CommitChecklistMarkCore();
            }
            finally
            {
                _savingChecklist = false;
            }
        }

        /// <summary>
        /// Saves the combo's status for the selected duty row and updates that row in place. A
        /// failed save reloads the list from the database, so the screen never keeps an unsaved
        /// status.
        /// </summary>
        void CommitChecklistMarkCore()
        {
            if (!(ComboStatus.SelectedItem is StatusChoice choice))
                return;
            var duty = SelectedChecklist();
            // A selected row whose Tag is not a ChecklistChoice cannot take a status. The user is
            // told it is reminder-only, and the reload puts the combo back to match the list.
            if (duty == null)
            {
                if (ListChecklist.SelectedItems.Count > 0)
                {
                    ShowChecklistStatus("ClerkAgenda_ReminderOnly");
                    ReloadChecklist();
                }
                return;
            }
            // An unchanged status means no database write, which keeps the repeated triggers
            // cheap.
            if (string.Equals(duty.StatusCode, choice.Code, StringComparison.Ordinal))
                return;
            string message;
            if (!ClerkDocumentsDatabase.Instance.SaveChecklistStatus(
                    duty.DutyCode, duty.PeriodYear, duty.PeriodMonth, choice.Code, out message))
            {
                // The database message is used as a string key for Strings.Get, and an empty
                // message falls back to the generic failure key.
                ShowChecklistStatus(message.Length == 0 ? "ClerkChecklist_MarkFailed" : message);
                ReloadChecklist();
                return;
            }
            LabelChecklistStatus.Text = string.Empty;
            // Updates the held choice and the row's third column (index 2) instead of reloading,
            // so the user's selection and scroll position stay put.
            duty.StatusCode = choice.Code;
            if (ListChecklist.SelectedItems.Count > 0
                && ListChecklist.SelectedItems[0].SubItems.Count > 2)
                ListChecklist.SelectedItems[0].SubItems[2].Text = choice.ToString();
        }

        /// <summary>
        /// Switches to the checklist tab so the message is seen even when the failure came from
        /// another tab.
        /// </summary>
        void ShowChecklistStatus(string messageKey)
        {
            LabelChecklistStatus.Text = Strings.Get(messageKey);
            TabsClerk.SelectedTab = TabPageChecklist;
        }

        /// <summary>
        /// After a document of typeCode is filed, finds the active duties tied to that type that
        /// are not yet "done" for their current period. The user is asked once about all of them,
        /// and each is saved as done only on Yes.
        /// </summary>
        void OfferMarkDone(string typeCode)
        {
            List<ClerkDutyRow> duties;
            List<ClerkChecklistMark> marks;
            var today = DateTime.Today;
            try
            {
                duties = ClerkDocumentsDatabase.Instance.ListDuties();
                marks = ClerkDocumentsDatabase.Instance.ListChecklistMarks(today.Year);
            }
            catch (Exception ex)
            {
                // If the duties or marks cannot be read, the method logs the error and returns
                // quietly, since no offer can be made.
                SimpleFileLogger.LogError("A filed document could not be matched to a checklist duty.", ex);
                return;
            }
            var open = new List<ClerkDutyRow>();
            foreach (var duty in duties)
            {
                if (!duty.IsActive || !ClerkDocumentCatalog.MatchesFiledType(duty.RelatedTypeCode, typeCode))
                    continue;
                var period = ClerkDocumentCatalog.PeriodMonth(duty.RecurrenceCode, today);
                var already = false;
                foreach (var mark in marks)
                    if (string.Equals(mark.DutyCode, duty.Code, StringComparison.OrdinalIgnoreCase)
                        && mark.PeriodMonth == period
                        && string.Equals(mark.StatusCode, "done", StringComparison.Ordinal))
                    {
                        already = true;
                        break;
                    }
                if (!already)
                    open.Add(duty);
            }
            if (open.Count == 0)
                return;
            // Labels are joined with commas, so two open duties "A" and "B" fill the message as
            // "A, B".
            var names = string.Join(", ", open.ConvertAll(duty => duty.Label));
            var answer = OwnedDialog.ShowMessage(this,
                string.Format(Strings.Get("ClerkChecklist_OfferDone"), names),
                Strings.ClerkDoc_ConfirmTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (answer != DialogResult.Yes)
                return;
            foreach (var duty in open)
            {
                string message;
                // Saving stops at the first failure. Duties saved before it stay done, and the
                // reload shows exactly what was stored.
                if (!ClerkDocumentsDatabase.Instance.SaveChecklistStatus(duty.Code, today.Year,
                        ClerkDocumentCatalog.PeriodMonth(duty.RecurrenceCode, today),
                        "done", out message))
                {
                    ShowChecklistStatus(message.Length == 0 ? "ClerkChecklist_MarkFailed" : message);
                    ReloadChecklist();
                    return;
                }
            }
            LabelChecklistStatus.Text = string.Empty;
            ReloadChecklist();
        }

        /// <summary>
        /// Uses only the first selected row, and returns null when nothing is selected or the row's
        /// Tag is some other type.
        /// </summary>
        ChecklistChoice? SelectedChecklist()
        {
            if (ListChecklist.SelectedItems.Count == 0)
                return null;
            return ListChecklist.SelectedItems[0].Tag as ChecklistChoice;
        }

        /// <summary>
        /// Any code other than "in_progress" or "done", including an empty string, shows the
        /// not-started text.
        /// </summary>
        static string StatusWords(string code)
        {
            if (string.Equals(code, "in_progress", StringComparison.Ordinal))
                return Strings.Get("ClerkChecklist_InProgress");
            if (string.Equals(code, "done", StringComparison.Ordinal))
                return Strings.Get("ClerkChecklist_Done");
            return Strings.Get("ClerkChecklist_NotStarted");
        }

        /// <summary>
        /// The email button's enabled state depends on the ListFiled selection, so it is refreshed
        /// on every change along with the parts and print state.
        /// </summary>
        void ListFiled_SelectedIndexChanged(object? sender, EventArgs e)
        {
            ApplyEmailAccess();
            ReloadParts();
            RefreshPrint();
        }

        /// <summary>
        /// With no user, both flags are false and only the screen-level Send grant can allow
        /// sending.
        /// </summary>
        static bool MaySendDocuments()
        {
            var user = PrineZo.Security.UserContext.Current;
            return PrineZo.Security.ClerkDocumentsAccess.MaySend(
                user?.IsAdmin ?? false,
                PrineZo.Security.DeveloperRoleRules.CanSeeDeveloperScreen(user?.IsDeveloper ?? false),
                PrineZo.Security.ScreenAccessRuntime.Has("ClerkDocuments", PrineZo.Security.ScreenAccessLevel.Send));
        }

        static bool MayViewDocuments()
        {
            var user = PrineZo.Security.UserContext.Current;
            return PrineZo.Security.ClerkDocumentsAccess.MayView(
                user?.IsAdmin ?? false,
                PrineZo.Security.DeveloperRoleRules.CanSeeDeveloperScreen(user?.IsDeveloper ?? false),
                PrineZo.Security.ScreenAccessRuntime.Has("ClerkDocuments", PrineZo.Security.ScreenAccessLevel.View));
        }

        /// <summary>
        /// Settings rights are the same as filing rights, so changing MayFileDocuments changes
        /// both.
        /// </summary>
        static bool MayEditSettings()
        {
            return MayFileDocuments();
        }

        /// <summary>
        /// Calls ClerkDocumentsAccess.MayEditSettings and checks the CreateEdit screen level, so
        /// the filing buttons follow the settings rule.
        /// </summary>
        static bool MayFileDocuments()
        {
            var user = PrineZo.Security.UserContext.Current;
            return PrineZo.Security.ClerkDocumentsAccess.MayEditSettings(
                user?.IsAdmin ?? false,
                PrineZo.Security.DeveloperRoleRules.CanSeeDeveloperScreen(user?.IsDeveloper ?? false),
                PrineZo.Security.ScreenAccessRuntime.Has(
                    "ClerkDocuments",
                    PrineZo.Security.ScreenAccessLevel.CreateEdit));
        }

        public static FormClerkDocuments OpenForScreenCheck()
        {
            return new FormClerkDocuments();
        }

        /// <summary>
        /// _screenshotSample makes the Load handler fill sample data and skip temp cleanup and
        /// every database read.
        /// </summary>
        public static FormClerkDocuments OpenForScreenshot()
        {
            var form = new FormClerkDocuments();
            form._screenshotSample = true;
            return form;
        }

        /// <summary>
        /// Selecting the tabs before the form is shown raises TabsClerk_SelectedIndexChanged. That
        /// call's commit is a no-op because no status is selected, and it also refreshes the print
        /// state.
        /// </summary>
        public static FormClerkDocuments OpenRollForScreenCheck()
        {
            var form = new FormClerkDocuments();
            form.TabsClerk.SelectedTab = form.TabPageMeetings;
            form.TabsMeeting.SelectedTab = form.TabPageMeetingRoll;
            return form;
        }

        /// <summary>
        /// In the normal path, leftover temps are cleared and today's date is set before the try
        /// block. Any exception in the reloads stops the remaining reloads, so later lists stay
        /// empty and the status shows the database as unavailable.
        /// </summary>
        void FormClerkDocuments_Load(object? sender, EventArgs e)
        {
            if (_screenshotSample)
            {
                FillScreenshotSample();
                return;
            }
            ClearLeftoverClerkTemps();
            SetToday();
            try
            {
                PersonMember.StartPeopleLookup(null, true);
                PersonFilter.StartPeopleLookup(null, true);
                SetFilterRange();
                // Types are loaded before the kind filter and documents, and 0 requests no
                // document selection.
                ReloadTypes(string.Empty);
                ReloadKindFilter(string.Empty);
                ReloadDocuments(0);
                ReloadChecklist();
                ReloadMeetings();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Church Clerk could not load its lists.", ex);
                ShowStatus("ClerkDoc_DatabaseUnavailable");
            }
        }

        /// <summary>
        /// Rights are checked again because the button could be reached while hidden. After the
        /// modal dialog closes, each list is reloaded with its current type, kind and document
        /// passed back in, so those selections survive the reload.
        /// </summary>
        void ButtonSettings_Click(object? sender, EventArgs e)
        {
            if (!MayEditSettings())
                return;
            using (var form = new FormClerkDocumentsSettings())
            {
                OwnedDialog.ShowDialogInFront(this, form);
                ReloadTypes(SelectedType()?.Code ?? string.Empty);
                ReloadKindFilter(SelectedKindCode());
                ReloadDocuments(SelectedDocumentId());
                ReloadMeetings();
            }
        }

        /// <summary>
        /// One help window is kept and reused; a new one is created only when none exists yet or
        /// the old one was disposed.
        /// </summary>
        void ButtonHelp_Click(object? sender, EventArgs e)
        {
            if (_help == null || _help.IsDisposed)
                _help = new PrineZo.HelpForms.FormClerkDocumentsHelp();
            OwnedDialog.ShowOwnedInFront(this, _help);
        }

        /// <summary>
        /// Close raises FormClosing, whose handler commits any pending checklist status.
        /// </summary>
        void ButtonClose_Click(object? sender, EventArgs e)
        {
            Close();
        }
    }
}
