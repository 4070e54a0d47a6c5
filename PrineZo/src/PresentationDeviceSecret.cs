/*
 * Holds the four strings stored for a presentation device, each defaulting to an empty string.
 */
namespace PrineZo;

public sealed class PresentationDeviceSecret
{
    public string Token { get; set; } = string.Empty;
    public string ChurchKeyBase64 { get; set; } = string.Empty;
    public string PairingId { get; set; } = string.Empty;
    public string DeviceId { get; set; } = string.Empty;
}
