using System.Windows.Forms;

namespace System;

// net48 (and Mono's Windows Forms) has no FolderBrowserDialog.UseDescriptionForTitle (it came with
// .NET Core 3.0). The dialog keeps its own title; the description still shows inside it.
internal static class FolderBrowserDialogUseDescriptionForTitleCompat
{
    extension(FolderBrowserDialog dialog)
    {
        public bool UseDescriptionForTitle
        {
            get => false;
            set { }
        }
    }
}
