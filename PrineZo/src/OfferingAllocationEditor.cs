/*
 * Builds a stack of fund-and-amount rows in a host panel, keeps a balance label saying whether the
 * rows add up to the gift amount, and turns the rows into allocation records. Refresh stores the
 * latest gift text, and AddRow, row edits, removals, suggestions and resets all re-run Refresh
 * with that stored text, so Refresh must be called whenever the gift changes. A _writing flag
 * tells amounts the editor writes apart from user typing. Only typing or adding rows marks a row
 * edited, and only a single unedited row keeps following the gift.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.CustomControls;

namespace PrineZo
{
    // Turns an allocation panel into repeatable 'fund + amount' rows. Every row needs a fund and
    // an amount, and the rows must add up to the gift amount exactly.
    //
    // While only the first row exists and has not been touched, it mirrors the gift amount being
    // typed, and every new row fills itself with what is still unallocated. Once a row is edited
    // the editor stops writing to it.
    public sealed class OfferingAllocationEditor
    {
        private readonly List<AllocationRow> _rows = new List<AllocationRow>();
        private readonly Panel _host;
        private readonly Label _balance;
        private readonly List<OfferingDatabase.OfferingFund> _funds;
        /// <summary>
        /// The last gift text given to Refresh, never null. Handlers that have no gift text of
        /// their own use it to recompute the balance.
        /// </summary>
        private string CurrentGiftText { get; set; } = string.Empty;
        /// <summary>
        /// True only while WriteAmount sets a text box. AmountChanged then ignores the TextChanged
        /// event it raises, so the editor's own writes never mark a row as edited.
        /// </summary>
        private bool _writing;

        public OfferingAllocationEditor(Panel host, Label balance,
            IReadOnlyList<OfferingDatabase.OfferingFund> funds)
        {
            _host = host ?? throw new ArgumentNullException(nameof(host));
            _balance = balance ?? throw new ArgumentNullException(nameof(balance));
            // Only funds with a positive FundId are offered in the lists. If none remain, TryRead
            // fails before it looks at any row.
            _funds = new List<OfferingDatabase.OfferingFund>();
            if (funds != null)
            {
                foreach (OfferingDatabase.OfferingFund item in funds)
                {
                    if (item.FundId > 0)
                    {
                        _funds.Add(item);
                    }
                }
            }
            // The panel is emptied and seeded with one unedited row, so it starts as a mirror that
            // fills with the gift once a gift amount parses.
            _host.Controls.Clear();
            AddRow(null, edited: false);
            Refresh(string.Empty);
        }

        public void AddRow()
        {
            decimal startAt = 0m;
            bool hasStart = false;
            if (OfferingOcr.TryParseAmount(CurrentGiftText, out decimal gift))
            {
                decimal used = SumRows();
                // Example: with a gift of 100.00 and rows totalling 60.00, the new row starts at
                // 40.00. If the rows already reach or pass the gift, startAt is at most zero and
                // the row starts blank.
                startAt = decimal.Round(gift - used, 2, MidpointRounding.AwayFromZero);
                hasStart = startAt > 0m;
            }

            // Once funds are added by hand the first row stops being a mirror of the gift,
            // so typing the gift afterwards does not overwrite it.
            foreach (AllocationRow existing in _rows)
            {
                existing.Edited = true;
            }

            // The new row is created as edited, so it never mirrors the gift.
            AddRow(
                hasStart ? startAt.ToString("0.00", CultureInfo.InvariantCulture) : null,
                edited: true);
            Refresh(CurrentGiftText);
        }

        // Call whenever the panel is entered and whenever the gift amount changes.
        public void Refresh(string giftAmountText)
        {
            CurrentGiftText = giftAmountText ?? string.Empty;

            bool giftParsed = OfferingOcr.TryParseAmount(CurrentGiftText, out decimal gift);
            // Mirroring happens only with exactly one untouched row. For example, typing 25 writes
            // "25.00" through WriteAmount, so the row stays unedited and keeps following later
            // changes.
            if (giftParsed && _rows.Count == 1 && !_rows[0].Edited)
            {
                WriteAmount(_rows[0], gift.ToString("0.00", CultureInfo.InvariantCulture));
            }

            decimal sum = SumRows();
            if (!giftParsed)
            {
                _balance.ForeColor = Color.DarkRed;
                _balance.Text = "Enter the gift amount. Fund lines must add up to it.";
                return;
            }
            // sum is already rounded to cents by SumRows and gift is compared as parsed. Rows of
            // 20.00 and 30.00 against a gift of 50 show the green match text.
            if (sum == gift)
            {
                _balance.ForeColor = Color.FromArgb(20, 70, 40);
                _balance.Text = $"Funds match {gift.ToString("C2", CultureInfo.CurrentCulture)}.";
                return;
            }
            _balance.ForeColor = Color.DarkRed;
            _balance.Text = $"Funds {sum.ToString("C2", CultureInfo.CurrentCulture)} of {gift.ToString("C2", CultureInfo.CurrentCulture)}.";
        }

        /// <summary>
        /// Checks the rows in order and stops at the first failing row with that row's message.
        /// Callers should use allocations only when this returns true. The comparison uses the
        /// giftAmount passed in, not the stored gift text.
        /// </summary>
        public bool TryRead(decimal giftAmount, out List<OfferingDatabase.OfferingAllocationWrite> allocations, out string error)
        {
            allocations = new List<OfferingDatabase.OfferingAllocationWrite>();
            error = string.Empty;

            if (_funds.Count == 0)
            {
                error = "Choose a fund. Add one with Manage Funds if the list is empty.";
                return false;
            }
            if (_rows.Count == 0)
            {
                error = "Enter at least one fund.";
                return false;
            }

            decimal sum = 0m;
            foreach (AllocationRow row in _rows)
            {
                if (!(row.Fund.SelectedItem is OfferingDatabase.OfferingFund fund) || fund.FundId <= 0)
                {
                    error = "Choose a fund on every line.";
                    return false;
                }
                if (!OfferingOcr.TryParseAmount(row.Amount.Text, out decimal amount))
                {
                    error = "Enter an amount greater than zero on every fund line.";
                    return false;
                }
                sum += amount;
                allocations.Add(new OfferingDatabase.OfferingAllocationWrite
                {
                    FundId = fund.FundId,
                    Amount = amount
                });
            }

            // Both sides are rounded to cents before comparing. A gift of 10.004 becomes 10.00 and
            // matches rows of 4.00 and 6.00.
            giftAmount = decimal.Round(giftAmount, 2, MidpointRounding.AwayFromZero);
            sum = decimal.Round(sum, 2, MidpointRounding.AwayFromZero);
            if (sum != giftAmount)
            {
                error = "Fund amounts must add up to the gift amount.";
                allocations.Clear();
                return false;
            }
            return true;
        }

        // Replaces the rows with the scanned sheet's own lines: one row per fund and amount,
        // pre-filled and already marked edited so the gift amount no longer writes to them.
        // Fund names are matched to the fund list; an unmatched name leaves its row without a fund.
        public void ApplySuggestions(IReadOnlyList<OfferingOcrFundLine> lines)
        {
            if (lines == null || lines.Count == 0)
            {
                return;
            }

            // Null lines, amounts of zero or less, and blank fund names are dropped. If nothing is
            // left, the current rows stay untouched.
            var usable = new List<OfferingOcrFundLine>();
            foreach (OfferingOcrFundLine line in lines)
            {
                if (line != null && line.Amount > 0m && !string.IsNullOrWhiteSpace(line.FundName))
                {
                    usable.Add(line);
                }
            }
            if (usable.Count == 0)
            {
                return;
            }

            // The rows are cleared before adding, so the suggested rows stack from the top of the
            // host again.
            ClearRows();
            foreach (OfferingOcrFundLine line in usable)
            {
                AddRow(line.Amount.ToString("0.00", CultureInfo.InvariantCulture), edited: true);
                AllocationRow row = _rows[_rows.Count - 1];
                // AddRow preselects the first fund. Clearing the selection on a failed match makes
                // TryRead ask for a fund instead of quietly keeping the first one.
                if (!SelectFund(row, line.FundName))
                {
                    row.Fund.SelectedIndex = -1;
                }
            }
            Refresh(CurrentGiftText);
        }

        // Back to one blank row that mirrors the gift amount again.
        public void ResetToSingleLine()
        {
            // After the clear, the new unedited row gets the stored gift amount right away through
            // Refresh if that text parses.
            ClearRows();
            AddRow(null, edited: false);
            Refresh(CurrentGiftText);
        }

        /// <summary>
        /// Stacks the view 56 pixels below the previous row, fills its list with the filtered funds
        /// and selects the first. The handlers capture the row object, so removal and edits find
        /// the right row even after others are removed.
        /// </summary>
        private void AddRow(string prefill, bool edited)
        {
            var view = new OfferingAllocationRow
            {
                Location = new Point(0, _rows.Count * 56)
            };
            foreach (OfferingDatabase.OfferingFund fund in _funds)
            {
                view.FundList.Items.Add(fund);
            }
            if (view.FundList.Items.Count > 0)
            {
                view.FundList.SelectedIndex = 0;
            }

            var row = new AllocationRow(view, edited);
            view.AmountText.TextChanged += (_, __) => AmountChanged(row);
            view.RemoveButton.Click += (_, __) => RemoveRow(row);

            // The TextChanged handler is already attached here, so the prefill goes through
            // WriteAmount to avoid counting it as user typing.
            if (prefill != null)
            {
                WriteAmount(row, prefill);
            }

            _host.Controls.Add(view);
            _rows.Add(row);
            // The row is counted in _rows first, so the Remove buttons are enabled only once a
            // second row exists.
            UpdateRemoveButtons();
        }

        private void AmountChanged(AllocationRow row)
        {
            if (_writing)
            {
                return;
            }
            // Typing marks the row edited, which stops gift mirroring for it for good.
            row.Edited = true;
            Refresh(CurrentGiftText);
        }

        private void RemoveRow(AllocationRow row)
        {
            // The last row is never removed, even if the click arrives while its button is
            // disabled.
            if (_rows.Count <= 1)
            {
                return;
            }
            _rows.Remove(row);
            _host.Controls.Remove(row.View);
            row.View.Dispose();

            // Collapse the gap so the remaining rows stay in order down the host.
            for (int index = 0; index < _rows.Count; index++)
            {
                // Example: when the middle of three rows is removed, the third row moves up from
                // 112 to 56.
                _rows[index].View.Top = index * 56;
            }
            UpdateRemoveButtons();
            Refresh(CurrentGiftText);
        }

        // Picks the row's fund by name, comparing case-insensitively.
        // False when nothing in the list matches.
        private static bool SelectFund(AllocationRow row, string fundName)
        {
            if (row == null)
            {
                return false;
            }
            // The first name that matches wins.
            for (int index = 0; index < row.Fund.Items.Count; index++)
            {
                if (row.Fund.Items[index] is OfferingDatabase.OfferingFund fund
                    && string.Equals(fund.Name, fundName, StringComparison.OrdinalIgnoreCase))
                {
                    row.Fund.SelectedIndex = index;
                    return true;
                }
            }
            return false;
        }

        // Removes and disposes every row's controls.
        private void ClearRows()
        {
            foreach (AllocationRow row in _rows)
            {
                _host.Controls.Remove(row.View);
                row.View.Dispose();
            }
            // This leaves no rows, and the Remove buttons are not refreshed here. Every caller
            // adds a row right after, and that row updates them.
            _rows.Clear();
        }

        private void UpdateRemoveButtons()
        {
            bool canRemove = _rows.Count > 1;
            foreach (AllocationRow row in _rows)
            {
                row.Remove.Enabled = canRemove;
            }
        }

        private decimal SumRows()
        {
            decimal sum = 0m;
            foreach (AllocationRow row in _rows)
            {
                // Blank or unparseable amounts count as zero here, unlike in TryRead, which
                // rejects them.
                if (OfferingOcr.TryParseAmount(row.Amount.Text, out decimal amount))
                {
                    sum += amount;
                }
            }
            // Rounds away from zero, so a raw total of 12.345 becomes 12.35.
            return decimal.Round(sum, 2, MidpointRounding.AwayFromZero);
        }

        private void WriteAmount(AllocationRow row, string text)
        {
            _writing = true;
            // The finally block clears the flag even if a handler throws, so later typing is still
            // recorded as an edit.
            try
            {
                row.Amount.Text = text;
            }
            finally
            {
                _writing = false;
            }
        }

        // One editable fund line.
        private sealed class AllocationRow
        {
            public AllocationRow(OfferingAllocationRow view, bool edited)
            {
                View = view;
                Edited = edited;
            }

            public OfferingAllocationRow View { get; }

            public ComboBox Fund => View.FundList;

            public TextBox Amount => View.AmountText;

            public Button Remove => View.RemoveButton;

            /// <summary>
            /// False means Refresh may still overwrite this row's amount with the gift.
            /// </summary>
            public bool Edited { get; set; }
        }
    }
}
