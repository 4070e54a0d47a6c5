/*
 * Handles the close-out of a meeting on the clerk's form. Minutes come in either from a Granola
 * note (built into a PDF) or from a chosen file, and both go through SaveMeetingFile. Motions read
 * from the Granola text are stored as unconfirmed motions or, when they match no agenda item, kept
 * in memory in _closeHeld; ReloadClose lists both together with agenda items that need a motion
 * and have none. Confirming, removing or correcting a suggestion rebuilds that list. Confirmed
 * motions feed the motions-and-votes PDF, the Word draft and the meeting close, and only a
 * confirmed attendance is ever written onto a filed document.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using PrineZo.CustomControls;
using PrineZo.UI;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace PrineZo;

public partial class FormClerkDocuments : Form
{
    // ---- Filing and close ---------------------------------------------

    private void ReloadClose()
    {
        // _closeHeld lives only in memory and is tied to one meeting; comparing against
        // _closeHeldMeeting drops suggestions held for another meeting before they can be listed
        // under the wrong one.
        if (_closeHeldMeeting != _editingMeetingId)
        {
            // Suggestions belong to the meeting being worded.
            _closeHeld.Clear();
            _closeHeldMeeting = _editingMeetingId;
        }

        ListCloseSuggestions.Items.Clear();
        ComboCloseItem.Items.Clear();
        LabelCloseMatch.Text = string.Empty;

        // With no saved meeting there is nothing to list, so the attendance, status and copy
        // button are reset and the method stops after clearing the lists above.
        if (_editingMeetingId <= 0)
        {
            LabelCloseAttendance.Text = string.Empty;
            LabelCloseStatus.Text = string.Empty;
            ButtonCloseCopy.Enabled = false;
            return;
        }

        LabelCloseAttendance.Text = AttendanceSentence(CultureInfo.CurrentUICulture);
        // Copy is enabled only when AttendanceForFile gives text, which needs a confirmed
        // attendance; the label above can still show an unconfirmed sentence.
        ButtonCloseCopy.Enabled = AttendanceForFile(CultureInfo.CurrentUICulture).Length > 0;

        List<ClerkAgendaItemRow> agenda = ClerkDocumentsDatabase.Instance.ListMeetingAgenda(_editingMeetingId);

        foreach (ClerkAgendaItemRow row in agenda)
        {
            ComboCloseItem.Items.Add(new CloseItemChoice(row, AgendaLine(row)));
        }
        if (ComboCloseItem.Items.Count > 0)
        {
            // Selecting the first item gives Confirm an agenda item to attach to before the user
            // picks one.
            ComboCloseItem.SelectedIndex = 0;
        }

        List<ClerkMotionRow> stored = ClerkDocumentsDatabase.Instance.ListMeetingMotions(_editingMeetingId);
        HashSet<int> withMotion = new HashSet<int>();
        // Confirmed motions are not listed again, but their agenda items still count as having a
        // motion. Each unconfirmed stored motion is listed with its MotionId, so Confirm, Remove
        // and Correct act on the database row.
        foreach (ClerkMotionRow row in stored)
        {
            if (row.Confirmed)
            {
                withMotion.Add(row.AgendaItemId);
                continue;
            }
            withMotion.Add(row.AgendaItemId);
            ListCloseSuggestions.Items.Add(new CloseChoice
            {
                MotionId = row.MotionId,
                AgendaItemId = row.AgendaItemId,
                Text = Strings.Get("ClerkClose_Suggestion") + " " + row.OriginalText
            });
        }
        // Held suggestions carry no MotionId. Their item id is looked up again against the agenda
        // just read, so a held suggestion shows a match only if ItemIdAt now finds one.
        foreach (ClerkMotionSuggestion suggestion in _closeHeld)
        {
            ListCloseSuggestions.Items.Add(new CloseChoice
            {
                Held = suggestion,
                AgendaItemId = ItemIdAt(agenda, suggestion.AgendaIndex),
                Text = Strings.Get("ClerkClose_Suggestion") + " " + suggestion.Wording
            });
        }
        // Adds a NoMotion line for each agenda item whose type needs a motion and which has no
        // stored motion, confirmed or not. These lines are only reminders; Confirm, Remove and
        // Correct turn them away.
        foreach (ClerkAgendaItemRow row in agenda)
        {
            if (withMotion.Contains(row.ItemId) || !NeedsMotion(row.ItemType))
            {
                continue;
            }
            bool found = false;
            foreach (ClerkMotionRow motion in stored)
            {
                if (motion.AgendaItemId == row.ItemId) { found = true; break; }
            }
            if (!found)
            {
                ListCloseSuggestions.Items.Add(new CloseChoice
                {
                    AgendaItemId = row.ItemId,
                    NoMotion = true,
                    Text = Strings.Get("ClerkClose_NoMotion") + " " + AgendaLine(row)
                });
            }
        }
    }

    private void ButtonCloseImport_Click(object sender, EventArgs e)
    {
        if (!RequireSavedMeeting() || !MayFileDocuments())
        {
            return;
        }

        // The key is checked before the dialog is built, so without a usable key the status says
        // so and nothing else happens.
        string firstKey = ClerkDocumentsDatabase.Instance.ReadGranolaKey();
        if (!ClerkApiKeySeal.LooksLikeKey(firstKey))
        {
            LabelCloseStatus.Text = Strings.Get("ClerkGranola_NoKey");
            return;
        }

        ClerkGranolaSettings grSettings = ClerkDocumentsDatabase.Instance.ReadGranolaSettings();
        using (FormGranolaImport dialog = new FormGranolaImport())
        {
            dialog.Prepare(firstKey, grSettings.FolderName, grSettings.IncludeTranscript);

            // An unconfirmed attendance would be left off the minutes PDF, so the user is asked
            // first; any answer other than Yes ends the import before the dialog opens.
            if (AttendanceForFile(CultureInfo.CurrentUICulture).Length == 0)
            {
                DialogResult answer = OwnedDialog.ShowMessage(this,
                    Strings.Get("ClerkClose_AttendanceUnconfirmed"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.None);
                if (answer != DialogResult.Yes)
                {
                    return;
                }
            }

            // Cancelling, or closing with no note chosen, files nothing.
            if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK || dialog.Chosen == null)
            {
                return;
            }

            // The transcript setting is read from the stored settings rather than from the dialog,
            // and TranscriptMissing is passed on so the status can report it after filing.
            FileGranolaOnMeeting(dialog.Chosen, grSettings.IncludeTranscript, dialog.TranscriptMissing);
        }
    }

    private void ButtonCloseChoose_Click(object sender, EventArgs e)
    {
        if (!RequireSavedMeeting() || !MayFileDocuments())
        {
            return;
        }

        using (OpenFileDialog pick = new OpenFileDialog())
        {
            pick.Filter = Strings.Get("ClerkFile_Filter") + "|" + RestrictedDocumentRules.FileDialogPattern;
            pick.CheckFileExists = true;
            pick.Multiselect = false;
            pick.Title = Strings.ClerkDocuments_ButtonChooseFile_Text;
            if (OwnedDialog.ShowFileDialog(this, pick) != DialogResult.OK)
            {
                return;
            }

            string path = pick.FileName ?? string.Empty;
            string fileName = Path.GetFileName(path);
            // The type is judged from the file name alone, before any bytes are read.
            if (!ClerkDocumentCatalog.TryFileType(fileName, out _))
            {
                LabelCloseStatus.Text = Strings.Get("ClerkFile_BadType");
                return;
            }

            byte[] bytes;
            try
            {
                FileInfo size = new FileInfo(path);
                // The size must be above zero and at most 33554432 bytes: a file of 33554432 bytes
                // passes and one of 33554433 is refused with the too-big text. Any exception
                // raised while checking or reading lands in the catch below.
                if (!size.Exists || size.Length <= 0 || size.Length > 33554432L)
                {
                    LabelCloseStatus.Text = Strings.Get(size.Length > 33554432L ? "ClerkFile_TooBig" : "ClerkFile_NeedFile");
                    return;
                }
                bytes = File.ReadAllBytes(path);
            }
            catch (Exception readProblem)
            {
                SimpleFileLogger.LogError("The minutes file could not be read.", readProblem);
                LabelCloseStatus.Text = Strings.Get("ClerkFile_NeedFile");
                return;
            }

            // The same bytes give the same checksum, so a file already filed under another name is
            // found; filing goes on only if AskDuplicate returns true.
            string checksum = ClerkDocumentCatalog.Checksum(bytes);
            if (ClerkDocumentsDatabase.Instance.TryFindChecksum(checksum, out string existingName) && !AskDuplicate(existingName))
            {
                return;
            }

            // A chosen file carries no Granola note id or link and no attachments. SaveMeetingFile
            // writes its own status on failure, so this method just returns.
            if (!SaveMeetingFile("minutes", MeetingTitle(), fileName, bytes,
                string.Empty, string.Empty, null, out _))
            {
                return;
            }

            // The attendance is read again after filing so the label, copy button and status match
            // what was written; the status says whether the attendance made it onto the record.
            LabelCloseAttendance.Text = AttendanceSentence(CultureInfo.CurrentUICulture);
            string attendanceFile = AttendanceForFile(CultureInfo.CurrentUICulture);
            ButtonCloseCopy.Enabled = attendanceFile.Length > 0;
            LabelCloseStatus.Text = attendanceFile.Length > 0
                ? Strings.Get("ClerkClose_ChooseFiled")
                : Strings.Get("ClerkClose_AttendanceUnconfirmed");
        }
    }

    private void ButtonCloseCopy_Click(object sender, EventArgs e)
    {
        // Only a confirmed attendance is copied. An unconfirmed one is never handed on as a fact.
        string attendance = AttendanceForFile(CultureInfo.CurrentUICulture);
        // The empty check also matters because Clipboard.SetText throws on an empty string.
        if (attendance.Length == 0)
        {
            LabelCloseStatus.Text = Strings.Get("ClerkClose_AttendanceUnconfirmed");
            return;
        }

        // The clipboard can be held by another process and throw; the failure is logged and
        // reported rather than left to escape the click handler.
        try
        {
            Clipboard.SetText(attendance);
            LabelCloseStatus.Text = Strings.Get("ClerkClose_Copied");
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The attendance sentence was not copied.", ex);
            LabelCloseStatus.Text = Strings.Get("ClerkClose_CopyFailed");
        }
    }

    private void ButtonCloseConfirm_Click(object sender, EventArgs e)
    {
        CloseChoice? choice = ListCloseSuggestions.SelectedItem as CloseChoice;
        // Only stored or held suggestions can be confirmed; NoMotion reminders have no wording to
        // confirm.
        if (choice == null || choice.NoMotion)
        {
            LabelCloseStatus.Text = Strings.Get("ClerkClose_NoSuggestion");
            return;
        }

        // The agenda item comes from the combo, not from the suggestion, so the user can attach a
        // suggestion to a different item before confirming.
        int agendaItemId = SelectedCloseItem();
        if (agendaItemId <= 0)
        {
            LabelCloseStatus.Text = Strings.Get("ClerkAgenda_NeedItem");
            return;
        }

        ClerkMotionRow? stored = choice.MotionId > 0 ? FindMotion(choice.MotionId) : null;
        ClerkMotionSuggestion? held = choice.Held;
        // A stored motion's text wins over a held suggestion's. An empty result means the stored
        // motion could not be found and there is no held wording either.
        string wording = stored?.OriginalText ?? held?.Wording ?? string.Empty;
        if (wording.Length == 0)
        {
            LabelCloseStatus.Text = Strings.Get("ClerkClose_NoSuggestion");
            return;
        }

        bool quorumMet;
        int? quorumPresent, quorumNeeded;
        // The quorum and count checks below only show warnings. Confirmation goes ahead either
        // way, and the quorum values are written onto the motion.
        ClerkDocumentsDatabase.Instance.TryMeetingQuorum(_editingMeetingId, out quorumMet, out quorumPresent, out quorumNeeded);
        int quorumState = ClerkAgendaRules.QuorumState(quorumMet, quorumPresent, quorumNeeded);
        if (quorumState == 2)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_QuorumNotMet"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        int? yes = stored?.VotesYes ?? held?.VotesYes;
        int? no = stored?.VotesNo ?? held?.VotesNo;
        // Abstentions are known only for stored motions; a held suggestion passes null for them.
        if (ClerkAgendaRules.CountsExceed(yes, no, stored?.VotesAbstain, quorumPresent))
        {
            OwnedDialog.ShowMessage(this, Strings.Get("ClerkAgenda_CountsHigh"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        // A stored motion is confirmed in place on the chosen item. A held one has no row yet, so
        // a new confirmed motion is saved, falling back to the configured default vote method when
        // the suggestion's method is below zero.
        if (stored != null)
        {
            if (!ClerkDocumentsDatabase.Instance.ConfirmMotion(stored, agendaItemId, quorumState, quorumPresent, quorumNeeded))
            {
                LabelCloseStatus.Text = Strings.Get("ClerkMeet_SaveFailed");
                return;
            }
        }
        else
        {
            int method = held?.Method ?? -1;
            if (method < 0)
            {
                method = ClerkDocumentsDatabase.Instance.ReadPrepConfig().DefaultVoteMethod;
            }

            ClerkMotionEdit edit = new ClerkMotionEdit
            {
                MeetingId = _editingMeetingId,
                AgendaItemId = agendaItemId,
                OriginalText = wording,
                MadeByText = held?.Maker ?? string.Empty,
                SecondedByText = held?.Seconder ?? string.Empty,
                VoteMethod = method,
                Result = held?.Result ?? 0,
                ReferredTo = held?.ReferredTo ?? string.Empty,
                VotesYes = yes,
                VotesNo = no,
                QuorumState = quorumState,
                QuorumVotingPresent = quorumPresent,
                QuorumNeeded = quorumNeeded,
                Source = 5,
                Confirmed = true
            };
            if (!ClerkDocumentsDatabase.Instance.SaveMotion(edit, out _))
            {
                LabelCloseStatus.Text = Strings.Get("ClerkMeet_SaveFailed");
                return;
            }
        }

        // The held suggestion must leave _closeHeld before ReloadClose, which rebuilds the list
        // from it; otherwise the confirmed wording would be listed again as a suggestion.
        if (held != null)
        {
            _closeHeld.Remove(held);
        }

        LabelCloseStatus.Text = Strings.Get("ClerkClose_Confirmed");
        ReloadClose();

        // Once nothing is left unconfirmed, the motions and votes are written out as a PDF onto the
        // meeting.
        if (!HasUnconfirmed())
        {
            FileMotionsPdf();
        }
    }

    private void ButtonCloseRemove_Click(object sender, EventArgs e)
    {
        CloseChoice? choice = ListCloseSuggestions.SelectedItem as CloseChoice;
        // NoMotion reminders cannot be removed; they disappear only once a motion exists for their
        // item.
        if (choice == null || choice.NoMotion)
        {
            LabelCloseStatus.Text = Strings.Get("ClerkClose_NoSuggestion");
            return;
        }

        // A stored suggestion is deleted from the database, and a failed delete stops here so the
        // list is not reloaded as if it had worked. A held one exists only in _closeHeld.
        if (choice.MotionId > 0
            && !ClerkDocumentsDatabase.Instance.DeleteMotion(_editingMeetingId, choice.MotionId))
        {
            LabelCloseStatus.Text = Strings.Get("ClerkMeet_SaveFailed");
            return;
        }

        if (choice.Held != null)
        {
            _closeHeld.Remove(choice.Held);
        }

        LabelCloseStatus.Text = Strings.Get("ClerkClose_Removed");
        ReloadClose();
    }

    private void ButtonCloseCorrect_Click(object sender, EventArgs e)
    {
        CloseChoice? choice = ListCloseSuggestions.SelectedItem as CloseChoice;
        if (choice == null || choice.NoMotion)
        {
            LabelCloseStatus.Text = Strings.Get("ClerkClose_NoSuggestion");
            return;
        }

        // The suggestion's own item is preferred, with the combo's choice as a fallback, so the
        // motion tab opens on the right agenda item.
        int agendaItemId = choice.AgendaItemId > 0 ? choice.AgendaItemId : SelectedCloseItem();
        if (agendaItemId > 0)
        {
            SelectAgendaItem(agendaItemId);
        }

        TabsMeeting.SelectedTab = TabPageMeetingMotion;

        // A motion that is already filed opens for correction.
        if (choice.MotionId > 0)
        {
            // A stored motion is selected in the motion list for editing. If no list entry matches
            // it, control falls through, and because a stored motion carries no Held value the
            // method then returns.
            for (int index = 0; index < ListMotions.Items.Count; index++)
            {
                if (ListMotions.Items[index] is MotionChoice motionChoice
                    && motionChoice.Motion.MotionId == choice.MotionId)
                {
                    ListMotions.SelectedIndex = index;
                    return;
                }
            }
        }

        // A suggestion that was never filed opens as a new motion for confirmation.
        ClerkMotionSuggestion? held = choice.Held;
        if (held == null)
        {
            return;
        }

        TextMotion.Text = held.Wording;
        TextReferred.Text = held.ReferredTo;
        ShowNamedPerson(PersonMotionMade, 0, held.Maker);
        ShowNamedPerson(PersonMotionSecond, 0, held.Seconder);
        // The form is filled but nothing is saved here; a below-zero method falls back to the
        // configured default, as in Confirm, and vote counts use invariant digits so the text
        // boxes read them back the same way.
        int method = held.Method < 0 ? ClerkDocumentsDatabase.Instance.ReadPrepConfig().DefaultVoteMethod : held.Method;
        SelectVote(ComboVoteMethod, method);
        SelectVote(ComboVoteResult, held.Result);
        TextVotesYes.Text = held.VotesYes?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
        TextVotesNo.Text = held.VotesNo?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
    }

    private void ButtonCloseInformation_Click(object sender, EventArgs e)
    {
        // Both buttons hand a fixed value to MarkSelectedItem, which marks the agenda item
        // selected elsewhere on the form.
        MarkSelectedItem(4);
    }

    private void ButtonCloseNoAction_Click(object sender, EventArgs e)
    {
        MarkSelectedItem(0);
    }

    private void ButtonCloseDraft_Click(object sender, EventArgs e)
    {
        if (!RequireSavedMeeting())
        {
            return;
        }

        // The draft is allowed only as far as MayMakeDraft permits, given whether Granola minutes
        // are filed on this meeting.
        if (!ClerkAgendaRules.MayMakeDraft(MeetingHasGranolaMinutes()))
        {
            // Until the Granola filing succeeds the draft does not exist.
            LabelCloseStatus.Text = Strings.Get("ClerkClose_DraftBlocked");
            return;
        }

        // The draft is printed in the church's default language, not the UI language, so headings,
        // motion lines and attendance all come from this culture.
        CultureInfo culture = ClerkAgendaRules.PrintCulture(OverdueAlertLanguage.ReadChurchDefault());
        byte[] bytes;
        // The document is built before the save dialog opens, so a build failure is reported
        // without asking for a path.
        try
        {
            bytes = ClerkMinutesDraft.Build(ChurchName(), MeetingTitle(), MeetingWhen(MeetingDay()),
                AttendanceForFile(culture), DraftLines(culture));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The minutes draft could not be built.", ex);
            LabelCloseStatus.Text = Strings.Get("ClerkClose_DraftFailed");
            return;
        }

        using (SaveFileDialog save = new SaveFileDialog())
        {
            save.FileName = "minutes-draft.docx";
            save.Filter = "Word|*.docx";
            save.OverwritePrompt = true;
            save.Title = Strings.Get("ClerkClose_ButtonDraft_Text");
            if (OwnedDialog.ShowFileDialog(this, save) != DialogResult.OK)
            {
                return;
            }

            try
            {
                // The bytes go only to the path the user picked; the draft is not filed on the
                // meeting.
                File.WriteAllBytes(save.FileName, bytes);
                LabelCloseStatus.Text = Strings.Get("ClerkClose_DraftSaved");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The minutes draft was not saved.", ex);
                LabelCloseStatus.Text = Strings.Get("ClerkClose_DraftFailed");
            }
        }
    }

    private void ButtonCloseMeeting_Click(object sender, EventArgs e)
    {
        if (!RequireSavedMeeting() || !MayFileDocuments())
        {
            return;
        }

        // Closing with unconfirmed motions needs a Yes. They are not confirmed by closing, so the
        // PDF written below leaves them out.
        if (HasUnconfirmed())
        {
            DialogResult answer = OwnedDialog.ShowMessage(this,
                Strings.Get("ClerkClose_UnconfirmedAsk"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.None);
            if (answer != DialogResult.Yes)
            {
                return;
            }
        }

        // The status combo and the motions PDF are updated only after the database close succeeds.
        if (!ClerkDocumentsDatabase.Instance.CloseMeeting(_editingMeetingId))
        {
            LabelCloseStatus.Text = Strings.Get("ClerkMeet_SaveFailed");
            return;
        }

        SelectStatus(2);
        FileMotionsPdf();
        LabelCloseStatus.Text = Strings.Get("ClerkClose_Closed");
        ReloadMeetingList(_editingMeetingId);
    }

    private void ButtonCloseFiled_Click(object sender, EventArgs e)
    {
        if (!RequireSavedMeeting())
        {
            return;
        }

        TabsClerk.SelectedTab = TabPageFind;
        // Points the find tab at this meeting. Setting SelectedIndex to a new value raises the
        // combo's change event; setting the same value raises none, so ReloadDocuments is called
        // directly in that case and when the meeting is not in the list.
        for (int index = 0; index < ComboFindMeeting.Items.Count; index++)
        {
            if (ComboFindMeeting.Items[index] is FindMeetingChoice found && found.MeetingId == _editingMeetingId)
            {
                if (ComboFindMeeting.SelectedIndex != index)
                {
                    ComboFindMeeting.SelectedIndex = index;
                }
                else
                {
                    ReloadDocuments(0);
                }
                return;
            }
        }
        ReloadDocuments(0);
    }

    private void ListCloseSuggestions_SelectedIndexChanged(object sender, EventArgs e)
    {
        CloseChoice? choice = ListCloseSuggestions.SelectedItem as CloseChoice;
        if (choice == null)
        {
            LabelCloseMatch.Text = string.Empty;
            return;
        }

        // Moves the item combo to the suggestion's agenda item. A suggestion with no item clears
        // the combo, so the user has to choose one before Confirm can attach it.
        if (choice.AgendaItemId > 0)
        {
            for (int index = 0; index < ComboCloseItem.Items.Count; index++)
            {
                if (ComboCloseItem.Items[index] is CloseItemChoice row && row.Item.ItemId == choice.AgendaItemId)
                {
                    ComboCloseItem.SelectedIndex = index;
                    break;
                }
            }
        }
        else
        {
            ComboCloseItem.SelectedIndex = -1;
        }
        LabelCloseMatch.Text = choice.AgendaItemId > 0
            ? Strings.Get("ClerkClose_Match")
            : Strings.Get("ClerkClose_NoMatch");
    }

    // ---- Filing on the clerk's record ---------------------------------

    private void FileGranolaOnMeeting(GranolaFiledNote note, bool includeTranscript, bool transcriptMissing)
    {
        // The date text is month, day and year joined by slashes without leading zeros, as it
        // appears on the PDF and the QR stamp.
        DateTime date = note.DocumentDate.Date;
        string dateText = date.Month.ToString() + '/' + date.Day.ToString() + '/' + date.Year.ToString();
        CultureInfo culture = ClerkAgendaRules.PrintCulture(OverdueAlertLanguage.ReadChurchDefault());
        // A blank note title falls back to the meeting name for the PDF and the record title. The
        // file name below is still built from note.Title, and the attendance uses the print
        // culture because it is written onto the PDF.
        string title = string.IsNullOrWhiteSpace(note.Title) ? note.MeetingName : note.Title.Trim();
        string attendance = AttendanceForFile(culture);

        byte[] pdf;
        try
        {
            pdf = ClerkMinutesPdf.Build(ChurchName(), title, dateText, note.Attendees, note.Summary,
                null, note.Author, attendance);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The minutes PDF could not be built.", ex);
            LabelCloseStatus.Text = Strings.Get("ClerkGranola_PdfFailed");
            return;
        }

        List<ClerkAttachmentSave> extras = new List<ClerkAttachmentSave>();
        // The transcript is attached as UTF-8 text only when the setting asks for it and the note
        // actually has one.
        if (includeTranscript && note.Transcript.Length > 0)
        {
            extras.Add(new ClerkAttachmentSave
            {
                OriginalFileName = ClerkMinutesPdf.FileName(string.IsNullOrWhiteSpace(note.Title) ? "transcript" : note.Title + "-transcript", ".txt"),
                FileData = Encoding.UTF8.GetBytes(note.Transcript),
                Role = "transcript"
            });
        }

        string fileName = ClerkMinutesPdf.FileName(note.Title, ".pdf");
        if (!SaveMeetingFile("minutes", title, fileName, pdf, note.Id, note.WebUrl,
            extras, out int documentId))
        {
            return;
        }

        // The stamp repeats the values printed on the PDF and targets the document id that
        // SaveMeetingFile just returned.
        TryStampMinutesQr(documentId, new MinutesStamp
        {
            Church = ChurchName(),
            Meeting = title,
            Date = dateText,
            Attendees = note.Attendees,
            Author = note.Author,
            Summary = note.Summary,
            Attendance = attendance
        });

        // Reading motions happens only after the minutes are filed, so a failed filing never
        // leaves suggestions behind.
        RememberSuggestions(note.Summary, note.Transcript);

        if (transcriptMissing)
        {
            // Appends to whatever status filing and RememberSuggestions left rather than replacing
            // it; Trim removes the leading space when that status was empty.
            LabelCloseStatus.Text = (LabelCloseStatus.Text + ' ' + Strings.Get("ClerkGranola_TranscriptMissing")).Trim();
        }

        // The label uses the UI culture, while the copy button follows the print-culture
        // attendance that was filed.
        LabelCloseAttendance.Text = AttendanceSentence(CultureInfo.CurrentUICulture);
        ButtonCloseCopy.Enabled = attendance.Length > 0;
        ReloadClose();
    }

    private bool SaveMeetingFile(string typeCode, string title, string fileName, byte[] bytes, string noteId,
        string webUrl, List<ClerkAttachmentSave>? extras, out int documentId)
    {
        // The meeting kind comes from the form's current combo choice; with none selected the code
        // is empty.
        MeetingKindChoice? kind = ComboMeetingKind.SelectedItem as MeetingKindChoice;
        string meetingTypeCode = kind != null ? kind.Code : string.Empty;

        // Every document filed here is tied to the current meeting and dated with the meeting day;
        // an empty title falls back to the meeting title.
        ClerkDocumentSave save = new ClerkDocumentSave
        {
            TypeCode = typeCode,
            Title = title.Length == 0 ? MeetingTitle() : title,
            DocumentDate = MeetingDay(),
            MeetingName = MeetingTitle(),
            MeetingId = _editingMeetingId,
            MeetingTypeCode = meetingTypeCode,
            OriginalFileName = fileName,
            FileData = bytes,
            GranolaNoteId = noteId,
            GranolaWebUrl = webUrl,
            Attachments = extras
        };

        if (ClerkDocumentsDatabase.Instance.SaveDocument(save, out string message, out documentId, out string detail))
        {
            LabelCloseStatus.Text = Strings.Get("ClerkClose_Filed");
            return true;
        }
        // documentId is forced to 0 on failure so callers never act on an id from a save that did
        // not happen. A message key from the save is shown, or the generic save-failed text when
        // it is empty, with any detail appended after a space.
        documentId = 0;
        string text = Strings.Get(message.Length == 0 ? "ClerkMeet_SaveFailed" : message);
        if (detail.Length > 0)
        {
            text = text + ' ' + detail;
        }
        LabelCloseStatus.Text = text;
        return false;
    }

    /// <summary>
    /// Stores the motions and votes found in the Granola summary and transcript as suggestions. None of it
    /// is acted on until someone confirms it, and only then is it written to the record as fact.
    /// </summary>
    private void RememberSuggestions(string summary, string transcript)
    {
        int reader = ClerkDocumentsDatabase.Instance.ReadPrepConfig().MotionReader;
        // Any reader value that ReaderOrDefault does not turn into 0 stops here, before
        // suggestions are read, so no motions are stored or held.
        if (ClerkAgendaRules.ReaderOrDefault(reader) != 0)
        {
            // No wording engine is available, so the read-through is missing. Say so rather than show an
            // empty list as though the reader had looked and found nothing.
            LabelCloseStatus.Text = Strings.Get("ClerkClose_Filed") + ' ' + Strings.Get("ClerkClose_ReaderMissing");
            return;
        }

        List<ClerkAgendaItemRow> agenda = ClerkDocumentsDatabase.Instance.ListMeetingAgenda(_editingMeetingId);
        // Each agenda item gives one title at the same position as in the agenda, so a
        // suggestion's AgendaIndex can be mapped back through ItemIdAt; an untitled item uses its
        // agenda line.
        List<string> titles = new List<string>(agenda.Count);
        foreach (ClerkAgendaItemRow row in agenda)
        {
            titles.Add(row.Title.Length == 0 ? AgendaLine(row) : row.Title);
        }

        IReadOnlyList<ClerkMotionSuggestion> found = ClerkAgendaRules.ReadSuggestions(summary, transcript, titles, reader);
        List<ClerkMotionRow> stored = ClerkDocumentsDatabase.Instance.ListMeetingMotions(_editingMeetingId);
        int defaultMethod = ClerkDocumentsDatabase.Instance.ReadPrepConfig().DefaultVoteMethod;

        bool quorumMet;
        int? quorumPresent, quorumNeeded;
        ClerkDocumentsDatabase.Instance.TryMeetingQuorum(_editingMeetingId, out quorumMet, out quorumPresent, out quorumNeeded);
        int quorumState = ClerkAgendaRules.QuorumState(quorumMet, quorumPresent, quorumNeeded);

        foreach (ClerkMotionSuggestion suggestion in found)
        {
            // Confirmed suggestions and wording already stored are skipped, so filing the same
            // note twice does not add duplicate motions.
            if (suggestion.Confirmed || AlreadyStored(stored, suggestion.Wording))
            {
                continue;
            }

            int itemId = ItemIdAt(agenda, suggestion.AgendaIndex);
            // A suggestion that matches no agenda item cannot be saved as a motion, so it is held
            // in memory for ReloadClose to list until it is confirmed or removed.
            if (itemId <= 0)
            {
                _closeHeld.Add(suggestion);
                continue;
            }

            // Matched suggestions are saved unconfirmed, with the meeting's current quorum values,
            // and show up in the list as stored suggestions.
            ClerkMotionEdit edit = new ClerkMotionEdit
            {
                MeetingId = _editingMeetingId,
                AgendaItemId = itemId,
                OriginalText = suggestion.Wording,
                MadeByText = suggestion.Maker,
                SecondedByText = suggestion.Seconder,
                VoteMethod = suggestion.Method < 0 ? defaultMethod : suggestion.Method,
                Result = suggestion.Result,
                ReferredTo = suggestion.ReferredTo,
                VotesYes = suggestion.VotesYes,
                VotesNo = suggestion.VotesNo,
                QuorumState = quorumState,
                QuorumVotingPresent = quorumPresent,
                QuorumNeeded = quorumNeeded,
                Source = 5,
                Confirmed = false
            };
            ClerkDocumentsDatabase.Instance.SaveMotion(edit, out _);
        }
    }

    /// <summary>
    /// Writes every confirmed motion and its votes out as a PDF filed on the meeting.
    /// Replaces any earlier motions PDF.
    /// </summary>
    private void FileMotionsPdf()
    {
        CultureInfo culture = ClerkAgendaRules.PrintCulture(OverdueAlertLanguage.ReadChurchDefault());
        List<string> lines = new List<string>();
        // Only confirmed motions are printed, in the order the database lists them.
        foreach (ClerkMotionRow motion in ClerkDocumentsDatabase.Instance.ListMeetingMotions(_editingMeetingId))
        {
            if (motion.Confirmed)
            {
                lines.Add(MotionLine(motion, culture));
            }
        }
        // With no confirmed motion, nothing is built or filed, and an earlier motions PDF is left
        // as it was.
        if (lines.Count == 0)
        {
            return;
        }

        byte[] pdf;
        try
        {
            pdf = ClerkMotionsPdf.Build(ChurchName(), Strings.Get("ClerkClose_MotionsTitle", culture),
                MeetingWhen(MeetingDay()), AttendanceForFile(culture), lines);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The motions PDF could not be built.", ex);
            LabelCloseStatus.Text = Strings.Get("ClerkClose_MotionsFailed");
            return;
        }

        // The fixed file name is what links a meeting to its motions PDF. The first file with that
        // name, compared case-insensitively, gets its bytes replaced; otherwise a new document of
        // type other is filed.
        foreach (ClerkMeetingFile file in ClerkDocumentsDatabase.Instance.ListMeetingFiles(_editingMeetingId))
        {
            if (string.Equals(file.FileName, "motions-and-votes.pdf", StringComparison.OrdinalIgnoreCase))
            {
                if (!ClerkDocumentsDatabase.Instance.ReplaceDocumentBytes(file.DocumentId,
                    Strings.Get("ClerkClose_MotionsTitle", culture), MeetingDay(), "motions-and-votes.pdf", pdf))
                {
                    LabelCloseStatus.Text = Strings.Get("ClerkClose_MotionsFailed");
                }
                return;
            }
        }

        SaveMeetingFile("other", Strings.Get("ClerkClose_MotionsTitle", culture),
            "motions-and-votes.pdf", pdf, string.Empty, string.Empty, null, out _);
    }

    /// <summary>
    /// Gives each agenda item a heading line followed by its confirmed motion lines, or a single
    /// none line. Two items, the first with one confirmed motion, give four lines: heading, motion,
    /// heading, none.
    /// </summary>
    private List<DraftLine> DraftLines(CultureInfo culture)
    {
        List<DraftLine> lines = new List<DraftLine>();
        List<ClerkMotionRow> stored = ClerkDocumentsDatabase.Instance.ListMeetingMotions(_editingMeetingId);
        foreach (ClerkAgendaItemRow row in ClerkDocumentsDatabase.Instance.ListMeetingAgenda(_editingMeetingId))
        {
            lines.Add(new DraftLine { Text = AgendaLine(row), Heading = true });
            bool anyMotion = false;
            foreach (ClerkMotionRow motion in stored)
            {
                if (motion.AgendaItemId != row.ItemId || !motion.Confirmed)
                {
                    continue;
                }
                anyMotion = true;
                lines.Add(new DraftLine { Text = MotionLine(motion, culture) });
            }
            if (!anyMotion)
            {
                lines.Add(new DraftLine { Text = Strings.Get("ClerkClose_DraftNone", culture) });
            }
        }
        return lines;
    }

    private static string MotionLine(ClerkMotionRow motion, CultureInfo culture)
    {
        string method = Strings.Get(MethodKey(motion.VoteMethod), culture);
        string result = Strings.Get(ResultKey(motion.Result), culture);
        // Method and result names are looked up in the given culture, and WordingToPrint chooses
        // between the original and final text.
        string wording = ClerkAgendaRules.WordingToPrint(motion.OriginalText, motion.FinalText);
        // With maker M and no seconder the line reads "W — M /  — method — result". The maker part
        // is left out only when both names are empty, and vote counts are appended only when
        // VoteCountText gives text.
        if (motion.MadeByText.Length > 0 || motion.SecondedByText.Length > 0)
        {
            wording = wording + " — " + motion.MadeByText + " / " + motion.SecondedByText;
        }
        wording = wording + " — " + method + " — " + result;
        string counts = ClerkAgendaRules.VoteCountText(motion.VotesYes, motion.VotesNo);
        if (counts.Length > 0)
        {
            wording = wording + " — " + counts;
        }
        return wording;
    }

    /// <summary>The attendance sentence as it is shown, confirmed or not. Only confirmed ones are ever filed.</summary>
    private string AttendanceSentence(CultureInfo culture)
    {
        // Without an attendance record the unconfirmed text is shown; otherwise AttendanceLine
        // receives the confirmed flag and all three texts and returns the one that fits.
        if (!ClerkDocumentsDatabase.Instance.TryMeetingAttendance(_editingMeetingId,
            out int present, out int short_, out int needed, out bool confirmed, out bool ruleMet))
        {
            return Strings.Get("ClerkClose_AttendanceUnconfirmed", culture);
        }

        return ClerkAgendaRules.AttendanceLine(present, short_, needed, confirmed, ruleMet,
            Strings.Get("ClerkClose_AttendanceUnconfirmed", culture),
            Strings.Get("ClerkClose_AttendanceMet", culture),
            Strings.Get("ClerkClose_AttendanceShort", culture));
    }

    /// <summary>
    /// The attendance line as it will be written onto the minutes. String.Empty when no attendance
    /// is recorded or it is not confirmed.
    /// </summary>
    private string AttendanceForFile(CultureInfo culture)
    {
        // Empty is returned both when no record exists and when it is unconfirmed. Callers test
        // Length to decide whether attendance can be copied or filed.
        if (!ClerkDocumentsDatabase.Instance.TryMeetingAttendance(_editingMeetingId,
            out int present, out int short_, out int needed, out bool confirmed, out bool ruleMet) || !confirmed)
        {
            return string.Empty;
        }

        // Passing true and an empty unconfirmed text means only the met or short wording can come
        // back.
        return ClerkAgendaRules.AttendanceLine(present, short_, needed, true, ruleMet, string.Empty,
            Strings.Get("ClerkClose_AttendanceMet", culture),
            Strings.Get("ClerkClose_AttendanceShort", culture));
    }
}
