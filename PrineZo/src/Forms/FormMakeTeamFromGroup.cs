/*
 * Dialog that asks what to do with a named group: keep it, and whether to link it. After it closes
 * with OK or Cancel, the caller reads KeepGroup and LinkGroup.
 */
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// Asks what "Make a Team" should do with the group the people were found through.
    /// </summary>
    public partial class FormMakeTeamFromGroup : Form
    {
        public FormMakeTeamFromGroup(string groupName)
            : base()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // Replaces the designer's raw text with the body text formatted around the group name.
            LabelBody.Text = string.Format(Strings.NotificationGroups_MakeTeam_Body, groupName);

            CheckBoxKeep.Checked = true;
            CheckBoxLink.Checked = true;
            // Unchecking Keep forces Link off and disables it, so Link cannot be chosen without
            // Keep. Re-checking Keep only re-enables Link and leaves it unchecked.
            CheckBoxKeep.CheckedChanged += (_, __) =>
            {
                if (CheckBoxKeep.Checked)
                {
                    CheckBoxLink.Enabled = true;
                }
                else
                {
                    CheckBoxLink.Checked = false;
                    CheckBoxLink.Enabled = false;
                }
            };
        }

        public bool KeepGroup => CheckBoxKeep.Checked;

        public bool LinkGroup => CheckBoxKeep.Checked && CheckBoxLink.Checked;
    }
}
