/*
 * Runs the operator's presenter window and keeps the one live instance in the static `_live`
 * field, so static callers (`Open`, `ReplaceLines`, `OnAirIndex`, `OnAirSlide`) reach it from
 * anywhere. Show, step, black and clear requests go to a projector window that `EnsureOutput`
 * creates when first needed and re-creates after it closes. `Reload` and `ApplyReplacement`
 * rebuild the `PresenterProgram`, the order cards and their slide counts from a new list of lines.
 * A fade item sets `_orderFadeHolding`, which blocks stepping and slide jumps until `FollowFade`
 * sees the projector's fade reach full cover and `FinishOrderFade` settles on white or black. The
 * placement methods decide whether the projector and stage share the operator's monitor, and if so
 * they split its working area between the windows.
 */
namespace PrineZo;

using System.Drawing;
using System.Drawing.Drawing2D;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

internal sealed partial class FormPresenterService : Form, IPresenterSurface
{
    /// <summary>
    /// Returns -1 when there is no live presenter, it is disposed, it is off air, or it has no
    /// program. Otherwise it returns the program's item index. `_live` is read into a local once,
    /// so every check and the final read use the same instance.
    /// </summary>
    internal static int OnAirIndex
    {
        get
        {
            var live = _live;
            if (live == null || live.IsDisposed || !live._onAir || live._program == null)
            {
                return -1;
            }
            return live._program.ItemIndex;
        }
    }

    /// <summary>
    /// Returns 0 when off air or when no projector exists, and clamps a negative projector index to
    /// 0. It reads the projector directly rather than the instance `SlideIndex`, so a held fade
    /// still reports the projector's own index here.
    /// </summary>
    internal static int OnAirSlide
    {
        get
        {
            var live = _live;
            if (live == null || live.IsDisposed || !live._onAir)
            {
                return 0;
            }
            return Math.Max(0, live.LiveOutput?.SlideIndex ?? 0);
        }
    }

    /// <summary>
    /// Does nothing when no live presenter exists. Called from another thread, it queues the work
    /// with `BeginInvoke` and returns before the replacement is applied.
    /// </summary>
    internal static void ReplaceLines(IReadOnlyList<PresenterLine> lines, int liveIndex, int slide,
                                       bool blank, DateTime? serviceStart)
    {
        var live = _live;
        if (live == null || live.IsDisposed)
        {
            return;
        }
        if (live.InvokeRequired)
        {
            live.BeginInvoke(new System.Action(() => live.ApplyReplacement(lines, liveIndex, slide, blank, serviceStart)));
            return;
        }
        live.ApplyReplacement(lines, liveIndex, slide, blank, serviceStart);
    }

    /// <summary>
    /// While a fade is held the index stays 0 and the count 1.
    /// </summary>
    public int SlideIndex => _orderFadeHolding ? 0 : LiveOutput?.SlideIndex ?? 0;

    /// <summary>
    /// While a fade is held, and when no projector exists, this reports one slide.
    /// </summary>
    public int SlideCount => _orderFadeHolding ? 1 : LiveOutput?.SlideCount ?? 1;

    /// <summary>
    /// This is false only when a projector exists and reports false. A held fade or a missing
    /// projector counts as ready, because `null != false` is true.
    /// </summary>
    public bool SlidesReady => _orderFadeHolding || LiveOutput?.SlidesReady != false;

    /// <summary>
    /// An open live instance is reused: it reloads with the new lines (`serviceName` is not used on
    /// that path), then it is shown if hidden or activated if already visible. Otherwise a new form
    /// is built with the default display choice paths and stored in `_live` before it is shown.
    /// Both paths schedule a clip library repair.
    /// </summary>
    internal static void Open(Form owner, IReadOnlyList<PresenterLine> lines, DateTime? serviceStart,
                              string serviceName = null)
    {
        if (_live != null && !_live.IsDisposed)
        {
            _live.Reload(lines, serviceStart);
            if (!_live.Visible)
            {
                OwnedDialog.ShowOwnedInFront(owner, _live);
            }
            else
            {
                _live.Activate();
            }
            ChosenClipLibrary.ScheduleRepair();
            return;
        }
        var opened = new FormPresenterService(lines, PresenterDisplayChoice.DefaultPath,
                                              StageDisplayChoice.DefaultPath, serviceStart, serviceName);
        opened.FormClosed += (_, _) =>
        {
            // A presenter that closes must not leave its clicker
            // consumed with no presenter behind it.
            StagePedalHook.SetLive(false);
            // Only clears `_live` if it still points at this form, so a later instance assigned in
            // the meantime is not lost.
            if (_live == opened)
            {
                _live = null;
            }
        };
        _live = opened;
        OwnedDialog.ShowOwnedInFront(owner, opened);
        ChosenClipLibrary.ScheduleRepair();
    }

    internal static FormPresenterService OpenForScreenCheck()
    {
        // The screen check uses choice files in the temp folder instead of the default paths, and
        // the service start is 11:00 today. The form is returned unshown; the caller shows it.
        var choice = Path.Combine(Path.GetTempPath(), "lorlevel-presenter-screen-check.json");
        var stageChoice = Path.Combine(Path.GetTempPath(), "lorlevel-stage-screen-check.json");
        var form = new FormPresenterService(SampleLines(), choice, stageChoice,
                                            DateTime.Today.AddHours(11));
        form.ShowSampleOnAir();
        return form;
    }

    /// <summary>
    /// Forces on-air state and paints the same sample verse, look and credit onto both the live and
    /// next boards. `OpenSlides(0)` runs only once a window handle exists. When this is called from
    /// `OpenForScreenCheck` before showing, no handle exists yet; `OnShown` calls this method again
    /// during a screen check, and the slides open then.
    /// </summary>
    void ShowSampleOnAir()
    {
        _onAir = true;
        PaintLiveButton();
        _nextWave++;
        using var portrait = SamplePortraitBackground();
        var look = new WorshipSlideLook
        {
            FontFamily = "Segoe UI",
            FontPoints = 64,
            FontColor = "#FFFFFF",
            BackgroundKind = "picture",
            Background = "sample-hills.png",
            Mask = 70
        };
        var credit = SongCreditStyle.Resolve(null);
        _liveBoard.ShowCover(portrait, "Amazing grace, how sweet the sound\r\nThat saved a wretch like me.",
                             look, null, null, new[]
        {
            "Amazing grace, how sweet the sound\r\nThat saved a wretch like me."
        }, "John Newton  ·  CCLI 22025", credit);
        _nextBoard.ShowCover(portrait, "Amazing grace, how sweet the sound\r\nThat saved a wretch like me.",
                             look, null, null, new[]
        {
            "Amazing grace, how sweet the sound\r\nThat saved a wretch like me."
        }, "John Newton  ·  CCLI 22025", credit);
        if (IsHandleCreated)
        {
            OpenSlides(0);
        }
    }

    /// <summary>
    /// Repaints only the next board with a different verse. The live board keeps what
    /// `ShowSampleOnAir` left on it.
    /// </summary>
    internal void ShowNextSampleForScreenshot()
    {
        _nextWave++;
        using var portrait = SamplePortraitBackground();
        var look = new WorshipSlideLook
        {
            FontFamily = "Segoe UI",
            FontPoints = 64,
            FontColor = "#FFFFFF",
            BackgroundKind = "picture",
            Background = "sample-hills.png",
            Mask = 70
        };
        var credit = SongCreditStyle.Resolve(null);
        _nextBoard.ShowCover(portrait, "I once was lost, but now am found\r\nWas blind, but now I see.",
                             look, null, null, [
            "I once was lost, but now am found\r\nWas blind, but now I see."
        ], "John Newton  ·  CCLI 22025", credit);
    }

    static Image SamplePortraitBackground()
    {
        // The bitmap is 360×960 with a 400-pixel band from y=280 to y=680 and a 180-pixel circle
        // whose left edge is at x=90. Because 90+90=180 is half of 360, the circle is centred
        // across the width. The caller owns the returned image and must dispose it.
        var image = new Bitmap(360, 960);
        using var g = Graphics.FromImage(image);
        g.Clear(Color.FromArgb(18, 42, 96));
        using (var band = new SolidBrush(Color.FromArgb(36, 122, 64)))
        {
            g.FillRectangle(band, 0, 280, image.Width, 400);
        }
        using var sun = new SolidBrush(Color.FromArgb(250, 204, 42));
        g.FillEllipse(sun, 90, 360, 180, 180);
        return image;
    }

    public bool TryStep(int delta)
    {
        // A deck that is only held under a fade does not step; stepping
        // would advance it silently and the next reveal would jump.
        if (_orderFadeHolding)
        {
            return false;
        }
        // Returns false when no projector exists; otherwise the projector decides whether the step
        // happened.
        var output = LiveOutput;
        return output != null && output.TryStep(delta);
    }

    /// <summary>
    /// Ignored during a screen check. Any earlier fade hold is dropped first, so showing a new item
    /// always abandons an unfinished held fade. Failures are logged and reported in the window note
    /// and status bar instead of being thrown.
    /// </summary>
    public void ShowItem(PresenterLine line, bool startAtEnd)
    {
        if (ScreenCheckSession.IsActive)
        {
            return;
        }
        _orderFadeHolding = false;
        _orderFadeLine = null;
        // A fade line is a cover, not a slide.
        if (WorshipFadeItem.IsKind(line.Kind) || line.Model.Mode == "fade")
        {
            ShowFadeItem(line);
            return;
        }
        try
        {
            var output = EnsureOutput();
            // The entry reason comes from the program's last entry, or "show" when there is no
            // program.
            output.EntryReason = _program?.LastEntry ?? "show";
            output.SetPlayback(!_paused);
            output.ShowLine(line.Model, startAtEnd);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not show a presenter item.", ex);
            ShowWindowNote("Presenter_SlideFailed");
            _status.Text = Strings.Get("Presenter_SlideFailed");
        }
    }

    /// <summary>
    /// A fade between elements. Off air the line is only shown; on air the
    /// projector and the stage fade to the chosen colour and the line is
    /// held until the fade is finished.
    /// </summary>
    void ShowFadeItem(PresenterLine line)
    {
        // The hold is set before anything can fail. The off-air branch and the catch block both
        // clear it again, so the flag stays raised only when a fade really starts.
        _orderFadeLine = line;
        _orderFadeHolding = true;
        var choice = WorshipFadeItem.FromModel(line.Model);
        try
        {
            var output = EnsureOutput();
            output.EntryReason = _program?.LastEntry ?? "show";
            output.SetPlayback(!_paused);
            if (!_onAir)
            {
                // Off air the line is shown as it is, with no fade.
                output.ShowLine(line.Model, false);
                _orderFadeHolding = false;
                _orderFadeLine = null;
                return;
            }
            // Before fading, any fallback paint and any held white are dropped, so the fade starts
            // from the current slide and not from a held cover.
            _fallbackOn = false;
            _whiteHeld = false;
            ClearFallbackPaint();
            output.ShowWhite(false);
            _fadeColor = choice.Color;
            // `_fadeReveal` false means a fade toward the colour, so `FollowFade` treats alpha
            // reaching 255 as the end.
            _fadeReveal = false;
            _fading = true;
            _status.Text = Strings.Get("Presenter_StatusFading");
            LayoutChrome();
            // The projector and the stage both fade to the colour.
            output.FadeCover(choice.Color, choice.Milliseconds, reveal: false);
            if (_stage != null && !_stage.IsDisposed)
            {
                _stage.BeginColorFade(choice.Color, choice.Milliseconds);
            }
        }
        catch (Exception ex)
        {
            _orderFadeHolding = false;
            _orderFadeLine = null;
            _fading = false;
            SimpleFileLogger.LogError("Could not fade to a color.", ex);
            ShowWindowNote("Presenter_SlideFailed");
            _status.Text = Strings.Get("Presenter_SlideFailed");
        }
    }

    /// <summary>
    /// Mirrors the projector's fade on the live board. When the fade has run its
    /// length, a held order fade is finished; a reveal drops the veil.
    /// </summary>
    void FollowFade(int alpha)
    {
        // Each alpha reported by the projector is applied to the live board's veil while `_fading`
        // is set. The test finishes a reveal once alpha is 0 or less and a cover once alpha is 255
        // or more. For example, a cover at alpha 254 returns early, and at 255 it proceeds.
        if (!_fading) return;
        _liveBoard.SetVeil(_fadeColor, alpha);
        if (_fadeReveal ? alpha > 0 : alpha < 255) return;
        _fading = false;
        // A held order fade goes to `FinishOrderFade`, which does its own layout, and the veil is
        // left in place under the solid colour.
        if (_orderFadeHolding) { FinishOrderFade(); return; }
        if (_fadeReveal) _liveBoard.ClearVeil();
        LayoutChrome();
    }

    /// <summary>
    /// Ends a held fade: the line goes up under the cover, then white is
    /// held or the program holds black.
    /// </summary>
    void FinishOrderFade()
    {
        // The line is captured before the hold flags are cleared. Once cleared, stepping and slide
        // jumps work again.
        var line = _orderFadeLine;
        _orderFadeHolding = false;
        _orderFadeLine = null;
        // The element's own look underneath the cover.
        if (line?.Model != null)
        {
            try
            {
                LiveOutput?.ShowLine(line.Model, false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not hold a fade color.", ex);
            }
        }
        // Colours are compared with `ToArgb` because `Color` equality also compares names, so
        // `Color.White` and an unnamed 255,255,255 would otherwise differ. Any colour other than
        // white, a red fade for example, ends as black on the live board, with the program holding
        // black.
        if (_fadeColor.ToArgb() == Color.White.ToArgb())
        {
            _whiteHeld = true;
            _liveBoard.ShowSolid(Color.White);
            LiveOutput?.ShowWhite(true);
            _status.Text = Strings.Get("Presenter_StatusWhite");
        }
        else
        {
            _liveBoard.ShowSolid(Color.Black);
            _program?.HoldBlack();
        }
        if (_stage != null && !_stage.IsDisposed)
        {
            _stage.FinishColorFade();
        }
        LayoutChrome();
    }

    public void ShowSlide(int index)
    {
        // Ignored while a fade is held, so the projector cannot move under the cover, and during a
        // screen check.
        if (_orderFadeHolding || ScreenCheckSession.IsActive)
        {
            return;
        }
        try
        {
            EnsureOutput().ShowSlide(index);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not show a presenter slide.", ex);
            ShowWindowNote("Presenter_SlideFailed");
            _status.Text = Strings.Get("Presenter_SlideFailed");
        }
    }

    /// <summary>
    /// Creates the projector if it is missing. Failures are reported as output failures, not slide
    /// failures.
    /// </summary>
    public void SetBlack(bool on)
    {
        if (ScreenCheckSession.IsActive)
        {
            return;
        }
        try
        {
            EnsureOutput().SetBlack(on);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not black the projector.", ex);
            ShowWindowNote("Presenter_OutputFailed");
            _status.Text = Strings.Get("Presenter_OutputFailed");
        }
    }

    /// <summary>
    /// Works like `SetBlack`: it creates the projector if needed, does nothing during a screen
    /// check, and reports output failures.
    /// </summary>
    public void SetCleared(bool cleared)
    {
        if (ScreenCheckSession.IsActive)
        {
            return;
        }
        try
        {
            EnsureOutput().SetCleared(cleared);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not clear the projector.", ex);
            ShowWindowNote("Presenter_OutputFailed");
            _status.Text = Strings.Get("Presenter_OutputFailed");
        }
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        try
        {
        // Loads the stored lines only when no program has been built yet.
        if (_program == null)
        {
            Reload(_lines, _serviceStart);
        }
        OpenWide();
        // During a screen check the sample is painted again now that a handle exists, so its
        // slides can open. The stage is not restored in that case.
        if (ScreenCheckSession.IsActive)
        {
            ShowSampleOnAir();
        }
        else
        {
            LayoutChrome();
            RestoreStage();
        }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not start the presenter.", ex);
            ShowWindowNote("Presenter_OpenFailed");
            _status.Text = Strings.Get("Presenter_OpenFailed");
            LayoutChrome();
        }
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        // Nothing is refreshed before a program exists. After that, every activation refreshes the
        // owning planner's deck status, if the owner is a planner, and re-reads the deck PDFs with
        // reload set to false.
        if (_program == null || IsDisposed)
        {
            return;
        }
        // Coming to the front refreshes the planner's deck status and
        // re-reads the decks' PDFs.
        if (Owner is FormWorshipPlanner planner && !planner.IsDisposed)
        {
            planner.RefreshDeckStatus("presenter-focus");
        }
        RefreshDeckPdfs("focus", false);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // Resize events can arrive before the chrome exists, so layout waits for `_chromeReady`.
        if (!_chromeReady)
        {
            return;
        }
        LayoutChrome();
    }

    /// <summary>
    /// Keys use the default handling until the chrome is ready.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        if (!_chromeReady)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }
        // Ctrl+B / Ctrl+W / Ctrl+F fade to black, fade to white and
        // toggle the fallback.
        if ((int)(keyData & Keys.Modifiers) == (int)Keys.Control
            && ActiveControl is not TextBoxBase)
        {
            var plain = keyData & Keys.KeyCode;
            if (plain == Keys.B)
            {
                FadeBlack();
                return true;
            }
            if (plain == Keys.W)
            {
                FadeWhite();
                return true;
            }
            if (plain == Keys.F)
            {
                ToggleFallback();
                return true;
            }
        }
        // From here on, only unmodified keys are handled, and never while a text box has focus or
        // a display list is dropped down.
        if (ActiveControl is TextBoxBase || _displays.DroppedDown || _stageDisplays.DroppedDown
            || (keyData & Keys.Modifiers) != Keys.None)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }
        var key = keyData & Keys.KeyCode;
        // Up and down browse the order while the list has focus.
        if ((key == Keys.Up || key == Keys.Down) && OrderListFocused())
        {
            _order.NudgeBrowse(key == Keys.Down ? 1 : -1);
            return true;
        }
        if (key is Keys.Right or Keys.PageDown or Keys.Space or Keys.Down)
        {
            StepNext();
            return true;
        }
        if (key is Keys.Left or Keys.PageUp or Keys.Up)
        {
            StepPrevious();
            return true;
        }
        // Esc stops a looping deck, or closes a windowed projector.
        if (key == Keys.Escape && _output != null && !_output.IsDisposed)
        {
            if (_output.StopLoopingDeck())
            {
                return true;
            }
            if (_output.Windowed)
            {
                _output.Close();
                return true;
            }
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// The projector window, or null once it is gone.
    /// </summary>
    FormPresenterOutput LiveOutput =>
        _output != null && !_output.IsDisposed ? _output : null;

    /// <summary>
    /// Unlike `Reload`, this keeps the show on air when it can. The old program's `SlideChanged`
    /// handler is removed first, so the discarded program no longer drives this form.
    /// </summary>
    void ApplyReplacement(IReadOnlyList<PresenterLine> lines, int liveIndex, int slide,
                          bool blank, DateTime? serviceStart)
    {
        ClearSongComplete();
        var wasOnAir = _onAir;
        if (_program != null)
        {
            _program.SlideChanged -= OnSlideChanged;
        }
        CancelFollowDelay();
        _serviceStart = serviceStart;
        _lines = new List<PresenterLine>(lines ?? Array.Empty<PresenterLine>());
        _program = new PresenterProgram(_lines, this);
        _program.SlideChanged += OnSlideChanged;
        FillList();
        ArmDeckWatch();
        BindStage();
        // The live item is kept only when the form was on air, the replacement is not blank, and
        // the index is in range. For example, with 5 lines a `liveIndex` of 5 fails the check and
        // the program holds instead. A negative slide is clamped to 0.
        var shouldKeepLive = wasOnAir && !blank && liveIndex >= 0 && liveIndex < _lines.Count;
        if (shouldKeepLive && _program != null)
        {
            _onAir = true;
            _program.Show(liveIndex, Math.Max(0, slide));
            if (!ScreenCheckSession.IsActive)
            {
                LiveOutput?.SetPlayback(!_paused);
            }
            PaintLiveButton();
            return;
        }
        // Going off air stops playback and the stage clocks. During a screen check, neither the
        // projector nor the stage is touched.
        if (wasOnAir)
        {
            _onAir = false;
            _paused = false;
            if (!ScreenCheckSession.IsActive)
            {
                LiveOutput?.SetPlayback(false);
                if (_stage != null && !_stage.IsDisposed)
                {
                    _stage.StopClocks();
                }
            }
        }
        _shownItem = -2;
        _program?.Hold();
        _order.ClearLive();
        PaintLiveButton();
    }

    /// <summary>
    /// Always ends off air and unpaused, with the program holding. The projector is created here
    /// except during a screen check, and the PDFs and backgrounds are queued for refresh.
    /// </summary>
    void Reload(IReadOnlyList<PresenterLine> lines, DateTime? serviceStart)
    {
        ClearSongComplete();
        if (_program != null)
        {
            _program.SlideChanged -= OnSlideChanged;
        }
        CancelFollowDelay();
        _serviceStart = serviceStart;
        _lines = new List<PresenterLine>(lines ?? Array.Empty<PresenterLine>());
        _onAir = false;
        _paused = false;
        PaintLiveButton();
        // `FillList` runs before the new program is assigned, so the live index it reads comes
        // from the previous program, or is -1 on the first load.
        FillList();
        _program = new PresenterProgram(_lines, this);
        _program.SlideChanged += OnSlideChanged;
        if (!ScreenCheckSession.IsActive)
        {
            EnsureOutput();
        }
        _program.Hold();
        ArmDeckWatch();
        BindStage();
        LayoutChrome();
        RefreshDeckPdfs("open", reloadWhenFresh: false);
        QueueBackgroundFetch();
    }

    /// <summary>
    /// The order as cards, with quick previews first and full ones
    /// painted later.
    /// </summary>
    void FillList()
    {
        // `_filling` stays raised while the cards are rebuilt. The thumb wave is bumped and given
        // to the list, and each late preview is passed on with the wave it was requested under.
        _filling = true;
        _thumbWave++;
        var wave = _thumbWave;
        _order.ThumbWave = wave;
        var cards = new List<WorshipPlanCardModel>(_lines.Count);
        for (var index = 0; index < _lines.Count; index++)
        {
            var line = _lines[index];
            // A blank title or type name falls back to the line's kind.
            var title = (line.Title ?? string.Empty).Trim();
            if (title.Length == 0)
            {
                title = line.Kind ?? string.Empty;
            }
            var typeName = (line.TypeName ?? string.Empty).Trim();
            if (typeName.Length == 0)
            {
                typeName = line.Kind ?? string.Empty;
            }
            cards.Add(new WorshipPlanCardModel
            {
                Index = index,
                Kind = line.Kind ?? string.Empty,
                Header = line.Header,
                Time = line.Clock ?? string.Empty,
                TypeName = typeName,
                Title = title,
                Detail = line.Detail ?? string.Empty,
                Badge = line.Header ? string.Empty : line.Badge ?? string.Empty,
                BadgeBack = line.BadgeBack,
                BadgeFore = line.BadgeFore,
                // A quick preview now; the full one is painted later,
                // off the UI thread.
                Thumb = line.Header ? null : WorshipItemThumb.Quick(line.Model, 336, 189),
                Look = line.Model?.Look,
                FrameLabeler = frames => WorshipOrderBoard.FrameLabel(line, frames),
                PlayerLabeler = (frame, status) => WorshipOrderBoard.PlayerLabel(line, frame, status)
            });
        }
        // Header cards get no preview thumb and no badge.
        var liveIndex = _program?.ItemIndex ?? -1;
        _order.Bind(cards, liveIndex, _ => { }, _stage);
        // The full previews, handed to the list as they arrive.
        for (var itemIndex = 0; itemIndex < _lines.Count; itemIndex++)
        {
            if (_lines[itemIndex].Header)
            {
                continue;
            }
            var model = _lines[itemIndex].Model;
            // The loop variable is copied per iteration, so each callback writes to its own card
            // and not to the last index.
            var captured = itemIndex;
            WorshipItemThumb.FillLater(model, 336, 189, wave, (readyWave, image) =>
            {
                // Previews that arrive after the form is disposed or before its handle exists are
                // dropped. `InvalidOperationException` is swallowed for a handle that goes away
                // between this check and `BeginInvoke`.
                if (IsDisposed || !IsHandleCreated)
                {
                    return;
                }
                try
                {
                    BeginInvoke(new System.Action(() =>
                    {
                        if (!IsDisposed)
                        {
                            _order.SetThumb(captured, readyWave, image);
                        }
                    }));
                }
                catch (InvalidOperationException)
                {
                }
            });
        }
        // The slide count of each item.
        var counts = new List<int>(_lines.Count);
        // Slide counts are taken for every line, headers included, so the counts line up with the
        // card indexes.
        for (var index = 0; index < _lines.Count; index++)
        {
            counts.Add(Faces(index, true).Count);
        }
        _order.SetSlideCounts(counts);
        _filling = false;
    }

    void FillDisplays()
    {
        // `_loadingDisplays` keeps `DisplayChanged` from saving while the list is refilled.
        // `_displayIds` stays parallel to the list items.
        _loadingDisplays = true;
        _displays.Items.Clear();
        _displayIds.Clear();
        var saved = ScreenCheckSession.IsActive ? string.Empty : PresenterDisplayChoice.Load(_choicePath);
        // A screen check reads no saved choice. The empty string means nothing counts as missing.
        _missingSaved = saved.Length > 0 && !WallDisplays.IsConnected(saved);
        _missing.Visible = _missingSaved;
        // A saved display that is not connected gets a placeholder row at index 0 holding its id.
        if (_missingSaved)
        {
            _displays.Items.Add(Strings.Get("Presenter_SavedMissing"));
            _displayIds.Add(saved);
        }
        // With the saved display missing, the primary screen's row is preselected. If no row
        // matches, index 0 stays selected, which is the placeholder when one was added.
        var savedScreen = _missingSaved ? Screen.PrimaryScreen : WallDisplays.ScreenFor(saved);
        var selected = 0;
        var connected = WallDisplays.Connected();
        for (var index = 0; index < connected.Count; index++)
        {
            var display = connected[index];
            _displays.Items.Add(display.ListText);
            _displayIds.Add(display.Id);
            if (savedScreen != null && display.Screen == savedScreen)
            {
                selected = _displays.Items.Count - 1;
            }
        }
        if (_displays.Items.Count > 0)
        {
            _displays.SelectedIndex = selected;
        }
        _loadingDisplays = false;
    }

    void DisplayChanged()
    {
        // Selections made while loading, or outside the id list, are ignored.
        if (_loadingDisplays || _displays.SelectedIndex < 0 || _displays.SelectedIndex >= _displayIds.Count)
        {
            return;
        }
        var id = _displayIds[_displays.SelectedIndex];
        var connected = WallDisplays.IsConnected(id);
        // Only connected displays are saved, so choosing the placeholder row never overwrites the
        // saved id, although the projector is still placed again.
        if (connected && !ScreenCheckSession.IsActive)
        {
            PresenterDisplayChoice.Save(id, _choicePath);
            _missingSaved = false;
            _missing.Visible = false;
        }
        if (_output != null && !_output.IsDisposed)
        {
            PlaceOutput(_output);
        }
        LayoutChrome();
    }

    /// <summary>
    /// The placeholder row, an out-of-range selection, and an id with no screen all resolve to the
    /// primary screen.
    /// </summary>
    Screen CurrentScreen()
    {
        if (_displays.SelectedIndex < 0 || _displays.SelectedIndex >= _displayIds.Count)
        {
            return Screen.PrimaryScreen;
        }
        if (_missingSaved && _displays.SelectedIndex == 0)
        {
            return Screen.PrimaryScreen;
        }
        return WallDisplays.ScreenFor(_displayIds[_displays.SelectedIndex]) ?? Screen.PrimaryScreen;
    }

    FormPresenterOutput EnsureOutput()
    {
        if (_output != null && !_output.IsDisposed)
        {
            return _output;
        }
        // Countdown end and the projector's next and previous requests all step the program
        // through this form.
        var created = new FormPresenterOutput();
        created.NextRequested += (_, _) => StepNext();
        created.PreviousRequested += (_, _) => StepPrevious();
        created.CountdownFinished += (_, _) => StepNext();
        created.CountdownTicked += (_, _) => MirrorCountdown();
        // Fades on the projector are followed here.
        created.FadeAdvanced += (_, alpha) => FollowFade(alpha);
        // When the projector's slides change, the program is told.
        created.SlidesChanged += (_, _) => _program?.OnSlidesChanged();
        created.FormClosed += (_, _) =>
        {
            // `_output` is cleared only if it still refers to this window, so a newer projector is
            // not forgotten. A note is shown only while the operator's screen is shared.
            if (_output == created)
            {
                _output = null;
            }
            if (!IsDisposed && _sharingScreen)
            {
                ShowWindowNote("Presenter_WindowClosed");
            }
        };
        // A failed first placement is logged and the window is still assigned and shown. It is
        // placed again after showing, so ownership and showing do not leave it out of place.
        try
        {
            PlaceOutput(created);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not place the projector window.", ex);
            ShowWindowNote("Presenter_OutputFailed");
            _status.Text = Strings.Get("Presenter_OutputFailed");
        }
        _output = created;
        try
        {
            // Shown owned by and in front of the presenter, then placed again.
            OwnedDialog.ShowOwnedInFront(this, created);
            PlaceOutput(created);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not show the projector window.", ex);
            ShowWindowNote("Presenter_OutputFailed");
            _status.Text = Strings.Get("Presenter_OutputFailed");
        }
        // The stage is handed the projector whether or not showing it succeeded.
        _stage?.UseSlides(created);
        return created;
    }

    void PlaceOutput(FormPresenterOutput output)
    {
        var screen = CurrentScreen() ?? Screen.PrimaryScreen;
        var shared = ShareWithOperator(screen);
        var windowed = StageIsWindowed();
        // On a shared monitor, the working area is split and the projector goes into the preview
        // rectangle. A windowed stage goes into its own rectangle, or the preview when that
        // rectangle is empty.
        if (shared)
        {
            ArrangeForSharedScreen(windowed, out var preview, out var stageBounds);
            output.Place(screen, true, preview);
            if (windowed && _stage != null)
            {
                _stage.Place(CurrentStageScreen(), true, stageBounds.IsEmpty ? preview : stageBounds);
            }
            var connected = ConnectedCount();
            // The note depends on the layout: windowed stage gives "SharedWindows", one monitor or
            // fewer gives "OneScreen", and otherwise "SameScreen".
            var message = windowed ? "Presenter_SharedWindows"
                : connected <= 1 ? "Presenter_OneScreen" : "Presenter_SameScreen";
            ShowWindowNote(message);
        }
        else
        {
            output.Place(screen, false);
            // Full size is restored only when leaving a shared layout, and not while the stage
            // window still needs the split.
            if (_sharingScreen && !windowed)
            {
                RestoreOperatorSize();
            }
            if (!windowed)
            {
                _windowNote.Visible = false;
                LayoutChrome();
            }
        }
    }

    /// <summary>
    /// Whether the stage window is open and shares the operator's screen.
    /// </summary>
    bool StageIsWindowed()
    {
        return _stage != null && !_stage.IsDisposed && _stage.Visible && ShareWithOperator(CurrentStageScreen());
    }

    /// <summary>
    /// The number of connected monitors, read again on every placement;
    /// 1 when they cannot be listed.
    /// </summary>
    static int ConnectedCount()
    {
        try
        {
            return WallDisplays.Connected().Count;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not list monitors for the presenter.", ex);
            return 1;
        }
    }

    /// <summary>
    /// Never shares during a screen check. An unknown operator screen, with no handle or a failed
    /// lookup, counts as the same screen. `PresenterScreenLayout.UseWindow` makes the final
    /// decision from that and the monitor count.
    /// </summary>
    bool ShareWithOperator(Screen target)
    {
        if (ScreenCheckSession.IsActive)
        {
            return false;
        }
        Screen current = null;
        try
        {
            if (IsHandleCreated)
            {
                current = Screen.FromControl(this);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the screen for the presenter list.", ex);
        }
        var same = target != null && current != null && target == current;
        return PresenterScreenLayout.UseWindow(ConnectedCount(), same || current == null);
    }

    /// <summary>
    /// With the stage included, the area is split three ways. Otherwise `stageBounds` is empty and
    /// callers fall back to the preview rectangle.
    /// </summary>
    void ArrangeForSharedScreen(bool includeStage, out Rectangle preview, out Rectangle stageBounds)
    {
        var area = OperatorWorkingArea();
        Rectangle service;
        if (includeStage)
        {
            PresenterScreenLayout.SplitThree(area, out service, out preview, out stageBounds);
        }
        else
        {
            PresenterScreenLayout.Split(area, out service, out preview);
            stageBounds = Rectangle.Empty;
        }
        ApplyServiceBounds(service);
    }

    Rectangle OperatorWorkingArea()
    {
        try
        {
            return DialogScreenHost.WorkingArea(this, this);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the working area for the presenter.", ex);
        }
        // When the working area cannot be read, the form's own bounds are used, or 1920×1080 if it
        // has no width yet.
        return Bounds.Width > 0 ? Bounds : new Rectangle(0, 0, 1920, 1080);
    }

    void ApplyServiceBounds(Rectangle service)
    {
        // A service rectangle under 80 pixels in either direction is ignored, and `_sharingScreen`
        // keeps its old value.
        if (service.Width < 80 || service.Height < 80)
        {
            return;
        }
        // The window is first returned to Normal state, because new bounds only show visibly in
        // that state.
        if (WindowState != FormWindowState.Normal)
        {
            WindowState = FormWindowState.Normal;
        }
        // The minimum size is clamped per axis: a 500×300 service rectangle gives a 500×300
        // minimum, and a 1000×900 rectangle gives 640×420.
        MinimumSize = new Size(Math.Max(200, Math.Min(640, service.Width)), Math.Max(160, Math.Min(420, service.Height)));
        StartPosition = FormStartPosition.Manual;
        Bounds = service;
        _sharingScreen = true;
    }

    void RestoreOperatorSize()
    {
        var area = OperatorWorkingArea();
        // The window is made 16 pixels smaller than the area, at least 640×480, but never larger
        // than the area. A 1280×720 area gives 1264×704, centred with 8 pixels each side and a
        // 960×640 minimum. A 600×400 area gives 600×400.
        var width = Math.Max(640, area.Width - 16);
        var height = Math.Max(480, area.Height - 16);
        if (width > area.Width)
        {
            width = Math.Max(1, area.Width);
        }
        if (height > area.Height)
        {
            height = Math.Max(1, area.Height);
        }
        MinimumSize = new Size(Math.Min(960, width), Math.Min(640, height));
        StartPosition = FormStartPosition.Manual;
        Bounds = new Rectangle(
            area.X + Math.Max(0, (area.Width - width) / 2),
            area.Y + Math.Max(0, (area.Height - height) / 2),
            width,
            height);
        _sharingScreen = false;
    }

    /// <summary>
    /// Nothing is resized during a screen check or while the screen is shared, so a split layout is
    /// not undone.
    /// </summary>
    void OpenWide()
    {
        if (ScreenCheckSession.IsActive || _sharingScreen)
        {
            return;
        }
        RestoreOperatorSize();
    }

    void PlaceStage(FormStageDisplay stage)
    {
        var screen = CurrentStageScreen();
        // When no stage screen can be found, the failure is logged and noted and nothing is
        // placed.
        if (screen == null)
        {
            SimpleFileLogger.LogWarning("The stage monitor could not be chosen.");
            ShowWindowNote("Presenter_StageFailed");
            return;
        }
        if (!ShareWithOperator(screen))
        {
            stage.Place(screen, false, Rectangle.Empty);
            return;
        }
        // The projector counts as windowed only when it is visible and also shares the operator's
        // screen. In that case both windows are rearranged, with the stage falling back to the
        // preview rectangle when its own is empty.
        var windowed = _output != null && !_output.IsDisposed && _output.Visible && ShareWithOperator(CurrentScreen());
        ArrangeForSharedScreen(windowed, out var preview, out var stageBounds);
        if (windowed && _output != null)
        {
            _output.Place(CurrentScreen(), true, preview);
            stage.Place(screen, true, stageBounds.IsEmpty ? preview : stageBounds);
        }
        else
        {
            stage.Place(screen, true, preview);
        }
        ShowWindowNote("Presenter_StageWindow");
    }

    /// <summary>
    /// Each note replaces the previous text and triggers a new layout, so the note's space is
    /// accounted for.
    /// </summary>
    void ShowWindowNote(string key)
    {
        _windowNote.Text = Strings.Get(key);
        _windowNote.Visible = true;
        LayoutChrome();
    }
}
