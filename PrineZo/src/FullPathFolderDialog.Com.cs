using System.Runtime.InteropServices;

namespace PrineZo;

public sealed partial class FullPathFolderDialog
{
	/// <summary>
	/// The shell's file-open dialog object (CLSID_FileOpenDialog). Creating it gives the
	/// IFileDialog the folder picker drives.
	/// </summary>
	[ComImport]
	[Guid("DC1C5A9C-E88A-4dde-A5A1-60F82A20AEF7")]
	[ClassInterface(ClassInterfaceType.None)]
	private class FileOpenDialogCom
	{
	}
}
