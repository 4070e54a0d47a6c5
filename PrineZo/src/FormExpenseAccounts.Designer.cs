using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormExpenseAccounts
    {
        private ListBox ListBoxAccounts;
        private Label LabelName;
        private TextBox TextBoxName;
        private Button ButtonAdd;
        private Button ButtonRename;
        private Button ButtonRetire;
        private Button ButtonClose;

        private void InitializeComponent()
        {
            ListBoxAccounts = new ListBox();
            LabelName = new Label();
            TextBoxName = new TextBox();
            ButtonAdd = new Button();
            ButtonRename = new Button();
            ButtonRetire = new Button();
            ButtonClose = new Button();
            SuspendLayout();

            ListBoxAccounts.Location = new Point(12, 12);
            ListBoxAccounts.Size = new Size(300, 260);
            ListBoxAccounts.Name = "ListBoxAccounts";
            ListBoxAccounts.SelectedIndexChanged += ListBoxAccounts_SelectedIndexChanged;

            LabelName.Location = new Point(328, 12);
            LabelName.Size = new Size(200, 20);
            LabelName.Text = "Account name";
            TextBoxName.Location = new Point(328, 34);
            TextBoxName.Size = new Size(220, 24);
            TextBoxName.Name = "TextBoxName";

            ButtonAdd.Location = new Point(328, 72);
            ButtonAdd.Size = new Size(220, 32);
            ButtonAdd.Text = "Add";
            ButtonAdd.Name = "ButtonAdd";
            ButtonAdd.Click += ButtonAdd_Click;

            ButtonRename.Location = new Point(328, 112);
            ButtonRename.Size = new Size(220, 32);
            ButtonRename.Text = "Rename";
            ButtonRename.Name = "ButtonRename";
            ButtonRename.Click += ButtonRename_Click;

            ButtonRetire.Location = new Point(328, 152);
            ButtonRetire.Size = new Size(220, 32);
            ButtonRetire.Text = "Retire";
            ButtonRetire.Name = "ButtonRetire";
            ButtonRetire.Click += ButtonRetire_Click;

            ButtonClose.Location = new Point(328, 240);
            ButtonClose.Size = new Size(220, 32);
            ButtonClose.Text = "Close";
            ButtonClose.DialogResult = DialogResult.OK;
            ButtonClose.Name = "ButtonClose";

            CancelButton = ButtonClose;
            ClientSize = new Size(560, 286);
            Controls.AddRange(new Control[] { ListBoxAccounts, LabelName, TextBoxName, ButtonAdd, ButtonRename, ButtonRetire, ButtonClose });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormExpenseAccounts";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Expense Accounts";
            ResumeLayout(false);
        }
    }
}
