namespace PrineZo
{
    /// <summary>One announcements deck on disk: the PowerPoint and the PDF exported beside it (either may be empty).</summary>
    public sealed class AnnouncementDeckFile
    {
        public string PowerPointPath { get; init; } = string.Empty;
        public string PdfPath { get; init; } = string.Empty;
    }
}
