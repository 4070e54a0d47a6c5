namespace PrineZo.Camera;

/// <summary>
/// Turns the picture into YuNet's input and turns YuNet's answers per
/// step back into face boxes.
///
/// The model reads a square picture and answers with one grid per
/// step. Grid square i of step s holds one face. cls and obj say how
/// sure it is, bbox moves that square's center and sets its width and
/// height, and kps are five points moved the same way. The picture is
/// drawn into the top-left corner of the model's square.
/// </summary>
public static class YuNetDecoder
{
    /// <summary>The three steps in the order the model lists them.</summary>
    public static readonly int[] Strides = [8, 16, 32];

    /// <summary>
    /// Draw the picture into the top-left corner of the model's square,
    /// shrunk so its wider side fits and never enlarged.
    /// The scaling averages the source pixels each target pixel covers,
    /// an area resize, so a small face is not lost.
    /// The input is NCHW 0..255 BGR with no mean subtraction.
    /// Nothing stretches: on a 640 square a 16:9 picture fills 360 rows,
    /// a 4:3 one 480.
    /// </summary>
    public static float[] ToInput(FramePixels frame, int size, out double scale)
    {
        // Only ever shrinks: for 1920x1080 on 640 the scale is 1/3, giving 640x360; a 320x240
        // frame keeps scale 1.
        scale = Math.Min(1d, (double)size / Math.Max(frame.Width, frame.Height));
        int w = Math.Max(1, (int)Math.Round(frame.Width * scale));
        int h = Math.Max(1, (int)Math.Round(frame.Height * scale));
        // Rounding can push a side one past the square, so it is held to size.
        w = Math.Min(w, size);
        h = Math.Min(h, size);

        var input = new float[3 * size * size];
        int plane = size * size;

        // Source pixels per target pixel, e.g. 3.0 for 1920 wide drawn into 640.
        double stepX = (double)frame.Width / w;
        double stepY = (double)frame.Height / h;
        byte[] src = frame.Bgr;

        for (int row = 0; row < h; row++)
        {
            int y0 = (int)(row * stepY);
            // At least one source row per target row, so n is never zero below.
            int y1 = Math.Max(y0 + 1, Math.Min(frame.Height, (int)((row + 1) * stepY)));
            for (int col = 0; col < w; col++)
            {
                int x0 = (int)(col * stepX);
                int x1 = Math.Max(x0 + 1, Math.Min(frame.Width, (int)((col + 1) * stepX)));

                // Average the source block this pixel covers, sampling
                // about three points along its shorter side.
                int b = 0, g = 0, r = 0, n = 0;
                // A 3x3 block gives skip 1 and reads all nine pixels; a 9x9 block gives skip 3 and
                // reads nine of 81.
                int skip = Math.Max(1, Math.Min(x1 - x0, y1 - y0) / 3);
                for (int y = y0; y < y1; y += skip)
                {
                    int rowStart = y * frame.Width;
                    for (int x = x0; x < x1; x += skip)
                    {
                        int p = (rowStart + x) * 3;
                        b += src[p];
                        g += src[p + 1];
                        r += src[p + 2];
                        n++;
                    }
                }

                // Planar layout: all blue, then all green, then all red, each plane size*size
                // long.
                int dst = row * size + col;
                input[dst] = (float)b / n;
                input[plane + dst] = (float)g / n;
                input[2 * plane + dst] = (float)r / n;
            }
        }

        return input;
    }

    /// <summary>
    /// Decode one step's grid into face boxes on the original picture,
    /// measured from 0 to 1. cls, obj, and bbox are that grid; kps is
    /// its five landmarks. A square's confidence is the geometric mean
    /// of cls and obj.
    /// </summary>
    public static List<FaceBox> DecodeStride(int stride, int size,
        ReadOnlySpan<float> cls, ReadOnlySpan<float> obj,
        ReadOnlySpan<float> bbox, ReadOnlySpan<float> kps,
        double scale, int frameWidth, int frameHeight, double minScore)
    {
        var faces = new List<FaceBox>();
        // At stride 8 on 640 this is an 80x80 grid, 6400 squares; stride 32 gives 20x20.
        int columns = size / stride;
        int rows = size / stride;
        // Never reads past a short cls or obj array.
        int total = Math.Min(rows * columns,
            Math.Min(cls.Length, obj.Length));

        // Turns model-square pixels into 0..1 of the picture: with scale 1/3 and width 1920, one
        // model pixel is 1/640.
        double inverseX = 1d / (scale * frameWidth);
        double inverseY = 1d / (scale * frameHeight);

        for (int i = 0; i < total; i++)
        {
            // Both clamped to 0..1 first so the product stays non-negative under Sqrt; cls 0.9 and
            // obj 0.4 give 0.6.
            double score = Math.Sqrt(Math.Clamp(cls[i], 0f, 1f)
                                   * Math.Clamp(obj[i], 0f, 1f));
            if (score < minScore) continue;
            // A square with no complete four-value box is skipped rather than read out of range.
            if (i * 4 + 3 >= bbox.Length) continue;

            int row = i / columns;
            int column = i % columns;

            // Offsets are in grid squares, so column 10 plus 0.5 at stride 8 lands at 84 model
            // pixels.
            double centerX = (column + bbox[i * 4]) * stride;
            double centerY = (row + bbox[i * 4 + 1]) * stride;
            // exp in double, capped so a wild output cannot overflow.
            double width = Math.Exp(Math.Min(bbox[i * 4 + 2], 10f)) * stride;
            double height = Math.Exp(Math.Min(bbox[i * 4 + 3], 10f)) * stride;

            double[]? landmarks = null;
            // Landmarks are optional: a short kps array leaves them null instead of failing the
            // face.
            if (i * 10 + 9 < kps.Length)
            {
                landmarks = new double[10];
                for (int point = 0; point < 5; point++)
                {
                    landmarks[point * 2] =
                        (kps[i * 10 + point * 2] + column) * stride * inverseX;
                    landmarks[point * 2 + 1] =
                        (kps[i * 10 + point * 2 + 1] + row) * stride * inverseY;
                }
            }

            faces.Add(new FaceBox(
                (centerX - width / 2d) * inverseX,
                (centerY - height / 2d) * inverseY,
                width * inverseX,
                height * inverseY,
                score,
                landmarks));
        }

        return faces;
    }

    /// <summary>
    /// Clamp boxes onto the picture, drop slivers of one, and keep
    /// overlapping boxes from double counting one person.
    /// </summary>
    public static List<FaceBox> Finish(IEnumerable<FaceBox> faces)
    {
        var clamped = new List<FaceBox>();
        foreach (var face in faces)
        {
            double left = Math.Max(0d, face.X);
            double top = Math.Max(0d, face.Y);
            double right = Math.Min(1d, face.Right);
            double bottom = Math.Min(1d, face.Bottom);
            // Boxes wholly off the picture clamp to zero or negative size and are dropped.
            if (right - left <= 0 || bottom - top <= 0) continue;

            // A box flung well past the picture edge clamps down to a
            // sliver that would read as a small far-off face.
            if ((right - left) * (bottom - top) < face.Area * 0.5) continue;

            clamped.Add(new FaceBox(left, top, right - left, bottom - top,
                face.Score, face.Landmarks));
        }

        // 0.3 is the overlap above which the weaker of two boxes is dropped as the same face.
        return FaceMath.KeepBest(clamped, 0.3);
    }
}
