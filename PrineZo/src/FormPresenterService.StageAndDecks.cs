/*
 * Runs the presenter's band stage window, the live show controls and the watch on the opened slide
 * decks. The stage monitor list keeps `_stageIds` parallel to its rows, and the monitor choice and
 * open flag are saved to files; while `ScreenCheckSession.IsActive`, those methods skip saving and
 * ignore what was saved. Going live, pausing and stopping all repaint through `PaintLiveButton`,
 * which also arms or disarms the pedal hook from the active stage layout. That layout is read on a
 * worker and accepted only if its generation is still current. Deck file changes from watcher
 * threads are batched on the UI thread, then rendered to PDF on a worker, then redrawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    internal sealed partial class FormPresenterService : Form, IPresenterSurface
    {
        /// <summary>
        /// Rebuilds the stage monitor list and picks a row. It keeps the saved monitor if it is
        /// connected; otherwise it picks the first row whose screen is not the operator's;
        /// otherwise it picks row 0. `_loadingDisplays` is held for the whole rebuild so that
        /// `StageDisplayChanged`, which returns on that flag, does not save a choice while rows
        /// come and go.
        /// </summary>
        private void FillStageDisplays()
        {
            _loadingDisplays = true;
            _stageDisplays.Items.Clear();
            _stageIds.Clear();
            // During a screen check the saved choice is treated as empty, so only the default pick
            // below applies.
            string savedId = ScreenCheckSession.IsActive ? string.Empty : StageDisplayChoice.Load(_stageChoicePath);
            // A monitor counts as missing only when something was saved and that id is not
            // connected now.
            _stageMissingSaved = savedId.Length > 0 && !WallDisplays.IsConnected(savedId);
            _stageMissing.Visible = _stageMissingSaved;
            // The placeholder row carries the saved id, so `_stageIds` keeps one entry per list
            // row, index for index.
            if (_stageMissingSaved)
            {
                _stageDisplays.Items.Add(Strings.Get("Stage_SavedMissing"));
                _stageIds.Add(savedId);
            }
            // Null when the saved monitor is missing or nothing was saved, so the match in the
            // loop below can never hit.
            Screen savedScreen = _stageMissingSaved || savedId.Length == 0 ? null : WallDisplays.ScreenFor(savedId);
            Screen operatorScreen = CurrentScreen();
            int selected = 0;
            bool matchesProjector = false;
            List<WallDisplay> displays = WallDisplays.Connected();
            for (int i = 0; i < displays.Count; i++)
            {
                WallDisplay display = displays[i];
                _stageDisplays.Items.Add(display.ListText);
                _stageIds.Add(display.Id);
                if (savedScreen != null && display.Screen == savedScreen)
                {
                    selected = _stageDisplays.Items.Count - 1;
                    matchesProjector = true;
                }
            }
            // Fallback pick. With the operator on screen A and displays [A, B], row 1 is chosen.
            // With a single monitor every row is the operator's screen, so `selected` stays 0.
            // When the saved monitor is missing, this is skipped and the placeholder at row 0
            // stays selected.
            if (!matchesProjector && !_stageMissingSaved)
            {
                for (int i = 0; i < _stageIds.Count; i++)
                {
                    Screen display = WallDisplays.ScreenFor(_stageIds[i]);
                    if (display != null && display != operatorScreen)
                    {
                        selected = i;
                        break;
                    }
                }
            }
            // With no rows at all, no selection is set and `SelectedIndex` stays as the cleared
            // list leaves it.
            if (_stageDisplays.Items.Count > 0)
            {
                _stageDisplays.SelectedIndex = selected;
            }
            _loadingDisplays = false;
        }

        /// <summary>
        /// Reacts to the operator choosing a stage monitor. The choice is saved only when that id
        /// is connected. Picking the missing-monitor placeholder row therefore does not overwrite
        /// the saved id, and the warning stays up. An open stage window is moved at once.
        /// </summary>
        private void StageDisplayChanged()
        {
            // Ignores changes raised while `FillStageDisplays` repopulates the list, and any index
            // outside `_stageIds`.
            if (_loadingDisplays || _stageDisplays.SelectedIndex < 0 ||
                _stageDisplays.SelectedIndex >= _stageIds.Count)
            {
                return;
            }
            string id = _stageIds[_stageDisplays.SelectedIndex];
            bool connected = WallDisplays.IsConnected(id);
            if (connected && !ScreenCheckSession.IsActive)
            {
                StageDisplayChoice.Save(id, _stageChoicePath);
                _stageMissingSaved = false;
                _stageMissing.Visible = false;
            }
            if (_stage != null && !_stage.IsDisposed)
            {
                PlaceStage(_stage);
            }
            LayoutChrome();
        }

        /// <summary>
        /// The monitor decision itself belongs to `StageMonitorPick`; this only supplies the id the
        /// operator configured.
        /// </summary>
        private Screen CurrentStageScreen()
        {
            return StageMonitorPick.Choose(ConfiguredStageId());
        }

        /// <summary>
        /// Returns the id of the selected row. The missing-monitor placeholder at row 0 yields
        /// empty, so a disconnected monitor is never handed on as the choice. With no valid
        /// selection, it falls back to the saved file, or to empty during a screen check.
        /// </summary>
        private string ConfiguredStageId()
        {
            if (_stageDisplays.SelectedIndex >= 0 && _stageDisplays.SelectedIndex < _stageIds.Count)
            {
                if (_stageMissingSaved && _stageDisplays.SelectedIndex == 0)
                {
                    return string.Empty;
                }
                return _stageIds[_stageDisplays.SelectedIndex];
            }
            return ScreenCheckSession.IsActive ? string.Empty : StageDisplayChoice.Load(_stageChoicePath);
        }

        /// <summary>
        /// Cancels `_layoutReads` so any layout worker still running stops before the form goes.
        /// The `!IsDisposed` check keeps a second Dispose from touching the already disposed token
        /// source.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                _layoutReads.Cancel();
                _layoutReads.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The Dispose in the base call can read the show state away, so save it before.
            bool wasOpen = StageIsOpen();
            // Set before the base call so the stage's `FormClosed` handler, which can run during
            // the close, leaves the saved "open" flag alone.
            _closingPresenter = true;
            if (wasOpen)
            {
                RememberStage(true);
            }
            base.OnFormClosing(e);
            // A close that was refused leaves the presenter open, so it is not closing any more.
            if (e.Cancel)
            {
                _closingPresenter = false;
            }
        }

        /// <summary>
        /// Closing saves the flag as closed before the window goes. The stage's own `FormClosed`
        /// handler then saves it again. During a screen check the stage is not opened; only the
        /// button is refreshed.
        /// </summary>
        private void ToggleStage()
        {
            if (_stage != null && !_stage.IsDisposed && _stage.Visible)
            {
                RememberStage(false);
                _stage.Close();
                return;
            }
            if (ScreenCheckSession.IsActive)
            {
                UpdateStageButton();
                return;
            }
            EnsureStage();
        }

        /// <summary>
        /// Returns the stage window, creating and showing it if needed. An existing window is
        /// shown, moved to the chosen monitor, and its open flag and monitor are saved again. A new
        /// window is wired to step the show and to report its own close. Both paths end by binding
        /// the stage to the current program and refreshing the toggle button.
        /// </summary>
        private FormStageDisplay EnsureStage()
        {
            if (_stage != null && !_stage.IsDisposed)
            {
                // Owner alone is not enough: Form.Show will not bring an already visible owned child
                // forward, so the stage could open behind the presenter.
                if (!_stage.Visible)
                {
                    OwnedDialog.ShowOwnedInFront(this, _stage);
                }
                PlaceStage(_stage);
                RememberStage(true);
                RememberStageMonitor();
                BindStage();
                UpdateStageButton();
                return _stage;
            }
            FormStageDisplay created = new FormStageDisplay();
            created.NextRequested += (_sender, _e) => StepNext();
            created.PreviousRequested += (_sender, _e) => StepPrevious();
            created.FormClosed += (_sender, _e) =>
            {
                // The stage can be closed without the presenter's button, so the saved choice flips
                // back here too. A close made while the presenter itself closes keeps the choice as the
                // operator left it, "open the next time" survives a normal shutdown.
                if (!_closingPresenter)
                {
                    RememberStage(false);
                }
                // Once the presenter itself is disposed, none of its controls may be touched, so
                // the handler stops after saving.
                if (IsDisposed)
                {
                    return;
                }
                // Clears `_stage` only if it still points at this window, so a newer stage created
                // meanwhile is not dropped.
                if (_stage == created)
                {
                    _stage = null;
                }
                UpdateStageButton();
                if (!IsDisposed && _sharingScreen)
                {
                    // Say nothing while the projector is floated, that window covers the note.
                    if (_output == null || _output.IsDisposed || !_output.Windowed)
                    {
                        ShowWindowNote("Presenter_StageClosed");
                    }
                }
            };
            // Assigned before showing, so `BindStage` finds it and the `FormClosed` handler's
            // `_stage == created` check matches.
            _stage = created;
            try
            {
                PlaceStage(created);
                // The open flag is saved before the window is shown. If showing throws, the catch
                // below writes it back to false.
                RememberStage(true);
                OwnedDialog.ShowOwnedInFront(this, created);
                // ShowOwnedInFront places its own default screen first. Keep the operator's chosen
                // monitor after the native owned window is live too.
                PlaceStage(created);
                RememberStageMonitor();
            }
            catch (Exception ex)
            {
                RememberStage(false);
                SimpleFileLogger.LogError("Could not open the band stage.", ex);
                ShowWindowNote("Presenter_StageFailed");
                _status.Text = Strings.Get("Presenter_StageFailed");
            }
            BindStage();
            UpdateStageButton();
            return created;
        }

        /// <summary>
        /// Pushes the current show state onto the stage: the active layout, the program, lines,
        /// live output, start time and operator message. It does nothing until a program exists.
        /// The fallback view takes precedence over the shared next picture.
        /// </summary>
        private void BindStage()
        {
            if (_stage == null || _stage.IsDisposed || _program == null)
            {
                return;
            }
            _stage.UseLayout(ActiveLayout());
            _stage.Follow(_program, _lines, LiveOutput, _serviceStart, _operatorMessage);
            if (_fallbackOn)
            {
                ShowFallbackNow();
            }
            else if (_sharedNextPicture != null)
            {
                _stage.ShowNextImage(_sharedNextPicture);
            }
        }

        private void ShowOperatorMessage()
        {
            // Kept in `_operatorMessage` as well as sent, so a stage opened later receives it
            // through `BindStage`.
            _operatorMessage = (_messageBox.Text ?? string.Empty).Trim();
            if (_stage != null && !_stage.IsDisposed)
            {
                _stage.SetOperatorMessage(_operatorMessage);
            }
        }

        private void ClearOperatorMessage()
        {
            _messageBox.Text = string.Empty;
            _operatorMessage = string.Empty;
            if (_stage != null && !_stage.IsDisposed)
            {
                _stage.SetOperatorMessage(string.Empty);
            }
        }

        /// <summary>
        /// Reopens the stage when the saved open flag says it was left open. `StageReopen.Allowed`
        /// judges the saved monitor id against the connected ids and the operator's own monitor. On
        /// a refusal, a note is shown whose key `StageReopen.NoteKey` chooses from the same three
        /// inputs.
        /// </summary>
        private void RestoreStage()
        {
            if (ScreenCheckSession.IsActive || !StageOpenMemory.Load(_stageOpenPath))
            {
                return;
            }
            string saved = StageDisplayChoice.Load(_stageChoicePath);
            List<string> connectedIds = ConnectedStageIds();
            string onScreen = DisplayId(CurrentScreen());
            if (!StageReopen.Allowed(saved, connectedIds, onScreen))
            {
                ShowWindowNote(StageReopen.NoteKey(saved, connectedIds, onScreen));
                return;
            }
            EnsureStage();
        }

        private void RememberStageMonitor()
        {
            if (ScreenCheckSession.IsActive)
            {
                return;
            }
            // `StageReopen.IdToSave` decides from the configured id, the connected ids and the
            // operator's monitor. An empty result means nothing is written, and the earlier choice
            // stays on file.
            string id = StageReopen.IdToSave(ConfiguredStageId(), ConnectedStageIds(), DisplayId(CurrentScreen()));
            if (id.Length == 0)
            {
                return;
            }
            StageDisplayChoice.Save(id, _stageChoicePath);
            _stageMissingSaved = false;
            _stageMissing.Visible = false;
        }

        /// <summary>
        /// Display ids that are blank or whitespace are left out, so callers only see ids that
        /// could be saved and matched.
        /// </summary>
        private static List<string> ConnectedStageIds()
        {
            List<string> ids = new List<string>();
            foreach (WallDisplay display in WallDisplays.Connected())
            {
                if (!string.IsNullOrWhiteSpace(display.Id))
                {
                    ids.Add(display.Id);
                }
            }
            return ids;
        }

        /// <summary>
        /// Maps a `Screen` back to its display id. It returns empty for null, or when no connected
        /// display with a non-blank id has that screen.
        /// </summary>
        private static string DisplayId(Screen screen)
        {
            if (screen == null)
            {
                return string.Empty;
            }
            foreach (WallDisplay display in WallDisplays.Connected())
            {
                if (display.Screen == screen && !string.IsNullOrWhiteSpace(display.Id))
                {
                    return display.Id;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the stage open flag to `_stageOpenPath`; suppressed during a screen check so a
        /// check leaves the saved state untouched.
        /// </summary>
        private void RememberStage(bool open)
        {
            if (ScreenCheckSession.IsActive)
            {
                return;
            }
            StageOpenMemory.Save(open, _stageOpenPath);
        }

        private bool StageIsOpen()
        {
            return _stage != null && !_stage.IsDisposed && _stage.Visible;
        }

        private void UpdateStageButton()
        {
            bool open = StageIsOpen();
            _stageToggle.Text = Strings.Get(open ? "Stage_Hide" : "Stage_Show");
            LayoutChrome();
        }

        /// <summary>
        /// Puts one item live at a slide. The call is ignored while the list is filling or syncing,
        /// before a program exists, or for an index outside `_lines`. `PaintLiveButton` runs before
        /// `_program.Show` and, through `SyncPedal`, arms the pedal now that `_onAir` is true.
        /// </summary>
        private void GoLive(int index, int slide, bool fold)
        {
            if (_filling || _syncing || _program == null || index < 0 || index >= _lines.Count)
            {
                return;
            }
            NoteOperatorOverride();
            _onAir = true;
            _paused = false;
            _foldOnShow = fold;
            LeaveOperatorCover();
            PaintLiveButton();
            _program.Show(index, slide);
        }

        /// <summary>
        /// The first press starts the show at the item selected in the order list. It also creates
        /// the output if needed and starts its playback. Every later press toggles pause. Pausing
        /// cancels any pending follow delay, and only an output that already exists is paused or
        /// resumed.
        /// </summary>
        private void PressLive()
        {
            if (_program == null)
            {
                return;
            }
            if (!_onAir)
            {
                _onAir = true;
                _paused = false;
                PaintLiveButton();
                if (!ScreenCheckSession.IsActive) EnsureOutput().SetPlayback(true);
                int startItem = _order.Selected;
                _program.StartAt(startItem);
                return;
            }
            _paused = !_paused;
            if (_paused)
            {
                CancelFollowDelay();
            }
            PaintLiveButton();
            SyncFollow();
            if (!ScreenCheckSession.IsActive) LiveOutput?.SetPlayback(!_paused);
        }

        /// <summary>
        /// Takes the show off air, and does nothing when it is already off. Playback and the stage
        /// clocks are stopped only outside a screen check. The program is held and the live marker
        /// cleared. `PaintLiveButton` then disarms the pedal, since `_onAir` is false by then.
        /// </summary>
        private void StopShow()
        {
            if (!_onAir || _program == null)
            {
                return;
            }
            // Logged, there is no other record that the show was taken down.
            SimpleFileLogger.LogInfo("Presenter stop");
            if (!ScreenCheckSession.IsActive)
            {
                LiveOutput?.SetPlayback(false);
                if (_stage != null && !_stage.IsDisposed) _stage.StopClocks();
            }
            _onAir = false;
            _paused = false;
            _shownItem = -2;
            CancelFollowDelay();
            StopFollowAudio();
            _program.Hold();
            _order.ClearLive();
            PaintLiveButton();
        }

        /// <summary>
        /// Static entry used when a stage layout is saved elsewhere. It reaches the open presenter
        /// through `_live` and does nothing when no presenter is open.
        /// </summary>
        internal static void ApplyStageLayout(StageLayoutBook book)
        {
            FormPresenterService live = _live;
            if (live == null || live.IsDisposed || book == null)
            {
                return;
            }
            live._layouts.NoteSave();
            live.ApplyBook(book);
        }

        /// <summary>
        /// When `_layouts.TryStore` refuses the book, nothing changes. Otherwise the pedal is
        /// re-synced first, because its debounce and enable settings come from the layout, and then
        /// the stage takes the new profile.
        /// </summary>
        private void ApplyBook(StageLayoutBook book)
        {
            if (!_layouts.TryStore(book, out StageLayoutProfile active))
            {
                return;
            }
            SyncPedal();
            if (_stage != null && !_stage.IsDisposed)
            {
                _stage.UseLayout(active);
            }
        }

        /// <summary>
        /// `StartLayoutRead` is handed to `_layouts.Ask` as the way to begin a background read for
        /// a given generation.
        /// </summary>
        private StageLayoutProfile ActiveLayout()
        {
            return _layouts.Ask(StartLayoutRead);
        }

        // Reading the layout off the UI thread, so a slow database never holds up the window. Whether
        // a result still counts is decided by the generation when it arrives.
        private void StartLayoutRead(int generation)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                // No read starts if the presenter already cancelled or disposed its token source.
                if (!TryLayoutToken(out System.Threading.CancellationToken closed))
                {
                    return;
                }
                StageLayoutBook book = _layouts.Read(generation, LoadLayoutOnce, PauseLayoutRetry, closed);
                // Checked again after the read, because the presenter can close while the read is
                // in progress.
                if (LayoutReadStopped())
                {
                    return;
                }
                // A null book here is a read that gave up. It is logged only if this generation is
                // still current, so reads that were superseded stay silent.
                if (book == null && _layouts.StillCurrent(generation))
                {
                    SimpleFileLogger.LogWarning("The stage layout read timed out, so this PC is using the Classic stage.", null);
                    SimpleFileLogger.LogError("The stage layout read failed after the timeout.", null);
                }
                try
                {
                    BeginInvoke(new Action(() => DeliverLayout(book, generation)));
                }
                catch (InvalidOperationException)
                {
                    // The presenter was disposed before the worker came back.
                }
            });
        }

        /// <summary>
        /// A failed load is logged and turned into an unreached book instead of an exception, so
        /// `DeliverLayout` takes its unreachable path.
        /// </summary>
        private static StageLayoutBook LoadLayoutOnce()
        {
            try
            {
                return StageLayoutDatabase.Instance.LoadQuiet();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the stage layout.", ex);
                return StageLayoutBook.Unreached();
            }
        }

        /// <summary>
        /// Hands out the cancellation token, reporting false when the source is cancelled or
        /// already disposed by `Dispose`.
        /// </summary>
        private bool TryLayoutToken(out System.Threading.CancellationToken closed)
        {
            try
            {
                closed = _layoutReads.Token;
                return !closed.IsCancellationRequested;
            }
            catch (ObjectDisposedException)
            {
                closed = default;
                return false;
            }
        }

        /// <summary>
        /// Treats a disposed source the same as a cancelled one, since both mean the presenter is
        /// gone.
        /// </summary>
        private bool LayoutReadStopped()
        {
            try
            {
                return _layoutReads.IsCancellationRequested;
            }
            catch (ObjectDisposedException)
            {
                return true;
            }
        }

        /// <summary>
        /// Used as the pause between read attempts; it runs on the worker thread, so it blocks only
        /// that thread.
        /// </summary>
        private static void PauseLayoutRetry(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Runs on the UI thread. A result from a superseded generation is dropped. A missing or
        /// unreached book marks that generation as given up and shows the unreachable note.
        /// Anything else is applied.
        /// </summary>
        private void DeliverLayout(StageLayoutBook book, int generation)
        {
            if (IsDisposed || !_layouts.StillCurrent(generation))
            {
                return;
            }
            if (book == null || !book.Reached)
            {
                _layouts.NoteGaveUp(generation);
                NoteLayoutUnreachable();
                return;
            }
            ApplyBook(book);
        }

        private void NoteLayoutUnreachable()
        {
            // The note is shown at most once per presenter window; `_layoutWarned` is never reset
            // here.
            if (_layoutWarned)
            {
                return;
            }
            _layoutWarned = true;
            if (_status != null)
            {
                _status.Text = Strings.Get("Stage_LayoutUnreachable");
            }
        }

        /// <summary>
        /// Arms or disarms the global pedal hook. During a screen check, or once disposed, the hook
        /// is turned off with no callback. Otherwise it is live only while on air and when the
        /// layout enables the pedal.
        /// </summary>
        private void SyncPedal()
        {
            if (ScreenCheckSession.IsActive || IsDisposed)
            {
                StagePedalHook.SetLive(false, _layouts.ProfileOrNull, null, IntPtr.Zero);
                return;
            }
            StageLayoutProfile layout = ActiveLayout();
            // A changed debounce setting starts a fresh gate.
            if (_pedalGate.Enabled != layout.Debounce || _pedalGate.QuietMs != layout.DebounceMs)
            {
                // The gate is replaced only when the enable flag or the quiet time changed. With
                // unchanged settings, the same gate and whatever it remembers about recent presses
                // are kept.
                _pedalGate = new StagePedalGate(layout.Debounce, layout.DebounceMs);
            }
            bool live = _onAir && layout.UsePedal;
            // Zero when the window has no handle yet, rather than forcing the handle to be created
            // here.
            IntPtr handle = IsHandleCreated ? Handle : IntPtr.Zero;
            StagePedalHook.SetLive(live, layout, live ? new Action<StagePedalPress>(OnPedal) : null, handle);
        }

        // The keyboard hook runs on its own thread, so it only hands the press over to the UI thread.
        private void OnPedal(StagePedalPress press)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            try
            {
                BeginInvoke(new Action(() => ApplyPedal(press)));
            }
            catch (InvalidOperationException)
            {
                // The window went away between the check and the call.
            }
        }

        /// <summary>
        /// `_pedalGate.Accept` filters each press by its virtual key and a millisecond tick.
        /// Accepted presses step the program forward or back with "pedal" as the source, after
        /// clearing any operator cover.
        /// </summary>
        private void ApplyPedal(StagePedalPress press)
        {
            if (IsDisposed)
            {
                return;
            }
            if (!_pedalGate.Accept(press.VirtualKey, Environment.TickCount64))
            {
                return;
            }
            NoteOperatorOverride();
            LeaveOperatorCover();
            if (press.Forward)
            {
                _program?.NextBy("pedal");
            }
            else
            {
                _program?.PreviousBy("pedal");
            }
        }

        /// <summary>
        /// Repaints the live button in one of three states: paused shows Resume, on air shows
        /// Pause, off air shows Go Live with the save style. Every state re-syncs the pedal first,
        /// and Stop is enabled only while on air.
        /// </summary>
        private void PaintLiveButton()
        {
            SyncPedal();
            PaintLiveSign();
            _stop.Enabled = _onAir;
            if (_onAir && _paused)
            {
                _goLive.Text = Strings.Get("Presenter_Resume");
                UI.LorleVelToolTips.Set(_goLive, "Presenter_Resume_ToolTip", true);
                PaintInfo(_goLive);
                LayoutChrome();
                return;
            }
            if (_onAir)
            {
                _goLive.Text = Strings.Get("Presenter_Pause");
                UI.LorleVelToolTips.Set(_goLive, "Presenter_Pause_ToolTip", true);
                PaintInfo(_goLive);
                LayoutChrome();
                return;
            }
            _goLive.Text = Strings.Get("Presenter_GoLive");
            UI.LorleVelToolTips.Set(_goLive, "Presenter_GoLive_ToolTip", true);
            PaintSave(_goLive);
            LayoutChrome();
        }

        // Called after the service saves an item, so the open presenter picks the change up.
        internal static void RefreshItem(int index, PresenterLine line, bool pushOnAir = true)
        {
            FormPresenterService live = _live;
            if (live == null || live.IsDisposed || line == null)
            {
                return;
            }
            // Calls from another thread are posted to the UI thread, and `ApplyLine` runs there.
            if (live.InvokeRequired)
            {
                live.BeginInvoke(new Action(() => live.ApplyLine(index, line, pushOnAir)));
                return;
            }
            live.ApplyLine(index, line, pushOnAir);
        }

        /// <summary>
        /// Replaces one line after a save. The showing slide, on-air state and expanded item are
        /// read before the line is replaced and the list refilled. The deck watch is rebuilt
        /// because the line's paths may have changed. The stage is re-bound. The on-air item
        /// reloads at its slide, while a held push defers the program's content.
        /// </summary>
        private void ApplyLine(int index, PresenterLine line, bool pushOnAir = true)
        {
            if (index < 0 || index >= _lines.Count)
            {
                return;
            }
            int shownSlide = ShowingSlide(index);
            bool onAir = _onAir && _program != null && _program.ItemIndex == index;
            int openedItem = _order.ExpandedIndex;
            bool slidesWereOpen = openedItem == index;
            _lines[index] = line;
            NoteDelayChanged(index);
            // Cached slide thumbnails for the new model are dropped so they are drawn again from
            // the saved content.
            PresenterSlideThumbs.Forget(line.Model);
            SimpleFileLogger.LogInfo("Presenter item saved " + index.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                " mode " + (line.Model == null ? string.Empty : line.Model.Mode) + (pushOnAir ? string.Empty : " held"));
            FillList();
            ArmDeckWatch();
            BindStage();
            if (_program != null && _program.ItemIndex == index)
            {
                // The item on air reloads at the slide it is showing. A promotion from a planner search
                // does not reload here, the search Add is what puts it up.
                if (pushOnAir && onAir)
                {
                    _program.ReloadShowing(shownSlide);
                }
                else if (!pushOnAir)
                {
                    _program.DeferContent();
                }
            }

            // A search Add opens the promoted item, so the operator sees it arrive.
            if (!pushOnAir || slidesWereOpen)
            {
                OpenSlides(index, pushOnAir);
            }
            else if (openedItem >= 0 && openedItem < _lines.Count)
            {
                OpenSlides(openedItem);
            }
        }

        /// <summary>
        /// Returns 0 unless this item is the program's current item and a live output exists; a
        /// negative output slide index is clamped to 0.
        /// </summary>
        private int ShowingSlide(int index)
        {
            if (_program == null || _program.ItemIndex != index || LiveOutput == null)
            {
                return 0;
            }
            return Math.Max(0, LiveOutput.SlideIndex);
        }

        // Watches the folders that hold the opened decks and their .pdf files, so a save in the deck
        // editor is picked up here without anything being asked of it.
        private void ArmDeckWatch()
        {
            StopDeckWatch();
            Dictionary<string, byte> folders = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase);
            foreach (PresenterLine line in _lines)
            {
                NoteDeckFolder(folders, line.Model == null ? null : line.Model.Path);
                NoteDeckFolder(folders, line.Model == null ? null : line.Model.TimingPath);
                NoteDeckFolder(folders, SiblingPdf(line.Model == null ? null : line.Model.Path));
                NoteDeckFolder(folders, SiblingPdf(line.Model == null ? null : line.Model.TimingPath));
            }
            foreach (string folder in folders.Keys)
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                try
                {
                    FileSystemWatcher watcher = new FileSystemWatcher(folder)
                    {
                        NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
                        Filter = "*.*",
                        IncludeSubdirectories = false,
                        EnableRaisingEvents = true
                    };
                    watcher.Changed += OnDeckChanged;
                    watcher.Created += OnDeckChanged;
                    watcher.Renamed += OnDeckChanged;
                    _deckWatchers.Add(watcher);
                }
                catch (ArgumentException ex)
                {
                    // A folder can go away while the watch starts.
                    SimpleFileLogger.LogWarning("A presenter file watch could not start. " + ex.Message, null);
                }
                catch (IOException ex)
                {
                    SimpleFileLogger.LogWarning("A presenter file watch could not start. " + ex.Message, null);
                }
            }
        }

        /// <summary>
        /// Blank paths are ignored, as are paths with no folder part, for which `GetDirectoryName`
        /// returns null or empty.
        /// </summary>
        private static void NoteDeckFolder(Dictionary<string, byte> folders, string path)
        {
            string value = (path ?? string.Empty).Trim();
            if (value.Length == 0)
            {
                return;
            }
            string folder = Path.GetDirectoryName(value);
            if (!string.IsNullOrEmpty(folder))
            {
                folders[folder] = 1;
            }
        }

        /// <summary>
        /// For `Decks\Sunday.pptx` this returns `Decks\Sunday.pdf`; any path not ending in .pptx or
        /// .ppt gives empty.
        /// </summary>
        private static string SiblingPdf(string path)
        {
            string source = (path ?? string.Empty).Trim();
            if (!source.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) &&
                !source.EndsWith(".ppt", StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }
            return Path.ChangeExtension(source, ".pdf") ?? string.Empty;
        }

        /// <summary>
        /// Runs on a watcher thread. Names that are not .pptx, .ppt or .pdf are dropped there. The
        /// rest are posted to the UI thread, so `_deckChanges` and the timer are only touched on
        /// that thread.
        /// </summary>
        private void OnDeckChanged(object sender, FileSystemEventArgs args)
        {
            string full = args.FullPath ?? string.Empty;
            if (full.Length == 0)
            {
                return;
            }
            if (!full.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) &&
                !full.EndsWith(".ppt", StringComparison.OrdinalIgnoreCase) &&
                !full.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            try
            {
                BeginInvoke(new Action(() =>
                {
                    if (IsDisposed)
                    {
                        return;
                    }
                    _deckChanges.Add(full);
                    // Several writes arrive as one save, so the decks are looked at once quiet again.
                    _deckWatchTimer.Stop();
                    _deckWatchTimer.Start();
                }));
            }
            catch (InvalidOperationException)
            {
                // The window went away between the watcher and this call.
            }
        }

        /// <summary>
        /// Drains the queued paths: the set is copied and cleared before use. Each path that
        /// matches a line's deck is logged with its item index. Paths that match no line are
        /// ignored. A match refreshes with `reloadWhenFresh`, so slides redraw even when no PDF
        /// needs rendering.
        /// </summary>
        private void ApplyDeckChanges()
        {
            _deckWatchTimer.Stop();
            List<string> paths = new List<string>(_deckChanges);
            _deckChanges.Clear();
            bool any = false;
            foreach (string path in paths)
            {
                for (int i = 0; i < _lines.Count; i++)
                {
                    if (MatchesDeck(_lines[i].Model, path))
                    {
                        any = true;
                        SimpleFileLogger.LogInfo("Presenter file changed, item " + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + path +
                            " at " + DateTime.Now.ToString("HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }
            if (any)
            {
                RefreshDeckPdfs("watch", reloadWhenFresh: true);
            }
        }

        // Asks every opened deck whether its .pdf is stale and renders what needs it on a worker. The
        // watcher and the other checks all come here, so a save in the deck editor reaches the
        // presenter on its own.
        private void RefreshDeckPdfs(string reason, bool reloadWhenFresh)
        {
            if (IsDisposed || _lines.Count == 0)
            {
                return;
            }
            // One render at a time. A request that arrives meanwhile is folded into a single
            // repeat: reload requests are ORed together and the latest reason wins.
            // `FinishDeckPdf` replays it once the current render ends.
            if (_pdfBusy)
            {
                _pdfAgain = true;
                _pdfAgainReload |= reloadWhenFresh;
                _pdfAgainReason = reason;
                return;
            }
            IReadOnlyList<PresenterDeckCheck> checks = PresenterDeckRefresh.InspectAll(DeckPairs(), reason);
            bool stale = false;
            bool outOfDate = false;
            bool freshened = false;
            foreach (PresenterDeckCheck check in checks)
            {
                stale |= check.Regenerate;
                outOfDate |= check.CacheOlder;
                if (check.Pdf.Length != 0)
                {
                    // A PDF counts as freshened when its write time differs from the one seen
                    // last. The first sighting, stored as -1, does not count. For example, with a
                    // known time of 100 and 120 now, `freshened` is true, and 120 is stored for
                    // next time.
                    long seen = _seenPdfTicks.TryGetValue(check.Pdf, out long known) ? known : -1L;
                    if (seen >= 0 && seen != check.PdfTicks)
                    {
                        freshened = true;
                    }
                    _seenPdfTicks[check.Pdf] = check.PdfTicks;
                }
            }
            // When nothing needs rendering, slides are redrawn only if a reload was asked for, a
            // PDF changed on disk, or some check reports its cache older.
            if (!stale)
            {
                if (reloadWhenFresh || freshened || outOfDate)
                {
                    RedrawDeckSlides();
                }
                return;
            }
            // Both busy flags are set before the worker starts, and the status line reports the
            // update.
            _pdfBusy = true;
            _updatingSlides = true;
            _status.Text = Strings.Get("Presenter_UpdatingSlides");
            LayoutChrome();
            PresenterDeckRefresh.RegenerateAsync(checks, null, wrote =>
            {
                try
                {
                    BeginInvoke(new Action(() => FinishDeckPdf(wrote)));
                }
                catch (InvalidOperationException)
                {
                    // The window went away between the worker and this call.
                }
            });
        }

        /// <summary>
        /// Runs on the UI thread after the render. The busy flags are cleared even when disposed,
        /// so they never stay set. When something was written, the new PDF times are remembered so
        /// this render is not later taken for an outside change, and the slides redraw. Otherwise
        /// the program is only told to announce.
        /// </summary>
        private void FinishDeckPdf(bool wrote)
        {
            _pdfBusy = false;
            _updatingSlides = false;
            if (IsDisposed)
            {
                return;
            }
            if (wrote)
            {
                RememberPdfTicks();
                RedrawDeckSlides();
            }
            else if (_program != null)
            {
                _program.Announce();
            }
            if (!_pdfAgain)
            {
                return;
            }
            _pdfAgain = false;
            bool reload = _pdfAgainReload;
            _pdfAgainReload = false;
            // An empty stored reason falls back to "watch".
            string reason = _pdfAgainReason.Length == 0 ? "watch" : _pdfAgainReason;
            _pdfAgainReason = string.Empty;
            RefreshDeckPdfs(reason, reload);
        }

        /// <summary>
        /// Records the current write time of every existing deck PDF in `_seenPdfTicks`.
        /// </summary>
        private void RememberPdfTicks()
        {
            foreach ((string _, string pdf) in DeckPairs())
            {
                if (pdf.Length > 0 && File.Exists(pdf))
                {
                    _seenPdfTicks[pdf] = File.GetLastWriteTimeUtc(pdf).Ticks;
                }
            }
        }

        /// <summary>
        /// For each line backed by a PowerPoint deck, it drops the cached thumbnails and requests a
        /// new 336×189 thumbnail in the background. Each request is tagged with a fresh wave
        /// number, which is stored on `_order.ThumbWave` and handed back to `SetThumb` with the
        /// image. An on-air deck reloads at its showing slide, and an opened deck reopens.
        /// </summary>
        private void RedrawDeckSlides()
        {
            for (int i = 0; i < _lines.Count; i++)
            {
                WorshipPreviewModel model = _lines[i].Model;
                if (!IsPowerPointDeck(model))
                {
                    continue;
                }
                PresenterSlideThumbs.Forget(model);
                int shown = ShowingSlide(i);
                bool onAir = _onAir && _program != null && _program.ItemIndex == i;
                bool opened = _order.ExpandedIndex == i;
                _thumbWave++;
                int wave = _thumbWave;
                _order.ThumbWave = wave;
                // The loop index is copied so the callback sets the thumbnail of this line and not
                // of a later one.
                int captured = i;
                WorshipItemThumb.FillLater(model, 336, 189, wave, (readyWave, image) =>
                {
                    if (IsDisposed || !IsHandleCreated)
                    {
                        return;
                    }
                    try
                    {
                        BeginInvoke(new Action(() =>
                        {
                            if (!IsDisposed)
                            {
                                _order.SetThumb(captured, readyWave, image);
                            }
                        }));
                    }
                    catch (InvalidOperationException)
                    {
                        // The window went away between the fill and this call.
                    }
                });
                if (onAir && _program != null)
                {
                    _program.ReloadShowing(shown);
                }
                if (opened)
                {
                    OpenSlides(i);
                }
            }
        }

        /// <summary>
        /// Yields one pair per distinct PowerPoint path, compared case-insensitively. The PDF is
        /// the line's own path when that is already a .pdf; otherwise it is the sibling of the
        /// PowerPoint file.
        /// </summary>
        private List<(string Pptx, string Pdf)> DeckPairs()
        {
            List<(string, string)> pairs = new List<(string, string)>();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (PresenterLine line in _lines)
            {
                WorshipPreviewModel model = line.Model;
                if (model == null)
                {
                    continue;
                }
                string pptx = PowerPointPath(model);
                if (pptx.Length == 0 || !seen.Add(pptx))
                {
                    continue;
                }
                string pdf = (model.Path ?? string.Empty).EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                    ? model.Path ?? string.Empty
                    : SiblingPdf(pptx);
                pairs.Add((pptx, pdf));
            }
            return pairs;
        }

        // A line that has a PowerPoint deck behind it.
        private static bool IsPowerPointDeck(WorshipPreviewModel model)
        {
            return model != null && PowerPointPath(model).Length > 0;
        }

        /// <summary>
        /// The timing path wins over the main path when both are PowerPoint files; empty means the
        /// line has no deck.
        /// </summary>
        private static string PowerPointPath(WorshipPreviewModel model)
        {
            string timing = model.TimingPath ?? string.Empty;
            if (timing.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) ||
                timing.EndsWith(".ppt", StringComparison.OrdinalIgnoreCase))
            {
                return timing;
            }
            string path = model.Path ?? string.Empty;
            if (path.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) ||
                path.EndsWith(".ppt", StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }
            return string.Empty;
        }

        /// <summary>
        /// A changed file matches a line when it equals the line's path or timing path, or the
        /// sibling PDF of either one, ignoring case.
        /// </summary>
        private static bool MatchesDeck(WorshipPreviewModel model, string path)
        {
            if (model == null || path.Length == 0)
            {
                return false;
            }
            if (string.Equals(model.Path, path, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(model.TimingPath, path, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            string pdf = SiblingPdf(model.TimingPath);
            if (pdf.Length > 0 && string.Equals(pdf, path, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            pdf = SiblingPdf(model.Path);
            return pdf.Length > 0 && string.Equals(pdf, path, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stops the batching timer, then turns off and disposes each watcher before the list is
        /// emptied; queued paths in `_deckChanges` are kept.
        /// </summary>
        private void StopDeckWatch()
        {
            _deckWatchTimer.Stop();
            foreach (FileSystemWatcher watcher in _deckWatchers)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
            _deckWatchers.Clear();
        }

        // Commands from the order card's own menu: show goes live here, every other command is
        // handed to the planner.
        private void OnOrderCommand(int index, string command)
        {
            if (command == "show")
            {
                // A negative menu slide means the whole item was chosen: it goes live from slide 0
                // with fold set.
                bool whole = _order.MenuSlide < 0;
                GoLive(index, whole ? 0 : _order.MenuSlide, whole);
                return;
            }
            // Any other command is passed on only when the owner is a live `FormWorshipPlanner`;
            // otherwise it is dropped.
            FormWorshipPlanner planner = Owner as FormWorshipPlanner;
            if (planner != null && !planner.IsDisposed)
            {
                planner.HandleOrderCommand(index, command, this);
            }
        }

        // A caption preference changed, including while a show is on air. Recompute every label from
        // the current shared preference; a request before the handle exists waits for it.
        private void OnCreditDisplayChanged()
        {
            if (IsDisposed)
            {
                return;
            }
            if (!IsHandleCreated)
            {
                // Without a handle nothing can be posted, so the request is only recorded in
                // `_creditRefreshWaiting`.
                _creditRefreshWaiting = true;
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(OnCreditDisplayChanged));
                return;
            }
            _creditRefreshWaiting = false;
            // Reopening the expanded item redraws its slide labels. The monitors are refreshed
            // from the last cue only while on air and once a cue exists.
            int expanded = _order.ExpandedIndex;
            if (expanded >= 0)
            {
                OpenSlides(expanded);
            }
            if (_onAir && _lastCue != null)
            {
                RefreshMonitors(_lastCue);
            }
        }

    }
}
