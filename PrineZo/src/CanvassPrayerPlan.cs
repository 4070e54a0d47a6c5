namespace PrineZo;


/// <summary>After-action prayer target for one door.</summary>
public sealed class CanvassPrayerShare
{
    /// <summary>
    /// True for every non-blank summary.
    /// </summary>
    public bool ChurchQueue { get; init; }

    public string Kind { get; init; } = string.Empty;

    public int OwnerId { get; init; }

    public bool ClassPrivate { get; init; }

    public string Summary { get; init; } = string.Empty;
}

/// <summary>Turns one door prayer request into a churchwide or owner-scoped item.</summary>
public static class CanvassPrayerPlan
{
    /// <summary>
    /// Blank summary means no prayer item. When the household asked not to be
    /// contacted, the item is marked class-private.
    /// </summary>
    public static CanvassPrayerShare Plan(
        string? summary,
        int classId,
        int groupId,
        bool consentToContact)
    {
        // Blank or null gives an empty share with ChurchQueue false, which means no item.
        if (string.IsNullOrWhiteSpace(summary))
        {
            return new CanvassPrayerShare();
        }

        string kind = string.Empty;
        int ownerId = 0;
        // A class owns the item ahead of a group; with neither, Kind stays empty and OwnerId 0.
        if (classId > 0)
        {
            kind = "Class";
            ownerId = classId;
        }
        else if (groupId > 0)
        {
            kind = "Group";
            ownerId = groupId;
        }

        return new CanvassPrayerShare
        {
            ChurchQueue = true,
            Kind = kind,
            OwnerId = ownerId,
            ClassPrivate = !consentToContact,
            Summary = summary.Trim(),
        };
    }
}
