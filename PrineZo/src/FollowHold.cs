/*
 * Immutable record of one follow-advance hold, holding the matched place, song, arming time and
 * delay; the default value, with Pending false, means no hold.
 */
namespace PrineZo
{
    public readonly record struct FollowHold(
        bool Pending,
        int Generation,
        int PlanId,
        int Item,
        int ItemId,
        int Slide,
        int Target,
        string SongKey,
        long ArmedUtcTicks,
        int DelaySeconds,
        bool UsesGlobal)
    {
        public static FollowHold None
        {
            get
            {
                return default;
            }
        }
    }
}
