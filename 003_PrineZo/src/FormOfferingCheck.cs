using System;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Records one named gift of an offering date: a check (with its check number) or named cash.
    /// The giver's name is matched to People on leaving the box and again on save; the gift can be
    /// split across funds, the lines adding up to the amount.
    /// </summary>
    public partial class FormOfferingCheck : Form
    {
        private readonly DateTime _offeringDate;
        private readonly bool _cash;
        private OfferingAllocationEditor _allocations;
        private byte[] _checkImage;

        public FormOfferingCheck(DateTime offeringDate, bool cash)
        {
            _offeringDate = offeringDate.Date;
            _cash = cash;
            InitializeComponent();
            Text = cash ? "Cash" : "Check";
            LabelCheckNumber.Visible = !cash;
            TextBoxCheckNumber.Visible = !cash;
            ButtonScan.Visible = !cash;
            _allocations = new OfferingAllocationEditor(PanelAllocations, LabelAllocationBalance, OfferingDatabase.Instance.GetFunds(true));
            _allocations.Refresh(TextBoxAmount.Text);
        }

        private void TextBoxAmount_TextChanged(object sender, EventArgs e)
        {
            _allocations?.Refresh(TextBoxAmount.Text);
        }

        private void ButtonAddFund_Click(object sender, EventArgs e)
        {
            _allocations?.AddRow();
        }

        // The scanned front of the check is kept with the gift; a scanner that cannot be reached
        // leaves the gift to be typed, with the scanner's own message.
        private void ButtonScan_Click(object sender, EventArgs e)
        {
            OfferingScanResult scan = OfferingScanner.CaptureFront(this);
            if (scan.Success)
            {
                _checkImage = scan.ImageBytes;
            }

            Tell(scan.Message);
        }

        private void TextBoxGiverName_Leave(object sender, EventArgs e)
        {
            LabelPersonLink.Text = OfferingPeopleMatch.Resolve(TextBoxGiverName.Text, null).StatusText;
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            if (!OfferingOcr.TryParseAmount(TextBoxAmount.Text, out decimal amount))
            {
                Tell("Enter the amount.");
                TextBoxAmount.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(TextBoxGiverName.Text))
            {
                Tell(_cash ? "Enter the name on the envelope." : "Enter the name on the check.");
                TextBoxGiverName.Focus();
                return;
            }

            if (!_allocations.TryRead(amount, out var lines, out string allocationError))
            {
                Tell(string.IsNullOrWhiteSpace(allocationError) ? "Enter the funds for this gift." : allocationError);
                return;
            }

            var link = OfferingPeopleMatch.Resolve(TextBoxGiverName.Text, null);
            LabelPersonLink.Text = link.StatusText;
            string checkNumber = _cash || string.IsNullOrWhiteSpace(TextBoxCheckNumber.Text) ? null : TextBoxCheckNumber.Text.Trim();
            int giftId = OfferingDatabase.Instance.SaveGift(_offeringDate,
                _cash ? OfferingDatabase.GiftTypeNamedCash : OfferingDatabase.GiftTypeCheck,
                link.PersonId, TextBoxGiverName.Text.Trim(), lines, _cash ? null : _checkImage, checkNumber, CurrentUserId(), out string saveError);
            if (giftId <= 0)
            {
                OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(saveError) ? "The gift could not be saved." : saveError, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            DialogResult = DialogResult.OK;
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
    }
}
