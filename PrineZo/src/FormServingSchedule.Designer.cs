using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    partial class FormServingSchedule
    {
        private IContainer components = null;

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
            ButtonHelp = new PrineZo.UI.RockPillButton();
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardServing = new PrineZo.UI.RockCardPanel();
            LabelRole = new Label();
            TextBoxRoleName = new TextBox();
            ButtonAddRole = new PrineZo.UI.RockPillButton();
            ComboBoxRoles = new ComboBox();
            LabelDate = new Label();
            DateTimePickerServeDate = new DateTimePicker();
            LabelStart = new Label();
            TextBoxStart = new TextBox();
            LabelEnd = new Label();
            TextBoxEnd = new TextBox();
            LabelEvent = new Label();
            ComboBoxEvent = new ComboBox();
            ButtonAddSlot = new PrineZo.UI.RockPillButton();
            LabelSlot = new Label();
            ComboBoxSlots = new ComboBox();
            LabelPerson = new Label();
            ComboBoxPeople = new ComboBox();
            ButtonAssign = new PrineZo.UI.RockPillButton();
            ListAssignments = new ListBox();
            LabelDeclined = new Label();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonReminders = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardServing.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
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
            RockHeaderBar.Size = new Size(1000, 64);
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
            LabelBrand.Text = Strings.ServingSchedule_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(730, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.ServingSchedule_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardServing);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(1000, 544);
            PanelBody.TabIndex = 1;
            // 
            // CardServing
            // 
            CardServing.BackColor = RockTheme.Card;
            CardServing.Controls.Add(LabelRole);
            CardServing.Controls.Add(TextBoxRoleName);
            CardServing.Controls.Add(ButtonAddRole);
            CardServing.Controls.Add(ComboBoxRoles);
            CardServing.Controls.Add(LabelDate);
            CardServing.Controls.Add(DateTimePickerServeDate);
            CardServing.Controls.Add(LabelStart);
            CardServing.Controls.Add(TextBoxStart);
            CardServing.Controls.Add(LabelEnd);
            CardServing.Controls.Add(TextBoxEnd);
            CardServing.Controls.Add(LabelEvent);
            CardServing.Controls.Add(ComboBoxEvent);
            CardServing.Controls.Add(ButtonAddSlot);
            CardServing.Controls.Add(LabelSlot);
            CardServing.Controls.Add(ComboBoxSlots);
            CardServing.Controls.Add(LabelPerson);
            CardServing.Controls.Add(ComboBoxPeople);
            CardServing.Controls.Add(ButtonAssign);
            CardServing.Controls.Add(ListAssignments);
            CardServing.Controls.Add(LabelDeclined);
            CardServing.Dock = DockStyle.Fill;
            CardServing.Location = new Point(12, 12);
            CardServing.Name = "CardServing";
            CardServing.Size = new Size(976, 520);
            CardServing.TabIndex = 0;
            // 
            // LabelRole
            // 
            LabelRole.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelRole.ForeColor = RockTheme.Label;
            LabelRole.Location = new Point(16, 16);
            LabelRole.Name = "LabelRole";
            LabelRole.Size = new Size(80, 43);
            LabelRole.Text = Strings.ServingSchedule_LabelRole_Text;
            LabelRole.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxRoleName
            // 
            TextBoxRoleName.BackColor = Color.White;
            TextBoxRoleName.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxRoleName.ForeColor = RockTheme.Label;
            TextBoxRoleName.Location = new Point(100, 16);
            TextBoxRoleName.Name = "TextBoxRoleName";
            TextBoxRoleName.Size = new Size(220, 43);
            TextBoxRoleName.TabIndex = 0;
            // 
            // ButtonAddRole
            // 
            ButtonAddRole.BackColor = RockTheme.Card;
            ButtonAddRole.CenterText = true;
            ButtonAddRole.FlatStyle = FlatStyle.Flat;
            ButtonAddRole.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAddRole.ForeColor = RockTheme.Header;
            ButtonAddRole.IsLight = true;
            ButtonAddRole.Location = new Point(332, 14);
            ButtonAddRole.Name = "ButtonAddRole";
            ButtonAddRole.Size = new Size(160, 48);
            ButtonAddRole.TabIndex = 1;
            ButtonAddRole.Text = Strings.ServingSchedule_ButtonAddRole_Text;
            ButtonAddRole.UseVisualStyleBackColor = false;
            ButtonAddRole.Click += ButtonAddRole_Click;
            // 
            // ComboBoxRoles
            // 
            ComboBoxRoles.BackColor = Color.White;
            ComboBoxRoles.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxRoles.ForeColor = RockTheme.Label;
            ComboBoxRoles.Location = new Point(504, 16);
            ComboBoxRoles.Name = "ComboBoxRoles";
            ComboBoxRoles.Size = new Size(440, 38);
            ComboBoxRoles.TabIndex = 2;
            // 
            // LabelDate
            // 
            LabelDate.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelDate.ForeColor = RockTheme.Label;
            LabelDate.Location = new Point(16, 72);
            LabelDate.Name = "LabelDate";
            LabelDate.Size = new Size(80, 43);
            LabelDate.Text = Strings.ServingSchedule_LabelDate_Text;
            LabelDate.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // DateTimePickerServeDate
            // 
            DateTimePickerServeDate.CalendarFont = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            DateTimePickerServeDate.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            DateTimePickerServeDate.Location = new Point(100, 72);
            DateTimePickerServeDate.Name = "DateTimePickerServeDate";
            DateTimePickerServeDate.Size = new Size(340, 43);
            DateTimePickerServeDate.TabIndex = 3;
            // 
            // LabelStart
            // 
            LabelStart.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelStart.ForeColor = RockTheme.Label;
            LabelStart.Location = new Point(452, 72);
            LabelStart.Name = "LabelStart";
            LabelStart.Size = new Size(110, 43);
            LabelStart.Text = Strings.ServingSchedule_LabelStart_Text;
            LabelStart.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxStart
            // 
            TextBoxStart.BackColor = Color.White;
            TextBoxStart.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxStart.ForeColor = RockTheme.Label;
            TextBoxStart.Location = new Point(564, 72);
            TextBoxStart.Name = "TextBoxStart";
            TextBoxStart.Size = new Size(100, 43);
            TextBoxStart.TabIndex = 4;
            // 
            // LabelEnd
            // 
            LabelEnd.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelEnd.ForeColor = RockTheme.Label;
            LabelEnd.Location = new Point(676, 72);
            LabelEnd.Name = "LabelEnd";
            LabelEnd.Size = new Size(56, 43);
            LabelEnd.Text = Strings.ServingSchedule_LabelEnd_Text;
            LabelEnd.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxEnd
            // 
            TextBoxEnd.BackColor = Color.White;
            TextBoxEnd.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxEnd.ForeColor = RockTheme.Label;
            TextBoxEnd.Location = new Point(740, 72);
            TextBoxEnd.Name = "TextBoxEnd";
            TextBoxEnd.Size = new Size(120, 43);
            TextBoxEnd.TabIndex = 5;
            // 
            // LabelEvent
            // 
            LabelEvent.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelEvent.ForeColor = RockTheme.Label;
            LabelEvent.Location = new Point(16, 128);
            LabelEvent.Name = "LabelEvent";
            LabelEvent.Size = new Size(80, 43);
            LabelEvent.Text = Strings.ServingSchedule_LabelEvent_Text;
            LabelEvent.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ComboBoxEvent
            // 
            ComboBoxEvent.BackColor = Color.White;
            ComboBoxEvent.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxEvent.ForeColor = RockTheme.Label;
            ComboBoxEvent.Location = new Point(100, 128);
            ComboBoxEvent.Name = "ComboBoxEvent";
            ComboBoxEvent.Size = new Size(520, 38);
            ComboBoxEvent.TabIndex = 6;
            // 
            // ButtonAddSlot
            // 
            ButtonAddSlot.BackColor = RockTheme.Card;
            ButtonAddSlot.CenterText = true;
            ButtonAddSlot.FlatStyle = FlatStyle.Flat;
            ButtonAddSlot.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAddSlot.ForeColor = RockTheme.Header;
            ButtonAddSlot.IsLight = true;
            ButtonAddSlot.Location = new Point(636, 126);
            ButtonAddSlot.Name = "ButtonAddSlot";
            ButtonAddSlot.Size = new Size(240, 48);
            ButtonAddSlot.TabIndex = 7;
            ButtonAddSlot.Text = Strings.ServingSchedule_ButtonAddSlot_Text;
            ButtonAddSlot.UseVisualStyleBackColor = false;
            ButtonAddSlot.Click += ButtonAddSlot_Click;
            // 
            // LabelSlot
            // 
            LabelSlot.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelSlot.ForeColor = RockTheme.Label;
            LabelSlot.Location = new Point(16, 184);
            LabelSlot.Name = "LabelSlot";
            LabelSlot.Size = new Size(80, 43);
            LabelSlot.Text = Strings.ServingSchedule_LabelSlot_Text;
            LabelSlot.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ComboBoxSlots
            // 
            ComboBoxSlots.BackColor = Color.White;
            ComboBoxSlots.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxSlots.ForeColor = RockTheme.Label;
            ComboBoxSlots.Location = new Point(100, 184);
            ComboBoxSlots.Name = "ComboBoxSlots";
            ComboBoxSlots.Size = new Size(860, 38);
            ComboBoxSlots.TabIndex = 8;
            ComboBoxSlots.SelectedIndexChanged += ComboBoxSlots_SelectedIndexChanged;
            // 
            // LabelPerson
            // 
            LabelPerson.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPerson.ForeColor = RockTheme.Label;
            LabelPerson.Location = new Point(16, 240);
            LabelPerson.Name = "LabelPerson";
            LabelPerson.Size = new Size(80, 43);
            LabelPerson.Text = Strings.ServingSchedule_LabelPerson_Text;
            LabelPerson.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ComboBoxPeople
            // 
            ComboBoxPeople.BackColor = Color.White;
            ComboBoxPeople.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxPeople.ForeColor = RockTheme.Label;
            ComboBoxPeople.Location = new Point(100, 240);
            ComboBoxPeople.Name = "ComboBoxPeople";
            ComboBoxPeople.Size = new Size(520, 38);
            ComboBoxPeople.TabIndex = 9;
            // 
            // ButtonAssign
            // 
            ButtonAssign.BackColor = RockTheme.Card;
            ButtonAssign.CenterText = true;
            ButtonAssign.FlatStyle = FlatStyle.Flat;
            ButtonAssign.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAssign.ForeColor = RockTheme.Header;
            ButtonAssign.IsLight = true;
            ButtonAssign.Location = new Point(636, 238);
            ButtonAssign.Name = "ButtonAssign";
            ButtonAssign.Size = new Size(240, 48);
            ButtonAssign.TabIndex = 10;
            ButtonAssign.Text = Strings.ServingSchedule_ButtonAssign_Text;
            ButtonAssign.UseVisualStyleBackColor = false;
            ButtonAssign.Click += ButtonAssign_Click;
            // 
            // ListAssignments
            // 
            ListAssignments.BackColor = Color.White;
            ListAssignments.BorderStyle = BorderStyle.FixedSingle;
            ListAssignments.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ListAssignments.ForeColor = RockTheme.Label;
            ListAssignments.IntegralHeight = false;
            ListAssignments.Location = new Point(16, 296);
            ListAssignments.Name = "ListAssignments";
            ListAssignments.Size = new Size(944, 160);
            ListAssignments.TabIndex = 11;
            ListAssignments.TabStop = false;
            // 
            // LabelDeclined
            // 
            LabelDeclined.Font = new Font("Segoe UI", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LabelDeclined.ForeColor = RockTheme.Label;
            LabelDeclined.Location = new Point(16, 468);
            LabelDeclined.Name = "LabelDeclined";
            LabelDeclined.Size = new Size(944, 36);
            LabelDeclined.Text = Strings.ServingSchedule_LabelDeclined_Text;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Controls.Add(ButtonReminders);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 608);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1000, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonReminders
            // 
            ButtonReminders.BackColor = RockTheme.Header;
            ButtonReminders.CenterText = true;
            ButtonReminders.FlatStyle = FlatStyle.Flat;
            ButtonReminders.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonReminders.ForeColor = Color.White;
            ButtonReminders.IsPrimary = true;
            ButtonReminders.Location = new Point(460, 12);
            ButtonReminders.Name = "ButtonReminders";
            ButtonReminders.Size = new Size(220, 48);
            ButtonReminders.TabIndex = 12;
            ButtonReminders.Text = Strings.ServingSchedule_ButtonReminders_Text;
            ButtonReminders.UseVisualStyleBackColor = false;
            ButtonReminders.Click += ButtonReminders_Click;
            // 
            // ButtonClose
            // 
            ButtonClose.BackColor = RockTheme.Header;
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(824, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.TabIndex = 13;
            ButtonClose.Text = Strings.ServingSchedule_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // ButtonHelp
            // 
            ButtonHelp.BackColor = RockTheme.Header;
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(692, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.TabStop = false;
            ButtonHelp.Text = Strings.ServingSchedule_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            // 
            // FormServingSchedule
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(1000, 680);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = TextBoxRoleName;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormServingSchedule";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.ServingSchedule_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardServing.ResumeLayout(false);
            CardServing.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private PrineZo.UI.RockCardPanel CardServing;
        private Label LabelRole;
        private TextBox TextBoxRoleName;
        private PrineZo.UI.RockPillButton ButtonAddRole;
        private ComboBox ComboBoxRoles;
        private Label LabelDate;
        private DateTimePicker DateTimePickerServeDate;
        private Label LabelStart;
        private TextBox TextBoxStart;
        private Label LabelEnd;
        private TextBox TextBoxEnd;
        private Label LabelEvent;
        private ComboBox ComboBoxEvent;
        private PrineZo.UI.RockPillButton ButtonAddSlot;
        private Label LabelSlot;
        private ComboBox ComboBoxSlots;
        private Label LabelPerson;
        private ComboBox ComboBoxPeople;
        private PrineZo.UI.RockPillButton ButtonAssign;
        private ListBox ListAssignments;
        private Label LabelDeclined;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonReminders;
        private PrineZo.UI.RockPillButton ButtonClose;
    }
}
