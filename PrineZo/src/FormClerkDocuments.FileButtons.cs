/*
 * Backs the clerk documents form's buttons, in two halves: filing a new document and working on
 * already filed ones. The main file comes from one of two sources: a disk path in _filePath, or
 * in-memory bytes in _mainBytes built from an imported note, and Save prefers the bytes. Choosing
 * a disk file clears the import state, and importing a note clears the path. Staged attachments
 * live in _pending until Save turns them into ClerkAttachmentSave rows. The find half acts on the
 * row selected in ListFiled and reloads that list through ReloadDocuments, with the keyword filter
 * delayed by _keywordTimer.
 */
namespace PrineZo
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Files documents for the church clerk.
    /// One surface, two halves: the first half files a document, the second half finds one.
    /// </summary>
    public partial class FormClerkDocuments : Form
    {
        /// <summary>
        /// Records the chosen disk file by path only, after the sign-in and edit-rights checks. The
        /// bytes are not read here; Save checks existence and size again on the same path before
        /// reading it.
        /// </summary>
        private void ButtonChooseFile_Click(object sender, EventArgs e)
        {
            int memberId;
            // Sign-in is checked before rights, so a signed-out user sees the sign-in message
            // rather than a denial.
            if (!SignedIn(out memberId))
            {
                ShowStatus("ClerkFile_NeedSignIn");
                return;
            }
            // Filing from disk is gated by MayEditSettings, while the import button checks
            // MayFileDocuments.
            if (!MayEditSettings())
            {
                ShowStatus("ClerkFile_FileDenied");
                return;
            }

            // A dialog filter is a "label|pattern" pair, so the localized label and
            // RestrictedDocumentRules.FileDialogPattern are joined with a bar.
            OpenFileDialog picker = new OpenFileDialog
            {
                Filter = Strings.Get("ClerkFile_Filter") + "|" + RestrictedDocumentRules.FileDialogPattern,
                CheckFileExists = true,
                Multiselect = false,
                Title = Strings.ClerkDocuments_ButtonChooseFile_Text
            };
            // Wrapping the dialog in using disposes it on every return path below, including the
            // early ones.
            using (OpenFileDialog dialog = picker)
            {
                // Cancel returns before any state changes, so the current file, title and staged
                // attachments stay as they were.
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                // The null fallback keeps Path.GetFileName away from a null argument.
                string chosen = dialog.FileName ?? string.Empty;
                string name = Path.GetFileName(chosen);
                string mimeType;
                // Acceptance rests on the file name alone here; Save runs TryFileType again on the
                // final name.
                if (!ClerkDocumentCatalog.TryFileType(name, out mimeType))
                {
                    ShowStatus("ClerkFile_BadType");
                    return;
                }
                try
                {
                    // FileInfo.Length throws if the file is gone or unreadable, which the catch
                    // turns into the same "need file" message as an empty file.
                    long size = new FileInfo(chosen).Length;
                    if (size <= 0)
                    {
                        ShowStatus("ClerkFile_NeedFile");
                        return;
                    }
                    // The limit is 33554432 bytes, that is 32 MiB; Save applies the same limit to
                    // the path and to the bytes it finally holds.
                    if (size > 33554432L)
                    {
                        ShowStatus("ClerkFile_TooBig");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("A clerk file could not be read.", ex);
                    ShowStatus("ClerkFile_NeedFile");
                    return;
                }

                // Clearing the import first matters: leftover _mainBytes would otherwise win over
                // this path at Save. It also drops the note id, link, minutes fields and any
                // byte-backed staged attachment such as a transcript, while attachments picked
                // from disk stay.
                ClearImportedFile();
                _filePath = chosen;
                LabelFileName.Text = name;
                LabelStatus.Text = string.Empty;
                // The title is marked untouched before ApplySuggestedTitle runs, the opposite of
                // the import path, which marks it touched.
                _titleTouched = false;
                ApplySuggestedTitle();
                RefreshPrint();
            }
        }


        /// <summary>
        /// Stages extra files for the next Save without reading them; TryPickAttachments gets false
        /// here and true when adding to an already filed document.
        /// </summary>
        private void ButtonAddAttachments_Click(object sender, EventArgs e)
        {
            int memberId;
            if (!SignedIn(out memberId))
            {
                ShowStatus("ClerkFile_NeedSignIn");
                return;
            }
            if (!MayEditSettings())
            {
                ShowStatus("ClerkFile_FileDenied");
                return;
            }
            List<PendingAttachment> picked;
            // Cancel is not an error: the staged list stays exactly as it was.
            if (!TryPickAttachments(out picked, false))
            {
                return;
            }
            // New picks go after the existing ones, and list position later becomes each
            // attachment's SortOrder.
            _pending.AddRange(picked);
            // Passing the last index selects the newest entry; if the list is still empty this is
            // -1.
            RefreshPending(_pending.Count - 1);
        }


        private void ButtonRemoveAttachment_Click(object sender, EventArgs e)
        {
            if (!MayEditSettings())
            {
                ShowStatus("ClerkFile_FileDenied");
                return;
            }
            int index = ListAttachments.SelectedIndex;
            // A selected index of -1 (nothing selected) or one past the list end is ignored.
            if (index < 0 || index >= _pending.Count)
            {
                return;
            }
            _pending.RemoveAt(index);
            // Keeps the selection at the same position, or on the new last entry. For example,
            // removing index 2 of three leaves two items and selects index 1; removing the only
            // item passes -1.
            RefreshPending(System.Math.Min(index, _pending.Count - 1));
        }


        /// <summary>
        /// Selecting an attachment fills the editor under the list, so the role and
        /// label shown are really that attachment's and editing them is editing it.
        /// </summary>
        private void ListAttachments_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set while this handler pushes values into the editor, so the role and label change
            // handlers do not write those same values back into _pending.
            if (_fillingAttachment)
            {
                return;
            }
            int index = ListAttachments.SelectedIndex;
            if (index < 0 || index >= _pending.Count)
            {
                return;
            }
            _fillingAttachment = true;
            try
            {
                SelectRole(ComboRole, _pending[index].Role);
                TextAttachmentLabel.Text = _pending[index].Label;
            }
            finally
            {
                // Cleared in finally so that a failure while filling cannot leave the editor
                // permanently ignoring edits.
                _fillingAttachment = false;
            }
        }


        /// <summary>
        /// Writes the chosen role code straight into the selected staged attachment.
        /// </summary>
        private void ComboRole_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_fillingAttachment)
            {
                return;
            }
            int index = ListAttachments.SelectedIndex;
            // The type pattern also rejects a null SelectedItem, so an empty combo changes
            // nothing.
            if (index < 0 || index >= _pending.Count || !(ComboRole.SelectedItem is RoleChoice choice))
            {
                return;
            }
            _pending[index].Role = choice.Code;
            // Refreshing with the same index keeps the edited row selected after its display text
            // changes.
            RefreshPending(index);
        }


        private void TextAttachmentLabel_TextChanged(object sender, EventArgs e)
        {
            if (_fillingAttachment)
            {
                return;
            }
            int index = ListAttachments.SelectedIndex;
            if (index < 0 || index >= _pending.Count)
            {
                return;
            }
            // Each keystroke updates the staged label and refreshes the list, so the list always
            // shows the current text.
            _pending[index].Label = TextAttachmentLabel.Text;
            RefreshPending(index);
        }


        /// <summary>
        /// Imports a note as the main document through FormGranolaImport; nothing is written to the
        /// database until Save.
        /// </summary>
        private void ButtonImportGranola_Click(object sender, EventArgs e)
        {
            int memberId;
            if (!SignedIn(out memberId))
            {
                ShowStatus("ClerkFile_NeedSignIn");
                return;
            }
            if (!MayFileDocuments())
            {
                ShowStatus("ClerkFile_FileDenied");
                return;
            }
            string apiKey = ClerkDocumentsDatabase.Instance.ReadGranolaKey();
            // LooksLikeKey judges only the stored value's form; a value that fails it stops the
            // import before any dialog opens.
            if (!ClerkApiKeySeal.LooksLikeKey(apiKey))
            {
                ShowStatus("ClerkGranola_NoKey");
                return;
            }
            // The same settings go to the dialog and to ApplyImportedNote, so the transcript
            // choice matches in both.
            ClerkGranolaSettings settings = ClerkDocumentsDatabase.Instance.ReadGranolaSettings();
            using (FormGranolaImport dialog = new FormGranolaImport())
            {
                dialog.Prepare(apiKey, settings.FolderName, settings.IncludeTranscript);
                // OK with no chosen note counts as a cancel.
                if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK
                    || dialog.Chosen == null)
                {
                    return;
                }
                ApplyImportedNote(dialog.Chosen, settings.IncludeTranscript, dialog.TranscriptMissing);
            }
        }


        /// <summary>
        /// Fills the form from a chosen note and lays the minutes out as a real PDF.
        /// Nothing is saved here; the ordinary Save is the only thing that writes.
        /// </summary>
        private void ApplyImportedNote(GranolaFiledNote note, bool includeTranscript, bool transcriptMissing)
        {
            // .Date drops the time of day, so the calendar and year box get a midnight value.
            DateTime day = note.DocumentDate.Date;
            // Month, day and year are joined without zero padding, so month 3, day 5 becomes
            // "3/5/" followed by the full year.
            string documentDate = day.Month + "/" + day.Day + "/" + day.Year;
            string church = ChurchTenantService.Instance.ChurchNameOrDefault;
            // A blank title falls back to MeetingName for the PDF and for _minutesMeeting; the
            // title box and the PDF file name below take note.Title as it is.
            string title = string.IsNullOrWhiteSpace(note.Title) ? note.MeetingName : note.Title.Trim();
            byte[] pdf;
            string pdfName;
            try
            {
                // The PDF is built before any form state changes, so a build failure returns with
                // the form exactly as it was.
                pdf = ClerkMinutesPdf.Build(
                    church, title, documentDate, note.Attendees, note.Summary, null, note.Author, null);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The minutes PDF could not be built.", ex);
                ShowStatus("ClerkGranola_PdfFailed");
                return;
            }
            pdfName = ClerkMinutesPdf.FileName(note.Title, ".pdf");

            // Picks the document type that TypeAfterGranolaImport gives for the current selection
            // code, which may be null. If no combo item has that code, the selection stays as it
            // was.
            SelectTypeCode(ClerkDocumentCatalog.TypeAfterGranolaImport(SelectedType()?.Code));
            // Marked as touched because the title comes from the note, unlike choosing a disk
            // file, which clears the mark.
            _titleTouched = true;
            // _syncingDate brackets the year box and calendar updates and is set back to false
            // right after them.
            _syncingDate = true;
            NumericYear.Value = Clamp(day.Year, NumericYear);
            CalendarDate.SelectionStart = day;
            CalendarDate.SelectionEnd = day;
            _syncingDate = false;
            _yearReady = true;
            TextMeeting.Text = note.MeetingName;
            TextTitle.Text = note.Title;
            // Order matters: ClearImportedFile resets _mainBytes and the minutes fields, so it has
            // to run before they are refilled below. _pending.Clear then drops disk-picked
            // attachments too, and the empty _filePath leaves the PDF bytes as the only main file.
            ClearImportedFile();
            _pending.Clear();
            _filePath = string.Empty;
            _mainBytes = pdf;
            _mainFileName = pdfName;
            _granolaNoteId = note.Id;
            _granolaUrl = note.WebUrl;
            LabelFileName.Text = pdfName;

            // A transcript is staged only when the settings ask for it and the note has text. As a
            // byte-backed entry it is dropped by ClearImportedFile if a disk file is chosen later.
            if (includeTranscript && note.Transcript.Length > 0)
            {
                // The transcript text is stored as UTF-8 bytes under a ".txt" name built from the
                // note title, or "transcript" when the title is blank.
                byte[] transcript = System.Text.Encoding.UTF8.GetBytes(note.Transcript);
                string transcriptName = ClerkMinutesPdf.FileName(
                    string.IsNullOrWhiteSpace(note.Title) ? "transcript" : note.Title + "-transcript",
                    ".txt");
                _pending.Add(new PendingAttachment
                {
                    FileName = transcriptName,
                    Bytes = transcript,
                    Length = transcript.Length,
                    Role = "transcript"
                });
            }
            RefreshPending(_pending.Count - 1);

            // Keeps the inputs the PDF was built from next to its bytes. ClearImportedFile resets
            // all of them together with _mainBytes.
            _minutesBuilt = true;
            _minutesChurch = church;
            _minutesMeeting = title;
            _minutesDate = documentDate;
            _minutesAttendees = note.Attendees;
            _minutesAuthor = note.Author;
            _minutesSummary = note.Summary;

            // The status tells the user when the transcript was wanted but the dialog reported it
            // missing.
            ShowStatus(transcriptMissing ? "ClerkGranola_TranscriptMissing" : "ClerkGranola_Filled");
            RefreshPrint();
        }


        /// <summary>
        /// Resets every piece of import state but leaves _filePath alone; callers set or clear the
        /// path themselves.
        /// </summary>
        private void ClearImportedFile()
        {
            _mainBytes = null;
            _mainFileName = string.Empty;
            _granolaNoteId = string.Empty;
            _granolaUrl = string.Empty;
            _minutesBuilt = false;
            _minutesChurch = string.Empty;
            _minutesMeeting = string.Empty;
            _minutesDate = string.Empty;
            _minutesAttendees = string.Empty;
            _minutesAuthor = string.Empty;
            _minutesSummary = string.Empty;
            _minutesAttendance = string.Empty;

            // Byte-backed entries were Granola output; file-backed ones stay.
            _pending.RemoveAll(item => item.Bytes != null);
            // -1 leaves no staged attachment selected after the removal.
            RefreshPending(-1);
        }


        /// <summary>
        /// Selects the first combo item whose row code matches ordinally; a null code or no match
        /// leaves the selection unchanged.
        /// </summary>
        private void SelectTypeCode(string code)
        {
            for (int index = 0; index < ComboType.Items.Count; index++)
            {
                if (ComboType.Items[index] is TypeChoice typed
                    && string.Equals(typed.Row.Code, code, StringComparison.Ordinal))
                {
                    ComboType.SelectedIndex = index;
                    return;
                }
            }
        }


        /// <summary>
        /// Validates the form in a fixed order (sign-in, rights, type, title, meeting, member, main
        /// file, file type, size, duplicate), then reads every attachment, then writes everything
        /// in one SaveDocument call. Any failure before that call returns with nothing written.
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            int memberId;
            if (!SignedIn(out memberId))
            {
                ShowStatus("ClerkFile_NeedSignIn");
                return;
            }
            if (!MayEditSettings())
            {
                ShowStatus("ClerkFile_FileDenied");
                return;
            }
            ClerkDocumentTypeRow type = SelectedType();
            if (type == null)
            {
                ShowStatus("ClerkDoc_SelectType");
                return;
            }
            string title = TextTitle.Text.Trim();
            if (title.Length == 0)
            {
                ShowStatus("ClerkFile_NeedTitle");
                return;
            }
            // Hidden fields count as empty or 0, so stale text in a hidden box never reaches the
            // save.
            string meeting = TextMeeting.Visible ? TextMeeting.Text.Trim() : string.Empty;
            int chosenMember = PersonMember.Visible ? PersonMember.PersonId : 0;
            string chosenMemberName = chosenMember > 0 ? PersonMember.DisplayName.Trim() : string.Empty;
            if (type.RequiresMeeting && meeting.Length == 0)
            {
                ShowStatus("ClerkFile_NeedMeeting");
                return;
            }
            // A typed name that was never matched to a person is rejected even when the type does
            // not require a member.
            if (PersonMember.Visible && chosenMember <= 0 && PersonMember.DisplayName.Trim().Length > 0)
            {
                ShowStatus("ClerkFile_PickMember");
                return;
            }
            if (type.RequiresMember && chosenMember <= 0)
            {
                ShowStatus("ClerkFile_NeedMember");
                return;
            }
            // Either imported bytes or a disk path must be present.
            if ((_mainBytes == null || _mainBytes.Length == 0) && string.IsNullOrEmpty(_filePath))
            {
                ShowStatus("ClerkFile_NeedFile");
                return;
            }
            byte[] bytes;
            string fileName;
            // Imported bytes win over the path. The choose and import paths each clear the other
            // source, so normally only one is set.
            if (_mainBytes != null && _mainBytes.Length > 0)
            {
                bytes = _mainBytes;
                fileName = _mainFileName;
            }
            else
            {
                try
                {
                    // The path is checked again here because the file may have changed or vanished
                    // since it was chosen.
                    FileInfo info = new FileInfo(_filePath);
                    if (!info.Exists || info.Length <= 0)
                    {
                        ShowStatus("ClerkFile_NeedFile");
                        return;
                    }
                    if (info.Length > 33554432L)
                    {
                        ShowStatus("ClerkFile_TooBig");
                        return;
                    }
                    fileName = info.Name;
                    bytes = File.ReadAllBytes(_filePath);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("A clerk file could not be read.", ex);
                    ShowStatus("ClerkFile_NeedFile");
                    return;
                }
            }
            string mimeType;
            // For an import this checks the generated PDF name; for a disk file it checks
            // FileInfo.Name.
            if (!ClerkDocumentCatalog.TryFileType(fileName, out mimeType))
            {
                ShowStatus("ClerkFile_BadType");
                return;
            }
            // This second limit check also covers imported bytes, which were never measured
            // against the limit before.
            if (bytes.Length > 33554432)
            {
                ShowStatus("ClerkFile_TooBig");
                return;
            }
            // A checksum already on file triggers AskDuplicate; the save continues only when that
            // returns true.
            string checksum = ClerkDocumentCatalog.Checksum(bytes);
            string existing;
            if (ClerkDocumentsDatabase.Instance.TryFindChecksum(checksum, out existing)
                && !AskDuplicate(existing))
            {
                return;
            }
            // Attachments keep their staged order as SortOrder 0, 1, 2 and so on. Byte-backed
            // entries use their bytes. The rest, including any entry with empty bytes, are read
            // from Path now, and the first unreadable file stops the whole save before anything is
            // written.
            List<ClerkAttachmentSave> attachments = new List<ClerkAttachmentSave>(_pending.Count);
            for (int index = 0; index < _pending.Count; index++)
            {
                PendingAttachment staged = _pending[index];
                byte[] attachmentBytes;
                if (staged.Bytes != null && staged.Bytes.Length > 0)
                {
                    attachmentBytes = staged.Bytes;
                }
                else
                {
                    try
                    {
                        attachmentBytes = File.ReadAllBytes(staged.Path);
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogError("A clerk attachment could not be read.", ex);
                        ShowNamed("ClerkAttach_NeedFile", staged.FileName);
                        return;
                    }
                }
                attachments.Add(new ClerkAttachmentSave
                {
                    OriginalFileName = staged.FileName,
                    FileData = attachmentBytes,
                    Role = staged.Role,
                    Label = staged.Label,
                    SortOrder = index
                });
            }
            // MeetingTypeCode starts as null and is replaced only when TryPickedMeeting finds a
            // picked meeting.
            ClerkDocumentSave details = new ClerkDocumentSave
            {
                TypeCode = type.Code,
                Title = title,
                DocumentDate = ChosenDate(),
                MeetingName = meeting,
                MemberId = chosenMember,
                OriginalFileName = fileName,
                FileData = bytes,
                Attachments = attachments,
                GranolaNoteId = _granolaNoteId,
                GranolaWebUrl = _granolaUrl,
                MeetingTypeCode = null
            };
            int pickedMeetingId;
            string pickedMeetingType;
            if (TryPickedMeeting(out pickedMeetingId, out pickedMeetingType))
            {
                details.MeetingId = pickedMeetingId;
                details.MeetingTypeCode = pickedMeetingType;
            }
            string failureKey;
            int documentId;
            string failureDetail;
            if (!ClerkDocumentsDatabase.Instance.SaveDocument(
                details, out failureKey, out documentId, out failureDetail))
            {
                // An empty failure key falls back to the generic save-failed message;
                // failureDetail is shown along with it.
                ShowNamed(failureKey.Length == 0 ? "ClerkDoc_SaveFailed" : failureKey, failureDetail);
                return;
            }
            // Needs the new documentId, so this can only run after SaveDocument succeeds.
            TryStampMinutesQr(documentId);

            string who = SavedWho(chosenMemberName, meeting);
            // The confirmation repeats the title, the type label and the date in the same unpadded
            // month/day/year form.
            string saved = string.Format(Strings.Get("ClerkFile_Saved"), title, type.Label,
                details.DocumentDate.Month + "/" + details.DocumentDate.Day + "/" + details.DocumentDate.Year);
            if (who.Length > 0)
            {
                saved = saved + " " + string.Format(Strings.Get("ClerkFile_SavedWho"), who);
            }
            LabelStatus.Text = saved;

            string learnerPin;
            byte[] printedTag;
            // When a QR can be shown, the QR dialog carries the confirmation text; otherwise a
            // plain message box does. Folders the QR dialog printed into are added to
            // _tempFolders.
            if (ClerkDocumentQr.TryShowAfterSave(documentId, out learnerPin, out printedTag))
            {
                using (FormClerkDocumentQr code = new FormClerkDocumentQr())
                {
                    code.ShowSaved(printedTag, learnerPin, saved);
                    OwnedDialog.ShowDialogInFront(this, code);
                    _tempFolders.AddRange(code.PrintedFolders);
                }
            }
            else
            {
                OwnedDialog.ShowMessage(this, saved, Strings.ClerkDoc_ConfirmTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            OfferMarkDone(type.Code);
            // The form is reset through AfterSuccessfulSave applied to the current draft, and the
            // list reloads with the new document's id.
            ApplyDraft(ClerkDocumentCatalog.AfterSuccessfulSave(CurrentDraft()));
            ApplySuggestedTitle();
            ReloadDocuments(documentId);
        }


        /// <summary>
        /// Soft-deletes the selected filed document after a yes/no confirmation.
        /// </summary>
        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            int memberId;
            if (!SignedIn(out memberId))
            {
                ShowStatus("ClerkFile_NeedSignIn");
                return;
            }
            if (!MayEditSettings())
            {
                ShowStatus("ClerkFile_FileDenied");
                return;
            }
            if (!(ListFiled.SelectedItem is FiledChoice chosen))
            {
                ShowStatus("ClerkFile_SelectRow");
                return;
            }
            // The row leaves the standing list; the file stays.
            string question = string.Format(Strings.Get("ClerkFile_ConfirmRemove"), chosen.Row.Title);
            if (OwnedDialog.ShowMessage(this, question, Strings.ClerkDoc_ConfirmTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }
            string failureKey;
            if (!ClerkDocumentsDatabase.Instance.SoftDelete(chosen.Row.DocumentId, out failureKey))
            {
                // An empty failure key falls back to the generic save-failed message.
                ShowStatus(failureKey.Length == 0 ? "ClerkDoc_SaveFailed" : failureKey);
                return;
            }
            ShowStatus("ClerkFile_Removed");
            // Reloads with 0 rather than the removed row's id.
            ReloadDocuments(0);
        }


        /// <summary>
        /// Permanently removes the selected document. It uses the find half's status line and its
        /// own MayPurgeDocuments right, and Purge runs only after two confirmations.
        /// </summary>
        private void ButtonDeletePermanent_Click(object sender, EventArgs e)
        {
            int memberId;
            if (!SignedIn(out memberId))
            {
                ShowFindStatus("ClerkFile_NeedSignIn");
                return;
            }
            if (!MayPurgeDocuments())
            {
                ShowFindStatus("ClerkPurge_Denied");
                return;
            }
            if (!(ListFiled.SelectedItem is FiledChoice chosen))
            {
                ShowFindStatus("ClerkFile_SelectRow");
                return;
            }

            string filedOn = chosen.Row.DocumentDate.Month + "/"
                + chosen.Row.DocumentDate.Day + "/" + chosen.Row.DocumentDate.Year;
            // The confirmation text is formatted with the current culture from the title and the
            // unpadded filed date.
            string yesOrNo = string.Format(
                CultureInfo.CurrentCulture,
                Strings.Get("ClerkPurge_ConfirmYesNo"),
                chosen.Row.Title,
                filedOn);
            string yes = Strings.Common_Yes;
            string first = FormPromptResponse.Show(
                Strings.ClerkDoc_ConfirmTitle,
                yesOrNo,
                yes,
                false,
                string.Empty,
                Strings.Common_No,
                true,
                string.Empty,
                false,
                this,
                true,
                true);
            // The first prompt counts as yes only when it returns exactly the localized Yes text;
            // any other reply, including a cancel, stops here.
            if (!string.Equals(first, yes, StringComparison.Ordinal))
            {
                return;
            }

            using (FormClerkPurgeConfirm dialog = new FormClerkPurgeConfirm())
            {
                dialog.SetDocument(chosen.Row.Title, filedOn);
                if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                // The second step also requires the typed word to pass
                // ClerkPurgeConfirm.AcceptsWord; pressing OK alone is not enough.
                if (!ClerkPurgeConfirm.AcceptsWord(dialog.TypedWord))
                {
                    return;
                }
                string failureKey;
                if (!ClerkDocumentsDatabase.Instance.Purge(chosen.Row.DocumentId, out failureKey))
                {
                    ShowFindStatus(failureKey.Length == 0 ? "ClerkPurge_Failed" : failureKey);
                    return;
                }
                ShowFindStatus("ClerkPurge_Deleted");
                ReloadDocuments(0);
            }
        }


        /// <summary>
        /// Opens the email dialog for the selected document. The file, the recipients and the
        /// attachments must all read successfully before the dialog is shown.
        /// </summary>
        private void ButtonEmail_Click(object sender, EventArgs e)
        {
            int memberId;
            if (!SignedIn(out memberId))
            {
                ShowStatus("ClerkEmail_NeedSignIn");
                return;
            }
            if (!MaySendDocuments())
            {
                ShowStatus("ClerkEmail_SendDenied");
                return;
            }
            if (!(ListFiled.SelectedItem is FiledChoice chosen))
            {
                ShowStatus("ClerkFile_SelectRow");
                return;
            }
            ClerkDocumentFile document;
            string failureKey;
            if (!ClerkDocumentsDatabase.Instance.TryReadFileForSend(chosen.Row.DocumentId, out document, out failureKey))
            {
                ShowStatus(failureKey.Length == 0 ? "ClerkEmail_SendFailed" : failureKey);
                return;
            }
            List<string> toAddresses;
            List<string> hidden;
            if (!ClerkDocumentsDatabase.Instance.TryResolveRecipients(
                chosen.Row.TypeCode, out toAddresses, out hidden, out failureKey))
            {
                ShowStatus(failureKey.Length == 0 ? "ClerkEmail_SendFailed" : failureKey);
                return;
            }
            // TryResolveRecipients can succeed and still return a key; only
            // "ClerkEmail_RecipientsPartial" turns into a notice in the dialog.
            string envelopeKey = failureKey;
            List<ClerkDocumentFile> attachments;
            string attachmentKey;
            if (!ClerkDocumentsDatabase.Instance.TryReadAttachmentsForSend(
                chosen.Row.DocumentId, out attachments, out attachmentKey))
            {
                ShowStatus(attachmentKey.Length == 0 ? "ClerkEmail_SendFailed" : attachmentKey);
                return;
            }
            // The subject falls back to the file name when the trimmed title is empty.
            string subject = document.Title.Trim().Length == 0 ? document.FileName : document.Title.Trim();
            string onDate = chosen.Row.DocumentDate.Month + "/"
                + chosen.Row.DocumentDate.Day + "/" + chosen.Row.DocumentDate.Year;
            string notice = envelopeKey == "ClerkEmail_RecipientsPartial"
                ? Strings.Get(envelopeKey) : string.Empty;
            using (FormClerkEmail dialog = new FormClerkEmail())
            {
                // The body template is filled with Replace rather than string.Format, so other
                // braces in the template cannot cause a FormatException.
                dialog.Prepare(
                    document,
                    string.Join(", ", toAddresses),
                    string.Join(", ", hidden),
                    subject,
                    Strings.Get("ClerkEmail_DefaultBody")
                        .Replace("{0}", subject)
                        .Replace("{1}", onDate),
                    notice,
                    attachments);
                // The status line changes only on OK with non-empty outcome text.
                if (OwnedDialog.ShowDialogInFront(this, dialog) == DialogResult.OK
                    && dialog.OutcomeText.Length > 0)
                {
                    LabelStatus.Text = dialog.OutcomeText;
                }
            }
        }


        /// <summary>
        /// PreviewKind decides the viewer: "image" and "pdf" open inside the application, and every
        /// other kind is opened externally.
        /// </summary>
        private void ButtonOpenPreview_Click(object sender, EventArgs e)
        {
            ClerkDocumentFile document;
            if (!TryReadSelected(out document))
            {
                return;
            }
            string kind = ClerkDocumentCatalog.PreviewKind(document.MimeType, document.FileName);
            if (kind == "image")
            {
                if (!TryShowImage(document))
                {
                    ShowStatus("ClerkFind_OpenFailed");
                }
                return;
            }
            if (kind == "pdf")
            {
                ShowPdf(document);
                return;
            }
            OpenExternal(document);
        }


        /// <summary>
        /// Writes the selected document's bytes to a path the user picks.
        /// </summary>
        private void ButtonSaveCopy_Click(object sender, EventArgs e)
        {
            ClerkDocumentFile document;
            if (!TryReadSelected(out document))
            {
                return;
            }
            string safeName = RestrictedDocumentRules.SafeFileName(document.FileName);
            // If SafeFileName leaves nothing, the suggested name becomes "document".
            if (safeName.Length == 0)
            {
                safeName = "document";
            }
            // The filter pattern comes from the cleaned name's extension, so "report.pdf" gives
            // "*.pdf" and a name without an extension gives "*.*".
            string extension = Path.GetExtension(safeName);
            SaveFileDialog saver = new SaveFileDialog
            {
                FileName = safeName,
                Filter = Strings.Get("ClerkFind_SaveFilter") + "|*" + (extension.Length == 0 ? ".*" : extension),
                OverwritePrompt = true,
                Title = Strings.ClerkDocuments_ButtonSaveCopy_Text,
                CheckPathExists = true
            };
            using (SaveFileDialog dialog = saver)
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    File.WriteAllBytes(dialog.FileName, document.Data);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("A clerk copy could not be written.", ex);
                    ShowStatus("ClerkFind_SaveCopyFailed");
                    return;
                }
                ShowStatus(string.Format(Strings.Get("ClerkFind_SavedCopy"), document.FileName));
            }
        }


        /// <summary>
        /// Adds attachments to the document highlighted in the standing list.
        /// </summary>
        private void ButtonAddFiled_Click(object sender, EventArgs e)
        {
            int memberId;
            if (!SignedIn(out memberId))
            {
                ShowFindStatus("ClerkFile_NeedSignIn");
                return;
            }
            if (!MayEditSettings())
            {
                ShowFindStatus("ClerkFile_FileDenied");
                return;
            }
            if (!(ListFiled.SelectedItem is FiledChoice target))
            {
                ShowFindStatus("ClerkFile_SelectRow");
                return;
            }
            List<PendingAttachment> picked;
            if (!TryPickAttachments(out picked, true))
            {
                return;
            }
            // Every file in this batch gets the role chosen in ComboFindRole, or "supporting" when
            // none is chosen. SortOrder restarts at 0 for each batch.
            RoleChoice roleChoice = ComboFindRole.SelectedItem as RoleChoice;
            string role = roleChoice != null ? roleChoice.Code : "supporting";
            List<ClerkAttachmentSave> saves = new List<ClerkAttachmentSave>(picked.Count);
            // All files are read before the database call, so one unreadable file stops the batch
            // with nothing added.
            for (int index = 0; index < picked.Count; index++)
            {
                byte[] bytes;
                try
                {
                    bytes = File.ReadAllBytes(picked[index].Path);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("A clerk attachment could not be read.", ex);
                    ShowFindNamed("ClerkAttach_NeedFile", picked[index].FileName);
                    return;
                }
                saves.Add(new ClerkAttachmentSave
                {
                    OriginalFileName = picked[index].FileName,
                    FileData = bytes,
                    Role = role,
                    SortOrder = index
                });
            }
            string failureKey;
            string failureDetail;
            if (!ClerkDocumentsDatabase.Instance.AddAttachments(
                target.Row.DocumentId, saves, out failureKey, out failureDetail))
            {
                ShowFindNamed(failureKey.Length == 0 ? "ClerkDoc_SaveFailed" : failureKey, failureDetail);
                return;
            }
            ReloadDocuments(target.Row.DocumentId);
        }


        /// <summary>
        /// Soft-deletes one attachment of the selected document after confirmation; both list
        /// selections are needed.
        /// </summary>
        private void ButtonRemoveFiled_Click(object sender, EventArgs e)
        {
            int memberId;
            if (!SignedIn(out memberId))
            {
                ShowFindStatus("ClerkFile_NeedSignIn");
                return;
            }
            if (!MayEditSettings())
            {
                ShowFindStatus("ClerkFile_FileDenied");
                return;
            }
            if (!(ListFiled.SelectedItem is FiledChoice target) || !(ListFiles.SelectedItem is PartChoice chosen))
            {
                ShowFindStatus("ClerkFile_SelectRow");
                return;
            }
            // A part with an AttachmentId of 0 or less is the document's main file, which cannot
            // be removed this way.
            if (chosen.Part.AttachmentId <= 0)
            {
                ShowFindStatus("ClerkAttach_MainStays");
                return;
            }
            // The label names the attachment in the prompt and the status when it has one;
            // otherwise the file name does.
            string name = chosen.Part.Label.Length > 0 ? chosen.Part.Label : chosen.Part.FileName;
            string question = string.Format(Strings.Get("ClerkAttach_ConfirmRemove"), name);
            if (OwnedDialog.ShowMessage(this, question, Strings.ClerkDoc_ConfirmTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }
            string failureKey;
            if (!ClerkDocumentsDatabase.Instance.SoftDeleteAttachment(
                target.Row.DocumentId, chosen.Part.AttachmentId, out failureKey))
            {
                ShowFindStatus(failureKey.Length == 0 ? "ClerkDoc_SaveFailed" : failureKey);
                return;
            }
            ShowFindNamed("ClerkAttach_Removed", name);
            ReloadDocuments(target.Row.DocumentId);
        }


        /// <summary>
        /// Writes every part of the selected document into one chosen folder.
        /// </summary>
        private void ButtonSaveAll_Click(object sender, EventArgs e)
        {
            FiledChoice document = ListFiled.SelectedItem as FiledChoice;
            if (document == null)
            {
                ShowFindStatus("ClerkFile_SelectRow");
                return;
            }
            List<ClerkDocumentPart> parts = ClerkDocumentsDatabase.Instance.ListParts(document.Row.DocumentId);
            if (parts.Count == 0)
            {
                ShowFindStatus("ClerkFind_Missing");
                return;
            }
            FolderBrowserDialog picker = new FolderBrowserDialog
            {
                Description = Strings.Get("ClerkAttach_ButtonSaveAll_Text")
            };
            using (FolderBrowserDialog dialog = picker)
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK
                    || string.IsNullOrEmpty(dialog.SelectedPath))
                {
                    return;
                }
                // Names are tracked without regard to case, so two parts whose names differ only
                // by case get separate names from UniqueCopyName.
                HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                int written = 0;
                // Stops at the first part that cannot be read or written; files already written
                // stay in the folder and are not counted in a message.
                for (int index = 0; index < parts.Count; index++)
                {
                    ClerkDocumentFile file;
                    string failureKey;
                    if (!ClerkDocumentsDatabase.Instance.TryReadPart(
                        document.Row.DocumentId, parts[index].AttachmentId, out file, out failureKey))
                    {
                        ShowFindStatus(failureKey.Length == 0 ? "ClerkFind_OpenFailed" : failureKey);
                        return;
                    }
                    string safeName = ClerkDocumentCatalog.UniqueCopyName(file.FileName, used);
                    try
                    {
                        File.WriteAllBytes(Path.Combine(dialog.SelectedPath, safeName), file.Data);
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogError("A clerk copy could not be written.", ex);
                        ShowFindStatus("ClerkFind_SaveCopyFailed");
                        return;
                    }
                    written++;
                }
                // The count is formatted with the invariant culture before it goes into the
                // message.
                ShowFindNamed("ClerkAttach_SavedAll", written.ToString(CultureInfo.InvariantCulture));
            }
        }


        private void ComboKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Filter changes are ignored while the form is filling its controls or before the
            // filters are ready.
            if (_filling || !_filterReady)
            {
                return;
            }
            // Passing the selected id lets the reload keep the current row selected.
            ReloadDocuments(SelectedDocumentId());
        }


        private void TextKeyword_TextChanged(object sender, EventArgs e)
        {
            if (_filling || !_filterReady)
            {
                return;
            }
            // Stopping and restarting the timer delays the reload until typing pauses for one
            // timer interval, so a burst of keystrokes causes a single reload.
            _keywordTimer.Stop();
            _keywordTimer.Start();
        }


        private void KeywordTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so each pause produces one reload. IsDisposed guards against a tick
            // that arrives after the form has closed.
            _keywordTimer.Stop();
            if (_filling || !_filterReady || IsDisposed)
            {
                return;
            }
            ReloadDocuments(SelectedDocumentId());
        }


        private void PersonFilter_NamesChanged(object sender, EventArgs e)
        {
            if (_filling || !_filterReady)
            {
                return;
            }
            // A typed name not yet matched to a person shows a prompt instead of reloading with a
            // half-finished filter.
            if (PersonFilter.PersonId <= 0 && PersonFilter.DisplayName.Trim().Length > 0)
            {
                ShowStatus("ClerkFile_PickMember");
                return;
            }
            ReloadDocuments(SelectedDocumentId());
        }


        private void PersonFilter_PersonChosen(object sender, EventArgs e)
        {
            if (_filling || !_filterReady)
            {
                return;
            }
            // Clears the status line, which may still hold the pick-a-member prompt from the
            // name-change handler.
            LabelStatus.Text = string.Empty;
            ReloadDocuments(SelectedDocumentId());
        }
    }
}
