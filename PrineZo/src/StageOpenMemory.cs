/*
 * Remembers across runs whether the stage window was open, as a JSON file holding one Open flag.
 * The file sits beside the stage choice file when that path has a folder, and otherwise at the
 * default path under local application data. Load treats a missing, unreadable or malformed file
 * as closed and logs I/O, access and JSON errors. Save creates the folder and logs I/O and access
 * errors instead of throwing.
 */
using System;
using System.IO;
using System.Text.Json;

namespace PrineZo;

public static class StageOpenMemory
{
    /// <summary>
    /// Names are matched case-insensitively on read, so "open" also loads.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
    {
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
    };

    public static string DefaultPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "LorleVel",
        "stage-open.json");

    /// <summary>
    /// A path with no folder part, such as a bare file name or empty text, gives DefaultPath.
    /// </summary>
    public static string Beside(string stageChoicePath)
    {
        string? folder = Path.GetDirectoryName(stageChoicePath ?? string.Empty);
        if (string.IsNullOrWhiteSpace(folder))
        {
            return DefaultPath;
        }

        return Path.Combine(folder, "stage-open.json");
    }

    public static bool Load(string path)
    {
        string file = FilePath(path);
        try
        {
            if (!File.Exists(file))
            {
                return false;
            }

            // A JSON null literal deserializes to null and counts as closed.
            Saved? saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(file), Json);
            return saved != null && saved.Open;
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
        {
            SimpleFileLogger.LogWarning("The stage open state could not be read. " + ex.Message, null);
            return false;
        }
    }

    public static void Save(bool open, string path)
    {
        string file = FilePath(path);
        try
        {
            string? folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            File.WriteAllText(file, JsonSerializer.Serialize(new Saved { Open = open }, Json));
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("The stage open state could not be saved. " + ex.Message, null);
        }
    }

    /// <summary>
    /// A non-blank path is trimmed; a blank one uses DefaultPath.
    /// </summary>
    private static string FilePath(string path)
    {
        if (!string.IsNullOrWhiteSpace(path))
        {
            return path.Trim();
        }

        return DefaultPath;
    }

    private sealed class Saved
    {
        public bool Open { get; set; }
    }
}
