namespace PrineZo.Forms;

partial class FormTeamSetup
{
    private System.ComponentModel.IContainer components = null;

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
        RockBottomBar = new PrineZo.UI.RockBottomBar();
        ButtonHelp = new PrineZo.UI.RockPillButton();
        ButtonMessage = new PrineZo.UI.RockPillButton();
        ButtonAvailability = new PrineZo.UI.RockPillButton();
        ButtonSave = new PrineZo.UI.RockPillButton();
        ButtonClose = new PrineZo.UI.RockPillButton();
        RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        ListTeams = new ListBox();
        ButtonRefresh = new PrineZo.UI.RockPillButton();
        ButtonAdd = new PrineZo.UI.RockPillButton();
        ButtonRemove = new PrineZo.UI.RockPillButton();
        LabelName = new Label();
        TextName = new TextBox();
        LabelDescription = new Label();
        TextDescription = new TextBox();
        ToggleActive = new PrineZo.UI.RockToggle();
        LabelSort = new Label();
        NumericSort = new NumericUpDown();
        LabelSortHint = new Label();
        LabelPosts = new Label();
        ListPosts = new ListBox();
        LabelPositionsHint = new Label();
        TextPost = new TextBox();
        ButtonPostAdd = new PrineZo.UI.RockPillButton();
        ButtonPostRemove = new PrineZo.UI.RockPillButton();
        ToggleInclude = new PrineZo.UI.RockToggle();
        LabelVisibility = new Label();
        ComboVisibility = new ComboBox();
        LabelSlug = new Label();
        LabelBuiltIn = new Label();
        PanelSchedule = new Panel();
        LabelSchedule = new Label();
        ListSchedule = new ListView();
        DateService = new DateTimePicker();
        ComboPerson = new ComboBox();
        ComboAssignPost = new ComboBox();
        ButtonAddAssignment = new PrineZo.UI.RockPillButton();
        ButtonRemoveAssignment = new PrineZo.UI.RockPillButton();
        LabelMembers = new Label();
        ListMembers = new ListView();
        ComboMember = new ComboBox();
        ComboMemberPost = new ComboBox();
        ButtonAddMember = new PrineZo.UI.RockPillButton();
        ButtonRemoveMember = new PrineZo.UI.RockPillButton();
        LabelStatus = new Label();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        PanelSchedule.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)NumericSort).BeginInit();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        // 
        // RockHeaderBar
        // 
        RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1100, 64);
        RockHeaderBar.TabIndex = 0;
        // 
        // LabelBrand
        // 
        LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.Teams_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // LabelPageTitle
        // 
        LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(360, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(720, 36);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.TeamSetup_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        // 
        // PanelBody
        // 
        PanelBody.AutoScroll = true;
        PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
        PanelBody.Controls.Add(ListTeams);
        PanelBody.Controls.Add(ButtonRefresh);
        PanelBody.Controls.Add(ButtonAdd);
        PanelBody.Controls.Add(ButtonRemove);
        PanelBody.Controls.Add(LabelName);
        PanelBody.Controls.Add(TextName);
        PanelBody.Controls.Add(LabelDescription);
        PanelBody.Controls.Add(TextDescription);
        PanelBody.Controls.Add(ToggleActive);
        PanelBody.Controls.Add(LabelSort);
        PanelBody.Controls.Add(NumericSort);
        PanelBody.Controls.Add(LabelSortHint);
        PanelBody.Controls.Add(LabelPosts);
        PanelBody.Controls.Add(ListPosts);
        PanelBody.Controls.Add(LabelPositionsHint);
        PanelBody.Controls.Add(TextPost);
        PanelBody.Controls.Add(ButtonPostAdd);
        PanelBody.Controls.Add(ButtonPostRemove);
        PanelBody.Controls.Add(ToggleInclude);
        PanelBody.Controls.Add(LabelVisibility);
        PanelBody.Controls.Add(ComboVisibility);
        PanelBody.Controls.Add(LabelSlug);
        PanelBody.Controls.Add(LabelBuiltIn);
        PanelBody.Controls.Add(PanelSchedule);
        PanelBody.Controls.Add(LabelStatus);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1100, 484);
        PanelBody.TabIndex = 1;
        // 
        // ListTeams
        // 
        ListTeams.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ListTeams.FormattingEnabled = true;
        ListTeams.Location = new Point(16, 12);
        ListTeams.Name = "ListTeams";
        ListTeams.Size = new Size(360, 300);
        ListTeams.TabIndex = 0;
        ListTeams.SelectedIndexChanged += ListTeams_SelectedIndexChanged;
        // 
        // ButtonRefresh
        // 
        ButtonRefresh.CenterText = true;
        ButtonRefresh.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRefresh.IsLight = true;
        ButtonRefresh.Location = new Point(16, 320);
        ButtonRefresh.Name = "ButtonRefresh";
        ButtonRefresh.Size = new Size(360, 48);
        ButtonRefresh.TabIndex = 20;
        ButtonRefresh.Text = Strings.TeamSetup_Refresh_Text;
        ButtonRefresh.Click += ButtonRefresh_Click;
        // 
        // ButtonAdd
        // 
        ButtonAdd.CenterText = true;
        ButtonAdd.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAdd.Location = new Point(16, 376);
        ButtonAdd.Name = "ButtonAdd";
        ButtonAdd.Size = new Size(200, 48);
        ButtonAdd.TabIndex = 1;
        ButtonAdd.Text = Strings.TeamSetup_AddTeam_Text;
        ButtonAdd.Click += ButtonAdd_Click;
        // 
        // ButtonRemove
        // 
        ButtonRemove.CenterText = true;
        ButtonRemove.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRemove.IsLight = true;
        ButtonRemove.Location = new Point(224, 376);
        ButtonRemove.Name = "ButtonRemove";
        ButtonRemove.Size = new Size(152, 48);
        ButtonRemove.TabIndex = 2;
        ButtonRemove.Text = Strings.TeamSetup_Remove_Text;
        ButtonRemove.Click += ButtonRemove_Click;
        // 
        // LabelName
        // 
        LabelName.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelName.Location = new Point(392, 12);
        LabelName.Name = "LabelName";
        LabelName.Size = new Size(280, 28);
        LabelName.TabIndex = 3;
        LabelName.Text = Strings.TeamSetup_Name_Text;
        // 
        // TextName
        // 
        TextName.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextName.Location = new Point(392, 40);
        TextName.MaxLength = 120;
        TextName.Name = "TextName";
        TextName.Size = new Size(680, 32);
        TextName.TabIndex = 4;
        // 
        // LabelDescription
        // 
        LabelDescription.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelDescription.Location = new Point(392, 80);
        LabelDescription.Name = "LabelDescription";
        LabelDescription.Size = new Size(680, 28);
        LabelDescription.TabIndex = 21;
        LabelDescription.Text = Strings.TeamSetup_Description_Text;
        // 
        // TextDescription
        // 
        TextDescription.AcceptsReturn = true;
        TextDescription.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextDescription.Location = new Point(392, 108);
        TextDescription.MaxLength = 1000;
        TextDescription.Multiline = true;
        TextDescription.Name = "TextDescription";
        TextDescription.ScrollBars = ScrollBars.Vertical;
        TextDescription.Size = new Size(680, 64);
        TextDescription.TabIndex = 22;
        // 
        // ToggleActive
        // 
        ToggleActive.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ToggleActive.Location = new Point(392, 184);
        ToggleActive.Name = "ToggleActive";
        ToggleActive.Size = new Size(280, 40);
        ToggleActive.TabIndex = 5;
        ToggleActive.Text = Strings.TeamSetup_Active_Text;
        // 
        // LabelSort
        // 
        LabelSort.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelSort.Location = new Point(700, 184);
        LabelSort.Name = "LabelSort";
        LabelSort.Size = new Size(200, 28);
        LabelSort.TabIndex = 6;
        LabelSort.Text = Strings.TeamSetup_Sort_Text;
        // 
        // NumericSort
        // 
        NumericSort.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        NumericSort.Location = new Point(700, 220);
        NumericSort.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
        NumericSort.Name = "NumericSort";
        NumericSort.Size = new Size(120, 32);
        NumericSort.TabIndex = 7;
        // 
        // LabelSortHint
        // 
        LabelSortHint.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelSortHint.ForeColor = PrineZo.UI.RockTheme.LabelDisabled;
        LabelSortHint.Location = new Point(700, 256);
        LabelSortHint.Name = "LabelSortHint";
        LabelSortHint.Size = new Size(372, 48);
        LabelSortHint.TabIndex = 23;
        LabelSortHint.Text = Strings.TeamSetup_SortHint_Text;
        // 
        // LabelPosts
        // 
        LabelPosts.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPosts.Location = new Point(392, 308);
        LabelPosts.Name = "LabelPosts";
        LabelPosts.Size = new Size(280, 28);
        LabelPosts.TabIndex = 8;
        LabelPosts.Text = Strings.TeamSetup_Posts_Text;
        // 
        // ListPosts
        // 
        ListPosts.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ListPosts.FormattingEnabled = true;
        ListPosts.Location = new Point(392, 340);
        ListPosts.Name = "ListPosts";
        ListPosts.Size = new Size(400, 104);
        ListPosts.TabIndex = 9;
        // 
        // LabelPositionsHint
        // 
        LabelPositionsHint.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPositionsHint.ForeColor = PrineZo.UI.RockTheme.LabelDisabled;
        LabelPositionsHint.Location = new Point(392, 448);
        LabelPositionsHint.Name = "LabelPositionsHint";
        LabelPositionsHint.Size = new Size(680, 36);
        LabelPositionsHint.TabIndex = 24;
        LabelPositionsHint.Text = Strings.TeamSetup_PositionsHint_Text;
        // 
        // TextPost
        // 
        TextPost.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextPost.Location = new Point(392, 492);
        TextPost.MaxLength = 80;
        TextPost.Name = "TextPost";
        TextPost.Size = new Size(240, 32);
        TextPost.TabIndex = 10;
        // 
        // ButtonPostAdd
        // 
        ButtonPostAdd.CenterText = true;
        ButtonPostAdd.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPostAdd.Location = new Point(644, 484);
        ButtonPostAdd.Name = "ButtonPostAdd";
        ButtonPostAdd.Size = new Size(200, 48);
        ButtonPostAdd.TabIndex = 11;
        ButtonPostAdd.Text = Strings.TeamSetup_PostAdd_Text;
        ButtonPostAdd.Click += ButtonPostAdd_Click;
        // 
        // ButtonPostRemove
        // 
        ButtonPostRemove.CenterText = true;
        ButtonPostRemove.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPostRemove.IsLight = true;
        ButtonPostRemove.Location = new Point(856, 484);
        ButtonPostRemove.Name = "ButtonPostRemove";
        ButtonPostRemove.Size = new Size(152, 48);
        ButtonPostRemove.TabIndex = 12;
        ButtonPostRemove.Text = Strings.TeamSetup_Remove_Text;
        ButtonPostRemove.Click += ButtonPostRemove_Click;
        // 
        // ToggleInclude
        // 
        ToggleInclude.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ToggleInclude.Location = new Point(392, 544);
        ToggleInclude.Name = "ToggleInclude";
        ToggleInclude.Size = new Size(680, 40);
        ToggleInclude.TabIndex = 13;
        ToggleInclude.Text = Strings.TeamSetup_Include_Text;
        // 
        // LabelVisibility
        // 
        LabelVisibility.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelVisibility.Location = new Point(392, 596);
        LabelVisibility.Name = "LabelVisibility";
        LabelVisibility.Size = new Size(360, 28);
        LabelVisibility.TabIndex = 14;
        LabelVisibility.Text = Strings.TeamSetup_Visibility_Text;
        // 
        // ComboVisibility
        // 
        ComboVisibility.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboVisibility.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ComboVisibility.Location = new Point(392, 628);
        ComboVisibility.Name = "ComboVisibility";
        ComboVisibility.Size = new Size(280, 33);
        ComboVisibility.TabIndex = 15;
        // 
        // LabelSlug
        // 
        LabelSlug.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelSlug.Location = new Point(688, 628);
        LabelSlug.Name = "LabelSlug";
        LabelSlug.Size = new Size(380, 32);
        LabelSlug.TabIndex = 19;
        LabelSlug.Text = Strings.TeamSetup_Slug_Text;
        // 
        // LabelBuiltIn
        // 
        LabelBuiltIn.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBuiltIn.Location = new Point(392, 672);
        LabelBuiltIn.Name = "LabelBuiltIn";
        LabelBuiltIn.Size = new Size(680, 56);
        LabelBuiltIn.TabIndex = 16;
        LabelBuiltIn.Text = Strings.TeamSetup_BuiltInHint_Text;
        // 
        // PanelSchedule
        // 
        PanelSchedule.Controls.Add(LabelSchedule);
        PanelSchedule.Controls.Add(ListSchedule);
        PanelSchedule.Controls.Add(DateService);
        PanelSchedule.Controls.Add(ComboPerson);
        PanelSchedule.Controls.Add(ComboAssignPost);
        PanelSchedule.Controls.Add(ButtonAddAssignment);
        PanelSchedule.Controls.Add(ButtonRemoveAssignment);
        PanelSchedule.Controls.Add(LabelMembers);
        PanelSchedule.Controls.Add(ListMembers);
        PanelSchedule.Controls.Add(ComboMember);
        PanelSchedule.Controls.Add(ComboMemberPost);
        PanelSchedule.Controls.Add(ButtonAddMember);
        PanelSchedule.Controls.Add(ButtonRemoveMember);
        PanelSchedule.Location = new Point(392, 736);
        PanelSchedule.Name = "PanelSchedule";
        PanelSchedule.Size = new Size(680, 500);
        PanelSchedule.TabIndex = 17;
        // 
        // LabelSchedule
        // 
        LabelSchedule.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelSchedule.Location = new Point(0, 0);
        LabelSchedule.Name = "LabelSchedule";
        LabelSchedule.Size = new Size(400, 28);
        LabelSchedule.TabIndex = 0;
        LabelSchedule.Text = Strings.TeamSetup_Schedule_Text;
        // 
        // ListSchedule
        // 
        ListSchedule.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ListSchedule.FullRowSelect = true;
        ListSchedule.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        ListSchedule.Location = new Point(0, 32);
        ListSchedule.MultiSelect = false;
        ListSchedule.Name = "ListSchedule";
        ListSchedule.Size = new Size(660, 120);
        ListSchedule.TabIndex = 1;
        ListSchedule.UseCompatibleStateImageBehavior = false;
        ListSchedule.View = View.Details;
        // 
        // DateService
        // 
        DateService.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        DateService.Format = DateTimePickerFormat.Short;
        DateService.Location = new Point(0, 160);
        DateService.Name = "DateService";
        DateService.Size = new Size(160, 29);
        DateService.TabIndex = 2;
        // 
        // ComboPerson
        // 
        ComboPerson.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboPerson.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ComboPerson.Location = new Point(168, 160);
        ComboPerson.Name = "ComboPerson";
        ComboPerson.Size = new Size(280, 29);
        ComboPerson.TabIndex = 3;
        // 
        // ComboAssignPost
        // 
        ComboAssignPost.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboAssignPost.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ComboAssignPost.Location = new Point(456, 160);
        ComboAssignPost.Name = "ComboAssignPost";
        ComboAssignPost.Size = new Size(204, 29);
        ComboAssignPost.TabIndex = 4;
        // 
        // ButtonAddAssignment
        // 
        ButtonAddAssignment.CenterText = true;
        ButtonAddAssignment.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAddAssignment.Location = new Point(0, 200);
        ButtonAddAssignment.Name = "ButtonAddAssignment";
        ButtonAddAssignment.Size = new Size(240, 48);
        ButtonAddAssignment.TabIndex = 5;
        ButtonAddAssignment.Text = Strings.TeamSetup_AddAssignment_Text;
        ButtonAddAssignment.Click += ButtonAddAssignment_Click;
        // 
        // ButtonRemoveAssignment
        // 
        ButtonRemoveAssignment.CenterText = true;
        ButtonRemoveAssignment.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRemoveAssignment.IsLight = true;
        ButtonRemoveAssignment.Location = new Point(252, 200);
        ButtonRemoveAssignment.Name = "ButtonRemoveAssignment";
        ButtonRemoveAssignment.Size = new Size(152, 48);
        ButtonRemoveAssignment.TabIndex = 6;
        ButtonRemoveAssignment.Text = Strings.TeamSetup_Remove_Text;
        ButtonRemoveAssignment.Click += ButtonRemoveAssignment_Click;
        // 
        // LabelMembers
        // 
        LabelMembers.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelMembers.Location = new Point(0, 260);
        LabelMembers.Name = "LabelMembers";
        LabelMembers.Size = new Size(400, 28);
        LabelMembers.TabIndex = 7;
        LabelMembers.Text = Strings.TeamSetup_Members_Text;
        // 
        // ListMembers
        // 
        ListMembers.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ListMembers.FullRowSelect = true;
        ListMembers.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        ListMembers.Location = new Point(0, 292);
        ListMembers.MultiSelect = false;
        ListMembers.Name = "ListMembers";
        ListMembers.Size = new Size(660, 100);
        ListMembers.TabIndex = 8;
        ListMembers.UseCompatibleStateImageBehavior = false;
        ListMembers.View = View.Details;
        // 
        // ComboMember
        // 
        ComboMember.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboMember.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ComboMember.Location = new Point(0, 400);
        ComboMember.Name = "ComboMember";
        ComboMember.Size = new Size(280, 29);
        ComboMember.TabIndex = 9;
        // 
        // ComboMemberPost
        // 
        ComboMemberPost.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboMemberPost.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ComboMemberPost.Location = new Point(288, 400);
        ComboMemberPost.Name = "ComboMemberPost";
        ComboMemberPost.Size = new Size(180, 29);
        ComboMemberPost.TabIndex = 10;
        // 
        // ButtonAddMember
        // 
        ButtonAddMember.CenterText = true;
        ButtonAddMember.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAddMember.Location = new Point(476, 390);
        ButtonAddMember.Name = "ButtonAddMember";
        ButtonAddMember.Size = new Size(184, 48);
        ButtonAddMember.TabIndex = 11;
        ButtonAddMember.Text = Strings.TeamSetup_AddMember_Text;
        ButtonAddMember.Click += ButtonAddMember_Click;
        // 
        // ButtonRemoveMember
        // 
        ButtonRemoveMember.CenterText = true;
        ButtonRemoveMember.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRemoveMember.IsLight = true;
        ButtonRemoveMember.Location = new Point(0, 444);
        ButtonRemoveMember.Name = "ButtonRemoveMember";
        ButtonRemoveMember.Size = new Size(152, 48);
        ButtonRemoveMember.TabIndex = 12;
        ButtonRemoveMember.Text = Strings.TeamSetup_Remove_Text;
        ButtonRemoveMember.Click += ButtonRemoveMember_Click;
        // 
        // LabelStatus
        // 
        LabelStatus.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelStatus.Location = new Point(16, 432);
        LabelStatus.Name = "LabelStatus";
        LabelStatus.Size = new Size(360, 28);
        LabelStatus.TabIndex = 18;
        // 
        // ButtonHelp
        // 
        ButtonHelp.BackColor = PrineZo.UI.RockTheme.Header;
        ButtonHelp.CenterText = true;
        ButtonHelp.FlatStyle = FlatStyle.Flat;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(792, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.TabStop = false;
        ButtonHelp.Text = Strings.Teams_ButtonHelp_Text;
        ButtonHelp.UseVisualStyleBackColor = false;
        ButtonHelp.Click += ButtonHelp_Click;
        // 
        // ButtonMessage
        // 
        ButtonMessage.CenterText = true;
        ButtonMessage.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonMessage.Location = new Point(16, 12);
        ButtonMessage.Name = "ButtonMessage";
        ButtonMessage.Size = new Size(280, 48);
        ButtonMessage.TabIndex = 3;
        ButtonMessage.Text = Strings.TeamMessage_Button_Text;
        ButtonMessage.Click += ButtonMessage_Click;
        // 
        // ButtonAvailability
        // 
        ButtonAvailability.CenterText = true;
        ButtonAvailability.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAvailability.Location = new Point(312, 12);
        ButtonAvailability.Name = "ButtonAvailability";
        ButtonAvailability.Size = new Size(240, 48);
        ButtonAvailability.TabIndex = 4;
        ButtonAvailability.Text = Strings.TeamAvail_Button_Text;
        ButtonAvailability.Click += ButtonAvailability_Click;
        // 
        // ButtonSave
        // 
        ButtonSave.CenterText = true;
        ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSave.Location = new Point(612, 12);
        ButtonSave.Name = "ButtonSave";
        ButtonSave.Size = new Size(160, 48);
        ButtonSave.TabIndex = 1;
        ButtonSave.Text = Strings.TeamSetup_Save_Text;
        ButtonSave.Click += ButtonSave_Click;
        // 
        // ButtonClose
        // 
        ButtonClose.CenterText = true;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(924, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.TabIndex = 2;
        ButtonClose.Text = Strings.Teams_ButtonClose_Text;
        ButtonClose.Click += ButtonClose_Click;
        // 
        // RockBottomBar
        // 
        RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonMessage);
        RockBottomBar.Controls.Add(ButtonAvailability);
        RockBottomBar.Controls.Add(ButtonSave);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 548);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1100, 72);
        RockBottomBar.TabIndex = 2;
        // 
        // FormTeamSetup
        // 
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = PrineZo.UI.RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(1100, 620);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormTeamSetup";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.TeamSetup_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        PanelSchedule.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)NumericSort).EndInit();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    private PrineZo.UI.RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private ListBox ListTeams;
    private PrineZo.UI.RockPillButton ButtonRefresh;
    private PrineZo.UI.RockPillButton ButtonAdd;
    private PrineZo.UI.RockPillButton ButtonRemove;
    private Label LabelName;
    private TextBox TextName;
    private Label LabelDescription;
    private TextBox TextDescription;
    private PrineZo.UI.RockToggle ToggleActive;
    private Label LabelSort;
    private NumericUpDown NumericSort;
    private Label LabelSortHint;
    private Label LabelPosts;
    private ListBox ListPosts;
    private Label LabelPositionsHint;
    private TextBox TextPost;
    private PrineZo.UI.RockPillButton ButtonPostAdd;
    private PrineZo.UI.RockPillButton ButtonPostRemove;
    private PrineZo.UI.RockToggle ToggleInclude;
    private Label LabelVisibility;
    private ComboBox ComboVisibility;
    private Label LabelSlug;
    private Label LabelBuiltIn;
    private Panel PanelSchedule;
    private Label LabelSchedule;
    private ListView ListSchedule;
    private DateTimePicker DateService;
    private ComboBox ComboPerson;
    private ComboBox ComboAssignPost;
    private PrineZo.UI.RockPillButton ButtonAddAssignment;
    private PrineZo.UI.RockPillButton ButtonRemoveAssignment;
    private Label LabelMembers;
    private ListView ListMembers;
    private ComboBox ComboMember;
    private ComboBox ComboMemberPost;
    private PrineZo.UI.RockPillButton ButtonAddMember;
    private PrineZo.UI.RockPillButton ButtonRemoveMember;
    private Label LabelStatus;
    private PrineZo.UI.RockBottomBar RockBottomBar;
    private PrineZo.UI.RockPillButton ButtonHelp;
    private PrineZo.UI.RockPillButton ButtonMessage;
    private PrineZo.UI.RockPillButton ButtonAvailability;
    private PrineZo.UI.RockPillButton ButtonSave;
    private PrineZo.UI.RockPillButton ButtonClose;
}
