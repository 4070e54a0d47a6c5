using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>
/// The shape an operator can design before choosing content. Key is the stable name;
/// Label is the operator's own wording.
/// </summary>
public sealed class SermonFormatSection
{
    public string Key { get; set; } = string.Empty;
    public SermonSectionType Type { get; set; } = SermonSectionType.FreeText;
    public string Label { get; set; } = string.Empty;
    /// <summary>
    /// Repeatable sections can hold several numbered answers.
    /// </summary>
    public bool Repeatable { get; set; }
    public SermonSlideLayout Layout { get; set; } = SermonSlideLayout.Body;
}

public sealed class SermonFormatDefinition
{
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool BuiltIn { get; set; }
    public List<SermonFormatSection> Sections { get; set; } = [];
}

public sealed class SermonSectionAnswer
{
    public string Key { get; set; } = string.Empty;
    /// <summary>
    /// Number starts at one, the first row of a repeatable block.
    /// </summary>
    public int Number { get; set; } = 1;
    public string Text { get; set; } = string.Empty;
    /// <summary>Stored as <c>5|key-title.jpg</c>; see <see cref="SermonScenePicture"/>.</summary>
    public string PictureTitle { get; set; } = string.Empty;
    public int MediaId { get; set; }
}

public sealed class SermonFormatBlock
{
    public bool Repeatable { get; init; }
    /// <summary>
    /// Sections sharing one block are read together by one row number.
    /// </summary>
    public List<SermonFormatSection> Sections { get; } = [];
}
