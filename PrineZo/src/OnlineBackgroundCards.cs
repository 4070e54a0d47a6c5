/*
 * Merges saved library rows with website background assets into one card list. Saved background
 * rows whose file is gone from this computer are hidden, and an asset is added only when no saved
 * row already stands for it locally. Matching and on-disk checks are delegated to
 * OnlineBackgroundNames, and an optional folder replaces the default cache root.
 * RemoveMissingBackgrounds prunes a caller's list in place in a similar way.
 */
namespace PrineZo;

using System;
using System.Collections.Generic;

/// <summary>Church and online backgrounds in one list.</summary>
public static class OnlineBackgroundCards {
    /// <summary>
    /// Library rows come first in their original order, followed by unrepresented assets as
    /// synthetic items. A null library or asset list is treated as empty.
    /// </summary>
    public static List<MediaItem> Combine(IReadOnlyList<MediaItem> library, IReadOnlyList<OnlineBackgroundAsset> assets, string folder = null) {
        List<MediaItem> combined = new();
        if (library is not null) {
            foreach (MediaItem item in library) {
                if (item is not null && !IsMissingBackground(item, assets, folder)) {
                    combined.Add(item);
                }
            }
        }
        if (assets is null) {
            return combined;
        }
        foreach (OnlineBackgroundAsset asset in assets) {
            if (asset is not null && !RepresentedOnThisPc(library, asset, folder)) {
                combined.Add(asset.ToMediaItem());
            }
        }
        return combined;
    }

    /// <summary>True when a saved row points to a real file here (not only the website).</summary>
    public static bool RepresentedOnThisPc(IReadOnlyList<MediaItem> library, OnlineBackgroundAsset asset, string folder = null) {
        if (library is null || asset is null) {
            return false;
        }
        foreach (MediaItem row in library) {
            // Only positive ids count as saved rows, so synthetic negative-id items never mark an
            // asset as present.
            if (row is null || row.Id <= 0 || !OnlineBackgroundNames.MatchesLocal(row, asset)) {
                continue;
            }
            if (OnlineBackgroundNames.IsOnThisPc(row, asset, folder)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>Removes saved backgrounds whose files no longer exist locally.</summary>
    public static void RemoveMissingBackgrounds(List<MediaItem> rows, IReadOnlyList<OnlineBackgroundAsset> assets, string backgroundKind) {
        if (rows is null || assets is null || assets.Count == 0) {
            return;
        }
        // Walks backward so that RemoveAt does not shift rows that are still to be visited.
        for (int i = rows.Count - 1; i >= 0; i--) {
            MediaItem row = rows[i];
            if (row is null || !string.Equals(row.Kind, backgroundKind, StringComparison.OrdinalIgnoreCase)) {
                continue;
            }
            // MissingHere is called without a folder here, so the default cache folder is the one
            // checked.
            if (!OnlineBackgroundNames.MissingHere(row, assets)) {
                continue;
            }
            rows.RemoveAt(i);
        }
    }

    private static bool IsMissingBackground(MediaItem item, IReadOnlyList<OnlineBackgroundAsset> assets, string folder) {
        // Only rows of kind Background, in any letter case, can be hidden; rows of other kinds
        // always stay.
        if (!string.Equals(item.Kind, "Background", StringComparison.OrdinalIgnoreCase) || assets is null) {
            return false;
        }
        return OnlineBackgroundNames.MissingHere(item, assets, folder);
    }
}
