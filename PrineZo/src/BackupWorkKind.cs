namespace PrineZo;

/// <summary>
/// Saved is 0, so a result that is never set reads as Saved. Set it explicitly.
/// </summary>
public enum BackupWorkKind
{
    Saved,
    Cancelled,
    Failed,
    VerifyFailed,
    Restored,
    RestoredHosted,
    NeedsPrivilege,
    // A safety copy was saved (before a restore), not a regular backup.
    Safeguarded,
    // A restore went into a newly made database instead of over the current one.
    RestoredIntoNew,
    // Success of a save, as the schedule and account screens read it.
    Ok = Saved
}
