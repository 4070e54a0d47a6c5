using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormClassRoom
    {
        private IContainer components = null;
        private UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private UI.RockCardPanel CardClass;
        private Label LabelPrayerRequestSelect;
        private ComboBox ComboBoxSundaySchoolClasses;
        private Label labelClassName;
        private TextBox TextBoxSundaySchoolClassName;
        private Label labelClassLocation;
        private TextBox TextBoxSundaySchoolClassLocation;
        private UI.RockBottomBar RockBottomBar;
        private UI.RockPillButton ButtonShowVirtualKeyboard;
        private UI.RockPillButton ButtonSundaySchoolClassClear;
        private UI.RockPillButton ButtonSundaySchoolClassAddNew;
        private UI.RockPillButton ButtonSundaySchoolClassDelete;
        private UI.RockPillButton ButtonSundaySchoolClassSave;
        private UI.RockPillButton ButtonSundaySchoolClassClose;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            RockHeaderBar = new UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardClass = new UI.RockCardPanel();
            LabelPrayerRequestSelect = new Label();
            ComboBoxSundaySchoolClasses = new ComboBox();
            labelClassName = new Label();
            TextBoxSundaySchoolClassName = new TextBox();
            labelClassLocation = new Label();
            TextBoxSundaySchoolClassLocation = new TextBox();
            RockBottomBar = new UI.RockBottomBar();
            ButtonShowVirtualKeyboard = new UI.RockPillButton();
            ButtonSundaySchoolClassClear = new UI.RockPillButton();
            ButtonSundaySchoolClassAddNew = new UI.RockPillButton();
            ButtonSundaySchoolClassDelete = new UI.RockPillButton();
            ButtonSundaySchoolClassSave = new UI.RockPillButton();
            ButtonSundaySchoolClassClose = new UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardClass.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(980, 64);
            RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            LabelBrand.BackColor = UI.RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
            LabelBrand.ForeColor = UI.RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.ClassRoom_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = UI.RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point);
            LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(710, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.ClassRoom_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = UI.RockTheme.Page;
            PanelBody.Controls.Add(CardClass);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(980, 304);
            PanelBody.TabIndex = 1;
            // 
            // CardClass
            // 
            CardClass.BackColor = UI.RockTheme.Card;
            CardClass.Controls.Add(LabelPrayerRequestSelect);
            CardClass.Controls.Add(ComboBoxSundaySchoolClasses);
            CardClass.Controls.Add(labelClassName);
            CardClass.Controls.Add(TextBoxSundaySchoolClassName);
            CardClass.Controls.Add(labelClassLocation);
            CardClass.Controls.Add(TextBoxSundaySchoolClassLocation);
            CardClass.Dock = DockStyle.Fill;
            CardClass.Location = new Point(12, 12);
            CardClass.Name = "CardClass";
            CardClass.Size = new Size(956, 280);
            CardClass.TabIndex = 0;
            // 
            // LabelPrayerRequestSelect
            // 
            LabelPrayerRequestSelect.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point);
            LabelPrayerRequestSelect.ForeColor = UI.RockTheme.Label;
            LabelPrayerRequestSelect.Location = new Point(16, 20);
            LabelPrayerRequestSelect.Name = "LabelPrayerRequestSelect";
            LabelPrayerRequestSelect.Size = new Size(120, 43);
            LabelPrayerRequestSelect.TabIndex = 0;
            LabelPrayerRequestSelect.Text = Strings.ClassRoom_LabelPrayerRequestSelect_Text;
            LabelPrayerRequestSelect.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ComboBoxSundaySchoolClasses
            // 
            ComboBoxSundaySchoolClasses.BackColor = Color.White;
            ComboBoxSundaySchoolClasses.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point);
            ComboBoxSundaySchoolClasses.ForeColor = UI.RockTheme.Label;
            ComboBoxSundaySchoolClasses.FormattingEnabled = true;
            ComboBoxSundaySchoolClasses.Location = new Point(150, 20);
            ComboBoxSundaySchoolClasses.Name = "ComboBoxSundaySchoolClasses";
            ComboBoxSundaySchoolClasses.Size = new Size(790, 38);
            ComboBoxSundaySchoolClasses.TabIndex = 1;
            // 
            // labelClassName
            // 
            labelClassName.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point);
            labelClassName.ForeColor = UI.RockTheme.Label;
            labelClassName.Location = new Point(16, 84);
            labelClassName.Name = "labelClassName";
            labelClassName.Size = new Size(120, 43);
            labelClassName.TabIndex = 2;
            labelClassName.Text = Strings.ClassRoom_labelClassName_Text;
            labelClassName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxSundaySchoolClassName
            // 
            TextBoxSundaySchoolClassName.BackColor = Color.White;
            TextBoxSundaySchoolClassName.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point);
            TextBoxSundaySchoolClassName.ForeColor = UI.RockTheme.Label;
            TextBoxSundaySchoolClassName.Location = new Point(150, 84);
            TextBoxSundaySchoolClassName.Name = "TextBoxSundaySchoolClassName";
            TextBoxSundaySchoolClassName.Size = new Size(790, 43);
            TextBoxSundaySchoolClassName.TabIndex = 0;
            // 
            // labelClassLocation
            // 
            labelClassLocation.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point);
            labelClassLocation.ForeColor = UI.RockTheme.Label;
            labelClassLocation.Location = new Point(16, 148);
            labelClassLocation.Name = "labelClassLocation";
            labelClassLocation.Size = new Size(120, 64);
            labelClassLocation.TabIndex = 4;
            labelClassLocation.Text = Strings.ClassRoom_labelClassLocation_Text;
            // 
            // TextBoxSundaySchoolClassLocation
            // 
            TextBoxSundaySchoolClassLocation.BackColor = Color.White;
            TextBoxSundaySchoolClassLocation.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point);
            TextBoxSundaySchoolClassLocation.ForeColor = UI.RockTheme.Label;
            TextBoxSundaySchoolClassLocation.Location = new Point(150, 156);
            TextBoxSundaySchoolClassLocation.Name = "TextBoxSundaySchoolClassLocation";
            TextBoxSundaySchoolClassLocation.Size = new Size(790, 43);
            TextBoxSundaySchoolClassLocation.TabIndex = 2;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonShowVirtualKeyboard);
            RockBottomBar.Controls.Add(ButtonSundaySchoolClassClear);
            RockBottomBar.Controls.Add(ButtonSundaySchoolClassAddNew);
            RockBottomBar.Controls.Add(ButtonSundaySchoolClassDelete);
            RockBottomBar.Controls.Add(ButtonSundaySchoolClassSave);
            RockBottomBar.Controls.Add(ButtonSundaySchoolClassClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = UI.RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 368);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(980, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonShowVirtualKeyboard
            // 
            ButtonShowVirtualKeyboard.BackColor = UI.RockTheme.Header;
            ButtonShowVirtualKeyboard.CenterText = true;
            ButtonShowVirtualKeyboard.FlatStyle = FlatStyle.Flat;
            ButtonShowVirtualKeyboard.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonShowVirtualKeyboard.ForeColor = UI.RockTheme.Header;
            ButtonShowVirtualKeyboard.IsLight = true;
            ButtonShowVirtualKeyboard.Location = new Point(16, 12);
            ButtonShowVirtualKeyboard.Name = "ButtonShowVirtualKeyboard";
            ButtonShowVirtualKeyboard.Size = new Size(120, 48);
            ButtonShowVirtualKeyboard.TabIndex = 6;
            ButtonShowVirtualKeyboard.TabStop = false;
            ButtonShowVirtualKeyboard.Text = Strings.ClassRoom_ButtonShowVirtualKeyboard_Text;
            ButtonShowVirtualKeyboard.UseVisualStyleBackColor = false;
            ButtonShowVirtualKeyboard.Click += ButtonShowVirtualKeyboard_Click;
            // 
            // ButtonSundaySchoolClassClear
            // 
            ButtonSundaySchoolClassClear.BackColor = UI.RockTheme.Header;
            ButtonSundaySchoolClassClear.CenterText = true;
            ButtonSundaySchoolClassClear.FlatStyle = FlatStyle.Flat;
            ButtonSundaySchoolClassClear.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSundaySchoolClassClear.ForeColor = UI.RockTheme.Header;
            ButtonSundaySchoolClassClear.IsLight = true;
            ButtonSundaySchoolClassClear.Location = new Point(178, 12);
            ButtonSundaySchoolClassClear.Name = "ButtonSundaySchoolClassClear";
            ButtonSundaySchoolClassClear.Size = new Size(120, 48);
            ButtonSundaySchoolClassClear.TabIndex = 5;
            ButtonSundaySchoolClassClear.TabStop = false;
            ButtonSundaySchoolClassClear.Text = Strings.ClassRoom_ButtonSundaySchoolClassClear_Text;
            ButtonSundaySchoolClassClear.UseVisualStyleBackColor = false;
            ButtonSundaySchoolClassClear.Click += ButtonRoomClear_Click;
            // 
            // ButtonSundaySchoolClassAddNew
            // 
            ButtonSundaySchoolClassAddNew.BackColor = UI.RockTheme.Header;
            ButtonSundaySchoolClassAddNew.CenterText = true;
            ButtonSundaySchoolClassAddNew.FlatStyle = FlatStyle.Flat;
            ButtonSundaySchoolClassAddNew.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSundaySchoolClassAddNew.ForeColor = UI.RockTheme.Header;
            ButtonSundaySchoolClassAddNew.IsLight = true;
            ButtonSundaySchoolClassAddNew.Location = new Point(310, 12);
            ButtonSundaySchoolClassAddNew.Name = "ButtonSundaySchoolClassAddNew";
            ButtonSundaySchoolClassAddNew.Size = new Size(120, 48);
            ButtonSundaySchoolClassAddNew.TabIndex = 4;
            ButtonSundaySchoolClassAddNew.Text = Strings.ClassRoom_ButtonSundaySchoolClassAddNew_Text;
            ButtonSundaySchoolClassAddNew.UseVisualStyleBackColor = false;
            ButtonSundaySchoolClassAddNew.Click += ButtonRoomAdd_Click;
            // 
            // ButtonSundaySchoolClassDelete
            // 
            ButtonSundaySchoolClassDelete.BackColor = UI.RockTheme.Header;
            ButtonSundaySchoolClassDelete.CenterText = true;
            ButtonSundaySchoolClassDelete.FlatStyle = FlatStyle.Flat;
            ButtonSundaySchoolClassDelete.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSundaySchoolClassDelete.ForeColor = UI.RockTheme.Danger;
            ButtonSundaySchoolClassDelete.IsDanger = true;
            ButtonSundaySchoolClassDelete.Location = new Point(462, 12);
            ButtonSundaySchoolClassDelete.Name = "ButtonSundaySchoolClassDelete";
            ButtonSundaySchoolClassDelete.Size = new Size(120, 48);
            ButtonSundaySchoolClassDelete.TabIndex = 5;
            ButtonSundaySchoolClassDelete.TabStop = false;
            ButtonSundaySchoolClassDelete.Text = Strings.ClassRoom_ButtonSundaySchoolClassDelete_Text;
            ButtonSundaySchoolClassDelete.UseVisualStyleBackColor = false;
            ButtonSundaySchoolClassDelete.Click += ButtonRoomDelete_Click;
            // 
            // ButtonSundaySchoolClassSave
            // 
            ButtonSundaySchoolClassSave.BackColor = UI.RockTheme.Header;
            ButtonSundaySchoolClassSave.CenterText = true;
            ButtonSundaySchoolClassSave.FlatStyle = FlatStyle.Flat;
            ButtonSundaySchoolClassSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSundaySchoolClassSave.ForeColor = Color.White;
            ButtonSundaySchoolClassSave.IsPrimary = true;
            ButtonSundaySchoolClassSave.Location = new Point(616, 12);
            ButtonSundaySchoolClassSave.Name = "ButtonSundaySchoolClassSave";
            ButtonSundaySchoolClassSave.Size = new Size(120, 48);
            ButtonSundaySchoolClassSave.TabIndex = 3;
            ButtonSundaySchoolClassSave.Text = Strings.ClassRoom_ButtonSundaySchoolClassSave_Text;
            ButtonSundaySchoolClassSave.UseVisualStyleBackColor = false;
            ButtonSundaySchoolClassSave.Click += ButtonRoomSave_Click;
            // 
            // ButtonSundaySchoolClassClose
            // 
            ButtonSundaySchoolClassClose.BackColor = UI.RockTheme.Header;
            ButtonSundaySchoolClassClose.CenterText = true;
            ButtonSundaySchoolClassClose.DialogResult = DialogResult.Cancel;
            ButtonSundaySchoolClassClose.FlatStyle = FlatStyle.Flat;
            ButtonSundaySchoolClassClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
            ButtonSundaySchoolClassClose.ForeColor = UI.RockTheme.Header;
            ButtonSundaySchoolClassClose.IsLight = true;
            ButtonSundaySchoolClassClose.Location = new Point(748, 12);
            ButtonSundaySchoolClassClose.Name = "ButtonSundaySchoolClassClose";
            ButtonSundaySchoolClassClose.Size = new Size(220, 48);
            ButtonSundaySchoolClassClose.TabIndex = 6;
            ButtonSundaySchoolClassClose.Text = Strings.ClassRoom_ButtonSundaySchoolClassClose_Text;
            ButtonSundaySchoolClassClose.UseVisualStyleBackColor = false;
            ButtonSundaySchoolClassClose.Click += ButtonRoomClose_Click;
            // 
            // FormClassRoom
            // 
            AcceptButton = ButtonSundaySchoolClassSave;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = UI.RockTheme.Page;
            CancelButton = ButtonSundaySchoolClassClose;
            ClientSize = new Size(980, 440);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = TextBoxSundaySchoolClassName;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormClassRoom";
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.ClassRoom_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardClass.ResumeLayout(false);
            CardClass.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
