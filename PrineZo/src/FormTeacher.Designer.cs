using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;
using PrineZo.CustomControls;

namespace PrineZo
{
    partial class FormTeacher
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.GroupBoxTecherInformation = new PrineZo.UI.RockCardPanel();
            this.GroupBoxTeacherContact = new PrineZo.UI.RockCardPanel();
            this.ButtonTeacherEmailListen = new PrineZo.UI.RockPillButton();
            this.ButtonTeacherPhoneListen = new PrineZo.UI.RockPillButton();
            this.TextBoxTeacherPhone = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.TextBoxTeacherEmail = new System.Windows.Forms.TextBox();
            this.GroupBoxTeacherName = new PrineZo.UI.RockCardPanel();
            this.ButtonTeacherLastNameListen = new PrineZo.UI.RockPillButton();
            this.ButtonTeacherFirstNameListen = new PrineZo.UI.RockPillButton();
            this.TextBoxTeacherFirstName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.TextBoxTeacherLastName = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.LabelPrayerRequestSelect = new System.Windows.Forms.Label();
            this.ComboBoxTeachers = new System.Windows.Forms.ComboBox();
            this.ButtonTeacherAdd = new PrineZo.UI.RockPillButton();
            this.ButtonTeacherEdit = new PrineZo.UI.RockPillButton();
            this.ButtonTeacherDelete = new PrineZo.UI.RockPillButton();
            this.ButtonShowVirtualKeyboard = new PrineZo.UI.RockPillButton();
            this.ButtonTeacherClose = new PrineZo.UI.RockPillButton();
            this.label1 = new System.Windows.Forms.Label();
            this.ButtonTeacherSave = new PrineZo.UI.RockPillButton();
            this._contact = new PrineZo.CustomControls.PersonNameContactControl();
            this.GroupBoxTecherInformation.SuspendLayout();
            this.GroupBoxTeacherContact.SuspendLayout();
            this.GroupBoxTeacherName.SuspendLayout();
            this.SuspendLayout();
            //
            // GroupBoxTecherInformation
            //
            this.GroupBoxTecherInformation.Controls.Add(this.GroupBoxTeacherContact);
            this.GroupBoxTecherInformation.Controls.Add(this.GroupBoxTeacherName);
            this.GroupBoxTecherInformation.Font = new System.Drawing.Font("Segoe UI", 24F, System.Drawing.FontStyle.Bold);
            this.GroupBoxTecherInformation.Location = new System.Drawing.Point(22, 69);
            this.GroupBoxTecherInformation.Name = "GroupBoxTecherInformation";
            this.GroupBoxTecherInformation.Size = new System.Drawing.Size(997, 321);
            this.GroupBoxTecherInformation.TabIndex = 221;
            this.GroupBoxTecherInformation.TabStop = false;
            this.GroupBoxTecherInformation.Title = Strings.Teacher_GroupBoxTecherInformation_Title;
            this.GroupBoxTecherInformation.CompactTitle = true;
            //
            // GroupBoxTeacherContact
            //
            this.GroupBoxTeacherContact.Controls.Add(this.ButtonTeacherEmailListen);
            this.GroupBoxTeacherContact.Controls.Add(this.ButtonTeacherPhoneListen);
            this.GroupBoxTeacherContact.Controls.Add(this.TextBoxTeacherPhone);
            this.GroupBoxTeacherContact.Controls.Add(this.label8);
            this.GroupBoxTeacherContact.Controls.Add(this.label9);
            this.GroupBoxTeacherContact.Controls.Add(this.TextBoxTeacherEmail);
            this.GroupBoxTeacherContact.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold);
            this.GroupBoxTeacherContact.Location = new System.Drawing.Point(12, 197);
            this.GroupBoxTeacherContact.Name = "GroupBoxTeacherContact";
            this.GroupBoxTeacherContact.Size = new System.Drawing.Size(972, 117);
            this.GroupBoxTeacherContact.TabIndex = 1;
            this.GroupBoxTeacherContact.TabStop = false;
            this.GroupBoxTeacherContact.Title = Strings.Teacher_GroupBoxTeacherContact_Title;
            this.GroupBoxTeacherContact.CompactTitle = true;
            //
            // ButtonTeacherEmailListen
            //
            this.ButtonTeacherEmailListen.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonTeacherEmailListen.FlatAppearance.BorderSize = 0;
            this.ButtonTeacherEmailListen.ForeColor = System.Drawing.Color.White;
            this.ButtonTeacherEmailListen.Location = new System.Drawing.Point(600, 32);
            this.ButtonTeacherEmailListen.Name = "ButtonTeacherEmailListen";
            this.ButtonTeacherEmailListen.CenterText = true;
            this.ButtonTeacherEmailListen.IsLight = true;
            this.ButtonTeacherEmailListen.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonTeacherEmailListen.AccessibleName = Strings.Teacher_ButtonTeacherEmailListen_AccessibleName;
            this.ButtonTeacherEmailListen.Text = Strings.Teacher_ButtonTeacherEmailListen_Text;
            this.ButtonTeacherEmailListen.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonTeacherEmailListen.Size = new System.Drawing.Size(120, 36);
            this.ButtonTeacherEmailListen.TabIndex = 236;
            this.ButtonTeacherEmailListen.UseVisualStyleBackColor = false;
            //
            // ButtonTeacherPhoneListen
            //
            this.ButtonTeacherPhoneListen.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonTeacherPhoneListen.FlatAppearance.BorderSize = 0;
            this.ButtonTeacherPhoneListen.ForeColor = System.Drawing.Color.White;
            this.ButtonTeacherPhoneListen.Location = new System.Drawing.Point(110, 32);
            this.ButtonTeacherPhoneListen.Name = "ButtonTeacherPhoneListen";
            this.ButtonTeacherPhoneListen.CenterText = true;
            this.ButtonTeacherPhoneListen.IsLight = true;
            this.ButtonTeacherPhoneListen.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonTeacherPhoneListen.AccessibleName = Strings.Teacher_ButtonTeacherPhoneListen_AccessibleName;
            this.ButtonTeacherPhoneListen.Text = Strings.Teacher_ButtonTeacherPhoneListen_Text;
            this.ButtonTeacherPhoneListen.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonTeacherPhoneListen.Size = new System.Drawing.Size(120, 36);
            this.ButtonTeacherPhoneListen.TabIndex = 235;
            this.ButtonTeacherPhoneListen.UseVisualStyleBackColor = false;
            //
            // TextBoxTeacherPhone
            //
            this.TextBoxTeacherPhone.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.TextBoxTeacherPhone.Location = new System.Drawing.Point(6, 71);
            this.TextBoxTeacherPhone.Multiline = true;
            this.TextBoxTeacherPhone.Name = "TextBoxTeacherPhone";
            this.TextBoxTeacherPhone.Size = new System.Drawing.Size(375, 36);
            this.TextBoxTeacherPhone.TabIndex = 0;
            //
            // label8
            //
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Bold);
            this.label8.Location = new System.Drawing.Point(500, 36);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(76, 30);
            this.label8.TabIndex = 23;
            this.label8.Text = Strings.Teacher_label8_Text;
            //
            // label9
            //
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Bold);
            this.label9.Location = new System.Drawing.Point(12, 36);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(86, 30);
            this.label9.TabIndex = 21;
            this.label9.Text = Strings.Teacher_label9_Text;
            //
            // TextBoxTeacherEmail
            //
            this.TextBoxTeacherEmail.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.TextBoxTeacherEmail.Location = new System.Drawing.Point(415, 71);
            this.TextBoxTeacherEmail.Multiline = true;
            this.TextBoxTeacherEmail.Name = "TextBoxTeacherEmail";
            this.TextBoxTeacherEmail.Size = new System.Drawing.Size(532, 36);
            this.TextBoxTeacherEmail.TabIndex = 1;
            //
            // GroupBoxTeacherName
            //
            this.GroupBoxTeacherName.Controls.Add(this.ButtonTeacherLastNameListen);
            this.GroupBoxTeacherName.Controls.Add(this.ButtonTeacherFirstNameListen);
            this.GroupBoxTeacherName.Controls.Add(this.TextBoxTeacherFirstName);
            this.GroupBoxTeacherName.Controls.Add(this.label6);
            this.GroupBoxTeacherName.Controls.Add(this.TextBoxTeacherLastName);
            this.GroupBoxTeacherName.Controls.Add(this.label7);
            this.GroupBoxTeacherName.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold);
            this.GroupBoxTeacherName.Location = new System.Drawing.Point(6, 49);
            this.GroupBoxTeacherName.Name = "GroupBoxTeacherName";
            this.GroupBoxTeacherName.Size = new System.Drawing.Size(978, 122);
            this.GroupBoxTeacherName.TabIndex = 0;
            this.GroupBoxTeacherName.TabStop = false;
            this.GroupBoxTeacherName.Title = Strings.Teacher_GroupBoxTeacherName_Title;
            this.GroupBoxTeacherName.CompactTitle = true;
            //
            // ButtonTeacherLastNameListen
            //
            this.ButtonTeacherLastNameListen.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonTeacherLastNameListen.FlatAppearance.BorderSize = 0;
            this.ButtonTeacherLastNameListen.ForeColor = System.Drawing.Color.White;
            this.ButtonTeacherLastNameListen.Location = new System.Drawing.Point(630, 34);
            this.ButtonTeacherLastNameListen.Name = "ButtonTeacherLastNameListen";
            this.ButtonTeacherLastNameListen.CenterText = true;
            this.ButtonTeacherLastNameListen.IsLight = true;
            this.ButtonTeacherLastNameListen.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonTeacherLastNameListen.AccessibleName = Strings.Teacher_ButtonTeacherLastNameListen_AccessibleName;
            this.ButtonTeacherLastNameListen.Text = Strings.Teacher_ButtonTeacherLastNameListen_Text;
            this.ButtonTeacherLastNameListen.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonTeacherLastNameListen.Size = new System.Drawing.Size(120, 36);
            this.ButtonTeacherLastNameListen.TabIndex = 235;
            this.ButtonTeacherLastNameListen.UseVisualStyleBackColor = false;
            //
            // ButtonTeacherFirstNameListen
            //
            this.ButtonTeacherFirstNameListen.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonTeacherFirstNameListen.FlatAppearance.BorderSize = 0;
            this.ButtonTeacherFirstNameListen.ForeColor = System.Drawing.Color.White;
            this.ButtonTeacherFirstNameListen.Location = new System.Drawing.Point(156, 34);
            this.ButtonTeacherFirstNameListen.Name = "ButtonTeacherFirstNameListen";
            this.ButtonTeacherFirstNameListen.CenterText = true;
            this.ButtonTeacherFirstNameListen.IsLight = true;
            this.ButtonTeacherFirstNameListen.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonTeacherFirstNameListen.AccessibleName = Strings.Teacher_ButtonTeacherFirstNameListen_AccessibleName;
            this.ButtonTeacherFirstNameListen.Text = Strings.Teacher_ButtonTeacherFirstNameListen_Text;
            this.ButtonTeacherFirstNameListen.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonTeacherFirstNameListen.Size = new System.Drawing.Size(120, 36);
            this.ButtonTeacherFirstNameListen.TabIndex = 234;
            this.ButtonTeacherFirstNameListen.UseVisualStyleBackColor = false;
            //
            // TextBoxTeacherFirstName
            //
            this.TextBoxTeacherFirstName.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.TextBoxTeacherFirstName.Location = new System.Drawing.Point(12, 75);
            this.TextBoxTeacherFirstName.Multiline = true;
            this.TextBoxTeacherFirstName.Name = "TextBoxTeacherFirstName";
            this.TextBoxTeacherFirstName.Size = new System.Drawing.Size(439, 36);
            this.TextBoxTeacherFirstName.TabIndex = 0;
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(12, 38);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(65, 30);
            this.label6.TabIndex = 17;
            this.label6.Text = Strings.Teacher_label6_Text;
            //
            // TextBoxTeacherLastName
            //
            this.TextBoxTeacherLastName.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.TextBoxTeacherLastName.Location = new System.Drawing.Point(475, 75);
            this.TextBoxTeacherLastName.Multiline = true;
            this.TextBoxTeacherLastName.Name = "TextBoxTeacherLastName";
            this.TextBoxTeacherLastName.Size = new System.Drawing.Size(497, 36);
            this.TextBoxTeacherLastName.TabIndex = 1;
            //
            // label7
            //
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Bold);
            this.label7.Location = new System.Drawing.Point(490, 38);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(62, 30);
            this.label7.TabIndex = 19;
            this.label7.Text = Strings.Teacher_label7_Text;
            //
            // LabelPrayerRequestSelect
            //
            this.LabelPrayerRequestSelect.AutoSize = true;
            this.LabelPrayerRequestSelect.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Bold);
            this.LabelPrayerRequestSelect.Location = new System.Drawing.Point(-95, -13);
            this.LabelPrayerRequestSelect.Name = "LabelPrayerRequestSelect";
            this.LabelPrayerRequestSelect.Size = new System.Drawing.Size(71, 30);
            this.LabelPrayerRequestSelect.TabIndex = 223;
            this.LabelPrayerRequestSelect.Text = Strings.Teacher_LabelPrayerRequestSelect_Text;
            //
            // ComboBoxTeachers
            //
            this.ComboBoxTeachers.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.ComboBoxTeachers.FormattingEnabled = true;
            this.ComboBoxTeachers.Location = new System.Drawing.Point(140, 15);
            this.ComboBoxTeachers.Name = "ComboBoxTeachers";
            this.ComboBoxTeachers.Size = new System.Drawing.Size(840, 38);
            this.ComboBoxTeachers.TabIndex = 222;
            this.ComboBoxTeachers.SelectedIndexChanged += new System.EventHandler(this.ComboBoxTeachers_SelectedIndexChanged);
            //
            // ButtonTeacherAdd
            //
            this.ButtonTeacherAdd.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonTeacherAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonTeacherAdd.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonTeacherAdd.ForeColor = System.Drawing.Color.White;
            this.ButtonTeacherAdd.Location = new System.Drawing.Point(992, 15);
            this.ButtonTeacherAdd.Name = "ButtonTeacherAdd";
            this.ButtonTeacherAdd.CenterText = true;
            this.ButtonTeacherAdd.IsLight = true;
            this.ButtonTeacherAdd.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonTeacherAdd.Size = new System.Drawing.Size(200, 48);
            this.ButtonTeacherAdd.TabIndex = 220;
            this.ButtonTeacherAdd.Text = Strings.Teacher_ButtonTeacherAdd_Text;
            this.ButtonTeacherAdd.UseVisualStyleBackColor = false;
            this.ButtonTeacherAdd.Click += new System.EventHandler(this.ButtonTeacherAdd_Click);
            //
            // ButtonTeacherEdit
            //
            this.ButtonTeacherEdit.BackColor = System.Drawing.Color.NavajoWhite;
            this.ButtonTeacherEdit.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.ButtonTeacherEdit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonTeacherEdit.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonTeacherEdit.ForeColor = System.Drawing.Color.White;
            this.ButtonTeacherEdit.Location = new System.Drawing.Point(992, 82);
            this.ButtonTeacherEdit.Name = "ButtonTeacherEdit";
            this.ButtonTeacherEdit.CenterText = true;
            this.ButtonTeacherEdit.IsLight = true;
            this.ButtonTeacherEdit.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonTeacherEdit.Size = new System.Drawing.Size(200, 48);
            this.ButtonTeacherEdit.TabIndex = 218;
            this.ButtonTeacherEdit.TabStop = false;
            this.ButtonTeacherEdit.Text = Strings.Teacher_ButtonTeacherEdit_Text;
            this.ButtonTeacherEdit.UseVisualStyleBackColor = false;
            this.ButtonTeacherEdit.Click += new System.EventHandler(this.ButtonTeacherEdit_Click);
            //
            // ButtonTeacherDelete
            //
            this.ButtonTeacherDelete.BackColor = System.Drawing.Color.NavajoWhite;
            this.ButtonTeacherDelete.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.ButtonTeacherDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonTeacherDelete.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonTeacherDelete.ForeColor = System.Drawing.Color.White;
            this.ButtonTeacherDelete.Location = new System.Drawing.Point(992, 149);
            this.ButtonTeacherDelete.Name = "ButtonTeacherDelete";
            this.ButtonTeacherDelete.CenterText = true;
            this.ButtonTeacherDelete.IsDanger = true;
            this.ButtonTeacherDelete.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.ButtonTeacherDelete.Size = new System.Drawing.Size(200, 48);
            this.ButtonTeacherDelete.TabIndex = 219;
            this.ButtonTeacherDelete.TabStop = false;
            this.ButtonTeacherDelete.Text = Strings.Teacher_ButtonTeacherDelete_Text;
            this.ButtonTeacherDelete.UseVisualStyleBackColor = false;
            this.ButtonTeacherDelete.Click += new System.EventHandler(this.ButtonTeacherDelete_Click);
            //
            // ButtonShowVirtualKeyboard
            //
            this.ButtonShowVirtualKeyboard.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonShowVirtualKeyboard.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonShowVirtualKeyboard.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonShowVirtualKeyboard.ForeColor = System.Drawing.Color.White;
            this.ButtonShowVirtualKeyboard.Location = new System.Drawing.Point(16, 12);
            this.ButtonShowVirtualKeyboard.Name = "ButtonShowVirtualKeyboard";
            this.ButtonShowVirtualKeyboard.CenterText = true;
            this.ButtonShowVirtualKeyboard.IsLight = true;
            this.ButtonShowVirtualKeyboard.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonShowVirtualKeyboard.Size = new System.Drawing.Size(200, 48);
            this.ButtonShowVirtualKeyboard.TabIndex = 217;
            this.ButtonShowVirtualKeyboard.Text = Strings.Teacher_ButtonShowVirtualKeyboard_Text;
            this.ButtonShowVirtualKeyboard.UseVisualStyleBackColor = false;
            this.ButtonShowVirtualKeyboard.Click += new System.EventHandler(this.ButtonShowVirtualKeyboard_Click);
            //
            // ButtonTeacherClose
            //
            this.ButtonTeacherClose.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonTeacherClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonTeacherClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonTeacherClose.ForeColor = System.Drawing.Color.White;
            this.ButtonTeacherClose.Location = new System.Drawing.Point(988, 12);
            this.ButtonTeacherClose.Name = "ButtonTeacherClose";
            this.ButtonTeacherClose.CenterText = true;
            this.ButtonTeacherClose.IsLight = true;
            this.ButtonTeacherClose.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonTeacherClose.Size = new System.Drawing.Size(200, 48);
            this.ButtonTeacherClose.TabIndex = 216;
            this.ButtonTeacherClose.Text = Strings.Teacher_ButtonTeacherClose_Text;
            this.ButtonTeacherClose.UseVisualStyleBackColor = false;
            this.ButtonTeacherClose.Click += new System.EventHandler(this.ButtonTeacherClose_Click);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(21, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 30);
            this.label1.TabIndex = 224;
            this.label1.Text = Strings.Teacher_label1_Text;
            //
            // ButtonTeacherSave
            //
            this.ButtonTeacherSave.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonTeacherSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonTeacherSave.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonTeacherSave.ForeColor = System.Drawing.Color.White;
            this.ButtonTeacherSave.Location = new System.Drawing.Point(992, 318);
            this.ButtonTeacherSave.Name = "ButtonTeacherSave";
            this.ButtonTeacherSave.CenterText = true;
            this.ButtonTeacherSave.IsPrimary = true;
            this.ButtonTeacherSave.ForeColor = System.Drawing.Color.White;
            this.ButtonTeacherSave.Size = new System.Drawing.Size(200, 48);
            this.ButtonTeacherSave.TabIndex = 225;
            this.ButtonTeacherSave.Text = Strings.Teacher_ButtonTeacherSave_Text;
            this.ButtonTeacherSave.UseVisualStyleBackColor = false;
            this.ButtonTeacherSave.Click += new System.EventHandler(this.ButtonTeacherSave_Click);
            // 
            // _contact
            // 
            this._contact.Location = new System.Drawing.Point(0, 0);
            this._contact.Name = "_contact";
            this._contact.Size = new System.Drawing.Size(0, 0);
            this._contact.TabStop = false;
            this._contact.Visible = false;
            //
            // RockHeaderBar + body + bottom bar
            //
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(1204, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.Teacher_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(934, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.Teacher_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new System.Drawing.Size(1204, 463);
            this.PanelBody.TabIndex = 1;
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonShowVirtualKeyboard);
            this.RockBottomBar.Controls.Add(this.ButtonTeacherClose);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 527);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(1204, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // PanelBody
            //
            this.PanelBody.Controls.Add(this.ButtonTeacherSave);
            this.PanelBody.Controls.Add(this.label1);
            this.PanelBody.Controls.Add(this.GroupBoxTecherInformation);
            this.PanelBody.Controls.Add(this.ComboBoxTeachers);
            this.PanelBody.Controls.Add(this.ButtonTeacherAdd);
            this.PanelBody.Controls.Add(this.ButtonTeacherEdit);
            this.PanelBody.Controls.Add(this.ButtonTeacherDelete);
            this.PanelBody.Controls.Add(this._contact);
            //
            // FormTeacher main
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.ClientSize = new System.Drawing.Size(1204, 599);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.TextBoxTeacherFirstName;
            this.Name = "FormTeacher";
            this.Text = Strings.Teacher_Form_Text;
            this.GroupBoxTecherInformation.ResumeLayout(false);
            this.GroupBoxTeacherContact.ResumeLayout(false);
            this.GroupBoxTeacherContact.PerformLayout();
            this.GroupBoxTeacherName.ResumeLayout(false);
            this.GroupBoxTeacherName.PerformLayout();
            this.RockHeaderBar.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private RockCardPanel GroupBoxTecherInformation;
        private RockCardPanel GroupBoxTeacherContact;
        private System.Windows.Forms.TextBox TextBoxTeacherPhone;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox TextBoxTeacherEmail;
        private RockCardPanel GroupBoxTeacherName;
        private System.Windows.Forms.TextBox TextBoxTeacherFirstName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox TextBoxTeacherLastName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label LabelPrayerRequestSelect;
        private System.Windows.Forms.ComboBox ComboBoxTeachers;
        private PrineZo.UI.RockPillButton ButtonTeacherAdd;
        private PrineZo.UI.RockPillButton ButtonTeacherEdit;
        private PrineZo.UI.RockPillButton ButtonTeacherDelete;
        private PrineZo.UI.RockPillButton ButtonShowVirtualKeyboard;
        private PrineZo.UI.RockPillButton ButtonTeacherClose;
        private System.Windows.Forms.Label label1;
        private PrineZo.UI.RockPillButton ButtonTeacherSave;
        private PrineZo.UI.RockPillButton ButtonTeacherFirstNameListen;
        private PrineZo.UI.RockPillButton ButtonTeacherEmailListen;
        private PrineZo.UI.RockPillButton ButtonTeacherPhoneListen;
        private PrineZo.UI.RockPillButton ButtonTeacherLastNameListen;
        private PrineZo.CustomControls.PersonNameContactControl _contact;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private PrineZo.UI.RockBottomBar RockBottomBar;
    }
}
