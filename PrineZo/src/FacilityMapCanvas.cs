namespace PrineZo;

/// <summary>
/// One pin on a campus map or floor plan: a facility or a room, placed at a share of the
/// picture's width and height (0 to 1). A pin without a place has no X and Y.
/// </summary>
public sealed class FacilityMapPin
{
    /// <summary>The facility id on the campus map, the room id on a floor plan.</summary>
    public int Id { get; set; }
    public string Label { get; set; } = string.Empty;
    public double? X { get; set; }
    public double? Y { get; set; }

    public bool IsPlaced => X.HasValue && Y.HasValue;

    public FacilityMapPin Copy() => new FacilityMapPin { Id = Id, Label = Label, X = X, Y = Y };
}

/// <summary>
/// Shows a map picture, scaled to fit, with its pins. When Editable, a click moves the active
/// pin (the one whose Id is ActiveId) to the clicked spot.
/// </summary>
public sealed class FacilityMapCanvas : Control
{
    private Image? _picture;
    private List<FacilityMapPin> _pins = new();
    private int _activeId;

    public FacilityMapCanvas()
    {
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        BackColor = Color.White;
    }

    public Image? Picture
    {
        get { return _picture; }
        set { _picture = value; Invalidate(); }
    }

    public List<FacilityMapPin> Pins
    {
        get { return _pins; }
        set { _pins = value ?? new List<FacilityMapPin>(); Invalidate(); }
    }

    public int ActiveId
    {
        get { return _activeId; }
        set { _activeId = value; Invalidate(); }
    }

    public bool Editable { get; set; }

    /// <summary>Raised after a click placed the active pin.</summary>
    public event EventHandler? PinPlaced;

    /// <summary>The picture's rectangle inside the control, keeping its proportions.</summary>
    private Rectangle PictureBounds()
    {
        if (_picture == null || _picture.Width <= 0 || _picture.Height <= 0 || ClientSize.Width <= 0 || ClientSize.Height <= 0)
            return Rectangle.Empty;
        double scale = Math.Min((double)ClientSize.Width / _picture.Width, (double)ClientSize.Height / _picture.Height);
        int width = Math.Max(1, (int)(_picture.Width * scale));
        int height = Math.Max(1, (int)(_picture.Height * scale));
        return new Rectangle((ClientSize.Width - width) / 2, (ClientSize.Height - height) / 2, width, height);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        Rectangle bounds = PictureBounds();
        if (bounds.IsEmpty)
            return;
        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        e.Graphics.DrawImage(_picture!, bounds);
        float radius = Math.Max(6f, Font.Size * 0.6f);
        // The active pin is drawn last so it sits above the others.
        foreach (FacilityMapPin pin in _pins.Where(p => p.IsPlaced).OrderBy(p => p.Id == _activeId))
        {
            float x = bounds.X + (float)(pin.X!.Value * bounds.Width);
            float y = bounds.Y + (float)(pin.Y!.Value * bounds.Height);
            bool active = pin.Id == _activeId;
            float size = active ? radius * 1.6f : radius;
            RectangleF dot = new RectangleF(x - size, y - size, size * 2, size * 2);
            using (SolidBrush fill = new SolidBrush(active ? Color.FromArgb(220, 38, 38) : Color.FromArgb(100, 116, 139)))
            using (Pen outline = new Pen(Color.Black, active ? 2.5f : 1f))
            {
                e.Graphics.FillEllipse(fill, dot);
                e.Graphics.DrawEllipse(outline, dot);
            }
            if (!string.IsNullOrWhiteSpace(pin.Label))
            {
                using SolidBrush text = new SolidBrush(ForeColor);
                e.Graphics.DrawString(pin.Label, Font, text, x + size + 3, y - Font.Height / 2f);
            }
        }
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
        base.OnMouseClick(e);
        if (!Editable || e.Button != MouseButtons.Left)
            return;
        Rectangle bounds = PictureBounds();
        if (bounds.IsEmpty || !bounds.Contains(e.Location))
            return;
        FacilityMapPin? active = _pins.FirstOrDefault(p => p.Id == _activeId);
        if (active == null)
            return;
        active.X = (double)(e.X - bounds.X) / bounds.Width;
        active.Y = (double)(e.Y - bounds.Y) / bounds.Height;
        Invalidate();
        PinPlaced?.Invoke(this, EventArgs.Empty);
    }
}
