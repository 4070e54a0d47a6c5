/*
 * Lets the user pick a date range, shows how many fund lines, funds and donors fall in it, and
 * saves those gift rows as a CSV or PDF file. The constructor connects both date pickers and the
 * form's Load event to RefreshCaption, which queries OfferingDatabase and
 * GivingAccountantExport.Totals after each change. Both save buttons go through SaveSummary, which
 * runs the query again, builds the file bytes and then asks where to save them. ChurchName is used
 * only for the PDF header.
 */
namespace PrineZo
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using PrineZo.UI;

    // Exports a date-range summary of the giving in CSV so an
    // accountant can use it in their own software, or as a PDF
    // that can be read without opening anything.
    public partial class FormGivingAccountantExport : Form
    {
        public FormGivingAccountantExport()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // The end date is set before the start date, so the default range covers seven days
            // inclusive, from six days ago through today. The handlers are attached afterwards, so
            // these assignments do not refresh the preview; the Load handler does the first
            // refresh.
            this.DateTimePickerTo.Value = DateTime.Today;
            this.DateTimePickerFrom.Value = DateTime.Today.AddDays(-6);
            this.Load += (_, _) => this.RefreshCaption();
            this.DateTimePickerFrom.ValueChanged += (_, _) => this.RefreshCaption();
            this.DateTimePickerTo.ValueChanged += (_, _) => this.RefreshCaption();
        }

        // Shows the size of the range as it stands, and rewords
        // both buttons.
        private void RefreshCaption()
        {
            this.ButtonExport.Text = Strings.StripeGiving_Export_SaveCsv_Text;
            this.ButtonExportPdf.Text = Strings.StripeGiving_Export_SavePdf_Text;
            DateTime fromDate = this.DateTimePickerFrom.Value.Date;
            DateTime toDate = this.DateTimePickerTo.Value.Date;
            // A reversed range is previewed as the From day alone, whereas SaveSummary refuses it
            // with a message.
            if (toDate < fromDate)
            {
                toDate = fromDate;
            }

            // Each date picker change queries the database again.
            List<GivingExportRow> rows = GivingAccountantExport.RowsFrom(
                OfferingDatabase.Instance.GetGiftsForRange(fromDate, toDate));
            (List<KeyValuePair<string, decimal>> funds, List<KeyValuePair<string, decimal>> donors) =
                GivingAccountantExport.Totals(rows);
            this.LabelPreview.Text =
                rows.Count.ToString(System.Globalization.CultureInfo.CurrentCulture) + " fund lines. " +
                funds.Count.ToString(System.Globalization.CultureInfo.CurrentCulture) + " funds. " +
                donors.Count.ToString(System.Globalization.CultureInfo.CurrentCulture) + " donors.";
        }

        private void ButtonExport_Click(object sender, EventArgs e)
        {
            this.SaveSummary(pdf: false);
        }

        private void ButtonExportPdf_Click(object sender, EventArgs e)
        {
            this.SaveSummary(pdf: true);
        }

        private void SaveSummary(bool pdf)
        {
            DateTime fromDate = this.DateTimePickerFrom.Value.Date;
            DateTime toDate = this.DateTimePickerTo.Value.Date;
            if (toDate < fromDate)
            {
                OwnedDialog.ShowMessage(this, "The end date is before the start date.",
                    "Giving summary", MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            List<GivingExportRow> rows = GivingAccountantExport.RowsFrom(
                OfferingDatabase.Instance.GetGiftsForRange(fromDate, toDate));
            string extension = pdf ? ".pdf" : ".csv";
            // The bytes are built before the save dialog opens, so cancelling the dialog throws
            // them away.
            byte[] contents = pdf
                ? GivingAccountantPdf.Build(ChurchName(), fromDate, toDate, rows)
                : System.Text.Encoding.UTF8.GetBytes(
                    GivingAccountantExport.BuildCsv(rows)); // UTF8 keeps currency signs right.
            // Both dates use yyyyMMdd in the invariant culture, so the suggested name is
            // giving-summary-start-end plus the extension on every locale.
            string suggested = "giving-summary-" +
                fromDate.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "-" +
                toDate.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + extension;

            using SaveFileDialog dialog = new SaveFileDialog
            {
                FileName = suggested,
                Filter = pdf ? "PDF (*.pdf)|*.pdf" : "CSV (*.csv)|*.csv",
            };
            // Nothing is saved unless the dialog returns OK, so cancelling it ends the method
            // here.
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
            {
                return;
            }

            // Any existing file at the chosen path is replaced.
            System.IO.File.WriteAllBytes(dialog.FileName, contents);
            OwnedDialog.ShowMessage(this, "The giving summary was saved.",
                "Giving summary", MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        // The ministry name goes on the PDF.
        private static string ChurchName()
        {
            // Any exception or null along the settings chain gives an empty name, so the PDF is
            // still built.
            try
            {
                return FormApplicationSettings.Instance?.UserSettings?.MinistryName ?? string.Empty;
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormOfferingHelp.Show(this, "Offering");
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
