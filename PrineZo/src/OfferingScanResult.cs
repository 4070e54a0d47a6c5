namespace PrineZo;

/// <summary>
/// The result of a scan: the image bytes, the device that produced them and a message.
/// </summary>
public sealed class OfferingScanResult
{
    public bool Success { get; init; }

    public bool Cancelled { get; init; }

    public string DeviceName { get; init; } = string.Empty;

    /// <summary>
    /// Only set by whoever builds the result; it may be null, for example when the scan was
    /// cancelled.
    /// </summary>
    public byte[] ImageBytes { get; init; }

    public string Message { get; init; } = string.Empty;
}
