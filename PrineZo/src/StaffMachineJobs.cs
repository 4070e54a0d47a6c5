namespace PrineZo;

/// <summary>
/// Decides whether a running process is allowed to start the computer-wide background jobs.
/// Public-facing windows never start them.
/// </summary>
public static class StaffMachineJobs
{
    /// <summary>
    /// True when this process may own the machine jobs, that is when it is not a public-facing role.
    /// </summary>
    public static bool ShouldStart(bool isPublicRole) => !isPublicRole;
}
