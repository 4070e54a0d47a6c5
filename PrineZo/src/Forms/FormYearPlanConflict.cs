using PrineZo.UI;
using System;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    /// <summary>
    /// Shows two versions of the same year plan entry side by side: the
    /// user's own (mine) and the other one (theirs).
    /// </summary>
    public partial class FormYearPlanConflict : Form
    {
        public FormYearPlanConflict()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the controls it attaches to already exist.
            LorleVelToolTips.Attach(this);

            RockMnemonic.Apply(this);
        }

        /// <summary>
        /// Fills both panes; call after construction and before showing. Which button closed the
        /// dialog is read from DialogResult: OK keeps mine, No keeps theirs, Cancel (also Esc)
        /// closes.
        /// </summary>
        public void ShowVersions(string mine, string theirs)
        {
            TextBoxMine.Text = ScreenLines.Normalize(mine);
            TextBoxTheirs.Text = ScreenLines.Normalize(theirs);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            string title = Strings.Get("YearPlanConflict_HelpTopic");
            string body = Strings.Get("YearPlanConflict_HelpBody");
            HelpForms.FormGeneralHelp.Show(this, title, body, "Monthly calendar", null, null);
        }
    }
}
