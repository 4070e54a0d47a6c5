namespace PrineZo;

/// <summary>
/// Decisions kept off the form. Nothing here touches the database or the UI.
/// </summary>
public static class VisitorFollowUpPolicy
{
    /// <summary>One row per visit.</summary>
    public const string Opened = "opened";

    /// <summary>
    /// A repeat visit while the same card is still open.
    /// </summary>
    public const string Merged = "merged";

    public const string Reopened = "reopened";
    public const string Skipped = "skipped";
    public const string KioskSource = "visitor_checkin";

    /// <summary>
    /// What a new submission should do.
    ///
    /// A snoozed card counts as open and is merged into; a card in any other
    /// status is reopened.
    /// </summary>
    public static string Decide(bool rowExists, string? status, bool repeatVisits)
    {
        // A first visit always opens a card, even when repeat visits are switched off.
        if (!rowExists)
        {
            return Opened;
        }

        // With repeat visits off, a later submission leaves the existing card untouched, whatever
        // its status.
        if (!repeatVisits)
        {
            return Skipped;
        }

        if (IsOpen(status))
        {
            return Merged;
        }

        // Any status other than open or snoozed, including null or an unknown value, reopens the
        // card.
        return Reopened;
    }

    /// <summary>
    /// True for a card that came from the check-in tablet.
    /// </summary>
    public static bool IsKiosk(string? source) =>
        string.Equals(source, KioskSource, StringComparison.OrdinalIgnoreCase)
        || string.Equals(source, "kiosk", StringComparison.OrdinalIgnoreCase);

    private static bool IsOpen(string? status)
    {
        // Status matching ignores case here, unlike VisitorFollowUpPlan.IsOpen, which compares
        // ordinally.
        return string.Equals(status, "open", StringComparison.OrdinalIgnoreCase)
            || string.Equals(status, "snoozed", StringComparison.OrdinalIgnoreCase);
    }
}
