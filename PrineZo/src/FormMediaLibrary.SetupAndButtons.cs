/*
 * Runs the media library window: the constructor fills the filters, wires drag-and-drop and change
 * notices, and builds the extra surfaces, then the Shown handler places the frame and loads the
 * grid. Its button handlers add pictures, videos, links and Chosen clips, save details and rights,
 * and delete items, each ending in Reload so the grid shows the result. Resize and DPI scaling are
 * guarded by the _sizing, _scalingBar, _awaitingBarLayout and _arranging flags, so layout runs
 * once after a change settles rather than during it. _loading suppresses filter reloads during
 * setup, and _savingMedia stops this window reacting to change notices that arrive while it is
 * saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using PrineZo.HelpForms;
using PrineZo.UI;
using PrineZo.Security;

namespace PrineZo
{
    public partial class FormMediaLibrary : Form
    {
        #region Designer-bound event handlers

        private string _shownFilter = string.Empty;
        /// <summary>
        /// Kind asked for by a worship pick; ApplyWorshipPick compares it without regard to case to
        /// choose the heading and the starting ComboKind filter, and an empty value gives the plain
        /// choose title and no filter.
        /// </summary>
        private string _worshipKind = string.Empty;

        private void ButtonPromptRules_Click(object sender, EventArgs e)
        {
            FormMediaAiPromptRules.Show(this);
        }

        private void ButtonBuildDeck_Click(object sender, EventArgs e)
        {
            FormSlideDeckBuilder.Show(this);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormGeneralHelp.Show(
                this,
                Strings.MediaLibrary_Form_Text,
                Strings.MediaLibrary_Help,
                "Media Library",
                null,
                null);
        }

        /// <summary>
        /// In a pick, FinishPick ends the pick with Cancel. Otherwise the form is hidden rather
        /// than closed, so the instance is not disposed and can be shown again.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            if (_picking) { FinishPick(DialogResult.Cancel); return; }
            DialogResult = DialogResult.Cancel;
            Hide();
        }

        private void TextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            // While _loading is set (constructor setup) the filter changes only record a value;
            // afterwards each keystroke reloads and keeps the current selection.
            if (_loading) { return; }
            Reload(_selectedId, force: false);
        }

        private void ComboKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same guard as the search box: setting SelectedIndex during setup must not start a
            // reload before the grid exists.
            if (_loading) { return; }
            Reload(_selectedId, force: false);
        }

        /// <summary>
        /// One shared database instance serves every call in this window.
        /// </summary>
        private readonly MediaLibraryDatabase _database = MediaLibraryDatabase.Instance;
        private readonly List<ThumbCard> _cards = new List<ThumbCard>();
        private readonly List<PendingFile> _batch = new List<PendingFile>();
        private readonly List<string> _batchProblems = new List<string>();
        /// <summary>
        /// Ids of ticked cards; when more than one is ticked, ButtonSave_Click writes only the
        /// license to each of them through RightsTargets.
        /// </summary>
        private readonly HashSet<int> _selectedIds = new HashSet<int>();
        private int _dropHighlight = -1;
        /// <summary>
        /// Content type of the rotated image, passed to UpdatePixels together with _turnedBytes.
        /// </summary>
        private string _turnedMime = "";
        private string _collectionTip = "";
        /// <summary>Stable key from MediaCollectionKeys when the screen opens.</summary>
        private string _preferredCollectionKey = "background-videos";
        private IReadOnlyList<MediaCollection> _catalogCollections = Array.Empty<MediaCollection>();
        private string _catalogError = "";
        private DateTime _catalogAtUtc = DateTime.MinValue;
        private readonly Dictionary<int, MediaItem> _fullItems = new Dictionary<int, MediaItem>();
        private readonly CancellationTokenSource _onlineCts = new CancellationTokenSource();
        private string _seasonKey = "all";
        private string _rightsUse = string.Empty;
        private int _committedLicenseIndex = -1;
        private readonly Dictionary<Control, Rectangle> _closedBounds =
            new Dictionary<Control, Rectangle>();

        #endregion

        /// <summary>
        /// Setup runs with _loading set, so the combo indexes set here do not fire reloads; it is
        /// cleared only after ShowEditor(null) has emptied the editor. choose is kept in _choose
        /// and controls the Choose button, the title and the Enter key.
        /// </summary>
        public FormMediaLibrary(bool choose)
        {
            _choose = choose;
            InitializeComponent();
            // DoubleBuffered is protected on child controls, so BufferChild sets it on the body
            // panel and the grid by reflection to cut flicker while they redraw.
            DoubleBuffered = true;
            BufferChild(PanelBody);
            BufferChild(FlowThumbs);
            // The outer frame takes at least 1200px; inner preview and cards may use more width.
            MinimumSize = SizeFromClientSize(new Size(1200, 824));

            ButtonChosen.SetChromeFace(ChosenClip.NavigationBlue);
            ButtonChosen.ForeColor = Color.White;

            LorleVelToolTips.Attach(this);

            _loading = true;

            PrineZo.UI.RockMnemonic.Apply(this);
            // The category list always carries every kind of media we know.
            ComboKind.Items.Add("All");
            // ComboKind has an extra "All" entry at index 0, so its indexes run one ahead of
            // ComboEditKind's for the same kind.
            foreach (string kind in MediaKinds.All) {
                ComboKind.Items.Add(kind);
                ComboEditKind.Items.Add(kind);
            }
            ComboKind.SelectedIndex = 0;
            // Guards an empty kinds list, where index 0 would throw.
            if (ComboEditKind.Items.Count > 0) { ComboEditKind.SelectedIndex = 0; }

            // Real Settings should not show Choose. Picking from ProPresenter,
            // AI slide design, or Song Library asks for it explicitly.
            ButtonChoose.Visible = choose;
            // In choose mode the title changes and Enter presses Choose.
            if (choose)
            {
                Text = Strings.MediaLibrary_ChooseTitle;
                LabelPageTitle.Text = Strings.MediaLibrary_ChooseTitle;
                AcceptButton = ButtonChoose;
            }
            BuildTagSurfaces(choose);
            BuildCollections();
            // Keeps the gap between the editor card's right edge and the body's edge, never under
            // 8: a body 1180 wide with CardEditor.Right at 1170 gives 10, at 1176 it gives 4 and
            // so 8. ScaleControl rescales this value.
            _previewRightMargin = Math.Max(8, PanelBody.ClientSize.Width - CardEditor.Right);
            BuildTurnButtons();
            BuildAiButton();
            ArrangeBar();
            InstallProPresenterMedia();
            // Each tag edit re-runs the gate for its panel, so the save buttons follow the tag
            // text as it is typed.
            TextBoxTags.TextChanged += (_, _) => ApplyTagGate();
            TextBoxLinkTags.TextChanged += (_, _) => ApplyLinkGate();

            // Dragging files onto the picture area brings them in -- one or many.
            DragEnter += MediaLibrary_DragEnter;
            DragDrop += MediaLibrary_DragDrop;
            FlowThumbs.DragEnter += MediaLibrary_DragEnter;
            FlowThumbs.DragDrop += MediaLibrary_DragDrop;
            // The empty-library label needs AllowDrop of its own so a drop onto it is handled as
            // well.
            LabelEmpty.AllowDrop = true;
            LabelEmpty.DragEnter += MediaLibrary_DragEnter;
            LabelEmpty.DragDrop += MediaLibrary_DragDrop;

            ShowEditor(null);
            _loading = false;

            Shown += FormMediaLibrary_Shown;
            // Reload the grid when another window changes the media.
            AppDataChanged.Changed += OnSharedMedia;
            // When _modalPickClosing is set the handler returns early and the OnSharedMedia
            // subscription stays in place.
            FormClosed += (_, _) =>
            {
                if (_modalPickClosing) { return; }
                AppDataChanged.Changed -= OnSharedMedia;
            };

            BuildBulkSelection();
            InstallSmartGrid();

            BuildFreeBackgroundDownload();

            ApplyMediaCapsuleColors();
        }

        /// <summary>First show: dock beside the launcher/worship window and reload the grid.</summary>
        private void FormMediaLibrary_Shown(object sender, EventArgs e)
        {
            // A non-empty keep-clear area docks the window beside it; otherwise the frame opens
            // relative to the owner, except during a screen sample or check session.
            if (_keepClear.Width > 0)
            {
                ApplyBeside();
            }
            else if (!_screenSample && !ScreenCheckSession.IsActive)
            {
                ApplyOpenFrame(Owner);
            }
            PlaceRightsLayout();
            ArrangeLibrary();
            LogLibraryFrame("open");
            // _sizeReady stays false under a screen sample or check session.
            if (!_screenSample && !ScreenCheckSession.IsActive) { _sizeReady = true; }
            // A screen sample stops after focusing search, so documents, the worship planner and
            // the grid load are skipped.
            if (_screenSample)
            {
                FocusWhenReady(TextBoxSearch);
                return;
            }

            AttachRestrictedDocuments();
            AttachWorshipPlanner();
            ApplyWorshipPick();
            // Outside a pick, a missing catalog (cleared by OnSharedMedia) is loaded fresh; a
            // cached one is shown again without a database read.
            if (!_picking)
            {
                _refilterWhenShown = false;
                if (_catalogItems == null) { Reload(_selectedId, false); }
                else { ShowMatches(_catalogItems, _catalogCollections, _catalogError, _selectedId); }
            }

            // Search is the fastest starting point; Tab and clicks move from
            // there. Do not focus the collection text box as a lost control.
            FocusWhenReady(TextBoxSearch);
            // Started after focus is placed, so search already has focus when the ProPresenter
            // media start.
            StartProPresenterMedia();
            ChosenClipLibrary.ScheduleRepair();
        }

        /// <summary>
        /// Focus is only asked for when the control can take it; a hidden or disabled control is
        /// left alone with no error.
        /// </summary>
        private static void FocusWhenReady(Control control)
        {
            if (control.Visible && control.Enabled) { control.Focus(); }
        }

        /// <summary>The item chosen with "Choose" -- null if none yet.</summary>
        public MediaItem ChosenItem => _chosen;

        /// <summary>
        /// Change notices are ignored while this window saves, for other areas, after disposal and
        /// in choose mode. A call off the UI thread is posted back to it first. The refresh
        /// callback is posted again, so the reload runs on the UI thread whichever thread calls it.
        /// Clearing _catalogItems means a hidden window reloads when next shown, through the Shown
        /// handler. BeginInvoke throws InvalidOperationException once the handle is gone, which is
        /// caught during teardown.
        /// </summary>
        private void OnSharedMedia(AppDataArea area)
        {
            if (_savingMedia || area != AppDataArea.Media || IsDisposed || _choose)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => OnSharedMedia(area)));
                return;
            }
            MediaCatalogWarm.RefreshIfChanged(() =>
            {
                if (IsDisposed || _choose || !IsHandleCreated) { return; }
                try
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (IsDisposed || _choose) { return; }
                        _catalogItems = null;
                        if (!Visible) { return; }
                        Reload(_selectedId, force: false);
                    }));
                }
                catch (InvalidOperationException)
                {
                    // Teardown is already closing the form.
                }
            });
        }

        /// <summary>
        /// Collapses bursts of refresh requests into one Reload. Later calls only update the id to
        /// keep, and force is sticky: Queue(5, false) then Queue(9, true) gives one Reload(9,
        /// true), and Queue(5, true) then Queue(9, false) also gives Reload(9, true). Without a
        /// handle nothing can be posted, so it runs at once. If posting fails the queued flag is
        /// cleared so a later call can try again.
        /// </summary>
        private void QueueCatalogRefresh(int keepId, bool force = true)
        {
            _catalogRefreshId = keepId;
            if (_catalogRefreshQueued)
            {
                if (force) { _catalogRefreshForce = true; }
                return;
            }

            _catalogRefreshForce = force;
            _catalogRefreshQueued = true;
            if (!IsHandleCreated)
            {
                RunCatalogRefresh();
                return;
            }
            try
            {
                BeginInvoke(new Action(RunCatalogRefresh));
            }
            catch (InvalidOperationException)
            {
                _catalogRefreshQueued = false;
            }
        }

        /// <summary>
        /// The queued flag is cleared before Reload, so a request made during the reload queues a
        /// fresh run instead of being lost; force is read and reset in the same way.
        /// </summary>
        private void RunCatalogRefresh()
        {
            if (IsDisposed)
            {
                _catalogRefreshQueued = false;
                return;
            }
            _catalogRefreshQueued = false;

            bool force = _catalogRefreshForce;
            _catalogRefreshForce = false;
            Reload(_catalogRefreshId, force);
        }

        /// <summary>
        /// A window that already holds cards, a catalog and collections, with no cards waiting,
        /// only drops any prepared snapshot and refreshes the inbox button. Otherwise a prepared
        /// browse result is shown once and then dropped, and only with neither does it read the
        /// library from the start.
        /// </summary>
        private void FormMediaLibrary_Load(object sender, EventArgs e)
        {
            if (_cards.Count > 0 && _catalogItems != null && _collections.Items.Count > 0
                && _pendingCards == null)
            {
                _prepared = null;
                RefreshInboxButton();
                return;
            }

            if (_prepared != null)
            {
                MediaLibraryBrowse prepared = _prepared;
                _prepared = null;
                ShowPrepared(prepared);
                return;
            }
            Reload(0, force: false);
            RefreshInboxButton();
        }
        #region Grid frame and scaling

        /// <summary>User/screen-check resize only; never during DPI ScaleControl.</summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Layout is skipped while DPI scaling runs or waits to settle, during a user drag
            // (OnResizeEnd arranges once at the end) and inside ArrangeLibrary itself.
            if (_scalingBar || _awaitingBarLayout || _sizing || _arranging) { return; }
            ArrangeLibrary();
            // A maximise or restore raises no ResizeEnd, so a WindowState that differs from
            // _frameState is logged and the size stored here.
            if (WindowState != _frameState) {
                LogLibraryFrame("resize end");
                RememberMediaLibrarySize();
            }
        }

        /// <summary>
        /// Layout is suspended on the form, body and grid and painting is frozen for the whole
        /// drag; OnResizeEnd undoes both.
        /// </summary>
        protected override void OnResizeBegin(EventArgs e)
        {
            _sizing = true;
            SuspendLayout();
            PanelBody?.SuspendLayout();
            FlowThumbs?.SuspendLayout();
            FreezePaint(true);
            base.OnResizeBegin(e);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            // redraw is read before _sizing is cleared, so arranging happens only when this window
            // saw the drag begin.
            bool redraw = _sizing;
            _sizing = false;
            try
            {
                ReleaseDragLayout();
                if (redraw)
                {
                    ArrangeLibrary();
                    LogLibraryFrame("resize end");
                }
            }
            finally
            {
                // Painting resumes in finally, so an exception while arranging cannot leave the
                // window frozen.
                FreezePaint(false);
            }

            base.OnResizeEnd(e);
            RememberMediaLibrarySize();
        }

        /// <summary>
        /// Restores normal layout calls dropped while the WM_SIZING modal loop
        /// ran. Leaves WM_SETREDRAW to the caller so Windows can repaint once.
        /// </summary>
        private void ReleaseDragLayout()
        {
            // Resumes the grid, then the body, then the form, all without immediate layout, and
            // then lays out once.
            FlowThumbs?.ResumeLayout(false);
            PanelBody?.ResumeLayout(false);
            ResumeLayout(false);
            if (!IsDisposed) { PerformLayout(); }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Hiding the window also stores its size, so a later open reuses it.
            if (!Visible) { RememberMediaLibrarySize(); }
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // _awaitingBarLayout stays set after base scaling finishes. With a handle, only
            // FinishScaleLayout clears it, so ArrangeBar and OnResize wait until the control sizes
            // have settled.
            _scalingBar = true;
            _awaitingBarLayout = true;
            try { base.ScaleControl(factor, specified); }
            finally { _scalingBar = false; }
            // The preview margin scales with the width factor and keeps its floor of 8: 12 at 1.5
            // gives 18, and 5 at 1.25 rounds to 6 and becomes 8.
            if (_previewRightMargin > 0 && factor.Width > 0f)
            {
                _previewRightMargin = Math.Max(
                    8,
                    (int)Math.Round(_previewRightMargin * factor.Width));
            }

            // Without a handle nothing can be queued, so the flag is cleared here; base scaling
            // has already finished and later layout calls arrange the bar.
            if (IsHandleCreated) { BeginInvoke(new Action(FinishScaleLayout)); }
            else { _awaitingBarLayout = false; }
        }

        /// <summary>
        /// Runs after the posted scale pass, so the controls already have their final sizes when
        /// the bar is arranged.
        /// </summary>
        private void FinishScaleLayout()
        {
            _awaitingBarLayout = false;
            ArrangeLibrary();
        }

        /// <summary>
        /// THE single re-anchor step. Form.Bounds only settles in WndProc
        /// (WM_ENTERSIZEMOVE / WM_SIZE), so an Edit→Cancel mid-drag or a maximise
        /// where the handler did not see it would otherwise leave the preview on
        /// its old width and overlapping the picture grid.
        /// </summary>
        private void ArrangeLibrary()
        {
            // The flag makes calls that come back in while arranging return at once (OnResize
            // checks it too). PerformLayout goes first so docked sizes settle before the bar, the
            // media bin and the clip preview are placed against them.
            if (_arranging || IsDisposed) { return; }
            _arranging = true;
            try
            {
                PerformLayout();
                ArrangeBar();
                ArrangeMediaBin();
                AlignClipPreview();
            }
            finally { _arranging = false; }
        }

        /// <summary>
        /// WM_SETREDRAW with 0 stops drawing and with 1 restarts it; _paintFrozen makes repeated
        /// calls with the same value do nothing. On release the whole control tree is invalidated
        /// and painted at once. Without a handle nothing is sent.
        /// </summary>
        private void FreezePaint(bool freeze)
        {
            if (!IsHandleCreated || freeze == _paintFrozen) { return; }
            _paintFrozen = freeze;
            SendMessage(Handle, WM_SETREDRAW, freeze ? IntPtr.Zero : (IntPtr)1, IntPtr.Zero);
            if (!freeze)
            {
                Invalidate(true);
                Update();
            }
        }

        private static void BufferChild(Control control)
        {
            if (control == null) { return; }
            typeof(Control).InvokeMember(
                "DoubleBuffered",
                System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.SetProperty,
                null, control, new object[] { true });
        }
        #endregion

        private void ApplyWorshipPick()
        {
            // Only a worship pick changes the bar. Controls are matched by Name, so only the
            // Choose and Close buttons stay visible on it.
            if (!_worshipPick || RockBottomBar == null) { return; }
            foreach (Control control in RockBottomBar.Controls)
            {
                switch (control.Name)
                {
                    case "ButtonChoose":
                    case "ButtonClose":
                        control.Visible = true;
                        break;
                    default:
                        control.Visible = false;
                        break;
                }
            }
            if (ButtonChoose != null)
            {
                ButtonChoose.Visible = true;
                ButtonChoose.ForeColor = Color.White;
                // A green face marks Choose as the action that ends the pick.
                ButtonChoose.SetChromeFace(Color.FromArgb(22, 163, 74));
            }

            if (ButtonClose != null)
            {
                ButtonClose.Text = Strings.Get("Worship_PickCancel");
                LorleVelToolTips.Set(ButtonClose, "Worship_PickCancel_ToolTip", true);
            }

            string heading = _worshipKind.ToLowerInvariant() switch
            {
                "pdf" => Strings.Get("Worship_ChoosePdf"),
                "audio" => Strings.Get("Worship_ChooseAudio"),
                "powerpoint" => Strings.Get("Worship_ChoosePowerPoint"),
                _ => Strings.MediaLibrary_ChooseTitle
            };
            Text = heading;
            if (LabelPageTitle != null) { LabelPageTitle.Text = heading; }
            PlaceLibraryChrome();

            // video maps to the "Video" filter and image to "Photo"; any other kind, or a
            // PowerPoint pick, leaves the filter alone. A label missing from ComboKind gives index
            // -1 and nothing changes; a match fires ComboKind_SelectedIndexChanged, which reloads
            // because _loading is already false.
            string filter = _worshipKind.Equals("video", StringComparison.OrdinalIgnoreCase)
                ? "Video"
                : _worshipKind.Equals("image", StringComparison.OrdinalIgnoreCase)
                    ? "Photo"
                    : string.Empty;
            if (PowerPointPick()) { filter = string.Empty; }
            if (filter.Length > 0 && ComboKind != null)
            {
                int index = ComboKind.Items.IndexOf(filter);
                if (index >= 0) { ComboKind.SelectedIndex = index; }
            }
        }

        /// <summary>The three action buttons follow the current client width.</summary>
        private void ArrangeBar()
        {
            // Does nothing until scaling has settled, while any button is missing, or on a bar
            // narrower than 400; the inbox button shares the Choose position.
            if (_awaitingBarLayout || ButtonClose == null || ButtonHelp == null
                || ButtonChoose == null || RockBottomBar == null) { return; }

            int width = RockBottomBar.ClientSize.Width;
            if (width < 400) { return; }
            MediaLibraryBarPlacement placement = MediaLibraryLayout.Place(
                width,
                ButtonChoose.Width,
                ButtonHelp.Width,
                ButtonClose.Width);
            ButtonChoose.Left = placement.Choose.X;
            ButtonHelp.Left = placement.Help.X;
            ButtonClose.Left = placement.Close.X;
            if (ButtonInbox != null) { ButtonInbox.Left = placement.Choose.X; }

        }

        /// <summary>Scrolls the picture grid only when its cards reach past the visible area.</summary>
        private void FitThumbScroll()
        {
            // Measures the lowest visible card, margin included. Overshooting by up to 4 pixels
            // (client 600, bottom 604) clears the scroll size. Past that, scrolling is turned on
            // and the grid is laid out and measured again, because card positions can change once
            // scrolling is on; a new bottom of 760 gives a scroll height of 768.
            if (FlowThumbs == null) { return; }
            int bottom = 0;
            foreach (Control child in FlowThumbs.Controls)
            {
                if (child.Visible) { bottom = Math.Max(bottom, child.Bottom + child.Margin.Bottom); }
            }
            if (bottom <= FlowThumbs.ClientSize.Height + 4)
            {
                FlowThumbs.AutoScrollMinSize = Size.Empty;
                return;
            }

            FlowThumbs.AutoScroll = true;
            FlowThumbs.PerformLayout();
            bottom = 0;
            foreach (Control child in FlowThumbs.Controls)
            {
                if (child.Visible) { bottom = Math.Max(bottom, child.Bottom + child.Margin.Bottom); }
            }
            FlowThumbs.AutoScrollMinSize = new Size(0, bottom + 8);
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            // ChooseLocalFile can refuse, which stops before any dialog opens; the picked pictures
            // all go to AddFiles in one batch.
            if (!ChooseLocalFile(Strings.MediaLibrary_ButtonAdd_Text)) { return; }
            using OpenFileDialog dialog = new OpenFileDialog
            {
                Title = Strings.Get("MediaLibrary_PickPicturesTitle"),
                Filter = MediaPickFilters.WithAllFiles(
                    "Pictures|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.tif;*.tiff;*.webp;*.heic;*.heif"),
                Multiselect = true,
                CheckFileExists = true
            };
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) { return; }
            AddFiles(dialog.FileNames);
        }

        // -- Chosen videos (clips of churchgoers, stored inside the live library) --

        private void ButtonChosen_Click(object sender, EventArgs e)
        {
            // Chosen takes over the LIBRARY's seat rather than opening a window
            // that sits on top of it. The two screens share no data -- only this
            // library's tags feed the clip -- so a second window stacked on top
            // only ever existed to be closed. ONE open route, used everywhere; a
            // change to launch behaviour is made here and nowhere else.
            FormChosenClips.Open(this, OnChosenClipFile, OnChosenClipClosed);
        }

        /// <summary>
        /// Storing runs on the thread pool, and ConfigureAwait(true) returns to the UI thread so
        /// controls can be touched. A failure is logged and becomes id -1, which Decide treats as
        /// not added. The window may have been disposed during the await, so that is checked first.
        /// Only the saved status key takes the clip title as a format argument.
        /// </summary>
        private async void OnChosenClipFile(ChosenClipFile file)
        {
            ChosenClipStored stored;
            try
            {
                stored = await System.Threading.Tasks.Task.Run(
                    () => ChosenClipLibrary.StoreAndRead(file)).ConfigureAwait(true);
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("The Chosen clip could not be stored.", error);
                stored = new ChosenClipStored(-1, null);
            }

            if (IsDisposed) { return; }

            int added = stored.Id;
            ChosenClipDecision status = ChosenClip.Decide(false, true, added > 0);
            string text = status.StatusKey == "Worship_ChosenClipLibrarySaved"
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get(status.StatusKey), file.Title)
                : Strings.Get(status.StatusKey);
            // Reload with force selects the newly stored item.
            if (added > 0) { Reload(added, true); }

            if (LabelIntro != null) { LabelIntro.Text = text; }
            if (status.StatusKey == "Worship_ChosenClipLibrarySaved")
            {
                // The CLIP now lives in this library, and StoreAndRead already
                // deleted the source file. Bring this library to the front to show
                // the new item, and close the window that is now spent.
                FormChosenClips.FinishSaved(text);
            }
            else
            {
                FormChosenClips.Note(text);
            }
        }

        private void OnChosenClipClosed()
        {
            // The closed notice is shown in the intro label.
            string text = Strings.Get("Worship_ChosenClipClosed");
            if (LabelIntro != null) { LabelIntro.Text = text; }
        }

        #region Online videos (YouTube links as library pictures)

        private void ButtonAddVideo_Click(object sender, EventArgs e)
        {
            // Same route as pictures: the gate first, then a multi-select video dialog, then
            // AddVideoFiles.
            if (!ChooseLocalFile(Strings.MediaLibrary_ButtonAddVideo_Text)) { return; }
            using OpenFileDialog dialog = new OpenFileDialog
            {
                Title = Strings.Get("MediaLibrary_PickVideosTitle"),
                Filter = MediaPickFilters.WithAllFiles(
                    "Videos|*.mp4;*.m4v;*.mov;*.wmv;*.avi;*.mkv;*.webm"),
                Multiselect = true,
                CheckFileExists = true
            };
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) { return; }
            AddVideoFiles(dialog.FileNames);
        }

        private void ButtonAddLink_Click(object sender, EventArgs e)
        {
            // Fields are cleared and the inbox and any pending batch are dropped, so the link
            // panel is the only open entry surface.
            TextBoxVideoLink.Text = "";
            TextBoxLinkTags.Text = "";
            ApplyLinkGate();
            PanelInbox.Visible = false;
            ButtonCancelBatch_Click(this, EventArgs.Empty);
            PanelVideoLink.Visible = true;
            PanelVideoLink.BringToFront();
            FocusWhenReady(TextBoxVideoLink);
        }

        /// <summary>
        /// Tags are checked before the URL, then the prepared reference is stored as a "Video" item
        /// with "Url" storage under the current user name, or an empty one when no user is signed
        /// in. A result of zero or below means nothing was stored and the panel stays open.
        /// </summary>
        private void ButtonSaveLink_Click(object sender, EventArgs e)
        {
            if (!MediaTagText.HasAny(TextBoxLinkTags.Text))
            {
                OwnedDialog.ShowMessage(
                    this,
                    "Add at least one tag.",
                    "Media Library",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                FocusWhenReady(TextBoxLinkTags);
                return;
            }

            if (!MediaVideoPrep.TryPrepareUrl(TextBoxVideoLink.Text, out PreparedMediaReference reference,
                out string error))
            {
                OwnedDialog.ShowMessage(
                    this,
                    error,
                    "Media Library",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                FocusWhenReady(TextBoxVideoLink);
                return;
            }

            int added = _database.AddReference(
                reference,
                "Video",
                UserContext.Current?.Username ?? "",
                "",
                MediaTagText.Parse(TextBoxLinkTags.Text),
                "Url",
                reference.StorageLocation);

            if (added <= 0)
            {
                OwnedDialog.ShowMessage(
                    this,
                    "That link was not stored.",
                    "Media Library",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            PanelVideoLink.Visible = false;
            Reload(added, force: true);
        }

        private void ButtonCancelLink_Click(object sender, EventArgs e)
        {
            PanelVideoLink.Visible = false;
        }

        /// <summary>
        /// Prinezo does not bundle a player, so a video opens in the computer's own
        /// app -- the same simple route as opening a web page.
        /// </summary>
        private void ButtonPlay_Click(object sender, EventArgs e)
        {
            // An online preview is played first if there is one. Otherwise the selection is turned
            // into this computer's copy; it must be stored externally with a location, and "File"
            // storage must still exist on disk. Shell execute hands the location to the default
            // app, whether it is a web link or a file.
            if (PlayOnlinePreview()) { return; }
            if (_selectedId <= 0) { return; }
            MediaItem item = OnlineBackgroundFiles.ForThisComputer(
                FullItem(_selectedId),
                AssetFor(CatalogItem(_selectedId) ?? ChoiceRow(_selectedId)),
                null);
            if (item == null
                || !MediaStorage.IsExternal(item.StorageKind) || string.IsNullOrWhiteSpace(item.StorageLocation))
            {
                OwnedDialog.ShowMessage(
                    this,
                    "That video could not be opened.",
                    "Media Library",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }
            if (item.StorageKind == "File" && !File.Exists(item.StorageLocation))
            {
                OwnedDialog.ShowMessage(
                    this,
                    "That video file is not there.",
                    "Media Library",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            try
            {
                Process.Start(new ProcessStartInfo(item.StorageLocation)
                {
                    UseShellExecute = true
                });
            }
            catch (Exception error)
            {
                OwnedDialog.ShowMessage(
                    this,
                    "That video could not be opened. " + error.Message,
                    "Media Library",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        #endregion

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            // Title, tags and expiry are each checked before anything is written, and focus goes
            // to the field that failed.
            if (_selectedId <= 0) { return; }
            string title = TextBoxTitle.Text.Trim();
            if (title.Length == 0)
            {
                OwnedDialog.ShowMessage(this, "Enter a title.", "Media Library",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                FocusWhenReady(TextBoxTitle);
                return;
            }
            // A picture is something churches search by tag, so one with no tags
            // is the same mistake as one with no title -- and, unlike the title, it
            // cannot be caught by looking at the library afterwards.
            if (!MediaTagText.HasAny(TextBoxTags.Text))
            {
                OwnedDialog.ShowMessage(this, "Add at least one tag.", "Media Library",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                FocusWhenReady(TextBoxTags);
                return;
            }
            if (!ExpiryIsValid(out string expiryError))
            {
                OwnedDialog.ShowMessage(this, expiryError, Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (_expiresMonth != null) { FocusWhenReady(_expiresMonth); }
                return;
            }

            // Pixels first, so the details commit against the image that now exists.
            if (_turnedBytes != null && _turnedBytes.Length > 0)
            {
                if (!_database.UpdatePixels(_selectedId, _turnedBytes,
                        _turnedWidth, _turnedHeight, _turnedThumb ?? Array.Empty<byte>(),
                        _turnedMime))
                {
                    OwnedDialog.ShowMessage(this, "Those changes were not saved.", "Media Library",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            // Details are written after the pixels; a failure here stops before any rights are
            // written.
            bool ok = _database.UpdateDetails(_selectedId, title, ComboEditKind.Text,
                TextBoxNotes.Text, MediaTagText.Parse(TextBoxTags.Text));
            if (!ok)
            {
                OwnedDialog.ShowMessage(this, "Those changes were not saved.", "Media Library",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            MediaRights savedRights = ReadRightsFromForm();
            // More than one tick writes to every ticked card plus the selection; then each gets
            // only the license, placed onto its own existing rights, while a single item gets the
            // full rights from the form.
            int[] targets = _selectedIds.Count > 1 ? RightsTargets() : new[] { _selectedId };
            // While this flag is set, a change notice that reaches OnSharedMedia is ignored;
            // finally clears it on every exit, early returns included.
            _savingMedia = true;
            try
            {
                // A screen sample skips every write and the change notice but still reloads and
                // shows the warning.
                if (!_screenSample)
                {
                    foreach (int target in targets)
                    {
                        MediaRights entry = targets.Length > 1
                            ? LicenseOnly(target, savedRights.License)
                            : savedRights;
                        MediaRightsWrite written = _database.WriteRights(target, entry, false);
                        // The first failing write is logged and ends the save; targets written
                        // before it keep their new rights.
                        if (!written.Saved)
                        {
                            SimpleFileLogger.LogError(
                                "Media rights were not saved for item " + target.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + ". " + written.Error,
                                null);
                            OwnedDialog.ShowMessage(this,
                                string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                    Strings.Get("Media_RightsFailed"), written.Error),
                                Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                    }
                }

                Reload(_selectedId, true);
                ShowRightsWarning(savedRights);
                ApplyTagGate();
                if (!_screenSample)
                {
                    AppDataChanged.Raise(AppDataArea.Media);
                    OwnedDialog.ShowMessage(this,
                        string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            Strings.Get("Media_RightsSaved"), savedRights.License, title),
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            finally
            {
                _savingMedia = false;
            }
        }

        /// <summary>
        /// Ticked cards get the shown permissions when many are ticked; a single
        /// ticked picture behaves like the earlier one-at-a-time save.
        /// </summary>
        private int[] RightsTargets()
        {
            // Positive ticked ids, with the current selection added if it is not ticked: ticks 3
            // and 7 with selection 9 give 3, 7 and 9.
            List<int> ids = new List<int>();
            foreach (int id in _selectedIds)
            {
                if (id > 0 && !ids.Contains(id)) { ids.Add(id); }
            }
            if (_selectedId > 0 && !ids.Contains(_selectedId)) { ids.Add(_selectedId); }
            return ids.ToArray();
        }

        private MediaRights LicenseOnly(int id, string license)
        {
            // The catalog row is tried first, then the full item; with neither, empty rights are
            // used. A blank license becomes "Unknown".
            MediaItem item = CatalogItem(id) ?? FullItem(id);
            MediaRights keep = item?.Rights ?? new MediaRights();
            keep.License = string.IsNullOrWhiteSpace(license) ? "Unknown" : license;
            return keep;
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            // Nothing happens without a selection or a Yes answer. After a delete the selection is
            // cleared before reloading, so no removed id is asked to be kept.
            if (_selectedId <= 0) { return; }
            string name = TextBoxTitle.Text.Trim();
            DialogResult choice = OwnedDialog.ShowMessage(this,
                DeleteConfirmText.Ask(name, Strings.Get("Delete_NotePicture")),
                "Delete picture", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (choice != DialogResult.Yes) { return; }
            if (!_database.Delete(_selectedId))
            {
                OwnedDialog.ShowMessage(this, "That picture was not deleted.", "Media Library",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _selectedId = 0;
            Reload(0, true);
        }
    }
}
