/*
 * Holds a user id, an email address and a day number for one reminder.
 */
namespace PrineZo;

public sealed class SecondSignInReminder
{
    public int UserId { get; init; }
    public string Email { get; init; } = string.Empty;
    public int Day { get; init; }
}
