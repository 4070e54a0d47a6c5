using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml.Wordprocessing;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace PrineZo;

/// <summary>
/// One prepared page of a heading's list: the lines that fit on it and the point size
/// they render at.
/// </summary>
public sealed class ListSlidePage
{
    public IReadOnlyList<string> Lines { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Pages built without an explicit size render at 40 points.
    /// </summary>
    public float FontSize { get; init; } = 40f;
}
