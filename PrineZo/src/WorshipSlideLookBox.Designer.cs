using System.Windows.Forms;
using System.Drawing;

namespace PrineZo;

partial class WorshipSlideLookBox
{
    internal TableLayoutPanel TableCopyrightHost;
    internal Label LabelCreditHeading;
    internal CcliCreditDisplayBox CreditDisplay;

    void InitializeComponent()
    {
        TableCopyrightHost = new TableLayoutPanel();
        LabelCreditHeading = new Label();
        CreditDisplay = new CcliCreditDisplayBox();
        TableCopyrightHost.SuspendLayout();
        SuspendLayout();
        //
        // TableCopyrightHost
        //
        TableCopyrightHost.ColumnCount = 1;
        TableCopyrightHost.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        TableCopyrightHost.Controls.Add(LabelCreditHeading, 0, 0);
        TableCopyrightHost.Controls.Add(CreditDisplay, 0, 1);
        TableCopyrightHost.Location = new Point(0, 0);
        TableCopyrightHost.Name = "TableCopyrightHost";
        TableCopyrightHost.RowCount = 2;
        TableCopyrightHost.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
        TableCopyrightHost.RowStyles.Add(new RowStyle(SizeType.Absolute, 144F));
        TableCopyrightHost.Size = new Size(720, 172);
        TableCopyrightHost.TabIndex = 0;
        //
        // LabelCreditHeading
        //
        LabelCreditHeading.Dock = DockStyle.Fill;
        LabelCreditHeading.Margin = new Padding(0);
        LabelCreditHeading.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point);
        LabelCreditHeading.ForeColor = Color.Black;
        LabelCreditHeading.Location = new Point(3, 0);
        LabelCreditHeading.Name = "LabelCreditHeading";
        LabelCreditHeading.Size = new Size(714, 28);
        LabelCreditHeading.TabIndex = 0;
        LabelCreditHeading.Text = "Copyright text";
        LabelCreditHeading.TextAlign = ContentAlignment.MiddleLeft;
        //
        // CreditDisplay
        //
        CreditDisplay.Dock = DockStyle.Fill;
        CreditDisplay.Margin = new Padding(0);
        CreditDisplay.Location = new Point(3, 31);
        CreditDisplay.Name = "CreditDisplay";
        CreditDisplay.Size = new Size(714, 138);
        CreditDisplay.TabIndex = 1;
        //
        // WorshipSlideLookBox
        //
        Controls.Add(TableCopyrightHost);
        Name = "WorshipSlideLookBox";
        Size = new Size(720, 172);
        TableCopyrightHost.ResumeLayout(false);
        ResumeLayout(false);
    }
}
