/*
 * Holds rules shared by background cards. It derives a stable negative id from each file name,
 * builds credit, tag, rights and note text from the source field, and turns a file name into a
 * readable title. It also decides whether a saved row matches a website asset and whether that
 * row's file exists here. MatchesLocal decides identity and IsOnThisPc decides presence, while
 * MissingHere and SharedRowId apply them over a list.
 */
namespace PrineZo;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>Library naming and local file checks for website backgrounds.</summary>
public static class OnlineBackgroundNames {
    /// <summary>Stable negative id so website backgrounds do not collide with saved library rows.</summary>
    public static int SyntheticId(string fileName) {
        // The name is trimmed and lowercased first, so "A.mp4" and " a.mp4 " get the same id.
        string key = (fileName ?? string.Empty).Trim().ToLowerInvariant();
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        // Reads the first four hash bytes as an int in the machine's byte order.
        int raw = BitConverter.ToInt32(hash, 0);
        // int.MinValue cannot be negated and zero is not negative, so both map to -1; as a result
        // every id is below zero.
        if (raw == int.MinValue) {
            return -1;
        }
        if (raw > 0) {
            raw = -raw;
        }
        return raw == 0 ? -1 : raw;
    }

    /// <summary>Library tag shown on cards (Pixabay or Grok Imagine).</summary>
    public static string CreditTag(string source) {
        string raw = (source ?? string.Empty).Trim();
        // The first check wins, so a source containing both names gets the first tag. A blank
        // source defaults to Pixabay.
        if (raw.Contains("Grok", StringComparison.OrdinalIgnoreCase)) {
            return "Grok Imagine";
        }
        if (raw.Length == 0 || raw.Contains("Pixabay", StringComparison.OrdinalIgnoreCase)) {
            return "Pixabay";
        }
        return raw;
    }

    /// <summary>Credit line: the source as given, or Pixabay with the clip id.</summary>
    public static string CreditLine(string source, string pixabayId) {
        string provider = (source ?? string.Empty).Trim();
        // A non-blank source wins even when an id is present. Only a blank source uses the id, so
        // a blank source with "123" gives "Pixabay 123".
        if (provider.Length > 0) {
            return provider;
        }
        string clipId = (pixabayId ?? string.Empty).Trim();
        return clipId.Length == 0 ? "Pixabay" : "Pixabay " + clipId;
    }

    public static IReadOnlyList<string> LibraryTags(string source) {
        string tag = CreditTag(source);
        // Avoids a duplicate tag when the source itself is "background".
        return tag.Equals("background", StringComparison.OrdinalIgnoreCase)
            ? new[] { "background" }
            : new[] { "background", tag };
    }

    public static MediaRights LibraryRights(string source, string pixabayId) {
        // Uses the same substring test as CreditTag to pick the license. Every use in
        // MediaRights.Uses is granted, copied into a new list.
        bool grok = (source ?? string.Empty).Contains("Grok", StringComparison.OrdinalIgnoreCase);
        return new MediaRights {
            License = grok ? "Church-owned" : "Creative Commons",
            Credit = CreditLine(source, pixabayId),
            AllowedUses = new List<string>(MediaRights.Uses)
        };
    }

    public static string LibraryNotes(string creditLine) {
        string line = (creditLine ?? string.Empty).Trim();
        if (line.Length == 0) {
            line = "Pixabay";
        }
        // The credit line is inserted into a localized format string taken from the resources.
        return string.Format(CultureInfo.CurrentCulture, Strings.Get("Media_OnlineNoteCredit"), line);
    }

    /// <summary>Human-readable name for rock-church-Grok-Pulpit-StainedGlassWindow (3).mp4.</summary>
    public static string TitleFromFileName(string fileName) {
        // Splits the stem on hyphens, underscores and spaces, drops all-digit pieces, lowercases
        // the rest and capitalizes only the first word; "Blue-Sky_2.jpg" gives "Blue sky". If only
        // digit pieces remain the stem is returned as is, so "123.jpg" gives "123", and an empty
        // stem gives "Background".
        string stem = Path.GetFileNameWithoutExtension(OnlineBackgroundFiles.SafeFileName(fileName));
        string[] raw = stem.Split(new[] { '-', '_', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var parts = new List<string>();
        foreach (string part in raw) {
            if (part.All(char.IsDigit)) {
                continue;
            }
            parts.Add(part.ToLowerInvariant());
        }
        if (parts.Count == 0) {
            return string.IsNullOrEmpty(stem) ? "Background" : stem;
        }
        parts[0] = char.ToUpperInvariant(parts[0][0]) + parts[0][1..];
        return string.Join(" ", parts);
    }

    public static bool MatchesLocal(MediaItem item, OnlineBackgroundAsset asset) {
        if (item is null || asset is null || asset.FileName.Length == 0) {
            return false;
        }
        // Tries three tests in order: the same source URL, the same file name as the asset's
        // current or previous name, or a stored path containing "Backgrounds" that ends with
        // either name. Every comparison ignores case.
        if (asset.Url.Length > 0 && string.Equals(item.SourceUrl, asset.Url, StringComparison.OrdinalIgnoreCase)) {
            return true;
        }
        if (SameFile(item.FileName, asset.FileName) || SameFile(item.FileName, asset.PreviousFileName)) {
            return true;
        }
        string location = item.StorageLocation ?? string.Empty;
        if (location.Length == 0) {
            return false;
        }
        return location.Contains("Backgrounds", StringComparison.OrdinalIgnoreCase)
            && (location.EndsWith(asset.FileName, StringComparison.OrdinalIgnoreCase)
                || asset.PreviousFileName.Length > 0 && location.EndsWith(asset.PreviousFileName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>True when a card has a real local file or can be added offline.</summary>
    public static bool IsOnThisPc(MediaItem item, OnlineBackgroundAsset asset = null, string folder = null) {
        if (item is null) {
            return false;
        }
        string storage = MediaStorage.Normalize(item.StorageKind);
        // Database storage, and Url storage with a non-blank location, count as present without
        // touching the disk. Otherwise the row's own path is checked, then the asset's current and
        // previous names in the cache.
        if (storage == "Database") {
            return true;
        }
        if (storage == "Url" && !string.IsNullOrWhiteSpace(item.StorageLocation)) {
            return true;
        }
        if (OnlineBackgroundFiles.ExistingPath(item.StorageLocation, item.FileName, folder).Length > 0) {
            return true;
        }
        if (asset is null) {
            return false;
        }
        if (OnlineBackgroundFiles.ExistingPath(null, asset.FileName, folder).Length > 0) {
            return true;
        }
        return asset.PreviousFileName.Length > 0
            && OnlineBackgroundFiles.ExistingPath(null, asset.PreviousFileName, folder).Length > 0;
    }

    public static bool MissingHere(MediaItem item, IReadOnlyList<OnlineBackgroundAsset> assets, string folder = null) {
        if (item is null || assets is null) {
            return false;
        }
        foreach (OnlineBackgroundAsset asset in assets) {
            if (!MatchesLocal(item, asset)) {
                continue;
            }
            // Only the first matching asset decides the answer. A row that matches no asset is
            // never reported missing.
            return !IsOnThisPc(item, asset, folder);
        }
        return false;
    }

    public static int SharedRowId(IReadOnlyList<MediaItem> items, OnlineBackgroundAsset asset) {
        if (items is null || asset is null) {
            return 0;
        }
        foreach (MediaItem item in items) {
            // Only positive ids count, so synthetic asset items are passed over; a result of 0
            // means no saved row matches.
            if (item.Id <= 0 || !MatchesLocal(item, asset)) {
                continue;
            }
            return item.Id;
        }
        return 0;
    }

    private static bool SameFile(string left, string right) {
        if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right)) {
            return false;
        }
        return string.Equals(left.Trim(), right.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
