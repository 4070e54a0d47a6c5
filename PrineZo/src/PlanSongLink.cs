using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo;

/// <summary>One attached Plan-only song — shaped by the editor, loaded from and saved to the plan file.</summary>
internal sealed class PlanSongService
{
    public bool Placeholder { get; init; }
    public int ArrangementId { get; init; }
    public TimeSpan? StartTime { get; init; }
    public int DurationSeconds { get; init; }
    public string SlotTitle { get; init; } = string.Empty;
    public string Note { get; init; } = string.Empty;
    public string SongKey { get; init; } = string.Empty;
}

/// <summary>
/// How a Plan-only song relates to the library and which key the plan uses.
/// A key set on the plan wins; otherwise the song's own key is used.
/// </summary>
public static class PlanSongLink
{
    /// <summary>True when the song should be saved to the library.
    /// A placeholder with no song picked is saved only when its title differs from the slot's title.</summary>
    public static bool ShouldSaveLibrary(bool placeholder, int pickedSongId, int songId, string? title, string? slotTitle)
    {
        // A real song item is always saved; only placeholders are filtered.
        if (!placeholder) return true;
        // Any song id, picked or already held, means a library song is involved.
        if (pickedSongId > 0 || songId > 0) return true;

        string text = (title ?? string.Empty).Trim();
        if (text.Length == 0) return false;

        // A placeholder still carrying its slot's title, ignoring case and outer spaces, holds
        // nothing new worth saving.
        return !string.Equals(text, (slotTitle ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
    }

    public static string EffectiveKey(string? planKey, string? songKey)
    {
        string key = (planKey ?? string.Empty).Trim();
        // A plan key of only spaces counts as unset, so the song's own key is used.
        if (key.Length > 0) return key;
        return (songKey ?? string.Empty).Trim();
    }
}

/// <summary>Keeps a Worship item's title in step with the song attached to it.</summary>
public static class PlanSongTitle
{
    /// <summary>A Worship item's title after its song attachment changes.
    /// Attaching or switching songs must put the new song on the item, but must not erase a label a person typed —
    /// that label is how a worship-leaders slot reads, so overwriting it with another song's title is hostile.
    /// An empty label, the previous song's title, or a label ending in " - " and the new title takes the song's title;
    /// a label a person typed is left alone.</summary>
    public static string AfterSongChange(string? itemTitle, string? previousSongTitle, string? nextSongTitle)
    {
        string next = (nextSongTitle ?? string.Empty).Trim();
        string existing = (itemTitle ?? string.Empty).Trim();
        // With no new song title there is nothing to put on the item, so the trimmed label stays.
        if (next.Length == 0) return existing;

        // Example: label "Opening - Amazing Grace" with new song "Amazing Grace" becomes "Amazing
        // Grace".
        if (existing.Length == 0
            || Same(existing, previousSongTitle)
            || Appended(existing, next))
            return next;

        return existing;
    }

    /// <summary>Puts the linked song's title back on a loaded song item whose title was overwritten
    /// by an appended or another library song's title. True when the item was changed.</summary>
    public static bool RepairItem(WorshipPlanItem? item, WorshipSong? linked, IEnumerable<WorshipSong>? library)
    {
        // Only song items are repaired; the kind is normalized before the ordinal compare.
        if (item == null || !string.Equals(WorshipItemKinds.Normalize(item.Kind), "song", StringComparison.Ordinal))
            return false;
        if (linked == null || linked.SongId <= 0) return false;

        string linkedTitle = (linked.Title ?? string.Empty).Trim();
        if (linkedTitle.Length == 0) return false;

        string repaired = RepairLoaded(item.Title, linkedTitle, OtherRealTitles(linked, library));
        // Compared ignoring case and outer spaces, so a title differing only in those is neither
        // rewritten nor reported as changed.
        if (Same(item.Title, repaired)) return false;

        item.Title = repaired;
        return true;
    }

    public static string RepairLoaded(string? itemTitle, string? linkedTitle, IEnumerable<string>? otherRealTitles)
    {
        string linked = (linkedTitle ?? string.Empty).Trim();
        string existing = (itemTitle ?? string.Empty).Trim();
        if (linked.Length == 0 || existing.Length == 0 || Same(existing, linked)) return existing;

        // Example: "Welcome - Holy" linked to "Holy" comes back as "Holy".
        if (Appended(existing, linked)) return linked;

        if (otherRealTitles != null)
        {
            foreach (string other in otherRealTitles)
            {
                // A title equal to another library song's title was overwritten by that song, so
                // the linked title is put back.
                if (Same(existing, other)) return linked;
            }
        }

        return existing;
    }

    private static bool Appended(string title, string? songTitle)
    {
        string song = (songTitle ?? string.Empty).Trim();
        string suffix = " - " + song;
        // The title must be longer than the suffix so a prefix remains; " - Holy" on its own is
        // not an appended title.
        if (song.Length == 0 || title.Length <= suffix.Length) return false;
        if (!title.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)) return false;

        string prefix = title.Substring(0, title.Length - suffix.Length).Trim();
        // "Holy - Holy" is not treated as appended, because its prefix is the song title itself.
        return prefix.Length > 0 && !Same(prefix, songTitle);
    }

    private static IEnumerable<string> OtherRealTitles(WorshipSong linked, IEnumerable<WorshipSong>? library)
    {
        if (library == null) yield break;

        foreach (WorshipSong song in library)
        {
            // Skips the linked song, entries without a positive id and entries without a library
            // body, so only real library titles can trigger a repair.
            if (song == null || song.SongId <= 0 || song.SongId == linked.SongId || !LibrarySongList.HasLibraryBody(song))
                continue;

            string title = (song.Title ?? string.Empty).Trim();
            if (title.Length > 0) yield return title;
        }
    }

    private static bool Same(string? left, string? right)
    {
        return string.Equals((left ?? string.Empty).Trim(), (right ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
