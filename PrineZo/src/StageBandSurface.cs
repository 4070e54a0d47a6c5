/*
 * A WinForms control that paints the band's stage view: a one-line top strip, the current and next
 * cards, and a bottom strip of short status lines. Show stores the content and profile, marks the
 * surface as shown and lays it out. OnPaint lays the boxes out again from StageBandFit.Place on
 * every paint, then draws the strips and both cards. UpdateClock changes only the clock and
 * countdown in the stored content and invalidates, so the new layout appears on the next paint.
 * Until Show is called, painting only clears to the background and both word-box queries return
 * empty rectangles.
 */
using System.Drawing.Drawing2D;

namespace PrineZo;

/// <summary>
/// The band stage layouts (side by side or stacked): a top strip with title, slide count and
/// clock, the current and next cards with chords over the words, and a bottom strip with the
/// next song, countdown, who advanced, the pedal hint and the operator's message.
/// </summary>
public sealed class StageBandSurface : Control
{
    /// <summary>
    /// Pixel height of each bottom-strip row and of the section label band at the top of each card.
    /// </summary>
    private const int LineHeight = 36;
    private StageBandContent _content = new StageBandContent();
    private StageLayoutProfile _profile = StageLayoutProfile.Classic();
    private StageBandBoxes _boxes;
    /// <summary>
    /// Stays false until Show runs; it gates painting, measuring on resize, clock updates and the
    /// word-box queries.
    /// </summary>
    private bool _shown;

    public StageBandSurface()
    {
        // All painting happens in WM_PAINT with double buffering, which avoids flicker, and
        // ResizeRedraw repaints the whole control on every size change.
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
            | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        BackColor = Color.Black;
        ForeColor = Color.White;
    }

    /// <summary>Lays out and paints <paramref name="content"/> in the look of <paramref name="profile"/>.</summary>
    public void Show(StageBandContent content, StageLayoutProfile profile)
    {
        _content = content ?? new StageBandContent();
        // A null profile falls back to the Classic look; the copy is what layout and painting read
        // from then on.
        _profile = (profile ?? StageLayoutProfile.Classic()).Copy();
        _shown = true;
        BackColor = StagePalette.Paint(StagePalette.Backgrounds, _profile.BackgroundColor);
        _boxes = Measure(ClientRectangle);
        Invalidate();
    }

    /// <summary>Repaints the clock and countdown without laying out again.</summary>
    public void UpdateClock(string clock, string countdown)
    {
        if (!_shown) return;
        // A hidden clock is always blanked whatever is passed in, and a null clock counts as
        // empty.
        _content.Clock = _profile.ShowClock ? clock ?? string.Empty : string.Empty;
        // While countdowns are shown, an empty or null countdown leaves the previous value in
        // place; with ShowCountdown off, the countdown is always blanked.
        if (!string.IsNullOrEmpty(countdown) || !_profile.ShowCountdown)
        {
            _content.Countdown = _profile.ShowCountdown ? countdown ?? string.Empty : string.Empty;
        }
        Invalidate();
    }

    /// <summary>The band's boxes inside <paramref name="bounds"/> for the content shown now.</summary>
    public StageBandBoxes Measure(Rectangle bounds)
    {
        // The layout depends on how many bottom parts the content yields right now, so a new
        // message or countdown can move the card boxes.
        return StageBandFit.Place(bounds, _profile, TopLines(), BottomLines(), _profile.ShowSection);
    }

    /// <summary>The current card's word box; empty until the band has been shown.</summary>
    public Rectangle CurrentWordsBox() => _shown ? Measure(ClientRectangle).CurrentText : Rectangle.Empty;

    /// <summary>The next card's word box; empty until the band has been shown.</summary>
    public Rectangle NextWordsBox() => _shown ? Measure(ClientRectangle).NextText : Rectangle.Empty;

    /// <summary>Copies of the lyric and chord fonts of the current or next card; the caller disposes them.</summary>
    public void CopyCardFonts(bool current, out Font lyricFont, out Font chordFont)
    {
        // Width and height are clamped to at least 1, so a collapsed control still gets a usable
        // font size.
        int width = Math.Max(1, Width);
        int height = Math.Max(1, Height);
        int points = current ? _profile.CurrentSizePt : _profile.NextSizePt;
        // Only the next card can be bold, and only when the profile sets NextBold; chord fonts are
        // always bold.
        FontStyle style = !current && _profile.NextBold ? FontStyle.Bold : FontStyle.Regular;
        lyricFont = MakeFont(_profile.FontFamily, StageBandFit.DrawPixels(points, width, height), style);
        chordFont = MakeFont(_profile.FontFamily, StageChordPaint.Pixels(StageChordPaint.PointsFor(_profile, current), width, height), FontStyle.Bold);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        // Before Show there is nothing to lay out, so resizing skips the measure.
        if (_shown) _boxes = Measure(ClientRectangle);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        Graphics graphics = e.Graphics;
        graphics.Clear(BackColor);
        if (!_shown) return;
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        // Measured on every paint so that bottom-line changes made by UpdateClock take effect
        // without another Show.
        _boxes = Measure(ClientRectangle);

        // Only a background written as a leading "#" colour is painted, as one wash over the union
        // of both cards, which also covers any gap between them.
        if (_content.SongBackground.Length > 0 && _content.SongBackground.StartsWith("#", StringComparison.Ordinal))
        {
            using var wash = new SolidBrush(WorshipSlideLook.ToColor(_content.SongBackground));
            graphics.FillRectangle(wash, Rectangle.Union(_boxes.Current, _boxes.Next));
        }

        using Font strip = MakeFont(_profile.FontFamily, 24f, FontStyle.Bold);
        Color label = StagePalette.Paint(StagePalette.LabelInks, _profile.NowLabelColor);
        Color nextLabel = StagePalette.Paint(StagePalette.LabelInks, _profile.NextLabelColor);

        // Top strip: title on the left, slide count and clock on the right.
        if (_boxes.Top.Height > 0)
        {
            // Empty parts are dropped so no stray separator appears; for example, a slide count
            // "3/5" with an empty clock gives just "3/5".
            string right = string.Join("   ", new[] { _content.SlideCount, _content.Clock }.Where(s => s.Length > 0));
            TextRenderer.DrawText(graphics, _content.Title, strip, _boxes.Top, Color.White,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            TextRenderer.DrawText(graphics, right, strip, _boxes.Top, Color.White,
                TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
        }

        PaintCard(graphics, true, _boxes.Current, _boxes.CurrentText, _content.CurrentSection, _content.CurrentBody, _content.CurrentChords, strip, label);
        PaintCard(graphics, false, _boxes.Next, _boxes.NextText, _content.NextSection, _content.NextBody, _content.NextChords, strip, nextLabel);

        // Bottom strip: one line per part that has something to say.
        if (_boxes.Bottom.Height > 0)
        {
            // Rows stack downward from the top of the strip, each LineHeight pixels tall, one per
            // entry of BottomParts.
            int y = _boxes.Bottom.Y;
            foreach (string line in BottomParts())
            {
                var row = new Rectangle(_boxes.Bottom.X, y, _boxes.Bottom.Width, LineHeight);
                TextRenderer.DrawText(graphics, line, strip, row, Color.White,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                y += LineHeight;
            }
        }
    }

    private void PaintCard(Graphics graphics, bool current, Rectangle card, Rectangle textBox,
        string section, string body, string chords, Font strip, Color labelInk)
    {
        // Cards under 2 pixels wide or high are skipped entirely.
        if (card.Width < 2 || card.Height < 2) return;
        using (var edge = new Pen(Color.FromArgb(64, 255, 255, 255)))
        {
            // One pixel is taken off the width and height because DrawRectangle draws the right
            // and bottom edges at X+Width and Y+Height, which would fall outside the card.
            graphics.DrawRectangle(edge, card.X, card.Y, card.Width - 1, card.Height - 1);
        }
        // The section label sits in the card's top LineHeight band, inset 8 pixels on each side
        // and drawn in the label ink passed in.
        if (_profile.ShowSection && section.Length > 0)
        {
            var sectionBox = new Rectangle(card.X + 8, card.Y, Math.Max(1, card.Width - 16), LineHeight);
            TextRenderer.DrawText(graphics, section, strip, sectionBox, labelInk,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }
        Color ink = current
            ? StagePalette.Paint(StagePalette.CurrentInks, _profile.CurrentColor)
            : StagePalette.Paint(StagePalette.NextInks, _profile.NextColor);
        // Chord ink comes from the same palette as the card's words, but through the profile's
        // chord ink id.
        Color chordInk = StagePalette.Paint(current ? StagePalette.CurrentInks : StagePalette.NextInks, _profile.ChordInkId(current));
        // Fresh fonts are made on every paint; the finally block disposes them even when the inner
        // box is too small and the method returns early.
        CopyCardFonts(current, out Font lyricFont, out Font chordFont);
        try
        {
            // Shrinks by 8 pixels on the left and right and 4 on the top and bottom; for example,
            // a 400x200 box becomes 384x192.
            var inner = Rectangle.Inflate(textBox, -8, -4);
            if (inner.Width < 2 || inner.Height < 2) return;
            // With chords, StageChordPlacement lays out words and chords together; without them,
            // the words are centred and word-wrapped in the box.
            if (SongStageChart.HasChords(chords))
            {
                StageChordPlacement.Paint(graphics, inner, body, chords, lyricFont, chordFont, ink, chordInk);
            }
            else
            {
                TextRenderer.DrawText(graphics, body, lyricFont, inner, ink,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
            }
        }
        finally
        {
            lyricFont.Dispose();
            chordFont.Dispose();
        }
    }

    /// <summary>
    /// The top strip always reserves exactly one line.
    /// </summary>
    private int TopLines() => 1;

    /// <summary>
    /// Layout reserves at most three bottom lines, however many parts there are.
    /// </summary>
    private int BottomLines() => Math.Min(3, BottomParts().Count);

    private List<string> BottomParts()
    {
        var parts = new List<string>();
        // Blank or whitespace-only text is skipped, and the rest is trimmed before it is added.
        void Add(string text) { if (!string.IsNullOrWhiteSpace(text)) parts.Add(text.Trim()); }
        Add(_content.CoverNote);
        Add(_content.OperatorMessage);
        // The next song and countdown share one line; for example, "Amazing Grace" and "4:05" give
        // "Amazing Grace   4:05". If both are blank, the joined string is empty and Add skips it.
        Add(string.Join("   ", new[] { _content.NextSong, _content.Countdown }.Where(s => !string.IsNullOrWhiteSpace(s))));
        Add(string.Join("   ", new[] { _content.AdvancedBy, _content.PedalHint }.Where(s => !string.IsNullOrWhiteSpace(s))));
        return parts;
    }


    private static Font MakeFont(string family, float pixels, FontStyle style)
    {
        // Font rejects sizes of zero or less, so the size is kept at one pixel or more.
        float size = Math.Max(1f, pixels);
        // An empty family name falls back to Segoe UI; if the Font constructor throws
        // ArgumentException, the generic sans serif family is used instead.
        try { return new Font(string.IsNullOrWhiteSpace(family) ? "Segoe UI" : family, size, style, GraphicsUnit.Pixel); }
        catch (ArgumentException) { return new Font(FontFamily.GenericSansSerif, size, style, GraphicsUnit.Pixel); }
    }
}
