using System.Threading;
using LorleVel.HostedDb;

namespace PrineZo;

/// <summary>
/// Per-async-flow state for encrypted member fields.
/// </summary>
public static class MemberFieldSession
{
    /// <summary>True while statements must not be rewritten.</summary>
    public static readonly AsyncLocal<bool> SuppressRewrite = new();

    /// <summary>
    /// Each AsyncLocal value flows into awaited calls started from the flow that sets it; a
    /// parallel flow does not see it.
    /// </summary>
    public static readonly AsyncLocal<bool> SuppressDecrypt = new();

    public static readonly AsyncLocal<bool> InFilter = new();

    /// <summary>
    /// Null until a flow sets it.
    /// </summary>
    public static readonly AsyncLocal<MemberFieldKeys> Keys = new();

    /// <summary>The encrypted columns the current statement filters, and how.</summary>
    public static readonly AsyncLocal<System.Collections.Generic.IReadOnlyList<LorleVel.HostedDb.MemberFieldLikeFilter>> Filters = new();
}
