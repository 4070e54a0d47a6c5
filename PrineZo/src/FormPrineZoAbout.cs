#nullable disable
using System;
using System.Drawing;
using System.Reflection;
using PrineZo.UI;
using System.Windows.Forms;

namespace PrineZo
{
    class FormPrineZoAbout : Form
    {
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardAbout;
        private PictureBox logoPictureBox;
        private Label labelProductName;
        private Label labelVersion;
        private Label labelCopyright;
        private TextBox textBoxDescription;
        private RockBottomBar RockBottomBar;
        private RockPillButton okButton;

        #region Construction

        public FormPrineZoAbout()
        {
            // InitializeComponent must run first, because the tooltip, mnemonic and text steps
            // below act on the controls it creates.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // The "File version:" prefix from VersionLines is swapped for the localized label; if
            // that text is not present, Replace leaves the lines unchanged.
            labelVersion.Text = AboutDialogText
                .VersionLines(PrineZoMain.Instance.GetSoftwareVersionInfo())
                .Replace("File version:", Strings.About_FileVersion);

            string supportNumber = PrineZoLicense.InstalledSupportNumber();
            // With no installed support number, the description keeps only its designer text.
            if (supportNumber.Length > 0)
            {
                // Two CRLF pairs leave a blank line between the description and the support line
                // in the multiline box.
                textBoxDescription.Text += "\r\n\r\n" + Strings.About_SupportNumber + " " + supportNumber;
            }
        }
        #endregion

        #region Assembly Attribute Accessors

        public string AssemblyTitle
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // An empty title counts as missing, so the name falls back to the file name of
                    // the code base, e.g. a code base ending in "PrineZo.exe" gives "PrineZo".
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string AssemblyDescription
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; base.Dispose handles the form's own
            // controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The header docks 64 px at the top and the bottom bar 72 px at the bottom, so the body
        /// fills the remaining 424 of the 560 client height, and DPI scaling from 96 resizes it
        /// all. The OK button is both the accept and cancel button, so Enter and Escape both close
        /// the dialog with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardAbout = new RockCardPanel();
            logoPictureBox = new PictureBox();
            labelProductName = new Label();
            labelVersion = new Label();
            labelCopyright = new Label();
            textBoxDescription = new TextBox();
            RockBottomBar = new RockBottomBar();
            okButton = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardAbout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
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
            RockHeaderBar.Size = new Size(860, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.About_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(590, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.About_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardAbout);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(860, 424);
            PanelBody.TabIndex = 1;
            //
            // CardAbout
            //
            CardAbout.BackColor = RockTheme.Card;
            CardAbout.Controls.Add(logoPictureBox);
            CardAbout.Controls.Add(labelProductName);
            CardAbout.Controls.Add(labelVersion);
            CardAbout.Controls.Add(labelCopyright);
            CardAbout.Controls.Add(textBoxDescription);
            CardAbout.Dock = DockStyle.Fill;
            CardAbout.Location = new Point(12, 12);
            CardAbout.Name = "CardAbout";
            CardAbout.Size = new Size(836, 400);
            CardAbout.TabIndex = 0;
            //
            // logoPictureBox
            //
            logoPictureBox.Image = PrineZo.Properties.Resources.LorleVelFullLogo;
            logoPictureBox.Location = new Point(16, 120);
            logoPictureBox.Name = "logoPictureBox";
            logoPictureBox.Size = new Size(240, 140);
            logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            logoPictureBox.TabIndex = 0;
            logoPictureBox.TabStop = false;
            //
            // labelProductName
            //
            labelProductName.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelProductName.ForeColor = RockTheme.Label;
            labelProductName.Location = new Point(272, 16);
            labelProductName.Name = "labelProductName";
            labelProductName.Size = new Size(548, 40);
            labelProductName.TabIndex = 1;
            labelProductName.Text = Strings.About_labelProductName_Text;
            labelProductName.TextAlign = ContentAlignment.MiddleLeft;
            //
            // labelVersion
            //
            labelVersion.AutoSize = false;
            labelVersion.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelVersion.ForeColor = RockTheme.Label;
            labelVersion.Location = new Point(272, 60);
            labelVersion.Name = "labelVersion";
            labelVersion.Size = new Size(548, 68);
            labelVersion.TabIndex = 2;
            labelVersion.Text = Strings.About_labelVersion_Text;
            labelVersion.TextAlign = ContentAlignment.MiddleLeft;
            //
            // labelCopyright
            //
            labelCopyright.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelCopyright.ForeColor = RockTheme.Label;
            labelCopyright.Location = new Point(272, 136);
            labelCopyright.Name = "labelCopyright";
            labelCopyright.Size = new Size(548, 40);
            labelCopyright.TabIndex = 3;
            labelCopyright.Text = Strings.About_labelCopyright_Text;
            labelCopyright.TextAlign = ContentAlignment.MiddleLeft;
            //
            // textBoxDescription
            //
            textBoxDescription.BackColor = Color.White;
            textBoxDescription.BorderStyle = BorderStyle.FixedSingle;
            textBoxDescription.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxDescription.ForeColor = RockTheme.Label;
            textBoxDescription.Location = new Point(272, 184);
            textBoxDescription.Multiline = true;
            textBoxDescription.Name = "textBoxDescription";
            textBoxDescription.ReadOnly = true;
            textBoxDescription.ScrollBars = ScrollBars.Vertical;
            textBoxDescription.Size = new Size(548, 200);
            textBoxDescription.TabIndex = 5;
            textBoxDescription.TabStop = false;
            textBoxDescription.Text = Strings.About_textBoxDescription_Text;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(okButton);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(860, 72);
            RockBottomBar.TabIndex = 2;
            //
            // okButton
            //
            okButton.BackColor = RockTheme.Header;
            okButton.CenterText = true;
            okButton.DialogResult = DialogResult.OK;
            okButton.FlatStyle = FlatStyle.Flat;
            okButton.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            okButton.ForeColor = Color.White;
            okButton.IsPrimary = true;
            okButton.Location = new Point(684, 12);
            okButton.Name = "okButton";
            okButton.Size = new Size(160, 48);
            okButton.TabIndex = 1;
            okButton.Text = Strings.About_okButton_Text;
            okButton.UseVisualStyleBackColor = false;
            //
            // FormPrineZoAbout
            //
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = okButton;
            ClientSize = new Size(860, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = okButton;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormPrineZoAbout";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.About_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardAbout.ResumeLayout(false);
            CardAbout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
