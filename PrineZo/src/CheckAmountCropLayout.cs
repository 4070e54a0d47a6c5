using System.Drawing;

namespace PrineZo;

/// <summary>
/// Check paper regions for amount and memo OCR.
/// </summary>
public sealed class CheckAmountCropLayout
{
    /// <summary>
    /// Courtesy, legal and memo areas of a check; each Wide and Right variant is a separate region.
    /// </summary>
    public Rectangle Courtesy { get; init; }
    public Rectangle CourtesyWide { get; init; }
    public Rectangle Legal { get; init; }
    public Rectangle Memo { get; init; }
    public Rectangle MemoWide { get; init; }
    public Rectangle MemoRight { get; init; }
}
