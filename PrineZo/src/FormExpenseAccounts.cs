/*
 * Manages expense accounts in a dialog. The list shows each account through AccountItem, and
 * selecting one copies its name into the text box. Add and Rename both send that text to Save,
 * which writes through ExpensesDatabase and reloads the list on success. Retire calls
 * RetireAccount and reloads in the same way.
 */
using System;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Adds, renames or retires expense accounts. Retired accounts stay listed (marked) so past
    /// requests keep their names; accounts are never deleted.
    /// </summary>
    public partial class FormExpenseAccounts : Form
    {
        public FormExpenseAccounts()
        {
            InitializeComponent();
            LoadAccounts();
        }

        private void LoadAccounts()
        {
            ListBoxAccounts.Items.Clear();
            foreach (ExpensesDatabase.ExpenseAccount account in ExpensesDatabase.Instance.GetAccounts(false))
            {
                ListBoxAccounts.Items.Add(new AccountItem(account));
            }
        }

        private void ListBoxAccounts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copying the name lets Rename edit it in place; with nothing selected the box is
            // emptied.
            TextBoxName.Text = ListBoxAccounts.SelectedItem is AccountItem item ? item.Account.Name : string.Empty;
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            // Add sends account id 0 with active set, while Rename sends the selected account's
            // id.
            Save(0, true);
        }

        private void ButtonRename_Click(object sender, EventArgs e)
        {
            if (!(ListBoxAccounts.SelectedItem is AccountItem item))
            {
                Tell("Choose an account to rename.");
                return;
            }

            // The account's current active flag is passed back, so renaming a retired account
            // leaves it retired.
            Save(item.Account.AccountId, item.Account.IsActive);
        }

        private void ButtonRetire_Click(object sender, EventArgs e)
        {
            if (!(ListBoxAccounts.SelectedItem is AccountItem item))
            {
                Tell("Choose an account to retire.");
                return;
            }

            // A blank error from the database falls back to a fixed message.
            if (!ExpensesDatabase.Instance.RetireAccount(item.Account.AccountId, out string error))
            {
                Tell(string.IsNullOrWhiteSpace(error) ? "The account could not be retired." : error);
                return;
            }

            LoadAccounts();
        }

        private void Save(int accountId, bool isActive)
        {
            int saved = ExpensesDatabase.Instance.SaveAccount(accountId, TextBoxName.Text, isActive, out string error);
            // Any result of zero or less counts as failure. On success the box is cleared and the
            // list reloaded, which drops the previous selection.
            if (saved <= 0)
            {
                Tell(string.IsNullOrWhiteSpace(error) ? "The account could not be saved." : error);
                return;
            }

            TextBoxName.Clear();
            LoadAccounts();
        }

        private void Tell(string message)
        {
            // Messages go through an owned information box titled with the form's caption.
            OwnedDialog.ShowMessage(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private sealed class AccountItem
        {
            public AccountItem(ExpensesDatabase.ExpenseAccount account)
            {
                Account = account;
            }

            public ExpensesDatabase.ExpenseAccount Account { get; }

            public override string ToString()
            {
                // Inactive accounts show their name with " (retired)" appended.
                return Account.IsActive ? Account.Name : Account.Name + " (retired)";
            }
        }
    }
}
