namespace PrineZo;

/// <summary>
/// Reads the shadow switch and mask strength from a resolved slide look and writes them onto a
/// song's own slide look.
/// </summary>
public static class SongShadowApply
{
    /// <summary>The shadow switch and mask strength of the song's look resolved against the church look.</summary>
    public static (int shadow, int mask) Chosen(WorshipSlideLook? raw, WorshipSlideLook? church)
    {
        // Resolved without the church default but with the custom background, so the values are
        // those the song's slides will show.
        var look = WorshipSlideLook.Resolve(raw, church, false, true);
        // Any positive shadow value becomes 1, so the song keeps only an on/off switch; the mask
        // is held to 0 to 100.
        return (look.Shadow > 0 ? 1 : 0, Clamp(look.Mask));
    }

    /// <summary>Stamps the switch and the strength on the song's own look and saves it there.</summary>
    public static void CopyOnto(WorshipSong song, int shadow, int mask)
    {
        var own = WorshipSlideLook.Parse(song.SlideStyle);
        // Only shadow and mask are rewritten; the rest of the song's stored look is parsed and
        // saved back through JSON.
        song.SlideStyle = own.WithShadowAndMask(shadow, Clamp(mask)).ToJson();
    }

    private static int Clamp(int mask) => mask < 0 ? 0 : mask > 100 ? 100 : mask;
}
