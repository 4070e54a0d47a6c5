/*
 * Starts the announcements deck for a chosen Sunday. TryChooseSundayStart asks about a file
 * already saved for that Sunday and resolves a start plan. StartWeekDeckAsync opens a live session
 * from that plan under a progress window, reads the slides, gathers the week's data, builds the
 * slide plan and offers to drop duplicate slides, then applies or keeps the deck and opens the
 * editor. GatherWeekAsync runs the database, calendar and sermon reads on a worker thread through
 * GatherOffTheUi, then awaits the web reads on the UI context. The read helpers log their failures
 * and return null, so missing data leaves fields empty and the start goes on.
 * ThisSundayAnnouncementsFile finds the deck or its PDF, and it checks first the path that the
 * last start recorded.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using MuxHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using P = DocumentFormat.OpenXml.Presentation;
using PrineZo.Forms;
using PrineZo.UI;
using A = DocumentFormat.OpenXml.Drawing;
using PowerPointApp = Microsoft.Office.Interop.PowerPoint.Application;
using PowerPointMsoTriState = Microsoft.Office.Core.MsoTriState;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PdfiumViewer;
using LorleVel.Tithely;
using Shape = DocumentFormat.OpenXml.Presentation.Shape;
using TextBody = DocumentFormat.OpenXml.Presentation.TextBody;
using System.Text.Json;

namespace PrineZo
{
    public partial class FormAnnouncements : Form
    {
        private static readonly FormAnnouncements _instance = new FormAnnouncements();

        /// <summary>
        /// Runs on the UI thread; the progress window is shown before the first await, and
        /// Task.Yield returns to the message loop so the window can draw before the slow work
        /// starts.
        /// </summary>
        private async Task StartWeekDeckAsync(DateTime sunday, string folder, string templatePath)
        {
            AnnouncementStartPlan start;
            if (!TryChooseSundayStart(sunday, folder, templatePath, out start)) return;
            bool reopen = start.Kind == AnnouncementStartKind.OpenExisting;
            // A reopen shows OpeningThis, a copy from the template shows Reading, and any other
            // copy shows OpeningLast.
            string firstStep = reopen ? "AnnouncementProgress_OpeningThis"
                : start.Copy.FromTemplate ? "AnnouncementProgress_Reading" : "AnnouncementProgress_OpeningLast";
            FormAnnouncementProgress progress = new FormAnnouncementProgress();
            progress.Report(Strings.Get(firstStep), 15);
            // HoldInFront is called again after the show and after each step that can bring
            // another window forward, such as session.BringForward or a message box.
            progress.HoldInFront();
            OwnedDialog.ShowOwnedInFront(this, progress);
            progress.HoldInFront();
            await Task.Yield();
            AnnouncementLiveSession session;
            AnnouncementWeekInput input;
            IReadOnlyList<AnnouncementPlannedSlide> plan;
            FormEditAnnouncements editor;
            try
            {
                // Opens the chosen file in place when reopening; otherwise it uses the plan's copy
                // source and destination paths.
                session = reopen
                    ? AnnouncementLiveSession.OpenExisting(start.OpenPath)
                    : AnnouncementLiveSession.OpenSavedAs(start.Copy.SourcePath, start.Copy.DestinationPath);
                // The progress window is closed here, and the finally block checks IsDisposed
                // before it closes again.
                if (session == null)
                {
                    if (!progress.IsDisposed) progress.Close();
                    // The progress window has to be gone before the message box
                    // appears, or the two would sit behind one another.
                    Instance.Ask("Creation Error", Strings.Get("EditAnnouncements_OpenFailed"), "Continue", false);
                    return;
                }
                session.BringForward();
                progress.HoldInFront();
                // Recorded so that ThisSundayAnnouncementsFile later returns this deck, and the
                // PDF beside it, for this Sunday.
                _createdAnnouncementSunday = sunday.Date;
                _createdDeckPath = reopen ? start.OpenPath : start.Copy.DestinationPath;

                progress.Report(Strings.Get("AnnouncementProgress_ReadingPictures"), 40);
                IReadOnlyList<AnnouncementSeenSlide> slides = await session.ReadSlidesAsync();
                progress.HoldInFront();
                progress.Report(Strings.Get("AnnouncementProgress_ReadingCalendar"), 65);
                input = await GatherWeekAsync(sunday, slides);
                // True only for OpenExisting; every copy start sets it to false.
                input.CountsBelongToThisSunday = start.Kind == AnnouncementStartKind.OpenExisting;
                plan = AnnouncementWeekPlan.Build(input);
                // The user is asked before any duplicate is removed; ReleaseFront lets the message
                // box sit above the progress window, and HoldInFront restores it afterwards.
                IReadOnlyList<int> generated = AnnouncementWeekPlan.GeneratedDuplicates(input);
                bool removeGenerated = false;
                if (generated.Count > 0)
                {
                    progress.ReleaseFront();
                    string generatedNames = AnnouncementWeekPlan.GeneratedDuplicateList(input, generated);
                    string generatedMessage = Strings.Get("EditAnnouncements_RemoveGenerated");
                    // The duplicate names, when there are any, go after a blank line under the
                    // question.
                    if (generatedNames.Length > 0) generatedMessage += Environment.NewLine + Environment.NewLine + generatedNames;
                    removeGenerated = OwnedDialog.ShowMessage(this, generatedMessage,
                        Strings.Get("EditAnnouncements_RemoveGeneratedTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                    progress.HoldInFront();
                }
                if (removeGenerated)
                {
                    // Filters by SourceNumber; for example, generated numbers 4 and 7 drop the
                    // planned slides from sources 4 and 7, and the rest keep their order.
                    List<AnnouncementPlannedSlide> kept = new List<AnnouncementPlannedSlide>();
                    HashSet<int> gone = new HashSet<int>(generated);
                    foreach (AnnouncementPlannedSlide slide in plan) if (!gone.Contains(slide.SourceNumber)) kept.Add(slide);
                    plan = kept;
                }
                // For CopyPrior, Apply receives the generated numbers only if removal was
                // accepted, and an empty array otherwise; its progress keys are localized before
                // they are shown. A start that is neither CopyPrior nor OpenExisting skips both
                // branches.
                if (start.Kind == AnnouncementStartKind.CopyPrior)
                {
                    await session.Apply(input, plan, removeGenerated ? generated : new int[0],
                        (key, percent) => progress.Report(Strings.Get(key), percent));
                }
                else if (reopen)
                {
                    IReadOnlyList<int> blanks = AnnouncementWeekPlan.BlankDuplicates(input);
                    bool removeBlanks = false;
                    if (blanks.Count > 0)
                    {
                        progress.ReleaseFront();
                        removeBlanks = OwnedDialog.ShowMessage(this, Strings.Get("EditAnnouncements_RemoveBlanks"),
                            Strings.Get("EditAnnouncements_RemoveBlanksTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                        progress.HoldInFront();
                    }
                    // Merges the accepted blank and generated numbers and orders them highest
                    // first; for example, blanks [3] and generated [5, 2] give [5, 3, 2], so
                    // removing by position does not shift a number still waiting.
                    List<int> drop = new List<int>();
                    if (removeBlanks) drop.AddRange(blanks);
                    if (removeGenerated) drop.AddRange(generated);
                    drop.Sort();
                    drop.Reverse();
                    progress.Report(Strings.Get("AnnouncementProgress_SavingThis"), 90);
                    session.KeepExistingDeck(plan, drop);
                }
            }
            finally { if (!progress.IsDisposed) progress.Close(); }
            if (session == null) return;
            // The editor receives the filtered plan, not the one built before the duplicate
            // question.
            editor = new FormEditAnnouncements(session, input, plan);
            OwnedDialog.ShowOwnedInFront(this, editor);
        }

        /// <summary>
        /// Decides what a choice of this Sunday's date must do. A file already
        /// saved for the Sunday is offered before anything else.
        /// </summary>
        private bool TryChooseSundayStart(DateTime sunday, string folder, string templatePath, out AnnouncementStartPlan start)
        {
            // If no file exists, reopen stays null and replace stays false, and Resolve decides on
            // its own.
            string existing = AnnouncementWeekFiles.ForSunday(folder, sunday, ".pptx");
            bool? reopen = null;
            bool replace = false;
            if (!string.IsNullOrWhiteSpace(existing))
            {
                string existingName = Path.GetFileName(existing);
                // Existing sets reopen to true; any other answer except Cancelled leads to a
                // second question, where only Replace sets replace. Cancelled at either question
                // returns false with a default plan.
                AnnouncementSundayAnswer choice = FormAnnouncementSundayChoice.AskExisting(this, existingName);
                if (choice == AnnouncementSundayAnswer.Cancelled) { start = default(AnnouncementStartPlan); return false; }
                reopen = choice == AnnouncementSundayAnswer.Existing;
                if (!reopen.Value)
                {
                    AnnouncementSundayAnswer overwrite = FormAnnouncementSundayChoice.AskReplace(this, existingName);
                    if (overwrite == AnnouncementSundayAnswer.Cancelled) { start = default(AnnouncementStartPlan); return false; }
                    replace = overwrite == AnnouncementSundayAnswer.Replace;
                }
            }
            start = AnnouncementSundayStart.Resolve(folder, sunday, templatePath, reopen, replace);
            // A plan that is not Ready is reported here, so the caller returns before any progress
            // window appears.
            if (!start.Ready)
            {
                Instance.Ask("Creation Error", Strings.Get("EditAnnouncements_OpenFailed"), "Continue", false);
                return false;
            }
            return true;
        }

        private string ThisSundayAnnouncementsFile(string extension)
        {
            // Uses the Sunday of the last started deck if there is one, and otherwise the next
            // Sunday from today.
            DateTime sunday = _createdAnnouncementSunday ?? GetNextSunday(DateTime.Today);
            // The recorded deck path wins: .pptx returns it if the file exists, and .pdf returns
            // the same name with a .pdf extension, e.g. "X.pptx" gives "X.pdf". Extensions are
            // compared without regard to case.
            if (!string.IsNullOrWhiteSpace(_createdDeckPath))
            {
                if (extension.Equals(".pptx", StringComparison.OrdinalIgnoreCase) && File.Exists(_createdDeckPath)) return _createdDeckPath;
                string madePdf = Path.ChangeExtension(_createdDeckPath, ".pdf");
                if (extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase) && File.Exists(madePdf)) return madePdf;
            }
            // Otherwise the folder is searched for this Sunday's file; a PDF request also accepts
            // a PDF beside the folder's deck. Null when nothing is found.
            string exact = AnnouncementWeekFiles.ForSunday(GetAnnouncementsFolder(), sunday, extension);
            if (!string.IsNullOrWhiteSpace(exact)) return exact;
            if (extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                string deck = AnnouncementWeekFiles.ForSunday(GetAnnouncementsFolder(), sunday, ".pptx");
                if (!string.IsNullOrWhiteSpace(deck))
                {
                    string derivedPdf = Path.ChangeExtension(deck, ".pdf");
                    if (File.Exists(derivedPdf)) return derivedPdf;
                }
            }
            return null;
        }

        private async Task<AnnouncementWeekInput> GatherWeekAsync(DateTime sunday, IReadOnlyList<AnnouncementSeenSlide> slides)
        {
            // ConfigureAwait(true) resumes on the UI context, so the later web reads and the
            // caller continue on the UI thread.
            AnnouncementWeekInput gathered = await Task.Run(() => GatherOffTheUi(sunday)).ConfigureAwait(true);
            // The reported service date, not the chosen Sunday itself, is used for the headcount,
            // website and viewer reads.
            DateTime reported = WorshipHeadcountRules.ReportedService(sunday);
            // Only a Sunday the worship database has no number for yet is asked
            // of the website.
            if (gathered.InPerson == null)
            {
                // A website failure is logged and InPerson stays null.
                try { gathered.InPerson = await WorshipHeadcountSync.TryReadAsync(reported).ConfigureAwait(true); }
                catch (Exception exception) { SimpleFileLogger.LogWarning("Last week's attendance could not be read from the website. " + exception.Message); }
            }
            gathered.UniqueViewers = await ReadSundayMorningViewersAsync(reported).ConfigureAwait(true);
            // The slides read from the session are attached last, after all the counts.
            gathered.Slides = slides;
            return gathered;
        }

        private AnnouncementWeekInput GatherOffTheUi(DateTime sunday)
        {
            SermonPick picked = SermonAnnouncementChoice.Evaluate(sunday, ReadSermonSources(sunday));
            // When one source has the sermon, the picked text is used; otherwise the app's own
            // sermon is used. Either may be null, giving empty sermon fields.
            SermonText chosen = picked.Kind == SermonPickKind.Ready ? picked.Chosen : picked.InApp;
            // The sermon's own DateText is used when it is not blank; otherwise the Sunday is
            // formatted as M/d/yyyy in the invariant culture before MonthDayYear rewrites it.
            string sermonDate = chosen == null ? string.Empty : AnnouncementSlidePhrases.MonthDayYear(
                string.IsNullOrWhiteSpace(chosen.DateText) ? sunday.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture) : chosen.DateText);
            var deacon = AnnouncementSlideIdentity.SplitName(DeaconNameForSlide(sunday));
            DateTime reported = WorshipHeadcountRules.ReportedService(sunday);
            int? inPerson = ReadInPerson(reported);
            int? sundaySchool = ReadSundaySchool(reported);
            IReadOnlyList<UpcomingEventSlide> events = LoadCenterEvents(sunday);
            string monthImage = GetAppropriateMonthBackgroundImagePath(sunday);
            // A missing month background gives an empty path rather than a path to a file that
            // does not exist.
            if (!File.Exists(monthImage)) monthImage = string.Empty;
            return new AnnouncementWeekInput
            {
                Sunday = sunday.Date, MonthImagePath = monthImage,
                SermonTitle = chosen?.Title ?? string.Empty,
                Scripture = chosen?.Scripture ?? string.Empty,
                Speaker = chosen?.Speaker ?? string.Empty,
                SermonDate = sermonDate,
                DeaconFirst = deacon.First, DeaconLast = deacon.Last,
                InPerson = inPerson,
                SundaySchool = sundaySchool,
                // "Calendar Available" and "no services this day" are different
                // answers.
                CalendarAvailable = events != null,
                Events = events ?? (IReadOnlyList<UpcomingEventSlide>)new UpcomingEventSlide[0],
                NurseryEmail = NurseryScheduleMail.TryRead(sunday),
                NurseryPrefill = NurserySlideText(sunday)
            };
        }

        /// <summary>
        /// Google and church events are combined into one source list and planned together; any
        /// exception is logged and gives null, which GatherOffTheUi turns into CalendarAvailable
        /// false with an empty event list.
        /// </summary>
        private static IReadOnlyList<UpcomingEventSlide> LoadCenterEvents(DateTime sunday)
        {
            List<UpcomingEventSource> sources = new List<UpcomingEventSource>();
            try
            {
                AppendGoogleEvents(sources, sunday);
                AppendChurchEvents(sources, sunday);
                return UpcomingEventPlanner.Plan(sources, sunday, null, true);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("The announcements calendar could not be read. " + exception.Message);
                return null;
            }
        }

        private static int? ReadSundaySchool(DateTime reported)
        {
            try
            {
                int scheduled, documented;
                // Only the Coverage result is returned; the scheduled and documented counts are
                // discarded.
                return SundaySchoolClassCountDatabase.Instance.Coverage(reported, out scheduled, out documented);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("Last week's Sunday School total could not be read. " + exception.Message);
                return null;
            }
        }

        private static int? ReadInPerson(DateTime reported)
        {
            try { return WorshipHeadcountDatabase.Instance.SumInPerson(reported); }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("Last week's in-person attendance could not be read. " + exception.Message);
                return null;
            }
        }

        private static async Task<int?> ReadSundayMorningViewersAsync(DateTime reported)
        {
            try
            {
                // Any exception from the fetch or the count is logged and gives null, so the slide
                // has no viewer number.
                MuxSundayViewers report = await MuxAssetEmbed.TryViewersForDateAsync(reported).ConfigureAwait(true);
                return AnnouncementAttendance.SundayMorningViewers(report.Services);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("Mux unique viewers for last Sunday morning were not available. " + exception.Message);
                return null;
            }
        }

        private enum TemplateTextSpot
        {
            MiddleBottom = 0,
            Center = 1,
            CenterRight = 2
        }
    }
}
