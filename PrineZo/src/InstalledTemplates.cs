namespace PrineZo;

/// <summary>
/// Sets up the church's working folders on first launch: blank Settings paths fill with the
/// standard LorleVel church layout, the folders are created, and the bundled slide template
/// is copied in. Settings already holding a real saved path wins — only blanks are filled,
/// so an existing library is never redirected.
/// </summary>
public static class InstalledTemplates
{
    public const string SermonBackgroundFileName = "SermonSlideBackground.png";
    public const string PrayerBackgroundFileName = "PrayerSlideBackground.png";
    public const string AnnouncementsTemplateFileName = "DefaultAnnouncementsTemplate.pptx";
    public const string SpanishAnnouncementsTemplateFileName = "DefaultAnnouncementsTemplate.es.pptx";
    public const string PortugueseAnnouncementsTemplateFileName = "DefaultAnnouncementsTemplate.pt.pptx";
    public const string KoreanAnnouncementsTemplateFileName = "DefaultAnnouncementsTemplate.ko.pptx";

    /// <summary>
    /// True for the announcements template we ship (every language version) — as opposed to a
    /// church's own saved deck.
    /// </summary>
    public static bool IsAnnouncementsTemplate(string? fileName)
    {
        var name = Path.GetFileName(fileName ?? string.Empty);
        // Only the file name is compared, so a template in any folder counts, and matching ignores
        // case.
        return string.Equals(name, AnnouncementsTemplateFileName, StringComparison.OrdinalIgnoreCase) ||
               string.Equals(name, SpanishAnnouncementsTemplateFileName, StringComparison.OrdinalIgnoreCase) ||
               string.Equals(name, PortugueseAnnouncementsTemplateFileName, StringComparison.OrdinalIgnoreCase) ||
               string.Equals(name, KoreanAnnouncementsTemplateFileName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The announcements template to use. The language-matched version comes first, in the
    /// announcements folder and then among the installed templates; the plain one is the fallback.
    /// When none exists, the language-matched path in the announcements folder is returned.
    /// </summary>
    public static string AnnouncementsTemplatePath(string announcementsFolder)
    {
        var preferred = PreferredAnnouncementsTemplateFileName();
        var preferredPath = Path.Combine(announcementsFolder, preferred);
        // The search order is: preferred language in the church folder, then preferred language in
        // the installed templates, then the plain template in the church folder.
        if (File.Exists(preferredPath)) return preferredPath;

        var installed = ExistingTemplate(TemplatesDirectory(), preferred);
        if (installed != null) return installed;

        var fallback = Path.Combine(announcementsFolder, AnnouncementsTemplateFileName);
        // The returned path may not exist, so callers must handle a missing file.
        return File.Exists(fallback) ? fallback : preferredPath;
    }

    public static void FillBlankPaths(FormApplicationSettings.SettingsData settings, string templatesDirectory, string churchRoot)
    {
        // A null settings object is ignored instead of throwing.
        if (settings == null) return;

        // Saved paths are kept but trimmed and given a trailing separator; only blank paths get
        // the church-root default.
        settings.PathToAnnouncementsPowerPoints = FolderOrDefault(settings.PathToAnnouncementsPowerPoints, Path.Combine(churchRoot, "PowerPoints", "Announcements"));
        settings.PathToPrayerRequestsPowerPoints = FolderOrDefault(settings.PathToPrayerRequestsPowerPoints, Path.Combine(churchRoot, "PowerPoints", "PrayerRequests"));
        settings.PathToSermonPowerPoints = FolderOrDefault(settings.PathToSermonPowerPoints, Path.Combine(churchRoot, "PowerPoints", "Sermons"));
        settings.PathToSermonNotes = FolderOrDefault(settings.PathToSermonNotes, Path.Combine(churchRoot, "SermonNotes"));
        settings.PathToCalendarWordDocuments = FolderOrDefault(settings.PathToCalendarWordDocuments, Path.Combine(churchRoot, "Calendar"));
        settings.PathToMonthlyCalendarBackgrounds = FolderOrDefault(settings.PathToMonthlyCalendarBackgrounds, Path.Combine(churchRoot, "CalendarBackgrounds"));

        // Folders must exist before the template copy runs, though the copy also creates its
        // target folder.
        EnsureDirectories(settings);
        CopyAnnouncementsTemplateIfMissing(settings, templatesDirectory);

        // A background is only filled in when the shipped file exists; otherwise the setting stays
        // blank.
        if (string.IsNullOrWhiteSpace(settings.PathToSermonPowerPointSlideBackground))
        {
            var background = ExistingTemplate(templatesDirectory, SermonBackgroundFileName);
            if (background != null) settings.PathToSermonPowerPointSlideBackground = background;
        }

        if (string.IsNullOrWhiteSpace(settings.PathToPrayerRequestPowerPointSlideBackground))
        {
            var background = ExistingTemplate(templatesDirectory, PrayerBackgroundFileName);
            if (background != null) settings.PathToPrayerRequestPowerPointSlideBackground = background;
        }
    }

    /// <summary>
    /// Desktop shared data: ProgramData when present, otherwise the app folder while developing.
    /// </summary>
    public static string TemplatesDirectory()
    {
        var sharedRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PrineZo", "Templates");
        // A folder counts as a template folder only when the sermon background is present; when
        // neither folder qualifies, the ProgramData path is still returned.
        if (File.Exists(Path.Combine(sharedRoot, SermonBackgroundFileName))) return sharedRoot;

        var localTemplates = Path.Combine(AppContext.BaseDirectory, "Templates");
        if (File.Exists(Path.Combine(localTemplates, SermonBackgroundFileName))) return localTemplates;

        return sharedRoot;
    }

    public static void FillBlankPaths(FormApplicationSettings.SettingsData settings)
    {
        if (settings == null) return;
        FillBlankPaths(settings, TemplatesDirectory(), DefaultChurchRoot(settings.MinistryName));
    }

    /// <summary>
    /// Make sure every folder Settings points at exists, even ones the user saved themselves that
    /// do not exist yet (so the live launch never fails just because a path was typed by hand).
    /// </summary>
    public static void EnsureDirectories(FormApplicationSettings.SettingsData settings)
    {
        if (settings == null) return;

        EnsureDirectory(settings.PathToAnnouncementsPowerPoints);
        EnsureDirectory(settings.PathToPrayerRequestsPowerPoints);
        EnsureDirectory(settings.PathToSermonPowerPoints);
        EnsureDirectory(settings.PathToSermonNotes);
        EnsureDirectory(settings.PathToCalendarWordDocuments);
        EnsureDirectory(settings.PathToMonthlyCalendarBackgrounds);
    }

    /// <summary>
    /// The church-specific default root: the ministry name, letters and digits only ("Church" when
    /// nothing is left), under the shared Documents LorleVel folder.
    /// </summary>
    public static string DefaultChurchRoot(string ministryName)
    {
        // Every character outside ASCII letters and digits is dropped, e.g. "St. Mary's Church"
        // becomes "StMarysChurch"; accented letters are dropped too.
        var clean = System.Text.RegularExpressions.Regex.Replace(ministryName ?? string.Empty, "[^a-zA-Z0-9]", string.Empty);
        if (clean.Length == 0) clean = "Church";
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "LorleVel", clean);
    }

    private static string FolderOrDefault(string? current, string fallback)
    {
        if (!string.IsNullOrWhiteSpace(current)) return WithSeparator(current.Trim());
        return WithSeparator(fallback);
    }

    private static string WithSeparator(string path)
    {
        // On Windows the backslash is forced, so a path that already ends in '/' still gets a '\'
        // appended.
        var sep = OperatingSystem.IsWindows() ? '\\' : Path.DirectorySeparatorChar;
        return path.EndsWith(sep) ? path : path + sep;
    }

    private static void EnsureDirectory(string? path)
    {
        if (string.IsNullOrWhiteSpace(path)) return;
        try
        {
            // Trailing separators are stripped before the folder is created; a failure is logged
            // and does not stop the remaining folders.
            Directory.CreateDirectory(path.TrimEnd('\\', '/'));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError($"Could not create {path}", ex);
        }
    }

    private static void CopyAnnouncementsTemplateIfMissing(FormApplicationSettings.SettingsData settings, string templatesDirectory)
    {
        CopyTemplateIfMissing(settings, templatesDirectory, AnnouncementsTemplateFileName);
        CopyTemplateIfMissing(settings, templatesDirectory, SpanishAnnouncementsTemplateFileName);
        CopyTemplateIfMissing(settings, templatesDirectory, PortugueseAnnouncementsTemplateFileName);
        CopyTemplateIfMissing(settings, templatesDirectory, KoreanAnnouncementsTemplateFileName);
    }

    private static string PreferredAnnouncementsTemplateFileName()
    {
        // Portuguese, then Korean, then Spanish is checked, so if several flags are set the
        // earlier one wins.
        if (AppLanguage.UsingPortuguese) return PortugueseAnnouncementsTemplateFileName;
        if (AppLanguage.UsingKorean) return KoreanAnnouncementsTemplateFileName;
        if (AppLanguage.UsingSpanish) return SpanishAnnouncementsTemplateFileName;
        return AnnouncementsTemplateFileName;
    }

    private static void CopyTemplateIfMissing(FormApplicationSettings.SettingsData settings, string templatesDirectory, string fileName)
    {
        var source = ExistingTemplate(templatesDirectory, fileName);
        // When the shipped file is missing or no announcements folder is set, nothing happens.
        if (source == null || string.IsNullOrWhiteSpace(settings.PathToAnnouncementsPowerPoints)) return;

        var dest = settings.PathToAnnouncementsPowerPoints.TrimEnd('\\', '/');
        try
        {
            Directory.CreateDirectory(dest);
            var target = Path.Combine(dest, fileName);
            // An existing file is never overwritten, so a church's edited copy survives.
            if (!File.Exists(target)) File.Copy(source, target, false);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not copy the announcements template.", ex);
        }
    }

    private static string? ExistingTemplate(string templatesDirectory, string fileName)
    {
        if (string.IsNullOrWhiteSpace(templatesDirectory)) return null;
        var path = Path.Combine(templatesDirectory, fileName);
        return File.Exists(path) ? path : null;
    }
}
