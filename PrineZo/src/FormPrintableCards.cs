/*
 * Edits a list of printable cards, previews the selected one and prints a chosen number of sheets
 * for each card. The list is read from and saved through PrintableCardCatalog, while sheet counts
 * stay in this form only. Selecting a card copies its fields into the boxes under the _filling
 * guard. Edits flow back through CardField_Changed and redraw through ShowCard. For "offering"
 * cards, picking a fund writes a giving address into the link box, and printing renders page
 * bitmaps that a PrintDocument prints one per page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The church's printable cards (PrintableCardCatalog): the visitor and building-fund presets
    /// and any cards added here, each with its text, trim size, giving link and number of letter
    /// sheets to print, a preview of the card and of its sheet. A building-fund card's QR can open
    /// the giving page for one fund.
    /// </summary>
    public partial class FormPrintableCards : Form
    {
        /// <summary>
        /// The card kind asked for when the form opens; the first card of this kind is selected at
        /// start.
        /// </summary>
        private readonly string _kind;
        private string _pageAddress = string.Empty;
        private GivingLinkStore _links;
        private List<PrintableCard> _cards = new List<PrintableCard>();
        /// <summary>
        /// Sheets to print, keyed by card Id; this dictionary is not passed to Save.
        /// </summary>
        private readonly Dictionary<string, int> _sheets = new Dictionary<string, int>();
        private readonly MinistryCardIdentity _church = MinistryCardIdentity.Current();
        /// <summary>
        /// The selected card drawn by ShowCard, painted into PanelPreview and disposed whenever it
        /// is replaced.
        /// </summary>
        private Bitmap _cardImage;
        /// <summary>
        /// True while a card's fields are being loaded into the boxes, so the change handlers do
        /// not write back.
        /// </summary>
        private bool _filling;

        public FormPrintableCards(string kind)
        {
            _kind = kind ?? string.Empty;
            InitializeComponent();
            // The sizes are added in catalog order, so a SelectedIndex here is also an index into
            // PrintableCardCatalog.Sizes.
            foreach (var size in PrintableCardCatalog.Sizes)
            {
                ComboBoxSize.Items.Add(size.Label);
            }

            LoadFunds();
            _cards = PrintableCardCatalog.Load();
            // When no card has this kind, FindIndex gives -1 and FillCards clamps it to the first
            // card.
            FillCards(_cards.FindIndex(card => card.Kind == _kind));
        }

        private void LoadFunds()
        {
            string website = string.Empty;
            // If the site address or links cannot be read, the error is logged, _links stays null
            // and the page address is built from an empty site.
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
            // "All funds" is always the first entry, ahead of the funds from GetFunds(true).
            ComboBoxFund.Items.Add(new FundItem(GivingFundLinks.AllFundsId, "All funds"));
            foreach (OfferingDatabase.OfferingFund fund in OfferingDatabase.Instance.GetFunds(true))
            {
                ComboBoxFund.Items.Add(new FundItem(fund.FundId, fund.Name));
            }
        }

        /// <summary>
        /// Null when nothing is selected or the index is past the end of _cards.
        /// </summary>
        private PrintableCard Current => ListBoxCards.SelectedIndex >= 0 && ListBoxCards.SelectedIndex < _cards.Count ? _cards[ListBoxCards.SelectedIndex] : null;

        private void FillCards(int select)
        {
            ListBoxCards.Items.Clear();
            foreach (PrintableCard card in _cards)
            {
                ListBoxCards.Items.Add(card.Title + " (" + card.Width + " × " + card.Height + ")");
            }

            // The index is clamped into range: -1 becomes 0, and 5 with three cards becomes 2.
            ListBoxCards.SelectedIndex = Math.Max(0, Math.Min(select, _cards.Count - 1));
        }

        private void ListBoxCards_SelectedIndexChanged(object sender, EventArgs e)
        {
            PrintableCard card = Current;
            if (card == null)
            {
                return;
            }

            // Setting the boxes raises their change events, and _filling makes those handlers
            // return at once.
            _filling = true;
            TextBoxTitle.Text = card.Title;
            // An offering card shows its Body, falling back to Purpose when Body is null.
            TextBoxPurpose.Text = card.Kind == "offering" ? card.Body ?? card.Purpose : card.Purpose;
            // An unknown size key gives -1, so the first size is shown.
            ComboBoxSize.SelectedIndex = Math.Max(0, PrintableCardCatalog.Sizes.ToList().FindIndex(size => size.Key == card.Size));
            NumericWidth.Value = (decimal)card.Width;
            NumericHeight.Value = (decimal)card.Height;
            TextBoxLink.Text = card.Url;
            LabelFund.Visible = ComboBoxFund.Visible = card.Kind == "offering";
            NumericWidth.Enabled = NumericHeight.Enabled = card.Size == "custom";
            // No fund is shown as picked, and the fund handler ignores this change because
            // _filling is set.
            ComboBoxFund.SelectedIndex = -1;
            NumericSheets.Value = _sheets.TryGetValue(card.Id, out int sheets) ? sheets : 0;
            _filling = false;
            ShowCard();
        }

        // The boxes are written back to the card, then the card and its sheet are drawn again.
        private void CardField_Changed(object sender, EventArgs e)
        {
            PrintableCard card = Current;
            if (_filling || card == null)
            {
                return;
            }

            card.Title = TextBoxTitle.Text;
            if (card.Kind == "offering")
            {
                card.Body = TextBoxPurpose.Text;
            }

            // Purpose is written for every kind, so an offering card keeps the same text in Body
            // and Purpose.
            card.Purpose = TextBoxPurpose.Text;
            // With no size picked (-1), the first size key is used.
            card.Size = PrintableCardCatalog.Sizes[Math.Max(0, ComboBoxSize.SelectedIndex)].Key;
            NumericWidth.Enabled = NumericHeight.Enabled = card.Size == "custom";
            card.Width = (double)NumericWidth.Value;
            card.Height = (double)NumericHeight.Value;
            card.Url = TextBoxLink.Text.Trim();
            _sheets[card.Id] = (int)NumericSheets.Value;
            ShowCard();
        }

        // A fund picked for a building-fund card puts that fund's giving address on its QR.
        private void ComboBoxFund_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_filling && ComboBoxFund.SelectedItem is FundItem item)
            {
                TextBoxLink.Text = AddressFor(item);
                // An empty result means no address could be built, so the user is told what to set
                // up.
                if (TextBoxLink.Text.Length == 0)
                {
                    OwnedDialog.ShowMessage(this, "Save the church website or the giving page address first (Giving link).", Text);
                }
            }
        }

        private string AddressFor(FundItem item)
        {
            // An external address, when one is saved, takes priority over one built from the
            // giving page address.
            if (item.FundId == GivingFundLinks.AllFundsId)
            {
                string external = GivingFundLinks.ExternalAddress(_links?.AllFundsExternalUrl);
                return external.Length > 0 ? external : GivingFundLinks.AllFundsAddress(_pageAddress);
            }

            // With _links null, or no saved address for this fund, the page-based fund address is
            // used.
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
            PrintableCard card = Current;
            // The old bitmaps are disposed before they are replaced, so each redraw does not leave
            // images undisposed.
            _cardImage?.Dispose();
            _cardImage = card == null ? null : PrintableCardCatalog.DrawCard(card, _church, 96);
            PanelPreview.Invalidate();
            PictureBoxSheet.Image?.Dispose();
            // The sheet preview shows one sheet of this card, with at least one card placed on it.
            PictureBoxSheet.Image = card == null ? null : PrintableCardCatalog.DrawSheet(new[] { (card, Math.Max(1, PrintableCardCatalog.CardsForSheets(1, card.Width, card.Height))) }, _church, 30);
            if (card != null)
            {
                // The note is worked out for at least one sheet, even while the count is 0.
                LabelSheetNote.Text = PrintableCardCatalog.SheetNote(card.Width, card.Height, Math.Max(1, (int)NumericSheets.Value));
                ToolTipCards.SetToolTip(LabelSheetNote, PrintableCardCatalog.CountTooltip(card.Width, card.Height));
            }

            // The total counts every card with sheets, not just the selected one.
            LabelTotal.Text = "Sheets to print: " + PrintableCardCatalog.SheetCount(PrintLines());
        }

        // The card is drawn at its true shape inside the preview box.
        private void PanelPreview_Paint(object sender, PaintEventArgs e)
        {
            PrintableCard card = Current;
            if (_cardImage != null && card != null)
            {
                e.Graphics.DrawImage(_cardImage, PrintableCardCatalog.PreviewBounds(card.Width, card.Height, PanelPreview.Width, PanelPreview.Height));
            }
        }

        /// <summary>
        /// Only cards with a positive sheet count are kept, in list order, each paired with
        /// CardsForSheets of its sheets.
        /// </summary>
        private List<(PrintableCard card, int copies)> PrintLines()
        {
            return _cards.Where(card => _sheets.TryGetValue(card.Id, out int sheets) && sheets > 0)
                .Select(card => (card, PrintableCardCatalog.CardsForSheets(_sheets[card.Id], card.Width, card.Height))).ToList();
        }

        private void ButtonNewVisitor_Click(object sender, EventArgs e) => AddCard("visitor");

        private void ButtonNewBuilding_Click(object sender, EventArgs e) => AddCard("offering");

        private void AddCard(string kind)
        {
            _cards.Add(PrintableCardCatalog.Create(kind));
            // The new card is last, so it is selected and loaded into the boxes.
            FillCards(_cards.Count - 1);
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                PrintableCardCatalog.Save(_cards);
                // The list is filled again so edited titles and sizes show in its lines.
                FillCards(ListBoxCards.SelectedIndex);
                OwnedDialog.ShowMessage(this, "The cards are saved.", Text);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Printable cards could not be saved", ex);
                OwnedDialog.ShowMessage(this, "The cards could not be saved. Check that the church's folder can be written to, then try again.", Text);
            }
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            List<(PrintableCard card, int copies)> lines = PrintLines();
            if (lines.Count == 0)
            {
                OwnedDialog.ShowMessage(this, "Enter how many sheets to print for at least one card.", Text);
                return;
            }

            using (var document = new PrintDocument())
            using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
            {
                document.DocumentName = "Printable cards";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // The pages are drawn only after the dialog is accepted, using the margins of the
                // printer chosen there.
                List<Bitmap> pages = PrintableCardCatalog.DrawSheets(lines, _church, 300, PrintableCardCatalog.ReadPrinterMargins(document.DefaultPageSettings));
                int next = 0;
                // Each PrintPage event prints the next bitmap; HasMorePages stays true until the
                // last one is printed.
                document.PrintPage += (_, args) =>
                {
                    PrintableCardCatalog.PaintPrintedSheet(args.Graphics, args.PageSettings, pages[next]);
                    next++;
                    args.HasMorePages = next < pages.Count;
                };
                document.Print();
                // The bitmaps are disposed after Print returns.
                pages.ForEach(page => page.Dispose());
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The preview bitmaps are freed when the form closes.
            PictureBoxSheet.Image?.Dispose();
            _cardImage?.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Fund list entry; ToString gives the combo text and FundId picks the address in
        /// AddressFor.
        /// </summary>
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
