/*
 * Runs a dialog for composing one month's newsletter. The user picks a month, edits a title and
 * body, and can start from a template or from pasted or imported Word or PDF text. From there the
 * user can preview, print or save a PDF with a calendar grid, email a test or the next batch of
 * the list, and publish the newsletter to or remove it from the website. `_sections` holds the
 * content and `_body` shows it; `ReadSectionsFromBody` folds edits back before saving, previewing
 * or publishing. `LoadMonth`, `SaveRecord` and `PostAsync` share `_editingId` and the two post
 * ids, and `RefreshCalendar` rebuilds `_grid` before each PDF. In sample mode the form shows
 * placeholder text, and its database, file, send and publish actions return early.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Newsletter;
using PrineZo.People;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    public sealed class FormNewsletterCompose : Form
    {
        /// <summary>
        /// True when the form is a screenshot sample. `LoadMonth`, print, save, send, publish,
        /// remove and the signup pages button then do nothing, `SaveRecord` reports success without
        /// saving, and `RefreshCalendar` builds an empty grid.
        /// </summary>
        private readonly bool _sample;
        private readonly ComboBox _month;
        private readonly CheckBox _marked;
        private readonly TextBox _title;
        private readonly TextBox _body;
        private readonly CheckBox _blog;
        private readonly CheckBox _page;
        private readonly TextBox _url;
        private readonly Label _urlLabel;
        private readonly Label _urlError;
        private readonly ComboBox _format;
        private readonly Label _calendarNote;
        private readonly RockPillButton _wallSettings;
        private readonly TextBox _preview;
        /// <summary>
        /// Overlay panel placed exactly over `_body`. `ToggleWrite` shows it, and it holds the
        /// paste box and the import and use buttons.
        /// </summary>
        private readonly Panel _write;
        private readonly TextBox _paste;
        /// <summary>
        /// Id of the stored record for the selected month, set by `LoadMonth` or a successful save.
        /// It is null when nothing is stored, and `SaveRecord` passes it on to decide whether a
        /// replace prompt is needed.
        /// </summary>
        private int? _editingId;
        /// <summary>
        /// Website post ids, where 0 means no post. They are copied into every saved record so a
        /// later publish or remove can target the same posts.
        /// </summary>
        private int _blogPostId;
        private int _pagePostId;
        /// <summary>
        /// Calendar grid rebuilt by `RefreshCalendar`; it stays null until the first refresh.
        /// </summary>
        private NewsletterMonthGrid _grid;
        /// <summary>
        /// Set by `RefreshCalendar`. `BuildPdf` refuses to build while it is false.
        /// </summary>
        private bool _calendarReady;
        /// <summary>
        /// Structured content of the newsletter. `_body` is a text rendering of it, and templates,
        /// pasted text, stored records and `ReadSectionsFromBody` each replace or update it.
        /// </summary>
        private List<NewsletterSection> _sections = new List<NewsletterSection>();

        public FormNewsletterCompose(bool sample = false)
        {
            PrineZo.UI.LorleVelToolTips.Attach(this);
            _sample = sample;
            Text = Strings.Get("Newsletter_Monthly_Form_Text");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1100, 640);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F);

            // The header, the bottom bar and the fill panel are docked. Their z-order, not the
            // order they are added in, decides who gets space first.
            RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 56 };
            header.Controls.Add(new Label { AutoSize = false, Location = new Point(16, 12), Size = new Size(180, 32), ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header, Font = new Font("Segoe UI Semibold", 16F), Text = Strings.Get("Newsletter_Brand") });
            header.Controls.Add(new Label { AutoSize = false, Location = new Point(210, 12), Size = new Size(860, 32), ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header, Font = new Font("Segoe UI Semibold", 16F), TextAlign = ContentAlignment.MiddleRight, Text = Strings.Get("Newsletter_Monthly_Form_Text") });
            Controls.Add(header);

            RockBottomBar bar = new RockBottomBar { Dock = DockStyle.Bottom, Height = 112 };
            // `Bar` returns the x for the next button. x is reset to 12 so the second five buttons
            // start a new row.
            int x = 12;
            x = Bar(bar, Strings.Get("Newsletter_ButtonPickTemplate"), x, PickTemplate);
            x = Bar(bar, Strings.Get("Newsletter_ButtonWrite"), x, ToggleWrite);
            x = Bar(bar, Strings.Get("Newsletter_ButtonPreview"), x, Preview);
            x = Bar(bar, Strings.Get("Newsletter_ButtonSendTest"), x, () => Send(true));
            x = Bar(bar, Strings.Get("Newsletter_ButtonSendList"), x, () => Send(false));
            x = 12;
            x = Bar(bar, Strings.Get("Newsletter_ButtonPrint"), x, PrintPdf, 1);
            x = Bar(bar, Strings.Get("Newsletter_ButtonSavePdf"), x, SavePdf, 1);
            x = Bar(bar, Strings.Get("Newsletter_ButtonPublish"), x, Publish, 1);
            x = Bar(bar, Strings.Get("Newsletter_ButtonRemove"), x, Remove, 1);
            Bar(bar, Strings.Get("Newsletter_ButtonClose"), x, Close, 1);
            Controls.Add(bar);

            Panel body = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = RockTheme.Page };
            Controls.Add(body);
            // Moving the fill panel to index 0 puts it on top of the z-order, so it docks last and
            // takes only the space left between the header and the bottom bar.
            Controls.SetChildIndex(body, 0);
            // Scrolls the panel back to the top once the form is first shown.
            Shown += delegate { body.AutoScrollPosition = Point.Empty; };

            _month = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(16, 36), Size = new Size(220, 32) };
            PrineZo.UI.LorleVelToolTips.Set(_month, "NewsletterCompose_Month_ToolTip");
            // The months are filled before `SelectedIndexChanged` is hooked, so picking the
            // default index does not call `LoadMonth`; the constructor calls it explicitly at the
            // end.
            FillMonths();
            _month.SelectedIndexChanged += delegate { LoadMonth(); };
            body.Controls.Add(Caption(Strings.Get("Newsletter_LabelMonth"), 16, 8));
            body.Controls.Add(_month);

            _marked = new CheckBox { AutoSize = true, Location = new Point(260, 38), Text = Strings.Get("Newsletter_CheckMonth"), Checked = true };
            PrineZo.UI.LorleVelToolTips.Set(_marked, "NewsletterCompose_Marked_ToolTip");
            body.Controls.Add(_marked);
            body.Controls.Add(Caption(Strings.Get("Newsletter_LabelTitle"), 16, 72));
            _title = new TextBox { Location = new Point(16, 98), Size = new Size(520, 28) };
            PrineZo.UI.LorleVelToolTips.Set(_title, "NewsletterCompose_Title_ToolTip");
            body.Controls.Add(_title);

            body.Controls.Add(Caption(Strings.Get("Newsletter_LabelBody"), 16, 132));
            _body = new TextBox { Location = new Point(16, 158), Size = new Size(640, 160), Multiline = true, ScrollBars = ScrollBars.Vertical };
            PrineZo.UI.LorleVelToolTips.Set(_body, "NewsletterCompose_Body_ToolTip");
            body.Controls.Add(_body);
            // Attaches the AI writing helper to the body text box, placed side by side and not
            // limited to SMS length.
            AiWritingBar.Attach(body, _body, new AiWritingTarget { SurfaceId = "newsletter-calendar", LimitToSms = () => false, Placement = AiWritingPlacement.SideBySide });

            _blog = new CheckBox { AutoSize = true, Location = new Point(680, 16), Text = Strings.Get("Newsletter_CheckBlog"), Checked = true };
            PrineZo.UI.LorleVelToolTips.Set(_blog, "NewsletterCompose_Blog_ToolTip");
            _page = new RockToggle { AutoSize = false, Location = new Point(680, 48), Size = new Size(390, 44), Font = new Font("Segoe UI Semibold", 14F), Text = Strings.Get("Newsletter_CheckUrl") };
            PrineZo.UI.LorleVelToolTips.Set(_page, "NewsletterCompose_Page_ToolTip");
            // Toggling the web page option shows or hides the URL fields through `ShowUrl`.
            _page.CheckedChanged += delegate { ShowUrl(); };
            _urlLabel = Caption(Strings.Get("Newsletter_LabelUrl"), 680, 80);
            _url = new TextBox { Location = new Point(680, 106), Size = new Size(390, 28) };
            PrineZo.UI.LorleVelToolTips.Set(_url, "NewsletterCompose_Url_ToolTip");
            _urlError = new Label { AutoSize = false, Location = new Point(680, 138), Size = new Size(390, 48), ForeColor = RockTheme.Danger };
            body.Controls.Add(_blog);
            body.Controls.Add(_page);
            body.Controls.Add(_urlLabel);
            body.Controls.Add(_url);
            body.Controls.Add(_urlError);

            body.Controls.Add(Caption(Strings.Get("Newsletter_LabelFormat"), 680, 190));
            _format = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(680, 216), Size = new Size(390, 32) };
            PrineZo.UI.LorleVelToolTips.Set(_format, "NewsletterCompose_Format_ToolTip");
            // The item order must match `SelectedFormat` and `FormatIndex`: 0 is both, 1 is HTML
            // only and 2 is PDF only.
            _format.Items.AddRange(new object[]
            {
                Strings.Get("Newsletter_FormatBoth"),
                Strings.Get("Newsletter_FormatHtml"),
                Strings.Get("Newsletter_FormatPdf")
            });
            // Restores the last format saved by `SaveRecord`.
            _format.SelectedIndex = FormatIndex(NewsletterDraftRules.ParseFormat(Properties.Settings.Default.NewsletterMailFormat));
            body.Controls.Add(_format);

            _calendarNote = new Label { AutoSize = false, Location = new Point(680, 260), Size = new Size(390, 72) };
            body.Controls.Add(_calendarNote);

            // Stays hidden until `RefreshCalendar` reports that the calendar could not be read.
            _wallSettings = new RockPillButton { Text = Strings.Get("Newsletter_ButtonWallSettings"), Location = new Point(680, 336), Size = new Size(280, 44), CenterText = true, Visible = false };
            _wallSettings.Click += delegate { OpenWallSettings(); };
            body.Controls.Add(_wallSettings);

            RockPillButton settings = new RockPillButton { Text = Strings.Get("Signup_ButtonOpen"), Location = new Point(680, 392), Size = new Size(220, 44), CenterText = true, IsLight = true };
            PrineZo.UI.LorleVelToolTips.Set(settings, "NewsletterCompose_SignupPages_ToolTip");
            settings.Click += delegate { if (_sample) return; OwnedDialog.Show(this, new FormSignupPages()); };
            body.Controls.Add(settings);

            _preview = new TextBox { Location = new Point(16, 330), Size = new Size(640, 150), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            PrineZo.UI.LorleVelToolTips.Set(_preview, "NewsletterCompose_Preview_ToolTip");
            body.Controls.Add(_preview);

            // Same location and size as `_body`, so when it is visible it covers the body editor.
            // `ToggleWrite` brings it to the front.
            _write = new Panel { Location = new Point(16, 158), Size = new Size(640, 160), Visible = false, BackColor = RockTheme.Page };
            _paste = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
            PrineZo.UI.LorleVelToolTips.Set(_paste, "NewsletterCompose_Paste_ToolTip");
            RockPillButton use = new RockPillButton { CenterText = true, Text = Strings.Get("Newsletter_UseThisText"), Dock = DockStyle.Bottom, Height = 36 };
            PrineZo.UI.LorleVelToolTips.Set(use, "NewsletterCompose_Use_ToolTip");
            use.Click += delegate { UsePaste(); };
            RockPillButton word = new RockPillButton { CenterText = true, Text = Strings.Get("Newsletter_ImportWord"), Dock = DockStyle.Bottom, Height = 36 };
            PrineZo.UI.LorleVelToolTips.Set(word, "NewsletterCompose_Word_ToolTip");
            word.Click += delegate { ImportFile(true); };
            RockPillButton pdf = new RockPillButton { CenterText = true, Text = Strings.Get("Newsletter_ImportPdf"), Dock = DockStyle.Bottom, Height = 36 };
            PrineZo.UI.LorleVelToolTips.Set(pdf, "NewsletterCompose_Pdf_ToolTip");
            pdf.Click += delegate { ImportFile(false); };
            // The fill text box takes whatever height is left after the three bottom-docked
            // buttons.
            _write.Controls.Add(_paste);
            _write.Controls.Add(use);
            _write.Controls.Add(word);
            _write.Controls.Add(pdf);
            body.Controls.Add(_write);

            // Starts from the monthly template in the current language, which also sets an empty
            // title from the selected month. `LoadMonth` then overwrites both if a record is
            // stored.
            ApplyTemplate(NewsletterCopy.Get(NewsletterTemplateKey.Monthly, NewsletterMerge.LanguageCode()));
            ShowUrl();
            // Sample mode skips the database and fills fixed placeholder text instead.
            if (!sample)
            {
                LoadMonth();
            }
            else
            {
                _title.Text = "November newsletter";
                _body.Text = "Dear friend,\r\n\r\nChurch news for the month.";
                _calendarNote.Text = Strings.Get("Newsletter_CalendarReady");
            }
        }

        public static void ShowSample(Form owner)
        {
            ScreenshotSampleWindow.Show(new FormNewsletterCompose(true), owner);
        }

        /// <summary>
        /// Offers 14 months, starting one month before the default. For a default month M the list
        /// runs from M−1 to M+12, and index 1 selects M itself.
        /// </summary>
        private void FillMonths()
        {
            DateTime start = NewsletterDraftRules.DefaultMonth(DateTime.Today).AddMonths(-1);
            for (int i = 0; i < 14; i++)
            {
                _month.Items.Add(start.AddMonths(i));
            }
            _month.FormatString = "MMMM yyyy";
            _month.FormattingEnabled = true;
            _month.SelectedIndex = 1;
        }

        private DateTime SelectedMonth()
        {
            // Falls back to the default month when nothing is selected.
            return _month.SelectedItem is DateTime value ? value : NewsletterDraftRules.DefaultMonth(DateTime.Today);
        }

        private void PickTemplate()
        {
            // The templates are built in the same order as the list items, so the OK handler can
            // index `templates` with `list.SelectedIndex`.
            IReadOnlyList<NewsletterTemplate> templates = NewsletterTemplateKey.All.Select(key => NewsletterCopy.Get(key, NewsletterMerge.LanguageCode())).ToList();
            using (Form pick = new Form { Text = Strings.Get("Newsletter_ButtonPickTemplate"), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(420, 320), MinimizeBox = false, MaximizeBox = false })
            using (ListBox list = new ListBox { Dock = DockStyle.Fill })
            using (RockPillButton ok = new RockPillButton { CenterText = true, Text = Strings.Get("Newsletter_ButtonPickTemplate"), Dock = DockStyle.Bottom, Height = 44 })
            {
                PrineZo.UI.LorleVelToolTips.Set(list, "NewsletterCompose_List_ToolTip");
                foreach (NewsletterTemplate template in templates)
                {
                    list.Items.Add(template.DisplayName);
                }
                if (list.Items.Count > 0)
                {
                    list.SelectedIndex = 0;
                }
                PrineZo.UI.LorleVelToolTips.Set(ok, "NewsletterCompose_Ok_ToolTip");
                // With no selection the dialog just closes, and the current content is kept.
                ok.Click += delegate
                {
                    if (list.SelectedIndex >= 0)
                    {
                        ApplyTemplate(templates[list.SelectedIndex]);
                    }
                    pick.Close();
                };
                pick.Controls.Add(list);
                pick.Controls.Add(ok);
                OwnedDialog.ShowDialogInFront(this, pick);
            }
        }

        private void ApplyTemplate(NewsletterTemplate template)
        {
            // Builds new section objects, so later edits to `_sections` leave the template's own
            // sections unchanged.
            _sections = template.Sections.Select(section => new NewsletterSection { Id = section.Id, Heading = section.Heading, Body = section.Body }).ToList();
            ShowSections();
            // The title is only filled when it is blank, so a typed or loaded title survives a
            // template change.
            if (string.IsNullOrWhiteSpace(_title.Text))
            {
                _title.Text = SelectedMonth().ToString("MMMM yyyy") + " newsletter";
            }
        }

        /// <summary>
        /// Renders each section as its heading line, then its body line, then a blank line,
        /// skipping a blank heading or body. For sections ("News","Hello") and ("","Bye") the text
        /// is "News", "Hello", "", "Bye", and the final `Trim` drops the trailing blank line.
        /// </summary>
        private void ShowSections()
        {
            StringBuilder text = new StringBuilder();
            foreach (NewsletterSection section in _sections)
            {
                if (!string.IsNullOrWhiteSpace(section.Heading))
                {
                    text.AppendLine(section.Heading);
                }
                if (!string.IsNullOrWhiteSpace(section.Body))
                {
                    text.AppendLine(section.Body);
                }
                text.AppendLine();
            }
            _body.Text = text.ToString().Trim();
        }

        /// <summary>
        /// The body text is not parsed back into sections. A single section without a heading is
        /// updated in place, keeping its Id. Anything else is replaced by one "body" section that
        /// holds the whole text, so the template headings from `ShowSections` stay only as plain
        /// lines inside it.
        /// </summary>
        private void ReadSectionsFromBody()
        {
            if (_sections.Count == 1 && string.IsNullOrWhiteSpace(_sections[0].Heading))
            {
                _sections[0].Body = _body.Text;
                return;
            }
            _sections = new List<NewsletterSection> { new NewsletterSection { Id = "body", Heading = string.Empty, Body = _body.Text } };
        }

        private void ToggleWrite()
        {
            // `BringToFront` keeps the overlay above `_body`, which shares its bounds.
            _write.Visible = !_write.Visible;
            _write.BringToFront();
        }

        /// <summary>
        /// Replaces all sections with a single section holding the cleaned paste text. The heading
        /// is left unset, and `ShowSections` skips it. The overlay is then hidden so the result
        /// shows in `_body`.
        /// </summary>
        private void UsePaste()
        {
            string text = NewsletterImport.FromPaste(_paste.Text);
            _sections = new List<NewsletterSection> { new NewsletterSection { Id = "body", Body = text } };
            ShowSections();
            _write.Visible = false;
        }

        /// <summary>
        /// Only fills the paste box; the user still presses the use button to move the text into
        /// the body. An extraction that yields empty text shows a message and leaves the paste box
        /// as it was.
        /// </summary>
        private void ImportFile(bool wordFile)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = wordFile ? "Word (*.docx)|*.docx" : "PDF (*.pdf)|*.pdf" })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                byte[] bytes = File.ReadAllBytes(dialog.FileName);
                string text = wordFile ? NewsletterImport.FromDocx(bytes) : NewsletterImport.FromPdf(bytes);
                if (text.Length == 0)
                {
                    Tell(Strings.Get("Newsletter_ImportEmpty"));
                    return;
                }
                _paste.Text = text;
            }
        }

        /// <summary>
        /// Loads the stored record for the selected month. If there is none, only the ids, the post
        /// checkboxes and the default URL are reset, and the title and body keep whatever they
        /// showed before.
        /// </summary>
        private void LoadMonth()
        {
            if (_sample)
            {
                return;
            }
            DateTime month = SelectedMonth();
            MonthlyNewsletterRecord record = PrineZoDatabase.Instance.ReadMonthlyNewsletter(month.Year, month.Month);
            if (record == null)
            {
                _editingId = null;
                _blogPostId = 0;
                _pagePostId = 0;
                _blog.Checked = true;
                _page.Checked = false;
                _url.Text = Properties.Settings.Default.NewsletterDefaultPageUrl ?? string.Empty;
                return;
            }
            // Remembering the record id and post ids makes the next save overwrite this record and
            // update its posts.
            _editingId = record.Id;
            _blogPostId = record.BlogPostId;
            _pagePostId = record.PagePostId;
            _title.Text = record.Title;
            _sections = record.Sections;
            ShowSections();
            _blog.Checked = record.PostToBlog;
            _page.Checked = record.PostToUrl;
            _url.Text = string.IsNullOrWhiteSpace(record.PageUrl) ? Properties.Settings.Default.NewsletterDefaultPageUrl ?? string.Empty : record.PageUrl;
            // A loaded record is treated as the month's newsletter, so the month checkbox is
            // forced back on.
            _marked.Checked = true;
            ShowUrl();
        }

        /// <summary>
        /// Folds the body edits into `_sections` and saves them as the selected month's record. It
        /// returns false when the user declines a replacement or the database returns no id, and
        /// the callers then stop.
        /// </summary>
        private bool SaveRecord()
        {
            if (_sample)
            {
                return true;
            }
            ReadSectionsFromBody();
            DateTime month = SelectedMonth();
            // The replace check runs only while the month checkbox is on. With it off the record
            // is saved without asking.
            if (_marked.Checked)
            {
                MonthlyNewsletterRecord existing = PrineZoDatabase.Instance.ReadMonthlyNewsletter(month.Year, month.Month);
                // Passes the stored record's id (null when none exists) and the id being edited;
                // the rule decides whether a prompt is needed.
                if (NewsletterDraftRules.NeedsReplaceConfirm(_marked.Checked, existing == null ? (int?)null : existing.Id, _editingId))
                {
                    string answer = PrineZoMain.Instance.PromptForResponse(Strings.Get("Newsletter_ReplaceTitle"), Strings.Get("Newsletter_ReplaceBody"), Strings.Get("Common_Yes"), false, string.Empty, Strings.Get("Common_No"), false, "", false);
                    // Any answer other than the exact Yes text, including a closed prompt, cancels
                    // the save.
                    if (!string.Equals(answer, Strings.Get("Common_Yes"), StringComparison.Ordinal))
                    {
                        return false;
                    }
                    // After a confirmed replace the stored record's post ids are adopted, so
                    // publishing later updates those posts.
                    _blogPostId = existing == null ? _blogPostId : existing.BlogPostId;
                    _pagePostId = existing == null ? _pagePostId : existing.PagePostId;
                }
            }
            NewsletterPublishChoice choice = Choice();
            // Shows any publish problem beside the URL field, but the save still goes ahead.
            ShowPublishBlock(NewsletterDraftRules.PublishBlock(choice, NewsletterSite.ChurchAddress()));
            MonthlyNewsletterRecord record = new MonthlyNewsletterRecord
            {
                Year = month.Year,
                Month = month.Month,
                Title = _title.Text.Trim(),
                Sections = _sections,
                PostToBlog = _blog.Checked,
                PostToUrl = _page.Checked,
                PageUrl = _url.Text.Trim(),
                BlogPostId = _blogPostId,
                PagePostId = _pagePostId
            };
            int id = PrineZoDatabase.Instance.SaveMonthlyNewsletter(record);
            // An id of zero or less counts as a failed save.
            if (id <= 0)
            {
                Tell(Strings.Get("Newsletter_NotSaved"));
                return false;
            }
            _editingId = id;
            // The mail format is remembered only after a successful save.
            Properties.Settings.Default.NewsletterMailFormat = NewsletterDraftRules.FormatSetting(SelectedFormat());
            Properties.Settings.Default.Save();
            return true;
        }

        private NewsletterPublishChoice Choice()
        {
            return new NewsletterPublishChoice { PostToBlog = _blog.Checked, PostToUrl = _page.Checked, PageUrl = _url.Text.Trim() };
        }

        /// <summary>
        /// `block` is a string key; it is resolved through `Strings`, and null or empty clears the
        /// message.
        /// </summary>
        private void ShowPublishBlock(string block)
        {
            _urlError.Text = string.IsNullOrEmpty(block) ? string.Empty : Strings.Get(block);
        }

        /// <summary>
        /// Hides the URL label and box when the web page option is off, and clears any URL error so
        /// it does not linger.
        /// </summary>
        private void ShowUrl()
        {
            bool on = _page.Checked;
            _url.Visible = on;
            _urlLabel.Visible = on;
            if (!on)
            {
                _urlError.Text = string.Empty;
            }
        }

        private void Preview()
        {
            ReadSectionsFromBody();
            RefreshCalendar();
            _preview.Text = NewsletterFrontFit.Fit(Plain(_sections)).Item1;
            if (_grid != null)
            {
                _preview.Text += "\r\n\r\n" + SelectedMonth().ToString("MMMM yyyy");
            }
        }

        /// <summary>
        /// In sample mode this marks the calendar ready and builds an empty grid. Otherwise it
        /// loads the month's events, shows either the ready note or the read message, and shows the
        /// wall settings button only when not ready. The grid is built in both cases.
        /// </summary>
        private void RefreshCalendar()
        {
            if (_sample)
            {
                _calendarReady = true;
                _grid = NewsletterMonthLayout.Build(SelectedMonth(), System.Array.Empty<NewsletterCalendarEvent>());
                return;
            }
            NewsletterGoogleRead read = NewsletterGoogleMonth.Load(SelectedMonth());
            _calendarReady = read.Ready;
            _calendarNote.Text = read.Ready ? Strings.Get("Newsletter_CalendarReady") : read.Message;
            _wallSettings.Visible = !read.Ready;
            _grid = NewsletterMonthLayout.Build(SelectedMonth(), read.Events);
        }

        /// <summary>
        /// Re-reads the calendar after the settings dialog returns, so the note and the button
        /// reflect any change.
        /// </summary>
        private void OpenWallSettings()
        {
            using (FormWallCalendarSettings settings = new FormWallCalendarSettings())
            {
                OwnedDialog.Show(this, settings);
                RefreshCalendar();
            }
        }

        /// <summary>
        /// Refreshes the calendar and shows the note as a message when it is not ready, returning
        /// null. It works from the current `_sections`, so body edits reach the PDF only after
        /// something has run `ReadSectionsFromBody`, as `SaveRecord` and `Preview` do.
        /// </summary>
        private byte[] BuildPdf()
        {
            RefreshCalendar();
            if (!_calendarReady || _grid == null)
            {
                Tell(_calendarNote.Text);
                return null;
            }
            var fit = NewsletterFrontFit.Fit(Plain(_sections));
            // Both values of the fitted tuple go to the PDF builder, together with the ministry
            // name, the title, the month and the grid.
            return NewsletterPdfBuilder.Build(Properties.Settings.Default.MinistryName, _title.Text, SelectedMonth(), fit.Item1, fit.Item2, _grid);
        }

        private void PrintPdf()
        {
            if (_sample)
            {
                return;
            }
            byte[] bytes = BuildPdf();
            if (bytes == null)
            {
                return;
            }
            // The temp file has a fixed name, so each print overwrites the previous file.
            string path = Path.Combine(Path.GetTempPath(), "lorlevel-newsletter.pdf");
            File.WriteAllBytes(path, bytes);
            try
            {
                // The shell "print" verb hands the file to whatever application is registered to
                // print PDFs. A start failure is logged and reported.
                System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true, Verb = "print" };
                System.Diagnostics.Process.Start(start);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Newsletter print did not start", ex);
                Tell(Strings.Get("Newsletter_PrintFailed"));
            }
        }

        private void SavePdf()
        {
            if (_sample)
            {
                return;
            }
            byte[] bytes = BuildPdf();
            if (bytes == null)
            {
                return;
            }
            // Writes the same bytes `BuildPdf` produced; cancelling the dialog discards them.
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "PDF (*.pdf)|*.pdf", FileName = "newsletter.pdf" })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                File.WriteAllBytes(dialog.FileName, bytes);
            }
        }

        /// <summary>
        /// Saves first and stops if the save is declined or fails. A PDF is built unless the format
        /// is HTML only. A missing PDF aborts only for PDF only; with both formats the mail goes
        /// out without an attachment.
        /// </summary>
        private async void Send(bool test)
        {
            if (_sample || !SaveRecord())
            {
                return;
            }
            RefreshCalendar();
            byte[] pdf = null;
            if (SelectedFormat() != NewsletterMailFormat.HtmlOnly)
            {
                pdf = BuildPdf();
                if (pdf == null && SelectedFormat() == NewsletterMailFormat.PdfOnly)
                {
                    return;
                }
            }
            List<PrineZo.Newsletter.NewsletterRecipient> people = new List<PrineZo.Newsletter.NewsletterRecipient>();
            // A test goes only to the signed-in user's own address and is never marked as sent.
            if (test)
            {
                CurrentUser user = UserContext.Current;
                if (user == null)
                {
                    Tell(Strings.Get("Newsletter_SignInFirst"));
                    return;
                }
                PeopleDatabase.Person owner = PeopleDatabase.Instance.GetPersonById(user.PersonId, false);
                if (!PersonOutreachRules.CanOptIn(owner.Email))
                {
                    Tell(Strings.Get("Newsletter_NeedEmail"));
                    return;
                }
                people.Add(new PrineZo.Newsletter.NewsletterRecipient { PersonId = owner.PersonId, Email = owner.Email.Trim(), FirstName = owner.FirstName ?? string.Empty });
            }
            else
            {
                DateTime month = SelectedMonth();
                // For the list, `NextBatch` gets every recipient plus the addresses already sent
                // this month. An empty batch means nobody is left.
                List<string> sent = PrineZoDatabase.Instance.NewsletterAlreadySent(month.Year, month.Month);
                IEnumerable<PrineZo.Newsletter.NewsletterRecipient> all = PeopleDatabase.Instance.ListNewsletterRecipients().Select(row => new PrineZo.Newsletter.NewsletterRecipient { PersonId = row.Item1, Email = row.Item2, FirstName = row.Item3, Token = row.Item4 });
                people.AddRange(NewsletterMailBody.NextBatch(all, sent));
                if (people.Count == 0)
                {
                    Tell(Strings.Get("Newsletter_NobodyLeft"));
                    return;
                }
            }
            string unsubscribe = NewsletterSite.UnsubscribeBase(ChurchTenantService.Instance.AnnouncementsApiUrl);
            int ok = 0;
            foreach (PrineZo.Newsletter.NewsletterRecipient person in people)
            {
                // Each mail is composed per person, so the merge fields and unsubscribe link are
                // personal. The third value of the result decides whether the PDF is attached.
                var mail = NewsletterMailBody.Compose(SelectedFormat(), Properties.Settings.Default.MinistryName, _title.Text, SelectedMonth(), _sections, _grid, person, unsubscribe);
                BrevoAttachment[] files = mail.Item3 && pdf != null ? new[] { new BrevoAttachment("newsletter.pdf", pdf) } : null;
                // `ConfigureAwait(true)` resumes on the UI thread, so the message boxes and
                // control reads after each send stay on the form's thread.
                BrevoSendResult result = await BrevoEmail.Instance.SendAsync(_title.Text, new[] { person.Email }, mail.Item1, mail.Item2, files, null, null, null, null, null, true, null).ConfigureAwait(true);
                // The first rejected send shows its detail and stops the loop. Earlier successes
                // are already recorded, so the next list run continues after them.
                if (!result.Accepted)
                {
                    Tell(result.Detail);
                    break;
                }
                ok++;
                if (!test)
                {
                    DateTime month = SelectedMonth();
                    // Each address is marked right after its mail is accepted, so
                    // `NewsletterAlreadySent` excludes it from later batches.
                    PrineZoDatabase.Instance.MarkNewsletterSent(month.Year, month.Month, person.Email);
                }
            }
            // Reports how many mails were accepted before any stop.
            Tell(string.Format(Strings.Get("Newsletter_SentCount"), ok));
        }

        /// <summary>
        /// Any publish block stops the action with a message. With neither the blog nor the page
        /// chosen, the record is only saved.
        /// </summary>
        private async void Publish()
        {
            if (_sample)
            {
                return;
            }
            string block = NewsletterDraftRules.PublishBlock(Choice(), NewsletterSite.ChurchAddress());
            ShowPublishBlock(block);
            if (block != null)
            {
                Tell(Strings.Get(block));
                return;
            }
            if (!_blog.Checked && !_page.Checked)
            {
                if (!SaveRecord())
                {
                    return;
                }
                Tell(Strings.Get("Newsletter_NothingPosted"));
                return;
            }
            // Folding in the body before `MentionsPrayer` means the check sees the current text.
            // The later `SaveRecord` folds it again, which is harmless because a single
            // headingless section is updated in place.
            ReadSectionsFromBody();
            // The prayer prompt appears only for blog posts whose sections `MentionsPrayer` flags,
            // and any answer but Yes cancels.
            if (_blog.Checked && NewsletterDraftRules.MentionsPrayer(_sections))
            {
                string answer = PrineZoMain.Instance.PromptForResponse(Strings.Get("Newsletter_PrayerTitle"), Strings.Get("Newsletter_PrayerBody"), Strings.Get("Common_Yes"), false, string.Empty, Strings.Get("Common_No"), false, "", false);
                if (!string.Equals(answer, Strings.Get("Common_Yes"), StringComparison.Ordinal))
                {
                    return;
                }
            }
            if (!SaveRecord())
            {
                return;
            }
            await PostAsync(false);
        }

        /// <summary>
        /// Saves before removing, so the stored post ids are current when they are passed to the
        /// publisher.
        /// </summary>
        private async void Remove()
        {
            if (_sample)
            {
                return;
            }
            if (!SaveRecord())
            {
                return;
            }
            await PostAsync(true);
        }

        /// <summary>
        /// Sends the current content to the website publisher, with a PDF only when publishing. On
        /// success it takes the new post ids, or zeros them after a removal; on failure the ids are
        /// kept. The record is saved again either way, and the publisher's message is shown.
        /// </summary>
        private async Task PostAsync(bool remove)
        {
            DateTime month = SelectedMonth();
            MonthlyNewsletterRecord record = new MonthlyNewsletterRecord { Year = month.Year, Month = month.Month, Title = _title.Text.Trim(), Sections = _sections, PostToBlog = _blog.Checked, PostToUrl = _page.Checked, PageUrl = _url.Text.Trim(), BlogPostId = _blogPostId, PagePostId = _pagePostId };
            // `BuildPdf` may return null, for example when the calendar is not ready, and that
            // null is passed on unchanged.
            byte[] pdf = remove ? null : BuildPdf();
            string html = NewsletterWebCopy.Html(_title.Text, _sections, null);
            NewsletterPublishResult result = await NewsletterWebsitePublisher.SendAsync(remove, record, html, pdf, Properties.Settings.Default.NewsletterPostAuthor, Properties.Settings.Default.NewsletterPostCategory).ConfigureAwait(true);
            if (remove && result.Ok)
            {
                _blogPostId = 0;
                _pagePostId = 0;
            }
            else if (result.Ok)
            {
                _blogPostId = result.BlogPostId;
                _pagePostId = result.PagePostId;
            }
            record.BlogPostId = _blogPostId;
            record.PagePostId = _pagePostId;
            PrineZoDatabase.Instance.SaveMonthlyNewsletter(record);
            Tell(result.Message);
        }

        /// <summary>
        /// Maps the combo index to a format. Index -1 or any other value falls to both.
        /// </summary>
        private NewsletterMailFormat SelectedFormat()
        {
            switch (_format.SelectedIndex)
            {
                case 1: return NewsletterMailFormat.HtmlOnly;
                case 2: return NewsletterMailFormat.PdfOnly;
                default: return NewsletterMailFormat.Both;
            }
        }

        /// <summary>
        /// Inverse of `SelectedFormat`, used to restore the saved setting into the combo.
        /// </summary>
        private static int FormatIndex(NewsletterMailFormat format)
        {
            switch (format)
            {
                case NewsletterMailFormat.HtmlOnly: return 1;
                case NewsletterMailFormat.PdfOnly: return 2;
                default: return 0;
            }
        }

        /// <summary>
        /// Builds the plain front text that is passed to the fitter, passing each heading and body
        /// through `PublicText`. Unlike `ShowSections`, a blank line follows only a body. Sections
        /// ("News","Hi") and ("Dates","") give "News", "Hi", "", "Dates" after trimming.
        /// </summary>
        private static string Plain(IEnumerable<NewsletterSection> sections)
        {
            StringBuilder text = new StringBuilder();
            foreach (NewsletterSection section in sections)
            {
                if (!string.IsNullOrWhiteSpace(section.Heading))
                {
                    text.AppendLine(NewsletterWebCopy.PublicText(section.Heading));
                }
                if (!string.IsNullOrWhiteSpace(section.Body))
                {
                    text.AppendLine(NewsletterWebCopy.PublicText(section.Body));
                    text.AppendLine();
                }
            }
            return text.ToString().Trim();
        }

        /// <summary>
        /// Blank messages are skipped, so an empty result detail or note shows nothing.
        /// </summary>
        private void Tell(string message)
        {
            if (!string.IsNullOrWhiteSpace(message))
            {
                OwnedDialog.ShowMessage(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private static Label Caption(string text, int left, int top)
        {
            return new Label { AutoSize = true, Location = new Point(left, top), Text = text };
        }

        /// <summary>
        /// Adds one 200-pixel-wide button at y 8 for row 0 or y 60 otherwise, and returns x plus
        /// 208 for the next one. Five buttons from 12 sit at 12, 220, 428, 636 and 844, with the
        /// last ending at 1044 inside the 1100-pixel form.
        /// </summary>
        private int Bar(Control bar, string text, int x, Action click, int row = 0)
        {
            RockPillButton button = new RockPillButton { Text = text, Location = new Point(x, row == 0 ? 8 : 60), Size = new Size(200, 44), CenterText = true, Font = new Font("Segoe UI Semibold", 9F) };
            PrineZo.UI.LorleVelToolTips.Set(button, "NewsletterCompose_Button_ToolTip");
            button.Click += delegate { click(); };
            bar.Controls.Add(button);
            return x + 208;
        }
    }
}
