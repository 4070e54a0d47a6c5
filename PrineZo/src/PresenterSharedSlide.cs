using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;

namespace PrineZo;

/// <remarks>
/// Everything one presenter face draws — the background, the words, the credit line and
/// the border — as one picture.
/// </remarks>
public sealed class PresenterSharedSlideRequest
{
    /// <summary>The face to show. Null is a solid frame.</summary>
    public PresenterSlideFace? Face { get; init; }

    /// <summary>
    /// Rehearse these instead: the type is sized to the most words any one of them holds.
    /// </summary>
    public IReadOnlyList<PresenterSlideFace>? Faces { get; init; }

    /// <summary>
    /// An already-decoded background, drawn under the face instead of <see cref="Face"/> loading
    /// its own.
    /// </summary>
    public Image? Background { get; init; }
}

/// <summary>
/// Draws a presenter face as one picture of the frame size; the caller owns the returned image.
/// </summary>
public static class PresenterSharedSlide
{
    public static Image Render(PresenterSharedSlideRequest request, Size frame)
    {
        // Frames under 2 pixels either way are raised to 2 so a bitmap can always be made.
        int width = System.Math.Max(2, frame.Width);
        int height = System.Math.Max(2, frame.Height);
        PresenterSlideFace? face = request?.Face;
        if (face is null)
        {
            return Solid(width, height);
        }

        // Fade faces are a plain colour swatch; slides, pdf and picture faces come from their own
        // thumbnails.
        if (System.StringComparer.Ordinal.Equals(face.Mode, "fade"))
        {
            return WorshipFadeItem.Swatch(WorshipFadeItem.PaintColor(face.Body), width, height);
        }

        if (face.Mode == "slides" || face.Mode == "pdf" || face.Mode == "picture")
        {
            return PresenterSlideThumbs.Render(face, width, height);
        }

        // A background is loaded here only when the caller passed none; only that one is disposed,
        // the caller's stays theirs.
        Image? ownBackground = request?.Background is null ? LoadBackground(face, new Size(width, height)) : null;
        Image? source = request?.Background ?? ownBackground;
        try
        {
            return Paint(face, request?.Faces, source, width, height);
        }
        finally
        {
            ownBackground?.Dispose();
        }
    }

    /// <summary>
    /// The local background file a face plays or shows under its words, or empty when it has none.
    /// </summary>
    public static string BackgroundPath(PresenterSlideFace? face)
    {
        if (face is null)
        {
            return string.Empty;
        }

        // A video face's own file wins over a background named in its look; each candidate must
        // exist locally.
        if (System.StringComparer.OrdinalIgnoreCase.Equals(face.Mode, "video"))
        {
            string chosen = OnlineBackgroundFiles.PreferLocal(face.Path, null);
            if (chosen.Length > 0 && File.Exists(chosen))
            {
                return chosen;
            }
        }

        if (WorshipSlideBackground.IsVideo(face.Look, out string video))
        {
            string local = OnlineBackgroundFiles.PreferLocal(video, null);
            if (local.Length > 0 && File.Exists(local))
            {
                return local;
            }
        }

        // A still picture, resolved to its local copy where one is kept.
        if (WorshipSlideBackground.IsPicture(face.Look, out string picture))
        {
            string local = OnlineBackgroundFiles.PreferLocal(picture, null);
            if (local.Length > 0 && File.Exists(local))
            {
                return local;
            }
        }

        return string.Empty;
    }

    /// <summary>Decodes the face's background still, the form a caller passes back as
    /// <see cref="PresenterSharedSlideRequest.Background"/> so both the preview and the photograph
    /// share one read and one decode instead of each taking their own.</summary>
    public static Image? ReadBackground(PresenterSlideFace? face, Size frame)
    {
        return face is null ? null : LoadBackground(face, frame);
    }

    private static Image? LoadBackground(PresenterSlideFace face, Size frame)
    {
        string path = BackgroundPath(face);
        if (path.Length == 0 || !File.Exists(path))
        {
            return null;
        }

        // Video backgrounds give a single frame as the still.
        if (WorshipVideoRules.IsVideoFile(path))
        {
            return FirstFrame(path, frame);
        }

        try
        {
            using Image file = Image.FromFile(path);
            // Copied into a new Bitmap so the file handle closes on leaving the using block.
            return new Bitmap(file);
        }
        catch (System.Exception error) when (
            error is IOException || error is System.ArgumentException || error is System.OutOfMemoryException)
        {
            SimpleFileLogger.LogWarning("A shared slide background could not be opened. " + error.Message, null);
            return null;
        }
    }

    /// <summary>
    /// A frame of the background video, or null when it cannot be read in time.
    /// </summary>
    private static Image? FirstFrame(string path, Size frame)
    {
        try
        {
            int pixel = System.Math.Max(frame.Width, frame.Height);
            Task<Image?> frameTask = WorshipVideoFrame.TryGrabVisibleAsync(path, pixel);
            // Waiting is capped by VisibleGrabLimit; a late grab is abandoned and the face draws
            // with no background.
            if (!frameTask.Wait(WorshipVideoFrame.VisibleGrabLimit))
            {
                WorshipVideoFrame.Abandon(frameTask);
                WorshipVideoFrame.NoteSlowRead("A shared slide video frame took too long to read.");
                return null;
            }

            return frameTask.Result;
        }
        catch (System.Exception error)
        {
            SimpleFileLogger.LogWarning("A shared slide video frame could not be read. " + error.GetBaseException().Message, null);
            return null;
        }
    }

    private static Image Paint(PresenterSlideFace face, IReadOnlyList<PresenterSlideFace>? faces, Image? background, int width, int height)
    {
        List<string> words = new List<string>();
        string measure = string.Empty;
        // Type size is shared across all rehearsed faces, so switching faces never changes the
        // lettering size.
        IReadOnlyList<PresenterSlideFace> reference = faces ?? new[] { face };
        foreach (PresenterSlideFace candidate in reference)
        {
            if (!string.IsNullOrEmpty(candidate.Body))
            {
                words.Add(candidate.Body);
            }

            string full = candidate.Credit ?? string.Empty;
            string slot = candidate.CreditSlot ?? string.Empty;
            // Credit or its slot, whichever is longer, so the measured width fits whatever the
            // credit can become.
            if (slot.Length > full.Length)
            {
                full = slot;
            }

            // The widest thing the credit can stand for decides its width.
            if (full.Length > measure.Length)
            {
                measure = full;
            }
        }

        // Faces with no words fall back to this face's own body when it has any.
        if (words.Count == 0 && face.Body.Length > 0)
        {
            words.Add(face.Body);
        }

        // Only lyric faces paint a credit line and credit style.
        bool lyricClaimsImage = System.StringComparer.OrdinalIgnoreCase.Equals(face.Mode, "lyrics");
        SongCreditStyle? credits = lyricClaimsImage ? face.Credits : null;
        string stamp = lyricClaimsImage ? face.Credit ?? string.Empty : string.Empty;

        Bitmap image = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
        using Graphics graphics = Graphics.FromImage(image);
        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        Rectangle frame = new Rectangle(0, 0, width, height);
        float pixels = WorshipSlidePaint.SharedBodyPixels(graphics, frame, words, face.Caption, face.Look, measure, credits);
        WorshipSlideHtml.LogApplied("stage still", face.Look);
        WorshipSlidePaint.Draw(graphics, frame, face.Body, face.Caption, face.Look, background, pixels, stamp, credits);
        return image;
    }

    private static Image Solid(int width, int height)
    {
        Bitmap image = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
        using Graphics graphics = Graphics.FromImage(image);
        // Null face draws this fixed dark colour.
        graphics.Clear(Color.FromArgb(17, 24, 39));
        return image;
    }
}
