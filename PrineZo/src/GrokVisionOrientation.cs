    using System;
    using System.Text;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    namespace PrineZo
    {
        // Asks a vision model for the clockwise turn that makes a scanned check or envelope block upright.
        public static class GrokVisionOrientation
        {
            public const string OrientationPrompt =
                "This image is one personal check. It may be sideways or upside down. "
                + "Black bars may cover the MICR line and the payer address. Ignore those bars. "
                + "They are not a reason to rotate. "
                + "Reply with one clockwise rotation in degrees, from 0 through 359, that puts the courtesy amount "
                + "in the upper right and makes the words Pay to the order of read left to right. "
                + "That rotation also puts the MICR line along the bottom. "
                + "0 means the courtesy amount is already in the upper right and the words already read left to right. "
                + "90 means the long edges run up and down and the MICR line is on the right. "
                + "180 means the check is upside down, still landscape, with the MICR line along the top. "
                + "Answer 180 for that check, not 90. "
                + "270 means the long edges run up and down and the MICR line is on the left. "
                + "If the long edges are diagonal, neither level nor straight up and down, answer the exact clockwise "
                + "degrees that make those long edges level. "
                + "Do not leave the check tilted, and do not snap that diagonal to the nearest of 0, 90, 180, or 270. "
                + "If the check is already upright, answer 0. "
                + "Do not answer 90 or 270 for a check that already reads left to right. "
                + "Use JSON only, such as {\"clockwiseDegrees\": 0}. "
                + "Do not repeat an account number, a routing number, or a street address.";

            public const string EnvelopeOrientationPrompt =
                "This image is one block of envelope writing. It may be rotated. "
                + "Reply with one clockwise rotation in degrees, from 0 through 359, that makes the writing upright and "
                + "level, reading left to right. "
                + "0 means already upright. "
                + "Use JSON only, such as {\"clockwiseDegrees\": 90}. "
                + "Do not repeat a street address.";

            // Caps the outbound image.
            public const int MaxPreviewBytes = 2 * 1024 * 1024;

            // Whether the orientation refine pass should ask. Uses the same switch as the amount reader.
            public static bool IsEnabled() => GrokVisionAmountOcr.IsEnabled();

            // Asks the configured adapter when one is in use, otherwise xAI directly. Off, it never asks.
            public static Task<double?> TryReadConfiguredAsync(byte[] previewJpeg, bool checkRegion = true)
            {
                // Off answers null at once, so callers treat "turned off" the same as "no answer"
                // and keep the scanned image as it is.
                if (!IsEnabled())
                {
                    SimpleFileLogger.LogInfo("Offering orientation Grok Vision is turned off.");
                    return Task.FromResult<double?>(null);
                }

                // The adapter path gets the same image and region flag, so the check and envelope
                // prompts stay separate whichever service answers.
                if (AiCheckVision.UsesAdapter())
                {
                    return AiCheckVision.ReadOrientationAsync(previewJpeg, checkRegion);
                }

                return ReadClockwiseDegreesAsync(previewJpeg, PrineZoMain.GROK_API_KEY, null, checkRegion);
            }

            // The network half, with an injectable handler. A blank apiKey never contacts xAI; a failure answers null.
            public static async Task<double?> ReadClockwiseDegreesAsync(
                byte[] previewJpeg,
                string apiKey,
                HttpMessageHandler handler,
                bool checkRegion = true)
            {
                if (string.IsNullOrWhiteSpace(apiKey))
                {
                    return null;
                }

                string requestJson = BuildRequestJson(previewJpeg, checkRegion);
                if (string.IsNullOrEmpty(requestJson))
                {
                    return null;
                }

                try
                {
                    // A supplied handler is left undisposed so one handler can serve several
                    // calls; without a handler each call builds and disposes its own client.
                    using (HttpClient client = handler == null ? new HttpClient() : new HttpClient(handler, disposeHandler: false))
                    {
                        // The timeout is shared with the amount reader, so a change there also
                        // changes how long orientation waits.
                        client.Timeout = GrokVisionAmountOcr.RequestTimeout;
                        client.DefaultRequestHeaders.Authorization =
                            new AuthenticationHeaderValue("Bearer", apiKey);
                        client.DefaultRequestHeaders.Accept.Add(
                            new MediaTypeWithQualityHeaderValue("application/json"));

                        using (StringContent content = new StringContent(
                            requestJson,
                            Encoding.UTF8,
                            "application/json"))
                        using (HttpResponseMessage response = await client.PostAsync(
                            "https://api.x.ai/v1/responses",
                            content))
                        {
                            // The body is read before the status check so a failing reply can
                            // still be logged, after the key is scrubbed from it.
                            string body = await response.Content.ReadAsStringAsync();
                            if (!response.IsSuccessStatusCode)
                            {
                                SimpleFileLogger.LogError(
                                    "Offering orientation Grok Vision model grok-4.3 failure HTTP "
                                    + ((int)response.StatusCode)
                                    + " reply: "
                                    + GrokVisionAmountOcr.SanitiseForLog(body, apiKey),
                                    null);
                                return null;
                            }

                            // A successful status with an unreadable reply still answers null, and
                            // the reply is logged at info level, not as an error.
                            string reply = ExtractReplyText(body);
                            if (!TryParseClockwiseDegrees(reply, out double degrees))
                            {
                                SimpleFileLogger.LogInfo(
                                    "Offering orientation Grok Vision model grok-4.3 failure reply: "
                                    + GrokVisionAmountOcr.SanitiseForLog(reply, apiKey));
                                return null;
                            }

                            SimpleFileLogger.LogInfo(
                                "Offering orientation Grok Vision model grok-4.3 success reply: "
                                + GrokVisionAmountOcr.SanitiseForLog(reply, apiKey));
                            return degrees;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Only the exception type and its scrubbed message are logged, never the
                    // exception object, so the key cannot reach the log through it.
                    string safeMessage = exception.GetType().Name
                        + ": "
                        + GrokVisionAmountOcr.SanitiseForLog(exception.Message, apiKey);
                    SimpleFileLogger.LogError(
                        "Offering orientation Grok Vision model grok-4.3 failure " + safeMessage,
                        null);
                    return null;
                }
            }

            /// <summary>
            /// Returns an empty string for a null, empty or oversized image; callers check for that
            /// empty string before they send anything.
            /// </summary>
            public static string BuildRequestJson(byte[] previewJpeg, bool checkRegion = true)
            {
                // An image over 2 MiB is refused here rather than shrunk; base64 makes the sent
                // image about a third larger, so 2 MiB goes out as roughly 2.7 MB.
                if (previewJpeg == null || previewJpeg.Length == 0 || previewJpeg.Length > MaxPreviewBytes)
                {
                    return string.Empty;
                }

                var content = new JsonArray
                {
                    new JsonObject
                    {
                        ["type"] = "input_image",
                        ["image_url"] = "data:image/jpeg;base64," + Convert.ToBase64String(previewJpeg),
                        ["detail"] = "high"
                    },
                    new JsonObject
                    {
                        ["type"] = "input_text",
                        ["text"] = checkRegion ? OrientationPrompt : EnvelopeOrientationPrompt
                    }
                };

                // Storing is off and reasoning effort is none, so each call is a single stateless
                // request for one short answer.
                var request = new JsonObject
                {
                    ["model"] = "grok-4.3",
                    ["store"] = false,
                    ["reasoning"] = new JsonObject
                    {
                        ["effort"] = "none"
                    },
                    ["input"] = new JsonArray
                    {
                        new JsonObject
                        {
                            ["role"] = "user",
                            ["content"] = content
                        }
                    }
                };
                return request.ToJsonString();
            }

            // Accepts {"clockwiseDegrees":105} (also clockwise_degrees / clockwise / degrees / rotation, or a
            // {"cardinal":90,"fine":0} pair), a bare number, or text holding exactly one number.
            // The value is normalised by OfferingCheckDeskew.
            public static bool TryParseClockwiseDegrees(string reply, out double degrees)
            {
                degrees = 0;
                string text = NormalizeReply(reply);
                if (text.Length == 0)
                {
                    return false;
                }

                // JSON is tried before the refusal check, so {"clockwiseDegrees": 0, "note":
                // "unknown"} still gives 0.
                if (TryParseJsonTurn(text, out degrees))
                {
                    return true;
                }

                // An abstention names no turn; this keeps it out of the number fallbacks below.
                if (RefusalRegex.IsMatch(text))
                {
                    return false;
                }

                // A reply that is only a number is the whole answer.
                if (BareNumberRegex.IsMatch(text) && TryReadInvariant(text, out double bareNumber))
                {
                    degrees = OfferingCheckDeskew.NormalizeDegrees(bareNumber);
                    return true;
                }

                // Text with two or more numbers is rejected as ambiguous, so "rotate 90 or 270"
                // gives false instead of a guess.
                MatchCollection matches = OneNumberRegex.Matches(text);
                if (matches.Count != 1
                    || !TryReadInvariant(matches[0].Value, out double number))
                {
                    return false;
                }

                // Every accepted number, including a negative one, goes through NormalizeDegrees;
                // for example -90 and 450 both reach it unchanged from the reply.
                degrees = OfferingCheckDeskew.NormalizeDegrees(number);
                return true;
            }

            // Parses with the invariant culture and rejects NaN and infinities.
            private static bool TryReadInvariant(string text, out double value)
            {
                if (!double.TryParse(
                        text,
                        NumberStyles.Float,
                        CultureInfo.InvariantCulture,
                        out value))
                {
                    return false;
                }

                return !double.IsNaN(value) && !double.IsInfinity(value);
            }

            // Reads a named turn, or a cardinal plus an optional fine turn, from the JSON object in the reply.
            private static bool TryParseJsonTurn(string text, out double degrees)
            {
                degrees = 0;
                // Takes the first '{' through the last '}', so text wrapped around a single object
                // still parses; two objects in one reply form one invalid span and give false.
                int start = text.IndexOf('{');
                int end = text.LastIndexOf('}');
                if (start < 0 || end <= start)
                {
                    return false;
                }

                try
                {
                    using (JsonDocument document = JsonDocument.Parse(text.Substring(start, end - start + 1)))
                    {
                        JsonElement root = document.RootElement;
                        if (root.ValueKind != JsonValueKind.Object)
                        {
                            return false;
                        }

                        // The first name found wins in this order, so a reply holding both
                        // "degrees" and "rotation" uses "degrees".
                        if (TryReadNumber(root, "clockwiseDegrees", out double value)
                            || TryReadNumber(root, "clockwise_degrees", out value)
                            || TryReadNumber(root, "clockwise", out value)
                            || TryReadNumber(root, "degrees", out value)
                            || TryReadNumber(root, "rotation", out value))
                        {
                            degrees = OfferingCheckDeskew.NormalizeDegrees(value);
                            return true;
                        }

                        if (!TryReadNumber(root, "cardinal", out double cardinal))
                        {
                            return false;
                        }

                        // A missing or unreadable "fine" counts as zero; for example
                        // {"cardinal":90} gives 90 and {"cardinal":90,"fine":5} gives 95 before
                        // normalising.
                        double fine = 0;
                        if (TryReadNumber(root, "fine", out double fineValue))
                        {
                            fine = fineValue;
                        }

                        degrees = OfferingCheckDeskew.NormalizeDegrees(cardinal + fine);
                        return true;
                    }
                }
                catch (JsonException)
                {
                    return false;
                }
            }

            private static bool TryReadNumber(JsonElement root, string name, out double value)
            {
                value = 0;
                if (!root.TryGetProperty(name, out JsonElement node))
                {
                    return false;
                }

                // Accepts a JSON number or a numeric string such as "90", read with the invariant
                // culture so "12.5" never depends on the machine locale.
                if (node.ValueKind == JsonValueKind.Number && node.TryGetDouble(out value))
                {
                    return !double.IsNaN(value) && !double.IsInfinity(value);
                }

                if (node.ValueKind != JsonValueKind.String)
                {
                    return false;
                }

                string text = node.GetString();
                if (string.IsNullOrWhiteSpace(text))
                {
                    return false;
                }

                if (!double.TryParse(
                        text,
                        NumberStyles.Float,
                        CultureInfo.InvariantCulture,
                        out value))
                {
                    return false;
                }

                return !double.IsNaN(value) && !double.IsInfinity(value);
            }

            private static string NormalizeReply(string reply)
            {
                if (string.IsNullOrWhiteSpace(reply))
                {
                    return string.Empty;
                }

                string text = reply.Trim();
                // Removes a Markdown code fence and the language tag on its first line, so
                // ```json\n{...}\n``` becomes {...}.
                if (text.StartsWith("```", StringComparison.Ordinal))
                {
                    int newline = text.IndexOf('\n');
                    text = newline >= 0 ? text.Substring(newline + 1) : text.Trim('`');
                    if (text.EndsWith("```", StringComparison.Ordinal))
                    {
                        text = text.Substring(0, text.Length - 3);
                    }

                    text = text.Trim();
                }

                // Strips outer quotes and backticks so a quoted reply such as "90" reads as a bare
                // number.
                return text.Trim().Trim('"', '\'', '`').Trim();
            }

            private static string ExtractReplyText(string body)
            {
                if (string.IsNullOrWhiteSpace(body))
                {
                    return string.Empty;
                }

                try
                {
                    using (JsonDocument document = JsonDocument.Parse(body))
                    {
                        JsonElement root = document.RootElement;
                        if (root.ValueKind != JsonValueKind.Object)
                        {
                            return string.Empty;
                        }

                        // output_text is used when present and not blank; otherwise the text parts
                        // of each output item are joined with single spaces.
                        if (root.TryGetProperty("output_text", out JsonElement outputText)
                            && outputText.ValueKind == JsonValueKind.String)
                        {
                            string text = outputText.GetString();
                            if (!string.IsNullOrWhiteSpace(text))
                            {
                                return text.Trim();
                            }
                        }

                        if (!root.TryGetProperty("output", out JsonElement output)
                            || output.ValueKind != JsonValueKind.Array)
                        {
                            return string.Empty;
                        }

                        StringBuilder builder = new StringBuilder();
                        foreach (JsonElement item in output.EnumerateArray())
                        {
                            if (item.ValueKind != JsonValueKind.Object
                                || !item.TryGetProperty("content", out JsonElement content))
                            {
                                continue;
                            }

                            if (content.ValueKind == JsonValueKind.String)
                            {
                                AppendReply(builder, content.GetString());
                                continue;
                            }

                            if (content.ValueKind != JsonValueKind.Array)
                            {
                                continue;
                            }

                            foreach (JsonElement part in content.EnumerateArray())
                            {
                                if (part.ValueKind != JsonValueKind.Object
                                    || !part.TryGetProperty("text", out JsonElement text)
                                    || text.ValueKind != JsonValueKind.String)
                                {
                                    continue;
                                }

                                string type = part.TryGetProperty("type", out JsonElement kind)
                                    && kind.ValueKind == JsonValueKind.String
                                    ? kind.GetString() ?? string.Empty
                                    : string.Empty;
                                // Parts with no type, or with type output_text, are kept; parts of
                                // any other type are skipped even when they hold text.
                                if (type.Length == 0 || string.Equals(type, "output_text", StringComparison.Ordinal))
                                {
                                    AppendReply(builder, text.GetString());
                                }
                            }
                        }

                        return builder.ToString().Trim();
                    }
                }
                catch (JsonException)
                {
                    return string.Empty;
                }
            }

            private static void AppendReply(StringBuilder builder, string text)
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

            /// <summary>
            /// Word boundaries stop "none" from matching inside a longer word; "n/?a" matches both
            /// "na" and "n/a".
            /// </summary>
            private static readonly Regex RefusalRegex = new Regex(
                @"\b(unknown|unreadable|illegible|cannot|can't|unable|not sure|n/?a|none)\b",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // An integral or fractional whole-string number.
            private static readonly Regex BareNumberRegex = new Regex(
                @"^-?\d+(?:\.\d+)?$",
                RegexOptions.Compiled);

            /// <summary>
            /// A sign is kept only when it comes right before the digits, so "-45" reads as -45 and
            /// "- 45" as 45.
            /// </summary>
            private static readonly Regex OneNumberRegex = new Regex(
                @"-?\d+(?:\.\d+)?",
                RegexOptions.Compiled);

        }
    }
