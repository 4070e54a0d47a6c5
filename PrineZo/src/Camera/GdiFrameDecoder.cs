namespace PrineZo.Camera;

/// <summary>Decodes a camera JPEG into pixels with GDI+.</summary>
public sealed class GdiFrameDecoder : IFrameDecoder
{
	/// <summary>The JPEG's pixels, or null when the bytes are not a JPEG image.</summary>
	public FramePixels? Decode(byte[] jpeg)
	{
		// The decoded bitmap is disposed here; the pixels are a copy, so they outlive it.
		using var bitmap = CameraImaging.DecodeJpeg(jpeg);
		return bitmap is null ? null : CameraImaging.ToPixels(bitmap);
	}
}
