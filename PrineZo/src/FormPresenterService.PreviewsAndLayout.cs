/*
 * Renders the live and next preview boards off the UI thread and lays out every control of the
 * presenter window. Rendering jobs go through PresenterBackground.Queue and come back through
 * BeginInvoke; each job first takes a wave number from _liveWave or _nextWave, and Fresh drops a
 * result whose wave has since moved on. The shared next slide also feeds the stage display, and an
 * interlocked busy flag lets only one such draw run, keeping the newest waiting request for
 * ReleaseSharedDraw to replay. LayoutChrome fills the window from the top down and from the bottom
 * up, then gives the band left between them to the order list, splitter, slide well and previews.
 * The splitter handlers change the order column width and call LayoutChrome again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    internal sealed partial class FormPresenterService
    {
        /// <summary>
        /// Draws the slide that follows the current one, for both the next board and the stage
        /// display, and keeps a Bitmap copy in _sharedNextPicture.
        /// </summary>
        void PublishSharedNext(int item, int slide)
        {
            if (item < 0 || item >= _lines.Count)
            {
                ClearSharedNext();
                return;
            }
            // The stored slide is clamped at zero, but the lookup below uses the raw value, so a
            // negative slide can only match by its Slide number.
            _previewItem = item;
            _previewSlide = Math.Max(0, slide);
            // A countdown is not rendered as a picture. Taking a new wave makes any picture job
            // still in flight stale, the cached picture is dropped, the stage releases its shared
            // image and the board gets a countdown instead.
            if (IsCountdownItem(item))
            {
                var countdownWave = ++_nextWave;
                _sharedNextPicture?.Dispose();
                _sharedNextPicture = null;
                if (_stage != null && !_stage.IsDisposed) _stage.ReleaseSharedNext();
                QueueCountdown(_nextBoard, item, countdownWave, true);
                return;
            }
            // A face is matched first by its Slide number and then by list position. For example,
            // with faces numbered 0, 2, 4 and slide 1, nothing matches by number, so faces[1]
            // (Slide 2) is used.
            var faces = Faces(item, true);
            PresenterSlideFace copy = null;
            foreach (var face in faces) if (face.Slide == slide) { copy = face; break; }
            if (copy == null && slide >= 0 && slide < faces.Count) copy = faces[slide];
            if (copy == null)
            {
                ClearSharedNext();
                return;
            }
            // Only one shared draw runs at a time. A request that arrives during a draw overwrites
            // the waiting item and slide and returns, so of several requests only the last one is
            // replayed.
            if (Interlocked.Exchange(ref _sharedDrawBusy, 1) == 1)
            {
                _sharedDrawAgainItem = item;
                _sharedDrawAgainSlide = slide;
                return;
            }
            // The wave is taken only after the busy flag is won. A result that arrives for an
            // older wave fails Fresh and is thrown away.
            var wave = ++_nextWave;
            if (_stage != null && !_stage.IsDisposed) _stage.HoldSharedNext();
            // The frame size and the copy of the faces list are taken here on the UI thread,
            // because the worker must not read control sizes or a list that may change.
            var frame = NextFrameSize();
            var all = new List<PresenterSlideFace>(faces);
            // Page modes show the rendered image as it is. Other modes draw a cover, which is why
            // a background is read for them only.
            bool page = copy.Mode == "slides" || copy.Mode == "pdf" || copy.Mode == "picture";
            PresenterBackground.Queue(() =>
            {
                try
                {
                    Image image;
                    Image background = null;
                    try
                    {
                        if (!page) background = PresenterSharedSlide.ReadBackground(copy, frame);
                        image = PresenterSharedSlide.Render(new PresenterSharedSlideRequest
                        {
                            Face = copy, Faces = all, Background = background
                        }, frame);
                    }
                    catch (Exception error)
                    {
                        // On failure the background is freed and, if the request is still current,
                        // the next board falls back to the face's plain body text.
                        SimpleFileLogger.LogWarning("The shared next slide could not be drawn. " + error.Message);
                        background?.Dispose();
                        try
                        {
                            // BeginInvoke throws InvalidOperationException once the window handle
                            // is gone, so the job ends quietly.
                            BeginInvoke(new Action(() =>
                            {
                                if (!Fresh(true, wave)) return;
                                _nextBoard.ShowWords(copy.Body);
                                if (_stage != null && !_stage.IsDisposed) _stage.ReleaseSharedNext();
                            }));
                        }
                        catch (InvalidOperationException) { }
                        return;
                    }
                    try
                    {
                        BeginInvoke(new Action(() =>
                        {
                            // When the result is stale, both images are freed here because nothing
                            // else owns them.
                            if (!Fresh(true, wave)) { background?.Dispose(); image.Dispose(); return; }
                            if (page) _nextBoard.ShowImage(image);
                            else ShowSharedCover(_nextBoard, copy, all, background);
                            // The image is disposed at the end of this callback, so the cached
                            // picture is a separate Bitmap built from it.
                            _sharedNextPicture?.Dispose();
                            _sharedNextPicture = new Bitmap(image);
                            if (_stage != null && !_stage.IsDisposed) _stage.ShowNextImage(image);
                            background?.Dispose();
                            image.Dispose();
                        }));
                    }
                    catch (InvalidOperationException) { background?.Dispose(); image.Dispose(); }
                }
                finally
                {
                    // The finally block clears the busy flag after success, failure or a stale
                    // result. It hops to the UI thread so the replay runs there; if the handle is
                    // gone, the flag is reset directly and nothing is replayed.
                    try { BeginInvoke(new Action(ReleaseSharedDraw)); }
                    catch (InvalidOperationException) { Interlocked.Exchange(ref _sharedDrawBusy, 0); }
                }
            });
        }

        /// <summary>
        /// The waiting request is read and cleared before the flag drops, so a replay does not find
        /// itself still waiting. For example, requests for slides 3 and then 4 during one draw
        /// leave only slide 4 to be drawn next.
        /// </summary>
        void ReleaseSharedDraw()
        {
            var item = _sharedDrawAgainItem;
            var slide = _sharedDrawAgainSlide;
            _sharedDrawAgainItem = -1;
            Interlocked.Exchange(ref _sharedDrawBusy, 0);
            if (item >= 0 && !IsDisposed) PublishSharedNext(item, slide);
        }

        /// <summary>
        /// Collects the non-empty body of every face of the item for the cover. Credits are passed
        /// only when the face mode is lyrics, compared here without regard to case.
        /// </summary>
        static void ShowSharedCover(PresenterSlideBoard board, PresenterSlideFace face,
            IReadOnlyList<PresenterSlideFace> faces, Image background)
        {
            var bodies = new List<string>();
            foreach (var item in faces) if (!string.IsNullOrEmpty(item.Body)) bodies.Add(item.Body);
            bool lyricMode = string.Equals(face.Mode, "lyrics", StringComparison.OrdinalIgnoreCase);
            board.ShowCover(background, face.Body, face.Look, face.Caption, null, bodies,
                lyricMode ? face.Credit : string.Empty,
                lyricMode ? face.Credits : null);
        }

        /// <summary>
        /// Takes the larger width and the larger height of the next board's slide slot and the
        /// stage's next-slide area, each on its own. For example, a 400×225 slot and a 1280×720
        /// stage area give 1280×720 before FrameSize. The minimum of 2 keeps a collapsed board from
        /// giving an empty rectangle.
        /// </summary>
        Size NextFrameSize()
        {
            var slot = PresenterPreviewFrame.Slide(
                new Rectangle(0, 0, Math.Max(2, _nextBoard.Width), Math.Max(2, _nextBoard.Height)));
            var stage = _stage == null || _stage.IsDisposed ? Size.Empty : _stage.NextSlideSize();
            return PresenterVideoStill.FrameSize(new Size(
                Math.Max(slot.Width, stage.Width),
                Math.Max(slot.Height, stage.Height)));
        }

        /// <summary>
        /// Queues one face for the live or next board. Each board has its own wave, so a new
        /// request makes only that board's older jobs stale. A missing face shows empty words.
        /// </summary>
        void QueueFace(PresenterSlideBoard board, int item, int slide, bool next)
        {
            var faces = Faces(item, true);
            PresenterSlideFace copy = null;
            foreach (var face in faces) if (face.Slide == slide) { copy = face; break; }
            if (copy == null && slide >= 0 && slide < faces.Count) copy = faces[slide];
            if (copy == null) { board.ShowWords(string.Empty); return; }
            // The wave is taken before the countdown and media branches, so those paths also make
            // older picture jobs stale.
            var wave = next ? ++_nextWave : ++_liveWave;
            if (copy.Mode == "countdown") { QueueCountdown(board, item, wave, next); return; }
            if (TryQueueLookMedia(board, copy, faces, wave, next)) return;
            var cell = PresenterPreviewFrame.Slide(
                new Rectangle(0, 0, Math.Max(2, board.Width), Math.Max(2, board.Height)));
            var size = PresenterVideoStill.FrameSize(cell.Size);
            int frameWidth = size.Width;
            int frameHeight = size.Height;
            PresenterBackground.Queue(() =>
            {
                Image image;
                // On a render error the job logs and stops, and the board keeps whatever it last
                // showed.
                try { image = PresenterSlideThumbs.Render(copy, frameWidth, frameHeight); }
                catch (Exception error)
                {
                    SimpleFileLogger.LogWarning("A presenter monitor picture could not be drawn. " + error.Message);
                    return;
                }
                try
                {
                    BeginInvoke(new Action(() =>
                    {
                        // This is the same test as Fresh, written out inline.
                        int latest = next ? _nextWave : _liveWave;
                        if (IsDisposed || latest != wave) { image.Dispose(); return; }
                        board.ShowImage(image);
                        image.Dispose();
                        // Only the live board keeps the operator lines and the follow mark.
                        if (!next)
                        {
                            board.RememberOperatorLines(copy.Body, copy.Look, copy.Caption, copy.Credit, copy.Credits);
                            board.SetFollowMark(_followPaintLine, _followPaintCertain);
                        }
                    }));
                }
                catch (InvalidOperationException) { image.Dispose(); }
            });
        }

        bool IsCountdownItem(int index)
        {
            return index >= 0 && index < _lines.Count && _lines[index].Model.Mode == "countdown";
        }

        /// <summary>
        /// Copies the running live countdown to the live board and the stage. It does nothing while
        /// off air, fading, holding white, on fallback, or while the program is black or cleared,
        /// and also when the output has no countdown model or its seconds are negative.
        /// </summary>
        void MirrorCountdown()
        {
            if (!_onAir || _fading || _whiteHeld || _fallbackOn
                || (_program?.IsBlack ?? false) || (_program?.IsCleared ?? false)) return;
            var output = LiveOutput;
            var model = output?.CountdownModel;
            if (output == null || model == null || output.CountdownSeconds < 0) return;
            _liveBoard.ShowCountdown(model, output.CountdownSeconds);
            if (_stage != null && !_stage.IsDisposed) _stage.SyncCountdown(output.CountdownSeconds);
        }

        /// <summary>
        /// An out-of-range item or a null model falls back to a new WorshipPreviewModel, and
        /// seconds are clamped at zero. The worker does no real work; the job only posts back to
        /// the UI thread, where the wave is checked.
        /// </summary>
        void QueueCountdown(PresenterSlideBoard board, int item, int wave, bool next)
        {
            var model = item >= 0 && item < _lines.Count ? _lines[item].Model : new WorshipPreviewModel();
            model = model ?? new WorshipPreviewModel();
            int seconds = Math.Max(0, model.Seconds);
            PresenterBackground.Queue(() =>
            {
                try
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (!Fresh(next, wave) || board.IsDisposed) return;
                        board.ShowCountdown(model, seconds);
                    }));
                }
                catch (InvalidOperationException) { }
            });
        }

        /// <summary>
        /// A left-button press records the screen X and the current order width. Capturing the
        /// mouse keeps move events coming even when the pointer leaves the thin splitter.
        /// </summary>
        void SplitterDown(MouseEventArgs args)
        {
            if (args.Button != MouseButtons.Left) return;
            _splitting = true;
            _splitDragX = _splitter.PointToScreen(args.Location).X;
            _splitDragOrder = _order.Width;
            _splitter.Capture = true;
        }

        void SplitterMove(MouseEventArgs args)
        {
            if (!_splitting) return;
            // The new width is the start width plus the screen distance moved, with a floor of
            // 280. For example, a start of 400 dragged 50 pixels left gives 350, and dragged 200
            // pixels left it gives 280. LayoutChrome limits the width further through
            // PresenterOrderWidth.Choose.
            _orderColumnWidth = Math.Max(280, _splitDragOrder + (_splitter.PointToScreen(args.Location).X - _splitDragX));
            LayoutChrome();
        }

        void SplitterUp(MouseEventArgs args)
        {
            if (!_splitting) return;
            _splitting = false;
            _splitter.Capture = false;
            // The width that is saved is the order list's width after layout, not the raw dragged
            // value, and nothing is saved during a screen check session.
            if (!ScreenCheckSession.IsActive) PresenterOrderWidth.Save(_order.Width);
        }

        void PaintSplitter(PaintEventArgs args)
        {
            args.Graphics.Clear(Color.Black);
            int centerY = _splitter.Height / 2;
            int centerX = Math.Max(1, _splitter.Width / 2 - 1);
            using (var pen = new Pen(Color.White, 2f))
            {
                args.Graphics.DrawLine(pen, centerX, centerY - 18, centerX, centerY + 18);
            }
        }

        /// <summary>
        /// Returns true when it has queued a video or picture for the board; slides and pdf faces
        /// always return false. The order of tests is the face's own video file, then the look's
        /// video, then the look's picture, and each must exist on disk after PreferLocal.
        /// </summary>
        bool TryQueueLookMedia(PresenterSlideBoard board, PresenterSlideFace face,
            IReadOnlyList<PresenterSlideFace> faces, int wave, bool next)
        {
            if (face.Mode == "slides" || face.Mode == "pdf") return false;
            string body = face.Body ?? string.Empty;
            string caption = face.Caption ?? string.Empty;
            string credit = face.Credit ?? string.Empty;
            SongCreditStyle style = face.Mode == "lyrics" ? face.Credits : null;
            var look = face.Look;
            var bodies = new List<string>();
            string measureCredit = string.Empty;
            // measureCredit becomes the longest credit text across all faces, taking whichever of
            // Credit or CreditSlot is longer on each face. For example, a Credit of "A" and a
            // CreditSlot of "ABC" give "ABC".
            foreach (var item in faces)
            {
                if (!string.IsNullOrEmpty(item.Body)) bodies.Add(item.Body);
                string itemCredit = item.Credit ?? string.Empty;
                string itemSlot = item.CreditSlot ?? string.Empty;
                if (itemSlot.Length > itemCredit.Length) itemCredit = itemSlot;
                if (itemCredit.Length > measureCredit.Length) measureCredit = itemCredit;
            }
            // Lyric-free faces, and faces holding the credit key when some credit exists, pass the
            // longest credit and mark it hidden. Other faces pass their own credit shown.
            string creditWanted = face.LyricFree ? measureCredit : credit;
            if (face.HoldCreditKey && measureCredit.Length > 0) creditWanted = measureCredit;
            bool hideCredit = face.LyricFree || (face.HoldCreditKey && measureCredit.Length > 0);
            if (face.Mode == "video")
            {
                var path = OnlineBackgroundFiles.PreferLocal(face.Path);
                if (File.Exists(path) && WorshipVideoRules.IsVideoFile(path))
                {
                    ShowVideoLater(board, path, body, look, caption, bodies, wave, next, creditWanted, style, measureCredit,
                        hideCredit);
                    return true;
                }
            }
            if (WorshipSlideBackground.IsVideo(look, out string videoPath))
            {
                var path = OnlineBackgroundFiles.PreferLocal(videoPath);
                if (File.Exists(path))
                {
                    ShowVideoLater(board, path, body, look, caption, bodies, wave, next, creditWanted, style, measureCredit,
                        hideCredit);
                    return true;
                }
            }
            if (WorshipSlideBackground.IsPicture(look, out string picturePath))
            {
                var path = OnlineBackgroundFiles.PreferLocal(picturePath);
                if (File.Exists(path))
                {
                    // The picture path blanks the credit for lyric-free faces rather than passing
                    // a hide flag.
                    QueuePicture(board, path, body, look, caption, bodies, wave, next,
                        face.LyricFree ? string.Empty : credit, style, measureCredit);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// No work happens on the worker; the job posts back to the UI thread, and the board starts
        /// the video only if the wave is still current.
        /// </summary>
        void ShowVideoLater(PresenterSlideBoard board, string path, string body, WorshipSlideLook look,
            string caption, IReadOnlyList<string> bodies, int wave, bool next, string credit, SongCreditStyle credits,
            string measureCredit, bool hideCredit = false)
        {
            PresenterBackground.Queue(() =>
            {
                try
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (!Fresh(next, wave) || board.IsDisposed) return;
                        board.ShowVideo(path, body, look, caption, bodies, credit, credits, hideCredit);
                    }));
                }
                catch (InvalidOperationException) { }
            });
        }

        /// <summary>
        /// Loads the picture on the worker. Copying it into a new Bitmap and disposing the source
        /// frees the file, which Image.FromFile keeps open while the image lives. A file that fails
        /// to load leaves image null, and the cover is drawn without it.
        /// </summary>
        void QueuePicture(PresenterSlideBoard board, string path, string body, WorshipSlideLook look, string caption,
            IReadOnlyList<string> bodies, int wave, bool next, string credit, SongCreditStyle credits,
            string measureCredit)
        {
            PresenterBackground.Queue(() =>
            {
                Image image = null;
                try
                {
                    using (var source = Image.FromFile(path)) image = new Bitmap(source);
                }
                catch (Exception error) when (error is IOException || error is ArgumentException
                    || error is OutOfMemoryException)
                {
                    SimpleFileLogger.LogWarning("A presenter background picture could not be opened. " + error.Message);
                }
                try
                {
                    BeginInvoke(new Action(() =>
                    {
                        if (!Fresh(next, wave) || board.IsDisposed) { image?.Dispose(); return; }
                        // The fitted body size grows with the band. Recompute it against the same
                        // cell the monitor is really painting, so every monitor holds one size.
                        float? bodyPick = null;
                        // The body size is measured only when a look exists and the board is
                        // larger than 2×2; otherwise bodyPick stays null.
                        if (look != null && board.Width > 2 && board.Height > 2)
                        {
                            var slot = PresenterPreviewFrame.Slide(
                                new Rectangle(0, 0, board.Width, board.Height));
                            using (var measure = new Bitmap(Math.Max(2, slot.Width), Math.Max(2, slot.Height)))
                            using (var measureGraphics = Graphics.FromImage(measure))
                            {
                                bodyPick = WorshipSlidePaint.SharedBodyPixels(measureGraphics,
                                    new Rectangle(0, 0, slot.Width, slot.Height), bodies, caption,
                                    look, measureCredit, credits);
                            }
                        }
                        board.ShowCover(image, body, look, caption, bodyPick, bodies, credit, credits);
                        image?.Dispose();
                    }));
                }
                catch (InvalidOperationException) { image?.Dispose(); }
            });
        }

        /// <summary>
        /// A request is current only while the window is alive and the board's wave still equals
        /// the one the request took.
        /// </summary>
        bool Fresh(bool next, int wave)
        {
            if (IsDisposed) return false;
            return (next ? _nextWave : _liveWave) == wave;
        }

        void PlacePreviews(int left, int top, int width, int height)
        {
            int gap = 8;
            // The label height is at least 28 pixels, or the font height plus 8 when that is
            // larger.
            int labelHeight = Math.Max(28, _liveLabel.Font.Height + 8);
            PresenterDesk.StackLiveAbovePreview(
                new Rectangle(left, top, Math.Max(1, width), Math.Max(1, height)), labelHeight, gap,
                out var liveLabel, out var liveBoard, out var nextLabel, out var nextBoard);
            _liveLabel.SetBounds(liveLabel.X, liveLabel.Y, liveLabel.Width, liveLabel.Height);
            _liveBoard.SetBounds(liveBoard.X, liveBoard.Y, liveBoard.Width, liveBoard.Height);
            _nextLabel.SetBounds(nextLabel.X, nextLabel.Y, nextLabel.Width, nextLabel.Height);
            _nextBoard.SetBounds(nextBoard.X, nextBoard.Y, nextBoard.Width, nextBoard.Height);
        }

        /// <summary>
        /// Does nothing until the chrome is ready or while the client area is under 80 pixels on
        /// either side. Everything from the top row down is placed first, then status, note,
        /// buttons and message from the bottom up.
        /// </summary>
        void LayoutChrome()
        {
            if (!_chromeReady) return;
            int width = ClientSize.Width;
            int height = ClientSize.Height;
            if (width < 80 || height < 80) return;
            int margin = 12;
            var load = PresenterLoadBars.Measure(_loadBars.Font);
            var top = PresenterTopRow.Place(new PresenterTopRowInput(
                width, FullTextWidth(_title), FullTextWidth(_displayLabel),
                FullTextWidth(_stageLabel), ButtonWidth(_stageToggle), ButtonWidth(_stageLayout),
                load.Width, load.Height));
            _title.Bounds = top.Title;
            _displayLabel.AutoEllipsis = false;
            _displayLabel.Bounds = top.ProjectorLabel;
            _displays.Bounds = top.ProjectorCombo;
            _stageLabel.AutoEllipsis = false;
            _stageLabel.Bounds = top.StageLabel;
            _stageDisplays.Bounds = top.StageCombo;
            _stageToggle.Bounds = top.ShowStage;
            _stageLayout.Bounds = top.CloseStage;
            _loadBars.SetBounds(top.Bars.X, top.Bars.Y, top.Bars.Width, top.Bars.Height);
            _loadBars.BringToFront();
            int nextTop = top.NextTop;
            // Each visible note is wrapped to the inner width and pushes the content below it down
            // by its height plus 8.
            if (_missing.Visible)
            {
                int useWidth = width - margin * 2;
                var size = Wrapped(_missing.Text, _missing.Font, useWidth);
                _missing.SetBounds(margin, nextTop, useWidth, size.Height + 8);
                nextTop = _missing.Bottom + 8;
            }
            if (_windowNote.Visible)
            {
                int useWidth = width - margin * 2;
                var size = Wrapped(_windowNote.Text, _windowNote.Font,
                    Math.Max(40, useWidth - _windowNote.Padding.Horizontal));
                _windowNote.SetBounds(margin, nextTop, useWidth, size.Height + _windowNote.Padding.Vertical + 8);
                nextTop = _windowNote.Bottom + 8;
            }
            if (_stageMissing.Visible)
            {
                int useWidth = width - margin * 2;
                var size = Wrapped(_stageMissing.Text, _stageMissing.Font, useWidth);
                _stageMissing.SetBounds(margin, nextTop, useWidth, size.Height + 8);
                nextTop = _stageMissing.Bottom + 8;
            }
            int inner = width - margin * 2;
            nextTop = PlaceLiveButtons(margin, nextTop, inner);
            // The follow strip is placed in both cases, but 116 pixels are set aside only while it
            // is open.
            if (_followStripOpen)
            {
                PlaceFollowStrip(margin, nextTop, inner);
                nextTop += 116;
            }
            else PlaceFollowStrip(margin, nextTop, inner);
            int messageBand = MessageBand(inner);
            int buttonBand = ButtonBand(inner);
            string statusText = string.IsNullOrWhiteSpace(_status.Text) ? " " : _status.Text;
            var statusSize = Wrapped(statusText, _status.Font,
                Math.Max(40, inner - _status.Padding.Horizontal));
            int statusHeight = statusSize.Height + _status.Padding.Vertical + 8;
            int backgroundBand = _backgroundNote.Visible && _backgroundNote.Text.Length > 0 ? 36 : 0;
            // Worked example: a height of 800, a margin of 12 and a status height of 40 give
            // statusTop 748. With the 36-pixel note and a 44-pixel button band, buttonsTop is 748
            // − 36 − 8 − 44 = 660, and a 44-pixel message band gives messageTop 608.
            int statusTop = height - margin - statusHeight;
            if (backgroundBand > 0)
            {
                _backgroundNote.SetBounds(margin, statusTop - backgroundBand, inner, backgroundBand - 4);
                _backgroundNote.BringToFront();
            }
            else _backgroundNote.SetBounds(0, 0, 0, 0);
            int buttonsTop = statusTop - backgroundBand - 8 - buttonBand;
            int messageTop = buttonsTop - 8 - messageBand;
            PlaceMessage(margin, messageTop, inner);
            PlaceButtons(margin, buttonsTop, inner);
            _status.SetBounds(margin, statusTop, inner, statusHeight);

            int bodyTop = nextTop;
            // The body gets the space between the top content and the message band, but never less
            // than 120 pixels, so in a short window it can run into the message band.
            int bodyHeight = Math.Max(120, messageTop - 8 - bodyTop);
            // An order width that is not positive is passed to PresenterDesk.Place as 0.
            int orderWidth = _orderColumnWidth > 0
                ? PresenterOrderWidth.Choose(_orderColumnWidth, inner, 8, 280)
                : 0;
            var desk = PresenterDesk.Place(margin, bodyTop, inner, bodyHeight, orderWidth);
            // The change test is made before SetBounds. Fit, the second grid placement and the
            // hint refresh run only when the order list's bounds really changed.
            bool fitReset = _order.Left != desk.Order.X || _order.Top != desk.Order.Y
                || _order.Width != desk.Order.Width || _order.Height != desk.Order.Height;
            _order.SetBounds(desk.Order.X, desk.Order.Y, desk.Order.Width, desk.Order.Height);
            // The 8-pixel splitter sits against the right edge of the order list and spans the
            // body height.
            _splitter.SetBounds(desk.Order.Right, bodyTop, 8, bodyHeight);
            _splitter.BringToFront();
            _slideWell.SetBounds(desk.Slides.X, desk.Slides.Y, desk.Slides.Width, desk.Slides.Height);
            _slideHint.SetBounds(8, 8, Math.Max(40, desk.Slides.Width - 16), 48);
            _slideHint.Visible = _order.SlideRowsShown == 0;
            _order.PlaceSlideGrid();
            PlacePreviews(desk.PreviewColumn.X, desk.PreviewColumn.Y,
                desk.PreviewColumn.Width, desk.PreviewColumn.Height);
            if (fitReset)
            {
                _order.Fit(desk.Order.Width, desk.Order.Height);
                _order.PlaceSlideGrid();
                _slideHint.Visible = _order.SlideRowsShown == 0;
            }
        }

        /// <summary>
        /// Sizes the live sign from its image aspect ratio at a height of 48, capped so that at
        /// least 56 pixels remain for the toolbar, but never narrower than 48. Number boxes and
        /// combo boxes are marked to fill space, and the override label is marked apart. Returns
        /// the toolbar's bottom edge.
        /// </summary>
        int PlaceLiveButtons(int left, int top, int inner)
        {
            int signWidth = 0;
            if (_liveSign.Visible)
            {
                signWidth = LiveSignWidth(48);
                int maximum = Math.Max(0, inner - 48 - 8);
                if (signWidth > maximum) signWidth = Math.Max(48, maximum);
            }
            var controls = LiveControls();
            var pieces = new PresenterToolbarPiece[controls.Count];
            for (int index = 0; index < controls.Count; index++)
            {
                var item = controls[index];
                bool filling = item.Control is NumericUpDown || item.Control is ComboBox;
                bool facing = item.Control == _overrideLabel;
                pieces[index] = new PresenterToolbarPiece(Math.Max(1, item.Width), facing, filling);
            }
            var layout = PresenterLiveToolbar.Place(left, top, inner, signWidth, pieces);
            for (int index = 0; index < controls.Count; index++)
            {
                controls[index].Control.Bounds = layout.Pieces[index];
            }
            if (signWidth > 0)
            {
                _liveSign.Bounds = layout.Sign;
                _liveSign.BringToFront();
            }
            else _liveSign.SetBounds(0, 0, 0, 0);
            // The drop-down list is kept at least as wide as the box, so long override names still
            // fit.
            _overrideMode.DropDownWidth = Math.Max(_overrideMode.Width, OverrideWidth());
            return layout.Bottom;
        }

        /// <summary>
        /// Returns the height times the image's aspect ratio, but at least the height. For example,
        /// a 300×100 image at a height of 48 gives 144. An image with a zero side gives four times
        /// the height.
        /// </summary>
        int LiveSignWidth(int height)
        {
            var image = _liveSign.Image ?? global::PrineZo.Properties.Resources.Live;
            if (image.Width < 1 || image.Height < 1) return height * 4;
            return Math.Max(height, (int)Math.Round(height * ((double)image.Width / image.Height)));
        }

        int PlaceStageMonitorRow(int top)
        {
            return PlaceMonitorRow(_stageLabel, _stageDisplays, _stageToggle, top);
        }

        /// <summary>
        /// The label is as wide as its text plus 16 and the combo takes what remains. If that is
        /// under 140 and a button exists, the combo moves to its own full-width line under the
        /// label and button. For example, a width of 500, a label of 120 and a button of 200 leave
        /// 500 − 12 − 120 − 16 − 200 − 12 = 140, which still fits on one line.
        /// </summary>
        int PlaceMonitorRow(Label label, ComboBox combo, RockPillButton button, int top)
        {
            int margin = 12;
            int width = ClientSize.Width;
            int labelWidth = TextRenderer.MeasureText(label.Text, label.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix).Width + 16;
            int buttonWidth = button == null ? 0 : ButtonWidth(button);
            int gap = button == null ? 8 : 16;
            int comboWidth = width - margin - labelWidth - gap - buttonWidth - margin;
            if (comboWidth < 140 && button != null)
            {
                label.SetBounds(margin, top + 6, labelWidth, 32);
                button.SetBounds(margin + labelWidth + 8, top, buttonWidth, 44);
                int next = Math.Max(label.Bottom, button.Bottom) + 8;
                combo.SetBounds(margin, next, Math.Max(140, width - margin * 2), 32);
                return combo.Bottom + 8;
            }
            label.SetBounds(margin, top + 6, labelWidth, 32);
            combo.SetBounds(margin + labelWidth + 8, top + 6, Math.Max(140, comboWidth), 32);
            if (button != null) button.SetBounds(combo.Right + 8, top, buttonWidth, 44);
            return top + 44 + 8;
        }

        /// <summary>
        /// Uses the same test as PlaceMessage: 44 pixels when the buttons fit beside the box,
        /// otherwise 36 + 8 + 44 = 88. The two methods must agree, or the message row overlaps the
        /// buttons.
        /// </summary>
        int MessageBand(int inner)
        {
            int row = 36;
            int buttons = MessageButtonWidth();
            if (buttons + 8 < inner) return Math.Max(row, 44);
            return row + 8 + 44;
        }

        int MessageButtonWidth()
        {
            return ButtonWidth(_showMessage) + 8 + ButtonWidth(_clearMessage);
        }

        void PlaceMessage(int left, int top, int inner)
        {
            int showWidth = ButtonWidth(_showMessage);
            int clearWidth = ButtonWidth(_clearMessage);
            int buttons = showWidth + 8 + clearWidth;
            if (buttons + 8 < inner)
            {
                int boxWidth = inner - buttons - 8;
                _messageBox.SetBounds(left, top + 4, Math.Max(80, boxWidth), 36);
                _showMessage.SetBounds(_messageBox.Right + 8, top, showWidth, 44);
                _clearMessage.SetBounds(_showMessage.Right + 8, top, clearWidth, 44);
                return;
            }
            _messageBox.SetBounds(left, top, inner, 36);
            _showMessage.SetBounds(left, _messageBox.Bottom + 8, showWidth, 44);
            _clearMessage.SetBounds(_showMessage.Right + 8, _messageBox.Bottom + 8, clearWidth, 44);
        }

        /// <summary>
        /// Counts rows by the same wrapping rule as PlaceButtons, with room kept for the Close
        /// button. For example, with a limit of 500 and buttons 120 wide, the running widths are
        /// 128, 256 and 384, and the fourth button would reach 504, so it wraps.
        /// </summary>
        int ButtonBand(int inner)
        {
            int height = 44;
            int gap = 8;
            int closeWidth = ButtonWidth(_close);
            int rightMargin = Math.Max(80, inner - closeWidth - gap);
            int rows = 1;
            int rowWidth = 0;
            foreach (var button in FlowButtons())
            {
                int buttonWidth = ButtonWidth(button);
                if (rowWidth > 0 && rowWidth + buttonWidth > rightMargin)
                {
                    rows++;
                    rowWidth = 0;
                }
                rowWidth += buttonWidth + gap;
            }
            return rows * height + (rows - 1) * gap;
        }

        void PlaceButtons(int left, int top, int inner)
        {
            int height = 44;
            int gap = 8;
            int closeWidth = ButtonWidth(_close);
            // Here the limit is an absolute position from left, while ButtonBand counts relative
            // widths; the two give the same breaks.
            int rightMargin = left + Math.Max(80, inner - closeWidth - gap);
            int x = left;
            int y = top;
            foreach (var button in FlowButtons())
            {
                int width = ButtonWidth(button);
                if (x > left && x + width > rightMargin)
                {
                    x = left;
                    y += height + gap;
                }
                button.SetBounds(x, y, width, height);
                x += width + gap;
            }
            // Close is right-aligned on the last row of the flow.
            _close.SetBounds(left + inner - closeWidth, y, closeWidth, height);
        }

        RockPillButton[] FlowButtons()
        {
            return new[]
            {
                _previous, _next, _black, _clear, _fadeBlack, _fadeWhite, _fallback,
                _editFallback
            };
        }

        /// <summary>
        /// Adds 36 pixels of padding to the single-line text width, with a minimum of 108.
        /// </summary>
        static int ButtonWidth(Control button)
        {
            var size = TextRenderer.MeasureText(button.Text, button.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
            return Math.Max(108, size.Width + 36);
        }

        static int FullTextWidth(Control control)
        {
            var size = TextRenderer.MeasureText(control.Text, control.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
            return Math.Max(1, size.Width + 8);
        }

        /// <summary>
        /// Measures the text with word wrapping at the given width and no height limit; the
        /// returned height is used for the wrapped notes and the status.
        /// </summary>
        static Size Wrapped(string text, Font font, int width)
        {
            return TextRenderer.MeasureText(text, font, new Size(Math.Max(1, width), int.MaxValue),
                TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
        }
    }
}
