using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Keeps the last slide the presenter showed so a restart can put it back up.
/// It is a local file, so it still works when the database or the internet
/// is the thing that just went wrong.
/// </summary>
public static class PresenterFallbackStore
{
    /// <summary>
    /// Shared by Load and Save; case-insensitive names let a hand-edited file with different casing
    /// still load.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        WriteIndented = true
    };

    /// <summary>The default location Save and Load use when no path is given.</summary>
    public static string DefaultPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "LorleVel",
        "presenter-fallback.json");

    /// <summary>Reads the saved slide, or a blank one when there isn't one — no file, a bad file, or a locked file all come back as blank rather than a crash.</summary>
    public static PresenterFallbackSlide Load(string path)
    {
        string file = FilePath(path);
        try
        {
            if (!File.Exists(file))
            {
                return new PresenterFallbackSlide();
            }

            // A file holding the JSON literal null deserializes to null instead of throwing, so it
            // is handled on its own below.
            PresenterFallbackSlide? slide = JsonSerializer.Deserialize<PresenterFallbackSlide>(File.ReadAllText(file), Json);
            if (slide is null)
            {
                return new PresenterFallbackSlide();
            }

            // The same tidying Save does, so a file edited by hand comes back in the shape Save
            // would have written.
            slide.Text = (slide.Text ?? string.Empty).Trim();
            slide.ImagePath = (slide.ImagePath ?? string.Empty).Trim();
            slide.FadeMilliseconds = PresenterFade.Clamp(slide.FadeMilliseconds);
            if (slide.TextStyle is not null)
            {
                slide.TextStyle = slide.TextStyle.Normalized();
            }
            return slide;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            // Don't fail the worship service because the fallback file is unreadable.
            SimpleFileLogger.LogWarning("The presenter fallback could not be read. " + ex.Message);
            return new PresenterFallbackSlide();
        }
    }

    /// <summary>Writes the slide, clamped and tidied first so a half-edited selection can't save rubbish. Returns whether it reached disk.</summary>
    public static bool Save(PresenterFallbackSlide slide, string path)
    {
        // A null slide is saved as a blank one, so Load later returns blank instead of failing.
        // The passed-in slide is tidied in place, so the caller sees the trimmed values too.
        PresenterFallbackSlide value = slide ?? new PresenterFallbackSlide();
        value.Text = (value.Text ?? string.Empty).Trim();
        value.ImagePath = (value.ImagePath ?? string.Empty).Trim();
        value.FadeMilliseconds = PresenterFade.Clamp(value.FadeMilliseconds);
        if (value.TextStyle is not null)
        {
            value.TextStyle = value.TextStyle.Normalized();
        }

        string file = FilePath(path);
        try
        {
            // A bare file name has no directory part; CreateDirectory is skipped for it rather
            // than being given an empty string.
            string? directory = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(file, JsonSerializer.Serialize(value, Json));
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("The presenter fallback could not be saved. " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// A blank or whitespace path falls back to DefaultPath; any other path is trimmed and used as
    /// given.
    /// </summary>
    private static string FilePath(string? path) => string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();
}
