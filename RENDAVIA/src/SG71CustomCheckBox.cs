/*
 * Draws a square check box with no label, whose fill, border, glow and checkmark fade in over
 * several timer ticks instead of switching at once. A click flips Checked, which raises
 * CheckedChanged at once and starts a 15 ms timer. Each tick eases _checkProgress toward the
 * checked state and _hoverProgress toward the hover state, repaints, and stops the timer once both
 * have settled. OnPaint reads those two values to size the glow, blend the border colour, and fade
 * and scale the checkmark. Each SG71Theme colour change overwrites the checked colour until
 * Dispose unsubscribes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace RENDAVIA
{
    [DefaultEvent("CheckedChanged")]
    [DefaultProperty("Checked")]
    [ToolboxItem(true)]
    [Description("A standalone premium checkbox without label text. Features smooth bloom glow and animations.")]
    public class SG71CustomCheckBox : Control
    {
        private bool _checked = false;
        /// <summary>
        /// Runs from 0 (unchecked) to 1 (checked) and lags behind _checked. It drives the fill
        /// alpha, the border blend, the glow strength and the checkmark scale.
        /// </summary>
        private float _checkProgress = 0f;
        /// <summary>
        /// Runs from 0 to 1 following _isHovered. It feeds only the glow, at half weight.
        /// </summary>
        private float _hoverProgress = 0f;
        /// <summary>
        /// One timer drives both progress values. Every state change starts it, and it stops itself
        /// when nothing is left to animate.
        /// </summary>
        private System.Windows.Forms.Timer _animTimer;
        private bool _isHovered = false;
        private Color _checkedColor = SG71Theme.PrimaryColor;
        private Color _uncheckedColor = Color.FromArgb(60, 60, 65);
        private Color _disabledColor = Color.FromArgb(100, 100, 100);
        private Color _checkMarkColor = Color.White;
        /// <summary>
        /// Color.Empty means the glow takes the checked colour, or the disabled colour while the
        /// control is disabled; see OnPaint.
        /// </summary>
        private Color _glowColor = Color.Empty;

        private int _checkBoxSize = 20;
        private int _cornerRadius = 4;
        private bool _enableGlow = true;
        private int _glowIntensity = 35;
        private int _glowSize = 12;

        [Category("RENDAVIA")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool Checked
        {
            get => _checked;
            set
            {
                // Only a real change raises the event and starts the animation, so assigning the
                // current value does nothing.
                if (_checked != value)
                {
                    _checked = value;
                    // The event fires before any animation step, so handlers read the new value
                    // while the control still draws the old state.
                    CheckedChanged?.Invoke(this, EventArgs.Empty);
                    // No Invalidate is needed here because the first timer tick repaints about 15
                    // ms later.
                    _animTimer.Start();
                }
            }
        }

        [Category("RENDAVIA")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color CheckedColor
        {
            get => _checkedColor;
            set { _checkedColor = value; Invalidate(); }
        }

        [Category("RENDAVIA")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color UncheckedColor
        {
            get => _uncheckedColor;
            set { _uncheckedColor = value; Invalidate(); }
        }

        [Category("RENDAVIA")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color CheckMarkColor
        {
            get => _checkMarkColor;
            set { _checkMarkColor = value; Invalidate(); }
        }

        [Category("RENDAVIA")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int CheckBoxSize
        {
            get => _checkBoxSize;
            set { _checkBoxSize = value; Invalidate(); }
        }

        [Category("RENDAVIA")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int CornerRadius
        {
            get => _cornerRadius;
            set { _cornerRadius = value; Invalidate(); }
        }

        [Category("RENDAVIA Glow")]
        [Description("Enable or disable the glow effect.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool EnableGlow
        {
            get => _enableGlow;
            set { _enableGlow = value; Invalidate(); }
        }

        [Category("RENDAVIA Glow")]
        [Description("Color of the glow effect. If empty, uses the CheckedColor.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color GlowColor
        {
            get => _glowColor;
            set { _glowColor = value; Invalidate(); }
        }

        [Category("RENDAVIA Glow")]
        [Description("Intensity of the glow effect (1-100).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int GlowIntensity
        {
            get => _glowIntensity;
            // Clamped to 1..100, so 0 becomes 1 and 250 becomes 100.
            set { _glowIntensity = Math.Max(1, Math.Min(100, value)); Invalidate(); }
        }

        [Category("RENDAVIA Glow")]
        [Description("Size of the glow effect in pixels.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int GlowSize
        {
            get => _glowSize;
            // Negative values become 0.
            set { _glowSize = Math.Max(0, value); Invalidate(); }
        }

        public event EventHandler CheckedChanged;

        public SG71CustomCheckBox()
        {
            // Double buffering keeps the repaint on every tick from flickering. ResizeRedraw
            // repaints on resize because the box is centred in the client area.
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | 
                     ControlStyles.AllPaintingInWmPaint | ControlStyles.SupportsTransparentBackColor | 
                     ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;
            BackColor = Color.Transparent;
            Size = new Size(20, 20);
            Cursor = Cursors.Hand;

            _animTimer = new System.Windows.Forms.Timer { Interval = 15 };
            _animTimer.Tick += (s, e) =>
            {
                bool animating = false;

                // Check animation
                float targetCheck = _checked ? 1f : 0f;
                if (Math.Abs(_checkProgress - targetCheck) > 0.01f)
                {
                    // Exponential easing closes 15% of the remaining gap on each tick, so from 0
                    // the values run 0.15, 0.2775, 0.386 and so on. The gap falls below 0.01 after
                    // 29 ticks (0.85^29 ≈ 0.009), so the next tick snaps, about 30 ticks in all.
                    _checkProgress += (targetCheck - _checkProgress) * 0.15f;
                    animating = true;
                }
                else
                {
                    // Snapping to the exact target ends an approach that would otherwise never
                    // arrive, and this lets the timer stop.
                    _checkProgress = targetCheck;
                }

                // Hover animation
                float targetHover = _isHovered ? 1f : 0f;
                if (Math.Abs(_hoverProgress - targetHover) > 0.01f)
                {
                    // Hover eases more slowly, closing 12% of the gap per tick, which takes about
                    // 37 ticks from 0 to 1.
                    _hoverProgress += (targetHover - _hoverProgress) * 0.12f;
                    animating = true;
                }
                else
                {
                    _hoverProgress = targetHover;
                }

                // The timer stops only on a tick where neither value moved, and the Invalidate
                // below still paints the snapped values.
                if (!animating) _animTimer.Stop();
                Invalidate();
            };

            // Listen for global color changes
            SG71Theme.ColorChanged += OnThemeColorChanged;
        }

        private void OnThemeColorChanged(object sender, EventArgs e)
        {
            // This also replaces any colour set earlier through CheckedColor.
            _checkedColor = SG71Theme.PrimaryColor;
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            if (Enabled)
            {
                // Hover turns on only while the control is enabled.
                _isHovered = true;
                _animTimer.Start();
            }
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Cleared regardless of Enabled.
            _isHovered = false;
            _animTimer.Start();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A disabled control ignores presses entirely, and the base MouseDown event is not
            // raised either.
            if (Enabled)
            {
                base.OnMouseDown(e);
                // Toggles on press rather than on release, through the setter, so the event and
                // the animation follow.
                Checked = !Checked;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            // The box is the largest square that fits, centred. For example, a 30x20 control gives
            // size 20 at x = 5, y = 0.
            int size = Math.Min(Width, Height);
            int x = (Width - size) / 2;
            int y = (Height - size) / 2;
            RectangleF checkRect = new RectangleF(x, y, size, size);

            Color checkedColor = Enabled ? _checkedColor : _disabledColor;
            Color glowBase = _glowColor.IsEmpty ? checkedColor : _glowColor;
            // Glow strength is the larger of the check progress and half the hover progress, so
            // hovering over an unchecked box reaches 0.5. A disabled control uses a fixed 0.7.
            float activeHover = Enabled ? Math.Max(_checkProgress, _hoverProgress * 0.5f) : 0.7f;

            // ============================================================
            // BLOOM GLOW
            // ============================================================
            if (_enableGlow && activeHover > 0.01f)
            {
                int bloomPasses = 5;
                float maxBloomExpand = size * 0.6f;

                // Five concentric layers, each larger and fainter, overlap so their alpha builds
                // up near the box. For an enabled, fully checked box of size 20, maxBloomExpand is
                // 12, so pass b grows by 2.4·b px with alpha 35/b: 35, 17, 11, 8 and 7.
                for (int b = 1; b <= bloomPasses; b++)
                {
                    int alpha = (int)((Enabled ? 35 : 15) * activeHover / b);
                    float expand = (b * maxBloomExpand) / bloomPasses;

                    RectangleF bloomRect = checkRect;
                    bloomRect.Inflate(expand, expand);

                    // The radius grows by half the expansion so the outer layers stay rounded
                    // instead of showing tight corners.
                    using (GraphicsPath bloomPath = GetRoundedPath(bloomRect, _cornerRadius + (int)(expand / 2f)))
                    using (SolidBrush bloomBrush = new SolidBrush(Color.FromArgb(alpha, glowBase)))
                    {
                        g.FillPath(bloomBrush, bloomPath);
                    }
                }
            }
            
            // ============================================================
            // BORDER
            // ============================================================
            Color bgColor = Enabled ? _uncheckedColor : Color.FromArgb(50, 50, 50);
            // The border colour moves from the background colour to the checked colour as
            // _checkProgress rises; at 0.5 each channel sits at the midpoint.
            Color borderColor = BlendColors(bgColor, _checkedColor, _checkProgress);

            RectangleF bgRect = checkRect;
            // Inset by half of the 1.5 px pen width so the stroke stays inside checkRect.
            bgRect.Inflate(-0.75f, -0.75f);
            
            using (GraphicsPath bgPath = GetRoundedPath(bgRect, _cornerRadius))
            using (Pen borderPen = new Pen(borderColor, 1.5f))
            {
                g.DrawPath(borderPen, bgPath);
            }
            
            // ============================================================
            // CHECKED STATE
            // ============================================================
            float showChecked = Enabled ? _checkProgress : (_checked ? 0.7f : 0f);
            // A disabled box shows a fixed 0.7 when checked and nothing when unchecked, ignoring
            // animation progress.
            if (showChecked > 0.01f)
            {
                RectangleF innerRect = checkRect;
                innerRect.Inflate(-0.75f, -0.75f);
                
                // Fill alpha scales with progress, so halfway gives 255·0.5 = 127, and a checked
                // disabled box gets 100·0.7 = 70.
                using (GraphicsPath innerPath = GetRoundedPath(innerRect, _cornerRadius))
                using (SolidBrush fillBrush = new SolidBrush(Color.FromArgb((int)((Enabled ? 255 : 100) * showChecked), _checkedColor)))
                {
                    g.FillPath(fillBrush, innerPath);
                }

                // Checkmark
                if (Enabled)
                {
                    // The checkmark is drawn only while the control is enabled, with the same fade
                    // as the fill.
                    using (Pen checkPen = new Pen(Color.FromArgb((int)(255 * showChecked), _checkMarkColor), 2f))
                    {
                        checkPen.StartCap = LineCap.Round;
                        checkPen.EndCap = LineCap.Round;
                        checkPen.LineJoin = LineJoin.Round;

                        // Three points, placed as fractions of the box, form the tick. For size 20
                        // at the origin they are (5,10), (9,14) and (15,6).
                        PointF[] points = new PointF[]
                        {
                        new PointF(checkRect.X + size * 0.25f, checkRect.Y + size * 0.5f),
                        new PointF(checkRect.X + size * 0.45f, checkRect.Y + size * 0.7f),
                        new PointF(checkRect.X + size * 0.75f, checkRect.Y + size * 0.3f)
                        };

                        // While animating, the points scale about the box centre from 50% up to
                        // 100%; at showChecked 0.4 the scale is 0.7.
                        if (showChecked < 1f)
                        {
                            // Animate checkmark drawing
                            float scale = 0.5f + (showChecked * 0.5f);
                            float centerX = checkRect.X + size / 2f;
                            float centerY = checkRect.Y + size / 2f;
                            for (int i = 0; i < points.Length; i++)
                            {
                                points[i].X = centerX + (points[i].X - centerX) * scale;
                                points[i].Y = centerY + (points[i].Y - centerY) * scale;
                            }
                        }

                        g.DrawLines(checkPen, points);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a closed rounded rectangle from four quarter arcs, going clockwise from the top
        /// left, and a radius of zero or less gives a plain rectangle. The caller disposes the
        /// returned path.
        /// </summary>
        private GraphicsPath GetRoundedPath(RectangleF rect, float radius)
        {
            GraphicsPath path = new GraphicsPath();
            float diameter = radius * 2;
            if (radius <= 0)
            {
                path.AddRectangle(rect);
                return path;
            }
            RectangleF arc = new RectangleF(rect.Location, new SizeF(diameter, diameter));
            path.AddArc(arc, 180, 90);
            arc.X = rect.Right - diameter;
            path.AddArc(arc, 270, 90);
            arc.Y = rect.Bottom - diameter;
            path.AddArc(arc, 0, 90);
            arc.X = rect.Left;
            path.AddArc(arc, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Blends each channel linearly, so ratio 0 gives c1's RGB and 1 gives c2's. Alpha is not
        /// blended, so the result is opaque.
        /// </summary>
        private Color BlendColors(Color c1, Color c2, float ratio)
        {
            return Color.FromArgb(
                (int)(c1.R + (c2.R - c1.R) * ratio),
                (int)(c1.G + (c2.G - c1.G) * ratio),
                (int)(c1.B + (c2.B - c1.B) * ratio)
            );
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is the only resource held directly. The theme subscription is removed
            // here.
            if (disposing)
            {
                SG71Theme.ColorChanged -= OnThemeColorChanged;
                _animTimer?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
