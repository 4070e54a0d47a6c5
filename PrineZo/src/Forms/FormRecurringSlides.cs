/*
 * Lets a person pick one of six recurring announcement slides, see it as the deck build reads it,
 * and change the names on it or the church-contact screenshot. Each slide is read through the
 * delegate passed in. The key list and the combo items share one order, so a combo index picks a
 * notes key. Each successful save writes to the slide notes store and then calls ShowSlide, which
 * reads the slide again. The church-contact slide is shown as a generated picture with its website
 * and phone; the others show as a list of name lines with a text preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// Recurring Slides (Announcements): shows each recurring slide as the deck build reads it,
    /// corrects a name on it (saved in announcement_slide_notes under the slide's key and the
    /// line's key) and sets the church-contact slide's screenshot.
    /// </summary>
    public class FormRecurringSlides : Form
    {
        /// <summary>
        /// Called on every ShowSlide; a null result is treated as an empty slide.
        /// </summary>
        private readonly Func<string, RecurringSlideContent> _read;
        /// <summary>
        /// Holds the last reading; list box indexes map straight into its Lines.
        /// </summary>
        private RecurringSlideContent _content = new RecurringSlideContent();
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelSlide;
        private ComboBox ComboBoxSlide;
        private Label LabelPeriod;
        private ListBox ListBoxLines;
        private Label LabelName;
        private TextBox TextBoxName;
        private RockPillButton ButtonMic;
        private RockPillButton ButtonSaveName;
        private Label LabelWebsite;
        private Label LabelWebsiteValue;
        private Label LabelPhone;
        private Label LabelPhoneValue;
        private RockPillButton ButtonScreenshot;
        private Label LabelPreview;
        private PictureBox PictureBoxPreview;
        private TextBox TextBoxPreview;
        private Label LabelStatus;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;

        /// <summary>The slide keys in the order the list shows them.</summary>
        private static readonly string[] Keys =
        {
            AnnouncementSlideNotesDatabase.ChurchContact, AnnouncementSlideNotesDatabase.Deacon,
            AnnouncementSlideNotesDatabase.Nursery, AnnouncementSlideNotesDatabase.Security,
            AnnouncementSlideNotesDatabase.Trustees, AnnouncementSlideNotesDatabase.Staff
        };

        /// <param name="read">Builds one slide, by its notes key, as the deck build does.</param>
        public FormRecurringSlides(Func<string, RecurringSlideContent> read)
        {
            _read = read;
            InitializeComponent();
            LorleVelToolTips.Attach(this); RockMnemonic.Apply(this);
            // The six captions must stay in the same order as Keys. Trustees and staff use only
            // the first line of their multi-line caption strings.
            ComboBoxSlide.Items.AddRange(new object[]
            {
                Strings.Recurring_KindChurch, Strings.Recurring_KindDeacon, Strings.Recurring_KindNursery,
                Strings.Recurring_KindSecurity, Strings.Get("Gen_Ppt_Trustees").Split('\n')[0], Strings.Get("Gen_Ppt_Staff").Split('\n')[0]
            });
            // Setting the index fires the handler wired in InitializeComponent, so the first slide
            // is read and shown before the window opens.
            ComboBoxSlide.SelectedIndex = 0;
        }

        /// <summary>
        /// With no selection (-1), this falls back to the first key.
        /// </summary>
        private string SlideKey => Keys[Math.Max(0, ComboBoxSlide.SelectedIndex)];

        /// <summary>Reads the chosen slide again and shows its lines and preview.</summary>
        private void ShowSlide()
        {
            bool church = SlideKey == AnnouncementSlideNotesDatabase.ChurchContact;
            _content = _read(SlideKey) ?? new RecurringSlideContent();
            // An empty period blanks the label instead of formatting an empty value.
            LabelPeriod.Text = _content.Period.Length == 0 ? string.Empty : string.Format(Strings.Recurring_Period, _content.Period);
            // The selected line is remembered, so reading the slide again after a save keeps the
            // same line selected if it still exists.
            int selected = ListBoxLines.SelectedIndex;
            ListBoxLines.Items.Clear();
            // Each item shows the line's caption, or its name when the caption is empty, in Lines
            // order.
            ListBoxLines.Items.AddRange(_content.Lines.Select(line => (object)(line.Caption.Length == 0 ? line.Name : line.Caption)).ToArray());
            // Setting the index raises ListBoxLines_SelectedIndexChanged, which fills the name
            // box; with no lines, the box is cleared directly.
            if (selected >= 0 && selected < ListBoxLines.Items.Count) ListBoxLines.SelectedIndex = selected;
            else if (ListBoxLines.Items.Count > 0) ListBoxLines.SelectedIndex = 0;
            else TextBoxName.Text = string.Empty;
            TextBoxName.Enabled = ButtonMic.Enabled = ButtonSaveName.Enabled = ListBoxLines.Items.Count > 0;
            // The church-contact slide hides name editing and shows the website, phone and
            // screenshot instead. The two previews share one spot, and only one is visible.
            ListBoxLines.Visible = LabelName.Visible = TextBoxName.Visible = ButtonMic.Visible = ButtonSaveName.Visible = !church;
            LabelWebsite.Visible = LabelWebsiteValue.Visible = LabelPhone.Visible = LabelPhoneValue.Visible = ButtonScreenshot.Visible = church;
            // Callouts are matched by the current label text; a missing callout shows as empty.
            LabelWebsiteValue.Text = _content.Callouts.FirstOrDefault(c => c.Label == RecurringSlideLabels.Current.CalloutWebsite)?.Value ?? string.Empty;
            LabelPhoneValue.Text = _content.Callouts.FirstOrDefault(c => c.Label == RecurringSlideLabels.Current.CalloutPhone)?.Value ?? string.Empty;
            // Line breaks are normalised to the platform newline, so "a\nb" and "a\r\nb" both
            // become "a", Environment.NewLine, "b" and break in the multiline box.
            TextBoxPreview.Text = _content.Body.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            TextBoxPreview.Visible = !church;
            PictureBoxPreview.Visible = church;
            // The old picture is disposed on every read, so a non-church slide never keeps an
            // earlier picture.
            PictureBoxPreview.Image?.Dispose();
            PictureBoxPreview.Image = null;
            if (!church) return;
            // The church-contact slide is the generated picture: the saved screenshot with the
            // website and phone beside it.
            string screenshot = AnnouncementSlideNotesDatabase.Instance.Read(AnnouncementSlideNotesDatabase.ChurchContact)
                .GetValueOrDefault(AnnouncementSlideNotesDatabase.ScreenshotLine) ?? string.Empty;
            // A fresh temp name on each call keeps one rendering from colliding with another.
            string png = Path.Combine(Path.GetTempPath(), "LorleVelChurchContact-" + Guid.NewGuid().ToString("N") + ".png");
            if (ChurchContactArt.TryWrite(screenshot, _content, png))
            {
                // The bytes are read into memory first, so the temp file is not held open and can
                // be deleted right after.
                using (var stream = new MemoryStream(File.ReadAllBytes(png))) PictureBoxPreview.Image = new Bitmap(stream);
                File.Delete(png);
            }
            // An empty screenshot path also counts as missing.
            if (!File.Exists(screenshot)) LabelStatus.Text = Strings.Recurring_ScreenshotMissing;
        }

        private void ComboBoxSlide_SelectedIndexChanged(object sender, EventArgs e)
        {
            LabelStatus.Text = string.Empty;
            // Clearing the line selection first makes ShowSlide start a newly chosen slide at its
            // first line, not at the old index.
            ListBoxLines.SelectedIndex = -1;
            ShowSlide();
        }

        private void ListBoxLines_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list items were built in Lines order, so the index picks the matching line.
            if (ListBoxLines.SelectedIndex >= 0) TextBoxName.Text = _content.Lines[ListBoxLines.SelectedIndex].Name;
        }

        private void ButtonSaveName_Click(object sender, EventArgs e)
        {
            // A name that is empty after normalizing is rejected, as is a save with no line
            // chosen.
            string name = RecurringSlideRegistry.NormalizeName(TextBoxName.Text);
            if (ListBoxLines.SelectedIndex < 0 || name.Length == 0)
            {
                LabelStatus.Text = Strings.Recurring_NameRequired;
                return;
            }
            // The name is saved under the slide key and the line key. On success, the slide is
            // read again so the list and preview show the stored name, and the status is set after
            // that read. A failed save changes nothing on screen.
            if (AnnouncementSlideNotesDatabase.Instance.Save(SlideKey, _content.Lines[ListBoxLines.SelectedIndex].Key, name))
            {
                ShowSlide();
                LabelStatus.Text = Strings.Recurring_NameSaved;
            }
        }

        private void ButtonMic_Click(object sender, EventArgs e)
        {
            // The glyph goes back to ready only when the callback arrives.
            MicGlyph.ShowRecording(ButtonMic);
            DictationService.Tap(this, outcome =>
            {
                // The answer can come after the window has closed.
                if (IsDisposed) return;
                MicGlyph.ShowReady(ButtonMic);
                // Dictated text is trimmed and trailing full stops are dropped, so "Nursery team."
                // becomes "Nursery team". It is only put in the box; nothing is stored until
                // ButtonSaveName is pressed.
                if (!string.IsNullOrWhiteSpace(outcome.Text)) TextBoxName.Text = outcome.Text.Trim().TrimEnd('.');
                else if (!outcome.UserStopped && !outcome.Explained)
                    LabelStatus.Text = outcome.TimedOut ? Strings.Recurring_QuietMicTimeout : Strings.Recurring_QuietMic;
            }, Text);
        }

        private void ButtonScreenshot_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Pictures|*.png;*.jpg;*.jpeg;*.bmp;*.gif" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                // The chosen file's path is what gets stored, and then the slide is drawn again
                // with it.
                if (AnnouncementSlideNotesDatabase.Instance.Save(AnnouncementSlideNotesDatabase.ChurchContact, AnnouncementSlideNotesDatabase.ScreenshotLine, dialog.FileName))
                {
                    ShowSlide();
                    LabelStatus.Text = Strings.Recurring_ScreenshotSaved;
                }
            }
        }

        private void ButtonHelp_Click(object sender, EventArgs e) => FormGeneralHelp.Show(this, Text, Strings.Recurring_Help);

        private void ButtonClose_Click(object sender, EventArgs e) => Close();

        protected override void Dispose(bool disposing)
        {
            // The preview picture made in ShowSlide belongs to the form and is disposed with it.
            if (disposing) PictureBoxPreview?.Image?.Dispose();
            base.Dispose(disposing);
        }

        private static Label NewLabel(string name, string text, int x, int y, int width)
        {
            // Labels share one font and a 32-pixel height; only the name, text, position and width
            // vary.
            return new Label { Name = name, Text = text, Font = new Font("Segoe UI", 14F), Location = new Point(x, y), Size = new Size(width, 32) };
        }

        private static RockPillButton NewButton(string name, string text, int x, int y, int width)
        {
            // Buttons are 48 pixels tall and primary-styled; where needed, IsPrimary is turned off
            // afterwards.
            return new RockPillButton
            {
                Name = name, Text = text, CenterText = true, IsPrimary = true, FlatStyle = FlatStyle.Flat, UseVisualStyleBackColor = false,
                Font = new Font("Segoe UI Semibold", 15F), Location = new Point(x, y), Size = new Size(width, 48)
            };
        }

        /// <summary>
        /// Builds the layout in code: a header bar, a body panel and a bottom bar.
        /// PictureBoxPreview and TextBoxPreview share one rectangle, and ShowSlide shows one at a
        /// time. PanelBody is added before the two bars, so in WinForms dock order the bars take
        /// their edges first and the panel fills what remains. The handlers are wired here, before
        /// the constructor sets the first selection.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelSlide = NewLabel("LabelSlide", Strings.Recurring_LabelSlide_Text, 24, 20, 120);
            ComboBoxSlide = new ComboBox();
            LabelPeriod = NewLabel("LabelPeriod", string.Empty, 480, 20, 580);
            ListBoxLines = new ListBox();
            LabelName = NewLabel("LabelName", Strings.Recurring_LabelName_Text, 24, 380, 120);
            TextBoxName = new TextBox();
            ButtonMic = NewButton("ButtonMic", Strings.Recurring_ButtonMic_Text, 24, 424, 120);
            ButtonSaveName = NewButton("ButtonSaveName", Strings.Recurring_ButtonSaveName_Text, 160, 424, 240);
            LabelWebsite = NewLabel("LabelWebsite", Strings.Recurring_LabelWebsite_Text, 24, 500, 120);
            LabelWebsiteValue = NewLabel("LabelWebsiteValue", string.Empty, 160, 500, 330);
            LabelPhone = NewLabel("LabelPhone", Strings.Recurring_LabelPhone_Text, 24, 540, 120);
            LabelPhoneValue = NewLabel("LabelPhoneValue", string.Empty, 160, 540, 330);
            ButtonScreenshot = NewButton("ButtonScreenshot", Strings.Recurring_ButtonScreenshot_Text, 24, 584, 240);
            LabelPreview = NewLabel("LabelPreview", Strings.Recurring_LabelPreview_Text, 510, 64, 300);
            PictureBoxPreview = new PictureBox();
            TextBoxPreview = new TextBox();
            LabelStatus = NewLabel("LabelStatus", string.Empty, 24, 648, 1050);
            RockBottomBar = new RockBottomBar();
            ButtonHelp = NewButton("ButtonHelp", Strings.Recurring_ButtonHelp_Text, 800, 12, 120);
            ButtonClose = NewButton("ButtonClose", Strings.Recurring_ButtonClose_Text, 936, 12, 140);
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1100, 64);
            // 
            // LabelBrand
            // 
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.Recurring_LabelBrand_Text;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(820, 36);
            LabelPageTitle.Text = Strings.Recurring_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // ComboBoxSlide
            // 
            ComboBoxSlide.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxSlide.Font = new Font("Segoe UI", 14F);
            ComboBoxSlide.Location = new Point(160, 16);
            ComboBoxSlide.Name = "ComboBoxSlide";
            ComboBoxSlide.Size = new Size(300, 32);
            ComboBoxSlide.SelectedIndexChanged += ComboBoxSlide_SelectedIndexChanged;
            // 
            // ListBoxLines
            // 
            ListBoxLines.Font = new Font("Segoe UI", 13F);
            ListBoxLines.IntegralHeight = false;
            ListBoxLines.Location = new Point(24, 64);
            ListBoxLines.Name = "ListBoxLines";
            ListBoxLines.Size = new Size(460, 300);
            ListBoxLines.SelectedIndexChanged += ListBoxLines_SelectedIndexChanged;
            // 
            // TextBoxName
            // 
            TextBoxName.Font = new Font("Segoe UI", 14F);
            TextBoxName.Location = new Point(160, 376);
            TextBoxName.MaxLength = 200;
            TextBoxName.Name = "TextBoxName";
            TextBoxName.Size = new Size(324, 32);
            // 
            // ButtonMic, ButtonSaveName, ButtonScreenshot
            // 
            ButtonMic.AccessibleName = Strings.Recurring_ButtonMic_AccessibleName;
            ButtonMic.IsPrimary = false;
            MicGlyph.ShowReady(ButtonMic);
            ButtonMic.Click += ButtonMic_Click;
            ButtonSaveName.Click += ButtonSaveName_Click;
            ButtonScreenshot.Click += ButtonScreenshot_Click;
            // 
            // PictureBoxPreview
            // 
            PictureBoxPreview.BackColor = Color.White;
            PictureBoxPreview.Location = new Point(510, 100);
            PictureBoxPreview.Name = "PictureBoxPreview";
            PictureBoxPreview.Size = new Size(560, 315);
            PictureBoxPreview.SizeMode = PictureBoxSizeMode.Zoom;
            // 
            // TextBoxPreview
            // 
            TextBoxPreview.BackColor = Color.White;
            TextBoxPreview.Font = new Font("Segoe UI", 14F);
            TextBoxPreview.Location = new Point(510, 100);
            TextBoxPreview.Multiline = true;
            TextBoxPreview.Name = "TextBoxPreview";
            TextBoxPreview.ReadOnly = true;
            TextBoxPreview.ScrollBars = ScrollBars.Vertical;
            TextBoxPreview.Size = new Size(560, 315);
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.AddRange(new Control[]
            {
                LabelSlide, ComboBoxSlide, LabelPeriod, ListBoxLines, LabelName, TextBoxName, ButtonMic, ButtonSaveName,
                LabelWebsite, LabelWebsiteValue, LabelPhone, LabelPhoneValue, ButtonScreenshot, LabelPreview,
                PictureBoxPreview, TextBoxPreview, LabelStatus
            });
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Name = "PanelBody";
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1100, 72);
            // 
            // ButtonHelp, ButtonClose
            // 
            ButtonHelp.AccessibleName = Strings.Recurring_ButtonHelp_AccessibleName;
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.IsPrimary = false;
            ButtonHelp.Click += ButtonHelp_Click;
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // FormRecurringSlides
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(1100, 840);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormRecurringSlides";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Recurring_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
