/*
 * Shows the Windows shell open dialog in folder-picking mode through COM and returns the chosen
 * folder as a full file-system path. RunDialog adjusts the dialog options, opens it at
 * SelectedPath when that folder exists, shows it, and then reads the chosen item's display name.
 * Each COM object and native string it receives is released or freed in a finally block. The
 * private interfaces declare the shell's IFileDialog and IShellItem methods for these calls.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PrineZo;

public sealed partial class FullPathFolderDialog : CommonDialog
{
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string SelectedPath { get; set; } = string.Empty;

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string Title { get; set; } = string.Empty;

	/// <summary>
	/// These option bits are combined in RunDialog. FileSystemPath is the display-name form passed
	/// to GetDisplayName.
	/// </summary>
	private const uint PickFolders = 0x00000020;
	private const uint ForceFileSystem = 0x00000040;
	private const uint PathMustExist = 0x00000800;
	private const uint FileMustExist = 0x00001000;
	private const uint FileSystemPath = 0x80058000;
	/// <summary>
	/// A Show result equal to this value makes RunDialog return false instead of throwing.
	/// </summary>
	private const int Cancelled = unchecked((int)0x800704C7);

	public override void Reset()
	{
		SelectedPath = string.Empty;
		Title = string.Empty;
	}

	protected override bool RunDialog(IntPtr hwndOwner)
	{
		var dialog = (IFileDialog)new FileOpenDialogCom();
		try
		{
			dialog.GetOptions(out var options);
			// Adds folder picking with file-system-only and existing-path rules and clears
			// FileMustExist, while keeping any options the dialog already had.
			options |= PickFolders | ForceFileSystem | PathMustExist;
			options &= ~FileMustExist;
			dialog.SetOptions(options);
			if (!string.IsNullOrWhiteSpace(Title)) dialog.SetTitle(Title);

			var start = SelectedPath ?? string.Empty;
			// The starting folder is set only when SelectedPath names an existing directory;
			// otherwise the dialog chooses its own.
			if (start.Length > 0 && Directory.Exists(start))
			{
				var iid = typeof(IShellItem).GUID;
				if (SHCreateItemFromParsingName(start, IntPtr.Zero, ref iid, out var item) == 0 && item != null)
				{
					// The shell item is released right after SetFolder, whether or not that call
					// throws.
					try { dialog.SetFolder(item); }
					finally { Marshal.ReleaseComObject(item); }
				}
			}

			// Show is declared PreserveSig, so it returns an HRESULT instead of throwing.
			// Cancelled gives false, zero continues, and any other value is raised as an
			// exception.
			var result = dialog.Show(hwndOwner);
			if (result == Cancelled) return false;
			if (result != 0) Marshal.ThrowExceptionForHR(result);
			dialog.GetResult(out var selected);
			try
			{
				// The name comes back as a CoTaskMem string, which must be freed here even if
				// converting it fails.
				selected.GetDisplayName(FileSystemPath, out var name);
				try { SelectedPath = Marshal.PtrToStringUni(name) ?? string.Empty; }
				finally { if (name != IntPtr.Zero) Marshal.FreeCoTaskMem(name); }
			}
			finally { Marshal.ReleaseComObject(selected); }
			// Reports success only when a non-empty path was read.
			return SelectedPath.Length > 0;
		}
		finally { Marshal.ReleaseComObject(dialog); }
	}

	[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
	private static extern int SHCreateItemFromParsingName(string path, IntPtr bind,
		ref Guid iid, out IShellItem item);

	/// <summary>
	/// COM calls these methods by vtable slot, so their order must stay as declared. Reordering or
	/// removing one would call the wrong native method.
	/// </summary>
	[ComImport]
	[Guid("42f85136-db7e-439c-85f1-e4075d135fc8")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	private interface IFileDialog
	{
		[PreserveSig] int Show(IntPtr parent);
		void SetFileTypes(uint count, IntPtr filters);
		void SetFileTypeIndex(uint index);
		void GetFileTypeIndex(out uint index);
		void Advise(IntPtr events, out uint cookie);
		void Unadvise(uint cookie);
		void SetOptions(uint options);
		void GetOptions(out uint options);
		void SetDefaultFolder(IShellItem folder);
		void SetFolder(IShellItem folder);
		void GetFolder(out IShellItem folder);
		void GetCurrentSelection(out IShellItem item);
		void SetFileName([MarshalAs(UnmanagedType.LPWStr)] string name);
		void GetFileName([MarshalAs(UnmanagedType.LPWStr)] out string name);
		void SetTitle([MarshalAs(UnmanagedType.LPWStr)] string title);
		void SetOkButtonLabel([MarshalAs(UnmanagedType.LPWStr)] string text);
		void SetFileNameLabel([MarshalAs(UnmanagedType.LPWStr)] string text);
		void GetResult(out IShellItem item);
		void AddPlace(IShellItem item, int alignment);
		void SetDefaultExtension([MarshalAs(UnmanagedType.LPWStr)] string extension);
		void Close(int result);
		void SetClientGuid(ref Guid guid);
		void ClearClientData();
		void SetFilter(IntPtr filter);
	}

	[ComImport]
	[Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	private interface IShellItem
	{
		void BindToHandler(IntPtr bind, ref Guid handler, ref Guid iid, out IntPtr item);
		void GetParent(out IShellItem parent);
		void GetDisplayName(uint form, out IntPtr name);
		void GetAttributes(uint mask, out uint attributes);
		void Compare(IShellItem other, uint hint, out int order);
	}
}
