/*
 * Shows suggested worship headcount rows in a dialog so the user can confirm them. The constructor
 * adds one list row per suggestion and fills the count label. The caller reads DialogResult and
 * ReplaceSaved after the dialog closes. Save returns OK, and Close or Escape returns Cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormWorshipHeadcountConfirm : Form
    {
        public FormWorshipHeadcountConfirm(IReadOnlyList<WorshipCountSuggestion> rows)
        {
            InitializeComponent();

            LorleVelToolTips.Attach(this); RockMnemonic.Apply(this);

            foreach (WorshipCountSuggestion row in rows)
            {
                // The date uses a fixed invariant yyyy-MM-dd form, while the counts use the
                // current culture.
                var item = new ListViewItem(row.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
                item.SubItems.Add(WorshipServiceKeys.Label(row.ServiceKey));
                // An empty campus key is shown as the primary-campus label.
                item.SubItems.Add(row.CampusKey.Length == 0
                    ? Strings.Get("Headcount_CampusPrimary") : row.CampusKey);
                item.SubItems.Add(row.InPerson.ToString(System.Globalization.CultureInfo.CurrentCulture));
                // A missing online count shows the dash text rather than zero.
                item.SubItems.Add(row.OnlineViewers.HasValue
                    ? row.OnlineViewers.Value.ToString(System.Globalization.CultureInfo.CurrentCulture)
                    : Strings.Get("Headcount_ExposureDash"));
                item.SubItems.Add(row.Source);
                ListViewRows.Items.Add(item);
            }

            LabelCount.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Headcount_ImportConfirm"), rows.Count.ToString(System.Globalization.CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Reflects the toggle even after Cancel, so callers should check DialogResult first.
        /// </summary>
        public bool ReplaceSaved => ToggleReplace.Checked;

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, Strings.Get("Headcount_ConfirmTitle"), Strings.Get("Headcount_ConfirmHelp"), "Announcements", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
