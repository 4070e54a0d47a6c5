namespace PrineZo
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using PrineZo.UI;

    partial class FormSlideMontage
    {
        private System.ComponentModel.IContainer components = null;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelName;
        private TextBox TextBoxName;
        private RockToggle ToggleOrder;
        private Label LabelSeconds;
        private NumericUpDown NumericSeconds;
        private Label LabelMusic;
        private RockToggle ToggleLoop;
        private Label LabelFade;
        private NumericUpDown NumericFade;
        private ListBox ListSongs;
        private RockPillButton ButtonMusic;
        private RockPillButton ButtonSongUp;
        private RockPillButton ButtonSongDown;
        private RockPillButton ButtonClearMusic;
        private ListBox ListItems;
        private RockPillButton ButtonFolder;
        private RockPillButton ButtonVideo;
        private RockPillButton ButtonFile;
        private RockPillButton ButtonLibrary;
        private RockPillButton ButtonPhone;
        private RockPillButton ButtonUrl;
        private RockPillButton ButtonRemove;
        private RockPillButton ButtonUp;
        private RockPillButton ButtonDown;
        private Label LabelStatus;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonMake;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.RockHeaderBar = new RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            this.LabelName = new Label();
            this.TextBoxName = new TextBox();
            this.ToggleOrder = new RockToggle();
            this.LabelSeconds = new Label();
            this.NumericSeconds = new NumericUpDown();
            this.LabelMusic = new Label();
            this.ToggleLoop = new RockToggle();
            this.LabelFade = new Label();
            this.NumericFade = new NumericUpDown();
            this.ListSongs = new ListBox();
            this.ButtonMusic = new RockPillButton();
            this.ButtonSongUp = new RockPillButton();
            this.ButtonSongDown = new RockPillButton();
            this.ButtonClearMusic = new RockPillButton();
            this.ListItems = new ListBox();
            this.ButtonFolder = new RockPillButton();
            this.ButtonVideo = new RockPillButton();
            this.ButtonFile = new RockPillButton();
            this.ButtonLibrary = new RockPillButton();
            this.ButtonPhone = new RockPillButton();
            this.ButtonUrl = new RockPillButton();
            this.ButtonRemove = new RockPillButton();
            this.ButtonUp = new RockPillButton();
            this.ButtonDown = new RockPillButton();
            this.LabelStatus = new Label();
            this.RockBottomBar = new RockBottomBar();
            this.ButtonMake = new RockPillButton();
            this.ButtonHelp = new RockPillButton();
            this.ButtonClose = new RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            ((ISupportInitialize)this.NumericSeconds).BeginInit();
            ((ISupportInitialize)this.NumericFade).BeginInit();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();

            // RockHeaderBar
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(1320, 64);

            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(220, 32);
            this.LabelBrand.Text = Strings.Get("SlideMontage_Brand");

            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(260, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(1030, 36);
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            this.LabelPageTitle.Text = Strings.Get("SlideMontage_LabelPageTitle_Text");

            // PanelBody
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.LabelName);
            this.PanelBody.Controls.Add(this.TextBoxName);
            this.PanelBody.Controls.Add(this.ToggleOrder);
            this.PanelBody.Controls.Add(this.LabelSeconds);
            this.PanelBody.Controls.Add(this.NumericSeconds);
            this.PanelBody.Controls.Add(this.LabelMusic);
            this.PanelBody.Controls.Add(this.ToggleLoop);
            this.PanelBody.Controls.Add(this.LabelFade);
            this.PanelBody.Controls.Add(this.NumericFade);
            this.PanelBody.Controls.Add(this.ButtonMusic);
            this.PanelBody.Controls.Add(this.ButtonSongUp);
            this.PanelBody.Controls.Add(this.ButtonSongDown);
            this.PanelBody.Controls.Add(this.ButtonClearMusic);
            this.PanelBody.Controls.Add(this.ListSongs);
            this.PanelBody.Controls.Add(this.ListItems);
            this.PanelBody.Controls.Add(this.ButtonFolder);
            this.PanelBody.Controls.Add(this.ButtonVideo);
            this.PanelBody.Controls.Add(this.ButtonFile);
            this.PanelBody.Controls.Add(this.ButtonLibrary);
            this.PanelBody.Controls.Add(this.ButtonPhone);
            this.PanelBody.Controls.Add(this.ButtonUrl);
            this.PanelBody.Controls.Add(this.ButtonRemove);
            this.PanelBody.Controls.Add(this.ButtonUp);
            this.PanelBody.Controls.Add(this.ButtonDown);
            this.PanelBody.Controls.Add(this.LabelStatus);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Name = "PanelBody";

            // The first row, with the box beside it.
            this.LabelName.Font = new Font("Segoe UI", 14F);
            this.LabelName.ForeColor = RockTheme.Label;
            this.LabelName.Location = new Point(16, 16);
            this.LabelName.Name = "LabelName";
            this.LabelName.Size = new Size(80, 32);
            this.LabelName.Text = Strings.Get("SlideMontage_LabelName_Text");

            this.TextBoxName.Font = new Font("Segoe UI", 14F);
            this.TextBoxName.Location = new Point(100, 16);
            this.TextBoxName.Name = "TextBoxName";
            this.TextBoxName.Size = new Size(520, 32);

            this.ToggleOrder.Font = new Font("Segoe UI Semibold", 15F);
            this.ToggleOrder.Location = new Point(640, 8);
            this.ToggleOrder.Name = "ToggleOrder";
            this.ToggleOrder.Size = new Size(340, 48);
            this.ToggleOrder.Text = Strings.Get("SlideMontage_ToggleOrder_Text");
            this.ToggleOrder.CheckedChanged += this.ToggleOrder_CheckedChanged;

            this.LabelSeconds.Font = new Font("Segoe UI", 14F);
            this.LabelSeconds.ForeColor = RockTheme.Label;
            this.LabelSeconds.Location = new Point(990, 16);
            this.LabelSeconds.Name = "LabelSeconds";
            this.LabelSeconds.Size = new Size(120, 32);
            this.LabelSeconds.Text = Strings.Get("SlideMontage_LabelSeconds_Text");

            this.NumericSeconds.Font = new Font("Segoe UI", 14F);
            this.NumericSeconds.Location = new Point(1116, 16);
            this.NumericSeconds.Name = "NumericSeconds";
            this.NumericSeconds.Size = new Size(90, 32);

            // Music, with its loop switch and fade beside it where there is the width.
            this.LabelMusic.Font = new Font("Segoe UI", 14F);
            this.LabelMusic.ForeColor = RockTheme.Label;
            this.LabelMusic.Location = new Point(16, 72);
            this.LabelMusic.Name = "LabelMusic";
            this.LabelMusic.Size = new Size(80, 32);
            this.LabelMusic.Text = Strings.Get("SlideMontage_LabelMusic_Text");

            this.ToggleLoop.Font = new Font("Segoe UI Semibold", 15F);
            this.ToggleLoop.Location = new Point(100, 64);
            this.ToggleLoop.Name = "ToggleLoop";
            this.ToggleLoop.Size = new Size(280, 48);
            this.ToggleLoop.Text = Strings.Get("SlideMontage_ToggleLoop_Text");
            this.ToggleLoop.CheckedChanged += this.ToggleLoop_CheckedChanged;

            this.LabelFade.Font = new Font("Segoe UI", 14F);
            this.LabelFade.ForeColor = RockTheme.Label;
            this.LabelFade.Location = new Point(390, 72);
            this.LabelFade.Name = "LabelFade";
            this.LabelFade.Size = new Size(70, 32);
            this.LabelFade.Text = Strings.Get("SlideMontage_LabelFade_Text");

            this.NumericFade.Font = new Font("Segoe UI", 14F);
            this.NumericFade.Location = new Point(464, 72);
            this.NumericFade.Name = "NumericFade";
            this.NumericFade.Size = new Size(70, 32);

            this.ButtonMusic.CenterText = true;
            this.ButtonMusic.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonMusic.Location = new Point(548, 64);
            this.ButtonMusic.Name = "ButtonMusic";
            this.ButtonMusic.Size = new Size(180, 48);
            this.ButtonMusic.Text = Strings.Get("SlideMontage_ButtonMusic_Text");
            this.ButtonMusic.Click += this.ButtonMusic_Click;

            this.ButtonSongUp.CenterText = true;
            this.ButtonSongUp.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonSongUp.Location = new Point(738, 64);
            this.ButtonSongUp.Name = "ButtonSongUp";
            this.ButtonSongUp.Size = new Size(170, 48);
            this.ButtonSongUp.Text = Strings.Get("SlideMontage_ButtonSongUp_Text");
            this.ButtonSongUp.Click += this.ButtonSongUp_Click;

            this.ButtonSongDown.CenterText = true;
            this.ButtonSongDown.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonSongDown.Location = new Point(918, 64);
            this.ButtonSongDown.Name = "ButtonSongDown";
            this.ButtonSongDown.Size = new Size(180, 48);
            this.ButtonSongDown.Text = Strings.Get("SlideMontage_ButtonSongDown_Text");
            this.ButtonSongDown.Click += this.ButtonSongDown_Click;

            this.ButtonClearMusic.CenterText = true;
            this.ButtonClearMusic.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonClearMusic.Location = new Point(1108, 64);
            this.ButtonClearMusic.Name = "ButtonClearMusic";
            this.ButtonClearMusic.Size = new Size(190, 48);
            this.ButtonClearMusic.Text = Strings.Get("SlideMontage_ButtonClearMusic_Text");
            this.ButtonClearMusic.Click += this.ButtonClearMusic_Click;

            this.ListSongs.Font = new Font("Segoe UI", 14F);
            this.ListSongs.IntegralHeight = false;
            this.ListSongs.Location = new Point(16, 120);
            this.ListSongs.Name = "ListSongs";
            this.ListSongs.Size = new Size(1288, 96);

            this.ListItems.Font = new Font("Segoe UI", 14F);
            this.ListItems.IntegralHeight = false;
            this.ListItems.Location = new Point(16, 224);
            this.ListItems.Name = "ListItems";
            this.ListItems.Size = new Size(400, 264);

            this.ButtonFolder.CenterText = true;
            this.ButtonFolder.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonFolder.Location = new Point(432, 224);
            this.ButtonFolder.Name = "ButtonFolder";
            this.ButtonFolder.Size = new Size(400, 48);
            this.ButtonFolder.Text = Strings.Get("SlideMontage_ButtonFolder_Text");
            this.ButtonFolder.Click += this.ButtonFolder_Click;

            this.ButtonVideo.CenterText = true;
            this.ButtonVideo.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonVideo.Location = new Point(848, 224);
            this.ButtonVideo.Name = "ButtonVideo";
            this.ButtonVideo.Size = new Size(220, 48);
            this.ButtonVideo.Text = Strings.Get("SlideMontage_ButtonVideo_Text");
            this.ButtonVideo.Click += this.ButtonVideo_Click;

            this.ButtonFile.CenterText = true;
            this.ButtonFile.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonFile.Location = new Point(1080, 224);
            this.ButtonFile.Name = "ButtonFile";
            this.ButtonFile.Size = new Size(210, 48);
            this.ButtonFile.Text = Strings.Get("SlideMontage_ButtonFile_Text");
            this.ButtonFile.Click += this.ButtonFile_Click;

            this.ButtonLibrary.CenterText = true;
            this.ButtonLibrary.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonLibrary.Location = new Point(432, 284);
            this.ButtonLibrary.Name = "ButtonLibrary";
            this.ButtonLibrary.Size = new Size(400, 48);
            this.ButtonLibrary.Text = Strings.Get("SlideMontage_ButtonLibrary_Text");
            this.ButtonLibrary.Click += this.ButtonLibrary_Click;

            this.ButtonPhone.CenterText = true;
            this.ButtonPhone.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonPhone.Location = new Point(848, 284);
            this.ButtonPhone.Name = "ButtonPhone";
            this.ButtonPhone.Size = new Size(220, 48);
            this.ButtonPhone.Text = Strings.Get("SlideMontage_ButtonPhone_Text");
            this.ButtonPhone.Click += this.ButtonPhone_Click;

            this.ButtonUrl.CenterText = true;
            this.ButtonUrl.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonUrl.Location = new Point(1080, 284);
            this.ButtonUrl.Name = "ButtonUrl";
            this.ButtonUrl.Size = new Size(210, 48);
            this.ButtonUrl.Text = Strings.Get("SlideMontage_ButtonUrl_Text");
            this.ButtonUrl.Click += this.ButtonUrl_Click;

            this.ButtonRemove.CenterText = true;
            this.ButtonRemove.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonRemove.Location = new Point(16, 500);
            this.ButtonRemove.Name = "ButtonRemove";
            this.ButtonRemove.Size = new Size(200, 48);
            this.ButtonRemove.Text = Strings.Get("SlideMontage_ButtonRemove_Text");
            this.ButtonRemove.Click += this.ButtonRemove_Click;

            this.ButtonUp.CenterText = true;
            this.ButtonUp.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonUp.Location = new Point(228, 500);
            this.ButtonUp.Name = "ButtonUp";
            this.ButtonUp.Size = new Size(140, 48);
            this.ButtonUp.Text = Strings.Get("SlideMontage_ButtonUp_Text");
            this.ButtonUp.Click += this.ButtonUp_Click;

            this.ButtonDown.CenterText = true;
            this.ButtonDown.Font = new Font("Segoe UI Semibold", 13F);
            this.ButtonDown.Location = new Point(380, 500);
            this.ButtonDown.Name = "ButtonDown";
            this.ButtonDown.Size = new Size(160, 48);
            this.ButtonDown.Text = Strings.Get("SlideMontage_ButtonDown_Text");
            this.ButtonDown.Click += this.ButtonDown_Click;

            this.LabelStatus.Font = new Font("Segoe UI", 12F);
            this.LabelStatus.ForeColor = RockTheme.Label;
            this.LabelStatus.Location = new Point(16, 556);
            this.LabelStatus.Name = "LabelStatus";
            this.LabelStatus.Size = new Size(1288, 36);

            // RockBottomBar
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonMake);
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(1320, 72);

            this.ButtonMake.CenterText = true;
            this.ButtonMake.Font = new Font("Segoe UI Semibold", 15F);
            this.ButtonMake.IsPrimary = true;
            this.ButtonMake.Location = new Point(736, 12);
            this.ButtonMake.Name = "ButtonMake";
            this.ButtonMake.Size = new Size(280, 48);
            this.ButtonMake.Text = Strings.Get("SlideMontage_ButtonMake_Text");
            this.ButtonMake.Click += this.ButtonMake_Click;

            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new Point(1028, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new Size(120, 48);
            this.ButtonHelp.Text = Strings.Get("SlideMontage_ButtonHelp_Text");
            this.ButtonHelp.Click += this.ButtonHelp_Click;

            this.ButtonClose.CenterText = true;
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new Point(1160, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(140, 48);
            this.ButtonClose.Text = Strings.Get("SlideMontage_ButtonClose_Text");
            this.ButtonClose.Click += this.ButtonClose_Click;

            // Form
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.ClientSize = new Size(1320, 740);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSlideMontage";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.Get("SlideMontage_Form_Text");

            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            ((ISupportInitialize)this.NumericSeconds).EndInit();
            ((ISupportInitialize)this.NumericFade).EndInit();
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
