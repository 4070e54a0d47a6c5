using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Imports a Tithe.ly CSV export into Offering: reads the file, previews each row (match,
    /// duplicate, invalid), and imports the rows marked to import. A row's Tithe.ly fund goes to the
    /// Offering fund of the same name, else to the fund chosen here.
    /// </summary>
    public partial class FormTithelyImport : Form
    {
        private TithelyPreview _preview;
        private List<OfferingDatabase.OfferingFund> _funds = new List<OfferingDatabase.OfferingFund>();

        public FormTithelyImport()
        {
            InitializeComponent();
            LabelColumns.Text = TithelyCsv.DescribeExpectedColumns();
            _funds = OfferingDatabase.Instance.GetFunds(true);
            foreach (OfferingDatabase.OfferingFund fund in _funds)
            {
                ComboBoxFund.Items.Add(new FundItem(fund));
            }

            if (ComboBoxFund.Items.Count > 0)
            {
                ComboBoxFund.SelectedIndex = 0;
            }
        }

        private void ButtonChooseFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                TithelyCsvFile file = TithelyCsv.ReadFile(dialog.FileName);
                OfferingDatabase.TithelyImportKeys keys = OfferingDatabase.Instance.GetTithelyImportKeys();
                _preview = TithelyImportSession.Build(file, PeopleDatabase.Instance.GetAllPeople(), keys.TransactionIds, keys.Fingerprints);
                ShowPreview();
            }
        }

        private void ShowPreview()
        {
            GridRows.Rows.Clear();
            if (_preview == null)
            {
                return;
            }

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
        }

        private void ButtonImport_Click(object sender, EventArgs e)
        {
            if (_preview == null || _preview.Error.Length > 0 || !_preview.Rows.Any(row => row.Import))
            {
                Tell("Choose a Tithe.ly CSV file with gifts to import.");
                return;
            }

            if (!(ComboBoxFund.SelectedItem is FundItem fallback))
            {
                Tell("Choose the fund for gifts whose Tithe.ly fund is not in Offering.");
                return;
            }

            List<OfferingDatabase.TithelyGiftWrite> gifts = _preview.Rows
                .Where(row => row.Import && row.GiftDate.HasValue)
                .Select(row => new OfferingDatabase.TithelyGiftWrite
                {
                    OfferingDate = row.GiftDate.Value.Date,
                    FundId = FundFor(row.SourceFund, fallback.Fund.FundId),
                    PersonId = row.PersonId,
                    GiverName = row.DonorName,
                    DonorEmail = row.Email,
                    Amount = row.Amount,
                    TransactionId = row.TransactionId,
                    Fingerprint = row.Fingerprint,
                })
                .ToList();

            OfferingDatabase.TithelyImportResult result = OfferingDatabase.Instance.ImportTithelyGifts(gifts, CurrentUserId());
            if (result.Error.Length > 0)
            {
                Tell(result.Error);
                return;
            }

            Tell(string.Format(CultureInfo.CurrentCulture, "{0} gifts imported, {1} already there, {2} need a person.",
                result.Imported, result.SkippedDuplicate, result.Unmatched));
            DialogResult = DialogResult.OK;
            Close();
        }

        private int FundFor(string sourceFund, int fallbackFundId)
        {
            string name = (sourceFund ?? string.Empty).Trim();
            foreach (OfferingDatabase.OfferingFund fund in _funds)
            {
                if (string.Equals(fund.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return fund.FundId;
                }
            }

            return fallbackFundId;
        }

        private static int? CurrentUserId()
        {
            var user = Security.UserContext.Current;
            return user != null && user.UserId > 0 ? user.UserId : (int?)null;
        }

        private void Tell(string message)
        {
            OwnedDialog.ShowMessage(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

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
