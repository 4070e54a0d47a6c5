using System.Net.Mail;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MimeKit;
using ThreadSafeControls;
using PrineZo.Security;
using PrineZo.UI;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using FontStyle = System.Drawing.FontStyle;
using Rectangle = System.Drawing.Rectangle;
using Shape = DocumentFormat.OpenXml.Presentation.Shape;

namespace PrineZo;

public sealed partial class FormPrayerRequests : Form
{
    private void UpdatePrayerRequestForm(PrineZoDatabase.PrayerRequest prayerRequest)
    {
        ThreadSafeUserControls.WriteAttributeThreadSafe(ref TextBoxPrayerRequestorFirstName, prayerRequest.FirstName);
        ThreadSafeUserControls.WriteAttributeThreadSafe(ref TextBoxPrayerRequestorLastName, prayerRequest.LastName);
        ThreadSafeUserControls.WriteAttributeThreadSafe(ref TextBoxPrayerRequestorPhone, prayerRequest.Phone);
        ThreadSafeUserControls.WriteAttributeThreadSafe(ref TextBoxPrayerRequestorEmail, prayerRequest.Email);
        ThreadSafeUserControls.WriteAttributeThreadSafe(ref TextBoxSummerizedPrayerRequest,
            prayerRequest.SummarizedPrayerRequest);
        ThreadSafeUserControls.WriteAttributeThreadSafe(ref TextBoxFullPrayerRequest, prayerRequest.FullPrayerRequest);
        ThreadSafeUserControls.WriteAttributeThreadSafe(ref LabelPrayerRequestsCount,
            $"Pulled {ComboBoxSummaryPrayerRequests.Items.Count} records from database.");

        // Reflect the whole record, including the presentation and staff flags.
        ThreadSafeUserControls.WriteAttributeThreadSafe(this.CheckBoxIncludeInPresentationLock,
            prayerRequest.IncludeInPowerPoint);
        ThreadSafeUserControls.WriteAttributeThreadSafe(this.CheckBoxViewableByMelronorStaffOnly,
            prayerRequest.StaffOnly);

        ThreadSafeUserControls.WriteAttributeThreadSafe(ref LabelPrayerRequestId, prayerRequest.Id.ToString());
        _loadedSubmitted = prayerRequest.DateSubmitted;
        _loadedAnswered = prayerRequest.Answered;
        _loadedActive = prayerRequest.Active;

        ResetListOwner();
    }

    /// <summary>
    /// The list the owner dropdown picked, or null when it is the church's board.
    /// </summary>
    private PrayerListChoice ChosenOwnedList()
    {
        PrayerListChoice? chosen = _listOwner?.SelectedItem as PrayerListChoice;
        // The church board, a missing dropdown, no selection and an owner id of zero or less all
        // count as no owned list, so callers fall back to the church's own requests.
        return chosen != null && chosen.Kind != "Church" && chosen.OwnerId > 0 ? chosen : null;
    }

    /// <summary>
    /// The requests shown for a view, from whichever list the owner dropdown picked.
    /// The church's own board stays the default, so a church that never touches the
    /// dropdown sees what it always has.
    /// </summary>
    private List<PrineZoDatabase.PrayerRequest> RowsFor(PrineZoDatabase.PrayerListView view)
    {
        PrayerListChoice? chosen = ChosenOwnedList();
        if (chosen != null)
        {
            return PrineZoDatabase.Instance.GetListPrayerRequests(chosen.Kind, chosen.OwnerId, view);
        }

        return view switch
        {
            PrineZoDatabase.PrayerListView.Closed => PrineZoDatabase.Instance.GetClosedPrayerRequests(),
            PrineZoDatabase.PrayerListView.All => PrineZoDatabase.Instance.GetAllPrayerRequests(),
            _ => PrineZoDatabase.Instance.GetActivePrayerRequests()
        };
    }

    /// <summary>
    /// Switch the page to whichever list the owner dropdown picked. A class or
    /// group prayer lives on that class's own list, not this board, so the button
    /// changes to send it to the church and presentation becomes church-only.
    /// </summary>
    private void ApplyListOwnerView()
    {
        if (_sendToList != null)
        {
            _sendToList.Text = ChosenOwnedList() != null
                ? Strings.Get("PrayerRequests_MoveToChurch")
                : Strings.Get("PrayerRequests_SendToList");
            LorleVelToolTips.Set(_sendToList, ChosenOwnedList() != null
                ? "PrayerRequests_ButtonMoveToChurch_ToolTip"
                : "PrayerRequests_ButtonSendPrayerToList_ToolTip");
        }

        ApplyPresentationForList();

        // Nothing is reloaded before the window exists or while a reload is running.
        if (_applyingListView || !IsHandleCreated)
        {
            return;
        }

        // The flag stops a reload that re-enters this method through the dropdown from starting a
        // second reload inside the first.
        _applyingListView = true;
        try
        {
            // Passing 0 selects no particular request, so the first selectable row of the new list
            // is loaded instead.
            ReloadShownRequests(0);
        }
        catch (System.Exception exception)
        {
            // A failed reload is only logged, so switching lists never stops the screen; the form
            // keeps whatever it showed before.
            SimpleFileLogger.LogWarning("Prayer Requests could not show the chosen prayer list.", exception);
        }
        finally
        {
            _applyingListView = false;
        }
    }

    /// <summary>
    /// A list belongs to one group or class and never reaches the presentation,
    /// so while a list is open the presentation box is cleared and disabled, with
    /// a tooltip saying why. Back on the church's own board it returns.
    /// </summary>
    private void ApplyPresentationForList()
    {
        bool isOwned = ChosenOwnedList() != null;
        if (isOwned)
        {
            // Clearing the check also fires its CheckedChanged handler, which hides the locked
            // label.
            CheckBoxIncludeInPresentationLock.Checked = false;
            CheckBoxIncludeInPresentationLock.Enabled = false;
            LorleVelToolTips.Set(CheckBoxIncludeInPresentationLock, "PrayerRequests_IncludeInPresentationClass_ToolTip");
            _presentationLockedForList = true;
        }
        else if (_presentationLockedForList)
        {
            CheckBoxIncludeInPresentationLock.Enabled = true;
            CheckBoxIncludeInPresentationLock.Checked = true;
            LorleVelToolTips.Set(CheckBoxIncludeInPresentationLock, "PrayerRequests_CheckBoxIncludeInPresentationLock_ToolTip");
            _presentationLockedForList = false;
        }
    }

    /// <summary>
    /// Move the open request from the board the owner dropdown picked onto the
    /// church's own prayer team board, so the part that needs church priority is
    /// taken care of first. The request leaves the group or class board, stays on
    /// this screen, and lands with the church's requests.
    /// </summary>
    private void MoveLoadedRequestToChurch()
    {
        int id = LoadedPrayerId();
        // A positive id means the request came from the database; zero means the form holds an
        // unsaved entry, which has no row to move.
        if (id <= 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("PrayerRequests_NeedSaved"),
                    Strings.Get("PrayerRequests_MoveToChurch"));
            return;
        }

        if (VoiceCommands.Confirm(this, Strings.Get("PrayerRequests_MoveToChurchQuestion")) == false)
        {
            return;
        }

        // A false result means no row changed, so the form stays as it was and the user is told
        // rather than shown a success.
        if (PrineZoDatabase.Instance.MovePrayerToChurchList(id) == false)
        {
            SimpleFileLogger.LogWarning("Move to church list did not change prayer request " + id + ".", null);
            OwnedDialog.ShowMessage(this, Strings.Get("PrayerRequests_MoveToChurchFailed"),
                    Strings.Get("PrayerRequests_MoveToChurch"));
            return;
        }

        OwnedDialog.ShowMessage(this, Strings.Get("PrayerRequests_MovedToChurch"),
                Strings.Get("PrayerRequests_MoveToChurch"));
        // It left this board, so refresh rather than leave it on screen.
        ReloadShownRequests(0);
    }

    private void LoadActivePrayerRequests()
    {
        ShowRequests(RowsFor(PrineZoDatabase.PrayerListView.Active), 0);
    }

    private void LoadClosedPrayerRequests()
    {
        ShowRequests(RowsFor(PrineZoDatabase.PrayerListView.Closed), 0);
    }

    private void LoadAllPrayerRequests()
    {
        ShowRequests(RowsFor(PrineZoDatabase.PrayerListView.All), 0);
    }

    /// <summary>
    /// Keep the view already chosen. Reload the shown list without switching
    /// between Active, Closed, and All that the user selected.
    /// </summary>
    private void ReloadShownRequests(int selectId)
    {
        if (this.RadioButtonPrayerRequestsClosed.Checked)
        {
            ShowRequests(RowsFor(PrineZoDatabase.PrayerListView.Closed), selectId);
        }
        else if (this.RadioButtonPrayerRequestsAll.Checked)
        {
            ShowRequests(RowsFor(PrineZoDatabase.PrayerListView.All), selectId);
        }
        else
        {
            ShowRequests(RowsFor(PrineZoDatabase.PrayerListView.Active), selectId);
        }
    }
    private void ShowRequests(List<PrineZoDatabase.PrayerRequest> requests, int selectId)
    {
        // Filling the dropdown fires SelectedIndexChanged, which loads a
        // request's saved fields into the form. Left on, that would type
        // a record's values back into the text boxes while they are being
        // set to the record that is about to load anyway.
        _fillingList = true;
        try
        {
            // The dropdown and _shown are cleared and refilled together so a dropdown index always
            // points at the same request in _shown.
            ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref ComboBoxSummaryPrayerRequests);
            _shown.Clear();

            foreach (PrineZoDatabase.PrayerRequest row in requests)
            {
                string text = SummaryListText(row.SummarizedPrayerRequest);
                // Rows whose summary gives empty text are left out of both lists; adding one to
                // only one side would shift every later index by one.
                if (text.Length == 0)
                {
                    continue;
                }

                _shown.Add(row);
                ThreadSafeUserControls.WriteAttributeThreadSafeAddComboBoxItem(ComboBoxSummaryPrayerRequests, text);
            }

            ThreadSafeUserControls.WriteAttributeThreadSafe(ref LabelPrayerRequestsCount, $"Pulled {_shown.Count} records from database.");

            // A selectId of 0 or one not on the new list falls through to the default pick. For
            // example, after Mark Answered on the Active view the request leaves that list, so the
            // default row loads instead.
            int chosen = -1;
            if (selectId > 0)
            {
                for (int i = 0; i < _shown.Count; i++)
                {
                    if (_shown[i].Id == selectId)
                    {
                        chosen = i;
                        break;
                    }
                }
            }

            if (chosen < 0)
            {
                chosen = ThreadSafeUserControls.SelectableComboIndex(_shown.Count, 0);
            }

            // SelectableComboIndex can return -1 for an empty list, which clears the form instead
            // of indexing past the end.
            if (chosen >= 0 && chosen < _shown.Count)
            {
                // Load the request through UpdatePrayerRequestForm. A record
                // created in this session is already in _shown, so it is
                // found on the same path as the rest.
                ThreadSafeUserControls.WriteAttributeThreadSafe(ComboBoxSummaryPrayerRequests, chosen);
                // The index is set while _fillingList is still true, so the change handler stays
                // quiet and the form is filled once, here.
                UpdatePrayerRequestForm(_shown[chosen]);
                ThreadSafeUserControls.WriteAttributeThreadSafe(ref ComboBoxSummaryPrayerRequests, AttributeValue.Visible);
                ThreadSafeUserControls.WriteAttributeThreadSafe(ref LabelPrayerRequestSelect, AttributeValue.Visible);
                ThreadSafeUserControls.WriteAttributeThreadSafe(ref LabelPrayerRequestId, AttributeValue.Visible);
            }
            else
            {
                ClearPrayerRequestForm();
            }
        }
        finally
        {
            // Reset in finally so an exception while filling cannot leave every later user pick
            // ignored.
            _fillingList = false;
        }
    }

    private void MarkPrayerRequestAnswered()
    {
        int id = LoadedPrayerId();
        // Nothing to mark if no request is loaded, the record arrives from
        // the database with its Id, so a positive value means it was
        // pulled from the server.
        if (id <= 0)
        {
            PrineZoMain.Instance.PromptForResponse("Prayer Requests", "Select a prayer request before marking it answered.", "OK");
            return;
        }

        // The two flags passed here are the reverse of those in ReOpenPrayerRequest; the id is
        // then passed to the reload so the request stays selected if it is still on the current
        // view.
        PrineZoDatabase.Instance.MarkPrayerRequestAnsweredById(id, true, false);
        ReloadShownRequests(id);
    }

    private void ReOpenPrayerRequest()
    {
        int id = LoadedPrayerId();
        if (id <= 0)
        {
            PrineZoMain.Instance.PromptForResponse("Prayer Requests", "Select a prayer request before reopening it.", "OK");
            return;
        }

        PrineZoDatabase.Instance.MarkPrayerRequestAnsweredById(id, false, true);
        ReloadShownRequests(id);
    }
    private void UpdateFormBasedOnSelectedIndex()
    {
        // Only a user's own pick of a summary loads a request; the
        // dropdown is filled in code by ShowRequests while _fillingList
        // is set, and those changes must not wipe or overwrite the form.
        if (_fillingList)
        {
            return;
        }

        // An index outside _shown, such as -1 while the box is empty, is ignored rather than
        // clearing the form.
        int selectedIndex = (int)ThreadSafeUserControls.ReadAttributeThreadSafe(ref ComboBoxSummaryPrayerRequests);
        if (selectedIndex < 0 || selectedIndex >= _shown.Count)
        {
            return;
        }

        // The fields are filled from the request the dropdown has selected.
        UpdatePrayerRequestForm(_shown[selectedIndex]);
    }
    private async Task EmailLatestPrayerRequestsPowerPoint(string destination)
    {
        string prayerRequestPowerPointPath = (FormApplicationSettings.Instance.UserSettings?.PathToPrayerRequestsPowerPoints ?? string.Empty).Trim();
        if (prayerRequestPowerPointPath.Length == 0 || !Directory.Exists(prayerRequestPowerPointPath))
        {
            PrineZoMain.Instance.PromptForResponse("No Prayer Requests PowerPoint", "Set Prayer Requests PowerPoints under App Settings, Files.", "OK");
            return;
        }

        // Newest by last write time, so a deck edited after generation counts as latest. For
        // example, an older deck saved today outranks one generated yesterday.
        string latestFile = Directory.GetFiles(prayerRequestPowerPointPath, "*.pptx")
                .OrderByDescending(path => new FileInfo(path).LastWriteTime)
                .FirstOrDefault() ??
            string.Empty;
        if (string.IsNullOrEmpty(latestFile))
        {
            PrineZoMain.Instance.PromptForResponse("No Prayer Requests PowerPoint", "No Prayer Requests PowerPoint found. Use Generate Prayer Requests PowerPoint first.", "OK");
            return;
        }

        string emailSubject = Path.GetFileNameWithoutExtension(latestFile);
        await SendPrayerFile(destination, emailSubject, latestFile,
            "application",
            "vnd.openxmlformats-officedocument.presentationml.presentation").ConfigureAwait(true);
    }

    /// <summary>
    /// Email the latest prayer requests presentation together with a simple
    /// PDF of the petitions, when a PDF can be kept in the same folder as the
    /// deck.
    /// </summary>
    private async Task EmailPrayerRequestsPowerPointAndPdf(string destination)
    {
        string prayerRequestPowerPointPath = (FormApplicationSettings.Instance.UserSettings?.PathToPrayerRequestsPowerPoints ?? string.Empty).Trim();
        if (prayerRequestPowerPointPath.Length == 0 || !Directory.Exists(prayerRequestPowerPointPath))
        {
            PrineZoMain.Instance.PromptForResponse("No Prayer Requests PowerPoint", "Set Prayer Requests PowerPoints under App Settings, Files.", "OK");
            return;
        }

        string latestFile = Directory.GetFiles(prayerRequestPowerPointPath, "*.pptx")
                .OrderByDescending(path => new FileInfo(path).LastWriteTime)
                .FirstOrDefault() ??
            string.Empty;
        if (latestFile.Length == 0)
        {
            PrineZoMain.Instance.PromptForResponse("No Prayer Requests PowerPoint", "No Prayer Requests PowerPoint found. Use Generate Prayer Requests PowerPoint first.", "OK");
            return;
        }

        // The PDF is written before sending; if it cannot be made, nothing is emailed, not even
        // the deck.
        if (!TryWritePrayerRequestsPdf(out string pdfPath, out string subject))
        {
            return;
        }

        // The subject comes from the deck's file name; the PDF's own subject is not used here.
        string emailSubject = Path.GetFileNameWithoutExtension(latestFile);
        await SendPrayerFiles(destination, emailSubject, new[]
        {
            (latestFile, "application", "vnd.openxmlformats-officedocument.presentationml.presentation"),
            (pdfPath, "application", "pdf")
        }).ConfigureAwait(true);
    }

    /// <summary>
    /// Email one simple PDF listing the active prayer requests.
    /// </summary>
    private async Task EmailPrayerRequestsPdf(string destination)
    {
        if (!TryWritePrayerRequestsPdf(out string pdfPath, out string subject))
        {
            return;
        }

        await SendPrayerFile(destination, subject, pdfPath, "application", "pdf").ConfigureAwait(true);
    }

    /// <summary>
    /// Write the active prayer requests to a simple PDF in the church
    /// Prayer Requests PowerPoints folder with today's date in the name.
    /// Returns false after showing a message when it cannot be written.
    /// </summary>
    private bool TryWritePrayerRequestsPdf(out string pdfPath, out string subject)
    {
        pdfPath = string.Empty;
        subject = string.Empty;

        string prayerRequestPowerPointPath = (FormApplicationSettings.Instance.UserSettings?.PathToPrayerRequestsPowerPoints ?? string.Empty).Trim();
        if (prayerRequestPowerPointPath.Length == 0)
        {
            PrineZoMain.Instance.PromptForResponse("Prayer Requests", "Set Prayer Requests PowerPoints under App Settings, Files, before creating the PDF.", "OK");
            return false;
        }

        // Only active requests marked for the presentation are listed, so staff-only requests stay
        // out of the PDF too.
        List<PrineZoDatabase.PrayerRequest> requests = PrineZoDatabase.Instance.GetActivePrayerRequestsToIncludeInPowerPoint();
        if (requests.Count == 0)
        {
            PrineZoMain.Instance.PromptForResponse("No Active Prayer Requests", "No Prayer Requests Found.", "OK");
            return false;
        }

        DateTime prayerPdfDate = DateTime.Today;
        // The name depends only on the folder and today's date, so a second PDF made the same day
        // goes to the same path.
        pdfPath = PrayerRequestsPagePdf.PathInPowerPointsFolder(prayerRequestPowerPointPath, prayerPdfDate);
        subject = Path.GetFileNameWithoutExtension(pdfPath);
        try
        {
            Directory.CreateDirectory(prayerRequestPowerPointPath);
            var lines = new List<PrayerRequestsPagePdf.Line>();
            foreach (PrineZoDatabase.PrayerRequest request in requests)
            {
                lines.Add(new PrayerRequestsPagePdf.Line
                {
                    Summary = request.SummarizedPrayerRequest,
                    Detail = request.FullPrayerRequest
                });
            }
            PrayerRequestsPagePdf.Write(pdfPath, prayerPdfDate, lines);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Prayer requests PDF could not be saved.", exception);
            OwnedDialog.ShowMessage(this, $"The prayer requests PDF could not be saved. {exception.Message}", "Prayer Requests",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            pdfPath = string.Empty;
            return false;
        }

        // Returns false with no message if Write threw nothing but left no file behind.
        return File.Exists(pdfPath);
    }

    private Task SendPrayerFile(string destination, string subject, string filePath,
        string mediaType, string mediaSubtype)
    {
        return SendPrayerFiles(destination, subject, new[] { (filePath, mediaType, mediaSubtype) });
    }

    /// <summary>
    /// Send prayer files through the ministry's outbound mail.
    /// </summary>
    private async Task SendPrayerFiles(string destination, string subject,
        IReadOnlyList<(string Path, string MediaType, string MediaSubtype)> files)
    {
        var outgoingFiles = new List<MinistryOutboundMail.OutgoingFile>();
        foreach ((string path, string mediaType, string mediaSubtype) in files)
        {
            outgoingFiles.Add(new MinistryOutboundMail.OutgoingFile(path, mediaType, mediaSubtype));
        }
        MinistryOutboundMail.SendOutcome outcome = await MinistryOutboundMail.SendFilesAsync(
            "Prayer email", destination, subject, subject, outgoingFiles);
        // A declined send ends silently; every other outcome, success or failure, is reported to
        // the user.
        if (outcome.Declined)
        {
            return;
        }
        PrineZoMain.Instance.PromptForResponse(
            MinistryOutboundMail.OutcomeTitle(outcome, "Email accepted", "Email not sent"),
            outcome.UserText, "OK");
    }
    private void ComboBoxPrayerRequests_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The same guard is in UpdateFormBasedOnSelectedIndex; either check alone keeps
        // code-driven fills from loading the form.
        if (_fillingList) return;
        UpdateFormBasedOnSelectedIndex();
    }

    private void ButtonPrayerRequestsClose_Click(object sender, EventArgs e)
    {
        // Hide rather than close, so the same window can be shown again.
        Hide();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // The shared window only hides when the user closes it, so it can be shown again.
        if (!OwnedDialog.HideOnUserClose(this, _instance, e)) base.OnFormClosing(e);
    }

    private void ButtonActivePrayerRequests_Click(object sender, EventArgs e)
    {
        LoadActivePrayerRequests();
    }

    private void FormPrayerRequests_Load(object sender, EventArgs e)
    {
        LockPrayerWindowMinimum();
        FitPrayerBodyWidth();
    }

    /// <summary>
    /// Load active prayer requests once the database has been opened.
    /// Called after startup opens the church database.
    /// </summary>
    public void LoadStartupPrayerRequests()
    {
        try
        {
            LoadActivePrayerRequests();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Startup prayer requests could not be loaded.", exception);
        }
    }

    /// <summary>Reload the prayer request list from the church database already on this computer.</summary>
    public void ReloadFromOpenDatabase()
    {
        try
        {
            if (RadioButtonPrayerRequestsClosed.Checked)
            {
                LoadClosedPrayerRequests();
            }
            else if (RadioButtonPrayerRequestsAll.Checked)
            {
                LoadAllPrayerRequests();
            }
            else
            {
                LoadActivePrayerRequests();
            }
        }
        catch (Exception exception)
        {
            // Picking the church should not be blocked by one list that did not refresh.
            SimpleFileLogger.LogError("Could not reload prayer requests for the open church.", exception);
        }

        // During demo capture the email field shows the sample address; otherwise
        // a left-over sample address is replaced by the ministry's own.
        if (DemoCaptureMinistry.IsApplied)
        {
            TextBoxPrayerEmailTo.Text = "office@example.org";
        }
        else if (string.Equals((TextBoxPrayerEmailTo.Text ?? string.Empty).Trim(),
            "office@example.org", StringComparison.OrdinalIgnoreCase))
        {
            TextBoxPrayerEmailTo.Text = EmailPrefill.MinistryEmailAddress();
        }
    }

    private void CheckBoxIncludeInPresentationLock_CheckedChanged(object sender, EventArgs e)
    {
        // Including a request in the presentation and keeping it for staff
        // only exclude each other, so choosing one withdraws the other.
        if (CheckBoxIncludeInPresentationLock.Checked)
        {
            LabelIncludeInPresentationLocked.Visible = false;
            CheckBoxViewableByMelronorStaffOnly.Checked = false;
        }
        else
        {
            LabelIncludeInPresentationLocked.Visible = false;
        }
    }

    private void CheckBoxViewableByMelronorStaffOnly_CheckedChanged(object sender, EventArgs e)
    {
        if (CheckBoxViewableByMelronorStaffOnly.Checked)
        {
            LabelViewableByMelronorStaffOnlyLocked.Visible = true;
            CheckBoxIncludeInPresentationLock.Checked = false;
        }
        else
        {
            LabelViewableByMelronorStaffOnlyLocked.Visible = false;
        }
    }

    private void ButtonPrayerRequestsSave_Click(object sender, EventArgs e)
    {
        if (this.TextBoxPrayerRequestorFirstName.Text == "")
        {
            PrineZoMain.Instance.PromptForResponse("Required Field", "Enter a first name.", "OK");
            TextBoxPrayerRequestorFirstName.Focus();
            return;
        }

        if (TextBoxPrayerRequestorLastName.Text == "")
        {
            PrineZoMain.Instance.PromptForResponse("Required Field", "Enter a last name.", "OK");
            TextBoxPrayerRequestorLastName.Focus();
            return;
        }

        if (TextBoxPrayerRequestorEmail.Text == "")
        {
            PrineZoMain.Instance.PromptForResponse("Required Field", "Enter an email address.", "OK");
            TextBoxPrayerRequestorEmail.Focus();
            return;
        }

        if (TextBoxPrayerRequestorPhone.Text == "")
        {
            PrineZoMain.Instance.PromptForResponse("Required Field", "Enter a phone number.", "OK");
            TextBoxPrayerRequestorPhone.Focus();
            return;
        }


        if (TextBoxSummerizedPrayerRequest.Text == "")
        {
            PrineZoMain.Instance.PromptForResponse("Required Field", "Enter summarized prayer request.", "OK");
            TextBoxSummerizedPrayerRequest.Focus();
            return;
        }

        PrineZoDatabase.PrayerRequest prayerRequest = default;
        prayerRequest.FirstName = TextBoxPrayerRequestorFirstName.Text;
        prayerRequest.LastName = TextBoxPrayerRequestorLastName.Text;
        prayerRequest.Email = TextBoxPrayerRequestorEmail.Text;
        prayerRequest.Phone = TextBoxPrayerRequestorPhone.Text;
        prayerRequest.SummarizedPrayerRequest = TextBoxSummerizedPrayerRequest.Text;
        prayerRequest.FullPrayerRequest = TextBoxFullPrayerRequest.Text;
        prayerRequest.DateUpdated = DateTime.Now;
        prayerRequest.StaffOnly = CheckBoxViewableByMelronorStaffOnly.Checked;

        // The rule is applied again at save time, so a request marked staff-only is never saved as
        // included even if both boxes ended up checked.
        prayerRequest.IncludeInPowerPoint = PrayerPresentationRules.IncludeInPresentation(
            CheckBoxIncludeInPresentationLock.Checked, prayerRequest.StaffOnly);

        int existingId = LoadedPrayerId();

        // Never update by an ID that is not on the list shown.
        if (existingId > 0 && !_shown.Exists(row => row.Id == existingId))
        {
            SimpleFileLogger.LogWarning("Prayer Requests Save ignored a left-over ID " + existingId + " that is not on the list shown.", null);
            existingId = 0;
        }

        // A list shows its own requests and a new one goes on that same list.
        if (existingId <= 0 &&
            _listOwner?.SelectedItem is PrayerListChoice chosen &&
            chosen.Kind != "Church")
        {
            prayerRequest.DateSubmitted = DateTime.Now;
            prayerRequest.Answered = false;
            prayerRequest.Active = true;
            int newOwnedId = PrineZoDatabase.Instance.InsertOwnedPrayer(prayerRequest, chosen.Kind,
                chosen.OwnerId, _ownedPrivate != null && _ownedPrivate.Checked);
            // Zero or less means the insert failed; the form keeps its text so the user can try
            // again.
            if (newOwnedId <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClassPrayer_CannotSave"),
                    this.Text);
                return;
            }
            if (chosen.Kind == "Class")
            {
                // Every other person with a say in this class hears about the prayer.
                PrayerApprovers.NotifyPeople("class", chosen.OwnerId, prayerRequest.SummarizedPrayerRequest);
            }
            OwnedDialog.ShowMessage(this, Strings.Get("PrayerRequests_SavedWaiting"),
                this.Text);
            // The form is cleared before the reload; the new id is then selected if that list
            // shows it, which loads it back into the fields.
            FillOutNewPrayerRequestForm();
            ReloadShownRequests(newOwnedId);
            return;
        }

        if (existingId > 0)
        {
            prayerRequest.Id = existingId;

            // The submitted date loaded with the request is written back; a
            // request that has none gets the current time.
            prayerRequest.DateSubmitted = _loadedSubmitted == default ? DateTime.Now : _loadedSubmitted;

            // The answered and active flags are kept from the loaded request.
            prayerRequest.Answered = _loadedAnswered;
            prayerRequest.Active = _loadedActive;

            if (!PrineZoDatabase.Instance.UpdatePrayerRequestById(prayerRequest))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("PrayerRequests_CouldNotUpdate"),
                    this.Text);
                return;
            }

            PrineZoMain.Instance.PromptForResponse("Database Action", "Prayer request saved.", "OK");
            ReloadShownRequests(existingId);
            return;
        }

        // A new request starts open and unanswered.
        prayerRequest.DateSubmitted = DateTime.Now;
        prayerRequest.Answered = false;
        prayerRequest.Active = true;

        prayerRequest.Id = PrineZoDatabase.Instance.CreateNewPrayerRequest(prayerRequest);
        if (prayerRequest.Id <= 0)
        {
            // The save did not take, so stop here rather than show an
            // unsaved request as if it had been filed.
            return;
        }

        PrineZoMain.Instance.PromptForResponse("Database Action", "Prayer request saved.", "OK");

        // Switch to the Active view and select the new request there in one
        // step, which loads it into the fields and sets LabelPrayerRequestId.
        _suppressListReload = true;
        RadioButtonPrayerRequestsActive.Checked = true;
        _suppressListReload = false;

        // This reads the church's active list directly, not through RowsFor, because a request
        // created here is always a church request.
        ShowRequests(PrineZoDatabase.Instance.GetActivePrayerRequests(), prayerRequest.Id);
    }

    private void ButtonPrayerRequestsReadEmails_Click(object sender, EventArgs e)
    {
        ReadMelronorFormsWebMail();
    }

    // Prayer Request PowerPoint Functions

    private void ButtonGeneratePrayerRequestPowerPoint_Click(object sender, EventArgs e)
    {
        if (!UserContext.CanUpdate("PrayerRequests")) return;
        try
        {
            GeneratePrayerRequestsPowerPoint();
        }
        catch (OfficeApplicationMissingException ex)
        {
            OfficeApplicationMissing.Show(this, ex.Program);
        }
    }

    private void ButtonEditPrayerRequestsPowerPoint_Click(object sender, EventArgs e)
    {
        PrineZoMain.Instance.OpenPowerPointForEditing(this,
            PrineZoMain.Instance.FindLatestPowerPointFile(FormApplicationSettings.Instance.UserSettings.PathToPrayerRequestsPowerPoints, null),
            Strings.Get("Worship_ViewMissingPrayer"));
    }

    private void ButtonViewPrayerRequestsPowerPoint_Click(object sender, EventArgs e)
    {
        PowerPointFileOpen.Open(this,
            PrineZoMain.Instance.FindLatestPowerPointFile(FormApplicationSettings.Instance.UserSettings.PathToPrayerRequestsPowerPoints, null),
            true, Strings.Get("Worship_ViewMissingPrayer"));
    }

    public void ReadMelronorFormsWebMail()
    {
        // Prayer requests come off the inbox the forms went to, which can be a different
        // mailbox from the church's outbound sender.
        FormsMailboxLogin login = FormsMailboxLogin.ForActiveChurch();
        if (!login.IsReady)
        {
            OwnedDialog.ShowMessage(this,
                "Read Emails needs the forms mailbox and its password on App Settings, Mail,"
                + " Forms Email Information.",
                "Prayer Requests", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        using ImapClient imapClient = new();
        {
            int count = 0;
            try
            {
                imapClient.Connect(login.Host, login.Port, SecureSocketOptions.SslOnConnect);
                imapClient.Authenticate(login.Address, login.Password);

                IMailFolder inbox = imapClient.Inbox;
                // The inbox is opened read-only, so messages are never flagged or removed; each
                // run scans all mail again, including requests already read.
                inbox.Open(FolderAccess.ReadOnly);

                foreach (UniqueId uid in inbox.Search(SearchQuery.All))
                {
                    MimeMessage message = inbox.GetMessage(uid);
                    // A subject match is case-sensitive, so only subjects containing "Prayer
                    // Request" in that exact case are processed.
                    if (message.Subject?.Contains("Prayer Request") == true)
                    {
                        Instance.ProcessEmailPrayerRequestForm(message);
                    }

                    // Every message is counted, matched or not, so the total reports mail scanned,
                    // not requests found.
                    ++count;
                }

                // The count message is shown only after a clean disconnect; both catch blocks
                // return before it.
                imapClient.Disconnect(true);
            }
            catch (MailKit.Security.AuthenticationException)
            {
                // A refused sign-in gets its own message rather than reading as
                // "could not reach".
                OwnedDialog.ShowMessage(this, login.SignInFailedMessage,
                    "Prayer Requests", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            catch (Exception exception)
            {
                OwnedDialog.ShowMessage(this,
                    "Prayer requests could not reach the forms mailbox on " + login.Host + ":"
                    + login.Port + ".\r\n\r\n"
                    + FormsMailboxLogin.WithoutSecret(exception.Message, login.Password),
                    "Prayer Requests", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string emailText = string.Empty;
            if (count == 1)
            {
                emailText = count + " email scanned.";
            }
            else
            {
                string prefix = count > 0 ? count.ToString() : "No";
                emailText = prefix + " emails scanned.";
            }

            PrineZoMain.Instance.PromptForResponse(ChurchTenantService.Instance.DisplayName + " Forms Emails", emailText, "OK");
        }
    }
    private void ClosePowerPoint()
    {
        // Release the presentation and PowerPoint, reporting any failure.
        GeneratedDeckBuilder.Release(pptPresentation, pptApplication,
            message => OwnedDialog.ShowMessage(this, "Error closing PowerPoint presentation: " + message,
                "Prayer Requests", MessageBoxButtons.OK, MessageBoxIcon.Information));
        // The fields are cleared after release so a later call does not release the same objects
        // again.
        pptPresentation = null;
        pptApplication = null;
    }
}
