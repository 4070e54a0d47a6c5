using System.Globalization;
using System.IO;

namespace PrineZo;

/// <summary>An announcement slide kept in the slide library, with the PowerPoint it comes from.</summary>
public sealed class AnnouncementLibrarySlide
{
    public string Title { get; init; } = string.Empty;
    public string PowerPointPath { get; init; } = string.Empty;
}

/// <summary>
/// Where the announcement decks are: the week's newest deck in the announcements folder, its
/// backups, the library's announcement slides and the installed slide backgrounds.
/// </summary>
public static class AnnouncementDeckCatalog
{
    public const string BackupFolderName = "Backups";
    public const string BackgroundsFolderName = "backgrounds";

    /// <summary>The announcements PowerPoint folder from the settings; empty when it is not set.</summary>
    public static string FolderFromSettings()
    {
        try
        {
            return (FormApplicationSettings.Instance?.UserSettings?.PathToAnnouncementsPowerPoints ?? string.Empty).Trim();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The announcements folder could not be read from the settings.", ex);
            return string.Empty;
        }
    }

    /// <summary>
    /// The newest deck in <paramref name="folder"/>: the latest weekly deck by its Sunday and copy
    /// number, else the PowerPoint written last; null when there is none.
    /// </summary>
    public static AnnouncementDeckFile Newest(string folder)
    {
        string root = (folder ?? string.Empty).Trim();
        if (root.Length == 0 || !Directory.Exists(root)) return null;
        List<string> decks;
        try
        {
            decks = Directory.GetFiles(root, "*.pptx")
                .Where(path => !Path.GetFileName(path).StartsWith("~$", StringComparison.Ordinal)
                    && !InstalledTemplates.IsAnnouncementsTemplate(Path.GetFileName(path)))
                .ToList();
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("The announcements folder could not be listed. " + root, ex);
            return null;
        }
        if (decks.Count == 0) return null;

        string chosen = null;
        DateTime bestSunday = DateTime.MinValue;
        int bestVersion = -1;
        foreach (string path in decks)
        {
            if (!AnnouncementWeekFiles.TryParse(path, out AnnouncementNamedDeck named)) continue;
            if (named.Sunday > bestSunday || (named.Sunday == bestSunday && named.Version > bestVersion))
            {
                chosen = path;
                bestSunday = named.Sunday;
                bestVersion = named.Version;
            }
        }
        chosen ??= decks.OrderByDescending(File.GetLastWriteTimeUtc).First();
        string pdf = AnnouncementPdfNames.FindWritten(AnnouncementPdfNames.Intended(chosen)) ?? string.Empty;
        return new AnnouncementDeckFile { PowerPointPath = chosen, PdfPath = pdf };
    }

    /// <summary>Copies a file into the Backups folder beside it with the time in its name; returns the copy's path.</summary>
    public static string Backup(string path)
    {
        string source = (path ?? string.Empty).Trim();
        string folder = Path.Combine(Path.GetDirectoryName(source) ?? string.Empty, BackupFolderName);
        Directory.CreateDirectory(folder);
        string stamp = DateTime.Now.ToString("yyyy-MM-dd HHmmss", CultureInfo.InvariantCulture);
        string target = Path.Combine(folder, Path.GetFileNameWithoutExtension(source) + " " + stamp + Path.GetExtension(source));
        File.Copy(source, target, true);
        return target;
    }

    /// <summary>The library's usable announcement slides, each with the PowerPoint beside its descriptor when there is one.</summary>
    public static IReadOnlyList<AnnouncementLibrarySlide> LibrarySlides(string mediaRoot)
    {
        var slides = new List<AnnouncementLibrarySlide>();
        foreach (SlideDocument document in SlideLibrary.LoadPurpose(SlideLibraryLayout.Announcements, mediaRoot))
        {
            if (document == null || !document.IsUsable) continue;
            SlideDescriptor descriptor = document.Descriptor;
            string pptx = descriptor.Path.Length > 0 ? Path.ChangeExtension(descriptor.Path, ".pptx") : string.Empty;
            slides.Add(new AnnouncementLibrarySlide
            {
                Title = descriptor.Name.Length > 0 ? descriptor.Name : descriptor.BaseName,
                PowerPointPath = pptx.Length > 0 && File.Exists(pptx) ? pptx : string.Empty,
            });
        }
        return slides;
    }

    /// <summary>The slide background pictures installed with the program and kept in the slide library.</summary>
    public static IReadOnlyList<string> BackgroundPictures(string mediaRoot)
    {
        var pictures = new List<string>();
        var folders = new List<string>();
        string seed = SlideLibrary.FindSeedRoot();
        if (seed != null) folders.Add(Path.Combine(seed, BackgroundsFolderName));
        folders.Add(Path.Combine(SlideLibraryLayout.SlidesRoot(mediaRoot), BackgroundsFolderName));
        foreach (string folder in folders)
        {
            if (!Directory.Exists(folder)) continue;
            foreach (string file in Directory.GetFiles(folder).OrderBy(name => name, StringComparer.OrdinalIgnoreCase))
            {
                if (MediaImagePrep.IsImageFile(file)
                    && !pictures.Any(seen => string.Equals(Path.GetFileName(seen), Path.GetFileName(file), StringComparison.OrdinalIgnoreCase)))
                {
                    pictures.Add(file);
                }
            }
        }
        return pictures;
    }
}
