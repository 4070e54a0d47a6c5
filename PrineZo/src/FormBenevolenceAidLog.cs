/*
 * Runs the benevolence aid window: a filter bar, a grid of requests, the selected request's
 * history and earlier help, a decision box, pay-marking buttons, and print and export of the
 * listed rows. Shown loads the kind and fund choices, then ApplyFilter reads the log, filters it
 * in memory and hands it to ShowRows. ShowRows fills the grid and _shown in the same order, so
 * Selected can map a grid row index back to its entry, and then calls ShowSelectedHistory once.
 * Decide and Mark write through other classes, store the request id in _keepRequestId and rerun
 * ApplyFilter so that request stays selected. In sample mode the handlers return early and history
 * comes from each entry's in-memory History list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The benevolence aid log. Searchable by person, kind, date range,
    /// fund and status; a click shows the request's history and earlier
    /// help; someone who may approve can decide an open request; an
    /// approved aid can be marked paid; and the filtered list prints or
    /// exports with its running total.
    /// </summary>
    public class FormBenevolenceAidLog : Form
    {
        /// <summary>
        /// Entries in the same order as GridAid's rows, since Selected looks up an entry by grid
        /// row index; the running total, print and both exports also read this list, so it must be
        /// cleared and refilled together with the grid rows.
        /// </summary>
        private readonly List<BenevolenceLogEntry> _shown = new List<BenevolenceLogEntry>();
        /// <summary>
        /// Set only by ShowSample; it makes loading, filtering, deciding, marking and exporting
        /// return early, and it makes ShowSelectedHistory read each entry's own History list
        /// instead of the database.
        /// </summary>
        private bool _sample;
        /// <summary>
        /// True while ShowRows rebuilds the grid, so the SelectionChanged events raised by
        /// clearing, adding and selecting rows don't read a half-filled _shown; ShowRows shows the
        /// history itself once the fill is done.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// Request id to select again after the next ShowRows; Decide and Mark set it before
        /// refreshing, and zero means select the first row.
        /// </summary>
        private int _keepRequestId;

        private IContainer components;
        private UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private CustomControls.PersonNameContactControl PersonFilter;
        private Label LabelKind;
        private ComboBox ComboKind;
        private Label LabelStatus;
        private ComboBox ComboStatus;
        private Label LabelFrom;
        private DateTimePicker DateFrom;
        private Label LabelTo;
        private DateTimePicker DateTo;
        private Label LabelFund;
        private ComboBox ComboFund;
        private UI.RockPillButton ButtonApply;
        private DataGridView GridAid;
        private Label LabelHistory;
        private TextBox TextHistory;
        private Label LabelEarlier;
        private TextBox TextEarlier;
        private Label LabelTotal;
        private Label LabelAmount;
        private TextBox TextAmount;
        private Label LabelDecisionNote;
        private TextBox TextDecisionNote;
        private UI.RockPillButton ButtonApproveAmount;
        private UI.RockPillButton ButtonDeclineNote;
        private UI.RockPillButton ButtonAskInfo;
        private Label LabelDetail;
        private TextBox TextDetail;
        private UI.RockPillButton ButtonMarkCheck;
        private UI.RockPillButton ButtonMarkGiftCard;
        private UI.RockPillButton ButtonMarkVendor;
        private UI.RockPillButton ButtonPrint;
        private UI.RockPillButton ButtonExportCsv;
        private UI.RockPillButton ButtonExportPdf;
        private UI.RockBottomBar RockBottomBar;
        private UI.RockPillButton ButtonHelp;
        private UI.RockPillButton ButtonClose;

        /// <summary>
        /// The status filter and the grid columns are built here rather than on Shown, so the
        /// status combo already has a selection when ApplyFilter first reads it.
        /// </summary>
        public FormBenevolenceAidLog()
        {
            InitializeComponent();
            UI.LorleVelToolTips.Attach(this);
            UI.LorleVelToolTips.Set(ButtonApproveAmount, "WebsiteApproval_ButtonApproveAmount_ToolTip");
            UI.LorleVelToolTips.Set(ButtonDeclineNote, "WebsiteApproval_ButtonDeclineNote_ToolTip");
            UI.LorleVelToolTips.Set(ButtonAskInfo, "WebsiteApproval_ButtonAskInfo_ToolTip");
            // The window's tooltips are kept under BenevolenceAid_, not under its type name.
            foreach (Control button in new Control[] { ButtonApply, ButtonMarkCheck, ButtonMarkGiftCard, ButtonMarkVendor, ButtonPrint, ButtonExportCsv, ButtonExportPdf, ButtonHelp, ButtonClose })
                UI.LorleVelToolTips.Set(button, "BenevolenceAid_" + button.Name + "_ToolTip");
            UI.RockMnemonic.Apply(this);
            BuildStatusFilter();
            BuildGrid();
            // The default range runs from January 1 of the current year to today; on June 2, for
            // example, that is January 1 to June 2.
            DateFrom.Value = new DateTime(DateTime.Today.Year, 1, 1);
            DateTo.Value = DateTime.Today;
            PersonFilter.NamesOnly = true;
            PersonFilter.ShowPreferred = false;
            PersonFilter.StartPeopleLookup(null, true);
            // The total label is set from an empty (null) list until the first ShowRows replaces
            // it.
            LabelTotal.Text = BenevolenceRules.TotalGivenLabel(null);
        }

        /// <summary>
        /// Opens the aid log. Someone who may not see aid stops at a
        /// short message instead.
        /// </summary>
        public static void Open(IWin32Window owner)
        {
            // The access check runs before any form is built, so a person who is denied never
            // causes the constructor or a database read to run.
            if (!BenevolenceAccess.CanSee())
            {
                OwnedDialog.ShowMessage(Strings.Get("Benevolence_Denied"),
                    Strings.Get("BenevolenceAid_Form_Text"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using FormBenevolenceAidLog form = new FormBenevolenceAidLog();
            OwnedDialog.ShowDialogInFront(owner, form);
        }

        /// <summary>Sample copy for screenshots; reads nothing from the database.</summary>
        public static void ShowSample(Form owner)
        {
            // This form is not disposed here; it is handed to ScreenshotSampleWindow.Show.
            FormBenevolenceAidLog form = new FormBenevolenceAidLog();
            // _sample must be set before ShowRows, because ShowRows calls ShowSelectedHistory, and
            // without the flag that call would query the database for these made-up request ids.
            form._sample = true;
            // The combos are filled by hand because Shown returns early in sample mode, so
            // FillFilters never runs for this copy.
            form.ComboKind.Items.Clear();
            form.ComboKind.Items.Add(Strings.Get("Benevolence_AllKinds"));
            form.ComboKind.Items.Add(new KindChoice("rent"));
            form.ComboKind.SelectedIndex = 0;
            form.ComboFund.Items.Clear();
            form.ComboFund.Items.Add(Strings.Get("Benevolence_AllFunds"));
            form.ComboFund.Items.Add("Benevolence");
            form.ComboFund.SelectedIndex = 0;

            // This entry has both an AidId and a pay method with a detail, so its Paid cell shows
            // the method's label followed by "1042", and its History list feeds the history box
            // when it is selected.
            BenevolenceLogEntry paid = new BenevolenceLogEntry
            {
                RequestId = 1,
                AidId = 1,
                RecipientName = "Ada Brooks",
                HelpKind = "rent",
                RequestedOn = new DateTime(2026, 3, 12),
                AmountRequested = 400,
                AmountApproved = 400,
                Status = "Approved",
                ApproverName = "admin",
                FundName = "Benevolence",
                PayMethod = "check",
                PayDetail = "1042",
                Notes = "March rent"
            };
            paid.History.Add(new BenevolenceHistoryEvent
            {
                EventType = "submitted", OccurredAt = new DateTime(2026, 3, 12),
                ActorName = "Ada Brooks", Amount = 400, Source = "website"
            });
            paid.History.Add(new BenevolenceHistoryEvent
            {
                EventType = "approved", OccurredAt = new DateTime(2026, 3, 13),
                ActorName = "admin", Amount = 400, Note = "March rent"
            });
            paid.History.Add(new BenevolenceHistoryEvent
            {
                EventType = "paid", OccurredAt = new DateTime(2026, 3, 14),
                ActorName = "admin", PayMethod = "check", PayDetail = "1042"
            });
            // No AidId or approved amount is set on this entry, so Mark would reject it, and its
            // Given cell stays blank whenever GivenAmount returns zero or less.
            BenevolenceLogEntry waiting = new BenevolenceLogEntry
            {
                RequestId = 2,
                RecipientName = "Alex Rivera",
                HelpKind = "groceries",
                RequestedOn = new DateTime(2026, 6, 2),
                AmountRequested = 85,
                Status = "NeedsInfo",
                FundName = "Benevolence",
                ApproverName = "admin"
            };
            BenevolenceLogEntry declined = new BenevolenceLogEntry
            {
                RequestId = 3,
                RecipientName = "Jon Hale",
                HelpKind = "gas",
                RequestedOn = new DateTime(2026, 4, 2),
                AmountRequested = 40,
                Status = "Declined",
                FundName = "General",
                ApproverName = "admin"
            };
            // Approved with an AidId but no pay method or detail, so this entry passes Mark's
            // first check, which requires an AidId above zero.
            BenevolenceLogEntry nowGiven = new BenevolenceLogEntry
            {
                RequestId = 4,
                AidId = 4,
                RecipientName = "Rita Cole",
                HelpKind = "utilities",
                RequestedOn = new DateTime(2026, 5, 8),
                AmountRequested = 120,
                AmountApproved = 120,
                Status = "Approved",
                ApproverName = "admin",
                FundName = "Benevolence"
            };
            // _keepRequestId is zero here, so ShowRows selects the first entry and shows its
            // History.
            form.ShowRows(new[] { paid, waiting, declined, nowGiven });
            ScreenshotSampleWindow.Show(form, owner);
        }

        // ------------------------------------------------------------
        // Filling
        private void FormBenevolenceAidLog_Shown(object sender, EventArgs e)
        {
            // Sample mode returns here so the hand-filled combos and rows are not replaced by
            // FillFilters and ApplyFilter.
            if (_sample)
                return;
            // FillFilters must run before ApplyFilter, because ApplyFilter reads the kind and fund
            // selections it sets.
            FillFilters();
            ApplyFilter();
        }

        /// <summary>
        /// Adds one StatusChoice per code in BenevolenceLife.Filters and selects the first. Filters
        /// must hold at least one code, since setting SelectedIndex to 0 on an empty combo throws.
        /// </summary>
        private void BuildStatusFilter()
        {
            ComboStatus.Items.Clear();
            foreach (string code in BenevolenceLife.Filters)
                ComboStatus.Items.Add(new StatusChoice(code));
            ComboStatus.SelectedIndex = 0;
        }

        private void BuildGrid()
        {
            // Columns are added by hand, and ShowRows adds each row as eight values in this same
            // column order (Date, Person, Kind, Requested, Given, Status, Fund, Paid).
            GridAid.AutoGenerateColumns = false;
            GridAid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            GridAid.Font = new Font("Segoe UI", 12F);
            GridAid.ColumnHeadersHeight = 48;
            GridAid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            GridAid.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 12F);
            GridAid.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
            GridAid.RowTemplate.Height = 36;
            GridAid.Columns.Add(Column("Date", Strings.Get("BenevolenceAid_ColumnDate"), 110));
            GridAid.Columns.Add(Column("Person", Strings.Get("BenevolenceAid_ColumnPerson"), 180));
            GridAid.Columns.Add(Column("Kind", Strings.Get("BenevolenceAid_ColumnKind"), 120));
            GridAid.Columns.Add(Column("Requested", Strings.Get("BenevolenceAid_ColumnRequested"), 150));
            GridAid.Columns.Add(Column("Given", Strings.Get("BenevolenceAid_ColumnGiven"), 140));
            GridAid.Columns.Add(Column("Status", Strings.Get("BenevolenceAid_ColumnStatus"), 260));
            GridAid.Columns.Add(Column("Fund", Strings.Get("BenevolenceAid_ColumnFund"), 130));
            GridAid.Columns.Add(Column("Paid", Strings.Get("BenevolenceAid_ColumnPaid"), 210));
            // The selection handler is attached here and not in InitializeComponent.
            GridAid.SelectionChanged += GridAid_SelectionChanged;
        }

        /// <summary>
        /// Each column has a fixed width that is also its minimum, and none can be sorted, so grid
        /// row indexes keep matching the order of _shown that Selected relies on.
        /// </summary>
        private static DataGridViewTextBoxColumn Column(string name, string header, int width)
        {
            return new DataGridViewTextBoxColumn
            {
                Name = name,
                HeaderText = header,
                Width = width,
                MinimumWidth = width,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.None,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
        }

        /// <summary>Kinds and funds that exist today. Reads only.</summary>
        private void FillFilters()
        {
            // The first item is a plain string, not a KindChoice, and ApplyFilter reads any item
            // that isn't a KindChoice as "no kind filter".
            ComboKind.Items.Clear();
            ComboKind.Items.Add(Strings.Get("Benevolence_AllKinds"));
            foreach (string code in BenevolenceKind.All)
                ComboKind.Items.Add(new KindChoice(code));
            ComboKind.SelectedIndex = 0;

            ComboFund.Items.Clear();
            ComboFund.Items.Add(Strings.Get("Benevolence_AllFunds"));
            // If the funds can't be read, the error is logged and the combo keeps only the "all
            // funds" entry, so the window still opens.
            try
            {
                foreach (OfferingDatabase.OfferingFund fund
                         in OfferingDatabase.Instance.GetFunds(false))
                {
                    // Blank names are skipped and the rest are trimmed, because ApplyFilter passes
                    // the selected name text itself as the fund filter.
                    if (!string.IsNullOrWhiteSpace(fund.Name))
                        ComboFund.Items.Add(fund.Name.Trim());
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Benevolence funds could not be read.", ex);
            }
            ComboFund.SelectedIndex = 0;
        }

        // ------------------------------------------------------------
        // Filtering — reads only. Nothing changes until a person acts.
        private void ButtonApply_Click(object sender, EventArgs e)
        {
            if (_sample)
                return;
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            // Only the date parts are compared, so a range of a single day is allowed; a reversed
            // range shows a message and leaves the grid as it was.
            if (DateTo.Value.Date < DateFrom.Value.Date)
            {
                Tell("BenevolenceAid_BadDates");
                return;
            }
            // Empty strings stand for "no filter" for the kind, fund and status values passed to
            // BenevolenceRules.Filter.
            string kind = ComboKind.SelectedItem is KindChoice kc ? kc.Code : string.Empty;
            string fund = ComboFund.SelectedItem?.ToString() ?? string.Empty;
            // The fund combo holds plain strings, so the "all funds" entry is recognized by
            // comparing it with the same localized text it was created from.
            if (fund == Strings.Get("Benevolence_AllFunds"))
                fund = string.Empty;
            string status = ComboStatus.SelectedItem is StatusChoice sc ? sc.Code : string.Empty;

            // The log is read with no arguments, and all filtering, including the person name
            // text, happens in BenevolenceRules.Filter on the returned list.
            List<BenevolenceLogEntry> all = PrineZoDatabase.Instance.ListBenevolenceLog();
            ShowRows(BenevolenceRules.Filter(all, PersonFilter.DisplayName,
                kind, DateFrom.Value, DateTo.Value, fund, status));
        }

        /// <summary>Fills the grid and the running total. Reads only.</summary>
        private void ShowRows(IEnumerable<BenevolenceLogEntry> rows)
        {
            // The kept id is copied and reset to zero at once, so only this refill tries to
            // reselect it.
            int keep = _keepRequestId;
            _keepRequestId = 0;
            _filling = true;
            _shown.Clear();
            GridAid.Rows.Clear();
            foreach (BenevolenceLogEntry row in rows)
            {
                _shown.Add(row);
                decimal given = BenevolenceRules.GivenAmount(row);
                string paid = BenevolencePay.Label(row.PayMethod);
                // Joins the pay method label and its detail: a label for "check" with detail
                // "1042" gives that label plus " 1042", and an empty label gives "1042" alone.
                if (row.PayDetail.Length > 0)
                    paid = paid.Length == 0 ? row.PayDetail : paid + " " + row.PayDetail;
                GridAid.Rows.Add(
                    row.RequestedOn.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                    row.RecipientName,
                    BenevolenceKind.Label(row.HelpKind),
                    row.AmountRequested.ToString("C", CultureInfo.GetCultureInfo("en-US")),
                    given > 0 ? given.ToString("C", CultureInfo.GetCultureInfo("en-US")) : string.Empty,
                    BenevolenceLife.Label(BenevolenceLife.FromStored(row.Status, row.PayMethod)),
                    row.FundName,
                    paid);
            }
            // The running total covers only the listed, filtered rows.
            LabelTotal.Text = BenevolenceRules.TotalGivenLabel(_shown);

            // If the kept request is no longer in the filtered list, selection falls back to the
            // first row.
            int selectIndex = 0;
            if (keep > 0)
            {
                for (int i = 0; i < _shown.Count; i++)
                {
                    if (_shown[i].RequestId == keep)
                    {
                        selectIndex = i;
                        break;
                    }
                }
            }
            // With no rows nothing is selected, so ShowSelectedHistory finds no current row and
            // clears the boxes.
            if (GridAid.Rows.Count > 0)
            {
                GridAid.Rows[selectIndex].Selected = true;
                GridAid.CurrentCell = GridAid.Rows[selectIndex].Cells[0];
            }
            // The flag is cleared before the single explicit history refresh, which replaces the
            // refreshes suppressed during the fill.
            _filling = false;
            ShowSelectedHistory();
        }

        private void GridAid_SelectionChanged(object sender, EventArgs e)
        {
            // Ignores the selection events that ShowRows causes while it refills the grid.
            if (_filling)
                return;
            ShowSelectedHistory();
        }

        /// <summary>The history, the short record, and the decide box.</summary>
        private void ShowSelectedHistory()
        {
            BenevolenceLogEntry row = Selected();
            if (row == null)
            {
                TextHistory.Clear();
                TextEarlier.Clear();
                ShowDecision(false, 0);
                return;
            }
            // Sample entries carry their own History list; otherwise the events are read by
            // RequestId each time the selection changes.
            IReadOnlyList<BenevolenceHistoryEvent> events = _sample
                ? row.History
                : PrineZoDatabase.Instance.ListBenevolenceEvents(row.RequestId);
            TextHistory.Text = BenevolenceRules.FormatHistory(events, row.Notes);
            // Earlier help is looked up by both the recipient's person id and name; in sample mode
            // FormatEarlierHelp gets null instead.
            TextEarlier.Text = _sample
                ? BenevolenceDecision.FormatEarlierHelp(null)
                : BenevolenceDecision.FormatEarlierHelp(
                    PrineZoDatabase.Instance.ListBenevolenceHistory(
                        row.RecipientPersonId, row.RecipientName));
            // The decision box shows only when the user may approve and the request's stored
            // status still allows a decision, and it is prefilled with the requested amount.
            ShowDecision(BenevolenceAccess.CanApprove() && BenevolenceDecision.CanDecide(row.Status),
                row.AmountRequested);
        }

        /// <summary>Shows or hides the approve / decline / ask-for-info box.</summary>
        private void ShowDecision(bool show, decimal requestedAmount)
        {
            // Visibility and Enabled change together, so hidden buttons can't be reached by
            // mnemonic or keyboard.
            LabelAmount.Visible = show;
            TextAmount.Visible = show;
            LabelDecisionNote.Visible = show;
            TextDecisionNote.Visible = show;
            ButtonApproveAmount.Visible = show;
            ButtonDeclineNote.Visible = show;
            ButtonAskInfo.Visible = show;
            ButtonApproveAmount.Enabled = show;
            ButtonDeclineNote.Enabled = show;
            ButtonAskInfo.Enabled = show;
            if (show)
            {
                // The amount is prefilled in the invariant "0.00" format, so 85 becomes "85.00";
                // zero or less leaves it empty.
                TextAmount.Text = requestedAmount > 0
                    ? requestedAmount.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty;
                // The note is cleared so that text typed for one request is not carried over to
                // the next one shown.
                TextDecisionNote.Clear();
            }
        }

        private void ButtonApproveAmount_Click(object sender, EventArgs e)
        {
            Decide("approve");
        }

        private void ButtonDeclineNote_Click(object sender, EventArgs e)
        {
            Decide("decline");
        }

        private void ButtonAskInfo_Click(object sender, EventArgs e)
        {
            Decide("info");
        }

        /// <summary>Runs the decision through the rule gate and re-shows.</summary>
        private void Decide(string action)
        {
            if (_sample)
                return;
            BenevolenceLogEntry row = Selected();
            // The status is checked again against the selected row at the moment of the click, not
            // only when the box was shown.
            if (row == null || !BenevolenceDecision.CanDecide(row.Status))
                return;
            // The typed amount and note are passed as raw text along with the requested amount. An
            // empty result means success; otherwise the result is a string key that Tell looks up.
            string problem = BenevolenceDecision.Apply(row.RequestId, row.AmountRequested,
                TextAmount.Text, TextDecisionNote.Text, action,
                row.RecipientName + " — " + BenevolenceKind.Label(row.HelpKind));
            // On failure the list is not refreshed, so the typed amount and note stay in place for
            // correction.
            if (problem.Length > 0)
            {
                Tell(problem);
                return;
            }
            // The decided request stays selected after the refresh, so its new history appears at
            // once.
            _keepRequestId = row.RequestId;
            ApplyFilter();
        }

        private void ButtonMarkCheck_Click(object sender, EventArgs e)
        {
            // "check", "gift_card" and "vendor" are the method codes passed on to
            // MarkBenevolencePayment.
            Mark("check");
        }

        private void ButtonMarkGiftCard_Click(object sender, EventArgs e)
        {
            Mark("gift_card");
        }

        private void ButtonMarkVendor_Click(object sender, EventArgs e)
        {
            Mark("vendor");
        }

        /// <summary>
        /// Records how an approved aid was paid, with its detail, and
        /// re-shows the list.
        /// </summary>
        private void Mark(string method)
        {
            if (_sample)
                return;
            BenevolenceLogEntry row = Selected();
            if (row == null)
            {
                Tell("BenevolenceAid_PickRow");
                return;
            }
            // Payment can be marked only on a row with an aid id above zero whose derived status
            // counts as given.
            if (row.AidId <= 0
                || !BenevolenceLife.IsGiven(BenevolenceLife.FromStored(row.Status, row.PayMethod)))
            {
                Tell("BenevolenceAid_NeedApproved");
                return;
            }
            // A detail made only of spaces is rejected, but the text is saved untrimmed.
            if (TextDetail.Text.Trim().Length == 0)
            {
                Tell("BenevolenceAid_NeedDetail");
                return;
            }
            // If there is no current user, user id 0 and a null name are passed.
            Security.CurrentUser who = Security.UserContext.Current;
            // A false result shows a message and leaves the list as it was.
            if (!PrineZoDatabase.Instance.MarkBenevolencePayment(row.AidId, method,
                TextDetail.Text, who?.UserId ?? 0, who?.Username))
            {
                Tell("BenevolenceAid_NotSaved");
                return;
            }
            // Keeps the paid request selected after the refresh.
            _keepRequestId = row.RequestId;
            ApplyFilter();
        }

        /// <summary>Prints the filtered list — the same rows, with the running total.</summary>
        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            // Print the same PDF the export writes.
            byte[] pdf = BenevolenceReport.BuildPdf(_shown);
            // An empty PDF is treated as a failure and shown with the same "not saved" message the
            // exports use.
            if (pdf.Length == 0) { Tell("BenevolenceAid_NotSaved"); return; }
            PdfSheetPrint.PreviewThenChoosePrinter(this, pdf,
                Strings.Get("BenevolenceAid_Form_Text"), Strings.Get("BenevolenceAid_Form_Text"));
        }

        private void ButtonExportCsv_Click(object sender, EventArgs e)
        {
            // The CSV text goes to the text overload of Export, and the PDF bytes go to the binary
            // one.
            Export("csv", "CSV files (*.csv)|*.csv", BenevolenceRules.ToCsv(_shown));
        }

        private void ButtonExportPdf_Click(object sender, EventArgs e)
        {
            byte[] pdf = BenevolenceReport.BuildPdf(_shown);
            Export("pdf", "PDF files (*.pdf)|*.pdf", pdf);
        }

        /// <summary>Asks where to save a text file, then writes it as UTF-8 with a BOM.</summary>
        private void Export(string extension, string filter, string text)
        {
            if (_sample)
                return;
            // Both overloads share this dialog setup and differ only in how the file is written.
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = Strings.Get("BenevolenceAid_Form_Text");
                dialog.Filter = filter;
                // The suggested file name is Benevolence-aid-log with the given extension, for
                // example Benevolence-aid-log.csv.
                dialog.FileName = "Benevolence-aid-log." + extension;
                dialog.OverwritePrompt = true;
                // Canceling the dialog returns without writing anything.
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                    return;
                try
                {
                    // UTF8Encoding(true) writes a byte order mark at the start of the file.
                    File.WriteAllText(dialog.FileName, text, new UTF8Encoding(true));
                }
                catch (Exception ex)
                {
                    // A failed write is logged in detail, and the user sees only the short "not
                    // saved" message.
                    SimpleFileLogger.LogError("The benevolence aid log could not be exported.", ex);
                    Tell("BenevolenceAid_NotSaved");
                }
            }
        }

        /// <summary>Writes binary files such as PDF.</summary>
        private void Export(string extension, string filter, byte[] bytes)
        {
            if (_sample)
                return;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = Strings.Get("BenevolenceAid_Form_Text");
                dialog.Filter = filter;
                dialog.FileName = "Benevolence-aid-log." + extension;
                dialog.OverwritePrompt = true;
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                    return;
                try
                {
                    // The bytes are written exactly as built, with no encoding step.
                    File.WriteAllBytes(dialog.FileName, bytes);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("The benevolence aid log could not be exported.", ex);
                    Tell("BenevolenceAid_NotSaved");
                }
            }
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(this,
                Strings.Get("BenevolenceAid_Form_Text"),
                Strings.Get("BenevolenceAid_Help"), "Expenses", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // ButtonClose is also the form's CancelButton, so Escape closes the window too.
            Close();
        }

        /// <summary>The grid row the cursor is on, or null.</summary>
        private BenevolenceLogEntry Selected()
        {
            if (GridAid.CurrentRow == null)
                return null;
            int index = GridAid.CurrentRow.Index;
            if (index < 0 || index >= _shown.Count)
                return null;
            return _shown[index];
        }

        /// <summary>A short message box.</summary>
        private void Tell(string key)
        {
            OwnedDialog.ShowMessage(this, Strings.Get(key),
                Strings.Get("BenevolenceAid_Form_Text"),
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so only base disposal runs
            // unless it is set elsewhere.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a fixed 1360 by 1056 dialog designed at 96 DPI and scaled by DPI. The decision
        /// controls start hidden, and every click and the Shown handler are attached here, while
        /// GridAid's SelectionChanged is attached in BuildGrid.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            PersonFilter = new CustomControls.PersonNameContactControl();
            LabelKind = new Label();
            ComboKind = new ComboBox();
            LabelStatus = new Label();
            ComboStatus = new ComboBox();
            LabelFrom = new Label();
            DateFrom = new DateTimePicker();
            LabelTo = new Label();
            DateTo = new DateTimePicker();
            LabelFund = new Label();
            ComboFund = new ComboBox();
            ButtonApply = new UI.RockPillButton();
            GridAid = new DataGridView();
            LabelHistory = new Label();
            TextHistory = new TextBox();
            LabelEarlier = new Label();
            TextEarlier = new TextBox();
            LabelTotal = new Label();
            LabelAmount = new Label();
            TextAmount = new TextBox();
            LabelDecisionNote = new Label();
            TextDecisionNote = new TextBox();
            ButtonApproveAmount = new UI.RockPillButton();
            ButtonDeclineNote = new UI.RockPillButton();
            ButtonAskInfo = new UI.RockPillButton();
            LabelDetail = new Label();
            TextDetail = new TextBox();
            ButtonMarkCheck = new UI.RockPillButton();
            ButtonMarkGiftCard = new UI.RockPillButton();
            ButtonMarkVendor = new UI.RockPillButton();
            ButtonPrint = new UI.RockPillButton();
            ButtonExportCsv = new UI.RockPillButton();
            ButtonExportPdf = new UI.RockPillButton();
            RockBottomBar = new UI.RockBottomBar();
            ButtonHelp = new UI.RockPillButton();
            ButtonClose = new UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            ((ISupportInitialize)GridAid).BeginInit();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1360, 64);
            //
            // LabelBrand
            //
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = UI.RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.BenevolenceAid_LabelBrand_Text;
            //
            // LabelPageTitle
            //
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(1080, 36);
            LabelPageTitle.Text = Strings.BenevolenceAid_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = UI.RockTheme.Page;
            PanelBody.Controls.Add(PersonFilter);
            PanelBody.Controls.Add(LabelKind);
            PanelBody.Controls.Add(ComboKind);
            PanelBody.Controls.Add(LabelStatus);
            PanelBody.Controls.Add(ComboStatus);
            PanelBody.Controls.Add(LabelFrom);
            PanelBody.Controls.Add(DateFrom);
            PanelBody.Controls.Add(LabelTo);
            PanelBody.Controls.Add(DateTo);
            PanelBody.Controls.Add(LabelFund);
            PanelBody.Controls.Add(ComboFund);
            PanelBody.Controls.Add(ButtonApply);
            PanelBody.Controls.Add(GridAid);
            PanelBody.Controls.Add(LabelHistory);
            PanelBody.Controls.Add(TextHistory);
            PanelBody.Controls.Add(LabelEarlier);
            PanelBody.Controls.Add(TextEarlier);
            PanelBody.Controls.Add(LabelTotal);
            PanelBody.Controls.Add(LabelAmount);
            PanelBody.Controls.Add(TextAmount);
            PanelBody.Controls.Add(LabelDecisionNote);
            PanelBody.Controls.Add(TextDecisionNote);
            PanelBody.Controls.Add(ButtonApproveAmount);
            PanelBody.Controls.Add(ButtonDeclineNote);
            PanelBody.Controls.Add(ButtonAskInfo);
            PanelBody.Controls.Add(LabelDetail);
            PanelBody.Controls.Add(TextDetail);
            PanelBody.Controls.Add(ButtonMarkCheck);
            PanelBody.Controls.Add(ButtonMarkGiftCard);
            PanelBody.Controls.Add(ButtonMarkVendor);
            PanelBody.Controls.Add(ButtonPrint);
            PanelBody.Controls.Add(ButtonExportCsv);
            PanelBody.Controls.Add(ButtonExportPdf);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(1360, 920);
            //
            // PersonFilter
            //
            PersonFilter.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            PersonFilter.Location = new Point(16, 4);
            PersonFilter.Name = "PersonFilter";
            PersonFilter.Size = new Size(640, 76);
            //
            // LabelKind
            //
            LabelKind.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelKind.Location = new Point(24, 92);
            LabelKind.Name = "LabelKind";
            LabelKind.Size = new Size(170, 32);
            LabelKind.Text = Strings.BenevolenceAid_LabelKind_Text;
            //
            // ComboKind
            //
            ComboKind.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboKind.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboKind.Location = new Point(204, 92);
            ComboKind.Name = "ComboKind";
            ComboKind.Size = new Size(220, 33);
            //
            // LabelStatus
            //
            LabelStatus.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelStatus.Location = new Point(680, 24);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new Size(140, 32);
            LabelStatus.Text = Strings.BenevolenceAid_LabelStatus_Text;
            //
            // ComboStatus
            //
            ComboStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboStatus.DropDownWidth = 448;
            ComboStatus.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboStatus.Location = new Point(830, 20);
            ComboStatus.Name = "ComboStatus";
            ComboStatus.Size = new Size(506, 33);
            //
            // LabelFrom
            //
            LabelFrom.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelFrom.Location = new Point(440, 92);
            LabelFrom.Name = "LabelFrom";
            LabelFrom.Size = new Size(90, 32);
            LabelFrom.Text = Strings.BenevolenceAid_LabelFrom_Text;
            //
            // DateFrom
            //
            DateFrom.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            DateFrom.Format = DateTimePickerFormat.Short;
            DateFrom.Location = new Point(536, 92);
            DateFrom.Name = "DateFrom";
            DateFrom.Size = new Size(170, 32);
            //
            // LabelTo
            //
            LabelTo.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelTo.Location = new Point(712, 92);
            LabelTo.Name = "LabelTo";
            LabelTo.Size = new Size(80, 32);
            LabelTo.Text = Strings.BenevolenceAid_LabelTo_Text;
            //
            // DateTo
            //
            DateTo.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            DateTo.Format = DateTimePickerFormat.Short;
            DateTo.Location = new Point(800, 92);
            DateTo.Name = "DateTo";
            DateTo.Size = new Size(170, 32);
            //
            // LabelFund
            //
            LabelFund.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelFund.Location = new Point(24, 140);
            LabelFund.Name = "LabelFund";
            LabelFund.Size = new Size(90, 32);
            LabelFund.Text = Strings.BenevolenceAid_LabelFund_Text;
            //
            // ComboFund
            //
            ComboFund.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboFund.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboFund.Location = new Point(120, 140);
            ComboFund.Name = "ComboFund";
            ComboFund.Size = new Size(320, 33);
            //
            // ButtonApply
            //
            ButtonApply.CenterText = true;
            ButtonApply.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonApply.IsPrimary = true;
            ButtonApply.Location = new Point(1020, 132);
            ButtonApply.Name = "ButtonApply";
            ButtonApply.Size = new Size(316, 48);
            ButtonApply.Text = Strings.BenevolenceAid_ButtonApply_Text;
            ButtonApply.Click += ButtonApply_Click;
            //
            // GridAid
            //
            GridAid.AllowUserToAddRows = false;
            GridAid.AllowUserToDeleteRows = false;
            GridAid.Location = new Point(24, 196);
            GridAid.Name = "GridAid";
            GridAid.ReadOnly = true;
            GridAid.RowHeadersVisible = false;
            GridAid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            GridAid.Size = new Size(1312, 168);
            //
            // LabelHistory
            //
            LabelHistory.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelHistory.Location = new Point(24, 372);
            LabelHistory.Name = "LabelHistory";
            LabelHistory.Size = new Size(700, 28);
            LabelHistory.Text = Strings.BenevolenceAid_LabelHistory_Text;
            //
            // TextHistory
            //
            TextHistory.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextHistory.Location = new Point(24, 400);
            TextHistory.Multiline = true;
            TextHistory.Name = "TextHistory";
            TextHistory.ReadOnly = true;
            TextHistory.ScrollBars = ScrollBars.Vertical;
            TextHistory.Size = new Size(1312, 72);
            TextHistory.WordWrap = true;
            //
            // LabelEarlier
            //
            LabelEarlier.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelEarlier.Location = new Point(24, 480);
            LabelEarlier.Name = "LabelEarlier";
            LabelEarlier.Size = new Size(700, 28);
            LabelEarlier.Text = Strings.WebsiteApproval_EarlierHelp;
            //
            // TextEarlier
            //
            TextEarlier.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextEarlier.Location = new Point(24, 508);
            TextEarlier.Multiline = true;
            TextEarlier.Name = "TextEarlier";
            TextEarlier.ReadOnly = true;
            TextEarlier.ScrollBars = ScrollBars.Vertical;
            TextEarlier.Size = new Size(1312, 56);
            TextEarlier.WordWrap = true;
            //
            // LabelTotal
            //
            LabelTotal.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelTotal.Location = new Point(24, 572);
            LabelTotal.Name = "LabelTotal";
            LabelTotal.Size = new Size(1312, 32);
            LabelTotal.Text = Strings.BenevolenceAid_TotalGivenWord;
            LabelTotal.TextAlign = ContentAlignment.MiddleRight;
            //
            // LabelAmount
            //
            LabelAmount.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelAmount.Location = new Point(24, 608);
            LabelAmount.Name = "LabelAmount";
            LabelAmount.Size = new Size(140, 32);
            LabelAmount.Text = Strings.WebsiteApproval_LabelAmount_Text;
            LabelAmount.Visible = false;
            //
            // TextAmount
            //
            TextAmount.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextAmount.Location = new Point(176, 608);
            TextAmount.Name = "TextAmount";
            TextAmount.Size = new Size(160, 32);
            TextAmount.Visible = false;
            //
            // LabelDecisionNote
            //
            LabelDecisionNote.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelDecisionNote.Location = new Point(348, 608);
            LabelDecisionNote.Name = "LabelDecisionNote";
            LabelDecisionNote.Size = new Size(80, 32);
            LabelDecisionNote.Text = Strings.WebsiteApproval_LabelNote_Text;
            LabelDecisionNote.Visible = false;
            //
            // TextDecisionNote
            //
            TextDecisionNote.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextDecisionNote.Location = new Point(436, 608);
            TextDecisionNote.Name = "TextDecisionNote";
            TextDecisionNote.Size = new Size(900, 32);
            TextDecisionNote.Visible = false;
            //
            // ButtonApproveAmount
            //
            ButtonApproveAmount.CenterText = true;
            ButtonApproveAmount.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonApproveAmount.ForeColor = Color.White;
            ButtonApproveAmount.IsPrimary = true;
            ButtonApproveAmount.Location = new Point(24, 652);
            ButtonApproveAmount.Name = "ButtonApproveAmount";
            ButtonApproveAmount.Size = new Size(420, 48);
            ButtonApproveAmount.Text = Strings.WebsiteApproval_ButtonApproveAmount_Text;
            ButtonApproveAmount.Visible = false;
            ButtonApproveAmount.Click += ButtonApproveAmount_Click;
            //
            // ButtonDeclineNote
            //
            ButtonDeclineNote.CenterText = true;
            ButtonDeclineNote.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonDeclineNote.IsDanger = true;
            ButtonDeclineNote.Location = new Point(460, 652);
            ButtonDeclineNote.Name = "ButtonDeclineNote";
            ButtonDeclineNote.Size = new Size(400, 48);
            ButtonDeclineNote.Text = Strings.WebsiteApproval_ButtonDeclineNote_Text;
            ButtonDeclineNote.Visible = false;
            ButtonDeclineNote.Click += ButtonDeclineNote_Click;
            //
            // ButtonAskInfo
            //
            ButtonAskInfo.CenterText = true;
            ButtonAskInfo.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAskInfo.IsLight = true;
            ButtonAskInfo.Location = new Point(876, 652);
            ButtonAskInfo.Name = "ButtonAskInfo";
            ButtonAskInfo.Size = new Size(460, 48);
            ButtonAskInfo.Text = Strings.WebsiteApproval_ButtonAskInfo_Text;
            ButtonAskInfo.Visible = false;
            ButtonAskInfo.Click += ButtonAskInfo_Click;
            //
            // LabelDetail
            //
            LabelDetail.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelDetail.Location = new Point(24, 712);
            LabelDetail.Name = "LabelDetail";
            LabelDetail.Size = new Size(260, 32);
            LabelDetail.Text = Strings.BenevolenceAid_LabelDetail_Text;
            //
            // TextDetail
            //
            TextDetail.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextDetail.Location = new Point(296, 712);
            TextDetail.Name = "TextDetail";
            TextDetail.Size = new Size(1040, 32);
            //
            // ButtonMarkCheck
            //
            ButtonMarkCheck.CenterText = true;
            ButtonMarkCheck.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMarkCheck.IsLight = true;
            ButtonMarkCheck.Location = new Point(24, 756);
            ButtonMarkCheck.Name = "ButtonMarkCheck";
            ButtonMarkCheck.Size = new Size(300, 48);
            ButtonMarkCheck.Text = Strings.BenevolenceAid_ButtonMarkCheck_Text;
            ButtonMarkCheck.Click += ButtonMarkCheck_Click;
            //
            // ButtonMarkGiftCard
            //
            ButtonMarkGiftCard.CenterText = true;
            ButtonMarkGiftCard.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMarkGiftCard.IsLight = true;
            ButtonMarkGiftCard.Location = new Point(340, 756);
            ButtonMarkGiftCard.Name = "ButtonMarkGiftCard";
            ButtonMarkGiftCard.Size = new Size(280, 48);
            ButtonMarkGiftCard.Text = Strings.BenevolenceAid_ButtonMarkGiftCard_Text;
            ButtonMarkGiftCard.Click += ButtonMarkGiftCard_Click;
            //
            // ButtonMarkVendor
            //
            ButtonMarkVendor.CenterText = true;
            ButtonMarkVendor.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMarkVendor.IsLight = true;
            ButtonMarkVendor.Location = new Point(636, 756);
            ButtonMarkVendor.Name = "ButtonMarkVendor";
            ButtonMarkVendor.Size = new Size(320, 48);
            ButtonMarkVendor.Text = Strings.BenevolenceAid_ButtonMarkVendor_Text;
            ButtonMarkVendor.Click += ButtonMarkVendor_Click;
            //
            // ButtonPrint
            //
            ButtonPrint.CenterText = true;
            ButtonPrint.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPrint.IsLight = true;
            ButtonPrint.Location = new Point(24, 816);
            ButtonPrint.Name = "ButtonPrint";
            ButtonPrint.Size = new Size(340, 48);
            ButtonPrint.Text = Strings.BenevolenceAid_ButtonPrint_Text;
            ButtonPrint.Click += ButtonPrint_Click;
            //
            // ButtonExportCsv
            //
            ButtonExportCsv.CenterText = true;
            ButtonExportCsv.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonExportCsv.IsLight = true;
            ButtonExportCsv.Location = new Point(380, 816);
            ButtonExportCsv.Name = "ButtonExportCsv";
            ButtonExportCsv.Size = new Size(430, 48);
            ButtonExportCsv.Text = Strings.BenevolenceAid_ButtonExportCsv_Text;
            ButtonExportCsv.Click += ButtonExportCsv_Click;
            //
            // ButtonExportPdf
            //
            ButtonExportPdf.CenterText = true;
            ButtonExportPdf.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonExportPdf.IsLight = true;
            ButtonExportPdf.Location = new Point(826, 816);
            ButtonExportPdf.Name = "ButtonExportPdf";
            ButtonExportPdf.Size = new Size(430, 48);
            ButtonExportPdf.Text = Strings.BenevolenceAid_ButtonExportPdf_Text;
            ButtonExportPdf.Click += ButtonExportPdf_Click;
            //
            // ButtonHelp
            //
            ButtonHelp.CenterText = true;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(1056, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.BenevolenceAid_ButtonHelp_Text;
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // ButtonClose
            //
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(1188, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.Text = Strings.BenevolenceAid_ButtonClose_Text;
            ButtonClose.Click += ButtonClose_Click;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1360, 72);
            //
            // FormBenevolenceAidLog
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = UI.RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(1360, 1056);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBenevolenceAidLog";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.BenevolenceAid_Form_Text;
            Shown += FormBenevolenceAidLog_Shown;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            ((ISupportInitialize)GridAid).EndInit();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>A kind, in the combo, shows as what the team sees.</summary>
        private sealed class KindChoice
        {
            public KindChoice(string code)
            {
                Code = code;
            }

            /// <summary>
            /// ApplyFilter reads Code for filtering, and the combo displays ToString, which is the
            /// kind's label.
            /// </summary>
            public string Code { get; }

            public override string ToString()
            {
                return BenevolenceKind.Label(Code);
            }
        }

        /// <summary>A status, in the combo, shows in words.</summary>
        private sealed class StatusChoice
        {
            public StatusChoice(string code)
            {
                Code = code;
            }

            public string Code { get; }

            /// <summary>
            /// The combo displays this label, and ApplyFilter passes Code to
            /// BenevolenceRules.Filter.
            /// </summary>
            public override string ToString()
            {
                return BenevolenceLife.Label(Code);
            }
        }
    }
}
