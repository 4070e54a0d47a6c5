namespace PrineZo.Forms
{
    partial class FormFamily
    {
        private System.ComponentModel.IContainer components = null;
        private Label LabelSearch;
        private TextBox TextBoxSearch;
        private ListBox ListBoxHouseholds;
        private Label LabelPending;
        private Label LabelFamilyName;
        private TextBox TextBoxFamilyName;
        private Label LabelAddress;
        private TextBox TextBoxAddress;
        private Label LabelApartment;
        private TextBox TextBoxApartment;
        private Label LabelCity;
        private TextBox TextBoxCity;
        private Label LabelState;
        private ComboBox ComboBoxState;
        private Label LabelZip;
        private TextBox TextBoxZip;
        private Label LabelCountry;
        private ComboBox ComboBoxCountry;
        private Label LabelHomePhone;
        private TextBox TextBoxHomePhone;
        private Label LabelPeople;
        private ListBox ListBoxPeople;
        private Button ButtonNewHousehold;
        private Button ButtonSaveHousehold;
        private Button ButtonAddPerson;
        private Button ButtonCouples;
        private Button ButtonLastNames;
        private Button ButtonHelp;
        private Button ButtonClose;
        private Label LabelMergeTarget;
        private ComboBox ComboBoxMergeTarget;
        private Button ButtonMerge;
        private Button ButtonFamilyRemove;
        private Button ButtonDeleteEmpty;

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
            LabelSearch = new Label();
            TextBoxSearch = new TextBox();
            ListBoxHouseholds = new ListBox();
            LabelPending = new Label();
            LabelFamilyName = new Label();
            TextBoxFamilyName = new TextBox();
            LabelAddress = new Label();
            TextBoxAddress = new TextBox();
            LabelApartment = new Label();
            TextBoxApartment = new TextBox();
            LabelCity = new Label();
            TextBoxCity = new TextBox();
            LabelState = new Label();
            ComboBoxState = new ComboBox();
            LabelZip = new Label();
            TextBoxZip = new TextBox();
            LabelCountry = new Label();
            ComboBoxCountry = new ComboBox();
            LabelHomePhone = new Label();
            TextBoxHomePhone = new TextBox();
            LabelPeople = new Label();
            ListBoxPeople = new ListBox();
            ButtonNewHousehold = new Button();
            ButtonSaveHousehold = new Button();
            ButtonAddPerson = new Button();
            ButtonCouples = new Button();
            ButtonLastNames = new Button();
            ButtonHelp = new Button();
            ButtonClose = new Button();
            LabelMergeTarget = new Label();
            ComboBoxMergeTarget = new ComboBox();
            ButtonMerge = new Button();
            ButtonFamilyRemove = new Button();
            ButtonDeleteEmpty = new Button();
            SuspendLayout();

            LabelSearch.Name = "LabelSearch";
            LabelSearch.Text = "Find a household";
            LabelSearch.Location = new Point(20, 16);
            LabelSearch.Size = new Size(340, 26);
            TextBoxSearch.Name = "TextBoxSearch";
            TextBoxSearch.Location = new Point(20, 44);
            TextBoxSearch.Size = new Size(340, 30);
            TextBoxSearch.TextChanged += TextBoxSearch_TextChanged;
            ListBoxHouseholds.Name = "ListBoxHouseholds";
            ListBoxHouseholds.Location = new Point(20, 82);
            ListBoxHouseholds.Size = new Size(340, 470);
            ListBoxHouseholds.IntegralHeight = false;
            ListBoxHouseholds.SelectedIndexChanged += ListBoxHouseholds_SelectedIndexChanged;

            LabelPending.Name = "LabelPending";
            LabelPending.Location = new Point(390, 16);
            LabelPending.Size = new Size(500, 26);

            int top = 50;
            void Row(Label label, Control box, string name, string caption)
            {
                label.Name = "Label" + name;
                label.Text = caption;
                label.Location = new Point(390, top + 4);
                label.Size = new Size(140, 26);
                box.Name = (box is ComboBox ? "ComboBox" : "TextBox") + name;
                box.Location = new Point(540, top);
                box.Size = new Size(350, 30);
                top += 40;
                Controls.Add(label);
                Controls.Add(box);
            }
            Row(LabelFamilyName, TextBoxFamilyName, "FamilyName", "Household name");
            Row(LabelAddress, TextBoxAddress, "Address", "Street address");
            Row(LabelApartment, TextBoxApartment, "Apartment", "Apartment");
            Row(LabelCity, TextBoxCity, "City", "City");
            Row(LabelState, ComboBoxState, "State", "State");
            Row(LabelZip, TextBoxZip, "Zip", "ZIP code");
            Row(LabelCountry, ComboBoxCountry, "Country", "Country");
            ComboBoxState.DropDownStyle = ComboBoxCountry.DropDownStyle = ComboBoxStyle.DropDownList;
            Row(LabelHomePhone, TextBoxHomePhone, "HomePhone", "Home phone");

            LabelPeople.Name = "LabelPeople";
            LabelPeople.Text = "Members";
            LabelPeople.Location = new Point(390, top + 4);
            LabelPeople.Size = new Size(500, 26);
            ListBoxPeople.Name = "ListBoxPeople";
            ListBoxPeople.Location = new Point(390, top + 32);
            ListBoxPeople.Size = new Size(500, 508 - (top + 32));
            ListBoxPeople.IntegralHeight = false;
            LabelMergeTarget.Name = "LabelMergeTarget";
            LabelMergeTarget.Text = "Merge into";
            LabelMergeTarget.Location = new Point(390, 522);
            LabelMergeTarget.Size = new Size(140, 26);
            ComboBoxMergeTarget.Name = "ComboBoxMergeTarget";
            ComboBoxMergeTarget.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxMergeTarget.Location = new Point(540, 518);
            ComboBoxMergeTarget.Size = new Size(350, 30);

            Button[] buttons = { ButtonSaveHousehold, ButtonAddPerson, ButtonNewHousehold, ButtonCouples, ButtonLastNames, ButtonMerge, ButtonFamilyRemove, ButtonDeleteEmpty, ButtonHelp, ButtonClose };
            string[] names = { "ButtonSaveHousehold", "ButtonAddPerson", "ButtonNewHousehold", "ButtonCouples", "ButtonLastNames", "ButtonMerge", "ButtonFamilyRemove", "ButtonDeleteEmpty", "ButtonHelp", "ButtonClose" };
            string[] captions = { "Save Family / Continue", "Add person to this household", "Clear Form", "Couples", "Household names", "Merge into", Strings.Get("Family_ButtonFamilyRemove_Text"), "Delete all empty households", "Help", "Close" };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Name = names[i];
                buttons[i].Text = captions[i];
                buttons[i].Size = new Size(280, 40);
                buttons[i].Location = new Point(20 + (i % 3) * 296, 570 + (i / 3) * 50);
                Controls.Add(buttons[i]);
            }
            ButtonNewHousehold.Click += ButtonNewHousehold_Click;
            ButtonSaveHousehold.Click += ButtonSaveHousehold_Click;
            ButtonAddPerson.Click += ButtonAddPerson_Click;
            ButtonCouples.Click += ButtonCouples_Click;
            ButtonLastNames.Click += ButtonLastNames_Click;
            ButtonHelp.Click += ButtonHelp_Click;
            ButtonMerge.Click += ButtonMerge_Click;
            ButtonFamilyRemove.Click += ButtonFamilyRemove_Click;
            ButtonDeleteEmpty.Click += ButtonDeleteEmpty_Click;
            ButtonClose.DialogResult = DialogResult.Cancel;

            CancelButton = ButtonClose;
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(910, 780);
            Controls.Add(LabelSearch);
            Controls.Add(TextBoxSearch);
            Controls.Add(ListBoxHouseholds);
            Controls.Add(LabelPending);
            Controls.Add(LabelPeople);
            Controls.Add(ListBoxPeople);
            Controls.Add(LabelMergeTarget);
            Controls.Add(ComboBoxMergeTarget);
            Font = new Font("Segoe UI", 11F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormFamily";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Household";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
