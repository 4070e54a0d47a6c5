using MySqlConnector;

namespace PrineZo;

/// <summary>
/// Holds schema checks for the media library tables.
/// </summary>
public static class MediaLibrarySchema
{
    /// <summary>True when the copyright table is not known to exist yet.</summary>
    public static bool NeedsRightsTable(bool rightsTableKnown) => !rightsTableKnown;
}
