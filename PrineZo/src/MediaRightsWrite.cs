namespace PrineZo;

/// <summary>What a media copyright save attempted and what it came back with.</summary>
public readonly record struct MediaRightsWrite(bool Saved, string Error)
{
    /// <summary>
    /// A failed save always carries a non-null error, so callers can show it without a null check.
    /// </summary>
    public static MediaRightsWrite Ok() => new(true, string.Empty);
    public static MediaRightsWrite Fail(string error) => new(false, error ?? string.Empty);
}
