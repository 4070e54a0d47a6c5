using System.Collections.Generic;

namespace PrineZo;

/// <summary>A sermon deck as the AI writer proposed it: the outline fields and one draft per slide.</summary>
public sealed class SermonAiDeckPlan
{
    public SermonFormat Format { get; set; } = SermonFormat.Points;
    public string Title { get; set; } = string.Empty;
    public string Scripture { get; set; } = string.Empty;
    public string Invitation { get; set; } = string.Empty;
    public string Conclusion { get; set; } = string.Empty;
    public string Lesson { get; set; } = string.Empty;
    public string Theme { get; set; } = string.Empty;
    public string Summary { get; set; } = string.Empty;
    public string SeriesName { get; set; } = string.Empty;
    public string LastWeekRecap { get; set; } = string.Empty;
    public string ThisMessage { get; set; } = string.Empty;
    public List<SermonAiSlideDraft> Slides { get; } = new List<SermonAiSlideDraft>();
}

/// <summary>One proposed slide: its words, the picture it asks for, and the picture it got.</summary>
public sealed class SermonAiSlideDraft
{
    public string Heading { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public string PictureQuery { get; set; } = string.Empty;
    public string PictureKind { get; set; } = string.Empty;
    /// <summary>The Media Library item placed on the slide; 0 when none.</summary>
    public int MediaId { get; set; }
    public string PictureTitle { get; set; } = string.Empty;
    /// <summary>A generated picture file; empty when none.</summary>
    public string PicturePath { get; set; } = string.Empty;
    /// <summary>Set when staff keep the slide for the deck.</summary>
    public bool Approved { get; set; }
}

/// <summary>The Media Library row chosen for a slide's picture wish.</summary>
public sealed class SermonLibraryPicture
{
    public int MediaId { get; init; }
    public string Title { get; init; } = string.Empty;
    public string Kind { get; init; } = string.Empty;
}
