using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// What the Media Library shows when it opens: the collections, the items
    /// and the inbox count.
    /// </summary>
    public sealed class MediaLibraryBrowse
    {
        /// <summary>The media collections available.</summary>
        public IReadOnlyList<MediaCollection> Collections { get; init; } = Array.Empty<MediaCollection>();

        /// <summary>The items to show.</summary>
        public IReadOnlyList<MediaItem> Items { get; init; } = Array.Empty<MediaItem>();

        /// <summary>How many inbox items are waiting.</summary>
        public int InboxCount { get; init; }

        /// <summary>The first item. Null on an empty library.</summary>
        public MediaItem? First { get; init; }

        /// <summary>Empty when the result came through; otherwise a reason worth showing.</summary>
        public string Error { get; init; } = "";
    }
}
