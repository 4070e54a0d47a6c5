using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// One file a deck can travel as when it is shared or emailed, with
/// its media type and subtype.
/// </summary>
public readonly struct DeckAttachment
{
    /// <summary>
    /// A null argument becomes an empty string, so each property is never null.
    /// </summary>
    public DeckAttachment(string path, string mediaType, string mediaSubtype)
    {
        Path = path ?? string.Empty;
        MediaType = mediaType ?? string.Empty;
        MediaSubtype = mediaSubtype ?? string.Empty;
    }

    public string Path { get; }
    public string MediaType { get; }
    public string MediaSubtype { get; }
}

/// <summary>
/// What a deck offers when it leaves the building: the .pptx the way
/// it was saved, and the .pdf of it. Empty paths are dropped, so a
/// caller may pass both every time.
/// </summary>
public static class SlideDeckShare
{
    public static IReadOnlyList<DeckAttachment> Files(string? pptxPath, string? pdfPath)
    {
        var files = new List<DeckAttachment>();
        // Whitespace-only paths are dropped like empty ones. The pptx always comes before the pdf
        // when both are given.
        if (!string.IsNullOrWhiteSpace(pptxPath))
            files.Add(new DeckAttachment(pptxPath!, "application", "vnd.openxmlformats-officedocument.presentationml.presentation"));
        if (!string.IsNullOrWhiteSpace(pdfPath))
            files.Add(new DeckAttachment(pdfPath!, "application", "pdf"));
        return files;
    }
}
