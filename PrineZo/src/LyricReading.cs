namespace PrineZo;

/// <summary>What the reader made of one reading.</summary>
public readonly struct LyricReading
{
    /// <summary>The best match, or 0 if the best match is not established.</summary>
    public int Slide { get; init; }

    /// <summary>1-based line within Slide.</summary>
    public int Line { get; init; }

    /// <summary>
    /// A default reading has Slide 0, so it reads as no established match, and its State is null.
    /// </summary>
    public bool Certain { get; init; }

    /// <summary>Advance was asked for.</summary>
    public bool Advance { get; init; }

    /// <summary>The match is complete and ready to be released.</summary>
    public bool Complete { get; init; }

    /// <summary>The line was used up in this reading.</summary>
    public bool LineSpent { get; init; }

    /// <summary>A reason worth showing, even when nothing matched.</summary>
    public string State { get; init; }
}
