/*
 * Replaces CheckBox drawing with a switch: a rounded track whose color shows enabled and checked
 * state, a white thumb at one end, an optional focus ring, and the Text placed to the right of the
 * track. All sizes are design pixels converted by Scaled to the control's DPI, using a normal or a
 * Compact set of values. GetPreferredSize and OnPaint share TextLeft and MeasureLine, so the size
 * reported to layout and the text drawn follow the same one-line-or-wrap rule. Background fills
 * come from CanvasColor, which prefers an opaque parent color.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// On/off switch drawn as a blue pill with a white thumb.
/// Shows a label beside it only when Text is set; long labels wrap.
/// </summary>
[ToolboxItem(true)]
[DefaultEvent(nameof(CheckedChanged))]
[DefaultProperty(nameof(Checked))]
public class RockToggle : CheckBox
{
    /// <summary>
    /// Track fill when the switch is enabled and unchecked.
    /// </summary>
    private static readonly Color OffTrack = Color.FromArgb(203, 213, 225);
    /// <summary>
    /// Selects the smaller set of track, margin and minimum-height values.
    /// </summary>
    private bool _compact;

    public RockToggle()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        Appearance = Appearance.Normal;
        // AutoSize is off so the assigned Size holds; GetPreferredSize still answers layout
        // queries.
        AutoSize = false;
        FlatStyle = FlatStyle.Flat;
        UseVisualStyleBackColor = false;
        Cursor = Cursors.Hand;
        BackColor = RockTheme.Page;
        ForeColor = RockTheme.Label;
        Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
        Size = new Size(240, 48);
        Text = string.Empty;
        TabStop = true;
    }

    [DefaultValue(false)]
    public bool Compact
    {
        get => _compact;
        set
        {
            _compact = value;
            Invalidate();
        }
    }

    /// <summary>
    /// At 96 DPI the track is 64×36, or 44×24 when compact; at 144 DPI the normal track is 96×54.
    /// </summary>
    private int TrackWidth => Scaled(_compact ? 44 : 64);
    private int TrackHeight => Scaled(_compact ? 24 : 36);

    public override Size GetPreferredSize(Size proposedSize)
    {
        // Height is at least the scaled minimum and at least one text line plus 8 scaled pixels.
        var minimumHeight = Math.Max(Scaled(_compact ? 28 : 40), Font.Height + Scaled(8));
        if (string.IsNullOrEmpty(Text))
            return new Size(TrackWidth + Scaled(8), minimumHeight);

        var textSize = MeasureLine(Text);
        var unboundedWidth = TextLeft() + textSize.Width + Scaled(8);
        var widthLimit = WidthLimit(proposedSize);
        // A limit of 0 means no limit (see WidthLimit), so the single-line size is returned.
        if (widthLimit <= 0 || unboundedWidth <= widthLimit)
            return new Size(unboundedWidth, minimumHeight);

        // Otherwise text wraps at the limit, and the result is the limit width with the wrapped
        // height plus 8, never below the minimum.
        var textWidth = Math.Max(1, widthLimit - TextLeft());
        var wrapped = TextRenderer.MeasureText(Text, Font, new Size(textWidth, int.MaxValue),
            TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
        var wrappedHeight = Math.Max(minimumHeight, wrapped.Height + Scaled(8));
        return new Size(widthLimit, wrappedHeight);
    }

    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
        // Uses the same color as OnPaint's first fill, so background and paint agree.
        using var canvas = new SolidBrush(CanvasColor());
        pevent.Graphics.FillRectangle(canvas, ClientRectangle);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var graphics = e.Graphics;
        // Antialiasing stays off for the plain rectangular fill and is turned on for the rounded
        // shapes.
        graphics.SmoothingMode = SmoothingMode.None;
        using (var canvas = new SolidBrush(CanvasColor()))
            graphics.FillRectangle(canvas, ClientRectangle);

        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

        // The track never exceeds its design size; in a small control it shrinks to the client
        // size minus 2, but not below 8 unless the design size is smaller.
        int trackW = Math.Min(TrackWidth, Math.Max(8, ClientSize.Width - 2));
        int trackH = Math.Min(TrackHeight, Math.Max(8, ClientSize.Height - 2));
        // Keeps a 2-pixel left margin unless that would push the track past the right edge.
        int left = Math.Min(Scaled(2), Math.Max(0, ClientSize.Width - trackW));
        // Centers the track vertically; a 48-tall control with a 36-tall track gives top 6.
        int top = Math.Max(0, (ClientSize.Height - trackH) / 2);
        if (top + trackH > ClientSize.Height)
            top = Math.Max(0, ClientSize.Height - trackH);
        var track = new Rectangle(left, top, trackW, trackH);
        // Disabled overrides checked when choosing the track color.
        var trackFill = !Enabled ? RockTheme.LabelDisabled : Checked ? RockTheme.Primary : OffTrack;
        RockPaint.FillRounded(graphics, track, trackH / 2, trackFill, Color.Transparent, 0);

    // The thumb is the track height minus 8 (6 when compact): 36 - 8 = 28 at 96 DPI, then capped
    // at the track height minus 2.
    var thumbDiameter = Math.Max(6, trackH - Scaled(_compact ? 6 : 8));
    thumbDiameter = Math.Min(thumbDiameter, Math.Max(4, trackH - 2));
    // The end margin is 4 (3 when compact), reduced so the thumb fits; for a 64-wide track and a
    // 28 thumb, the checked thumb sits at left + 64 - 28 - 4 = left + 32.
    var thumbMargin = Math.Min(Scaled(_compact ? 3 : 4), Math.Max(0, (trackW - thumbDiameter) / 2));
    var thumbX = Checked ? track.Right - thumbDiameter - thumbMargin : track.Left + thumbMargin;
    // Clamps the thumb inside the track for very narrow tracks.
    thumbX = Math.Max(track.Left, Math.Min(thumbX, track.Right - thumbDiameter));
    var thumbY = track.Top + Math.Max(0, (trackH - thumbDiameter) / 2);
        RockPaint.FillRounded(graphics, new Rectangle(thumbX, thumbY, thumbDiameter, thumbDiameter),
            thumbDiameter / 2, Color.White, Color.Transparent, 0);

        // The ring is drawn only while focused and when the control's focus cues are turned on.
        if (Focused && ShowFocusCues)
        {
            var focus = track;
            // The ring sits 3 pixels outside the track, passed a transparent fill and a 2-pixel
            // primary border.
            focus.Inflate(3, 3);
            RockPaint.FillRounded(graphics, focus, focus.Height / 2, Color.Transparent,
                RockTheme.Primary, 2);
        }

        if (string.IsNullOrEmpty(Text))
            return;

        var textBounds = new Rectangle(TextLeft(), 0, Math.Max(0, ClientSize.Width - TextLeft()), ClientSize.Height);
        var textColor = Enabled ? ForeColor : RockTheme.LabelDisabled;
        var flags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter;
        var measured = MeasureLine(Text);
        // Same single-line test as GetPreferredSize, so a control sized by it draws the text in
        // the layout it was measured for.
        if (measured.Width <= textBounds.Width)
        {
            flags |= TextFormatFlags.SingleLine;
        }
        else
        {
            flags |= TextFormatFlags.WordBreak;
            var wrappedHeight = TextRenderer.MeasureText(Text, Font,
                new Size(Math.Max(1, textBounds.Width), int.MaxValue),
                TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak).Height;
            if (wrappedHeight > textBounds.Height)
                flags |= TextFormatFlags.EndEllipsis;
        }

        TextRenderer.DrawText(graphics, Text, Font, textBounds, textColor, flags);
    }

    private int TextLeft()
    {
        // Text starts after the 2-pixel margin, the track and a 12-pixel gap (8 when compact): 2 +
        // 64 + 12 = 78 at 96 DPI.
        return Scaled(2) + TrackWidth + Scaled(_compact ? 8 : 12);
    }

    private int WidthLimit(Size proposedSize)
    {
        var limit = 0;
        // A proposed width of 0, or of 100000 or more, is treated as no limit.
        if (proposedSize.Width > 0 && proposedSize.Width < 100000)
            limit = proposedSize.Width;
        // A set MaximumSize width wins when it is narrower.
        if (MaximumSize.Width > 0)
            limit = limit == 0 ? MaximumSize.Width : Math.Min(limit, MaximumSize.Width);
        return limit;
    }

    private Size MeasureLine(string text)
    {
        return TextRenderer.MeasureText(text, Font, new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
    }

    private Color CanvasColor()
    {
        // The parent's color is used only when fully opaque, then the control's own opaque
        // BackColor, else the page color, so the fill never uses a translucent color.
        if (Parent is not null)
        {
            var parentColor = Parent.BackColor;
            if (parentColor.A == byte.MaxValue)
                return parentColor;
        }

        if (BackColor.A == byte.MaxValue)
            return BackColor;

        return RockTheme.Page;
    }

    private int Scaled(int designPixels)
    {
        // DPI below 96 is treated as 96, so sizes never fall below their design values; at 120
        // DPI, 64 becomes 80, and the result is at least 1.
        var dpi = DeviceDpi;
        if (dpi < 96)
            dpi = 96;
        return Math.Max(1, (int)Math.Round(designPixels * (dpi / 96F)));
    }
}
