using System.Drawing;

namespace PrineZo
{
    /// <summary>The shared LorleVel NQA look - one panel, two tones (v2.9.47).</summary>
    public static class AnnouncementTheme
    {
        // Page: the light blue panel behind every card.
        public static readonly Color Page = Color.FromArgb(233, 239, 248);
        // Chrome: the headers, dark enough that white text reads cleanly.
        public static readonly Color Navy = Color.FromArgb(15, 37, 71);
        // Controls and the NQA badge.
        public static readonly Color Ink = Color.FromArgb(15, 23, 42);
        /// <summary>
        /// Gold and Muted are shared accents with no single role.
        /// </summary>
        public static readonly Color Gold = Color.FromArgb(196, 163, 90);
        // The two white cards: the announcement list (left) and the exception
        // list (right).
        public static readonly Color Card = Color.White;
        public static readonly Color Muted = Color.FromArgb(100, 116, 139);
    }
}
