namespace PrineZo.Camera;

/// <summary>
/// One picture, as the bytes a face detector works on: rows top to bottom, each pixel blue then green then
/// red.
/// </summary>
public sealed class FramePixels
{
	public FramePixels(int width, int height, byte[] bgr)
	{
		if (width <= 0 || height <= 0) throw new ArgumentOutOfRangeException(nameof(width), "A picture needs at least one pixel.");
		ArgumentNullException.ThrowIfNull(bgr);
		// The length is worked out in long so that big dimensions cannot overflow the check; a
		// longer array is accepted.
		if (bgr.Length < (long)width * height * 3) throw new ArgumentException("The picture bytes are shorter than width x height x 3.", nameof(bgr));
		Width = width;
		Height = height;
		Bgr = bgr;
	}

	public int Width { get; }
	public int Height { get; }
	/// <summary>Width x Height x 3 bytes: blue, then green, then red, top row first.</summary>
	public byte[] Bgr { get; }

	/// <summary>
	/// <paramref name="width"/> x <paramref name="height"/> pixels starting at (<paramref name="x"/>,
	/// <paramref name="y"/>), cut down to the picture's own edges; always at least one pixel.
	/// </summary>
	public FramePixels Crop(int x, int y, int width, int height)
	{
		// The start is clamped inside the picture and the end at least one past it, so even a
		// fully outside request gives one pixel.
		var left = Math.Clamp(x, 0, Width - 1);
		var top = Math.Clamp(y, 0, Height - 1);
		var right = Math.Clamp(x + width, left + 1, Width);
		var bottom = Math.Clamp(y + height, top + 1, Height);
		var cropWidth = right - left;
		var cropHeight = bottom - top;

		var cropped = new byte[cropWidth * cropHeight * 3];
		for (var row = 0; row < cropHeight; row++)
			Buffer.BlockCopy(Bgr, ((top + row) * Width + left) * 3, cropped, row * cropWidth * 3, cropWidth * 3);
		return new FramePixels(cropWidth, cropHeight, cropped);
	}
	/// <summary>
	/// Second difference of grey across the picture, squared and averaged - higher is sharper.
	/// <paramref name="box"/> restricts it to one face, as a fraction of this picture.
	/// </summary>
	public double Sharpness(FaceBox? box = null)
	{
		var x = 0;
		var y = 0;
		var right = Width;
		var bottom = Height;
		if (box is not null)
		{
			x = Math.Clamp((int)(box.X * Width), 0, Width - 1);
			y = Math.Clamp((int)(box.Y * Height), 0, Height - 1);
			right = Math.Clamp((int)Math.Ceiling(box.Right * Width), x + 1, Width);
			bottom = Math.Clamp((int)Math.Ceiling(box.Bottom * Height), y + 1, Height);
		}
		// Samples are spaced about 1/160 of the shorter side apart, so large pictures cost no more
		// than small ones.
		var step = Math.Max(1, Math.Min(right - x, bottom - y) / 160);
		double sum = 0;
		long count = 0;
		// The scan stops one step short of every edge so each neighbour read stays inside the
		// region.
		for (var scanY = y + step; scanY < bottom - step; scanY += step)
			for (var scanX = x + step; scanX < right - step; scanX += step)
			{
				var value = Gray(scanX, scanY);
				var second = 4 * value - Gray(scanX - step, scanY) - Gray(scanX + step, scanY) - Gray(scanX, scanY - step) - Gray(scanX, scanY + step);
				sum += (double)second * second;
				count++;
			}
		// A region too small for one sample gives 0, the same as a flat picture.
		return count is 0 ? 0 : sum / count;
	}

	private int Gray(int x, int y)
	{
		var offset = (y * Width + x) * 3;
		// Grey is 29, 150 and 77 parts of blue, green and red out of 256, so the result stays
		// between 0 and 255.
		return (Bgr[offset] * 29 + Bgr[offset + 1] * 150 + Bgr[offset + 2] * 77) >> 8;
	}
}
