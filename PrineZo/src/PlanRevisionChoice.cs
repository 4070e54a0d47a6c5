namespace PrineZo;

/// <summary>
/// What to do when a Sync finds a newer saved plan.
/// Unsent local edits are never discarded silently.
/// </summary>
public static class PlanRevisionChoice
{
    public const string None = "none";
    public const string Reload = "reload";
    public const string Ask = "ask";

    /// <summary>
    /// An equal or older remote revision needs nothing; a newer one asks only when local edits
    /// would be lost.
    /// </summary>
    public static string Decide(int localRevision, int remoteRevision, bool dirty)
    {
        if (remoteRevision <= localRevision)
        {
            return None;
        }

        return dirty ? Ask : Reload;
    }
}
