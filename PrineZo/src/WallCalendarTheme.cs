using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;

namespace PrineZo
{
	/// <summary>
	/// Every color the wall calendar paints with in one mode.
	/// </summary>
	public sealed class WallCalendarPalette
	{
		public bool IsDark { get; init; }
		public Color Window { get; init; }
		public Color Text { get; init; }
		public Color MutedText { get; init; }
		public Color Cell { get; init; }
		public Color Weekend { get; init; }
		public Color OtherMonth { get; init; }
		public Color OtherMonthWeekend { get; init; }
		public Color Today { get; init; }
		public Color Selected { get; init; }
		public Color Grid { get; init; }
		public Color Header { get; init; }
		public Color Button { get; init; }
		public Color ButtonActive { get; init; }
		public Color ButtonText { get; init; }
		public Color List { get; init; }
		public Color ListSelected { get; init; }
		public Color ListSelectedText { get; init; }
		public Color Popup { get; init; }
		public Color Link { get; init; }
	}

	public static class WallCalendarTheme
	{
		public const string ModeLight = "Light";
		public const string ModeDark = "Dark";
		public const string ModeWindows = "Windows";

		/// <summary>
		/// Light mode's palette.
		/// </summary>
		public static readonly WallCalendarPalette Light = new WallCalendarPalette
		{
			IsDark = false,
			Window = Color.White,
			Text = Color.Black,
			MutedText = Color.FromArgb(74, 80, 90),
			Cell = Color.White,
			Weekend = Color.FromArgb(238, 242, 246),
			OtherMonth = Color.WhiteSmoke,
			OtherMonthWeekend = Color.FromArgb(230, 230, 234),
			Today = Color.LightSteelBlue,
			Selected = Color.NavajoWhite,
			Grid = Color.FromArgb(210, 214, 220),
			Header = Color.White,
			Button = Color.WhiteSmoke,
			ButtonActive = Color.LightSteelBlue,
			ButtonText = Color.Black,
			List = Color.White,
			ListSelected = Color.FromArgb(214, 228, 240),
			ListSelectedText = Color.Black,
			Popup = Color.White,
			Link = Color.FromArgb(11, 87, 208)
		};

		/// <summary>
		/// Dark mode's palette.
		/// </summary>
		public static readonly WallCalendarPalette Dark = new WallCalendarPalette
		{
			IsDark = true,
			Window = Color.FromArgb(32, 31, 38),
			Text = Color.FromArgb(242, 242, 242),
			MutedText = Color.FromArgb(186, 186, 196),
			Cell = Color.FromArgb(32, 32, 38),
			Weekend = Color.FromArgb(42, 42, 50),
			OtherMonth = Color.FromArgb(24, 24, 28),
			OtherMonthWeekend = Color.FromArgb(28, 28, 34),
			Today = Color.FromArgb(46, 74, 112),
			Selected = Color.FromArgb(92, 74, 50),
			Grid = Color.FromArgb(160, 160, 170),
			Header = Color.FromArgb(32, 31, 38),
			Button = Color.FromArgb(58, 58, 68),
			ButtonActive = Color.FromArgb(46, 74, 112),
			ButtonText = Color.FromArgb(242, 242, 242),
			List = Color.FromArgb(32, 32, 38),
			ListSelected = Color.FromArgb(46, 74, 112),
			ListSelectedText = Color.FromArgb(242, 242, 242),
			Popup = Color.FromArgb(32, 31, 38),
			Link = Color.FromArgb(158, 202, 255)
		};

		/// <summary>
		/// Matching ignores case, and "Match Windows" is also accepted as Windows; null, empty or
		/// anything unknown reads as Light.
		/// </summary>
		public static string Normalize(string saved)
		{
			if (string.Equals(saved, ModeDark, StringComparison.OrdinalIgnoreCase)) return ModeDark;
			if (string.Equals(saved, ModeWindows, StringComparison.OrdinalIgnoreCase)
			    || string.Equals(saved, "Match Windows", StringComparison.OrdinalIgnoreCase))
				return ModeWindows;
			return ModeLight;
		}

		// ---------------------------------------------------------------------
		// Event colors by id
		// ---------------------------------------------------------------------

		/// <summary>
		/// Google Calendar's colorId→color map, eleven ids, plus the program's own
		/// branding color.
		/// </summary>
		private static readonly Dictionary<string, Color> Chips = new Dictionary<string, Color>(StringComparer.Ordinal)
		{
			["1"] = Color.FromArgb(121, 134, 203),
			["2"] = Color.FromArgb(51, 182, 121),
			["3"] = Color.FromArgb(142, 36, 170),
			["4"] = Color.FromArgb(230, 124, 115),
			["5"] = Color.FromArgb(246, 191, 38),
			["6"] = Color.FromArgb(244, 81, 30),
			["7"] = Color.FromArgb(3, 155, 229),
			["8"] = Color.FromArgb(97, 97, 97),
			["9"] = Color.FromArgb(63, 81, 181),
			["10"] = Color.FromArgb(11, 128, 67),
			["11"] = Color.FromArgb(213, 0, 0),
			["prinezo"] = Color.FromArgb(21, 101, 192)
		};

		/// <summary>
		/// The date cell's fill. Selected outranks Today, which outranks weekend and
		/// other-month shading.
		/// </summary>
		public static Color CellColor(WallCalendarPalette palette, bool inMonth, bool weekend, bool today, bool selected)
		{
			if (selected) return palette.Selected;
			if (today) return palette.Today;
			if (!inMonth) return weekend ? palette.OtherMonthWeekend : palette.OtherMonth;
			return weekend ? palette.Weekend : palette.Cell;
		}

		/// <summary>
		/// Highlighted and in-month cells paint in body text; the rest in muted text.
		/// </summary>
		public static Color CellText(WallCalendarPalette palette, bool inMonth, bool highlighted)
		{
			return highlighted || inMonth ? palette.Text : palette.MutedText;
		}

		/// <summary>
		/// The event chip's color for a Google colorId, separated from the mode's cell color
		/// by at least 3:1 and adjusted until black or white text reaches 4.5:1 on it.
		/// </summary>
		public static Color EventChip(string colorId, bool dark)
		{
			Color baseColor = BaseChip(colorId);
			var cell = dark
				? Dark.Cell
				: Light.Cell;
			// Separation is measured against the mode's plain Cell color, not the weekend, today
			// or selected fills.
			baseColor = Separate(baseColor, cell, 3, dark);
			// SeparateText runs last and can move the color again, so the 3:1 separation from the
			// cell is not guaranteed after it.
			return SeparateText(baseColor);
		}

		public static Color ChipText(Color fill)
		{
			// Ties go to black.
			return Contrast(Color.Black, fill) >= Contrast(Color.White, fill)
				? Color.Black
				: Color.White;
		}

		/// <summary>
		/// The chip color itself when it already reaches 3:1 against the cell; otherwise a
		/// variant moved toward white on a dark cell or toward black on a light one.
		/// </summary>
		public static Color ChipBorder(Color fill, Color cell)
		{
			return Contrast(fill, cell) >= 3
				? fill
				: Separate(fill, cell, 3, Luminance(cell) < 0.2);
		}

		public static double Contrast(Color a, Color b)
		{
			double first = Luminance(a);
			double second = Luminance(b);
			double lighter = Math.Max(first, second);
			double darker = Math.Min(first, second);
			// WCAG contrast ratio: the 0.05 flare term keeps it finite for black, and black on
			// white gives (1 + 0.05) / (0 + 0.05) = 21.
			return (lighter + 0.05) / (darker + 0.05);
		}

		private static Color BaseChip(string colorId)
		{
			// Null and padded ids are trimmed first; any id not in the map, empty included, gets
			// the fallback blue.
			string key = (colorId ?? "").Trim();
			return Chips.TryGetValue(key, out Color color)
				? color
				: Color.FromArgb(26, 115, 232);
		}

		private static Color Separate(Color fill, Color other, double minimum, bool lighter)
		{
			Color previous = fill;
			var target = lighter ? Color.White : Color.Black;
			// At most 16 steps of 12% each: the color can end up about 87% of the way toward the
			// target yet still short of the minimum, and is returned anyway.
			for (int step = 0; step < 16; step++)
			{
				if (Contrast(previous, other) >= minimum)
					break;
				previous = Mix(previous, target, 0.12);
			}
			return previous;
		}

		private static Color SeparateText(Color fill)
		{
			Color previous = fill;
			for (int step = 0; step < 16; step++)
			{
				var dark = Contrast(Color.Black, previous);
				var white = Contrast(Color.White, previous);
				if (Math.Max(dark, white) >= 4.5)
					break;
				// The color is moved away from whichever text color already contrasts better,
				// widening the better of the two gaps.
				previous = white >= dark
					? Mix(previous, Color.Black, 0.12)
					: Mix(previous, Color.White, 0.12);
			}
			return previous;
		}

		private static Color Mix(Color from, Color toward, double amount)
		{
			// FromArgb with three channels gives an opaque color, so any alpha in the input is
			// dropped.
			return Color.FromArgb(
				Blend(from.R, toward.R, amount),
				Blend(from.G, toward.G, amount),
				Blend(from.B, toward.B, amount));
		}

		private static int Blend(byte from, byte toward, double amount)
		{
			// Blending 100 toward 255 by 0.12 gives 100 + 18.6 = 118.6, which rounds to 119.
			return (int)Math.Round(from + (toward - from) * amount, MidpointRounding.AwayFromZero);
		}

		private static double Luminance(Color color)
		{
			// Relative luminance from the sRGB Rec. 709 coefficients: 0 for black, 1 for white.
			return 0.2126 * Channel(color.R) + 0.7152 * Channel(color.G) + 0.0722 * Channel(color.B);
		}

		private static double Channel(byte value)
		{
			double channel = value / 255.0;
			// The sRGB transfer curve: a linear segment below 0.04045, a 2.4 power curve above it.
			return channel <= 0.04045
				? channel / 12.92
				: Math.Pow((channel + 0.055) / 1.055, 2.4);
		}

		/// <summary>
		/// 0–100 where 0 is fully transparent (the wallpaper alone shows) and 100 is a solid
		/// cell.
		/// </summary>
		public const int DefaultOverlayPercent = 70;

		/// <summary>Anything outside 0–100— including a saved value that has gone bad— reads as the default.</summary>
		public static int NormalizeOverlay(int percent)
		{
			return percent < 0 || percent > 100 ? DefaultOverlayPercent : percent;
		}

		/// <summary>The alpha to composite the cell background at.</summary>
		public static int OverlayAlpha(int percent)
		{
			int clamped = NormalizeOverlay(percent);
			// The default 70% gives 70 × 2.55 = 178.5, which rounds to 179.
			return (int)Math.Round(clamped * 255.0 / 100.0, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// HKCU\…\Personalize\AppsUseLightTheme, or null when it cannot be read.
		/// </summary>
		public static int? ReadAppsUseLightTheme()
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(
					@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize"))
				{
					object value = key?.GetValue("AppsUseLightTheme");
					if (value is int number) return number;
					// Anything read as a long is narrowed without a check, so values outside the
					// int range wrap around.
					if (value is long wide) return (int)wide;
					if (value is string text && int.TryParse(text, NumberStyles.Integer,
						    CultureInfo.InvariantCulture, out int parsed)) return parsed;
				}
			}
			catch (Exception ex) when (ex is System.Security.SecurityException
				or System.IO.IOException or UnauthorizedAccessException or PlatformNotSupportedException)
			{
				// An unreadable preference is reported as unknown.
				return null;
			}
			// Also null when the key or value is missing, or the value is neither a number nor a
			// parsable string.
			return null;
		}

		/// <summary>
		/// Resolves the saved three-way choice to the palette actually in force right now.
		/// <paramref name="appsUseLightTheme"/> defaults to reading the registry.
		/// </summary>
		public static WallCalendarPalette Resolve(string saved, int? appsUseLightTheme = null)
		{
			string mode = Normalize(saved);
			if (mode == ModeDark) return Dark;
			if (mode != ModeWindows) return Light;
			// An explicit appsUseLightTheme skips the registry entirely.
			int? observed = appsUseLightTheme ?? ReadAppsUseLightTheme();
			// Anything but an explicit 0 is light: an unreadable or unexpected preference
			// must not be what switches the whole calendar to dark.
			return observed == 0 ? Dark : Light;
		}
	}
}
