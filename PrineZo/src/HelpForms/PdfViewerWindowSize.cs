using System;
using System.IO;
using System.Text.Json;

namespace PrineZo.HelpForms;

/// <summary>Remembers the PDF viewer window's size and state between openings.</summary>
/// <remarks>
/// The size and the maximised state are kept in a small per-user JSON file, so a user does not have
/// to resize the viewer on every launch.
/// </remarks>
public static class PdfViewerWindowSize
{
	/// <summary>The per-user file the viewer window size and state are remembered in.</summary>
	public static string DefaultPath =>
		Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
			"LorleVel",
			"pdf-viewer-window.json");

	/// <summary>The remembered numeric size and state.</summary>
	/// <param name="HasSize">True when both dimensions were remembered as positive values.</param>
	/// <param name="Width">The remembered width in pixels, or zero.</param>
	/// <param name="Height">The remembered height in pixels, or zero.</param>
	/// <param name="Maximized">True when the remembered state was maximised.</param>
	public readonly record struct Remembered(bool HasSize, int Width, int Height, bool Maximized);

	/// <summary>Reads the remembered size and state, tolerating a missing or unreadable file.</summary>
	/// <param name="path">An explicit file to read, or null for <see cref="DefaultPath" />.</param>
	/// <returns>
	/// The remembered data, or a value with <see cref="Remembered.HasSize" /> false when there is
	/// none. A missing, unreadable or malformed file is logged rather than thrown, so the viewer
	/// still opens.
	/// </returns>
	public static Remembered Load(string path)
	{
		string filePath = FilePath(path);
		try
		{
			if (!File.Exists(filePath))
				return default;

			Saved saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(filePath), Json);
			// A file with a zero or negative dimension counts as no remembered size, matching the
			// guard applied by Open.
			if (saved == null || saved.Width < 1 || saved.Height < 1)
				return default;
			return new Remembered(true, saved.Width, saved.Height, saved.Maximized);
		}
		catch (Exception ex) when (ex is IOException
			|| ex is UnauthorizedAccessException
			|| ex is JsonException)
		{
			SimpleFileLogger.LogWarning(
				"The PDF viewer window size could not be read. " + ex.Message);
			return default;
		}
	}

	/// <summary>Writes the window size and state out, creating the directory if it is missing.</summary>
	/// <param name="width">The normal-state width to remember, in pixels.</param>
	/// <param name="height">The normal-state height to remember, in pixels.</param>
	/// <param name="maximized">True when the window is maximised.</param>
	/// <param name="path">An explicit file to write, or null for <see cref="DefaultPath" />.</param>
	public static void Save(int width, int height, bool maximized, string path)
	{
		string filePath = FilePath(path);
		try
		{
			string directory = Path.GetDirectoryName(filePath);
			if (!string.IsNullOrEmpty(directory))
				Directory.CreateDirectory(directory);

			Saved saved = new()
			{
				Width = Math.Max(1, width),
				Height = Math.Max(1, height),
				Maximized = maximized,
			};
			File.WriteAllText(filePath, JsonSerializer.Serialize(saved, Json));
		}
		catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
		{
			// Remembering the size is a convenience. An unwritable store must not take a working
			// viewer down with it.
			SimpleFileLogger.LogWarning(
				"The PDF viewer window size could not be saved. " + ex.Message);
		}
	}

	private static string FilePath(string path)
	{
		// Surrounding whitespace is trimmed, and a blank path means the default file.
		if (!string.IsNullOrWhiteSpace(path))
			return path.Trim();
		return DefaultPath;
	}

	private static readonly JsonSerializerOptions Json = new()
	{
		PropertyNameCaseInsensitive = true,
		WriteIndented = true,
	};

	/// <summary>The file layout.</summary>
	private sealed class Saved
	{
		public int Width { get; set; }
		public int Height { get; set; }
		public bool Maximized { get; set; }
	}
}
