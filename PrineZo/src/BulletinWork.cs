using System.Globalization;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// One service's bulletin, saved per Sunday so reopening the app keeps the paper and format choices,
/// the included sections and the manual lines.
/// </summary>
public sealed class BulletinWork
{
	/// <summary>Service Sunday this file is for, yyyy-MM-dd. Empty means unscheduled.</summary>
	public string ServiceDate { get; set; } = string.Empty;

	/// <summary>Selected paper stock: letter, legal, a4.</summary>
	public string Paper { get; set; } = "letter";

	/// <summary>Selected sheet format, e.g. single, bifold, trifold.</summary>
	public string Format { get; set; } = "single";

	/// <summary>Cover picture resolution.</summary>
	public int ImageDpi { get; set; } = BulletinImageDpi.Print;

	/// <summary>Cover size choice.</summary>
	public string CoverSize { get; set; } = "large";

	/// <summary>Cover quality choice.</summary>
	public string CoverQuality { get; set; } = "standard";

	/// <summary>Path of the chosen cover picture on disk.</summary>
	public string CoverPath { get; set; } = string.Empty;

	public bool IncludeOrder { get; set; } = true;

	public bool IncludeScripture { get; set; } = true;

	public bool IncludeSermon { get; set; } = true;

	public bool IncludePrayers { get; set; } = true;

	public bool IncludeAnnouncements { get; set; } = true;

	public List<BulletinManualLine> ManualLines { get; set; } = new();

	/// <summary>Service date as the DateTime the date picker uses; today when unscheduled.</summary>
	public DateTime Date()
	{
		// A blank or malformed date falls back to today, so saving such a draft files it under
		// today.
		if (DateTime.TryParseExact(ServiceDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed))
		{
			return parsed.Date;
		}

		return DateTime.Today;
	}
}

/// <summary>
/// Reads one service's draft; a missing or unreadable file just means there is none yet. Writes
/// report failure with false instead of throwing.
/// </summary>
public static class BulletinWorkFile
{
	public static BulletinWork? Read(string? path)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
			{
				return null;
			}

			var text = File.ReadAllText(path);
			return JsonSerializer.Deserialize<BulletinWork>(text, Options());
		}
		catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
		{
			return null;
		}
	}

	public static bool Write(string? path, BulletinWork? work)
	{
		if (string.IsNullOrWhiteSpace(path) || work is null)
		{
			return false;
		}

		try
		{
			var directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrWhiteSpace(directory))
			{
				Directory.CreateDirectory(directory);
			}

			// Blank manual lines are removed from the caller's object before writing, not only
			// from the file.
			work.ManualLines?.RemoveAll(line => line is null || string.IsNullOrWhiteSpace(line.Text));
			File.WriteAllText(path, JsonSerializer.Serialize(work, Options()));
			return true;
		}
		catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
		{
			return false;
		}
	}

	private static JsonSerializerOptions Options() => new()
	{
		WriteIndented = true,
		PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
		PropertyNameCaseInsensitive = true
	};
}
