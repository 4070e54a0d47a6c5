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
        private Label LabelOcrStatus;
        private Label LabelCloseNames;
        private ListBox ListBoxCloseNames;
        private Label LabelCheckFund;
        private Button ButtonChooseScanner;
        private Button ButtonLoadPhoto;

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
            LabelOcrStatus = new Label();
            LabelCloseNames = new Label();
            ListBoxCloseNames = new ListBox();
            LabelCheckFund = new Label();
            ButtonChooseScanner = new Button();
            ButtonLoadPhoto = new Button();
            SuspendLayout();

            LabelOcrStatus.Location = new Point(12, 12);
            LabelOcrStatus.Size = new Size(736, 40);
            LabelOcrStatus.Text = Strings.Get("OfferingCheck_LabelOcrStatus_Text");
            LabelOcrStatus.Name = "LabelOcrStatus";
            LabelCloseNames.Location = new Point(480, 60);
            LabelCloseNames.Size = new Size(268, 24);
            LabelCloseNames.Text = Strings.Get("OfferingCheck_LabelCloseNames_Text");
            LabelCloseNames.Name = "LabelCloseNames";
            ListBoxCloseNames.Location = new Point(480, 86);
            ListBoxCloseNames.Size = new Size(268, 124);
            ListBoxCloseNames.Name = "ListBoxCloseNames";
            ListBoxCloseNames.SelectedIndexChanged += ListBoxCloseNames_SelectedIndexChanged;

            LabelGiverName.Location = new Point(12, 60);
            LabelGiverName.Size = new Size(140, 24);
            LabelGiverName.Text = Strings.Get("OfferingCheck_LabelCheckName_Text");
            LabelGiverName.Name = "LabelCheckName";
            TextBoxGiverName.Location = new Point(160, 58);
            TextBoxGiverName.Size = new Size(310, 24);
            TextBoxGiverName.Name = "TextBoxGiverName";
            TextBoxGiverName.Leave += TextBoxGiverName_Leave;
            LabelPersonLink.Location = new Point(160, 86);
            LabelPersonLink.Size = new Size(310, 20);
            LabelPersonLink.Name = "LabelPersonLink";

            LabelCheckNumber.Location = new Point(12, 114);
            LabelCheckNumber.Size = new Size(140, 24);
            LabelCheckNumber.Text = Strings.Get("OfferingCheck_LabelCheckNumber_Text");
            LabelCheckNumber.Name = "LabelCheckNumber";
            TextBoxCheckNumber.Location = new Point(160, 112);
            TextBoxCheckNumber.Size = new Size(140, 24);
            TextBoxCheckNumber.Name = "TextBoxCheckNumber";

            LabelAmount.Location = new Point(12, 148);
            LabelAmount.Size = new Size(140, 24);
            LabelAmount.Text = Strings.Get("OfferingCheck_LabelCheckAmount_Text");
            LabelAmount.Name = "LabelCheckAmount";
            TextBoxAmount.Location = new Point(160, 146);
            TextBoxAmount.Size = new Size(140, 24);
            TextBoxAmount.Name = "TextBoxAmount";
            TextBoxAmount.TextChanged += TextBoxAmount_TextChanged;

            LabelCheckFund.Location = new Point(12, 222);
            LabelCheckFund.Size = new Size(140, 24);
            LabelCheckFund.Text = Strings.Get("OfferingCheck_LabelCheckFund_Text");
            LabelCheckFund.Name = "LabelCheckFund";
            PanelAllocations.Location = new Point(12, 248);
            PanelAllocations.Size = new Size(736, 180);
            PanelAllocations.AutoScroll = true;
            PanelAllocations.Name = "PanelAllocations";

            ButtonAddFund.Location = new Point(12, 434);
            ButtonAddFund.Size = new Size(140, 32);
            ButtonAddFund.Text = Strings.Get("OfferingCheck_ButtonAddFund_Text");
            ButtonAddFund.Name = "ButtonAddFund";
            ButtonAddFund.Click += ButtonAddFund_Click;
            ButtonScan.Location = new Point(12, 184);
            ButtonScan.Size = new Size(150, 28);
            ButtonScan.Text = "Scan Check";
            ButtonScan.Name = "ButtonScan";
            ButtonScan.Click += ButtonScan_Click;
            ButtonChooseScanner.Location = new Point(170, 184);
            ButtonChooseScanner.Size = new Size(150, 28);
            ButtonChooseScanner.Text = "Choose Scanner";
            ButtonChooseScanner.Name = "ButtonChooseScanner";
            ButtonChooseScanner.Click += ButtonChooseScanner_Click;
            ButtonLoadPhoto.Location = new Point(328, 184);
            ButtonLoadPhoto.Size = new Size(142, 28);
            ButtonLoadPhoto.Text = "Load Photo";
            ButtonLoadPhoto.Name = "ButtonLoadPhoto";
            ButtonLoadPhoto.Click += ButtonLoadPhoto_Click;
            LabelAllocationBalance.Location = new Point(160, 440);
            LabelAllocationBalance.Size = new Size(400, 24);
            LabelAllocationBalance.Name = "LabelAllocationBalance";

            ButtonSave.Location = new Point(468, 480);
            ButtonSave.Size = new Size(136, 32);
            ButtonSave.Text = "Save";
            ButtonSave.Name = "ButtonSave";
            ButtonSave.Click += ButtonSave_Click;
            ButtonCancel.Location = new Point(612, 480);
            ButtonCancel.Size = new Size(136, 32);
            ButtonCancel.Text = "Cancel";
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Name = "ButtonCancel";

            CancelButton = ButtonCancel;
            ClientSize = new Size(760, 524);
            Controls.AddRange(new Control[] { LabelOcrStatus, LabelGiverName, TextBoxGiverName, LabelPersonLink, LabelCloseNames, ListBoxCloseNames, LabelCheckNumber, TextBoxCheckNumber, LabelAmount, TextBoxAmount, ButtonScan, ButtonChooseScanner, ButtonLoadPhoto, LabelCheckFund, PanelAllocations, ButtonAddFund, LabelAllocationBalance, ButtonSave, ButtonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormOfferingCheck";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
