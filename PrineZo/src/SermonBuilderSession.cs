/*
 * Plain data holders for a sermon outline: numbered points, each with its text, a verse string and
 * an ordered list of numbered sub-points.
 */
using System.Collections.Generic;

namespace PrineZo
{
    public sealed class SermonPoint
    {
        public int Number { get; set; }
        public string Text { get; set; } = string.Empty;
        public string Verse { get; set; } = string.Empty;
        /// <summary>
        /// The list is created once and has no setter, so callers add to or clear it rather than
        /// replace it.
        /// </summary>
        public List<SermonSubPoint> SubPoints { get; } = new List<SermonSubPoint>();
    }

    public sealed class SermonSubPoint
    {
        public int Number { get; set; }
        public string Text { get; set; } = string.Empty;
    }
}
