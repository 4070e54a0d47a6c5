/*
 * Shows the gifts saved for one picked date in a read-only grid, with check, cash, online and
 * grand totals. It also shows a status card for the online sync and buttons that open child
 * screens for gifts, funds, keys and reports. One shared instance is built once: the constructor
 * creates the controls, the grid columns and the QR button, then sets _ready so date and selection
 * events start to act. Each time the form becomes visible, Reload queries OfferingDatabase for the
 * date, refills the rows and totals, refreshes the sync card and reapplies permissions. Child
 * screens open through ShowChild, which hides this form and shows it again afterward, and that
 * triggers the next Reload. Click handlers recheck rights at click time, and the async sync
 * handler uses _tithelySyncing to lock the related buttons.
 */
namespace PrineZo;

using System.ComponentModel;
using PrineZo.Security;
using PrineZo.UI;

/// <summary>
/// As a Form, this class gets its reloads from the show, hide and close cycle through
/// OnVisibleChanged and OnFormClosing, not from explicit calls by the screens it opens.
/// </summary>
public class FormOffering : Form
{
        /// <summary>
        /// The single shared instance is reused for the whole session. OnFormClosing hides it
        /// rather than disposing it, so this reference stays valid after the user closes the
        /// window.
        /// </summary>
        public static FormOffering Instance { get; } = new();

        /// <summary>
        /// Set only at the end of the constructor. Setting the date picker there raises
        /// ValueChanged, and this flag keeps that event from calling Reload before the grid and
        /// controls are ready.
        /// </summary>
        private bool _ready;
        /// <summary>
        /// True while a sync is awaiting. ApplyPermissions reads it to disable the sync, keys and
        /// review buttons, and the sync handler reads it to ignore a second click.
        /// </summary>
        private bool _tithelySyncing;

        public FormOffering()
        {
                // InitializeComponent must run first, because every later step works on the
                // controls it creates, including RockBottomBar and GridGifts.
                InitializeComponent();
                LorleVelToolTips.Attach(this);
                RockMnemonic.Apply(this);
                // AddQrCardButton adds to RockBottomBar, so it needs the bar that
                // InitializeComponent has already filled with the help and close buttons.
                AddQrCardButton();
                // BuildGrid replaces any columns the grid has with the fixed seven, in the order
                // that the Rows.Add call in Reload expects its values.
                BuildGrid();
                // This assignment raises ValueChanged, but _ready is still false, so no Reload
                // runs here. The first load happens when the form becomes visible.
                DateTimePickerOffering.Value = DateTime.Today;
                _ready = true;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
                // The base call runs before the reload, so other VisibleChanged subscribers are
                // notified even when the reload is skipped or throws.
                base.OnVisibleChanged(e);

                // Each time the form is shown again, such as after a child dialog closes in
                // ShowChild, the grid and totals are rebuilt so edits made in the child appear.
                if (Visible && _ready)
                {
                        Reload();
                }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
                // Only a user close is turned into Hide. Closes for other reasons, such as
                // application exit, go through normally so the process can end.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                        e.Cancel = true;
                        Hide();
                }

                // The base call runs in both cases, so FormClosing subscribers see e.Cancel
                // already true for a user close.
                base.OnFormClosing(e);
        }

        /// <summary>
        /// Rebuilds the grid and the four total labels for the picked date, then refreshes the sync
        /// status card.
        /// </summary>
        private void Reload()
        {
                // CatchUp runs before the gift query on every reload and is not wrapped in a try.
                // If it throws, Reload stops here and the grid keeps its previous rows and totals.
                FirstGiftThankYouApp.CatchUp();
                // Permissions are applied before the rows are rebuilt and again at the end.
                // Clearing and refilling rows changes the selection, and the Remove button's
                // Enabled state depends on the selection count.
                ApplyPermissions();

                // Only the date part of the picker value is passed, so any time of day on the
                // picker never changes which gifts are returned.
                var gifts = OfferingDatabase.Instance.GetGiftsForDate(DateTimePickerOffering.Value.Date);
                // Clearing the rows can raise SelectionChanged. After construction _ready is true,
                // so that event also reaches ApplyPermissions.
                GridGifts.Rows.Clear();
                // All three totals restart at zero on each reload, so a date with no gifts shows
                // zero in every total label.
                decimal totalChecks = 0;
                decimal totalCash = 0;
                decimal totalTithely = 0;

                foreach (var gift in gifts)
                {
                        // The unknown-fund note is appended to the displayed text only. The gift's
                        // FundName value itself is left as loaded.
                        var fund = gift.FundName;
                        if (gift.UnknownFund)
                        {
                                fund += Strings.Tithely_UnknownFundNote;
                        }

                        // Every gift gets a row, including ones whose status skips totals, so
                        // refunded or voided gifts stay visible but add nothing to the totals.
                        GridGifts.Rows.Add(
                                gift.GiftId,
                                GiftTypeLabel(gift),
                                gift.GiverName,
                                fund,
                                gift.Amount,
                                gift.CheckNumber,
                                gift.IsFirstGift ? Strings.Get("FirstGift_Marker") : string.Empty
                        );

                        // The row is added before this check on purpose. Moving the check above
                        // Rows.Add would hide those gifts from the list.
                        if (OfferingDatabase.GiftStatusSkipsTotals(gift.GiftStatus))
                        {
                                // A skipped gift still has its row, but none of its amount reaches
                                // the three totals or the grand total.
                                continue;
                        }

                        // Any type other than Check, Tithely or Stripe is counted as cash, so a
                        // new gift type lands in the cash total unless it gets a branch here. For
                        // example, a 50 check, 20 cash and 30 Tithely gift give "Total" 100.
                        if (gift.GiftType == "Check")
                        {
                                // Type names are compared exactly and case-sensitively, so a
                                // "check" in lowercase would go to the cash branch.
                                totalChecks += gift.Amount;
                        }
                        else if (gift.GiftType == "Tithely" || gift.GiftType == "Stripe")
                        {
                                // Stripe and Tithely gifts share one online bucket, so the online
                                // label shows their combined amount.
                                totalTithely += gift.Amount;
                        }
                        else
                        {
                                // This is the catch-all bucket, covering Cash and every type name
                                // not matched above.
                                totalCash += gift.Amount;
                        }
                }

                // Starts with nothing selected, so Remove stays disabled until the user picks a
                // row.
                GridGifts.ClearSelection();
                // The check and cash labels use fixed English prefixes with the current culture's
                // C2 currency format, so 1234.5 shows with two decimals, group separators and the
                // culture's own symbol.
                LabelTotalChecks.Text = "Checks " + totalChecks.ToString("C2", System.Globalization.CultureInfo.CurrentCulture);
                LabelTotalCash.Text = "Cash " + totalCash.ToString("C2", System.Globalization.CultureInfo.CurrentCulture);
                // The online total's wording and the position of its amount come from the resource
                // format string rather than a fixed prefix.
                LabelTotalTithely.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Offering_OnlineTotalFormat, totalTithely);
                // The grand total is the sum of the three counted buckets, so it always equals the
                // sum of the amounts shown in the other three labels.
                LabelTotalGrand.Text = "Total " + (totalChecks + totalCash + totalTithely).ToString("C2", System.Globalization.CultureInfo.CurrentCulture);
                // The card is refreshed on every reload, which is how a finished sync's new counts
                // appear without extra calls.
                RefreshTithelyCard();
                // Runs last so the Remove button reflects the selection left after the rows were
                // rebuilt.
                ApplyPermissions();
        }

        /// <summary>
        /// Only Tithely gifts get the reversed and voided labels. A Stripe gift with the same
        /// status falls through to DescribeGiftType.
        /// </summary>
        private static string GiftTypeLabel(OfferingDatabase.OfferingGift gift)
        {
                // Status values are compared exactly and case-sensitively, so any other spelling
                // falls through to DescribeGiftType.
                if (gift.GiftType == "Tithely" && gift.GiftStatus == "Refunded")
                {
                        return Strings.Tithely_ReversedType;
                }
                if (gift.GiftType == "Tithely" && gift.GiftStatus == "Voided")
                {
                        return Strings.Tithely_VoidedType;
                }
                return OfferingDatabase.DescribeGiftType(gift.GiftType);
        }

        /// <summary>
        /// A failure count above zero wins over any earlier success, so the card shows the last
        /// error until a sync succeeds. If the state cannot be read, the error is logged and a
        /// generic failure text is shown instead of throwing.
        /// </summary>
        private void RefreshTithelyCard()
        {
                try
                {
                        // The read sits inside the try, so a database error reaches the catch
                        // below and never escapes to Reload.
                        var sync = OfferingDatabase.Instance.GetTithelySyncState();
                        if (sync.ConsecutiveFailures > 0)
                        {
                                // The first slot gets LastError, or the generic failed text when
                                // LastError is null, empty or whitespace. The second slot gets the
                                // failure count, for example 3.
                                LabelTithelyStatus.Text = string.Format(
                                        System.Globalization.CultureInfo.CurrentCulture,
                                        Strings.Tithely_StatusFailed,
                                        string.IsNullOrWhiteSpace(sync.LastError) ? Strings.Tithely_SyncFailed : sync.LastError,
                                        sync.ConsecutiveFailures
                                );
                                return;
                        }

                        // With no failures and no recorded success, the card shows the
                        // never-synced text, which is also the text InitializeComponent starts
                        // with.
                        if (!sync.LastSuccessUtc.HasValue)
                        {
                                LabelTithelyStatus.Text = Strings.Tithely_StatusNever;
                                return;
                        }

                        // The stored success time is treated as UTC, converted to local time, and
                        // shown in the culture's short date and time pattern "g".
                        var when = sync.LastSuccessUtc.Value.ToLocalTime().ToString("g", System.Globalization.CultureInfo.CurrentCulture);
                        // Six values fill the status line in this order: when, then imported,
                        // skipped, unmatched, reversed and unknown-fund counts.
                        LabelTithelyStatus.Text = string.Format(
                                System.Globalization.CultureInfo.CurrentCulture,
                                Strings.Tithely_StatusLine,
                                when,
                                sync.ImportedCount,
                                sync.SkippedCount,
                                sync.UnmatchedCount,
                                sync.ReversedCount,
                                sync.UnknownFundCount
                        );
                }
                catch (Exception ex)
                {
                        // Any failure here only changes the label, so the rest of Reload continues
                        // and the permissions are still applied.
                        SimpleFileLogger.LogError("Tithe.ly sync status could not be read", ex);
                        LabelTithelyStatus.Text = Strings.Tithely_SyncFailed;
                }
        }

        /// <summary>
        /// Visibility and Enabled are set together for each button. Scanning is also hidden for the
        /// public role even when update is allowed. The report and year-end buttons need only
        /// update or email-print access.
        /// </summary>
        private void ApplyPermissions()
        {
                // Rights are read again on every call, so a change in rights takes effect at the
                // next reload or selection change.
                var canUpdate = UserContext.CanUpdate("Offering");
                var publicRole = PcDisplayHost.IsPublicRole;
                // canViewSummary is true with update rights alone, or with EmailPrint access and
                // no update right. Only the report and year-end buttons use it.
                var canViewSummary = canUpdate || ScreenAccessRuntime.Has("Offering", ScreenAccessLevel.EmailPrint);

                ButtonScanEnvelope.Visible = canUpdate && !publicRole;
                ButtonScanEnvelope.Enabled = canUpdate && !publicRole;
                ButtonCash.Visible = canUpdate;
                ButtonCash.Enabled = canUpdate;
                ButtonLooseCash.Visible = canUpdate;
                ButtonLooseCash.Enabled = canUpdate;
                ButtonManageFunds.Visible = canUpdate;
                ButtonManageFunds.Enabled = canUpdate;
                ButtonImportTithely.Visible = canUpdate;
                ButtonImportTithely.Enabled = canUpdate;
                ButtonSyncTithely.Visible = canUpdate;
                // During a sync these three buttons stay visible but disabled, so the card layout
                // does not shift while the await runs.
                ButtonSyncTithely.Enabled = canUpdate && !_tithelySyncing;
                ButtonTithelyKeys.Visible = canUpdate;
                ButtonTithelyKeys.Enabled = canUpdate && !_tithelySyncing;
                ButtonTithelyReview.Visible = canUpdate;
                ButtonTithelyReview.Enabled = canUpdate && !_tithelySyncing;
                ButtonYearEnd.Visible = canViewSummary;
                ButtonYearEnd.Enabled = canViewSummary;
                ButtonGivingDrives.Visible = canUpdate;
                ButtonGivingDrives.Enabled = canUpdate;
                ButtonRemoveGift.Visible = canUpdate;
                // With MultiSelect off the count is 0 or 1, so Remove is enabled exactly when one
                // row is selected.
                ButtonRemoveGift.Enabled = canUpdate && GridGifts.SelectedRows.Count > 0;
                ButtonReport.Visible = canViewSummary;
                ButtonReport.Enabled = canViewSummary;
                // An empty text with update rights leaves the label blank. Without update rights
                // it explains why the buttons are missing.
                LabelOfferingAccess.Text = canUpdate
                        ? string.Empty
                        : "View only. Saving gifts and managing funds needs Offering update permission.";
        }

        /// <summary>
        /// Column order matters: the Remove handler reads the name at cell index 2 and the amount
        /// at index 4. Reordering these Adds breaks that handler.
        /// </summary>
        private void BuildGrid()
        {
                // Columns are added by hand below, so automatic generation is off to keep the grid
                // from adding its own.
                GridGifts.AutoGenerateColumns = false;
                GridGifts.AllowUserToAddRows = false;
                GridGifts.AllowUserToDeleteRows = false;
                GridGifts.AllowUserToResizeRows = false;
                // With MultiSelect off, SelectedRows holds at most one row, and the Remove handler
                // reads only index 0.
                GridGifts.MultiSelect = false;
                // Cells cannot be edited in place. Gifts change only through the child forms and
                // the Remove button, followed by a reload.
                GridGifts.ReadOnly = true;
                GridGifts.RowHeadersVisible = false;
                // Full-row selection is what fills SelectedRows, which both ApplyPermissions and
                // the Remove handler read.
                GridGifts.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                // Fill mode splits the width by FillWeight. The visible weights 16, 32, 20, 16, 16
                // and 16 total 116, so Name gets 32 of 116, a little over a quarter.
                GridGifts.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                GridGifts.Font = new Font("Segoe UI", 14F);
                GridGifts.RowTemplate.Height = 36;

                // The header is styled before the columns are rebuilt below.
                OfferingGridHeader.Apply(
                        GridGifts,
                        new Font("Segoe UI", 12F, FontStyle.Bold),
                        "Check #");

                // Clearing first makes the grid hold exactly these seven columns, with the hidden
                // GiftId at index 0.
                GridGifts.Columns.Clear();
                // GiftId is never shown, but it is the value the Remove handler passes to
                // DeleteGift.
                GridGifts.Columns.Add(HiddenColumn("GiftId"));
                GridGifts.Columns.Add(TextColumn("GiftType", "Type", 16));
                GridGifts.Columns.Add(TextColumn("GiverName", "Name", 32));
                GridGifts.Columns.Add(TextColumn("FundName", "Fund", 20));
                var amountColumn = TextColumn("Amount", "Amount", 16);
                // C2 only formats the display. The cell value stays the decimal from Reload, which
                // the Remove handler checks for.
                amountColumn.DefaultCellStyle.Format = "C2";
                amountColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                GridGifts.Columns.Add(amountColumn);
                GridGifts.Columns.Add(TextColumn("CheckNumber", "Check #", 16));
                // The First Gift column shows the marker text that Reload writes for first gifts
                // and an empty string for all others.
                GridGifts.Columns.Add(TextColumn("FirstGift", Strings.Get("FirstGift_Column"), 16));
        }

        /// <summary>
        /// The header text repeats the name, but it never appears because the column is not
        /// visible.
        /// </summary>
        private static DataGridViewTextBoxColumn HiddenColumn(string name)
        {
                var column = new DataGridViewTextBoxColumn
                {
                        Name = name,
                        HeaderText = name,
                        Visible = false
                };
                return column;
        }

        /// <summary>
        /// Every visible column is NotSortable, so header clicks cannot reorder rows, and they stay
        /// in the order GetGiftsForDate returns.
        /// </summary>
        private static DataGridViewTextBoxColumn TextColumn(string name, string header, float weight)
        {
                var column = new DataGridViewTextBoxColumn
                {
                        Name = name,
                        HeaderText = header,
                        FillWeight = weight,
                        SortMode = DataGridViewColumnSortMode.NotSortable
                };
                return column;
        }

        /// <summary>
        /// Hides this form while the child is open. The finally block always disposes the child and
        /// shows this form again, even if opening the child throws. The Show then triggers Reload
        /// through OnVisibleChanged.
        /// </summary>
        private void ShowChild(Form child)
        {
                Hide();
                try
                {
                        // The keyboard helper gets the child before it is shown.
                        PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(child);
                        OwnedDialog.ShowDialogInFront(this, child);
                }
                finally
                {
                        // The child is disposed before Show, so the Reload that Show triggers runs
                        // after the child's resources are released.
                        child.Dispose();
                        Show();
                }
        }

        private void DateTimePickerOffering_ValueChanged(object sender, EventArgs e)
        {
                if (_ready)
                {
                        Reload();
                }
        }

        /// <summary>
        /// Only the Remove button's Enabled state depends on the selection. The _ready check skips
        /// selection events raised while the constructor builds the grid.
        /// </summary>
        private void GridGifts_SelectionChanged(object sender, EventArgs e)
        {
                if (_ready)
                {
                        ApplyPermissions();
                }
        }

        private void ButtonScanEnvelope_Click(object sender, EventArgs e)
        {
                // The buttons are already hidden without permission, but the check is repeated at
                // click time because permissions may have changed since ApplyPermissions last ran.
                if (!RequireUpdate("scan and save an envelope"))
                {
                        return;
                }

                // The envelope button passes false to FormOfferingCheck, while the cash button
                // passes true to the same form, each with the picked date.
                ShowChild(new FormOfferingCheck(DateTimePickerOffering.Value.Date, false));
        }

        private void ButtonCash_Click(object sender, EventArgs e)
        {
                if (!RequireUpdate("save cash"))
                {
                        return;
                }

                ShowChild(new FormOfferingCheck(DateTimePickerOffering.Value.Date, true));
        }

        private void ButtonLooseCash_Click(object sender, EventArgs e)
        {
                if (!RequireUpdate("save loose cash"))
                {
                        return;
                }

                // Loose cash opens a different form, FormOfferingCash, with the picked date and
                // true.
                ShowChild(new FormOfferingCash(DateTimePickerOffering.Value.Date, true));
        }

        private void ButtonManageFunds_Click(object sender, EventArgs e)
        {
                if (!RequireUpdate("manage funds"))
                {
                        return;
                }

                // The funds screen takes no date. Any fund changes show up through the reload when
                // this form is shown again.
                ShowChild(new FormOfferingFunds());
        }

        private void ButtonImportTithely_Click(object sender, EventArgs e)
        {
                if (!RequireUpdate("import Tithely gifts"))
                {
                        return;
                }

                ShowChild(new FormTithelyImport());
        }

        private async void ButtonSyncTithely_Click(object sender, EventArgs e)
        {
                if (!RequireUpdate("sync Tithe.ly gifts"))
                {
                        return;
                }

                // Guards against a second click arriving before the button is disabled.
                if (_tithelySyncing)
                {
                        return;
                }

                // The flag is set before the await, so a click that arrives while the sync runs
                // returns at the check above.
                _tithelySyncing = true;
                // Disables the sync, keys and review buttons for the length of the await.
                ApplyPermissions();
                try
                {
                        // ConfigureAwait(true) resumes on the UI thread, which the dialog and the
                        // control updates below require.
                        var result = await TithelySyncService.SyncNowAsync(CancellationToken.None)
                                .ConfigureAwait(true);
                        // The icon follows result.Ok, so a failure the service reports shows a
                        // warning with its own message, without going through the catch.
                        OwnedDialog.ShowMessage(
                                this,
                                result.Message,
                                Strings.Offering_CardTithely_Title,
                                MessageBoxButtons.OK,
                                result.Ok ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                }
                catch (Exception ex)
                {
                        // An exception is logged with its details, but the user sees only the
                        // generic failed text.
                        SimpleFileLogger.LogError("Tithe.ly sync failed", ex);
                        OwnedDialog.ShowMessage(
                                this,
                                Strings.Tithely_SyncFailed,
                                Strings.Offering_CardTithely_Title,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                }
                finally
                {
                        // Clearing the flag before Reload lets the ApplyPermissions inside Reload
                        // enable the buttons again. Reload runs on success, on a reported failure
                        // and on an exception.
                        _tithelySyncing = false;
                        Reload();
                }
        }

        private void ButtonTithelyKeys_Click(object sender, EventArgs e)
        {
                if (!RequireUpdate("save Tithe.ly API keys"))
                {
                        return;
                }

                ShowChild(new FormTithelyKeys());
        }

        private void ButtonTithelyReview_Click(object sender, EventArgs e)
        {
                if (!RequireUpdate("review unmatched Tithe.ly gifts"))
                {
                        return;
                }

                ShowChild(new FormTithelyUnmatched());
        }

        private void AddQrCardButton()
        {
                // Bounds are relative to the bottom bar. At x 16 and 200 wide, the button ends at
                // 216, well left of help at 832 and close at 964.
                var button = new RockPillButton
                {
                        Name = "ButtonQrCards",
                        Text = Strings.Get("CardDesign_Open_Text"),
                        Bounds = new Rectangle(16, 12, 200, 48),
                        CenterText = true,
                        IsLight = true,
                        Font = new Font("Segoe UI Semibold", 15F),
                        ForeColor = RockTheme.Header
                };
                // While a screenshot session is open, the cards open in the sample window instead
                // of as a modal child.
                button.Click += (_, _) =>
                {
                        if (FormManualScreenshotCapture.IsSessionOpen)
                        {
                                ShowForPicture(() => new FormPrintableCards("offering"), "QR cards");
                                return;
                        }

                        ShowChild(new FormPrintableCards("offering"));
                };
                // The tooltip comes from a resource key. The false argument is passed as it
                // stands.
                LorleVelToolTips.Set(button, "Offering_ButtonQrCards_ToolTip", false);
                // The button goes on the bottom bar, not PanelBody, so it stays with help and
                // close whatever the body shows.
                RockBottomBar.Controls.Add(button);
        }

        private void ButtonGivingDrives_Click(object sender, EventArgs e)
        {
                // An open screenshot session skips the access check so the screen can be pictured
                // without the permission.
                if (!FormManualScreenshotCapture.IsSessionOpen
                    && !UserContext.CanAccess("Offering"))
                {
                        // RequireAccess is called only after CanAccess has failed, to show the
                        // denial, and the handler returns afterward.
                        UserContext.RequireAccess("Offering");
                        return;
                }

                // The session flag is checked again to choose the picture path. Without a session,
                // reaching this point means the access check passed.
                if (FormManualScreenshotCapture.IsSessionOpen)
                {
                        ShowForPicture(() => new FormGivingDrives(), "Giving drives");
                        return;
                }

                ShowChild(new FormGivingDrives());
        }

        private void ButtonYearEnd_Click(object sender, EventArgs e)
        {
                if (!FormManualScreenshotCapture.IsSessionOpen
                    && !UserContext.CanAccess("Offering"))
                {
                        // Like giving drives, year-end skips the access check while a screenshot
                        // session is open.
                        UserContext.RequireAccess("Offering");
                        return;
                }

                if (FormManualScreenshotCapture.IsSessionOpen)
                {
                        ShowForPicture(() => new FormGivingStatements(), "Year-end giving statements");
                        return;
                }

                ShowChild(new FormGivingStatements());
        }

        /// <summary>
        /// Any failure while creating or showing the form is logged only, so a picture session
        /// keeps going.
        /// </summary>
        private void ShowForPicture(Func<Form> create, string what)
        {
                try
                {
                        // create runs inside the try, so a constructor that throws is logged the
                        // same way as a failure in Show.
                        ScreenshotSampleWindow.Show(create(), this);
                }
                catch (Exception ex)
                {
                        SimpleFileLogger.LogError(what + " did not open for the picture.", ex);
                }
        }

        private void ButtonReport_Click(object sender, EventArgs e)
        {
                // Unlike giving drives and year-end, the report has no screenshot-session bypass
                // and always needs Offering access.
                if (!UserContext.CanAccess("Offering"))
                {
                        UserContext.RequireAccess("Offering");
                        return;
                }

                // The date is read once and used for the query, the PDF and both names, so they
                // always match.
                var date = DateTimePickerOffering.Value.Date;
                // Gifts are queried again instead of being taken from the grid, so the report uses
                // the database at click time, including gifts with skipped statuses.
                var gifts = OfferingDatabase.Instance.GetGiftsForDate(date);
                // With no gifts for the date, printing goes ahead only if the user answers
                // "Print". Any other answer, including an empty one, cancels.
                if (gifts.Count == 0)
                {
                        var answer = PrineZoMain.Instance.PromptForResponse(
                                "Offering Report",
                                "No gifts are saved for this date. Print an empty sheet?",
                                "Print",
                                false,
                                string.Empty,
                                "Cancel",
                                false,
                                "",
                                false);
                        if (!string.Equals(answer, "Print", StringComparison.OrdinalIgnoreCase))
                        {
                                return;
                        }
                }

                try
                {
                        // The fund breakdown follows the toggle, which starts checked.
                        var pdf = OfferingReport.BuildPdf(date, gifts, CheckBoxBreakDownByFund.Checked);
                        // The title uses the culture's month name through "MMMM d, yyyy", while
                        // the file name uses the invariant "yyyy-MM-dd" so it looks the same in
                        // every culture.
                        OfferingPrint.Offer(
                                this,
                                pdf,
                                "Offering " + date.ToString("MMMM d, yyyy", System.Globalization.CultureInfo.CurrentCulture),
                                "Offering-" + date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ".pdf");
                }
                catch (Exception ex)
                {
                        // A failure in BuildPdf or OfferingPrint.Offer is logged, and the user
                        // sees a fixed warning without the exception details.
                        SimpleFileLogger.LogError("Offering report failed", ex);
                        OwnedDialog.ShowMessage(this, "The offering report could not be created.", "Offering", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
        }

        private void ButtonRemoveGift_Click(object sender, EventArgs e)
        {
                if (!RequireUpdate("remove a gift"))
                {
                        return;
                }

                // The button is normally disabled with no selection. This return covers a click
                // that arrives after the selection was cleared.
                if (GridGifts.SelectedRows.Count == 0)
                {
                        return;
                }

                var row = GridGifts.SelectedRows[0];
                // The name and amount are read only to build the confirmation text. The gift is
                // deleted by the hidden GiftId cell.
                var name = Convert.ToString(row.Cells[2].Value, System.Globalization.CultureInfo.CurrentCulture) ?? string.Empty;
                // The raw cell value is a decimal when filled by Reload. Otherwise the formatted
                // text is used.
                var amount = row.Cells[4].Value is decimal money
                        ? money.ToString("C", System.Globalization.CultureInfo.CurrentCulture)
                        : Convert.ToString(row.Cells[4].FormattedValue, System.Globalization.CultureInfo.CurrentCulture) ?? string.Empty;
                // Each part is trimmed and the joined text is trimmed again, so an empty name with
                // an amount of 25.00 gives just the formatted amount, with no leading space.
                var giver = (name.Trim() + " " + amount.Trim()).Trim();
                // DeleteConfirmText.Ask builds the question from the giver text, with null as its
                // second argument.
                var answer = PrineZoMain.Instance.PromptForResponse(
                        "Remove Gift",
                        DeleteConfirmText.Ask(giver, null),
                        "Remove",
                        false,
                        string.Empty,
                        "Cancel",
                        false,
                        "",
                        false);
                if (!string.Equals(answer, "Remove", StringComparison.OrdinalIgnoreCase))
                {
                        return;
                }

                // The row is read again after the prompt. MultiSelect is off, so index 0 is the
                // only selected row.
                var giftId = Convert.ToInt32(GridGifts.SelectedRows[0].Cells["GiftId"].Value);
                // On failure the grid is left as it is and the database's message is shown.
                if (!OfferingDatabase.Instance.DeleteGift(giftId, out var error))
                {
                        OwnedDialog.ShowMessage(this, error, "Offering", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                }

                // After a successful delete, the grid and totals are rebuilt from the database
                // rather than the row being removed in place.
                Reload();
        }

        private void ButtonOfferingHelp_Click(object sender, EventArgs e)
        {
                // Help opens for the "Offering" topic with this form as owner, without hiding this
                // form.
                global::PrineZo.HelpForms.FormOfferingHelp.Show(this, "Offering");
        }

        private void ButtonOfferingClose_Click(object sender, EventArgs e)
        {
                // Hiding rather than closing keeps the shared Instance usable, the same as a user
                // close that OnFormClosing turns into Hide.
                Hide();
        }

        /// <summary>
        /// Shows the access-denied prompt itself, so callers only need to return when this gives
        /// false.
        /// </summary>
        private static bool RequireUpdate(string action)
        {
                if (UserContext.CanUpdate("Offering"))
                {
                        return true;
                }

                // The prompt text is built from the action phrase: "remove a gift" gives "You do
                // not have permission to remove a gift."
                PrineZoMain.Instance.PromptForResponse("Access Denied", "You do not have permission to " + action + ".", "OK", false, "", "", false, "", false);
                return false;
        }

        /// <summary>
        /// components is disposed only when it was created. The base call then disposes the form
        /// and the controls it holds.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
                if (disposing && components != null)
                {
                        components.Dispose();
                }

                base.Dispose(disposing);
        }

        /// <summary>
        /// Controls are placed in pixel coordinates on a 96 DPI design base and scaled in Dpi mode.
        /// BeginInit and EndInit on the grid, and SuspendLayout and ResumeLayout on the panels,
        /// bracket the setup so layout is not recomputed for each property. Event handlers are
        /// attached here, so they exist before the constructor sets the picker date.
        /// </summary>
        private void InitializeComponent()
        {
                RockBottomBar = new RockBottomBar();
                LabelOfferingTitle =
                        new Label();
                LabelOfferingDate =
                        new Label();
                DateTimePickerOffering =
                        new DateTimePicker();
                LabelOfferingAccess =
                        new Label();
                ButtonScanEnvelope =
                        new RockPillButton();
                ButtonCash =
                        new RockPillButton();
                ButtonLooseCash =
                        new RockPillButton();
                ButtonManageFunds =
                        new RockPillButton();
                ButtonReport =
                        new RockPillButton();
                ButtonImportTithely =
                        new RockPillButton();
                ButtonYearEnd =
                        new RockPillButton();
                ButtonGivingDrives =
                        new RockPillButton();
                CardTithely =
                        new RockCardPanel();
                LabelTithelyStatus =
                        new Label();
                ButtonSyncTithely =
                        new RockPillButton();
                ButtonTithelyKeys =
                        new RockPillButton();
                ButtonTithelyReview =
                        new RockPillButton();
                CheckBoxBreakDownByFund =
                        new RockToggle();
                GridGifts =
                        new DataGridView();
                LabelTotalChecks =
                        new Label();
                LabelTotalCash =
                        new Label();
                LabelTotalTithely =
                        new Label();
                LabelTotalGrand =
                        new Label();
                ButtonRemoveGift =
                        new RockPillButton();
                ButtonOfferingHelp =
                        new RockPillButton();
                ButtonOfferingClose =
                        new RockPillButton();
                ((ISupportInitialize)
                        GridGifts).BeginInit();
                SuspendLayout();
                LabelOfferingTitle.Font =
                        new Font("Segoe UI",
                                28F, FontStyle.Bold);
                LabelOfferingTitle.Location =
                        new Point(24,
                                12);
                LabelOfferingTitle.Name = "LabelOfferingTitle";
                LabelOfferingTitle.Visible = false;
                LabelOfferingTitle.Size =
                        new Size(500,
                                48);
                LabelOfferingTitle.Text = Strings.Offering_LabelOfferingTitle_Text;
                LabelOfferingDate.Font =
                        new Font("Segoe UI",
                                16F);
                LabelOfferingDate.Location =
                        new Point(24,
                                16);
                LabelOfferingDate.Name = "LabelOfferingDate";
                LabelOfferingDate.Size =
                        new Size(70,
                                32);
                LabelOfferingDate.Text = Strings.Offering_LabelOfferingDate_Text;
                DateTimePickerOffering.Font =
                        new Font("Segoe UI",
                                16F);
                DateTimePickerOffering.Format =
                        DateTimePickerFormat.Long;
                DateTimePickerOffering.Location =
                        new Point(100,
                                12);
                DateTimePickerOffering.Name = "DateTimePickerOffering";
                DateTimePickerOffering.Size =
                        new Size(404,
                                36);
                DateTimePickerOffering.ValueChanged +=
                        DateTimePickerOffering_ValueChanged;
                LabelOfferingAccess.Font =
                        new Font("Segoe UI",
                                12F);
                LabelOfferingAccess.Location =
                        new Point(516,
                                16);
                LabelOfferingAccess.Name = "LabelOfferingAccess";
                LabelOfferingAccess.Size =
                        new Size(634,
                                32);
                ConfigureActionButton(
                        ButtonScanEnvelope,
                        "Scan Check | Envelope",
                        16,
                        ButtonGreen);
                ButtonScanEnvelope.Size =
                        new Size(280,
                                48);
                ButtonScanEnvelope.Click +=
                        ButtonScanEnvelope_Click;
                ConfigureActionButton(
                        ButtonCash,
                        "Cash",
                        308,
                        ButtonAqua);
                ButtonCash.Click +=
                        ButtonCash_Click;
                ConfigureActionButton(
                        ButtonLooseCash,
                        "Loose Cash",
                        520,
                        ButtonOrange);
                ButtonLooseCash.Click +=
                        ButtonLooseCash_Click;
                ConfigureActionButton(
                        ButtonManageFunds,
                        "Manage Funds",
                        732,
                        ButtonPurple);
                ButtonManageFunds.Click +=
                        ButtonManageFunds_Click;
                ConfigureActionButton(
                        ButtonReport,
                        "Report",
                        944,
                        ButtonRed);
                ButtonReport.Click +=
                        ButtonReport_Click;
                ConfigureUtilityButton(
                        ButtonImportTithely,
                        "Import Tithely",
                        460,
                        ButtonGreen);
                ButtonImportTithely.Click +=
                        ButtonImportTithely_Click;
                ConfigureUtilityButton(
                        ButtonYearEnd,
                        "Year-End",
                        730,
                        ButtonPurple);
                ButtonYearEnd.Click +=
                        ButtonYearEnd_Click;
                ConfigureUtilityButton(
                        ButtonGivingDrives,
                        Strings.Get("GivingDrives_OfferingButton_Text"),
                        960,
                        ButtonPurple);
                ButtonGivingDrives.Name = "ButtonGivingDrives";
                ButtonGivingDrives.Size =
                        new Size(196,
                                48);
                ButtonGivingDrives.Click +=
                        ButtonGivingDrives_Click;
                CheckBoxBreakDownByFund.Checked =
                        true;
                CheckBoxBreakDownByFund.CheckState =
                        CheckState.Checked;
                CheckBoxBreakDownByFund.Font =
                        new Font("Segoe UI Semibold",
                                16F,
                                FontStyle.Regular,
                                GraphicsUnit.Point, 0);
                CheckBoxBreakDownByFund.Location =
                        new Point(24,
                                124);
                CheckBoxBreakDownByFund.Name = "CheckBoxBreakDownByFund";
                CheckBoxBreakDownByFund.Size =
                        new Size(420,
                                56);
                CheckBoxBreakDownByFund.Text = Strings.Offering_CheckBoxBreakDownByFund_Text;
                GridGifts.ColumnHeadersHeightSizeMode =
                        DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                GridGifts.ColumnHeadersHeight =
                        44;
                GridGifts.EnableHeadersVisualStyles =
                        false;
                GridGifts.Location =
                        new Point(24,
                                196);
                GridGifts.Name = "GridGifts";
                GridGifts.BackgroundColor =
                        RockTheme.Page;
                GridGifts.Size =
                        new Size(1132,
                                248);
                GridGifts.TabIndex =
                        10;
                GridGifts.SelectionChanged +=
                        GridGifts_SelectionChanged;
                LabelTotalChecks.Font =
                        new Font("Segoe UI",
                                14F, FontStyle.Bold);
                LabelTotalChecks.Location =
                        new Point(24,
                                452);
                LabelTotalChecks.Name = "LabelTotalChecks";
                LabelTotalChecks.Size =
                        new Size(200,
                                32);
                LabelTotalChecks.Text = Strings.Offering_LabelTotalChecks_Text;
                LabelTotalCash.Font =
                        new Font("Segoe UI",
                                14F, FontStyle.Bold);
                LabelTotalCash.Location =
                        new Point(230,
                                452);
                LabelTotalCash.Name = "LabelTotalCash";
                LabelTotalCash.Size =
                        new Size(190,
                                32);
                LabelTotalCash.Text = Strings.Offering_LabelTotalCash_Text;
                LabelTotalTithely.Font =
                        new Font("Segoe UI",
                                14F, FontStyle.Bold);
                LabelTotalTithely.Location =
                        new Point(430,
                                452);
                LabelTotalTithely.Name = "LabelTotalTithely";
                LabelTotalTithely.Size =
                        new Size(230,
                                32);
                LabelTotalTithely.Text = Strings.Offering_LabelTotalTithely_Text;
                LabelTotalGrand.Font =
                        new Font("Segoe UI",
                                14F, FontStyle.Bold);
                LabelTotalGrand.Location =
                        new Point(670,
                                452);
                LabelTotalGrand.Name = "LabelTotalGrand";
                LabelTotalGrand.Size =
                        new Size(210,
                                32);
                LabelTotalGrand.Text = Strings.Offering_LabelTotalGrand_Text;
                ButtonRemoveGift.BackColor =
                        Color.WhiteSmoke;
                ButtonRemoveGift.FlatStyle =
                        FlatStyle.Popup;
                ButtonRemoveGift.Font =
                        new Font("Segoe UI Semibold",
                                15F, FontStyle.Regular,
                                GraphicsUnit.Point, 0);
                ButtonRemoveGift.ForeColor =
                        Color.White;
                ButtonRemoveGift.Location =
                        new Point(888,
                                446);
                ButtonRemoveGift.Name = "ButtonRemoveGift";
                ButtonRemoveGift.CenterText = true;
                ButtonRemoveGift.IsDanger = true;
                ButtonRemoveGift.ForeColor = RockTheme.Danger;
                ButtonRemoveGift.Size =
                        new Size(220,
                                48);
                ButtonRemoveGift.Text = Strings.Offering_ButtonRemoveGift_Text;
                ButtonRemoveGift.UseVisualStyleBackColor =
                        false;
                ButtonRemoveGift.Click +=
                        ButtonRemoveGift_Click;
                CardTithely.BackColor =
                        RockTheme.Card;
                CardTithely.Controls.Add(LabelTithelyStatus);
                CardTithely.Controls.Add(ButtonSyncTithely);
                CardTithely.Controls.Add(ButtonTithelyKeys);
                CardTithely.Controls.Add(ButtonTithelyReview);
                CardTithely.Location =
                        new Point(24,
                                508);
                CardTithely.Name = "CardTithely";
                CardTithely.Size =
                        new Size(1132,
                                210);
                CardTithely.TabIndex =
                        20;
                CardTithely.Title = Strings.Offering_CardTithely_Title;
                LabelTithelyStatus.Font =
                        new Font("Segoe UI",
                                12F);
                LabelTithelyStatus.ForeColor =
                        RockTheme.Label;
                LabelTithelyStatus.Location =
                        new Point(16,
                                56);
                LabelTithelyStatus.Name = "LabelTithelyStatus";
                LabelTithelyStatus.Size =
                        new Size(1100,
                                48);
                LabelTithelyStatus.Text = Strings.Tithely_StatusNever;
                ButtonSyncTithely.CenterText =
                        true;
                ButtonSyncTithely.FlatStyle =
                        FlatStyle.Flat;
                ButtonSyncTithely.Font =
                        new Font("Segoe UI Semibold",
                                15F, FontStyle.Regular,
                                GraphicsUnit.Point, 0);
                ButtonSyncTithely.ForeColor =
                        Color.White;
                ButtonSyncTithely.IsPrimary =
                        true;
                ButtonSyncTithely.Location =
                        new Point(16,
                                116);
                ButtonSyncTithely.Name = "ButtonSyncTithely";
                ButtonSyncTithely.Size =
                        new Size(300,
                                48);
                ButtonSyncTithely.Text = Strings.Offering_ButtonSyncTithely_Text;
                ButtonSyncTithely.UseVisualStyleBackColor =
                        false;
                ButtonSyncTithely.Click +=
                        ButtonSyncTithely_Click;
                ButtonTithelyKeys.CenterText =
                        true;
                ButtonTithelyKeys.FlatStyle =
                        FlatStyle.Flat;
                ButtonTithelyKeys.Font =
                        new Font("Segoe UI Semibold",
                                15F, FontStyle.Regular,
                                GraphicsUnit.Point, 0);
                ButtonTithelyKeys.ForeColor =
                        RockTheme.Header;
                ButtonTithelyKeys.IsLight =
                        true;
                ButtonTithelyKeys.Location =
                        new Point(332,
                                116);
                ButtonTithelyKeys.Name = "ButtonTithelyKeys";
                ButtonTithelyKeys.Size =
                        new Size(260,
                                48);
                ButtonTithelyKeys.Text = Strings.Offering_ButtonTithelyKeys_Text;
                ButtonTithelyKeys.UseVisualStyleBackColor =
                        false;
                ButtonTithelyKeys.Click +=
                        ButtonTithelyKeys_Click;
                ButtonTithelyReview.CenterText =
                        true;
                ButtonTithelyReview.FlatStyle =
                        FlatStyle.Flat;
                ButtonTithelyReview.Font =
                        new Font("Segoe UI Semibold",
                                15F, FontStyle.Regular,
                                GraphicsUnit.Point, 0);
                ButtonTithelyReview.ForeColor =
                        RockTheme.Header;
                ButtonTithelyReview.IsLight =
                        true;
                ButtonTithelyReview.Location =
                        new Point(608,
                                116);
                ButtonTithelyReview.Name = "ButtonTithelyReview";
                ButtonTithelyReview.Size =
                        new Size(400,
                                48);
                ButtonTithelyReview.Text = Strings.Offering_ButtonTithelyReview_Text;
                ButtonTithelyReview.UseVisualStyleBackColor =
                        false;
                ButtonTithelyReview.Click +=
                        ButtonTithelyReview_Click;
                ButtonOfferingHelp.BackColor =
                        Color.WhiteSmoke;
                ButtonOfferingHelp.FlatStyle =
                        FlatStyle.Flat;
                ButtonOfferingHelp.Location =
                        new Point(832,
                                12);
                ButtonOfferingHelp.Name = "ButtonOfferingHelp";
                ButtonOfferingHelp.CenterText =
                        true;
                ButtonOfferingHelp.IsDanger =
                        true;
                ButtonOfferingHelp.ForeColor =
                        RockTheme.Danger;
                ButtonOfferingHelp.AccessibleName = Strings.Offering_ButtonOfferingHelp_AccessibleName;
                ButtonOfferingHelp.TabStop =
                        false;
                ButtonOfferingHelp.Text = Strings.Offering_ButtonOfferingHelp_Text;
                ButtonOfferingHelp.Font =
                        new Font("Segoe UI Semibold",
                                15F, FontStyle.Regular,
                                GraphicsUnit.Point, 0);
                ButtonOfferingHelp.Size =
                        new Size(120,
                                48);
                ButtonOfferingHelp.UseVisualStyleBackColor =
                        false;
                ButtonOfferingHelp.Click +=
                        ButtonOfferingHelp_Click;
                ButtonOfferingClose.BackColor =
                        Color.WhiteSmoke;
                ButtonOfferingClose.FlatStyle =
                        FlatStyle.Popup;
                ButtonOfferingClose.Font =
                        new Font("Segoe UI Semibold",
                                15F, FontStyle.Regular,
                                GraphicsUnit.Point, 0);
                ButtonOfferingClose.ForeColor =
                        Color.White;
                ButtonOfferingClose.Location =
                        new Point(964,
                                12);
                ButtonOfferingClose.Name = "ButtonOfferingClose";
                ButtonOfferingClose.CenterText =
                        true;
                ButtonOfferingClose.IsLight =
                        true;
                ButtonOfferingClose.ForeColor =
                        RockTheme.Header;
                ButtonOfferingClose.Size = new Size(200, 48);
                ButtonOfferingClose.Text = Strings.Offering_ButtonOfferingClose_Text;
                ButtonOfferingClose.UseVisualStyleBackColor =
                        false;
                ButtonOfferingClose.Click +=
                        ButtonOfferingClose_Click;
                RockHeaderBar = new RockHeaderBar();
                LabelBrand = new Label();
                LabelPageTitle = new Label();
                PanelBody = new Panel();
                RockHeaderBar.SuspendLayout();
                PanelBody.SuspendLayout();
                RockBottomBar.SuspendLayout();
                RockHeaderBar.BackColor = RockTheme.Header;
                RockHeaderBar.Controls.Add(LabelBrand);
                RockHeaderBar.Controls.Add(LabelPageTitle);
                RockHeaderBar.Dock = DockStyle.Top;
                RockHeaderBar.ForeColor = RockTheme.HeaderText;
                RockHeaderBar.Location = Point.Empty;
                RockHeaderBar.Name = "RockHeaderBar";
                RockHeaderBar.Size = new Size(1180, 64);
                RockHeaderBar.TabIndex = 0;
                LabelBrand.BackColor = RockTheme.Header;
                LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
                LabelBrand.ForeColor = RockTheme.HeaderText;
                LabelBrand.Location = new Point(20, 16);
                LabelBrand.Name = "LabelBrand";
                LabelBrand.Size = new Size(220, 32);
                LabelBrand.TabIndex = 0;
                LabelBrand.Text = Strings.Offering_LabelBrand_Text;
                LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
                LabelPageTitle.BackColor = RockTheme.Header;
                LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
                LabelPageTitle.ForeColor = RockTheme.HeaderText;
                LabelPageTitle.Location = new Point(250, 14);
                LabelPageTitle.Name = "LabelPageTitle";
                LabelPageTitle.Size = new Size(910, 36);
                LabelPageTitle.TabIndex = 1;
                LabelPageTitle.Text = Strings.Offering_LabelPageTitle_Text;
                LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
                PanelBody.BackColor = RockTheme.Page;
                PanelBody.Dock = DockStyle.Fill;
                PanelBody.Location = new Point(0, 64);
                PanelBody.Name = "PanelBody";
                PanelBody.Size = new Size(1180, 738);
                PanelBody.TabIndex = 1;
                RockBottomBar.BackColor = RockTheme.Header;
                RockBottomBar.Dock = DockStyle.Bottom;
                RockBottomBar.ForeColor = RockTheme.HeaderText;
                RockBottomBar.Location = new Point(0, 802);
                RockBottomBar.Name = "RockBottomBar";
                RockBottomBar.Controls.Add(ButtonOfferingClose);
                RockBottomBar.Controls.Add(ButtonOfferingHelp);
                RockBottomBar.Size = new Size(1180, 72);
                RockBottomBar.TabIndex = 2;
                AutoScaleDimensions =
                        new SizeF(96F, 96F);
                AutoScaleMode =
                        AutoScaleMode.Dpi;
                BackColor =
                        RockTheme.Page;
                ClientSize =
                        new Size(1180,
                                874);
                FormBorderStyle =
                        FormBorderStyle.FixedDialog;
                ShowIcon = false;
                MaximizeBox = false;
                MinimizeBox = false;
                StartPosition =
                        FormStartPosition.CenterScreen;
                TopMost =
                        true;
                PanelBody.Controls.Add(LabelOfferingTitle);
                PanelBody.Controls.Add(
                        LabelOfferingDate);
                PanelBody.Controls.Add(
                        DateTimePickerOffering);
                PanelBody.Controls.Add(
                        LabelOfferingAccess);
                PanelBody.Controls.Add(
                        ButtonScanEnvelope);
                PanelBody.Controls.Add(
                        ButtonCash);
                PanelBody.Controls.Add(
                        ButtonLooseCash);
                PanelBody.Controls.Add(
                        ButtonManageFunds);
                PanelBody.Controls.Add(
                        ButtonReport);
                PanelBody.Controls.Add(
                        ButtonImportTithely);
                PanelBody.Controls.Add(
                        ButtonYearEnd);
                PanelBody.Controls.Add(
                        ButtonGivingDrives);
                PanelBody.Controls.Add(
                        CheckBoxBreakDownByFund);
                PanelBody.Controls.Add(
                        GridGifts);
                PanelBody.Controls.Add(
                        LabelTotalChecks);
                PanelBody.Controls.Add(
                        LabelTotalCash);
                PanelBody.Controls.Add(
                        LabelTotalTithely);
                PanelBody.Controls.Add(
                        LabelTotalGrand);
                PanelBody.Controls.Add(
                        ButtonRemoveGift);
                PanelBody.Controls.Add(CardTithely);
                Controls.Add(PanelBody);
                Controls.Add(RockBottomBar);
                Controls.Add(RockHeaderBar);
                ActiveControl = DateTimePickerOffering;
                Name = "FormOffering";
                Text = Strings.Offering_Form_Text;
                ((ISupportInitialize)
                        GridGifts).EndInit();
                RockHeaderBar.ResumeLayout(false);
                PanelBody.ResumeLayout(false);
                RockBottomBar.ResumeLayout(false);
                PanelBody.PerformLayout();
                ResumeLayout(false);
        }

        /// <summary>
        /// Only green gets the primary style with white text. Every other color value produces the
        /// same light style. The left positions step by the width plus a 12 gap: 16 plus the 280
        /// scan button plus 12 gives 308, and 308 plus 200 plus 12 gives 520.
        /// </summary>
        private static void ConfigureActionButton(RockPillButton button, string text, int left, int color)
        {
                button.BackColor = Color.WhiteSmoke;
                button.FlatStyle = FlatStyle.Popup;
                button.Font = new Font("Segoe UI Semibold",
                        15F, FontStyle.Regular,
                        GraphicsUnit.Point, 0);
                // Every action button sits at y 64, the row below the date picker at y 12.
                button.Location = new Point(left, 64);
                // 200 is the default width. The scan button is widened to 280 afterward, which is
                // why Cash starts at 308 and not 228.
                button.Size = new Size(200, 48);
                button.Text = text;
                button.CenterText = true;
                button.IsPrimary = color == ButtonGreen;
                button.IsLight = color != ButtonGreen;
                button.ForeColor = color == ButtonGreen ? Color.White : RockTheme.Header;
                button.UseVisualStyleBackColor = false;
        }

        /// <summary>
        /// Utility buttons always use the light style, whatever color is passed, and sit on the
        /// second row at y 128.
        /// </summary>
        private static void ConfigureUtilityButton(RockPillButton button, string text, int left, int color)
        {
                button.BackColor = Color.WhiteSmoke;
                button.FlatStyle = FlatStyle.Popup;
                button.Font = new Font("Segoe UI Semibold",
                        15F, FontStyle.Regular,
                        GraphicsUnit.Point, 0);
                // At y 128 with height 48 these buttons end at 176, above the grid at y 196.
                button.Location = new Point(left, 128);
                // Import at 460 ends at 680, past the toggle's right edge at 444. Year-End at 730
                // ends at 950, and giving drives at 960 is narrowed to 196 afterward.
                button.Size = new Size(220, 48);
                button.Text = text;
                button.CenterText = true;
                button.IsLight = true;
                button.ForeColor = RockTheme.Header;
                button.UseVisualStyleBackColor = false;
        }

        private const int ButtonGreen =
                0;

        private const int ButtonAqua =
                1;

        private const int ButtonOrange =
                2;

        private const int ButtonPurple =
                3;

        /// <summary>
        /// ButtonRed is passed only for the Report button.
        /// </summary>
        private const int ButtonRed =
                4;

        private Label LabelOfferingTitle;

        private Label LabelOfferingDate;

        private DateTimePicker DateTimePickerOffering;

        private Label LabelOfferingAccess;

        private RockPillButton ButtonScanEnvelope;

        private RockPillButton ButtonCash;

        private RockPillButton ButtonLooseCash;

        private RockPillButton ButtonManageFunds;

        private RockPillButton ButtonReport;

        private RockPillButton ButtonImportTithely;

        private RockPillButton ButtonYearEnd;

        private RockPillButton ButtonGivingDrives;

        /// <summary>
        /// Declared as CheckBox, while InitializeComponent assigns a RockToggle. The report handler
        /// reads Checked from it.
        /// </summary>
        private CheckBox CheckBoxBreakDownByFund;

        /// <summary>
        /// The grid's rows are rebuilt only by Reload. Its columns are set once by BuildGrid.
        /// </summary>
        private DataGridView GridGifts;

        private Label LabelTotalChecks;

        private Label LabelTotalCash;

        private Label LabelTotalTithely;

        private Label LabelTotalGrand;

        private RockPillButton ButtonRemoveGift;

        private RockCardPanel CardTithely;

        private Label LabelTithelyStatus;

        private RockPillButton ButtonSyncTithely;

        private RockPillButton ButtonTithelyKeys;

        private RockPillButton ButtonTithelyReview;

        private RockPillButton ButtonOfferingHelp;

        private RockPillButton ButtonOfferingClose;

        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        /// <summary>
        /// PanelBody is added before the two bars, so the Fill panel takes only the space that the
        /// Top header and Bottom bar leave.
        /// </summary>
        private Panel PanelBody;
        private RockBottomBar RockBottomBar;
        /// <summary>
        /// Checked for null in Dispose before it is disposed.
        /// </summary>
        private IContainer components;
}
