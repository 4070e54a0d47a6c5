/*
 * Lists the saved churches and hands back the highlighted one through Selected when Choose is
 * pressed. The tenant constructor adds one list item per tenant in the same order, so a list index
 * is also an index into _tenants, which Ok_Click relies on. Selected stays null unless Choose
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Create Empty Database — lets the user pick the saved church that should receive an empty database.</summary>
    public sealed partial class FormSelectChurchProfile : Form
    {
        public FormSelectChurchProfile()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        private IReadOnlyList<ChurchTenant> _tenants = Array.Empty<ChurchTenant>();

        /// <summary>The church whose empty database should be created.</summary>
        public ChurchTenant Selected { get; private set; }

        /// <summary>
        /// Builds the dialog around one made-up tenant and shows it through ScreenshotSampleWindow.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            var sampleTenants = new[]
            {
                new ChurchTenant { Id = 2, ChurchName = "Sample Church", DatabaseName = "sample_church", DatabaseServer = "localhost" }
            };
            var form = new FormSelectChurchProfile(sampleTenants);
            ScreenshotSampleWindow.Show(form, owner);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist before items are added; a
        /// null list is treated as empty, which leaves nothing selected.
        /// </summary>
        public FormSelectChurchProfile(IReadOnlyList<ChurchTenant> tenants) : this()
        {
            _tenants = tenants ?? Array.Empty<ChurchTenant>();
            foreach (var t in _tenants)
            {
                ListBoxChurches.Items.Add($"{t.ChurchName}  ({t.DatabaseName} on {t.DatabaseServer})");
            }
            if (ListBoxChurches.Items.Count > 0)
            {
                ListBoxChurches.SelectedIndex = 0;
            }
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            int i = ListBoxChurches.SelectedIndex;
            // With nothing highlighted SelectedIndex is -1, so the dialog just stays open and
            // Selected keeps its value.
            if (i < 0 || i >= _tenants.Count)
            {
                return;
            }
            Selected = _tenants[i];
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ButtonModuleHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, "Create Empty Database", "Choose the saved church that should receive an empty database. The built-in church is not in this list. Highlight a church and press Choose. Cancel leaves every database as it is. LorleVel™ creates the database only after you confirm on App Settings.", "Create Empty Database");
        }
    }
}
