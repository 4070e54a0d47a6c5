/*
 * Keeps one JSON draft per service date in a single folder, named yyyy-MM-dd.json. PathFor builds
 * that name; Load and Save go through BulletinWorkFile, and Dates lists the saved drafts.
 */
using System.Globalization;

namespace PrineZo;

/// <summary>
/// Dated bulletin drafts, one file per service Sunday, in one folder.
/// </summary>
public sealed class BulletinDraftStore
{
	private readonly string _folder;

	public BulletinDraftStore(string folder)
	{
		_folder = folder ?? string.Empty;
	}

	public IReadOnlyList<DateTime> Dates()
	{
		var list = new List<DateTime>();
		if (string.IsNullOrWhiteSpace(_folder) || !Directory.Exists(_folder))
		{
			return list;
		}

		foreach (var file in Directory.GetFiles(_folder, "*.json"))
		{
			var name = Path.GetFileNameWithoutExtension(file);
			// Names that aren't exactly a date, such as notes.json, are skipped.
			if (DateTime.TryParseExact(name, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var when))
			{
				list.Add(when.Date);
			}
		}

		// Sorting ascending and then reversing puts the newest date first.
		list.Sort();
		list.Reverse();
		return list;
	}

	public string PathFor(DateTime serviceDate)
	{
		var name = serviceDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".json";
		return Path.Combine(_folder, name);
	}

	public BulletinWork? Load(DateTime serviceDate) => BulletinWorkFile.Read(PathFor(serviceDate));

	public bool Save(BulletinWork work)
	{
		if (work is null)
		{
			return false;
		}

		// Date() falls back to today, so an unscheduled draft is saved as today's file with a
		// matching ServiceDate.
		work.ServiceDate = work.Date().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		return BulletinWorkFile.Write(PathFor(work.Date()), work);
	}
}
