using System.Text.Json.Serialization;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// The church's bulletin recipient list on disk.
/// </summary>
public sealed class BulletinRecipientStore
{
	private readonly string _path;

	public BulletinRecipientStore(string path)
	{
		_path = path ?? string.Empty;
	}

	/// <summary>Recipients already saved, cleaned of invalid and duplicate entries -- empty when nothing is stored yet.</summary>
	public List<string> Load()
	{
		try
		{
			if (string.IsNullOrWhiteSpace(_path) || !File.Exists(_path))
			{
				return new List<string>();
			}

			var text = File.ReadAllText(_path);
			var read = JsonSerializer.Deserialize<BulletinRecipientFile>(text, Options());
			// Stored entries pass through the same cleaning as saves, so a hand-edited file cannot
			// add invalid or duplicate addresses.
			return BulletinMail.Clean(read?.Addresses);
		}
		catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
		{
			return new List<string>();
		}
	}

	/// <summary>
	/// Writes cleaned addresses; returns false when the file could not be written, so the caller can
	/// say plainly that nothing was saved.
	/// </summary>
	public bool Save(IEnumerable<string> addresses)
	{
		if (string.IsNullOrWhiteSpace(_path))
		{
			return false;
		}

		try
		{
			var directory = Path.GetDirectoryName(_path);
			if (!string.IsNullOrWhiteSpace(directory))
			{
				Directory.CreateDirectory(directory);
			}

			// Only cleaned addresses are written; invalid ones are dropped silently.
			var file = new BulletinRecipientFile
			{
				Addresses = BulletinMail.Clean(addresses)
			};

			File.WriteAllText(_path, JsonSerializer.Serialize(file, Options()));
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

	// An object with one "addresses" array, so the file can grow later without breaking on a bare array.
	private sealed class BulletinRecipientFile
	{
		public List<string> Addresses { get; set; } = new();
	}
}
