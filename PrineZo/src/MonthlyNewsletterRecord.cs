using PrineZo.Newsletter;

namespace PrineZo
{
    /// <summary>
    /// One month's newsletter: its title and sections, and where it was posted.
    /// </summary>
    public sealed class MonthlyNewsletterRecord
    {
        public int Id { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public string Title { get; set; } = string.Empty;
        /// <summary>
        /// Order follows the list.
        /// </summary>
        public List<NewsletterSection> Sections { get; set; } = new();

        public bool PostToBlog { get; set; } = true;
        /// <summary>
        /// 0 means not yet posted.
        /// </summary>
        public int BlogPostId { get; set; }
        public int PagePostId { get; set; }
        public bool PostToUrl { get; set; }
        /// <summary>
        /// Only used when PostToUrl is set.
        /// </summary>
        public string PageUrl { get; set; } = string.Empty;
    }
}
