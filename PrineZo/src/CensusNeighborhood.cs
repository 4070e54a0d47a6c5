using System.Globalization;

namespace PrineZo;

/// <summary>
/// One Census block group neighborhood around a pin — what it is, how far from the pin
/// (miles), its age bands, its homes and the visits made in it.
/// </summary>
public sealed class CensusNeighborhood
{
    /// <summary>Stable identity — Census block group geoid.</summary>
    public string GeoId { get; init; } = string.Empty;

    public string State { get; init; } = string.Empty;
    public string County { get; init; } = string.Empty;
    public string Tract { get; init; } = string.Empty;
    public string BlockGroup { get; init; } = string.Empty;

    /// <summary>The pin this census answer is for.</summary>
    public double Latitude { get; init; }

    public double Longitude { get; init; }

    /// <summary>Straight-line miles from the pin.</summary>
    public double Miles { get; set; }

    /// <summary>
    /// Empty until filled; never null, so callers can enumerate it directly.
    /// </summary>
    public List<CanvassCorner> Corners { get; init; } = [];

    /// <summary>One age-band count per <see cref="CensusNeighborhoods.AgeBands"/> entry; empty until loaded.</summary>
    public int[] Ages { get; set; } = [];

    /// <summary>The number of homes; null until loaded.</summary>
    public int? Homes { get; set; }

    public int Visited { get; set; }

    public int? People { get; set; }

    /// <summary>The tract and block group, e.g. tract "113303" reads as 1133.03.</summary>
    public string Label =>
        string.Format(CultureInfo.CurrentCulture, Strings.Get("Census_NeighborhoodName"),
            TractLabel(Tract), BlockGroup);

    /// <summary>
    /// Only a six-digit all-numeric tract is reformatted: "113303" gives 1133.03 and "113300" gives
    /// 1133; anything else is shown as given.
    /// </summary>
    private static string TractLabel(string tract) =>
        tract.Length == 6 && int.TryParse(tract, NumberStyles.None, CultureInfo.InvariantCulture, out var number)
            ? (number / 100).ToString(CultureInfo.InvariantCulture) + (number % 100 == 0 ? string.Empty : "." + (number % 100).ToString("00", CultureInfo.InvariantCulture))
            : tract;
}
