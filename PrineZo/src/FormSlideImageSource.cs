/*
 * A modal dialog that turns one button click into a SlideImageRequest, built from the seed plus
 * the chosen source, and keeps whatever SlideImageSlotService.Fill returns as its result. Callers
 * normally use the static Show, which opens the dialog in front of its owner and returns Result
 * once it closes. Each applied source overwrites the previous result, so the last one before
 * closing wins. Cancelled pickers leave the result untouched, and closing without any pick returns
 * a default SlideImageResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Lets the user pick one of five image sources for a slide (library,
    /// phone, web search, file, AI). Every source is filled through the same
    /// SlideImageSlotService, and the result is carried back to the caller.
    /// </summary>
    public class FormSlideImageSource : Form
    {
        /// <summary>
        /// Supplies every request field that the clicked source does not set. It is never null
        /// after the constructor, because a null seed is replaced by an empty request.
        /// </summary>
        private readonly SlideImageRequest _seed;
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockPillButton ButtonLibrary;
        private RockPillButton ButtonPhone;
        private RockPillButton ButtonUrl;
        private RockPillButton ButtonFile;
        private RockPillButton ButtonAi;
        private Label LabelPrompt;
        private TextBox TextBoxPrompt;
        private Label LabelResult;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;
        /// <summary>
        /// Starts as an empty result so Result is non-null even when nothing is picked. Only a
        /// completed Apply replaces it.
        /// </summary>
        private SlideImageResult _result = new SlideImageResult();

        public FormSlideImageSource(SlideImageRequest seed)
        {
            _seed = seed ?? new SlideImageRequest();
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Escape closes this form, the same as every other dialog in
            // the app.
            CancelButton = ButtonClose;
            Text = Strings.Get("SlideImageSource_Form_Text");
            TextBoxPrompt.Text = string.Empty;
        }

        public SlideImageResult Result { get { return _result; } }

        /// <summary>
        /// Blocks until the dialog closes, then reads Result before the using block disposes the
        /// form.
        /// </summary>
        public static SlideImageResult Show(Form owner, SlideImageRequest seed)
        {
            using (var dialog = new FormSlideImageSource(seed))
            {
                OwnedDialog.ShowDialogInFront(owner, dialog);
                return dialog.Result;
            }
        }

        /// <summary>
        /// This handler is async void because it handles an event. A null choice returns early and
        /// keeps the earlier result.
        /// </summary>
        private async void ButtonLibrary_Click(object sender, EventArgs e)
        {
            var chosen = await MediaLibraryOpen.ChooseAsync(this, ButtonLibrary);
            if (chosen == null)
            {
                return;
            }
            Apply("library", chosen.Id, string.Empty);
        }

        private void ButtonPhone_Click(object sender, EventArgs e)
        {
            // Apply runs after the phone dialog closes whatever happened inside it, and it passes
            // no media id.
            FormMediaPhone.Show(this);
            Apply("phone", null, string.Empty);
        }

        private void ButtonUrl_Click(object sender, EventArgs e)
        {
            var mediaId = FormMediaWebSearch.Show(this);
            // A zero or negative id counts as no pick; for example, 0 returns without changing the
            // result.
            if (mediaId <= 0)
            {
                return;
            }
            Apply("url", mediaId, string.Empty);
        }

        private void ButtonFile_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog
            {
                Filter = "Pictures|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.tif;*.tiff;*.webp;*.heic;*.heif",
                CheckFileExists = true
            })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                // Preparation must succeed before anything is stored. On failure its message is
                // shown and the library is left unchanged.
                if (!MediaImagePrep.TryPrepare(dialog.FileName, out var prepared, out var prepError))
                {
                    OwnedDialog.ShowMessage(this, prepError, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                try
                {
                    // Stores the prepared image with the localized tag and the literal "File". The
                    // new id and the original file path then go to Apply.
                    var mediaId = MediaLibraryDatabase.Instance.Add(
                        prepared, "Photo", null, string.Empty,
                        new[] { Strings.Get("SlideImageSource_Tag") }, "File", null);
                    Apply("file", mediaId, dialog.FileName);
                }
                catch (Exception ex)
                {
                    // A failure from either the add or the fill is shown as a message. Because
                    // _result is assigned only after Fill returns, the earlier result stays in
                    // place.
                    OwnedDialog.ShowMessage(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        // "AI" has no picker dialog of its own: the church's prompt rules
        // file is loaded and the rest is filled the same way every other
        // source is.
        private void ButtonAi_Click(object sender, EventArgs e)
        {
            var rules = MediaAiPromptRulesFile.Load(ChurchId());
            Apply("ai", null, string.Empty, rules);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, Text, Strings.Get("SlideImageSource_Help"), "Media Library", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Apply(string source, int? mediaId, string location, MediaAiPromptChurch rules = null)
        {
            // Builds a fresh request on each call. Source, media id, location and rules come from
            // the click, and every other field is copied from the seed, so values from earlier
            // sources never carry over. Fill's second argument is passed as null.
            _result = SlideImageSlotService.Fill(new SlideImageRequest
            {
                Source = source,
                DeckType = _seed.DeckType,
                Placement = _seed.Placement,
                Topic = _seed.Topic,
                Points = _seed.Points,
                MediaId = mediaId,
                Location = location,
                SlideOverride = _seed.SlideOverride,
                Rules = rules,
                Aspect = _seed.Aspect
            }, null);
            // Clears the box unless the result reports that a prompt was used, so a prompt from an
            // earlier AI pick does not linger.
            TextBoxPrompt.Text = _result.PromptUsed ? _result.Prompt : string.Empty;
            LabelResult.Text = _result.Warning;
        }

        // Falls back to tenant 1 when no tenant is active or the lookup fails.
        private static int ChurchId()
        {
            try
            {
                var id = ChurchTenantService.Instance.ActiveTenantId;
                return id > 0 ? id : 1;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// Disposes the designer container only on explicit disposal, then lets the base form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a fixed 760x520 dialog with a docked header and bottom bar and a body that
        /// fills the rest. The five 340x48 source buttons sit in two columns. Layout stays
        /// suspended while controls are added, so docking is resolved once at ResumeLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.RockHeaderBar = new RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            this.ButtonLibrary = new RockPillButton();
            this.ButtonPhone = new RockPillButton();
            this.ButtonUrl = new RockPillButton();
            this.ButtonFile = new RockPillButton();
            this.ButtonAi = new RockPillButton();
            this.LabelPrompt = new Label();
            this.TextBoxPrompt = new TextBox();
            this.LabelResult = new Label();
            this.RockBottomBar = new RockBottomBar();
            this.ButtonHelp = new RockPillButton();
            this.ButtonClose = new RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(760, 64);
            //
            // LabelBrand
            //
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16f);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(220, 32);
            this.LabelBrand.Text = Strings.Get("SlideImageSource_Brand");
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 18f);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(490, 36);
            this.LabelPageTitle.Text = Strings.Get("SlideImageSource_LabelPageTitle_Text");
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.ButtonLibrary);
            this.PanelBody.Controls.Add(this.ButtonPhone);
            this.PanelBody.Controls.Add(this.ButtonUrl);
            this.PanelBody.Controls.Add(this.ButtonFile);
            this.PanelBody.Controls.Add(this.ButtonAi);
            this.PanelBody.Controls.Add(this.LabelPrompt);
            this.PanelBody.Controls.Add(this.TextBoxPrompt);
            this.PanelBody.Controls.Add(this.LabelResult);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Name = "PanelBody";
            //
            // ButtonLibrary
            //
            this.ButtonLibrary.CenterText = true;
            this.ButtonLibrary.Font = new Font("Segoe UI Semibold", 13f);
            this.ButtonLibrary.IsPrimary = true;
            this.ButtonLibrary.Location = new Point(24, 16);
            this.ButtonLibrary.Name = "ButtonLibrary";
            this.ButtonLibrary.Size = new Size(340, 48);
            this.ButtonLibrary.Text = Strings.Get("SlideImageSource_ButtonLibrary_Text");
            this.ButtonLibrary.Click += new EventHandler(this.ButtonLibrary_Click);
            //
            // ButtonPhone
            //
            this.ButtonPhone.CenterText = true;
            this.ButtonPhone.Font = new Font("Segoe UI Semibold", 13f);
            this.ButtonPhone.Location = new Point(380, 16);
            this.ButtonPhone.Name = "ButtonPhone";
            this.ButtonPhone.Size = new Size(340, 48);
            this.ButtonPhone.Text = Strings.Get("SlideImageSource_ButtonPhone_Text");
            this.ButtonPhone.Click += new EventHandler(this.ButtonPhone_Click);
            //
            // ButtonUrl
            //
            this.ButtonUrl.CenterText = true;
            this.ButtonUrl.Font = new Font("Segoe UI Semibold", 13f);
            this.ButtonUrl.Location = new Point(24, 76);
            this.ButtonUrl.Name = "ButtonUrl";
            this.ButtonUrl.Size = new Size(340, 48);
            this.ButtonUrl.Text = Strings.Get("SlideImageSource_ButtonUrl_Text");
            this.ButtonUrl.Click += new EventHandler(this.ButtonUrl_Click);
            //
            // ButtonFile
            //
            this.ButtonFile.CenterText = true;
            this.ButtonFile.Font = new Font("Segoe UI Semibold", 13f);
            this.ButtonFile.Location = new Point(380, 76);
            this.ButtonFile.Name = "ButtonFile";
            this.ButtonFile.Size = new Size(340, 48);
            this.ButtonFile.Text = Strings.Get("SlideImageSource_ButtonFile_Text");
            this.ButtonFile.Click += new EventHandler(this.ButtonFile_Click);
            //
            // ButtonAi
            //
            this.ButtonAi.CenterText = true;
            this.ButtonAi.Font = new Font("Segoe UI Semibold", 13f);
            this.ButtonAi.Location = new Point(24, 136);
            this.ButtonAi.Name = "ButtonAi";
            this.ButtonAi.Size = new Size(340, 48);
            this.ButtonAi.Text = Strings.Get("SlideImageSource_ButtonAi_Text");
            this.ButtonAi.Click += new EventHandler(this.ButtonAi_Click);
            //
            // LabelPrompt
            //
            this.LabelPrompt.Font = new Font("Segoe UI", 12f);
            this.LabelPrompt.ForeColor = RockTheme.Label;
            this.LabelPrompt.Location = new Point(24, 196);
            this.LabelPrompt.Name = "LabelPrompt";
            this.LabelPrompt.Size = new Size(700, 24);
            this.LabelPrompt.Text = Strings.Get("SlideImageSource_LabelPrompt_Text");
            //
            // TextBoxPrompt
            //
            this.TextBoxPrompt.Font = new Font("Segoe UI", 11f);
            this.TextBoxPrompt.Location = new Point(24, 224);
            this.TextBoxPrompt.Multiline = true;
            this.TextBoxPrompt.Name = "TextBoxPrompt";
            this.TextBoxPrompt.ReadOnly = true;
            this.TextBoxPrompt.Size = new Size(700, 120);
            //
            // LabelResult
            //
            this.LabelResult.Font = new Font("Segoe UI", 12f);
            this.LabelResult.ForeColor = RockTheme.Label;
            this.LabelResult.Location = new Point(24, 352);
            this.LabelResult.Name = "LabelResult";
            this.LabelResult.Size = new Size(700, 48);
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(760, 72);
            //
            // ButtonHelp
            //
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.Font = new Font("Segoe UI Semibold", 15f);
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new Point(468, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new Size(120, 48);
            this.ButtonHelp.Text = Strings.Get("SlideImageSource_ButtonHelp_Text");
            this.ButtonHelp.Click += new EventHandler(this.ButtonHelp_Click);
            //
            // ButtonClose
            //
            this.ButtonClose.CenterText = true;
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 15f);
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new Point(600, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(140, 48);
            this.ButtonClose.Text = Strings.Get("SlideImageSource_ButtonClose_Text");
            this.ButtonClose.Click += new EventHandler(this.ButtonClose_Click);
            //
            // FormSlideImageSource
            //
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.ClientSize = new Size(760, 520);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSlideImageSource";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.Get("SlideImageSource_Form_Text");
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
