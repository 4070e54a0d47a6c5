namespace PrineZo;

/// <summary>
/// Decides whether cover art is big enough for the sheet it will print on, and names the pixel sizes
/// to export for a given aspect. Only two resolutions are offered: 150 dpi and 300 dpi.
/// </summary>
public static class BulletinImageDpi
{
	/// <summary>The lower of the two offered resolutions.</summary>
	public const int Low = 150;

	/// <summary>The resolution printing needs; every value other than <see cref="Low"/> maps to it.</summary>
	public const int Print = 300;

	/// <summary>Maps a stored number onto the two resolutions still offered.</summary>
	public static int Normalize(int dpi) => dpi == Low ? Low : Print;

	/// <summary>
	/// The pixel box to export for a picture of the given aspect: the largest picture of that shape
	/// that fits inside the cover box, at the chosen resolution.
	/// </summary>
	public static (int Width, int Height) Pixels(string paper, string format, string aspect, int dpi)
	{
		var resolution = Normalize(dpi);
		var box = BulletinLayout.CoverBox(paper, format);
		var drawW = box.Width;
		var drawH = box.Height;

		var (ax, ay) = AspectParts(aspect);

		// The box width, or less when the shape runs out of box height first.
		var w = Math.Min(drawW, drawH * ((double)ax / ay));
		// Height follows from the width by the aspect, e.g. 16:9 at 320 pt wide gives 180 pt tall.
		var h = w * ay / ax;

		// Points are 1/72 inch, so a width in points times the resolution over 72 gives pixels;
		// rounding up keeps the export from falling just short of the resolution.
		var pw = (int)Math.Ceiling(w * resolution / 72.0);
		var ph = (int)Math.Ceiling(h * resolution / 72.0);
		// At least one pixel each way, so a degenerate box never asks for a zero-sized export.
		return (Math.Max(1, pw), Math.Max(1, ph));
	}

	/// <summary>
	/// The resolution a picture at these pixel dimensions gives when drawn into the cover box at its own
	/// shape: the same sizing as <see cref="Pixels"/>, run backwards.
	/// </summary>
	public static int EffectiveDpi(int pixelWidth, int pixelHeight, string paper, string format)
	{
		// A picture with no pixels reads as 0 dpi, which never meets either resolution.
		if (pixelWidth <= 0 || pixelHeight <= 0)
		{
			return 0;
		}

		var box = BulletinLayout.CoverBox(paper, format);
		var boxW = box.Width;
		var boxH = box.Height;

		var pixelAspect = (double)pixelWidth / pixelHeight;

		// The width drawn: the box width, or less when the picture's shape runs out of box height first.
		var drawnWidth = Math.Min(boxW, boxH * pixelAspect);
		var drawnInches = drawnWidth / 72.0;
		if (drawnInches <= 0)
		{
			return 0;
		}

		// Rounded down so a picture just short of 300 dpi does not pass Meets by rounding up.
		return (int)Math.Floor(pixelWidth / drawnInches);
	}

	/// <summary>Whether a picture of these pixel dimensions reaches the chosen resolution within the cover box.</summary>
	public static bool Meets(int pixelWidth, int pixelHeight, string paper, string format, int dpi)
		=> EffectiveDpi(pixelWidth, pixelHeight, paper, format) >= Normalize(dpi);

	// "16:9" -> (16, 9) etc. Anything unrecognised falls back to 16:9.
	private static (float X, float Y) AspectParts(string aspect)
	{
		// Ordinal match, so "16:9 " or other spellings fall through to 16:9.
		if (string.Equals(aspect, "1:1", StringComparison.Ordinal))
		{
			return (1f, 1f);
		}

		if (string.Equals(aspect, "4:3", StringComparison.Ordinal))
		{
			return (4f, 3f);
		}

		return (16f, 9f);
	}
}
