using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>
/// What the SongSelect page answers when asked about itself: its link, its heading and its text.
/// </summary>
public sealed class SongSelectPageProbe
{
    /// <summary>
    /// Each field defaults to empty, so a page answer that leaves one out still reads as an empty
    /// string rather than null.
    /// </summary>
    [JsonPropertyName("href")] public string Href { get; set; } = string.Empty;
    [JsonPropertyName("title")] public string Title { get; set; } = string.Empty;
    [JsonPropertyName("body")] public string Body { get; set; } = string.Empty;
}
