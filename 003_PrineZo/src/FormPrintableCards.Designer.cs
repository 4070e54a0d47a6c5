using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormPrintableCards
    {
        private Label LabelFund;
        private ComboBox ComboBoxFund;
        private Label LabelAddress;
        private PictureBox PictureBoxCard;
        private Button ButtonPrint;
        private Button ButtonClose;

        private void InitializeComponent()
        {
            LabelFund = new Label();
            ComboBoxFund = new ComboBox();
            LabelAddress = new Label();
            PictureBoxCard = new PictureBox();
            ButtonPrint = new Button();
            ButtonClose = new Button();
            ((System.ComponentModel.ISupportInitialize)PictureBoxCard).BeginInit();
            SuspendLayout();

            LabelFund.Location = new Point(12, 14);
            LabelFund.Size = new Size(60, 24);
            LabelFund.Text = "Fund";
            ComboBoxFund.Location = new Point(80, 12);
            ComboBoxFund.Size = new Size(300, 24);
            ComboBoxFund.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxFund.Name = "ComboBoxFund";
            ComboBoxFund.SelectedIndexChanged += ComboBoxFund_SelectedIndexChanged;

            LabelAddress.Location = new Point(12, 44);
            LabelAddress.Size = new Size(496, 40);
            LabelAddress.Name = "LabelAddress";

            PictureBoxCard.Location = new Point(12, 88);
            PictureBoxCard.Size = new Size(496, 560);
            PictureBoxCard.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBoxCard.Name = "PictureBoxCard";

            ButtonPrint.Location = new Point(228, 658);
            ButtonPrint.Size = new Size(136, 32);
            ButtonPrint.Text = "Print";
            ButtonPrint.Name = "ButtonPrint";
            ButtonPrint.Click += ButtonPrint_Click;
            ButtonClose.Location = new Point(372, 658);
            ButtonClose.Size = new Size(136, 32);
            ButtonClose.Text = "Close";
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.Name = "ButtonClose";

            CancelButton = ButtonClose;
            ClientSize = new Size(520, 702);
            Controls.AddRange(new Control[] { LabelFund, ComboBoxFund, LabelAddress, PictureBoxCard, ButtonPrint, ButtonClose });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormPrintableCards";
            StartPosition = FormStartPosition.CenterParent;
            Text = "QR Cards";
            ((System.ComponentModel.ISupportInitialize)PictureBoxCard).EndInit();
            ResumeLayout(false);
        }
    }
}
