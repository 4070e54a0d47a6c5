using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormOfferingCheck
    {
        private Label LabelGiverName;
        private TextBox TextBoxGiverName;
        private Label LabelPersonLink;
        private Label LabelCheckNumber;
        private TextBox TextBoxCheckNumber;
        private Label LabelAmount;
        private TextBox TextBoxAmount;
        private Panel PanelAllocations;
        private Button ButtonAddFund;
        private Button ButtonScan;
        private Label LabelAllocationBalance;
        private Button ButtonSave;
        private Button ButtonCancel;

        private void InitializeComponent()
        {
            LabelGiverName = new Label();
            TextBoxGiverName = new TextBox();
            LabelPersonLink = new Label();
            LabelCheckNumber = new Label();
            TextBoxCheckNumber = new TextBox();
            LabelAmount = new Label();
            TextBoxAmount = new TextBox();
            PanelAllocations = new Panel();
            ButtonAddFund = new Button();
            ButtonScan = new Button();
            LabelAllocationBalance = new Label();
            ButtonSave = new Button();
            ButtonCancel = new Button();
            SuspendLayout();

            LabelGiverName.Location = new Point(12, 12);
            LabelGiverName.Size = new Size(140, 24);
            LabelGiverName.Text = "Name";
            TextBoxGiverName.Location = new Point(160, 10);
            TextBoxGiverName.Size = new Size(300, 24);
            TextBoxGiverName.Name = "TextBoxGiverName";
            TextBoxGiverName.Leave += TextBoxGiverName_Leave;
            LabelPersonLink.Location = new Point(160, 38);
            LabelPersonLink.Size = new Size(400, 20);
            LabelPersonLink.Name = "LabelPersonLink";

            LabelCheckNumber.Location = new Point(12, 66);
            LabelCheckNumber.Size = new Size(140, 24);
            LabelCheckNumber.Text = "Check number";
            TextBoxCheckNumber.Location = new Point(160, 64);
            TextBoxCheckNumber.Size = new Size(140, 24);
            TextBoxCheckNumber.Name = "TextBoxCheckNumber";

            LabelAmount.Location = new Point(12, 100);
            LabelAmount.Size = new Size(140, 24);
            LabelAmount.Text = "Amount";
            TextBoxAmount.Location = new Point(160, 98);
            TextBoxAmount.Size = new Size(140, 24);
            TextBoxAmount.Name = "TextBoxAmount";
            TextBoxAmount.TextChanged += TextBoxAmount_TextChanged;

            PanelAllocations.Location = new Point(12, 134);
            PanelAllocations.Size = new Size(560, 180);
            PanelAllocations.AutoScroll = true;
            PanelAllocations.Name = "PanelAllocations";

            ButtonAddFund.Location = new Point(12, 320);
            ButtonAddFund.Size = new Size(140, 32);
            ButtonAddFund.Text = "Add Fund";
            ButtonAddFund.Name = "ButtonAddFund";
            ButtonAddFund.Click += ButtonAddFund_Click;
            ButtonScan.Location = new Point(310, 62);
            ButtonScan.Size = new Size(150, 28);
            ButtonScan.Text = "Scan Check";
            ButtonScan.Name = "ButtonScan";
            ButtonScan.Click += ButtonScan_Click;
            LabelAllocationBalance.Location = new Point(160, 326);
            LabelAllocationBalance.Size = new Size(400, 24);
            LabelAllocationBalance.Name = "LabelAllocationBalance";

            ButtonSave.Location = new Point(292, 366);
            ButtonSave.Size = new Size(136, 32);
            ButtonSave.Text = "Save";
            ButtonSave.Name = "ButtonSave";
            ButtonSave.Click += ButtonSave_Click;
            ButtonCancel.Location = new Point(436, 366);
            ButtonCancel.Size = new Size(136, 32);
            ButtonCancel.Text = "Cancel";
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Name = "ButtonCancel";

            CancelButton = ButtonCancel;
            ClientSize = new Size(584, 410);
            Controls.AddRange(new Control[] { LabelGiverName, TextBoxGiverName, LabelPersonLink, LabelCheckNumber, TextBoxCheckNumber, ButtonScan, LabelAmount, TextBoxAmount, PanelAllocations, ButtonAddFund, LabelAllocationBalance, ButtonSave, ButtonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormOfferingCheck";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
