/*
 * A modal dialog shows the program's license terms or privacy policy in a read-only rich text box.
 * From the same dialog the user can open a third-party licenses PDF or a general help form. The
 * constructor builds the designer layout, widens it and adds a help button, then loads the license
 * terms. The two document buttons both go through ApplyDocument, which swaps the title and text,
 * flips which button is highlighted and scrolls to the top once the window handle exists. OnShown
 * does the first scroll.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// LorleVel™ licensing and privacy notices.
    /// </summary>
    public class FormLicenses : Form
    {
        private System.ComponentModel.IContainer components;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private PrineZo.UI.RockCardPanel CardDocument;
        private System.Windows.Forms.Label LabelDocumentTitle;
        private System.Windows.Forms.RichTextBox RichTextBoxDocument;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonLicenseTerms;
        private PrineZo.UI.RockPillButton ButtonPrivacyPolicy;
        private PrineZo.UI.RockPillButton ButtonThirdParty;
        private PrineZo.UI.RockPillButton ButtonClose;

        /// <summary>
        /// Callers use this static entry point rather than the constructor, passing the owner
        /// through to OwnedDialog.Show with a fresh instance.
        /// </summary>
        public static void Show(Form owner)
        {
            // The form is disposed as soon as OwnedDialog.Show returns, so it is never reused.
            using (var form = new FormLicenses())
            {
                OwnedDialog.Show(owner, form);
            }
        }

        public FormLicenses()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);

            RockMnemonic.Apply(this);
            // The form is widened from the designer's 920 to 1080 after InitializeComponent, so
            // the bottom bar has room for the extra help button.
            ClientSize = new Size(1080, ClientSize.Height);
            // Close moves from 748 to 904 and ends at 1064, which leaves the same 16 px right
            // margin as the 16 px left margin of the first button.
            ButtonClose.Location = new Point(904, 12);
            // At 772 to 892 the help button sits between the third-party button (ending at 720)
            // and Close, with a 12 px gap before Close.
            var helpButton = new RockPillButton
            {
                Name = "ButtonHelp",
                Text = Strings.Get("Vbs_ButtonHelp"),
                IsDanger = true,
                CenterText = true,
                Font = ButtonClose.Font,
                Location = new Point(772, 12),
                Size = new Size(120, 48),
            };
            LorleVelToolTips.Set(helpButton, "Licenses_ButtonClose_ToolTip", false);
            // The help form receives the fixed resource strings, not the title currently in
            // LabelDocumentTitle, so its text does not follow the selected document.
            helpButton.Click += (_, _) =>
                FormGeneralHelp.Show(
                    this,
                    Strings.Licenses_LabelPageTitle_Text,
                    Strings.Licenses_LabelDocumentTitle_Text);
            RockBottomBar.Controls.Add(helpButton);

            // This runs before the handle exists, so ApplyDocument skips its scroll and leaves it
            // to OnShown.
            ShowLicenseTerms();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Called after base.OnShown, when the form is visible and the box can normally take
            // focus.
            ScrollDocumentToTop();
        }

        private void ButtonLicenseTerms_Click(object sender, EventArgs e) => ShowLicenseTerms();

        private void ButtonPrivacyPolicy_Click(object sender, EventArgs e) => ShowPrivacyPolicy();

        private void ButtonThirdParty_Click(object sender, EventArgs e)
        {
            // The path is checked on every click, so a PDF that appears or disappears while the
            // dialog is open is noticed.
            var path = UserManualPdf.LicensesFullPath;
            // A missing PDF shows a message instead of opening the viewer.
            if (!File.Exists(path))
            {
                FormPromptResponse.Show("LorleVel™", "The third-party software licenses were not found.", "OK", false, string.Empty, string.Empty, true, string.Empty, false, this, false, false, "", "", "", "", false, false);
                return;
            }
            // The viewer is owned by this dialog, not by the form that opened it.
            FormPdfViewer.Show(this, path, "Third-party licenses");
        }

        /// <summary>
        /// Enter and Escape reach this too, because ButtonClose is both AcceptButton and
        /// CancelButton.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e) => Close();

        private void ShowLicenseTerms()
        {
            ApplyDocument(LorleVelLegalText.LicenseTermsPlain, "LorleVel™ License Terms", licenseTerms: true);
        }

        private void ShowPrivacyPolicy()
        {
            ApplyDocument(LorleVelLegalText.PrivacyPolicyPlain, "LorleVel™ Privacy Policy", licenseTerms: false);
        }

        private void ApplyDocument(string plain, string title, bool licenseTerms)
        {
            LabelDocumentTitle.Text = title;
            // An empty string shows this placeholder instead of a blank page.
            RichTextBoxDocument.Text = plain.Length > 0 ? plain : "This copy of the program does not include that document.";

            // The two flags are set as mirror images, so exactly one of the two document buttons
            // is highlighted at a time.
            ButtonLicenseTerms.IsPrimary = licenseTerms;
            ButtonLicenseTerms.IsLight = !licenseTerms;
            ButtonPrivacyPolicy.IsPrimary = !licenseTerms;
            ButtonPrivacyPolicy.IsLight = licenseTerms;

            // Before the handle exists there is nothing to scroll yet, so OnShown does the first
            // scroll instead.
            if (IsHandleCreated)
            {
                ScrollDocumentToTop();
            }
        }

        private void ScrollDocumentToTop()
        {
            // Focus would do nothing on a hidden or disabled box, so the caret is left where it
            // is.
            if (!RichTextBoxDocument.CanFocus)
            {
                return;
            }
            RichTextBoxDocument.Focus();
            // An empty selection at index 0 puts the caret before the first character, and
            // ScrollToCaret then brings the first line into view.
            RichTextBoxDocument.SelectionStart = 0;
            RichTextBoxDocument.SelectionLength = 0;
            RichTextBoxDocument.ScrollToCaret();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer layout is 920 by 640, with a 64 px header docked to the top and a 72 px
        /// button bar docked to the bottom. PanelBody is added to Controls first, so WinForms docks
        /// it last and it fills the space the two bars leave. Its card holds the title label docked
        /// to the top and the text box filling the rest.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new System.Windows.Forms.Label();
            LabelPageTitle = new System.Windows.Forms.Label();
            PanelBody = new System.Windows.Forms.Panel();
            CardDocument = new PrineZo.UI.RockCardPanel();
            LabelDocumentTitle = new System.Windows.Forms.Label();
            RichTextBoxDocument = new System.Windows.Forms.RichTextBox();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonLicenseTerms = new PrineZo.UI.RockPillButton();
            ButtonPrivacyPolicy = new PrineZo.UI.RockPillButton();
            ButtonThirdParty = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardDocument.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(920, 64);
            RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(240, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = PrineZo.Strings.Licenses_LabelBrand_Text;
            LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F);
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(270, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(630, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = PrineZo.Strings.Licenses_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Controls.Add(CardDocument);
            PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            PanelBody.Location = new System.Drawing.Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new System.Windows.Forms.Padding(12, 8, 12, 8);
            PanelBody.Size = new System.Drawing.Size(920, 504);
            PanelBody.TabIndex = 1;
            // 
            // CardDocument
            // 
            CardDocument.BackColor = PrineZo.UI.RockTheme.Card;
            CardDocument.Controls.Add(RichTextBoxDocument);
            CardDocument.Controls.Add(LabelDocumentTitle);
            CardDocument.Dock = System.Windows.Forms.DockStyle.Fill;
            CardDocument.Location = new System.Drawing.Point(12, 8);
            CardDocument.Name = "CardDocument";
            CardDocument.Padding = new System.Windows.Forms.Padding(16, 12, 16, 12);
            CardDocument.Size = new System.Drawing.Size(896, 488);
            CardDocument.TabIndex = 0;
            CardDocument.Title = "";
            // 
            // LabelDocumentTitle
            // 
            LabelDocumentTitle.BackColor = PrineZo.UI.RockTheme.Card;
            LabelDocumentTitle.Dock = System.Windows.Forms.DockStyle.Top;
            LabelDocumentTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            LabelDocumentTitle.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelDocumentTitle.Location = new System.Drawing.Point(16, 12);
            LabelDocumentTitle.Name = "LabelDocumentTitle";
            LabelDocumentTitle.Size = new System.Drawing.Size(864, 40);
            LabelDocumentTitle.TabIndex = 0;
            LabelDocumentTitle.Text = PrineZo.Strings.Licenses_LabelDocumentTitle_Text;
            LabelDocumentTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RichTextBoxDocument
            // 
            RichTextBoxDocument.BackColor = System.Drawing.Color.White;
            RichTextBoxDocument.BorderStyle = System.Windows.Forms.BorderStyle.None;
            RichTextBoxDocument.DetectUrls = true;
            RichTextBoxDocument.Dock = System.Windows.Forms.DockStyle.Fill;
            RichTextBoxDocument.Font = new System.Drawing.Font("Segoe UI", 14F);
            RichTextBoxDocument.ForeColor = PrineZo.UI.RockTheme.Label;
            RichTextBoxDocument.Location = new System.Drawing.Point(16, 52);
            RichTextBoxDocument.Name = "RichTextBoxDocument";
            RichTextBoxDocument.ReadOnly = true;
            RichTextBoxDocument.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            RichTextBoxDocument.Size = new System.Drawing.Size(864, 424);
            RichTextBoxDocument.TabIndex = 1;
            RichTextBoxDocument.Text = "";
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonLicenseTerms);
            RockBottomBar.Controls.Add(ButtonPrivacyPolicy);
            RockBottomBar.Controls.Add(ButtonThirdParty);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockBottomBar.Location = new System.Drawing.Point(0, 568);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(920, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonLicenseTerms
            // 
            ButtonLicenseTerms.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonLicenseTerms.CenterText = true;
            ButtonLicenseTerms.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonLicenseTerms.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonLicenseTerms.ForeColor = System.Drawing.Color.White;
            ButtonLicenseTerms.IsPrimary = true;
            ButtonLicenseTerms.Location = new System.Drawing.Point(16, 12);
            ButtonLicenseTerms.Name = "ButtonLicenseTerms";
            ButtonLicenseTerms.Size = new System.Drawing.Size(200, 48);
            ButtonLicenseTerms.TabIndex = 0;
            ButtonLicenseTerms.Text = PrineZo.Strings.Licenses_ButtonLicenseTerms_Text;
            ButtonLicenseTerms.UseVisualStyleBackColor = false;
            ButtonLicenseTerms.Click += ButtonLicenseTerms_Click;
            // 
            // ButtonPrivacyPolicy
            // 
            ButtonPrivacyPolicy.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonPrivacyPolicy.CenterText = true;
            ButtonPrivacyPolicy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonPrivacyPolicy.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonPrivacyPolicy.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonPrivacyPolicy.IsLight = true;
            ButtonPrivacyPolicy.Location = new System.Drawing.Point(228, 12);
            ButtonPrivacyPolicy.Name = "ButtonPrivacyPolicy";
            ButtonPrivacyPolicy.Size = new System.Drawing.Size(200, 48);
            ButtonPrivacyPolicy.TabIndex = 1;
            ButtonPrivacyPolicy.Text = PrineZo.Strings.Licenses_ButtonPrivacyPolicy_Text;
            ButtonPrivacyPolicy.UseVisualStyleBackColor = false;
            ButtonPrivacyPolicy.Click += ButtonPrivacyPolicy_Click;
            // 
            // ButtonThirdParty
            // 
            ButtonThirdParty.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonThirdParty.CenterText = true;
            ButtonThirdParty.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonThirdParty.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonThirdParty.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonThirdParty.IsLight = true;
            ButtonThirdParty.Location = new System.Drawing.Point(440, 12);
            ButtonThirdParty.Name = "ButtonThirdParty";
            ButtonThirdParty.Size = new System.Drawing.Size(280, 48);
            ButtonThirdParty.TabIndex = 2;
            ButtonThirdParty.Text = PrineZo.Strings.Licenses_ButtonThirdParty_Text;
            ButtonThirdParty.UseVisualStyleBackColor = false;
            ButtonThirdParty.Click += ButtonThirdParty_Click;
            // 
            // ButtonClose
            // 
            ButtonClose.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            ButtonClose.ForeColor = System.Drawing.Color.White;
            ButtonClose.IsPrimary = true;
            ButtonClose.Location = new System.Drawing.Point(748, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new System.Drawing.Size(160, 48);
            ButtonClose.TabIndex = 3;
            ButtonClose.Text = PrineZo.Strings.Licenses_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // FormLicenses
            // 
            AcceptButton = ButtonClose;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = PrineZo.UI.RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new System.Drawing.Size(920, 640);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            Font = new System.Drawing.Font("Segoe UI", 12F);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormLicenses";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = PrineZo.Strings.Licenses_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardDocument.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
