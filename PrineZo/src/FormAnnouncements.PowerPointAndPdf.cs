/*
 * Builds, edits, exports and emails the weekly announcements PowerPoint deck through PowerPoint
 * COM automation, and sets which of the form's controls the current user sees.
 * CreateAnnouncementsPowerPointAsync opens the installed template and saves it to a temporary
 * file. It then fills and reviews the planned slides one at a time, deletes slides tagged as
 * skipped, saves, publishes the temporary deck to its dated path and exports a PDF. PDF export
 * opens a deck, writes a uniquely named temporary PDF, copies it to the target and removes the
 * temporary copy. Each Slide, Presentation and Application obtained here is released in a finally
 * block. The team slide toggles share _teamChoices with TeamSlideOn, and _loadingTeamSlides stops
 * checkbox changes made in code from being saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;

namespace PrineZo
{
    public partial class FormAnnouncements : Form
    {
        /// <summary>
        /// Replace a slide's existing editable text with what the person typed. Legacy slides only
        /// have title/body placeholders, so the first line becomes the title and the rest the body;
        /// the coloured event band is left exactly as the template laid it out.
        /// </summary>
        private static void ApplyEditedText(Presentation pptPresentation, int slideNumber, string edited)
        {
            // Slide indexes are 1-based, so 0, negative numbers and anything past the last slide
            // return without touching the deck.
            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) { return; }

            // Null becomes empty and CRLF becomes LF, so the split below finds the first line
            // break and the title keeps no trailing '\r'; for example "Picnic\r\nNoon\r\nBring a
            // dish" gives first "Picnic" and rest "Noon\nBring a dish".
            string text = (edited ?? string.Empty).Replace("\r\n", "\n");
            // With no line break the whole text is the first line and rest stays empty.
            int split = text.IndexOf('\n');
            string first = split < 0 ? text : text.Substring(0, split);
            string rest = split < 0 ? string.Empty : text.Substring(split + 1);

            Slide slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];
                List<Shape> textShapes = new List<Shape>();
                Shape titleShape = null;
                Shape detailShape = null;
                // Sorts the slide's shapes: the band shape is never touched, the two named shapes
                // are captured, and every other shape with a text frame is collected in the order
                // the Shapes collection returns it.
                foreach (Shape shape in slide.Shapes)
                {
                    if (!string.Equals(shape.Name, "LorleVelEventBand", StringComparison.Ordinal) &&
                        shape.HasTextFrame == MsoTriState.msoTrue)
                    {
                        if (string.Equals(shape.Name, "LorleVelEventTitle", StringComparison.Ordinal))
                        {
                            titleShape = shape;
                        }
                        else if (string.Equals(shape.Name, "LorleVelEventDetail", StringComparison.Ordinal))
                        {
                            detailShape = shape;
                        }
                        else
                        {
                            textShapes.Add(shape);
                        }
                    }
                }

                // A named title shape takes precedence: only the named shapes are written and the
                // unnamed boxes keep their text; if there is no detail shape, the rest is dropped.
                if (titleShape != null)
                {
                    WriteShapeText(titleShape, first);
                    if (detailShape != null)
                    {
                        WriteShapeText(detailShape, rest);
                    }
                    return;
                }

                // A slide with no writable text shape is left unchanged.
                if (textShapes.Count == 0) { return; }

                if (textShapes.Count == 1)
                {
                    // Only one box: it carries the whole thing.
                    WriteShapeText(textShapes[0], text);
                    return;
                }

                // With two or more unnamed boxes, the first gets the title line and the second the
                // remaining lines; any further boxes keep what they had.
                WriteShapeText(textShapes[0], first);
                WriteShapeText(textShapes[1], rest);
            }
            catch (COMException)
            {
                // A missing placeholder leaves the slide as it was.
            }
            finally
            {
                // Runs on every path, including the early returns above, so the COM slide
                // reference is released exactly once.
                if (slide != null) { Marshal.ReleaseComObject(slide); }
            }
        }

        /// <summary>
        /// Shows the shape before writing, so a hidden placeholder displays its new text; null is
        /// written as an empty string, which clears the box.
        /// </summary>
        private static void WriteShapeText(Shape shape, string text)
        {
            try
            {
                shape.Visible = MsoTriState.msoTrue;
                shape.TextFrame.TextRange.Text = text ?? string.Empty;
            }
            catch (COMException)
            {
                // A shape that refuses the edit keeps its text.
            }
        }

        /// <summary>
        /// Tags the slide instead of deleting it, so the slide numbers used by later review steps
        /// stay valid; DeleteSkippedSlides removes tagged slides just before the deck is saved.
        /// </summary>
        private void MarkSlideSkipped(Presentation pptPresentation, int slideNumber, string key)
        {
            // An out-of-range slide number returns before MarkPreviewOff, so the preview state is
            // left as it was.
            if (slideNumber < 1 || slideNumber > pptPresentation.Slides.Count) { return; }
            Slide slide = null;
            try
            {
                slide = pptPresentation.Slides[slideNumber];
                // "1" is the exact value DeleteSkippedSlides compares against with an ordinal
                // match.
                SetSlideTag(slide, ReviewSkipTag, "1");
            }
            catch (COMException)
            {
                // The slide could not be tagged; it stays in the deck.
            }
            finally
            {
                if (slide != null) { Marshal.ReleaseComObject(slide); }
            }

            // Runs even when tagging threw, so the preview is turned off although the slide stays
            // in the deck.
            MarkPreviewOff(key);
        }

        /// <summary>
        /// Removes every slide whose skip tag reads exactly "1"; slides with any other tag value
        /// are kept.
        /// </summary>
        private static void DeleteSkippedSlides(Presentation pptPresentation)
        {
            // Walk backwards — deleting as we go keeps the remaining indexes valid.
            for (int index = pptPresentation.Slides.Count; index >= 1; index--)
            {
                Slide slide = null;
                try
                {
                    slide = pptPresentation.Slides[index];
                    if (string.Equals(ReadSlideTag(slide, ReviewSkipTag), "1", StringComparison.Ordinal))
                    {
                        // A COM failure on one slide only leaves that slide in place; the loop
                        // goes on to the earlier indexes.
                        slide.Delete();
                    }
                }
                catch (COMException)
                {
                    // A slide that can't be read is left in place.
                }
                finally
                {
                    if (slide != null) { Marshal.ReleaseComObject(slide); }
                }
            }
        }

        /// <summary>
        /// Exposes the shared _instance field; the messages in this code are shown through
        /// Instance.Ask rather than through this.
        /// </summary>
        public static FormAnnouncements Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Holds a starting set of choices until LoadTeamSlideToggles replaces it with
        /// TeamSlideChoices.Load() each time the form becomes visible; TeamSlide_CheckedChanged
        /// then updates one key per click.
        /// </summary>
        private Dictionary<string, bool> _teamChoices = TeamSlideChoices.FromNotes(null);

        private int _reviewTotal = 1;

        private string _sermonTitle = string.Empty;

        private string _sermonScripture = string.Empty;

        private string _sermonSpeaker = string.Empty;

        private string _sermonDate = string.Empty;

        /// <summary>
        /// InitializeComponent must run first, because every later line uses the designer's
        /// controls.
        /// </summary>
        public FormAnnouncements()
        {
            InitializeComponent();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            FormWebsiteApproval.AddLauncher(RockBottomBar, new Point(380, 12), 200);
            ButtonAnnouncementsHelp.Click += new System.EventHandler(ButtonAnnouncementsHelp_Click);
            // _emailSend has to be assigned before ApplyAnnouncementsAuthority, which calls
            // _emailSend.SetAllowed.
            _emailSend = new PrineZo.UI.ChurchEmailSendButtons(
                TextBoxAnnouncementsEmail,
                ButtonEmailAnnouncementsPowerPoint,
                ButtonEmailAnnouncementsPdf,
                ButtonEmailAnnouncements,
                churchEmail: EmailPrefill.MinistryEmailAddress);
            ApplyAnnouncementsAuthority();
        }

        /// <summary>
        /// Edit rights imply both output and send rights. Email/print access shows PDF export and
        /// church email, and send access shows the website upload; a user with only Send access
        /// sees the upload button but not export or email.
        /// </summary>
        private void ApplyAnnouncementsAuthority()
        {
            bool edit = PrineZo.Security.UserContext.CanUpdate("Announcements");
            bool @out = edit || PrineZo.Security.ScreenAccessRuntime.Has("Announcements", PrineZo.Security.ScreenAccessLevel.EmailPrint);
            bool send = edit || PrineZo.Security.ScreenAccessRuntime.Has("Announcements", PrineZo.Security.ScreenAccessLevel.Send);
            ButtonCreateAnnouncements.Visible = edit;
            ButtonEditAnnouncementsPowerPoint.Visible = edit;
            ButtonCreateBulletin.Visible = edit;
            ButtonUploadPdfToChurchWebsite.Visible = send;
            ButtonExportAsPdf.Visible = @out;
            ButtonChurchEmail.Visible = @out;
            _emailSend.SetAllowed(@out);
        }

        /// <summary>
        /// Rights are checked again on every show and hide, so changes made while the form was
        /// hidden take effect; the toggles are reloaded only when the form becomes visible.
        /// </summary>
        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            ApplyAnnouncementsAuthority();
            if (Visible) { LoadTeamSlideToggles(); }
        }

        private void LoadTeamSlideToggles()
        {
            _teamChoices = TeamSlideChoices.Load();
            // Setting Checked below raises CheckedChanged; the flag makes TeamSlide_CheckedChanged
            // ignore those events so loading saves nothing, and the finally block clears it even
            // if a dictionary lookup throws.
            _loadingTeamSlides = true;
            try
            {
                // Each key must be present in the loaded dictionary, or the indexer throws
                // KeyNotFoundException.
                CheckBoxSlideNursery.Checked = _teamChoices["nursery"];
                CheckBoxSlideSecurity.Checked = _teamChoices["security"];
                CheckBoxSlideDeacons.Checked = _teamChoices["deacons"];
                CheckBoxSlideTrustees.Checked = _teamChoices["trustees"];
                CheckBoxSlideStaff.Checked = _teamChoices["staff"];
                CheckBoxSlideMilitary.Checked = _teamChoices["military"];
                // Only users allowed to edit team slides see and use the toggles.
                bool editable = TeamsEditAccess.CanEdit();
                CheckBoxSlideNursery.Visible = editable; CheckBoxSlideNursery.Enabled = editable;
                CheckBoxSlideSecurity.Visible = editable; CheckBoxSlideSecurity.Enabled = editable;
                CheckBoxSlideDeacons.Visible = editable; CheckBoxSlideDeacons.Enabled = editable;
                CheckBoxSlideTrustees.Visible = editable; CheckBoxSlideTrustees.Enabled = editable;
                CheckBoxSlideStaff.Visible = editable; CheckBoxSlideStaff.Enabled = editable;
                CheckBoxSlideMilitary.Visible = editable; CheckBoxSlideMilitary.Enabled = editable;
            }
            finally
            {
                _loadingTeamSlides = false;
            }
        }

        private void TeamSlide_CheckedChanged(object sender, System.EventArgs e)
        {
            // Ignores the change events raised while choices are loaded or reverted in code.
            if (_loadingTeamSlides) { return; }
            // The checkbox's Tag string is the key used both for _teamChoices and for
            // TeamSlideChoices.Save; a sender that is not a CheckBox, or a non-string Tag, is
            // ignored.
            if (!(sender is CheckBox toggle) || !(toggle.Tag is string key)) { return; }
            if (!TeamsEditAccess.CanEdit())
            {
                // Revert the click and tell the user why instead of silently discarding it.
                _loadingTeamSlides = true;
                // The revert sets Checked again, so it runs under the flag to keep this handler
                // from reacting to its own change.
                try { toggle.Checked = _teamChoices[key]; }
                finally { _loadingTeamSlides = false; }
                TeamsEditAccess.Block(this);
                return;
            }
            // The in-memory choice is updated before saving, and only the clicked key is saved.
            _teamChoices[key] = toggle.Checked;
            TeamSlideChoices.Save(key, toggle.Checked);
        }

        /// <summary>
        /// Both checks must pass: a slide the church has switched off returns false even when the
        /// preview plan lists it.
        /// </summary>
        private bool TeamSlideOn(string previewKey)
        {
            // The church's choice decides whether anything happens at all; the preview
            // plan decides what the reviewer sees.
            if (!TeamSlideChoices.ChurchIncludes(_teamChoices, previewKey)) { return false; }
            return AnnouncementPreviewPlan.Includes(_previewSlides, previewKey);
        }

        private void ButtonAnnouncementsHelp_Click(object sender, System.EventArgs e)
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(this, "Announcements Help", AnnouncementsHelpText, "Announcements");
        }

        /// <summary>
        /// A null setting becomes empty, so callers only need one IsNullOrWhiteSpace check.
        /// </summary>
        private static string GetAnnouncementsFolder()
        {
            return FormApplicationSettings.Instance.UserSettings.PathToAnnouncementsPowerPoints ?? string.Empty;
        }

        /// <summary>
        /// Returns the matching file with the latest write time, leaving out lock files and the
        /// installed template; returns null when the folder is unset or missing, or when listing it
        /// fails with an I/O or access error.
        /// </summary>
        private static string GetLatestAnnouncementsFile(string searchPattern)
        {
            string announcementsFolder = GetAnnouncementsFolder();
            if (string.IsNullOrWhiteSpace(announcementsFolder) || !Directory.Exists(announcementsFolder))
            {
                return null;
            }

            try
            {
                return Directory.GetFiles(announcementsFolder, searchPattern)
                    .Where(IsGeneratedAnnouncementsFile)
                    .OrderByDescending(filePath => new FileInfo(filePath).LastWriteTime)
                    .FirstOrDefault();
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        private static bool IsGeneratedAnnouncementsFile(string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            // Office creates "~$" owner files beside a document while it is open; they are never
            // announcement decks.
            if (fileName.StartsWith("~$", StringComparison.Ordinal))
            {
                return false;
            }

            return !InstalledTemplates.IsAnnouncementsTemplate(fileName);
        }

        /// <summary>
        /// Drops the time of day and steps forward one day at a time; a Sunday returns itself and a
        /// Wednesday moves four days ahead.
        /// </summary>
        private static DateTime GetNextSunday(DateTime from)
        {
            DateTime localDateTime = from.Date;
            while (localDateTime.DayOfWeek != DayOfWeek.Sunday)
            {
                localDateTime = localDateTime.AddDays(1);
            }

            return localDateTime;
        }

        /// <summary>
        /// Takes the text after the last " for " and before the first '(', trims it and parses it
        /// as a date; for "Name for &lt;date&gt; (2)" only "&lt;date&gt;" is parsed.
        /// </summary>
        private static DateTime? TryParseAnnouncementsDateFromFileName(string filePath)
        {
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            int distributionDateIndex = fileName.LastIndexOf(" for ", StringComparison.OrdinalIgnoreCase);
            if (distributionDateIndex < 0)
            {
                return null;
            }

            string trimmedFileName = fileName.Substring(distributionDateIndex + " for ".Length);
            int versionIndex = trimmedFileName.IndexOf('(');
            if (versionIndex >= 0)
            {
                trimmedFileName = trimmedFileName.Substring(0, versionIndex);
            }

            // DateTime.TryParse uses the current culture, so the same file name can parse
            // differently on differently configured machines; failure gives null.
            return DateTime.TryParse(trimmedFileName.Trim(), out DateTime distributionDate)
                ? distributionDate
                : (DateTime?)null;
        }

        private static void ReleasePowerPoint(Presentation presentation, Microsoft.Office.Interop.PowerPoint.Application application)
        {
            GeneratedDeckBuilder.Release(presentation, application);
        }

        /// <summary>
        /// A missing or nonexistent path falls back to this Sunday's deck; when none is found the
        /// user is told and nothing is written.
        /// </summary>
        private void ExportAnnouncementsAsPdf(string pptFilePath = null)
        {
            string slides = pptFilePath;
            if (string.IsNullOrWhiteSpace(slides) || !File.Exists(slides))
            {
                slides = ThisSundayAnnouncementsFile(".pptx");
            }
            if (slides == null)
            {
                Instance.Ask("No Announcements PowerPoint", "No Announcements PowerPoint found to export.");
                return;
            }

            string pdfPath;
            string error;
            if (!TryWriteAnnouncementsPdf(slides, out pdfPath, out error))
            {
                // The "Skipped" string is the marker TryWriteAnnouncementsPdf sets when the user
                // cancels, so cancelling shows no error.
                if (!string.Equals(error, Strings.Get("AnnouncementPdf_Skipped"), StringComparison.Ordinal))
                {
                    Instance.Ask("PDF Export Error", error);
                }
                return;
            }

            Instance.Ask(
                Strings.Get("AnnouncementPdf_Title"),
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("AnnouncementPdf_Exported"), pdfPath),
                Strings.Get("AnnouncementPdf_Close"));
        }

        /// <summary>
        /// pdfPath is set to the intended name first, so callers have a value even on failure. It
        /// changes to the file actually written only on success. Conflicts go through one prompt:
        /// Next picks a free versioned name, overwrite deletes the old file, and any other answer
        /// returns false with the Skipped marker.
        /// </summary>
        private bool TryWriteAnnouncementsPdf(string powerPointPath, out string pdfPath, out string error)
        {
            pdfPath = AnnouncementPdfNames.Intended(powerPointPath);
            error = string.Empty;
            string toWrite = pdfPath;
            if (!string.IsNullOrWhiteSpace(toWrite) && File.Exists(toWrite))
            {
                // An existing PDF is never silently overwritten.
                string overwrite = Strings.Get("AnnouncementPdf_Overwrite");
                string next = Strings.Get("AnnouncementPdf_Next");
                string choice = Instance.Ask(
                    Strings.Get("AnnouncementPdf_Title"),
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("AnnouncementPdf_Exists"), toWrite),
                    overwrite,
                    false, "", next, false,
                    Strings.Get("AnnouncementPdf_Cancel"), false, true);

                if (string.Equals(choice, next, StringComparison.Ordinal))
                {
                    // NextVersion is given File.Exists so it can check candidate names against the
                    // disk.
                    toWrite = AnnouncementPdfNames.NextVersion(pdfPath, File.Exists);
                }
                else if (string.Equals(choice, overwrite, StringComparison.Ordinal))
                {
                    try { File.Delete(toWrite); }
                    catch (Exception) { toWrite = AnnouncementPdfNames.NextVersion(pdfPath, File.Exists); }
                }
                else
                {
                    error = Strings.Get("AnnouncementPdf_Skipped");
                    return false;
                }
            }

            Microsoft.Office.Interop.PowerPoint.Application pptApp = null;
            Presentation pptPresentation = null;
            string generated = null;
            try
            {
                pptApp = GeneratedDeckBuilder.OpenApplication();
                pptPresentation = pptApp.Presentations.Open(
                    powerPointPath, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);

                // The temporary PDF goes in the target's folder, or the system temp folder when
                // the target has no directory part; the GUID in its name keeps it from matching
                // any existing file.
                string directory = Path.GetDirectoryName(toWrite);
                if (string.IsNullOrWhiteSpace(directory)) { directory = Path.GetTempPath(); }
                string temporary = Path.Combine(directory, ".lorlevel-pdf-" + Guid.NewGuid().ToString("N") + ".pdf");

                GeneratedDeckBuilder.ExportFixedFormat(pptPresentation, temporary);
                // Export success is judged by the file FindWritten reports, not by the call
                // returning; no such file means the export failed.
                generated = AnnouncementPdfNames.FindWritten(temporary);
                if (string.IsNullOrWhiteSpace(generated) || !File.Exists(generated))
                {
                    error = Strings.Get("AnnouncementPdf_Failed");
                    return false;
                }

                // Copies over any file at the target, and success is reported by whether the
                // target exists afterwards.
                File.Copy(generated, toWrite, true);
                pdfPath = toWrite;
                return File.Exists(toWrite);
            }
            catch (OfficeApplicationMissingException exception)
            {
                error = exception.Message;
                return false;
            }
            catch (Exception exception)
            {
                error = string.IsNullOrWhiteSpace(exception.Message) ? Strings.Get("AnnouncementPdf_Failed") : exception.Message;
                return false;
            }
            finally
            {
                // PowerPoint is released first. The temporary PDF is then deleted unless its full
                // path matches pdfPath, case-insensitively, and any cleanup error is ignored so
                // the result above stands.
                ReleasePowerPoint(pptPresentation, pptApp);
                try
                {
                    if (!string.IsNullOrWhiteSpace(generated) && File.Exists(generated)
                        && !string.Equals(Path.GetFullPath(generated), Path.GetFullPath(pdfPath), StringComparison.OrdinalIgnoreCase))
                    {
                        File.Delete(generated);
                    }
                }
                catch (Exception) { }
            }
        }

        private void ViewLatestAnnouncements()
        {
            string announcementsFile = ThisSundayAnnouncementsFile(".pptx");
            // Opens this Sunday's deck as a slideshow, passing the message to show when no deck is
            // found.
            PowerPointFileOpen.Open(this, announcementsFile, slideshow: true, Strings.Get("Worship_ViewMissingAnnouncements"));
        }

        private async Task EmailLatestAnnouncementsPowerPoint(string destinationEmail)
        {
            string announcementsFile = ThisSundayAnnouncementsFile(".pptx");
            if (announcementsFile == null)
            {
                Instance.Ask("No Announcements PowerPoint", "No Announcements PowerPoint found.");
                return;
            }

            // The deck's file name without its extension becomes the email subject.
            await SendAnnouncementsFiles(destinationEmail, Path.GetFileNameWithoutExtension(announcementsFile), new[] { announcementsFile }).ConfigureAwait(true);
        }

        private async Task EmailLatestAnnouncementsPdf(string destinationEmail)
        {
            string pdf;
            string subject;
            if (!TryLatestAnnouncementsPdf(out pdf, out subject)) { return; }

            await SendAnnouncementsFiles(destinationEmail, subject, new[] { pdf }).ConfigureAwait(true);
        }

        /// <summary>
        /// Sends this Sunday's deck together with its PDF, creating the PDF first when it doesn't
        /// exist; nothing is sent if the PDF step fails or is cancelled.
        /// </summary>
        private async Task EmailLatestAnnouncementsPowerPointAndPdf(string destinationEmail)
        {
            string slides = ThisSundayAnnouncementsFile(".pptx");
            if (slides == null)
            {
                Instance.Ask("No Announcements PowerPoint", "No Announcements PowerPoint found.");
                return;
            }

            string pdf;
            if (!TryAnnouncementsPdfForDeck(slides, out pdf)) { return; }

            await SendAnnouncementsFiles(destinationEmail, Path.GetFileNameWithoutExtension(slides), new[] { slides, pdf }).ConfigureAwait(true);
        }

        /// <summary>
        /// The subject is set only after a deck is found, so on that failure both outputs stay
        /// empty.
        /// </summary>
        private bool TryLatestAnnouncementsPdf(out string pdfPath, out string subject)
        {
            pdfPath = string.Empty;
            subject = string.Empty;
            string pptFile = ThisSundayAnnouncementsFile(".pptx");
            if (pptFile == null) { Instance.Ask("No Announcements PowerPoint", "No Announcements PowerPoint found to export."); return false; }
            subject = Path.GetFileNameWithoutExtension(pptFile);

            return TryAnnouncementsPdfForDeck(pptFile, out pdfPath);
        }

        /// <summary>
        /// Reuses a PDF already sitting beside the deck under the same name; otherwise writes one,
        /// showing an error for a real failure but staying silent when the user chose not to write.
        /// </summary>
        private bool TryAnnouncementsPdfForDeck(string slides, out string pdfPath)
        {
            pdfPath = Path.ChangeExtension(slides, ".pdf");
            if (File.Exists(pdfPath)) { return true; }

            string error;
            if (!TryWriteAnnouncementsPdf(slides, out pdfPath, out error))
            {
                if (string.Equals(error, Strings.Get("AnnouncementPdf_Skipped"), StringComparison.Ordinal))
                {
                    // The user chose not to write the PDF, which is not an export failure.
                    return false;
                }

                Instance.Ask("PDF Export Error", string.IsNullOrWhiteSpace(error)
                    ? Strings.Get("AnnouncementPdf_Failed") : error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every file becomes an attachment with empty extra fields, and the subject is passed
        /// twice, once for the subject and once for the body.
        /// </summary>
        private async Task SendAnnouncementsFiles(string destinationEmail, string subject, IReadOnlyList<string> files)
        {
            var attachments = new List<MinistryOutboundMail.OutgoingFile>();
            foreach (string file in files)
            {
                attachments.Add(new MinistryOutboundMail.OutgoingFile(file, string.Empty, string.Empty));
            }

            MinistryOutboundMail.SendOutcome outcome = await MinistryOutboundMail.SendFilesAsync(
                "Announcements email", destinationEmail, subject, subject, attachments).ConfigureAwait(true);
            // A declined send shows nothing; every other outcome is reported with a title chosen
            // from the outcome.
            if (outcome.Declined) { return; }
            Instance.Ask(MinistryOutboundMail.OutcomeTitle(outcome, "Email accepted", "Email not sent"), outcome.UserText);
        }

        private void ButtonViewAnnouncements_Click(object sender, System.EventArgs e)
        {
            ViewLatestAnnouncements();
        }

        /// <summary>
        /// Returns the published deck path, or an empty string when it stops. It stops when the
        /// folder or template is missing, when an existing Sunday deck is handed to
        /// StartWeekDeckAsync, when the sermon isn't resolved, when a reviewer stops, on an error,
        /// or when publishing fails.
        /// </summary>
        private async Task<string> CreateAnnouncementsPowerPointAsync(DateTime nextSunday)
        {
            Step("AnnouncementProgress_Reading", 15);
            ReportCreateProgress(5);
            string announcementsFolder = GetAnnouncementsFolder();
            if (string.IsNullOrWhiteSpace(announcementsFolder) || !Directory.Exists(announcementsFolder))
            {
                Instance.Ask("Creation Error", "The announcements PowerPoint folder is not set or does not exist.");
                return string.Empty;
            }

            string defaultTemplatePath = InstalledTemplates.AnnouncementsTemplatePath(announcementsFolder);
            if (!File.Exists(defaultTemplatePath))
            {
                Instance.Ask("Creation Error", "The default template file is missing and we can't create a new announcements PowerPoint.");
                return string.Empty;
            }

            // A deck already saved for this Sunday is offered before anything else: it is
            // reopened, or an earlier deck copied, and handed to the editor instead of a new
            // build. The week's start shows its own progress window.
            if (AnnouncementSundayStart.HasSundayDeck(announcementsFolder, nextSunday))
            {
                _progress?.Close();
                _progress = null;
                await StartWeekDeckAsync(nextSunday, announcementsFolder, defaultTemplatePath);
                return string.Empty;
            }

            // Review state is cleared before the sermon is resolved and before the review total is
            // recorded.
            ResetSlideReview();
            if (!await ResolveSermonForDeckAsync(nextSunday)) { return string.Empty; }

            SnapshotReviewTotal();
            ReportCreateProgress(20);
            string path = NextAnnouncementsFilePath(announcementsFolder, nextSunday);
            string attendanceInput = string.Empty;
            string sundaySchoolLine = string.Empty;
            int? viewers = null;
            string attendanceReview = string.Empty;
            IReadOnlyList<WorshipSundayCount> worshipSundays = Array.Empty<WorshipSundayCount>();
            // Attendance data is loaded only when the preview plan includes that slide; otherwise
            // the empty defaults above are kept.
            if (AnnouncementPreviewPlan.Includes(_previewSlides, "attendance"))
            {
                (attendanceInput, sundaySchoolLine, viewers, attendanceReview, worshipSundays) = await LoadAttendanceSlideAsync(nextSunday);
                ReportCreateProgress(30);
            }

            List<UpcomingEventSlide> upcoming;
            try
            {
                // A failure while loading upcoming events doesn't stop the build; the deck is
                // built with no event slides.
                upcoming = LoadUpcomingEventSlides(nextSunday).ToList();
            }
            catch (Exception)
            {
                upcoming = new List<UpcomingEventSlide>();
            }

            Step("AnnouncementProgress_Building", 55);
            ReportCreateProgress(40);
            // The deck is built in a uniquely named file in the temp folder and only reaches the
            // announcements folder through TryPublishCreatedDeck after everything succeeds.
            string tempPath = Path.Combine(Path.GetTempPath(), "PrineZoAnnouncements-" + Guid.NewGuid().ToString("N") + ".pptx");
            Microsoft.Office.Interop.PowerPoint.Application pptApp = null;
            Presentation pptPresentation = null;
            bool completed = false;
            try
            {
                try
                {
                    pptApp = GeneratedDeckBuilder.OpenApplication();
                    pptPresentation = pptApp.Presentations.Open(
                        defaultTemplatePath, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                    // The template is saved to tempPath before any edits; if the build doesn't
                    // complete, the finally block deletes tempPath.
                    GeneratedDeckBuilder.Save(pptPresentation, tempPath);
                    UseWidescreen(pptPresentation);
                    TagTemplateSlides(pptPresentation);
                    ReportCreateProgress(48);

                    if (AnnouncementPreviewPlan.Includes(_previewSlides, "welcome"))
                    {
                        FinalizeSlide1(pptPresentation, nextSunday);
                        // Each reviewed slide follows one pattern: it is filled once,
                        // ReviewKeyAsync gets a callback to refill it, and false means the
                        // reviewer stopped the build, which returns empty while the finally block
                        // still releases PowerPoint and deletes the temporary file.
                        bool kept = await ReviewKeyAsync(pptPresentation, "welcome", () =>
                        {
                            FinalizeSlide1(pptPresentation, nextSunday);
                            return Task.CompletedTask;
                        }, null);
                        if (!kept) { return string.Empty; }
                    }
                    ReportCreateProgress(56);

                    if (AnnouncementPreviewPlan.Includes(_previewSlides, "slogan")
                        && !await ReviewKeyAsync(pptPresentation, "slogan", null, null))
                    {
                        return string.Empty;
                    }

                    // The sermon slide is built only when _sermonReady is set and the plan
                    // includes it.
                    if (_sermonReady && AnnouncementPreviewPlan.Includes(_previewSlides, "sermon"))
                    {
                        await FinalizeSlide3Async(pptPresentation, nextSunday);
                        bool kept = await ReviewKeyAsync(pptPresentation, "sermon",
                            () => FinalizeSlide3Async(pptPresentation, nextSunday), null);
                        if (!kept) { return string.Empty; }
                    }
                    ReportCreateProgress(64);

                    if (AnnouncementPreviewPlan.Includes(_previewSlides, "attendance"))
                    {
                        FinalizeSlide4(pptPresentation, attendanceInput, viewers, sundaySchoolLine, worshipSundays);
                        bool kept = await ReviewKeyAsync(pptPresentation, "attendance", () =>
                        {
                            FinalizeSlide4(pptPresentation, attendanceInput, viewers, sundaySchoolLine, worshipSundays);
                            return Task.CompletedTask;
                        }, attendanceReview);
                        if (!kept) { return string.Empty; }
                    }
                    ReportCreateProgress(70);

                    if (TeamSlideOn("deacon"))
                    {
                        await FinalizeSlide5Async(pptPresentation, nextSunday);
                        bool kept = await ReviewKeyAsync(pptPresentation, "deacon",
                            () => FinalizeSlide5Async(pptPresentation, nextSunday), null);
                        if (!kept) { return string.Empty; }
                    }
                    ReportCreateProgress(78);

                    bool deaconsMeetingOn = AnnouncementPreviewPlan.Includes(_previewSlides, "deacons-meeting");
                    bool prayerOn = AnnouncementPreviewPlan.Includes(_previewSlides, "prayer");
                    string deaconsMeeting = string.Empty;
                    string prayerEncounter = string.Empty;
                    // The next meetings are looked up once for both slides, and only when at least
                    // one of them is planned.
                    if (deaconsMeetingOn || prayerOn)
                    {
                        FindNextChurchMeetings(nextSunday, out deaconsMeeting, out prayerEncounter);
                    }
                    ReportCreateProgress(82);

                    if (deaconsMeetingOn)
                    {
                        FinalizeSlide6(pptPresentation, deaconsMeeting);
                        bool kept = await ReviewKeyAsync(pptPresentation, "deacons-meeting", () =>
                        {
                            FinalizeSlide6(pptPresentation, deaconsMeeting);
                            return Task.CompletedTask;
                        }, null);
                        if (!kept) { return string.Empty; }
                    }
                    ReportCreateProgress(84);

                    if (prayerOn)
                    {
                        FinalizeSlide7(pptPresentation, prayerEncounter);
                        bool kept = await ReviewKeyAsync(pptPresentation, "prayer", () =>
                        {
                            FinalizeSlide7(pptPresentation, prayerEncounter);
                            return Task.CompletedTask;
                        }, null);
                        if (!kept) { return string.Empty; }
                    }
                    ReportCreateProgress(88);

                    // The returned count of inserted slides is used below to place the nursery
                    // slide and the military and contact slides; cancellation is reported through
                    // _reviewCancelled, so it is checked right after.
                    int insertedSlides = await InsertCalendarAndAnnouncementSlides(pptApp, pptPresentation, nextSunday, path, upcoming);
                    if (_reviewCancelled) { return string.Empty; }

                    if (AnnouncementPreviewPlan.Includes(_previewSlides, "voices")
                        && !await ReviewKeyAsync(pptPresentation, "voices", null, null))
                    {
                        return string.Empty;
                    }
                    ReportCreateProgress(94);

                    if (TeamSlideOn("nursery"))
                    {
                        int nurserySlide = 9 + insertedSlides;
                        // The first fill uses the computed position.
                        FinalizeNurserySlide(pptPresentation, nurserySlide, nextSunday);
                        bool kept = await ReviewKeyAsync(pptPresentation, "nursery", () =>
                        {
                            // The refill looks the slide up by its key at that moment instead of
                            // reusing nurserySlide.
                            FinalizeNurserySlide(pptPresentation, IndexOfSlideKey(pptPresentation, "nursery"), nextSunday);
                            return Task.CompletedTask;
                        }, null);
                        if (!kept) { return string.Empty; }
                    }

                    await ApplyMilitaryAndChurchContact(pptPresentation, nextSunday, insertedSlides);
                    if (_reviewCancelled) { return string.Empty; }

                    await InsertAddedSlides(pptPresentation);
                    if (_reviewCancelled) { return string.Empty; }

                    // Skipped slides are deleted before pictures and ordering are applied, so
                    // those steps only see slides that stay, and the deck is saved last.
                    DeleteSkippedSlides(pptPresentation);
                    ApplyPreviewPictures(pptPresentation);
                    ApplyPreviewOrder(pptPresentation);
                    Step("AnnouncementProgress_Saving", 90);
                    pptPresentation.Save();
                    completed = true;
                }
                catch (OfficeApplicationMissingException exception)
                {
                    completed = false;
                    // After a reviewer cancels, a following error is not shown.
                    if (!_reviewCancelled)
                    {
                        OfficeApplicationMissing.Show(this, exception.Program);
                    }
                }
                catch (Exception exception)
                {
                    if (!_reviewCancelled)
                    {
                        Instance.Ask("Creation Error", exception.Message);
                    }
                    completed = false;
                }
            }
            finally
            {
                ReleasePowerPoint(pptPresentation, pptApp);
                // A completed build keeps the temporary file for publishing; any other outcome
                // deletes it here.
                if (!completed)
                {
                    DeleteFileIfExists(tempPath);
                }
            }

            if (!completed) { return string.Empty; }

            // When publishing fails the temporary file is removed as well, so nothing is left
            // behind in the temp folder.
            if (!TryPublishCreatedDeck(tempPath, path))
            {
                DeleteFileIfExists(tempPath);
                Instance.Ask("Creation Error", "The announcements PowerPoint could not be saved.");
                return string.Empty;
            }

            ReportCreateProgress(100);
            // After publishing, a PDF is exported, which may prompt about an existing PDF, and the
            // generated event is raised with the published path.
            ExportAnnouncementsAsPdf(path);
            WorshipDeckEvents.RaiseGenerated("announcements", path);
            return path;
        }

    }
}
