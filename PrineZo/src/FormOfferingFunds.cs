/*
 * Lets the user list and edit offering funds: a read-only grid shows the funds returned by
 * GetFunds(false), and selecting a row copies its id, name and active flag into the editor below
 * it. _fundId tracks the fund being edited, and save, delete and move each pass it to
 * OfferingDatabase and then rebuild the grid through Reload. The _loading flag mutes
 * SelectionChanged while code refills or clears the grid, so those changes don't overwrite the
 * editor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormOfferingFunds : Form
    {
        /// <summary>
        /// Id of the fund in the editor, 0 for a new unsaved fund; Save passes it as is, while
        /// Delete and Move stop when it is 0 or below.
        /// </summary>
        private int _fundId;
        /// <summary>
        /// True while code changes grid rows or selection; GridFunds_SelectionChanged skips
        /// LoadSelected while it is set.
        /// </summary>
        private bool _loading;

        public FormOfferingFunds()
        {
            InitializeComponent();
            UI.LorleVelToolTips.Attach(this);
            UI.RockMnemonic.Apply(this);
            // BuildGrid must run before Reload, because Reload adds row values by column position:
            // id, name, order, active.
            BuildGrid();
            Reload();
        }

        private void BuildGrid()
        {
            GridFunds.AutoGenerateColumns = false;
            GridFunds.AllowUserToAddRows = false;
            GridFunds.AllowUserToDeleteRows = false;
            GridFunds.AllowUserToResizeRows = false;
            GridFunds.MultiSelect = false;
            GridFunds.ReadOnly = true;
            GridFunds.RowHeadersVisible = false;
            GridFunds.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            GridFunds.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            GridFunds.Font = new Font("Segoe UI", 14F);
            GridFunds.RowTemplate.Height = 36;
            OfferingGridHeader.Apply(GridFunds, new Font("Segoe UI", 12F, FontStyle.Bold), "Active");
            GridFunds.Columns.Clear();
            // Hidden column keeps the id so LoadSelected can read it back from the selected row.
            GridFunds.Columns.Add(new DataGridViewTextBoxColumn { Name = "FundId", Visible = false });
            GridFunds.Columns.Add(new DataGridViewTextBoxColumn { Name = "Name", HeaderText = "Name", FillWeight = 50F, SortMode = DataGridViewColumnSortMode.NotSortable });
            GridFunds.Columns.Add(new DataGridViewTextBoxColumn { Name = "SortOrder", HeaderText = "Order", FillWeight = 20F, SortMode = DataGridViewColumnSortMode.NotSortable });
            GridFunds.Columns.Add(new DataGridViewTextBoxColumn { Name = "Active", HeaderText = "Active", FillWeight = 20F, SortMode = DataGridViewColumnSortMode.NotSortable });
        }

        private void Reload()
        {
            // The current id is kept so the same fund is selected again after the rebuild; for
            // example, after a save returns id 7, the row with FundId 7 is reselected, and if no
            // row matches, the editor is cleared.
            int keepId = _fundId;
            _loading = true;
            try
            {
                GridFunds.Rows.Clear();
                foreach (var fund in OfferingDatabase.Instance.GetFunds(false))
                {
                    // Active is shown as the text "Yes" or "No", and LoadSelected compares against
                    // "Yes" exactly, so both places must change together.
                    int row = GridFunds.Rows.Add(fund.FundId, fund.Name, fund.SortOrder, fund.IsActive ? "Yes" : "No");
                    if (fund.FundId == keepId) GridFunds.Rows[row].Selected = true;
                }
            }
            finally { _loading = false; }
            // Runs after _loading is reset, so the editor is filled once for the kept row, or
            // emptied when no row matched.
            if (GridFunds.SelectedRows.Count == 0) ClearEditor(); else LoadSelected();
        }

        private void LoadSelected()
        {
            if (GridFunds.SelectedRows.Count == 0) return;
            DataGridViewRow row = GridFunds.SelectedRows[0];
            _fundId = Convert.ToInt32(row.Cells["FundId"].Value);
            TextBoxFundName.Text = Convert.ToString(row.Cells["Name"].Value);
            CheckBoxFundActive.Checked = string.Equals(Convert.ToString(row.Cells["Active"].Value), "Yes", StringComparison.Ordinal);
        }

        private void ClearEditor()
        {
            _fundId = 0;
            TextBoxFundName.Text = string.Empty;
            CheckBoxFundActive.Checked = true;
            // Under Mono the old row is still selected while ClearSelection raises
            // SelectionChanged, which would load that fund back over the cleared editor.
            _loading = true;
            try { GridFunds.ClearSelection(); }
            finally { _loading = false; }
        }

        private void GridFunds_SelectionChanged(object sender, EventArgs e) { if (!_loading) LoadSelected(); }
        private void ButtonNewFund_Click(object sender, EventArgs e) { ClearEditor(); TextBoxFundName.Focus(); }

        private void ButtonSaveFund_Click(object sender, EventArgs e)
        {
            // A result of 0 or less means failure, with any reason in problem; on success the
            // returned id becomes _fundId so Reload reselects the saved fund.
            int id = OfferingDatabase.Instance.SaveFund(_fundId, TextBoxFundName.Text, CheckBoxFundActive.Checked, out string problem);
            if (id <= 0)
            {
                OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(problem) ? "The fund could not be saved." : problem, "Manage Funds", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _fundId = id; Reload();
        }

        private void ButtonDeleteFund_Click(object sender, EventArgs e)
        {
            if (_fundId <= 0) { OwnedDialog.ShowMessage(this, "Select a fund first.", "Manage Funds", MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
            // Only the answer "Remove", compared without case, goes on to the database call.
            string answer = PrineZoMain.Instance.PromptForResponse("Remove Fund", DeleteConfirmText.Ask(TextBoxFundName.Text, Strings.Get("Delete_NoteFund")), "Remove", false, string.Empty, "Cancel", false);
            if (!string.Equals(answer, "Remove", StringComparison.OrdinalIgnoreCase)) return;
            // Success can still leave the fund in place: when retired is true the fund has gifts
            // and was switched off, which the user is told.
            if (!OfferingDatabase.Instance.RetireFund(_fundId, out bool retired, out string problem))
            {
                OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(problem) ? "The fund could not be removed." : problem, "Manage Funds", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (retired) OwnedDialog.ShowMessage(this, "This fund has gifts, so it was turned off instead of deleted.", "Manage Funds", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Reload();
        }

        private void ButtonMoveUp_Click(object sender, EventArgs e) { Move(-1); }
        private void ButtonMoveDown_Click(object sender, EventArgs e) { Move(1); }

        /// <summary>
        /// direction is -1 for up and 1 for down; the "cannot move further" problem is skipped
        /// silently, so that text must match MoveFund's message exactly.
        /// </summary>
        private void Move(int direction)
        {
            if (_fundId <= 0) return;
            if (!OfferingDatabase.Instance.MoveFund(_fundId, direction, out string problem))
            {
                if (!string.IsNullOrWhiteSpace(problem) && problem != "That fund cannot move further.")
                    OwnedDialog.ShowMessage(this, problem, "Manage Funds", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Reload();
        }

        /// <summary>
        /// Passes the current _fundId, which is 0 when no fund is selected.
        /// </summary>
        private void ButtonGivingLink_Click(object sender, EventArgs e) { FormGivingFundLink.Open(this, _fundId); }

        private void ButtonFundsHelp_Click(object sender, EventArgs e) { HelpForms.FormOfferingHelp.Show(this, "Funds"); }
    }
}
