/*
 * Draws rounded, pill-shaped command buttons. RockPaint builds the rounded outline, fills and
 * strokes it, and draws icons with an optional tint and fade. RockPillButton paints its own face:
 * mouse and enabled events set the hover and pressed flags and call Invalidate, and the next paint
 * reads those flags. Each paint fills the parent's colour behind the corners, picks a border and
 * fill from the style flags, draws a focus ring, and then lays out the icon and caption in one of
 * four ways. GetPreferredSize works out a size from similar measures so auto-sizing fits the
 * caption.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PrineZo.UI;


/// <summary>
/// Stateless drawing helpers shared by the button. Any GraphicsPath handed back belongs to the
/// caller, who must dispose it.
/// </summary>
internal static class RockPaint
{
    /// <summary>
    /// Four quarter arcs run clockwise from the top-left corner, and GDI+ joins them with straight
    /// edges. The diameter is capped at the shorter side, so any radius of at least half the height
    /// gives a full capsule: for 100x34 bounds, a radius of 17 or of 50 both give a diameter of 34
    /// and semicircular ends.
    /// </summary>
    public static GraphicsPath RoundedRectangle(Rectangle bounds, int radius)
    {
        var path = new GraphicsPath();
        // A box under 2 px on either side is too small for arcs, so it gets a plain rectangle.
        if (bounds.Width < 2 || bounds.Height < 2)
        {
            path.AddRectangle(bounds);
            return path;
        }

        // A negative radius is clamped to 0, which gives a diameter of 0 and the plain-rectangle
        // path below.
        var diameter = Math.Min(Math.Max(radius, 0) * 2, Math.Min(bounds.Width, bounds.Height));
        if (diameter <= 0)
        {
            path.AddRectangle(bounds);
            return path;
        }

        path.AddArc(bounds.Left, bounds.Top, diameter, diameter, 180, 90);
        path.AddArc(bounds.Right - diameter, bounds.Top, diameter, diameter, 270, 90);
        path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0, 90);
        path.AddArc(bounds.Left, bounds.Bottom - diameter, diameter, diameter, 90, 90);
        // Closes the gap between the bottom-left arc and the start of the top-left arc.
        path.CloseFigure();
        return path;
    }

    /// <summary>
    /// Fills first and strokes the same path second, so the border sits over the fill. A
    /// borderWidth of 0 skips the outline, and a transparent fill leaves only the outline, which is
    /// how the focus ring is drawn.
    /// </summary>
    public static void FillRounded(Graphics graphics, Rectangle bounds, int radius, Color fill, Color border, int borderWidth)
    {
        using var path = RoundedRectangle(bounds, radius);
        using var brush = new SolidBrush(fill);
        graphics.FillPath(brush, path);
        if (borderWidth > 0)
        {
            // Inset alignment asks GDI+ to lay the stroke inside the path, so a 2 px border stays
            // on the face and is not cut off at the control's edge.
            using var pen = new Pen(border, borderWidth) { Alignment = PenAlignment.Inset };
            graphics.DrawPath(pen, path);
        }
    }

    /// <summary>
    /// Does nothing for a null image or bounds under 2 px. With a tint, the pixels are recoloured.
    /// Without a tint, alpha alone is scaled, and only when it is below 0.999. At full alpha and no
    /// tint the image is drawn unchanged.
    /// </summary>
    public static void DrawIcon(Graphics graphics, Image? image, Rectangle bounds, float alpha, Color? tint = null)
    {
        if (image is null || bounds.Width < 2 || bounds.Height < 2)
        {
            return;
        }

        using var attributes = new ImageAttributes();
        if (tint.HasValue)
        {
            // Repaints each pixel with the tint while keeping its shape. Works for the line
            // glyphs, which are dark, and for the colour icons too.
            var color = tint.Value;
            float opacity = Math.Clamp(alpha, 0f, 1f);
            // The first three rows are zero, so the source RGB adds nothing. The fourth row scales
            // the source alpha by the opacity, and the last row adds the tint as a constant
            // colour. A white tint at 0.4 therefore paints every pixel white at 40% of its own
            // alpha, and fully transparent pixels stay transparent.
            var matrix = new ColorMatrix(new[]
            {
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new[] { 0f, 0f, 0f, opacity, 0f },
                new[] { color.R / 255f, color.G / 255f, color.B / 255f, 0f, 1f }
            });
            attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }
        else if (alpha < 0.999f)
        {
            // Matrix33 is the alpha scale, and the rest of the matrix stays identity: alpha 0.4
            // keeps the colours and multiplies each pixel's alpha by 0.4.
            var matrix = new ColorMatrix { Matrix33 = Math.Clamp(alpha, 0f, 1f) };
            attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }

        var interpolation = graphics.InterpolationMode;
        var offset = graphics.PixelOffsetMode;
        // When the image is drawn at its own pixel size, nearest-neighbour sampling with a
        // half-pixel offset maps each source pixel onto one screen pixel, so the icon is not
        // blurred. Scaled draws use bicubic sampling instead.
        bool oneToOne = image.Width == bounds.Width && image.Height == bounds.Height;
        graphics.InterpolationMode = oneToOne ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBicubic;
        if (oneToOne)
        {
            graphics.PixelOffsetMode = PixelOffsetMode.Half;
        }

        // The finally block puts back the caller's interpolation and offset modes even if
        // DrawImage throws, because the same Graphics goes on to draw the caption.
        try
        {
            graphics.DrawImage(
                image,
                bounds,
                0,
                0,
                image.Width,
                image.Height,
                GraphicsUnit.Pixel,
                attributes);
        }
        finally
        {
            graphics.InterpolationMode = interpolation;
            graphics.PixelOffsetMode = offset;
        }
    }
}


/// Pill-shaped command button for the PrineZo forms.
///
/// Replaces the squared flat buttons found elsewhere with a rounded face and an icon at
/// the left.
[ToolboxItem(true)]
[DefaultEvent(nameof(Click))]
[DefaultProperty(nameof(Text))]
public class RockPillButton : Button
{
    private Image? _icon;
    private bool _isPrimary;
    private bool _isDanger;
    private bool _isLight;
    /// <summary>
    /// Set together by SetChromeFace. _chromeFace is read only while _hasChromeFace is true.
    /// </summary>
    private bool _hasChromeFace;
    /// <summary>
    /// Set by UseSwatchEdge and never cleared in this class.
    /// </summary>
    private bool _swatchEdge;
    private Color _chromeFace;
    private bool _centerText;
    private bool _wrapText;
    /// <summary>
    /// Driven by the mouse overrides and cleared on leave and on an enabled change. FillColor uses
    /// them to choose the hover and pressed shades, and pressed wins over hover.
    /// </summary>
    private bool _hover;
    private bool _pressed;

    public RockPillButton()
    {
        // With UserPaint the control draws every pixel itself. PaintFace fills the whole client
        // area before drawing the pill, so the corners outside the curve show the parent's colour.
        SetStyle(ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw
                | ControlStyles.Opaque, true);

        FlatStyle = FlatStyle.Flat;
        FlatAppearance.BorderSize = 0;
        FlatAppearance.MouseOverBackColor = Color.Transparent;
        FlatAppearance.MouseDownBackColor = Color.Transparent;
        UseVisualStyleBackColor = false;
        BackColor = RockTheme.Header;
        ForeColor = RockTheme.HeaderText;
        Cursor = Cursors.Hand;
        // The 11 pt size is the reference for the scale factor in GetPreferredSize: 11 pt gives 1,
        // and 16.5 pt gives 1.5.
        Font = new Font("Segoe UI Semibold", 11f, FontStyle.Regular, GraphicsUnit.Point);
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Size = new Size(120, 36);
        // A caption with an ampersand in it underlines the next letter unless this is off.
        UseMnemonic = false;
        TabStop = true;
    }

    [Category("Appearance")]
    [Description("Line icon drawn inside the pill.")]
    [DefaultValue(null)]
    public Image? Icon
    {
        get => _icon;
        // Each appearance setter only calls Invalidate, so the change shows on the next paint.
        // None of these setters asks for a new layout.
        set { _icon = value; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Bright blue pill, used for Exit.")]
    [DefaultValue(false)]
    public bool IsPrimary
    {
        get => _isPrimary;
        set { _isPrimary = value; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Red outline and pale red fill, used for Help.")]
    [DefaultValue(false)]
    public bool IsDanger
    {
        get => _isDanger;
        set { _isDanger = value; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Light blue pill with navy text and a soft blue border. For secondary buttons on a navy bar.")]
    [DefaultValue(false)]
    public bool IsLight
    {
        get => _isLight;
        set { _isLight = value; Invalidate(); }
    }

    /// <summary>
    /// Fills the face in a chosen colour instead of the theme's pill colours. Pass
    /// null to hand it back to the theme.
    /// </summary>
    public void SetChromeFace(Color? face)
    {
        if (face.HasValue)
        {
            _hasChromeFace = true;
            _chromeFace = face.Value;
        }
        else
        {
            // Clearing only drops the flag. The old colour stays in _chromeFace but is not read
            // until a new face is set.
            _hasChromeFace = false;
        }

        Invalidate();
    }

    [Category("Appearance")]
    [Description("Draws the label in the middle of the pill.")]
    [DefaultValue(false)]
    public bool CenterText
    {
        get => _centerText;
        set { _centerText = value; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Wraps the caption inside the pill. The height follows the wrapped lines.")]
    [DefaultValue(false)]
    public bool WrapText
    {
        get => _wrapText;
        set { _wrapText = value; Invalidate(); }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
        _hover = true;
        Invalidate();
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        _hover = false;
        _pressed = false;
        Invalidate();
        base.OnMouseLeave(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        // Only the left button shows the pressed shade. Releasing any button clears it.
        if (e.Button == MouseButtons.Left)
        {
            _pressed = true;
            Invalidate();
        }

        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        _pressed = false;
        Invalidate();
        base.OnMouseUp(e);
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        // Clears both flags so that, once the control is enabled again, it does not show a hover
        // or pressed shade left over from before.
        _hover = false;
        _pressed = false;
        Invalidate();
        base.OnEnabledChanged(e);
    }

    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        if (AutoSize && Parent is not null)
        {
            // An auto-sized button keeps the width it had when the text was longer
            // unless its owner lays out again.
            Parent.PerformLayout();
        }
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
        // A font under 5.5 pt gives a scale below 0.5, which is treated as 1 so the button does
        // not collapse.
        float scale = Font.SizeInPoints / 11f;
        if (scale < 0.5f)
        {
            scale = 1f;
        }

        if (_wrapText && !string.IsNullOrEmpty(Text))
        {
            int width = proposedSize.Width;
            // Layout engines may propose 0 or a huge width. Anything outside 48 to 8000 falls back
            // to the current width, or 220 if the control is narrower than 48.
            if (width < 48 || width > 8000)
            {
                width = Width >= 48 ? Width : 220;
            }

            // The 16 px taken off matches the 8 px side insets in DrawWrappedWords, so the
            // measured wrap is the same as the drawn one. For example, three 20 px lines give a
            // height of 60 + 18 = 78, with 48 as the floor.
            int textWidth = Math.Max(24, width - 16);
            Size fit = TextRenderer.MeasureText(Text, Font, new Size(textWidth, int.MaxValue),
                TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.TextBoxControl);
            return new Size(width, Math.Max(48, fit.Height + 18));
        }

        // A height of 36 or more is kept as it is. Anything lower is replaced with 36 scaled by
        // the font, so a 16.5 pt font gives 54.
        int height = Height >= 36 ? Height : (int)Math.Round(36f * scale);

        // A button with nothing in it draws a clean round disc.
        if (string.IsNullOrEmpty(Text))
        {
            // A square whose radius is half its height draws as a circle.
            return new Size(height, height);
        }

        Size label = TextRenderer.MeasureText(Text, Font, new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
        int padding = (int)Math.Round(10f * scale);
        int iconLane = _icon is not null ? (int)Math.Round(20f * scale) : 0;
        // This is padding, caption, padding, icon lane and 6 px of slack. At scale 1, an 80 px
        // caption with an icon gives 10 + 80 + 10 + 20 + 6 = 126 by 36.
        return new Size(padding + label.Width + padding + iconLane + (int)Math.Round(6f * scale), height);
    }

    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
        try
        {
            using var brush = new SolidBrush(CanvasColor());
            pevent.Graphics.FillRectangle(brush, ClientRectangle);
        }
        catch (Exception ex) when (ex is OutOfMemoryException || ex is ArgumentException || ex is ExternalException)
        {
            // GDI resource exhaustion: skipping one background frame beats raising on
            // every repaint of a busy panel.
        }
    }

    /// <summary>
    /// The same filter as the background pass: a paint that fails with one of these GDI errors
    /// skips this frame and does not throw.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        try
        {
            PaintFace(e);
        }
        catch (Exception ex) when (ex is OutOfMemoryException || ex is ArgumentException || ex is ExternalException)
        {
            // GDI resource exhaustion on a repaint: one frame missing the pill beats
            // taking the whole surface down with it.
        }
    }

    private void PaintFace(PaintEventArgs e)
    {
        var graphics = e.Graphics;
        // The canvas wash is drawn without anti-aliasing so its edges are hard. Smoothing is
        // switched on only for the curves and text that follow.
        graphics.SmoothingMode = SmoothingMode.None;
        graphics.PixelOffsetMode = PixelOffsetMode.Default;
        using (var wash = new SolidBrush(CanvasColor()))
        {
            graphics.FillRectangle(wash, ClientRectangle);
        }

        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

        var pill = ClientRectangle;
        // A 1 px inset keeps the anti-aliased edge of the pill inside the client area.
        pill.Inflate(-1, -1);
        if (pill.Width < 4 || pill.Height < 4)
        {
            return;
        }

        int radius = pill.Height / 2;

        Color border = Color.Transparent;
        int borderWidth = 0;
        // Border choice: a danger face gets a 2 px red outline, and a light face gets a 1 px soft
        // outline. The swatch edge is used only when neither applies, a chrome face is set, and
        // that face is pale.
        if (_isDanger)
        {
            border = RockTheme.Danger;
            borderWidth = 2;
        }
        else if (UseLightFace())
        {
            border = RockTheme.LightPillBorder;
            borderWidth = 1;
        }
        if (borderWidth == 0 && _swatchEdge && _hasChromeFace && SwatchNeedsEdge(_chromeFace))
        {
            border = Color.FromArgb(30, 41, 59);
            borderWidth = 2;
        }
        RockPaint.FillRounded(graphics, pill, radius, FillColor(), border, borderWidth);

        // The ring sits 3 px inside the pill, with a transparent fill so only its 2 px stroke
        // shows. Its colour is picked to contrast with the face.
        if (Focused && ShowFocusCues && Enabled)
        {
            var inner = pill;
            inner.Inflate(-3, -3);
            Color ring = _isDanger ? RockTheme.Danger : UseLightFace() ? RockTheme.Icon : Color.White;
            RockPaint.FillRounded(graphics, inner, Math.Max(4, inner.Height / 2), Color.Transparent, ring, 2);
        }

        DrawContents(graphics, pill);
    }

    /// <summary>
    /// Checked in this order: chrome face, then disabled, then danger, primary, light and plain. A
    /// disabled chrome face is paled by Wash, and a disabled light face gets its own grey further
    /// down.
    /// </summary>
    private Color FillColor()
    {
        if (_hasChromeFace)
        {
            return Enabled ? _chromeFace : Wash(_chromeFace);
        }

        if (!Enabled && !UseLightFace())
        {
            if (_isPrimary)
            {
                return Color.FromArgb(0x93, 0xC5, 0xFD);
            }
            if (_isDanger)
            {
                return RockTheme.DangerFill;
            }
            return Color.FromArgb(22, 48, 85);
        }
        if (_isDanger)
        {
            return _pressed ? RockTheme.DangerPressed : _hover ? RockTheme.DangerHover : RockTheme.DangerFill;
        }
        if (_isPrimary)
        {
            return _pressed ? RockTheme.PrimaryPressed : _hover ? RockTheme.PrimaryHover : RockTheme.Primary;
        }
        if (UseLightFace())
        {
            if (!Enabled)
            {
                return Color.FromArgb(203, 213, 225);
            }
            return _pressed ? RockTheme.LightPillPressed : _hover ? RockTheme.LightPillHover : RockTheme.LightPill;
        }
        return _pressed ? RockTheme.PillPressed : _hover ? RockTheme.PillHover : RockTheme.Pill;
    }

    private Color CanvasColor()
    {
        // Only a fully opaque parent colour is used. A parent whose BackColor is transparent or
        // partly transparent falls back to this control's own BackColor, and then to the theme
        // header colour.
        if (Parent is not null && Parent.BackColor.A == 255)
        {
            return Parent.BackColor;
        }
        return BackColor.A == 255 ? BackColor : RockTheme.Header;
    }

    /// <summary>
    /// Layout choice, checked in order: a wrapped caption; then an icon alone when there is no
    /// text; then a centred icon and label; otherwise an icon and label aligned left.
    /// </summary>
    private void DrawContents(Graphics graphics, Rectangle pill)
    {
        bool hasText = !string.IsNullOrEmpty(Text);
        if (_wrapText && hasText)
        {
            // The caption fills the whole face and carries its own word breaks, so the pill
            // height is the wrapped height.
            DrawWrappedWords(graphics, pill, TextColor());
            return;
        }

        if (!hasText)
        {
            // One measure for every caller, so every icon-only face of the same height
            // draws its glyph at the same size.
            int iconExtent = IconOnlyExtent(pill.Height);
            var iconOnly = new Rectangle(
                pill.Left + (pill.Width - iconExtent) / 2,
                pill.Top + (pill.Height - iconExtent) / 2,
                iconExtent,
                iconExtent);
            RockPaint.DrawIcon(graphics, _icon, iconOnly, Enabled ? 1f : 0.4f, IconTint());
            return;
        }

        if (_centerText)
        {
            DrawCenteredLabel(graphics, pill);
            return;
        }

        // Sizes scale from a 36 px design height. A 36 px control has a 34 px pill, which gives an
        // icon of 34*16/36 = 15, padding of 9 and a gap of 3 (integer division).
        int iconWidth = Math.Max(12, pill.Height * 16 / 36);
        int padding = Math.Max(8, pill.Height * 10 / 36);
        int gap = Math.Max(3, pill.Height * 4 / 36);

        int textLeft = pill.Left + padding;
        if (_icon is not null && iconWidth > 4)
        {
            var iconRect = new Rectangle(
                textLeft,
                pill.Top + (pill.Height - iconWidth) / 2,
                iconWidth,
                iconWidth);
            RockPaint.DrawIcon(graphics, _icon, iconRect, Enabled ? 1f : 0.4f, IconTint());
            textLeft = iconRect.Right + gap;
        }

        // The width drops to 0 when the icon uses up the face, and DrawFittingLine then draws no
        // text.
        var textRect = new Rectangle(
            textLeft,
            pill.Top,
            Math.Max(0, pill.Right - padding - textLeft),
            pill.Height);

        DrawFittingLine(graphics, Text, Font, textRect, TextColor(), center: false);
    }

    /// <summary>
    /// Lets a pale colour face show an outline.
    /// </summary>
    internal void UseSwatchEdge()
    {
        _swatchEdge = true;
        Invalidate();
    }

    /// <summary>
    /// True for a face too pale to tell apart from the sheet it sits on.
    /// </summary>
    private static bool SwatchNeedsEdge(Color face)
    {
        // These are the Rec. 601 luma weights on the 0–255 scale. White scores 255 and needs an
        // edge, while (100, 150, 200) scores about 141 and does not.
        double luminance = 0.299 * face.R + 0.587 * face.G + 0.114 * face.B;
        return luminance >= 150;
    }

    private static Color Wash(Color color)
    {
        static int Paled(int channel)
        {
            // Moves each channel 150/255 of the way toward 255, using integer division: 0 becomes
            // 150, and 100 becomes 100 + 155*150/255 = 191. Alpha is dropped, so the result is
            // opaque.
            return channel + (255 - channel) * 150 / 255;
        }

        return Color.FromArgb(Paled(color.R), Paled(color.G), Paled(color.B));
    }

    private Color TextColor()
    {
        // When disabled, pale faces (chrome, light, danger, primary) get dark slate text and the
        // plain navy face gets light grey text.
        if (!Enabled)
        {
            return _hasChromeFace || UseLightFace() || _isDanger || _isPrimary
                ? Color.FromArgb(30, 41, 59)
                : Color.FromArgb(226, 232, 240);
        }
        if (_hasChromeFace)
        {
            return ForeColor;
        }
        if (_isDanger)
        {
            return RockTheme.Danger;
        }
        return UseLightFace() ? RockTheme.Header : ForeColor;
    }

    /// <summary>
    /// How big an icon laid in an all-icon pill is.
    /// </summary>
    public static int IconOnlyExtent(int pillHeight)
    {
        // The extent is the pill minus 3 px clear all round.
        int extent = Math.Max(16, pillHeight - 6);
        // For a 34 px pill, the extent is 28 and the cap 30, giving 28. For an 18 px pill, the 16
        // px floor is over the cap of 14, so 14 is used. Below a 16 px pill, the cap settles at
        // 12.
        int cap = Math.Max(12, pillHeight - 4);
        return Math.Min(extent, cap);
    }

    private Color? IconTint()
    {
        // Light and danger faces keep the icon's own colours. Every other face, including primary
        // and chrome faces, recolours the icon to the theme's pill icon colour.
        if (UseLightFace() || _isDanger)
        {
            return null;
        }
        return RockTheme.PillIcon;
    }

    private bool UseLightFace()
    {
        // Danger and primary override light, so setting all three still gives the danger face.
        return _isLight && !_isDanger && !_isPrimary;
    }

    private void DrawCenteredLabel(Graphics graphics, Rectangle pill)
    {
        int iconWidth = Math.Max(12, pill.Height * 16 / 36);
        bool hasIcon = _icon is not null && iconWidth > 4;
        var flags = TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;
        var labelSize = TextRenderer.MeasureText(graphics, Text, Font,
            new Size(int.MaxValue, int.MaxValue), flags);
        int gap = hasIcon ? Math.Max(4, pill.Height * 6 / 36) : 0;
        int iconSide = hasIcon ? iconWidth : 0;
        int block = iconSide + gap + labelSize.Width;
        // Keeps 6 px clear on each side plus the icon lane. The block is centred only when the
        // label fits in what is left.
        int usable = Math.Max(0, pill.Width - 12 - iconSide - gap);

        if (labelSize.Width > usable)
        {
            // Too long for the face, so it runs the width between the icon's lane and the
            // right edge, fitted to one line. The icon keeps its fixed lane on the left.
            int laneWidth = hasIcon ? iconWidth + gap : 0;
            // The caption is centred in the space to the right of the icon lane and shrunk or cut
            // short by DrawFittingLine. The icon is pinned 6 px from the left edge.
            var run = new Rectangle(pill.Left + 6 + laneWidth, pill.Top, Math.Max(0, usable), pill.Height);

            DrawFittingLine(graphics, Text, Font, run, TextColor(), center: true);

            if (hasIcon)
            {
                var lane = new Rectangle(pill.Left + 6, pill.Top + (pill.Height - iconWidth) / 2, iconWidth, iconWidth);
                RockPaint.DrawIcon(graphics, _icon, lane, Enabled ? 1f : 0.4f, IconTint());
            }
            return;
        }

        // For example, a 118 px pill with a 60 px label, a 15 px icon and a 5 px gap gives a block
        // of 80 px, which starts 19 px in.
        int x = pill.Left + Math.Max(0, (pill.Width - block) / 2);

        if (hasIcon)
        {
            var icon = new Rectangle(x, pill.Top + (pill.Height - iconWidth) / 2, iconWidth, iconWidth);
            RockPaint.DrawIcon(graphics, _icon, icon, Enabled ? 1f : 0.4f, IconTint());
            x = icon.Right + gap;
        }

        var textRect = new Rectangle(x, pill.Top, labelSize.Width + 4, pill.Height);
        var textColor = TextColor();
        // A multi-line caption is drawn across the whole pill rather than in textRect, so its
        // lines are centred on the pill and not placed beside the icon.
        if (Text.Contains('\n'))
        {
            DrawWrappedLabel(graphics, pill, textColor);
        }
        else
        {
            DrawFittingLine(graphics, Text, Font, textRect, textColor, center: false);
        }
    }

    /// <summary>
    /// Draws one line, shrunk until it fits the width it is given.
    /// </summary>
    private static void DrawFittingLine(Graphics graphics, string text, Font font, Rectangle bounds, Color color, bool center)
    {
        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return;
        }

        var measure = TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;
        // The fitted font is disposed when this method returns. An ellipsis is added only when
        // even the 8 pt floor is still too wide.
        using var fitted = FitFont(graphics, text, font, bounds.Width, minimumSize: 8f);
        var natural = TextRenderer.MeasureText(graphics, text, fitted, new Size(int.MaxValue, int.MaxValue), measure);
        var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
        flags |= center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
        if (natural.Width > bounds.Width)
        {
            flags |= TextFormatFlags.EndEllipsis;
        }
        TextRenderer.DrawText(graphics, text, fitted, bounds, color, flags);
    }

    /// <summary>
    /// The largest size at or below the draw size that measures within <paramref name="width"/>.
    /// When even the floor does not fit, the floor comes back and the clip takes the rest.
    /// </summary>
    private static Font FitFont(Graphics graphics, string text, Font basis, int width, float minimumSize)
    {
        // Steps down 0.5 pt at a time from the basis size, creating a new Font for each try and
        // disposing the ones that fail. For a basis of 11 pt and a caption that first fits at 9.5
        // pt, it tries 11, 10.5, 10 and 9.5. The Font returned belongs to the caller.
        float size = basis.Size;
        var flags = TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;

        while (true)
        {
            var candidate = new Font(basis.FontFamily, size, basis.Style, GraphicsUnit.Point);
            var fit = TextRenderer.MeasureText(graphics, text, candidate, new Size(int.MaxValue, int.MaxValue), flags);
            // A basis already at or below the floor returns on the first pass, whether or not the
            // text fits.
            if (fit.Width <= width || size <= minimumSize)
            {
                return candidate;
            }

            candidate.Dispose();
            float next = size - 0.5f;
            if (next < minimumSize)
            {
                next = minimumSize;
            }
            // A guard in case I am ever handed a size below the floor: never fit, never shrink.
            if (next >= size)
            {
                return new Font(basis.FontFamily, minimumSize, basis.Style, GraphicsUnit.Point);
            }
            size = next;
        }
    }

    private void DrawWrappedWords(Graphics graphics, Rectangle pill, Color text)
    {
        // TextBoxControl makes the wrapping behave as it does in a text box. The same flags and
        // the 16 px side inset are used when GetPreferredSize measures, so the drawn lines match
        // the height it asked for.
        var flags = TextFormatFlags.WordBreak | TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix
                    | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.TextBoxControl;
        var area = new Rectangle(
            pill.Left + 8,
            pill.Top + 4,
            Math.Max(1, pill.Width - 16),
            Math.Max(1, pill.Height - 8));
        TextRenderer.DrawText(graphics, Text, Font, area, text, flags);
    }

    private void DrawWrappedLabel(Graphics graphics, Rectangle pill, Color text)
    {
        // CRLF is turned into LF first, so that splitting on '\n' leaves no stray '\r' in a line.
        var lines = Text.Replace("\r\n", "\n").Split('\n');
        var flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;
        int lineHeight = 0;
        foreach (var line in lines)
        {
            // Every line gets the height of the tallest one, so the spacing stays even.
            lineHeight = Math.Max(lineHeight,
                TextRenderer.MeasureText(graphics, line, Font, new Size(int.MaxValue, int.MaxValue), flags).Height);
        }

        int blockHeight = lineHeight * lines.Length;
        // The block is centred vertically, and the clamp starts a block taller than the pill at
        // its top. For example, two 20 px lines in a 34 px pill start at pill.Top.
        int top = pill.Top + Math.Max(0, (pill.Height - blockHeight) / 2);
        foreach (var line in lines)
        {
            var lineRect = new Rectangle(pill.Left + 6, top, Math.Max(0, pill.Width - 12), lineHeight);
            TextRenderer.DrawText(graphics, line, Font, lineRect, text, flags);
            top += lineHeight;
        }
    }
}
