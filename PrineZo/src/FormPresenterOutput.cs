/*
 * A projector output window: borderless, or a sizable frame when it is opened as a sample. Slide
 * content lives in a WorshipPreviewPane placed in the box given by PresenterPreviewFrame.Slide,
 * and its slide queries and events are forwarded under IStageSlideSource. Fill-docked black,
 * white, fallback and fade-picture layers sit over the pane. A lazily created PresenterCoverVeil
 * carries timed colour fades, driven by a 30 ms timer. The cover methods switch off the competing
 * layers before raising their own. Bare navigation keys raise next and previous requests for the
 * owner to act on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PrineZo;

internal sealed class FormPresenterOutput : Form, IStageSlideSource
{
    private readonly WorshipPreviewPane _pane;
    private readonly Panel _blackCover;
    private readonly Panel _whiteCover;
    private readonly PresenterSlideBoard _fallback;
    private readonly PictureBox _fadeFrame;
    private readonly System.Windows.Forms.Timer _fadeTimer;
    /// <summary>
    /// Created on the first ShowCoverSheet, reused for later fades, and disposed when the form
    /// closes.
    /// </summary>
    private PresenterCoverVeil? _cover;
    /// <summary>
    /// The veil strength last applied; 0 means hidden. RestackCover reuses it to re-place the veil
    /// after the form moves or resizes.
    /// </summary>
    private int _coverAlpha;
    private readonly bool _sample;
    private bool _windowed;
    /// <summary>
    /// Environment.TickCount64 when the current fade began; AdvanceFade turns the elapsed
    /// milliseconds into an alpha.
    /// </summary>
    private long _fadeStart;
    /// <summary>
    /// True when revealing: the computed alpha is inverted so the veil goes from solid to clear.
    /// </summary>
    private bool _fadeOut;
    private Color _fadeColor = Color.Black;
    /// <summary>
    /// Replaced by WorshipFadeItem.CoverLength on every FadeCover call.
    /// </summary>
    private int _fadeDuration = 800;

    public FormPresenterOutput() : this(sample: false)
    {
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EntryReason { get; set; } = "show";

    private FormPresenterOutput(bool sample) : base()
    {
        _sample = sample;
        Name = "FormPresenterOutput";
        Text = Strings.Get("Presenter_OutputTitle");
        Font = new Font("Segoe UI", 12f);
        BackColor = Color.Black;
        StartPosition = FormStartPosition.Manual;
        ShowInTaskbar = false;
        KeyPreview = true;

        _pane = new WorshipPreviewPane { Dock = DockStyle.None, Name = "ProjectorPreview" };
        _pane.UseOnProjector();
        // The pane's events are raised again with this form as the sender.
        _pane.SlidesChanged += (_, _) => SlidesChanged?.Invoke(this, EventArgs.Empty);
        _pane.CountdownFinished += (_, _) => CountdownFinished?.Invoke(this, EventArgs.Empty);
        _pane.CountdownTicked += (_, _) => CountdownTicked?.Invoke(this, EventArgs.Empty);
        _blackCover = new Panel { Name = "PanelProjectorBlack", Dock = DockStyle.Fill, BackColor = Color.Black, Visible = false };
        // White out has its own panel, separate from the black cover.
        _whiteCover = new Panel { Name = "PanelProjectorWhite", Dock = DockStyle.Fill, BackColor = Color.White, Visible = false };
        _fallback = new PresenterSlideBoard { Name = "BoardProjectorFallback", Dock = DockStyle.Fill, Visible = false };
        _fadeFrame = new PictureBox { Name = "PictureProjectorFade", Dock = DockStyle.Fill, BackColor = Color.Black, SizeMode = PictureBoxSizeMode.Zoom, Visible = false };
        _fadeTimer = new System.Windows.Forms.Timer { Interval = 30 };
        _fadeTimer.Tick += (_, _) => AdvanceFade();
        // The timer is stopped and disposed before the veil is released, so no Tick can reach a
        // disposed cover.
        FormClosed += (_, _) =>
        {
            _fadeTimer.Stop();
            _fadeTimer.Dispose();
            CancelFade();
            _cover?.Dispose();
            _cover = null;
        };

        // Controls added earlier sit higher in WinForms z-order, so the fade frame starts on top
        // and the pane at the bottom. BringToFront reorders them later.
        Controls.Add(_fadeFrame);
        Controls.Add(_fallback);
        Controls.Add(_whiteCover);
        Controls.Add(_blackCover);
        Controls.Add(_pane);

        if (sample)
        {
            FormBorderStyle = FormBorderStyle.Sizable;
            ClientSize = new Size(1100, 700);
        }
        else
        {
            FormBorderStyle = FormBorderStyle.None;
            ClientSize = new Size(960, 540);
        }

        PlaceLyricPage();
    }

    private void PlaceLyricPage()
    {
        if (_pane.IsDisposed)
            return;
        // Degenerate boxes under 2 pixels, for example from a minimized window, and unchanged
        // boxes are skipped, so the pane is not moved needlessly.
        var box = PresenterPreviewFrame.Slide(ClientRectangle);
        if (box.Width < 2 || box.Height < 2 || _pane.Bounds == box)
            return;
        _pane.Bounds = box;
    }

    public event EventHandler? NextRequested;
    public event EventHandler? PreviousRequested;
    public event EventHandler? SlidesChanged;

    public int SlideIndex => _pane.SlideIndex;
    public IReadOnlyList<string> TextSlides => _pane.TextSlides;
    public string CurrentSlideWords => _pane.CurrentSlideWords;
    public string CurrentSection => _pane.CurrentSection;
    public string SectionAt(int index) => _pane.SectionAt(index);
    public string StageChordsAt(int index) => _pane.StageChordsAt(index);
    public int SlideCount => _pane.SlideCount;
    public bool SlidesReady => _pane.SlidesReady;
    public bool Windowed => _windowed;

    internal static FormPresenterOutput OpenForScreenCheck()
    {
        var dialog = new FormPresenterOutput(sample: true);
        dialog.ShowLine(new WorshipPreviewModel
        {
            Mode = "lyrics",
            Kind = "song",
            Title = "Amazing Grace",
            Author = "John Newton",
            Ccli = "22025",
            Message = "Amazing grace, how sweet the sound\r\nThat saved a wretch like me."
        }, startAtEnd: false);
        return dialog;
    }

    /// <summary>
    /// Move and size the receiver. Fullscreen (windowed == false) fills the
    /// chosen monitor bounds and strips the frame. Windowed keeps a normal
    /// title bar / resize frame and uses windowBounds when they are large enough,
    /// else a fallback rect inside the working area.
    /// </summary>
    public void Place(Screen? screen, bool windowed, Rectangle windowBounds = default)
    {
        if (_sample)
            return; // sample board stays wherever the form was opened
        // Falls back to the primary screen and then to the first listed screen. With no screen at
        // all the window is left unplaced.
        var target = screen ?? Screen.PrimaryScreen;
        if (target is null && Screen.AllScreens is { Length: > 0 } all)
            target = all[0];
        if (target is null)
            return;

        StartPosition = FormStartPosition.Manual;
        WindowState = FormWindowState.Normal;
        _windowed = windowed;

        if (windowed)
        {
            FormBorderStyle = FormBorderStyle.Sizable;
            ShowInTaskbar = true;
            ControlBox = true;
            MinimizeBox = true;
            MaximizeBox = true;

            // Saved bounds are used only if they are at least 200x160.
            var rect = windowBounds.Width >= 200 && windowBounds.Height >= 160
                ? windowBounds
                : FallbackWindow(target.WorkingArea);
            // The minimum is capped both by 480x320 and by the chosen rect. A 1000x600 rect gives
            // 480x320, and a 300x200 rect gives 300x200, so the minimum never exceeds the bounds
            // being set.
            MinimumSize = new Size(
                Math.Min(480, Math.Max(200, rect.Width)),
                Math.Min(320, Math.Max(160, rect.Height)));
            Bounds = rect;
            return;
        }

        // The minimum is cleared so it cannot keep the window from matching the monitor bounds
        // exactly.
        MinimumSize = Size.Empty;
        ShowInTaskbar = false;
        MaximizeBox = false;
        MinimizeBox = false;
        FormBorderStyle = FormBorderStyle.None;
        Bounds = target.Bounds;
    }

    /// <summary>
    /// No usable saved window rect: open in the lower part of the working area,
    /// inset by a small margin.
    /// </summary>
    private static Rectangle FallbackWindow(Rectangle area)
    {
        // For a 1920x1040 area at the origin: margin = min(48, 104) = 48, width = 1824, height =
        // max(160, min(944, max(320, 520))) = 520, and y = max(48, 1040 - 520 - 48) = 472. The
        // window's bottom edge therefore sits one margin above the bottom of the area.
        var margin = Math.Min(48, Math.Max(0, Math.Min(area.Width, area.Height) / 10));
        var width = Math.Max(200, area.Width - margin * 2);
        var height = Math.Max(160, Math.Min(area.Height - margin * 2, Math.Max(320, area.Height / 2)));
        var y = area.Y + Math.Max(margin, area.Height - height - margin);
        return new Rectangle(area.X + margin, y, width, height);
    }

    public void ShowLine(WorshipPreviewModel model, bool startAtEnd)
    {
        // Only the black cover is dropped here; the white, fallback and fade layers keep their
        // state.
        _blackCover.Visible = false;
        _pane.Visible = true;
        _pane.EntryReason = EntryReason;
        _pane.ShowModel(model, startAtEnd);
    }

    public void PrimeNext(WorshipPreviewModel model)
    {
        _pane.Prime(model);
    }

    public void SetPlayback(bool running)
    {
        _pane.SetPlayback(running);
    }

    public void ShowSlide(int index)
    {
        _blackCover.Visible = false;
        _pane.Visible = true;
        _pane.ShowSlide(index);
    }

    public event EventHandler? CountdownFinished;
    public event EventHandler? CountdownTicked;
    public int CountdownSeconds => _pane.CountdownSeconds;
    public WorshipPreviewModel CountdownModel => _pane.CountdownModel;
    public bool StopLoopingDeck() => _pane.StopLoopingDeck();
    public bool TryStep(int delta) => _pane.TryStep(delta);
    public event EventHandler<int>? FadeAdvanced;

    public void SetBlack(bool on)
    {
        // Turning black on cancels any fade and hides the white and fallback layers first. Turning
        // it off only hides the black panel.
        if (on)
        {
            CancelFade();
            _whiteCover.Visible = false;
            HideFallbackCover();
        }
        _blackCover.Visible = on;
        if (on)
        {
            _pane.Visible = true;
            _blackCover.BringToFront();
        }
    }

    /// <summary>White out, separate from the black cover.</summary>
    public void ShowWhite(bool on)
    {
        if (on)
        {
            CancelFade();
            _blackCover.Visible = false;
            HideFallbackCover();
            _pane.Visible = true;
            _whiteCover.Visible = true;
            _whiteCover.BringToFront();
            return;
        }
        _whiteCover.Visible = false;
    }

    /// <summary>Fallback surface: plays a video file when one is given, else shows the picture and words.</summary>
    public void ShowFallback(bool on, string words, Image? picture, string? mediaPath = null, WorshipSlideLook? look = null)
    {
        // A running fade is cancelled even when the call only turns the fallback off.
        CancelFade();
        if (!on)
        {
            HideFallbackCover();
            return;
        }
        _blackCover.Visible = false;
        _whiteCover.Visible = false;
        _pane.Visible = true;
        var filePath = (mediaPath ?? string.Empty).Trim();
        // Video is used only when the trimmed path is non-empty, the file exists and
        // WorshipVideoRules accepts it. Otherwise the board shows the picture and words.
        if (filePath.Length > 0 && File.Exists(filePath) && WorshipVideoRules.IsVideoFile(filePath))
            _fallback.ShowVideo(filePath, words, look);
        else
            _fallback.ShowCover(picture, words, look);
        _fallback.Visible = true;
        _fallback.BringToFront();
    }

    private void HideFallbackCover()
    {
        _fallback.HideMedia();
        _fallback.Visible = false;
    }

    /// <summary>Fade a coloured veil over the output, or back out of it when revealing.</summary>
    public void FadeCover(Color color, int milliseconds, bool reveal)
    {
        // Any running fade and fade picture are dropped before the new fade's colour, length,
        // direction and start time are recorded.
        _fadeTimer.Stop();
        ReleaseFadePicture();
        _fadeColor = color;
        _fadeDuration = WorshipFadeItem.CoverLength(milliseconds);
        _fadeOut = reveal;
        _fadeStart = Environment.TickCount64;
        _blackCover.Visible = false;
        _whiteCover.Visible = false;
        HideFallbackCover();
        _pane.Visible = true;
        _fadeTimer.Start();
        // The first step runs right away, so the veil appears without waiting 30 ms for the first
        // tick.
        AdvanceFade();
    }

    /// <summary>Stop any fade and remove the coloured sheet.</summary>
    public void CancelFade()
    {
        _fadeTimer.Stop();
        HideCoverSheet();
        ReleaseFadePicture();
    }

    /// <summary>
    /// Place the coloured veil over the receiver with the given strength.
    /// </summary>
    private void ShowCoverSheet(Color color, int alpha)
    {
        _fadeColor = color;
        _coverAlpha = PresenterCover.Strength(alpha);
        _cover ??= new PresenterCoverVeil();
        // The veil is anchored to the form once its handle exists, and to the pane before that.
        Control anchor = IsHandleCreated ? this : _pane;
        _cover.Place(anchor, color, _coverAlpha);
    }
    private void HideCoverSheet()
    {
        _coverAlpha = 0;
        _cover?.HideCover();
    }

    private void ReleaseFadePicture()
    {
        _fadeFrame.Visible = false;
        // The picture is detached before it is disposed, so the PictureBox never holds a disposed
        // image.
        var previous = _fadeFrame.Image;
        _fadeFrame.Image = null;
        previous?.Dispose();
    }

    protected override void OnLocationChanged(EventArgs e)
    {
        base.OnLocationChanged(e);
        RestackCover();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        // The pane is re-boxed before base.OnSizeChanged raises SizeChanged.
        PlaceLyricPage();
        base.OnSizeChanged(e);
        RestackCover();
    }

    private void RestackCover()
    {
        // The veil is re-placed only while it is visible with a nonzero strength.
        if (_coverAlpha <= 0 || _cover is null || !_cover.Visible)
            return;
        ShowCoverSheet(_fadeColor, _coverAlpha);
    }

    private void AdvanceFade()
    {
        var alpha = PresenterFade.Alpha(Environment.TickCount64 - _fadeStart, _fadeDuration);
        // While revealing, an alpha of 64 gives a veil of 255 - 64 = 191.
        var coverAlpha = _fadeOut ? 255 - alpha : alpha;
        if (coverAlpha <= 0)
            HideCoverSheet();
        else
            ShowCoverSheet(_fadeColor, coverAlpha);
        // Listeners get the computed veil strength on every step, including 0.
        FadeAdvanced?.Invoke(this, coverAlpha);
        // The fade ends when the alpha reaches 255. After a reveal the sheet is also hidden.
        if (alpha < 255)
            return;
        _fadeTimer.Stop();
        if (_fadeOut)
            HideCoverSheet();
    }

    /// <summary>Clear the output: drop any fade, covers and fallback, and hide the slide pane.</summary>
    public void SetCleared(bool cleared)
    {
        // Clearing removes the fade, both covers and the fallback, then hides the pane.
        // Un-clearing only shows the pane again.
        if (cleared)
        {
            CancelFade();
            _blackCover.Visible = false;
            _whiteCover.Visible = false;
            HideFallbackCover();
        }
        _pane.Visible = !cleared;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // Only bare (unmodified) presses map to cue actions; otherwise leave
        // Ctrl/Alt-combined keys to WinForms and the OS.
        if ((keyData & Keys.Modifiers) == 0)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Space or Keys.Right or Keys.Down or Keys.PageDown:
                    NextRequested?.Invoke(this, EventArgs.Empty);
                    return true;
                case Keys.Left or Keys.Up or Keys.PageUp:
                    PreviousRequested?.Invoke(this, EventArgs.Empty);
                    return true;
                // Esc stops a looping deck; otherwise it closes only a windowed receiver.
                case Keys.Escape:
                    // Stopping a looping deck takes precedence over closing the window.
                    if (StopLoopingDeck())
                        return true;
                    if (_windowed)
                    {
                        Close();
                        return true;
                    }
                    // In fullscreen, an Escape that stops nothing goes on to base processing.
                    break;
            }
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }
}
