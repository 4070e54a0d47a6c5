namespace PrineZo;

/// <summary>One window the audit can open and read.</summary>
public sealed class ScreenCheckScreen
{
    /// <summary>Short, stable name of the screen.</summary>
    public required string Id { get; init; }

    /// <summary>
    /// Human-readable name shown for the screen.
    /// </summary>
    public required string Title { get; init; }

    /// <summary>The method that builds the window.</summary>
    public required Func<Form> Open { get; init; }

    /// <summary>The file or files this screen is assembled from.</summary>
    public string[] Files { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Name of the window's type, held as text.
    /// </summary>
    public required string FormType { get; init; }

    /// <summary>True for a screen that must fit the kiosk size.</summary>
    public bool Kiosk { get; init; }

    /// <summary>
    /// Set per screen and carried as given; nothing in the audit itself reads it.
    /// </summary>
    public bool LogicalMonitor { get; init; }
}
