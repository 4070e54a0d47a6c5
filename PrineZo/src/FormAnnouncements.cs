/*
 * Drives the slide review and sermon choice for Create Announcements, and paints upcoming event
 * slides into an open PowerPoint deck through COM interop. Prompts and review dialogs can be
 * called from a worker thread; they are marshalled to the UI thread with Invoke and are owned by
 * the progress window while it is open. A run is expected to call ResetSlideReview and
 * SnapshotReviewTotal first so the review label counts from one. ResolveSermonForDeckAsync fills
 * the sermon fields and _sermonReady, and each event slide is found again later by the key tagged
 * on it. Slides taken from the deck are released with Marshal.ReleaseComObject in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.Office.Interop.PowerPoint;
using PrineZo.Forms;
using PptShape = Microsoft.Office.Interop.PowerPoint.Shape;
using PptShapes = Microsoft.Office.Interop.PowerPoint.Shapes;
using PptSlide = Microsoft.Office.Interop.PowerPoint.Slide;
using PptSlideRange = Microsoft.Office.Interop.PowerPoint.SlideRange;
using PptSlides = Microsoft.Office.Interop.PowerPoint.Slides;

namespace PrineZo
{
    public partial class FormAnnouncements : Form
    {
        private bool _creatingAnnouncements;
        /// <summary>
        /// Preview rows for the deck. Null means no preview was built, and SnapshotReviewTotal then
        /// assumes 12 cards. MarkPreviewOff changes rows here, and the AnnouncementPreviewPlan
        /// lookups read them.
        /// </summary>
        private List<AnnouncementPreviewSlide> _previewSlides;
        private bool _loadingTeamSlides;

        //Progress window during announcements creation.
        private PrineZo.Forms.FormAnnouncementProgress _progress;

        //Set when the review is cancelled, so no further slides are shown.
        private bool _reviewCancelled;

        //How many slides the review has shown so far, so its label can read "2 of 9".
        private int _reviewShown;
        /// <summary>
        /// Set true only by AcceptSermon once the fields are filled. It is cleared by
        /// ResetSlideReview, at the start of ResolveSermonForDeckAsync, and when the sermon slide
        /// is skipped.
        /// </summary>
        private bool _sermonReady;
        private const string ReviewSkipTag = "LorleVelReviewSkip";

        private readonly PrineZo.UI.ChurchEmailSendButtons _emailSend;
        private const string AnnouncementsTemplateFileName = "DefaultAnnouncementsTemplate.pptx";
        private const int CalendarSlidesInsertAt = 8;
        private const int TemplateNurserySlideIndex = 9;
        private const string AnnouncementsHelpText =             "Announcements\r\n\r\nCreate Announcements builds the announcement slides and handout.\r\nEvent slides from the previous deck stay when they repeat or the date is still ahead. Other church events in the next 30 days are added from Google Calendar and the app calendar. Each event uses its category color. A background picture is added only when image generation is turned on. The usual weekly services are not added again.\r\nUpcoming events lists those events. Category is a pulldown. Save category keeps the choice for the next deck.\r\nHeadcount is the in-person count for the Sunday before this deck. The same count can be entered on the website with the lorlevel_attendance shortcode or on the Worship Count member page. When the attendance slide is included and that Sunday has no count, Create Announcements asks for it. Save and continue stores the number. Skip leaves a dash. Create Announcements reads MUX.com unique viewers for the past week.\r\nPreview lists the slides before they are built. Each row is tagged Built-in, Calendar, Recurring, or Custom. A check includes a slide. Move up and Move down set the order. Add slide adds a custom text slide or a recurring slide. Remove slide deletes a slide you added. Media Library sets a picture for the selected slide.\r\nTeam slides lists Nursery, Security, Deacons, Trustees, Staff, and Military. A checked team is included on its own announcements slide. The choice is kept for this church.\r\nTeams & Schedules opens the lists. People keeps phone numbers and email addresses. Those are not on a slide, in the PDF, in the email, or on the website.\r\nRecurring slides keeps the church website and phone, the Military list, the nursery schedule, the security schedule, the deacon of the month, trustees, and staff. A name is typed or spoken with Mic. The month and the rotation move forward on their own.\r\nEdit PowerPoint opens the latest announcement slides so you can change them. Create Announcements first if that file is not there yet.\r\nView Announcements opens what was created.\r\nExport As PDF writes a PDF.\r\nUpload PDF to Church Website sends that PDF to the website. This uses the WordPress settings in App Settings.\r\n\r\nDestination is the address the email buttons use. Church Email fills the church address. Staff should be the ones who press Church Email. When that address is the church email, Email PowerPoint & PDF sends the announcements PowerPoint and PDF in one email, and creates the PDF first if it is not there yet. Any other address shows Email PowerPoint and Email PDF separately.\r\n\r\nThe file location for announcement PowerPoints is App Settings, File Paths, Announcements PowerPoints.\r\n\r\nClose returns to the main menu.";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar ProgressBarEmailAnnouncementsToMelronorInfo;
        private PrineZo.UI.RockPillButton ButtonViewAnnouncements;
        private PrineZo.UI.RockPillButton ButtonEditAnnouncementsPowerPoint;
        private PrineZo.UI.RockPillButton ButtonAnnouncementsHelp;
        private PrineZo.UI.RockPillButton ButtonCloseAnnouncements;
        private PrineZo.UI.RockPillButton ButtonEmailAnnouncements;
        private PrineZo.UI.RockPillButton ButtonEmailAnnouncementsPowerPoint;
        private PrineZo.UI.RockPillButton ButtonEmailAnnouncementsPdf;
        private System.Windows.Forms.PictureBox PictureBoxViewAnnouncementsIcon;
        private System.Windows.Forms.PictureBox PictureBoxEmailAnnouncementsIcon;
        private PrineZo.UI.RockPillButton ButtonCreateAnnouncements;
        private System.Windows.Forms.PictureBox PictureBoxCreateAnnouncementsIcon;
        private System.Windows.Forms.ProgressBar ProgressBarCreateAnnouncements;
        private PrineZo.UI.RockCardPanel GroupBoxEmailCalendar;
        private PrineZo.UI.RockCardPanel GroupBoxSlides;
        private PrineZo.UI.RockPillButton ButtonChurchEmail;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox TextBoxAnnouncementsEmail;
        private PrineZo.UI.RockPillButton ButtonExportAsPdf;
        private System.Windows.Forms.PictureBox PictureBoxExportAsPdf;
        private PrineZo.UI.RockPillButton ButtonUploadPdfToChurchWebsite;
        private System.Windows.Forms.PictureBox PictureBoxUploadPdfToChurchWebsite;
        private PrineZo.UI.RockPillButton ButtonTeamsSchedules;
        private PrineZo.UI.RockPillButton ButtonSlideFiles;
        private System.Windows.Forms.Label LabelTeamSlides;
        private PrineZo.UI.RockToggle CheckBoxSlideNursery;
        private PrineZo.UI.RockToggle CheckBoxSlideSecurity;
        private PrineZo.UI.RockToggle CheckBoxSlideDeacons;
        private PrineZo.UI.RockToggle CheckBoxSlideTrustees;
        private PrineZo.UI.RockToggle CheckBoxSlideStaff;
        private PrineZo.UI.RockToggle CheckBoxSlideMilitary;
        private PrineZo.UI.RockPillButton ButtonRecurringSlides;
        private PrineZo.UI.RockPillButton ButtonUpcomingEvents;
        private PrineZo.UI.RockPillButton ButtonHeadcount;
        private PrineZo.UI.RockPillButton ButtonPreview;
        private PrineZo.UI.RockPillButton ButtonCreateBulletin;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private PrineZo.UI.RockBottomBar RockBottomBar;

        private System.DateTime? _createdAnnouncementSunday;
        private string _createdDeckPath;

        /// <summary>
        /// Shows a prompt, owned by the progress window while it is open.
        /// </summary>
        private string Ask(
            string windowText,
            string labelText,
            string button1Text = "Continue",
            bool displayTextBox = false,
            string defaultValue = "",
            string button2Text = "",
            bool suppressSpeech = false,
            string button3Text = "",
            bool largeWindow = false,
            bool closingCancels = false,
            string button1TipKey = "",
            string button2TipKey = "",
            string textTipKey = "")
        {
            //Called from a worker thread, the prompt is marshalled to the UI thread.
            if (IsHandleCreated && InvokeRequired)
                return (string)Invoke(new Func<string>(() => Ask(windowText, labelText, button1Text, displayTextBox,
                    defaultValue, button2Text, suppressSpeech, button3Text, largeWindow, closingCancels,
                    button1TipKey, button2TipKey, textTipKey)));

            // Prompts are owned by the progress window when one exists and is not disposed, so
            // they open in front of it rather than behind it.
            Form owner = (_progress != null && !_progress.IsDisposed) ? (Form)_progress : this;
            // Callers compare the returned string with the button labels they passed, using an
            // ordinal comparison. Labels in one prompt must therefore differ, and any other
            // result, such as closing the window, counts as neither.
            return FormPromptResponse.Show(windowText, labelText, button1Text, displayTextBox, defaultValue,
                button2Text, suppressSpeech, button3Text, largeWindow, owner, closingCancels, false,
                button1TipKey, button2TipKey, textTipKey);
        }

        /// <summary>
        /// Moves the progress line along. Does nothing while there is no progress window.
        /// </summary>
        private void Step(string key, int percent)
        {
            // The key is looked up with Strings.Get before it is reported. With _progress null the
            // null-conditional call skips the lookup too.
            _progress?.Report(Strings.Get(key), percent);
        }

        /// <summary>Clears the review and sermon state before a run starts.</summary>
        private void ResetSlideReview()
        {
            _reviewCancelled = false;
            _reviewShown = 0;
            // Starting at 1 keeps the "of" count above zero until SnapshotReviewTotal runs.
            _reviewTotal = 1;
            _sermonReady = false;
            // The sermon fields are cleared here so a run that skips the sermon does not print the
            // previous run's text.
            _sermonTitle = string.Empty;
            _sermonScripture = string.Empty;
            _sermonSpeaker = string.Empty;
            _sermonDate = string.Empty;
        }

        /// <summary>Counts the cards the deck will have, so the review can read "2 of 9".</summary>
        private void SnapshotReviewTotal()
        {
            int total = 0;

            // With no preview list a fixed total of 12 is assumed. Otherwise only included rows
            // count: 9 rows with 7 checked gives 7.
            if (_previewSlides == null) total = 12;
            else
                foreach (AnnouncementPreviewSlide slide in _previewSlides)
                    if (slide != null && slide.Included)
                        total++;

            // Floored at 1, so a preview with nothing checked reads "1 of 1" rather than "1 of 0".
            _reviewTotal = Math.Max(1, total);
        }

        /// <summary>
        /// Picks the sermon copy the sermon slides read from. Returns false when the user cancels.
        /// </summary>
        private Task<bool> ResolveSermonForDeckAsync(DateTime target)
        {
            // Cleared first, so a cancelled or skipped choice leaves the sermon slides without
            // fields.
            _sermonReady = false;

            // With no included sermon row there is nothing to ask, and true lets the run continue.
            if (!AnnouncementPreviewPlan.Includes(_previewSlides, "sermon"))
                return Task.FromResult(true);

            SermonSources sources = ReadSermonSources(target);
            // Evaluate compares the four sources for the target Sunday and classifies the outcome.
            SermonPick pick = SermonAnnouncementChoice.Evaluate(target, sources);

            // Ready uses the chosen copy without asking. Conflict means both stores have that
            // Sunday. Every other kind is handled as a missing sermon. The work is synchronous and
            // is only wrapped in a completed task.
            switch (pick.Kind)
            {
                case SermonPickKind.Ready:
                    return Task.FromResult(AcceptSermon(pick.Chosen, pick.SpeakerForm, target));
                case SermonPickKind.Conflict:
                    return Task.FromResult(AskSermonConflict(pick.InApp, pick.Email, target));
                default:
                    return Task.FromResult(AskOtherSermon(pick, target));
            }
        }

        /// <summary>Reads the in app entry and the last saved mailbox copy for one Sunday.</summary>
        private static SermonSources ReadSermonSources(DateTime target)
        {
            SermonText inApp = null;
            SermonText inAppLatest = null;
            // The two stores are read in separate try blocks. A failure in the app store leaves
            // both in-app values null but still lets the mailbox be read.
            try
            {
                SermonNotesStore store = SermonNotesStore.ForActiveChurch();
                // TryGet looks for the exact Sunday, while TryNewest returns the most recent entry
                // and its date.
                if (store.TryGet(target, out string onAppDate))
                    inApp = SermonText.From(target, onAppDate);
                if (store.TryNewest(out DateTime newestInApp, out string inAppBody))
                    inAppLatest = SermonText.From(newestInApp, inAppBody);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the sermon entered for announcements.", ex);
            }

            SermonText email = null;
            SermonText latest = null;
            try
            {
                // The mailbox is read the same way: one copy for the exact date and the latest
                // copy with its own date.
                if (SermonMailboxReader.TryForDate(target, out string onMailDate))
                    email = SermonText.From(target, onMailDate);
                if (SermonMailboxReader.TryLatest(out DateTime mailLatest, out string onMailLatest))
                    latest = SermonText.From(mailLatest, onMailLatest);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read a sermon email for announcements.", ex);
            }

            // Any of the four may be null. SermonAnnouncementChoice.Evaluate decides what that
            // means.
            return new SermonSources
            {
                InAppOnDate = inApp,
                EmailOnDate = email,
                InAppLatest = inAppLatest,
                EmailLatest = latest
            };
        }

        /// <summary>
        /// Both the app and the mailbox hold a sermon for the same Sunday. Offer each as its own button
        /// so the minister picks which one prints.
        /// </summary>
        private bool AskSermonConflict(SermonText inApp, SermonText email, DateTime when)
        {
            // With only one copy present there is nothing to choose, so the present copy is
            // accepted. The in-app copy, possibly null, still goes along as the speaker form.
            if (inApp == null || email == null)
                return AcceptSermon(inApp ?? email, inApp, when);

            // The date is written out in the current culture for the message only. The cards use
            // the fixed format set in AcceptSermon.
            string pretty = when.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
            string useApp = Strings.Get("SermonConflict_UseApp");
            string useEmail = Strings.Get("SermonConflict_UseEmail");
            // Button one takes the app copy, button two the email copy, button three cancels. The
            // final true makes closing the window a cancel.
            string choice = Ask(
                "Sermon",
                SermonConflictText.Message(pretty, inApp.Body, email.Body),
                useApp,
                false,
                "",
                useEmail,
                false,
                Strings.Get("SermonMissing_Cancel"),
                false,
                true);

            // Even when the email copy prints, the in-app entry is passed as the speaker form so
            // SermonAnnouncementChoice.Speaker can draw on it.
            if (string.Equals(choice, useEmail, StringComparison.Ordinal))
                return AcceptSermon(email, inApp, when);
            if (string.Equals(choice, useApp, StringComparison.Ordinal))
                return AcceptSermon(inApp, inApp, when);
            // Cancel, closing the window, or any other answer returns false, which stops Create
            // Announcements.
            return false;
        }

        /// <summary>
        /// The selected Sunday is missing. Use the copy from another Sunday when one exists, say which
        /// date it is, or leave the message slide off. Cancel stops Create Announcements.
        /// </summary>
        private bool AskOtherSermon(SermonPick pick, DateTime target)
        {
            // Another date is offered only when a latest date exists and at least one store has a
            // copy for it.
            bool anyOtherDate = pick.LatestDate != null && (pick.LatestInApp != null || pick.LatestEmail != null);
            string message = SermonAnnouncementChoice.MissingMessage(
                target,
                anyOtherDate ? pick.LatestDate : null);
            string skip = Strings.Get("SermonMissing_Skip");
            string cancel = Strings.Get("SermonMissing_Cancel");
            // With no other date, only Skip and Cancel are offered.
            if (!anyOtherDate)
            {
                string picked = Ask("Sermon", message, skip, false, "", cancel, false, "", false, true);
                if (string.Equals(picked, skip, StringComparison.Ordinal))
                {
                    // Skipping turns the sermon row off so its slide is not built. Returning true
                    // lets the rest of the deck go on.
                    MarkPreviewOff("sermon");
                    _sermonReady = false;
                    return true;
                }
                return false;
            }

            string useOther = Strings.Get("SermonMissing_Use");
            // Here three buttons are shown: use the other date, skip, or cancel. Closing the
            // window counts as a cancel.
            string choice = Ask("Sermon", message, useOther, false, "", skip, false, cancel, false, true);
            if (string.Equals(choice, useOther, StringComparison.Ordinal))
            {
                //Both stores have an entry for the other date. One button per copy, the same as the
                //same Sunday case, instead of silently printing one over the other.
                if (pick.LatestInApp != null && pick.LatestEmail != null)
                    return AskSermonConflict(pick.LatestInApp, pick.LatestEmail, pick.LatestDate.Value);
                // Only one store has the other date at this point, so whichever copy is present is
                // used.
                SermonText use = pick.LatestInApp ?? pick.LatestEmail;
                // The date passed here applies on the cards only when the copy has no service date
                // of its own.
                return AcceptSermon(use, pick.LatestInApp, pick.LatestDate ?? target);
            }
            if (string.Equals(choice, skip, StringComparison.Ordinal))
            {
                MarkPreviewOff("sermon");
                _sermonReady = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes one copy's title, scripture, and speaker, then checks what is left. The Sunday on the
        /// cards is the service date on the copy when it has one, not the day the button was pressed.
        /// </summary>
        private bool AcceptSermon(SermonText chosen, SermonText sermonForm, DateTime announcementDate)
        {
            // A null copy yields empty fields, and each empty field is prompted for below.
            _sermonTitle = (chosen?.Title ?? string.Empty).Trim();
            _sermonScripture = (chosen?.Scripture ?? string.Empty).Trim();
            _sermonSpeaker = SermonAnnouncementChoice.Speaker(chosen, sermonForm);

            // A copy carrying a ServiceDate puts that day on the cards. Without one, the
            // announcement date passed in is used.
            DateTime cardDate = chosen?.ServiceDate?.Date ?? announcementDate.Date;
            // The invariant culture keeps the MM/dd/yyyy text the same whatever the user's
            // regional settings.
            _sermonDate = cardDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

            // Each empty field gets its own prompt. The user can leave it blank, and the field
            // then stays empty.
            if (_sermonTitle.Length == 0)
                _sermonTitle = AskField("SermonField_Title", "SermonField_TitlePrompt", "SermonField_UseTitle");
            if (_sermonScripture.Length == 0)
                _sermonScripture = AskField("SermonField_Scripture", "SermonField_ScripturePrompt", "SermonField_UseScripture");
            if (_sermonSpeaker.Length == 0)
                _sermonSpeaker = AskField("SermonField_Speaker", "SermonField_SpeakerPrompt", "SermonField_UseSpeaker");

            // The sermon counts as ready even when some fields are still blank. Only the choice
            // prompts can return false.
            _sermonReady = true;
            return true;
        }

        /// <summary>One plain prompt for a missing title, scripture, or speaker. Empty means skipped.</summary>
        private string AskField(string titleKey, string promptKey, string buttonKey)
        {
            // The prompt shows a text box and a single button, and closing it cancels. Any null or
            // blank answer ends up as an empty string.
            string text = Ask(Strings.Get(titleKey), Strings.Get(promptKey), Strings.Get(buttonKey), true,
                "", "", false, "", false, true);
            return (text ?? string.Empty).Trim();
        }

        /// <summary>
        /// Turns one preview row off so its slide is not built.
        /// </summary>
        private void MarkPreviewOff(string key)
        {
            // A missing list or an empty key changes nothing.
            if (_previewSlides == null || string.IsNullOrEmpty(key))
                return;

            foreach (AnnouncementPreviewSlide slide in _previewSlides)
            {
                // Every row with the key is turned off, not only the first one.
                if (slide != null && string.Equals(slide.Key, key, StringComparison.Ordinal))
                    slide.Included = false;
            }
        }

        /// <summary>
        /// Makes sure the open deck is the widescreen 960 by 540 format the event slides are laid out for.
        /// </summary>
        private static void UseWidescreen(Presentation pptPresentation)
        {
            try
            {
                float width = pptPresentation.PageSetup.SlideWidth;
                float height = pptPresentation.PageSetup.SlideHeight;
                // A deck the layout helper already treats as widescreen keeps its size. Any other
                // deck is set to 960 by 540 points, a 16:9 page.
                if (UpcomingEventSlideLayout.IsWidescreen(width, height))
                    return;

                pptPresentation.PageSetup.SlideWidth = 960f;
                pptPresentation.PageSetup.SlideHeight = 540f;
            }
            catch (COMException)
            {
                //Leave the size as it is.
            }
        }

        /// <summary>
        /// Title and details at the top of an event slide, each on its own line, with the artwork showing
        /// beneath them. A dark band behind the text keeps it readable without hiding the artwork.
        /// </summary>
        private static void ApplyUpcomingEventCaption(Presentation pptPresentation, int slideNumber, string title, string details)
        {
            // Slides are numbered from 1, and out of range numbers are ignored.
            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) return;

            PptSlide slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];
                float slideWidth = pptPresentation.PageSetup.SlideWidth;
                float slideHeight = pptPresentation.PageSetup.SlideHeight;
                // The layout helper works out the band box, both text boxes and both font sizes
                // from the page size and the two texts.
                UpcomingEventSlideLayout.Placement placement = UpcomingEventSlideLayout.Place(
                    slideWidth, slideHeight, title, details);

                // The old shapes are cleared first. The band is added before the text so the text
                // boxes stack above it.
                ClearEventShapes(slide);
                AddEventBand(slide, placement.Band);
                AddEventCaption(slide, "LorleVelEventTitle", placement.Title, title, placement.TitleFont, true);
                AddEventCaption(slide, "LorleVelEventDetail", placement.Detail, details, placement.DetailFont, false);
            }
            catch (COMException)
            {
                //If PowerPoint will not take the caption, the slide is kept without it rather than
                //failing the whole announcement.
            }
            finally
            {
                // The slide reference is released whether the caption was drawn or not.
                if (slide != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(slide);
            }
        }

        /// <summary>
        /// Removes every shape from the slide before the caption is drawn, so a redone slide does not
        /// get a second title and a second band on top of the first.
        /// </summary>
        private static void ClearEventShapes(PptSlide slide)
        {
            // Shapes are copied into a list first so the deletions below do not disturb the
            // enumeration of the live Shapes collection.
            List<PptShape> all = new List<PptShape>();
            foreach (PptShape shape in slide.Shapes) all.Add(shape);

            // Shapes are deleted from back to front.
            for (int i = all.Count - 1; i >= 0; i--)
            {
                PptShape shape = all[i];
                try { shape.Delete(); }
                catch (COMException)
                {
                    //Background shapes can refuse to delete. Hiding them is enough, since nothing reads
                    //text from a hidden shape and the new band is guaranteed to draw on top.
                    try
                    {
                        shape.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                        if (shape.HasTextFrame == Microsoft.Office.Core.MsoTriState.msoTrue)
                            shape.TextFrame.TextRange.Text = string.Empty;
                    }
                    catch (COMException) { /* best effort */ }
                }
                finally
                {
                    // Each shape is released whether it was deleted, hidden, or refused both.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(shape);
                }
            }
        }

        /// <summary>
        /// Draws the band as a borderless rectangle in the band color, 32 percent transparent, so
        /// the artwork shows faintly through it. Its name lets ReadReviewText skip it. COM errors
        /// are not caught here; they reach the catch in ApplyUpcomingEventCaption.
        /// </summary>
        private static void AddEventBand(PptSlide slide, UpcomingEventSlideLayout.Box band)
        {
            PptShape shape = null;
            try
            {
                shape = slide.Shapes.AddShape(
                    Microsoft.Office.Core.MsoAutoShapeType.msoShapeRectangle,
                    band.Left,
                    band.Top,
                    band.Width,
                    band.Height);
                shape.Name = "LorleVelEventBand";
                shape.Fill.Solid();
                shape.Fill.ForeColor.RGB = System.Drawing.ColorTranslator.ToOle(UpcomingEventSlideLayout.BandColor);
                shape.Fill.Transparency = 0.32f;
                shape.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                // An autoshape can carry a text frame, and it is emptied so the band adds no text
                // of its own.
                if (shape.HasTextFrame == Microsoft.Office.Core.MsoTriState.msoTrue)
                    shape.TextFrame.TextRange.Text = string.Empty;
            }
            finally
            {
                if (shape != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(shape);
            }
        }

        /// <summary>
        /// Adds one caption text box with the given shape name, font size and weight. The box has
        /// no fill and no outline, so the band behind it shows through. Word wrap is on and
        /// autosize off, so long text wraps inside the box instead of growing it.
        /// </summary>
        private static void AddEventCaption(PptSlide slide, string name, UpcomingEventSlideLayout.Box box,
            string text, float fontSize, bool bold)
        {
            PptShape shape = null;
            try
            {
                shape = slide.Shapes.AddTextbox(
                    Microsoft.Office.Core.MsoTextOrientation.msoTextOrientationHorizontal,
                    box.Left,
                    box.Top,
                    box.Width,
                    box.Height);
                shape.Name = name;
                shape.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                shape.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                shape.TextFrame.WordWrap = Microsoft.Office.Core.MsoTriState.msoTrue;
                //A fixed size box keeps the two lines in their assigned spots.
                shape.TextFrame.AutoSize = Microsoft.Office.Interop.PowerPoint.PpAutoSize.ppAutoSizeNone;
                Microsoft.Office.Interop.PowerPoint.TextRange range = shape.TextFrame.TextRange;
                // A null text is written as empty rather than passed to COM.
                range.Text = text ?? string.Empty;
                range.Font.Name = "Segoe UI";
                range.Font.Size = fontSize;
                range.Font.Bold = bold ? Microsoft.Office.Core.MsoTriState.msoTrue : Microsoft.Office.Core.MsoTriState.msoFalse;
                // Font color and alignment go on the whole range, so every line of the caption is
                // centered in the caption color.
                range.Font.Color.RGB = System.Drawing.ColorTranslator.ToOle(UpcomingEventSlideLayout.CaptionColor);
                range.ParagraphFormat.Alignment = Microsoft.Office.Interop.PowerPoint.PpParagraphAlignment.ppAlignCenter;
            }
            finally
            {
                if (shape != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(shape);
            }
        }

        /// <summary>
        /// Paints one event slide at its position: the accent color background, the Media Library picture
        /// when one is set for it or the event background otherwise, then the caption and the slide tags.
        /// Shared by the initial paint and the Redo button.
        /// </summary>
        private async Task PaintEventSlideContentAsync(Presentation pptPresentation, int slideNumber,
            UpcomingEventSlide calendarEvent, string eventKey)
        {
            // Out of range slide numbers are ignored, the same as in ApplyUpcomingEventCaption.
            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) return;

            PptSlide slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];
                // The slide stops following the master so its own background fill takes effect.
                slide.FollowMasterBackground = Microsoft.Office.Core.MsoTriState.msoFalse;
                slide.Background.Fill.ForeColor.RGB = System.Drawing.ColorTranslator.ToOle(calendarEvent.Accent);
                slide.Background.Fill.Solid();

                string mediaPath = null;
                // A Media Library picture set on this event's preview row is written out to a file
                // path by ExportMediaPicture.
                int? mediaIndex = AnnouncementPreviewPlan.MediaFor(_previewSlides, eventKey);
                if (mediaIndex.HasValue)
                    mediaPath = ExportMediaPicture(mediaIndex.Value);

                // When a picture path exists, the picture replaces the solid accent fill.
                if (!string.IsNullOrWhiteSpace(mediaPath))
                    slide.Background.Fill.UserPicture(mediaPath);
            }
            catch (COMException)
            {
                //The solid colored background still sits behind the caption if the picture will not drop
                //in, so an event keeps its place in the accent color rather than ending up blank.
            }
            finally
            {
                if (slide != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(slide);
            }

            // The Media Library lookup is repeated outside the try block. An attached picture that
            // failed to load still keeps the generated background from being tried, so the accent
            // color shows instead.
            bool attached = AnnouncementPreviewPlan.MediaFor(_previewSlides, eventKey).HasValue;
            if (!attached)
                await TryApplyEventBackgroundAsync(pptPresentation, slideNumber, calendarEvent);

            // An event with no body text gets its weekday, month, day and time in the current
            // culture.
            string details = string.IsNullOrWhiteSpace(calendarEvent.Body)
                ? calendarEvent.When.ToString("dddd, MMMM d, h:mm tt", CultureInfo.CurrentCulture)
                : calendarEvent.Body;
            // The caption is drawn after the background because it clears every shape on the
            // slide. The background fill is not a shape, so it survives.
            ApplyUpcomingEventCaption(pptPresentation, slideNumber, calendarEvent.Title, details);
            TagEventSlide(pptPresentation, slideNumber, calendarEvent.Title, calendarEvent.When, calendarEvent.Recurring);
            // The key tag is how IndexOfSlideKey finds this slide again for Redo and for the
            // review.
            TagSlideKey(pptPresentation, slideNumber, eventKey);
        }

        /// <summary>
        /// Serves as the Redo rebuild for an event slide. It finds the slide's current position by
        /// its key and repaints it in place, and does nothing when the key is no longer in the
        /// deck.
        /// </summary>
        private async Task RebuildEventSlideAsync(Presentation pptPresentation, string eventKey, UpcomingEventSlide calendarEvent)
        {
            int existing = IndexOfSlideKey(pptPresentation, eventKey);
            if (existing < 1) return;

            await PaintEventSlideContentAsync(pptPresentation, existing, calendarEvent, eventKey);
        }

        /// <summary>
        /// Shows the slide with this key for review. Returns false once the review has been cancelled.
        /// </summary>
        private async Task<bool> ReviewKeyAsync(
            Presentation pptPresentation,
            string key,
            Func<Task> rebuild,
            string reviewNote = null)
        {
            // Once the review is cancelled, every later call returns false straight away.
            if (_reviewCancelled) return false;

            //Slides carried over from the previous deck have no preview row.
            bool carried = key.StartsWith("carried-", StringComparison.Ordinal);
            // Slides left unchecked in the preview are passed over with true, so the review moves
            // on.
            if (!carried && !AnnouncementPreviewPlan.Includes(_previewSlides, key)) return true;

            int slideNumber = IndexOfSlideKey(pptPresentation, key);
            // A key with no slide in the deck has nothing to show and counts as accepted.
            if (slideNumber < 1) return true;

            return await ReviewNumberAsync(pptPresentation, slideNumber, key, rebuild, reviewNote);
        }

        /// <summary>Shows one slide by its number in the deck and waits for Use, Skip, Cancel, Redo, or Edit.</summary>
        private async Task<bool> ReviewNumberAsync(
            Presentation pptPresentation,
            int slideNumber,
            string key,
            Func<Task> rebuild,
            string reviewNote = null)
        {
            // The counter goes up once per slide, even when Redo or Edit shows the same slide
            // again.
            _reviewShown++;
            // If more slides are reviewed than the snapshot counted, the total grows with them, so
            // the label never reads "10 of 9".
            if (_reviewShown > _reviewTotal) _reviewTotal = _reviewShown;
            int position = _reviewShown;

            // Redo and Edit fall out of the switch and loop back, so the slide is exported and
            // shown again with the change.
            while (!_reviewCancelled)
            {
                string positionText = string.Format(
                    CultureInfo.CurrentCulture, Strings.Get("AnnouncementSlideReview_Position"), position, _reviewTotal);
                // The picture is null when export fails. The dialog still opens with the slide's
                // text.
                byte[] png = ExportSlidePng(pptPresentation, slideNumber);
                string text = ReadReviewText(pptPresentation, slideNumber);

                AnnouncementSlideReviewResult result = ShowSlideReview(png, positionText, text, reviewNote);
                switch (result.Action)
                {
                    case AnnouncementSlideReviewAction.Use:
                        return true;

                    case AnnouncementSlideReviewAction.Skip:
                        // Skip counts as a finished step: it returns true so the review moves on
                        // to the next slide.
                        MarkSlideSkipped(pptPresentation, slideNumber, key);
                        return true;

                    case AnnouncementSlideReviewAction.Cancel:
                        _reviewCancelled = true;
                        return false;

                    case AnnouncementSlideReviewAction.Redo:
                        if (rebuild != null)
                            await rebuild();
                        // After a rebuild the slide is found again by its key rather than by its
                        // old number. If it is gone, it is treated as used.
                        slideNumber = IndexOfSlideKey(pptPresentation, key);
                        if (slideNumber < 1) return true;
                        break;

                    case AnnouncementSlideReviewAction.Edit:
                        // The edited text is written into the deck, and the loop then shows the
                        // slide again with the change.
                        ApplyEditedText(pptPresentation, slideNumber, result.EditedText);
                        break;

                    // Any action not listed here is treated as a cancel.
                    default:
                        _reviewCancelled = true;
                        return false;
                }
            }

            // Reached only when _reviewCancelled is already set when the loop condition is
            // checked.
            return false;
        }

        private AnnouncementSlideReviewResult ShowSlideReview(
            byte[] png,
            string position,
            string text,
            string reviewNote = null)
        {
            // Called from a worker thread, the dialog is run on the UI thread and its result is
            // passed back.
            if (IsHandleCreated && InvokeRequired)
                return (AnnouncementSlideReviewResult)Invoke(new Func<AnnouncementSlideReviewResult>(() => ShowSlideReview(png, position, text, reviewNote)));

            //Modal, and owned by the progress window while it is open.
            using (FormAnnouncementSlideReview dialog = new FormAnnouncementSlideReview(png, position, text, reviewNote))
            {
                Form owner = (_progress != null && !_progress.IsDisposed) ? (Form)_progress : this;
                OwnedDialog.ShowDialogInFront(owner, dialog);
                // Result is read before the using block disposes the dialog.
                return dialog.Result;
            }
        }

        /// <summary>
        /// Renders one slide to a PNG for the review dialog. Returns null when the export fails.
        /// </summary>
        private static byte[] ExportSlidePng(Presentation pptPresentation, int slideNumber)
        {
            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) return null;

            // A GUID in the file name keeps each export on its own temp file.
            string tempPath = Path.Combine(Path.GetTempPath(),
                "LorleVelReview-" + Guid.NewGuid().ToString("N") + ".png");

            PptSlide slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];
                // 1920 by 1080 pixels matches the 16:9 page that UseWidescreen sets.
                slide.Export(tempPath, "PNG", 1920, 1080);
                // A missing file after Export also returns null, the same as a thrown exception.
                if (!File.Exists(tempPath)) return null;

                return File.ReadAllBytes(tempPath);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (slide != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(slide);
                // The temp file is removed on every path, and a failure to delete it is ignored.
                try { if (File.Exists(tempPath)) File.Delete(tempPath); }
                catch (IOException) { }
            }
        }

        /// <summary>
        /// The slide's text, one line per text shape, leaving out the event band.
        /// </summary>
        private static string ReadReviewText(Presentation pptPresentation, int slideNumber)
        {
            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) return string.Empty;

            PptSlide slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];

                List<string> parts = new List<string>();
                foreach (PptShape shape in slide.Shapes)
                {
                    try
                    {
                        // The band is skipped by name so the review text holds only the captions
                        // and other slide text.
                        if (string.Equals(shape.Name, "LorleVelEventBand", StringComparison.Ordinal)) continue;
                        if (shape.HasTextFrame != Microsoft.Office.Core.MsoTriState.msoTrue) continue;

                        string text = shape.TextFrame.TextRange.Text ?? string.Empty;
                        // Blank text frames add nothing, and each kept text is trimmed.
                        if (!string.IsNullOrWhiteSpace(text))
                            parts.Add(text.Trim());
                    }
                    catch (COMException)
                    {
                        //A shape with no text box of its own just contributes nothing.
                    }
                }

                // Parts are joined with newlines in shape order: a title "Picnic" and detail
                // "Noon" give "Picnic\nNoon".
                return string.Join("\n", parts);
            }
            catch (COMException)
            {
                // If the slide cannot be read at all, the review shows no text.
                return string.Empty;
            }
            finally
            {
                if (slide != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(slide);
            }
        }
    }
}
