namespace PrineZo.Forms;

using PrineZo.CustomControls;
using PrineZo.UI;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Converts schedule-tile geometry from the 96 DPI design grid to the host
/// monitor.
/// </summary>
public static class HostedPageScale
{
	/// <summary>
	/// Below 96 DPI the scale is clamped to 1.0 and never shrinks; the result is at least 1. At 144
	/// DPI, 8 design pixels become 12.
	/// </summary>
	public static int Scale(int designPixels, int dpi)
	{
		int safe = dpi < 96 ? 96 : dpi;
		return Math.Max(1, (int)Math.Round(designPixels * (safe / 96.0)));
	}

	/// <summary>Row height for a font in points at this monitor DPI.</summary>
	public static int LineHeight(float points, int dpi)
	{
		int safe = dpi < 96 ? 96 : dpi;
		// Points to pixels is points * dpi / 72; the 1.33 factor adds line spacing. 14 pt at 96
		// DPI is about 18.7 px, giving 25.
		double fontPixelHeight = points * safe / 72.0;
		return Math.Max(1, (int)Math.Ceiling(fontPixelHeight * 1.33));
	}

	/// <summary>
	/// Estimated button width for a caption at this DPI, including padding.
	/// </summary>
	public static int CaptionWidth(string? text, float points, int dpi)
	{
		// A null or empty caption needs no width, so it never widens a button in FitCaption.
		if (string.IsNullOrEmpty(text))
		{
			return 0;
		}

		int safe = dpi < 96 ? 96 : dpi;
		double emPixels = points * safe / 72.0;
		double units = 0;
		foreach (char ch in text)
		{
			if (char.IsWhiteSpace(ch))
			{
				units += emPixels * 0.42;
			}
			else if (ch > 0x1100)
			{
				units += emPixels * 1.15;
			}
			else
			{
				units += emPixels * 0.62;
			}
		}

		// A scaled 36 px is added for padding. "Sugerir" at 15 pt and 96 DPI is 7 * 20 * 0.62 =
		// 86.8, rounded up to 87, plus 36, giving 123.
		return (int)Math.Ceiling(units) + Scale(36, dpi);
	}

	/// <summary>Design-width button that still fits its localized caption at this DPI.</summary>
	public static int FitCaption(int designPixels, float points, int dpi, params string?[] captions)
	{
		int width = Scale(designPixels, dpi);
		// A null params array returns just the scaled design width.
		if (captions == null)
		{
			return width;
		}

		foreach (string? caption in captions)
		{
			width = Math.Max(width, CaptionWidth(caption, points, dpi));
		}

		return width;
	}

	/// <summary>
	/// Monitor DPI for hosted-page metrics; 96 when there is no control or
	/// its DPI cannot be read.
	/// </summary>
	public static int DpiOf(Control? control)
	{
		if (control == null)
		{
			return 96;
		}

		try
		{
			// DeviceDpi is never taken below 96. If reading it throws, the code falls back to 96
			// rather than passing the exception on.
			return Math.Max(96, control.DeviceDpi);
		}
		catch (Exception)
		{
			return 96;
		}
	}

	/// <summary>
	/// Scales the design metrics to the control's DPI, then grows them to fit
	/// the fonts and sizes of the live controls.
	/// </summary>
	public static Chrome Measure(
		Control? dpiSource,
		Control? fourteenPoint,
		Control? twelvePoint,
		Control? combo,
		Control? extraCombo,
		Control? button,
		int matchRow)
	{
		int dpi = DpiOf(dpiSource);
		Chrome metric = Chrome.At(dpi);
		// Grow only ever raises the design metrics, so a missing control (measured as 0) never
		// shrinks a box.
		return metric.Grow(
			HeightOf(fourteenPoint),
			HeightOf(twelvePoint),
			Math.Max(Preferred(combo), Preferred(extraCombo)),
			HeightOf(button) + Scale(16, dpi),
			matchRow);
	}

	private static Chrome Build(
		int dpi,
		int line14,
		int line12,
		int line15,
		int line16,
		int combo,
		int button)
	{
		int safe = dpi < 96 ? 96 : dpi;
		int fitPad = Scale(2, safe);
		int comboBox = Math.Max(combo, line14 + Scale(8, safe));
		int buttonBox = Math.Max(button, line15 + Scale(12, safe));
		// The match-list row text is never less than 16 px high.
		int rowText = Math.Max(16, line16);
		return new Chrome
		{
			Dpi = safe,
			Margin = Scale(8, safe),
			Gap = Scale(4, safe),
			ColumnGap = Scale(8, safe),
			Line12 = line12,
			Line14 = line14,
			Line15 = line15,
			Line16 = rowText,
			LabelBox = Math.Max(Scale(32, safe), line14 + fitPad),
			ShortLabel = Math.Max(Scale(28, safe), line14 + fitPad),
			Combo = Math.Max(Scale(33, safe), comboBox),
			ButtonHeight = Math.Max(Scale(48, safe), buttonBox),
			PickerHeight = Scale(76, safe),
			PickerWidth = Scale(360, safe),
			MatchGap = Scale(24, safe),
			MatchHeight = Math.Max(Scale(100, safe), NameLookupRules.HeightForRows(rowText)),
		};
	}

	private static int HeightOf(Control? control)
	{
		if (control?.Font == null)
		{
			return 0;
		}

		return Math.Max(0, control.Font.Height);
	}

	private static int Preferred(Control? control)
	{
		if (control == null)
		{
			return 0;
		}

		try
		{
			Size size = control.PreferredSize;
			// Some controls report a PreferredSize shorter than their font, so the larger of the
			// two is used.
			return Math.Max(size.Height, control.Font?.Height ?? 0);
		}
		catch (Exception)
		{
			return control.Font?.Height ?? 0;
		}
	}

	/// <summary>DPI metrics for the schedule hosts and pickers.</summary>
	public readonly struct Chrome
	{
		public int Dpi { get; init; }

		public int Margin { get; init; }

		public int Gap { get; init; }

		public int ColumnGap { get; init; }

		public int Line12 { get; init; }

		public int Line14 { get; init; }

		public int Line15 { get; init; }

		public int Line16 { get; init; }

		public int LabelBox { get; init; }

		public int ShortLabel { get; init; }

		public int Combo { get; init; }

		public int ButtonHeight { get; init; }

		public int PickerHeight { get; init; }

		public int PickerWidth { get; init; }

		public int MatchGap { get; init; }

		public int MatchHeight { get; init; }

		/// <summary>Design metrics only; live controls call <see cref="HostedPageScale.Measure"/>.</summary>
		public static Chrome At(int dpi)
		{
			return Build(
				dpi,
				HostedPageScale.LineHeight(14f, dpi),
				HostedPageScale.LineHeight(12f, dpi),
				HostedPageScale.LineHeight(15f, dpi),
				HostedPageScale.LineHeight(16f, dpi),
				0,
				0);
		}

		/// <summary>Grows the chrome to fit the measured control metrics.</summary>
		public Chrome Grow(int line14, int line12, int combo, int buttonHeight, int matchRow)
		{
			// Line15 is not measured from any control, so it keeps its design value.
			return Build(
				this.Dpi,
				Math.Max(this.Line14, line14),
				Math.Max(this.Line12, line12),
				this.Line15,
				Math.Max(this.Line16, matchRow),
				combo,
				buttonHeight);
		}
	}
}
