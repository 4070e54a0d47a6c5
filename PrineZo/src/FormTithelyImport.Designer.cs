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
        private Label LabelImportHelp;
        private Label LabelFile;
        private Label LabelFundTitle;
        private FlowLayoutPanel PanelFundMap;
        private Label LabelFundMapEmpty;
        private Button ButtonImport;
        private Button ButtonClose;

        private void InitializeComponent()
        {
            LabelColumns = new Label();
            ButtonChooseFile = new Button();
            GridRows = new DataGridView();
            LabelSummary = new Label();
            LabelImportHelp = new Label();
            LabelFile = new Label();
            LabelFundTitle = new Label();
            PanelFundMap = new FlowLayoutPanel();
            LabelFundMapEmpty = new Label();
            ButtonImport = new Button();
            ButtonClose = new Button();
            ((System.ComponentModel.ISupportInitialize)GridRows).BeginInit();
            SuspendLayout();

            LabelImportHelp.Location = new Point(12, 12);
            LabelImportHelp.Size = new Size(776, 40);
            LabelImportHelp.Text = Strings.Get("TithelyImport_LabelImportHelp_Text");
            LabelImportHelp.Name = "LabelImportHelp";
            LabelColumns.Location = new Point(12, 56);
            LabelColumns.Size = new Size(776, 80);
            LabelColumns.Name = "LabelColumns";

            ButtonChooseFile.Location = new Point(12, 140);
            ButtonChooseFile.Size = new Size(180, 32);
            ButtonChooseFile.Text = "Choose CSV File";
            ButtonChooseFile.Name = "ButtonChooseFile";
            ButtonChooseFile.Click += ButtonChooseFile_Click;
            LabelFile.Location = new Point(200, 146);
            LabelFile.Size = new Size(588, 24);
            LabelFile.Text = Strings.Get("TithelyImport_LabelFile_Text");
            LabelFile.Name = "LabelFile";

            GridRows.Location = new Point(12, 180);
            GridRows.Size = new Size(776, 208);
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

            LabelSummary.Location = new Point(12, 394);
            LabelSummary.Size = new Size(776, 24);
            LabelSummary.Name = "LabelSummary";

            LabelFundTitle.Location = new Point(12, 424);
            LabelFundTitle.Size = new Size(776, 24);
            LabelFundTitle.Text = Strings.Get("TithelyImport_LabelFundTitle_Text");
            LabelFundTitle.Name = "LabelFundTitle";
            PanelFundMap.Location = new Point(12, 452);
            PanelFundMap.Size = new Size(790, 150);
            PanelFundMap.AutoScroll = true;
            PanelFundMap.FlowDirection = FlowDirection.TopDown;
            PanelFundMap.WrapContents = false;
            PanelFundMap.Name = "PanelFundMap";
            LabelFundMapEmpty.Location = new Point(12, 452);
            LabelFundMapEmpty.Size = new Size(776, 48);
            LabelFundMapEmpty.Text = Strings.Get("TithelyImport_LabelFundMapEmpty_Text");
            LabelFundMapEmpty.Name = "LabelFundMapEmpty";

            ButtonImport.Location = new Point(480, 612);
            ButtonImport.Size = new Size(150, 32);
            ButtonImport.Text = "Import";
            ButtonImport.Name = "ButtonImport";
            ButtonImport.Click += ButtonImport_Click;

            ButtonClose.Location = new Point(638, 612);
            ButtonClose.Size = new Size(150, 32);
            ButtonClose.Text = "Close";
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.Name = "ButtonClose";

            CancelButton = ButtonClose;
            ClientSize = new Size(810, 656);
            Controls.AddRange(new Control[] { LabelImportHelp, LabelColumns, ButtonChooseFile, LabelFile, GridRows, LabelSummary, LabelFundTitle, LabelFundMapEmpty, PanelFundMap, ButtonImport, ButtonClose });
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
