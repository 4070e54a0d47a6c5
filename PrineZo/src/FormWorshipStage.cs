/*
 * Shows worship content in a separate, resizable viewer window: a preview pane draws a
 * WorshipPreviewModel, and a yellow strip at the bottom shows background-download status. Show
 * closes an existing stage window and opens a new one whose content loads only after the window is
 * first shown, with an opening banner in the meantime. The screen-check factories load their
 * sample content immediately instead. Each window keeps the song id and plan index of its current
 * model, so RefreshSong and RefreshIndex can find matching open windows and redraw them. Each
 * constructor call requests background fetching, and a downloaded file replaces the drawn model
 * through BackgroundArrived.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Separate viewer window that shows worship content to the audience.
    /// </summary>
    internal sealed class FormWorshipStage : Form
    {
        private readonly WorshipPreviewPane _pane;
        private readonly Label _backgroundNote;
        private readonly Label _opening;
        /// <summary>
        /// Holds the model waiting for LoadPending when loading is deferred. It is cleared once
        /// LoadPending uses it.
        /// </summary>
        private WorshipPreviewModel _pending;
        private int _songId;
        /// <summary>
        /// The constructor overwrites this from the model. RefreshIndex never matches a negative
        /// value because it returns early when given one.
        /// </summary>
        private int _planIndex = -1;
        /// <summary>The last model drawn.</summary>
        private WorshipPreviewModel _model = new WorshipPreviewModel();

        private FormWorshipStage(WorshipPreviewModel model, bool loadNow)
        {
            // Title must not be null here. An empty title falls back to the localized viewer
            // caption.
            Text = model.Title.Length == 0 ? Strings.Get("Worship_ViewerView") : model.Title;
            Name = "FormWorshipStage";
            Font = new Font("Segoe UI", 11f);
            BackColor = Color.FromArgb(17, 24, 39);
            FormBorderStyle = FormBorderStyle.Sizable;
            ShowInTaskbar = true;
            ClientSize = new Size(720, 480);
            MinimumSize = new Size(480, 320);
            StartPosition = FormStartPosition.Manual;
            _songId = model.SongId;
            _planIndex = model.PlanIndex;
            _model = model;
            _backgroundNote = new Label
            {
                Name = "LabelBackgroundFetch", Dock = DockStyle.Bottom, Height = 36, Visible = false,
                Font = new Font("Segoe UI Semibold", 11f), ForeColor = Color.Black,
                BackColor = Color.FromArgb(255, 210, 63), TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(8, 2, 8, 2)
            };
            _pane = new WorshipPreviewPane { Dock = DockStyle.Fill };
            Controls.Add(_pane);
            Controls.Add(_backgroundNote);
            // With loadNow true, content is drawn at once and there is no banner. Otherwise,
            // drawing waits until the window is shown.
            if (loadNow)
            {
                _opening = null;
                _pane.ShowModel(model);
            }
            else
            {
                _pending = model;
                _opening = new Label
                {
                    Name = "LabelStageOpening", Dock = DockStyle.Top, Height = 40, Text = Strings.Get("Worship_PreviewOpening"),
                    Font = new Font("Segoe UI Semibold", 12f), ForeColor = Color.Black,
                    BackColor = Color.White, TextAlign = ContentAlignment.MiddleLeft,
                    Padding = new Padding(12, 0, 12, 0)
                };
                Controls.Add(_opening);
                // Bringing the banner to the front keeps it docked across the top, above the pane.
                _opening.BringToFront();
                Shown += LoadAfterShown;
            }
            // Background fetching is requested in both cases. Its two callbacks update the status
            // strip and swap in downloaded content.
            PlanBackgroundFetch.Request(this, PlanBackgroundFetch.CollectModels(new[] { model }, null),
                ShowBackgroundStatus, BackgroundArrived);
        }

        private void LoadAfterShown(object sender, EventArgs e)
        {
            // Unsubscribing makes the deferred load run only for the first Shown event.
            Shown -= LoadAfterShown;
            // BeginInvoke needs a live handle, so without one the content loads synchronously.
            if (!IsHandleCreated || IsDisposed)
            {
                LoadPending();
                return;
            }
            try
            {
                // Queuing LoadPending on the message loop lets the newly shown window paint its
                // banner before the content is drawn.
                BeginInvoke(new Action(LoadPending));
            }
            catch (InvalidOperationException)
            {
                // If BeginInvoke throws InvalidOperationException, the content is loaded directly
                // instead.
                LoadPending();
            }
        }

        private void LoadPending()
        {
            // When nothing is pending, the current model is shown again.
            WorshipPreviewModel model = _pending ?? _model;
            _pending = null;
            SimpleFileLogger.LogInfo("Worship stage content enter mode " + (model.Mode ?? string.Empty)
                + " kind " + (model.Kind ?? string.Empty) + " path " + (model.Path ?? string.Empty));
            try
            {
                _model = model;
                _pane.ShowModel(model);
            }
            catch (Exception ex)
            {
                // Display errors are logged and not rethrown, so the window stays open.
                SimpleFileLogger.LogError("Worship stage content failed.", ex);
            }
            finally
            {
                // The banner is hidden in finally, so it goes away even when drawing failed.
                if (_opening != null && !_opening.IsDisposed)
                    _opening.Visible = false;
                SimpleFileLogger.LogInfo("Worship stage content leave mode " + (model.Mode ?? string.Empty));
            }
        }

        private void ShowBackgroundStatus(string text)
        {
            // Background callbacks can arrive after the window has closed, so a disposed window
            // ignores them.
            if (IsDisposed) return;
            _backgroundNote.Text = text ?? string.Empty;
            // Null or empty text hides the strip.
            _backgroundNote.Visible = _backgroundNote.Text.Length > 0;
        }

        private void BackgroundArrived(string localPath)
        {
            if (IsDisposed) return;
            WorshipPreviewModel fetched = PlanBackgroundFetch.WithDownloaded(_model, localPath);
            // A null result or the same instance means nothing new arrived, so no redraw happens.
            if (fetched == null || ReferenceEquals(fetched, _model)) return;
            _model = fetched;
            _pane.ShowModel(fetched);
        }

        /// <summary>Shows a song's content again after the editor saved it. The audience sees what is there now.</summary>
        internal static void RefreshSong(int songId, WorshipPreviewModel model)
        {
            // A song id of zero or less is never refreshed.
            if (songId <= 0) return;
            foreach (Form open in Application.OpenForms)
            {
                FormWorshipStage stage = open as FormWorshipStage;
                if (stage == null || stage.IsDisposed || stage._songId != songId) continue;
                // The keys are taken from the new model so that later refresh calls match the
                // updated ids.
                stage._songId = model.SongId;
                stage._planIndex = model.PlanIndex;
                stage._model = model;
                // An empty title keeps the current caption.
                if (model.Title.Length > 0) stage.Text = model.Title;
                stage._pane.ShowModel(model);
            }
        }

        /// <summary>Shows a plan item again with its new content.</summary>
        internal static void RefreshIndex(int planIndex, WorshipPreviewModel model)
        {
            // A negative index or a null model is ignored.
            if (planIndex < 0 || model == null) return;
            foreach (Form open in Application.OpenForms)
            {
                FormWorshipStage stage = open as FormWorshipStage;
                if (stage == null || stage.IsDisposed || stage._planIndex != planIndex) continue;
                stage._songId = model.SongId;
                stage._planIndex = model.PlanIndex;
                stage._model = model;
                if (model.Title.Length > 0) stage.Text = model.Title;
                stage._pane.ShowModel(model);
            }
        }

        public static void Show(Form owner, Rectangle keepClear, WorshipPreviewModel model)
        {
            // Only the first live stage window is closed, because the loop stops right after it.
            foreach (Form open in Application.OpenForms)
            {
                FormWorshipStage stage = open as FormWorshipStage;
                if (stage == null || stage.IsDisposed) continue;
                stage.Close();
                break;
            }
            SimpleFileLogger.LogInfo("Worship stage open enter mode " + (model.Mode ?? string.Empty) + " kind " + (model.Kind ?? string.Empty));
            // Passing loadNow false defers drawing until the window is shown, behind the opening
            // banner.
            FormWorshipStage screen = new FormWorshipStage(model, false);
            WorshipPreviewWindow.Prepare(screen);
            // The window is positioned relative to keepClear before it is shown in front of the
            // owner.
            WorshipPopupPlace.Place(screen, keepClear);
            WorshipPreviewWindow.KeepVisible(screen, owner);
            OwnedDialog.ShowOwnedInFront(owner, screen);
            SimpleFileLogger.LogInfo("Worship stage open shown mode " + (model.Mode ?? string.Empty));
        }

        /// <summary>Opens the viewer rendering a sample song, for checking the layout by screenshot.</summary>
        internal static Form OpenSongForScreenCheck()
        {
            // The sample song is built through WorshipSongContent.Describe, and the lambda passed
            // in returns false for every argument.
            WorshipPreviewModel model = WorshipSongContent.Describe(
                "Amazing Grace", "22025", string.Empty, string.Empty,
                "Amazing grace, how sweet the sound\nThat saved a wretch like me",
                _ => false, 1, "John Newton");
            // Passing loadNow true draws the content immediately, so a screenshot taken right away
            // shows it.
            return new FormWorshipStage(model, true);
        }

        /// <summary>Opens the viewer on the video countdown, for checking the full screen look.</summary>
        internal static Form OpenCountdownVideoForScreenCheck()
        {
            return new FormWorshipStage(CountdownVideoSample(), true);
        }

        private static WorshipPreviewModel CountdownVideoSample()
        {
            // Seconds is 300, which is five minutes if the value is counted in seconds.
            return new WorshipPreviewModel
            {
                Mode = "countdown", Kind = "countdown", Title = "Countdown to start of Service",
                Message = "Service begins soon", Path = "countdown-background.mp4", Seconds = 300
            };
        }
    }
}
