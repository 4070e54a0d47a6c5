namespace PrineZo;

// Whether a song recognition that has just finished still refers to what is on
// screen now, judged at the moment the answer comes back rather than when the
// chunk was sent: an order or slide that changed in between must not move the
// new song by the old one's words, and a song put aside must not be moved at
// all.
public static class FollowResultGate
{
    // captured is where following was when the chunk was sent, compared
    // straight against now. following is the song's own, which can change
    // while a recognition is in the air.
    public static bool Accepts(FollowCapture captured, int generation, int item, int slide, string songKey, bool following)
    {
        // A song whose following was switched off while the answer was in the air is refused even
        // when every place still matches.
        if (!following || captured.Generation != generation || captured.Item != item
            || captured.Slide != slide)
        {
            return false;
        }
        // The ordinal key rather than the song id alone: two different songs can reuse one id.
        return string.Equals(captured.SongKey ?? string.Empty, songKey ?? string.Empty, StringComparison.Ordinal);
    }
}
