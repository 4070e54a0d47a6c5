namespace PrineZo;

/// <summary>
/// State of a screen-check run in this process: forms read it to show demo data instead of the
/// church database, and to lay out for the simulated monitor.
/// </summary>
public static class ScreenCheckSession
{
    /// <summary>True while ScreenCheckRunner is opening screens; false in every normal start.</summary>
    public static bool IsActive { get; set; }

    /// <summary>The simulated monitor scale of the current shot, 100 or 125.</summary>
    public static int DpiPercent { get; set; } = 100;

    /// <summary>The approval-queue screen shows a sample row.</summary>
    public static bool QueueHasRow { get; set; }

    /// <summary>The approval-queue sample row is a family-info request.</summary>
    public static bool QueueFamilyInfo { get; set; }
}
