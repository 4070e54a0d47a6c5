using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// The Google Gemini provider. One key, taken here, reaches Gemini for the typewriter Help (a
    /// Gemini chat model), for reading checks, and for image generation (Imagen).
    ///
    /// Speech is not decided here: announcing (speech out) and dictation (speech in) are chosen
    /// separately in Devices.
    ///
    /// The shared transport is AiProviderHttp. The Gemini-specific calls are this file: the
    /// "contents/parts" message shape, the Imagen parameters shape, and the response paths. The
    /// key travels on the query string as Gemini requires.
    /// </summary>
    public sealed class GeminiAiProvider : IAiProvider
    {
        /// <summary>
        /// Imagen model, reached through the predict endpoint rather than generateContent.
        /// </summary>
        private const string ImageModel = "imagen-4.0-generate-001";

        /// <summary>The provider's catalog id; the key and model for it are kept under it.</summary>
        public string Id { get { return "gemini"; } }
        public string DisplayName { get { return "Google Gemini"; } }

        public AiCapability Capabilities
        {
            get { return AiCapability.TextChat | AiCapability.Vision | AiCapability.ImageGeneration; }
        }

        /// <summary>The note shown under its key, telling the operator what this provider reaches.</summary>
        public string GapNote
        {
            get
            {
                return "Google Gemini can answer Help questions, read checks, and create images with its "
                    + "own image model. Dictation (speech in) and Annunciation (speech out) are chosen "
                    + "separately. A provider that cannot speak leaves announcements on Windows speech.";
            }
        }

        /// <summary>The chat model used when the operator has not chosen one.</summary>
        public string DefaultTextModel { get { return "gemini-2.5-flash"; } }

        /// <summary>Label for this provider's key box on the Devices desk.</summary>
        public string KeyLabel { get { return "Gemini API key"; } }

        /// <summary>Label for this provider's image engine on the Imagine desk.</summary>
        public string ImageModelName { get { return "Imagen"; } }

        public bool Supports(AiCapability capability)
        {
            // All requested flags must be present, so combined capabilities must all be supported.
            return (Capabilities & capability) == capability;
        }

        /// <summary>Verifies the key with a one-token chat on <paramref name="modelId"/> (the operator's, else our default).</summary>
        public async Task<AskLorleVelResult> TestKeyAsync(string apiKey, string modelId)
        {
            // A blank key is refused before any request, so the key test never calls out without
            // one.
            if (string.IsNullOrWhiteSpace(apiKey)) return AiProviderSupport.NeedKey(DisplayName);
            // Only the test trims the key; the other calls send it as given, escaped into the URL.
            return AiProviderSupport.TestReply(await CompleteAsync(apiKey.Trim(), modelId, string.Empty, null, "Reply with the single word ok.", null, 16, AskLorleVelClient.TestTimeout));
        }

        public Task<AskLorleVelResult> AnswerAsync(string apiKey, string modelId, string systemPrompt, IReadOnlyList<AskLorleVelTurn> earlier, string userMessage)
        {
            // Help replies are capped at 700 output tokens.
            return CompleteAsync(apiKey, modelId, systemPrompt, earlier, userMessage, null, 700, AskLorleVelClient.AnswerTimeout);
        }

        /// <summary>
        /// Reads check images: the prompt goes out with the images as one turn, and the answer's
        /// text comes back, or null when no answer came.
        /// </summary>
        public async Task<string> ReadImagesAsync(string apiKey, string modelId, string prompt, IReadOnlyList<byte[]> jpegImages)
        {
            // Check reading uses no system prompt and no earlier turns, caps the reply at 400
            // tokens, and shares the Grok reader's timeout.
            AskLorleVelResult result = await CompleteAsync(
                apiKey,
                modelId,
                string.Empty,
                null,
                prompt,
                jpegImages,
                400,
                GrokVisionAmountOcr.RequestTimeout);

            // Any failure becomes null, the same as an empty result.
            return result.Ok ? result.Text : null;
        }

        public Task<System.Drawing.Image> GenerateImageAsync(string apiKey, string prompt, string savePath)
        {
            // Without a choice the picture is 16:9 at standard quality.
            return GenerateImageAsync(apiKey, prompt, savePath, "16:9", "standard");
        }

        /// <summary>The aspect ratios Imagen draws; each is sent as "9:16", "16:9" and the rest.</summary>
        public System.Collections.Generic.IReadOnlyList<AiImageOption> ImageAspectRatios
        {
            get
            {
                return new[]
                {
                    AiImageChoices.Ratio("1:1"), AiImageChoices.Ratio("16:9"), AiImageChoices.Ratio("9:16"),
                    AiImageChoices.Ratio("4:3"), AiImageChoices.Ratio("3:4")
                };
            }
        }

        /// <summary>Imagen draws standard or high (2K) definition.</summary>
        public System.Collections.Generic.IReadOnlyList<AiImageOption> ImageQualities
        {
            get { return AiImageChoices.BothQualities; }
        }

        /// <summary>Imagen takes the ratio and the sample size as its own named parameters.</summary>
        public async Task<System.Drawing.Image> GenerateImageAsync(string apiKey, string prompt, string savePath, string aspectRatio, string quality)
        {
            // The key is escaped into the query string, so characters such as '+' or '&' survive;
            // a null key becomes an empty value.
            string url = "https://generativelanguage.googleapis.com/v1beta/models/" + ImageModel + ":predict?key=" + Uri.EscapeDataString(apiKey ?? string.Empty);
            var body = new JsonObject
            {
                ["instances"] = new JsonArray(new JsonObject { ["prompt"] = prompt ?? string.Empty }),
                ["parameters"] = new JsonObject
                {
                    ["sampleCount"] = 1,
                    ["aspectRatio"] = string.IsNullOrWhiteSpace(aspectRatio) ? "16:9" : aspectRatio,
                    ["sampleImageSize"] = string.Equals(quality, "high", StringComparison.OrdinalIgnoreCase) ? "2K" : "1K"
                }
            };

            // No header delegate is passed, because the key is already in the URL.
            AiHttpBody response = await AiProviderHttp.PostJsonAsync(url, body.ToJsonString(), TimeSpan.FromSeconds(60), null, DisplayName);
            if (!response.Ok)
            {
                AiProviderSupport.ImageUnavailable(response.Error);
                return null;
            }

            try
            {
                using (JsonDocument document = JsonDocument.Parse(response.Body))
                {
                    JsonElement predictions = document.RootElement.GetProperty("predictions");
                    // An empty predictions array returns null without a message.
                    if (predictions.GetArrayLength() == 0) return null;
                    string base64 = predictions[0].GetProperty("bytesBase64Encoded").GetString() ?? string.Empty;
                    byte[] bytes = Convert.FromBase64String(base64);
                    return AiProviderSupport.SaveBitmap(bytes, savePath);
                }
            }
            catch (Exception)
            {
                // Parse or decode failures are shown with the general no-answer message.
                AiProviderSupport.ImageUnavailable("Ask LorleVel™ could not get an answer. Try again in a moment.");
                return null;
            }
        }

        public bool SupportsImageEdit => false;

        public Task<string> TranscribeAsync(string apiKey, byte[] wav)
            => Task.FromResult<string>(null);

        public Task<byte[]> SpeakAsync(string apiKey, string text)
            => Task.FromResult<byte[]>(null);

        /// <summary>Gemini offers no image edit here, so the edit is declined.</summary>
        public Task<ImagineEditResult> EditImageAsync(string apiKey, System.Drawing.Image source, string editPrompt, string savePath)
        {
            // Gemini declines edits through the shared unavailable result, so no request is sent.
            return AiProviderSupport.EditUnavailable(DisplayName);
        }

        private async Task<AskLorleVelResult> CompleteAsync(string apiKey, string modelId, string systemPrompt, IReadOnlyList<AskLorleVelTurn> earlier, string userMessage, IReadOnlyList<byte[]> jpegImages, int maxTokens, TimeSpan timeout)
        {
            string model = AiProviderSupport.ModelOr(modelId, DefaultTextModel);
            // Both the model id and the key are escaped, since both are placed in the URL.
            string url = "https://generativelanguage.googleapis.com/v1beta/models/" + Uri.EscapeDataString(model) + ":generateContent?key=" + Uri.EscapeDataString(apiKey ?? string.Empty);
            var contents = new JsonArray();
            foreach (AskLorleVelTurn turn in AiProviderSupport.Recent(earlier))
            {
                contents.Add(new JsonObject
                {
                    ["role"] = turn.FromUser ? "user" : "model",
                    ["parts"] = new JsonArray(new JsonObject { ["text"] = turn.Text.Trim() })
                });
            }
            // The question is one turn; when check images are attached the same turn carries
            // them as inline parts before the text.
            contents.Add(new JsonObject { ["role"] = "user", ["parts"] = Parts(userMessage, jpegImages) });

            var body = new JsonObject
            {
                ["contents"] = contents,
                ["generationConfig"] = new JsonObject { ["maxOutputTokens"] = maxTokens }
            };
            // The system prompt goes in systemInstruction rather than as a turn, and is left out
            // when blank.
            if (!string.IsNullOrWhiteSpace(systemPrompt))
                body["systemInstruction"] = new JsonObject { ["parts"] = new JsonArray(new JsonObject { ["text"] = systemPrompt.Trim() }) };

            AiHttpBody response = await AiProviderHttp.PostJsonAsync(url, body.ToJsonString(), timeout, null, DisplayName);
            if (!response.Ok) return AskLorleVelResult.Failed(response.Error);

            string answer = ReadParts(response.Body);
            // Empty joined text counts as a failure, the same rule as the OpenAI path.
            return answer.Length == 0
                ? AskLorleVelResult.Failed("Ask LorleVel™ could not get an answer. Try again in a moment.")
                : AskLorleVelResult.Answer(answer);
        }

        /// <summary>
        /// A Gemini turn's parts: any check images as inline images first, then the text. A
        /// turn with no images is just its text part.
        /// </summary>
        private static JsonArray Parts(string userMessage, IReadOnlyList<byte[]> jpegImages)
        {
            var parts = new JsonArray();
            // A null image list yields only the text part.
            if (jpegImages != null)
            {
                foreach (byte[] jpeg in jpegImages)
                {
                    if (jpeg == null || jpeg.Length == 0) continue;
                    parts.Add(new JsonObject
                    {
                        ["inlineData"] = new JsonObject
                        {
                            ["mimeType"] = "image/jpeg",
                            ["data"] = Convert.ToBase64String(jpeg)
                        }
                    });
                }
            }
            parts.Add(new JsonObject { ["text"] = userMessage ?? string.Empty });
            return parts;
        }

        /// <summary>The reply is the text parts, joined: a chat turn can come back in more than one.</summary>
        private static string ReadParts(string body)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(body))
                {
                    // A missing candidate, content or parts throws and is caught as empty text.
                    JsonElement parts = document.RootElement
                        .GetProperty("candidates")[0]
                        .GetProperty("content")
                        .GetProperty("parts");
                    var sb = new StringBuilder();
                    foreach (JsonElement part in parts.EnumerateArray())
                    {
                        if (part.TryGetProperty("text", out JsonElement text) && text.ValueKind == JsonValueKind.String)
                        {
                            // Text parts are joined with one space; parts that are not text are
                            // skipped.
                            if (sb.Length > 0) sb.Append(' ');
                            sb.Append(text.GetString());
                        }
                    }
                    return sb.ToString().Trim();
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
