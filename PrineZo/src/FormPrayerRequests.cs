namespace PrineZo {
    using PrineZo.Security;
    using PrineZo.UI;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Windows.Forms;
    using Color = System.Drawing.Color;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;
    public sealed partial class FormPrayerRequests : Form {
        private PowerPoint.Application pptApplication;
        private PowerPoint.Presentation pptPresentation;
        private readonly PrineZo.UI.ChurchEmailSendButtons _emailSend;

        // Which class or group list this request goes to. Church by default.
        ComboBox _listOwner;
        RockToggle _ownedPrivate;
        Label _listOwnerLabel;
        RockPillButton _sendToList;
        bool _fillingList;

        // The loaded request's own values.
        bool _suppressListReload;
        DateTime _loadedSubmitted;
        bool _loadedAnswered;
        RockPillButton _churchPeople;
        PrayerListChoice _presetListOwner;

        // Reloading the dropdown from Strings must not count as a new choice.
        bool _applyingListView;

        // This loaded request's include-in-presentation was locked because another
        // request from the same email is still waiting, so only its own review
        // releases it.
        bool _presentationLockedForList;

        private IContainer components;
        private RockPillButton ButtonNewPrayerRequest;
        private RockPillButton ButtonGeneratePrayerRequestPowerPoint;
        private RockPillButton ButtonEditPrayerRequestsPowerPoint;
        private TextBox TextBoxSummerizedPrayerRequest;
        private ComboBox ComboBoxSummaryPrayerRequests;
        private Label label2;
        private Label LabelPrayerRequestsCount;
        private Label label3;
        private Label label4;
        private TextBox TextBoxFullPrayerRequest;
        private RockPillButton ButtonViewPrayerRequestsPowerPoint;
        private Label LabelPrayerRequestSelect;
        private RockCardPanel GroupBoxPrayerRequestor;
        private RockCardPanel groupBox1;
        private TextBox TextBoxPrayerRequestorFirstName;
        private Label label6;
        private Label label8;
        private TextBox TextBoxPrayerRequestorEmail;
        private Label label9;
        private TextBox TextBoxPrayerRequestorPhone;
        private Label label7;
        private TextBox TextBoxPrayerRequestorLastName;
        private RockCardPanel groupBox2;
        private Label LabelIncludeInPresentationLocked;
        private CheckBox CheckBoxIncludeInPresentationLock;
        private Label label1;
        private Label LabelViewableByMelronorStaffOnlyLocked;
        private CheckBox CheckBoxViewableByMelronorStaffOnly;
        private Label label11;
        private RockPillButton ButtonPrayerRequestsSave;
        private RockPillButton ButtonPrayerRequestsClose;
        private RockPillButton ButtonPrayerRequestsReadEmails;
        private RockPillButton ButtonEmailPrayerRequestsPowerPoint;
        private TextBox TextBoxPrayerEmailTo;
        private RockPillButton ButtonPrayerEmailChurch;
        private RockPillButton ButtonPrayerEmailMine;
        private RockPillButton ButtonEmailPrayerRequestsPdf;
        private RockPillButton ButtonEmailPrayerRequestsBoth;
        private Label LabelPrayerRequestsActiveLocked;
        private RockCardPanel groupBox3;
        private RadioButton RadioButtonPrayerRequestsActive;
        private Label LabelPrayerRequestsAllLocked;
        private RadioButton RadioButtonPrayerRequestsAll;
        private Label LabelPrayerRequestsClosedLocked;
        private RadioButton RadioButtonPrayerRequestsClosed;
        private RockPillButton ButtonPrayerRequestDelete;
        private RockPillButton ButtonPrayerRequestAnswered;
        private RockPillButton ButtonPrayerRequestReOpen;
        private Label label5;
        private Label LabelPrayerRequestId;
        private RockPillButton ButtonShowPrayerRequests;
        private RockPillButton ButtonModuleHelp;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockBottomBar RockBottomBar;
        private TableLayoutPanel _tableBody;
        private Panel _approvalHost;
        private bool _minimumLocked;
        private TextBox _peopleSearch;
        private ComboBox _peopleResults;
        private bool _fillingPeople;

        public static FormPrayerRequests Instance {
            get { return _instance; }
        }

        /// <summary>
        /// Opens this screen only to measure its default size, so it can be restored
        /// later. Nothing is shown and nothing is written.
        /// </summary>
        public static FormPrayerRequests OpenForScreenCheck()
        {
            return new FormPrayerRequests();
        }

        // The requests the screen currently shows, in list order, so a selection
        // can be matched to its row without re-reading the database.
        private readonly List<PrineZoDatabase.PrayerRequest> _shown =
            new List<PrineZoDatabase.PrayerRequest>();

        // Which set of requests the list shows, so the next refresh (after Delete,
        // Answered, or Reopen) reloads the same one.
        private bool _loadedActive = true;

        /// <summary>
        /// The constructor is private, so a form is only made through this class's own members,
        /// such as OpenForScreenCheck.
        /// </summary>
        private FormPrayerRequests()
        {
            InitializeComponent();
            InstallPrayerRequestLayout();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // The launcher goes into _approvalHost at its top-left corner, 188 wide.
            FormWebsiteApproval.AddLauncher(_approvalHost, new Point(0, 0), 188);
            DockApprovalQueue();

            // This must be created before ApplyPrayerAuthority runs, because that method calls
            // SetAllowed on it.
            _emailSend = new PrineZo.UI.ChurchEmailSendButtons(
                TextBoxPrayerEmailTo,
                ButtonEmailPrayerRequestsPowerPoint,
                ButtonEmailPrayerRequestsPdf,
                ButtonEmailPrayerRequestsBoth,
                EmailPrefill.MinistryEmailAddress);
            // Runs last, after the email buttons exist, so the permission result is applied to
            // every control it touches.
            ApplyPrayerAuthority();
        }

        // The list this request is for: Church, or one class or group by name.
        private void CreateListOwnerControls()
        {
            _listOwnerLabel = new Label {
                Name = "LabelPrayerListOwner",
                Text = Strings.Get("PrayerRequests_ListLabel"),
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = RockTheme.Label
            };
            _listOwner = new ComboBox {
                Name = "ComboPrayerListOwner",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 12F)
            };
            LorleVelToolTips.Set(_listOwner, "PrayerRequests_ComboPrayerListOwner_ToolTip");
            // Changing the list can enable or clear the private toggle, and the view follows it.
            _listOwner.SelectedIndexChanged += (_, _) => {
                ApplyOwnedPrivateEnabled();
                ApplyListOwnerView();
            };
            _ownedPrivate = new RockToggle {
                Name = "ToggleClassPrivate",
                Text = Strings.Get("ClassPrayer_Private"),
                Font = new Font("Segoe UI Semibold", 11F),
                Enabled = false
            };
            LorleVelToolTips.Set(_ownedPrivate, "PrayerRequests_ToggleClassPrivate_ToolTip");
            _sendToList = new RockPillButton {
                Name = "ButtonSendPrayerToList",
                Text = Strings.Get("PrayerRequests_SendToList"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 12F)
            };
            LorleVelToolTips.Set(_sendToList, "PrayerRequests_ButtonSendPrayerToList_ToolTip");
            _sendToList.Click += (_, _) => SendLoadedRequestToList();
            _churchPeople = new RockPillButton {
                Name = "ButtonChurchPrayerPeople",
                Text = Strings.Get("PrayerRequests_ChurchPeopleButton"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 11F)
            };
            LorleVelToolTips.Set(
                _churchPeople, "PrayerRequests_ChurchPeopleButton_ToolTip");
            _churchPeople.Click += (_, _) => OpenChurchPrayerPeople();
            // The Church Prayer Requests people button works only for staff or
            // an administrator.
            Shown += (_, _) => {
                if (_churchPeople != null) {
                    _churchPeople.Enabled = PrayerApprovers.CurrentIsStaffOrAdmin();
                }
            };
            // Loading the choices waits until the window is shown, so a database failure can raise
            // its message over a visible window.
            Shown += (_, _) => {
                try {
                    LoadPrayerListChoices();
                } catch (Exception exception) {
                    // Logging and the message each have their own try, so a logging failure still
                    // lets the message show, and neither failure escapes the Shown event.
                    try {
                        SimpleFileLogger.LogWarning(
                            "Prayer Requests could not load the prayer list.", exception);
                    } catch (Exception) {
                    }
                    try {
                        OwnedDialog.ShowMessage(
                            this,
                            Strings.Get("PrayerRequests_ListLoadFailed"),
                            Text,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.None);
                    } catch (Exception) {
                    }
                }
            };
        }

        /// <summary>
        /// Opens the window where the Church Prayer Requests approvers
        /// are chosen. Only staff and administrators may open it.
        /// </summary>
        private void OpenChurchPrayerPeople() {
            // This check repeats the button's enabled state, so a call from anywhere still refuses
            // anyone who is not staff or an administrator.
            if (!PrayerApprovers.CurrentIsStaffOrAdmin()) {
                OwnedDialog.ShowMessage(
                    this,
                    Strings.Get("ChurchPrayerPeople_StaffOnly"),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None);
                return;
            }
            try {
                using FormChurchPrayerPeople form = new FormChurchPrayerPeople();
                form.ShowDialog(this);
            } catch (Exception exception) {
                SimpleFileLogger.LogWarning(
                    "The Church Prayer Requests people window could not open.",
                    exception);
            }
        }

        /// <summary>
        /// Used when a class or group dashboard asks for a fresh form that is
        /// already pointed at that class or group's list.
        /// </summary>
        public void StartNewForList(string kind, int ownerId) {
            try {
                // The form is cleared first, because clearing calls ResetListOwner, which would
                // otherwise undo the preset.
                FillOutNewPrayerRequestForm();
                // The preset is read and cleared by LoadPrayerListChoices, so it applies to one
                // load only.
                _presetListOwner = new PrayerListChoice {
                    Kind = kind,
                    OwnerId = ownerId
                };
                LoadPrayerListChoices();
            } catch (Exception exception) {
                SimpleFileLogger.LogWarning(
                    "Prayer Requests could not be set up for a class or group list.",
                    exception);
            }
        }

        // Church plus the classes and groups the database offers for the
        // current person.
        private void LoadPrayerListChoices() {
            if (_listOwner == null) {
                return;
            }
            // The current selection, or a list chosen before the form appeared,
            // is kept rather than snapping back to Church.
            PrayerListChoice current = _presetListOwner ?? _listOwner.SelectedItem as PrayerListChoice;
            _presetListOwner = null;
            // The items are cleared before the database call. If that call throws, the dropdown
            // stays empty and the Shown handler reports the failure.
            _listOwner.Items.Clear();
            IReadOnlyList<PrayerListChoice> choices =
                PrineZoDatabase.Instance.ListPrayerListChoices();
            foreach (PrayerListChoice choice in choices) {
                _listOwner.Items.Add(choice);
            }
            // When the earlier choice is no longer offered, the first item is used, which is
            // Church when the database lists Church first.
            int selectedIndex = 0;
            if (current != null) {
                for (int index = 0; index < _listOwner.Items.Count; index++) {
                    PrayerListChoice item = _listOwner.Items[index] as PrayerListChoice;
                    if (item != null
                        && item.Kind == current.Kind
                        && item.OwnerId == current.OwnerId) {
                        selectedIndex = index;
                        break;
                    }
                }
            }
            // Setting SelectedIndex on an empty list would throw, so an empty result leaves
            // nothing selected.
            if (_listOwner.Items.Count > 0) {
                // Setting the index raises SelectedIndexChanged, which runs both apply methods.
                // They run again below so they also take effect when the index did not change.
                _listOwner.SelectedIndex = selectedIndex;
            }
            ApplyOwnedPrivateEnabled();
            ApplyListOwnerView();
        }

        // Private is only for a class or a group, not the church list.
        private void ApplyOwnedPrivateEnabled() {
            if (_ownedPrivate == null) {
                return;
            }
            // With nothing selected, or with Church selected, the request counts as not owned.
            bool isOwned = _listOwner?.SelectedItem is PrayerListChoice choice
                && choice.Kind != "Church";
            _ownedPrivate.Enabled = isOwned;
            if (!isOwned) {
                // Leaving the toggle checked while disabled would carry a private flag onto a
                // church request, so it is cleared.
                _ownedPrivate.Checked = false;
            }
        }

        // The loaded request, or 0 when nothing is loaded.
        private int LoadedPrayerId() {
            // A blank or missing label means a new, unsaved request.
            if (LabelPrayerRequestId == null
                || string.IsNullOrWhiteSpace(LabelPrayerRequestId.Text)) {
                return 0;
            }
            // Text that does not parse, and zero or negative ids, all count as nothing loaded. For
            // example, "12" gives 12 and "-3" gives 0.
            return int.TryParse(LabelPrayerRequestId.Text, out int id) && id > 0
                 ? id : 0;
        }

        // With a class or group list chosen, the loaded request moves to Church.
        // Otherwise a saved request can be sent to a class or group list.
        private void SendLoadedRequestToList() {
            // The same button works both ways. With a class or group list chosen it moves the
            // request to Church, and in that case no saved id is checked here.
            if (ChosenOwnedList() != null) {
                MoveLoadedRequestToChurch();
                return;
            }
            int prayerRequestId = LoadedPrayerId();
            // Only a request that has been saved can be sent, because the list window is opened by
            // its id.
            if (prayerRequestId <= 0) {
                OwnedDialog.ShowMessage(
                    this,
                    Strings.Get("PrayerRequests_NeedSaved"),
                    Strings.Get("PrayerRequests_SendToList"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.None);
                return;
            }
            // The window is disposed when this method returns.
            using var choose = new FormSendPrayerToList(prayerRequestId);
            OwnedDialog.ShowDialogInFront(this, choose);
        }


        /// <summary>
        /// Resets the presentation setting for the list and clears the private
        /// toggle, so a fresh form does not carry over the last request's choice.
        /// </summary>
        private void ResetListOwner() {
            // Clears the presentation lock state left by the previous request before the toggle is
            // reset.
            ApplyPresentationForList();
            if (_ownedPrivate != null) {
                _ownedPrivate.Checked = false;
            }
        }

        private void ApplyPrayerAuthority()
        {
            // Update rights also grant email and print. A person with only EmailPrint may send but
            // may not create or generate.
            bool permit = UserContext.CanUpdate("PrayerRequests");
            bool email = permit || ScreenAccessRuntime.Has(
                "PrayerRequests", ScreenAccessLevel.EmailPrint);
            // Hidden as well as disabled, so a read-only person does not see the button.
            ButtonNewPrayerRequest.Visible = permit;
            ButtonNewPrayerRequest.Enabled = permit;
            ButtonGeneratePrayerRequestPowerPoint.Visible = permit;
            ButtonGeneratePrayerRequestPowerPoint.Enabled = permit;
            _emailSend.SetAllowed(email);
        }

        private void ButtonModuleHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormGeneralHelp.Show(this, "Prayer Requests Help", PrayerRequestsHelpText(), "Prayer Requests");
        }

        /// <summary>
        /// The plain explanation shown under the Help button.
        /// </summary>
        private static string PrayerRequestsHelpText()
        {
            return
                "Prayer Requests\r\n\r\n" +
                "New Prayer Request starts a blank request. New Prayer Request and Generate Prayer " +
                "Requests PowerPoint stay off until the signed-in person is allowed to use Prayer " +
                "Requests.\r\n\r\n" +
                "Requestor Information needs First and Last, plus Phone and Email. Those contact " +
                "labels are marked required on the screen.\r\n" +
                "Summarized Prayer Request is the short line (marked required). Prayer Request " +
                "(optional long version) is the longer text.\r\n" +
                "Include in Presentation puts it on the prayer requests that are shown. Staff only keeps " +
                "it off the public list.\r\n" +
                "Save writes the request that belongs to the ID on the screen, including a changed " +
                "Summarized Prayer Request. The Select list shows the new wording and that same ID " +
                "stays selected. A blank ID stores a new request.\r\n\r\n" +
                "Select and the list on the side load one you already saved. Filter with Active, Closed, " +
                "or All, then Show list.\r\n" +
                "Mark Answered marks it answered. Reopen brings a closed request back. Delete " +
                "removes it.\r\n\r\n" +
                "Read Emails puts prayer emails into Approval Queue. They are not on Church Prayer " +
                "Requests until staff (Pastor included), an administrator, or a Church Prayer " +
                "Requests person approves them. Approval Queue marks Link, Gibberish, or Duplicate " +
                "so those can be rejected. If the member checked staff only, Include in Presentation " +
                "is turned off. Staff only always wins, so that request stays off the slides.\r\n" +
                "Generate Prayer Requests PowerPoint then builds the slides from the saved requests " +
                "that are included in the presentation and are not staff only. Edit PowerPoint opens " +
                "the latest prayer requests PowerPoint so you can change it. Generate Prayer Requests " +
                "PowerPoint first if that file is not there yet. View Prayer Requests PowerPoint " +
                "shows the slides. The address on the bottom bar is where the email buttons " +
                "send. It starts as the ministry email. Church email fills that address again. My " +
                "email fills the signed-in person's email. When that address is the church email, " +
                "Email PowerPoint & PDF sends the latest prayer requests PowerPoint and a printable " +
                "page in one email. The page is written into the Prayer Requests PowerPoints folder " +
                "first. Any other address shows Email PowerPoint and Email PDF separately. Email " +
                "PowerPoint sends the latest prayer requests PowerPoint. Email PDF writes that same " +
                "page, then emails it.\r\n" +
                "Read Emails signs in with the forms mailbox and the forms mailbox password under " +
                "App Settings, Mail, Forms Email Information. That setup is for staff.\r\n\r\n" +
                "Close returns to the main menu.\r\n\r\n" +
                "A new request belongs to Church Prayer Requests, a class, or a group (Prayer Requests for). " +
                "A class request waits for a teacher, the class Prayer Requests person, staff, " +
                "or an administrator. A group request waits for a leader, staff, or an administrator. " +
                "Send to a class or group copies a saved church request onto that waiting list. It " +
                "stays on Church Prayer Requests until it is approved there.\r\n\r\n" +
                "Church Prayer Requests people chooses the people with the Church Prayer Requests role. Staff " +
                "and administrators choose them. They approve and manage church prayer requests and " +
                "get the arrival emails.";
        }

        /// <summary>
        /// Build the weekly prayer-request deck straight from the database: the
        /// background picture from the settings, white bold title letters, and
        /// body text sized to fit.
        /// </summary>
        private void GeneratePrayerRequestsPowerPoint()
        {
            // The active prayer requests that are included in the presentation.
            List<PrineZoDatabase.PrayerRequest> source =
                PrineZoDatabase.Instance.GetActivePrayerRequestsToIncludeInPowerPoint();
            // There is nothing to build, so no PowerPoint instance is started.
            if (source.Count == 0)
            {
                PrineZoMain.Instance.PromptForResponse("No Active Prayer Requests", "No Prayer Requests Found.", "Continue");
                return;
            }

            // Only lines that will actually draw on a slide, so a blank line in
            // the database never gets a mark with nothing beside it.
            List<string> requests = new List<string>();
            foreach (PrineZoDatabase.PrayerRequest request in source) {
                // WithBullet gives an empty string for a blank summary, and those lines are
                // dropped.
                string line = PrintedListText.WithBullet(request.SummarizedPrayerRequest);
                if (line.Length > 0) {
                    requests.Add(line);
                }
            }
            // Checked again because every row could have had a blank summary.
            if (requests.Count == 0)
            {
                PrineZoMain.Instance.PromptForResponse("No Active Prayer Requests", "No Prayer Requests Found.", "Continue");
                return;
            }

            // Default to the coming Sunday, since these decks are built ahead of
            // service.
            DateTime defaultDate = DateTime.Now;
            // If today is Sunday the loop does not run and today is used. On any other day it
            // moves forward up to six days.
            while (defaultDate.DayOfWeek != DayOfWeek.Sunday) { defaultDate = defaultDate.AddDays(1); }
            string prayerDateText = PrineZoMain.Instance.PromptForResponse(
                "Worship Service Date", "Date:", "Continue", true,
                defaultDate.ToString("MM/dd/yyyy"));
            // The month-first form is tried first. The invariant culture is the second attempt for
            // any other typed form.
            if (!AppLanguage.TryParseMonthFirst(prayerDateText, out DateTime slideDateValue)) {
                if (!DateTime.TryParse(prayerDateText, CultureInfo.InvariantCulture, DateTimeStyles.None, out slideDateValue)) {
                    return;
                }
            }
            // The file name carries the date as "MMM dd yyyy", with no comma, while the slide text
            // uses "MMM dd, yyyy".
            string strSlideDate = string.Format(CultureInfo.CurrentCulture, Strings.Gen_Ppt_PrayerFile, slideDateValue.ToString("MMM dd yyyy", CultureInfo.CurrentCulture));
            string strSlideName = WorshipDeckPdfFile.Combine(FormApplicationSettings.Instance.UserSettings.PathToPrayerRequestsPowerPoints, strSlideDate);
            string slideDate = slideDateValue.ToString("MMM dd, yyyy", CultureInfo.CurrentCulture);
            string strSlideBackground = FormApplicationSettings.Instance.UserSettings.PathToPrayerRequestPowerPointSlideBackground;

            this.pptApplication = GeneratedDeckBuilder.OpenApplication();
            this.pptPresentation = GeneratedDeckBuilder.AddBlank(this.pptApplication);

            IReadOnlyList<ListSlidePage> pages;
            try
            {
                // Fit the request lines to the body placeholder: ListSlideFit
                // measures this placeholder's real size and paginates the lines.
                PowerPoint.Slide probeSlide = this.pptPresentation.Slides.Add(1, PowerPoint.PpSlideLayout.ppLayoutText);
                StylePrayerListSlide(probeSlide, 1, slideDate, strSlideBackground);
                // In the text layout, shape 1 is the title and shape 2 is the body. The fill step
                // relies on the same indexes.
                PowerPoint.Shape probeBody = probeSlide.Shapes[2];
                float probeHeight = probeBody.Height;
                float probeWidth = probeBody.Width;
                float probeSidePadding = probeBody.TextFrame.MarginLeft;
                float probeRightPadding = probeBody.TextFrame.MarginRight;
                float probeTopPadding = probeBody.TextFrame.MarginTop;
                float probeBottomPadding = probeBody.TextFrame.MarginBottom;
                // A body box under 100 wide or 80 high is treated as unmeasured and replaced by
                // the fixed reference size.
                if (probeWidth < 100 || probeHeight < 80) {
                    // Fall back to the default master placeholder box measured on
                    // the 16:9 reference presentation rather than rendering no
                    // text at all.
                    probeWidth = 828.0f;
                    probeHeight = 342.625f;
                    probeSidePadding = probeRightPadding = 7.2f;
                    probeTopPadding = probeBottomPadding = 3.6f;
                }
                // 40 is the starting font size. The lines are split into pages, and each page gets
                // a size that fits.
                pages = ListSlideFit.Paginate(
                    requests,
                    probeWidth,
                    probeHeight,
                    fontSize: 40.0f,
                    PrayerBodyFontName(probeBody),
                    probeSidePadding,
                    probeRightPadding,
                    probeTopPadding,
                    probeBottomPadding);
                // Page 1 is the probe slide already in place, so extra slides start at 2. With one
                // page, no slide is added.
                for (int page = 2; page <= pages.Count; page++)
                {
                    // Each new slide goes at its page number, so the slide order matches the page
                    // order.
                    PowerPoint.Slide extraSlide = this.pptPresentation.Slides.Add(page, PowerPoint.PpSlideLayout.ppLayoutText);
                    StylePrayerListSlide(extraSlide, page, slideDate, strSlideBackground);
                }
            }
            catch (Exception exception)
            {
                OwnedDialog.ShowMessage(this, "Add slides to presentation exception: " + exception.Message, "Prayer Requests", MessageBoxButtons.OK, MessageBoxIcon.Information);
                try
                {
                    // Mark the presentation saved so it closes without a prompt,
                    // then release it.
                    if (this.pptApplication != null && this.pptPresentation != null)
                    {
                        // Marking the presentation saved lets it close without a save prompt
                        // appearing on the unattended PowerPoint instance.
                        this.pptPresentation.Saved = Microsoft.Office.Core.MsoTriState.msoTrue;
                        ClosePresentation(this.pptApplication, this.pptPresentation);
                    }
                }
                catch (Exception) { }
                return;
            }

            // Fill each slide's body with its page of requests.
            for (int page = 0; page < pages.Count; page++)
            {
                // Slides are numbered from 1, so page 0 fills slide 1.
                PowerPoint.Slide pageSlide = this.pptPresentation.Slides[page + 1];
                FillPrayerListBody(pageSlide.Shapes[2], pages[page]);
            }

            // An earlier deck for the same date is removed first. If removal fails, the message is
            // shown and the save is still tried.
            if (System.IO.File.Exists(strSlideName))
                try { System.IO.File.Delete(strSlideName); } catch (Exception exception) { OwnedDialog.ShowMessage(this, "Prayer request output file deletion exception: " + exception.Message, "Prayer Requests", MessageBoxButtons.OK, MessageBoxIcon.Information); }

            try
            {
                // The deck is saved and released before the PDF export, which works from the saved
                // file path and not from the open presentation.
                GeneratedDeckBuilder.Save(this.pptPresentation, strSlideName);
                ClosePresentation(this.pptApplication, this.pptPresentation);
                GeneratedDeckBuilder.ExportPdf(strSlideName);
                // Listeners hear of the deck only after the save and the PDF both succeed.
                WorshipDeckEvents.RaiseGenerated("prayer", strSlideName);
                PrineZoMain.Instance.PromptForResponse("PowerPoint Creation", "Prayer Requests PowerPoint created.", "Continue");
            }
            catch (Exception exception)
            {
                OwnedDialog.ShowMessage(this, "Prayer Requests PowerPoint could not be saved: " + exception.Message, "Prayer Requests", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Style one prayer request slide: its own background picture, a white
        /// bold title with the date below it, and a timed fade to the next slide.
        /// </summary>
        private void StylePrayerListSlide(PowerPoint.Slide slide, int slideNumber, string slideDate, string backgroundPath)
        {
            const Microsoft.Office.Core.MsoTriState on = Microsoft.Office.Core.MsoTriState.msoTrue;
            const Microsoft.Office.Core.MsoTriState off = Microsoft.Office.Core.MsoTriState.msoFalse;

            // The slide stops following the master so its own picture can be used as the
            // background.
            slide.FollowMasterBackground = off;
            slide.Background.Fill.UserPicture(backgroundPath);

            PowerPoint.Shape slideTitle = slide.Shapes[1];
            string strTitle = Strings.Gen_Ppt_PrayerTitle;
            if (slideNumber == 1) {
                slideTitle.TextFrame.TextRange.Text = strTitle + "\n" + slideDate;
            } else {
                slideTitle.TextFrame.TextRange.Text = string.Format(Strings.Gen_Ppt_PrayerPage, slideDate, slideNumber);
            }
            slideTitle.TextFrame.TextRange.Font.Color.RGB = Color.White.ToArgb();
            slideTitle.TextFrame.TextRange.Font.Shadow = on;
            slideTitle.TextFrame.TextRange.Font.Bold = on;
            // The first strTitle.Length characters get size 50, and anything after them gets size
            // 30 in italics. For example, a 15-letter title followed by a newline and a 12-letter
            // date gives Characters(1, 15) at 50 and Characters(16, 13) at 30.
            int titleBrandLength = strTitle.Length;
            slideTitle.TextFrame.TextRange.Characters(1, titleBrandLength).Font.Size = 50;
            // On later pages the text comes from Gen_Ppt_PrayerPage, yet the same leading length
            // still takes size 50.
            int titleRestLength = slideTitle.TextFrame.TextRange.Text.Length - titleBrandLength;
            // Skipped when the title text is no longer than the title itself, since Characters
            // with a zero length has nothing to size.
            if (titleRestLength > 0) {
                slideTitle.TextFrame.TextRange.Characters(titleBrandLength + 1, titleRestLength).Font.Size = 30;
                slideTitle.TextFrame.TextRange.Characters(titleBrandLength + 1, titleRestLength).Font.Italic = on;
            }
            slideTitle.TextFrame.TextRange.ParagraphFormat.Alignment = PowerPoint.PpParagraphAlignment.ppAlignCenter;

            // Advance automatically rather than waiting for a click per slide,
            // while the presenter can still click ahead whenever they're ready.
            slide.SlideShowTransition.AdvanceOnTime = on;
            // Each slide is shown for 12 seconds before the fade to the next one.
            slide.SlideShowTransition.AdvanceTime = 12;
            slide.SlideShowTransition.EntryEffect = PowerPoint.PpEntryEffect.ppEffectFade;
            if (pptPresentation != null) {
                // After the last slide, wrap back to slide 1 instead of holding on
                // the final frame, so a presentation that never gets a click still
                // cycles its prayer requests.
                pptPresentation.SlideShowSettings.LoopUntilStopped = on;
            }
        }

        /// <summary>
        /// Draws one prayer-request page: the bulleted lines, left-aligned and
        /// white, at the size ListSlideFit measured to fit.
        /// </summary>
        private static void FillPrayerListBody(PowerPoint.Shape slideBody, ListSlidePage page)
        {
            const Microsoft.Office.Core.MsoTriState yes = Microsoft.Office.Core.MsoTriState.msoTrue;

            slideBody.TextFrame.WordWrap = yes;
            // Auto-size is off so PowerPoint does not shrink or grow the text away from the size
            // that was measured.
            slideBody.TextFrame.AutoSize = PowerPoint.PpAutoSize.ppAutoSizeNone;
            // Each line becomes its own paragraph.
            slideBody.TextFrame.TextRange.Text = string.Join("\n", page.Lines);
            slideBody.TextFrame.TextRange.Font.Color.RGB = Color.White.ToArgb();
            slideBody.TextFrame.TextRange.Font.Shadow = yes;
            slideBody.TextFrame.TextRange.Font.Size = page.FontSize;
            // The lines carry their own bullet, so the layout's list bullet is
            // turned off.
            slideBody.TextFrame.TextRange.ParagraphFormat.Bullet.Type = PowerPoint.PpBulletType.ppBulletUnnumbered;
            slideBody.TextFrame.TextRange.ParagraphFormat.Alignment = PowerPoint.PpParagraphAlignment.ppAlignLeft;
            slideBody.TextFrame.TextRange.ParagraphFormat.Bullet.Type = PowerPoint.PpBulletType.ppBulletNone;
        }

        // The body shape's own font, or Calibri when it is blank or only a
        // theme font reference.
        private static string PrayerBodyFontName(PowerPoint.Shape slideBody)
        {
            string strFontName = slideBody.TextFrame.TextRange.Font.Name ?? string.Empty;
            // A name starting with "+" is a theme font reference, not a real font the measurer can
            // use.
            return (strFontName.Length == 0 || strFontName.StartsWith('+')) ? "Calibri" : strFontName;
        }

        /// <summary>
        /// Release the automation objects held for a generated deck, so
        /// nothing keeps the PowerPoint process alive after it has saved.
        /// </summary>
        public void ClosePresentation(PowerPoint.Application pptApp, PowerPoint.Presentation pptPresent)
        {
            GeneratedDeckBuilder.Release(pptPresent, pptApp);
        }


        /// <summary>
        /// Erases the screen only for a person who may update prayer requests.
        /// A read-only person fills nothing in and loses no work in progress.
        /// </summary>
        private void ButtonNewPrayerRequest_Click(object sender, EventArgs e)
        {
            // A person without update rights gets no effect, so a read-only person does not lose
            // text on the screen.
            if (!UserContext.CanUpdate("PrayerRequests")) {
                return;
            }
            FillOutNewPrayerRequestForm();
        }

        private void FillOutNewPrayerRequestForm() {
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref this.TextBoxPrayerRequestorFirstName);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref this.TextBoxPrayerRequestorLastName);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref this.TextBoxPrayerRequestorEmail);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref this.TextBoxPrayerRequestorPhone);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref this.TextBoxFullPrayerRequest);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref this.LabelPrayerRequestId);
            // The label is cleared and then set empty, so LoadedPrayerId reads 0 and a save stores
            // a new request.
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafe(ref this.LabelPrayerRequestId, string.Empty);            
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafe(ref ComboBoxSummaryPrayerRequests, ThreadSafeControls.AttributeValue.Invisible);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafe(ref LabelPrayerRequestSelect, ThreadSafeControls.AttributeValue.Invisible);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafe(ref LabelPrayerRequestId, ThreadSafeControls.AttributeValue.Invisible);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeClear(ref this.TextBoxSummerizedPrayerRequest);
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafeFocus(ref this.TextBoxPrayerRequestorFirstName);
            // A new request starts with Include in Presentation checked.
            ThreadSafeControls.ThreadSafeUserControls.WriteAttributeThreadSafe(this.CheckBoxIncludeInPresentationLock, true);
            // A fresh form has no request loaded, so its later state starts blank.
            _loadedSubmitted = default(DateTime);
            _loadedAnswered = false;
            // A fresh form belongs to the Active list until one is loaded.
            _loadedActive = true;
            ResetListOwner();
            ClearPeopleSearch();
        }

        /// <summary>
        /// The short line the Select list shows for a request.
        /// </summary>
        private static string SummaryListText(string summarized)
        {
            // A null summary shows as an empty line in the Select list rather than failing.
            return (summarized ?? string.Empty).Trim();
        }

        /// <summary>
        /// A request email is private until it passes the moderation step, so it
        /// takes the same path through the Approval Queue as an Interest Sheet or
        /// the other forms.
        /// </summary>
        public void ProcessEmailPrayerRequestForm(MimeKit.MimeMessage message)
        {
            ParsedPrayerEmail parsed = PrayerEmailParser.Parse(message.HtmlBody, message.TextBody);

            // A staff-only request also counts as included in the list.
            bool includeInList = parsed.IncludeInPowerPoint || parsed.StaffOnly;
            bool staffOnly = parsed.StaffOnly;
            PrayerPresentationRules.IncludeInPresentation(includeInList, staffOnly);
            // The email is only queued here. Nothing reaches the prayer list until the queue entry
            // is approved.
            WebsiteFormIntake.QueuePrayerEmail(message);
        }
    }
}
