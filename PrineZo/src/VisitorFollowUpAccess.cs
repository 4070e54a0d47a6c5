namespace PrineZo;

/// <summary>
/// Card-level access rules, kept separate from the form so they stay testable
/// without a user interface.
/// </summary>
public static class VisitorFollowUpAccess
{
    /// <summary>Someone may see the board if any follow-up permission other than care notes is on.</summary>
    public static bool CanView(VisitorFollowUpGrants? grants)
    {
        // Care notes alone do not open the board. A null grants object means no access.
        return grants is not null
            && (grants.CanViewList || grants.CanActOnAll || grants.CanActOnKiosk || grants.CanActAsAdministrator);
    }

    /// <summary>
    /// Call, text, email and save. A greeter may act on tablet check-ins only.
    /// </summary>
    public static bool CanAct(VisitorFollowUpGrants? grants, string? source)
    {
        if (grants is null)
        {
            return false;
        }

        // Full-act and administrator grants cover every source. The kiosk grant covers only tablet
        // sources.
        if (grants.CanActOnAll || grants.CanActAsAdministrator)
        {
            return true;
        }

        return grants.CanActOnKiosk && VisitorFollowUpPolicy.IsKiosk(source);
    }

    /// <summary>The free-text pastoral notes, which can be switched on apart from
    /// acting on every card.</summary>
    public static bool CanCareNotes(VisitorFollowUpGrants? grants)
    {
        // Acting on all cards or administering implies care notes, even when CanEditCareNotes is
        // off.
        return grants is not null
            && (grants.CanEditCareNotes || grants.CanActOnAll || grants.CanActAsAdministrator);
    }
}
