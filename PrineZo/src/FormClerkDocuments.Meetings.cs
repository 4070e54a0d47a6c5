/*
 * Drives the meetings page of the clerk form: it fills the meeting editor, lists stored meetings
 * beside suggestions read from a shared calendar, and saves edits through
 * ClerkDocumentsDatabase.Instance. Stored meetings and meeting types come from one cached
 * ClerkMeetingCache that every list reads. The cache is reread after each write, so the editor
 * list, the file-form choices and the find filter agree. The calendar is read on a worker task and
 * applied on the UI thread under a ticket, so only the newest read is used. The _filling flag is
 * raised around programmatic changes so selection handlers neither reload nor overwrite the
 * editor, and _syncingMeeting and _syncingUntil keep each date calendar and its year box from
 * echoing into each other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using PdfiumViewer;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormClerkDocuments : Form
    {
        /// <summary>
        /// Seeds the fixed combo choices and resets the editor to today with an 18:00 start. The
        /// quorum mode values 0 and 1 and the status values 0 to 3 are the numbers carried by the
        /// choices, and index 0 is selected in each.
        /// </summary>
        private void PrepareMeetingEditors()
        {
            ComboMeetingQuorum.Items.Clear();
            ComboMeetingQuorum.Items.Add(new QuorumChoice(0, Strings.Get("ClerkMeet_QuorumCount")));
            ComboMeetingQuorum.Items.Add(new QuorumChoice(1, Strings.Get("ClerkMeet_QuorumPercent")));
            ComboMeetingQuorum.SelectedIndex = 0;

            ComboMeetingStatus.Items.Clear();
            ComboMeetingStatus.Items.Add(new MeetingStatusChoice(0, Strings.Get("ClerkMeet_StatusPlanned")));
            ComboMeetingStatus.Items.Add(new MeetingStatusChoice(1, Strings.Get("ClerkMeet_StatusHeld")));
            ComboMeetingStatus.Items.Add(new MeetingStatusChoice(2, Strings.Get("ClerkMeet_StatusClosed")));
            ComboMeetingStatus.Items.Add(new MeetingStatusChoice(3, Strings.Get("ClerkMeet_StatusCancelled")));
            ComboMeetingStatus.SelectedIndex = 0;

            SetMeetingDate(DateTime.Today);
            SetUntilDate(DateTime.Today);
            CheckMeetingUntil.Checked = false;
            PickerMeetingTime.Value = DateTime.Today.AddHours(18);
            LabelMeetingQuorumResult.Text = Strings.Get("ClerkMeet_MembersUnknown");
            // Starts on the upcoming view, the only view where calendar suggestions are listed.
            ShowMeetingFilter(true);
        }

        /// <summary>
        /// Records the filter in _meetingsUpcoming, which CachedMeetings, ReloadMeetingList and
        /// ShowCalendarStatus read, and styles the two buttons. The active one drops its custom
        /// face and becomes primary, the other gets a fixed face colour, and both keep white text.
        /// </summary>
        private void ShowMeetingFilter(bool upcoming)
        {
            _meetingsUpcoming = upcoming;
            var live = upcoming ? ButtonMeetingsUpcoming : ButtonMeetingsPast;
            var idle = upcoming ? ButtonMeetingsPast : ButtonMeetingsUpcoming;
            live.SetChromeFace(null);
            live.IsPrimary = true;
            live.ForeColor = Color.White;
            idle.IsPrimary = false;
            idle.SetChromeFace(Color.FromArgb(55, 65, 81));
            idle.ForeColor = Color.White;
        }

        /// <summary>
        /// Full reload of the page. The voting member count is read first so RefreshQuorumLine can
        /// measure the quorum against it. The cache is then reread before the kind combo and the
        /// three lists are built from it.
        /// </summary>
        private void ReloadMeetings()
        {
            _votingMembers = ClerkDocumentsDatabase.Instance.CountVotingMembers();
            RefreshQuorumLine();
            RefreshMeetingCache();
            ReloadMeetingKinds();
            FillStoredMeetingLists();
            // An open meeting survives the reload; only when nothing is being edited does the
            // editor reset to a blank entry.
            if (_editingMeetingId == 0)
            {
                ShowBlankMeeting();
            }

            // The calendar is read on its own. The list shows what is stored at once and is
            // topped up when the calendar answers, so a slow calendar never holds up the page.
            LoadCalendarSuggestions();
        }

        /// <summary>After this machine writes a meeting, stored lists only.</summary>
        private void ReloadMeetingsFromStore()
        {
            RefreshMeetingCache();
            FillStoredMeetingLists();
        }

        private void FillStoredMeetingLists()
        {
            ReloadMeetingChoices();
            ReloadFindMeetings();
            ReloadMeetingList(_editingMeetingId);
        }

        /// <summary>
        /// Replaces the cache outright, unlike MeetingCache, which loads it only when none is held
        /// yet.
        /// </summary>
        private void RefreshMeetingCache()
        {
            _meetingCache = ClerkDocumentsDatabase.Instance.LoadMeetingCache();
        }

        /// <summary>
        /// Lazy accessor: the first caller loads the cache, and later callers reuse it until
        /// RefreshMeetingCache replaces it.
        /// </summary>
        private ClerkMeetingCache MeetingCache()
        {
            if (_meetingCache == null)
            {
                _meetingCache = ClerkDocumentsDatabase.Instance.LoadMeetingCache();
            }

            return _meetingCache;
        }

        /// <summary>
        /// Filters cached meetings by day against DateTime.Today: true keeps today and later, false
        /// keeps earlier days only, and null keeps every row. With today the 10th, a meeting on the
        /// 10th at any hour counts as upcoming, because only the Date part is compared.
        /// </summary>
        private List<ClerkMeetingRow> CachedMeetings(bool? upcoming)
        {
            var rows = new List<ClerkMeetingRow>();
            foreach (var row in MeetingCache().Meetings)
            {
                if (upcoming == true && row.MeetingDate.Date < DateTime.Today)
                {
                    continue;
                }

                if (upcoming == false && row.MeetingDate.Date >= DateTime.Today)
                {
                    continue;
                }

                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Switching the filter rebuilds the list with 0 as the id to keep, so the list comes up
        /// without a selection while the editor keeps what it shows.
        /// </summary>
        private void ButtonMeetingsUpcoming_Click(object sender, EventArgs e)
        {
            ShowMeetingFilter(true);
            ReloadMeetingList(0);
        }

        private void ButtonMeetingsPast_Click(object sender, EventArgs e)
        {
            ShowMeetingFilter(false);
            ReloadMeetingList(0);
        }

        private void ButtonNewMeeting_Click(object sender, EventArgs e)
        {
            // Starting a new entry needs filing rights; without them only the record label
            // changes.
            if (!MayFileDocuments())
            {
                LabelMeetingRecord.Text = Strings.Get("ClerkFile_FileDenied");
                return;
            }

            // Id 0 marks the editor as a new meeting, so the next save goes out with MeetingId 0.
            _editingMeetingId = 0;
            ListMeetings.ClearSelected();
            ShowBlankMeeting();
        }

        /// <summary>
        /// Turns the selected calendar suggestion into an unsaved new meeting in the editor.
        /// </summary>
        private void ButtonCalendarAdd_Click(object sender, EventArgs e)
        {
            if (!MayFileDocuments())
            {
                LabelMeetingsCalendar.Text = Strings.Get("ClerkFile_FileDenied");
                return;
            }

            var pick = ListMeetings.SelectedItem as CalendarChoice;
            if (pick == null)
            {
                LabelMeetingsCalendar.Text = Strings.Get("ClerkMeet_NeedSuggestion");
                return;
            }

            // The calendar fills what it knows; nothing is written until the clerk saves.
            var hit = pick.Suggestion.Event;
            // The event id is kept in _calendarEventKey and goes into the saved edit's
            // CalendarEventKey, which ties the new meeting to that event.
            _editingMeetingId = 0;
            _calendarEventKey = hit.EventId;
            ListMeetings.ClearSelected();
            ReloadMeetingKinds();
            // _filling keeps ComboMeetingKind_SelectedIndexChanged from running ApplyKindDefaults
            // when SelectKind changes the combo. The kind's prefill is applied by hand below
            // instead, with the event's location passed alongside the kind's default place.
            _filling = true;
            SelectKind(pick.Suggestion.Kind.TypeId);
            SetMeetingDate(hit.When.Date);
            SetUntilDate(hit.When.Date);
            CheckMeetingUntil.Checked = false;
            ComboMeetingStatus.SelectedIndex = 0;
            TextMeetingTitle.Text = hit.Title;
            // When no kind ended up selected, an empty prefill stands in so the lines below still
            // run.
            var kind = ComboMeetingKind.SelectedItem as MeetingKindChoice;
            ClerkMeetingPrefill prefill = kind != null
                ? ClerkDocumentsDatabase.Instance.PrefillMeeting(kind.TypeId)
                : new ClerkMeetingPrefill();
            TextMeetingPlace.Text = ClerkAgendaRules.CalendarPlace(hit.Location, prefill.Place);
            SelectQuorum(prefill.QuorumMode);
            NumericMeetingQuorum.Value = Clamp(prefill.QuorumValue ?? 0, NumericMeetingQuorum);
            // An all-day event has no usable time, so the kind's default start is used, and if
            // that is null too, 18:00 applies. For example, an all-day event with no default start
            // puts 18:00 today on the picker; only its time of day is read when saving.
            var start = hit.AllDay ? prefill.Start : hit.When.TimeOfDay;
            PickerMeetingTime.Value = DateTime.Today.Add(start ?? TimeSpan.FromHours(18));
            LabelMeetingRecord.Text = Strings.Get("ClerkMeet_CalendarAdded");
            // _filling is lowered before the quorum line and the agenda are refreshed, so both run
            // on the finished values.
            _filling = false;
            RefreshQuorumLine();
            LoadMeetingAgenda();
            LabelMeetingsCalendar.Text = CalendarLine(hit);
        }

        /// <summary>
        /// Dismissing writes to the store at once, unlike adding.
        /// </summary>
        private void ButtonCalendarDismiss_Click(object sender, EventArgs e)
        {
            if (!MayFileDocuments())
            {
                LabelMeetingsCalendar.Text = Strings.Get("ClerkFile_FileDenied");
                return;
            }

            var pick = ListMeetings.SelectedItem as CalendarChoice;
            if (pick == null)
            {
                LabelMeetingsCalendar.Text = Strings.Get("ClerkMeet_NeedSuggestion");
                return;
            }

            string error;
            if (!ClerkDocumentsDatabase.Instance.DismissCalendarEvent(pick.Suggestion.Event.EventId, out error))
            {
                // A failure with an empty error shows the generic save message; otherwise the
                // error text is itself looked up as a string key.
                LabelMeetingsCalendar.Text = Strings.Get(error.Length == 0 ? "ClerkMeet_SaveFailed" : error);
                return;
            }

            LabelMeetingsCalendar.Text = string.Empty;
            // The refreshed cache carries the dismissed key, which CurrentSuggestions passes to
            // SuggestMeetings among the known keys.
            ReloadMeetingsFromStore();
        }

        /// <summary>
        /// Copies a changed date from the calendar onto the meeting already in the editor, which
        /// was loaded when the meeting was picked in the list.
        /// </summary>
        private void ButtonCalendarUpdate_Click(object sender, EventArgs e)
        {
            if (!MayFileDocuments())
            {
                LabelMeetingsCalendar.Text = Strings.Get("ClerkFile_FileDenied");
                return;
            }

            var pick = ListMeetings.SelectedItem as MeetingChoice;
            if (pick == null)
            {
                LabelMeetingsCalendar.Text = Strings.Get("ClerkMeet_UpdateNeedsMeeting");
                return;
            }

            // ChangedCalendarEvent gets the meeting's stored event key, date and start time
            // together with the last calendar read; a null answer means there is no change to
            // apply.
            var hit = ClerkAgendaRules.ChangedCalendarEvent(
                pick.Meeting.CalendarEventKey,
                pick.Meeting.MeetingDate,
                pick.Meeting.StartTime,
                _calendarHits);
            if (hit == null)
            {
                LabelMeetingsCalendar.Text = Strings.Get("ClerkMeet_NoCalendarChange");
                return;
            }

            SetMeetingDate(hit.When.Date);
            // An all-day event keeps the editor's existing start time; only timed events move the
            // picker.
            if (!hit.AllDay)
            {
                PickerMeetingTime.Value = DateTime.Today.Add(hit.When.TimeOfDay);
            }

            // Nothing is written until the clerk saves, same as a new entry.
            LabelMeetingRecord.Text = Strings.Get("ClerkMeet_CalendarChanged");
            LabelMeetingsCalendar.Text = CalendarLine(hit);
        }

        /// <summary>
        /// Skipped while lists are being refilled, so a programmatic selection never loads a
        /// meeting over the editor.
        /// </summary>
        private void ListMeetings_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_filling)
            {
                return;
            }

            if (ListMeetings.SelectedItem is CalendarChoice)
            {
                // A suggestion is only a suggestion. Nothing of it is shown as a meeting to
                // file against, so picking one cannot put a paper submission on the wrong day.
                ShowCalendarStatus();
                return;
            }

            // Any other item type, or no selection, leaves the editor as it is.
            var pick = ListMeetings.SelectedItem as MeetingChoice;
            if (pick == null)
            {
                return;
            }

            ShowMeeting(pick.Meeting);
            ShowCalendarStatus();
        }

        /// <summary>
        /// Kind defaults fill only a new entry. For a stored meeting, changing the kind keeps its
        /// saved place, quorum and time.
        /// </summary>
        private void ComboMeetingKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_filling || _editingMeetingId > 0)
            {
                return;
            }

            ApplyKindDefaults();
        }

        /// <summary>
        /// Each side of the date and year pair raises _syncingMeeting before writing the other, so
        /// the change event caused by that write returns at once instead of bouncing back.
        /// </summary>
        private void CalendarMeetingDate_DateChanged(object sender, DateRangeEventArgs e)
        {
            if (_syncingMeeting)
            {
                return;
            }

            _syncingMeeting = true;
            NumericMeetingYear.Value = Clamp(e.Start.Year, NumericMeetingYear);
            _syncingMeeting = false;
        }

        private void NumericMeetingYear_ValueChanged(object sender, EventArgs e)
        {
            if (_syncingMeeting)
            {
                return;
            }

            _syncingMeeting = true;
            KeepYear(CalendarMeetingDate, (int)NumericMeetingYear.Value);
            _syncingMeeting = false;
        }

        /// <summary>
        /// Choosing a day on the until calendar also ticks the until box, so picking a date is
        /// taken as wanting a deadline.
        /// </summary>
        private void CalendarMeetingUntil_DateChanged(object sender, DateRangeEventArgs e)
        {
            if (_syncingUntil)
            {
                return;
            }

            _syncingUntil = true;
            NumericMeetingUntilYear.Value = Clamp(e.Start.Year, NumericMeetingUntilYear);
            CheckMeetingUntil.Checked = true;
            _syncingUntil = false;
        }

        private void NumericMeetingUntilYear_ValueChanged(object sender, EventArgs e)
        {
            if (_syncingUntil)
            {
                return;
            }

            _syncingUntil = true;
            KeepYear(CalendarMeetingUntil, (int)NumericMeetingUntilYear.Value);
            _syncingUntil = false;
        }

        private void CheckMeetingUntil_CheckedChanged(object sender, EventArgs e)
        {
            RefreshQuorumLine();
        }

        /// <summary>
        /// Mode 1, the choice added with the percent label, caps the value at 100 on switching. For
        /// example, a count of 150 becomes 100 when the mode turns to 1.
        /// </summary>
        private void ComboMeetingQuorum_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedQuorumMode() == 1
                && NumericMeetingQuorum.Value > 100)
            {
                NumericMeetingQuorum.Value = 100;
            }

            RefreshQuorumLine();
        }

        private void NumericMeetingQuorum_ValueChanged(object sender, EventArgs e)
        {
            RefreshQuorumLine();
        }

        /// <summary>
        /// With _screenshotSample set, the click ends before any check or write.
        /// </summary>
        private void ButtonSaveMeeting_Click(object sender, EventArgs e)
        {
            if (_screenshotSample)
            {
                return;
            }

            if (!MayFileDocuments())
            {
                LabelMeetingRecord.Text = Strings.Get("ClerkFile_FileDenied");
                return;
            }

            var kind = ComboMeetingKind.SelectedItem as MeetingKindChoice;
            if (kind == null)
            {
                LabelMeetingRecord.Text = Strings.Get("ClerkMeet_NeedKind");
                return;
            }

            // The cap is applied again here because NumericMeetingQuorum_ValueChanged does not
            // cap, so the box can go above 100 after the mode was chosen. The box is updated to
            // match what is saved.
            var mode = SelectedQuorumMode();
            var quorum = (int)NumericMeetingQuorum.Value;
            if (mode == 1 && quorum > 100)
            {
                quorum = 100;
                NumericMeetingQuorum.Value = 100;
            }

            // A quorum of 0 is saved as null, meaning no quorum, and the deadline is null unless
            // the until box is ticked. Dates drop their time part, and only the picker's time of
            // day is kept.
            var edit = new ClerkMeetingEdit
            {
                MeetingId = _editingMeetingId,
                KindTypeId = kind.TypeId,
                MeetingDate = CalendarMeetingDate.SelectionStart.Date,
                StartTime = PickerMeetingTime.Value.TimeOfDay,
                Place = TextMeetingPlace.Text.Trim(),
                QuorumMode = mode,
                QuorumValue = quorum > 0 ? (int?)quorum : null,
                SubmitUntil = CheckMeetingUntil.Checked
                    ? (DateTime?)CalendarMeetingUntil.SelectionStart.Date
                    : null,
                Status = SelectedStatus(),
                CalendarEventKey = _calendarEventKey,
                Title = TextMeetingTitle.Text.Trim()
            };

            string error;
            int savedId;
            if (!ClerkDocumentsDatabase.Instance.SaveMeeting(edit, out error, out savedId))
            {
                LabelMeetingRecord.Text = Strings.Get(
                    error.Length == 0 ? "ClerkMeet_SaveFailed" : error);
                return;
            }

            // The returned id points the editor at the stored row, so a second save updates it and
            // the reloaded list reselects it.
            _editingMeetingId = savedId;
            LabelMeetingRecord.Text = Strings.Get("ClerkMeet_Saved");
            ReloadMeetingsFromStore();
        }

        /// <summary>
        /// Whatever the dialog did, the stored lists and the document list are reread after it
        /// closes, keeping the current document selected.
        /// </summary>
        private void ButtonLinkEarlier_Click(object sender, EventArgs e)
        {
            if (!MayFileDocuments())
            {
                LabelMeetingRecord.Text = Strings.Get("ClerkFile_FileDenied");
                return;
            }

            using (var dialog = new FormClerkLinkMeetings())
            {
                OwnedDialog.ShowDialogInFront(this, dialog);
                ReloadMeetingsFromStore();
                ReloadDocuments(SelectedDocumentId());
            }
        }

        /// <summary>
        /// Refilters the document list on a new find choice, except during refills and before
        /// _filterReady is set.
        /// </summary>
        private void ComboFindMeeting_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_filling || !_filterReady)
            {
                return;
            }

            ReloadDocuments(SelectedDocumentId());
        }

        /// <summary>
        /// The meeting the clerk chose on the file form. A value typed into the box does not
        /// count: the meeting had to come off the list.
        /// </summary>
        private bool TryPickedMeeting(out int meetingId, out string kindCode)
        {
            meetingId = 0;
            kindCode = string.Empty;
            var pick = TextMeeting.SelectedItem as FileMeetingChoice;
            if (pick == null)
            {
                return false;
            }

            // The box text must equal the item's text exactly by ordinal compare, so editing a
            // single character voids the pick.
            if (!string.Equals(TextMeeting.Text, pick.ToString(), StringComparison.Ordinal))
            {
                return false;
            }

            meetingId = pick.Meeting.MeetingId;
            kindCode = pick.Meeting.KindCode;
            // The pick is stored before the final check, so an item with id 0 or an empty kind
            // code still lands in the fields; RememberPickedMeeting then clears them on the false
            // result.
            _pickedMeetingId = meetingId;
            _pickedKindCode = kindCode;
            return meetingId > 0 && kindCode.Length > 0;
        }

        /// <summary>
        /// Keeps _pickedMeetingId and _pickedKindCode in step with the file form: a valid pick
        /// stays, and anything else resets them to 0 and empty.
        /// </summary>
        private void RememberPickedMeeting()
        {
            int meetingId;
            string kindCode;
            if (!TryPickedMeeting(out meetingId, out kindCode))
            {
                _pickedMeetingId = 0;
                _pickedKindCode = string.Empty;
            }
        }

        /// <summary>
        /// 0 stands both for no choice and for the all-meetings entry.
        /// </summary>
        private int SelectedFindMeetingId()
        {
            var pick = ComboFindMeeting.SelectedItem as FindMeetingChoice;
            return pick == null ? 0 : pick.MeetingId;
        }

        /// <summary>
        /// Rebuilds the kind combo from active meeting types with positive ids. keepChoice, when
        /// given, is kept in place of the current selection; ShowMeeting passes the stored
        /// meeting's kind this way.
        /// </summary>
        private void ReloadMeetingKinds(MeetingKindChoice keepChoice = null)
        {
            var current = keepChoice ?? ComboMeetingKind.SelectedItem as MeetingKindChoice;
            int keepId = current == null ? 0 : current.TypeId;

            _filling = true;
            ComboMeetingKind.Items.Clear();
            var activeKindIds = new List<int>();
            foreach (var type in MeetingCache().Types)
            {
                if (!type.IsMeetingKind || !type.IsActive || type.TypeId <= 0)
                {
                    continue;
                }

                ComboMeetingKind.Items.Add(new MeetingKindChoice(type.TypeId, type.Code, type.Label));
                activeKindIds.Add(type.TypeId);
            }

            // ClerkMeetingRules.RestoreOpenKind decides from whether a stored meeting is open, the
            // kept id and the active ids. When it agrees, the kept choice is appended and selected
            // although the loop left it out; otherwise SelectKind selects the kept id.
            if (ClerkMeetingRules.RestoreOpenKind(_editingMeetingId > 0, keepId, activeKindIds)
                && current != null)
            {
                ComboMeetingKind.Items.Add(current);
                ComboMeetingKind.SelectedItem = current;
            }
            else
            {
                SelectKind(keepId);
            }

            _filling = false;
        }

        /// <summary>
        /// Rebuilds the file form's meeting box from all cached meetings, past and upcoming, while
        /// keeping what the clerk had typed or picked.
        /// </summary>
        private void ReloadMeetingChoices()
        {
            string keepText = TextMeeting.Text;
            _filling = true;
            TextMeeting.Items.Clear();
            FileMeetingChoice keepPick = null;
            foreach (var row in CachedMeetings(null))
            {
                var choice = new FileMeetingChoice(row);
                TextMeeting.Items.Add(choice);
                // Only the first item whose text matches the old text is taken, so two meetings
                // with the same label resolve to the earlier one in cache order.
                if (keepPick == null
                    && string.Equals(choice.ToString(), keepText, StringComparison.Ordinal))
                {
                    keepPick = choice;
                }
            }

            if (keepPick != null)
            {
                TextMeeting.SelectedItem = keepPick;
            }
            else
            {
                // With no matching item, the selection is cleared and the typed text is put back,
                // which TryPickedMeeting then rejects.
                TextMeeting.SelectedIndex = -1;
                TextMeeting.Text = keepText;
            }

            _filling = false;

            // A list that lost its place to a refill leaves the pick void.
            RememberPickedMeeting();
        }

        /// <summary>
        /// Rebuilds the find filter with an all-meetings entry at index 0 followed by every cached
        /// meeting. The previous choice is found again by id; if it is gone, index 0 stays
        /// selected, so a vanished meeting falls back to all.
        /// </summary>
        private void ReloadFindMeetings()
        {
            int keepId = SelectedFindMeetingId();
            _filling = true;
            ComboFindMeeting.Items.Clear();
            ComboFindMeeting.Items.Add(new FindMeetingChoice(0, Strings.Get("ClerkMeet_FindAll")));
            foreach (var row in CachedMeetings(null))
            {
                ComboFindMeeting.Items.Add(new FindMeetingChoice(row.MeetingId, FileLabel(row)));
            }

            int select = 0;
            for (int i = 0; i < ComboFindMeeting.Items.Count; i++)
            {
                var choice = ComboFindMeeting.Items[i] as FindMeetingChoice;
                if (choice != null && choice.MeetingId == keepId)
                {
                    select = i;
                    break;
                }
            }

            if (ComboFindMeeting.Items.Count > 0)
            {
                ComboFindMeeting.SelectedIndex = select;
            }

            _filling = false;
        }

        /// <summary>
        /// Lists calendar suggestions first, only on the upcoming view after a successful read,
        /// then the stored meetings for the current filter. The row with selectId is selected under
        /// _filling, so the editor is not reloaded. The status line is then refreshed by hand
        /// because the selection handler was skipped.
        /// </summary>
        private void ReloadMeetingList(int selectId)
        {
            _filling = true;
            ListMeetings.Items.Clear();
            if (_meetingsUpcoming && _calendarRead == CalendarReadKind.Ready)
            {
                foreach (var suggestion in CurrentSuggestions())
                {
                    ListMeetings.Items.Add(new CalendarChoice(suggestion));
                }
            }

            int select = -1;
            foreach (var row in CachedMeetings(_meetingsUpcoming))
            {
                ListMeetings.Items.Add(new MeetingChoice(row));
                if (row.MeetingId == selectId)
                {
                    select = ListMeetings.Items.Count - 1;
                }
            }

            if (select >= 0)
            {
                ListMeetings.SelectedIndex = select;
            }

            _filling = false;
            ShowCalendarStatus();
        }

        /// <summary>
        /// Reads the shared calendar without holding the page. The stored meetings show at
        /// once; suggestions fill in when the calendar answers.
        /// </summary>
        private void LoadCalendarSuggestions()
        {
            // Each load takes a new ticket number, and ApplyCalendarLoad drops any answer whose
            // ticket is no longer the newest. For example, if reloads start tickets 4 and 5 and
            // the read for 4 answers last, that answer is ignored.
            int ticket = ++_calendarTicket;
            DateTime start = DateTime.Today;
            // The window read is 90 days from today.
            DateTime end = start.AddDays(90);
            Task.Run(() => ClerkCalendarRead.Load(start, end)).ContinueWith(task =>
            {
                // A callback that lands after the form closed would touch disposed controls.
                if (IsDisposed || !IsHandleCreated)
                {
                    return;
                }

                try
                {
                    // BeginInvoke posts the result to the UI thread, where the controls and the
                    // calendar fields may be touched.
                    BeginInvoke(new Action(() => ApplyCalendarLoad(ticket, task)));
                }
                catch (InvalidOperationException)
                {
                    // Disposed between the check and the post. The callback is spent.
                }
            });
        }

        /// <summary>
        /// Turns the finished task into one of three states: not configured, a good answer with its
        /// events, or failure. Failure also covers a faulted or cancelled task and a null result.
        /// Reading task.Result only after RanToCompletion keeps a failed task from rethrowing here.
        /// </summary>
        private void ApplyCalendarLoad(int ticket, System.Threading.Tasks.Task<ClerkCalendarLoad> task)
        {
            if (ticket != _calendarTicket || IsDisposed)
            {
                return;
            }

            var load = task.Status == TaskStatus.RanToCompletion ? task.Result : null;
            if (load != null && load.NotConfigured)
            {
                _calendarRead = CalendarReadKind.NotSetUp;
                _calendarHits = new List<ClerkAgendaRules.CalendarHit>();
            }
            else if (load != null && load.Ok)
            {
                _calendarRead = CalendarReadKind.Ready;
                // The events are copied into a new list, so the field holds its own list apart
                // from load.Events.
                _calendarHits = new List<ClerkAgendaRules.CalendarHit>(load.Events);
            }
            else
            {
                _calendarRead = CalendarReadKind.Failed;
                _calendarHits = new List<ClerkAgendaRules.CalendarHit>();
            }

            // The list is rebuilt so the suggestions appear, keeping the open meeting selected.
            ReloadMeetingList(_editingMeetingId);
        }

        /// <summary>
        /// Builds one CalendarKind per active meeting type, with its entries from
        /// ClerkAgendaRules.CalendarEntries. A type with no stored calendar words passes null
        /// words, because TryGetValue leaves the out value null.
        /// </summary>
        private List<ClerkAgendaRules.CalendarSuggestion> CurrentSuggestions()
        {
            var cache = MeetingCache();
            var kinds = new List<ClerkAgendaRules.CalendarKind>();
            foreach (var type in cache.Types)
            {
                if (!type.IsMeetingKind || !type.IsActive || type.TypeId <= 0)
                {
                    continue;
                }

                string words;
                cache.CalendarWords.TryGetValue(type.TypeId, out words);
                kinds.Add(new ClerkAgendaRules.CalendarKind
                {
                    TypeId = type.TypeId,
                    Code = type.Code,
                    Label = type.Label,
                    Entries = ClerkAgendaRules.CalendarEntries(words, type.Code, type.Label)
                });
            }

            // Dismissed keys and keys already held by stored meetings are joined into one known
            // list for SuggestMeetings.
            var known = new List<string>(cache.DismissedEventKeys);
            known.AddRange(cache.CalendarEventKeys);
            return ClerkAgendaRules.SuggestMeetings(_calendarHits, kinds, known, DateTime.Today);
        }

        /// <summary>
        /// Sets the calendar line in order of precedence: a not-set-up or failed read on the
        /// upcoming view, then a change against the selected stored meeting, then the selected
        /// suggestion's event, otherwise blank.
        /// </summary>
        private void ShowCalendarStatus()
        {
            if (_meetingsUpcoming && _calendarRead == CalendarReadKind.NotSetUp)
            {
                LabelMeetingsCalendar.Text = Strings.Get("ClerkMeet_CalendarNotSetUp");
                return;
            }

            if (_meetingsUpcoming && _calendarRead == CalendarReadKind.Failed)
            {
                LabelMeetingsCalendar.Text = Strings.Get("ClerkMeet_CalendarUnread");
                return;
            }

            // A date changed in the diary gets flagged against its own meeting. A suggestion
            // is not a meeting yet, so it is not flagged: there is nothing saved to conflict.
            var meeting = ListMeetings.SelectedItem as MeetingChoice;
            if (meeting != null)
            {
                var changed = ClerkAgendaRules.ChangedCalendarEvent(
                    meeting.Meeting.CalendarEventKey,
                    meeting.Meeting.MeetingDate,
                    meeting.Meeting.StartTime,
                    _calendarHits);
                LabelMeetingsCalendar.Text = changed == null
                    ? string.Empty
                    : Strings.Get("ClerkMeet_CalendarChanged");
                return;
            }

            var pick = ListMeetings.SelectedItem as CalendarChoice;
            if (pick != null)
            {
                LabelMeetingsCalendar.Text = CalendarLine(pick.Suggestion.Event);
                return;
            }

            LabelMeetingsCalendar.Text = string.Empty;
        }

        /// <summary>
        /// The event's time text follows the current culture and goes into the format string
        /// together with the title.
        /// </summary>
        private static string CalendarLine(ClerkAgendaRules.CalendarHit hit)
        {
            var when = ClerkAgendaRules.SuggestionWhen(hit.When, hit.AllDay, System.Globalization.CultureInfo.CurrentCulture);
            return string.Format(Strings.Get("ClerkMeet_FromCalendar"), hit.Title, when);
        }

        /// <summary>
        /// Resets the editor to a new entry not linked to any event; _calendarEventKey is emptied
        /// so a save is not tied to one. The fields are set under _filling, and the first kind is
        /// selected if none is. ApplyKindDefaults then fills place, quorum and start time from that
        /// kind.
        /// </summary>
        private void ShowBlankMeeting()
        {
            _calendarEventKey = string.Empty;
            ReloadMeetingKinds();
            _filling = true;
            SetMeetingDate(DateTime.Today);
            SetUntilDate(DateTime.Today);
            CheckMeetingUntil.Checked = false;
            TextMeetingTitle.Text = string.Empty;
            TextMeetingPlace.Text = string.Empty;
            NumericMeetingQuorum.Value = 0;
            ComboMeetingQuorum.SelectedIndex = 0;
            ComboMeetingStatus.SelectedIndex = 0;
            PickerMeetingTime.Value = DateTime.Today.AddHours(18);
            LabelMeetingRecord.Text = string.Empty;
            if (ComboMeetingKind.Items.Count > 0 && ComboMeetingKind.SelectedIndex < 0)
            {
                ComboMeetingKind.SelectedIndex = 0;
            }

            _filling = false;
            ApplyKindDefaults();
            RefreshQuorumLine();
            LoadMeetingAgenda();
            LoadRoll();
        }

        /// <summary>
        /// Loads a stored row into the editor. _editingMeetingId is set before ReloadMeetingKinds
        /// so RestoreOpenKind sees an open meeting, and the row's own kind is passed as the one to
        /// keep.
        /// </summary>
        private void ShowMeeting(ClerkMeetingRow row)
        {
            _editingMeetingId = row.MeetingId;
            _calendarEventKey = row.CalendarEventKey;
            ReloadMeetingKinds(new MeetingKindChoice(row.KindTypeId, row.KindCode, row.KindLabel));
            _filling = true;
            EnsureKind(row);
            SetMeetingDate(row.MeetingDate);
            if (row.SubmitUntil != null)
            {
                SetUntilDate(row.SubmitUntil.Value);
                CheckMeetingUntil.Checked = true;
            }
            else
            {
                // Without a deadline, the until calendar rests on the meeting date with the box
                // unticked, so ticking it starts from that day.
                SetUntilDate(row.MeetingDate);
                CheckMeetingUntil.Checked = false;
            }

            TextMeetingTitle.Text = row.Title;
            TextMeetingPlace.Text = row.Place;
            SelectQuorum(row.QuorumMode);
            NumericMeetingQuorum.Value = Clamp(row.QuorumValue ?? 0, NumericMeetingQuorum);
            SelectStatus(row.Status);
            // A null start time shows as 18:00.
            PickerMeetingTime.Value = DateTime.Today.Add(row.StartTime ?? TimeSpan.FromHours(18));
            LabelMeetingRecord.Text = string.Empty;
            _filling = false;
            RefreshQuorumLine();
            LoadMeetingAgenda();
            LoadRoll();
        }

        /// <summary>
        /// Place, quorum mode and quorum value are always overwritten with the kind's defaults, but
        /// the start time only when the kind has one.
        /// </summary>
        private void ApplyKindDefaults()
        {
            var kind = ComboMeetingKind.SelectedItem as MeetingKindChoice;
            if (kind == null)
            {
                return;
            }

            var prefill = ClerkDocumentsDatabase.Instance.PrefillMeeting(kind.TypeId);
            _filling = true;
            TextMeetingPlace.Text = prefill.Place;
            SelectQuorum(prefill.QuorumMode);
            NumericMeetingQuorum.Value = Clamp(prefill.QuorumValue ?? 0, NumericMeetingQuorum);
            if (prefill.Start != null)
            {
                PickerMeetingTime.Value = DateTime.Today.Add(prefill.Start.Value);
            }

            _filling = false;
            RefreshQuorumLine();
        }

        /// <summary>
        /// Has three outcomes: unknown members, a members-only line when the quorum is 0 or less,
        /// or the needed count from ClerkMeetingRules.Needed with the member count. For example,
        /// with 12 voting members and a quorum of 0, the members line shows 12.
        /// </summary>
        private void RefreshQuorumLine()
        {
            if (_votingMembers == null)
            {
                LabelMeetingQuorumResult.Text = Strings.Get("ClerkMeet_MembersUnknown");
                return;
            }

            int quorum = (int)NumericMeetingQuorum.Value;
            if (quorum <= 0)
            {
                LabelMeetingQuorumResult.Text = string.Format(
                    Strings.Get("ClerkMeet_MembersLine"), _votingMembers.Value);
                return;
            }

            int needed = ClerkMeetingRules.Needed(SelectedQuorumMode(), quorum, _votingMembers.Value);
            LabelMeetingQuorumResult.Text = string.Format(
                Strings.Get("ClerkMeet_QuorumLine"), needed, _votingMembers.Value);
        }

        /// <summary>
        /// _syncingMeeting is raised so setting the year box and the calendar does not trigger the
        /// pair's handlers. Start and end are both set, leaving a single selected day.
        /// </summary>
        private void SetMeetingDate(DateTime day)
        {
            _syncingMeeting = true;
            NumericMeetingYear.Value = Clamp(day.Year, NumericMeetingYear);
            CalendarMeetingDate.SelectionStart = day.Date;
            CalendarMeetingDate.SelectionEnd = day.Date;
            _syncingMeeting = false;
        }
    }
}
