namespace PrineZo.Forms
{
    partial class FormMissedWeeks
    {
        private System.ComponentModel.IContainer components = null;
        private Label LabelIntro;
        private Label LabelMissedWeeks;
        private NumericUpDown NumericMissedWeeks;
        private Label LabelRegularAtLeast;
        private NumericUpDown NumericRegularAtLeast;
        private Label LabelRegularWindow;
        private NumericUpDown NumericRegularWindow;
        private CheckBox CheckBoxChildCheckIn;
        private CheckBox CheckBoxAdultKiosk;
        private CheckBox CheckBoxSundaySchool;
        private CheckBox CheckBoxWorship;
        private CheckBox CheckBoxGroups;
        private CheckBox CheckBoxShowSnoozed;
        private Button ButtonApply;
        private ListView ListViewPeople;
        private Label LabelStatus;
        private Button ButtonOpenPerson;
        private Button ButtonSnooze;
        private Button ButtonDismiss;
        private Button ButtonClearHold;
        private Button ButtonExport;
        private Button ButtonClose;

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
            LabelIntro = new Label();
            LabelMissedWeeks = new Label();
            NumericMissedWeeks = new NumericUpDown();
            LabelRegularAtLeast = new Label();
            NumericRegularAtLeast = new NumericUpDown();
            LabelRegularWindow = new Label();
            NumericRegularWindow = new NumericUpDown();
            CheckBoxChildCheckIn = new CheckBox();
            CheckBoxAdultKiosk = new CheckBox();
            CheckBoxSundaySchool = new CheckBox();
            CheckBoxWorship = new CheckBox();
            CheckBoxGroups = new CheckBox();
            CheckBoxShowSnoozed = new CheckBox();
            ButtonApply = new Button();
            ListViewPeople = new ListView();
            LabelStatus = new Label();
            ButtonOpenPerson = new Button();
            ButtonSnooze = new Button();
            ButtonDismiss = new Button();
            ButtonClearHold = new Button();
            ButtonExport = new Button();
            ButtonClose = new Button();
            ((System.ComponentModel.ISupportInitialize)NumericMissedWeeks).BeginInit();
            ((System.ComponentModel.ISupportInitialize)NumericRegularAtLeast).BeginInit();
            ((System.ComponentModel.ISupportInitialize)NumericRegularWindow).BeginInit();
            SuspendLayout();

            LabelIntro.Name = "LabelIntro";
            LabelIntro.Text = "Regular attenders who have not been seen for a while.";
            LabelIntro.Location = new Point(20, 14);
            LabelIntro.Size = new Size(960, 28);

            void Number(Label label, NumericUpDown box, string name, string caption, int x, int max)
            {
                label.Name = "Label" + name;
                label.Text = caption;
                label.Location = new Point(x, 54);
                label.Size = new Size(230, 26);
                box.Name = "Numeric" + name;
                box.Location = new Point(x + 235, 50);
                box.Size = new Size(70, 30);
                box.Minimum = MissedWeeksRules.MinWeeks;
                box.Maximum = max;
                Controls.Add(label);
                Controls.Add(box);
            }
            Number(LabelMissedWeeks, NumericMissedWeeks, "MissedWeeks", "Weeks missed in a row", 20, MissedWeeksRules.MaxShortWeeks);
            Number(LabelRegularAtLeast, NumericRegularAtLeast, "RegularAtLeast", "Regular: weeks attended", 340, MissedWeeksRules.MaxShortWeeks);
            Number(LabelRegularWindow, NumericRegularWindow, "RegularWindow", "out of the last (weeks)", 660, MissedWeeksRules.MaxWindow);

            CheckBox[] boxes = { CheckBoxChildCheckIn, CheckBoxAdultKiosk, CheckBoxSundaySchool, CheckBoxWorship, CheckBoxGroups, CheckBoxShowSnoozed };
            string[] names = { "CheckBoxChildCheckIn", "CheckBoxAdultKiosk", "CheckBoxSundaySchool", "CheckBoxWorship", "CheckBoxGroups", "CheckBoxShowSnoozed" };
            string[] captions = { "Child check-in", "Adult kiosk", "Sunday School", "Worship", "Groups", "Show snoozed" };
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i].Name = names[i];
                boxes[i].Text = captions[i];
                boxes[i].Location = new Point(20 + i * 150, 92);
                boxes[i].Size = new Size(145, 28);
                Controls.Add(boxes[i]);
            }

            ButtonApply.Name = "ButtonApply";
            ButtonApply.Text = "Save and refresh";
            ButtonApply.Location = new Point(920, 88);
            ButtonApply.Size = new Size(180, 36);
            ButtonApply.Click += ButtonApply_Click;

            ListViewPeople.Name = "ListViewPeople";
            ListViewPeople.Location = new Point(20, 134);
            ListViewPeople.Size = new Size(1080, 420);
            ListViewPeople.View = View.Details;
            ListViewPeople.FullRowSelect = true;
            ListViewPeople.MultiSelect = false;
            ListViewPeople.HideSelection = false;
            ListViewPeople.Columns.Add("Name", 220);
            ListViewPeople.Columns.Add("Household", 180);
            ListViewPeople.Columns.Add("Last attended", 130);
            ListViewPeople.Columns.Add("Place", 180);
            ListViewPeople.Columns.Add("Weeks missed", 110);
            ListViewPeople.Columns.Add("Phone", 130);
            ListViewPeople.Columns.Add("Snooze", 110);
            ListViewPeople.DoubleClick += ButtonOpenPerson_Click;

            LabelStatus.Name = "LabelStatus";
            LabelStatus.Location = new Point(20, 560);
            LabelStatus.Size = new Size(1080, 26);

            Button[] buttons = { ButtonOpenPerson, ButtonSnooze, ButtonDismiss, ButtonClearHold, ButtonExport, ButtonClose };
            string[] buttonNames = { "ButtonOpenPerson", "ButtonSnooze", "ButtonDismiss", "ButtonClearHold", "ButtonExport", "ButtonClose" };
            string[] buttonCaptions = { "Open person", "Snooze until…", "Take off the list", "Put back on the list", "Save as CSV", "Close" };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Name = buttonNames[i];
                buttons[i].Text = buttonCaptions[i];
                buttons[i].Location = new Point(20 + i * 182, 596);
                buttons[i].Size = new Size(172, 40);
                Controls.Add(buttons[i]);
            }
            ButtonOpenPerson.Click += ButtonOpenPerson_Click;
            ButtonSnooze.Click += ButtonSnooze_Click;
            ButtonDismiss.Click += ButtonDismiss_Click;
            ButtonClearHold.Click += ButtonClearHold_Click;
            ButtonExport.Click += ButtonExport_Click;
            ButtonClose.DialogResult = DialogResult.Cancel;

            CancelButton = ButtonClose;
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1120, 656);
            Controls.Add(LabelIntro);
            Controls.Add(ButtonApply);
            Controls.Add(ListViewPeople);
            Controls.Add(LabelStatus);
            Font = new Font("Segoe UI", 11F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormMissedWeeks";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Missed weeks";
            ((System.ComponentModel.ISupportInitialize)NumericMissedWeeks).EndInit();
            ((System.ComponentModel.ISupportInitialize)NumericRegularAtLeast).EndInit();
            ((System.ComponentModel.ISupportInitialize)NumericRegularWindow).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
