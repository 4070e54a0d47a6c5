/*
 * Loads and checks the screenshot manifest for the user manual, decides whether a live window is
 * the screen an entry describes, and finds where the manual folder sits on disk. Matching compares
 * the live form type first and then the caption, testing the caption against the English text and
 * its translations from the Strings resources. Translations come from two caches that share one
 * lock: one for the current UI culture, rebuilt when the culture name changes, and one across the
 * invariant set plus three fixed cultures, built on first use. ResetTitleMap clears both caches so
 * the next lookup reads the resources again.
 */
namespace PrineZo;

using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text.Json;
using System.Threading;

public static partial class ManualScreenshotLanguageRefresh
{
    /// <summary>
    /// One recorded caption setting: the type, the field, the property, and the
    /// key that names the setting.
    /// </summary>
    private readonly record struct CaptionBinding(
        string TypeName, string Field, string Property, string Key);

    /// <summary>
    /// Disposable scope that decrements the shared _applying counter when it is disposed.
    /// </summary>
    private sealed class ApplyScope : IDisposable
    {
        /// <summary>
        /// Starts at 0 and becomes 1 on the first Dispose, so that the counter is decremented at
        /// most once per scope.
        /// </summary>
        private int _disposed;

        public void Dispose()
        {
            // Exchange returns the old value, so only the first of several Dispose calls, even
            // calls on different threads, sees 0 and decrements.
            if (System.Threading.Interlocked.Exchange(ref _disposed, 1) == 0)
                System.Threading.Interlocked.Decrement(ref _applying);
        }
    }
}

/// <summary>One screen-shot target from the manual manifest.</summary>
public sealed class ManualScreenshotEntry
{
    public string Title { get; init; } = "";
    public string FileName { get; init; } = "";
    public string OpenInstructions { get; init; } = "";
    public string FormType { get; init; } = "";

    /// <summary>Other form types that count as this screen.</summary>
    public List<string> AlsoMatchFormTypes { get; init; } = new();

    /// <summary>
    /// The steps that open this screen. Empty for the main window and for
    /// entries handled by ManualOnly.
    /// </summary>
    public List<ManualScreenshotOpenStep> HowToOpen { get; init; } = new();

    public string AfterCaptureHandler { get; init; } = "";

    public string RequireVisibleControl { get; init; } = "";

    public string RequireSelectedTab { get; init; } = "";

    public string RequireInViewControl { get; init; } = "";

    public string RequireInViewWords { get; init; } = "";
    public List<string> RequireHiddenControls { get; init; } = new();

    /// <summary>
    /// Null or empty skips this caption check; otherwise the text is tested in English and in its
    /// translations in every language.
    /// </summary>
    public string? WindowTitleContains { get; init; }
    public string? WindowTitleExcludes { get; init; }

    /// <summary>When true, the screen-shot tool dismisses this screen after capture.</summary>
    public bool DismissAfterCapture { get; init; }

    /// <summary>When true, the screen-shot tool hides this screen after capture instead of closing it.</summary>
    public bool HideAfterCapture { get; init; }
    public bool WaitForSignIn { get; init; }
    public bool ManualOnly { get; init; }
    public bool PrepareEvenIfOpen { get; init; }
    public bool SkipIfUnavailable { get; init; }

    /// <summary>
    /// True when the tool can bring this screen up by itself through its
    /// HowToOpen steps.
    /// </summary>
    public bool OpenFromHandler => !ManualOnly && HowToOpen.Count > 0;

    /// <summary>
    /// True when the open window is told apart by the controls it shows rather
    /// than by its caption.
    /// </summary>
    public bool IdentifiedByView()
    {
        if (!string.IsNullOrWhiteSpace(RequireVisibleControl) ||
            !string.IsNullOrWhiteSpace(RequireSelectedTab) ||
            !string.IsNullOrWhiteSpace(RequireInViewControl))
            return true;

        // A null list counts as no hidden-control requirement, so the entry falls back to caption
        // matching.
        return RequireHiddenControls != null && RequireHiddenControls.Count > 0;
    }

    /// <summary>
    /// Checks run in a set order: form type, then the alternate-type shortcut, then the excluded
    /// caption text, then view identification, then the required caption text. For example, with
    /// FormType "FormA" and AlsoMatchFormTypes ["FormB"], a live "FormB" returns true whatever its
    /// title, while a live "FormA" must still pass the caption tests.
    /// </summary>
    public bool Matches(string formTypeName, string windowTitle)
    {
        if (string.IsNullOrWhiteSpace(FormType))
            return false;

        bool primaryType = string.Equals(FormType, formTypeName, StringComparison.Ordinal);
        if (!primaryType && !IsAlternateForm(formTypeName))
            return false;

        // An alternate form type counts as this screen whatever its caption.
        if (!primaryType)
            return true;

        // A null title is treated as empty, so it fails any non-empty required text but is never
        // rejected by the excluded text.
        string title = windowTitle ?? "";

        // A caption holding the excluded text belongs to a different screen.
        if (!string.IsNullOrEmpty(WindowTitleExcludes) &&
            TitleContains(title, WindowTitleExcludes, TranslationsInEveryLanguage(WindowTitleExcludes)))
            return false;

        // The screen is identified by what is open inside it, not by its caption.
        if (IdentifiedByView())
            return true;

        if (!string.IsNullOrEmpty(WindowTitleContains))
        {
            // Translations from every shipped language are used here, not just the current
            // culture, so a caption in any of those languages still matches.
            bool containsNeedle = TitleContains(title, WindowTitleContains, TranslationsInEveryLanguage(WindowTitleContains));

            // The caption may also hold the manifest's exact Title text instead.
            bool exactTitle = !string.IsNullOrWhiteSpace(Title) &&
                              TitleContains(title, Title, TranslationsInEveryLanguage(Title));
            if (!containsNeedle && !exactTitle)
                return false;
        }

        return true;
    }

    /// <summary>The current-culture display text for an English caption, or the caption itself.</summary>
    public static string LocalizedCaption(string english)
    {
        // Returns the first current-culture translation stored for the trimmed English text, or
        // the trimmed text itself when there is none. An entry that gathered two translations
        // returns the one added first.
        if (string.IsNullOrWhiteSpace(english))
            return string.Empty;

        string needle = english.Trim();
        string[] translations = TranslationsOf(needle);
        return translations.Length == 0 ? needle : translations[0];
    }

    /// <summary>True when a live window title contains the English needle or a translated needle.</summary>
    public static bool TitleContains(string? liveTitle, string englishNeedle, IEnumerable<string>? translations)
    {
        // An empty needle matches any title. All comparisons are ordinal and ignore case, and
        // trimmed translations are matched as substrings of the title.
        if (string.IsNullOrEmpty(englishNeedle))
            return true;

        string title = liveTitle ?? "";
        if (title.Contains(englishNeedle, StringComparison.OrdinalIgnoreCase))
            return true;

        if (translations == null)
            return false;

        foreach (string translation in translations)
        {
            if (!string.IsNullOrWhiteSpace(translation) &&
                title.Contains(translation.Trim(), StringComparison.OrdinalIgnoreCase))
                return true;
        }

        return false;
    }

    /// <summary>True when a live caption equals the English caption or one of its translations exactly.</summary>
    public static bool CaptionEquals(string? liveCaption, string englishCaption)
    {
        // Unlike TitleContains, this needs the whole trimmed caption to be equal, and it checks
        // only the current-culture translations of the exact English text.
        if (string.IsNullOrEmpty(englishCaption))
            return true;

        string live = (liveCaption ?? "").Trim();
        string english = englishCaption.Trim();
        if (string.Equals(live, english, StringComparison.OrdinalIgnoreCase))
            return true;

        foreach (string translation in TranslationsOf(english))
        {
            if (string.Equals(live, translation.Trim(), StringComparison.OrdinalIgnoreCase))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Current-culture translations for one resource string, plus those of every
    /// resource string that holds it as whole words.
    /// </summary>
    private static string[] FilterTranslations(string englishNeedle)
    {
        // Collects the exact translations first, then adds the translations of every map key that
        // holds the needle as whole words. Entries are deduplicated ignoring case, in the order
        // they were first seen.
        if (string.IsNullOrWhiteSpace(englishNeedle))
            return Array.Empty<string>();

        var found = new List<string>();
        void add(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return;

            string trimmed = value.Trim();
            for (int index = 0; index < found.Count; index++)
            {
                if (string.Equals(found[index], trimmed, StringComparison.OrdinalIgnoreCase))
                    return;
            }
            found.Add(trimmed);
        }

        foreach (string translation in TranslationsOf(englishNeedle))
            add(translation);

        string needle = englishNeedle.Trim();
        // Needles shorter than three characters skip the whole-word scan, so a short needle
        // returns only its own translations.
        if (needle.Length < 3)
            return found.ToArray();

        foreach (KeyValuePair<string, string[]> pair in TitleMap())
        {
            if (ContainsAsWords(pair.Key, needle))
                foreach (string translation in pair.Value)
                    add(translation);
        }

        return found.ToArray();
    }

    /// <summary>True when the needle appears in the haystack at a word boundary, not as an inner run.</summary>
    private static bool ContainsAsWords(string haystack, string needle)
    {
        // Each search resumes after the end of the last hit, and the first hit with no letter or
        // digit on either side wins. For example, "Print" in "Reprint Print" first hits inside
        // "Reprint", where the preceding 'e' fails the test, then hits the standalone word and
        // returns true.
        for (int index = haystack.IndexOf(needle, StringComparison.OrdinalIgnoreCase);
             index >= 0;
             index = haystack.IndexOf(needle, index + needle.Length, StringComparison.OrdinalIgnoreCase))
        {
            bool leadingOk = index == 0 || !char.IsLetterOrDigit(haystack[index - 1]);
            int end = index + needle.Length;
            bool trailingOk = end >= haystack.Length || !char.IsLetterOrDigit(haystack[end]);
            if (leadingOk && trailingOk)
                return true;
        }

        return false;
    }

    /// <summary>
    /// The lookup is case-insensitive because the map is built with an OrdinalIgnoreCase comparer,
    /// and the needle is trimmed to match the trimmed keys.
    /// </summary>
    private static string[] TranslationsOf(string englishNeedle)
    {
        if (string.IsNullOrWhiteSpace(englishNeedle))
            return Array.Empty<string>();

        Dictionary<string, string[]> map = TitleMap();
        return map.TryGetValue(englishNeedle.Trim(), out string[]? translations) && translations != null
            ? translations
            : Array.Empty<string>();
    }

    // The key -> translation map reads the .resx files, so it is computed once
    // and kept for the run; the translations never change while it runs.
    private static readonly object TitleMapGate = new object();
    /// <summary>
    /// The culture name the cached current-culture map was built for. It is compared ordinally with
    /// CurrentUICulture.Name.
    /// </summary>
    private static string _titleMapCulture = "";
    private static Dictionary<string, string[]> _titleMap = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Forgets the cached translation maps so they are built again on the next ask.</summary>
    public static void ResetTitleMap()
    {
        // Clears under the same lock the builders take, so a reset cannot interleave with a map
        // that is being built.
        lock (TitleMapGate)
        {
            _titleMapCulture = "";
            _titleMapReady = false;
            _titleMap = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            _everyLanguage = null;
        }
    }

    /// <summary>
    /// Separates a map that has not been built from one that was built and came out empty, so an
    /// empty result is still cached.
    /// </summary>
    private static bool _titleMapReady;

    // Built once, on the first ask: the supported cultures' resource files are
    // read at that ask and never again.
    private static Dictionary<string, string[]>? _everyLanguage;

    /// <summary>
    /// The same needle's translations in every language the application ships,
    /// not only the one that is showing now.
    /// </summary>
    private static string[] TranslationsInEveryLanguage(string englishNeedle)
    {
        // Widens FilterTranslations with the all-language map, first by an exact key and then, for
        // needles of three or more characters, by a whole-word match against every English key in
        // that map.
        if (string.IsNullOrWhiteSpace(englishNeedle))
            return Array.Empty<string>();

        var found = new List<string>();
        void add(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return;

            string trimmed = value.Trim();
            for (int index = 0; index < found.Count; index++)
            {
                if (string.Equals(found[index], trimmed, StringComparison.OrdinalIgnoreCase))
                    return;
            }
            found.Add(trimmed);
        }

        foreach (string translation in FilterTranslations(englishNeedle))
            add(translation);

        Dictionary<string, string[]> map = EveryLanguageMap();
        string needle = englishNeedle.Trim();
        if (map.TryGetValue(needle, out string[]? translations) && translations != null)
            foreach (string translation in translations)
                add(translation);

        if (needle.Length < 3)
            return found.ToArray();

        foreach (KeyValuePair<string, string[]> pair in map)
            if (ContainsAsWords(pair.Key, needle))
                foreach (string translation in pair.Value)
                    add(translation);

        return found.ToArray();
    }

    /// <summary>The same map, built once across every shipped culture.</summary>
    private static Dictionary<string, string[]> EveryLanguageMap()
    {
        // Returns the cached map once it is built, until ResetTitleMap clears it. If reading
        // resources throws, the exception is swallowed and whatever was gathered, possibly
        // nothing, is cached.
        lock (TitleMapGate)
        {
            if (_everyLanguage != null)
                return _everyLanguage;

            var map = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            try
            {
                var manager = new System.Resources.ResourceManager(
                    "PrineZo.Resources.Strings",
                    typeof(Strings).Assembly);

                // The invariant set supplies the English base text. Each of its string entries
                // becomes a map key, and every other set is looked up by the same resource key.
                ResourceSet? fallback = manager.GetResourceSet(CultureInfo.InvariantCulture, createIfNotExists: true, tryParents: true);
                if (fallback != null)
                {
                    string[] cultures =
                    {
                        "es",
                        "pt-BR",
                        "ko"
                    };
                    var sets = new List<ResourceSet>();
                    foreach (string name in cultures)
                    {
                        // With tryParents, a culture lacking a value falls back to its parent or
                        // to the invariant text. Such English fallbacks are dropped at the
                        // equality check below.
                        ResourceSet? set = manager.GetResourceSet(CultureInfo.GetCultureInfo(name), createIfNotExists: true, tryParents: true);
                        if (set != null) sets.Add(set);
                    }

                    foreach (System.Collections.DictionaryEntry entry in fallback)
                    {
                        if (entry.Key is not string key ||
                            entry.Value is not string english)
                            continue;

                        string trimmed = english.Trim();
                        if (trimmed.Length == 0)
                            continue;

                        foreach (ResourceSet set in sets)
                        {
                            string? translated = set.GetString(key);
                            if (string.IsNullOrWhiteSpace(translated))
                                continue;

                            translated = translated.Trim();
                            // A value equal to its English text adds nothing, so it is not stored
                            // as a translation.
                            if (string.Equals(translated, trimmed, StringComparison.OrdinalIgnoreCase))
                                continue;

                            // Several resource keys can share the same English text, so one
                            // English key can collect several distinct translations. Exact
                            // duplicates are not added twice.
                            if (map.TryGetValue(trimmed, out string[]? existing) && existing != null)
                            {
                                if (Array.IndexOf(existing, translated) < 0)
                                {
                                    var combined = new string[existing.Length + 1];
                                    existing.CopyTo(combined, 0);
                                    combined[^1] = translated;
                                    map[trimmed] = combined;
                                }
                            }
                            else
                            {
                                map[trimmed] = new[] { translated };
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Assigned even after a swallowed exception, so a failed build is not retried until a
            // reset.
            _everyLanguage = map;
            return map;
        }
    }

    /// <summary>
    /// Every English resource text with its translation in the current UI culture.
    /// The map is built once for a culture and kept until the culture changes.
    /// </summary>
    private static Dictionary<string, string[]> TitleMap()
    {
        // The culture is read before the lock. A thread whose culture differs from the cached one
        // rebuilds the map and replaces it for every caller.
        string culture = CultureInfo.CurrentUICulture.Name;
        lock (TitleMapGate)
        {
            // Reuses the map only when it was built for this exact culture name.
            if (_titleMapReady && string.Equals(_titleMapCulture, culture, StringComparison.Ordinal))
                return _titleMap;

            var map = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            try
            {
                var manager = new System.Resources.ResourceManager(
                    "PrineZo.Resources.Strings",
                    typeof(Strings).Assembly);

                ResourceSet? english = manager.GetResourceSet(CultureInfo.InvariantCulture, createIfNotExists: true, tryParents: true);
                // For the invariant culture, both sets hold the same text, so every value is
                // skipped and the map stays empty.
                ResourceSet? chosen = manager.GetResourceSet(CultureInfo.CurrentUICulture, createIfNotExists: true, tryParents: true);

                if (english != null && chosen != null)
                {
                    foreach (System.Collections.DictionaryEntry entry in english)
                    {
                        if (entry.Key is not string key ||
                            entry.Value is not string value)
                            continue;

                        string englishText = value.Trim();
                        if (englishText.Length == 0)
                            continue;

                        string? translated = chosen.GetString(key);
                        if (string.IsNullOrWhiteSpace(translated))
                            continue;

                        translated = translated.Trim();
                        if (string.Equals(translated, englishText, StringComparison.OrdinalIgnoreCase))
                            continue;

                        // The same merge as the all-language map: distinct translations of a
                        // shared English text are appended in the order the keys are enumerated.
                        if (map.TryGetValue(englishText, out string[]? existing) && existing != null)
                        {
                            if (Array.IndexOf(existing, translated) < 0)
                            {
                                var combined = new string[existing.Length + 1];
                                existing.CopyTo(combined, 0);
                                combined[^1] = translated;
                                map[englishText] = combined;
                            }
                        }
                        else
                        {
                            map[englishText] = new[] { translated };
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Recorded together under the lock, so a reader sees the map and its culture name as a
            // matching pair.
            _titleMapCulture = culture;
            _titleMap = map;
            _titleMapReady = true;
            return map;
        }
    }

    /// <summary>Chooses the best already-open form from the runner's open-form snapshot.</summary>
    public int ChooseOpenFormIndex(IReadOnlyList<(string FormTypeName, string Title)> open)
    {
        // For each kind, the last matching window wins, and an exact form type beats an alternate
        // one. For open = [(FormA, t), (FormB, t), (FormA, t)] with FormB as an alternate, the
        // exact index ends at 2 and 2 is returned. With no match, -1 is returned.
        int exactIndex = -1;
        int alternateIndex = -1;
        for (int index = 0; index < open.Count; index++)
        {
            if (!Matches(open[index].FormTypeName, open[index].Title))
                continue;

            if (string.Equals(open[index].FormTypeName, FormType, StringComparison.Ordinal))
                exactIndex = index;
            else
                alternateIndex = index;
        }

        return exactIndex >= 0 ? exactIndex : alternateIndex;
    }

    /// <summary>
    /// Compares ordinally and is case-sensitive. A null list means there are no alternates.
    /// </summary>
    public bool IsAlternateForm(string? formTypeName)
    {
        if (AlsoMatchFormTypes == null)
            return false;

        foreach (string candidate in AlsoMatchFormTypes)
        {
            if (string.Equals(candidate, formTypeName, StringComparison.Ordinal))
                return true;
        }
        return false;
    }
}

/// <summary>One control/method preparation before a target screen opens.</summary>
public sealed class ManualScreenshotOpenStep
{
    /// <summary>
    /// When set on the last step, the last step no longer has to show the entry's own form type.
    /// </summary>
    public bool HideIfVisible { get; init; }

    public bool RunEvenIfOpen { get; init; }
    public string FormType { get; init; } = "";
    public string Handler { get; init; } = "";
    public string ShowsForm { get; init; } = "";
    public string RevealsControl { get; init; } = "";
}

/// <summary>Screen-shot order loaded from the shared manual manifest.</summary>
public sealed class ManualScreenshotManifest
{
    /// <summary>
    /// The raw JSON shape. Both members may be null until Load checks them.
    /// </summary>
    private sealed class ManualScreenshotManifestFile
    {
        public string? Note { get; init; }
        public List<ManualScreenshotEntry>? Screens { get; init; }
    }

    /// <summary>
    /// Reads and parses the manifest with case-insensitive property names, then checks each screen
    /// in manifest order. The first failed rule throws InvalidOperationException with the screen's
    /// title, so a manifest that loads has passed every rule below. File and JSON errors from the
    /// reads pass through unchanged.
    /// </summary>
    public static ManualScreenshotManifest Load(string path)
    {
        string json = File.ReadAllText(path);
        ManualScreenshotManifestFile? file = JsonSerializer.Deserialize<ManualScreenshotManifestFile>(
            json,
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        if (file?.Screens == null || file.Screens.Count == 0)
            throw new InvalidOperationException("The screenshot manifest has no screens: " + path);

        // File names are compared ignoring case, so "A.png" and "a.png" count as the same file.
        var files = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (ManualScreenshotEntry screen in file.Screens)
        {
            if (string.IsNullOrWhiteSpace(screen.Title))
                throw new InvalidOperationException("A screenshot entry is missing a title.");
            if (string.IsNullOrWhiteSpace(screen.OpenInstructions))
                throw new InvalidOperationException("A screenshot entry is missing open instructions: " + screen.Title);
            if (string.IsNullOrWhiteSpace(screen.FormType))
                throw new InvalidOperationException("A screenshot entry is missing a form type: " + screen.Title);
            ValidateHowToOpen(screen);
            ValidateAlsoMatch(screen);
            ValidateFileName(screen.FileName, screen.Title);

            if (!files.Add(screen.FileName))
                throw new InvalidOperationException("Screenshot file name is used more than once: " + screen.FileName);
        }

        // The parsed screen list is kept in manifest order, and that order becomes the screenshot
        // order.
        return new ManualScreenshotManifest
        {
            Note = file.Note ?? "",
            Screens = file.Screens
        };
    }
    public string Note { get; init; } = "";
    public IReadOnlyList<ManualScreenshotEntry> Screens { get; init; } = Array.Empty<ManualScreenshotEntry>();

    /// <summary>
    /// Source-tree Docs/user-manual beside PrineZo.csproj, or the first manual
    /// folder found above the search starts.
    /// </summary>
    public static string? FindManualDirectory()
    {
        // A build-time project path wins when its Docs/user-manual folder holds the manifest.
        // Otherwise the search walks upward from each start folder.
        string? built = ProjectDirectoryFromBuild();
        if (!string.IsNullOrWhiteSpace(built))
        {
            string candidate = Path.Combine(built, "Docs", "user-manual");
            if (File.Exists(Path.Combine(candidate, "screenshot-manifest.json")))
                return candidate;
        }

        string? firstFound = null;

        // A manual whose repository folder holds PrineZo.csproj is returned at once. Otherwise the
        // first manual found from the earliest start is kept as the fallback, and null is returned
        // when none is found.
        foreach (string start in SearchStarts())
        {
            string? found = WalkUpForManual(start);
            if (found == null)
                continue;

            // The manual sits at repo/Docs/user-manual, so two levels up is the folder expected to
            // hold PrineZo.csproj.
            DirectoryInfo? repo = Directory.GetParent(found)?.Parent;
            if (repo != null && File.Exists(Path.Combine(repo.FullName, "PrineZo.csproj")))
                return found;

            firstFound ??= found;
        }

        return firstFound;
    }

    /// <summary>The project directory recorded in the assembly metadata at build time, or null.</summary>
    public static string? ProjectDirectoryFromBuild()
    {
        // Reads the assembly metadata entry keyed "ProjectDirectory". An empty or whitespace value
        // is treated as absent.
        System.Reflection.AssemblyMetadataAttribute? attribute = System.Reflection.Assembly.GetExecutingAssembly()
            .GetCustomAttributes<System.Reflection.AssemblyMetadataAttribute>()
            .FirstOrDefault(attribute => attribute.Key == "ProjectDirectory");

        return string.IsNullOrWhiteSpace(attribute?.Value) ? null : attribute.Value;
    }

    private static void ValidateHowToOpen(ManualScreenshotEntry screen)
    {
        // These flag rules are checked before any step, so a conflict is reported even for entries
        // that have no steps.
        if (screen.WaitForSignIn && screen.DismissAfterCapture)
            throw new InvalidOperationException(
                "A sign-in screen stays open after the picture. It cannot also be dismissed: " + screen.Title);

        if (screen.DismissAfterCapture && screen.HideAfterCapture)
            throw new InvalidOperationException(
                "A screen is either closed or hidden after the picture, not both: " + screen.Title);

        if (screen.WaitForSignIn &&
            !string.Equals(screen.FormType, "FormLogin", StringComparison.Ordinal))
            throw new InvalidOperationException(
                "Only Ministry Login waits for sign-in: " + screen.Title);

        // Only the main window and ManualOnly entries may omit the steps. They return early, which
        // skips the last-step rule.
        if (screen.HowToOpen.Count == 0)
        {
            bool isMainWindow = string.Equals(screen.FormType, "PrineZoMain", StringComparison.Ordinal);
            if (!screen.ManualOnly && !isMainWindow)
                throw new InvalidOperationException(
                    "A screenshot entry is missing howToOpen: " + screen.Title);
            return;
        }

        foreach (ManualScreenshotOpenStep step in screen.HowToOpen)
        {
            // Every step needs all three names. RevealsControl is optional.
            if (string.IsNullOrWhiteSpace(step.FormType) ||
                string.IsNullOrWhiteSpace(step.Handler) ||
                string.IsNullOrWhiteSpace(step.ShowsForm))
                throw new InvalidOperationException(
                    "howToOpen needs a form type, a handler, and the form it shows: " + screen.Title);
        }

        // The final step must bring up the target form itself, unless it only hides something that
        // is visible.
        ManualScreenshotOpenStep last = screen.HowToOpen[^1];
        if (!last.HideIfVisible && !string.Equals(last.ShowsForm, screen.FormType, StringComparison.Ordinal))
            throw new InvalidOperationException(
                "The last howToOpen step must open " + screen.FormType + " for \"" + screen.Title + "\".");
    }

    private static void ValidateAlsoMatch(ManualScreenshotEntry screen)
    {
        if (screen.AlsoMatchFormTypes == null)
            return;

        foreach (string also in screen.AlsoMatchFormTypes)
        {
            if (string.IsNullOrWhiteSpace(also))
                throw new InvalidOperationException(
                    "alsoMatchFormTypes has an empty name for \"" + screen.Title + "\".");

            if (string.Equals(also, screen.FormType, StringComparison.Ordinal))
                throw new InvalidOperationException(
                    "alsoMatchFormTypes repeats " + screen.FormType + " for \"" + screen.Title + "\".");
        }
    }

    private static void ValidateFileName(string fileName, string title)
    {
        // Rejects any path. For example, "shots/a.png" gives Path.GetFileName "a.png", which is
        // not equal to the input, so it throws. A name with invalid characters or without a .png
        // ending throws as well.
        if (string.IsNullOrWhiteSpace(fileName) ||
            !string.Equals(fileName, Path.GetFileName(fileName), StringComparison.Ordinal) ||
            fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
            !fileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException(
                "Screenshot file name must be a single .png name for \"" + title + "\": " + fileName);
        }
    }

    private static IEnumerable<string?> SearchStarts()
    {
        // Searched in order: the working directory, the application base directory, and then the
        // executable's folder when the process path gives one.
        yield return Environment.CurrentDirectory;
        yield return AppContext.BaseDirectory;

        string? exe = Path.GetDirectoryName(Environment.ProcessPath);
        if (!string.IsNullOrWhiteSpace(exe))
            yield return exe;
    }

    private static string? WalkUpForManual(string? start)
    {
        if (string.IsNullOrWhiteSpace(start))
            return null;

        // Walks from the start folder up to the root, returning the nearest Docs/user-manual
        // folder that holds the manifest.
        var dir = new DirectoryInfo(start);
        while (dir != null)
        {
            string candidate = Path.Combine(dir.FullName, "Docs", "user-manual", "screenshot-manifest.json");
            if (File.Exists(candidate))
                return Path.GetDirectoryName(candidate);

            dir = dir.Parent;
        }

        return null;
    }
}
