using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// Loads the words of one passage from bible-api.com (the public-domain translations it serves),
/// for slides and thumbnails that show a scripture item's own verses.
/// </summary>
public static class ScripturePassage
{
    static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

    /// <summary>The address passages are read from; a setting or a test may point it elsewhere.</summary>
    internal static string BaseUrl { get; set; } = "https://bible-api.com/";

    /// <summary>
    /// One load: Found with the passage text, or the reason it was not found
    /// ("reference", "translation", "notfound" or "network").
    /// </summary>
    public sealed class Result
    {
        public bool Found { get; init; }
        public string Text { get; init; } = string.Empty;
        public string Reason { get; init; } = string.Empty;
        public string Reference { get; init; } = string.Empty;
        public string Translation { get; init; } = string.Empty;
    }

    /// <summary>Reads the passage; never throws. Runs on a background thread (it waits for the reply).</summary>
    public static Result LoadOnline(string reference, string translation)
    {
        string wanted = (reference ?? string.Empty).Trim();
        string id = TranslationId(translation);
        if (wanted.Length == 0)
            return new Result { Reason = "reference", Translation = id };
        // Licensed translations are never served online; their words are pasted in per service.
        foreach (var choice in ScriptureQuotation.Choices)
        {
            if (choice.Licensed && string.Equals(choice.Id, id, StringComparison.OrdinalIgnoreCase))
                return new Result { Reason = "translation", Reference = wanted, Translation = id };
        }
        try
        {
            string url = BaseUrl + Uri.EscapeDataString(wanted) + "?translation=" + Uri.EscapeDataString(id);
            using var response = Http.GetAsync(url).GetAwaiter().GetResult();
            string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            string error = ErrorOf(body);
            if (!response.IsSuccessStatusCode || error.Length > 0)
            {
                if (error.IndexOf("translation", StringComparison.OrdinalIgnoreCase) >= 0)
                    return new Result { Reason = "translation", Reference = wanted, Translation = id };
                if (response.StatusCode == HttpStatusCode.NotFound || error.Length > 0)
                    return new Result { Reason = "notfound", Reference = wanted, Translation = id };
                return new Result { Reason = "network", Reference = wanted, Translation = id };
            }
            string text = ScriptureText.FromBibleApiJson(body, id);
            if (text.Length == 0 || text == "Not found.")
                return new Result { Reason = "notfound", Reference = wanted, Translation = id };
            return new Result { Found = true, Text = text, Reference = wanted, Translation = id };
        }
        catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException
                                   || ex is InvalidOperationException)
        {
            return new Result { Reason = "network", Reference = wanted, Translation = id };
        }
    }

    /// <summary>The text drawn in place of a passage that was not found.</summary>
    public static string Explain(Result passage)
    {
        if (passage is null) return string.Empty;
        string reference = passage.Reference;
        string translation = passage.Translation.ToUpperInvariant();
        return passage.Reason switch
        {
            "reference" => "No scripture reference.",
            "translation" => reference + "\r\n" + translation + " cannot be loaded online; paste its words into the item.",
            "notfound" => reference + "\r\nNot found in " + translation + ".",
            _ => reference + "\r\nThe passage could not be loaded. Check the internet connection.",
        };
    }

    /// <summary>The bible-api.com id of a translation given by id or picker name; King James when blank.</summary>
    static string TranslationId(string translation)
    {
        string wanted = (translation ?? string.Empty).Trim();
        if (wanted.Length == 0) return ScriptureQuotation.Kjv.Id;
        foreach (var choice in ScriptureQuotation.Choices)
        {
            if (string.Equals(choice.Id, wanted, StringComparison.OrdinalIgnoreCase)
                || string.Equals(choice.Name, wanted, StringComparison.OrdinalIgnoreCase))
                return choice.Id;
        }
        return wanted.ToLowerInvariant();
    }

    static string ErrorOf(string body)
    {
        try
        {
            using var document = JsonDocument.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body);
            if (document.RootElement.ValueKind == JsonValueKind.Object
                && document.RootElement.TryGetProperty("error", out var error))
                return error.ValueKind == JsonValueKind.String ? error.GetString() ?? "error" : "error";
        }
        catch (JsonException)
        {
        }
        return string.Empty;
    }
}
