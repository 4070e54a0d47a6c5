/*
 * Worship follow-up options: an enabled flag and a Sunday count, default 3.
 */
namespace PrineZo
{
    public sealed class WorshipFollowUpSettings
    {
        public bool Enabled { get; set; }
        public int SundayCount { get; set; } = 3;
    }
}
