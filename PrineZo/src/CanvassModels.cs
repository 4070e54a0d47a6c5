namespace PrineZo;

// An address taken apart for a canvass lookup.
public sealed class CanvassAddressParts
{
    public string Cleaned { get; init; } = string.Empty;
    public string Street { get; init; } = string.Empty;
    public string City { get; init; } = string.Empty;
    public string State { get; init; } = string.Empty;
    public string Postal { get; init; } = string.Empty;
    public string Country { get; init; } = string.Empty;

    public string StatePostal => (State + " " + Postal).Trim();

    public string StreetCityState => Join(Street, City, State);

    public string CityPostal => Join(City, StatePostal);

    // The one-line address for the census lookup, or the cleaned text when no part
    // is known.
    public string CensusLine
    {
        get
        {
            var line = Join(Street, City, StatePostal);
            return line.Length > 0 ? line : Cleaned;
        }
    }

    private static string Join(params string[] parts)
    {
        var kept = new List<string>();
        foreach (var part in parts)
        {
            var text = (part ?? string.Empty).Trim();
            if (text.Length > 0) kept.Add(text);
        }
        return string.Join(", ", kept);
    }
}

// One attempt in a canvass address lookup.
public sealed class CanvassLookupStep
{
    public bool Exact { get; init; }
    public bool Census { get; init; }
    public string Query { get; init; } = string.Empty;
    public string Label { get; init; } = string.Empty;
    public string CountryCode { get; init; } = string.Empty;
}
