using PrineZo.Security;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormClerkDocuments : Form
    {
        /// <summary>Keeps selections and editable details steady while the attached file list is refreshed.</summary>
        /// <param name="selectIndex">The attachment to show after the refresh.</param>
        private void RefreshPending(int selectIndex)
        {
            // The flag is set while the list and the detail boxes are filled, so change handlers
            // can tell a programmatic refresh from a user edit; finally clears it even if filling
            // throws.
            _fillingAttachment = true;
            try
            {
                ListAttachments.Items.Clear();
                foreach (PendingAttachment pending in _pending)
                {
                    ListAttachments.Items.Add(pending);
                }
                if (selectIndex >= 0 && selectIndex < ListAttachments.Items.Count)
                {
                    ListAttachments.SelectedIndex = selectIndex;
                    SelectRole(ComboRole, _pending[selectIndex].Role);
                    // A label the clerk is typing in is left alone, so a refresh does not
                    // overwrite text mid-edit.
                    if (!TextAttachmentLabel.Focused)
                    {
                        TextAttachmentLabel.Text = _pending[selectIndex].Label;
                    }
                }
                else if (!TextAttachmentLabel.Focused)
                {
                    TextAttachmentLabel.Text = string.Empty;
                    SelectRole(ComboRole, "supporting");
                }
            }
            finally
            {
                _fillingAttachment = false;
            }
        }

        /// <summary>Refreshes the attached file list for the open clerk packet.</summary>
        private void ReloadParts()
        {
            // The list is cleared before the selection is checked, so with no filed record chosen
            // the parts list is left empty.
            ListFiles.Items.Clear();
            FiledChoice choice = ListFiled.SelectedItem as FiledChoice;
            if (choice == null)
            {
                return;
            }
            foreach (ClerkDocumentPart part in ClerkDocumentsDatabase.Instance.ListParts(choice.Row.DocumentId))
            {
                ListFiles.Items.Add(new PartChoice(part));
            }
            // The first part is selected only when parts exist, since setting index 0 on an empty
            // list would throw.
            if (ListFiles.Items.Count > 0)
            {
                ListFiles.SelectedIndex = 0;
            }
        }

        /// <summary>Collects attachment choices and stops when the selected batch is too large.</summary>
        /// <param name="picked">Returns the accepted attachments.</param>
        /// <param name="onFind">Shows a search message instead of the clerk message.</param>
        /// <returns><see langword="true" /> when an acceptable batch was chosen.</returns>
        private bool TryPickAttachments(out List<PendingAttachment> picked, bool onFind = false)
        {
            picked = new List<PendingAttachment>();
            using (OpenFileDialog picker = new OpenFileDialog())
            {
                picker.Filter = Strings.Get("ClerkFile_Filter") + "|" + RestrictedDocumentRules.FileDialogPattern;
                picker.CheckFileExists = true;
                picker.Multiselect = true;
                picker.Title = Strings.Get("ClerkAttach_ButtonAdd_Text");
                if (OwnedDialog.ShowFileDialog(this, picker) != DialogResult.OK)
                {
                    return false;
                }
                // Each new file is checked against the batch so far plus itself, so the limit
                // covers the files already pending, every file picked before it in this dialog and
                // the main file together.
                List<ClerkDocumentCatalog.ClerkPendingFile> pendingBatch = new List<ClerkDocumentCatalog.ClerkPendingFile>();
                long mainBytes = 0;
                // Bytes already held in memory take priority over measuring the file on disk; if
                // the main file cannot be measured it counts as zero bytes and the check goes on.
                if (_mainBytes != null && _mainBytes.Length != 0)
                {
                    mainBytes = _mainBytes.Length;
                }
                else if (!string.IsNullOrEmpty(_filePath))
                {
                    try
                    {
                        mainBytes = new FileInfo(_filePath).Length;
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogError("A clerk file could not be measured.", ex);
                    }
                }
                foreach (PendingAttachment existing in _pending)
                {
                    pendingBatch.Add(new ClerkDocumentCatalog.ClerkPendingFile(existing.FileName, existing.Length));
                }
                // The first file that cannot be read or that breaks the limit ends the whole pick
                // and returns false, so none of the files in this batch are kept, even ones that
                // passed before it.
                foreach (string path in picker.FileNames)
                {
                    string fileName = Path.GetFileName(path);
                    long fileBytes;
                    try
                    {
                        fileBytes = new FileInfo(path).Length;
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogError("A clerk attachment could not be read.", ex);
                        if (onFind)
                        {
                            ShowFindNamed("ClerkAttach_NeedFile", fileName);
                        }
                        else
                        {
                            ShowNamed("ClerkAttach_NeedFile", fileName);
                        }
                        return false;
                    }
                    List<ClerkDocumentCatalog.ClerkPendingFile> proposed =
                        new List<ClerkDocumentCatalog.ClerkPendingFile>(pendingBatch)
                        {
                            new ClerkDocumentCatalog.ClerkPendingFile(fileName, fileBytes)
                        };
                    // When no main file name is stored, the name falls back to the one in the file
                    // path so the limit message can still name the main file.
                    string mainName = _mainFileName.Length > 0 ? _mainFileName : Path.GetFileName(_filePath);
                    if (!ClerkDocumentCatalog.TryAcceptBundle(
                        mainBytes,
                        mainName,
                        proposed,
                        _capBytes,
                        out string capKind,
                        out string capName))
                    {
                        if (onFind)
                        {
                            // An empty cap name means the limit does not name a file, so the
                            // message names the file being added instead.
                            ShowFindNamed(capKind, capName.Length == 0 ? fileName : capName);
                        }
                        else
                        {
                            ShowNamed(capKind, capName.Length == 0 ? fileName : capName);
                        }
                        return false;
                    }
                    // A file joins the running batch only after it passes, so each later file is
                    // checked against the earlier accepted ones.
                    pendingBatch.Add(new ClerkDocumentCatalog.ClerkPendingFile(fileName, fileBytes));
                    picked.Add(new PendingAttachment
                    {
                        Path = path,
                        FileName = fileName,
                        Length = fileBytes,
                        Role = "supporting"
                    });
                }
                return picked.Count > 0;
            }
        }

        /// <summary>Confirms that a signed-in user id is available for the save.</summary>
        /// <param name="userId">Returns the signed-in user id.</param>
        /// <returns><see langword="true" /> when a user id is available.</returns>
        private static bool SignedIn(out int userId)
        {
            CurrentUser user = UserContext.Current;
            // A missing user gives an id of 0, and only ids above zero count as signed in.
            userId = user?.UserId ?? 0;
            return userId > 0;
        }

        /// <summary>Builds the saved who text from the selected member and meeting.</summary>
        /// <param name="member">The chosen member.</param>
        /// <param name="meeting">The chosen meeting.</param>
        /// <returns>The text saved as who.</returns>
        private static string SavedWho(string member, string meeting)
        {
            // Both names are joined with a comma only when both are present and differ by ordinal
            // comparison; otherwise whichever one is present is used, or an empty string when both
            // are empty.
            if (member.Length > 0 && meeting.Length > 0 && !string.Equals(member, meeting, StringComparison.Ordinal))
            {
                return member + ", " + meeting;
            }
            return member.Length > 0 ? member : meeting;
        }

        /// <summary>Keeps a saved year within the range shown in its date box.</summary>
        /// <param name="year">The saved year.</param>
        /// <param name="box">The date box.</param>
        /// <returns>The year that fits in that box.</returns>
        private static decimal Clamp(int year, NumericUpDown box)
        {
            // A year below the box range, such as 1850 in a box with a 1900 minimum, returns 1900,
            // so setting the box value does not throw out of range.
            if (year < box.Minimum)
            {
                return box.Minimum;
            }
            if (year > box.Maximum)
            {
                return box.Maximum;
            }
            return year;
        }

        /// <summary>Applies access rules once opened.</summary>
        protected override void OnShown(EventArgs e)
        {
            // Access rules run before the base call, so they are in place before any Shown
            // handlers run.
            ApplySettingsAccess();
            ApplyFileAccess();
            ApplyPurgeAccess();
            ApplyFindAccess();
            base.OnShown(e);
        }

        /// <summary>Stops searches and clears temporary files on close.</summary>
        /// <param name="e">Standard close event data.</param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Marking the filter not ready and stopping the timer keeps a pending keyword search
            // from running against a closed form.
            _filterReady = false;
            _keywordTimer.Stop();
            foreach (string folder in _tempFolders)
            {
                TryDeleteFolder(folder);
            }
            // The list is cleared after deletion so a second close does not try to delete the same
            // folders again.
            _tempFolders.Clear();
            if (_help != null && !_help.IsDisposed)
            {
                _help.Dispose();
            }
            base.OnFormClosed(e);
        }

        /// <summary>Names a clerk attachment role for the list.</summary>
        /// <param name="role">The saved role value.</param>
        /// <returns>The display label.</returns>
        private static string RoleLabel(string role)
        {
            // The role is normalized first, so any value that is not transcript or other shows as
            // supporting.
            string normalized = ClerkDocumentCatalog.NormalizeRole(role);
            if (normalized == "transcript")
            {
                return Strings.Get("ClerkAttach_RoleTranscript");
            }
            if (normalized == "other")
            {
                return Strings.Get("ClerkAttach_RoleOther");
            }
            return Strings.Get("ClerkAttach_RoleSupporting");
        }

        /// <summary>Formats a byte count for the attachment line.</summary>
        /// <param name="bytes">The byte count.</param>
        /// <returns>A short display form.</returns>
        private static string ByteText(long bytes)
        {
            // The units use 1024 steps with one decimal in invariant culture, so 1536 bytes gives
            // "1.5 KB" and 1048576 bytes gives "1.0 MB" whatever the system locale.
            if (bytes >= 1048576)
            {
                return (bytes / 1048576.0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " MB";
            }
            if (bytes >= 1024)
            {
                return (bytes / 1024.0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " KB";
            }
            return bytes.ToString(System.Globalization.CultureInfo.InvariantCulture) + " B";
        }

        /// <summary>Releases the form's components.</summary>
        /// <param name="disposing"><see langword="true" /> when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
