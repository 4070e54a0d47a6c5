using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Reads a scanned walk sheet through the AI provider chosen in App Settings: the sheet code and,
/// for each numbered box, the result ticked and what was written. With no provider key, no vision
/// support, or an answer that cannot be read, the reading is empty and every box is typed in on
/// the review screen.
/// </summary>
public static class CanvassScanAi
{
    public const string Prompt =
        "This is a printed church canvass walk sheet that was filled in by hand. Read it and answer with JSON only, no other text, in this shape: "
        + "{\"code\":\"the sheet code printed on the page, starting SWC-\",\"doors\":[{\"line\":1,\"result\":\"\",\"first\":\"\",\"last\":\"\",\"phone\":\"\",\"email\":\"\",\"peopleInHome\":\"\",\"interests\":\"\",\"hasChurchHome\":false,\"consent\":false,\"note\":\"\",\"prayer\":\"\"}]}. "
        + "Give one entry for each numbered box that has anything marked or written in it. result is one of talked, left_card, not_home, do_not_return, wants_visit, prayer_request, or empty when no result is ticked. "
        + "Copy handwriting as written; leave a field empty when it cannot be read.";

    public static CanvassSheetReading Read(byte[] jpeg)
    {
        CanvassSheetReading reading = new CanvassSheetReading();
        if (jpeg == null || jpeg.Length == 0) return reading;
        try
        {
            IAiProvider provider = AiProviderCatalog.Active();
            if (!provider.Supports(AiCapability.Vision)) return reading;
            string key = XaiApiKeyStore.ReadProviderKey(provider.Id);
            if (key.Length == 0) return reading;
            string model = XaiApiKeyStore.ReadProviderModel(provider.Id);
            string reply = provider.ReadImagesAsync(key, model, Prompt, new[] { jpeg }).GetAwaiter().GetResult();
            return Parse(reply);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogWarning("A scanned walk sheet could not be read by the AI provider.", exception);
            return reading;
        }
    }

    /// <summary>
    /// The reading in an answer. A code fence around the JSON is allowed; an answer that is not
    /// that JSON gives an empty reading, and a result that is not one of the known results is
    /// left blank.
    /// </summary>
    public static CanvassSheetReading Parse(string? reply)
    {
        CanvassSheetReading reading = new CanvassSheetReading();
        string text = (reply ?? string.Empty).Trim();
        int start = text.IndexOf('{');
        int end = text.LastIndexOf('}');
        if (start < 0 || end <= start) return reading;
        try
        {
            using JsonDocument document = JsonDocument.Parse(text.Substring(start, end - start + 1));
            JsonElement root = document.RootElement;
            reading.Code = CanvassSheetPlan.Normalize(Text(root, "code"));
            if (!root.TryGetProperty("doors", out JsonElement doors) || doors.ValueKind != JsonValueKind.Array) return reading;
            foreach (JsonElement door in doors.EnumerateArray())
            {
                if (door.ValueKind != JsonValueKind.Object) continue;
                string result = Text(door, "result");
                reading.Doors.Add(new CanvassDoorMark
                {
                    Line = door.TryGetProperty("line", out JsonElement line) && line.ValueKind == JsonValueKind.Number && line.TryGetInt32(out int number) ? number : 0,
                    Result = CanvassResults.IsKnown(result) ? result : string.Empty,
                    First = Text(door, "first"),
                    Last = Text(door, "last"),
                    Phone = Text(door, "phone"),
                    Email = Text(door, "email"),
                    PeopleInHome = Text(door, "peopleInHome"),
                    Interests = Text(door, "interests"),
                    HasChurchHome = Flag(door, "hasChurchHome"),
                    Consent = Flag(door, "consent"),
                    Note = Text(door, "note"),
                    Prayer = Text(door, "prayer"),
                });
            }
        }
        catch (JsonException)
        {
            return new CanvassSheetReading();
        }
        return reading;
    }

    private static string Text(JsonElement element, string name)
    {
        if (!element.TryGetProperty(name, out JsonElement value)) return string.Empty;
        return value.ValueKind switch
        {
            JsonValueKind.String => (value.GetString() ?? string.Empty).Trim(),
            JsonValueKind.Number => value.GetRawText(),
            _ => string.Empty,
        };
    }

    private static bool Flag(JsonElement element, string name)
    {
        return element.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.True;
    }
}
