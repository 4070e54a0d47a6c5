using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    partial class FormBudgetCopy
    {
        private Label LabelPercent;
        private NumericUpDown NumericPercent;
        private Button ButtonCopy;
        private Button ButtonCancel;

        private void InitializeComponent()
        {
            LabelPercent = new Label();
            NumericPercent = new NumericUpDown();
            ButtonCopy = new Button();
            ButtonCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)NumericPercent).BeginInit();
            SuspendLayout();

            LabelPercent.Location = new Point(12, 16);
            LabelPercent.Size = new Size(260, 40);
            LabelPercent.Text = "Copy last year's budget into this year, changing each amount by this percent:";

            NumericPercent.Location = new Point(12, 62);
            NumericPercent.Size = new Size(100, 24);
            NumericPercent.DecimalPlaces = 1;
            NumericPercent.Minimum = -100m;
            NumericPercent.Maximum = 1000m;
            NumericPercent.Name = "NumericPercent";

            ButtonCopy.Location = new Point(12, 100);
            ButtonCopy.Size = new Size(120, 32);
            ButtonCopy.Text = "Copy";
            ButtonCopy.DialogResult = DialogResult.OK;
            ButtonCopy.Name = "ButtonCopy";

            ButtonCancel.Location = new Point(152, 100);
            ButtonCancel.Size = new Size(120, 32);
            ButtonCancel.Text = "Cancel";
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Name = "ButtonCancel";

            AcceptButton = ButtonCopy;
            CancelButton = ButtonCancel;
            ClientSize = new Size(286, 146);
            Controls.AddRange(new Control[] { LabelPercent, NumericPercent, ButtonCopy, ButtonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBudgetCopy";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Copy last year";
            ((System.ComponentModel.ISupportInitialize)NumericPercent).EndInit();
            ResumeLayout(false);
        }
    }
}
