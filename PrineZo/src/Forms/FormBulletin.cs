/*
 * Builds a church bulletin for one service date and turns it into a PDF for preview, printing,
 * email or the archive, or into a Word file. ReadContent gathers the church details, sermon,
 * prayer requests, milestones and upcoming events into _content. PlanTemplate or the church
 * template book supplies the order of service, and the user's own lines come from _manual.
 * Current() merges these with the on-screen settings, BindGrid shows the printed lines, and every
 * PDF output goes through TryPrepare, which may ask how to handle an overflowing sheet. The
 * _loading flag keeps the changed handlers quiet while code sets controls, and _fillToken lets
 * only the newest refill finish.
 */
using System.Data;
using System.Drawing.Printing;
using System.Globalization;
using System.Text;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormBulletin : Form
    {
        /// <summary>
        /// The single window handed out by Instance; it is replaced once the previous window has
        /// been disposed.
        /// </summary>
        private static FormBulletin _instance = null;
        /// <summary>
        /// Data read for the current service date. Current() writes the on-screen settings into
        /// this same object and returns it, so changes made during TryPrepare, such as BodyPoints
        /// or a switch to booklet, land here too until the next refill replaces it.
        /// </summary>
        private BulletinContent _content = new BulletinContent();
        /// <summary>
        /// Order-of-service items from the worship plan or the church template book. The list
        /// object is readonly and only its contents are swapped, by ReplaceTemplate.
        /// </summary>
        private readonly List<BulletinTemplateItem> _template = new List<BulletinTemplateItem>();
        /// <summary>
        /// Lines the user typed in. These are the only grid rows that can be removed, and the only
        /// lines kept in drafts and archive sidecars.
        /// </summary>
        private readonly List<BulletinManualLine> _manual = new List<BulletinManualLine>();
        /// <summary>
        /// Full path of the chosen cover image; an empty string means the sheet has no cover.
        /// </summary>
        private string _coverPath = string.Empty;
        /// <summary>
        /// True while code sets controls or rebuilds the grid. SectionChanged, DateChanged and
        /// PaperOrDpiChanged then return at once, and FormatChanged only updates the duplex label.
        /// </summary>
        private bool _loading = false;
        /// <summary>
        /// Set while ReadChurchBookAsync has the template button disabled; ButtonTemplate_Click
        /// returns early while it is set, so two reads cannot overlap from that button.
        /// </summary>
        private bool _templateBusy = false;
        /// <summary>
        /// Raised by one for each refill, which remembers its own value. If the date is changed
        /// twice quickly, the first refill holds 1 and the second 2; when the first one's await
        /// returns, 1 no longer equals 2, so it stops without overwriting the newer data.
        /// </summary>
        private int _fillToken = 0;
        /// <summary>
        /// Signature of the content at the moment the user accepted shrinking. An equal key lets
        /// TryPrepare shrink again without asking; any edit clears it.
        /// </summary>
        private string _shrinkKey = string.Empty;
        /// <summary>
        /// Service date with the time part dropped; it drives every read, file name and archive
        /// key.
        /// </summary>
        private DateTime _serviceDate = DateTime.Today;
        /// <summary>
        /// PDF bytes rendered by PreparePdfForMail during the email dialog. They stay null until
        /// then and are archived only after the dialog closes with OK.
        /// </summary>
        private byte[] _mailPdf = null;

        /// <summary>
        /// Returns the open window, creating a new one when none exists yet or the last one was
        /// closed and disposed.
        /// </summary>
        public static FormBulletin Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormBulletin();
                }

                return _instance;
            }
        }

        public FormBulletin()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Pressing Escape triggers the Close button.
            CancelButton = this.ButtonClose;
            ConfigureQuestPDF();
            // Set before the choices, toggles and date are filled so that none of that work
            // rebuilds the grid or starts a refill before the window is shown.
            _loading = true;
            FillChoices();
            // The grid has three columns: heading, printed text, and whether the line was added by
            // hand or came from the application. Section is 180 wide, source is fixed at 280, and
            // the line text takes the rest.
            GridRows.Columns.Add("Section", Strings.Get("Bulletin_ColumnSection"));
            GridRows.Columns.Add("Line", Strings.Get("Bulletin_ColumnLine"));
            GridRows.Columns.Add("Source", Strings.Get("Bulletin_ColumnSource"));
            GridRows.Columns[0].Width = 180;
            GridRows.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            GridRows.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            GridRows.Columns[2].Width = 280;
            // All five sections start switched on; a draft or an archived sheet can turn them off
            // later through ApplyWork.
            ToggleOrder.Checked = true;
            ToggleScripture.Checked = true;
            ToggleSermon.Checked = true;
            TogglePrayers.Checked = true;
            ToggleAnnouncements.Checked = true;
            // The default date is the coming Sunday, or today when today is a Sunday.
            DateService.Value = NextSunday(DateTime.Today);
            PlainDateFormat.Apply(DateService, "dddd, MMMM d, yyyy");
            // Copied by hand because DateChanged is not wired yet and so cannot do it.
            _serviceDate = DateService.Value.Date;
            _loading = false;
            // Filled when the window is on screen, not while it is being raised.
            Shown += FillBulletinWhenShown;
            // The handlers are attached only after the initial values are in place, so setting
            // those values does not fire them.
            DateService.ValueChanged += DateChanged;
            ComboFormat.SelectedIndexChanged += FormatChanged;
            ComboPaper.SelectedIndexChanged += PaperOrDpiChanged;
            ComboDpi.SelectedIndexChanged += PaperOrDpiChanged;
            // Called once by hand to fill the duplex label for the default format. _loading is
            // already false here, so it also clears the shrink key and calls WarnIfCoverIsSoft,
            // which returns at once because there is no cover yet.
            FormatChanged(this, EventArgs.Empty);
            // Disables editing controls for users without update rights on bulletins.
            ApplyAuthority();
        }

        /// <summary>
        /// Unsubscribes itself first so the fetch runs only for the first Shown event. Later
        /// refills come from date changes, drafts and archived sheets.
        /// </summary>
        private void FillBulletinWhenShown(object sender, EventArgs e)
        {
            Shown -= FillBulletinWhenShown;
            FetchandFillInBulletinData();
        }

        /// <summary>
        /// Opens the general help window with the bulletin topic and body text, under the
        /// "Announcements" heading.
        /// </summary>
        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormGeneralHelp.Show(
                this,
                Strings.Bulletin_HelpTopic,
                Strings.Bulletin_HelpBody,
                "Announcements",
                null,
                null);
        }

        /// <summary>
        /// Open to every user. TryPrepare may ask about overflow, and a cancel there or an empty
        /// render ends the click with no preview. The title joins the window text with the duplex
        /// instruction for the chosen format.
        /// </summary>
        private void ButtonPreview_Click(object sender, EventArgs e)
        {
            if (!TryPrepare(out BulletinContent content, out byte[] pdf))
            {
                return;
            }

            PdfSheetPrint.Preview(this, pdf, "Bulletin", Text + " — " + DuplexSentence(content.Format), DuplexOf(content.Format));
        }

        /// <summary>
        /// Needs edit rights. The sheet is previewed first, then the user is asked whether to keep
        /// it. Only the exact text of the keep button counts as yes, so No, or closing the prompt,
        /// saves nothing.
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            if (!CanEdit() || !TryPrepare(out BulletinContent content, out byte[] pdf))
            {
                return;
            }

            string duplex = DuplexSentence(content.Format);
            PdfSheetPrint.Preview(this, pdf, "Bulletin", Text + " — " + duplex, DuplexOf(content.Format));

            string keep = Strings.Get("Bulletin_SaveYes");
            string response = FormPromptResponse.Show(
                Text,
                Strings.Get("Bulletin_SaveAsk"),
                keep,
                displayTextBox: false,
                defaultValue: string.Empty,
                button2Text: Strings.Get("Bulletin_SaveNo"),
                suppressSpeech: false,
                button3Text: string.Empty,
                largeWindow: false,
                owner: this);
            // FormPromptResponse returns the caption of the button pressed, so the answer is
            // compared ordinally with that caption.
            if (!string.Equals(response, keep, StringComparison.Ordinal))
            {
                return;
            }

            try
            {
                // Writes the PDF, its settings sidecar and a media library entry, and returns the
                // PDF path for the confirmation.
                string saved = ArchiveFinished(pdf, content.DateLine);
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_Saved"), saved), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save the bulletin.", ex);
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_SaveFailed"), ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Printing is open to every user. Archiving and printing share one try block, so a failed
        /// archive also stops the print and shows the print failure message.
        /// </summary>
        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            if (!TryPrepare(out BulletinContent content, out byte[] pdf))
            {
                return;
            }

            try
            {
                // For a user with edit rights, the sheet is archived before the printer dialog, so
                // it is kept even if printing is then cancelled or fails.
                if (CanEdit())
                {
                    ArchiveFinished(pdf, content.DateLine);
                }

                PdfSheetPrint.ChoosePrinterAndPrint(this, pdf, DuplexSentence(content.Format), DuplexOf(content.Format));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not print the bulletin.", ex);
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_PrintFailed"), ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Edit rights only. The Word file is written straight from Current(), without TryPrepare,
        /// so there is no overflow question and the body stays at the 11-point size Current() sets.
        /// </summary>
        private void ButtonWord_Click(object sender, EventArgs e)
        {
            if (!CanEdit())
            {
                return;
            }

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = Strings.Get("Bulletin_WordFilter");
                dialog.FileName = "bulletin.docx";
                dialog.Title = Strings.Get("Bulletin_SaveWord");
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    BulletinDocument.WriteDocx(Current(), dialog.FileName);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not write the bulletin Word file.", ex);
                    OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_WordFailed"), ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Edit rights only. Saves the current settings and hand-added lines for the service date.
        /// A false return from Save shows the failure message with an empty detail, and an
        /// exception shows it with the exception text.
        /// </summary>
        private void ButtonSaveDraft_Click(object sender, EventArgs e)
        {
            if (!CanEdit())
            {
                return;
            }

            try
            {
                if (!DraftStore().Save(CaptureWork()))
                {
                    OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_DraftFailed"), string.Empty), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The date in the confirmation uses the culture's long date pattern "D".
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_DraftSaved"), _serviceDate.ToString("D", CultureInfo.CurrentCulture)), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not save the bulletin draft.", ex);
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_DraftFailed"), ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Opens a saved draft. If listing the drafts fails, the chooser still opens with an empty
        /// list and a store built on an empty path.
        /// </summary>
        private void ButtonOpenDraft_Click(object sender, EventArgs e)
        {
            BulletinDraftStore drafts;
            IReadOnlyList<DateTime> saved;
            try
            {
                drafts = DraftStore();
                saved = drafts.Dates();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list bulletin drafts.", ex);
                drafts = new BulletinDraftStore(string.Empty);
                saved = Array.Empty<DateTime>();
            }

            using (FormBulletinSaved chooser = new FormBulletinSaved(false, saved))
            {
                // The chooser runs in draft mode (false). Edit rights are checked only after it
                // closes, so a read-only user may browse the list but loads nothing.
                if (OwnedDialog.ShowDialogInFront(this, chooser) != DialogResult.OK
                    || chooser.Action != BulletinSavedAction.Open
                    || !CanEdit())
                {
                    return;
                }

                // ApplyWork ignores a null result, so a draft that cannot be read leaves the
                // window unchanged.
                ApplyWork(drafts.Load(chooser.SelectedDate));
            }
        }

        /// <summary>
        /// Lists archived sheets in archive mode (true), where the chooser can open, print or email
        /// one. Any other action closes it with nothing done.
        /// </summary>
        private void ButtonArchive_Click(object sender, EventArgs e)
        {
            IReadOnlyList<DateTime> archived;
            try
            {
                // Bulletins are per location now; null lists the sheets no matter where they were made.
                archived = BulletinLibrary.ArchivedDates(null);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list archived bulletins.", ex);
                archived = Array.Empty<DateTime>();
            }

            using (FormBulletinSaved chooser = new FormBulletinSaved(true, archived))
            {
                if (OwnedDialog.ShowDialogInFront(this, chooser) != DialogResult.OK)
                {
                    return;
                }

                // Opening loads the saved settings for that date, or a blank sheet for it when the
                // settings are missing.
                if (chooser.Action == BulletinSavedAction.Open)
                {
                    OpenArchived(chooser.SelectedDate);
                    return;
                }

                if (chooser.Action == BulletinSavedAction.Print)
                {
                    PrintArchived(chooser.SelectedDate);
                    return;
                }

                if (chooser.Action == BulletinSavedAction.Email)
                {
                    EmailArchived(chooser.SelectedDate);
                }
            }
        }

        /// <summary>
        /// Resets _mailPdf so bytes from an earlier dialog cannot be archived by this one. The
        /// compose window gets PreparePdfForMail as its callback, which renders the sheet and keeps
        /// the bytes.
        /// </summary>
        private void ButtonEmail_Click(object sender, EventArgs e)
        {
            _mailPdf = null;
            BulletinRecipientStore recipients;
            try
            {
                recipients = RecipientStore();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not open bulletin addresses.", ex);
                recipients = new BulletinRecipientStore(string.Empty);
            }

            // If the address store cannot be opened, the compose window still runs with a store
            // built on an empty path.
            using (FormBulletinEmail compose = new FormBulletinEmail(PreparePdfForMail, MailSubject(), recipients))
            {
                if (OwnedDialog.ShowDialogInFront(this, compose) != DialogResult.OK || _mailPdf == null || _mailPdf.Length == 0)
                {
                    return;
                }

                // Only once the mail is really away - a sent bulletin in the archive never reached anyone.
                try
                {
                    ArchiveFinished(_mailPdf, _content.DateLine ?? string.Empty);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not archive the emailed bulletin.", ex);
                    OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_SaveFailed"), ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Edit rights only. The image request carries the cover topic and all five size, quality,
        /// resolution, paper and format choices. Nothing changes when the picker returns neither a
        /// picture nor a warning.
        /// </summary>
        private void ButtonCover_Click(object sender, EventArgs e)
        {
            if (!CanEdit())
            {
                return;
            }

            SlideImageRequest request = BulletinCover.Request(
                CoverTopic(),
                SelectedSize(),
                SelectedQuality(),
                SelectedDpi(),
                SelectedPaper(),
                SelectedFormat());
            SlideImageResult result = FormSlideImageSource.Show(this, request);
            if (!result.HasPicture && string.IsNullOrWhiteSpace(result.Warning))
            {
                return;
            }

            // With a warning and no usable file, CoverFile gives an empty path and the label shows
            // the warning. The shrink key is cleared because the cover path is part of Signature.
            _coverPath = CoverFile(result);
            _shrinkKey = string.Empty;
            LabelCover.Text = string.IsNullOrWhiteSpace(_coverPath)
                ? (string.IsNullOrWhiteSpace(result.Warning) ? Strings.Get("Bulletin_NoCover") : result.Warning)
                : Path.GetFileName(_coverPath);
            WarnIfCoverIsSoft();
        }

        /// <summary>
        /// async void handler. IsDisposed is checked after each await because the window may be
        /// closed while the template book loads. An unreachable book ends the click with a warning
        /// before the editor opens.
        /// </summary>
        private async void ButtonTemplate_Click(object sender, EventArgs e)
        {
            if (_templateBusy || IsDisposed)
            {
                return;
            }

            // ConfigureAwait(true) keeps the rest of the handler on the UI thread, which it needs
            // to touch controls.
            WorshipTemplateBook church = await ReadChurchBookAsync().ConfigureAwait(true);
            if (IsDisposed)
            {
                return;
            }

            if (!church.Reached)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Worship_TemplateUnreachable"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The editor works on the per-church order file from TemplatePath, seeded with the
            // church items and the five defaults.
            using (FormBulletinTemplate editor = new FormBulletinTemplate(TemplatePath(), church.Church, DefaultTemplate()))
            {
                if (OwnedDialog.ShowDialogInFront(this, editor) != DialogResult.OK || IsDisposed)
                {
                    return;
                }

                // A worship plan with items for the service date still wins over the edited
                // template. Only without one is the book read again, so the grid shows what was
                // just saved.
                List<BulletinTemplateItem> planned = PlanTemplate();
                if (planned != null)
                {
                    ReplaceTemplate(planned);
                }
                else
                {
                    WorshipTemplateBook book = await ReadChurchBookAsync().ConfigureAwait(true);
                    if (IsDisposed)
                    {
                        return;
                    }

                    ReplaceTemplate(ItemsFromBook(book));
                }

                _shrinkKey = string.Empty;
                BindGrid();
            }
        }

        /// <summary>
        /// Edit rights only. The text is trimmed, and a blank entry shows a message and adds
        /// nothing.
        /// </summary>
        private void ButtonAddLine_Click(object sender, EventArgs e)
        {
            if (!CanEdit())
            {
                return;
            }

            string text = (TextAddLine.Text ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Bulletin_AddNeedsText"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            Choice choice = ComboAddSection.SelectedItem as Choice;
            // Falls back to the "order" section id when nothing in the section list is selected.
            string section = choice != null ? choice.Id : "order";
            _manual.Add(new BulletinManualLine { Section = section, Text = text });
            TextAddLine.Text = string.Empty;
            // A line added to a hidden section should show now.
            TurnOn(section);
            // Cleared because the printed lines, and so the Signature, have changed.
            _shrinkKey = string.Empty;
            BindGrid();
        }

        /// <summary>
        /// Edit rights only. Only rows whose RowMark says Added can be removed; a line from the
        /// application shows an explanation instead.
        /// </summary>
        private void ButtonRemoveLine_Click(object sender, EventArgs e)
        {
            if (!CanEdit())
            {
                return;
            }

            if (GridRows.CurrentRow == null)
            {
                return;
            }

            if (GridRows.CurrentRow.Tag is not RowMark mark)
            {
                return;
            }

            if (!mark.Added)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Bulletin_RemoveAppLine"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Finds the first hand-added line whose section and text match exactly, ordinally.
            // With two identical lines in one section, one click removes one and the grid still
            // shows the other.
            int index = _manual.FindIndex(line =>
                string.Equals(line.Section, mark.SectionId, StringComparison.Ordinal)
                && string.Equals(line.Text, mark.Text, StringComparison.Ordinal));
            if (index >= 0)
            {
                _manual.RemoveAt(index);
            }

            _shrinkKey = string.Empty;
            BindGrid();
        }

        /// <summary>
        /// Any section toggle rebuilds the grid so it shows only what will print. Changes made by
        /// code under _loading are skipped.
        /// </summary>
        private void SectionChanged(object sender, EventArgs e)
        {
            if (_loading)
            {
                return;
            }

            _shrinkKey = string.Empty;
            BindGrid();
        }

        /// <summary>
        /// Re-reads everything for the new date: the church data, sermon, prayers, announcements
        /// and order of service. Hand-added lines stay.
        /// </summary>
        private void DateChanged(object sender, EventArgs e)
        {
            if (_loading)
            {
                return;
            }

            _serviceDate = DateService.Value.Date;
            _shrinkKey = string.Empty;
            FetchandFillInBulletinData();
        }

        /// <summary>
        /// The duplex label is updated even while _loading is set, but the shrink key and cover
        /// check are left alone then, since format changes page size and the cover's effective
        /// resolution.
        /// </summary>
        private void FormatChanged(object sender, EventArgs e)
        {
            LabelDuplex.Text = DuplexSentence(SelectedFormat());
            if (!_loading)
            {
                _shrinkKey = string.Empty;
                WarnIfCoverIsSoft();
            }
        }

        /// <summary>
        /// Only the resolution warning is rechecked. The shrink key is not cleared here, though
        /// paper is part of Signature, so a paper change still stops the old key from matching; the
        /// resolution setting is not part of it.
        /// </summary>
        private void PaperOrDpiChanged(object sender, EventArgs e)
        {
            if (!_loading)
            {
                WarnIfCoverIsSoft();
            }
        }

        /// <summary>
        /// Builds a BulletinData for the current tenant. Its prayer list is the text column of
        /// every grid row that has at least two cells and non-empty text, so it carries lines from
        /// all shown sections.
        /// </summary>
        private BulletinData BuildBulletinData()
        {
            ChurchTenant tenant = ChurchTenantService.Instance.Current;
            List<string> prayers = new List<string>();
            foreach (DataGridViewRow row in GridRows.Rows)
            {
                string text = Convert.ToString(row.Cells.Count > 1 ? row.Cells[1].Value : null) ?? string.Empty;
                if (text.Length > 0)
                {
                    prayers.Add(text);
                }
            }

            // Phone and Address stay empty - the bulletin prints neither.
            return new BulletinData
            {
                ChurchName = tenant.ChurchName,
                PastorName = tenant.SeniorPastorName,
                Phone = string.Empty,
                Email = tenant.InfoEmailAddress,
                Website = tenant.WebsiteUrl ?? string.Empty,
                Address = string.Empty,
                ChurchImagePath = string.Empty,
                SermonTitle = string.Empty,
                SermonScripture = string.Empty,
                Events = new List<string>(),
                PrayerRequests = prayers,
                ServiceDate = _serviceDate
            };
        }

        /// <summary>
        /// Re-applies the long date pattern used at construction, so the picker text follows the
        /// current culture.
        /// </summary>
        public void RefreshCaptureCulture()
        {
            PlainDateFormat.Repaint(DateService, "dddd, MMMM d, yyyy");
        }

        /// <summary>
        /// async void. ReadContent and PlanTemplate run synchronously on the UI thread. The church
        /// book is read only when there is no worship plan for the date.
        /// </summary>
        private async void FetchandFillInBulletinData()
        {
            // Claims a new token; any refill still waiting on the book read will see its own token
            // is stale.
            int token = ++_fillToken;
            _content = ReadContent();
            List<BulletinTemplateItem> planned = PlanTemplate();
            if (token != _fillToken || IsDisposed)
            {
                return;
            }

            if (planned != null)
            {
                ReplaceTemplate(planned);
                BindGrid();
                return;
            }

            WorshipTemplateBook book = await ReadChurchBookAsync().ConfigureAwait(true);
            // After the await, a newer refill or a closed window makes this one stop before it
            // touches the template or grid.
            if (token != _fillToken || IsDisposed)
            {
                return;
            }

            // An unreachable book shows a warning and leaves the order of service empty; a
            // reachable book with no church items gives the five defaults.
            ReplaceTemplate(ItemsFromBook(book));
            BindGrid();
        }

        /// <summary>
        /// Sets QuestPDF's process-wide license setting. The constructor calls it before any PDF is
        /// produced, and it is public static so other code can call it too.
        /// </summary>
        public static void ConfigureQuestPDF()
        {
            QuestPDF.Settings.License = LicenseType.Professional;
        }

        /// <summary>
        /// Writes a bulletin PDF to a path without the window. A null input is treated as an empty
        /// BulletinData, and the sheet uses letter paper, the single format and no order-of-service
        /// lines.
        /// </summary>
        public static void GenerateBulletinPdf(BulletinData data, string outputPath)
        {
            if (data == null)
            {
                data = new BulletinData();
            }

            // The day here uses "dd", so day 5 prints as "05", while ReadContent's "d" prints it
            // as "5".
            BulletinContent content = new BulletinContent
            {
                ChurchName = data.ChurchName ?? string.Empty,
                PastorLine = string.IsNullOrWhiteSpace(data.PastorName) ? string.Empty : string.Format(CultureInfo.CurrentCulture, Strings.Gen_Pdf_BulletinPastor, data.PastorName),
                DateLine = data.ServiceDate.ToString("dddd, MMMM dd, yyyy", CultureInfo.CurrentCulture),
                Website = data.Website ?? string.Empty,
                Email = data.Email ?? string.Empty,
                CoverPath = data.ChurchImagePath ?? string.Empty,
                Paper = "letter",
                Format = "single",
                FontFamily = OutputFonts.DocumentFamily,
                HeadingOrder = Strings.Get("Bulletin_HeadingOrder"),
                HeadingScripture = Strings.Get("Bulletin_HeadingScripture"),
                HeadingSermon = Strings.Gen_Pdf_BulletinSermon,
                HeadingPrayers = Strings.Gen_Pdf_BulletinPrayers,
                HeadingAnnouncements = Strings.Get("Bulletin_HeadingAnnouncements"),
                SermonTitle = data.SermonTitle ?? string.Empty,
                ScriptureText = data.SermonScripture ?? string.Empty,
                OrderLines = new List<string>(),
                PrayerLines = data.PrayerRequests ?? new List<string>(),
                AnnouncementLines = data.Events ?? new List<string>()
            };
            BulletinDocument.WritePdf(content, outputPath);
        }

        /// <summary>
        /// Renders the current sheet for any output. It returns false when the user cancels the
        /// overflow question or the render is empty, and content is always assigned so callers can
        /// read its format.
        /// </summary>
        private bool TryPrepare(out BulletinContent content, out byte[] pdf)
        {
            content = Current();
            pdf = Array.Empty<byte>();

            // A shrink the user already chose is reused only while the content is unchanged.
            string key = Signature(content);
            // Fit measures the content at the current settings. NeedsChoice means the sheet cannot
            // stay as it is without the user's say.
            BulletinFit fit = BulletinLayout.Fit(BulletinDocument.MeasureInput(content));
            if (fit.NeedsChoice)
            {
                // The shrink is repeated silently only when the content still matches the accepted
                // Signature and Fit still reports FitsAtNine. If either has changed, the question
                // is asked again.
                if (_shrinkKey == key && fit.FitsAtNine)
                {
                    content.BodyPoints = fit.BodyPoints;
                }
                else if (!ChooseFit(content, fit, key))
                {
                    return false;
                }
            }

            pdf = BulletinDocument.PdfBytes(content);
            return pdf.Length != 0;
        }

        /// <summary>
        /// Asks whether to shrink, switch to booklet, or cancel, naming the selected format's
        /// display text, or the raw format id when nothing is selected. Any answer other than the
        /// shrink or booklet captions, including closing the prompt, returns false.
        /// </summary>
        private bool ChooseFit(BulletinContent content, BulletinFit fit, string key)
        {
            string shrink = Strings.Get("Bulletin_Shrink");
            string booklet = Strings.Get("Bulletin_UseBooklet");
            string cancel = Strings.Get("Bulletin_Cancel");
            Choice current = ComboFormat.SelectedItem as Choice;
            string name = current != null ? current.Text : content.Format;
            string answer = FormPromptResponse.Show(
                Text,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_Overflow"), name),
                shrink,
                displayTextBox: false,
                defaultValue: string.Empty,
                button2Text: booklet,
                suppressSpeech: false,
                button3Text: cancel,
                largeWindow: false,
                owner: this);

            if (string.Equals(answer, shrink, StringComparison.Ordinal))
            {
                // Shrinking cannot help when Fit says the content does not fit even at nine, so a
                // second prompt offers booklet or cancel only.
                if (!fit.FitsAtNine)
                {
                    string response = FormPromptResponse.Show(
                        Text,
                        Strings.Get("Bulletin_OverflowStuck"),
                        booklet,
                        displayTextBox: false,
                        defaultValue: string.Empty,
                        button2Text: cancel,
                        suppressSpeech: false,
                        button3Text: string.Empty,
                        largeWindow: false,
                        owner: this);
                    if (!string.Equals(response, booklet, StringComparison.Ordinal))
                    {
                        return false;
                    }

                    UseBooklet(content);
                    return true;
                }

                content.BodyPoints = fit.BodyPoints;
                // Remembers the accepted shrink so later outputs of unchanged content skip the
                // question. The booklet route sets no key.
                _shrinkKey = key;
                return true;
            }

            if (string.Equals(answer, booklet, StringComparison.Ordinal))
            {
                UseBooklet(content);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Switches both the content and the form to the booklet format at 11-point body. The combo
        /// is set under _loading so FormatChanged does not clear the shrink key or recheck the
        /// cover, and the choice stays for later outputs.
        /// </summary>
        private void UseBooklet(BulletinContent content)
        {
            content.Format = "booklet";
            content.BodyPoints = 11f;
            _loading = true;
            SelectChoice(ComboFormat, "booklet");
            _loading = false;
            LabelDuplex.Text = DuplexSentence("booklet");
        }

        /// <summary>
        /// Returns _content itself, not a copy, after writing the current control values into it.
        /// BodyPoints goes back to 11 on each call, so a shrink lasts for a single TryPrepare.
        /// </summary>
        private BulletinContent Current()
        {
            BulletinContent content = _content ?? new BulletinContent();
            content.Paper = SelectedPaper();
            content.Format = SelectedFormat();
            content.CoverPath = _coverPath;
            content.ImageDpi = SelectedDpi();
            content.BodyPoints = 11f;
            content.FontFamily = OutputFonts.DocumentFamily;
            content.IncludeOrder = ToggleOrder.Checked;
            content.IncludeScripture = ToggleScripture.Checked;
            content.IncludeSermon = ToggleSermon.Checked;
            content.IncludePrayers = TogglePrayers.Checked;
            content.IncludeAnnouncements = ToggleAnnouncements.Checked;
            // The template items and hand-added lines are copied into new objects, so later edits
            // to _template or _manual do not change a content already built. Template copies keep
            // only Title and FixedText.
            content.TemplateItems = _template
                .Select(item => new BulletinTemplateItem { Title = item.Title, FixedText = item.FixedText })
                .ToList();
            content.ManualLines = _manual
                .Select(line => new BulletinManualLine { Section = line.Section, Text = line.Text })
                .ToList();
            return content;
        }

        /// <summary>
        /// Each source (church, sermon, prayers, milestones, events) has its own try block, so a
        /// failure is logged and leaves only that part empty while the others still fill. Lines
        /// start empty, and the paper and format are defaults that Current() overwrites.
        /// </summary>
        private BulletinContent ReadContent()
        {
            BulletinContent content = new BulletinContent
            {
                Paper = "letter",
                Format = "single",
                FontFamily = OutputFonts.DocumentFamily,
                HeadingOrder = Strings.Get("Bulletin_HeadingOrder"),
                HeadingScripture = Strings.Get("Bulletin_HeadingScripture"),
                HeadingSermon = Strings.Get("Bulletin_HeadingSermon"),
                HeadingPrayers = Strings.Gen_Pdf_BulletinPrayers,
                HeadingAnnouncements = Strings.Get("Bulletin_HeadingAnnouncements"),
                OrderLines = new List<string>(),
                PrayerLines = new List<string>(),
                AnnouncementLines = new List<string>()
            };

            try
            {
                ChurchTenant tenant = ChurchTenantService.Instance.Current;
                content.ChurchName = tenant.ChurchName ?? string.Empty;
                content.PastorLine = string.IsNullOrWhiteSpace(tenant.SeniorPastorName)
                    ? string.Empty
                    : string.Format(CultureInfo.CurrentCulture, Strings.Gen_Pdf_BulletinPastor, tenant.SeniorPastorName);
                content.Email = tenant.InfoEmailAddress ?? string.Empty;
                content.Website = tenant.WebsiteUrl ?? string.Empty;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the church for the bulletin.", ex);
            }

            // Uses the current culture's day and month names with a one-digit day where it fits.
            content.DateLine = _serviceDate.ToString("dddd, MMMM d, yyyy", CultureInfo.CurrentCulture);

            try
            {
                SermonNotesStore notes = SermonNotesStore.ForActiveChurch();
                // A sermon is taken only when notes exist for exactly this date. SermonText.From
                // may yield null, which leaves the title and scripture empty.
                if (notes.TryGet(_serviceDate, out string text))
                {
                    SermonText sermon = SermonText.From(_serviceDate, text);
                    content.SermonTitle = sermon?.Title ?? string.Empty;
                    content.ScriptureText = sermon?.Scripture ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the sermon for the bulletin.", ex);
            }

            try
            {
                PrayerRequestsDatabase prayers = new PrayerRequestsDatabase();
                foreach (PrayerRequestsDatabase.PrayerRequest request in prayers.GetActivePrayerRequests())
                {
                    // Requests submitted after the service date are left out; both sides are
                    // compared as dates only.
                    if (request.DateSubmitted.Date > _serviceDate)
                    {
                        continue;
                    }

                    string line = request.SummarizedPrayerRequest ?? string.Empty;
                    if (line.Length > 0)
                    {
                        content.PrayerLines.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read bulletin prayer lines.", ex);
            }

            try
            {
                List<MilestoneRecord> records = new MilestonesDatabase().List() ?? new List<MilestoneRecord>();
                // Milestone lines come first in the announcements, trimmed, with blank lines
                // dropped; upcoming events follow.
                foreach (MilestoneBulletinLine bulletin in MilestoneFeeds.BulletinLines(records, _serviceDate))
                {
                    string line = (bulletin.Text ?? string.Empty).Trim();
                    if (line.Length > 0)
                    {
                        content.AnnouncementLines.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read milestones for the bulletin.", ex);
            }

            try
            {
                IReadOnlyList<UpcomingEventSlide> events = FormAnnouncements.LoadUpcomingEventSlides(_serviceDate);
                foreach (UpcomingEventSlide slide in events)
                {
                    string title = (slide.Title ?? string.Empty).Trim();
                    string first = FirstLine(slide.Body);
                    if (title.Length == 0 && first.Length == 0)
                    {
                        continue;
                    }

                    // An event with title "Picnic" and body "Bring a dish\nat noon" becomes
                    // "Picnic — Bring a dish". An event with a title and an empty body prints the
                    // title alone.
                    content.AnnouncementLines.Add(first.Length == 0 ? title : title + " — " + first);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read announcements for the bulletin.", ex);
            }

            return content;
        }

        /// <summary>
        /// Rebuilds the grid from the lines as they will print, so switched-off sections drop out.
        /// Each row's RowMark lets ButtonRemoveLine_Click find the matching hand-added line.
        /// </summary>
        private void BindGrid()
        {
            _loading = true;
            GridRows.Rows.Clear();
            foreach (BulletinPrintedLine line in BulletinDocument.Lines(Current()))
            {
                // The source column says whether the line was added by hand or came from the
                // application.
                int index = GridRows.Rows.Add(line.Heading, line.Text, line.Added ? Strings.Get("Bulletin_SourceAdded") : Strings.Get("Bulletin_SourceApp"));
                GridRows.Rows[index].Tag = new RowMark
                {
                    SectionId = line.SectionId,
                    Text = line.Text,
                    Added = line.Added
                };
            }

            _loading = false;
        }

        /// <summary>
        /// Each Choice keeps a stable id, which is what gets saved and compared, and a translated
        /// caption for display. The defaults are letter, single, large, standard and 300, matching
        /// the fallbacks in the Selected helpers.
        /// </summary>
        private void FillChoices()
        {
            ComboPaper.Items.Clear();
            ComboPaper.Items.Add(new Choice("letter", Strings.Get("Bulletin_PaperLetter")));
            ComboPaper.Items.Add(new Choice("legal", Strings.Get("Bulletin_PaperLegal")));
            ComboPaper.Items.Add(new Choice("a4", Strings.Get("Bulletin_PaperA4")));
            ComboPaper.SelectedIndex = 0;

            ComboFormat.Items.Clear();
            ComboFormat.Items.Add(new Choice("single", Strings.Get("Bulletin_FormatSingle")));
            ComboFormat.Items.Add(new Choice("bifold", Strings.Get("Bulletin_FormatBiFold")));
            ComboFormat.Items.Add(new Choice("trifold", Strings.Get("Bulletin_FormatTriFold")));
            ComboFormat.Items.Add(new Choice("booklet", Strings.Get("Bulletin_FormatBooklet")));
            ComboFormat.SelectedIndex = 0;

            ComboSize.Items.Clear();
            ComboSize.Items.Add(new Choice("small", Strings.Get("Bulletin_SizeSmall")));
            ComboSize.Items.Add(new Choice("medium", Strings.Get("Bulletin_SizeMedium")));
            ComboSize.Items.Add(new Choice("large", Strings.Get("Bulletin_SizeLarge")));
            ComboSize.SelectedIndex = 2;

            ComboQuality.Items.Clear();
            ComboQuality.Items.Add(new Choice("draft", Strings.Get("Bulletin_QualityDraft")));
            ComboQuality.Items.Add(new Choice("standard", Strings.Get("Bulletin_QualityStandard")));
            ComboQuality.Items.Add(new Choice("fine", Strings.Get("Bulletin_QualityFine")));
            ComboQuality.SelectedIndex = 1;

            ComboDpi.Items.Clear();
            // The ids are written with the invariant culture so SelectedDpi can parse them back
            // the same way.
            ComboDpi.Items.Add(new Choice(150.ToString(CultureInfo.InvariantCulture), Strings.Get("Bulletin_Dpi150")));
            ComboDpi.Items.Add(new Choice(300.ToString(CultureInfo.InvariantCulture), Strings.Get("Bulletin_Dpi300")));
            ComboDpi.SelectedIndex = 1;

            ComboAddSection.Items.Clear();
            ComboAddSection.Items.Add(new Choice("order", Strings.Get("Bulletin_HeadingOrder")));
            ComboAddSection.Items.Add(new Choice("scripture", Strings.Get("Bulletin_HeadingScripture")));
            ComboAddSection.Items.Add(new Choice("sermon", Strings.Get("Bulletin_HeadingSermon")));
            ComboAddSection.Items.Add(new Choice("prayers", Strings.Gen_Pdf_BulletinPrayers));
            ComboAddSection.Items.Add(new Choice("announcements", Strings.Get("Bulletin_HeadingAnnouncements")));
            ComboAddSection.SelectedIndex = 0;
            LabelCover.Text = Strings.Get("Bulletin_NoCover");
        }

        /// <summary>
        /// Swaps the contents of the readonly list; callers rebind the grid afterwards.
        /// </summary>
        private void ReplaceTemplate(List<BulletinTemplateItem> items)
        {
            _template.Clear();
            _template.AddRange(items);
        }

        /// <summary>
        /// Returns the order of service from the first worship plan for the service date when that
        /// plan has items. It returns null when there is none or reading fails, so callers fall
        /// back to the church template book.
        /// </summary>
        private List<BulletinTemplateItem> PlanTemplate()
        {
            try
            {
                WorshipPlan plan = WorshipPlannerDatabase.Instance.FirstForDate(_serviceDate);
                if (plan != null && plan.Items.Count > 0)
                {
                    return WorshipPlanBulletinFeed.FromPlan(plan);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the worship plan for the bulletin.", ex);
            }

            return null;
        }

        /// <summary>
        /// An unreachable book shows a warning and yields an empty order of service. A reachable
        /// book with no church items yields the five default items.
        /// </summary>
        private List<BulletinTemplateItem> ItemsFromBook(WorshipTemplateBook book)
        {
            if (!book.Reached)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Worship_TemplateUnreachable"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return new List<BulletinTemplateItem>();
            }

            return book.Church.Count > 0 ? book.Church : DefaultTemplate();
        }

        /// <summary>
        /// Only the outermost caller, the one that found _templateBusy clear, disables the button
        /// and shows the busy caption; a nested call leaves the button alone. Exceptions become an
        /// Unreached book, so callers never see them.
        /// </summary>
        private async Task<WorshipTemplateBook> ReadChurchBookAsync()
        {
            bool ownsButton = !_templateBusy;
            string oldText = ButtonTemplate.Text;
            bool wasEnabled = ButtonTemplate.Enabled;
            if (ownsButton)
            {
                _templateBusy = true;
                ButtonTemplate.Enabled = false;
                ButtonTemplate.Text = Strings.Get("Worship_TemplateBusy");
            }

            try
            {
                // The await resumes on the UI thread, so the finally block can touch the button.
                return await WorshipServiceTemplateDatabase.Instance.LoadAsync();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not open the church service template.", ex);
                return WorshipTemplateBook.Unreached();
            }
            finally
            {
                if (ownsButton)
                {
                    _templateBusy = false;
                    if (!IsDisposed)
                    {
                        ButtonTemplate.Text = oldText;
                        // The button comes back enabled only if it was enabled before and the user
                        // still has edit rights.
                        ButtonTemplate.Enabled = wasEnabled && CanEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Five order-of-service titles with no fixed text, used when the church has no template
        /// items and as the editor's defaults.
        /// </summary>
        private static List<BulletinTemplateItem> DefaultTemplate()
        {
            return new List<BulletinTemplateItem>
            {
                new BulletinTemplateItem { Title = Strings.Get("Bulletin_OrderWelcome") },
                new BulletinTemplateItem { Title = Strings.Get("Bulletin_OrderScripture") },
                new BulletinTemplateItem { Title = Strings.Get("Bulletin_OrderSermon") },
                new BulletinTemplateItem { Title = Strings.Get("Bulletin_OrderPrayer") },
                new BulletinTemplateItem { Title = Strings.Get("Bulletin_OrderAnnouncements") }
            };
        }

        /// <summary>
        /// One order file per church under the data directory's bulletins folder, named from the
        /// active tenant id, so tenant 7 gives "7-order.json".
        /// </summary>
        private static string TemplatePath()
        {
            string folder = Path.Combine(LocalDatabaseSettings.DataDirectory, "bulletins");
            string file = ChurchTenantService.Instance.ActiveTenantId.ToString(CultureInfo.InvariantCulture) + "-order.json";
            return Path.Combine(folder, file);
        }

        /// <summary>
        /// Adds the archived PDF to the media library under the "bulletins" tag with the date line
        /// as its description. A missing file is skipped, and a failure is only logged, so the
        /// archive still succeeds.
        /// </summary>
        private void RememberInLibrary(string path, string dateLine)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return;
            }

            try
            {
                // The title uses the invariant yyyy-MM-dd form of the service date, so it reads
                // the same in every culture.
                PreparedMediaReference reference = new PreparedMediaReference
                {
                    FileName = "bulletin.pdf",
                    Title = "Bulletin " + _serviceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    MimeType = "application/pdf",
                    FileSize = new FileInfo(path).Length,
                    StorageKind = "File",
                    StorageLocation = path
                };
                MediaLibraryDatabase.Instance.AddReference(reference, "Other", Environment.UserName, dateLine ?? string.Empty, new[] { "bulletins" }, "File");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not add the bulletin to the Media Library list.", ex);
            }
        }

        /// <summary>
        /// Switches on the section a new line was added to. It runs under _loading so the toggle
        /// does not rebuild the grid on its own, and an unknown section id changes nothing.
        /// </summary>
        private void TurnOn(string section)
        {
            _loading = true;
            if (string.Equals(section, "order", StringComparison.Ordinal))
            {
                ToggleOrder.Checked = true;
            }
            else if (string.Equals(section, "scripture", StringComparison.Ordinal))
            {
                ToggleScripture.Checked = true;
            }
            else if (string.Equals(section, "sermon", StringComparison.Ordinal))
            {
                ToggleSermon.Checked = true;
            }
            else if (string.Equals(section, "prayers", StringComparison.Ordinal))
            {
                TogglePrayers.Checked = true;
            }
            else if (string.Equals(section, "announcements", StringComparison.Ordinal))
            {
                ToggleAnnouncements.Checked = true;
            }

            _loading = false;
        }

        /// <summary>
        /// Key for reusing a shrink choice: paper, format and cover path, then one "section:text"
        /// row per printed line. A letter single sheet with no cover and one welcome line gives
        /// "letter|single|\norder:Welcome\n". Resolution and body size are not part of it.
        /// </summary>
        private static string Signature(BulletinContent content)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(content.Paper).Append('|').Append(content.Format).Append('|').Append(content.CoverPath).Append('\n');
            foreach (BulletinPrintedLine line in BulletinDocument.Lines(content))
            {
                sb.Append(line.SectionId).Append(':').Append(line.Text).Append('\n');
            }

            return sb.ToString();
        }

        /// <summary>
        /// The format is normalized first. Single, and any value these checks do not match, get the
        /// long-edge sentence.
        /// </summary>
        private string DuplexSentence(string format)
        {
            string normal = BulletinFormats.Normalize(format);
            if (string.Equals(normal, "bifold", StringComparison.Ordinal))
            {
                return Strings.Get("Bulletin_DuplexBiFold");
            }

            if (string.Equals(normal, "trifold", StringComparison.Ordinal))
            {
                return Strings.Get("Bulletin_DuplexTriFold");
            }

            if (string.Equals(normal, "booklet", StringComparison.Ordinal))
            {
                return Strings.Get("Bulletin_DuplexBooklet");
            }

            return Strings.Get("Bulletin_DuplexLong");
        }

        /// <summary>
        /// Single maps to Duplex.Vertical; every other normalized format maps to Duplex.Horizontal.
        /// </summary>
        private static Duplex DuplexOf(string format)
        {
            return string.Equals(BulletinFormats.Normalize(format), "single", StringComparison.Ordinal)
                ? Duplex.Vertical
                : Duplex.Horizontal;
        }

        /// <summary>
        /// Each Selected helper falls back to the same default that FillChoices selects when no
        /// Choice is selected.
        /// </summary>
        private string SelectedPaper()
        {
            Choice choice = ComboPaper.SelectedItem as Choice;
            return choice == null ? "letter" : choice.Id;
        }

        private string SelectedFormat()
        {
            Choice choice = ComboFormat.SelectedItem as Choice;
            return choice == null ? "single" : choice.Id;
        }

        private string SelectedSize()
        {
            Choice choice = ComboSize.SelectedItem as Choice;
            return choice == null ? "large" : choice.Id;
        }

        private string SelectedQuality()
        {
            Choice choice = ComboQuality.SelectedItem as Choice;
            return choice == null ? "standard" : choice.Id;
        }

        /// <summary>
        /// The id is parsed with the invariant culture and passed through
        /// BulletinImageDpi.Normalize; 300 is used when nothing is selected or the id cannot be
        /// parsed.
        /// </summary>
        private int SelectedDpi()
        {
            Choice choice = ComboDpi.SelectedItem as Choice;
            if (choice != null && int.TryParse(choice.Id, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
            {
                return BulletinImageDpi.Normalize(value);
            }

            return 300;
        }

        /// <summary>
        /// Stays silent when there is no cover file, the image cannot be read or has no size, or
        /// the image meets the chosen resolution for the paper and format. Otherwise it shows the
        /// effective resolution next to the chosen one.
        /// </summary>
        private void WarnIfCoverIsSoft()
        {
            if (string.IsNullOrWhiteSpace(_coverPath) || !File.Exists(_coverPath))
            {
                return;
            }

            if (!MediaImagePrep.TryPrepare(_coverPath, out PreparedMediaImage image, out _) || image.Width <= 0 || image.Height <= 0)
            {
                return;
            }

            int dpi = SelectedDpi();
            if (BulletinImageDpi.Meets(image.Width, image.Height, SelectedPaper(), SelectedFormat(), dpi))
            {
                return;
            }

            int actual = BulletinImageDpi.EffectiveDpi(image.Width, image.Height, SelectedPaper(), SelectedFormat());
            OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_DpiLow"), actual, dpi), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Selects the first item whose id matches ordinally; an unknown id leaves the selection as
        /// it was. A changed index raises SelectedIndexChanged, so callers that must not trigger
        /// handlers set _loading around it.
        /// </summary>
        private static void SelectChoice(ComboBox combo, string id)
        {
            for (int i = 0; i < combo.Items.Count; i++)
            {
                if (combo.Items[i] is Choice choice && string.Equals(choice.Id, id, StringComparison.Ordinal))
                {
                    combo.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// The sermon title wins when present; otherwise the church name, or an empty string.
        /// </summary>
        private string CoverTopic()
        {
            if (!string.IsNullOrWhiteSpace(_content.SermonTitle))
            {
                return _content.SermonTitle;
            }

            return _content.ChurchName ?? string.Empty;
        }

        /// <summary>
        /// Uses the picker's direct file path when it exists on disk. Otherwise it looks up a
        /// positive media id in the library. A failed lookup or a missing file gives an empty
        /// string, which means no cover.
        /// </summary>
        private static string CoverFile(SlideImageResult result)
        {
            if (!string.IsNullOrWhiteSpace(result.Location) && File.Exists(result.Location))
            {
                return result.Location;
            }

            if (result.MediaId is int id && id > 0)
            {
                try
                {
                    MediaItem item = MediaLibraryDatabase.Instance.Get(id);
                    if (item != null && !string.IsNullOrWhiteSpace(item.StorageLocation) && File.Exists(item.StorageLocation))
                    {
                        return item.StorageLocation;
                    }
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Checked again at each editing action, not only when the controls are enabled.
        /// </summary>
        private static bool CanEdit()
        {
            return Security.UserContext.CanUpdate("Bulletin");
        }

        /// <summary>
        /// Preview, Print, Help, Close, the archive button and the date picker stay enabled, so a
        /// read-only user can still pick a date and preview or print it.
        /// </summary>
        private void ApplyAuthority()
        {
            bool edit = CanEdit();
            ButtonSave.Enabled = edit;
            ButtonSaveDraft.Enabled = edit;
            ButtonOpenDraft.Enabled = edit;
            ButtonEmail.Enabled = edit;
            ButtonWord.Enabled = edit;
            ButtonTemplate.Enabled = edit;
            ButtonAddLine.Enabled = edit;
            ButtonRemoveLine.Enabled = edit;
            ButtonCover.Enabled = edit;
            ToggleOrder.Enabled = edit;
            ToggleScripture.Enabled = edit;
            ToggleSermon.Enabled = edit;
            TogglePrayers.Enabled = edit;
            ToggleAnnouncements.Enabled = edit;
            ComboPaper.Enabled = edit;
            ComboFormat.Enabled = edit;
            ComboDpi.Enabled = edit;
            ComboSize.Enabled = edit;
            ComboQuality.Enabled = edit;
            ComboAddSection.Enabled = edit;
            TextAddLine.Enabled = edit;
        }

        /// <summary>
        /// Captures the settings and hand-added lines, with the date in invariant yyyy-MM-dd form.
        /// The order of service and the fetched data are not saved; they are read again for the
        /// date when the work is applied.
        /// </summary>
        private BulletinWork CaptureWork()
        {
            return new BulletinWork
            {
                ServiceDate = _serviceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                Paper = SelectedPaper(),
                Format = SelectedFormat(),
                ImageDpi = SelectedDpi(),
                CoverSize = SelectedSize(),
                CoverQuality = SelectedQuality(),
                CoverPath = _coverPath,
                IncludeOrder = ToggleOrder.Checked,
                IncludeScripture = ToggleScripture.Checked,
                IncludeSermon = ToggleSermon.Checked,
                IncludePrayers = TogglePrayers.Checked,
                IncludeAnnouncements = ToggleAnnouncements.Checked,
                ManualLines = _manual.Select(line => new BulletinManualLine { Section = line.Section, Text = line.Text }).ToList()
            };
        }

        private void ApplyWork(BulletinWork work)
        {
            if (work == null)
            {
                return;
            }

            // The changed handlers stay quiet while the controls are set; one refill follows at the end.
            _loading = true;
            // work.Date() converts the saved date back; DateChanged is skipped because _loading is
            // set.
            DateService.Value = work.Date();
            _serviceDate = DateService.Value.Date;
            // The saved paper and format are normalized before matching, so any stored value lands
            // on a listed choice or leaves the current one.
            SelectChoice(ComboPaper, BulletinPapers.Normalize(work.Paper));
            SelectChoice(ComboFormat, BulletinFormats.Normalize(work.Format));

            // A sheet saved before the 300 setting still opens - Normalize steps its old value onto a legal one.
            SelectChoice(ComboDpi, BulletinImageDpi.Normalize(work.ImageDpi).ToString(CultureInfo.InvariantCulture));
            // A sheet saved before the cover settings existed has no size or quality - Large and Standard
            // are what the old single cover button did, so those old sheets open unchanged.
            SelectChoice(ComboSize, string.IsNullOrWhiteSpace(work.CoverSize) ? "large" : work.CoverSize);
            SelectChoice(ComboQuality, string.IsNullOrWhiteSpace(work.CoverQuality) ? "standard" : work.CoverQuality);
            ToggleOrder.Checked = work.IncludeOrder;
            ToggleScripture.Checked = work.IncludeScripture;
            ToggleSermon.Checked = work.IncludeSermon;
            TogglePrayers.Checked = work.IncludePrayers;
            ToggleAnnouncements.Checked = work.IncludeAnnouncements;
            _coverPath = work.CoverPath ?? string.Empty;
            LabelCover.Text = string.IsNullOrWhiteSpace(_coverPath) || !File.Exists(_coverPath)
                ? Strings.Get("Bulletin_NoCover")
                : Path.GetFileName(_coverPath);
            // Only non-blank lines are restored; a null section becomes an empty string, which
            // TurnOn does not recognise.
            _manual.Clear();
            if (work.ManualLines != null)
            {
                foreach (BulletinManualLine line in work.ManualLines)
                {
                    if (line != null && !string.IsNullOrWhiteSpace(line.Text))
                    {
                        _manual.Add(new BulletinManualLine { Section = line.Section ?? string.Empty, Text = line.Text });
                    }
                }
            }

            _shrinkKey = string.Empty;
            _loading = false;
            // Refreshed by hand because the format combo changed while _loading suppressed the
            // rest of FormatChanged.
            LabelDuplex.Text = DuplexSentence(SelectedFormat());
            // One refill after all controls are set, followed by the resolution check for the
            // restored cover.
            FetchandFillInBulletinData();
            WarnIfCoverIsSoft();
        }

        /// <summary>
        /// Saves the PDF under the service date, writes the current settings beside it as a
        /// sidecar, and records it in the media library. A sidecar write failure is logged as info
        /// only, while an exception from SavePdf reaches the caller's message.
        /// </summary>
        private string ArchiveFinished(byte[] pdf, string dateLine)
        {
            string path = BulletinLibrary.SavePdf(_serviceDate, pdf);
            if (!BulletinWorkFile.Write(BulletinLibrary.SidecarPath(_serviceDate), CaptureWork()))
            {
                SimpleFileLogger.LogInfo("Could not write the bulletin sidecar for " + path);
            }

            RememberInLibrary(path, dateLine);
            return path;
        }

        /// <summary>
        /// The email window's render callback. It returns null when the user lacks edit rights or
        /// cancels the overflow question. Otherwise it writes the bytes to a uniquely named temp
        /// file and keeps them in _mailPdf for archiving after a successful send.
        /// </summary>
        private string PreparePdfForMail()
        {
            if (!CanEdit() || !TryPrepare(out BulletinContent content, out byte[] pdf))
            {
                return null;
            }

            // The same sheet the printer gets, written to a scratch file.
            string path = Path.Combine(Path.GetTempPath(), "lorlevel-bulletin-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(path, pdf);
            _mailPdf = pdf;
            return path;
        }

        /// <summary>
        /// Subject from the church name already read, or from the tenant when that is empty; a
        /// failure leaves the name empty.
        /// </summary>
        private string MailSubject()
        {
            string church = _content.ChurchName ?? string.Empty;
            if (church.Length == 0)
            {
                try
                {
                    church = ChurchTenantService.Instance.Current.ChurchName ?? string.Empty;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not read the church name for the bulletin email.", ex);
                }
            }

            return BulletinMail.Subject(church, _serviceDate);
        }

        /// <summary>
        /// With a settings sidecar, the archived sheet is restored exactly as saved.
        /// </summary>
        private void OpenArchived(DateTime date)
        {
            BulletinWork work = BulletinWorkFile.Read(BulletinLibrary.SidecarPath(date));
            if (work != null)
            {
                ApplyWork(work);
                return;
            }

            // No settings saved for that Sunday - the date is all that is known, so open a blank sheet for it.
            _loading = true;
            DateService.Value = date.Date;
            _serviceDate = date.Date;
            _coverPath = string.Empty;
            LabelCover.Text = Strings.Get("Bulletin_NoCover");
            _manual.Clear();
            _shrinkKey = string.Empty;
            _loading = false;
            FetchandFillInBulletinData();
        }

        /// <summary>
        /// Prints the stored file as it is, without rendering again. The sidecar's format picks the
        /// duplex setting, with single when there is no sidecar; a missing PDF shows its path in
        /// the failure message.
        /// </summary>
        private void PrintArchived(DateTime date)
        {
            string path = BulletinLibrary.FilePath(date);
            if (!File.Exists(path))
            {
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_PrintFailed"), path), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                byte[] pdf = File.ReadAllBytes(path);
                BulletinWork work = BulletinWorkFile.Read(BulletinLibrary.SidecarPath(date));
                string format = work?.Format ?? "single";
                PdfSheetPrint.ChoosePrinterAndPrint(this, pdf, DuplexSentence(format), DuplexOf(format));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not print the archived bulletin.", ex);
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_PrintFailed"), ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Edit rights only. Mails the archived PDF for the date without archiving again; a missing
        /// file shows its path.
        /// </summary>
        private void EmailArchived(DateTime date)
        {
            if (!CanEdit())
            {
                return;
            }

            string path = BulletinLibrary.FilePath(date);
            if (!File.Exists(path))
            {
                OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.Get("Bulletin_EmailFailed"), path), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string church = string.Empty;
            try
            {
                church = ChurchTenantService.Instance.Current.ChurchName ?? string.Empty;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not read the church name for the archived bulletin.", ex);
            }

            BulletinRecipientStore recipients;
            try
            {
                recipients = RecipientStore();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not open bulletin addresses.", ex);
                recipients = new BulletinRecipientStore(string.Empty);
            }

            // The archived file itself is the attachment - not a fresh render that might not match it.
            using (FormBulletinEmail compose = new FormBulletinEmail(
                () => File.Exists(path) ? path : null,
                BulletinMail.Subject(church, date),
                recipients))
            {
                OwnedDialog.ShowDialogInFront(this, compose);
            }
        }

        /// <summary>
        /// Drafts live in a per-tenant "&lt;id&gt;-drafts" folder under the data directory's
        /// bulletins folder.
        /// </summary>
        private static BulletinDraftStore DraftStore()
        {
            string id = ChurchTenantService.Instance.ActiveTenantId.ToString(CultureInfo.InvariantCulture);
            return new BulletinDraftStore(Path.Combine(LocalDatabaseSettings.DataDirectory, "bulletins", id + "-drafts"));
        }

        /// <summary>
        /// Bulletin addresses are kept in a per-tenant "&lt;id&gt;-recipients.json" file beside the
        /// drafts.
        /// </summary>
        private static BulletinRecipientStore RecipientStore()
        {
            string id = ChurchTenantService.Instance.ActiveTenantId.ToString(CultureInfo.InvariantCulture);
            return new BulletinRecipientStore(Path.Combine(LocalDatabaseSettings.DataDirectory, "bulletins", id + "-recipients.json"));
        }

        /// <summary>
        /// Steps forward one day at a time, at most six steps. A Wednesday gives the date four days
        /// later, and a Sunday returns itself.
        /// </summary>
        private static DateTime NextSunday(DateTime from)
        {
            DateTime day = from.Date;
            while (day.DayOfWeek != DayOfWeek.Sunday)
            {
                day = day.AddDays(1);
            }

            return day;
        }

        /// <summary>
        /// Carriage returns become line breaks before the split, so "  Potluck \r\nBring a dish"
        /// gives "Potluck". Null or blank text gives an empty string.
        /// </summary>
        private static string FirstLine(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            string[] lines = text.Replace("\r", "\n", StringComparison.Ordinal).Split('\n');
            return lines[0].Trim();
        }

        /// <summary>
        /// Input for the static GenerateBulletinPdf. Every string defaults to empty and both lists
        /// to new empty lists.
        /// </summary>
        public class BulletinData
        {
            public DateTime ServiceDate { get; set; }

            public string ChurchName { get; set; } = string.Empty;

            public string PastorName { get; set; } = string.Empty;

            public string Phone { get; set; } = string.Empty;

            public string Email { get; set; } = string.Empty;

            public string Website { get; set; } = string.Empty;

            public string Address { get; set; } = string.Empty;

            public string ChurchImagePath { get; set; } = string.Empty;

            public string SermonTitle { get; set; } = string.Empty;

            public string SermonScripture { get; set; } = string.Empty;

            public List<string> Events { get; set; } = new List<string>();

            public List<string> PrayerRequests { get; set; } = new List<string>();
        }

        /// <summary>
        /// A combo item: Id is the stable value saved and compared, and ToString returns the
        /// caption the ComboBox shows.
        /// </summary>
        private sealed class Choice
        {
            public Choice(string id, string text)
            {
                Id = id;
                Text = text;
            }

            public string Id { get; }

            public string Text { get; }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// Stored in each grid row's Tag. Added tells hand-added lines from application lines, and
        /// SectionId with Text identify the line to remove.
        /// </summary>
        private sealed class RowMark
        {
            public bool Added { get; init; }

            public string SectionId { get; init; } = string.Empty;

            public string Text { get; init; } = string.Empty;
        }
    }
}
