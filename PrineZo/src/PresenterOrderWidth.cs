using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// The width of the presenter's order column, beside the preview. The arithmetic and
/// the stored value are pure and testable; the presenter window owns the splitter.
/// </summary>
public static class PresenterOrderWidth
{
    /// <summary>The floor the column keeps while the preview still fits beside it.</summary>
    public const int Minimum = 280;

    /// <summary>The narrowest default width when nothing has been saved yet.</summary>
    public const int DefaultNarrow = 320;

    /// <summary>The widest default width when nothing has been saved yet.</summary>
    public const int DefaultWide = 520;

    /// <summary>
    /// The column's width this machine settled on, or 0 when nothing has been saved yet.
    /// Missing, empty or unreadable → 0 and no failure; one bad file never stops the
    /// worship service from opening — it falls back to the presets.
    /// </summary>
    public static int Load(string? path)
    {
        // Blank paths fall back to DefaultPath, just as Save does.
        string file = FilePath(path);
        try
        {
            if (!File.Exists(file))
            {
                return 0;
            }

            Saved? saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(file), Json);
            // A negative stored width is read as nothing saved.
            return saved is null ? 0 : Math.Max(0, saved.Width);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            SimpleFileLogger.LogWarning("The presenter column width could not be read. " + ex.Message);
            return 0;
        }
    }

    /// <summary>
    /// Writes the column's current width. Unwritable is logged and swallowed — the width
    /// lives only for the rest of this run.
    /// </summary>
    public static void Save(int width, string? path = null)
    {
        string file = FilePath(path);
        try
        {
            string? directory = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // A negative width is saved as 0, which Load treats as unset.
            var saved = new Saved { Width = Math.Max(0, width) };
            File.WriteAllText(file, JsonSerializer.Serialize(saved, Json));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("The presenter column width could not be saved. " + ex.Message);
        }
    }

    /// <summary>
    /// The width the column should take. A saved width wins but is clamped into what
    /// this window can hold. Before anything is saved, 30% of the window is used, kept
    /// between <see cref="DefaultNarrow"/> and <see cref="DefaultWide"/>. The preview
    /// keeps at least 60% of the window, and never less than 160 or
    /// <paramref name="previewMin"/>.
    /// </summary>
    public static int Choose(int saved, int inner, int splitter, int previewMin)
    {
        int available = Math.Max(0, inner - Math.Max(0, splitter));
        // Example: an 1800 px window gives 540, which is capped at DefaultWide, 520. A 900 px
        // window gives 270, which is raised to DefaultNarrow, 320.
        int preset = Math.Max(0, inner) * 30 / 100;
        int ideal = Math.Min(DefaultWide, Math.Max(DefaultNarrow, preset));
        int desired = saved > 0 ? saved : ideal;

        // The preview keeps at least 60% of the window.
        int fitPreview = Math.Max(0, inner) * 60 / 100;
        int offScreen = Math.Max(Math.Max(160, previewMin), fitPreview);
        int fits = available - offScreen;
        // When the preview's share leaves less than 160 px for the column, half of the available
        // width is used instead.
        if (fits < 160)
        {
            // Example: a 600 px window with an 8 px splitter has 592 available, minus 360 for the
            // preview gives 232, and the column ends up at 232.
            fits = Math.Max(2, available / 2);
        }

        // The fixed floor only applies if the preview still fits to its right — a
        // narrow window halves rather than the preview collapsing to nothing.
        int floor = Math.Min(Minimum, fits);
        if (desired < floor)
        {
            desired = floor;
        }

        if (desired > fits)
        {
            desired = fits;
        }

        // The result is never below 2 px.
        return Math.Max(2, desired);
    }

    private static string FilePath(string? path) => string.IsNullOrWhiteSpace(path) ? DefaultPath : path.Trim();

    /// <summary>The default location Load and Save use when no path is given.</summary>
    public static string DefaultPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "LorleVel", "presenter-order-width.json");

    private sealed class Saved
    {
        public int Width { get; set; }
    }

    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        WriteIndented = true
    };
}
