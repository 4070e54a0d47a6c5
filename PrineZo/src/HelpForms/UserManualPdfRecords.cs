namespace PrineZo.HelpForms
{
    /// <summary>
    /// One bookmark of the user manual's PDF: its title, the page and position of
    /// the heading, and its depth in the outline. Shown by its title.
    /// </summary>
    public sealed record PdfOutlineEntry(string Title, int PageNumber, double Left, double Top, int Depth)
    {
        /// <summary>
        /// The title is returned so that lists showing these bookmarks display the heading, not the
        /// record's fields.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// Where a heading sits on the printed page: the page number and the position
    /// on that page.
    /// </summary>
    public readonly record struct UserManualSectionView(int PageNumber, double Left, double Top);

    /// <summary>
    /// The size of one page of the PDF.
    /// </summary>
    public readonly record struct PdfPageSize(double Width, double Height);
}
