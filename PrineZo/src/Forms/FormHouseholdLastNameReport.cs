/*
 * Fills a list box with people whose last name matches a household label when the form opens.
 * Close and Escape both close the form, and Help opens a general help dialog.
 */
using PrineZo.HelpForms;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    public partial class FormHouseholdLastNameReport : Form
    {
        public FormHouseholdLastNameReport()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // In the designer, only the layout is built and the database is not queried.
            if (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
                return;

            LoadMatches();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this,
                "Household names",
                "This list shows people whose last name matches a household name.\r\n\r\nIt does not rename anyone. Use it to find household labels that were typed as a person's last name.\r\n\r\nClose returns to People.",
                "People and households");
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void LoadMatches()
        {
            // Clearing first means a repeated call does not duplicate rows.
            _list.Items.Clear();
            List<PeopleDatabase.HouseholdLastNameMatch> matches = PeopleDatabase.Instance.ListLastNamesThatMatchHouseholdLabels();
            if (matches.Count == 0)
            {
                // When nothing matches, one text row is shown instead of an empty list.
                _list.Items.Add("No matching people.");
                return;
            }

            // Match objects are added directly, so each row's text comes from its ToString.
            foreach (PeopleDatabase.HouseholdLastNameMatch match in matches)
                _list.Items.Add(match);
        }
    }
}
