/*
 * Draws a rounded card button entirely by hand. Mouse and enable overrides set the hover and press
 * flags, and each property setter or state change invalidates the control. OnPaint then redraws
 * from the current fields in a fixed order. PaintFace fills the canvas colour, draws the bordered
 * card, an optional focus ring and an optional icon tile, then passes the space left over to
 * DrawCaption. FillColor and CanvasColor pick the colours from the danger, enabled, hover and
 * press state, and a repaint that hits a GDI error skips that frame instead of throwing.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Large rounded card that acts as a button: the main-menu tiles and the big choices of the
/// chooser screens. An icon tile sits at the left, the caption beside it and an optional
/// subtitle under the caption.
/// </summary>
[ToolboxItem(true)]
[DefaultEvent(nameof(Click))]
[DefaultProperty(nameof(Text))]
public class RockCardButton : Button
{
    private Image? _icon;
    private string _subtitle = string.Empty;
    private bool _centerText;
    private bool _isDanger;
    private Color _accentColor = RockTheme.Icon;
    /// <summary>
    /// _hover and _pressed are view state only. They are cleared on mouse leave and on enable
    /// changes, so a card disabled in the middle of a press is not left drawn pressed.
    /// </summary>
    private bool _hover;
    private bool _pressed;

    public RockCardButton()
    {
        // The whole face is painted here; the system draws nothing under it.
        SetStyle(ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw
                | ControlStyles.Opaque, true);

        // Flat style, a zero border and transparent mouse colours keep the button's flat-style
        // hover and down colours from adding to the face painted here.
        FlatStyle = FlatStyle.Flat;
        FlatAppearance.BorderSize = 0;
        FlatAppearance.MouseOverBackColor = Color.Transparent;
        FlatAppearance.MouseDownBackColor = Color.Transparent;
        UseVisualStyleBackColor = false;
        BackColor = RockTheme.Page;
        ForeColor = RockTheme.Label;
        Cursor = Cursors.Hand;
        Font = new Font("Segoe UI Semibold", 20f, FontStyle.Regular, GraphicsUnit.Point);
        Size = new Size(400, 118);
        // With mnemonics off, an ampersand in the caption is shown as typed, matching the NoPrefix
        // flag DrawCaption uses.
        UseMnemonic = false;
        TabStop = true;
    }

    [Category("Appearance")]
    [Description("Line icon drawn in the tile at the left of the card.")]
    [DefaultValue(null)]
    public Image? Icon
    {
        get => _icon;
        set { _icon = value; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Smaller line drawn under the caption. Empty draws none.")]
    [DefaultValue("")]
    public string Subtitle
    {
        get => _subtitle;
        // Null is stored as empty, so DrawCaption can test Length without a null check.
        set { _subtitle = value ?? string.Empty; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Centres the caption (and subtitle) on the card instead of beside the icon.")]
    [DefaultValue(false)]
    public bool CenterText
    {
        get => _centerText;
        set { _centerText = value; Invalidate(); }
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
    [Description("Colour of the icon.")]
    public Color AccentColor
    {
        get => _accentColor;
        set { _accentColor = value; Invalidate(); }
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
        // Leaving also clears the press, so dragging off the card with the button held shows it
        // unpressed.
        _pressed = false;
        Invalidate();
        base.OnMouseLeave(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        // Only the left button draws the pressed state.
        if (e.Button == MouseButtons.Left)
        {
            _pressed = true;
            Invalidate();
        }

        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        // Releasing any button clears the press, whichever button set it.
        _pressed = false;
        Invalidate();
        base.OnMouseUp(e);
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        _hover = false;
        _pressed = false;
        Invalidate();
        base.OnEnabledChanged(e);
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
            // GDI resource exhaustion: one background frame missing is better than a throw.
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        try
        {
            PaintFace(e.Graphics);
        }
        catch (Exception ex) when (ex is OutOfMemoryException || ex is ArgumentException || ex is ExternalException)
        {
            // GDI resource exhaustion on a repaint: skip this frame of the card.
        }
    }

    private void PaintFace(Graphics graphics)
    {
        // The wash is drawn without anti-aliasing so the corners outside the card are solid.
        // Anti-aliasing is then turned on for the rounded shapes only.
        graphics.SmoothingMode = SmoothingMode.None;
        using (var wash = new SolidBrush(CanvasColor()))
        {
            graphics.FillRectangle(wash, ClientRectangle);
        }

        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

        var card = ClientRectangle;
        // Shrinking by one pixel keeps the border stroke inside the control. A 400 by 118 card
        // becomes 398 by 116 at (1,1), and below 8 px only the wash is drawn.
        card.Inflate(-1, -1);
        if (card.Width < 8 || card.Height < 8)
        {
            return;
        }

        // A danger card always gets the red border. Otherwise the lighter border shows only while
        // the mouse is over an enabled card.
        Color border = _isDanger ? RockTheme.Danger : _hover && Enabled ? RockTheme.LightPillBorder : RockTheme.CardBorder;
        RockPaint.FillRounded(graphics, card, RockTheme.CardRadius, FillColor(), border, _isDanger ? 2 : 1);

        if (Focused && ShowFocusCues && Enabled)
        {
            var ring = card;
            // The focus ring sits 4 px inside the card, with its radius reduced by 4 but kept at 4
            // or more. Its fill is transparent, so only the outline shows.
            ring.Inflate(-4, -4);
            RockPaint.FillRounded(graphics, ring, Math.Max(4, RockTheme.CardRadius - 4), Color.Transparent,
                _isDanger ? RockTheme.Danger : RockTheme.Primary, 2);
        }

        var content = card;
        // Content padding is 16 px at the sides and 8 px at top and bottom. With the default size,
        // the 398 by 116 card at (1,1) gives content at (17,9), 366 by 100.
        content.Inflate(-16, -8);
        if (content.Width < 4 || content.Height < 4)
        {
            return;
        }

        if (!_centerText && _icon is not null)
        {
            // The tile is the theme's 64 px, smaller on a short card, with the glyph inside it.
            int tile = Math.Min(RockTheme.IconTileSize, content.Height);
            // For a 64 px tile in 100 px of content, the tile top is 9 + (100 - 64) / 2 = 27. The
            // glyph is inset by 64 / 5 = 12 on each side, leaving 40 by 40.
            var tileRect = new Rectangle(content.Left, content.Top + (content.Height - tile) / 2, tile, tile);
            RockPaint.FillRounded(graphics, tileRect, RockTheme.CardRadius, RockTheme.IconTile, RockTheme.CardBorder, 1);
            var glyph = tileRect;
            glyph.Inflate(-tile / 5, -tile / 5);
            RockPaint.DrawIcon(graphics, _icon, glyph, Enabled ? 1f : 0.4f, _isDanger ? RockTheme.Danger : _accentColor);
            int shift = tile + 16;
            // The caption then starts tile + 16 px further right, and Math.Max keeps the width
            // from going negative on a narrow card.
            content = new Rectangle(content.Left + shift, content.Top, Math.Max(0, content.Width - shift), content.Height);
        }

        DrawCaption(graphics, content);
    }

    private void DrawCaption(Graphics graphics, Rectangle area)
    {
        var align = _centerText ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
        var flags = align | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.EndEllipsis;
        // Disabled grey takes precedence over danger red, and danger red takes precedence over
        // ForeColor.
        Color textColor = !Enabled ? RockTheme.LabelDisabled : _isDanger ? RockTheme.Danger : ForeColor;
        string caption = Text ?? string.Empty;

        if (_subtitle.Length == 0)
        {
            // One caption, wrapped onto more lines when the card is too narrow for it.
            TextRenderer.DrawText(graphics, caption, Font, area, textColor,
                flags | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            return;
        }

        // Caption and subtitle are measured as one block and centred vertically together.
        using var small = new Font("Segoe UI", Math.Max(8f, Font.SizeInPoints * 0.55f), FontStyle.Regular, GraphicsUnit.Point);
        // Both blocks are measured at the area's width with unbounded height, so the wrapped
        // height is what gets counted.
        var measureFlags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.WordBreak;
        Size captionSize = TextRenderer.MeasureText(graphics, caption, Font, new Size(area.Width, int.MaxValue), measureFlags);
        Size subtitleSize = TextRenderer.MeasureText(graphics, _subtitle, small, new Size(area.Width, int.MaxValue), measureFlags);
        int gap = 4;
        // Example: an area 100 high with a 36 px caption, 4 px gap and 20 px subtitle starts at
        // area.Top + 20. A block taller than the area starts at the top instead of above it.
        int top = area.Top + Math.Max(0, (area.Height - captionSize.Height - gap - subtitleSize.Height) / 2);

        // The caption height is capped at the area's height.
        var captionRect = new Rectangle(area.Left, top, area.Width, Math.Min(captionSize.Height, area.Height));
        TextRenderer.DrawText(graphics, caption, Font, captionRect, textColor, flags | TextFormatFlags.WordBreak);

        int subtitleTop = captionRect.Bottom + gap;
        // The subtitle gets whatever lies below the caption. If the caption used all of the area,
        // the subtitle height is zero.
        var subtitleRect = new Rectangle(area.Left, subtitleTop, area.Width, Math.Max(0, area.Bottom - subtitleTop));
        Color subtitleColor = Enabled ? Color.FromArgb(71, 85, 105) : RockTheme.LabelDisabled;
        TextRenderer.DrawText(graphics, _subtitle, small, subtitleRect, subtitleColor, flags | TextFormatFlags.WordBreak);
    }

    private Color FillColor()
    {
        if (_isDanger)
        {
            // A disabled danger card shows the plain danger fill. Otherwise a press takes
            // precedence over hover.
            return !Enabled ? RockTheme.DangerFill : _pressed ? RockTheme.DangerPressed : _hover ? RockTheme.DangerHover : RockTheme.DangerFill;
        }

        if (!Enabled)
        {
            return RockTheme.Card;
        }

        return _pressed ? RockTheme.CardPressed : _hover ? RockTheme.CardHover : RockTheme.Card;
    }

    private Color CanvasColor()
    {
        // The corners outside the card take the parent's colour when it is opaque.
        if (Parent is not null && Parent.BackColor.A == 255)
        {
            // An opaque parent colour is used first, then the control's own colour if that is
            // opaque, and the page colour as the last choice.
            return Parent.BackColor;
        }
        return BackColor.A == 255 ? BackColor : RockTheme.Page;
    }
}
