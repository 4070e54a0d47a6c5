namespace PrineZo.Camera;

/// <summary>
/// A region of a picture, in whole pixels.
/// </summary>
public readonly record struct PartRect(int X, int Y, int Width, int Height);

/// <summary>
/// Where two or more detected faces are the same face (seen twice because a part overlapped its neighbour),
/// and how a picture is divided into overlapping parts to look for faces in.
/// </summary>
public static class FaceMath
{
	/// <summary>
	/// Intersection over union of two face boxes: the area they share divided by the area they cover
	/// together, and 0 when they do not cross at all.
	/// </summary>
	public static double Overlap(FaceBox a, FaceBox b)
	{
		var x = Math.Max(a.X, b.X);
		var y = Math.Max(a.Y, b.Y);
		var width = Math.Min(a.Right, b.Right) - x;
		var height = Math.Min(a.Bottom, b.Bottom) - y;
		// Boxes that only touch at an edge give 0, as do ones that do not cross.
		if (width <= 0 || height <= 0) return 0;
		var inside = width * height;
		var union = a.Area + b.Area - inside;
		// Two boxes of zero area have no union, so the result is 0 rather than a division by zero.
		return union <= 0 ? 0 : inside / union;
	}

	/// <summary>
	/// The faces that are genuinely different people. Faces are taken best score first; one that overlaps a
	/// face already kept by more than <paramref name="maxOverlap"/>, or lies wholly inside it, is the same
	/// person detected again and is dropped.
	/// </summary>
	public static List<FaceBox> KeepBest(IEnumerable<FaceBox> faces, double maxOverlap = 0.3)
	{
		var keep = new List<FaceBox>();
		// Sorted by score first, so of two duplicates the more certain one is kept, whatever order
		// the detector gave them in.
		foreach (var face in faces.OrderByDescending(f => f.Score))
			if (keep.TrueForAll(k => Overlap(k, face) <= maxOverlap && Inside(face, k) is false)) keep.Add(face);
		return keep;
	}

	/// <summary>
	/// <paramref name="small"/> lies wholly inside <paramref name="big"/>, give or take a small margin.
	/// </summary>
	private static bool Inside(FaceBox small, FaceBox big)
		=> small.X >= big.X - 0.002 && small.Y >= big.Y - 0.002 && small.Right <= big.Right + 0.002 && small.Bottom <= big.Bottom + 0.002;

	/// <summary>
	/// <paramref name="columns"/> x <paramref name="rows"/> windows over a <paramref name="width"/> x
	/// <paramref name="height"/> picture, each a fifth bigger than its even share (but never bigger than the
	/// picture), spread evenly from edge to edge so that neighbouring windows overlap.
	/// </summary>
	/// <param name="columns">How many windows across; at least one.</param>
	/// <param name="rows">How many windows down; at least one.</param>
	public static IReadOnlyList<PartRect> Parts(int width, int height, int columns, int rows)
	{
		columns = Math.Max(1, columns);
		rows = Math.Max(1, rows);
		// Each window is 1.2 times its even share, so with 1000 pixels and 4 columns it is 300
		// wide.
		var pieceWidth = (int)Math.Ceiling((double)width / columns * 1.2d);
		var pieceHeight = (int)Math.Ceiling((double)height / rows * 1.2d);
		pieceWidth = Math.Min(pieceWidth, width);
		pieceHeight = Math.Min(pieceHeight, height);

		var rectangles = new List<PartRect>();
		for (var row = 0; row < rows; row++)
			for (var column = 0; column < columns; column++)
			{
				// The windows are spread from the left edge to the right; with 4 columns of 300
				// over 1000 they start at 0, 233, 467 and 700.
				var x = columns == 1 ? 0 : (int)Math.Round((width - pieceWidth) * (column / (double)(columns - 1)));
				var y = rows == 1 ? 0 : (int)Math.Round((height - pieceHeight) * (row / (double)(rows - 1)));
				rectangles.Add(new PartRect(x, y, pieceWidth, pieceHeight));
			}
		return rectangles;
	}

	/// <summary>
	/// Runs the detector on the whole picture and again on every window from <see cref="Parts"/>, with what
	/// each window found mapped back to whole-picture coordinates; then <see cref="KeepBest"/> drops the
	/// duplicates. Small faces that the whole picture is too big to show the detector are found in a window.
	/// </summary>
	public static async Task<IReadOnlyList<FaceBox>> DetectInPartsAsync(IFaceDetector detector, FramePixels frame, int columns, int rows, CancellationToken cancellationToken)
	{
		var found = new List<FaceBox>();
		// The whole picture is checked first, so large faces that no window fully holds are still
		// found.
		found.AddRange(await detector.DetectAsync(frame, cancellationToken).ConfigureAwait(false));
		foreach (var part in Parts(frame.Width, frame.Height, columns, rows))
		{
			cancellationToken.ThrowIfCancellationRequested();
			var piece = frame.Crop(part.X, part.Y, part.Width, part.Height);
			var faces = await detector.DetectAsync(piece, cancellationToken).ConfigureAwait(false);
			foreach (var face in faces)
				found.Add(face.FromPart((double)part.X / frame.Width, (double)part.Y / frame.Height, (double)piece.Width / frame.Width, (double)piece.Height / frame.Height));
		}
		// A face seen both whole and in a window, or in two overlapping windows, is kept once.
		return KeepBest(found);
	}
}
