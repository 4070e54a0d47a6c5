/*
 * Asks the user, in a Yes/No warning dialog that names the destination, whether to switch
 * databases, and returns true only if they answer Yes.
 */
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo
{
    public static class DatabaseSwitchConfirm
    {
        public static bool Allow(Form owner, string destination)
        {
            string message = string.Format(CultureInfo.CurrentCulture, Strings.DatabaseSwitch_Confirm, destination);
            DialogResult result = OwnedDialog.ShowMessage(owner, message, Strings.ChooseDatabase_Form_Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            return result == DialogResult.Yes;
        }
    }
}
