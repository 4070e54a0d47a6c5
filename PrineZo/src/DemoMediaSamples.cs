using System.IO;

namespace PrineZo;

/// <summary>
/// Fictional fixture images for the Media kind of the WEB Upload wizard inside
/// demo mode. The shipped fixtures carry only text and a Funding image, so a
/// church that had turned the tile off arrived at the wizard with nothing to
/// upload; these small PNG drawings keep the Photo, Video, and Map kinds
/// demonstrable. Every graphic is generated for Grace Community Church and
/// belongs to no real church.
/// </summary>
public static class DemoMediaSamples
{
    /// <summary>
    /// One sample image entry; ResourceName keys the embedded PNG, and Url is set only for the
    /// video sample.
    /// </summary>
    public sealed class Item
    {
        public string Title { get; init; } = "";
        public string Kind { get; init; } = "Photo";
        public string Tag { get; init; } = "";
        public string ResourceName { get; init; } = "";
        public string Url { get; init; } = "";
        public string Notes { get; init; } = "Fictional sample for Grace Community Church.";
    }

    /// <summary>
    /// Fixed order: the wizard shows samples in this order, and only the Video entry carries a Url.
    /// </summary>
    public static IReadOnlyList<Item> Items { get; } = new[]
    {
        new Item { Title = "Example Sunday sermon art", Kind = "Photo", Tag = "sermon",
            ResourceName = "PrineZo.Demo.Media.sermon-sunday.png" },
        new Item { Title = "Example invitation graphic", Kind = "Photo", Tag = "sermon",
            ResourceName = "PrineZo.Demo.Media.invitation.png" },
        new Item { Title = "Example fellowship hall", Kind = "Photo", Tag = "building",
            ResourceName = "PrineZo.Demo.Media.fellowship-hall.png" },
        new Item { Title = "Example front lawn", Kind = "Photo", Tag = "grounds",
            ResourceName = "PrineZo.Demo.Media.front-lawn.png" },
        new Item { Title = "Example fellowship meal", Kind = "Photo", Tag = "event",
            ResourceName = "PrineZo.Demo.Media.fellowship-meal.png" },
        new Item { Title = "Example campus map", Kind = "Map", Tag = "map",
            ResourceName = "PrineZo.Demo.Media.campus-map.png" },
        new Item { Title = "Example welcome graphic", Kind = "Photo", Tag = "people",
            ResourceName = "PrineZo.Demo.Media.welcome.png" },
        new Item { Title = "Example worship video", Kind = "Video", Tag = "worship",
            ResourceName = "PrineZo.Demo.Media.worship-video.png",
            Url = "https://example.org/grace/sample-worship" }
    };

    /// <summary>Loads one embedded sample image.</summary>
    public static byte[] Png(string resourceName)
    {
        // A blank name returns an empty array rather than throwing, so callers test Length, not
        // null.
        if (string.IsNullOrWhiteSpace(resourceName))
        {
            return Array.Empty<byte>();
        }
        // GetManifestResourceStream returns null for an unknown name; a renamed PNG therefore
        // yields an empty image, not an exception.
        using var stream = typeof(DemoMediaSamples).Assembly.GetManifestResourceStream(resourceName);
        if (stream == null)
        {
            return Array.Empty<byte>();
        }
        // The embedded stream is copied out so the caller holds plain bytes after the stream is
        // disposed.
        using var memory = new MemoryStream();
        stream.CopyTo(memory);
        return memory.ToArray();
    }
}
