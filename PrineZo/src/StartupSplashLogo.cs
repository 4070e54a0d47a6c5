using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Builds the moving pieces of the startup mark from the shipped logo bitmap. Ink left of the
/// widest empty column run forms the mark: its uppermost large blob is the cross, and the blobs
/// whose centre lies below the cross's middle are the hands. The hands are lifted out onto their
/// own bitmap, the rest stays on the plate, and the cross gets a tinted glow.
/// </summary>
public static class StartupSplashLogo
{
    /// <summary>A pixel with any channel this dark is ink.</summary>
    private const int InkCeiling = 249;

    /// <summary>A run of empty columns at least this wide separates the mark from the word.</summary>
    private const int MinimumWordGap = 24;

    /// <summary>A blob smaller than this cannot be the cross.</summary>
    private const int MinimumCrossArea = 400;

    /// <summary>A blob smaller than this is a speck, not part of the hands.</summary>
    private const int MinimumHandArea = 8;

    /// <summary>Radius and repeat count of the box blur that softens the glow.</summary>
    private const int GlowBlurRadius = 12;
    private const int GlowBlurPasses = 3;

    /// <summary>The halo is allowed to spread this far past the cross's own box.</summary>
    private const int GlowPad = 36;

    /// <summary>Peak opacity of the halo around the cross.</summary>
    private const int HaloAlpha = 210;

    /// <summary>Opacity of the glow over the cross's own pixels.</summary>
    private const int CrossGlowAlpha = 90;

    public static Layers Separate(Bitmap source)
    {
        // The 16 to 4096 range limits the per-pixel arrays built later; sizes outside it are not
        // split.
        if (source is null || source.Width < 16 || source.Height < 16
            || source.Width > 4096 || source.Height > 4096)
        {
            return Layers.Empty();
        }

        try
        {
            return SeparateCore(source);
        }
        catch (Exception ex)
        {
            // Failure is logged and turned into an empty result, so the splash still paints the
            // plain logo.
            SimpleFileLogger.WriteWarning("The startup splash could not separate the logo.", ex);
            return Layers.Empty();
        }
    }

    /// <summary>
    /// Paints one frame inside <paramref name="destination"/>: the plate first, then the glow over
    /// the cross, then the hands lifted above their finished place.
    /// </summary>
    public static void DrawFrame(
        Graphics graphics, Image source, Layers layers, Rectangle destination, int elapsedMs, bool animate)
    {
        if (graphics is null || source is null || destination.Width <= 0 || destination.Height <= 0)
        {
            return;
        }

        float alpha = StartupSplashMotion.Fade(elapsedMs, animate);
        // Any missing layer falls back to the plain logo, so a partly built Layers can never draw
        // half a frame.
        if (!animate || layers is null || !layers.Split || layers.Plate is null
            || layers.Hands is null || layers.Glow is null)
        {
            DrawStraight(graphics, source, destination, alpha);
            if (animate)
            {
                // When the logo was not split, an estimated ellipse glow is painted instead, so
                // the animation still shows a glow.
                PaintFallbackGlow(graphics, FallbackCross(destination), StartupSplashMotion.Glow(elapsedMs, true));
            }
            return;
        }

        // Paint order matters: the plate goes first, the glow covers the cross, and the hands are
        // drawn last so they sit above both.
        DrawStraight(graphics, layers.Plate, destination, alpha);

        InterpolationMode previous = graphics.InterpolationMode;
        try
        {
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // GlowBounds is in the extracted bitmap's pixels, which match the source's size, so
            // the source's size scales it onto the destination.
            RectangleF glowBox = Map(layers.GlowBounds, source.Size, destination);
            DrawPremultiplied(graphics, layers.Glow, glowBox, StartupSplashMotion.Glow(elapsedMs, animate: true));

            graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
            // The hands bitmap is as large as the logo. Moving the whole destination box up by the
            // lift keeps every hand pixel aligned with the plate; a lift of 0 puts them back in
            // place.
            float lift = StartupSplashMotion.HandLift(elapsedMs, true, destination.Height);
            RectangleF handsBox = new(destination.X, destination.Y - lift, destination.Width, destination.Height);
            DrawPremultiplied(graphics, layers.Hands, handsBox, alpha);
        }
        finally
        {
            // The caller's interpolation mode is restored even if drawing throws.
            graphics.InterpolationMode = previous;
        }
    }

    /// <summary>Maps a box in the extracted bitmap's own pixels onto the painted destination.</summary>
    public static RectangleF Map(Rectangle source, Size image, Rectangle destination)
    {
        if (image.Width <= 0 || image.Height <= 0 || source.Width <= 0 || source.Height <= 0
            || destination.Width <= 0 || destination.Height <= 0)
        {
            return RectangleF.Empty;
        }

        // A 200-pixel image drawn 100 wide gives a scale of 0.5, so a box at x = 40 maps to
        // destination.X + 20.
        float scaleX = destination.Width / (float)image.Width;
        float scaleY = destination.Height / (float)image.Height;
        return new RectangleF(
            destination.X + (source.X * scaleX),
            destination.Y + (source.Y * scaleY),
            source.Width * scaleX,
            source.Height * scaleY);
    }

    private static Layers SeparateCore(Bitmap source)
    {
        // Works on a 32bpp ARGB copy so every later byte offset can assume four bytes per pixel in
        // B, G, R, A order, whatever format the source had. The copy becomes the plate, so the
        // caller's bitmap is never written.
        Bitmap work = source.Clone(new Rectangle(0, 0, source.Width, source.Height), PixelFormat.Format32bppArgb);
        bool ownershipTransferred = false;
        Bitmap? hands = null;
        Bitmap? glow = null;
        try
        {
        int width = work.Width;
        int height = work.Height;

        BitmapData data = work.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        try
        {
            int stride = data.Stride;
            if (stride <= 0)
            {
                return Layers.Empty();
            }

            // Stride is bytes per row including padding, so this array mirrors the locked memory
            // one to one.
            byte[] pixels = new byte[stride * height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);

            var ink = new bool[width * height];
            var hadInk = new bool[width];
            ReadInk(pixels, stride, width, height, ink, hadInk);

            int gap = FindWordGap(hadInk);
            if (gap < 0)
            {
                return Layers.Empty();
            }

            var labels = new int[width * height];
            var blobs = Label(ink, width, height, labels);
            if (!TryChoose(
                blobs, gap, out int crossId, out Rectangle cross, out Rectangle handsBounds, out bool[] isHand))
            {
                return Layers.Empty();
            }

            // Premultiplied format, so DrawPremultiplied can fade the hands into transparency.
            hands = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
            CopyHands(pixels, stride, width, height, labels, isHand, hands);

            // The hand pixels were just painted white in the managed copy; writing it back is what
            // removes the hands from the plate. CopyHands must run before this line.
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);

            glow = BuildGlow(labels, width, height, crossId, cross, out Rectangle glowBounds);
            if (glow is null)
            {
                return Layers.Empty();
            }

            ownershipTransferred = true;
            return new Layers(true, work, hands, glow, cross, handsBounds, glowBounds);
        }
        finally
        {
            work.UnlockBits(data);
        }
        }
        finally
        {
            // Until the Layers object takes the three bitmaps, this method owns them; every early
            // return and every exception disposes them here.
            if (!ownershipTransferred)
            {
                work.Dispose();
                hands?.Dispose();
                glow?.Dispose();
            }
        }
    }

    private static void ReadInk(byte[] pixels, int stride, int width, int height, bool[] ink, bool[] column)
    {
        for (int y = 0; y < height; y++)
        {
            int rowOffset = y * stride;
            int inkRow = y * width;
            for (int x = 0; x < width; x++)
            {
                int offset = rowOffset + (x * 4);
                // Bytes are read as B, G, R; alpha is ignored, so a pixel counts as ink when any
                // colour channel is 249 or below, even if it is transparent.
                if (pixels[offset] <= InkCeiling || pixels[offset + 1] <= InkCeiling || pixels[offset + 2] <= InkCeiling)
                {
                    ink[inkRow + x] = true;
                    column[x] = true;
                }
            }
        }
    }

    /// <summary>
    /// The start of the widest run of empty columns with ink on both sides, or -1 when no such
    /// run is at least <see cref="MinimumWordGap"/> wide.
    /// </summary>
    private static int FindWordGap(bool[] column)
    {
        int bestStart = -1;
        int bestLength = 0;
        int x = 0;
        int count = column.Length;
        while (x < count)
        {
            if (column[x])
            {
                x++;
                continue;
            }

            int start = x;
            while (x < count && !column[x])
            {
                x++;
            }

            int length = x - start;
            // A run that touches the left or right edge is margin, not a gap, so it needs ink on
            // both sides. A later run replaces the best one only when strictly longer, so the
            // leftmost run wins a tie.
            if (start > 0 && x < count && length > bestLength)
            {
                bestStart = start;
                bestLength = length;
            }
        }

        // The gap is the first empty column, so any blob with MaxX at or past it lies in or right
        // of the gap.
        return bestLength < MinimumWordGap ? -1 : bestStart;
    }

    private static List<Blob> Label(bool[] ink, int width, int height, int[] labels)
    {
        var blobs = new List<Blob>();
        var queue = new Queue<int>();
        int id = 0;

        void Visit(int next)
        {
            if (!ink[next] || labels[next] != 0)
            {
                return;
            }

            // Labelling at enqueue time rather than dequeue time keeps a pixel from entering the
            // queue twice.
            labels[next] = id;
            queue.Enqueue(next);
        }

        for (int seed = 0; seed < width * height; seed++)
        {
            if (!ink[seed] || labels[seed] != 0)
            {
                continue;
            }

            // Labels start at 1 so that 0 can mean "no ink". Blob i in the list has label i + 1,
            // which TryChoose and CopyHands rely on.
            id = blobs.Count + 1;
            labels[seed] = id;
            queue.Enqueue(seed);

            // Pixel indices are y * width + x, so a 100-wide image gives index 250 at x = 50, y =
            // 2.
            int minX = width, minY = height, maxX = 0, maxY = 0, area = 0;
            while (queue.Count > 0)
            {
                int current = queue.Dequeue();
                area++;
                int x = current % width;
                int y = current / width;
                if (x < minX) minX = x;
                if (y < minY) minY = y;
                if (x > maxX) maxX = x;
                if (y > maxY) maxY = y;

                // Four-connectivity: diagonal neighbours do not join a blob.
                if (x > 0) Visit(current - 1);
                if (x + 1 < width) Visit(current + 1);
                if (y > 0) Visit(current - width);
                if (y + 1 < height) Visit(current + width);
            }

            blobs.Add(new Blob { Area = area, MinX = minX, MinY = minY, MaxX = maxX, MaxY = maxY });
        }

        return blobs;
    }

    /// <summary>
    /// Picks the cross as the uppermost blob left of the gap that is at least
    /// <see cref="MinimumCrossArea"/> large, preferring the larger one on a tie, and marks the hands.
    /// </summary>
    private static bool TryChoose(
        List<Blob> blobs, int gap, out int crossId, out Rectangle cross, out Rectangle handsBounds,
        out bool[] isHand)
    {
        crossId = -1;
        cross = Rectangle.Empty;
        handsBounds = Rectangle.Empty;
        isHand = new bool[blobs.Count + 1];

        int topMost = int.MaxValue;
        int topMostArea = 0;
        for (int i = 0; i < blobs.Count; i++)
        {
            Blob blob = blobs[i];
            if (blob.MaxX >= gap || blob.Area < MinimumCrossArea)
            {
                continue;
            }

            // A smaller MinY means higher on the image. When two blobs share a top row, the larger
            // area wins.
            if (blob.MinY < topMost || (blob.MinY == topMost && blob.Area > topMostArea))
            {
                topMost = blob.MinY;
                topMostArea = blob.Area;
                crossId = i + 1;
                cross = Rectangle.FromLTRB(blob.MinX, blob.MinY, blob.MaxX + 1, blob.MaxY + 1);
            }
        }

        if (crossId < 0)
        {
            return false;
        }

        // Every other blob left of the gap whose vertical centre lies below the cross's middle
        // belongs to the hands.
        int crossMidY = cross.Top + (cross.Height / 2);
        int left = int.MaxValue;
        int top = int.MaxValue;
        int right = -1;
        int bottom = -1;
        for (int i = 0; i < blobs.Count; i++)
        {
            Blob blob = blobs[i];
            int id = i + 1;
            // Blobs under MinimumHandArea are specks. They stay on the plate and do not widen the
            // hands box.
            if (id == crossId || blob.MaxX >= gap || blob.Area < MinimumHandArea)
            {
                continue;
            }

            int centre = (blob.MinY + blob.MaxY) / 2;
            if (centre <= crossMidY)
            {
                continue;
            }

            isHand[id] = true;
            if (blob.MinX < left) left = blob.MinX;
            if (blob.MinY < top) top = blob.MinY;
            if (blob.MaxX > right) right = blob.MaxX;
            if (blob.MaxY > bottom) bottom = blob.MaxY;
        }

        // With no hand blob, right stays -1 and there is nothing to animate, so the whole split is
        // abandoned.
        if (right < 0)
        {
            return false;
        }

        handsBounds = Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        return true;
    }

    /// <summary>
    /// Copies every pixel of a hand blob onto <paramref name="hands"/> as opaque and paints it
    /// white in the source pixels.
    /// </summary>
    private static void CopyHands(
        byte[] pixels, int stride, int width, int height, int[] labels, bool[] isHand, Bitmap hands)
    {
        BitmapData data = hands.LockBits(
            new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
        try
        {
            int handStride = data.Stride;
            if (handStride <= 0)
            {
                return;
            }

            // The hands bitmap is laid out with its own stride, which can differ from the source
            // stride. Unset pixels stay zero, fully transparent in premultiplied ARGB.
            byte[] plate = new byte[handStride * height];
            for (int y = 0; y < height; y++)
            {
                int rowOffset = y * stride;
                int handRow = y * handStride;
                int inkRow = y * width;
                for (int x = 0; x < width; x++)
                {
                    int label = labels[inkRow + x];
                    if (label == 0 || !isHand[label])
                    {
                        continue;
                    }

                    int from = rowOffset + (x * 4);
                    int to = handRow + (x * 4);
                    plate[to] = pixels[from];
                    plate[to + 1] = pixels[from + 1];
                    plate[to + 2] = pixels[from + 2];
                    // Copying the colour unchanged with alpha 255 is a valid premultiplied pixel,
                    // because at full opacity premultiplied and straight values are equal.
                    plate[to + 3] = 255;

                    pixels[from] = 255;
                    pixels[from + 1] = 255;
                    pixels[from + 2] = 255;
                    pixels[from + 3] = 255;
                }
            }

            Marshal.Copy(plate, 0, data.Scan0, plate.Length);
        }
        finally
        {
            hands.UnlockBits(data);
        }
    }

    private static Bitmap? BuildGlow(
        int[] labels, int width, int height, int crossId, Rectangle cross, out Rectangle glowBounds)
    {
        glowBounds = Rectangle.Empty;

        // The glow box is the cross box grown by GlowPad on each side and clipped to the image. A
        // cross at x = 20 starts the box at 0, not at -16.
        int left = Math.Max(0, cross.Left - GlowPad);
        int top = Math.Max(0, cross.Top - GlowPad);
        int right = Math.Min(width, cross.Right + GlowPad);
        int bottom = Math.Min(height, cross.Bottom + GlowPad);
        int gw = right - left;
        int gh = bottom - top;
        if (gw <= 0 || gh <= 0)
        {
            return null;
        }

        var alpha = new byte[gw * gh];
        for (int y = top; y < bottom; y++)
        {
            int src = y * width;
            int dst = (y - top) * gw;
            for (int x = left; x < right; x++)
            {
                // Only pixels of the cross seed the mask at 255; the blur then spreads them into
                // the halo.
                if (labels[src + x] == crossId)
                {
                    alpha[dst + (x - left)] = 255;
                }
            }
        }

        Blur(alpha, gw, gh);

        Bitmap? bitmap = new Bitmap(gw, gh, PixelFormat.Format32bppPArgb);
        try
        {
            byte blue = RockTheme.Primary.B;
            byte green = RockTheme.Primary.G;
            byte red = RockTheme.Primary.R;

            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, gw, gh), ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
            try
            {
                int stride = data.Stride;
                if (stride <= 0)
                {
                    return null;
                }

                var pixels = new byte[stride * gh];
                for (int y = 0; y < gh; y++)
                {
                    int row = y * stride;
                    // Rows of the label array are width long, so a glow pixel (x, y) is found at
                    // (top + y) * width + left + x.
                    int cornerRow = (top + y) * width;
                    int maskRow = y * gw;
                    for (int x = 0; x < gw; x++)
                    {
                        byte blurred = alpha[maskRow + x];
                        if (blurred == 0)
                        {
                            continue;
                        }

                        bool isCore = labels[cornerRow + left + x] == crossId;
                        int scale = isCore ? CrossGlowAlpha : HaloAlpha;
                        // Over the cross itself the glow is weaker than the halo, so the cross
                        // stays legible. Fully blurred coverage inside the cross is 255 * 90 / 255
                        // = 90; the same in the halo gives 210.
                        int coverage = blurred * scale / 255;
                        if (coverage <= 0)
                        {
                            continue;
                        }

                        int offset = row + (x * 4);
                        // The colour is premultiplied by coverage, so the bitmap matches its
                        // Format32bppPArgb layout. Blue 200 at coverage 105 is stored as 82.
                        pixels[offset] = (byte)(blue * coverage / 255);
                        pixels[offset + 1] = (byte)(green * coverage / 255);
                        pixels[offset + 2] = (byte)(red * coverage / 255);
                        pixels[offset + 3] = (byte)coverage;
                    }
                }

                Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }

            glowBounds = new Rectangle(left, top, gw, gh);
            Bitmap ready = bitmap;
            // Clearing the local before returning keeps the finally block from disposing the
            // bitmap handed to the caller.
            bitmap = null;
            return ready;
        }
        finally
        {
            bitmap?.Dispose();
        }
    }

    /// <summary>A box blur repeated <see cref="GlowBlurPasses"/> times, which approaches a Gaussian.</summary>
    private static void Blur(byte[] alpha, int width, int height)
    {
        var scratch = new byte[alpha.Length];
        for (int pass = 0; pass < GlowBlurPasses; pass++)
        {
            // Each pass blurs rows from alpha into scratch, then columns from scratch back into
            // alpha, so the result always ends in alpha.
            BlurHorizontal(alpha, scratch, width, height, GlowBlurRadius);
            BlurVertical(scratch, alpha, width, height, GlowBlurRadius);
        }
    }

    private static void BlurHorizontal(byte[] src, byte[] dst, int width, int height, int radius)
    {
        // With radius 12 the window is 25 pixels, so a lone 255 pixel becomes 10 after one
        // horizontal pass.
        int span = (radius * 2) + 1;
        for (int y = 0; y < height; y++)
        {
            int row = y * width;
            int sum = 0;
            for (int i = -radius; i <= radius; i++)
            {
                // The window is primed with pixels -radius to radius; positions outside the edge
                // repeat the edge pixel through Clamp.
                sum += src[row + Clamp(i, width)];
            }

            for (int x = 0; x < width; x++)
            {
                dst[row + x] = (byte)(sum / span);
                // The sliding sum drops the leftmost pixel and adds the next one on the right, so
                // each pixel costs two operations whatever the radius.
                sum -= src[row + Clamp(x - radius, width)];
                sum += src[row + Clamp(x + radius + 1, width)];
            }
        }
    }

    private static void BlurVertical(byte[] src, byte[] dst, int width, int height, int radius)
    {
        int span = (radius * 2) + 1;
        for (int x = 0; x < width; x++)
        {
            int sum = 0;
            for (int i = -radius; i <= radius; i++)
            {
                sum += src[(Clamp(i, height) * width) + x];
            }

            for (int y = 0; y < height; y++)
            {
                dst[(y * width) + x] = (byte)(sum / span);
                sum -= src[(Clamp(y - radius, height) * width) + x];
                sum += src[(Clamp(y + radius + 1, height) * width) + x];
            }
        }
    }

    private static int Clamp(int value, int length)
    {
        if (value < 0)
        {
            return 0;
        }

        return value >= length ? length - 1 : value;
    }

    /// <summary>
    /// A plain bitmap, faded only by color matrix. The reduced-motion and fallback frames are
    /// exactly this, which is what keeps them identical to the original logo paint.
    /// </summary>
    private static void DrawStraight(Graphics graphics, Image image, Rectangle destination, float alpha)
    {
        if (alpha <= 0.001f || destination.Width <= 0 || destination.Height <= 0)
        {
            return;
        }

        if (alpha >= 0.999f)
        {
            graphics.DrawImage(image, destination);
            return;
        }

        using var attributes = new ImageAttributes();
        // Only the alpha row is scaled. A straight-alpha bitmap keeps its colours and just becomes
        // more transparent.
        var matrix = new ColorMatrix { Matrix33 = alpha };
        attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        // This source-rectangle overload is needed because only it accepts ImageAttributes.
        graphics.DrawImage(
            image, destination, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
    }

    /// <summary>
    /// Premultiplied in and out, so an edge fades INTO the transparency rather than toward the
    /// white of a straight-alpha bitmap. The scale matrix is its own RGB premultiplier, which is
    /// what makes this exact.
    /// </summary>
    private static void DrawPremultiplied(Graphics graphics, Image image, RectangleF destination, float alpha)
    {
        if (alpha <= 0.001f || destination.Width <= 0 || destination.Height <= 0
            || image.Width <= 0 || image.Height <= 0)
        {
            return;
        }

        // Above this threshold the image is drawn without a matrix; below 0.001 nothing is drawn.
        if (alpha >= 0.999f)
        {
            graphics.DrawImage(image, destination);
            return;
        }

        using var attributes = new ImageAttributes();
        var matrix = new ColorMatrix
        {
            Matrix00 = alpha,
            Matrix11 = alpha,
            Matrix22 = alpha,
            Matrix33 = alpha
        };
        attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

        // The three points are the upper-left, upper-right and lower-left corners. This overload
        // takes a float destination plus ImageAttributes, which Map's fractional boxes need.
        var corners = new[]
        {
            new PointF(destination.Left, destination.Top),
            new PointF(destination.Right, destination.Top),
            new PointF(destination.Left, destination.Bottom)
        };
        graphics.DrawImage(
            image, corners,
            new RectangleF(0, 0, image.Width, image.Height), GraphicsUnit.Pixel, attributes);
    }

    /// <summary>An estimated box for the cross within the destination, used when the logo was not separated.</summary>
    private static Rectangle FallbackCross(Rectangle destination)
    {
        // These fractions are fixed proportions of the destination: a 500 by 200 box gives a 100
        // by 150 ellipse at offset (41, 20).
        int width = Math.Max(1, destination.Width / 5);
        int height = Math.Max(1, (destination.Height * 3) / 4);
        return new Rectangle(
            destination.X + (destination.Width / 12), destination.Y + (destination.Height / 10), width, height);
    }

    private static void PaintFallbackGlow(Graphics graphics, Rectangle box, float glow)
    {
        if (glow <= 0.01f || box.Width <= 0 || box.Height <= 0)
        {
            return;
        }

        SmoothingMode previous = graphics.SmoothingMode;
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        try
        {
            // A glow of 1 gives halo alpha 88 and core alpha 44. The clamp keeps out-of-range glow
            // values inside 0 to 88.
            int haloAlpha = (int)Math.Clamp(glow * 88f, 0f, 88f);
            using (var halo = new SolidBrush(Color.FromArgb(haloAlpha, RockTheme.Primary)))
            {
                graphics.FillEllipse(halo, box);
            }

            int coreAlpha = haloAlpha / 2;
            if (coreAlpha > 0)
            {
                var core = new Rectangle(
                    box.X + (box.Width / 6), box.Y + (box.Height / 8),
                    Math.Max(1, (box.Width * 2) / 3), Math.Max(1, (box.Height * 3) / 4));
                using var spark = new SolidBrush(Color.FromArgb(coreAlpha, RockTheme.LightPill));
                graphics.FillEllipse(spark, core);
            }
        }
        finally
        {
            graphics.SmoothingMode = previous;
        }
    }


    /// <summary>Owns the three extracted images.</summary>
    public sealed class Layers : IDisposable
    {
        private bool _disposed;

        internal Layers(bool split, Bitmap? plate, Bitmap? hands, Bitmap? glow, Rectangle cross, Rectangle handsBounds, Rectangle glowBounds)
        {
            Split = split;
            Plate = plate;
            Hands = hands;
            Glow = glow;
            Cross = cross;
            HandsBounds = handsBounds;
            GlowBounds = glowBounds;
        }

        /// <summary>True only when the logo could actually be separated; false means paint it as a plain bitmap.</summary>
        public bool Split { get; }

        /// <summary>The full logo with the hands painted out in white.</summary>
        public Bitmap? Plate { get; }

        /// <summary>The hands alone on a transparent bitmap the size of the logo.</summary>
        public Bitmap? Hands { get; }

        /// <summary>The blurred glow around the cross, tinted with the theme's primary color.</summary>
        public Bitmap? Glow { get; }

        /// <summary>The cross inside <see cref="Plate"/>, in that plate's own pixels.</summary>
        public Rectangle Cross { get; }

        /// <summary>The hands inside <see cref="Hands"/>, in that bitmap's own pixels.</summary>
        public Rectangle HandsBounds { get; }

        /// <summary>Glow's box in the plate's own pixels. The glow bitmap is <c>GlowBounds.(Width,Height)</c>.</summary>
        public Rectangle GlowBounds { get; }

        /// <summary>
        /// An unsplit result holds no bitmaps; Dispose on it does nothing.
        /// </summary>
        internal static Layers Empty()
        {
            return new Layers(false, null, null, null, Rectangle.Empty, Rectangle.Empty, Rectangle.Empty);
        }

        public void Dispose()
        {
            // Dispose may be called more than once; only the first call releases the bitmaps.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            Plate?.Dispose();
            Hands?.Dispose();
            Glow?.Dispose();
        }
    }

    private struct Blob
    {
        public int Area;
        public int MinX, MinY, MaxX, MaxY;
    }
}
