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
    NeedsPrivilege
}
