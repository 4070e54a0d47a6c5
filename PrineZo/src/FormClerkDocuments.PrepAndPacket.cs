/*
 * Handles the meeting-preparation side of the clerk form. It stages a report file, records prep
 * steps, confirms quorum, checks the church calendars for the meeting notice, and builds, prints
 * or emails the agenda packet. Most actions first pass RequireSavedMeeting, because every stored
 * result is keyed by _editingMeetingId. The prep checkboxes are redrawn by ReloadPrepChecks under
 * the _filling guard, so redrawing does not write back through CheckPrep_CheckedChanged. The
 * calendar check reads the local calendar at once and the cloud calendar on a background task.
 * _noticeTicket lets ApplyNotice drop results from checks that a newer one replaced.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo;

namespace PrineZo
{
    public partial class FormClerkDocuments : Form
    {
        private void ButtonPrepEmailAgenda_Click(object sender, EventArgs e)
        {
            // Hands the click to the agenda email handler with the same sender and arguments.
            ButtonAgendaEmail_Click(sender, e);
        }

        private void ButtonPrepCheckMail_Click(object sender, EventArgs e)
        {
            // Only sets a message in the report label; nothing is read or sent from here.
            LabelPrepReport.Text = Strings.Get("ClerkAgenda_MailLater");
        }

        /// <summary>
        /// Stages the chosen file in memory: nothing is saved until ButtonPrepUseFile_Click stores
        /// _pendingReport against the meeting.
        /// </summary>
        private void ButtonPrepAddFile_Click(object sender, EventArgs e)
        {
            using OpenFileDialog dialog = new OpenFileDialog();
            // The dialog filter joins a translated label to the allowed-file pattern with the "|"
            // separator that OpenFileDialog filters need.
            dialog.Filter = Strings.Get("ClerkFile_Filter") + "|" + RestrictedDocumentRules.FileDialogPattern;
            dialog.CheckFileExists = true;
            dialog.Multiselect = false;
            dialog.Title = Strings.Get("ClerkAgenda_ButtonAddFile_Text");
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
            {
                return;
            }
            string chosen = dialog.FileName ?? string.Empty;
            string name = Path.GetFileName(chosen);
            // The type is judged from the file name alone, before any bytes are read. A rejected
            // pick leaves an earlier staged file in place.
            if (!ClerkDocumentCatalog.TryFileType(name, out _))
            {
                LabelPrepReport.Text = Strings.Get("ClerkFile_BadType");
                return;
            }
            // Replaces any previously staged bytes and name. Read errors from File.ReadAllBytes
            // are not caught here.
            _pendingReport = File.ReadAllBytes(chosen);
            _pendingReportName = name;
            LabelPrepReport.Text = string.Format(Strings.Get("ClerkAgenda_FileReady"), name);
        }

        private void ButtonPrepUseFile_Click(object sender, EventArgs e)
        {
            // The staged-file check comes before the saved-meeting check, so with neither present
            // the user is told about the missing file first.
            if (_pendingReport == null || _pendingReport.Length == 0)
            {
                LabelPrepReport.Text = Strings.Get("ClerkAgenda_NeedFile");
                return;
            }
            if (!RequireSavedMeeting())
            {
                return;
            }
            // The title uses the church's print culture, not the screen culture, because it
            // becomes the stored document title.
            CultureInfo culture = ClerkAgendaRules.PrintCulture(OverdueAlertLanguage.ReadChurchDefault());
            DateTime month = ClerkAgendaRules.FinancialMonth(MeetingDay());
            string title = string.Format(Strings.Get("ClerkAgenda_Financial", culture),
                month.ToString("MMMM yyyy", culture));
            ClerkDocumentSave save = new ClerkDocumentSave
            {
                TypeCode = "meeting_report",
                Title = title,
                DocumentDate = MeetingDay(),
                MeetingName = MeetingLabel(),
                MeetingId = _editingMeetingId,
                OriginalFileName = _pendingReportName,
                FileData = _pendingReport,
                MeetingTypeCode = SelectedMeetingKindCode()
            };
            // failure carries a string key; an empty key falls back to the generic save-failed
            // text.
            if (!ClerkDocumentsDatabase.Instance.SaveDocument(save, out string failure, out int documentId, out _))
            {
                LabelPrepReport.Text = Strings.Get(failure.Length == 0 ? "ClerkMeet_SaveFailed" : failure);
                return;
            }
            // Only the first agenda row with Standing 2 gets the document. If no row has it, the
            // document is still saved and step 2 still marked, but nothing is attached.
            foreach (ClerkAgendaItemRow row in ClerkDocumentsDatabase.Instance.ListMeetingAgenda(_editingMeetingId))
            {
                if (row.Standing == 2)
                {
                    ClerkDocumentsDatabase.Instance.AttachAgendaDocument(_editingMeetingId, row.ItemId, documentId);
                    break;
                }
            }
            // The staged file is cleared only after a successful save, so after a failed save the
            // same file can be used again.
            _pendingReport = null;
            _pendingReportName = string.Empty;
            // Step 2 is the reports step, the same number PrepStepOf gives CheckPrepReports and
            // ReloadPrepChecks reads back.
            ClerkDocumentsDatabase.Instance.MarkPrepStep(_editingMeetingId, 2, true);
            LabelPrepReport.Text = Strings.Get("ClerkAgenda_FileUsed");
            ReloadPrepChecks();
            ReloadAgendaList();
        }

        private void ButtonPrepSignIn_Click(object sender, EventArgs e)
        {
            PrintSignInSheet();
        }

        private void ButtonPrepCalendar_Click(object sender, EventArgs e)
        {
            if (!RequireSavedMeeting())
            {
                return;
            }
            // The result is shown later, when the asynchronous calendar read finishes in
            // ApplyNotice.
            CheckMeetingCalendar();
        }

        private void ButtonPrepConfirmQuorum_Click(object sender, EventArgs e)
        {
            if (!RequireSavedMeeting())
            {
                return;
            }
            // An unknown member count is passed as 0 to the quorum rule, while the message shows
            // the "members unknown" text instead of a number.
            int needed = ClerkMeetingRules.Needed(SelectedQuorumMode(), (int)NumericMeetingQuorum.Value, _votingMembers ?? 0);
            LabelPrepReport.Text = string.Format(Strings.Get("ClerkAgenda_QuorumLine"), needed,
                _votingMembers?.ToString(CultureInfo.CurrentCulture) ?? Strings.Get("ClerkMeet_MembersUnknown"));
            // Step 5 is the quorum checkbox. It is marked done once the line is shown, whatever
            // number was needed.
            ClerkDocumentsDatabase.Instance.MarkPrepStep(_editingMeetingId, 5, true);
            ReloadPrepChecks();
        }

        private void ButtonPacketPrint_Click(object sender, EventArgs e)
        {
            if (!RequireSavedMeeting())
            {
                return;
            }
            // When no part could be built, TryPacket has already written the reason to the report
            // label.
            if (!TryPacket(out byte[] packet, out string skipped))
            {
                return;
            }
            // Sent with duplex on, so PrintBytes asks for two-sided printing. Files that could not
            // join the packet are reported afterwards.
            PrintBytes(packet, "packet.pdf", true);
            if (skipped.Length > 0)
            {
                LabelPrepReport.Text = string.Format(Strings.Get("ClerkAgenda_PacketSkipped"), skipped);
            }
        }

        private void ButtonPacketEmail_Click(object sender, EventArgs e)
        {
            if (!RequireSavedMeeting())
            {
                return;
            }
            if (!TryPacket(out byte[] packet, out string skipped))
            {
                return;
            }
            // Recipients are resolved for the "agenda" type code. A skipped list then replaces
            // whatever outcome text EmailFile put in the label.
            EmailBytes(packet, "packet.pdf", Strings.Get("ClerkAgenda_ButtonPacketEmail_Text"), "agenda");
            if (skipped.Length > 0)
            {
                LabelPrepReport.Text = string.Format(Strings.Get("ClerkAgenda_PacketSkipped"), skipped);
            }
        }

        private void CheckPrep_CheckedChanged(object sender, EventArgs e)
        {
            // Shared by all prep checkboxes. _filling is set whenever code changes Checked, so
            // those changes are not stored as user actions.
            if (_filling || !(sender is CheckBox box))
            {
                return;
            }
            if (_editingMeetingId <= 0)
            {
                // With no saved meeting the tick is reverted under _filling so this handler does
                // not run again, and then the save-first message is shown.
                _filling = true;
                box.Checked = false;
                _filling = false;
                RequireSavedMeeting();
                return;
            }
            int step = PrepStepOf(box);
            // The notice step cannot be ticked by hand while the last calendar check has not found
            // the notice. Unticking it is still stored.
            if (step == 4 && _noticeMissing && box.Checked)
            {
                _filling = true;
                box.Checked = false;
                _filling = false;
                return;
            }
            ClerkDocumentsDatabase.Instance.MarkPrepStep(_editingMeetingId, step, box.Checked);
        }

        private void ReloadPrepChecks()
        {
            // Visibility of each checkbox comes from the prep configuration and its tick from the
            // stored done steps. Indexes 0–5 match the numbers PrepStepOf returns.
            ClerkPrepConfig config = ClerkDocumentsDatabase.Instance.ReadPrepConfig();
            HashSet<int> done = ClerkDocumentsDatabase.Instance.ReadPrepDone(_editingMeetingId);
            _filling = true;
            ShowPrep(CheckPrepMinutes, config.Minutes, done.Contains(0));
            ShowPrep(CheckPrepAgenda, config.Agenda, done.Contains(1));
            ShowPrep(CheckPrepReports, config.Reports, done.Contains(2));
            ShowPrep(CheckPrepSignIn, config.SignIn, done.Contains(3));
            // A stored done notice step shows unticked unless the latest calendar check found the
            // notice, that is state 1 in ApplyNotice.
            ShowPrep(CheckPrepNotice, config.Notice, done.Contains(4) && !_noticeMissing);
            ShowPrep(CheckPrepQuorum, config.Quorum, done.Contains(5));
            _filling = false;
        }

        private void ClearNoticeResult()
        {
            // "Missing" is the starting assumption for every check, until ApplyNotice proves the
            // notice is there.
            _noticeMissing = true;
            LabelPrepNotice.Text = string.Empty;
        }

        private void CheckMeetingCalendar()
        {
            ClearNoticeResult();
            // No saved meeting → no calendar result can be recorded. Asking would only make someone wait for an answer that has to be thrown away.
            if (_editingMeetingId <= 0)
            {
                return;
            }
            // Redrawn now so the notice checkbox shows unticked while the check runs, since
            // _noticeMissing was just set.
            ReloadPrepChecks();
            // Meeting id, words, day and start time are captured here, so later edits on the form
            // do not change what the result is matched against.
            int meetingId = _editingMeetingId;
            string words = NoticeWords();
            DateTime day = MeetingDay();
            TimeSpan start = PickerMeetingTime.Value.TimeOfDay;
            List<ClerkAgendaRules.NoticeEvent> local = new List<ClerkAgendaRules.NoticeEvent>();
            // The local church calendar is read synchronously on the UI thread. Only the cloud
            // read runs on the background task.
            bool localRead = TryReadLocalNoticeEvents(day, local);
            // Each check takes a new ticket number. ApplyNotice ignores any result whose ticket is
            // no longer the latest.
            int ticket = ++_noticeTicket;
            // The window runs from midnight of the meeting day to the next midnight. ContinueWith
            // runs whether the load succeeded or faulted, and the task itself is passed on for
            // inspection.
            Task.Run(() => ClerkCalendarRead.Load(day.Date, day.Date.AddDays(1)))
                .ContinueWith(task =>
                {
                    // This continuation runs off the UI thread. Without a live window handle,
                    // BeginInvoke cannot deliver the result.
                    if (IsDisposed || !IsHandleCreated)
                    {
                        return;
                    }
                    try
                    {
                        BeginInvoke(new Action(() => ApplyNotice(ticket, meetingId, words, day, start, local, localRead, task)));
                    }
                    catch (InvalidOperationException)
                    {
                        // The form closed while the calendar was being read; nothing is left to update.
                    }
                });
        }

        private void ApplyNotice(int ticket, int meetingId, string words, DateTime day, TimeSpan start, List<ClerkAgendaRules.NoticeEvent> local, bool localRead, Task<ClerkCalendarLoad> task)
        {
            // A newer check, or another meeting, has taken over since this one began.
            if (ticket != _noticeTicket || _editingMeetingId != meetingId || IsDisposed)
            {
                return;
            }
            // A faulted or cancelled read is replaced by a load with no events, so task.Result is
            // never touched on a failed task, where it would throw.
            ClerkCalendarLoad cloud = task.Status == TaskStatus.RanToCompletion
                ? task.Result
                : new ClerkCalendarLoad(true, false, Array.Empty<ClerkAgendaRules.CalendarHit>(), false);
            // Local events come first. Cloud events are added only when the cloud read succeeded.
            List<ClerkAgendaRules.NoticeEvent> events = new List<ClerkAgendaRules.NoticeEvent>(local);
            if (cloud.Ok)
            {
                foreach (ClerkAgendaRules.CalendarHit hit in cloud.Events)
                {
                    events.Add(new ClerkAgendaRules.NoticeEvent { Title = hit.Title, When = hit.When, AllDay = hit.AllDay });
                }
            }
            // A cloud read that was attempted and failed is passed separately from "nothing could
            // be read". read is true when either source was read.
            bool cloudFailed = cloud.Attempted && !cloud.Ok;
            bool read = localRead || cloud.Ok;
            int state = ClerkAgendaRules.NoticeState(read, cloudFailed, ClerkAgendaRules.MatchNotice(events, day, start, words));
            // Only state 1 counts as found. States 0, 3 and every other value leave the notice
            // missing.
            _noticeMissing = state != 1;
            ClerkDocumentsDatabase.Instance.SetCalendarState(meetingId, state);
            // The date is built from plain numbers as month/day/year, without leading zeros or
            // culture formatting.
            string date = $"{day.Month}/{day.Day}/{day.Year}";
            string entry = FirstNoticeWords(words);
            LabelPrepNotice.Text = state switch
            {
                1 => string.Format(Strings.Get("ClerkAgenda_CalendarFound"), entry, date),
                3 => string.Format(Strings.Get("ClerkAgenda_CalendarMismatch"), entry, date),
                0 => Strings.Get("ClerkAgenda_CalendarUnread"),
                _ => string.Format(Strings.Get("ClerkAgenda_CalendarMissing"), entry, date)
            };
            // The stored notice step is undone whenever the notice was not found, so the database
            // matches the unticked checkbox.
            if (_noticeMissing)
            {
                ClerkDocumentsDatabase.Instance.MarkPrepStep(meetingId, 4, false);
            }
            ReloadPrepChecks();
        }

        private static string FirstNoticeWords(string words)
        {
            // Shown as the first word or phrase, so the result reads naturally whether one word or several were set.
            foreach (string entry in ClerkAgendaRules.SplitCalendarEntries(words))
            {
                // Returns the first entry. If the split yields none, the whole string is returned,
                // which may be empty.
                return entry;
            }
            return words;
        }

        private void AppendMeetingChecklist()
        {
            // Adds rows to ListChecklist without clearing it first. It adds owed-minutes rows for
            // past meetings and calendar-deadline rows for upcoming ones.
            ClerkPrepConfig config = ClerkDocumentsDatabase.Instance.ReadPrepConfig();
            HashSet<int> minutesDocumented = new HashSet<int>();
            // The wide date range takes in every minutes document. Rows with MeetingId 0 or less
            // are not tied to a meeting and are ignored.
            foreach (ClerkDocumentRow row in ClerkDocumentsDatabase.Instance.ListDocuments(new ClerkDocumentQuery { TypeCode = "minutes", StartDate = new DateTime(1900, 1, 1), EndDate = new DateTime(2200, 12, 31) }))
            {
                if (row.MeetingId > 0)
                {
                    minutesDocumented.Add(row.MeetingId);
                }
            }
            foreach (ClerkMeetingRow meeting in ClerkDocumentsDatabase.Instance.ListMeetings(null))
            {
                // Meetings with Status 3 get no checklist rows at all.
                if (meeting.Status == 3)
                {
                    continue;
                }
                // Status 1 marks a meeting as past even when its date is still ahead.
                bool past = meeting.MeetingDate.Date < DateTime.Today || meeting.Status == 1;
                if (past && !minutesDocumented.Contains(meeting.MeetingId))
                {
                    ListViewItem minutes = new ListViewItem(Strings.Get("ClerkAgenda_ChecklistMinutes"));
                    minutes.SubItems.Add(meeting.KindLabel + ", " + meeting.MeetingDate.Month + "/" + meeting.MeetingDate.Day + "/" + meeting.MeetingDate.Year);
                    minutes.SubItems.Add(string.Empty);
                    ListChecklist.Items.Add(minutes);
                }
                // A meeting dated today gets a notice row, and also a minutes row if it has Status
                // 1 and no minutes.
                if (meeting.MeetingDate.Date >= DateTime.Today)
                {
                    // The deadline is derived from the meeting date and the configured number of
                    // notice days.
                    DateTime deadline = ClerkAgendaRules.NoticeDeadline(meeting.MeetingDate, config.NoticeDays);
                    ListViewItem notice = new ListViewItem(Strings.Get("ClerkAgenda_ChecklistCalendar"));
                    notice.SubItems.Add(deadline.Month + "/" + deadline.Day + "/" + deadline.Year);
                    notice.SubItems.Add(meeting.KindLabel);
                    ListChecklist.Items.Add(notice);
                }
            }
        }

        /// <summary>
        /// Returns true even when no events exist. On any exception it logs and returns false,
        /// though events added before the failure stay in the list.
        /// </summary>
        private static bool TryReadLocalNoticeEvents(DateTime day, List<ClerkAgendaRules.NoticeEvent> events)
        {
            try
            {
                foreach (EventsDatabase.WholeChurchEvent row in EventsDatabase.Instance.ListWholeChurchEvents(day.Date, day.Date.AddDays(1)))
                {
                    EventsDatabase.WholeChurchEvent item = row;
                    if (!item.StartDateTime.HasValue)
                    {
                        // Events with no start time cannot be matched to the meeting and are
                        // skipped.
                        continue;
                    }
                    DateTime when = item.StartDateTime.Value;
                    // A start at exactly midnight is taken to mean an all-day event.
                    events.Add(new ClerkAgendaRules.NoticeEvent { Title = item.EventName ?? string.Empty, When = when, AllDay = when.TimeOfDay == TimeSpan.Zero });
                }
                return true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The church calendar could not be read for the meeting notice.", ex);
                return false;
            }
        }

        private byte[] BuildAgendaPdf()
        {
            CultureInfo culture = ClerkAgendaRules.PrintCulture(OverdueAlertLanguage.ReadChurchDefault());
            List<ClerkAgendaPrintLine> lines = new List<ClerkAgendaPrintLine>();
            // Without a saved meeting the agenda is built with its header but no items.
            List<ClerkAgendaItemRow> items = _editingMeetingId <= 0 ? new List<ClerkAgendaItemRow>() : ClerkDocumentsDatabase.Instance.ListMeetingAgenda(_editingMeetingId);
            Dictionary<int, int> counts = new Dictionary<int, int>();
            foreach (ClerkAgendaItemRow item in items)
            {
                // Counts items per section, to tell whether a section holds a single item.
                counts[item.Section] = counts.TryGetValue(item.Section, out int count) ? count + 1 : 1;
            }
            foreach (ClerkAgendaItemRow item in items)
            {
                // Sections 5 and 8 (special orders and announcements in SectionTitle) are printed
                // as empty when their only item has Source 0. For example, one such item gives
                // true, and two items give false.
                bool onlyOne = (item.Section == 5 || item.Section == 8)
                    && counts[item.Section] == 1 && item.Source == 0;
                lines.Add(new ClerkAgendaPrintLine
                {
                    Section = SectionTitle(item.Section, culture),
                    Title = PrintTitle(item, culture, MeetingDay()),
                    EmptySection = onlyOne
                });
            }
            // Date and short time are formatted in the print culture, for example "M/d/yyyy"
            // followed by the culture's short time.
            string when = MeetingDay().ToString("M/d/yyyy", culture) + " " + PickerMeetingTime.Value.ToString("t", culture);
            return ClerkAgendaPdf.Build(ChurchTenantService.Instance.ChurchNameOrDefault, MeetingLabel(), when, TextMeetingPlace.Text.Trim(), lines, culture);
        }

        /// <summary>
        /// The agenda followed by every report attached to it, in one document.
        /// </summary>
        private bool TryPacket(out byte[] pdf, out string skipped)
        {
            // Starts empty, so a failed packet always hands back an empty array.
            pdf = Array.Empty<byte>();
            List<string> missing = new List<string>();
            List<byte[]> parts = new List<byte[]>();
            try
            {
                // A failed or throwing agenda is listed as "agenda.pdf" in skipped, and the packet
                // carries on with the attached files.
                if (!ClerkPacketPdf.TryAppend(parts, BuildAgendaPdf()))
                {
                    missing.Add("agenda.pdf");
                }
            }
            catch (Exception ex)
            {
                missing.Add("agenda.pdf");
                SimpleFileLogger.LogError("The agenda could not be added to the packet.", ex);
            }
            foreach (ClerkAgendaItemRow item in ClerkDocumentsDatabase.Instance.ListMeetingAgenda(_editingMeetingId))
            {
                // Rows with no document, or whose file cannot be read, are left out silently and
                // are not listed as skipped.
                if (item.DocumentId <= 0 || !ClerkDocumentsDatabase.Instance.TryReadFile(item.DocumentId, out ClerkDocumentFile attached, out _))
                {
                    continue;
                }
                string name = string.IsNullOrWhiteSpace(attached.FileName) ? "report.pdf" : attached.FileName;
                // Files are refused either by name through CanJoinPacket or when appending fails.
                // Either way they are listed by name.
                if (!ClerkAgendaRules.CanJoinPacket(name) || !ClerkPacketPdf.TryAppend(parts, attached.Data))
                {
                    missing.Add(name);
                }
            }
            skipped = string.Join(", ", missing);
            // With no parts at all the label explains, using the generic failure text when nothing
            // was even listed as skipped.
            if (parts.Count == 0)
            {
                LabelPrepReport.Text = skipped.Length == 0
                    ? Strings.Get("ClerkMeet_SaveFailed")
                    : string.Format(Strings.Get("ClerkAgenda_PacketSkipped"), skipped);
                return false;
            }
            pdf = ClerkPacketPdf.Compose(parts);
            // An empty composed result returns false without setting any label text.
            return pdf.Length > 0;
        }

        private bool TryMinutesFile(out ClerkDocumentFile file)
        {
            file = new ClerkDocumentFile();
            // Uses only the first Standing 1 row that has a document. If reading that file fails,
            // later rows are not tried.
            foreach (ClerkAgendaItemRow row in ClerkDocumentsDatabase.Instance.ListMeetingAgenda(_editingMeetingId))
            {
                if (row.Standing == 1 && row.DocumentId > 0)
                {
                    return ClerkDocumentsDatabase.Instance.TryReadFile(row.DocumentId, out file, out _);
                }
            }
            return false;
        }

        private bool PrintBytes(byte[] pdf, string name, bool duplex)
        {
            // An empty PDF returns false before any temporary file is written.
            if (pdf.Length == 0)
            {
                return false;
            }
            // The path is the temp directory plus the given name, so two prints with the same name
            // share one temporary file.
            string folder = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllBytes(folder, pdf);
            try
            {
                ClerkPrint.Choice choice;
                PrinterSettings settings;
                if (duplex)
                {
                    // Duplex.Vertical asks the print dialog for two-sided printing.
                    choice = ClerkPrint.Ask(this, folder, Duplex.Vertical, out settings);
                }
                else
                {
                    choice = ClerkPrint.Ask(this, folder, out settings);
                }
                // True only when the user chose a printer, settings came back and the send
                // succeeded.
                return choice == ClerkPrint.Choice.Chosen && settings != null && ClerkPrint.TrySend(settings, folder, true);
            }
            finally
            {
                // The temporary file is removed even when printing throws. A failed delete is
                // ignored.
                try { File.Delete(folder); } catch (IOException) { }
            }
        }

        private bool PrintFile(ClerkDocumentFile file, bool duplex)
        {
            // Falls back to "minutes.pdf" when the stored file has no name.
            return PrintBytes(file.Data, string.IsNullOrWhiteSpace(file.FileName) ? "minutes.pdf" : file.FileName, duplex);
        }

        private bool EmailBytes(byte[] pdf, string name, string title, string typeCode)
        {
            // Wraps raw PDF bytes as a document file so they can go through the same email path as
            // stored documents.
            ClerkDocumentFile file = new ClerkDocumentFile
            {
                Title = title,
                FileName = name,
                MimeType = "application/pdf",
                Data = pdf
            };
            return EmailFile(file, typeCode);
        }

        private bool EmailFile(ClerkDocumentFile file, string typeCode)
        {
            // problem is a string key. On failure it names the error, and on success it may carry
            // a partial-recipients warning.
            if (!ClerkDocumentsDatabase.Instance.TryResolveRecipients(typeCode, out List<string> addresses, out List<string> who, out string problem))
            {
                LabelPrepReport.Text = Strings.Get(problem.Length == 0 ? "ClerkEmail_SendFailed" : problem);
                return false;
            }
            // A partial recipient list is passed into the email dialog as a note. Any other
            // problem key is ignored on success.
            string note = problem == "ClerkEmail_RecipientsPartial" ? Strings.Get(problem) : string.Empty;
            using FormClerkEmail mail = new FormClerkEmail();
            mail.Prepare(file, string.Join(", ", addresses), string.Join(", ", who), file.Title, file.Title, note, null);
            // Counts as sent only when the dialog returns OK with outcome text, which then
            // replaces the report label.
            if (OwnedDialog.ShowDialogInFront(this, mail) == DialogResult.OK && mail.OutcomeText.Length > 0)
            {
                LabelPrepReport.Text = mail.OutcomeText;
                return true;
            }
            return false;
        }

        private void MoveSelectedAgenda(bool up)
        {
            if (!(ListAgenda.SelectedItem is AgendaChoice choice))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_NeedItem"), Text);
                return;
            }
            // A refused move shows the cannot-move message and leaves the list as it was.
            if (!ClerkDocumentsDatabase.Instance.MoveAgendaItem(_editingMeetingId, choice.Item.ItemId, up))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_CannotMove"), Text);
                return;
            }
            ReloadAgendaList();
        }

        private void ClearMotionEditor()
        {
            TextMotion.Clear();
            TextDiscussion.Clear();
            TextReferred.Clear();
            TextVotesYes.Clear();
            TextVotesNo.Clear();
            TextVotesAbstain.Clear();
            CheckNoSecond.Checked = false;
            // Selects the configured default vote method. If it is absent, SelectVote leaves the
            // previous selection.
            SelectVote(ComboVoteMethod, ClerkDocumentsDatabase.Instance.ReadPrepConfig().DefaultVoteMethod);
            // Picks the first method only when nothing at all is selected.
            if (ComboVoteMethod.SelectedIndex < 0 && ComboVoteMethod.Items.Count > 0)
            {
                ComboVoteMethod.SelectedIndex = 0;
            }
            if (ComboVoteResult.Items.Count > 0)
            {
                ComboVoteResult.SelectedIndex = 0;
            }
            LabelMotionQuorum.Text = string.Empty;
        }

        private string AgendaLine(ClerkAgendaItemRow item)
        {
            return AgendaTitle(item) + "  ·  " + Strings.Get(SourceKey(item));
        }

        private string AgendaTitle(ClerkAgendaItemRow item)
        {
            // The screen uses the UI culture, while BuildAgendaPdf passes the church's print
            // culture.
            return PrintTitle(item, CultureInfo.CurrentUICulture, MeetingDay());
        }

        /// <summary>
        /// What an agenda row wants on a printed agenda: translated when the row still stands for something standard, otherwise its stored title.
        /// </summary>
        private static string PrintTitle(ClerkAgendaItemRow item, CultureInfo culture, DateTime meetingDate)
        {
            if (item.LabelKey == "ClerkAgenda_Financial")
            {
                // The financial report title is always derived from the meeting date, ignoring the
                // stored title.
                DateTime month = ClerkAgendaRules.FinancialMonth(meetingDate);
                return string.Format(Strings.Get(item.LabelKey, culture), month.ToString("MMMM yyyy", culture));
            }
            if (item.LabelKey == "ClerkAgenda_NewMembers")
            {
                // The stored title supplies the names inside the translated new-members pattern.
                return string.Format(Strings.Get(item.LabelKey, culture), item.Title);
            }
            // The translation is kept when it exists, and when the label key is
            // unknown the stored title is printed - never Strings.Get's echo of the key.
            if (item.LabelKey.Length > 0)
            {
                string translated = Strings.Get(item.LabelKey, culture);
                if (!string.Equals(translated, item.LabelKey, StringComparison.Ordinal))
                {
                    return translated;
                }
            }
            // Reached for an empty label key or one with no translation.
            return item.Title;
        }

        private static string SectionTitle(int section, CultureInfo culture)
        {
            // Sections 0–8 have their own headings; any other number prints as adjournment.
            string key = section switch
            {
                0 => "ClerkAgenda_ItemCall",
                1 => "ClerkAgenda_ItemPrayer",
                2 => "ClerkAgenda_ItemMinutes",
                3 => "ClerkAgenda_ItemOfficers",
                4 => "ClerkAgenda_ItemSpecialReports",
                5 => "ClerkAgenda_ItemSpecialOrders",
                6 => "ClerkAgenda_ItemUnfinished",
                7 => "ClerkAgenda_ItemNewBusiness",
                8 => "ClerkAgenda_ItemAnnouncements",
                _ => "ClerkAgenda_ItemAdjourn"
            };
            return Strings.Get(key, culture);
        }

        private static string SourceKey(ClerkAgendaItemRow item)
        {
            // Sources 1, 2 and 4 have their own keys. Any other source is labelled by whether the
            // row is a standing item.
            if (item.Source == 1)
            {
                return "ClerkAgenda_SourceUnfinished";
            }
            if (item.Source == 2)
            {
                return "ClerkAgenda_SourceMembers";
            }
            if (item.Source == 4)
            {
                return "ClerkAgenda_SourceAdded";
            }
            return item.Standing != 0 ? "ClerkAgenda_SourceStanding" : "ClerkAgenda_SourceStandard";
        }

        private static string QuorumSentence(int quorum, int? present, int? needed)
        {
            // Quorum 1 reports met with counts, a missing count shown as 0. 2 is not met, and any
            // other value is unconfirmed.
            if (quorum == 1)
            {
                return string.Format(Strings.Get("ClerkAgenda_QuorumMet"), present ?? 0, needed ?? 0);
            }
            return quorum == 2 ? Strings.Get("ClerkAgenda_QuorumNotMet") : Strings.Get("ClerkAgenda_QuorumUnconfirmed");
        }

        private static int? ParseCount(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            // Blank or unparseable text gives null instead of 0, so "not entered" stays distinct
            // from zero.
            return int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out int value) ? value : null;
        }

        private static int SelectedVote(ComboBox combo, int fallback)
        {
            // The fallback is used when nothing is selected or the selection is not a VoteChoice.
            return combo.SelectedItem is VoteChoice choice ? choice.Code : fallback;
        }

        private static void SelectVote(ComboBox combo, int code)
        {
            // When no item has the code, the current selection is left unchanged.
            for (int index = 0; index < combo.Items.Count; index++)
            {
                if (combo.Items[index] is VoteChoice choice && choice.Code == code)
                {
                    combo.SelectedIndex = index;
                    return;
                }
            }
        }

        private static void ShowPrep(CheckBox box, bool visible, bool done)
        {
            // Called under _filling from ReloadPrepChecks, so setting Checked is not stored as a
            // user action.
            box.Visible = visible;
            box.Checked = done;
        }

        private static int PrepStepOf(CheckBox box)
        {
            // Matched by control Name. Any other box, including CheckPrepMinutes, maps to step 0.
            if (box.Name == "CheckPrepAgenda")
            {
                return 1;
            }
            if (box.Name == "CheckPrepReports")
            {
                return 2;
            }
            if (box.Name == "CheckPrepSignIn")
            {
                return 3;
            }
            if (box.Name == "CheckPrepNotice")
            {
                return 4;
            }
            if (box.Name == "CheckPrepQuorum")
            {
                return 5;
            }
            return 0;
        }

        /// <summary>
        /// Shows the person a name belongs to: the member's record when it can be read,
        /// otherwise the record id is kept and the typed name is shown.
        /// </summary>
        private static void ShowNamedPerson(CustomControls.PersonNameContactControl box, int personId, string text)
        {
            // Cleared first so a previously shown person never remains.
            box.ClearPerson();
            if (personId > 0)
            {
                try
                {
                    PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(personId, false);
                    // A returned person with no positive id is treated as not found.
                    if (person.PersonId > 0)
                    {
                        box.ShowPerson(person);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("The motion's person could not be shown.", ex);
                }
                // When the record cannot be shown, the id is still kept on the control.
                box.KeepPersonId(personId);
            }
            // The typed name is applied even when no person id was given.
            if (!string.IsNullOrWhiteSpace(text))
            {
                box.SetTypedName(text);
            }
        }

        private DateTime MeetingDay()
        {
            // Only the date part of the calendar's selection start is used.
            return CalendarMeetingDate.SelectionStart.Date;
        }

        private bool RequireSavedMeeting()
        {
            if (_editingMeetingId > 0)
            {
                return true;
            }
            // Shows the save-first message and returns false.
            OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_SaveMeetingFirst"), Text);
            return false;
        }

        private string NoticeWords()
        {
            // The calendar notice is per declared meeting kind.
            if (ComboMeetingKind.SelectedItem is MeetingKindChoice choice)
            {
                // The configured words are read per meeting kind, and the kind's code and label
                // are also given to CalendarEntries.
                string configured = ClerkDocumentsDatabase.Instance.ReadKindSettings(choice.TypeId).CalendarWords;
                // Entries are joined with newlines. With no kind selected the result is empty.
                return string.Join("\n", ClerkAgendaRules.CalendarEntries(configured, choice.Code, choice.Label));
            }
            return string.Empty;
        }

        private string MeetingLabel()
        {
            string kind = ComboMeetingKind.SelectedItem is MeetingKindChoice choice ? choice.Label : string.Empty;
            DateTime day = MeetingDay();
            // Built as "kind, month/day/year" with unpadded numbers. With no kind selected it
            // starts with ", ".
            return kind + ", " + day.Month + "/" + day.Day + "/" + day.Year;
        }

        private string SelectedMeetingKindCode()
        {
            // Empty when no meeting kind is selected.
            return ComboMeetingKind.SelectedItem is MeetingKindChoice choice ? choice.Code : string.Empty;
        }
    }
}
