using System.Runtime.InteropServices;

namespace PrineZo;

/// <summary>
/// The LorleVel Time calendar's event type, sized to the screen: on a large display the default 14-point Segoe UI is
/// hard to read from a distance, so the type scales with the screen instead of staying a fixed 14 pt.
/// <para>
/// The design numbers below describe the original 14-point calendar. Everything larger is derived by scaling those numbers,
/// so enlarging the event type cannot break the layout. Pure arithmetic, so every rule is testable off the UI thread,
/// exactly as <see cref="WallCalendarDayText"/> is.
/// </para>
/// </summary>
public static class WallCalendarFonts
{
	/// <summary>The event size the calendar was designed at; larger sizes scale from it.</summary>
	public const float DesignEventPoints = 14f;

	/// <summary>Week view's event size at the design size.</summary>
	public const float DesignWeekEventPoints = 20f;

	/// <summary>The family used when none is set.</summary>
	public const string DefaultFamily = "Segoe UI";

	/// <summary>Floor of the accepted range.</summary>
	public const int MinPoints = 8;

	/// <summary>Ceiling of the accepted range.</summary>
	public const int MaxPoints = 96;

	/// <summary>The saved size that means "work it out from the screen".</summary>
	public const int AutomaticSize = 0;

	// --- DPI ---------------------------------------------------------------------------------------------------------

	// MONITOR_DEFAULTTONEAREST: query the monitor under, or nearest, a point — here the screen's own centre.
	private const uint MonitorDefaultToNearest = 2;

	// MDT_EFFECTIVE_DPI: the DPI Windows scaled content for, which is what a laid-out control actually shrinks to.
	private const int EffectiveDpi = 0;

	/// <summary>A handle to the monitor for a point; no monitor comes back as <see cref="IntPtr.Zero"/>.</summary>
	[DllImport("user32.dll")]
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	private static extern nint MonitorFromPoint(System.Drawing.Point pt, uint dwFlags);

	/// <summary>The DPI the shell scales a monitor's own UI for; returns an HRESULT, 0 on success.</summary>
	[DllImport("shcore.dll")]
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	private static extern int GetDpiForMonitor(nint hmonitor, int dpiType, out uint dpiX, out uint dpiY);

	/// <summary>
	/// The design size scaled for the screen's own DPI and resolution, whichever is larger, so a large 1080p display
	/// reads the way its pixel height suggests while a high-DPI panel gets a readable larger choice too. The result is
	/// clamped to range.
	/// </summary>
	public static int DefaultEventPoints(int screenHeight, int dpi)
	{
		if (dpi < 1)
		{
			// A missing DPI falls back to MaxPoints, which is 96 and equals the 100% DPI. With
			// that, byDpi comes out at the design 14 points.
			dpi = MaxPoints;
		}
		if (screenHeight < 1)
		{
			screenHeight = 1080;
		}
		// For example, 144 DPI gives 21 pt, and a 2160-pixel-high screen gives 28 pt. The larger
		// value wins, and it is clamped to the range 8 to 96.
		double byDpi = DesignEventPoints * dpi / 96.0;
		double byHeight = DesignEventPoints * screenHeight / 1080.0;
		int automatic = (int)Math.Round(Math.Max(byDpi, byHeight), MidpointRounding.AwayFromZero);
		return Clamp(automatic);
	}

	/// <summary>Clamp any requested size into the accepted range.</summary>
	public static int Clamp(int points) => points < MinPoints ? MinPoints : points > MaxPoints ? MaxPoints : points;

	/// <summary>A resolved type choice: the family name, the size in points, and the weight/slant bits as independent checkboxes.</summary>
	public readonly struct Choice
	{
		public string Family { get; init; }
		public int EventPoints { get; init; }
		public bool Bold { get; init; }
		public bool Italic { get; init; }
		public bool SizeIsAutomatic { get; init; }
		public FontStyle Style => EventStyle(Bold, Italic);
	}

	/// <summary>
	/// What the view will paint with, read from the saved values: a blank family means the language fallback applies,
	/// and a non-positive size means the screen-driven default is in effect.
	/// </summary>
	public static Choice Resolve(string family, int savedPoints, bool bold, bool italic,
		int screenHeight, int dpi)
	{
		bool automatic = savedPoints <= 0;
		return new Choice
		{
			Family = string.IsNullOrWhiteSpace(family) ? "" : family.Trim(),
			EventPoints = automatic ? DefaultEventPoints(screenHeight, dpi) : Clamp(savedPoints),
			Bold = bold,
			Italic = italic,
			SizeIsAutomatic = automatic,
		};
	}

	/// <summary>
	/// A design-time measurement (in points at the 14-point size) scaled to the current event size. Keeping this as the one
	/// formula means everything sized from it grows by the same factor as the text, so nothing outruns the cell.
	/// </summary>
	public static float Scale(float designPoints, int eventPoints)
	{
		// A non-positive size counts as the design size, so the scale factor becomes 1.
		int points = eventPoints < 1 ? (int)DesignEventPoints : eventPoints;
		return designPoints * points / DesignEventPoints;
	}

	/// <summary>A design length scaled to the current event size, rounded and never below one pixel.</summary>
	public static int ScalePixels(int designPixels, int eventPoints)
	{
		if (designPixels <= 0)
		{
			return 0;
		}
		int points = eventPoints < 1 ? (int)DesignEventPoints : eventPoints;
		// For example, 84 pixels at 21 pt gives 84 × 1.5 = 126.
		int scaled = (int)Math.Round(designPixels * (points / DesignEventPoints), MidpointRounding.AwayFromZero);
		return Math.Max(1, scaled);
	}

	/// <summary>
	/// Week view's event font, scaled from <see cref="DesignWeekEventPoints"/> per <see cref="WallCalendarFonts.Scale"/>.
	/// </summary>
	public static float WeekEventPoints(int eventPoints)
	{
		return Scale(DesignWeekEventPoints, eventPoints);
	}

	/// <summary>The LorleVel Time UI's two checkboxes as the single <see cref="FontStyle"/> value a font is built with.</summary>
	public static FontStyle EventStyle(bool bold, bool italic)
	{
		FontStyle style = FontStyle.Regular;
		if (bold)
		{
			style |= FontStyle.Bold;
		}
		if (italic)
		{
			style |= FontStyle.Italic;
		}
		return style;
	}

	/// <summary>
	/// The point size a detail popup actually shows. The popup carries its own font, and its design size grows with that
	/// font, so a large size can make the popup overrun its working area. This returns the point size at which that overrun
	/// cannot happen: <paramref name="eventPoints"/> itself when the scaled design size fits the working area, otherwise
	/// just enough smaller for it to. The popup must fit in both axes.
	/// </summary>
	public static int PopupPoints(int eventPoints, int workingHeight, int workingWidth,
		int designWidth, int designHeight)
	{
		// A saved size may be anything, so it is clamped into range before it scales the design size.
		int requested = eventPoints < 1 ? (int)DesignEventPoints : Clamp(eventPoints);
		if (designWidth < 1)
		{
			designWidth = 1;
		}
		if (designHeight < 1)
		{
			designHeight = 1;
		}
		int scaledHeight = ScalePixels(designHeight, requested);
		int scaledWidth = ScalePixels(designWidth, requested);

		// A small margin so the popup is never butted against the screen edge.
		int areaHeight = workingHeight > 80 ? workingHeight - 80 : 0;
		int areaWidth = workingWidth > 80 ? workingWidth - 80 : 0;

		double factor = 1d;
		if (areaHeight > 0 && scaledHeight > areaHeight)
		{
			factor = Math.Min(factor, (double)areaHeight / scaledHeight);
		}
		if (areaWidth > 0 && scaledWidth > areaWidth)
		{
			factor = Math.Min(factor, (double)areaWidth / scaledWidth);
		}

		// The size is floored so the scaled popup fits, but it never drops below MinPoints, and at
		// 8 points it can still overrun. For example, 40 pt with a factor of 0.6 gives 24.
		return factor < 1d ? Math.Max(MinPoints, (int)Math.Floor(requested * factor)) : requested;
	}

	/// <summary>
	/// The day-view row's design metrics, scaled to its current height: a 14-pt item is 84 pixels, with its time line above
	/// its title.
	/// </summary>
	public readonly struct ListRow
	{
		public int XPad { get; init; }
		public int TimeY { get; init; }
		public int TimeHeight { get; init; }
		public int TitleY { get; init; }
		public int TitleHeight { get; init; }
	}

	/// <summary>
	/// Every metric scaled by the row's height over its 84-pixel design height.
	/// </summary>
	public static ListRow DayListRow(int itemHeight)
	{
		// Heights below 1 count as 1. XPad never goes below 8 pixels, even on tiny rows.
		double ratio = Math.Max(1, itemHeight) / 84d;
		int Scaled(int designPixels) => (int)Math.Round(designPixels * ratio, MidpointRounding.AwayFromZero);
		return new ListRow
		{
			XPad = Math.Max(8, Scaled(16)),
			TimeY = Scaled(8),
			TimeHeight = Math.Max(1, Scaled(30)),
			TitleY = Scaled(40),
			TitleHeight = Math.Max(1, Scaled(36)),
		};
	}

	/// <summary>
	/// Whether a line still fits entirely inside the cell, so nothing is half-cut — the same rule
	/// <see cref="WallCalendarDayCell"/> applies when it decides how many lines to draw.
	/// </summary>
	public static bool LineFits(int top, int lineHeight, int bottom)
	{
		if (lineHeight < 1)
		{
			lineHeight = 1;
		}
		// A line is drawn only when its whole height fits. For example, top 80, height 20, bottom
		// 100 fits, but top 81 does not.
		return top < bottom && top + lineHeight <= bottom;
	}

	/// <summary>
	/// Create a font without letting an uninstalled or unsupported family throw. A blank family is the default family;
	/// under Korean a family without Hangul gives way to a Hangul family; a named family that is missing falls back to
	/// the default family, then to the generic sans — never an exception.
	/// </summary>
	public static Font Create(string family, float points, FontStyle style)
	{
		// The size is rounded to whole points and clamped to 8 to 96 before any family is tried,
		// so 7.4 becomes 8.
		float safePoints = Clamp((int)Math.Round(points, MidpointRounding.AwayFromZero));
		string requested = string.IsNullOrWhiteSpace(family)
			? DefaultFamily
			: family.Trim();
		if (AppLanguage.UsingKorean && !OutputFonts.SupportsHangul(requested))
		{
			requested = OutputFonts.HangulFamilies[0];
		}
		Font? primary = TryCreate(requested, safePoints, style);
		if (primary is null && AppLanguage.UsingKorean)
		{
			foreach (string fallback in OutputFonts.HangulFamilies)
			{
				primary = TryCreate(fallback, safePoints, style);
				if (primary is not null)
				{
					break;
				}
			}
		}
		if (primary is null)
		{
			primary = TryCreate(DefaultFamily, safePoints, style)
				?? TryCreate(FontFamily.GenericSansSerif.Name, safePoints, style);
		}
		// The last resort uses the regular style, so bold and italic are lost only here.
		return primary ?? new Font(FontFamily.GenericSansSerif, safePoints, GraphicsUnit.Point);
	}

	/// <summary>
	/// The DPI of a WinForms screen in pixels per inch: 96 at 100% scaling, 144 at 150%, 168 at 175%. Asks
	/// <c>GetDpiForMonitor(MDT_EFFECTIVE_DPI)</c> about the monitor under the screen's own centre, and never lets a missing
	/// shcore.dll or a failed query escape.
	/// </summary>
	public static int DpiForScreen(System.Windows.Forms.Screen? screen)
	{
		if (screen is null)
		{
			return MaxPoints;
		}
		try
		{
			var centre = new System.Drawing.Point(
				screen.Bounds.X + System.Math.Max(0, screen.Bounds.Width / 2),
				screen.Bounds.Y + System.Math.Max(0, screen.Bounds.Height / 2));
			nint monitor = MonitorFromPoint(centre, MonitorDefaultToNearest);
			// Only the Y DPI is used. A non-zero HRESULT or a zero DPI drops through to the GDI
			// path.
			if (monitor != System.IntPtr.Zero && GetDpiForMonitor(monitor, EffectiveDpi, out uint _, out uint dpiY) == 0 && dpiY >= 1u)
			{
				return (int)dpiY;
			}
		}
		catch (System.Exception ex) when (ex is System.DllNotFoundException
			or System.EntryPointNotFoundException or System.Runtime.InteropServices.ExternalException)
		{
			// shcore.dll is simply not there (or the call failed): fall through to GDI on the primary display only — GDI
			// cannot tell us another monitor's DPI, so a secondary display without shcore ends up at the 96 fallback below.
		}
		if (screen.Primary)
		{
			try
			{
				using var gr = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero);
				int gdi = (int)System.Math.Round(gr.DpiY, System.MidpointRounding.AwayFromZero);
				if (gdi >= 1)
				{
					return gdi;
				}
			}
			catch (System.Exception ex) when (ex is System.DllNotFoundException or System.Runtime.InteropServices.ExternalException)
			{
			}
		}
		// 96 is the 100% DPI and is reused here through MaxPoints.
		return MaxPoints;
	}

	/// <summary>
	/// Dispose the previous event fonts once the new set is installed — unless the new set still holds the same instance.
	/// Re-applying an unchanged size must not dispose what the label is about to draw with.
	/// </summary>
	public static void DisposeReplaced(IEnumerable<Font>? previous, IReadOnlyCollection<Font>? stillUsed)
	{
		if (previous is null)
		{
			return;
		}
		var seen = new List<Font>();
		foreach (Font font in previous)
		{
			bool duplicateInPreviousList = false;
			// Each distinct instance is disposed once, even if the previous list holds it several
			// times. Comparison is by reference, not by equal family and size.
			foreach (Font prior in seen)
			{
				if (ReferenceEquals(prior, font))
				{
					duplicateInPreviousList = true;
					break;
				}
			}
			if (duplicateInPreviousList)
			{
				continue;
			}
			seen.Add(font);
			bool keep = false;
			if (stillUsed is not null)
			{
				foreach (Font current in stillUsed)
				{
					if (ReferenceEquals(current, font))
					{
						keep = true;
						break;
					}
				}
			}
			if (!keep)
			{
				font.Dispose();
			}
		}
	}

	private static Font? TryCreate(string family, float size, FontStyle style)
	{
		try
		{
			return new Font(family, size, style, GraphicsUnit.Point);
		}
		catch (ArgumentException)
		{
			// The style is retried as regular, because some families lack a bold or italic face
			// and throw ArgumentException.
			try
			{
				return new Font(family, size, FontStyle.Regular, GraphicsUnit.Point);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}
	}
}
