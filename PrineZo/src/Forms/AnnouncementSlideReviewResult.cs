using System;

namespace PrineZo.Forms
{
    // Outcome of the slide review: the chosen action and any edited text.
    public sealed class AnnouncementSlideReviewResult
    {
        /// <summary>
        /// Defaults to the enum's zero value when not set in the initializer.
        /// </summary>
        public AnnouncementSlideReviewAction Action { get; init; }

        public string EditedText { get; init; } = string.Empty;

        /// <summary>
        /// One shared instance; init-only properties keep it unchanged, and its EditedText is
        /// empty.
        /// </summary>
        public static AnnouncementSlideReviewResult Cancelled { get; } = new()
        {
            Action = AnnouncementSlideReviewAction.Cancel
        };
    }
}
