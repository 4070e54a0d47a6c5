using System.Globalization;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using PdfiumViewer;

namespace PrineZo;

/// <summary>
/// The presenter's slide thumbnails. Lyrics, scripture and other words paint
/// natively; pictures, pages, and decks are fitted onto a card. Cache keys
/// include dimensions so monitor resizes do not reuse stale images.
/// </summary>
public static class PresenterSlideThumbs
{
    /// <summary>
    /// One logical 1920-by-1080 word surface, on which a group's shared body size is fitted.
    /// </summary>
    public const int OutputWidth = 1920;
    public const int OutputHeight = 1080;

    /// <summary>
    /// One lock guards both the drawn-image cache and the deck PNG lists; callbacks on the
    /// background loop and Forget on the window thread share it.
    /// </summary>
    private static readonly object Gate = new();
    private static readonly Dictionary<string, Image> Cache = new(StringComparer.Ordinal);

    // Exported PNGs of a deck, keyed by deck path and write time.
    private static readonly Dictionary<string, List<string>> DeckPngs = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Drop every drawn and exported face behind these slide paths before a deck reopens.</summary>
    public static void Forget(WorshipPreviewModel model)
    {
        if (model == null) return;

        // Walk the whole cache rather than guessing a key prefix.
        var path = model.Path ?? string.Empty;
        var timing = model.TimingPath ?? string.Empty;
        // The whole purge runs under one lock, so a draw finishing in between cannot re-add a key
        // that the scan already passed.
        lock (Gate)
        {
            var matches = new List<string>();
            foreach (var key in Cache.Keys)
            {
                // An empty path would match every key, so each side only counts when it has text.
                if ((path.Length > 0 && key.Contains(path, StringComparison.OrdinalIgnoreCase)) ||
                    (timing.Length > 0 && key.Contains(timing, StringComparison.OrdinalIgnoreCase)))
                {
                    matches.Add(key);
                }
            }

            foreach (var key in matches)
            {
                // Keys come from the snapshot above, so removal never changes the dictionary while
                // it is being enumerated.
                if (!Cache.TryGetValue(key, out var image)) continue;

                Cache.Remove(key);
                try { image.Dispose(); }
                catch (Exception) { }
            }

            // DropPngs takes the same lock again; Monitor is re-entrant, so nesting here does not
            // deadlock.
            DropPngs(timing);
            DropPngs(path);
        }
    }

    /// <summary>
    /// Convert a logical grid size to drawing pixels at the monitor's dpi.
    /// </summary>
    public static Size GridPixels(int logicalWidth, int logicalHeight, int deviceDpi) => PresenterDesk.GridPixels(logicalWidth, logicalHeight, deviceDpi);

    /// <summary>
    /// The card body size a body of the given size on the 1920-wide output surface
    /// reaches at one card width, scaled by card width.
    /// </summary>
    public static float CardBodyPixels(float outputPixels, int cardWidth)
    {
        // A width below one is treated as one, so the body size never reaches zero or goes
        // negative. For example, a 96 px body at a 320-wide card gives 96 * 320 / 1920 = 16 px.
        var width = cardWidth < 1 ? 1 : cardWidth;
        return outputPixels * width / (float)OutputWidth;
    }

    /// <summary>One body size that fits every word slide of a group, at the card width; null when no slide paints words.</summary>
    public static float? CenterBodyPixels(IReadOnlyList<PresenterSlideFace> faces, int cardWidth)
    {
        // Faces that paint no words add nothing, so a group of only pictures returns null as well.
        if (faces == null || faces.Count == 0) return null;

        // Gather every body, the longest caption and credit, and the first look.
        var body = new List<string>();
        var caption = string.Empty;
        var credit = string.Empty;
        WorshipSlideLook look = null;
        SongCreditStyle credits = null;
        var any = false;
        foreach (var face in faces)
        {
            if (!PaintsWords(face)) continue;

            any = true;
            if (!string.IsNullOrEmpty(face.Body)) body.Add(face.Body);
            // Only the longest caption and credit are measured, since these take the most room
            // away from the body.
            if ((face.Caption ?? string.Empty).Length > caption.Length) caption = face.Caption ?? string.Empty;

            // The longer of the credit and its slot counts.
            var shown = face.Credit ?? string.Empty;
            var slot = face.CreditSlot ?? string.Empty;
            if (slot.Length > shown.Length) shown = slot;
            if (shown.Length > credit.Length)
            {
                credit = shown;
                credits = face.Credits;
            }

            // The first face's look is used for the whole group; later looks are ignored.
            look ??= face.Look;
        }

        if (!any) return null;

        // Fitting happens on the full 1920-by-1080 surface and is then scaled down, so every card
        // in a group gets the same proportion as the output.
        using var bitmap = new Bitmap(OutputWidth, OutputHeight, PixelFormat.Format32bppArgb);
        using var graphics = Graphics.FromImage(bitmap);
        var pixels = WorshipSlidePaint.SharedBodyPixels(graphics, new Rectangle(0, 0, OutputWidth, OutputHeight), body, caption, look, credit, credits);
        return CardBodyPixels(pixels, cardWidth);
    }

    /// <summary>
    /// Ask for each face's thumbnail at a real pixel size and dpi. The callback
    /// carries the slide back so the window can tell which refresh finished, and
    /// runs on the background loop. Its image is owned by this class's cache and
    /// must not be disposed by the callback. The group's one body size is handed
    /// to every card.
    /// </summary>
    public static void Request(int wave, int item, IReadOnlyList<PresenterSlideFace> faces, int pixelWidth, int pixelHeight, int dpi, Action<int, int, int, Image> ready)
    {
        if (ready == null || faces == null || faces.Count == 0) return;

        // Sizes are clamped to at least 2 px and dpi to at least 96 before the work is queued.
        var width = Math.Max(2, pixelWidth);
        var height = Math.Max(2, pixelHeight);
        var dots = dpi < 96 ? 96 : dpi;
        // The faces are copied so that later changes to the caller's list do not affect the queued
        // work.
        var copy = new List<PresenterSlideFace>(faces);
        PresenterBackground.Queue(() =>
        {
            float? body = null;
            // If the shared size cannot be found, each card fits its own body instead of the group
            // failing.
            try { body = CenterBodyPixels(copy, width); }
            catch (Exception ex) { SimpleFileLogger.LogWarning("Center slides could not share one font size. " + ex.Message); }

            foreach (var face in copy)
            {
                try
                {
                    // Each face is wrapped in its own try, so one bad slide does not stop the
                    // cards after it.
                    var image = Picture(face, width, height, dots, body);
                    ready(wave, item, face.Slide, image);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("A presenter slide thumbnail could not be drawn. " + ex.Message);
                }
            }
        });
    }

    /// <summary>
    /// One slide card's picture, cached under its key.
    /// </summary>
    private static Image Picture(PresenterSlideFace face, int width, int height, int dpi, float? bodyPixels)
    {
        var key = Key(face, width, height, dpi, bodyPixels);
        // The lock is released while drawing, so slow PDF or deck work does not block other
        // lookups.
        lock (Gate) if (Cache.TryGetValue(key, out var existing)) return existing;

        var drawn = Draw(face, width, height, dpi, bodyPixels);
        lock (Gate)
        {
            // Another thread may have drawn the same key in the meantime; its image is kept and
            // this one is thrown away, so callers all hold the cached instance.
            if (Cache.TryGetValue(key, out var racedWinner))
            {
                drawn.Dispose();
                return racedWinner;
            }

            Cache[key] = drawn;
            return drawn;
        }
    }

    /// <summary>The cache key: size, dpi, face, file times, look and body size, written culture-free.</summary>
    private static string Key(PresenterSlideFace face, int width, int height, int dpi, float? bodyPixels)
    {
        // The invariant culture keeps the decimal point stable, so keys do not change with the
        // user's locale.
        var body = bodyPixels.HasValue ? bodyPixels.Value.ToString("0.###", CultureInfo.InvariantCulture) : string.Empty;

        return width.ToString(CultureInfo.InvariantCulture) + "x" + height.ToString(CultureInfo.InvariantCulture) + "@" +
               dpi.ToString(CultureInfo.InvariantCulture) + "|" + face.Mode + "|" + face.Slide.ToString(CultureInfo.InvariantCulture) + "|" +
               face.Path + "|" + WriteTicks(face.Path).ToString(CultureInfo.InvariantCulture) + "|" +
               face.DeckPath + "|" + WriteTicks(face.DeckPath).ToString(CultureInfo.InvariantCulture) + "|" +
               face.Body + "|" + face.Caption + "|" + (face.Look?.FontFamily ?? string.Empty) + "|" +
               (face.Look?.FontPoints.ToString(CultureInfo.InvariantCulture) ?? string.Empty) + "|" +
               (face.Look?.FontColor ?? string.Empty) + "|" + (face.Look?.Background ?? string.Empty) + "|" +
               (face.Look?.StyleKey() ?? string.Empty) + "|" + face.Credit + "|" + (face.CreditSlot ?? string.Empty) + "|px" + body;
    }

    /// <summary>
    /// One slide face at the given size, for the background loop.
    /// Words draw natively; fades show their colour; pictures, pages and decks
    /// fit inside a dark card. Callers dispose the result.
    /// </summary>
    public static Image Render(PresenterSlideFace face, int width, int height)
    {
        var w = Math.Max(2, width);
        var h = Math.Max(2, height);
        if (face == null) return SolidCard(w, h);

        // A card of the fade drawn as the colour image it flashes on the output.
        if (string.Equals(face.Mode, "fade", StringComparison.Ordinal))
        {
            return WorshipFadeItem.Swatch(WorshipFadeItem.PaintColor(face.Body), w, h);
        }

        // This test matches PaintsWords, but without the null guard that is done above.
        if (face.Mode != "slides" && face.Mode != "pdf" && (face.Mode == "lyrics" || face.Mode == "scripture" || face.Body.Length > 0))
        {
            var drawing = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            using var graphics = Graphics.FromImage(drawing);
            graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

            // The same surface the output paints, so the stage image wraps like it.
            WorshipSlideHtml.LogApplied("stage thumbnail", face.Look);

            // With a credit slot, the body is fitted around it first.
            float? stageBody = (face.CreditSlot ?? string.Empty).Length > 0
                ? WorshipSlidePaint.SharedBodyPixels(graphics, new Rectangle(0, 0, w, h), [face.Body ?? string.Empty], face.Caption, face.Look, face.CreditSlot, face.Credits)
                : null;
            WorshipSlidePaint.Draw(
                graphics,
                new Rectangle(0, 0, w, h),
                face.Body,
                face.Caption,
                face.Look,
                null,
                stageBody,
                face.Credit,
                face.Credits);
            return drawing;
        }

        var file = LoadStill(face, w, h);
        if (file == null) return SolidCard(w, h);

        var fit = new Bitmap(w, h, PixelFormat.Format32bppArgb);
        using (var graphics = Graphics.FromImage(fit))
        {
            graphics.Clear(Color.FromArgb(17, 24, 39));
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // The smaller ratio keeps the whole still inside the card. For example, a 1000x500
            // still on a 200x200 card scales by 0.2 to 200x100, which leaves 50 px bands above and
            // below.
            var scale = Math.Min(w / (float)file.Width, h / (float)file.Height);
            var drawnWidth = Math.Max(1, (int)(file.Width * scale));
            var drawnHeight = Math.Max(1, (int)(file.Height * scale));
            graphics.DrawImage(file, (w - drawnWidth) / 2, (h - drawnHeight) / 2, drawnWidth, drawnHeight);
        }

        file.Dispose();
        return fit;
    }

    /// <summary>A solid card panel when a face has no pixels to show yet.</summary>
    private static Image SolidCard(int width, int height)
    {
        var panel = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using var graphics = Graphics.FromImage(panel);
        graphics.Clear(Color.FromArgb(17, 24, 39));
        return panel;
    }

    /// <summary>True when the face paints words rather than a picture, page, or deck slide.</summary>
    private static bool PaintsWords(PresenterSlideFace face)
    {
        return face.Mode != "slides" && face.Mode != "pdf" &&
               (face.Mode == "lyrics" || face.Mode == "scripture" || face.Body.Length > 0);
    }

    /// <summary>Words paint at the requested pixel size; stills fit onto it, and a face without a still shows its slide number.</summary>
    private static Image Draw(PresenterSlideFace face, int width, int height, int dpi, float? bodyPixels)
    {
        Image image;
        if (PaintsWords(face))
        {
            image = PaintWords(face, width, height, bodyPixels);
        }
        else
        {
            var still = LoadStill(face, width, height);
            // The slide index is zero-based, so the number card shows Slide + 1.
            image = still == null ? NumberCard(face.Slide + 1, width, height) : Scale(still, width, height);
        }

        // Only the resolution metadata changes; the pixel size stays as requested.
        if (image is Bitmap bitmap) bitmap.SetResolution(dpi, dpi);
        return image;
    }

    /// <summary>A still fit onto a canvas at the caller's exact pixel size; the still is disposed.</summary>
    private static Image Scale(Image file, int width, int height)
    {
        var fit = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using (var graphics = Graphics.FromImage(fit))
        {
            graphics.Clear(Color.FromArgb(17, 24, 39));
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

            // Guarding against zero width or height keeps the scale finite for an image that
            // reports no size.
            var scale = Math.Min(width / (float)Math.Max(1, file.Width), height / (float)Math.Max(1, file.Height));
            var drawnWidth = Math.Max(1, (int)(file.Width * scale));
            var drawnHeight = Math.Max(1, (int)(file.Height * scale));
            graphics.DrawImage(file, (width - drawnWidth) / 2, (height - drawnHeight) / 2, drawnWidth, drawnHeight);
        }

        file.Dispose();
        return fit;
    }

    private static Image PaintWords(PresenterSlideFace face, int width, int height, float? bodyPixels)
    {
        var drawing = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using var graphics = Graphics.FromImage(drawing);
        graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

        // The same surface the output paints.
        WorshipSlideHtml.LogApplied("stage thumbnail", face.Look);
        WorshipSlidePaint.Draw(graphics, new Rectangle(0, 0, width, height), face.Body, face.Caption, face.Look, null, bodyPixels, face.Credit, face.Credits);
        return drawing;
    }

    /// <summary>
    /// The dots per inch PDFium needs for rendering a page of this size at least
    /// as large as the thumbnail in both dimensions, kept between 72 and 300;
    /// 144 when a size is unknown.
    /// </summary>
    public static float RasterDpi(float pageWidthPoints, float pageHeightPoints, int pixelWidth, int pixelHeight)
    {
        // With no usable size there is no ratio to compute, so the fixed fallback is returned.
        if (pageWidthPoints < 1 || pageHeightPoints < 1 || pixelWidth < 2 || pixelHeight < 2) return 144;

        // Must satisfy both dimensions.
        var raised = Math.Max(
            pixelWidth * 72f / pageWidthPoints,
            pixelHeight * 72f / pageHeightPoints);
        if (raised < 72f) raised = 72;
        if (raised > 300f) raised = 300;
        return raised;
    }

    private static Image LoadStill(PresenterSlideFace face, int width, int height)
    {
        var pdf = PdfPath(face);
        // A PDF wins over exported PNGs when both exist.
        if (pdf.Length > 0)
        {
            return PdfPage(pdf, face.Slide, width, height);
        }

        // A deck with no PDF beside it uses its exported PNG.
        var png = PngPath(face);
        // A plain picture file stands as its own still.
        if (png.Length == 0 && Deck(face).Length == 0 && File.Exists(face.Path)) png = face.Path;
        if (png.Length == 0) return null;

        // The copy detaches the bitmap from the file, so the PNG is not kept locked once the
        // stream closes.
        try
        {
            using var file = Image.FromFile(png);
            return new Bitmap(file);
        }
        catch (OutOfMemoryException)
        {
            // A file that is not a picture shows its slide number instead.
            return null;
        }
    }

    /// <summary>The face's own PDF, or the PDF beside its deck; empty when there is none.</summary>
    private static string PdfPath(PresenterSlideFace face)
    {
        if (face.Path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) && File.Exists(face.Path))
        {
            return face.Path;
        }

        var deck = Deck(face);
        if (deck.Length == 0) return string.Empty;

        // Despite the variable name, this is the deck's sibling .pdf file path.
        var outDir = Path.ChangeExtension(deck, ".pdf");
        return File.Exists(outDir) ? outDir : string.Empty;
    }

    /// <summary>The card's .pptx deck: its deck path first, then its path; empty when neither exists.</summary>
    private static string Deck(PresenterSlideFace face)
    {
        if (face.DeckPath.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) && File.Exists(face.DeckPath))
        {
            return face.DeckPath;
        }

        if (face.Path.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) && File.Exists(face.Path))
        {
            return face.Path;
        }

        return string.Empty;
    }

    /// <summary>The PNG exported for a card's slide of its deck, or empty if there is none.</summary>
    private static string PngPath(PresenterSlideFace face)
    {
        var deck = Deck(face);
        if (deck.Length == 0) return string.Empty;

        var exported = EnsurePngs(deck);
        var index = face.Slide;
        if (index < 0 || index >= exported.Count) return string.Empty;

        return exported[index];
    }

    /// <summary>Drop the remembered PNGs for one deck path.</summary>
    private static void DropPngs(string path)
    {
        if (path.Length == 0) return;

        lock (Gate)
        {
            var dead = new List<string>();
            foreach (var key in DeckPngs.Keys)
            {
                // Matches both the "path|ticks" keys that EnsurePngs writes and a bare path.
                if (key.StartsWith(path + "|", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(key, path, StringComparison.OrdinalIgnoreCase))
                {
                    dead.Add(key);
                }
            }

            foreach (var key in dead) DeckPngs.Remove(key);
        }
    }

    /// <summary>Write time for one file; a replaced deck must not keep its old thumbnails.</summary>
    private static long WriteTicks(string path)
    {
        // A missing file gives 0, so its key stays stable until the file appears.
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return 0;

        try
        {
            return File.GetLastWriteTimeUtc(path).Ticks;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return 0;
        }
    }

    private static List<string> EnsurePngs(string deck)
    {
        // A refresh against a replaced deck must not reuse the old deck's PNGs.
        var remembered = deck + "|" + WriteTicks(deck).ToString(CultureInfo.InvariantCulture);
        lock (Gate)
        {
            if (DeckPngs.TryGetValue(remembered, out var found)) return found;
        }

        var root = Path.GetTempPath();
        // The folder name carries the deck's write ticks, so a replaced deck exports into a fresh
        // folder.
        var folder = Path.Combine(root, "LorleVelPreview", Path.GetFileNameWithoutExtension(deck) + "-" + File.GetLastWriteTimeUtc(deck).Ticks.ToString(CultureInfo.InvariantCulture));
        var exported = new List<string>();
        if (Directory.Exists(folder))
        {
            // Files are sorted by name so that list position matches slide index; this only holds
            // while the numbering sorts correctly as text.
            exported.AddRange(Directory.EnumerateFiles(folder, "slide-*.png").OrderBy(path => path, StringComparer.OrdinalIgnoreCase));
        }

        // The export is run only when nothing from an earlier run is found; the result, even if
        // empty, is remembered.
        if (exported.Count == 0)
        {
            // The export runs outside the lock, so two threads can export the same deck at once.
            WorshipSlideExport.TryExport(deck, folder, out exported, out _);
        }

        lock (Gate) DeckPngs[remembered] = exported;
        return exported;
    }

    private static Image PdfPage(string path, int page, int width, int height)
    {
        using var viewer = PdfDocument.Load(path);
        if (page < 0 || page >= viewer.PageCount) return null;

        // The page's own size sets the dpi.
        var size = viewer.PageSizes[page];
        var dpi = RasterDpi(size.Width, size.Height, width, height);
        // Annotations are drawn as part of the page.
        using var rendered = viewer.Render(page, dpi, dpi, PdfRenderFlags.Annotations);

        // The copy is made before the rendered image and the document are disposed by their using
        // statements.
        return new Bitmap(rendered);
    }

    private static Image NumberCard(int number, int width, int height)
    {
        var card = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        using var graphics = Graphics.FromImage(card);
        graphics.Clear(Color.FromArgb(17, 24, 39));
        graphics.SmoothingMode = SmoothingMode.AntiAlias;

        // For example, a 90-px-high card gives 15, which is raised to the 18 px minimum.
        var size = Math.Max(18f, height / 6f);
        using var font = new Font("Segoe UI Semibold", size, FontStyle.Regular, GraphicsUnit.Pixel);
        using var brush = new SolidBrush(Color.White);
        var text = number.ToString(CultureInfo.CurrentCulture);
        var measured = graphics.MeasureString(text, font);
        graphics.DrawString(text, font, brush, (width - measured.Width) / 2, (height - measured.Height) / 2);
        return card;
    }
}
