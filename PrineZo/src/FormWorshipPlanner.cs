/*
 * Runs the planner window for one service day, whose order of items lives in _items, filled either
 * from the live plan or from a fixed sample. The static members keep a single shared instance that
 * later requests reuse. The constructor subscribes to app-wide change events, builds the shell,
 * loads sample or live data and shows the requested view; those app-wide handlers are dropped
 * again when the form closes. The window is fitted once on first show; after that, scaling,
 * resizing and layout all lead to ArrangeShell, with flags that stop nested calls from arranging
 * twice. Picked Chosen clips reach the order through callbacks that place each stored file at a
 * moving slot and save the structure against what is on air.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using PrineZo.HelpForms;
using PrineZo.UI;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// The worship planner: the service day and its order of items, the slide decks beside it, and
    /// the automatic build of the service.
    ///
    /// <see cref="LoadSample"/> fills the screen with a sample service for the screenshot, without
    /// the account or the library.
    /// </summary>
    public partial class FormWorshipPlanner : Form
    {
        readonly DateTimePicker _date = new DateTimePicker();
        readonly ComboBox _service = new ComboBox();
        readonly ComboBox _songs = new ComboBox();
        readonly ComboBox _arrangements = new ComboBox();
        readonly List<SongArrangement> _arrangementRows = new List<SongArrangement>();
        readonly ComboBox _people = new ComboBox();
        readonly TextBox _scripture = new TextBox();
        readonly TextBox _note = new TextBox();
        readonly TextBox _time = new TextBox();
        readonly TextBox _email = new TextBox();
        readonly ComboBox _share = new ComboBox();
        readonly ComboBox _buildDay = new ComboBox();
        readonly TextBox _buildTime = new TextBox();
        readonly TextBox _notify = new TextBox();
        readonly TextBox _library = new ContrastTextBox();
        readonly TextBox _output = new ContrastTextBox();
        readonly TextBox _easyLibrary = new ContrastTextBox();
        /// <summary>
        /// Set once by the constructor; when true, OpenChosenClips and SelectServiceDay return
        /// early and the constructor loads the sample instead of live data.
        /// </summary>
        readonly bool _sample;
        RockPillButton _buildPro;
        RockPillButton _buildSchedule;
        RockPillButton _undoService;
        WorshipPlan _undoPlan;
        bool _undoDone;
        bool _undoCopies;
        bool _undoStreaming;
        bool _undoOther;
        bool _undoReady;
        /// <summary>
        /// The shared instance behind OpenForm, ShowPlanner and ShowPlannerForDate; a disposed
        /// instance is replaced on the next request, while a hidden live one is reused.
        /// </summary>
        static FormWorshipPlanner _openPlanner;

        bool _templateBusy;
        System.Windows.Forms.Timer _planWatch;
        bool _sharedWatchStarted;
        bool _askingPlanConflict;
        int _conflictRevision;
        const string SongSelectHome = "https://songselect.ccli.com/";
        const int SongSelectImportReads = 8;
        const int SampleSongIdStart = 1;
        FormSongSelect _songSelectForm;
        WebView2 _songSelectPage;
        RockPillButton _tabSongSelect;
        bool _songSelectStarting;
        string _songSelectQueryOverride;
        bool _fieldsSongWaiting;
        TaskCompletionSource<WorshipSong> _fieldsSongPick;
        bool _fieldsSongOffering;
        WorshipSong _fieldsSongResult;
        bool _editorFill;
        bool _songSelectForceOffer;
        IReadOnlyList<string> _songSelectSlotTitles;
        SongSelectEditorFill _editorResult;
        TaskCompletionSource<SongSelectEditorFill> _editorWait;
        string _songSelectAddressOverride;
        int _lyricImportSongId;
        bool _lyricImportHop;
        bool _lyricImportBusy;
        SongCcliLibraryStamp _ccliStamp;
        int _withholdLyricCcliSongId;
        ComboBox _proMethod;
        TextBox _packageChurch;
        TextBox _packageEmail;
        TextBox _videoLink;
        TextBox _videoLicense;
        TextBox _videoTrimStart;
        TextBox _videoTrimEnd;
        TextBox _videoCap;
        CheckBox _videoPermission;
        CheckBox _videoUsb;
        CheckBox _videoLive;
        ComboBox _videoMux;
        RockToggle _uploadVideos;
        bool _videoFromPhone;
        bool _proBuildShown;
        bool _easyBuildShown;
        bool _lorleVelShown;
        ComboBox _presentation;
        bool _fillingPresentation;
        RockPillButton _buildMain;
        RockPillButton _tabMedia;
        ProPresenterMediaPanel _proMedia;
        RockTabStrip _modes;
        WorshipOrderBoard _order;
        WorshipDeckViewport _sermonView;
        WorshipDeckViewport _prayerView;
        WorshipDeckViewport _announceView;
        WorshipWeekBoard _week;
        CheckBox _alsoSend;
        RockPillButton _sendPresentation;

        /// <summary>The shell's own stage, arranged again on scaling, resizing and layout.</summary>
        Panel _body;
        /// <summary>
        /// True only while base.ScaleControl runs, so OnResize and OnLayout skip arranging until
        /// ScaleControl arranges once itself.
        /// </summary>
        bool _scalingShell;
        /// <summary>
        /// True while OnLayout is arranging, so layout raised by ArrangeShell does not re-enter it.
        /// </summary>
        bool _arrangingShell;
        /// <summary>
        /// False until the first OnShown; before that, OnResize and OnLayout do not arrange the
        /// shell.
        /// </summary>
        bool _fittedWindow;
        Panel _decks;
        Panel _palette;
        Panel _more;
        Label _typeDetail;
        TextBox _typeName;
        TextBox _typeEdit;
        /// <summary>
        /// Set in OnShown when the window opens on the order, and cleared by ReleaseOrderTab once
        /// the application is idle with no mouse button down.
        /// </summary>
        bool _holdOrderTab;
        int _thumbWave;
        bool _rebinding;
        bool _applyingSermon;
        RockToggle _done;
        RockToggle _copies;
        RockToggle _streaming;
        RockToggle _other;
        RockToggle _saturday;
        readonly List<WorshipShareChoice> _shareChoices = new List<WorshipShareChoice>();
        List<WorshipTypeText> _types = new List<WorshipTypeText>();
        List<GeneratedDeckDefinition> _generatedDecks = new List<GeneratedDeckDefinition>();
        string _addKind = string.Empty;
        /// <summary>
        /// Slot for the next placed item; the clip flow sets it just before PlaceItem and resets it
        /// to -1 when a picker session starts or closes without an insert.
        /// </summary>
        int _insertAt = -1;
        List<string> _deckOrder = WorshipPlannerSettings.NormalizeDeckOrder(null);
        bool _loading;
        bool _shownReady;
        DateTime _shownDate;
        bool _closeAllowed;
        bool _skipLeaveOnce;
        bool _askingLeave;
        string _view = "order";
        /// <summary>
        /// True when the constructor got no view, or "blank", so OnShown shows the order again
        /// after fitting.
        /// </summary>
        bool _openOnOrder = true;
        /// <summary>
        /// Index of the selected row, or -1 for none, as ClearAllItems leaves it.
        /// </summary>
        int _selected = -1;
        string _sermonPptx = string.Empty;
        string _prayerPptx = string.Empty;
        string _announcePptx = string.Empty;
        string _sermonPdf = string.Empty;
        string _prayerPdf = string.Empty;
        string _announcePdf = string.Empty;
        WorshipDeckPresence.Hit _sermonDeck = WorshipDeckPresence.Hit.None;
        WorshipDeckPresence.Hit _prayerDeck = WorshipDeckPresence.Hit.None;
        WorshipDeckPresence.Hit _announceDeck = WorshipDeckPresence.Hit.None;
        readonly List<WorshipPlanItem> _items = new List<WorshipPlanItem>();
        readonly List<WorshipSong> _librarySongs = new List<WorshipSong>();
        readonly List<WorshipSong> _keptSongs = new List<WorshipSong>();
        readonly List<PeopleDatabase.Person> _speakers = new List<PeopleDatabase.Person>();
        WorshipPlan _plan = new WorshipPlan();
        string _shownService = string.Empty;
        string _savedPrint = string.Empty;
        List<string> _undoServices = new List<string>();
        string _undoServiceName = string.Empty;
        List<WorshipPlanItem> _undoItems = new List<WorshipPlanItem>();
        string _missingStatus = string.Empty;
        string _inboxNote = string.Empty;
        readonly List<FileSystemWatcher> _deckFolderWatchers = new List<FileSystemWatcher>();
        string _watchedDeckFolders = string.Empty;
        string _deckSignature = string.Empty;
        System.Windows.Forms.Timer _deckFolderTimer;
        bool _refreshingDecks;
        bool _hymnalCardsOn = true;
        TextBox _hymnalPlanPath;
        TextBox _hymnalPlanTemplate;
        ComboBox _hymnalPlanAlign;
        Label _hymnalPlanStatus;
        RockPillButton _hymnalPlanBrowse;
        RockPillButton _hymnalPlanPower;
        Panel _planningBar;
        PictureBox _seriesPicture;
        string _seriesShown = string.Empty;
        string _seriesFetch = string.Empty;
        PlannerColumns.Choice _columns = PlannerColumns.Choice.All;
        Panel _lyricFetchHost;
        WebView2 _lyricFetchPage;
        readonly SongSelectLyricQueue _lyricQueue = new SongSelectLyricQueue();
        bool _lyricPumpRunning;
        string _hiddenLyricText = string.Empty;
        SongSelectLyricRead _lastHiddenRead = new SongSelectLyricRead();
        bool _lyricFetchWhenShown;
        bool _lyricBrowserBroken;
        bool _lyricFetchClosed;
        Panel _lyricNotice;
        Label _lyricSignInText;
        RockPillButton _lyricSignIn;
        readonly Label _status = new Label();
        readonly Label _backgroundNote = new Label();
        bool _editingRow;
        bool _fillingFields;
        bool _placed;
        bool _batchUndo;
        bool _restoringList;
        int _replaceIndex = -1;
        Panel _addActions;
        readonly List<List<WorshipPlanItem>> _listUndo = new List<List<WorshipPlanItem>>();
        readonly List<List<WorshipPlanItem>> _listRedo = new List<List<WorshipPlanItem>>();
        List<WorshipPlanItem> _copiedLines = new List<WorshipPlanItem>();
        readonly Dictionary<string, FileSystemWatcher> _editedFiles = new Dictionary<string, FileSystemWatcher>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, System.Windows.Forms.Timer> _editTimers = new Dictionary<string, System.Windows.Forms.Timer>(StringComparer.OrdinalIgnoreCase);
        bool _viewerOpen;
        bool _deckPdfBusy;
        bool _deckPdfQueued;
        string _songSelectOffered = string.Empty;
        string _lyricImportNumber = string.Empty;
        Form _actionForm;
        /// <summary>
        /// Where the next picked clip goes: clamped to the order when the picker opens, moved past
        /// the selected row after each placed clip, and -1 once the picker closes with nothing
        /// placed.
        /// </summary>
        int _chosenSlot = -1;
        /// <summary>
        /// Set after a clip is placed so the close callback keeps the slot, and cleared by that
        /// callback.
        /// </summary>
        bool _chosenInserted;
        /// <summary>
        /// Paths already handled in this picker session, compared case-insensitively, so a file
        /// reported twice is placed once; a path is removed again on failure or refusal so it can
        /// be retried.
        /// </summary>
        readonly HashSet<string> _chosenPlaced = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        Form _insertActor;

        /// <summary>Opens the Chosen clips picker; each clip picked is stored and placed in the order at
        /// the given slot.</summary>
        void OpenChosenClips(int slot)
        {
            // The sample planner never stores clips; it only shows a status.
            if (_sample)
            {
                _status.Text = Strings.Get("Worship_VideoSample");
                return;
            }
            // Clamps the slot to the order's bounds: with 5 items, a slot of 9 becomes 5 (the end)
            // and -3 becomes 0.
            _chosenSlot = Math.Max(0, Math.Min(slot, _items.Count));
            _chosenInserted = false;
            _chosenPlaced.Clear();
            _insertAt = -1;
            _status.Text = Strings.Get("Worship_ChosenClipStatus");
            // The picker reports each chosen file through OnChosenClipFile and its closing through
            // OnChosenClipClosed.
            FormChosenClips.Open(ActionForm, OnChosenClipFile, OnChosenClipClosed);
        }

        /// <summary>
        /// Called by the picker for each chosen file; async void because it is an event-style
        /// callback with no caller waiting on it.
        /// </summary>
        async void OnChosenClipFile(ChosenClipFile file)
        {
            if (IsDisposed)
                return;
            string path = file.Path ?? string.Empty;
            // HashSet.Add returns false for a path already handled, so an empty path or a repeat
            // stops here.
            if (path.Length == 0 || !_chosenPlaced.Add(path))
                return;
            ChosenClipStored stored;
            try
            {
                // Storing and reading the clip runs off the UI thread; ConfigureAwait(true)
                // resumes on the UI context so the controls below can be touched.
                stored = await Task.Run(() => ChosenClipLibrary.StoreAndRead(file)).ConfigureAwait(true);
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("The Chosen clip could not be stored.", error);
                // Forgets the path so the same file can be tried again in this session.
                _chosenPlaced.Remove(path);
                string failed = Strings.Get("Worship_ChosenClipFailed");
                _status.Text = failed;
                FormChosenClips.Note(failed);
                return;
            }
            // The form may have closed while the store was running.
            if (IsDisposed)
                return;
            MediaItem detail = stored.Item;
            // Counts as another account only when the clip was stored with a positive id, its
            // detail was read, and the reference is shared.
            bool differentAccount = stored.Id > 0 && detail != null && ChosenClip.ReferenceIsShared(file.Path);
            ChosenClipDecision decision = ChosenClip.Decide(true, true, differentAccount);
            // When the decision refuses the insert, its status key says why, and the path is freed
            // for another try.
            if (!decision.InsertInPlan)
            {
                _chosenPlaced.Remove(path);
                string note = Strings.Get(decision.StatusKey);
                _status.Text = note;
                FormChosenClips.Note(note);
                return;
            }
            // The on-air item and slide are read before the insert so PersistStructure gets the
            // positions as they stood before the new row.
            int onAir = FormPresenterService.OnAirIndex;
            int airSlide = FormPresenterService.OnAirSlide;
            // PlaceItem inserts at _insertAt, so it is pointed at the session's current slot
            // first.
            _insertAt = _chosenSlot;
            PlaceItem(ItemForFile("video", file.Path, file.Title, detail));
            _chosenInserted = true;
            // The next clip in the same session goes just after the row now selected, so several
            // picks follow one another in order.
            _chosenSlot = _selected + 1;
            string message = string.Format(CultureInfo.CurrentCulture, Strings.Get(decision.StatusKey), file.Title);
            _status.Text = message;
            // Saves the order with the on-air index recomputed for the insert after the selected
            // row, keeping the on-air slide.
            PersistStructure(PresenterPlanEdit.AfterInsert(onAir, _selected), airSlide);
            FormChosenClips.FinishSaved(message);
        }

        /// <summary>
        /// When a clip was placed, only the flag is reset and the slot stays as it is; otherwise
        /// the pending slot and insert position are dropped and the closing is reported.
        /// </summary>
        void OnChosenClipClosed()
        {
            if (IsDisposed || _chosenInserted)
            {
                _chosenInserted = false;
                return;
            }
            _chosenSlot = -1;
            _insertAt = -1;
            _status.Text = Strings.Get("Worship_ChosenClipClosed");
        }

        /// <summary>Empties the whole order once the user confirms, keeping the old list for undo.</summary>
        void ClearAllItems()
        {
            // An empty order only gets a status, with no prompt.
            if (_items.Count == 0)
            {
                _status.Text = Strings.Get("Worship_ClearAllEmpty");
                return;
            }
            string goBack = Strings.Get("Worship_ClearAllConfirm");
            // The prompt returns the text of the clicked button; only an exact ordinal match with
            // the confirm text goes on, so Keep or a dismissed prompt leaves the order untouched.
            string youHaveClicked = FormPromptResponse.Show(
                Strings.Get("Worship_ClearAllTitle"),
                string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_ClearAllMessage"), _items.Count),
                goBack,
                false,
                string.Empty,
                Strings.Get("Worship_ClearAllKeep"),
                true,
                string.Empty,
                false,
                this,
                true,
                true,
                "Worship_ClearAllConfirm_ToolTip",
                "Worship_ClearAllKeep_ToolTip");
            if (!string.Equals(youHaveClicked, goBack, StringComparison.Ordinal))
                return;
            // The current list is stored for undo before it is emptied, so the cleared order can
            // be brought back.
            RememberList();
            _items.Clear();
            // Nothing is left to select, so the selection goes to -1 before the grid is rebound.
            _selected = -1;
            BindGrid();
            _status.Text = Strings.Get("Worship_ClearAllDone");
        }

        /// <summary>
        /// Reacts only to changes in the Media or Worship areas, and only while the planner is
        /// visible and not disposed.
        /// </summary>
        void OnSharedWorship(AppDataArea area)
        {
            if (area != AppDataArea.Media && area != AppDataArea.Worship)
                return;
            if (!Visible || IsDisposed)
                return;
            if (InvokeRequired)
            {
                // Events may come from another thread; the call is queued to the UI thread and
                // passes the same checks again there.
                BeginInvoke(new Action(() => OnSharedWorship(area)));
                return;
            }
            RefreshDecks();
        }

        /// <summary>The one worship planner the app keeps open, so a second request brings it forward
        /// instead of opening another copy. Returns null when none is open.</summary>
        public static Form OpenForm
        {
            // Returns the instance only while it is undisposed and visible, so a hidden planner
            // counts as not open.
            get { return _openPlanner != null && !_openPlanner.IsDisposed && _openPlanner.Visible ? _openPlanner : null; }
        }

        /// <summary>Shows the single open planner, making one if there is none yet, and brings it forward.</summary>
        public static void ShowPlanner(Form owner)
        {
            // Without access to the planner, nothing is created or shown.
            if (!UserContext.RequireAccess("WorshipPlanner"))
                return;
            if (_openPlanner == null || _openPlanner.IsDisposed)
                _openPlanner = new FormWorshipPlanner(false);
            OwnedDialog.ShowOwnedInFront(owner, _openPlanner);
        }

        public static void ShowPlannerForDate(Form owner, DateTime day)
        {
            if (!UserContext.RequireAccess("WorshipPlanner"))
                return;
            if (_openPlanner == null || _openPlanner.IsDisposed)
                _openPlanner = new FormWorshipPlanner(false);
            OwnedDialog.ShowOwnedInFront(owner, _openPlanner);
            // The day is selected after the planner is shown, so an existing instance moves to the
            // requested day.
            _openPlanner.SelectServiceDay(day);
        }

        void SelectServiceDay(DateTime day)
        {
            if (_sample || _date == null)
                return;
            // Clamps the day into the picker's range, since a DateTimePicker rejects a Value
            // outside MinDate and MaxDate.
            DateTime target = day.Date;
            if (target < _date.MinDate)
                target = _date.MinDate;
            else if (target > _date.MaxDate)
                target = _date.MaxDate;
            // Assigning an equal Value raises no change event, so the day is reloaded directly
            // with LoadDate.
            if (_date.Value.Date == target)
                LoadDate();
            else
                _date.Value = target;
        }

        /// <summary>A clean instance of the planner, frozen on the sample — for the screenshot only, and
        /// shown on its own so nothing a live planner is doing in the background ever lands in it.</summary>
        public static void ShowForScreenshot(Form owner)
        {
            // The sample instance is never stored in _openPlanner, and it is disposed when the
            // using block ends.
            using (FormWorshipPlanner clean = new FormWorshipPlanner(true))
                OwnedDialog.Show(owner, clean);
        }

        /// <summary>
        /// view picks the starting page: null or "blank" opens on the order, "more" opens the More
        /// page over the order, and any other text names the view.
        /// </summary>
        public FormWorshipPlanner(bool sample, string view = null)
        {
            // These handlers are removed in the FormClosed handler below, so a closed planner no
            // longer reacts to app-wide events.
            AppDataChanged.Changed += OnSharedWorship;
            WorshipDeckEvents.Generated += OnDeckGenerated;
            FormClosed += (_, _2) =>
            {
                AppDataChanged.Changed -= OnSharedWorship;
                WorshipDeckEvents.Generated -= OnDeckGenerated;
                HymnalCardEditor.Changed -= OnHymnalPlanChanged;
                StopDeckFolderWatch();
            };
            LorleVelToolTips.Set(_date, "WorshipPlanner_DateService_ToolTip", false);
            LorleVelToolTips.Set(_service, "WorshipPlanner_ComboService_ToolTip", false);
            LorleVelToolTips.Set(_songs, "WorshipPlanner_ComboSongs_ToolTip", false);
            LorleVelToolTips.Set(_arrangements, "WorshipPlanner_ComboArrangements_ToolTip", false);
            LorleVelToolTips.Set(_people, "WorshipPlanner_ComboSpeaker_ToolTip", false);
            LorleVelToolTips.Set(_scripture, "WorshipPlanner_TextScripture_ToolTip", false);
            LorleVelToolTips.Set(_note, "WorshipPlanner_TextNote_ToolTip", false);
            LorleVelToolTips.Set(_time, "WorshipPlanner_TextTime_ToolTip", false);
            LorleVelToolTips.Set(_email, "WorshipPlanner_TextEmail_ToolTip", false);
            LorleVelToolTips.Set(_share, "WorshipPlanner_ComboShare_ToolTip", false);
            LorleVelToolTips.Set(_buildDay, "WorshipPlanner_ComboBuildDay_ToolTip", false);
            LorleVelToolTips.Set(_buildTime, "WorshipPlanner_TextBuildTime_ToolTip", false);
            LorleVelToolTips.Set(_notify, "WorshipPlanner_TextNotify_ToolTip", false);
            LorleVelToolTips.Set(_library, "WorshipPlanner_TextLibraryFolder_ToolTip", false);
            LorleVelToolTips.Set(_easyLibrary, "Worship_TextEasyLibrary_ToolTip", false);
            LorleVelToolTips.Attach(this);
            _sample = sample;
            // "blank" routes like no view, but the flag is kept so the sample can start empty.
            bool blank = string.Equals(view, "blank", StringComparison.Ordinal);
            if (blank)
                view = null;

            // "more" opens on the More page; the planner's own view underneath it is the order.
            bool openMore = string.Equals(view, "more", StringComparison.Ordinal);
            // Examples: null gives _view "order" with _openOnOrder true; "media" gives _view
            // "media" with _openOnOrder false; "more" gives _view "order" and then
            // ShowView("more").
            _openOnOrder = string.IsNullOrWhiteSpace(view);
            _view = _openOnOrder || openMore ? "order" : view;

            string title = Strings.Get("Worship_PlannerTitle");
            // 1680 × 1000 is the design size; FitWindow later sets the real size to match the
            // screen.
            WorshipChrome.Apply(this, title, 1680, 1000);
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            MinimizeBox = true;
            Controls.Add(WorshipChrome.Header(title, 1680));

            RockBottomBar bottomBar = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72, Name = "RockBottomBar" };
            RockPillButton help = WorshipChrome.Help((s, e) => Help_Click());
            RockPillButton back = WorshipChrome.Close((s, e) => Close());
            bottomBar.Controls.Add(help);
            bottomBar.Controls.Add(back);
            Controls.Add(bottomBar);

            // The bottom bar's buttons are placed on Load, once the form has its loaded size.
            Load += (_, _) => WorshipChrome.Place(bottomBar, help, back);
            _body = new Panel { Dock = DockStyle.Fill, AutoScroll = false, BackColor = RockTheme.Page, Name = "PanelBody" };
            Panel body = _body;
            Controls.Add(body);

            // The body fills what the header and the bottom bar leave.
            body.BringToFront();
            BuildShell(body);
            // Removed again in OnFormClosed.
            PresentationPcFile.Changed += OnPresentationPcChanged;

            CancelButton = back;
            FillBuildDays();

            if (_sample)
            {
                LoadSample();
                if (blank)
                    StartBlank();
                // A sample opened on the media view also gets the sample media and the media
                // button.
                if (string.Equals(_view, "media", StringComparison.Ordinal))
                {
                    _proMedia.ShowSample();
                    PlaceMediaButton(true);
                }
            }
            else
            {
                LoadLive();
                StartProPresenterMedia();
            }
            ShowView(openMore ? "more" : _view);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A close is cancelled when AllowClose declines, unless _closeAllowed is already set.
            if (!_closeAllowed && !AllowClose())
                e.Cancel = true;
            base.OnFormClosing(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Started on every show; the fitting below happens only on the first show.
            StartSharedWatch();
            if (_fittedWindow)
                return;
            _fittedWindow = true;
            FitWindow();
            ArrangeShell();
            // A lyric fetch asked for before the window was shown starts now.
            if (_lyricFetchWhenShown)
                StartScheduledLyricFetch();
            if (_openOnOrder)
            {
                // Show the order again once the window has its fitted size, and hold it there until
                // the application is idle with no mouse button down.
                ShowView("order");
                _holdOrderTab = true;
                Application.Idle += ReleaseOrderTab;
            }
        }

        void ReleaseOrderTab(object sender, EventArgs e)
        {
            // Keeps waiting while any mouse button is down, then unsubscribes itself so it runs to
            // completion only once.
            if (Control.MouseButtons != MouseButtons.None)
                return;
            Application.Idle -= ReleaseOrderTab;
            _holdOrderTab = false;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Removed here too in case the window closes before ReleaseOrderTab has run.
            Application.Idle -= ReleaseOrderTab;
            StopSharedWatch();
            // The presentation software handler is subscribed elsewhere and removed on close along
            // with the others.
            PresentationSoftware.Changed -= OnPresentationChanged;
            PresentationPcFile.Changed -= OnPresentationPcChanged;
            CloseLyricFetch();
            base.OnFormClosed(e);
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // The flag keeps OnResize and OnLayout from arranging during the base scaling, so the
            // shell is arranged once with the final sizes.
            _scalingShell = true;
            try
            {
                base.ScaleControl(factor, specified);
            }
            finally
            {
                _scalingShell = false;
            }
            ArrangeShell();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Skipped while scaling, before the first fit, or when OnLayout is already arranging.
            if (_scalingShell || !_fittedWindow || _arrangingShell)
                return;
            ArrangeShell();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (_scalingShell || !_fittedWindow || _arrangingShell)
                return;
            // The flag is cleared in finally, so an exception in ArrangeShell does not block later
            // layouts.
            _arrangingShell = true;
            try { ArrangeShell(); }
            finally { _arrangingShell = false; }
        }

        void FitWindow()
        {
            // Clearing the limits first keeps an earlier MinimumSize or MaximumSize from clamping
            // the new ClientSize.
            MinimumSize = Size.Empty;
            MaximumSize = Size.Empty;
            // At 125% the client is 1366 × 0.8 = 1092.8, rounded to 1093, by 720 × 0.8 = 576.
            if (ScreenCheckSession.IsActive)
            {
                // A screen check keeps the recorded 1366 × 720 window, scaled down at 125%.
                if (ScreenCheckSession.DpiPercent == 125)
                    ClientSize = new Size((int)Math.Round(1366 * 0.8), (int)Math.Round(720 * 0.8));
                else
                    ClientSize = new Size(1366, 720);
                return;
            }
            // The primary screen, or 1680 × 1000 when there is none, is used when the planner's
            // own monitor cannot be read.
            Rectangle work = Screen.PrimaryScreen?.WorkingArea ?? new Rectangle(0, 0, 1680, 1000);
            try { work = Screen.FromControl(this).WorkingArea; }
            catch (Exception error) { SimpleFileLogger.LogWarning("The worship planner could not read the monitor. " + error.Message); }
            // Fill the work area less a small inset, between 960 × 640 and 1680 × 1000.
            int width = Math.Min(1680, Math.Max(960, work.Width - 16));
            // Example: a 1024 × 600 work area gives a width of 1008 and a height of max(640, 584)
            // = 640.
            int height = Math.Min(1000, Math.Max(640, work.Height - 16));
            // On a small work area, never exceed it by more than an 8 px inset, down to 640 × 480.
            width = Math.Min(width, Math.Max(640, work.Width - 8));
            // Continuing the example, the height becomes min(640, max(480, 592)) = 592, so the
            // window fits the screen; a 1920 × 1040 work area stays at 1680 × 1000.
            height = Math.Min(height, Math.Max(480, work.Height - 8));
            ClientSize = new Size(width, height);
            // The smallest client size is the fitted one capped at 1200 × 700, converted to a
            // window size; for 1008 × 592 that minimum is 1008 × 592.
            MinimumSize = SizeFromClientSize(new Size(Math.Min(1200, width), Math.Min(700, height)));
        }

        void ShowSongsForScreenshot_Click(object sender, EventArgs e) => FormWorshipSongs.ShowForScreenshot(this);
        void ShowSongForScreenshot_Click(object sender, EventArgs e) => FormWorshipSong.ShowForScreenshot(this);
        void ShowCcliForScreenshot_Click(object sender, EventArgs e) => FormCcliReport.ShowForScreenshot(this);
        void ShowPlaylistForScreenshot_Click(object sender, EventArgs e) => FormWorshipBuild.ShowForScreenshot(this);

        void Help_Click()
        {
            FormGeneralHelp.Show(this, Strings.Get("Worship_PlannerTitle"), Strings.Get("Worship_PlannerHelp"), "Media Library", null, null);
        }

        // ----- sample ----------------------------------------------------------

        /// <summary>Fills the screen with a sample service for the screenshot: a Sunday order with
        /// headers, two songs, a reading and a speaker, sample folders and a Saturday build time, without
        /// the account or the library.</summary>
        void LoadSample()
        {
            // Raised while the controls are filled and lowered before BindGrid, so the fill is
            // bound and recorded only once at the end.
            _loading = true;
            _date.Value = new DateTime(2026, 10, 18);
            _service.Items.Add(Strings.Get("Worship_DefaultService"));
            _service.Text = Strings.Get("Worship_DefaultService");
            _types = WorshipTypeCatalog.Defaults();
            // This library song carries SongId 1, which the first sample song row uses; the second
            // song row has no library id.
            _librarySongs.Add(new WorshipSong { SongId = 1, Title = "Amazing Grace", Author = "John Newton", SongKey = "G", CcliNumber = "22025" });
            _songs.Items.Add("Amazing Grace — " + Strings.Get("Worship_NeverUsed"));
            _songs.SelectedIndex = 0;
            _people.Items.Add("Pastor");
            _people.SelectedIndex = 0;
            _items.Add(new WorshipPlanItem { SortOrder = 1, Kind = "header", Title = Strings.Get("Worship_SampleGather") });
            _items.Add(new WorshipPlanItem { SortOrder = 2, Kind = "song", Title = "Amazing Grace", SongKey = "G", SongId = 1, CcliNumber = "22025", StartTime = new TimeSpan(11, 0, 0) });
            _items.Add(new WorshipPlanItem { SortOrder = 3, Kind = "song", Title = "How Great Thou Art", SongKey = "A", StartTime = new TimeSpan(11, 4, 0) });
            _items.Add(new WorshipPlanItem { SortOrder = 4, Kind = "scripture", Title = "John 3:16-18", Scripture = "John 3:16-18", StartTime = new TimeSpan(11, 8, 0) });
            _items.Add(new WorshipPlanItem { SortOrder = 5, Kind = "header", Title = Strings.Get("Worship_SampleMessage") });
            _items.Add(new WorshipPlanItem { SortOrder = 6, Kind = "speaker", Title = "Pastor", StartTime = new TimeSpan(11, 20, 0) });
            // The toggles show the sample as done and streamed, with the Saturday option off.
            _done.Checked = true;
            _streaming.Checked = true;
            _saturday.Checked = false;
            _library.Text = Strings.Get("Worship_SampleFolder");
            _easyLibrary.Text = Strings.Get("Worship_SampleEasyFolder");
            // The build time and build day show the Saturday schedule used by the scheduled build.
            _buildTime.Text = ServiceOrderClock.Format(WorshipScheduleClock.SaturdayAt);
            SelectBuildDay(DayOfWeek.Saturday);
            ShowAutoBuildLabel();
            _share.Items.Add(new WorshipShareChoice { Kind = "team", Id = 1, Name = Strings.Get("Worship_ShareTeam") + "Worship" });
            _loading = false;
            BindGrid();
            ShowProButton();
            // Records the filled sample as the shown state, once everything is set and bound.
            RememberShown();
        }
    }
}
