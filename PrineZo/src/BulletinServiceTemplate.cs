using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>
/// The church's standing order of service, saved so every Sunday's bulletin starts with the same
/// shape instead of an empty order.
/// </summary>
public sealed class BulletinServiceTemplate
{
	public List<BulletinTemplateItem> Items { get; set; } = new();
}

/// <summary>
/// Loads and saves the standing order. A missing or unreadable file just means there is no standing
/// order yet.
/// </summary>
public sealed class BulletinTemplateStore
{
	private readonly string _path;

	public BulletinTemplateStore(string path)
	{
		_path = path ?? string.Empty;
	}

	/// <summary>True once there is a real standing order saved for this church.</summary>
	public bool HasSavedItems => Load().Items.Count > 0 && File.Exists(_path);

	public BulletinServiceTemplate Load()
	{
		try
		{
			if (string.IsNullOrWhiteSpace(_path) || !File.Exists(_path))
			{
				return new BulletinServiceTemplate();
			}

			var text = File.ReadAllText(_path);
			var read = JsonSerializer.Deserialize<BulletinServiceTemplate>(text, JsonOptions());
			if (read?.Items is null)
			{
				return new BulletinServiceTemplate();
			}

			// Entries with neither a title nor fixed text are dropped on load, matching what Save
			// writes.
			read.Items.RemoveAll(item => item is null || (string.IsNullOrWhiteSpace(item.Title) && string.IsNullOrWhiteSpace(item.FixedText)));
			return read;
		}
		catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
		{
			return new BulletinServiceTemplate();
		}
	}

	public bool Save(BulletinServiceTemplate template)
	{
		var cleaned = new List<BulletinTemplateItem>();
		if (template?.Items is not null)
		{
			foreach (var item in template.Items)
			{
				if (item is null)
				{
					continue;
				}

				var title = (item.Title ?? string.Empty).Trim();
				var fixedText = (item.FixedText ?? string.Empty).Trim();
				if (title.Length == 0 && fixedText.Length == 0)
				{
					continue;
				}

				cleaned.Add(new BulletinTemplateItem
				{
					Title = title,
					FixedText = fixedText
				});
			}
		}

		var directory = Path.GetDirectoryName(_path);
		if (!string.IsNullOrWhiteSpace(directory))
		{
			Directory.CreateDirectory(directory);
		}

		var file = new BulletinServiceTemplate { Items = cleaned };
		// Save throws on write failure rather than returning false.
		File.WriteAllText(_path, JsonSerializer.Serialize(file, JsonOptions()));
		return true;
	}

	private static JsonSerializerOptions JsonOptions() => new()
	{
		WriteIndented = true,
		PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
		PropertyNameCaseInsensitive = true
	};
}
