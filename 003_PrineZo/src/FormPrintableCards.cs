using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Printable QR cards that open the church's giving page: one for all funds, or one for a chosen
    /// fund. The page address comes from the giving link settings and the church website.
    /// </summary>
    public partial class FormPrintableCards : Form
    {
        private readonly string _kind;
        private string _pageAddress = string.Empty;
        private GivingLinkStore _links;
        private Image _card;

        public FormPrintableCards(string kind)
        {
            _kind = kind ?? string.Empty;
            InitializeComponent();
            LoadFunds();
        }

        private void LoadFunds()
        {
            string website = string.Empty;
            try
            {
                website = ChurchTenantService.Instance.PreferredWebsiteUrl ?? string.Empty;
                _links = OfferingDatabase.Instance.LoadGivingLinks();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The giving page address could not be read for QR cards (" + _kind + ")", ex);
            }

            _pageAddress = GivingFundLinks.PageAddress(website, _links?.GivingPage);
            ComboBoxFund.Items.Add(new FundItem(GivingFundLinks.AllFundsId, "All funds"));
            foreach (OfferingDatabase.OfferingFund fund in OfferingDatabase.Instance.GetFunds(true))
            {
                ComboBoxFund.Items.Add(new FundItem(fund.FundId, fund.Name));
            }

            ComboBoxFund.SelectedIndex = 0;
        }

        private void ComboBoxFund_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowCard();
        }

        private string AddressFor(FundItem item)
        {
            if (item.FundId == GivingFundLinks.AllFundsId)
            {
                string external = GivingFundLinks.ExternalAddress(_links?.AllFundsExternalUrl);
                return external.Length > 0 ? external : GivingFundLinks.AllFundsAddress(_pageAddress);
            }

            if (_links != null && _links.FundExternalUrls.TryGetValue(item.FundId, out string fundUrl))
            {
                string external = GivingFundLinks.ExternalAddress(fundUrl);
                if (external.Length > 0)
                {
                    return external;
                }
            }

            return GivingFundLinks.FundAddress(_pageAddress, item.FundId);
        }

        private void ShowCard()
        {
            PictureBoxCard.Image = null;
            _card?.Dispose();
            _card = null;
            if (!(ComboBoxFund.SelectedItem is FundItem item))
            {
                return;
            }

            string url = AddressFor(item);
            LabelAddress.Text = url.Length > 0 ? url : "Save the church website or the giving page address first (Giving link).";
            ButtonPrint.Enabled = url.Length > 0;
            if (url.Length == 0)
            {
                return;
            }

            byte[] png = GivingFundQr.PrintPng(url, "Give", item.Name);
            using (var stream = new MemoryStream(png))
            {
                _card = new Bitmap(Image.FromStream(stream));
            }

            PictureBoxCard.Image = _card;
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            if (_card == null)
            {
                return;
            }

            using (var document = new PrintDocument())
            using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
            {
                document.DocumentName = "Giving QR card";
                document.PrintPage += (_, args) =>
                {
                    Rectangle bounds = args.MarginBounds;
                    float scale = Math.Min(bounds.Width / (float)_card.Width, bounds.Height / (float)_card.Height);
                    args.Graphics.DrawImage(_card, bounds.Left, bounds.Top, _card.Width * scale, _card.Height * scale);
                };
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    document.Print();
                }
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            PictureBoxCard.Image = null;
            _card?.Dispose();
            base.OnFormClosed(e);
        }

        private sealed class FundItem
        {
            public FundItem(int fundId, string name)
            {
                FundId = fundId;
                Name = name ?? string.Empty;
            }

            public int FundId { get; }
            public string Name { get; }

            public override string ToString() => Name;
        }
    }
}
