using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    // The operator's presenter screen: the service order, the going-live controls and readouts,
    // and auto-follow, which listens to the singing and moves the lyric slides along.
    internal sealed partial class FormPresenterService : Form, IPresenterSurface
    {
        // ---- The pill row: the fallback message plus the display fades. ----
        RockPillButton _fadeBlackTop, _fadeWhiteTop;
        RockPillButton _fallbackTop;
        // The follow pills.
        RockPillButton _autoFollowMaster;                      // the master switch for the whole set
        RockPillButton _autoReset;                             // start from the top again
        Label _followDelayLabel;                               // beside the master pill
        NumericUpDown _followDelaySeconds;                     // the global wait, saved with the master switch
        bool _loadingDelay;                                    // guard while reading the saved value
        System.Windows.Forms.Timer _followDelayTimer;          // counts the wait before a change
        FollowHold _pendingAdvance;                            // the detected advance waiting to cut
        PictureBox _liveSign;                                  // the red LIVE sign shown while on air
        Label _overrideLabel;                                  // beside the reset pill
        ComboBox _overrideMode;                                // what a button press while following means
        bool _loadingOverride;                                 // guard while reading the saved value
        PresenterFollowAudio _followAudio;                     // the microphone, open only while it should listen
        bool _advancingFollow;                                 // true while it is itself cutting the slide
        bool _followHold;                                      // paused by a button press while everything stays on air
        bool _followBusy;                                      // one transcription at a time per presenter
        byte[] _followPending;                                 // the chunk that arrived while one was being sent
        int _followPendingGeneration;                          // the listening round that made that chunk
        int _followGeneration;                                 // raised each time there is a fresh place to follow from
        PresenterLevelMeter _followMeter;                      // a moving level bar while the microphone listens
        Label _followState;                                    // whether following is on, listening, heard, paused
        Label _followHeard;                                    // the transcript just understood
        int _followLastLineMs;                                 // the line heard most recently
        bool _followLineSpent;                                 // a following line has already been joined after that line
        bool _followPaintCertain;                              // the outlined marker, not just the tint
        bool _followStripOpen;                                 // whether the song has its follow controls right now
        static FormPresenterService _live;
        bool _foldOnShow;

        // ---- Saved display choices. ----
        readonly string _choicePath;
        readonly string _stageChoicePath;
        readonly string _stageOpenPath;

        // ---- Display and message chrome. ----
        readonly Label _displayLabel;
        readonly ComboBox _displays;
        readonly Label _missing;
        readonly Label _windowNote;
        readonly Label _stageLabel;
        readonly ComboBox _stageDisplays;
        readonly RockPillButton _stageToggle;
        readonly Label _stageMissing;
        readonly TextBox _messageBox;
        readonly RockPillButton _showMessage, _clearMessage;

        // ---- Layout: the slides on the left, the service plan on the right. ----
        readonly WorshipOrderBoard _order;
        readonly Panel _slideWell;
        readonly Label _slideHint, _title;
        readonly Panel _splitter;              // drag handle between them
        int _orderColumnWidth;                 // the plan column's width
        bool _splitting;                       // true while the handle is being dragged
        int _splitDragX;                       // the handle's left edge when the drag began
        int _splitDragOrder;                   // the plan column's width when the drag began
        int _thumbWave;

        // ---- Going live / readouts. ----
        readonly RockPillButton _goLive, _stop, _previous, _next, _black, _clear, _close;
        readonly RockPillButton _fadeBlack, _fadeWhite, _fallback, _editFallback;
        readonly Label _liveLabel, _nextLabel, _fadeLabel;
        bool _onAir, _paused, _fading, _fadeReveal, _whiteHeld;
        bool _orderFadeHolding;                  // a song just came on under the fallback
        PresenterLine _orderFadeLine;            // which song
        readonly NumericUpDown _fadeSeconds;
        readonly PresenterSlideBoard _liveBoard, _nextBoard;
        readonly Label _status;
        readonly Label _backgroundNote;

        // ---- Playback state. ----
        List<PresenterLine> _lines;
        bool _fallbackOn;
        int _liveWave, _nextWave;
        Image _sharedNextPicture;
        PresenterSlideEventArgs _lastCue;
        bool _updatingSlides;
        bool _pdfBusy, _pdfAgain, _pdfAgainReload;

        // ---- The deck viewer. ----
        readonly System.Windows.Forms.Timer _deckWatchTimer;

        // ---- The resident program and face. ----
        PresenterProgram _program;
        FormPresenterOutput _output;
        FormStageDisplay _stage;
        bool _loadingDisplays;
        bool _missingSaved;

        // ---- Loading and the stage display. ----
        System.Windows.Forms.Timer _loadTimer;
        int _loadBusy;                                         // the loading spinner's tick when set, 0 when idle
        bool _stageMissingSaved;
        bool _sharingScreen;
        bool _syncing, _filling, _chromeReady;
        bool _creditRefreshWaiting;
        int _slideRequest;
        int _sharedDrawBusy;
        int _sharedDrawAgainSlide;          // the slide to pass again once that work has finished, 0 when it has not changed
        int _previewSlide;                  // the slide whose preview was sent, 0 when none
        bool _closingPresenter;
        DateTime? _serviceStart;            // this service's own start time

        // ---- Auto-follow and stage layouts. ----
        readonly string _serviceName;
        readonly StageLayoutFollow _layouts;   // which announcements layout each song wants
        readonly RockPillButton _stageLayout;  // swaps the stage's announcements layout by hand
        bool _layoutWarned;                    // one plan's missing layout is reported once

        // ---- Auto-follow chrome ----
        // One button is the whole switch for the set; a second says what to do when someone takes
        // control by hand while it is on.
        void LoadFollowChrome()
        {
            _followSettings = PresenterAutoFollowSettings.Load();
            _followSession.SetMaster(_followSettings.Master);
            // Any override setting other than one that normalizes to "pause" means switching the
            // song off. That maps to list index 1 for pause and 0 otherwise.
            _followSession.PauseOnOverride = PresenterAutoFollowOverride.Normalize(_followSettings.Override) == "pause";
            // This guard stops the programmatic selection from firing OverrideChanged while
            // loading.
            _loadingOverride = true;
            _overrideMode.SelectedIndex = _followSession.PauseOnOverride ? 1 : 0;
            _loadingOverride = false;
            PaintMasterButton();
            PaintLiveSign();

            _loadingDelay = true;
            // The saved value is clamped before it reaches the control, so a stored value outside
            // the allowed range cannot throw when set.
            _followDelaySeconds.Value = FollowAdvanceDelay.Clamp(_followSettings.AdvanceSeconds);
            _loadingDelay = false;
            _order.AutoFollowState = AutoFollowForRow;
            _order.AutoFollowToggled += ToggleSongFollow;
            _order.FollowDelayState = FollowDelayForRow;
            _order.FollowDelayEdited += SaveSongFollowDelay;
            PaintFollowStrip();
        }

        // The global wait was changed: save it and let a held advance that uses it pick up the new value.
        void GlobalDelayChanged()
        {
            // This guard stops the programmatic load of the saved value from saving it straight
            // back.
            if (_loadingDelay) return;
            _followSettings.AdvanceSeconds = FollowAdvanceDelay.Clamp((int)_followDelaySeconds.Value);
            PresenterAutoFollowSettings.Save(_followSettings);
            // A wait already counting down is recalculated only when it depends on the global
            // value. A song with its own wait is not affected.
            if (_pendingAdvance.Pending && _pendingAdvance.UsesGlobal) NoteDelayChanged(_pendingAdvance.Item);
        }

        (bool UseGlobal, int Seconds) FollowDelayForRow(int index)
            => index >= 0 && index < _lines.Count && _lines[index].FollowDelaySeconds.HasValue
                ? (false, FollowAdvanceDelay.Clamp(_lines[index].FollowDelaySeconds.Value))     // its own choice wins over the global
                : (true, FollowAdvanceDelay.Clamp(_followSettings.AdvanceSeconds));             // no own choice: show the global it will really use

        void SaveSongFollowDelay(int index, bool useGlobal, int seconds)
        {
            if (index < 0 || index >= _lines.Count) return;
            // If the plan window is open it owns this plan's saved copy, so the choice goes there.
            if (Owner is FormWorshipPlanner planner && !planner.IsDisposed)
            {
                planner.SetSongFollowDelay(index, useGlobal, seconds);
                return;
            }
            _lines[index] = CopyDelay(_lines[index], useGlobal, seconds);
            NoteDelayChanged(index);
        }

        static PresenterLine CopyDelay(PresenterLine line, bool useGlobal, int seconds)
        {
            // A new line is built rather than the old one changed, so the list entry is swapped
            // whole. Any field not listed here is not carried over to the copy.
            return new PresenterLine {
                Title = line.Title, Kind = line.Kind, Model = line.Model, TypeName = line.TypeName,
                Detail = line.Detail, Badge = line.Badge, BadgeBack = line.BadgeBack, BadgeFore = line.BadgeFore,
                Clock = line.Clock, Header = line.Header, ItemId = line.ItemId, PlanId = line.PlanId,
                // Choosing the global wait stores null, so the song then follows later changes to the
                // global value.
                FollowDelaySeconds = useGlobal ? null : FollowAdvanceDelay.Clamp(seconds) };
        }
        void ConfirmClose()
        {
            // A screen check is a rehearsal, so quitting it does not ask.
            if (ScreenCheckSession.IsActive) { Close(); return; }
            var answer = OwnedDialog.ShowMessage(this, Strings.Get("Presenter_CloseConfirm"),
                Strings.Get("Presenter_Window"), MessageBoxButtons.YesNo, MessageBoxIcon.None);
            if (answer != DialogResult.Yes) return;
            // This flag marks the stage display's closing as expected, and the stage's place is
            // saved first.
            _closingPresenter = true;                  // the stage closing with it is expected
            if (StageIsOpen()) RememberStage(open: true);
            Close();
        }

        void PaintLiveSign()
        {
            _liveSign.Visible = _onAir;
            if (!_onAir) return;
            _liveSign.Image = Properties.Resources.Live;
            _liveSign.BackColor = Color.Red;
            _liveSign.SizeMode = PictureBoxSizeMode.StretchImage;
        }

        void ToggleMasterFollow()
        {
            _followSession.SetMaster(!_followSession.Master);
            _followSettings.Master = _followSession.Master;
            PresenterAutoFollowSettings.Save(_followSettings);
            PaintMasterButton();
            RefreshSongSwitches();
            LayoutChrome();
            // Only turning following on produces warnings about a missing microphone or provider.
            if (_followSession.Master) WarnIfFollowUnready();
            BumpFollow();
            SyncFollow();
        }

        void PaintMasterButton()
        {
            bool on = _followSession.Master;
            _autoFollowMaster.Text = Strings.Get(on ? "Presenter_AutoFollowMasterOn" : "Presenter_AutoFollow");
            // Green is too light a background for white text, so the label turns black when on.
            _autoFollowMaster.ForeColor = on ? Color.Black : Color.White;   // green is too light for white type
            _autoFollowMaster.SetChromeFace(on ? Color.FromArgb(34, 197, 94) : Color.FromArgb(29, 78, 216));
        }

        void ResetSongFollow()
        {
            var keys = new List<string>();
            for (int i = 0; i < _lines.Count; i++)
                if (_lines[i].Kind == "song") keys.Add(SongKey(i));
            _followSession.Reset(keys);
            RefreshSongSwitches();
            BumpFollow();
            SyncFollow();
        }

        void OverrideChanged()
        {
            if (_loadingOverride) return;
            _followSession.PauseOnOverride = _overrideMode.SelectedIndex == 1;
            _followSettings.Override = _followSession.PauseOnOverride ? "pause" : "off";
            PresenterAutoFollowSettings.Save(_followSettings);
        }

        /// <summary>
        /// Rows outside the list report following as off.
        /// </summary>
        bool AutoFollowForRow(int index) => index >= 0 && index < _lines.Count && _followSession.IsOn(SongKey(index));

        void ToggleSongFollow(int index)
        {
            if (index < 0 || index >= _lines.Count) return;
            var key = SongKey(index);
            bool turnOn = !_followSession.IsOn(key);
            _followSession.SetSong(key, turnOn);
            _order.PaintAutoFollow(index, turnOn);
            BumpFollow();
            if (turnOn) WarnIfFollowUnready();
            SyncFollow();
        }

        void RefreshSongSwitches()
        {
            for (int i = 0; i < _lines.Count; i++)
                if (_lines[i].Kind == "song") _order.PaintAutoFollow(i, _followSession.IsOn(SongKey(i)));
        }

        string SongKey(int index)
        {
            // An index out of range gives an empty key, so callers need no extra check.
            if (index < 0 || index >= _lines.Count) return string.Empty;
            var line = _lines[index];
            return PresenterAutoFollowSession.Key(line.ItemId, index, line.Title);
        }

        // A button press while a song is following is an operator decision: it either holds following
        // for this song or switches the song off, depending on the chosen override mode.
        void NoteOperatorOverride()
        {
            // Returns at once while the feature itself is cutting the slide, so its own advance is
            // never treated as an operator decision.
            if (_advancingFollow || !_onAir || _program == null) return;
            int item = _program.ItemIndex;
            if (item < 0 || item >= _lines.Count || _lines[item].Kind != "song") return;
            string key = SongKey(item);
            if (!_followSession.IsOn(key)) return;                   // nothing was paying attention to this song

            // The override mode passed in decides between holding and switching off. The feature's
            // own advances were already filtered out above.
            var decision = FollowStep.OnOperatorStep(_advancingFollow, _onAir, true, true, _followSession.PauseOnOverride);
            if (decision.Hold)
            {
                // A hold closes the microphone but leaves the song's switch on, so a later cue
                // picks up listening again.
                _followHold = true;                                  // held, not switched off
                _followStateKey = "held";
                BumpFollow();                                        // a fresh listening round
                StopFollowAudio();
                PaintFollowStrip();
                return;
            }
            if (!decision.TurnSongOff) return;
            _followSession.SetSong(key, false);
            _order.PaintAutoFollow(item, false);
            // Switching the song off also raises the generation, so audio still in flight cannot
            // move the slides.
            BumpFollow();                                            // pending audio from this listening round must not act
            StopFollowAudio();                                       // the microphone closes while nothing is paying attention
            PaintFollowStrip();
        }

        // Starts a fresh listening round: nothing heard before this point counts any more.
        void BumpFollow()
        {
            CancelFollowDelay();                                    // a waiting advance no longer applies
            _followGeneration++;
            _heard.Clear();
            // A chunk parked during the previous round is discarded together with its generation.
            _followPending = null;                                 // audio from the previous listening round is older than this place
            _followPendingGeneration = 0;
            _followLatest = string.Empty;
            _followPaintLine = -1;
            _followExpectLine = -1;
            _followLastLineMs = 0;
            _followLineSpent = false;
            _followPaintCertain = false;
            // A hold survives a new listening round; only a new cue or the operator clears it.
            if (!string.Equals(_followStateKey, "held", StringComparison.Ordinal)) _followStateKey = "listening";
            _liveBoard.SetFollowMark(-1, false);
            // Raising the generation on the audio side as well means that bytes already captured
            // for the old round come back marked as old and are dropped.
            _followAudio?.Retire(_followGeneration);               // and so do the bytes of a request that has already left
            ClearSongComplete();
        }

        void ClearSongComplete()
        {
            _completion = FollowCompletion.None;
            if (!string.Equals(_followStateKey, "complete", StringComparison.Ordinal)) return;
            _followStateKey = "listening";
            _followPaintLine = -1;
            _followPaintCertain = false;
            _liveBoard.SetFollowMark(-1, false);
            PaintFollowStrip();
        }

        void RememberFollowPlace(PresenterCue current)
        {
            bool changed = current.ItemIndex != _followItem
                || current.SlideIndex != _followSlide;
            // A new round starts only when the item or slide really changed, so a repeated cue for
            // the same slide keeps what has been heard so far.
            if (changed) BumpFollow();
            // Any cue, even one for the same slide, ends an operator hold and clears the heard
            // text, so listening starts clean.
            if (_followHold)  // a new cue ends the hold
            {
                _followHold = false;
                _heard.Clear();
                _followLatest = string.Empty;
                _followExpectLine = -1;
                _followLastLineMs = 0;
                _followLineSpent = false;
                _followStateKey = "listening";
            }
            _followItem = current.ItemIndex;
            _followSlide = current.SlideIndex;
            PaintFollowStrip();
        }

        void WarnIfFollowUnready()
        {
            if (ScreenCheckSession.IsActive) return;  // no warnings during a screen check
            RefreshFollowKeys();                      // settings changed elsewhere count at once
            // With no microphone found, that warning alone is shown and the provider is not
            // checked.
            if (FollowDevice() < 0)
            {
                _status.Text = Strings.Get("Presenter_AutoFollowNoDevice");
                LayoutChrome();
                return;
            }
            var (choice, provider, _) = PresenterFollowSpeech.Current();
            if (!choice.Ready)
            {
                _status.Text = PresenterFollowSpeech.Sentence(choice, provider.DisplayName);
                LayoutChrome();
            }
        }

        void SyncFollow()
        {
            // When following should not run, the microphone is closed rather than left open.
            if (!ShouldFollow(out _, out _)) { StopFollowAudio(); PaintFollowStrip(); return; }
            // Only one microphone is kept open. An existing one is reused.
            if (_followAudio != null || !OperatingSystem.IsWindows()) { PaintFollowStrip(); return; }
            int device = FollowDevice();
            if (device < 0) { PaintFollowStrip(); return; }
            try { StartFollowDevice(device); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Auto-follow did not start listening. " + ex.Message, null);
                // A device that fails to start is disposed, leaving no half-open microphone
                // behind.
                StopFollowAudio();
            }
            PaintFollowStrip();
        }

        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        void StartFollowDevice(int device)
        {
            _followAudio = new PresenterFollowAudio();
            _followAudio.Level += OnFollowLevel;
            _followAudio.Chunk += OnFollowChunk;
            _followAudio.Start(device, 1000, 2500, _followGeneration);
        }

        void OnFollowLevel(int percent)
        {
            if (IsDisposed) return;
            // BeginInvoke throws InvalidOperationException when the window handle is gone during
            // closing. The level update is simply skipped.
            try { BeginInvoke(new Action(() => { if (!IsDisposed) _followMeter.SetLevel(percent); })); }
            catch (InvalidOperationException) { }
        }

        // Following counts only when everything is in place: a song's lyrics are on air, the switch is on
        // for that song, and a microphone and a ready speech provider are available.
        bool ShouldFollow(out int item, out int slide)
        {
            item = -1; slide = 0;
            // Any of these states means the words on the projector are not the ones being sung, so
            // nothing is sent to the speech service.
            bool heldWords = _paused                 // the presenter is stopped
                || _followHold                      // an operator decision is holding this song
                || _fading                          // a fade is in progress
                || _fallbackOn                      // the fallback covers the projector
                || _whiteHeld;                      // the white burst shows nothing
            bool noPicture = ScreenCheckSession.IsActive || !_onAir || _program == null
                || _program.IsBlack || _program.IsCleared;
            if (heldWords || noPicture) return false;
            item = _program.ItemIndex;
            if (item < 0 || item >= _lines.Count || _lines[item].Kind != "song") return false;   // only songs are followed
            if (!_followSession.IsOn(SongKey(item))) return false;

            // The microphone and provider are checked again on every call, so a change on the
            // settings tab takes effect without restarting the song.
            RefreshFollowKeys();                      // the settings are live while the song is already on display
            if (FollowDevice() < 0) return false;
            var (choice, _, _) = PresenterFollowSpeech.Current();
            if (!choice.Ready || !OperatingSystem.IsWindows()) return false;

            // The live slide is never reported below 0, even with no output or a negative index.
            slide = Math.Max(0, LiveOutput?.SlideIndex ?? 0);
            return true;
        }

        // The settings re-read so a change made on the settings tab counts at once, keeping this screen's own choices.
        void RefreshFollowKeys()
        {
            // The settings are reloaded from storage, but the master switch, override mode and
            // global wait are put back. Those belong to this screen and are saved from it, so a
            // reload must not undo them.
            var fresh = PresenterAutoFollowSettings.Load();
            bool master = _followSettings.Master;
            string mode = _followSettings.Override;
            int delay = _followSettings.AdvanceSeconds;
            _followSettings = fresh;
            _followSettings.Master = master;
            _followSettings.Override = mode;
            _followSettings.AdvanceSeconds = delay;
        }

        int FollowDevice()
        {
            if (!OperatingSystem.IsWindows()) return -1;
            var names = PresenterFollowAudio.DeviceNames();
            for (int i = 0; i < names.Count; i++)
                if (string.Equals(names[i], _followSettings.DeviceName, StringComparison.OrdinalIgnoreCase)) return i;
            return _followSettings.DeviceIndex >= 0 && _followSettings.DeviceIndex < names.Count
                ? _followSettings.DeviceIndex : -1;
        }

        void OnFollowChunk(byte[] pcm, int generation)
        {
            // Empty or null chunks are dropped before any work is queued onto the form's thread.
            if (IsDisposed || pcm == null || pcm.Length == 0) return;
            try { BeginInvoke(new Action(() => SendFollowChunk(pcm, generation))); }
            catch (InvalidOperationException) { }
        }

        async void SendFollowChunk(byte[] pcm, int generation)
        {
            // A chunk from an earlier listening round is dropped.
            if (!FollowEmittedChunk.BelongsTo(generation, _followGeneration)) return;
            // Only one transcription runs at a time. A chunk that arrives meanwhile is parked, and
            // a newer one replaces it, so at most one waits and it is always the most recent
            // audio.
            if (_followBusy) { _followPending = pcm; _followPendingGeneration = generation; return; }   // latest wins
            if (!ShouldFollow(out int item, out int slide)) return;
            // Once the end of the song has been recognized for this round, item and slide, further
            // audio is not transcribed.
            if (_completion.Holds(_followGeneration, item, slide, SongKey(item))) return;    // the end has been reached
            var captured = new FollowCapture { Generation = generation, Item = item, Slide = slide, SongKey = SongKey(item) };
            _followBusy = true;
            bool ok;
            string text, error;
            try
            {
                (ok, text, error) = await PresenterFollowSpeech.TranscribeAsync(PresenterCloudSpeech.WavFromPcm(pcm, 16000))
                    .ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Auto-follow could not match a slide. " + ex.Message, null);
                // A failed request still releases the busy flag, otherwise following would stall
                // for the rest of the song.
                ReleaseFollowChunk();
                return;
            }
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(() => ApplyHeardChunk(ok, text, error, captured))); }
                catch (InvalidOperationException) { ReleaseFollowChunk(); }
                return;
            }
            ApplyHeardChunk(ok, text, error, captured);
        }

        void ApplyHeardChunk(bool ok, string text, string error, FollowCapture captured)
        {
            try
            {
                if (!ok && error.Length > 0) SimpleFileLogger.LogWarning("Auto-follow speech: " + error, null);
                if (IsDisposed) return;                   // the presenter closed while the answer was still on its way
                bool still = ShouldFollow(out int nowItem, out int nowSlide);
                // The answer is checked against the place that was live when the audio was sent.
                // If the round, song or slide has changed, or following has stopped, the result is
                // thrown away and none of the heard state below is touched.
                if (!FollowResultGate.Accepts(captured, _followGeneration, nowItem, nowSlide, SongKey(nowItem), still)) return;

                var bodies = LyricBodies(captured.Item);
                var plan = FollowChunk.Apply(ok, text, error, bodies, LyricCards(captured.Item), captured.Slide,
                                             _heard.ToString(), _followExpectLine, _followLastLineMs, _followLineSpent);
                _heard.Clear();
                _heard.Append(plan.Heard);
                _followExpectLine = plan.ExpectLine;
                _followLastLineMs = plan.LastLineMilliseconds;
                _followLineSpent = plan.LineSpent;
                _followLatest = plan.Latest ?? string.Empty;
                _followStateKey = plan.State;
                // Only a confident match is marked on the live board. A tentative one leaves no
                // mark.
                _followPaintLine = plan.Certain ? plan.Line : -1;
                _followPaintCertain = plan.Certain && plan.Line >= 0;
                _liveBoard.SetFollowMark(_followPaintLine, _followPaintCertain);
                PaintFollowStrip();
                if (plan.Complete)
                {
                    // Reaching the end records the place and returns before any advance can be
                    // asked for.
                    _completion = FollowCompletion.Recognize(captured);
                    return;
                }
                // Only a forward move is acted on. A match at or behind the captured slide never
                // cuts backwards.
                if (plan.Advance && plan.Slide > captured.Slide) AskFollowAdvance(captured, plan.Slide);
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("Auto-follow could not match a slide. " + ex.Message, null); }
            finally { ReleaseFollowChunk(); }
        }

        void ReleaseFollowChunk()
        {
            _followBusy = false;
            var pending = _followPending;
            int pendingGeneration = _followPendingGeneration;
            _followPending = null;
            _followPendingGeneration = 0;
            // The parked chunk is sent only if it still belongs to the current listening round. A
            // chunk parked before a BumpFollow is dropped here instead of acting on a place that
            // has moved on.
            if (pending != null && !IsDisposed && FollowEmittedChunk.BelongsTo(pendingGeneration, _followGeneration)) SendFollowChunk(pending, pendingGeneration);
        }

        List<string> LyricBodies(int item)
        {
            var bodies = new List<string>();
            foreach (var face in Faces(item, true)) bodies.Add(face.Body ?? string.Empty);
            return bodies;
        }

        // Marks which slides are credit cards rather than lyrics.
        List<bool> LyricCards(int item)
        {
            var flags = new List<bool>();
            foreach (var face in Faces(item, true))
                flags.Add(SongCredits.Hides(face.Section, face.Body));
            return flags;
        }

        void AskFollowAdvance(FollowCapture captured, int target)
        {
            // The delay is read when the advance is asked for, so a setting changed in between counts.
            int delay = EffectiveDelay(captured.Item, out bool usesGlobal);
            var line = _lines[captured.Item];
            var candidate = new FollowHold(false, captured.Generation, line.PlanId, captured.Item, line.ItemId,
                captured.Slide, target, captured.SongKey ?? string.Empty, 0, 0, usesGlobal);
            var (hold, action) = FollowAdvanceHold.OnMatch(_pendingAdvance, candidate, delay,
                DateTime.UtcNow.Ticks, usesGlobal);
            ApplyHold(hold, action);
        }

        // The seconds the advance will wait at this moment: the song's own setting, or the saved global default.
        int EffectiveDelay(int item, out bool usesGlobal)
        {
            usesGlobal = true;
            int global = FollowAdvanceDelay.Clamp(_followSettings.AdvanceSeconds);
            // A song with its own value always uses it. Null means the song falls back to the
            // global wait.
            if (item >= 0 && item < _lines.Count && _lines[item].FollowDelaySeconds is int own)
            {
                usesGlobal = false;
                return FollowAdvanceDelay.Clamp(own);
            }
            return global;
        }

        // The saved value is replaceable while it is being counted: a song already in hand waits for the new wait too.
        void NoteDelayChanged(int index)
        {
            if (!_pendingAdvance.Pending || _pendingAdvance.Item != index) return;
            int delay = EffectiveDelay(index, out bool usesGlobal);
            var (hold, action) = FollowAdvanceHold.OnDelayEdited(_pendingAdvance, delay,
                DateTime.UtcNow.Ticks, usesGlobal);
            ApplyHold(hold, action);
        }

        // The decision belongs to FollowAdvanceHold; this only carries it out on the form's thread.
        void ApplyHold(FollowHold hold, FollowHoldAction action)
        {
            if (action == FollowHoldAction.Ignore) return;
            if (action == FollowHoldAction.Cancel) { CancelFollowDelay(); return; }
            if (action == FollowHoldAction.FireNow)
            {
                CancelFollowDelay();
                // A FireNow decision still goes through the same current-place check before
                // cutting.
                if (!hold.Pending || !HoldStillGood(hold)) return;
                CommitFollowAdvance(hold.Item, hold.Target);
                return;
            }
            _pendingAdvance = hold;
            long remaining = FollowAdvanceHold.DueTicks(hold.ArmedUtcTicks, hold.DelaySeconds) - DateTime.UtcNow.Ticks;
            // Worked numbers: a remaining 2.5 s gives 2500 ms, and 45 s is capped at 30000 ms. A
            // remaining time already past gives 1 ms. A tick before the due time just arms again
            // for the rest.
            int interval = (int)Math.Clamp(remaining / TimeSpan.TicksPerMillisecond, 1, 30_000);   // between 1 ms and 30 s; an early tick arms again
            if (_followDelayTimer == null) _followDelayTimer = new System.Windows.Forms.Timer();
            // Unsubscribing before subscribing keeps exactly one handler attached, however many
            // times the wait is armed. Otherwise one tick would commit the advance several times.
            _followDelayTimer.Tick -= OnFollowDelay;
            _followDelayTimer.Tick += OnFollowDelay;
            _followDelayTimer.Interval = Math.Max(1, interval);
            _followDelayTimer.Start();
        }

        void OnFollowDelay(object sender, EventArgs e)
        {
            // A Windows Forms timer repeats until stopped, so it is stopped first and each tick
            // decides afresh.
            _followDelayTimer?.Stop();
            var held = _pendingAdvance;
            if (!held.Pending) return;
            // The due time is checked against the clock, not trusted from the tick. A tick that
            // comes before the wait has fully passed re-arms instead of cutting.
            if (!FollowAdvanceHold.Due(held, DateTime.UtcNow.Ticks))
            {
                ApplyHold(held, FollowHoldAction.Arm);            // fired early: wait out the remaining part
                return;
            }
            CancelFollowDelay();
            // The hold is checked again at the moment of the cut, because the operator, the song
            // or the listening round may have changed during the wait.
            if (!HoldStillGood(held)) return;                    // the song or its listening round changed while it waited
            CommitFollowAdvance(held.Item, held.Target);
        }

        // The last guard, re-read at the moment of the cut rather than when the line was heard or when the wait began.
        bool HoldStillGood(FollowHold hold)
        {
            bool still = ShouldFollow(out int nowItem, out int nowSlide);
            // With no item live, an empty key and zero identifiers are compared, which cannot
            // match a real hold.
            string key = nowItem >= 0 ? SongKey(nowItem) : string.Empty;
            int nowItemId = nowItem >= 0 && nowItem < _lines.Count ? _lines[nowItem].ItemId : 0;
            int nowPlanId = nowItem >= 0 && nowItem < _lines.Count ? _lines[nowItem].PlanId : 0;
            return FollowAdvanceHold.StillCurrent(hold, _followGeneration, nowPlanId, nowItem, nowItemId,
                nowSlide, key, still);
        }

        void CancelFollowDelay()
        {
            _followDelayTimer?.Stop();
            _pendingAdvance = FollowHold.None;
        }

        void CommitFollowAdvance(int item, int slide)
        {
            _followPaintLine = -1;                  // the slide changes now, so the old outline goes
            _followPaintCertain = false;
            _followStateKey = "listening";
            _liveBoard.SetFollowMark(-1, false);
            AdvanceFollow(item, slide);
            PaintFollowStrip();
        }

        void AdvanceFollow(int item, int slide)
        {
            if (IsDisposed) return;                   // the operator may have closed the form while the listener was still answering
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(() => AdvanceFollow(item, slide))); }
                catch (InvalidOperationException) { }
                return;
            }
            if (_program == null) return;
            // This flag lets NoteOperatorOverride tell the feature's own ShowBy call apart from a
            // button press. Without it, every automatic advance would count as an override and
            // hold or switch off the song.
            _advancingFollow = true;                 // this is an advance of the feature itself, not an operator override
            _heard.Clear();                          // the next slide starts hearing on its own
            _followExpectLine = -1;                  // and there is no finished line to join on it yet
            _followLastLineMs = 0;
            _followLineSpent = false;
            try { _program.ShowBy(item, slide, "auto-follow"); }
            finally { _advancingFollow = false; }
        }

        void StopFollowAudio()
        {
            var audio = _followAudio;
            // The field is cleared before disposing, so anything that runs during disposal already
            // sees no microphone.
            _followAudio = null;
            _followPending = null;
            _followPendingGeneration = 0;
            audio?.Dispose();
            // The meter is set back to zero, so a closed microphone does not leave a stale level
            // showing.
            if (_followMeter != null && !_followMeter.IsDisposed) _followMeter.SetLevel(0);
        }

        bool FollowStripOpen()
        {
            if (_program == null || !_onAir) return false;
            int item = _program.ItemIndex;
            if (item < 0 || item >= _lines.Count || _lines[item].Kind != "song") return false;
            return _followSession.IsOn(SongKey(item));
        }

        void PlaceFollowStrip(int left, int top, int width)
        {
            // A closed strip is shrunk to nothing, so it takes no room in the layout.
            if (!_followStripOpen)
            {
                _followMeter.SetBounds(0, 0, 0, 0);
                _followState.SetBounds(0, 0, 0, 0);
                _followHeard.SetBounds(0, 0, 0, 0);
                return;
            }
            // The meter is a fifth of the width, kept between 140 and 220. For example, 1000 gives
            // 200, 500 gives 140 and 2000 gives 220.
            int meter = Math.Min(220, Math.Max(140, width / 5));
            _followMeter.SetBounds(left, top, meter, 40);
            _followState.SetBounds(left + meter + 8, top, Math.Max(80, width - meter - 8), 56);
            _followHeard.SetBounds(left, top + 60, width, 44);
            _followMeter.BringToFront();
            _followState.BringToFront();
            _followHeard.BringToFront();
        }

        void PaintFollowStrip()
        {
            if (_followState == null) return;
            bool open = FollowStripOpen();
            if (!open)
            {
                // With nothing to follow, any marker left on the live board is removed.
                _followPaintLine = -1;                // a marker with nothing to follow against has no business staying on screen
                _followPaintCertain = false;
                _liveBoard.SetFollowMark(-1, false);
            }
            string state = FollowStateSentence();
            string heard = _followLatest.Length == 0
                ? Strings.Get("Presenter_FollowHeardNone")
                : string.Format(CultureInfo.CurrentCulture, Strings.Get("Presenter_AutoFollowHeard"), _followLatest);
            // The chrome is laid out again only when visibility or text really changed, since
            // layout is the costly step.
            bool relayout = open != _followStripOpen
                || !string.Equals(_followState.Text, state, StringComparison.Ordinal)
                || !string.Equals(_followHeard.Text, heard, StringComparison.Ordinal);
            _followStripOpen = open;
            _followMeter.Visible = open;
            _followState.Visible = open;
            _followHeard.Visible = open;
            _followState.Text = state;
            _followHeard.Text = heard;
            _followState.BackColor = FollowStateColor();
            _followState.ForeColor = Color.Black;
            _followHeard.BackColor = Color.FromArgb(255, 210, 63);
            _followHeard.ForeColor = Color.Black;
            if (relayout) LayoutChrome();            // the band changes how tall the chrome has to be
        }
    }
}
