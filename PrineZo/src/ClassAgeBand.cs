namespace PrineZo
{
    /// <summary>
    /// One choosable age band (inclusive ages) for a person whose birth date is not known.
    /// Key names the band in the screen's list.
    /// </summary>
    public readonly record struct ClassAgeBand(string Key, int Min, int Max);
}
