namespace PrineZo;

/// <summary>What one build produced, and what the dialog should show and do next.</summary>
public sealed class WorshipBuildOutcome
{
    public WorshipBuildOutcome()
    {
    }

    /// <summary>
    /// This defaults to DragIn until a build sets a route.
    /// </summary>
    public PlaylistRoute Route { get; set; } = PlaylistRoute.DragIn;
    public string Folder { get; set; } = string.Empty;
    public List<string> Missing { get; set; } = [];
    public List<string> Included { get; set; } = [];
    public List<string> Notes { get; set; } = [];
    public string Message { get; set; } = string.Empty;
    public bool PromptOperator { get; set; }
}
