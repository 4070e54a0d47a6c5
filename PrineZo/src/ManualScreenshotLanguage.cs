namespace PrineZo;

/// <summary>
/// Maps between AppLanguage codes and the folder under screenshots/{lang}/
/// that holds each language's manual pictures.
/// </summary>
public static class ManualScreenshotLanguage
{
	public static readonly string[] Folders = new[] { "en", "es", "pt-BR", "ko" };

	public static string FolderFor(string? code)
	{
		// Compared before normalising, because AppLanguage gives "pt", not "pt-BR".
		if (string.Equals(code, "pt-BR", StringComparison.OrdinalIgnoreCase))
		{
			return "pt-BR";
		}

		string normalized = AppLanguage.Normalize(code);
		if (normalized == "pt")
		{
			// AppLanguage collapses both pt tags.
			return "pt-BR";
		}

		if (normalized == "es")
		{
			return "es";
		}

		if (normalized == "ko")
		{
			return "ko";
		}

		// Every unknown, null or empty code falls back to English, so no call returns a folder
		// outside Folders.
		return "en";
	}

	/// <summary>
	/// Reverses FolderFor for the app. Only the pt-BR folder maps back to a different code, "pt".
	/// </summary>
	public static string AppCode(string folder)
	{
		string code = FolderFor(folder);
		return code == "pt-BR" ? "pt" : code;
	}

	/// <summary>
	/// The name each language writes itself in.
	/// </summary>
	public static string Endonym(string folder)
	{
		return FolderFor(folder) switch
		{
			"es" => "Espa\u00f1ol",
			"pt-BR" => "Portugu\u00eas",
			"ko" => "\ud55c\uad6d\uc5b4",
			_ => "English",
		};
	}

	public static string ImagesDirectory(string manualDirectory, string folder)
	{
		return Path.Combine(manualDirectory, "screenshots", FolderFor(folder));
	}
}
