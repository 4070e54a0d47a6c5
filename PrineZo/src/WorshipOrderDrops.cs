using System.Collections.Generic;
using System.Drawing;

namespace PrineZo;

/// <summary>One card of the order board: what the planner or the presenter shows for one plan line.</summary>
public sealed class WorshipPlanCardModel
{
    public int Index { get; set; }
    public string Kind { get; set; } = string.Empty;
    /// <summary>A section header: a title bar with no time, type, detail or badge.</summary>
    public bool Header { get; set; }
    public string Time { get; set; } = string.Empty;
    public string TypeName { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Detail { get; set; } = string.Empty;
    public string Badge { get; set; } = string.Empty;
    public Color BadgeBack { get; set; } = Color.FromArgb(223, 243, 228);
    public Color BadgeFore { get; set; } = Color.FromArgb(14, 77, 31);
    /// <summary>The badge offers to open the missing deck.</summary>
    public bool ShowOpen { get; set; }
    public Image Thumb { get; set; }
    public WorshipSlideLook Look { get; set; }
    /// <summary>The caption under a video or audio card's frame strip, from its frame count.</summary>
    public System.Func<int, string> FrameLabeler { get; set; }
    /// <summary>The caption of a playing card, from its frame and the player's state.</summary>
    public System.Func<int, string, string> PlayerLabeler { get; set; }
}

/// <summary>A deck card dragged from the deck column onto the order board or another deck.</summary>
public sealed class WorshipDeckDrag
{
    public const string Format = "LorleVel.WorshipDeck";

    /// <summary>The deck's role: speaker, prayer, announcements or deck:&lt;id&gt;.</summary>
    public string Kind { get; set; } = string.Empty;
}

/// <summary>Files dropped on the order board: onto a card (ItemIndex) or between cards (InsertIndex).</summary>
public sealed class WorshipOrderFileDrop
{
    public IReadOnlyList<WorshipDroppedFile> Files { get; set; } = new List<WorshipDroppedFile>();
    /// <summary>The card the files were dropped on, or -1 for a drop between cards.</summary>
    public int ItemIndex { get; set; } = -1;
    /// <summary>Where new lines go when the drop did not land on a card.</summary>
    public int InsertIndex { get; set; }
}

/// <summary>A ProPresenter playlist item dragged from the media panel onto the order.</summary>
public sealed class ProPresenterMediaDrag
{
    public const string Format = "LorleVel.ProPresenterMedia";

    public string Name { get; set; } = string.Empty;
    public string PlaylistName { get; set; } = string.Empty;
    public string PlaylistId { get; set; } = string.Empty;
    public string ItemId { get; set; } = string.Empty;
}

/// <summary>A palette tile (a kind of line) dragged onto the order board.</summary>
public sealed class WorshipKindDrag
{
    public string Kind { get; set; } = string.Empty;
}
