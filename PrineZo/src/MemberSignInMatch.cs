namespace PrineZo;

/// <summary>
/// A person already in People who may be the one asking for a member sign-in: the person,
/// their household's name (filled in by the caller) and why they were matched.
/// </summary>
public sealed class MemberSignInMatch
{
    public PeopleDatabase.Person Person { get; set; }

    public string HouseholdName { get; set; } = string.Empty;

    public MemberSignInMatchReason Reason { get; set; }

    /// <summary>Same name and same email: the request is this person, so no choice is asked.</summary>
    public bool IsExact => Reason.HasFlag(MemberSignInMatchReason.Name) && Reason.HasFlag(MemberSignInMatchReason.Email);
}
