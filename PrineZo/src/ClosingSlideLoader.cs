namespace PrineZo;

/// <summary>One scheduled church event, already trimmed to what the composer wants.</summary>
public sealed class ClosingSlideEvent
{
    public string Title { get; init; } = string.Empty;
    public DateTime When { get; init; }
    public string Location { get; init; } = string.Empty;
}

/// <summary>One role and whoever has agreed to serve it, trimmed the same way so the composer never sees a plan's raw assignment rows.</summary>
public sealed class ClosingSlideShift
{
    public string Role { get; init; } = string.Empty;
    public IReadOnlyList<string> Names { get; init; } = Array.Empty<string>();
}

/// <summary>Gathers what the slide names from the places the rest of the booth already stores them: the church events, the serving slots for the coming Sunday, and the church's own contact settings. Never throws; a part that cannot be read is logged and left empty.</summary>
public static class ClosingSlideLoader
{
    public static ClosingSlideContent Load(DateTime? today = null)
    {
        // Only the date part is used, so any time passed in does not change which Sunday is read.
        var date = (today ?? DateTime.Today).Date;
        return ClosingSlideComposer.Compose(
            date,
            ReadEvents(),
            ReadServing(ClosingSlideWeek.NextSunday(date)),
            ReadChurch());
    }

    /// <summary>A slide filled with sample content, for previewing the layout.</summary>
    public static ClosingSlideContent Sample() => ClosingSlideComposer.Compose(
        new DateTime(2026, 10, 14),
        new[]
        {
            new ClosingSlideEvent { Title = "Choir practice", When = new DateTime(2026, 10, 15, 18, 30, 0), Location = "Choir room" },
            new ClosingSlideEvent { Title = "Youth night", When = new DateTime(2026, 10, 16, 18, 0, 0), Location = "Youth room" }
        },
        new[]
        {
            new ClosingSlideShift { Role = "Greeter", Names = new[] { "Helen Marlowe" } },
            new ClosingSlideShift { Role = "Nursery", Names = new[] { "Alex Rivera", "John Sample" } }
        },
        new ClosingSlideChurch
        {
            Name = "Sample Church",
            Phone = "(555) 010-1000",
            Email = "office@example.org",
            Website = "https://example.org"
        });

    static IReadOnlyList<ClosingSlideEvent> ReadEvents()
    {
        var events = new List<ClosingSlideEvent>();
        try
        {
            foreach (var row in EventsDatabase.Instance.ListChurchEventsForEditor())
            {
                // Events with no start or no name are skipped because the slide cannot place or
                // label them.
                if (row.StartDateTime == null || string.IsNullOrWhiteSpace(row.EventName)) continue;
                // A missing location becomes empty rather than null so the composer never has to
                // check for it.
                events.Add(new ClosingSlideEvent { Title = row.EventName.Trim(), When = row.StartDateTime.Value, Location = row.Location ?? string.Empty });
            }
        }
        catch (Exception ex) { SimpleFileLogger.LogError("Closing slide events could not be read.", ex); }
        return events;
    }

    static IReadOnlyList<ClosingSlideShift> ReadServing(DateTime sunday)
    {
        var shifts = new List<ClosingSlideShift>();
        try
        {
            // Only the given Sunday's slots, and only the people ClosingSlideServing.Include keeps.
            foreach (var slot in ServingDatabase.Instance.ListUpcomingSlots())
            {
                // Slots without a role name are dropped, since the role is the line heading.
                if (slot.ServeDate.Date != sunday.Date || string.IsNullOrWhiteSpace(slot.RoleName)) continue;
                var names = new List<string>();
                foreach (var assignment in ServingDatabase.Instance.ListAssignments(slot.SlotId))
                {
                    if (!ClosingSlideServing.Include(assignment.Response)) continue;
                    if (!string.IsNullOrWhiteSpace(assignment.PersonName)) names.Add(assignment.PersonName.Trim());
                }
                // A slot is kept even when no one is included, so the role still shows with an
                // empty name list.
                shifts.Add(new ClosingSlideShift { Role = slot.RoleName.Trim(), Names = names });
            }
        }
        catch (Exception ex) { SimpleFileLogger.LogError("Closing slide serving could not be read.", ex); }
        return shifts;
    }

    static ClosingSlideChurch ReadChurch()
    {
        // Each field starts empty so a settings failure part way through still leaves the ones
        // already read.
        string website = string.Empty, phone = string.Empty, email = string.Empty, name = string.Empty;
        try
        {
            name = Properties.Settings.Default.MinistryName ?? string.Empty;
            phone = Properties.Settings.Default.MinistryPhone ?? string.Empty;
            email = Properties.Settings.Default.MinistryEmail ?? string.Empty;
            website = Properties.Settings.Default.MinistryWebsite ?? string.Empty;
        }
        catch (Exception ex) { SimpleFileLogger.LogError("Closing slide contact could not be read.", ex); }
        // The tenant website is only a fallback for when the church's own setting is blank or
        // unreadable, and its own failure is logged separately.
        if (string.IsNullOrWhiteSpace(website))
        {
            try { website = ChurchTenantService.Instance.PreferredWebsiteUrl ?? string.Empty; }
            catch (Exception ex) { SimpleFileLogger.LogError("Closing slide website could not be read.", ex); }
        }
        return new ClosingSlideChurch { Name = name.Trim(), Phone = phone.Trim(), Email = email.Trim(), Website = website.Trim() };
    }
}
