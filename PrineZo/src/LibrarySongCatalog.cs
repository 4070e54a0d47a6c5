namespace PrineZo;

/// <summary>
/// The plan lines and service template lines whose titles a bare library row may
/// have been stored under.
/// </summary>
public sealed class LibrarySongCatalog
{
    public LibrarySongCatalog(IEnumerable<WorshipPlanItem>? items, IEnumerable<WorshipTemplateLine>? templateLines)
    {
        // Null entries are dropped so that callers can iterate without null checks.
        var keptItems = new List<WorshipPlanItem>();
        if (items != null)
        {
            foreach (WorshipPlanItem item in items)
            {
                if (item != null)
                {
                    keptItems.Add(item);
                }
            }
        }

        var keptLines = new List<WorshipTemplateLine>();
        if (templateLines != null)
        {
            foreach (WorshipTemplateLine line in templateLines)
            {
                if (line != null)
                {
                    keptLines.Add(line);
                }
            }
        }

        // The lists are copied, so later changes to the caller's sequences do not show here.
        Items = keptItems;
        TemplateLines = keptLines;
    }

    public IReadOnlyList<WorshipPlanItem> Items { get; }

    public IReadOnlyList<WorshipTemplateLine> TemplateLines { get; }

    /// <summary>
    /// The open plan's lines, every stored plan's lines and the service template lines.
    /// A store that cannot be read is logged and skipped.
    /// </summary>
    public static LibrarySongCatalog Read(IEnumerable<WorshipPlanItem>? openPlan)
    {
        var items = new List<WorshipPlanItem>();
        if (openPlan != null)
        {
            // Lines of the open plan come first and may repeat lines of stored plans. Only whether
            // a title matches is used, so repeats do no harm.
            items.AddRange(openPlan);
        }

        try
        {
            // A failure part way through keeps the plan lines already added.
            foreach (WorshipPlan plan in WorshipPlannerDatabase.Instance.AllPlans())
            {
                if (plan?.Items != null)
                {
                    items.AddRange(plan.Items);
                }
            }
        }
        catch (Exception ex)
        {
            // A failed read leaves fewer placeholders recognised; it does not stop the song list.
            SimpleFileLogger.LogWarning("Could not read plan lines for the song list. " + ex.Message);
        }

        var lines = new List<WorshipTemplateLine>();
        try
        {
            // Asked for before reading, so the lines may still be those already loaded.
            WorshipServiceTemplateDatabase.Instance.RefreshSoon();
            lines.AddRange(WorshipServiceTemplateDatabase.Instance.LinesForSongList());
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Could not read service templates for the song list. " + ex.Message);
        }

        // Always returns a catalog, which may be empty when both stores fail.
        return new LibrarySongCatalog(items, lines);
    }
}
