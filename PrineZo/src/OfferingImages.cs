/*
 * Prepares offering scans in two ways: for storage, and for an on-screen preview. TryNormalize
 * decodes any image GDI+ reads and scales its longest edge down to 3300 px. It then tries
 * OfferingCheckDeskew leveling, rescales if leveling grew the image past that edge, and encodes
 * the result as a JPEG at quality 80 that must fit within 12 MB. CopyContentForPreview redraws a
 * scan as 32-bit ARGB and crops it to ContentBounds. That box comes from dark-pixel counts per row
 * and column against a median-based luminance limit, trimmed by TrimSparseTail and padded by 20
 * px. Failures are logged and fall back to the uncropped or unleveled image instead of throwing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PrineZo;

/// <summary>
/// Prepares hand-entry images before they are stored with an offering. Large photos are resized
/// and the JPEG is kept under a size limit.
/// </summary>
public static class OfferingImages
{
    /// <summary>Longest edge kept for a check or envelope.</summary>
    private const int MaxEdge = 3300;

    /// <summary>Largest JPEG stored with an offering (12 MB).</summary>
    public const int MaxStoredBytes = 12 * 1024 * 1024;

    /// <summary>
    /// Validates <paramref name="imageBytes"/> as any image WinForms can decode, scales it if needed,
    /// straightens it when possible, and encodes JPEG for storage.
    /// </summary>
    public static bool TryNormalize(byte[]? imageBytes, out byte[]? jpegBytes, out string error)
    {
        // Both outputs are reset first, so every false return leaves jpegBytes null.
        jpegBytes = null;
        error = string.Empty;
        if (imageBytes is null || imageBytes.Length == 0)
        {
            error = "That image is empty.";
            return false;
        }

        // Any decode or GDI+ failure below falls into the outer catch, which reports the file as
        // unreadable.
        try
        {
            using MemoryStream sourceStream = new MemoryStream(imageBytes);
            using Image source = Image.FromStream(sourceStream);

            int width = source.Width;
            int height = source.Height;
            if (width <= 0 || height <= 0)
            {
                error = "That image could not be read.";
                return false;
            }

            double scale = 1.0;
            int longest = Math.Max(width, height);
            // Only oversized images are scaled. For example, 4400×3000 gives a scale of 0.75 and a
            // 3300×2250 output.
            if (longest > MaxEdge)
            {
                scale = (double)MaxEdge / longest;
            }

            // Max(1) keeps a very thin side from rounding to zero. For example, 10000×1 scales to
            // 3300×0.33, which rounds to 0 and is raised to 1.
            int outWidth = Math.Max(1, (int)Math.Round(width * scale));
            int outHeight = Math.Max(1, (int)Math.Round(height * scale));

            using Bitmap contentBitmap = new Bitmap(outWidth, outHeight, PixelFormat.Format32bppArgb);
            // Drawing into a new 32bpp ARGB bitmap also converts whatever pixel format the source
            // decoded to.
            using (Graphics graphics = Graphics.FromImage(contentBitmap))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.DrawImage(source, 0, 0, outWidth, outHeight);
            }

            // output always points at the bitmap to encode. contentBitmap is released by its
            // using, and the leveled copies are released in the finally below.
            Bitmap output = contentBitmap;
            Bitmap? leveled = null;
            Bitmap? levelReduced = null;
            try
            {
                if (OfferingCheckDeskew.TryLevel(contentBitmap, out leveled, out CheckLeveling result) &&
                    leveled is not null)
                {
                    SimpleFileLogger.LogInfo(OfferingCheckDeskew.DescribeCorrection(result));
                    output = leveled;
                    // Leveling can return a larger canvas than its input, so the 3300 px limit is
                    // enforced again on the leveled image.
                    if (Math.Max(leveled.Width, leveled.Height) > MaxEdge)
                    {
                        levelReduced = ScaleLongestEdge(leveled, MaxEdge);
                        output = levelReduced;
                    }
                }
            }
            catch (Exception ex)
            {
                // A leveling failure is not fatal; the scaled but unleveled image is stored
                // instead.
                SimpleFileLogger.LogError("Offering scan could not be straightened", ex);
                output = contentBitmap;
            }

            // The intermediate bitmaps are disposed only after encoding, because output may be one
            // of them.
            try
            {
                jpegBytes = EncodeJpeg(output);
            }
            finally
            {
                levelReduced?.Dispose();
                leveled?.Dispose();
            }

            // The size limit applies to the encoded JPEG, not to the input bytes.
            if (jpegBytes.Length == 0 || jpegBytes.Length > MaxStoredBytes)
            {
                jpegBytes = null;
                error = "That image is too large to store. Scan again or choose a smaller photo.";
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Offering image could not be prepared", ex);
            jpegBytes = null;
            error = "That file is not an envelope photo LorleVel™ can open.";
            return false;
        }
    }

    /// <summary>
    /// ADF preview: crops the scan to its inked region so the plain scanner backing is trimmed away.
    /// </summary>
    public static Bitmap CopyContentForPreview(Bitmap source)
    {
        // A null or sub-2-pixel source yields a blank bitmap of at least 1×1, which the caller
        // owns.
        if (source is null || source.Width < 2 || source.Height < 2)
        {
            return new Bitmap(Math.Max(1, source?.Width ?? 1), Math.Max(1, source?.Height ?? 1));
        }

        try
        {
            using Bitmap argb = DrawArgb(source);
            Rectangle bounds = ContentBounds(argb);
            // A box narrower or shorter than 40 px is treated as a failed detection, and the whole
            // scan is kept.
            if (bounds.Width < 40 || bounds.Height < 40)
            {
                bounds = new Rectangle(0, 0, argb.Width, argb.Height);
            }

            // The crop is returned as 24-bit RGB and is owned by the caller.
            return argb.Clone(bounds, PixelFormat.Format24bppRgb);
        }
        catch (Exception ex)
        {
            // A broken crop should never block an offering save.
            SimpleFileLogger.LogError("Offering preview crop failed", ex);
            return new Bitmap(source);
        }
    }

    /// <summary>
    /// Bounding box of dark ink plus a small margin. Uses a luminance limit derived from the median
    /// brightness so white paper outside the slip is cropped away.
    /// </summary>
    public static Rectangle ContentBounds(Bitmap source)
    {
        if (source is null || source.Width < 2 || source.Height < 2)
        {
            return new Rectangle(0, 0, Math.Max(1, source?.Width ?? 1), Math.Max(1, source?.Height ?? 1));
        }

        Rectangle full = new Rectangle(0, 0, source.Width, source.Height);
        // The pixel reads assume 4 bytes per pixel in B, G, R, A order, so any other format skips
        // cropping.
        if (source.PixelFormat != PixelFormat.Format32bppPArgb &&
            source.PixelFormat != PixelFormat.Format32bppArgb)
        {
            return full;
        }

        BitmapData data = source.LockBits(full, ImageLockMode.ReadOnly, source.PixelFormat);
        try
        {
            // A non-positive stride, meaning bottom-up rows, would break the offset math, so the
            // full frame is returned.
            if (data.Stride <= 0)
            {
                return full;
            }

            int width = source.Width;
            int height = source.Height;
            int stride = data.Stride;
            int byteCount = stride * height;
            byte[] buffer = new byte[byteCount];
            Marshal.Copy(data.Scan0, buffer, 0, byteCount);

            int inkLimit = InkLuminanceLimit(buffer, stride, width, height);
            int[] rowInk = new int[height];
            int[] colInk = new int[width];

            // Only every second row and column is sampled, so odd indexes of rowInk and colInk
            // stay zero. The counts and thresholds below apply to these half-density samples.
            for (int y = 0; y < height; y += 2)
            {
                int rowOffset = y * stride;
                for (int x = 0; x < width; x += 2)
                {
                    int i = rowOffset + x * 4;
                    if (i + 2 >= buffer.Length)
                    {
                        break;
                    }

                    byte b = buffer[i + 0];
                    byte g = buffer[i + 1];
                    byte r = buffer[i + 2];
                    // Integer luminance uses 0.299, 0.587 and 0.114 weights; a pixel is ink when
                    // it falls below the median-based limit.
                    int lum = (r * 299 + g * 587 + b * 114) / 1000;
                    if (lum >= inkLimit)
                    {
                        continue;
                    }

                    rowInk[y]++;
                    colInk[x]++;
                }
            }

            // A row needs at least 6 ink samples, or width/440 on wide scans. For example, a width
            // of 3300 needs 7, which ignores specks and scanner noise.
            int minRowInk = Math.Max(6, width / 440);
            int minColInk = Math.Max(6, height / 440);

            int left = width;
            int top = height;
            int right = -1;
            int bottom = -1;

            for (int y = 0; y < height; y++)
            {
                if (rowInk[y] < minRowInk)
                {
                    continue;
                }

                if (y < top)
                {
                    top = y;
                }
                if (y > bottom)
                {
                    bottom = y;
                }
            }

            for (int x = 0; x < width; x++)
            {
                if (colInk[x] < minColInk)
                {
                    continue;
                }

                if (x < left)
                {
                    left = x;
                }
                if (x > right)
                {
                    right = x;
                }
            }

            // No row or column reached its minimum, so nothing was detected and the full frame is
            // kept.
            if (right < left || bottom < top)
            {
                return full;
            }

            // When the inked area is taller than it is wide, trim a sparse tail at the bottom.
            int contentHeight = bottom - top + 1;
            // Only content taller than it is wide is checked for a sparse bottom tail.
            if (contentHeight > (right - left + 1))
            {
                bottom = TrimSparseTail(rowInk, minRowInk, top, bottom);
            }

            // A 20 px margin is added on each side, clamped to the image edges.
            left = Math.Max(0, left - 20);
            top = Math.Max(0, top - 20);
            right = Math.Min(width - 1, right + 20);
            bottom = Math.Min(height - 1, bottom + 20);

            int outWidth = right - left + 1;
            int outHeight = bottom - top + 1;
            if (outWidth < 40 || outHeight < 40)
            {
                return full;
            }

            // A crop that keeps at least 90% of both sides is not worth making. For example, in a
            // 1000×800 scan a 950×760 box gives 9500 ≥ 9000 and 7600 ≥ 7200, so the full frame is
            // returned.
            if (outWidth * 10 >= width * 9 && outHeight * 10 >= height * 9)
            {
                return full;
            }

            return new Rectangle(left, top, outWidth, outHeight);
        }
        finally
        {
            source.UnlockBits(data);
        }
    }

    /// <summary>Cuts off a long sparse run of rows at the bottom when most ink sits in the upper half.</summary>
    private static int TrimSparseTail(int[] rowInk, int minRowInk, int minY, int maxY)
    {
        // The method returns a new bottom row within minY..maxY; with no span to trim, maxY stays.
        if (rowInk is null || maxY <= minY)
        {
            return maxY;
        }

        int upperInk = 0;
        int lowerInk = 0;
        int half = (minY + maxY) / 2;
        for (int y = minY; y <= maxY && y < rowInk.Length; y++)
        {
            if (y <= half)
            {
                upperInk += rowInk[y];
            }
            else
            {
                lowerInk += rowInk[y];
            }
        }

        // Trimming happens only when the upper half holds more than four times the lower half's
        // ink. For example, upper 500 and lower 100 trims because 500 > 400, while upper 400 and
        // lower 100 does not.
        if (upperInk <= 0 || upperInk <= lowerInk * 4)
        {
            return maxY;
        }

        int lastGood = minY;
        int sparseRun = 0;
        // The gap allowed is the larger of 80 rows and one eighth of the span; a 1200-row span
        // gives 150.
        int sparseLimit = Math.Max(80, (maxY - minY) / 8);
        for (int y = minY; y <= maxY && y < rowInk.Length; y++)
        {
            if (rowInk[y] >= minRowInk)
            {
                lastGood = y;
                sparseRun = 0;
            }
            else
            {
                sparseRun++;
                // Odd rows always count as sparse because they were never sampled, but each inked
                // even row resets the run. Only a long gap after a row below minY stops the scan.
                if (sparseRun > sparseLimit && lastGood > minY)
                {
                    break;
                }
            }
        }

        // The last inked row before that gap becomes the new bottom, or the last inked row overall
        // if no gap was long enough.
        return lastGood;
    }

    private static Bitmap DrawArgb(Bitmap source)
    {
        Bitmap output = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
        using (Graphics graphics = Graphics.FromImage(output))
        {
            graphics.DrawImage(source, 0, 0, source.Width, source.Height);
            return output;
        }
    }

    /// <summary>
    /// Ink limit: the median sampled luminance less 32, kept between 80 and 230.
    /// </summary>
    private static int InkLuminanceLimit(byte[] buffer, int stride, int width, int height)
    {
        // The histogram samples every fourth row and column, a quarter as dense as the ink scan.
        int[] histogram = new int[256];
        int count = 0;
        for (int y = 0; y < height; y += 4)
        {
            int rowOffset = y * stride;
            for (int x = 0; x < width; x += 4)
            {
                int i = rowOffset + x * 4;
                if (i + 2 >= buffer.Length)
                {
                    break;
                }

                byte b = buffer[i + 0];
                byte g = buffer[i + 1];
                byte r = buffer[i + 2];
                int lum = (r * 299 + g * 587 + b * 114) / 1000;
                histogram[lum]++;
                count++;
            }
        }

        // Too few samples for a useful median, so a fixed limit of 180 is used.
        if (count < 20)
        {
            return 180;
        }

        int running = 0;
        int median = 255;
        // The median is the lowest luminance at which the running count reaches half of the
        // samples.
        int half = Math.Max(1, count / 2);
        for (int i = 0; i < histogram.Length; i++)
        {
            running += histogram[i];
            if (running >= half)
            {
                median = i;
                break;
            }
        }

        // Ink must be 32 levels darker than the typical paper brightness. For example, a median of
        // 240 gives 208, and a median of 100 gives 68, which is raised to 80.
        int limit = median - 32;
        if (limit < 80)
        {
            limit = 80;
        }

        if (limit > 230)
        {
            limit = 230;
        }

        return limit;
    }

    private static Bitmap ScaleLongestEdge(Bitmap source, int maxEdge)
    {
        int longest = Math.Max(source.Width, source.Height);
        // Always scales to exactly maxEdge on the longest side. For example, 3500×2000 becomes
        // 3300×1886.
        double scale = maxEdge / (double)Math.Max(1, longest);
        int outWidth = Math.Max(1, (int)Math.Round(source.Width * scale));
        int outHeight = Math.Max(1, (int)Math.Round(source.Height * scale));
        Bitmap output = new Bitmap(outWidth, outHeight, PixelFormat.Format32bppArgb);
        using (Graphics graphics = Graphics.FromImage(output))
        {
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.DrawImage(source, 0, 0, outWidth, outHeight);
            return output;
        }
    }

    private static byte[] EncodeJpeg(Bitmap bitmap)
    {
        using MemoryStream stream = new MemoryStream();
        // When no JPEG codec is registered, the image is saved with default JPEG settings instead
        // of the quality parameter.
        ImageCodecInfo? encoder = ImageCodecInfo.GetImageEncoders()
            .FirstOrDefault(item => item.FormatID == ImageFormat.Jpeg.Guid);
        if (encoder is null)
        {
            bitmap.Save(stream, ImageFormat.Jpeg);
            return stream.ToArray();
        }

        using EncoderParameters parameters = new EncoderParameters(1);
        // Quality 80 is passed as a long value.
        parameters.Param[0] = new EncoderParameter(Encoder.Quality, 80L);
        bitmap.Save(stream, encoder, parameters);
        return stream.ToArray();
    }
}
