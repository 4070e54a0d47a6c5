/*
 * Builds the parts of an announcements PowerPoint that change from week to week. It asks for and
 * confirms the deck date, then picks a free file name. It gathers worship, Sunday school and
 * online attendance for the slide, using the local database first, then the website, then a
 * prompt. It collects public Google Calendar and church-database events for the upcoming window
 * and copies still-relevant event slides from the newest earlier deck. It also inserts new event
 * slides, each reviewed through ReviewKeyAsync, and copies the finished temp deck to its final
 * path.
 */
using Google.Apis.Calendar.v3.Data;
using Microsoft.Office.Interop.PowerPoint;
using PrineZo.Security;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using PrineZo;
using static PrineZo.PrineZoMain;
using System.IO;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Convert = System.Convert;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Drawing;

namespace PrineZo
{
    public partial class FormAnnouncements : Form
    {
        /// <summary>
        /// Keeps asking until a date parses month-first or the user leaves the answer blank, then
        /// asks for a final confirmation; the ref date is updated as soon as a date parses, so it
        /// keeps the new value even when the user declines the confirmation.
        /// </summary>
        bool TryConfirmAnnouncementDate(ref DateTime announcementDate)
        {
            while (true)
            {
                ReportCreateProgress(10);
                string value = Instance.Ask("Create Announcements PowerPoint", "Enter desired date for Announcements PowerPoint (MM/DD/YYYY):", Strings.Get("AnnouncementCreate_UseDate"), true, announcementDate.ToString("MM/dd/yyyy"), string.Empty, false, string.Empty, true, true);
                // A blank or whitespace answer is treated as cancelling the whole creation.
                if (string.IsNullOrWhiteSpace(value)) return false;
                DateTime parsed;
                if (AppLanguage.TryParseMonthFirst(value, out parsed))
                {
                    announcementDate = parsed.Date;
                    break;
                }
                Instance.Ask("Invalid Date", "The entered date is invalid. Enter the date as MM/DD/YYYY.", "Continue", false);
            }
            string confirmText = Strings.Get("AnnouncementCreate_Confirm");
            string confirm = Instance.Ask("Create Announcements PowerPoint", $"Create Announcements PowerPoint for {announcementDate:MMM dd yyyy}?", confirmText, false, string.Empty, Strings.Get("AnnouncementCreate_Cancel"), false, string.Empty, false, true);
            // Only an answer that matches the confirm label exactly (ordinal) proceeds; the cancel
            // label or any other reply returns false.
            if (!string.Equals(confirm, confirmText, StringComparison.Ordinal)) return false;
            return true;
        }

        /// <summary>
        /// Tries the plain file name first, then the numbered form starting at 1, and returns the
        /// first path that does not yet exist. For example, if the plain name and number 1 are
        /// taken, number 2 is returned.
        /// </summary>
        static string NextAnnouncementsFilePath(string announcementsFolder, DateTime announcementDate)
        {
            string date = announcementDate.ToString("MMM dd yyyy", System.Globalization.CultureInfo.CurrentCulture);
            string name = string.Format(Strings.Gen_Ppt_AnnouncementsFile, date);
            string path = Path.Combine(announcementsFolder, name);
            int number = 1;
            while (File.Exists(path))
            {
                name = string.Format(Strings.Gen_Ppt_AnnouncementsFileN, date, number);
                path = Path.Combine(announcementsFolder, name);
                number++;
            }
            return path;
        }

        /// <summary>
        /// Gathers everything for the attendance slide: the headcount text, the Sunday school line,
        /// the online total and a review note, plus the four Sundays that end at the reported
        /// service. Each data source fails separately, so one bad source does not stop the others.
        /// </summary>
        static async Task<(string Attendance, string School, int? OnlineGathering, string OnlineGatheringNote, IReadOnlyList<WorshipSundayCount> Sundays)> LoadAttendanceSlideAsync(
            DateTime announcementSunday)
        {
            DateTime serviceDate = WorshipHeadcountRules.ReportedService(announcementSunday);
            // May prompt the user and may save a count, so it runs before the Sundays are read
            // from the database.
            string attendance = await HeadcountForSlideAsync(announcementSunday);
            var sundays = LoadWorshipSundays(announcementSunday);
            // If the newest Sunday is the reported service, still has no stored count, and the
            // headcount text parses, the parsed value is filled in. This keeps the chart
            // consistent with the headline even when saving the count failed.
            if (sundays.Count > 0 && sundays[0].Date.Date == serviceDate.Date
                && !sundays[0].Count.HasValue && WorshipHeadcountRules.TryParse(attendance, out int savedCount))
                sundays[0] = new WorshipSundayCount(sundays[0].Date, savedCount);
            // These stay 0 if Coverage throws, which PartialClassNote then receives in place of
            // real totals.
            int savedClasses = 0;
            int activeClasses = 0;
            int? classes;
            try
            {
                classes = SundaySchoolClassCountDatabase.Instance.Coverage(
                    serviceDate, out savedClasses, out activeClasses);
            }
            catch (Exception)
            {
                classes = null;
            }
            string school = SundaySchoolClassCountRules.SlideLine(classes);
            MuxHelper.MuxSundayViewers mux;
            try { mux = await WorshipHeadcountMuxPull.PullDateAsync(serviceDate, false); }
            catch (Exception exception) { mux = MuxHelper.MuxSundayViewers.Failed("call-failed", exception.Message); }
            int? online;
            string onlineReason = string.Empty;
            try
            {
                online = WorshipHeadcountDatabase.Instance.SumOnline(serviceDate);
                // The stored reason is asked for only when no online sum exists; if SumOnline
                // throws, the reason stays empty and the mux reason is used instead.
                if (!online.HasValue) onlineReason = WorshipHeadcountDatabase.Instance.OnlineReason(serviceDate);
            }
            catch (Exception)
            {
                online = null;
            }
            // Falls back to the mux reason, or to "call-failed" when the mux gave none, so a
            // missing online number always carries some reason.
            if (!online.HasValue && onlineReason.Length == 0)
                onlineReason = string.IsNullOrWhiteSpace(mux.Reason) ? "call-failed" : mux.Reason;
            // The online reason is passed only when the online total is missing; the mux detail is
            // always passed.
            string note = WorshipServiceHeadcountRules.ReviewNote(
                WorshipServiceHeadcountRules.PartialClassNote(savedClasses, activeClasses),
                online.HasValue ? string.Empty : onlineReason,
                mux.Detail);
            return (attendance, school, online, note, sundays);
        }

        /// <summary>
        /// Resolves the reported service's count in a fixed order: local database, then the website
        /// (saving any value found locally), then a prompt. Returns the count as invariant digits,
        /// or an em dash when the user skips.
        /// </summary>
        static async Task<string> HeadcountForSlideAsync(DateTime announcementSunday)
        {
            DateTime serviceDate = WorshipHeadcountRules.ReportedService(announcementSunday);
            int? saved = ReadWorshipCount(serviceDate);
            if (!saved.HasValue)
            {
                try { saved = await WorshipHeadcountSync.TryReadAsync(serviceDate); }
                catch (Exception ex) { SimpleFileLogger.LogWarning("The worship count was not read from the website.", ex); saved = null; }
                // A count read from the website is stored locally so later runs find it without
                // another web call.
                if (saved.HasValue) TrySaveWorshipCount(serviceDate, saved.Value);
            }
            if (saved.HasValue)
                return saved.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string skip = Strings.Get("WorshipCount_Skip");
            string question = Strings.Get("WorshipCount_Prompt");
            int parsedValue;
            // Re-asks with the invalid-input message until Interpret reports Saved or Skipped; any
            // other result loops.
            while (true)
            {
                string value = Instance.Ask(Strings.Get("WorshipCount_PromptTitle"), question,
                    Strings.Get("WorshipCount_SaveAndContinue"), true, string.Empty, skip, false, string.Empty, false, true,
                    "WorshipCount_Save_ToolTip", "WorshipCount_Skip_ToolTip", "WorshipCount_Count_ToolTip");
                var choice = WorshipCountSlide.Interpret(value, skip, out parsedValue);
                if (choice == WorshipCountSlide.Choice.Skipped) return "—";
                if (choice == WorshipCountSlide.Choice.Saved) break;
                question = Strings.Get("WorshipCount_Invalid");
            }
            // The typed count is saved locally before the website write, so a failed upload still
            // leaves the local copy; upload errors are only logged.
            TrySaveWorshipCount(serviceDate, parsedValue);
            try { await WorshipHeadcountSync.TryWriteAsync(serviceDate, parsedValue); }
            catch (Exception ex) { SimpleFileLogger.LogWarning("The worship count was not sent to the website.", ex); }
            return parsedValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds four entries ending at the reported service, each with its stored count or null
        /// when the count is missing or could not be read.
        /// </summary>
        static List<WorshipSundayCount> LoadWorshipSundays(DateTime announcementSunday)
        {
            List<WorshipSundayCount> sundays = new List<WorshipSundayCount>();
            foreach (DateTime date in WorshipCountSlide.SundaysEnding(WorshipHeadcountRules.ReportedService(announcementSunday), 4))
                sundays.Add(new WorshipSundayCount(date, ReadWorshipCount(date)));
            return sundays;
        }

        /// <summary>
        /// Read failures are logged and turned into null, so callers treat them like a missing
        /// count and may go on to the website or the prompt.
        /// </summary>
        static int? ReadWorshipCount(DateTime serviceDate)
        {
            try { return WorshipHeadcountDatabase.Instance.Read(serviceDate); }
            catch (Exception ex) { SimpleFileLogger.LogWarning("The worship count was not read.", ex); return null; }
        }

        /// <summary>
        /// Never throws: a false return from Save and an exception are both logged with the same
        /// message.
        /// </summary>
        static void TrySaveWorshipCount(DateTime serviceDate, int count)
        {
            try
            {
                if (!WorshipHeadcountDatabase.Instance.Save(serviceDate, count))
                    SimpleFileLogger.LogWarning("The worship count was not saved.", null);
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("The worship count was not saved.", ex); }
        }

        /// <summary>
        /// Copies the temp deck to its final path without overwriting, making up to five attempts
        /// 200 ms apart, which is at most about 800 ms of waiting. The temp file is deleted only
        /// after a successful copy. IO and access errors are retried; any other exception type
        /// propagates.
        /// </summary>
        static bool TryPublishCreatedDeck(string tempPath, string path)
        {
            const int attempts = 5;
            for (int i = 0; i < attempts; i++)
            {
                try
                {
                    File.Copy(tempPath, path, false);
                    DeleteFileIfExists(tempPath);
                    return true;
                }
                catch (IOException) { if (i == attempts - 1) return false; Thread.Sleep(200); }
                catch (UnauthorizedAccessException) { if (i == attempts - 1) return false; Thread.Sleep(200); }
            }
            return false;
        }

        /// <summary>
        /// A blank path does nothing, and IO and access errors while deleting are ignored, so
        /// callers can use this for cleanup.
        /// </summary>
        static void DeleteFileIfExists(string filePath)
        {
            try { if (!string.IsNullOrWhiteSpace(filePath) && System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath); }
            catch (System.IO.IOException) { }
            catch (System.UnauthorizedAccessException) { }
        }
        /// <summary>
        /// Inserts carried slides from the previous deck first, then new event slides, then
        /// announcement text slides, all starting at slide 8 or at the end of a shorter deck.
        /// Returns how many slides were added, stopping early if a review is not kept.
        /// </summary>
        async Task<int> InsertCalendarAndAnnouncementSlides(Microsoft.Office.Interop.PowerPoint.Application pptApp, Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation,
            DateTime announcementDate, string deckBeingCreated, IReadOnlyList<UpcomingEventSlide> upcoming)
        {
            // Clamps the start position: a 5-slide deck inserts at 6, while a 12-slide deck
            // inserts at 8, ahead of the slides that follow.
            int insertAt = pptPresentation.Slides.Count + 1 >= 8 ? 8 : pptPresentation.Slides.Count + 1;
            int inserted = 0;
            // Normalized titles of the freshly planned events. A carried slide whose title appears
            // here is dropped unless it is reused unchanged.
            var refreshedTitles = new HashSet<string>(upcoming.Select(item => UpcomingEventPlanner.NormalizeTitle(item.Title)),
                StringComparer.OrdinalIgnoreCase);
            var reusedTitles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The carried pass fills reusedTitles, which the event loop below checks to avoid a
            // second slide for the same event.
            var carried = await CopyCarriedEventSlides(pptApp, pptPresentation, announcementDate, deckBeingCreated, upcoming, refreshedTitles, reusedTitles, insertAt);
            inserted += carried.Inserted;
            insertAt = carried.InsertAt;
            // A review cancelled during the carried pass stops all further inserts.
            if (_reviewCancelled) return inserted;
            int eventCount = upcoming.Count;
            for (int index = 0; index < eventCount; index++)
            {
                UpcomingEventSlide eventItem = upcoming[index];
                // Skips events excluded from the preview selection and events whose carried slide
                // was already reused.
                if (!AnnouncementPreviewPlan.Includes(_previewSlides, AnnouncementPreviewPlan.EventKey(eventItem.Key))
                    || reusedTitles.Contains(UpcomingEventPlanner.NormalizeTitle(eventItem.Title))) continue;
                bool kept = await InsertUniqueEventSlideAsync(pptPresentation, insertAt, eventItem);
                if (!kept) return inserted;
                insertAt++;
                inserted++;
                // Maps progress onto the range 91 to 93 using integer division. With 3 events, the
                // values are 91, 92 and 93.
                if (eventCount > 0) ReportCreateProgress(91 + 2 * (index + 1) / eventCount);
            }

            foreach (string announcement in GetAnnouncements())
            {
                // Blank entries are skipped, and the rest are trimmed before they are inserted.
                if (string.IsNullOrWhiteSpace(announcement)) continue;
                InsertCenteredTextSlide(pptPresentation, insertAt, Strings.Gen_Ppt_Announcement, announcement.Trim());
                insertAt++;
                inserted++;
            }

            return inserted;
        }

        /// <summary>
        /// Combines Google Calendar and church-database events for the window starting on the
        /// announcement date, then lets UpcomingEventPlanner apply the saved "upcoming-events"
        /// notes and produce the ordered slide list.
        /// </summary>
        public static IReadOnlyList<UpcomingEventSlide> LoadUpcomingEventSlides(DateTime announcementDate)
        {
            var sources = new List<UpcomingEventSource>();
            AppendGoogleEvents(sources, announcementDate);
            AppendChurchEvents(sources, announcementDate);
            var savedNotes = AnnouncementSlideNotesDatabase.Instance.Read("upcoming-events");
            return UpcomingEventPlanner.Plan(sources, announcementDate,
                savedNotes, false);
        }

        /// <summary>
        /// Adds public Google events day by day from the announcement date through WindowEnd,
        /// inclusive. It does nothing when the API key or the public calendar id is missing.
        /// </summary>
        private static void AppendGoogleEvents(List<UpcomingEventSource> sources, DateTime announcementDate)
        {
            if (string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveGoogleCalendarApiKey)) return;
            string calendarId = FormApplicationSettings.Instance.GetPublicCalendarId();
            if (string.IsNullOrWhiteSpace(calendarId)) return;
            var start = announcementDate.Date;
            var end = UpcomingEventPlanner.WindowEnd(start);
            for (var day = start; day <= end; day = day.AddDays(1))
            {
                var listed = PrineZoMain.Instance.GetGooglePublicCalendarEvents(calendarId, day.Year, day.Month, day.Day, false);
                // A failed request stops the day loop, but events already added from earlier days
                // are kept.
                if (PrineZoMain.Instance.LastPublicCalendarRequestFailed) break;
                foreach (Event item in listed)
                {
                    // Skips events that are null, untitled or not public, and events that start
                    // before the announcement date.
                    if (item is null || string.IsNullOrWhiteSpace(item.Summary) ||
                        !PublicEventFilter.IsPublicGoogle(item.Visibility) ||
                        !EventStartsOnOrAfter(item, announcementDate)) continue;
                    // Uses the event's own start date, falling back to the queried day.
                    DateTime when = EventStartDate(item, day);
                    sources.Add(new UpcomingEventSource
                    {
                        Title = item.Summary,
                        Location = item.Location ?? string.Empty,
                        Details = PlainCalendarText(item.Description),
                        WhenLine = DescribeEventWhen(item, when),
                        When = when,
                        EventId = item.Id ?? string.Empty,
                        Recurring = !string.IsNullOrWhiteSpace(item.RecurringEventId),
                    });
                }
            }
        }

        /// <summary>
        /// Adds public church events with a start time in the same window. If the database lookup
        /// throws, no church events are added at all.
        /// </summary>
        private static void AppendChurchEvents(List<UpcomingEventSource> sources, DateTime announcementDate)
        {
            var start = announcementDate.Date;
            var end = UpcomingEventPlanner.WindowEnd(start);
            List<EventsDatabase.WholeChurchEvent> listed;
            try { listed = EventsDatabase.Instance.ListWholeChurchEvents(start, end); }
            catch (Exception) { return; }
            foreach (var item in listed)
            {
                if (!PublicEventFilter.IsPublicChurchEvent(item.NotificationId) || !item.StartDateTime.HasValue) continue;
                var when = item.StartDateTime.Value;
                // A midnight start is treated as having no time, so only the weekday and date are
                // shown; any other start also shows the clock time.
                string line = when.TimeOfDay == TimeSpan.Zero
                    ? when.ToString("dddd, MMMM d", System.Globalization.CultureInfo.CurrentCulture)
                    : when.ToString("dddd, MMMM d, h:mm tt", System.Globalization.CultureInfo.CurrentCulture);
                sources.Add(new UpcomingEventSource
                {
                    Title = item.EventName ?? string.Empty,
                    Location = item.Location ?? string.Empty,
                    Details = item.Description ?? string.Empty,
                    WhenLine = line,
                    When = when,
                    Recurring = false,
                });
            }
        }

        /// <summary>
        /// Opens the newest earlier generated deck read-only, without a window, and scans it from
        /// slide 8 until the closing slide. Each event slide that is still relevant is copied into
        /// the new deck at insertAt, tagged and reviewed. Returns the count copied and the next
        /// insert position; any exception ends the scan with the totals so far, and the earlier
        /// deck is always closed and released.
        /// </summary>
        async Task<(int Inserted, int InsertAt)> CopyCarriedEventSlides(Microsoft.Office.Interop.PowerPoint.Application pptApp,
            Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation, DateTime announcementDate, string deckBeingCreated,
            IReadOnlyList<UpcomingEventSlide> upcoming, HashSet<string> freshTitles, HashSet<string> reusedTitles, int insertAt)
        {
            var previousPath = FindPreviousAnnouncementsDeck(GetAnnouncementsFolder(), deckBeingCreated);
            if (string.IsNullOrWhiteSpace(previousPath)) return (0, insertAt);

            Microsoft.Office.Interop.PowerPoint.Presentation previous = null;
            int copied = 0;
            try
            {
                previous = pptApp.Presentations.Open(previousPath, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
                int last = previous.Slides.Count;
                // Starts at slide 8, matching the position where the new deck begins its event
                // slides.
                for (int index = 8; index <= last; index++)
                {
                    Microsoft.Office.Interop.PowerPoint.Slide source = null;
                    try
                    {
                        source = previous.Slides[index];
                        string text = ReadSlideText(source);
                        string sourceTitle = EventSlideTitle(source, text);
                        // The closing slide ends the scan. A slide tagged PrineZoEvent "1" is still
                        // examined even if its text looks like the closing slide.
                        if (IsClosingStaticSlide(text) && !string.Equals(
                                ReadSlideTag(source, "PrineZoEvent"), "1", StringComparison.Ordinal)) break;
                        // Untitled slides, weekly-service slides and fixed template slides are
                        // never carried.
                        if (sourceTitle.Length == 0 || IsWeeklyService(sourceTitle) || IsFixedTemplateSlide(text)) continue;
                        string sourceBody = EventSlideBody(text, sourceTitle);
                        DateTime? sourceDate = TaggedEventDate(source);
                        // Without a date tag, the first date found becomes the slide's date, and
                        // is then replaced by each later-found date on or after the announcement
                        // date. If the text yields an earlier date and then two current ones, the
                        // last current one wins; if only an earlier date is found, that date is
                        // kept.
                        if (!sourceDate.HasValue)
                            foreach (DateTime parsed in ParseSlideDates(text, announcementDate))
                                if (!sourceDate.HasValue || parsed.Date >= announcementDate.Date)
                                    sourceDate = parsed;
                        UpcomingEventSlide matchedEvent = SameTitleEvent(upcoming, sourceTitle);
                        bool unchangedRefreshedEvent = matchedEvent != null &&
                            AnnouncementSlideReuse.Unchanged(sourceTitle, sourceBody, sourceDate,
                                matchedEvent.Title, matchedEvent.Body, matchedEvent.When) &&
                            AnnouncementPreviewPlan.Includes(_previewSlides, AnnouncementPreviewPlan.EventKey(matchedEvent.Key));
                        // An unchanged slide for a selected planned event is reused, and its title
                        // is recorded so the fresh slide is skipped. Otherwise, a title that is
                        // also being planned fresh, or a slide that fails the carry test, is
                        // dropped.
                        if (unchangedRefreshedEvent) reusedTitles.Add(NormalizeEventTitle(sourceTitle));
                        else if (freshTitles.Contains(NormalizeEventTitle(sourceTitle)) || !ShouldCarryEventSlide(source, text, announcementDate)) continue;
                        // If the copy fails, a plain text slide with the same title and body takes
                        // its place.
                        if (!TryCopySlide(source, pptPresentation, insertAt))
                            InsertCenteredTextSlide(pptPresentation, insertAt, sourceTitle, sourceBody);

                        bool sourceRecurring = string.Equals(ReadSlideTag(source, "PrineZoRecurring"), "1", StringComparison.Ordinal)
                            || TextSaysRecurring(text);
                        TagEventSlide(pptPresentation, insertAt, sourceTitle, sourceDate, sourceRecurring);
                        // The key uses the insert position at the time of copying, which keeps it
                        // unique within this pass.
                        string key = "carried-" + insertAt.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        TagSlideKey(pptPresentation, insertAt, key);
                        ApplyUpcomingEventCaption(pptPresentation, insertAt, sourceTitle, sourceBody);
                        // Captures the current position because insertAt keeps changing after the
                        // review callback is created.
                        int reviewedAt = insertAt;
                        bool kept = await ReviewKeyAsync(pptPresentation, key, () =>
                        {
                            ApplyUpcomingEventCaption(pptPresentation, reviewedAt, sourceTitle, sourceBody);
                            return Task.CompletedTask;
                        });
                        // A review that is not kept stops the whole carry pass at this point.
                        if (!kept) return (copied, insertAt);
                        insertAt++;
                        copied++;
                    }
                    finally { if (source != null) Marshal.ReleaseComObject(source); }
                }
            }
            catch (Exception) { }
            finally
            {
                if (previous != null)
                {
                    try { previous.Close(); } catch (COMException) { }
                    Marshal.ReleaseComObject(previous);
                }
            }
            return (copied, insertAt);
        }

        /// <summary>
        /// Returns the most recently written generated .pptx in the folder, leaving out the deck
        /// being created by comparing full paths case-insensitively. Returns null if the folder is
        /// missing or empty, or if listing the files fails.
        /// </summary>
        static string FindPreviousAnnouncementsDeck(string folder, string deckBeingCreated)
        {
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder)) return null;
            try
            {
                string createdFullPath = string.IsNullOrWhiteSpace(deckBeingCreated) ? string.Empty : Path.GetFullPath(deckBeingCreated);
                return Directory.GetFiles(folder, "*.pptx")
                    .Where(IsGeneratedAnnouncementsFile)
                    .Where(path => !string.Equals(Path.GetFullPath(path), createdFullPath, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(path => new FileInfo(path).LastWriteTime)
                    .FirstOrDefault();
            }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }

        /// <summary>
        /// Adds a blank slide, paints the event onto it, then hands it to ReviewKeyAsync with a
        /// rebuild callback. The result tells the caller whether to continue.
        /// </summary>
        async Task<bool> InsertUniqueEventSlideAsync(Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation, int insertAt, UpcomingEventSlide calendarEvent)
        {
            Microsoft.Office.Interop.PowerPoint.Slide added = null;
            // Only the slide's index is used afterwards, so the COM reference is released right
            // away.
            try { added = pptPresentation.Slides.Add(insertAt, PpSlideLayout.ppLayoutBlank); }
            finally { if (added != null) Marshal.ReleaseComObject(added); }

            string eventKey = AnnouncementPreviewPlan.EventKey(calendarEvent.Key);
            await PaintEventSlideContentAsync(pptPresentation, insertAt, calendarEvent, eventKey);
            return await ReviewKeyAsync(pptPresentation, eventKey, () => RebuildEventSlideAsync(pptPresentation, eventKey, calendarEvent),
                null);
        }

        /// <summary>
        /// Gives the slide a solid accent background and colors the text in every shape that has a
        /// text frame. An out-of-range slide number does nothing, and COM errors on a single shape
        /// skip only that shape.
        /// </summary>
        static void PaintEventSlide(Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation, int slideNumber,
            Color accent, Color text)
        {
            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) return;
            Microsoft.Office.Interop.PowerPoint.Slide slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];
                slide.FollowMasterBackground = MsoTriState.msoFalse;
                slide.Background.Fill.ForeColor.RGB = System.Drawing.ColorTranslator.ToOle(accent);
                slide.Background.Fill.Solid();
                int textColor = System.Drawing.ColorTranslator.ToOle(text);
                foreach (Microsoft.Office.Interop.PowerPoint.Shape shape in slide.Shapes)
                {
                    try
                    {
                        if (shape.HasTextFrame != MsoTriState.msoTrue) continue;
                        shape.TextFrame.TextRange.Font.Color.RGB = textColor;
                    }
                    catch (COMException) { }
                }
            }
            catch (COMException) { }
            finally { if (slide != null) Marshal.ReleaseComObject(slide); }
        }

        /// <summary>
        /// Sets an AI-generated 16:9 picture as the slide background. It does nothing when images
        /// are disabled, the slide number is out of range or the prompt is empty. Any failure
        /// leaves the slide as it was, and the image object is always disposed.
        /// </summary>
        static async Task TryApplyEventBackgroundAsync(Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation,
            int slideNumber, UpcomingEventSlide calendarEvent)
        {
            if (!AiServices.ImagesEnabled()) return;
            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) return;
            string prompt = UpcomingEventPlanner.BackgroundPrompt(calendarEvent);
            if (prompt.Length == 0) return;
            // A GUID in the file name keeps concurrent or repeated generations from colliding in
            // the temp folder.
            string savePath = Path.Combine(Path.GetTempPath(), "LorleVelEvent-" + Guid.NewGuid().ToString("N") + ".png");
            System.Drawing.Image generated = null;
            try
            {
                generated = await AiServices.GenerateImageAsync(prompt, savePath, "16:9", "standard");
                // Both a returned image and the saved file are required, because the background is
                // loaded from the file path.
                if (generated is null || !File.Exists(savePath)) return;
                Microsoft.Office.Interop.PowerPoint.Slide slide = null;
                try
                {
                    slide = pptPresentation.Slides[slideNumber];
                    slide.FollowMasterBackground = MsoTriState.msoFalse;
                    slide.Background.Fill.UserPicture(savePath);
                }
                finally { if (slide != null) Marshal.ReleaseComObject(slide); }
            }
            catch (Exception)
            {
            }
            finally { generated?.Dispose(); }
        }

        static bool IsWeeklyService(string title) => UpcomingEventPlanner.IsWeeklyService(title);

        /// <summary>
        /// Turns curly single quotes into straight ones, collapses runs of whitespace and trims, so
        /// a title with a curly apostrophe and a double space compares equal to its plain form.
        /// Blank input gives an empty string.
        /// </summary>
        static string NormalizeEventTitle(string title)
        {
            if (string.IsNullOrWhiteSpace(title)) return string.Empty;
            string text = title.Replace('’', '\'').Replace('‘', '\'');
            return System.Text.RegularExpressions.Regex.Replace(text, @"\s+", " ").Trim();
        }

        /// <summary>
        /// Accepts only an exact yyyy-MM-dd tag; a missing or differently formatted tag gives null.
        /// </summary>
        static DateTime? TaggedEventDate(Microsoft.Office.Interop.PowerPoint.Slide slide)
        {
            return DateTime.TryParseExact(ReadSlideTag(slide, "PrineZoEventDate"), "yyyy-MM-dd",
                System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date)
                ? date.Date : (DateTime?)null;
        }

        /// <summary>
        /// Returns the first planned event whose title matches, in list order, or null.
        /// </summary>
        static UpcomingEventSlide SameTitleEvent(IReadOnlyList<UpcomingEventSlide> upcoming, string title)
        {
            foreach (UpcomingEventSlide item in upcoming)
                if (AnnouncementSlideReuse.TitlesEqual(title, item.Title)) return item;
            return null;
        }

        /// <summary>
        /// Prefers the timed start's date, then the all-day start date string, and finally the day
        /// the event was listed under.
        /// </summary>
        static DateTime EventStartDate(Event calendarEvent, DateTime listedDay)
        {
            DateTime? started = calendarEvent.Start?.DateTimeDateTimeOffset?.DateTime;
            if (started.HasValue) return started.Value.Date;
            return DateTime.TryParse(calendarEvent.Start?.Date, out DateTime allDay) ? allDay.Date : listedDay.Date;
        }

        static string[] GetAnnouncements()
        {
            return Array.Empty<string>();
        }

        /// <summary>
        /// A slide is carried if it is tagged or worded as recurring, if its date tag is on or
        /// after the announcement date, or if any date in its text is. A past tag date does not
        /// stop the text check.
        /// </summary>
        static bool ShouldCarryEventSlide(Microsoft.Office.Interop.PowerPoint.Slide slide, string text, DateTime announcementDate)
        {
            if (string.Equals(ReadSlideTag(slide, "PrineZoRecurring"), "1", StringComparison.Ordinal)
                || TextSaysRecurring(text))
                return true;

            if (DateTime.TryParseExact(ReadSlideTag(slide, "PrineZoEventDate"), "yyyy-MM-dd",
                System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date)
                && date.Date >= announcementDate.Date)
                return true;

            return AnyDateOnOrAfter(text, announcementDate);
        }

        static bool TextSaysRecurring(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return false;
            // Matches whole words only: "every Tuesday" or "monthly" count, while "everyone" does
            // not.
            return System.Text.RegularExpressions.Regex.IsMatch(text,
                @"\b(weekly|monthly|yearly|annually|recurring|repeats|every\s+(week|sunday|monday|tuesday|wednesday|thursday|friday|saturday|month|year))\b",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        static bool AnyDateOnOrAfter(string text, DateTime announcementDate)
        {
            foreach (DateTime parsed in ParseSlideDates(text, announcementDate))
            {
                if (parsed.Date >= announcementDate.Date) return true;
            }
            return false;
        }

        /// <summary>
        /// Yields dates lazily. All numeric month/day/year matches come first, then all month-name
        /// matches, so the order is not the order in the text. This order matters for the
        /// first-date fallback in CopyCarriedEventSlides.
        /// </summary>
        static IEnumerable<DateTime> ParseSlideDates(string text, DateTime announcementDate)
        {
            if (string.IsNullOrWhiteSpace(text)) yield break;

            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(text,
                @"\b(\d{1,2})/(\d{1,2})/(\d{2,4})\b"))
            {
                int month = int.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                int day = int.Parse(match.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture);
                int year = int.Parse(match.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture);
                // A two-digit year such as 25 becomes 2025; a three- or four-digit year is used as
                // written.
                if (year < 100) year += 2000;
                if (TryCalendarDate(year, month, day, out DateTime value)) yield return value;
            }

            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(text,
                @"\b(January|February|March|April|May|June|July|August|September|October|November|December)\s+(\d{1,2})(?:,\s*(\d{4}))?\b",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                if (!DateTime.TryParseExact(match.Groups[1].Value, "MMMM", System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime monthDate)) continue;
                int day = int.Parse(match.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture);
                // A month-name date without a year takes the announcement date's year.
                int year = match.Groups[3].Success ? int.Parse(match.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture) : announcementDate.Year;
                if (TryCalendarDate(year, monthDate.Month, day, out DateTime value)) yield return value;
            }
        }

    }
}
