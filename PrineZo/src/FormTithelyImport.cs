/*
 * Reads a chosen CSV file and builds a preview against everyone in People and the import keys
 * (transaction ids and fingerprints) the database returns, then lists every row with its status
 * and a summary of counts. For each fund name the preview reports, a fund-map row offers every
 * Offering fund loaded at start. The combo starts on the first fund whose name matches the trimmed
 * source name, ignoring case, and otherwise on the first fund. Import turns each importable, dated
 * row into a gift write, resolves its fund through the map, and passes the list with the current
 * user id to the database; on success the dialog closes with OK. _preview and the fund-map
 * controls carry state from choosing a file to importing, so Import only proceeds after a file has
 * been read without error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Imports a Tithe.ly CSV export into Offering: reads the file, previews each row (match,
    /// duplicate, invalid), and imports the rows marked to import. Each Tithe.ly fund in the file
    /// has a row in the fund map; it starts on the Offering fund of the same name, else the first.
    /// </summary>
    public partial class FormTithelyImport : Form
    {
        /// <summary>
        /// Null until a file is chosen; ShowPreview and ButtonImport_Click both read it, and each
        /// new file replaces it.
        /// </summary>
        private TithelyPreview _preview;
        /// <summary>
        /// Loaded once in the constructor. Each map row's combo lists these funds in this same
        /// order, so a combo index equals a list index.
        /// </summary>
        private List<OfferingDatabase.OfferingFund> _funds = new List<OfferingDatabase.OfferingFund>();

        public FormTithelyImport()
        {
            InitializeComponent();
            LabelColumns.Text = TithelyCsv.DescribeExpectedColumns();
            _funds = OfferingDatabase.Instance.GetFunds(true);
        }

        private void ButtonChooseFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                LabelFile.Text = Strings.Get("TithelyImport_LabelFile_Text") + ": " + System.IO.Path.GetFileName(dialog.FileName);
                // Each file is read and previewed from scratch; ShowPreview then rebuilds the grid
                // and the fund map from the new preview.
                TithelyCsvFile file = TithelyCsv.ReadFile(dialog.FileName);
                OfferingDatabase.TithelyImportKeys keys = OfferingDatabase.Instance.GetTithelyImportKeys();
                _preview = TithelyImportSession.Build(file, PeopleDatabase.Instance.GetAllPeople(), keys.TransactionIds, keys.Fingerprints);
                ShowPreview();
            }
        }

        private void ShowPreview()
        {
            // Clears the previous file's grid rows and map rows first, so nothing from an earlier
            // file remains. The empty-map label stays visible until map rows are added.
            GridRows.Rows.Clear();
            PanelFundMap.Controls.Clear();
            LabelFundMapEmpty.Visible = true;
            if (_preview == null)
            {
                return;
            }

            // With a read error only the message is shown; the grid and map stay empty, and Import
            // refuses because of the error.
            if (_preview.Error.Length > 0)
            {
                LabelSummary.Text = _preview.Error;
                return;
            }

            foreach (TithelyPreviewRow row in _preview.Rows)
            {
                GridRows.Rows.Add(
                    row.LineNumber,
                    row.GiftDate.HasValue ? row.GiftDate.Value.ToString("d", CultureInfo.CurrentCulture) : string.Empty,
                    row.DonorName,
                    row.Amount.ToString("C2", CultureInfo.CurrentCulture),
                    row.SourceFund,
                    row.StatusText);
            }

            LabelSummary.Text = string.Format(CultureInfo.CurrentCulture, "{0} to import, {1} already imported, {2} not readable.",
                _preview.Rows.Count(row => row.Import), _preview.Rows.Count(row => row.Duplicate), _preview.Rows.Count(row => row.Invalid));

            foreach (string source in _preview.FundSources)
            {
                var mapRow = new CustomControls.TithelyFundMapRow();
                mapRow.Bind(source);
                foreach (OfferingDatabase.OfferingFund fund in _funds)
                {
                    mapRow.FundCombo.Items.Add(new FundItem(fund));
                }

                // With no funds the combo has no items and no selection, so Import stops at the
                // fund check.
                if (_funds.Count > 0)
                {
                    // FindIndex returns -1 when no name matches, and Math.Max turns that into 0.
                    // With funds [General, Building], source " building " selects 1, and source
                    // "Missions" selects 0 (General).
                    mapRow.FundCombo.SelectedIndex = Math.Max(0, _funds.FindIndex(fund => string.Equals(fund.Name, source.Trim(), StringComparison.OrdinalIgnoreCase)));
                }

                PanelFundMap.Controls.Add(mapRow);
            }

            LabelFundMapEmpty.Visible = PanelFundMap.Controls.Count == 0;
        }

        private void ButtonImport_Click(object sender, EventArgs e)
        {
            // Import needs a preview without an error and at least one row marked to import.
            if (_preview == null || _preview.Error.Length > 0 || !_preview.Rows.Any(row => row.Import))
            {
                Tell("Choose a Tithe.ly CSV file with gifts to import.");
                return;
            }

            // Every map row must have a fund picked; otherwise FundFor would give 0 for that
            // fund's rows.
            if (PanelFundMap.Controls.OfType<CustomControls.TithelyFundMapRow>().Any(mapRow => !(mapRow.FundCombo.SelectedItem is FundItem)))
            {
                Tell("Choose the Offering fund for each Tithe.ly fund.");
                return;
            }

            // Rows marked to import but without a gift date are left out. The date keeps only its
            // day part, and FundFor resolves each row's fund from the map on screen.
            List<OfferingDatabase.TithelyGiftWrite> gifts = _preview.Rows
                .Where(row => row.Import && row.GiftDate.HasValue)
                .Select(row => new OfferingDatabase.TithelyGiftWrite
                {
                    OfferingDate = row.GiftDate.Value.Date,
                    FundId = FundFor(row.SourceFund),
                    PersonId = row.PersonId,
                    GiverName = row.DonorName,
                    DonorEmail = row.Email,
                    Amount = row.Amount,
                    TransactionId = row.TransactionId,
                    Fingerprint = row.Fingerprint,
                })
                .ToList();

            OfferingDatabase.TithelyImportResult result = OfferingDatabase.Instance.ImportTithelyGifts(gifts, CurrentUserId());
            // On a database error the form stays open with the same preview, so the user can try
            // again.
            if (result.Error.Length > 0)
            {
                Tell(result.Error);
                return;
            }

            Tell(string.Format(CultureInfo.CurrentCulture, "{0} gifts imported, {1} already there, {2} need a person.",
                result.Imported, result.SkippedDuplicate, result.Unmatched));
            // OK tells the caller that gifts were written.
            DialogResult = DialogResult.OK;
            Close();
        }

        // The Offering fund picked in the fund map for this Tithe.ly fund.
        private int FundFor(string sourceFund)
        {
            // The first map row whose source name matches, ignoring case, and has a fund picked
            // decides. The method returns 0 when no row matches or none has a fund picked.
            foreach (CustomControls.TithelyFundMapRow mapRow in PanelFundMap.Controls)
            {
                if (string.Equals(mapRow.SourceFund, sourceFund, StringComparison.OrdinalIgnoreCase) && mapRow.FundCombo.SelectedItem is FundItem item)
                {
                    return item.Fund.FundId;
                }
            }

            return 0;
        }

        private static int? CurrentUserId()
        {
            var user = Security.UserContext.Current;
            // Gives null, not 0, when there is no user or the id is not positive.
            return user != null && user.UserId > 0 ? user.UserId : (int?)null;
        }

        private void Tell(string message)
        {
            OwnedDialog.ShowMessage(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Wraps a fund so the combo shows its name through ToString while keeping the fund id that
        /// FundFor reads.
        /// </summary>
        private sealed class FundItem
        {
            public FundItem(OfferingDatabase.OfferingFund fund)
            {
                Fund = fund;
            }

            public OfferingDatabase.OfferingFund Fund { get; }

            public override string ToString()
            {
                return Fund.Name;
            }
        }
    }
}
