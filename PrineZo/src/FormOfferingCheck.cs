/*
 * Three capture paths (scanner, scanner chosen from a dialog, picture file) all feed ReadCheck,
 * which normalizes the image, keeps it for the gift and fills only the boxes still empty, then
 * lists close people and sets fund lines. Picking a listed person records its id, which
 * OfferingPeopleMatch.Resolve combines with the typed name on leaving the name box and again on
 * save. Save validates the amount, then the name, then the fund lines against that amount. It asks
 * about repeated check numbers before writing the gift, and only a successful save closes the form
 * with OK.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Person = PrineZo.PeopleDatabase.Person;

namespace PrineZo
{
    /// <summary>
    /// Records one named gift of an offering date: a check (with its check number) or named cash.
    /// The giver's name is matched to People on leaving the box and again on save; the gift can be
    /// split across funds, the lines adding up to the amount. A scanned or loaded check is read:
    /// its text suggests the amount, names and funds, Grok vision (when turned on) the amount and
    /// fund split, and people close to the names are listed to pick from.
    /// </summary>
    public partial class FormOfferingCheck : Form
    {
        /// <summary>
        /// The time part is dropped here; this date is used both to find this offering's gifts for
        /// the duplicate check and to save the gift.
        /// </summary>
        private readonly DateTime _offeringDate;
        private readonly bool _cash;
        private OfferingAllocationEditor _allocations;
        /// <summary>
        /// The last JPEG that passed normalization; a later failed scan leaves the earlier image in
        /// place, and save passes it on only for checks.
        /// </summary>
        private byte[] _checkImage;
        /// <summary>
        /// Set only by a pick from the list and not cleared when the name is retyped, so Resolve
        /// receives both the id and the current text.
        /// </summary>
        private int? _pickedPersonId;
        /// <summary>
        /// Kept in the same order as ListBoxCloseNames items, so a list index is also an index into
        /// this list.
        /// </summary>
        private readonly List<Person> _closePeople = new List<Person>();
        private readonly List<OfferingDatabase.OfferingFund> _funds;

        public FormOfferingCheck(DateTime offeringDate, bool cash)
        {
            _offeringDate = offeringDate.Date;
            _cash = cash;
            InitializeComponent();
            // Cash mode hides every check-only control: the number box and the three capture
            // buttons.
            Text = cash ? "Cash" : "Check";
            LabelCheckNumber.Visible = !cash;
            TextBoxCheckNumber.Visible = !cash;
            ButtonScan.Visible = !cash;
            ButtonChooseScanner.Visible = !cash;
            ButtonLoadPhoto.Visible = !cash;
            _funds = OfferingDatabase.Instance.GetFunds(true);
            _allocations = new OfferingAllocationEditor(PanelAllocations, LabelAllocationBalance, _funds);
            // Draws the allocation rows for the amount box's current text before anything is
            // typed.
            _allocations.Refresh(TextBoxAmount.Text);
        }

        private void TextBoxAmount_TextChanged(object sender, EventArgs e)
        {
            // The null-conditional makes this a no-op before the constructor has built the editor.
            _allocations?.Refresh(TextBoxAmount.Text);
        }

        private void ButtonAddFund_Click(object sender, EventArgs e)
        {
            _allocations?.AddRow();
        }

        // The scanned front of the check is kept with the gift and read; a scanner that cannot be
        // reached leaves the gift to be typed, with the scanner's own message in the status line.
        private void ButtonScan_Click(object sender, EventArgs e)
        {
            ReadCheck(OfferingScanner.CaptureFront(this));
        }

        private void ButtonChooseScanner_Click(object sender, EventArgs e)
        {
            ReadCheck(OfferingScanner.CaptureWithDialog(this));
        }

        private void ButtonLoadPhoto_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Pictures (*.jpg;*.jpeg;*.png;*.bmp;*.tif;*.tiff)|*.jpg;*.jpeg;*.png;*.bmp;*.tif;*.tiff|All files (*.*)|*.*" })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK)
                {
                    // A loaded picture is wrapped as a successful scan so it follows exactly the
                    // same reading path.
                    ReadCheck(new OfferingScanResult { Success = true, ImageBytes = System.IO.File.ReadAllBytes(dialog.FileName), Message = "Photo loaded." });
                }
            }
        }

        private async void ReadCheck(OfferingScanResult scan)
        {
            // A failed capture or an unusable image only changes the status line; the boxes, list
            // and kept image stay as they were.
            if (!scan.Success)
            {
                LabelOcrStatus.Text = scan.Message;
                return;
            }

            if (!OfferingImages.TryNormalize(scan.ImageBytes, out byte[] jpeg, out string imageError))
            {
                LabelOcrStatus.Text = imageError;
                return;
            }

            _checkImage = jpeg;
            LabelOcrStatus.Text = "Reading the check...";
            // The page text comes from the computer's OCR engine; an engine that is missing reads
            // nothing and the boxes stay to be typed.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "offering-check-" + Guid.NewGuid().ToString("N") + ".jpg");
            // The OCR reader takes a file path, so the JPEG goes to a uniquely named temp file
            // that is deleted once read.
            System.IO.File.WriteAllBytes(path, jpeg);
            string text = await AnnouncementSlideOcr.ReadFileAsync(path);
            System.IO.File.Delete(path);
            OfferingOcrResult read = OfferingOcr.InterpretRecognizedText(text);

            // Grok vision is asked only when the text gave no amount; if the text suggests 25.00,
            // that value is used and no vision call is made.
            decimal? amount = read.SuggestedAmount ?? await GrokVisionAmountOcr.TryReadConfiguredAsync(new[] { jpeg });
            // Suggestions fill only empty boxes, so values typed before or between scans are not
            // overwritten.
            if (amount.HasValue && TextBoxAmount.Text.Trim().Length == 0)
            {
                TextBoxAmount.Text = amount.Value.ToString("0.00", CultureInfo.CurrentCulture);
            }

            if (read.SuggestedCheckNumber.Length > 0 && TextBoxCheckNumber.Text.Trim().Length == 0)
            {
                TextBoxCheckNumber.Text = read.SuggestedCheckNumber;
            }

            // The several suggested names plus the single one, with blanks dropped, are matched
            // together.
            List<string> names = read.SuggestedNames.Concat(new[] { read.SuggestedName }).Where(name => !string.IsNullOrWhiteSpace(name)).ToList();
            _closePeople.Clear();
            _closePeople.AddRange(OfferingPeopleMatch.FindClosePeople(names));
            ListBoxCloseNames.Items.Clear();
            ListBoxCloseNames.Items.AddRange(_closePeople.Select(person => (object)OfferingPeopleMatch.DisplayName(person)).ToArray());
            Person closest = OfferingPeopleMatch.ClosestPerson(_closePeople, names);
            // Only a closest match with a positive id is selected, and only while the name box is
            // empty.
            if (closest.PersonId > 0 && TextBoxGiverName.Text.Trim().Length == 0)
            {
                // Setting SelectedIndex raises ListBoxCloseNames_SelectedIndexChanged, which fills
                // the name, the picked id and the link text.
                ListBoxCloseNames.SelectedIndex = _closePeople.FindIndex(person => person.PersonId == closest.PersonId);
            }

            // Funds: the sheet's own lines, else the memo text split offline, else Grok vision.
            IReadOnlyList<OfferingOcrFundLine> funds = read.SuggestedFunds;
            List<string> fundNames = _funds.Select(fund => fund.Name).ToList();
            // Both fallbacks need an amount, since the split is made against it; with no amount
            // the fund lines stay empty and the editor is reset.
            if (funds.Count == 0 && amount.HasValue)
            {
                funds = GrokVisionFundSplitOcr.TryReadLocalMemo(read.RawText, fundNames, amount.Value);
            }

            if (funds.Count == 0 && amount.HasValue)
            {
                funds = await GrokVisionFundSplitOcr.TryReadConfiguredAsync(jpeg, read.RawText, fundNames, amount.Value);
            }

            if (funds.Count > 0)
            {
                _allocations.ApplySuggestions(funds);
            }
            else
            {
                // With no suggested lines the editor drops back to a single line rather than
                // keeping rows from an earlier scan.
                _allocations.ResetToSingleLine();
            }

            // The failure message shows only when the text read nothing and no amount was found;
            // otherwise the counts of close names and fund lines are reported.
            LabelOcrStatus.Text = !read.Read && !amount.HasValue
                ? "Nothing could be read from the check. Type the name, amount and check number."
                : string.Format(CultureInfo.CurrentCulture, "Read from the check: amount {0}, {1} close names, {2} fund lines. Check each box before saving.",
                    amount.HasValue ? amount.Value.ToString("C2", CultureInfo.CurrentCulture) : "not found", _closePeople.Count, funds.Count);
        }

        private void ListBoxCloseNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = ListBoxCloseNames.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, and the range check keeps the index
            // inside _closePeople.
            if (index < 0 || index >= _closePeople.Count)
            {
                return;
            }

            _pickedPersonId = _closePeople[index].PersonId;
            TextBoxGiverName.Text = OfferingPeopleMatch.DisplayName(_closePeople[index]);
            LabelPersonLink.Text = OfferingPeopleMatch.Resolve(TextBoxGiverName.Text, _pickedPersonId).StatusText;
        }

        private void TextBoxGiverName_Leave(object sender, EventArgs e)
        {
            LabelPersonLink.Text = OfferingPeopleMatch.Resolve(TextBoxGiverName.Text, _pickedPersonId).StatusText;
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            // The amount is checked first because the allocation lines are validated against it
            // further down.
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

            // An empty error text falls back to a general prompt for the funds.
            if (!_allocations.TryRead(amount, out var lines, out string allocationError))
            {
                Tell(string.IsNullOrWhiteSpace(allocationError) ? "Enter the funds for this gift." : allocationError);
                return;
            }

            var link = OfferingPeopleMatch.Resolve(TextBoxGiverName.Text, _pickedPersonId);
            LabelPersonLink.Text = link.StatusText;
            // Cash gifts and blank boxes save no check number; otherwise the number is trimmed.
            string checkNumber = _cash || string.IsNullOrWhiteSpace(TextBoxCheckNumber.Text) ? null : TextBoxCheckNumber.Text.Trim();
            // A check number already in this offering or the recent ones is asked about first.
            List<OfferingDatabase.OfferingGift> sameNumber = OfferingDuplicateCheck.Find(checkNumber, OfferingDatabase.Instance.GetGiftsForDate(_offeringDate),
                OfferingDatabase.Instance.GetGiftsForRange(DateTime.Today.AddDays(-OfferingDuplicateCheck.LookbackDays), DateTime.Today));
            // Any answer but Yes cancels the save and leaves the form open; the recent range ends
            // today, not at the offering date.
            if (sameNumber.Count > 0 && OwnedDialog.ShowMessage(this, OfferingDuplicateCheck.PromptText(checkNumber, sameNumber), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // The gift type and the image follow the cash flag, so cash never stores a check
            // picture.
            int giftId = OfferingDatabase.Instance.SaveGift(_offeringDate,
                _cash ? OfferingDatabase.GiftTypeNamedCash : OfferingDatabase.GiftTypeCheck,
                link.PersonId, TextBoxGiverName.Text.Trim(), lines, _cash ? null : _checkImage, checkNumber, CurrentUserId(), out string saveError);
            // A non-positive id means the save failed; the form stays open with the store's
            // message or a general one.
            if (giftId <= 0)
            {
                OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(saveError) ? "The gift could not be saved." : saveError, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Setting DialogResult closes the modal form and reports success to the caller.
            DialogResult = DialogResult.OK;
        }

        private static int? CurrentUserId()
        {
            var user = Security.UserContext.Current;
            // No current user, or a user id of zero or below, saves the gift with no user.
            return user != null && user.UserId > 0 ? user.UserId : (int?)null;
        }

        private void Tell(string message)
        {
            OwnedDialog.ShowMessage(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
