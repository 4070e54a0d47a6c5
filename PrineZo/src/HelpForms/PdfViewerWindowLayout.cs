using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.HelpForms;

/// <summary>Decides the viewer window's opening size and window state as pure data.</summary>
/// <remarks>
/// <para>
/// Kept static and form-free so the opening rule is measured by tests instead of by staring at a
/// window. The rule, stated once:
/// </para>
/// <list type="bullet">
///   <item><description>a remembered size wins outright;</description></item>
///   <item><description>otherwise a landscape-shaped document opens at
///   <see cref="WideFraction" /> of the work area, its width then taken by
///   <see cref="OpeningWidthFactor" />, and a portrait-shaped one gets
///   <see cref="PageShapedWidthFactor" /> of that fraction first, because a narrow, tall sheet
///   needs a narrower window;</description></item>
///   <item><description>every size is clamped to the work area and to a floor that scales with the
///   monitor's DPI, so a small display or a 4K primary opens at a readable, non-degenerate size.</description></item>
/// </list>
/// </remarks>
public static class PdfViewerWindowLayout
{
	/// <summary>The fraction of the work area a freshly opened window aims for.</summary>
	public const double WideFraction = 0.9;

	/// <summary>The multiplier applied to <see cref="WideFraction" /> for a portrait-shaped document.</summary>
	public const double PageShapedWidthFactor = 0.6;

	/// <summary>The share of the fitted width a freshly opened window takes.</summary>
	public const double OpeningWidthFactor = 0.3333333333333333;

	/// <summary>The absolute floor for the window width at a 100 per cent scale.</summary>
	public const int MinimumWidth = 984;

	/// <summary>The absolute floor for the window height at a 100 per cent scale.</summary>
	public const int MinimumHeight = 480;

	/// <summary>
	/// Everything a host needs to open the window: its bounds and whether it opens maximised.
	/// </summary>
	public readonly record struct Placement(Rectangle Bounds, bool Maximized);

	/// <summary>The opening bounds for a desktop working area, with no remembered size.</summary>
	public static Rectangle Place(Rectangle workingArea, bool pageShaped)
	{
		// The value 96 is the DPI at a 100 per cent scale, so the minimums below are used
		// unscaled.
		return Open(workingArea, pageShaped, 0, 0, false, false, 96).Bounds;
	}

	/// <summary>Decides the opening bounds and window state together.</summary>
	/// <param name="workingArea">The display's work area, in device pixels.</param>
	/// <param name="pageShaped">True when the first page is portrait, so the opening width narrows.</param>
	/// <param name="savedWidth">The remembered client width, or 0 when there is none.</param>
	/// <param name="savedHeight">The remembered client height, or 0 when there is none.</param>
	/// <param name="hasSaved">True when a size was remembered. A width alone does not count.</param>
	/// <param name="savedMaximized">True when the remembered window was maximised.</param>
	/// <param name="deviceDpi">The window's per-window DPI; 96 at a 100 per cent scale.</param>
	public static Placement Open(
		Rectangle workingArea,
		bool pageShaped,
		int savedWidth,
		int savedHeight,
		bool hasSaved,
		bool savedMaximized,
		int deviceDpi)
	{
		// An empty or inverted work area gives an empty rectangle rather than a clamp whose
		// minimum exceeds its maximum.
		if (workingArea.Width <= 0 || workingArea.Height <= 0)
			return new Placement(Rectangle.Empty, false);

		// The minimums are capped at the work area, so the Clamp calls below always have min <=
		// max.
		int minWidth = ScaledMinimum(MinimumWidth, deviceDpi, workingArea.Width);
		int minHeight = ScaledMinimum(MinimumHeight, deviceDpi, workingArea.Height);

		int width;
		int height;
		if (hasSaved && savedWidth > 0 && savedHeight > 0)
		{
			width = savedWidth;
			height = savedHeight;
		}
		else
		{
			width = OpeningWidth(workingArea.Width, pageShaped);
			height = (int)System.Math.Round(workingArea.Height * WideFraction);
		}

		// A remembered size is clamped too, so a size saved on a larger display cannot open past
		// the edge of this one.
		width = System.Math.Clamp(width, minWidth, workingArea.Width);
		height = System.Math.Clamp(height, minHeight, workingArea.Height);

		int left = workingArea.Left + System.Math.Max(0, (workingArea.Width - width) / 2);
		int top = workingArea.Top + System.Math.Max(0, (workingArea.Height - height) / 2);

		// The window reopens maximised only when it was saved maximised and the work area can hold
		// the minimum size.
		bool maximized = hasSaved
			&& savedMaximized
			&& workingArea.Width >= minWidth
			&& workingArea.Height >= minHeight;

		return new Placement(new Rectangle(left, top, width, height), maximized);
	}

	/// <summary>Scales a design-time minimum by the monitor's DPI, capped at the work area.</summary>
	public static int ScaledMinimum(int designMinimum, int deviceDpi, int workingLimit)
	{
		int dpi = deviceDpi < 96 ? 96 : deviceDpi;
		// For example, a minimum width of 984 at 144 DPI becomes 1476, and it is then capped at
		// the work area.
		int scaled = (int)System.Math.Round(designMinimum * (dpi / 96d));
		if (workingLimit > 0 && scaled > workingLimit)
			scaled = workingLimit;
		return System.Math.Max(1, scaled);
	}

	/// <summary>The opening width for a work area, before it is clamped.</summary>
	public static int OpeningWidth(int workingWidth, bool pageShaped)
	{
		// 0.54 is WideFraction times PageShapedWidthFactor. For example, a work area 1920 pixels
		// wide gives 1728 * 1/3 = 576 for a landscape document and 1037 * 1/3 = 346 for a portrait
		// one, before the minimum-width clamp.
		double fraction = pageShaped ? 0.54 : WideFraction;
		int wide = (int)System.Math.Round(workingWidth * fraction);
		return (int)System.Math.Round(wide * OpeningWidthFactor);
	}
}
