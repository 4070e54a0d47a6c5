/*
 * Fills in and arranges the slides of an announcements PowerPoint deck built from a template. The
 * template's own slides are tagged with keys by position, and preview slides are inserted before
 * the closing slide. Preview pictures and preview order are then applied by finding slides through
 * those key tags. Fixed numbered slides get their text from sermon fields, attendance counts, the
 * deacon rotation, the public Google Calendar and the nursery schedule. Where image generation is
 * enabled, the sermon and deacon slides may instead become a generated picture. Slide objects
 * taken from the deck are released with Marshal.ReleaseComObject in finally blocks, and most
 * PowerPoint COM failures are swallowed so that one bad shape or slide does not stop the build.
 */
using Google.Apis.Calendar.v3.Data;
using Microsoft.Office.Interop.PowerPoint;
using PrineZo.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Exception = System.Exception;

namespace PrineZo
{
    public partial class FormAnnouncements : Form
    {
        /// <summary>
        /// Builds a date only for years 2000 through 2100 and a real day of that month. For
        /// example, day 29 of February in a year with 28 days fails the DaysInMonth check, so the
        /// method returns false with date left at default instead of throwing from the DateTime
        /// constructor.
        /// </summary>
        static bool TryCalendarDate(int year, int month, int day, out DateTime date)
        {
            date = default;
            if (year < 2000 || year > 2100 || month < 1 || month > 12
                || day < 1 || day > DateTime.DaysInMonth(year, month))
            {
                return false;
            }
            date = new DateTime(year, month, day);
            return true;
        }
        static string EventSlideTitle(Slide slide, string text)
        {
            // The title stored in the slide tag wins over the text, because the first visible line
            // may have been edited. The slide's first line is used only when the tag is absent or
            // normalizes to empty.
            string tagged = NormalizeEventTitle(ReadSlideTag(slide, "PrineZoEventTitle"));
            if (tagged.Length > 0) return tagged;
            return NormalizeEventTitle(FirstLine(text));
        }

        /// <summary>
        /// Rebuilds an event slide's body from its text, one trimmed line at a time.
        /// </summary>
        static string EventSlideBody(string text, string title)
        {
            string[] lines = text.Split('\n');
            List<string> kept = new List<string>();
            bool removedTitle = false;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                // Only the first line whose normalized form matches the normalized title is
                // dropped, compared case-insensitively. A second copy of the title, for example in
                // the notes text, stays in the body.
                if (!removedTitle && string.Equals(NormalizeEventTitle(line), NormalizeEventTitle(title), StringComparison.OrdinalIgnoreCase))
                {
                    removedTitle = true;
                    continue;
                }
                // Blank lines and the "PrineZo Event" marker line written into the notes by
                // TagEventSlide are never part of the body.
                if (line.Length == 0 || line.StartsWith("PrineZo Event", StringComparison.OrdinalIgnoreCase)) continue;
                kept.Add(line);
            }
            return string.Join("\n", kept);
        }

        /// <summary>
        /// Joins the trimmed text of every text-bearing shape, in shape order, followed by the
        /// slide notes, separated by newlines. Because the notes are included, the marker text that
        /// TagEventSlide writes there appears in the result, which is why FirstLine and
        /// EventSlideBody skip it.
        /// </summary>
        static string ReadSlideText(Slide slide)
        {
            List<string> parts = new List<string>();
            foreach (Microsoft.Office.Interop.PowerPoint.Shape shape in slide.Shapes)
            {
                // A shape that throws a COMException is skipped so the remaining shapes are still
                // read.
                try
                {
                    if (shape.HasTextFrame == Microsoft.Office.Core.MsoTriState.msoTrue)
                    {
                        string text = shape.TextFrame.TextRange.Text;
                        if (!string.IsNullOrWhiteSpace(text)) parts.Add(text.Trim());
                    }
                }
                catch (COMException)
                {
                }
            }
            try
            {
                // Placeholder 2 on the notes page is the notes body text. A slide without it
                // throws, and the result then holds only the shape text.
                string note = slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange.Text;
                if (!string.IsNullOrWhiteSpace(note)) parts.Add(note.Trim());
            }
            catch (COMException)
            {
            }
            return string.Join("\n", parts);
        }

        /// <summary>
        /// Returns the first trimmed, non-empty line that is not the event marker line, or "" when
        /// the text is null, blank, or holds only marker lines.
        /// </summary>
        static string FirstLine(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length > 0 && !line.StartsWith("PrineZo Event", StringComparison.OrdinalIgnoreCase)) return line;
            }
            return string.Empty;
        }

        /// <summary>
        /// Recognizes the closing slides by their first line, lowercased with invariant rules. Some
        /// titles must match exactly and others only as a prefix or a substring, so a first line
        /// such as "nursery schedule" is not a match while "nursery information for parents" is.
        /// </summary>
        static bool IsClosingStaticSlide(string text)
        {
            string first = FirstLine(text).ToLowerInvariant();
            if (first.Length == 0) return false;
            return first == "nursery"
                || first.StartsWith("nursery information")
                || first == "security" || first == "seguridad" || first == "segurança"
                || first == "seguranca" || first == "보안"
                || first.Contains("voices of melronor")
                || first.StartsWith("keep informed")
                || first == "military" || first.StartsWith("melronor news");
        }

        /// <summary>
        /// Recognizes the template's numbered content slides by prefix, so a title followed by
        /// filled-in text still matches.
        /// </summary>
        static bool IsFixedTemplateSlide(string text)
        {
            string first = FirstLine(text).ToLowerInvariant();
            if (first.Length == 0) return false;
            return first.StartsWith("sermon title")
                || first.StartsWith("attendance")
                || first.StartsWith("deacon of the month")
                || first.StartsWith("next deacons meeting")
                || first.StartsWith("next prayer encounter");
        }

        /// <summary>
        /// Copies a slide into another presentation through the clipboard. The result is true only
        /// when Paste returns at least one slide. Any exception, including an index out of range,
        /// yields false rather than propagating.
        /// </summary>
        static bool TryCopySlide(Slide source, Presentation target, int insertAt)
        {
            SlideRange range = null;
            try
            {
                source.Copy();
                range = target.Slides.Paste(insertAt);
                return range != null && range.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The pasted range is released even on success; callers that need the new slide
                // must fetch it again by number.
                if (range != null) Marshal.ReleaseComObject(range);
            }
        }

        /// <summary>
        /// Marks a slide as an event slide with four tags and a readable copy in the notes.
        /// EventSlideTitle and EventSlideBody later read these back, and slide numbers outside the
        /// deck are ignored.
        /// </summary>
        static void TagEventSlide(Presentation pptPresentation, int slideNumber, string title,
            DateTime? when, bool recurring)
        {
            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) return;
            Slide slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];
                SetSlideTag(slide, "PrineZoEvent", "1");
                SetSlideTag(slide, "PrineZoEventTitle", title ?? string.Empty);
                // The tag date uses the invariant yyyy-MM-dd form so it parses the same under any
                // culture. A missing date is stored as an empty tag rather than left out.
                SetSlideTag(slide, "PrineZoEventDate",
                    when.HasValue ? when.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty);
                SetSlideTag(slide, "PrineZoRecurring", recurring ? "1" : "0");
                try
                {
                    // The notes copy starts with the "PrineZo Event" marker, then the title, the
                    // month name, day and year, and "Recurring" when set. FirstLine and
                    // EventSlideBody skip this marker line.
                    string source = "PrineZo Event\n" + (title ?? string.Empty);
                    if (when.HasValue) source += "\n" + when.Value.ToString("MMMM d, yyyy", CultureInfo.InvariantCulture);
                    if (recurring) source += "\nRecurring";
                    // The notes write has its own catch so a slide without a notes body
                    // placeholder still keeps the four tags already written.
                    slide.NotesPage.Shapes.Placeholders[2].TextFrame.TextRange.Text = source;
                }
                catch (COMException) { }
            }
            catch (COMException) { }
            finally
            {
                if (slide != null) Marshal.ReleaseComObject(slide);
            }
        }

        /// <summary>
        /// The month picture the calendar uses for this date's month: Easter's month, Christmas in
        /// December, otherwise the season's picture.
        /// </summary>
        static string GetAppropriateMonthBackgroundImagePath(DateTime date)
        {
            var tenant = ChurchTenantService.Instance;
            int month = date.Month;
            // The Easter month is checked before the season ranges, so in that month the Easter
            // picture replaces the spring or winter one.
            if (month == ChurchSeasonRules.Easter(date.Year).Month) return tenant.ImagePath("LightEaster.jpg");
            if (month == 12) return tenant.ImagePath("LightChristmas.png");
            // Months 1–2 are winter, 3–5 spring, 6–8 summer and 9–11 fall; month 12 was handled
            // just above.
            if (month <= 2) return tenant.ImagePath("LightWinter.png");
            if (month <= 5) return tenant.ImagePath("LightSpring.png");
            if (month <= 8) return tenant.ImagePath("LightSummer.png");
            return tenant.ImagePath("LightFall.png");
        }

        /// <summary>A Media Library picture written out as a file PowerPoint can use, or "" when it has none.</summary>
        static string ExportMediaPicture(int mediaId)
        {
            MediaItem item = MediaLibraryDatabase.Instance.Get(mediaId);
            // Files are written under a fixed subfolder of the user's temp folder.
            return MediaDragFiles.PathFor(item, Path.Combine(Path.GetTempPath(), "LorleVelAnnouncementMedia"));
        }

        /// <summary>
        /// The template's own slides in their template order: welcome on slide 1 through prayer on
        /// slide 7, then the voices and nursery slides that the inserted slides push down.
        /// </summary>
        static readonly string[] TemplateSlideKeys =
        {
            AnnouncementPreviewPlan.Welcome, AnnouncementPreviewPlan.Slogan, AnnouncementPreviewPlan.Sermon,
            AnnouncementPreviewPlan.Attendance, AnnouncementPreviewPlan.Deacon, AnnouncementPreviewPlan.DeaconsMeeting,
            AnnouncementPreviewPlan.Prayer, AnnouncementPreviewPlan.Voices, AnnouncementPreviewPlan.Nursery,
        };

        /// <summary>Tags the fresh template's slides with their keys before anything is inserted.</summary>
        static void TagTemplateSlides(Presentation pptPresentation)
        {
            // A deck shorter than the key list tags only the slides it has. Keys are matched by
            // position, so slide 1 gets the first key and slide 9 the ninth.
            int count = Math.Min(TemplateSlideKeys.Length, pptPresentation.Slides.Count);
            for (int i = 0; i < count; i++) TagSlideKey(pptPresentation, i + 1, TemplateSlideKeys[i]);
        }

        /// <summary>
        /// Adds the slides written on the preview, one-off and recurring, before the closing slide
        /// in preview order; each is reviewed as it is added.
        /// </summary>
        private async Task InsertAddedSlides(Presentation pptPresentation)
        {
            // With no preview slides nothing is inserted and the cancel flag is left unchanged.
            if (_previewSlides == null) return;
            foreach (AnnouncementPreviewSlide added in _previewSlides)
            {
                if (added == null || !added.Included) continue;
                // Only custom and user-recurring preview slides are added; the template's own keys
                // already have slides.
                if (!AnnouncementPreviewPlan.IsCustom(added.Key) && !AnnouncementPreviewPlan.IsUserRecurring(added.Key)) continue;
                // The current count is used as the position, so each new slide takes the last
                // slide's place and the closing slide moves down. With 9 slides the addition
                // becomes slide 9 and the closing slide 10. The next addition then goes to 10,
                // which keeps preview order. Math.Max keeps the position at 1 for an empty deck.
                int insertAt = Math.Max(1, pptPresentation.Slides.Count);
                InsertCenteredTextSlide(pptPresentation, insertAt, added.Title, added.Body);
                PaintInsertedSlide(pptPresentation, insertAt);
                // The key is tagged before the review, so ReviewKeyAsync can find the slide by
                // key.
                TagSlideKey(pptPresentation, insertAt, added.Key);
                // A review that returns false stops all further insertions and sets
                // _reviewCancelled for the caller to check.
                if (!await ReviewKeyAsync(pptPresentation, added.Key, null))
                {
                    _reviewCancelled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Puts a Media Library picture chosen on the preview behind its slide. Event slides and
        /// the church contact slide place their own pictures while they are built.
        /// </summary>
        private void ApplyPreviewPictures(Presentation pptPresentation)
        {
            if (_previewSlides == null) return;
            foreach (AnnouncementPreviewSlide preview in _previewSlides)
            {
                // Skips null entries, entries without a picture and non-positive media ids in one
                // test.
                if (preview?.MediaId is not int mediaId || mediaId <= 0) continue;
                if (preview.Key == AnnouncementPreviewPlan.ChurchContact) continue;
                int slideNumber = IndexOfSlideKey(pptPresentation, preview.Key);
                if (slideNumber < 1) continue;
                string path = ExportMediaPicture(mediaId);
                if (string.IsNullOrWhiteSpace(path)) continue;
                Slide slide = null;
                try
                {
                    slide = pptPresentation.Slides[slideNumber];
                    // The slide must stop following the master background, or the picture set on
                    // its own background would not be shown.
                    slide.FollowMasterBackground = Microsoft.Office.Core.MsoTriState.msoFalse;
                    slide.Background.Fill.UserPicture(path);
                }
                catch (COMException) { }
                finally
                {
                    if (slide != null) Marshal.ReleaseComObject(slide);
                }
            }
        }

        /// <summary>
        /// Moves the keyed slides into the order the preview shows, using the places they already
        /// take, so slides without a key stay where they are.
        /// </summary>
        private void ApplyPreviewOrder(Presentation pptPresentation)
        {
            // Without a preview list the deck keeps its built order.
            if (_previewSlides == null) return;
            var keys = new List<string>();
            var places = new List<int>();
            foreach (AnnouncementPreviewSlide preview in _previewSlides)
            {
                // A null preview entry gets position 0, which the next test skips before
                // preview.Key is read. Only the first preview entry for a key counts; keys without
                // a slide are left out of the reorder.
                int at = preview == null ? 0 : IndexOfSlideKey(pptPresentation, preview.Key);
                if (at < 1 || keys.Contains(preview.Key)) continue;
                keys.Add(preview.Key);
                places.Add(at);
            }
            // The sorted positions are the set of places the keyed slides will share. For example,
            // preview order A, B, C at slides 5, 2 and 8 gives places 2, 5, 8. A moves from 5 to
            // 2, pushing B to 3. B then moves from 3 to 5, and C already sits at 8.
            places.Sort();
            // Each slide goes to the lowest place not yet filled; the slides still to place all sit
            // at or after it, so a move never shifts one already placed.
            for (int i = 0; i < keys.Count; i++)
            {
                // The position is looked up again each time because earlier moves shift the slides
                // behind them.
                int at = IndexOfSlideKey(pptPresentation, keys[i]);
                if (at < 1 || at == places[i]) continue;
                Slide slide = null;
                try
                {
                    slide = pptPresentation.Slides[at];
                    slide.MoveTo(places[i]);
                }
                catch (COMException) { }
                finally
                {
                    if (slide != null) Marshal.ReleaseComObject(slide);
                }
            }
        }

        /// <summary>Marks a built slide with its key so review, rebuild and reorder can find it again.</summary>
        static void TagSlideKey(Presentation pptPresentation, int slideNumber, string key)
        {
            // Out-of-range slide numbers are ignored, so callers may pass a number computed before
            // the deck changed.
            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) return;
            Slide slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];
                SetSlideTag(slide, AnnouncementPreviewPlan.SlideTag, key);
            }
            catch (COMException) { }
            finally
            {
                if (slide != null) Marshal.ReleaseComObject(slide);
            }
        }

        /// <summary>The number of the first slide tagged with this key, or 0 when none is.</summary>
        static int IndexOfSlideKey(Presentation pptPresentation, string key)
        {
            // Slides are numbered from 1, and the search walks the whole deck each call, so the
            // cost grows with deck size.
            for (int i = 1; i <= pptPresentation.Slides.Count; i++)
            {
                Slide slide = null;
                try
                {
                    slide = pptPresentation.Slides[i];
                    // The key value is compared ordinally, so keys differing only in letter case
                    // are different slides.
                    if (string.Equals(ReadSlideTag(slide, AnnouncementPreviewPlan.SlideTag), key, StringComparison.Ordinal)) return i;
                }
                catch (COMException) { }
                finally
                {
                    if (slide != null) Marshal.ReleaseComObject(slide);
                }
            }
            return 0;
        }

        static void SetSlideTag(Slide slide, string name, string value)
        {
            // The old tag is deleted first so Add writes the new value. Delete on a name that is
            // not there throws, and that is ignored.
            try { slide.Tags.Delete(name); }
            catch (COMException) { }
            catch (ArgumentException) { }
            // A null value is stored as "". Exceptions from Add are not caught here; the callers'
            // own COMException handlers catch them.
            slide.Tags.Add(name, value ?? string.Empty);
        }

        static string ReadSlideTag(Slide slide, string name)
        {
            try
            {
                // Tags are walked by 1-based index and names compared case-insensitively, so a
                // name matches however PowerPoint stores its letter case.
                for (int i = 1; i <= slide.Tags.Count; i++)
                {
                    if (string.Equals(slide.Tags.Name(i), name, StringComparison.OrdinalIgnoreCase))
                    {
                        // Returns "" for a missing tag, a null value, or any COM failure while
                        // reading.
                        return slide.Tags.Value(i) ?? string.Empty;
                    }
                }
            }
            catch (COMException)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Produces the lines for a calendar event: when it is, the trimmed location if any, then
        /// the description as plain text.
        /// </summary>
        static string DescribeCalendarEvent(Event calendarEvent, DateTime day)
        {
            List<string> lines = new List<string>();
            lines.Add(DescribeEventWhen(calendarEvent, day));
            if (!string.IsNullOrWhiteSpace(calendarEvent.Location)) lines.Add(calendarEvent.Location.Trim());
            string description = PlainCalendarText(calendarEvent.Description);
            // Long descriptions are cut to 277 characters plus "...", so a 300-character
            // description becomes at most 280 characters. Trailing spaces are trimmed before the
            // ellipsis.
            if (description.Length > 280) description = description.Substring(0, 277).TrimEnd() + "...";
            if (description.Length > 0) lines.Add(description);
            return string.Join("\n", lines);
        }

        static string DescribeEventWhen(Event calendarEvent, DateTime day)
        {
            // The day shown is the day the event was listed under, in the current culture's
            // weekday and month names.
            string dateLine = day.ToString("dddd, MMMM d");
            EventDateTime start = calendarEvent.Start;
            if (start == null) return dateLine;
            // An event with only a Date and no timed start is all day.
            if (!string.IsNullOrWhiteSpace(start.Date) && !start.DateTimeDateTimeOffset.HasValue)
            {
                return dateLine + " (all day)";
            }
            DateTime? begins = start.DateTimeDateTimeOffset.HasValue
                ? start.DateTimeDateTimeOffset.Value.DateTime : (DateTime?)null;
            if (begins == null) return dateLine;
            string line = dateLine + ", " + begins.Value.ToString("h:mm tt");
            DateTime? ends = calendarEvent.End != null && calendarEvent.End.DateTimeDateTimeOffset.HasValue
                ? (DateTime?)calendarEvent.End.DateTimeDateTimeOffset.Value.DateTime : null;
            // The end time is shown only when its time of day differs from the start. An event
            // starting at 7:00 PM and ending at 8:30 PM shows "7:00 PM - 8:30 PM", but one ending
            // exactly a day later shows only the start.
            if (ends.HasValue && ends.Value.TimeOfDay != begins.Value.TimeOfDay)
            {
                line += " - " + ends.Value.ToString("h:mm tt");
            }
            return line;
        }

        /// <summary>
        /// Turns calendar HTML into one line of plain text.
        /// </summary>
        static string PlainCalendarText(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;
            // Tags become spaces, so words from adjacent elements do not run together.
            string text = Regex.Replace(value, @"<[^>]+>", " ");
            text = WebUtility.HtmlDecode(text);
            // Entities are decoded before whitespace is collapsed, so decoded spaces are folded
            // too. For example, "<p>Bring&amp;share</p>" becomes "Bring&share".
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        // Slide 1: welcome slide with the month and year.
        // The month picture is set as the slide background.
        private void FinalizeSlide1(Presentation pptPresentation, DateTime announcementDate)
        {
            // The picture is applied before the text. The month and year use the current culture.
            ApplyWelcomeMonthPicture(pptPresentation, announcementDate);
            WriteTemplateSlideText(pptPresentation, 1, announcementDate.ToString("MMMM yyyy"), TemplateTextSpot.MiddleBottom);
        }

        private void ApplyWelcomeMonthPicture(Presentation pptPresentation, DateTime announcementDate)
        {
            string monthImage = GetAppropriateMonthBackgroundImagePath(announcementDate);
            if (!string.IsNullOrWhiteSpace(monthImage))
            {
                // Forward slashes from the image path are turned into the platform separator
                // before the existence check.
                monthImage = monthImage.Replace('/', Path.DirectorySeparatorChar);
            }
            if (string.IsNullOrWhiteSpace(monthImage) || !File.Exists(monthImage))
            {
                // A missing picture is reported to the user and is not an error; the welcome slide
                // keeps its template background.
                Instance.Ask("Month Picture", "The month background picture was not found. The welcome slide will keep its template background.", "Continue", false, "", "", false, "", false, false, "", "", "");
                return;
            }
            if (pptPresentation.Slides.Count < 1) return;
            // COM errors while setting the background are not caught here and reach the caller;
            // the slide is still released.
            Slide slide = pptPresentation.Slides[1];
            try
            {
                slide.FollowMasterBackground = Microsoft.Office.Core.MsoTriState.msoFalse;
                slide.Background.Fill.UserPicture(monthImage);
            }
            finally
            {
                Marshal.ReleaseComObject(slide);
            }
        }

        private async Task FinalizeSlide3Async(Presentation pptPresentation, DateTime announcementDate)
        {
            // Without sermon details confirmed, slide 3 keeps its template text.
            if (!_sermonReady) return;
            string title = _sermonTitle;
            string scripture = _sermonScripture;
            string speaker = _sermonSpeaker;
            // A blank sermon date falls back to the announcement date in MM/dd/yyyy with invariant
            // culture, so the slashes stay slashes.
            string date = string.IsNullOrWhiteSpace(_sermonDate)
                ? announcementDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)
                : _sermonDate;
            // A generated picture replaces the whole slide; only when that fails is the text
            // written.
            bool generated = await TryApplyGeneratedSermonSlideAsync(pptPresentation, title, scripture, speaker, date);
            if (generated) return;

            WriteTemplateSlideText(pptPresentation, 3,
                JoinSlideLines(new[]
                {
                    "Sermon Title: " + title,
                    "Scripture References: " + scripture,
                    "Speaker Name: " + speaker,
                    "Date of Service: " + date
                }), TemplateTextSpot.MiddleBottom);
        }

        private async Task<bool> TryApplyGeneratedSermonSlideAsync(
            Presentation pptPresentation, string sermonTitle, string scriptureReferences,
            string speakerName, string dateOfService)
        {
            string church = ChurchTenantService.Instance.DisplayName;
            string scriptureLine = string.IsNullOrWhiteSpace(scriptureReferences)
                ? "Use a simple respectful sanctuary background. Do not invent a scripture reference."
                : "Background inspired by this scripture reference, without adding verses that were not given: \"" + scriptureReferences.Trim() + "\".";
            // Blank fields are not left as empty quotes. The prompt instead tells the generator
            // not to invent a title, speaker or scripture, while the date is always given.
            string prompt =
                "Create one complete 16:9 church announcement slide. The image is the entire slide. "
                + "Church: " + church + ". "
                + scriptureLine + " "
                + "Large readable text, exactly as written, staying inside the frame: "
                + (string.IsNullOrWhiteSpace(sermonTitle) ? "Do not invent a sermon title. " : "Sermon title \"" + sermonTitle.Trim() + "\". ")
                + (string.IsNullOrWhiteSpace(scriptureReferences) ? string.Empty : "Scripture \"" + scriptureReferences.Trim() + "\". ")
                + (string.IsNullOrWhiteSpace(speakerName) ? "Do not invent a speaker name. " : "Speaker \"" + speakerName.Trim() + "\". ")
                + "Date of service \"" + dateOfService + "\". "
                + "Do not invent a different title, reference, speaker, or date. High-contrast text, no watermark, no logo clutter.";
            // A Media Library picture chosen for the sermon slide takes priority, so no picture is
            // generated and the caller writes the text.
            if (AnnouncementPreviewPlan.MediaFor(_previewSlides, "sermon").HasValue)
            {
                return false;
            }
            return await TryApplyGeneratedSlideAsync(pptPresentation, 3, prompt, "PrineZoSermon");
        }

        private void FinalizeSlide4(Presentation pptPresentation,
            string attendanceInput, int? viewers, string sundaySchoolLine,
            System.Collections.Generic.IReadOnlyList<WorshipSundayCount> sundays)
        {
            // A blank attendance entry shows a dash instead of an empty value.
            string attendance = string.IsNullOrWhiteSpace(attendanceInput) ? "—" : attendanceInput;
            string viewersLine = string.Format(CultureInfo.CurrentCulture, Strings.Gen_Ppt_Viewers, AnnouncementViewerCount.ForSlide(viewers));
            // Two versions of the slide text are prepared, a single attendance line or a block of
            // Sunday counts, so WriteAttendanceSlide can choose the one that fits the text box.
            string oneLine = JoinSlideLines(new[]
            {
                string.Format(CultureInfo.CurrentCulture, Strings.Gen_Ppt_Attendance, attendance),
                sundaySchoolLine,
                viewersLine
            });
            string manyLines = JoinSlideLines(new[]
            {
                WorshipCountSlide.DateBlock(sundays),
                sundaySchoolLine,
                viewersLine
            });
            WriteAttendanceSlide(pptPresentation, oneLine, manyLines);
        }

        private void WriteAttendanceSlide(Presentation pptPresentation, string oneLine, string manyLines)
        {
            // A deck without slide 4 is reported to the user and the attendance text is skipped.
            if (4 > pptPresentation.Slides.Count)
            {
                Instance.Ask("PowerPoint Slide Missing", $"Slide 4 does not exist. The deck has {pptPresentation.Slides.Count} slide(s).", "Continue", false, "", "", false, "", false, false, "", "", "");
                return;
            }
            Slide slide = null;
            Microsoft.Office.Interop.PowerPoint.Shape textFrame = null;
            try
            {
                slide = pptPresentation.Slides[4];
                float width = pptPresentation.PageSetup.SlideWidth;
                float height = pptPresentation.PageSetup.SlideHeight;
                textFrame = SelectTemplateTextFrame(slide, width, height, TemplateTextSpot.MiddleBottom);
                if (textFrame == null)
                {
                    Instance.Ask("PowerPoint Slide Error", "No text box was found on slide 4.", "Continue", false, "", "", false, "", false, false, "", "", "");
                    return;
                }
                // Keeping the box inside the slide must happen before its height is read, so the
                // fit check uses the final size.
                try { KeepShapeInsideSlide(textFrame, width, height); } catch (COMException) { }
                // Pick the layout that fits the shape as it actually is.
                float fontSize = 0;
                // An unreadable font size becomes 0 and is passed on to LinesFit.
                try { fontSize = textFrame.TextFrame.TextRange.Font.Size; } catch (COMException) { fontSize = 0; }
                // The line count is the number of newline-separated parts of the joined block.
                int lines = string.IsNullOrEmpty(manyLines) ? 0 : manyLines.Split('\n').Length;
                // The Sunday block is used only with at least 4 lines that fit the box height at
                // its font size. A 5-line block that fits is shown in full, while a 3-line block
                // always falls back to the single attendance line.
                string text = lines >= 4
                    && WorshipCountSlide.LinesFit(textFrame.Height, fontSize, lines)
                    ? manyLines
                    : oneLine;
                ApplyCenteredText(textFrame, text);
            }
            finally
            {
                if (textFrame != null) Marshal.ReleaseComObject(textFrame);
                if (slide != null) Marshal.ReleaseComObject(slide);
            }
        }

        // The Sunday School line for slide 4, counted for the same reported
        // service as the worship headcount (see WorshipHeadcountRules.ReportedService).
        private static string SundaySchoolLineForSlide(DateTime announcementSunday)
        {
            // The counted service is the same one the worship headcount reports for this Sunday,
            // so both numbers on the slide describe one service.
            DateTime service = WorshipHeadcountRules.ReportedService(announcementSunday);
            int? recorded = null;
            try
            {
                recorded = SundaySchoolClassCountDatabase.Instance.Coverage(service, out _, out _);
            }
            catch (Exception)
            {
                recorded = null;
            }
            return SundaySchoolClassCountRules.SlideLine(recorded);
        }

        // Slide 5: Deacon of the Month, from the rotation or asked for when
        // the rotation has no name.
        private async Task FinalizeSlide5Async(Presentation pptPresentation, DateTime announcementDate)
        {
            string deaconName = DeaconNameForSlide(announcementDate);
            bool hasRotation = !string.IsNullOrWhiteSpace(deaconName);
            // A picture is generated only when images are enabled, slide 5 exists, and no Media
            // Library picture was chosen for the deacon slide.
            bool generated = AiServices.ImagesEnabled()
                && pptPresentation.Slides.Count >= 5
                && !AnnouncementPreviewPlan.MediaFor(_previewSlides, "deacon").HasValue;

            string deaconName_final = hasRotation ? deaconName.Trim() : string.Empty;
            // When the rotation has no name the user is asked before any picture is made, so the
            // generated and text slides show the same name.
            if (!hasRotation)
            {
                deaconName_final = AskDeaconName();
            }
            if (generated && await TryApplyGeneratedDeaconSlideAsync(pptPresentation, announcementDate, deaconName_final))
            {
                return;
            }
            string monthLabel = announcementDate.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
            // A blank name gives the month-only text; otherwise the trimmed name is placed with
            // the month.
            string slideText = string.IsNullOrWhiteSpace(deaconName_final)
                ? string.Format(Strings.Gen_Ppt_DeaconMonth, monthLabel)
                : string.Format(Strings.Gen_Ppt_DeaconNamed, deaconName_final.Trim(), monthLabel);
            WriteTemplateSlideText(pptPresentation, 5, slideText, TemplateTextSpot.Center);
        }

        static string DeaconNameForSlide(DateTime announcementDate)
        {
            List<DeaconSlideSource> sources = DeaconSources();
            // Saved notes for the deacon slide are passed as overrides to the rotation.
            Dictionary<string, string> overrides = AnnouncementSlideNotesDatabase.Instance.Read("deacon");
            RecurringSlideContent content = RecurringSlideRegistry.Deacon(
                sources, announcementDate.Year, announcementDate.Month, overrides, RecurringSlideLabels.Current);
            // The first line of the rotation's content supplies the name; no lines gives "".
            return content.Lines.Count == 0 ? string.Empty : content.Lines[0].Name;
        }

        static List<DeaconSlideSource> DeaconSources()
        {
            List<DeaconsDatabase.DeaconRotationEntry> roster = DeaconsDatabase.Instance.GetMonthRotation();
            List<DeaconSlideSource> sources = new List<DeaconSlideSource>();
            // A null roster gives an empty source list rather than an error.
            if (roster != null)
            {
                foreach (DeaconsDatabase.DeaconRotationEntry entry in roster)
                {
                    sources.Add(new DeaconSlideSource
                    {
                        PersonId = entry.PersonId,
                        SortOrder = entry.SortOrder,
                        Name = entry.Name,
                        AnchorYear = entry.AnchorYear,
                        AnchorMonth = entry.AnchorMonth
                    });
                }
            }
            return sources;
        }

        static string AskDeaconName()
        {
            return Instance.Ask("Deacon of the Month", "Enter the deacon name:", "Continue", true, "", "", false, "", false, false, "", "", "");
        }

        private async Task<bool> TryApplyGeneratedDeaconSlideAsync(
            Presentation pptPresentation, DateTime announcementDate, string deaconName)
        {
            string church = ChurchTenantService.Instance.DisplayName;
            string monthLabel = announcementDate.ToString("MMMM yyyy");
            string nameLine = string.IsNullOrWhiteSpace(deaconName)
                ? "Do not invent a person's name."
                : "Centered between the title and the month, the deacon's name exactly as written: \"" + deaconName.Trim() + "\".";
            string prompt =
                "Create one complete 16:9 church announcement slide. The image is the entire slide. "
                + "Church: " + church + ". "
                + "Large centered text: \"Deacon of the Month\". "
                + nameLine + " "
                + "Centered under that: \"" + monthLabel + "\". "
                + "Do not invent a phone number or an extra date. Respectful sanctuary, high-contrast text that stays inside the frame, no watermark, no logo clutter.";
            return await TryApplyGeneratedSlideAsync(pptPresentation, 5, prompt, "PrineZoDeacon");
        }

        private static async Task<bool> TryApplyGeneratedSlideAsync(
            Presentation pptPresentation, int slideNumber, string prompt, string filePrefix)
        {
            // Returns false early when images are disabled or the slide number is outside the
            // deck, so callers fall back to text.
            if (!AiServices.ImagesEnabled()) return false;
            if (slideNumber < 1 || pptPresentation.Slides.Count < slideNumber) return false;
            // Each picture gets its own temp file, named by the prefix and a GUID in 32-digit "N"
            // form, so repeated builds never collide.
            string imagePath = Path.Combine(Path.GetTempPath(), filePrefix + "-" + Guid.NewGuid().ToString("N") + ".png");
            System.Drawing.Image generated = null;
            try
            {
                generated = await AiServices.GenerateImageAsync(prompt, imagePath);
                // Both a returned image and the written file are required, because the slide is
                // filled from the file on disk.
                if (generated == null || !File.Exists(imagePath)) return false;
                return TryUseGeneratedPictureAsSlide(pptPresentation, slideNumber, imagePath);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Only the in-memory image is disposed; the temp file stays on disk for
                // PowerPoint.
                generated?.Dispose();
            }
        }

        private static bool TryUseGeneratedPictureAsSlide(Presentation pptPresentation, int slideNumber, string imagePath)
        {
            if (!File.Exists(imagePath) || slideNumber < 1 || slideNumber > pptPresentation.Slides.Count)
            {
                return false;
            }
            Slide slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];
                // The slide is detached from the master background so the picture shows, and its
                // text is hidden so only the picture's own lettering remains.
                slide.FollowMasterBackground = Microsoft.Office.Core.MsoTriState.msoFalse;
                slide.Background.Fill.UserPicture(imagePath);
                HideSlideText(slide);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (slide != null) Marshal.ReleaseComObject(slide);
            }
        }

        /// <summary>
        /// Clears and hides every shape with a text frame, skipping any shape whose COM call fails.
        /// </summary>
        private static void HideSlideText(Slide slide)
        {
            foreach (Microsoft.Office.Interop.PowerPoint.Shape shape in slide.Shapes)
            {
                try
                {
                    if (shape.HasTextFrame != Microsoft.Office.Core.MsoTriState.msoTrue) continue;
                    shape.TextFrame.TextRange.Text = string.Empty;
                    shape.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                }
                catch (COMException)
                {
                }
            }
        }

        // Prayer-encounter and deacons-meeting dates are taken from the public
        // Google Calendar by keyword.
        private static void FindNextChurchMeetings(DateTime announcementDate, out string deaconsMeeting, out string prayerEncounter)
        {
            deaconsMeeting = string.Empty;
            prayerEncounter = string.Empty;
            // Without an API key or a calendar id both results stay empty, and the finalize steps
            // ask the user instead.
            if (string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveGoogleCalendarApiKey)) return;
            string calendarId = FormApplicationSettings.Instance.GetPublicCalendarId();
            if (string.IsNullOrWhiteSpace(calendarId)) return;
            // Looks ahead day by day for up to 90 days from the announcement date. It stops as
            // soon as both meetings are found.
            for (int offset = 0; offset < 90
                && (deaconsMeeting.Length == 0 || prayerEncounter.Length == 0); offset++)
            {
                DateTime day = announcementDate.Date.AddDays(offset);
                List<Event> events = PrineZoMain.Instance.GetGooglePublicCalendarEvents(calendarId, day.Year, day.Month, day.Day, false);
                // A failed request ends the search, keeping whatever was already found.
                if (PrineZoMain.Instance.LastPublicCalendarRequestFailed) break;
                foreach (Event calendarEvent in events)
                {
                    if (calendarEvent == null || string.IsNullOrWhiteSpace(calendarEvent.Summary)) continue;
                    if (!PublicEventFilter.IsPublicGoogle(calendarEvent.Visibility)) continue;
                    // An event listed on a day can still start earlier, for example one spanning
                    // several days, so it is checked against the announcement date.
                    if (!EventStartsOnOrAfter(calendarEvent, announcementDate)) continue;
                    // For each kind, the first matching public event found is kept and later
                    // matches are ignored.
                    if (deaconsMeeting.Length == 0 && IsDeaconsMeeting(calendarEvent.Summary))
                    {
                        deaconsMeeting = FormatMeetingDateTime(calendarEvent, day);
                    }
                    if (prayerEncounter.Length == 0 && IsPrayerEncounter(calendarEvent.Summary))
                    {
                        prayerEncounter = FormatMeetingDateTime(calendarEvent, day);
                    }
                }
            }
        }

        private static bool EventStartsOnOrAfter(Event calendarEvent, DateTime announcementDate)
        {
            DateTime? timed = calendarEvent.Start == null || calendarEvent.Start.DateTimeDateTimeOffset == null
                ? (DateTime?)null
                : calendarEvent.Start.DateTimeDateTimeOffset.Value.DateTime;
            // A timed event counts when its start date is on or after the announcement date.
            if (timed.HasValue) return timed.Value.Date >= announcementDate.Date;
            // All-day events with no date or an unparsable date are kept. DateTime.TryParse uses
            // the current culture but accepts the calendar's yyyy-MM-dd form.
            return string.IsNullOrWhiteSpace(calendarEvent.Start?.Date)
                || !DateTime.TryParse(calendarEvent.Start.Date, out DateTime allDay)
                || allDay.Date >= announcementDate.Date;
        }

        static bool IsDeaconsMeeting(string summary)
        {
            return UpcomingEventPlanner.IsDeaconsMeeting(summary);
        }

        static bool IsPrayerEncounter(string summary)
        {
            return UpcomingEventPlanner.IsPrayerEncounter(summary);
        }

        static string FormatMeetingDateTime(Event calendarEvent, DateTime listedDay)
        {
            DateTime? start = calendarEvent.Start == null || calendarEvent.Start.DateTimeDateTimeOffset == null
                ? (DateTime?)null
                : calendarEvent.Start.DateTimeDateTimeOffset.Value.DateTime;
            // These formats use the current culture, so the "/" in MM/dd/yyyy becomes that
            // culture's date separator. The order is the timed start, then the all-day date, then
            // the day the event was listed under.
            if (start.HasValue) return start.Value.ToString("MM/dd/yyyy h:mm tt");
            if (!string.IsNullOrWhiteSpace(calendarEvent.Start?.Date)
                && DateTime.TryParse(calendarEvent.Start.Date, out DateTime day))
            {
                return day.ToString("MM/dd/yyyy");
            }
            return listedDay.ToString("MM/dd/yyyy");
        }

        private void FinalizeSlide6(Presentation pptPresentation, string deaconsMeetingDateTime)
        {
            // When the calendar gave no date, the user types one; the answer is used as entered.
            if (string.IsNullOrWhiteSpace(deaconsMeetingDateTime))
            {
                deaconsMeetingDateTime = Instance.Ask("Next Deacons Meeting", "Enter the date and time of the next deacons meeting (MM/DD/YYYY HH:MM AM/PM):", "Continue", true, "", "", false, "", false, false, "", "", "");
            }
            WriteTemplateSlideText(pptPresentation, 6, string.Format(Strings.Gen_Ppt_NextDeacons, deaconsMeetingDateTime), TemplateTextSpot.Center);
        }

        private void FinalizeSlide7(Presentation pptPresentation, string prayerEncounterDateTime)
        {
            // The same fallback as slide 6: a blank calendar result is replaced by the user's
            // answer.
            if (string.IsNullOrWhiteSpace(prayerEncounterDateTime))
            {
                prayerEncounterDateTime = Instance.Ask("Next Prayer Encounter", "Enter the date and time of the next prayer encounter (MM/DD/YYYY HH:MM AM/PM):", "Continue", true, "", "", false, "", false, false, "", "", "");
            }
            WriteTemplateSlideText(pptPresentation, 7, string.Format(Strings.Gen_Ppt_NextPrayer, prayerEncounterDateTime), TemplateTextSpot.Center);
        }

        private void FinalizeNurserySlide(Presentation pptPresentation, int slideNumber, DateTime announcementDate)
        {
            // The slide number is passed in because insertions before the closing slides move the
            // nursery slide down from its template place.
            WriteTemplateSlideText(pptPresentation, slideNumber, NurserySlideText(announcementDate), TemplateTextSpot.CenterRight);
        }

        static string NurserySlideText(DateTime announcementDate)
        {
            // A schedule that cannot be read gives an empty body rather than an error.
            return NurserySlide(announcementDate)?.Body ?? string.Empty;
        }

        /// <summary>The nursery slide for the month, or null when the schedule cannot be read.</summary>
        static RecurringSlideContent NurserySlide(DateTime announcementDate)
        {
            List<NurseryScheduleDatabase.NurseryWeekServer> saved =
                NurseryScheduleDatabase.Instance.GetServersForMonth(announcementDate.Year, announcementDate.Month);
            // Null from the schedule means it could not be read, while an empty list still builds
            // a slide for the month.
            if (saved == null) return null;
            List<NurserySlideSource> sources = new List<NurserySlideSource>();
            foreach (NurseryScheduleDatabase.NurseryWeekServer server in saved)
            {
                sources.Add(new NurserySlideSource
                {
                    ServiceDate = server.ServiceDate,
                    PersonId = server.PersonId,
                    SortOrder = server.SortOrder,
                    Name = server.Name
                });
            }
            // Saved notes for the nursery slide are passed as overrides when the month's content
            // is built.
            Dictionary<string, string> overrides = AnnouncementSlideNotesDatabase.Instance.Read("nursery");
            return RecurringSlideRegistry.Nursery(sources, announcementDate.Year, announcementDate.Month, overrides, RecurringSlideLabels.Current);
        }
    }
}
