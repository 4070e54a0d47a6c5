/*
 * Drives PowerPoint through COM to turn a deck into numbered PNG pictures and to read each slide's
 * timed advance and the deck's loop setting. Each public call takes the shared Gate lock, then
 * starts a background STA thread and joins it, so calls from this class never overlap and the
 * caller blocks until PowerPoint is done. That thread opens a temporary copy of the deck through
 * TryOpenCopy and walks the slides. In a finally block it releases the COM objects and deletes the
 * copy. Errors on the thread are carried back in a captured variable, logged, and turned into a
 * false result or a problem code.
 */
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;

namespace PrineZo;

public static class WorshipSlideExport
{
    /// <summary>
    /// Serialises every export and timing read in this class; both public paths take it before any
    /// PowerPoint thread starts.
    /// </summary>
    private static readonly object Gate = new();

    /// <summary>
    /// Same as TryExportTimed but discards the timing; a maxSlides of zero or less means no limit.
    /// </summary>
    public static bool TryExport(string deckPath, string folder, out List<string> pngs, out string problem, int maxSlides = 0)
    {
        return TryExportTimed(deckPath, folder, out pngs, out problem, out _, maxSlides);
    }

    // Exports the deck as PNG slide pictures and, in the same PowerPoint session,
    // reads the authored clock of every slide.
    public static bool TryExportTimed(string deckPath, string folder, out List<string> pngs, out string problem, out PptxDeckTiming timing, int maxSlides = 0)
    {
        pngs = new List<string>();
        problem = string.Empty;
        timing = PptxDeckTiming.Empty;
        List<PptxSlideTiming> clock = new();
        bool loop = false;
        lock (Gate)
        {
            bool exported = ExportLocked(deckPath, folder, pngs, clock, ref loop, out problem, maxSlides);
            // Timing is built even when the export fails, so it may hold only the slides reached
            // before an error, or before maxSlides stopped the loop.
            timing = new PptxDeckTiming { LoopUntilEsc = loop, Slides = clock };
            return exported;
        }
    }

    // Reads only the clock, without exporting any picture.
    public static bool TryReadTiming(string deckPath, out PptxDeckTiming timing)
    {
        timing = PptxDeckTiming.Empty;
        // A blank or missing path returns false without starting PowerPoint.
        if (string.IsNullOrWhiteSpace(deckPath) || !File.Exists(deckPath))
        {
            return false;
        }
        var clock = new List<PptxSlideTiming>();
        bool loop = false;
        Exception error = null;
        string path = deckPath;
        lock (Gate)
        {
            // The lambda writes loop, clock and error, and the outer code reads them only after
            // Join has waited for the thread to finish.
            var work = new Thread(() =>
            {
                try
                {
                    loop = ReadTimingOnSta(path, clock);
                }
                catch (Exception ex) when (ex is COMException or InvalidCastException or FileNotFoundException or IOException or UnauthorizedAccessException)
                {
                    error = ex;
                }
            });
            // Office COM objects need a single-threaded apartment, which a thread-pool thread
            // cannot be given, so a dedicated thread is started.
            work.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive at exit.
            work.IsBackground = true;
            work.Start();
            work.Join();
        }
        if (error != null)
        {
            SimpleFileLogger.LogInfo("PowerPoint timings were not read. " + error.Message);
            return false;
        }
        timing = new PptxDeckTiming { LoopUntilEsc = loop, Slides = clock };
        // A deck skipped because PowerPoint has it open, or one with no slides, also leaves the
        // clock empty and so reports false.
        return clock.Count > 0;
    }

    /// <summary>
    /// Caller must hold Gate. Returns true when at least one picture was written, so a failure part
    /// way through still succeeds with the pictures made so far and a problem code set.
    /// </summary>
    private static bool ExportLocked(string deckPath, string folder, List<string> pngs, List<PptxSlideTiming> clock, ref bool loop, out string problem, int maxSlides)
    {
        problem = string.Empty;
        // Bad input gives "failed" without touching PowerPoint or creating the folder.
        if (string.IsNullOrWhiteSpace(deckPath) || !File.Exists(deckPath) || string.IsNullOrWhiteSpace(folder))
        {
            problem = "failed";
            return false;
        }
        Directory.CreateDirectory(folder);
        Exception error = null;
        List<string> written = pngs;
        List<PptxSlideTiming> times = clock;
        string path = deckPath;
        int limit = maxSlides;
        // looped stands in for the ref parameter loop because a lambda cannot capture ref or out
        // parameters; it is copied back after Join.
        bool looped = false;
        var work = new Thread(() =>
        {
            try
            {
                looped = ExportOnSta(path, folder, written, times, limit);
            }
            catch (Exception ex) when (ex is COMException or InvalidCastException or FileNotFoundException or IOException or UnauthorizedAccessException)
            {
                error = ex;
            }
        });
        work.SetApartmentState(ApartmentState.STA);
        work.IsBackground = true;
        work.Start();
        work.Join();
        loop = looped;
        if (error != null)
        {
            var problemCom = error as COMException;
            // One specific COM HRESULT maps to "noppt"; every other caught error, COM or not, maps
            // to "failed".
            problem = problemCom != null && problemCom.HResult == -2147221164 ? "noppt" : "failed";
            SimpleFileLogger.LogWarning("PowerPoint could not draw the worship slides. " + error.Message, null);
            return pngs.Count > 0;
        }
        // When TryOpenCopy skipped an open deck there is no error, so problem stays empty and the
        // result is false.
        return pngs.Count > 0;
    }

    // Everything that talks to PowerPoint runs on the STA thread.
    private static bool ExportOnSta(string deckPath, string folder, List<string> pngs, List<PptxSlideTiming> clock, int maxSlides)
    {
        // Returns the deck's loop flag; pictures and clock entries go into the lists the caller
        // passed.
        Microsoft.Office.Interop.PowerPoint.Application application = null;
        Presentation presentation = null;
        bool loop = false;
        string copy = string.Empty;
        bool userRunning = false;
        try
        {
            if (!TryOpenCopy(deckPath, out application, out presentation, out copy, out userRunning))
            {
                return false;
            }
            loop = presentation.SlideShowSettings.LoopUntilStopped == MsoTriState.msoTrue;
            int total = presentation.Slides.Count;
            // Slides is a one-based COM collection, so the loop runs from 1 through Count.
            for (int i = 1; i <= total; i++)
            {
                Slide slide = null;
                try
                {
                    slide = presentation.Slides[i];
                    // The clock has to be read here, while the deck is open.
                    clock.Add(ReadSlideClock(slide));
                    // Names are zero-padded to three digits, e.g. slide 7 becomes slide-007.png,
                    // so they sort in slide order up to 999.
                    string png = Path.Combine(folder, "slide-" + i.ToString("000", CultureInfo.InvariantCulture) + ".png");
                    slide.Export(png, "PNG", 1280, 720);
                    // A picture counts only if the file actually appeared, so pngs can end up
                    // shorter than clock.
                    if (File.Exists(png))
                    {
                        pngs.Add(png);
                    }
                    // Stop once there are enough pictures.
                    if (maxSlides > 0 && pngs.Count >= maxSlides)
                    {
                        break;
                    }
                }
                finally
                {
                    // Each slide is released as soon as it is used, so references do not pile up
                    // across a long deck.
                    if (slide != null)
                    {
                        PowerPointCom.Release(slide);
                    }
                }
            }
        }
        finally
        {
            // Runs on success, early return and exception alike; a rethrow from TryOpenCopy
            // arrives here with the outputs already reset.
            GeneratedDeckBuilder.ReleaseExport(presentation, application, userRunning);
            PowerPointExportSafety.DeleteCopy(copy);
        }
        return loop;
    }

    // Opens a working copy, never the real file, and skips a deck that
    // PowerPoint has open for editing. PowerPoint is hidden unless the user
    // already has it running.
    private static bool TryOpenCopy(string deckPath, out Microsoft.Office.Interop.PowerPoint.Application application, out Presentation presentation, out string copy, out bool userWasRunning)
    {
        application = null;
        presentation = null;
        copy = string.Empty;
        userWasRunning = false;
        // A deck open for editing returns false instead of throwing, and callers treat that as an
        // empty result.
        if (PowerPointExportSafety.IsOpenForEdit(deckPath))
        {
            PowerPointExportSafety.Log("skipped, PowerPoint has the file open " + deckPath);
            return false;
        }
        try
        {
            copy = PowerPointExportSafety.CopyForExport(deckPath);
            // Recorded before PowerPoint is created and handed to ReleaseExport, which decides the
            // cleanup from it.
            userWasRunning = PowerPointExportSafety.UserIsRunning();
            application = PowerPointCom.Create();
            if (!userWasRunning)
            {
                application.Visible = MsoTriState.msoFalse;
            }
            else
            {
                PowerPointExportSafety.Log("left PowerPoint visible because the user has it open");
            }
            // The copy opens read-only and without a document window.
            presentation = application.Presentations.Open(copy, ReadOnly: MsoTriState.msoTrue, Untitled: MsoTriState.msoFalse, WithWindow: MsoTriState.msoFalse);
            PowerPointExportSafety.Log("opened a copy for interop " + copy);
            return true;
        }
        catch (Exception ex) when (ex is COMException or IOException or UnauthorizedAccessException or InvalidCastException)
        {
            PowerPointExportSafety.Log("could not open a copy " + ex.Message);
            // Cleans up whatever was created before the failure and resets the outputs to their
            // empty values. It then rethrows, so the thread's catch records the error.
            GeneratedDeckBuilder.ReleaseExport(presentation, application, userWasRunning);
            PowerPointExportSafety.DeleteCopy(copy);
            application = null;
            presentation = null;
            copy = string.Empty;
            throw;
        }
    }

    // A slide with no timed advance reports zero.
    private static PptxSlideTiming ReadSlideClock(Slide slide)
    {
        int advance = 0;
        try
        {
            if (slide.SlideShowTransition.AdvanceOnTime == MsoTriState.msoTrue)
            {
                // AdvanceTime is in seconds, so 2.5 becomes 2500 milliseconds.
                advance = (int)Math.Round(slide.SlideShowTransition.AdvanceTime * 1000f);
            }
        }
        catch (COMException)
        {
            // A slide whose transition cannot be read counts as untimed rather than failing the
            // whole deck.
            advance = 0;
        }
        // Negative values clamp to zero.
        return new PptxSlideTiming { AdvanceMilliseconds = Math.Max(0, advance) };
    }

    // Reads the loop flag and the per slide clock without exporting a single
    // picture.
    private static bool ReadTimingOnSta(string deckPath, List<PptxSlideTiming> clock)
    {
        // Follows the same open, walk and release steps as ExportOnSta, but reads every slide with
        // no limit and writes no pictures.
        Microsoft.Office.Interop.PowerPoint.Application application = null;
        Presentation presentation = null;
        bool loop = false;
        string copy = string.Empty;
        bool userRunning = false;
        try
        {
            if (!TryOpenCopy(deckPath, out application, out presentation, out copy, out userRunning))
            {
                return false;
            }
            loop = presentation.SlideShowSettings.LoopUntilStopped == MsoTriState.msoTrue;
            int total = presentation.Slides.Count;
            for (int i = 1; i <= total; i++)
            {
                Slide slide = null;
                try
                {
                    slide = presentation.Slides[i];
                    clock.Add(ReadSlideClock(slide));
                }
                finally
                {
                    if (slide != null)
                    {
                        PowerPointCom.Release(slide);
                    }
                }
            }
        }
        finally
        {
            GeneratedDeckBuilder.ReleaseExport(presentation, application, userRunning);
            PowerPointExportSafety.DeleteCopy(copy);
        }
        return loop;
    }
}
