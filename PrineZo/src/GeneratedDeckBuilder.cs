/*
 * Writes generated decks and PDFs, and wraps the PowerPoint automation calls each export needs.
 * Build turns the content's title and body pairs into a one-off deck, writes the .pptx, then asks
 * for a PDF beside it, and a PDF failure is logged rather than thrown. The Open, Add and Save
 * helpers each pass their call as a delegate to PowerPointCom.Retry. WritePdfBeside checks the
 * destination, copies the deck and opens that copy read-only in PowerPoint. It exports the copy to
 * a temporary PDF and copies it over the destination. In every case it then closes and releases
 * the COM objects through ReleaseExport and deletes the copy and the temporary PDF.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;

namespace PrineZo;

/// <summary>
/// Builds a generated deck as a real .pptx file on disk.
/// </summary>
public static class GeneratedDeckBuilder
{
    /// <summary>Writes the PDF beside a deck the operator just saved. Never lets a PDF failure undo the save.</summary>
    public static void ExportPdf(string powerPoint)
    {
        // A blank path means there is nothing to export, so the call returns at once.
        if (string.IsNullOrWhiteSpace(powerPoint))
        {
            return;
        }

        // Every exception is caught and logged here, so Build still returns the path of the .pptx
        // it has already written.
        try
        {
            WorshipDeckPdfFile.ExportBeside(powerPoint);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not save the PDF beside " + powerPoint, ex);
        }
    }

    /// <summary>
    /// Builds one generated deck for the service day and returns the path of the deck that was
    /// written, or an empty string when there is no definition, content or output folder.
    /// </summary>
    public static string Build(GeneratedDeckDefinition definition, IDeckContent content, DateTime serviceDay)
    {
        if (definition == null || content == null)
        {
            return string.Empty;
        }

        // The folder is trimmed before the check, so a folder of only spaces counts as missing and
        // Build returns an empty string.
        string outputFolder = (definition.OutputFolder ?? string.Empty).Trim();
        if (outputFolder.Length == 0)
        {
            return string.Empty;
        }

        Directory.CreateDirectory(outputFolder);
        // The file name is the cleaned definition name plus the day in invariant yyyy-MM-dd form.
        // For example, a name of "Youth/Night!" gives "Youth Night <day>.pptx", and the format
        // does not change with the machine's culture.
        string path = Path.Combine(outputFolder, Safe(definition.Name) + " " + serviceDay.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".pptx");

        List<OneOffSlide> slides = new List<OneOffSlide>();
        // Each entry is a pair in which Item1 is the slide title and Item2 is the body.
        foreach (var item in content.Slides)
        {
            string title = item.Item1;
            string body = item.Item2;
            slides.Add(new OneOffSlide { Title = title, Body = body });
        }

        // Content with no slides still gives a one-slide deck that carries only the content title.
        if (slides.Count == 0)
        {
            slides.Add(new OneOffSlide { Title = content.Title, Body = string.Empty });
        }

        SlideDeckExport.WritePptx(new OneOffDeck { Name = content.Title, Slides = slides }, path);
        // Called after WritePptx so the PDF is made from the file that was just written.
        ExportPdf(path);
        return path;
    }

    /// <summary>Opens PowerPoint with alert prompts turned off.</summary>
    public static Microsoft.Office.Interop.PowerPoint.Application OpenApplication()
    {
        try
        {
            // Creating the instance and turning alerts off run as one delegate inside Retry, so
            // the instance returned always has its prompts suppressed.
            Func<Microsoft.Office.Interop.PowerPoint.Application> open = delegate
            {
                Microsoft.Office.Interop.PowerPoint.Application application = PowerPointCom.Create();
                application.DisplayAlerts = PpAlertLevel.ppAlertsNone;
                return application;
            };

            return PowerPointCom.Retry(open, null, null, null);
        }
        catch (Exception ex) when (OfficeApplicationMissing.IsMissing(ex))
        {
            throw new OfficeApplicationMissingException(OfficeProgram.PowerPoint, ex);
        }
    }

    public static Microsoft.Office.Interop.PowerPoint.Presentation AddBlank(Microsoft.Office.Interop.PowerPoint.Application application)
    {
        return PowerPointCom.Retry(delegate
        {
            // The argument msoTrue is the WithWindow flag, so the blank presentation opens in a
            // visible window.
            return application.Presentations.Add(MsoTriState.msoTrue);
        }, null, null, null);
    }

    public static Microsoft.Office.Interop.PowerPoint.Presentation OpenFile(Microsoft.Office.Interop.PowerPoint.Application application, string path, MsoTriState readOnly, MsoTriState untitled, MsoTriState withWindow)
    {
        return PowerPointCom.Retry(delegate
        {
            // The flags are passed in PowerPoint's order: ReadOnly, Untitled, then WithWindow.
            return application.Presentations.Open(path, readOnly, untitled, withWindow);
        }, null, null, null);
    }

    public static void Save(Microsoft.Office.Interop.PowerPoint.Presentation presentation, string path)
    {
        PowerPointCom.Retry(delegate
        {
            presentation.SaveAs(path, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
        });
    }

    public static void SavePdf(Microsoft.Office.Interop.PowerPoint.Presentation presentation, string pdfPath)
    {
        PowerPointCom.Retry(delegate
        {
            presentation.SaveAs(pdfPath, PpSaveAsFileType.ppSaveAsPDF, MsoTriState.msoTriStateMixed);
        });
    }

    public static void ExportFixedFormat(Microsoft.Office.Interop.PowerPoint.Presentation presentation, string pdfPath)
    {
        PowerPointCom.Retry(delegate
        {
            // The arguments ask for a screen-quality PDF of every slide, without slide frames and
            // without hidden slides.
            presentation.ExportAsFixedFormat(
                pdfPath,
                PpFixedFormatType.ppFixedFormatTypePDF,
                PpFixedFormatIntent.ppFixedFormatIntentScreen,
                MsoTriState.msoFalse,
                PpPrintHandoutOrder.ppPrintHandoutVerticalFirst,
                PpPrintOutputType.ppPrintOutputSlides,
                MsoTriState.msoFalse,
                null,
                PpPrintRangeType.ppPrintAll,
                string.Empty,
                false,
                true,
                true,
                true,
                false,
                Type.Missing);
        });
    }

    /// <summary>
    /// Closes the presentation, quits PowerPoint when it is idle, and releases both.
    /// </summary>
    public static void Release(Microsoft.Office.Interop.PowerPoint.Presentation presentation, Microsoft.Office.Interop.PowerPoint.Application application, Action<string> report = null)
    {
        // The presentation and the application are closed and released one after the other. A
        // failure on the first does not stop the second, and a "disconnected" exception is ignored
        // without any report.
        if (presentation != null)
        {
            try
            {
                presentation.Close();
            }
            catch (Exception ex) when (OfficeApplicationMissing.IsDisconnected(ex))
            {
            }
            catch (Exception ex)
            {
                if (report != null)
                {
                    // Every other close failure is passed to the optional report callback, but
                    // only non-COM exceptions also go to the log.
                    report(ex.Message);
                }

                if (ex is not COMException)
                {
                    SimpleFileLogger.LogError("Could not close the PowerPoint presentation.", ex);
                }
            }

            ReleaseCom(presentation);
        }

        if (application != null)
        {
            try
            {
                // Whether PowerPoint actually quits is decided by
                // PrineZoMain.QuitPowerPointIfIdle, and the reference is released either way.
                PrineZoMain.QuitPowerPointIfIdle(application);
            }
            catch (Exception ex) when (OfficeApplicationMissing.IsDisconnected(ex))
            {
            }
            catch (Exception ex)
            {
                if (report != null)
                {
                    report(ex.Message);
                }

                if (ex is not COMException)
                {
                    SimpleFileLogger.LogError("Could not close PowerPoint.", ex);
                }
            }

            ReleaseCom(application);
        }

        // Collection and finalization run twice so that COM wrappers still held by unreachable
        // objects are finalized and drop their references to PowerPoint.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    public static void WritePdfBeside(string powerPoint)
    {
        // A null PDF path makes the overload put the PDF next to the deck with a .pdf extension.
        WritePdfBeside(powerPoint, null);
    }

    /// <summary>
    /// Exports a PDF of the deck from a temporary copy, so the deck itself is never saved.
    /// Skipped when PowerPoint has the deck open for editing.
    /// </summary>
    public static void WritePdfBeside(string powerPoint, string pdfPath)
    {
        if (string.IsNullOrWhiteSpace(powerPoint) || !File.Exists(powerPoint))
        {
            return;
        }

        // For example, Decks\Service.pptx gives Decks\Service.pdf. An explicit path is used as
        // given, but only after the .pdf check below.
        string destination = string.IsNullOrWhiteSpace(pdfPath) ? Path.ChangeExtension(powerPoint, ".pdf") : pdfPath;
        if (!destination.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
        {
            SimpleFileLogger.LogWarning("Refused to export a deck PDF because the destination is not a PDF. " + destination, null);
            return;
        }

        // This stops a PDF path that points at the deck itself from overwriting the PowerPoint.
        if (SameFile(powerPoint, destination))
        {
            SimpleFileLogger.LogWarning("Refused to overwrite the PowerPoint while exporting a PDF. " + powerPoint, null);
            return;
        }

        if (PowerPointExportSafety.IsOpenForEdit(powerPoint))
        {
            PowerPointExportSafety.Log("skipped, PowerPoint has the file open " + powerPoint);
            return;
        }

        string localCopy;
        try
        {
            // Only IO and access failures end the export quietly here; any other exception from
            // the copy propagates to the caller.
            localCopy = PowerPointExportSafety.CopyForExport(powerPoint);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            PowerPointExportSafety.Log("could not copy " + powerPoint + " " + ex.Message);
            return;
        }

        // The deck's write time is taken before export so a change during export can be noticed. A
        // change only adds a warning to the log.
        long writeTimeBefore = File.GetLastWriteTimeUtc(powerPoint).Ticks;
        Microsoft.Office.Interop.PowerPoint.Application application = null;
        Microsoft.Office.Interop.PowerPoint.Presentation opened = null;
        string temporaryPdf = null;
        // This is recorded before this code starts its own instance, so ReleaseExport can leave
        // running a PowerPoint the operator already had open.
        bool userWasRunning = PowerPointExportSafety.UserIsRunning();
        try
        {
            PowerPointExportSafety.Log("interop export of the copy, user PowerPoint running " + userWasRunning);
            application = OpenApplication();
            // The copy opens read-only, titled and without a window, so PowerPoint never touches
            // the original deck.
            opened = OpenFile(application, localCopy, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);

            // The temporary PDF goes in the destination folder. When the destination is a bare
            // file name with no folder, the system temp folder is used instead.
            string directory = Path.GetDirectoryName(destination);
            if (string.IsNullOrWhiteSpace(directory))
            {
                directory = Path.GetTempPath();
            }

            // A new Guid in "N" form makes the temporary name unique, so two exports into one
            // folder do not collide.
            string temporary = Path.Combine(directory, ".lorlevel-pdf-" + Guid.NewGuid().ToString("N") + ".pdf");
            ExportFixedFormat(opened, temporary);

            // The name PowerPoint actually wrote is looked up and checked for existence. When it
            // is missing, the export stops and the finally block still cleans up.
            temporaryPdf = AnnouncementPdfNames.FindWritten(temporary);
            if (string.IsNullOrWhiteSpace(temporaryPdf) || !File.Exists(temporaryPdf))
            {
                SimpleFileLogger.LogWarning("PowerPoint did not write a PDF for " + powerPoint, null);
                return;
            }

            // The destination is overwritten only after a complete PDF exists, so a failed export
            // leaves any earlier PDF in place.
            File.Copy(temporaryPdf, destination, true);
            long writeTimeAfter = File.GetLastWriteTimeUtc(powerPoint).Ticks;
            if (writeTimeAfter != writeTimeBefore)
            {
                SimpleFileLogger.LogWarning("The PowerPoint write time changed while its PDF was exported. The PowerPoint was not saved by LorleVel. " + powerPoint, null);
            }

            SimpleFileLogger.LogInfo("Deck PDF replaced from " + powerPoint + " to " + destination);
        }
        catch (OfficeApplicationMissingException ex)
        {
            // Only the missing-Office case is handled here; other exceptions propagate after the
            // finally block has run.
            OfficeApplicationMissing.Show(null, ex.Program);
        }
        finally
        {
            // The export presentation is closed before DeleteCopy runs, so the copy is no longer
            // open in PowerPoint when it is deleted.
            ReleaseExport(opened, application, userWasRunning);
            PowerPointExportSafety.DeleteCopy(localCopy);
            try
            {
                // The temporary file is kept if it resolves to the destination, because deleting
                // it would remove the finished PDF.
                if (!string.IsNullOrWhiteSpace(temporaryPdf) && File.Exists(temporaryPdf) && !SameFile(temporaryPdf, destination))
                {
                    File.Delete(temporaryPdf);
                }
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                SimpleFileLogger.LogWarning("A temporary deck PDF could not be removed. " + ex.Message, null);
            }
        }
    }

    /// <summary>
    /// Closes the export presentation and releases it. PowerPoint is quit only when the operator
    /// was not running it and no other presentation is open.
    /// </summary>
    public static void ReleaseExport(Microsoft.Office.Interop.PowerPoint.Presentation presentation, Microsoft.Office.Interop.PowerPoint.Application application, bool userWasRunning)
    {
        if (presentation != null)
        {
            try
            {
                presentation.Close();
                PowerPointExportSafety.Log("closed the export presentation");
            }
            catch (Exception ex) when (OfficeApplicationMissing.IsDisconnected(ex))
            {
                PowerPointExportSafety.Log("the export presentation was already closed");
            }
            catch (Exception ex)
            {
                PowerPointExportSafety.Log("could not close the export presentation " + ex.Message);
            }

            ReleaseCom(presentation);
        }

        if (application == null)
        {
            return;
        }

        try
        {
            // PowerPoint keeps running if the operator had it open before the export or if any
            // presentation is still open in it.
            bool anotherPresentationIsOpen = userWasRunning || application.Presentations.Count > 0;
            if (!anotherPresentationIsOpen)
            {
                application.Quit();
                PowerPointExportSafety.Log("quit the export instance");
            }
            else
            {
                PowerPointExportSafety.Log("did not quit PowerPoint because the user has it open");
            }
        }
        catch (Exception ex) when (OfficeApplicationMissing.IsDisconnected(ex))
        {
            PowerPointExportSafety.Log("the export instance was already closed");
        }
        catch (Exception ex)
        {
            PowerPointExportSafety.Log("could not finish the export instance " + ex.Message);
        }

        ReleaseCom(application);
    }

    /// <summary>
    /// A release on an object that is already disconnected or invalid is ignored, so cleanup in
    /// finally blocks does not throw for these cases.
    /// </summary>
    private static void ReleaseCom(object com)
    {
        try
        {
            Marshal.ReleaseComObject(com);
        }
        catch (COMException ex) when (OfficeApplicationMissing.IsDisconnected(ex))
        {
        }
        catch (InvalidComObjectException)
        {
        }
    }

    /// <summary>
    /// Paths are compared as full paths, ignoring case. If a path cannot be resolved, the raw
    /// strings are compared instead.
    /// </summary>
    private static bool SameFile(string left, string right)
    {
        try
        {
            return string.Equals(
                Path.GetFullPath(left),
                Path.GetFullPath(right),
                StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception ex) when (ex is ArgumentException or NotSupportedException or PathTooLongException)
        {
            return string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Letters, digits, spaces and hyphens are kept and every other character becomes a space. For
    /// example, "Youth/Night!" becomes "Youth Night" after the final trim, and a name with nothing
    /// left falls back to "Deck".
    /// </summary>
    private static string Safe(string name)
    {
        StringBuilder sb = new StringBuilder();
        string trimmed = (name ?? string.Empty).Trim();
        for (int i = 0; i < trimmed.Length; i++)
        {
            char ch = trimmed[i];
            sb.Append(char.IsLetterOrDigit(ch) || ch == ' ' || ch == '-' ? ch : ' ');
        }

        string cleaned = sb.ToString().Trim();
        return cleaned.Length == 0 ? "Deck" : cleaned;
    }
}
