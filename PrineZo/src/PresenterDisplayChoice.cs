using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>The display this PC last chose for the projector window, kept in a small local file.</summary>
public static class PresenterDisplayChoice
{
    private sealed class Saved
    {
        public string DisplayId { get; set; } = string.Empty;
    }

    public static string DefaultPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "LorleVel", "presenter-display.json");

    /// <summary>The saved display id, or empty when none is saved or the file cannot be read.</summary>
    public static string Load(string? path = null)
    {
        string file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();
        try
        {
            if (!File.Exists(file)) return string.Empty;
            Saved? saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(file));
            return (saved?.DisplayId ?? string.Empty).Trim();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            SimpleFileLogger.LogWarning("The chosen display could not be read. " + ex.Message);
            return string.Empty;
        }
    }

    /// <summary>Saves the chosen display id; a blank id clears the choice.</summary>
    public static void Save(string displayId, string? path = null)
    {
        string file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();
        try
        {
            string? folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            File.WriteAllText(file, JsonSerializer.Serialize(new Saved { DisplayId = (displayId ?? string.Empty).Trim() }));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("The chosen display could not be saved. " + ex.Message);
        }
    }
}

/// <summary>The size a video still is grabbed at for a slide of a given size.</summary>
public static class PresenterVideoStill
{
    public const int MaxWidth = 1920;
    public const int MaxHeight = 1080;

    /// <summary>The slide size held to 1920 by 1080 with its shape kept, and at least 2 by 2.</summary>
    public static Size FrameSize(Size slide)
    {
        int width = Math.Max(2, slide.Width);
        int height = Math.Max(2, slide.Height);
        double scale = Math.Min(1d, Math.Min(MaxWidth / (double)width, MaxHeight / (double)height));
        return new Size(Math.Max(2, (int)Math.Round(width * scale)), Math.Max(2, (int)Math.Round(height * scale)));
    }
}
