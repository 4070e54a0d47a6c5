/*
 * Settable result models. Each ScreenCheckShot holds one screen captured at one DPI, with its Png
 * value, size, findings, error and pass flag. ScreenCheckReportModel gathers the shots with the
 * run's outcome, elapsed time and plan details.
 */
namespace PrineZo;

public sealed class ScreenCheckShot
{
    public string Id { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public int Dpi { get; set; }

    public string Png { get; set; } = string.Empty;

    public int Width { get; set; }

    public int Height { get; set; }

    public List<string> Findings { get; set; } = new();

    public string Error { get; set; } = string.Empty;

    public bool Passed { get; set; }
}

public sealed class ScreenCheckReportModel
{
    public bool Passed { get; set; }

    public int ElapsedSeconds { get; set; }

    public bool UsedListedSet { get; set; }

    public List<string> UnmappedForms { get; set; } = new();

    public List<ScreenCheckShot> Shots { get; set; } = new();
}
