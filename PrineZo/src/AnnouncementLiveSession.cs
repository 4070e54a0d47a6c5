/*
 * Drives an open announcements deck in PowerPoint through COM. A session opens an existing file or
 * a saved-as copy and reads each slide into an AnnouncementSeenSlide from its tags and text boxes,
 * with picture slides exported for OCR and a vision read. It then writes planned slides back by
 * tagging, deleting, inserting, moving, filling boxes and placing generated pictures. Reads are
 * cached in _cachedRead, which every public method that edits the deck clears. Picture words are
 * kept per slide id for the wrong-slide check that runs before a picture replaces art, and most
 * writes find their slide by SlideIndex through Open rather than by collection slot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
namespace PrineZo;

/// <summary>
/// An open Current Announcements file in PowerPoint. It reads each slide in
/// order, tags the slides it changes, and writes the week's words and
/// pictures onto them.
/// </summary>
public sealed partial class AnnouncementLiveSession
{
    /// <summary>
    /// The PowerPoint application object; BringForward makes it visible and hands its HWND to the
    /// Win32 foreground call.
    /// </summary>
    private readonly Microsoft.Office.Interop.PowerPoint.Application _application;
    /// <summary>
    /// The open deck that every read and write goes through; each public method that edits slides
    /// ends by calling Save on it.
    /// </summary>
    private readonly Presentation _presentation;
    /// <summary>
    /// Handler for PowerPoint's WindowSelectionChange event. ReleaseForm removes this stored
    /// delegate, and removal matches by delegate, so it must be the same instance that was
    /// subscribed.
    /// </summary>
    private readonly EApplication_WindowSelectionChangeEventHandler _selectionChanged;
    /// <summary>
    /// Words that OCR and the vision read found in a slide's picture, keyed by SlideID.
    /// ReadSlidesAsync fills it, WrongPictureOnSlide adds the entry to the slide's words, and
    /// PlaceGeneratedPicture drops the entry once that slide's art has been replaced.
    /// </summary>
    private readonly Dictionary<int, string> _pictureWords;

    /// <summary>Reported when PowerPoint moves to another slide.</summary>
    public event Action<int, int>? SlideSelected;

    /// <summary>Path of the deck.</summary>
    public string DeckPath { get; private set; } = string.Empty;

    /// <summary>Open an existing announcements deck for editing.</summary>
    public static AnnouncementLiveSession? OpenExisting(string path)
    {
        // A blank path or a file that does not exist gives null without starting PowerPoint.
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return null;
        try
        {
            var application = GeneratedDeckBuilder.OpenApplication();
            var presentation = GeneratedDeckBuilder.OpenFile(
                application, path, MsoTriState.msoFalse,
                MsoTriState.msoFalse, MsoTriState.msoTrue);
            // Showing slide 1 is best effort: when the deck has no window, Windows[1] throws, and
            // that must not fail the open.
            try { presentation.Windows[1].View.GotoSlide(1); }
            catch (COMException) { }
            return new AnnouncementLiveSession(application, presentation, path);
        }
        catch (Exception exception)
        {
            // Any failure, COM or not, is logged and turned into null, so callers only need a null
            // check.
            SimpleFileLogger.LogWarning(
                "The announcements PowerPoint could not be opened for editing. " + exception.Message);
            return null;
        }
    }

    /// <summary>
    /// Start a new deck by File ▸ Save As from the prior week's file.
    /// </summary>
    public static AnnouncementLiveSession? OpenSavedAs(string sourcePath, string destinationPath)
    {
        // Both paths are required; a blank one gives null before PowerPoint is touched.
        if (string.IsNullOrWhiteSpace(sourcePath) || string.IsNullOrWhiteSpace(destinationPath))
            return null;
        // Refuses when source and destination name the same file, because the Save below would
        // write over the prior week's deck.
        if (AnnouncementWeekFiles.SameFile(sourcePath, destinationPath))
        {
            SimpleFileLogger.LogWarning(
                "The announcements Save As was refused because it would replace the prior Sunday's file.");
            return null;
        }
        try
        {
            var application = GeneratedDeckBuilder.OpenApplication();
            var presentation = GeneratedDeckBuilder.OpenFile(
                application, sourcePath, MsoTriState.msoFalse,
                MsoTriState.msoFalse, MsoTriState.msoTrue);
            // PowerPoint's Save As: write the new appointed-week file and
            // edit that copy. The prior week's file is never the active one.
            GeneratedDeckBuilder.Save(presentation, destinationPath);
            try { presentation.Windows[1].View.GotoSlide(1); }
            catch (COMException) { }
            // The session records destinationPath, the copy now being edited, not the source it
            // was opened from.
            return new AnnouncementLiveSession(application, presentation, destinationPath);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcements PowerPoint could not be opened for editing. " + exception.Message);
            return null;
        }
    }

    /// <summary>Number of slides now, however PowerPoint last saved the file.</summary>
    public int Count()
    {
        // Zero when PowerPoint fails to answer, which makes every loop bounded by Count() run no
        // times.
        try { return _presentation.Slides.Count; }
        catch (COMException) { return 0; }
    }

    /// <summary>Bring the PowerPoint window forward for editing.</summary>
    public void BringForward()
    {
        try
        {
            // PowerPoint Visible = msoTrue
            _application.Visible = MsoTriState.msoTrue;
            // The application and then the deck's first window are activated, so the deck is in
            // front inside PowerPoint before the system-level foreground call.
            _application.Activate();
            if (_presentation.Windows.Count > 0) _presentation.Windows[1].Activate();
            // -1 lets any process set the foreground window. Windows otherwise lets only the
            // process that owns the foreground change it, so the SetForegroundWindow call on
            // PowerPoint's window could be refused.
            const int ASFW_ANY = -1;
            AllowSetForegroundWindow(ASFW_ANY);
            // The interop exposes HWND as an int, so it is wrapped in an IntPtr for the user32
            // call.
            SetForegroundWindow(new IntPtr(_application.HWND));
        }
        catch (COMException exception)
        {
            // Only COM errors are caught here; the two user32 calls report through their bool
            // result and do not throw.
            SimpleFileLogger.LogWarning(
                "The announcements PowerPoint could not be brought forward. " + exception.Message);
        }
    }

    /// <summary>
    /// Win32 call that asks Windows to make the given window the foreground one.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    /// <summary>
    /// Win32 call that grants a process permission to set the foreground window; -1 grants it to
    /// all processes.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool AllowSetForegroundWindow(int dwProcessId);

    /// <summary>Point PowerPoint at a slide number so it can be edited.</summary>
    public void SelectSlide(int number)
    {
        // Numbers below 1 are ignored. A number past the end reaches GotoSlide, and its COM error
        // is logged.
        if (number < 1) return;
        try { _presentation.Windows[1].View.GotoSlide(number); }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcements slide could not be selected. " + exception.Message);
        }
    }

    /// <summary>Read the open file's slides in order, tags first and words second.</summary>
    private List<AnnouncementSeenSlide>? _cachedRead;

    /// <summary>The slides read for the current pass over the deck.</summary>
    public IReadOnlyList<AnnouncementSeenSlide> ReadSlides()
    {
        // The first call reads the whole deck; later calls return the same list until ForgetSlides
        // clears it or ReadSlidesAsync replaces it.
        _cachedRead ??= ReadFrames();
        return _cachedRead;
    }

    /// <summary>
    /// ReadSlides, with the words of picture slides read as well. The export
    /// yields between slides so the window stays responsive, and the pictures
    /// are read in parallel.
    /// </summary>
    public async Task<IReadOnlyList<AnnouncementSeenSlide>> ReadSlidesAsync()
    {
        // Always reads afresh instead of using the cache, because this pass adds picture words and
        // stores its own list at the end.
        List<AnnouncementSeenSlide> slides = ReadFrames();
        // Each job pairs a 0-based position in slides with the temp PNG exported for that slide.
        List<(int Index, string Path)> jobs = new();

        // export on the main thread — PowerPoint COM
        int count = Count();
        // slides[index - 1] lines up with Slides[index] because ReadFrames adds one entry per
        // collection slot, failed slots included; the second bound guards a deck that grew after
        // the read.
        for (int index = 1; index <= count && index <= slides.Count; index++)
        {
            // Yielding before each slide lets queued UI work run between the slow exports.
            await Task.Yield();
            // Only slides the identity rules mark for a picture read are exported; the rest keep
            // the words from their text boxes.
            if (!AnnouncementSlideIdentity.NeedsPictureRead(
                    slides[index - 1].Marker, slides[index - 1].Text)) continue;
            Slide? slideObj = null;
            try
            {
                slideObj = _presentation.Slides[index];
                string export = ExportPicture(slideObj);
                // An empty path means the export failed and was already logged, so no job is
                // queued.
                if (export.Length > 0) jobs.Add((index - 1, export));
            }
            catch (COMException exception)
            {
                SimpleFileLogger.LogWarning(
                    "An announcement picture could not be exported. " + exception.Message);
            }
            finally
            {
                // The slide is released whether or not the export worked, so no COM reference
                // outlives this iteration.
                if (slideObj != null)
                    Marshal.ReleaseComObject(slideObj);
            }
        }

        // read the exported pictures in parallel
        if (jobs.Count > 0)
        {
            // WhenAll returns results in job order, so pictures[k] belongs to jobs[k].
            // ConfigureAwait(true) resumes on the captured context, keeping the PowerPoint calls
            // below on the thread the existing comment names.
            string[] pictures = await Task.WhenAll(jobs.Select(job =>
                AnnouncementSlideOcr.ReadFileAsync(job.Path))).ConfigureAwait(true);
            for (int k = 0; k < jobs.Count; k++)
            {
                var (index, _) = jobs[k];
                AnnouncementSeenSlide current = slides[index];
                // A null OCR result counts as no words.
                string pictureWords = pictures[k] ?? string.Empty;
                // combined gathers everything known about the slide, while pictured keeps only
                // what came from the image, for the _pictureWords entry below.
                string combined = AnnouncementSlideIdentity.CombineWords(
                    current.Text, pictureWords);
                string pictured = pictureWords;
                // The vision read runs only when NeedsAiRead asks for it given the box text and
                // OCR words. These reads are awaited one at a time, after all OCR has finished.
                if (AnnouncementSlideIdentity.NeedsAiRead(current.Text, pictureWords))
                {
                    string? vision = await ReadPictureWordsAsync(jobs[k].Path)
                        .ConfigureAwait(true);
                    // A blank or null vision answer leaves both word sets as OCR made them.
                    if (!string.IsNullOrWhiteSpace(vision))
                    {
                        combined = AnnouncementSlideIdentity.CombineWords(combined, vision!);
                        pictured = AnnouncementSlideIdentity.CombineWords(pictured, vision!);
                    }
                }
                // remember the words the picture alone spelled, keyed by slide id,
                // so a later picture check on that slide can use them
                if (current.SlideId > 0 && pictured.Trim().Length > 0)
                    _pictureWords[current.SlideId] = pictured.Trim();
                // Title and kind are derived again from the combined words. Notes are passed as
                // empty, so only the marker, title and words decide the kind here.
                string title = AnnouncementSlideIdentity.BestTitle(combined);
                AnnouncementSlideKind kind = AnnouncementSlideIdentity.Identify(
                    current.Marker, string.Empty, title, combined);
                // A new record replaces the old one, keeping number, id, marker, event id, boxes
                // and the generated flag from the first read; Named can still turn it into
                // Attendance.
                slides[index] = Named(new AnnouncementSeenSlide
                {
                    Number = current.Number,
                    SlideId = current.SlideId,
                    Kind = kind,
                    Title = title,
                    Text = combined,
                    Marker = current.Marker,
                    EventId = current.EventId,
                    GeneratedByLorleVel = current.GeneratedByLorleVel,
                    Boxes = current.Boxes
                });
                // The temp picture is removed once its words are stored; an IOException on delete
                // is ignored so the read still completes.
                try
                {
                    if (File.Exists(jobs[k].Path)) File.Delete(jobs[k].Path);
                }
                catch (IOException) { }
            }
        }

        // The richer list replaces the cache, so ReadSlides now returns the picture words too.
        _cachedRead = slides;
        return slides;
    }

    /// <summary>A slide whose words read as attendance is named Attendance.</summary>
    private static AnnouncementSeenSlide Named(AnnouncementSeenSlide slide)
    {
        // Returned unchanged unless its kind is already Attendance or its title and words read as
        // attendance.
        if (slide.Kind != AnnouncementSlideKind.Attendance
            && AnnouncementSlideIdentity.FromWords(slide.Title, slide.Text)
                != AnnouncementSlideKind.Attendance)
        {
            return slide;
        }
        // Attendance slides get the fixed title Attendance whatever their first line says; every
        // other field is copied.
        return new AnnouncementSeenSlide
        {
            Number = slide.Number,
            SlideId = slide.SlideId,
            Kind = AnnouncementSlideKind.Attendance,
            Title = "Attendance",
            Text = slide.Text,
            Marker = slide.Marker,
            EventId = slide.EventId,
            GeneratedByLorleVel = slide.GeneratedByLorleVel,
            Boxes = slide.Boxes
        };
    }

    /// <summary>Ask the vision service what a picture's slide spells. Null when it could not be read.</summary>
    private static async Task<string?> ReadPictureWordsAsync(string path)
    {
        try
        {
            // A blank or missing path gives null, the same answer as a failed read.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return null;
            using System.Drawing.Image image = System.Drawing.Image.FromFile(path);
            // The image is copied into a new Bitmap and encoded as JPEG in memory, so the vision
            // call receives bytes rather than the PNG file.
            using var bitmap = new System.Drawing.Bitmap(image);
            using var stream = new MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
            return await AiCheckVision
                .ReadSlideWordsAsync(stream.ToArray()).ConfigureAwait(true);
        }
        catch (Exception exception)
        {
            // Any exception from decoding or from the vision call is logged and gives null, so the
            // slide keeps its OCR words.
            SimpleFileLogger.LogWarning(
                "The announcement picture could not be read. " + exception.Message);
            return null;
        }
    }

    /// <summary>
    /// Reads every collection slot from 1 to Count() into one AnnouncementSeenSlide each, in slot
    /// order, with words from text boxes only.
    /// </summary>
    private List<AnnouncementSeenSlide> ReadFrames()
    {
        var slides = new List<AnnouncementSeenSlide>();
        int count = Count();
        for (int index = 1; index <= count; index++)
        {
            Slide? slide = null;
            try
            {
                slide = _presentation.Slides[index];
                // The collection slot is the fallback number; SlideIndex replaces it when
                // PowerPoint answers, and a failure there leaves slideId at 0.
                int documentIndex = index;
                int slideId = 0;
                try
                {
                    documentIndex = slide.SlideIndex;
                    slideId = slide.SlideID;
                }
                catch (COMException) { }
                // LorleVelSlide holds the kind or event token that StampToken writes;
                // LorleVelTitle holds the title that StampTitle writes.
                string marker = ReadTag(slide, "LorleVelSlide");
                string notes = ReadNotes(slide);
                string text = ReadText(slide);
                string storedTitle = ReadTag(slide, "LorleVelTitle").Trim();
                string firstLine = FirstLine(text);
                // A slide whose boxes carry no words falls back to its stored title, so a
                // composed-picture slide with hidden text still has a title.
                if (string.IsNullOrWhiteSpace(firstLine)) firstLine = storedTitle;
                // GeneratedByLorleVel is true exactly when a non-blank LorleVelTitle tag is
                // present; EventId is derived from the marker.
                var read = new AnnouncementSeenSlide
                {
                    Number = documentIndex,
                    SlideId = slideId,
                    Kind = AnnouncementSlideIdentity.Identify(marker, notes, firstLine, text),
                    Title = firstLine,
                    Text = text,
                    Marker = marker,
                    EventId = AnnouncementSlideIdentity.EventIdFrom(marker),
                    GeneratedByLorleVel = storedTitle.Length > 0,
                    Boxes = ReadBoxes(slide)
                };
                slides.Add(Named(read));
            }
            catch (COMException)
            {
                // A slot that fails to read still gets a placeholder with its slot number and an
                // empty title, so the list keeps one entry per slot.
                slides.Add(new AnnouncementSeenSlide { Number = index, Title = string.Empty });
            }
            finally
            {
                // The slide is released on every path, including the placeholder case.
                if (slide != null)
                    Marshal.ReleaseComObject(slide);
            }
        }
        return slides;
    }

    /// <summary>PowerPoint changed; read the slides again next time.</summary>
    private void ForgetSlides() => _cachedRead = null;

    /// <summary>
    /// Apply every decision. New slides are inserted for missing kinds,
    /// leftover old event slides are deleted, and the order is fixed last.
    /// </summary>
    public async Task Apply(AnnouncementWeekInput input,
        IReadOnlyList<AnnouncementPlannedSlide> plan,
        IReadOnlyList<int>? alsoRemove = null,
        Action<string, int>? step = null)
    {
        // The cache is dropped first because every step below changes slide numbers or contents.
        ForgetSlides();
        // Removals are the source numbers the week input marks as gone, plus any positive numbers
        // from alsoRemove that are not already listed.
        var remove = new List<int>(AnnouncementWeekPlan.RemovedSourceNumbers(input));
        if (alsoRemove != null)
        {
            foreach (int number in alsoRemove)
                if (number > 0 && !remove.Contains(number)) remove.Add(number);
        }
        // Example: remove {3, 7} sorts and reverses to [7, 3], so slide 7 is deleted while slide 3
        // still sits at 3.
        remove.Sort();
        remove.Reverse(); // delete from the bottom up so numbers don't shift
        // DeleteSlide skips numbers outside the deck, so a stale number does nothing.
        foreach (int number in remove) DeleteSlide(number);

        // insert missing slides and move everything into place, one at a time
        var currentNumbers = new int[plan.Count];
        // Each planned slide starts from the number it had in the source file.
        for (int i = 0; i < plan.Count; i++) currentNumbers[i] = plan[i].SourceNumber;
        // Renumber gets the deleted numbers, an insert callback that reports whether InsertAt
        // landed a slide, and MoveSlide. It returns one final number per planned slide, and a
        // number of 0 or less is skipped below.
        int[] numbers = AnnouncementSlideNumbers.Renumber(
            currentNumbers, remove,
            at => InsertAt(at) > 0,
            MoveSlide);
        // The plan and its final numbers are passed to AnnouncementSlideNumbers.Assign before any
        // slide is written.
        AnnouncementSlideNumbers.Assign(plan, numbers);

        // the progress counts only the slides kept and written
        int work = 0;
        for (int i = 0; i < plan.Count; i++)
            if (numbers[i] > 0) work++;

        int seen = 0;
        for (int index = 0; index < plan.Count; index++)
        {
            if (numbers[index] <= 0) continue;
            seen++;
            // Progress spreads from 65 to 88 across the written slides. Example with five: seen 1
            // gives 65, seen 3 gives 65 + Round(11.5) = 77, and seen 5 gives 88. A single slide
            // shows 76.
            int percent = work <= 1 ? 76
                : 65 + (int)Math.Round((seen - 1) * 23.0 / (work - 1));
            // The clamps hold the value within 65 to 88.
            if (percent < 65) percent = 65;
            if (percent > 88) percent = 88;
            step?.Invoke("AnnouncementProgress_Building", percent);
            await Task.Yield();
            int slideNumber = numbers[index];
            AnnouncementPlannedSlide planned = plan[index];
            // Each kept slide gets its tag before its contents are written, prompt slides
            // included.
            Stamp(slideNumber, planned);
            // Kinds allowed once per deck have their tag removed from every other slide, so a
            // later read finds only this one.
            if (AnnouncementSlideIdentity.OnePerDeck(planned.Kind))
                ClearKindFromOtherSlides(slideNumber, planned);
            // Prompt slides are tagged but left for the user to fill.
            if (planned.Prompt) continue;
            // step the progress panel: a picture is the long part
            if (ComposesPicture(planned))
                step?.Invoke("AnnouncementProgress_MakingPicture", percent);
            // Slides are written in plan order, one at a time; a composed picture is awaited
            // before the next slide begins.
            await WriteKnown(slideNumber, planned);
        }
        // The deck is saved once after all slides, at 92 percent; a failed save is logged and the
        // method still completes.
        step?.Invoke("AnnouncementProgress_SavingNew", 92);
        try { _presentation.Save(); }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The new announcements file could not be saved. " + exception.Message);
        }
    }

    /// <summary>
    /// Keep the slides already in the file: the combined week, whose first
    /// and last slides are fixed art, so nothing is inserted at the front and
    /// no welcome is added. Empty sections are blanked and dropped, and the
    /// fill-in slides are only marked and left for the user.
    /// </summary>
    public void KeepExistingDeck(IReadOnlyList<AnnouncementPlannedSlide> plan,
        IReadOnlyList<int>? blanks)
    {
        // The cache is stale as soon as a blank slide goes.
        ForgetSlides();
        if (blanks != null)
        {
            // Blanks are deleted in the order given, and AnnouncementSlideNumbers.AfterDelete sees
            // the plan after each single delete, before the next one.
            foreach (int number in blanks)
            {
                DeleteSlide(number);
                AnnouncementSlideNumbers.AfterDelete(plan, number);
            }
        }
        if (plan != null)
        {
            foreach (AnnouncementPlannedSlide slide in plan)
            {
                // A slide is stamped only when it has a source number and either StampOnExisting
                // accepts it or its kind is one per deck; its contents are not rewritten here.
                if (slide != null && slide.SourceNumber > 0
                    && (StampOnExisting(slide)
                        || AnnouncementSlideIdentity.OnePerDeck(slide.Kind)))
                {
                    Stamp(slide.SourceNumber, slide);
                    if (AnnouncementSlideIdentity.OnePerDeck(slide.Kind))
                        ClearKindFromOtherSlides(slide.SourceNumber, slide);
                }
            }
        }
        // Tags and deletions are saved in one step; a failure is logged.
        try { _presentation.Save(); }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The open announcements file could not be saved. " + exception.Message);
        }
    }

    /// <summary>
    /// Whether a slide already in the file takes its tag when the deck is kept.
    /// </summary>
    private static bool StampOnExisting(AnnouncementPlannedSlide slide)
    {
        // A slide with no source number has nothing in the file to tag.
        if (slide.SourceNumber <= 0) return false;
        switch (slide.Kind)
        {
            // These four kinds are tagged whenever they have a source slide.
            case AnnouncementSlideKind.Deacon:
            case AnnouncementSlideKind.Nursery:
            case AnnouncementSlideKind.PrayerEncounter:
            case AnnouncementSlideKind.DeaconsMeeting:
                return true;
        }
        // an event updated in place keeps its slide and takes its event tag
        return slide.Kind == AnnouncementSlideKind.Event
            && slide.UpdateInPlace && !slide.Prompt
            && !string.IsNullOrWhiteSpace(slide.EventId);
    }

    /// <summary>Write one slide from Edit Content and save the file.</summary>
    public async Task<AnnouncementWriteResult> WriteSlide(int number,
        AnnouncementPlannedSlide slide, int slideId = 0,
        Action<string>? step = null)
    {
        // The wrong-kind check runs first, while _cachedRead still holds the last read, whose
        // words it uses for this slide.
        string replacing = WrongPictureOnSlide(number, slideId, slide.Kind);
        if (replacing.Length > 0)
            return new AnnouncementWriteResult { Error = replacing, Number = number };
        // The cache is cleared only after that check.
        ForgetSlides();
        // the slide the user is viewing, never the collection slot the caller
        // happened to pass after an earlier delete or reorder
        int byId = IndexOfSlide(slideId);
        // Example: slideId 260 found at index 5 uses 5. An id of 0, or one not found, falls to
        // AnnouncementSlideTarget.Resolve with the list number and the live number-and-id pairs.
        int index = byId > 0
            ? byId
            : AnnouncementSlideTarget.Resolve(number, slideId, LiveRefs());
        (int viewedIndex, int viewedId) = ViewedSlide();
        // A viewed slide with another id is only logged; the write still goes to the slide found
        // above.
        if (slideId > 0 && viewedId > 0 && viewedId != slideId)
        {
            SimpleFileLogger.LogWarning(
                "Announcements is editing slide id " + slideId + " (list number " + number
                + ") while PowerPoint is showing slide " + viewedIndex + " (id " + viewedId
                + "). The picture is written to the selected slide.");
        }
        else if (index != number)
        {
            SimpleFileLogger.LogWarning(
                "Announcements slide " + number + " moved. The selected slide is now "
                + index + ". The picture is written there, not on the neighbor.");
        }
        // An index below 1 means no slide matched; the localized message goes back to the caller
        // with the list number.
        if (index < 1)
        {
            string message = Strings.Get("EditAnnouncements_PictureNoSlide");
            SimpleFileLogger.LogWarning(
                "Announcements picture was not made. " + message);
            return new AnnouncementWriteResult { Error = message, Number = number };
        }
        // Selecting first makes PowerPoint show the slide being written.
        SelectSlide(index);
        // Tagging and clearing the kind from other slides happen before the content write; the
        // clear returns at once for kinds not limited to one per deck.
        Stamp(index, slide);
        ClearKindFromOtherSlides(index, slide);
        string error;
        // The progress text switches to the picture step when the slide asks for composed art.
        if (slide.ComposeImage) step?.Invoke("AnnouncementProgress_MakingPicture");
        // error carries WriteKnown's message, which is empty when the slide was written.
        error = await WriteKnown(index, slide);
        step?.Invoke("AnnouncementProgress_SavingSlide");
        try { _presentation.Save(); }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcements slide could not be saved. " + exception.Message);
        }
        // keep PowerPoint where the announcement is, even when its number moved
        SelectSlide(index);
        // Number reports where the slide is now, which can differ from the list number passed in.
        return new AnnouncementWriteResult { Error = error ?? string.Empty, Number = index };
    }

    /// <summary>Remove one announcement's slide and save the file.</summary>
    public void DeleteNumber(int number)
    {
        // DeleteSlide ignores numbers outside 1 to Count, so the save still runs on a stale
        // number.
        ForgetSlides();
        DeleteSlide(number);
        try { _presentation.Save(); }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcements slide could not be removed. " + exception.Message);
        }
    }

    /// <summary>Insert a Bed Installs slide showing the two chosen photos.</summary>
    public int AddBedInstall(string leftPhoto, string rightPhoto)
    {
        // The new slide is appended after the last one; 0 means the insert failed and nothing else
        // is done.
        int index = InsertSlide();
        if (index <= 0) return 0;
        ForgetSlides();
        // Tagged by kind before the picture, so it reads as a Bed Installs slide even if drawing
        // fails.
        Stamp(index, AnnouncementSlideKind.BedInstall);
        // A fresh GUID file name per call keeps images from different calls apart.
        string path = Path.Combine(
            Path.GetTempPath(), "bed-install-" + Guid.NewGuid().ToString("N") + ".png");
        try
        {
            using var bitmap = DrawBed(leftPhoto, rightPhoto);
            bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            // The drawn image becomes the slide background, and the layout's text boxes are hidden
            // so only the picture shows.
            TryBackground(index, path);
            HideText(index);
            _presentation.Save();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogWarning(
                "The bed install slide could not be saved. " + exception.Message);
        }
        // The index is returned even when drawing or saving failed, because the tagged slide
        // already exists.
        return index;
    }

    /// <summary>Release the slide-selection event so PowerPoint never reports into the closed panel.</summary>
    public void ReleaseForm()
    {
        // Removing the stored delegate stops PowerPoint calling OnSelectionChanged; a COM error
        // while detaching is ignored.
        try { _application.WindowSelectionChange -= _selectionChanged; }
        catch (COMException) { }
    }

    /// <summary>
    /// Finds the slide the user moved to and raises SlideSelected with its SlideIndex and SlideID.
    /// </summary>
    private void OnSelectionChanged(Selection selection)
    {
        int number = 0;
        int slideId = 0;
        DocumentWindow? window = null;
        Slide? slide = null;
        try
        {
            // The first window's current view slide is tried first; a cast failure means the view
            // is not showing a slide.
            window = _presentation.Windows[1];
            slide = (Slide)window.View.Slide;
            number = slide.SlideIndex;
            slideId = slide.SlideID;
        }
        catch (COMException)
        {
            number = 0;
        }
        catch (InvalidCastException)
        {
            number = 0;
        }
        finally
        {
            // Both COM objects are released before the fallback below touches the selection.
            if (slide != null) Marshal.ReleaseComObject(slide);
            if (window != null) Marshal.ReleaseComObject(window);
        }
        if (number < 1)
        {
            try
            {
                // Fallback: when slides are selected, as in the thumbnail pane, the first selected
                // slide supplies the number and id.
                if (selection != null && selection.Type == PpSelectionType.ppSelectionSlides
                    && selection.SlideRange.Count > 0)
                {
                    var range = selection.SlideRange;
                    Slide selected = range[1];
                    try
                    {
                        number = selected.SlideIndex;
                        slideId = selected.SlideID;
                    }
                    finally { Marshal.ReleaseComObject(selected); }
                }
            }
            catch (COMException)
            {
                // A COM error in the fallback drops the event entirely.
                return;
            }
        }
        // Raised when either value is known, so listeners can receive an id with number 0.
        if (number < 1 && slideId < 1) return;
        SlideSelected?.Invoke(number, slideId);
    }

    // ------------------------------------------------------------ helpers

    private int InsertSlide()
    {
        // A failed count is taken as an empty deck, so the slide goes in at 1.
        int at = 0;
        try { at = _presentation.Slides.Count; }
        catch (COMException) { at = 0; }
        // Inserting at Count + 1 appends.
        return InsertAt(at + 1);
    }

    /// <summary>
    /// Insert a blank slide at a 1-based number, using the template's own
    /// layout so it looks like the rest of Current Announcements.
    /// </summary>
    private int InsertAt(int index)
    {
        try
        {
            int count = _presentation.Slides.Count;
            // The requested number is clamped to 1 through Count + 1. Example with 10 slides: 0
            // gives 1, 15 gives 11, and 4 stays 4.
            int at = index < 1 ? 1 : index > count + 1 ? count + 1 : index;
            // The master's first custom layout is used for every slide inserted here.
            CustomLayout layout = _presentation.SlideMaster.CustomLayouts[1];
            Slide slide = _presentation.Slides.AddSlide(at, layout);
            // The number PowerPoint actually gave the slide is returned, or 0 on failure, which
            // Apply's insert callback turns into false.
            int landed = slide.SlideIndex;
            Marshal.ReleaseComObject(slide);
            return landed;
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "A missing announcements slide could not be inserted. " + exception.Message);
            return 0;
        }
    }

    private void MoveSlide(int from, int to)
    {
        // The same position, or a number below 1, does nothing.
        if (from == to || from < 1) return;
        try
        {
            Slide slide = _presentation.Slides[from];
            slide.MoveTo(to);
            Marshal.ReleaseComObject(slide);
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "An announcements slide could not be moved. " + exception.Message);
        }
    }

    private void DeleteSlide(int number)
    {
        try
        {
            // Numbers outside 1 to Count are skipped silently, which lets callers pass stale
            // numbers.
            if (number < 1 || number > _presentation.Slides.Count) return;
            Slide slide = _presentation.Slides[number];
            slide.Delete();
            Marshal.ReleaseComObject(slide);
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "An old event slide could not be removed. " + exception.Message);
        }
    }

    /// <summary>
    /// The slide with the number the status bar shows. <c>Slides[n]</c> is
    /// collection order, not the number the status bar and the delete key use.
    /// </summary>
    private Slide? Open(int slideIndex)
    {
        // Scans every slot for a slide whose SlideIndex equals the number asked for; the caller
        // owns and must release the slide returned.
        int count = Count();
        for (int position = 1; position <= count; position++)
        {
            Slide? candidate = null;
            try
            {
                candidate = _presentation.Slides[position];
                if (candidate.SlideIndex != slideIndex) continue;
                // A match in a different slot is only logged; the slide found by SlideIndex is
                // returned.
                if (position != slideIndex)
                {
                    SimpleFileLogger.LogWarning(
                        "Announcements slide " + slideIndex + " is in collection slot "
                        + position
                        + ". The picture is placed on the slide the status bar shows."
                    );
                }
                // candidate is set to null so the finally block does not release the slide being
                // returned.
                Slide found = candidate;
                candidate = null;
                return found;
            }
            catch (COMException)
            {
                // A slot that cannot be read is skipped; the finally block still releases it.
                continue;
            }
            finally
            {
                if (candidate != null) Marshal.ReleaseComObject(candidate);
            }
        }
        // With no SlideIndex match, the slot of that number is returned if it exists, otherwise
        // null.
        if (slideIndex < 1 || slideIndex > count) return null;
        try { return _presentation.Slides[slideIndex]; }
        catch (COMException) { return null; }
    }

    /// <summary>The 1-based slide number PowerPoint shows for a slide id.</summary>
    private int IndexOfSlide(int slideId)
    {
        // An id of 0 or less means unknown and gives 0, as does an id FindBySlideID cannot find.
        if (slideId <= 0) return 0;
        try
        {
            Slide slide = _presentation.Slides.FindBySlideID(slideId);
            try { return slide.SlideIndex; }
            finally { Marshal.ReleaseComObject(slide); }
        }
        catch (COMException) { return 0; }
    }

    /// <summary>Every slide by its number and its id.</summary>
    private List<AnnouncementSlideRef> LiveRefs()
    {
        // One entry per slot that answers; a failed slot is left out, so the list can be shorter
        // than Count().
        var refs = new List<AnnouncementSlideRef>();
        int count = Count();
        for (int position = 1; position <= count; position++)
        {
            Slide? slide = null;
            try
            {
                slide = _presentation.Slides[position];
                refs.Add(new AnnouncementSlideRef
                {
                    Index = slide.SlideIndex,
                    SlideId = slide.SlideID
                });
            }
            catch (COMException) { }
            finally
            {
                if (slide != null) Marshal.ReleaseComObject(slide);
            }
        }
        return refs;
    }

    /// <summary>The slide PowerPoint is showing now (its number, and its id when it has one).</summary>
    private (int Index, int SlideId) ViewedSlide()
    {
        DocumentWindow? window = null;
        Slide? slide = null;
        try
        {
            window = _presentation.Windows[1];
            slide = (Slide)window.View.Slide;
            // Any failure, including a view that is not on a slide, gives (0, 0).
            return (slide.SlideIndex, slide.SlideID);
        }
        catch (COMException) { return (0, 0); }
        catch (InvalidCastException) { return (0, 0); }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
            if (window != null) Marshal.ReleaseComObject(window);
        }
    }

    /// <summary>
    /// Remove this kind's tag from every other slide, so only the kept slide
    /// carries it.
    /// </summary>
    private void ClearKindFromOtherSlides(int keepIndex,
        AnnouncementPlannedSlide planned)
    {
        // Does nothing for kinds that may repeat or that have no token.
        if (!AnnouncementSlideIdentity.OnePerDeck(planned.Kind)) return;
        string token = AnnouncementSlideIdentity.Token(planned.Kind);
        if (token.Length == 0) return;
        int count = Count();
        for (int index = 1; index <= count; index++)
        {
            Slide? slide = null;
            try
            {
                slide = _presentation.Slides[index];
                // The kept slide is compared by SlideIndex, the number callers pass, not by
                // collection slot.
                if (slide.SlideIndex == keepIndex) continue;
                string marker = ReadTag(slide, "LorleVelSlide");
                // Matching is on the whole tag value, ignoring case.
                if (!string.Equals(marker, token, StringComparison.OrdinalIgnoreCase))
                    continue;
                // Both tags go, so the slide no longer reads as this kind by marker or by stored
                // title; COM errors from deleting a missing tag are ignored.
                try { slide.Tags.Delete("LorleVelSlide"); } catch (COMException) { }
                try { slide.Tags.Delete("LorleVelTitle"); } catch (COMException) { }
                SimpleFileLogger.LogWarning(
                    "Removed a leftover " + token + " tag from slide " + slide.SlideIndex
                    + ". The selected slide is " + keepIndex + ".");
            }
            catch (COMException) { }
            finally
            {
                if (slide != null) Marshal.ReleaseComObject(slide);
            }
        }
    }

    /// <summary>
    /// Replace the whole slide with a finished picture: it becomes the slide
    /// background and a full-slide picture shape.
    /// </summary>
    private string PlaceGeneratedPicture(int number, string imagePath,
        AnnouncementSlideKind kind)
    {
        // A missing image file stops before the slide is touched.
        if (!File.Exists(imagePath))
            return Strings.Get("EditAnnouncements_PictureNotPlaced");
        Slide? slide = null;
        bool background = false;
        bool result = false;
        int pictureSlideId = 0;
        try
        {
            // Open resolves by SlideIndex; a number that matches no slide gives the no-slide
            // message.
            slide = Open(number);
            if (slide == null)
                return Strings.Get("EditAnnouncements_PictureNoSlide");
            try { pictureSlideId = slide.SlideID; }
            catch (COMException) { pictureSlideId = 0; }
            // The slide's live words and tag are checked again here, so art does not land on a
            // slide whose words name another announcement.
            string wrongSlide = PictureWouldReplaceWrongKind(slide, kind);
            if (wrongSlide.Length > 0) return wrongSlide;
            try
            {
                // The background is set first and on its own; its failure is logged and the
                // picture shape is still attempted.
                slide.FollowMasterBackground = MsoTriState.msoFalse;
                slide.Background.Fill.UserPicture(imagePath);
                background = true;
            }
            catch (COMException exception)
            {
                SimpleFileLogger.LogWarning(
                    "The announcements background could not be set. " + exception.Message);
            }
            float slideWidth = _presentation.PageSetup.SlideWidth;
            float slideHeight = _presentation.PageSetup.SlideHeight;
            // the new picture takes the place of the frontmost full-slide art
            int artOrder = FrontFullSlideOrder(slide, slideWidth, slideHeight);
            Shape? shape = null;
            try
            {
                // The picture fills the slide from the top-left corner; LinkToFile false and
                // SaveWithDocument true embed the image in the deck.
                shape = slide.Shapes.AddPicture(imagePath, MsoTriState.msoFalse,
                    MsoTriState.msoTrue, 0, 0, slideWidth, slideHeight);
                result = true;
                // The new picture takes the old art's layer before the old art is removed, so text
                // above the art stays above it.
                PlaceAtArtOrder(slide, shape, artOrder);
                // Every other full-slide picture is deleted, leaving one art layer.
                RemoveReplacedPictures(slide, shape.Id, slideWidth, slideHeight);
            }
            finally
            {
                if (shape != null) Marshal.ReleaseComObject(shape);
            }
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcements picture could not be placed on the selected slide. "
                + exception.Message);
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
        // Any success on the slide makes its stored picture words stale, so they stop counting in
        // later wrong-kind checks.
        if (pictureSlideId > 0 && (result || background))
            _pictureWords.Remove(pictureSlideId);
        // Empty means the picture shape was added; a background alone is logged and still returns
        // the not-placed message.
        if (result) return string.Empty;
        if (background)
        {
            SimpleFileLogger.LogWarning(
                "The announcements picture shape was not added. "
                + "The background was set on the selected slide.");
        }
        return Strings.Get("EditAnnouncements_PictureNotPlaced");
    }

    /// <summary>
    /// Check that the slide about to get a picture reads as the planned kind.
    /// The message when its words name another announcement, else empty.
    /// </summary>
    private string WrongPictureOnSlide(int number, int slideId,
        AnnouncementSlideKind kind)
    {
        string text = string.Empty;
        string title = string.Empty;
        string marker = string.Empty;
        // Words come first from the last read, matched by slide id when one is given and by number
        // otherwise.
        if (_cachedRead != null)
        {
            foreach (AnnouncementSeenSlide read in _cachedRead)
            {
                bool same = slideId > 0 ? read.SlideId == slideId : read.Number == number;
                if (!same) continue;
                title = read.Title ?? string.Empty;
                text = read.Text ?? string.Empty;
                marker = read.Marker ?? string.Empty;
                break;
            }
        }
        // key by slide id so the read below can't open a neighbor a second slot over
        int index = IndexOfSlide(slideId);
        // An id that is not found falls back to the list number.
        if (index < 1) index = number;
        Slide? slide = null;
        try
        {
            slide = Open(index);
            if (slide != null)
            {
                string tag = ReadTag(slide, "LorleVelSlide");
                // A live tag wins over the cached marker; an untagged slide keeps the cached one.
                if (tag.Length > 0) marker = tag;
                // Live box text is read only when the cache had no words for this slide.
                if (text.Trim().Length == 0)
                {
                    text = ReadText(slide);
                    title = FirstLine(text);
                }
            }
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcements slide could not be read before the picture. "
                + exception.Message);
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
        // words the picture alone spelled this read, when the slide words don't say
        if (slideId > 0
            && _pictureWords.TryGetValue(slideId, out string? spelled)
            && !string.IsNullOrWhiteSpace(spelled)
            && text.IndexOf(spelled, StringComparison.OrdinalIgnoreCase) < 0)
        {
            // Picture words are added only when the text does not already contain them, ignoring
            // case, so nothing is counted twice.
            text = AnnouncementSlideIdentity.CombineWords(text, spelled!);
            if (title.Length == 0) title = FirstLine(text);
        }
        // An empty answer means the slide may take the picture.
        if (!AnnouncementSlideIdentity.WouldReplaceWrongKind(title, text, marker, kind))
            return string.Empty;
        SimpleFileLogger.LogWarning(
            "Announcements did not replace the picture. The slide words name a different "
            + "announcement than " + kind + ".");
        return Strings.Get("EditAnnouncements_PictureWrongSlide");
    }

    /// <summary>The same check on a slide already open.</summary>
    private static string PictureWouldReplaceWrongKind(Slide slide,
        AnnouncementSlideKind kind)
    {
        // Uses only the live slide: its box text, its first line as the title, and its
        // LorleVelSlide tag.
        string text = ReadText(slide);
        string tag = ReadTag(slide, "LorleVelSlide");
        if (!AnnouncementSlideIdentity.WouldReplaceWrongKind(FirstLine(text), text, tag, kind))
            return string.Empty;
        SimpleFileLogger.LogWarning(
            "Announcements did not replace the picture. The slide words name a different "
            + "announcement than " + kind + ".");
        return Strings.Get("EditAnnouncements_PictureWrongSlide");
    }

    /// <summary>Largest z-order among full-slide pictures.</summary>
    private static int FrontFullSlideOrder(Slide slide,
        float slideWidth, float slideHeight)
    {
        // Only pictures or linked pictures that IsFullSlideArt accepts are counted; a shape that
        // fails to answer is skipped.
        int maxOrder = 0;
        foreach (Shape shape in slide.Shapes)
        {
            try
            {
                MsoShapeType type = shape.Type;
                if (type != MsoShapeType.msoPicture && type != MsoShapeType.msoLinkedPicture)
                    continue;
                if (!AnnouncementSlideIdentity.IsFullSlideArt(
                        shape.Left, shape.Top, shape.Width, shape.Height,
                        slideWidth, slideHeight))
                    continue;
                // ZOrderPosition is 1 for the backmost shape and grows toward the front.
                if (shape.ZOrderPosition > maxOrder) maxOrder = shape.ZOrderPosition;
            }
            catch (COMException) { }
        }
        return maxOrder;
    }

    /// <summary>Send the new picture back until it sits no higher than the full-slide art.</summary>
    private static void PlaceAtArtOrder(Slide slide, Shape picture, int artOrder)
    {
        // With no full-slide art, the new picture stays where AddPicture put it.
        if (artOrder <= 0) return;
        // The loop stops after Count + 2 steps even if the position stops moving. Example: art at
        // 2 and the new picture at 6 take four backward steps to reach 2.
        int safety = slide.Shapes.Count + 2;
        while (safety-- > 0 && picture.ZOrderPosition > artOrder)
            picture.ZOrder(MsoZOrderCmd.msoSendBackward);
    }

    /// <summary>Remove earlier full-slide pictures, keeping the new one.</summary>
    private static void RemoveReplacedPictures(Slide slide, int keepId,
        float slideWidth, float slideHeight)
    {
        // iterate back to front so deletes do not shift unvisited indexes
        for (int index = slide.Shapes.Count; index >= 1; index--)
        {
            Shape? shape = null;
            try
            {
                // Shapes are indexed from 1, so the loop runs from Count down to 1.
                shape = slide.Shapes[index];
                // The new picture is recognized by its shape Id and kept.
                if (shape.Id == keepId) continue;
                MsoShapeType type = shape.Type;
                if (type != MsoShapeType.msoPicture && type != MsoShapeType.msoLinkedPicture)
                    continue;
                if (!AnnouncementSlideIdentity.IsFullSlideArt(
                        shape.Left, shape.Top, shape.Width, shape.Height,
                        slideWidth, slideHeight))
                    continue;
                shape.Delete();
            }
            catch (COMException) { }
            finally
            {
                if (shape != null) Marshal.ReleaseComObject(shape);
            }
        }
    }

    /// <summary>Write the per-slide key on the selected slide.</summary>
    private void Stamp(int number, AnnouncementPlannedSlide planned)
    {
        // An Event slide with an event id gets "event:" followed by the trimmed id, so " 42 "
        // becomes event:42; other kinds get the kind's token.
        string token = AnnouncementSlideIdentity.Token(planned.Kind);
        if (planned.Kind == AnnouncementSlideKind.Event
            && !string.IsNullOrWhiteSpace(planned.EventId))
        {
            token = "event:" + planned.EventId.Trim();
        }
        StampToken(number, token);
    }

    private void Stamp(int number, AnnouncementSlideKind kind)
    {
        StampToken(number, AnnouncementSlideIdentity.Token(kind));
    }

    private void StampToken(int number, string token)
    {
        // An empty token writes nothing, so the old tag stays.
        if (token.Length == 0) return;
        Slide? slide = null;
        try
        {
            slide = Open(number);
            if (slide == null) return;
            // The old tag is deleted before Add; a missing one is ignored.
            try { slide.Tags.Delete("LorleVelSlide"); } catch (COMException) { }
            slide.Tags.Add("LorleVelSlide", token);
        }
        catch (COMException) { }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    /// <summary>Write a known kind in place and return any slide error.</summary>
    private async Task<string> WriteKnown(int number, AnnouncementPlannedSlide planned)
    {
        // Hidden state is set for every kind, and a hidden slide gets no other change.
        SetHidden(number, planned.Hidden);
        if (planned.Hidden) return string.Empty;

        if (planned.Kind == AnnouncementSlideKind.Fixed
            || planned.Kind == AnnouncementSlideKind.Weekly
            || planned.Kind == AnnouncementSlideKind.BedInstall)
        {
            // fixed art; only its hidden status changes
            return string.Empty;
        }

        // Welcome takes Field1 at 32 points in the lower-middle box.
        if (planned.Kind == AnnouncementSlideKind.Welcome)
        {
            // the picture behind the words
            if (planned.ImagePath.Length > 0) TryBackground(number, planned.ImagePath);
            WriteLowerText(number, planned.Field1, 32f);
            return string.Empty;
        }

        // Field1 is the in-person count and Field2 the viewers, matching WriteAttendanceNumbers'
        // parameters.
        if (planned.Kind == AnnouncementSlideKind.Attendance)
        {
            WriteAttendanceNumbers(number, planned.Field1, planned.Field2);
            return string.Empty;
        }

        // Deacon is written into the slide's existing boxes by WriteDeaconInPlace and returns
        // here.
        if (planned.Kind == AnnouncementSlideKind.Deacon)
        {
            WriteDeaconInPlace(number, planned);
            return string.Empty;
        }

        // Nursery's schedule comes from Body.
        if (planned.Kind == AnnouncementSlideKind.Nursery)
        {
            WriteBody(number, planned.Body);
            return string.Empty;
        }

        // Field1 is used when set, else Body.
        if (planned.Kind == AnnouncementSlideKind.PrayerEncounter
            || planned.Kind == AnnouncementSlideKind.DeaconsMeeting)
        {
            // one line carries the date
            WritePhrase(number, planned.Field1.Length > 0
                ? planned.Field1 : planned.Body);
            return string.Empty;
        }

        // An event kept in place keeps its slide contents; only its tag and hidden state were
        // touched.
        if (planned.UpdateInPlace && planned.Kind == AnnouncementSlideKind.Event)
            return string.Empty;

        // Sermon and event slides with ComposeImage get a generated picture, and its error message
        // is passed back.
        if (planned.ComposeImage
            && (planned.Kind == AnnouncementSlideKind.Sermon
                || planned.Kind == AnnouncementSlideKind.Deacon
                || planned.Kind == AnnouncementSlideKind.Event))
        {
            return await TryCompose(number, planned);
        }
        else
        {
            // Other kinds get their title and body in the lower-middle box, at DetailFont or else
            // 28 points.
            string text = TextFor(planned);
            if (text.Length == 0) return string.Empty;
            float points = planned.DetailFont > 0f ? planned.DetailFont : 28f;
            WriteLowerText(number, text, points);
        }
        return string.Empty;
    }

    /// <summary>
    /// Tells Apply whether to announce the picture step: never for prompts, slides without
    /// ComposeImage, or events updated in place, and otherwise only for sermon, deacon and event
    /// kinds.
    /// </summary>
    private static bool ComposesPicture(AnnouncementPlannedSlide planned)
    {
        if (planned.Prompt || !planned.ComposeImage) return false;
        if (planned.UpdateInPlace && planned.Kind == AnnouncementSlideKind.Event) return false;
        return planned.Kind == AnnouncementSlideKind.Sermon
            || planned.Kind == AnnouncementSlideKind.Deacon
            || planned.Kind == AnnouncementSlideKind.Event;
    }

    private async Task<string> TryCompose(int number, AnnouncementPlannedSlide planned)
    {
        // the image prompt: an edited one from Edit Content, else the kind's default art brief
        string prompt = planned.ImagePromptEdited || !string.IsNullOrWhiteSpace(planned.ImagePrompt)
            ? planned.ImagePrompt.Trim()
            : AnnouncementGrokArt.SuggestedPrompt(planned);
        // An edited prompt left blank trims to empty and stops here with a message, rather than
        // falling back to the default brief.
        if (prompt.Length == 0)
        {
            string message = Strings.Get("EditAnnouncements_PictureNoPrompt");
            SimpleFileLogger.LogWarning("Announcements picture was not made. " + message);
            return message;
        }
        // the words and the title go on the slide before the picture
        WriteCaption(number, planned);
        // The title tag lets a later read recover the slide's title after its text boxes are
        // hidden.
        StampTitle(number, planned.Title);
        // Each picture gets its own temp PNG, which the art call writes and PlaceGeneratedPicture
        // reads from disk.
        string path = Path.Combine(
            Path.GetTempPath(), "announcement-" + Guid.NewGuid().ToString("N") + ".png");
        try
        {
            AnnouncementArtResult result = await AnnouncementGrokArt.GenerateAsync(prompt, path);
            // No image means the service's error is returned, or the generic no-service message
            // when it gave none.
            if (result.Image == null)
            {
                return result.Error.Length > 0
                    ? result.Error
                    : Strings.Get("EditAnnouncements_PictureNoService");
            }
            using System.Drawing.Image picture = result.Image;
            // A placement error, such as a wrong-kind slide, is returned, and the words stay
            // visible.
            string error = PlaceGeneratedPicture(number, path, planned.Kind);
            if (error.Length > 0)
            {
                SimpleFileLogger.LogWarning(
                    "Announcements picture was not placed. " + error);
                return error;
            }
            // Text is hidden only after the picture is placed.
            HideText(number);
            SimpleFileLogger.LogInfo("Announcements placed the picture on slide " + number + ".");
            return string.Empty;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogWarning(
                "Grok Imagine did not finish an announcements picture. " + exception.Message);
            // The exception message goes back as the slide error.
            return exception.Message;
        }
    }

    /// <summary>Write the title and the lines that go with an announcement's picture.</summary>
    private void WriteCaption(int number, AnnouncementPlannedSlide planned)
    {
        // Example: a deacon with Field1 "A", Field2 "B" and an empty Field3 gives the single line
        // "A B".
        var lines = LinesForPicture(planned);
        string lower = string.Join("\r\n", lines);
        // TitleFont, or else 44 points, sizes both the title and the lines.
        float lowerPoints = planned.TitleFont > 0f ? planned.TitleFont : 44f;
        WritePair(number, planned.Title, lower, lowerPoints);
    }

    /// <summary>Put the title on the slide so the review and the next Sunday know it.</summary>
    private void StampTitle(int number, string title)
    {
        // A blank title leaves any earlier LorleVelTitle tag in place.
        if (string.IsNullOrWhiteSpace(title)) return;
        Slide? slide = null;
        try
        {
            slide = Open(number);
            if (slide == null) return;
            try { slide.Tags.Delete("LorleVelTitle"); }
            catch (COMException) { }
            slide.Tags.Add("LorleVelTitle", title.Trim());
        }
        catch (COMException) { }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    private void TryBackground(int number, string imagePath)
    {
        // A missing file leaves the background as it was.
        if (!File.Exists(imagePath)) return;
        Slide? slide = null;
        try
        {
            slide = Open(number);
            if (slide == null) return;
            // FollowMasterBackground must be off for the slide's own picture fill to show.
            slide.FollowMasterBackground = MsoTriState.msoFalse;
            slide.Background.Fill.UserPicture(imagePath);
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcements background could not be set. " + exception.Message);
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    /// <summary>
    /// Hide a slide's words once its picture shows them, so the slide does not
    /// say everything twice.
    /// </summary>
    private void HideText(int number)
    {
        Slide? slide = null;
        try
        {
            slide = Open(number);
            if (slide == null) return;
            foreach (Shape shape in slide.Shapes)
            {
                try
                {
                    // Every shape with a text frame is hidden, placeholders and added boxes alike;
                    // pictures stay visible.
                    if (shape.HasTextFrame == MsoTriState.msoTrue)
                        shape.Visible = MsoTriState.msoFalse;
                }
                catch (COMException) { }
            }
        }
        catch (COMException) { }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    private static IReadOnlyList<string> LinesForPicture(AnnouncementPlannedSlide planned)
    {
        // Sermons carry up to four lines, deacons a name line and then Field3, and other kinds
        // Field1 and Field2.
        if (planned.Kind == AnnouncementSlideKind.Sermon)
            return KeepLines(planned.Field1, planned.Field2, planned.Field3, planned.Field4);
        if (planned.Kind == AnnouncementSlideKind.Deacon)
            return KeepLines((planned.Field1 + " " + planned.Field2).Trim(), planned.Field3);
        return KeepLines(planned.Field1, planned.Field2);
    }

    /// <summary>
    /// Blank entries are dropped and the rest trimmed, so an all-blank call gives an empty list.
    /// </summary>
    private static List<string> KeepLines(params string[] lines)
    {
        var result = new List<string>();
        foreach (string line in lines)
            if (!string.IsNullOrWhiteSpace(line)) result.Add(line.Trim());
        return result;
    }

    private void WriteLowerText(int number, string text, float points)
    {
        if (string.IsNullOrWhiteSpace(text)) return;
        Slide? slide = null;
        try
        {
            // Uses the collection slot of that number, not Open's SlideIndex lookup.
            slide = _presentation.Slides[number];
            Shape? target = LowerShape(slide);
            // With no text box, the words are dropped without a log entry.
            if (target != null) SetShapeText(target, text, points);
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcements words could not be written. " + exception.Message);
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    /// <summary>
    /// Write two blocks of words into the slide's text boxes from the top:
    /// with three or more boxes the second and third take them, with two the
    /// first and second, and a single box takes both.
    /// </summary>
    private void WritePair(int number, string first, string second, float points)
    {
        Slide? slide = null;
        try
        {
            slide = Open(number);
            if (slide == null) return;
            var shapes = TextFrames(slide);
            if (shapes.Count >= 2)
            {
                // Boxes are ordered by top edge. Example with tops 20, 200 and 320: the box at 200
                // gets the title, the one at 320 the lines, and the top box is left alone.
                shapes.Sort((left, right) => left.Top.CompareTo(right.Top));
                int topIndex = shapes.Count >= 3 ? 1 : 0;
                SetShapeText(shapes[topIndex], first, points);
                CenterPlacedWords(shapes[topIndex]);
                if (topIndex + 1 < shapes.Count)
                {
                    SetShapeText(shapes[topIndex + 1], second, points);
                    CenterPlacedWords(shapes[topIndex + 1]);
                }
                return;
            }
            // A single box takes the title and lines joined by a line break; with no boxes,
            // LowerShape also returns null and nothing is written.
            Shape? target = shapes.Count == 1 ? shapes[0] : LowerShape(slide);
            if (target != null)
            {
                string pair = (first + "\r\n" + second).Trim();
                SetShapeText(target, pair, points);
                CenterPlacedWords(target);
            }
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcements numbers could not be written. " + exception.Message);
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    /// <summary>
    /// Nursery: the schedule goes in the largest text box that is not the
    /// schedule's title. A slide without a box for it gets a new white box.
    /// </summary>
    private void WriteBody(int number, string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return;
        // the schedule as PowerPoint paragraphs
        string poster = NurseryEmailSchedule.PowerPointParagraphs(text);
        Slide? slide = null;
        try
        {
            slide = _presentation.Slides[number];
            var shapes = TextFrames(slide);
            var texts = new List<string>();
            foreach (Shape shape in shapes) texts.Add(ShapeText(shape));
            // NeedsNewBox decides from the box texts alone whether the slide lacks a place for the
            // schedule.
            if (AnnouncementNurseryPlace.NeedsNewBox(texts))
            {
                AddScheduleBox(slide, poster);
                return;
            }
            Shape? target = null;
            float targetArea = 0f;
            // The largest area wins among boxes that are not the schedule's title; a tie keeps the
            // earlier box.
            for (int i = 0; i < shapes.Count; i++)
            {
                if (AnnouncementNurseryPlace.IsScheduleTitle(texts[i])) continue;
                float area = shapes[i].Width * shapes[i].Height;
                if (target == null || area > targetArea)
                {
                    target = shapes[i];
                    targetArea = area;
                }
            }
            // KeepShapeText keeps the box's current font size and falls back to 20 points.
            if (target != null) KeepShapeText(target, poster, 20f);
            else AddScheduleBox(slide, poster);
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcements schedule could not be written. " + exception.Message);
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    /// <summary>
    /// Add the schedule in a new white box with black words, in the lower
    /// middle of a slide that has no box for it.
    /// </summary>
    private void AddScheduleBox(Slide slide, string text)
    {
        float slideWidth = _presentation.PageSetup.SlideWidth;
        float slideHeight = _presentation.PageSetup.SlideHeight;
        const float margin = 48f;
        // Example on a 960 by 540 slide: top 226.8, width 864 and height 248.4; the 240 and 180
        // minimums matter only on small slides.
        float top = slideHeight * 0.42f;
        float width = Math.Max(240f, slideWidth - margin * 2f);
        float height = Math.Max(180f, slideHeight * 0.46f);
        Shape? box = null;
        try
        {
            box = slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal,
                margin, top, width, height);
            box.Fill.Visible = MsoTriState.msoTrue;
            box.Fill.ForeColor.RGB = System.Drawing.ColorTranslator.ToOle(
                System.Drawing.Color.White);
            box.Line.Visible = MsoTriState.msoFalse;
            TextFrame frame = box.TextFrame;
            // Autosize off with word wrap keeps the box at the size set above, and the schedule
            // wraps inside it.
            frame.AutoSize = PpAutoSize.ppAutoSizeNone;
            frame.WordWrap = MsoTriState.msoTrue;
            TextRange range = frame.TextRange;
            range.Text = text;
            range.Font.Name = "Segoe UI";
            range.Font.Size = 20f;
            range.Font.Bold = MsoTriState.msoFalse;
            range.Font.Color.RGB = System.Drawing.ColorTranslator.ToOle(
                System.Drawing.Color.Black);
            CenterPlacedWords(box);
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The nursery schedule could not be added to the slide. "
                + exception.Message);
        }
        finally
        {
            if (box != null) Marshal.ReleaseComObject(box);
        }
    }

    /// <summary>The shape announcements used to put the words on: lower half, middle.</summary>
    private Shape? LowerShape(Slide slide)
    {
        float slideWidth = _presentation.PageSetup.SlideWidth;
        float slideHeight = _presentation.PageSetup.SlideHeight;
        List<Shape> shapes = TextFrames(slide);
        if (shapes.Count == 0) return null;
        if (shapes.Count == 1) return shapes[0];
        var lower = new List<Shape>();
        foreach (Shape shape in shapes)
            if (shape.Top >= slideHeight * 0.35f) lower.Add(shape);
        var pool = lower.Count > 0 ? lower : shapes;
        Shape chosen = pool[0];
        float bestCenter = float.MaxValue;
        foreach (Shape shape in pool)
        {
            // The box whose horizontal center is nearest the slide's center wins; a tie keeps the
            // first.
            float center = Math.Abs(shape.Left + shape.Width / 2f - slideWidth / 2f);
            if (center < bestCenter)
            {
                chosen = shape;
                bestCenter = center;
            }
        }
        return chosen;
    }

    private static List<Shape> TextFrames(Slide slide)
    {
        var shapes = new List<Shape>();
        foreach (Shape shape in slide.Shapes)
        {
            try
            {
                // Shapes whose HasTextFrame check throws are left out; the order follows
                // slide.Shapes.
                if (shape.HasTextFrame == MsoTriState.msoTrue) shapes.Add(shape);
            }
            catch (COMException) { }
        }
        return shapes;
    }

    /// <summary>
    /// Center the words just placed, whatever the shape they were placed on.
    /// </summary>
    private static void CenterPlacedWords(Shape shape)
    {
        try
        {
            TextFrame frame = shape.TextFrame;
            frame.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            frame.TextRange.ParagraphFormat.Alignment = PpParagraphAlignment.ppAlignCenter;
        }
        catch (COMException) { }
    }

    /// <summary>
    /// Type over words that already have a font and a size. The size stays
    /// what the box already uses, else the fallback size is set.
    /// </summary>
    private static void KeepShapeText(Shape shape, string text, float fallbackPoints)
    {
        try
        {
            TextFrame frame = shape.TextFrame;
            // Autosize is turned off so the new words do not resize the box.
            frame.AutoSize = PpAutoSize.ppAutoSizeNone;
            frame.WordWrap = MsoTriState.msoTrue;
            TextRange range = frame.TextRange;
            float existing = 0f;
            // The current size is read before the words are replaced; 0 or a failed read means the
            // fallback is used.
            try { existing = range.Font.Size; }
            catch (COMException) { existing = 0f; }
            range.Text = text ?? string.Empty;
            float size = existing > 0f ? existing : fallbackPoints;
            if (size > 0f) range.Font.Size = size;
            // Ordinal endings are raised on this slide's copy after the size is set.
            RaiseOrdinal(range, text);
        }
        catch (COMException) { }
    }

    private static void SetShapeText(Shape shape, string text, float points)
    {
        try
        {
            TextFrame frame = shape.TextFrame;
            frame.AutoSize = PpAutoSize.ppAutoSizeNone;
            frame.WordWrap = MsoTriState.msoTrue;
            TextRange range = frame.TextRange;
            range.Text = text ?? string.Empty;
            // A size of 0 or less keeps whatever size the box had.
            if (points > 0f) range.Font.Size = points;
        }
        catch (COMException) { }
    }

    private static string TextFor(AnnouncementPlannedSlide planned)
    {
        // Example for a general kind: Title "Picnic" and Body "Noon" give the two lines "Picnic"
        // and "Noon", and an empty Body gives the title alone.
        if (planned.Kind == AnnouncementSlideKind.Welcome) return planned.Field1;
        if (planned.Kind == AnnouncementSlideKind.Attendance)
        {
            return AnnouncementAttendance.SlideText(planned.Field1, planned.Field2);
        }
        if (planned.Kind == AnnouncementSlideKind.Nursery) return planned.Body;
        if (planned.Kind == AnnouncementSlideKind.PrayerEncounter
            || planned.Kind == AnnouncementSlideKind.DeaconsMeeting)
        {
            string joined = (planned.Field1 + " " + planned.Field2).Trim();
            // Prayer and meeting slides put the title over the joined fields, or use Body when
            // both fields are blank.
            if (joined.Length > 0) return planned.Title + "\r\n" + joined;
            return planned.Body;
        }
        if (planned.Body.Length > 0) return planned.Title + "\r\n" + planned.Body;
        return planned.Title;
    }

    // Bed Installs slides carry two photos side by side under the title.
    private static System.Drawing.Bitmap DrawBed(string leftPhoto, string rightPhoto)
    {
        // A fixed 1920 by 1080 canvas: a 120-high title band at the top, then two 860 by 820 photo
        // boxes with 80-pixel outer margins and a 40-pixel gap between them.
        var bitmap = new System.Drawing.Bitmap(1920, 1080);
        using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
        {
            graphics.Clear(System.Drawing.Color.FromArgb(8, 24, 48));
            using var font = new System.Drawing.Font("Segoe UI", 44f,
                System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            using var brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
            using var format = new System.Drawing.StringFormat
            {
                Alignment = System.Drawing.StringAlignment.Center,
                LineAlignment = System.Drawing.StringAlignment.Center
            };
            graphics.DrawString("Bed Installs", font, brush,
                new System.Drawing.RectangleF(80, 36, 1760, 120), format);
            // DrawImage with a rectangle scales each photo to fill its box; a missing photo leaves
            // its box empty.
            DrawPhoto(graphics, leftPhoto, new System.Drawing.Rectangle(80, 180, 860, 820));
            DrawPhoto(graphics, rightPhoto, new System.Drawing.Rectangle(980, 180, 860, 820));
        }
        return bitmap;
    }

    private static void DrawPhoto(System.Drawing.Graphics graphics,
        string path, System.Drawing.Rectangle box)
    {
        if (!File.Exists(path)) return;
        using System.Drawing.Image image = System.Drawing.Image.FromFile(path);
        graphics.DrawImage(image, box);
    }

    private static string ReadTag(Slide slide, string name)
    {
        // A missing or unreadable tag reads as empty, so callers compare strings without null
        // checks.
        try { return slide.Tags[name] ?? string.Empty; }
        catch (COMException) { return string.Empty; }
        catch (ArgumentException) { return string.Empty; }
    }

    private static string ReadNotes(Slide slide)
    {
        try
        {
            var builder = new System.Text.StringBuilder();
            // Each text frame on the notes page adds one line, empty ones included.
            foreach (Shape shape in slide.NotesPage.Shapes)
            {
                try
                {
                    if (shape.HasTextFrame == MsoTriState.msoTrue)
                        builder.AppendLine(shape.TextFrame.TextRange.Text ?? string.Empty);
                }
                catch (COMException) { }
            }
            return builder.ToString();
        }
        catch (COMException) { return string.Empty; }
    }

    private static string ReadText(Slide slide)
    {
        var builder = new System.Text.StringBuilder();
        try
        {
            foreach (Shape shape in slide.Shapes)
            {
                try
                {
                    if (shape.HasTextFrame != MsoTriState.msoTrue) continue;
                    string part = shape.TextFrame.TextRange.Text ?? string.Empty;
                    // Each box's trimmed words become one line, empty boxes add nothing, and the
                    // joined result is trimmed.
                    if (part.Trim().Length > 0) builder.AppendLine(part.Trim());
                }
                catch (COMException) { }
            }
        }
        catch (COMException) { return string.Empty; }
        return builder.ToString().Trim();
    }

    /// <summary>The text boxes on a slide, in order, with where each one sits.</summary>
    private static IReadOnlyList<AnnouncementAttendance.TextBox> ReadBoxes(Slide slide)
    {
        var boxes = new List<AnnouncementAttendance.TextBox>();
        try
        {
            foreach (Shape shape in slide.Shapes)
            {
                try
                {
                    // The order follows slide.Shapes. A failing shape is skipped, and a failure
                    // while enumerating returns what was gathered so far.
                    if (shape.HasTextFrame != MsoTriState.msoTrue) continue;
                    boxes.Add(new AnnouncementAttendance.TextBox
                    {
                        Text = (shape.TextFrame.TextRange.Text ?? string.Empty).Trim(),
                        Left = shape.Left,
                        Top = shape.Top
                    });
                }
                catch (COMException) { }
            }
        }
        catch (COMException) { return boxes; }
        return boxes;
    }

    private static string FirstLine(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return string.Empty;
        // Example: Picnic, CR, LF, Noon gives Picnic, because the CR before the LF is trimmed
        // away.
        int line = text.IndexOf('\n');
        return (line < 0 ? text : text.Substring(0, line)).Trim();
    }

    /// <summary>Save one slide as a picture for the OCR. Empty when it could not be made.</summary>
    private static string ExportPicture(Slide slide)
    {
        // A GUID name keeps exports apart; ReadSlidesAsync deletes the file after its words are
        // read.
        string path = Path.Combine(Path.GetTempPath(),
            "announcement-ocr-" + Guid.NewGuid().ToString("N") + ".png");
        try
        {
            // 960x540 is plenty for reading words and numbers, and cheaper than full slide size
            slide.Export(path, "PNG", 960, 540);
            return path;
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogWarning(
                "The announcement picture could not be exported. " + exception.Message);
            // Empty signals failure to ReadSlidesAsync, which then queues no job for the slide.
            return string.Empty;
        }
    }

    /// <summary>
    /// The attendance slide's words: a headcount label over a number. The two
    /// numbers go in the textboxes that answer to them — never onto the label.
    /// </summary>
    private void WriteAttendanceNumbers(int number, string inPerson, string viewers)
    {
        Slide? slide = null;
        try
        {
            slide = _presentation.Slides[number];
            var shapes = TextFrames(slide);
            var words = new List<AnnouncementAttendance.TextBox>();
            foreach (Shape shape in shapes)
            {
                words.Add(new AnnouncementAttendance.TextBox
                {
                    Text = ShapeText(shape),
                    Left = shape.Left,
                    Top = shape.Top
                });
            }
            (int inPersonAt, int viewersAt) = AnnouncementAttendance.ChooseWriteBoxes(words);
            // ChooseWriteBoxes picks positions in words, which follows shapes one to one; a
            // negative or out-of-range position means that count is not written.
            if (inPersonAt >= 0 && inPersonAt < shapes.Count)
                KeepShapeText(shapes[inPersonAt], CountOrDash(inPerson), 54f);
            if (viewersAt >= 0 && viewersAt < shapes.Count)
                KeepShapeText(shapes[viewersAt], CountOrDash(viewers), 54f);
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The attendance numbers could not be written. " + exception.Message);
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    /// <summary>
    /// The deacon's name in the slide's largest box that is not the heading,
    /// and the third field in another box that is empty or carries a number.
    /// </summary>
    private void WriteDeaconInPlace(int number, AnnouncementPlannedSlide planned)
    {
        // The name is Field1 and Field2 joined by a space; both blank give an empty name, and the
        // name box is then left alone.
        string name = (planned.Field1 + " " + planned.Field2).Trim();
        Slide? slide = null;
        try
        {
            slide = _presentation.Slides[number];
            Shape? nameShape = null;
            float bestArea = 0f;
            foreach (Shape shape in TextFrames(slide))
            {
                string text = ShapeText(shape).ToLowerInvariant();
                // The heading is found by a lowercase match on "deacon of the month" and is only
                // inset, never written.
                if (text.Contains("deacon of the month", System.StringComparison.Ordinal))
                {
                    // the heading is not the name box
                    Inset(shape);
                    continue;
                }
                float area = shape.Width * shape.Height;
                // The largest area among the other boxes takes the name.
                if (nameShape == null || area > bestArea)
                {
                    nameShape = shape;
                    bestArea = area;
                }
            }
            // the name keeps the box's own size when it has one
            if (nameShape != null && name.Length > 0)
            {
                Inset(nameShape);
                KeepShapeText(nameShape, name, 44f);
            }
            // the next line: a box that is empty or carries a number and is
            // not the heading
            if (planned.Field3.Length > 0)
            {
                foreach (Shape shape in TextFrames(slide))
                {
                    if (ReferenceEquals(shape, nameShape)) continue;
                    string text = ShapeText(shape).ToLowerInvariant();
                    if (text.Contains("deacon of the month", System.StringComparison.Ordinal))
                        continue;
                    // Only an empty box, or one whose words include a digit, is taken for Field3;
                    // the first such box wins.
                    if (text.Length > 0 && !text.Any(char.IsDigit)
                        && !text.Contains("20", System.StringComparison.Ordinal))
                        continue;
                    Inset(shape);
                    KeepShapeText(shape, planned.Field3, 28f);
                    break;
                }
            }
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The deacon name could not be written. " + exception.Message);
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    /// <summary>Write one phrase into the text box the phrase rules choose.</summary>
    private void WritePhrase(int number, string phrase)
    {
        if (string.IsNullOrWhiteSpace(phrase)) return;
        Slide? slide = null;
        try
        {
            slide = _presentation.Slides[number];
            var boxes = TextFrames(slide);
            var words = new List<string>();
            foreach (Shape box in boxes) words.Add(ShapeText(box));
            // ChooseBox picks from the box texts; a negative or out-of-range answer writes
            // nothing.
            int at = AnnouncementSlidePhrases.ChooseBox(words);
            if (at >= 0 && at < boxes.Count) KeepShapeText(boxes[at], phrase, 28f);
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "The meeting date could not be written. " + exception.Message);
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    /// <summary>
    /// Pull a box off the slide's edges, give its words inner margins, and
    /// center them.
    /// </summary>
    private static void Inset(Shape shape)
    {
        try
        {
            // The position is corrected before the margins are set, so the margins apply inside
            // the moved box.
            PullIntoOpenArea(shape);
            TextFrame frame = shape.TextFrame;
            frame.MarginLeft = 28f;
            frame.MarginRight = 28f;
            frame.MarginTop = 12f;
            frame.MarginBottom = 12f;
            frame.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            frame.TextRange.ParagraphFormat.Alignment = PpParagraphAlignment.ppAlignCenter;
        }
        catch (COMException) { }
    }

    /// <summary>
    /// Keep a box at least 64 points inside every edge of the slide, shrinking
    /// it where needed. A slide too small for that is left as it is.
    /// </summary>
    private static void PullIntoOpenArea(Shape shape)
    {
        try
        {
            Slide owner = (Slide)shape.Parent;
            Presentation presentation = (Presentation)owner.Parent;
            float slideWidth = presentation.PageSetup.SlideWidth;
            float slideHeight = presentation.PageSetup.SlideHeight;
            // a slide too small for the inset is left as it is
            if (slideWidth < 192f || slideHeight < 192f) return;
            // Example: Left 10 and Width 300 put the right edge at 310; the box moves to 64 and
            // narrows to 246, keeping that right edge. Widths never drop below 120, and heights
            // never below 36.
            if (shape.Left < 64f)
            {
                float right = shape.Left + shape.Width;
                shape.Left = 64f;
                shape.Width = Math.Max(120f, right - 64f);
            }
            // The right and bottom checks run after the left and top moves, so they use the
            // corrected positions.
            if (shape.Left + shape.Width > slideWidth - 64f)
                shape.Width = Math.Max(120f, slideWidth - 64f - shape.Left);
            if (shape.Top < 64f)
            {
                float bottom = shape.Top + shape.Height;
                shape.Top = 64f;
                shape.Height = Math.Max(36f, bottom - 64f);
            }
            if (shape.Top + shape.Height > slideHeight - 64f)
                shape.Height = Math.Max(36f, slideHeight - 64f - shape.Top);
        }
        catch (InvalidCastException) { }
        catch (COMException) { }
    }

    /// <summary>
    /// A date written as 14th, 25th, or 22nd gets its ending raised. Done once
    /// the words are placed, on that copy alone: the words in the announcement
    /// stay plain, only the slide carries the markup.
    /// </summary>
    private static void RaiseOrdinal(TextRange range, string text)
    {
        var (start, length) = AnnouncementSlidePhrases.OrdinalSuffix(text);
        // A negative start or an empty length means the text has no ordinal ending.
        if (start < 0 || length <= 0) return;
        // TextRange.Characters counts from 1, so the returned start is moved up by one.
        try { range.Characters(start + 1, length).Font.Superscript = MsoTriState.msoTrue; }
        catch (COMException) { }
    }

    private static string ShapeText(Shape shape)
    {
        try { return shape.TextFrame.TextRange.Text ?? string.Empty; }
        catch (COMException) { return string.Empty; }
    }

    private void SetHidden(int number, bool hidden)
    {
        Slide? slide = null;
        try
        {
            slide = _presentation.Slides[number];
            // Hidden slides are skipped in the slide show but stay in the file.
            slide.SlideShowTransition.Hidden = hidden ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        }
        catch (COMException exception)
        {
            SimpleFileLogger.LogWarning(
                "An announcements slide could not be hidden. " + exception.Message);
        }
        finally
        {
            if (slide != null) Marshal.ReleaseComObject(slide);
        }
    }

    private static string CountOrDash(string value)
    {
        // Example: " 120 " gives "120", and a blank value gives an em dash.
        return string.IsNullOrWhiteSpace(value) ? "—" : value.Trim();
    }
}
