using System;

namespace LorleVel.HostedDb;

/// <summary>
/// Which restic snapshots and paths on the hosted service belong to one church: its snapshots carry
/// the tag "church-&lt;id&gt;" and its files sit under a folder of that same name.
/// </summary>
public static class ResticChurchScope
{
    public const string Prefix = "church-";

    public static string TagFor(string? churchId) => Prefix + (churchId ?? string.Empty).Trim();

    /// <summary>
    /// True when one folder of the path is exactly this church's folder. A blank id or path, or a
    /// path that climbs with "..", belongs to no church.
    /// </summary>
    public static bool PathBelongsToChurch(string? path, string? churchId)
    {
        var id = (churchId ?? string.Empty).Trim();
        if (id.Length == 0 || string.IsNullOrWhiteSpace(path)) return false;
        var folder = TagFor(id);
        var found = false;
        foreach (var part in path!.Replace('\\', '/').Split('/'))
        {
            if (part == "..") return false;
            if (string.Equals(part, folder, StringComparison.Ordinal)) found = true;
        }
        return found;
    }
}
