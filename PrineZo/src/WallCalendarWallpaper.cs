using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace PrineZo
{
	/// <summary>
	/// The three-way fit choice, and the geometry that turns a chosen fit plus a target
	/// screen's own pixel size into one on-screen rectangle for one cell.
	/// </summary>
	public static class WallCalendarWallpaper
	{
		public const string FitFill = "Fill";
		public const string FitStretch = "Stretch";
		public const string FitCenter = "Center";

		/// <summary>Anything unrecognized— including a saved value that has gone bad— reads as Fill.</summary>
		public static string NormalizeFit(string fit)
		{
			if (string.Equals(fit, FitStretch, StringComparison.OrdinalIgnoreCase)) return FitStretch;
			if (string.Equals(fit, FitCenter, StringComparison.OrdinalIgnoreCase)) return FitCenter;
			return FitFill;
		}

		/// <summary>
		/// A real, independent <see cref="Bitmap"/> of the file's image— never a wrapper over
		/// a still-open file, which would keep the file locked. Returns null on a missing
		/// file, an unreadable header, or an unsupported format.
		/// </summary>
		public static Image TryLoad(string path)
		{
			// Null, empty and whitespace paths all answer null without touching the disk.
			if (string.IsNullOrWhiteSpace(path)) return null;
			try
			{
				if (!File.Exists(path)) return null;
				// FileShare.ReadWrite lets the file be opened while another program is writing it.
				using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (Image source = Image.FromStream(stream))
					return new Bitmap(source);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// The one rectangle the whole image is drawn within, in the same coordinate space as
		/// <paramref name="destination"/> (its origin included). Stretch fills the destination
		/// exactly; Center keeps the image's own size, centered; Fill enlarges the image's own
		/// proportions until it covers the whole destination (so it can overflow it).
		/// </summary>
		public static Rectangle FittedBounds(Size image, Rectangle destination, string fit)
		{
			if (image.Width <= 0 || image.Height <= 0 || destination.Width <= 0 || destination.Height <= 0)
				return destination;

			string mode = NormalizeFit(fit);
			if (mode == FitStretch) return destination;

			if (mode == FitCenter)
			{
				// An image larger than the destination gives a negative offset, so Center can
				// overflow on all sides.
				int x = destination.X + (destination.Width - image.Width) / 2;
				int y = destination.Y + (destination.Height - image.Height) / 2;
				return new Rectangle(x, y, image.Width, image.Height);
			}

			// Fill: the larger of the two axis ratios, so neither axis is left short.
			float scale = Math.Max((float)destination.Width / image.Width,
			                       (float)destination.Height / image.Height);
			// Ceiling with Max keeps float rounding from leaving a pixel gap: a 1000×500 image in
			// a 300×300 destination scales by 0.6 to 600×300, overflowing 150 px on each side.
			int width = Math.Max(destination.Width, (int)Math.Ceiling(image.Width * scale));
			int height = Math.Max(destination.Height, (int)Math.Ceiling(image.Height * scale));
			int fillX = destination.X + (destination.Width - width) / 2;
			int fillY = destination.Y + (destination.Height - height) / 2;
			return new Rectangle(fillX, fillY, width, height);
		}

		/// <summary>
		/// Draws the part of the fitted image that falls inside this cell onto
		/// <paramref name="graphics"/>, at the cell's own origin. <paramref name="cellScreen"/>
		/// and <paramref name="destinationScreen"/> are both in the target screen's own pixel
		/// coordinate space.
		/// </summary>
		public static void DrawCell(Graphics graphics, Image image, string fit,
			Rectangle destinationScreen, Rectangle cellScreen)
		{
			// Image dimensions are read before anything else, so a null image throws here rather
			// than being skipped.
			if (image.Width <= 0 || image.Height <= 0 || destinationScreen.Width <= 0 || destinationScreen.Height <= 0)
				return;

			Rectangle drawn = FittedBounds(image.Size, destinationScreen, fit);
			Rectangle visible = Rectangle.Intersect(drawn, cellScreen);
			if (visible.Width <= 0 || visible.Height <= 0) return;

			// visible mapped back into source-image pixel coordinates, clamped inside the
			// source bounds.
			float srcX = (visible.X - drawn.X) * ((float)image.Width / drawn.Width);
			float srcY = (visible.Y - drawn.Y) * ((float)image.Height / drawn.Height);
			float srcWidth = visible.Width * ((float)image.Width / drawn.Width);
			float srcHeight = visible.Height * ((float)image.Height / drawn.Height);
			// Trimmed from the left and top edges so the source rectangle never starts outside the
			// image.
			if (srcX < 0f) { srcWidth += srcX; srcX = 0f; }
			if (srcY < 0f) { srcHeight += srcY; srcY = 0f; }
			if (srcX + srcWidth > image.Width) srcWidth = image.Width - srcX;
			if (srcY + srcHeight > image.Height) srcHeight = image.Height - srcY;
			if (srcWidth <= 0f || srcHeight <= 0f) return;

			// visible lies inside cellScreen (Rectangle.Intersect), so destX and destY are
			// never negative.
			var destX = visible.X - cellScreen.X;
			var destY = visible.Y - cellScreen.Y;
			InterpolationMode previous = graphics.InterpolationMode;
			graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
			graphics.DrawImage(image,
				new Rectangle(destX, destY, visible.Width, visible.Height),
				srcX, srcY, srcWidth, srcHeight,
				GraphicsUnit.Pixel);
			// The caller's interpolation mode is put back so later drawing on the same Graphics is
			// not affected.
			graphics.InterpolationMode = previous;
		}
	}
}
