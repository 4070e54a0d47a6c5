using System;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    /// <summary>
    /// Shown when a budget line was saved by someone else meanwhile: this copy beside the stored
    /// one. OK keeps this copy (saves it over the stored one), No reloads the stored one, Cancel
    /// goes back to editing.
    /// </summary>
    public partial class FormBudgetConflict : Form
    {
        public FormBudgetConflict()
        {
            InitializeComponent();
        }

        /// <summary>Fills both boxes; each text is one value a line, as BudgetRules.Describe gives it.</summary>
        public void ShowVersions(string mine, string stored)
        {
            TextBoxMine.Text = Lines(mine);
            TextBoxStored.Text = Lines(stored);
        }

        private static string Lines(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }
    }
}
