/*
 * A dialog that either adds a new income line to a budget or shows an existing budget line for
 * saving, commenting and amendment actions. After construction the caller runs PrepareNewIncome or
 * LoadLine. Each one sets _line, _newIncome and _budgetStatus, reads the user's permissions and
 * fills the controls, then ApplyLocks enables buttons from that state. The button handlers check
 * the cached permission flags and then call BudgetDatabase.Instance, passing the RowVersion held
 * in _line so that a changed stored copy comes back as a conflict and can open FormBudgetConflict.
 * Successful writes close the form with DialogResult.OK, and outcome messages go through Tell.
 */
using System;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// DialogResult.OK is set only after a successful write or when the user picks reload on a
    /// conflict sheet; ButtonClose and the Escape key give Cancel.
    /// </summary>
    public class FormBudgetLine : Form
    {
        /// <summary>
        /// Every database action on this form goes through this one shared instance.
        /// </summary>
        private readonly BudgetDatabase _budgets = BudgetDatabase.Instance;

        /// <summary>
        /// PrepareNewIncome and LoadLine replace this model outright. Adding a comment changes its
        /// Comments list in place rather than reloading it.
        /// </summary>
        private BudgetLineModel _line = new BudgetLineModel();
        /// <summary>
        /// True only after PrepareNewIncome. It routes Save to AddIncomeLine, disables comments and
        /// hides the remove button.
        /// </summary>
        private bool _newIncome;
        /// <summary>
        /// Read only by ApplyLocks, for the lock banner and for whether removing an income line is
        /// offered.
        /// </summary>
        private string _budgetStatus = "Draft";

        /// <summary>
        /// Cached by ReadPermissions on each PrepareNewIncome or LoadLine call, so a permission
        /// change while the form is open is not picked up until one of them runs again.
        /// </summary>
        private bool _canEdit;
        private bool _canComment;
        private bool _canApprove;
        private bool _canAdopt;

        private System.ComponentModel.IContainer components;
        private Label LabelKind;
        private Label LabelKindValue;
        private Label LabelName;
        private Label LabelNameValue;
        private Label LabelFund;
        private ComboBox ComboFund;
        private Label LabelAmount;
        private NumericUpDown NumericAmount;
        private Label LabelNotes;
        private TextBox TextBoxNotes;
        private Label LabelComments;
        private ListBox ListComments;
        private TextBox TextBoxComment;
        private Label LabelLocked;
        private Label LabelPending;
        private Label LabelNote;
        private TextBox TextBoxNote;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonAddComment;
        private RockPillButton ButtonApproveAmendment;
        private RockPillButton ButtonAdoptAmendment;
        private RockPillButton ButtonSendAmendmentBack;
        private RockPillButton ButtonRemoveIncome;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;
        private RockBottomBar RockBottomBar;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;

        /// <summary>
        /// The tooltip and mnemonic helpers run after InitializeComponent, so every control they
        /// are given already exists.
        /// </summary>
        public FormBudgetLine()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        /// <summary>Prepares an "add a new income line" view.</summary>
        public void PrepareNewIncome(int budgetId, System.Collections.Generic.IEnumerable<string> funds, string budgetStatus)
        {
            _newIncome = true;
            // A null or empty status is treated as Draft, the same default as the field.
            _budgetStatus = string.IsNullOrEmpty(budgetStatus) ? "Draft" : budgetStatus;
            // Only BudgetId is read from this model on the add path; the fund, amount and actor
            // are passed to AddIncomeLine separately.
            _line = new BudgetLineModel { BudgetId = budgetId, Kind = "Income" };

            // Permissions are read before ApplyLocks so the controls reflect the current user;
            // both entry points keep this order.
            ReadPermissions();

            // Clearing first keeps a repeated call from stacking a second copy of the funds.
            ComboFund.Items.Clear();
            if (funds != null)
            {
                foreach (string name in funds)
                {
                    // Blank fund names are skipped and others trimmed; duplicates are kept as
                    // given.
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        ComboFund.Items.Add(name.Trim());
                    }
                }
            }
            // With no usable fund names the list stays empty with no selection.
            if (ComboFund.Items.Count > 0)
            {
                // Preselects the first fund so Save has a fund without the user opening the list.
                ComboFund.SelectedIndex = 0;
            }

            // The fund selector takes the place of the name fields, which share the same position;
            // LoadLine does the reverse.
            LabelKindValue.Text = Strings.Get("Budget_KindIncome");
            LabelName.Visible = false;
            LabelNameValue.Visible = false;
            ComboFund.Visible = true;
            LabelFund.Visible = true;
            // A new line starts at zero; whether zero may be saved is left to
            // BudgetRules.ValidateAmount.
            NumericAmount.Value = 0m;
            // Runs last because it reads _newIncome, _line and the permission flags set above.
            ApplyLocks();
        }

        /// <summary>Loads an existing budget line into the form.</summary>
        public void LoadLine(BudgetLineModel line, string budgetStatus)
        {
            _newIncome = false;
            // A null line becomes an empty model so later reads of Kind, Comments and
            // OpenAmendment have something to work with.
            _line = line ?? new BudgetLineModel();
            _budgetStatus = string.IsNullOrEmpty(budgetStatus) ? "Draft" : budgetStatus;

            ReadPermissions();

            // The reverse of PrepareNewIncome: an existing line shows its name and hides the fund
            // selector.
            ComboFund.Visible = false;
            LabelFund.Visible = false;
            LabelName.Visible = true;
            LabelNameValue.Visible = true;

            // Any Kind other than exactly "Income", null included, is shown as an expense.
            LabelKindValue.Text = _line.Kind == "Income"
                ? Strings.Get("Budget_KindIncome")
                : Strings.Get("Budget_KindExpense");
            LabelNameValue.Text = _line.Name;

            // The working figure: a pending amendment's proposed amount when one is
            // waiting, otherwise the live amount.
            decimal working = _line.OpenAmendment != null && BudgetRules.IsOpenAmendment(_line.OpenAmendment.Status)
                ? _line.OpenAmendment.ProposedAmount
                : _line.BudgetedAmount;
            // NumericAmount rejects values outside 0..100,000,000, so a stored or proposed figure
            // beyond that range is pulled to the nearest bound here rather than throwing; the line
            // then shows the bound, and saving it would write the bound.
            NumericAmount.Value = Clamp(working);
            TextBoxNotes.Text = _line.Notes;

            // Rebuilt from the newly loaded model so that no comments from an earlier line remain.
            FillComments();
            ApplyLocks();
        }

        /// <summary>
        /// Saves the amount and notes. A new income line goes through AddIncomeLine; an existing
        /// line goes through SaveLine with the version first loaded, and a conflict with a stored
        /// copy opens the comparison sheet.
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            if (!_canEdit)
            {
                Tell(Strings.Get("Budget_NeedEdit"));
                return;
            }

            decimal amount = NumericAmount.Value;
            // A null result means the amount passes; any other value is a code that BudgetMessages
            // turns into text, and nothing is sent to the database.
            string notNow = BudgetRules.ValidateAmount(amount);
            if (notNow != null)
            {
                Tell(BudgetMessages.For(notNow));
                return;
            }

            (int userId, string userName) = Actor();

            // The add path shows its message whatever the outcome and closes only when the result
            // is Ok.
            if (_newIncome)
            {
                // ComboFund is a DropDownList, so Text normally equals the selected item; when the
                // list is empty both may be empty and AddIncomeLine receives that value.
                string fund = ComboFund.SelectedItem as string ?? ComboFund.Text;
                BudgetActionResult result = _budgets.AddIncomeLine(_line.BudgetId, fund, amount, userId, userName);
                Tell(BudgetMessages.For(result.Code));
                if (result.Ok)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
                return;
            }

            // A copy is sent rather than _line, so a failed or conflicting save leaves the loaded
            // line, and its RowVersion, as they were for a later retry or compare.
            BudgetLineModel working = new BudgetLineModel
            {
                LineId = _line.LineId,
                BudgetId = _line.BudgetId,
                Kind = _line.Kind,
                AccountId = _line.AccountId,
                Name = _line.Name,
                BudgetedAmount = amount,
                Notes = TextBoxNotes.Text,
                RowVersion = _line.RowVersion,
                OpenAmendment = _line.OpenAmendment,
                ChangedByName = userName
            };

            // The second argument is the version this form expects the database to hold; a
            // mismatch comes back as Conflict.
            BudgetActionResult saved = _budgets.SaveLine(working, _line.RowVersion, userId, userName);
            // A conflict result without a Stored copy falls through to the plain message below,
            // since there is nothing to show on the conflict sheet.
            if (saved.Conflict && saved.Stored != null)
            {
                using (FormBudgetConflict dialog = new FormBudgetConflict())
                {
                    // The left side is the user's unsaved figures, the right side what the
                    // database now holds.
                    dialog.ShowVersions(BudgetRules.Describe(working), BudgetRules.Describe(saved.Stored));
                    DialogResult choice = OwnedDialog.Show(this, dialog);
                    if (choice == DialogResult.No)
                    {
                        // Leave this sheet so the grid reloads & re-opens the fresh line.
                        DialogResult = DialogResult.OK;
                        Close();
                        return;
                    }
                    // Any choice other than OK or No, including closing the sheet, leaves the form
                    // open with the user's edits untouched.
                    if (choice != DialogResult.OK)
                    {
                        return; // Keep editing.
                    }

                    // Only reached when the user picks OK on the conflict sheet; the retry uses
                    // the resolved line's own RowVersion rather than the one first loaded, because
                    // that stale version is what produced the conflict.
                    BudgetLineModel resolved = BudgetRules.ResolveConflict("KeepMine", working, saved.Stored);
                    if (resolved == null)
                    {
                        return;
                    }
                    // This second save is not checked for a further conflict: if it clashes again,
                    // its message is shown and the form stays open.
                    saved = _budgets.SaveLine(resolved, resolved.RowVersion, userId, userName);
                }
            }

            // Shown for the first save or the retry, whichever ran last; the reload and
            // keep-editing choices returned earlier without a message.
            Tell(BudgetMessages.For(saved.Code));
            if (saved.Ok)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void ButtonAddComment_Click(object sender, EventArgs e)
        {
            if (!_canComment)
            {
                Tell(Strings.Get("Budget_NeedComment"));
                return;
            }
            if (_line.LineId <= 0)
            {
                Tell(Strings.Get("Budget_SaveLineFirst"));
                return;
            }

            (int userId, string userName) = Actor();
            // The raw box text is sent untrimmed; rejecting an empty comment, if it happens, is up
            // to AddComment and comes back as its code.
            BudgetActionResult added = _budgets.AddComment(_line.LineId, TextBoxComment.Text, userId, userName);
            Tell(BudgetMessages.For(added.Code));

            if (added.Ok)
            {
                // The comment is added locally instead of reloading the line, so its time is this
                // machine's clock and its body is trimmed here; the server may store it
                // differently.
                _line.Comments.Add(new BudgetCommentModel
                {
                    AuthorName = userName,
                    Body = TextBoxComment.Text.Trim(),
                    CreatedAt = DateTime.Now
                });
                // Cleared only on success so a rejected comment stays in the box for correction.
                TextBoxComment.Text = string.Empty;
                FillComments();
            }
        }

        /// <summary>
        /// Approve and adopt differ only in their permission flag and database call; RunAmendment
        /// supplies the line id, version and actor to either.
        /// </summary>
        private void ButtonApproveAmendment_Click(object sender, EventArgs e)
        {
            if (!_canApprove)
            {
                Tell(Strings.Get("Budget_NeedApprove"));
                return;
            }
            // The delegate's parameters follow RunAmendment's Func order: line id, row version,
            // user id, user name.
            RunAmendment(delegate (int lineId, int version, int userId, string userName)
            {
                return _budgets.ApproveAmendment(lineId, version, userId, userName);
            });
        }

        private void ButtonAdoptAmendment_Click(object sender, EventArgs e)
        {
            if (!_canAdopt)
            {
                Tell(Strings.Get("Budget_NeedAdopt"));
                return;
            }
            RunAmendment(delegate (int lineId, int version, int userId, string userName)
            {
                return _budgets.AdoptAmendment(lineId, version, userId, userName);
            });
        }

        /// <summary>
        /// Removal is gated by edit permission, not approve. It reuses the amendment path, so a
        /// removal conflict also gets the reload-only sheet.
        /// </summary>
        private void ButtonRemoveIncome_Click(object sender, EventArgs e)
        {
            if (!_canEdit)
            {
                Tell(Strings.Get("Budget_NeedEdit"));
                return;
            }
            // The method group must take (lineId, version, userId, userName) in that order to fit
            // RunAmendment's Func.
            RunAmendment(_budgets.RemoveIncomeLine);
        }

        private void ButtonSendAmendmentBack_Click(object sender, EventArgs e)
        {
            // Sending back uses the same approve permission as approving.
            if (!_canApprove)
            {
                Tell(Strings.Get("Budget_NeedApprove"));
                return;
            }

            (int userId, string userName) = Actor();
            // Called directly rather than through RunAmendment because it also carries the note
            // text, which is sent as typed.
            BudgetActionResult sent = _budgets.SendBackAmendment(
                _line.LineId, _line.RowVersion, TextBoxNote.Text, userId, userName);
            // Shares FinishAmendment with approve, adopt and remove, so its conflict and close
            // handling match theirs.
            FinishAmendment(sent);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(this,
                Strings.Get("BudgetLine_HelpTopic"),
                Strings.Get("BudgetLine_HelpBody"),
                "Expenses");
        }

        /// <summary>
        /// Cancel tells the caller this click wrote nothing. Escape lands here too because the
        /// form's CancelButton is ButtonClose.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>Runs an amendment action (approve or adopt) and reports the result.</summary>
        private void RunAmendment(Func<int, int, int, string, BudgetActionResult> action)
        {
            (int userId, string userName) = Actor();
            // Passes the RowVersion loaded with the line so the database can detect that someone
            // else changed it since.
            BudgetActionResult result = action(_line.LineId, _line.RowVersion, userId, userName);
            // FinishAmendment decides both the message and whether the form closes.
            FinishAmendment(result);
        }

        /// <summary>Reports an amendment action's outcome, offering the conflict sheet.</summary>
        private void FinishAmendment(BudgetActionResult result)
        {
            // Amendment conflicts only offer a reload: choosing No closes the form, and every
            // other choice keeps it open with no retry and no message.
            if (result.Conflict && result.Stored != null)
            {
                // The conflict sheet is disposed when the block ends, whichever choice was made.
                using (FormBudgetConflict dialog = new FormBudgetConflict())
                {
                    // Compares what this form loaded with the stored copy; unlike a save there are
                    // no unsaved edits of the user's to show.
                    dialog.ShowVersions(BudgetRules.Describe(_line), BudgetRules.Describe(result.Stored));
                    DialogResult choice = OwnedDialog.Show(this, dialog);
                    if (choice == DialogResult.No)
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                }
                // Returning here skips Tell, so a conflict never also shows the result code's
                // message.
                return;
            }

            // Non-conflict outcomes, and conflicts that came back without a Stored copy, are
            // reported by code.
            Tell(BudgetMessages.For(result.Code));
            if (result.Ok)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>Disables and relabels controls the current state won't allow.</summary>
        private void ApplyLocks()
        {
            // The locked state only changes the banner text; enabling below depends on permissions
            // and amendment status, not on this flag.
            bool locked = BudgetRules.IsLocked(_budgetStatus);

            LabelLocked.Text = locked ? Strings.Get("BudgetLine_LabelLocked_Text") : string.Empty;

            NumericAmount.Enabled = _canEdit;
            TextBoxNotes.ReadOnly = !_canEdit;
            ButtonSave.Enabled = _canEdit;
            // Only a saved income line of a Draft budget can be removed.
            ButtonRemoveIncome.Visible = !_newIncome && _line.Kind == "Income" && _budgetStatus == "Draft";
            // Visibility depends on line kind and budget status, and enabling depends separately
            // on edit permission; a visible button can still be disabled.
            ButtonRemoveIncome.Enabled = _canEdit;

            // A new income line has no LineId yet, so comments stay disabled until it is saved;
            // the click handler also rejects LineId of zero or less.
            ButtonAddComment.Enabled = _canComment && !_newIncome;

            // Computed once and shared by the send-back button and the pending banner below.
            bool open = _line.OpenAmendment != null && BudgetRules.IsOpenAmendment(_line.OpenAmendment.Status);
            // A missing amendment is passed as a null status, leaving it to BudgetRules whether
            // approving or adopting is allowed.
            ButtonApproveAmendment.Enabled = _canApprove && BudgetRules.CanApproveAmendment(_line.OpenAmendment == null ? null : _line.OpenAmendment.Status);
            ButtonAdoptAmendment.Enabled = _canAdopt && BudgetRules.CanAdoptAmendment(_line.OpenAmendment == null ? null : _line.OpenAmendment.Status);
            // Sending back needs only an open amendment and approve permission, while approve and
            // adopt each ask BudgetRules about the exact status.
            ButtonSendAmendmentBack.Enabled = _canApprove && open;

            if (_line.OpenAmendment != null && open)
            {
                // For example, a live amount of 1000 and a proposed amount of 1250 are each
                // formatted as currency with two decimals in the current culture, then placed into
                // the resource string as its first and second arguments.
                LabelPending.Text = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("BudgetLine_Pending"),
                    _line.BudgetedAmount.ToString("C2", System.Globalization.CultureInfo.CurrentCulture),
                    _line.OpenAmendment.ProposedAmount.ToString("C2", System.Globalization.CultureInfo.CurrentCulture));
            }
            else
            {
                // With no open amendment the banner is blanked so text from an earlier state does
                // not linger.
                LabelPending.Text = string.Empty;
            }
        }

        private void FillComments()
        {
            // Cleared first so each call rebuilds the whole list from _line.Comments.
            ListComments.Items.Clear();
            foreach (BudgetCommentModel comment in _line.Comments)
            {
                // Comments are listed in the order held in _line.Comments, each as local time,
                // author and body.
                ListComments.Items.Add(comment.CreatedAt.ToString("g", System.Globalization.CultureInfo.CurrentCulture)
                                       + "  " + comment.AuthorName + "  " + comment.Body);
            }
        }

        private void ReadPermissions()
        {
            // Each flag comes from a separate named right through UserContext.CanUpdate; no flag
            // implies another.
            _canEdit = UserContext.CanUpdate("BudgetEdit");
            _canComment = UserContext.CanUpdate("BudgetComment");
            _canApprove = UserContext.CanUpdate("BudgetApprove");
            _canAdopt = UserContext.CanUpdate("BudgetAdopt");
        }

        /// <summary>
        /// Keeps a figure within NumericAmount's range before it is assigned, since the control
        /// would not accept it otherwise.
        /// </summary>
        private static decimal Clamp(decimal amount)
        {
            if (amount < 0m) return 0m;
            // Matches NumericAmount.Maximum of 100,000,000; the two must change together or Clamp
            // no longer guards the control. For example, 150,000,000 comes back as 100,000,000 and
            // -20 as 0.
            if (amount > 100000000m) return 100000000m;
            return amount;
        }

        private static (int, string) Actor()
        {
            // UserContext.Current is read on every action, so the actor is whoever is signed in at
            // click time, not at load time.
            CurrentUser user = UserContext.Current;
            if (user == null)
            {
                // With no signed-in user, actions are sent as user 0 named Unknown rather than
                // refused here.
                return (0, "Unknown");
            }
            // A blank username also becomes Unknown; other names are trimmed before being
            // recorded.
            string name = string.IsNullOrWhiteSpace(user.Username) ? "Unknown" : user.Username.Trim();
            // The id is passed as stored, with no check here against zero or negative values.
            return (user.UserId, name);
        }

        private void Tell(string message)
        {
            // Every message uses the form's own title, a single OK button and no icon, whether it
            // reports success or refusal.
            OwnedDialog.ShowMessage(this,
                message,
                Strings.Get("BudgetLine_Form_Text"),
                MessageBoxButtons.OK,
                MessageBoxIcon.None);
        }

        /// <summary>
        /// Disposes the designer container when present; the controls themselves are released
        /// through the base form.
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
        /// Builds the control tree. PanelBody is added before the two bars, and WinForms docks the
        /// later-added controls first, so the header and bottom bar take their edges and the body
        /// fills what is left. LabelName and LabelFund share one position, as do their value
        /// controls, and the two entry points show only one pair at a time. NumericAmount's Maximum
        /// set here is the bound that Clamp must match.
        /// </summary>
        private void InitializeComponent()
        {
            LabelKind = new Label();
            LabelKindValue = new Label();
            LabelName = new Label();
            LabelNameValue = new Label();
            LabelFund = new Label();
            ComboFund = new ComboBox();
            LabelAmount = new Label();
            NumericAmount = new NumericUpDown();
            LabelNotes = new Label();
            TextBoxNotes = new TextBox();
            LabelComments = new Label();
            ListComments = new ListBox();
            TextBoxComment = new TextBox();
            LabelLocked = new Label();
            LabelPending = new Label();
            LabelNote = new Label();
            TextBoxNote = new TextBox();
            ButtonSave = new RockPillButton();
            ButtonAddComment = new RockPillButton();
            ButtonApproveAmendment = new RockPillButton();
            ButtonAdoptAmendment = new RockPillButton();
            ButtonSendAmendmentBack = new RockPillButton();
            ButtonRemoveIncome = new RockPillButton();
            ButtonHelp = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockBottomBar = new RockBottomBar();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            ((System.ComponentModel.ISupportInitialize)NumericAmount).BeginInit();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // LabelKind
            // 
            LabelKind.Font = new System.Drawing.Font("Segoe UI", 14f);
            LabelKind.Location = new System.Drawing.Point(16, 8);
            LabelKind.Name = "LabelKind";
            LabelKind.Size = new System.Drawing.Size(160, 28);
            LabelKind.Text = Strings.Get("BudgetLine_LabelKind_Text");
            // 
            // LabelKindValue
            // 
            LabelKindValue.Font = new System.Drawing.Font("Segoe UI Semibold", 14f);
            LabelKindValue.Location = new System.Drawing.Point(180, 8);
            LabelKindValue.Name = "LabelKindValue";
            LabelKindValue.Size = new System.Drawing.Size(280, 28);
            // 
            // LabelName
            // 
            LabelName.Font = new System.Drawing.Font("Segoe UI", 14f);
            LabelName.Location = new System.Drawing.Point(480, 8);
            LabelName.Name = "LabelName";
            LabelName.Size = new System.Drawing.Size(120, 28);
            LabelName.Text = Strings.Get("BudgetLine_LabelName_Text");
            // 
            // LabelNameValue
            // 
            LabelNameValue.Font = new System.Drawing.Font("Segoe UI Semibold", 14f);
            LabelNameValue.Location = new System.Drawing.Point(610, 8);
            LabelNameValue.Name = "LabelNameValue";
            LabelNameValue.Size = new System.Drawing.Size(500, 28);
            // 
            // LabelFund
            // 
            LabelFund.Font = new System.Drawing.Font("Segoe UI", 14f);
            LabelFund.Location = new System.Drawing.Point(480, 8);
            LabelFund.Name = "LabelFund";
            LabelFund.Size = new System.Drawing.Size(80, 28);
            LabelFund.Text = Strings.Get("BudgetLine_LabelFund_Text");
            LabelFund.Visible = false;
            // 
            // ComboFund
            // 
            ComboFund.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboFund.Font = new System.Drawing.Font("Segoe UI", 14f);
            ComboFund.Location = new System.Drawing.Point(570, 4);
            ComboFund.Name = "ComboFund";
            ComboFund.Size = new System.Drawing.Size(420, 33);
            ComboFund.Visible = false;
            // 
            // LabelAmount
            // 
            LabelAmount.Font = new System.Drawing.Font("Segoe UI", 14f);
            LabelAmount.Location = new System.Drawing.Point(16, 48);
            LabelAmount.Name = "LabelAmount";
            LabelAmount.Size = new System.Drawing.Size(220, 32);
            LabelAmount.Text = Strings.Get("BudgetLine_LabelAmount_Text");
            // 
            // NumericAmount
            // 
            NumericAmount.DecimalPlaces = 2;
            NumericAmount.Font = new System.Drawing.Font("Segoe UI", 14f);
            NumericAmount.Location = new System.Drawing.Point(250, 46);
            NumericAmount.Maximum = new decimal(new int[] { 100000000, 0, 0, 0 });
            NumericAmount.Name = "NumericAmount";
            NumericAmount.Size = new System.Drawing.Size(180, 33);
            // 
            // LabelNotes
            // 
            LabelNotes.Font = new System.Drawing.Font("Segoe UI", 14f);
            LabelNotes.Location = new System.Drawing.Point(460, 48);
            LabelNotes.Name = "LabelNotes";
            LabelNotes.Size = new System.Drawing.Size(80, 32);
            LabelNotes.Text = Strings.Get("BudgetLine_LabelNotes_Text");
            // 
            // TextBoxNotes
            // 
            TextBoxNotes.Font = new System.Drawing.Font("Segoe UI", 14f);
            TextBoxNotes.Location = new System.Drawing.Point(550, 46);
            TextBoxNotes.Name = "TextBoxNotes";
            TextBoxNotes.Size = new System.Drawing.Size(560, 32);
            // 
            // LabelLocked
            // 
            LabelLocked.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelLocked.Location = new System.Drawing.Point(16, 88);
            LabelLocked.Name = "LabelLocked";
            LabelLocked.Size = new System.Drawing.Size(1090, 48);
            // 
            // LabelPending
            // 
            LabelPending.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelPending.Location = new System.Drawing.Point(16, 136);
            LabelPending.Name = "LabelPending";
            LabelPending.Size = new System.Drawing.Size(1090, 28);
            // 
            // LabelComments
            // 
            LabelComments.Font = new System.Drawing.Font("Segoe UI", 14f);
            LabelComments.Location = new System.Drawing.Point(16, 172);
            LabelComments.Name = "LabelComments";
            LabelComments.Size = new System.Drawing.Size(400, 28);
            LabelComments.Text = Strings.Get("BudgetLine_LabelComments_Text");
            // 
            // ListComments
            // 
            ListComments.Font = new System.Drawing.Font("Segoe UI", 12f);
            ListComments.Location = new System.Drawing.Point(16, 204);
            ListComments.Name = "ListComments";
            ListComments.Size = new System.Drawing.Size(1094, 140);
            // 
            // TextBoxComment
            // 
            TextBoxComment.Font = new System.Drawing.Font("Segoe UI", 12f);
            TextBoxComment.Location = new System.Drawing.Point(16, 352);
            TextBoxComment.Name = "TextBoxComment";
            TextBoxComment.Size = new System.Drawing.Size(820, 32);
            // 
            // LabelNote
            // 
            LabelNote.Font = new System.Drawing.Font("Segoe UI", 14f);
            LabelNote.Location = new System.Drawing.Point(16, 396);
            LabelNote.Name = "LabelNote";
            LabelNote.Size = new System.Drawing.Size(280, 28);
            LabelNote.Text = Strings.Get("BudgetLine_LabelNote_Text");
            // 
            // TextBoxNote
            // 
            TextBoxNote.Font = new System.Drawing.Font("Segoe UI", 12f);
            TextBoxNote.Location = new System.Drawing.Point(300, 392);
            TextBoxNote.Name = "TextBoxNote";
            TextBoxNote.Size = new System.Drawing.Size(810, 32);
            // 
            // ButtonSave
            // 
            ButtonSave.CenterText = true;
            ButtonSave.Font = new System.Drawing.Font("Segoe UI Semibold", 11f);
            ButtonSave.IsLight = true;
            ButtonSave.Location = new System.Drawing.Point(8, 8);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.Size = new System.Drawing.Size(210, 48);
            ButtonSave.Text = Strings.Get("BudgetLine_ButtonSave_Text");
            ButtonSave.Click += ButtonSave_Click;
            // 
            // ButtonAddComment
            // 
            ButtonAddComment.CenterText = true;
            ButtonAddComment.Font = new System.Drawing.Font("Segoe UI Semibold", 11f);
            ButtonAddComment.IsLight = true;
            ButtonAddComment.Location = new System.Drawing.Point(226, 8);
            ButtonAddComment.Name = "ButtonAddComment";
            ButtonAddComment.Size = new System.Drawing.Size(160, 48);
            ButtonAddComment.Text = Strings.Get("BudgetLine_ButtonAddComment_Text");
            ButtonAddComment.Click += ButtonAddComment_Click;
            // 
            // ButtonRemoveIncome
            // 
            ButtonRemoveIncome.CenterText = true;
            ButtonRemoveIncome.Font = new System.Drawing.Font("Segoe UI Semibold", 11f);
            ButtonRemoveIncome.IsLight = true;
            ButtonRemoveIncome.Location = new System.Drawing.Point(394, 8);
            ButtonRemoveIncome.Name = "ButtonRemoveIncome";
            ButtonRemoveIncome.Size = new System.Drawing.Size(230, 48);
            ButtonRemoveIncome.Text = "Remove Income Line";
            ButtonRemoveIncome.Click += ButtonRemoveIncome_Click;
            // 
            // ButtonApproveAmendment
            // 
            ButtonApproveAmendment.CenterText = true;
            ButtonApproveAmendment.Font = new System.Drawing.Font("Segoe UI Semibold", 11f);
            ButtonApproveAmendment.IsLight = true;
            ButtonApproveAmendment.Location = new System.Drawing.Point(8, 64);
            ButtonApproveAmendment.Name = "ButtonApproveAmendment";
            ButtonApproveAmendment.Size = new System.Drawing.Size(230, 48);
            ButtonApproveAmendment.Text = Strings.Get("BudgetLine_ButtonApproveAmendment_Text");
            ButtonApproveAmendment.Click += ButtonApproveAmendment_Click;
            // 
            // ButtonAdoptAmendment
            // 
            ButtonAdoptAmendment.CenterText = true;
            ButtonAdoptAmendment.Font = new System.Drawing.Font("Segoe UI Semibold", 11f);
            ButtonAdoptAmendment.IsLight = true;
            ButtonAdoptAmendment.Location = new System.Drawing.Point(246, 64);
            ButtonAdoptAmendment.Name = "ButtonAdoptAmendment";
            ButtonAdoptAmendment.Size = new System.Drawing.Size(220, 48);
            ButtonAdoptAmendment.Text = Strings.Get("BudgetLine_ButtonAdoptAmendment_Text");
            ButtonAdoptAmendment.Click += ButtonAdoptAmendment_Click;
            // 
            // ButtonSendAmendmentBack
            // 
            ButtonSendAmendmentBack.CenterText = true;
            ButtonSendAmendmentBack.Font = new System.Drawing.Font("Segoe UI Semibold", 11f);
            ButtonSendAmendmentBack.IsLight = true;
            ButtonSendAmendmentBack.Location = new System.Drawing.Point(474, 64);
            ButtonSendAmendmentBack.Name = "ButtonSendAmendmentBack";
            ButtonSendAmendmentBack.Size = new System.Drawing.Size(250, 48);
            ButtonSendAmendmentBack.Text = Strings.Get("BudgetLine_ButtonSendAmendmentBack_Text");
            ButtonSendAmendmentBack.Click += ButtonSendAmendmentBack_Click;
            // 
            // ButtonHelp
            // 
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15f);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new System.Drawing.Point(848, 64);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new System.Drawing.Size(120, 48);
            ButtonHelp.Text = Strings.Get("BudgetLine_ButtonHelp_Text");
            ButtonHelp.Click += ButtonHelp_Click;
            // 
            // ButtonClose
            // 
            ButtonClose.CenterText = true;
            ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15f);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new System.Drawing.Point(980, 64);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new System.Drawing.Size(160, 48);
            ButtonClose.Text = Strings.Get("BudgetLine_ButtonClose_Text");
            ButtonClose.Click += ButtonClose_Click;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonSave);
            RockBottomBar.Controls.Add(ButtonAddComment);
            RockBottomBar.Controls.Add(ButtonRemoveIncome);
            RockBottomBar.Controls.Add(ButtonApproveAmendment);
            RockBottomBar.Controls.Add(ButtonAdoptAmendment);
            RockBottomBar.Controls.Add(ButtonSendAmendmentBack);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(1160, 128);
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(1160, 64);
            // 
            // LabelBrand
            // 
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16f);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.Text = Strings.Get("Budget_LabelBrand_Text");
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 16f);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(880, 36);
            LabelPageTitle.Text = Strings.Get("BudgetLine_Form_Text");
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(LabelKind);
            PanelBody.Controls.Add(LabelKindValue);
            PanelBody.Controls.Add(LabelName);
            PanelBody.Controls.Add(LabelNameValue);
            PanelBody.Controls.Add(LabelFund);
            PanelBody.Controls.Add(ComboFund);
            PanelBody.Controls.Add(LabelAmount);
            PanelBody.Controls.Add(NumericAmount);
            PanelBody.Controls.Add(LabelNotes);
            PanelBody.Controls.Add(TextBoxNotes);
            PanelBody.Controls.Add(LabelLocked);
            PanelBody.Controls.Add(LabelPending);
            PanelBody.Controls.Add(LabelComments);
            PanelBody.Controls.Add(ListComments);
            PanelBody.Controls.Add(TextBoxComment);
            PanelBody.Controls.Add(LabelNote);
            PanelBody.Controls.Add(TextBoxNote);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Name = "PanelBody";
            // 
            // FormBudgetLine
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = ButtonClose;
            ClientSize = new System.Drawing.Size(1160, 680);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBudgetLine";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Get("BudgetLine_Form_Text");
            ((System.ComponentModel.ISupportInitialize)NumericAmount).EndInit();
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
