/*
 * Answers whether a service has already been built, from its output folder or from the stored
 * ProPresenter playlist ids. PathFor uses the same output root rule as WorshipPlaylistService and
 * a file-safe form of the playlist name. IsBuilt checks that folder first and consults the memory
 * only for ProPresenter.
 */
namespace PrineZo;

/// <summary>The per-service output folder and whether a service has already been built.</summary>
public static class WorshipServiceFolder
{
    public static string PathFor(string outputFolder, DateTime serviceDate, string serviceName)
    {
        string root = WorshipPlaylistService.OutputRoot(new WorshipPlannerSettings { OutputFolder = outputFolder ?? string.Empty });
        string folder = ProPresenterProFile.SafeFile(WorshipPlaylistDecision.PlaylistName(serviceDate, serviceName));
        return System.IO.Path.Combine(root, folder);
    }

    public static bool Exists(string outputFolder, DateTime serviceDate, string serviceName)
    {
        // Path or access errors count as not built instead of throwing.
        try { return System.IO.Directory.Exists(PathFor(outputFolder, serviceDate, serviceName)); }
        catch (Exception error) when (error is System.IO.IOException || error is UnauthorizedAccessException || error is ArgumentException || error is NotSupportedException)
        {
            return false;
        }
    }

    public static bool PlaylistWasBuilt(WorshipPlaylistMemory memory, DateTime serviceDate, string serviceName)
    {
        if (memory?.Playlists is null) return false;
        string name = WorshipPlaylistDecision.PlaylistName(serviceDate, serviceName);
        // An exact key lookup comes first, then a case-insensitive scan, so a key stored with
        // different casing still counts. A blank id counts as not built.
        if (memory.Playlists.TryGetValue(name, out string? id) && !string.IsNullOrWhiteSpace(id)) return true;
        foreach (KeyValuePair<string, string> pair in memory.Playlists)
        {
            if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(pair.Value)) return true;
        }
        return false;
    }

    public static bool IsBuilt(DateTime serviceDate, string serviceName, string outputFolder, bool proPresenter, WorshipPlaylistMemory memory)
    {
        if (Exists(outputFolder, serviceDate, serviceName)) return true;
        return proPresenter && PlaylistWasBuilt(memory, serviceDate, serviceName);
    }
}
