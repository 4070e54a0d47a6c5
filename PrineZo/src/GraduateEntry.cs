namespace PrineZo;

/// <summary>One graduate: who, where they are going, and the photographs chosen for them.</summary>
public sealed class GraduateEntry
{
    /// <summary>The name as it should read.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>Their school.</summary>
    public string School { get; set; } = string.Empty;

    /// <summary>Their plans after school.</summary>
    public string Plans { get; set; } = string.Empty;

    /// <summary>The photographs chosen for them.</summary>
    public List<string> Photos { get; set; } = [];
}
