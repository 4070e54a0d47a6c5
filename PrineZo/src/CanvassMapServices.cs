using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>What one OpenStreetMap Nominatim look-up came back with.</summary>
public sealed class NominatimHit
{
    public bool Found { get; init; }
    public double Latitude { get; init; }
    public double Longitude { get; init; }
    /// <summary>Always filled in: what was searched and what came back.</summary>
    public string Detail { get; init; } = string.Empty;
    public Exception? Error { get; init; }

    public static NominatimHit Place(double latitude, double longitude, string detail) =>
        new() { Found = true, Latitude = latitude, Longitude = longitude, Detail = detail };
    public static NominatimHit Miss(string detail, Exception? error = null) =>
        new() { Found = false, Detail = detail, Error = error };
}

/// <summary>Finds a place with OpenStreetMap's Nominatim search, for the canvass map.</summary>
public static class NominatimClient
{
    public const string Endpoint = "https://nominatim.openstreetmap.org/search";

    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(20) };

    /// <summary>The search address; a country code, when given, keeps the search in that country.</summary>
    public static string UrlFor(string query, string? countryCode)
    {
        string url = Endpoint + "?format=jsonv2&limit=1&q=" + Uri.EscapeDataString(query ?? string.Empty);
        string country = (countryCode ?? string.Empty).Trim().ToLowerInvariant();
        return country.Length > 0 ? url + "&countrycodes=" + Uri.EscapeDataString(country) : url;
    }

    /// <summary>Reads the first result's lat and lon; false when there is none.</summary>
    public static bool TryRead(string json, out double latitude, out double longitude)
    {
        latitude = 0;
        longitude = 0;
        if (string.IsNullOrWhiteSpace(json)) return false;
        try
        {
            using JsonDocument document = JsonDocument.Parse(json);
            if (document.RootElement.ValueKind != JsonValueKind.Array || document.RootElement.GetArrayLength() == 0) return false;
            JsonElement first = document.RootElement[0];
            if (!ReadNumber(first, "lat", out latitude) || !ReadNumber(first, "lon", out longitude)) return false;
            return CanvassMapView.IsPlace(latitude, longitude);
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>One look-up. Never returns null; only cancellation by the caller is thrown.</summary>
    public static async Task<NominatimHit> SearchAsync(string query, CancellationToken cancel, string? countryCode = null)
    {
        string searched = (query ?? string.Empty).Trim();
        if (searched.Length == 0) return NominatimHit.Miss("Nominatim query was empty.");

        using HttpRequestMessage request = new(HttpMethod.Get, UrlFor(searched, countryCode));
        HttpResponseMessage response;
        try
        {
            // Nominatim's usage policy asks every caller to name itself.
            request.Headers.TryAddWithoutValidation("User-Agent", CanvassMapView.UserAgent);
            request.Headers.Accept.ParseAdd("application/json");
            response = await Http.SendAsync(request, cancel).ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or OperationCanceledException)
        {
            if (cancel.IsCancellationRequested) throw;
            return NominatimHit.Miss("Nominatim request failed. " + ex.GetType().Name + ": " + ex.Message, ex);
        }

        using (response)
        {
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            string snippet = CensusGeocoder.Snip(body);
            string status = ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture);
            if (!response.IsSuccessStatusCode) return NominatimHit.Miss("Nominatim returned " + status + ". " + snippet);
            if (!TryRead(body, out double latitude, out double longitude))
                return NominatimHit.Miss("Nominatim returned no place. Status: " + status + ". Body: " + snippet);
            return NominatimHit.Place(latitude, longitude, "Status: " + status + ". Body: " + snippet);
        }
    }

    private static bool ReadNumber(JsonElement element, string name, out double value)
    {
        value = 0;
        if (!element.TryGetProperty(name, out JsonElement number)) return false;
        if (number.ValueKind == JsonValueKind.Number) return number.TryGetDouble(out value);
        // Nominatim sends coordinates as strings.
        return number.ValueKind == JsonValueKind.String
            && double.TryParse(number.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }
}

/// <summary>Runs one Overpass API query (OpenStreetMap data) and returns the JSON answer.</summary>
public static class OverpassClient
{
    public const string Endpoint = "https://overpass-api.de/api/interpreter";

    // A neighbourhood pull can take a while on a busy server.
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(90) };

    /// <summary>The answer body. A failed request or a non-success status throws, with the status and a snippet of the body.</summary>
    public static async Task<string> FetchAsync(string query, CancellationToken cancel)
    {
        using HttpRequestMessage request = new(HttpMethod.Post, Endpoint)
        {
            Content = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("data", query ?? string.Empty) }),
        };
        request.Headers.TryAddWithoutValidation("User-Agent", CanvassMapView.UserAgent);
        using HttpResponseMessage response = await Http.SendAsync(request, cancel).ConfigureAwait(false);
        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException("Overpass returned " + ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture)
                + ". " + CensusGeocoder.Snip(body));
        return body;
    }
}

/// <summary>
/// The Overpass query for the houses (and, when asked, the businesses) with a street address in
/// an area's box, and the reading of its answer into stops.
/// </summary>
public static class OverpassStops
{
    public static string Query(CanvassBounds bounds, bool businesses)
    {
        string box = "(" + Number(bounds.South) + "," + Number(bounds.West) + "," + Number(bounds.North) + "," + Number(bounds.East) + ")";
        StringBuilder query = new StringBuilder("[out:json][timeout:60];(");
        query.Append("node[\"addr:housenumber\"][\"addr:street\"]").Append(box).Append(';');
        query.Append("way[\"addr:housenumber\"][\"addr:street\"]").Append(box).Append(';');
        query.Append(");out center tags;");
        return query.ToString();
    }

    /// <summary>
    /// One stop per element with a house number and a street. An element with a shop, office,
    /// amenity or craft tag is a business, and is left out unless businesses are wanted.
    /// </summary>
    public static List<OverpassStop> Parse(string json, bool businesses)
    {
        List<OverpassStop> stops = new List<OverpassStop>();
        if (string.IsNullOrWhiteSpace(json)) return stops;
        HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
        using JsonDocument document = JsonDocument.Parse(json);
        if (!document.RootElement.TryGetProperty("elements", out JsonElement elements) || elements.ValueKind != JsonValueKind.Array)
            return stops;
        foreach (JsonElement element in elements.EnumerateArray())
        {
            if (!element.TryGetProperty("tags", out JsonElement tags)) continue;
            string number = Tag(tags, "addr:housenumber");
            string street = Tag(tags, "addr:street");
            if (number.Length == 0 || street.Length == 0) continue;
            bool business = Tag(tags, "shop").Length > 0 || Tag(tags, "office").Length > 0
                            || Tag(tags, "amenity").Length > 0 || Tag(tags, "craft").Length > 0;
            if (business && !businesses) continue;

            JsonElement point = element;
            if (!element.TryGetProperty("lat", out _) && element.TryGetProperty("center", out JsonElement center)) point = center;
            if (!point.TryGetProperty("lat", out JsonElement lat) || !point.TryGetProperty("lon", out JsonElement lon)) continue;

            string key = (element.TryGetProperty("type", out JsonElement type) ? type.GetString() : "node") + "/"
                         + (element.TryGetProperty("id", out JsonElement id) ? id.GetRawText() : string.Empty);
            if (!seen.Add(key)) continue;
            stops.Add(new OverpassStop
            {
                Kind = business ? "business" : "house",
                Street = street,
                Address = number + " " + street,
                PlaceName = business ? Tag(tags, "name") : string.Empty,
                Latitude = lat.GetDouble(),
                Longitude = lon.GetDouble(),
                OsmKey = key,
            });
        }
        return stops;
    }

    private static string Tag(JsonElement tags, string name)
    {
        return tags.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.String
            ? (value.GetString() ?? string.Empty).Trim()
            : string.Empty;
    }

    private static string Number(double value) => value.ToString("0.######", CultureInfo.InvariantCulture);
}
