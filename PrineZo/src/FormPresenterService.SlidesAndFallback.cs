using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    internal sealed partial class FormPresenterService : Form, IPresenterSurface
    {
        /// <summary>Where the cue moved. A negative item index is the service's own state and gets
        /// a sentence rather than an item name.</summary>
        private void OnSlideChanged(object sender, PresenterSlideEventArgs args)
        {
            // A negative ItemIndex takes the first branch; any index at or past _lines.Count takes
            // neither, so neither the order list nor _shownItem changes for it.
            PresenterCue now = args.Current;

            if (now.ItemIndex < 0)
            {
                _order.ClearLive();
                // -2 matches no real item, so the first cue on any item afterwards counts as
                // changed in the comparison below.
                _shownItem = -2;
            }
            else if (now.ItemIndex < _lines.Count)
            {
                // _syncing stays raised while the list is moved to follow the live cue, and is
                // lowered again before the status and monitors are refreshed.
                _syncing = true;
                if (ScreenCheckSession.IsActive) _order.Choose(now.ItemIndex);
                else
                {
                    // An item counts as changed only when the cue moves to a different item;
                    // moving between slides of one item leaves it false.
                    bool changed = now.ItemIndex != _shownItem;
                    _shownItem = now.ItemIndex;
                    // A fold requested by _foldOnShow is honoured once and then cleared, so the
                    // first reveal of a new item only counts as a full-slide reveal when no fold
                    // was asked for.
                    bool wasFullSlideReveal = changed && !_foldOnShow;
                    _foldOnShow = false;
                    _order.FollowLive(now.ItemIndex, now.SlideIndex, wasFullSlideReveal);
                    // An item that is already open but shows a different number of slide rows than
                    // it now has is opened again, so its rows match the slides.
                    if (_order.ExpandedIndex == now.ItemIndex
                        && _order.SlideRowsShown != Faces(now.ItemIndex).Count)
                        OpenSlides(now.ItemIndex);
                }
                _syncing = false;
            }

            // The last item has no item after it, so the index + 1 bound check keeps the priming
            // from reading past the list.
            if (!ScreenCheckSession.IsActive && _onAir && now.ItemIndex >= 0
                && now.ItemIndex + 1 < _lines.Count)
            {
                // A missing model is read as an empty one, so a null model simply fails the
                // countdown test instead of throwing.
                WorshipPreviewModel current = _lines[now.ItemIndex].Model
                                              ?? new WorshipPreviewModel();
                // Only a countdown item primes the next item on the output ahead of time.
                if (current.Mode == "countdown")
                    LiveOutput?.PrimeNext(_lines[now.ItemIndex + 1].Model);
            }

            // The lines are prepended in order, so a cover note ends up above the section name,
            // which sits above the cue text.
            string text = StatusText(args);
            string section = LiveOutput?.CurrentSection ?? string.Empty;
            if (section.Length > 0) text = section + "\r\n" + text;
            // A fade, white or the fallback picture has no cue behind it, so the readout names it.
            if (_fading) text = Strings.Get("Presenter_StatusFading") + "\r\n" + text;
            else if (_whiteHeld) text = Strings.Get("Presenter_StatusWhite") + "\r\n" + text;
            else if (_fallbackOn) text = Strings.Get("Presenter_StatusFallback") + "\r\n" + text;
            // While slides are being updated the cue text is not shown at all, but _lastCue and
            // the monitors below are still brought up to date.
            _status.Text = _updatingSlides ? Strings.Get("Presenter_UpdatingSlides") : text;

            // _lastCue is kept so that dropping the fallback picture or a background arriving can
            // repaint the monitors without waiting for a new cue.
            _lastCue = args;
            RememberFollowPlace(args.Current);
            RefreshMonitors(args);
            SyncFollow();
            LayoutChrome();
        }

        /// <summary>The NEXT strip, worded from the cue's own state rather than the item index.</summary>
        private string StatusText(PresenterSlideEventArgs args)
        {
            PresenterCue cue = args.Current;
            // A negative index is the service's own hold state, and its wording depends only on
            // how many items the plan has.
            if (cue.ItemIndex < 0)
                return Strings.Get(PresenterHoldStatus.Key(_lines.Count));

            // SlideCount is floored at 1, so a cue that reports 0 slides reads "slide 1 of 1"
            // rather than "of 0"; SlideIndex is shown 1-based, so index 2 reads as slide 3.
            string where = cue.SlidesReady
                ? string.Format(CultureInfo.CurrentCulture, Strings.Get("Presenter_StatusSlide"),
                    cue.Title, cue.SlideIndex + 1, Math.Max(1, cue.SlideCount))
                : cue.Title + "\r\n" + Strings.Get("Presenter_StatusOpening");
            // Black and clear are checked before readiness and return early, so no NEXT line is
            // shown while either is up.
            if (cue.Black) return Strings.Get("Presenter_StatusBlack") + "\r\n" + where;
            if (cue.Cleared) return Strings.Get("Presenter_StatusClear") + "\r\n" + where;
            if (!cue.SlidesReady) return where;

            // When the cue has no next entry, the end-of-service wording is shown instead.
            string next = Strings.Get("Presenter_StatusEnd");
            if (args.Next != null)
                next = args.Next.SlidesReady
                    ? string.Format(CultureInfo.CurrentCulture, Strings.Get("Presenter_StatusNextSlide"),
                        args.Next.Title, args.Next.SlideIndex + 1, Math.Max(1, args.Next.SlideCount))
                    : string.Format(CultureInfo.CurrentCulture, Strings.Get("Presenter_StatusNext"),
                        args.Next.Title);
            return where + "\r\n" + next;
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            // The open slide list is rebuilt so its rows and thumbnails are drawn at the new DPI.
            int open = _order.ExpandedIndex;
            // A negative ExpandedIndex means no slide list is open, so there is nothing to
            // rebuild.
            if (open >= 0) OpenSlides(open);
            LayoutChrome();
        }

        // ------------------------------------------------------------------ the slides of one item

        private void OpenSlides(int index)
        {
            OpenSlides(index, true);
        }

        /// <summary>Opens an item's slide list.</summary>
        /// <param name="fromOutput">True when the live output's own slide texts may be used for the
        /// item it is showing.</param>
        private void OpenSlides(int index, bool fromOutput)
        {
            // Every request bumps the counter and a reply is applied only if it is still the latest,
            // so a slower request never repaints the list over a newer one.
            int request = ++_slideRequest;
            // An index outside the plan empties the list, but it still took a request number
            // above, so any older reply still in flight is dropped.
            if (index < 0 || index >= _lines.Count)
            {
                _order.ClearShownSlides();
                return;
            }
            _order.PrepareShownSlides();
            List<PresenterSlideFace> faces;
            // Building the faces can read PowerPoint or PDF files from disk, so a failure is
            // logged and the list is emptied instead of letting the exception escape.
            try { faces = Faces(index, fromOutput); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Presenter slides could not be listed for item "
                    + index.ToString(CultureInfo.InvariantCulture) + ". " + ex.Message);
                // The list is only emptied if no newer request has started meanwhile.
                if (request == _slideRequest) _order.ClearShownSlides();
                return;
            }
            // A superseded reply never repaints. Disposal wins too.
            if (request != _slideRequest || IsDisposed) return;
            // An empty result clears the list instead of leaving rows from an earlier item.
            if (faces.Count == 0) { _order.ClearShownSlides(); return; }

            List<string> labels = new List<string>(faces.Count);
            foreach (PresenterSlideFace face in faces) labels.Add(face.Label);
            _order.ShowSlides(index, labels);

            // The wave is captured right after ShowSlides so that each thumbnail is tagged with
            // the list it was requested for.
            int wave = _order.SlideWave;
            // The DPI is floored at 96, so the thumbnail cells are never smaller than their 96-DPI
            // size.
            int dpi = Math.Max(DeviceDpi, 96);
            // The grid size is derived from a 486 x 270 base cell, a 16:9 ratio, scaled for the
            // screen DPI.
            Size cell = PresenterSlideThumbs.GridPixels(486, 270, dpi);
            PresenterSlideThumbs.Request(wave, index, faces, cell.Width, cell.Height, dpi,
                (readyWave, readyItem, readySlide, image) =>
                {
                    // Delivered off the UI thread, so hop before touching a cell. The window can
                    // close between the hop and the delivery.
                    if (IsDisposed || !IsHandleCreated) return;
                    try
                    {
                        // BeginInvoke throws InvalidOperationException if the handle goes away
                        // after the check above; the catch below swallows that so a late thumbnail
                        // is simply dropped.
                        BeginInvoke((Action)(() =>
                        {
                            // The request is checked again on the UI thread, because a newer
                            // OpenSlides call may have started while this thumbnail was being
                            // drawn.
                            if (!IsDisposed && request == _slideRequest)
                                _order.SetSlideThumb(readyWave, readyItem, readySlide, image);
                        }));
                    }
                    catch (InvalidOperationException) { }
                });
        }

        /// <summary>True while keyboard focus is somewhere inside the order list.</summary>
        private bool OrderListFocused()
        {
            // The walk goes up the parent chain, so focus on any child nested inside _order also
            // counts as inside the list.
            for (Control c = ActiveControl; c != null; c = c.Parent)
                if (ReferenceEquals(c, _order)) return true;
            return false;
        }

        /// <summary>One element per slide the item can display.</summary>
        /// <param name="fromOutput">
        /// True when the live output's own texts and slide count may be used for the item it is showing.
        /// </param>
        private List<PresenterSlideFace> Faces(int index, bool fromOutput = true)
        {
            if (index < 0 || index >= _lines.Count) return new List<PresenterSlideFace>();

            PresenterLine line = _lines[index];
            WorshipPreviewModel model = line.Model ?? new WorshipPreviewModel();
            string songText = (model.SlideBody ?? string.Empty).Trim();
            // When the slide body is blank after trimming, the message is used as the text
            // instead.
            if (songText.Length == 0) songText = model.Message ?? string.Empty;
            bool textLines = songText.Length > 0
                && (model.Mode == "lyrics" || model.Mode == "scripture" || line.Kind == "song");
            // The output's own slide texts are used only for the item the program is on, and only
            // once the output reports its slides ready, so the list shows what is actually on
            // screen.
            if (fromOutput && LiveOutput != null && _program != null
                && _program.ItemIndex == index && LiveOutput.SlidesReady)
            {
                IReadOnlyList<string> texts = LiveOutput.TextSlides;
                if (texts.Count > 0 && (textLines
                    || model.Mode == "lyrics" || model.Mode == "scripture"))
                    return WordFaces(model, texts);
                // A deck the output has read only takes over when it has more than one page;
                // otherwise the count comes from the file below.
                int runCount = LiveOutput.SlideCount;
                // the output read the deck itself - one face per page
                if (runCount > 1
                    && (model.Mode == "slides" || model.Mode == "pdf"))
                    return NumberedFaces(model, runCount);
            }
            if (textLines)
            {
                IReadOnlyList<WorshipSlidePage> pages = model.Mode == "scripture"
                    ? WorshipSlideText.SplitScripture(songText, model.Look)
                    : WorshipSlideText.SplitSong(model.Title, songText, model.Look);
                // If splitting yields no pages, the item falls through to numbered faces instead
                // of returning an empty list.
                if (pages.Count > 0) return WordFaces(model, pages);
            }
            int count = DeckCount(model);
            // At least one face is always returned, so an item is never shown with no slide rows.
            return NumberedFaces(model, Math.Max(1, count));
        }

        private static List<PresenterSlideFace> WordFaces(WorshipPreviewModel model,
            IReadOnlyList<WorshipSlidePage> pages)
        {
            string caption = model.Mode == "scripture" ? ScriptureCaption(model) : string.Empty;
            SongCreditStyle credits = SongCreditStyle.Merge(model.Look?.Credit,
                WorshipSlideDefaults.LoadCredit());
            SongCreditDisplay display = CreditDisplay(model);
            // Only the first sung page gets showHere, which lets SongCredits place a credit on
            // that single card.
            int first = SongCredits.FirstSungIndex(pages);
            List<PresenterSlideFace> faces = new List<PresenterSlideFace>(pages.Count);
            for (int i = 0; i < pages.Count; i++)
            {
                WorshipSlidePage p = pages[i];
                string section = (p.Section ?? string.Empty).Trim();
                string name = section.Length > 0 ? section : FirstLine(p.Body);
                faces.Add(Face(model, i, name, p.Body ?? string.Empty, caption, section,
                    credits, p.LyricFree, display, i == first));
            }
            return faces;
        }

        /// <summary>The same faces built from the output's per-slide text; section labels and
        /// lyric-free marks come from the item's own split text where a page lines up.</summary>
        private static List<PresenterSlideFace> WordFaces(WorshipPreviewModel model,
            IReadOnlyList<string> bodies)
        {
            string songText = (model.SlideBody ?? string.Empty).Trim();
            if (songText.Length == 0) songText = model.Message ?? string.Empty;
            IReadOnlyList<WorshipSlidePage> reference = model.Mode == "scripture"
                ? WorshipSlideText.SplitScripture(songText, model.Look)
                : WorshipSlideText.SplitSong(model.Title, songText, model.Look);
            string caption = model.Mode == "scripture" ? ScriptureCaption(model) : string.Empty;
            SongCreditStyle credits = SongCreditStyle.Merge(model.Look?.Credit,
                WorshipSlideDefaults.LoadCredit());
            SongCreditDisplay display = CreditDisplay(model);
            // The output's bodies may differ in number from the item's own split pages, so the
            // section labels and lyric-free marks below are taken by position and only where a
            // page exists.
            int first = FirstSungBody(bodies, reference);
            List<PresenterSlideFace> faces = new List<PresenterSlideFace>(bodies.Count);
            for (int i = 0; i < bodies.Count; i++)
            {
                bool lyricFree = i < reference.Count && reference[i].LyricFree;
                string section = i < reference.Count
                    ? (reference[i].Section ?? string.Empty).Trim()
                    : string.Empty;
                string body = bodies[i] ?? string.Empty;
                string name = section.Length > 0 ? section : FirstLine(body);
                faces.Add(Face(model, i, name, body, caption, section,
                    credits, lyricFree, display, i == first));
            }
            return faces;
        }

        private static SongCreditDisplay CreditDisplay(WorshipPreviewModel model)
        {
            // Only lyrics items use the saved credit display setting; every other mode uses
            // SongCreditDisplay.Today.
            return string.Equals(model.Mode, "lyrics", StringComparison.OrdinalIgnoreCase)
                ? WorshipSlideDefaults.LoadDisplay()
                : SongCreditDisplay.Today;
        }

        /// <summary>One slide's face - its label, body, credit placement and look.</summary>
        private static PresenterSlideFace Face(WorshipPreviewModel model, int slide, string name,
            string body, string caption, string section, SongCreditStyle credits,
            bool lyricFree = false, SongCreditDisplay display = null, bool showHere = true)
        {
            // A slide is labelled with its name only when it is word-based, has a name, and has a
            // body or is marked lyric-free; any other slide falls back to "Slide N".
            bool sungSlide = (model.Mode == "lyrics" || model.Mode == "scripture"
                              || model.Kind == "song")
                             && name.Length > 0 && (body.Length > 0 || lyricFree);
            string label = sungSlide
                ? (slide + 1).ToString(CultureInfo.CurrentCulture) + "   " + name
                : string.Format(CultureInfo.CurrentCulture, Strings.Get("Presenter_SlideN"), slide + 1);
            SongCreditChoice credit = SongCredits.Choose(model, section, body, credits,
                lyricFree, display, showHere);
            return new PresenterSlideFace
            {
                Slide = slide,
                Label = label,
                Body = body,
                Caption = caption,
                Section = section ?? string.Empty,
                LyricFree = lyricFree,
                Credit = credit.Drawn,
                CreditSlot = credit.Slot,
                HoldCreditKey = credit.HoldKey,
                Credits = credits,
                Look = HymnalCards.PaintLook(model.Look, section),
                Mode = model.Mode ?? string.Empty,
                Path = model.Path ?? string.Empty,
                DeckPath = model.TimingPath ?? string.Empty
            };
        }

        /// <summary>The index of the first sung card among the bodies, or -1 when there is none.</summary>
        private static int FirstSungBody(IReadOnlyList<string> bodies, IReadOnlyList<WorshipSlidePage> pages)
        {
            for (int i = 0; i < bodies.Count; i++)
            {
                bool free = i < pages.Count && pages[i].LyricFree;
                string section = i < pages.Count ? pages[i].Section : string.Empty;
                if (SongCredits.IsSungCard(section, bodies[i], free)) return i;
            }
            return -1;
        }

        /// <summary>Decks without text to split get simply numbered faces that keep a mode and path
        /// so the surfaces can show the real deck frames underneath.</summary>
        private static List<PresenterSlideFace> NumberedFaces(WorshipPreviewModel model, int count)
        {
            // The count is floored at 1 again here, so a caller passing 0 still gets one face.
            int total = Math.Max(1, count);
            List<PresenterSlideFace> faces = new List<PresenterSlideFace>(total);
            for (int i = 0; i < total; i++)
            {
                faces.Add(new PresenterSlideFace
                {
                    Slide = i,
                    Label = string.Format(CultureInfo.CurrentCulture, Strings.Get("Presenter_SlideN"), i + 1),
                    Body = string.Equals(model.Mode, "fade", StringComparison.Ordinal)
                        ? (model.Message ?? string.Empty)
                        : string.Empty,
                    Mode = model.Mode ?? string.Empty,
                    Path = model.Path ?? string.Empty,
                    DeckPath = model.TimingPath ?? string.Empty
                });
            }
            return faces;
        }

        /// <summary>How many slides a deck actually has, counted from the PowerPoint or PDF file
        /// itself; 1 when neither can be read.</summary>
        private static int DeckCount(WorshipPreviewModel model)
        {
            // The TimingPath is preferred for the PowerPoint file, with Path used only when
            // TimingPath does not end in .pptx.
            string pptx = (model.TimingPath ?? string.Empty).Trim();
            if (!pptx.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase))
            {
                string path = model.Path ?? string.Empty;
                pptx = path.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) ? path : string.Empty;
            }
            if (pptx.Length > 0 && File.Exists(pptx))
            {
                try
                {
                    PptxDeckTiming deck = PptxDeckTiming.Read(pptx);
                    // A deck that reads but reports no slides falls through to the PDF check
                    // instead of returning 0.
                    if (deck.Slides.Count > 0) return deck.Slides.Count;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("Could not count the PowerPoint slides. " + ex.Message);
                }
            }

            // The PDF is only looked for in Path, never in TimingPath.
            string pdf = (model.Path ?? string.Empty).EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                ? model.Path : string.Empty;
            if (pdf.Length > 0 && File.Exists(pdf))
            {
                try
                {
                    using (PdfiumViewer.PdfDocument doc = PdfiumViewer.PdfDocument.Load(pdf))
                        if (doc.PageCount > 0) return doc.PageCount;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("Could not count the PDF pages. " + ex.Message);
                }
            }

            // 1 is the floor used when neither file can be found or read.
            return 1;
        }

        private static string ScriptureCaption(WorshipPreviewModel model)
        {
            string verse = (model.Title ?? string.Empty).Trim();
            string translation = (model.Detail ?? string.Empty).Trim();
            if (verse.Length == 0) return translation;
            // A verse with a translation joins as "John 3:16  ·  NIV"; if either part is empty,
            // only the other is returned.
            return translation.Length == 0 ? verse : verse + "  ·  " + translation;
        }

        private static string FirstLine(string text)
        {
            // Line endings are first normalized to \n, so CRLF, CR-only and LF text all split into
            // the same lines.
            string normalized = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
            foreach (string line in normalized.Split('\n'))
            {
                string t = line.Trim();
                if (t.Length > 0) return t;
            }
            // Text with only blank lines gets the "Slide 1" label instead of an empty name.
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Presenter_SlideN"), 1);
        }

        // ------------------------------------------------------------------ controls

        private string FallbackPath()
        {
            string folder = Path.GetDirectoryName(_choicePath);
            // The fallback file is kept next to the choice file when that has a folder, and at the
            // store's default path otherwise.
            return string.IsNullOrEmpty(folder)
                ? PresenterFallbackStore.DefaultPath
                : Path.Combine(folder, "presenter-fallback.json");
        }

        /// <summary>The chosen fade length in milliseconds, kept within the allowed range.</summary>
        private int FadeMilliseconds()
        {
            // The seconds are rounded half away from zero to whole milliseconds, then clamped; 1.5
            // s gives 1500.
            return PresenterFade.Clamp((int)Math.Round(_fadeSeconds.Value * 1000, MidpointRounding.AwayFromZero));
        }

        private void RememberFadeLength()
        {
            _fallbackSlide.FadeMilliseconds = FadeMilliseconds();
            PresenterFallbackStore.Save(_fallbackSlide, FallbackPath());
        }

        private void StepNext()
        {
            NoteOperatorOverride();
            LeaveOperatorCover();
            _program?.Next();
        }

        private void TakePreviewLive()
        {
            // The "complete" state is passed along so that PresenterPreviewGoLive can decide what
            // go-live means after the plan has finished.
            bool complete = string.Equals(_followStateKey, "complete",
                StringComparison.Ordinal);
            PresenterPreviewGoLive.Decision decision = PresenterPreviewGoLive.Choose(_onAir,
                _previewItem, _previewSlide, _lines.Count, complete);
            // A decision that is neither Start nor a stop falls through to stepping to the next
            // slide.
            if (!decision.Act || _program == null) return;
            if (decision.Start)
            {
                GoLive(decision.Item, decision.Slide, false);
                return;
            }

            StepNext();
        }

        private void StepPrevious()
        {
            NoteOperatorOverride();
            LeaveOperatorCover();
            _program?.Previous();
        }

        /// <summary>Bringing a slide back must never leave a fade, white or the fallback picture up,
        /// so every cover is dropped on the output, the live board and the stage.</summary>
        private void LeaveOperatorCover()
        {
            _fading = false;
            _fadeReveal = false;
            _whiteHeld = false;
            _fallbackOn = false;
            if (_output != null && !_output.IsDisposed)
            {
                _output.CancelFade();
                _output.ShowWhite(false);
            }
            ClearFallbackPaint();
            // The board and stage are cleared even when the output is gone, so no surface keeps
            // showing a cover.
            _liveBoard.ClearVeil();
            if (_stage != null && !_stage.IsDisposed) _stage.CancelColorFade();
        }

        /// <summary>
        /// One press starts, the next reverses. A black program or a fade already going to black
        /// is faded back up instead.
        /// </summary>
        private void FadeBlack()
        {
            if (!CanFade()) return;
            // A black program, or a fade already heading to black, makes this press reveal instead
            // of fade out.
            bool toBlack = (_program?.IsBlack ?? false)
                || (_fading && !_fadeReveal && _fadeColor.ToArgb() == Color.Black.ToArgb());
            _fallbackOn = false;
            _whiteHeld = false;
            ClearFallbackPaint();
            _output?.ShowWhite(false);
            _fadeColor = Color.Black;
            _fadeReveal = toBlack;
            _fading = true;
            _status.Text = Strings.Get("Presenter_StatusFading");
            LayoutChrome();
            // Reversing drops the program's own black for the return to the slide.
            if (toBlack) _program?.ReleaseBlack();
            _output?.FadeCover(Color.Black, FadeMilliseconds(), toBlack);
        }

        /// <summary>One press fades to white, the next reverses; a held white or a fade already going
        /// to white is faded back.</summary>
        private void FadeWhite()
        {
            if (!CanFade()) return;
            // A held white, or a fade already heading to white, makes this press reveal.
            bool toWhite = _whiteHeld
                           || (_fading && !_fadeReveal && _fadeColor.ToArgb() == Color.White.ToArgb());
            _fallbackOn = false;
            ClearFallbackPaint();
            _fadeColor = Color.White;
            _fadeReveal = toWhite;
            _fading = true;
            _whiteHeld = false;
            _status.Text = Strings.Get("Presenter_StatusFading");
            LayoutChrome();
            _program?.ReleaseBlack();
            _output?.ShowWhite(false);
            _output?.FadeCover(Color.White, FadeMilliseconds(), toWhite);
        }

        private bool CanFade()
        {
            if (ScreenCheckSession.IsActive) return false;
            // Fades need a live output window that is on air; otherwise the status says so and
            // nothing changes.
            if (_output == null || _output.IsDisposed || !_onAir)
            {
                _status.Text = Strings.Get("Presenter_FadeNeedLive");
                LayoutChrome();
                return false;
            }
            return true;
        }

        /// <summary>
        /// The fallback picture is a mode - one press shows it in place of the plan, the next puts
        /// the plan back.
        /// </summary>
        private void ToggleFallback()
        {
            if (ScreenCheckSession.IsActive) return;
            if (_output == null || _output.IsDisposed || !_onAir)
            {
                _status.Text = Strings.Get("Presenter_FadeNeedLive");
                LayoutChrome();
                return;
            }

            if (_fallbackOn)
            {
                _fallbackOn = false;
                ClearFallbackPaint();
                // Dropping the fallback repaints from the last cue, because no new cue arrives to
                // do it.
                if (_lastCue != null) RefreshMonitors(_lastCue);
                return;
            }

            _fading = false;
            _whiteHeld = false;
            _program?.ReleaseBlack();
            // Fade and white are cancelled on the output first, so the fallback is not shown under
            // a cover.
            _output.CancelFade();
            _output.ShowWhite(false);
            _fallbackOn = true;
            ShowFallbackNow();

            _status.Text = Strings.Get("Presenter_StatusFallback");
            LayoutChrome();
        }

        private void EditFallback()
        {
            PresenterFallbackSlide fallback = FormPresenterFallback.Ask(this, _fallbackSlide);
            if (fallback == null) return;

            // The current fade length is kept on the new fallback so that saving it does not lose
            // the fade setting.
            fallback.FadeMilliseconds = FadeMilliseconds();
            _fallbackSlide = fallback;
            PresenterFallbackStore.Save(_fallbackSlide, FallbackPath());
            // Switch it off and on again rather than repainting in place, so the screens show what
            // was edited.
            if (_fallbackOn)
            {
                _fallbackOn = false;
                // _fallbackOn was cleared just above, so ToggleFallback takes its show branch, not
                // its hide branch.
                ToggleFallback();
            }
        }

        private void ShowFallbackNow()
        {
            string text = _fallbackSlide.Text.Trim();
            if (text.Length == 0) text = Strings.Get("Presenter_FallbackDefault");
            WorshipSlideLook look = _fallbackSlide.DisplayLook();
            // A background that is a picture or video is passed along, but it is only played as a
            // movie when the file is a video.
            string video = look.BackgroundKind is "picture" or "video"
                ? look.Background
                : string.Empty;
            bool movie = video.Length > 0 && WorshipVideoRules.IsVideoFile(video);
            Image image = movie ? null : LoadFallbackImage();

            if (_output != null && !_output.IsDisposed)
                _output.ShowFallback(true, text, image, video, look);
            if (movie)
            {
                _liveBoard.ShowVideo(video, text, look);
                _nextBoard.ShowVideo(video, text, look);
            }
            else
            {
                _liveBoard.ShowCover(image, text, look);
                _nextBoard.ShowCover(image, text, look);
            }
            if (_stage != null && !_stage.IsDisposed) _stage.ShowFallback(text, image, video, look);
            // Every surface has been handed the image by now, and the local copy is disposed right
            // after.
            image?.Dispose();
        }

        /// <summary>Removes the fallback picture from every surface.</summary>
        private void ClearFallbackPaint()
        {
            _liveBoard.HideMedia();
            _nextBoard.HideMedia();
            if (_output != null && !_output.IsDisposed) _output.ShowFallback(false, null, null);
            if (_stage != null && !_stage.IsDisposed) _stage.HideFallback();
        }

        /// <summary>A copy of the fallback picture, or null when there is none that can be opened.</summary>
        private Image LoadFallbackImage()
        {
            string path = OnlineBackgroundFiles.PreferLocal((_fallbackSlide.ImagePath ?? string.Empty).Trim());
            // Video files are rejected here, because they are played instead of loaded as
            // pictures.
            if (path.Length == 0 || !File.Exists(path) || WorshipVideoRules.IsVideoFile(path)) return null;
            try
            {
                // The image is copied into a new Bitmap so the file is not kept locked after the
                // source is disposed.
                using (Image source = Image.FromFile(path))
                    return new Bitmap(source);
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is OutOfMemoryException)
            {
                SimpleFileLogger.LogWarning("The fallback picture could not be opened. " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Asks for the backgrounds of every item and of the fallback picture to be fetched.
        /// </summary>
        private void QueueBackgroundFetch()
        {
            if (IsDisposed || ScreenCheckSession.IsActive) return;
            List<WorshipPreviewModel> models = new List<WorshipPreviewModel>();
            foreach (PresenterLine line in _lines) if (line?.Model != null) models.Add(line.Model);
            PlanBackgroundFetch.Request(this, PlanBackgroundFetch.CollectModels(models,
                _fallbackSlide.ImagePath), ShowBackgroundStatus, BackgroundArrived);
        }

        /// <summary>Shows the background fetch status, hiding the note when there is nothing to say.</summary>
        private void ShowBackgroundStatus(string text)
        {
            if (IsDisposed) return;
            _backgroundNote.Text = text ?? string.Empty;
            _backgroundNote.Visible = _backgroundNote.Text.Length > 0;
            LayoutChrome();
        }

        private void BackgroundArrived(string localPath)
        {
            if (IsDisposed || string.IsNullOrWhiteSpace(localPath)) return;
            string fileName = Path.GetFileName(localPath);
            // The fallback picture matches either by file name alone or by its local path, and
            // matching moves it onto the downloaded file.
            if (string.Equals(Path.GetFileName(_fallbackSlide.ImagePath ?? string.Empty), fileName,
                    StringComparison.OrdinalIgnoreCase)
                || OnlineBackgroundFiles.PreferLocal(_fallbackSlide.ImagePath) == localPath)
            {
                _fallbackSlide.ImagePath = localPath;
                PresenterFallbackStore.Save(_fallbackSlide, FallbackPath());
                if (_fallbackOn)
                {
                    _fallbackOn = false;
                    ToggleFallback();
                }
            }

            bool showing = false;
            bool changed = false;
            int active = _program?.ItemIndex ?? -1;
            for (int i = 0; i < _lines.Count; i++)
            {
                // A model comes back as a different object only when the download actually changed
                // it; a match also drops that model's cached thumbnails.
                WorshipPreviewModel updated = PlanBackgroundFetch.WithDownloaded(_lines[i].Model, localPath);
                if (updated != null && !ReferenceEquals(updated, _lines[i].Model))
                {
                    PresenterSlideThumbs.Forget(_lines[i].Model);
                    _lines[i] = _lines[i].WithModel(updated);
                    changed = true;
                    if (i == active) showing = true;
                }
            }

            // A download that changed no item and whose file is missing refreshes nothing.
            if (!changed && !File.Exists(localPath)) return;
            if (changed)
            {
                // FillList runs before OpenSlides, so the open slide rows are rebuilt against the
                // updated lines.
                FillList();
                // Rebuild the open slide rows so their backdrops use the downloaded file.
                int open = _order.ExpandedIndex;
                if (open >= 0 && open < _lines.Count) OpenSlides(open);
            }
            // The item on air is reloaded so the outputs show the downloaded background too.
            if (_onAir && showing && _program != null)
                _program.ReloadShowing(ShowingSlide(active));
            else if (_onAir && _lastCue != null)
                RefreshMonitors(_lastCue);
            else ShowStandbyPreview();
        }

        private void ShowIdleMonitors()
        {
            _liveBoard.ShowSolid(Color.Black);
            ShowStandbyPreview();
        }

        /// <summary>A stopped schedule is not cued, so its first item stays visible in preview next
        /// to Take Preview Live.</summary>
        private void ShowStandbyPreview()
        {
            if (_lines.Count == 0)
            {
                ClearSharedNext();
                return;
            }
            // The standby preview always shows item 0, slide 0.
            PublishSharedNext(0, 0);
        }

        /// <summary>Retargets the live and NEXT boards to the cue they now mirror.</summary>
        private void RefreshMonitors(PresenterSlideEventArgs args)
        {
            if (!_onAir)
            {
                _liveBoard.ShowSolid(Color.Black);
                ShowStandbyPreview();
                return;
            }

            // During a fade the live board is left alone and only NEXT is refreshed.
            if (_fading)
            {
                QueueNext(args);
                return;
            }
            if (_whiteHeld) _liveBoard.ShowSolid(Color.White);
            else if (!_fallbackOn)
            {
                if (args.Current.Black || (_program?.IsBlack ?? false)) _liveBoard.ShowSolid(Color.Black);
                else if (args.Current.Cleared || args.Current.ItemIndex < 0) _liveBoard.ShowSolid(Color.Black);
                else if (IsCountdownItem(args.Current.ItemIndex)) MirrorCountdown();
                else QueueFace(_liveBoard, args.Current.ItemIndex, args.Current.SlideIndex, false);
            }
            QueueNext(args);
        }

        /// <summary>NEXT is sourced from the cue's next entry. The fallback picture holds it on its
        /// own paint while it is up.</summary>
        private void QueueNext(PresenterSlideEventArgs args)
        {
            if (_fallbackOn) return;
            if (args.Next == null || args.Next.ItemIndex < 0)
            {
                ClearSharedNext();
                return;
            }
            PublishSharedNext(args.Next.ItemIndex, args.Next.SlideIndex);
        }

        /// <summary>Empties NEXT when there is nothing more to announce.</summary>
        private void ClearSharedNext()
        {
            _previewItem = -1;
            _previewSlide = 0;
            // The unchecked increment lets the counter wrap around instead of overflowing, so any
            // in-flight NEXT paint tagged with the old wave no longer matches.
            _nextWave = unchecked(_nextWave + 1);
            _nextBoard.ShowWords(string.Empty);
            _sharedNextPicture?.Dispose();
            _sharedNextPicture = null;
            if (_stage != null && !_stage.IsDisposed) _stage.ShowNextImage(null);
        }
    }
}
