namespace PrineZo;

/// <summary>
/// One finding from the format, with the line it was found on.
/// </summary>
public sealed class SlideDiagnostic
{
    public string Id { get; init; } = string.Empty;
    public bool IsError { get; init; }                      // an error, or else a warning
    /// <summary>
    /// Warnings are always built with line 0, so only errors can carry a line.
    /// </summary>
    public int Line { get; init; }                          // 0 when the finding has no line
    public string Message { get; init; } = string.Empty;

    public static SlideDiagnostic Error(string id, int line, string message)
    {
        return new SlideDiagnostic { Id = id, IsError = true, Line = line, Message = message };
    }

    public static SlideDiagnostic Warning(string id, string message)
    {
        // A warning never carries a line. The line is fixed at 0 whatever the finding was.
        return new SlideDiagnostic { Id = id, IsError = false, Line = 0, Message = message };
    }
}
