namespace PrineZo;

/// <summary>Turns a list of tags plus the pastor's choices into what gets written.</summary>
public static class ImportTagResolver
{
    /// <summary>A first guess for one tag, from its name.</summary>
    public static string Suggest(string tag, IEnumerable<string> existingPersonTags)
    {
        string key = MembershipText.HeaderKey(tag ?? string.Empty);
        // HeaderKey forms are compared here, so spacing and case in the tag name do not change the
        // match.
        if (key is "churchmember" or "churchmembers" or "member" or "members" or "membership")
            return ImportTagCatalog.Membership;
        if (key is "deacon" or "deacons") return ImportTagCatalog.Deacon;
        if (key is "trustee" or "trustees") return ImportTagCatalog.Trustee;
        if (key == "staff") return ImportTagCatalog.Staff;
        // Checked after the fixed names and before existing tags, so a military-looking name goes
        // to the military list even when a person tag of that name exists.
        if (MilitaryMembersDatabase.IsMilitaryTag(tag)) return ImportTagCatalog.Military;

        // An existing tag keeps its own name.
        foreach (string existing in existingPersonTags ?? Array.Empty<string>())
            if (string.Equals(existing?.Trim(), tag?.Trim(), StringComparison.OrdinalIgnoreCase) && existing is not null)
                return existing.Trim();

        // Anything unmatched defaults to create, which writes nothing until creation is confirmed.
        return ImportTagCatalog.Create;
    }

    /// <summary>One row per distinct tag, each given a suggested destination.</summary>
    public static List<ImportTagChoice> Choices(IEnumerable<string> tags, IEnumerable<string> existingPersonTags)
    {
        List<ImportTagChoice> choices = new();
        // Duplicates are collapsed first, so the review list shows one row per tag whatever its
        // case.
        foreach (string tag in ImportTagText.Distinct(tags))
            choices.Add(new ImportTagChoice { Name = tag, Destination = Suggest(tag, existingPersonTags) });
        return choices;
    }

    /// <summary>Resolves a row's tags, in their order, against the pastor's choices. Tags
    /// set to create come back in <c>PersonTags</c> only once creation is confirmed.</summary>
    public static ImportTagEffect Apply(
        IEnumerable<string> personTags,
        IReadOnlyList<ImportTagChoice> choices,
        bool createConfirmed)
    {
        List<string> deacons = new();
        List<string> trustees = new();
        List<string> staff = new();
        List<string> military = new();
        List<string> person = new();
        bool membership = false;

        // Names are trimmed and compared ignoring case; if two choices share a name, the later one
        // wins.
        Dictionary<string, ImportTagChoice> byTag = new(StringComparer.OrdinalIgnoreCase);
        foreach (ImportTagChoice choice in choices ?? Array.Empty<ImportTagChoice>())
            if (!string.IsNullOrWhiteSpace(choice.Name)) byTag[choice.Name.Trim()] = choice;

        foreach (string tag in ImportTagText.Distinct(personTags))
        {
            // A row tag with no choice row is skipped, the same as Ignore.
            if (!byTag.TryGetValue(tag, out ImportTagChoice? choice)) continue;
            // A null destination is read as Ignore.
            string destination = choice.Destination ?? ImportTagCatalog.Ignore;

            if (string.Equals(destination, ImportTagCatalog.Ignore, StringComparison.OrdinalIgnoreCase)) continue;
            // Membership is a single flag; several tags sent there still make one membership row.
            if (string.Equals(destination, ImportTagCatalog.Membership, StringComparison.OrdinalIgnoreCase))
                membership = true;
            else if (string.Equals(destination, ImportTagCatalog.Deacon, StringComparison.OrdinalIgnoreCase))
                deacons.Add(tag);
            else if (string.Equals(destination, ImportTagCatalog.Trustee, StringComparison.OrdinalIgnoreCase))
                trustees.Add(tag);
            else if (string.Equals(destination, ImportTagCatalog.Staff, StringComparison.OrdinalIgnoreCase))
                staff.Add(tag);
            else if (string.Equals(destination, ImportTagCatalog.Military, StringComparison.OrdinalIgnoreCase))
                military.Add(tag);
            else if (string.Equals(destination, ImportTagCatalog.Create, StringComparison.OrdinalIgnoreCase))
            {
                // Only once the pastor has confirmed creating new tags.
                if (createConfirmed) person.Add(tag);
            }
            else
                // Any other destination is an existing tag the pastor picked by name.
                person.Add(destination.Trim());
        }

        return new ImportTagEffect
        {
            Membership = membership,
            DeaconPositions = deacons,
            TrusteePositions = trustees,
            StaffPositions = staff,
            MilitaryTags = military,
            PersonTags = ImportTagText.Distinct(person)
        };
    }
}
