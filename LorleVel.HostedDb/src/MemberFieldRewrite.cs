/*
 * Plain data holders for member field work: column descriptions, an in-memory schema built from a
 * list or from tuples, LIKE filters, and the result of rewriting a statement, which carries SQL,
 * parameters and filters.
 */
namespace LorleVel.HostedDb;

public sealed class MemberColumnInfo
{
    public string Table { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public string DataType { get; init; } = string.Empty;
}

public sealed class MemoryMemberSchema : IMemberSchema
{
    public MemoryMemberSchema(IEnumerable<MemberColumnInfo> columns)
    {
        // A null list gives an empty schema, and the list is copied, so later changes to the
        // source do not show here.
        Columns = columns?.ToList() ?? new List<MemberColumnInfo>();
    }

    public IReadOnlyList<MemberColumnInfo> Columns { get; }

    public static MemoryMemberSchema Of(params (string Table, string Name, string DataType)[] columns)
    {
        return new MemoryMemberSchema(columns.Select(column => new MemberColumnInfo
        {
            Table = column.Table,
            Name = column.Name,
            DataType = column.DataType
        }));
    }
}

public sealed class MemberFieldLikeFilter
{
    public string Column { get; init; } = string.Empty;
    public string Pattern { get; init; } = string.Empty;
}

public sealed class MemberFieldRewrite
{
    public string Sql { get; init; } = string.Empty;
    /// <summary>
    /// Parameter names are matched without regard to case.
    /// </summary>
    public Dictionary<string, object> Parameters { get; init; } = new(StringComparer.OrdinalIgnoreCase);
    public IReadOnlyList<MemberFieldLikeFilter> LikeFilters { get; init; } = Array.Empty<MemberFieldLikeFilter>();
}
