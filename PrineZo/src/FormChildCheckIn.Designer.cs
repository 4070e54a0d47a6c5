using System.Linq;

namespace PrineZo
{
    partial class FormChildCheckIn
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonChildCheckInHelp = new PrineZo.UI.RockPillButton();
            this.ButtonVirtualKeyboard = new PrineZo.UI.RockPillButton();
            this.ButtonTabBack = new PrineZo.UI.RockPillButton();
            this.ButtonTabNext = new PrineZo.UI.RockPillButton();
            this.ButtonChildCheckInClose = new PrineZo.UI.RockPillButton();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.GroupBoxChildName = new PrineZo.UI.RockCardPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.TextBoxChildFirstName = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.TextBoxChildLastName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.TextBoxChildPreferredName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.ComboBoxAllRegisteredChildren = new System.Windows.Forms.ComboBox();
            this.TextBoxChildID = new System.Windows.Forms.TextBox();
            this._labelLinkedPerson = new System.Windows.Forms.Label();
            this._buttonLinkPerson = new PrineZo.UI.RockPillButton();
            this._buttonUnmatchedChildren = new PrineZo.UI.RockPillButton();
            this.GroupBoxChildGender = new PrineZo.UI.RockCardPanel();
            this.RadioButtonChildFemale = new System.Windows.Forms.RadioButton();
            this.RadioButtonChildMale = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new PrineZo.UI.RockCardPanel();
            this.ComboBoxChildDateOfBirthMonth = new System.Windows.Forms.ComboBox();
            this.ComboBoxChildDateOfBirthDay = new System.Windows.Forms.ComboBox();
            this.ComboBoxChildDateOfBirthYear = new System.Windows.Forms.ComboBox();
            this.GroupBoxChildInformation = new PrineZo.UI.RockCardPanel();
            this.PictureBoxChild = new System.Windows.Forms.PictureBox();
            this.ButtonTakePictureChild = new PrineZo.UI.RockPillButton();
            this.label7 = new System.Windows.Forms.Label();
            this.TextBoxChildAllergies = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.TextBoxChildMedical = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.ComboBoxAuthorizedPickups = new System.Windows.Forms.ComboBox();
            this.ButtonAuthorizedPickups = new PrineZo.UI.RockPillButton();
            this._labelPickupCaption = new System.Windows.Forms.Label();
            this._pictureAuthorizedPickup = new System.Windows.Forms.PictureBox();
            this.LabelChildMatchingNumber = new System.Windows.Forms.Label();
            this.TextBoxChildMatchingNumber = new System.Windows.Forms.TextBox();
            this.PictureBoxCheckedIn = new System.Windows.Forms.PictureBox();
            this.PictureBoxCheckedOut = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.TextBoxChildNumberVisits = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.DateTimePickerLastVisit = new System.Windows.Forms.DateTimePicker();
            this.LabelVisitorID = new System.Windows.Forms.Label();
            this.LabelVisitorNumberVisits = new System.Windows.Forms.Label();
            this.LabelVisitorDateLastVisit = new System.Windows.Forms.Label();
            this.GroupBoxClassInformation = new PrineZo.UI.RockCardPanel();
            this.label24 = new System.Windows.Forms.Label();
            this.ComboBoxSundaySchoolClasses = new System.Windows.Forms.ComboBox();
            this.ButtonChildrenCheckInClasses = new PrineZo.UI.RockPillButton();
            this.label19 = new System.Windows.Forms.Label();
            this.ComboBoxTeachers = new System.Windows.Forms.ComboBox();
            this.ButtonTeachers = new PrineZo.UI.RockPillButton();
            this.label3 = new System.Windows.Forms.Label();
            this.ComboBoxRooms = new System.Windows.Forms.ComboBox();
            this.ButtonRooms = new PrineZo.UI.RockPillButton();
            this.label4 = new System.Windows.Forms.Label();
            this.DateTimePickerCurrentDay = new System.Windows.Forms.DateTimePicker();
            this.DateTimePickerCheckIn = new System.Windows.Forms.DateTimePicker();
            this.DateTimePickerCheckOut = new System.Windows.Forms.DateTimePicker();
            this.ButtonSaveChildCheckIn = new PrineZo.UI.RockPillButton();
            this.ButtonCheckInCheckOutChild = new PrineZo.UI.RockPillButton();
            this.ButtonPrintChildAndPickupLabels = new PrineZo.UI.RockPillButton();
            this.ButtonPageParent = new PrineZo.UI.RockPillButton();
            this.ButtonShowProPresenterPickup = new PrineZo.UI.RockPillButton();
            this.ButtonClearProPresenterPickup = new PrineZo.UI.RockPillButton();
            this.ButtonChildCLear = new PrineZo.UI.RockPillButton();
            this.ButtonChildCheckInClearForm = new PrineZo.UI.RockPillButton();
            this.ButtonChildDelete = new PrineZo.UI.RockPillButton();
            this._childNames = new PrineZo.CustomControls.PersonNameContactControl();
            this.SuspendLayout();
            // RockHeaderBar
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.Height = 64;
            this.RockHeaderBar.Name = "RockHeaderBar";
            // LabelBrand
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelBrand.Location = new System.Drawing.Point(20, 18);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(200, 30);
            this.LabelBrand.Text = Strings.ChildCheckIn_LabelBrand_Text;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            // LabelPageTitle
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelPageTitle.Location = new System.Drawing.Point(240, 18);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(600, 30);
            this.LabelPageTitle.Text = Strings.ChildCheckIn_LabelPageTitle_Text;
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            // RockBottomBar
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.Height = 72;
            this.RockBottomBar.Name = "RockBottomBar";
            // ButtonChildCheckInHelp
            this.ButtonChildCheckInHelp.CenterText = true;
            this.ButtonChildCheckInHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonChildCheckInHelp.IsLight = true;
            this.ButtonChildCheckInHelp.Location = new System.Drawing.Point(16, 12);
            this.ButtonChildCheckInHelp.Name = "ButtonChildCheckInHelp";
            this.ButtonChildCheckInHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonChildCheckInHelp.Text = Strings.ChildCheckIn_ButtonChildCheckInHelp_Text;
            this.ButtonChildCheckInHelp.Click += new System.EventHandler(this.ButtonChildCheckInHelp_Click);
            this.RockBottomBar.Controls.Add(this.ButtonChildCheckInHelp);
            this.ButtonChildCheckInHelp.AccessibleName = Strings.ChildCheckIn_ButtonChildCheckInHelp_AccessibleName;
            // ButtonVirtualKeyboard
            this.ButtonVirtualKeyboard.CenterText = true;
            this.ButtonVirtualKeyboard.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonVirtualKeyboard.IsLight = true;
            this.ButtonVirtualKeyboard.Location = new System.Drawing.Point(148, 12);
            this.ButtonVirtualKeyboard.Name = "ButtonVirtualKeyboard";
            this.ButtonVirtualKeyboard.Size = new System.Drawing.Size(200, 48);
            this.ButtonVirtualKeyboard.Text = Strings.ChildCheckIn_ButtonVirtualKeyboard_Text;
            this.ButtonVirtualKeyboard.Click += new System.EventHandler(this.ButtonVirtualKeyboard_Click);
            this.RockBottomBar.Controls.Add(this.ButtonVirtualKeyboard);
            // ButtonTabBack
            this.ButtonTabBack.CenterText = true;
            this.ButtonTabBack.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonTabBack.IsLight = true;
            this.ButtonTabBack.Location = new System.Drawing.Point(360, 12);
            this.ButtonTabBack.Name = "ButtonTabBack";
            this.ButtonTabBack.Size = new System.Drawing.Size(120, 48);
            this.ButtonTabBack.Text = Strings.ChildCheckIn_ButtonTabBack_Text;
            this.RockBottomBar.Controls.Add(this.ButtonTabBack);
            // ButtonTabNext
            this.ButtonTabNext.CenterText = true;
            this.ButtonTabNext.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonTabNext.IsLight = true;
            this.ButtonTabNext.Location = new System.Drawing.Point(492, 12);
            this.ButtonTabNext.Name = "ButtonTabNext";
            this.ButtonTabNext.Size = new System.Drawing.Size(120, 48);
            this.ButtonTabNext.Text = Strings.ChildCheckIn_ButtonTabNext_Text;
            this.RockBottomBar.Controls.Add(this.ButtonTabNext);
            // ButtonChildCheckInClose
            this.ButtonChildCheckInClose.CenterText = true;
            this.ButtonChildCheckInClose.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonChildCheckInClose.Location = new System.Drawing.Point(1260, 12);
            this.ButtonChildCheckInClose.Name = "ButtonChildCheckInClose";
            this.ButtonChildCheckInClose.Size = new System.Drawing.Size(160, 48);
            this.ButtonChildCheckInClose.Text = Strings.ChildCheckIn_ButtonChildCheckInClose_Text;
            this.ButtonChildCheckInClose.Click += new System.EventHandler(this.ButtonChildCheckInClose_Click);
            this.RockBottomBar.Controls.Add(this.ButtonChildCheckInClose);
            // PanelBody
            this.PanelBody.AutoScroll = true;
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Name = "PanelBody";
            // GroupBoxChildName
            this.GroupBoxChildName.Location = new System.Drawing.Point(16, 16);
            this.GroupBoxChildName.Name = "GroupBoxChildName";
            this.GroupBoxChildName.Size = new System.Drawing.Size(370, 420);
            this.PanelBody.Controls.Add(this.GroupBoxChildName);
            // label1
            this.label1.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(330, 28);
            this.label1.Text = Strings.ChildCheckIn_label1_Text;
            this.GroupBoxChildName.Controls.Add(this.label1);
            // TextBoxChildFirstName
            this.TextBoxChildFirstName.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.TextBoxChildFirstName.Location = new System.Drawing.Point(16, 46);
            this.TextBoxChildFirstName.Name = "TextBoxChildFirstName";
            this.TextBoxChildFirstName.Size = new System.Drawing.Size(330, 32);
            this.TextBoxChildFirstName.Tag = "child first name";
            this.TextBoxChildFirstName.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxChildFirstName.Leave += new System.EventHandler(this.TextBox_Leave);
            this.TextBoxChildFirstName.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            this.GroupBoxChildName.Controls.Add(this.TextBoxChildFirstName);
            // label9
            this.label9.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label9.Location = new System.Drawing.Point(16, 88);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(330, 28);
            this.label9.Text = Strings.ChildCheckIn_label9_Text;
            this.GroupBoxChildName.Controls.Add(this.label9);
            // TextBoxChildLastName
            this.TextBoxChildLastName.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.TextBoxChildLastName.Location = new System.Drawing.Point(16, 118);
            this.TextBoxChildLastName.Name = "TextBoxChildLastName";
            this.TextBoxChildLastName.Size = new System.Drawing.Size(330, 32);
            this.TextBoxChildLastName.Tag = "child last name";
            this.TextBoxChildLastName.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxChildLastName.Leave += new System.EventHandler(this.TextBox_Leave);
            this.TextBoxChildLastName.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            this.GroupBoxChildName.Controls.Add(this.TextBoxChildLastName);
            // label2
            this.label2.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label2.Location = new System.Drawing.Point(16, 160);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(330, 28);
            this.label2.Text = Strings.ChildCheckIn_label2_Text;
            this.GroupBoxChildName.Controls.Add(this.label2);
            // TextBoxChildPreferredName
            this.TextBoxChildPreferredName.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.TextBoxChildPreferredName.Location = new System.Drawing.Point(16, 190);
            this.TextBoxChildPreferredName.Name = "TextBoxChildPreferredName";
            this.TextBoxChildPreferredName.Size = new System.Drawing.Size(330, 32);
            this.TextBoxChildPreferredName.Tag = "child preferred name";
            this.TextBoxChildPreferredName.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxChildPreferredName.Leave += new System.EventHandler(this.TextBox_Leave);
            this.TextBoxChildPreferredName.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            this.GroupBoxChildName.Controls.Add(this.TextBoxChildPreferredName);
            // label6
            this.label6.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label6.Location = new System.Drawing.Point(16, 232);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(330, 28);
            this.label6.Text = Strings.ChildCheckIn_label6_Text;
            this.GroupBoxChildName.Controls.Add(this.label6);
            // ComboBoxAllRegisteredChildren
            this.ComboBoxAllRegisteredChildren.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxAllRegisteredChildren.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.ComboBoxAllRegisteredChildren.Location = new System.Drawing.Point(16, 262);
            this.ComboBoxAllRegisteredChildren.Name = "ComboBoxAllRegisteredChildren";
            this.ComboBoxAllRegisteredChildren.Size = new System.Drawing.Size(330, 33);
            this.ComboBoxAllRegisteredChildren.SelectedIndexChanged += new System.EventHandler(this.ComboBoxAllRegisteredChildren_SelectedIndexChanged);
            this.GroupBoxChildName.Controls.Add(this.ComboBoxAllRegisteredChildren);
            // TextBoxChildID
            this.TextBoxChildID.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.TextBoxChildID.Location = new System.Drawing.Point(16, 304);
            this.TextBoxChildID.Name = "TextBoxChildID";
            this.TextBoxChildID.Size = new System.Drawing.Size(120, 32);
            this.GroupBoxChildName.Controls.Add(this.TextBoxChildID);
            this.TextBoxChildID.ReadOnly = true;
            this.TextBoxChildID.Visible = false;
            // _labelLinkedPerson
            this._labelLinkedPerson.Font = new System.Drawing.Font("Segoe UI", 12F);
            this._labelLinkedPerson.Location = new System.Drawing.Point(16, 344);
            this._labelLinkedPerson.Name = "_labelLinkedPerson";
            this._labelLinkedPerson.Size = new System.Drawing.Size(330, 28);
            this._labelLinkedPerson.Text = Strings.ChildCheckIn__labelLinkedPerson_Text;
            this.GroupBoxChildName.Controls.Add(this._labelLinkedPerson);
            // _buttonLinkPerson
            this._buttonLinkPerson.CenterText = true;
            this._buttonLinkPerson.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this._buttonLinkPerson.IsLight = true;
            this._buttonLinkPerson.Location = new System.Drawing.Point(16, 372);
            this._buttonLinkPerson.Name = "_buttonLinkPerson";
            this._buttonLinkPerson.Size = new System.Drawing.Size(160, 40);
            this._buttonLinkPerson.Text = Strings.ChildCheckIn__buttonLinkPerson_Text;
            this._buttonLinkPerson.Click += new System.EventHandler(this.ButtonLinkChildToPerson_Click);
            this.GroupBoxChildName.Controls.Add(this._buttonLinkPerson);
            // _buttonUnmatchedChildren
            this._buttonUnmatchedChildren.CenterText = true;
            this._buttonUnmatchedChildren.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this._buttonUnmatchedChildren.IsLight = true;
            this._buttonUnmatchedChildren.Location = new System.Drawing.Point(186, 372);
            this._buttonUnmatchedChildren.Name = "_buttonUnmatchedChildren";
            this._buttonUnmatchedChildren.Size = new System.Drawing.Size(160, 40);
            this._buttonUnmatchedChildren.Text = Strings.ChildCheckIn__buttonUnmatchedChildren_Text;
            this._buttonUnmatchedChildren.Click += new System.EventHandler(this.ButtonUnmatchedChildren_Click);
            this.GroupBoxChildName.Controls.Add(this._buttonUnmatchedChildren);
            // GroupBoxChildGender
            this.GroupBoxChildGender.Location = new System.Drawing.Point(16, 448);
            this.GroupBoxChildGender.Name = "GroupBoxChildGender";
            this.GroupBoxChildGender.Size = new System.Drawing.Size(370, 64);
            this.PanelBody.Controls.Add(this.GroupBoxChildGender);
            // RadioButtonChildFemale
            this.RadioButtonChildFemale.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.RadioButtonChildFemale.Location = new System.Drawing.Point(16, 16);
            this.RadioButtonChildFemale.Name = "RadioButtonChildFemale";
            this.RadioButtonChildFemale.Size = new System.Drawing.Size(140, 32);
            this.RadioButtonChildFemale.Text = Strings.ChildCheckIn_RadioButtonChildFemale_Text;
            this.GroupBoxChildGender.Controls.Add(this.RadioButtonChildFemale);
            // RadioButtonChildMale
            this.RadioButtonChildMale.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.RadioButtonChildMale.Location = new System.Drawing.Point(180, 16);
            this.RadioButtonChildMale.Name = "RadioButtonChildMale";
            this.RadioButtonChildMale.Size = new System.Drawing.Size(140, 32);
            this.RadioButtonChildMale.Text = Strings.ChildCheckIn_RadioButtonChildMale_Text;
            this.GroupBoxChildGender.Controls.Add(this.RadioButtonChildMale);
            this.GroupBoxChildGender.Enter += new System.EventHandler(this.GroupBox_Enter);
            this.GroupBoxChildGender.Leave += new System.EventHandler(this.GroupBox_Leave);
            // groupBox1
            this.groupBox1.Location = new System.Drawing.Point(16, 524);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(370, 100);
            this.groupBox1.Title = Strings.ChildCheckIn_groupBox1_Title;
            this.PanelBody.Controls.Add(this.groupBox1);
            // ComboBoxChildDateOfBirthMonth
            this.ComboBoxChildDateOfBirthMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxChildDateOfBirthMonth.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.ComboBoxChildDateOfBirthMonth.Location = new System.Drawing.Point(16, 44);
            this.ComboBoxChildDateOfBirthMonth.Name = "ComboBoxChildDateOfBirthMonth";
            this.ComboBoxChildDateOfBirthMonth.Size = new System.Drawing.Size(130, 33);
            this.groupBox1.Controls.Add(this.ComboBoxChildDateOfBirthMonth);
            // ComboBoxChildDateOfBirthDay
            this.ComboBoxChildDateOfBirthDay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxChildDateOfBirthDay.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.ComboBoxChildDateOfBirthDay.Location = new System.Drawing.Point(154, 44);
            this.ComboBoxChildDateOfBirthDay.Name = "ComboBoxChildDateOfBirthDay";
            this.ComboBoxChildDateOfBirthDay.Size = new System.Drawing.Size(80, 33);
            this.groupBox1.Controls.Add(this.ComboBoxChildDateOfBirthDay);
            // ComboBoxChildDateOfBirthYear
            this.ComboBoxChildDateOfBirthYear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxChildDateOfBirthYear.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.ComboBoxChildDateOfBirthYear.Location = new System.Drawing.Point(242, 44);
            this.ComboBoxChildDateOfBirthYear.Name = "ComboBoxChildDateOfBirthYear";
            this.ComboBoxChildDateOfBirthYear.Size = new System.Drawing.Size(110, 33);
            this.groupBox1.Controls.Add(this.ComboBoxChildDateOfBirthYear);
            this.ComboBoxChildDateOfBirthMonth.Items.AddRange(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.MonthNames.Where(name => name.Length > 0).ToArray());
            this.ComboBoxChildDateOfBirthDay.Items.AddRange(Enumerable.Range(1, 31).Select(day => (object)day.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray());
            // GroupBoxChildInformation
            this.GroupBoxChildInformation.Location = new System.Drawing.Point(400, 16);
            this.GroupBoxChildInformation.Name = "GroupBoxChildInformation";
            this.GroupBoxChildInformation.Size = new System.Drawing.Size(1040, 330);
            this.GroupBoxChildInformation.Title = Strings.ChildCheckIn_GroupBoxChildInformation_Title;
            this.PanelBody.Controls.Add(this.GroupBoxChildInformation);
            // PictureBoxChild
            this.PictureBoxChild.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PictureBoxChild.Location = new System.Drawing.Point(16, 44);
            this.PictureBoxChild.Name = "PictureBoxChild";
            this.PictureBoxChild.Size = new System.Drawing.Size(180, 200);
            this.PictureBoxChild.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.GroupBoxChildInformation.Controls.Add(this.PictureBoxChild);
            // ButtonTakePictureChild
            this.ButtonTakePictureChild.CenterText = true;
            this.ButtonTakePictureChild.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonTakePictureChild.IsLight = true;
            this.ButtonTakePictureChild.Location = new System.Drawing.Point(16, 256);
            this.ButtonTakePictureChild.Name = "ButtonTakePictureChild";
            this.ButtonTakePictureChild.Size = new System.Drawing.Size(180, 44);
            this.ButtonTakePictureChild.Text = Strings.ChildCheckIn_ButtonTakePictureChild_Text;
            this.ButtonTakePictureChild.Click += new System.EventHandler(this.ButtonTakePictureChild_Click);
            this.GroupBoxChildInformation.Controls.Add(this.ButtonTakePictureChild);
            // label7
            this.label7.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label7.Location = new System.Drawing.Point(212, 44);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(150, 28);
            this.label7.Text = Strings.ChildCheckIn_label7_Text;
            this.GroupBoxChildInformation.Controls.Add(this.label7);
            // TextBoxChildAllergies
            this.TextBoxChildAllergies.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.TextBoxChildAllergies.Location = new System.Drawing.Point(372, 40);
            this.TextBoxChildAllergies.Name = "TextBoxChildAllergies";
            this.TextBoxChildAllergies.Size = new System.Drawing.Size(360, 32);
            this.TextBoxChildAllergies.Tag = "child allergies";
            this.TextBoxChildAllergies.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxChildAllergies.Leave += new System.EventHandler(this.TextBox_Leave);
            this.TextBoxChildAllergies.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            this.GroupBoxChildInformation.Controls.Add(this.TextBoxChildAllergies);
            // label10
            this.label10.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label10.Location = new System.Drawing.Point(212, 88);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(150, 28);
            this.label10.Text = Strings.ChildCheckIn_label10_Text;
            this.GroupBoxChildInformation.Controls.Add(this.label10);
            // TextBoxChildMedical
            this.TextBoxChildMedical.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.TextBoxChildMedical.Location = new System.Drawing.Point(372, 84);
            this.TextBoxChildMedical.Name = "TextBoxChildMedical";
            this.TextBoxChildMedical.Size = new System.Drawing.Size(360, 32);
            this.TextBoxChildMedical.Tag = "child medical notes";
            this.TextBoxChildMedical.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxChildMedical.Leave += new System.EventHandler(this.TextBox_Leave);
            this.TextBoxChildMedical.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            this.GroupBoxChildInformation.Controls.Add(this.TextBoxChildMedical);
            // label18
            this.label18.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label18.Location = new System.Drawing.Point(212, 132);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(150, 28);
            this.label18.Text = Strings.ChildCheckIn_label18_Text;
            this.GroupBoxChildInformation.Controls.Add(this.label18);
            // ComboBoxAuthorizedPickups
            this.ComboBoxAuthorizedPickups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxAuthorizedPickups.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.ComboBoxAuthorizedPickups.Location = new System.Drawing.Point(372, 128);
            this.ComboBoxAuthorizedPickups.Name = "ComboBoxAuthorizedPickups";
            this.ComboBoxAuthorizedPickups.Size = new System.Drawing.Size(360, 33);
            this.GroupBoxChildInformation.Controls.Add(this.ComboBoxAuthorizedPickups);
            // ButtonAuthorizedPickups
            this.ButtonAuthorizedPickups.CenterText = true;
            this.ButtonAuthorizedPickups.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonAuthorizedPickups.IsLight = true;
            this.ButtonAuthorizedPickups.Location = new System.Drawing.Point(372, 172);
            this.ButtonAuthorizedPickups.Name = "ButtonAuthorizedPickups";
            this.ButtonAuthorizedPickups.Size = new System.Drawing.Size(260, 44);
            this.ButtonAuthorizedPickups.Text = Strings.ChildCheckIn_ButtonAuthorizedPickups_Text;
            this.ButtonAuthorizedPickups.Click += new System.EventHandler(this.ButtonAuthorizedPickups_Click);
            this.GroupBoxChildInformation.Controls.Add(this.ButtonAuthorizedPickups);
            // _labelPickupCaption
            this._labelPickupCaption.Font = new System.Drawing.Font("Segoe UI", 12F);
            this._labelPickupCaption.Location = new System.Drawing.Point(754, 40);
            this._labelPickupCaption.Name = "_labelPickupCaption";
            this._labelPickupCaption.Size = new System.Drawing.Size(260, 28);
            this._labelPickupCaption.Text = Strings.ChildCheckIn__labelPickupCaption_Text;
            this.GroupBoxChildInformation.Controls.Add(this._labelPickupCaption);
            // _pictureAuthorizedPickup
            this._pictureAuthorizedPickup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._pictureAuthorizedPickup.Location = new System.Drawing.Point(754, 70);
            this._pictureAuthorizedPickup.Name = "_pictureAuthorizedPickup";
            this._pictureAuthorizedPickup.Size = new System.Drawing.Size(150, 100);
            this._pictureAuthorizedPickup.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.GroupBoxChildInformation.Controls.Add(this._pictureAuthorizedPickup);
            // LabelChildMatchingNumber
            this.LabelChildMatchingNumber.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelChildMatchingNumber.Location = new System.Drawing.Point(212, 232);
            this.LabelChildMatchingNumber.Name = "LabelChildMatchingNumber";
            this.LabelChildMatchingNumber.Size = new System.Drawing.Size(150, 28);
            this.LabelChildMatchingNumber.Text = Strings.ChildCheckIn_LabelChildMatchingNumber_Text;
            this.GroupBoxChildInformation.Controls.Add(this.LabelChildMatchingNumber);
            // TextBoxChildMatchingNumber
            this.TextBoxChildMatchingNumber.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.TextBoxChildMatchingNumber.Location = new System.Drawing.Point(372, 228);
            this.TextBoxChildMatchingNumber.Name = "TextBoxChildMatchingNumber";
            this.TextBoxChildMatchingNumber.Size = new System.Drawing.Size(120, 32);
            this.TextBoxChildMatchingNumber.Tag = "matching number";
            this.TextBoxChildMatchingNumber.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxChildMatchingNumber.Leave += new System.EventHandler(this.TextBox_Leave);
            this.TextBoxChildMatchingNumber.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            this.GroupBoxChildInformation.Controls.Add(this.TextBoxChildMatchingNumber);
            // PictureBoxCheckedIn
            this.PictureBoxCheckedIn.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PictureBoxCheckedIn.Location = new System.Drawing.Point(510, 226);
            this.PictureBoxCheckedIn.Name = "PictureBoxCheckedIn";
            this.PictureBoxCheckedIn.Size = new System.Drawing.Size(40, 40);
            this.PictureBoxCheckedIn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.GroupBoxChildInformation.Controls.Add(this.PictureBoxCheckedIn);
            // PictureBoxCheckedOut
            this.PictureBoxCheckedOut.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PictureBoxCheckedOut.Location = new System.Drawing.Point(560, 226);
            this.PictureBoxCheckedOut.Name = "PictureBoxCheckedOut";
            this.PictureBoxCheckedOut.Size = new System.Drawing.Size(40, 40);
            this.PictureBoxCheckedOut.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.GroupBoxChildInformation.Controls.Add(this.PictureBoxCheckedOut);
            // label5
            this.label5.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label5.Location = new System.Drawing.Point(212, 280);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(150, 28);
            this.label5.Text = Strings.ChildCheckIn_label5_Text;
            this.GroupBoxChildInformation.Controls.Add(this.label5);
            // TextBoxChildNumberVisits
            this.TextBoxChildNumberVisits.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.TextBoxChildNumberVisits.Location = new System.Drawing.Point(372, 276);
            this.TextBoxChildNumberVisits.Name = "TextBoxChildNumberVisits";
            this.TextBoxChildNumberVisits.Size = new System.Drawing.Size(80, 32);
            this.GroupBoxChildInformation.Controls.Add(this.TextBoxChildNumberVisits);
            // label8
            this.label8.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label8.Location = new System.Drawing.Point(470, 280);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(120, 28);
            this.label8.Text = Strings.ChildCheckIn_label8_Text;
            this.GroupBoxChildInformation.Controls.Add(this.label8);
            // DateTimePickerLastVisit
            this.DateTimePickerLastVisit.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.DateTimePickerLastVisit.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTimePickerLastVisit.Location = new System.Drawing.Point(600, 276);
            this.DateTimePickerLastVisit.Name = "DateTimePickerLastVisit";
            this.DateTimePickerLastVisit.Size = new System.Drawing.Size(180, 32);
            this.GroupBoxChildInformation.Controls.Add(this.DateTimePickerLastVisit);
            // LabelVisitorID
            this.LabelVisitorID.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelVisitorID.Location = new System.Drawing.Point(800, 240);
            this.LabelVisitorID.Name = "LabelVisitorID";
            this.LabelVisitorID.Size = new System.Drawing.Size(220, 28);
            this.GroupBoxChildInformation.Controls.Add(this.LabelVisitorID);
            // LabelVisitorNumberVisits
            this.LabelVisitorNumberVisits.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelVisitorNumberVisits.Location = new System.Drawing.Point(800, 268);
            this.LabelVisitorNumberVisits.Name = "LabelVisitorNumberVisits";
            this.LabelVisitorNumberVisits.Size = new System.Drawing.Size(220, 28);
            this.GroupBoxChildInformation.Controls.Add(this.LabelVisitorNumberVisits);
            // LabelVisitorDateLastVisit
            this.LabelVisitorDateLastVisit.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelVisitorDateLastVisit.Location = new System.Drawing.Point(800, 296);
            this.LabelVisitorDateLastVisit.Name = "LabelVisitorDateLastVisit";
            this.LabelVisitorDateLastVisit.Size = new System.Drawing.Size(220, 28);
            this.GroupBoxChildInformation.Controls.Add(this.LabelVisitorDateLastVisit);
            // GroupBoxClassInformation
            this.GroupBoxClassInformation.Location = new System.Drawing.Point(400, 360);
            this.GroupBoxClassInformation.Name = "GroupBoxClassInformation";
            this.GroupBoxClassInformation.Size = new System.Drawing.Size(1040, 200);
            this.GroupBoxClassInformation.Title = Strings.ChildCheckIn_GroupBoxClassInformation_Title;
            this.PanelBody.Controls.Add(this.GroupBoxClassInformation);
            // label24
            this.label24.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label24.Location = new System.Drawing.Point(16, 48);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(150, 28);
            this.label24.Text = Strings.ChildCheckIn_label24_Text;
            this.GroupBoxClassInformation.Controls.Add(this.label24);
            // ComboBoxSundaySchoolClasses
            this.ComboBoxSundaySchoolClasses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxSundaySchoolClasses.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.ComboBoxSundaySchoolClasses.Location = new System.Drawing.Point(176, 44);
            this.ComboBoxSundaySchoolClasses.Name = "ComboBoxSundaySchoolClasses";
            this.ComboBoxSundaySchoolClasses.Size = new System.Drawing.Size(360, 33);
            this.ComboBoxSundaySchoolClasses.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSelectClass_SelectedIndexChanged);
            this.GroupBoxClassInformation.Controls.Add(this.ComboBoxSundaySchoolClasses);
            // ButtonChildrenCheckInClasses
            this.ButtonChildrenCheckInClasses.CenterText = true;
            this.ButtonChildrenCheckInClasses.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonChildrenCheckInClasses.IsLight = true;
            this.ButtonChildrenCheckInClasses.Location = new System.Drawing.Point(548, 40);
            this.ButtonChildrenCheckInClasses.Name = "ButtonChildrenCheckInClasses";
            this.ButtonChildrenCheckInClasses.Size = new System.Drawing.Size(200, 44);
            this.ButtonChildrenCheckInClasses.Text = Strings.ChildCheckIn_ButtonChildrenCheckInClasses_Text;
            this.ButtonChildrenCheckInClasses.Click += new System.EventHandler(this.ButtonChildrenCheckInClasses_Click);
            this.GroupBoxClassInformation.Controls.Add(this.ButtonChildrenCheckInClasses);
            // label19
            this.label19.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label19.Location = new System.Drawing.Point(16, 96);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(150, 28);
            this.label19.Text = Strings.ChildCheckIn_label19_Text;
            this.GroupBoxClassInformation.Controls.Add(this.label19);
            // ComboBoxTeachers
            this.ComboBoxTeachers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxTeachers.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.ComboBoxTeachers.Location = new System.Drawing.Point(176, 92);
            this.ComboBoxTeachers.Name = "ComboBoxTeachers";
            this.ComboBoxTeachers.Size = new System.Drawing.Size(360, 33);
            this.GroupBoxClassInformation.Controls.Add(this.ComboBoxTeachers);
            // ButtonTeachers
            this.ButtonTeachers.CenterText = true;
            this.ButtonTeachers.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonTeachers.IsLight = true;
            this.ButtonTeachers.Location = new System.Drawing.Point(548, 88);
            this.ButtonTeachers.Name = "ButtonTeachers";
            this.ButtonTeachers.Size = new System.Drawing.Size(200, 44);
            this.ButtonTeachers.Text = Strings.ChildCheckIn_ButtonTeachers_Text;
            this.ButtonTeachers.Click += new System.EventHandler(this.ButtonTeachers_Click);
            this.GroupBoxClassInformation.Controls.Add(this.ButtonTeachers);
            // label3
            this.label3.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label3.Location = new System.Drawing.Point(16, 144);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(150, 28);
            this.label3.Text = Strings.ChildCheckIn_label3_Text;
            this.GroupBoxClassInformation.Controls.Add(this.label3);
            // ComboBoxRooms
            this.ComboBoxRooms.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxRooms.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.ComboBoxRooms.Location = new System.Drawing.Point(176, 140);
            this.ComboBoxRooms.Name = "ComboBoxRooms";
            this.ComboBoxRooms.Size = new System.Drawing.Size(360, 33);
            this.GroupBoxClassInformation.Controls.Add(this.ComboBoxRooms);
            // ButtonRooms
            this.ButtonRooms.CenterText = true;
            this.ButtonRooms.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonRooms.IsLight = true;
            this.ButtonRooms.Location = new System.Drawing.Point(548, 136);
            this.ButtonRooms.Name = "ButtonRooms";
            this.ButtonRooms.Size = new System.Drawing.Size(200, 44);
            this.ButtonRooms.Text = Strings.ChildCheckIn_ButtonRooms_Text;
            this.ButtonRooms.Click += new System.EventHandler(this.ButtonRooms_Click);
            this.GroupBoxClassInformation.Controls.Add(this.ButtonRooms);
            // label4
            this.label4.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label4.Location = new System.Drawing.Point(770, 48);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(250, 28);
            this.label4.Text = Strings.ChildCheckIn_label4_Text;
            this.GroupBoxClassInformation.Controls.Add(this.label4);
            // DateTimePickerCurrentDay
            this.DateTimePickerCurrentDay.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.DateTimePickerCurrentDay.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTimePickerCurrentDay.Location = new System.Drawing.Point(770, 78);
            this.DateTimePickerCurrentDay.Name = "DateTimePickerCurrentDay";
            this.DateTimePickerCurrentDay.Size = new System.Drawing.Size(250, 32);
            this.DateTimePickerCurrentDay.ValueChanged += new System.EventHandler(this.DateTimePickerCurrentDay_ValueChanged);
            this.GroupBoxClassInformation.Controls.Add(this.DateTimePickerCurrentDay);
            // DateTimePickerCheckIn
            this.DateTimePickerCheckIn.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.DateTimePickerCheckIn.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTimePickerCheckIn.Location = new System.Drawing.Point(770, 118);
            this.DateTimePickerCheckIn.Name = "DateTimePickerCheckIn";
            this.DateTimePickerCheckIn.Size = new System.Drawing.Size(250, 32);
            this.GroupBoxClassInformation.Controls.Add(this.DateTimePickerCheckIn);
            // DateTimePickerCheckOut
            this.DateTimePickerCheckOut.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.DateTimePickerCheckOut.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.DateTimePickerCheckOut.Location = new System.Drawing.Point(770, 156);
            this.DateTimePickerCheckOut.Name = "DateTimePickerCheckOut";
            this.DateTimePickerCheckOut.Size = new System.Drawing.Size(250, 32);
            this.GroupBoxClassInformation.Controls.Add(this.DateTimePickerCheckOut);
            this.DateTimePickerCheckIn.Visible = false;
            this.DateTimePickerCheckOut.Visible = false;
            // ButtonSaveChildCheckIn
            this.ButtonSaveChildCheckIn.CenterText = true;
            this.ButtonSaveChildCheckIn.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonSaveChildCheckIn.Location = new System.Drawing.Point(400, 576);
            this.ButtonSaveChildCheckIn.Name = "ButtonSaveChildCheckIn";
            this.ButtonSaveChildCheckIn.Size = new System.Drawing.Size(200, 48);
            this.ButtonSaveChildCheckIn.Text = Strings.ChildCheckIn_ButtonSaveChildCheckIn_Text;
            this.ButtonSaveChildCheckIn.Click += new System.EventHandler(this.ButtonSaveChildCheckIn_Click);
            this.PanelBody.Controls.Add(this.ButtonSaveChildCheckIn);
            // ButtonCheckInCheckOutChild
            this.ButtonCheckInCheckOutChild.CenterText = true;
            this.ButtonCheckInCheckOutChild.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonCheckInCheckOutChild.Location = new System.Drawing.Point(612, 576);
            this.ButtonCheckInCheckOutChild.Name = "ButtonCheckInCheckOutChild";
            this.ButtonCheckInCheckOutChild.Size = new System.Drawing.Size(220, 48);
            this.ButtonCheckInCheckOutChild.Text = Strings.ChildCheckIn_ButtonCheckInCheckOutChild_Text;
            this.ButtonCheckInCheckOutChild.Click += new System.EventHandler(this.ButtonCheckInCheckOutChild_Click);
            this.PanelBody.Controls.Add(this.ButtonCheckInCheckOutChild);
            // ButtonPrintChildAndPickupLabels
            this.ButtonPrintChildAndPickupLabels.CenterText = true;
            this.ButtonPrintChildAndPickupLabels.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonPrintChildAndPickupLabels.IsLight = true;
            this.ButtonPrintChildAndPickupLabels.Location = new System.Drawing.Point(844, 576);
            this.ButtonPrintChildAndPickupLabels.Name = "ButtonPrintChildAndPickupLabels";
            this.ButtonPrintChildAndPickupLabels.Size = new System.Drawing.Size(260, 48);
            this.ButtonPrintChildAndPickupLabels.Text = Strings.ChildCheckIn_ButtonPrintChildAndPickupLabels_Text;
            this.ButtonPrintChildAndPickupLabels.Click += new System.EventHandler(this.ButtonPrintChildAndPickupLabels_Click);
            this.PanelBody.Controls.Add(this.ButtonPrintChildAndPickupLabels);
            // ButtonPageParent
            this.ButtonPageParent.CenterText = true;
            this.ButtonPageParent.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonPageParent.IsLight = true;
            this.ButtonPageParent.Location = new System.Drawing.Point(1116, 576);
            this.ButtonPageParent.Name = "ButtonPageParent";
            this.ButtonPageParent.Size = new System.Drawing.Size(200, 48);
            this.ButtonPageParent.Text = Strings.ChildCheckIn_ButtonPageParent_Text;
            this.ButtonPageParent.Click += new System.EventHandler(this.ButtonPageParent_Click);
            this.PanelBody.Controls.Add(this.ButtonPageParent);
            // ButtonShowProPresenterPickup
            this.ButtonShowProPresenterPickup.CenterText = true;
            this.ButtonShowProPresenterPickup.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonShowProPresenterPickup.IsLight = true;
            this.ButtonShowProPresenterPickup.Location = new System.Drawing.Point(400, 636);
            this.ButtonShowProPresenterPickup.Name = "ButtonShowProPresenterPickup";
            this.ButtonShowProPresenterPickup.Size = new System.Drawing.Size(300, 48);
            this.ButtonShowProPresenterPickup.Text = Strings.ChildCheckIn_ButtonShowProPresenterPickup_Text;
            this.ButtonShowProPresenterPickup.Click += new System.EventHandler(this.ButtonShowProPresenterPickup_Click);
            this.PanelBody.Controls.Add(this.ButtonShowProPresenterPickup);
            // ButtonClearProPresenterPickup
            this.ButtonClearProPresenterPickup.CenterText = true;
            this.ButtonClearProPresenterPickup.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonClearProPresenterPickup.IsLight = true;
            this.ButtonClearProPresenterPickup.Location = new System.Drawing.Point(712, 636);
            this.ButtonClearProPresenterPickup.Name = "ButtonClearProPresenterPickup";
            this.ButtonClearProPresenterPickup.Size = new System.Drawing.Size(300, 48);
            this.ButtonClearProPresenterPickup.Text = Strings.ChildCheckIn_ButtonClearProPresenterPickup_Text;
            this.ButtonClearProPresenterPickup.Click += new System.EventHandler(this.ButtonClearProPresenterPickup_Click);
            this.PanelBody.Controls.Add(this.ButtonClearProPresenterPickup);
            // ButtonChildCLear
            this.ButtonChildCLear.CenterText = true;
            this.ButtonChildCLear.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonChildCLear.IsLight = true;
            this.ButtonChildCLear.Location = new System.Drawing.Point(16, 636);
            this.ButtonChildCLear.Name = "ButtonChildCLear";
            this.ButtonChildCLear.Size = new System.Drawing.Size(180, 48);
            this.ButtonChildCLear.Text = Strings.ChildCheckIn_ButtonChildCLear_Text;
            this.ButtonChildCLear.Click += new System.EventHandler(this.ButtonChildClear_Click);
            this.PanelBody.Controls.Add(this.ButtonChildCLear);
            // ButtonChildCheckInClearForm
            this.ButtonChildCheckInClearForm.CenterText = true;
            this.ButtonChildCheckInClearForm.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonChildCheckInClearForm.IsLight = true;
            this.ButtonChildCheckInClearForm.Location = new System.Drawing.Point(16, 696);
            this.ButtonChildCheckInClearForm.Name = "ButtonChildCheckInClearForm";
            this.ButtonChildCheckInClearForm.Size = new System.Drawing.Size(180, 48);
            this.ButtonChildCheckInClearForm.Text = Strings.ChildCheckIn_ButtonChildCheckInClearForm_Text;
            this.ButtonChildCheckInClearForm.Click += new System.EventHandler(this.ButtonChildCheckInClearForm_Click);
            this.PanelBody.Controls.Add(this.ButtonChildCheckInClearForm);
            // ButtonChildDelete
            this.ButtonChildDelete.CenterText = true;
            this.ButtonChildDelete.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            this.ButtonChildDelete.IsLight = true;
            this.ButtonChildDelete.Location = new System.Drawing.Point(206, 636);
            this.ButtonChildDelete.Name = "ButtonChildDelete";
            this.ButtonChildDelete.Size = new System.Drawing.Size(180, 48);
            this.ButtonChildDelete.Text = Strings.ChildCheckIn_ButtonChildDelete_Text;
            this.ButtonChildDelete.Click += new System.EventHandler(this.ButtonChildDelete_Click);
            this.PanelBody.Controls.Add(this.ButtonChildDelete);
            // 
            // FormChildCheckIn
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1460, 860);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.Name = "FormChildCheckIn";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Strings.ChildCheckIn_Form_Text;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
