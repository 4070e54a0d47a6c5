/*
 * Windows Forms window for one service day's sermon notes. Picking a date loads that day's text
 * for the active church, and Save stores it again, provided that any date line in the outline can
 * be read. From the notes it builds the day's sermon PowerPoint through PowerPoint interop. It
 * also writes printed notes as a Word document (Open XML SDK) and a PDF (QuestPDF), opens them,
 * and mails the deck, the PDF or both. Every build first goes through TakeSermonBodyAsync. That
 * method weighs the window's draft against the sermon e-mail for the same day, may ask the pastor
 * which one to use, and returns null on cancel, which stops the build. File paths come from the
 * sermon folders in the application settings plus the picker's date.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using PpApplication = Microsoft.Office.Interop.PowerPoint.Application;
using PpPresentation = Microsoft.Office.Interop.PowerPoint.Presentation;
using PpSlide = Microsoft.Office.Interop.PowerPoint.Slide;
using PpSlideLayout = Microsoft.Office.Interop.PowerPoint.PpSlideLayout;
using WordBody = DocumentFormat.OpenXml.Wordprocessing.Body;
using WordDocument = DocumentFormat.OpenXml.Wordprocessing.Document;

namespace PrineZo
{
    /// <summary>
    /// The sermon notes of a service day (Sermon Title, Scripture, Speaker, Date of Service and the
    /// outline, see <see cref="SermonNotesOutline"/>), kept per church in
    /// <see cref="SermonNotesStore"/>, where the announcements, the stage feed and the recap read them.
    /// </summary>
    public sealed class FormSermonNotes : Form
    {
        /// <summary>
        /// The shared window handed out by Instance.
        /// </summary>
        private static FormSermonNotes _instance;

        private readonly DateTimePicker DatePickerService = new DateTimePicker();
        private readonly TextBox TextBoxNotes = new TextBox();
        private readonly Label LabelMessages = new Label();
        private readonly Button ButtonSave = new Button();
        private readonly Button ButtonClose = new Button();
        private readonly Button ButtonFillOutForm = new Button();
        private readonly Button ButtonBuildWithAi = new Button();
        private readonly Button ButtonGeneratePowerPoint = new Button();
        private readonly Button ButtonEditPowerPoint = new Button();
        private readonly Button ButtonDisplayPowerPoint = new Button();
        private readonly Button ButtonDisplayNotes = new Button();
        private readonly TextBox TextBoxSermonEmailTo = new TextBox();
        private readonly Button ButtonSermonEmailMine = new Button();
        private readonly Button ButtonSermonEmailChurch = new Button();
        private readonly Button ButtonEmailPowerPoint = new Button();
        private readonly Button ButtonEmailPdf = new Button();
        private readonly Button ButtonEmailBoth = new Button();
        private readonly Button ButtonFormatDesigner = new Button();
        /// <summary>
        /// True while OpenNextOrNewest sets the picker, so the ValueChanged handler does not load
        /// the day a second time.
        /// </summary>
        private bool _loading;

        /// <summary>The one sermon notes window; a closed one is replaced.</summary>
        public static FormSermonNotes Instance
        {
            get
            {
                // Both a window that was never made and one that has been disposed are replaced by
                // a new one.
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormSermonNotes();
                }
                return _instance;
            }
        }

        /// <summary>A separate copy for the screen check, closed for real when done.</summary>
        public static FormSermonNotes OpenForScreenCheck()
        {
            // This copy is not stored in _instance, so Instance never returns it.
            return new FormSermonNotes();
        }

        /// <summary>The announcement fields (title, scripture, speaker, date) of a sermon notes text.</summary>
        public static SermonNotesOutline ParseSermonAnnouncementFields(string raw)
        {
            // The outline parser's fields, read from the same text that is saved.
            return SermonNotesOutline.Parse(raw);
        }

        private FormSermonNotes()
        {
            Name = "FormSermonNotes";
            Text = Strings.Get("SermonNotes_Form_Text");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(940, 600);

            DatePickerService.Name = "DatePickerService";
            DatePickerService.Format = DateTimePickerFormat.Short;
            DatePickerService.Location = new Point(20, 16);
            DatePickerService.Width = 160;
            // Any date change reloads the box from the store, replacing text that was typed but
            // not saved.
            DatePickerService.ValueChanged += (_, _) => LoadDay();

            TextBoxNotes.Name = "TextBoxNotes";
            TextBoxNotes.Multiline = true;
            TextBoxNotes.ScrollBars = ScrollBars.Vertical;
            TextBoxNotes.AcceptsReturn = true;
            TextBoxNotes.Location = new Point(20, 52);
            TextBoxNotes.Size = new Size(680, 460);
            // Anchored on all four sides, so the notes box grows with the window.
            TextBoxNotes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            LabelMessages.Name = "LabelMessages";
            LabelMessages.Text = Strings.Get("SermonNotes_LabelMessages_Text");
            LabelMessages.Location = new Point(20, 524);
            LabelMessages.Size = new Size(400, 60);
            LabelMessages.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

            ButtonSave.Name = "ButtonSave";
            ButtonSave.Text = Strings.Get("SermonEntry_ButtonSave_Text");
            ButtonSave.Location = new Point(440, 540);
            ButtonSave.Size = new Size(120, 34);
            ButtonSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ButtonSave.Click += ButtonSave_Click;

            ButtonClose.Name = "ButtonClose";
            ButtonClose.Text = Strings.Get("SermonNotes_ButtonSermonNotesClose_Text");
            ButtonClose.Location = new Point(580, 540);
            ButtonClose.Size = new Size(120, 34);
            ButtonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ButtonClose.Click += (_, _) => Close();

            // The sermon form (title, passages, points, conclusion) writes to the same store, so the
            // day is read again when it closes.
            ButtonFillOutForm.Name = "ButtonSermonNotesFillOutForm";
            ButtonFillOutForm.Text = Strings.Get("SermonNotes_ButtonSermonNotesFillOutForm_Text");
            ButtonFillOutForm.Location = new Point(200, 12);
            ButtonFillOutForm.Size = new Size(200, 30);
            ButtonFillOutForm.Click += (_, _) =>
            {
                // The entry dialog is modal and disposed as soon as it closes.
                using (FormSermonEntry entry = new FormSermonEntry())
                {
                    OwnedDialog.ShowDialogInFront(this, entry);
                }
                // The entry form may have saved new notes, so the box is refreshed from the store.
                LoadDay();
            };

            // The sermon's slides are drafted from its notes by the AI deck builder.
            ButtonBuildWithAi.Name = "ButtonBuildWithAi";
            ButtonBuildWithAi.Text = Strings.Get("SermonNotes_ButtonBuildWithAi_Text");
            ButtonBuildWithAi.Location = new Point(420, 12);
            ButtonBuildWithAi.Size = new Size(200, 30);
            ButtonBuildWithAi.Click += (_, _) =>
            {
                using (FormSermonAiDeck deck = new FormSermonAiDeck())
                {
                    // The deck builder is modal, and this window is not reloaded afterwards.
                    OwnedDialog.ShowDialogInFront(this, deck);
                }
            };

            // The sermon PowerPoint and the printed notes of the day, in the sermon folders of App
            // Settings, and their e-mail to the pastor or the church.
            foreach ((Button button, string name, string key, int x, int y, EventHandler click) in new (Button, string, string, int, int, EventHandler)[]
            {
                (ButtonGeneratePowerPoint, "ButtonSermonNotesGeneratePowerPoint", "SermonNotes_ButtonSermonNotesGeneratePowerPoint_Text", 720, 52, ButtonGeneratePowerPoint_Click),
                (ButtonEditPowerPoint, "ButtonSermonNotesEditPowerPoint", "SermonNotes_ButtonSermonNotesEditPowerPoint_Text", 720, 92,
                    (_, _) => PrineZoMain.Instance.OpenPowerPointForEditing(this, DeckPath(), Strings.Get("Worship_ViewMissingSermon"))),
                (ButtonDisplayPowerPoint, "ButtonSermonNotesDisplayPowerPoint", "SermonNotes_ButtonSermonNotesDisplayPowerPoint_Text", 720, 132,
                    (_, _) => PrineZoMain.Instance.DisplayPowerPointPresentation(DeckPath())),
                (ButtonDisplayNotes, "ButtonSermonNotesDisplayNotes", "SermonNotes_ButtonSermonNotesDisplayNotes_Text", 720, 172, ButtonDisplayNotes_Click),
                (ButtonSermonEmailMine, "ButtonSermonEmailMine", "SermonNotes_ButtonSermonEmailMine_Text", 720, 258, (_, _) => TextBoxSermonEmailTo.Text = EmailPrefill.SignedInPersonEmail()),
                (ButtonSermonEmailChurch, "ButtonSermonEmailChurch", "SermonNotes_ButtonSermonEmailChurch_Text", 822, 258, (_, _) => TextBoxSermonEmailTo.Text = EmailPrefill.MinistryEmailAddress()),
                (ButtonEmailPowerPoint, "ButtonSermonNotesEmailPowerPoint", "SermonNotes_ButtonSermonNotesEmailPowerPoint_Text", 720, 298, async (_, _) => await EmailAsync(true, false)),
                (ButtonEmailPdf, "ButtonSermonNotesEmailPdf", "SermonNotes_ButtonSermonNotesEmailPdf_Text", 720, 338, async (_, _) => await EmailAsync(false, true)),
                (ButtonEmailBoth, "ButtonSermonNotesEmailBoth", "SermonNotes_ButtonSermonNotesEmailBoth_Text", 720, 378, async (_, _) => await EmailAsync(true, true)),
                (ButtonFormatDesigner, "ButtonFormatDesigner", "SermonNotes_ButtonFormatDesigner_Text", 720, 428, (_, _) =>
                {
                    using (FormSermonFormatDesigner designer = new FormSermonFormatDesigner())
                    {
                        OwnedDialog.ShowDialogInFront(this, designer);
                    }
                }),
            })
            {
                // Each tuple gives one button its name, localized text, position and click
                // handler, so adding a button takes one row of the table.
                button.Name = name;
                button.Text = Strings.Get(key);
                button.Location = new Point(x, y);
                // Mine and Church share one row under the address they fill.
                button.Size = new Size(x == 720 && y != 258 ? 200 : 98, 34);
                button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                button.Click += click;
            }
            // The address box sits at y 224, just above the Mine and Church buttons at y 258 that
            // fill it.
            TextBoxSermonEmailTo.Name = "TextBoxSermonEmailTo";
            TextBoxSermonEmailTo.Location = new Point(720, 224);
            TextBoxSermonEmailTo.Size = new Size(200, 28);
            TextBoxSermonEmailTo.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            Controls.AddRange(new Control[] { DatePickerService, ButtonFillOutForm, ButtonBuildWithAi, TextBoxNotes, LabelMessages, ButtonSave, ButtonClose,
                ButtonGeneratePowerPoint, ButtonEditPowerPoint, ButtonDisplayPowerPoint, ButtonDisplayNotes, TextBoxSermonEmailTo, ButtonSermonEmailMine,
                ButtonSermonEmailChurch, ButtonEmailPowerPoint, ButtonEmailPdf, ButtonEmailBoth, ButtonFormatDesigner });
            // The starting day is chosen at Load, not in the constructor.
            Load += (_, _) => OpenNextOrNewest();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The shared window only hides when the user closes it, so it can be shown again.
            if (!OwnedDialog.HideOnUserClose(this, _instance, e)) base.OnFormClosing(e);
        }

        // Opens on the coming service's notes, else the newest saved ones, else today.
        private void OpenNextOrNewest()
        {
            // Today is kept when the store finds nothing or throws.
            DateTime day = DateTime.Now.Date;
            try
            {
                // A failure to read the store is logged, and the window still opens on today.
                if (SermonNotesStore.ForActiveChurch().TryNextOrNewest(DateTime.Now.Date, out DateTime saved, out _))
                {
                    day = saved.Date;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The saved sermon notes could not be read.", ex);
            }
            // The guard stops ValueChanged from loading. LoadDay is then called directly, so the
            // day is loaded even when the picker already held that value and no event fired.
            _loading = true;
            DatePickerService.Value = day;
            _loading = false;
            LoadDay();
        }

        private void LoadDay()
        {
            // Set only by OpenNextOrNewest while it moves the picker.
            if (_loading)
            {
                return;
            }
            // Old Saved or error messages are cleared for the new day.
            LabelMessages.Text = string.Empty;
            try
            {
                // A day with no stored notes shows an empty box rather than the previous day's
                // text.
                TextBoxNotes.Text = SermonNotesStore.ForActiveChurch().TryGet(DatePickerService.Value.Date, out string body) ? body : string.Empty;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The sermon notes could not be read.", ex);
                // On a read error the box is emptied, so another day's text is not shown under
                // this date.
                TextBoxNotes.Text = string.Empty;
            }
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            SermonNotesOutline outline = ParseSermonAnnouncementFields(TextBoxNotes.Text);
            // Saving is blocked only when a date line is present but cannot be read; notes with no
            // date line save normally.
            if (outline.DateText.Length > 0 && !outline.ServiceDate.HasValue)
            {
                LabelMessages.Text = SermonNotesOutline.UnreadableServiceDateMessage;
                return;
            }
            // The notes are stored under the picker's date, not under the date written in the
            // text.
            bool saved = SermonNotesStore.ForActiveChurch().Save(DatePickerService.Value.Date, TextBoxNotes.Text);
            LabelMessages.Text = saved ? Strings.Get("SermonNotes_Saved") : Strings.Get("SermonNotes_NotSaved");
        }

        // The day's sermon PowerPoint in the Sermon PowerPoints folder, named as the worship planner
        // looks for it ("Sermon PowerPoint for Dec 20 2026.pptx").
        private string DeckPath()
        {
            // The date is formatted as "MMM dd yyyy" in the current culture and put into the
            // localized file-name pattern.
            string name = string.Format(CultureInfo.CurrentCulture, Strings.Gen_Ppt_SermonFile,
                DatePickerService.Value.Date.ToString("MMM dd yyyy", CultureInfo.CurrentCulture));
            // When no folder is set, only the file name is returned, relative to the working
            // directory.
            return Path.Combine(FormApplicationSettings.Instance.UserSettings.PathToSermonPowerPoints ?? string.Empty, name);
        }

        // The day's printed notes in the Sermon Notes folder, dated as SermonNotesPdfMatch finds them.
        private string NotesPath(string extension)
        {
            // For example, ".pdf" on that date gives "Sermon Notes for Dec 20 2026.pdf".
            return Path.Combine(FormApplicationSettings.Instance.UserSettings.PathToSermonNotes ?? string.Empty,
                "Sermon Notes for " + DatePickerService.Value.Date.ToString("MMM dd yyyy", CultureInfo.CurrentCulture) + extension);
        }

        /// <summary>
        /// The sermon the deck and the notes are made from: the notes in this window, or the sermon
        /// e-mail for the same Sunday; when both are for the same coming day the pastor picks one.
        /// Null when the pastor cancels.
        /// </summary>
        private async Task<string> TakeSermonBodyAsync()
        {
            DateTime day = DatePickerService.Value.Date;
            string draft = TextBoxNotes.Text;
            DateTime savedUtc = default;
            // The saved time is used only when the newest stored notes belong to this same day;
            // otherwise it stays default.
            if (SermonNotesStore.ForActiveChurch().TryNewestDetail(out DateTime newest, out _, out DateTime newestSaved) && newest == day)
            {
                savedUtc = newestSaved;
            }
            // The window's offer counts as found only when the draft is not blank, and its title
            // is parsed from the draft.
            SermonOffer app = new SermonOffer { Found = draft.Trim().Length > 0, Body = draft, Title = ParseSermonAnnouncementFields(draft).Title,
                ServiceDate = day, ShownDate = SermonSourcePrompt.SavedDay(savedUtc, day) };
            // The mailbox is read on the thread pool so the window stays responsive during the
            // wait.
            SermonInboxResult mail = await Task.Run(() => SermonMailboxReader.ReadForServiceDate(day));
            // Mail without its own service date is treated as being for the picker's day.
            SermonOffer email = new SermonOffer { Found = mail.Found, Body = mail.Body, Title = mail.Title, ServiceDate = mail.ServiceDate ?? day, ShownDate = mail.Received };

            SermonBodyOrigin origin;
            // The pastor is asked only when NeedsChoice says so; otherwise Pick decides without a
            // prompt.
            if (SermonBodyChoice.NeedsChoice(app.Found, app.ServiceDate, email.Found, email.ServiceDate))
            {
                string useApp = SermonSourcePrompt.AppButton(app.ShownDate);
                string useEmail = SermonSourcePrompt.EmailButton(email.ShownDate);
                string answer = PrineZoMain.Instance.PromptForResponse(Text, SermonSourcePrompt.Message(email, app), useApp, false, "", useEmail, false,
                    SermonSourcePrompt.CancelButton());
                // The clicked button's text is mapped back to an origin; the cancel button gives
                // Cancelled.
                origin = SermonBodyChoice.FromAnswer(answer, useApp, useEmail);
            }
            else
            {
                origin = SermonBodyChoice.Pick(app.Found, app.ServiceDate, email.Found, email.ServiceDate, false);
            }

            switch (origin)
            {
                case SermonBodyOrigin.Email:
                    // The e-mail body replaces the box's text but is not saved to the store here.
                    TextBoxNotes.Text = email.Body;
                    LabelMessages.Text = SermonSourcePrompt.UsingEmail(email);
                    return email.Body;
                case SermonBodyOrigin.Cancelled:
                    LabelMessages.Text = SermonSourcePrompt.Cancelled();
                    // Null tells every caller to stop without building anything.
                    return null;
                case SermonBodyOrigin.InApp:
                    // The mailbox status is shown only when no sermon e-mail was found.
                    LabelMessages.Text = SermonSourcePrompt.UsingAppAfterMiss(mail.Found ? string.Empty : mail.Status, app);
                    return draft;
                default:
                    // A past day or no notes at all: the window's notes are used as they stand.
                    return draft;
            }
        }

        private async void ButtonGeneratePowerPoint_Click(object sender, EventArgs e)
        {
            // Null means the pastor cancelled the choice, so no deck is made.
            string body = await TakeSermonBodyAsync();
            if (body == null)
            {
                return;
            }
            string deck = DeckPath();
            // The slide plans come from the chosen body's outline and the background picture set
            // in the settings.
            IReadOnlyList<SermonSlidePlan> slides = SermonDeckLayout.Slides(ParseSermonAnnouncementFields(body),
                FormApplicationSettings.Instance.UserSettings.PathToSermonPowerPointSlideBackground);
            // Holds the 1-based slide numbers of every point slide, for ApplyNoAutofit once the
            // deck is saved.
            List<int> pointSlides = new List<int>();
            // Both start as null so that Release in finally still runs if OpenApplication throws.
            PpApplication app = null;
            PpPresentation presentation = null;
            try
            {
                app = GeneratedDeckBuilder.OpenApplication();
                presentation = GeneratedDeckBuilder.AddBlank(app);
                int number = 0;
                foreach (SermonSlidePlan plan in slides)
                {
                    if (plan.Role != SermonSlideRole.Point)
                    {
                        // Non-point slides take the heading as their title. Extra follows the body
                        // as a new paragraph, since "\r" breaks paragraphs in PowerPoint text.
                        AddSlide(presentation, plan, plan.Heading, string.IsNullOrWhiteSpace(plan.Extra) ? plan.Body : plan.Body + "\r" + plan.Extra, null);
                        continue;
                    }
                    // A point's minors that do not fit go on continuation slides, never shrunk.
                    number++;
                    // The number counts points only, so the third point is numbered 3 however many
                    // other slides come before it. Plan may return several frames for one point.
                    foreach (SermonPointFrame frame in SermonPointSlide.Plan(number, SermonPointSlide.PointWords(plan), plan.Extra, SermonPointSlide.PointBullets(plan), false))
                    {
                        AddSlide(presentation, plan, string.Empty, SermonPointSlide.PowerPointText(frame.Paragraphs), frame.Paragraphs);
                        // Right after AddSlide, Slides.Count is the new slide's own 1-based
                        // number.
                        pointSlides.Add(presentation.Slides.Count);
                    }
                }
                // The sermon folder is created when missing so that Save can write there.
                Directory.CreateDirectory(Path.GetDirectoryName(deck));
                GeneratedDeckBuilder.Save(presentation, deck);
            }
            catch (OfficeApplicationMissingException missing)
            {
                // When Office is missing, the message and the helper dialog are shown. The return
                // skips the later steps, while finally still releases the interop objects.
                LabelMessages.Text = missing.Message;
                OfficeApplicationMissing.Show(this, missing.Program);
                return;
            }
            finally
            {
                // Runs on both success and failure, releasing whatever interop objects were
                // created.
                GeneratedDeckBuilder.Release(presentation, app);
            }
            // Works from the saved file's path, after the presentation has been released.
            SermonPointSlide.ApplyNoAutofit(deck, pointSlides);
            GeneratedDeckBuilder.ExportPdf(deck);
            // On success, the status shows the deck's full path.
            LabelMessages.Text = deck;
        }

        private static void AddSlide(PpPresentation presentation, SermonSlidePlan plan, string title, string body, IReadOnlyList<SermonSlideParagraph> paragraphs)
        {
            // Each slide is appended at the end with the text layout, whose first shape is the
            // title and second the body.
            PpSlide slide = presentation.Slides.Add(presentation.Slides.Count + 1, PpSlideLayout.ppLayoutText);
            // A background is set only when its file exists; otherwise the slide keeps the
            // master's background.
            if (File.Exists(plan.BackgroundPath))
            {
                slide.FollowMasterBackground = MsoTriState.msoFalse;
                slide.Background.Fill.UserPicture(plan.BackgroundPath);
            }
            slide.Shapes[1].TextFrame.TextRange.Text = title;
            slide.Shapes[2].TextFrame.TextRange.Text = body;
            // Paragraphs is null for non-point slides, so their text keeps the layout's
            // formatting. Item i is styled as paragraph i + 1 because PowerPoint counts from 1.
            for (int i = 0; paragraphs != null && i < paragraphs.Count; i++)
            {
                SermonSlideParagraph paragraph = paragraphs[i];
                var range = slide.Shapes[2].TextFrame.TextRange.Paragraphs(i + 1);
                range.IndentLevel = paragraph.Level;
                range.Font.Size = paragraph.FontSize;
                range.Font.Bold = paragraph.Bold ? MsoTriState.msoTrue : MsoTriState.msoFalse;
                range.ParagraphFormat.Bullet.Visible = paragraph.Bullet ? MsoTriState.msoTrue : MsoTriState.msoFalse;
                if (paragraph.VerseStart > 0)
                {
                    // A VerseStart above zero marks a verse run. Its characters are counted inside
                    // the paragraph's own range and take their own size.
                    range.Characters(paragraph.VerseStart, paragraph.VerseLength).Font.Size = paragraph.VerseSize;
                }
            }
            if (File.Exists(plan.PicturePath))
            {
                // The picture is embedded, not linked, with its top-left corner 40 points from the
                // left and 120 from the top.
                slide.Shapes.AddPicture(plan.PicturePath, MsoTriState.msoFalse, MsoTriState.msoTrue, 40f, 120f);
            }
        }

        /// <summary>
        /// Writes the printed notes (title, scripture, date, then the message in order) as a Word
        /// document at <paramref name="docxPath"/>.
        /// </summary>
        internal static void WriteNotesDocument(SermonNotesOutline outline, string docxPath)
        {
            // The Sermon Notes folder is created when missing.
            Directory.CreateDirectory(Path.GetDirectoryName(docxPath));
            using (WordprocessingDocument document = WordprocessingDocument.Create(docxPath, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = document.AddMainDocumentPart();
                WordBody body = new WordBody();
                main.Document = new WordDocument(body);
                // Sizes are in half-points and spacing in twentieths of a point.
                foreach (SermonDocumentBlock block in SermonDeckLayout.Document(outline))
                {
                    // For example, a title size of "40" is 20 point and a heading spacing of "240"
                    // is 12 point. Any kind not listed takes the body style.
                    body.Append(block.Kind switch
                    {
                        "title" => SermonDeckLayout.Paragraph(block.Text, true, false, "40", "0", true),
                        "scripture" => SermonDeckLayout.Paragraph(block.Text, false, true, "28", "120", true),
                        "date" => SermonDeckLayout.Paragraph(block.Text, false, false, "24", "60", true),
                        "heading" => SermonDeckLayout.Paragraph(block.Text, true, false, "28", "240", false),
                        "note" => SermonDeckLayout.Paragraph(block.Text, false, true, "22", "60", false),
                        _ => SermonDeckLayout.Paragraph(block.Text, false, false, "24", "60", false),
                    });
                }
                // The document is saved before the package is disposed at the end of using.
                main.Document.Save();
            }
        }

        /// <summary>
        /// Prints the same notes to a PDF at <paramref name="pdfPath"/>, as the program's other
        /// printed pages are made.
        /// </summary>
        internal static void WriteNotesPdf(SermonNotesOutline outline, string pdfPath)
        {
            // The license is set on every call, before QuestPDF generates anything.
            QuestPDF.Settings.License = QuestPDF.Infrastructure.LicenseType.Community;
            IReadOnlyList<SermonDocumentBlock> blocks = SermonDeckLayout.Document(outline);
            // A Letter page with 48-point margins and 12-point text, with the same block kinds as
            // the Word document styled to match.
            Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.Letter);
                    page.Margin(48);
                    page.DefaultTextStyle(style => style.FontSize(12));
                    page.Content().Column(column =>
                    {
                        foreach (SermonDocumentBlock block in blocks)
                        {
                            switch (block.Kind)
                            {
                                case "title": column.Item().AlignCenter().Text(block.Text).FontSize(20).Bold(); break;
                                case "scripture": column.Item().PaddingTop(6).AlignCenter().Text(block.Text).FontSize(14).Italic(); break;
                                case "date": column.Item().PaddingTop(3).AlignCenter().Text(block.Text); break;
                                case "heading": column.Item().PaddingTop(12).Text(block.Text).FontSize(14).Bold(); break;
                                case "note": column.Item().PaddingTop(3).Text(block.Text).FontSize(11).Italic(); break;
                                default: column.Item().PaddingTop(3).Text(block.Text); break;
                            }
                        }
                    });
                });
            }).GeneratePdf(pdfPath);
        }

        // The day's printed notes: the Word document and its PDF in the Sermon Notes folder. Empty
        // when the pastor cancelled the choice of sermon.
        private async Task<string> WriteNotesPdfAsync()
        {
            // A null body means the pastor cancelled; the empty string tells callers to stop.
            string body = await TakeSermonBodyAsync();
            if (body == null)
            {
                return string.Empty;
            }
            SermonNotesOutline outline = ParseSermonAnnouncementFields(body);
            // Both files are written from the same outline on every call, so the Word document and
            // the PDF agree.
            WriteNotesDocument(outline, NotesPath(".docx"));
            WriteNotesPdf(outline, NotesPath(".pdf"));
            return NotesPath(".pdf");
        }

        private async void ButtonDisplayNotes_Click(object sender, EventArgs e)
        {
            // An empty path means the choice of sermon was cancelled, so nothing is opened.
            string pdf = await WriteNotesPdfAsync();
            if (pdf.Length > 0)
            {
                PrineZoMain.Instance.DisplayPdf(pdf);
            }
        }

        // Mails the day's PowerPoint, the printed notes or both to the address above Email Mine and
        // Email Church, through the ministry's outbound mail.
        private async Task EmailAsync(bool powerPoint, bool pdf)
        {
            // The deck is attached as it stands in the folder; nothing is rebuilt here.
            string deck = DeckPath();
            List<MinistryOutboundMail.OutgoingFile> files = new List<MinistryOutboundMail.OutgoingFile>();
            if (powerPoint)
            {
                // The MIME type is passed split into its media type and subtype.
                files.Add(new MinistryOutboundMail.OutgoingFile(deck, "application", "vnd.openxmlformats-officedocument.presentationml.presentation"));
            }
            if (pdf)
            {
                // The PDF is rebuilt, which may ask which sermon to use. A cancel stops the whole
                // mail, even when the PowerPoint was also requested.
                string notes = await WriteNotesPdfAsync();
                if (notes.Length == 0)
                {
                    return;
                }
                files.Add(new MinistryOutboundMail.OutgoingFile(notes, "application", "pdf"));
            }
            // With a PowerPoint attached, the subject comes from the deck's file name. Otherwise
            // it is the PDF's name without its extension, for example "Sermon Notes for Dec 20
            // 2026".
            string subject = powerPoint ? SermonPowerPointMail.SubjectFromFile(deck) : Path.GetFileNameWithoutExtension(files[0].Path);
            MinistryOutboundMail.SendOutcome outcome = await MinistryOutboundMail.SendFilesAsync(
                "Sermon email", TextBoxSermonEmailTo.Text.Trim(), subject, subject, files);
            // A declined send leaves the message label unchanged.
            if (!outcome.Declined)
            {
                LabelMessages.Text = outcome.UserText;
            }
        }
    }
}
