namespace PrineZo.Security;

/// <summary>
/// Who may see the Developer screen and who may give or take the developer role.
/// </summary>
public static class DeveloperRoleRules
{
    public enum ChangeResult
    {
        Ok,
        ActorIsNotDeveloper,
        LastDeveloper
    }

    /// <summary>The Developer screen is for developers only.</summary>
    public static bool CanSeeDeveloperScreen(bool isDeveloper) => isDeveloper;

    /// <summary>
    /// Only a developer changes the role, and the last developer of a church keeps it, so the
    /// church is never left with nobody who can open the Developer screen.
    /// </summary>
    public static ChangeResult EvaluateChange(bool actorIsDeveloper, bool makeDeveloper, int developerCount, bool targetIsDeveloper)
    {
        if (!actorIsDeveloper)
            return ChangeResult.ActorIsNotDeveloper;
        if (!makeDeveloper && targetIsDeveloper && developerCount <= 1)
            return ChangeResult.LastDeveloper;
        return ChangeResult.Ok;
    }

    /// <summary>
    /// The default developer account is marked only in the built-in church's own database, never
    /// in another church's.
    /// </summary>
    public static bool ShouldSeed(int tenantId, string databaseName, string userName)
    {
        if (tenantId != ChurchTenantService.MelronorTenantId || string.IsNullOrWhiteSpace(userName))
            return false;
        ChurchTenant builtIn = ChurchTenantService.Instance.FindTenant(ChurchTenantService.MelronorTenantId);
        string builtInName = (builtIn?.DatabaseName ?? string.Empty).Trim();
        return builtInName.Length > 0
            && string.Equals(builtInName, (databaseName ?? string.Empty).Trim(), System.StringComparison.OrdinalIgnoreCase);
    }
}
