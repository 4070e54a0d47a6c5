/*
 * Shows a modal help window for one screen, either as pages of a PDF topic found beside the app or
 * as composed text. The static Show builds the dialog and passes it to OwnedDialog, and
 * AddHelpButton adds a red button to any form that calls Show on each click. The main constructor
 * picks the manual section, looks for its PDF, builds the text from the language lookup plus
 * optional steps before and after it, and then shows exactly one of the PDF view or the text box.
 * The PDF is loaded later in OnLoad, and closing stops any speech first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    /// <summary>LorleVel™ Help — text instructions with optional Annunciate Help.
    /// When a built PDF topic matches the screen, the PDF pages are shown here.</summary>
    public class FormGeneralHelp : Form
    {
        /// <summary>
        /// Null when the section argument was null or blank, so UserManualPdf.OpenSection and
        /// HelpManualFigures can receive null.
        /// </summary>
        private readonly string _manualSection;
        /// <summary>
        /// Null when there is no section or no PDF was found; a non-empty value switches the dialog
        /// to PDF mode and is loaded in OnLoad.
        /// </summary>
        private readonly string _pdfPath;

        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardHelp;
        private LorleVelPdfView PdfView;
        private RichTextBox RichTextBoxHelp;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonAnnunciateHelp;
        private RockPillButton ButtonUserManual;
        private RockPillButton ButtonAskLorleVel;
        private RockPillButton ButtonCloseHelp;

        /// <summary>English-only placeholder shown when a screen has no dedicated steps yet.</summary>
        public const string FallbackText = "This screen does not have its own steps.\r\n\r\nUse the red help button on the main menu for an overview of LorleVel™. Close leaves this window. Annunciate Help reads the text aloud.";

        /// <summary>Help dialog for the current screen, read mostly from the built user-manual PDF topic.
        /// <paramref name="helpText"/> is the English fallback when no PDF topic exists for <paramref name="manualSection"/>.</summary>
        public static void Show(
            Form owner,
            string title,
            string helpText,
            string manualSection = null,
            string afterManual = null,
            string beforeManual = null)
        {
            // The using block disposes the dialog as soon as OwnedDialog.Show returns.
            using (FormGeneralHelp dlg = new FormGeneralHelp(title, helpText, manualSection, afterManual, beforeManual))
                OwnedDialog.Show(owner, dlg);
        }

        /// <summary>Red instant-open help button.</summary>
        public static void AddHelpButton(Form form, Point location, string title, string helpText,
            Size size = default(Size), string manualSection = null)
        {
            if (form == null) return;
            // A default Size of (0,0), or any non-positive width or height, falls back to 84×64.
            if (size.Width <= 0 || size.Height <= 0)
                size = new Size(84, 64);

            RockPillButton btn = new RockPillButton();
            btn.CenterText = true;
            btn.IsDanger = true;
            btn.ForeColor = RockTheme.Danger;
            btn.Location = location;
            btn.Name = "ButtonModuleHelp";
            btn.Size = size;
            btn.TabStop = false;
            btn.Text = "Help";
            LorleVelToolTips.Set(btn, "GeneralHelp_ButtonModuleHelp_ToolTip");
            // The delegate captures these arguments, so each click opens a new dialog with them;
            // afterManual and beforeManual are never passed from here.
            btn.Click += delegate { Show(form, title, helpText, manualSection); };
            form.Controls.Add(btn);
            // Keeps the button above controls the form already holds.
            btn.BringToFront();
        }

        /// <summary>
        /// Title "Help", FallbackText and no manual section, so this always opens in text mode.
        /// </summary>
        public FormGeneralHelp() : this("Help", FallbackText)
        {
        }

        /// <summary>Modal help card with fallback English text when no PDF topic matches.</summary>
        public FormGeneralHelp(string title, string helpText)
            : this(title, helpText, null)
        {
        }

        /// <summary>Modal help card, preferring the built user-manual PDF topic for <paramref name="manualSection"/>.</summary>
        public FormGeneralHelp(string title, string helpText, string manualSection)
            : this(title, helpText, manualSection, null)
        {
        }

        /// <summary><paramref name="afterManual"/> lets a screen append English-only steps after
        /// the manual topic. <paramref name="beforeManual"/> adds English-only prerequisite steps before
        /// the manual topic.</summary>
        public FormGeneralHelp(string title, string helpText, string manualSection, string afterManual, string beforeManual = null)
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // A null or blank title becomes "Help" and replaces the designer text in both the
            // caption and the header label.
            string safeTitle = string.IsNullOrWhiteSpace(title) ? "Help" : title;
            Text = safeTitle;
            LabelPageTitle.Text = safeTitle;

            // Match a built user-manual PDF topic when one exists.
            _manualSection = string.IsNullOrWhiteSpace(manualSection) ? null : manualSection;
            _pdfPath = _manualSection == null ? null : HelpTopicPdf.FindBesideApp(_manualSection);
            bool havePdf = !string.IsNullOrEmpty(_pdfPath);

            // When helpText is blank, FallbackText is the default handed to the lookup along with
            // the section, which may be null.
            string text = UserManualLanguage.TextFor(
                _manualSection,
                string.IsNullOrWhiteSpace(helpText) ? FallbackText : helpText);

            // Both sides are trimmed and joined by one blank line, e.g. " Plug in " and "\r\nStep
            // 1" give "Plug in\r\n\r\nStep 1".
            if (!string.IsNullOrWhiteSpace(beforeManual))
                text = beforeManual.Trim() + "\r\n\r\n" + text.TrimStart();

            if (!string.IsNullOrWhiteSpace(afterManual))
                text = text.TrimEnd() + "\r\n\r\n" + afterManual.Trim();

            // In PDF mode, text that is only whitespace is replaced with an empty string.
            if (havePdf && string.IsNullOrWhiteSpace(text))
                text = string.Empty;

            RichTextBoxHelp.Text = text;
            // When the topic exists as a PDF, it is shown here instead of the text.
            if (!havePdf)
                HelpManualFigures.Append(RichTextBoxHelp, _manualSection);
            // PdfView and the text box fill the same card area, so only one of them is visible.
            RichTextBoxHelp.Visible = !havePdf;
            PdfView.Visible = havePdf;
            // The text is kept even in PDF mode, so this button shows whenever the text is
            // non-blank, whichever view is showing.
            ButtonAnnunciateHelp.Visible = !string.IsNullOrWhiteSpace(text);
            HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxHelp);
        }

        private void ButtonAskLorleVel_Click(object sender, EventArgs e)
        {
            FormAskLorleVel.Show(this);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The PDF load starts here after the base load, not in the constructor.
            base.OnLoad(e);

            // Render the matched topic.
            if (!string.IsNullOrEmpty(_pdfPath)) PdfView.LoadAsync(_pdfPath);
        }

        /// <summary>
        /// Passes the text box contents, which hold the composed text even when the PDF view is on
        /// screen.
        /// </summary>
        private void ButtonAnnunciate_Click(object sender, EventArgs e)
        {
            // Whole help surface is spoken.
            HelpAnnunciator.Toggle(ButtonAnnunciateHelp, RichTextBoxHelp.Text);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // Speech is stopped before Close so reading does not continue after the dialog is
            // gone.
            FormVoiceSupport.Instance.StopSpeaking();
            Close();
        }

        private void ButtonUserManual_Click(object sender, EventArgs e)
        {
            UserManualPdf.OpenSection(_manualSection);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The close button is both AcceptButton and CancelButton, so Enter and Escape both run
        /// ButtonClose_Click.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardHelp = new RockCardPanel();
            PdfView = new LorleVelPdfView();
            RichTextBoxHelp = new RichTextBox();
            RockBottomBar = new RockBottomBar();
            ButtonAnnunciateHelp = new RockPillButton();
            ButtonUserManual = new RockPillButton();
            ButtonAskLorleVel = new RockPillButton();
            ButtonCloseHelp = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardHelp.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(920, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(200, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.GeneralHelp_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(240, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(660, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.GeneralHelp_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardHelp);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12, 8, 12, 8);
            PanelBody.Size = new Size(920, 424);
            PanelBody.TabIndex = 1;
            //
            // CardHelp
            //
            CardHelp.BackColor = RockTheme.Card;
            CardHelp.Controls.Add(PdfView);
            CardHelp.Controls.Add(RichTextBoxHelp);
            CardHelp.Dock = DockStyle.Fill;
            CardHelp.Location = new Point(12, 8);
            CardHelp.Name = "CardHelp";
            CardHelp.Padding = new Padding(16, 16, 16, 16);
            CardHelp.Size = new Size(896, 408);
            CardHelp.TabIndex = 0;
            CardHelp.Title = "";
            //
            // PdfView
            //
            PdfView.Dock = DockStyle.Fill;
            PdfView.Location = new Point(16, 16);
            PdfView.Name = "PdfView";
            PdfView.Size = new Size(864, 376);
            PdfView.TabIndex = 1;
            PdfView.Visible = false;
            //
            // RichTextBoxHelp
            //
            RichTextBoxHelp.BackColor = Color.White;
            RichTextBoxHelp.BorderStyle = BorderStyle.None;
            RichTextBoxHelp.Dock = DockStyle.Fill;
            RichTextBoxHelp.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            RichTextBoxHelp.ForeColor = RockTheme.Label;
            RichTextBoxHelp.Location = new Point(16, 16);
            RichTextBoxHelp.Name = "RichTextBoxHelp";
            RichTextBoxHelp.ReadOnly = true;
            RichTextBoxHelp.Size = new Size(864, 376);
            RichTextBoxHelp.TabIndex = 0;
            RichTextBoxHelp.TabStop = false;
            RichTextBoxHelp.Text = "";
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonAnnunciateHelp);
            RockBottomBar.Controls.Add(ButtonUserManual);
            RockBottomBar.Controls.Add(ButtonAskLorleVel);
            RockBottomBar.Controls.Add(ButtonCloseHelp);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(920, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonAnnunciateHelp
            //
            ButtonAnnunciateHelp.BackColor = RockTheme.Header;
            ButtonAnnunciateHelp.CenterText = true;
            ButtonAnnunciateHelp.FlatStyle = FlatStyle.Flat;
            ButtonAnnunciateHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAnnunciateHelp.ForeColor = RockTheme.Header;
            ButtonAnnunciateHelp.IsLight = true;
            ButtonAnnunciateHelp.Location = new Point(16, 12);
            ButtonAnnunciateHelp.Name = "ButtonAnnunciateHelp";
            ButtonAnnunciateHelp.Size = new Size(220, 48);
            ButtonAnnunciateHelp.TabIndex = 0;
            ButtonAnnunciateHelp.Text = Strings.GeneralHelp_ButtonAnnunciateHelp_Text;
            ButtonAnnunciateHelp.UseVisualStyleBackColor = false;
            ButtonAnnunciateHelp.Click += new EventHandler(ButtonAnnunciate_Click);
            //
            // ButtonUserManual
            //
            ButtonUserManual.BackColor = RockTheme.Header;
            ButtonUserManual.CenterText = true;
            ButtonUserManual.FlatStyle = FlatStyle.Flat;
            ButtonUserManual.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonUserManual.ForeColor = RockTheme.Header;
            ButtonUserManual.IsLight = true;
            ButtonUserManual.Location = new Point(252, 12);
            ButtonUserManual.Name = "ButtonUserManual";
            ButtonUserManual.Size = new Size(200, 48);
            ButtonUserManual.TabIndex = 1;
            ButtonUserManual.Text = Strings.GeneralHelp_ButtonUserManual_Text;
            ButtonUserManual.UseVisualStyleBackColor = false;
            ButtonUserManual.Click += new EventHandler(ButtonUserManual_Click);
            //
            // ButtonAskLorleVel
            //
            ButtonAskLorleVel.BackColor = RockTheme.Header;
            ButtonAskLorleVel.CenterText = true;
            ButtonAskLorleVel.FlatStyle = FlatStyle.Flat;
            ButtonAskLorleVel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAskLorleVel.ForeColor = RockTheme.Header;
            ButtonAskLorleVel.IsLight = true;
            ButtonAskLorleVel.Location = new Point(468, 12);
            ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            ButtonAskLorleVel.Size = new Size(220, 48);
            ButtonAskLorleVel.TabIndex = 3;
            ButtonAskLorleVel.Text = Strings.GeneralHelp_ButtonAskLorleVel_Text;
            ButtonAskLorleVel.UseVisualStyleBackColor = false;
            ButtonAskLorleVel.Visible = false;
            ButtonAskLorleVel.Click += new EventHandler(ButtonAskLorleVel_Click);
            //
            // ButtonCloseHelp
            //
            ButtonCloseHelp.BackColor = RockTheme.Header;
            ButtonCloseHelp.CenterText = true;
            ButtonCloseHelp.DialogResult = DialogResult.Cancel;
            ButtonCloseHelp.FlatStyle = FlatStyle.Flat;
            ButtonCloseHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonCloseHelp.ForeColor = Color.White;
            ButtonCloseHelp.IsPrimary = true;
            ButtonCloseHelp.Location = new Point(744, 12);
            ButtonCloseHelp.Name = "ButtonCloseHelp";
            ButtonCloseHelp.Size = new Size(160, 48);
            ButtonCloseHelp.TabIndex = 2;
            ButtonCloseHelp.Text = Strings.GeneralHelp_ButtonCloseHelp_Text;
            ButtonCloseHelp.UseVisualStyleBackColor = false;
            ButtonCloseHelp.Click += new EventHandler(ButtonClose_Click);
            //
            // FormGeneralHelp
            //
            AcceptButton = ButtonCloseHelp;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonCloseHelp;
            ClientSize = new Size(920, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormGeneralHelp";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.GeneralHelp_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardHelp.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
