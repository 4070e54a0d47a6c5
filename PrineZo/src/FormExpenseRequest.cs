/*
 * Shows a dialog for creating a new expense request or for viewing and editing a saved one: the
 * payee, date, total, purpose, account lines and receipt files. The constructor builds the line
 * grid, loads any saved request, locks inputs when editing is not allowed and draws the balance
 * label. The grid's account column and the save checks share `_accountChoices`. The receipt list
 * box and `_receiptPaths` are kept index for index. `_personId` is set on load, by the picker and
 * at save. Saving checks the lines, then the total, then the payee, before calling
 * `ExpensesDatabase.SaveRequest`; only a positive request id closes the dialog with OK.
 */
using System.Collections.Generic;
using System.Globalization;
using PrineZo.CustomControls;
using PrineZo.UI;

namespace PrineZo;

public class FormExpenseRequest : Form
{
    /// <summary>
    /// One item of the account combo column. `Display` is what the cell shows, with " (retired)"
    /// added for inactive accounts. `CurrentName` is the plain name written to new or changed
    /// lines. `IsActive` decides whether a line may switch to this account.
    /// </summary>
    private sealed class AccountChoice
    {
        public int AccountId { get; set; }
        public string Display { get; set; } = string.Empty;
        public string CurrentName { get; set; } = string.Empty;
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// Null means a new request. When set, it supplies the title, the loaded fields and rows, and
    /// the request id passed to `SaveRequest`.
    /// </summary>
    private readonly ExpensesDatabase.ExpenseRequest? _existing;
    private readonly bool _canEdit;
    private readonly PersonNameContactControl _payee = new();
    /// <summary>
    /// Data source of the combo column. The active accounts come first, then retired accounts used
    /// by saved lines, so the first active item is also the first active account returned by
    /// `GetAccounts`.
    /// </summary>
    private readonly List<AccountChoice> _accountChoices = [];
    /// <summary>
    /// Full trimmed paths, in the same order as the list box items, which show only
    /// `ReceiptFileName` of each path.
    /// </summary>
    private readonly List<string> _receiptPaths = [];
    /// <summary>
    /// 0 means no person is known. `ButtonSave_Click` overwrites it from the picker before saving.
    /// </summary>
    private int _personId;

    private System.ComponentModel.IContainer? components = null;
    private Label LabelTitle;
    private Label LabelPayee;
    private TextBox TextBoxPayee;
    private RockPillButton ButtonFindPayee;
    private Label LabelDate;
    private DateTimePicker DateTimePickerExpense;
    private Label LabelAmount;
    private TextBox TextBoxAmount;
    private Label LabelPurpose;
    private TextBox TextBoxPurpose;
    private Label LabelLines;
    private DataGridView GridLines;
    private RockPillButton ButtonAddLine;
    private RockPillButton ButtonRemoveLine;
    private Label LabelBalance;
    private Label LabelReceipts;
    private ListBox ListReceipts;
    private RockPillButton ButtonAddReceipt;
    private RockPillButton ButtonRemoveReceipt;
    private Label LabelSubmitted;
    private RockPillButton ButtonSave;
    private RockPillButton ButtonCancel;
    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonHelp;

    public FormExpenseRequest(ExpensesDatabase.ExpenseRequest? existing, bool canEdit)
    {
        _existing = existing;
        _canEdit = canEdit;
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);

        // The hidden text box is not used for input but still holds the payee label, which
        // `ApplyPayee` and the save step write.
        ButtonFindPayee.Visible = false;
        TextBoxPayee.Visible = false;
        _payee.Name = "PersonPicker";
        // The person picker replaces the hidden payee text box and button and is placed into the
        // same parent at the text box's position.
        _payee.PlaceNamesOnly(TextBoxPayee.Parent, 140, 8, 620);
        _payee.Enabled = _canEdit;
        // Choosing a person fills the id and the hidden text box right away; saving takes the id
        // and name from the picker again.
        _payee.PersonChosen += (_, _) => ApplyPayee();
        // Overrides the `ActiveControl` set in `InitializeComponent`, which points at the
        // now-hidden payee text box.
        ActiveControl = _payee.FirstNameBox;

        // The grid must be built before fields load, since loading writes into its named columns;
        // edit mode and the balance follow so they see the loaded values.
        BuildLineGrid();
        LoadFields();
        ApplyEditMode();
        RefreshBalance();
    }

    private void BuildLineGrid()
    {
        // With auto columns and user add/delete off, rows are created only by `LoadFields` and Add
        // line and removed only by Remove line. Fill mode with weights 40, 20 and 40 makes Account
        // and Note each twice as wide as Amount.
        GridLines.AutoGenerateColumns = false;
        GridLines.AllowUserToAddRows = false;
        GridLines.AllowUserToDeleteRows = false;
        GridLines.AllowUserToResizeRows = false;
        GridLines.MultiSelect = false;
        GridLines.RowHeadersVisible = false;
        GridLines.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        GridLines.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        GridLines.Font = new Font("Segoe UI", 12f);
        GridLines.RowTemplate.Height = 32;
        OfferingGridHeader.Apply(GridLines, new Font("Segoe UI", 11f, FontStyle.Bold), "Account");
        GridLines.DataError += GridLines_DataError;

        foreach (ExpensesDatabase.ExpenseAccount account in ExpensesDatabase.Instance.GetAccounts(false))
        {
            // Active accounts are added directly with their plain name as `Display`, so the
            // retired suffix appears only on choices made by `EnsureChoice`.
            if (account.IsActive)
            {
                _accountChoices.Add(new AccountChoice
                {
                    AccountId = account.AccountId,
                    Display = account.Name,
                    CurrentName = account.Name,
                    IsActive = true
                });
            }
        }

        // Accounts used by saved lines are added after the active ones, marked as retired when not
        // already listed, so the combo column can still display them; without this the cell value
        // has no matching item and the grid raises a data error.
        if (_existing is not null)
        {
            foreach (ExpensesDatabase.ExpenseLine line in _existing.Lines)
            {
                EnsureChoice(line.AccountId, line.AccountName, false);
            }
        }

        // Each cell's value is an `AccountId` and the cell shows that choice's `Display`;
        // `TryReadLines` maps the id back with `FindChoice`.
        DataGridViewComboBoxColumn accountColumn = new()
        {
            Name = "Account",
            HeaderText = "Account",
            DataSource = _accountChoices,
            DisplayMember = "Display",
            ValueMember = "AccountId",
            DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox,
            FillWeight = 40,
            FlatStyle = FlatStyle.Flat
        };
        GridLines.Columns.Add(accountColumn);
        GridLines.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Amount",
            HeaderText = "Amount",
            FillWeight = 20
        });
        GridLines.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Note",
            HeaderText = "Note",
            FillWeight = 40
        });
        // The hidden original account id and name record what each loaded line held, letting the
        // retired-account check and the name rule tell an untouched line from an edited one. New
        // lines store 0 here, which never equals a real account id.
        GridLines.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "OriginalAccountId",
            Visible = false
        });
        GridLines.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "OriginalAccountName",
            Visible = false
        });
    }

    /// <summary>
    /// Adds a choice only for a positive id not already present; the first entry for an id wins, so
    /// an active account is never relabelled as retired. A blank name falls back to "Account".
    /// </summary>
    private void EnsureChoice(int accountId, string? accountName, bool isActive)
    {
        // A saved line with account id 0 gets no choice, so its cell shows nothing and
        // `TryReadLines` refuses it with "Choose an account on every line."
        if (accountId <= 0) return;
        foreach (AccountChoice existing in _accountChoices)
        {
            if (existing.AccountId == accountId) return;
        }
        // For example, a retired account named " Travel " becomes `Display` "Travel (retired)"
        // with `CurrentName` "Travel".
        string name = string.IsNullOrWhiteSpace(accountName) ? "Account" : accountName.Trim();
        _accountChoices.Add(new AccountChoice
        {
            AccountId = accountId,
            Display = isActive ? name : name + " (retired)",
            CurrentName = name,
            IsActive = isActive
        });
    }

    private void LoadFields()
    {
        // A new request leaves the grid and receipt list empty and `_personId` at 0. The date
        // starts at today.
        if (_existing is null)
        {
            LabelTitle.Text = "New expense request";
            Text = LabelTitle.Text;
            LabelPageTitle.Text = LabelTitle.Text;
            DateTimePickerExpense.Value = DateTime.Today;
            LabelSubmitted.Text = "The submitted date and time are recorded when you save. Later edits do not change them.";
            return;
        }

        LabelTitle.Text = _canEdit ? "Edit expense request" : "Expense request";
        Text = LabelTitle.Text;
        LabelPageTitle.Text = LabelTitle.Text;
        // A request with no person id loads with _personId 0, and the picker keeps only the typed
        // name.
        _personId = _existing.PersonId ?? 0;
        TextBoxPayee.Text = _existing.PayeeName;
        _payee.SetTypedName(_existing.PayeeName);
        // With a saved id of, say, 15, the picker keeps 15 even when the lookup below finds no
        // match, so saving still has a person id.
        if (_personId > 0)
        {
            _payee.KeepPersonId(_personId);
            // A payee still in People is shown as that chosen person, so leaving the name boxes
            // does not open the Matches list over the date and amount as if the name were typed.
            PeopleDatabase.Person payee = PeopleDatabase.Instance.GetPersonById(_personId, false);
            // The person is shown only when the returned record carries the requested id.
            // Otherwise the picker keeps the typed name and the kept id.
            if (payee.PersonId == _personId)
            {
                _payee.ShowPerson(payee);
            }
        }
        // `.Date` drops the time part, so the picker starts at midnight of the saved day.
        DateTimePickerExpense.Value = _existing.RequestDate.Date;
        TextBoxAmount.Text = _existing.Amount.ToString("0.00", CultureInfo.InvariantCulture);
        TextBoxPurpose.Text = _existing.Purpose;
        // Submitted time is shown in the current culture; amounts are written with the invariant
        // culture so the same text parses back the same way.
        LabelSubmitted.Text = "Submitted " + _existing.SubmittedAt.ToString("MMMM d, yyyy h:mm tt", CultureInfo.CurrentCulture) + ". Saving again does not change this time.";

        // Every account id in these rows already has a choice, because `BuildLineGrid` ran
        // `EnsureChoice` on the same lines. Amounts are written as text, for example 12.5 becomes
        // "12.50", which `TryParseAmount` reads back.
        foreach (ExpensesDatabase.ExpenseLine line in _existing.Lines)
        {
            int rowIndex = GridLines.Rows.Add();
            DataGridViewRow row = GridLines.Rows[rowIndex];
            row.Cells["Account"].Value = line.AccountId;
            row.Cells["Amount"].Value = line.Amount.ToString("0.00", CultureInfo.InvariantCulture);
            row.Cells["Note"].Value = line.Note;
            row.Cells["OriginalAccountId"].Value = line.AccountId;
            row.Cells["OriginalAccountName"].Value = line.AccountName;
        }

        // Loaded paths go through the same blank and duplicate checks as newly picked files.
        foreach (string path in _existing.ReceiptPaths)
        {
            AddReceiptPath(path);
        }
    }

    /// <summary>
    /// The cancel button always reads "Close", and in view-only mode Save is hidden and every input
    /// is locked. The click handlers also return early when editing is not allowed.
    /// </summary>
    private void ApplyEditMode()
    {
        ButtonFindPayee.Enabled = _canEdit;
        _payee.Enabled = _canEdit;
        DateTimePickerExpense.Enabled = _canEdit;
        TextBoxAmount.ReadOnly = !_canEdit;
        TextBoxPurpose.ReadOnly = !_canEdit;
        GridLines.ReadOnly = !_canEdit;
        ButtonAddLine.Enabled = _canEdit;
        ButtonRemoveLine.Enabled = _canEdit;
        ButtonAddReceipt.Enabled = _canEdit;
        ButtonRemoveReceipt.Enabled = _canEdit;
        ButtonSave.Visible = _canEdit;
        ButtonCancel.Text = "Close";
    }

    private void ButtonFindPayee_Click(object? sender, EventArgs e)
    {
        if (!_canEdit) return;
        _payee.FirstNameBox.Focus();
    }

    /// <summary>
    /// Ignores a choice without a positive id. The label is first and last name, then the preferred
    /// name, then "Person" and the id when both are blank.
    /// </summary>
    private void ApplyPayee()
    {
        PeopleDatabase.Person? chosen = _payee.ChosenPerson;
        if (chosen is null || chosen.Value.PersonId <= 0) return;
        PeopleDatabase.Person person = chosen.Value;
        _personId = person.PersonId;
        // For example, first name null and last name "Lee" gives "Lee". With both names and the
        // preferred name blank and id 42, the label is "Person 42".
        string label = ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
        if (label.Length == 0)
        {
            label = string.IsNullOrWhiteSpace(person.PreferredName) ? "Person " + person.PersonId : person.PreferredName.Trim();
        }
        TextBoxPayee.Text = label;
    }

    /// <summary>
    /// New lines default to the first active account in the list; with no active account the user
    /// is told instead of getting a line that cannot be saved.
    /// </summary>
    private void ButtonAddLine_Click(object? sender, EventArgs e)
    {
        if (!_canEdit) return;
        // This is a linear scan for the first active item, which is the first item in the list
        // whenever any active account exists, because active accounts were added first.
        AccountChoice? firstActive = null;
        foreach (AccountChoice choice in _accountChoices)
        {
            if (choice.IsActive)
            {
                firstActive = choice;
                break;
            }
        }
        if (firstActive is null)
        {
            OwnedDialog.ShowMessage(this, "There is no account to choose yet. Someone with the Finance permission adds accounts.", "Expense request", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        int newRow = GridLines.Rows.Add();
        DataGridViewRow row = GridLines.Rows[newRow];
        row.Cells["Account"].Value = firstActive.AccountId;
        row.Cells["Amount"].Value = string.Empty;
        row.Cells["Note"].Value = string.Empty;
        // An original id of 0 marks the line as new, so `TryReadLines` refuses retired accounts on
        // it and writes the choice's `CurrentName`.
        row.Cells["OriginalAccountId"].Value = 0;
        row.Cells["OriginalAccountName"].Value = string.Empty;
        // The blank amount does not parse, so the line total is unchanged until a figure is typed.
        RefreshBalance();
    }

    private void ButtonRemoveLine_Click(object? sender, EventArgs e)
    {
        if (!_canEdit) return;
        // Full-row selection with `MultiSelect` off allows at most one selected row. With nothing
        // selected the click does nothing.
        if (GridLines.SelectedRows.Count == 0) return;
        GridLines.Rows.Remove(GridLines.SelectedRows[0]);
        RefreshBalance();
    }

    private void ButtonAddReceipt_Click(object? sender, EventArgs e)
    {
        if (!_canEdit) return;
        using OpenFileDialog dialog = new()
        {
            Title = "Receipt files",
            Filter = "Images and PDF|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tif;*.tiff;*.pdf",
            Multiselect = true
        };
        // A cancelled dialog leaves the list unchanged. Each chosen file passes through
        // `AddReceiptPath`, so files already listed are skipped.
        if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
        foreach (string path in dialog.FileNames)
        {
            AddReceiptPath(path);
        }
    }

    /// <summary>
    /// Ignores blank paths and paths already listed, compared without regard to case. The list box
    /// and the path list are filled together so their indexes stay aligned for removal.
    /// </summary>
    private void AddReceiptPath(string path)
    {
        if (string.IsNullOrWhiteSpace(path)) return;
        string trimmed = path.Trim();
        foreach (string existing in _receiptPaths)
        {
            if (string.Equals(existing, trimmed, StringComparison.OrdinalIgnoreCase)) return;
        }
        _receiptPaths.Add(trimmed);
        ListReceipts.Items.Add(ExpensesDatabase.ReceiptFileName(trimmed));
    }

    private void ButtonRemoveReceipt_Click(object? sender, EventArgs e)
    {
        if (!_canEdit) return;
        // Relies on the list box and the path list having the same order and count.
        if (ListReceipts.SelectedIndex < 0 || ListReceipts.SelectedIndex >= _receiptPaths.Count) return;
        // The same index is removed from both lists to keep them aligned.
        int selected = ListReceipts.SelectedIndex;
        _receiptPaths.RemoveAt(selected);
        ListReceipts.Items.RemoveAt(selected);
    }

    private void TextBoxAmount_TextChanged(object? sender, EventArgs e)
    {
        // Runs on every change of the total text, so the label and its colour follow each
        // keystroke.
        RefreshBalance();
    }

    /// <summary>
    /// Suppresses the grid's exception dialog when a cell value has no matching combo item or
    /// cannot be formatted.
    /// </summary>
    private void GridLines_DataError(object? sender, DataGridViewDataErrorEventArgs e)
    {
        e.ThrowException = false;
    }

    private void GridLines_CellValueChanged(object? sender, DataGridViewCellEventArgs e)
    {
        // Row index -1 is the header row, which holds no amount.
        if (e.RowIndex >= 0) RefreshBalance();
    }

    /// <summary>
    /// Sums every line amount that parses, skipping the rest, and compares with the request total.
    /// Green only when the total parses and equals the sum exactly, for example lines 40.00 and
    /// 60.00 against a total of 100.00; an unparsed total shows as zero in red.
    /// </summary>
    private void RefreshBalance()
    {
        decimal lineTotal = 0m;
        foreach (DataGridViewRow row in GridLines.Rows)
        {
            if (row.IsNewRow) continue;
            if (OfferingOcr.TryParseAmount(Convert.ToString(row.Cells["Amount"].Value), out decimal lineAmount))
            {
                lineTotal += lineAmount;
            }
        }

        bool totalValid = OfferingOcr.TryParseAmount(TextBoxAmount.Text, out decimal total);
        decimal totalAmount = totalValid ? total : 0m;
        string totalText = totalAmount.ToString("C2", CultureInfo.CurrentCulture);
        LabelBalance.Text = "Lines " + lineTotal.ToString("C2", CultureInfo.CurrentCulture) + " of " + totalText;
        LabelBalance.ForeColor = totalValid && lineTotal == totalAmount ? Color.DarkGreen : Color.DarkRed;
    }

    private void ButtonSave_Click(object? sender, EventArgs e)
    {
        if (!_canEdit) return;
        // The checks run in this order: lines, then the total, then the payee. Only the first
        // failure is shown, and nothing is saved until all three pass.
        if (!TryReadLines(out List<ExpensesDatabase.ExpenseLineWrite> lines, out string lineError))
        {
            OwnedDialog.ShowMessage(this, lineError, "Expense request", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // The total is checked here but its equality with the line sum is not required to save;
        // the balance label is only a visual check.
        if (!OfferingOcr.TryParseAmount(TextBoxAmount.Text, out decimal amount))
        {
            OwnedDialog.ShowMessage(this, "Enter an amount greater than zero.", "Expense request", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // The payee must be a chosen person; a typed name with no person id does not save.
        if (_payee.PersonId <= 0)
        {
            OwnedDialog.ShowMessage(this, Strings.Get("PersonPicker_NeedChoice"), "Expense request", MessageBoxButtons.OK, MessageBoxIcon.Information);
            _payee.FirstNameBox.Focus();
            return;
        }
        // The id and label are taken again from the picker, replacing anything `ApplyPayee` or
        // `LoadFields` set.
        _personId = _payee.PersonId;
        TextBoxPayee.Text = _payee.DisplayName;

        // With no signed-in user the submitter is recorded as 0.
        int submittedBy = PrineZo.Security.UserContext.Current?.UserId ?? 0;
        // A request id of 0 asks for a new request; a positive result means the save succeeded,
        // and anything else shows the returned error or a generic message.
        int requestId = ExpensesDatabase.Instance.SaveRequest(_existing?.RequestId ?? 0, _personId, TextBoxPayee.Text, DateTimePickerExpense.Value, amount,
            TextBoxPurpose.Text, lines, _receiptPaths, submittedBy, out string error);
        if (requestId <= 0)
        {
            OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(error) ? "The request could not be saved." : error, "Expense request", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        // The caller sees OK only after a positive request id. The Close button returns Cancel.
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Walks the rows in grid order and stops at the first bad row with its message. A fully valid
    /// grid yields one `ExpenseLineWrite` per row, in row order.
    /// </summary>
    private bool TryReadLines(out List<ExpensesDatabase.ExpenseLineWrite> lines, out string error)
    {
        lines = [];
        error = string.Empty;
        // Commits a cell still being edited so its typed value is read below instead of the value
        // from before the edit.
        if (GridLines.IsCurrentCellInEditMode) GridLines.EndEdit();

        foreach (DataGridViewRow row in GridLines.Rows)
        {
            if (row.IsNewRow) continue;
            // The combo stores an int, but the value is read as text and parsed, so a string value
            // is also accepted. A null, non-numeric or non-positive value is refused.
            if (row.Cells["Account"].Value is null || !int.TryParse(Convert.ToString(row.Cells["Account"].Value), out int accountId) || accountId <= 0)
            {
                error = "Choose an account on every line.";
                return false;
            }
            int originalAccountId = 0;
            // A blank or missing original id fails to parse and leaves 0, which treats the row as
            // a new line.
            int.TryParse(Convert.ToString(row.Cells["OriginalAccountId"].Value), out originalAccountId);
            string originalAccountName = Convert.ToString(row.Cells["OriginalAccountName"].Value) ?? string.Empty;
            // The id can be valid yet unknown only when the cell holds an id not offered in
            // `_accountChoices`. Such a row is refused like an empty one.
            AccountChoice? choice = FindChoice(accountId);
            if (choice is null)
            {
                error = "Choose an account on every line.";
                return false;
            }
            // A retired account is accepted only when the line still holds the account it was
            // loaded with; picking a retired account on a new line, or switching an old line to
            // one, is refused.
            if (!choice.IsActive && accountId != originalAccountId)
            {
                error = "That account is retired and cannot be used on a new line.";
                return false;
            }
            if (!OfferingOcr.TryParseAmount(Convert.ToString(row.Cells["Amount"].Value), out decimal amount))
            {
                error = "Enter an amount greater than zero on every account line.";
                return false;
            }
            // An unchanged account keeps the name stored on the line, so older requests show the
            // account as it was named then; a changed or new line takes the account's current
            // name.
            string lineName = accountId == originalAccountId && !string.IsNullOrWhiteSpace(originalAccountName)
                ? originalAccountName.Trim()
                : choice.CurrentName;
            lines.Add(new ExpensesDatabase.ExpenseLineWrite
            {
                AccountId = accountId,
                AccountName = lineName,
                Amount = amount,
                Note = Convert.ToString(row.Cells["Note"].Value) ?? string.Empty
            });
        }
        // Reached when the grid has no rows, since each row either adds a line or returns early.
        if (lines.Count == 0)
        {
            error = "Add at least one account line.";
            return false;
        }
        return true;
    }

    private AccountChoice? FindChoice(int accountId)
    {
        // Returns the first match. Ids added through `EnsureChoice` are unique, so only ids
        // repeated by `GetAccounts` could match more than once.
        foreach (AccountChoice choice in _accountChoices)
        {
            if (choice.AccountId == accountId) return choice;
        }
        return null;
    }

    private void ButtonCancel_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void ButtonHelp_Click(object? sender, EventArgs e)
    {
        HelpForms.FormExpensesHelp.Show(this);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the controls, sets their fixed positions and texts from `Strings`, and wires the
    /// click, `TextChanged` and `CellValueChanged` handlers. The body controls go into `PanelBody`,
    /// which fills the space between the docked header and bottom bars; the fill panel is added
    /// first so the docked bars take their edges before it. The titles set here are later replaced
    /// by `LoadFields`, and the hidden payee text box sits where the constructor places the person
    /// picker.
    /// </summary>
    private void InitializeComponent()
    {
        ButtonHelp = new RockPillButton();
        RockBottomBar = new RockBottomBar();
        LabelTitle = new Label();
        LabelPayee = new Label();
        TextBoxPayee = new TextBox();
        ButtonFindPayee = new RockPillButton();
        LabelDate = new Label();
        DateTimePickerExpense = new DateTimePicker();
        LabelAmount = new Label();
        TextBoxAmount = new TextBox();
        LabelPurpose = new Label();
        TextBoxPurpose = new TextBox();
        LabelLines = new Label();
        GridLines = new DataGridView();
        ButtonAddLine = new RockPillButton();
        ButtonRemoveLine = new RockPillButton();
        LabelBalance = new Label();
        LabelReceipts = new Label();
        ListReceipts = new ListBox();
        ButtonAddReceipt = new RockPillButton();
        ButtonRemoveReceipt = new RockPillButton();
        LabelSubmitted = new Label();
        ButtonSave = new RockPillButton();
        ButtonCancel = new RockPillButton();
        ((System.ComponentModel.ISupportInitialize)GridLines).BeginInit();
        SuspendLayout();
        //
        // LabelTitle
        //
        LabelTitle.Font = new Font("Segoe UI", 22f, FontStyle.Bold);
        LabelTitle.Location = new Point(16, 8);
        LabelTitle.Name = "LabelTitle";
        LabelTitle.Visible = false;
        LabelTitle.Size = new Size(700, 40);
        LabelTitle.Text = Strings.ExpenseRequest_LabelTitle_Text;
        //
        // LabelPayee
        //
        LabelPayee.Font = new Font("Segoe UI", 14f);
        LabelPayee.Location = new Point(16, 16);
        LabelPayee.Name = "LabelPayee";
        LabelPayee.Size = new Size(80, 32);
        LabelPayee.Text = Strings.ExpenseRequest_LabelPayee_Text;
        //
        // TextBoxPayee
        //
        TextBoxPayee.Font = new Font("Segoe UI", 14f);
        TextBoxPayee.Location = new Point(140, 14);
        TextBoxPayee.Name = "TextBoxPayee";
        TextBoxPayee.BackColor = Color.White;
        TextBoxPayee.ReadOnly = true;
        TextBoxPayee.Size = new Size(620, 32);
        //
        // ButtonFindPayee
        //
        ButtonFindPayee.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonFindPayee.Location = new Point(768, 12);
        ButtonFindPayee.Name = "ButtonFindPayee";
        ButtonFindPayee.CenterText = true;
        ButtonFindPayee.IsLight = true;
        ButtonFindPayee.ForeColor = RockTheme.Header;
        ButtonFindPayee.Size = new Size(200, 36);
        ButtonFindPayee.Text = Strings.ExpenseRequest_ButtonFindPayee_Text;
        ButtonFindPayee.Click += ButtonFindPayee_Click;
        //
        // LabelDate
        //
        LabelDate.Font = new Font("Segoe UI", 14f);
        LabelDate.Location = new Point(16, 92);
        LabelDate.Name = "LabelDate";
        LabelDate.Size = new Size(80, 32);
        LabelDate.Text = Strings.ExpenseRequest_LabelDate_Text;
        //
        // DateTimePickerExpense
        //
        DateTimePickerExpense.Font = new Font("Segoe UI", 14f);
        DateTimePickerExpense.Format = DateTimePickerFormat.Short;
        DateTimePickerExpense.Location = new Point(140, 90);
        DateTimePickerExpense.Name = "DateTimePickerExpense";
        DateTimePickerExpense.Size = new Size(220, 33);
        //
        // LabelAmount
        //
        LabelAmount.Font = new Font("Segoe UI", 14f);
        LabelAmount.Location = new Point(390, 92);
        LabelAmount.Name = "LabelAmount";
        LabelAmount.Size = new Size(90, 32);
        LabelAmount.Text = Strings.ExpenseRequest_LabelAmount_Text;
        //
        // TextBoxAmount
        //
        TextBoxAmount.Font = new Font("Segoe UI", 14f);
        TextBoxAmount.Location = new Point(490, 90);
        TextBoxAmount.Name = "TextBoxAmount";
        TextBoxAmount.Size = new Size(220, 32);
        TextBoxAmount.TextChanged += TextBoxAmount_TextChanged;
        //
        // LabelPurpose
        //
        LabelPurpose.AutoSize = false;
        LabelPurpose.Font = new Font("Segoe UI", 14f);
        LabelPurpose.Location = new Point(16, 138);
        LabelPurpose.Name = "LabelPurpose";
        LabelPurpose.Size = new Size(150, 28);
        LabelPurpose.Text = Strings.ExpenseRequest_LabelPurpose_Text;
        //
        // TextBoxPurpose
        //
        TextBoxPurpose.Font = new Font("Segoe UI", 14f);
        TextBoxPurpose.Location = new Point(174, 136);
        TextBoxPurpose.Multiline = true;
        TextBoxPurpose.Name = "TextBoxPurpose";
        TextBoxPurpose.Size = new Size(782, 56);
        //
        // LabelLines
        //
        LabelLines.Font = new Font("Segoe UI", 14f, FontStyle.Bold);
        LabelLines.Location = new Point(16, 204);
        LabelLines.Name = "LabelLines";
        LabelLines.Size = new Size(400, 28);
        LabelLines.Text = Strings.ExpenseRequest_LabelLines_Text;
        //
        // GridLines
        //
        GridLines.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
        GridLines.ColumnHeadersHeight = 36;
        GridLines.Location = new Point(16, 236);
        GridLines.Name = "GridLines";
        GridLines.BackgroundColor = RockTheme.Page;
        GridLines.Size = new Size(940, 180);
        GridLines.CellValueChanged += GridLines_CellValueChanged;
        //
        // ButtonAddLine
        //
        ButtonAddLine.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAddLine.Location = new Point(16, 426);
        ButtonAddLine.Name = "ButtonAddLine";
        ButtonAddLine.CenterText = true;
        ButtonAddLine.IsLight = true;
        ButtonAddLine.ForeColor = RockTheme.Header;
        ButtonAddLine.Size = new Size(140, 36);
        ButtonAddLine.Text = Strings.ExpenseRequest_ButtonAddLine_Text;
        ButtonAddLine.Click += ButtonAddLine_Click;
        //
        // ButtonRemoveLine
        //
        ButtonRemoveLine.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRemoveLine.Location = new Point(168, 426);
        ButtonRemoveLine.Name = "ButtonRemoveLine";
        ButtonRemoveLine.CenterText = true;
        ButtonRemoveLine.IsDanger = true;
        ButtonRemoveLine.ForeColor = RockTheme.Danger;
        ButtonRemoveLine.Size = new Size(140, 36);
        ButtonRemoveLine.Text = Strings.ExpenseRequest_ButtonRemoveLine_Text;
        ButtonRemoveLine.Click += ButtonRemoveLine_Click;
        //
        // LabelBalance
        //
        LabelBalance.Font = new Font("Segoe UI", 12f, FontStyle.Bold);
        LabelBalance.Location = new Point(330, 430);
        LabelBalance.Name = "LabelBalance";
        LabelBalance.Size = new Size(626, 32);
        //
        // LabelReceipts
        //
        LabelReceipts.Font = new Font("Segoe UI", 14f, FontStyle.Bold);
        LabelReceipts.Location = new Point(16, 472);
        LabelReceipts.Name = "LabelReceipts";
        LabelReceipts.Size = new Size(400, 28);
        LabelReceipts.Text = Strings.ExpenseRequest_LabelReceipts_Text;
        //
        // ListReceipts
        //
        ListReceipts.Font = new Font("Segoe UI", 12f);
        ListReceipts.Location = new Point(16, 504);
        ListReceipts.Name = "ListReceipts";
        ListReceipts.Size = new Size(620, 100);
        //
        // ButtonAddReceipt
        //
        ButtonAddReceipt.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAddReceipt.Location = new Point(652, 504);
        ButtonAddReceipt.Name = "ButtonAddReceipt";
        ButtonAddReceipt.CenterText = true;
        ButtonAddReceipt.IsLight = true;
        ButtonAddReceipt.ForeColor = RockTheme.Header;
        ButtonAddReceipt.Size = new Size(160, 36);
        ButtonAddReceipt.Text = Strings.ExpenseRequest_ButtonAddReceipt_Text;
        ButtonAddReceipt.Click += ButtonAddReceipt_Click;
        //
        // ButtonRemoveReceipt
        //
        ButtonRemoveReceipt.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonRemoveReceipt.Location = new Point(652, 552);
        ButtonRemoveReceipt.Name = "ButtonRemoveReceipt";
        ButtonRemoveReceipt.CenterText = true;
        ButtonRemoveReceipt.IsDanger = true;
        ButtonRemoveReceipt.ForeColor = RockTheme.Danger;
        ButtonRemoveReceipt.Size = new Size(160, 36);
        ButtonRemoveReceipt.Text = Strings.ExpenseRequest_ButtonRemoveReceipt_Text;
        ButtonRemoveReceipt.Click += ButtonRemoveReceipt_Click;
        //
        // LabelSubmitted
        //
        LabelSubmitted.Font = new Font("Segoe UI", 11f);
        LabelSubmitted.Location = new Point(16, 616);
        LabelSubmitted.Name = "LabelSubmitted";
        LabelSubmitted.Size = new Size(940, 40);
        //
        // ButtonSave
        //
        ButtonSave.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSave.Location = new Point(500, 12);
        ButtonSave.Name = "ButtonSave";
        ButtonSave.CenterText = true;
        ButtonSave.IsPrimary = true;
        ButtonSave.ForeColor = Color.White;
        ButtonSave.Size = new Size(160, 48);
        ButtonSave.Text = Strings.ExpenseRequest_ButtonSave_Text;
        ButtonSave.Click += ButtonSave_Click;
        //
        // ButtonCancel
        //
        ButtonCancel.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonCancel.Location = new Point(804, 12);
        ButtonCancel.Name = "ButtonCancel";
        ButtonCancel.CenterText = true;
        ButtonCancel.IsLight = true;
        ButtonCancel.ForeColor = RockTheme.Header;
        ButtonCancel.Size = new Size(160, 48);
        ButtonCancel.Text = Strings.ExpenseRequest_ButtonCancel_Text;
        ButtonCancel.Click += ButtonCancel_Click;

        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        //
        // RockHeaderBar
        //
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(980, 64);
        RockHeaderBar.TabIndex = 0;
        //
        // LabelBrand
        //
        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.ExpenseRequest_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        //
        // LabelPageTitle
        //
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(710, 36);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.ExpenseRequest_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        //
        // PanelBody
        //
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(980, 676);
        PanelBody.TabIndex = 1;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 740);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Controls.Add(ButtonCancel);
        RockBottomBar.Controls.Add(ButtonSave);
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Size = new Size(980, 72);
        RockBottomBar.TabIndex = 2;
        //
        // ButtonHelp
        //
        ButtonHelp.BackColor = RockTheme.Header;
        ButtonHelp.CenterText = true;
        ButtonHelp.FlatStyle = FlatStyle.Flat;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonHelp.ForeColor = RockTheme.Danger;
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new Point(672, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.TabStop = false;
        ButtonHelp.Text = Strings.ExpenseRequest_ButtonHelp_Text;
        ButtonHelp.UseVisualStyleBackColor = false;
        ButtonHelp.Click += ButtonHelp_Click;
        //
        // FormExpenseRequest
        //
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new Size(980, 812);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        TopMost = true;
        PanelBody.Controls.Add(LabelTitle);
        PanelBody.Controls.Add(LabelPayee);
        PanelBody.Controls.Add(TextBoxPayee);
        PanelBody.Controls.Add(ButtonFindPayee);
        PanelBody.Controls.Add(LabelDate);
        PanelBody.Controls.Add(DateTimePickerExpense);
        PanelBody.Controls.Add(LabelAmount);
        PanelBody.Controls.Add(TextBoxAmount);
        PanelBody.Controls.Add(LabelPurpose);
        PanelBody.Controls.Add(TextBoxPurpose);
        PanelBody.Controls.Add(LabelLines);
        PanelBody.Controls.Add(GridLines);
        PanelBody.Controls.Add(ButtonAddLine);
        PanelBody.Controls.Add(ButtonRemoveLine);
        PanelBody.Controls.Add(LabelBalance);
        PanelBody.Controls.Add(LabelReceipts);
        PanelBody.Controls.Add(ListReceipts);
        PanelBody.Controls.Add(ButtonAddReceipt);
        PanelBody.Controls.Add(ButtonRemoveReceipt);
        PanelBody.Controls.Add(LabelSubmitted);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        ActiveControl = TextBoxPayee;
        Name = "FormExpenseRequest";
        Text = Strings.ExpenseRequest_Form_Text;
        ((System.ComponentModel.ISupportInitialize)GridLines).EndInit();
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        PanelBody.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
