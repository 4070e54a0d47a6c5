namespace PrineZo;

using global::System;
using global::System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Paints the PrineZo-rendered Presenter's three load bars: Windows CPU, the graphics
/// adapter load, and memory.
/// </summary>
/// <remarks>
/// The control paints itself: it clears to its background colour and draws the bar
/// surfaces, fills and text in <see cref="OnPaint"/>.
///
/// A reading that is unknown for a class is painted as a neutral, empty bar.
/// </remarks>
public sealed class PresenterLoadBars : Control
{
    /// <summary>Single-line text measured without padding or prefix handling.</summary>
    private const TextFormatFlags MeasureFlags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;

    /// <summary>The display-ready presenter reading currently drawn.</summary>
    private PresenterLoadReading _reading;

    /// <summary>Whether this host's paint path has already failed.</summary>
    private bool _paintFailed;

    /// <summary>Creates the Presenter's load bars.</summary>
    public PresenterLoadBars()
    {
        Name = "PanelPresenterLoad";
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        TabStop = false;
        BackColor = Color.White;
        ForeColor = Color.Black;
        Font = new Font("Segoe UI Semibold", 11);
    }

    /// <summary>
    /// Measures this host's complete pixel geometry from its font.
    /// </summary>
    public static PresenterLoadMetrics Measure(Font font)
    {
        var f = font ?? SystemFonts.MessageBoxFont;
        var percent = TextWidth(f, "100%");
        var lineHeight = TextRenderer.MeasureText("100%", f, new Size(int.MaxValue, int.MaxValue), MeasureFlags).Height;
        var cpu = TextWidth(f, Strings.Get("Presenter_LoadCpu"));
        var graphics = TextWidth(f, Strings.Get("Presenter_LoadGraphics"));
        var memory = TextWidth(f, Strings.Get("Presenter_LoadMemory"));
        // A sample size line stands in for the width of any used/total detail text when sizing the
        // columns.
        var memoryDetail = TextWidth(f, "12.4/32.0 GB");
        // The graphics detail line can read either a used/total size or the unavailable note, so
        // its column fits the wider of the two.
        var graphicsDetail = Math.Max(memoryDetail, TextWidth(f, Strings.Get("Presenter_LoadGpuUnavailable")));
        // Bar width leaves 8 px either side of the widest percentage text, but is never under 56
        // px.
        var barWidth = Math.Max(56, percent + 16);
        // Bar height is the text line plus 8 px, kept within 30 to 44 px; a 20 px line gives 28,
        // raised to 30.
        var barHeight = Math.Clamp(lineHeight + 8, 30, 44);
        var sideWidth = Math.Max(barWidth, cpu + 24);
        var memoryWidth = Math.Max(barWidth, Math.Max(memory + 24, memoryDetail + 16));
        var graphicsWidth = Math.Max(barWidth, Math.Max(graphics + 24, graphicsDetail + 16));
        // Gap is fixed at 12 px and Pad at 2 px; label and detail bands are each the line height
        // plus 2 px.
        return new PresenterLoadMetrics(barWidth, barHeight, sideWidth, graphicsWidth, 12, lineHeight + 2, lineHeight + 2, 2, memoryWidth);
    }

    /// <summary>Measures the single-line width of text in the given font.</summary>
    private static int TextWidth(Font font, string text)
        => TextRenderer.MeasureText(text, font, new Size(int.MaxValue, int.MaxValue), MeasureFlags).Width;

    /// <summary>
    /// Displays the sampler's current reading.
    /// </summary>
    /// <param name="reading">A display-ready reading, unknown for any unreadable class.</param>
    public void Show(PresenterLoadReading reading)
    {
        _reading = reading;
        // Painting is deferred to the next paint message, so this only stores the reading.
        Invalidate();
    }

    /// <summary>
    /// Recovers from a local drawing fault so the monitor does not disappear permanently.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        try
        {
            PaintBars(e);
        }
        catch (Exception ex)
        {
            // Only the first failure is logged, so a fault that repeats on every paint does not
            // flood the log.
            if (_paintFailed)
            {
                // Exceptions are swallowed so a drawing fault never escapes the paint message and
                // takes the control down.
                return;
            }

            _paintFailed = true;
            SimpleFileLogger.LogWarning($"Presenter load bars could not paint. {ex.GetType().Name}: {ex.Message}", null);
        }
    }

    /// <summary>Draws the control's stable three-bar row.</summary>
    private void PaintBars(PaintEventArgs e)
    {
        e.Graphics.Clear(BackColor);
        // Geometry is measured again on every paint from the current font, so a font change takes
        // effect without a separate resize step.
        var metrics = Measure(Font);
        var columnOneX = metrics.Pad;
        // Column one and column two share the padded left edge, so the CPU bar and the graphics
        // column's offset are both measured from Pad.
        var columnTwoX = metrics.Pad;
        // The graphics column starts after the CPU column and one gap, matching the order summed
        // by the metrics Width.
        var columnThreeX = columnTwoX + metrics.SideWidth + metrics.Gap;
        var columnFourX = columnThreeX + metrics.GraphicsWidth + metrics.Gap;
        DrawBar(e.Graphics, columnOneX, metrics.SideWidth, metrics.Pad, metrics, _reading.CpuKnown, _reading.CpuPercent, Strings.Get("Presenter_LoadCpu"), string.Empty);
        // A known graphics load without known video memory shows no detail; an unknown load shows
        // the unavailable note.
        DrawBar(e.Graphics, columnThreeX, metrics.GraphicsWidth, metrics.Pad, metrics, _reading.GraphicsKnown, _reading.GraphicsPercent, Strings.Get("Presenter_LoadGraphics"), _reading.GraphicsKnown ? _reading.VideoKnown ? PresenterLoadScale.ByteLine(_reading.VideoUsedBytes, _reading.VideoTotalBytes) : string.Empty : Strings.Get("Presenter_LoadGpuUnavailable"));
        DrawBar(e.Graphics, columnFourX, metrics.MemoryWidth, metrics.Pad, metrics, _reading.MemoryKnown, _reading.MemoryPercent, Strings.Get("Presenter_LoadMemory"), _reading.MemoryKnown ? PresenterLoadScale.ByteLine(_reading.MemoryUsedBytes, _reading.MemoryTotalBytes) : string.Empty);
    }

    /// <summary>
    /// Draws one vertical bar with its percentage centred in it, its label beneath it,
    /// and, when given, a detail line below the label: the used/total bytes for memory
    /// and graphics memory, or the graphics-unavailable note.
    /// </summary>
    private void DrawBar(Graphics graphics, int columnX, int columnWidth, int y, PresenterLoadMetrics metrics, bool known, int percent, string label, string detail)
    {
        // The bar is centred in its column; a column narrower than the bar pins the bar to the
        // column's left edge instead of a negative offset.
        var x = columnX + Math.Max(0, (columnWidth - metrics.BarWidth) / 2);
        var barRect = new Rectangle(x, y, metrics.BarWidth, metrics.BarHeight);
        // An unknown reading is treated as zero so it paints an empty, neutral bar.
        var clamped = known ? PresenterLoadScale.Clamp(percent) : 0;
        var band = PresenterLoadScale.Band(clamped);
        using (var track = new SolidBrush(Color.FromArgb(243, 244, 246)))
        using (var border = new Pen(Color.FromArgb(17, 24, 39)))
        {
            graphics.FillRectangle(track, barRect);
            if (known && clamped > 0)
            {
                // Fill grows from the bottom; any non-zero load shows at least one pixel, e.g. 1%
                // of a 30 px bar rounds to 0 and is raised to 1.
                var fillHeight = Math.Max(1, (int)Math.Round(barRect.Height * (clamped / 100.0)));
                using (var fill = new SolidBrush(PresenterLoadScale.Fill(band)))
                {
                    graphics.FillRectangle(fill, barRect.X, barRect.Bottom - fillHeight, barRect.Width, fillHeight);
                }
            }

            // Width and height are reduced by one because DrawRectangle strokes one pixel past the
            // given size.
            graphics.DrawRectangle(border, barRect.X, barRect.Y, barRect.Width - 1, barRect.Height - 1);
        }

        var percentText = PresenterLoadScale.PercentText(known, clamped);
        // Below 55% the percentage stays black; from 55% it takes the band's ink colour.
        var percentColor = !known || clamped < 55 ? Color.Black : PresenterLoadScale.Ink(band);
        TextRenderer.DrawText(graphics, percentText, Font, barRect, percentColor, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        var labelRect = new Rectangle(columnX, barRect.Bottom, columnWidth, metrics.LabelHeight);
        TextRenderer.DrawText(graphics, label, Font, labelRect, Color.Black, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        // An empty detail means nothing is known to show beneath the label, so the third band
        // stays blank.
        if (detail.Length == 0)
        {
            return;
        }

        TextRenderer.DrawText(graphics, detail, Font, new Rectangle(columnX, labelRect.Bottom, columnWidth, metrics.VideoHeight), Color.Black, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.HorizontalCenter);
    }
}

/// <summary>
/// The complete pixel geometry of the Presenter's three load bars. One struct, so the
/// sizing and the painting measure once and agree, and so no method takes this many
/// parameters.
/// </summary>
public readonly record struct PresenterLoadMetrics(
    int BarWidth,
    int BarHeight,
    int SideWidth,
    int GraphicsWidth,
    int Gap,
    int LabelHeight,
    int VideoHeight,
    int Pad,
    int MemoryWidth)
{
    /// <summary>The panel's width: the CPU column, the graphics column between, and the memory column.</summary>
    public int Width => Pad + SideWidth + Gap + GraphicsWidth + Gap + MemoryWidth + Pad;

    /// <summary>Top padding, bar, two text bands and bottom padding.</summary>
    public int Height => Pad + BarHeight + LabelHeight + VideoHeight + Pad;

    /// <summary>The pixel size.</summary>
    public System.Drawing.Size Size => new(Width, Height);
}
