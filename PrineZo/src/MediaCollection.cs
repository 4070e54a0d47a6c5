namespace PrineZo;

/// <summary>
/// A named group of library media: a rule, not a list.  Collections never own
/// items -- an item is in a collection when its kind or its tags match -- so the
/// same file can sit in several collections at once and every collection stays
/// live as the library grows.
/// </summary>
public sealed class MediaCollection
{
    /// <summary>The fixed key of the collection that is literally every item.</summary>
    public const string AllKey = "all";

    // The built-in tag collections.
    public const string SermonKey = "sermon";
    /// <summary>
    /// Tag collection keys, like the kind keys below, identify built-in collections in DisplayName
    /// and ToolTipKey, so renaming one breaks that lookup.
    /// </summary>
    public const string EventsKey = "events";
    public const string BuildingKey = "building";
    public const string PeopleKey = "people";
    public const string MapsKey = "maps";
    public const string VideosKey = "videos";

    // The built-in kind filters.  Keys are STABLE on purpose: they are how the
    // built-in collections are recognized.  Never reuse one and never rename one.
    public const string BackgroundsKey = "backgrounds";

    public const string PhotosKey = "photos";
    public const string BackgroundImagesKey = "background-images";
    public const string BackgroundVideosKey = "background-videos";
    public const string LogosKey = "logos";
    public const string DiagramsKey = "diagrams";
    public const string KindMapsKey = "kind-maps";
    public const string OtherKey = "other";

    /// <summary>The built-in "The Chosen" tag collection.</summary>
    public const string ChosenKey = "chosen";

    /// <summary>Sort position of the "The Chosen" collection.</summary>
    public const int ChosenSortOrder = 14;

    /// <summary>Drag-and-drop data format carrying the ids of dragged library items.</summary>
    public const string ItemDragFormat = "LorleVel.MediaItemIds";

    public int Id { get; init; }

    /// <summary>Display name of the collection.</summary>
    public string Name { get; init; } = "";

    public int SortOrder { get; init; }

    /// <summary>Non-empty on the built-in collections, so renames survive.</summary>
    public string Key { get; init; } = "";

    /// <summary>Tags that place an item here, any one of them (case-insensitive).</summary>
    public IReadOnlyList<string> Tags { get; init; } = Array.Empty<string>();

    /// <summary>
    /// &quot;Photos only&quot; / &quot;Backgrounds only&quot;: exact KIND match.
    /// Empty in every non-kind collection.
    /// </summary>
    public string KindFilter { get; init; } = "";

    /// <summary>True for the built-in collections this program knows by key.</summary>
    public bool BuiltIn => Key.Length > 0;

    /// <summary>
    /// Identified by key, not by id, so a stored "all" row from any source matches every item.
    /// </summary>
    public bool IsAll => string.Equals(Key, AllKey, StringComparison.Ordinal);

    /// <summary>Localized name for a built-in collection, otherwise <see cref="Name"/>.</summary>
    public string DisplayName => Key switch
    {
        AllKey => Strings.MediaLibrary_CollectionAll,
        SermonKey => Strings.MediaLibrary_CollectionSermon,
        EventsKey => Strings.MediaLibrary_CollectionEvents,
        BuildingKey => Strings.MediaLibrary_CollectionBuilding,
        PeopleKey => Strings.MediaLibrary_CollectionPeople,
        MapsKey => Strings.MediaLibrary_CollectionMaps,
        VideosKey => Strings.MediaLibrary_CollectionVideos,
        BackgroundsKey => Strings.Get("Media_CollectionBackgrounds"),
        PhotosKey => Strings.Get("Media_CollectionPhotos"),
        BackgroundImagesKey => Strings.Get("Media_CollectionBackgroundImages"),
        BackgroundVideosKey => Strings.Get("Media_CollectionBackgroundVideos"),
        LogosKey => Strings.Get("Media_CollectionLogos"),
        DiagramsKey => Strings.Get("Media_CollectionDiagrams"),
        KindMapsKey => Strings.Get("Media_CollectionKindMaps"),
        OtherKey => Strings.Get("Media_CollectionOther"),
        ChosenKey => Strings.MediaLibrary_CollectionChosen,
        _ => Name,
    };

    /// <summary>
    /// WHERE the window should start.  Preferred key first, then the collection
    /// whose id is <paramref name="currentId"/>, then position zero.  A preferred
    /// key that was found is used up (null comes back); one that is not in this
    /// list comes back unchanged.
    /// </summary>
    public static int OpeningIndex(IReadOnlyList<MediaCollection> rows, string preferredKey, int currentId,
        out string remainingPreferred)
    {
        // Stays as given unless the key is found below, so the caller can try it again once more
        // rows exist.
        remainingPreferred = preferredKey;
        int home = 0;
        int preferred = -1;
        for (int i = 0; i < rows.Count; i++)
        {
            // A row matching the preferred key is skipped by the id test, so if both point at one
            // row it counts as preferred; with several matches the last one wins.
            if (!string.IsNullOrEmpty(preferredKey)
                && string.Equals(rows[i].Key, preferredKey, StringComparison.Ordinal))
            {
                preferred = i;
            }
            else if (rows[i].Id == currentId)
            {
                home = i;
            }
        }
        if (preferred >= 0)
        {
            remainingPreferred = null;
            return preferred;
        }
        // When currentId is not found, home stays 0, the first row.
        return rows.Count > 0 ? home : 0;
    }

    /// <summary>
    /// Whether an item belongs in a collection.  Kind filters first (exact
    /// match plus the background image/video split), then tags matched against
    /// the collection's name and its tag rules.
    /// </summary>
    public static bool Matches(MediaItem item, MediaCollection collection)
    {
        if (item == null || collection == null)
        {
            return false;
        }
        if (collection.IsAll)
        {
            return true;
        }
        if (collection.KindFilter.Length > 0
            && !string.Equals(item.Kind, collection.KindFilter, StringComparison.OrdinalIgnoreCase))
        {
            // Exact kind only: a Map in the Diagrams collection is exactly the
            // mix-up these filters exist to kill.
            return false;
        }
        // Both background collections share the "Background" kind filter; these two checks split
        // them into still images and videos.
        if (string.Equals(collection.Key, BackgroundImagesKey, StringComparison.Ordinal)
            && MediaShape.IsVideo(item))
        {
            return false;
        }
        if (string.Equals(collection.Key, BackgroundVideosKey, StringComparison.Ordinal)
            && !MediaShape.IsVideo(item))
        {
            return false;
        }
        if (item.Tags is not null)
        {
            foreach (string tag in item.Tags)
            {
                // Matching the display name as well lets a tag written in the operator's language
                // file the item into a built-in collection.
                if (SameTag(tag, collection.Name) || SameTag(tag, collection.DisplayName))
                {
                    // A tag carrying the collection's own name files the item
                    // there even without tag rules.
                    return true;
                }
                foreach (string rule in collection.Tags)
                {
                    if (SameTag(tag, rule))
                    {
                        return true;
                    }
                }
            }
        }
        // Reached only when no tag matched. A tag collection without rules matches nothing here,
        // while a kind collection without rules matches everything that passed the kind checks.
        if (collection.Tags.Count == 0)
        {
            // A kind-filter collection with NO tag rules: the kind match above
            // IS the whole rule.
            return collection.KindFilter.Length > 0;
        }
        return false;
    }

    /// <summary>
    /// One word against another: exact ignoring case, or one is the other's
    /// plural with an added "s" or "es".  Single-letter words stay exact so a
    /// lone letter tag cannot plural-match its way into everything.
    /// </summary>
    public static bool SameTag(string left, string right)
    {
        if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right))
        {
            return false;
        }
        string a = left.Trim();
        string b = right.Trim();
        if (a.Length == 0 || b.Length == 0)
        {
            return false; // Whitespace is no word.
        }
        if (string.Equals(a, b, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        return IsPluralForm(a, b) || IsPluralForm(b, a);
    }

    /// <summary>
    /// True when <paramref name="plural"/> is <paramref name="singular"/> (two
    /// letters or more) with exactly "s" or "es" added.
    /// </summary>
    private static bool IsPluralForm(string singular, string plural)
    {
        // A one-letter singular never plural-matches, so "a" does not match "as".
        if (singular.Length < 2 || plural.Length <= singular.Length)
        {
            return false;
        }
        // Only one or two added letters count, e.g. "map" and "maps" (1), "box" and "boxes" (2);
        // "map" and "mapping" (4) do not.
        int added = plural.Length - singular.Length;
        if (added != 1 && added != 2)
        {
            return false;
        }
        if (!plural.StartsWith(singular, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        // Only the ending is checked, so "bus" and "buses" match but also "mas" and "mases".
        return added == 1
            ? plural.EndsWith("s", StringComparison.OrdinalIgnoreCase)
            : plural.EndsWith("es", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>How many items land in a collection -- shown beside every collection name.</summary>
    public static int Count(IReadOnlyList<MediaItem> items, MediaCollection collection)
    {
        if (items == null || collection == null)
        {
            return 0;
        }
        int n = 0;
        foreach (MediaItem it in items)
        {
            if (Matches(it, collection))
            {
                n++;
            }
        }
        return n;
    }

    /// <summary>
    /// The ONE tag a drop onto this collection puts on an item: the first tag
    /// rule that is usable as a tag -- not blank and within 100 characters.
    /// Null means the collection cannot take a drop.
    /// </summary>
    public static string DropTag(MediaCollection collection)
    {
        // The All collection never takes a drop; it holds every item by definition, so no tag
        // could move an item there.
        if (collection == null || collection.IsAll)
        {
            return null;
        }
        // Blank and over-long rules are skipped, so e.g. Tags { " ", "event" } drops "event"; a
        // collection without usable rules, such as a kind filter, returns null.
        foreach (string candidate in collection.Tags)
        {
            if (string.IsNullOrWhiteSpace(candidate))
            {
                continue;
            }
            string trimmed = candidate.Trim();
            // The 100-character limit matches the one TagsAfterDrop and GainsTag apply, so a drop
            // tag is never one those would then discard.
            if (trimmed.Length > 0 && trimmed.Length <= 100)
            {
                return trimmed;
            }
        }
        return null;
    }

    /// <summary>
    /// What an item's tag LIST should read after a drop: its usable tags,
    /// trimmed and without duplicates, plus the drop tag when it is missing.
    /// Blank tags and tags over 100 characters are left out.
    /// </summary>
    public static IReadOnlyList<string> TagsAfterDrop(IReadOnlyList<string> tags, string dropTag)
    {
        List<string> removed = new List<string>();
        // Duplicates are found ignoring case and the first spelling wins, so "Event", "event"
        // keeps "Event".
        HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (tags != null)
        {
            foreach (string tag in tags)
            {
                if (string.IsNullOrWhiteSpace(tag))
                {
                    continue;
                }
                string trimmed = tag.Trim();
                if (trimmed.Length == 0 || trimmed.Length > 100 || !seen.Add(trimmed))
                {
                    continue;
                }
                removed.Add(trimmed);
            }
        }
        if (string.IsNullOrWhiteSpace(dropTag))
        {
            return removed;
        }
        string wanted = dropTag.Trim();
        // A drop tag already present in any case is not added again; the cleaned list is still
        // returned.
        if (wanted.Length == 0 || wanted.Length > 100 || !seen.Add(wanted))
        {
            return removed;
        }
        removed.Add(wanted);
        return removed;
    }

    /// <summary>Whether a drop adds the destination's tag, i.e. the item does not wear it yet.</summary>
    public static bool GainsTag(IReadOnlyList<string> tags, string dropTag)
    {
        if (string.IsNullOrWhiteSpace(dropTag))
        {
            return false; // No tag to gain.
        }
        string wanted = dropTag.Trim();
        if (wanted.Length == 0 || wanted.Length > 100)
        {
            return false; // The tag itself would not fit.
        }
        if (tags == null)
        {
            return true; // No tag list yet: the tag is new.
        }
        foreach (string tag in tags)
        {
            if (!string.IsNullOrWhiteSpace(tag)
                && string.Equals(tag.Trim(), wanted, StringComparison.OrdinalIgnoreCase))
            {
                return false; // Already wears it, ignoring case.
            }
        }
        return true;
    }

    /// <summary>The bubble under a destination that will refuse a dragged file.</summary>
    public static string RejectText(MediaCollection collection)
    {
        // A collection that takes drops gets an empty text, meaning no bubble.
        if (DropTag(collection) != null)
        {
            return "";
        }
        // A null collection is worded as the All collection.
        string name = collection == null ? Strings.MediaLibrary_CollectionAll : collection.DisplayName;
        if (collection == null || collection.IsAll)
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.MediaLibrary_DropRejectAll, name);
        }
        if (collection.KindFilter.Length > 0)
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.MediaLibrary_DropRejectKind, name);
        }
        return string.Format(System.Globalization.CultureInfo.CurrentCulture,
            Strings.MediaLibrary_DropRejectNoTag, name);
    }

    /// <summary>
    /// What the panel tells the operator after files were dropped on a
    /// collection, worded for photos, videos or a mix, one or many.
    /// </summary>
    public static string AddedConfirmation(int photos, int videos, string collectionName)
    {
        // Negative counts are treated as zero in the total, while the branch tests below use the
        // raw values.
        int total = System.Math.Max(0, photos) + System.Math.Max(0, videos);
        string name = collectionName ?? "";
        // Zero videos means a photo-only message; zero photos a video-only one; otherwise the
        // mixed "items" wording.
        if (videos <= 0)
        {
            return total == 1
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.MediaLibrary_DropAddedOne, name)
                : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.MediaLibrary_DropAddedMany, total, name);
        }
        if (photos <= 0)
        {
            return total == 1
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.MediaLibrary_DropAddedOneVideo, name)
                : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.MediaLibrary_DropAddedManyVideos, total, name);
        }
        return total == 1
            ? string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.MediaLibrary_DropAddedOneItem, name)
            : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.MediaLibrary_DropAddedManyItems, total, name);
    }

    /// <summary>
    /// Empty for collections without a tooltip string, including All and the tag collections other
    /// than Videos and The Chosen.
    /// </summary>
    public string ToolTipKey => Key switch
    {
        PhotosKey => "Media_CollectionPhotos_ToolTip",
        BackgroundImagesKey => "Media_CollectionBackgroundImages_ToolTip",
        BackgroundVideosKey => "Media_CollectionBackgroundVideos_ToolTip",
        LogosKey => "Media_CollectionLogos_ToolTip",
        DiagramsKey => "Media_CollectionDiagrams_ToolTip",
        KindMapsKey => "Media_CollectionKindMaps_ToolTip",
        VideosKey => "Media_CollectionVideos_ToolTip",
        OtherKey => "Media_CollectionOther_ToolTip",
        ChosenKey => "Media_CollectionChosen_ToolTip",
        _ => string.Empty,
    };

    /// <summary>The collection that is every item.</summary>
    public static MediaCollection All { get; } = new MediaCollection { Key = AllKey, SortOrder = 0 };

    /// <summary>Furnished defaults: the kind filters, then the tag collections.</summary>
    public static IReadOnlyList<MediaCollection> Defaults { get; } = new[]
    {
        new MediaCollection { Key = "photos", Name = "Photos", KindFilter = "Photo", SortOrder = 1 },
        new MediaCollection
        {
            Key = "background-images", Name = "Background images",
            KindFilter = "Background", SortOrder = 2,
        },
        new MediaCollection
        {
            Key = "background-videos", Name = "Background videos",
            KindFilter = "Background", SortOrder = 3,
        },
        new MediaCollection { Key = "logos", Name = "Logos", KindFilter = "Logo", SortOrder = 4 },
        new MediaCollection
        {
            Key = "diagrams", Name = "Diagrams",
            KindFilter = "Diagram", SortOrder = 5,
        },
        new MediaCollection { Key = "kind-maps", Name = "Maps", KindFilter = "Map", SortOrder = 6 },
        new MediaCollection { Key = VideosKey, Name = "Videos", KindFilter = "Video", SortOrder = 7 },
        new MediaCollection { Key = OtherKey, Name = "Other", KindFilter = "Other", SortOrder = 8 },
        new MediaCollection { Key = SermonKey, Name = "Sermon art", Tags = new[] { "sermon" }, SortOrder = 9 },
        new MediaCollection { Key = EventsKey, Name = "Events", Tags = new[] { "event" }, SortOrder = 10 },
        new MediaCollection
        {
            Key = BuildingKey, Name = "Building & grounds",
            Tags = new[] { "building", "grounds" }, SortOrder = 11,
        },
        new MediaCollection { Key = PeopleKey, Name = "People", Tags = new[] { "people" }, SortOrder = 12 },
        new MediaCollection
        {
            Key = MapsKey, Name = "Maps & diagrams",
            Tags = new[] { "map", "diagram" }, SortOrder = 13,
        },
        new MediaCollection { Key = ChosenKey, Name = "The Chosen", Tags = new[] { "The Chosen" }, SortOrder = ChosenSortOrder },
    };
}
