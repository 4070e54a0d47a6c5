/*
 * Runs the media library as a blocking picker for another form, then restores the browsing view it
 * had before, and builds the season filter row, the ProPresenter media panel and the restricted
 * documents button. RunPick saves the view with CaptureBrowse and sets the form up for picking
 * with EnterPick. It then shows the form with ShowDialog when the owner is itself modal, or shows
 * it modeless and pumps messages until _pickDone is set. FinishPick and OnFormClosing end a pick
 * by recording _pickResult and either closing the dialog or signalling _pickDone. RunPick's
 * finally block then re-enables the owner and calls LeavePick to put the saved view back. The
 * season row gets its choices from MediaSeasonDatabase through LoadSeasons and the Refreshed
 * event, and ApplySeasonFilter refilters the cached catalogue without a new request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormMediaLibrary : Form
    {
#nullable enable
        /// <summary>
        /// Show this library as a modal picker in front of the requesting form.
        /// The other tabs stay where they are and resume when this one returns.
        /// </summary>
        private MediaItem RunPick(Form owner, MediaLibraryPick? pick)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }
            // A call from another thread is marshalled to the UI thread; Invoke blocks until that
            // nested RunPick returns, so the caller still gets the chosen item.
            if (IsHandleCreated && InvokeRequired)
            {
                return (MediaItem)Invoke(() => RunPick(owner, pick));
            }
            Form originalOwner = owner;
            // If resolving the owner comes back with this form itself, the requested form is used
            // instead, so the library is never made its own owner.
            owner = ModalDialogOwner.Resolve(owner, this);
            if (ReferenceEquals(owner, this))
            {
                owner = originalOwner;
            }

            // A second request while a pick is running returns null at once and only brings the
            // running picker forward; a disposed library also returns null.
            if (_picking || IsDisposed)
            {
                if (!IsDisposed)
                {
                    OwnedDialog.ShowOwnedInFront(owner, this);
                }
                return null;
            }

            if (pick == null)
            {
                pick = new MediaLibraryPick();
            }

            // The snapshot is taken before EnterPick changes the title, search, kind, season and
            // buttons, so LeavePick can restore exactly what the user was browsing.
            BrowseSnapshot snap = CaptureBrowse();
            bool librarySizedForPick = Visible && IsHandleCreated;
            if (!librarySizedForPick)
            {
                // A library that is not already on screen drops any old owner before the pick
                // shows it again.
                DetachOwner();
            }
            _picking = true;
            _pickResult = DialogResult.None;
            _chosen = null;
            _acceptDownloadedPick = false;
            // A fresh event for each pick: FinishPick sets it, the modeless wait loop watches it,
            // and the finally block clears the field before disposing it.
            _pickDone = new ManualResetEventSlim(false);
            EventHandler onReady = null;
            // The caller's Ready callback runs when the form is shown; the handler is removed in
            // the finally block so it cannot fire on a later, unrelated show.
            if (pick.Ready != null)
            {
                Action ready = pick.Ready;
                onReady = (s, args) => ready();
                Shown += onReady;
            }

            MediaItem chosen = null;
            // The owner's Enabled and TopMost are saved first because the pick changes both and
            // the finally block puts them back only if they were set.
            bool ownerWasEnabled = owner != null && !owner.IsDisposed && owner.Enabled;
            bool ownerWasTopMost = owner != null && !owner.IsDisposed && owner.TopMost;
            Stopwatch pickTimer = Stopwatch.StartNew();
            try
            {
                EnterPick(pick);
                // A topmost owner would stay above the picker, so TopMost is cleared for the
                // length of the pick.
                if (ownerWasTopMost)
                {
                    owner.TopMost = false;
                }

                // True only when the owner is a live, enabled modal dialog other than this form;
                // then the picker must be shown with ShowDialog, otherwise it is shown modeless
                // and the owner is disabled by hand.
                bool existingModal = owner != null && !owner.IsDisposed
                    && !ReferenceEquals(owner, this) && owner.Modal && owner.Enabled;
                SimpleFileLogger.LogInfo(
                    "Media picker open owner " + owner.Name
                    + " enabled " + (!owner.IsDisposed && owner.Enabled)
                    + " modal " + existingModal
                    + " libraryVisible " + Visible);
                WorshipPreviewWindow.Prepare(this, "Media picker");
                WorshipPreviewWindow.KeepVisible(this, owner, "Media picker");
                SimpleFileLogger.LogInfo(
                    "Media picker showing ms " + pickTimer.ElapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (existingModal)
                {
                    if (Visible)
                    {
                        // ShowDialog cannot be called on a form that is already visible, so the
                        // library is hidden and detached first.
                        Hide();
                    }
                    DetachOwner();
                    // Under Mono a hidden window that leaves its owner is moved into Mono's hidden
                    // parent window, and ShowDialog disables every form already open, this one
                    // too; a fresh handle shows the picker on the desktop and enabled.
                    if (IsHandleCreated && Type.GetType("Mono.Runtime") != null)
                    {
                        RecreateHandle();
                    }
                    // The form starts enabled with no dialog result and no close in progress, so a
                    // result left from an earlier pick cannot end this one.
                    Enabled = true;
                    DialogResult = DialogResult.None;
                    _modalPickClosing = false;
                    SimpleFileLogger.LogInfo(
                        "Media picker modal ShowDialog owner " + owner.Name);
                    DialogResult result = OwnedDialog.ShowDialogInFront(owner, this);
                    // If nothing recorded a result during the dialog, the dialog's own return
                    // decides: OK stays OK and anything else counts as Cancel.
                    if (_pickResult == DialogResult.None)
                    {
                        _pickResult = result == DialogResult.OK ? DialogResult.OK : DialogResult.Cancel;
                    }
                }
                else
                {
                    // Modeless path: the picker is shown in front of the owner, and the owner is
                    // disabled afterwards so the picker still behaves as a modal window.
                    OwnedDialog.ShowOwnedInFront(owner, this);
                    if (!IsDisposed)
                    {
                        Enabled = true;
                        Activate();
                        BringToFront();
                    }
                    if (ownerWasEnabled && !existingModal)
                    {
                        owner.Enabled = false;
                    }
                    // Enabled is set once more after the owner is disabled, so the picker ends up
                    // enabled.
                    if (!IsDisposed)
                    {
                        Enabled = true;
                    }
                    SimpleFileLogger.LogInfo(
                        "Media picker waiting enabled " + Enabled.ToString()
                        + " visible " + Visible.ToString()
                        + " ms " + pickTimer.ElapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    // Manual message pump: DoEvents lets the picker take clicks while this call
                    // blocks, and the 15 ms sleep keeps the loop from spinning. It ends when
                    // _pickDone is set or cleared, or when the form is disposed.
                    while (_pickDone != null && !_pickDone.IsSet && !IsDisposed)
                    {
                        Application.DoEvents();
                        Thread.Sleep(15);
                    }
                }
                // Only an OK result returns the chosen item; Cancel, a closed window or a disposed
                // form all give null.
                chosen = _pickResult == DialogResult.OK ? _chosen : null;
                SimpleFileLogger.LogInfo(
                    "Media picker close ms " + pickTimer.ElapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    + " result " + _pickResult);
            }
            finally
            {
                if (onReady != null)
                {
                    Shown -= onReady;
                }
                // Runs on every exit path, exceptions included; the owner is re-enabled and
                // activated only if it was enabled before the pick.
                if (ownerWasEnabled && !owner.IsDisposed)
                {
                    owner.Enabled = true;
                    owner.Activate();
                }
                if (ownerWasTopMost && !owner.IsDisposed)
                {
                    owner.TopMost = true;
                }
                // The field is cleared before the event is disposed, so a late FinishPick sees
                // null and returns without touching a disposed event.
                ManualResetEventSlim done = _pickDone;
                _pickDone = null;
                WorshipPreviewWindow.Release(this);
                // The picker is hidden and detached, the saved view is restored, and the library
                // reappears beside its previous owner only if it was visible before and the
                // current owner is not a modal dialog.
                if (!IsDisposed)
                {
                    if (Visible)
                    {
                        Hide();
                    }
                    DetachOwner();
                    LeavePick(snap);
                    bool ownerIsModal = owner != null && !owner.IsDisposed && owner.Modal;
                    if (snap.WasVisible && snap.Owner != null && !snap.Owner.IsDisposed && !ownerIsModal)
                    {
                        OwnedDialog.ShowOwnedInFront(snap.Owner, this);
                    }
                }
                // The pick flags are cleared last, so a new RunPick cannot start while the restore
                // above is still running.
                _modalPickClosing = false;
                _picking = false;
                done?.Dispose();
            }

            return chosen;
        }
#nullable restore

        /// <summary>
        /// Ends a pick with the given result. Calls outside a pick, or repeated calls after the
        /// event is set (say, Choose clicked twice), return without doing anything.
        /// </summary>
        private void FinishPick(DialogResult result)
        {
            if (!_picking || _pickDone == null || _pickDone.IsSet)
            {
                return;
            }
            _pickResult = result;
            _acceptDownloadedPick = false;
            WorshipPreviewWindow.Release(this);
            // For a modal pick, setting DialogResult closes ShowDialog. None would not close it,
            // so None is turned into Cancel. Background online work is stopped before the close.
            if (Modal)
            {
                _modalPickClosing = true;
                StopOnlineBackgroundWork();
                DialogResult = result == DialogResult.None ? DialogResult.Cancel : result;
            }
            else if (Visible)
            {
                // For a modeless pick, hiding the form and setting the event below releases the
                // wait loop in RunPick.
                Hide();
            }
            _pickDone.Set();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Sizing, drag layout and paint freezing are released on every close attempt, even one
            // that is cancelled below.
            _sizing = false;
            ReleaseDragLayout();
            FreezePaint(false);
            // A close by the user, such as the title bar button, is handled here unless a screen
            // sample is running; all other close reasons take the normal path.
            if (e.CloseReason == CloseReason.UserClosing && !_screenSample)
            {
                // A modal pick may close: the close becomes ShowDialog's return value, and Cancel
                // is recorded if no result was set yet.
                if (_picking && Modal)
                {
                    if (_pickResult == DialogResult.None)
                    {
                        _pickResult = DialogResult.Cancel;
                    }
                    _modalPickClosing = true;
                    StopOnlineBackgroundWork();
                    return;
                }

                // Otherwise the close is cancelled so the form lives on and can be reused. A
                // running pick is ended as Cancel after this handler returns (BeginInvoke), or
                // straight away when there is no handle to post to.
                e.Cancel = true;
                if (_picking)
                {
                    if (IsHandleCreated)
                    {
                        BeginInvoke((MethodInvoker)(() => FinishPick(DialogResult.Cancel)));
                    }
                    else
                    {
                        FinishPick(DialogResult.Cancel);
                    }
                }
                else
                {
                    // Outside a pick, closing just hides the library.
                    Hide();
                }
            }
            else
            {
                base.OnFormClosing(e);
            }
        }
#nullable enable
        /// <summary>
        /// Sets the form up for one pick: flags and options from the request, the kind to show, the
        /// picker buttons and title, and the season filter. It then decides whether the list must
        /// be reloaded, shown from prepared rows, or left as it is.
        /// </summary>
        private void EnterPick(MediaLibraryPick pick)
        {
            _choose = true;
            _worshipPick = pick.Worship;
            _worshipKind = pick.WorshipKind ?? string.Empty;
            _keepClear = pick.KeepClear;
            _prepared = pick.Prepared;
            // The view before the pick (whether it was showing, its search, kind and collection)
            // is kept to tell later whether the list already matches the pick.
            bool landFirst = Visible && IsHandleCreated;
            string previousSearch = TextBoxSearch?.Text ?? string.Empty;
            string previousKind = ComboKind?.Text ?? string.Empty;
            int previousCollection = _collectionId;
            if (pick.FullLibrary)
            {
                _worshipKind = string.Empty;
            }
            // A full-library pick lists all kinds. Otherwise the worship kind maps through
            // KindForPick, for example "video" to "Video", and anything unknown to "All".
            string wantedKind = pick.FullLibrary ? "All" : KindForPick(_worshipKind);
            _preferredCollectionKey = null;
            _collectionId = 0;
            // _loading is raised while the search box and kind change, so ApplySeasonFilter, which
            // returns early when it is set, does not refilter halfway; the finally block lowers it
            // even if SelectKind throws.
            _loading = true;
            try
            {
                if (TextBoxSearch != null)
                {
                    TextBoxSearch.Text = string.Empty;
                }
                SelectKind(wantedKind);
            }
            finally
            {
                _loading = false;
            }
            if (ButtonChoose != null)
            {
                ButtonChoose.Visible = true;
                ButtonChoose.IsPrimary = true;
                ButtonChoose.IsLight = false;
                ButtonChoose.ForeColor = Color.White;
                ButtonChoose.SetChromeFace(null);
            }
            // Pressing Enter in the picker now presses Choose; LeavePick puts back the saved
            // accept button.
            AcceptButton = ButtonChoose;
            if (PanelInbox != null)
            {
                PanelInbox.Visible = false;
            }
            RefreshInboxButton();
            ApplyBulkSelection();
            HideRestrictedDuringPick();
            // A worship pick gets its own layout from ApplyWorshipPick; other non-full picks only
            // change the window and page titles.
            if (!pick.FullLibrary && _worshipPick)
            {
                ApplyWorshipPick();
            }
            else if (!pick.FullLibrary)
            {
                Text = Strings.MediaLibrary_ChooseTitle;
                if (LabelPageTitle != null)
                {
                    LabelPageTitle.Text = Strings.MediaLibrary_ChooseTitle;
                }
            }
            if (pick.Slide != null)
            {
                SetSlidePreview(pick.Slide);
            }
            PlaceBeside(_keepClear);
            // Lets the season comparison below see whether the season key changed.
            string seasonKeyBeforePick = _seasonKey;
            // Remember the season key before applying the plan date, so a season change forces a
            // refilter even on a fresh board. Only a worship pick follows the season of its plan
            // date (or today's); any other pick, such as a pickup photo, lists every season, since
            // a picture added without a season tag shows under no season.
            if (_worshipPick) UseSeasonDate(pick.PlanDate);
            else if (_seasonFilter != null)
            {
                // "all" is the key for listing every season.
                _seasonKey = "all";
                FillSeasonFilter(MediaSeasonDatabase.Instance.Current, false);
                ApplySeasonFilter();
            }
            // The comparison ignores case, so "Advent" and "advent" do not count as a change.
            bool seasonChanged = !string.Equals(
                seasonKeyBeforePick, _seasonKey, StringComparison.OrdinalIgnoreCase);
            // With no handle yet there is nothing on screen to refill, so the list work is
            // skipped.
            if (!IsHandleCreated)
            {
                return;
            }
            // The library is already showing the unfiltered list of the wanted
            // kind, so there is nothing to reload.
            bool freshBoardPick = landFirst
                && !seasonChanged
                && string.IsNullOrWhiteSpace(previousSearch)
                && previousCollection == 0
                && string.Equals(previousKind, wantedKind, StringComparison.OrdinalIgnoreCase);
            if (freshBoardPick)
            {
                _prepared = null;
                return;
            }
            // The caller's prepared rows are used only when no cards are loaded yet or no
            // catalogue is cached; otherwise the cached catalogue is shown again with no selection
            // (id 0).
            if (_prepared != null)
            {
                if (_cards.Count > 0 && _catalogItems != null)
                {
                    _prepared = null;
                    ShowMatches(
                        _catalogItems,
                        _catalogCollections,
                        _catalogError,
                        0);
                }
                else
                {
                    // Show the rows the caller already prepared.
                    MediaLibraryBrowse brought = _prepared;
                    _prepared = null;
                    ShowPrepared(brought);
                }
                return;
            }
            // No prepared rows and no fresh board, so the list is fetched again with no selection.
            Reload(0, false);
        }

        /// <summary>
        /// Undoes EnterPick from the snapshot: pick flags, titles, buttons, bottom bar, editor,
        /// search, kind, collection, season, window placement, and finally the cached list with the
        /// saved selection.
        /// </summary>
        private void LeavePick(BrowseSnapshot snap)
        {
            _acceptDownloadedPick = false;
            _choose = false;
            _worshipPick = false;
            _worshipKind = string.Empty;
            _keepClear = Rectangle.Empty;
            _chosen = null;
            DialogResult = DialogResult.None;
            AcceptButton = snap.Accept;
            Text = snap.Title;
            if (LabelPageTitle != null)
            {
                LabelPageTitle.Text = snap.PageTitle;
            }
            if (ButtonClose != null)
            {
                ButtonClose.Text = snap.CloseText;
                PrineZo.UI.LorleVelToolTips.Set(
                    ButtonClose, "MediaLibrary_ButtonClose_ToolTip", true);
            }
            if (ButtonChoose != null)
            {
                ButtonChoose.Visible = false;
                ButtonChoose.IsPrimary = true;
                ButtonChoose.ForeColor = Color.White;
                ButtonChoose.SetChromeFace(null);
            }
            if (RockBottomBar != null)
            {
                // Only controls named in the snapshot are restored; a control added to the bar
                // after the capture keeps its current visibility.
                foreach (Control control in RockBottomBar.Controls)
                {
                    if (snap.Bar.TryGetValue(control.Name, out bool visible))
                    {
                        control.Visible = visible;
                    }
                }
            }
            RestoreEditor(snap);
            if (snap.Restricted != null && !snap.Restricted.IsDisposed)
            {
                snap.Restricted.Visible = snap.RestrictedVisible;
            }
            StopClipPreview();
            // _loading is raised so the restored search text and kind do not refilter one step at
            // a time; the list is shown once at the end.
            _loading = true;
            try
            {
                if (TextBoxSearch != null)
                {
                    TextBoxSearch.Text = snap.Search;
                }
                // The saved index is range-checked, so -1 (no selection) or an index beyond the
                // current items leaves the combo as it is.
                if (ComboKind != null && snap.KindIndex >= 0 && snap.KindIndex < ComboKind.Items.Count)
                {
                    ComboKind.SelectedIndex = snap.KindIndex;
                }
            }
            finally
            {
                _loading = false;
            }
            _collectionId = snap.CollectionId;
            _seasonDate = snap.SeasonDate;
            // An empty saved key is read as "all", so the filter never ends up with no season at
            // all.
            _seasonKey = string.IsNullOrEmpty(snap.SeasonKey) ? "all" : snap.SeasonKey;
            if (_seasonFilter != null)
            {
                FillSeasonFilter(MediaSeasonDatabase.Instance.Current, false);
            }
            StartPosition = snap.StartPosition;
            WindowState = snap.WindowState;
            // Bounds are restored only for a Normal window; for maximized or minimized windows
            // only WindowState is put back.
            if (snap.WindowState == FormWindowState.Normal)
            {
                Bounds = snap.Bounds;
            }
            RefreshInboxButton();
            ApplyBulkSelection();
            _refilterWhenShown = false;
            // The cached catalogue is shown again with the saved selected id, without a new
            // request; with no handle or no catalogue this is skipped.
            if (_catalogItems != null && IsHandleCreated)
            {
                ShowMatches(
                    _catalogItems,
                    _catalogCollections,
                    _catalogError,
                    snap.SelectedId);
            }
        }

        /// <summary>
        /// Maps a worship kind to a combo entry, ignoring case: "IMAGE" gives "Photo", "video"
        /// gives "Video", and anything else, the empty string included, gives "All".
        /// </summary>
        private static string KindForPick(string worshipKind)
        {
            if (worshipKind.Equals("video", StringComparison.OrdinalIgnoreCase))
            {
                return "Video";
            }
            if (worshipKind.Equals("image", StringComparison.OrdinalIgnoreCase))
            {
                return "Photo";
            }
            return "All";
        }

        private void SelectKind(string kind)
        {
            if (ComboKind == null)
            {
                return;
            }
            // A kind that is not among the combo items leaves the current selection unchanged.
            int i = ComboKind.Items.IndexOf(kind);
            if (i >= 0)
            {
                ComboKind.SelectedIndex = i;
            }
        }

        private void HideRestrictedDuringPick()
        {
            // The button is found by name; if it was never added, nothing is hidden.
            Control locked = RockHeaderBar?.Controls["ButtonRestrictedDocuments"];
            if (locked != null)
            {
                locked.Visible = false;
            }
        }

        /// <summary>
        /// Hides the form and clears its owner. Failing to clear the owner is only logged, so a
        /// pick can go on.
        /// </summary>
        private void DetachOwner()
        {
            if (IsDisposed)
            {
                return;
            }
            if (Visible)
            {
                Hide();
            }
            try
            {
                if (Owner != null)
                {
                    Owner = null;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Media Library could not leave its owner.", ex);
            }
        }
#nullable restore

        // A hidden form reads every child's Visible as false, so the snapshot keeps each control's
        // own shown state: Windows Forms holds it in GetState(STATE_VISIBLE = 2), Mono in
        // VisibleInternal (read as the table-layout patch reads it).
        private static readonly System.Reflection.MethodInfo OwnState = typeof(Control).GetMethod(
            "GetState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(int) }, null);

        /// <summary>
        /// Falls back to the plain Visible property when neither reflection member was found.
        /// </summary>
        private static bool ShownSelf(Control control) => MonoTableLayoutVisibleOnly.OwnVisible != null
            ? (bool)MonoTableLayoutVisibleOnly.OwnVisible.GetValue(control)
            : OwnState != null ? (bool)OwnState.Invoke(control, new object[] { 2 }) : control.Visible;

        /// <summary>
        /// Records everything a pick may change: titles, search, kind, collection, selection,
        /// season, window placement, owner, the own visibility of each bottom bar and editor
        /// control, and the restricted documents button.
        /// </summary>
        private BrowseSnapshot CaptureBrowse()
        {
            // Keyed by control name with ordinal comparison; two controls with the same name share
            // one entry, and the last one read wins.
            Dictionary<string, bool> bar = new Dictionary<string, bool>(StringComparer.Ordinal);
            if (RockBottomBar != null)
            {
                foreach (Control control in RockBottomBar.Controls)
                {
                    bar[control.Name] = ShownSelf(control);
                }
            }
            List<EditorControlState> editor = new List<EditorControlState>();
            if (CardEditor != null)
            {
                foreach (Control control in CardEditor.Controls)
                {
                    // Editor controls keep their bounds as well as their visibility, because the
                    // slide preview shown during a pick can move and hide them.
                    editor.Add(new EditorControlState(control, control.Bounds, ShownSelf(control)));
                }
            }
            Control restricted = RockHeaderBar?.Controls["ButtonRestrictedDocuments"];
            return new BrowseSnapshot
            {
                Title = Text,
                PageTitle = LabelPageTitle?.Text ?? string.Empty,
                CloseText = ButtonClose?.Text ?? string.Empty,
                Search = TextBoxSearch?.Text ?? string.Empty,
                KindIndex = ComboKind?.SelectedIndex ?? 0,
                CollectionId = _collectionId,
                SelectedId = _selectedId,
                SeasonKey = _seasonKey,
                SeasonDate = _seasonDate,
                Bounds = Bounds,
                StartPosition = StartPosition,
                WindowState = WindowState,
                Accept = AcceptButton,
                WasVisible = Visible,
                Owner = Owner,
                Bar = bar,
                EditorTitle = CardEditor?.Title ?? string.Empty,
                Editor = editor,
                Restricted = restricted,
                RestrictedVisible = restricted != null && ShownSelf(restricted)
            };
        }

        /// <summary>
        /// Removes the slide thumbnail added for the pick, disposing its image before the control
        /// so the image is freed, then puts each saved editor control back where it was. Controls
        /// disposed since the capture are skipped.
        /// </summary>
        private void RestoreEditor(BrowseSnapshot snap)
        {
            if (_slideThumb != null)
            {
                Image old = _slideThumb.Image;
                _slideThumb.Image = null;
                old?.Dispose();
                CardEditor?.Controls.Remove(_slideThumb);
                _slideThumb.Dispose();
                _slideThumb = null;
            }
            _slidePreview = null;
            if (CardEditor != null)
            {
                CardEditor.Title = snap.EditorTitle;
            }
            foreach (EditorControlState state in snap.Editor)
            {
                if (!state.Control.IsDisposed)
                {
                    state.Control.Bounds = state.Bounds;
                    state.Control.Visible = state.Visible;
                }
            }
        }

        /// <summary>
        /// Adds a button to the editor card that opens a ProPresenter media panel placed over that
        /// card; the button stays hidden until StartProPresenterMedia decides the feature can be
        /// shown.
        /// </summary>
        private void InstallProPresenterMedia()
        {
            _proMediaOpen = new PrineZo.UI.RockPillButton();
            PrineZo.UI.LorleVelToolTips.Set(_proMediaOpen, "ProMedia_LibraryOpen_ToolTip", false);
            _proMediaOpen.Name = "ButtonLibraryProMedia";
            _proMediaOpen.Text = Strings.Get("ProMedia_LibraryOpen");
            _proMediaOpen.CenterText = true;
            _proMediaOpen.IsPrimary = true;
            _proMediaOpen.ForeColor = Color.White;
            _proMediaOpen.Font = new Font("Segoe UI Semibold", 10F);
            _proMediaOpen.Location = new Point(200, 8);
            _proMediaOpen.Size = new Size(184, 28);
            _proMediaOpen.Visible = false;
            _proMediaOpen.Click += (_, _) => ShowProPresenterMedia();
            CardEditor.Controls.Add(_proMediaOpen);
            _proMedia = new ProPresenterMediaPanel
            {
                Location = CardEditor.Location,
                Size = CardEditor.Size,
                Visible = false
            };
            _proMedia.ShowBackButton();
            _proMedia.LiveService = ProPresenterMediaLive;
            _proMedia.BackRequested += (_, _) => HideProPresenterMedia();
            PanelBody.Controls.Add(_proMedia);
        }

        /// <summary>
        /// async void, so every failure is caught and logged here rather than escaping to the UI
        /// thread.
        /// </summary>
        private async void StartProPresenterMedia()
        {
            try
            {
                if (!PresentationSoftware.IsProPresenter || _proMedia == null || _proMediaOpen == null)
                {
                    return;
                }
                string host = ProPresenterConnectionSettings.Host();
                int port = ProPresenterConnectionSettings.Port();
                // The version request runs on a pool thread; ConfigureAwait(true) brings the rest
                // back to the UI thread, where the button and panel are changed.
                string version = await Task.Run(async () =>
                {
                    using (var client = new ProPresenterClient(host, port, null, default))
                    {
                        return await client.GetAsync("/version", CancellationToken.None).ConfigureAwait(false);
                    }
                }).ConfigureAwait(true);
                // The form may have closed while the request was in flight, so it is checked again
                // before any control is touched.
                if (IsDisposed || !ProPresenterMediaGate.ShouldShow(true, version))
                {
                    return;
                }
                _proMediaOpen.Visible = true;
                _proMedia.Connect(host, port);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("ProPresenter media did not connect from Media Library.", ex);
            }
        }

        private void ShowProPresenterMedia()
        {
            if (_proMedia == null) return;
            // The panel takes the editor card's current bounds each time it opens, since the card
            // can be moved after install, and it is swapped in for the card.
            _proMedia.Bounds = CardEditor.Bounds;
            CardEditor.Visible = false;
            _proMedia.Visible = true;
            _proMedia.BringToFront();
        }

        private void HideProPresenterMedia()
        {
            if (_proMedia == null) return;
            _proMedia.Visible = false;
            CardEditor.Visible = true;
        }

        /// <summary>
        /// Passed to the panel as its live check; if the stored switches cannot be read, the feeds
        /// count as off.
        /// </summary>
        private static bool ProPresenterMediaLive()
        {
            try
            {
                return ProPresenterMediaGate.FeedsAreOn(ProPresenterServiceFeatureStore.Load(null));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the during-service switches.", ex);
                return false;
            }
        }

        /// <summary>
        /// Adds the restricted documents button to the header bar once. It is skipped during a
        /// pick, and a button already there under that name is left alone.
        /// </summary>
        private void AttachRestrictedDocuments()
        {
            if (_choose)
            {
                return;
            }
            if (RockHeaderBar.Controls["ButtonRestrictedDocuments"] != null)
            {
                return;
            }
            PrineZo.UI.RockPillButton button = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonRestrictedDocuments",
                Text = RestrictedDocumentText.Get("Restricted_Open"),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 12F),
                ForeColor = Color.White,
                Location = new Point(16, 12),
                Size = new Size(240, 40)
            };
            PrineZo.UI.LorleVelToolTips.Set(button, "Restricted_ButtonOpen_ToolTip", false);
            button.Click += (_, _) => FormRestrictedDocuments.ShowLibrary(this);
            RockHeaderBar.Controls.Add(button);
            button.BringToFront();
            // The header is laid out again so the new button gets its place.
            PlaceLibraryChrome();
        }

        private void ShowRestrictedDocumentsForScreenshot_Click(object sender, EventArgs e)
        {
            FormRestrictedDocuments.ShowForScreenshot(this);
        }

        /// <summary>
        /// Use the plan date for the season filter and refilter the list.
        /// </summary>
        public void UseSeasonDate(DateTime? planDate)
        {
            // Only the date part is kept, so a plan time has no effect on the season chosen; null
            // is stored as null.
            _seasonDate = planDate?.Date;
            if (_seasonFilter == null)
            {
                return; // still being built; InstallSeasonBar applies it
            }
            // Refills the season choices with the date applied, then refilters the cached list.
            FillSeasonFilter(MediaSeasonDatabase.Instance.Current, true);
            ApplySeasonFilter();
        }

        /// <summary>
        /// Filter the already loaded card list without another catalogue request.
        /// </summary>
        private void ApplySeasonFilter()
        {
            if (_loading || _catalogItems == null)
            {
                return;
            }
            // Works on a copy, so _catalogItems itself stays as loaded when free backgrounds are
            // added before filtering.
            var matches = new List<MediaItem>(_catalogItems);
            IncludeFreeBackgrounds(matches, true);
            ApplyCardFilter(matches, _catalogCollections, _selectedId);
        }

        private void InstallSeasonBar()
        {
            // Running this a second time does nothing, so the season controls and event
            // subscription are never doubled.
            if (_seasonFilter != null)
            {
                return; // already in place
            }
            _seasonLabel = new Label
            {
                Name = "LabelMediaSeason",
                Text = Strings.Get("Media_Season"),
                Font = new Font("Segoe UI", 12F),
                ForeColor = Color.Black,
                BackColor = PrineZo.UI.RockTheme.Page,
                TextAlign = ContentAlignment.MiddleLeft
            };
            _seasonFilter = new ComboBox
            {
                Name = "ComboMediaSeason",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 12F),
                ForeColor = Color.Black,
                BackColor = Color.White
            };
            PrineZo.UI.LorleVelToolTips.Set(_seasonFilter, "Media_Season_ToolTip", false);
            _seasonFilter.SelectedIndexChanged += (_, _) => SeasonFilterChanged();
            _seasonEdit = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonMediaSeasonEdit",
                Text = Strings.Get("Media_SeasonEdit"),
                CenterText = true,
                ForeColor = Color.White,
                Size = new Size(160, 36)
            };
            _seasonEdit.SetChromeFace(Color.FromArgb(29, 78, 216));
            PrineZo.UI.LorleVelToolTips.Set(_seasonEdit, "Media_SeasonEdit_ToolTip", false);
            _seasonEdit.Click += async (_, _) => await EditSeasons();
            _seasonStatus = new Label
            {
                Name = "LabelMediaSeasonStatus",
                Font = new Font("Segoe UI", 11F),
                ForeColor = Color.Black,
                BackColor = PrineZo.UI.RockTheme.Page,
                AutoEllipsis = true
            };
            PanelBody.Controls.Add(_seasonLabel);
            PanelBody.Controls.Add(_seasonFilter);
            PanelBody.Controls.Add(_seasonEdit);
            PanelBody.Controls.Add(_seasonStatus);
            // The database event is unsubscribed when the form closes, so it no longer calls into
            // a closed form.
            MediaSeasonDatabase.Instance.Refreshed += OnSeasonsRefreshed;
            FormClosed += (_, _) => MediaSeasonDatabase.Instance.Refreshed -= OnSeasonsRefreshed;
            // Fill the list from the seasons known now, then again once they
            // are loaded and whenever they change.
            FillSeasonFilter(MediaSeasonDatabase.Instance.Current, true);
            // Not awaited: the form finishes building while seasons load, and ApplySeasonBook
            // fills the list again when they arrive.
            LoadSeasons();
        }
        /// <summary>
        /// Lay out the season row at the given top and return where the next
        /// row starts.
        /// </summary>
        private int PlaceSeasonRow(int gridLeft, int gridWidth, int top, int gap)
        {
            // Before the season bar is installed the row takes no space and the next row starts at
            // the same top.
            if (_seasonLabel == null || _seasonFilter == null || _seasonEdit == null)
            {
                return top;
            }
            // Example, if ScalePx returns its argument: grid 600 wide, gap 8, label text 60 wide,
            // edit text 90 wide. The label gets 72, the edit button max(140, 126) = 140, rowGap
            // 16, and the dropdown min(280, max(120, 372)) = 280.
            int rowHeight = Math.Max(ScalePx(36), _seasonFilter.Height);
            int labelWidth = TextRenderer.MeasureText(_seasonLabel.Text, _seasonLabel.Font).Width
                + ScalePx(12);
            int editWidth = TextRenderer.MeasureText(_seasonEdit.Text, _seasonEdit.Font).Width
                + ScalePx(36);
            editWidth = Math.Max(ScalePx(140), editWidth);
            // Two gaps, one between the label and the dropdown and one between the dropdown and
            // the button.
            int rowGap = gap * 2;
            int dropdownWidth = Math.Max(
                ScalePx(120), gridWidth - labelWidth - editWidth - rowGap);
            int dropdownMaximum = ScalePx(280);
            int dropdownWidthFinal = Math.Min(dropdownMaximum, dropdownWidth);
            _seasonLabel.SetBounds(gridLeft, top, labelWidth, rowHeight);
            _seasonFilter.SetBounds(
                gridLeft + labelWidth + gap, top, dropdownWidthFinal, rowHeight);
            _seasonEdit.SetBounds(
                gridLeft + labelWidth + gap + dropdownWidthFinal + gap,
                top, editWidth, rowHeight);
            _seasonLabel.BringToFront();
            _seasonFilter.BringToFront();
            _seasonEdit.BringToFront();
            top = Math.Max(_seasonLabel.Bottom, _seasonEdit.Bottom);
            // The status line gets its own row under the controls only when it has text; otherwise
            // it is shrunk to zero size so it takes no space.
            if (_seasonStatus != null && _seasonStatus.Text.Length > 0)
            {
                _seasonStatus.SetBounds(gridLeft, top + 2, gridWidth,
                    Math.Max(ScalePx(22), _seasonStatus.Font.Height + 4));
                _seasonStatus.BringToFront();
                top = _seasonStatus.Bottom;
            }
            else if (_seasonStatus != null)
            {
                _seasonStatus.SetBounds(0, 0, 0, 0); // hidden
            }
            return top + gap;
        }

        /// <summary>
        /// After the await the code may not be on the UI thread, so the book is applied through
        /// BeginInvoke when needed; a form disposed meanwhile is skipped.
        /// </summary>
        private async Task LoadSeasons()
        {
            MediaSeasonBook book = await MediaSeasonDatabase.Instance.LoadAsync();
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => ApplySeasonBook(book)));
            }
            else
            {
                ApplySeasonBook(book);
            }
        }

        /// <summary>
        /// The season list changed; refresh this filter without another request.
        /// </summary>
        private void OnSeasonsRefreshed()
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                // The event may be raised on another thread, so the handler posts itself back to
                // the UI thread and runs again there.
                BeginInvoke((Action)OnSeasonsRefreshed);
                return;
            }
            ApplySeasonBook(MediaSeasonDatabase.Instance.Current);
        }

        /// <summary>
        /// Refills the choices without applying the plan date, and shows the unreachable message
        /// only when the book says the seasons could not be reached. It then refilters the list and
        /// lays out the bin again, since the status text decides whether PlaceSeasonRow gives it a
        /// row.
        /// </summary>
        private void ApplySeasonBook(MediaSeasonBook book)
        {
            FillSeasonFilter(book, false);
            if (_seasonStatus != null)
            {
                _seasonStatus.Text = book.Reached ? string.Empty : Strings.Get("Media_SeasonUnreachable");
            }
            ApplySeasonFilter();
            ArrangeMediaBin();
        }
    }
}
