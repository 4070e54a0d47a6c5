using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace PrineZo.Camera;

/// <summary>
/// Turning camera pictures into something the rest of the app can use: decoding a JPEG into pixels,
/// drawing the detected faces on a preview, and cutting a part out of a photo and shrinking it.
/// </summary>
public static class CameraImaging
{
	/// <summary>The longest edge a cropped photo is shrunk to.</summary>
	public const int MaxPhotoSide = 1600;

	/// <summary>A JPEG as a picture this process owns outright, or null when the bytes are not a JPEG image.</summary>
	public static Bitmap? DecodeJpeg(byte[] jpeg)
	{
		// Bytes that fail the JPEG check never reach GDI+, so non-JPEG data costs no decode
		// attempt.
		if (!ReolinkProtocol.LooksLikeJpeg(jpeg)) return null;
		try
		{
			using var stream = new MemoryStream(jpeg);
			using var image = Image.FromStream(stream, useEmbeddedColorManagement: false, validateImageData: true);
			// A bitmap made from a stream keeps reading the stream for as long as it lives, so a copy is the
			// thing this method returns.
			return new Bitmap(image);
		}
		catch (ArgumentException) { return null; }   // validateImageData rejected it
		catch (ExternalException) { return null; }   // "Parameter is not valid", as GDI words it
	}

	/// <summary>
	/// A picture's pixels, top row first, blue then green then red per pixel.
	/// </summary>
	public static FramePixels ToPixels(Bitmap bitmap)
	{
		ArgumentNullException.ThrowIfNull(bitmap);
		var width = bitmap.Width;
		var height = bitmap.Height;
		// Three bytes per pixel with no row padding, matching what FramePixels requires.
		var pixels = new byte[width * height * 3];
		// The picture is locked as 24-bit RGB whatever format it holds, so GDI+ converts and the
		// bytes are always blue, green, red.
		var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
		try
		{
			// Format24bppRgb rows are DWORD-aligned and the buffer has none of that, so the copy is done row by row.
			for (var row = 0; row < height; row++)
				Marshal.Copy(data.Scan0 + row * data.Stride, pixels, row * width * 3, width * 3);
		}
		finally
		{
			// Unlocking in finally keeps the bitmap usable even when a copy throws.
			bitmap.UnlockBits(data);
		}
		return new FramePixels(width, height, pixels);
	}

	/// <summary>
	/// Where the decoder found the faces, drawn over the preview - a thin white outline around every detected
	/// face, a thick green one around the subject and the listed members.
	/// </summary>
	public static void DrawFaces(Bitmap preview, IReadOnlyList<FaceBox> faces, FaceBox? subject, IReadOnlyList<FaceBox>? members = null)
	{
		using var graphics = Graphics.FromImage(preview);
		graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
		using var bystander = new Pen(Color.FromArgb(220, 255, 255, 255), 1.5f);
		using var wanted = new Pen(Color.FromArgb(240, 46, 204, 113), 3f);
		foreach (var face in faces)
		{
			// A face counts as the subject when it shares more than half its combined area with
			// it; members match by reference, not by overlap.
			var draw = members?.Contains(face) == true || (subject is not null && FaceMath.Overlap(face, subject) > 0.5) ? wanted : bystander;
			// Face boxes are fractions, so they are scaled by the preview's own size, whatever
			// size that is.
			graphics.DrawRectangle(draw, (float)(face.X * preview.Width), (float)(face.Y * preview.Height),
				(float)(face.Width * preview.Width), (float)(face.Height * preview.Height));
		}
	}

	/// <summary>
	/// A part cut out of the photo and shrunk so its longest edge is at most <see cref="MaxPhotoSide"/>.
	/// A part that lies outside the photo falls back to the whole photo.
	/// </summary>
	public static Bitmap Crop(Bitmap photo, PartRect crop)
	{
		ArgumentNullException.ThrowIfNull(photo);
		var part = Rectangle.Intersect(
			new Rectangle(crop.X, crop.Y, crop.Width, crop.Height),
			new Rectangle(0, 0, photo.Width, photo.Height));
		// A crop wholly outside the photo, or with no width or height, gives back the whole photo
		// instead of an empty picture.
		if (part.Width <= 0 || part.Height <= 0) part = new Rectangle(0, 0, photo.Width, photo.Height);

		// Scale never goes above 1, so a small crop is copied at its size and never enlarged;
		// 3200x1800 scales by 0.5 to 1600x900.
		var scale = Math.Min(1d, (double)MaxPhotoSide / Math.Max(part.Width, part.Height));
		// At least one pixel each way, so a very thin crop still makes a valid bitmap.
		var width = Math.Max(1, (int)Math.Round(part.Width * scale));
		var height = Math.Max(1, (int)Math.Round(part.Height * scale));

		var result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
		using var graphics = Graphics.FromImage(result);
		graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
		graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
		graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
		graphics.DrawImage(photo, new Rectangle(0, 0, width, height), part, GraphicsUnit.Pixel);
		return result;
	}
}
