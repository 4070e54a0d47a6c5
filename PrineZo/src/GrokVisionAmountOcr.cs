using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// Grok vision pass for the offering check amount boxes: tight JPEG crops of the courtesy dollars box and the written dollars line
/// are sent to xAI's Responses endpoint and the model replies with the amount only. If Grok is unreachable, is disabled, or the reply
/// is unusable, no amount is returned. The key is <see cref="PrineZoMain.GROK_API_KEY"/>.
/// </summary>
public static class GrokVisionAmountOcr
{
    public const string Model = "grok-4.3";
    public const string ResponsesUrl = "https://api.x.ai/v1/responses";

    // Tight crops only: the courtesy dollars box and the legal-amount line.
    public const string AmountPrompt =
        "These images are tight crops of a check courtesy amount box and the written dollars line. Read the gift amount. "
        + "Reply with that amount as a number only, with two decimal places, such as 100.00. "
        + "Do not include a dollar sign, words, or the check number. If the amount is not readable, reply unknown.";

    // Crops larger than this are skipped by BuildRequestJson.
    private const int MaxCropBytes = 8 * 1024 * 1024;

    public static readonly System.TimeSpan RequestTimeout = System.TimeSpan.FromSeconds(25);

    /// <summary>
    /// The word boundaries stop "none" from matching inside a longer word. "n/?a" covers both "na"
    /// and "n/a".
    /// </summary>
    private static readonly Regex RefusalRegex = new(
        @"\b(unknown|unreadable|illegible|cannot|can't|unable|not sure|no amount|n/?a|none)\b",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    // Strict gift-amount token: $123.45, 123.45, a whole dollar with two decimals, or a written "hundred dollars"-style count.
    // A bare digit run only counts as a dollar count when the model spells out "dollars", so a stray check- or routing-number digit is rejected.
    private static readonly Regex MoneyTokenRegex = new(
        @"(?<![\d.-])(?:\$\s*(?:\d{1,3}(?:,\d{3})+|\d+)(?:\.\d{1,2})?|\d{1,3}(?:,\d{3})*\.\d{2}|(?:\d{1,3}(?:,\d{3})+|\d{1,6})(?=\s+dollars\b))",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    // Matches the "00/100" cents fraction written on the legal-amount line.
    private static readonly Regex CourtesyFractionRegex = new(
        @"\d{2}\s*/\s*100\b",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    // Anything shaped like an xAI key is masked before it reaches a log.
    private static readonly Regex ApiKeyShapeRegex = new(@"xai-[A-Za-z0-9_-]{8,}", RegexOptions.Compiled);

    /// <summary>
    /// True when AI check reading is enabled.
    /// </summary>
    public static bool IsEnabled() => AiServices.ChecksEnabled();

    /// <summary>
    /// True for the crop roles that hold the amount: courtesy, wide courtesy and legal.
    /// </summary>
    public static bool IsCourtesyOrLegalCrop(string role)
    {
        return role == "courtesy" || role == "courtesy-wide" || role == "legal";
    }

    /// <summary>
    /// Runs one vision pass over the per-check JPEG crops and returns the amount when the reply is a clean gift amount, otherwise null.
    /// Uses the AI check vision adapter when one is configured, otherwise Grok directly. <see cref="IsEnabled"/> is its kill switch.
    /// </summary>
    public static async Task<decimal?> TryReadConfiguredAsync(IReadOnlyList<byte[]> jpegCrops, IReadOnlyList<GrokCheckSpan>? spans = null)
    {
        if (jpegCrops == null || jpegCrops.Count == 0)
        {
            return null;
        }

        if (!IsEnabled())
        {
            SimpleFileLogger.LogInfo("Offering amount Grok Vision is turned off.");
            return null;
        }
        // Once the enabled check has passed, the adapter takes priority over the direct Grok call.
        if (AiCheckVision.UsesAdapter())
        {
            return await AiCheckVision.ReadAmountAsync(jpegCrops, spans);
        }

        return await ReadAmountAsync(jpegCrops, PrineZoMain.GROK_API_KEY, null, spans);
    }

    /// <summary>
    /// Sends up to three permitted amount-crop JPEGs and the one-line prompt. Logs success or failure with the reply
    /// sanitised through <see cref="SanitiseForLog"/>, never the image, prompt, or key.
    /// </summary>
    public static async Task<decimal?> ReadAmountAsync(
        IReadOnlyList<byte[]> jpegCrops,
        string apiKey,
        HttpMessageHandler? handler,
        IReadOnlyList<GrokCheckSpan>? spans = null)
    {
        // With no key, nothing is sent and nothing is logged.
        if (string.IsNullOrWhiteSpace(apiKey))
        {
            return null;
        }

        var wordSets = await GrokVisionImageRedaction
            .ReadWordBoxesAsync(jpegCrops, spans, MaxCropBytes);
        var requestJson = BuildRequestJson(jpegCrops, spans, wordSets);
        if (string.IsNullOrEmpty(requestJson))
        {
            return null;
        }

        try
        {
            // A caller-supplied handler is not disposed with the client, so tests can reuse it. A
            // new HttpClient is created on every call.
            using var http = handler == null ? new HttpClient() : new HttpClient(handler, disposeHandler: false);
            // A timeout raises TaskCanceledException, which the catch below turns into a logged
            // null.
            http.Timeout = RequestTimeout;
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            using var content = new StringContent(requestJson, Encoding.UTF8, "application/json");
            using var response = await http.PostAsync(ResponsesUrl, content);
            // The body is read before the status check so that error replies can also be logged.
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                SimpleFileLogger.LogError(
                    "Offering amount Grok Vision model " + Model + " failure HTTP " + ((int)response.StatusCode).ToString(System.Globalization.CultureInfo.InvariantCulture)
                    + " reply: " + SanitiseForLog(body, apiKey), null);
                return null;
            }

            var replyText = ExtractReplyText(body);
            if (!TryParseAmountReply(replyText, out var amount))
            {
                SimpleFileLogger.LogInfo(
                    "Offering amount Grok Vision model " + Model + " failure reply: " + SanitiseForLog(replyText, apiKey));
                return null;
            }

            SimpleFileLogger.LogInfo(
                "Offering amount Grok Vision model " + Model + " success reply: " + SanitiseForLog(replyText, apiKey));
            return amount;
        }
        catch (Exception ex)
        {
            var detail = ex.GetType().Name + ": " + SanitiseForLog(ex.Message, apiKey);
            SimpleFileLogger.LogError("Offering amount Grok Vision model " + Model + " failure " + detail, null);
            return null;
        }
    }

    /// <summary>The JSON body sent to xAI for the given crops, or empty when no crop is usable.</summary>
    public static string BuildRequestJson(
        IReadOnlyList<byte[]> jpegCrops,
        IReadOnlyList<GrokCheckSpan>? spans = null,
        IReadOnlyList<IReadOnlyList<GrokOcrWord>>? wordSets = null)
    {
        var content = new JsonArray();
        if (jpegCrops != null)
        {
            for (var i = 0; i < jpegCrops.Count; i++)
            {
                // Only images count toward the limit of three; the prompt text is appended after
                // the loop, so a request carries at most three crops plus one text part.
                if (content.Count >= 3)
                {
                    break;
                }
                var crop = jpegCrops[i];
                if (crop == null || crop.Length == 0 || crop.Length > MaxCropBytes)
                {
                    continue;
                }
                // Redaction can change the byte count, so the size limit is checked again on the
                // redacted copy. A crop that fails redaction is skipped, not sent unredacted.
                var redacted = GrokVisionImageRedaction.RedactCopy(
                    crop,
                    GrokVisionImageRedaction.SpanAt(spans, i),
                    GrokVisionImageRedaction.WordsAt(wordSets, i));
                if (redacted == null || redacted.Length == 0 || redacted.Length > MaxCropBytes)
                {
                    continue;
                }
                content.Add(new JsonObject
                {
                    ["type"] = "input_image",
                    ["image_url"] = "data:image/jpeg;base64," + Convert.ToBase64String(redacted),
                    ["detail"] = "high"
                });
            }
        }

        // With no usable crop, the empty string tells ReadAmountAsync to return null without
        // making any HTTP call.
        if (content.Count == 0)
        {
            return string.Empty;
        }

        content.Add(new JsonObject
        {
            ["type"] = "input_text",
            ["text"] = AmountPrompt
        });
        var body = new JsonObject
        {
            ["model"] = Model,
            ["store"] = false,
            ["reasoning"] = new JsonObject { ["effort"] = "none" },
            ["input"] = new JsonArray
            {
                new JsonObject
                {
                    ["role"] = "user",
                    ["content"] = content
                }
            }
        };

        return body.ToJsonString();
    }

    /// <summary>
    /// Interprets the model's plain-text reply as a gift/courtesy amount. Accepts a bare dollar figure, or a leading
    /// label ("Amount: 1,234.56") which is stripped before interpretation. Refusals ("unknown", "unreadable", …) and
    /// replies with no unambiguous dollar figure return false.
    /// </summary>
    public static bool TryParseAmountReply(string? reply, out decimal amount)
    {
        amount = 0m;
        var text = NormalizeReply(reply);
        if (text.Length == 0)
        {
            return false;
        }

        // A clean figure carries no commentary, so it must never read as a refusal.
        if (OfferingOcr.TryParseAmount(text, out amount))
        {
            return true;
        }

        // "The amount is $1,234.56." should yield the figure instead of being thrown away by the refusal test below.
        var labelStripped = Regex.Replace(
            text,
            @"^(?:the\s+)?(?:gift\s+)?amount\s*(?:is|:)\s*",
            "",
            RegexOptions.IgnoreCase).Trim();
        // The second parse runs only when a label was actually removed, so an unlabelled reply is
        // not parsed twice.
        if (!string.Equals(labelStripped, text, System.StringComparison.Ordinal)
            && OfferingOcr.TryParseAmount(labelStripped, out amount))
        {
            return true;
        }

        // Refusal wording anywhere in the reply rejects it, even when a figure also appears, e.g.
        // "not sure, maybe 20.00".
        if (RefusalRegex.IsMatch(text))
        {
            return false;
        }

        // Repeats collapse first, so "$25.00 (25.00)" counts as one figure and only truly
        // different values count as a conflict.
        var amountMoneyTokens = DistinctAmounts(MoneyTokens(text));
        if (amountMoneyTokens.Count > 1)
        {
            return false; // commentary naming two different figures ("$50 toward the $100 special drive") is not a gift amount
        }

        var figure = OfferingOcr.InterpretRecognizedText(text).SuggestedAmount;
        var courtesyFraction = CourtesyFractionRegex.IsMatch(text);
        // With a "00/100" fraction present, prefer the interpreted figure over a money token in the same reply.
        if (courtesyFraction && figure.HasValue)
        {
            amount = figure.Value;
            return true;
        }

        // Decimal equality ignores scale, so 25 and 25.00 agree here.
        if (amountMoneyTokens.Count == 1 && figure.HasValue && figure.Value != amountMoneyTokens[0])
        {
            // The money token and the interpreted figure disagree; either one could be a miss.
            return false;
        }

        if (figure.HasValue)
        {
            amount = figure.Value;
            return true;
        }

        // This is reached only when interpretation found nothing, e.g. "40 dollars" yields the
        // single token 40.
        if (amountMoneyTokens.Count == 1)
        {
            amount = amountMoneyTokens[0];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Prepares a raw reply for logging: drops line breaks, removes any key occurrence, masks anything shaped like an
    /// xAI key, and truncates.
    /// </summary>
    public static string SanitiseForLog(string? text, string? apiKey, int maxLength = 80)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return "(empty)";
        }
        if (maxLength < 1)
        {
            maxLength = 1;
        }

        // Line breaks become spaces so one reply always fills one log line.
        var clean = text.Replace('\r', ' ').Replace('\n', ' ').Trim();
        if (!string.IsNullOrEmpty(apiKey))
        {
            // The exact key is removed first. The shape mask below also catches a key that differs
            // from the one passed in.
            clean = clean.Replace(apiKey, "[redacted]", System.StringComparison.Ordinal);
        }
        clean = ApiKeyShapeRegex.Replace(clean, "[redacted]");
        // Truncation comes after masking, so a cut can never expose the start of a key that would
        // otherwise have been masked. Example: a 200-character body logs its first 80 characters.
        return clean.Length <= maxLength ? clean : clean.Substring(0, maxLength);
    }

    /// <summary>
    /// Strips the decoration a model wraps its answer in — markdown fences, surrounding quotes, a trailing sentence period.
    /// </summary>
    private static string NormalizeReply(string? reply)
    {
        if (string.IsNullOrWhiteSpace(reply))
        {
            return string.Empty;
        }

        var text = reply.Trim();
        if (text.StartsWith("```", System.StringComparison.Ordinal))
        {
            var newline = text.IndexOf('\n');
            // A fence with no newline, such as ```100.00```, has its backticks trimmed from both
            // ends instead.
            text = newline >= 0 ? text.Substring(newline + 1) : text.Trim('`');
            if (text.EndsWith("```", System.StringComparison.Ordinal))
            {
                text = text.Substring(0, text.Length - 3);
            }
            text = text.Trim();
        }

        text = text.Trim().Trim('"', '\'', '`').Trim();
        // A lone "." is kept, so the text never becomes empty at this step.
        if (text.EndsWith(".", System.StringComparison.Ordinal))
        {
            var withoutPeriod = text.Substring(0, text.Length - 1).Trim();
            if (withoutPeriod.Length > 0)
            {
                text = withoutPeriod;
            }
        }
        return text;
    }

    /// <summary>Every gift-amount-shaped token in <paramref name="text"/> that parses as an amount.</summary>
    private static List<decimal> MoneyTokens(string? text)
    {
        var amounts = new List<decimal>();
        if (string.IsNullOrEmpty(text))
        {
            return amounts;
        }
        foreach (Match match in MoneyTokenRegex.Matches(text))
        {
            if (OfferingOcr.TryParseAmount(match.Value, out var amount))
            {
                amounts.Add(amount);
            }
        }
        return amounts;
    }

    /// <summary>The figures in <paramref name="amounts"/> with repeats dropped.</summary>
    private static List<decimal> DistinctAmounts(List<decimal> amounts)
    {
        var distinct = new List<decimal>();
        if (amounts == null)
        {
            return distinct;
        }
        foreach (var amount in amounts)
        {
            var seen = false;
            foreach (var existing in distinct)
            {
                if (existing == amount)
                {
                    seen = true;
                    break;
                }
            }

            if (!seen)
            {
                distinct.Add(amount);
            }
        }
        return distinct;
    }

    /// <summary>Pulls the assistant text out of a Responses API JSON body, or empty string if the shape is unexpected.</summary>
    private static string ExtractReplyText(string? body)
    {
        if (string.IsNullOrWhiteSpace(body))
        {
            return string.Empty;
        }
        try
        {
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                return string.Empty;
            }
            // A non-blank merged output_text takes priority; the output array is read only when it
            // is missing or blank.
            if (root.TryGetProperty("output_text", out var outputText) && outputText.ValueKind == JsonValueKind.String)
            {
                var merged = outputText.GetString();
                if (!string.IsNullOrWhiteSpace(merged))
                {
                    return merged.Trim();
                }
            }
            if (!root.TryGetProperty("output", out var output) || output.ValueKind != JsonValueKind.Array)
            {
                return string.Empty;
            }

            // Responses API interleaves reasoning and other wrapper blocks beside text.
            // Concatenate every text-bearing block so a multi-output reply does not lose the figure in the middle.
            var sb = new StringBuilder();
            foreach (var item in output.EnumerateArray())
            {
                if (item.ValueKind != JsonValueKind.Object || !item.TryGetProperty("content", out var content))
                {
                    continue;
                }
                if (content.ValueKind == JsonValueKind.String)
                {
                    AppendReply(sb, content.GetString());
                    continue;
                }
                if (content.ValueKind != JsonValueKind.Array)
                {
                    continue;
                }
                foreach (var part in content.EnumerateArray())
                {
                    if (part.ValueKind != JsonValueKind.Object || !part.TryGetProperty("text", out var textEl)
                        || textEl.ValueKind != JsonValueKind.String)
                    {
                        continue;
                    }
                    var partType = part.TryGetProperty("type", out var typeEl) && typeEl.ValueKind == JsonValueKind.String
                        ? typeEl.GetString() ?? string.Empty
                        : string.Empty;
                    // Parts with no type are accepted, but typed parts other than output_text are
                    // skipped so other text blocks do not mix into the figure.
                    if (string.IsNullOrEmpty(partType) || string.Equals(partType, "output_text", System.StringComparison.Ordinal))
                    {
                        AppendReply(sb, textEl.GetString());
                    }
                }
            }

            return sb.ToString().Trim();
        }
        catch (JsonException)
        {
            return string.Empty;
        }
    }

    private static void AppendReply(StringBuilder builder, string? text)
    {
        if (builder == null || string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        if (builder.Length > 0)
        {
            builder.Append(' ');
        }
        builder.Append(text.Trim());
    }
}
