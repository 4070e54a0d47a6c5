/*
 * A dialog that shows two panes side by side, each under its own heading label: a
 * PresenterSlideBoard on the left and a WorshipPreviewPane set up as a stage thumb on the right.
 * LayoutBoards derives every bound from the current client size. The constructor, resizes and
 * scaling all end in that method. During font or DPI scaling, two flags make OnResize skip its
 * layout, and a single layout is posted to run after scaling ends. OpenForScreenCheck adds a
 * sample: two lyric faces are rendered into one slide over a drawn backdrop, and the same image
 * goes to both panes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

internal sealed class FormPresenterNextMatch : Form
{
    // Two boards side by side: the preview board and the stage-next pane.
    private readonly Label _previewLabel;
    private readonly Label _stageLabel;
    private readonly PresenterSlideBoard _preview;
    private readonly WorshipPreviewPane _stageNext;
    /// <summary>
    /// _scaling is true only while base.ScaleControl runs, but _awaitingScaleLayout stays true
    /// until the posted layout runs, so OnResize ignores every resize in between.
    /// </summary>
    private bool _scaling;
    private bool _awaitingScaleLayout;

    public FormPresenterNextMatch()
    {
        Name = "FormPresenterNextMatch";
        Text = "Preview and Stage Next";
        StartPosition = FormStartPosition.CenterParent;
        FormBorderStyle = FormBorderStyle.Sizable;
        BackColor = Color.White;
        ForeColor = Color.Black;
        Font = new Font("Segoe UI", 12f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(1400, 620);
        MinimumSize = new Size(1100, 480);

        _previewLabel = new Label
        {
            Name = "LabelPresenterNextMatchPreview",
            Text = "Preview",
            Font = new Font("Segoe UI Semibold", 14f),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft
        };
        _stageLabel = new Label
        {
            Name = "LabelPresenterNextMatchStage",
            Text = "Stage Next",
            Font = new Font("Segoe UI Semibold", 14f),
            ForeColor = Color.Black,
            BackColor = Color.White,
            AutoSize = false,
            TextAlign = ContentAlignment.MiddleLeft
        };
        _preview = new PresenterSlideBoard
        {
            // The preview board does not play the background video.
            Name = "BoardPresenterNext",
            PlayBackgroundVideo = false
        };
        _stageNext = new WorshipPreviewPane { Name = "StageNextPreview" };
        _stageNext.UseAsStageThumb();

        Controls.Add(_previewLabel);
        Controls.Add(_stageLabel);
        Controls.Add(_preview);
        Controls.Add(_stageNext);
        // The first layout uses the 1400x620 client size set above.
        LayoutBoards();
    }

    /// <summary>Sample board for screen diagnostics — a lyric slide and the one after it.</summary>
    internal static FormPresenterNextMatch OpenForScreenCheck()
    {
        var dialog = new FormPresenterNextMatch();
        dialog.ShowSample();
        return dialog;
    }

    /// <summary>
    /// Base scaling resizes the form and its children, and each step would otherwise trigger a
    /// layout from OnResize. Once a window handle exists, a single layout is queued with
    /// BeginInvoke so it runs after the whole scaling pass. Without a handle, BeginInvoke cannot be
    /// used, so the layout runs at once.
    /// </summary>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        _scaling = true;
        _awaitingScaleLayout = true;
        try
        {
            base.ScaleControl(factor, specified);
        }
        finally
        {
            _scaling = false;
        }

        if (IsHandleCreated)
        {
            BeginInvoke(new Action(FinishNextMatchScale));
            return;
        }

        _awaitingScaleLayout = false;
        LayoutBoards();
    }

    private void FinishNextMatchScale()
    {
        _awaitingScaleLayout = false;
        // The flag is cleared before the early return, so a disposed form never leaves OnResize
        // blocked.
        if (IsDisposed || _preview is null)
            return;
        LayoutBoards();
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // Setting ClientSize and Font in the constructor raises resizes before _preview is
        // assigned, which is why null is checked here.
        if (_scaling || _awaitingScaleLayout || IsDisposed || _preview is null)
            return;
        LayoutBoards();
    }

    /// <summary>
    /// With a 1400x620 client area, each board is (1400 - 32 - 16) / 2 = 676 wide, and the right
    /// column starts at 16 + 676 + 16 = 708. If labelH is 32, the boards start at y = 56 and are
    /// 620 - 56 - 16 = 548 tall. The floors of 200 and 160 on the client size, and of 80 on the
    /// board size, keep every bound positive.
    /// </summary>
    private void LayoutBoards()
    {
        var pad = 16;
        var gap = 16;
        var labelH = Math.Max(32, _previewLabel.Font.Height + 12);
        var usable = Math.Max(200, ClientSize.Width);
        var rail = Math.Max(160, ClientSize.Height);

        var boardW = Math.Max(80, (usable - pad * 2 - gap) / 2);
        var boardY = pad + labelH + 8;
        var boardH = Math.Max(80, rail - boardY - pad);

        _previewLabel.SetBounds(pad, pad, boardW, labelH);
        _stageLabel.SetBounds(pad + boardW + gap, pad, boardW, labelH);
        _preview.SetBounds(pad, boardY, boardW, boardH);
        _stageNext.SetBounds(pad + boardW + gap, boardY, boardW, boardH);
    }

    private void ShowSample()
    {
        using var backdrop = SampleBackground();
        // Explicit white-on-picture scheme so the sample never reads as white lyrics on a white page.
        var scheme = new WorshipSlideLook
        {
            FontFamily = "Segoe UI",
            FontPoints = 72d,
            FontColor = "#FFFFFF",
            BackgroundKind = "picture",
            Background = "sample-hills.png"
        };
        var creditStyle = SongCreditStyle.Resolve(null);
        var current = new PresenterSlideFace
        {
            Slide = 0,
            Body = "Amazing grace, how sweet the sound\r\nThat saved a wretch like me.",
            Credit = "John Newton  ·  CCLI 22025",
            Credits = creditStyle,
            Look = scheme,
            Mode = "lyrics"
        };
        // The following slide reuses the first slide's credit text, credit style and look, so only
        // the words and the index differ.
        var next = new PresenterSlideFace
        {
            Slide = 1,
            Body = "When we've been there ten thousand years\r\nBright shining as the sun.",
            Credit = current.Credit,
            Credits = creditStyle,
            Look = scheme,
            Mode = "lyrics"
        };
        // The request carries both faces, but it is rendered once at 1280x720, matching the
        // backdrop size.
        using var shared = PresenterSharedSlide.Render(
            new PresenterSharedSlideRequest { Face = current, Faces = [current, next], Background = backdrop },
            new Size(1280, 720));
        // Both boards show the one rendered slide.
        _preview.ShowImage(shared);
        _stageNext.ShowSharedSlide(shared);
    }

    /// <summary>
    /// Draws a 1280x720 picture: a blue fill, a green ellipse whose lower part runs past the bottom
    /// edge (380 + 520 = 900 &gt; 720) to form a hill, and a 180-pixel yellow circle. The caller
    /// owns the returned bitmap.
    /// </summary>
    private static Image SampleBackground()
    {
        var bitmap = new Bitmap(1280, 720);
        using var g = Graphics.FromImage(bitmap);
        g.Clear(Color.FromArgb(24, 92, 168));
        using (var hill = new SolidBrush(Color.FromArgb(34, 120, 58)))
            g.FillEllipse(hill, -80, 380, 1600, 520);
        using (var sun = new SolidBrush(Color.FromArgb(250, 204, 42)))
            g.FillEllipse(sun, 980, 70, 180, 180);
        return bitmap;
    }
}
