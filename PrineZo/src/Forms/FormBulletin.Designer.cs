namespace PrineZo.Forms
{
    partial class FormBulletin
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelIntro = new Label();
            LabelDate = new Label();
            DateService = new DateTimePicker();
            LabelPaper = new Label();
            ComboPaper = new ComboBox();
            LabelFormat = new Label();
            ComboFormat = new ComboBox();
            LabelDpi = new Label();
            ComboDpi = new ComboBox();
            LabelSize = new Label();
            ComboSize = new ComboBox();
            LabelQuality = new Label();
            ComboQuality = new ComboBox();
            ButtonCover = new PrineZo.UI.RockPillButton();
            LabelCover = new Label();
            ToggleOrder = new PrineZo.UI.RockToggle();
            ToggleScripture = new PrineZo.UI.RockToggle();
            ToggleSermon = new PrineZo.UI.RockToggle();
            TogglePrayers = new PrineZo.UI.RockToggle();
            ToggleAnnouncements = new PrineZo.UI.RockToggle();
            ButtonTemplate = new PrineZo.UI.RockPillButton();
            ComboAddSection = new ComboBox();
            TextAddLine = new TextBox();
            ButtonAddLine = new PrineZo.UI.RockPillButton();
            ButtonRemoveLine = new PrineZo.UI.RockPillButton();
            LabelDuplex = new Label();
            GridRows = new DataGridView();
            ButtonSaveDraft = new PrineZo.UI.RockPillButton();
            ButtonOpenDraft = new PrineZo.UI.RockPillButton();
            ButtonArchive = new PrineZo.UI.RockPillButton();
            // The fixed button bar: Preview, Save, Print, Word, Email,
            // Help, Close at the bottom, not a side column.
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonPreview = new PrineZo.UI.RockPillButton();
            ButtonSave = new PrineZo.UI.RockPillButton();
            ButtonPrint = new PrineZo.UI.RockPillButton();
            ButtonWord = new PrineZo.UI.RockPillButton();
            ButtonEmail = new PrineZo.UI.RockPillButton();
            ButtonHelp = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)GridRows).BeginInit();
            RockBottomBar.SuspendLayout();
            SuspendLayout();

            RockHeaderBar.BackColor = UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1200, 64);

            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = UI.RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.Bulletin_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
            LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(560, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(620, 36);
            LabelPageTitle.Text = Strings.Bulletin_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            PanelBody.BackColor = UI.RockTheme.Page;
            PanelBody.Controls.Add(LabelIntro);
            PanelBody.Controls.Add(LabelDate);
            PanelBody.Controls.Add(DateService);
            PanelBody.Controls.Add(LabelPaper);
            PanelBody.Controls.Add(ComboPaper);
            PanelBody.Controls.Add(LabelFormat);
            PanelBody.Controls.Add(ComboFormat);
            PanelBody.Controls.Add(LabelDpi);
            PanelBody.Controls.Add(ComboDpi);
            PanelBody.Controls.Add(LabelSize);
            PanelBody.Controls.Add(ComboSize);
            PanelBody.Controls.Add(LabelQuality);
            PanelBody.Controls.Add(ComboQuality);
            PanelBody.Controls.Add(ButtonCover);
            PanelBody.Controls.Add(LabelCover);
            PanelBody.Controls.Add(ToggleOrder);
            PanelBody.Controls.Add(ToggleScripture);
            PanelBody.Controls.Add(ToggleSermon);
            PanelBody.Controls.Add(TogglePrayers);
            PanelBody.Controls.Add(ToggleAnnouncements);
            PanelBody.Controls.Add(ButtonTemplate);
            PanelBody.Controls.Add(ComboAddSection);
            PanelBody.Controls.Add(TextAddLine);
            PanelBody.Controls.Add(ButtonAddLine);
            PanelBody.Controls.Add(ButtonRemoveLine);
            PanelBody.Controls.Add(LabelDuplex);
            PanelBody.Controls.Add(GridRows);
            PanelBody.Controls.Add(ButtonSaveDraft);
            PanelBody.Controls.Add(ButtonOpenDraft);
            PanelBody.Controls.Add(ButtonArchive);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(1200, 472);

            LabelIntro.Font = new Font("Segoe UI", 12F);
            LabelIntro.ForeColor = UI.RockTheme.Label;
            LabelIntro.Location = new Point(16, 4);
            LabelIntro.Name = "LabelIntro";
            LabelIntro.Size = new Size(1168, 24);
            LabelIntro.Text = Strings.Bulletin_LabelIntro_Text;
            LabelIntro.TextAlign = ContentAlignment.MiddleLeft;

            LabelDate.AutoEllipsis = false;
            LabelDate.Font = new Font("Segoe UI", 12F);
            LabelDate.ForeColor = UI.RockTheme.Label;
            LabelDate.Location = new Point(16, 32);
            LabelDate.Name = "LabelDate";
            LabelDate.Size = new Size(60, 32);
            LabelDate.Text = Strings.Get("Bulletin_LabelDate_Text");
            LabelDate.TextAlign = ContentAlignment.MiddleLeft;

            DateService.Font = new Font("Segoe UI", 12F);
            DateService.Format = DateTimePickerFormat.Long;
            DateService.Location = new Point(80, 34);
            DateService.Name = "DateService";
            DateService.Size = new Size(296, 32);

            LabelPaper.Font = new Font("Segoe UI", 12F);
            LabelPaper.ForeColor = UI.RockTheme.Label;
            LabelPaper.Location = new Point(382, 32);
            LabelPaper.Name = "LabelPaper";
            LabelPaper.Size = new Size(72, 32);
            LabelPaper.Text = Strings.Get("Bulletin_LabelPaper_Text");
            LabelPaper.TextAlign = ContentAlignment.MiddleLeft;

            ComboPaper.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboPaper.Font = new Font("Segoe UI", 12F);
            ComboPaper.Location = new Point(458, 34);
            ComboPaper.Name = "ComboPaper";
            ComboPaper.Size = new Size(120, 29);

            LabelFormat.Font = new Font("Segoe UI", 12F);
            LabelFormat.ForeColor = UI.RockTheme.Label;
            LabelFormat.Location = new Point(590, 32);
            LabelFormat.Name = "LabelFormat";
            LabelFormat.Size = new Size(168, 32);
            LabelFormat.Text = Strings.Get("Bulletin_LabelFormat_Text");
            LabelFormat.TextAlign = ContentAlignment.MiddleLeft;

            ComboFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboFormat.Font = new Font("Segoe UI", 12F);
            ComboFormat.Location = new Point(762, 34);
            ComboFormat.Name = "ComboFormat";
            ComboFormat.Size = new Size(200, 29);

            LabelDpi.Font = new Font("Segoe UI", 12F);
            LabelDpi.ForeColor = UI.RockTheme.Label;
            LabelDpi.Location = new Point(974, 32);
            LabelDpi.Name = "LabelDpi";
            LabelDpi.Size = new Size(120, 32);
            LabelDpi.Text = Strings.Get("Bulletin_LabelDpi_Text");
            LabelDpi.TextAlign = ContentAlignment.MiddleLeft;

            ComboDpi.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboDpi.Font = new Font("Segoe UI", 12F);
            ComboDpi.Location = new Point(1098, 34);
            ComboDpi.Name = "ComboDpi";
            ComboDpi.Size = new Size(86, 29);

            // ID_BULL_014 - the cover image's own size, on its own row beneath the document settings.
            LabelSize.Font = new Font("Segoe UI", 12F);
            LabelSize.ForeColor = UI.RockTheme.Label;
            LabelSize.Location = new Point(16, 70);
            LabelSize.Name = "LabelSize";
            LabelSize.Size = new Size(120, 28);
            LabelSize.Text = Strings.Get("Bulletin_LabelSize_Text");
            LabelSize.TextAlign = ContentAlignment.MiddleLeft;

            ComboSize.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboSize.Font = new Font("Segoe UI", 12F);
            ComboSize.Location = new Point(140, 70);
            ComboSize.Name = "ComboSize";
            ComboSize.Size = new Size(130, 29);

            LabelQuality.Font = new Font("Segoe UI", 12F);
            LabelQuality.ForeColor = UI.RockTheme.Label;
            LabelQuality.Location = new Point(284, 70);
            LabelQuality.Name = "LabelQuality";
            LabelQuality.Size = new Size(140, 28);
            LabelQuality.Text = Strings.Get("Bulletin_LabelQuality_Text");
            LabelQuality.TextAlign = ContentAlignment.MiddleLeft;

            ComboQuality.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboQuality.Font = new Font("Segoe UI", 12F);
            ComboQuality.Location = new Point(428, 70);
            ComboQuality.Name = "ComboQuality";
            ComboQuality.Size = new Size(150, 29);

            ButtonCover.CenterText = true;
            ButtonCover.Font = new Font("Segoe UI Semibold", 12F);
            ButtonCover.Location = new Point(592, 64);
            ButtonCover.Name = "ButtonCover";
            ButtonCover.Size = new Size(250, 40);
            ButtonCover.Text = Strings.Get("Bulletin_ButtonCover_Text");
            ButtonCover.Click += ButtonCover_Click;

            LabelCover.Font = new Font("Segoe UI", 11F);
            LabelCover.ForeColor = UI.RockTheme.Label;
            LabelCover.Location = new Point(852, 64);
            LabelCover.Name = "LabelCover";
            LabelCover.Size = new Size(328, 40);
            LabelCover.TextAlign = ContentAlignment.MiddleLeft;

            ToggleOrder.Font = new Font("Segoe UI", 12F);
            ToggleOrder.Location = new Point(16, 112);
            ToggleOrder.Name = "ToggleOrder";
            ToggleOrder.Size = new Size(380, 48);
            ToggleOrder.Text = Strings.Get("Bulletin_ToggleOrder_Text");
            ToggleOrder.CheckedChanged += SectionChanged;

            ToggleScripture.Font = new Font("Segoe UI", 12F);
            ToggleScripture.Location = new Point(408, 112);
            ToggleScripture.Name = "ToggleScripture";
            ToggleScripture.Size = new Size(380, 48);
            ToggleScripture.Text = Strings.Get("Bulletin_ToggleScripture_Text");
            ToggleScripture.CheckedChanged += SectionChanged;

            ToggleSermon.Font = new Font("Segoe UI", 12F);
            ToggleSermon.Location = new Point(800, 112);
            ToggleSermon.Name = "ToggleSermon";
            ToggleSermon.Size = new Size(380, 48);
            ToggleSermon.Text = Strings.Get("Bulletin_ToggleSermon_Text");
            ToggleSermon.CheckedChanged += SectionChanged;

            TogglePrayers.Font = new Font("Segoe UI", 12F);
            TogglePrayers.Location = new Point(16, 164);
            TogglePrayers.Name = "TogglePrayers";
            TogglePrayers.Size = new Size(380, 48);
            TogglePrayers.Text = Strings.Get("Bulletin_TogglePrayers_Text");
            TogglePrayers.CheckedChanged += SectionChanged;

            ToggleAnnouncements.Font = new Font("Segoe UI", 12F);
            ToggleAnnouncements.Location = new Point(408, 164);
            ToggleAnnouncements.Name = "ToggleAnnouncements";
            ToggleAnnouncements.Size = new Size(380, 48);
            ToggleAnnouncements.Text = Strings.Get("Bulletin_ToggleAnnouncements_Text");
            ToggleAnnouncements.CheckedChanged += SectionChanged;

            ButtonTemplate.CenterText = true;
            ButtonTemplate.Font = new Font("Segoe UI Semibold", 12F);
            ButtonTemplate.Location = new Point(800, 164);
            ButtonTemplate.Name = "ButtonTemplate";
            ButtonTemplate.Size = new Size(380, 48);
            ButtonTemplate.Text = Strings.Get("Bulletin_ButtonTemplate_Text");
            ButtonTemplate.Click += ButtonTemplate_Click;

            ComboAddSection.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboAddSection.Font = new Font("Segoe UI", 12F);
            ComboAddSection.Location = new Point(16, 220);
            ComboAddSection.Name = "ComboAddSection";
            ComboAddSection.Size = new Size(220, 29);

            TextAddLine.Font = new Font("Segoe UI", 12F);
            TextAddLine.Location = new Point(248, 222);
            TextAddLine.Name = "TextAddLine";
            TextAddLine.PlaceholderText = Strings.Get("Bulletin_AddPlaceholder");
            TextAddLine.Size = new Size(520, 29);

            ButtonAddLine.CenterText = true;
            ButtonAddLine.Font = new Font("Segoe UI Semibold", 12F);
            ButtonAddLine.Location = new Point(780, 216);
            ButtonAddLine.Name = "ButtonAddLine";
            ButtonAddLine.Size = new Size(180, 40);
            ButtonAddLine.Text = Strings.Get("Bulletin_ButtonAddLine_Text");
            ButtonAddLine.Click += ButtonAddLine_Click;

            ButtonRemoveLine.CenterText = true;
            ButtonRemoveLine.Font = new Font("Segoe UI Semibold", 12F);
            ButtonRemoveLine.Location = new Point(972, 216);
            ButtonRemoveLine.Name = "ButtonRemoveLine";
            ButtonRemoveLine.Size = new Size(208, 40);
            ButtonRemoveLine.Text = Strings.Get("Bulletin_ButtonRemoveLine_Text");
            ButtonRemoveLine.Click += ButtonRemoveLine_Click;

            LabelDuplex.Font = new Font("Segoe UI", 11F);
            LabelDuplex.ForeColor = UI.RockTheme.Label;
            LabelDuplex.Location = new Point(16, 262);
            LabelDuplex.Name = "LabelDuplex";
            LabelDuplex.Size = new Size(1168, 24);
            LabelDuplex.TextAlign = ContentAlignment.MiddleLeft;

            GridRows.AllowUserToAddRows = false;
            GridRows.AllowUserToDeleteRows = false;
            GridRows.BackgroundColor = UI.RockTheme.Page;
            GridRows.BorderStyle = BorderStyle.None;
            GridRows.Location = new Point(16, 290);
            GridRows.Name = "GridRows";
            GridRows.ReadOnly = true;
            GridRows.RowHeadersVisible = false;
            GridRows.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            GridRows.Size = new Size(1168, 220);

            ButtonSaveDraft.CenterText = true;
            ButtonSaveDraft.Font = new Font("Segoe UI Semibold", 13F);
            ButtonSaveDraft.Location = new Point(16, 522);
            ButtonSaveDraft.Name = "ButtonSaveDraft";
            ButtonSaveDraft.Size = new Size(210, 48);
            ButtonSaveDraft.Text = Strings.Get("Bulletin_ButtonSaveDraft_Text");
            ButtonSaveDraft.Click += ButtonSaveDraft_Click;

            ButtonOpenDraft.CenterText = true;
            ButtonOpenDraft.Font = new Font("Segoe UI Semibold", 13F);
            ButtonOpenDraft.Location = new Point(238, 522);
            ButtonOpenDraft.Name = "ButtonOpenDraft";
            ButtonOpenDraft.Size = new Size(200, 48);
            ButtonOpenDraft.Text = Strings.Get("Bulletin_ButtonOpenDraft_Text");
            ButtonOpenDraft.Click += ButtonOpenDraft_Click;

            ButtonArchive.CenterText = true;
            ButtonArchive.Font = new Font("Segoe UI Semibold", 13F);
            ButtonArchive.Location = new Point(450, 522);
            ButtonArchive.Name = "ButtonArchive";
            ButtonArchive.Size = new Size(260, 48);
            ButtonArchive.Text = Strings.Get("Bulletin_ButtonArchive_Text");
            ButtonArchive.Click += ButtonArchive_Click;

            RockBottomBar.BackColor = UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonPreview);
            RockBottomBar.Controls.Add(ButtonSave);
            RockBottomBar.Controls.Add(ButtonPrint);
            RockBottomBar.Controls.Add(ButtonWord);
            RockBottomBar.Controls.Add(ButtonEmail);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 536);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1200, 72);

            ButtonPreview.CenterText = true;
            ButtonPreview.Font = new Font("Segoe UI Semibold", 14F);
            ButtonPreview.ForeColor = UI.RockTheme.Header;
            ButtonPreview.IsLight = true;
            ButtonPreview.Location = new Point(16, 12);
            ButtonPreview.Name = "ButtonPreview";
            ButtonPreview.Size = new Size(150, 48);
            ButtonPreview.Text = Strings.Get("Bulletin_ButtonPreview_Text");
            ButtonPreview.Click += ButtonPreview_Click;

            ButtonSave.CenterText = true;
            ButtonSave.Font = new Font("Segoe UI Semibold", 14F);
            ButtonSave.ForeColor = UI.RockTheme.Header;
            ButtonSave.IsLight = true;
            ButtonSave.Location = new Point(178, 12);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.Size = new Size(190, 48);
            ButtonSave.Text = Strings.Get("Bulletin_ButtonSave_Text");
            ButtonSave.Click += ButtonSave_Click;

            ButtonPrint.CenterText = true;
            ButtonPrint.Font = new Font("Segoe UI Semibold", 15F);
            ButtonPrint.IsPrimary = true;
            ButtonPrint.Location = new Point(380, 12);
            ButtonPrint.Name = "ButtonPrint";
            ButtonPrint.Size = new Size(140, 48);
            ButtonPrint.Text = Strings.Bulletin_ButtonPrint_Text;
            ButtonPrint.Click += ButtonPrint_Click;

            ButtonWord.CenterText = true;
            ButtonWord.Font = new Font("Segoe UI Semibold", 14F);
            ButtonWord.ForeColor = UI.RockTheme.Header;
            ButtonWord.IsLight = true;
            ButtonWord.Location = new Point(532, 12);
            ButtonWord.Name = "ButtonWord";
            ButtonWord.Size = new Size(180, 48);
            ButtonWord.Text = Strings.Get("Bulletin_ButtonWord_Text");
            ButtonWord.Click += ButtonWord_Click;

            ButtonEmail.CenterText = true;
            ButtonEmail.Font = new Font("Segoe UI Semibold", 14F);
            ButtonEmail.ForeColor = UI.RockTheme.Header;
            ButtonEmail.IsLight = true;
            ButtonEmail.Location = new Point(724, 12);
            ButtonEmail.Name = "ButtonEmail";
            ButtonEmail.Size = new Size(180, 48);
            ButtonEmail.Text = Strings.Get("Bulletin_ButtonEmail_Text");
            ButtonEmail.Click += ButtonEmail_Click;

            ButtonHelp.CenterText = true;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
            ButtonHelp.ForeColor = UI.RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(916, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.Bulletin_ButtonHelp_Text;
            ButtonHelp.Click += ButtonHelp_Click;

            ButtonClose.CenterText = true;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
            ButtonClose.ForeColor = UI.RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(1044, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(140, 48);
            ButtonClose.Text = Strings.Bulletin_ButtonClose_Text;
            ButtonClose.Click += ButtonClose_Click;

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = UI.RockTheme.Page;
            ClientSize = new Size(1200, 760);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBulletin";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.Bulletin_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)GridRows).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelIntro;
        private Label LabelDate;
        private DateTimePicker DateService;
        private Label LabelPaper;
        private ComboBox ComboPaper;
        private Label LabelFormat;
        private ComboBox ComboFormat;
        private Label LabelDpi;
        private ComboBox ComboDpi;
        private Label LabelSize;
        private ComboBox ComboSize;
        private Label LabelQuality;
        private ComboBox ComboQuality;
        private PrineZo.UI.RockPillButton ButtonCover;
        private Label LabelCover;
        private PrineZo.UI.RockToggle ToggleOrder;
        private PrineZo.UI.RockToggle ToggleScripture;
        private PrineZo.UI.RockToggle ToggleSermon;
        private PrineZo.UI.RockToggle TogglePrayers;
        private PrineZo.UI.RockToggle ToggleAnnouncements;
        private PrineZo.UI.RockPillButton ButtonTemplate;
        private ComboBox ComboAddSection;
        private TextBox TextAddLine;
        private PrineZo.UI.RockPillButton ButtonAddLine;
        private PrineZo.UI.RockPillButton ButtonRemoveLine;
        private Label LabelDuplex;
        private DataGridView GridRows;
        private PrineZo.UI.RockPillButton ButtonSaveDraft;
        private PrineZo.UI.RockPillButton ButtonOpenDraft;
        private PrineZo.UI.RockPillButton ButtonArchive;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonPreview;
        private PrineZo.UI.RockPillButton ButtonSave;
        private PrineZo.UI.RockPillButton ButtonPrint;
        private PrineZo.UI.RockPillButton ButtonWord;
        private PrineZo.UI.RockPillButton ButtonEmail;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonClose;
    }
}
