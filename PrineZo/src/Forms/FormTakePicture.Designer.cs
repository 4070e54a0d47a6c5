using PrineZo.Properties;
using PrineZo.UI;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    partial class FormTakePicture
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            RockBottomBar = new RockBottomBar();
            GroupBoxPicture = new RockCardPanel();
            ButtonPanDown = new RockPillButton();
            PictureBoxImage = new PictureBox();
            ButtonPanRight = new RockPillButton();
            ButtonImageFromFile = new RockPillButton();
            ButtonPanLeft = new RockPillButton();
            ButtonZoomIn = new RockPillButton();
            ButtonPanUp = new RockPillButton();
            ButtonTakePicture = new RockPillButton();
            ButtonZoomOut = new RockPillButton();
            ButtonTakePictureHelp = new RockPillButton();
            ButtonTakePictureClose = new RockPillButton();
            ButtonClearForm = new RockPillButton();
            GroupBoxPicture.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)PictureBoxImage).BeginInit();
            SuspendLayout();
            // 
            // GroupBoxPicture
            // 
            GroupBoxPicture.Controls.Add(ButtonPanDown);
            GroupBoxPicture.Controls.Add(PictureBoxImage);
            GroupBoxPicture.Controls.Add(ButtonPanRight);
            GroupBoxPicture.Controls.Add(ButtonPanLeft);
            GroupBoxPicture.Controls.Add(ButtonZoomIn);
            GroupBoxPicture.Controls.Add(ButtonPanUp);
            GroupBoxPicture.Controls.Add(ButtonTakePicture);
            GroupBoxPicture.Controls.Add(ButtonZoomOut);
            GroupBoxPicture.Font = new Font("Segoe UI", 20F, FontStyle.Bold);
            GroupBoxPicture.Location = new Point(12, 78);
            GroupBoxPicture.Name = "GroupBoxPicture";
            GroupBoxPicture.Size = new Size(880, 400);
            GroupBoxPicture.TabIndex = 1;
            GroupBoxPicture.TabStop = false;
            GroupBoxPicture.Title = Strings.TakePicture_GroupBoxPicture_Title;
            GroupBoxPicture.CompactTitle = true;
            // 
            // ButtonPanDown
            // 
            ButtonPanDown.BackColor = Color.WhiteSmoke;
            ButtonPanDown.FlatStyle = FlatStyle.Popup;
            ButtonPanDown.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPanDown.ForeColor = Color.White;
            ButtonPanDown.Location = new Point(581, 332);
            ButtonPanDown.Name = "ButtonPanDown";
            ButtonPanDown.CenterText = true;
            ButtonPanDown.IsLight = true;
            ButtonPanDown.ForeColor = RockTheme.Header;
            ButtonPanDown.Size = new Size(160, 48);
            ButtonPanDown.TabIndex = 259;
            ButtonPanDown.Text = Strings.TakePicture_ButtonPanDown_Text;
            ButtonPanDown.UseVisualStyleBackColor = false;
            ButtonPanDown.Click += ButtonPanDown_Click;
            // 
            // PictureBoxImage
            // 
            PictureBoxImage.BackColor = SystemColors.GradientInactiveCaption;
            PictureBoxImage.Image = Resources.woman_icon;
            PictureBoxImage.Location = new Point(6, 42);
            PictureBoxImage.MaximumSize = new Size(450, 350);
            PictureBoxImage.MinimumSize = new Size(450, 350);
            PictureBoxImage.Name = "PictureBoxImage";
            PictureBoxImage.Size = new Size(450, 350);
            PictureBoxImage.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBoxImage.TabIndex = 45;
            PictureBoxImage.TabStop = false;
            // 
            // ButtonPanRight
            // 
            ButtonPanRight.BackColor = Color.WhiteSmoke;
            ButtonPanRight.FlatStyle = FlatStyle.Popup;
            ButtonPanRight.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPanRight.ForeColor = Color.White;
            ButtonPanRight.Location = new Point(708, 269);
            ButtonPanRight.Name = "ButtonPanRight";
            ButtonPanRight.CenterText = true;
            ButtonPanRight.IsLight = true;
            ButtonPanRight.ForeColor = RockTheme.Header;
            ButtonPanRight.Size = new Size(160, 48);
            ButtonPanRight.TabIndex = 258;
            ButtonPanRight.Text = Strings.TakePicture_ButtonPanRight_Text;
            ButtonPanRight.UseVisualStyleBackColor = false;
            ButtonPanRight.Click += ButtonPanRight_Click;
            // 
            // ButtonImageFromFile
            // 
            ButtonImageFromFile.BackColor = Color.WhiteSmoke;
            ButtonImageFromFile.FlatStyle = FlatStyle.Popup;
            ButtonImageFromFile.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonImageFromFile.ForeColor = Color.White;
            ButtonImageFromFile.Location = new Point(12, 12);
            ButtonImageFromFile.Name = "ButtonImageFromFile";
            ButtonImageFromFile.CenterText = true;
            ButtonImageFromFile.IsLight = true;
            ButtonImageFromFile.ForeColor = RockTheme.Header;
            ButtonImageFromFile.Size = new Size(200, 48);
            ButtonImageFromFile.TabIndex = 252;
            ButtonImageFromFile.Text = Strings.TakePicture_ButtonImageFromFile_Text;
            ButtonImageFromFile.UseVisualStyleBackColor = false;
            ButtonImageFromFile.Click += ButtonImageFromFile_Click;
            // 
            // ButtonPanLeft
            // 
            ButtonPanLeft.BackColor = Color.WhiteSmoke;
            ButtonPanLeft.FlatStyle = FlatStyle.Popup;
            ButtonPanLeft.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPanLeft.ForeColor = Color.White;
            ButtonPanLeft.Location = new Point(466, 269);
            ButtonPanLeft.Name = "ButtonPanLeft";
            ButtonPanLeft.CenterText = true;
            ButtonPanLeft.IsLight = true;
            ButtonPanLeft.ForeColor = RockTheme.Header;
            ButtonPanLeft.Size = new Size(160, 48);
            ButtonPanLeft.TabIndex = 257;
            ButtonPanLeft.Text = Strings.TakePicture_ButtonPanLeft_Text;
            ButtonPanLeft.UseVisualStyleBackColor = false;
            ButtonPanLeft.Click += ButtonPanLeft_Click;
            // 
            // ButtonZoomIn
            // 
            ButtonZoomIn.BackColor = Color.WhiteSmoke;
            ButtonZoomIn.FlatStyle = FlatStyle.Popup;
            ButtonZoomIn.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonZoomIn.ForeColor = Color.White;
            ButtonZoomIn.Location = new Point(466, 123);
            ButtonZoomIn.Name = "ButtonZoomIn";
            ButtonZoomIn.CenterText = true;
            ButtonZoomIn.IsLight = true;
            ButtonZoomIn.ForeColor = RockTheme.Header;
            ButtonZoomIn.Size = new Size(200, 48);
            ButtonZoomIn.TabIndex = 253;
            ButtonZoomIn.Text = Strings.TakePicture_ButtonZoomIn_Text;
            ButtonZoomIn.UseVisualStyleBackColor = false;
            ButtonZoomIn.Click += ButtonZoomIn_Click;
            // 
            // ButtonPanUp
            // 
            ButtonPanUp.BackColor = Color.WhiteSmoke;
            ButtonPanUp.FlatStyle = FlatStyle.Popup;
            ButtonPanUp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPanUp.ForeColor = Color.White;
            ButtonPanUp.Location = new Point(581, 206);
            ButtonPanUp.Name = "ButtonPanUp";
            ButtonPanUp.CenterText = true;
            ButtonPanUp.IsLight = true;
            ButtonPanUp.ForeColor = RockTheme.Header;
            ButtonPanUp.Size = new Size(160, 48);
            ButtonPanUp.TabIndex = 256;
            ButtonPanUp.Text = Strings.TakePicture_ButtonPanUp_Text;
            ButtonPanUp.UseVisualStyleBackColor = false;
            ButtonPanUp.Click += ButtonPanUp_Click;
            // 
            // ButtonTakePicture
            // 
            ButtonTakePicture.BackColor = Color.WhiteSmoke;
            ButtonTakePicture.FlatStyle = FlatStyle.Popup;
            ButtonTakePicture.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonTakePicture.ForeColor = Color.White;
            ButtonTakePicture.Location = new Point(571, 42);
            ButtonTakePicture.Name = "ButtonTakePicture";
            ButtonTakePicture.CenterText = true;
            ButtonTakePicture.IsPrimary = true;
            ButtonTakePicture.ForeColor = Color.White;
            ButtonTakePicture.Size = new Size(200, 48);
            ButtonTakePicture.TabIndex = 254;
            ButtonTakePicture.Text = Strings.TakePicture_ButtonTakePicture_Text;
            ButtonTakePicture.UseVisualStyleBackColor = false;
            ButtonTakePicture.Click += ButtonTakePicture_Click;
            // 
            // ButtonZoomOut
            // 
            ButtonZoomOut.BackColor = Color.WhiteSmoke;
            ButtonZoomOut.FlatStyle = FlatStyle.Popup;
            ButtonZoomOut.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonZoomOut.ForeColor = Color.White;
            ButtonZoomOut.Location = new Point(678, 123);
            ButtonZoomOut.Name = "ButtonZoomOut";
            ButtonZoomOut.CenterText = true;
            ButtonZoomOut.IsLight = true;
            ButtonZoomOut.ForeColor = RockTheme.Header;
            ButtonZoomOut.Size = new Size(180, 48);
            ButtonZoomOut.TabIndex = 255;
            ButtonZoomOut.Text = Strings.TakePicture_ButtonZoomOut_Text;
            ButtonZoomOut.UseVisualStyleBackColor = false;
            ButtonZoomOut.Click += ButtonZoomOut_Click;
            // 
            // ButtonTakePictureHelp
            // 
            ButtonTakePictureHelp.BackColor = Color.WhiteSmoke;
            ButtonTakePictureHelp.FlatStyle = FlatStyle.Flat;
            ButtonTakePictureHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonTakePictureHelp.ForeColor = Color.White;
            ButtonTakePictureHelp.Location = new Point(596, 12);
            ButtonTakePictureHelp.Name = "ButtonTakePictureHelp";
            ButtonTakePictureHelp.CenterText = true;
            ButtonTakePictureHelp.IsDanger = true;
            ButtonTakePictureHelp.ForeColor = RockTheme.Danger;
            ButtonTakePictureHelp.AccessibleName = Strings.TakePicture_ButtonTakePictureHelp_AccessibleName;
            ButtonTakePictureHelp.TabStop = false;
            ButtonTakePictureHelp.Text = Strings.TakePicture_ButtonTakePictureHelp_Text;
            ButtonTakePictureHelp.Size = new Size(120, 48);
            ButtonTakePictureHelp.TabIndex = 251;
            ButtonTakePictureHelp.UseVisualStyleBackColor = false;
            ButtonTakePictureHelp.Click += ButtonTakePictureHelp_Click;
            // 
            // ButtonTakePictureClose
            // 
            ButtonTakePictureClose.BackColor = Color.WhiteSmoke;
            ButtonTakePictureClose.FlatStyle = FlatStyle.Popup;
            ButtonTakePictureClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonTakePictureClose.ForeColor = Color.White;
            ButtonTakePictureClose.Location = new Point(728, 12);
            ButtonTakePictureClose.Name = "ButtonTakePictureClose";
            ButtonTakePictureClose.CenterText = true;
            ButtonTakePictureClose.IsLight = true;
            ButtonTakePictureClose.ForeColor = RockTheme.Header;
            ButtonTakePictureClose.Size = new Size(160, 48);
            ButtonTakePictureClose.TabIndex = 250;
            ButtonTakePictureClose.Text = Strings.TakePicture_ButtonTakePictureClose_Text;
            ButtonTakePictureClose.UseVisualStyleBackColor = false;
            ButtonTakePictureClose.Click += ButtonTakePictureClose_Click;
            // 
            // ButtonClearForm
            // 
            ButtonClearForm.BackColor = Color.WhiteSmoke;
            ButtonClearForm.FlatStyle = FlatStyle.Popup;
            ButtonClearForm.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClearForm.ForeColor = Color.White;
            ButtonClearForm.Location = new Point(224, 12);
            ButtonClearForm.Name = "ButtonClearForm";
            ButtonClearForm.CenterText = true;
            ButtonClearForm.IsLight = true;
            ButtonClearForm.ForeColor = RockTheme.Header;
            ButtonClearForm.Size = new Size(200, 48);
            ButtonClearForm.TabIndex = 260;
            ButtonClearForm.Text = Strings.TakePicture_ButtonClearForm_Text;
            ButtonClearForm.UseVisualStyleBackColor = false;
            ButtonClearForm.Click += ButtonClearForm_Click;
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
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
            RockHeaderBar.Size = new Size(904, 64);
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
            LabelBrand.Text = Strings.TakePicture_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(634, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.TakePicture_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(904, 484);
            PanelBody.TabIndex = 1;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 548);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Controls.Add(ButtonTakePictureClose);
            RockBottomBar.Controls.Add(ButtonTakePictureHelp);
            RockBottomBar.Size = new Size(904, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // FormTakePicture
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new Size(904, 620);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            TopMost = true;
            PanelBody.Controls.Add(ButtonClearForm);
            PanelBody.Controls.Add(ButtonImageFromFile);
            PanelBody.Controls.Add(GroupBoxPicture);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ButtonTakePicture;
            Name = "FormTakePicture";
            Text = Strings.TakePicture_Form_Text;
            GroupBoxPicture.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)PictureBoxImage).EndInit();
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.PerformLayout();
            ResumeLayout(false);
        }

        private RockPillButton ButtonTakePhotoWithCamera;
        private RockPillButton ButtonFromPhone;
        private RockCardPanel GroupBoxPicture;
        private RockPillButton ButtonZoomIn;
        private RockPillButton ButtonImageFromFile;
        private RockPillButton ButtonTakePicture;
        private RockPillButton ButtonZoomOut;
        private RockPillButton ButtonPanUp;
        private RockPillButton ButtonPanLeft;
        private RockPillButton ButtonPanRight;
        private RockPillButton ButtonPanDown;
        private PictureBox PictureBoxImage;
        private RockPillButton ButtonTakePictureHelp;
        private RockPillButton ButtonTakePictureClose;
        private RockPillButton ButtonMessageTypeAllOff;
        private RockPillButton ButtonShowGroups;
        private RockPillButton ButtonClearForm;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockBottomBar RockBottomBar;
    }
}
