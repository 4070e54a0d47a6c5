namespace PrineZo.HelpForms;

public sealed record PdfLinkAnnotation(
    int PageNumber,
    double Left,
    double Top,
    double Right,
    double Bottom,
    int TargetPage,
    double TargetLeft,
    double TargetTop,
    string Uri)
{
    /// <summary>
    /// Bounds are inclusive on every edge, so with Left 10 and Right 20 a point at x 20 still hits;
    /// y must lie between Top and Bottom, so a rectangle whose Top exceeds its Bottom matches no
    /// point.
    /// </summary>
    public bool ContainsPoint(double x, double y)
    {
        return x >= Left && x <= Right && y >= Top && y <= Bottom;
    }
}

public sealed class PdfDocumentMap
{
    public PdfDocumentMap(
        IReadOnlyList<PdfPageSize> pages,
        IReadOnlyList<PdfOutlineEntry> outline,
        IReadOnlyList<PdfLinkAnnotation> links)
    {
        Pages = pages;
        Outline = outline;
        Links = links;
    }

    public IReadOnlyList<PdfPageSize> Pages { get; }

    public IReadOnlyList<PdfOutlineEntry> Outline { get; }

    public IReadOnlyList<PdfLinkAnnotation> Links { get; }

    /// <summary>
    /// Shared instance with zero pages, outline entries and links, whose empty arrays cannot be
    /// added to.
    /// </summary>
    public static readonly PdfDocumentMap Empty = new(
        Array.Empty<PdfPageSize>(),
        Array.Empty<PdfOutlineEntry>(),
        Array.Empty<PdfLinkAnnotation>());
}
