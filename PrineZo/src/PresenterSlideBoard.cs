/*
 * A WinForms control that paints a projected slide itself and, for a looping background video,
 * lays a WebView2 player over the slide rectangle. Each Show method resets its own fields, then
 * calls Invalidate so OnPaint can pick a branch, and SyncCover so a separate cover window tracks
 * the solid colour or veil. Video runs through PlayVideoAsync, guarded by the _videoWave counter:
 * each new request, hide or dispose bumps it, and an await that resumes under an older wave stops.
 * _videoBusy, _videoBlank and _videoRetire hold back blanking, releasing or reopening the player
 * until the last running decode settles. A still from RequestStill, guarded by _stillWave, stands
 * in when video is off or fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;

namespace PrineZo;

// The slide board a presenter computer draws itself: an image, words, a solid
// colour, a veil, a countdown, or a looping background video played in a
// webview, with a still of the video shown in its place when it cannot play.
internal sealed class PresenterSlideBoard : Control
{
    /// <summary>
    /// Owned bitmap. Each replacement disposes the previous one first, and ShowImage and ShowCover
    /// copy the caller's image into a new Bitmap, so the caller keeps ownership of what it passed
    /// in.
    /// </summary>
    private Image? _picture;
    private bool _hideCredit;
    private SongCreditStyle? _creditStyle;
    private WorshipSlideLook? _look;
    /// <summary>
    /// Shared body size in pixels. It is valid only while _measuredKey equals PixelKey of the
    /// current slide rectangle. Null means nothing has been measured yet.
    /// </summary>
    private float? _bodyPixels;
    private bool _solid;
    /// <summary>
    /// Kept in 0..255 by SetVeil. Zero means no veil, and ShowSolid resets it to zero.
    /// </summary>
    private int _veilAlpha;
    private PresenterCoverVeil? _cover;
    private Form? _coverHost;
    /// <summary>
    /// Re-entrancy guard for SyncCover; see there.
    /// </summary>
    private bool _syncingCover;
    private WebView2? _video;
    /// <summary>
    /// Generation of the wanted video. Play, HideMedia and Dispose each increment it, and a
    /// PlayVideoAsync started with an older value drops out at its next WaveWanted or VideoCurrent
    /// check.
    /// </summary>
    private int _videoWave;
    /// <summary>
    /// Number of PlayVideoAsync calls still running. While it is above zero, HideMedia and
    /// OnSurfacesDropped only set flags, and the last call to finish acts on them in its finally
    /// block.
    /// </summary>
    private int _videoBusy;
    /// <summary>
    /// Asks for the player to be released once the running decode settles. WaveWanted and
    /// VideoCurrent both treat it as a stop.
    /// </summary>
    private bool _videoRetire;
    /// <summary>
    /// Set by HideMedia and cleared by each new play, so a decode that settles after a hide blanks
    /// the player rather than showing it.
    /// </summary>
    private bool _videoBlank;
    /// <summary>
    /// Graphics session generation at the time the player was built; EnsureVideo discards a player
    /// whose generation no longer matches.
    /// </summary>
    private int _videoGeneration;
    private int _countdownSeconds;
    private bool _countdownStill;
    private bool _coverFit;
    /// <summary>
    /// Generation of the wanted still. RequestStill bumps it and disposes any frame that arrives
    /// for an older generation.
    /// </summary>
    private int _stillWave;
    /// <summary>
    /// True only while _followLine holds a line; SetFollowMark never keeps an uncertain mark.
    /// </summary>
    private bool _followCertain;
    private WorshipSlideLook? _operatorLook;
    private SongCreditStyle? _operatorCredits;
    private string _words = string.Empty;
    private string _caption = string.Empty;
    private string _credit = string.Empty;
    /// <summary>
    /// PixelKey that _bodyPixels was measured for; empty means none.
    /// </summary>
    private string _measuredKey = string.Empty;
    /// <summary>
    /// Bodies of all of the song's slides, used to measure one shared text size. CopyBodies drops
    /// empty entries and falls back to the slide's own words.
    /// </summary>
    private List<string> _songBodies = new List<string>();
    private Color _solidColor = Color.Black;
    private Color _veil = Color.Black;
    private string _videoPath = string.Empty;
    /// <summary>
    /// Path passed to WorshipPlaybackHold.Enter, or empty when no hold is taken. HoldPlayback and
    /// ReleasePlayback keep Enter and Leave paired one to one.
    /// </summary>
    private string _heldPlayback = string.Empty;
    /// <summary>
    /// Key of the look the video page was built with, or the literal "countdown" for the countdown
    /// page. ShowVideo and ShowCountdownVideo compare it before deciding to navigate again.
    /// </summary>
    private string _videoLookKey = string.Empty;
    /// <summary>
    /// Video to reopen once a running decode settles after OnSurfacesDropped; empty when nothing is
    /// pending.
    /// </summary>
    private string _reopenPath = string.Empty;
    private string _reopenKey = string.Empty;
    private string _countdownTitle = string.Empty;
    private string _countdownMessage = string.Empty;
    private string _countdownClock = string.Empty;
    private string _stillPath = string.Empty;
    /// <summary>
    /// -1 means no line is marked.
    /// </summary>
    private int _followLine = -1;
    /// <summary>
    /// Body the current follow mark belongs to. When the body changes, NoteFollowBody clears the
    /// mark.
    /// </summary>
    private string _markedBody = string.Empty;
    /// <summary>
    /// Lines remembered for the operator. DrawFollowMark uses them when the board has no words of
    /// its own; ShowCover and ShowVideo clear them.
    /// </summary>
    private string _operatorBody = string.Empty;
    private string _operatorCaption = string.Empty;
    private string _operatorCredit = string.Empty;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool PlayBackgroundVideo { get; set; } = true;

    public PresenterSlideBoard()
    {
        // Double-buffered user painting with ResizeRedraw, so the whole slide repaints on each
        // size change without flicker.
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        BackColor = Color.FromArgb(17, 24, 39);
        ForeColor = Color.White;
        // Static event; Dispose unsubscribes, otherwise the event would keep a disposed board
        // reachable and keep calling into it.
        PresenterVideoRecovery.SurfacesDropped += OnSurfacesDropped;
    }

    public void ShowImage(Image? image)
    {
        // HideMedia comes first so that pending video and still requests become stale and cannot
        // overwrite the new image when they finish.
        HideMedia();
        ClearStyle();
        _picture?.Dispose();
        _picture = image is null ? null : new Bitmap(image);
        _words = string.Empty;
        _coverFit = false;
        _solid = false;
        // An empty body clears any follow mark left from earlier words, unless the marked body was
        // already empty.
        NoteFollowBody(string.Empty);
        Invalidate();
        SyncCover();
    }

    public void ShowWords(string? words)
    {
        HideMedia();
        ClearStyle();
        _picture?.Dispose();
        _picture = null;
        _words = words ?? string.Empty;
        _coverFit = false;
        _solid = false;
        // A new body resets the follow mark; repeating the same words keeps it.
        NoteFollowBody(_words);
        Invalidate();
        SyncCover();
    }

    // Marks one heard line. A certain line also reaches the video page.
    public void SetFollowMark(int line, bool certain)
    {
        // Only a certain, non-negative line is kept; anything else collapses to none. Example:
        // SetFollowMark(3, false) gives held -1 and kept false, and if no mark was set the call
        // returns without a repaint.
        var held = certain && line >= 0 ? line : -1;
        var kept = held >= 0;
        if (held == _followLine && kept == _followCertain)
        {
            return;
        }
        _followLine = held;
        _followCertain = kept;
        Invalidate();
        // Has no effect unless a video page is loaded; the painted slide gets the mark through
        // Invalidate.
        PushVideoWords();
    }

    public void RememberOperatorLines(string? body, WorshipSlideLook? look, string? caption, string? credit, SongCreditStyle? creditStyle)
    {
        _operatorBody = body ?? string.Empty;
        _operatorLook = look;
        _operatorCaption = caption ?? string.Empty;
        _operatorCredit = credit ?? string.Empty;
        _operatorCredits = creditStyle;
        // Only the remembered operator lines change; _words stays, so a changed operator body
        // clears the mark without touching what the board shows.
        NoteFollowBody(_operatorBody);
        Invalidate();
    }

    public void ShowCover(
        Image? image,
        string words,
        WorshipSlideLook? look = null,
        string? caption = null,
        float? bodyPixels = null,
        IReadOnlyList<string>? songBodies = null,
        string? credit = null,
        SongCreditStyle? creditStyle = null)
    {
        // Unlike ShowImage, this keeps a full look, because the picture is painted as the
        // background behind the words.
        HideMedia();
        _picture?.Dispose();
        _picture = image is null ? null : new Bitmap(image);
        _words = words ?? string.Empty;
        _look = look;
        _caption = caption ?? string.Empty;
        _songBodies = CopyBodies(songBodies, _words);
        _credit = credit ?? string.Empty;
        _hideCredit = false;
        _creditStyle = creditStyle;
        _bodyPixels = bodyPixels;
        // When the caller passes a measured size, the key is stamped now so SharedPixels reuses
        // it. A later resize changes PixelKey, and paint then measures again.
        _measuredKey = bodyPixels.HasValue ? PixelKey(SlideBounds()) : string.Empty;
        _coverFit = true;
        _solid = false;
        // Cleared so that DrawFollowMark uses this slide's own words.
        _operatorBody = string.Empty;
        NoteFollowBody(_words);
        WorshipSlideHtml.LogApplied(Surface("still"), _look);
        Invalidate();
        SyncCover();
    }

    public void ShowVideo(
        string? path,
        string words,
        WorshipSlideLook? look = null,
        string? caption = null,
        IReadOnlyList<string>? songBodies = null,
        string? credit = null,
        SongCreditStyle? creditStyle = null,
        bool hideCredit = false)
    {
        // The text fields are set before anything else, because both the reuse path
        // (PushVideoWords) and a new page (VideoPage) read them from the fields.
        _words = words ?? string.Empty;
        _look = look;
        _caption = caption ?? string.Empty;
        _songBodies = CopyBodies(songBodies, _words);
        _credit = credit ?? string.Empty;
        _hideCredit = hideCredit;
        _creditStyle = creditStyle;
        _bodyPixels = null;
        _measuredKey = string.Empty;
        _solid = false;
        _operatorBody = string.Empty;
        NoteFollowBody(_words);

        var file = (path ?? string.Empty).Trim();
        // LookKey reads _creditStyle and _credit from the fields, so it must run after they are
        // assigned above for the key to reflect the new slide.
        var key = LookKey(look, _caption, _songBodies);
        // The player is reused only when video is on, the file is a valid video, it is the same
        // file (case-insensitive), the look key is identical and the player is alive.
        if (PlayBackgroundVideo &&
            file.Length > 0 && File.Exists(file) && WorshipVideoRules.IsVideoFile(file) &&
            string.Equals(_videoPath, file, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(_videoLookKey, key, StringComparison.Ordinal) &&
            _video != null && !_video.IsDisposed)
        {
            // The player already plays this file with this look; only the
            // words are pushed to the page.
            if (_video.CoreWebView2 != null)
            {
                PushVideoWords();
            }
            return;
        }
        // Drops the old picture and the still path so that a later ShowStill fetches again and no
        // stale frame shows under the player.
        _picture?.Dispose();
        _picture = null;
        _stillPath = string.Empty;
        Invalidate();
        SyncCover();
        // An empty, missing or non-video path stops media but leaves the words painted by the
        // control.
        if (file.Length == 0 || !File.Exists(file) || !WorshipVideoRules.IsVideoFile(file))
        {
            HideMedia();
            return;
        }
        if (!PlayBackgroundVideo)
        {
            ShowStill(file);
            return;
        }
        _videoPath = file;
        _videoLookKey = key;
        _videoBlank = false;
        // Pre-incrementing the wave makes any earlier PlayVideoAsync stale. The task is not
        // awaited, and its exceptions are handled inside.
        _ = PlayVideoAsync(file, ++_videoWave);
    }

    // A countdown over a video background plays that video, or shows its still
    // when background video is off; any other background is drawn as an image.
    public void ShowCountdown(WorshipPreviewModel? model, int seconds)
    {
        // Negative seconds count as zero.
        var remaining = Math.Max(0, seconds);
        var path = OnlineBackgroundFiles.PreferLocal(model?.Path);
        if (path.Length == 0 || !File.Exists(path))
        {
            // Falls back to the model's MissingPath when the main path is empty or the file is
            // absent.
            path = OnlineBackgroundFiles.PreferLocal(model?.MissingPath);
        }
        if (path.Length > 0 && File.Exists(path) && WorshipVideoRules.IsVideoFile(path))
        {
            if (!PlayBackgroundVideo)
            {
                ShowCountdownStill(path, model?.Title, model?.Message, remaining);
                return;
            }
            ShowCountdownVideo(path, model?.Title, model?.Message, WorshipLength.Format(remaining));
            return;
        }
        // Drawn at the board's size, at least 16 by 16. Disposing it after ShowImage is fine
        // because ShowImage keeps its own copy.
        using var graphic = WorshipCountdownSlide.Draw(model, remaining, Math.Max(16, Width), Math.Max(16, Height));
        ShowImage(graphic);
    }

    // The countdown's video plays underneath; once its page is loaded, later
    // seconds only update the clock rather than navigating again.
    private void ShowCountdownVideo(string path, string? title, string? message, string clock)
    {
        // Slide text and style are cleared so that nothing else paints beneath the countdown
        // player.
        _picture?.Dispose();
        _picture = null;
        _stillPath = string.Empty;
        _words = string.Empty;
        _look = null;
        _caption = string.Empty;
        _credit = string.Empty;
        _hideCredit = false;
        _creditStyle = null;
        _solid = false;
        // Remembered for the page the video plays under.
        _countdownTitle = title ?? string.Empty;
        _countdownMessage = message ?? string.Empty;
        _countdownClock = clock;
        Invalidate();
        SyncCover();
        // Same file and countdown page with a live player: only the clock text changes, so the
        // video is not restarted each second.
        if (string.Equals(_videoPath, path, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(_videoLookKey, "countdown", StringComparison.Ordinal) &&
            _video != null && !_video.IsDisposed)
        {
            if (_video.CoreWebView2 != null)
            {
                // With no core yet, the page is still being built, and VideoPage takes
                // _countdownClock as set above.
                PushCountdownClock(clock);
            }
            return;
        }
        _videoPath = path;
        _videoLookKey = "countdown";
        _videoBlank = false;
        _ = PlayVideoAsync(path, ++_videoWave);
    }

    // The new value only, never the whole page, so the underlying video keeps
    // playing while the seconds move.
    private void PushCountdownClock(string clock)
    {
        if (_video?.CoreWebView2 is not { } core)
        {
            return;
        }
        // JsonSerializer turns the clock into a quoted JavaScript string literal, escaping quotes
        // and backslashes, so the text cannot break out of the script.
        var script = "var c=document.getElementById('c');if(c)c.textContent=" +
            System.Text.Json.JsonSerializer.Serialize(clock) + ";";
        try
        {
            // The returned task is not awaited; only a synchronous InvalidOperationException is
            // caught here.
            core.ExecuteScriptAsync(script);
        }
        catch (InvalidOperationException)
        {
        }
    }

    public void HideMedia()
    {
        // Order matters: the playback hold is dropped, both waves are bumped so pending play and
        // still requests go stale, and the paths are cleared so the reuse checks in ShowVideo and
        // ShowStill fail.
        ReleasePlayback();
        _videoWave++;
        _stillWave++;
        _videoPath = string.Empty;
        _videoLookKey = string.Empty;
        _stillPath = string.Empty;
        _countdownStill = false;
        // Set now, so a decode still in flight blanks the player once it
        // settles.
        _videoBlank = true;
        if (_video == null || _video.IsDisposed)
        {
            return;
        }
        _video.Visible = false;
        // While a decode is running, the blanking is left to the finally block of PlayVideoAsync,
        // which sees _videoBlank.
        if (_videoBusy > 0)
        {
            return;
        }
        BlankVideo();
    }

    public void ShowSolid(Color color)
    {
        HideMedia();
        // A solid fill is painted by OnPaint and also by the cover at full alpha. The veil is
        // reset so that it does not come back on top.
        _solid = true;
        _solidColor = color;
        _veilAlpha = 0;
        Invalidate();
        SyncCover();
    }

    public void SetVeil(Color color, int alpha)
    {
        _solid = false;
        _veil = color;
        // Example: SetVeil(c, 300) stores 255, and SetVeil(c, -5) stores 0, which hides the cover.
        _veilAlpha = Math.Clamp(alpha, 0, 255);
        Invalidate();
        SyncCover();
    }

    public void ClearVeil()
    {
        _veilAlpha = 0;
        Invalidate();
        SyncCover();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        // The player is a child with fixed bounds, and the cover is a separate window, so both
        // must follow the size by hand.
        PlaceVideo();
        SyncCover();
    }

    protected override void OnLocationChanged(EventArgs e)
    {
        base.OnLocationChanged(e);
        SyncCover();
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        if (!Visible)
        {
            // The cover is its own window and does not hide with the board, so it is hidden
            // explicitly.
            _cover?.HideCover();
            return;
        }
        SyncCover();
    }

    protected override void OnParentChanged(EventArgs e)
    {
        base.OnParentChanged(e);
        // FindForm may now return a different form, so the move and size handlers are moved to it.
        HookCoverHost();
    }

    private void ShowStill(string path)
    {
        // A still that replaces a video hides the player, so the decode does
        // not keep running behind the image.
        if (_video != null)
        {
            HideMedia();
        }
        _countdownStill = false;
        // The still is painted cover-style and clipped to the slide rather than letterboxed.
        _coverFit = true;
        // The same path returns early, keeping the current picture or the request still in flight.
        if (string.Equals(_stillPath, path, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        WorshipSlideHtml.LogApplied(Surface("still"), _look);
        _picture?.Dispose();
        _picture = null;
        _stillPath = path;
        Invalidate();
        SyncCover();
        RequestStill(path);
    }

    // The countdown drawn over one still of its video. The still is kept
    // against the file and not fetched again for every second of the count.
    private void ShowCountdownStill(string path, string? title, string? message, int seconds)
    {
        if (_video != null)
        {
            HideMedia();
        }
        // This switches OnPaint to its countdown branch until HideMedia clears it.
        _countdownStill = true;
        _countdownTitle = title ?? string.Empty;
        _countdownMessage = message ?? string.Empty;
        _countdownClock = WorshipLength.Format(Math.Max(0, seconds));
        _countdownSeconds = Math.Max(0, seconds);
        _words = string.Empty;
        _look = null;
        // The frame is fetched only when the file changes, so each further second just repaints
        // the clock over the cached picture.
        if (!string.Equals(_stillPath, path, StringComparison.OrdinalIgnoreCase))
        {
            _picture?.Dispose();
            _picture = null;
            _stillPath = path;
            RequestStill(path);
        }
        Invalidate();
        SyncCover();
    }

    // A still that arrives after the slide changed or stopped is disposed, so
    // only the current answer remains.
    private async void RequestStill(string path)
    {
        // Bumping the wave makes every earlier request discard its result.
        var wave = ++_stillWave;
        var slide = SlideBounds();
        var wanted = PresenterVideoStill.FrameSize(slide.Size);
        Image? grabbed;
        try
        {
            // The longer side of the wanted frame size is passed as the size limit.
            // ConfigureAwait(true) resumes on the control's thread, so the checks and field writes
            // below run there.
            grabbed = await WorshipVideoFrame.TryGrabVisibleAsync(path, Math.Max(wanted.Width, wanted.Height))
                .ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A presenter still could not be read. " + ex.GetBaseException().Message);
            grabbed = null;
        }
        if (grabbed is null)
        {
            // A file whose frame could not be read may still have a cached
            // thumbnail. Either way the outcome is logged.
            grabbed = PresenterVideoRecovery.CachedThumb(path);
            SimpleFileLogger.LogWarning(grabbed is null
                ? Name + " has no still or thumbnail for " + path + "."
                : Name + " is using the cached thumbnail for " + path + ".");
        }
        // The result is dropped if the board was disposed, a newer request or a hide bumped the
        // wave, or the wanted still path changed.
        if (IsDisposed || wave != _stillWave ||
            !string.Equals(_stillPath, path, StringComparison.OrdinalIgnoreCase))
        {
            grabbed?.Dispose();
            return;
        }
        _picture?.Dispose();
        _picture = grabbed;
        Invalidate();
        SyncCover();
    }

    // Over the slide area, where the slide is painted.
    private void PlaceVideo()
    {
        if (_video == null || _video.IsDisposed)
        {
            return;
        }
        // Docking is turned off so that the explicit bounds hold and the player covers only the
        // slide area.
        _video.Dock = DockStyle.None;
        _video.Bounds = SlideBounds();
    }

    private Rectangle SlideBounds()
    {
        var client = ClientRectangle;
        if (OperatorLiveFrame)
        {
            // Inset the same way as the operator's live picture, so the red
            // frame fills the margin around the slide.
            client = PresenterDesk.LivePicture(client);
        }
        // The slide rectangle is shared by painting, the player bounds and the still size, so all
        // three line up.
        return PresenterPreviewFrame.Slide(client);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        PlaceVideo();
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // One frame that cannot be drawn is dropped, not left to crash. GDI+
        // raises ExternalException for a foreign image the way it raises
        // ArgumentException for an invalid one; OutOfMemory is what a large
        // image can leave GDI+ with.
        try
        {
            // Any other exception type still propagates.
            PaintSlide(e);
        }
        catch (Exception ex) when (ex is OutOfMemoryException or ArgumentException or ExternalException)
        {
        }
    }

    private void PaintSlide(PaintEventArgs e)
    {
        var bounds = ClientRectangle;
        // A client area under 2 pixels wide or high paints nothing at all.
        if (bounds.Width < 2 || bounds.Height < 2)
        {
            return;
        }
        // The same dark colour as BackColor and the player's default background, so the margins
        // match under the video.
        e.Graphics.Clear(Color.FromArgb(17, 24, 39));
        e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
        // Countdown still: the frame is painted cover-style and clipped, the countdown is drawn
        // over it (told whether a picture exists), then the veil and the operator frame are added.
        if (_countdownStill)
        {
            var inside = SlideBounds();
            if (_picture is not null)
            {
                var state = e.Graphics.Save();
                e.Graphics.SetClip(inside);
                PresenterHandoff.DrawCover(e.Graphics, _picture, inside);
                e.Graphics.Restore(state);
            }
            var model = new WorshipPreviewModel { Title = _countdownTitle, Message = _countdownMessage, Path = _stillPath };
            WorshipCountdownSlide.Paint(e.Graphics, inside, model, _countdownSeconds, _picture is not null);
            // The veil is painted here only when the cover window is not showing it, so it is
            // never applied twice.
            if (_veilAlpha > 0 && (_cover == null || !_cover.Visible))
            {
                using var wash = new SolidBrush(Color.FromArgb(_veilAlpha, _veil));
                e.Graphics.FillRectangle(wash, inside);
            }
            PaintOperatorFrame(e.Graphics);
            return;
        }
        if (_solid)
        {
            using var brush = new SolidBrush(_solidColor);
            e.Graphics.FillRectangle(brush, SlideBounds());
            PaintOperatorFrame(e.Graphics);
            return;
        }
        var inner = SlideBounds();
        // A caption or a shown credit counts as words even when the body is empty.
        var hasWords = _words.Trim().Length > 0 || _caption.Trim().Length > 0 || ShownCredit.Trim().Length > 0;
        // Measured before the branches, because both the text drawing and DrawFollowMark use the
        // same size.
        var pixels = SharedPixels(inner);
        // Branch order: picture with words is drawn as a full slide with background, picture alone
        // is either cover-fitted (stills) or letterboxed (plain images), and words alone are drawn
        // on the bare background.
        if (_picture is not null && hasWords)
        {
            WorshipSlideHtml.LogApplied(Surface("still"), _look);
            WorshipSlidePaint.Draw(e.Graphics, inner, _words, _caption, _look, _picture, pixels, ShownCredit, _creditStyle);
        }
        else if (_picture is not null && _coverFit)
        {
            var state = e.Graphics.Save();
            e.Graphics.SetClip(inner);
            PresenterHandoff.DrawCover(e.Graphics, _picture, inner);
            e.Graphics.Restore(state);
        }
        else if (_picture is not null)
        {
            DrawFit(e.Graphics, _picture, inner);
        }
        else if (hasWords)
        {
            WorshipSlideHtml.LogApplied(Surface("still"), _look);
            WorshipSlidePaint.Draw(e.Graphics, inner, _words, _caption, _look, null, pixels, ShownCredit, _creditStyle);
        }
        // Drawn after every branch, so a mark can sit over an image or a still when it is using
        // the operator's lines.
        DrawFollowMark(e.Graphics, inner, pixels);
        if (_veilAlpha > 0 && (_cover == null || !_cover.Visible))
        {
            using var wash = new SolidBrush(Color.FromArgb(_veilAlpha, _veil));
            e.Graphics.FillRectangle(wash, inner);
        }
        PaintOperatorFrame(e.Graphics);
    }

    // When set, the board is drawn as the operator's live picture: inset, and
    // framed by an 8-pixel red border.
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool OperatorLiveFrame { get; set; }

    private void PaintOperatorFrame(Graphics graphics)
    {
        if (!OperatorLiveFrame || Width < 4 || Height < 4)
        {
            return;
        }
        // Four 8-pixel strips along the control's edges; they overlap at the corners. Boards under
        // 4 pixels get no frame.
        var thickness = 8;
        using var red = new SolidBrush(Color.Red);
        graphics.FillRectangle(red, 0, 0, Width, thickness);
        graphics.FillRectangle(red, 0, Height - thickness, Width, thickness);
        graphics.FillRectangle(red, 0, 0, thickness, Height);
        graphics.FillRectangle(red, Width - thickness, 0, thickness, Height);
    }

    // The veil or solid colour is a separate cover placed over this board
    // only. The guard keeps a move of the cover from re-entering here.
    private void SyncCover()
    {
        // Placing the cover can move windows and raise the host's events, which call SyncCover
        // again; the flag stops that recursion.
        if (_syncingCover || IsDisposed)
        {
            return;
        }
        _syncingCover = true;
        try
        {
            SyncCoverCore();
        }
        finally
        {
            _syncingCover = false;
        }
    }

    private void SyncCoverCore()
    {
        HookCoverHost();
        // A solid fill is a fully opaque cover in the solid colour; otherwise the cover uses the
        // veil colour and alpha.
        var alpha = _solid ? 255 : _veilAlpha;
        var color = _solid ? _solidColor : _veil;
        // The cover is hidden when the alpha maps to Clear, before a window handle exists, or when
        // the board is too small.
        if (PresenterCover.Kind(alpha) == PresenterCoverKind.Clear
            || !IsHandleCreated
            || Width < 2
            || Height < 2)
        {
            _cover?.HideCover();
            return;
        }
        if (_cover == null || _cover.IsDisposed)
        {
            // Created lazily, and again whenever the earlier one was disposed.
            _cover = new PresenterCoverVeil();
        }
        _cover.Place(this, color, alpha);
    }

    private void HookCoverHost()
    {
        var host = FindForm();
        // Nothing is rehooked while the form stays the same, so handlers are not added twice.
        if (ReferenceEquals(host, _coverHost))
        {
            return;
        }
        if (_coverHost != null)
        {
            // Unhooking the old form stops it calling into this board and stops it keeping the
            // board reachable.
            _coverHost.LocationChanged -= CoverHostMoved;
            _coverHost.SizeChanged -= CoverHostMoved;
            _coverHost.VisibleChanged -= CoverHostMoved;
        }
        _coverHost = host;
        if (host == null)
        {
            return;
        }
        host.LocationChanged += CoverHostMoved;
        host.SizeChanged += CoverHostMoved;
        host.VisibleChanged += CoverHostMoved;
    }

    private void CoverHostMoved(object? sender, EventArgs e)
    {
        if (!IsDisposed)
        {
            SyncCover();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Teardown order: unhook the form, drop the cover, leave the static event, release the
            // hold and picture, then bump the wave and set retire so any running PlayVideoAsync
            // stops at its next check.
            if (_coverHost != null)
            {
                _coverHost.LocationChanged -= CoverHostMoved;
                _coverHost.SizeChanged -= CoverHostMoved;
                _coverHost.VisibleChanged -= CoverHostMoved;
                _coverHost = null;
            }
            _cover?.Dispose();
            _cover = null;
            PresenterVideoRecovery.SurfacesDropped -= OnSurfacesDropped;
            ReleasePlayback();
            _picture?.Dispose();
            _picture = null;
            _videoWave++;
            _videoRetire = true;
            var retiring = _video;
            _video = null;
            // The field is cleared before detaching, so code that runs later sees no player.
            WebView2Release.Detach(retiring);
        }
        base.Dispose(disposing);
    }

    // Tries the file twice, dropping a surface that failed before the second
    // attempt. A still covers the slide when the file still cannot play.
    private async Task PlayVideoAsync(string path, int wave)
    {
        // Counted before the first await; the finally block decrements it on every exit.
        _videoBusy++;
        var openedAgain = false;
        try
        {
            // At most two attempts, and a second one only while this wave is still wanted after
            // the first failed.
            for (var attempt = 0; attempt < 2 && WaveWanted(wave); attempt++)
            {
                if (attempt == 1)
                {
                    openedAgain = true;
                    SimpleFileLogger.LogWarning(Name + " is opening the video again in software. " + path);
                }
                try
                {
                    await EnsureVideo().ConfigureAwait(true);
                    if (!VideoCurrent(wave))
                    {
                        return;
                    }
                    var core = TryVideoCore();
                    var folder = Path.GetDirectoryName(path);
                    // Missing core or folder: the surface is dropped and the loop tries once more
                    // on a new one.
                    if (core == null || string.IsNullOrEmpty(folder) || !VideoCurrent(wave))
                    {
                        DropFailedSurface();
                        continue;
                    }
                    // The video's folder is mapped to a virtual https host, and VideoPage builds
                    // the source URL on that host from the escaped file name.
                    core.SetVirtualHostNameToFolderMapping("lorlevel.preview", folder,
                        Microsoft.Web.WebView2.Core.CoreWebView2HostResourceAccessKind.Allow);
                    // The page loads the file from the mapped host rather
                    // than from a file path.
                    if (!VideoCurrent(wave))
                    {
                        return;
                    }
                    core.NavigateToString(VideoPage(Path.GetFileName(path)));
                    if (!VideoCurrent(wave) || _video == null)
                    {
                        return;
                    }
                    // The bounds are refreshed in case the board resized while the player was
                    // being created.
                    PlaceVideo();
                    _video.Visible = true;
                    _video.BringToFront();
                    // Held only once the page is loaded, so a video that
                    // never starts keeps no hold.
                    HoldPlayback(path);
                    return;
                }
                catch (Exception start)
                {
                    SimpleFileLogger.LogWarning("The preview video could not play. " + start.Message);
                    DropFailedSurface();
                    // When the failure shows the WebView data folder is in use, the shared
                    // environment moves to a spare folder before the second attempt.
                    if (SharedWebViewEnvironment.IsFolderInUse(start))
                    {
                        SharedWebViewEnvironment.MoveToSpareFolder(null, start, Name);
                    }
                }
            }
            // Both attempts failed and this wave is still current, so a still frame takes the
            // player's place.
            if (WaveWanted(wave))
            {
                SimpleFileLogger.LogWarning(Name + " is showing a still of the video. " + path);
                ShowStill(path);
            }
        }
        finally
        {
            _videoBusy--;
            // Only the last running decode acts on the deferred flags.
            if (_videoBusy == 0)
            {
                // A hide or retire that arrived while this decode was still
                // settling deferred its blanking to here.
                if (_videoRetire || IsDisposed)
                {
                    // Retire or dispose wins over blank: the player is released entirely.
                    ReleaseVideo();
                }
                else if (_videoBlank)
                {
                    BlankVideo();
                }
                // A surface dropped while this decode ran is reopened now on
                // a fresh player.
                if (_reopenPath.Length > 0 && !IsDisposed && !openedAgain && !_videoBlank && wave == _videoWave)
                {
                    var again = _reopenPath;
                    var key = _reopenKey;
                    _reopenPath = string.Empty;
                    _reopenKey = string.Empty;
                    ReopenVideo(again, key);
                }
                else
                {
                    _reopenPath = string.Empty;
                    _reopenKey = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Like VideoCurrent, but without requiring a live player, so the retry loop can still run
    /// after a surface was dropped.
    /// </summary>
    private bool WaveWanted(int wave) => !IsDisposed && !_videoRetire && !_videoBlank && wave == _videoWave;

    // A surface that failed to open or to navigate cannot be reused: the playback
    // that follows would go straight onto it again. The next slide builds a
    // fresh one, which plays the same videos.
    private void DropFailedSurface()
    {
        SimpleFileLogger.LogWarning(Name + " is not reusing a failed video surface.");
        ReleaseVideo();
    }

    // The shared recovery dropped its video surfaces. This board drops its own
    // player and reopens the same video on a fresh one; while a decode is in
    // flight, that decode does so once it settles.
    private void OnSurfacesDropped()
    {
        // A disposed board only gives up its playback hold.
        if (IsDisposed)
        {
            ReleasePlayback();
            return;
        }
        // The event can be raised on another thread, so the work is marshalled to the control's
        // thread. BeginInvoke throws InvalidOperationException without a handle, and then only the
        // hold is released.
        if (InvokeRequired)
        {
            try
            {
                BeginInvoke(new Action(OnSurfacesDropped));
            }
            catch (InvalidOperationException)
            {
                ReleasePlayback();
            }
            return;
        }
        var path = _videoPath;
        var key = _videoLookKey;
        // Nothing playing and no player: nothing to reopen.
        if (_video is null && path.Length == 0)
        {
            return;
        }
        SimpleFileLogger.LogWarning(Name + " is dropping its video player so it can open in software.");
        if (_videoBusy > 0)
        {
            // PlayVideoAsync owns the retire-once-settled handoff already, so
            // a second one here would only race it for the same control.
            _videoRetire = true;
            _reopenPath = path;
            _reopenKey = key;
            return;
        }
        // No decode is running, so the player is released now and the same file and key are played
        // on a fresh one.
        ReleaseVideo();
        ReopenVideo(path, key);
    }

    private void ReopenVideo(string path, string key)
    {
        // The file is checked again because it may have been removed since it was first played.
        if (IsDisposed || path.Length == 0 || !File.Exists(path))
        {
            return;
        }
        _videoPath = path;
        _videoLookKey = key;
        _videoBlank = false;
        _ = PlayVideoAsync(path, ++_videoWave);
    }

    private bool VideoCurrent(int wave) => !IsDisposed && !_videoRetire && !_videoBlank && wave == _videoWave
        && _video != null && !_video.IsDisposed;

    // The control may be disposed under an in-flight decode; CoreWebView2 then
    // throws, which is read here as no player.
    private Microsoft.Web.WebView2.Core.CoreWebView2? TryVideoCore()
    {
        if (_video == null || _video.IsDisposed)
        {
            return null;
        }
        try
        {
            return _video.CoreWebView2;
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>
    /// Repeating the same path keeps the single hold; a new path leaves the old hold before
    /// entering the new one.
    /// </summary>
    private void HoldPlayback(string path)
    {
        if (string.Equals(_heldPlayback, path, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        ReleasePlayback();
        _heldPlayback = path ?? string.Empty;
        WorshipPlaybackHold.Enter(_heldPlayback);
    }

    // Dropped the moment the picture goes dark and at teardown, so the machine
    // can sleep once nothing is playing here any more.
    private void ReleasePlayback()
    {
        if (_heldPlayback.Length == 0)
        {
            return;
        }
        WorshipPlaybackHold.Leave(_heldPlayback);
        _heldPlayback = string.Empty;
    }

    // The player stays for the next video; only the picture goes dark.
    private void BlankVideo()
    {
        // Navigating to about:blank ends the decode while the control stays, so EnsureVideo can
        // reuse it.
        ReleasePlayback();
        if (_video == null || _video.IsDisposed)
        {
            return;
        }
        _video.Visible = false;
        try
        {
            TryVideoCore()?.Navigate("about:blank");
        }
        catch (InvalidOperationException)
        {
        }
    }

    // Forgets the player and detaches it, so the next video builds a new one.
    private void ReleaseVideo()
    {
        ReleasePlayback();
        // The flags are cleared together with the player, because with no player there is nothing
        // left to retire or blank.
        _videoRetire = false;
        _videoBlank = false;
        var view = _video;
        _video = null;
        if (view == null || view.IsDisposed)
        {
            return;
        }
        DisposeView(view);
    }

    // Pushes the current look to the projected video page without navigating
    // it, so the player keeps its decode while the caption changes.
    private void PushVideoWords()
    {
        if (_video?.CoreWebView2 is not { } core)
        {
            return;
        }
        // The script replaces the words HTML and its alignment, the caption and the credit in
        // place, then calls the page's fit function if it defines one.
        WorshipSlideHtml.LogApplied(Surface("video"), _look);
        var look = _look ?? WorshipSlideLook.Resolve(null, null, false, false);
        var align = System.Text.Json.JsonSerializer.Serialize(look.WordAlignCss());
        var script = "var w=document.getElementById('words');if(w){" +
            "w.innerHTML=" + System.Text.Json.JsonSerializer.Serialize(WorshipSlideHtml.LineRows(HtmlWords())) + ";" +
            "var a=" + align + ";w.style.textAlign=a;" +
            "var lines=w.querySelectorAll('.ln');for(var i=0;i<lines.length;i++){lines[i].style.textAlign=a;}}" +
            "var c=document.getElementById('cap');if(c){c.innerHTML=" +
            System.Text.Json.JsonSerializer.Serialize(System.Net.WebUtility.HtmlEncode(_caption)) + ";}" +
            "var cr=document.getElementById('credit');if(cr){cr.textContent=" +
            System.Text.Json.JsonSerializer.Serialize(ShownCredit) + ";}" +
            "if(window.fit){fit();}";
        try
        {
            core.ExecuteScriptAsync(script);
        }
        catch (InvalidOperationException)
        {
        }
    }

    private async Task EnsureVideo()
    {
        if (_video != null)
        {
            // A player that can no longer be used, or that belongs to an
            // earlier graphics session, is dropped so a fresh one is built.
            if (!GraphicsWebView.CanUse(_video) ||
                _videoGeneration != GraphicsDeviceSession.Current.Generation)
            {
                SimpleFileLogger.LogWarning(Name + " is not reusing a failed video surface.");
                ReleaseVideo();
            }
        }
        if (_video != null)
        {
            return;
        }
        // Created hidden on the same dark background; PlayVideoAsync shows it only after
        // navigating.
        var created = new WebView2
        {
            Name = "WebViewFallback",
            Dock = DockStyle.None,
            Visible = false,
            DefaultBackgroundColor = Color.FromArgb(17, 24, 39)
        };
        WebView2Release.Watch(created);
        // Creation properties are set before Ensure initialises the control, and the generation is
        // recorded for the reuse check above.
        created.CreationProperties = SharedWebViewEnvironment.CreationProperties();
        _videoGeneration = GraphicsDeviceSession.Current.Generation;
        _video = created;
        Controls.Add(created);
        PlaceVideo();
        try
        {
            await GraphicsWebView.Ensure(created, "Presenter board", created.Name).ConfigureAwait(true);
        }
        catch (Exception)
        {
            // The player is forgotten only if it is still the current one. It is removed and
            // detached, and the exception is rethrown to the catch in PlayVideoAsync.
            if (_video == created)
            {
                _video = null;
            }
            Controls.Remove(created);
            DisposeView(created);
            throw;
        }
        // While awaiting, the board may have been disposed or retired, or a different player
        // installed. This one is then discarded.
        if (IsDisposed || _videoRetire || _video != created)
        {
            if (_video == created)
            {
                _video = null;
            }
            DisposeView(created);
        }
    }

    private static void DisposeView(WebView2 view) => WebView2Release.Detach(view);

    // The page the video plays in: the countdown over its video, or the
    // slide's words in the slide's own look.
    private string VideoPage(string fileName)
    {
        var file = "https://lorlevel.preview/" + Uri.EscapeDataString(fileName);
        if (string.Equals(_videoLookKey, "countdown", StringComparison.Ordinal))
        {
            // Every text is HTML-encoded. The clock element's id "c" is the one PushCountdownClock
            // updates, and a rejected play() call is swallowed.
            var headline = System.Net.WebUtility.HtmlEncode(_countdownTitle.Trim());
            var note = System.Net.WebUtility.HtmlEncode(_countdownMessage.Trim());
            var clock = System.Net.WebUtility.HtmlEncode(_countdownClock);
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><style>" +
                "html,body{margin:0;height:100%;background:#111827;overflow:hidden;font-family:'Segoe UI',sans-serif}" +
                "video{position:absolute;inset:0;width:100%;height:100%;object-fit:cover;background:#111827}" +
                ".shade{position:absolute;inset:0;background:rgba(0,0,0,.45)}" +
                ".overlay{position:absolute;inset:0;color:#fff;display:flex;flex-direction:column;align-items:center;justify-content:center;text-align:center;padding:4%}" +
                ".title{font-size:4vh;font-weight:600;margin-bottom:2vh}" +
                ".clock{font-size:12vh;font-weight:600}" +
                ".message{font-size:3vh;margin-top:2vh}" +
                "</style></head><body>" +
                "<video src=\"" + file + "\" autoplay muted loop playsinline></video><div class=\"shade\"></div>" +
                "<div class=\"overlay\"><div class=\"title\">" + headline + "</div><div class=\"clock\" id=\"c\">" + clock + "</div>" +
                "<div class=\"message\">" + note + "</div></div>" +
                "<script>var v=document.querySelector('video');if(v){v.muted=true;v.loop=true;" +
                "var p=v.play();if(p&&p.catch){p.catch(function(){});}}</script>" +
                "</body></html>";
        }

        // Without a look of its own the slide uses the default one.
        var plain = _look == null;
        var look = _look ?? WorshipSlideLook.Resolve(null, null, false, false);
        // A look with no font size uses the automatic size for non-scripture text.
        var point = look.FontPoints > 0 ? look.FontPoints : WorshipSlideLook.AutomaticPoints(scripture: false);

        // Computed only for the log line; the page itself is built from the fields.
        var fitKey = WorshipSlideHtml.LyricPageKey(_look, _songBodies, _caption, _creditStyle, _credit,
            includeAlignment: true, includePerSlideText: true);
        WorshipSlideHtml.LogLyricType(Surface("video"), look, point, plain, string.Empty, fitKey, false);
        var styled = _creditStyle != null;

        return WorshipSlideHtml.LyricVideoPage(
            file, HtmlWords(), System.Net.WebUtility.HtmlEncode(_caption), HtmlBreaks(ShownCredit), look, point,
            _songBodies, _creditStyle, styled, Surface("video"));
    }

    /// <summary>
    /// Example: an unnamed board gives "presenter board video".
    /// </summary>
    private string Surface(string kind) => (string.IsNullOrWhiteSpace(Name) ? "presenter board" : Name) + " " + kind;

    private void ClearStyle()
    {
        _look = null;
        _caption = string.Empty;
        _credit = string.Empty;
        _hideCredit = false;
        _creditStyle = null;
        _bodyPixels = null;
        _measuredKey = string.Empty;
        // A new list rather than Clear, so a list handed out earlier is not changed.
        _songBodies = new List<string>();
    }

    private string PixelKey(Rectangle slide)
    {
        var look = _look ?? WorshipSlideLook.Resolve(null, null, false, false);
        // Example: 1280x720 at 40.5 points in Segoe UI gives "1280x720|40.5|Segoe UI|" followed by
        // the style key. The invariant culture fixes the decimal point, and "0.###" keeps at most
        // three decimals.
        return slide.Width.ToString(CultureInfo.InvariantCulture) + "x" + slide.Height.ToString(CultureInfo.InvariantCulture) + "|" +
               look.FontPoints.ToString("0.###", CultureInfo.InvariantCulture) + "|" + (look.FontFamily ?? string.Empty) + "|" +
               look.StyleKey();
    }

    // One body size shared by all of the song's slides at this board's size,
    // measured once per size and look and then reused.
    private float? SharedPixels(Rectangle slide)
    {
        if (slide.Width < 2 || slide.Height < 2)
        {
            // A degenerate rectangle returns the cached value without measuring.
            return _bodyPixels;
        }
        var key = PixelKey(slide);
        if (_bodyPixels.HasValue && string.Equals(_measuredKey, key, StringComparison.Ordinal))
        {
            return _bodyPixels;
        }
        // Measures the whole song when its bodies are known, so every slide gets the same size;
        // otherwise only this slide's words.
        var heaviest = _songBodies.Count > 0 ? _songBodies : [_words];
        // A scratch bitmap of the slide's size, at least 2 by 2, supplies a Graphics for
        // measuring.
        using var surface = new Bitmap(Math.Max(2, slide.Width), Math.Max(2, slide.Height));
        using var graphics = Graphics.FromImage(surface);
        _bodyPixels = WorshipSlidePaint.SharedBodyPixels(graphics, new Rectangle(0, 0, slide.Width, slide.Height),
            heaviest, _caption, _look, _credit, _creditStyle);
        _measuredKey = key;
        return _bodyPixels;
    }

    /// <summary>
    /// Example: bodies ["", null, "A"] give ["A"]; bodies ["", ""] with words "X" give ["X"]; with
    /// empty words the result is empty.
    /// </summary>
    private static List<string> CopyBodies(IReadOnlyList<string>? bodies, string words)
    {
        var copy = new List<string>();
        if (bodies != null)
        {
            foreach (var body in bodies)
            {
                if (!string.IsNullOrEmpty(body))
                {
                    copy.Add(body);
                }
            }
        }
        if (copy.Count == 0 && words.Length > 0)
        {
            copy.Add(words);
        }
        return copy;
    }

    private string LookKey(WorshipSlideLook? look, string? caption, IReadOnlyList<string> bodies) =>
        WorshipSlideHtml.LyricPageKey(look, bodies, caption, _creditStyle, _credit, includeAlignment: true, includePerSlideText: true);

    private string ShownCredit => _hideCredit ? string.Empty : _credit;

    /// <summary>
    /// Encodes before inserting tags so that markup in the text stays literal. Example: "a\r\nb"
    /// becomes "a&lt;br&gt;b"; a lone "\r" is left as it is.
    /// </summary>
    private static string HtmlBreaks(string? words) =>
        System.Net.WebUtility.HtmlEncode(words ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace("\n", "<br>", StringComparison.Ordinal);

    private string HtmlWords()
    {
        if (!_followCertain || _followLine < 0)
        {
            return HtmlBreaks(_words);
        }
        // Each line is encoded on its own and wrapped in a highlighted span only when its index
        // equals the followed line.
        var lines = LyricFollow.Lines(_words);
        var sb = new StringBuilder();
        for (var index = 0; index < lines.Length; index++)
        {
            if (index > 0)
            {
                sb.Append("<br>");
            }
            var mark = index == _followLine;
            if (mark)
            {
                sb.Append("<span style=\"background:#FFD23F;color:#111827;padding:0 8px\">● ");
            }
            sb.Append(System.Net.WebUtility.HtmlEncode(lines[index]));
            if (mark)
            {
                sb.Append("</span>");
            }
        }
        return sb.ToString();
    }

    private void NoteFollowBody(string body)
    {
        // A null body counts as empty. The same body keeps its mark, and any other body clears it.
        var words = body ?? string.Empty;
        if (string.Equals(_markedBody, words, StringComparison.Ordinal))
        {
            return;
        }
        _markedBody = words;
        _followLine = -1;
        _followCertain = false;
    }

    // Marks the followed line over the board's own words, or over the
    // operator's remembered lines when the board shows no words of its own.
    private void DrawFollowMark(Graphics graphics, Rectangle slide, float? pixels)
    {
        if (!_followCertain || _followLine < 0)
        {
            return;
        }
        // The board's own words win; the operator's lines, with their look, caption and credit,
        // are used only when the board has none.
        var body = _words.Length > 0 ? _words : _operatorBody;
        if (body.Length == 0)
        {
            return;
        }
        var look = _words.Length > 0 ? _look : (_operatorLook ?? _look);
        var caption = _words.Length > 0 ? _caption : _operatorCaption;
        var credit = _words.Length > 0 ? _credit : _operatorCredit;
        var creditStyle = _words.Length > 0 ? _creditStyle : _operatorCredits;
        WorshipSlidePaint.DrawFollowMark(graphics, slide, body, caption, look, pixels, credit, creditStyle,
            _followLine);
    }

    private static void DrawFit(Graphics graphics, Image image, Rectangle bounds)
    {
        if (image.Width < 1 || image.Height < 1)
        {
            return;
        }
        // Example: a 1920x1080 image in 800x600 gives scale min(0.417, 0.556), so it is drawn at
        // 800x450 with 75 pixels above and below.
        var scale = Math.Min((float)bounds.Width / image.Width, (float)bounds.Height / image.Height);
        var width = Math.Max(1, (int)(image.Width * scale));
        var height = Math.Max(1, (int)(image.Height * scale));
        var destination = new Rectangle(
            bounds.X + (bounds.Width - width) / 2,
            bounds.Y + (bounds.Height - height) / 2,
            width,
            height);
        // Set again here because the method takes any Graphics, not only the one prepared in
        // PaintSlide.
        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        graphics.DrawImage(image, destination);
    }
}
