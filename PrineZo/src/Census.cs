using System.Net.Http;
using System.Text.Json;

namespace PrineZo;

/// <summary>What one Census Bureau Geocoder look-up came back with.</summary>
/// <remarks>
/// Every miss CARRIES the detail and the reason, so a tester says what they typed and the
/// page shows what was searched, instead of an unexplained "no place".
/// </remarks>
public sealed class CensusHit
{
    public bool Found { get; init; }

    /// <summary>Meaningful when <see cref="Found"/>.</summary>
    public double Latitude { get; init; }
    public double Longitude { get; init; }

    /// <summary>Always filled in — what the tester typed, and what the look-up said.</summary>
    public string Detail { get; init; } = string.Empty;

    public Exception? Error { get; init; }

    public static CensusHit Place(double latitude, double longitude, string detail) =>
        new() { Found = true, Latitude = latitude, Longitude = longitude, Detail = detail };
    public static CensusHit Miss(string detail, Exception? error = null) =>
        new() { Found = false, Detail = detail, Error = error };
}

/// <summary>A Census Geocoder failure. The message itself says what was wrong.</summary>
public sealed class CensusException(string message, Exception? inner = null) : Exception(message, inner);

/// <summary>
/// Finds a street address's place with the Census Bureau's Geocoder.
/// </summary>
public static class CensusGeocoder
{
    public const string Endpoint = "https://geocoding.geo.census.gov/geocoder/locations/onelineaddress";
    public const string Benchmark = "Public_AR_Current";

    /// <summary>
    /// The address is escaped as one query value; null becomes an empty address rather than
    /// throwing.
    /// </summary>
    public static string UrlFor(string address) =>
        Endpoint + "?address=" + Uri.EscapeDataString(address ?? string.Empty) +
        "&benchmark=" + Benchmark + "&format=json";

    /// <summary>
    /// Reads the first <c>addressMatches[0].coordinates</c> out of a geocoder answer.
    /// <c>x</c> is longitude, <c>y</c> is latitude. False when there is no location, or when
    /// the point is not one <see cref="CanvassMapView"/> takes for a place.
    /// </summary>
    public static bool TryRead(string json, out double latitude, out double longitude)
    {
        latitude = 0;
        longitude = 0;
        if (string.IsNullOrWhiteSpace(json)) return false;
        try
        {
            using var document = JsonDocument.Parse(json);
            if (!document.RootElement.TryGetProperty("result", out var result)) return false;
            if (!result.TryGetProperty("addressMatches", out var matches) ||
                matches.ValueKind != JsonValueKind.Array || matches.GetArrayLength() == 0) return false;

            var match = matches[0];
            if (!match.TryGetProperty("coordinates", out var coordinates)) return false;
            // Both x and y must be present; a point with only one of them is treated as no
            // location rather than a zero coordinate.
            if (!ReadNumber(coordinates, "y", out latitude) || !ReadNumber(coordinates, "x", out longitude)) return false;
            // A parsed point still fails if the map view does not take it for a place, so a zero
            // or out-of-range answer is reported as a miss.
            return CanvassMapView.IsPlace(latitude, longitude);
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>One look-up. Never returns null; never throws except for cancellation.</summary>
    public static async Task<CensusHit> SearchAsync(string query, CancellationToken cancel)
    {
        var searched = (query ?? string.Empty).Trim();
        if (searched.Length == 0) return CensusHit.Miss("Census geocoder query was empty.");

        var url = UrlFor(searched);
        using var request = new HttpRequestMessage(HttpMethod.Get, url);
        HttpResponseMessage response;
        try
        {
            request.Headers.TryAddWithoutValidation("User-Agent", "LorleVel/1.0 (church neighborhood canvass; https://outreach.example)");
            request.Headers.TryAddWithoutValidation("Referer", "https://outreach.example/canvass");
            request.Headers.Accept.ParseAdd("application/json");
            response = await Http.SendAsync(request, cancel).ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or OperationCanceledException)
        {
            // Cancellation by the caller is rethrown; a timeout from the client's own 20-second
            // limit shows up as a canceled task without the token set, so it becomes a miss
            // instead.
            if (cancel.IsCancellationRequested) throw;
            var failure = new CensusException("Census geocoder request failed. " + ex.GetType().Name + ": " + ex.Message, ex);
            return CensusHit.Miss(failure.Message, failure);
        }

        // The response is disposed only after the body is read; any body, success or error, is cut
        // to a snippet for the detail.
        using (response)
        {
            var body = await response.Content.ReadAsStringAsync(cancel).ConfigureAwait(false);
            var snippet = Snip(body);
            var status = ((int)response.StatusCode).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // A non-success status returns before parsing, with the status code and body snippet
            // carried in the exception message.
            if (!response.IsSuccessStatusCode)
            {
                var failure = new CensusException("Census geocoder returned " + status + ". " + snippet);
                return CensusHit.Miss(failure.Message, failure);
            }
            if (!TryRead(body, out var latitude, out var longitude))
                return CensusHit.Miss("Census geocoder returned no place. Status: " + status + ". Body: " + snippet);

            return CensusHit.Place(latitude, longitude, "Status: " + status + ". Body: " + snippet);
        }
    }

    public static string Snip(string body)
    {
        var flat = (body ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ').Trim();
        // Line breaks become spaces so the detail stays on one log line; longer bodies are cut to
        // 2000 characters plus an ellipsis.
        return flat.Length <= 2000 ? flat : flat[..2000] + "…";
    }

    private static bool ReadNumber(JsonElement element, string name, out double value)
    {
        value = 0;
        if (!element.TryGetProperty(name, out var number))
        {
            // Falls back to the upper-case name, so "X" or "Y" is read when the lower-case key is
            // missing.
            if (!element.TryGetProperty(name.ToUpperInvariant(), out number)) return false;
        }
        if (number.ValueKind == JsonValueKind.Number) return number.TryGetDouble(out value);
        // A number sent as a string is parsed with the invariant culture, so "-77.5" reads the
        // same on a PC that uses a comma for decimals.
        if (number.ValueKind == JsonValueKind.String)
            return double.TryParse(number.GetString(), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out value);
        return false;
    }

    // HttpClient is reused across calls. The Timeout is a CEILING: a hung Census endpoint
    // must cost the asker 20 seconds of a spinner, not forever.
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(20) };
}
