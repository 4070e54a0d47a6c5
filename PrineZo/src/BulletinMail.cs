namespace PrineZo;

/// <summary>
/// Validation and addressing rules for the church's bulletin mailing list. The addresses themselves
/// are stored by <see cref="BulletinRecipientStore"/>.
/// </summary>
public static class BulletinMail
{
	/// <summary>
	/// A light check that this is one address -- one @ with something on each side and a dot past
	/// it, no spaces -- not a full RFC parse.
	/// </summary>
	public static bool IsAddress(string? value)
	{
		if (string.IsNullOrWhiteSpace(value))
		{
			return false;
		}

		var text = value.Trim();
		var at = text.IndexOf('@');
		// The @ must have at least one character on each side.
		if (at <= 0 || at >= text.Length - 1)
		{
			return false;
		}

		var dot = text.IndexOf('.', at);
		return dot > at + 1 && text.IndexOf(' ') < 0;
	}

	/// <summary>
	/// The list as typed, one per line or separated by commas/semicolons, trimmed, with blanks and
	/// case-insensitive duplicates dropped.
	/// </summary>
	public static List<string> Split(string? text)
	{
		var lines = text ?? string.Empty;
		// Carriage returns, commas and semicolons all become line breaks, so CRLF and mixed
		// separators split alike.
		var parts = lines
			.Replace('\r', '\n')
			.Replace(',', '\n')
			.Replace(';', '\n')
			.Split('\n');

		var result = new List<string>();
		foreach (var part in parts)
		{
			var address = part.Trim();
			if (address.Length == 0)
			{
				continue;
			}

			// The first spelling of a duplicate is kept.
			if (result.Exists(item => string.Equals(item, address, StringComparison.OrdinalIgnoreCase)))
			{
				continue;
			}

			result.Add(address);
		}

		return result;
	}

	/// <summary>Trimmed, plausible addresses only, with case-insensitive duplicates dropped.</summary>
	public static List<string> Clean(IEnumerable<string>? addresses)
	{
		var result = new List<string>();
		if (addresses is null)
		{
			return result;
		}

		foreach (var entry in addresses)
		{
			var address = (entry ?? string.Empty).Trim();
			if (!IsAddress(address))
			{
				continue;
			}

			if (result.Exists(item => string.Equals(item, address, StringComparison.OrdinalIgnoreCase)))
			{
				continue;
			}

			result.Add(address);
		}

		return result;
	}

	/// <summary>
	/// Every entry that is not a plausible address, so the list can be checked before sending.
	/// </summary>
	public static List<string> Invalid(string? text)
	{
		var invalid = new List<string>();
		foreach (var line in Split(text))
		{
			if (!IsAddress(line))
			{
				invalid.Add(line);
			}
		}

		return invalid;
	}

	/// <summary>Subject for an outgoing bulletin message.</summary>
	public static string Subject(string? churchName, DateTime serviceDate)
	{
		var name = (churchName ?? string.Empty).Trim();
		// Month name follows the current culture, so subjects differ by machine language.
		var date = serviceDate.ToString("MMMM d, yyyy", System.Globalization.CultureInfo.CurrentCulture);

		return name.Length == 0
			? $"Bulletin – {date}"
			: $"{name} bulletin – {date}";
	}

	/// <summary>
	/// Body text for the outgoing message: the subject line, a blank line, then the note; either one
	/// alone when the other is empty.
	/// </summary>
	public static string Body(string? subject, string? note)
	{
		var line = (subject ?? string.Empty).Trim();
		var extra = (note ?? string.Empty).Trim();

		if (extra.Length == 0)
		{
			return line;
		}

		if (line.Length == 0)
		{
			return extra;
		}

		return line + Environment.NewLine + Environment.NewLine + extra;
	}
}
