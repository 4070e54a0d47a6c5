using PrineZo;
using PrineZo.UI;
using System;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    /// <summary>
    /// FormTrustee is the read-only list of the active trustees, with the
    /// name and term of each. No edit; the list comes from
    /// <see cref="TrusteesDatabase"/> directly and refreshes on demand.
    /// </summary>
    public partial class FormTrustee : Form
    {
        public FormTrustee()
        {
            InitializeComponent();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            GridRows.Columns.Add("Name", Strings.Trustee_ColumnName);
            // Term shows the start month and year, then the position after a dash.
            GridRows.Columns.Add("Term", Strings.Trustee_ColumnTerm);
            GridRows.AutoSizeColumnsMode =
                DataGridViewAutoSizeColumnsMode.Fill;
            foreach (DataGridViewColumn column in GridRows.Columns)
            {
                // In Fill mode the columns share the width, but neither drops below 160 pixels.
                column.MinimumWidth = 160;
            }
            // The list is read when the form loads, not in the constructor, and again on Refresh
            // or a language switch.
            Load += (_, _) => RefreshList();
            TeamsEditAccess.ApplyViewOnly(this);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            TeamHelp.ShowBuiltIn(this, "trustees",
                Strings.Trustee_HelpTopic, Strings.Trustee_HelpBody);
        }

        private void ButtonRefresh_Click(object sender, EventArgs e) { RefreshList(); }

        private void ButtonClose_Click(object sender, EventArgs e) { Close(); }

        /// <summary>Language switched in Settings: refetch and re-render.</summary>
        public void RefreshCaptureCulture()
        {
            RefreshList();
        }

        private void RefreshList()
        {
            // The rows are cleared before the read, so a failed read leaves an empty grid rather
            // than old rows. The error is only logged.
            GridRows.Rows.Clear();
            try
            {
                var trustees = new TrusteesDatabase().GetActiveTrustees();
                foreach (var entry in trustees)
                {
                    PeopleDatabase.Person p = entry.person;
                    TrusteesDatabase.TrusteeAssignment a = entry.assignment;
                    // The month name follows the current culture, which is why a language switch
                    // re-renders the list. With a start date of March 2021 and position "Chair",
                    // Term shows "March 2021 — Chair". With no start date it shows just the
                    // position.
                    string since = a.StartDate.HasValue
                        ? a.StartDate.Value.ToString("MMMM yyyy",
                            System.Globalization.CultureInfo.CurrentCulture)
                        : a.Position;
                    GridRows.Rows.Add(
                        BackgroundCheckLookup.Decorate(
                            (p.FirstName + " " + p.LastName).Trim(), p.PersonId),
                        a.StartDate.HasValue ? since + " — " + a.Position : since);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "Could not read the trustee list.", ex);
            }
        }
    }
}
