namespace PrineZo;

/// <summary>
/// Every status string a resend row can carry.
/// </summary>
public static class EmailResendStatus
{
    /// <summary>
    /// Status text is lowercase and matched exactly.
    /// </summary>
    public const string Scheduled = "scheduled";

    public const string Sent = "sent";

    public const string Cancelled = "cancelled";
}
