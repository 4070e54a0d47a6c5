namespace PrineZo.Camera;

/// <summary>
/// A zoom lens's field of view at its widest and at its tightest, and what lies in between.
/// </summary>
public sealed class CameraLens
{
	public CameraLens(double wideHorizontal, double teleHorizontal, double wideVertical, double teleVertical)
	{
		WideHorizontalDegrees = wideHorizontal;
		TeleHorizontalDegrees = teleHorizontal;
		WideVerticalDegrees = wideVertical;
		TeleVerticalDegrees = teleVertical;
	}

	public double WideHorizontalDegrees { get; }
	public double TeleHorizontalDegrees { get; }
	public double WideVerticalDegrees { get; }
	public double TeleVerticalDegrees { get; }

	/// <summary>The horizontal field of view at a zoom fraction between 0 (wide) and 1 (tele).</summary>
	public double HorizontalDegreesAt(double zoomFraction) => DegreesAt(WideHorizontalDegrees, TeleHorizontalDegrees, zoomFraction);

	/// <summary>The vertical field of view at a zoom fraction between 0 (wide) and 1 (tele).</summary>
	public double VerticalDegreesAt(double zoomFraction) => DegreesAt(WideVerticalDegrees, TeleVerticalDegrees, zoomFraction);

	/// <summary>The magnification at a zoom fraction, 1 at wide and <see cref="MaxMagnification"/> at tele.</summary>
	public double MagnificationAt(double zoomFraction)
	{
		// NaN counts as wide and values outside 0 to 1 are clamped, so magnification stays between
		// 1 and MaxMagnification.
		var fraction = double.IsNaN(zoomFraction) ? 0d : Math.Clamp(zoomFraction, 0d, 1d);
		return 1d + (MaxMagnification - 1d) * fraction;
	}

	/// <summary>How much bigger a subject is at tele than at wide.</summary>
	public double MaxMagnification
		=> Math.Tan(WideHorizontalDegrees * Math.PI / 360d) / Math.Tan(TeleHorizontalDegrees * Math.PI / 360d);

	/// <summary>The zoom fraction that gives <paramref name="magnification"/>, kept between 0 and 1.</summary>
	public double ZoomFractionFor(double magnification)
	{
		var max = MaxMagnification;
		// A lens whose tele is no narrower than wide has no zoom range, so every magnification
		// maps to 0.
		if (max <= 1d || double.IsNaN(magnification)) return 0d;
		return Math.Clamp((magnification - 1d) / (max - 1d), 0d, 1d);
	}

	private static double DegreesAt(double wide, double tele, double zoomFraction)
	{
		var fraction = double.IsNaN(zoomFraction) ? 0d : Math.Clamp(zoomFraction, 0d, 1d);
		var wideTan = Math.Tan(wide * Math.PI / 360d);
		var teleTan = Math.Tan(tele * Math.PI / 360d);
		// The focal length is interpolated linearly, not the angle, so the halfway field of view
		// is narrower than the average of the two ends.
		var focal = 1d / wideTan + (1d / teleTan - 1d / wideTan) * fraction;
		return Math.Atan(1d / focal) * 360d / Math.PI;
	}

	/// <summary>The Reolink E1 Zoom's lens.</summary>
	public static readonly CameraLens ReolinkE1Zoom = new(98d, 48d, 75d, 37d);
}
