using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    partial class FormBudgetConflict
    {
        private Label LabelMessage;
        private Label LabelMine;
        private Label LabelStored;
        private TextBox TextBoxMine;
        private TextBox TextBoxStored;
        private Button ButtonKeepMine;
        private Button ButtonReload;
        private Button ButtonCancel;

        private void InitializeComponent()
        {
            LabelMessage = new Label();
            LabelMine = new Label();
            LabelStored = new Label();
            TextBoxMine = new TextBox();
            TextBoxStored = new TextBox();
            ButtonKeepMine = new Button();
            ButtonReload = new Button();
            ButtonCancel = new Button();
            SuspendLayout();

            LabelMessage.Location = new Point(12, 12);
            LabelMessage.Size = new Size(576, 36);
            LabelMessage.Text = "Someone else saved this budget line while you were editing it.";

            LabelMine.Location = new Point(12, 54);
            LabelMine.Size = new Size(280, 20);
            LabelMine.Text = "Your copy";
            TextBoxMine.Location = new Point(12, 76);
            TextBoxMine.Size = new Size(280, 160);
            TextBoxMine.Multiline = true;
            TextBoxMine.ReadOnly = true;
            TextBoxMine.Name = "TextBoxMine";

            LabelStored.Location = new Point(308, 54);
            LabelStored.Size = new Size(280, 20);
            LabelStored.Text = "Saved copy";
            TextBoxStored.Location = new Point(308, 76);
            TextBoxStored.Size = new Size(280, 160);
            TextBoxStored.Multiline = true;
            TextBoxStored.ReadOnly = true;
            TextBoxStored.Name = "TextBoxStored";

            ButtonKeepMine.Location = new Point(12, 250);
            ButtonKeepMine.Size = new Size(180, 32);
            ButtonKeepMine.Text = "Keep mine";
            ButtonKeepMine.DialogResult = DialogResult.OK;
            ButtonKeepMine.Name = "ButtonKeepMine";

            ButtonReload.Location = new Point(204, 250);
            ButtonReload.Size = new Size(180, 32);
            ButtonReload.Text = "Use saved copy";
            ButtonReload.DialogResult = DialogResult.No;
            ButtonReload.Name = "ButtonReload";

            ButtonCancel.Location = new Point(408, 250);
            ButtonCancel.Size = new Size(180, 32);
            ButtonCancel.Text = "Keep editing";
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Name = "ButtonCancel";

            AcceptButton = ButtonKeepMine;
            CancelButton = ButtonCancel;
            ClientSize = new Size(600, 296);
            Controls.AddRange(new Control[] { LabelMessage, LabelMine, TextBoxMine, LabelStored, TextBoxStored, ButtonKeepMine, ButtonReload, ButtonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBudgetConflict";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Budget line changed";
            ResumeLayout(false);
        }
    }
}
