namespace PrineZo;

/// <summary>
/// One verse row for the sermon Scripture pane.
///
/// A typed verse is a row the parser could not read; it shows and keys
/// on the raw text exactly as the pastor wrote it.
/// </summary>
public sealed class SermonVerseRow
{
    /// <summary>Null for a typed (unrecognized) verse.</summary>
    public ScriptureReference? Reference { get; init; }

    /// <summary>What the pastor entered.</summary>
    public string Written { get; init; } = string.Empty;

    /// <summary>False for a typed (unrecognized) verse.</summary>
    public bool Parsed { get; init; }

    /// <summary>
    /// Parsed rows must carry a Reference, or this throws.
    /// </summary>
    public string Display => Parsed ? Reference!.Value.Display : Written;

    /// <summary>Stable identity of the row.</summary>
    public string Key => Parsed ? Reference!.Value.Key : "RAW|" + Written.ToUpperInvariant();
}
