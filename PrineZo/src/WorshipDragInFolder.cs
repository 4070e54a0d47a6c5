namespace PrineZo;

/// <summary>
/// The decks copied into one drag-in folder per service, named by kind.
/// </summary>
public static class WorshipDragInFolder
{
    /// <summary>Copies this week's decks into a drag-in folder under the given root.</summary>
    public static string Write(string? root, WorshipPlan plan, WorshipDecks decks)
    {
        // The saved output folder when there is one, the internal data folder otherwise.
        string baseFolder = string.IsNullOrWhiteSpace(root)
            ? Path.Combine(LocalDatabaseSettings.DataDirectory, "worship-drag-in")
            : Path.Combine(root, "ProPresenter drag-in");

        // Every service gets its own subfolder, so two services on one date do not overwrite each
        // other.
        string folder = Path.Combine(baseFolder, ProPresenterProFile.SafeFile(WorshipPlaylistDecision.PlaylistName(plan.ServiceDate, plan.ServiceName)));

        Directory.CreateDirectory(folder);

        // Only what is on the service plan — a service with no prayer time does not get a prayer deck.
        if (OnPlan(plan, "announcements"))
        {
            Copy(decks.Announcements, Path.Combine(folder, "Announcements.pptx"));
        }

        if (OnPlan(plan, "prayer"))
        {
            Copy(decks.Prayer, Path.Combine(folder, "Prayer list.pptx"));
        }

        if (OnPlan(plan, "speaker"))
        {
            Copy(decks.Sermon, Path.Combine(folder, "Sermon.pptx"));
        }

        return folder;
    }

    private static bool OnPlan(WorshipPlan plan, string kind)
    {
        if (plan?.Items == null)
        {
            return false;
        }

        // Normalised, so a kind from a custom service type still counts.
        foreach (WorshipPlanItem item in plan.Items)
        {
            if (WorshipItemKinds.Normalize(item.Kind) == kind)
            {
                return true;
            }
        }

        return false;
    }

    private static void Copy(string source, string destination)
    {
        if (!File.Exists(source))
        {
            // A blank path fails the existence check, so a deck that was not found is skipped.
            return;
        }

        // A deck or a PDF; anything else is skipped.
        bool isPdfDeck = source.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);

        if (!WorshipPowerPoint.IsDeck(source) && !isPdfDeck)
        {
            return;
        }

        // A PDF goes across under its own extension, not the destination's.
        string target = isPdfDeck ? Path.ChangeExtension(destination, ".pdf") : destination;

        File.Copy(source, target, true);
    }
}
