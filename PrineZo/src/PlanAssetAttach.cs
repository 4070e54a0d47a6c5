/*
 * Decides whether a stored file reference can be attached to one plan line, and holds the SQL text
 * for the guarded write. Decide first refuses an asset that is not stored, has no positive id or
 * lacks a 64-character digest. It then finds the line through Find, writes the reference into that
 * line's JSON with PlanAssetIdentity.Write, and sorts the outcome by comparing the local and
 * remote revisions. PlanAssetPatch's CanCommit needs both the line and the revision check to hold.
 */
namespace PrineZo;

public sealed class PlanAssetLine
{
    public int ItemId { get; init; }
    public string ItemJson { get; init; } = string.Empty;
}

public readonly record struct PlanAssetAttachDecision(
    PlanAssetAttachKind Kind,
    int ItemId,
    string ItemJson,
    int ExpectedRevision)
{
    /// <summary>
    /// Decide only returns Attach once the item id and local revision are positive, so this
    /// re-check matters for decisions built elsewhere.
    /// </summary>
    public bool ReportReady => Kind == PlanAssetAttachKind.Attach && ItemId > 0 && ExpectedRevision > 0;
}

public static class PlanAssetAttach
{
    public static PlanAssetAttachDecision Decide(
        IReadOnlyList<PlanAssetLine>? lines,
        string lineKey,
        int capturedItemId,
        int localRevision,
        int remoteRevision,
        PlanAssetRef? asset,
        bool background,
        bool stored)
    {
        // A null digest counts as empty and fails the length test. Every refusal here carries the
        // local revision as the expected one.
        if (!stored || asset is null || asset.AssetId <= 0 || (asset.Sha256 ?? string.Empty).Length != 64)
        {
            return new PlanAssetAttachDecision(PlanAssetAttachKind.NotStored, 0, string.Empty, localRevision);
        }

        int index = Find(lines, lineKey, capturedItemId);
        if (index < 0 || lines is null)
        {
            // The null check on lines repeats what Find already guarantees by returning -1.
            return new PlanAssetAttachDecision(PlanAssetAttachKind.MissingLine, 0, string.Empty, localRevision);
        }

        PlanAssetLine line = lines[index];
        string json = PlanAssetIdentity.Write(line.ItemJson, asset, background);
        // The merged JSON is built before the revision checks, so a conflict still hands the
        // caller the updated item text. For example, local 5 and remote 6 gives RemoteConflict.
        if (remoteRevision > localRevision)
        {
            return new PlanAssetAttachDecision(PlanAssetAttachKind.RemoteConflict, line.ItemId, json, localRevision);
        }

        // After the conflict check, remote below local still lands here. For example, local 5 and
        // remote 4 gives NotStored with the JSON.
        if (localRevision <= 0 || line.ItemId <= 0 || remoteRevision != localRevision)
        {
            return new PlanAssetAttachDecision(PlanAssetAttachKind.NotStored, line.ItemId, json, localRevision);
        }

        return new PlanAssetAttachDecision(PlanAssetAttachKind.Attach, line.ItemId, json, localRevision);
    }

    private static int Find(
        IReadOnlyList<PlanAssetLine>? lines,
        string lineKey,
        int capturedItemId)
    {
        if (lines is null || lines.Count == 0) return -1;

        // A key that is not 32 hex digits becomes empty, which skips the key search.
        string key = PlanAssetIdentity.IsLineKey(lineKey)
            ? lineKey.Trim().ToLowerInvariant()
            : string.Empty;

        // The line key is looked up first; the captured item id is only the fallback.
        if (key.Length > 0)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (string.Equals(PlanAssetIdentity.LineKey(lines[i].ItemJson), key, StringComparison.Ordinal))
                {
                    return i;
                }
            }
        }

        // Both searches return the first match, so a duplicate key or id resolves to the earliest
        // line.
        if (capturedItemId <= 0) return -1;

        for (int i = 0; i < lines.Count; i++)
        {
            if (lines[i].ItemId == capturedItemId)
            {
                return i;
            }
        }

        return -1;
    }
}

/// <summary>
/// SQL text and commit rule for one guarded item update.
/// </summary>
public static class PlanAssetPatch
{
    public const string RepeatableRead = "SET TRANSACTION ISOLATION LEVEL REPEATABLE READ";
    public const string LockRevision = "SELECT revision FROM worship_plans WHERE plan_id = @id FOR UPDATE";
    public const string WriteLine = "UPDATE worship_plan_items SET item_json = @json WHERE plan_id = @plan AND item_id = @item";
    public const string AdvanceRevision = "UPDATE worship_plans SET revision = @next, updated_at = @updated WHERE plan_id = @plan AND revision = @expected";

    /// <summary>
    /// Both must be true. A missing line or a changed revision refuses the commit.
    /// </summary>
    public static bool CanCommit(bool lineExists, bool revisionMatches)
    {
        return lineExists && revisionMatches;
    }
}
