using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    partial class FormContactRequests
    {
        private System.ComponentModel.IContainer components = null;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardRequests;
        private CheckBox _includeReviewed;
        private ListView _list;
        private ColumnHeader _columnDate;
        private ColumnHeader _columnName;
        private ColumnHeader _columnTopic;
        private ColumnHeader _columnReviewed;
        private ImageList _rowHeight;
        private Label _emptyLabel;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private RockPillButton _buttonOpen;
        private RockPillButton _buttonClose;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ButtonHelp = new RockPillButton();
            components = new System.ComponentModel.Container();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardRequests = new RockCardPanel();
            _includeReviewed = new RockToggle();
            _list = new ListView();
            _columnDate = new ColumnHeader();
            _columnName = new ColumnHeader();
            _columnTopic = new ColumnHeader();
            _columnReviewed = new ColumnHeader();
            _rowHeight = new ImageList(components);
            _emptyLabel = new Label();
            RockBottomBar = new RockBottomBar();
            _buttonOpen = new RockPillButton();
            _buttonClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardRequests.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();

            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(920, 64);
            RockHeaderBar.TabIndex = 0;

            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.ContactRequests_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(650, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.ContactRequests_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardRequests);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(920, 424);
            PanelBody.TabIndex = 1;

            CardRequests.BackColor = RockTheme.Card;
            CardRequests.Controls.Add(_includeReviewed);
            CardRequests.Controls.Add(_emptyLabel);
            CardRequests.Controls.Add(_list);
            CardRequests.Dock = DockStyle.Fill;
            CardRequests.Location = new Point(12, 12);
            CardRequests.Name = "CardRequests";
            CardRequests.Size = new Size(896, 400);
            CardRequests.TabIndex = 0;

            _includeReviewed.Font = new Font("Segoe UI Semibold", 16F);
            _includeReviewed.ForeColor = RockTheme.Label;
            _includeReviewed.Location = new Point(16, 12);
            _includeReviewed.Name = "_includeReviewed";
            _includeReviewed.Size = new Size(360, 56);
            _includeReviewed.TabIndex = 0;
            _includeReviewed.Text = Strings.ContactRequests__includeReviewed_Text;
            _includeReviewed.CheckedChanged += IncludeReviewed_CheckedChanged;

            _rowHeight.ColorDepth = ColorDepth.Depth8Bit;
            _rowHeight.ImageSize = new Size(1, 44);

            _list.BackColor = Color.White;
            _list.Columns.AddRange(new ColumnHeader[] { _columnDate, _columnName, _columnTopic, _columnReviewed });
            _list.Font = new Font("Segoe UI", 16F);
            _list.ForeColor = RockTheme.Label;
            _list.FullRowSelect = true;
            _list.GridLines = true;
            _list.HideSelection = false;
            _list.Location = new Point(16, 76);
            _list.MultiSelect = false;
            _list.Name = "_list";
            _list.Size = new Size(864, 248);
            _list.SmallImageList = _rowHeight;
            _list.TabIndex = 1;
            _list.View = View.Details;
            _list.DoubleClick += List_DoubleClick;

            _columnDate.Text = Strings.ContactRequests__columnDate_Text;
            _columnDate.Width = 230;
            _columnName.Text = Strings.ContactRequests__columnName_Text;
            _columnName.Width = 240;
            _columnTopic.Text = Strings.ContactRequests__columnTopic_Text;
            _columnTopic.Width = 240;
            _columnReviewed.Text = Strings.ContactRequests__columnReviewed_Text;
            _columnReviewed.Width = 140;

            _emptyLabel.BackColor = Color.White;
            _emptyLabel.Font = new Font("Segoe UI", 16F);
            _emptyLabel.ForeColor = RockTheme.Label;
            _emptyLabel.Location = new Point(24, 108);
            _emptyLabel.Name = "_emptyLabel";
            _emptyLabel.Size = new Size(840, 40);
            _emptyLabel.TabIndex = 2;
            _emptyLabel.Text = Strings.ContactRequests__emptyLabel_Text;

            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(_buttonClose);
            RockBottomBar.Controls.Add(_buttonOpen);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(920, 72);
            RockBottomBar.TabIndex = 2;

            _buttonOpen.BackColor = RockTheme.Header;
            _buttonOpen.CenterText = true;
            _buttonOpen.FlatStyle = FlatStyle.Flat;
            _buttonOpen.Font = new Font("Segoe UI Semibold", 15F);
            _buttonOpen.ForeColor = Color.White;
            _buttonOpen.IsPrimary = true;
            _buttonOpen.Location = new Point(440, 12);
            _buttonOpen.Name = "_buttonOpen";
            _buttonOpen.Size = new Size(160, 48);
            _buttonOpen.TabIndex = 2;
            _buttonOpen.Text = Strings.ContactRequests__buttonOpen_Text;
            _buttonOpen.UseVisualStyleBackColor = false;
            _buttonOpen.Click += ButtonOpen_Click;
            AcceptButton = _buttonOpen;

            _buttonClose.BackColor = RockTheme.Header;
            _buttonClose.CenterText = true;
            _buttonClose.DialogResult = DialogResult.Cancel;
            _buttonClose.FlatStyle = FlatStyle.Flat;
            _buttonClose.Font = new Font("Segoe UI Semibold", 15F);
            _buttonClose.ForeColor = RockTheme.Header;
            _buttonClose.IsLight = true;
            _buttonClose.Location = new Point(744, 12);
            _buttonClose.Name = "_buttonClose";
            _buttonClose.Size = new Size(160, 48);
            _buttonClose.TabIndex = 3;
            _buttonClose.Text = Strings.ContactRequests__buttonClose_Text;
            _buttonClose.UseVisualStyleBackColor = false;
            _buttonClose.Click += ButtonClose_Click;

            ButtonHelp.BackColor = RockTheme.Header;
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(612, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.TabStop = false;
            ButtonHelp.Text = Strings.ContactRequests_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = _buttonClose;
            ClientSize = new Size(920, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = _list;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormContactRequests";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.ContactRequests_Form_Text;
            Load += FormContactRequests_Load;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardRequests.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
