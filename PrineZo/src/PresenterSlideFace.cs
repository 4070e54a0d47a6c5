namespace PrineZo;

/// <remarks>
/// One painted face of a presenter slide: the words on screen, and the credit line painted
/// underneath them.
/// </remarks>
public sealed class PresenterSlideFace
{
    public string Label { get; init; } = string.Empty;

    public string Body { get; init; } = string.Empty;

    public string Section { get; init; } = string.Empty;

    public string Caption { get; init; } = string.Empty;

    /// <summary>
    /// Paint measures the longer of Credit and CreditSlot, so the slot reserves width for the
    /// credit.
    /// </summary>
    public string Credit { get; init; } = string.Empty;

    public string CreditSlot { get; init; } = string.Empty;

    public int Slide { get; init; }

    public bool HoldCreditKey { get; init; }

    public bool LyricFree { get; init; }

    public SongCreditStyle? Credits { get; init; }

    public WorshipSlideLook? Look { get; init; }

    public string Mode { get; init; } = string.Empty;

    public string Path { get; init; } = string.Empty;

    public string DeckPath { get; init; } = string.Empty;
}
