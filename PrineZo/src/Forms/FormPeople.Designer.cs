using PrineZo.CustomControls;
using PrineZo.UI;

namespace PrineZo.Forms;

public partial class FormPeople
{
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		RockBottomBar = new PrineZo.UI.RockBottomBar();
		ButtonPeopleSave = new PrineZo.UI.RockPillButton();
		ButtonPeopleHelp = new PrineZo.UI.RockPillButton();
		ButtonPeopleClose = new PrineZo.UI.RockPillButton();
		ButtonTabNext = new PrineZo.UI.RockPillButton();
		ButtonTabBack = new PrineZo.UI.RockPillButton();
		label2 = new System.Windows.Forms.Label();
		ButtonPersonClearForm = new PrineZo.UI.RockPillButton();
		ButtonVirtualKeyboard = new PrineZo.UI.RockPillButton();
		GroupBoxPersonName = new PrineZo.UI.RockCardPanel();
		TextBoxPersonFirstName = new System.Windows.Forms.TextBox();
		TextBoxPersonPreferredName = new System.Windows.Forms.TextBox();
		label3 = new System.Windows.Forms.Label();
		TextBoxPersonLastName = new System.Windows.Forms.TextBox();
		label18 = new System.Windows.Forms.Label();
		label19 = new System.Windows.Forms.Label();
		GroupBoxPhysicalAddress = new PrineZo.UI.RockCardPanel();
		ComboBoxPersonStateRegion = new TouchComboBox();
		TextBoxPersonZipCode = new System.Windows.Forms.TextBox();
		ComboBoxPersonCountry = new TouchComboBox();
		label24 = new System.Windows.Forms.Label();
		label23 = new System.Windows.Forms.Label();
		TextBoxPersonAptNum = new System.Windows.Forms.TextBox();
		Country = new System.Windows.Forms.Label();
		TextBoxPersonCity = new System.Windows.Forms.TextBox();
		label22 = new System.Windows.Forms.Label();
		TextBoxPersonStreetAddress = new System.Windows.Forms.TextBox();
		label20 = new System.Windows.Forms.Label();
		label21 = new System.Windows.Forms.Label();
		GroupBoxPersonContact = new PrineZo.UI.RockCardPanel();
		TextBoxPersonPhone = new System.Windows.Forms.TextBox();
		label16 = new System.Windows.Forms.Label();
		label17 = new System.Windows.Forms.Label();
		TextBoxPersonEmail = new System.Windows.Forms.TextBox();
		LabelIsChurchMember = new System.Windows.Forms.Label();
		CheckBoxChurchMember = new PrineZo.UI.RockToggle();
		label9 = new System.Windows.Forms.Label();
		TextBoxPersonComments = new System.Windows.Forms.TextBox();
		ButtonPersonRemove = new PrineZo.UI.RockPillButton();
		ButtonImportCsv = new PrineZo.UI.RockPillButton();
		ButtonUserManager = new PrineZo.UI.RockPillButton();
		ButtonMilestones = new PrineZo.UI.RockPillButton();
		ButtonMissedWeeks = new PrineZo.UI.RockPillButton();
		ButtonMemberInvite = new PrineZo.UI.RockPillButton();
		ButtonTeamsSchedules = new PrineZo.UI.RockPillButton();
		ComboBoxEveryone = new TouchComboBox();
		label1 = new System.Windows.Forms.Label();
		_labelHousehold = new System.Windows.Forms.Label();
		_buttonChooseHousehold = new PrineZo.UI.RockPillButton();
		_contact = new PrineZo.CustomControls.PersonNameContactControl();
		GroupBoxWebsiteAccess = new PrineZo.UI.RockCardPanel();
		LabelWebsiteAccessHint = new System.Windows.Forms.Label();
		LabelWebsitePasswordStatus = new System.Windows.Forms.Label();
		LabelWebsitePassword = new System.Windows.Forms.Label();
		TextBoxWebsitePassword = new System.Windows.Forms.TextBox();
		LabelWebsitePasswordConfirm = new System.Windows.Forms.Label();
		TextBoxWebsitePasswordConfirm = new System.Windows.Forms.TextBox();
		CheckBoxRemoveWebsitePassword = new PrineZo.UI.RockToggle();
		GroupBoxPersonName.SuspendLayout();
		GroupBoxPhysicalAddress.SuspendLayout();
		GroupBoxPersonContact.SuspendLayout();
		GroupBoxWebsiteAccess.SuspendLayout();
		SuspendLayout();
		// 
		// ButtonPeopleSave
		// 
		ButtonPeopleSave.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonPeopleSave.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonPeopleSave.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonPeopleSave.ForeColor = System.Drawing.Color.White;
		ButtonPeopleSave.Location = new System.Drawing.Point(934, 12);
		ButtonPeopleSave.Name = "ButtonPeopleSave";
		ButtonPeopleSave.CenterText = true;
		ButtonPeopleSave.IsPrimary = true;
		ButtonPeopleSave.ForeColor = System.Drawing.Color.White;
		ButtonPeopleSave.Size = new System.Drawing.Size(280, 48);
		ButtonPeopleSave.TabIndex = 260;
		ButtonPeopleSave.Text = Strings.People_ButtonPeopleSave_Text;
		ButtonPeopleSave.UseVisualStyleBackColor = false;
		ButtonPeopleSave.Click += ButtonPeopleSave_Click;
		// 
		// ButtonPeopleHelp
		// 
		ButtonPeopleHelp.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonPeopleHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		ButtonPeopleHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonPeopleHelp.ForeColor = System.Drawing.Color.White;
		ButtonPeopleHelp.Location = new System.Drawing.Point(1226, 12);
		ButtonPeopleHelp.Name = "ButtonPeopleHelp";
		ButtonPeopleHelp.CenterText = true;
		ButtonPeopleHelp.IsDanger = true;
		ButtonPeopleHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
		ButtonPeopleHelp.AccessibleName = Strings.People_ButtonPeopleHelp_AccessibleName;
		ButtonPeopleHelp.TabStop = false;
		ButtonPeopleHelp.Text = Strings.People_ButtonPeopleHelp_Text;
		ButtonPeopleHelp.Size = new System.Drawing.Size(120, 48);
		ButtonPeopleHelp.TabIndex = 259;
		ButtonPeopleHelp.UseVisualStyleBackColor = false;
		ButtonPeopleHelp.Click += ButtonPeopleHelp_Click;
		// 
		// ButtonPeopleClose
		// 
		ButtonPeopleClose.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonPeopleClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonPeopleClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonPeopleClose.ForeColor = System.Drawing.Color.White;
		ButtonPeopleClose.Location = new System.Drawing.Point(1358, 12);
		ButtonPeopleClose.Name = "ButtonPeopleClose";
		ButtonPeopleClose.CenterText = true;
		ButtonPeopleClose.IsLight = true;
		ButtonPeopleClose.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonPeopleClose.Size = new System.Drawing.Size(160, 48);
		ButtonPeopleClose.TabIndex = 258;
		ButtonPeopleClose.Text = Strings.People_ButtonPeopleClose_Text;
		ButtonPeopleClose.UseVisualStyleBackColor = false;
		ButtonPeopleClose.Click += ButtonPeopleClose_Click;
		// 
		// ButtonTabNext
		// 
		ButtonTabNext.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonTabNext.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonTabNext.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonTabNext.ForeColor = System.Drawing.Color.Black;
		ButtonTabNext.Location = new System.Drawing.Point(1402, 71);
		ButtonTabNext.Name = "ButtonTabNext";
		ButtonTabNext.CenterText = true;
		ButtonTabNext.IsLight = true;
		ButtonTabNext.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonTabNext.Text = Strings.People_ButtonTabNext_Text;
		ButtonTabNext.Size = new System.Drawing.Size(120, 48);
		ButtonTabNext.TabIndex = 269;
		ButtonTabNext.TabStop = false;
		ButtonTabNext.UseVisualStyleBackColor = false;
		// 
		// ButtonTabBack
		// 
		ButtonTabBack.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonTabBack.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonTabBack.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonTabBack.ForeColor = System.Drawing.Color.Black;
		ButtonTabBack.Location = new System.Drawing.Point(1283, 71);
		ButtonTabBack.Name = "ButtonTabBack";
		ButtonTabBack.CenterText = true;
		ButtonTabBack.IsLight = true;
		ButtonTabBack.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonTabBack.Text = Strings.People_ButtonTabBack_Text;
		ButtonTabBack.Size = new System.Drawing.Size(120, 48);
		ButtonTabBack.TabIndex = 268;
		ButtonTabBack.TabStop = false;
		ButtonTabBack.UseVisualStyleBackColor = false;
		// 
		// label2
		// 
		label2.AutoSize = true;
		label2.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold);
		label2.Location = new System.Drawing.Point(7, 12);
		label2.Name = "label2";
		label2.Size = new System.Drawing.Size(105, 37);
		label2.TabIndex = 267;
		label2.Text = Strings.People_label2_Text;
		label2.Visible = false;
		// 
		// ButtonPersonClearForm
		// 
		ButtonPersonClearForm.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonPersonClearForm.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonPersonClearForm.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonPersonClearForm.ForeColor = System.Drawing.Color.White;
		ButtonPersonClearForm.Location = new System.Drawing.Point(6, 57);
		ButtonPersonClearForm.Name = "ButtonPersonClearForm";
		ButtonPersonClearForm.CenterText = true;
		ButtonPersonClearForm.IsLight = true;
		ButtonPersonClearForm.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonPersonClearForm.Size = new System.Drawing.Size(200, 48);
		ButtonPersonClearForm.TabIndex = 265;
		ButtonPersonClearForm.Text = Strings.People_ButtonPersonClearForm_Text;
		ButtonPersonClearForm.UseVisualStyleBackColor = false;
		ButtonPersonClearForm.Click += ButtonPersonClearForm_Click;
		// 
		// ButtonVirtualKeyboard
		// 
		ButtonVirtualKeyboard.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonVirtualKeyboard.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonVirtualKeyboard.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonVirtualKeyboard.ForeColor = System.Drawing.Color.White;
		ButtonVirtualKeyboard.Location = new System.Drawing.Point(1242, 5);
		ButtonVirtualKeyboard.Name = "ButtonVirtualKeyboard";
		ButtonVirtualKeyboard.CenterText = true;
		ButtonVirtualKeyboard.IsLight = true;
		ButtonVirtualKeyboard.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonVirtualKeyboard.Size = new System.Drawing.Size(280, 48);
		ButtonVirtualKeyboard.TabIndex = 266;
		ButtonVirtualKeyboard.TabStop = false;
		ButtonVirtualKeyboard.Text = Strings.People_ButtonVirtualKeyboard_Text;
		ButtonVirtualKeyboard.UseVisualStyleBackColor = false;
		// 
		// GroupBoxPersonName
		// 
		GroupBoxPersonName.Controls.Add(TextBoxPersonFirstName);
		GroupBoxPersonName.Controls.Add(TextBoxPersonPreferredName);
		GroupBoxPersonName.Controls.Add(label3);
		GroupBoxPersonName.Controls.Add(TextBoxPersonLastName);
		GroupBoxPersonName.Controls.Add(label18);
		GroupBoxPersonName.Controls.Add(label19);
		GroupBoxPersonName.Controls.Add(_labelHousehold);
		GroupBoxPersonName.Controls.Add(_buttonChooseHousehold);
		GroupBoxPersonName.Font = new System.Drawing.Font("Segoe UI", 9F);
		GroupBoxPersonName.Location = new System.Drawing.Point(228, 12);
		GroupBoxPersonName.Name = "GroupBoxPersonName";
		GroupBoxPersonName.Size = new System.Drawing.Size(950, 172);
		GroupBoxPersonName.TabIndex = 261;
		GroupBoxPersonName.TabStop = false;
		GroupBoxPersonName.Text = "";
		// 
		// TextBoxPersonFirstName
		// 
		TextBoxPersonFirstName.Font = new System.Drawing.Font("Segoe UI", 20F);
		TextBoxPersonFirstName.Location = new System.Drawing.Point(20, 51);
		TextBoxPersonFirstName.Name = "TextBoxPersonFirstName";
		TextBoxPersonFirstName.ReadOnly = false;
		TextBoxPersonFirstName.Size = new System.Drawing.Size(286, 43);
		TextBoxPersonFirstName.TabIndex = 0;
		TextBoxPersonFirstName.Tag = "first name";
		TextBoxPersonFirstName.Enter += TextBox_Enter;
		TextBoxPersonFirstName.Leave += TextBox_Leave;
		// 
		// TextBoxPersonPreferredName
		// 
		TextBoxPersonPreferredName.Font = new System.Drawing.Font("Segoe UI", 20F);
		TextBoxPersonPreferredName.Location = new System.Drawing.Point(622, 51);
		TextBoxPersonPreferredName.Name = "TextBoxPersonPreferredName";
		TextBoxPersonPreferredName.ReadOnly = false;
		TextBoxPersonPreferredName.Size = new System.Drawing.Size(308, 43);
		TextBoxPersonPreferredName.TabIndex = 2;
		TextBoxPersonPreferredName.Tag = "preferred name";
		// 
		// label3
		// 
		label3.AutoSize = true;
		label3.Font = new System.Drawing.Font("Segoe UI", 15.75F);
		label3.Location = new System.Drawing.Point(622, 17);
		label3.Name = "label3";
		label3.Size = new System.Drawing.Size(222, 30);
		label3.TabIndex = 21;
		label3.Text = Strings.People_label3_Text;
		// 
		// TextBoxPersonLastName
		// 
		TextBoxPersonLastName.Font = new System.Drawing.Font("Segoe UI", 20F);
		TextBoxPersonLastName.Location = new System.Drawing.Point(318, 51);
		TextBoxPersonLastName.Name = "TextBoxPersonLastName";
		TextBoxPersonLastName.ReadOnly = false;
		TextBoxPersonLastName.Size = new System.Drawing.Size(292, 43);
		TextBoxPersonLastName.TabIndex = 1;
		TextBoxPersonLastName.Tag = "last name";
		// 
		// label18
		// 
		label18.AutoSize = true;
		label18.Font = new System.Drawing.Font("Segoe UI", 15.75F);
		label18.Location = new System.Drawing.Point(20, 17);
		label18.Name = "label18";
		label18.Size = new System.Drawing.Size(60, 30);
		label18.TabIndex = 17;
		label18.Text = Strings.People_label18_Text;
		// 
		// label19
		// 
		label19.AutoSize = true;
		label19.Font = new System.Drawing.Font("Segoe UI", 15.75F);
		label19.Location = new System.Drawing.Point(318, 17);
		label19.Name = "label19";
		label19.Size = new System.Drawing.Size(59, 30);
		label19.TabIndex = 19;
		label19.Text = Strings.People_label19_Text;
		// 
		// _labelHousehold
		// 
		_labelHousehold.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
		_labelHousehold.Location = new System.Drawing.Point(8, 102);
		_labelHousehold.Name = "_labelHousehold";
		_labelHousehold.Size = new System.Drawing.Size(514, 44);
		_labelHousehold.Text = Strings.People__labelHousehold_Text;
		_labelHousehold.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// _buttonChooseHousehold
		// 
		_buttonChooseHousehold.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		_buttonChooseHousehold.Location = new System.Drawing.Point(508, 102);
		_buttonChooseHousehold.MinimumSize = new System.Drawing.Size(200, 44);
		_buttonChooseHousehold.Name = "_buttonChooseHousehold";
		_buttonChooseHousehold.CenterText = true;
		_buttonChooseHousehold.IsLight = true;
		_buttonChooseHousehold.ForeColor = PrineZo.UI.RockTheme.Header;
		_buttonChooseHousehold.Size = new System.Drawing.Size(200, 48);
		_buttonChooseHousehold.Text = Strings.People__buttonChooseHousehold_Text;
		_buttonChooseHousehold.UseVisualStyleBackColor = true;
		_buttonChooseHousehold.Click += ButtonChooseHousehold_Click;
		// 
		// GroupBoxPhysicalAddress
		// 
		GroupBoxPhysicalAddress.Controls.Add(ComboBoxPersonStateRegion);
		GroupBoxPhysicalAddress.Controls.Add(TextBoxPersonZipCode);
		GroupBoxPhysicalAddress.Controls.Add(ComboBoxPersonCountry);
		GroupBoxPhysicalAddress.Controls.Add(label24);
		GroupBoxPhysicalAddress.Controls.Add(label23);
		GroupBoxPhysicalAddress.Controls.Add(TextBoxPersonAptNum);
		GroupBoxPhysicalAddress.Controls.Add(Country);
		GroupBoxPhysicalAddress.Controls.Add(TextBoxPersonCity);
		GroupBoxPhysicalAddress.Controls.Add(label22);
		GroupBoxPhysicalAddress.Controls.Add(TextBoxPersonStreetAddress);
		GroupBoxPhysicalAddress.Controls.Add(label20);
		GroupBoxPhysicalAddress.Controls.Add(label21);
		GroupBoxPhysicalAddress.Font = new System.Drawing.Font("Segoe UI", 20F);
		GroupBoxPhysicalAddress.Location = new System.Drawing.Point(7, 296);
		GroupBoxPhysicalAddress.Name = "GroupBoxPhysicalAddress";
		GroupBoxPhysicalAddress.Size = new System.Drawing.Size(1171, 143);
		GroupBoxPhysicalAddress.TabIndex = 263;
		GroupBoxPhysicalAddress.TabStop = false;
		GroupBoxPhysicalAddress.Title = Strings.People_GroupBoxPhysicalAddress_Title;
		GroupBoxPhysicalAddress.CompactTitle = true;
		GroupBoxPhysicalAddress.Visible = false;
		// 
		// ComboBoxPersonStateRegion
		// 
		ComboBoxPersonStateRegion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		ComboBoxPersonStateRegion.Enabled = true;
		ComboBoxPersonStateRegion.Font = new System.Drawing.Font("Segoe UI", 20F);
		ComboBoxPersonStateRegion.FormattingEnabled = true;
		ComboBoxPersonStateRegion.ItemHeight = 37;
		ComboBoxPersonStateRegion.Location = new System.Drawing.Point(636, 41);
		ComboBoxPersonStateRegion.Name = "ComboBoxPersonStateRegion";
		ComboBoxPersonStateRegion.SelectedIndex = -1;
		ComboBoxPersonStateRegion.Size = new System.Drawing.Size(265, 45);
		ComboBoxPersonStateRegion.TabIndex = 276;
		ComboBoxPersonStateRegion.Tag = "state or region";
		// 
		// TextBoxPersonZipCode
		// 
		TextBoxPersonZipCode.Font = new System.Drawing.Font("Segoe UI", 20F);
		TextBoxPersonZipCode.Location = new System.Drawing.Point(1023, 47);
		TextBoxPersonZipCode.Name = "TextBoxPersonZipCode";
		TextBoxPersonZipCode.ReadOnly = false;
		TextBoxPersonZipCode.Size = new System.Drawing.Size(135, 43);
		TextBoxPersonZipCode.TabIndex = 2;
		TextBoxPersonZipCode.Tag = "zip code";
		// 
		// ComboBoxPersonCountry
		// 
		ComboBoxPersonCountry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		ComboBoxPersonCountry.Enabled = true;
		ComboBoxPersonCountry.Font = new System.Drawing.Font("Segoe UI", 20F);
		ComboBoxPersonCountry.FormattingEnabled = true;
		ComboBoxPersonCountry.ItemHeight = 37;
		ComboBoxPersonCountry.Location = new System.Drawing.Point(111, 42);
		ComboBoxPersonCountry.Name = "ComboBoxPersonCountry";
		ComboBoxPersonCountry.SelectedIndex = -1;
		ComboBoxPersonCountry.Size = new System.Drawing.Size(418, 45);
		ComboBoxPersonCountry.TabIndex = 275;
		ComboBoxPersonCountry.Tag = "country";
		// 
		// label24
		// 
		label24.AutoSize = true;
		label24.Font = new System.Drawing.Font("Segoe UI", 16F);
		label24.Location = new System.Drawing.Point(925, 97);
		label24.Name = "label24";
		label24.Size = new System.Drawing.Size(92, 30);
		label24.TabIndex = 0;
		label24.Text = Strings.People_label24_Text;
		// 
		// label23
		// 
		label23.AutoSize = true;
		label23.Font = new System.Drawing.Font("Segoe UI", 16F);
		label23.Location = new System.Drawing.Point(915, 51);
		label23.Name = "label23";
		label23.Size = new System.Drawing.Size(102, 30);
		label23.TabIndex = 0;
		label23.Text = Strings.People_label23_Text;
		// 
		// TextBoxPersonAptNum
		// 
		TextBoxPersonAptNum.Font = new System.Drawing.Font("Segoe UI", 20F);
		TextBoxPersonAptNum.Location = new System.Drawing.Point(1023, 94);
		TextBoxPersonAptNum.Name = "TextBoxPersonAptNum";
		TextBoxPersonAptNum.ReadOnly = false;
		TextBoxPersonAptNum.Size = new System.Drawing.Size(135, 43);
		TextBoxPersonAptNum.TabIndex = 5;
		TextBoxPersonAptNum.Tag = "apartment number";
		// 
		// Country
		// 
		Country.AutoSize = true;
		Country.Font = new System.Drawing.Font("Segoe UI", 16F);
		Country.Location = new System.Drawing.Point(15, PersonPickLimit);
		Country.Name = "Country";
		Country.Size = new System.Drawing.Size(90, 30);
		Country.TabIndex = 0;
		Country.Text = Strings.People_Country_Text;
		// 
		// TextBoxPersonCity
		// 
		TextBoxPersonCity.Font = new System.Drawing.Font("Segoe UI", 20F);
		TextBoxPersonCity.Location = new System.Drawing.Point(552, 94);
		TextBoxPersonCity.Name = "TextBoxPersonCity";
		TextBoxPersonCity.ReadOnly = false;
		TextBoxPersonCity.Size = new System.Drawing.Size(349, 43);
		TextBoxPersonCity.TabIndex = 4;
		TextBoxPersonCity.Tag = "city";
		// 
		// label22
		// 
		label22.AutoSize = true;
		label22.Font = new System.Drawing.Font("Segoe UI", 16F);
		label22.Location = new System.Drawing.Point(554, 31);
		label22.Name = "label22";
		label22.Size = new System.Drawing.Size(80, 60);
		label22.TabIndex = 0;
		label22.Text = Strings.People_label22_Text;
		// 
		// TextBoxPersonStreetAddress
		// 
		TextBoxPersonStreetAddress.Font = new System.Drawing.Font("Segoe UI", 20F);
		TextBoxPersonStreetAddress.Location = new System.Drawing.Point(92, 94);
		TextBoxPersonStreetAddress.Name = "TextBoxPersonStreetAddress";
		TextBoxPersonStreetAddress.ReadOnly = false;
		TextBoxPersonStreetAddress.Size = new System.Drawing.Size(384, 43);
		TextBoxPersonStreetAddress.TabIndex = 3;
		TextBoxPersonStreetAddress.Tag = "street address";
		// 
		// label20
		// 
		label20.AutoSize = true;
		label20.Font = new System.Drawing.Font("Segoe UI", 16F);
		label20.Location = new System.Drawing.Point(496, 97);
		label20.Name = "label20";
		label20.Size = new System.Drawing.Size(PersonPickLimit, 30);
		label20.TabIndex = 0;
		label20.Text = Strings.People_label20_Text;
		// 
		// label21
		// 
		label21.AutoSize = true;
		label21.Font = new System.Drawing.Font("Segoe UI", 16F);
		label21.Location = new System.Drawing.Point(15, 97);
		label21.Name = "label21";
		label21.Size = new System.Drawing.Size(70, 30);
		label21.TabIndex = 0;
		label21.Text = Strings.People_label21_Text;
		// 
		// GroupBoxPersonContact
		// 
		GroupBoxPersonContact.Controls.Add(TextBoxPersonPhone);
		GroupBoxPersonContact.Controls.Add(label16);
		GroupBoxPersonContact.Controls.Add(label17);
		GroupBoxPersonContact.Controls.Add(TextBoxPersonEmail);
		GroupBoxPersonContact.Font = new System.Drawing.Font("Segoe UI", 9F);
		GroupBoxPersonContact.Location = new System.Drawing.Point(7, 196);
		GroupBoxPersonContact.Name = "GroupBoxPersonContact";
		GroupBoxPersonContact.Size = new System.Drawing.Size(960, 96);
		GroupBoxPersonContact.TabIndex = 262;
		GroupBoxPersonContact.TabStop = false;
		GroupBoxPersonContact.Text = "";
		GroupBoxPersonContact.Visible = false;
		// 
		// TextBoxPersonPhone
		// 
		TextBoxPersonPhone.Font = new System.Drawing.Font("Segoe UI", 20F);
		TextBoxPersonPhone.Location = new System.Drawing.Point(20, 51);
		TextBoxPersonPhone.Name = "TextBoxPersonPhone";
		TextBoxPersonPhone.ReadOnly = false;
		TextBoxPersonPhone.Size = new System.Drawing.Size(267, 43);
		TextBoxPersonPhone.TabIndex = 0;
		TextBoxPersonPhone.Tag = "phone number";
		// 
		// label16
		// 
		label16.AutoSize = true;
		label16.Font = new System.Drawing.Font("Segoe UI", 15.75F);
		label16.Location = new System.Drawing.Point(293, 17);
		label16.Name = "label16";
		label16.Size = new System.Drawing.Size(63, 30);
		label16.TabIndex = 23;
		label16.Text = Strings.People_label16_Text;
		// 
		// label17
		// 
		label17.AutoSize = true;
		label17.Font = new System.Drawing.Font("Segoe UI", 15.75F);
		label17.Location = new System.Drawing.Point(20, 17);
		label17.Name = "label17";
		label17.Size = new System.Drawing.Size(72, 30);
		label17.TabIndex = 21;
		label17.Text = Strings.People_label17_Text;
		// 
		// TextBoxPersonEmail
		// 
		TextBoxPersonEmail.Font = new System.Drawing.Font("Segoe UI", 20F);
		TextBoxPersonEmail.Location = new System.Drawing.Point(293, 51);
		TextBoxPersonEmail.Name = "TextBoxPersonEmail";
		TextBoxPersonEmail.PlaceholderText = Strings.Get("Person_EmailCue");
		TextBoxPersonEmail.ReadOnly = false;
		TextBoxPersonEmail.Size = new System.Drawing.Size(640, 43);
		TextBoxPersonEmail.TabIndex = 1;
		TextBoxPersonEmail.Tag = "email";
		// 
		// LabelIsChurchMember
		// 
		LabelIsChurchMember.AutoSize = true;
		LabelIsChurchMember.BackColor = System.Drawing.Color.GreenYellow;
		LabelIsChurchMember.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		LabelIsChurchMember.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Bold);
		LabelIsChurchMember.Location = new System.Drawing.Point(983, 370);
		LabelIsChurchMember.MinimumSize = new System.Drawing.Size(125, 15);
		LabelIsChurchMember.Name = "LabelIsChurchMember";
		LabelIsChurchMember.Size = new System.Drawing.Size(125, 15);
		LabelIsChurchMember.TabIndex = 160;
		LabelIsChurchMember.Visible = false;
		// 
		// CheckBoxChurchMember
		// 
		CheckBoxChurchMember.AutoSize = false;
		CheckBoxChurchMember.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
		CheckBoxChurchMember.ForeColor = PrineZo.UI.RockTheme.Label;
		CheckBoxChurchMember.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		CheckBoxChurchMember.Location = new System.Drawing.Point(983, 230);
		CheckBoxChurchMember.MinimumSize = new System.Drawing.Size(280, 56);
		CheckBoxChurchMember.Name = "CheckBoxChurchMember";
		CheckBoxChurchMember.Size = new System.Drawing.Size(280, 56);
		CheckBoxChurchMember.TabIndex = 2;
		CheckBoxChurchMember.TabStop = false;
		CheckBoxChurchMember.Text = Strings.People_CheckBoxChurchMember_Text;
		CheckBoxChurchMember.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		CheckBoxChurchMember.UseVisualStyleBackColor = true;
		CheckBoxChurchMember.CheckedChanged += CheckBoxChurchMember_CheckedChanged;
		// 
		// label9
		// 
		label9.AutoSize = true;
		label9.Font = new System.Drawing.Font("Segoe UI", 16F);
		label9.Location = new System.Drawing.Point(12, 443);
		label9.Name = "label9";
		label9.Size = new System.Drawing.Size(118, 30);
		label9.TabIndex = 271;
		label9.Text = Strings.People_label9_Text;
		// 
		// TextBoxPersonComments
		// 
		TextBoxPersonComments.Font = new System.Drawing.Font("Segoe UI", 16F);
		TextBoxPersonComments.Location = new System.Drawing.Point(7, 475);
		TextBoxPersonComments.Multiline = true;
		TextBoxPersonComments.Name = "TextBoxPersonComments";
		TextBoxPersonComments.Size = new System.Drawing.Size(1171, 80);
		TextBoxPersonComments.TabIndex = 270;
		TextBoxPersonComments.Tag = "comments";
		// 
		// GroupBoxWebsiteAccess
		// 
		GroupBoxWebsiteAccess.Controls.Add(LabelWebsiteAccessHint);
		GroupBoxWebsiteAccess.Controls.Add(LabelWebsitePasswordStatus);
		GroupBoxWebsiteAccess.Controls.Add(LabelWebsitePassword);
		GroupBoxWebsiteAccess.Controls.Add(TextBoxWebsitePassword);
		GroupBoxWebsiteAccess.Controls.Add(LabelWebsitePasswordConfirm);
		GroupBoxWebsiteAccess.Controls.Add(TextBoxWebsitePasswordConfirm);
		GroupBoxWebsiteAccess.Controls.Add(CheckBoxRemoveWebsitePassword);
		GroupBoxWebsiteAccess.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold);
		GroupBoxWebsiteAccess.Location = new System.Drawing.Point(7, 567);
		GroupBoxWebsiteAccess.Name = "GroupBoxWebsiteAccess";
		GroupBoxWebsiteAccess.Size = new System.Drawing.Size(1171, 248);
		GroupBoxWebsiteAccess.TabIndex = 278;
		GroupBoxWebsiteAccess.TabStop = false;
		GroupBoxWebsiteAccess.Title = Strings.People_GroupBoxWebsiteAccess_Title;
		GroupBoxWebsiteAccess.CompactTitle = true;
		// 
		// LabelWebsiteAccessHint
		// 
		LabelWebsiteAccessHint.AutoSize = false;
		LabelWebsiteAccessHint.Font = new System.Drawing.Font("Segoe UI", 12F);
		LabelWebsiteAccessHint.Location = new System.Drawing.Point(12, 36);
		LabelWebsiteAccessHint.Name = "LabelWebsiteAccessHint";
		LabelWebsiteAccessHint.Size = new System.Drawing.Size(1140, 56);
		LabelWebsiteAccessHint.TabIndex = 0;
		LabelWebsiteAccessHint.Text = Strings.People_LabelWebsiteAccessHint_Text;
		// 
		// LabelWebsitePasswordStatus
		// 
		LabelWebsitePasswordStatus.AutoSize = true;
		LabelWebsitePasswordStatus.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
		LabelWebsitePasswordStatus.Location = new System.Drawing.Point(12, 96);
		LabelWebsitePasswordStatus.Name = "LabelWebsitePasswordStatus";
		LabelWebsitePasswordStatus.Size = new System.Drawing.Size(214, 15);
		LabelWebsitePasswordStatus.TabIndex = 1;
		LabelWebsitePasswordStatus.Text = Strings.People_LabelWebsitePasswordStatus_Text;
		// 
		// LabelWebsitePassword
		// 
		LabelWebsitePassword.AutoSize = true;
		LabelWebsitePassword.Font = new System.Drawing.Font("Segoe UI", 15.75F);
		LabelWebsitePassword.Location = new System.Drawing.Point(12, 132);
		LabelWebsitePassword.Name = "LabelWebsitePassword";
		LabelWebsitePassword.Size = new System.Drawing.Size(128, 20);
		LabelWebsitePassword.TabIndex = 2;
		LabelWebsitePassword.Text = Strings.People_LabelWebsitePassword_Text;
		// 
		// TextBoxWebsitePassword
		// 
		TextBoxWebsitePassword.Font = new System.Drawing.Font("Segoe UI", 12F);
		TextBoxWebsitePassword.Location = new System.Drawing.Point(200, 128);
		TextBoxWebsitePassword.Name = "TextBoxWebsitePassword";
		TextBoxWebsitePassword.Size = new System.Drawing.Size(220, 29);
		TextBoxWebsitePassword.TabIndex = 3;
		TextBoxWebsitePassword.Tag = "website password";
		TextBoxWebsitePassword.UseSystemPasswordChar = true;
		// 
		// LabelWebsitePasswordConfirm
		// 
		LabelWebsitePasswordConfirm.AutoSize = true;
		LabelWebsitePasswordConfirm.Font = new System.Drawing.Font("Segoe UI", 15.75F);
		LabelWebsitePasswordConfirm.Location = new System.Drawing.Point(436, 132);
		LabelWebsitePasswordConfirm.Name = "LabelWebsitePasswordConfirm";
		LabelWebsitePasswordConfirm.Size = new System.Drawing.Size(62, 20);
		LabelWebsitePasswordConfirm.TabIndex = 4;
		LabelWebsitePasswordConfirm.Text = Strings.People_LabelWebsitePasswordConfirm_Text;
		// 
		// TextBoxWebsitePasswordConfirm
		// 
		TextBoxWebsitePasswordConfirm.Font = new System.Drawing.Font("Segoe UI", 12F);
		TextBoxWebsitePasswordConfirm.Location = new System.Drawing.Point(540, 128);
		TextBoxWebsitePasswordConfirm.Name = "TextBoxWebsitePasswordConfirm";
		TextBoxWebsitePasswordConfirm.Size = new System.Drawing.Size(220, 29);
		TextBoxWebsitePasswordConfirm.TabIndex = 5;
		TextBoxWebsitePasswordConfirm.Tag = "confirm website password";
		TextBoxWebsitePasswordConfirm.UseSystemPasswordChar = true;
		// 
		// CheckBoxRemoveWebsitePassword
		// 
		CheckBoxRemoveWebsitePassword.AutoSize = false;
		CheckBoxRemoveWebsitePassword.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		CheckBoxRemoveWebsitePassword.Location = new System.Drawing.Point(780, 116);
		CheckBoxRemoveWebsitePassword.Name = "CheckBoxRemoveWebsitePassword";
		CheckBoxRemoveWebsitePassword.Size = new System.Drawing.Size(370, 56);
		CheckBoxRemoveWebsitePassword.TabIndex = 6;
		CheckBoxRemoveWebsitePassword.Text = Strings.People_CheckBoxRemoveWebsitePassword_Text;
		CheckBoxRemoveWebsitePassword.UseVisualStyleBackColor = true;
		CheckBoxRemoveWebsitePassword.CheckedChanged += CheckBoxRemoveWebsitePassword_CheckedChanged;
		// 
		// ButtonPersonRemove
		// 
		ButtonPersonRemove.BackColor = System.Drawing.Color.NavajoWhite;
		ButtonPersonRemove.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
		ButtonPersonRemove.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonPersonRemove.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonPersonRemove.ForeColor = System.Drawing.Color.Yellow;
		ButtonPersonRemove.Location = new System.Drawing.Point(1242, 446);
		ButtonPersonRemove.Name = "ButtonPersonRemove";
		ButtonPersonRemove.CenterText = true;
		ButtonPersonRemove.IsDanger = true;
		ButtonPersonRemove.ForeColor = PrineZo.UI.RockTheme.Danger;
		ButtonPersonRemove.Size = new System.Drawing.Size(280, 48);
		ButtonPersonRemove.TabIndex = 273;
		ButtonPersonRemove.TabStop = false;
		ButtonPersonRemove.Text = Strings.People_ButtonPersonRemove_Text;
		ButtonPersonRemove.UseVisualStyleBackColor = false;
		ButtonPersonRemove.Visible = false;
		ButtonPersonRemove.Click += ButtonPersonRemove_Click;
		// 
		// ButtonImportCsv
		// 
		ButtonImportCsv.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonImportCsv.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonImportCsv.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonImportCsv.ForeColor = System.Drawing.Color.White;
		ButtonImportCsv.Location = new System.Drawing.Point(1242, 510);
		ButtonImportCsv.Name = "ButtonImportCsv";
		ButtonImportCsv.CenterText = true;
		ButtonImportCsv.IsLight = true;
		ButtonImportCsv.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonImportCsv.Size = new System.Drawing.Size(280, 48);
		ButtonImportCsv.TabIndex = 278;
		ButtonImportCsv.Text = Strings.People_ButtonImportCsv_Text;
		ButtonImportCsv.UseVisualStyleBackColor = false;
		ButtonImportCsv.Visible = false;
		ButtonImportCsv.Click += ButtonImportCsv_Click;
		// 
		// ButtonUserManager
		// 
		ButtonUserManager.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonUserManager.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonUserManager.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonUserManager.ForeColor = System.Drawing.Color.White;
		ButtonUserManager.Location = new System.Drawing.Point(1242, 305);
		ButtonUserManager.Name = "ButtonUserManager";
		ButtonUserManager.CenterText = true;
		ButtonUserManager.IsLight = true;
		ButtonUserManager.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonUserManager.Size = new System.Drawing.Size(280, 48);
		ButtonUserManager.TabIndex = 274;
		ButtonUserManager.Text = Strings.People_ButtonUserManager_Text;
		ButtonUserManager.UseVisualStyleBackColor = false;
		ButtonUserManager.Click += ButtonUserManager_Click;
		// 
		// ButtonMilestones
		// 
		ButtonMilestones.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonMilestones.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonMilestones.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonMilestones.ForeColor = System.Drawing.Color.White;
		ButtonMilestones.Location = new System.Drawing.Point(1242, 128);
		ButtonMilestones.Name = "ButtonMilestones";
		ButtonMilestones.CenterText = true;
		ButtonMilestones.IsLight = true;
		ButtonMilestones.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonMilestones.Size = new System.Drawing.Size(280, 48);
		ButtonMilestones.TabIndex = 281;
		ButtonMilestones.Text = Strings.Get("People_ButtonMilestones_Text");
		ButtonMilestones.UseVisualStyleBackColor = false;
		ButtonMilestones.Click += ButtonMilestones_Click;
		// 
		// ButtonMemberInvite
		// 
		ButtonMemberInvite.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonMemberInvite.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonMemberInvite.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonMemberInvite.ForeColor = System.Drawing.Color.White;
		ButtonMemberInvite.Location = new System.Drawing.Point(1242, 568);
		ButtonMemberInvite.Name = "ButtonMemberInvite";
		ButtonMemberInvite.CenterText = true;
		ButtonMemberInvite.IsLight = true;
		ButtonMemberInvite.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonMemberInvite.Size = new System.Drawing.Size(280, 48);
		ButtonMemberInvite.TabIndex = 282;
		ButtonMemberInvite.Text = Strings.People_ButtonMemberInvite_Text;
		ButtonMemberInvite.UseVisualStyleBackColor = false;
		ButtonMemberInvite.Click += ButtonMemberInvite_Click;
		// 
		// ButtonMissedWeeks
		// 
		ButtonMissedWeeks.BackColor = System.Drawing.Color.WhiteSmoke;
		ButtonMissedWeeks.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		ButtonMissedWeeks.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonMissedWeeks.ForeColor = System.Drawing.Color.White;
		ButtonMissedWeeks.Location = new System.Drawing.Point(1242, 186);
		ButtonMissedWeeks.Name = "ButtonMissedWeeks";
		ButtonMissedWeeks.CenterText = true;
		ButtonMissedWeeks.IsLight = true;
		ButtonMissedWeeks.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonMissedWeeks.Size = new System.Drawing.Size(280, 48);
		ButtonMissedWeeks.TabIndex = 282;
		ButtonMissedWeeks.Text = Strings.Get("MissedWeeks_Button");
		ButtonMissedWeeks.UseVisualStyleBackColor = false;
		ButtonMissedWeeks.Visible = false;
		ButtonMissedWeeks.Click += ButtonMissedWeeks_Click;
		// 
		// ComboBoxEveryone
		// 
		ComboBoxEveryone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		ComboBoxEveryone.Font = new System.Drawing.Font("Segoe UI", 16F);
		ComboBoxEveryone.FormattingEnabled = true;
		ComboBoxEveryone.ItemHeight = 48;
		ComboBoxEveryone.Location = new System.Drawing.Point(1242, 393);
		ComboBoxEveryone.Name = "ComboBoxEveryone";
		ComboBoxEveryone.SelectedIndex = -1;
		ComboBoxEveryone.Size = new System.Drawing.Size(280, 36);
		ComboBoxEveryone.TabIndex = 277;
		ComboBoxEveryone.Tag = "person list";
		ComboBoxEveryone.SelectedIndexChanged += ComboBoxEveryone_SelectedIndexChanged;
		// 
		// label1
		// 
		label1.AutoSize = true;
		label1.Font = new System.Drawing.Font("Segoe UI", 15.75F);
		label1.Location = new System.Drawing.Point(1242, 361);
		label1.Name = "label1";
		label1.Size = new System.Drawing.Size(280, 28);
		label1.TabIndex = 24;
		label1.Text = Strings.People_label1_Text;
		// 
		// _contact
		// 
		_contact.Location = new System.Drawing.Point(0, 0);
		_contact.Name = "_contact";
		_contact.Size = new System.Drawing.Size(0, 0);
		_contact.TabStop = false;
		_contact.Visible = false;
		RockHeaderBar = new PrineZo.UI.RockHeaderBar();
		LabelBrand = new System.Windows.Forms.Label();
		LabelPageTitle = new System.Windows.Forms.Label();
		PanelBody = new System.Windows.Forms.Panel();
		RockHeaderBar.SuspendLayout();
		PanelBody.SuspendLayout();
		RockBottomBar.SuspendLayout();
		// 
		// RockHeaderBar
		// 
		RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
		RockHeaderBar.Controls.Add(LabelBrand);
		RockHeaderBar.Controls.Add(ButtonTeamsSchedules);
		RockHeaderBar.Controls.Add(LabelPageTitle);
		RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
		RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
		RockHeaderBar.Location = new System.Drawing.Point(0, 0);
		RockHeaderBar.Name = "RockHeaderBar";
		RockHeaderBar.Size = new System.Drawing.Size(1534, 64);
		RockHeaderBar.TabIndex = 0;
		//
		// LabelBrand
		// 
		LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
		LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
		LabelBrand.Location = new System.Drawing.Point(20, 16);
		LabelBrand.Name = "LabelBrand";
		LabelBrand.Size = new System.Drawing.Size(220, 32);
		LabelBrand.TabIndex = 0;
		LabelBrand.Text = Strings.People_LabelBrand_Text;
		LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// LabelPageTitle
		// 
		LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
		LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
		LabelPageTitle.Location = new System.Drawing.Point(560, 12);
		LabelPageTitle.Name = "LabelPageTitle";
		LabelPageTitle.Size = new System.Drawing.Size(954, 40);
		LabelPageTitle.TabIndex = 1;
		LabelPageTitle.Text = Strings.People_LabelPageTitle_Text;
		LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// ButtonTeamsSchedules
		//
		ButtonTeamsSchedules.CenterText = true;
		ButtonTeamsSchedules.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		ButtonTeamsSchedules.IsLight = true;
		ButtonTeamsSchedules.Location = new System.Drawing.Point(248, 8);
		ButtonTeamsSchedules.Name = "ButtonTeamsSchedules";
		ButtonTeamsSchedules.Size = new System.Drawing.Size(280, 48);
		ButtonTeamsSchedules.TabIndex = 280;
		ButtonTeamsSchedules.Text = Strings.Teams_Open_Text;
		ButtonTeamsSchedules.Click += ButtonTeamsSchedules_Click;
		//
		// PanelBody
		// 
		PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
		PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
		PanelBody.Location = new System.Drawing.Point(0, 64);
		PanelBody.Name = "PanelBody";
		PanelBody.Size = new System.Drawing.Size(1534, 828);
		PanelBody.TabIndex = 1;
		// 
		// RockBottomBar
		// 
		RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
		RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
		RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
		RockBottomBar.Location = new System.Drawing.Point(0, 892);
		RockBottomBar.Name = "RockBottomBar";
		RockBottomBar.Controls.Add(ButtonPeopleClose);
		RockBottomBar.Controls.Add(ButtonPeopleSave);
		RockBottomBar.Controls.Add(ButtonPeopleHelp);
		RockBottomBar.Size = new System.Drawing.Size(1534, 72);
		RockBottomBar.TabIndex = 2;
		// 
		// FormPeople
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		BackColor = PrineZo.UI.RockTheme.Page;
		ClientSize = new System.Drawing.Size(1534, 964);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
		ShowIcon = false;
		MaximizeBox = true;
		MinimizeBox = true;
		AutoScroll = false;
		MinimumSize = new System.Drawing.Size(960, 640);
		StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		TopMost = true;
		PanelBody.Controls.Add(label1);
		PanelBody.Controls.Add(ComboBoxEveryone);
		PanelBody.Controls.Add(ButtonUserManager);
		PanelBody.Controls.Add(ButtonMilestones);
		PanelBody.Controls.Add(ButtonMissedWeeks);
		PanelBody.Controls.Add(ButtonMemberInvite);
		PanelBody.Controls.Add(ButtonImportCsv);
		PanelBody.Controls.Add(ButtonPersonRemove);
		PanelBody.Controls.Add(LabelIsChurchMember);
		PanelBody.Controls.Add(ButtonTabNext);
		PanelBody.Controls.Add(ButtonTabBack);
		PanelBody.Controls.Add(label2);
		PanelBody.Controls.Add(ButtonPersonClearForm);
		PanelBody.Controls.Add(ButtonVirtualKeyboard);
		PanelBody.Controls.Add(CheckBoxChurchMember);
		PanelBody.Controls.Add(GroupBoxPersonName);
		PanelBody.Controls.Add(GroupBoxPhysicalAddress);
		PanelBody.Controls.Add(GroupBoxPersonContact);
		PanelBody.Controls.Add(label9);
		PanelBody.Controls.Add(TextBoxPersonComments);
		PanelBody.Controls.Add(GroupBoxWebsiteAccess);
		PanelBody.Controls.Add(_contact);
		Controls.Add(PanelBody);
		Controls.Add(RockBottomBar);
		Controls.Add(RockHeaderBar);
		ActiveControl = TextBoxPersonFirstName;
		Name = "FormPeople";
		Text = Strings.People_Form_Text;
		GroupBoxPersonName.ResumeLayout(false);
		GroupBoxPersonName.PerformLayout();
		GroupBoxPhysicalAddress.ResumeLayout(false);
		GroupBoxPhysicalAddress.PerformLayout();
		GroupBoxPersonContact.ResumeLayout(false);
		GroupBoxPersonContact.PerformLayout();
		GroupBoxWebsiteAccess.ResumeLayout(false);
		GroupBoxWebsiteAccess.PerformLayout();
		RockHeaderBar.ResumeLayout(false);
		PanelBody.ResumeLayout(false);
		RockBottomBar.ResumeLayout(false);
		PanelBody.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}
}
