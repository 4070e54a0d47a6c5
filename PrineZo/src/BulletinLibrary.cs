using System.Globalization;

namespace PrineZo;

/// <summary>
/// Where church bulletins are archived. Each service gets its own dated folder under the church's
/// media root, so a printed Sunday can be reopened later without regenerating it.
/// </summary>
public static class BulletinLibrary
{
	/// <summary>Folder under the church's media root that holds the dated bulletin folders.</summary>
	public const string FolderName = "bulletins";

	/// <summary>Tag every archived bulletin carries, so they cluster together.</summary>
	public const string Tag = "bulletins";

	/// <summary>File name the PDF is archived under inside its service folder.</summary>
	public const string FileName = "bulletin.pdf";

	/// <summary>Sidecar file name next to the PDF.</summary>
	public const string SidecarName = "bulletin.json";

	/// <summary>
	/// Full path of the archived PDF for one service date, under the church's media root: the
	/// bulletins folder, the dated subfolder, then the file itself.
	/// </summary>
	public static string FilePath(DateTime serviceDate, string? mediaRoot = null)
	{
		var root = string.IsNullOrWhiteSpace(mediaRoot)
			? SlideLibraryLayout.DefaultMediaRoot()
			: mediaRoot;

		// Folder named by invariant yyyy-MM-dd, so ArchivedDates can parse it back whatever the
		// culture.
		var dated = Path.Combine(root, FolderName, serviceDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		return Path.Combine(dated, FileName);
	}

	/// <summary>
	/// Writes the PDF to its own dated folder and returns the archived path, or an empty string when
	/// there is no PDF content.
	/// </summary>
	public static string SavePdf(DateTime serviceDate, byte[] pdf, string? mediaRoot = null)
	{
		if (pdf is null || pdf.Length == 0)
		{
			return string.Empty;
		}

		var filePath = FilePath(serviceDate, mediaRoot);
		var dated = Path.GetDirectoryName(filePath);
		if (!string.IsNullOrWhiteSpace(dated))
		{
			Directory.CreateDirectory(dated);
		}

		// Overwrites an earlier PDF for the same date.
		File.WriteAllBytes(filePath, pdf);
		return filePath;
	}

	/// <summary>Path of the sidecar file beside an archived PDF.</summary>
	public static string SidecarPath(DateTime serviceDate, string? mediaRoot = null)
	{
		var dated = Path.GetDirectoryName(FilePath(serviceDate, mediaRoot));
		return Path.Combine(dated ?? string.Empty, SidecarName);
	}

	/// <summary>
	/// Dates with an archived bulletin, newest first. Only folders holding the archived PDF count, so
	/// an empty date folder is never listed.
	/// </summary>
	public static IReadOnlyList<DateTime> ArchivedDates(string? mediaRoot = null)
	{
		var dates = new List<DateTime>();
		var root = string.IsNullOrWhiteSpace(mediaRoot)
			? SlideLibraryLayout.DefaultMediaRoot()
			: mediaRoot;

		var folder = Path.Combine(root, FolderName);
		if (!Directory.Exists(folder))
		{
			return dates;
		}

		// Folders whose names are not exact dates, or that lack the PDF, are skipped.
		foreach (var dir in Directory.GetDirectories(folder))
		{
			var name = Path.GetFileName(dir);
			if (!DateTime.TryParseExact(name, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
			{
				continue;
			}

			if (!File.Exists(Path.Combine(dir, FileName)))
			{
				continue;
			}

			dates.Add(date.Date);
		}

		// Ascending then reversed gives newest first.
		dates.Sort();
		dates.Reverse();
		return dates;
	}
}
