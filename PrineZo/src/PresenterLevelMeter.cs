namespace PrineZo;

/// <summary>A moving bar showing how loud the auto-follow microphone hears the room, 0 to 100 percent.</summary>
public sealed class PresenterLevelMeter : Control
{
    private int _level;

    public PresenterLevelMeter()
    {
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
            | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        BackColor = Color.White;
        ForeColor = Color.Black;
        Size = new Size(240, 28);
    }

    /// <summary>The level last shown, 0..100.</summary>
    public int Level => _level;

    /// <summary>Shows a new level; values outside 0..100 are held to that range.</summary>
    public void SetLevel(int percent)
    {
        int level = Math.Clamp(percent, 0, 100);
        if (level == _level) return;
        _level = level;
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        Rectangle box = new Rectangle(0, 0, Math.Max(1, Width - 1), Math.Max(1, Height - 1));
        e.Graphics.Clear(BackColor);
        int filled = (int)Math.Round(box.Width * (_level / 100d));
        if (filled > 0)
        {
            // Green while comfortable, amber when loud, red near clipping.
            Color bar = _level >= 90 ? Color.FromArgb(220, 38, 38)
                : _level >= 70 ? Color.FromArgb(245, 158, 11)
                : Color.FromArgb(22, 163, 74);
            using var brush = new SolidBrush(bar);
            e.Graphics.FillRectangle(brush, 0, 0, filled, Height);
        }
        using (var border = new Pen(Color.FromArgb(120, 120, 120)))
        {
            e.Graphics.DrawRectangle(border, box);
        }
        TextRenderer.DrawText(e.Graphics, _level.ToString(System.Globalization.CultureInfo.CurrentCulture) + "%", Font,
            ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
    }
}
