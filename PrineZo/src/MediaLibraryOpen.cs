/*
 * Opens the media library from a button, either to browse it (ShowAsync) or to pick one item
 * (ChooseAsync). Both paths check access first. If the library is already open, they hand off to
 * it directly. Otherwise a LoadingSession relabels and disables the button, sets wait cursors and
 * lays a spinner card over the owner. The browse data comes from the warmed catalogue when it has
 * it, or else from the database on a thread-pool thread. It is passed to the library form along
 * with session.Restore, which only acts on its first call, so the form, the catch and the finally
 * may all call it.
 */
using PrineZo.Properties;
using PrineZo.Security;
using PrineZo.UI;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>Opens the singleton Media Library off a button: busy glass, load off the UI thread, then show.</summary>
    public static class MediaLibraryOpen
    {
        /// <summary>
        /// The button shows this caption while loading, and Restore puts the saved text back
        /// afterwards.
        /// </summary>
        private const string OpeningCaption = "Opening…";

        /// <summary>Runs <paramref name="whileLoading"/> (e.g. hide a docked card) behind busy glass, then shows the library.</summary>
        public static async Task ShowAsync(Form owner, Button button = null, Action whileLoading = null)
        {
            if (owner == null) { throw new ArgumentNullException(nameof(owner)); }
            // When access is refused, the method returns before any busy state is set, so nothing
            // needs undoing.
            if (!UserContext.RequireAccess("MediaLibrary")) { return; }

            // The library is already open, so there is nothing to load and no busy glass;
            // whileLoading still runs so the caller's side looks the same as on the loading path.
            if (FormMediaLibrary.IsShowing)
            {
                whileLoading?.Invoke();
                FormMediaLibrary.ShowLibrary(owner);
                return;
            }

            // The constructor snapshots the button text, enabled state and cursors, so it must run
            // before Show changes them.
            LoadingSession session = new LoadingSession(owner, button);
            session.Show();
            try
            {
                whileLoading?.Invoke();
                // A warm-cache hit skips the database entirely; on a miss LoadBrowse runs off the
                // UI thread, and the await resumes on the UI thread it started from.
                MediaLibraryBrowse prepared = MediaCatalogWarm.TryLibrary(out MediaLibraryBrowse warmed)
                    ? warmed : await Task.Run(() => MediaLibraryDatabase.Instance.LoadBrowse());
                // The owner or the button may have closed during the await; returning here leaves
                // the finally to undo the busy state.
                if (owner.IsDisposed || (button != null && button.IsDisposed)) { return; }
                // Restore goes in as a callback so the form can lift the busy state when it
                // chooses; any later Restore call, including the one in finally, does nothing.
                FormMediaLibrary.ShowLibrary(owner, prepared, session.Restore);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error opening Media Library", ex);
                // Restoring before the warning removes the spinner card and wait cursor while the
                // message box is up.
                session.Restore();
                if (!owner.IsDisposed)
                {
                    OwnedDialog.ShowMessage(owner, Strings.MediaLibrary_OpenFailed, Strings.MediaLibrary_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            finally
            {
                session.Restore();
            }
        }

        /// <summary>Opens the library in pick mode; returns the clicked item, or a null when cancelled.</summary>
        public static async Task<MediaItem> ChooseAsync(Form owner, Button button)
            => await ChooseAsync(owner, button, slide: null);

        /// <summary>Opens the library in pick mode with the given slide beside it (photos only); returns the clicked item.</summary>
        public static Task<MediaItem> ChooseAsync(Form owner, Button button, AnnouncementSlidePreview slide)
            => ChooseAsync(owner, button, new MediaLibraryPick { Slide = slide });

        /// <summary>Opens the library in pick mode with the given pick options; returns the clicked item.</summary>
        public static async Task<MediaItem> ChooseAsync(Form owner, Button button, MediaLibraryPick pick)
        {
            if (owner == null) { throw new ArgumentNullException(nameof(owner)); }
            // The owner is swapped for the resolved form before anything else uses it, so the
            // session and any warning attach to that form.
            owner = ModalDialogOwner.Resolve(owner);
            if (!UserContext.RequireAccess("MediaLibrary")) { return null; }
            // A null pick means default pick options, which select the non-worship Choose path.
            pick ??= new MediaLibraryPick();

            if (FormMediaLibrary.IsShowing)
            {
                // Nothing was loaded here, so null goes in place of the prepared data and the
                // ready callback.
                return pick.Worship
                    ? FormMediaLibrary.ChooseForWorship(owner, pick.WorshipKind, pick.KeepClear, null, null, pick.PlanDate)
                    : FormMediaLibrary.Choose(owner, null, null, pick.Slide);
            }

            LoadingSession session = new LoadingSession(owner, button);
            session.Show();
            try
            {
                MediaLibraryBrowse prepared = MediaCatalogWarm.TryLibrary(out MediaLibraryBrowse warmed)
                    ? warmed : await Task.Run(() => MediaLibraryDatabase.Instance.LoadBrowse());
                if (owner.IsDisposed || (button != null && button.IsDisposed)) { return null; }
                // The loaded data and the Restore callback are also stored on the pick, as well as
                // being passed to the chooser.
                pick.Prepared = prepared;
                pick.Ready = session.Restore;
                return pick.Worship
                    ? FormMediaLibrary.ChooseForWorship(owner, pick.WorshipKind, pick.KeepClear, prepared, session.Restore, pick.PlanDate)
                    : FormMediaLibrary.Choose(owner, prepared, session.Restore, pick.Slide);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Error opening Media Library", ex);
                session.Restore();
                if (!owner.IsDisposed)
                {
                    OwnedDialog.ShowMessage(owner, Strings.MediaLibrary_OpenFailed, Strings.MediaLibrary_Form_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                // A failed open returns null, the same as a cancelled pick; the warning above is
                // the only difference the user sees.
                return null;
            }
            finally
            {
                session.Restore();
            }
        }

        /// <summary>
        /// Holds the busy state for one open: the constructor records what to restore, Show applies
        /// the busy look, and Restore undoes it once.
        /// </summary>
        private sealed class LoadingSession
        {
            private readonly Form _owner;
            private readonly Button _button;
            private readonly string _caption;
            /// <summary>
            /// With no button, these default to true and false; Restore never reads them in that
            /// case because it checks _button first.
            /// </summary>
            private readonly bool _enabled, _buttonCursor, _ownerCursor;
            private readonly Cursor _savedCursor;
            private RockCardPanel _panel;
            private bool _restored;

            public LoadingSession(Form owner, Button button)
            {
                _owner = owner;
                _button = button;
                _caption = button?.Text ?? string.Empty;
                _enabled = button?.Enabled ?? true;
                _buttonCursor = button?.UseWaitCursor ?? false;
                _ownerCursor = owner.UseWaitCursor;
                // Cursor.Current may be null, so Default is stored instead and Restore always has
                // a real cursor to set back.
                _savedCursor = Cursor.Current ?? Cursors.Default;
            }

            public void Show()
            {
                if (_button != null && !_button.IsDisposed)
                {
                    _button.Text = OpeningCaption;
                    _button.Enabled = false;
                    _button.UseWaitCursor = true;
                    // Refreshing paints "Opening…" at once rather than waiting for the next idle
                    // paint; it is skipped when the button has no window handle yet.
                    if (_button.IsHandleCreated) { _button.Refresh(); }
                }
                if (!_owner.IsDisposed) { _owner.UseWaitCursor = true; }
                Cursor.Current = Cursors.WaitCursor;
                ShowPanel();
            }

            public void Restore()
            {
                // The flag makes every call after the first a no-op, which is why several callers
                // can all call Restore.
                if (_restored) { return; }
                _restored = true;

                HidePanel();
                if (_button != null && !_button.IsDisposed)
                {
                    _button.Text = _caption;
                    _button.Enabled = _enabled;
                    _button.UseWaitCursor = _buttonCursor;
                    if (_button.IsHandleCreated) { _button.Refresh(); }
                }
                if (!_owner.IsDisposed) { _owner.UseWaitCursor = _ownerCursor; }
                Cursor.Current = _savedCursor;
            }

            // Card with a spinner and a loading caption, centred on the owner.
            private void ShowPanel()
            {
                if (_owner.IsDisposed) { return; }
                // A panel that already exists is shown and raised again instead of building a
                // second one.
                if (_panel != null && !_panel.IsDisposed)
                {
                    _panel.Visible = true;
                    _panel.BringToFront();
                    _panel.Refresh();
                    _owner.Update();
                    return;
                }

                RockCardPanel panel = new RockCardPanel
                {
                    Name = "PanelMediaLibraryLoading",
                    Size = new System.Drawing.Size(480, 160),
                };
                panel.Controls.Add(new PictureBox
                {
                    Name = "PictureMediaLibraryLoading",
                    Image = Resources.Spinner,
                    SizeMode = PictureBoxSizeMode.CenterImage,
                    Size = new System.Drawing.Size(64, 64),
                    Location = new System.Drawing.Point(28, 48),
                    BackColor = RockTheme.Card,
                });
                panel.Controls.Add(new Label
                {
                    Name = "LabelMediaLibraryLoading",
                    Text = Strings.MediaLibrary_Loading,
                    Font = new System.Drawing.Font("Segoe UI Semibold", 16F),
                    ForeColor = RockTheme.Label,
                    BackColor = RockTheme.Card,
                    Location = new System.Drawing.Point(108, 60),
                    Size = new System.Drawing.Size(340, 36),
                    AutoEllipsis = true,
                });
                // Centres the 480×160 card in the client area; a 1280×720 client gives (400, 280),
                // and a client narrower than 480 clamps X to 0 rather than going negative.
                panel.Location = new System.Drawing.Point(
                    Math.Max(0, (_owner.ClientSize.Width - panel.Width) / 2),
                    Math.Max(0, (_owner.ClientSize.Height - panel.Height) / 2));
                _owner.Controls.Add(panel);
                panel.BringToFront();
                _panel = panel;
                panel.Refresh();
                // Update runs the owner's pending paints now, so the card is visible before the
                // load starts.
                _owner.Update();
            }

            private void HidePanel()
            {
                if (_panel == null) { return; }

                RockCardPanel panel = _panel;
                // Clearing the field first means a repeated call returns at the null check.
                _panel = null;
                if (panel.IsDisposed) { return; }
                foreach (Control child in panel.Controls)
                {
                    if (child is PictureBox picture)
                    {
                        // Detach the spinner image before disposal.
                        picture.Image = null;
                    }
                }
                // The panel is detached from a live owner before it is disposed; if the owner is
                // already gone, it is only disposed.
                if (!_owner.IsDisposed) { _owner.Controls.Remove(panel); }
                panel.Dispose();
            }
        }
    }
}
