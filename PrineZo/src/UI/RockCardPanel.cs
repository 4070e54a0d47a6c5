using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Rounded near-white card that groups the controls of one section, in place of a GroupBox.
/// An optional title is drawn at the top left; children are placed by the caller below it.
/// </summary>
[ToolboxItem(true)]
[DefaultProperty(nameof(Title))]
public class RockCardPanel : Panel
{
    private string _title = string.Empty;
    private bool _compactTitle;

    public RockCardPanel()
    {
        SetStyle(ControlStyles.UserPaint |
                 ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.OptimizedDoubleBuffer |
                 ControlStyles.ResizeRedraw |
                 ControlStyles.SupportsTransparentBackColor, true);
        DoubleBuffered = true;

        BackColor = RockTheme.Card;
        ForeColor = RockTheme.Label;
    }

    [Category("Appearance")]
    [Description("Section title drawn at the top left of the card. Empty draws none.")]
    [DefaultValue("")]
    public string Title
    {
        get => _title;
        set
        {
            _title = value ?? string.Empty;
            Invalidate();
        }
    }

    /// <summary>
    /// Draws the title in a small fixed size instead of the card's own font. Cards that carry
    /// a large font for their fields (20 pt and up) set this so the title does not tower.
    /// </summary>
    [Category("Appearance")]
    [Description("Draws the title small, whatever the card's font.")]
    [DefaultValue(false)]
    public bool CompactTitle
    {
        get => _compactTitle;
        set
        {
            _compactTitle = value;
            Invalidate();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var graphics = e.Graphics;

        // The corners outside the rounded face show the parent's colour.
        Color canvas = Parent?.BackColor ?? RockTheme.Page;
        if (canvas.A < 255)
        {
            canvas = RockTheme.Page;
        }

        graphics.SmoothingMode = SmoothingMode.None;
        using (var wash = new SolidBrush(canvas))
        {
            graphics.FillRectangle(wash, ClientRectangle);
        }

        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        var face = ClientRectangle;
        face.Width -= 1;
        face.Height -= 1;
        if (face.Width >= 2 && face.Height >= 2)
        {
            Color fill = BackColor.A < 255 ? RockTheme.Card : BackColor;
            RockPaint.FillRounded(graphics, face, RockTheme.CardRadius, fill, RockTheme.CardBorder, 1);
        }

        if (_title.Length > 0)
        {
            // A compact title sits higher and smaller, so fields placed from y = 40 clear it;
            // the full title leaves the fields from y = 48.
            using var font = _compactTitle
                ? new Font("Segoe UI Semibold", 11f, FontStyle.Regular, GraphicsUnit.Point)
                : new Font("Segoe UI Semibold", 14f, FontStyle.Regular, GraphicsUnit.Point);
            int top = _compactTitle ? 8 : 12;
            var band = new Rectangle(16, top, Math.Max(0, Width - 32), font.Height + 4);
            TextRenderer.DrawText(graphics, _title, font, band, RockTheme.Header,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine |
                TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
        }

        base.OnPaint(e);
    }
}
