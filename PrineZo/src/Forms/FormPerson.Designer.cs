namespace PrineZo.Forms
{
    partial class FormPerson
    {
        private System.ComponentModel.IContainer components = null;
        private Label LabelHeading;
        private Label LabelFirstName;
        private TextBox TextBoxFirstName;
        private Label LabelMiddleName;
        private TextBox TextBoxMiddleName;
        private Label LabelLastName;
        private TextBox TextBoxLastName;
        private Label LabelPreferredName;
        private TextBox TextBoxPreferredName;
        private Label LabelEmail;
        private TextBox TextBoxEmail;
        private Label LabelCellPhone;
        private TextBox TextBoxCellPhone;
        private Label LabelGender;
        private ComboBox ComboBoxGender;
        private Label LabelBirthDate;
        private DateTimePicker DateTimePickerBirthDate;
        private Label LabelHousehold;
        private Button ButtonBlockouts;
        private Button ButtonSave;
        private Button ButtonCancel;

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
            LabelHeading = new Label();
            LabelFirstName = new Label();
            TextBoxFirstName = new TextBox();
            LabelMiddleName = new Label();
            TextBoxMiddleName = new TextBox();
            LabelLastName = new Label();
            TextBoxLastName = new TextBox();
            LabelPreferredName = new Label();
            TextBoxPreferredName = new TextBox();
            LabelEmail = new Label();
            TextBoxEmail = new TextBox();
            LabelCellPhone = new Label();
            TextBoxCellPhone = new TextBox();
            LabelGender = new Label();
            ComboBoxGender = new ComboBox();
            LabelBirthDate = new Label();
            DateTimePickerBirthDate = new DateTimePicker();
            LabelHousehold = new Label();
            ButtonBlockouts = new Button();
            ButtonSave = new Button();
            ButtonCancel = new Button();
            SuspendLayout();

            LabelHeading.Name = "LabelHeading";
            LabelHeading.Font = new Font("Segoe UI", 16F, FontStyle.Bold);
            LabelHeading.Location = new Point(24, 16);
            LabelHeading.Size = new Size(560, 40);
            LabelHeading.Text = "Person";

            int top = 70;
            void Row(Label label, Control field, string name, string caption)
            {
                label.Name = "Label" + name;
                label.Text = caption;
                label.Location = new Point(24, top + 4);
                label.Size = new Size(160, 28);
                field.Name = field.GetType().Name + name;
                field.Location = new Point(190, top);
                field.Size = new Size(390, 30);
                top += 44;
                Controls.Add(label);
                Controls.Add(field);
            }

            Row(LabelFirstName, TextBoxFirstName, "FirstName", "First name");
            Row(LabelMiddleName, TextBoxMiddleName, "MiddleName", "Middle name");
            Row(LabelLastName, TextBoxLastName, "LastName", "Last name");
            Row(LabelPreferredName, TextBoxPreferredName, "PreferredName", "Preferred name");
            Row(LabelEmail, TextBoxEmail, "Email", "Email");
            Row(LabelCellPhone, TextBoxCellPhone, "CellPhone", "Cell phone");
            ComboBoxGender.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxGender.Items.AddRange(new object[] { "", "Male", "Female" });
            Row(LabelGender, ComboBoxGender, "Gender", "Gender");
            DateTimePickerBirthDate.Format = DateTimePickerFormat.Short;
            DateTimePickerBirthDate.ShowCheckBox = true;
            DateTimePickerBirthDate.Checked = false;
            Row(LabelBirthDate, DateTimePickerBirthDate, "BirthDate", "Birth date");

            LabelHousehold.Name = "LabelHousehold";
            LabelHousehold.Location = new Point(24, top + 4);
            LabelHousehold.Size = new Size(556, 28);
            top += 44;

            ButtonBlockouts.Name = "ButtonBlockouts";
            ButtonBlockouts.Text = "Blockout dates";
            ButtonBlockouts.Location = new Point(24, top + 10);
            ButtonBlockouts.Size = new Size(160, 40);
            ButtonBlockouts.Click += ButtonBlockouts_Click;

            ButtonSave.Name = "ButtonSave";
            ButtonSave.Text = "Save";
            ButtonSave.Location = new Point(320, top + 10);
            ButtonSave.Size = new Size(120, 40);
            ButtonSave.Click += ButtonSave_Click;

            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Text = "Cancel";
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new Point(460, top + 10);
            ButtonCancel.Size = new Size(120, 40);

            AcceptButton = ButtonSave;
            CancelButton = ButtonCancel;
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(610, top + 70);
            Controls.Add(LabelHeading);
            Controls.Add(LabelHousehold);
            Controls.Add(ButtonBlockouts);
            Controls.Add(ButtonSave);
            Controls.Add(ButtonCancel);
            Font = new Font("Segoe UI", 11F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormPerson";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Person";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
