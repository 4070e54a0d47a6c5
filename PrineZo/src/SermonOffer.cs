namespace PrineZo;

/// <summary>One source of the sermon preview: the email form or the pending SermonApp saved.</summary>
public readonly struct SermonOffer
{
    /// <summary>
    /// The empty constructor lets the Body and Title initializers run under plain new; without it
    /// the defaults would stay null.
    /// </summary>
    public SermonOffer()
    {
    }

    public bool Found { get; init; }
    public string Body { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;

    /// <summary>The Sunday this is meant for.</summary>
    public DateTime? ServiceDate { get; init; }

    /// <summary>The day this reached the pastor — the email's arrival or the save.</summary>
    public DateTime? ShownDate { get; init; }
}
