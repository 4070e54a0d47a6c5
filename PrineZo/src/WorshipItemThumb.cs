/*
 * Builds worship-order thumbnails in two stages. Quick draws a card right away from the preview
 * model: a fade swatch, a countdown card, a cover-fitted picture look, a title card or a type
 * icon. FillLater then queues a heavier read of the real background, file, PDF page, video frame
 * or slide and hands the result to a callback. Both stages share one image cache keyed by the
 * model's fields, file write times and size. A "full|" entry from the heavy read is always served
 * before a "quick|" entry, so once a real drawing exists every later Quick call returns it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using PdfiumViewer;

namespace PrineZo
{
    public static class WorshipItemThumb
    {
        // Older callers draw the same way as before. Song thumbnails use WorshipPreview so
        // wrap and shrink to fit match the presenter and the item preview.
        public static Image For(WorshipPlanItem item, string title, int width, int height)
        {
            // Goes through Quick, so this result is cached and is replaced by a finished
            // background drawing once FillLater has stored one for the same model and size.
            return Quick(WorshipPreview.Describe(item, null, title, null), width, height);
        }

        // A finished drawing wins over the quick one. A song whose background is still pending
        // keeps its quick drawing out of the cache.
        public static System.Drawing.Image Quick(WorshipPreviewModel model, int width, int height)
        {
            // Sizes below 16 pixels are raised to 16, so a request for 10 by 200 is drawn and
            // cached as 16 by 200.
            int w = Math.Max(16, width);
            int h = Math.Max(16, height);
            WorshipPreviewModel m = model ?? new WorshipPreviewModel();
            string key = Key(m, w, h);
            string fullKey = "full|" + key;
            string thumbKey = "quick|" + key;
            lock (Cache)
            {
                Image cached;
                // The full entry is checked first, so a finished background replaces the quick
                // card without the caller doing anything.
                if (Cache.TryGetValue(fullKey, out cached)) return cached;
                Image cachedQuick;
                if (Cache.TryGetValue(thumbKey, out cachedQuick)) return cachedQuick;
            }
            // Drawing happens outside the lock, so a slow draw does not hold up other threads that
            // are reading the cache.
            Image image = DrawQuick(m, w, h);
            // A pending song's title card is left out of the cache, so the next call draws again
            // and can pick up the background once it is stored under the full key.
            if (!SongBackgroundPending(m)) lock (Cache) Cache[thumbKey] = image;
            return image;
        }

        // One drawing of the look's own background. A null return means it could not be drawn;
        // reason then says why. Nothing is cached.
        public static System.Drawing.Image? DrawBackground(WorshipPreviewModel model, int width, int height, out string reason)
        {
            reason = string.Empty;
            if (model == null)
            {
                // With no model, the reason is built from an empty model, so the label falls back
                // to "untitled".
                reason = PlainLine(new WorshipPreviewModel(), "There is no song.");
                return null;
            }
            int w = Math.Max(16, width);
            int h = Math.Max(16, height);
            // Only the look's own file is tried here. An item's own picture, PDF or video is not
            // read, unlike in RenderHeavy.
            ThumbDraw look = DrawLookFile(model, w, h);
            if (look.Image != null) return look.Image;
            // A Skip result has an empty reason, so a model with no picture or video look returns
            // null with an empty reason.
            if ((look.Reason ?? string.Empty).Length > 0)
                reason = PlainLine(model, look.Reason ?? string.Empty);
            return null;
        }

        /// <summary>
        /// Decides whether FillLater has heavy work to queue. A false result means the quick card
        /// is final.
        /// </summary>
        public static bool NeedsBackground(WorshipPreviewModel model)
        {
            if (model == null) return false;
            // A video look always needs a background read; a picture look only for a song.
            // Scripture needs one unless it has a picture look.
            string lookKind;
            if (WorshipSlideBackground.IsVideo(model.Look, out lookKind)) return true;
            if (model.Kind == "song" || model.Mode == "lyrics")
                if (WorshipSlideBackground.IsPicture(model.Look, out lookKind)) return true;
            if (model.Mode == "scripture")
                return !WorshipSlideBackground.IsPicture(model.Look, out lookKind);
            // A countdown slide can run its own video.
            if (model.Path.Length == 0) return false;
            if (model.Mode == "countdown" && WorshipVideoRules.IsVideoFile(model.Path))
                return true;
            // Other modes reach this line with a file path. For example, a text item with a
            // picture look and a path returns false because text is not in this list.
            return model.Mode is "picture" or "pdf" or "video" or "slides";
        }

        public static void FillLater(WorshipPreviewModel model, int width, int height, int wave, Action<int, Image> ready)
        {
            // The null check on model comes after NeedsBackground, which already returns false for
            // null, so a null model exits here.
            if (ready == null || !NeedsBackground(model) || model == null) return;
            int w = Math.Max(16, width);
            int h = Math.Max(16, height);
            // Logs before the cache check, so every read request is logged. LogRead keeps each
            // distinct line to once per session.
            LogRead(model);
            if (model.Mode == "scripture" && !WorshipSlideBackground.IsVideo(model.Look, out _))
            {
                // A scripture thumbnail redraws with its own passage once the verse text is loaded,
                // so the thumbnail and its preview say the same words.
                string reference = model.Title;
                string translation = model.Detail;
                PresenterBackground.Queue(() =>
                {
                    ScripturePassage.Result passage = ScripturePassage.LoadOnline(reference, translation);
                    // When the passage is not found, the card shows the explanation text in place
                    // of the verse.
                    string words = passage.Found ? passage.Text : ScripturePassage.Explain(passage);
                    Image image = TitleCard(words, w, h, false);
                    // Only a found passage or a "translation" or "notfound" reason is cached. Any
                    // other reason still reaches the callback but is not stored, so a later
                    // FillLater loads the passage again.
                    if (passage.Found || passage.Reason == "translation" || passage.Reason == "notfound")
                        lock (Cache) { Cache["full|" + Key(model, w, h)] = image; }
                    // The wave value is handed back unchanged, so the caller can tell which
                    // request this image answers.
                    ready.Invoke(wave, image);
                });
                return;
            }
            string key = "full|" + Key(model, w, h);
            lock (Cache)
            {
                Image cached;
                // A cached full drawing is delivered at once and no work is queued.
                if (Cache.TryGetValue(key, out cached)) { ready.Invoke(wave, cached); return; }
            }
            PresenterBackground.Queue(() => FinishHeavy(model, w, h, wave, ready, true));
        }

        // A drawing that comes back empty while the file is still on disk gets one more attempt
        // before the thumbnail is logged as plain.
        private static void FinishHeavy(WorshipPreviewModel model, int w, int h, int wave, Action<int, Image> ready, bool allowRetry)
        {
            ThumbDraw drawn;
            try { drawn = RenderHeavy(model, w, h); }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning("A worship thumbnail could not be drawn. " + error.Message);
                // An exception counts as plain with Retry false, so it is never retried.
                drawn = ThumbDraw.Plain("The picture could not be read. " + error.Message, false);
            }
            if (drawn.Image == null)
            {
                // Only a Plain result with Retry set is retried. VideoThumb, FileThumb and a
                // countdown frame set it when the file exists but nothing was drawn. The 400 ms
                // wait runs on the thread executing this work.
                if (allowRetry && drawn.Retry) { System.Threading.Thread.Sleep(400); FinishHeavy(model, w, h, wave, ready, false); return; }
                string reason = drawn.Reason ?? string.Empty;
                // A Skip result has an empty reason, so it is neither logged nor delivered, and
                // the caller keeps its quick card.
                if (reason.Length > 0) LogPlain(model, reason);
                return;
            }
            Image image = drawn.Image;
            lock (Cache) Cache["full|" + Key(model, w, h)] = image;
            ready.Invoke(wave, image);
        }

        /// <summary>
        /// Two models produce the same key only when every field joined here matches. The trailing
        /// size part, such as "160x90", keeps each size in its own entry.
        /// </summary>
        private static string Key(WorshipPreviewModel model, int width, int height)
        {
            // The file write time keeps a replaced PDF, image, video, or PowerPoint slide
            // from reusing the thumbnail that was drawn from the old file.
            string stamp = string.Empty;
            // Without a path or with a missing file the stamp stays empty, so the key changes once
            // the file appears on disk.
            if (model.Path.Length > 0 && File.Exists(model.Path))
                stamp = File.GetLastWriteTimeUtc(model.Path).Ticks.ToString(CultureInfo.InvariantCulture);
            WorshipSlideLook look = model.Look ?? new WorshipSlideLook();
            // A look file adds its own write time too.
            string lookFile = WorshipSlideBackground.LocalFile(look);
            string lookStamp = string.Empty;
            if (lookFile.Length > 0 && File.Exists(lookFile))
                lookStamp = File.GetLastWriteTimeUtc(lookFile).Ticks.ToString(CultureInfo.InvariantCulture);
            // Fields are joined with "|", so a field that contains "|" could produce the same key
            // as a different split of the text.
            return model.Mode + "|" + model.Kind + "|" + model.Path + "|" + stamp + "|" + model.Seconds.ToString(CultureInfo.InvariantCulture) + "|" +
                   model.Title + "|" + model.Detail + "|" + model.Message + "|" + look.BackgroundKind + "|" + look.Background + "|" +
                   lookFile + "|" + lookStamp + "|" + width.ToString(CultureInfo.InvariantCulture) + "x" + height.ToString(CultureInfo.InvariantCulture);
        }

        // The fade swatch and the countdown card draw their own whole card; everything else
        // uses a picture look, a title card, or a type icon.
        private static Image DrawQuick(WorshipPreviewModel model, int width, int height)
        {
            // Fade and countdown return before the picture-look branch, so their cards ignore any
            // background look.
            if (model.Mode == "fade")
            {
                WorshipFadeItem.Choice choice = WorshipFadeItem.FromModel(model);
                return WorshipFadeItem.Swatch(choice.Color, width, height);
            }
            if (model.Mode == "countdown")
                return WorshipCountdownSlide.Draw(model, model.Seconds, width, height);
            // A picture look paints first, unless a song's background is still pending.
            // A file that cannot be read falls through to the type branches.
            if (WorshipSlideBackground.IsPicture(model.Look, out _) && !SongBackgroundPending(model))
            {
                // A failed Cover returns null, and the code falls through to the mode branches
                // below.
                Image? background = Cover(WorshipSlideBackground.LocalFile(model.Look), width, height);
                if (background != null) return background;
            }
            if (model.Mode == "lyrics")
            {
                string first = string.Empty;
                // Takes the first line that is not blank, trimmed and cut to 48 characters. For
                // example, title "Grace" with message "\n  Amazing grace how sweet" gives "Grace
                // Amazing grace how sweet".
                foreach (string line in model.Message.Split('\n'))
                {
                    string text = line.Trim();
                    if (text.Length > 0) { first = text.Length > 48 ? text.Substring(0, 48) : text; break; }
                }
                string lyricTitle = model.Title;
                if (first.Length > 0) lyricTitle = lyricTitle.Length == 0 ? first : lyricTitle + " " + first;
                return TitleCard(lyricTitle, width, height, true);
            }
            if (model.Mode is "text" or "audio" or "web" or "scripture")
            {
                string words = model.Title;
                // For scripture, the detail is appended to the title. For example, title "John
                // 3:16" with detail "KJV" reads "John 3:16 KJV".
                if (model.Mode == "scripture" && model.Detail.Length > 0)
                    words = words.Length == 0 ? model.Detail : words + " " + model.Detail;
                if (model.Message.Length > 0) words = WorshipPreview.SlideWords(words, model.Message, " ");
                // A song kind gets the dark card even in text, audio, web or scripture mode.
                return TitleCard(words, width, height, model.Kind == "song");
            }
            // Missing and not-generated items pass their kind through as is. Every other mode
            // falls back to the "video" icon when the kind is empty.
            return model.Mode is "missing" or "notgenerated" ? IconCard(model.Kind, width, height) : IconCard(model.Kind.Length == 0 ? "video" : model.Kind, width, height);
        }

        // Reads the background this thumbnail will project with, then its own file for a countdown
        // video or a picture item, then for any other item type.
        private static ThumbDraw RenderHeavy(WorshipPreviewModel model, int width, int height)
        {
            // The order is: the look file first, then the item's own file by mode. A look with
            // Retry set is returned at once so FinishHeavy can retry it.
            ThumbDraw look;
            try
            {
                look = DrawLookFile(model, width, height);
                if (look.Image != null || look.Retry) return look;
                bool isMedia = model.Mode is "picture" or "pdf" or "video" or "slides" || (model.Mode == "countdown" && WorshipVideoRules.IsVideoFile(model.Path));
                // For a non-media item, a failed look is final. For a media item, a failed look is
                // ignored and the item's own file is read instead.
                if (!isMedia && (look.Reason ?? string.Empty).Length > 0) return look;
                // FitFile letterboxes the picture, unlike the look path, which uses cover-fit.
                if (model.Mode == "picture") return FileThumb(model.Path, width, height, FitFile);
                if (model.Mode == "pdf") return ThumbDraw.Of(FirstPdfPage(model.Path, width, height));
                if (model.Mode == "video") return VideoThumb(model.Path, width, height);
                // A countdown video paints the clock over a frame of its own file.
                if (model.Mode == "countdown" && WorshipVideoRules.IsVideoFile(model.Path))
                {
                    Image? rolling = WorshipVideoFrame.TryGrab(model.Path, width, height);
                    // Retry is set only when the video file exists, so a missing file is logged as
                    // plain at once.
                    if (rolling == null) return ThumbDraw.Plain("The video frame was not ready. " + model.Path, File.Exists(model.Path));
                    try
                    {
                        Bitmap card = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                        using Graphics g = Graphics.FromImage(card);
                        g.DrawImage(rolling, new Rectangle(0, 0, width, height));
                        // The clock is painted onto the same card after the frame, so it sits on
                        // top of the frame.
                        WorshipCountdownSlide.Paint(g, new Rectangle(0, 0, width, height), model, model.Seconds, true);
                        return ThumbDraw.Painted(card);
                    }
                    finally { rolling.Dispose(); }
                }
                // A slide file shows its first exported slide, then the first page of a PDF
                // beside it, then its type icon.
                if (model.Mode == "slides") return ThumbDraw.Painted(FirstSlide(model.Path, width, height) ?? SiblingPdf(model.Path, width, height) ?? IconCard(model.Kind, width, height));
            }
            catch (Exception readError)
            {
                // FitFile, FirstPdfPage and FirstSlide do not catch their own errors, so a bad
                // file ends up here as a plain result without retry.
                SimpleFileLogger.LogWarning("A worship thumbnail could not be drawn. " + readError.Message);
                return ThumbDraw.Plain("The picture could not be read. " + readError.Message, false);
            }
            // Reached by modes with no heavy drawing, such as text, when the look gave a Skip.
            return ThumbDraw.Skip();
        }

        // A song with a picture or video look waits for that background.
        private static bool SongBackgroundPending(WorshipPreviewModel model)
        {
            if (!(model.Kind == "song" || model.Mode == "lyrics")) return false;
            // Used by Quick to keep the song's card out of the cache and by DrawQuick to skip
            // painting the picture look early.
            return WorshipSlideBackground.IsPicture(model.Look, out _) || WorshipSlideBackground.IsVideo(model.Look, out _);
        }

        // A video look grabs a still; a picture look paints its file cover-fitted, except for scripture.
        private static ThumbDraw DrawLookFile(WorshipPreviewModel model, int width, int height)
        {
            if (WorshipSlideBackground.IsVideo(model.Look, out _))
                return VideoThumb(WorshipSlideBackground.LocalFile(model.Look), width, height);
            // Scripture's picture look is skipped here. NeedsBackground returns false for it, so
            // it is drawn only by DrawQuick's cover branch.
            if (WorshipSlideBackground.IsPicture(model.Look, out _) && model.Mode != "scripture")
                return FileThumb(WorshipSlideBackground.LocalFile(model.Look), width, height, Cover);
            return ThumbDraw.Skip();
        }

        // A grabbed still wins; otherwise a saved still beside the video is used.
        private static ThumbDraw VideoThumb(string path, int width, int height)
        {
            if (path.Length == 0 || !File.Exists(path))
                return ThumbDraw.Plain("The background file is not on this PC yet. " + path, false);
            // The still is grabbed at 480 pixels or more on its longer side. For example, 160 by
            // 90 asks for 480, while 1920 by 1080 asks for 1920.
            int size = Math.Max(480, Math.Max(width, height));
            System.Drawing.Image? frame = WorshipVideoFrame.TryGrabStill(path, size);
            if (frame != null)
            {
                try { return ThumbDraw.Painted(CoverImage(frame, width, height)); }
                finally { frame.Dispose(); }
            }
            // Used only when no frame could be grabbed from the video itself.
            string still = WorshipThumbStill.Beside(path);
            if (still.Length > 0)
            {
                System.Drawing.Image? stillImage = Cover(still, width, height);
                if (stillImage != null) return ThumbDraw.Painted(stillImage);
            }
            // Retry is true because the file is present, so FinishHeavy tries once more after a
            // short wait.
            return ThumbDraw.Plain("The background file exists. A thumbnail frame was not read. exists=true. " + path, true);
        }

        /// <summary>
        /// The draw delegate chooses the fit: Cover for look files, FitFile for picture items.
        /// </summary>
        private static ThumbDraw FileThumb(string path, int width, int height, Func<string, int, int, Image?> draw)
        {
            if (path.Length == 0 || !File.Exists(path))
                return ThumbDraw.Plain("The background file is not on this PC yet. " + path, false);
            Image? picture = draw(path, width, height);
            // A null drawing with an existing file is marked for retry.
            if (picture == null) return ThumbDraw.Plain("The picture could not be read. " + path, true);
            return ThumbDraw.Painted(picture);
        }

        // Each thumbnail logs the type it read and whether its file is here, so exists=false
        // separates a saved background that never downloaded from one that could not be drawn.
        private static void LogRead(WorshipPreviewModel model)
        {
            string file = WorshipSlideBackground.LocalFile(model.Look);
            bool exists = file.Length > 0 && File.Exists(file);
            string lookKind = (model.Look?.BackgroundKind ?? string.Empty).Trim();
            bool song = model.Kind == "song" || model.Mode == "lyrics";
            string label = (model.Title ?? string.Empty).Trim();
            if (label.Length == 0) label = "untitled";
            // The line carries the title, kinds and file, so two thumbnails of the same item with
            // the same background share one log line.
            string line = "Order thumbnail reading background. " + (song ? "Song " : "Item ") + label +
                ". kind=" + (lookKind.Length == 0 ? "(none)" : lookKind) +
                ". picture=" + WorshipSlideBackground.IsPicture(model.Look, out _) +
                ". video=" + WorshipSlideBackground.IsVideo(model.Look, out _) +
                ". exists=" + exists + ". path=" + file;
            // Each line logs once per session.
            lock (ReadLogged) { if (!ReadLogged.Add(line)) return; }
            SimpleFileLogger.LogInfo(line);
        }

        // Every plain thumbnail says why, once per session.
        private static void LogPlain(WorshipPreviewModel model, string reason)
        {
            string line = PlainLine(model, reason);
            // Deduplicated by the exact text, so the same reason for another item is still logged.
            lock (PlainLogged) { if (!PlainLogged.Add(line)) return; }
            SimpleFileLogger.LogWarning(line);
        }

        private static string PlainLine(WorshipPreviewModel model, string reason)
        {
            string label = (model.Title ?? string.Empty).Trim();
            // The label falls back from title to kind to "untitled". For example, an untitled
            // video item reads "Item video".
            if (label.Length == 0) label = (model.Kind ?? string.Empty).Trim();
            if (label.Length == 0) label = "untitled";
            bool song = model.Kind == "song" || model.Mode == "lyrics";
            return "Order thumbnail is plain. " + (song ? "Song " : "Item ") + label + ". " + reason;
        }

        private static Image? FirstSlide(string path, int width, int height)
        {
            // The folder name includes the file's write time, so a changed slide file exports into
            // a new folder and does not reuse old slides.
            string folder = Path.Combine(Path.GetTempPath(), "LorleVelPreview", Path.GetFileNameWithoutExtension(path) + "-" +
                File.GetLastWriteTimeUtc(path).Ticks.ToString(CultureInfo.InvariantCulture));
            if (!WorshipSlideExport.TryExport(path, folder, out List<string> slides, out _, 1) || slides.Count == 0) return null;
            // Only the first exported slide is drawn, letterboxed on the light grey card.
            return FitFile(slides[0], width, height);
        }

        // A slide file may have a PDF of the same name beside it; its first page stands in.
        private static Image? SiblingPdf(string path, int width, int height)
        {
            // A PDF path returns null so that a file is not used as its own sibling.
            if (path.Length == 0 || path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) return null;
            // For example, "Sermon.pptx" looks for "Sermon.pdf" in the same folder.
            string pdf = Path.ChangeExtension(path, ".pdf");
            return File.Exists(pdf) ? FirstPdfPage(pdf, width, height) : null;
        }

        // Fits a grabbed frame over a card when no background file is involved.
        private static Image CoverImage(System.Drawing.Image source, int width, int height)
        {
            // The card starts transparent and is not cleared, so the zero-size return below hands
            // back an empty transparent card.
            Bitmap card = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using Graphics graphics = Graphics.FromImage(card);
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            if (source.Width < 1 || source.Height < 1) return card;
            // Uses the larger scale, so the image covers the card and overflows on one axis. For
            // example, a 400 by 200 frame on a 100 by 100 card scales by 0.5 to 200 by 100 and is
            // drawn at x -50, which crops 50 pixels from each side.
            float scale = Math.Max((float)width / source.Width, (float)height / source.Height);
            int drawWidth = Math.Max(1, (int)Math.Ceiling(source.Width * scale));
            int drawHeight = Math.Max(1, (int)Math.Ceiling(source.Height * scale));
            graphics.DrawImage(source, (width - drawWidth) / 2, (height - drawHeight) / 2, drawWidth, drawHeight);
            return card;
        }

        // Scales the picture up to cover the card, then crops the overflow from the center.
        private static Image? Cover(string path, int width, int height)
        {
            // Returns null and does not throw, so callers can fall back to other drawings.
            if (path.Length == 0 || !File.Exists(path)) return null;
            try
            {
                using Image source = System.Drawing.Image.FromFile(path);
                if (source.Width < 1 || source.Height < 1) return null;
                Bitmap card = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                using Graphics graphics = Graphics.FromImage(card);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // This is the same cover math as CoverImage. Ceiling keeps rounding from leaving a
                // one-pixel gap at an edge.
                float scale = Math.Max((float)width / source.Width, (float)height / source.Height);
                int drawWidth = Math.Max(1, (int)Math.Ceiling(source.Width * scale));
                int drawHeight = Math.Max(1, (int)Math.Ceiling(source.Height * scale));
                graphics.DrawImage(source, (width - drawWidth) / 2, (height - drawHeight) / 2, drawWidth, drawHeight);
                return card;
            }
            catch (Exception ex) when (ex is OutOfMemoryException || ex is FileNotFoundException || ex is ArgumentException || ex is IOException)
            {
                return null;
            }
        }

        private static Image? FitFile(string path, int width, int height)
        {
            using Image source = System.Drawing.Image.FromFile(path);
            // The source is disposed after Fit returns, and the returned card is a separate
            // bitmap.
            return Fit(source, width, height);
        }

        private static Image Fit(System.Drawing.Image source, int width, int height)
        {
            Bitmap card = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using Graphics graphics = Graphics.FromImage(card);
            graphics.Clear(Color.FromArgb(244, 245, 247));
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // Uses the smaller scale, so the whole picture fits with light grey bands. For
            // example, 400 by 200 on a 100 by 100 card scales by 0.25 to 100 by 50, drawn at y 25.
            float scale = Math.Min((float)width / source.Width, (float)height / source.Height);
            int drawWidth = Math.Max(1, (int)(source.Width * scale));
            int drawHeight = Math.Max(1, (int)(source.Height * scale));
            graphics.DrawImage(source, (width - drawWidth) / 2, (height - drawHeight) / 2, drawWidth, drawHeight);
            return card;
        }

        private static Image? FirstPdfPage(string path, int width, int height)
        {
            using PdfDocument document = PdfDocument.Load(path);
            // A document with no pages yields null, which RenderHeavy turns into Skip.
            if (document.PageCount < 1) return null;
            using System.Drawing.Image page = document.Render(0, 96f, 96f, PdfRenderFlags.Annotations);
            return Fit(page, width, height);
        }

        private static Image TitleCard(string title, int width, int height, bool song)
        {
            Bitmap card = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using Graphics graphics = Graphics.FromImage(card);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Song cards are dark with white text and no border. Other cards are white with a grey
            // border and black text.
            graphics.Clear(song ? Color.FromArgb(31, 47, 79) : Color.White);
            using Pen border = new Pen(Color.FromArgb(201, 206, 214));
            if (!song) graphics.DrawRectangle(border, 0, 0, width - 1, height - 1);
            // A blank title shows the localized song label.
            string text = string.IsNullOrWhiteSpace(title) ? Strings.Get("Worship_KindSong") : title.Trim();
            using Font font = new Font("Segoe UI Semibold", Math.Max(8, height / 8f));
            using SolidBrush brush = new SolidBrush(song ? Color.White : Color.Black);
            // Text wraps inside an 8-pixel margin. For a 160 by 90 card, the font size is max(8,
            // 11.25) = 11.25.
            RectangleF text_area = new RectangleF(8, 8, width - 16, height - 16);
            graphics.DrawString(text, font, brush, text_area);
            return card;
        }

        private static Image IconCard(string kind, int width, int height)
        {
            Bitmap card = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using Graphics graphics = Graphics.FromImage(card);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.Clear(Color.FromArgb(244, 245, 247));
            // The icon comes from the WorshipKindIcons cache and is shared, so it is drawn here
            // and not disposed.
            Image icon = WorshipKindIcons.For(kind);
            // For example, a 160 by 90 card gets an 82-pixel icon drawn at (39, 4).
            // Nearest-neighbour scaling keeps the 24-pixel line art sharp.
            int size = Math.Min(width, height) - 8;
            graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            graphics.DrawImage(icon, (width - size) / 2, (height - size) / 2, size, size);
            return card;
        }

        /// <summary>
        /// Holds both full and quick entries, told apart by their key prefix. Every read and write
        /// takes a lock on this dictionary.
        /// </summary>
        private static readonly Dictionary<string, Image> Cache = new(StringComparer.Ordinal);
        private static readonly HashSet<string> PlainLogged = new(StringComparer.Ordinal);
        private static readonly HashSet<string> ReadLogged = new(StringComparer.Ordinal);

        /// <summary>
        /// The result of one heavy draw. An image means painted. No image with an empty reason
        /// means skip. No image with a reason means plain, and Retry asks for one more attempt.
        /// </summary>
        private readonly struct ThumbDraw
        {
            public System.Drawing.Image? Image { get; init; }
            public string? Reason { get; init; }
            public bool Retry { get; init; }

            public static ThumbDraw Painted(System.Drawing.Image image)
            {
                return new ThumbDraw { Image = image, Reason = string.Empty };
            }

            public static ThumbDraw Skip()
            {
                return new ThumbDraw { Reason = string.Empty };
            }

            public static ThumbDraw Of(System.Drawing.Image? image)
            {
                if (image != null) return Painted(image);
                return Skip();
            }

            public static ThumbDraw Plain(string reason, bool retry)
            {
                // A null reason becomes empty, which makes the result read as a skip and keeps it
                // from being logged.
                return new ThumbDraw { Reason = reason ?? string.Empty, Retry = retry };
            }
        }
    }

    /// <summary>
    /// A duration split into minutes and seconds. For example, 2 minutes and 5 seconds gives
    /// TotalSeconds 125. Values are not normalized, so 1 minute and 90 seconds gives 150.
    /// </summary>
    public readonly struct WorshipMinutesSeconds
    {
        public int Minutes { get; init; }
        public int Seconds { get; init; }
        public int TotalSeconds { get { return (Minutes * 60) + Seconds;
        } } }
}
