/*
 * Lists expense reimbursement requests for a date range and account filter, and can switch to a
 * budget workspace hosted in the same body panel. The constructor builds the grid, hosts the
 * hidden workspace and sets a one-month default range. Each time the form becomes visible, Reload
 * rebuilds the access text, the account list and the request rows, and ApplySelection then sets
 * each button's state from permission, ownership and the selected request's status. The _ready and
 * _loading flags keep change events raised during construction or code-driven filter updates from
 * querying the database. The _switchingView flag does the same for the view toggles when they are
 * set in code. A user close only hides the single shared instance, so it can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PrineZo.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;

namespace PrineZo
{
    public partial class FormExpenses : Form
    {
        #region State

        /// <summary>
        /// Created once when the class is first used and handed out through Instance; OnFormClosing
        /// hides rather than disposes it, so this one object is reused for the life of the program.
        /// </summary>
        private static readonly FormExpenses _instance = new FormExpenses();

        public static FormExpenses Instance => _instance;

        /// <summary>
        /// Combo entry pairing an account id with the text shown for it; the combo displays
        /// ToString, so Caption is what the user sees, and id 0 is reserved for the "All accounts"
        /// entry.
        /// </summary>
        private sealed class AccountFilterItem
        {
            public int AccountId { get; }
            public string Caption { get; }

            public AccountFilterItem(int accountId, string caption)
            {
                AccountId = accountId;
                // A null caption becomes empty so ToString never hands the combo a null.
                Caption = caption ?? string.Empty;
            }

            public override string ToString()
            {
                return Caption;
            }
        }

        /// <summary>
        /// Stays false until the constructor's last step, so the ValueChanged events fired by
        /// setting the default dates, and any early visibility change, do not reload before the
        /// form is fully built.
        /// </summary>
        private bool _ready;
        /// <summary>
        /// True while pickers or the account combo are set from code; the change handlers check it
        /// so one batch of updates causes a single ReloadRequests instead of one per changed
        /// control.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Raised while the toggle pair is set from code, so their CheckedChanged handlers return
        /// at once instead of re-entering the view switch.
        /// </summary>
        private bool _switchingView;
        /// <summary>
        /// True while the budget workspace is showing; ApplyAccessLabel keeps the benevolence
        /// buttons hidden then, and the help button picks the budget topic.
        /// </summary>
        private bool _budgetView;
        private readonly Forms.BudgetWorkspace _budgetWorkspace = new Forms.BudgetWorkspace();

        /// <summary>
        /// Style codes for ConfigureActionButton, which only tests for ButtonGreen: green gives the
        /// primary style with white text, and every other code gives the same light style.
        /// </summary>
        private const int ButtonGreen = 0;
        private const int ButtonAqua = 1;
        private const int ButtonOrange = 2;
        private const int ButtonPurple = 3;
        private const int ButtonRed = 4;

        /// <summary>
        /// The rows last loaded into the grid; SelectedRequest maps the grid's hidden id back to an
        /// entry here, so the list and the grid rows must always be refilled together.
        /// </summary>
        private List<ExpensesDatabase.ExpenseRequest> _requests =
            new List<ExpensesDatabase.ExpenseRequest>();

        #endregion

        #region Construction

        public FormExpenses()
        {
            // Controls must exist before the tooltip, mnemonic and grid setup below touch them.
            InitializeComponent();
            UI.LorleVelToolTips.Attach(this);
            UI.RockMnemonic.Apply(this);
            BuildGrid();

            // The budget workspace is hosted in the body panel, hidden until
            // the budget view is switched on.
            _budgetWorkspace.Location = new System.Drawing.Point(0, 64);
            _budgetWorkspace.Size = new System.Drawing.Size(1180, 680);
            _budgetWorkspace.Visible = false;
            // Lets the workspace send the user back to the requests view with a date range and
            // account preset.
            _budgetWorkspace.ExpensesRequested += BudgetWorkspace_ExpensesRequested;
            PanelBody.Controls.Add(_budgetWorkspace);

            // Set before the handlers are attached, so this first check raises no view switch.
            ToggleShowRequests.Checked = true;
            ToggleShowRequests.CheckedChanged += ButtonShowRequests_Click;
            ToggleShowBudget.CheckedChanged += ButtonShowBudget_Click;

            // Default range is the current calendar month: From is the 1st, and To is the 1st of
            // next month minus one day, for example the 30th in a 30-day month. These assignments
            // fire ValueChanged, which does nothing yet because _ready is still false.
            var today = DateTime.Today;
            var firstOfMonth = new DateTime(today.Year, today.Month, 1);
            DateTimePickerFrom.Value = firstOfMonth;
            DateTimePickerTo.Value = firstOfMonth.AddMonths(1).AddDays(-1);
            _ready = true;
        }

        /// <summary>
        /// Hiding stops the budget workspace; showing reloads everything, which is how edits made
        /// in child dialogs reach the grid after ShowChild shows this form again.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
            {
                _budgetWorkspace.Stop();
                return;
            }
            if (_ready) Reload();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a user close is turned into a hide, keeping the shared instance alive; closes
            // for any other reason proceed normally.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Columns are defined by hand, with the hidden RequestId column first, because
        /// ReloadRequests adds row values by position in this exact column order. The visible fill
        /// weights add up to 100 (16+24+14+16+30), so each is roughly that column's percent of the
        /// width.
        /// </summary>
        private void BuildGrid()
        {
            GridRequests.AutoGenerateColumns = false;
            GridRequests.AllowUserToAddRows = false;
            GridRequests.AllowUserToDeleteRows = false;
            GridRequests.AllowUserToResizeRows = false;
            GridRequests.MultiSelect = false;
            GridRequests.ReadOnly = true;
            GridRequests.RowHeadersVisible = false;
            GridRequests.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            GridRequests.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            GridRequests.Font = new Font("Segoe UI", 14F);
            GridRequests.RowTemplate.Height = 36;
            OfferingGridHeader.Apply(GridRequests, new Font("Segoe UI", 12F, FontStyle.Bold), "Accounts");

            GridRequests.Columns.Clear();
            GridRequests.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "RequestId",
                Visible = false
            });
            GridRequests.Columns.Add(TextColumn("Date", "Date", 16));
            GridRequests.Columns.Add(TextColumn("Payee", "Payee", 24));

            var amount = TextColumn("Amount", "Amount", 14);
            // "C2" formats as currency with two decimals in the current culture; this works
            // because ReloadRequests puts the raw Amount value in the cell rather than
            // preformatted text.
            amount.DefaultCellStyle.Format = "C2";
            amount.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            GridRequests.Columns.Add(amount);

            GridRequests.Columns.Add(TextColumn("Status", "Status", 16));
            GridRequests.Columns.Add(TextColumn("Accounts", "Accounts", 30));
        }

        /// <summary>
        /// Sorting is turned off, so rows keep the order in which GetRequests returned them.
        /// </summary>
        private static DataGridViewTextBoxColumn TextColumn(string name, string header, float weight)
        {
            return new DataGridViewTextBoxColumn
            {
                Name = name,
                HeaderText = header,
                FillWeight = weight,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
        }

        #endregion

        #region Loading

        /// <summary>
        /// Accounts must be reloaded before requests, since ReloadRequests reads the account filter
        /// from the combo.
        /// </summary>
        private void Reload()
        {
            ApplyAccessLabel();
            ReloadAccounts();
            ReloadRequests();
        }

        /// <summary>
        /// Rebuilt on every reload and every view switch, so visibility always follows the current
        /// permissions and mode.
        /// </summary>
        private void ApplyAccessLabel()
        {
            LabelAccess.Text = CanFinance()
                ? "Finance: you see every request. You can approve, send one back, and export."
                : "You can submit a request and see, print, or email your own. Review and export need the Finance permission.";

            bool benevolenceVisible = BenevolenceAccess.CanSee();
            // In the budget view these stay hidden whatever the permissions, because they belong
            // to the requests layout.
            ButtonEnterBenevolence.Visible = benevolenceVisible && !_budgetView;
            ButtonAidLog.Visible = benevolenceVisible && !_budgetView;
            ButtonBenevolenceSettings.Visible = BenevolenceAccess.CanChangeSettings() && !_budgetView;
            ButtonBenevolenceApproval.Visible = BenevolenceAccess.CanApprove() && !_budgetView;

            // The pair appears only when the signed-in person holds one of
            // the five budget permissions.
            bool budgetAllowed = BudgetRules.CanOpen(
                UserContext.CanUpdate("BudgetView"),
                UserContext.CanUpdate("BudgetEdit"),
                UserContext.CanUpdate("BudgetComment"),
                UserContext.CanUpdate("BudgetApprove"),
                UserContext.CanUpdate("BudgetAdopt"));
            ToggleShowRequests.Visible = budgetAllowed;
            ToggleShowBudget.Visible = budgetAllowed;
        }

        /// <summary>
        /// Rebuilds the account filter while keeping the user's choice: the previously selected id
        /// is found again in the new list, and if it is gone, or nothing was selected (id 0), the
        /// selection falls back to index 0, "All accounts".
        /// </summary>
        private void ReloadAccounts()
        {
            int current = SelectedAccountId();
            // Clearing and reselecting fire SelectedIndexChanged; the flag stops those from
            // reloading requests, and finally resets it even if GetAccounts throws.
            _loading = true;
            try
            {
                ComboAccount.Items.Clear();
                ComboAccount.Items.Add(new AccountFilterItem(0, "All accounts"));
                foreach (ExpensesDatabase.ExpenseAccount account in ExpensesDatabase.Instance.GetAccounts(false))
                {
                    // Inactive accounts returned by the query are still listed, marked as retired,
                    // so older requests can still be filtered by them.
                    string caption = account.IsActive ? account.Name : account.Name + " (retired)";
                    ComboAccount.Items.Add(new AccountFilterItem(account.AccountId, caption));
                }

                int index = 0;
                for (int i = 0; i < ComboAccount.Items.Count; i++)
                {
                    var item = ComboAccount.Items[i] as AccountFilterItem;
                    if (item != null && item.AccountId == current) { index = i; break; }
                }
                ComboAccount.SelectedIndex = index;
            }
            finally
            {
                _loading = false;
            }
        }

        private void ReloadRequests()
        {
            // With an inverted range the grid and list are emptied together; TryGetRange has
            // already shown the message.
            if (!TryGetRange(out DateTime start, out DateTime end))
            {
                _requests = new List<ExpensesDatabase.ExpenseRequest>();
                GridRequests.Rows.Clear();
                ApplySelection();
                return;
            }

            // The "All accounts" entry (id 0) becomes a null filter.
            int? accountId = SelectedAccountId() > 0 ? SelectedAccountId() : (int?)null;
            // Finance users pass null to see every owner. Everyone else passes their own user id,
            // or -1 when no one is signed in, so the query is always limited to one owner for
            // them.
            int? ownerId = CanFinance() ? (int?)null : (UserContext.Current?.UserId ?? 0) > 0
                ? UserContext.Current.UserId : -1;
            // Captured before the rows are cleared so the same request can be selected again after
            // the reload; 0 when nothing was selected.
            int previousId = SelectedRequest()?.RequestId ?? 0;

            _requests = ExpensesDatabase.Instance.GetRequests(start, end, accountId, ownerId);

            GridRequests.Rows.Clear();
            foreach (ExpensesDatabase.ExpenseRequest request in _requests)
            {
                // Values go in column order: hidden id, short date in the current culture, payee,
                // raw amount, status text, accounts text.
                int row = GridRequests.Rows.Add(
                    request.RequestId,
                    request.RequestDate.ToString("d", CultureInfo.CurrentCulture),
                    request.PayeeName,
                    request.Amount,
                    ExpensesDatabase.DescribeStatus(request.Status),
                    ExpensesDatabase.DescribeAccounts(request.Lines));

                if (request.RequestId == previousId)
                    GridRequests.Rows[row].Selected = true;
            }

            // Makes sure no row is left selected when the previous request is no longer in the
            // list.
            if (GridRequests.SelectedRows.Count == 0) GridRequests.ClearSelection();
            ApplySelection();
        }

        /// <summary>
        /// Buttons are context-specific to the selected request and avoid
        /// impossible combinations.
        /// </summary>
        private void ApplySelection()
        {
            // Example: the owner selects a request with Status "SentBack". Open reads "Edit" and
            // Delete is disabled, because deleting needs "Requested". For a Finance user, Approve
            // is enabled and Send Back is disabled, because sending back also needs "Requested".
            bool finance = CanFinance();
            bool signedIn = (UserContext.Current?.UserId ?? 0) > 0;
            ExpensesDatabase.ExpenseRequest selected = SelectedRequest();
            bool hasSelection = selected != null;
            bool own = hasSelection && IsOwner(selected);
            bool pending = hasSelection && selected.Status == "Requested";
            bool sentBack = hasSelection && selected.Status == "SentBack";

            // New is hidden entirely, not just disabled, when no user id is signed in.
            ButtonNew.Visible = signedIn;
            ButtonNew.Enabled = signedIn;
            ButtonOpen.Visible = true;
            ButtonOpen.Enabled = hasSelection;
            ButtonOpen.Text = own && (pending || sentBack) ? "Edit" : "Open";
            ButtonDelete.Enabled = own && pending;

            ButtonPrint.Enabled = hasSelection;
            ButtonEmail.Enabled = own;

            ButtonApprove.Visible = finance;
            ButtonApprove.Enabled = finance && hasSelection && (pending || sentBack);
            ButtonSendBack.Visible = finance;
            ButtonSendBack.Enabled = finance && pending;
            ButtonReference.Visible = finance;
            ButtonReference.Enabled = finance && hasSelection;
            ButtonAccounts.Visible = finance;
            ButtonAccounts.Enabled = finance;
            ButtonExport.Visible = finance;
            ButtonExport.Enabled = finance;

            if (!hasSelection)
            {
                LabelReference.Text = string.Empty;
                return;
            }
            LabelReference.Text = string.IsNullOrWhiteSpace(selected.Reference)
                ? "Reference: (none)"
                : "Reference: " + selected.Reference;
        }

        #endregion

        #region Helpers

        private int SelectedAccountId()
        {
            // Returns 0 both with no selection and for "All accounts".
            var item = ComboAccount.SelectedItem as AccountFilterItem;
            return item != null ? item.AccountId : 0;
        }

        private ExpensesDatabase.ExpenseRequest SelectedRequest()
        {
            // Reads the hidden id from the first selected row and looks it up in _requests; it
            // returns null if nothing is selected, the cell is empty, or the id is not in the
            // current list.
            if (GridRequests.SelectedRows.Count == 0) return null;
            object value = GridRequests.SelectedRows[0].Cells["RequestId"].Value;
            if (value == null) return null;

            int id = Convert.ToInt32(value);
            foreach (ExpensesDatabase.ExpenseRequest request in _requests)
                if (request.RequestId == id) return request;
            return null;
        }

        private bool TryGetRange(out DateTime start, out DateTime end)
        {
            // Time of day is dropped, and equal dates pass, so a single-day range is allowed.
            start = DateTimePickerFrom.Value.Date;
            end = DateTimePickerTo.Value.Date;
            if (end >= start) return true;

            OwnedDialog.ShowMessage(
                this,
                "The start date must be on or before the end date.",
                "Expenses",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            return false;
        }

        private static bool CanFinance() => UserContext.CanAccess("Finance");

        private static bool IsOwner(ExpensesDatabase.ExpenseRequest request)
        {
            // A user id of 0 or less never owns anything, so signed-out users fail every ownership
            // check.
            int userId = UserContext.Current?.UserId ?? 0;
            return request != null && userId > 0 && request.CreatedByUserId == userId;
        }

        /// <summary>
        /// Hides this form while the child is modal, then disposes the child and shows this form
        /// again in finally, even if the dialog throws. Showing it again triggers OnVisibleChanged
        /// and a full reload.
        /// </summary>
        private void ShowChild(Form child)
        {
            Hide();
            try
            {
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(child);
                OwnedDialog.ShowDialogInFront(this, child);
            }
            finally
            {
                child.Dispose();
                Show();
            }
        }

        #endregion

        #region Event handlers

        private void DateTimePickerFrom_ValueChanged(object sender, EventArgs e)
        {
            // Both pickers and the combo share this guard: nothing runs before construction ends
            // or during a code-driven batch update.
            if (_ready && !_loading) ReloadRequests();
        }

        private void DateTimePickerTo_ValueChanged(object sender, EventArgs e)
        {
            if (_ready && !_loading) ReloadRequests();
        }

        private void ComboAccount_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_ready && !_loading) ReloadRequests();
        }

        private void GridRequests_SelectionChanged(object sender, EventArgs e)
        {
            // A selection change only updates buttons and the reference label; no database query.
            if (_ready && !_loading) ApplySelection();
        }

        private void GridRequests_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the header row, so double-clicking a header opens nothing.
            if (e.RowIndex >= 0) ButtonOpen_Click(sender, EventArgs.Empty);
        }
        private void ButtonNew_Click(object sender, EventArgs e)
        {
            // Checked again here because the sign-in state can change after ApplySelection last
            // ran.
            if ((UserContext.Current?.UserId ?? 0) <= 0)
            {
                OwnedDialog.ShowMessage(this, "Sign in before submitting a request.",
                    "Expenses", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Passes no request and editing allowed, unlike Open, which passes the selected
            // request.
            ShowChild(new FormExpenseRequest(null, true));
        }

        private void ButtonOpen_Click(object sender, EventArgs e)
        {
            ExpensesDatabase.ExpenseRequest selected = SelectedRequest();
            if (selected == null) return;

            // Same rule as the Edit caption in ApplySelection: only the owner, and only while the
            // status is Requested or SentBack.
            bool canEdit = IsOwner(selected) && (selected.Status == "Requested"
                || selected.Status == "SentBack");
            ShowChild(new FormExpenseRequest(selected, canEdit));
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            ExpensesDatabase.ExpenseRequest selected = SelectedRequest();
            bool pending = selected != null && selected.Status == "Requested";
            // Repeats the button's enable rule (owner and Requested) so the check holds however
            // the handler is reached.
            if (selected == null || !IsOwner(selected) || !pending) return;

            string prompt = PrineZoMain.Instance.PromptForResponse(
                "Delete request",
                DeleteConfirmText.Format(Strings.Get("Delete_ConfirmExpense"), selected.PayeeName),
                "Delete",
                false,
                string.Empty,
                "Cancel",
                false,
                "",
                false);
            // Continues only when the prompt's reply matches "Delete", ignoring case; any other
            // reply cancels.
            if (!string.Equals(prompt, "Delete", StringComparison.OrdinalIgnoreCase)) return;

            int userId = UserContext.Current?.UserId ?? 0;
            if (userId <= 0) return;

            // Shows the database's error text when it gives one, otherwise a generic message, and
            // leaves the grid as it is.
            if (!ExpensesDatabase.Instance.DeleteRequest(selected.RequestId, userId, out string error))
            {
                OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(error) ? "The request could not be deleted." : error,
                    "Expenses", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            ReloadRequests();
        }

        private void ButtonPrint_Click(object sender, EventArgs e)
        {
            ExpensesDatabase.ExpenseRequest selected = SelectedRequest();
            // Printing only needs a selection, not ownership, matching the Print button's enable
            // rule.
            if (selected != null) ExpensePrint.Print(this, selected);
        }

        /// <summary>
        /// An async void handler, so the try/catch here is the only place exceptions from the email
        /// path are seen; they are logged and reported as a warning.
        /// </summary>
        private async void ButtonEmail_Click(object sender, EventArgs e)
        {
            try
            {
                await EmailOwnRequestAsync();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Expense request email failed", ex);
                OwnedDialog.ShowMessage(this, "The request was not emailed.", "Expenses",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Emails a copy of the selected request to its submitter, at the
        /// address on that signed-in person's own record. Only the owner of
        /// the request can send it.
        /// </summary>
        private async System.Threading.Tasks.Task EmailOwnRequestAsync()
        {
            ExpensesDatabase.ExpenseRequest selected = SelectedRequest();
            // Only the owner may email a request, and only to their own address on file.
            if (selected == null || !IsOwner(selected)) return;

            int personId = UserContext.Current?.PersonId ?? 0;
            // Without a person id, a blank Person is used so the address check below is the single
            // place that rejects the send.
            var person = personId > 0
                ? PeopleDatabase.Instance.GetPersonById(personId, true)
                : new PeopleDatabase.Person();

            // Trimmed before validation and before it is shown in the prompt or used as the
            // recipient.
            string email = (person.Email ?? string.Empty).Trim();
            if (person.PersonId <= 0 || !GivingStatementBuilder.LooksLikeEmail(email))
            {
                OwnedDialog.ShowMessage(this,
                    "There is no email address on file for you. The request was not emailed.",
                    "Expenses",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            string prompt = PrineZoMain.Instance.PromptForResponse(
                "Email request",
                "Email a copy of this request to " + email + "?",
                "Email",
                false,
                string.Empty,
                "Cancel",
                false,
                "",
                false);
            if (!string.Equals(prompt, "Email", StringComparison.OrdinalIgnoreCase)) return;

            // When building the PDF fails, the empty array turns into null name and content below,
            // so the email is sent with no attachment.
            byte[] attachment = TryBuildAttachment(selected, out string attachmentName);
            var mailDetail = new List<string>();
            bool sent = await BrevoEmail.Instance.SendChurchNotificationAsync(
                "Expense reimbursement request",
                new List<string> { email },
                ExpenseRequestText.Build(selected),
                false,
                false,
                attachment.Length > 0 ? attachmentName : null,
                attachment.Length > 0 ? attachment : null,
                null,
                null,
                mailDetail,
                null,
                null);
            // mailDetail is filled by the send call; WasQueued reads it to tell an offline-queued
            // message apart. The result is an offline notice if queued, a success note if sent,
            // and a warning otherwise.
            bool queued = BrevoEmail.WasQueued(mailDetail);
            string message = queued
                ? Strings.Offline_EmailQueued
                : sent ? "A copy was emailed to " + email + "." : "The request was not emailed.";
            OwnedDialog.ShowMessage(this, message, queued ? Strings.Offline_EmailTitle : "Expenses",
                MessageBoxButtons.OK,
                sent && !queued ? MessageBoxIcon.Information
                    : queued ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Builds the request's PDF to attach to the email. Returns an empty
        /// array on any failure, so the request is still emailed without it.
        /// </summary>
        private static byte[] TryBuildAttachment(ExpensesDatabase.ExpenseRequest request, out string fileName)
        {
            // fileName stays empty unless a non-empty PDF is returned.
            fileName = string.Empty;
            if (request == null) return Array.Empty<byte>();
            try
            {
                byte[] bytes = ExpenseReport.BuildPdf(request);
                // An empty PDF is treated like a failure.
                if (bytes == null || bytes.Length == 0) return Array.Empty<byte>();

                fileName = ExpenseReport.AttachmentFileName(request);
                return bytes;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Expense reimbursement PDF was not attached", ex);
                return Array.Empty<byte>();
            }
        }

        private void ButtonApprove_Click(object sender, EventArgs e)
        {
            // The Finance check is repeated in the handler itself, not just in the button's
            // visibility.
            if (!CanFinance()) return;
            ExpensesDatabase.ExpenseRequest selected = SelectedRequest();
            if (selected == null) return;

            string prompt = PrineZoMain.Instance.PromptForResponse(
                "Approve request",
                "Approve this reimbursement for " + selected.PayeeName + "?",
                "Approve",
                false,
                string.Empty,
                "Cancel",
                false,
                "",
                false);
            if (!string.Equals(prompt, "Approve", StringComparison.OrdinalIgnoreCase)) return;

            int userId = UserContext.Current?.UserId ?? 0;
            if (userId <= 0) return;
            // Passes "Approved" with the reviewer's id; on success the reload refreshes the status
            // column and button states.
            if (!ExpensesDatabase.Instance.SetReviewStatus(selected.RequestId,
                    "Approved", userId, out string error))
            {
                OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(error) ? "The request could not be approved." : error,
                    "Expenses", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            ReloadRequests();
        }

        private void ButtonSendBack_Click(object sender, EventArgs e)
        {
            if (!CanFinance()) return;
            ExpensesDatabase.ExpenseRequest selected = SelectedRequest();
            if (selected == null) return;

            string prompt = PrineZoMain.Instance.PromptForResponse(
                "Send back",
                "Send this request back to the person who submitted it?",
                "Send Back",
                false,
                string.Empty,
                "Cancel",
                false,
                "",
                false);
            if (!string.Equals(prompt, "Send Back", StringComparison.OrdinalIgnoreCase)) return;

            int userId = UserContext.Current?.UserId ?? 0;
            if (userId <= 0) return;
            // Same flow as Approve, with the status "SentBack".
            if (!ExpensesDatabase.Instance.SetReviewStatus(selected.RequestId,
                    "SentBack", userId, out string error))
            {
                OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(error) ? "The request could not be sent back." : error,
                    "Expenses", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            ReloadRequests();
        }

        private void ButtonReference_Click(object sender, EventArgs e)
        {
            if (!CanFinance()) return;
            ExpensesDatabase.ExpenseRequest selected = SelectedRequest();
            if (selected == null) return;

            // A cancelled dialog returns false, and nothing is saved.
            if (!TryAskReference(selected.Reference, out string reference)) return;
            if (!ExpensesDatabase.Instance.SetReference(selected.RequestId, reference, out string error))
            {
                OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(error) ? "The reference could not be saved." : error,
                    "Expenses", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Reloading makes the reference label show the saved text.
            ReloadRequests();
        }

        private bool TryAskReference(string current, out string reference)
        {
            // The current reference is passed in so the dialog starts with the saved value; null
            // becomes empty.
            reference = current ?? string.Empty;
            using (var form = new FormExpenseReference(reference))
            {
                bool wasTopMost = TopMost;
                // This form is TopMost, so it is lowered while the reference dialog is up, then
                // restored in finally even if the dialog throws.
                TopMost = false;
                try
                {
                    if (OwnedDialog.ShowDialogInFront(this, form) != DialogResult.OK) return false;
                }
                finally
                {
                    TopMost = wasTopMost;
                }
                reference = form.Reference;
                return true;
            }
        }

        private void ButtonAccounts_Click(object sender, EventArgs e)
        {
            if (!CanFinance()) return;
            // When the child closes, ShowChild shows this form again, which reloads the account
            // filter so added or changed accounts appear.
            ShowChild(new FormExpenseAccounts());
        }

        private void ButtonExport_Click(object sender, EventArgs e)
        {
            if (!CanFinance())
            {
                OwnedDialog.ShowMessage(this, "Export needs the Finance permission.",
                    "Expenses", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!TryGetRange(out DateTime start, out DateTime end)) return;

            // The export ignores the account combo and owner: it takes every request in the date
            // range, together with the offering gifts for the same range.
            List<ExpensesDatabase.ExpenseRequest> requests =
                ExpensesDatabase.Instance.GetRequests(start, end, null, null);
            List<OfferingDatabase.OfferingGift> gifts =
                OfferingDatabase.Instance.GetGiftsForDateRange(start, end);

            string csv = ExpenseExport.Build(requests, gifts);

            using (var dialog = new SaveFileDialog())
            {
                dialog.Title = "Export expenses";
                dialog.Filter = "CSV files (*.csv)|*.csv";
                // The default name uses invariant yyyy-MM-dd dates, giving the form
                // Expenses-<from>-to-<to>.csv whatever the user's culture.
                dialog.FileName = "Expenses-" + start.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
                    + "-to-" + end.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ".csv";
                dialog.OverwritePrompt = true;
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;

                try
                {
                    // UTF8Encoding(true) writes a byte order mark at the start of the file.
                    File.WriteAllText(dialog.FileName, csv, new System.Text.UTF8Encoding(true));
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Failed to save expense CSV", ex);
                    OwnedDialog.ShowMessage(this, "The CSV could not be written. Check the folder and try again.",
                        "Expenses", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void ButtonExpensesHelp_Click(object sender, EventArgs e)
        {
            // During a screenshot session the requests view is forced back first, so the expenses
            // help always shows with that layout.
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                if (_budgetView) ShowRequestsView();
                FormExpensesHelp.Show(this);
                return;
            }

            if (_budgetView)
            {
                FormGeneralHelp.Show(this, Strings.Get("Budget_HelpTopic"), Strings.Get("Budget_HelpBody"), "Expenses", null, null);
                return;
            }

            FormExpensesHelp.Show(this);
        }

        /// <summary>
        /// Unchecking the Requests toggle moves to the budget view. Events
        /// raised while the pair is set in code are ignored through the
        /// switching flag.
        /// </summary>
        private void ButtonShowRequests_Click(object sender, EventArgs e)
        {
            if (_switchingView) return;
            // Unchecking the Requests toggle hands off to the budget switch with this toggle as
            // sender, so the budget handler's own sender test does not send it straight back.
            if (sender == ToggleShowRequests && !ToggleShowRequests.Checked)
            {
                ButtonShowBudget_Click(sender, e);
                return;
            }
            ShowRequestsView();
        }

        private void ButtonShowBudget_Click(object sender, EventArgs e)
        {
            if (_switchingView) return;
            // Unchecking the Budget toggle returns to the requests view.
            if (sender == ToggleShowBudget && !ToggleShowBudget.Checked)
            {
                ShowRequestsView();
                return;
            }

            // Permission is checked again here, because this handler can also be reached from
            // code.
            if (!BudgetRules.CanOpen(
                    UserContext.CanUpdate("BudgetView"),
                    UserContext.CanUpdate("BudgetEdit"),
                    UserContext.CanUpdate("BudgetComment"),
                    UserContext.CanUpdate("BudgetApprove"),
                    UserContext.CanUpdate("BudgetAdopt")))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Budget_NeedView"), Strings.Get("Budget_Form_Text"),
                    MessageBoxButtons.OK, MessageBoxIcon.None);
                ShowRequestsView();
                return;
            }

            // Both toggles are set under the flag so their CheckedChanged events return early.
            _switchingView = true;
            ToggleShowBudget.Checked = true;
            ToggleShowRequests.Checked = false;
            _switchingView = false;

            // _budgetView must be set before ApplyAccessLabel runs, so that call hides the
            // benevolence buttons.
            _budgetView = true;
            SetRequestControlsVisible(false);
            _budgetWorkspace.Visible = true;
            _budgetWorkspace.BringToFront();
            Text = Strings.Get("Budget_Form_Text");
            LabelPageTitle.Text = Strings.Get("Budget_Form_Text");
            ApplyAccessLabel();
            _budgetWorkspace.RefreshBudget(false);
        }

        private void ButtonEditBudgetLine_Click(object sender, EventArgs e)
        {
            // Passes this form as sender, so the toggle sender tests are skipped and the full
            // switch to the budget view runs.
            ButtonShowBudget_Click(this, e);
            _budgetWorkspace.OpenLineForEditOrSample();
        }

        private void ShowBudgetConflictForScreenshot_Click(object sender, EventArgs e)
        {
            using (var form = new PrineZo.Forms.FormBudgetConflict())
            {
                // Fills the conflict dialog with two sample versions of one budget line, split
                // into lines by newline characters, that differ in the budgeted amount; the second
                // also carries an extra name line.
                form.ShowVersions(
                    "Expense" + '\n' + "Utilities" + '\n' + "Budgeted 1200.00",
                    "Expense" + '\n' + "Utilities" + '\n' + "Budgeted 1500.00" + '\n' + "Sam Carter");
                OwnedDialog.Show(this, form);
            }
        }

        private void ShowBudgetCopyForScreenshot_Click(object sender, EventArgs e)
        {
            using (var form = new PrineZo.Forms.FormBudgetCopy())
            {
                OwnedDialog.Show(this, form);
            }
        }

        private void BudgetWorkspace_ExpensesRequested(object sender, BudgetExpenseRequest request)
        {
            // Switches views first, so the request controls are visible before the filters change.
            ShowRequestsView();
            // Both dates and the account are set under _loading, so they cause one reload at the
            // end instead of up to three. Dates lose their time of day.
            _loading = true;
            DateTimePickerFrom.Value = request.From.Date;
            DateTimePickerTo.Value = request.To.Date;
            for (int i = 0; i < ComboAccount.Items.Count; i++)
            {
                var item = ComboAccount.Items[i] as AccountFilterItem;
                // If the account id is not in the combo, the current account selection is left
                // unchanged.
                if (item != null && item.AccountId == request.AccountId)
                {
                    ComboAccount.SelectedIndex = i;
                    break;
                }
            }
            _loading = false;
            ReloadRequests();
        }

        private void ShowRequestsView()
        {
            // The flag keeps the toggle handlers from re-entering while the pair is set.
            _switchingView = true;
            ToggleShowRequests.Checked = true;
            ToggleShowBudget.Checked = false;
            _switchingView = false;

            _budgetView = false;
            // The workspace is stopped before it is hidden, matching what OnVisibleChanged does
            // when the form itself is hidden.
            _budgetWorkspace.Stop();
            _budgetWorkspace.Visible = false;
            SetRequestControlsVisible(true);
            Text = Strings.Expenses_Form_Text;
            LabelPageTitle.Text = Strings.Expenses_LabelPageTitle_Text;
            // Runs after _budgetView is cleared, so the benevolence buttons come back according to
            // permission.
            ApplyAccessLabel();
        }

        /// <summary>
        /// The requests interface, grid and all, shows or hides as one
        /// rather than its children being toggled separately.
        /// </summary>
        private void SetRequestControlsVisible(bool visible)
        {
            // Every request-view control listed here is switched together; call ApplySelection and
            // ApplyAccessLabel afterwards to restore the per-button rules.
            LabelAccess.Visible = visible;
            LabelFrom.Visible = visible;
            DateTimePickerFrom.Visible = visible;
            LabelTo.Visible = visible;
            DateTimePickerTo.Visible = visible;
            LabelAccount.Visible = visible;
            ComboAccount.Visible = visible;
            ButtonNew.Visible = visible;
            ButtonOpen.Visible = visible;
            ButtonDelete.Visible = visible;
            ButtonPrint.Visible = visible;
            ButtonEmail.Visible = visible;
            ButtonApprove.Visible = visible;
            ButtonSendBack.Visible = visible;
            ButtonReference.Visible = visible;
            ButtonAccounts.Visible = visible;
            ButtonExport.Visible = visible;
            GridRequests.Visible = visible;
            LabelReference.Visible = visible;
            // These four are re-derived from permission and mode by
            // ApplyAccessLabel whenever the requests view comes back, so only
            // the budget view needs them forced off here.
            if (!visible)
            {
                ButtonEnterBenevolence.Visible = false;
                ButtonAidLog.Visible = false;
                ButtonBenevolenceSettings.Visible = false;
                ButtonBenevolenceApproval.Visible = false;
            }
        }

        private void ButtonExpensesClose_Click(object sender, EventArgs e)
        {
            // Hides rather than closes, like a user close handled in OnFormClosing.
            Hide();
        }

        private void ButtonEnterBenevolence_Click(object sender, EventArgs e)
        {
            FormBenevolenceRequest.Open(this);
        }

        private void ButtonAidLog_Click(object sender, EventArgs e)
        {
            FormBenevolenceAidLog.Open(this);
        }

        private void ButtonBenevolenceSettings_Click(object sender, EventArgs e)
        {
            FormBenevolenceSettings.Open(this);
        }

        private void ButtonBenevolenceApproval_Click(object sender, EventArgs e)
        {
            // The approval permission is checked again at click time, not only when
            // ApplyAccessLabel set the button's visibility.
            if (!BenevolenceAccess.CanApprove()) return;
            FormWebsiteApproval.OpenBenevolence(this);
        }

        #endregion
    }
}
