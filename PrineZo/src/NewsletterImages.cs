using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace PrineZo;

/// <summary>
/// Resizes and stores newsletter pictures. The email carries them base64 inside the HTML.
/// </summary>
public static class NewsletterImages
{
	// Wide enough for a full-width row in the email without it being heavy.
	public const int MaxEdge = 640;

	/// <summary>
	/// A null root gives a relative "NewsletterImages" folder.
	/// </summary>
	public static string Folder(string publicDataRoot)
		=> Path.Combine(publicDataRoot ?? string.Empty, "NewsletterImages");

	/// <summary>Copies the picture into the newsletter's folder and returns the stored file name.</summary>
	public static string SaveCopy(string? sourcePath, string imageFolder)
	{
		var copy = ReadJpeg(sourcePath);
		if (copy == null || copy.Length == 0 || string.IsNullOrWhiteSpace(imageFolder)) return string.Empty;
		Directory.CreateDirectory(imageFolder);
		// A GUID name avoids clashes between uploads and never reuses the user's file name.
		var fileName = Guid.NewGuid().ToString("N") + ".jpg";
		File.WriteAllBytes(Path.Combine(imageFolder, fileName), copy);
		return fileName;
	}

	public static byte[] ReadStored(string? imageFolder, string? fileName)
	{
		// Path.GetFileName removes any folder part, so a stored name cannot point outside
		// imageFolder.
		var name = Path.GetFileName(fileName ?? string.Empty);
		if (name.Length == 0 || string.IsNullOrWhiteSpace(imageFolder)) return Array.Empty<byte>();
		var path = Path.Combine(imageFolder, name);
		if (!File.Exists(path)) return Array.Empty<byte>();
		try { return File.ReadAllBytes(path); }
		catch (IOException) { return Array.Empty<byte>(); }
	}

	/// <summary>
	/// Any picture format .NET understands, scaled down to fit MaxEdge on its longest
	/// side (never up) and saved as JPEG. An animated GIF is read as its first frame.
	/// </summary>
	public static byte[]? ReadJpeg(string? sourcePath)
	{
		if (string.IsNullOrWhiteSpace(sourcePath) || !File.Exists(sourcePath)) return null;
		try
		{
			using var source = new Bitmap(sourcePath);
			var width = source.Width;
			var height = source.Height;
			if (width < 1 || height < 1) return null;

			// Only scaling down happens. For example, 1920×1080 gives a scale of 1/3 and becomes
			// 640×360, while a 300×200 picture keeps its size.
			var scale = Math.Min(1d, MaxEdge / (double)Math.Max(width, height));
			// Math.Max(1, ...) keeps a very thin picture, such as 5000×2, from rounding to zero
			// pixels.
			var outWidth = Math.Max(1, (int)Math.Round(width * scale));
			var outHeight = Math.Max(1, (int)Math.Round(height * scale));

			// Drawing into a fresh bitmap keeps only the first frame, which is why an animated GIF
			// comes out still.
			using var output = new Bitmap(outWidth, outHeight);
			using (var graphics = Graphics.FromImage(output))
			{
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				// JPEG has no transparency, so transparent areas are laid on white.
				graphics.Clear(Color.White);
				graphics.DrawImage(source, 0, 0, outWidth, outHeight);
			}

			using var memory = new MemoryStream();
			var codec = JpegCodec();
			// Without a JPEG encoder on the system, the default quality is used instead of 70.
			if (codec == null)
			{
				output.Save(memory, ImageFormat.Jpeg);
			}
			else
			{
				using var encoderParameters = new EncoderParameters(1);
				encoderParameters.Param[0] = new EncoderParameter(Encoder.Quality, 70L);
				output.Save(memory, codec, encoderParameters);
			}
			return memory.ToArray();
		}
		catch (Exception ex) when (ex is ArgumentException or IOException or OutOfMemoryException or System.Runtime.InteropServices.ExternalException)
		{
			return null;
		}
	}

	private static ImageCodecInfo? JpegCodec()
	{
		foreach (var codec in ImageCodecInfo.GetImageEncoders())
			if (codec.FormatID == ImageFormat.Jpeg.Guid) return codec;
		return null;
	}
}
