/*
 * Whether a sender is allowed, blocked or unknown to Brevo.
 */
namespace PrineZo;

public enum BrevoSenderStatus
{
    Allowed,
    Blocked,
    Unknown
}
