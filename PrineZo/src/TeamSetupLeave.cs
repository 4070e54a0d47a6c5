namespace PrineZo;

/// <summary>Whether leaving Setup by Back or Next stays on the tab or saves
/// first when there are unsaved changes.</summary>
public static class TeamSetupLeave
{
    public static bool ShouldStay(bool dirty, TeamSetupLeaveChoice choice, bool canSave)
    {
        // With nothing unsaved the user always moves on, whatever was chosen.
        if (!dirty)
            return false;
        if (choice == TeamSetupLeaveChoice.Cancel)
            return true;
        // A Save that cannot go through keeps the tab open.
        return choice == TeamSetupLeaveChoice.Save && !canSave;
    }

    /// <summary>True when the leave handler should persist Setup before moving on.</summary>
    public static bool ShouldSave(bool dirty, TeamSetupLeaveChoice choice, bool canSave)
    {
        // Never true while ShouldStay is true, so a leave never both saves and stays.
        return dirty && choice == TeamSetupLeaveChoice.Save && canSave;
    }
}
