using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Tells the office which backup folders did not get the copy (a drive unplugged, a share
    /// offline), so a missing copy is noticed before it is needed.
    /// </summary>
    public static class BackupLocationNotice
    {
        public static void Warn(IWin32Window owner, IEnumerable<string> paths)
        {
            List<string> list = (paths ?? Enumerable.Empty<string>())
                .Where(p => !string.IsNullOrWhiteSpace(p))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            if (list.Count == 0) return;
            OwnedDialog.ShowMessage(owner,
                "The backup copy could not be written to these folders:" + Environment.NewLine + Environment.NewLine
                    + string.Join(Environment.NewLine, list) + Environment.NewLine + Environment.NewLine
                    + "Check that the drive or network folder is connected.",
                "Backup", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
