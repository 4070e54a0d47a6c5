using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

partial class FormCalendar
{
    private static void ConfigureCalendarButton(RockPillButton button, string name, string text, Point location, Size size, int tabIndex, bool primary)
    {
        button.FlatStyle = FlatStyle.Flat;
        button.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        button.Location = location;
        button.Name = name;
        button.Size = size;
        button.TabIndex = tabIndex;
        button.Text = text;
        button.CenterText = true;
        button.IsPrimary = primary;
        button.IsLight = !primary;
        button.ForeColor = primary ? Color.White : RockTheme.Header;
        button.UseVisualStyleBackColor = false;
    }

    private static void ConfigureCalendarLabel(Label label, string name, string text, Point location, Size size)
    {
        label.AutoSize = false;
        label.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
        label.Location = location;
        label.Name = name;
        label.Size = size;
        label.Text = text;
    }

    private static void ConfigureCalendarCheck(ButtonBase check, string name, string text, Point location, Size size, int tabIndex)
    {
        check.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        check.Location = location;
        check.Name = name;
        check.Size = size;
        check.TabIndex = tabIndex;
        check.Text = text;
        check.UseVisualStyleBackColor = true;
    }

    // The small "Locked" marker beside a check box or radio button; its code shows it while the
    // box beside it is checked.
    private static void ConfigureLockedMarker(Label label, string name, Point location, bool visible)
    {
        label.AutoSize = false;
        label.BackColor = Color.FromArgb(0, 192, 0);
        label.Font = new Font("Segoe UI", 3F);
        label.Location = location;
        label.MinimumSize = new Size(1, 1);
        label.Name = name;
        label.Size = new Size(4, 4);
        label.Visible = visible;
    }

    private void InitializeComponent()
    {
        components = new Container();
        ToolTipCalendar = new ToolTip(components);
        RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        RockBottomBar = new PrineZo.UI.RockBottomBar();
        ButtonShowCreateNewCalendar = new RockPillButton();
        ButtonViewCalendar = new RockPillButton();
        ButtonPrintCalendar = new RockPillButton();
        ButtonShowAddBirthdayAnniversary = new RockPillButton();
        ButtonChurchEvents = new RockPillButton();
        ButtonEventRsvps = new RockPillButton();
        ButtonServingSchedule = new RockPillButton();
        ButtonWallCalendar = new RockPillButton();
        ButtonPlanTheYear = new RockPillButton();
        PictureBoxCalendarView = new PictureBox();
        GroupBoxEmailCalendar = new RockCardPanel();
        label10 = new Label();
        TextBoxCalendarEmail = new TextBox();
        ButtonChurchEmail = new RockPillButton();
        ButtonCalendarEmailMine = new RockPillButton();
        ButtonEmailCalendar = new RockPillButton();
        ProgressBarEmailCalendarToMelronorInfo = new ProgressBar();
        GroupBoxCreateNewCalendar = new RockCardPanel();
        groupBox2 = new RockCardPanel();
        CheckBoxEventsBirthdays = new CheckBox();
        LabelEventsBirthdaysLocked = new Label();
        CheckBoxEventsAnniversaries = new CheckBox();
        LabelEventsAnniversariesLocked = new Label();
        CheckBoxEventsChurchEvents = new CheckBox();
        LabelEventsChurchEventsLocked = new Label();
        CheckBoxEventsWorshipServices = new CheckBox();
        LabelEventsWorshipServicesLocked = new Label();
        ButtonCreateMonthlyCalendar = new RockPillButton();
        ButtonCancelCreateNewCalendar = new RockPillButton();
        ProgressBarCalendarCreation = new ProgressBar();
        GroupBoxAddBirthdayAnniversary = new RockCardPanel();
        LabelLastName = new Label();
        TextBoxBirthdayAnniversaryLastName = new TextBox();
        LabelFirstNameOne = new Label();
        TextBoxBirthdayAnniversaryFirstNameOne = new TextBox();
        LabelFirstNameTwo = new Label();
        TextBoxBirthdayAnniversaryFirstNameTwo = new TextBox();
        label1 = new Label();
        label2 = new Label();
        ComboBoxBirthdayAnniversaryMonth = new ComboBox();
        NumericUpDownBirthdayAnniversaryDay = new NumericUpDown();
        ButtonBirthdaySearch = new RockPillButton();
        RadioButtonSelectBirthday = new RadioButton();
        LabelBirthdayLocked = new Label();
        RadioButtonSelectAnniversary = new RadioButton();
        LabelAnniversaryLocked = new Label();
        CheckBoxBirthdayAnniversaryShowOnCalendar = new CheckBox();
        LabelBirthdayAnniversaryShowOnCalendarLocked = new Label();
        ButtonBirthdayAnniversaryDelete = new RockPillButton();
        ButtonEventsBirthdayAnniversarySave = new RockPillButton();
        ButtonCancelBirthdayAnniversary = new RockPillButton();
        ButtonHelp = new RockPillButton();
        ButtonCalendarEventClose = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        GroupBoxEmailCalendar.SuspendLayout();
        GroupBoxCreateNewCalendar.SuspendLayout();
        groupBox2.SuspendLayout();
        GroupBoxAddBirthdayAnniversary.SuspendLayout();
        ((ISupportInitialize)PictureBoxCalendarView).BeginInit();
        ((ISupportInitialize)NumericUpDownBirthdayAnniversaryDay).BeginInit();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        //
        // Menu column
        //
        ConfigureCalendarButton(ButtonShowCreateNewCalendar, "ButtonShowCreateNewCalendar", Strings.Calendar_ButtonShowCreateNewCalendar_Text, new Point(16, 16), new Size(340, 48), 0, primary: true);
        ButtonShowCreateNewCalendar.Click += ButtonShowCreateNewCalendar_Click;
        ConfigureCalendarButton(ButtonViewCalendar, "ButtonViewCalendar", Strings.Calendar_ButtonViewCalendar_Text, new Point(16, 78), new Size(340, 48), 1, primary: false);
        ButtonViewCalendar.Click += ButtonViewCalendar_Click;
        ConfigureCalendarButton(ButtonPrintCalendar, "ButtonPrintCalendar", Strings.Calendar_ButtonPrintCalendar_Text, new Point(16, 140), new Size(340, 48), 2, primary: false);
        ButtonPrintCalendar.Click += ButtonPrintCalendar_Click;
        ConfigureCalendarButton(ButtonShowAddBirthdayAnniversary, "ButtonShowAddBirthdayAnniversary", Strings.Calendar_ButtonShowAddBirthdayAnniversary_Text, new Point(16, 202), new Size(340, 48), 3, primary: false);
        ButtonShowAddBirthdayAnniversary.Click += ButtonShowAddBirthdayAnniversary_Click;
        ConfigureCalendarButton(ButtonChurchEvents, "ButtonChurchEvents", Strings.Calendar_ButtonChurchEvents_Text, new Point(16, 264), new Size(340, 48), 4, primary: false);
        ButtonChurchEvents.Click += ButtonChurchEvents_Click;
        ConfigureCalendarButton(ButtonEventRsvps, "ButtonEventRsvps", Strings.Calendar_ButtonEventRsvps_Text, new Point(16, 326), new Size(340, 48), 5, primary: false);
        ButtonEventRsvps.Click += ButtonEventRsvps_Click;
        ConfigureCalendarButton(ButtonServingSchedule, "ButtonServingSchedule", Strings.Calendar_ButtonServingSchedule_Text, new Point(16, 388), new Size(340, 48), 6, primary: false);
        ButtonServingSchedule.Click += ButtonServingSchedule_Click;
        ConfigureCalendarButton(ButtonWallCalendar, "ButtonWallCalendar", Strings.Calendar_ButtonWallCalendar_Text, new Point(16, 450), new Size(340, 48), 7, primary: false);
        ButtonWallCalendar.Click += ButtonWallCalendar_Click;
        ConfigureCalendarButton(ButtonPlanTheYear, "ButtonPlanTheYear", "Plan the Year", new Point(16, 512), new Size(340, 48), 8, primary: false);
        ButtonPlanTheYear.Click += ButtonPlanTheYear_Click;
        //
        // PictureBoxCalendarView (the newest month calendar)
        //
        PictureBoxCalendarView.BackColor = Color.White;
        PictureBoxCalendarView.BorderStyle = BorderStyle.FixedSingle;
        PictureBoxCalendarView.Location = new Point(376, 16);
        PictureBoxCalendarView.Name = "PictureBoxCalendarView";
        PictureBoxCalendarView.Size = new Size(624, 482);
        PictureBoxCalendarView.SizeMode = PictureBoxSizeMode.Zoom;
        PictureBoxCalendarView.TabIndex = 9;
        PictureBoxCalendarView.TabStop = false;
        //
        // GroupBoxEmailCalendar
        //
        ConfigureCalendarLabel(label10, "label10", Strings.Calendar_label10_Text, new Point(16, 40), new Size(340, 28));
        TextBoxCalendarEmail.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextBoxCalendarEmail.Location = new Point(16, 70);
        TextBoxCalendarEmail.Name = "TextBoxCalendarEmail";
        TextBoxCalendarEmail.Size = new Size(340, 36);
        TextBoxCalendarEmail.TabIndex = 0;
        ConfigureCalendarButton(ButtonChurchEmail, "ButtonChurchEmail", Strings.Calendar_ButtonChurchEmail_Text, new Point(16, 116), new Size(164, 48), 1, primary: false);
        ButtonChurchEmail.Click += ButtonChurchEmail_Click;
        ConfigureCalendarButton(ButtonCalendarEmailMine, "ButtonCalendarEmailMine", Strings.Calendar_ButtonCalendarEmailMine_Text, new Point(192, 116), new Size(164, 48), 2, primary: false);
        ButtonCalendarEmailMine.Click += ButtonCalendarEmailMine_Click;
        ConfigureCalendarButton(ButtonEmailCalendar, "ButtonEmailCalendar", Strings.Calendar_ButtonEmailCalendar_Text, new Point(16, 176), new Size(340, 48), 3, primary: true);
        ButtonEmailCalendar.Click += ButtonEmailCalendar_Click;
        ProgressBarEmailCalendarToMelronorInfo.Location = new Point(16, 236);
        ProgressBarEmailCalendarToMelronorInfo.Name = "ProgressBarEmailCalendarToMelronorInfo";
        ProgressBarEmailCalendarToMelronorInfo.Size = new Size(340, 24);
        ProgressBarEmailCalendarToMelronorInfo.TabIndex = 4;
        ProgressBarEmailCalendarToMelronorInfo.Visible = false;
        GroupBoxEmailCalendar.Controls.Add(label10);
        GroupBoxEmailCalendar.Controls.Add(TextBoxCalendarEmail);
        GroupBoxEmailCalendar.Controls.Add(ButtonChurchEmail);
        GroupBoxEmailCalendar.Controls.Add(ButtonCalendarEmailMine);
        GroupBoxEmailCalendar.Controls.Add(ButtonEmailCalendar);
        GroupBoxEmailCalendar.Controls.Add(ProgressBarEmailCalendarToMelronorInfo);
        GroupBoxEmailCalendar.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        GroupBoxEmailCalendar.Location = new Point(1016, 16);
        GroupBoxEmailCalendar.Name = "GroupBoxEmailCalendar";
        GroupBoxEmailCalendar.Size = new Size(372, 276);
        GroupBoxEmailCalendar.TabIndex = 10;
        GroupBoxEmailCalendar.TabStop = false;
        GroupBoxEmailCalendar.Title = Strings.Calendar_GroupBoxEmailCalendar_Title;
        GroupBoxEmailCalendar.CompactTitle = true;
        GroupBoxEmailCalendar.MouseMove += GroupBoxEmailCalendar_MouseMove;
        GroupBoxEmailCalendar.MouseLeave += GroupBoxEmailCalendar_MouseLeave;
        //
        // groupBox2 (what the new calendar shows)
        //
        CheckBoxEventsBirthdays.Checked = true;
        ConfigureCalendarCheck(CheckBoxEventsBirthdays, "CheckBoxEventsBirthdays", Strings.Calendar_CheckBoxEventsBirthdays_Text, new Point(24, 40), new Size(264, 40), 0);
        CheckBoxEventsBirthdays.CheckedChanged += CheckBoxEventsBirthdaysAnniversaries_CheckedChanged;
        ConfigureLockedMarker(LabelEventsBirthdaysLocked, "LabelEventsBirthdaysLocked", new Point(12, 58), visible: true);
        CheckBoxEventsAnniversaries.Checked = true;
        ConfigureCalendarCheck(CheckBoxEventsAnniversaries, "CheckBoxEventsAnniversaries", Strings.Calendar_CheckBoxEventsAnniversaries_Text, new Point(312, 40), new Size(264, 40), 1);
        CheckBoxEventsAnniversaries.CheckedChanged += CheckBoxEventsAnniversaries_CheckedChanged;
        ConfigureLockedMarker(LabelEventsAnniversariesLocked, "LabelEventsAnniversariesLocked", new Point(300, 58), visible: true);
        CheckBoxEventsChurchEvents.Checked = true;
        ConfigureCalendarCheck(CheckBoxEventsChurchEvents, "CheckBoxEventsChurchEvents", Strings.Calendar_CheckBoxEventsChurchEvents_Text, new Point(24, 96), new Size(264, 40), 2);
        CheckBoxEventsChurchEvents.CheckedChanged += CheckBoxEventsChurchEvents_CheckedChanged;
        ConfigureLockedMarker(LabelEventsChurchEventsLocked, "LabelEventsChurchEventsLocked", new Point(12, 114), visible: true);
        CheckBoxEventsWorshipServices.Checked = true;
        ConfigureCalendarCheck(CheckBoxEventsWorshipServices, "CheckBoxEventsWorshipServices", Strings.Calendar_CheckBoxEventsWorshipServices_Text, new Point(312, 96), new Size(264, 40), 3);
        CheckBoxEventsWorshipServices.CheckedChanged += CheckBoxEventsWorshipServices_CheckedChanged;
        ConfigureLockedMarker(LabelEventsWorshipServicesLocked, "LabelEventsWorshipServicesLocked", new Point(300, 114), visible: true);
        groupBox2.Controls.Add(CheckBoxEventsBirthdays);
        groupBox2.Controls.Add(LabelEventsBirthdaysLocked);
        groupBox2.Controls.Add(CheckBoxEventsAnniversaries);
        groupBox2.Controls.Add(LabelEventsAnniversariesLocked);
        groupBox2.Controls.Add(CheckBoxEventsChurchEvents);
        groupBox2.Controls.Add(LabelEventsChurchEventsLocked);
        groupBox2.Controls.Add(CheckBoxEventsWorshipServices);
        groupBox2.Controls.Add(LabelEventsWorshipServicesLocked);
        groupBox2.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        groupBox2.Location = new Point(16, 40);
        groupBox2.Name = "groupBox2";
        groupBox2.Size = new Size(592, 152);
        groupBox2.TabIndex = 0;
        groupBox2.TabStop = false;
        groupBox2.Title = Strings.Calendar_groupBox2_Title;
        groupBox2.CompactTitle = true;
        //
        // GroupBoxCreateNewCalendar (shown over the preview)
        //
        ConfigureCalendarButton(ButtonCreateMonthlyCalendar, "ButtonCreateMonthlyCalendar", Strings.Calendar_ButtonCreateMonthlyCalendar_Text, new Point(16, 208), new Size(340, 48), 1, primary: true);
        ButtonCreateMonthlyCalendar.Click += ButtonCreateMonthlyCalendar_Click;
        ConfigureCalendarButton(ButtonCancelCreateNewCalendar, "ButtonCancelCreateNewCalendar", Strings.Calendar_ButtonCancelCreateNewCalendar_Text, new Point(372, 208), new Size(236, 48), 2, primary: false);
        ButtonCancelCreateNewCalendar.Click += ButtonCancelCreateNewCalendar_Click;
        ProgressBarCalendarCreation.Location = new Point(16, 272);
        ProgressBarCalendarCreation.Name = "ProgressBarCalendarCreation";
        ProgressBarCalendarCreation.Size = new Size(592, 24);
        ProgressBarCalendarCreation.TabIndex = 3;
        ProgressBarCalendarCreation.Visible = false;
        GroupBoxCreateNewCalendar.Controls.Add(groupBox2);
        GroupBoxCreateNewCalendar.Controls.Add(ButtonCreateMonthlyCalendar);
        GroupBoxCreateNewCalendar.Controls.Add(ButtonCancelCreateNewCalendar);
        GroupBoxCreateNewCalendar.Controls.Add(ProgressBarCalendarCreation);
        GroupBoxCreateNewCalendar.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        GroupBoxCreateNewCalendar.Location = new Point(376, 16);
        GroupBoxCreateNewCalendar.Name = "GroupBoxCreateNewCalendar";
        GroupBoxCreateNewCalendar.Size = new Size(624, 312);
        GroupBoxCreateNewCalendar.TabIndex = 11;
        GroupBoxCreateNewCalendar.TabStop = false;
        GroupBoxCreateNewCalendar.Title = Strings.Calendar_GroupBoxCreateNewCalendar_Title;
        GroupBoxCreateNewCalendar.CompactTitle = true;
        GroupBoxCreateNewCalendar.Visible = false;
        //
        // GroupBoxAddBirthdayAnniversary (shown over the email card; PlaceBirthdayDateBlock
        // moves the date block and the buttons below it for the birthday layout)
        //
        ConfigureCalendarLabel(LabelLastName, "LabelLastName", Strings.Calendar_LabelLastName_Text, new Point(16, 28), new Size(340, 28));
        TextBoxBirthdayAnniversaryLastName.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextBoxBirthdayAnniversaryLastName.Location = new Point(16, 60);
        TextBoxBirthdayAnniversaryLastName.Name = "TextBoxBirthdayAnniversaryLastName";
        TextBoxBirthdayAnniversaryLastName.Size = new Size(340, 36);
        TextBoxBirthdayAnniversaryLastName.TabIndex = 0;
        ConfigureCalendarLabel(LabelFirstNameOne, "LabelFirstNameOne", Strings.Calendar_LabelFirstNameOne_Text, new Point(16, 108), new Size(340, 28));
        TextBoxBirthdayAnniversaryFirstNameOne.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextBoxBirthdayAnniversaryFirstNameOne.Location = new Point(16, 140);
        TextBoxBirthdayAnniversaryFirstNameOne.Name = "TextBoxBirthdayAnniversaryFirstNameOne";
        TextBoxBirthdayAnniversaryFirstNameOne.Size = new Size(340, 36);
        TextBoxBirthdayAnniversaryFirstNameOne.TabIndex = 1;
        ConfigureCalendarLabel(LabelFirstNameTwo, "LabelFirstNameTwo", Strings.Calendar_LabelFirstNameTwo_Text, new Point(16, 188), new Size(340, 28));
        LabelFirstNameTwo.Visible = false;
        TextBoxBirthdayAnniversaryFirstNameTwo.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextBoxBirthdayAnniversaryFirstNameTwo.Location = new Point(16, 220);
        TextBoxBirthdayAnniversaryFirstNameTwo.Name = "TextBoxBirthdayAnniversaryFirstNameTwo";
        TextBoxBirthdayAnniversaryFirstNameTwo.Size = new Size(340, 36);
        TextBoxBirthdayAnniversaryFirstNameTwo.TabIndex = 2;
        TextBoxBirthdayAnniversaryFirstNameTwo.Visible = false;
        ConfigureCalendarLabel(label1, "label1", Strings.Calendar_label1_Text, new Point(16, 268), new Size(110, 28));
        ConfigureCalendarLabel(label2, "label2", Strings.Calendar_label2_Text, new Point(140, 268), new Size(80, 28));
        // The month items are the abbreviations MonthNumericToAbreviated gives, in calendar order.
        ComboBoxBirthdayAnniversaryMonth.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxBirthdayAnniversaryMonth.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ComboBoxBirthdayAnniversaryMonth.FormattingEnabled = true;
        ComboBoxBirthdayAnniversaryMonth.Items.AddRange(new object[] { "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC" });
        ComboBoxBirthdayAnniversaryMonth.Location = new Point(16, 300);
        ComboBoxBirthdayAnniversaryMonth.Name = "ComboBoxBirthdayAnniversaryMonth";
        ComboBoxBirthdayAnniversaryMonth.Size = new Size(110, 36);
        ComboBoxBirthdayAnniversaryMonth.TabIndex = 3;
        NumericUpDownBirthdayAnniversaryDay.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        NumericUpDownBirthdayAnniversaryDay.Location = new Point(140, 300);
        NumericUpDownBirthdayAnniversaryDay.Maximum = new decimal(new int[] { 31, 0, 0, 0 });
        NumericUpDownBirthdayAnniversaryDay.Name = "NumericUpDownBirthdayAnniversaryDay";
        NumericUpDownBirthdayAnniversaryDay.Size = new Size(80, 36);
        NumericUpDownBirthdayAnniversaryDay.TabIndex = 4;
        ConfigureCalendarButton(ButtonBirthdaySearch, "ButtonBirthdaySearch", Strings.Calendar_ButtonBirthdaySearch_Text, new Point(236, 292), new Size(120, 48), 5, primary: false);
        ButtonBirthdaySearch.Click += ButtonBirthdayAnniversaryEdit_Click;
        RadioButtonSelectBirthday.Checked = true;
        ConfigureCalendarCheck(RadioButtonSelectBirthday, "RadioButtonSelectBirthday", Strings.Calendar_RadioButtonSelectBirthday_Text, new Point(24, 416), new Size(150, 40), 6);
        RadioButtonSelectBirthday.TabStop = true;
        RadioButtonSelectBirthday.CheckedChanged += RadioButtonSelectBirthday_CheckedChanged;
        ConfigureLockedMarker(LabelBirthdayLocked, "LabelBirthdayLocked", new Point(12, 434), visible: true);
        ConfigureCalendarCheck(RadioButtonSelectAnniversary, "RadioButtonSelectAnniversary", Strings.Calendar_RadioButtonSelectAnniversary_Text, new Point(192, 416), new Size(164, 40), 7);
        RadioButtonSelectAnniversary.CheckedChanged += RadioButtonSelectAnniversary_CheckedChanged;
        ConfigureLockedMarker(LabelAnniversaryLocked, "LabelAnniversaryLocked", new Point(180, 434), visible: false);
        CheckBoxBirthdayAnniversaryShowOnCalendar.Checked = true;
        ConfigureCalendarCheck(CheckBoxBirthdayAnniversaryShowOnCalendar, "CheckBoxBirthdayAnniversaryShowOnCalendar", Strings.Calendar_CheckBoxBirthdayAnniversaryShowOnCalendar_Text, new Point(24, 480), new Size(332, 40), 8);
        CheckBoxBirthdayAnniversaryShowOnCalendar.CheckedChanged += CheckBoxBirthdayAnniversaryShowOnCalendar_CheckedChanged;
        ConfigureLockedMarker(LabelBirthdayAnniversaryShowOnCalendarLocked, "LabelBirthdayAnniversaryShowOnCalendarLocked", new Point(12, 498), visible: true);
        ConfigureCalendarButton(ButtonBirthdayAnniversaryDelete, "ButtonBirthdayAnniversaryDelete", Strings.Calendar_ButtonBirthdayAnniversaryDelete_Text, new Point(16, 556), new Size(160, 48), 9, primary: false);
        ButtonBirthdayAnniversaryDelete.IsLight = false;
        ButtonBirthdayAnniversaryDelete.IsDanger = true;
        ButtonBirthdayAnniversaryDelete.ForeColor = RockTheme.Danger;
        ButtonBirthdayAnniversaryDelete.Click += ButtonBirthdayAnniversaryDelete_Click;
        ConfigureCalendarButton(ButtonEventsBirthdayAnniversarySave, "ButtonEventsBirthdayAnniversarySave", Strings.Calendar_ButtonEventsBirthdayAnniversarySave_Text, new Point(196, 556), new Size(160, 48), 10, primary: true);
        ButtonEventsBirthdayAnniversarySave.Click += ButtonEventsBirthdayAnniversarySave_Click;
        ConfigureCalendarButton(ButtonCancelBirthdayAnniversary, "ButtonCancelBirthdayAnniversary", Strings.Calendar_ButtonCancelBirthdayAnniversary_Text, new Point(16, 628), new Size(200, 48), 11, primary: false);
        ButtonCancelBirthdayAnniversary.Click += ButtonCancelBirthdayAnniversary_Click;
        GroupBoxAddBirthdayAnniversary.Controls.Add(LabelLastName);
        GroupBoxAddBirthdayAnniversary.Controls.Add(TextBoxBirthdayAnniversaryLastName);
        GroupBoxAddBirthdayAnniversary.Controls.Add(LabelFirstNameOne);
        GroupBoxAddBirthdayAnniversary.Controls.Add(TextBoxBirthdayAnniversaryFirstNameOne);
        GroupBoxAddBirthdayAnniversary.Controls.Add(LabelFirstNameTwo);
        GroupBoxAddBirthdayAnniversary.Controls.Add(TextBoxBirthdayAnniversaryFirstNameTwo);
        GroupBoxAddBirthdayAnniversary.Controls.Add(label1);
        GroupBoxAddBirthdayAnniversary.Controls.Add(label2);
        GroupBoxAddBirthdayAnniversary.Controls.Add(ComboBoxBirthdayAnniversaryMonth);
        GroupBoxAddBirthdayAnniversary.Controls.Add(NumericUpDownBirthdayAnniversaryDay);
        GroupBoxAddBirthdayAnniversary.Controls.Add(ButtonBirthdaySearch);
        GroupBoxAddBirthdayAnniversary.Controls.Add(RadioButtonSelectBirthday);
        GroupBoxAddBirthdayAnniversary.Controls.Add(LabelBirthdayLocked);
        GroupBoxAddBirthdayAnniversary.Controls.Add(RadioButtonSelectAnniversary);
        GroupBoxAddBirthdayAnniversary.Controls.Add(LabelAnniversaryLocked);
        GroupBoxAddBirthdayAnniversary.Controls.Add(CheckBoxBirthdayAnniversaryShowOnCalendar);
        GroupBoxAddBirthdayAnniversary.Controls.Add(LabelBirthdayAnniversaryShowOnCalendarLocked);
        GroupBoxAddBirthdayAnniversary.Controls.Add(ButtonBirthdayAnniversaryDelete);
        GroupBoxAddBirthdayAnniversary.Controls.Add(ButtonEventsBirthdayAnniversarySave);
        GroupBoxAddBirthdayAnniversary.Controls.Add(ButtonCancelBirthdayAnniversary);
        GroupBoxAddBirthdayAnniversary.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        GroupBoxAddBirthdayAnniversary.Location = new Point(1016, 16);
        GroupBoxAddBirthdayAnniversary.Name = "GroupBoxAddBirthdayAnniversary";
        GroupBoxAddBirthdayAnniversary.Size = new Size(372, 780);
        GroupBoxAddBirthdayAnniversary.TabIndex = 12;
        GroupBoxAddBirthdayAnniversary.TabStop = false;
        GroupBoxAddBirthdayAnniversary.Title = Strings.Calendar_GroupBoxAddBirthdayAnniversary_Title;
        GroupBoxAddBirthdayAnniversary.CompactTitle = true;
        GroupBoxAddBirthdayAnniversary.Visible = false;
        //
        // ButtonHelp
        //
        ButtonHelp.BackColor = Color.WhiteSmoke;
        ButtonHelp.FlatStyle = FlatStyle.Flat;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonHelp.Location = new Point(16, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.CenterText = true;
        ButtonHelp.IsPrimary = false;
        ButtonHelp.IsLight = false;
        ButtonHelp.IsDanger = true;
        ButtonHelp.ForeColor = RockTheme.Danger;
        ButtonHelp.AccessibleName = Strings.Calendar_ButtonHelp_AccessibleName;
        ButtonHelp.TabStop = false;
        ButtonHelp.Text = Strings.Calendar_ButtonHelp_Text;
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.UseVisualStyleBackColor = false;
        ButtonHelp.Click += ButtonHelp_Click;
        //
        // ButtonCalendarEventClose
        //
        ButtonCalendarEventClose.BackColor = Color.WhiteSmoke;
        ButtonCalendarEventClose.FlatStyle = FlatStyle.Flat;
        ButtonCalendarEventClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonCalendarEventClose.CenterText = true;
        ButtonCalendarEventClose.IsLight = true;
        ButtonCalendarEventClose.ForeColor = RockTheme.Header;
        ButtonCalendarEventClose.Location = new Point(1188, 12);
        ButtonCalendarEventClose.Name = "ButtonCalendarEventClose";
        ButtonCalendarEventClose.Size = new Size(200, 48);
        ButtonCalendarEventClose.TabIndex = 1;
        ButtonCalendarEventClose.Text = Strings.Calendar_ButtonCalendarEventClose_Text;
        ButtonCalendarEventClose.UseVisualStyleBackColor = false;
        ButtonCalendarEventClose.Click += ButtonCalendarEventClose_Click;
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
        RockHeaderBar.Size = new Size(1404, 64);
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
        LabelBrand.Text = Strings.Calendar_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        //
        // LabelPageTitle
        //
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(1134, 36);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.Calendar_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        //
        // PanelBody (the overlay cards come first so they draw over the preview and the email card)
        //
        PanelBody.AutoScroll = true;
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(GroupBoxAddBirthdayAnniversary);
        PanelBody.Controls.Add(GroupBoxCreateNewCalendar);
        PanelBody.Controls.Add(ButtonShowCreateNewCalendar);
        PanelBody.Controls.Add(ButtonViewCalendar);
        PanelBody.Controls.Add(ButtonPrintCalendar);
        PanelBody.Controls.Add(ButtonShowAddBirthdayAnniversary);
        PanelBody.Controls.Add(ButtonChurchEvents);
        PanelBody.Controls.Add(ButtonEventRsvps);
        PanelBody.Controls.Add(ButtonServingSchedule);
        PanelBody.Controls.Add(ButtonWallCalendar);
        PanelBody.Controls.Add(ButtonPlanTheYear);
        PanelBody.Controls.Add(PictureBoxCalendarView);
        PanelBody.Controls.Add(GroupBoxEmailCalendar);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1404, 824);
        PanelBody.TabIndex = 1;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 888);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonCalendarEventClose);
        RockBottomBar.Size = new Size(1404, 72);
        RockBottomBar.TabIndex = 2;
        //
        // FormCalendar
        //
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new Size(1404, 960);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.Sizable;
        ShowIcon = false;
        MaximizeBox = true;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        TopMost = true;
        Name = "FormCalendar";
        Text = Strings.Calendar_Form_Text;
        ((ISupportInitialize)PictureBoxCalendarView).EndInit();
        ((ISupportInitialize)NumericUpDownBirthdayAnniversaryDay).EndInit();
        groupBox2.ResumeLayout(false);
        GroupBoxCreateNewCalendar.ResumeLayout(false);
        GroupBoxAddBirthdayAnniversary.ResumeLayout(false);
        GroupBoxAddBirthdayAnniversary.PerformLayout();
        GroupBoxEmailCalendar.ResumeLayout(false);
        GroupBoxEmailCalendar.PerformLayout();
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
