namespace PrineZo.Security;

/// <summary>
/// What <see cref="IdleSignOutPolicy.Decide"/> answers: which kind of idle sign-out applies, after
/// how many idle seconds, and how many of those seconds the "still there?" question takes. The
/// default value (Kind None) means no idle sign-out.
/// </summary>
public struct IdleDecision
{
    public IdleKind Kind { get; set; }

    public int TimeoutSeconds { get; set; }

    public int WarningSeconds { get; set; }
}
