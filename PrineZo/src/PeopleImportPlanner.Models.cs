using System.Diagnostics.CodeAnalysis;

namespace PrineZo;

/// <summary>One birthday row from the source table.</summary>
public sealed class BirthdaySourceRow
{
    public int Id { get; init; }

    public DateTime? BirthDate { get; init; }

    public string FirstName { get; init; } = string.Empty;

    public string LastName { get; init; } = string.Empty;
}

public sealed class AnniversarySourceRow
{
    public int Id { get; init; }

    public DateTime? AnniversaryDate { get; init; }

    public string LastName { get; init; } = string.Empty;

    public string HusbandFirstName { get; init; } = string.Empty;

    public string WifeFirstName { get; init; } = string.Empty;
}

/// <summary>An import row the church already links to a people row.</summary>
public sealed class PeopleImportLink
{
    public int SourceId { get; init; }

    public int PersonId { get; init; }

    public string SourceTable { get; init; } = string.Empty;

    public string Role { get; init; } = string.Empty;

    public string Outcome { get; init; } = string.Empty;
}

/// <summary>A people row an import slot could belong to.</summary>
public sealed class PeopleImportPerson
{
    public int PersonId { get; init; }

    public int FamilyId { get; init; }

    public DateTime? BirthDate { get; init; }

    public string FirstName { get; init; } = string.Empty;

    public string PreferredName { get; init; } = string.Empty;

    public string LastName { get; init; } = string.Empty;

    public string HouseholdName { get; init; } = string.Empty;
}

/// <summary>
/// One slot of an import row that could be a person: one birthday, or one spouse of a wedding.
/// </summary>
public sealed class PeopleImportSlot
{
    /// <summary>
    /// A positive id links the slot to an existing people row.
    /// </summary>
    public int PersonId { get; set; }

    public string Role { get; init; } = string.Empty;

    public string FirstName { get; init; } = string.Empty;

    public string LastName { get; init; } = string.Empty;

    /// <summary>Key of a row this same import creates.</summary>
    public string PendingKey { get; set; } = string.Empty;

    public bool AlreadyDone { get; set; }

    /// <summary>
    /// The people rows this slot might belong to, for the user to choose from.
    /// </summary>
    public List<PeopleImportPerson> Candidates { get; } = [];
}

/// <summary>One import row: a birthday or a wedding.</summary>
public sealed class PeopleImportRow
{
    /// <summary>The source row's own id.</summary>
    public int SourceId { get; init; }

    /// <summary>The birth date or wedding date.</summary>
    public DateTime? Date { get; init; }

    public PeopleImportKind Kind { get; set; }

    public PeopleImportReason Reason { get; set; }

    public PeopleImportChoice Choice { get; set; }

    public int FamilyId { get; set; }

    public List<PeopleImportSlot> Slots { get; } = [];

    /// <summary>
    /// Birthday rows show the first slot's name; wedding rows join first names with " &amp; " and
    /// use the first non-empty last name.
    /// </summary>
    public string Names => SourceTable == "birthdays"
        ? ((Slots.FirstOrDefault()?.FirstName ?? string.Empty) + " " + (Slots.FirstOrDefault()?.LastName ?? string.Empty)).Trim()
        : ((string.Join(" & ", Slots.Select(slot => slot.FirstName).Where(name => name.Length > 0))) + " "
           + (Slots.Select(slot => slot.LastName).FirstOrDefault(name => name.Length > 0) ?? string.Empty)).Trim();

    /// <summary>
    /// A row can be linked once any slot points to an existing person or to a row this import
    /// creates.
    /// </summary>
    public bool CanLink => Slots.Any(slot => slot.PersonId > 0 || slot.PendingKey.Length > 0);

    /// <summary>birthdays | wedding_dates.</summary>
    public string SourceTable { get; init; } = string.Empty;
}

/// <summary>The import rows still to be dealt with.</summary>
public sealed class PeopleImportPlan
{
    /// <summary>Rows that carry no name at all.</summary>
    public int RowsWithoutName { get; set; }

    public List<PeopleImportRow> Rows { get; } = [];

    public int Count(PeopleImportKind kind) => Rows.Count(row => row.Kind == kind);
}

/// <summary>Everything the import planner reads.</summary>
public sealed class PeopleImportSource
{
    public List<BirthdaySourceRow> Birthdays { get; } = [];

    public List<AnniversarySourceRow> Anniversaries { get; } = [];

    public List<PeopleImportPerson> People { get; } = [];

    public List<PeopleImportLink> Links { get; } = [];

    /// <summary>Anniversary already on the family, keyed by family id.</summary>
    public Dictionary<int, DateTime?> FamilyAnniversaries { get; } = [];
}
