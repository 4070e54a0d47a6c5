/*
 * Turns changed file paths into the screen ids to capture. FromChangedFiles normalizes the paths
 * and selects each catalog screen whose form files or extra Files were touched. It also records
 * form types that have no screen. It adds ScreenCheckCatalog.ListedSet when there are no paths,
 * when a harness file changed, or when nothing mapped at all. Results keep catalog order without
 * duplicates.
 */
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>Which screens to open for a set of changed files.</summary>
public sealed class ScreenCheckRequest
{
    public IReadOnlyList<string> ScreenIds { get; init; } = Array.Empty<string>();

    /// <summary>True when the listed set was added: no paths, harness files changed, or nothing mapped.</summary>
    public bool UsedListedSet { get; init; }

    /// <summary>A form changed but ScreenCheckCatalog has no screen for it - the catalog should be updated.</summary>
    public IReadOnlyList<string> UnmappedForms { get; init; } = Array.Empty<string>();
}

/// <summary>
/// Maps changed files to screens. Form files, Designer partials included, select the screens of their form type;
/// changes to the harness or the workflow add the listed set.
/// </summary>
public static class ScreenCheckPlan
{
    /// <summary>
    /// Captures the form type from a path: "Forms/FormPeople.Designer.cs" yields "FormPeople",
    /// because the character class stops at the dot. The pattern is anchored at the start, so a
    /// path with a leading folder such as "src/Forms/..." does not match.
    /// </summary>
    private static readonly Regex FormFile = new(@"^(?:Forms|HelpForms)/(Form[A-Za-z0-9]+)",
        RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Null input is treated as an empty list, which leads to the listed set.
    /// </summary>
    public static ScreenCheckRequest FromChangedFiles(IEnumerable<string> relativePaths)
    {
        var paths = new List<string>();
        if (relativePaths != null)
        {
            foreach (var raw in relativePaths)
            {
                var path = Normalize(raw);
                // Blank entries normalize to empty and are dropped, so they never count as changed
                // paths.
                if (path.Length > 0)
                    paths.Add(path);
            }
        }

        // Each path is tested against every screen, so one path can select several screens; the
        // set absorbs repeats.
        var ids = new HashSet<string>(StringComparer.Ordinal);
        foreach (var path in paths)
        {
            foreach (var screen in ScreenCheckCatalog.Screens)
            {
                if (Matches(screen, path))
                    ids.Add(screen.Id);
            }
        }

        // Collects changed form types that have no catalog entry. unmappedSeen keeps each type
        // only once, even when both its .cs and .Designer.cs files changed.
        var unmapped = new List<string>();
        var unmappedSeen = new HashSet<string>(StringComparer.Ordinal);
        foreach (var path in paths)
        {
            var match = FormFile.Match(path);
            if (match.Success == false)
                continue;

            var formType = match.Groups[1].Value;
            if (unmappedSeen.Add(formType) == false)
                continue;

            var covered = false;
            foreach (var screen in ScreenCheckCatalog.Screens)
            {
                if (string.Equals(screen.FormType, formType, StringComparison.Ordinal))
                {
                    covered = true;
                    break;
                }
            }

            if (covered == false)
                unmapped.Add(formType);
        }

        var searched = false;
        foreach (var path in paths)
        {
            if (TouchesHarness(path))
            {
                searched = true;
                break;
            }
        }

        // && binds tighter than ||. For example, a change only to README.md gives the listed set,
        // while a change only to an uncatalogued form gives no ids and one unmapped name.
        var searchSet = paths.Count == 0 || searched || ids.Count == 0 && unmapped.Count == 0;
        if (searchSet)
        {
            foreach (var id in ScreenCheckCatalog.ListedSet)
                ids.Add(id);
        }

        // Walking Screens restores catalog order and drops any id that is not in the catalog.
        var list = new List<string>();
        foreach (var screen in ScreenCheckCatalog.Screens)
        {
            if (ids.Contains(screen.Id))
                list.Add(screen.Id);
        }

        return new ScreenCheckRequest { ScreenIds = list, UsedListedSet = searchSet, UnmappedForms = unmapped };
    }

    public static bool TouchesHarness(string path)
    {
        var normalized = Normalize(path);
        // These three files are excluded from the ScreenCheck/ prefix rule below, so changing them
        // does not on its own count as a harness change.
        if (string.Equals(normalized, "ScreenCheck/ScreenCheckCatalog.cs", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(normalized, "ScreenCheck/ScreenCheckPlan.cs", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(normalized, "ScreenCheck/ScreenCheckAudit.cs", StringComparison.OrdinalIgnoreCase))
            return false;

        return normalized.StartsWith("ScreenCheck/", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(normalized, ".github/workflows/screen-check.yml", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(normalized, ".github/scripts/screen-check-comment.ps1", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Matches an exact entry in Files, or any file named after FormType plus a dot under Forms/ or
    /// HelpForms/, ignoring case. Forms/FormPeople.resx matches FormPeople;
    /// Forms/FormPeopleLayout.cs does not.
    /// </summary>
    private static bool Matches(ScreenCheckScreen screen, string path)
    {
        foreach (var file in screen.Files)
        {
            if (string.Equals(Normalize(file), path, StringComparison.OrdinalIgnoreCase))
                return true;
        }

        var form = "Forms/" + screen.FormType;
        if (path.StartsWith(form + ".", StringComparison.OrdinalIgnoreCase))
            return true;
        if (string.Equals(path, form + ".cs", StringComparison.OrdinalIgnoreCase))
            return true;

        var help = "HelpForms/" + screen.FormType;
        if (path.StartsWith(help + ".", StringComparison.OrdinalIgnoreCase))
            return true;
        return string.Equals(path, help + ".cs", StringComparison.OrdinalIgnoreCase);
    }

    private static string Normalize(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return string.Empty;

        // For example, ".\Forms\FormPeople.cs" becomes "Forms/FormPeople.cs".
        var normalized = path.Trim().Replace('\\', '/');
        while (normalized.StartsWith("./", StringComparison.Ordinal))
            normalized = normalized.Substring(2);
        return normalized;
    }
}
