using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormTithelyImport
    {
        private Label LabelColumns;
        private Button ButtonChooseFile;
        private DataGridView GridRows;
        private Label LabelSummary;
        private Label LabelFund;
        private ComboBox ComboBoxFund;
        private Button ButtonImport;
        private Button ButtonClose;

        private void InitializeComponent()
        {
            LabelColumns = new Label();
            ButtonChooseFile = new Button();
            GridRows = new DataGridView();
            LabelSummary = new Label();
            LabelFund = new Label();
            ComboBoxFund = new ComboBox();
            ButtonImport = new Button();
            ButtonClose = new Button();
            ((System.ComponentModel.ISupportInitialize)GridRows).BeginInit();
            SuspendLayout();

            LabelColumns.Location = new Point(12, 12);
            LabelColumns.Size = new Size(736, 48);
            LabelColumns.Name = "LabelColumns";

            ButtonChooseFile.Location = new Point(12, 64);
            ButtonChooseFile.Size = new Size(180, 32);
            ButtonChooseFile.Text = "Choose CSV File";
            ButtonChooseFile.Name = "ButtonChooseFile";
            ButtonChooseFile.Click += ButtonChooseFile_Click;

            GridRows.Location = new Point(12, 104);
            GridRows.Size = new Size(736, 300);
            GridRows.AllowUserToAddRows = false;
            GridRows.AllowUserToDeleteRows = false;
            GridRows.ReadOnly = true;
            GridRows.RowHeadersVisible = false;
            GridRows.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            GridRows.Name = "GridRows";
            GridRows.Columns.Add("Line", "Line");
            GridRows.Columns.Add("Date", "Date");
            GridRows.Columns.Add("Donor", "Donor");
            GridRows.Columns.Add("Amount", "Amount");
            GridRows.Columns.Add("Fund", "Tithe.ly fund");
            GridRows.Columns.Add("Status", "Status");

            LabelSummary.Location = new Point(12, 410);
            LabelSummary.Size = new Size(736, 24);
            LabelSummary.Name = "LabelSummary";

            LabelFund.Location = new Point(12, 442);
            LabelFund.Size = new Size(300, 24);
            LabelFund.Text = "Fund when the Tithe.ly fund is not in Offering";
            ComboBoxFund.Location = new Point(318, 440);
            ComboBoxFund.Size = new Size(220, 24);
            ComboBoxFund.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxFund.Name = "ComboBoxFund";

            ButtonImport.Location = new Point(440, 476);
            ButtonImport.Size = new Size(150, 32);
            ButtonImport.Text = "Import";
            ButtonImport.Name = "ButtonImport";
            ButtonImport.Click += ButtonImport_Click;

            ButtonClose.Location = new Point(598, 476);
            ButtonClose.Size = new Size(150, 32);
            ButtonClose.Text = "Close";
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.Name = "ButtonClose";

            CancelButton = ButtonClose;
            ClientSize = new Size(760, 520);
            Controls.AddRange(new Control[] { LabelColumns, ButtonChooseFile, GridRows, LabelSummary, LabelFund, ComboBoxFund, ButtonImport, ButtonClose });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormTithelyImport";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Import Tithe.ly CSV";
            ((System.ComponentModel.ISupportInitialize)GridRows).EndInit();
            ResumeLayout(false);
        }
    }
}
