using MySqlConnector;
using System.Data.Common;

namespace PrineZo;

/// <summary>Tag choices for spreadsheet imports. The order here is the order of the pick list.</summary>
public static class ImportTagCatalog
{
    public const string Ignore = "Ignore";
    public const string Membership = "Church membership";
    public const string Deacon = "Deacon";
    public const string Trustee = "Trustee";
    public const string Staff = "Staff";
    public const string Military = "Military";
    public const string Create = "Create new tag";

    /// <summary>Built-in destinations. Each one has a real table behind it.</summary>
    public static readonly string[] BuiltIn =
    {
        Ignore, Membership, Deacon, Trustee, Staff, Military, Create
    };

    /// <summary>Built-in destinations, then the tags that already exist, then create.</summary>
    public static IReadOnlyList<string> Dropdown(IEnumerable<string> existingPersonTags)
    {
        List<string> values = new(BuiltIn);
        HashSet<string> seen = new(BuiltIn, StringComparer.OrdinalIgnoreCase);
        // A null sequence yields just the built-in list.
        foreach (string tag in existingPersonTags ?? Array.Empty<string>())
        {
            string t = (tag ?? string.Empty).Trim();
            // Blank names and any name already present, built-in or earlier, compared ignoring
            // case, are skipped, so a tag called "staff" cannot appear twice.
            if (t.Length == 0 || !seen.Add(t)) continue;
            // Each new tag goes just ahead of the last entry, so "Create new tag" always ends the
            // list and existing tags keep their incoming order after the built-ins.
            values.Insert(values.Count - 1, t); // before "Create new tag"
        }
        return values;
    }

    /// <summary>
    /// Explanation text for the picker screen; it describes what the writer does with each
    /// destination, so keep it in step with ImportTagWriter.
    /// </summary>
    public const string WhatExists =
        "Church Member uses the membership list. Deacon, trustee, staff, and military use " +
        "those lists. There is no general tag list, so a new tag is stored as a name on the " +
        "person. A Sunday School teacher record needs a class, so the Teacher tag is not " +
        "written there. App login roles are not used.";
}

/// <summary>One tag row shown in the review picker.</summary>
public sealed class ImportTagChoice
{
    /// <summary>
    /// Also the key Apply matches row tags against, trimmed and ignoring case.
    /// </summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>One of <see cref="ImportTagCatalog"/>.</summary>
    public string Destination { get; set; } = ImportTagCatalog.Ignore;
}

/// <summary>What applying the choices means for one row, before anything is written.</summary>
public sealed class ImportTagEffect
{
    public bool Membership { get; init; }
    public IReadOnlyList<string> DeaconPositions { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> TrusteePositions { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> StaffPositions { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> MilitaryTags { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> PersonTags { get; init; } = Array.Empty<string>();
}
