using System.Windows.Forms;

namespace PrineZo
{
    // The Backups window (FormAccountBackups: the church's backup copies, schedule and restore)
    // opened from App settings and the membership import.
    public static class FormResticBackups
    {
        public static DialogResult Open(IWin32Window owner)
        {
            using var form = new FormAccountBackups();
            return OwnedDialog.Show(owner, form);
        }
    }
}
