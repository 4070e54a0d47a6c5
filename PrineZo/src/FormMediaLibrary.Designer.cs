namespace PrineZo;

public partial class FormMediaLibrary : Form
{
    private void InitializeComponent()
    {
        ButtonHelp = new UI.RockPillButton();
        RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        ButtonPromptRules = new UI.RockPillButton();
        ButtonBuildDeck = new UI.RockPillButton();
        PanelBody = new Panel();
        LabelIntro = new Label();
        LabelSearch = new Label();
        TextBoxSearch = new TextBox();
        LabelKind = new Label();
        ComboKind = new ComboBox();
        LabelDrop = new Label();
        FlowThumbs = new FlowLayoutPanel();
        LabelEmpty = new Label();
        CardEditor = new UI.RockCardPanel();
        PicturePreview = new PictureBox();
        LabelTitleCaption = new Label();
        TextBoxTitle = new TextBox();
        LabelKindCaption = new Label();
        ComboEditKind = new ComboBox();
        LabelTagsCaption = new Label();
        TextBoxTags = new TextBox();
        LabelNotesCaption = new Label();
        TextBoxNotes = new TextBox();
        ButtonSave = new UI.RockPillButton();
        RockBottomBar = new UI.RockBottomBar();
        ButtonAdd = new UI.RockPillButton();
        ButtonAddVideo = new UI.RockPillButton();
        ButtonAddLink = new UI.RockPillButton();
        ButtonFromPhone = new UI.RockPillButton();
        ButtonWebSearch = new UI.RockPillButton();
        ButtonFromFolder = new UI.RockPillButton();
        ButtonDelete = new UI.RockPillButton();
        ButtonChosen = new UI.RockPillButton();
        ButtonChoose = new UI.RockPillButton();
        ButtonClose = new UI.RockPillButton();
        ButtonPlay = new UI.RockPillButton();
        LabelDuration = new Label();
        PanelVideoLink = new UI.RockCardPanel();
        LabelVideoLink = new Label();
        TextBoxVideoLink = new TextBox();
        ButtonSaveLink = new UI.RockPillButton();
        ButtonCancelLink = new UI.RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        CardEditor.SuspendLayout();
        PanelVideoLink.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)PicturePreview).BeginInit();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        // 
        // RockHeaderBar
        // 
        RockHeaderBar.BackColor = UI.RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(ButtonPromptRules);
        RockHeaderBar.Controls.Add(ButtonBuildDeck);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1200, 64);
        RockHeaderBar.TabIndex = 0;
        // 
        // LabelBrand
        // 
        LabelBrand.BackColor = UI.RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
        LabelBrand.ForeColor = UI.RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.MediaLibrary_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // LabelPageTitle
        // 
        LabelPageTitle.BackColor = UI.RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F);
        LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
        LabelPageTitle.AutoEllipsis = false;
        LabelPageTitle.Location = new Point(756, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(424, 40);
        ButtonPromptRules.CenterText = true;
        ButtonPromptRules.Font = new Font("Segoe UI Semibold", 13F);
        ButtonPromptRules.IsLight = true;
        ButtonPromptRules.Location = new Point(248, 8);
        ButtonPromptRules.Name = "ButtonPromptRules";
        ButtonPromptRules.Size = new Size(260, 48);
        ButtonPromptRules.TabIndex = 2;
        ButtonPromptRules.Text = Strings.Get("MediaLibrary_ButtonPromptRules_Text");
        ButtonPromptRules.Click += ButtonPromptRules_Click;
        // 
        // ButtonBuildDeck
        // 
        ButtonBuildDeck.CenterText = true;
        ButtonBuildDeck.Font = new Font("Segoe UI Semibold", 13F);
        ButtonBuildDeck.IsLight = true;
        ButtonBuildDeck.Location = new Point(516, 8);
        ButtonBuildDeck.Name = "ButtonBuildDeck";
        ButtonBuildDeck.Size = new Size(230, 48);
        ButtonBuildDeck.TabIndex = 3;
        ButtonBuildDeck.Text = Strings.Get("MediaLibrary_ButtonBuildDeck_Text");
        ButtonBuildDeck.Click += ButtonBuildDeck_Click;
        // 
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.MediaLibrary_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // PanelBody
        // 
        PanelBody.BackColor = UI.RockTheme.Page;
        PanelBody.Controls.Add(LabelIntro);
        PanelBody.Controls.Add(PanelVideoLink);
        PanelBody.Controls.Add(LabelEmpty);
        PanelBody.Controls.Add(CardEditor);
        PanelBody.Controls.Add(FlowThumbs);
        PanelBody.Controls.Add(LabelDrop);
        PanelBody.Controls.Add(ButtonFromFolder);
        PanelBody.Controls.Add(ButtonWebSearch);
        PanelBody.Controls.Add(ButtonFromPhone);
        PanelBody.Controls.Add(ComboKind);
        PanelBody.Controls.Add(LabelKind);
        PanelBody.Controls.Add(TextBoxSearch);
        PanelBody.Controls.Add(LabelSearch);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1200, 616);
        PanelBody.TabIndex = 1;
        // 
        // LabelIntro
        // 
        LabelIntro.Font = new Font("Segoe UI", 12F);
        LabelIntro.ForeColor = UI.RockTheme.Label;
        LabelIntro.Location = new Point(12, 4);
        LabelIntro.Name = "LabelIntro";
        LabelIntro.Size = new Size(1176, 48);
        LabelIntro.TabIndex = 0;
        LabelIntro.Text = Strings.MediaLibrary_Intro;
        LabelIntro.TextAlign = ContentAlignment.TopLeft;
        // 
        // LabelSearch
        // 
        LabelSearch.Font = new Font("Segoe UI", 14F);
        LabelSearch.ForeColor = UI.RockTheme.Label;
        LabelSearch.Location = new Point(16, 62);
        LabelSearch.Name = "LabelSearch";
        LabelSearch.Size = new Size(72, 28);
        LabelSearch.TabIndex = 0;
        LabelSearch.Text = Strings.MediaLibrary_LabelSearch_Text;
        LabelSearch.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // TextBoxSearch
        // 
        TextBoxSearch.Font = new Font("Segoe UI", 14F);
        TextBoxSearch.Location = new Point(92, 60);
        TextBoxSearch.Name = "TextBoxSearch";
        TextBoxSearch.PlaceholderText = "Title or tag";
        TextBoxSearch.Size = new Size(280, 32);
        TextBoxSearch.TabIndex = 1;
        TextBoxSearch.TextChanged += TextBoxSearch_TextChanged;
        // 
        // LabelKind
        // 
        LabelKind.Font = new Font("Segoe UI", 14F);
        LabelKind.ForeColor = UI.RockTheme.Label;
        LabelKind.Location = new Point(388, 62);
        LabelKind.Name = "LabelKind";
        LabelKind.Size = new Size(52, 28);
        LabelKind.TabIndex = 2;
        LabelKind.Text = Strings.MediaLibrary_LabelKind_Text;
        LabelKind.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // ComboKind
        // 
        ComboKind.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboKind.Font = new Font("Segoe UI", 14F);
        ComboKind.Location = new Point(444, 60);
        ComboKind.Name = "ComboKind";
        ComboKind.Size = new Size(160, 33);
        ComboKind.TabIndex = 3;
        ComboKind.SelectedIndexChanged += ComboKind_SelectedIndexChanged;
        // 
        // LabelDrop
        // 
        LabelDrop.Font = new Font("Segoe UI", 12F);
        LabelDrop.ForeColor = UI.RockTheme.Label;
        LabelDrop.Location = new Point(620, 62);
        LabelDrop.Name = "LabelDrop";
        LabelDrop.Size = new Size(168, 44);
        LabelDrop.TabIndex = 4;
        LabelDrop.Text = Strings.MediaLibrary_LabelDrop_Text;
        LabelDrop.TextAlign = ContentAlignment.MiddleLeft;
        LabelDrop.Visible = false;
        // 
        // ButtonFromPhone
        // 
        ButtonFromPhone.CenterText = true;
        ButtonFromPhone.Font = new Font("Segoe UI Semibold", 12F);
        ButtonFromPhone.ForeColor = Color.White;
        ButtonFromPhone.Location = new Point(620, 58);
        ButtonFromPhone.Name = "ButtonFromPhone";
        ButtonFromPhone.Size = new Size(160, 36);
        ButtonFromPhone.UseVisualStyleBackColor = false;
        ButtonFromPhone.TabIndex = 15;
        ButtonFromPhone.Text = Strings.MediaLibrary_ButtonFromPhone_Text;
        ButtonFromPhone.Click += ButtonFromPhone_Click;
        // 
        // ButtonWebSearch
        // 
        ButtonWebSearch.CenterText = true;
        ButtonWebSearch.Font = new Font("Segoe UI Semibold", 12F);
        ButtonWebSearch.ForeColor = Color.White;
        ButtonWebSearch.Location = new Point(792, 58);  // 620 + 160 (ButtonFromPhone) + 12 (space)
        ButtonWebSearch.Name = "ButtonWebSearch";
        ButtonWebSearch.Size = new Size(160, 36);
        ButtonWebSearch.UseVisualStyleBackColor = false;
        ButtonWebSearch.TabIndex = 16;
        ButtonWebSearch.Text = Strings.MediaLibrary_ButtonWebSearch_Text;
        ButtonWebSearch.Click += ButtonWebSearch_Click;
        // 
        // ButtonFromFolder
        // 
        ButtonFromFolder.CenterText = true;
        ButtonFromFolder.Font = new Font("Segoe UI Semibold", 12F);
        ButtonFromFolder.ForeColor = Color.White;
        ButtonFromFolder.Location = new Point(964, 58);  // 792 + 160 (ButtonWebSearch) + 12
        ButtonFromFolder.Name = "ButtonFromFolder";
        ButtonFromFolder.Size = new Size(160, 36);
        ButtonFromFolder.UseVisualStyleBackColor = false;
        ButtonFromFolder.TabIndex = 17;
        ButtonFromFolder.Text = Strings.MediaLibrary_ButtonFromFolder_Text;
        ButtonFromFolder.Click += ButtonFromFolder_Click;
        // 
        // FlowThumbs — Explorer tile view
        // 
        FlowThumbs.AllowDrop = true;
        FlowThumbs.AutoScroll = true;
        FlowThumbs.BackColor = UI.RockTheme.Page;
        FlowThumbs.Location = new Point(12, 104);
        FlowThumbs.Name = "FlowThumbs";
        FlowThumbs.Padding = new Padding(4);
        FlowThumbs.Size = new Size(760, 504);
        FlowThumbs.TabIndex = 5;
        FlowThumbs.WrapContents = true;
        // 
        // LabelEmpty
        // 
        LabelEmpty.BackColor = UI.RockTheme.Page;
        LabelEmpty.Font = new Font("Segoe UI", 16F);
        LabelEmpty.ForeColor = UI.RockTheme.Label;
        LabelEmpty.Location = new Point(28, 144);
        LabelEmpty.Name = "LabelEmpty";
        LabelEmpty.Size = new Size(720, 72);
        LabelEmpty.TabIndex = 6;
        LabelEmpty.Text = Strings.MediaLibrary_LabelEmpty_Text;
        // 
        // CardEditor
        // 
        CardEditor.BackColor = UI.RockTheme.Card;
        CardEditor.CompactTitle = true;
        CardEditor.Controls.Add(ButtonPlay);
        CardEditor.Controls.Add(LabelDuration);
        CardEditor.Controls.Add(ButtonSave);
        CardEditor.Controls.Add(TextBoxNotes);
        CardEditor.Controls.Add(LabelNotesCaption);
        CardEditor.Controls.Add(TextBoxTags);
        CardEditor.Controls.Add(LabelTagsCaption);
        CardEditor.Controls.Add(ComboEditKind);
        CardEditor.Controls.Add(LabelKindCaption);
        CardEditor.Controls.Add(TextBoxTitle);
        CardEditor.Controls.Add(LabelTitleCaption);
        CardEditor.Controls.Add(PicturePreview);
        CardEditor.Location = new Point(784, 104);
        CardEditor.Name = "CardEditor";
        CardEditor.Size = new Size(400, 504);
        CardEditor.TabIndex = 7;
        CardEditor.Title = "Preview";
        // 
        // PicturePreview
        // 
        PicturePreview.BackColor = Color.White;
        PicturePreview.BorderStyle = BorderStyle.FixedSingle;
        PicturePreview.Location = new Point(16, 32);
        PicturePreview.Name = "PicturePreview";
        PicturePreview.Size = new Size(368, 207);
        PicturePreview.SizeMode = PictureBoxSizeMode.Zoom;
        PicturePreview.TabIndex = 0;
        PicturePreview.TabStop = false;
        // 
        // LabelTitleCaption
        // 
        LabelTitleCaption.Font = new Font("Segoe UI", 12F);
        LabelTitleCaption.ForeColor = UI.RockTheme.Label;
        LabelTitleCaption.Location = new Point(16, 180);
        LabelTitleCaption.Name = "LabelTitleCaption";
        LabelTitleCaption.Size = new Size(80, 24);
        LabelTitleCaption.TabIndex = 1;
        LabelTitleCaption.Text = Strings.MediaLibrary_LabelTitleCaption_Text;
        // 
        // TextBoxTitle
        // 
        TextBoxTitle.Font = new Font("Segoe UI", 12F);
        TextBoxTitle.Location = new Point(16, 204);
        TextBoxTitle.Name = "TextBoxTitle";
        TextBoxTitle.Size = new Size(368, 29);
        TextBoxTitle.TabIndex = 8;
        // 
        // LabelKindCaption
        // 
        LabelKindCaption.Font = new Font("Segoe UI", 12F);
        LabelKindCaption.ForeColor = UI.RockTheme.Label;
        LabelKindCaption.Location = new Point(16, 240);
        LabelKindCaption.Name = "LabelKindCaption";
        LabelKindCaption.Size = new Size(80, 24);
        LabelKindCaption.TabIndex = 3;
        LabelKindCaption.Text = Strings.MediaLibrary_LabelKindCaption_Text;
        // 
        // ComboEditKind
        // 
        ComboEditKind.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboEditKind.Font = new Font("Segoe UI", 12F);
        ComboEditKind.Location = new Point(16, 264);
        ComboEditKind.Name = "ComboEditKind";
        ComboEditKind.Size = new Size(200, 29);
        ComboEditKind.TabIndex = 9;
        // 
        // LabelTagsCaption
        // 
        LabelTagsCaption.Font = new Font("Segoe UI", 12F);
        LabelTagsCaption.ForeColor = UI.RockTheme.Label;
        LabelTagsCaption.Location = new Point(16, 300);
        LabelTagsCaption.Name = "LabelTagsCaption";
        LabelTagsCaption.Size = new Size(200, 24);
        LabelTagsCaption.TabIndex = 5;
        LabelTagsCaption.Text = Strings.MediaLibrary_LabelTagsCaption_Text;
        // 
        // TextBoxTags
        // 
        TextBoxTags.Font = new Font("Segoe UI", 12F);
        TextBoxTags.Location = new Point(16, 324);
        TextBoxTags.Name = "TextBoxTags";
        TextBoxTags.PlaceholderText = "Comma-separated";
        TextBoxTags.Size = new Size(368, 29);
        TextBoxTags.TabIndex = 10;
        // 
        // LabelNotesCaption
        // 
        LabelNotesCaption.Font = new Font("Segoe UI", 12F);
        LabelNotesCaption.ForeColor = UI.RockTheme.Label;
        LabelNotesCaption.Location = new Point(16, 360);
        LabelNotesCaption.Name = "LabelNotesCaption";
        LabelNotesCaption.Size = new Size(80, 24);
        LabelNotesCaption.TabIndex = 7;
        LabelNotesCaption.Text = Strings.MediaLibrary_LabelNotesCaption_Text;
        // 
        // TextBoxNotes
        // 
        TextBoxNotes.Font = new Font("Segoe UI", 12F);
        TextBoxNotes.Location = new Point(16, 384);
        TextBoxNotes.Multiline = true;
        TextBoxNotes.Name = "TextBoxNotes";
        TextBoxNotes.ScrollBars = ScrollBars.Vertical;
        TextBoxNotes.Size = new Size(368, 32);
        TextBoxNotes.TabIndex = 11;
        // 
        // ButtonSave
        // 
        ButtonSave.BackColor = UI.RockTheme.Header;
        ButtonSave.CenterText = true;
        ButtonSave.Enabled = false;
        ButtonSave.FlatStyle = FlatStyle.Flat;
        ButtonSave.Font = new Font("Segoe UI Semibold", 15F);
        ButtonSave.ForeColor = Color.White;
        ButtonSave.IsPrimary = true;
        ButtonSave.Location = new Point(264, 444);
        ButtonSave.Name = "ButtonSave";
        ButtonSave.Size = new Size(120, 48);
        ButtonSave.TabIndex = 12;
        ButtonSave.Text = Strings.MediaLibrary_ButtonSave_Text;
        ButtonSave.UseVisualStyleBackColor = false;
        ButtonSave.Click += ButtonSave_Click;
        // 
        // LabelDuration
        // 
        LabelDuration.Font = new Font("Segoe UI", 12F);
        LabelDuration.ForeColor = UI.RockTheme.Label;
        LabelDuration.Location = new Point(16, 420);
        LabelDuration.Name = "LabelDuration";
        LabelDuration.Size = new Size(368, 24);
        LabelDuration.TabIndex = 13;
        LabelDuration.Text = "";
        // 
        // ButtonPlay
        // 
        ButtonPlay.BackColor = UI.RockTheme.Header;
        ButtonPlay.CenterText = true;
        ButtonPlay.Enabled = false;
        ButtonPlay.FlatStyle = FlatStyle.Flat;
        ButtonPlay.Font = new Font("Segoe UI Semibold", 15F);
        ButtonPlay.ForeColor = UI.RockTheme.Header;
        ButtonPlay.IsLight = true;
        ButtonPlay.Location = new Point(16, 444);
        ButtonPlay.Name = "ButtonPlay";
        ButtonPlay.Size = new Size(120, 48);
        ButtonPlay.TabIndex = 14;
        ButtonPlay.Text = Strings.MediaLibrary_ButtonPlay_Text;
        ButtonPlay.UseVisualStyleBackColor = false;
        ButtonPlay.Visible = false;
        ButtonPlay.Click += ButtonPlay_Click;
        // 
        // RockBottomBar
        // 
        RockBottomBar.BackColor = UI.RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Controls.Add(ButtonChoose);
        RockBottomBar.Controls.Add(ButtonDelete);
        RockBottomBar.Controls.Add(ButtonChosen);
        RockBottomBar.Controls.Add(ButtonAddLink);
        RockBottomBar.Controls.Add(ButtonAddVideo);
        RockBottomBar.Controls.Add(ButtonAdd);
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = UI.RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 680);
        RockBottomBar.MinimumSize = new Size(0, 144);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1200, 144);
        RockBottomBar.TabIndex = 2;
        // 
        // ButtonHelp
        // 
        ButtonHelp.BackColor = UI.RockTheme.Header;
        ButtonHelp.CenterText = true;
        ButtonHelp.FlatStyle = FlatStyle.Flat;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
        ButtonHelp.ForeColor = UI.RockTheme.Danger;
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(896, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.TabIndex = 0;
        ButtonHelp.TabStop = false;
        ButtonHelp.Text = Strings.MediaLibrary_ButtonHelp_Text;
        ButtonHelp.UseVisualStyleBackColor = false;
        ButtonHelp.Click += ButtonHelp_Click;
        // 
        // ButtonAdd
        // 
        ButtonAdd.BackColor = UI.RockTheme.Header;
        ButtonAdd.CenterText = true;
        ButtonAdd.FlatStyle = FlatStyle.Flat;
        ButtonAdd.Font = new Font("Segoe UI Semibold", 15F);
        ButtonAdd.ForeColor = Color.White;
        ButtonAdd.IsPrimary = true;
        ButtonAdd.Location = new Point(12, 12);
        ButtonAdd.Name = "ButtonAdd";
        ButtonAdd.Size = new Size(200, 48);
        ButtonAdd.TabIndex = 1;
        ButtonAdd.Text = Strings.MediaLibrary_ButtonAdd_Text;
        ButtonAdd.UseVisualStyleBackColor = false;
        ButtonAdd.Click += ButtonAdd_Click;
        // 
        // ButtonAddVideo
        // 
        ButtonAddVideo.BackColor = UI.RockTheme.Header;
        ButtonAddVideo.CenterText = true;
        ButtonAddVideo.FlatStyle = FlatStyle.Flat;
        ButtonAddVideo.Font = new Font("Segoe UI Semibold", 15F);
        ButtonAddVideo.ForeColor = Color.White;
        ButtonAddVideo.Location = new Point(224, 12);
        ButtonAddVideo.Name = "ButtonAddVideo";
        ButtonAddVideo.Size = new Size(160, 48);
        ButtonAddVideo.TabIndex = 5;
        ButtonAddVideo.Text = Strings.MediaLibrary_ButtonAddVideo_Text;
        ButtonAddVideo.UseVisualStyleBackColor = false;
        ButtonAddVideo.Click += ButtonAddVideo_Click;
        // 
        // ButtonAddLink
        // 
        ButtonAddLink.BackColor = UI.RockTheme.Header;
        ButtonAddLink.CenterText = true;
        ButtonAddLink.FlatStyle = FlatStyle.Flat;
        ButtonAddLink.Font = new Font("Segoe UI Semibold", 15F);
        ButtonAddLink.ForeColor = Color.White;
        ButtonAddLink.Location = new Point(396, 12);
        ButtonAddLink.Name = "ButtonAddLink";
        ButtonAddLink.Size = new Size(160, 48);
        ButtonAddLink.TabIndex = 6;
        ButtonAddLink.Text = Strings.MediaLibrary_ButtonAddLink_Text;
        ButtonAddLink.UseVisualStyleBackColor = false;
        ButtonAddLink.Click += ButtonAddLink_Click;
        // 
        // ButtonDelete
        // 
        ButtonDelete.BackColor = UI.RockTheme.Header;
        ButtonDelete.CenterText = true;
        ButtonDelete.Enabled = false;
        ButtonDelete.FlatStyle = FlatStyle.Flat;
        ButtonDelete.Font = new Font("Segoe UI Semibold", 15F);
        ButtonDelete.ForeColor = UI.RockTheme.Danger;
        ButtonDelete.IsDanger = true;
        ButtonDelete.Location = new Point(568, 12);
        ButtonDelete.Name = "ButtonDelete";
        ButtonDelete.Size = new Size(120, 48);
        ButtonDelete.TabIndex = 2;
        ButtonDelete.Text = Strings.MediaLibrary_ButtonDelete_Text;
        ButtonDelete.UseVisualStyleBackColor = false;
        ButtonDelete.Click += ButtonDelete_Click;
        // 
        // ButtonChosen — below the Add button
        // 
        ButtonChosen.BackColor = Color.FromArgb(29, 78, 216);
        ButtonChosen.CenterText = true;
        ButtonChosen.FlatStyle = FlatStyle.Flat;
        ButtonChosen.Font = new Font("Segoe UI Semibold", 15F);
        ButtonChosen.ForeColor = Color.White;
        ButtonChosen.AutoSize = false;
        ButtonChosen.Location = new Point(12, 72);
        ButtonChosen.MaximumSize = new Size(200, 48);
        ButtonChosen.MinimumSize = new Size(200, 48);
        ButtonChosen.Name = "ButtonChosen";
        ButtonChosen.Size = new Size(200, 48);
        ButtonChosen.TabIndex = 7;
        ButtonChosen.Text = Strings.MediaLibrary_ButtonChosen_Text;
        ButtonChosen.UseVisualStyleBackColor = false;
        ButtonChosen.Click += ButtonChosen_Click;
        // 
        // ButtonChoose
        // 
        ButtonChoose.BackColor = UI.RockTheme.Header;
        ButtonChoose.CenterText = true;
        ButtonChoose.Enabled = false;
        ButtonChoose.FlatStyle = FlatStyle.Flat;
        ButtonChoose.Font = new Font("Segoe UI Semibold", 15F);
        ButtonChoose.ForeColor = Color.White;
        ButtonChoose.IsPrimary = true;
        ButtonChoose.Location = new Point(724, 12);
        ButtonChoose.Name = "ButtonChoose";
        ButtonChoose.Size = new Size(160, 48);
        ButtonChoose.TabIndex = 3;
        ButtonChoose.Text = Strings.MediaLibrary_ButtonChoose_Text;
        ButtonChoose.UseVisualStyleBackColor = false;
        ButtonChoose.Visible = false;
        ButtonChoose.Click += ButtonChoose_Click;
        // 
        // ButtonClose
        // 
        ButtonClose.BackColor = UI.RockTheme.Header;
        ButtonClose.CenterText = true;
        ButtonClose.DialogResult = DialogResult.Cancel;
        ButtonClose.FlatStyle = FlatStyle.Flat;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
        ButtonClose.ForeColor = UI.RockTheme.Header;
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(1028, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.TabIndex = 4;
        ButtonClose.Text = Strings.MediaLibrary_ButtonClose_Text;
        ButtonClose.UseVisualStyleBackColor = false;
        ButtonClose.Click += ButtonClose_Click;
        // 
        // PanelVideoLink
        // 
        PanelVideoLink.BackColor = UI.RockTheme.Card;
        PanelVideoLink.CompactTitle = true;
        PanelVideoLink.Controls.Add(ButtonCancelLink);
        PanelVideoLink.Controls.Add(ButtonSaveLink);
        PanelVideoLink.Controls.Add(TextBoxVideoLink);
        PanelVideoLink.Controls.Add(LabelVideoLink);
        PanelVideoLink.Location = new Point(300, 180);
        PanelVideoLink.Name = "PanelVideoLink";
        PanelVideoLink.Size = new Size(600, 220);
        PanelVideoLink.TabIndex = 8;
        PanelVideoLink.Title = "Video link";
        PanelVideoLink.Visible = false;
        // 
        // LabelVideoLink
        // 
        LabelVideoLink.Font = new Font("Segoe UI", 12F);
        LabelVideoLink.ForeColor = UI.RockTheme.Label;
        LabelVideoLink.Location = new Point(16, 44);
        LabelVideoLink.Name = "LabelVideoLink";
        LabelVideoLink.Size = new Size(560, 24);
        LabelVideoLink.TabIndex = 0;
        LabelVideoLink.Text = Strings.MediaLibrary_LabelVideoLink_Text;
        // 
        // TextBoxVideoLink
        // 
        TextBoxVideoLink.Font = new Font("Segoe UI", 12F);
        TextBoxVideoLink.Location = new Point(16, 76);
        TextBoxVideoLink.Name = "TextBoxVideoLink";
        TextBoxVideoLink.PlaceholderText = "https://";
        TextBoxVideoLink.Size = new Size(568, 29);
        TextBoxVideoLink.TabIndex = 1;
        // 
        // ButtonSaveLink
        // 
        ButtonSaveLink.BackColor = UI.RockTheme.Header;
        ButtonSaveLink.CenterText = true;
        ButtonSaveLink.FlatStyle = FlatStyle.Flat;
        ButtonSaveLink.Font = new Font("Segoe UI Semibold", 15F);
        ButtonSaveLink.ForeColor = Color.White;
        ButtonSaveLink.IsPrimary = true;
        ButtonSaveLink.Location = new Point(248, 156);
        ButtonSaveLink.Name = "ButtonSaveLink";
        ButtonSaveLink.Size = new Size(120, 48);
        ButtonSaveLink.TabIndex = 2;
        ButtonSaveLink.Text = Strings.MediaLibrary_ButtonSaveLink_Text;
        ButtonSaveLink.UseVisualStyleBackColor = false;
        ButtonSaveLink.Click += ButtonSaveLink_Click;
        // 
        // ButtonCancelLink
        // 
        ButtonCancelLink.BackColor = UI.RockTheme.Header;
        ButtonCancelLink.CenterText = true;
        ButtonCancelLink.FlatStyle = FlatStyle.Flat;
        ButtonCancelLink.Font = new Font("Segoe UI Semibold", 15F);
        ButtonCancelLink.ForeColor = UI.RockTheme.Header;
        ButtonCancelLink.IsLight = true;
        ButtonCancelLink.Location = new Point(384, 156);
        ButtonCancelLink.Name = "ButtonCancelLink";
        ButtonCancelLink.Size = new Size(160, 48);
        ButtonCancelLink.TabIndex = 3;
        ButtonCancelLink.Text = Strings.MediaLibrary_ButtonCancelLink_Text;
        ButtonCancelLink.UseVisualStyleBackColor = false;
        ButtonCancelLink.Click += ButtonCancelLink_Click;
        // 
        // FormMediaLibrary
        // 
        AllowDrop = true;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = UI.RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(1200, 824);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new Font("Segoe UI", 12F);
        FormBorderStyle = FormBorderStyle.Sizable;
        MaximizeBox = true;
        MinimizeBox = false;
        Name = "FormMediaLibrary";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.MediaLibrary_Form_Text;
        Load += FormMediaLibrary_Load;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        CardEditor.ResumeLayout(false);
        PanelVideoLink.ResumeLayout(false);
        PanelVideoLink.PerformLayout();
        CardEditor.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)PicturePreview).EndInit();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
