/*
 * Holds init-only person and household ids, a first and last name, and one flag.
 */
namespace PrineZo;

public sealed class FollowUpTaskSeed
{
    public int PersonId { get; init; }

    public int HouseholdId { get; init; }

    public string FirstName { get; init; } = string.Empty;

    public string LastName { get; init; } = string.Empty;

    public bool AboutHousehold { get; init; }
}
