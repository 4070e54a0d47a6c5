using System.Globalization;

namespace PrineZo.Camera;

/// <summary>
/// One face the decoder found, as fractions of the picture's width and height so that checking a part of
/// the picture only means taking the boxes of that part: <see cref="FromPart"/> adds the part's position
/// back on.
/// </summary>
public sealed class FaceBox
{
	public FaceBox(double x, double y, double width, double height, double score, double[]? landmarks = null)
	{
		X = x;
		Y = y;
		// Negative sizes become zero, so Area and Overlap never see a negative box.
		Width = Math.Max(0, width);
		Height = Math.Max(0, height);
		Score = score;
		// Landmarks of any length but 10 are dropped, since FromPart reads exactly five x,y pairs.
		Landmarks = landmarks?.Length == 10 ? landmarks : null;
	}

	/// <summary>Left edge, as a fraction of the picture's width.</summary>
	public double X { get; }

	/// <summary>Top edge, as a fraction of the picture's height.</summary>
	public double Y { get; }

	public double Width { get; }
	public double Height { get; }

	/// <summary>How sure the detector is.</summary>
	public double Score { get; }

	/// <summary>
	/// Eyes, nose and mouth corners, alternating x then y (right eye, left eye, nose, right mouth, left
	/// mouth) as fractions of the picture's size, exactly as the detector reports them. Null when the
	/// detector did not say where they are.
	/// </summary>
	public double[]? Landmarks { get; }

	public double Right => X + Width;
	public double Bottom => Y + Height;
	public double CenterX => X + Width / 2;
	public double CenterY => Y + Height / 2;
	public double Area => Width * Height;

	/// <summary>The same face measured against the whole picture instead of the part it was found in.</summary>
	public FaceBox FromPart(double partX, double partY, double partWidth, double partHeight)
	{
		double[]? whole = null;
		if (Landmarks is not null)
		{
			whole = new double[10];
			for (var i = 0; i < 10; i += 2)
			{
				// Even entries are x and are scaled by the part's width; odd entries are y and use
				// its height.
				whole[i] = partX + Landmarks[i] * partWidth;
				whole[i + 1] = partY + Landmarks[i + 1] * partHeight;
			}
		}
		// A face at 0.5 in a part starting at 0.25 and 0.5 wide lands at 0.5 of the whole picture.
		return new FaceBox(partX + X * partWidth, partY + Y * partHeight, Width * partWidth, Height * partHeight, Score, whole);
	}

	public override string ToString()
		=> string.Format(CultureInfo.InvariantCulture, "face at ({0:0.000},{1:0.000}) size {2:0.000}x{3:0.000} score {4:0.00}", X, Y, Width, Height, Score);
}
