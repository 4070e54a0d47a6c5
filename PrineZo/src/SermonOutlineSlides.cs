/*
 * Plain numbered records for the parts of a sermon outline: Bible passages with an explanation and
 * a cross reference, scenes with text, a picture title and a media id, topical passages with a
 * note, and devotional slides with text. None of them holds any logic.
 */
namespace PrineZo;

public sealed class SermonPassage
{
    public int Number { get; set; }
    public string Reference { get; set; } = string.Empty;
    public string Explanation { get; set; } = string.Empty;
    public string CrossReference { get; set; } = string.Empty;
}

public sealed class SermonScene
{
    public int Number { get; set; }
    public string Text { get; set; } = string.Empty;
    public string PictureTitle { get; set; } = string.Empty;
    public int MediaId { get; set; }
}

public sealed class SermonTopicalPassage
{
    public int Number { get; set; }
    public string Reference { get; set; } = string.Empty;
    public string Note { get; set; } = string.Empty;
}

/// <summary>One committed short-devotional slide.</summary>
public sealed class SermonDevotionalSlide
{
    public int Number { get; set; }
    public string Text { get; set; } = string.Empty;
}
