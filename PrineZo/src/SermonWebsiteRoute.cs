using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PrineZo;

/// <summary>Picks the route on the church website that sermons are uploaded to.</summary>
public static class SermonWebsiteRoute
{
    public const string LorleVelPath = "/wp-json/lorlevel/v1/sermons";
    public const string PreviousPath = "/wp-json/jet-cct/sermons";

    public static string UploadUrl(string siteUrl, bool lorleVelRouteAvailable)
        => (siteUrl ?? string.Empty).Trim().TrimEnd('/')
           + (lorleVelRouteAvailable ? LorleVelPath : PreviousPath);

    /// <summary>Recognises either common route spelling in the sites that list their routes.</summary>
    public static bool IndexListsSermons(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return false;
        try
        {
            // JObject.Parse throws a JsonReaderException, a subclass of JsonException, for
            // malformed text or a root that is not an object, so both read as no route.
            var root = JObject.Parse(json);
            return RoutesContainSermons(root["routes"] as JObject);
        }
        catch (JsonException)
        {
            return false;
        }
    }

    private static bool RoutesContainSermons(JObject? routes)
    {
        if (routes is null) return false;
        foreach (var property in routes.Properties())
        {
            // Route names may end with a slash or carry the "/wp-json" prefix; both forms match,
            // and only the lorlevel route counts.
            var normalised = property.Name.Trim().TrimEnd('/');
            if (normalised.EndsWith("/lorlevel/v1/sermons", StringComparison.OrdinalIgnoreCase)
                || normalised.Equals("lorlevel/v1/sermons", StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }
}
