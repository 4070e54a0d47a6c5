namespace PrineZo
{
    partial class ClerkDocumentsSettingsControl
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ToolTipSettings = new System.Windows.Forms.ToolTip(this.components);
            this.TabsClerk = new System.Windows.Forms.TabControl();
            this.TabTypes = new System.Windows.Forms.TabPage();
            this.LabelTypesIntro = new System.Windows.Forms.Label();
            this.ListTypes = new System.Windows.Forms.ListBox();
            this.LabelTypeName = new System.Windows.Forms.Label();
            this.TextTypeName = new System.Windows.Forms.TextBox();
            this.LabelTypeCode = new System.Windows.Forms.Label();
            this.CheckRequiresMeeting = new System.Windows.Forms.CheckBox();
            this.CheckIsMeetingKind = new System.Windows.Forms.CheckBox();
            this.CheckRequiresMember = new System.Windows.Forms.CheckBox();
            this.LabelTypeSort = new System.Windows.Forms.Label();
            this.NumericTypeSort = new System.Windows.Forms.NumericUpDown();
            this.CheckTypeActive = new System.Windows.Forms.CheckBox();
            this.ButtonAddType = new UI.RockPillButton();
            this.ButtonSaveType = new UI.RockPillButton();
            this.ButtonDeactivateType = new UI.RockPillButton();
            this.LabelTypeStatus = new System.Windows.Forms.Label();
            this.LabelAttachmentCap = new System.Windows.Forms.Label();
            this.NumericAttachmentCap = new System.Windows.Forms.NumericUpDown();
            this.TabRecipients = new System.Windows.Forms.TabPage();
            this.LabelRecipientsIntro = new System.Windows.Forms.Label();
            this.ComboRecipientType = new System.Windows.Forms.ComboBox();
            this.LabelRecipientList = new System.Windows.Forms.Label();
            this.ListRecipients = new System.Windows.Forms.ListBox();
            this.LabelSlot = new System.Windows.Forms.Label();
            this.TextSlot = new System.Windows.Forms.TextBox();
            this.PersonRecipient = new CustomControls.PersonNameContactControl();
            this.LabelRecipientRole = new System.Windows.Forms.Label();
            this.ComboRecipientRole = new System.Windows.Forms.ComboBox();
            this.LabelRecipientTeam = new System.Windows.Forms.Label();
            this.ComboRecipientTeam = new System.Windows.Forms.ComboBox();
            this.LabelRecipientEmail = new System.Windows.Forms.Label();
            this.TextRecipientEmail = new System.Windows.Forms.TextBox();
            this.LabelRecipientKind = new System.Windows.Forms.Label();
            this.ComboRecipientKind = new System.Windows.Forms.ComboBox();
            this.ButtonAddRecipient = new UI.RockPillButton();
            this.ButtonSaveRecipient = new UI.RockPillButton();
            this.ButtonRemoveRecipient = new UI.RockPillButton();
            this.LabelRecipientStatus = new System.Windows.Forms.Label();
            this.TabDuties = new System.Windows.Forms.TabPage();
            this.LabelDutiesIntro = new System.Windows.Forms.Label();
            this.ListDuties = new System.Windows.Forms.ListBox();
            this.LabelDutyName = new System.Windows.Forms.Label();
            this.TextDutyName = new System.Windows.Forms.TextBox();
            this.LabelDutyType = new System.Windows.Forms.Label();
            this.ComboDutyType = new System.Windows.Forms.ComboBox();
            this.LabelRecurrence = new System.Windows.Forms.Label();
            this.ComboRecurrence = new System.Windows.Forms.ComboBox();
            this.CalendarDue = new System.Windows.Forms.MonthCalendar();
            this.LabelDueYear = new System.Windows.Forms.Label();
            this.NumericDueYear = new System.Windows.Forms.NumericUpDown();
            this.LabelDueNote = new System.Windows.Forms.Label();
            this.LabelDutySort = new System.Windows.Forms.Label();
            this.NumericDutySort = new System.Windows.Forms.NumericUpDown();
            this.CheckDutyActive = new System.Windows.Forms.CheckBox();
            this.ButtonAddDuty = new UI.RockPillButton();
            this.ButtonSaveDuty = new UI.RockPillButton();
            this.ButtonRemoveDuty = new UI.RockPillButton();
            this.LabelDutyStatus = new System.Windows.Forms.Label();
            this.TabGranola = new System.Windows.Forms.TabPage();
            this.LabelGranolaIntro = new System.Windows.Forms.Label();
            this.LabelGranolaKey = new System.Windows.Forms.Label();
            this.TextGranolaKey = new System.Windows.Forms.TextBox();
            this.LabelGranolaKeyState = new System.Windows.Forms.Label();
            this.ButtonGranolaTest = new UI.RockPillButton();
            this.ButtonGranolaReplace = new UI.RockPillButton();
            this.ButtonGranolaRemove = new UI.RockPillButton();
            this.LabelGranolaFolder = new System.Windows.Forms.Label();
            this.TextGranolaFolder = new System.Windows.Forms.TextBox();
            this.CheckGranolaTranscript = new System.Windows.Forms.CheckBox();
            this.LabelGranolaStatus = new System.Windows.Forms.Label();
            this.TabMeetingKinds = new System.Windows.Forms.TabPage();
            this.LabelKindsIntro = new System.Windows.Forms.Label();
            this.ListMeetingKinds = new System.Windows.Forms.ListBox();
            this.LabelKindQuorum = new System.Windows.Forms.Label();
            this.ComboKindQuorum = new System.Windows.Forms.ComboBox();
            this.NumericKindQuorum = new System.Windows.Forms.NumericUpDown();
            this.LabelKindPlace = new System.Windows.Forms.Label();
            this.TextKindPlace = new System.Windows.Forms.TextBox();
            this.LabelKindTime = new System.Windows.Forms.Label();
            this.PickerKindTime = new System.Windows.Forms.DateTimePicker();
            this.LabelKindCalendar = new System.Windows.Forms.Label();
            this.TextKindCalendar = new System.Windows.Forms.TextBox();
            this.ButtonSaveKind = new UI.RockPillButton();
            this.LabelKindStatus = new System.Windows.Forms.Label();
            this.TabAgenda = new System.Windows.Forms.TabPage();
            this.LabelAgendaIntro = new System.Windows.Forms.Label();
            this.LabelTemplate = new System.Windows.Forms.Label();
            this.ComboTemplate = new System.Windows.Forms.ComboBox();
            this.LabelAssign = new System.Windows.Forms.Label();
            this.ComboKindTemplate = new System.Windows.Forms.ComboBox();
            this.LabelCopy = new System.Windows.Forms.Label();
            this.TextTemplateName = new System.Windows.Forms.TextBox();
            this.ButtonTemplateCopy = new UI.RockPillButton();
            this.ListTemplateItems = new System.Windows.Forms.ListBox();
            this.ButtonTemplateUp = new UI.RockPillButton();
            this.ButtonTemplateDown = new UI.RockPillButton();
            this.ButtonTemplateAdd = new UI.RockPillButton();
            this.ButtonTemplateRemove = new UI.RockPillButton();
            this.LabelSection = new System.Windows.Forms.Label();
            this.ComboItemSection = new System.Windows.Forms.ComboBox();
            this.LabelStanding = new System.Windows.Forms.Label();
            this.ComboItemStanding = new System.Windows.Forms.ComboBox();
            this.CheckItemAlways = new System.Windows.Forms.CheckBox();
            this.LabelCustom = new System.Windows.Forms.Label();
            this.TextCustomItem = new System.Windows.Forms.TextBox();
            this.ButtonSaveTemplateItem = new UI.RockPillButton();
            this.LabelSteps = new System.Windows.Forms.Label();
            this.CheckStepMinutes = new System.Windows.Forms.CheckBox();
            this.CheckStepAgenda = new System.Windows.Forms.CheckBox();
            this.CheckStepReports = new System.Windows.Forms.CheckBox();
            this.CheckStepSignIn = new System.Windows.Forms.CheckBox();
            this.CheckStepNotice = new System.Windows.Forms.CheckBox();
            this.CheckStepQuorum = new System.Windows.Forms.CheckBox();
            this.LabelNotice = new System.Windows.Forms.Label();
            this.NumericNoticeDays = new System.Windows.Forms.NumericUpDown();
            this.LabelVoteDefault = new System.Windows.Forms.Label();
            this.ComboDefaultVote = new System.Windows.Forms.ComboBox();
            this.ButtonSaveAgenda = new UI.RockPillButton();
            this.LabelAgendaStatus = new System.Windows.Forms.Label();
            this.LabelMotionReader = new System.Windows.Forms.Label();
            this.ComboMotionReader = new System.Windows.Forms.ComboBox();
            this.LabelReaderNote = new System.Windows.Forms.Label();
            this.TabsClerk.SuspendLayout();
            this.TabGranola.SuspendLayout();

            this.TabTypes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericTypeSort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericAttachmentCap)).BeginInit();
            this.TabRecipients.SuspendLayout();
            this.TabDuties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericDueYear)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericDutySort)).BeginInit();
            this.TabMeetingKinds.SuspendLayout();
            this.TabAgenda.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericNoticeDays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericKindQuorum)).BeginInit();
            this.SuspendLayout();
            //
            // TabsClerk
            //
            this.TabsClerk.Controls.Add(this.TabTypes);
            this.TabsClerk.Controls.Add(this.TabRecipients);
            this.TabsClerk.Controls.Add(this.TabDuties);
            this.TabsClerk.Controls.Add(this.TabGranola);
            this.TabsClerk.Controls.Add(this.TabMeetingKinds);
            this.TabsClerk.Controls.Add(this.TabAgenda);
            this.TabsClerk.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabsClerk.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.TabsClerk.Location = new System.Drawing.Point(0, 0);
            this.TabsClerk.Name = "TabsClerk";
            this.TabsClerk.SelectedIndex = 0;
            this.TabsClerk.Size = new System.Drawing.Size(1000, 520);
            this.TabsClerk.TabIndex = 0;
            //
            // TabTypes
            //
            this.TabTypes.BackColor = UI.RockTheme.Page;
            this.TabTypes.Controls.Add(this.LabelTypesIntro);
            this.TabTypes.Controls.Add(this.ListTypes);
            this.TabTypes.Controls.Add(this.LabelTypeName);
            this.TabTypes.Controls.Add(this.TextTypeName);
            this.TabTypes.Controls.Add(this.LabelTypeCode);
            this.TabTypes.Controls.Add(this.CheckRequiresMeeting);
            this.TabTypes.Controls.Add(this.CheckIsMeetingKind);
            this.TabTypes.Controls.Add(this.CheckRequiresMember);
            this.TabTypes.Controls.Add(this.LabelTypeSort);
            this.TabTypes.Controls.Add(this.NumericTypeSort);
            this.TabTypes.Controls.Add(this.CheckTypeActive);
            this.TabTypes.Controls.Add(this.ButtonAddType);
            this.TabTypes.Controls.Add(this.ButtonSaveType);
            this.TabTypes.Controls.Add(this.ButtonDeactivateType);
            this.TabTypes.Controls.Add(this.LabelTypeStatus);
            this.TabTypes.Controls.Add(this.LabelAttachmentCap);
            this.TabTypes.Controls.Add(this.NumericAttachmentCap);
            this.TabTypes.Location = new System.Drawing.Point(4, 34);
            this.TabTypes.Name = "TabTypes";
            this.TabTypes.Padding = new System.Windows.Forms.Padding(8);
            this.TabTypes.Size = new System.Drawing.Size(992, 482);
            this.TabTypes.TabIndex = 0;
            this.TabTypes.Text = Strings.ClerkSettings_TabTypes_Text;
            this.ToolTipSettings.SetToolTip(this.TabTypes, Strings.ClerkSettings_TabTypes_ToolTip);
            //
            // LabelTypesIntro
            //
            this.LabelTypesIntro.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelTypesIntro.ForeColor = UI.RockTheme.Label;
            this.LabelTypesIntro.Location = new System.Drawing.Point(12, 8);
            this.LabelTypesIntro.Name = "LabelTypesIntro";
            this.LabelTypesIntro.Size = new System.Drawing.Size(960, 36);
            this.LabelTypesIntro.Text = Strings.ClerkSettings_LabelTypesIntro_Text;
            //
            // ListTypes
            //
            this.ListTypes.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ListTypes.ForeColor = UI.RockTheme.Label;
            this.ListTypes.IntegralHeight = false;
            this.ListTypes.Location = new System.Drawing.Point(12, 48);
            this.ListTypes.Name = "ListTypes";
            this.ListTypes.Size = new System.Drawing.Size(340, 360);
            this.ListTypes.TabIndex = 1;
            this.ToolTipSettings.SetToolTip(this.ListTypes, Strings.ClerkSettings_ListTypes_ToolTip);
            this.ListTypes.SelectedIndexChanged += new System.EventHandler(this.ListTypes_SelectedIndexChanged);
            //
            // LabelTypeName
            //
            this.LabelTypeName.AutoSize = true;
            this.LabelTypeName.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelTypeName.ForeColor = UI.RockTheme.Label;
            this.LabelTypeName.Location = new System.Drawing.Point(368, 48);
            this.LabelTypeName.Name = "LabelTypeName";
            this.LabelTypeName.Size = new System.Drawing.Size(46, 21);
            this.LabelTypeName.Text = Strings.ClerkSettings_LabelTypeName_Text;
            //
            // TextTypeName
            //
            this.TextTypeName.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextTypeName.ForeColor = UI.RockTheme.Label;
            this.TextTypeName.Location = new System.Drawing.Point(368, 72);
            this.TextTypeName.Name = "TextTypeName";
            this.TextTypeName.Size = new System.Drawing.Size(600, 29);
            this.TextTypeName.TabIndex = 2;
            this.ToolTipSettings.SetToolTip(this.TextTypeName, Strings.ClerkSettings_TextTypeName_ToolTip);
            //
            // LabelTypeCode
            //
            this.LabelTypeCode.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelTypeCode.ForeColor = UI.RockTheme.Label;
            this.LabelTypeCode.Location = new System.Drawing.Point(368, 108);
            this.LabelTypeCode.Name = "LabelTypeCode";
            this.LabelTypeCode.Size = new System.Drawing.Size(600, 24);
            this.LabelTypeCode.Text = Strings.ClerkDoc_NewCode;
            //
            // CheckRequiresMeeting
            //
            this.CheckRequiresMeeting.AutoSize = true;
            this.CheckRequiresMeeting.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckRequiresMeeting.ForeColor = UI.RockTheme.Label;
            this.CheckRequiresMeeting.Location = new System.Drawing.Point(368, 140);
            this.CheckRequiresMeeting.Name = "CheckRequiresMeeting";
            this.CheckRequiresMeeting.Size = new System.Drawing.Size(220, 25);
            this.CheckRequiresMeeting.TabIndex = 3;
            this.CheckRequiresMeeting.Text = Strings.ClerkSettings_CheckRequiresMeeting_Text;
            this.ToolTipSettings.SetToolTip(this.CheckRequiresMeeting, Strings.ClerkSettings_CheckRequiresMeeting_ToolTip);
            //
            // CheckIsMeetingKind
            //
            this.CheckIsMeetingKind.AutoEllipsis = true;
            this.CheckIsMeetingKind.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckIsMeetingKind.ForeColor = UI.RockTheme.Label;
            this.CheckIsMeetingKind.Location = new System.Drawing.Point(620, 140);
            this.CheckIsMeetingKind.Name = "CheckIsMeetingKind";
            this.CheckIsMeetingKind.Size = new System.Drawing.Size(340, 25);
            this.CheckIsMeetingKind.TabIndex = 3;
            this.CheckIsMeetingKind.Text = Strings.ClerkSettings_CheckIsMeeting_Text;
            this.ToolTipSettings.SetToolTip(this.CheckIsMeetingKind, Strings.ClerkSettings_CheckIsMeeting_ToolTip);
            //
            // CheckRequiresMember
            //
            this.CheckRequiresMember.AutoSize = true;
            this.CheckRequiresMember.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckRequiresMember.ForeColor = UI.RockTheme.Label;
            this.CheckRequiresMember.Location = new System.Drawing.Point(368, 172);
            this.CheckRequiresMember.Name = "CheckRequiresMember";
            this.CheckRequiresMember.Size = new System.Drawing.Size(210, 25);
            this.CheckRequiresMember.TabIndex = 4;
            this.CheckRequiresMember.Text = Strings.ClerkSettings_CheckRequiresMember_Text;
            this.ToolTipSettings.SetToolTip(this.CheckRequiresMember, Strings.ClerkSettings_CheckRequiresMember_ToolTip);
            //
            // LabelTypeSort
            //
            this.LabelTypeSort.AutoSize = true;
            this.LabelTypeSort.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelTypeSort.ForeColor = UI.RockTheme.Label;
            this.LabelTypeSort.Location = new System.Drawing.Point(368, 212);
            this.LabelTypeSort.Name = "LabelTypeSort";
            this.LabelTypeSort.Size = new System.Drawing.Size(36, 21);
            this.LabelTypeSort.Text = Strings.ClerkSettings_LabelTypeSort_Text;
            //
            // NumericTypeSort
            //
            this.NumericTypeSort.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.NumericTypeSort.ForeColor = UI.RockTheme.Label;
            this.NumericTypeSort.Location = new System.Drawing.Point(480, 208);
            this.NumericTypeSort.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.NumericTypeSort.Name = "NumericTypeSort";
            this.NumericTypeSort.Size = new System.Drawing.Size(80, 29);
            this.NumericTypeSort.TabIndex = 5;
            this.ToolTipSettings.SetToolTip(this.NumericTypeSort, Strings.ClerkSettings_NumericTypeSort_ToolTip);
            //
            // CheckTypeActive
            //
            this.CheckTypeActive.AutoSize = true;
            this.CheckTypeActive.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckTypeActive.ForeColor = UI.RockTheme.Label;
            this.CheckTypeActive.Location = new System.Drawing.Point(368, 248);
            this.CheckTypeActive.Name = "CheckTypeActive";
            this.CheckTypeActive.Size = new System.Drawing.Size(72, 25);
            this.CheckTypeActive.TabIndex = 6;
            this.CheckTypeActive.Text = Strings.ClerkSettings_CheckTypeActive_Text;
            this.ToolTipSettings.SetToolTip(this.CheckTypeActive, Strings.ClerkSettings_CheckTypeActive_ToolTip);
            //
            // ButtonAddType
            //
            this.ButtonAddType.CenterText = true;
            this.ButtonAddType.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonAddType.ForeColor = System.Drawing.Color.White;
            this.ButtonAddType.Location = new System.Drawing.Point(368, 292);
            this.ButtonAddType.Name = "ButtonAddType";
            this.ButtonAddType.Size = new System.Drawing.Size(140, 40);
            this.ButtonAddType.TabIndex = 7;
            this.ButtonAddType.Text = Strings.ClerkSettings_ButtonAddType_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonAddType, Strings.ClerkSettings_ButtonAddType_ToolTip);
            this.ButtonAddType.Click += new System.EventHandler(this.ButtonAddType_Click);
            //
            // ButtonSaveType
            //
            this.ButtonSaveType.CenterText = true;
            this.ButtonSaveType.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonSaveType.ForeColor = System.Drawing.Color.White;
            this.ButtonSaveType.Location = new System.Drawing.Point(520, 292);
            this.ButtonSaveType.Name = "ButtonSaveType";
            this.ButtonSaveType.Size = new System.Drawing.Size(140, 40);
            this.ButtonSaveType.TabIndex = 8;
            this.ButtonSaveType.Text = Strings.ClerkSettings_ButtonSaveType_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonSaveType, Strings.ClerkSettings_ButtonSaveType_ToolTip);
            this.ButtonSaveType.Click += new System.EventHandler(this.ButtonSaveType_Click);
            //
            // ButtonDeactivateType
            //
            this.ButtonDeactivateType.CenterText = true;
            this.ButtonDeactivateType.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonDeactivateType.IsDanger = true;
            this.ButtonDeactivateType.Location = new System.Drawing.Point(672, 292);
            this.ButtonDeactivateType.Name = "ButtonDeactivateType";
            this.ButtonDeactivateType.Size = new System.Drawing.Size(180, 40);
            this.ButtonDeactivateType.TabIndex = 9;
            this.ButtonDeactivateType.Text = Strings.ClerkSettings_ButtonDeactivateType_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonDeactivateType, Strings.ClerkSettings_ButtonDeactivateType_ToolTip);
            this.ButtonDeactivateType.Click += new System.EventHandler(this.ButtonDeactivateType_Click);
            //
            // LabelTypeStatus
            //
            this.LabelTypeStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelTypeStatus.ForeColor = UI.RockTheme.Label;
            this.LabelTypeStatus.Location = new System.Drawing.Point(368, 344);
            this.LabelTypeStatus.Name = "LabelTypeStatus";
            this.LabelTypeStatus.Size = new System.Drawing.Size(600, 64);
            //
            // LabelAttachmentCap
            //
            this.LabelAttachmentCap.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelAttachmentCap.ForeColor = UI.RockTheme.Label;
            this.LabelAttachmentCap.Location = new System.Drawing.Point(368, 424);
            this.LabelAttachmentCap.Name = "LabelAttachmentCap";
            this.LabelAttachmentCap.Size = new System.Drawing.Size(180, 22);
            this.LabelAttachmentCap.TabIndex = 12;
            this.LabelAttachmentCap.Text = Strings.ClerkAttach_LabelCap_Text;
            //
            // NumericAttachmentCap
            //
            this.NumericAttachmentCap.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.NumericAttachmentCap.ForeColor = UI.RockTheme.Label;
            this.NumericAttachmentCap.Location = new System.Drawing.Point(560, 420);
            this.NumericAttachmentCap.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            this.NumericAttachmentCap.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.NumericAttachmentCap.Name = "NumericAttachmentCap";
            this.NumericAttachmentCap.Size = new System.Drawing.Size(90, 29);
            this.NumericAttachmentCap.TabIndex = 13;
            this.ToolTipSettings.SetToolTip(this.NumericAttachmentCap, Strings.ClerkAttach_NumericCap_ToolTip);
            this.NumericAttachmentCap.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // TabRecipients
            // 
            this.TabRecipients.BackColor = UI.RockTheme.Page;
            this.TabRecipients.Controls.Add(this.LabelRecipientsIntro);
            this.TabRecipients.Controls.Add(this.ComboRecipientType);
            this.TabRecipients.Controls.Add(this.LabelRecipientList);
            this.TabRecipients.Controls.Add(this.ListRecipients);
            this.TabRecipients.Controls.Add(this.LabelSlot);
            this.TabRecipients.Controls.Add(this.TextSlot);
            this.TabRecipients.Controls.Add(this.PersonRecipient);
            this.TabRecipients.Controls.Add(this.LabelRecipientRole);
            this.TabRecipients.Controls.Add(this.ComboRecipientRole);
            this.TabRecipients.Controls.Add(this.LabelRecipientTeam);
            this.TabRecipients.Controls.Add(this.ComboRecipientTeam);
            this.TabRecipients.Controls.Add(this.LabelRecipientEmail);
            this.TabRecipients.Controls.Add(this.TextRecipientEmail);
            this.TabRecipients.Controls.Add(this.LabelRecipientKind);
            this.TabRecipients.Controls.Add(this.ComboRecipientKind);
            this.TabRecipients.Controls.Add(this.ButtonAddRecipient);
            this.TabRecipients.Controls.Add(this.ButtonSaveRecipient);
            this.TabRecipients.Controls.Add(this.ButtonRemoveRecipient);
            this.TabRecipients.Controls.Add(this.LabelRecipientStatus);
            this.TabRecipients.Location = new System.Drawing.Point(4, 34);
            this.TabRecipients.Name = "TabRecipients";
            this.TabRecipients.Size = new System.Drawing.Size(992, 482);
            this.TabRecipients.TabIndex = 1;
            this.TabRecipients.Text = Strings.ClerkSettings_TabRecipients_Text;
            this.ToolTipSettings.SetToolTip(this.TabRecipients, Strings.ClerkSettings_TabRecipients_ToolTip);
            // 
            // LabelRecipientsIntro
            // 
            this.LabelRecipientsIntro.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelRecipientsIntro.ForeColor = UI.RockTheme.Label;
            this.LabelRecipientsIntro.Location = new System.Drawing.Point(12, 8);
            this.LabelRecipientsIntro.Name = "LabelRecipientsIntro";
            this.LabelRecipientsIntro.Size = new System.Drawing.Size(960, 28);
            this.LabelRecipientsIntro.Text = Strings.ClerkSettings_LabelRecipientsIntro_Text;
            // 
            // ComboRecipientType
            // 
            this.ComboRecipientType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboRecipientType.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboRecipientType.ForeColor = UI.RockTheme.Label;
            this.ComboRecipientType.Location = new System.Drawing.Point(12, 40);
            this.ComboRecipientType.Name = "ComboRecipientType";
            this.ComboRecipientType.Size = new System.Drawing.Size(320, 29);
            this.ComboRecipientType.TabIndex = 0;
            this.ToolTipSettings.SetToolTip(this.ComboRecipientType, Strings.ClerkSettings_ComboRecipientType_ToolTip);
            this.ComboRecipientType.SelectedIndexChanged += new System.EventHandler(this.ComboRecipientType_SelectedIndexChanged);
            // 
            // LabelRecipientList
            // 
            this.LabelRecipientList.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelRecipientList.ForeColor = UI.RockTheme.Label;
            this.LabelRecipientList.Location = new System.Drawing.Point(12, 76);
            this.LabelRecipientList.Name = "LabelRecipientList";
            this.LabelRecipientList.Size = new System.Drawing.Size(320, 24);
            this.LabelRecipientList.Text = Strings.ClerkSettings_LabelRecipientList_Text;
            // 
            // ListRecipients
            // 
            this.ListRecipients.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ListRecipients.ForeColor = UI.RockTheme.Label;
            this.ListRecipients.IntegralHeight = false;
            this.ListRecipients.Location = new System.Drawing.Point(12, 104);
            this.ListRecipients.Name = "ListRecipients";
            this.ListRecipients.Size = new System.Drawing.Size(320, 360);
            this.ListRecipients.TabIndex = 1;
            this.ToolTipSettings.SetToolTip(this.ListRecipients, Strings.ClerkSettings_ListRecipients_ToolTip);
            this.ListRecipients.SelectedIndexChanged += new System.EventHandler(this.ListRecipients_SelectedIndexChanged);
            // 
            // LabelSlot
            // 
            this.LabelSlot.AutoSize = false;
            this.LabelSlot.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelSlot.ForeColor = UI.RockTheme.Label;
            this.LabelSlot.Location = new System.Drawing.Point(348, 40);
            this.LabelSlot.Name = "LabelSlot";
            this.LabelSlot.Size = new System.Drawing.Size(620, 22);
            this.LabelSlot.Text = Strings.ClerkSettings_LabelSlot_Text;
            // 
            // TextSlot
            // 
            this.TextSlot.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextSlot.ForeColor = UI.RockTheme.Label;
            this.TextSlot.Location = new System.Drawing.Point(348, 66);
            this.TextSlot.Name = "TextSlot";
            this.TextSlot.Size = new System.Drawing.Size(620, 29);
            this.TextSlot.TabIndex = 2;
            this.ToolTipSettings.SetToolTip(this.TextSlot, Strings.ClerkSettings_TextSlot_ToolTip);
            // 
            // PersonRecipient
            // 
            this.PersonRecipient.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.PersonRecipient.Location = new System.Drawing.Point(348, 104);
            this.PersonRecipient.Name = "PersonRecipient";
            this.PersonRecipient.NamesOnly = true;
            this.PersonRecipient.Size = new System.Drawing.Size(620, 76);
            this.PersonRecipient.TabIndex = 3;
            // 
            // LabelRecipientRole
            // 
            this.LabelRecipientRole.AutoSize = false;
            this.LabelRecipientRole.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelRecipientRole.ForeColor = UI.RockTheme.Label;
            this.LabelRecipientRole.Location = new System.Drawing.Point(348, 188);
            this.LabelRecipientRole.Name = "LabelRecipientRole";
            this.LabelRecipientRole.Size = new System.Drawing.Size(300, 21);
            this.LabelRecipientRole.Text = Strings.ClerkSettings_LabelRecipientRole_Text;
            // 
            // ComboRecipientRole
            // 
            this.ComboRecipientRole.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboRecipientRole.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboRecipientRole.ForeColor = UI.RockTheme.Label;
            this.ComboRecipientRole.Location = new System.Drawing.Point(348, 212);
            this.ComboRecipientRole.Name = "ComboRecipientRole";
            this.ComboRecipientRole.Size = new System.Drawing.Size(300, 29);
            this.ComboRecipientRole.TabIndex = 4;
            this.ToolTipSettings.SetToolTip(this.ComboRecipientRole, Strings.ClerkSettings_ComboRecipientRole_ToolTip);
            // 
            // LabelRecipientTeam
            // 
            this.LabelRecipientTeam.AutoSize = false;
            this.LabelRecipientTeam.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelRecipientTeam.ForeColor = UI.RockTheme.Label;
            this.LabelRecipientTeam.Location = new System.Drawing.Point(660, 188);
            this.LabelRecipientTeam.Name = "LabelRecipientTeam";
            this.LabelRecipientTeam.Size = new System.Drawing.Size(308, 21);
            this.LabelRecipientTeam.Text = Strings.ClerkSettings_LabelRecipientTeam_Text;
            // 
            // ComboRecipientTeam
            // 
            this.ComboRecipientTeam.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboRecipientTeam.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboRecipientTeam.ForeColor = UI.RockTheme.Label;
            this.ComboRecipientTeam.Location = new System.Drawing.Point(660, 212);
            this.ComboRecipientTeam.Name = "ComboRecipientTeam";
            this.ComboRecipientTeam.Size = new System.Drawing.Size(308, 29);
            this.ComboRecipientTeam.TabIndex = 5;
            this.ToolTipSettings.SetToolTip(this.ComboRecipientTeam, Strings.ClerkSettings_ComboRecipientTeam_ToolTip);
            // 
            // LabelRecipientEmail
            // 
            this.LabelRecipientEmail.AutoSize = true;
            this.LabelRecipientEmail.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelRecipientEmail.ForeColor = UI.RockTheme.Label;
            this.LabelRecipientEmail.Location = new System.Drawing.Point(348, 252);
            this.LabelRecipientEmail.Name = "LabelRecipientEmail";
            this.LabelRecipientEmail.Size = new System.Drawing.Size(44, 21);
            this.LabelRecipientEmail.Text = Strings.ClerkSettings_LabelRecipientEmail_Text;
            // 
            // TextRecipientEmail
            // 
            this.TextRecipientEmail.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextRecipientEmail.ForeColor = UI.RockTheme.Label;
            this.TextRecipientEmail.Location = new System.Drawing.Point(348, 276);
            this.TextRecipientEmail.Name = "TextRecipientEmail";
            this.TextRecipientEmail.Size = new System.Drawing.Size(300, 29);
            this.TextRecipientEmail.TabIndex = 6;
            this.ToolTipSettings.SetToolTip(this.TextRecipientEmail, Strings.ClerkSettings_TextRecipientEmail_ToolTip);
            // 
            // LabelRecipientKind
            // 
            this.LabelRecipientKind.AutoSize = true;
            this.LabelRecipientKind.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelRecipientKind.ForeColor = UI.RockTheme.Label;
            this.LabelRecipientKind.Location = new System.Drawing.Point(660, 252);
            this.LabelRecipientKind.Name = "LabelRecipientKind";
            this.LabelRecipientKind.Size = new System.Drawing.Size(38, 21);
            this.LabelRecipientKind.Text = Strings.ClerkSettings_LabelRecipientKind_Text;
            // 
            // ComboRecipientKind
            // 
            this.ComboRecipientKind.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboRecipientKind.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboRecipientKind.ForeColor = UI.RockTheme.Label;
            this.ComboRecipientKind.Location = new System.Drawing.Point(660, 276);
            this.ComboRecipientKind.Name = "ComboRecipientKind";
            this.ComboRecipientKind.Size = new System.Drawing.Size(308, 29);
            this.ComboRecipientKind.TabIndex = 7;
            this.ToolTipSettings.SetToolTip(this.ComboRecipientKind, Strings.ClerkSettings_ComboRecipientKind_ToolTip);
            // 
            // ButtonAddRecipient
            // 
            this.ButtonAddRecipient.CenterText = true;
            this.ButtonAddRecipient.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonAddRecipient.ForeColor = System.Drawing.Color.White;
            this.ButtonAddRecipient.Location = new System.Drawing.Point(348, 316);
            this.ButtonAddRecipient.Name = "ButtonAddRecipient";
            this.ButtonAddRecipient.Size = new System.Drawing.Size(140, 40);
            this.ButtonAddRecipient.TabIndex = 8;
            this.ButtonAddRecipient.Text = Strings.ClerkSettings_ButtonAddRecipient_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonAddRecipient, Strings.ClerkSettings_ButtonAddRecipient_ToolTip);
            this.ButtonAddRecipient.Click += new System.EventHandler(this.ButtonAddRecipient_Click);
            // 
            // ButtonSaveRecipient
            // 
            this.ButtonSaveRecipient.CenterText = true;
            this.ButtonSaveRecipient.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonSaveRecipient.ForeColor = System.Drawing.Color.White;
            this.ButtonSaveRecipient.Location = new System.Drawing.Point(500, 316);
            this.ButtonSaveRecipient.Name = "ButtonSaveRecipient";
            this.ButtonSaveRecipient.Size = new System.Drawing.Size(140, 40);
            this.ButtonSaveRecipient.TabIndex = 9;
            this.ButtonSaveRecipient.Text = Strings.ClerkSettings_ButtonSaveRecipient_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonSaveRecipient, Strings.ClerkSettings_ButtonSaveRecipient_ToolTip);
            this.ButtonSaveRecipient.Click += new System.EventHandler(this.ButtonSaveRecipient_Click);
            // 
            // ButtonRemoveRecipient
            // 
            this.ButtonRemoveRecipient.CenterText = true;
            this.ButtonRemoveRecipient.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonRemoveRecipient.IsDanger = true;
            this.ButtonRemoveRecipient.Location = new System.Drawing.Point(652, 316);
            this.ButtonRemoveRecipient.Name = "ButtonRemoveRecipient";
            this.ButtonRemoveRecipient.Size = new System.Drawing.Size(160, 40);
            this.ButtonRemoveRecipient.TabIndex = 10;
            this.ButtonRemoveRecipient.Text = Strings.ClerkSettings_ButtonRemoveRecipient_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonRemoveRecipient, Strings.ClerkSettings_ButtonRemoveRecipient_ToolTip);
            this.ButtonRemoveRecipient.Click += new System.EventHandler(this.ButtonRemoveRecipient_Click);
            // 
            // LabelRecipientStatus
            // 
            this.LabelRecipientStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelRecipientStatus.ForeColor = UI.RockTheme.Label;
            this.LabelRecipientStatus.Location = new System.Drawing.Point(348, 368);
            this.LabelRecipientStatus.Name = "LabelRecipientStatus";
            this.LabelRecipientStatus.Size = new System.Drawing.Size(620, 96);
            // 
            // TabDuties
            // 
            this.TabDuties.BackColor = UI.RockTheme.Page;
            this.TabDuties.Controls.Add(this.LabelDutiesIntro);
            this.TabDuties.Controls.Add(this.ListDuties);
            this.TabDuties.Controls.Add(this.LabelDutyName);
            this.TabDuties.Controls.Add(this.TextDutyName);
            this.TabDuties.Controls.Add(this.LabelDutyType);
            this.TabDuties.Controls.Add(this.ComboDutyType);
            this.TabDuties.Controls.Add(this.LabelRecurrence);
            this.TabDuties.Controls.Add(this.ComboRecurrence);
            this.TabDuties.Controls.Add(this.CalendarDue);
            this.TabDuties.Controls.Add(this.LabelDueYear);
            this.TabDuties.Controls.Add(this.NumericDueYear);
            this.TabDuties.Controls.Add(this.LabelDueNote);
            this.TabDuties.Controls.Add(this.LabelDutySort);
            this.TabDuties.Controls.Add(this.NumericDutySort);
            this.TabDuties.Controls.Add(this.CheckDutyActive);
            this.TabDuties.Controls.Add(this.ButtonAddDuty);
            this.TabDuties.Controls.Add(this.ButtonSaveDuty);
            this.TabDuties.Controls.Add(this.ButtonRemoveDuty);
            this.TabDuties.Controls.Add(this.LabelDutyStatus);
            this.TabDuties.Location = new System.Drawing.Point(4, 34);
            this.TabDuties.Name = "TabDuties";
            this.TabDuties.Size = new System.Drawing.Size(992, 482);
            this.TabDuties.TabIndex = 2;
            this.TabDuties.Text = Strings.ClerkSettings_TabDuties_Text;
            this.ToolTipSettings.SetToolTip(this.TabDuties, Strings.ClerkSettings_TabDuties_ToolTip);
            // 
            // LabelDutiesIntro
            // 
            this.LabelDutiesIntro.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelDutiesIntro.ForeColor = UI.RockTheme.Label;
            this.LabelDutiesIntro.Location = new System.Drawing.Point(12, 8);
            this.LabelDutiesIntro.Name = "LabelDutiesIntro";
            this.LabelDutiesIntro.Size = new System.Drawing.Size(960, 28);
            this.LabelDutiesIntro.Text = Strings.ClerkSettings_LabelDutiesIntro_Text;
            // 
            // ListDuties
            // 
            this.ListDuties.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ListDuties.ForeColor = UI.RockTheme.Label;
            this.ListDuties.IntegralHeight = false;
            this.ListDuties.Location = new System.Drawing.Point(12, 44);
            this.ListDuties.Name = "ListDuties";
            this.ListDuties.Size = new System.Drawing.Size(300, 388);
            this.ListDuties.TabIndex = 1;
            this.ToolTipSettings.SetToolTip(this.ListDuties, Strings.ClerkSettings_ListDuties_ToolTip);
            this.ListDuties.SelectedIndexChanged += new System.EventHandler(this.ListDuties_SelectedIndexChanged);
            // 
            // LabelDutyName
            // 
            this.LabelDutyName.AutoSize = true;
            this.LabelDutyName.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelDutyName.ForeColor = UI.RockTheme.Label;
            this.LabelDutyName.Location = new System.Drawing.Point(328, 44);
            this.LabelDutyName.Name = "LabelDutyName";
            this.LabelDutyName.Size = new System.Drawing.Size(46, 21);
            this.LabelDutyName.Text = Strings.ClerkSettings_LabelDutyName_Text;
            // 
            // TextDutyName
            // 
            this.TextDutyName.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextDutyName.ForeColor = UI.RockTheme.Label;
            this.TextDutyName.Location = new System.Drawing.Point(328, 68);
            this.TextDutyName.Name = "TextDutyName";
            this.TextDutyName.Size = new System.Drawing.Size(640, 29);
            this.TextDutyName.TabIndex = 2;
            this.ToolTipSettings.SetToolTip(this.TextDutyName, Strings.ClerkSettings_TextDutyName_ToolTip);
            // 
            // LabelDutyType
            // 
            this.LabelDutyType.AutoSize = true;
            this.LabelDutyType.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelDutyType.ForeColor = UI.RockTheme.Label;
            this.LabelDutyType.Location = new System.Drawing.Point(328, 108);
            this.LabelDutyType.Name = "LabelDutyType";
            this.LabelDutyType.Size = new System.Drawing.Size(100, 21);
            this.LabelDutyType.Text = Strings.ClerkSettings_LabelDutyType_Text;
            // 
            // ComboDutyType
            // 
            this.ComboDutyType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboDutyType.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboDutyType.ForeColor = UI.RockTheme.Label;
            this.ComboDutyType.Location = new System.Drawing.Point(480, 104);
            this.ComboDutyType.Name = "ComboDutyType";
            this.ComboDutyType.Size = new System.Drawing.Size(280, 29);
            this.ComboDutyType.TabIndex = 3;
            this.ToolTipSettings.SetToolTip(this.ComboDutyType, Strings.ClerkSettings_ComboDutyType_ToolTip);
            // 
            // LabelRecurrence
            // 
            this.LabelRecurrence.AutoSize = true;
            this.LabelRecurrence.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelRecurrence.ForeColor = UI.RockTheme.Label;
            this.LabelRecurrence.Location = new System.Drawing.Point(328, 148);
            this.LabelRecurrence.Name = "LabelRecurrence";
            this.LabelRecurrence.Size = new System.Drawing.Size(84, 21);
            this.LabelRecurrence.Text = Strings.ClerkSettings_LabelRecurrence_Text;
            // 
            // ComboRecurrence
            // 
            this.ComboRecurrence.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboRecurrence.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboRecurrence.ForeColor = UI.RockTheme.Label;
            this.ComboRecurrence.Location = new System.Drawing.Point(480, 144);
            this.ComboRecurrence.Name = "ComboRecurrence";
            this.ComboRecurrence.Size = new System.Drawing.Size(280, 29);
            this.ComboRecurrence.TabIndex = 4;
            this.ToolTipSettings.SetToolTip(this.ComboRecurrence, Strings.ClerkSettings_ComboRecurrence_ToolTip);
            // 
            // CalendarDue
            // 
            this.CalendarDue.Font = new System.Drawing.Font("Segoe UI", 8.5F);
            this.CalendarDue.Location = new System.Drawing.Point(328, 184);
            this.CalendarDue.MaxSelectionCount = 1;
            this.CalendarDue.Name = "CalendarDue";
            this.CalendarDue.Size = new System.Drawing.Size(227, 162);
            this.CalendarDue.TabIndex = 5;
            this.ToolTipSettings.SetToolTip(this.CalendarDue, Strings.ClerkSettings_CalendarDue_ToolTip);
            this.CalendarDue.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.CalendarDue_DateChanged);
            // 
            // LabelDueYear
            // 
            this.LabelDueYear.AutoSize = true;
            this.LabelDueYear.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelDueYear.ForeColor = UI.RockTheme.Label;
            this.LabelDueYear.Location = new System.Drawing.Point(640, 184);
            this.LabelDueYear.Name = "LabelDueYear";
            this.LabelDueYear.Size = new System.Drawing.Size(36, 21);
            this.LabelDueYear.Text = Strings.ClerkSettings_LabelDueYear_Text;
            // 
            // NumericDueYear
            // 
            this.NumericDueYear.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.NumericDueYear.ForeColor = UI.RockTheme.Label;
            this.NumericDueYear.Location = new System.Drawing.Point(640, 212);
            this.NumericDueYear.Maximum = new decimal(new int[] { 2200, 0, 0, 0 });
            this.NumericDueYear.Minimum = new decimal(new int[] { 1900, 0, 0, 0 });
            this.NumericDueYear.Name = "NumericDueYear";
            this.NumericDueYear.Size = new System.Drawing.Size(90, 29);
            this.NumericDueYear.TabIndex = 6;
            this.NumericDueYear.Value = new decimal(new int[] { 2026, 0, 0, 0 });
            this.ToolTipSettings.SetToolTip(this.NumericDueYear, Strings.ClerkSettings_NumericDueYear_ToolTip);
            this.NumericDueYear.ValueChanged += new System.EventHandler(this.NumericDueYear_ValueChanged);
            // 
            // LabelDueNote
            // 
            this.LabelDueNote.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelDueNote.ForeColor = UI.RockTheme.Label;
            this.LabelDueNote.Location = new System.Drawing.Point(640, 252);
            this.LabelDueNote.Name = "LabelDueNote";
            this.LabelDueNote.Size = new System.Drawing.Size(330, 72);
            this.LabelDueNote.Text = Strings.ClerkSettings_LabelDueNote_Text;
            // 
            // LabelDutySort
            // 
            this.LabelDutySort.AutoSize = true;
            this.LabelDutySort.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelDutySort.ForeColor = UI.RockTheme.Label;
            this.LabelDutySort.Location = new System.Drawing.Point(640, 336);
            this.LabelDutySort.Name = "LabelDutySort";
            this.LabelDutySort.Size = new System.Drawing.Size(36, 21);
            this.LabelDutySort.Text = Strings.ClerkSettings_LabelDutySort_Text;
            // 
            // NumericDutySort
            // 
            this.NumericDutySort.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.NumericDutySort.ForeColor = UI.RockTheme.Label;
            this.NumericDutySort.Location = new System.Drawing.Point(740, 332);
            this.NumericDutySort.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.NumericDutySort.Name = "NumericDutySort";
            this.NumericDutySort.Size = new System.Drawing.Size(80, 29);
            this.NumericDutySort.TabIndex = 7;
            this.ToolTipSettings.SetToolTip(this.NumericDutySort, Strings.ClerkSettings_NumericDutySort_ToolTip);
            // 
            // CheckDutyActive
            // 
            this.CheckDutyActive.AutoSize = true;
            this.CheckDutyActive.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckDutyActive.ForeColor = UI.RockTheme.Label;
            this.CheckDutyActive.Location = new System.Drawing.Point(840, 334);
            this.CheckDutyActive.Name = "CheckDutyActive";
            this.CheckDutyActive.Size = new System.Drawing.Size(72, 25);
            this.CheckDutyActive.TabIndex = 8;
            this.CheckDutyActive.Text = Strings.ClerkSettings_CheckDutyActive_Text;
            this.ToolTipSettings.SetToolTip(this.CheckDutyActive, Strings.ClerkSettings_CheckDutyActive_ToolTip);
            // 
            // ButtonAddDuty
            // 
            this.ButtonAddDuty.CenterText = true;
            this.ButtonAddDuty.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonAddDuty.ForeColor = System.Drawing.Color.White;
            this.ButtonAddDuty.Location = new System.Drawing.Point(328, 372);
            this.ButtonAddDuty.Name = "ButtonAddDuty";
            this.ButtonAddDuty.Size = new System.Drawing.Size(140, 40);
            this.ButtonAddDuty.TabIndex = 9;
            this.ButtonAddDuty.Text = Strings.ClerkSettings_ButtonAddDuty_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonAddDuty, Strings.ClerkSettings_ButtonAddDuty_ToolTip);
            this.ButtonAddDuty.Click += new System.EventHandler(this.ButtonAddDuty_Click);
            // 
            // ButtonSaveDuty
            // 
            this.ButtonSaveDuty.CenterText = true;
            this.ButtonSaveDuty.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonSaveDuty.ForeColor = System.Drawing.Color.White;
            this.ButtonSaveDuty.Location = new System.Drawing.Point(480, 372);
            this.ButtonSaveDuty.Name = "ButtonSaveDuty";
            this.ButtonSaveDuty.Size = new System.Drawing.Size(140, 40);
            this.ButtonSaveDuty.TabIndex = 10;
            this.ButtonSaveDuty.Text = Strings.ClerkSettings_ButtonSaveDuty_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonSaveDuty, Strings.ClerkSettings_ButtonSaveDuty_ToolTip);
            this.ButtonSaveDuty.Click += new System.EventHandler(this.ButtonSaveDuty_Click);
            // 
            // ButtonRemoveDuty
            // 
            this.ButtonRemoveDuty.CenterText = true;
            this.ButtonRemoveDuty.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonRemoveDuty.IsDanger = true;
            this.ButtonRemoveDuty.Location = new System.Drawing.Point(632, 372);
            this.ButtonRemoveDuty.Name = "ButtonRemoveDuty";
            this.ButtonRemoveDuty.Size = new System.Drawing.Size(160, 40);
            this.ButtonRemoveDuty.TabIndex = 11;
            this.ButtonRemoveDuty.Text = Strings.ClerkSettings_ButtonRemoveDuty_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonRemoveDuty, Strings.ClerkSettings_ButtonRemoveDuty_ToolTip);
            this.ButtonRemoveDuty.Click += new System.EventHandler(this.ButtonRemoveDuty_Click);
            // 
            // LabelDutyStatus
            // 
            this.LabelDutyStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelDutyStatus.ForeColor = UI.RockTheme.Label;
            this.LabelDutyStatus.Location = new System.Drawing.Point(328, 416);
            this.LabelDutyStatus.Name = "LabelDutyStatus";
            this.LabelDutyStatus.Size = new System.Drawing.Size(640, 28);
            // 
            // TabGranola
            // 
            this.TabGranola.BackColor = UI.RockTheme.Page;
            this.TabGranola.Controls.Add(this.LabelGranolaIntro);
            this.TabGranola.Controls.Add(this.LabelGranolaKey);
            this.TabGranola.Controls.Add(this.TextGranolaKey);
            this.TabGranola.Controls.Add(this.LabelGranolaKeyState);
            this.TabGranola.Controls.Add(this.ButtonGranolaTest);
            this.TabGranola.Controls.Add(this.ButtonGranolaReplace);
            this.TabGranola.Controls.Add(this.ButtonGranolaRemove);
            this.TabGranola.Controls.Add(this.LabelGranolaFolder);
            this.TabGranola.Controls.Add(this.TextGranolaFolder);
            this.TabGranola.Controls.Add(this.CheckGranolaTranscript);
            this.TabGranola.Controls.Add(this.LabelGranolaStatus);
            this.TabGranola.Location = new System.Drawing.Point(4, 34);
            this.TabGranola.Name = "TabGranola";
            this.TabGranola.Padding = new System.Windows.Forms.Padding(8);
            this.TabGranola.Size = new System.Drawing.Size(992, 482);
            this.TabGranola.TabIndex = 3;
            this.TabGranola.Text = Strings.ClerkGranola_Tab_Text;
            this.ToolTipSettings.SetToolTip(this.TabGranola, Strings.ClerkGranola_Tab_ToolTip);
            // 
            // LabelGranolaIntro
            // 
            this.LabelGranolaIntro.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelGranolaIntro.ForeColor = UI.RockTheme.Label;
            this.LabelGranolaIntro.Location = new System.Drawing.Point(16, 12);
            this.LabelGranolaIntro.Name = "LabelGranolaIntro";
            this.LabelGranolaIntro.Size = new System.Drawing.Size(960, 64);
            this.LabelGranolaIntro.TabIndex = 0;
            this.LabelGranolaIntro.Text = Strings.ClerkGranola_Intro_Text;
            // 
            // LabelGranolaKey
            // 
            this.LabelGranolaKey.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelGranolaKey.ForeColor = UI.RockTheme.Label;
            this.LabelGranolaKey.Location = new System.Drawing.Point(16, 84);
            this.LabelGranolaKey.Name = "LabelGranolaKey";
            this.LabelGranolaKey.Size = new System.Drawing.Size(640, 22);
            this.LabelGranolaKey.TabIndex = 1;
            this.LabelGranolaKey.Text = Strings.ClerkGranola_LabelKey_Text;
            // 
            // TextGranolaKey
            // 
            this.TextGranolaKey.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextGranolaKey.ForeColor = UI.RockTheme.Label;
            this.TextGranolaKey.Location = new System.Drawing.Point(16, 108);
            this.TextGranolaKey.Name = "TextGranolaKey";
            this.TextGranolaKey.PasswordChar = '●';
            this.TextGranolaKey.Size = new System.Drawing.Size(640, 29);
            this.TextGranolaKey.TabIndex = 2;
            this.ToolTipSettings.SetToolTip(this.TextGranolaKey, Strings.ClerkGranola_TextKey_ToolTip);
            // 
            // LabelGranolaKeyState
            // 
            this.LabelGranolaKeyState.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelGranolaKeyState.ForeColor = UI.RockTheme.Label;
            this.LabelGranolaKeyState.Location = new System.Drawing.Point(16, 144);
            this.LabelGranolaKeyState.Name = "LabelGranolaKeyState";
            this.LabelGranolaKeyState.Size = new System.Drawing.Size(960, 28);
            this.LabelGranolaKeyState.TabIndex = 3;
            // 
            // ButtonGranolaTest
            // 
            this.ButtonGranolaTest.CenterText = true;
            this.ButtonGranolaTest.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonGranolaTest.ForeColor = System.Drawing.Color.White;
            this.ButtonGranolaTest.IsPrimary = true;
            this.ButtonGranolaTest.Location = new System.Drawing.Point(16, 180);
            this.ButtonGranolaTest.Name = "ButtonGranolaTest";
            this.ButtonGranolaTest.Size = new System.Drawing.Size(160, 40);
            this.ButtonGranolaTest.TabIndex = 4;
            this.ButtonGranolaTest.Text = Strings.ClerkGranola_ButtonTest_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonGranolaTest, Strings.ClerkGranola_ButtonTest_ToolTip);
            this.ButtonGranolaTest.Click += new System.EventHandler(this.ButtonGranolaTest_Click);
            // 
            // ButtonGranolaReplace
            // 
            this.ButtonGranolaReplace.BackColor = System.Drawing.Color.FromArgb(22, 163, 74);
            this.ButtonGranolaReplace.CenterText = true;
            this.ButtonGranolaReplace.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonGranolaReplace.ForeColor = System.Drawing.Color.White;
            this.ButtonGranolaReplace.Location = new System.Drawing.Point(188, 180);
            this.ButtonGranolaReplace.Name = "ButtonGranolaReplace";
            this.ButtonGranolaReplace.Size = new System.Drawing.Size(220, 40);
            this.ButtonGranolaReplace.TabIndex = 5;
            this.ButtonGranolaReplace.Text = Strings.ClerkGranola_ButtonReplace_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonGranolaReplace, Strings.ClerkGranola_ButtonReplace_ToolTip);
            this.ButtonGranolaReplace.Click += new System.EventHandler(this.ButtonGranolaReplace_Click);
            // 
            // ButtonGranolaRemove
            // 
            this.ButtonGranolaRemove.CenterText = true;
            this.ButtonGranolaRemove.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonGranolaRemove.IsDanger = true;
            this.ButtonGranolaRemove.Location = new System.Drawing.Point(420, 180);
            this.ButtonGranolaRemove.Name = "ButtonGranolaRemove";
            this.ButtonGranolaRemove.Size = new System.Drawing.Size(160, 40);
            this.ButtonGranolaRemove.TabIndex = 6;
            this.ButtonGranolaRemove.Text = Strings.ClerkGranola_ButtonRemove_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonGranolaRemove, Strings.ClerkGranola_ButtonRemove_ToolTip);
            this.ButtonGranolaRemove.Click += new System.EventHandler(this.ButtonGranolaRemove_Click);
            // 
            // LabelGranolaFolder
            // 
            this.LabelGranolaFolder.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelGranolaFolder.ForeColor = UI.RockTheme.Label;
            this.LabelGranolaFolder.Location = new System.Drawing.Point(16, 236);
            this.LabelGranolaFolder.Name = "LabelGranolaFolder";
            this.LabelGranolaFolder.Size = new System.Drawing.Size(640, 22);
            this.LabelGranolaFolder.TabIndex = 7;
            this.LabelGranolaFolder.Text = Strings.ClerkGranola_LabelFolder_Text;
            // 
            // TextGranolaFolder
            // 
            this.TextGranolaFolder.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextGranolaFolder.ForeColor = UI.RockTheme.Label;
            this.TextGranolaFolder.Location = new System.Drawing.Point(16, 260);
            this.TextGranolaFolder.Name = "TextGranolaFolder";
            this.TextGranolaFolder.Size = new System.Drawing.Size(480, 29);
            this.TextGranolaFolder.TabIndex = 8;
            this.ToolTipSettings.SetToolTip(this.TextGranolaFolder, Strings.ClerkGranola_TextFolder_ToolTip);
            this.TextGranolaFolder.Leave += new System.EventHandler(this.TextGranolaFolder_Leave);
            // 
            // CheckGranolaTranscript
            // 
            this.CheckGranolaTranscript.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckGranolaTranscript.ForeColor = UI.RockTheme.Label;
            this.CheckGranolaTranscript.Location = new System.Drawing.Point(16, 304);
            this.CheckGranolaTranscript.Name = "CheckGranolaTranscript";
            this.CheckGranolaTranscript.Size = new System.Drawing.Size(700, 28);
            this.CheckGranolaTranscript.TabIndex = 9;
            this.CheckGranolaTranscript.Text = Strings.ClerkGranola_CheckTranscript_Text;
            this.ToolTipSettings.SetToolTip(this.CheckGranolaTranscript, Strings.ClerkGranola_CheckTranscript_ToolTip);
            this.CheckGranolaTranscript.CheckedChanged += new System.EventHandler(this.CheckGranolaTranscript_CheckedChanged);
            this.CheckGranolaTranscript.Checked = true;
            // 
            // LabelGranolaStatus
            // 
            this.LabelGranolaStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelGranolaStatus.ForeColor = UI.RockTheme.Label;
            this.LabelGranolaStatus.Location = new System.Drawing.Point(16, 348);
            this.LabelGranolaStatus.Name = "LabelGranolaStatus";
            this.LabelGranolaStatus.Size = new System.Drawing.Size(960, 64);
            this.LabelGranolaStatus.TabIndex = 10;
            // 
            // TabMeetingKinds
            // 
            this.TabMeetingKinds.BackColor = UI.RockTheme.Page;
            this.TabMeetingKinds.Controls.Add(this.LabelKindsIntro);
            this.TabMeetingKinds.Controls.Add(this.ListMeetingKinds);
            this.TabMeetingKinds.Controls.Add(this.LabelKindQuorum);
            this.TabMeetingKinds.Controls.Add(this.ComboKindQuorum);
            this.TabMeetingKinds.Controls.Add(this.NumericKindQuorum);
            this.TabMeetingKinds.Controls.Add(this.LabelKindPlace);
            this.TabMeetingKinds.Controls.Add(this.TextKindPlace);
            this.TabMeetingKinds.Controls.Add(this.LabelKindTime);
            this.TabMeetingKinds.Controls.Add(this.PickerKindTime);
            this.TabMeetingKinds.Controls.Add(this.LabelKindCalendar);
            this.TabMeetingKinds.Controls.Add(this.TextKindCalendar);
            this.TabMeetingKinds.Controls.Add(this.ButtonSaveKind);
            this.TabMeetingKinds.Controls.Add(this.LabelKindStatus);
            this.TabMeetingKinds.Location = new System.Drawing.Point(4, 34);
            this.TabMeetingKinds.Name = "TabMeetingKinds";
            this.TabMeetingKinds.Padding = new System.Windows.Forms.Padding(8);
            this.TabMeetingKinds.Size = new System.Drawing.Size(992, 482);
            this.TabMeetingKinds.TabIndex = 4;
            this.TabMeetingKinds.Text = Strings.ClerkSettings_TabMeetingKinds_Text;
            this.ToolTipSettings.SetToolTip(this.TabMeetingKinds, Strings.ClerkSettings_TabMeetingKinds_ToolTip);
            // 
            // LabelKindsIntro
            // 
            this.LabelKindsIntro.AutoSize = false;
            this.LabelKindsIntro.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelKindsIntro.ForeColor = UI.RockTheme.Label;
            this.LabelKindsIntro.Location = new System.Drawing.Point(16, 8);
            this.LabelKindsIntro.Name = "LabelKindsIntro";
            this.LabelKindsIntro.Size = new System.Drawing.Size(960, 48);
            this.LabelKindsIntro.Text = Strings.ClerkSettings_LabelKindsIntro;
            // 
            // ListMeetingKinds
            // 
            this.ListMeetingKinds.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ListMeetingKinds.ForeColor = UI.RockTheme.Label;
            this.ListMeetingKinds.IntegralHeight = false;
            this.ListMeetingKinds.Location = new System.Drawing.Point(16, 64);
            this.ListMeetingKinds.Name = "ListMeetingKinds";
            this.ListMeetingKinds.Size = new System.Drawing.Size(360, 360);
            this.ListMeetingKinds.TabIndex = 1;
            this.ToolTipSettings.SetToolTip(this.ListMeetingKinds, Strings.ClerkSettings_ListKinds_ToolTip);
            this.ListMeetingKinds.SelectedIndexChanged += new System.EventHandler(this.ListMeetingKinds_SelectedIndexChanged);
            // 
            // LabelKindQuorum
            // 
            this.LabelKindQuorum.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelKindQuorum.ForeColor = UI.RockTheme.Label;
            this.LabelKindQuorum.Location = new System.Drawing.Point(392, 64);
            this.LabelKindQuorum.Name = "LabelKindQuorum";
            this.LabelKindQuorum.Size = new System.Drawing.Size(560, 22);
            this.LabelKindQuorum.Text = Strings.ClerkSettings_LabelQuorum_Text;
            // 
            // ComboKindQuorum
            // 
            this.ComboKindQuorum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboKindQuorum.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboKindQuorum.ForeColor = UI.RockTheme.Label;
            this.ComboKindQuorum.Location = new System.Drawing.Point(392, 90);
            this.ComboKindQuorum.Name = "ComboKindQuorum";
            this.ComboKindQuorum.Size = new System.Drawing.Size(200, 29);
            this.ComboKindQuorum.TabIndex = 2;
            this.ToolTipSettings.SetToolTip(this.ComboKindQuorum, Strings.ClerkSettings_ComboQuorum_ToolTip);
            // 
            // NumericKindQuorum
            // 
            this.NumericKindQuorum.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.NumericKindQuorum.ForeColor = UI.RockTheme.Label;
            this.NumericKindQuorum.Location = new System.Drawing.Point(604, 90);
            this.NumericKindQuorum.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.NumericKindQuorum.Name = "NumericKindQuorum";
            this.NumericKindQuorum.Size = new System.Drawing.Size(90, 29);
            this.NumericKindQuorum.TabIndex = 3;
            this.ToolTipSettings.SetToolTip(this.NumericKindQuorum, Strings.ClerkSettings_NumericQuorum_ToolTip);
            // 
            // LabelKindPlace
            // 
            this.LabelKindPlace.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelKindPlace.ForeColor = UI.RockTheme.Label;
            this.LabelKindPlace.Location = new System.Drawing.Point(392, 128);
            this.LabelKindPlace.Name = "LabelKindPlace";
            this.LabelKindPlace.Size = new System.Drawing.Size(560, 22);
            this.LabelKindPlace.Text = Strings.ClerkSettings_LabelPlace_Text;
            // 
            // TextKindPlace
            // 
            this.TextKindPlace.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextKindPlace.ForeColor = UI.RockTheme.Label;
            this.TextKindPlace.Location = new System.Drawing.Point(392, 154);
            this.TextKindPlace.Name = "TextKindPlace";
            this.TextKindPlace.Size = new System.Drawing.Size(560, 29);
            this.TextKindPlace.TabIndex = 4;
            this.ToolTipSettings.SetToolTip(this.TextKindPlace, Strings.ClerkSettings_TextPlace_ToolTip);
            // 
            // LabelKindTime
            // 
            this.LabelKindTime.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelKindTime.ForeColor = UI.RockTheme.Label;
            this.LabelKindTime.Location = new System.Drawing.Point(392, 192);
            this.LabelKindTime.Name = "LabelKindTime";
            this.LabelKindTime.Size = new System.Drawing.Size(200, 22);
            this.LabelKindTime.Text = Strings.ClerkSettings_LabelTime_Text;
            // 
            // PickerKindTime
            // 
            this.PickerKindTime.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.PickerKindTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.PickerKindTime.Location = new System.Drawing.Point(392, 218);
            this.PickerKindTime.Name = "PickerKindTime";
            this.PickerKindTime.ShowUpDown = true;
            this.PickerKindTime.Size = new System.Drawing.Size(160, 29);
            this.PickerKindTime.TabIndex = 5;
            this.ToolTipSettings.SetToolTip(this.PickerKindTime, Strings.ClerkSettings_PickerTime_ToolTip);
            // 
            // LabelKindCalendar
            // 
            this.LabelKindCalendar.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelKindCalendar.ForeColor = UI.RockTheme.Label;
            this.LabelKindCalendar.Location = new System.Drawing.Point(392, 256);
            this.LabelKindCalendar.Name = "LabelKindCalendar";
            this.LabelKindCalendar.Size = new System.Drawing.Size(560, 22);
            this.LabelKindCalendar.Text = Strings.ClerkSettings_LabelCalendar_Text;
            // 
            // TextKindCalendar
            // 
            this.TextKindCalendar.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextKindCalendar.ForeColor = UI.RockTheme.Label;
            this.TextKindCalendar.AcceptsReturn = true;
            this.TextKindCalendar.Location = new System.Drawing.Point(392, 282);
            this.TextKindCalendar.Multiline = true;
            this.TextKindCalendar.Name = "TextKindCalendar";
            this.TextKindCalendar.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TextKindCalendar.Size = new System.Drawing.Size(560, 88);
            this.TextKindCalendar.TabIndex = 6;
            this.ToolTipSettings.SetToolTip(this.TextKindCalendar, Strings.ClerkSettings_TextCalendar_ToolTip);
            // 
            // ButtonSaveKind
            // 
            this.ButtonSaveKind.BackColor = System.Drawing.Color.FromArgb(22, 163, 74);
            this.ButtonSaveKind.CenterText = true;
            this.ButtonSaveKind.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonSaveKind.ForeColor = System.Drawing.Color.White;
            this.ButtonSaveKind.Location = new System.Drawing.Point(392, 378);
            this.ButtonSaveKind.Name = "ButtonSaveKind";
            this.ButtonSaveKind.Size = new System.Drawing.Size(200, 40);
            this.ButtonSaveKind.TabIndex = 7;
            this.ButtonSaveKind.Text = Strings.ClerkSettings_ButtonSaveKind_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonSaveKind, Strings.ClerkSettings_ButtonSaveKind_ToolTip);
            this.ButtonSaveKind.Click += new System.EventHandler(this.ButtonSaveKind_Click);
            // 
            // LabelKindStatus
            // 
            this.LabelKindStatus.AutoSize = false;
            this.LabelKindStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelKindStatus.ForeColor = UI.RockTheme.Label;
            this.LabelKindStatus.Location = new System.Drawing.Point(608, 378);
            this.LabelKindStatus.Name = "LabelKindStatus";
            this.LabelKindStatus.Size = new System.Drawing.Size(360, 72);
            // 
            // TabAgenda
            // 
            this.TabAgenda.BackColor = UI.RockTheme.Page;
            this.TabAgenda.Controls.Add(this.LabelAgendaIntro);
            this.TabAgenda.Controls.Add(this.LabelTemplate);
            this.TabAgenda.Controls.Add(this.ComboTemplate);
            this.TabAgenda.Controls.Add(this.LabelAssign);
            this.TabAgenda.Controls.Add(this.ComboKindTemplate);
            this.TabAgenda.Controls.Add(this.LabelCopy);
            this.TabAgenda.Controls.Add(this.TextTemplateName);
            this.TabAgenda.Controls.Add(this.ButtonTemplateCopy);
            this.TabAgenda.Controls.Add(this.ListTemplateItems);
            this.TabAgenda.Controls.Add(this.ButtonTemplateUp);
            this.TabAgenda.Controls.Add(this.ButtonTemplateDown);
            this.TabAgenda.Controls.Add(this.ButtonTemplateAdd);
            this.TabAgenda.Controls.Add(this.ButtonTemplateRemove);
            this.TabAgenda.Controls.Add(this.LabelSection);
            this.TabAgenda.Controls.Add(this.ComboItemSection);
            this.TabAgenda.Controls.Add(this.LabelStanding);
            this.TabAgenda.Controls.Add(this.ComboItemStanding);
            this.TabAgenda.Controls.Add(this.CheckItemAlways);
            this.TabAgenda.Controls.Add(this.LabelCustom);
            this.TabAgenda.Controls.Add(this.TextCustomItem);
            this.TabAgenda.Controls.Add(this.ButtonSaveTemplateItem);
            this.TabAgenda.Controls.Add(this.LabelSteps);
            this.TabAgenda.Controls.Add(this.CheckStepMinutes);
            this.TabAgenda.Controls.Add(this.CheckStepAgenda);
            this.TabAgenda.Controls.Add(this.CheckStepReports);
            this.TabAgenda.Controls.Add(this.CheckStepSignIn);
            this.TabAgenda.Controls.Add(this.CheckStepNotice);
            this.TabAgenda.Controls.Add(this.CheckStepQuorum);
            this.TabAgenda.Controls.Add(this.LabelNotice);
            this.TabAgenda.Controls.Add(this.NumericNoticeDays);
            this.TabAgenda.Controls.Add(this.LabelVoteDefault);
            this.TabAgenda.Controls.Add(this.ComboDefaultVote);
            this.TabAgenda.Controls.Add(this.ButtonSaveAgenda);
            this.TabAgenda.Controls.Add(this.LabelAgendaStatus);
            this.TabAgenda.Controls.Add(this.LabelMotionReader);
            this.TabAgenda.Controls.Add(this.ComboMotionReader);
            this.TabAgenda.Controls.Add(this.LabelReaderNote);
            this.TabAgenda.Location = new System.Drawing.Point(4, 34);
            this.TabAgenda.Name = "TabAgenda";
            this.TabAgenda.Padding = new System.Windows.Forms.Padding(8);
            this.TabAgenda.Size = new System.Drawing.Size(992, 482);
            this.TabAgenda.TabIndex = 5;
            this.TabAgenda.Text = Strings.ClerkAgenda_TabSettings_Text;
            this.ToolTipSettings.SetToolTip(this.TabAgenda, Strings.ClerkAgenda_TabSettings_ToolTip);
            // 
            // LabelAgendaIntro
            // 
            this.LabelAgendaIntro.AutoSize = false;
            this.LabelAgendaIntro.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelAgendaIntro.ForeColor = UI.RockTheme.Label;
            this.LabelAgendaIntro.Location = new System.Drawing.Point(8, 4);
            this.LabelAgendaIntro.Name = "LabelAgendaIntro";
            this.LabelAgendaIntro.Size = new System.Drawing.Size(960, 56);
            this.LabelAgendaIntro.Text = Strings.ClerkAgenda_SettingsIntro;
            // 
            // LabelTemplate
            // 
            this.LabelTemplate.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelTemplate.ForeColor = UI.RockTheme.Label;
            this.LabelTemplate.Location = new System.Drawing.Point(8, 64);
            this.LabelTemplate.Name = "LabelTemplate";
            this.LabelTemplate.Size = new System.Drawing.Size(200, 22);
            this.LabelTemplate.Text = Strings.ClerkAgenda_LabelTemplate_Text;
            // 
            // ComboTemplate
            // 
            this.ComboTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboTemplate.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboTemplate.ForeColor = UI.RockTheme.Label;
            this.ComboTemplate.Location = new System.Drawing.Point(8, 86);
            this.ComboTemplate.Name = "ComboTemplate";
            this.ComboTemplate.Size = new System.Drawing.Size(220, 29);
            this.ToolTipSettings.SetToolTip(this.ComboTemplate, Strings.ClerkAgenda_ComboTemplate_ToolTip);
            this.ComboTemplate.SelectedIndexChanged += new System.EventHandler(this.ComboTemplate_SelectedIndexChanged);
            // 
            // LabelAssign
            // 
            this.LabelAssign.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelAssign.ForeColor = UI.RockTheme.Label;
            this.LabelAssign.Location = new System.Drawing.Point(240, 64);
            this.LabelAssign.Name = "LabelAssign";
            this.LabelAssign.Size = new System.Drawing.Size(200, 22);
            this.LabelAssign.Text = Strings.ClerkAgenda_LabelAssign_Text;
            // 
            // ComboKindTemplate
            // 
            this.ComboKindTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboKindTemplate.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboKindTemplate.ForeColor = UI.RockTheme.Label;
            this.ComboKindTemplate.Location = new System.Drawing.Point(240, 86);
            this.ComboKindTemplate.Name = "ComboKindTemplate";
            this.ComboKindTemplate.Size = new System.Drawing.Size(220, 29);
            this.ToolTipSettings.SetToolTip(this.ComboKindTemplate, Strings.ClerkAgenda_ComboKind_ToolTip);
            this.ComboKindTemplate.SelectedIndexChanged += new System.EventHandler(this.ComboKindTemplate_SelectedIndexChanged);
            // 
            // LabelCopy
            // 
            this.LabelCopy.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelCopy.ForeColor = UI.RockTheme.Label;
            this.LabelCopy.Location = new System.Drawing.Point(472, 64);
            this.LabelCopy.Name = "LabelCopy";
            this.LabelCopy.Size = new System.Drawing.Size(180, 22);
            this.LabelCopy.Text = Strings.ClerkAgenda_LabelCopy_Text;
            // 
            // TextTemplateName
            // 
            this.TextTemplateName.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextTemplateName.ForeColor = UI.RockTheme.Label;
            this.TextTemplateName.Location = new System.Drawing.Point(472, 86);
            this.TextTemplateName.Name = "TextTemplateName";
            this.TextTemplateName.Size = new System.Drawing.Size(180, 29);
            this.ToolTipSettings.SetToolTip(this.TextTemplateName, Strings.ClerkAgenda_TextTemplateName_ToolTip);
            // 
            // ButtonTemplateCopy
            // 
            this.ButtonTemplateCopy.CenterText = true;
            this.ButtonTemplateCopy.IsPrimary = true;
            this.ButtonTemplateCopy.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonTemplateCopy.ForeColor = System.Drawing.Color.White;
            this.ButtonTemplateCopy.Location = new System.Drawing.Point(664, 82);
            this.ButtonTemplateCopy.Name = "ButtonTemplateCopy";
            this.ButtonTemplateCopy.Size = new System.Drawing.Size(190, 36);
            this.ButtonTemplateCopy.Text = Strings.ClerkAgenda_ButtonCopy_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonTemplateCopy, Strings.ClerkAgenda_ButtonCopy_ToolTip);
            this.ButtonTemplateCopy.Click += new System.EventHandler(this.ButtonTemplateCopy_Click);
            // 
            // ListTemplateItems
            // 
            this.ListTemplateItems.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ListTemplateItems.ForeColor = UI.RockTheme.Label;
            this.ListTemplateItems.IntegralHeight = false;
            this.ListTemplateItems.Location = new System.Drawing.Point(8, 124);
            this.ListTemplateItems.Name = "ListTemplateItems";
            this.ListTemplateItems.Size = new System.Drawing.Size(280, 140);
            this.ToolTipSettings.SetToolTip(this.ListTemplateItems, Strings.ClerkAgenda_ListTemplate_ToolTip);
            this.ListTemplateItems.SelectedIndexChanged += new System.EventHandler(this.ListTemplateItems_SelectedIndexChanged);
            // 
            // ButtonTemplateUp
            // 
            this.ButtonTemplateUp.CenterText = true;
            this.ButtonTemplateUp.IsPrimary = true;
            this.ButtonTemplateUp.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonTemplateUp.ForeColor = System.Drawing.Color.White;
            this.ButtonTemplateUp.Location = new System.Drawing.Point(8, 272);
            this.ButtonTemplateUp.Name = "ButtonTemplateUp";
            this.ButtonTemplateUp.Size = new System.Drawing.Size(90, 32);
            this.ButtonTemplateUp.Text = Strings.ClerkAgenda_ButtonUp_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonTemplateUp, Strings.ClerkAgenda_SettingsUp_ToolTip);
            this.ButtonTemplateUp.Click += new System.EventHandler(this.ButtonTemplateUp_Click);
            // 
            // ButtonTemplateDown
            // 
            this.ButtonTemplateDown.CenterText = true;
            this.ButtonTemplateDown.IsPrimary = true;
            this.ButtonTemplateDown.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonTemplateDown.ForeColor = System.Drawing.Color.White;
            this.ButtonTemplateDown.Location = new System.Drawing.Point(106, 272);
            this.ButtonTemplateDown.Name = "ButtonTemplateDown";
            this.ButtonTemplateDown.Size = new System.Drawing.Size(110, 32);
            this.ButtonTemplateDown.Text = Strings.ClerkAgenda_ButtonDown_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonTemplateDown, Strings.ClerkAgenda_SettingsDown_ToolTip);
            this.ButtonTemplateDown.Click += new System.EventHandler(this.ButtonTemplateDown_Click);
            // 
            // ButtonTemplateAdd
            // 
            this.ButtonTemplateAdd.CenterText = true;
            this.ButtonTemplateAdd.IsPrimary = true;
            this.ButtonTemplateAdd.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonTemplateAdd.ForeColor = System.Drawing.Color.White;
            this.ButtonTemplateAdd.Location = new System.Drawing.Point(224, 272);
            this.ButtonTemplateAdd.Name = "ButtonTemplateAdd";
            this.ButtonTemplateAdd.Size = new System.Drawing.Size(150, 32);
            this.ButtonTemplateAdd.Text = Strings.ClerkAgenda_SettingsAdd_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonTemplateAdd, Strings.ClerkAgenda_SettingsAdd_ToolTip);
            this.ButtonTemplateAdd.Click += new System.EventHandler(this.ButtonTemplateAdd_Click);
            // 
            // ButtonTemplateRemove
            // 
            this.ButtonTemplateRemove.CenterText = true;
            this.ButtonTemplateRemove.BackColor = System.Drawing.Color.FromArgb(220, 38, 38);
            this.ButtonTemplateRemove.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonTemplateRemove.ForeColor = System.Drawing.Color.White;
            this.ButtonTemplateRemove.Location = new System.Drawing.Point(382, 272);
            this.ButtonTemplateRemove.Name = "ButtonTemplateRemove";
            this.ButtonTemplateRemove.Size = new System.Drawing.Size(130, 32);
            this.ButtonTemplateRemove.Text = Strings.ClerkAgenda_SettingsRemove_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonTemplateRemove, Strings.ClerkAgenda_SettingsRemove_ToolTip);
            this.ButtonTemplateRemove.Click += new System.EventHandler(this.ButtonTemplateRemove_Click);
            // 
            // LabelSection
            // 
            this.LabelSection.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelSection.ForeColor = UI.RockTheme.Label;
            this.LabelSection.Location = new System.Drawing.Point(310, 124);
            this.LabelSection.Name = "LabelSection";
            this.LabelSection.Size = new System.Drawing.Size(180, 22);
            this.LabelSection.Text = Strings.ClerkAgenda_LabelSection_Text;
            // 
            // ComboItemSection
            // 
            this.ComboItemSection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboItemSection.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboItemSection.ForeColor = UI.RockTheme.Label;
            this.ComboItemSection.Location = new System.Drawing.Point(310, 146);
            this.ComboItemSection.Name = "ComboItemSection";
            this.ComboItemSection.Size = new System.Drawing.Size(200, 29);
            this.ToolTipSettings.SetToolTip(this.ComboItemSection, Strings.ClerkAgenda_ComboSection_ToolTip);
            // 
            // LabelStanding
            // 
            this.LabelStanding.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelStanding.ForeColor = UI.RockTheme.Label;
            this.LabelStanding.Location = new System.Drawing.Point(520, 124);
            this.LabelStanding.Name = "LabelStanding";
            this.LabelStanding.Size = new System.Drawing.Size(220, 22);
            this.LabelStanding.Text = Strings.ClerkAgenda_LabelStanding_Text;
            // 
            // ComboItemStanding
            // 
            this.ComboItemStanding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboItemStanding.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboItemStanding.ForeColor = UI.RockTheme.Label;
            this.ComboItemStanding.Location = new System.Drawing.Point(520, 146);
            this.ComboItemStanding.Name = "ComboItemStanding";
            this.ComboItemStanding.Size = new System.Drawing.Size(220, 29);
            this.ToolTipSettings.SetToolTip(this.ComboItemStanding, Strings.ClerkAgenda_ComboStanding_ToolTip);
            // 
            // CheckItemAlways
            // 
            this.CheckItemAlways.AutoSize = false;
            this.CheckItemAlways.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckItemAlways.ForeColor = UI.RockTheme.Label;
            this.CheckItemAlways.Location = new System.Drawing.Point(310, 182);
            this.CheckItemAlways.Name = "CheckItemAlways";
            this.CheckItemAlways.Size = new System.Drawing.Size(250, 25);
            this.CheckItemAlways.Text = Strings.ClerkAgenda_CheckAlways_Text;
            this.ToolTipSettings.SetToolTip(this.CheckItemAlways, Strings.ClerkAgenda_CheckAlways_ToolTip);
            // 
            // LabelCustom
            // 
            this.LabelCustom.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelCustom.ForeColor = UI.RockTheme.Label;
            this.LabelCustom.Location = new System.Drawing.Point(310, 212);
            this.LabelCustom.Name = "LabelCustom";
            this.LabelCustom.Size = new System.Drawing.Size(200, 22);
            this.LabelCustom.Text = Strings.ClerkAgenda_LabelCustom_Text;
            // 
            // TextCustomItem
            // 
            this.TextCustomItem.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TextCustomItem.ForeColor = UI.RockTheme.Label;
            this.TextCustomItem.Location = new System.Drawing.Point(310, 234);
            this.TextCustomItem.Name = "TextCustomItem";
            this.TextCustomItem.Size = new System.Drawing.Size(280, 29);
            this.ToolTipSettings.SetToolTip(this.TextCustomItem, Strings.ClerkAgenda_TextCustom_ToolTip);
            // 
            // ButtonSaveTemplateItem
            // 
            this.ButtonSaveTemplateItem.CenterText = true;
            this.ButtonSaveTemplateItem.BackColor = System.Drawing.Color.FromArgb(22, 163, 74);
            this.ButtonSaveTemplateItem.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonSaveTemplateItem.ForeColor = System.Drawing.Color.White;
            this.ButtonSaveTemplateItem.Location = new System.Drawing.Point(600, 230);
            this.ButtonSaveTemplateItem.Name = "ButtonSaveTemplateItem";
            this.ButtonSaveTemplateItem.Size = new System.Drawing.Size(160, 36);
            this.ButtonSaveTemplateItem.Text = Strings.ClerkAgenda_ButtonSaveItem_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonSaveTemplateItem, Strings.ClerkAgenda_ButtonSaveItem_ToolTip);
            this.ButtonSaveTemplateItem.Click += new System.EventHandler(this.ButtonSaveTemplateItem_Click);
            // 
            // LabelSteps
            // 
            this.LabelSteps.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelSteps.ForeColor = UI.RockTheme.Label;
            this.LabelSteps.Location = new System.Drawing.Point(8, 314);
            this.LabelSteps.Name = "LabelSteps";
            this.LabelSteps.Size = new System.Drawing.Size(400, 22);
            this.LabelSteps.Text = Strings.ClerkAgenda_LabelSteps_Text;
            // 
            // CheckStepMinutes
            // 
            this.CheckStepMinutes.AutoSize = false;
            this.CheckStepMinutes.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckStepMinutes.ForeColor = UI.RockTheme.Label;
            this.CheckStepMinutes.Location = new System.Drawing.Point(8, 340);
            this.CheckStepMinutes.Name = "CheckStepMinutes";
            this.CheckStepMinutes.Size = new System.Drawing.Size(150, 25);
            this.CheckStepMinutes.Text = Strings.ClerkAgenda_PrepMinutes;
            this.ToolTipSettings.SetToolTip(this.CheckStepMinutes, Strings.ClerkAgenda_CheckStepMinutes_ToolTip);
            // 
            // CheckStepAgenda
            // 
            this.CheckStepAgenda.AutoSize = false;
            this.CheckStepAgenda.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckStepAgenda.ForeColor = UI.RockTheme.Label;
            this.CheckStepAgenda.Location = new System.Drawing.Point(164, 340);
            this.CheckStepAgenda.Name = "CheckStepAgenda";
            this.CheckStepAgenda.Size = new System.Drawing.Size(120, 25);
            this.CheckStepAgenda.Text = Strings.ClerkAgenda_PrepAgenda;
            this.ToolTipSettings.SetToolTip(this.CheckStepAgenda, Strings.ClerkAgenda_CheckStepAgenda_ToolTip);
            // 
            // CheckStepReports
            // 
            this.CheckStepReports.AutoSize = false;
            this.CheckStepReports.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckStepReports.ForeColor = UI.RockTheme.Label;
            this.CheckStepReports.Location = new System.Drawing.Point(290, 340);
            this.CheckStepReports.Name = "CheckStepReports";
            this.CheckStepReports.Size = new System.Drawing.Size(170, 25);
            this.CheckStepReports.Text = Strings.ClerkAgenda_PrepReports;
            this.ToolTipSettings.SetToolTip(this.CheckStepReports, Strings.ClerkAgenda_CheckStepReports_ToolTip);
            // 
            // CheckStepSignIn
            // 
            this.CheckStepSignIn.AutoSize = false;
            this.CheckStepSignIn.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckStepSignIn.ForeColor = UI.RockTheme.Label;
            this.CheckStepSignIn.Location = new System.Drawing.Point(466, 340);
            this.CheckStepSignIn.Name = "CheckStepSignIn";
            this.CheckStepSignIn.Size = new System.Drawing.Size(150, 25);
            this.CheckStepSignIn.Text = Strings.ClerkAgenda_PrepSignIn;
            this.ToolTipSettings.SetToolTip(this.CheckStepSignIn, Strings.ClerkAgenda_CheckStepSignIn_ToolTip);
            // 
            // CheckStepNotice
            // 
            this.CheckStepNotice.AutoSize = false;
            this.CheckStepNotice.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckStepNotice.ForeColor = UI.RockTheme.Label;
            this.CheckStepNotice.Location = new System.Drawing.Point(622, 340);
            this.CheckStepNotice.Name = "CheckStepNotice";
            this.CheckStepNotice.Size = new System.Drawing.Size(160, 25);
            this.CheckStepNotice.Text = Strings.ClerkAgenda_PrepNotice;
            this.ToolTipSettings.SetToolTip(this.CheckStepNotice, Strings.ClerkAgenda_CheckStepNotice_ToolTip);
            // 
            // CheckStepQuorum
            // 
            this.CheckStepQuorum.AutoSize = false;
            this.CheckStepQuorum.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.CheckStepQuorum.ForeColor = UI.RockTheme.Label;
            this.CheckStepQuorum.Location = new System.Drawing.Point(788, 340);
            this.CheckStepQuorum.Name = "CheckStepQuorum";
            this.CheckStepQuorum.Size = new System.Drawing.Size(160, 25);
            this.CheckStepQuorum.Text = Strings.ClerkAgenda_PrepQuorum;
            this.ToolTipSettings.SetToolTip(this.CheckStepQuorum, Strings.ClerkAgenda_CheckStepQuorum_ToolTip);
            // 
            // LabelNotice
            // 
            this.LabelNotice.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelNotice.ForeColor = UI.RockTheme.Label;
            this.LabelNotice.Location = new System.Drawing.Point(8, 376);
            this.LabelNotice.Name = "LabelNotice";
            this.LabelNotice.Size = new System.Drawing.Size(120, 22);
            this.LabelNotice.Text = Strings.ClerkAgenda_LabelNotice_Text;
            // 
            // NumericNoticeDays
            // 
            this.NumericNoticeDays.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.NumericNoticeDays.ForeColor = UI.RockTheme.Label;
            this.NumericNoticeDays.Location = new System.Drawing.Point(136, 372);
            this.NumericNoticeDays.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
            this.NumericNoticeDays.Name = "NumericNoticeDays";
            this.NumericNoticeDays.Size = new System.Drawing.Size(80, 29);
            this.ToolTipSettings.SetToolTip(this.NumericNoticeDays, Strings.ClerkAgenda_NumericNotice_ToolTip);
            // 
            // LabelVoteDefault
            // 
            this.LabelVoteDefault.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelVoteDefault.ForeColor = UI.RockTheme.Label;
            this.LabelVoteDefault.Location = new System.Drawing.Point(230, 376);
            this.LabelVoteDefault.Name = "LabelVoteDefault";
            this.LabelVoteDefault.Size = new System.Drawing.Size(140, 22);
            this.LabelVoteDefault.Text = Strings.ClerkAgenda_LabelVoteDefault_Text;
            // 
            // ComboDefaultVote
            // 
            this.ComboDefaultVote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboDefaultVote.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboDefaultVote.ForeColor = UI.RockTheme.Label;
            this.ComboDefaultVote.Location = new System.Drawing.Point(372, 372);
            this.ComboDefaultVote.Name = "ComboDefaultVote";
            this.ComboDefaultVote.Size = new System.Drawing.Size(180, 29);
            this.ToolTipSettings.SetToolTip(this.ComboDefaultVote, Strings.ClerkAgenda_ComboVoteDefault_ToolTip);
            // 
            // ButtonSaveAgenda
            // 
            this.ButtonSaveAgenda.CenterText = true;
            this.ButtonSaveAgenda.BackColor = System.Drawing.Color.FromArgb(22, 163, 74);
            this.ButtonSaveAgenda.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonSaveAgenda.ForeColor = System.Drawing.Color.White;
            this.ButtonSaveAgenda.Location = new System.Drawing.Point(564, 368);
            this.ButtonSaveAgenda.Name = "ButtonSaveAgenda";
            this.ButtonSaveAgenda.Size = new System.Drawing.Size(180, 40);
            this.ButtonSaveAgenda.Text = Strings.ClerkAgenda_ButtonSaveAgenda_Text;
            this.ToolTipSettings.SetToolTip(this.ButtonSaveAgenda, Strings.ClerkAgenda_ButtonSaveAgenda_ToolTip);
            this.ButtonSaveAgenda.Click += new System.EventHandler(this.ButtonSaveAgenda_Click);
            // 
            // LabelAgendaStatus
            // 
            this.LabelAgendaStatus.AutoSize = false;
            this.LabelAgendaStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelAgendaStatus.ForeColor = UI.RockTheme.Label;
            this.LabelAgendaStatus.Location = new System.Drawing.Point(752, 368);
            this.LabelAgendaStatus.Name = "LabelAgendaStatus";
            this.LabelAgendaStatus.Size = new System.Drawing.Size(220, 48);
            // 
            // LabelMotionReader
            // 
            this.LabelMotionReader.AutoSize = false;
            this.LabelMotionReader.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelMotionReader.ForeColor = UI.RockTheme.Label;
            this.LabelMotionReader.Location = new System.Drawing.Point(8, 424);
            this.LabelMotionReader.Name = "LabelMotionReader";
            this.LabelMotionReader.Size = new System.Drawing.Size(168, 28);
            this.LabelMotionReader.Text = Strings.ClerkClose_LabelReader_Text;
            // 
            // ComboMotionReader
            // 
            this.ComboMotionReader.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboMotionReader.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ComboMotionReader.ForeColor = UI.RockTheme.Label;
            this.ComboMotionReader.Location = new System.Drawing.Point(184, 420);
            this.ComboMotionReader.Name = "ComboMotionReader";
            this.ComboMotionReader.Size = new System.Drawing.Size(340, 29);
            this.ToolTipSettings.SetToolTip(this.ComboMotionReader, Strings.ClerkClose_ComboReader_ToolTip);
            // 
            // LabelReaderNote
            // 
            this.LabelReaderNote.AutoSize = false;
            this.LabelReaderNote.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelReaderNote.ForeColor = UI.RockTheme.Label;
            this.LabelReaderNote.Location = new System.Drawing.Point(536, 420);
            this.LabelReaderNote.Name = "LabelReaderNote";
            this.LabelReaderNote.Size = new System.Drawing.Size(440, 52);
            this.LabelReaderNote.Text = Strings.ClerkClose_ReaderNote;
            // 
            // ClerkDocumentsSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = UI.RockTheme.Page;
            this.Controls.Add(this.TabsClerk);
            this.Name = "ClerkDocumentsSettingsControl";
            this.Size = new System.Drawing.Size(1000, 520);
            ((System.ComponentModel.ISupportInitialize)(this.NumericNoticeDays)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericDueYear)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericDutySort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericKindQuorum)).EndInit();
            this.TabMeetingKinds.ResumeLayout(false);
            this.TabMeetingKinds.PerformLayout();
            this.TabAgenda.ResumeLayout(false);
            this.TabAgenda.PerformLayout();
            this.TabsClerk.ResumeLayout(false);
            this.TabGranola.ResumeLayout(false);
            this.TabGranola.PerformLayout();
            this.TabTypes.ResumeLayout(false);
            this.TabTypes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericTypeSort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericAttachmentCap)).EndInit();
            this.TabRecipients.ResumeLayout(false);
            this.TabRecipients.PerformLayout();
            this.TabDuties.ResumeLayout(false);
            this.TabDuties.PerformLayout();
            this.Load += new System.EventHandler(this.ClerkDocumentsSettingsControl_Load);
            this.ResumeLayout(false);

        }
    }
}
