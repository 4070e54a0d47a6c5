/*
 * Finds the census block groups nearest a church point and fills each with home, people and
 * age-band counts. LoadAsync drives the flow: it fetches TIGERweb shapes in widening circles,
 * parses them with ParseShapes and ranks them with Closest. It then fetches survey numbers once
 * per state-and-county group and merges them in with ParseNumbers and ApplyNumbers; CountVisited
 * is a separate step the caller runs on the returned places. Both fetchers share one HttpClient
 * and a folder of answer files named by a hash of the request URL, reused for CacheDays and also
 * as a fallback when the network or server fails. Network, JSON and key failures are reported as a
 * CensusProblem beside the places.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// Census neighborhoods (census block groups) around the mapped church.
///
/// TIGERweb answers the shape question by a distance around the church's latitude and
/// longitude, and the American Community Survey's five-year estimates answer the number
/// question with one request per county, each row matched to its own block group by the GEOID.
///
/// Homes are the survey's Housing Units (B25001_001E) and people its Total Population
/// (B01001_001E). Ages are the survey's sex by age rows, regrouped into seven bands. The
/// visited count is how many distinct visited stops fall inside each shape.
/// </summary>
public static class CensusNeighborhoods
{
    /// <summary>The five-year survey release asked for first.</summary>
    public const int AcsYear = 2024;

    /// <summary>At most this many corners are kept per place.</summary>
    public const int MaxCorners = 200;

    /// <summary>Cached answers younger than this many days are used without asking again.</summary>
    public const int CacheDays = 30;

    /// <summary>The seven age bands' text keys, in the order of <see cref="Bands"/>.</summary>
    public static readonly string[] AgeBands =
    [
        "Census_AgeUnder5",
        "Census_Age5to9",
        "Census_Age10to14",
        "Census_Age15to17",
        "Census_Age18to34",
        "Census_Age35to64",
        "Census_Age65Plus",
    ];

    /// <summary>
    /// Each band lists the survey's age row numbers for one sex, and Bands adds row + 24 for the
    /// other sex. The last band, for example, sums rows 20 to 25 and rows 44 to 49. The band count
    /// and order must match AgeBands.
    /// </summary>
    private static readonly int[][] BandRows =
    [
        [3], [4], [5], [6], [7, 8, 9, 10, 11, 12], [13, 14, 15, 16, 17, 18, 19],
        [20, 21, 22, 23, 24, 25],
    ];

    /// <summary>The numbers asked for: people, homes and the age rows of both sexes.</summary>
    public static IReadOnlyList<string> Variables()
    {
        // Total people and housing units come first, followed by the age cells.
        List<string> names = ["B01001_001E", "B25001_001E"];
        // Each pass adds one row and its other-sex partner 24 rows later, so row 3 yields
        // B01001_003E and B01001_027E; 23 rows give 46 age names, 48 names in all.
        for (int row = 3; row <= 25; row++)
        {
            names.Add("B01001_" + row.ToString("000", CultureInfo.InvariantCulture) + "E");
            names.Add("B01001_" + (row + 24).ToString("000", CultureInfo.InvariantCulture) + "E");
        }

        return names;
    }

    /// <summary>The seven age bands from one answered row of survey cells, boys and girls summed.</summary>
    public static int[] Bands(IReadOnlyDictionary<string, int> values)
    {
        // Missing or non-positive cells count as zero through Value, so a block group with no age
        // answers gets seven zeros rather than nulls.
        var groups = new int[BandRows.Length];
        for (int band = 0; band < BandRows.Length; band++)
        {
            foreach (int row in BandRows[band])
            {
                groups[band] += Value(values, row) + Value(values, row + 24);
            }
        }

        return groups;
    }

    private static int Value(IReadOnlyDictionary<string, int> values, int row)
    {
        // Row numbers are zero-padded to three digits to rebuild the survey's cell names, so 7
        // becomes B01001_007E.
        string name = "B01001_" + row.ToString("000", CultureInfo.InvariantCulture) + "E";
        return values.TryGetValue(name, out int value) && value > 0 ? value : 0;
    }

    /// <summary>The miles between two points on earth.</summary>
    public static double Miles(double lat1, double lng1, double lat2, double lng2)
    {
        // Haversine formula: a is the squared half chord between the points, and 7917.6 is twice
        // the earth's mean radius in miles, so the result is the great-circle distance in miles.
        double dLat = (lat2 - lat1) * Math.PI / 180;
        double dLng = (lng2 - lng1) * Math.PI / 180;
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
            + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180)
            * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
        return 7917.6 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    /// <summary>The ring's whole corners, an evenly spaced subset at most and never a repeated closing corner.</summary>
    public static List<CanvassCorner> Simplify(IReadOnlyList<CanvassCorner>? corners, int max = MaxCorners)
    {
        // The input is copied, so the caller's list is never changed; null gives an empty list.
        var all = new List<CanvassCorner>(corners ?? []);
        // A ring that ends on its own first corner loses that duplicate closing corner before
        // counting, so a closed ring of 451 entries becomes 450 corners.
        if (all.Count > 1 && all[0].Latitude == all[^1].Latitude && all[0].Longitude == all[^1].Longitude)
        {
            all.RemoveAt(all.Count - 1);
        }

        // Rings that are already small enough come back unreduced, as does any ring when max is
        // below three, since that could not keep a usable shape.
        if (all.Count <= max || max < 3)
        {
            return all;
        }

        var picked = new List<CanvassCorner>(max);
        // Indexes advance by count / max and are truncated. With 450 corners and max 200 the step
        // is 2.25, picking indexes 0, 2, 4, 6, 9 and so on up to 447, so the first corner is
        // always kept and order is preserved.
        double step = (double)all.Count / max;
        for (int i = 0; i < max; i++)
        {
            picked.Add(all[(int)(i * step)]);
        }

        return picked;
    }

    /// <summary>TIGERweb's shape answer into places with every corner; place.Visited is counted afterwards.</summary>
    public static List<CensusNeighborhood> ParseShapes(string? json)
    {
        // Null, blank text, or a root without a features array yields an empty list; malformed
        // JSON throws JsonException, which LoadAsync catches.
        var places = new List<CensusNeighborhood>();
        if (string.IsNullOrWhiteSpace(json))
        {
            return places;
        }

        using var document = JsonDocument.Parse(json);
        if (!document.RootElement.TryGetProperty("features", out JsonElement features)
            || features.ValueKind != JsonValueKind.Array)
        {
            return places;
        }

        foreach (JsonElement feature in features.EnumerateArray())
        {
            // Features without attributes are skipped entirely, since the GEOID needed to match
            // survey rows would be missing.
            if (!feature.TryGetProperty("attributes", out JsonElement attributes))
            {
                continue;
            }

            var corners = new List<CanvassCorner>();
            if (feature.TryGetProperty("geometry", out JsonElement geometry)
                && geometry.TryGetProperty("rings", out JsonElement rings)
                && rings.ValueKind == JsonValueKind.Array)
            {
                // Only the first ring is read; the break after it drops any further rings of a
                // feature.
                foreach (JsonElement ring in rings.EnumerateArray())
                {
                    foreach (JsonElement point in ring.EnumerateArray())
                    {
                        if (point.GetArrayLength() >= 2)
                        {
                            // Points arrive as longitude then latitude (x, y), so they are swapped
                            // into the latitude-first corner.
                            corners.Add(new CanvassCorner(point[1].GetDouble(), point[0].GetDouble()));
                        }
                    }

                    break;
                }
            }

            double centerLat = ReadNumber(attributes, "CENTLAT");
            double centerLng = ReadNumber(attributes, "CENTLON");
            // ReadNumber returns 0 for a missing or unreadable center, so when both are zero the
            // corner average stands in as the center; with no corners the center stays at 0, 0.
            if (centerLat == 0 && centerLng == 0 && corners.Count > 0)
            {
                centerLat = corners.Average(corner => corner.Latitude);
                centerLng = corners.Average(corner => corner.Longitude);
            }

            // Homes, People, Ages and Visited are left for ApplyNumbers and CountVisited to fill.
            places.Add(new CensusNeighborhood
            {
                GeoId = ReadText(attributes, "GEOID"),
                State = ReadText(attributes, "STATE"),
                County = ReadText(attributes, "COUNTY"),
                Tract = ReadText(attributes, "TRACT"),
                BlockGroup = ReadText(attributes, "BLKGRP"),
                Latitude = centerLat,
                Longitude = centerLng,
                Corners = Simplify(corners),
            });
        }

        return places;
    }

    /// <summary>The survey's answer keyed by GEOID: every named cell's value per block group.</summary>
    public static Dictionary<string, Dictionary<string, int>> ParseNumbers(string? json)
    {
        var byGeoId = new Dictionary<string, Dictionary<string, int>>(StringComparer.Ordinal);
        if (string.IsNullOrWhiteSpace(json))
        {
            return byGeoId;
        }

        using var document = JsonDocument.Parse(json);
        // The answer is a JSON array whose first row names the columns; anything that is not an
        // array with at least one data row gives an empty result.
        if (document.RootElement.ValueKind != JsonValueKind.Array || document.RootElement.GetArrayLength() < 2)
        {
            return byGeoId;
        }

        // Column positions are found by name, so the column order in the answer does not matter; a
        // missing geography column gives index -1, which Cell turns into an empty string.
        List<string> names = document.RootElement[0].EnumerateArray().Select(cell => cell.GetString() ?? string.Empty).ToList();
        int stateIndex = names.IndexOf("state");
        int countyIndex = names.IndexOf("county");
        int tractIndex = names.IndexOf("tract");
        int blockIndex = names.IndexOf("block group");
        foreach (JsonElement row in document.RootElement.EnumerateArray().Skip(1))
        {
            string Cell(int index) => index >= 0 && index < row.GetArrayLength() ? row[index].GetString() ?? string.Empty : string.Empty;
            // The key is the plain concatenation of the state, county, tract and block group
            // codes, so "17", "031", "010100" and "1" give "170310101001"; ApplyNumbers compares
            // it with each place's GeoId.
            string geoId = Cell(stateIndex) + Cell(countyIndex) + Cell(tractIndex) + Cell(blockIndex);
            var values = new Dictionary<string, int>(StringComparer.Ordinal);
            for (int column = 0; column < names.Count; column++)
            {
                // Only columns whose names start with B are kept, so geography columns stay out.
                // Cells that do not parse as whole numbers are dropped and later read as missing,
                // while negative numbers are kept here and filtered by the readers.
                if (names[column].StartsWith("B", StringComparison.Ordinal)
                    && int.TryParse(Cell(column), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
                {
                    values[names[column]] = value;
                }
            }

            // A repeated GEOID replaces the earlier row.
            byGeoId[geoId] = values;
        }

        return byGeoId;
    }

    /// <summary>The survey's numbers onto the places; a number the survey had not found stays unknown.</summary>
    public static void ApplyNumbers(IEnumerable<CensusNeighborhood> places, IReadOnlyDictionary<string, Dictionary<string, int>> numbers)
    {
        foreach (CensusNeighborhood place in places)
        {
            // Places whose GEOID is not in the answer keep whatever Homes, People and Ages they
            // already had.
            if (!numbers.TryGetValue(place.GeoId, out Dictionary<string, int>? values))
            {
                continue;
            }

            // A missing or negative cell sets null rather than zero, so unknown stays distinct
            // from none.
            place.Homes = values.TryGetValue("B25001_001E", out int homes) && homes >= 0 ? homes : null;
            place.People = values.TryGetValue("B01001_001E", out int people) && people >= 0 ? people : null;
            // Ages are always replaced, with zero standing in for each missing age cell.
            place.Ages = Bands(values);
        }
    }

    /// <summary>Counts the visited stops falling inside each place's corners, one per stop.</summary>
    public static void CountVisited(IEnumerable<CensusNeighborhood> places, IEnumerable<CanvassVisitReportRow> visits)
    {
        // Rows without both coordinates are dropped before grouping, so each stop is represented
        // by its first row that has a location; a null visits sequence counts nothing.
        var stops = (visits ?? [])
            .Where(row => row.Latitude.HasValue && row.Longitude.HasValue)
            .GroupBy(row => row.StopId)
            .Select(group => group.First())
            .ToList();
        foreach (CensusNeighborhood place in places)
        {
            // CanvassBoundary.Covers decides membership; places are counted independently, so a
            // stop inside two overlapping shapes counts in both.
            place.Visited = stops.Count(row => CanvassBoundary.Covers(place.Corners, row.Latitude!.Value, row.Longitude!.Value));
        }
    }

    /// <summary>The closest places to the church's mapped coordinates, nearest first.</summary>
    public static List<CensusNeighborhood> Closest(IEnumerable<CensusNeighborhood> places, double churchLat, double churchLng, int count)
    {
        // Miles is written onto every place, including places that are dropped below, so the
        // caller's objects are changed.
        foreach (CensusNeighborhood place in places)
        {
            place.Miles = Miles(churchLat, churchLng, place.Latitude, place.Longitude);
        }

        // Places with fewer than three corners are dropped, then the nearest count are kept; a
        // count of zero or less still keeps one.
        return places.Where(place => place.Corners.Count >= 3).OrderBy(place => place.Miles).Take(Math.Max(1, count)).ToList();
    }

    /// <summary>One load around the mapped church: its nearest block groups with their homes, people and ages, or why the load could not finish. The search starts at two miles and doubles up to three times while too few places are found.</summary>
    public static async Task<(List<CensusNeighborhood> Places, CensusProblem Problem)> LoadAsync(double churchLat, double churchLng, int count, string apiKey, CancellationToken cancel = default)
    {
        // When CanvassMapView.IsPlace rejects the church coordinates, the load ends before any
        // request is made.
        if (!CanvassMapView.IsPlace(churchLat, churchLng))
        {
            return (new List<CensusNeighborhood>(), CensusProblem.NoChurchPlace);
        }

        var places = new List<CensusNeighborhood>();
        // The radii tried are 2, 4 and 8 miles. With count 10, a 2 mile answer of 6 places leads
        // to a 4 mile request; the last answer is used even if it is still short.
        double radius = 2;
        for (int tries = 0; tries < 3; tries++)
        {
            string? shapes = await GetCachedAsync(ShapesUrl(churchLat, churchLng, radius), cancel).ConfigureAwait(false);
            if (shapes is null)
            {
                // A null body means there was no network answer and no cached copy, and this is
                // reported as Offline.
                return (new List<CensusNeighborhood>(), CensusProblem.Offline);
            }

            try
            {
                places = ParseShapes(shapes);
            }
            catch (JsonException exception)
            {
                SimpleFileLogger.LogWarning("Census: the neighborhood shapes could not be read.", exception);
                return (new List<CensusNeighborhood>(), CensusProblem.Offline);
            }

            if (places.Count >= count)
            {
                break;
            }

            radius *= 2;
        }

        var closest = Closest(places, churchLat, churchLng, count);
        var problem = CensusProblem.None;
        // Places are grouped by state and county because one survey request covers one county; the
        // bar in the key keeps codes from different states apart.
        foreach (IGrouping<string, CensusNeighborhood> county in closest.GroupBy(place => place.State + "|" + place.County))
        {
            CensusNeighborhood first = county.First();
            string? answer = null;
            var offlineProblem = CensusProblem.None;
            // The latest release is asked for first, then the one before it. The earlier year is
            // tried only when the first gives no body and no key problem, such as a failed status
            // with nothing cached.
            int[] years = [AcsYear, AcsYear - 1];
            for (int tries = 0; tries < years.Length; tries++)
            {
                (string? body, CensusProblem unavailable) = await GetNumbersAsync(
                    NumbersUrl(years[tries], first.State, first.County, county.Select(place => place.Tract).Distinct(), apiKey), cancel).ConfigureAwait(false);
                if (body is not null)
                {
                    answer = body;
                    break;
                }

                if (unavailable != CensusProblem.None)
                {
                    offlineProblem = unavailable;
                    break;
                }
            }

            // A key problem from any county overrides earlier problems, while NumbersFailed is set
            // only if nothing else has been recorded; counties that succeed still get their
            // numbers.
            if (offlineProblem != CensusProblem.None)
            {
                problem = offlineProblem;
            }
            else if (answer is null)
            {
                problem = problem == CensusProblem.None ? CensusProblem.NumbersFailed : problem;
            }
            else
            {
                try
                {
                    // Parse errors are caught per county, so the other counties still load.
                    ApplyNumbers(county, ParseNumbers(answer));
                }
                catch (JsonException exception)
                {
                    SimpleFileLogger.LogWarning("Census: the home and age numbers could not be read.", exception);
                    problem = CensusProblem.NumbersFailed;
                }
            }
        }

        return (closest, problem);
    }

    /// <summary>
    /// The point is sent as longitude, latitude in WGS 84 (4326), rounded to five decimals, and the
    /// radius to one decimal in statute miles. Asking for outSR 4326 makes the rings come back in
    /// degrees, which ParseShapes and Miles expect.
    /// </summary>
    public static string ShapesUrl(double lat, double lng, double miles)
        => "https://tigerweb.geo.census.gov/arcgis/rest/services/TIGERweb/tigerWMS_ACS" + AcsYear.ToString(CultureInfo.InvariantCulture) + "/MapServer/10/query"
            + "?geometry=" + lng.ToString("0.#####", CultureInfo.InvariantCulture) + "," + lat.ToString("0.#####", CultureInfo.InvariantCulture)
            + "&geometryType=esriGeometryPoint&inSR=4326&distance=" + miles.ToString("0.#", CultureInfo.InvariantCulture)
            + "&units=esriSRUnit_StatuteMile&spatialRel=esriSpatialRelIntersects"
            + "&outFields=GEOID,STATE,COUNTY,TRACT,BLKGRP,CENTLAT,CENTLON&returnGeometry=true&outSR=4326&geometryPrecision=5&f=json";

    /// <summary>The survey's table (header row, then one row per block group of one county and its tracts). The saved Census API key, when there is one, is sent as &amp;key=.</summary>
    public static string NumbersUrl(int year, string state, string county, IEnumerable<string> tracts, string apiKey)
    {
        // For year 2024, state 17, county 031 and tracts 010100 and 010200, the tail reads
        // &for=block%20group:*&in=state:17%20county:031%20tract:010100,010200, asking for every
        // block group of those tracts.
        string url = "https://api.census.gov/data/" + year.ToString(CultureInfo.InvariantCulture)
            + "/acs/acs5?get=" + string.Join(",", Variables())
            + "&for=block%20group:*&in=state:" + state + "%20county:" + county
            + "%20tract:" + string.Join(",", tracts);
        string key = CleanKey(apiKey);
        // The key is appended last, which StripKey relies on to cut it out of the cache name; a
        // key that is empty after cleaning sends no key parameter.
        return key.Length > 0 ? url + "&key=" + Uri.EscapeDataString(key) : url;
    }

    /// <summary>The saved key without whitespace or quotes.</summary>
    public static string CleanKey(string? apiKey)
    {
        // Whitespace and straight or curly quotes are dropped wherever they appear, so a pasted
        // “abc 123” becomes abc123; null gives an empty string.
        var builder = new System.Text.StringBuilder();
        foreach (char character in apiKey ?? string.Empty)
        {
            if (!char.IsWhiteSpace(character) && character is not '"' and not '\'' and not '“' and not '”' and not '‘' and not '’')
            {
                builder.Append(character);
            }
        }

        return builder.ToString();
    }

    /// <summary>Sorts "the key was rejected" answers: a key that was not activated, versus one that was never saved.</summary>
    public static CensusProblem KeyProblemFrom(string location, string text)
        => location.Contains("invalid_key", StringComparison.OrdinalIgnoreCase)
            || text.Contains("invalid key", StringComparison.OrdinalIgnoreCase)
            || text.Contains("not activated", StringComparison.OrdinalIgnoreCase)
                ? CensusProblem.KeyNotActive
                : CensusProblem.NeedKey;

    /// <summary>
    /// Answer files live under the user's roaming application data folder.
    /// </summary>
    public static string CacheFolder
        => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorleVel", "Census");

    private static async Task<string?> GetCachedAsync(string url, CancellationToken cancel)
    {
        // A file written within the last CacheDays days is returned without making a request.
        string file = CacheFile(url);
        if (File.Exists(file) && File.GetLastWriteTimeUtc(file) > DateTime.UtcNow.AddDays(-CacheDays))
        {
            return await File.ReadAllTextAsync(file, cancel).ConfigureAwait(false);
        }

        try
        {
            using HttpResponseMessage response = await Http.GetAsync(url, cancel).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                SimpleFileLogger.LogWarning("Census: TIGERweb answered " + (int)response.StatusCode + ".", null);
                // On failure the cached copy is used even if it is older than CacheDays, since
                // CachedOrNull does not check its age.
                return CachedOrNull(file);
            }

            string text = await response.Content.ReadAsStringAsync(cancel).ConfigureAwait(false);
            // Only an answer that reads as JSON is cached. Any other body falls back to any
            // cached copy, like a failed status.
            try
            {
                using JsonDocument check = JsonDocument.Parse(text);
            }
            catch (JsonException exception)
            {
                SimpleFileLogger.LogWarning("Census: TIGERweb answered with unreadable JSON.", exception);
                return CachedOrNull(file);
            }

            // Only an answer that parsed is written, and it replaces any older copy.
            Save(file, text);
            return text;
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException or IOException)
        {
            // A timeout or cancellation surfaces as TaskCanceledException and falls back to the
            // cache like a connection failure.
            SimpleFileLogger.LogWarning("Census: TIGERweb could not be reached. A cached copy is used when there is one.", exception);
            return CachedOrNull(file);
        }
    }

    /// <summary>The survey's answer, or why there is none: an invalid or not-yet-activated key reads as such instead of as a dead connection.</summary>
    private static async Task<(string? Body, CensusProblem Problem)> GetNumbersAsync(string url, CancellationToken cancel)
    {
        // The cache name is built from the URL without its key, so changing the key still finds
        // the same file.
        string file = CacheFile(StripKey(url));
        if (File.Exists(file) && File.GetLastWriteTimeUtc(file) > DateTime.UtcNow.AddDays(-CacheDays))
        {
            return (await File.ReadAllTextAsync(file, cancel).ConfigureAwait(false), CensusProblem.None);
        }

        try
        {
            using HttpResponseMessage response = await Http.GetAsync(url, cancel).ConfigureAwait(false);
            string location = response.Headers.Location?.ToString() ?? string.Empty;
            // This is used only to word the log message.
            bool sentKey = url.Contains("&key=", StringComparison.Ordinal);
            // Because redirects are not followed, a 3xx whose Location mentions a key is read as
            // the service rejecting a key or asking for one.
            if ((int)response.StatusCode is >= 300 and < 400 && location.Contains("key", StringComparison.OrdinalIgnoreCase))
            {
                CensusProblem problem = KeyProblemFrom(location, string.Empty);
                SimpleFileLogger.LogWarning(problem == CensusProblem.KeyNotActive
                    ? "Census: api.census.gov did not accept the Census API key (invalid or not activated yet)."
                    : "Census: api.census.gov asked for a Census API key" + (sentKey ? " although one was sent." : "; none is saved."), null);
                string? cachedBody = CachedOrNull(file);
                // A cached body hides the key problem, so the caller sees data and no problem.
                return (cachedBody, cachedBody is null ? problem : CensusProblem.None);
            }

            string text = await response.Content.ReadAsStringAsync(cancel).ConfigureAwait(false);
            // A success status whose body is not a JSON array, such as an error page, is treated
            // like a failed status.
            if (!response.IsSuccessStatusCode || !text.TrimStart().StartsWith("[", StringComparison.Ordinal))
            {
                // Text that mentions a key marks a key problem unless the status is 404; otherwise
                // the problem is None, which lets LoadAsync try the earlier year.
                CensusProblem problem = text.Contains("key", StringComparison.OrdinalIgnoreCase)
                    && response.StatusCode != HttpStatusCode.NotFound
                    ? KeyProblemFrom(string.Empty, text) : CensusProblem.None;
                SimpleFileLogger.LogWarning("Census: api.census.gov answered " + (int)response.StatusCode
                    + (problem == CensusProblem.KeyNotActive ? " (invalid or not activated Census API key)." : "."), null);
                string? cachedBody = CachedOrNull(file);
                return (cachedBody, cachedBody is null ? problem : CensusProblem.None);
            }

            Save(file, text);
            return (text, CensusProblem.None);
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException or IOException)
        {
            SimpleFileLogger.LogWarning("Census: api.census.gov could not be reached. A cached copy is used when there is one.", exception);
            // Network failures report no problem, so the caller gets the cached copy or, lacking
            // one, moves on to the earlier year.
            return (CachedOrNull(file), CensusProblem.None);
        }
    }

    /// <summary>The URL without its key, so the cache file name never carries the church's key.</summary>
    public static string StripKey(string url)
    {
        // Everything from the first &key= onward is cut, which relies on NumbersUrl putting the
        // key last.
        int at = url.IndexOf("&key=", StringComparison.Ordinal);
        return at >= 0 ? url.Substring(0, at) : url;
    }

    private static string? CachedOrNull(string file)
    {
        try
        {
            // Age is not checked, so a stale copy still serves as a fallback; a read error counts
            // as no copy.
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }
        catch (IOException)
        {
            return null;
        }
    }

    private static void Save(string file, string text)
    {
        try
        {
            // The folder is created first so that the very first save succeeds.
            Directory.CreateDirectory(CacheFolder);
            File.WriteAllText(file, text);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // A write failure is only logged, and the fresh answer is still returned to the
            // caller.
            SimpleFileLogger.LogWarning("Census: the answer could not be cached on this PC.", exception);
        }
    }

    private static string CacheFile(string url)
    {
        // The URL's SHA-256 hash gives a fixed-length file name, of which the first 32 hex
        // characters (128 bits) are kept in lower case.
        byte[] hash = SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(url));
        return Path.Combine(CacheFolder, Convert.ToHexString(hash)[..32].ToLowerInvariant() + ".json");
    }

    /// <summary>
    /// One client serves every request of the process.
    /// </summary>
    private static readonly HttpClient Http = CreateClient();

    private static HttpClient CreateClient()
    {
        // Redirects are not followed, so a redirect asking for a key is seen as such.
        var handler = new HttpClientHandler { AllowAutoRedirect = false };
        // Requests taking longer than 30 seconds are cancelled.
        var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
        client.DefaultRequestHeaders.UserAgent.ParseAdd("LorleVel-Canvass/1.0");
        return client;
    }

    /// <summary>
    /// String attributes are read as text and other kinds as their raw JSON, so a number 5 becomes
    /// "5"; a missing attribute gives an empty string.
    /// </summary>
    private static string ReadText(JsonElement attributes, string name)
        => attributes.TryGetProperty(name, out JsonElement value) ? value.ValueKind == JsonValueKind.String ? value.GetString() ?? string.Empty : value.ToString() : string.Empty;

    private static double ReadNumber(JsonElement attributes, string name)
    {
        string text = ReadText(attributes, name);
        // Missing or unparsable text reads as zero, which ParseShapes treats as having no center.
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
    }
}
