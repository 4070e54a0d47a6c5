namespace PrineZo;

/// <summary>Everything the worship preview window needs from the form that opened it.</summary>
public sealed class WorshipPreviewModel
{
    public string Mode { get; init; } = "text";
    public string Title { get; init; } = string.Empty;
    public string Message { get; init; } = string.Empty;
    public string Detail { get; init; } = string.Empty;
    public string Path { get; init; } = string.Empty;
    public int Seconds { get; init; }
    /// <summary>
    /// Defaults to true, so a countdown moves on by itself unless the caller says otherwise.
    /// </summary>
    public bool AdvanceWhenZero { get; init; } = true;
    public bool Autoplay { get; init; } = true;
    public string MissingPath { get; init; } = string.Empty;
    public int SongId { get; init; }
    public bool OfferLyricImport { get; init; }
    /// <summary>The slot's file kind (deck, song, video, media).</summary>
    public string Kind { get; set; } = string.Empty;
    /// <summary>The song's CCLI number.</summary>
    public string Ccli { get; init; } = string.Empty;

    /// <summary>Where in the plan's item list this slide's record begins; -1 when unknown.</summary>
    public int PlanIndex { get; set; } = -1;
    /// <summary>The colours and fonts the slide is rendered with.</summary>
    public WorshipSlideLook Look { get; set; } = new();
    /// <summary>The slide's text; empty when the caller gave none.</summary>
    public string SlideBody { get; set; } = string.Empty;
    /// <summary>The chord row for this plan's key; empty otherwise.</summary>
    public string StageChords { get; set; } = string.Empty;
    /// <summary>The library song's own key; empty when unknown.</summary>
    public string DefaultKey { get; set; } = string.Empty;
    /// <summary>The plan's target key; empty when there is none.</summary>
    public string ServiceKey { get; set; } = string.Empty;
    /// <summary>The song's timed-lyrics file; empty when the song has none.</summary>
    public string TimingPath { get; set; } = string.Empty;
    /// <summary>A line about the author.</summary>
    public string Author { get; init; } = string.Empty;
    /// <summary>A line about the copyright.</summary>
    public string Copyright { get; init; } = string.Empty;
    /// <summary>The screen file for the Open button; empty when there is none.</summary>
    public string OpenScreen { get; set; } = string.Empty;
}
