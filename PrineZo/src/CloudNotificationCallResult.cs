using System;

namespace PrineZo;

/// <summary>A cloud-notifications backend state reported by the hosted service.</summary>
public sealed class CloudNotificationCallResult
{
    /// <summary>
    /// Enabled, Reachable and VoiceReady default to false, so a response that leaves them out reads
    /// as off, unreachable and not ready.
    /// </summary>
    public bool Enabled { get; set; }
    public bool Reachable { get; set; }
    public bool VoiceReady { get; set; }
    public string LastError { get; set; } = string.Empty;
    public DateTime? LastRunUtc { get; set; }
    /// <summary>Why this response failed.</summary>
    public string Reason { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public string ApiKey { get; set; } = string.Empty;
}
